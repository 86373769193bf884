/*
 * Maps a dbo.tblExportData row to a data-contract object that SQLite also maps. The row records an
 * export request: its type, format, target object, requesting user, e-mail address, processing
 * status and units. Callers bind the properties to InsertSQL or UpdateSQL. Hydrate reads them
 * back, with the base columns filled first and the identifier columns converted to strings.
 */
using System.Data.SqlClient;
using System.Runtime.Serialization;
using SQLite;

using Common.Misc;

namespace DataModel
{
	#region ExportData_2013-04-29
	[DataContract(Namespace="https://zennorio.com/v1/ExportData",Name="ExportData")]
	public class ExportData : BaseEntity, IExportDataV1
	{

		[DataMember]
		public int export_type { get; set; }

		[DataMember]
		public int export_format { get; set; }

		[DataMember]
		public string object_id { get; set; }

		[DataMember]
		public string user_id { get; set; }

		[DataMember]
		public string export_email { get; set; }

		/// <summary>
		/// processed_status is a plain int, and UpdateSQL writes it through like any other field.
		/// </summary>
		[DataMember]
		public int processed_status { get; set; }

		[DataMember]
		public int units { get; set; }

		#region .ctor
		public ExportData()
		{ }

		public ExportData(SqlDataReader dr)
		{
			Hydrate(dr);
		}
		#endregion

		[Ignore]
		public static string InsertSQL
		{
			get
			{
				// The values bind by position, so the order of the export fields must match the
				// table's column order.
				return @"
					INSERT INTO dbo.tblExportData VALUES (
						@id, getdate(), 0, getdate(), 0, @export_type, @export_format, @object_id, @user_id, @export_email, @processed_status, @units
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				return @"
					UPDATE dbo.tblExportData
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[export_type] = @export_type
						,[export_format] = @export_format
						,[object_id] = @object_id
						,[user_id] = @user_id
						,[export_email] = @export_email
						,[processed_status] = @processed_status
                        ,[units] = @units
					WHERE id = @id";
			}
		}

		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);

			export_type = drow["export_type"].ToInt();
			export_format = drow["export_format"].ToInt();
			// object_id and user_id go through ToGuidString, while export_email stays a plain
			// ToString.
			object_id = drow["object_id"].ToGuidString();
			user_id = drow["user_id"].ToGuidString();
			export_email = drow["export_email"].ToString();
			processed_status = drow["processed_status"].ToInt();
			units = drow["units"].ToInt();

			return true;
		}
	}
	#endregion
}
