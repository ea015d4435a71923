/*
 * The counterpart of the associate request: it carries only the revision, with Action fixed to
 * RemoveFromRuntime.
 */
using Newtonsoft.Json;

namespace GardeLor.App.Core.Repo.Transfer.Model.AssignTaskRequest;

public class DisassociateRuntimeRequest : IAssignTaskRequest
{
    public DisassociateRuntimeRequest(int revision)
    {
        this.Revision = revision;
    }

    public int Revision { get; }

    public AssignmentActionEnum Action => AssignmentActionEnum.RemoveFromRuntime;
}
