/*
 * Shuts down the current WPF application when more than one running process has the given
 * process's name, a count that includes the given process itself.
 */
using System.Diagnostics;
using System.Linq;

namespace BriroFen.Common.Wpf.CustomControls.Helpers
{
    public static class ProcessExtentions
    {
        public static void EnsureSingleInstance(this Process process)
        {
            var runningProcesses = Process.GetProcesses();
            var runningInstanceCount = runningProcesses.Where(p => p.ProcessName == process.ProcessName).Count();
            if (1 < runningInstanceCount)
            {
                System.Windows.Application.Current.Shutdown();
            }
        }
    }
}
