/*
 * Tracks two plug-in licenses and answers whether items are licensed: a base license holding the
 * event server item, and a connection license holding per-item entries. Each license is built from
 * the activated license merged with the items kept in the reserved license store. If no activated
 * license is found, the stored license is used, or a newly created trial license if nothing is
 * stored. Both licenses are rebuilt whenever a license-changed message arrives. Register and
 * unregister calls change the in-memory licenses, and removed non-trial connection items are
 * remembered in the stored license's custom data so each reload removes them again. Connection
 * checks depend on the base license, so the base license is always loaded first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.License;
using VideoOS.Platform.Messaging;

namespace BriroFen.Common.Handlers.Multiple
{
    public sealed class SiteMultiLicenseHandler
    {
        /// <summary>
        /// Separates item ids in the stored connection license's CustomData, for example "a;b;c".
        /// </summary>
        const string separator = ";";
        private SiteLicenceModel model;
        private LicenseInformation baseLicense;
        private LicenseItem baseLicenseItem;
        private LicenseInformation connectionLicense;
        /// <summary>
        /// These hold the Counter reported by an activated license before Counter is overwritten
        /// with the item count; each stays zero when that license is not found activated.
        /// </summary>
        private int baseLicenseCount;
        private int connectionLicenseCount;
        private object registerLicenseReceiver = null;
        /// <summary>
        /// Set only in GetActivatedLicense, when an activated license with at least one item is
        /// found.
        /// </summary>
        private bool isBaseLicenseActivated;
        private bool isConnectionLicenseActivated;

        /// <summary>
        /// Loads both licenses for the plug-in and listens for license changes.
        /// </summary>
        public SiteMultiLicenseHandler(SiteLicenceModel input)
        {
            model = input;
            Init();
        }

        private void Init()
        {
            // Every license-changed indication triggers a full reload through NewLicenseHandler
            // until Close unregisters this receiver.
            registerLicenseReceiver = EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(NewLicenseHandler), new MessageIdFilter(MessageId.System.LicenseChangedIndication));
            InitLicenses();
        }

        /// <summary>
        /// Comparing dates only in UTC, an expiry of today still passes; a trial base item also
        /// needs its trial end to lie after the current moment.
        /// </summary>
        public bool IsLicenseOk => baseLicense != null && baseLicenseItem != null && baseLicense.Expire.Date >= DateTime.UtcNow.Date && (!baseLicenseItem.ItemTrial || baseLicenseItem.ItemTrialEnd > DateTime.UtcNow);

        /// <summary>
        /// Looks only at the expiry date, not at items; IsItemLicenseOk uses it for non-trial
        /// items.
        /// </summary>
        private bool IsConnectionLicenseOK => connectionLicense != null && connectionLicense.Expire.Date >= DateTime.UtcNow.Date;

        public void Close()
        {
            if (registerLicenseReceiver != null)
                EnvironmentManager.Instance.UnRegisterReceiver(registerLicenseReceiver);
        }

        /// <summary>
        /// Returns Licenses of license holder
        /// </summary>
        public Collection<LicenseInformation> GetLicenseInformations()
        {
            // The filtering and the Counter and Expire assignments below are made on the clone, so
            // the handler's own connection license keeps its values.
            LicenseInformation connectionLicenseInformation = connectionLicense.Clone();
            // Trial items dated DateTime.MaxValue are the free connection item marked by
            // RegisterConnectionLicenseItem; they are left out of the reported list and of its
            // Counter.
            connectionLicenseInformation.ItemIdentifications = new Collection<LicenseItem>(
                connectionLicenseInformation.ItemIdentifications
                    .Where(item => item.ItemTrial ? item.ItemTrialEnd.Date != DateTime.MaxValue.Date : true)
                    .ToList()
            );
            connectionLicenseInformation.Counter = connectionLicenseInformation.ItemIdentifications.Count;
            // A later base expiry is carried over, and a base expiry in DateTime.MaxValue's year
            // is reported as DateTime.MaxValue itself.
            if (baseLicense.Expire > connectionLicenseInformation.Expire)
                connectionLicenseInformation.Expire = baseLicense.Expire.Year == DateTime.MaxValue.Year ?
                    DateTime.MaxValue :
                    baseLicense.Expire;
            return new Collection<LicenseInformation> { baseLicense, connectionLicenseInformation };
        }

        /// <summary>
        /// Returns information whether there is capacity for additional License item
        /// </summary>
        public bool CanRegisterNotExpiredItem()
        {
            // There is capacity while the base license is usable and LicenseUtils counts fewer
            // connection trials than the configured limit; for example, a limit of 2 with 1
            // counted gives true.
            return IsLicenseOk && LicenseUtils.TrialConnectionLicensesCount(connectionLicense) < model.TrialConnectionLicensesCount;
        }

        /// <summary>
        /// Checks whether requested License item can be used
        /// </summary>
        public bool IsItemLicenseOk(string id)
        {
            bool retValue = false;
            LicenseItem item = GetLicenseItem(id);
            if (item != null && IsLicenseOk)
                retValue = item.ItemTrial == false && IsConnectionLicenseOK ||
                    item.ItemTrial == true && item.ItemTrialEnd.Date > DateTime.UtcNow.Date;
            return retValue;
        }

        /// <summary>
        /// Returns information whether item is of trial type
        /// </summary>
        public bool IsItemTrial(string id)
        {
            LicenseItem item = GetLicenseItem(id);
            // The MaxValue-dated free connection item is not reported as a trial.
            return item != null && item.ItemTrial == true && item.ItemTrialEnd.Date != DateTime.MaxValue.Date;
        }

        /// <summary>
        /// Returns true if Base or Connection license holder contain an Item with provided ID
        /// </summary>
        public bool IsItemRegistered(string id)
        {
            // As a side effect, running connection trials are ended before the lookup whenever the
            // base license is unusable.
            SetItemsTrialExpire();
            return (
                baseLicense.ItemIdentifications.Any(item => item.Id == id) ||
                connectionLicense.ItemIdentifications.Any(item => item.Id == id)) &&
                IsLicenseOk;
        }

        /// <summary>
        /// Returns license text with preferred formating for desired license item status
        /// </summary>
        public string GetLicenseStatusDetails(string id, bool multiLine)
        {
            return new LicenseStatus(new LicenseStatusModel
            {
                BaseLicense = baseLicense,
                ConnectionLicense = connectionLicense,
                BaseLicenseItem = baseLicenseItem,
                BaseLicenseCount = baseLicenseCount,
                ConnectionLicensesCount = connectionLicenseCount,
                BaseLicenseTrial = !isBaseLicenseActivated || baseLicenseItem == null || baseLicenseItem.ItemTrial,
                ConnectionLicenseTrial = !isConnectionLicenseActivated,
            }).GetLicenseStatusDetails(id, multiLine);
        }

        /// <summary>
        /// Register License item on Base License holder.
        /// </summary>
        public bool RegisterBaseLicenseItem(string id, string name)
        {
            bool ret = false;
            // Items are registered only in live client mode; in any other mode nothing changes and
            // false is returned.
            if (baseLicense != null && EnvironmentManager.Instance.Mode == Mode.ClientLive)
            {
                if (baseLicense.GetConfiguredLicenseItem(id) == null)
                    baseLicense.RegisterConfiguredLicenseItem(CreateLicenseItem(id, name, baseLicense, model.TrialBaseLicensesCount));
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Register License item on Connection License holder.
        /// </summary>
        public bool RegisterConnectionLicenseItem(string id, string name)
        {
            bool ret = false;
            if (connectionLicense != null && EnvironmentManager.Instance.Mode == Mode.ClientLive)
            {
                if (connectionLicense.GetConfiguredLicenseItem(id) == null)
                {
                    LicenseItem newLicenseItem = CreateLicenseItem(id, name, connectionLicense, model.TrialConnectionLicensesCount);
                    // If no item carries the MaxValue trial end, the new item gets it and becomes
                    // the non-expiring free item; later items get ordinary trials decided by
                    // CreateLicenseItem.
                    if (!connectionLicense.ItemIdentifications.Any(item => item.ItemTrial && item.ItemTrialEnd.Date == DateTime.MaxValue.Date))
                        newLicenseItem.ItemTrialEnd = DateTime.MaxValue;
                    connectionLicense.RegisterConfiguredLicenseItem(newLicenseItem);
                    // Counter is kept equal to the item count after each change, as InitLicense
                    // sets it.
                    connectionLicense.Counter = connectionLicense.ItemIdentifications.Count;
                }
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// UnRegister License item from Base License holder. 
        /// </summary>
        public bool UnRegisterBaseLicenseItem(string id, string name)
        {
            bool ret = false;
            // A base item is removed only when both its id and its name match.
            if (baseLicense != null && baseLicense.ItemIdentifications.Any(item => item.Id == id && item.Name == name))
            {
                LicenseItem licenseItem = GetLicenseItem(id);
                if (licenseItem != null)
                {
                    baseLicense.UnRegisterConfiguredLicenseItem(licenseItem);
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// UnRegister License item from Connection License holder.
        /// </summary>
        public bool UnRegisterConnectionLicenseItem(string id, string name)
        {
            bool ret = false;
            if (connectionLicense != null)
            {
                LicenseItem licenseItem = GetLicenseItem(id);
                if (licenseItem != null)
                {
                    connectionLicense.UnRegisterConfiguredLicenseItem(licenseItem);
                    connectionLicense.Counter = connectionLicense.ItemIdentifications.Count;
                    // Non-trial items are recorded so that UnregisterPendingIds removes them again
                    // after the next reload merges the stored and activated items.
                    if (licenseItem.ItemTrial == false)
                        StoreUnregistered(id);
                    ret = true;
                }
            }
            return ret;
        }

        private void StoreUnregistered(string id)
        {
            // Outside live client mode the removal stays in memory only.
            if (EnvironmentManager.Instance.Mode == Mode.ClientLive)
            {
                LicenseInformation licenseInformation = GetStoredOrTrialLicense(model.ConnectionLicenseId, false);
                // Empty segments are dropped, so an empty string gives an empty list and "a;;b"
                // gives a and b.
                List<string> ids = licenseInformation.CustomData.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // Duplicates are never added, and the store is saved only when the list actually
                // grows.
                if (!ids.Contains(id))
                {
                    ids.Add(id);
                    licenseInformation.CustomData = string.Join(separator.ToString(), ids);
                    EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.SaveLicenseInformation(licenseInformation);
                }
            }
        }

        private void UnregisterPendingIds()
        {
            // Runs only for an activated connection license in live client mode.
            if (EnvironmentManager.Instance.Mode == Mode.ClientLive && isConnectionLicenseActivated)
            {
                LicenseInformation licenseInformation = GetStoredOrTrialLicense(model.ConnectionLicenseId, false);
                if (!string.IsNullOrWhiteSpace(licenseInformation.CustomData))
                {
                    string[] ids = licenseInformation.CustomData.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries);
                    List<string> idsToRemove = new List<string>();
                    // Ids that are still configured are removed from the in-memory license but
                    // stay in the list, so later reloads remove them again; ids no longer present
                    // are dropped. For example, "a;b" with only a configured removes a and saves
                    // "a".
                    foreach (string id in ids)
                    {
                        LicenseItem licenseItem = connectionLicense.GetConfiguredLicenseItem(id);
                        if (licenseItem != null)
                            connectionLicense.UnRegisterConfiguredLicenseItem(licenseItem);
                        else
                            idsToRemove.Add(id);
                    }
                    ids = ids.Where(id => !idsToRemove.Contains(id)).ToArray();
                    licenseInformation.CustomData = string.Join(separator, ids);
                    EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.SaveLicenseInformation(licenseInformation);
                }
            }
        }

        private LicenseInformation GetActivatedLicense(string licenseId, bool baseLicense)
        {
            // Null when the license manager has no activated license for this plug-in and id.
            LicenseInformation activatedLicense = EnvironmentManager.Instance.LicenseManager.GetLicense(model.PluginId, licenseId);
            if (activatedLicense != null)
            {
                LicenseInformation storedLicense = GetStoredOrTrialLicense(licenseId, baseLicense);
                string[] activatedItemIds = activatedLicense.ItemIdentifications.Select(item => item.Id).ToArray();
                // Stored items whose ids are not among the activated ones are appended, so stored
                // items are kept alongside the activated ones.
                foreach (var itemIdentification in storedLicense.ItemIdentifications.Where(itemIdentification => !activatedItemIds.Contains(itemIdentification.Id)))
                    activatedLicense.ItemIdentifications.Add(itemIdentification);
                activatedLicense.CustomData = storedLicense.CustomData;
                // An activated license with no items returns null before the flags are set, and
                // InitLicense then falls back to the stored or trial license.
                if (activatedLicense.ItemIdentifications.Count < 1)
                    return null;
                if (baseLicense == true)
                {
                    // Saves the activated Counter before the line after this block replaces it
                    // with the item count.
                    baseLicenseCount = activatedLicense.Counter;
                    isBaseLicenseActivated = true;
                }
                else
                {
                    connectionLicenseCount = activatedLicense.Counter;
                    isConnectionLicenseActivated = true;
                }
                activatedLicense.Counter = activatedLicense.ItemIdentifications.Count;
            }
            return activatedLicense;
        }

        private LicenseInformation GetStoredOrTrialLicense(string licenseId, bool isBaseLicense)
        {
            LicenseInformation retValue = GetStoredLicense(licenseId);
            if (retValue == null)
                retValue = GetNewTrialLicense(licenseId, isBaseLicense);
            return retValue;
        }

        private LicenseInformation GetStoredLicense(string licenseId)
        {
            return EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.GetLicenseInformation(model.PluginId, licenseId);
        }

        private LicenseInformation GetNewTrialLicense(string licenseId, bool isBaseLicense)
        {
            var ret = new LicenseInformation
            {
                PluginId = model.PluginId,
                Counter = 1,
                CustomData = "",
                LicenseType = licenseId,
                Name = isBaseLicense ? model.BaseLicenseName : model.ConnectionLicenseName,
                Expire = EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient ? DateTime.UtcNow.AddDays(30) : DateTime.MinValue,
                TrialMode = true,
                ItemIdentifications = new Collection<LicenseItem>()
            };
            // The new trial is saved only in live client mode; in other modes a fresh one is
            // created on each lookup.
            if (EnvironmentManager.Instance.Mode == Mode.ClientLive)
                EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.SaveLicenseInformation(ret);
            return ret;
        }

        private LicenseItem GetLicenseItem(string id)
        {
            // Base items take precedence, and the result is null when neither license has the id.
            LicenseItem retValue = baseLicense.GetConfiguredLicenseItem(id);
            if (retValue == null)
                retValue = connectionLicense.GetConfiguredLicenseItem(id);
            return retValue;
        }

        private LicenseItem CreateLicenseItem(string id, string name, LicenseInformation licenseInformation, int trialCount)
        {
            return new LicenseItem
            {
                Id = id,
                Name = name,
                ItemTrial = true,
                ItemTrialEnd = trialCount > LicenseUtils.TrialConnectionLicensesCount(licenseInformation) ? DateTime.UtcNow.AddDays(model.TrialPeriodDays) : DateTime.MinValue
            };
        }

        private void SetItemsTrialExpire()
        {
            // When the base license is unusable, each connection trial ending after today, except
            // the MaxValue item, has its end moved to DateTime.MinValue in the in-memory license.
            if (!IsLicenseOk)
            {
                foreach (var item in connectionLicense.ItemIdentifications
                    .Where(item => item.ItemTrial && item.ItemTrialEnd.Date > DateTime.UtcNow.Date && item.ItemTrialEnd.Date != DateTime.MaxValue.Date))
                {
                    item.ItemTrialEnd = DateTime.MinValue;
                }
            }
        }

        private void InitLicenses()
        {
            // The counts are reset so that only a license found activated on this load reports a
            // count.
            baseLicenseCount = 0;
            connectionLicenseCount = 0;
            // The base license must load first, because InitConnectionLicense calls
            // SetItemsTrialExpire, which reads IsLicenseOk and baseLicenseItem.
            InitBaseLicense();
            InitConnectionLicense();
        }

        private void InitBaseLicense()
        {
            baseLicense = InitLicense(model.BaseLicenseId, true);
            InitBaseLicenseItem();
        }

        private void InitBaseLicenseItem()
        {
            if (baseLicense != null)
            {
                // The model's event server id is the base item; since registration works only in
                // live client mode, baseLicenseItem can stay null in other modes and IsLicenseOk
                // is then false.
                if (baseLicense.GetConfiguredLicenseItem(model.EventServerId) == null)
                    RegisterBaseLicenseItem(model.EventServerId, model.EventServerName);
                baseLicenseItem = baseLicense.GetConfiguredLicenseItem(model.EventServerId);
            }
        }

        private void InitConnectionLicense()
        {
            connectionLicense = InitLicense(model.ConnectionLicenseId, false);
            if (connectionLicense != null)
            {
                SetItemsTrialExpire();
                UnregisterPendingIds();
            }
        }

        private LicenseInformation InitLicense(string licenseId, bool isBaseLicense)
        {
            LicenseInformation retValue = null;
            // The activated license takes precedence, with the stored or trial license as the
            // fallback.
            LicenseInformation licenseInformation = GetActivatedLicense(licenseId, isBaseLicense) ?? GetStoredOrTrialLicense(licenseId, isBaseLicense);
            if (licenseInformation != null)
            {
                retValue = licenseInformation.Clone();
                // The clone switches to UserAccess counting, with Counter set to the number of
                // items.
                retValue.CounterMethod = LicenseInformation.CounterMethodEnum.UserAccess;
                retValue.Counter = retValue.ItemIdentifications.Count;
            }
            return retValue;
        }

        private object NewLicenseHandler(Message message, FQID destination, FQID sender)
        {
            // Rebuilds both licenses for every license-changed indication; null means no reply
            // message is returned.
            InitLicenses();
            return null;
        }
    }
}
