/*
 * Reads and writes the ls_smslist table, where each row holds one SMS account keyed by smsname,
 * with its user id, password, status, channel and sign. Three queries return rows in a
 * datasetinfo: all rows by id, the rows for one name, or the rows with a given status.
 * updatesmsset rewrites an account. When the new status is "T", it first blanks the status of
 * every row in the same transaction, so afterwards selectsmsset_status("T") returns only the rows
 * of the named account. Every call opens its own connection from the decrypted "lsstring" entry,
 * and failures are logged through exlog.insexception and reported as a fixed strException message.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using LS.Model;

namespace LS.DAL_SQL
{
    public class ls_smslistDAO
    {
        ls_exception exlog = new ls_exception();
        /// <summary>
        /// Each method replaces dsinfo or trinfo with a new object before filling it, so the next
        /// call does not reuse a result already returned to a caller.
        /// </summary>
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        ls_configstring configstringDAO = new ls_configstring();

        /// <summary>
        /// 查询SMS表信息
        /// </summary>
        public datasetinfo selectsmsset()
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // Rows come back in ascending id order; Fill opens and closes the connection by
                // itself.
                SqlDataAdapter da = new SqlDataAdapter("select * from [ls_smslist]  Order by id",conn);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_smslistDAO.cs selectsmsset", ex.Message);
                    dsinfo.strException = "查询短信设置表异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// Matches smsname exactly; an unknown name yields an empty table in ds rather than an
        /// error, so callers must check the row count.
        /// </summary>
        public datasetinfo selectsmsset(string strsmsname)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select * from [ls_smslist] where smsname =@smsname";
                cmd.Parameters.AddWithValue("@smsname", strsmsname);
                SqlDataAdapter sda = new SqlDataAdapter();
                DataSet ds = new DataSet();
                sda.SelectCommand = cmd;
                try
                {
                    sda.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_smslistDAO.cs selectsmsset", ex.Message);
                    dsinfo.strException = "查询短信设置表异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// status is compared as text. Passing "T" finds the rows marked by updatesmsset, and
        /// passing an empty string finds the rows its reset cleared.
        /// </summary>
        public datasetinfo selectsmsset_status(string status)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select * from [ls_smslist] where status =@status";
                cmd.Parameters.AddWithValue("@status", status);
                SqlDataAdapter sda = new SqlDataAdapter();
                DataSet ds = new DataSet();
                sda.SelectCommand = cmd;
                try
                {
                    sda.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_smslistDAO.cs selectsmsset_status", ex.Message);
                    dsinfo.strException = "查询短信设置表异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// All five value columns are overwritten on the rows named by smsname, and smsname itself
        /// is not changed. rowsnum counts only the main update, not the rows touched by the reset.
        /// </summary>
        public transitinfo updatesmsset(string userid, string passwd, string status, string channel, string sign,string smsname)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "UPDATE ls_smslist SET userid=@userid ,passwd=@passwd,status=@status,channel=@channel,sign=@sign where smsname =@smsname";
                cmd.Parameters.AddWithValue("@userid", userid);
                cmd.Parameters.AddWithValue("@passwd", passwd);
                cmd.Parameters.AddWithValue("@status", status);
				cmd.Parameters.AddWithValue("@channel", channel);
                cmd.Parameters.AddWithValue("@sign", sign);
                cmd.Parameters.AddWithValue("@smsname", smsname);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    // The reset has to run before the main update. Running it afterwards would
                    // also clear the status just written. Both run in one transaction, kept only
                    // when the main update changed a row.
                    cmd.Transaction = conn.BeginTransaction();
                    // C# string equality is ordinal and case-sensitive, so "t" skips the reset.
                    if (status == "T")
                    {
                        SqlCommand cmdclear = conn.CreateCommand();
                        cmdclear.Transaction = cmd.Transaction;
                        cmdclear.CommandType = CommandType.Text;
                        // There is no WHERE clause: every row gets an empty status, including the
                        // one about to be updated.
                        cmdclear.CommandText = "UPDATE ls_smslist SET status='' ";
                        cmdclear.ExecuteNonQuery();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                    if (trinfo.rowsnum > 0)
                    {
                        cmd.Transaction.Commit();
                    }
                    else
                    {
                        // Rolling back also undoes the reset, so an unknown smsname leaves all
                        // statuses as they were.
                        cmd.Transaction.Rollback();
                    }
                }
                catch (Exception ex)
                {
                    // If an exception occurs after BeginTransaction, neither Commit nor Rollback
                    // runs here; the uncommitted transaction is rolled back when the using block
                    // closes the connection.
                    exlog.insexception("ls_smslistDAO.cs updatesmsset", ex.Message);
                    trinfo.strException = "修改短信设置异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// Adds a new account row. Nothing here clears other "T" statuses, so inserting with status
        /// "T" can leave more than one row marked.
        /// </summary>
        public transitinfo inssms(string userid, string passwd, string status, string channel, string sign, string smsname)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "INSERT INTO ls_smslist (smsname, userid ,passwd,status,channel,sign) VALUES (@smsname,@userid ,@passwd,@status,@channel,@sign)";
                cmd.Parameters.AddWithValue("@userid", userid);
                cmd.Parameters.AddWithValue("@passwd", passwd);
                cmd.Parameters.AddWithValue("@status", status);
                cmd.Parameters.AddWithValue("@channel", channel);
                cmd.Parameters.AddWithValue("@sign", sign);
                cmd.Parameters.AddWithValue("@smsname", smsname);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_smslistDAO.cs inssms", ex.Message);
                    trinfo.strException = "向SMS表中写入数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

    }
}
