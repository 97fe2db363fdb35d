/*
 * Tests that ConfigurationService keeps a shared copy and a per-user copy of a configuration
 * apart, gives back defaults for a type never saved, and passes each save to a registered change
 * callback only until it is unregistered. The two ConfigurationBase subclasses return different
 * Ids, so their stored options sit under different keys in the process-wide Configuration store.
 */
using System;
using System.Net;
using BriroFen.Common.Services.Configuration;
using VideoOS.Platform;
using Xunit;

namespace BriroFen.Common.Tests
{
    public class PluginConfiguration : ConfigurationBase
    {
        public override Guid Id => new Guid("0b7a4c52-51f4-4c83-9b1b-8e0d7c4f2a10");

        public string Value { get; set; }
    }

    public class NeverStoredConfiguration : ConfigurationBase
    {
        public override Guid Id => new Guid("0b7a4c52-51f4-4c83-9b1b-8e0d7c4f2a11");

        public string Value { get; set; } = "default";
    }

    public class ConfigurationServiceTests
    {
        [Fact]
        public void SavedValuesComeBackSharedAndPerUserApart()
        {
            // The stub keys per-user options by the id plus the login user name, so a credential
            // must be set before the per-user save and read.
            EnvironmentManager.Instance.LoginNetworkCredential = new NetworkCredential("alice", "secret");
            using (var service = new ConfigurationService())
            {
                Assert.True(service.SaveConfiguration(new PluginConfiguration { Value = "shared" }));
                Assert.True(service.SaveConfigurationForCurrentUser(new PluginConfiguration { Value = "alice's" }));

                var shared = service.GetConfiguration<PluginConfiguration>();
                var own = service.GetConfigurationForCurrentUser<PluginConfiguration>();
                // Nothing was ever saved under this Id, so the service hands back a new instance
                // that still holds its property default.
                var nothing = service.GetConfiguration<NeverStoredConfiguration>();

                Assert.Equal("shared", shared.Value);
                Assert.Equal("alice's", own.Value);
                Assert.NotEqual(default(DateTime), shared.LastSaved);
                Assert.NotEqual(default(DateTime), shared.LastRead);
                Assert.Equal("default", nothing.Value);
                // LastRead stays at its default when no stored configuration was found.
                Assert.Equal(default(DateTime), nothing.LastRead);
            }
        }

        [Fact]
        public void ASaveReachesTheCallbackUntilUnregistered()
        {
            using (var service = new ConfigurationService())
            {
                PluginConfiguration received = null;
                service.RegisterConfigurationChangedCallback<PluginConfiguration>(configuration => received = configuration);

                service.SaveConfiguration(new PluginConfiguration { Value = "first" });
                // The test polls instead of checking at once, so the callback may arrive later
                // than the save returns; the assertion fails if it never sees "first".
                Assert.True(Wait.Until(() => received?.Value == "first"));

                service.Unregister<PluginConfiguration>();
                service.SaveConfiguration(new PluginConfiguration { Value = "second" });
                // Gives a late callback time to arrive, so the check below would catch a delivery
                // made after Unregister.
                System.Threading.Thread.Sleep(300);

                Assert.Equal("first", received.Value);
            }
        }
    }
}
