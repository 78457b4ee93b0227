/*
 * Code-behind for a status bar whose copy button puts the whole text of the size box on the
 * clipboard.
 */
namespace GoldenEye.View
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class StatusBarControl : UserControl
    {
        public StatusBarControl()
        {
            this.InitializeComponent();
        }

        private void BtnCopy_Click(object sender, RoutedEventArgs e)
        {
            // Copy acts only on the selection, so all the text is selected first.
            this.txtSize.SelectAll();
            this.txtSize.Copy();
        }
    }
}
