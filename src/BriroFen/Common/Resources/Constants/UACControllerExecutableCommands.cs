/*
 * Command words start, stop and restart, kept as const strings so callers share one spelling.
 */
namespace BriroFen.Common.Resources.Constants
{
    public class UACControllerExecutableCommands
    {
        public const string StartServiceCommand = "start";
        public const string StopServiceCommand = "stop";
        public const string RestartServiceCommand = "restart";
    }
}
