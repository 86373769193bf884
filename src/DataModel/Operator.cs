/*
 * Holds an operator's first and last names, which SQLite compares case-insensitively through the
 * nocase collation, and loads them from a DataRow.
 */
using System;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;

using Common.Misc;
using SQLite;

namespace DataModel
{
	[DataContract(Namespace="https://zennorio.example/v1/Operator", Name="Operator")]
	public class Operator : BaseEntity, IOperatorV1
	{
		[Collation ("nocase")]
		[DataMember]
		public string firstName { get; set; }

		[Collation ("nocase")]
		[DataMember]
		public string lastName { get; set; }

		#region ISyncable implementation

		/// <summary>
		/// The row's first_name and last_name columns feed firstName and lastName. The date, flag
		/// and sync columns are text-parsed and throw FormatException when null.
		/// </summary>
		public  bool Hydrate (DataRow drow)
		{
			this.id = drow ["id"].ToString ();
			this.account_id = drow ["account_id"].ToString ();
			this.firstName = drow ["first_name"].ToString ();
			this.lastName = drow ["last_name"].ToString ();
			this.date_added = DateTime.Parse (drow ["date_added"].ToString ());
			this.is_deleted = Boolean.Parse (drow ["is_deleted"].ToString ());
			this.last_modified = DateTime.Parse (drow ["last_modified"].ToString ());
			this.sync_status = Int32.Parse (drow ["sync_status"].ToString ());

			return true;
		}

		#endregion
	}
}
