/*
 * Rebuilds item picker tree nodes from stored pairs of item id and ItemPickerKind. CreateItem
 * chooses, for each kind, a configuration item class and a node view model class; a CreateInstance
 * overload makes the item from an FQID, or for view groups from a configuration path on the master
 * site, and then wraps it in the node. Any failure, or a kind with no case, yields an
 * UnknownItemTreeNodeViewModel, so the caller always gets a node.
 */
using BriroFen.Common.Helpers;
using BriroFen.Common.Wpf.CustomControls.ItemPicker.Enums;
using System;
using System.Collections.Generic;
using BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items;
using VideoOS.Platform;
using BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items.VideoWall;
using VideoOS.Platform.ConfigurationItems;
using VideoOSUtil = BriroFen.Common.Helpers.VideoOSUtil;


namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Helpers
{
    internal class ItemPickerKindFactory
    {
        public static BaseItemTreeNodeViewModel CreateItem(KeyValuePair<Guid, ItemPickerKind> obj)
        {
            BaseItemTreeNodeViewModel item = null;
            var itemId = obj.Key;
            // The three event kinds share Kind.TriggerEvent; the pair of types chosen here, not
            // the kind, decides which configuration class is built.
            switch (obj.Value)
            {
                case ItemPickerKind.Camera: item = CreateInstance<CameraTreeNodeViewModel, Camera>(itemId, Kind.Camera); break;
                case ItemPickerKind.Role: item = CreateInstance<RoleTreeNodeViewModel, Role>(itemId, Kind.Role); break;
                case ItemPickerKind.Microphone: item = CreateInstance<MicrophoneTreeNodeViewModel, Microphone>(itemId, Kind.Microphone); break;
                case ItemPickerKind.Input: item = CreateInstance<InputEventTreeNodeViewModel, InputEvent>(itemId, Kind.InputEvent); break;
                case ItemPickerKind.Output: item = CreateInstance<OutputEventTreeNodeViewModel, Output>(itemId, Kind.Output); break;
                case ItemPickerKind.Metadata: item = CreateInstance<MetadataTreeNodeViewModel, Metadata>(itemId, Kind.Metadata); break;
                case ItemPickerKind.TimeProfile: item = CreateInstance<TimeProfileTreeNodeViewModel, TimeProfile>(itemId, Kind.TimeProfile); break;
                case ItemPickerKind.Speaker: item = CreateInstance<SpeakerTreeNodeViewModel, Speaker>(itemId, Kind.Speaker); break;
                case ItemPickerKind.UserDefinedEvents: item = CreateInstance<UserDefinedEventTreeNodeViewModel, UserDefinedEvent>(itemId, Kind.TriggerEvent); break;
                case ItemPickerKind.AnalyticsEvents: item = CreateInstance<AnalyticsEventTreeNodeViewModel, AnalyticsEvent>(itemId, Kind.TriggerEvent); break;
                case ItemPickerKind.GenericEvents: item = CreateInstance<GenericEventTreeNodeViewModel, GenericEvent>(itemId, Kind.TriggerEvent); break;
                case ItemPickerKind.BasicUsers: item = CreateInstance<BasicUserTreeNodeViewModel, BasicUser>(itemId, Kind.User); break;
                case ItemPickerKind.View: item = CreateInstance<ViewTreeNodeViewModel, View>(itemId, Kind.View); break;
                case ItemPickerKind.VideoWall: item = CreateInstance<VideoWallTreeNodeViewModel, VideoWall>(itemId, Kind.VideoWall); break;
                case ItemPickerKind.VideoWallMonitor: item = CreateInstance<MonitorTreeNodeViewModel, Monitor>(itemId, Kind.VideoWallMonitor); break;
                // View groups are not made from an FQID but from the configuration path
                // "ViewGroup[id]", through the string overload.
                case ItemPickerKind.ViewGroup: item = CreateInstance<PublicViewGroupItemTreeNodeViewModel, ViewGroup>(itemId, "ViewGroup"); break;
            }

            // Null comes from a kind without a case or from CreateInstance catching an error.
            return item ?? new UnknownItemTreeNodeViewModel();
        }
        
        /// <summary>
        /// Needs a K constructor taking one FQID and a T constructor taking one K, both found at
        /// run time by Activator; a missing constructor only shows up as an exception here, which
        /// the catch turns into null.
        /// </summary>
        private static T CreateInstance<T, K>(Guid objId, Guid kind)
        where T : BaseItemTreeNodeViewModel
        where K : IConfigurationItem
        {
            try
            {
                var fqid = VideoOSUtil.FQIDFactory.Create(objId, kind);
                var configurationItem = (K)Activator.CreateInstance(typeof(K), fqid);
                return (T)Activator.CreateInstance(typeof(T), configurationItem);
            }
            catch
            {
                // default(T) is null because T is a class, and CreateItem then puts the
                // placeholder node in its place.
                return default(T);
            }
        }

        /// <summary>
        /// K is built from the master site's server id and a path string, so the item is looked up
        /// on the master site whatever site it came from.
        /// </summary>
        private static T CreateInstance<T, K>(Guid objId, string path)
        where T : BaseItemTreeNodeViewModel
        where K : IConfigurationItem
        {
            try
            {
                //warning! the majority of viewgroup objects returned will be public viewgroup objects
                //warning! this method does not remove default viewgroups from the generated object tree
                var fqidText = $"{path}[{objId}]";
                // With path "ViewGroup" the text reads "ViewGroup[id]", with the Guid in its
                // default hyphenated format.
                var configurationItem = (K)Activator.CreateInstance(typeof(K), EnvironmentManager.Instance.MasterSite.ServerId, fqidText);
                return (T)Activator.CreateInstance(typeof(T), configurationItem);
            }
            catch
            {
                return default(T);
            }
        }
    }
}
