/*
 * Holds a name-and-bytes attachment type and object extension methods that mostly format a value
 * with ToString and parse that text into the target type.
 */
using System;


namespace Common.Misc
{
	public class EmailAttachment
	{
		public EmailAttachment()
		{
		}

		public EmailAttachment(string name, byte[] bytes)
		{
			Name = name;
			data = bytes;
		}

		public byte[] data { get; set; }

		public string Name { get; set; }
	}

	public static class Extentions
	{
		public static double ToDouble(this object obj)
		{
			return Double.Parse(obj.ToString());
		}

		public static DateTime ToDateTime(this object obj)
		{
			return DateTime.Parse(obj.ToString());
		}

		public static Boolean ToBool(this object obj)
		{
			return Boolean.Parse(obj.ToString());
		}

		/// <summary>
		/// Null, or a value whose text is empty, returns null instead of throwing. Any other text
		/// must read as true or false, ignoring case.
		/// </summary>
		public static Boolean? ToBoolNull(this object obj)
		{
			if (obj == null || string.IsNullOrEmpty(obj.ToString()))
				return null;
			
			return Boolean.Parse(obj.ToString());
		}

		public static Int32 ToInt(this object obj)
		{
			return Int32.Parse(obj.ToString());
		}

		public static float ToFloat(this object obj)
		{
			// Unboxes rather than parses, so only a boxed float converts; a string or a boxed
			// double throws InvalidCastException.
			return (float)obj;
		}

		public static Guid ToGuid(this object obj)
		{
			return Guid.Parse(obj.ToString());
		}

		public static string ToGuidString(this object obj)
		{
			// Passing the text through Guid means any accepted Guid text comes out in the
			// lowercase hyphenated form.
			return Guid.Parse(obj.ToString()).ToString();
		}

		public static decimal ToDecimal(this object obj)
		{
			return decimal.Parse(obj.ToString());
		}
	}
}
