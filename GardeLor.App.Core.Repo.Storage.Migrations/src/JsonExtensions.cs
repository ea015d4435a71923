/*
 * Tells whether a JSON object holds a property with a given name, and throws on a null object or
 * name.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GardeLor.App.Core.Repo.Storage.Migrations
{
    public static class JsonExtensions
    {
        public static bool HasProperty(this JObject jObject, string prop)
        {
            if (jObject == null)
            {
                throw new ArgumentNullException(nameof(jObject));
            }

            if (prop == null)
            {
                throw new ArgumentNullException(nameof(prop));
            }

            if (jObject == null)
            {
                throw new ArgumentNullException(nameof(jObject));
            }

            // Names compare by exact, case-sensitive string equality, and a property whose value
            // is JSON null still counts as present.
            return jObject.Properties().Any(p => p.Name == prop);
        }
    }
}
