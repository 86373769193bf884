/*
 * Holds one field's name, area and per-category activity totals for tillage, spreading, planting,
 * spraying, harvesting and other work. The type is filled from a DataRow through the null-tolerant
 * helpers in iModel.
 */
using System.Data;

namespace DataModel
{
	public class FieldActivity : iModel
	{
		private string _Field;
		public string Field
		{
			get { return _Field; }
			set { _Field = value; }
		}

		private decimal _area;
		public decimal Area {
			get { return _area; }
			set { _area = value; }
		}

		private decimal _tillage;
		public decimal Tillage {
			get { return _tillage; }
			set { _tillage = value; }
		}

		private decimal _spreading;
		public decimal Spreading{
			get { return _spreading; }
			set { _spreading = value; }
		}

		private decimal _planting;

		public decimal Planting {
			get { return _planting; }
			set { _planting = value; }
		}

		private decimal _spraying;

		public decimal Spraying {
			get { return _spraying; }
			set { _spraying = value; }
		}
		private decimal _harvesting;

		public decimal Harvesting {
			get { return _harvesting; }
			set { _harvesting = value; }
		}
		private decimal _other;

		public decimal Other {
			get { return _other; }
			set { _other = value; }
		}
		/// <summary>
		/// Stored as read from the row; it is not computed from the six category values.
		/// </summary>
		private decimal _totalActivities;
		public decimal TotalActivities {
			get { return _totalActivities; }
			set { _totalActivities = value; }
		}

		/// <summary>
		/// Two columns are renamed on the way in, field_name to Field and field_area to Area, while
		/// the rest match their property names. Any null numeric column becomes 0, so a row with
		/// only a name yields all-zero figures. Each call always returns true.
		/// </summary>
		public bool Hydrate (DataRow drow)
		{
			Field = GetString (drow, "field_name");
			Area = GetDecimal (drow, "field_area");
			Tillage = GetDecimal (drow, "Tillage");
			Spreading = GetDecimal (drow, "Spreading");
			Planting = GetDecimal (drow, "Planting");
			Spraying = GetDecimal (drow, "Spraying");
			Harvesting = GetDecimal (drow, "Harvesting");
			Other = GetDecimal (drow, "Other");
			TotalActivities = GetDecimal (drow, "TotalActivities");
			return true;
		}


	}
}
