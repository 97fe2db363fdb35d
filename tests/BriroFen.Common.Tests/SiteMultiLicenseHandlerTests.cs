/*
 * Tests SiteMultiLicenseHandler, which holds a base licence for the event server and connection
 * licences counted per registered item. TrialConnectionLicensesCount is 2. The first connection
 * item is licensed without trial, the second is on trial, and a third is registered but expired.
 * Create switches to SmartClient in the given mode before building the handler. Stored licences
 * are read and written through the licence manager's ReservedLicenseManager, and registrations
 * survive a LicenseChangedIndication reload.
 */
using System;
using System.Linq;
using BriroFen.Common.Handlers.Multiple;
using VideoOS.Platform;
using VideoOS.Platform.License;
using Xunit;

namespace BriroFen.Common.Tests
{
    public class SiteMultiLicenseHandlerTests : HostEnvironment
    {
        private readonly SiteLicenceModel model = new SiteLicenceModel
        {
            PluginId = Guid.NewGuid(),
            BaseLicenseId = "base",
            ConnectionLicenseId = "connection",
            EventServerId = "event-server",
            EventServerName = "Event server",
            BaseLicenseName = "Base",
            ConnectionLicenseName = "Connections",
            TrialConnectionLicensesCount = 2,
        };

        /// <summary>
        /// ClientLive is the default because the last test shows other modes register nothing.
        /// </summary>
        private SiteMultiLicenseHandler Create(Mode mode = Mode.ClientLive)
        {
            Set(EnvironmentType.SmartClient, mode);
            return new SiteMultiLicenseHandler(model);
        }

        [Fact]
        public void ConnectionsAreFreeThenTrialThenExpired()
        {
            var handler = Create();

            Assert.True(handler.IsLicenseOk);
            Assert.True(handler.IsItemRegistered("event-server"));
            // True while a free or trial slot is left. After the second registration uses the last
            // of the two, it turns false.
            Assert.True(handler.CanRegisterNotExpiredItem());
            Assert.True(handler.RegisterConnectionLicenseItem("free", "Free"));
            Assert.True(handler.CanRegisterNotExpiredItem());
            Assert.True(handler.RegisterConnectionLicenseItem("trial", "Trial"));
            Assert.False(handler.CanRegisterNotExpiredItem());
            // Registration still succeeds with no slot left, but that item's licence is not OK.
            Assert.True(handler.RegisterConnectionLicenseItem("expired", "Expired"));

            Assert.Equal(new[] { true, true, false }, new[] { "free", "trial", "expired" }.Select(handler.IsItemLicenseOk));
            Assert.Equal(new[] { false, true, true }, new[] { "free", "trial", "expired" }.Select(handler.IsItemTrial));
            Assert.True(handler.IsItemRegistered("expired"));
            Assert.False(handler.IsItemRegistered("unknown"));
            handler.Close();
        }

        [Fact]
        public void StatusDetailsDescribeTheItem()
        {
            var handler = Create();
            handler.RegisterConnectionLicenseItem("free", "Free");
            handler.RegisterConnectionLicenseItem("trial", "Trial");
            handler.RegisterConnectionLicenseItem("expired", "Expired");
            // Computed the same way as the handler, 30 days from now. As a short date it matches
            // unless the day changes during the test.
            var trialEnd = DateTime.UtcNow.AddDays(30).ToShortDateString();

            // With false, the details come back as one comma-separated line about the base
            // licence. With true, the next check expects separate lines about the connection
            // licence.
            Assert.Equal("Name: Base, Base license mode: Trial, Base license expire: " + trialEnd + ", Status: Active", handler.GetLicenseStatusDetails("free", false));
            Assert.Equal(string.Join(System.Environment.NewLine, "Name: Connections", "Connection license mode: Trial", "Connection license expire: " + trialEnd, "Status: Active"), handler.GetLicenseStatusDetails("trial", true));
            Assert.EndsWith("Status: Expired", handler.GetLicenseStatusDetails("expired", false));
            // An item that was never registered gives this fixed text.
            Assert.Equal("There is no license information.", handler.GetLicenseStatusDetails("unknown", false));
            handler.Close();
        }

