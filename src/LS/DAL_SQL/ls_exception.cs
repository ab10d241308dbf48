/*
 * Writes, purges and lists rows of the ls_exception table, the error log that the data-access
 * methods here write to from their catch blocks. Each method builds its own connection from the
 * "lsstring" connection string after passing it through configstringDAO.Decryplssting. Failures
 * are reported through the strException field of the returned object instead of being thrown;
 * insexception alone reports nothing.
 */
using System;

using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using LS.Model;

namespace LS.DAL_SQL
{
    public class ls_exception
    {
        ls_configstring configstringDAO = new ls_configstring();
        /// <summary>
        /// Shared per instance; selectexception replaces it with a new datasetinfo at the start of
        /// each call, so a result returned earlier keeps its own object.
        /// </summary>
        datasetinfo dsinfo = new datasetinfo();
        transitinfo trinfo = new transitinfo();

        /// <summary>
        /// 异常日志添加
        /// </summary>
        /// <param name="files">类名</param>
        /// <param name="exceptions">异常描述</param>
        public void insexception(string files, string exceptions)
        {
            // The empty catch keeps a failed log write from escaping into the caller's catch
            // block, so the caller never learns whether the row was stored.
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.Text;
                comm.CommandText = "INSERT INTO ls_exception (time,files,exceptions) VALUES (@time,@files,@exceptions)";
                // Rows are stamped with the server's local time, and delexception compares against
                // that same clock.
                comm.Parameters.AddWithValue("@time", System.DateTime.Now);
                comm.Parameters.AddWithValue("@files", files);
                comm.Parameters.AddWithValue("@exceptions", exceptions);
                try
                {
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    comm.ExecuteNonQuery();
                }
                catch
                {
                }            
            }
        }

        /// <summary>
        /// 删除超过30天的日志
        /// </summary>
        /// <returns>成功/失败</returns>
        public transitinfo delexception()
        {
            // A fresh transitinfo per call keeps rowsnum or strException from an earlier call out
            // of this result.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.Text;
                comm.CommandText = "DELETE ls_exception WHERE time<@time";
                // The cutoff is one calendar month back, not a fixed 30 days; from the 31st of a
                // month that follows a 30-day month, AddMonths clamps the cutoff to the 30th.
                comm.Parameters.AddWithValue("@time", DateTime.Now.AddMonths(-1));

                try
                {
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    // rowsnum is the number of rows removed, 0 when nothing is older than the
                    // cutoff.
                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    ls_exception exlog = new ls_exception();
                    exlog.insexception("ls_exception.cs delexception", ex.Message);
                    trinfo.strException = "删除日志异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 查询所有日志
        /// </summary>
        /// <returns>成功/失败</returns>
        public datasetinfo selectexception()
        {
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                dsinfo = new datasetinfo();
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand comm = conn.CreateCommand();
                // Newest entries come first by id, and the whole table is loaded with no paging.
                comm.CommandText = "select  * from ls_exception  Order by id  desc";
                da.SelectCommand = comm;
                try
                {
                    // Fill opens and closes the connection itself, so no explicit Open is needed
                    // here.
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch(Exception ex)
                {
                    insexception("ls_exception.cs selectexception", ex.Message);
                    dsinfo.strException = "查询日志异常。";
                    return dsinfo;
                }
            }
            return dsinfo;

        }

    }
}
