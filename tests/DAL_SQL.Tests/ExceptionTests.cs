/*
 * Checks the error log kept by LSExceptionDAO. Listing fails with a message before the table
 * exists, failures inside other DAOs add rows to the log, and DelException purges only entries
 * older than a month.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LS.DAL_SQL;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class ExceptionTests
    {
        private readonly string connection;
        private readonly LSExceptionDAO exlog = new LSExceptionDAO();

        public ExceptionTests(StandInFixture standIn)
        {
            connection = standIn.UseNewDatabase();
        }

        [Fact]
        public void ErrorsAreLoggedListedAndPurgedAfterAMonth()
        {
            Assert.Equal("查询异常列表出现异常。", exlog.SelectException().StrException);
            Assert.Null(new LSInstallDAO().CreateTableException().StrException);

            exlog.InsException("a.cs", "第一个错误");
            // InsEmail runs while the email table is missing, so its failure is logged as a
            // further row that names ls_email.
            new LSInstallDAO().InsEmail();
            using (SqlConnection conn = new SqlConnection(connection))
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand("INSERT INTO ls_exception (time,files,exceptions) VALUES (@t,'old.cs','旧错误')", conn);
                // This row, written directly and dated two months back, is the only one old enough
                // to be purged.
                cmd.Parameters.AddWithValue("@t", DateTime.Now.AddMonths(-2));
                cmd.ExecuteNonQuery();
            }

            DataTable log = exlog.SelectException().Ds.Tables[0];
            Assert.Equal(3, log.Rows.Count);
            // Rows come back oldest first. managertime is 19 characters of text that starts with
            // the date.
            Assert.Equal("旧错误", log.Rows[0]["exceptions"]);
            Assert.Equal("第一个错误", log.Rows[1]["exceptions"]);
            Assert.Contains("ls_email", (string)log.Rows[2]["exceptions"]);
            Assert.Equal(DateTime.Now.AddMonths(-2).ToString("yyyy-MM-dd"), ((string)log.Rows[0]["managertime"]).Substring(0, 10));
            Assert.Equal(19, ((string)log.Rows[1]["managertime"]).Length);

            Assert.Equal(1, exlog.DelException().SuccessRows);
            Assert.Equal(2, exlog.SelectException().Ds.Tables[0].Rows.Count);
            // A second purge finds nothing left to delete.
            Assert.Equal(0, exlog.DelException().SuccessRows);
        }
    }
}
