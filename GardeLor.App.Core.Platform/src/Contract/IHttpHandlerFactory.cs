namespace GardeLor.App.Core.Platform.Contract
{
    using System.Net.Http;

    /// <summary>
    /// Interface for creating HTTPs clients
    /// </summary>
    public interface IHttpHandlerFactory
    {
        /// <summary>
        /// Gets the http client handler which supports client certificates.
        /// </summary>
        /// <returns></returns>
        HttpMessageHandler GetConfiguredHttpClientHandler();
    }
}
