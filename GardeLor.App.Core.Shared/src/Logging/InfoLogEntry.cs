/*
 * Holds one log event as a name plus two string dictionaries. The first holds default fields that
 * the constructor fills and derived entries extend. The second holds the caller's own extra data.
 * ExtraData merges the two into a fresh dictionary on every read. ToString renders the default
 * fields through the overridable InternalToString and then appends the user entries. A null
 * eventName throws, while a null message or a null dictionary is replaced by an empty one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace GardeLor.App.Core.Shared.Logging
{
    public class InfoLogEntry
    {
        public InfoLogEntry(string eventName, string developerMessage = null, IDictionary<string, string> userExtraData = null)
        {
            if (eventName == null) throw new ArgumentNullException(nameof(eventName));

            this.defaultExtraData = new Dictionary<string, string>();

            this.EventName = eventName;
            // The caller's dictionary is stored by reference, not copied, so later changes to it
            // show up in ExtraData and ToString.
            this.userExtraData = userExtraData ?? new Dictionary<string, string>();
            // The "u" format writes the universal sortable pattern, which is the date and time
            // followed by a Z.
            this.defaultExtraData.Add(LogExtraDataNames.CreationDate_UTC, DateTime.UtcNow.ToString("u"));
            this.defaultExtraData.Add(LogExtraDataNames.DeveloperMessage, developerMessage ?? string.Empty);
        }

        public string EventName
        {
            get;
        }

        public Dictionary<string, string> ExtraData
        {
            get
            {
                // Copies the defaults on every read, so a caller can change the returned
                // dictionary without touching the entry.
                Dictionary<string, string> extraData = new Dictionary<string, string>(this.defaultExtraData);

                if (this.userExtraData.Count == 0)
                {
                    return extraData;
                }

                foreach (var userEntry in this.userExtraData)
                {
                    // A user entry overrides a default with the same key. For example, a user
                    // DeveloperMessage key replaces the constructor's value in this merged result,
                    // but not in ToString, which reads defaultExtraData directly.
                    if (extraData.ContainsKey(userEntry.Key))
                    {
                        extraData[userEntry.Key] = userEntry.Value;
                    }
                    else
                    {
                        extraData.Add(userEntry.Key, userEntry.Value);
                    }
                }

                return extraData;
            }
        }

        public override string ToString()
        {
            return this.InternalToString() + this.userExtraDataToString();
        }

        protected virtual string InternalToString()
        {
            return "EventName: " + this.EventName + Environment.NewLine +
                "    CreationDate_UTC: " + this.defaultExtraData[LogExtraDataNames.CreationDate_UTC] + Environment.NewLine +
                "    DeveloperMessage: " + this.defaultExtraData[LogExtraDataNames.DeveloperMessage];
        }

        private string userExtraDataToString()
        {
            // Returns an empty string when there are no user entries, so ToString then ends on the
            // last default line.
            if (this.userExtraData.Count < 1)
            {
                return string.Empty;
            }

            string userExtraDataString = "";

            foreach (KeyValuePair<string, string> entry in this.userExtraData)
            {
                // Each entry starts on a new line and is indented four spaces, matching the layout
                // of the default lines.
                userExtraDataString = userExtraDataString + Environment.NewLine + "    " + entry.Key + ": " + entry.Value;
            }

            return userExtraDataString;
        }

        /// <summary>
        /// The base constructor creates this dictionary first, and derived constructors then add
        /// their own keys to it. Every key must be unique, because Dictionary.Add throws on a key
        /// that is already present.
        /// </summary>
        protected readonly IDictionary<string, string> defaultExtraData;
        protected readonly IDictionary<string, string> userExtraData;
    }
}
