/*
 * Static helpers that convert values between XML text forms and internal strings, with dates as
 * twelve-digit yyyyMMddHHmm strings and booleans as "1" or "0". ItemTypeToInternalString chooses
 * the conversion by type name.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Brironix.UISigma.Behaviour
{
	public class ScaTypeConverter
	{
		public static string XmlStringToDate (string strDate)
		{
			return XmlConvert.ToDateTime (strDate, XmlDateTimeSerializationMode.Local).ToString ("yyyyMMddHHmm");
		}

		public static string DateToXmlString (string strDate)
		{
			DateTimeFormatInfo objFormat = new DateTimeFormatInfo();
			// A new DateTimeFormatInfo is culture-independent, and the output keeps only the date,
			// so the hour and minute are dropped.
			return DateTime.ParseExact (strDate, "yyyyMMddHHmm", objFormat).ToString ("yyyy-MM-dd");
		}

		public static string XmlStringToBoolean (string strBoolean)
		{
			string strRet;
			try
			{
				strRet = Convert.ToInt32 (XmlConvert.ToBoolean (strBoolean)).ToString();
			}
			catch
			{
				// Text that is not an XML boolean counts as true when it is non-empty: "yes" gives
				// "1" and "" gives "0".
				strRet = Convert.ToInt32 (strBoolean != "").ToString();
			}
			return strRet;
		}

		public static string BooleanToXmlString (string strBoolean)
		{
			return strBoolean;
		}

		public static string ItemTypeToInternalString (string strValue, string strType)
		{
			// Type names are matched case-sensitively, and any other type returns the value
			// unchanged.
			switch (strType)
			{
				case "date":
					strValue = XmlStringToDate (strValue);
					break;

				case "boolean":
					strValue = XmlStringToBoolean (strValue);
					break;

				default:
					break;
			}
			return strValue;
		}
	}
}
