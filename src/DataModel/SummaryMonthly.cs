/*
 * Turns one summary result row, taken from either a DataRow or a SqlDataReader, into crop name,
 * activity name, worked area, job id and date, sent as a data contract. Both Hydrate overloads
 * read the same five columns, so renaming a column means changing both.
 */
using System;
using Common.Misc;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using System.Data;
using SQLite;

namespace DataModel
{
    [DataContract(Name = "SummaryMonthly", Namespace = "https://zennorio.com/v1/SummaryMonthly")]
	public class SummaryMonthly : ISummaryMonthlyV1
    {
        public SummaryMonthly(){}
        
        /// <summary>
        /// Fills every field at once through the SqlDataReader Hydrate, so the reader must already
        /// be positioned on a row by Read.
        /// </summary>
        public SummaryMonthly(System.Data.SqlClient.SqlDataReader dr){this.Hydrate(dr);}
       [DataMember] public string CropName {get;set;}
       [DataMember] public string ActivityName {get;set;}
        [DataMember]public decimal WorkedArea {get;set;}
        [DataMember] public string Job_Id { get; set; }
        [DataMember]
        public DateTime DateAdded {get;set;}

        public bool Hydrate(System.Data.DataRow drow)
        {
            CropName = drow["CropName"].ToString();
            ActivityName = drow["ActivityName"].ToString();
            WorkedArea = drow["TotalWorkedArea"].ToDecimal();
            Job_Id = drow["JobId"].ToString();
            DateAdded = drow["date_added"].ToDateTime();
            return true;
        }

        /// <summary>
        /// Hydrates from SqlDataReader
        /// </summary>
        /// <param name="drow">SqlDataReader of database result row</param>
        /// <returns>true if successful</returns>
        public bool Hydrate(System.Data.SqlClient.SqlDataReader drow)
        {
            CropName = drow["CropName"].ToString();
            ActivityName = drow["ActivityName"].ToString();
            // The value comes from the TotalWorkedArea column, not a column called WorkedArea, and
            // is converted with ToDecimal.
            WorkedArea = drow["TotalWorkedArea"].ToDecimal();
            Job_Id = drow["JobId"].ToString();
            DateAdded = drow["date_added"].ToDateTime();
            return true;
        }
    }
}
