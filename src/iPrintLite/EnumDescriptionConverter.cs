/*
 * One-way WPF converter that shows an enum value by its DescriptionAttribute text, or by its name
 * when it has none.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace iPrintLite
{
    /// <summary>
    /// Shows an enum value by the text of its Description attribute, such as LocalizableDescription.
    /// </summary>
    public class EnumDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            // A value with no named member of its own, such as a combination of flags, finds no
            // field, so its ToString text is shown; attributes derived from DescriptionAttribute
            // match too.
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
            return attribute == null ? value.ToString() : attribute.Description;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
