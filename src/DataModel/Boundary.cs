/*
 * Pairs a field with the array of positions that outline it; it has no id or sync columns of its
 * own.
 */
using SQLite;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="Boundary",Namespace="https://zennorio.example/v1/Boundary")]
	public class Boundary : IBoundaryV1
	{
		[DataMember]
		public Field field { get; set; }
		[DataMember]
		public FieldPosition[] fieldPositions { get; set; }
		public Boundary() { }
	}

}
