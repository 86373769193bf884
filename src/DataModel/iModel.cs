/*
 * Base for the row-backed activity types, giving typed column readers that replace database nulls
 * with defaults.
 */
using System;
using System.Data;

namespace DataModel
{
	public class iModel
	{
		public iModel()
		{
		}
		public string GetString (DataRow drow, string colName)
		{
			return Convert.ToString (drow [colName]);
		}
		public decimal GetDecimal (DataRow drow, string colName)
		{
			// Null maps to 0, so a genuine zero and an absent value cannot be told apart
			// afterwards.
			if (drow.IsNull (colName))
				return 0.0m;
			else
				return Convert.ToDecimal (drow [colName]);
		}
		public int GetInt (DataRow drow, string colName)
		{
			if (drow.IsNull (colName))
				return 0;
			else
				return Convert.ToInt32 (drow [colName]);
		}
		public DateTime GetDateTime (DataRow drow, string colName)
		{
			// DateTime.MinValue marks a null date.
			if (drow.IsNull (colName))
				return DateTime.MinValue;
			else
				return Convert.ToDateTime (drow [colName]);
		}
	}
}
