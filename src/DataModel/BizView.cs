/*
 * Describes a business listing: company name, category id, contact details, website, map
 * coordinates and an approval status.
 */
using SQLite;
using System.Runtime.Serialization;

namespace DataModel
{
	/// <summary>
	/// Name and Namespace fix the contract's wire names, so renaming the class leaves the
	/// serialized data unchanged.
	/// </summary>
	[DataContract(Name="BizView",Namespace="https://zennorio.example/v1/BizView")]
	public class BizView : BaseEntity, IBizViewV1
	{
		public BizView() {}
		[DataMember]
		public string company_name { get; set; }
		[DataMember]
		public string business_cat_id { get; set; }
		[DataMember]
		public string address { get; set; }
		[DataMember]
		public string telephone_num { get; set; }
		[DataMember]
		public string fax_num { get; set; }
		[DataMember]
		public string email_add { get; set; }
		[DataMember]
		public string website_url { get; set; }
		[DataMember]
		public double latitude { get; set; }
		[DataMember]
		public double longitude { get; set; }
		[DataMember]
		public int approval_status { get; set; }
	}

}
