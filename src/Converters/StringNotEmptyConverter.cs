/*
 * Returns true only for a string with a non-whitespace character; null, non-strings and blank text
 * give false, and ConvertBack throws.
 */
using System.Globalization;

namespace CyroLia.Converters;

public class StringNotEmptyConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is string text && !string.IsNullOrWhiteSpace(text);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
