namespace GoldenEye.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Windows.Threading;

    using GoldenEye.Model.Interface;
    using GoldenEye.ViewModel.Interface;

    /// <summary>
    /// Collects the model's capture status messages on the thread that made it, whichever thread raises them.
    /// </summary>
    public class CaptureProgressWindowViewModel : ICaptureProgressWindowViewModel
    {
        /// <summary>
        /// The dispatcher is taken at construction, so this object must be made on the UI thread
        /// that shows the list.
        /// </summary>
        private readonly Dispatcher fDispatcher = Dispatcher.CurrentDispatcher;

        public CaptureProgressWindowViewModel(ITreeDataModel treeDataModel)
        {
            this.ListOfStatusMessages = new ObservableCollection<string>();
            treeDataModel.CaptureStatusMessageEvent += this.TreeDataModel_CaptureStatusMessageEvent;
        }

        public ObservableCollection<string> ListOfStatusMessages { get; private set; }

        private void TreeDataModel_CaptureStatusMessageEvent(string step, string status, string time)
        {
            // BeginInvoke queues the add without blocking the capture thread, and messages keep
            // the order they were raised in.
            this.fDispatcher.BeginInvoke(new Action(() => this.ListOfStatusMessages.Add(string.Format("{0}: {1} {2}", step, status, time))));
        }
    }
}
