/*
 * Wraps a speaker configuration item as a leaf picker node, keeping the speaker's id and showing
 * the Speaker.ico icon.
 */
using VideoOS.Platform.ConfigurationItems;



namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class SpeakerTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public SpeakerTreeNodeViewModel(Speaker speaker) : base(speaker)
        {
            Id = speaker.Id;
        }

        public override bool IsGroup { get { return false; } }

        public override string IconName { get { return "Speaker.ico"; } }
    }
}
