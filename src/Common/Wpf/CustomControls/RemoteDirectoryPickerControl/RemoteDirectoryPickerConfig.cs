namespace Common.Wpf.CustomControls.RemoteDirectoryPickerControl
{
    /// <summary>
    /// Request keys for the RemoteDirectoryPicker control
    /// </summary>
    internal class RemoteDirectoryPickerConfig
    {
        /// <summary>
        /// Requests the fixed logical drives of the management server. 
        /// </summary>
        internal const string GetFixedLogicalDrives = "RemoteDirectoryPickerConfig.GetFixedLogicalDrives";

        /// <summary>
        /// Requests the sub folders of a directory on the management server. 
        /// </summary>
        internal const string GetSubFolders = "RemoteDirectoryPickerConfig.GetSubFolders";
    }
  
}
