// Stand-in for the Windows UI Automation COM object (CUIAutomation): the declared members of the interop
// interfaces, over the stand-in desktop of Desktop.cs. Elements cross the IPC channel by reference.
namespace StandIn
{
    using System;
    using System.Linq;
    using System.Xml.Linq;

    using interop.UIAutomationCore;

    public class StandInAutomation : IUIAutomation, IUIAutomationTreeWalker
    {
        public IUIAutomationTreeWalker RawViewWalker
        {
            get { return this; }
        }

        public int CompareElements(IUIAutomationElement el1, IUIAutomationElement el2)
        {
            return ((Element)el1).Node == ((Element)el2).Node ? 1 : 0;
        }

        public IUIAutomationElement GetRootElement()
        {
            return new Element(Desktop.Root);
        }

        public IUIAutomationElement ElementFromPoint(tagPOINT pt)
        {
            return new Element(Desktop.FromPoint(pt.x, pt.y));
        }

        public IUIAutomationElement GetParentElement(IUIAutomationElement element)
        {
            return Element.Wrap(((Element)element).Node.Parent);
        }

        public IUIAutomationElement GetFirstChildElement(IUIAutomationElement element)
        {
            return Element.Wrap(((Element)element).Node.Elements().FirstOrDefault());
        }

        public IUIAutomationElement GetLastChildElement(IUIAutomationElement element)
        {
            return Element.Wrap(((Element)element).Node.Elements().LastOrDefault());
        }

        public IUIAutomationElement GetNextSiblingElement(IUIAutomationElement element)
        {
            return Element.Wrap(((Element)element).Node.ElementsAfterSelf().FirstOrDefault());
        }

        private class Element : MarshalByRefObject, IUIAutomationElement
        {
            public Element(XElement node)
            {
                this.Node = node;
            }

            public XElement Node { get; private set; }

            public int CurrentControlType
            {
                // A node name missing from Desktop.ControlTypes gives 49999, which is not a
                // Windows control type id.
                get { return 50000 + Array.IndexOf(Desktop.ControlTypes, this.Node.Name.LocalName); }
            }

            public string CurrentName
            {
                get { return Desktop.Text(this.Node, "Name"); }
            }

            public string CurrentAutomationId
            {
                get { return Desktop.Text(this.Node, "AutomationId"); }
            }

            public string CurrentClassName
            {
                get { return Desktop.Text(this.Node, "ClassName"); }
            }

            public static Element Wrap(XElement node)
            {
                return node == null ? null : new Element(node);
            }

            public int[] GetRuntimeId()
            {
                return Desktop.RuntimeId(this.Node);
            }
        }
    }
}
