/*
 * Holds the settings for a base license and a connection license: their ids, display names, the
 * plug-in id and an item kind, plus trial limits that default to one base item, two connection
 * items and 30 days.
 */
using System;

namespace BriroFen.Common.Handlers.BaseAndConnection
{
    public class BaseAndConnectionLicenseConfigModel
    {
        public int TrialBaseLicensesCount { get; set; } = 1;
        public int TrialConnectionLicensesCount { get; set; } = 2;
        public int TrialPeriodDays { get; set; } = 30;
        public Guid PluginId { get; set; }
        public string BaseLicenseId { get; set; }
        public string ConnectionLicenseId { get; set; }
        public Guid ConnectionLicenseItemsKind { get; set; }
        public string BaseLicenseName { get; set; }
        public string ConnectionLicenseName { get; set; }
    }
}
