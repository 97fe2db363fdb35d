/*
 * Holds a plugin's id and kind, copied from a SettingsModel at construction; a null model throws
 * there.
 */
using System;

namespace BriroFen.Common.Helpers
{
    public class Settings
    {
        public Settings(SettingsModel input)
        {
            PluginId = input.PluginId;
            PluginKind = input.PluginKind;
        }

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
