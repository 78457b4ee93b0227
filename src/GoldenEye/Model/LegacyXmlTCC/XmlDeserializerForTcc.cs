/*
 * Reads the configuration XML back into resources. ExtractProperties scans every element's text
 * and attribute value for ${...} placeholders and adds unseen ones to the shared dictionary with
 * null values. GetResources turns each gui-namespace child of tcx:Context/tcx:Resources into a
 * TopCatResource, substituting dictionary values into its search properties. It then replaces the
 * generated TcxID with the stored tcx:ID and sets Index and the parent id; failures surface as
 * GoldenEyeException.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;
using GoldenEye.Common;
using GoldenEye.Common.Properties;
using GoldenEye.Model.LegacyXmlTCC.XMLNamespaces;

namespace GoldenEye.Model.LegacyXmlTCC
{
    public static class XmlDeserializerForTcc
    {
        /// <summary>
        /// Returns true only if at least one new placeholder was added. element.Value includes all
        /// descendant text, so nested text is scanned once per ancestor, and ContainsKey keeps that
        /// from adding duplicates.
        /// </summary>
        public static bool ExtractProperties(XDocument topCatConfiguration, Dictionary<string, string> properties)
        {
            var result = false;
            foreach (var element in topCatConfiguration.Descendants())
            {
                if (ExtractProperty(element.Value, properties))
                {
                    result = true;
                }

                foreach (var attribute in element.Attributes())
                {
                    if (ExtractProperty(attribute.Value, properties))
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        public static List<ITopCatResource> GetResources(XDocument topCatConfiguration, Dictionary<string, string> properties)
        {
            var resources = new List<ITopCatResource>();
            try
            {
                if (topCatConfiguration != null)
                {
                    var resourceNodes = topCatConfiguration.XPathSelectElements(string.Format("/tcx:Context/tcx:Resources/{0}:*", "gui"), XmlNamespacesForTcc.NamespaceManager(topCatConfiguration));
                    foreach (var node in resourceNodes)
                    {
                        var referenceNode = node.XPathSelectElement(string.Format("{0}:ReferenceContainer", "gui"), XmlNamespacesForTcc.NamespaceManager(node));
                        // Removes the "${Context}." prefix written by the serializer, leaving the
                        // bare parent id. A "Desktop" parent comes through unchanged; a resource
                        // saved without its container has none.
                        var referenceParentID = referenceNode == null ? null : referenceNode.Value.Replace("${Context}.", string.Empty);
                        var nodeIDValue = node.Attribute(XmlNamespacesForTcc.TcxNamespace + "ID").Value;
                        var nodeIndexNode = node.Attribute(XmlNamespacesForTcc.GuiNamespace + "Index");
                        // A missing gui:Index becomes -1, while a value that fails to parse
                        // becomes 0, since TryParse sets its output to 0 on failure.
                        var nodeIndexValue = nodeIndexNode == null ? "-1" : nodeIndexNode.Value;
                        var resource = new TopCatResource(node, properties) { ReferenceContainerId = referenceParentID };

                        // Overrides the id the constructor generated with the one stored in the
                        // file.
                        resource.TcxID = nodeIDValue;
                        int index;
                        int.TryParse(nodeIndexValue, out index);
                        resource.Index = index;

                        if (!PropertyValidator.ValidationForLoad(nodeIDValue))
                        {
                            // The catch below lets this exception through, so its own message
                            // reaches the caller.
                            resources.Clear();
                            throw new GoldenEyeException(Resources.MessageOnLoadFailedWithInvalidCharacters);
                        }

                        resources.Add(resource);
                    }
                }
            }
            catch (Exception exception) when (!(exception is GoldenEyeException))
            {
                // Any other failure, such as a missing tcx:ID attribute, becomes the invalid-file
                // message.
                throw new GoldenEyeException(Resources.MessageOnLoadInvalidFile);
            }

            return resources;
        }

        private static bool ExtractProperty(string property, Dictionary<string, string> properties)
        {
            var result = false;
            // Matches lazily from ${ to the first following }. The stored key is the whole match,
            // e.g. "${Host}", and only the exact text "${Context}" is excluded.
            MatchCollection results = Regex.Matches(property, @"\$\{(\s*?.*?)\}");
            foreach (Match match in results)
            {
                var value = match.Value;
                if ("${Context}" != value)
                {
                    if (!properties.ContainsKey(value))
                    {
                        properties.Add(value, null);
                        result = true;
                    }
                }
            }

            return result;
        }
    }
}
