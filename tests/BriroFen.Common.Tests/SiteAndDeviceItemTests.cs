/*
 * Checks helpers built on VideoOS configuration. They list devices by kind and read PTZ from an
 * item's properties. They also find the master site and its child sites, and build items from ids
 * or configuration items. Tests add items to the shared Configuration.Instance and
 * EnvironmentManager.Instance, so every item gets a new Guid object id to stay distinct from items
 * added elsewhere. The two item factories are aliased and run on the same inputs to show they
 * agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriroFen.Common.Helpers;
using BriroFen.Common.Helpers.DeviceItem;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using Xunit;
using UtilFactory = BriroFen.Common.Helpers.VideoOSUtil.ItemFactory;
using VideoOSFactory = BriroFen.Common.Helpers.VideoOS.ItemFactory;

namespace BriroFen.Common.Tests
{
    public class SiteAndDeviceItemTests
    {
        /// <summary>
        /// Builds an item on the master site's server with a new ObjectId and an empty parent id.
        /// folderType decides whether the item acts as a folder.
        /// </summary>
        private static Item Device(Guid kind, FolderType folderType = FolderType.No)
        {
            var serverId = EnvironmentManager.Instance.MasterSite.ServerId;
            return new Item(new FQID(serverId, Guid.Empty, null, folderType, kind) { ObjectId = Guid.NewGuid() }, "device");
        }

        [Fact]
        public void DevicesAreListedByKindWithFoldersFlattenedExceptOnTheEventServer()
        {
            var camera = Device(Kind.Camera);
            var nested = Device(Kind.Camera);
            // A SystemDefined folder holding a camera shows how each helper treats folders.
            var folder = Device(Kind.Camera, FolderType.SystemDefined);
            folder.AddChild(nested);
            var microphone = Device(Kind.Microphone);
            Configuration.Instance.AddItems(Kind.Camera, camera, folder);
            Configuration.Instance.AddItems(Kind.Microphone, microphone);

            // The default helper replaces a folder with its children, so the nested camera is
            // listed and the folder is not. The event server helper returns the registered items
            // as they were added.
            var flattened = new DefaultDeviceItemHelper().GetCameras();
            var asTheyAre = new EventServerDeviceItemHelper().GetCameras();

            Assert.Contains(camera, flattened);
            Assert.Contains(nested, flattened);
            Assert.DoesNotContain(folder, flattened);
            Assert.Contains(folder, asTheyAre);
            Assert.DoesNotContain(nested, asTheyAre);
            Assert.Contains(microphone, new DefaultDeviceItemHelper().GetMicrophones());
            // Cameras are listed only from the camera kind, so the microphone never shows up
            // there.
            Assert.DoesNotContain(microphone, flattened);
        }

        [Fact]
        public void PtzIsReadFromTheItemsPropertiesForAnItemAndForACameraId()
        {
            var ptz = UtilFactory.Create(Guid.NewGuid(), Kind.Camera, "ptz", properties: new Dictionary<string, string> { { "PTZ", "Yes" } });
            // Lower-case "yes" shows the check is case-sensitive: only "Yes" marks a PTZ camera.
            var fixedCamera = UtilFactory.Create(Guid.NewGuid(), Kind.Camera, "fixed", properties: new Dictionary<string, string> { { "PTZ", "yes" } });
            Configuration.Instance.AddItems(Kind.Camera, ptz, fixedCamera);

            Assert.True(ptz.IsPtzCamera());
            Assert.False(fixedCamera.IsPtzCamera());
            // The Guid overload finds the camera in the configuration by object id. An id that was
            // never added gives false rather than an exception.
            Assert.True(ptz.FQID.ObjectId.IsPtzCamera());
            Assert.False(fixedCamera.FQID.ObjectId.IsPtzCamera());
            Assert.False(Guid.NewGuid().IsPtzCamera());
        }

        [Fact]
        public void MasterSiteListsItsChildSites()
        {
            // An item on another server, added under the master site's item, is what the manager
            // reports as a child site.
            var childServer = new ServerId("ManagementServer", new Uri("http://child.localhost/"));
            var child = new Item(new FQID(childServer, Guid.Empty, null, FolderType.No, Guid.Empty) { ObjectId = Guid.NewGuid() }, "child");
            EnvironmentManager.Instance.GetSiteItem(EnvironmentManager.Instance.MasterSite).AddChild(child);

            var manager = MFAManager.Instance;

            Assert.Equal(EnvironmentManager.Instance.MasterSite.ObjectId, manager.MasterSite.FQID.ObjectId);
            Assert.Contains(manager.ChildSites, site => site.FQID.ObjectId == child.FQID.ObjectId);
            // One child site is enough for IsMaster to be true and IsSingleSite to be false.
            Assert.True(manager.IsMaster);
            Assert.False(manager.IsSingleSite);
        }

        [Fact]
        public void ItemsAreBuiltFromIdsOnTheMasterSiteWithTheirProperties()
        {
            var id = Guid.NewGuid();

            var item = VideoOSFactory.Create(id, Kind.Camera, "camera", properties: new Dictionary<string, string> { { "PTZ", "No" } });
            // Passing a ServerId puts the item on that server. Without it the item uses the master
            // site's own ServerId instance, as Assert.Same at the next check shows.
            var elsewhere = UtilFactory.Create(id, Kind.Camera, "camera", new ServerId("RecordingServer", new Uri("http://recorder.localhost/")));

            Assert.Equal(id, item.FQID.ObjectId);
            Assert.Equal(Kind.Camera, item.FQID.Kind);
            Assert.Same(EnvironmentManager.Instance.MasterSite.ServerId, item.FQID.ServerId);
            Assert.Equal("No", item.Properties["PTZ"]);
            Assert.Equal("recorder.localhost", elsewhere.FQID.ServerId.ServerHostname);
        }

        [Fact]
        public void ConfigurationItemsNeedAnIdAndAName()
        {
            var id = Guid.NewGuid();
            var complete = new ConfigurationItem
            {
                Properties = new[] { new Property { Key = "Id", Value = id.ToString() }, new Property { Key = "Name", Value = "door" } },
                Path = "Door[1]",
                ParentPath = "Doors",
                ItemType = "Door",
            };
            // Each of these lacks exactly one of the two required properties.
            var noId = new ConfigurationItem { Properties = new[] { new Property { Key = "Name", Value = "door" } } };
            var noName = new ConfigurationItem { Properties = new[] { new Property { Key = "Id", Value = id.ToString() } } };

            // Both factories go through identical checks, so any difference between them fails
            // here.
            foreach (Func<ConfigurationItem, Item> create in new Func<ConfigurationItem, Item>[] { c => UtilFactory.Create(c, Kind.InputEvent), c => VideoOSFactory.Create(c, Kind.InputEvent) })
            {
                var item = create(complete);
                Assert.Equal(id, item.FQID.ObjectId);
                Assert.Equal("door", item.Name);
                Assert.Equal(new[] { "Door[1]", "Doors", "Door" }, new[] { item.Properties["Path"], item.Properties["ParentPath"], item.Properties["ItemType"] });
                // Assert.Throws matches the exact type, so a missing key raises a plain Exception
                // whose message names that key.
                Assert.Equal("Id was missing in the properties of the configuration item", Assert.Throws<Exception>(() => create(noId)).Message);
                Assert.Equal("Name was missing in the properties of the configuration item", Assert.Throws<Exception>(() => create(noName)).Message);
                // A null configuration item gives null instead of throwing.
                Assert.Null(create(null));
            }
        }
    }
}
