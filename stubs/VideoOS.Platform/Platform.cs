// Part of the stand-in for the VMS SDK: sites, ids, items, the environment manager and the configuration store.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    public delegate object MessageReceiver(Message message, FQID destination, FQID sender);

    public enum EnvironmentType { SmartClient, Administration, Service, Standalone }

    public enum Mode { ClientLive, ClientPlayback }

    public enum FolderType { No, SystemDefined }

    public class ServerId
    {
        public ServerId(string serverType, Uri uri)
        {
            ServerType = serverType;
            Uri = uri;
        }

        public Uri Uri { get; }

        public string ServerType { get; }

        public string ServerHostname => Uri.Host;
    }

    public class FQID
    {
        /// <summary>
        /// parentId and objectIdString are dropped in this stub, and ObjectId stays empty until it
        /// is set. The SDK's FQID keeps them as ParentId and ObjectIdString.
        /// </summary>
        public FQID(ServerId serverId, Guid parentId, string objectIdString, FolderType folderType, Guid kind)
        {
            ServerId = serverId;
            FolderType = folderType;
            Kind = kind;
        }

        public ServerId ServerId { get; }

        public Guid ObjectId { get; set; }

        public FolderType FolderType { get; }

        public Guid Kind { get; }
    }

    public class Item
    {
        private readonly List<Item> children = new List<Item>();

        public Item(FQID fqid, string name)
        {
            FQID = fqid;
            Name = name;
        }

        public FQID FQID { get; }

        public string Name { get; }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public List<Item> GetChildren() => children.ToList();

        /// <summary>Host side: adds a child site under a site item, or a device under a folder item.</summary>
        public void AddChild(Item child) => children.Add(child);
    }

    public static class Kind
    {
        public static readonly Guid Camera = new Guid("5135ba21-f1dc-4321-806a-6ce2017343c0");
        public static readonly Guid Microphone = new Guid("5135ba21-f1dc-4321-806a-6ce2017343c1");
        public static readonly Guid Speaker = new Guid("5135ba21-f1dc-4321-806a-6ce2017343c2");
        public static readonly Guid Metadata = new Guid("5135ba21-f1dc-4321-806a-6ce2017343c3");
        public static readonly Guid InputEvent = new Guid("5135ba21-f1dc-4321-806a-6ce2017343c4");
        public static readonly Guid Output = new Guid("5135ba21-f1dc-4321-806a-6ce2017343c5");
        public static readonly Guid Role = new Guid("5135ba21-f1dc-4321-806a-6ce2017343c6");
        public static readonly Guid TimeProfile = new Guid("5135ba21-f1dc-4321-806a-6ce2017343c7");
        public static readonly Guid TriggerEvent = new Guid("5135ba21-f1dc-4321-806a-6ce2017343c8");
        public static readonly Guid User = new Guid("5135ba21-f1dc-4321-806a-6ce2017343c9");
        public static readonly Guid View = new Guid("5135ba21-f1dc-4321-806a-6ce2017343ca");
        public static readonly Guid VideoWall = new Guid("5135ba21-f1dc-4321-806a-6ce2017343cb");
        public static readonly Guid VideoWallMonitor = new Guid("5135ba21-f1dc-4321-806a-6ce2017343cc");
    }

    public class EnvironmentManager
    {
        private readonly List<string> log = new List<string>();
        private readonly ReceiverRegistry<MessageIdFilter> receivers = new ReceiverRegistry<MessageIdFilter>();
        private readonly Item siteItem;

        private EnvironmentManager()
        {
            var serverId = new ServerId("ManagementServer", new Uri("http://localhost/"));
            MasterSite = new FQID(serverId, Guid.Empty, null, FolderType.No, Guid.Empty) { ObjectId = Guid.NewGuid() };
            siteItem = new Item(MasterSite, serverId.ServerHostname);
        }

        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        public FQID MasterSite { get; }

        public FQID CurrentSite => MasterSite;

        /// <summary>Set by the host side.</summary>
        public EnvironmentType EnvironmentType { get; set; } = EnvironmentType.SmartClient;

        /// <summary>Set by the host side.</summary>
        public Mode Mode { get; set; } = Mode.ClientLive;

        public License.LicenseManager LicenseManager { get; } = new License.LicenseManager();

        public NetworkCredential LoginNetworkCredential { get; set; }

        public string LoginAuthType { get; set; }

        public CredentialCache LoginCredentialCache { get; set; }

        public void Log(bool isError, string source, string message)
        {
            lock (log)
            {
                log.Add($"{DateTime.Now:O} {(isError ? "Error" : "Info")} {source}: {message}");
            }
        }

        public void Log(string className, bool isError, string integrationName, string message, object exception)
        {
            Log(isError, integrationName + "." + className, message);
        }

        /// <summary>Host side: the lines written to the host's log so far.</summary>
        public List<string> ReadLog()
        {
            lock (log)
            {
                return log.ToList();
            }
        }

        public Item GetSiteItem(FQID site)
        {
            return site != null && site.ObjectId == MasterSite.ObjectId ? siteItem : null;
        }

        public object RegisterReceiver(MessageReceiver receiver, MessageIdFilter filter) => receivers.Register(receiver, filter);

        public void UnRegisterReceiver(object registration) => receivers.Unregister(registration);

        /// <summary>Host side: delivers the message to every receiver whose filter names its id.</summary>
        public void SendMessage(Message message)
        {
            foreach (var receiver in receivers.Matching(filter => filter.MessageId == message.MessageId))
            {
                receiver(message, null, null);
            }
        }
    }

    /// <summary>Receivers kept with their filters until unregistered by the handle that registering gave.</summary>
    internal class ReceiverRegistry<TFilter>
    {
        private readonly ConcurrentDictionary<object, Tuple<MessageReceiver, TFilter>> registrations = new ConcurrentDictionary<object, Tuple<MessageReceiver, TFilter>>();

        public object Register(MessageReceiver receiver, TFilter filter)
        {
            var registration = new object();
            registrations[registration] = Tuple.Create(receiver, filter);
            return registration;
        }

        public void Unregister(object registration)
        {
            if (registration != null)
            {
                registrations.TryRemove(registration, out _);
            }
        }

        public List<MessageReceiver> Matching(Func<TFilter, bool> match)
        {
            return registrations.Values.Where(r => match(r.Item2)).Select(r => r.Item1).ToList();
        }
    }

    public class Configuration
    {
        private readonly ConcurrentDictionary<Guid, List<Item>> itemsByKind = new ConcurrentDictionary<Guid, List<Item>>();
        private readonly ConcurrentDictionary<string, XmlNode> options = new ConcurrentDictionary<string, XmlNode>();

        public static Configuration Instance { get; } = new Configuration();

        public List<Item> GetItemsByKind(Guid kind)
        {
            return itemsByKind.TryGetValue(kind, out var items) ? items.ToList() : new List<Item>();
        }

        /// <summary>Host side: adds items (folders keep their children) of a kind to the site.</summary>
        public void AddItems(Guid kind, params Item[] items)
        {
            itemsByKind.GetOrAdd(kind, _ => new List<Item>()).AddRange(items);
        }

        public XmlNode GetOptionsConfiguration(Guid id, bool userSpecific)
        {
            return options.TryGetValue(OptionsKey(id, userSpecific), out var node) ? node.CloneNode(true) : null;
        }

        public void SaveOptionsConfiguration(Guid id, bool userSpecific, XmlNode node)
        {
            options[OptionsKey(id, userSpecific)] = node.CloneNode(true);
        }

        private static string OptionsKey(Guid id, bool userSpecific)
        {
            return userSpecific ? id + "/" + EnvironmentManager.Instance.LoginNetworkCredential?.UserName : id.ToString();
        }
    }
}
