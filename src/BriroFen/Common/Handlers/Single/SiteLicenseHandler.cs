/*
 * Resolves and tracks one plugin license and turns its state into user messages. Init registers
 * for the platform's license-changed indication and the plugin's trial-generated message.
 * GetLicense then tries the activated license, then the reserved stored license, and finally
 * creates a trial. A trial created in the Administration environment is saved and announced;
 * elsewhere it starts already expired and HasLicense is cleared. Both handlers rerun the lookup
 * and cache a clone of the result, and Close undoes both registrations.
 */
using BriroFen.Common.Helpers;
using System;
using VideoOS.Platform;
using VideoOS.Platform.License;
using VideoOS.Platform.Messaging;

namespace BriroFen.Common.Handlers.Single
{
    public class SiteLicenseHandler
    {
        private const string trialTag = "Trial";
        private const string licensedTag = "Licensed";
        private const string expireTag = "Expire";
        private const string expiredTag = "Expired";

        private const string licenseInformationTag = "Site License information";
        private const string noTrialLicense = "No valid license found. Please open Milestone XProtect Management Client in order to generate trial license.";
        private const string trialExpired = "Your trial has expired. Please renew your license.";
        private const string licenseExpired = "Your license has expired. Please renew your license.";
        private const string gracePeriod = "Your trial version will expire on";
        private const string licenseExpire7Days = "Your license will expire on";

        //Name for MessageCommunication when TrialLicense has been generated
        private const string trialLicenseGenerated = "BriroFen.Common.TrialLicenseGenerated";

        private SiteLicenceModel model;
        private LicenseInformation license;
        private object registerLicenseReceiver;
        /// <summary>
        /// Set by GetActivatedLicense when the license manager returns a license; IsTrial reports
        /// its negation.
        /// </summary>
        private bool isStoredLicense;
        private BriroFen.Common.Helpers.MessageTransmitter messageTransmitter;

        public SiteLicenseHandler(SiteLicenceModel input)
        {
            this.model = input;
            Init();
        }

        /// <summary>
        /// Set to true at the start of every lookup and cleared only when a trial has to be created
        /// outside the Administration environment.
        /// </summary>
        public bool HasLicense { get; private set; }

        /// <summary>
        /// Requires a license whose expiry is at or after the current UTC time. A trial created
        /// outside Administration has HasLicense false and an expiry one second in the past, so it
        /// never passes.
        /// </summary>
        public bool IsLicenseOk
        {
            get
            {
                return HasLicense && license.Expire >= DateTime.UtcNow;
            }
        }

        public bool IsTrial
        {
            get
            {
                return !isStoredLicense;
            }
        }

        public DateTime Expire
        {
            get
            {
                return license.Expire;
            }
        }

