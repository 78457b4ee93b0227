namespace GoldenEye.Unmanaged
{
    using System;
    using System.Collections.Generic;

    using interop.UIAutomationCore;

    /// <summary>
    /// One walked element and its children; serialized across the IPC channel, the element itself
    /// goes by reference.
    /// </summary>
    [Serializable]
    public class AutomationTreeNode
    {
        public AutomationTreeNode(IUIAutomationElement uiAutomationElement)
        {
            this.UiAutomationElement = uiAutomationElement;
            this.Children = new List<AutomationTreeNode>();
        }

        public IUIAutomationElement UiAutomationElement { get; private set; }

        public List<AutomationTreeNode> Children { get; private set; }

        /// <summary>
        /// True when the depth limit cut this node's children off.
        /// </summary>
        public bool HighlightIfDepthHits { get; set; }
    }
}
