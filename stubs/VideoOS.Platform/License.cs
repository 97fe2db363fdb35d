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
            clone.ItemIdentifications = new Collection<LicenseItem>(ItemIdentifications.Select(i => new LicenseItem { Id = i.Id, Name = i.Name, ItemTrial = i.ItemTrial, ItemTrialEnd = i.ItemTrialEnd }).ToList());
            return clone;
        }

        public LicenseItem GetConfiguredLicenseItem(string id) => ItemIdentifications.FirstOrDefault(i => i.Id == id);

        public void RegisterConfiguredLicenseItem(LicenseItem item)
        {
            UnRegisterConfiguredLicenseItem(item);
            ItemIdentifications.Add(item);
        }

        public void UnRegisterConfiguredLicenseItem(LicenseItem item)
        {
            foreach (var registered in ItemIdentifications.Where(i => i.Id == item.Id).ToList())
            {
                ItemIdentifications.Remove(registered);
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

        public LicenseInformation GetLicenseInformation(Guid pluginId, string licenseId)
        {
            return saved.TryGetValue(pluginId + "/" + licenseId, out var information) ? information.Clone() : null;
        }

        public void SaveLicenseInformation(LicenseInformation licenseInformation)
        {
            saved[licenseInformation.PluginId + "/" + licenseInformation.LicenseType] = licenseInformation.Clone();
        }
    }
}
