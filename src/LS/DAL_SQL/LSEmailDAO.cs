/*
 * Reads and updates mail settings in the ls_email table, which the code treats as one settings
 * row. SelectEmailSet returns the whole table. GetEmailName and GetTestTime each return one column
 * of the first row as a string. UpdateEmailSet overwrites all nine columns at once. Every method
 * opens its own connection through LSConfigStringDAO.DecryptLsString and logs database errors via
 * LSExceptionDAO.InsException. On error the readers return an empty table or string, while the
 * updater sets StrException.
 */
using System;
using LS.Model;
using System.Data;
using System.Data.SqlClient;

namespace LS.DAL_SQL
{
    public class LSEmailDAO
    {
        //异常类
        private readonly LSExceptionDAO exlog = new LSExceptionDAO();
        //状态类
        private TransitInfo trinfo = new TransitInfo();
        //连接字符串解密类
        private readonly LSConfigStringDAO configstringDAO = new LSConfigStringDAO();

        #region 查询邮件设置数据
        /// <summary>
        /// 查询邮件设置数据
        /// </summary>
        /// <returns></returns>
        public DataTable SelectEmailSet()
        {
            // Returned even when Fill fails, so callers get an empty table with no columns rather
            // than null.
            DataTable data = new DataTable();
            using (var conn = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlDataAdapter sda = new SqlDataAdapter("select * from [ls_email]", conn);
                DataSet ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    data = ds.Tables[0];
                }
                catch (Exception e)
                {
                    exlog.InsException("LSEmailDAO.cs SelectEmailSet", e.Message);
                }
            }
            return data;
        }
        #endregion

        #region 邮箱名称
        /// <summary>
        /// 邮箱名称
        /// </summary>
        /// <returns></returns>
        public string GetEmailName()
        {
            string str = string.Empty;

            using (var conn = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // ExecuteScalar yields only the first column of the first row. With several rows,
                // no ORDER BY fixes which row that is.
                cmd.CommandText = "select [emailname] from [ls_email]";

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    object o = cmd.ExecuteScalar();
                    // ExecuteScalar returns null for an empty table, leaving str empty. A database
                    // NULL arrives as DBNull, whose ToString is also the empty string.
                    if (o != null)
                    {
                        str = o.ToString();
                    }

                    conn.Close();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSEmailDAO.cs GetEmailName", e.Message);
                    return str;
                }
            }

            return str;
        }
        #endregion

        #region 发送邮件时间
        /// <summary>
        /// 发送邮件时间
        /// </summary>
        /// <returns></returns>
        public string GetTestTime()
        {
            string str = string.Empty;

            using (var conn = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Follows the same empty-table and NULL rules as GetEmailName, but for the
                // testtime column.
                cmd.CommandText = "select [testtime] from [ls_email]";

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    object o = cmd.ExecuteScalar();
                    if (o != null)
                    {
                        str = o.ToString();
                    }

                    conn.Close();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSEmailDAO.cs GetTestTime", e.Message);
                    return str;
                }
            }

            return str;
        }
        #endregion

        #region 修改信息
        /// <summary>
        /// 修改信息
        /// </summary>
        /// <param name="EmailName"></param>
        /// <param name="UserName"></param>
        /// <param name="Passwd"></param>
        /// <param name="SmtpName"></param>
        /// <param name="SmtpPort"></param>
        /// <param name="EmailSign"></param>
        /// <param name="TestEmail"></param>
        /// <param name="TestNote"></param>
        /// <param name="TestTime"></param>
        /// <returns></returns>
        public TransitInfo UpdateEmailSet(string EmailName, string UserName, string Passwd, string SmtpName, string SmtpPort, string EmailSign, string TestEmail, string TestNote, string TestTime)
        {
            trinfo = new TransitInfo();

            using (var conn = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // The UPDATE has no WHERE clause, so every row in ls_email receives these values.
                // SuccessRows reports how many rows changed; 0 means the table is empty and
                // nothing was saved.
                cmd.CommandText = @"UPDATE ls_email SET emailname=@emailname,username=@username,passwd=@passwd,smtpname=@smtpname,smtpport=@smtpport,emailsign =@emailsign,testemail=@testemail,testnote=@testnote,testtime=@testtime";
                // Any null argument leaves its parameter without a value, which makes the command
                // fail into the catch.
                cmd.Parameters.AddWithValue("@emailname", EmailName);
                cmd.Parameters.AddWithValue("@username", UserName);
                cmd.Parameters.AddWithValue("@passwd", Passwd);
                cmd.Parameters.AddWithValue("@smtpname", SmtpName);
                // SmtpPort and TestTime are bound as strings. If their columns are not text, SQL
                // Server converts them, and a value it cannot convert fails the whole update.
                cmd.Parameters.AddWithValue("@smtpport", SmtpPort);
                cmd.Parameters.AddWithValue("@emailsign", EmailSign);
                cmd.Parameters.AddWithValue("@testemail", TestEmail);
                cmd.Parameters.AddWithValue("@testnote", TestNote);
                cmd.Parameters.AddWithValue("@testtime", TestTime);

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }

                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSEmailDAO.cs UpdateEmailSet", e.Message);
                    trinfo.StrException = "修改邮件设置异常。";
                    return trinfo;
                }
            }

            return trinfo;
        }
        #endregion
    }
}
