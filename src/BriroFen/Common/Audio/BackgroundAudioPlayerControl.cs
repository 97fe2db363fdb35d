/*
 * Keeps a Smart Client audio player for one microphone connected but invisible. The constructor
 * creates the player, initializes it, gives it the microphone and connects it, then hosts it in a
 * WindowsFormsHost inside a private WPF grid. Mute and Unmute set the volume and the mute flag
 * together. Dispose empties the grid, then disconnects and disposes the player.
 */
using System;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace BriroFen.Common.Audio
{
    public class BackgroundAudioPlayerControl : IDisposable
    {
        private AudioPlayerControl audioPlayerControl;
        private Grid contentHolder = new Grid();

        public BackgroundAudioPlayerControl(FQID microphoneFQID, FQID playbackControllerFQID = null)
        {
            // This is checked before anything is created, so outside the Smart Client no player is
            // built.
            if (EnvironmentManager.Instance.EnvironmentType != EnvironmentType.SmartClient)
                throw new NotSupportedException("BackgroundAudioPlayerControl is not support in environment other than Smart Client");

            Id = Guid.NewGuid();
            // microphoneFQID must not be null: its ObjectId is read here and kept for
            // per-microphone comparison.
            MicrophoneId = microphoneFQID.ObjectId;
            PlaybackControllerFQID = playbackControllerFQID;

            audioPlayerControl = ClientControl.Instance.GenerateAudioPlayerControl();
            audioPlayerControl.Initialize();
            audioPlayerControl.MicrophoneFQID = microphoneFQID;
            audioPlayerControl.Connect();
            audioPlayerControl.Visible = false;
            audioPlayerControl.PlaybackControllerFQID = playbackControllerFQID;

            WindowsFormsHost windowsFormsHost = new WindowsFormsHost() { Child = audioPlayerControl };
            contentHolder.Children.Add(windowsFormsHost);
        }

        public Guid Id { get; }

        public Guid MicrophoneId { get; }

        public FQID PlaybackControllerFQID { get; }

        public void Unmute()
        {
            audioPlayerControl.Volume = 1;
            audioPlayerControl.Mute = false;
        }

        public void Mute()
        {
            audioPlayerControl.Volume = 0;
            audioPlayerControl.Mute = true;
        }

        public void Dispose()
        {
            contentHolder.Children.Clear();
            contentHolder = null;

            audioPlayerControl?.Disconnect();
            audioPlayerControl?.Dispose();
            audioPlayerControl = null;
        }
    }
}
