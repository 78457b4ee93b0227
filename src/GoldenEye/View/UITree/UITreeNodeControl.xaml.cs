using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GoldenEye.ViewModel.Interface;

namespace GoldenEye.View.UITree
{

    /// <summary>
    /// This control represents the UiElement view Part of a Tree View Node.
    /// </summary>
    public partial class UITreeNodeControl : UserControl
    {
        public UITreeNodeControl()
        {
            this.InitializeComponent();
        }
        private void StackTreeNodeKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape discards the edit by resetting the input to the shown identifier, before
                // the focus moves and the lost-focus handler commits the input.
                TcxIDInput.Text = TcxIdStatic.Text;
                checkBox.Focus(); // Prevent warning by IsVisibleChanged event hander below that no element can receive input focus
                TcxIdStatic.Visibility = Visibility.Visible;
                TcxIDInput.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Losing focus commits the edit: the static text takes the input's text.
        /// </summary>
        private void StackTreeNodeLostFocus(object sender, RoutedEventArgs e)
        {
            TcxIdStatic.Visibility = Visibility.Visible;
            TcxIDInput.Visibility = Visibility.Collapsed;
            TcxIdStatic.Text = TcxIDInput.Text;
        }

        /// <summary>
        /// Wired to MouseDoubleClick. Marking it handled keeps the double click from reaching the
        /// tree.
        /// </summary>
        private void StackTreeNodeMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditNode();
            e.Handled = true;
        }

        private void EditNode()
        {
            TcxIdStatic.Visibility = Visibility.Collapsed;
            TcxIDInput.Visibility = Visibility.Visible;
            TcxIDInput.Focus();
            // Selecting everything lets typing replace the whole identifier.
            TcxIDInput.SelectAll();
        }
        private void TcxIDInput_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Focus is deferred to Input priority because a box that has just become visible may
            // not be focusable until layout runs. This also fires when the box is hidden.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
            new System.Action(() => {
                TcxIDInput.Focus();
                Keyboard.Focus(TcxIDInput);
            }));
        }

    }

}
