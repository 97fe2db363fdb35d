/*
 * Wraps a basic user as a leaf node in the item picker tree, copying its Id and fixing the
 * non-group flag and basic user icon.
 */
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class BasicUserTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public BasicUserTreeNodeViewModel(ConfigurationItems.BasicUser basicUser) : base(basicUser)
        {
            Id = basicUser.Id;
        }

        public override bool IsGroup => false;

        public override string IconName => "BasicUser.ico";
    }
}
