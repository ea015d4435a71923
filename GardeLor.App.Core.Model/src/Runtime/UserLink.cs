/*
 * Describes a link to a user: id, email, nullable confirmation and registration-request expiry
 * dates, and pending and subscription flags.
 */
using System;

namespace GardeLor.App.Core.Model.Runtime
{
    public class UserLink
    {
        public Guid UserId { get; set; }
        public string Email { get; set; }
        public DateTime? ConfirmedDate { get; set; }
        public DateTime? RegistrationRequestValidToDate { get; set; }
        public bool IsPending { get; set; }
        public bool HasSubscription { get; set; }
    }
}
