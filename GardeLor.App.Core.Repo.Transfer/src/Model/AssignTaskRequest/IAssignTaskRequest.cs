/*
 * Defines the three assignment actions and the request interface whose Action tells which action a
 * change request performs.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using GardeLor.App.Core.Model.Data.DataRecord;

namespace GardeLor.App.Core.Repo.Transfer.Model.AssignTaskRequest;

/// <summary>
/// The actions are serialized as their member names, so renaming a member changes the JSON text.
/// </summary>
[JsonConverter( typeof(StringEnumConverter) )]
public enum AssignmentActionEnum
{
    MarkForRuntime,
    RemoveFromRuntime,
    AssignToUser
}

public interface IAssignTaskRequest : IDataRecordChangeRequest
{
    AssignmentActionEnum Action { get; }
}
