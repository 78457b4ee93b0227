using System;
using System.Windows.Data;
using System.Globalization;

namespace GoldenEye.View.Converters
{
    /// <summary>
    /// UITreeControlUITreeHeaderConverter - Converter class <see cref="IValueConverter"/> to convert a value to a string value 
    /// to indicate which UI Tree instance is currently being captured.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(string))]
    public class UITreeControlUITreeHeaderConverter : IValueConverter
    {
        private const string UITreeWithLegacyIDFormat = "UI Tree [Legacy ID]";
        private const string UITreeWithImprovedIDFormat = "UI Tree";

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // The cast throws if value is null or not a bool, so this must only be bound to a bool
            // property.
            if (!(bool)value)
            {
                return UITreeWithImprovedIDFormat;
            }
            else
            {
                return UITreeWithLegacyIDFormat;
            }
        }

        /// <summary>
        /// Only one-way bindings work; a two-way binding would throw here.
        /// </summary>
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
