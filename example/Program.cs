/*
 * Runs a fixed setup against the database through the DAO classes: tests the connection, creates
 * three tables, adds the two departments and staff 0001 only when they are missing, then prints
 * the departments and each staff row's number, name and department. Every step's TransitInfo goes
 * to Report, so a failing step is printed with its StrException and the run carries on.
 */
using System;
using System.Data;
using System.Linq;
using LS.DAL_SQL;
using LS.Model;

namespace Example
{
    /// <summary>
    /// 示例：建表，添加两个机构和一名员工，列出机构与员工
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            LSInstallDAO install = new LSInstallDAO();
            Report("测试连接", install.TestConn());
            Report("创建错误日志表", install.CreateTableException());
            Report("创建所属机构表", install.CreateTableDepartment());
            Report("创建员工表", install.CreateTableStaff());

            LSDepartmentDAO departmentDAO = new LSDepartmentDAO();
            foreach (string department in new[] { "办公室", "财务部" })
            {
                // GetDepartment is read afresh for each name, so a second run adds neither
                // department again.
                if (!departmentDAO.GetDepartment().Contains(department))
                {
                    Report("添加机构 " + department, departmentDAO.InsDepartment(department));
                }
            }

            LSStaffDAO staffDAO = new LSStaffDAO();
            if (staffDAO.DuplicateCheck("0001") == 0)
            {
                Report("添加员工 0001", staffDAO.Ins("0001", "zhangsan", "123456", "", "张三", "财务部", "员工", "13800000000", "zhangsan@example.com", "正常", "在职"));
            }

            Console.WriteLine("机构：" + string.Join("，", departmentDAO.GetDepartment()));
            DataSetInfo staff = staffDAO.GetStaff();
            Console.WriteLine("员工：");
            foreach (DataRow row in staff.Ds.Tables[0].Rows)
            {
                Console.WriteLine("  " + row["人员编号"] + " " + row["姓名"] + " " + row["所属机构"]);
            }
        }

        private static void Report(string step, TransitInfo result)
        {
            Console.WriteLine(step + "：" + (result.StrException ?? "成功"));
        }
    }
}
