/*
 * Converts a JSON token into a nullable value of a struct type by passing it to the shared
 * CustomJsonConverter; a null token throws.
 */
using System;
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Shared.Json;

namespace GardeLor.App.Core.Repo.Storage.Migrations
{
    public static class JTokenExtension
    {
        public static T? As<T>(this JToken jToken) where T : struct
        {
            if (jToken == null)
            {
                throw new ArgumentNullException(nameof(jToken));
            }

            return CustomJsonConverter.ReadFromJToken<T?>(jToken);
        }
    }
}
