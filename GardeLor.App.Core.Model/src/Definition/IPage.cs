/*
 * A page holds an id, a label and a list of sections. It is read and written to JSON through
 * AbstractBrickConverter, the same converter used for bricks.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.Definition
{
    [UsedImplicitly]
    [PublicAPI]
    [JsonConverter(typeof(AbstractBrickConverter))]
    public interface IPage
    {
        [NotNull]
        string BrickId { get; set; }

        [NotNull]
        string Label { get; set; }

        [NotNull]
        List<Section> Sections { get; set; }
    }
}
