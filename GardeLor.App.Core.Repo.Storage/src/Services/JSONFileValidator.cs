/*
 * Reports whether a file exists and its content loads as JSON, turning every exception into false
 * instead of letting it propagate.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GardeLor.App.Core.Shared.IoC;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Repo.Storage.Services;

[Service(typeof(IJSONFileValidator), ServiceBehaviour.Singleton, ServiceScope.Every)]
public class JSONFileValidator : IJSONFileValidator
{
    public async Task<bool> ValidateAsync(string filePath)
    {
        try
        {
            if (!File.Exists(filePath))
            {
                return false;
            }

            using var reader = new StreamReader(filePath);
            using var jsonReader = new JsonTextReader(reader);
            // Malformed content throws here and the catch returns false; the loaded token is
            // discarded.
            await JToken.LoadAsync(jsonReader).ConfigureAwait(false);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
