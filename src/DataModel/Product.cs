/*
 * Carries a product's descriptive text for service calls: it extends BaseEntity and adds four
 * string members, each marked DataMember so the data contract serializer writes it.
 */
using System.ServiceModel;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using SQLite;
using Common.Misc;



namespace DataModel
{
    [DataContract(Name = "Product", Namespace = "https://zennorio.com/v1/Product")]
    public class Product : BaseEntity, IProductV1
    {

        [DataMember]
        public string description_1 { get; set; }
        [DataMember]
        public string description_2 { get; set; }
        [DataMember]
        public string details { get; set; }
        [DataMember]
        public string product_specs { get; set; }
    }
}
