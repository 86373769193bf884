/*
 * Derives page bounds from a reader's current page, page size and record total; Records is not set
 * here.
 */
using SQLite;
using Common.Misc;
using System.Runtime.Serialization;

namespace DataModel
{
	[DataContract(Name="Paging",Namespace="https://zennorio.example/v1/Paging")]
	public class Paging
	{
		[DataMember]
		public int CurentPage { get; set; }
		[DataMember]
		public int RecordStart { get; set; }
		[DataMember]
		public int RecordEnd { get; set; }
		[DataMember]
		public int RecordTotal { get; set; }
		[DataMember]
		public int LastPage { get; set; }
		[DataMember]
		public int PageSize { get; set; }

		[DataMember]
		public string[][] Records { get; set; }

		public Paging () {	}

		public Paging (System.Data.SqlClient.SqlDataReader dr) {
			this.Hydrate(dr);
		}

		public bool Hydrate(System.Data.SqlClient.SqlDataReader drow) 
		{
			CurentPage = drow["CurentPage"].ToInt();
			PageSize = drow["PageSize"].ToInt();
			RecordTotal = drow["RecordTotal"].ToInt();

			// With PageSize 10, CurentPage 3 and RecordTotal 25, RecordStart is 21, RecordEnd is
			// 30 clamped to 25, and LastPage is 2 + 1 = 3. A PageSize of 0 throws
			// DivideByZeroException when LastPage is computed.
			RecordStart = PageSize * (CurentPage-1) + 1;
			RecordEnd = PageSize * (CurentPage) ;
			LastPage = RecordTotal / PageSize + (RecordTotal % PageSize == 0 ? 0 : 1);
			if (RecordEnd > RecordTotal) {
				RecordEnd = RecordTotal;	
			}

			return true;
		}

	}

}
