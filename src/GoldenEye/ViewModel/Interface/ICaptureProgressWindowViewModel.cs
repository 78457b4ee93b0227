namespace GoldenEye.ViewModel.Interface
{
    using System.Collections.ObjectModel;

    public interface ICaptureProgressWindowViewModel
    {
        /// <summary>
        /// The capture's status messages, one line each, as CaptureProgressWindow lists them.
        /// </summary>
        ObservableCollection<string> ListOfStatusMessages { get; }
    }
}
