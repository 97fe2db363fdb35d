/*
 * Builds the recording server branch of the picker tree. A server node wraps each hardware under
 * it in a hardware node. Each hardware node then adds leaf nodes for its devices. All of this is
 * built eagerly in the constructors, so creating one server node materialises its full subtree.
 * Both node types report themselves as groups, so the branch runs server, hardware, then device
 * leaves.
 */
using ConfigurationItems = VideoOS.Platform.ConfigurationItems;

namespace BriroFen.Common.Wpf.CustomControls.ItemPicker.ViewModels.Items
{
    public class HardwareGroupTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public HardwareGroupTreeNodeViewModel(ConfigurationItems.Hardware hardware) : base(hardware)
        {
            Id = hardware.Id;

            // Devices are added by type in a fixed order: cameras, microphones, metadata, inputs,
            // outputs, then speakers.
            foreach (var camera in hardware.CameraFolder.Cameras)
            {
                AddChild(new CameraTreeNodeViewModel(camera));
            }

            foreach (var microphone in hardware.MicrophoneFolder.Microphones)
            {
                AddChild(new MicrophoneTreeNodeViewModel(microphone));
            }

            foreach (var metadata in hardware.MetadataFolder.Metadatas)
            {
                AddChild(new MetadataTreeNodeViewModel(metadata));
            }

            foreach (var inputEvent in hardware.InputEventFolder.InputEvents)
            {
                AddChild(new InputEventTreeNodeViewModel(inputEvent));
            }

            foreach (var output in hardware.OutputFolder.Outputs)
            {
                AddChild(new OutputEventTreeNodeViewModel(output));
            }

            foreach (var speaker in hardware.SpeakerFolder.Speakers)
            {
                AddChild(new SpeakerTreeNodeViewModel(speaker));
            }
        }

        public override bool IsGroup => true;

        public override string IconName => "Hardware.ico";
    }

    public class RecordingServerTreeNodeViewModel : BaseItemTreeNodeViewModel
    {
        public RecordingServerTreeNodeViewModel(ConfigurationItems.RecordingServer recordingServer) : base(recordingServer)
        {
            Id = recordingServer.Id;

            // Hardware nodes go directly under the server with no intermediate folder node between
            // them.
            foreach (var hardware in recordingServer.HardwareFolder.Hardwares)
            {
                AddChild(new HardwareGroupTreeNodeViewModel(hardware));
            }
        }

        public override bool IsGroup => true;

        public override string IconName => "Recorder.ico";
    }
}
