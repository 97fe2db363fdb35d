/*
 * Wraps a view as a leaf picker node with its id, the form ItemPickerKindFactory builds for
 * ItemPickerKind.View.
 */
using VideoOS.Platform.ConfigurationItems;



namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class ViewTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public ViewTreeNodeViewModel(View view) : base(view)
        {
            Id = view.Id;
        }

        public override bool IsGroup { get { return false; } }

        public override string IconName { get { return "View.ico"; } }
    }
}
