/*
 * Search-property chooser control whose code only loads its XAML layout.
 */
using System.Windows.Controls;

namespace GoldenEye.View.UITree
{
    public partial class ChooseSearchPropertiesControl : UserControl
    {
        public ChooseSearchPropertiesControl()
        {
            InitializeComponent();
        }
    }
}
