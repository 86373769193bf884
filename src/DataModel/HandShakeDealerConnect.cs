/*
 * Adds a user's identity, contact and login details to the inherited partner handshake ids.
 * DataContractSerializer writes the HandShakeBase members first. Neither class has a loader, so
 * values arrive only by assignment or deserialization.
 */
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Namespace="https://zennorio.example/v1/HandShakeDealerConnect", Name="HandShakeDealerConnect")]
	public class HandShakeDealerConnect : HandShakeBase, IHandShakeDealerConnectV1
	{
		[DataMember]
		public string
			user_id { get; set; }

		[DataMember]
		public string
			phone_number { get; set; }

		[DataMember]
		public string
			email_address { get; set; }

		[DataMember]
		public string
			username { get; set; }

		[DataMember]
		public string
			password { get; set; }

		[DataMember]
		public string
			full_name { get; set; }

		[DataMember]
		public string
			address { get; set; }

		[DataMember]
		public string
			user_type { get; set; }
	}
}
