/*
 * Holds a tree node for the item picker. Its Name is copied once from the wrapped configuration
 * item, its Id is set later by the caller, and both raise change notifications through
 * SetProperty. AddChild sets the child's Parent before appending it, so nodes added through it
 * always point back up; nodes added straight to Children keep a null Parent.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BriroFen.Common.Wpf.ViewModels;
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    /// <summary>
    /// Base of every item picker node: the wrapped item's name, the node's id and its children.
    /// </summary>
    public abstract class BaseItemTreeNodeViewModel : BaseViewModel
    {
        private string id;
        private string name;

        protected BaseItemTreeNodeViewModel(ConfigurationItems.IConfigurationItem configurationItem)
        {
            // A null item gives a null Name.
            name = configurationItem?.Name;
        }

        public string Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public abstract bool IsGroup { get; }

        public abstract string IconName { get; }

        public BaseItemTreeNodeViewModel Parent { get; set; }

        public ObservableCollection<BaseItemTreeNodeViewModel> Children { get; } = new ObservableCollection<BaseItemTreeNodeViewModel>();

        public void AddChild(BaseItemTreeNodeViewModel child)
        {
            // Parent is set first, so handlers of Children's change event already see it. A child
            // added twice appears twice, and it stays in any earlier parent's Children.
            child.Parent = this;
            Children.Add(child);
        }

        public void AddChildren(IEnumerable<BaseItemTreeNodeViewModel> children)
        {
            foreach (var child in children)
            {
                AddChild(child);
            }
        }

        protected override void Dispose(bool disposing)
        {
        }
    }
}
