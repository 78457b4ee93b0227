/*
 * Tooltip content for UI tree nodes. Its code only calls InitializeComponent and leaves the layout
 * and bindings to XAML.
 */
using System.Windows.Controls;
using GoldenEye.ViewModel.Interface;

namespace GoldenEye.View.UITree
{
    /// <summary>
    /// Interaction logic for UITreeNodeToolTip.xaml
    /// </summary>
    public partial class UITreeNodeToolTip : UserControl
    {
        public UITreeNodeToolTip()
        {
            InitializeComponent();
        }
       
    }
}
