/*
 * Exercises LSDepartmentDAO on a fresh database that holds the exception, department and staff
 * tables plus the seeded department. Through LSStaffDAO it checks that renaming or deleting a
 * department also updates the staff rows that name it.
 */
using System.Data;
using System.Linq;
using LS.DAL_SQL;
using Xunit;

namespace DAL_SQL.Tests
{
    [Collection("stand-in")]
    public class DepartmentTests
    {
        private readonly LSDepartmentDAO dao = new LSDepartmentDAO();
        private readonly LSStaffDAO staff = new LSStaffDAO();

        public DepartmentTests(StandInFixture standIn)
        {
            standIn.UseNewDatabase();
            var install = new LSInstallDAO();
            install.CreateTableException();
            install.CreateTableDepartment();
            install.InsDepartment();
            install.CreateTableStaff();
        }

        [Fact]
        public void DepartmentsAreAddedRenamedDeletedAndListed()
        {
            Assert.Equal(1, dao.InsDepartment("财务部").SuccessRows);
            Assert.Equal(1, dao.InsDepartment("人事部").SuccessRows);
            staff.Ins("1001", "zhang", "p", "c1", "张三", "财务部", "无", "", "", "正常", "在职");
            staff.Ins("1002", "li", "p", "c2", "李四", "人事部", "无", "", "", "正常", "在职");

            var renamed = dao.UpdateDepartment("财务部", "财务处");
            Assert.Null(renamed.StrException);
            Assert.Equal(1, renamed.SuccessRows);
            // The rename cascades, so the staff member of the old department now reports the new
            // name.
            Assert.Equal("财务处", staff.GetStaffDep("1001"));

            Assert.Equal(1, dao.DelDepartment("人事部").SuccessRows);
            // Deleting a department moves its staff to 未设置, and their rows stay readable.
            Assert.Equal("未设置", staff.GetStaffDep("1002"));

            // 不存在的机构：什么也不改
            Assert.Equal(0, dao.UpdateDepartment("不存在", "新机构").SuccessRows);
            Assert.Equal(0, dao.DelDepartment("不存在").SuccessRows);

            // The list holds the department seeded by InsDepartment plus the renamed one. The
            // string array and the DataTable give them in the same order.
            Assert.Equal(new[] { "办公室", "财务处" }, dao.GetDepartment());
            Assert.Equal(new[] { "办公室", "财务处" }, dao.SelectDepartment().AsEnumerable().Select(r => r.Field<string>("department")));
        }
    }
}
