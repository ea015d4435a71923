/*
 * Identifies one release announcement by its immutable id.
 */
using System;

namespace GardeLor.App.Core.Model.ReleaseAnnouncements
{
    public class ReleaseAnnouncement
    {
        public ReleaseAnnouncement(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }
    }
}
