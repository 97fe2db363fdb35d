/*
 * Code-behind for a WPF user control; its constructor only loads the layout and bindings from the
 * matching XAML.
 */
using System.Windows.Controls;

namespace BriroFen.Common.WpfControls.Views
{
    /// <summary>
    /// Interaction logic for CheckboxTreeViewUserControl.xaml
    /// </summary>
    public partial class CheckboxTreeViewUserControl : UserControl
    {
        public CheckboxTreeViewUserControl()
        {
            InitializeComponent();
        }
    }
}
