/*
 * Creates a group node with no backing configuration item. It passes null to the base and sets
 * only the given display name under a folder icon.
 */
namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class GroupItemTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public GroupItemTreeNodeViewModel(string name) : base(null)
        {
            Name = name;
        }

        public override bool IsGroup => true;

        public override string IconName => "Folder_open.ico";
    }
}
