/*
 * Wraps a time profile as a leaf picker node with its id, the form ItemPickerKindFactory builds
 * for ItemPickerKind.TimeProfile.
 */
using VideoOS.Platform.ConfigurationItems;



namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class TimeProfileTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public TimeProfileTreeNodeViewModel(TimeProfile timeProfile) : base(timeProfile)
        {
            Id = timeProfile.Id;
        }

        public override bool IsGroup { get { return false; } }

        public override string IconName { get { return "TimeProfile.ico"; } }
    }
}
