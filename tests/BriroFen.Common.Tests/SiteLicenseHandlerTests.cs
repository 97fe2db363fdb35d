/*
 * Tests SiteLicenseHandler across environment types. Built under Administration, it creates a
 * 30-day trial and stores it. A SmartClient handler built afterwards finds that stored trial.
 * Without a stored trial, a SmartClient handler reports no licence. Set chooses the environment
 * type before each handler is built, and every handler made here is closed before its test ends.
 */
using System;
using BriroFen.Common.Handlers.Single;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using Xunit;

namespace BriroFen.Common.Tests
{
    public class SiteLicenseHandlerTests : HostEnvironment
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets a new PluginId and cannot find
        /// trials stored by another test.
        /// </summary>
        private readonly SiteLicenceModel model = new SiteLicenceModel { PluginId = Guid.NewGuid(), LicenceId = "site", Name = "Site" };

        [Fact]
        public void AdministrationMakesAndStoresATrialThatOthersFind()
        {
            Set(EnvironmentType.Administration);
            var administration = new SiteLicenseHandler(model);

            Assert.True(administration.HasLicense);
            Assert.True(administration.IsLicenseOk);
            Assert.True(administration.IsTrial);
            Assert.Null(administration.GetErrorMessage());
            // The window from 29.9 to 30 days allows for the time between building the handler and
            // this check.
            Assert.InRange(administration.Expire, DateTime.UtcNow.AddDays(29.9), DateTime.UtcNow.AddDays(30));
            Assert.Equal("Your trial version will expire on " + administration.Expire.ToShortDateString() + ".", administration.GetWarningMessage());

            Set(EnvironmentType.SmartClient);
            var client = new SiteLicenseHandler(model);
            Assert.True(client.IsLicenseOk);
            // An identical expiry shows the client read the stored trial instead of making its
            // own.
            Assert.Equal(administration.Expire, client.Expire);
            client.Close();
            administration.Close();
        }

        [Fact]
        public void WithoutAStoredTrialThereIsNoLicence()
        {
            Set(EnvironmentType.SmartClient);
            var handler = new SiteLicenseHandler(model);

            Assert.False(handler.HasLicense);
            Assert.False(handler.IsLicenseOk);
            // With no stored trial there is an error ending in the trial-generation hint, and no
            // warning.
            Assert.EndsWith("in order to generate trial license.", handler.GetErrorMessage());
            Assert.Null(handler.GetWarningMessage());
            handler.Close();
        }

        [Fact]
        public void ALicenceChangeReloadsUntilClosed()
        {
            Set(EnvironmentType.SmartClient);
            var open = new SiteLicenseHandler(model);
            var closed = new SiteLicenseHandler(model);
            closed.Close();

            Set(EnvironmentType.Administration);
            new SiteLicenseHandler(model).Close();
            Set(EnvironmentType.SmartClient);
            // The change notice makes the open handler reload and find the trial just stored. The
            // closed handler stays without a licence because Close ends its reaction to the
            // notice.
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.System.LicenseChangedIndication));

            Assert.True(open.IsLicenseOk);
            Assert.False(closed.HasLicense);
            // Reinit reloads on demand and keeps the licence.
            open.Reinit();
            Assert.True(open.IsLicenseOk);
            open.Close();
        }
    }
}
