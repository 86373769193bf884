/*
 * Holds worked hours, area and distance per implement, read from a DataRow in the same way as the
 * crop input activity.
 */
using System.Data;

namespace DataModel
{
	public class ImplementActivity : iModel
	{
		public ImplementActivity ()
		{
		}
		private string _ImplementName;
		public string ImplementName
		{
			get { return _ImplementName; }
			set { _ImplementName = value; }
		}

		private decimal _WorkedHours;
		public decimal WorkedHours
		{
			get { return _WorkedHours; }
			set { _WorkedHours = value; }
		}

		private decimal _WorkedArea;
		public decimal WorkedArea
		{
			get { return _WorkedArea; }
			set { _WorkedArea= value; }
		}

		private decimal _WorkedDistance;

		public decimal WorkedDistance {
			get {
				return _WorkedDistance;
			}
			set {
				_WorkedDistance = value;
			}
		}
		/// <summary>
		/// A null numeric column yields 0 and a null name yields an empty string. A missing column
		/// throws from the DataRow indexer instead of being skipped.
		/// </summary>
		public bool Hydrate (DataRow drow)
		{
			ImplementName = GetString (drow, "ImplementName");
			WorkedArea = GetDecimal (drow, "WorkedArea");
			WorkedHours = GetDecimal (drow, "WorkedHours");
			WorkedDistance = GetDecimal (drow, "WorkedDistance");
			return true;
		}
	}
}
