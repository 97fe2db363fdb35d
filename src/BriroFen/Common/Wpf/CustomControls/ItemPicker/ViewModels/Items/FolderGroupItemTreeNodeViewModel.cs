/*
 * Abstract base for folder-like nodes backed by a configuration item. It passes the item to the
 * base class, marks the node as a group and defaults to the open-folder icon, which subclasses may
 * override.
 */
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public abstract class FolderGroupItemTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public FolderGroupItemTreeNodeViewModel(ConfigurationItems.IConfigurationItem configurationItem) : base(configurationItem)
        {
        }

        public override bool IsGroup => true;

        public override string IconName => "Folder_open.ico";
    }
}
