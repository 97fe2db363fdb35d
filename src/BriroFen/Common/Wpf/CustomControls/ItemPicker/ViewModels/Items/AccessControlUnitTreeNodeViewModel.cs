/*
 * Wraps an access control unit as a picker node with its Id, and recursively adds the nested units
 * from its own unit folder as children.
 */
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class AccessControlUnitTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public AccessControlUnitTreeNodeViewModel(ConfigurationItems.AccessControlUnit accessControlUnit) : base(accessControlUnit)
        {
            Id = accessControlUnit.Id;

            foreach (var accessUnit in accessControlUnit.AccessControlUnitFolder.AccessControlUnits)
            {
                AddChild(new AccessControlUnitTreeNodeViewModel(accessUnit));
            }
        }

        /// <summary>
        /// This flag stays false no matter how many nested unit children the constructor added.
        /// </summary>
        public override bool IsGroup => false;

        public override string IconName => "AccessUnit.ico";
    }
}
