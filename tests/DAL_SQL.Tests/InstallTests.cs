/*
 * Drives LSInstallDAO through a full install on an empty database. Every CreateTable call succeeds
 * once and reports a fixed message when repeated, the Ins seeders fill their tables, and DelTable
 * drops a table so that it can be created again. A second test points lsstring at a server that
 * cannot be reached.
 */
using System;
using System.Data.SqlClient;
using LS.DAL_SQL;
using LS.Model;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class InstallTests
    {
        private readonly string connection;
        private readonly LSInstallDAO install = new LSInstallDAO();

        public InstallTests(StandInFixture standIn)
        {
            connection = standIn.UseNewDatabase();
        }

        [Fact]
        public void InstallCreatesSeedsAndDropsTables()
        {
            Assert.Null(install.TestConn().StrException);

            // All the table creators return TransitInfo, so they run in one loop, and a null
            // StrException means success.
            Func<TransitInfo>[] creates =
            {
                install.CreateTableException, install.CreateTableInformation, install.CreateTableNotice,
                install.CreateTableGuestBook, install.CreateTableStaff, install.CreateTableManagers,
                install.CreateTableDepartment, install.CreateTablePost, install.CreateTablePermission,
                install.CreateTableStaffLog, install.CreateTableEvent, install.CreateTableEventM,
                install.CreateTableForget, install.CreateTableManagerLog, install.CreateTableEmail,
                install.CreateTableSmsList, install.CreateTableMessageType, install.CreateTableCode,
                install.CreateTableSmsNotice, install.CreateTableIpList, install.CreateTableWechat,
                install.CreateTableWechatNotice, install.CreateTableManagerRank,
            };
            foreach (Func<TransitInfo> create in creates)
            {
                Assert.Null(create().StrException);
            }

            // Creating a table that already exists is reported through StrException, not thrown.
            Assert.Equal("创建员工表异常。", install.CreateTableStaff().StrException);
            Assert.Equal("创建通知微信表异常。", install.CreateTableWechatNotice().StrException);

            Assert.Null(install.InsInformation().StrException);
            Assert.Null(install.InsManagers("secret").StrException);
            Assert.Null(install.InsDepartment().StrException);
            Assert.Null(install.InsPost("员工").StrException);
            Assert.Null(install.InsPost("主管").StrException);
            Assert.Null(install.InsEmail().StrException);
            // A null post name makes the insert fail and returns the permission-table message.
            Assert.Equal("向权限表中写入数据异常。", install.InsPost(null).StrException);

            // Seeded values are read with plain SQL through Scalar, independent of the DAO
            // readers.
            Assert.Equal("secret", Scalar("select managerspwd from ls_managers where managersloginname='admin'"));
            Assert.Equal("办公室", Scalar("select department from ls_department"));
            // Two InsPost calls give two post rows.
            Assert.Equal(2, Scalar("select count(*) from ls_post"));
            Assert.Equal(10, Scalar("select logerrnum from ls_information"));
            Assert.Equal("smtp.163.com", Scalar("select smtpname from ls_email"));

            Assert.Null(install.DelTable("dbo.ls_post").StrException);
            // Once the table is gone, dropping it again under the bare name is reported as an
            // error.
            Assert.Equal("删除表异常。", install.DelTable("ls_post").StrException);
            // The post table can be created again after it was dropped.
            Assert.Null(install.CreateTablePost().StrException);
        }

        [Fact]
        public void TestConnReportsAServerThatIsNotThere()
        {
            // Port 1 with a two-second timeout makes the connection attempt fail quickly.
            CallerConfig.SetConnectionString("lsstring", "Data Source=127.0.0.1,1;Initial Catalog=ls;User ID=sa;Password=x;Connect Timeout=2");
            Assert.Equal("测试数据库连接异常。", install.TestConn().StrException);
        }

        /// <summary>
        /// Runs one query on its own connection to the test database and returns the first column
        /// of the first row, or null when the query returns no rows.
        /// </summary>
        private object Scalar(string sql)
        {
            using (SqlConnection conn = new SqlConnection(connection))
            {
                conn.Open();
                return new SqlCommand(sql, conn).ExecuteScalar();
            }
        }
    }
}
