/*
 * Builds one site node of an item-picker tree and fills it while the node is being constructed.
 * The constructor caches login settings for the site, opens its management server and, for each
 * requested kind, adds that server's groups or items as child view models sorted by name. With
 * several kinds, each kind's children are wrapped in one group node; with a single kind, they are
 * added flat. When child sites are enabled, each one is first shown as a loading placeholder, then
 * built recursively on its own thread and swapped in through the WPF dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using BriroFen.Common.Wpf.CustomControls.ItemPicker.Enums;
using BriroFen.Common.Wpf.ViewModels;
using VideoOS.Platform;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.Platform.Login;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class SiteTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        /// <summary>
        /// Assigned in Init before any folder is read; it stays null if the ManagementServer
        /// constructor throws.
        /// </summary>
        private ManagementServer managementServer;

        private readonly Item root;
        private readonly bool supportChildSites;
        /// <summary>
        /// Passed unchanged to every child site node, so the whole subtree shows the same kinds in
        /// the same order.
        /// </summary>
        private readonly ItemPickerKind[] kindFilters;
        /// <summary>
        /// Example: filters {Camera, Role} give two group nodes named "Camera" and "Role"; {Camera}
        /// alone puts camera groups directly under the site; an empty array adds no kind nodes at
        /// all.
        /// </summary>
        private readonly bool groupItemKinds;

        /// <summary>
        /// All loading, including server calls, runs synchronously here, which is why child sites
        /// are constructed on background threads. The node starts with a null parent; child sites
        /// get Parent assigned by an object initializer only after construction finishes.
        /// </summary>
        public SiteTreeNodeViewModel(Item root, bool supportChildSites, params ItemPickerKind[] kindFilters)
            : base(null)
        {
            this.root = root;
            this.supportChildSites = supportChildSites;
            this.kindFilters = kindFilters;
            groupItemKinds = kindFilters.Length > 1;

            Id = root.FQID.ObjectId.ToString();
            Name = root.Name;
            Init();
        }

        public override bool IsGroup => true;

        public override string IconName => "Site.ico";

        private void Init()
        {
            // A site with no cached login settings gets an entry that reuses the master site's
            // credential with this site's own server URI, object id and name. This block sits
            // outside the try, so if the master site has no cached settings, the resulting
            // exception leaves the constructor.
            if (LoginSettingsCache.GetLoginSettings(root.FQID.ServerId) == null)
            {
                NetworkCredential masterSiteNetworkCredential = LoginSettingsCache.GetLoginSettings(EnvironmentManager.Instance.MasterSite.ServerId).NetworkCredential;
                LoginSettingsCache.AddLoginSettings(new LoginSettings(root.FQID.ServerId.Uri, masterSiteNetworkCredential, root.FQID.ObjectId, root.Name));
            }

            // A failure in this block is logged and swallowed, and the node keeps whatever
            // children were added before it.
            try
            {
                managementServer = new ManagementServer(root.FQID.ServerId);
                InitSiteAndChildren();
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(true, "SiteTreeNodeViewModel.InitManagementServer", ex.ToString());
            }
        }

        private void InitSiteAndChildren()
        {
            foreach (ItemPickerKind itemPickerKind in kindFilters)
            {
                // Kinds not listed in the switch keep this empty sequence, so with grouping they
                // still produce an empty group node.
                IEnumerable<BaseItemTreeNodeViewModel> childNodes = Enumerable.Empty<BaseItemTreeNodeViewModel>();

                switch (itemPickerKind)
                {
                    case ItemPickerKind.Camera:
                        childNodes = managementServer.CameraGroupFolder.CameraGroups.Select(cg => new CameraGroupTreeNodeViewModel(cg));
                        break;

                    case ItemPickerKind.Role:
                        // Roles whose RoleType equals this exact string are left out.
                        childNodes = managementServer.RoleFolder.Roles.Where(r => r.RoleType != "Adminstrative").Select(r => new RoleTreeNodeViewModel(r));
                        break;


                    case ItemPickerKind.Microphone:
                        childNodes = managementServer.MicrophoneGroupFolder.MicrophoneGroups.Select(mg => new MicrophoneGroupTreeNodeViewModel(mg));
                        break;

                    case ItemPickerKind.TimeProfile:
                        childNodes = managementServer.TimeProfileFolder.TimeProfiles.Select(tp => new TimeProfileTreeNodeViewModel(tp));
                        break;

                    case ItemPickerKind.Speaker:
                        childNodes = managementServer.SpeakerGroupFolder.SpeakerGroups.Select(sg => new SpeakerGroupTreeNodeViewModel(sg));
                        break;

                    case ItemPickerKind.Input:
                        childNodes = managementServer.InputEventGroupFolder.InputEventGroups.Select(i => new InputEventGroupTreeNodeViewModel(i));
                        break;

                    case ItemPickerKind.Output:
                        childNodes = managementServer.OutputGroupFolder.OutputGroups.Select(og => new OutputEventGroupTreeNodeViewModel(og));
                        break;

                    case ItemPickerKind.Metadata:
                        childNodes = managementServer.MetadataGroupFolder.MetadataGroups.Select(mg => new MetadataGroupTreeNodeViewModel(mg));
                        break;

                    case ItemPickerKind.RecordingServer:
                        childNodes = managementServer.RecordingServerFolder.RecordingServers.Select(rs => new RecordingServerTreeNodeViewModel(rs));
                        break;
                    case ItemPickerKind.UserDefinedEvents:
                        childNodes = managementServer.UserDefinedEventFolder.UserDefinedEvents.Select(ude => new UserDefinedEventTreeNodeViewModel(ude));
                        break;
                    case ItemPickerKind.AnalyticsEvents:
                        childNodes = managementServer.AnalyticsEventFolder.AnalyticsEvents.Select(ae => new AnalyticsEventTreeNodeViewModel(ae));
                        break;
                    case ItemPickerKind.GenericEvents:
                        childNodes = managementServer.GenericEventFolder.GenericEvents.Select(ge => new GenericEventTreeNodeViewModel(ge));
                        break;
                    case ItemPickerKind.BasicUsers:
                        childNodes = managementServer.BasicUserFolder.BasicUsers.Select(bu => new BasicUserTreeNodeViewModel(bu));
                        break;

                    case ItemPickerKind.View:
                        // Both view kinds go through reflection; a null result means the server
                        // object lacks the folder or list, and it is replaced with an empty
                        // sequence.
                        childNodes = GetViewGroups<ViewGroupTreeNodeViewModel>() ?? Enumerable.Empty<BaseItemTreeNodeViewModel>();
                        break;


                    case ItemPickerKind.Alarm:
                        childNodes = managementServer.AlarmDefinitionFolder.AlarmDefinitions.Select(al => new AlarmTreeNodeViewModel(al));
                        break;
                    case ItemPickerKind.VideoWall:
                        childNodes = managementServer.VideoWallFolder.VideoWalls.Select(vw => new VideoWallTreeNodeViewModel(vw));
                        break;
                    case ItemPickerKind.VideoWallMonitor:
                        // Monitor and preset pickers read the same video-wall list and differ only
                        // in the boolean passed to the group node.
                        childNodes = managementServer.VideoWallFolder.VideoWalls.Select(vw => new VideoWallGroupTreeNodeViewModel(vw, false));
                        break;
                    case ItemPickerKind.VideoWallMonitorPreset:
                        childNodes = managementServer.VideoWallFolder.VideoWalls.Select(vw => new VideoWallGroupTreeNodeViewModel(vw, true));
                        break;
                    case ItemPickerKind.AccessControl:
                        childNodes = managementServer.AccessControlSystemFolder.AccessControlSystems.Select(acs => new AccessControlSystemTreeNodeViewModel(acs));
                        break;
                    case ItemPickerKind.ViewGroup:
                        childNodes = GetViewGroups<PublicViewGroupItemTreeNodeViewModel>() ?? Enumerable.Empty<BaseItemTreeNodeViewModel>();
                        break;
                }

                // The select and the sort are deferred LINQ queries, so folders are read and child
                // view models created whenever this sequence is enumerated.
                var sortedNodes = childNodes.OrderBy(x => x.Name);

                if (groupItemKinds)
                {
                    // The group's label is the enum member name, e.g. "TimeProfile".
                    GroupItemTreeNodeViewModel groupItem = new GroupItemTreeNodeViewModel(itemPickerKind.ToString());
                    groupItem.AddChildren(sortedNodes);
                    AddChild(groupItem);
                }
                else
                {
                    AddChildren(sortedNodes);
                }
            }

            if (supportChildSites)
            {
                foreach (Item childSite in root.GetChildren())
                {
                    SiteLoadingTreeNodeViewModel loadingSiteNode = new SiteLoadingTreeNodeViewModel(childSite);
                    // The placeholder is inserted on the UI thread, so the bound Children
                    // collection is changed there.
                    Application.Current.Dispatcher.Invoke(() => AddChild(loadingSiteNode));

                    // Each child site gets its own thread, which runs the full constructor,
                    // including the loading of that site's own child sites.
                    new Thread(() =>
                    {
                        SiteTreeNodeViewModel siteNode = new SiteTreeNodeViewModel(childSite, true, kindFilters) { Parent = this };
                        // Looking up the placeholder's current position keeps the swap correct
                        // even if siblings were inserted before it in the meantime.
                        Application.Current.Dispatcher.Invoke(() => Children[Children.IndexOf(loadingSiteNode)] = siteNode);
                    }).Start();
                }
            }
        }

        /// <summary>
        /// Reads ManagementServer.ViewGroupFolder.ViewGroups by name at runtime and returns null at
        /// the first missing property or null value. Each view group except those whose DisplayName
        /// is "Private" is passed to T's constructor via Activator.CreateInstance, so T needs a
        /// constructor that accepts that object; instances are created lazily on enumeration.
        /// </summary>
        private IEnumerable<BaseItemTreeNodeViewModel> GetViewGroups<T>() where T : BaseItemTreeNodeViewModel
        {
            PropertyInfo viewGroupFolderProperty = managementServer.GetType().GetProperty("ViewGroupFolder");
            if (viewGroupFolderProperty == null)
            {
                return null;
            }

            var viewGroupFolderPropertyValue = viewGroupFolderProperty.GetValue(managementServer);
            if (viewGroupFolderPropertyValue == null)
            {
                return null;
            }

            PropertyInfo viewGroupsProperty = viewGroupFolderPropertyValue.GetType().GetProperty("ViewGroups");
            if (viewGroupsProperty == null)
            {
                return null;
            }

            dynamic viewGroups = viewGroupsProperty.GetValue(viewGroupFolderPropertyValue);
            if (viewGroups == null)
            {
                return null;
            }

            // The list must be castable to IEnumerable<dynamic>, which holds for any generic
            // sequence of reference types; otherwise the cast throws.
            return ((IEnumerable<dynamic>)viewGroups).Where(vg => vg.DisplayName != "Private").Select(vg => (T)Activator.CreateInstance(typeof(T), vg));
        }
    }
}
