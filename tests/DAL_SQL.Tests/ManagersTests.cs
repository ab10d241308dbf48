/*
 * Exercises LSManagersDAO on a new database for each test. The constructor creates the exception
 * and managers tables and seeds one manager through InsManagers. One test then adds two managers
 * and walks through duplicate checks, lookups, edits and deletes in order, each step relying on
 * rows left by the earlier ones. The seeded manager is counted in every total, which is why the
 * counts run one above the rows the test adds.
 */
using System.Data;
using LS.DAL_SQL;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class ManagersTests
    {
        private readonly LSManagersDAO dao = new LSManagersDAO();

        /// <summary>
        /// UseNewDatabase has to run before any DAO call, because it repoints the shared connection
        /// setting at an empty database; xUnit builds a new instance for each test, so each test
        /// gets its own tables.
        /// </summary>
        public ManagersTests(StandInFixture standIn)
        {
            standIn.UseNewDatabase();
            LSInstallDAO install = new LSInstallDAO();
            install.CreateTableException();
            Assert.Null(install.CreateTableManagers().StrException);
            Assert.Null(install.InsManagers("admin-pwd").StrException);
        }

        [Fact]
        public void ManagersAreAddedLookedUpEditedAndDeleted()
        {
            // 添加前的重复检查：登录名或证件号与已有管理员相同
            Assert.Equal(0, dao.SelectConn("110", "li"));
            Assert.Equal(1, dao.InsManager("li", "p1", "李四", "110", "管理员", "正常").SuccessRows);
            Assert.Equal(1, dao.InsManager("wang", "p2", "王五", "220", "超级管理员", "正常").SuccessRows);
            // Either argument is matched against both the login and the ID-number column: "110"
            // passed second still finds the row whose ID number is 110.
            Assert.Equal(1, dao.SelectConn("999", "li"));
            Assert.Equal(1, dao.SelectConn("new", "110"));
            // The no-argument count follows the 超级 rank: it is 2 here for the seeded manager and
            // "wang", and becomes 3 once "li" is changed to 超级管理员 below.
            Assert.Equal(2, dao.SelectConn());

            // GetId accepts a login or an ID number and returns an empty string when neither
            // matches.
            string liId = dao.GetId("li");
            Assert.Equal(liId, dao.GetId("110"));
            Assert.NotEqual(liId, dao.GetId("wang"));
            Assert.Equal(string.Empty, dao.GetId("nobody"));

            Assert.Equal("李四", dao.SelectManager(liId).Ds.Tables[0].Rows[0]["managersname"]);
            Assert.Equal("王五", dao.SelectManagerLoginName("wang").Ds.Tables[0].Rows[0]["managersname"]);
            Assert.Equal(0, dao.SelectManagerLoginName("nobody").Ds.Tables[0].Rows.Count);
            // Rank search matches part of the text, so 管理员 finds all three rows while 超级 finds
            // only the two super-rank ones.
            Assert.Equal(3, dao.SelectManagerStaff().Ds.Tables[0].Rows.Count);
            Assert.Equal(3, dao.SelectRank("管理员").Ds.Tables[0].Rows.Count);
            Assert.Equal(2, dao.SelectRank("超级").Ds.Tables[0].Rows.Count);
            Assert.Equal("超级管理员", dao.GetRank("wang"));
            Assert.Equal(string.Empty, dao.GetRank("nobody"));

            // The five-argument UpdateManager rewrites name, ID number, rank and state by row id,
            // the two-argument overload changes only the password, and UpdateState works by login.
            Assert.Equal(1, dao.UpdateManager(liId, "李四四", "111", "超级管理员", "正常").SuccessRows);
            Assert.Equal(1, dao.UpdateManager(liId, "p9").SuccessRows);
            Assert.Null(dao.UpdateState("li", "禁用").StrException);
            DataRow li = dao.SelectManagerLoginName("li").Ds.Tables[0].Rows[0];
            Assert.Equal(new object[] { "李四四", "111", "超级管理员", "禁用", "p9" },
                new[] { li["managersname"], li["shenfenzheng"], li["rank"], li["zhuangtai"], li["managerspwd"] });
            Assert.Equal(3, dao.SelectConn());

            // DelManager works by login; a second delete reports 0 rows instead of failing.
            Assert.Equal(1, dao.DelManager("li").SuccessRows);
            Assert.Equal(0, dao.DelManager("li").SuccessRows);
            Assert.Equal(string.Empty, dao.GetId("li"));
        }
    }
}
