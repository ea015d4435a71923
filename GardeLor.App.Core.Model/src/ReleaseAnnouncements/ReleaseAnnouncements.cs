/*
 * Wraps a sequence of release announcements in a read-only collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GardeLor.App.Core.Model.ReleaseAnnouncements
{
    public class ReleaseAnnouncements
    {
        public ReleaseAnnouncements(IEnumerable<ReleaseAnnouncement> announcements)
        {
            if (announcements == null)
            {
                throw new ArgumentNullException(nameof(announcements));
            }

            // ToList copies the input once, so later changes to the source sequence are not seen
            // here.
            Announcements = announcements.ToList().AsReadOnly();
        }

        public IReadOnlyCollection<ReleaseAnnouncement> Announcements { get; }
    }
}
