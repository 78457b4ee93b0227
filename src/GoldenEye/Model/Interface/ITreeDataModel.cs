namespace GoldenEye.Model.Interface
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Automation;

    using GoldenEye.Unmanaged;

    using interop.UIAutomationCore;

    public delegate void TopCatMacroCountChangedDelegate();

    public delegate void TreeDataModelClearedDelegate();

    public delegate void TreeDataModelNewRootNodeAddDelegate(IUINodeDataModel rootNode);

    public delegate void DuplicateTcxIdCountUpdateDelegate();

    public delegate void CaptureStatusMessageDelegate(string step, string status, string time);

    /// <summary>
    /// Model behind a captured UI tree. It covers capture, loading and saving the XML file,
    /// generating TcxIDs, and the counts shown to the user.
    /// </summary>
    public interface ITreeDataModel : INotifyPropertyChanged
    {
        event TopCatMacroCountChangedDelegate TopCatMacroCountChangedEvent;

        event TreeDataModelClearedDelegate TreeDataModelClearedEvent;

        event TreeDataModelNewRootNodeAddDelegate TreeDataModelNewRootNodeAddEvent;

        event DuplicateTcxIdCountUpdateDelegate DuplicateTcxIdCountUpdateEvent;

        event CaptureStatusMessageDelegate CaptureStatusMessageEvent;

        int MaxDepthForSearchingUITree { get; set; }

        bool UseLegacyControlIDFormat { get; set; }

        int MacroCount { get; }

        ObservableCollection<IUINodeDataModel> LoadedUnresolvedTreeNodes { get; }

        ObservableCollection<KeyValuePair<string, string>> MapPropertyResolvedTcxId { get; }

        int TotalNodeCount { get; }

        int CheckedNodeCount { get; }

        int DuplicateNodeCount { get; }

        void ManagedCaptureFromUI(AutomationElement rootElement);

        void UnmanagedCaptureFromUI(IUIAutomationElement rootElement, Point mouseCordinates);

        /// <summary>
        /// Asks the out-of-process walker which capture mode applies at this screen point.
        /// </summary>
        CaptureMode CheckUICaptureMode(Point mouseCordinates);

        /// <summary>
        /// Returns the written file's length in bytes, or zero when nothing was written.
        /// </summary>
        long SaveGoldenEyeXml(string saveLocation);

        void LoadGoldenEyeXml(string fileName);

        void SwitchIDFormat();

        void ReIndexNode();

        /// <summary>
        /// Only nodes whose Checked is not false are saved, so this also decides what
        /// SaveGoldenEyeXml writes.
        /// </summary>
        void CheckUncheckAll(bool value);

        void Clear();
    }
}
