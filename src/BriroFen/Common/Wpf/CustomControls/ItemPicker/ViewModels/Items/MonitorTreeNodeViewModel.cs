/*
 * Wraps a video wall monitor as a picker node. With includeMonitorPresets true, each preset in its
 * preset folder becomes a MonitorPresetTreeNodeViewModel child; otherwise the node stays a leaf.
 */
using BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items.VideoWall;
using VideoOS.Platform.ConfigurationItems;



namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class MonitorTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public MonitorTreeNodeViewModel(Monitor monitor, bool includeMonitorPresets) : base(monitor)
        {
            Id = monitor.Id;
            if (includeMonitorPresets)
            {
                foreach (var monitorPreset in monitor.MonitorPresetFolder.MonitorPresets)
                {
                    AddChild(new MonitorPresetTreeNodeViewModel(monitorPreset));
                }
            }
        }

        /// <summary>
        /// The monitor as a leaf, as ItemPickerKindFactory rebuilds a stored monitor.
        /// </summary>
        public MonitorTreeNodeViewModel(Monitor monitor) : this(monitor, false) { }

        /// <summary>
        /// Reports false even when preset children were added.
        /// </summary>
        public override bool IsGroup { get { return false; } }

        public override string IconName { get { return "monitor.ico"; } }
    }
}
