/*
 * One history entry: when, by which user, which action, and an optional comment. Because it is a
 * record, entries with equal values compare equal.
 */
using System;
using NodaTime;
using Newtonsoft.Json;
using GardeLor.App.Core.Shared.Converter;
using GardeLor.App.Core.Shared.Exception;

namespace GardeLor.App.Core.Model.Data.DataRecord
{
    public record RecordHistoryItem
    {
        public enum ActionEnum
        {
            /// <summary>
            /// The numeric values are given explicitly, so reordering the members keeps each
            /// action's number.
            /// </summary>
            Created = 1,
            Assigned = 2,
            Completed = 3
        }
        public Instant TimeStamp { get; init; }
        public string UserEmail { get; init;}
        public string UserId { get; init; }
        public ActionEnum Action { get; init; }
        public string Comment { get; init; }
    }
}
