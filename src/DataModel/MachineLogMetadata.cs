/*
 * Holds a machine log's descriptive labels as a data contract: an alias, an integer season, and
 * the field, farm, client and task names. It has no SQL text and no Hydrate of its own, so values
 * arrive through deserialization or direct assignment.
 */
using Common.Misc;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace DataModel
{
    [DataContract(Name = "MachineLogMetadata", Namespace = "https://zennorio.com/v1/MachineLogMetadata")]
    public class MachineLogMetadata
    {
        [DataMember]
        public string Alias { get; set; }

		[DataMember()]
		public int season { get; set; }

        [DataMember()]
        public string field_name { get; set; }

        [DataMember()]
        public string farm_name { get; set; }

        [DataMember()]
        public string client_name { get; set; }

        [DataMember()]
        public string task_name { get; set; }
    }
}
