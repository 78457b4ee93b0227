/*
 * Code-behind for a user control whose only logic is building its XAML-defined content when
 * constructed.
 */
namespace GoldenEye.View
{
    using System.Windows.Controls;

    public partial class AutoResolvedTcxIdMacroListControl : UserControl
    {
        public AutoResolvedTcxIdMacroListControl()
        {
            this.InitializeComponent();
        }
    }
}
