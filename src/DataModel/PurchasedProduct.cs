/*
 * Serializes a purchased product as a BaseEntity extended with two DataMember strings, a
 * description and a product_id, both sent as plain text.
 */
using System.ServiceModel;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using SQLite;
using Common.Misc;



namespace DataModel
{
    [DataContract(Name = "PurchasedProduct", Namespace = "https://zennorio.com/v1/PurchasedProduct")]
    public class PurchasedProduct : BaseEntity, IPurchasedProductV1
    {
        [DataMember]
        public string description { get; set; }
        [DataMember]
        public string product_id { get; set; }

    }
}
