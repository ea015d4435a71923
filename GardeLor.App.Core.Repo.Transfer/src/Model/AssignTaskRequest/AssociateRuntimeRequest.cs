/*
 * A request that marks a record's task for the runtime; it carries only the revision, and Action
 * is always MarkForRuntime.
 */
using Newtonsoft.Json;

namespace GardeLor.App.Core.Repo.Transfer.Model.AssignTaskRequest;

public class AssociateRuntimeRequest : IAssignTaskRequest
{
    public AssociateRuntimeRequest(int revision)
    {
        this.Revision = revision;
    }

    public int Revision { get; }

    public AssignmentActionEnum Action => AssignmentActionEnum.MarkForRuntime;
}
