using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    /// <summary>
    /// Hardware node that groups its devices by kind in a fixed order: cameras, microphones,
    /// metadata, inputs, outputs, then speakers.
    /// </summary>
    public class HardwareGroupTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public HardwareGroupTreeNodeViewModel(ConfigurationItems.Hardware hardware) : base(hardware)
        {
            Id = hardware.Id;

            // The whole device list is read while the node is constructed, so a large hardware
            // item takes longer to build.
            foreach (var camera in hardware.CameraFolder.Cameras)
            {
                AddChild(new CameraTreeNodeViewModel(camera));
            }

            foreach (var microphone1 in hardware.MicrophoneFolder.Microphones)
            {
                AddChild(new MicrophoneTreeNodeViewModel(microphone1));
            }

            foreach (var metadata1 in hardware.MetadataFolder.Metadatas)
            {
                AddChild(new MetadataTreeNodeViewModel(metadata1));
            }

            foreach (var inputEvent1 in hardware.InputEventFolder.InputEvents)
            {
                AddChild(new InputEventTreeNodeViewModel(inputEvent1));
            }

            foreach (var output1 in hardware.OutputFolder.Outputs)
            {
                AddChild(new OutputEventTreeNodeViewModel(output1));
            }

            foreach (var speaker1 in hardware.SpeakerFolder.Speakers)
            {
                AddChild(new SpeakerTreeNodeViewModel(speaker1));
            }
        }

        public override bool IsGroup => true;

        public override string IconName => "Hardware.ico";
    }

    /// <summary>
    /// Recording server node with one hardware child per hardware item; the whole subtree is built
    /// in the constructor.
    /// </summary>
    public class RecordingServerTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public RecordingServerTreeNodeViewModel(ConfigurationItems.RecordingServer recordingServer) : base(recordingServer)
        {
            Id = recordingServer.Id;

            foreach (var hardware1 in recordingServer.HardwareFolder.Hardwares)
            {
                AddChild(new HardwareGroupTreeNodeViewModel(hardware1));
            }
        }

        public override bool IsGroup => true;

        public override string IconName => "Recorder.ico";
    }
}
