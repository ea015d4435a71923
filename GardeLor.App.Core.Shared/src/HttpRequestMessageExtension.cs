/*
 * Builds a new HttpRequestMessage with the same method, URI, version, properties and request
 * headers, so the original is left untouched.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace GardeLor.App.Core.Shared
{
    public static class HttpRequestMessageExtension
    {
        public static async Task<HttpRequestMessage> CloneAsync(this HttpRequestMessage req)
        {
            if (req == null)
            {
                throw new ArgumentNullException(nameof(req));
            }

            var clone = new HttpRequestMessage(req.Method, req.RequestUri);

            if (req.Content is StringContent stringContent)
            {
                var content = await stringContent.ReadAsStringAsync()
                    .ConfigureAwait(false);

                // Only StringContent is copied, and it is rebuilt as UTF-8 application/json
                // whatever its original encoding and media type. Any other content type leaves the
                // clone without a body.
                clone.Content = new StringContent(content, Encoding.UTF8, "application/json");
            }

            clone.Version = req.Version;

            foreach (var prop in req.Properties)
            {
                clone.Properties.Add(prop);
            }

            foreach (var header in req.Headers)
            {
                // Copies each header without rechecking its format.
                clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return clone;
        }
    }
}
