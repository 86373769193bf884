/*
 * A flat summary of one account: its id and name, its owner's id and email, the owner's first and
 * last name, and a country. It is filled from one DataRow through GetString.
 */
using System.Data;
using SQLite;

namespace DataModel
{
	/// <summary>
	/// Plain properties over private fields; within this class, only Hydrate assigns them from
	/// data.
	/// </summary>
	public class SummaryAccount : iModel
	{
		private string _accountID;
		private string _accountName;
		private string _ownerID;
		private string _ownerEmail;
		private string _firstName;
		private string _lastName;
		private string _country;

		public string AccountID { get { return _accountID; } set { _accountID = value; } }
		public string AccountName { get { return _accountName; } set { _accountName = value; } }
		public string OwnerID { get { return _ownerID; } set { _ownerID = value; } }
		public string OwnerEmail{ get { return _ownerEmail; } set { _ownerEmail = value; } }
		public string FirstName { get { return _firstName; } set { _firstName = value; } }
		public string LastName { get { return _lastName; } set { _lastName = value; } }
		public string Country { get { return _country; } set { _country = value; } }

		/// <summary>
		/// Some column names differ from the property names: OwnerID reads userOwner_id and
		/// OwnerEmail reads usr_email. The method always returns true.
		/// </summary>
		public bool Hydrate(DataRow drow) 
		{
			AccountID = GetString(drow, "account_id");
			AccountName = GetString(drow, "account_name");
			OwnerID = GetString(drow, "userOwner_id");
			OwnerEmail = GetString(drow, "usr_email");
			FirstName = GetString(drow, "first_name");
			LastName = GetString(drow, "last_name");
            this.Country = GetString(drow, "country");
			return true;
		}

		public SummaryAccount() { }
	}

}
