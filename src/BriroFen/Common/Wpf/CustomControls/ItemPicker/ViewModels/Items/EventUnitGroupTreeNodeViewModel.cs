/*
 * Builds the input event part of the picker tree. A group node first recurses through its nested
 * input event groups. It then adds a leaf for each input event, so each group's subgroups are
 * added before its events.
 */
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class InputEventGroupTreeNodeViewModel : FolderGroupItemTreeNodeViewModel
    {
        public InputEventGroupTreeNodeViewModel(ConfigurationItems.InputEventGroup inputEventGroup) : base(inputEventGroup)
        {
            Id = inputEventGroup.Id;

            foreach (var subgroup in inputEventGroup.InputEventGroupFolder.InputEventGroups)
            {
                AddChild(new InputEventGroupTreeNodeViewModel(subgroup));
            }

            foreach (var inputEvent in inputEventGroup.InputEventFolder.InputEvents)
            {
                AddChild(new InputEventTreeNodeViewModel(inputEvent));
            }
        }
    }

    /// <summary>
    /// Leaf node for a single input event. It is shown with the input icon rather than the event
    /// icon used by the other event nodes.
    /// </summary>
    public class InputEventTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public InputEventTreeNodeViewModel(ConfigurationItems.InputEvent inputEvent) : base(inputEvent)
        {
            Id = inputEvent.Id;
        }

        public override bool IsGroup => false;

        public override string IconName => "Input.ico";
    }
}
