/*
 * Wraps a user-defined event as a leaf node in the item picker tree, copying its Id and sharing
 * the event icon with other event nodes.
 */
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class UserDefinedEventTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public UserDefinedEventTreeNodeViewModel(ConfigurationItems.UserDefinedEvent userDefinedEvent) : base(userDefinedEvent)
        {
            Id = userDefinedEvent.Id;
        }

        public override bool IsGroup => false;

        public override string IconName => "Event.ico";
    }
}
