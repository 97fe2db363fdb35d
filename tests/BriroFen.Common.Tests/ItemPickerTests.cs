/*
 * Checks how the item picker's tree node view models are built from configuration items. Group
 * nodes expand their folders into child nodes and set each child's Parent. ItemPickerKindFactory
 * turns a stored Guid and kind pair back into a node of the matching type. An unknown id or a
 * wrong kind becomes a placeholder node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriroFen.Common.Wpf.CustomControls.ItemPicker.Enums;
using BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Helpers;
using BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items;
using VideoOS.Platform.ConfigurationItems;
using Xunit;

namespace BriroFen.Common.Tests
{
    public class ItemPickerTests
    {
        /// <summary>
        /// Configuration items take their ids as strings, so a Guid is formatted for them.
        /// </summary>
        private static string NewId() => Guid.NewGuid().ToString();

        /// <summary>
        /// Lists only the direct children of a node, not deeper ones.
        /// </summary>
        private static string[] Names(BaseItemTreeNodeViewModel node) => node.Children.Select(c => c.Name).ToArray();

        [Fact]
        public void GroupNodesBuildTheirChildrenFromTheConfiguration()
        {
            var group = new CameraGroup(NewId(), "Lobby");
            var subgroup = new CameraGroup(NewId(), "Doors");
            group.CameraGroupFolder.Add(subgroup);
            group.CameraFolder.Add(new Camera(NewId(), "Entrance"));
            subgroup.CameraFolder.Add(new Camera(NewId(), "Door 1"));

            var node = new CameraGroupTreeNodeViewModel(group);

            // The subgroup and the camera both become children, and the subgroup node builds its
            // own camera child in turn.
            Assert.Equal(new[] { "Doors", "Entrance" }, Names(node));
            Assert.Equal(new[] { "Door 1" }, Names(node.Children[0]));
            Assert.Same(node, node.Children[0].Parent);
            Assert.Equal(group.Id, node.Id);
            Assert.True(node.IsGroup);
        }

        [Fact]
        public void RecordingServersVideoWallsAccessControlAndViewsNestTheirItems()
        {
            var hardware = new Hardware(NewId(), "Encoder");
            hardware.CameraFolder.Add(new Camera(NewId(), "Camera"));
            hardware.MicrophoneFolder.Add(new Microphone(NewId(), "Microphone"));
            hardware.OutputFolder.Add(new Output(NewId(), "Relay"));
            var recorder = new RecordingServer(NewId(), "Recorder");
            recorder.HardwareFolder.Add(hardware);
            var monitor = new Monitor(NewId(), "Monitor");
            monitor.MonitorPresetFolder.Add(new MonitorPreset(NewId(), "Preset"));
            var wall = new VideoWall(NewId(), "Wall");
            wall.MonitorFolder.Add(monitor);
            var unit = new AccessControlUnit(NewId(), "Door");
            var system = new AccessControlSystem(NewId(), "Doors");
            system.AccessControlUnitFolder.Add(unit);
            var views = new ViewGroup(NewId(), "Views");
            views.ViewFolder.Add(new View(NewId(), "View"));
            views.ViewGroupFolder.Add(new ViewGroup(NewId(), "Sub"));

            // The recorder's single child is the hardware node, which gathers cameras, microphones
            // and outputs from their separate folders.
            Assert.Equal(new[] { "Camera", "Microphone", "Relay" }, Names(new RecordingServerTreeNodeViewModel(recorder).Children.Single()));
            // The boolean decides whether monitor presets are loaded: with true the monitor node
            // holds "Preset", and with false it has no children.
            Assert.Equal(new[] { "Preset" }, Names(new VideoWallGroupTreeNodeViewModel(wall, true).Children.Single()));
            Assert.Empty(new VideoWallGroupTreeNodeViewModel(wall, false).Children.Single().Children);
            // Access control units appear directly under the system node.
            Assert.Equal(new[] { "Door" }, Names(new AccessControlSystemTreeNodeViewModel(system)));
            Assert.Equal(new[] { "Sub", "View" }, Names(new ViewGroupTreeNodeViewModel(views)));
            // The public view group variant lists only subgroups and leaves out the views that the
            // plain view group node includes.
            Assert.Equal(new[] { "Sub" }, Names(new PublicViewGroupItemTreeNodeViewModel(views)));
        }

        [Fact]
        public void StoredIdsAndKindsAreRebuiltIntoNodes()
        {
            var camera = new Camera(Guid.NewGuid().ToString(), "Gate");
            var wall = new VideoWall(Guid.NewGuid().ToString(), "Wall");
            var monitor = new Monitor(Guid.NewGuid().ToString(), "Monitor");
            var views = new ViewGroup(Guid.NewGuid().ToString(), "Views");
            views.ViewGroupFolder.Add(new ViewGroup(NewId(), "Sub"));

            // The string id is turned back into a Guid because the factory keys items by Guid and
            // kind.
            var cameraNode = ItemPickerKindFactory.CreateItem(new KeyValuePair<Guid, ItemPickerKind>(new Guid(camera.Id), ItemPickerKind.Camera));
            var wallNode = ItemPickerKindFactory.CreateItem(new KeyValuePair<Guid, ItemPickerKind>(new Guid(wall.Id), ItemPickerKind.VideoWall));
            var monitorNode = ItemPickerKindFactory.CreateItem(new KeyValuePair<Guid, ItemPickerKind>(new Guid(monitor.Id), ItemPickerKind.VideoWallMonitor));
            var viewsNode = ItemPickerKindFactory.CreateItem(new KeyValuePair<Guid, ItemPickerKind>(new Guid(views.Id), ItemPickerKind.ViewGroup));
            // An id that matches nothing gives a node named "Item Unavailable" instead of null or
            // an exception.
            var missing = ItemPickerKindFactory.CreateItem(new KeyValuePair<Guid, ItemPickerKind>(Guid.NewGuid(), ItemPickerKind.Camera));
            // A real id paired with the wrong kind is also treated as unavailable.
            var wrongKind = ItemPickerKindFactory.CreateItem(new KeyValuePair<Guid, ItemPickerKind>(new Guid(camera.Id), ItemPickerKind.Microphone));

            Assert.IsType<CameraTreeNodeViewModel>(cameraNode);
            Assert.Equal(new[] { camera.Id, "Gate" }, new[] { cameraNode.Id, cameraNode.Name });
            Assert.IsType<VideoWallTreeNodeViewModel>(wallNode);
            Assert.Equal("Monitor", Assert.IsType<MonitorTreeNodeViewModel>(monitorNode).Name);
            Assert.Equal(new[] { "Sub" }, Names(viewsNode));
            Assert.Equal("Item Unavailable", missing.Name);
            Assert.Equal("Item Unavailable", wrongKind.Name);
        }
    }
}
