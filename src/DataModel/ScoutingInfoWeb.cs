using System.ServiceModel;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using SQLite;
using Common.Misc;

namespace DataModel
{
    /// <summary>
    /// Contains information about Scouting Informations for web.
    /// </summary> 
    [DataContract(Name = "ScoutingInfoWeb", Namespace = "https://zennorio.com/v1/ScoutingInfoWeb")]
    public class ScoutingInfoWeb : BaseEntity, IScoutingInfoWebV1
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ScoutingInfoWeb()
        {
        }

        /// <summary>
        /// Constructor accepting a SqlDataReader object
        /// </summary>
        /// <param name="dr">SqlDataReader object</param>
        public ScoutingInfoWeb(System.Data.SqlClient.SqlDataReader dr)
        {
            // Calls the overridable Hydrate, so the reader must already be on a row.
            this.Hydrate(dr);
        }

        /// <summary>
        /// Get or Sets the value for field category id.
        /// </summary>
        [DataMember]
        public string category_id { get; set; }

        /// <summary>
        /// Get or Sets the value for CategoryName
        /// </summary>
        [DataMember]
        public string category_name { get; set; }

        /// <summary>
        /// Get or Sets the value for field Activity type id
        /// </summary>
        [DataMember]
        public string type_id { get; set; }

        /// <summary>
        /// Get or Sets the value for TypeName
        /// </summary>
        [DataMember]
        public string category_type { get; set; }

        /// <summary>
        /// Get or Sets the value for field field id
        /// </summary>
        [DataMember]
        public string field_id { get; set; }

        /// <summary>
        /// Get or Sets the value for Fname
        /// </summary>
        [DataMember]
        public string field_name { get; set; }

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
        /// Hydrates the object from a SQL datarow
        /// </summary>
        /// <param name="drow">Input datarow</param>
        /// <returns>true if successful</returns>
        public override bool Hydrate(SqlDataReader drow)
        {
            base.Hydrate(drow);
            // Only category_id goes through ToGuidString; type_id and field_id are read with plain
            // ToString.
            this.category_id = drow["category_id"].ToGuidString();
            // CategoryName, TypeName and FieldName differ from the property names. The query
            // feeding this reader must return columns with exactly these names, or the indexer
            // throws.
            this.category_name = drow["CategoryName"].ToString();
            this.type_id = drow["type_id"].ToString();
            this.category_type = drow["TypeName"].ToString();
            this.field_id = drow["field_id"].ToString();
            this.field_name = drow["FieldName"].ToString();
            this.comment = drow["comment"].ToString();
            // The photo column is read, but imageData is never filled from the row and stays null.
            this.photo = drow["photo"].ToString();
            this.latitude = drow["latitude"].ToDouble();
            this.longitude = drow["longitude"].ToDouble();
            this.severity = drow["severity"].ToInt();
            return (true);
        }
    }
}
