/*
 * Models one UI element that a test configuration can locate. It can be built from a managed UI
 * Automation element, a COM UI Automation element, a saved XML resource node, or explicit values.
 * Each constructor fills the search properties (ControlType, ClassName, Name, AutomationId) and
 * generates TcxID last. The ...Checked flags choose which properties enter the search combo id
 * used by IsDuplicateMatch, and which ones XmlSerializerForTcc writes. Equals matches two
 * resources by container id, then by runtime id or search properties, then by Index; only Checked,
 * TcxID, HasDuplicateTcxID and Index raise property-change notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Xml.Linq;
using System.Xml.XPath;
using GoldenEye.Common;
using GoldenEye.Model.LegacyXmlTCC.XMLNamespaces;

namespace GoldenEye.Model.LegacyXmlTCC
{
    public class TopCatResource : NotifyPropertyChangedBase, ITopCatResource
    {
        /// <summary>
        /// Notification name raised alongside TcxID whenever the id changes, so bindings that
        /// listen under this name refresh as well.
        /// </summary>
        public static readonly string TcxIDInput = "TcxIDInput";
        private const string TheIAutomationElementIsNull = "The IAutomationElement is null";
        /// <summary>
        /// Source objects the resource was built from; each constructor stores at most one of them,
        /// and the explicit-values constructor stores none.
        /// </summary>
        private readonly XElement fXElement;
        private readonly AutomationElement fAutomationElementManaged;
        private readonly interop.UIAutomationCore.IUIAutomationElement fAutomationElementUnmanaged;
        private string fReferenceContainerId;
        private string fTcxID;
        /// <summary>
        /// Starts false rather than null, so a new resource reads as unchecked until Checked is
        /// set.
        /// </summary>
        private bool? fChecked = false;
        private bool fHasDuplicateTcxID;
        /// <summary>
        /// Null means not yet decided; the matching ...Checked getter fills it on first read from
        /// whether its property has text.
        /// </summary>
        private bool? fAutomationIdChecked;
        private bool? fNameChecked;
        private bool? fClassNameChecked;
        /// <summary>
        /// Backing field for Index. Every constructor except the explicit-values one sets it to -1,
        /// and HasIndexes treats anything up to 0 as no index.
        /// </summary>
        private int index = 0;

        /// <summary>
        /// Sets the three flags directly, so the lazy defaults in the ...Checked getters never
        /// apply here. The Org* properties copy the initial values and keep them after later edits
        /// to Name, ClassName or AutomationId.
        /// </summary>
        public TopCatResource(string parentID, string controlType, string className, string name, string automationId, int index, bool classNameChecked, bool nameChecked, bool automationIdChecked)
        {
            ControlType = controlType;
            ReferenceContainerId = parentID;
            Name = name;
            OrgName = name;
            ClassName = className;
            OrgClassName = className;
            AutomationId = automationId;
            OrgAutomationId = automationId;
            ClassNameChecked = classNameChecked;
            NameChecked = nameChecked;
            AutomationIDChecked = automationIdChecked;
            Index = index;
            // Generated after every property above is assigned, since the id builder receives this
            // instance.
            TcxID = CreateTopCatResourceId();
        }

        public TopCatResource(AutomationElement automationElement)
        {
            // -1 marks a resource with no index; the serializer omits gui:Index for negative
            // values.
            Index = -1;

            if (null != automationElement)
            {
                fAutomationElementManaged = automationElement;
                Name = fAutomationElementManaged.Current.Name;
                OrgName = fAutomationElementManaged.Current.Name;
                ClassName = fAutomationElementManaged.Current.ClassName;
                OrgClassName = fAutomationElementManaged.Current.ClassName;
                AutomationId = fAutomationElementManaged.Current.AutomationId;
                OrgAutomationId = fAutomationElementManaged.Current.AutomationId;
                BoundingRectangle = fAutomationElementManaged.Current.BoundingRectangle;
                // Strips the prefix from the programmatic name, e.g. "ControlType.Button" becomes
                // "Button", which the serializer later uses as the element name.
                ControlType = fAutomationElementManaged.Current.ControlType.ProgrammaticName.Replace("ControlType.", string.Empty);
                var runtimeId = string.Empty;
                // Concatenates the runtime id parts without separators, so parts {42, 7, 3} give
                // "4273"; Equals compares these strings.
                foreach (var runtimeIdPart in automationElement.GetRuntimeId())
                {
                    runtimeId += runtimeIdPart;
                }
                RuntimeId = runtimeId;
            }
            else
            {
                // A null element is rejected, so no partially built resource is returned.
                throw new GoldenEyeException(TheIAutomationElementIsNull);
            }
            TcxID = CreateTopCatResourceId();
        }

        public TopCatResource(interop.UIAutomationCore.IUIAutomationElement automationElement)
        {
            Index = -1;
            if (automationElement != null)
            {
                // Any failing read ends the block early: later properties keep their defaults, yet
                // the resource is still built and given a TcxID.
                try
                {

                    fAutomationElementUnmanaged = automationElement;
                    Name = fAutomationElementUnmanaged.CurrentName;
                    OrgName = fAutomationElementUnmanaged.CurrentName;
                    ClassName = fAutomationElementUnmanaged.CurrentClassName;
                    OrgClassName = fAutomationElementUnmanaged.CurrentClassName;
                    // Blank defaults first, so if the CurrentAutomationId read below throws, both
                    // stay empty rather than null.
                    AutomationId = string.Empty;
                    OrgAutomationId = string.Empty;
                    AutomationId = fAutomationElementUnmanaged.CurrentAutomationId;
                    OrgAutomationId = fAutomationElementUnmanaged.CurrentAutomationId;
                    try
                    {
                        // If the conversion throws, ControlType stays null and RuntimeId is still
                        // read.
                        ControlType = Common.Common.ConvertAutomationComControlIdToControlType(fAutomationElementUnmanaged.CurrentControlType);
                    }
                    catch (Exception)
                    {
                    }
                    // Same separator-less concatenation as the managed constructor, done with
                    // Aggregate.
                    RuntimeId = automationElement.GetRuntimeId().Aggregate(string.Empty, (runtimeId, runtimeIdPart) => runtimeId + runtimeIdPart);
                }
                catch (Exception)
                {
                    // Ignore elements with bad definitions.
                }
            }
            else
            {
                throw new GoldenEyeException(TheIAutomationElementIsNull);
            }
            TcxID = CreateTopCatResourceId();
        }

        /// <summary>
        /// Loads a resource from a saved gui:&lt;ControlType&gt; node, passing each value through
        /// ReplaceProperties so placeholders with known values are filled in. The node must have a
        /// gui:SearchProperties child, and each of its children needs a gui:Name attribute; other
        /// names are ignored. Org* values and RuntimeId are not set here, so Equals on such
        /// resources falls back to search properties.
        /// </summary>
        public TopCatResource(XElement element, Dictionary<string, string> properties)
        {
            Index = -1;
            if (element != null)
            {
                fXElement = element;
                var searchProperties = fXElement.XPathSelectElement("gui:SearchProperties", XmlNamespacesForTcc.NamespaceManager(fXElement));
                // The element's local name is the control type, e.g. <gui:Button> gives "Button".
                ControlType = ReplaceProperties(fXElement.Name.LocalName, properties);

                foreach (var property in searchProperties.Elements())
                {
                    switch (property.Attribute(XmlNamespacesForTcc.GuiNamespace + "Name").Value)
                    {
                        case "ClassName":
                            ClassName = ReplaceProperties(property.Value, properties);
                            break;

                        case "Name":
                            Name = ReplaceProperties(property.Value, properties);
                            break;

                        case "AutomationId":
                            AutomationId = ReplaceProperties(property.Value, properties);
                            break;
                    }
                }
            }
            else
            {
                throw new GoldenEyeException("The XElement is null");
            }
            TcxID = CreateTopCatResourceId();
        }

        public Rect BoundingRectangle { get; set; }

        /// <summary>
        /// Recomputed on every read, so it follows changes both to the properties and to the
        /// ...Checked flags.
        /// </summary>
        public string SearchPropertyComboId
        {
            get
            {
                return CreateSearchPropertyComboId(ControlType, ClassName, Name, AutomationId);
            }
        }

        public string AutomationId { get; set; }
        public bool? Checked
        {
            get
            {
                return fChecked;
            }
            set
            {
                fChecked = value;
                OnPropertyChanged(() => Checked);
            }
        }

        public string ClassName { get; set; }

        public string ControlType { get; set; }

        public string TcxID
        {
            get
            {
                return fTcxID;
            }
            set
            {
                fTcxID = value;
                OnPropertyChanged(() => TcxID);
                OnPropertyChanged(TcxIDInput);
            }
        }

        public string Name { get; set; }
        public string OrgAutomationId { get; set; }
        public string OrgClassName { get; set; }
        public string OrgName { get; set; }
        public string ProviderType { get; set; }
        public ITopCatResource ReferenceContainer { get; set; }

        /// <summary>
        /// A linked ReferenceContainer wins over the stored string. The string is only the
        /// fallback, such as the parent id GetResources reads from XML.
        /// </summary>
        public string ReferenceContainerId
        {
            get
            {
                string parentID = null;
                if (ReferenceContainer != null)
                {
                    parentID = ReferenceContainer.TcxID;
                }
                else if (fReferenceContainerId != null)
                {
                    parentID = fReferenceContainerId;
                }
                return parentID;
            }

            set
            {
                fReferenceContainerId = value;
            }
        }

        public string RuntimeId { get; private set; }

        public bool HasDuplicateTcxID
        {
            get
            {
                return fHasDuplicateTcxID;
            }

            set
            {
                fHasDuplicateTcxID = value;
                OnPropertyChanged(() => HasDuplicateTcxID);
            }
        }

        public bool HasIndexes
        {
            // Index -1 (not set) and 0 both count as no index.
            get { return index > 0; }
        }

        public int Index
        {
            get
            {
                return index;
            }

            set
            {
                index = value;
                OnPropertyChanged(() => Index);
                OnPropertyChanged(() => HasIndexes);
            }
        }

        /// <summary>
        /// On first read while unset, the flag defaults to whether AutomationId has non-blank text
        /// and is then fixed. If AutomationId is empty at that moment, the flag stays false even
        /// after AutomationId becomes "btnOk", until the setter changes it.
        /// </summary>
        public bool AutomationIDChecked
        {
            get
            {
                var checkedProperty = !string.IsNullOrWhiteSpace(AutomationId);
                if (fAutomationIdChecked == null)
                {
                    fAutomationIdChecked = checkedProperty;
                }

                return (bool)fAutomationIdChecked;
            }

            set
            {
                fAutomationIdChecked = value;
            }
        }

        /// <summary>
        /// Same lazy, fixed-on-first-read default as AutomationIDChecked, based on Name.
        /// </summary>
        public bool NameChecked
        {
            get
            {
                var checkedProperty = !string.IsNullOrWhiteSpace(Name);
                if (fNameChecked == null)
                {
                    fNameChecked = checkedProperty;
                }

                return (bool)fNameChecked;
            }

            set
            {
                fNameChecked = value;
            }
        }

        /// <summary>
        /// Same lazy, fixed-on-first-read default as AutomationIDChecked, based on ClassName.
        /// </summary>
        public bool ClassNameChecked
        {
            get
            {
                var checkedProperty = !string.IsNullOrWhiteSpace(ClassName);
                if (fClassNameChecked == null)
                {
                    fClassNameChecked = checkedProperty;
                }

                return (bool)fClassNameChecked;
            }

            set
            {
                fClassNameChecked = value;
            }
        }

        public bool HasUserModifiedId { get; set; }

        public interop.UIAutomationCore.IUIAutomationElement UIAutomationElement { get; set; }

        /// <summary>
        /// Container ids must agree, but are checked only if both have one. Then runtime ids must
        /// agree or, if either lacks one, the search properties must; finally Index must be equal.
        /// A live resource (RuntimeId "4273") and one loaded from XML (no RuntimeId) are compared
        /// by search properties. resource must not be null.
        /// </summary>
        public bool Equals(ITopCatResource resource)
        {
            var result = true;
            if (!string.IsNullOrWhiteSpace(resource.ReferenceContainerId) &&
                !string.IsNullOrWhiteSpace(ReferenceContainerId))
            {
                result = ReferenceContainerId.Equals(resource.ReferenceContainerId);
            }

            if (result)
            {
                if (!string.IsNullOrWhiteSpace(resource.RuntimeId) &&
                    !string.IsNullOrWhiteSpace(RuntimeId))
                {
                    result = RuntimeId.Equals(resource.RuntimeId);
                }
                else
                {
                    result = AreSearchPropertiesEqual(resource);
                }
            }

            // Index is compared even when all else matches, so the same element with Index 1 and
            // Index -1 is not equal.
            return result && resource.Index == Index;
        }

        /// <summary>
        /// Blank fields print as (NULL), RuntimeId prints as it is, and TcxID leads the text.
        /// </summary>
        public override string ToString()
        {
            var val = string.Empty;
            val += string.Format("AutomationId: {0} ", string.IsNullOrWhiteSpace(AutomationId) ? "(NULL)" : AutomationId);
            val += string.Format("\n\tClassName: {0} ", string.IsNullOrWhiteSpace(ClassName) ? "(NULL)" : ClassName);
            val += string.Format("\n\tControlType: {0} ", string.IsNullOrWhiteSpace(ControlType) ? "(NULL)" : ControlType);
            val += string.Format("\n\tName: {0} ", string.IsNullOrWhiteSpace(Name) ? "(NULL)" : Name);
            val += "\n\tRuntimeId: " + RuntimeId;
            return TcxID + "IAutomationElement: " + val + "\n\t";
        }

        /// <summary>
        /// Takes the other resource's value only for fields this resource has text in; fields empty
        /// here stay empty on both sides, so they match anything. This resource's ...Checked flags
        /// shape both combo ids. Example: this has ControlType "Button" and Name "" while the other
        /// has "Button" and "Cancel"; with equal class names and AutomationIds, both combos agree.
        /// </summary>
        public bool IsDuplicateMatch(ITopCatResource resource)
        {
            var controlType = string.IsNullOrEmpty(ControlType) ? string.Empty : resource.ControlType;
            var className = string.IsNullOrEmpty(ClassName) ? string.Empty : resource.ClassName;
            var name = string.IsNullOrEmpty(Name) ? string.Empty : resource.Name;
            var automationId = string.IsNullOrEmpty(AutomationId) ? string.Empty : resource.AutomationId;

            var comboID = CreateSearchPropertyComboId(controlType, className, name, automationId);
            return comboID == SearchPropertyComboId;
        }

        /// <summary>
        /// Fails on the first of ClassName, Name or AutomationId that both sides fill with
        /// different text. Text containing Constants.PropertyStartMarker on either side matches
        /// anything, but ControlType has no such exemption. A blank value on either side always
        /// matches, so "OK" vs "" passes while "OK" vs "Cancel" fails.
        /// </summary>
        private bool AreSearchPropertiesEqual(ITopCatResource resource)
        {
            var result = true;
            if (!string.IsNullOrWhiteSpace(resource.ClassName) &&
                !string.IsNullOrWhiteSpace(ClassName) &&
                !ClassName.Equals(resource.ClassName) &&
                !ClassName.Contains(Constants.PropertyStartMarker) &&
                !resource.ClassName.Contains(Constants.PropertyStartMarker))
            {
                result = false;
            }
            else if (!string.IsNullOrWhiteSpace(resource.Name) &&
                !string.IsNullOrWhiteSpace(Name) &&
                !Name.Equals(resource.Name) &&
                !Name.Contains(Constants.PropertyStartMarker) &&
                !resource.Name.Contains(Constants.PropertyStartMarker))
            {
                result = false;
            }
            else if (!string.IsNullOrWhiteSpace(resource.AutomationId) &&
                !string.IsNullOrWhiteSpace(AutomationId) &&
                !AutomationId.Equals(resource.AutomationId) &&
                !AutomationId.Contains(Constants.PropertyStartMarker) &&
                !resource.AutomationId.Contains(Constants.PropertyStartMarker))
            {
                result = false;
            }
            else if (!string.IsNullOrWhiteSpace(resource.ControlType) &&
                !string.IsNullOrWhiteSpace(ControlType) &&
                !ControlType.Equals(resource.ControlType))
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Wraps this instance in ReadableIdLegacy and converts it to the string id, which is why
        /// the constructors call it only after setting their properties.
        /// </summary>
        private string CreateTopCatResourceId()
        {
            return new ReadableIdLegacy(this);
        }

        /// <summary>
        /// After the control type, appends name, class name and AutomationId in that order, each
        /// only if this instance's flag is set, with no separators. "Button" + "OK" + (ClassName
        /// unchecked) + "btnOk" gives "ButtonOKbtnOk". The flags come from this instance even when
        /// the values come from another resource.
        /// </summary>
        private string CreateSearchPropertyComboId(string controlType, string className, string name, string automationId)
        {
            string comboId = controlType;
            if (NameChecked)
            {
                comboId += name;
            }

            if (ClassNameChecked)
            {
                comboId += className;
            }

            if (AutomationIDChecked)
            {
                comboId += automationId;
            }

            return comboId;
        }

        /// <summary>
        /// Applies each pair in dictionary order as a plain text replacement. Pairs with a null key
        /// or value are skipped, so placeholders that ExtractProperties added with null values stay
        /// in the text. With {"${App}": "Notepad"}, "${App} - Main" becomes "Notepad - Main".
        /// properties must not be null.
        /// </summary>
        private string ReplaceProperties(string value, Dictionary<string, string> properties)
        {
            var replaced = value;
            foreach (var property in properties)
            {
                if (property.Key != null && property.Value != null)
                {
                    replaced = replaced.Replace(property.Key, property.Value);
                }
            }

            return replaced;
        }
    }
}
