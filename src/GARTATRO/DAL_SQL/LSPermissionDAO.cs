/*
 * Manages ls_permission rows, each linking a staff id and name to a role and a managed department.
 * The department value '所有' is matched by the department filters for any department asked. Inserts
 * and deletes return a TransitInfo holding the rows affected or an error text. Lookups return a
 * DataTable, a DataSetInfo, a department array or a boolean. Both SelectPermission overloads and
 * the three-argument ExistStaff accept a row whose department is either the one asked or '所有'.
 * Each method opens its own connection from ConfigstringDAO.DecryptLsString and logs failures
 * through exlog.
 */
using LS.DAL_SQL;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace GARTATRO.DAL_SQL
{
    public class LSPermissionDAO
    {
        /// <summary>
        /// Result holder for inserts and deletes, replaced with a new TransitInfo on each call.
        /// </summary>
        private GARTATRO.Model.TransitInfo trinfo = new GARTATRO.Model.TransitInfo();
        /// <summary>
        /// Reset by both SelectPermission overloads; only the three-argument overload returns it.
        /// </summary>
        private GARTATRO.Model.DataSetInfo dsinfo = new GARTATRO.Model.DataSetInfo();

        private readonly GARTATRO.Model.Mg mg = new GARTATRO.Model.Mg();
        private readonly LSExceptionDAO exlog = new LSExceptionDAO();
        private readonly LSConfigStringDAO ConfigstringDAO = new LSConfigStringDAO();

        /// <summary>
        /// 增加权限
        /// </summary>
        /// <param name="StaffId"></param>
        /// <param name="Staff"></param>
        /// <param name="Role"></param>
        /// <param name="Department"></param>
        /// <returns></returns>
        public GARTATRO.Model.TransitInfo InsPermission(string StaffId, string Staff, string Role, string Department)
        {
            trinfo = new GARTATRO.Model.TransitInfo();
            using (SqlConnection connection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                // No duplicate check happens here; ExistStaff can be called first to see whether
                // the staff id already holds the role.
                command.CommandText = @"INSERT INTO ls_permission (staffid,staff,role,managedepartment) VALUES (@staffid,@staff,@role,@managedepartment)";
                command.Parameters.AddWithValue("@staffid", StaffId);
                command.Parameters.AddWithValue("@staff", Staff);
                command.Parameters.AddWithValue("@role", Role);
                command.Parameters.AddWithValue("@managedepartment", Department);
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    trinfo.SuccessRows = command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSPermissionDAO.cs InsPermission", e.Message);
                    trinfo.StrException = "插入权限异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 删除员工权限
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public GARTATRO.Model.TransitInfo Del(string Id)
        {
            trinfo = new GARTATRO.Model.TransitInfo();
            using (SqlConnection connection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                // Removes the permission row with this id. SuccessRows is 0 when no row has that
                // id.
                command.CommandText = @"DELETE ls_permission where id=@id";
                command.Parameters.AddWithValue("@id", Id);
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    trinfo.SuccessRows = command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSPermissionDAO.cs Del", e.Message);
                    trinfo.StrException = "删除权限异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 删除员工
        /// </summary>
        /// <param name="StaffId"></param>
        /// <param name="Role"></param>
        /// <returns></returns>
        public GARTATRO.Model.TransitInfo Del(string StaffId, string Role)
        {
            trinfo = new GARTATRO.Model.TransitInfo();
            using (SqlConnection connection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                // Removes every row for this staff id and role across all departments. For
                // example, a staff member with two matching rows loses both, and SuccessRows is 2.
                command.CommandText = @"DELETE ls_permission where staffid=@staffid AND role=@role";
                command.Parameters.AddWithValue("@staffid", StaffId);
                command.Parameters.AddWithValue("@role", Role);
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    trinfo.SuccessRows = command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSPermissionDAO.cs Del", e.Message);
                    trinfo.StrException = "删除权限异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 查询权限
        /// </summary>
        /// <param name="Role"></param>
        /// <param name="Department"></param>
        /// <returns></returns>
        public DataTable SelectPermission(string Role, string Department)
        {
            DataTable dt = new DataTable();
            string strDep = string.Empty;
            // Any department other than '所有' limits results to rows managing that department or
            // '所有'. Passing '所有' returns every row for the role. For example, role R with
            // Department "A" returns rows for "A" and '所有' but not for "B".
            if (!string.Equals(Department, "所有"))
            {
                strDep = " AND (managedepartment=@department OR managedepartment='所有')";
            }
            dsinfo = new GARTATRO.Model.DataSetInfo();
            using (SqlConnection connection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "select * from [ls_permission] WHERE role =@role" + strDep;
                command.Parameters.AddWithValue("@role", Role);
                // @department is bound even when strDep is empty; SQL Server ignores a parameter
                // the statement does not use.
                command.Parameters.AddWithValue("@department", Department);
                SqlDataAdapter myDa = new SqlDataAdapter();
                DataSet myDs = new DataSet();
                myDa.SelectCommand = command;
                try
                {
                    myDa.Fill(myDs);
                    // On failure an empty DataTable is returned after logging, so an error and an
                    // empty result look the same to callers.
                    dt = myDs.Tables[0];
                }
                catch (Exception e)
                {
                    exlog.InsException("LSPermissionDAO.cs SelectPermission", e.Message);
                }
            }
            return dt;
        }
        /// <summary>
        /// Applies the same department filter as the two-argument overload, plus an optional exact
        /// staff id match. Results come back in a DataSetInfo, with StrException set on failure,
        /// rather than as a bare DataTable.
        /// </summary>
        public GARTATRO.Model.DataSetInfo SelectPermission(string Role, string Department, string StaffId)
        {
            System.Text.StringBuilder Condition = new System.Text.StringBuilder();
            if (!string.Equals(Department, "所有"))
            {
                Condition.Append(" AND (managedepartment = @department OR managedepartment = '所有') ");
            }
            if (!string.IsNullOrWhiteSpace(StaffId))
            {
                Condition.Append(" AND staffid=@staffid ");
            }
            dsinfo = new GARTATRO.Model.DataSetInfo();
            using (SqlConnection connection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "select * from [ls_permission] WHERE role=@role " + Condition.ToString();
                command.Parameters.AddWithValue("@role", Role);
                command.Parameters.AddWithValue("@department", Department);
                // A null StaffId is sent as DBNull.Value, because a parameter whose value is null
                // counts as not supplied. The value matters only when the staffid condition was
                // appended.
                command.Parameters.AddWithValue("@staffid", (object)StaffId ?? DBNull.Value);
                SqlDataAdapter myDa = new SqlDataAdapter();
                DataSet myDs = new DataSet();
                myDa.SelectCommand = command;
                try
                {
                    myDa.Fill(myDs);
                    dsinfo.Ds = myDs;
                }
                catch (Exception e)
                {
                    exlog.InsException("LSPermissionDAO.cs SelectPermission", e.Message);
                    dsinfo.StrException = "查询权限异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 查询部门权限
        /// </summary>
        /// <param name="Role"></param>
        /// <param name="StaffId"></param>
        /// <returns></returns>
        public string[] GetDepartment(string StaffId, string Role)
        {
            // Stays null unless the query succeeds. The final ?? turns a failure into an empty
            // array, so callers never receive null.
            string[] departments = null;
            string Condition = string.Empty;
            // A blank Role lists the staff member's departments across all roles; otherwise the
            // method returns only the departments granted under that role.
            if (!string.IsNullOrWhiteSpace(Role))
            {
                Condition = " AND role=@role ";
            }
            using (SqlConnection connection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                // distinct collapses repeats; for example, rows A, A, B give A and B. With no
                // ORDER BY, their order is not fixed.
                command.CommandText = "select distinct managedepartment from [ls_permission] WHERE staffid =@staffid" + Condition;
                command.Parameters.AddWithValue("@role", (object)Role ?? DBNull.Value);
                command.Parameters.AddWithValue("@staffid", StaffId);
                SqlDataAdapter myDa = new SqlDataAdapter();
                DataSet myDs = new DataSet();
                myDa.SelectCommand = command;
                try
                {
                    myDa.Fill(myDs);
                    // Field<string> returns null for a NULL managedepartment, so the array can
                    // contain null entries.
                    departments = myDs.Tables[0].AsEnumerable().Select(d => d.Field<string>("managedepartment")).ToArray();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSPermissionDAO.cs GetDepartment", e.Message);
                }
            }
            return departments ?? new string[] { };
        }

        /// <summary>
        /// 判断部门员工的权限是否已经存在
        /// </summary>
        /// <param name="StaffId"></param>
        /// <param name="Role"></param>
        /// <returns></returns>
        public bool ExistStaff(string StaffId, string Role)
        {
            // Set to true when at least one row pairs this staff id with this role in any
            // department. A failed query leaves it false, which is the same answer as no match.
            bool exists = false;
            using (SqlConnection connection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "select count(*) from ls_permission where role=@role AND staffid =@staffid";
                command.Parameters.AddWithValue("@role", Role);
                command.Parameters.AddWithValue("@staffid", StaffId);
                command.CommandType = CommandType.Text;
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                try
                {
                    object ret = command.ExecuteScalar();
                    // count(*) always yields one value. Any count above zero means the pair
                    // exists, so duplicate rows still give true.
                    if (ret != null && (Convert.ToInt32(ret, mg.Cu()) > 0))
                    {
                        exists = true;
                    }
                }
                catch (Exception e)
                {
                    exlog.InsException("LSPermissionDAO.cs ExistStaff", e.Message);
                }
            }
            return exists;
        }

        /// <summary>
        /// Works like the two-argument check, but the row must also manage Department or '所有'. For
        /// example, a staff member holding the role for '所有' passes for any Department.
        /// </summary>
        public bool ExistStaff(string StaffId, string Role, string Department)
        {
            bool exists = false;
            using (SqlConnection connection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "select count(*) from ls_permission where role=@role AND staffid =@staffid AND (managedepartment=@managedepartment OR managedepartment='所有')";
                command.Parameters.AddWithValue("@role", Role);
                command.Parameters.AddWithValue("@staffid", StaffId);
                command.Parameters.AddWithValue("@managedepartment", Department);
                command.CommandType = CommandType.Text;
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                try
                {
                    object ret = command.ExecuteScalar();
                    if (ret != null && (Convert.ToInt32(ret, mg.Cu()) > 0))
                    {
                        exists = true;
                    }
                }
                catch (Exception e)
                {
                    exlog.InsException("LSPermissionDAO.cs ExistStaff", e.Message);
                }
            }
            return exists;
        }
    }
}
