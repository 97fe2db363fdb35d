/*
 * Placeholder leaf with no configuration item and the name "Item Unavailable", which
 * ItemPickerKindFactory returns when a stored item cannot be rebuilt.
 */
namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class UnknownItemTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public UnknownItemTreeNodeViewModel() : base(null)
        {
            Name = "Item Unavailable";
        }

        public override bool IsGroup { get { return false; } }

        public override string IconName { get { return "Unavailable.ico"; } }
    }
}
