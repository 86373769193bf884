/*
 * Holds the hours, area and distance worked by one named vehicle, read from a DataRow; all three
 * totals start at zero.
 */
using System.Data;

namespace DataModel
{
	public class VehicleActivity : iModel
	{
		private string _VehicleName;
		private decimal _WorkedHours = 0;
		private decimal _WorkedArea = 0;
		private decimal _WorkedDistance = 0;

		public string VehicleName { get { return _VehicleName; } set { _VehicleName = value; } }
		public decimal WorkedHours { get { return _WorkedHours; } set { _WorkedHours = value; } }
		public decimal WorkedArea { get { return _WorkedArea; } set { _WorkedArea = value; } }
		public decimal WorkedDistance { get { return _WorkedDistance; } set { _WorkedDistance = value; } }

		/// <summary>
		/// Reads the vehicle name and the three decimal totals by column name through GetString and
		/// GetDecimal, and always returns true.
		/// </summary>
		public bool Hydrate(DataRow drow)
		{
			VehicleName =  GetString(drow, "VehicleName");
			WorkedArea = GetDecimal(drow, "WorkedArea");
			WorkedHours = GetDecimal(drow, "WorkedHours");
			WorkedDistance = GetDecimal(drow, "WorkedDistance");
			return true;
		}

		public VehicleActivity() { }
	}
}
