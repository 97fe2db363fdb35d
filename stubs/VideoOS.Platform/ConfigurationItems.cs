// Part of the stand-in for the VMS SDK: the configuration model of a management server, as the host side filled it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace VideoOS.Platform.ConfigurationItems
{
    public interface IConfigurationItem
    {
        string Name { get; }
    }

    internal class FolderSet
    {
        private readonly ConcurrentDictionary<Type, object> folders = new ConcurrentDictionary<Type, object>();

        public F Get<F>() where F : new() => (F)folders.GetOrAdd(typeof(F), _ => new F());
    }

    /// <summary>Items that the host side creates are stored, so that an item can be found again from its FQID.</summary>
    public abstract class ConfigurationItemBase : IConfigurationItem
    {
        /// <summary>
        /// This store is shared by every item type and keyed by StoredKey, so an item made with an
        /// id and name is found again by later instances. In this stub items come only from this
        /// store; in the SDK they are read from the management server.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ConfigurationItemBase> stored = new ConcurrentDictionary<string, ConfigurationItemBase>();
        private readonly FolderSet folders = new FolderSet();

        /// <summary>Host side: a new item with its values.</summary>
        protected ConfigurationItemBase(string id, string name)
        {
            Id = id;
            Name = name;
            DisplayName = name;
            stored[StoredKey(id)] = this;
        }

        /// <summary>The stored item of that id; throws when there is none.</summary>
        protected ConfigurationItemBase(string id)
        {
            // This stub looks the id up in the store instead of asking the server. An id never
            // created on the host side throws ArgumentException. The copy shares the stored item's
            // folders, so items added to a folder through either one are seen by both.
            if (!stored.TryGetValue(StoredKey(id), out var item))
            {
                throw new ArgumentException($"No {GetType().Name} with the id {id}.");
            }

            Id = item.Id;
            Name = item.Name;
            DisplayName = item.DisplayName;
            folders = item.folders;
        }

        public string Id { get; }

        public string Name { get; }

        public string DisplayName { get; }

        protected F Folder<F>() where F : new() => folders.Get<F>();

        /// <summary>
        /// The type name keeps ids of different item types apart, and the lower-casing makes
        /// lookups ignore case. For example, a Camera created with id "AB" is found from "ab", and
        /// a second Camera with that id replaces the first.
        /// </summary>
        private string StoredKey(string id) => GetType().Name + "/" + id.ToLowerInvariant();
    }

    public abstract class Folder<T>
    {
        protected readonly List<T> items = new List<T>();

        /// <summary>Host side: puts items in the folder.</summary>
        public void Add(params T[] added) => items.AddRange(added);
    }

    public class ManagementServer
    {
        /// <summary>
        /// The map is keyed by the server Uri's text, so every ManagementServer made for one server
        /// shares one set of folders. In this stub they are not read from the server as in the SDK.
        /// </summary>
        private static readonly ConcurrentDictionary<string, FolderSet> configurations = new ConcurrentDictionary<string, FolderSet>();
        private readonly FolderSet folders;

        public ManagementServer(ServerId serverId)
        {
            folders = configurations.GetOrAdd(serverId.Uri.ToString(), _ => new FolderSet());
        }

        public CameraGroupFolder CameraGroupFolder => folders.Get<CameraGroupFolder>();

        public RoleFolder RoleFolder => folders.Get<RoleFolder>();

        public MicrophoneGroupFolder MicrophoneGroupFolder => folders.Get<MicrophoneGroupFolder>();

        public TimeProfileFolder TimeProfileFolder => folders.Get<TimeProfileFolder>();

        public SpeakerGroupFolder SpeakerGroupFolder => folders.Get<SpeakerGroupFolder>();

        public InputEventGroupFolder InputEventGroupFolder => folders.Get<InputEventGroupFolder>();

        public OutputGroupFolder OutputGroupFolder => folders.Get<OutputGroupFolder>();

        public MetadataGroupFolder MetadataGroupFolder => folders.Get<MetadataGroupFolder>();

        public RecordingServerFolder RecordingServerFolder => folders.Get<RecordingServerFolder>();

        public UserDefinedEventFolder UserDefinedEventFolder => folders.Get<UserDefinedEventFolder>();

        public AnalyticsEventFolder AnalyticsEventFolder => folders.Get<AnalyticsEventFolder>();

        public GenericEventFolder GenericEventFolder => folders.Get<GenericEventFolder>();

        public BasicUserFolder BasicUserFolder => folders.Get<BasicUserFolder>();

        public AlarmDefinitionFolder AlarmDefinitionFolder => folders.Get<AlarmDefinitionFolder>();

        public VideoWallFolder VideoWallFolder => folders.Get<VideoWallFolder>();

        public AccessControlSystemFolder AccessControlSystemFolder => folders.Get<AccessControlSystemFolder>();

        public ViewGroupFolder ViewGroupFolder => folders.Get<ViewGroupFolder>();
    }

    public class AccessControlSystem : ConfigurationItemBase
    {
        public AccessControlSystem(string id, string name) : base(id, name) { }

        public AccessControlUnitFolder AccessControlUnitFolder => Folder<AccessControlUnitFolder>();
    }

    public class AccessControlUnit : ConfigurationItemBase
    {
        public AccessControlUnit(string id, string name) : base(id, name) { }

        public AccessControlUnitFolder AccessControlUnitFolder => Folder<AccessControlUnitFolder>();
    }

    public class AlarmDefinition : ConfigurationItemBase
    {
        public AlarmDefinition(string id, string name) : base(id, name) { }
    }

    public class AnalyticsEvent : ConfigurationItemBase
    {
        public AnalyticsEvent(string id, string name) : base(id, name) { }

        public AnalyticsEvent(FQID fqid) : base(fqid.ObjectId.ToString()) { }
    }

    public class BasicUser : ConfigurationItemBase
    {
        public BasicUser(string id, string name) : base(id, name) { }

        public BasicUser(FQID fqid) : base(fqid.ObjectId.ToString()) { }
    }

    public class Camera : ConfigurationItemBase
    {
        public Camera(string id, string name) : base(id, name) { }

        public Camera(FQID fqid) : base(fqid.ObjectId.ToString()) { }
    }

    public class CameraGroup : ConfigurationItemBase
    {
        public CameraGroup(string id, string name) : base(id, name) { }

        public CameraGroupFolder CameraGroupFolder => Folder<CameraGroupFolder>();

        public CameraFolder CameraFolder => Folder<CameraFolder>();
    }

    public class GenericEvent : ConfigurationItemBase
    {
        public GenericEvent(string id, string name) : base(id, name) { }

        public GenericEvent(FQID fqid) : base(fqid.ObjectId.ToString()) { }
    }

    public class Hardware : ConfigurationItemBase
    {
        public Hardware(string id, string name) : base(id, name) { }

        public CameraFolder CameraFolder => Folder<CameraFolder>();

        public MicrophoneFolder MicrophoneFolder => Folder<MicrophoneFolder>();

        public MetadataFolder MetadataFolder => Folder<MetadataFolder>();

        public InputEventFolder InputEventFolder => Folder<InputEventFolder>();

        public OutputFolder OutputFolder => Folder<OutputFolder>();

        public SpeakerFolder SpeakerFolder => Folder<SpeakerFolder>();
    }

    public class InputEvent : ConfigurationItemBase
    {
        public InputEvent(string id, string name) : base(id, name) { }

        public InputEvent(FQID fqid) : base(fqid.ObjectId.ToString()) { }
    }

    public class InputEventGroup : ConfigurationItemBase
    {
        public InputEventGroup(string id, string name) : base(id, name) { }

        public InputEventGroupFolder InputEventGroupFolder => Folder<InputEventGroupFolder>();

        public InputEventFolder InputEventFolder => Folder<InputEventFolder>();
    }

    public class Metadata : ConfigurationItemBase
    {
        public Metadata(string id, string name) : base(id, name) { }

        public Metadata(FQID fqid) : base(fqid.ObjectId.ToString()) { }
    }

    public class MetadataGroup : ConfigurationItemBase
    {
        public MetadataGroup(string id, string name) : base(id, name) { }

        public MetadataGroupFolder MetadataGroupFolder => Folder<MetadataGroupFolder>();

        public MetadataFolder MetadataFolder => Folder<MetadataFolder>();
    }

    public class Microphone : ConfigurationItemBase
    {
        public Microphone(string id, string name) : base(id, name) { }

        public Microphone(FQID fqid) : base(fqid.ObjectId.ToString()) { }
    }

    public class MicrophoneGroup : ConfigurationItemBase
    {
        public MicrophoneGroup(string id, string name) : base(id, name) { }

        public MicrophoneGroupFolder MicrophoneGroupFolder => Folder<MicrophoneGroupFolder>();

        public MicrophoneFolder MicrophoneFolder => Folder<MicrophoneFolder>();
    }

    public class Monitor : ConfigurationItemBase
    {
        public Monitor(string id, string name) : base(id, name) { }

        public Monitor(FQID fqid) : base(fqid.ObjectId.ToString()) { }

        public MonitorPresetFolder MonitorPresetFolder => Folder<MonitorPresetFolder>();
    }

    public class MonitorPreset : ConfigurationItemBase
    {
        public MonitorPreset(string id, string name) : base(id, name) { }
    }

    public class Output : ConfigurationItemBase
    {
        public Output(string id, string name) : base(id, name) { }

        public Output(FQID fqid) : base(fqid.ObjectId.ToString()) { }
    }

    public class OutputGroup : ConfigurationItemBase
    {
        public OutputGroup(string id, string name) : base(id, name) { }

        public OutputGroupFolder OutputGroupFolder => Folder<OutputGroupFolder>();

        public OutputFolder OutputFolder => Folder<OutputFolder>();
    }

    public class RecordingServer : ConfigurationItemBase
    {
        public RecordingServer(string id, string name) : base(id, name) { }

        public HardwareFolder HardwareFolder => Folder<HardwareFolder>();
    }

    public class Role : ConfigurationItemBase
    {
        public Role(string id, string name) : base(id, name) { }

        public Role(FQID fqid) : base(fqid.ObjectId.ToString()) { }

        public string RoleType { get; set; }
    }

    public class Speaker : ConfigurationItemBase
    {
        public Speaker(string id, string name) : base(id, name) { }

        public Speaker(FQID fqid) : base(fqid.ObjectId.ToString()) { }
    }

    public class SpeakerGroup : ConfigurationItemBase
    {
        public SpeakerGroup(string id, string name) : base(id, name) { }

        public SpeakerGroupFolder SpeakerGroupFolder => Folder<SpeakerGroupFolder>();

        public SpeakerFolder SpeakerFolder => Folder<SpeakerFolder>();
    }

    public class TimeProfile : ConfigurationItemBase
    {
        public TimeProfile(string id, string name) : base(id, name) { }

        public TimeProfile(FQID fqid) : base(fqid.ObjectId.ToString()) { }
    }

    public class UserDefinedEvent : ConfigurationItemBase
    {
        public UserDefinedEvent(string id, string name) : base(id, name) { }

        public UserDefinedEvent(FQID fqid) : base(fqid.ObjectId.ToString()) { }
    }

    public class VideoWall : ConfigurationItemBase
    {
        public VideoWall(string id, string name) : base(id, name) { }

        public VideoWall(FQID fqid) : base(fqid.ObjectId.ToString()) { }

        public MonitorFolder MonitorFolder => Folder<MonitorFolder>();
    }

    public class View : ConfigurationItemBase
    {
        public View(string id, string name) : base(id, name) { }

        public View(FQID fqid) : base(fqid.ObjectId.ToString()) { }
    }

    public class ViewGroup : ConfigurationItemBase
    {
        public ViewGroup(string id, string name) : base(id, name) { }

        /// <summary>
        /// This stub ignores serverId and takes the id from between the first '[' and the last ']'
        /// of the path. For example, "ViewGroup[x]" finds the ViewGroup stored with id x. The SDK
        /// instead loads the group from the server at that path.
        /// </summary>
        public ViewGroup(ServerId serverId, string path) : base(Regex.Match(path, @"\[(.*)\]").Groups[1].Value) { }

        public ViewGroupFolder ViewGroupFolder => Folder<ViewGroupFolder>();

        public ViewFolder ViewFolder => Folder<ViewFolder>();
    }

    public class AccessControlSystemFolder : Folder<AccessControlSystem>
    {
        public IEnumerable<AccessControlSystem> AccessControlSystems => items;
    }

    public class AccessControlUnitFolder : Folder<AccessControlUnit>
    {
        public IEnumerable<AccessControlUnit> AccessControlUnits => items;
    }

    public class AlarmDefinitionFolder : Folder<AlarmDefinition>
    {
        public IEnumerable<AlarmDefinition> AlarmDefinitions => items;
    }

    public class AnalyticsEventFolder : Folder<AnalyticsEvent>
    {
        public IEnumerable<AnalyticsEvent> AnalyticsEvents => items;
    }

    public class BasicUserFolder : Folder<BasicUser>
    {
        public IEnumerable<BasicUser> BasicUsers => items;
    }

    public class CameraFolder : Folder<Camera>
    {
        public IEnumerable<Camera> Cameras => items;
    }

    public class CameraGroupFolder : Folder<CameraGroup>
    {
        public IEnumerable<CameraGroup> CameraGroups => items;
    }

    public class GenericEventFolder : Folder<GenericEvent>
    {
        public IEnumerable<GenericEvent> GenericEvents => items;
    }

    public class HardwareFolder : Folder<Hardware>
    {
        public IEnumerable<Hardware> Hardwares => items;
    }

    public class InputEventFolder : Folder<InputEvent>
    {
        public IEnumerable<InputEvent> InputEvents => items;
    }

    public class InputEventGroupFolder : Folder<InputEventGroup>
    {
        public IEnumerable<InputEventGroup> InputEventGroups => items;
    }

    public class MetadataFolder : Folder<Metadata>
    {
        public IEnumerable<Metadata> Metadatas => items;
    }

    public class MetadataGroupFolder : Folder<MetadataGroup>
    {
        public IEnumerable<MetadataGroup> MetadataGroups => items;
    }

    public class MicrophoneFolder : Folder<Microphone>
    {
        public IEnumerable<Microphone> Microphones => items;
    }

    public class MicrophoneGroupFolder : Folder<MicrophoneGroup>
    {
        public IEnumerable<MicrophoneGroup> MicrophoneGroups => items;
    }

    public class MonitorFolder : Folder<Monitor>
    {
        public IEnumerable<Monitor> Monitors => items;
    }

    public class MonitorPresetFolder : Folder<MonitorPreset>
    {
        public IEnumerable<MonitorPreset> MonitorPresets => items;
    }

    public class OutputFolder : Folder<Output>
    {
        public IEnumerable<Output> Outputs => items;
    }

    public class OutputGroupFolder : Folder<OutputGroup>
    {
        public IEnumerable<OutputGroup> OutputGroups => items;
    }

    public class RecordingServerFolder : Folder<RecordingServer>
    {
        public IEnumerable<RecordingServer> RecordingServers => items;
    }

    public class RoleFolder : Folder<Role>
    {
        public IEnumerable<Role> Roles => items;
    }

    public class SpeakerFolder : Folder<Speaker>
    {
        public IEnumerable<Speaker> Speakers => items;
    }

    public class SpeakerGroupFolder : Folder<SpeakerGroup>
    {
        public IEnumerable<SpeakerGroup> SpeakerGroups => items;
    }

    public class TimeProfileFolder : Folder<TimeProfile>
    {
        public IEnumerable<TimeProfile> TimeProfiles => items;
    }

    public class UserDefinedEventFolder : Folder<UserDefinedEvent>
    {
        public IEnumerable<UserDefinedEvent> UserDefinedEvents => items;
    }

    public class VideoWallFolder : Folder<VideoWall>
    {
        public IEnumerable<VideoWall> VideoWalls => items;
    }

    public class ViewFolder : Folder<View>
    {
        public IEnumerable<View> Views => items;
    }

    public class ViewGroupFolder : Folder<ViewGroup>
    {
        public IEnumerable<ViewGroup> ViewGroups => items;
    }
}
