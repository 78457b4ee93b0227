// Stand-in for the Windows desktop that UI Automation reads: its windows and controls come from the XML
// file named by the environment variable GOLDENEYE_DESKTOP. An element's local name is its control type
// (Window, Button, ...); its attributes Name, AutomationId, ClassName and Rect ("left,top,width,height")
// are its properties. Compiled into each UI Automation stand-in.
namespace StandIn
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Xml.Linq;

    internal static class Desktop
    {
        /// <summary>
        /// UIA control type names in the order of their ids, from 50000 (Button).
        /// </summary>
        public static readonly string[] ControlTypes =
        {
            "Button", "Calendar", "CheckBox", "ComboBox", "Edit", "Hyperlink", "Image", "ListItem", "List", "Menu",
            "MenuBar", "MenuItem", "ProgressBar", "RadioButton", "ScrollBar", "Slider", "Spinner", "StatusBar", "Tab", "TabItem",
            "Text", "ToolBar", "ToolTip", "Tree", "TreeItem", "Custom", "Group", "Thumb", "DataGrid", "DataItem",
            "Document", "SplitButton", "Window", "Pane", "Header", "HeaderItem", "Table", "TitleBar", "Separator", "SemanticZoom",
            "AppBar"
        };

        private static XElement root;

        public static XElement Root
        {
            get { return root ?? (root = XElement.Load(Environment.GetEnvironmentVariable("GOLDENEYE_DESKTOP"))); }
        }

        public static string Text(XElement element, string name)
        {
            return (string)element.Attribute(name) ?? string.Empty;
        }

        public static Rect Bounds(XElement element)
        {
            string rect = Text(element, "Rect");
            return rect.Length == 0 ? Rect.Empty : Rect.Parse(rect);
        }

        /// <summary>
        /// The deepest element whose rectangle holds the point, the later sibling on top; the desktop where none does.
        /// </summary>
        public static XElement FromPoint(double x, double y)
        {
            XElement hit = Root;
            XElement child;
            while ((child = hit.Elements().LastOrDefault(e => Bounds(e).Contains(x, y))) != null)
            {
                hit = child;
            }

            return hit;
        }

        /// <summary>
        /// 42 and the element's position in the tree, in document order.
        /// </summary>
        public static int[] RuntimeId(XElement element)
        {
            return new[] { 42, Root.DescendantsAndSelf().TakeWhile(e => e != element).Count() };
        }
    }
}
