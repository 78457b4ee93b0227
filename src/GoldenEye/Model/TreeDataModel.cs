namespace GoldenEye.Model
{
   using System;
   using System.Collections.Generic;
   using System.Collections.ObjectModel;
   using System.Diagnostics;
   using System.IO;
   using System.Linq;
   using System.Linq.Expressions;
   using System.Runtime.Remoting.Channels;
   using System.Runtime.Serialization.Formatters;
   using System.Windows;
   using System.Windows.Automation;
   using System.Xml.Linq;

   using GoldenEye.Common;
   using Common = GoldenEye.Common;
   using GoldenEye.Model.Interface;
   using GoldenEye.Model.LegacyXmlTCC;
   using GoldenEye.Unmanaged;

   using interop.UIAutomationCore;

   using Timer = System.Timers.Timer;

   /// <summary>
   /// The flat list fAllCapturedTreeNodesTopCatResourcesList is the source of truth for counts,
   /// TcxID generation and saving. The nested Children of each UINodeDataModel carry the hierarchy
   /// for display.
   /// </summary>
   public class TreeDataModel : NotifyPropertyChangedBase, ITreeDataModel
   {
      private readonly ObservableCollection<ITopCatResource> fAllCapturedTreeNodesTopCatResourcesList;
      private readonly List<ITopCatResource> fUpdatedTopcatResource;
      private readonly Dictionary<string, string> fTopcatSearchPropertyMacro;
      private int fMacroCount;
      private ObservableCollection<IUINodeDataModel> fLoadedUnresolvedTreeNodes;
      private bool isSmartNamingAndIndexingEnabled = true;
      private Dictionary<string, string> fTopcatTcxIdMacro = new Dictionary<string, string>();
      private int fMaxDepthForSearchingUITree = 10;
      private bool fUseLegacyControlIDFormat = true;

      public TreeDataModel()
      {
         this.ShowDepthNotification = false;
         this.MapPropertyResolvedTcxId = new ObservableCollection<KeyValuePair<string, string>>();
         this.fAllCapturedTreeNodesTopCatResourcesList = new ObservableCollection<ITopCatResource>();
         this.TreeNodes = new ObservableCollection<IUINodeDataModel>();
         this.fTopcatSearchPropertyMacro = new Dictionary<string, string>();
         this.fUpdatedTopcatResource = new List<ITopCatResource>();
         this.LoadedUnresolvedTreeNodes = new ObservableCollection<IUINodeDataModel>();
         // These are static events on UINodeDataModel, so an edit made through any node reaches
         // this model.
         UINodeDataModel.TcxIdRenamedFromUIEvent += this.UINodeDataModel_TcxIdRenamedFromUIEventHandler;
         UINodeDataModel.SearchPropertyOrTcxIdWasEdittedByUserEvent += this.UiNodeDataModelSearchPropertyOrTcxIdWasEdittedByUserEventHandler;

         // GetObject only builds a remoting proxy. The walker process is first contacted by a
         // later call such as CheckUICaptureMode or GetUiTreeFromCoordinates, so connection errors
         // surface there.
         var currentBinaryServerFormatterSinkProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
         this.UnmanagedWalkerRemoteObject = (IUnmanagedWalker)Activator.GetObject(
            typeof(IUnmanagedWalker),
            string.Format("ipc://{0}/{1}", Common.Common.UnmanagedWalkerIpcChannelPort, Constants.UnmanagedWalkerIpcChannelService),
            currentBinaryServerFormatterSinkProvider);
         // Goes through the property so PropertyChanged is raised; the backing field already
         // starts as true.
         this.UseLegacyControlIDFormat = true;
      }

      public event TopCatMacroCountChangedDelegate TopCatMacroCountChangedEvent;

      public event TreeDataModelClearedDelegate TreeDataModelClearedEvent;

      public event TreeDataModelNewRootNodeAddDelegate TreeDataModelNewRootNodeAddEvent;

      public bool ShowDepthNotification { get; set; }

      public int MaxDepthForSearchingUITree
      {
         get
         {
            return this.fMaxDepthForSearchingUITree;
         }

         set
         {
            this.fMaxDepthForSearchingUITree = value;
         }
      }

      public bool UseLegacyControlIDFormat
      {
         get
         {
            return this.fUseLegacyControlIDFormat;
         }

         set
         {
            this.fUseLegacyControlIDFormat = value;
            this.OnPropertyChanged(() => this.UseLegacyControlIDFormat);
         }
      }

      public int MacroCount
      {
         get
         {
            return this.fMacroCount;
         }

         // Raises no notification. LoadGoldenEyeXml raises MacroCount itself, and user edits raise
         // TopCatMacroCountChangedEvent.
         set
         {
            this.fMacroCount = value;
         }
      }

      public ObservableCollection<IUINodeDataModel> LoadedUnresolvedTreeNodes
      {
         get
         {
            return this.fLoadedUnresolvedTreeNodes;
         }

         private set
         {
            this.fLoadedUnresolvedTreeNodes = value;
         }
      }

      public ObservableCollection<IUINodeDataModel> TreeNodes { get; private set; }

      public int CheckedNodeCount
      {
         get
         {
            // Null counts as checked, which matches the filter SaveGoldenEyeXml uses.
            return this.fAllCapturedTreeNodesTopCatResourcesList.Count(s => s.Checked != false);
         }
      }

      public bool HasAnyNodeSelected
      {
         get
         {
            // Looks only at the displayed TreeNodes wrappers, not the captured resource list.
            return this.TreeNodes.Any(node => node.Checked != false);
         }
      }

      public ObservableCollection<KeyValuePair<string, string>> MapPropertyResolvedTcxId { get; private set; }

      public int TotalNodeCount
      {
         get
         {
            return this.fAllCapturedTreeNodesTopCatResourcesList.Count;
         }
      }

      public int DuplicateNodeCount
      {
         get
         {
            return this.fAllCapturedTreeNodesTopCatResourcesList.Count(s => s.HasDuplicateTcxID);
         }
      }

      public bool IsSmartNamingAndIndexingEnabled
      {
         get
         {
            return this.isSmartNamingAndIndexingEnabled;
         }

         set
         {
            this.isSmartNamingAndIndexingEnabled = value;
         }
      }

      public int UnResolvedSymbolsCount
      {
         get
         {
            return this.LoadedUnresolvedTreeNodes.Count;
         }
      }

      public int PropertyCount
      {
         get
         {
            return this.MapPropertyResolvedTcxId.Count;
         }
      }

      private IUnmanagedWalker UnmanagedWalkerRemoteObject { get; set; }

      public void Clear()
      {
         this.fAllCapturedTreeNodesTopCatResourcesList.Clear();
         this.TreeNodes.Clear();
         this.MapPropertyResolvedTcxId.Clear();
         this.LoadedUnresolvedTreeNodes.Clear();
         // The cleared event fires once the displayed collections are empty but before the macro
         // tables are reset.
         if (this.TreeDataModelClearedEvent != null)
         {
            this.TreeDataModelClearedEvent();
         }

         this.fTopcatSearchPropertyMacro.Clear();
         this.fTopcatTcxIdMacro.Clear();
         this.fUpdatedTopcatResource.Clear();
         // Set through the field, so no macro-count event is raised.
         this.fMacroCount = 0;

         this.OnPropertyChanged(() => this.TreeNodes);
         this.OnPropertyChanged(() => this.LoadedUnresolvedTreeNodes);
         this.OnPropertyChanged(() => this.MapPropertyResolvedTcxId);
      }

      public void ReIndexNode()
      {
         // With smart naming off this does nothing. Passing true recomputes only the Index values
         // and leaves TcxIDs without a second index suffix.
         if (this.IsSmartNamingAndIndexingEnabled)
         {
            this.MessageAndAddDuplicateNodesLabel();
            this.MessageAndAddIndexes(true);
            this.CheckForDuplicateTcxIDs();
         }
      }

      public void CheckUncheckAll(bool value)
      {
         this.fAllCapturedTreeNodesTopCatResourcesList.ForEach(s => s.Checked = value);
      }

      public void SwitchIDFormat()
      {
         // The flag is flipped first because GenerateReadableTcxIds reads it to choose the ID
         // format.
         this.UseLegacyControlIDFormat = !this.UseLegacyControlIDFormat;
         this.GenerateReadableTcxIds();

         if (this.UseLegacyControlIDFormat)
         {
            // The control-type suffix is appended only after regeneration, in the same order a
            // capture uses.
            ReadableIdLegacy.AppendControlTypeToTcxID(this.fAllCapturedTreeNodesTopCatResourcesList);
         }

         this.CheckForDuplicateTcxIDs();
      }

      public long SaveGoldenEyeXml(string saveLocation)
      {
         var fileLength = default(long);

         try
         {
            // Filtering is deferred until WriteXml enumerates, so it sees the Checked values at
            // that moment.
            IEnumerable<ITopCatResource> toBeWrittenNodes = this.fAllCapturedTreeNodesTopCatResourcesList.Where(s => s.Checked != false);
            // A null or empty location writes nothing and returns zero.
            if (!string.IsNullOrEmpty(saveLocation))
            {
               string result = XmlSerializerForTcc.WriteXml(toBeWrittenNodes);
               File.WriteAllText(saveLocation, result);
               fileLength = new FileInfo(saveLocation).Length;
            }
         }
         catch (GoldenEyeException exception)
         {
            // Only GoldenEyeException is caught here. IO errors from WriteAllText or FileInfo
            // reach the caller.
            MessageBox.Show(exception.Message + exception.StackTrace);
         }

         return fileLength;
      }

      private void UINodeDataModel_TcxIdRenamedFromUIEventHandler()
      {
         this.CheckForDuplicateTcxIDs();
      }

      private void RaiseTopCatMacroCountChangedEvent()
      {
         if (this.TopCatMacroCountChangedEvent != null)
         {
            this.TopCatMacroCountChangedEvent();
         }
      }

      /// <summary>
      /// Macros information gathered  in Edited Txt Boxes
      /// </summary>
      /// <param name="searchProperty"> searchproperty in Ui tree</param>
      /// <param name="topCatResource"> topcat resource</param>
      private void UiNodeDataModelSearchPropertyOrTcxIdWasEdittedByUserEventHandler(string searchProperty, ITopCatResource topCatResource)
      {
         // Each edited resource is kept once, however often it is edited.
         if (!this.fUpdatedTopcatResource.Contains(topCatResource))
         {
            this.fUpdatedTopcatResource.Add(topCatResource);
         }

         // Rebuilt from scratch over every edited resource, so a macro removed by an edit drops
         // out of the count. Nodes matched by a load are also in this list, so their macros are
         // counted again.
         this.fTopcatSearchPropertyMacro.Clear();
         foreach (ITopCatResource item in this.fUpdatedTopcatResource)
         {
            // Extract Macros values from the Edited Values in the Text Box  
            this.ExtractAndCountMacrosInSearchProperty(item.TcxID);
            this.ExtractAndCountMacrosInSearchProperty(item.Name);
            this.ExtractAndCountMacrosInSearchProperty(item.AutomationId);
            this.ExtractAndCountMacrosInSearchProperty(item.ClassName);
         }

         this.fMacroCount = this.fTopcatSearchPropertyMacro.Count;
         this.RaiseTopCatMacroCountChangedEvent();
      }

      public void LoadGoldenEyeXml(string fileName)
      {
         // Cleared before reading, so a failed load still leaves this map empty.
         this.MapPropertyResolvedTcxId.Clear();

         XDocument xDocument;
         try
         {
            xDocument = XDocument.Load(fileName);
         }
         catch (System.Xml.XmlException)
         {
            throw new GoldenEyeException(Common.Properties.Resources.MessageOnLoadInvalidFile);
         }

         catch (IOException)
         {
            throw new GoldenEyeException(string.Format(Common.Properties.Resources.MessageOnLoadRunningFile, fileName));
         }

         var hashOfUniqueEntries = new Dictionary<string, string>();
         // ExtractProperties fills hashOfUniqueEntries, and GetResources reads it, so this order
         // is required.
         XmlDeserializerForTcc.ExtractProperties(xDocument, hashOfUniqueEntries);
         List<ITopCatResource> allLoadedTreeNodesTopCatResourcesList = XmlDeserializerForTcc.GetResources(xDocument, hashOfUniqueEntries);

         Dictionary<string, List<ITopCatResource>> mapCapturedParentIDToCapturedChildren = this.GetMapCapturedParentIDToCapturedChildren();
         // Matched entries are removed from allLoadedTreeNodesTopCatResourcesList, so only
         // unmatched entries are left afterwards.
         this.MatchLoadedNodesToCapturedNodesAndExtractMacros(allLoadedTreeNodesTopCatResourcesList, mapCapturedParentIDToCapturedChildren);

         // Each remaining loaded entry is shown as an unresolved node.
         this.LoadedUnresolvedTreeNodes.Clear();
         foreach (ITopCatResource unmatchedTopCatResource in allLoadedTreeNodesTopCatResourcesList)
         {
            this.LoadedUnresolvedTreeNodes.Add(new UINodeDataModel { CurrentTopCatResource = unmatchedTopCatResource });
         }

         // Runs after matching because matching overwrote captured TcxIDs with the loaded ones.
         this.CheckForDuplicateTcxIDs();

         this.OnPropertyChanged(() => this.TreeNodes);
         this.OnPropertyChanged(() => this.LoadedUnresolvedTreeNodes);
         this.OnPropertyChanged(() => this.MapPropertyResolvedTcxId);
         this.OnPropertyChanged(() => this.MacroCount);
      }

      /// <summary>
      /// Each captured resource takes the first loaded entry equal to it, and that entry is then
      /// removed so it cannot match a second captured resource. Loaded values replace the captured
      /// TcxID and search properties, and the captured node is checked.
      /// </summary>
      private void MatchLoadedNodesToCapturedNodesAndExtractMacros(List<ITopCatResource> allLoadedTreeNodesTopCatResourcesList, Dictionary<string, List<ITopCatResource>> mapCapturedParentIDToCapturedChildren)
      {
         foreach (ITopCatResource capturedTopCatResource in this.fAllCapturedTreeNodesTopCatResourcesList)
         {
            ITopCatResource toBeRemovedTopCatResource = null;
            foreach (ITopCatResource loadedResource in allLoadedTreeNodesTopCatResourcesList)
            {
               if (loadedResource.Equals(capturedTopCatResource))
               {
                  // The map holds only non-null parent ids, so the ContainsKey lookup is reached
                  // only for nodes with a container.
                  if (capturedTopCatResource.ReferenceContainer != null && mapCapturedParentIDToCapturedChildren.ContainsKey(capturedTopCatResource.ReferenceContainerId))
                  {
                     List<ITopCatResource> capturedSiblings = mapCapturedParentIDToCapturedChildren[capturedTopCatResource.ReferenceContainerId];
                     // Example: two identical buttons under one panel both equal the loaded entry,
                     // giving a count of 2. Neither button takes it, and it stays unresolved.
                     if (capturedSiblings.FindAll(x => loadedResource.Equals(x)).Count > 1)
                     {
                        continue;
                     }
                  }

                  toBeRemovedTopCatResource = loadedResource;
                  capturedTopCatResource.Checked = true;
                  // The captured TcxID must be read before it is overwritten two steps later. The
                  // pair is recorded only when the loaded TcxID holds a property.
                  if (PropertyValidator.DoesContainProperty(loadedResource.TcxID))
                  {
                     this.MapPropertyResolvedTcxId.Add(new KeyValuePair<string, string>(capturedTopCatResource.TcxID, loadedResource.TcxID));
                  }

                  capturedTopCatResource.TcxID = loadedResource.TcxID;
                  capturedTopCatResource.Name = loadedResource.Name;
                  capturedTopCatResource.AutomationId = loadedResource.AutomationId;
                  capturedTopCatResource.ClassName = loadedResource.ClassName;

                  // To populate MacroHashTable
                  this.ExtractAndCountMacrosInSearchProperty(loadedResource.TcxID);
                  this.ExtractAndCountMacrosInSearchProperty(loadedResource.Name);
                  this.ExtractAndCountMacrosInSearchProperty(loadedResource.AutomationId);
                  this.ExtractAndCountMacrosInSearchProperty(loadedResource.ClassName);

                  // Counted again with the edited resources when the user edits a node.
                  this.fUpdatedTopcatResource.Add(capturedTopCatResource);

                  break;
               }
            }

            // Removal waits until the inner loop ends, because changing a List while enumerating
            // it throws InvalidOperationException.
            if (toBeRemovedTopCatResource != null)
            {
               allLoadedTreeNodesTopCatResourcesList.Remove(toBeRemovedTopCatResource);
            }
         }
      }

      /// <summary>
      /// Groups captured resources by parent id. Resources with a null id, such as the capture
      /// root, are left out.
      /// </summary>
      private Dictionary<string, List<ITopCatResource>> GetMapCapturedParentIDToCapturedChildren()
      {
         var retValue = new Dictionary<string, List<ITopCatResource>>();
         foreach (ITopCatResource topCatResource in this.fAllCapturedTreeNodesTopCatResourcesList)
         {
            if (topCatResource.ReferenceContainerId != null)
            {
               if (!retValue.ContainsKey(topCatResource.ReferenceContainerId))
               {
                  retValue[topCatResource.ReferenceContainerId] = new List<ITopCatResource>();
               }

               retValue[topCatResource.ReferenceContainerId].Add(topCatResource);
            }
         }

         return retValue;
      }

      /// <summary>
      /// Extract Macros Information from the searchProperty
      /// </summary>
      /// <param name="text"> SearchProperty in the TreeNode</param>
      private void ExtractAndCountMacrosInSearchProperty(string text)
      {
         // Null text adds nothing, but MacroCount is still refreshed.
         if (text != null)
         {
            // Lower-cased, so properties differing only in case count once. For example, "Foo" and
            // "foo" give a count of 1.
            string macro = PropertyValidator.GetTopCatProperty(text).ToLower();
            if (!string.IsNullOrEmpty(macro) && !this.fTopcatSearchPropertyMacro.ContainsKey(macro))
            {
               this.fTopcatSearchPropertyMacro.Add(macro, macro);
            }
         }

         this.MacroCount = this.fTopcatSearchPropertyMacro.Count;
      }

      public event DuplicateTcxIdCountUpdateDelegate DuplicateTcxIdCountUpdateEvent;

      public event CaptureStatusMessageDelegate CaptureStatusMessageEvent;

      public CaptureMode CheckUICaptureMode(Point mouseCordinates)
      {
         // Coordinates are truncated toward zero; for example, 10.7 becomes 10.
         return this.UnmanagedWalkerRemoteObject.GetSupportedUICaptureMode(new System.Drawing.Point((int)mouseCordinates.X, (int)mouseCordinates.Y));
      }

      /// <summary>
      /// System.Timers.Timer raises Elapsed on a thread-pool thread, so CaptureStatusMessageEvent
      /// handlers can run off the UI thread here.
      /// </summary>
      private void NodeCountCheckTimer_Tick(object sender, EventArgs e)
      {
         // The reported time covers only the GetNodeCount round trip.
         DateTime startTime = DateTime.Now;
         int nodeCount = this.UnmanagedWalkerRemoteObject.GetNodeCount();
         this.RaiseCaptureStatusMessageEvent(Common.Properties.Resources.MessageOnCaptureStatusMessageEventUITreeWalk, nodeCount + Common.Properties.Resources.MessageOnCaptureStatusMessageEventStatus, (DateTime.Now - startTime).TotalSeconds.ToString());
      }

      private AutomationTreeNode GetUiAutomationTree(Point mouseCordinates)
      {
         // Any failure is shown and then null is returned, so callers must handle null.
         AutomationTreeNode automationTreenode = null;
         try
         {
            bool showDepthNotification;
            automationTreenode = this.UnmanagedWalkerRemoteObject.GetUiTreeFromCoordinates(
               new System.Drawing.Point((int)mouseCordinates.X, (int)mouseCordinates.Y),
               this.MaxDepthForSearchingUITree,
               out showDepthNotification);

            // Show depth reached in UI heirarchy
            this.ShowDepthNotification = showDepthNotification;
         }
         catch (Exception exception)
         {
            MessageBox.Show(exception.Message);
         }

         return automationTreenode;
      }

      // re generate the TcxIDs in case the user switches to legacy format. Don't use a standard command here because we don't know if it can be re executed without side effects.
      private void GenerateReadableTcxIds()
      {
         foreach (ITopCatResource topCatResource in this.fAllCapturedTreeNodesTopCatResourcesList)
         {
            if (!topCatResource.HasUserModifiedId)
            {
               // IDs the user changed are kept in either format.
               topCatResource.TcxID = this.UseLegacyControlIDFormat ? new ReadableIdLegacy(topCatResource).ReadableId : new ReadableIdImproved(topCatResource).ReadableId;
            }
         }

         // Duplicate labels come before indexes. With false, an index suffix is also appended to
         // the TcxID of identical siblings.
         if (this.IsSmartNamingAndIndexingEnabled)
         {
            this.MessageAndAddDuplicateNodesLabel();
            this.MessageAndAddIndexes(false);
         }
      }

      public void MessageAndAddDuplicateNodesLabel()
      {
         var sw = Stopwatch.StartNew();
         this.RaiseCaptureStatusMessageEvent(Common.Properties.Resources.MessageOnCaptureStatusMessageEventUniqueTcxId, Common.Properties.Resources.MessageOnCaptureStatusMessageEventDoingStatus, string.Empty);
         this.AddDuplicateNodesLabelToDuplicateTcxIDs(this.fAllCapturedTreeNodesTopCatResourcesList);
         sw.Stop();

         this.RaiseCaptureStatusMessageEvent(Common.Properties.Resources.MessageOnCaptureStatusMessageEventUniqueTcxId, Common.Properties.Resources.MessageOnCaptureStatusMessageEventDoneStatus, sw.Elapsed.TotalSeconds.ToString());
      }

      /// <summary>
      /// True recomputes Index only. False also appends that index to the TcxIDs.
      /// </summary>
      public void MessageAndAddIndexes(bool needToReIndex)
      {
         var sw = Stopwatch.StartNew();
         this.RaiseCaptureStatusMessageEvent(Common.Properties.Resources.MessageOnCaptureStatusMessageEventCreateIndexes, Common.Properties.Resources.MessageOnCaptureStatusMessageEventDoingStatus, string.Empty);
         // CreateParentToChildrenMap first resets every Index to -1, so nodes without identical
         // siblings end at -1.
         Dictionary<string, List<ITopCatResource>> parentToChildrenMapForIndexing = CreateParentToChildrenMap(this.fAllCapturedTreeNodesTopCatResourcesList);
         this.AddIndexesToIdenticalUITreeNodes(parentToChildrenMapForIndexing, needToReIndex);
         sw.Stop();

         this.RaiseCaptureStatusMessageEvent(Common.Properties.Resources.MessageOnCaptureStatusMessageEventCreateIndexes, Common.Properties.Resources.MessageOnCaptureStatusMessageEventDoneStatus, sw.Elapsed.TotalSeconds.ToString());
      }

      private void AddDuplicateNodesLabelToDuplicateTcxIDs(ObservableCollection<ITopCatResource> allCapturedTopCatResourcesList)
      {
         var allTreeNodesForDuplicateLabel = new Dictionary<string, List<ITopCatResource>>();

         foreach (ITopCatResource topCatResource in allCapturedTopCatResourcesList)
         {
            // In legacy format the control-type suffix is added only after this step, so the type
            // is part of the key. For example, TcxID "OK" gives the keys "OKButton" and "OKText",
            // which are not duplicates.
            string key = this.UseLegacyControlIDFormat ? topCatResource.TcxID + topCatResource.ControlType : topCatResource.TcxID;

            if (!allTreeNodesForDuplicateLabel.ContainsKey(key))
            {
               allTreeNodesForDuplicateLabel[key] = new List<ITopCatResource>();
            }

            allTreeNodesForDuplicateLabel[key].Add(topCatResource);
         }

         foreach (KeyValuePair<string, List<ITopCatResource>> item in allTreeNodesForDuplicateLabel)
         {
            // Only groups of two or more are labelled. Numbering starts at 0 in capture order, so
            // three nodes get 0, 1 and 2, the first included.
            if (item.Value.Count > 1)
            {
               for (int iUnmatchedNodeCounter = 0; iUnmatchedNodeCounter < item.Value.Count; iUnmatchedNodeCounter++)
               {
                  ITopCatResource unMatchedtree = item.Value[iUnmatchedNodeCounter];

                  IReadableId readableId = this.UseLegacyControlIDFormat ?
                     new ReadableIdLegacy(unMatchedtree.TcxID) :
                     (IReadableId)new ReadableIdImproved(unMatchedtree.TcxID);
                  unMatchedtree.TcxID = readableId.AppendIndexInDuplicateLabelFormat(iUnmatchedNodeCounter);
               }
            }
         }
      }

      /// <summary>
      /// It Eliminate duplicate child nodes for unresolved match and adds index
      /// </summary>
      private void AddIndexesToIdenticalUITreeNodes(Dictionary<string, List<ITopCatResource>> parentToChildrenMapForIndexing, bool needToReIndex)
      {
         // Works per parent. Siblings are grouped by SearchPropertyComboId, and each group of two
         // or more is indexed. Nodes under different parents are never compared.
         foreach (KeyValuePair<string, List<ITopCatResource>> tree in parentToChildrenMapForIndexing)
         {
            var identicalSiblingsDict = new Dictionary<string, List<ITopCatResource>>();

            foreach (ITopCatResource child in tree.Value)
            {
               string key = child.SearchPropertyComboId;
               if (!identicalSiblingsDict.ContainsKey(key))
               {
                  identicalSiblingsDict[key] = new List<ITopCatResource>();
               }

               identicalSiblingsDict[key].Add(child);
            }

            foreach (var duplicateNode in identicalSiblingsDict.Where(child => child.Value.Count > 1))
            {
               ITopCatResource duplicateControl = duplicateNode.Value.First();

               // Candidates are every sibling that IsDuplicateMatch accepts against the group's
               // first member. Index is a node's position in this list.
               List<ITopCatResource> identicalMatches = (from resource in tree.Value
                                                                 where duplicateControl.IsDuplicateMatch(resource)
                                                                 select resource).ToList();

               foreach (ITopCatResource identicalMatch in identicalMatches)
               {
                  for (int iUnmatchedTreeCounter = 0; iUnmatchedTreeCounter < duplicateNode.Value.Count; iUnmatchedTreeCounter++)
                  {
                     if (identicalMatch.Equals(duplicateNode.Value[iUnmatchedTreeCounter]))
                     {
                        ITopCatResource nodeToUpdate = duplicateNode.Value[iUnmatchedTreeCounter];
                        nodeToUpdate.Index = identicalMatches.IndexOf(nodeToUpdate);
                        if (!needToReIndex)
                        {
                           // The TcxID suffix is the node's position within its group, which can
                           // differ from Index when IsDuplicateMatch accepts siblings outside the
                           // group.
                           nodeToUpdate.TcxID = this.UseLegacyControlIDFormat ?
                              new ReadableIdLegacy(nodeToUpdate.TcxID).AppendIndex(iUnmatchedTreeCounter) :
                              new ReadableIdImproved(nodeToUpdate.TcxID).AppendIndex(iUnmatchedTreeCounter);
                        }
                     }
                  }
               }
            }
         }
      }

      private static Dictionary<string, List<ITopCatResource>> CreateParentToChildrenMap(ObservableCollection<ITopCatResource> topCatResourceList)
      {
         var retValue = new Dictionary<string, List<ITopCatResource>>();

         foreach (ITopCatResource rsrc in topCatResourceList)
         {
            // Reset happens for every resource, including those with no parent, which are not
            // indexed further.
            rsrc.Index = -1;  // reset all indices
            string key = rsrc.ReferenceContainerId;
            if (!string.IsNullOrEmpty(key))
            {
               if (!retValue.ContainsKey(key))
               {
                  retValue[key] = new List<ITopCatResource>();
               }

               retValue[key].Add(rsrc);
            }
         }

         return retValue;
      }

      private void CheckForDuplicateTcxIDs()
      {
         DateTime startTime = DateTime.Now;
         this.RaiseCaptureStatusMessageEvent(Common.Properties.Resources.MessageOnCaptureStatusMessageEventCheckDupTcxId, Common.Properties.Resources.MessageOnCaptureStatusMessageEventDoingStatus, string.Empty);
         // Replaced on every check.
         this.fTopcatTcxIdMacro = new Dictionary<string, string>();

         var allTreeNodesForDuplicateId = new Dictionary<string, List<ITopCatResource>>();

         foreach (ITopCatResource topCatResource in this.fAllCapturedTreeNodesTopCatResourcesList)
         {
            // Cleared first so a node that is no longer duplicated loses the flag.
            topCatResource.HasDuplicateTcxID = false;

            // TcxID must not be null here, because Dictionary throws on a null key.
            if (!allTreeNodesForDuplicateId.ContainsKey(topCatResource.TcxID))
            {
               allTreeNodesForDuplicateId[topCatResource.TcxID] = new List<ITopCatResource>();
            }

            allTreeNodesForDuplicateId[topCatResource.TcxID].Add(topCatResource);
         }

         foreach (KeyValuePair<string, List<ITopCatResource>> item in allTreeNodesForDuplicateId)
         {
            // Compares the exact TcxID, with no control type, unlike the labelling step.
            if (item.Value.Count > 1)
            {
               foreach (ITopCatResource duplicateTopCatResource in item.Value)
               {
                  duplicateTopCatResource.HasDuplicateTcxID = true;
               }
            }
         }

         // Fires only after every flag is updated, so handlers reading DuplicateNodeCount see the
         // final value.
         if (this.DuplicateTcxIdCountUpdateEvent != null)
         {
            this.DuplicateTcxIdCountUpdateEvent();
         }

         this.RaiseCaptureStatusMessageEvent(Common.Properties.Resources.MessageOnCaptureStatusMessageEventCheckDupTcxId, Common.Properties.Resources.MessageOnCaptureStatusMessageEventDoneStatus, (DateTime.Now - startTime).TotalSeconds.ToString());
      }

      private void RaiseCaptureStatusMessageEvent(string step, string status, string time)
      {
         if (this.CaptureStatusMessageEvent != null)
         {
            this.CaptureStatusMessageEvent(step, status, time);
         }
      }

      public void ManagedCaptureFromUI(AutomationElement rootElement)
      {
         // New nodes are appended to the captured list without clearing it. ID generation and
         // duplicate checks then run across everything captured.
         var startTime = DateTime.Now;
         var rootnode = new UINodeDataModel { CurrentTopCatResource = new TopCatResource(rootElement) };
         this.fAllCapturedTreeNodesTopCatResourcesList.Add(rootnode.CurrentTopCatResource);

         rootnode.CurrentTopCatResource.ProviderType = UITechnology.MicrosoftUIAutomation11.ToString();

         // Reset the Flag for New UI tree
         this.ShowDepthNotification = false;
         this.CaptureUIWalkElementsManaged(rootElement, rootnode, this.MaxDepthForSearchingUITree);
         this.RaiseCaptureStatusMessageEvent(Common.Properties.Resources.MessageOnCaptureStatusMessageEventUITreeWalk, this.fAllCapturedTreeNodesTopCatResourcesList.Count + Common.Properties.Resources.MessageOnCaptureStatusMessageEventStatus, (DateTime.Now - startTime).TotalSeconds.ToString());
         // Order matters: IDs, then the legacy control-type suffix, then the duplicate check, then
         // display.
         this.GenerateReadableTcxIds();

         if (this.UseLegacyControlIDFormat)
         {
            ReadableIdLegacy.AppendControlTypeToTcxID(this.fAllCapturedTreeNodesTopCatResourcesList);
         }

         this.CheckForDuplicateTcxIDs();

         this.RaiseCaptureStatusMessageEvent(Common.Properties.Resources.MessageOnCaptureStatusMessageEventUITreeDisplay, Common.Properties.Resources.MessageOnCaptureStatusMessageEventDoingStatus, string.Empty);

         // fill tree view for regular rendering
         foreach (ITopCatResource topCatResource in this.fAllCapturedTreeNodesTopCatResourcesList)
         {
            // TreeNodes is flat, with one wrapper per captured resource. The hierarchy lives in
            // rootnode.Children.
            this.TreeNodes.Add(new UINodeDataModel { CurrentTopCatResource = topCatResource });
         }

         if (this.TreeDataModelNewRootNodeAddEvent != null)
         {
            this.TreeDataModelNewRootNodeAddEvent(rootnode);
         }

         this.OnPropertyChanged(() => this.TreeNodes);
      }

      /// <summary>
      /// Recursively captures the UI heirarchy
      /// </summary>
      /// <param name="rootElement">The root node from windows automation framwork arised from the mouse cordinates</param>
      /// <param name="treeNode">The Windows automation element</param>
      /// <param name="depthLevel">depth level upto which search should go</param>
      private void CaptureUIWalkElementsManaged(AutomationElement rootElement, UINodeDataModel treeNode, int depthLevel)
      {
         // get first child of each node recursively
         AutomationElement firstSiblingForTreeWalk = TreeWalker.RawViewWalker.GetFirstChild(rootElement);
         // Post-decrement. With MaxDepthForSearchingUITree 1, the root's children are captured and
         // called with 0. Their children are skipped, and a child is highlighted if it has any.
         if (depthLevel-- > 0)
         {
            // Display the ControlType and Classname information from the UI tree captured
            Console.WriteLine("{0},{1},{2}", depthLevel, rootElement.Current.ControlType.ProgrammaticName, rootElement.Current.ClassName);
            while (firstSiblingForTreeWalk != null)
            {
               ITopCatResource topCatResource = new TopCatResource(firstSiblingForTreeWalk) { ReferenceContainer = treeNode.CurrentTopCatResource };
               var currentNode = new UINodeDataModel { CurrentTopCatResource = topCatResource };
               this.fAllCapturedTreeNodesTopCatResourcesList.Add(topCatResource);

               this.RaiseCaptureStatusMessageEvent(Common.Properties.Resources.MessageOnCaptureStatusMessageEventUITreeWalk, this.fAllCapturedTreeNodesTopCatResourcesList.Count + Common.Properties.Resources.MessageOnCaptureStatusMessageEventStatus, string.Empty);

               currentNode.CurrentTopCatResource.ProviderType = UITechnology.MicrosoftUIAutomation11.ToString();

               // add all its siblings in the current level in tree cache
               treeNode.Children.Add(currentNode);

               // continue walking the next child in the recursive loop
               this.CaptureUIWalkElementsManaged(firstSiblingForTreeWalk, currentNode, depthLevel);

               // move a step ahead for the next sibling walk
               firstSiblingForTreeWalk = TreeWalker.RawViewWalker.GetNextSibling(firstSiblingForTreeWalk);
            }
         }
         else
         {
            // The first child was fetched before the depth test so that this branch can tell
            // whether anything was cut off.
            if (firstSiblingForTreeWalk != null)
            {
               this.ShowDepthNotification = true;
               treeNode.HighlightIfDepthHits = true;
            }
         }
      }

      /// <summary>
      /// Unamanaged calls to UI Automation from Root to child nodes
      /// </summary>
      /// <param name="rootElement">The root node from windows automation framwork arised from the mouse cordinates</param>
      public void UnmanagedCaptureFromUI(IUIAutomationElement rootElement, Point mouseCordinates)
      {
         // Reset the ShowResoultion flag for New UI tree
         this.ShowDepthNotification = false;

         // Polls the walker's node count every 5 ms while the remote walk blocks this thread.
         var timer = new Timer { Interval = 5 };
         timer.Elapsed += this.NodeCountCheckTimer_Tick;

         var uiTreeNode = new UINodeDataModel { CurrentTopCatResource = new TopCatResource(rootElement) };
         this.fAllCapturedTreeNodesTopCatResourcesList.Add(uiTreeNode.CurrentTopCatResource);

         timer.Start();
         System.Threading.Thread.Sleep(10);

         AutomationTreeNode uiAutomationTree = this.GetUiAutomationTree(mouseCordinates);

         // An Elapsed already dispatched can still run after Stop, so a late status message may
         // follow.
         timer.Stop();

         // The root is created from rootElement, but the tree hung under it comes from the walker
         // at mouseCordinates.
         uiTreeNode.CurrentTopCatResource.ProviderType = UITechnology.MicrosoftUIAutomationAPI.ToString();

         // A failed walk has been reported and leaves the root alone.
         if (uiAutomationTree != null)
         {
            // The walker applies MaxDepthForSearchingUITree, so this conversion walks whatever
            // depth was returned.
            this.CaptureUIWalkElementsUnmanaged(rootElement, uiAutomationTree, uiTreeNode);
         }

         this.GenerateReadableTcxIds();

         if (this.UseLegacyControlIDFormat)
         {
            ReadableIdLegacy.AppendControlTypeToTcxID(this.fAllCapturedTreeNodesTopCatResourcesList);
         }

         this.CheckForDuplicateTcxIDs();

         this.RaiseCaptureStatusMessageEvent(Common.Properties.Resources.MessageOnCaptureStatusMessageEventUITreeDisplay, Common.Properties.Resources.MessageOnCaptureStatusMessageEventDoingStatus, string.Empty);
         foreach (ITopCatResource topCatResource in this.fAllCapturedTreeNodesTopCatResourcesList)
         {
            this.TreeNodes.Add(new UINodeDataModel { CurrentTopCatResource = topCatResource });
         }

         if (this.TreeDataModelNewRootNodeAddEvent != null)
         {
            this.TreeDataModelNewRootNodeAddEvent(uiTreeNode);
         }

         this.OnPropertyChanged(() => this.TreeNodes);
      }

      /// <summary>
      /// Converts the AutomationTreeNode to the TopCatResource
      /// </summary>
      /// <param name="rootElement">UIAUtomation root element returned from mouse cordinates</param>
      /// <param name="automationTreeNode">AutomationTreenode generated from COM walker</param>
      /// <param name="treeNode">The Parent Node under which the Tree has to grow</param>
      private void CaptureUIWalkElementsUnmanaged(IUIAutomationElement rootElement, AutomationTreeNode automationTreeNode, UINodeDataModel treeNode)
      {
         // Used only for console output.
         string strControlType = Common.Common.ConvertAutomationComControlIdToControlType(rootElement.CurrentControlType).ToString();
         Console.WriteLine(strControlType + "," + rootElement.CurrentClassName);

         foreach (AutomationTreeNode childNode in automationTreeNode.Children)
         {
            ITopCatResource topCatResource = new TopCatResource(childNode.UiAutomationElement) { ReferenceContainer = treeNode.CurrentTopCatResource, UIAutomationElement = childNode.UiAutomationElement };

            var currentNode = new UINodeDataModel { CurrentTopCatResource = topCatResource };
            this.fAllCapturedTreeNodesTopCatResourcesList.Add(topCatResource);

            currentNode.CurrentTopCatResource.ProviderType = UITechnology.MicrosoftUIAutomationAPI.ToString();
            // The depth flag comes from the remote walker for each node.
            currentNode.HighlightIfDepthHits = childNode.HighlightIfDepthHits;
            treeNode.Children.Add(currentNode);

            // Recurses only into nodes that have children, and passes the child's own element
            // along for its console line.
            if (childNode.Children.Count != 0)
            {
               this.CaptureUIWalkElementsUnmanaged(childNode.UiAutomationElement, childNode, currentNode);
            }
         }
      }
   }
}
