/*
 * Represents a security website entry with a name, a file name, an integer website code, a parent
 * id, an optional sort order and visibility and public flags. It supplies insert and update SQL
 * for tblSecurityWebsite and a reader constructor that calls Hydrate.
 */
using System.Data.SqlClient;
using SQLite;
using Common.Misc;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name = "SecurityWebsite", Namespace = "https://zennorio.com/v1/SecurityWebsite")]
	public class SecurityWebsite : BaseEntity, ISecurityWebsiteV1
	{
		#region [ SQL Code ]
		#region Sync
		[Ignore]
		public static string InsertSQL
		{
			get
			{
				// The insert supplies twelve values by position, so the table's columns must
				// follow this exact order.
				return @"
					INSERT INTO tblSecurityWebsite VALUES (
						@id,getdate(),0,getdate(),0, @name, @filename, @website, @parent_id, @sort_order, @is_visible, @is_public
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL
		{
			get
			{
				// The update rewrites all seven property columns by id and resets sync_status to
				// 0.
				return @"
					UPDATE tblSecurityWebsite
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[name] = @name
						,[filename] = @filename
						,[website] = @website
						,[parent_id] = @parent_id
						,[sort_order] = @sort_order
						,[is_visible] = @is_visible
						,[is_public] = @is_public
					WHERE id = @id";
			}
		}
		#endregion
		#endregion

		[DataMember]
		public string name
		{
			get;
			set;
		}

		[DataMember]
		public string filename
		{
			get;
			set;
		}

		[DataMember]
		public int website
		{
			get;
			set;
		}

		[DataMember]
		public string parent_id
		{
			get;
			set;
		}

		/// <summary>
		/// sort_order is declared nullable, but Hydrate fills it through ToInt.
		/// </summary>
		[DataMember]
		public int? sort_order
		{
			get;
			set;
		}

		[DataMember]
		public bool is_visible
		{
			get;
			set;
		}

		[DataMember]
		public bool is_public
		{
			get;
			set;
		}

		public SecurityWebsite() { }

		public SecurityWebsite(SqlDataReader dr)
		{
			Hydrate(dr);
		}

		public override bool Hydrate(SqlDataReader drow)
		{
			base.Hydrate(drow);
			name = drow["name"].ToString();
			filename = drow["filename"].ToString();
			website = drow["website"].ToInt();
			// parent_id goes through ToGuidString like the other ids, while name and filename are
			// copied as text.
			parent_id = drow["parent_id"].ToGuidString();
			sort_order = drow["sort_order"].ToInt();
			is_visible = drow["is_visible"].ToBool();
			is_public = drow["is_public"].ToBool();
			return true;
		}
	}
}
