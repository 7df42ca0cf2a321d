using LanmeRex.API.Responses;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LanmeRex.UI.UserControls
{
    /// <summary>
    /// Interaction logic for DrainageAreaCheckUC.xaml
    /// </summary>
    public partial class DrainageAreaCheckUC : UserControl
    {
        /// <summary>
        /// True only when both boxes hold numbers, whichever box was edited last.
        /// </summary>
        public bool InputedValuesAreValid { get; private set; }        
        /// <summary>
        /// An empty box, or one that holds no number, falls back to 50. The text is parsed with
        /// en-US (dot as decimal) and formatted back in the current culture, so 2.5 may come out
        /// as "2,5".
        /// </summary>
        public string PMinString
        {
            get
            {
                if (TryParseValue(pmin.Text, out double value))
                    return value.ToString();
                else
                    return "50";
            }
        }
        /// <summary>
        /// An empty box, or one that holds no number, falls back to 150; parsing and formatting
        /// follow the same rule as PMinString.
        /// </summary>
        public string PMaxString
        {
            get
            {
                if (TryParseValue(pmax.Text, out double value))
                    return value.ToString();
                else
                    return "150";
            }
        }
        /// <summary>
        /// Typed text containing anything other than digits and dots is swallowed by
        /// NumberValidationTextBox.
        /// </summary>
        private Regex regex = new Regex("[^0-9.]+");
        private CultureInfo engCulture = new CultureInfo("en-US");
        public DrainageAreaCheckUC()
        {
            InitializeComponent();            
        }

        private void Pmax_TextChanged(object sender, TextChangedEventArgs e)
        {
            InputedValuesAreValid = TryParseValue(pmin.Text, out _) && TryParseValue(pmax.Text, out _);
        }
        private void Pmin_TextChanged(object sender, TextChangedEventArgs e)
        {
            InputedValuesAreValid = TryParseValue(pmin.Text, out _) && TryParseValue(pmax.Text, out _);
        }
        /// <summary>
        /// Both boxes must hold numbers; empty text makes double.Parse throw FormatException.
        /// </summary>
        public DrainageAreaData GetMinAndMaxPvalue()
        {
            return new DrainageAreaData { PMax = double.Parse(pmax.Text, engCulture), PMin = double.Parse(pmin.Text, engCulture) };
        }
        /// <summary>
        /// Reads a box's text as en-US, with a dot as the decimal separator.
        /// </summary>
        private bool TryParseValue(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, engCulture, out value);
        }
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            e.Handled = regex.IsMatch(e.Text);
        }
    }
    public class DrainageAreaData
    {
        public double PMax { get; set; }
        public double PMin { get; set; }
    }
}
