/*
 * Maps a dbo.tblClient row, a name under an account, to a data-contract object that SQLite also
 * maps. Callers bind it to InsertSQL or UpdateSQL. Hydrate reads it back, with the base filling
 * the shared columns first.
 */
using System.Data.SqlClient;
using System.Runtime.Serialization;
using SQLite;

using Common.Misc;

namespace DataModel
{
	#region Client_2013-09-24
	[DataContract(Namespace = "https://zennorio.com/v1/Client", Name = "Client")]
	public class Client : BaseEntity, IClientV1
	{

		[DataMember]
		public string name { get; set; }

		#region .ctor
		public Client()
		{ }

		public Client(SqlDataReader dr)
		{
			Hydrate(dr);
		}
		#endregion

		[Ignore]
		public static string InsertSQL
		{
			get
			{
				// The values bind by position, so their order must match the table's columns. Here
				// id, account_id and name come before the date and flag values.
				return @"
					INSERT INTO dbo.tblClient VALUES (
						@id, @account_id, @name,GetDate(),0,GetDate(),0
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				return @"
					UPDATE dbo.tblClient
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[account_id] = @account_id
						,[name] = @name
					WHERE id = @id";
			}
		}

		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);

			name = drow["name"].ToString();

			return true;
		}
	}
	#endregion
}
