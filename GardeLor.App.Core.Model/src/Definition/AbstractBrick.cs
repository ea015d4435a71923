/*
 * Base of every brick: each subclass supplies Type, and Json.NET reads any AbstractBrick through
 * AbstractBrickConverter, which picks the concrete subclass.
 */
namespace GardeLor.App.Core.Model.Definition
{
    using Logic;
    using Newtonsoft.Json;

    [JsonConverter(typeof(AbstractBrickConverter))]
    public abstract class AbstractBrick
    {
        public abstract string Type { get; }
        public string BrickId { get; set; }
        public virtual string Label { get; set; }
        public IsActiveProperty IsActive { get; set; }
    }
}
