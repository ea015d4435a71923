/*
 * Holds task recipients; Users starts empty and is never null.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using GardeLor.App.Core.Model;

namespace GardeLor.App.Core.Repo.Transfer.Model;

public class TasksRecipientsModel
{
    public List<TaskRecipient> Users { get; } = new List<TaskRecipient>();
}
