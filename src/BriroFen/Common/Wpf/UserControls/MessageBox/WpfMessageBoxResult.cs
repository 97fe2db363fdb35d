/*
 * Results run 0 to 2, then Yes is 6 and No is 7.
 */
namespace BriroFen.Common.Wpf.UserControls.MessageBox
{
    public enum WpfMessageBoxResult
    {
        None, 
        Ok, 
        Cancel, 
        Yes = 6, 
        No
    }
}
