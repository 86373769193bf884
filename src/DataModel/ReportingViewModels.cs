/*
 * Holds read-only reporting shapes. InvoiceView extends Invoice with user and partner names taken
 * from the same reader row. JobSummary flattens one job row from a DataRow into operator,
 * implement, field, crop input, vehicle and worked figures. LinkedAccountActivity maps a user's
 * email, first name, last name and date added from a row.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using Common.Misc;

namespace DataModel
{
	public class InvoiceView : Invoice
	{
		public string UserFullName { get; set; }
		public string PartnerName { get; set; }
		public InvoiceView() { }
		/// <summary>
		/// base(dr) loads the Invoice columns first, and the reader must also return UserFullName
		/// and PartnerName columns.
		/// </summary>
		public InvoiceView(SqlDataReader dr) : base(dr)
		{
			UserFullName = dr["UserFullName"].ToString();
			PartnerName = dr["PartnerName"].ToString();
		}


	}


	public class JobSummary : iModel
	{
		#region [ Fields ]
		#endregion

		#region [ Properties ]
		public string job_id { get; set; }
		public string OperatorFirstName { get; set; }
		public string OperatorLastName { get; set; }
		/// <summary>
		/// Null parts concatenate as empty strings, so two null names give a single space, and
		/// "Ann" with a null last name gives "Ann ".
		/// </summary>
		public string OperatorName { get { return OperatorFirstName + " " + OperatorLastName; } }
		public string ImplementName { get; set; }
		public decimal ImplementWidth { get; set; }
		public string FieldName { get; set; }
		public decimal FieldArea { get; set; }
		public string ActivityName { get; set; }
		public string CropName { get; set; }
		public string CropInputDescription { get; set; }
		public decimal CropInputRate { get; set; }
		public int CropInputRateType { get; set; }
		public string VehicleDescription { get; set; }
		public decimal WorkedHours { get; set; }
		public decimal WorkedArea { get; set; }
		/// <summary>
		/// Computed on each read, not stored: a CropInputRate of 2.5 and WorkedArea of 4 give 10.
		/// </summary>
		public decimal TotalApplied { get { return CropInputRate * WorkedArea; } }
		public decimal lat { get; set; }
		public decimal lon { get; set; }
		public DateTime DateAdded { get; set; }
		public string Type { get; set; }
		#endregion

		#region [ Methods ]
		/// <summary>
		/// Reads every column by name through the Get helpers, and always returns true.
		/// </summary>
		public bool Hydrate(DataRow drow)
		{
			// The job id comes from the row's id column, not from a job_id column.
			job_id = GetString(drow, "id");
			OperatorFirstName = GetString(drow, "OperatorFirstName");
			OperatorLastName = GetString(drow, "OperatorLastName");
			ImplementName = GetString(drow, "ImplementName");
			ImplementWidth = GetDecimal(drow, "ImplementWidth");
			FieldName = GetString(drow, "FieldName");
			FieldArea = GetDecimal(drow, "FieldArea");
			ActivityName = GetString(drow, "ActivityName");
			CropName = GetString(drow, "CropName");
			CropInputDescription = GetString(drow, "CropInputDescription");
			CropInputRate = GetDecimal(drow, "CropInputRate");
			CropInputRateType = GetInt(drow, "CropInputRateType");
			VehicleDescription = GetString(drow, "VehicleDescription");
			WorkedHours = GetDecimal(drow, "WorkedHours");
			WorkedArea = GetDecimal(drow, "WorkedArea");
			lat = GetDecimal(drow, "lat");
			lon = GetDecimal(drow, "lon");
			DateAdded = GetDateTime(drow, "DateAdded");
			Type = GetString(drow, "Type");
			return true;
		}
		#endregion





	}

	public class LinkedAccountActivity : iModel
	{

		#region [ Fields ]
		/// <summary>
		/// These explicit backing fields behave the same as auto-properties.
		/// </summary>
		private string _Email;
		private string _FirstName;
		private string _LastName;
		private DateTime _DateAdded;
		#endregion

		#region [ Properties ]
		public string Email
		{
			get { return _Email; }
			set { _Email = value; }
		}
		public string FirstName
		{
			get { return _FirstName; }
			set { _FirstName = value; }
		}
		public string LastName
		{
			get { return _LastName; }
			set { _LastName = value; }
		}
		public DateTime DateAdded
		{
			get { return _DateAdded; }
			set { _DateAdded = value; }
		}
		#endregion

		#region [ Methods ]
		public bool Hydrate(DataRow drow)
		{
			// The column names differ from the property names: usr_email, first_name, last_name
			// and date_added.
			Email = GetString(drow, "usr_email");
			FirstName = GetString(drow, "first_name");
			LastName = GetString(drow, "last_name");
			DateAdded = GetDateTime(drow, "date_added");
			return true;
		}
		#endregion
	}
}
