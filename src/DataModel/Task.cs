/*
 * Holds a task as a data contract: an alias, its task jobs, a comment, an integer season, a client
 * id, farm, field, task and crop names, and a log task id. With no SQL text or Hydrate, values
 * come only from deserialization or assignment.
 */
using System.Data.SqlClient;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Common.Misc;

namespace DataModel
{
    [DataContract(Name = "Task", Namespace = "https://zennorio.com/v1/Task")]
    public class Task : BaseEntity, ITaskV1
    {
        [DataMember()]
        public string Alias { get; set; }

        [DataMember()]
        public TaskJob[] TaskJobs { get; set; }

		[DataMember()]
		public string comment { get; set; }

		[DataMember()]
		public int season { get; set; }

        [DataMember()]
        public string client_id { get; set; }

        [DataMember()]
        public string farm_name { get; set; }

        [DataMember()]
        public string field_name { get; set; }

        [DataMember()]
        public string task_name { get; set; }

		[DataMember()]
		public string crop_name { get; set; }

		[DataMember()]
		public string log_task_id { get; set; }
    }
}
