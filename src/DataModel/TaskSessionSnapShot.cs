/*
 * Pairs one asset position snapshot with the meter readings recorded alongside it.
 */
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="TaskSessionSnapShot",Namespace="https://zennorio.example/v1/TaskSessionSnapShot")]
	public class TaskSessionSnapShot
	{
		[DataMember]
		public Meter[] Meters { get; set; }
		[DataMember]
		public AssetSnapshot Snapshot { get; set; }
		public TaskSessionSnapShot ()
		{
		}
	}
}
