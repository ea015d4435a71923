/*
 * Creates a new Android-native HTTP message handler on each call. Where the handler supports it,
 * automatic gzip and deflate decompression of responses is turned on before the handler is
 * returned.
 */
using System.Net;
using System.Net.Http;

using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared.IoC;

using Xamarin.Android.Net;

namespace GardeLor.App.UI.Droid.Services
{
    [Service(typeof(IHttpHandlerFactory), ServiceBehaviour.Singleton, ServiceScope.Every)]
    public class HttpHandlerFactory : IHttpHandlerFactory
    {
        public HttpMessageHandler GetConfiguredHttpClientHandler()
        {
            var result = new AndroidClientHandler();
            if (result.SupportsAutomaticDecompression)
            {
                result.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
            }

            return result;
        }
    }
}
