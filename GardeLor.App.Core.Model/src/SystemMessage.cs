/*
 * Message with title and content, an optional window between ShowFrom and ShowTo, the last shown
 * time, and ignore flags.
 */
using System;
using NodaTime;

namespace GardeLor.App.Core.Model
{
    public class SystemMessage
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public Guid MessageId { get; set; }
        public bool IsIgnorable { get; set; }
        public bool UserWantsToIgnore { get; set; }
        public Instant? LastShown { get; set; }
        public Instant? ShowFrom { get; set; }
        public Instant? ShowTo { get; set; }
    }
}
