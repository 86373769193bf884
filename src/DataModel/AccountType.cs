/*
 * Defines a named account type with an integer type code, plus a permission enum whose members
 * have the fixed values 0 to 3.
 */
using SQLite;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="AccountType",Namespace="https://zennorio.example/v1/AccountType")]
	public class AccountType : BaseEntity, IAccountTypeV1
	{	
		public enum PermissionType
		{
			Admin = 0,
			Read = 1,
			ReadWrite = 2,
			Denied = 3
		}
		[DataMember]
		public string name { get; set; }
		[DataMember]
		public int type { get; set; }
		public AccountType () { }
	}
}
