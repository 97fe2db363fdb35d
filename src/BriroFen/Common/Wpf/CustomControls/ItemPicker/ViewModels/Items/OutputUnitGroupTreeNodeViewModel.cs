/*
 * Builds the output part of the picker tree. An output group node copies its Id, recurses into
 * nested output groups, then adds a leaf for each output. This puts each group's subgroups ahead
 * of its outputs.
 */
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class OutputEventGroupTreeNodeViewModel : FolderGroupItemTreeNodeViewModel
    {
        public OutputEventGroupTreeNodeViewModel(ConfigurationItems.OutputGroup outputGroup) : base(outputGroup)
        {
            Id = outputGroup.Id;
            foreach (var subgroup in outputGroup.OutputGroupFolder.OutputGroups)
            {
                AddChild(new OutputEventGroupTreeNodeViewModel(subgroup));
            }

            foreach (var output in outputGroup.OutputFolder.Outputs)
            {
                AddChild(new OutputEventTreeNodeViewModel(output));
            }
        }
    }

    /// <summary>
    /// Leaf node for a single output, also reused under hardware nodes, shown with the output icon.
    /// </summary>
    public class OutputEventTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public OutputEventTreeNodeViewModel(ConfigurationItems.Output output) : base(output)
        {
            Id = output.Id;
        }

        public override bool IsGroup => false;

        public override string IconName => "Output.ico";
    }
}
