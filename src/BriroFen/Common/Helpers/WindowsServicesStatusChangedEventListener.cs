/*
 * Observes Windows service state through WMI. An instance watches modification events of one named
 * Win32_Service, polled every second, and raises StatusChanged with the WMI event arguments until
 * disposed. The static wait methods poll every two seconds for the service to reach Running or
 * Stopped, block on a thread-pool thread and give up after 30 seconds. Service names are escaped
 * before being placed inside the quoted WQL string.
 */
using BriroFen.Common.BaseClasses;
using System;
using System.Management;
using System.Threading.Tasks;

namespace BriroFen.Common.Helpers
{
    public class WindowsServicesStatusChangedEventListener: Disposable
    {
        private string serviceName;
        private ManagementEventWatcher managementEventWatcher;
        private bool disposed;

        public event EventHandler StatusChanged;

        public WindowsServicesStatusChangedEventListener(string serviceName)
        {
            this.serviceName = serviceName;

            EventQuery eventQuery = new EventQuery
            {
                QueryString = @"SELECT * 
                                        FROM __InstanceModificationEvent within 1 
                                        WHERE targetinstance isa 'Win32_Service' and targetinstance.name = '" + EscapeWql(serviceName) + "'"
            };

            this.managementEventWatcher = new ManagementEventWatcher(eventQuery);
            this.managementEventWatcher.EventArrived += ManagementEventWatcher_EventArrived;
            this.managementEventWatcher.Start();
        }

        private void ManagementEventWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            this.StatusChanged?.Invoke(this, e);
        }

        public static async Task WaitForServiceToStart(string serviceName)
        {
            await WaitForEvent(new EventQuery
            {
                QueryString = @"SELECT * 
                                        FROM __InstanceModificationEvent within 2 
                                        WHERE targetinstance isa 'Win32_Service' and targetinstance.state = 'Running' and targetinstance.name = '" + EscapeWql(serviceName) + "'"
            });
        }

        public static async  Task WaitForServiceToStop(string serviceName)
        {
            await WaitForEvent(new EventQuery
            {
                 QueryString = @"SELECT * 
                                        FROM __InstanceModificationEvent within 2 
                                        WHERE targetinstance isa 'Win32_Service' and targetinstance.state = 'Stopped' and targetinstance.name = '" + EscapeWql(serviceName) + "'"
            });
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslash added before a quote
        /// is not doubled again; O'Brien becomes O\'Brien. A null name stays null.
        /// </summary>
        private static string EscapeWql(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        private static async Task WaitForEvent(EventQuery eventQuery)
        {
            using (ManagementEventWatcher mgEvent = new ManagementEventWatcher(eventQuery))
            {
                // WaitForNextEvent throws once 30 seconds pass without a matching event, and that
                // exception faults the returned task.
                mgEvent.Options.Timeout = TimeSpan.FromSeconds(30);

                await Task.Run(() => mgEvent.WaitForNextEvent());

                mgEvent.Stop();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls do nothing; the handler is detached and the
            // watcher stopped before it is disposed.
            if (disposed) return;

            if (disposing)
            {
                if (managementEventWatcher != null)
                {
                    this.managementEventWatcher.EventArrived -= ManagementEventWatcher_EventArrived;
                    this.managementEventWatcher.Stop();
                    this.managementEventWatcher.Dispose();
                }
            }

            disposed = true;

            base.Dispose(disposing);
        }
    }
}
