/*
 * Puts a Windows Forms tray icon under the control of a WPF window that is never shown.
 * OnInitialized hides the window and its taskbar entry, and the window's ContextMenu property
 * serves as the tray menu. Start creates the tray icon, sets its image from the current state and
 * wires the mouse events. A left click shows a popup message, and a right click builds the menu on
 * first use and opens it. Derived classes register Windows services through the protected helpers.
 * Each service's state change feeds OnStateChangingInternaly and ChangeState, which update the
 * icon and show a message. Dispose releases services, icon and handles, and the Exit item calls it
 * before closing the window.
 */
using BriroFen.Common.Wpf.CustomControls.Helpers;
using BriroFen.Common.Wpf.CustomControls.WpfNotifyIconControl;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace BriroFen.Common.Wpf.CustomControls
{
    /// <summary>
    /// This class uses the .Net NotifyIcon to display it.
    /// </summary>
    public class WPFNotifyIcon : Window
    {

        #region Enums

        /// <summary>
        /// Unknown is -1, so the value 0 is Running.
        /// </summary>
        public enum NotifyIconState
        {
            Unknown = -1,
            Running = 0,
            Stopped,
            Error,
            Warning,
            LicenseIssue,
            Connecting,
        }

        #endregion

        #region Members

        private System.Windows.Forms.NotifyIcon notifyIcon;

        /// <summary>
        /// Starts at the enum's zero value, Running, so Start shows the running icon until a state
        /// change arrives.
        /// </summary>
        private NotifyIconState state;

        /// <summary>
        /// Holds the message from the last state change. When it is blank, CurrentStatePopupMessage
        /// builds a status list from the services instead.
        /// </summary>
        private string currentStatePopupMessage;

        /// <summary>
        /// Keyed by service name, and AddService keeps one entry per name. Every entry stays
        /// subscribed to ServiceStateChanged until Dispose.
        /// </summary>
        private Dictionary<string, CustomWindowsService> availableServices = new Dictionary<string, CustomWindowsService>();

        private readonly NotifyIconPopup popup = new NotifyIconPopup();

        #endregion

        #region Properties

        public NotifyIconState CurrentState
        {
            get
            {
                return state;
            }
            private set
            {
                // Setting the state swaps the tray icon at once. Before Start there is no tray
                // icon, so only the value is kept.
                state = value;
                SetIconBasedOnState(state);
            }
        }

        public string CurrentStatePopupMessage
        {
            get
            {
                // With no stored message, this builds one line per registered service, for example
                // "Service X: Running". With no services, the result is an empty string.
                if (string.IsNullOrWhiteSpace(currentStatePopupMessage))
                {
                    StringBuilder returnString = new StringBuilder();
                    foreach (CustomWindowsService service in availableServices.Values)
                    {
                        returnString.AppendLine("Service " + service.DisplayName + ": " + service.Status);
                    }
                    return returnString.ToString();
                }
                return currentStatePopupMessage;
            }
            protected set
            {
                // Unlike ChangeState, assigning through this setter also shows the popup
                // immediately.
                currentStatePopupMessage = value;
                ShowCurrentStatePopupMessage();
            }
        }

        #endregion

        #region Constructors

        static WPFNotifyIcon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WPFNotifyIcon), new FrameworkPropertyMetadata(typeof(WPFNotifyIcon)));
        }

        /// <summary>
        /// This will make sure there is only one instance in the tray.
        /// </summary>
        public WPFNotifyIcon(bool ensureSingleInstance = true)
        {
            if (ensureSingleInstance)
                Process.GetCurrentProcess().EnsureSingleInstance();
        }

        #endregion

        #region Public Methods

        public void Start()
        {
            // Until this runs, notifyIcon is null, so earlier state changes only record the state
            // and nothing appears in the tray.
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            notifyIcon.MouseClick += NotifyIcon_MouseClick;
            notifyIcon.DoubleClick += NotifyIcon_DoubleClick;
            notifyIcon.MouseMove += NotifyIcon_MouseMove;

            SetIconBasedOnState(CurrentState);

            notifyIcon.Visible = true;

            // Custom placement through GetPopupPlacement anchors the popup at the bottom-right of
            // the work area. The fade depends on AllowsTransparency, which NotifyIconPopup sets.
            popup.Placement = PlacementMode.Custom;
            popup.CustomPopupPlacementCallback = GetPopupPlacement;
            popup.PopupAnimation = PopupAnimation.Fade;

            // Hook for derived classes, called once the icon is visible and the popup is
            // configured.
            OnNotifyIconLoaded();
        }

        public void Dispose()
        {
            popup.IsOpen = false;

            foreach (CustomWindowsService service in availableServices.Values)
            {
                // The handler is detached before disposal so that a disposed service no longer
                // calls back into this window.
                service.ServiceStateChanged -= CustomWindowsService_ServiceStateChanged;
                service.Dispose();
            }

            if (notifyIcon != null)
            {
                notifyIcon.MouseClick -= NotifyIcon_MouseClick;
                notifyIcon.DoubleClick -= NotifyIcon_DoubleClick;
                notifyIcon.MouseMove -= NotifyIcon_MouseMove;

                notifyIcon.Visible = false;
                // Releases the icon's handle and clears the reference so the disposed icon is not
                // used again.
                notifyIcon.Icon?.Dispose();
                notifyIcon.Icon = null;
                notifyIcon.Dispose();
                // Pumps pending Windows Forms messages so the hidden and disposed tray icon is
                // handled before the method returns.
                System.Windows.Forms.Application.DoEvents();
            }
        }

        #endregion

        #region Protected Methods

        private void BuildContextMenu()
        {
            // The menu is built once and reused; RebuildContextMenu clears it to force a new
            // build.
            if (ContextMenu == null)
            {
                ContextMenu = new ContextMenu();
                PopulateContextMenu();
                ContextMenu.MouseDown += ContextMenu_MouseDown;
            }
        }

        protected virtual void PopulateContextMenu()
        {
            // Items from derived classes come first, followed by a separator and the Exit item.
            OnContextMenuItemsNeeded();

            ContextMenu.Items.Add(new Separator());

            MenuItem close = new MenuItem()
            {
                Header = "Exit"
            };
            close.Click += CloseMenuItem_Click;
            ContextMenu.Items.Add(close);
        }

        protected virtual void OnNotifyIconLoaded()
        {
        }

        protected void RebuildContextMenu()
        {
            // Detaches the mouse handler from the old menu before dropping it, so the fresh menu
            // built next is the only one wired.
            if (ContextMenu != null)
            {
                ContextMenu.MouseDown -= ContextMenu_MouseDown;
                ContextMenu = null;
            }

            BuildContextMenu();
        }

        /// <summary>
        /// Called while the menu is being built, which is when ContextMenu exists for the helpers
        /// that write into its Items directly.
        /// </summary>
        protected virtual void OnContextMenuItemsNeeded()
        {
        }

        /// <summary>
        /// Registers the service and then adds its Start, Stop and Restart items in that order.
        /// ContextMenu must already exist, so this belongs in OnContextMenuItemsNeeded.
        /// </summary>
        protected void AddServiceToContextMenu(string serviceName)
        {
            AddService(serviceName);
            AddServiceStartCommand(serviceName);
            AddServiceStopCommand(serviceName);
            AddServiceRestartCommand(serviceName);
        }

        protected void AddService(string serviceName)
        {
            // A duplicate name is ignored, which keeps the first instance and its subscription.
            if (availableServices.ContainsKey(serviceName))
                return;

            CustomWindowsService service = new CustomWindowsService(serviceName);
            service.ServiceStateChanged += CustomWindowsService_ServiceStateChanged;
            availableServices.Add(serviceName, service);
        }

        protected void AddServiceStartCommand(string serviceName)
        {
            // A name that was never registered adds no item; the stop and restart helpers follow
            // the same rule.
            if (availableServices.ContainsKey(serviceName))
            {
                var service = availableServices[serviceName];

                MenuItem start = new MenuItem()
                {
                    Header = "Start " + service.DisplayName,
                    Command = service.StartCommand
                };
                ContextMenu.Items.Add(start);
            }
        }

        protected void AddServiceStopCommand(string serviceName)
        {
            if (availableServices.ContainsKey(serviceName))
            {
                var service = availableServices[serviceName];

                MenuItem stop = new MenuItem()
                {
                    Header = "Stop " + service.DisplayName,
                    Command = service.StopCommand
                };
                ContextMenu.Items.Add(stop);
            }
        }

        protected void AddServiceRestartCommand(string serviceName)
        {
            if (availableServices.ContainsKey(serviceName))
            {
                var service = availableServices[serviceName];

                MenuItem restart = new MenuItem()
                {
                    Header = "Restart " + service.DisplayName,
                    Command = service.RestartCommand
                };
                ContextMenu.Items.Add(restart);
            }
        }

        protected void AddContextMenuSeparator(int position)
        {
            // A position at or past the end appends. With 3 items, position 5 adds at index 3,
            // while position 1 inserts before the current second item.
            if (ContextMenu.Items.Count <= position)
            {
                ContextMenu.Items.Add(new Separator());
            }
            else
            {
                ContextMenu.Items.Insert(position, new Separator());
            }
        }

        protected void AddContextMenuItem(int position, string displayString, ICommand command)
        {
            MenuItem item = new MenuItem()
            {
                Header = displayString,
                Command = command
            };

            // Uses the same append-or-insert rule as AddContextMenuSeparator.
            if (ContextMenu.Items.Count <= position)
            {
                ContextMenu.Items.Add(item);
            }
            else
            {
                ContextMenu.Items.Insert(position, item);
            }
        }

        protected void ShowCurrentStatePopupMessage()
        {
            ShowPopupMessage(CurrentStatePopupMessage);
        }

        protected void ShowPopupMessage(string message)
        {
            popup.ShowMessage(message);
        }

        protected void ShowPopupView(UserControl view)
        {
            popup.ShowView(view);
        }

        protected void ChangeState(NotifyIconState state, string message)
        {
            CurrentState = state;
            // The field is set directly rather than through the property setter. A blank message
            // therefore shows nothing now, and later left clicks fall back to the service list.
            currentStatePopupMessage = message;

            if (!string.IsNullOrWhiteSpace(message))
                ShowPopupMessage(message);
        }

        protected virtual void OnClick()
        {
            ShowCurrentStatePopupMessage();
        }

        protected virtual void OnDoubleClick()
        {
        }

        protected virtual void OnRightClick()
        {
            // Builds the menu on the first right click and reuses it afterwards.
            BuildContextMenu();

            ContextMenu.IsOpen = true;
        }

        protected virtual void OnMouseMove()
        {
        }

        /// <summary>
        /// Should be overriden if you want to give users a chance to Not close it.
        /// </summary>
        protected virtual bool OnClosing()
        {
            return true;
        }

        protected virtual CustomPopupPlacement[] GetPopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            // The point starts at the work area's bottom-right corner and is raised by the popup's
            // height. For example, a 1920x1040 work area and a popup 120 high give the point
            // (1920, 920).
            Point point = SystemParameters.WorkArea.BottomRight;
            point.Y -= popupSize.Height;
            return new CustomPopupPlacement[] { new CustomPopupPlacement(point, PopupPrimaryAxis.Horizontal) };
        }

        #endregion

        #region Private Methods

        protected virtual void CheckCurrentState()
        {
            // The state is Running only if there is at least one service and every one reports
            // Running. An empty dictionary therefore counts as Stopped.
            bool isRunning = 0 < availableServices.Count;

            foreach (CustomWindowsService service in availableServices.Values)
            {
                // Status is compared as text against the enum value's name.
                if (service.Status != ServiceControllerStatus.Running.ToString())
                {
                    isRunning = false;
                    break;
                }
            }

            OnStateChangingInternaly(isRunning ? NotifyIconState.Running : NotifyIconState.Stopped);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Keeps the host window out of the taskbar and out of sight, so only the tray icon
            // shows.
            ShowInTaskbar = false;
            WindowState = WindowState.Minimized;
            Visibility = Visibility.Collapsed;
        }

        protected virtual void OnStateChangingInternaly(NotifyIconState newState)
        {
            switch (newState)
            {
                case NotifyIconState.Running:
                    ChangeState(newState, "All services are up and running");
                    break;
                case NotifyIconState.Stopped:
                    ChangeState(newState, "There are one or more services that are stopped.");
                    break;
                default:
                    // Any state other than Running or Stopped carries an empty message. No popup
                    // appears, and the stored message is cleared.
                    ChangeState(newState, string.Empty);
                    break;
            }
        }

        #endregion

        #region Event Handlers

        private void CloseMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // A derived class can veto closing by returning false from OnClosing. Otherwise,
            // resources are released before the window closes.
            if (OnClosing())
            {
                Dispose();
                Close();
            }
        }

        private void ContextMenu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ContextMenu.IsOpen = false;
        }

        private void NotifyIcon_DoubleClick(object sender, EventArgs e)
        {
            OnDoubleClick();
        }

        private void NotifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Every click first dismisses the popup and any open menu. Buttons other than left and
            // right do nothing further.
            popup.IsOpen = false;

            if (ContextMenu != null)
            {
                ContextMenu.IsOpen = false;
            }

            switch (e.Button)
            {
                case System.Windows.Forms.MouseButtons.Left:
                    OnClick();
                    break;
                case System.Windows.Forms.MouseButtons.Right:
                    OnRightClick();
                    break;
                default:
                    break;
            }
        }

        private void NotifyIcon_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            OnMouseMove();
        }

        #endregion

        #region Helpers

        private void SetIconBasedOnState(NotifyIconState state)
        {
            using (Stream stream = GetIconStream(state))
            {
                // Before Start there is no tray icon, so the opened stream is dropped unused.
                if (notifyIcon != null)
                {
                    // The icon it replaces holds a handle of its own, so it is released here.
                    var oldIcon = notifyIcon.Icon;
                    notifyIcon.Icon = new System.Drawing.Icon(stream);
                    oldIcon?.Dispose();
                }
            }
        }

        /// <summary>
        /// Virtual so a derived class can supply its own images. SetIconBasedOnState disposes the
        /// returned stream.
        /// </summary>
        protected virtual Stream GetIconStream(NotifyIconState state)
        {
            string iconUri;
            switch (state)
            {
                case NotifyIconState.Running:
                    iconUri = @"pack://application:,,,/BriroFen.Common;component/Wpf.CustomControls/Resources/Icons/MovieReel.ico";
                    break;
                case NotifyIconState.Stopped:
                // Stopped and LicenseIssue share the disabled image. Unknown and any value not
                // listed fall through to the default image.
                case NotifyIconState.LicenseIssue:
                    iconUri = @"pack://application:,,,/BriroFen.Common;component/Wpf.CustomControls/Resources/Icons/MovieReelDisabled.ico";
                    break;
                case NotifyIconState.Error:
                    iconUri = @"pack://application:,,,/BriroFen.Common;component/Wpf.CustomControls/Resources/Icons/MovieReelError.ico";
                    break;
                case NotifyIconState.Warning:
                    iconUri = @"pack://application:,,,/BriroFen.Common;component/Wpf.CustomControls/Resources/Icons/MovieReelWarning.ico";
                    break;
                case NotifyIconState.Connecting:
                    iconUri = @"pack://application:,,,/BriroFen.Common;component/Wpf.CustomControls/Resources/Icons/MovieReelDisabledWarning.ico";
                    break;
                default:
                    iconUri = @"pack://application:,,,/BriroFen.Common;component/Wpf.CustomControls/Resources/Icons/MovieReelDisabledError.ico";
                    break;
            }

            return Application.GetResourceStream(new Uri(iconUri)).Stream;
        }

        #endregion

        #region Delegates

        private void CustomWindowsService_ServiceStateChanged(object sender, ServiceControllerStatus e)
        {
            // A stop of any service sets Stopped at once. A start triggers a full recheck, because
            // other services may still be down. Any other status, such as a pending one, leaves
            // the state unchanged.
            switch (e)
            {
                case ServiceControllerStatus.Stopped:
                    OnStateChangingInternaly(NotifyIconState.Stopped);
                    break;
                case ServiceControllerStatus.Running:
                    CheckCurrentState();
                    break;
                default:
                    break;
            }
        }

        #endregion
    }
}
