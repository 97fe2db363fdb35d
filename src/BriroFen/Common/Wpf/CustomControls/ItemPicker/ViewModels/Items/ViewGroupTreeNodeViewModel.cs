/*
 * Builds a view group node from its nested groups, built recursively, and then its views as
 * leaves.
 */
using VideoOS.Platform.ConfigurationItems;



namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class ViewGroupTreeNodeViewModel : FolderGroupItemTreeNodeViewModel
    {
        public ViewGroupTreeNodeViewModel(ViewGroup viewGroup) : base(viewGroup)
        { 
            Id = viewGroup.Id;

            foreach (var item in viewGroup.ViewGroupFolder.ViewGroups)
                AddChild(new ViewGroupTreeNodeViewModel(item));
            // Without a ViewFolder the group gets only subgroup children.
            if (viewGroup.ViewFolder != null)
            {
                foreach (var item in viewGroup.ViewFolder.Views)
                    AddChild(new ViewTreeNodeViewModel(item));
            }
        }
    }
}
