/*
 * Event data for a progress update, with an integer Progress and an untyped Data object.
 */
using System;

namespace BriroFen.Common.Communication.Progress
{
    public class ProgressChangedEventArgs
    {
        public int Progress { get; set; }

        public object Data { get; set; }

        public ProgressChangedEventArgs()
        { }
    }
}
