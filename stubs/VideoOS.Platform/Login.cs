// Part of the stand-in for the VMS SDK: sign-in to the one VMS it serves, at this machine.
using System;
using System.Collections.Concurrent;
using System.Net;
using VideoOS.Platform.Login;

namespace VideoOS.Platform.Login
{
    public static class Util
    {
        public static NetworkCredential BuildNetworkCredential(Uri server, string userName, string password, string authType)
        {
            return new NetworkCredential(userName, password);
        }
    }

    public class LoginSettings
    {
        public LoginSettings(Uri uri, NetworkCredential credential, Guid id, string name)
        {
            Uri = uri;
            NetworkCredential = credential;
        }

        public Uri Uri { get; }

        public NetworkCredential NetworkCredential { get; }

        public bool IsBasicUser { get; internal set; }
    }

    public static class LoginSettingsCache
    {
        private static readonly ConcurrentDictionary<string, LoginSettings> settings = new ConcurrentDictionary<string, LoginSettings>();

        public static LoginSettings GetLoginSettings(FQID site) => GetLoginSettings(site.ServerId);

        public static LoginSettings GetLoginSettings(ServerId serverId)
        {
            return settings.TryGetValue(serverId.Uri.ToString(), out var loginSettings) ? loginSettings : null;
        }

        public static NetworkCredential GetNetworkCredential(ServerId serverId) => GetLoginSettings(serverId)?.NetworkCredential;

        public static void AddLoginSettings(LoginSettings loginSettings) => settings[loginSettings.Uri.ToString()] = loginSettings;

        internal static void Remove(Uri server) => settings.TryRemove(server.ToString(), out _);

        internal static void Clear() => settings.Clear();
    }
}

namespace VideoOS.Platform.Util
{
    public static class SpnFactory
    {
        public static string GetSpn(Uri uri) => "HTTP/" + uri.Host;
    }
}

namespace VideoOS.Platform.SDK
{
    public static class Environment
    {
        private static readonly ConcurrentDictionary<string, CredentialCache> servers = new ConcurrentDictionary<string, CredentialCache>();
        private static readonly ConcurrentDictionary<string, bool> loggedIn = new ConcurrentDictionary<string, bool>();

        public static void Initialize() => EnvironmentManager.Instance.EnvironmentType = EnvironmentType.Standalone;

        public static void AddServer(bool secureOnly, Uri server, CredentialCache credentials, bool masterOnly) => servers[server.ToString()] = credentials;

        public static void AddServer(bool secureOnly, Item site, CredentialCache credentials, bool masterOnly) => AddServer(secureOnly, site.FQID.ServerId.Uri, credentials, masterOnly);

        public static void Login(Uri server, bool masterOnly)
        {
            if (!servers.TryGetValue(server.ToString(), out var credentials))
            {
                throw new InvalidOperationException("The server " + server + " was not added.");
            }

            // This stub never contacts the server, unlike the SDK, which logs in over the network.
            // It only checks the host against the master site's host name, then caches the
            // credential, preferring the Basic one to the Negotiate one.
            if (server.Host != EnvironmentManager.Instance.MasterSite.ServerId.ServerHostname)
            {
                throw new WebException("The server " + server + " cannot be reached.");
            }

            var basic = credentials.GetCredential(server, "Basic");
            var credential = basic ?? credentials.GetCredential(server, "Negotiate");
            LoginSettingsCache.AddLoginSettings(new LoginSettings(server, credential, Guid.Empty, server.Host) { IsBasicUser = basic != null });
            loggedIn[server.ToString()] = true;
        }

        public static bool IsLoggedIn(Uri server) => loggedIn.ContainsKey(server.ToString());

        public static void Logout(Uri server)
        {
            loggedIn.TryRemove(server.ToString(), out _);
            LoginSettingsCache.Remove(server);
        }

        public static void Logout()
        {
            loggedIn.Clear();
            LoginSettingsCache.Clear();
        }

        public static void RemoveServer(Uri server) => servers.TryRemove(server.ToString(), out _);

        public static void RemoveAllServers() => servers.Clear();
    }
}
