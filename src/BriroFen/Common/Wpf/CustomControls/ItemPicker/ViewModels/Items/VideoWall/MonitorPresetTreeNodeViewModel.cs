/*
 * Wraps a monitor preset as a leaf node; MonitorTreeNodeViewModel adds these as its children when
 * presets are included.
 */
using VideoOS.Platform.ConfigurationItems;



namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items.VideoWall
{
    public class MonitorPresetTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public MonitorPresetTreeNodeViewModel(MonitorPreset monitorPreset) : base(monitorPreset)
        {
            Id = monitorPreset.Id;
        }

        public override bool IsGroup { get { return false; } }

        public override string IconName { get { return "VideoWallPreset.ico"; } }
    }
}
