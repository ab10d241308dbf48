/*
 * Reads and changes rows of the ls_department table over a SQL Server connection built from the
 * configured "lsstring" string after it passes through configstringDAO.Decryplssting. Each method
 * opens its own connection in a using block and binds the department name as a parameter. Each one
 * reports through a result object whose nException is -1 on success, or 1 when an exception was
 * caught and handed to exlog.insexception. Insert, update, delete and the existence check all fill
 * the single trinfo field. Renaming or deleting a department then rewrites staff records through
 * staffDAO, after the department row has changed.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 部门操作
    /// </summary>
    public class ls_departmentDAO
    {
        ls_configstring configstringDAO = new ls_configstring();
        ls_exception exlog = new ls_exception();
        /// <summary>
        /// Every write method and selectconn returns this same object. Each call resets only the
        /// members it uses, so a result held by a caller changes on the next call on this instance.
        /// </summary>
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        ls_staffDAO staffDAO = new ls_staffDAO();
        /// <summary>
        /// 增加部门
        /// </summary>
        public LS.Model.transitinfo insdepartment(string strDepartment)
        {
            // rowsnum starts at -1, so a caller sees -1 if the insert never ran. On success it
            // holds the affected row count, normally 1.
            trinfo.rowsnum = -1;
            trinfo.nException = -1;
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection conn = new SqlConnection(strcon))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "INSERT INTO ls_department (department) VALUES (@department)";

                // Nothing here rejects a name that already exists; selectconn can be called first
                // to test for one.
                cmd.Parameters.AddWithValue("@department", strDepartment);

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum =cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // On failure rowsnum stays -1 and nException becomes 1, so callers should tell
                    // failure from success by nException.
                    exlog.insexception("ls_departmentDAO.cs insdepartment", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 修改部门
        /// </summary>
        public LS.Model.transitinfo updatedepartment(string oldstrdepartment,string newstrdepartment)
        {
            trinfo.rowsnum = -1;
            trinfo.nException = -1;
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection conn = new SqlConnection(strcon))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Every row whose department equals the old name is renamed. rowsnum can exceed 1
                // when the name is stored more than once, and is 0 when the old name does not
                // exist.
                cmd.CommandText = "UPDATE ls_department SET department=@newstrdepartment where department=@oldstrdepartment";
                cmd.Parameters.AddWithValue("@newstrdepartment", newstrdepartment);
                cmd.Parameters.AddWithValue("@oldstrdepartment", oldstrdepartment);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // The staff reassignment that follows runs only if this statement did not
                    // throw, and it runs even when 0 rows matched. Its result is discarded, so
                    // trinfo reports only the department update.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();

                    //将旧部门用新部门代替
                    staffDAO.updatestaff_department(oldstrdepartment, newstrdepartment);
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_departmentDAO.cs updatedepartment", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 删除部门
        /// </summary>
        public LS.Model.transitinfo deldepartment(string strDepartment)
        {
            trinfo.rowsnum = -1;
            trinfo.nException = -1;
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection conn = new SqlConnection(strcon))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "DELETE ls_department where department=@department";

                cmd.Parameters.AddWithValue("@department", strDepartment);

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // Staff still listing the deleted name are then moved to the literal
                    // placeholder department through staffDAO, whether or not any row was deleted.
                    // That call's result is not checked.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();

                    //删除部门后将该部门员工置为"未设置"
                    staffDAO.updatestaff_department(strDepartment, "未设置");

                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_departmentDAO.cs deldepartment", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 检查部门是否存在
        /// </summary>
        public LS.Model.transitinfo selectconn(string strDepartment)
        {
            // rowscount is cleared to 0, so a failed query reads as no match. rowsnum is left as
            // the last write method set it.
            trinfo.nException = -1;
            trinfo.rowscount = 0;
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection conn = new SqlConnection(strcon))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select count(*) from ls_department where department=@department";

                cmd.Parameters.AddWithValue("@department", strDepartment);
                cmd.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // Count of rows with this name: 0 means absent, 1 present, and more than 1
                    // means duplicates.
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                    conn.Close();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_departmentDAO.cs selectconn", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;                    
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 选择所有部门
        /// </summary>
        public LS.Model.datasetinfo selectdepartment()
        {
            // Unlike the other methods, this one builds a fresh result per call, so earlier
            // results are not overwritten.
            LS.Model.datasetinfo info = new LS.Model.datasetinfo();
            info.nException = -1;
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection conn = new SqlConnection(strcon))
            {
                string strConditions = "select department from [ls_department]  Order by id";
                // Fill opens and closes the connection itself. The result is one table with the
                // single column department, ordered by id; on failure info.ds stays unset.
                SqlDataAdapter da = new SqlDataAdapter(strConditions, conn);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    info.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_departmentDAO.cs selectdepartment", ex.Message);
                    info.nException = 1;
                    return info;
                }
            }
            return info;
        }
    }
}
