// Stand-in for Windows' managed UI Automation client (UIAutomationClient), which Mono lacks: the members
// GoldenEye calls, over the stand-in desktop of Desktop.cs. Copied beside what runs under Mono, never
// compiled against.
namespace System.Windows.Automation
{
    using System.Linq;
    using System.Xml.Linq;

    using StandIn;

    public sealed class AutomationElement
    {
        private readonly XElement element;

        private AutomationElement(XElement element)
        {
            this.element = element;
        }

        public static AutomationElement RootElement
        {
            get { return new AutomationElement(Desktop.Root); }
        }

        public static bool operator ==(AutomationElement left, AutomationElement right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(AutomationElement left, AutomationElement right)
        {
            return !Equals(left, right);
        }

        public AutomationElementInformation Current
        {
            get { return new AutomationElementInformation(this.element); }
        }

        public static AutomationElement FromPoint(Point pt)
        {
            return new AutomationElement(Desktop.FromPoint(pt.X, pt.Y));
        }

        public int[] GetRuntimeId()
        {
            return Desktop.RuntimeId(this.element);
        }

        public override bool Equals(object obj)
        {
            var other = obj as AutomationElement;
            return other != null && other.element == this.element;
        }

        public override int GetHashCode()
        {
            return this.element.GetHashCode();
        }

        internal static AutomationElement Wrap(XElement element)
        {
            return element == null ? null : new AutomationElement(element);
        }

        internal XElement Element
        {
            get { return this.element; }
        }

        public struct AutomationElementInformation
        {
            private readonly XElement element;

            internal AutomationElementInformation(XElement element)
            {
                this.element = element;
            }

            public string Name
            {
                get { return Desktop.Text(this.element, "Name"); }
            }

            public string AutomationId
            {
                get { return Desktop.Text(this.element, "AutomationId"); }
            }

            public string ClassName
            {
                get { return Desktop.Text(this.element, "ClassName"); }
            }

            public Rect BoundingRectangle
            {
                get { return Desktop.Bounds(this.element); }
            }

            public ControlType ControlType
            {
                get { return new ControlType(this.element.Name.LocalName); }
            }
        }
    }

    public sealed class TreeWalker
    {
        public static readonly TreeWalker RawViewWalker = new TreeWalker();

        public AutomationElement GetParent(AutomationElement element)
        {
            return AutomationElement.Wrap(element.Element.Parent);
        }

        public AutomationElement GetFirstChild(AutomationElement element)
        {
            return AutomationElement.Wrap(element.Element.Elements().FirstOrDefault());
        }

        public AutomationElement GetNextSibling(AutomationElement element)
        {
            return AutomationElement.Wrap(element.Element.ElementsAfterSelf().FirstOrDefault());
        }
    }
}
