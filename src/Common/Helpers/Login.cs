/*
 * Logs the process into a VideoOS.Platform management server. Connect also registers every child
 * site beneath the master site with the same credential, while VerifyConnection only tries a login
 * and leaves that server unregistered. Both methods first initialize the SDK environment, build
 * one NetworkCredential for the chosen scheme and put it in a CredentialCache keyed on the server
 * URI before calling Login. Failures in either method are caught, written to the platform log and
 * returned as false rather than thrown. The class derives from MarshalByRefObject, so code in
 * another application domain can call it through a proxy.
 */
using System.Net;

namespace Common.Helpers
{
    public class Login : System.MarshalByRefObject
    {
        /// <summary>
        /// Scheme names used both as the CredentialCache key and in BuildNetworkCredential:
        /// Negotiate for Windows accounts, Basic when the caller sets isBasic.
        /// </summary>
        private const string authTypeAD = "Negotiate";
        private const string authTypeBasic = "Basic";

        /// <summary>
        /// Walks the site tree depth first, registering each child site with a new CredentialCache
        /// keyed on that child's own URI but carrying the same credential and scheme. Connect calls
        /// it without masterOnly and the recursion passes true, so every registration here uses
        /// true. A null site item ends the recursion.
        /// </summary>
        private static void AddSites(VideoOS.Platform.Item siteItem, NetworkCredential networkCredential, string authType, bool masterOnly = true)
        {
            if (siteItem != null)
            {
                foreach (VideoOS.Platform.Item childItem in siteItem.GetChildren())
                {
                    var uri = childItem.FQID.ServerId.Uri;
                    VideoOS.Platform.SDK.Environment.AddServer(false, childItem, new CredentialCache() { { uri, authType, networkCredential } }, masterOnly);
                    AddSites(childItem, networkCredential, authType, true);
                }
            }
        }

        /// <summary>
        /// Connects to a server
        /// <param name="userName">User name</param>
        /// <param name="password">Password</param>
        /// <param name="isBasic">Is it a basic user?</param>
        /// <param name="masterOnly">Connect to one server or to sites also</param>
        /// </summary>
        public bool Connect(System.Uri server, string userName, string password, bool isBasic = false, bool masterOnly = true)
        {
            // Starts true and is cleared only by the catch block, so an exception from
            // initialization, registration, login or site discovery yields false.
            bool result = true;

            string authType = isBasic ? authTypeBasic : authTypeAD;

            try
            {
                VideoOS.Platform.SDK.Environment.Initialize();

                NetworkCredential networkCredential =
                VideoOS.Platform.Login.Util.BuildNetworkCredential(server, userName, password, authType);

                CredentialCache cache = new CredentialCache();
                cache.Add(server, authType, networkCredential);

                // Clears earlier registrations so this login replaces any previous connection
                // instead of adding to it.
                VideoOS.Platform.SDK.Environment.RemoveAllServers();
                VideoOS.Platform.SDK.Environment.AddServer(false, server, cache, masterOnly);

                VideoOS.Platform.SDK.Environment.Login(server, true);

                // Stored on the environment manager only after Login returns; if Login throws,
                // these keep their previous values.
                VideoOS.Platform.EnvironmentManager.Instance.LoginNetworkCredential = networkCredential;
                VideoOS.Platform.EnvironmentManager.Instance.LoginAuthType = authType;
                VideoOS.Platform.EnvironmentManager.Instance.LoginCredentialCache = cache;
                // Site discovery starts from the master site item and runs after Login; a failure
                // here still makes Connect return false even though the master login went through.
                AddSites(VideoOS.Platform.EnvironmentManager.Instance.GetSiteItem(VideoOS.Platform.EnvironmentManager.Instance.MasterSite), networkCredential, authType);
            }
            catch (System.Exception ex)
            {
                VideoOS.Platform.EnvironmentManager.Instance.Log(true, nameof(Connect), ex.Message);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Try a connection to the server
        /// </summary>
        /// <param name="server">Server domain</param>
        /// <param name="userName">User name</param>
        /// <param name="password">Password</param>
        /// <param name="isBasic">Is it a basic user?</param>
        public bool VerifyConnection(System.Uri server, string userName, string password, bool isBasic = false)
        {
            // Starts false and becomes true only when IsLoggedIn confirms the login.
            bool result = false;

            string authType = isBasic ? authTypeBasic : authTypeAD;

            try
            {
                VideoOS.Platform.SDK.Environment.Initialize();

                NetworkCredential networkCredential = VideoOS.Platform.Login.Util.BuildNetworkCredential(server, userName, password, authType);

                CredentialCache cache = new CredentialCache();
                cache.Add(server, authType, networkCredential);

                // Unlike Connect, existing registrations are not cleared here; only this server is
                // removed again in the finally block.
                VideoOS.Platform.SDK.Environment.AddServer(false, server, cache, true);
                VideoOS.Platform.SDK.Environment.Login(server, true);
                if (VideoOS.Platform.SDK.Environment.IsLoggedIn(server))
                {
                    result = true;
                    // Logs out at once, so the check keeps no session open.
                    VideoOS.Platform.SDK.Environment.Logout(server);
                }

            }
            catch (System.Exception ex)
            {
                VideoOS.Platform.EnvironmentManager.Instance.Log(true, nameof(VerifyConnection), ex.Message);
            }
            finally
            {
                // Runs on success, on failure and after an exception, so the server registered
                // above does not stay registered after the check.
                VideoOS.Platform.SDK.Environment.RemoveServer(server);
            }

            return result;
        }
    }
}
