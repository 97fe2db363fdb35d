/*
 * Icon choices: None 0, Error 1, Question 4, Warning 6, Information 8.
 */
namespace BriroFen.Common.Wpf.UserControls.MessageBox
{
    public enum WpfMessageBoxImage
    {
        None,
        Error = 1,
        Question = 4,
        Warning = 6,
        Information = 8
    }
}
