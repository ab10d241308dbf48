/*
 * Reads and updates the SMS gateway rows in ls_sms, one row per gateway, identified by smsname.
 * The select methods fill a DataSet into the shared dsinfo field, and the update reports through
 * the shared trinfo field. Both report nException -1 on success and 1 after a logged failure.
 * Because those fields live on the instance, every call returns the same object, and a failed
 * select leaves the ds from the previous call in place. Passwords are passed through
 * configstringDAO.EncryDatasting before they are stored.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using LS.Model;

namespace LS.DAL_SQL
{
    public class ls_smsDAO
    {
        ls_configstring configstringDAO = new ls_configstring();
        ls_exception exlog = new ls_exception();
        datasetinfo dsinfo = new datasetinfo();
        transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Returns all gateway rows ordered by id as table 0; Fill opens and closes the connection
        /// itself.
        /// </summary>
        public datasetinfo selectsmsset()
        {
            dsinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                string strSql = "select * from [ls_sms]  Order by id";
                SqlDataAdapter adapter = new SqlDataAdapter(strSql, conn);
                DataSet ds = new DataSet();
                try
                {
                    adapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_smsDAO.cs selectsmsset", e.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }

            }

            return dsinfo;
        }

        /// <summary>
        /// Returns the rows whose smsname equals the argument. Zero matches give an empty table,
        /// not a failure.
        /// </summary>
        public datasetinfo selectsmsset(string strsmsname)
        {
            dsinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                string strSql = "select * from [ls_sms] where smsname =@smsname ";
                SqlDataAdapter adapter = new SqlDataAdapter(strSql, conn);
                adapter.SelectCommand.Parameters.AddWithValue("@smsname", strsmsname);
                DataSet ds = new DataSet();
                try
                {
                    adapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_smsDAO.cs selectsmsset", e.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }

            }

            return dsinfo;
        }


        /// <summary>
        /// Selects gateways by status. "T" finds the active gateway, which updatesmsset keeps to a
        /// single row.
        /// </summary>
        public datasetinfo selectsmsset_status(string status)
        {
            dsinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                string strSql = "select * from [ls_sms] where status =@status ";
                SqlDataAdapter adapter = new SqlDataAdapter(strSql, conn);
                adapter.SelectCommand.Parameters.AddWithValue("@status", status);
                DataSet ds = new DataSet();
                try
                {
                    adapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_smsDAO.cs selectsmsset_status", e.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }

            }

            return dsinfo;
        }





        public transitinfo updatesmsset(string userid, string passwd, string status, string channel, string sign, string smsname)
        {
            // The key comes from configstringDAO.Decryppassting and is used only to encrypt passwd
            // below; the other columns are stored as passed.
            byte[] key = configstringDAO.Decryppassting();
            // rowsnum starts at -1 here, so a failure before the update leaves -1 rather than the
            // previous call's count.
            trinfo.rowsnum = -1;
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "UPDATE ls_sms SET userid=@userid ,passwd=@passwd,status=@status,channel=@channel,sign=@sign where smsname =@smsname";
                cmd.Parameters.AddWithValue("@userid", userid);
                cmd.Parameters.AddWithValue("@passwd", configstringDAO.EncryDatasting(passwd, key));
                cmd.Parameters.AddWithValue("@status", status);
                cmd.Parameters.AddWithValue("@channel", channel);
                cmd.Parameters.AddWithValue("@sign", sign);
                cmd.Parameters.AddWithValue("@smsname", smsname);

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // Only one gateway may be active. Marking this one "T" first clears status on
                    // every row, then the update below sets it on this row. Both run in one
                    // transaction: if smsname matches nothing, the active gateway stays.
                    cmd.Transaction = conn.BeginTransaction();
                    // The C# comparison is exact and case-sensitive, so only "T" triggers the
                    // clear.
                    if (status == "T")
                    {
                        SqlCommand cmdclear = conn.CreateCommand();                        
                        // Enlisting in the same transaction is required: while the connection has
                        // a pending local transaction, a command without it fails to execute.
                        cmdclear.Transaction = cmd.Transaction;
                        cmdclear.CommandType = CommandType.Text;
                        cmdclear.CommandText = "UPDATE ls_sms SET status='' ";
                        cmdclear.ExecuteNonQuery();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                    // Zero rows means smsname matched nothing. The rollback then also undoes the
                    // clear, rowsnum is 0, and nException stays -1.
                    if (trinfo.rowsnum > 0)
                    {
                        cmd.Transaction.Commit();
                    }
                    else
                    {
                        cmd.Transaction.Rollback();
                    }
                }
                catch (Exception e)
                {
                    // On an exception the transaction is neither committed nor rolled back here.
                    // Closing the connection at the end of the using block rolls back the
                    // uncommitted work.
                    exlog.insexception("ls_smsDAO.cs updatesmsset", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
