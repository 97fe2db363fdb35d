/*
 * Wraps a view group as a picker node and recursively adds a child node for each nested view
 * group, but no nodes for its views.
 */
using VideoOS.Platform.ConfigurationItems;



namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class PublicViewGroupItemTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public PublicViewGroupItemTreeNodeViewModel(ViewGroup viewGroup) : base(viewGroup)
        {
            Id = viewGroup.Id;

            foreach (var item in viewGroup.ViewGroupFolder.ViewGroups)
                AddChild(new PublicViewGroupItemTreeNodeViewModel(item));
        }

        public override string IconName { get { return "Folder_open.ico"; } }

        /// <summary>
        /// False even though the node can have children.
        /// </summary>
        public override bool IsGroup { get { return false; } }
    }
}
