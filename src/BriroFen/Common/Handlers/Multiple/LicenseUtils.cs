/*
 * Counts the items of a license that are flagged as trial, whether or not their trial has ended.
 */
using System.Linq;
using VideoOS.Platform.License;

namespace BriroFen.Common.Handlers.Multiple
{
    /// <summary>
    /// License utility class.
    /// </summary>
    internal static class LicenseUtils
    {
        public static int TrialConnectionLicensesCount(LicenseInformation licenseInformation)
        {
            return licenseInformation.ItemIdentifications.Count(item => item.ItemTrial);
        }
    }
}
