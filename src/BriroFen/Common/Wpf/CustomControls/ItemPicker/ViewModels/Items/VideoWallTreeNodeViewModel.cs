/*
 * Wraps a video wall as a leaf with no monitor children, the form ItemPickerKindFactory rebuilds
 * for ItemPickerKind.VideoWall.
 */
using VideoOS.Platform.ConfigurationItems;



namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class VideoWallTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public VideoWallTreeNodeViewModel(VideoOS.Platform.ConfigurationItems.VideoWall videoWall) : base(videoWall)
        {
            Id = videoWall.Id;
        }

        public override bool IsGroup { get { return false; } }

        public override string IconName { get { return "videowall.ico"; } }
    }
}
