/*
 * Reads and writes SMS account settings in ls_smslist. Rows are keyed by smsname, and their status
 * column marks the account in use, with "T" as the value UpdateSmsSet treats specially. Queries
 * return DataSetInfo, single-value lookups return strings, and writes return TransitInfo. Each
 * method opens its own connection, and failures are logged through exlog and surface as
 * StrException or an empty string. UpdateSmsSet is the one place that changes several rows as a
 * unit, inside a transaction.
 */
using GARTATRO.Model;
using LS.DAL_SQL;
using System;
using System.Data;
using System.Data.SqlClient;

namespace GARTATRO.DAL_SQL
{
    public class LSSmsListDAO
    {
        private readonly LSExceptionDAO exlog = new LSExceptionDAO();
        /// <summary>
        /// Result object of the select methods, replaced with a new instance at the start of each.
        /// </summary>
        private DataSetInfo dsinfo = new DataSetInfo();
        /// <summary>
        /// Result object of UpdateSmsSet and InsSms, replaced at the start of each.
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();
        private readonly LSConfigStringDAO configstringDAO = new LSConfigStringDAO();
        /// <summary>
        /// Returns all rows whose smsname equals SmsName. On error Ds is left unset and
        /// StrException is filled.
        /// </summary>
        public DataSetInfo SelectSmsSet(string SmsName)
        {
            dsinfo = new DataSetInfo();
            using (SqlConnection cn = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandText = "select * from [ls_smslist] where smsname =@smsname";
                cmd.Parameters.AddWithValue("@smsname", SmsName);
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                da.SelectCommand = cmd;
                try
                {
                    da.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSSmsListDAO.cs SelectSmsSet", ex.Message);
                    dsinfo.StrException = "查询短信设置表异常。";
                    return dsinfo;
                }
                return dsinfo;
            }
        }
        /// <summary>
        /// 查询可用短信账号
        /// </summary>
        /// <param name="Status">账号状态</param>
        /// <returns>DataSetInfo</returns>
        public DataSetInfo SelectSmsSetStatus(string Status)
        {
            // Returns all rows whose status equals Status, for example every account currently
            // marked "T".
            dsinfo = new DataSetInfo();
            using (SqlConnection cn = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandText = "select * from [ls_smslist] where status =@status";
                cmd.Parameters.AddWithValue("@status", Status);
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                da.SelectCommand = cmd;
                try
                {
                    da.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSSmsListDAO.cs SelectSmsSetStatus", ex.Message);
                    dsinfo.StrException = "查询短信设置表异常。";
                    return dsinfo;
                }
                return dsinfo;
            }
        }
        /// <summary>
        /// 获取签名
        /// </summary>
        public string GetSign(string Status)
        {
            // Returns the sign column of the first row with the given status. ExecuteScalar yields
            // null when no row matches, which leaves the result as an empty string, and a NULL
            // sign arrives as DBNull, whose ToString() is also empty.
            string signname = string.Empty;
            using (SqlConnection cn = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandText = "select sign from [ls_smslist] where status =@status";
                cmd.Parameters.AddWithValue("@status", Status);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    Object obj = cmd.ExecuteScalar();
                    if (obj != null)
                    {
                        signname = obj.ToString();
                    }
                    cn.Close();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSSmsListDAO.cs GetSign", ex.Message);
                    return signname;
                }
                return signname;
            }
        }
        /// <summary>
        /// 修改
        /// </summary>
        public TransitInfo UpdateSmsSet(string UserId, string Passwd, string Status, string Channel, string Sign, string SmsName)
        {
            // Overwrites userid, passwd, status, channel and sign of the row named SmsName. When
            // Status is "T", the status of every row is cleared first in the same transaction, so
            // after a commit the updated row is the only one this method leaves marked "T".
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "UPDATE ls_smslist SET userid=@userid ,passwd=@passwd,status=@status,channel=@channel,sign=@sign where smsname =@smsname";
                cmd.Parameters.AddWithValue("@userid", UserId);
                cmd.Parameters.AddWithValue("@passwd", Passwd);
                cmd.Parameters.AddWithValue("@status", Status);
                cmd.Parameters.AddWithValue("@channel", Channel);
                cmd.Parameters.AddWithValue("@sign", Sign);
                cmd.Parameters.AddWithValue("@smsname", SmsName);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    // 取消原可用账号与修改本账号在同一事务中：本账号不存在时原可用账号不变
                    cmd.Transaction = cn.BeginTransaction();
                    if (Status == "T")
                    {
                        SqlCommand Delcmd = cn.CreateCommand();
                        Delcmd.Transaction = cmd.Transaction;
                        Delcmd.CommandType = CommandType.Text;
                        // No WHERE clause: this blanks status on every row, including the target
                        // row, which the main UPDATE then sets again.
                        Delcmd.CommandText = "UPDATE ls_smslist SET status='' ";
                        Delcmd.ExecuteNonQuery();
                    }
                    // SuccessRows is the number of rows matching smsname. With zero the rollback
                    // also undoes the blanket status reset, so the previous "T" account stays in
                    // use.
                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                    if (trinfo.SuccessRows > 0)
                    {
                        cmd.Transaction.Commit();
                    }
                    else
                    {
                        cmd.Transaction.Rollback();
                    }
                }
                catch (Exception ex)
                {
                    // When an exception escapes before Commit, the transaction is left pending,
                    // and disposing the connection at the end of the using block rolls it back.
                    exlog.InsException("LSSmsListDAO.cs UpdateSmsSet", ex.Message);
                    trinfo.StrException = "修改短信设置异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// Adds a new account row with the given fields. Unlike UpdateSmsSet it does not touch the
        /// status of other rows.
        /// </summary>
        public TransitInfo InsSms(string UserId, string Passwd, string Status, string Channel, string Sign, string SmsName)
        {
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandText = "INSERT INTO ls_smslist (smsname, userid ,passwd,status,channel,sign) VALUES (@smsname,@userid ,@passwd,@status,@channel,@sign)";
                cmd.Parameters.AddWithValue("@userid", UserId);
                cmd.Parameters.AddWithValue("@passwd", Passwd);
                cmd.Parameters.AddWithValue("@status", Status);
                cmd.Parameters.AddWithValue("@channel", Channel);
                cmd.Parameters.AddWithValue("@sign", Sign);
                cmd.Parameters.AddWithValue("@smsname", SmsName);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSSmsListDAO.cs InsSms", ex.Message);
                    trinfo.StrException = "向SMS表中写入数据异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// 获取短信账号
        /// </summary>
        public string GetSmsName(string Status)
        {
            // Returns the smsname of the first row with the given status, or an empty string when
            // no row matches or on error.
            string smsname = string.Empty;
            using (SqlConnection cn = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandText = "select smsname from [ls_smslist] where status =@status";
                cmd.Parameters.AddWithValue("@status", Status);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    Object obj = cmd.ExecuteScalar();
                    if (obj != null)
                    {
                        smsname = obj.ToString();
                    }
                    cn.Close();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSSmsListDAO.cs GetSmsName", ex.Message);
                    return smsname;
                }
                return smsname;
            }
        }     

    }
}
