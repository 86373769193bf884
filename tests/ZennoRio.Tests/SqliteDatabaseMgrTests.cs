/*
 * Checks, in this process, that the first use of SqliteDatabaseMgr.Instance creates ZENNORIO_DB
 * under the test HOME and fills the lookup tables.
 */
using System.IO;
using System.Linq;
using DataModel;
using Xunit;

namespace ZennoRio.Tests
{
	public class SqliteDatabaseMgrTests
	{
		[Fact]
		public void FirstStartCreatesTheDatabaseInHomeWithItsSeedRows()
		{
			var conn = SqliteDatabaseMgr.Instance.Conn;

			Assert.Equal(Path.Combine(TestHome.Path, "ZENNORIO_DB"), SqliteDatabaseMgr.rootDbPath);
			Assert.True(File.Exists(SqliteDatabaseMgr.rootDbPath));
			Assert.Contains(conn.Table<Country>().ToList(), c => c.code == "CAN");
			Assert.NotEmpty(conn.Table<UserType>().ToList());
			Assert.NotEmpty(conn.Table<AccountType>().ToList());
		}
	}
}
