/*
 * Builds readable license status text for one configured item from a base license and a connection
 * license supplied through LicenseStatusModel, and counts paid and expired-trial connection items.
 * GetLicenseStatusDetails looks the item up in the connection license and picks either the
 * base-license summary or the connection-license summary. Each summary is a list of "Label: value"
 * lines, and both use GetExpireInfo to choose between an item's trial end and the license's own
 * expiry. Counts and statuses compare against DateTime.UtcNow on each call, so results change over
 * time without new input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.License;

namespace BriroFen.Common.Handlers.Multiple
{
    internal class LicenseStatus
    {
        private const string noLicenseInformationTag = "There is no license information.";

        private const string nameTag = "Name";
        private const string baseLicenseModeTag = "Base license mode";
        private const string connectionLicenseModeTag = "Connection license mode";
        private const string baseLicenseExpireTag = "Base license expire";
        private const string connectionLicenseExpireTag = "Connection license expire";
        private const string baseLicenseExpiredTag = "Base license expired";

        private const string licensedTag = "Licensed";
        private const string trialTag = "Trial";
        private const string activatedTag = "Activated";
        private const string noExpiryDateTag = "No expiry date";
        private const string activeTag = "Active";
        private const string capitalLetterExpiredTag = "Expired";
        private const string statusTag = "Status";
        private const string separator = ", ";

        private LicenseInformation baseLicense;
        /// <summary>
        /// Item whose ItemTrialEnd decides, together with baseLicense.Expire, whether the base
        /// summary reports Active; it is read there without a null check.
        /// </summary>
        private LicenseItem baseLicenseItem;
        private LicenseInformation connectionLicense;
        private bool isBaseLicenseTrial;
        private bool isConnectionLicenseTrial;
        private int baseLicenseCount;
        private int connectionLicensesCount;

        /// <summary>
        /// Counts connection items that are not on trial or whose trial end falls on
        /// DateTime.MaxValue's date; while the base license is in trial mode it reports 0 instead.
        /// Example: items (paid), (trial ending 9999-12-31) and (trial ending next week) give 2.
        /// </summary>
        public int PaidConnectionLicensesUsedCount
        {
            get
            {
                if (!baseLicense.TrialMode)
                {
                    return connectionLicense.ItemIdentifications.Count(item => !item.ItemTrial || item.ItemTrialEnd.Date == DateTime.MaxValue.Date);
                }
                else
                {
                    // Not relevant as base is Trial
                    return 0;
                }
            }
        }
        /// <summary>
        /// Counts trial connection items whose trial end is at or before the current UTC time; paid
        /// items never count here, even if the connection license itself has expired.
        /// </summary>
        public int TrialExpiredConnectionLicensesCount
        {
            get
            {
                return connectionLicense.ItemIdentifications.Count(item => item.ItemTrial && item.ItemTrialEnd <= DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Copies the model's values as they are; null licenses are handled only by
        /// GetLicenseStatusDetails, while the count properties dereference connectionLicense
        /// directly.
        /// </summary>
        public LicenseStatus(LicenseStatusModel model)
        {
            baseLicense = model.BaseLicense;
            baseLicenseItem = model.BaseLicenseItem;
            baseLicenseCount = model.BaseLicenseCount;

            connectionLicense = model.ConnectionLicense;
            connectionLicensesCount = model.ConnectionLicensesCount;
            isBaseLicenseTrial = model.BaseLicenseTrial;
            isConnectionLicenseTrial = model.ConnectionLicenseTrial;
        }

        /// <summary>
        /// If either license is missing or the id is not configured in the connection license, the
        /// only line is the no-information message. A trial item whose end date is
        /// DateTime.MaxValue's date is reported with base-license details, and any other item with
        /// its own connection-license details.
        /// </summary>
        public string GetLicenseStatusDetails(string id, bool multiLine)
        {
            List<string> baseLicenseInfo = new List<string>();

            if ((baseLicense != null) && (connectionLicense != null))
            {
                LicenseItem licenseItem = connectionLicense.GetConfiguredLicenseItem(id);

                if (licenseItem != null)
                {
                    if (licenseItem.ItemTrial && licenseItem.ItemTrialEnd.Date == DateTime.MaxValue.Date)
                    {
                        baseLicenseInfo.AddRange(GetBaseLicenseInformation());
                    }
                    else
                    {
                        baseLicenseInfo.AddRange(GetConnectionLicenseInformation(licenseItem));
                    }
                }
                else
                {
                    baseLicenseInfo.Add(noLicenseInformationTag);
                }
            }
            else
            {
                baseLicenseInfo.Add(noLicenseInformationTag);
            }

            // multiLine joins with Environment.NewLine; otherwise lines are joined with ", ", e.g.
            // "Name: X, Connection license mode: Trial, ...".
            return String.Join(multiLine ? System.Environment.NewLine : separator, baseLicenseInfo);
        }

        private List<string> GetBaseLicenseInformation()
        {
            List<string> info = new List<string>
            {
                nameTag + ": " + baseLicense.Name
            };

            // The mode comes from the model's BaseLicenseTrial flag, not from
            // baseLicense.TrialMode.
            string type = isBaseLicenseTrial ? trialTag : licensedTag;
            info.Add(baseLicenseModeTag + ": " + type);
            info.Add(baseLicenseExpireTag + ": " + GetExpireInfo(baseLicenseItem, baseLicense));

            // base license covers two conditions
            // - base license expired (which stop trial on connection licences, as it is trial)
            // - base trial license does not active trial on connection licences, because it is expored 
            string status = baseLicense.Expire > DateTime.UtcNow && baseLicenseItem.ItemTrialEnd > DateTime.UtcNow ? activeTag : capitalLetterExpiredTag;
            info.Add(statusTag + ": " + status);

            return info;
        }

        private List<string> GetConnectionLicenseInformation(LicenseItem licenseItem)
        {
            List<string> info = new List<string>
            {
                nameTag + ": " + connectionLicense.Name
            };

            string type = licenseItem.ItemTrial ? trialTag : licensedTag;
            info.Add(connectionLicenseModeTag + ": " + type);
            info.Add(connectionLicenseExpireTag + ": " + GetExpireInfo(licenseItem, connectionLicense));

            string status; 
            // Checks run in order, so the item's own expiry wins over the base license. A trial
            // item past its end reads Expired, and so does a paid item under an expired connection
            // license. Only otherwise does an expired base license give "Base license expired".
            // Example: a paid item with a connection license valid until next year and a base
            // license that expired yesterday gives "Base license expired".
            if ((licenseItem.ItemTrial) && (licenseItem.ItemTrialEnd < DateTime.UtcNow))
            {
                status = capitalLetterExpiredTag;
            }
            else if ((!licenseItem.ItemTrial) && (connectionLicense.Expire < DateTime.UtcNow))
            {
                status = capitalLetterExpiredTag;
            }
            else if (baseLicense.Expire < DateTime.UtcNow)
            {
                status = baseLicenseExpiredTag;
            }
            else
            {
                status = activeTag;
            }
            info.Add(statusTag + ": " + status);

            return info;
        }

        /// <summary>
        /// Uses a trial item's ItemTrialEnd, otherwise the license-wide Expire. Any date in year
        /// 9999, DateTime.MaxValue's year, is shown as "No expiry date", and other dates use the
        /// current culture's short date format.
        /// </summary>
        private string GetExpireInfo(LicenseItem licenseItem, LicenseInformation licenseInformation)
        {
            // Trial or Licensed?
            DateTime expire;
            if (licenseItem.ItemTrial)
            {
                expire = licenseItem.ItemTrialEnd;
            }
            else
            {
                expire = licenseInformation.Expire;
            }

            if (expire.Year == DateTime.MaxValue.Year)
            {
                return noExpiryDateTag;
            }
            else
            {
                return expire.ToShortDateString();
            }
        }
    }

}
