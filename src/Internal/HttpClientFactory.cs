/*
 * Builds an HttpClient over a fresh handler whose settings come from constants and LicenseOptions.
 */
using System.Net.Http;
using System.Security.Authentication;

namespace Dorvatix.Licensing.Internal;

internal static class HttpClientFactory
{
    /// <summary>
    /// Combined flags let the handler negotiate only TLS 1.2 or 1.3.
    /// </summary>
    private const SslProtocols _sslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13;

    public static HttpClient Create()
    {
        HttpClientHandler httpClientHandler = new() { SslProtocols = _sslProtocols };

        if (LicenseOptions.AllowUntrustedSslCertificates)
        {
            httpClientHandler.ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) => true;
        }

        return new HttpClient(httpClientHandler);
    }
}
