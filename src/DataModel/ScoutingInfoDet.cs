using System.Runtime.Serialization;

namespace DataModel
{
    /// <summary>
    /// Contains information about Scouting Informations.
    /// </summary>

    [DataContract(Name = "ScoutingInfoDet", Namespace = "https://zennorio.com/v1/ScoutingInfoDet")]
    public class ScoutingInfoDet : BaseEntity, IScoutingInfoV1
    {
        /// <summary>
        /// Constructor
        /// </summary>

        public ScoutingInfoDet()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="scout"></param>
        public ScoutingInfoDet(ScoutingInfo scout)
        {
            // Builds the wire form field by field. The stored record has no image bytes, so
            // imageData stays null.
            this.category_id = scout.category_id;
            this.type_id = scout.type_id;
            this.comment = scout.comment;
            this.photo = scout.photo;
            this.latitude = scout.latitude;
            this.longitude = scout.longitude;
            this.severity = scout.severity;
            this.field_id = scout.field_id;

            // Base fields are copied one by one, so a new base field only reaches the service if
            // it is added here.
            this.id = scout.id;
            this.account_id = scout.account_id;
            this.date_added = scout.date_added;
            this.last_modified = scout.last_modified;
            this.is_deleted = scout.is_deleted;
            this.sync_status = scout.sync_status;
        }


        /// <summary>
        /// Get or Sets the value for field category id.
        /// </summary>
        [DataMember]
        public string category_id { get; set; }

        /// <summary>
        /// Get or Sets the value for field Activity type id
        /// </summary>
        [DataMember]
        public string type_id { get; set; }

        /// <summary>
        /// Get or Sets the value for field comment
        /// </summary>
        [DataMember]
        public string comment { get; set; }

        /// <summary>
        /// Get or Sets the value for field photo
        /// </summary>
        [DataMember]
        public string photo { get; set; }

        /// <summary>
        /// Get or Sets the value for field Latitude
        /// </summary>
        [DataMember]
        public double latitude { get; set; }

        /// <summary>
        /// Get or Sets the value for field Longitude
        /// </summary>
        [DataMember]
        public double longitude { get; set; }

        /// <summary>
        /// Get or Sets the value for field severity
        /// </summary>
        [DataMember]
        public int severity { get; set; }

        /// <summary>
        /// Get or Sets the value for field imageData
        /// </summary>
        [DataMember]
        public byte[] imageData { get; set; }

        /// <summary>
        /// Get or Sets the value for field field id
        /// </summary>
        [DataMember]
        public string field_id { get; set; }
    }
}
