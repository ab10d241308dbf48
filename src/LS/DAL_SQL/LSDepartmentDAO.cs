/*
 * Maintains the list of department names in ls_department and passes name changes and removals on
 * to LSStaffDAO. Each write opens its own connection from LSConfigStringDAO.DecryptLsString and
 * runs one parameterized statement. It stores the affected row count in TransitInfo.SuccessRows
 * or, on failure, logs through LSExceptionDAO and sets StrException. After a rename or delete,
 * UpStaffAll is called with the old name and its replacement. The two read methods return the
 * names in id order, as a DataTable or as a string array, and fall back to an empty result when
 * the query fails.
 */
using LS.Model;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace LS.DAL_SQL
{
    public class LSDepartmentDAO
    {
        private readonly LSExceptionDAO exlog = new LSExceptionDAO();
        private TransitInfo trinfo = new TransitInfo();
        /// <summary>
        /// Used by UpdateDepartment and DelDepartment to pass the old and replacement names to
        /// UpStaffAll.
        /// </summary>
        private readonly LSStaffDAO StaffDAO = new LSStaffDAO();
        private readonly LSConfigStringDAO ConfigStringDAO = new LSConfigStringDAO();

        /// <summary>
        /// 创建机构
        /// </summary>
        /// <param name="Department">机构名称</param>
        /// <returns></returns>
        public TransitInfo InsDepartment(string Department)
        {
            trinfo = new TransitInfo();

            using (var conn = new SqlConnection(ConfigStringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // No duplicate check is done here. Whether a repeated name is rejected depends on
                // constraints on ls_department, and a rejection surfaces as StrException.
                cmd.CommandText = "INSERT INTO ls_department (department) VALUES (@department)";
                cmd.Parameters.AddWithValue("@department", Department);

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    // SuccessRows is 1 when the row is inserted and is never assigned when the
                    // insert throws.
                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSDepartmentDAO.cs InsDepartment", e.Message);
                    trinfo.StrException = "添加机构异常。";
                    return trinfo;
                }
            }

            return trinfo;
        }

        /// <summary>
        /// 更新机构
        /// </summary>
        /// <param name="OldDepartment">原始机构名</param>
        /// <param name="NewDepartment">更新机构名</param>
        /// <returns></returns>
        public TransitInfo UpdateDepartment(string OldDepartment, string NewDepartment)
        {
            trinfo = new TransitInfo();

            using (var conn = new SqlConnection(ConfigStringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Every row carrying the old name is renamed. SuccessRows can be above 1 if names
                // repeat, or 0 if the old name is absent.
                cmd.CommandText = "UPDATE ls_department SET department=@newstrdepartment where department=@oldstrdepartment";
                cmd.Parameters.AddWithValue("@newstrdepartment", NewDepartment);
                cmd.Parameters.AddWithValue("@oldstrdepartment", OldDepartment);

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    // UpStaffAll runs only after the rename succeeds, even when zero rows matched.
                    // No transaction is opened here, so if UpStaffAll throws, the rename stays
                    // committed while StrException reports failure.
                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                    //同步 员工表中的参数
                    StaffDAO.UpStaffAll(OldDepartment, NewDepartment);
                }
                catch (Exception e)
                {
                    exlog.InsException("LSDepartmentDAO.cs UpdateDepartment", e.Message);
                    trinfo.StrException = "修改机构异常。";
                    return trinfo;
                }
            }

            return trinfo;
        }

        /// <summary>
        /// 删除机构
        /// </summary>
        /// <param name="Department">机构名</param>
        /// <returns></returns>
        public TransitInfo DelDepartment(string Department)
        {
            trinfo = new TransitInfo();

            using (var conn = new SqlConnection(ConfigStringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "DELETE ls_department where department=@department";
                cmd.Parameters.AddWithValue("@department", Department);

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    // After the delete, and whether or not a department row was removed, staff of
                    // that department are given the literal placeholder "未设置" through UpStaffAll.
                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                    //同步 员工表中的参数
                    StaffDAO.UpStaffAll(Department, "未设置");
                }
                catch (Exception e)
                {
                    exlog.InsException("LSDepartmentDAO.cs DelDepartment", e.Message);
                    trinfo.StrException = "删除机构异常。";
                    return trinfo;
                }
            }

            return trinfo;
        }

        /// <summary>
        /// 查询机构信息
        /// </summary>
        /// <returns></returns>
        public DataTable SelectDepartment()
        {
            DataTable data = new DataTable();
            using (var conn = new SqlConnection(ConfigStringDAO.DecryptLsString()))
            {
                // Fill opens and closes the connection itself. Only the department column is read,
                // ordered by id.
                SqlDataAdapter sda = new SqlDataAdapter("select department from [ls_department]  Order by id", conn);
                DataSet ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    // On failure, data stays the empty DataTable created above, which has no
                    // columns. Callers reading the department column must allow for that.
                    data = ds.Tables[0];
                }
                catch (Exception e)
                {
                    exlog.InsException("LSDepartmentDAO.cs SelectDepartment", e.Message);
                }
            }

            return data;
        }

        /// <summary>
        /// 获取机构名
        /// </summary>
        /// <returns>机构</returns>
        public string[] GetDepartment()
        {
            string[] departments = null;
            using (var conn = new SqlConnection(ConfigStringDAO.DecryptLsString()))
            {
                SqlDataAdapter sda = new SqlDataAdapter("select department from [ls_department]  Order by id", conn);
                DataSet ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    // Field<string> maps a database NULL to null, so the array can contain null
                    // entries.
                    departments = ds.Tables[0].AsEnumerable().Select(d => { return d.Field<string>("department"); }).ToArray();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSDepartmentDAO.cs GetDepartment", e.Message);
                }
            }

            // Guarantees a non-null result: a failed query returns an empty array rather than
            // null.
            if (departments == null)
            {
                departments = new string[0];
            }

            return departments;
        }
    }
}
