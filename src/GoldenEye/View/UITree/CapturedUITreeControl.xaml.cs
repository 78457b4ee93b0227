/*
 * Toggles UI tree nodes between edit and static display by setting visibility flags on the
 * selected item's view model. Return flips the selected node between the two modes, while a left
 * mouse press puts it back into static mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GoldenEye.ViewModel.Interface;

namespace GoldenEye.View.UITree
{
    public partial class CapturedUITreeControl : UserControl
    {
        public CapturedUITreeControl()
        {
            this.InitializeComponent();
        }

        private void TreeView1_OnKeyDown(object sender, KeyEventArgs e)
        {
            var selectedItem = treeView1.SelectedItem as IUITreeNodeControlViewModel;
            if (e.Key == Key.Return && selectedItem != null)
            {
                // The edit and static visibilities are always set as opposites, so checking one of
                // them decides both.
                if (selectedItem.EditModeVisibility == Visibility.Collapsed)
                {
                    selectedItem.EditModeVisibility = Visibility.Visible;
                    selectedItem.StaticModeVisibility = Visibility.Collapsed;
                }
                else
                {
                    selectedItem.EditModeVisibility = Visibility.Collapsed;
                    selectedItem.StaticModeVisibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Ends editing on a left click whenever an item is selected, and does nothing when there
        /// is no selection.
        /// </summary>
        private void treeView1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var selectedItem = treeView1.SelectedItem as IUITreeNodeControlViewModel;
            if (selectedItem != null)
            {
                selectedItem.EditModeVisibility = Visibility.Collapsed;
                selectedItem.StaticModeVisibility = Visibility.Visible;
            }
        }
    }
}
