/*
 * Defines two leaf node types for the item picker, one for analytics events and one for generic
 * events. Each copies the item's Id, reports itself as not a group and uses the shared event icon.
 */
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class AnalyticsEventTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public AnalyticsEventTreeNodeViewModel(ConfigurationItems.AnalyticsEvent analyticsEvent) : base(analyticsEvent)
        {
            Id = analyticsEvent.Id;
        }

        public override bool IsGroup => false;

        public override string IconName => "Event.ico";
    }

    /// <summary>
    /// This node has the same shape as the analytics event node and differs only in the
    /// configuration item type it wraps.
    /// </summary>
    public class GenericEventTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public GenericEventTreeNodeViewModel(ConfigurationItems.GenericEvent genericEvent) : base(genericEvent)
        {
            Id = genericEvent.Id;
        }

        public override bool IsGroup => false;

        public override string IconName => "Event.ico";
    }
}
