/*
 * Checks that LSIpListDAO lists IP ranges from ls_iplist. It first reports an exception while the
 * table is missing, then returns rows written directly with SQL.
 */
using System.Data;
using System.Data.SqlClient;
using LS.DAL_SQL;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class IpListTests
    {
        private readonly StandInFixture standIn;

        public IpListTests(StandInFixture standIn)
        {
            this.standIn = standIn;
        }

        [Fact]
        public void IpRangesAreListed()
        {
            // Each run starts on a new database, so the table is absent until CreateTableIpList is
            // called.
            string connectionString = standIn.UseNewDatabase();
            LSIpListDAO dao = new LSIpListDAO();
            // 表还没有安装：报告异常而不是抛出
            Assert.NotNull(dao.SelectIpList().StrException);

            new LSInstallDAO().CreateTableIpList();
            // 没有 DAO 写入 ls_iplist：像管理员那样直接写入两段
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand("INSERT INTO ls_iplist (ipstar,ipend) VALUES ('192168000001','192168000100'),('192168001001','192168001100')", conn))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }

            var list = dao.SelectIpList();
            Assert.Null(list.StrException);
            DataTable table = list.Ds.Tables[0];
            Assert.Equal(2, table.Rows.Count);
            // The test expects the rows in insertion order, with ipstar and ipend as text.
            Assert.Equal("192168000100", table.Rows[0]["ipend"]);
            Assert.Equal("192168001001", table.Rows[1]["ipstar"]);
        }
    }
}
