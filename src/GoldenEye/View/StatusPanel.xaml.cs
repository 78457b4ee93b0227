/*
 * Status panel control whose code only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace GoldenEye.View
{
    public partial class StatusPanel : UserControl
    {
        public StatusPanel()
        {
            InitializeComponent();
        }

    }
}
