using System;
using System.Globalization;
using System.Text.RegularExpressions;

using Xamarin.Forms;

namespace CalreRo.Common
{
	public class DecimalConverter : IValueConverter
	{
		public DecimalConverter()
		{
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Return back when it's not decimal type
			if (value is decimal)
			{
				// C0 is currency with no decimals in the current culture, e.g. 1500000m becomes
				// "$1,500,000" under en-US.
				return string.Format("{0:C0}", value);
			}

			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			decimal decValue;

			var strValue = value as string;

			// If we didn't get a string, hand the value back unchanged
			//
			if (strValue == null)
			{
				return value;
			}

			// The decimal separator of the culture that Convert formats with: a dot in en-US, a
			// comma where the dot groups thousands.
			int dot = strValue.IndexOf(NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator, StringComparison.Ordinal);

			// If a decimal place was found, trim the string to end at dot
			//
			if (dot >= 0)
			{
				// Drops cents before stripping, so "$1,500,000.75" is not read as 150000075.
				strValue = strValue.Remove(dot);
			}

			// Now, we've removed the extra value in strValue like '.00'
			//
			// Next, we remove the rest of the formatting off the string
			//
			strValue = Regex.Replace(strValue, "[^0-9]", string.Empty);

			// Here, we try to parse the String into a decimal
			//
			if (decimal.TryParse(strValue, out decValue))
			{
				return decValue;
			}

			// Input with no digits, e.g. "$", fails to parse and comes back unchanged.
			return value;
		}
	}
}
