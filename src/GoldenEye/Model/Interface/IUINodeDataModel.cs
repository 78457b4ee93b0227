namespace GoldenEye.Model.Interface
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;

    public interface IUINodeDataModel : INotifyPropertyChanged
    {
        ObservableCollection<IUINodeDataModel> Children { get; }

        /// <summary>
        /// Null is the indeterminate state. Counting and saving exclude only false, so null counts
        /// as checked.
        /// </summary>
        bool? Checked { get; set; }

        string TcxID { get; set; }

        string Name { get; set; }

        string AutomationID { get; set; }

        string ClassName { get; set; }

        bool NameChecked { get; set; }

        bool AutomationIDChecked { get; set; }

        bool ClassNameChecked { get; set; }

        string ControlType { get; }

        string ReferenceContainerId { get; }

        Rect BoundingRectangle { get; }

        /// <summary>
        /// True when at least one other captured node has exactly the same TcxID.
        /// </summary>
        bool HasDuplicateTcxID { get; }

        bool HasIndexes { get; }

        int Index { get; }

        bool HighlightIfDepthHits { get; }
    }
}
