/*
 * Code-behind for the U-value input panel, plus a wrapper that reads and writes the panel's text
 * boxes. The control shows the project's coordinates when created and blocks non-numeric typing.
 * GetUMin hands out a UValueData that parses the minimum U-value straight from the control's box
 * and can write the coordinates and DMin text back into it.
 */
using Autodesk.Revit.DB;
using LanmeRex.API.Responses;
using LanmeRex.Helpers;
using RevitShared.Helpers;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanmeRex.UI.UserControls
{
    /// <summary>
    /// Interaction logic for UValueCheckUC.xaml
    /// </summary>
    public partial class UValueCheckUC : UserControl
    {
        public UValueCheckUC(RevitModelData revitModelData)
        {
            InitializeComponent();
            // Both coordinates show up to three decimals in the current culture, so 51.50735 and
            // -0.12776 become "51.507 ,  -0.128".
            coordinates.Text = RevitModelReader.GetProjectLatitude(revitModelData).ToString("0.###") + " ,  " + RevitModelReader.GetProjectLongitude(revitModelData).ToString("0.###");
        }
        public UValueData GetUMin()
        {            
            // Each call returns a new wrapper with an empty MinHeights list, while all wrappers
            // share this control's boxes.
            return new UValueData(this);
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Blocks typed text containing any character other than a digit or a dot: "a" or ","
            // is refused, and "5" or "." is accepted.
            e.Handled = regex.IsMatch(e.Text);
        }
        private readonly Regex regex = new Regex("[^0-9.]+");
    }
    public class UValueData
    {
        readonly UValueCheckUC uC;

        CultureInfo engCulture = new CultureInfo("en-US");

        List<MinHeights> minHeights = new List<MinHeights>();

        public UValueData(UValueCheckUC uValueCheckUC)
        {
            uC = uValueCheckUC;
        }
        public double UMin
        {
            get
            {
                // Parsed as en-US, so the dot is the decimal separator; empty or non-numeric text
                // throws FormatException.
                return double.Parse(uC.uMin.Text, engCulture);
            }
        }
        public string UMinString
        {
            get
            {
                // Returns the raw text without parsing it, or "0" when the box is empty.
                if (!string.IsNullOrEmpty(uC.uMin.Text))
                    return uC.uMin.Text;
                else
                {
                    return "0";
                }

            }
        }
        public string Coordinates
        {
            set
            {
                uC.coordinates.Text = value;
            }
        }
        public string DMin
        {
            set
            {
                uC.txtDMin.Text = value;
            }
        }

        public List<MinHeights> MinHeights
        {
            get
            {
                return minHeights;
            }
            set
            {
                minHeights = value;
            }
        }
    }
}
