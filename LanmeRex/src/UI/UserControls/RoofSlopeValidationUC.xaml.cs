/*
 * Code-behind for the roof slope validation panel; it only loads its XAML layout and has no logic
 * of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanmeRex.UI.UserControls
{
    /// <summary>
    /// Interaction logic for RoofSlopeValidationUC.xaml
    /// </summary>
    public partial class RoofSlopeValidationUC : UserControl
    {
        public RoofSlopeValidationUC()
        {
            InitializeComponent();
        }
    }
}
