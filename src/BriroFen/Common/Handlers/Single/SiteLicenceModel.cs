/*
 * Identifies one plugin license by plugin id and license id, with a 30-day default trial period.
 */
using System;

namespace BriroFen.Common.Handlers.Single
{
    public class SiteLicenceModel
    {
        public Guid PluginId { get; set; }
        public string LicenceId { get; set; }
        public string Name { get; set; }
        public int TrialPeriodDays { get; set; } = 30;
    }

}
