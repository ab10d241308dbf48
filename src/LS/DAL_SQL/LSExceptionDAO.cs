/*
 * Keeps an error log in the ls_exception table, and every other DAO writes to it through
 * InsException. Callers can also purge old entries and list the log. InsException never reports
 * failure back, while DelException and SelectException set StrException on their returned
 * TransitInfo or DataSetInfo when the query fails.
 */
using LS.Model;
using System;
using System.Data;
using System.Data.SqlClient;

namespace LS.DAL_SQL
{
    public class LSExceptionDAO
    {
        private readonly Mg mg = new Mg();

        private TransitInfo trinfo = new TransitInfo();
        private DataSetInfo dsinfo = new DataSetInfo();
        private readonly LSConfigStringDAO ConfigstringDAO = new LSConfigStringDAO();

        /// <summary>
        /// 插入异常日志
        /// </summary>
        /// <param name="Files">关联文件</param>
        /// <param name="Exceptions">异常</param>
        public void InsException(string Files, string Exceptions)
        {
            // Only failures inside the try are swallowed. A connection string that the
            // SqlConnection constructor rejects still throws, and for the other DAOs that happens
            // from inside their own catch blocks.
            using (var conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "INSERT INTO ls_exception (time,files,exceptions) VALUES (@datetimenow,@files,@exceptions)";
                cmd.Parameters.AddWithValue("@files", Files);
                cmd.Parameters.AddWithValue("@exceptions", Exceptions);
                // The timestamp is sent as a string formatted with mg.Cu(), not as a DateTime,
                // unlike the cutoff in DelException.
                cmd.Parameters.AddWithValue("@datetimenow", DateTime.Now.ToString(mg.Cu()));
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    cmd.ExecuteNonQuery();
                }
                catch
                {
                    // Logging failures are dropped silently, so writing a log entry never raises a
                    // second error in the caller's catch block.
                    return;
                }
            }
        }

        /// <summary>
        /// 删除历史日志,删除一个月之前的数据
        /// </summary>
        /// <returns></returns>
        public TransitInfo DelException()
        {
            trinfo = new TransitInfo();

            using (var conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "DELETE ls_exception WHERE time<@datetimenow";
                // The cutoff is one calendar month back from now, keeping the time of day.
                // AddMonths clamps to the last day of a shorter month.
                cmd.Parameters.AddWithValue("@datetimenow", DateTime.Now.AddMonths(-1));

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                }
                catch
                {
                    // This failure is not logged; it is reported only through StrException.
                    trinfo.StrException = "删除日志异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 查询日志,按照日期排序
        /// </summary>
        /// <returns></returns>
        public DataSetInfo SelectException()
        {
            dsinfo = new DataSetInfo();
            using (var conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                // CONVERT style 20 renders time as yyyy-mm-dd hh:mi:ss text under the alias
                // managertime. Rows are sorted oldest first by the underlying time value.
                SqlDataAdapter sda = new SqlDataAdapter("select CONVERT(varchar(100),[time],20) AS managertime,exceptions from [ls_exception] order by time", conn);
                DataSet ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch
                {
                    dsinfo.StrException = "查询异常列表出现异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
    }
}
