// Part of the stand-in for the VMS SDK: licences. Its licence server never grants a licence.
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;

namespace VideoOS.Platform.License
{
    public class LicenseItem
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool ItemTrial { get; set; }

        public DateTime ItemTrialEnd { get; set; }

        internal LicenseItem Clone() => (LicenseItem)MemberwiseClone();
    }

    public class LicenseInformation
    {
        public enum CounterMethodEnum { UserAccess }

        public Guid PluginId { get; set; }

        public string LicenseType { get; set; }

        public string Name { get; set; }

        public string CustomData { get; set; }

        public DateTime Expire { get; set; }

        public bool TrialMode { get; set; }

        public int Counter { get; set; }

        public CounterMethodEnum CounterMethod { get; set; }

        public Collection<LicenseItem> ItemIdentifications { get; set; } = new Collection<LicenseItem>();

        public LicenseInformation Clone()
        {
            var clone = (LicenseInformation)MemberwiseClone();
            clone.ItemIdentifications = new Collection<LicenseItem>(ItemIdentifications.Select(i => i.Clone()).ToList());
            return clone;
        }

        public LicenseItem GetConfiguredLicenseItem(string id) => ItemIdentifications.FirstOrDefault(i => i.Id == id);

        /// <summary>The host keeps a copy of the item in its saved licence of the same plug-in and type.</summary>
        public void RegisterConfiguredLicenseItem(LicenseItem item)
        {
            UnRegisterConfiguredLicenseItem(item);
            ItemIdentifications.Add(item);
            EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.Saved(PluginId, LicenseType)?.ItemIdentifications.Add(item.Clone());
        }

        /// <summary>The host drops the item from its saved licence of the same plug-in and type too.</summary>
        public void UnRegisterConfiguredLicenseItem(LicenseItem item)
        {
            Remove(ItemIdentifications, item.Id);
            var saved = EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.Saved(PluginId, LicenseType);
            if (saved != null)
            {
                Remove(saved.ItemIdentifications, item.Id);
            }
        }

        private static void Remove(Collection<LicenseItem> items, string id)
        {
            foreach (var registered in items.Where(i => i.Id == id).ToList())
            {
                items.Remove(registered);
            }
        }
    }

    public class LicenseManager
    {
        /// <summary>The stand-in's licence server grants nothing: there is never a licence.</summary>
        public LicenseInformation GetLicense(Guid pluginId, string licenseId) => null;

        public ReservedLicenseManager ReservedLicenseManager { get; } = new ReservedLicenseManager();
    }

    public class ReservedLicenseManager
    {
        private readonly ConcurrentDictionary<string, LicenseInformation> saved = new ConcurrentDictionary<string, LicenseInformation>();

        public LicenseInformation GetLicenseInformation(Guid pluginId, string licenseId) => Saved(pluginId, licenseId)?.Clone();

        public void SaveLicenseInformation(LicenseInformation licenseInformation)
        {
            saved[Key(licenseInformation.PluginId, licenseInformation.LicenseType)] = licenseInformation.Clone();
        }

        /// <summary>The host's own saved licence of the plug-in and type, or null; it is never handed out.</summary>
        internal LicenseInformation Saved(Guid pluginId, string licenseType)
        {
            return saved.TryGetValue(Key(pluginId, licenseType), out var information) ? information : null;
        }

        private static string Key(Guid pluginId, string licenseType) => pluginId + "/" + licenseType;
    }
}
