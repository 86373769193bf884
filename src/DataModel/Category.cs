/*
 * A named category together with the name of its image, stored locally and exchanged as a data
 * contract.
 */
using SQLite;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="Category",Namespace="https://zennorio.example/v1/Category")]
	public class Category : BaseEntity, ICategoryV1
	{
		[DataMember]
		public string name { get; set; }
		[DataMember]
		public string imageName { get; set; }

		public Category() { }
	}

}
