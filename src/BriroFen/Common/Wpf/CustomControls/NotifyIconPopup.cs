/*
 * Shows short-lived content near the tray in a popup that closes itself. A ContentControl is the
 * popup's only child, and the Template and Background dependency properties are forwarded to it,
 * because Popup has neither of its own. ShowMessage and ShowView swap the content and reopen the
 * popup. Opening starts a three-second DispatcherTimer. The popup closes on a tick, on a mouse
 * press on the popup, or on a click outside it, and Closed stops the timer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace BriroFen.Common.Wpf.CustomControls
{
    public class NotifyIconPopup : Popup
    {
        /// <summary>
        /// The popup's only child. It holds either a message string or a view, and it receives the
        /// forwarded template and background.
        /// </summary>
        private ContentControl contentPresenter = new ContentControl();
        private DispatcherTimer timer = new DispatcherTimer();

        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(ControlTemplate), 
            typeof(NotifyIconPopup), new FrameworkPropertyMetadata(OnTemplateChanged));
        public ControlTemplate Template
        {
            get { return (ControlTemplate)GetValue(TemplateProperty); }
            set { SetValue(TemplateProperty, value); }
        }
        /// <summary>
        /// Property-changed callbacks are static, so this casts the owner and passes the new
        /// template to the instance method. A value that is not a ControlTemplate becomes null.
        /// </summary>
        private static void OnTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is NotifyIconPopup control)
            {
                control.OnTemplateChanged(e.NewValue as ControlTemplate);
            }
        }
        private void OnTemplateChanged(ControlTemplate newValue)
        {
            contentPresenter.Template = newValue;
        }
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), 
            typeof(NotifyIconPopup), new FrameworkPropertyMetadata(OnBackgroundChanged));
        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }
        /// <summary>
        /// Same forwarding pattern as the template callback. A value that is not a Brush clears the
        /// inner control's background.
        /// </summary>
        private static void OnBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is NotifyIconPopup control)
            {
                control.OnBackgroundChanged(e.NewValue as Brush);
            }
        }
        private void OnBackgroundChanged(Brush newValue)
        {
            contentPresenter.Background = newValue;
        }

        /// <summary>
        /// Lets a theme style keyed by this type apply to the popup.
        /// </summary>
        static NotifyIconPopup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NotifyIconPopup), new FrameworkPropertyMetadata(typeof(NotifyIconPopup)));
        }

        public NotifyIconPopup()
        {
            // With StaysOpen false, a click outside the popup closes it. AllowsTransparency is
            // required for the fade animation that the tray icon sets, and for non-opaque
            // backgrounds.
            StaysOpen = false;
            AllowsTransparency = true;
            Child = contentPresenter;

            timer.Interval = System.TimeSpan.FromSeconds(3);
            timer.Tick += Timer_Tick;
            MouseDown += NotifyIconPopup_MouseDown;
            Opened += NotifyIconPopup_Opened;
            Closed += NotifyIconPopup_Closed;
        }

        public void ShowMessage(string message)
        {
            // Closing first forces a fresh open even when the popup is already showing. The new
            // content therefore gets its own Opened event and timer run instead of the time left
            // over from the previous one.
            IsOpen = false;
            contentPresenter.Content = message;
            IsOpen = true;
        }

        public void ShowView(UserControl view)
        {
            IsOpen = false;
            contentPresenter.Content = view;
            IsOpen = true;
        }

        private void NotifyIconPopup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsOpen = false;
        }

        private void Timer_Tick(object sender, System.EventArgs e)
        {
            // Stopped before closing so that each opening produces a single tick.
            timer.Stop();
            IsOpen = false;
        }

        private void NotifyIconPopup_Opened(object sender, System.EventArgs e)
        {
            timer.Start();
        }

        private void NotifyIconPopup_Closed(object sender, System.EventArgs e)
        {
            timer.Stop();
        }
    }
}
