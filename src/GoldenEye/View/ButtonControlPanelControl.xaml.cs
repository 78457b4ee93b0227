/*
 * Code-behind for a control panel: the exit button shuts down the whole application, and the depth
 * text box is filtered so that it takes digits only and is never left empty.
 */
namespace GoldenEye.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class ButtonControlPanelControl : UserControl
    {
        #region Constructors

        public ButtonControlPanelControl()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Methods

        private void BtnExitClick(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void TxtDepth_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Allow only number
            if (!char.IsDigit(e.Text[0]))
            {
                // Marking the input handled stops the character from reaching the box; only the
                // first character of the composed text is checked.
                e.Handled = true;
            }
        }

        private void TxtDepth_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Spaces are removed here because the digit filter above does not catch every way text
            // can enter the box.
            this.txtDepth.Text = this.txtDepth.Text.Replace(" ", string.Empty);
            if (string.IsNullOrEmpty(this.txtDepth.Text))
            {
                // An empty box is reset to "0" so that depth always holds a number; setting Text
                // raises this handler again, which then finds nothing to change.
                this.txtDepth.Text = "0";
            }
        }

        #endregion
    }
}