        /// <summary>
        /// True once fewer than seven days remain, and also for any license already expired.
        /// Example: an expiry on the 10th at 12:00 UTC makes this true from the 3rd at 12:00 UTC.
        /// </summary>
        public bool ExpireInSevenDays
        {
            get
            {
                return license.Expire.AddDays(-7) < DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Re-registers both handlers and performs a fresh license lookup.
        /// </summary>
        public void Reinit()
        {
            Close();
            Init();
        }

        public void Close()
        {
            if (registerLicenseReceiver != null)
            {
                EnvironmentManager.Instance.UnRegisterReceiver(registerLicenseReceiver);
                registerLicenseReceiver = null;
            }
            if (messageTransmitter != null)
            {
                messageTransmitter.Dispose();
                messageTransmitter = null;
            }
        }

        public System.Collections.ObjectModel.Collection<LicenseInformation> GetLicenseInformations()
        {
            return new System.Collections.ObjectModel.Collection<LicenseInformation> { license };
        }

        /// <summary>
        /// Gets error message to show user via client message-box.
        /// </summary>
        /// <returns>Null, if no message.</returns>
        public string GetErrorMessage()
        {
            // No license gives the generate-trial message. With a license, an expiry in the past
            // gives the trial or paid expiry message depending on IsTrial. A valid license gives
            // null.
            string errorMessage = null;

            if (HasLicense == false)
            {
                errorMessage = noTrialLicense;
            }
            else
            {
                if (IsTrial)
                {
                    if (this.IsLicenseOk == false)
                    {
                        errorMessage = trialExpired;
                    }
                }
                else if (this.IsLicenseOk == false)
                {
                    errorMessage = licenseExpired;
                }
            }

            return errorMessage;
        }

        /// <summary>
        /// Gets warning message to show user via client message-box.
        /// </summary>
        /// <returns>Null, if no message.</returns>
        public string GetWarningMessage()
        {
            // A valid trial always produces the trial end-date notice. A non-trial license
            // produces the renewal notice within seven days of expiry, and also after expiry, so
            // it can accompany the error message.
            string warningMessage = null;

            if (IsTrial)
            {
                if (IsLicenseOk)
                {
                    // just give info about grace period
                    warningMessage = gracePeriod + " " + Expire.ToShortDateString() + ".";
                }
            }
            else if (this.ExpireInSevenDays)
            {
                // just give info about expire - others not availible to encourage renewel
                warningMessage = licenseExpire7Days + " " + Expire.ToShortDateString() + ".";
            }
            return warningMessage;
        }

        private void Init()
        {
            // The receiver and transmitter must exist before GetLicense runs, because creating a
            // trial in Administration sends the trial-generated message through
            // messageTransmitter.
            registerLicenseReceiver = EnvironmentManager.Instance.RegisterReceiver(NewLicenseHandler, new MessageIdFilter(MessageId.System.LicenseChangedIndication));
            this.messageTransmitter = new BriroFen.Common.Helpers.MessageTransmitter();
            this.messageTransmitter.RegisterCommunicationFilter(TrialLicenseHandler, trialLicenseGenerated);

            license = GetLicense();
        }

        private LicenseInformation GetLicense()
        {
            HasLicense = true;

            // The activated license wins; the reserved store or a new trial is used only when it
            // is missing.
            return GetActivatedLicense() ?? GetStoredLicense();
        }

        private LicenseInformation GetActivatedLicense()
        {
            LicenseInformation licenseInformation = EnvironmentManager.Instance.LicenseManager.GetLicense(model.PluginId, model.LicenceId);
            if (licenseInformation != null)
            {
                licenseInformation.Counter = 1;
                isStoredLicense = true;
            }

            return licenseInformation;
        }

        private LicenseInformation GetStoredLicense()
        {
            var license = EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.GetLicenseInformation(model.PluginId, model.LicenceId);

            if (license == null)
            {
                license = GetNewTrialLicense();
            }

            return license;
        }

        private LicenseInformation GetNewTrialLicense()
        {
            var trialLicense = new LicenseInformation
            {
                PluginId = model.PluginId,
                Counter = 1,
                CustomData = "",
                LicenseType = model.LicenceId,
                Name = model.Name,
                Expire = EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Administration ? DateTime.UtcNow.AddDays(model.TrialPeriodDays) : DateTime.UtcNow.AddSeconds(-1),
                TrialMode = true,
                ItemIdentifications = new System.Collections.ObjectModel.Collection<LicenseItem>()
            };

            // Only Administration persists the trial to the reserved store and announces it via
            // trialLicenseGenerated; any other environment clears HasLicense and keeps the trial
            // only in memory.
            if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Administration)
            {
                EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.SaveLicenseInformation(trialLicense);
                messageTransmitter.Transmit(new Message(trialLicenseGenerated));
            }
            else
            {
                HasLicense = false;
            }

            return trialLicense;
        }

        /// <summary>
        /// Runs on the platform's license-changed indication; the full lookup it reruns may itself
        /// create and announce a trial.
        /// </summary>
        object NewLicenseHandler(Message message, FQID destination, FQID sender)
        {
            //New licences
            GetNewLicenseInformation();

            return null;
        }

        /// <summary>
        /// Only non-Administration processes reload, because the Administration process is the one
        /// that generated and saved the trial.
        /// </summary>
        object TrialLicenseHandler(Message message, FQID destination, FQID sender)
        {
            // Standalone Jump and Standalone Runtime (Corner case that does not really work as expected because Standalone don't resubscribe to Requested messages)
            if (EnvironmentManager.Instance.EnvironmentType != EnvironmentType.Administration)
            {
                //New licences
                GetNewLicenseInformation();
            }

            return null;
        }

        /// <summary>
        /// GetLicense falls back to a new trial, so it always produces a license; the result is
        /// cloned before it replaces the cached one.
        /// </summary>
        private void GetNewLicenseInformation()
        {
            var NewLicense = GetLicense();

            if (NewLicense != null)
            {
                license = NewLicense.Clone();
            }
        }

    }
}
