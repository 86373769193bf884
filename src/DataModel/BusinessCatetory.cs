/*
 * Holds a business category name. It is filled from a SQL Server reader and written through insert
 * and update templates whose parameters match its properties.
 */
using SQLite;
using System.Data.SqlClient;
using Common.Misc;
using System.Runtime.Serialization;

namespace DataModel
{
	/// <summary>
	/// The wire Name repeats the class spelling while the Namespace spells Category, and changing
	/// either one changes the serialized contract.
	/// </summary>
	[DataContract(Name="BusinessCatetory",Namespace="https://zennorio.example/v1/BusinessCategory")]
	public class BusinessCatetory : BaseEntity, IBusinessCatetoryV1
	{
		public BusinessCatetory () { }

		public BusinessCatetory (SqlDataReader dr) {
			this.Hydrate(dr);
		}

		public override bool Hydrate(SqlDataReader drow) 
		{
			base.Hydrate(drow);
			business_cat = drow["business_cat"].ToString();
			return true;
		}

		[DataMember]
		public string business_cat { get; set; }
		
		[Ignore]
		public static string InsertSQL 
		{
			get 
			{
				return @"
					INSERT INTO dbo.tblBusinessCategory VALUES (
						@id, getdate(), 0, getdate(), 0, @business_cat
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL 
		{
			get 
			{
				// An update restamps last_modified and resets sync_status to 0, while date_added
				// keeps its inserted value.
				return @"
					UPDATE dbo.tblBusinessCategory
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[business_cat] = @business_cat
					WHERE id = @id";
			}
		}
	}
}
