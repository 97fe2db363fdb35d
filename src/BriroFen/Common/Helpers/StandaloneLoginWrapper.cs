/*
 * Manages SDK server logins for a standalone process. The constructor initializes the SDK
 * environment, rejects any environment other than Standalone and clears previously added servers.
 * LoginToSite builds a credential for Basic or Negotiate authentication, registers the server with
 * that credential cache and logs in. The logout methods remove servers before logging out.
 * Failures are logged through EnvironmentManager and rethrown, so a returned true means success,
 * and as a MarshalByRefObject the class can be called across application domain boundaries.
 */
using System;
using System.Drawing.Imaging;
using System.Net;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Live;
using VideoOS.Platform.Login;
using VideoOS.Platform.Messaging;

namespace BriroFen.Common.Helpers
{
    using Environment = global::VideoOS.Platform.SDK.Environment;

    public class StandaloneLoginWrapper :
        MarshalByRefObject
    {
        private const string authTypeAD = "Negotiate";
        private const string authTypeBasic = "Basic";

        public StandaloneLoginWrapper()
        {
            Environment.Initialize();
            if (EnvironmentManager.Instance.EnvironmentType != EnvironmentType.Standalone)
            {
                throw new Exception("Environment is not Standalone");
            }
            Environment.RemoveAllServers();
        }

        public bool LoginToSite(Uri server, string userName, string password, bool isBasic = false, bool secureOnly = false, bool masterOnly = false)
        {
            bool returnResult = false;
            try
            {
                // isBasic selects "Basic"; otherwise "Negotiate" lets Windows choose Kerberos or
                // NTLM.
                string authType = isBasic ? authTypeBasic : authTypeAD;

                NetworkCredential networkCredential = Util.BuildNetworkCredential(server, userName, password, authType);

                CredentialCache credentialCache = new CredentialCache();
                // The cache holds the credential only under this server URI and scheme.
                credentialCache.Add(server, authType, networkCredential);

                // The server must be registered with its credential cache before Login, which looks
                // it up by URI and signs in under the cache's scheme.
                Environment.AddServer(secureOnly, server, credentialCache, masterOnly);
                Environment.Login(server, masterOnly);

                returnResult = true;
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(true, nameof(LoginToSite), ex.Message);
                throw ex;
            }
            return returnResult;
        }

        /// <summary>
        /// Stores the credential, scheme and cache on EnvironmentManager for later use, without
        /// adding a server or logging in.
        /// </summary>
        public void SetCurrentEnvironmentNetworkCredentials(Uri server, string userName, string password, bool isBasic = false)
        {
            string authType = isBasic ? authTypeBasic : authTypeAD;

            NetworkCredential networkCredential = Util.BuildNetworkCredential(server, userName, password, authType);

            CredentialCache credentialCache = new CredentialCache();
            credentialCache.Add(server, authType, networkCredential);

            EnvironmentManager.Instance.LoginNetworkCredential = networkCredential;
            EnvironmentManager.Instance.LoginAuthType = authType;
            EnvironmentManager.Instance.LoginCredentialCache = credentialCache;
        }

        public bool LogoutFromSite(Uri server)
        {
            bool returnResult = false;
            try
            {
                // Removes the server from the environment before logging out of it; any exception
                // is logged and rethrown.
                Environment.RemoveServer(server);
                Environment.Logout(server);
                returnResult = true;
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(true, nameof(LogoutFromSite), ex.Message);
                throw ex;
            }
            return returnResult;
        }

        public bool LogoutFromAllSites()
        {
            bool returnResult = false;
            try
            {
                // Clears all servers, then logs out of every site.
                Environment.RemoveAllServers();
                Environment.Logout();
                returnResult = true;
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(true, nameof(LogoutFromAllSites), ex.Message);
                throw ex;
            }
            return returnResult;
        }
    }
}
