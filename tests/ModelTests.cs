// Every TreeDataModel hears the static rename and edit events of all nodes: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GoldenEye.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation;
    using System.Xml.Linq;

    using GoldenEye.Common;

    using GoldenEye.Model;
    using GoldenEye.Model.Interface;

    using Xunit;

    using Resources = GoldenEye.Common.Properties.Resources;

    public class ModelTests
    {
        static ModelTests()
        {
            // A static constructor runs before any instance is made, so the path is set before the
            // model field below is created.
            Environment.SetEnvironmentVariable("GOLDENEYE_DESKTOP", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Desktop.xml"));
        }

        private static readonly XNamespace Tcx = "http://tools.example/topcat/schemas/framework";

        private static readonly XNamespace Gui = "http://tools.example/topcat/schemas/tools/gui-automation";

        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with its own model.
        /// </summary>
        private TreeDataModel model = new TreeDataModel();

        private IUINodeDataModel root;

        internal static IEnumerable<IUINodeDataModel> All(IUINodeDataModel node)
        {
            return new[] { node }.Concat(node.Children.SelectMany(All));
        }

        /// <summary>
        /// Returns the root node from the last root-added event, or null if no such event was
        /// raised.
        /// </summary>
        private IUINodeDataModel Capture(TreeDataModel treeDataModel)
        {
            IUINodeDataModel captured = null;
            treeDataModel.TreeDataModelNewRootNodeAddEvent += node => captured = node;
            // The depth flags asserted in the first test rest on this limit of 2.
            treeDataModel.MaxDepthForSearchingUITree = 2;
            AutomationElement window = AutomationElement.FromPoint(new Point(150, 200));
            // Stops when the grandparent is null, which leaves window on a child of the desktop
            // root.
            while (TreeWalker.RawViewWalker.GetParent(TreeWalker.RawViewWalker.GetParent(window)) != null)
            {
                window = TreeWalker.RawViewWalker.GetParent(window);
            }

            treeDataModel.ManagedCaptureFromUI(window);
            return captured;
        }

        private string[] Ids()
        {
            return All(this.root).Select(n => n.TcxID).ToArray();
        }

        [Fact]
        public void ManagedCaptureNamesIndexesAndFlagsTheWindowsNodes()
        {
            var messages = new List<string>();
            this.model.CaptureStatusMessageEvent += (step, status, time) => messages.Add(step);
            this.root = this.Capture(this.model);

            // The IDs come in pre-order, the same order All yields.
            Assert.Equal(new[] { "SaveFileWindow", "fileNameEdit", "VerticalScrollBar", "OkText", "ButtonPanelPane", "OkButton", "Ok1_1Button", "CancelButton" }, this.Ids());
            Assert.Equal(8, this.model.TotalNodeCount);
            // The two Ok buttons get indexes 0 and 1, and Cancel gets -1.
            Assert.Equal(new[] { 0, 1, -1 }, this.root.Children[2].Children.Select(n => n.Index));
            Assert.True(this.root.Children[2].Children[1].HasIndexes);
            Assert.True(this.root.Children[0].Children[0].HighlightIfDepthHits);
            Assert.True(this.model.ShowDepthNotification);
            Assert.Equal(0, this.model.DuplicateNodeCount);
            Assert.Contains("Walking the UI tree", messages);
        }
    
        [Fact]
        public void SavedMapLoadsIntoAFreshCaptureResolvingPropertiesAndListingTheUnmatched()
        {
            this.root = this.Capture(this.model);
            this.model.CheckUncheckAll(true);
            string path = Path.GetTempFileName();
            long length = this.model.SaveGoldenEyeXml(path);
            // The returned length equals the file's size in bytes.
            Assert.Equal(new FileInfo(path).Length, length);

            XDocument map = XDocument.Load(path);
            XElement cancel = map.Descendants(Gui + "Button").Single(e => (string)e.Attribute(Tcx + "ID") == "CancelButton");
            XElement help = new XElement(cancel);
            // Cancel becomes a macro ID matched through its Name ${Action}. The copied Help
            // resource matches no captured node.
            cancel.SetAttributeValue(Tcx + "ID", "${Action}Button");
            SearchProperty(cancel, "Name").Value = "${Action}";
            help.SetAttributeValue(Tcx + "ID", "HelpButton");
            SearchProperty(help, "Name").Value = "Help";
            cancel.AddAfterSelf(help);
            map.Save(path);

            var fresh = new TreeDataModel();
            IUINodeDataModel freshRoot = this.Capture(fresh);
            fresh.LoadGoldenEyeXml(path);

            // The first seven IDs are unchanged, and the last is replaced by the macro ID.
            Assert.Equal(this.Ids().Take(7).Concat(new[] { "${Action}Button" }), All(freshRoot).Select(n => n.TcxID));
            Assert.Equal(8, fresh.CheckedNodeCount);
            // The key is the captured ID and the value is the macro ID that resolved it.
            Assert.Equal(new KeyValuePair<string, string>("CancelButton", "${Action}Button"), fresh.MapPropertyResolvedTcxId.Single());
            Assert.Equal(1, fresh.MacroCount);
            Assert.Equal("HelpButton", fresh.LoadedUnresolvedTreeNodes.Single().TcxID);

            // The children of a node whose TcxID was cleared are saved without their container and load again.
            this.root.TcxID = string.Empty;
            this.model.SaveGoldenEyeXml(path);
            var third = new TreeDataModel();
            this.Capture(third);
            third.LoadGoldenEyeXml(path);
            Assert.Empty(third.LoadedUnresolvedTreeNodes);
        }

        [Fact]
        public void SaveDropsCharactersThatXmlForbidsAndKeepsEveryResource()
        {
            this.root = this.Capture(this.model);
            this.model.CheckUncheckAll(true);
            this.root.Name = "Save\u0001File";
            string path = Path.GetTempFileName();
            this.model.SaveGoldenEyeXml(path);

            XElement resources = XDocument.Load(path).Root.Element(Tcx + "Resources");
            // One resource for each of the 8 checked nodes.
            Assert.Equal(8, resources.Elements().Count());
            Assert.Equal("SaveFile", SearchProperty(resources.Elements().First(), "Name").Value);
        }

        [Fact]
        public void LoadRejectsAFileThatIsNotXmlAndAnIdWithAnInvalidCharacter()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "not a map");
            Assert.Equal(Resources.MessageOnLoadInvalidFile, Assert.Throws<GoldenEyeException>(() => this.model.LoadGoldenEyeXml(path)).Message);

            this.root = this.Capture(this.model);
            this.model.CheckUncheckAll(true);
            this.model.SaveGoldenEyeXml(path);
            // A space makes the ID fail load validation, just as "Ok Button" fails in the
            // validator test.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"CancelButton\"", "\"Cancel Button\""));
            Assert.Equal(Resources.MessageOnLoadFailedWithInvalidCharacters, Assert.Throws<GoldenEyeException>(() => this.model.LoadGoldenEyeXml(path)).Message);
        }

        [Fact]
        public void SwitchIdFormatRenamesAllButUserChosenIdsAndSwitchesBack()
        {
            this.root = this.Capture(this.model);
            string[] legacy = this.Ids();
            // This ID is chosen by the user, so it is kept through both switches.
            this.root.Children[0].TcxID = "FileName";
            this.model.SwitchIDFormat();

            Assert.False(this.model.UseLegacyControlIDFormat);
            Assert.Equal(new[] { "Window_SaveFile", "FileName", "ScrollBar_Vertical", "Text_Ok", "Pane_ButtonPanel", "Button_Ok", "Button_Ok_2_Index1", "Button_Cancel" }, this.Ids());

            this.model.SwitchIDFormat();
            Assert.Equal(legacy.Select(id => id == "fileNameEdit" ? "FileName" : id), this.Ids());
        }

        [Fact]
        public void ReIndexLabelsIdsThatARenameMadeDuplicate()
        {
            this.root = this.Capture(this.model);
            IUINodeDataModel secondOk = this.root.Children[2].Children[1];
            // Both nodes now hold OkButton, so each counts as a duplicate: 2.
            secondOk.TcxID = "OkButton";
            Assert.Equal(2, this.model.DuplicateNodeCount);

            this.model.ReIndexNode();

            // The renamed node takes its Index, 1, as a suffix.
            Assert.Equal("OkButton1", secondOk.TcxID);
            Assert.Equal(1, secondOk.Index);
            Assert.Equal(0, this.model.DuplicateNodeCount);
        }

        [Fact]
        public void CheckAllAndUncheckAllSetEveryNode()
        {
            this.root = this.Capture(this.model);
            this.model.CheckUncheckAll(true);
            Assert.Equal(8, this.model.CheckedNodeCount);
            Assert.True(this.root.Children[2].Children[2].Checked);

            this.model.CheckUncheckAll(false);
            Assert.Equal(0, this.model.CheckedNodeCount);
        }

        [Fact]
        public void ClearEmptiesTheModelAlsoBeforeAnyCapture()
        {
            this.model.Clear();
            var cleared = 0;
            // Subscribed after the first Clear, so the single count comes from the Clear after the
            // capture.
            this.model.TreeDataModelClearedEvent += () => cleared++;
            this.Capture(this.model);

            this.model.Clear();

            Assert.Equal(1, cleared);
            Assert.Equal(0, this.model.TotalNodeCount);
            Assert.Empty(this.model.TreeNodes);
        }

        [Fact]
        public void RenameValidatesTheIdFlagsDuplicatesAndIgnoresTheSameId()
        {
            this.root = this.Capture(this.model);
            IUINodeDataModel text = this.root.Children[1];
            var checks = 0;
            this.model.DuplicateTcxIdCountUpdateEvent += () => checks++;

            // The space and the "!" are dropped, the node becomes checked, and one duplicate check
            // is raised.
            text.TcxID = "Ok Label!";
            Assert.Equal("OkLabel", text.TcxID);
            Assert.True(text.Checked);
            Assert.Equal(1, checks);

            // Setting the same ID again raises no check.
            text.TcxID = "OkLabel";
            Assert.Equal(1, checks);

            text.TcxID = "OkButton";
            Assert.True(text.HasDuplicateTcxID);
            Assert.Equal(2, this.model.DuplicateNodeCount);
        }

        [Fact]
        public void SearchPropertyEditsCountTheirMacros()
        {
            this.root = this.Capture(this.model);
            var raised = 0;
            this.model.TopCatMacroCountChangedEvent += () => raised++;

            this.root.Name = "${Title}";
            this.root.Children[0].AutomationID = "${Title}Box";
            this.root.Children[1].ClassName = "${Style}";

            // Each of the three edits raises the event. The count is 2 because ${Title} is used
            // twice.
            Assert.Equal(3, raised);
            Assert.Equal(2, this.model.MacroCount);
            Assert.Equal("${Title}", this.root.Name);
        }

        [Fact]
        public void ValidatorKeepsLettersDigitsUnderscoresAndProperties()
        {
            // "-", the space and "!" outside ${...} are dropped, while the space inside ${App
            // Name} is kept.
            Assert.Equal("Save_File2${App Name}", PropertyValidator.ValidationForSaveAndRename("Save_File-2 ${App Name}!"));
            Assert.True(PropertyValidator.ValidationForLoad("${App Name}Window_1"));
            Assert.False(PropertyValidator.ValidationForLoad("Ok Button"));
            Assert.True(PropertyValidator.DoesContainProperty("a${b}"));
            Assert.False(PropertyValidator.DoesContainProperty("a${b"));
            // Only the first property is returned. Text with no property gives an empty string.
            Assert.Equal("${b}", PropertyValidator.GetTopCatProperty("a${b}c${d}"));
            Assert.Equal(string.Empty, PropertyValidator.GetTopCatProperty("abc"));
        }

        [Fact]
        public void ComControlTypeIdsConvertToTheirBareNames()
        {
            Assert.Equal("Button", Common.ConvertAutomationComControlIdToControlType(50000));
            Assert.Equal("AppBar", Common.ConvertAutomationComControlIdToControlType(50040));
            // 50041 lies past AppBar, the last id accepted.
            Assert.ThrowsAny<Exception>(() => Common.ConvertAutomationComControlIdToControlType(50041));
        }

        private static XElement SearchProperty(XElement resource, string name)
        {
            return resource.Descendants(Gui + "SearchProperty").Single(p => (string)p.Attribute(Gui + "Name") == name);
        }
    }
}
