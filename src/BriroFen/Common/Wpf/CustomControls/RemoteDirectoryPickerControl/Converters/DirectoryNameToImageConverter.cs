/*
 * Picks the image shown beside an entry in the remote directory picker. A name containing a colon,
 * such as a drive root like "C:\" sent by the picker service, gets the drive image. Every other
 * name, such as a plain folder name, gets the folder image.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace BriroFen.Common.Wpf.CustomControls.RemoteDirectoryPickerControl.Converters
{
    internal class DirectoryNameToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null name yields no image rather than a default one.
            if (value == null)
            {
                return null;
            }

            Uri uri;

            //Which uri do we want to use for the image
            if (value.ToString().Contains(":"))
            {
                uri = new Uri(@"pack://application:,,,/BriroFen.Common;component/Wpf.CustomControls/RemoteDirectoryPicker/Resources/diskdrive.png");
            }
            else
            {
                uri = new Uri(@"pack://application:,,,/BriroFen.Common;component/Wpf.CustomControls/RemoteDirectoryPicker/Resources/folder.png");
            }

            return new BitmapImage(uri);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way conversion is supported; binding back throws.
            throw new NotImplementedException();
        }
    }
}
