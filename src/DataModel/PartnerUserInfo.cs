using System.ServiceModel;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using SQLite;
using Common.Misc;



namespace DataModel
{
    /// <summary>
    /// Contract name and namespace are what the service and clients match on, so renaming either
    /// breaks existing callers.
    /// </summary>
    [DataContract(Name = "PartnerUserInfo", Namespace = "https://zennorio.com/v1/PartnerUserInfo")]
    public class PartnerUserInfo : BaseEntity, IPartnerUserInfoV1
    {
        /// <summary>
        /// Return insert SQL statement with just the parameters to fill in.
        /// </summary>
        [Ignore]
        public static string InsertSQL
        {
            get
            {
                // Values are positional with no column list, so the table must have exactly these
                // ten columns in this order. The four literals after @id fill the common entity
                // columns.
                return @"
					INSERT INTO tblPartnerUserInfo VALUES (
						@id,getdate(),0,getdate(),0, @email, @password, @first_name, @last_name, @partner_detail_id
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
					UPDATE tblPartnerUserInfo
					SET  [is_deleted] = @is_deleted
						,[last_modified] = GetDate()
						,[sync_status] = 0
						,[email] = @email
						,[password] = @password
						,[first_name] = @first_name
						,[last_name] = @last_name
						,[partner_detail_id] = @partner_detail_id
					WHERE id = @id";
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public PartnerUserInfo()
        {
        }

        /// <summary>
        /// Constructor accepting a SqlDataReader object
        /// </summary>
        /// <param name="dr">SqlDataReader object</param>
        public PartnerUserInfo(System.Data.SqlClient.SqlDataReader dr)
        {
            this.Hydrate(dr);
        }
        /// <summary>
        /// EMail Address
        /// </summary>
        [DataMember]
        public string email { get; set; }
        /// <summary>
        /// password
        /// </summary>
        [DataMember]
        public string password { get; set; }
        /// <summary>
        /// First Name of the User
        /// </summary>
        [DataMember]
        public string first_name { get; set; }
        /// <summary>
        /// Last Name of the User
        /// </summary>
        [DataMember]
        public string last_name { get; set; }
        /// <summary>
        /// Reference Id for Partner who is creating this user.
        /// </summary>
        [DataMember]
        public string partner_detail_id { get; set; }

        /// <summary>
        /// Hydrates the object from a SQL datarow
        /// </summary>
        /// <param name="drow">Input datarow</param>
        /// <returns>true if successful</returns>
        public override bool Hydrate(SqlDataReader drow)
        {
            // Shared entity columns are read first, then the columns this type adds.
            base.Hydrate(drow);

            this.email = drow["email"].ToString();
            this.password = drow["password"].ToString();
            this.first_name = drow["first_name"].ToString();
            this.last_name = drow["last_name"].ToString();
            // partner_detail_id goes through ToGuidString; the other columns use ToString.
            this.partner_detail_id = drow["partner_detail_id"].ToGuidString();
            return (true);
        }

    }
}
