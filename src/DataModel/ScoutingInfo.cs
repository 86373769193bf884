using System.ServiceModel;
using System.Data.SqlClient;
using SQLite;
using Common.Misc;
namespace DataModel
{
    /// <summary>
    /// Scouting information stored on the device.
    /// </summary>
    
    public class ScoutingInfo : BaseEntity
    {
        /// <summary>
        /// Constructor
        /// </summary>
       
        public ScoutingInfo()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="scoutDet"></param>
        public ScoutingInfo(ScoutingInfoDet scoutDet)
        {
            // Copies the scouting fields from the wire form. imageData has no field here, so it is
            // dropped.
            this.category_id = scoutDet.category_id;
            this.type_id = scoutDet.type_id;
            this.comment = scoutDet.comment;
            this.photo = scoutDet.photo;
            this.latitude = scoutDet.latitude;
            this.longitude = scoutDet.longitude;
            this.severity = scoutDet.severity;
            this.field_id = scoutDet.field_id;

            // Base entity fields are copied by hand, so a field added to the base is lost here
            // unless it is added to this list.
            this.id = scoutDet.id;
            this.account_id = scoutDet.account_id;
            this.date_added = scoutDet.date_added;
            this.last_modified = scoutDet.last_modified;
            this.is_deleted = scoutDet.is_deleted;
            this.sync_status = scoutDet.sync_status;
            this.added_to_server = scoutDet.added_to_server;
        }

        /// <summary>
        /// Get or Sets the value for field category id.
        /// </summary>
        
        public string category_id {get; set;}

        /// <summary>
        /// Get or Sets the value for field Activity type id
        /// </summary>
       
        public string type_id { get; set; }
        
        /// <summary>
        /// Get or Sets the value for field comment
        /// </summary>
       public string comment { get; set; }

        /// <summary>
        /// Get or Sets the value for field photo
        /// </summary>
       public string photo { get; set; }
        
        /// <summary>
        /// Get or Sets the value for field Latitude
        /// </summary>
       public double latitude { get; set; }

        /// <summary>
        /// Get or Sets the value for field Longitude
        /// </summary>
       public double longitude { get; set; }

        /// <summary>
        /// Get or Sets the value for field severity
        /// </summary>
        public int severity { get; set; }
        
        /// <summary>
        /// Get or Sets the value for field field id
        /// </summary>
        public string field_id { get; set; }
    }
}
