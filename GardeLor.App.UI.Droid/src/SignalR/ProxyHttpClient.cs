/*
 * Makes the SignalR client's HTTP transport use message handlers from the injected handler
 * factory: CreateHandler returns the factory's handler in place of the one DefaultHttpClient would
 * build.
 */
using System.Net.Http;
using Microsoft.AspNet.SignalR.Client.Http;
using GardeLor.App.Core.Platform.Contract;

namespace GardeLor.App.UI.Droid.SignalR
{
    class ProxyHttpClient : DefaultHttpClient
    {
        private readonly IHttpHandlerFactory httpHandlerFactory;

        public ProxyHttpClient(IHttpHandlerFactory httpHandlerFactory)
        {
            this.httpHandlerFactory = httpHandlerFactory;
        }

        protected override HttpMessageHandler CreateHandler()
        {
            return this.httpHandlerFactory.GetConfiguredHttpClientHandler();
        }
    }
}
