/*
 * Builds a folder-style group node for a camera group. It recurses into nested camera groups first
 * and then adds one leaf per camera, so subgroups are added ahead of cameras.
 */
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class CameraGroupTreeNodeViewModel : FolderGroupItemTreeNodeViewModel
    {
        public CameraGroupTreeNodeViewModel(ConfigurationItems.CameraGroup cameraGroup) : base(cameraGroup)
        {
            Id = cameraGroup.Id;

            // Recursion stops at any group whose subgroup folder contains no groups.
            foreach (var subgroup in cameraGroup.CameraGroupFolder.CameraGroups)
            {
                AddChild(new CameraGroupTreeNodeViewModel(subgroup));
            }

            foreach (var camera in cameraGroup.CameraFolder.Cameras)
            {
                AddChild(new CameraTreeNodeViewModel(camera));
            }
        }
    }
}
