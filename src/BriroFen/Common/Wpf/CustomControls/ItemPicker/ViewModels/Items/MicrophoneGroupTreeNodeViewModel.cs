/*
 * Builds the microphone part of the picker tree. A microphone group node copies its Id, recurses
 * into nested microphone groups, then adds one leaf per microphone. This puts each group's
 * subgroups ahead of its microphones in the child list.
 */
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class MicrophoneGroupTreeNodeViewModel : FolderGroupItemTreeNodeViewModel
    {
        public MicrophoneGroupTreeNodeViewModel(ConfigurationItems.MicrophoneGroup microphoneGroup) : base(microphoneGroup)
        {
            Id = microphoneGroup.Id;

            foreach (var subgroup in microphoneGroup.MicrophoneGroupFolder.MicrophoneGroups)
            {
                AddChild(new MicrophoneGroupTreeNodeViewModel(subgroup));
            }

            foreach (var microphone in microphoneGroup.MicrophoneFolder.Microphones)
            {
                AddChild(new MicrophoneTreeNodeViewModel(microphone));
            }
        }
    }

    /// <summary>
    /// Leaf node for a single microphone, also reused under hardware nodes, with the microphone
    /// icon.
    /// </summary>
    public class MicrophoneTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public MicrophoneTreeNodeViewModel(ConfigurationItems.Microphone microphone) : base(microphone)
        {
            Id = microphone.Id;
        }

        public override bool IsGroup => false;

        public override string IconName => "Microphone.ico";
    }
}
