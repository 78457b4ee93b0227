namespace GoldenEye.View
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls.Primitives;
    using System.Windows.Threading;

    using GoldenEye.Common;
    using GoldenEye.Model;
    using GoldenEye.Model.Interface;
    using GoldenEye.Model.LegacyXmlTCC;
    using GoldenEye.Unmanaged;
    using GoldenEye.ViewModel;

    using interop.UIAutomationCore;

    using Microsoft.Win32;

    /// <summary>
    /// Hosts the controls of the view and joins them to the model. In hover mode the element under the
    /// mouse is shown and outlined; pressing Ctrl captures its top-level window.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Virtual-key code of the Ctrl key, polled on every hover tick to start a capture.
        /// </summary>
        private const int VirtualKeyControl = 0x11;

        private readonly ITreeDataModel fModel;
        private readonly IUIAutomation fAutomation;
        private readonly CaptureProgressWindowViewModel fCaptureProgressWindowViewModel;
        /// <summary>
        /// Start and Stop drive this timer, and a capture stops it. After a capture, Start must be
        /// pressed again.
        /// </summary>
        private readonly DispatcherTimer fHoverTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
        private Rectangle fOutline;

        public MainWindow(ITreeDataModel model, IUIAutomation automation)
        {
            this.InitializeComponent();
            this.fModel = model;
            this.fAutomation = automation;
            this.fCaptureProgressWindowViewModel = new CaptureProgressWindowViewModel(model);
            this.DataContext = model;

            var buttons = this.buttonPanel;
            var tree = this.capturedTree;
            // Managed is the default. Capture takes the unmanaged path only when rbUnManaged is
            // checked.
            buttons.rbManaged.IsChecked = true;
            buttons.txtDepth.Text = model.MaxDepthForSearchingUITree.ToString();
            buttons.txtDepth.TextChanged += (sender, e) =>
            {
                int depth;
                // Text that does not parse as an int leaves the model's depth at its last valid
                // value.
                if (int.TryParse(buttons.txtDepth.Text, out depth))
                {
                    model.MaxDepthForSearchingUITree = depth;
                }
            };
            buttons.autoResolvedTcxIdMacroListControl1.listView1.ItemsSource = model.MapPropertyResolvedTcxId;
            buttons.btnStart.Click += (sender, e) => this.fHoverTimer.Start();
            buttons.btnStop.Click += (sender, e) =>
            {
                this.fHoverTimer.Stop();
                this.Outline(Rect.Empty);
            };
            buttons.btnSave.Click += this.BtnSave_Click;
            buttons.btnLoad.Click += this.BtnLoad_Click;
            buttons.btnSwitchIDFormat.Click += (sender, e) => model.SwitchIDFormat();
            buttons.btnClear.Click += (sender, e) => model.Clear();
            buttons.btnReIndex.Click += (sender, e) => model.ReIndexNode();
            buttons.btnCheckAll.Click += (sender, e) => model.CheckUncheckAll(true);
            buttons.btnUncheckAll.Click += (sender, e) => model.CheckUncheckAll(false);
            tree.btnNext.Click += (sender, e) => this.SelectMatch(true);
            tree.btnPrevious.Click += (sender, e) => this.SelectMatch(false);
            tree.treeView1.SelectedItemChanged += (sender, e) =>
            {
                var selected = tree.treeView1.SelectedItem as UITreeNodeControlViewModel;
                // When the selection is cleared, both panels get a null DataContext.
                tree.chooseSearchPropertiesControl1.DataContext = selected == null ? null : selected.Node;
                this.statusPanel.DataContext = tree.chooseSearchPropertiesControl1.DataContext;
            };
            this.fHoverTimer.Tick += this.HoverTimer_Tick;

            // Raised on the capture's thread too; there the counts are refreshed once the capture is done.
            model.TreeDataModelNewRootNodeAddEvent += root => this.Dispatcher.Invoke(() => tree.treeView1.Items.Add(new UITreeNodeControlViewModel(root, this.Outline)));
            // This handler touches the controls directly, so the event must be raised on the UI
            // thread.
            model.TreeDataModelClearedEvent += () =>
            {
                tree.treeView1.Items.Clear();
                this.unresolvedSymbols.textBlock1.Text = string.Empty;
            };
            model.TopCatMacroCountChangedEvent += this.RefreshCounts;
            model.DuplicateTcxIdCountUpdateEvent += () =>
            {
                // A count change raised off the UI thread is skipped here. The counts are
                // refreshed when Capture finishes, or on the next button click.
                if (this.Dispatcher.CheckAccess())
                {
                    this.RefreshCounts();
                }
            };
            // Click bubbles up from every button in the window. So this runs after the button's
            // own handler and shows the counts that handler left.
            this.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) => this.RefreshCounts()));
            this.RefreshCounts();
        }

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out System.Drawing.Point point);

        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int virtualKey);

        /// <summary>
        /// Pre-order: a node comes before its children, and siblings keep their order.
        /// </summary>
        private static IEnumerable<UITreeNodeControlViewModel> Flatten(UITreeNodeControlViewModel node)
        {
            return new[] { node }.Concat(node.Children.SelectMany(Flatten));
        }

        private void HoverTimer_Tick(object sender, EventArgs e)
        {
            System.Drawing.Point cursor;
            GetCursorPos(out cursor);
            AutomationElement element = AutomationElement.FromPoint(new Point(cursor.X, cursor.Y));
            AutomationElement window = element;
            AutomationElement parent;
            // Climbs to the ancestor just below the desktop root. If the element has no parent, or
            // its parent is the root, the element itself is taken as the window.
            while ((parent = TreeWalker.RawViewWalker.GetParent(window)) != null && parent != AutomationElement.RootElement)
            {
                window = parent;
            }

            // Overwrites the selected node's data in the status panel with the hovered element.
            this.statusPanel.DataContext = new UINodeDataModel { CurrentTopCatResource = new TopCatResource(element) };
            this.statusPanel.txtWindowName.Text = window.Current.Name;
            this.Outline(element.Current.BoundingRectangle);
            // GetAsyncKeyState sets the high bit while the key is down, which makes the short
            // negative.
            if (GetAsyncKeyState(VirtualKeyControl) < 0)
            {
                // The timer is stopped first so no later tick can start a second capture while
                // this one awaits.
                this.fHoverTimer.Stop();
                this.Outline(Rect.Empty);
                this.Capture(cursor, window);
            }
        }

        /// <summary>
        /// Captures the top-level window at the point, managed or unmanaged as the radio buttons say,
        /// showing the status messages meanwhile.
        /// </summary>
        private async void Capture(System.Drawing.Point cursor, AutomationElement window)
        {
            var point = new Point(cursor.X, cursor.Y);
            if (this.fModel.CheckUICaptureMode(point) == CaptureMode.None)
            {
                return;
            }

            // One view model serves every capture, so the previous capture's messages are dropped
            // here.
            this.fCaptureProgressWindowViewModel.ListOfStatusMessages.Clear();
            var progress = new CaptureProgressWindow(this.fCaptureProgressWindowViewModel) { Owner = this };
            progress.Show();
            if (this.buttonPanel.rbUnManaged.IsChecked == true)
            {
                // The root is found on the UI thread. Only the walk itself runs on the thread
                // pool.
                IUIAutomationElement root = UnmanagedWalker.GetTopLevelWindow(this.fAutomation, cursor);
                await Task.Run(() => this.fModel.UnmanagedCaptureFromUI(root, point));
            }
            else
            {
                await Task.Run(() => this.fModel.ManagedCaptureFromUI(window));
            }

            // The await resumes on the dispatcher, so the window and the counts are touched on the
            // UI thread.
            progress.Close();
            this.RefreshCounts();
        }

        /// <summary>
        /// At most one outline is open at a time. Rect.Empty closes it and opens none.
        /// </summary>
        private void Outline(Rect boundingRectangle)
        {
            if (this.fOutline != null)
            {
                this.fOutline.Close();
            }

            this.fOutline = boundingRectangle.IsEmpty ? null : new Rectangle(boundingRectangle);
            if (this.fOutline != null)
            {
                this.fOutline.Show();
            }
        }

        /// <summary>
        /// Selects the next or previous node whose TcxID holds the search text, going round the tree.
        /// </summary>
        private void SelectMatch(bool next)
        {
            List<UITreeNodeControlViewModel> nodes = this.capturedTree.treeView1.Items.Cast<UITreeNodeControlViewModel>().SelectMany(Flatten).ToList();
            // -1 when no node is selected.
            int current = nodes.FindIndex(node => node.IsSelected);
            // The search wraps round and checks the current node last. With 5 nodes and current 2,
            // next tries 3,4,0,1,2 and previous tries 1,0,4,3,2. With none selected, next tries
            // 0..4 and previous tries 4..0.
            IEnumerable<UITreeNodeControlViewModel> order = next ?
                nodes.Skip(current + 1).Concat(nodes.Take(current + 1)) :
                nodes.Take(current).Reverse().Concat(nodes.Skip(current).Reverse());
            // Contains is ordinal and case-sensitive. An empty search text matches every node, so
            // the selection just moves by one.
            UITreeNodeControlViewModel match = order.FirstOrDefault(node => node.Node.TcxID.Contains(this.capturedTree.textBox2.Text));
            if (match != null)
            {
                match.IsSelected = true;
            }
        }

        private void RefreshCounts()
        {
            this.txtCounts.Text = string.Format("Nodes: {0}   Checked: {1}   Duplicate TcxIDs: {2}", this.fModel.TotalNodeCount, this.fModel.CheckedNodeCount, this.fModel.DuplicateNodeCount);
            this.buttonPanel.autoResolvedTcxIdMacroListControl1.textBlock1.Text = "Macros: " + this.fModel.MacroCount;
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog { Filter = "UI map (*.xml)|*.xml" };
            if (dialog.ShowDialog(this) == true)
            {
                // The model returns the saved length in bytes.
                this.statusBar.txtSize.Text = this.fModel.SaveGoldenEyeXml(dialog.FileName) + " bytes";
            }
        }

        private void BtnLoad_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "UI map (*.xml)|*.xml" };
            if (dialog.ShowDialog(this) == true)
            {
                try
                {
                    this.fModel.LoadGoldenEyeXml(dialog.FileName);
                }
                catch (GoldenEyeException exception)
                {
                    MessageBox.Show(this, exception.Message, "Load");
                }

                // Runs even after a failed load and lists whatever unresolved nodes the model
                // holds.
                this.unresolvedSymbols.textBlock1.Text = string.Join(Environment.NewLine, this.fModel.LoadedUnresolvedTreeNodes.Select(node => node.TcxID));
            }
        }

        private void BtnAbout_Click(object sender, RoutedEventArgs e)
        {
            new AboutGoldenEye { Owner = this }.ShowDialog();
        }
    }
}
