/*
 * A request that assigns a data record's task to a user by email, with Action fixed to
 * AssignToUser.
 */
using System;
using Newtonsoft.Json;

namespace GardeLor.App.Core.Repo.Transfer.Model.AssignTaskRequest;

public class AssignTaskToUserRequest : IAssignTaskRequest
{
    public AssignTaskToUserRequest(int revision, string userEmail)
    {
        // Only null is rejected; an empty email string is accepted.
        if(userEmail == null)
        {
            throw new System.ArgumentNullException(nameof(userEmail));
        }

        this.Revision  = revision;
        this.UserEmail = userEmail;
    }

    public string UserEmail { get; }

    public int Revision { get; }

    public AssignmentActionEnum Action => AssignmentActionEnum.AssignToUser;
}
