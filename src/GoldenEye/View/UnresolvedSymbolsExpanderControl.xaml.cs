/*
 * Expander control for unresolved symbols whose code only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace GoldenEye.View
{
    public partial class UnresolvedSymbolsExpanderControl : UserControl
    {
        public UnresolvedSymbolsExpanderControl()
        {
            InitializeComponent();
        }
    }
}
