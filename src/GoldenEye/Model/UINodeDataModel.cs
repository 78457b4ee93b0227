/*
 * Wraps one ITopCatResource as a tree node for the UI, passing each property through to the
 * current resource and keeping child nodes in an observable collection. While no resource is set,
 * getters fall back to placeholders such as "(null)", false, -1 or an empty Rect, but setters
 * write straight to the resource and so need one. Edits to AutomationID, ClassName and Name, and a
 * changed TcxID, raise a static event carrying the resource, and a changed TcxID also raises a
 * static rename event. Because these events are static, handlers hear edits from every node.
 * Assigning CurrentTopCatResource hands the new resource to SubscribeForAndReRaisePropertyChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using GoldenEye.Common;
using GoldenEye.Model.Interface;
using GoldenEye.Model.LegacyXmlTCC;

namespace GoldenEye.Model {
    /// <summary>
    /// Handlers receive the value as the user entered it and the resource it was written to.
    /// </summary>
    public delegate void SearchPropertyOrTcxIdWasEdittedByUserDelegate(string searchProperty, ITopCatResource topCatResource);

    public delegate void TcxIdRenamedFromUIDelegate();

    public class UINodeDataModel : NotifyPropertyChangedBase, IUINodeDataModel {
        /// <summary>
        /// The collection is exposed read-only through Children and the instance itself never
        /// changes, so bindings to it stay valid.
        /// </summary>
        private readonly ObservableCollection<IUINodeDataModel> fChildren = new ObservableCollection<IUINodeDataModel>();
        private ITopCatResource fCurrentTopCatResource;

        /// <summary>
        /// Static, so one subscription receives renames from every node, and the type keeps each
        /// subscriber referenced until it unsubscribes.
        /// </summary>
        public static event TcxIdRenamedFromUIDelegate TcxIdRenamedFromUIEvent;

        public static event SearchPropertyOrTcxIdWasEdittedByUserDelegate SearchPropertyOrTcxIdWasEdittedByUserEvent;

        /// <summary>
        /// The setter updates the resource before the edit event fires, so handlers reading the
        /// resource already see the new value; with a null CurrentTopCatResource the setter throws
        /// NullReferenceException.
        /// </summary>
        public string AutomationID {
            get {
                if (CurrentTopCatResource != null) {
                    return CurrentTopCatResource.AutomationId;
                }
                return "(null)";
            }
            set {
                CurrentTopCatResource.AutomationId = value;
                RaiseSearchPropertyOrTcxIdWasEditedByUserEvent(value);
                OnPropertyChanged(() => AutomationID);
            }
        }

        public System.Windows.Rect BoundingRectangle {
            get {
                if (CurrentTopCatResource != null) {
                    return CurrentTopCatResource.BoundingRectangle;
                }
                return new System.Windows.Rect();
            }
            set {
                CurrentTopCatResource.BoundingRectangle = value;
                OnPropertyChanged(() => BoundingRectangle);
            }
        }

        public bool? Checked {
            get {
                if (CurrentTopCatResource != null) {
                    return CurrentTopCatResource.Checked;
                }
                return false;
            }
            set {
                CurrentTopCatResource.Checked = value;
                OnPropertyChanged(() => Checked);
            }
        }

        public ObservableCollection<IUINodeDataModel> Children {
            get { return fChildren; }
        }

        public string ClassName {
            get {
                if (CurrentTopCatResource != null) {
                    return CurrentTopCatResource.ClassName;
                }
                return "(null)";
            }
            set {
                CurrentTopCatResource.ClassName = value;
                RaiseSearchPropertyOrTcxIdWasEditedByUserEvent(value);
                OnPropertyChanged(() => ClassName);
            }
        }

        /// <summary>
        /// Unlike the other search properties, this setter neither raises the edit event nor
        /// notifies bindings.
        /// </summary>
        public string ControlType {
            get {
                if (CurrentTopCatResource != null) {
                    return CurrentTopCatResource.ControlType;
                }
                return "(null)";
            }
            set {
                CurrentTopCatResource.ControlType = value;
            }
        }

        public string Name {
            get {
                if (CurrentTopCatResource != null) {
                    return CurrentTopCatResource.Name;
                }
                return "(null)";
            }
            set {
                CurrentTopCatResource.Name = value;
                RaiseSearchPropertyOrTcxIdWasEditedByUserEvent(value);
                OnPropertyChanged(() => Name);
            }
        }

        public string RuntimeId {
            get {
                if (CurrentTopCatResource != null) {
                    return CurrentTopCatResource.RuntimeId;
                }
                return "(null)";
            }
        }

        /// <summary>
        /// Returns the id only when a container object is present, so an id that is set without a
        /// ReferenceContainer still reads as "(null)".
        /// </summary>
        public string ReferenceContainerId {
            get {
                if (CurrentTopCatResource != null && CurrentTopCatResource.ReferenceContainer != null) {
                    return CurrentTopCatResource.ReferenceContainerId;
                }
                return "(null)";
            }
        }

        /// <summary>
        /// The setter raises no PropertyChanged itself; the new resource, which may be null, is
        /// passed on for subscription.
        /// </summary>
        public ITopCatResource CurrentTopCatResource {
            get { return fCurrentTopCatResource; }
            set {
                fCurrentTopCatResource = value;
                SubscribeForAndReRaisePropertyChanged(value);
            }
        }

        public string TcxID {
            get {
                if (CurrentTopCatResource != null) {
                    return CurrentTopCatResource.TcxID;
                }
                return "(null)";
            }
            // The value passes through PropertyValidator.ValidationForSaveAndRename first, and the
            // comparison uses the stored result, so input that the validator turns back into the
            // current id changes nothing and raises nothing.
            set {
                string original = CurrentTopCatResource.TcxID;
                CurrentTopCatResource.TcxID = PropertyValidator.ValidationForSaveAndRename(value);
                if (!string.Equals(original, CurrentTopCatResource.TcxID)) {
                    OnPropertyChanged(() => TcxID);
                    // A new id that is still a prefix of the old one does not count as a user
                    // modification: if the validator keeps the input, going from "OK1" to "OK"
                    // leaves the flag as it was, while going from "OK1" to "Cancel" sets
                    // HasUserModifiedId to true.
                    if (!original.StartsWith(CurrentTopCatResource.TcxID)) {
                        CurrentTopCatResource.HasUserModifiedId = true;
                    }
                    // Any real change ticks the resource; the rename event then fires before the
                    // edit event, and the edit event is passed the value as entered, not the
                    // validated one.
                    CurrentTopCatResource.Checked = true;
                    if (TcxIdRenamedFromUIEvent != null) {
                        TcxIdRenamedFromUIEvent();
                    }
                    RaiseSearchPropertyOrTcxIdWasEditedByUserEvent(value);
                }
            }
        }

        public bool HasDuplicateTcxID {
            get {
                if (CurrentTopCatResource == null) {
                    return false;
                }
                return CurrentTopCatResource.HasDuplicateTcxID;
            }
        }

        public bool HasIndexes {
            get {
                if (CurrentTopCatResource == null) {
                    return false;
                }
                return CurrentTopCatResource.HasIndexes;
            }
        }

        /// <summary>
        /// -1 marks a missing resource; this wrapper has no setter, unlike the interface's Index.
        /// </summary>
        public int Index {
            get {
                if (CurrentTopCatResource == null) {
                    return -1;
                }
                return CurrentTopCatResource.Index;
            }
        }

        /// <summary>
        /// Reads false when no resource is set; these Checked flags and the Org setters write
        /// through without raising PropertyChanged.
        /// </summary>
        public bool AutomationIDChecked {
            get { return CurrentTopCatResource != null && CurrentTopCatResource.AutomationIDChecked; }
            set { CurrentTopCatResource.AutomationIDChecked = value; }
        }

        public bool NameChecked {
            get { return CurrentTopCatResource != null && CurrentTopCatResource.NameChecked; }
            set { CurrentTopCatResource.NameChecked = value; }
        }

        public bool ClassNameChecked {
            get { return CurrentTopCatResource != null && CurrentTopCatResource.ClassNameChecked; }
            set { CurrentTopCatResource.ClassNameChecked = value; }
        }

        public string OrgAutomationId {
            get {
                if (CurrentTopCatResource != null) {
                    return CurrentTopCatResource.OrgAutomationId;
                }
                return "(null)";
            }
            set { CurrentTopCatResource.OrgAutomationId = value; }
        }

        public string OrgClassName {
            get {
                if (CurrentTopCatResource != null) {
                    return CurrentTopCatResource.OrgClassName;
                }
                return "(null)";
            }
            set { CurrentTopCatResource.OrgClassName = value; }
        }

        public string OrgName {
            get {
                if (CurrentTopCatResource != null) {
                    return CurrentTopCatResource.OrgName;
                }
                return "(null)";
            }
            set { CurrentTopCatResource.OrgName = value; }
        }

        /// <summary>
        /// A plain auto-property stored on the node, not on the resource.
        /// </summary>
        public bool HighlightIfDepthHits { get; set; }

        /// <summary>
        /// Every caller has already written to the resource, so the resource passed to handlers is
        /// never null.
        /// </summary>
        private void RaiseSearchPropertyOrTcxIdWasEditedByUserEvent(string value) {
            if (SearchPropertyOrTcxIdWasEdittedByUserEvent != null) {
                SearchPropertyOrTcxIdWasEdittedByUserEvent(value, fCurrentTopCatResource);
            }
        }
    }
}
