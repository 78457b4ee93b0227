namespace GoldenEye.Unmanaged
{
    using System.Drawing;

    /// <summary>
    /// The UI tree walker over the UI Automation COM API, reached through an IPC channel.
    /// </summary>
    public interface IUnmanagedWalker
    {
        CaptureMode GetSupportedUICaptureMode(Point mouseCordinates);

        /// <summary>
        /// The nodes walked so far by the running GetUiTreeFromCoordinates.
        /// </summary>
        int GetNodeCount();

        /// <summary>
        /// Walks the top-level window under the point down to maxDepth.
        /// </summary>
        AutomationTreeNode GetUiTreeFromCoordinates(Point mouseCordinates, int maxDepth, out bool showDepthNotification);
    }
}
