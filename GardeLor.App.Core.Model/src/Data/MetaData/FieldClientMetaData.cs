/*
 * Field metadata with no declared properties of its own; all of its JSON properties end up in the
 * base extension dictionary.
 */
namespace GardeLor.App.Core.Model.Data.MetaData
{
    public class FieldClientMetaData : AbstractMetaData
    { }
}
