namespace BriroFen.Common.Helpers
{
    /// <summary>
    /// These values are keys for persisted settings. Changing one makes settings saved under the
    /// old tag unreachable.
    /// </summary>
    public static class Tags
    {
        /// <summary>
        /// Value used to save or get the plugin settings.
        /// </summary>
        public static readonly string MipItemConfigurationTag = "Settings";

        /// <summary>
        /// Value used to save or get the administration settings.
        /// </summary>
        public static readonly string MipItemAdministrationConfigurationTag = "AdministrationSettings";

    }
}
