namespace GoldenEye.Unmanaged
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Ipc;
    using System.Runtime.Serialization.Formatters;

    using GoldenEye.Common;

    using interop.UIAutomationCore;

    /// <summary>
    /// Walks the raw view of the UI Automation COM API; served over IPC to TreeDataModel.
    /// </summary>
    public class UnmanagedWalker : MarshalByRefObject, IUnmanagedWalker
    {
        private readonly IUIAutomation fAutomation;
        private int fNodeCount;

        public UnmanagedWalker(IUIAutomation automation)
        {
            this.fAutomation = automation;
        }

        /// <summary>
        /// Registers the IPC channel and serves a walker over the given UI Automation object at
        /// ipc://{Common.UnmanagedWalkerIpcChannelPort}/{Constants.UnmanagedWalkerIpcChannelService}.
        /// </summary>
        public static void RegisterIpcChannelService(IUIAutomation automation)
        {
            var properties = new Hashtable { { "portName", Common.UnmanagedWalkerIpcChannelPort } };
            var serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
            ChannelServices.RegisterChannel(new IpcChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider), false);
            RemotingServices.Marshal(new UnmanagedWalker(automation), Constants.UnmanagedWalkerIpcChannelService);
        }

        /// <summary>
        /// The top-level window that holds the element at the point; the desktop where nothing is there.
        /// </summary>
        public static IUIAutomationElement GetTopLevelWindow(IUIAutomation automation, Point point)
        {
            IUIAutomationElement root = automation.GetRootElement();
            IUIAutomationElement element = automation.ElementFromPoint(new tagPOINT { x = point.X, y = point.Y });
            IUIAutomationElement parent;
            while ((parent = automation.RawViewWalker.GetParentElement(element)) != null && automation.CompareElements(parent, root) == 0)
            {
                element = parent;
            }

            return element;
        }

        /// <summary>
        /// Stays served for as long as the program runs.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Windows of .NET programs (WPF's HwndWrapper, Windows Forms) are captured managed, others
        /// unmanaged; none where only the desktop is at the point.
        /// </summary>
        public CaptureMode GetSupportedUICaptureMode(Point mouseCordinates)
        {
            IUIAutomationElement window = GetTopLevelWindow(this.fAutomation, mouseCordinates);
            if (this.fAutomation.CompareElements(window, this.fAutomation.GetRootElement()) != 0)
            {
                return CaptureMode.None;
            }

            string className = window.CurrentClassName ?? string.Empty;
            return className.StartsWith("HwndWrapper") || className.StartsWith("WindowsForms") ? CaptureMode.Managed : CaptureMode.Unmanaged;
        }

        public int GetNodeCount()
        {
            return this.fNodeCount;
        }

        public AutomationTreeNode GetUiTreeFromCoordinates(Point mouseCordinates, int maxDepth, out bool showDepthNotification)
        {
            this.fNodeCount = 0;
            showDepthNotification = false;
            var root = new AutomationTreeNode(GetTopLevelWindow(this.fAutomation, mouseCordinates));
            this.WalkChildren(root, maxDepth, ref showDepthNotification);
            return root;
        }

        private void WalkChildren(AutomationTreeNode node, int depthLevel, ref bool showDepthNotification)
        {
            IUIAutomationTreeWalker walker = this.fAutomation.RawViewWalker;
            IUIAutomationElement child = walker.GetFirstChildElement(node.UiAutomationElement);
            if (depthLevel-- > 0)
            {
                while (child != null)
                {
                    var childNode = new AutomationTreeNode(child);
                    node.Children.Add(childNode);
                    this.fNodeCount++;
                    this.WalkChildren(childNode, depthLevel, ref showDepthNotification);
                    child = walker.GetNextSiblingElement(child);
                }
            }
            else if (child != null)
            {
                showDepthNotification = true;
                node.HighlightIfDepthHits = true;
            }
        }
    }
}
