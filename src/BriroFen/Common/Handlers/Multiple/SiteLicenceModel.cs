/*
 * Holds identifiers and display names for a site using a base and a connection license, with trial
 * defaults of one license each and a 30-day period.
 */
using System;

namespace BriroFen.Common.Handlers.Multiple
{
    public class SiteLicenceModel
    {
        public Guid PluginId { get; set; }
        public string BaseLicenseId { get; set; }
        public string ConnectionLicenseId { get; set; }
        public string EventServerId { get; set; }
        public string EventServerName { get; set; }
        public string BaseLicenseName { get; set; }
        public string ConnectionLicenseName { get; set; }
        public int TrialBaseLicensesCount { get; set; } = 1;
        public int TrialConnectionLicensesCount { get; set; } = 1;
        public int TrialPeriodDays { get; set; } = 30;
    }

}
