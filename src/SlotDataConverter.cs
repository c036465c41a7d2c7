using System;
using System.Globalization;
using System.Windows.Data;

namespace PageDump
{
    /// <summary>
    /// Shows a byte array as hex text, two upper-case digits a byte separated by spaces, e.g. "01 00".
    /// </summary>
    public class SlotDataConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return BitConverter.ToString((byte[])value).Replace('-', ' ');
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
