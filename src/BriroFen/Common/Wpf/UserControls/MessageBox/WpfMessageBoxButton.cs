/*
 * Button sets with values 0, 1, 3 and 4; value 2 is skipped.
 */
namespace BriroFen.Common.Wpf.UserControls.MessageBox
{
    public enum WpfMessageBoxButton
    {
        Ok,
        OkCancel,
        YesNoCancel = 3,
        YesNo
    }
}
