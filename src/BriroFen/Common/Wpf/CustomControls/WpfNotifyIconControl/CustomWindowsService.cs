using BriroFen.Common.BaseClasses;
using BriroFen.Common.Helpers;
using BriroFen.Common.Wpf.MVVMHelpers.Commands;
using System;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Input;

namespace BriroFen.Common.Wpf.CustomControls.WpfNotifyIconControl
{
    /// <summary>
    /// One Windows service shown by the tray icon: its status, the commands that act on it, and
    /// an event raised when its state changes.
    /// </summary>
    public class CustomWindowsService : Disposable
    {
        private readonly ServiceController serviceController;
        private readonly WindowsServicesStatusChangedEventListener statusListener;
        // The creating thread's context (the tray icon's dispatcher), so ServiceStateChanged reaches
        // its handler there and not on the WMI watcher's thread.
        private readonly SynchronizationContext creatorContext = SynchronizationContext.Current ?? new SynchronizationContext();
        private bool disposed;

        public event EventHandler<ServiceControllerStatus> ServiceStateChanged;

        public CustomWindowsService(string serviceName)
        {
            serviceController = new ServiceController(serviceName);
            statusListener = new WindowsServicesStatusChangedEventListener(serviceName);
            statusListener.StatusChanged += StatusListener_StatusChanged;

            StartCommand = new RelayCommand(() => serviceController.Start());
            StopCommand = new RelayCommand(() => serviceController.Stop());
            RestartCommand = new RelayCommand(async () =>
            {
                // The wait is set up before Stop, so a service that stops at once is not missed.
                var stopped = WindowsServicesStatusChangedEventListener.WaitForServiceToStop(serviceName);
                serviceController.Stop();
                await stopped;
                serviceController.Start();
            });
        }

        public string DisplayName => serviceController.DisplayName;

        public string Status
        {
            get
            {
                serviceController.Refresh();
                return serviceController.Status.ToString();
            }
        }

        public ICommand StartCommand { get; }

        public ICommand StopCommand { get; }

        public ICommand RestartCommand { get; }

        private void StatusListener_StatusChanged(object sender, EventArgs e)
        {
            serviceController.Refresh();
            var status = serviceController.Status;
            creatorContext.Post(_ => ServiceStateChanged?.Invoke(this, status), null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                statusListener.StatusChanged -= StatusListener_StatusChanged;
                statusListener.Dispose();
                serviceController.Dispose();
            }

            disposed = true;

            base.Dispose(disposing);
        }
    }
}
