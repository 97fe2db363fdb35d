// Part of the stand-in for the VMS SDK: the client side (UI thread, theme, audio player, image viewer add-ons).
using System;

namespace VideoOS.Platform.Client
{
    public class Theme { }

    public class ClientControl
    {
        public static ClientControl Instance { get; } = new ClientControl();

        /// <summary>Set by the host side.</summary>
        public Theme Theme { get; set; } = new Theme();

        public void CallOnUiThread(Action action) => action();

        public AudioPlayerControl GenerateAudioPlayerControl() => new AudioPlayerControl();
    }

    public class AudioPlayerControl : System.Windows.Forms.Control
    {
        public FQID MicrophoneFQID { get; set; }

        public FQID PlaybackControllerFQID { get; set; }

        public bool Mute { get; set; }

        public double Volume { get; set; }

        public bool IsConnected { get; private set; }

        public void Initialize() { }

        public void Connect() => IsConnected = true;

        public void Disconnect() => IsConnected = false;
    }

    public class ImageViewerAddOn
    {
        public FQID CameraFQID { get; set; }
    }
}
