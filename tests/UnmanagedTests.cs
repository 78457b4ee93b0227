namespace GoldenEye.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;

    using GoldenEye.Common;
    using GoldenEye.Model;
    using GoldenEye.Model.Interface;
    using GoldenEye.Unmanaged;

    using StandIn;

    using Xunit;

    public class UnmanagedTests
    {
        private static readonly StandInAutomation Automation = new StandInAutomation();

        /// <summary>
        /// Runs once per process, so the IPC channel service is registered only once and both tests
        /// share it.
        /// </summary>
        static UnmanagedTests()
        {
            Environment.SetEnvironmentVariable("GOLDENEYE_DESKTOP", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Desktop.xml"));
            UnmanagedWalker.RegisterIpcChannelService(Automation);
        }

        [Fact]
        public void UnmanagedCaptureWalksTheWindowUnderThePointThroughTheServedWalker()
        {
            var model = new TreeDataModel { MaxDepthForSearchingUITree = 2 };
            IUINodeDataModel root = null;
            model.TreeDataModelNewRootNodeAddEvent += node => root = node;

            // The same point is used to find the top-level window and for the capture itself.
            model.UnmanagedCaptureFromUI(UnmanagedWalker.GetTopLevelWindow(Automation, new System.Drawing.Point(150, 200)), new Point(150, 200));

            // Assert.Equal compares the sequences element by element, so the order of nodes
            // matters as well as their names.
            Assert.Equal(new[] { "SaveFileWindow", "fileNameEdit", "VerticalScrollBar", "OkText", "ButtonPanelPane", "OkButton", "Ok1_1Button", "CancelButton" }, ModelTests.All(root).Select(n => n.TcxID));
            Assert.Equal(new[] { "Window", "Edit", "ScrollBar", "Text", "Pane", "Button", "Button", "Button" }, ModelTests.All(root).Select(n => n.ControlType));
            Assert.All(ModelTests.All(root), n => Assert.Equal("MicrosoftUIAutomationAPI", ((UINodeDataModel)n).CurrentTopCatResource.ProviderType));
            Assert.True(root.Children[0].Children[0].HighlightIfDepthHits);
            Assert.True(model.ShowDepthNotification);
            var walker = (IUnmanagedWalker)Activator.GetObject(typeof(IUnmanagedWalker), "ipc://" + Common.UnmanagedWalkerIpcChannelPort + "/" + Constants.UnmanagedWalkerIpcChannelService);
            // The walker reports 7 nodes, one fewer than the eight nodes in the model.
            Assert.Equal(7, walker.GetNodeCount());

            // A walker that cannot be reached leaves the window's node alone, after its message.
            var unreachable = new TreeDataModel();
            // Points the private walker proxy at an unregistered "/Missing" service, so the
            // capture cannot reach any walker.
            typeof(TreeDataModel).GetProperty("UnmanagedWalkerRemoteObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(unreachable, Activator.GetObject(typeof(IUnmanagedWalker), "ipc://" + Common.UnmanagedWalkerIpcChannelPort + "/Missing"));
            unreachable.UnmanagedCaptureFromUI(UnmanagedWalker.GetTopLevelWindow(Automation, new System.Drawing.Point(150, 200)), new Point(150, 200));
            Assert.Equal(1, unreachable.TotalNodeCount);
        }

        [Fact]
        public void CheckUICaptureModeTellsManagedUnmanagedAndNothing()
        {
            var model = new TreeDataModel();
            // The points fall on an unmanaged window, a managed window and no window.
            Assert.Equal(CaptureMode.Unmanaged, model.CheckUICaptureMode(new Point(150, 200)));
            Assert.Equal(CaptureMode.Managed, model.CheckUICaptureMode(new Point(650, 550)));
            Assert.Equal(CaptureMode.None, model.CheckUICaptureMode(new Point(5, 5)));
        }
    }
}
