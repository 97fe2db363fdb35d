/*
 * Tests the login helpers against the host's environment. StandaloneLoginWrapper and Login sign in
 * and out, set credentials and report failures. ServerCommandServiceClientWrapper builds its
 * service client from the logged-in site. AppDomainWrapper and LoggedInAppDomainWrapper create
 * separate domains that load plugin assemblies and, for the latter, log in on their own.
 * LoginTests inherits HostEnvironment, and its Dispose logs out and removes all servers before the
 * environment type and mode are put back.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using BriroFen.Common.ApplicationDomain;
using BriroFen.Common.Helpers;
using BriroFen.Common.Services;
using VideoOS.Platform;
using VideoOS.Platform.Login;
using Xunit;
using Sdk = VideoOS.Platform.SDK.Environment;

namespace BriroFen.Common.Tests
{
    /// <summary>Created inside an isolated domain; reports what that domain sees.</summary>
    public class DomainProbe : MarshalByRefObject
    {
        /// <summary>
        /// Instances are created in another domain and reached through a proxy, so each property
        /// reports on that domain, not the caller's.
        /// </summary>
        public bool IsLoggedIn => Sdk.IsLoggedIn(new Uri("http://localhost/"));

        public string[] LoadedAssemblies => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name).ToArray();

        public string DomainName => AppDomain.CurrentDomain.FriendlyName;
    }

    public class LoginTests : HostEnvironment
    {
        private static readonly Uri Server = new Uri("http://localhost/");
        private static readonly Uri Unknown = new Uri("http://unknown.localhost/");

        public override void Dispose()
        {
            // Logging out and clearing servers first means each test starts with no session left
            // over from the previous one.
            Sdk.Logout();
            Sdk.RemoveAllServers();
            base.Dispose();
        }

        [Fact]
        public void StandaloneWrapperLogsInAndOut()
        {
            var wrapper = new StandaloneLoginWrapper();

            Assert.Equal(EnvironmentType.Standalone, EnvironmentManager.Instance.EnvironmentType);
            Assert.True(wrapper.LoginToSite(Server, "operator", "secret"));
            Assert.True(Sdk.IsLoggedIn(Server));
            // An unreachable site makes LoginToSite throw, and it logs an "Error LoginToSite" line
            // first.
            Assert.ThrowsAny<Exception>(() => wrapper.LoginToSite(Unknown, "operator", "secret"));
            Assert.Contains(EnvironmentManager.Instance.ReadLog(), line => line.Contains("Error LoginToSite"));

            // Passing true sets the auth type to Basic and stores the credential in the cache
            // under the server and "Basic".
            wrapper.SetCurrentEnvironmentNetworkCredentials(Server, "viewer", "pw", true);
            Assert.Equal("viewer", EnvironmentManager.Instance.LoginNetworkCredential.UserName);
            Assert.Equal("Basic", EnvironmentManager.Instance.LoginAuthType);
            Assert.Same(EnvironmentManager.Instance.LoginNetworkCredential, EnvironmentManager.Instance.LoginCredentialCache.GetCredential(Server, "Basic"));

            Assert.True(wrapper.LogoutFromSite(Server));
            Assert.False(Sdk.IsLoggedIn(Server));
            Assert.True(wrapper.LoginToSite(Server, "operator", "secret"));
            // LogoutFromAllSites also ends the session opened just before it.
            Assert.True(wrapper.LogoutFromAllSites());
            Assert.False(Sdk.IsLoggedIn(Server));
        }

        [Fact]
        public void StandaloneWrapperSignsABasicUserInAsBasic()
        {
            Assert.True(new StandaloneLoginWrapper().LoginToSite(Server, "guard07", "secret", isBasic: true));

            // Logging in as basic is recorded in the master site's login settings along with the
            // user name.
            var settings = LoginSettingsCache.GetLoginSettings(EnvironmentManager.Instance.MasterSite);
            Assert.True(settings.IsBasicUser);
            Assert.Equal("guard07", settings.NetworkCredential.UserName);
        }

        [Fact]
        public void ConnectAndVerifyConnection()
        {
            var login = new global::Common.Helpers.Login();

            // Connect uses Negotiate, that is Windows authentication, and returns false for an
            // unknown server instead of throwing.
            Assert.True(login.Connect(Server, "operator", "secret"));
            Assert.True(Sdk.IsLoggedIn(Server));
            Assert.Equal("operator", EnvironmentManager.Instance.LoginNetworkCredential.UserName);
            Assert.Equal("Negotiate", EnvironmentManager.Instance.LoginAuthType);
            Assert.False(login.Connect(Unknown, "operator", "secret"));

            // VerifyConnection reports whether a login would succeed, as a bool.
            Assert.True(login.VerifyConnection(Server, "operator", "secret"));
            Assert.False(login.VerifyConnection(Unknown, "operator", "secret"));
            Assert.ThrowsAny<Exception>(() => Sdk.Login(Server, true));
        }

        [Fact]
        public void ServerCommandClientForAWindowsUser()
        {
            // The basic user's client sets SslCertificateAuthentication, which Mono does not
            // implement, so only the Windows user's client is built here.
            var site = EnvironmentManager.Instance.MasterSite;
            new global::Common.Helpers.Login().Connect(Server, "operator", "secret");
            var windows = new ServerCommandServiceClientWrapper(site).Client;

            // The endpoint is the server address plus the ManagementServer service path, over
            // WSHttpBinding, using the Windows credential from the login.
            Assert.Equal("http://localhost/ManagementServer/ServerCommandService.svc", windows.Endpoint.Address.Uri.ToString());
            Assert.IsType<WSHttpBinding>(windows.Endpoint.Binding);
            Assert.Equal("operator", windows.ClientCredentials.Windows.ClientCredential.UserName);
        }

        [Fact]
        public void IsolatedDomainLoadsItsFolderAndLogsInThere()
        {
            var baseFolder = Path.GetDirectoryName(typeof(AppDomainWrapper).Assembly.Location);
            // The isolated domain loads assemblies from this subfolder of the test assembly's
            // folder, so a copy of Newtonsoft.Json is put there.
            var plugins = Directory.CreateDirectory(Path.Combine(baseFolder, "IsolatedPlugins"));
            File.Copy(typeof(Newtonsoft.Json.JsonConvert).Assembly.Location, Path.Combine(plugins.FullName, "Newtonsoft.Json.dll"), true);

            var isolated = new AppDomainWrapper(new AppDomainModel { ApplicationName = "Test", DomainName = "Isolated", AssembliesFolder = "IsolatedPlugins" });
            var probe = isolated.CreateInstance<DomainProbe>();
            var loggedInDomain = new LoggedInAppDomainWrapper(new LoggedInAppDomainModel { DomainName = "LoggedIn", UserName = "operator", Password = "secret" });
            var loggedIn = loggedInDomain.CreateInstance<DomainProbe>();

            // The domain's friendly name starts with the configured DomainName but need not equal
            // it.
            Assert.StartsWith("Isolated", probe.DomainName);
            Assert.Contains("Newtonsoft.Json", probe.LoadedAssemblies);
            Assert.False(probe.IsLoggedIn);
            Assert.True(loggedIn.IsLoggedIn);
            // The LoggedIn domain's login stays inside that domain, so the test domain itself is
            // still logged out.
            Assert.False(Sdk.IsLoggedIn(Server));
            isolated.Dispose();
            // Disposing a wrapper unloads its domain, so calls through a proxy made in it now
            // fail.
            Assert.ThrowsAny<Exception>(() => probe.DomainName);
            loggedInDomain.Dispose();
            Assert.ThrowsAny<Exception>(() => loggedIn.DomainName);
            plugins.Delete(true);
        }
    }
}
