/*
 * Reads and changes industry or region names in SQL Server through the "lsstring" connection
 * string, with each method opening its own connection and running parameterized SQL. Write methods
 * report through the shared trinfo field, and read methods return a fresh datasetinfo. Every
 * failure is logged through exlog and flagged as nException = 1, and -1 stays as the no-error
 * value. A rename or delete matches ls_department and ls_staff rows by the industry name rather
 * than by id, so both methods run all three statements in one transaction. updateIndustry calls
 * selectIndustry(nId) first to learn the name being replaced.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// Keeps no connection between calls; only the result holders and helper objects below live on
    /// the instance.
    /// </summary>
    public class ls_industryDAO
    {
        /// <summary>
        /// Receives each caught exception's message along with a method label.
        /// </summary>
        ls_exception exlog = new ls_exception();
        ls_departmentDAO departmentDAO = new ls_departmentDAO();
        /// <summary>
        /// Reused by every write method and by selectconn, and reset at the start of each, so a
        /// later call on the same instance overwrites the earlier outcome.
        /// </summary>
        private transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Written only by updateIndustry, which uses it to hold the row read before a rename.
        /// </summary>
        private datasetinfo dsinfo = new datasetinfo();
        //插行业或区域
        public transitinfo insIndustry(string strIndustry)
        {
            // -1 is the starting value for both fields; on success rowsnum becomes the count of
            // inserted rows, 1 for a single insert.
            trinfo.rowsnum = -1;
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd;
                cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "INSERT INTO ls_industry (industry) VALUES (@industry)";
                cmd.Parameters.AddWithValue("@industry", strIndustry);
                //执行
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // Inserts whatever name is given, and nothing here checks for duplicates;
                    // selectconn is the existence check.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_industryDAO.cs insIndustry", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        //更改行业
        public transitinfo updateIndustry(int nId, string strIndustry)
        {
            trinfo.rowsnum = -1;
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {//初始化SQL查询
                // The old name is read before any update so the department and staff rows still
                // carrying it can be matched; reading it afterwards would return the new name and
                // match nothing. No row with this id is reported as nException = 1 too.
                dsinfo = this.selectIndustry(nId);
                // The nException test comes first, so Tables[0] is never read when the lookup
                // failed and its DataSet may not have been set.
                if (dsinfo.nException > 0 || dsinfo.ds.Tables[0].Rows.Count == 0)
                {
                    trinfo.nException = 1;
                    return trinfo;
                }
                // Only the first matching row is read, since id is used as a single-row key.
                string oldindustry = dsinfo.ds.Tables[0].Rows[0]["industry"].ToString();

                SqlCommand cmdindustry;//行业更改
                cmdindustry = conn.CreateCommand();
                cmdindustry.CommandType = CommandType.Text;
                cmdindustry.CommandText = "UPDATE ls_industry SET industry=@industry where id=@id";
                cmdindustry.Parameters.AddWithValue("@industry", strIndustry);
                cmdindustry.Parameters.AddWithValue("@id", nId);
                SqlCommand cmddepartment;//部门更改
                cmddepartment = conn.CreateCommand();
                // Renames every department row carrying the old name, so two industries sharing a
                // name would both be affected.
                cmddepartment.CommandText = "UPDATE ls_department SET industry=@industry WHERE industry=@oldindustry ";
                cmddepartment.Parameters.AddWithValue("@industry", strIndustry);
                cmddepartment.Parameters.AddWithValue("@oldindustry", oldindustry);
                SqlCommand cmdstaff;//职员更改
                cmdstaff = conn.CreateCommand();
                cmdstaff.CommandText = "UPDATE ls_staff SET [行业或区域]=@industry WHERE [行业或区域]=@oldindustry ";
                cmdstaff.Parameters.AddWithValue("@industry", strIndustry);
                cmdstaff.Parameters.AddWithValue("@oldindustry", oldindustry);
                //开启事务
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }
                // Begun only after the connection is open, since a transaction needs an open
                // connection.
                SqlTransaction transaction = conn.BeginTransaction();
                //执行
                try
                {
                    // SqlClient refuses to run a command on a connection with a pending local
                    // transaction unless the command carries that transaction.
                    cmdindustry.Transaction = transaction;
                    cmddepartment.Transaction = transaction;
                    cmdstaff.Transaction = transaction;
                    cmdindustry.ExecuteNonQuery();
                    cmddepartment.ExecuteNonQuery();
                    cmdstaff.ExecuteNonQuery();
                    // Set to 1 to mean success, not the number of rows changed; the department and
                    // staff updates may touch zero rows or many.
                    trinfo.rowsnum = 1;
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // Undoes whichever of the three updates already ran, so the industry name and
                    // its department and staff references never end up half renamed.
                    transaction.Rollback();
                    exlog.insexception("ls_industryDAO.cs updateIndustry", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        //删除行业
        public transitinfo delIndustry(string strIndustry)
        {
            trinfo.rowsnum = -1;
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {//初始化SQL查询
                SqlCommand cmdIndustry = conn.CreateCommand();//行业
                // Deletes by name, so every ls_industry row with that name is removed, not just
                // one.
                cmdIndustry.CommandText = "DELETE ls_industry where industry=@industry";
                cmdIndustry.Parameters.AddWithValue("@industry", strIndustry);
                SqlCommand cmddepartment = conn.CreateCommand();//部门
                cmddepartment.CommandText = "DELETE ls_department WHERE industry=@industry";
                cmddepartment.Parameters.AddWithValue("industry", strIndustry);
                SqlCommand cmdstaff = conn.CreateCommand();//职员
                cmdstaff.CommandText = "DELETE ls_staff WHERE [行业或区域]=@industry";
                cmdstaff.Parameters.AddWithValue("industry", strIndustry);
                //开启事务
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }
                SqlTransaction transaction = conn.BeginTransaction();
                try
                {
                    cmdIndustry.Transaction = transaction;//行业
                    cmddepartment.Transaction = transaction;
                    cmdstaff.Transaction = transaction;
                    // All three deletes run inside the same transaction, so a failure in any of
                    // them leaves all three tables unchanged.
                    cmdIndustry.ExecuteNonQuery();
                    cmddepartment.ExecuteNonQuery();
                    cmdstaff.ExecuteNonQuery();
                    // Reports 1 even when no row matched the name.
                    trinfo.rowsnum = 1;
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    exlog.insexception("ls_industryDAO.cs delIndustry", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        //判断行业或区域是否存在
        public transitinfo selectconn(string strIndustry)
        {
            // Only nException and rowscount are reset here; rowsnum keeps the value from the
            // previous call, so callers should read rowscount.
            trinfo.nException = -1;
            trinfo.rowscount = 0;
            using (SqlConnection sqlcon = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = sqlcon.CreateCommand();
                cmd.CommandText = "select count(*) from ls_industry where industry=@industry";
                cmd.Parameters.AddWithValue("@industry", strIndustry);
                cmd.CommandType = CommandType.Text;
                try
                {
                    if (sqlcon.State == System.Data.ConnectionState.Closed)
                    {
                        sqlcon.Open();
                    }
                    // COUNT(*) gives 0 when the name is absent and 1 when present; a value above 1
                    // means the name is stored more than once.
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                    sqlcon.Close();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_industryDAO.cs selectconn", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }

        }
        //查询所有行业或区域
        public datasetinfo selectIndustry()
        {
            // A new object per call, so results from separate reads do not overwrite each other.
            datasetinfo dsindustry = new datasetinfo();
            dsindustry.nException = -1;
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                string query = "select * from [ls_industry]  Order by id";
                // Fill opens the closed connection itself and closes it again afterwards, which is
                // why this method has no Open call.
                SqlDataAdapter sda = new SqlDataAdapter(query, conn);
                DataSet ds = new DataSet();
                try
                {

                    sda.Fill(ds);
                    // The DataSet is attached only on success; after a failure, ds is left unset
                    // and callers must check nException first.
                    dsindustry.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_industryDAO.cs selectIndustry", ex.Message);
                    dsindustry.nException = 1;
                    return dsindustry;
                }
            }
            return dsindustry;
        }

        //查询一行业或区域
        public datasetinfo selectIndustry(int nId)
        {
            datasetinfo dsindustry = new datasetinfo();
            dsindustry.nException = -1;
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                // Returns either one row or none for the given id.
                string query = "select * from [ls_industry]  WHERE id=@id";
                SqlDataAdapter sda = new SqlDataAdapter(query, conn);
                sda.SelectCommand.Parameters.AddWithValue("@id", nId);
                DataSet ds = new DataSet();
                try
                {

                    // An unknown id produces an empty table rather than an exception, which
                    // updateIndustry detects through Rows.Count.
                    sda.Fill(ds);
                    dsindustry.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_industryDAO.cs selectIndustry", ex.Message);
                    dsindustry.nException = 1;
                    return dsindustry;
                }
            }
            return dsindustry;
        }
    }
}
