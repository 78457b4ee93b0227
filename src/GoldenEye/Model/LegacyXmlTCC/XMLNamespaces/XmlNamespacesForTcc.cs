/*
 * Supplies the two XML namespaces of the configuration format, prefixed gui and tcx. They come as
 * XNamespace values for naming elements and attributes, as xmlns attributes declaring the prefixes
 * on a root element, and bound to those prefixes in a manager for XPath queries. Each call builds
 * a new object.
 */
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace GoldenEye.Model.LegacyXmlTCC.XMLNamespaces
{
    public class XmlNamespacesForTcc
    {
        public static XAttribute GuiAttribute
        {
            get
            {
                return new XAttribute(XNamespace.Xmlns + "gui", @"http://tools.example/topcat/schemas/tools/gui-automation");
            }
        }

        public static XNamespace GuiNamespace
        {
            get
            {
                return @"http://tools.example/topcat/schemas/tools/gui-automation";
            }
        }

        public static XAttribute TcxAttribute
        {
            get
            {
                return new XAttribute(XNamespace.Xmlns + "tcx", @"http://tools.example/topcat/schemas/framework");
            }
        }

        public static XNamespace TcxNamespace
        {
            get
            {
                return @"http://tools.example/topcat/schemas/framework";
            }
        }

        /// <summary>
        /// Uses the container's name table; XPath strings must use the gui and tcx prefixes bound
        /// here.
        /// </summary>
        public static XmlNamespaceManager NamespaceManager(XContainer topCatConfiguration)
        {
            XmlNamespaceManager manager = new XmlNamespaceManager(topCatConfiguration.CreateNavigator().NameTable);
            manager.AddNamespace("tcx", @"http://tools.example/topcat/schemas/framework");
            manager.AddNamespace("gui", GuiNamespace.ToString());
            return manager;
        }
    }
}
