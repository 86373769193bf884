/*
 * Holds a country name with its code. It is filled from a SQL Server reader and written through
 * the insert and update templates.
 */
using SQLite;
using System.Data.SqlClient;
using Common.Misc;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="Country",Namespace="https://zennorio.example/v1/Country")]
	public class Country : BaseEntity, ICountryV1
	{
		public Country () { }

		public Country (SqlDataReader dr) {
			this.Hydrate(dr);
		}

		public override bool Hydrate(SqlDataReader drow) 
		{
			base.Hydrate(drow);
			country = drow["country"].ToString();
			code = drow["code"].ToString();
			return true;
		}

		[DataMember]
		public string country { get; set; }
		[DataMember]
		public string code { get; set; }

		[Ignore]
		public static string InsertSQL 
		{
			get 
			{
				// With no column list, the values must match the table's column order: the base
				// columns first, then country, then code.
				return @"
					INSERT INTO dbo.tblCountry VALUES (
						@id, getdate(), 0, getdate(), 0, @country, @code
					)";
			}
		}

		[Ignore]
		public static string UpdateSQL 
		{
			get 
			{
				// An update resets sync_status to 0 and restamps last_modified, while date_added
				// is left untouched.
				return @"
					UPDATE dbo.tblCountry
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[country] = @country
						,[code] = @code
					WHERE id = @id";
			}
		}
	}
}
