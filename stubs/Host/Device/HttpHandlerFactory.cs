// Console host: stands in for 010 HttpHandlerFactory (Xamarin's AndroidClientHandler):
// a plain HttpClientHandler with gzip/deflate decompression.
#nullable enable annotations
using System.Net;
using System.Net.Http;
using GardeLor.App.Core.Platform.Contract;
using GardeLor.App.Core.Shared.IoC;

namespace GardeLor.Host.Device
{
    [Service(typeof(IHttpHandlerFactory), ServiceBehaviour.Singleton)]
    public class HttpHandlerFactory : IHttpHandlerFactory
    {
        public HttpMessageHandler GetConfiguredHttpClientHandler()
        {
            var handler = new HttpClientHandler();
            if (handler.SupportsAutomaticDecompression)
            {
                handler.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
            }
            return handler;
        }
    }
}
