/*
 * Wraps a camera as a leaf node in the item picker tree, copying its Id and fixing the non-group
 * flag and camera icon.
 */
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class CameraTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public CameraTreeNodeViewModel(ConfigurationItems.Camera camera) : base(camera)
        {
            Id = camera.Id;
        }

        public override bool IsGroup => false;

        public override string IconName => "Camera.ico";
    }
}
