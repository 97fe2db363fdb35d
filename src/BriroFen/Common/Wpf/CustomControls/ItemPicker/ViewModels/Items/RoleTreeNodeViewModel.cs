/*
 * Wraps a role as a leaf node in the item picker tree, copying its Id and fixing the non-group
 * flag and role icon.
 */
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class RoleTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public RoleTreeNodeViewModel(ConfigurationItems.Role role) : base(role)
        {
            Id = role.Id;
        }

        public override bool IsGroup => false;

        public override string IconName => "Role.ico";
    }
}
