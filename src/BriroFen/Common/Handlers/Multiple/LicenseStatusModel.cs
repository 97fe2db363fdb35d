/*
 * Carries the inputs that LicenseStatus copies in its constructor: the base and connection
 * licenses, the base license item, and the trial flags and counts, all settable without
 * validation.
 */
using VideoOS.Platform.License;

namespace BriroFen.Common.Handlers.Multiple
{
    internal class LicenseStatusModel
    {
        public LicenseInformation BaseLicense { get; set; }
        public LicenseItem BaseLicenseItem { get; set; }
        public LicenseInformation ConnectionLicense { get; set; }
        public bool BaseLicenseTrial { get; set; }
        public bool ConnectionLicenseTrial { get; set; }
        public int BaseLicenseCount { get; set; }
        public int ConnectionLicensesCount { get; set; }
    }
}
