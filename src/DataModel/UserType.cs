using System;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using SQLite;
using Common.Misc;



namespace DataModel
{
    /// <summary>
    /// User Type object.
    /// </summary>
    [DataContract(Name = "UserType", Namespace = "https://zennorio.com/v1/UserType")]
    public class UserType : BaseEntity, IUserTypeV1
    {
        /// <summary>
        /// Return insert SQL statement with just the parameters to fill in.
        /// </summary>
        [Ignore]
        public static string InsertSQL
        {
            get
            {
                // Values are positional: @id, getdate(), 0, getdate(), 0, @user_type. The table
                // must have exactly these six columns in this order.
                return @"
					INSERT INTO dbo.tblUserType VALUES (
						@id, getdate(), 0, getdate(), 0, @user_type
					)";
            }
        }


        /// <summary>
        /// Return update SQL statement with just the parameters to fill in.
        /// </summary>
        [Ignore]
        public static string UpdateSQL
        {
            get
            {
                // Every update stamps last_modified with server time and resets sync_status to 0,
                // whatever the object holds.
                return @"
					UPDATE dbo.tblUserType
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[user_type] = @user_type
					WHERE id = @id";
            }
        }
        /// <summary>
        /// Default constructor
        /// </summary>
        public UserType()
        {
        }

        /// <summary>
        /// Constructor accepting a SqlDataReader object
        /// </summary>
        /// <param name="dr">SqlDataReader object</param>
        public UserType(System.Data.SqlClient.SqlDataReader dr)
        {
            this.Hydrate(dr);
        }
        /// <summary>
        /// User Role
        /// </summary>
        [DataMember]
        public string user_type { get; set; }

        /// <summary>
        /// Hydrates the object from a SQL datarow
        /// </summary>
        /// <param name="drow">Input datarow</param>
        /// <returns>true if successful</returns>
        public override bool Hydrate(SqlDataReader drow)
        {
            base.Hydrate(drow);
            // A DBNull user_type becomes an empty string, not null.
            this.user_type = drow["user_type"].ToString();
            return (true);
        }

    }
}
