/*
 * Treats two players as equal only when their per-instance Id matches, so two players for one
 * microphone stay distinct. A null argument throws NullReferenceException.
 */
using System.Collections.Generic;

namespace BriroFen.Common.Audio
{
    public class BackgroundAudioPlayerControlIdEqualityComparer : IEqualityComparer<BackgroundAudioPlayerControl>
    {
        public bool Equals(BackgroundAudioPlayerControl x, BackgroundAudioPlayerControl y)
        {
            return x.Id == y.Id;
        }

        public int GetHashCode(BackgroundAudioPlayerControl obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
