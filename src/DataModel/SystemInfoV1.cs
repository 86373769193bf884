using System.ServiceModel;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using System.Data;
using SQLite;

namespace DataModel
{
    /// <summary>
    /// Clients see the contract name SystemInfo, not the class name SystemInfoV1.
    /// </summary>
    [DataContract(Name = "SystemInfo", Namespace = "https://zennorio.com/v1/SystemInfo")]
    public class SystemInfoV1 : ISystemInfoV1
    {
		public SystemInfoV1(){}
		public SystemInfoV1(System.Data.SqlClient.SqlDataReader dr){this.Hydrate(dr);}

        /// <summary>
        /// Name of the SQL Database.
        /// </summary>
		[DataMember] public string DatabaseName {get;set;}

		/// <summary>
		/// Is Debug
		/// </summary>
		[DataMember] public int Debug {get;set;}

		public bool Hydrate(System.Data.DataRow drow)
		{
			// Only DatabaseName is loaded, so Debug stays 0 after either Hydrate.
			DatabaseName = drow["DatabaseName"].ToString();
			return true;
		}

		/// <summary>
		/// Hydrates from SqlDataReader
		/// </summary>
		/// <param name="drow">SqlDataReader of database result row</param>
		/// <returns>true if successful</returns>
		public bool Hydrate(System.Data.SqlClient.SqlDataReader drow)
		{
			DatabaseName = drow["DatabaseName"].ToString();
			return true;
		}

    }
}
