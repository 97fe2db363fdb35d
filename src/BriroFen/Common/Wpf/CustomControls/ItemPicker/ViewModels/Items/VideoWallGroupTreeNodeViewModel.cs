/*
 * Builds a video wall node with one child per monitor, and each monitor carries preset children
 * only when includeMonitorPresets is true.
 */
using VideoOS.Platform.ConfigurationItems;



namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class VideoWallGroupTreeNodeViewModel : FolderGroupItemTreeNodeViewModel
    {
        public VideoWallGroupTreeNodeViewModel(VideoOS.Platform.ConfigurationItems.VideoWall videoWall, bool includeMonitorPresets) : base(videoWall) 
        {
            Id = videoWall.Id;
            foreach(var monitor in videoWall.MonitorFolder.Monitors)
                AddChild(new MonitorTreeNodeViewModel(monitor, includeMonitorPresets));
        }

        public override string IconName { get { return "videowall.ico"; } }
    }
}
