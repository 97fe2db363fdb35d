/*
 * Treats two players as equal when they play the same microphone, so a HashSet using this comparer
 * holds at most one player per microphone.
 */
using System.Collections.Generic;

namespace BriroFen.Common.Audio
{
    public class BackgroundAudioPlayerControlMicrophoneIdEqualityComparer : IEqualityComparer<BackgroundAudioPlayerControl>
    {
        public bool Equals(BackgroundAudioPlayerControl x, BackgroundAudioPlayerControl y)
        {
            return x.MicrophoneId == y.MicrophoneId;
        }

        public int GetHashCode(BackgroundAudioPlayerControl obj)
        {
            return obj.MicrophoneId.GetHashCode();
        }
    }
}
