/*
 * Tests LSPermissionDAO on four grants made in the constructor: s1 holds 审核 for 办公室 and 财务科 and 发布
 * for 办公室, and s2 holds 审核 for 所有. A 所有 grant satisfies a check for any department, and asking for
 * 所有 returns the grants of every department.
 */
using System.Data;
using System.Linq;
using GARTATRO.DAL_SQL;
using LS.DAL_SQL;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class PermissionTests
    {
        private readonly LSPermissionDAO dao = new LSPermissionDAO();

        public PermissionTests(StandInFixture standIn)
        {
            standIn.UseNewDatabase();
            new LSInstallDAO().CreateTablePermission();
            dao.InsPermission("s1", "张三", "审核", "办公室");
            dao.InsPermission("s1", "张三", "审核", "财务科");
            dao.InsPermission("s2", "李四", "审核", "所有");
            dao.InsPermission("s1", "张三", "发布", "办公室");
        }

        /// <summary>
        /// Joins staff id and department and sorts the results, so comparisons do not depend on row
        /// order.
        /// </summary>
        private static string[] Staff(DataTable table)
        {
            return table.AsEnumerable().Select(r => r.Field<string>("staffid") + r.Field<string>("managedepartment")).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void GrantQueryCheckRevoke()
        {
            // The three-argument check looks at one department and accepts a 所有 grant, so s2
            // passes for 人事科; the two-argument check accepts any department.
            Assert.True(dao.ExistStaff("s1", "审核", "办公室"));
            Assert.True(dao.ExistStaff("s2", "审核", "人事科"));
            Assert.False(dao.ExistStaff("s1", "审核", "人事科"));
            Assert.True(dao.ExistStaff("s1", "发布"));
            Assert.False(dao.ExistStaff("s2", "发布"));

            // The two-argument SelectPermission returns a DataTable; the three-argument overload
            // returns a DataSetInfo narrowed to one staff id.
            Assert.Equal(new[] { "s1办公室", "s2所有" }, Staff(dao.SelectPermission("审核", "办公室")));
            Assert.Equal(new[] { "s1办公室", "s1财务科", "s2所有" }, Staff(dao.SelectPermission("审核", "所有")));
            Assert.Equal(new[] { "s1财务科" }, Staff(dao.SelectPermission("审核", "财务科", "s1").Ds.Tables[0]));
            // GetDepartment lists the departments a staff id holds for one kind.
            Assert.Equal(new[] { "办公室", "财务科" }, dao.GetDepartment("s1", "审核").OrderBy(d => d));

            // Del with a staff id and a kind removes every matching grant, here two; Del with a
            // single row id removes one row, and repeating it reports 0.
            Assert.Equal(2, dao.Del("s1", "审核").SuccessRows);
            Assert.False(dao.ExistStaff("s1", "审核"));
            string id = dao.SelectPermission("发布", "所有").Rows[0]["id"].ToString();
            Assert.Equal(1, dao.Del(id).SuccessRows);
            Assert.Equal(0, dao.Del(id).SuccessRows);
            Assert.Empty(dao.GetDepartment("s1", "发布"));
        }

        [Fact]
        public void NullFiltersAreDropped()
        {
            GARTATRO.Model.DataSetInfo info = dao.SelectPermission("审核", "所有", null);
            Assert.Null(info.StrException);
            Assert.Equal(new[] { "s1办公室", "s1财务科", "s2所有" }, Staff(info.Ds.Tables[0]));
            // With a null kind, GetDepartment spans all kinds but lists each department once: s1's
            // three grants give two names because 办公室 is granted under both 审核 and 发布.
            Assert.Equal(new[] { "办公室", "财务科" }, dao.GetDepartment("s1", null).OrderBy(d => d));
        }
    }
}
