/*
 * Holds a partner with type and handshake type ids, a name, two descriptions and an active flag,
 * loaded from a SqlDataReader. It also exposes SQL Server insert and update text whose parameters
 * the caller binds from these properties.
 */
using System.Runtime.Serialization;
using System.Data.SqlClient;
using System.Data.Common;

using Common.Misc;
using SQLite;

namespace DataModel
{
	[DataContract(Namespace="https://zennorio.example/v1/PartnerDetails", Name="PartnerDetails")]
	public class PartnerDetails : BaseEntity, IPartnerDetailsV1
	{
		#region RSP Related Data
		[Ignore]
		public static string InsertSQL{
			get{
				return @"
					INSERT INTO tblPartnerDetails VALUES (
						@id,getdate(),0,getdate(),0, @partner_type_id, @handshake_type_id, @name, @description_1, @description_2, @is_active
					)";
			}
		}
		[Ignore]
		public static string UpdateSQL{
			get{
				return @"
					UPDATE tblPartnerDetails
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[partner_type_id] = @partner_type_id
						,[handshake_type_id] = @handshake_type_id
						,[name] = @name
						,[description_1] = @description_1
						,[description_2] = @description_2
						,[is_active] = @is_active
					WHERE id = @id";
			}
		}
		#endregion
		
		public PartnerDetails ()
		{
		}

		public PartnerDetails (SqlDataReader dr)
		{
			Hydrate (dr);
		}

		[DataMember]
		public string partner_type_id { get; set; }
		
		[DataMember]
		public string handshake_type_id { get; set; }
		
		[DataMember]
		public string name { get; set; }
		
		[DataMember]
		public string description_1 { get; set; }
		
		[DataMember]
		public string description_2 { get; set; }
		
		[DataMember]
		public bool is_active { get; set; }

		#region IEntity implementation

		/// <summary>
		/// Loads the shared columns through base.Hydrate first, then reads the two type ids through
		/// ToGuidString and is_active through ToBool.
		/// </summary>
		public override bool Hydrate (System.Data.SqlClient.SqlDataReader drow)
		{
			base.Hydrate (drow);
			this.partner_type_id = drow ["partner_type_id"].ToGuidString ();
			this.handshake_type_id = drow ["handshake_type_id"].ToGuidString ();
			this.name = drow ["name"].ToString ();
			this.description_1 = drow ["description_1"].ToString ();
			this.description_2 = drow ["description_2"].ToString ();
			this.is_active = drow ["is_active"].ToBool ();
			return true;
		}
		
		#endregion
	}
}
