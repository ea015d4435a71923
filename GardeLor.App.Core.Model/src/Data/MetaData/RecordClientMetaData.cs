/*
 * Record-level metadata with no declared properties; every JSON property goes into the base
 * extension data.
 */
namespace GardeLor.App.Core.Model.Data.MetaData
{
    public class RecordClientMetaData : AbstractMetaData
    {
    }
}
