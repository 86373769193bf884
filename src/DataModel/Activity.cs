/*
 * Names an activity and flags whether it is major; the nocase collation makes SQLite compare names
 * without regard to ASCII case.
 */
using System.Runtime.Serialization;
using SQLite;

namespace DataModel
{
	[DataContract(Name="Activity",Namespace="https://zennorio.example/v1/Activity")]
	public class Activity : BaseEntity
	{
		[Collation("nocase")]
		[DataMember]
		public string name { get; set; }
		[DataMember]
		public bool major { get; set; }
		public Activity ()
		{
		}
	}
}
