/*
 * Writes and prunes rows of the ls_exception table, which the DAO classes use as their error log.
 * insexception inserts the current time, a location label and a message, and discards any failure
 * of its own. delexception removes rows older than one month and reports the outcome through a
 * transitinfo, logging its own failure through insexception.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;

namespace LS.DAL_SQL
{
    public class ls_exception
    {
        /// <summary>
        /// Each method decrypts the configured lsstring connection string and opens its own
        /// connection with it.
        /// </summary>
        ls_configstring configstringDAO = new ls_configstring();
        /// <summary>
        /// 日志插入
        /// </summary>
        /// <param name="files">储存代码位置及名称</param>
        /// <param name="exceptions">异常信息</param>
        public void insexception(string files, string exceptions)
        {
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // The time is passed as a datetime value, as is delexception's cutoff.
                cmd.CommandText = "INSERT INTO ls_exception (time,files,exceptions) VALUES (@time,@files,@exceptions)";
                cmd.Parameters.AddWithValue("@time", System.DateTime.Now);
                cmd.Parameters.AddWithValue("@files", files);
                cmd.Parameters.AddWithValue("@exceptions", exceptions);
                // A failure to open or execute is caught and discarded, so a failed log write
                // returns normally with nothing recorded.
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// 删除日志
        /// </summary>
        public transitinfo delexception()
        {
            // nException stays -1 on success, and rowsnum is then the number of rows deleted; a
            // caught failure sets nException to 1 and leaves rowsnum at -1.
            transitinfo trinfo = new transitinfo();
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Entries older than one month from now are removed. The cutoff is passed as a
                // datetime value.
                cmd.CommandText = "DELETE ls_exception WHERE time<@time";
                // AddMonths keeps the time of day and clamps the day to the target month's length,
                // so a cutoff taken on the 31st lands on the 30th or earlier.
                cmd.Parameters.AddWithValue("@time", System.DateTime.Now.AddMonths(-1));
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    // The failure is recorded through insexception, which opens a separate
                    // connection of its own.
                    ls_exception log = new ls_exception();
                    log.insexception("ls_exception.cs delexception", exp.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
