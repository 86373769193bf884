/*
 * Maps a dbo.tblInvoice row to a data-contract object that SQLite also maps. The row holds an
 * amount charged for a user and partner, an optional payment date, a description and a transaction
 * number. Callers bind the properties to InsertSQL or UpdateSQL. Hydrate reads them back after the
 * base fills the shared columns.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Serialization;
using SQLite;

using Common.Misc;

namespace DataModel
{
	#region Invoice_2014-09-26
	[DataContract(Namespace="https://zennorio.com/v1/Invoice",Name="Invoice")]
	public class Invoice : BaseEntity, IInvoiceV1
	{
		#region .ctor
		public Invoice()
		{ }

		public Invoice(SqlDataReader dr)
		{
			Hydrate(dr);
		}
		#endregion

		#region Properties
		[DataMember]
		public string user_id { get; set; }
		[DataMember]
		public string partner_id { get; set; }
		[DataMember]
		public float amount { get; set; }
		/// <summary>
		/// A null date_paid represents a NULL column.
		/// </summary>
		[DataMember]
		public DateTime? date_paid { get; set; }
		[DataMember]
		public string description { get; set; }
		[DataMember]
		public string transaction_number { get; set; }
		#endregion

		#region SQL
		[Ignore]
		public static string InsertSQL
		{
			get
			{
				// The values bind by position, so their order must match the table's columns.
				// date_paid is bound as passed, which lets a null value reach the column.
				return @"
					INSERT INTO dbo.tblInvoice VALUES (
						@id, getdate(), 0, getdate(), 0, @account_id, @user_id, @partner_id, @amount, @date_paid, @description, @transaction_number
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				return @"
					UPDATE dbo.tblInvoice
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[account_id] = @account_id
						,[user_id] = @user_id
						,[partner_id] = @partner_id
						,[amount] = @amount
						,[date_paid] = @date_paid
						,[description] = @description
						,[transaction_number] = @transaction_number
					WHERE id = @id";
			}
		}
		#endregion
		#region OnHydrate
		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);

			user_id = drow["user_id"].ToGuidString();
			partner_id = drow["partner_id"].ToGuidString();
			amount = drow["amount"].ToFloat();
			// DBNull is checked before Convert.ToDateTime, so a NULL date_paid becomes null rather
			// than being converted.
			date_paid = drow["date_paid"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(drow["date_paid"]);
			description = drow["description"].ToString();
			transaction_number = drow["transaction_number"].ToString();

			return true;
		}
		#endregion
	}
	#endregion
}
