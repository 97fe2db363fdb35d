/*
 * Wraps an alarm definition as a leaf node in the item picker tree, copying its Id and fixing the
 * non-group flag and alarm icon.
 */
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class AlarmTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public AlarmTreeNodeViewModel(ConfigurationItems.AlarmDefinition alarm) : base(alarm)
        {
            Id = alarm.Id;
        }

        public override bool IsGroup => false;

        public override string IconName => "Alarms.ico";
    }
}
