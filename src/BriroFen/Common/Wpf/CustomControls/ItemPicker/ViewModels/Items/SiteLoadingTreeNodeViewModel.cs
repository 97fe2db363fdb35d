/*
 * Placeholder group node for a site whose contents are still loading. It keeps the site item,
 * takes its Id from the item's object id and appends a loading marker to the name.
 */
using VideoOS.Platform;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class SiteLoadingTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        private readonly Item root;

        public SiteLoadingTreeNodeViewModel(Item root) : base(null)
        {
            this.root = root;

            Id = root.FQID.ObjectId.ToString();
            Name = root.Name + " (Loading...)";
        }

        public override bool IsGroup => true;

        public override string IconName => "Site_loading.ico";
    }
}
