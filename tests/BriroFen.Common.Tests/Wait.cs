using System;
using System.Threading;

namespace BriroFen.Common.Tests
{
    internal static class Wait
    {
        /// <summary>Polls until the condition holds or five seconds pass; returns the condition.</summary>
        public static bool Until(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < until)
            {
                Thread.Sleep(20);
            }

            return condition();
        }
    }
}