        [Fact]
        public void ReportedConnectionLicenceLeavesTheFreeConnectionOut()
        {
            var handler = Create();
            handler.RegisterConnectionLicenseItem("free", "Free");
            handler.RegisterConnectionLicenseItem("trial", "Trial");

            // Index 0 is the base licence holding the event server. Index 1 is the connection
            // licence, which leaves the free item out, so its Counter is 1.
            var licenses = handler.GetLicenseInformations();

            Assert.Equal("event-server", licenses[0].ItemIdentifications.Single().Id);
            Assert.Equal("trial", licenses[1].ItemIdentifications.Single().Id);
            Assert.Equal(1, licenses[1].Counter);
            handler.Close();
        }

        [Fact]
        public void RegisteredItemsOutliveALicenceChange()
        {
            var handler = Create();
            handler.RegisterConnectionLicenseItem("cam-dock", "Dock");
            handler.RegisterConnectionLicenseItem("cam-pier", "Pier");
            // The trial end of the second item is recorded so the check after the reload can
            // compare against it.
            var trialEnd = handler.GetLicenseInformations()[1].ItemIdentifications.Single().ItemTrialEnd;

            // After the reload both items stay registered, the first is still not a trial, and the
            // second keeps its trial end.
            EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.System.LicenseChangedIndication));

            Assert.True(handler.IsItemRegistered("cam-dock") && handler.IsItemRegistered("cam-pier"));
            Assert.False(handler.IsItemTrial("cam-dock"));
            Assert.Equal(trialEnd, handler.GetLicenseInformations()[1].ItemIdentifications.Single(item => item.Id == "cam-pier").ItemTrialEnd);
            handler.Close();
        }

        [Fact]
        public void UnregisteringRemovesItemsAndKeepsNonTrialOnesPending()
        {
            var reserved = EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager;
            // A stored connection licence with Expire at DateTime.MinValue loads "paid" as an
            // expired item that is not a trial.
            var expiredStored = new LicenseInformation { PluginId = model.PluginId, LicenseType = "connection", CustomData = "", Expire = DateTime.MinValue };
            expiredStored.ItemIdentifications.Add(new LicenseItem { Id = "paid", Name = "Paid" });
            reserved.SaveLicenseInformation(expiredStored);
            var handler = Create();
            handler.RegisterConnectionLicenseItem("trial", "Trial");
            Assert.False(handler.IsItemLicenseOk("paid"));

            // Unregistering a base item needs its name to match as well as its id.
            Assert.False(handler.UnRegisterBaseLicenseItem("event-server", "Other name"));
            Assert.True(handler.UnRegisterBaseLicenseItem("event-server", "Event server"));
            Assert.True(handler.UnRegisterConnectionLicenseItem("trial", "Trial"));
            Assert.True(handler.UnRegisterConnectionLicenseItem("paid", "Paid"));
            Assert.False(handler.UnRegisterConnectionLicenseItem("unknown", "Unknown"));

            Assert.False(handler.IsItemRegistered("trial"));
            // "paid" is left in the stored licence's CustomData after unregistering, while the
            // trial item is gone.
            Assert.Equal("paid", reserved.GetLicenseInformation(model.PluginId, "connection").CustomData);
            handler.Close();
        }

        [Fact]
        public void OutsideClientLiveNothingIsRegistered()
        {
            // In ClientPlayback the licence is not OK and nothing registers, not even the event
            // server.
            var handler = Create(Mode.ClientPlayback);

            Assert.False(handler.IsLicenseOk);
            Assert.False(handler.RegisterConnectionLicenseItem("connection", "Connection"));
            Assert.False(handler.IsItemRegistered("event-server"));
            handler.Close();
        }
    }
}
