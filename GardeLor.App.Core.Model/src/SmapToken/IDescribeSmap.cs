/*
 * Describes a smap by its author, name and token id, with a flag for designer tokens. Every
 * property can be set.
 */
using System;
using JetBrains.Annotations;

namespace GardeLor.App.Core.Model.SmapToken
{
    [PublicAPI]
    public interface IDescribeSmap
    {

        [NotNull]
        string Author { get; set; }


        bool IsDesignerToken { get; set; }


        [NotNull]
        string Name { get; set; }


        Guid TokenId { get; set; }
    }
}
