using System;
using System.ComponentModel;

namespace GoldenEye.Model.LegacyXmlTCC {
    /// <summary>
    /// Interface for TopCatResource.
    /// I.e. TcxFiles with Resources with names etc.
    /// </summary>
    public interface ITopCatResource : IEquatable<ITopCatResource>, INotifyPropertyChanged {
        /// <summary>
        /// Screen bounds of the captured control; consumers get an empty Rect when no resource
        /// exists.
        /// </summary>
        System.Windows.Rect BoundingRectangle {
            get;
            set;
        }

        /// <summary>
        /// Returns the value for the search property combo chosen
        /// </summary>
        string SearchPropertyComboId { get; }

        /// <summary>
        /// Automation Id to manually choose a Search_Property in CreateResource winow.
        /// </summary>
        string AutomationId { get; set; }

        /// <summary>
        /// Used for highlighting and duplicated matching
        /// </summary>
        string OrgAutomationId { get; set; }

        /// <summary>
        /// Used for ticking the Search_Property check box in CreateResource window.
        /// If not manually chosen, Search_Property will be set.
        /// </summary>
        bool? Checked { get; set; }

        /// <summary>
        /// Class Name to manually choose a Search_Property in CreateResource window.
        /// </summary>
        string ClassName { get; set; }

        /// <summary>
        /// Used for highlighting and duplicated matching
        /// </summary>
        string OrgClassName { get; set; }

        /// <summary>
        /// The control type of the search property for creating a namelist.
        /// Was added while migrating from Guided Create to TopCatUIAutomationWizard, thus preserving performance on Guided Create for CC stuff.
        /// </summary>
        string ControlType { get; set; }

        /// <summary>
        /// Name of TopCatResource, TopCatWindow, TopCatTopCatFile etc.
        /// Get use in conjunction with filesystem TCX file name renames.
        /// </summary>
        string TcxID { get; set; }

        /// <summary>
        /// Used during create resource for validation
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Used for highlighting and duplicated matching
        /// </summary>
        string OrgName { get; set; }

        /// <summary>
        /// ProviderType could useful in the future to identify the source
        /// </summary>
        string ProviderType { get; set; }

        /// <summary>
        /// Useful to know what Topcat Resource that contains this resource
        /// </summary>
        ITopCatResource ReferenceContainer { get; }

        /// <summary>
        /// Only read through UINodeDataModel when ReferenceContainer is set; a caller must check
        /// for a container before relying on it.
        /// </summary>
        string ReferenceContainerId { get; set; }

        /// <summary>
        /// Random generated id during run and for instance used to identify what menu item that belongs to what resource
        /// </summary>
        string RuntimeId { get; }

        /// <summary>
        /// For displaying to the user, that she should rename the file name etc.
        /// </summary>
        bool HasDuplicateTcxID { get; set; }

        /// <summary>
        /// If HasIndexes then display a text box near the TCX id (in TopCatUIAutomation).
        /// Coupled with <see cref="Index"/> this is to aid the user to discern between Resources with equal property values
        /// </summary>
        /// <example>
        /// Buttons named Ok (two of them on the same window)
        /// </example>
        bool HasIndexes { get; }

        /// <summary>
        /// If HasIndexes then display a text box near the TCX id (in TopCatUIAutomation) allow the user to edit the Index, i.e. Ok1 and Ok2.
        /// </summary>
        int Index{ get; set; }

        /// <summary>
        /// Get or set if the set StringComparer start with or equals comparison on Automation Id.
        /// Only applicable for rename operations by the user.
        /// If HasIndexes is true and any other HasIndexes equals this UITopCatResource then set this to true if AutomationId is set in a difference resource model or to false if AutomationId is not set.
        /// </summary>
        /// <example>
        /// OK (StartsWith) 
        /// OK and OK12
        /// OK (Equals)
        /// OK12
        /// </example>
        bool AutomationIDChecked { get; set; }

        /// <summary>
        /// Get or set if the set StringComparer start with or equals comparison on Name.
        /// Only applicable for rename operations by the user.
        /// If HasIndexes is true and any other HasIndexes equals this UITopCatResource then set this to true if Name is set in a difference resource model or to false if Name is not set.
        /// </summary>
        /// <example>
        /// OK (StartsWith) 
        /// OK and OK12
        /// OK (Equals)
        /// OK12
        /// </example>
        bool NameChecked { get; set; }

        /// <summary>
        /// Get or set if the set StringComparer start with or equals comparison on Class Name.
        /// Only applicable for rename operations by the user.
        /// If HasIndexes is true and any other HasIndexes equals this UITopCatResource then set this to true if ClassName is set in a difference resource model or to false if ClassName is not set.
        /// </summary>
        /// <example>
        /// OK (StartsWith) 
        /// OK and OK12 
        /// OK (Equals)
        /// OK12
        /// </example>
        bool ClassNameChecked { get; set; }

        /// <summary>
        /// True if any string comparison has been performed and an index in TopCatUIAutomation changes TCX ID in order to write to the TCX File System.
        /// </summary>
        bool HasUserModifiedId { get; set; }

        /// <summary>
        /// Returns the result of string.Format("Label={0}, TCX ID={1}, {2}: {3} {4}: {5} {6}: {7}", this.RuntimeId, this.TcxID, "AutomationID", this.AutomationId, "Name", this.Name, "Control Type", this.ControlType).
        /// </summary>
        /// <returns>string.Format("Label={0}, TCX ID={1}, {2}: {3} {4}: {5} {6}: {7}", this.RuntimeId, this.TcxID, "AutomationID", this.AutomationId, "Name", this.Name, "Control Type", this.ControlType)</returns>
        string ToString();

        /// <summary>
        /// Compares against another resource for duplicate detection, separately from the
        /// IEquatable equality this interface also requires.
        /// </summary>
        bool IsDuplicateMatch(ITopCatResource resource);
    }
}
