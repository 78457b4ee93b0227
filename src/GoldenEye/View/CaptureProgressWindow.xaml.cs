/*
 * Shows capture progress by binding the window to a capture view model and its status message
 * list. Closing is blocked: the Closing handler cancels while a flag stays set, and only this
 * class's own Close method clears it, so user attempts such as the title bar button leave the
 * window open.
 */
using System.ComponentModel;
using System.Windows;
using GoldenEye.ViewModel.Interface;
using MahApps.Metro.Controls;

namespace GoldenEye.View
{
    /// <summary>
    /// Interaction logic for CaptureProgressWindow.xaml
    /// </summary>
    public partial class CaptureProgressWindow : MetroWindow
    {
        private ICaptureProgressWindowViewModel fCaptureProgressWindowViewModel = null;

        /// <summary>
        /// Flag for preventing manual closing of the window
        /// </summary>
        private bool fManualClose = true;

        public CaptureProgressWindow(ICaptureProgressWindowViewModel captureProgressWindowViewModel)
        {
            InitializeComponent();
            fCaptureProgressWindowViewModel = captureProgressWindowViewModel;
            DataContext = fCaptureProgressWindowViewModel;
            listProgressStatus.ItemsSource = fCaptureProgressWindowViewModel.ListOfStatusMessages;
        }

        /// <summary>
        /// Close the window.
        /// </summary>
        public new void Close()
        {
            // This must come before base.Close, since the Closing handler reads the flag during
            // that call.
            fManualClose = false;
            base.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (fManualClose)
                e.Cancel = true;
        }
    }
}
