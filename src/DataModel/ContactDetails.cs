/*
 * Holds one contact value of a given type, attached to the record whose id is main_id. It is
 * filled from a SQL Server reader and written through the insert and update templates.
 */
using SQLite;
using System.Data.SqlClient;
using Common.Misc;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="ContactDetails",Namespace="https://zennorio.example/v1/ContactDetails")]
	public class ContactDetails : BaseEntity, IContactDetailsV1
	{
		
		public ContactDetails () { }
		public ContactDetails (SqlDataReader dr) {
			this.Hydrate(dr);
		}

		public override bool Hydrate(SqlDataReader drow) 
		{
			base.Hydrate(drow);
			// Only main_id goes through ToGuidString; the contact type id and the value are taken
			// with plain ToString.
			main_id = drow["main_id"].ToGuidString();
			contact_type_id = drow["contact_type_id"].ToString();
			value = drow["value"].ToString();
			return true;
		}

		[DataMember]
		public string main_id { get; set; }
		[DataMember]
		public string contact_type_id { get; set; }
		[DataMember]
		public string value { get; set; }
		
		[Ignore]
		public static string InsertSQL {
			get {
				// The VALUES list is positional, so the parameters must follow the table's column
				// order after the five leading base columns.
				return @"
					INSERT INTO tblContactDetails VALUES (
						@id,getdate(),0,getdate(),0, @main_id, @contact_type_id, @value
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL {
			get {
				return @"
					UPDATE tblContactDetails
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[main_id] = @main_id
						,[contact_type_id] = @contact_type_id
						,[value] = @value
					WHERE id = @id";
			}
		}
	}
}
