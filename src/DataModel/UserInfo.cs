using Common.Misc;
using System.Runtime.Serialization ;

using System.Data;
using SQLite;

namespace DataModel
{
    /// <summary>
    /// UserInfo object class
    /// </summary>
    [DataContract(Namespace="https://zennorio.com/v1/UserInfo", Name="UserInfo")] 
    public class UserInfo : BaseEntity, IUserInfoV1
    {
        public UserInfo(){}

        public UserInfo(System.Data.SqlClient.SqlDataReader dr)
        {
            this.Hydrate(dr);
        }
	
        /// <summary>
        /// User's email address to be used as the unqiue identifier.
        /// </summary>
		[DataMember] public string usr_email {get;set;}
		[DataMember] public string password {get;set;}
		/// <summary>
		/// User's first name
		/// </summary>
		[DataMember] public string first_name {get;set;}
        /// <summary>
        /// User's last name
        /// </summary>
		[DataMember] public string last_name {get;set;}
        /// <summary>
        /// The country that the user selects when register should come as Name from td_region table
        /// instead of just Culture Code.
        /// </summary>
		[DataMember] public string country {get;set;}
        /// <summary>
        /// User type
        /// </summary>
		[DataMember] public string user_type {get;set;}
        /// <summary>
        /// Units used on the web
        /// </summary>
		[DataMember] public string web_units {get;set;}
        /// <summary>
        /// True if the email was sent
        /// </summary>
		[DataMember] public bool email_sent {get;set;}
        /// <summary>
        /// True if the user is confirmed
        /// </summary>
		[DataMember] public bool confirmed {get;set;}
        /// <summary>
        /// True if the monthly summary is sent to the user
        /// </summary>
		[DataMember] public bool SendMonthlySummary {get;set;}
        /// <summary>
        /// True if account notices are sent to the user
        /// </summary>
		[DataMember] public bool SendAccountNotices {get;set;}
        /// <summary>
        /// The account name that user account is associated with. Not a part of the table.
        /// </summary>
		[DataMember] public string account_name {get;set;}

        /// <summary>
        /// With Order = 2, comment serializes after all members without an Order, which go first in
        /// alphabetical order.
        /// </summary>
        [DataMember(Order = 2)]
        public string comment { get; set; }

        /// <summary>
        /// Reads id, the dates, is_deleted and account_id itself and does not call base.
        /// </summary>
		/// <param name="drow">SqlDataReader of database result row</param>
		/// <returns>true if successful</returns>
		public bool Hydrate(System.Data.DataRow drow)
		{
			id = drow["id"].ToGuidString();
			usr_email = drow["usr_email"].ToString();
			// Password is always blanked, so a hydrated user never carries the stored value out.
			password = "";
			first_name = drow["first_name"].ToString();
			last_name = drow["last_name"].ToString();
			account_id = drow["account_id"].ToGuidString();
			// account_name is not a table column, so the row must come from a query that returns
			// it.
			account_name = drow["account_name"].ToString();
			email_sent = drow["email_sent"].ToBool();
			confirmed = drow["confirmed"].ToBool();
			SendAccountNotices = drow["send_account_notices"].ToBool();
			SendMonthlySummary = drow["send_monthly_summary"].ToBool();
			is_deleted = drow["is_deleted"].ToBool();
			last_modified = drow["last_modified"].ToDateTime();
			date_added = drow["date_added"].ToDateTime();
			// sync_status is forced to 0 rather than read from the row.
			sync_status = 0;
			country = drow["country"].ToString();
			user_type = drow["user_type"].ToString();
			web_units = drow["web_units"].ToString();
			return true;
		}

        /// <summary>
        /// Populates the data from sql table row passed as parameter.
        /// </summary>
        /// <param name="drow"></param>
        /// <returns></returns>
        public override bool Hydrate(System.Data.SqlClient.SqlDataReader drow)
        {
            // id, the dates, is_deleted and sync_status are not set in this method; they are left
            // to base.Hydrate.
            base.Hydrate(drow);
			usr_email = drow["usr_email"].ToString();
			// As in the DataRow overload, the stored password never leaves through this object.
			password = "";
			first_name = drow["first_name"].ToString();
			last_name = drow["last_name"].ToString();
			account_id = drow["account_id"].ToGuidString();
			account_name = drow["account_name"].ToString();
			email_sent = drow["email_sent"].ToBool();
			confirmed = drow["confirmed"].ToBool();
			SendAccountNotices = drow["send_account_notices"].ToBool();
			SendMonthlySummary = drow["send_monthly_summary"].ToBool();
			country = drow["country"].ToString();
			user_type = drow["user_type"].ToString();
			web_units = drow["web_units"].ToString();
			return true;
        }
    }
}
