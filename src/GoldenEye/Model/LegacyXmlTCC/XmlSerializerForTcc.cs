/*
 * Writes resources as the configuration XML that XmlDeserializerForTcc reads: a tcx:Context root
 * declaring both prefixes, holding tcx:Resources with one gui:<ControlType> element per resource.
 * Each element carries tcx:ID, gui:Index when not negative, gui:ProviderType, and
 * gui:ReferenceContainer set to "${Context}." plus the parent's TcxID or to "Desktop". It also
 * holds gui:SearchProperties with the checked, non-blank search values. Resources with a blank
 * ControlType are left out, and characters XML forbids are filtered from text before the string is
 * returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using GoldenEye.Model.LegacyXmlTCC.XMLNamespaces;

namespace GoldenEye.Model.LegacyXmlTCC
{
    public static class XmlSerializerForTcc
    {
        public static string WriteXml(IEnumerable<ITopCatResource> topCatResources)
        {
            var resourcesElement = new XElement(XmlNamespacesForTcc.TcxNamespace + "Resources");
            var controlType = string.Empty;
            foreach (var resource in topCatResources)
            {
                var providerTypeElement = new XElement(XmlNamespacesForTcc.GuiNamespace + "ProviderType", resource.ProviderType);
                XElement referenceContainerElement = null;

                var scopeAttribute = new XAttribute(XmlNamespacesForTcc.GuiNamespace + "Scope", "Children");
                controlType = resource.ControlType;
                var tcxIDAttribute = new XAttribute(XmlNamespacesForTcc.TcxNamespace + "ID", resource.TcxID);
                // Null for negative indexes; LINQ to XML ignores null content, so no gui:Index
                // attribute is written and loading restores -1.
                var indexAttribute = (resource.Index >= 0) ? new XAttribute(XmlNamespacesForTcc.GuiNamespace + "Index", resource.Index) : null;

                if (!string.IsNullOrWhiteSpace(controlType))
                {
                    if (resource.ReferenceContainer != null)
                    {
                        if (!string.IsNullOrWhiteSpace(resource.ReferenceContainer.TcxID))
                        {
                            // GetResources strips the "${Context}." prefix to get back the bare
                            // parent id, e.g. parent "MainWindow" is written as
                            // "${Context}.MainWindow".
                            referenceContainerElement = new XElement(XmlNamespacesForTcc.GuiNamespace + "ReferenceContainer", scopeAttribute, "${Context}." + resource.ReferenceContainer.TcxID);
                        }
                        else
                        {
                            var message = $"ReferenceContainer's ID for {resource.TcxID} is not available.";
                            // Shows a warning and still writes the resource, but without a
                            // ReferenceContainer element; it loads back with no parent id.
                            MessageBox.Show(message, "Reference Container", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    else
                    {
                        tcxIDAttribute = new XAttribute(XmlNamespacesForTcc.TcxNamespace + "ID", resource.TcxID);
                        // Without a linked container the parent is written as "Desktop", which
                        // loading keeps unchanged as the parent id.
                        referenceContainerElement = new XElement(XmlNamespacesForTcc.GuiNamespace + "ReferenceContainer", scopeAttribute, "Desktop");
                    }

                    // ControlType becomes the element's local name, so it must be a valid XML
                    // name; creating the XName throws otherwise.
                    var resourceElement = new XElement(
                        XmlNamespacesForTcc.GuiNamespace + controlType,
                        tcxIDAttribute,
                        indexAttribute,
                        providerTypeElement);

                    resourceElement.Add(referenceContainerElement);                                        
                    // Unchecked properties are written as empty, and SearchProperties then omits
                    // them, so on load they stay unset.
                    var searchProps = new Dictionary<string, string>()
                    {
                        { "ClassName", resource.ClassNameChecked ? resource.ClassName : string.Empty },
                        { "Name", resource.NameChecked ? resource.Name : string.Empty },
                        { "AutomationId", resource.AutomationIDChecked ? resource.AutomationId : string.Empty }
                    };

                    resourceElement.Add(SearchProperties(XmlNamespacesForTcc.GuiNamespace, searchProps));
                    resourcesElement.Add(resourceElement);
                }
            }

            // The xmlns attributes on the root let every gui and tcx name below be written with
            // its prefix.
            XElement contextElement = new XElement(XmlNamespacesForTcc.TcxNamespace + "Context", XmlNamespacesForTcc.TcxAttribute, XmlNamespacesForTcc.GuiAttribute);
            contextElement.Add(resourcesElement);

            // Value covers only text content, not attributes. The invalid characters are removed
            // from each text node, so the resource elements stay.
            if (!IsValidXmlString(contextElement.Value))
            {
                contextElement.DescendantNodes().OfType<XText>().ToList().ForEach(text => text.Value = RemoveInvalidXmlChars(text.Value));
            }

            return contextElement.ToString();
        }

        /// <summary>
        /// Keeps only the characters XmlConvert.IsXmlChar accepts, checked one char at a time.
        /// </summary>
        private static string RemoveInvalidXmlChars(string xmlText)
        {
            var validXmlChars = xmlText.Where((ch) => XmlConvert.IsXmlChar(ch)).ToArray();
            return new string(validXmlChars);
        }

        /// <summary>
        /// VerifyXmlChars throws on the first disallowed character, which is turned into false
        /// here.
        /// </summary>
        private static bool IsValidXmlString(string xmlText)
        {
            try
            {

                XmlConvert.VerifyXmlChars(xmlText);
                return true;

            }
            catch { return false; }
        }

        /// <summary>
        /// Adds a gui:SearchProperty with a gui:Name attribute only for non-blank values. For blank
        /// ones null is added, which LINQ to XML ignores, so the element can end up empty.
        /// </summary>
        private static XElement SearchProperties(XNamespace gui, Dictionary<string, string> dictionary)
        {
            XElement searchPropertiesElement = new XElement(gui + "SearchProperties");

            foreach (var property in dictionary)
            {
                XElement searchPropertyElement = null;

                if (!string.IsNullOrWhiteSpace(property.Value))
                {
                    XAttribute nameAttribute = new XAttribute(gui + "Name", property.Key);
                    searchPropertyElement = new XElement(gui + "SearchProperty", nameAttribute, property.Value);
                }

                searchPropertiesElement.Add(searchPropertyElement);
            }

            return searchPropertiesElement;
        }
    }
}
