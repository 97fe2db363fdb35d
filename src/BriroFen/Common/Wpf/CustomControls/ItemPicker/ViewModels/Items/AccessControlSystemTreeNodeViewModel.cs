/*
 * Builds the picker tree node for an access control system. It copies the system's Id, then adds
 * each access control unit from the system's unit folder as a child node. The node counts as a
 * group but uses its own icon.
 */
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class AccessControlSystemTreeNodeViewModel : FolderGroupItemTreeNodeViewModel
    {
        public AccessControlSystemTreeNodeViewModel(ConfigurationItems.AccessControlSystem accessControlSystem) : base(accessControlSystem)
        {
            Id = accessControlSystem.Id;

            // Each unit node builds its own nested units in its constructor, so the whole unit
            // subtree is created here in one pass.
            foreach (var accessUnit in accessControlSystem.AccessControlUnitFolder.AccessControlUnits)
            {
                AddChild(new AccessControlUnitTreeNodeViewModel(accessUnit));
            }
        }

        public override string IconName => "AccessControlSystem.ico";
    }
}
