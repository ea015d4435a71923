/*
 * Record metadata with no declared properties; all JSON properties it reads are kept in the base
 * extension dictionary.
 */
using Newtonsoft.Json;

namespace GardeLor.App.Core.Model.Data.MetaData
{
    public class RecordMetaData : AbstractMetaData
    { }
}
