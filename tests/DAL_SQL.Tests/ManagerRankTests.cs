/*
 * Grants, lists and revokes ranks with LSManagerRankDAO on a fresh database. Select returns the
 * rank names held by an id, and SelectM returns the ids that hold a rank name.
 */
using System;
using LS.DAL_SQL;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class ManagerRankTests
    {
        private readonly LSManagerRankDAO dao = new LSManagerRankDAO();

        public ManagerRankTests(StandInFixture standIn)
        {
            standIn.UseNewDatabase();
            LSInstallDAO install = new LSInstallDAO();
            install.CreateTableException();
            Assert.Null(install.CreateTableManagerRank().StrException);
        }

        /// <summary>
        /// Sorts in place by ordinal comparison, so results can be compared without relying on the
        /// order the database returns them in.
        /// </summary>
        private static string[] Sorted(string[] values)
        {
            Array.Sort(values, StringComparer.Ordinal);
            return values;
        }

        [Fact]
        public void RanksAreGrantedListedAndRevoked()
        {
            Assert.Equal(1, dao.Ins("1", "员工管理").SuccessRows);
            Assert.Equal(1, dao.Ins("1", "公告管理").SuccessRows);
            Assert.Equal(1, dao.Ins("2", "员工管理").SuccessRows);

            Assert.Equal(Sorted(new[] { "公告管理", "员工管理" }), Sorted(dao.Select("1")));
            Assert.Equal(new[] { "1", "2" }, Sorted(dao.SelectM("员工管理")));
            Assert.Empty(dao.Select("9"));

            Assert.Equal(1, dao.Del("1", "公告管理").SuccessRows);
            Assert.Equal(new[] { "员工管理" }, dao.Select("1"));
            // Del with only an id removes every rank held by that id.
            Assert.Equal(1, dao.Del("2").SuccessRows);
            Assert.Equal(new[] { "1" }, dao.SelectM("员工管理"));

            // 撤销不存在的权限不算错误
            Assert.Equal(0, dao.Del("9").SuccessRows);
            // Revoking a rank that was already removed also reports no exception.
            Assert.Null(dao.Del("1", "公告管理").StrException);
        }
    }
}
