/*
 * Groups one job session with its work record, the snapshots taken during it and the implement
 * width, stored as a float.
 */
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="TaskJobSession",Namespace="https://zennorio.example/v1/TaskJobSession")]
	public class TaskJobSession
	{
		[DataMember]
		public TaskSessionSnapShot[] SessionSnapshots {get;set;}
		[DataMember]
		public JobSession Session {get;set;}
		[DataMember]
		public SessionWork SessionWork {get;set;}
		[DataMember]
		public float implementWidth {get;set;}
		public TaskJobSession ()
		{
		}
	}
}
