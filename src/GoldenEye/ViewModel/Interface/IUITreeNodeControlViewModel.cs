namespace GoldenEye.ViewModel.Interface
{
    using System.Windows;

    public interface IUITreeNodeControlViewModel
    {
        /// <summary>
        /// Visibility of the TcxID input box of the node.
        /// </summary>
        Visibility EditModeVisibility { get; set; }

        /// <summary>
        /// Visibility of the TcxID text of the node.
        /// </summary>
        Visibility StaticModeVisibility { get; set; }
    }
}
