/*
 * Holds worked hours, area and distance per crop input, filled from a DataRow through the helpers
 * inherited from iModel.
 */
using System.Data;

namespace DataModel
{
	public class CropInputActivity : iModel
	{
		public CropInputActivity()
		{
		}

		private string _CropInput;
		public string CropInput
		{
			get { return _CropInput; }
			set { _CropInput = value; }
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
		/// Column names match the property names. A null decimal column becomes 0, and a null
		/// CropInput becomes an empty string. A missing column makes the DataRow indexer throw.
		/// </summary>
		public bool Hydrate (DataRow drow)
		{
			// Convert.ToString turns DBNull into an empty string rather than null.
			CropInput = GetString (drow, "CropInput");
			WorkedArea = GetDecimal (drow, "WorkedArea");
			WorkedHours = GetDecimal (drow, "WorkedHours");
			WorkedDistance = GetDecimal (drow, "WorkedDistance");
			return true;
		}


	}
}
