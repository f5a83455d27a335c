/*
 * Parses XD3 text values with fixed, culture-independent rules. Dates are split on dash, T and
 * colon, and numbers use a dot as the decimal separator. Date parsing throws on malformed input,
 * while number parsing returns zero.
 */
namespace DALRETRO.Domain.XD3
{
	using System;
	using System.Globalization;

	public static class XD3Helper
	{
		private static readonly NumberFormatInfo numberFormat = new NumberFormatInfo() { CurrencyDecimalSeparator = ".", NumberDecimalSeparator = ".", PercentDecimalSeparator = "." };

		/// <summary>
		/// Accepts year-month-day, or year-month-day followed by T and
		/// hour:minute:second:millisecond as four colon-separated parts. Either way only the date
		/// is returned, and empty input gives DateTime.MinValue.
		/// </summary>
		public static DateTime ParseDateFromXD3(string dateStr)
		{
			if (string.IsNullOrEmpty(dateStr)) return DateTime.MinValue;

			var t = dateStr.IndexOf('T');
			if (t == -1)
			{
				var ar = dateStr.Split('-');
				if (ar.Length != 3) throw new Exception("Не верный формат даты у значения '" + dateStr + "'");

				var res = new DateTime(Convert.ToInt32(ar[0]), Convert.ToInt32(ar[1]), Convert.ToInt32(ar[2]));
				return res.Date;
			}

			var date = dateStr.Substring(0, t).Split('-');
			var time = dateStr.Substring(t + 1).Split(':');
			if (date.Length != 3 || time.Length != 4) throw new Exception("Не верный формат даты у значения '" + dateStr + "'");

			var dateTime = new DateTime(Convert.ToInt32(date[0]), Convert.ToInt32(date[1]), Convert.ToInt32(date[2]), Convert.ToInt32(time[0]), Convert.ToInt32(time[1]), Convert.ToInt32(time[2]), Convert.ToInt32(time[3]));
			return dateTime.Date;
		}

		/// <summary>
		/// For example, "12.5" gives 12.5, while null or unparsable text gives zero.
		/// </summary>
		public static decimal ParseDecimalFromXD3(string strValue)
		{
			if (decimal.TryParse(strValue, NumberStyles.Any, numberFormat, out var result))
			{
				return result;
			}
			return decimal.Zero;
		}

		public static int ParseIntFromXD3(string strValue)
		{
			if (int.TryParse(strValue, NumberStyles.Any, numberFormat, out var result))
			{
				return result;
			}

			return 0;
		}
	}
}
