/*
 * Creates a WCF ServerCommandServiceClient for a site's management server, using the login
 * settings the VideoOS platform caches for that site. Basic users get HTTPS with a
 * BasicHttpBinding, transport security and a username and password. Other users get plain HTTP
 * with a WSHttpBinding and Windows message credentials. The client is built once in the
 * constructor and exposed through Client. The wrapper itself never opens, closes or disposes the
 * client.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Text;
using System.Xml;
using VideoOS.Common.Proxy.Server.WCF;
using VideoOS.Platform;
using VideoOS.Platform.Login;
using VideoOS.Platform.Util;

namespace BriroFen.Common.Services
{
    public class ServerCommandServiceClientWrapper
    {
        private const string ServicePath = "ManagementServer/ServerCommandService.svc";
        private readonly ServerCommandServiceClient client;
        private readonly FQID site;

        public ServerCommandServiceClientWrapper(FQID site)
        {
            this.site = site;
            var settings = LoginSettingsCache.GetLoginSettings(site);
            // Basic credentials travel in the transport, so they need HTTPS. No port is set, so
            // the URI uses the scheme's default port.
            var uriBuilder = new UriBuilder
            {
                Scheme = settings.IsBasicUser ? Uri.UriSchemeHttps : Uri.UriSchemeHttp,
                Host = site.ServerId.ServerHostname,
                Path = ServicePath
            };
            client = CreateClient(settings, uriBuilder.Uri);
        }

        public ServerCommandServiceClient Client { get { return client; } }

        private ServerCommandServiceClient CreateClient(LoginSettings loginSettings, Uri uri)
        {
            var binding = GetBinding(loginSettings.IsBasicUser);

            // The endpoint identity is a service principal name built from the URI. Windows
            // authentication checks the server against it.
            var spn = SpnFactory.GetSpn(uri);
            var epa = new EndpointAddress(uri, EndpointIdentity.CreateSpnIdentity(spn));
            var serverCommandServiceClient = new ServerCommandServiceClient(binding, epa);

            if (loginSettings.IsBasicUser)
            {
                // The account name is sent with a "[BASIC]\" prefix in front of the cached user
                // name.
                serverCommandServiceClient.ClientCredentials.UserName.UserName = "[BASIC]\\" + loginSettings.NetworkCredential.UserName;
                serverCommandServiceClient.ClientCredentials.UserName.Password = loginSettings.NetworkCredential.Password;
                // ChainTrust requires the server certificate to chain to a trusted root. Otherwise
                // the connection is refused.
                serverCommandServiceClient.ClientCredentials.ServiceCertificate.SslCertificateAuthentication =
                    new X509ServiceCertificateAuthentication { CertificateValidationMode = X509CertificateValidationMode.ChainTrust };
            }
            else
            {
                // Windows credentials are looked up by the site's server id rather than taken from
                // loginSettings.
                serverCommandServiceClient.ClientCredentials.Windows.ClientCredential = LoginSettingsCache.GetNetworkCredential(site.ServerId);
            }

            return serverCommandServiceClient;
        }

        private Binding GetBinding(bool isBasic)
        {
            if (isBasic)
            {
                // All size limits are raised to int.MaxValue, so large responses are not rejected
                // by WCF's default limits. MaxBufferSize is set with them because buffered
                // transfer requires it to match MaxReceivedMessageSize.
                return new BasicHttpBinding
                {
                    ReaderQuotas = { MaxStringContentLength = int.MaxValue },
                    MaxReceivedMessageSize = int.MaxValue,
                    MaxBufferSize = int.MaxValue,
                    MaxBufferPoolSize = int.MaxValue,
                    HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                    MessageEncoding = WSMessageEncoding.Text,
                    TextEncoding = Encoding.UTF8,
                    UseDefaultWebProxy = true,
                    AllowCookies = false,
                    Security =
                    {
                        Mode = BasicHttpSecurityMode.Transport,
                        Transport =
                        {
                            ClientCredentialType = HttpClientCredentialType.Basic
                        }
                    }
                };
            }

            var binding = new WSHttpBinding();
            binding.Security.Message.ClientCredentialType = MessageCredentialType.Windows;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferPoolSize = int.MaxValue;
            // This replaces the whole quotas object with the maximum values, which already include
            // the string length set above.
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;

            return binding;
        }
    }
}
