/*
 * Wraps a list of server record states; Records stays null until something assigns it, such as
 * JSON deserialization.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Newtonsoft.Json;
using GardeLor.App.Core.Model.Data.DataRecord;
using GardeLor.App.Core.Shared;

namespace GardeLor.App.Core.Repo.Transfer.Model;

public class RecordListResponse
{
    [SuppressMessage( "Microsoft.Design", "CA1002:DoNotExposeGenericLists" )]
    public List<ServerDataRecordState> Records { get; set; }
}
