using System.ServiceModel;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using SQLite;
using Common.Misc;



namespace DataModel
{
    /// <summary>
    /// Contract name and namespace are what callers match on, so renaming either breaks them.
    /// </summary>
    [DataContract(Name = "SecurityTemp", Namespace = "https://zennorio.com/v1/SecurityTemp")]
    public class SecurityTemp : BaseEntity, ISecurityTempV1
    {
        /// <summary>
        /// Return insert SQL statement with just the parameters to fill in.
        /// </summary>
        [Ignore]
        public static string InsertSQL
        {
            get
            {
                // Values are positional: @id, two getdate() and two 0 literals, then @temp_id. The
                // table must have exactly these six columns in this order.
                return @"
					INSERT INTO tblSecurityTemp VALUES (
						@id,getdate(),0,getdate(),0, @temp_id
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
                // Every update stamps last_modified with server time and resets sync_status to 0.
                return @"
					UPDATE tblSecurityTemp
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[temp_id] = @temp_id
					WHERE id = @id";
            }
        }
        public SecurityTemp()
        {
        }

        /// <summary>
        /// Constructor accepting a SqlDataReader object
        /// </summary>
        /// <param name="dr">SqlDataReader object</param>
        public SecurityTemp(System.Data.SqlClient.SqlDataReader dr)
        {
            this.Hydrate(dr);
        }
        
        [DataMember]
        public string temp_id { get ; set; }
        
        /// <summary>
        /// Hydrates the object from a SQL datarow
        /// </summary>
        /// <param name="drow">Input datarow</param>
        /// <returns>true if successful</returns>
        public override bool Hydrate(SqlDataReader drow)
        {
            base.Hydrate(drow);
            // temp_id is read through ToGuidString after the base columns.
            this.temp_id = drow["temp_id"].ToGuidString();
            return (true);
        }
    }
}
