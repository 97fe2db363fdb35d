/*
 * Builds a speaker group node whose children are its nested groups, built recursively, followed by
 * its speakers as leaf nodes; the order of the two loops puts subgroups first.
 */
using VideoOS.Platform.ConfigurationItems;



namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class SpeakerGroupTreeNodeViewModel : FolderGroupItemTreeNodeViewModel
    {
        public SpeakerGroupTreeNodeViewModel(SpeakerGroup speakerGroup) : base(speakerGroup)
        {
            Id = speakerGroup.Id;
            foreach (var group in speakerGroup.SpeakerGroupFolder.SpeakerGroups)
                AddChild(new SpeakerGroupTreeNodeViewModel(group));
            foreach (var item in speakerGroup.SpeakerFolder.Speakers)
                AddChild(new SpeakerTreeNodeViewModel(item));
        }
    }
}
