/*
 * Turns a validation status into the relative path of a status icon, for use in one-way bindings.
 * Valid gives the ok icon path, Invalid gives the x icon path, and None or any other value gives
 * null. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using LanmeRex.UI.ViewModels;

namespace LanmeRex.UI.Converters
{
    public class ValidationStatusToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // The value is parsed by its text name. For example, the text "Valid" parses to
            // ValidationStatus.Valid. A null value makes the ToString call throw, and a name that
            // is not a member makes Enum.Parse throw.
            var val = Enum.Parse(typeof(ValidationStatus), value.ToString());

            if (val is ValidationStatus)
            {
                switch ((ValidationStatus)val)
                {
                    case ValidationStatus.None:
                        return null;
                    case ValidationStatus.Valid:
                        return "../../Resources/ok.png";
                    case ValidationStatus.Invalid:
                        return "../../Resources/x.png";
                    default:
                        return null;
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back throws, so the binding can only work one way.
            throw new NotSupportedException();
        }
    }
}
