/*
 * WPF value converter that turns a bound value into its runtime Type, or null when the value is
 * null; converting back is not supported and throws NotImplementedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Garletor.BestMatchServiceStudioIntegration.Common.Account.Converters
{
    public class TypeOfConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                return value.GetType();
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
