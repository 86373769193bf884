/*
 * Links a crop input to a job by their two ids, as a stored entity and data contract.
 */
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="CropInpJobComp",Namespace="https://zennorio.example/v1/CropInpJobComp")]
	public class CropInpJobComp : BaseEntity, ICropInpJobCompV1
	{
		[DataMember]
		public string crop_input_id { get; set; }
		[DataMember]
		public string job_id { get; set; }
		public CropInpJobComp ()
		{
		}
	}
}
