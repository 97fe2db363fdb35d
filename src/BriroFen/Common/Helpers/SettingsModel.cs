/*
 * Carries a plugin's id and kind, the input from which Settings is built.
 */
using System;

namespace BriroFen.Common.Helpers
{
    public class SettingsModel
    {
        public Guid PluginId
        {
            get; set;
        }

        public Guid PluginKind
        {
            get; set;
        }
    }
}
