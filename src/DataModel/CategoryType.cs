/*
 * Names a type within a category and refers to its parent by category_id.
 */
using SQLite;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="CategoryType",Namespace="https://zennorio.example/v1/CategoryType")]
	public class CategoryType : BaseEntity, ICategoryTypeV1
	{
		[DataMember]
		public string typeName { get; set; }
		[DataMember]
		public string category_id { get; set; }
		public CategoryType() { }
	}

}
