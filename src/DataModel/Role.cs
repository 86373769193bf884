using System.ServiceModel;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using SQLite;


namespace DataModel
{
    /// <summary>
    /// User Role object.
    /// </summary>
    [DataContract(Name = "Role", Namespace = "https://zennorio.com/v1/Role")]
    public class Role : BaseEntity, IRoleV1
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public Role()
        {
        }

        /// <summary>
        /// Constructor accepting a SqlDataReader object
        /// </summary>
        /// <param name="dr">SqlDataReader object</param>
        public Role(System.Data.SqlClient.SqlDataReader dr)
        {
            // Calls the overridable Hydrate, so a subclass override runs from this constructor.
            this.Hydrate(dr);
        }

        /// <summary>
        /// Name of the Role
        /// </summary>
        [DataMember]
        public string name { get; set; }

        /// <summary>
        /// Hydrates the object from a SQL datarow
        /// </summary>
        /// <param name="drow">Input datarow</param>
        /// <returns>true if successful</returns>
        public override bool Hydrate(SqlDataReader drow)
        {
            // Base columns are read first; name is the only column this type adds.
            base.Hydrate(drow);
            // A DBNull name becomes an empty string, not null.
            this.name = drow["name"].ToString();
            return (true);
        }

    }
}
