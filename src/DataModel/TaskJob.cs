/*
 * Bundles a job with the array of its sessions, for serialization as one unit.
 */
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="TaskJob",Namespace="https://zennorio.example/v1/TaskJob")]
	public class TaskJob
	{
		[DataMember]
		public TaskJobSession[] TaskJobSessions {get;set;}
		[DataMember]
		public Job Job { get; set; }
		public TaskJob ()
		{
		}
	}
}
