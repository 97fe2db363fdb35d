using System;
using System.Linq;

namespace Common.Wpf.CustomControls.RemoteDirectoryPickerControl
{
    /// <summary>
    /// Directory model passed back from the management server
    /// </summary>
    [Serializable]
    public class DirectoryModel
    {
        public string Name { get; set; }
        public string FullPath { get; set; }

        /// <summary>
        /// The dialog uses this as the request and selected path. A placeholder yields an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            return FullPath ?? string.Empty;
        }
    }
}
