/*
 * Wraps a string that passed IsValidEmail, so an Email can only be built through Create. It
 * converts back to string implicitly or via ToString. FindEmails splits a recipient list on
 * semicolons.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GardeLor.App.Core.Shared
{
    public class Email
    {
        public const char RecipientsSeparator = ';';

        private readonly string email;

        private Email(string email)
        {
            this.email = email;
        }

        public static Email Create(string email)
        {
            if (email == null)
            {
                throw new ArgumentNullException(nameof(email));
            }

            if (!email.IsValidEmail())
            {
                throw new ArgumentException("The value of email is no valid email.");
            }

            return new Email(email);
        }

        /// <summary>
        /// Throws for a null Email rather than yielding a null string.
        /// </summary>
        public static implicit operator string(Email email)
        {
            if (email == null)
            {
                throw new ArgumentNullException(nameof(email));
            }

            return email.email;
        }

        public static IReadOnlyList<Email> FindEmails(string mails)
        {
            if (mails == null)
            {
                throw new ArgumentNullException(nameof(mails));
            }

            // Entries are trimmed, and any that fail IsValidEmail are dropped rather than passed
            // to Create, so one bad entry does not fail the whole list.
            return mails.Split(RecipientsSeparator)
                .Select(x => x.Trim())
                .Where(x => x.IsValidEmail())
                .Select(Create)
                .ToList();
        }

        public override string ToString()
        {
            return email;
        }
    }
}
