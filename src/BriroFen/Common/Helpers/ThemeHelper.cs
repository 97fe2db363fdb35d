/*
 * Keeps the Smart Client's current theme in one lazily created instance. Creation registers for
 * the theme-changed indication and reads ClientControl's theme. Each indication rereads the theme
 * and raises ThemeChanged after Theme is updated, so handlers see the new value, and Close removes
 * the registration.
 */
using System;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace BriroFen.Common.Helpers
{
    public class ThemeHelper
    {
        private static ThemeHelper instance;

        public static ThemeHelper Instance
        {
            get
            {
                if (instance == null)
                    instance = new ThemeHelper();

                return instance;
            }
        }

        /// <summary>
        /// Copies alpha, red, green and blue unchanged from a System.Drawing color into a WPF
        /// color.
        /// </summary>
        public static System.Windows.Media.Color ConvertColor(System.Drawing.Color inputColor)
        {
            return System.Windows.Media.Color.FromArgb(inputColor.A, inputColor.R, inputColor.G, inputColor.B);
        }

        public event EventHandler ThemeChanged;

        private object themeChangedRegistration;

        private ThemeHelper()
        {
            themeChangedRegistration = EnvironmentManager.Instance.RegisterReceiver(ThemeChangedIndicationHandler, new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));

            // ThemeChanged is raised here too, but no handler can be attached yet, so this call
            // only initializes Theme.
            InitTheme();
        }

        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID source)
        {
            //Action to do when theme is changed
            InitTheme();

            return null;
        }

        private void InitTheme()
        {
            Theme = ClientControl.Instance.Theme;

            this.ThemeChanged?.Invoke(this, EventArgs.Empty);
        }

        public Theme Theme { get; private set; }

        public void Close()
        {
            EnvironmentManager.Instance.UnRegisterReceiver(themeChangedRegistration);
        }
    }
}
