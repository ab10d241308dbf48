/*
 * Reads and updates the rows of the ls_sms settings table over the lsstring connection, returning
 * DataSets for reads and a row count for the update. Each method replaces the matching result
 * field with a new object, fills it, and returns it. Errors are logged through ls_exception and
 * reported in strException. Updating a row to status "T" also clears the status of every other row
 * in the same transaction, so only one row keeps "T".
 */
namespace LS.DAL_SQL
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;

    public class ls_smsDAO
    {
        /// <summary>
        /// Logger shared by all methods, called with "ls_smsDAO.cs" plus the method name.
        /// </summary>
        private ls_exception exlog = new ls_exception();
        private LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        private LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        

        /// <summary>
        /// Returns every ls_sms row ordered by id. On failure ds stays unset and strException is
        /// filled.
        /// </summary>
        public LS.Model.datasetinfo selectsmsset()
        {
            this.dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                string selectCommandText = "select * from [ls_sms]  Order by id";
                SqlDataAdapter adapter = new SqlDataAdapter(selectCommandText, connection);
                DataSet dataSet = new DataSet();
                try
                {
                    adapter.Fill(dataSet);
                    this.dsinfo.ds = dataSet;
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_smsDAO.cs selectsmsset", e.Message);
                    this.dsinfo.strException = "查询短信设置表异常。";
                    return this.dsinfo;
                }
            }
            return this.dsinfo;
        }

        /// <summary>
        /// Returns the ls_sms rows whose smsname equals the argument. A null name is sent as an
        /// empty string.
        /// </summary>
        public LS.Model.datasetinfo selectsmsset(string strsmsname)
        {
            this.dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                string selectCommandText = "select * from [ls_sms] where smsname =@smsname ";
                SqlDataAdapter adapter = new SqlDataAdapter(selectCommandText, connection);
                adapter.SelectCommand.Parameters.AddWithValue("@smsname", strsmsname ?? "");
                DataSet dataSet = new DataSet();
                try
                {
                    adapter.Fill(dataSet);
                    this.dsinfo.ds = dataSet;
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_smsDAO.cs selectsmsset", e.Message);
                    this.dsinfo.strException = "查询短信设置表异常。";
                    return this.dsinfo;
                }
            }
            return this.dsinfo;
           
        }

        /// <summary>
        /// Returns the rows with the given status. Because updatesmsset clears every other row when
        /// it sets "T", asking for "T" yields at most the one row last set that way.
        /// </summary>
        public LS.Model.datasetinfo selectsmsset_status(string  status)
        {
            this.dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                string selectCommandText = "select * from [ls_sms] where status =@status ";
                SqlDataAdapter adapter = new SqlDataAdapter(selectCommandText, connection);
                adapter.SelectCommand.Parameters.AddWithValue("@status", status ?? "");
                DataSet dataSet = new DataSet();
                try
                {
                    adapter.Fill(dataSet);
                    this.dsinfo.ds = dataSet;
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_smsDAO.cs selectsmsset_status", e.Message);
                    this.dsinfo.strException = "查询短信设置表异常。";
                    return this.dsinfo;
                }
            }
            return this.dsinfo;
        }

        /// <summary>
        /// Updates the account fields and status of the row named smsname and returns the number of
        /// rows changed in rowsnum. Unlike the read methods, the parameters here are passed without
        /// replacing null by an empty string.
        /// </summary>
        public LS.Model.transitinfo updatesmsset(string userid, string passwd, string status, string channel, string sign, string smsname)
        {
            this.trinfo = new LS.Model.transitinfo();
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = "UPDATE ls_sms SET userid=@userid ,passwd=@passwd,status=@status,channel=@channel,sign=@sign where smsname =@smsname";
                command.Parameters.AddWithValue("@userid", userid);
                command.Parameters.AddWithValue("@passwd", passwd);
                command.Parameters.AddWithValue("@status", status);
                command.Parameters.AddWithValue("@channel", channel);
                command.Parameters.AddWithValue("@sign", sign);
                command.Parameters.AddWithValue("@smsname", smsname);
                try
                {

                    if (connection.State == ConnectionState.Closed)
                        connection.Open();

                    //如果该列修改为T，则先清空所有行的状态；与修改本行在同一事务中，本行不存在时不清空
                    command.Transaction = connection.BeginTransaction();
                    // The clear runs before the row's own update. If it ran after, it would also
                    // wipe the "T" just written.
                    if (status == "T")
                    {
                        SqlCommand clearCommand = connection.CreateCommand();
                        // The clearing command has to be enlisted in the same transaction, because
                        // SqlClient refuses commands on a connection that has a pending
                        // transaction they do not belong to.
                        clearCommand.Transaction = command.Transaction;
                        clearCommand.CommandType = CommandType.Text;
                        clearCommand.CommandText = "UPDATE ls_sms SET status='' ";
                        clearCommand.ExecuteNonQuery();
                    }

                    // The row's update runs after the clear and inside the same transaction. For
                    // example, with rows A status "T" and B status "", updating B with "T" first
                    // sets both to "" and then sets B to "T", leaving only B active.
                    this.trinfo.rowsnum = command.ExecuteNonQuery();
                    // The commit depends on the named row existing. For example, updating a
                    // missing name with "T" changes 0 rows, so the clear is rolled back and A
                    // keeps "T".
                    if (this.trinfo.rowsnum > 0)
                    {
                        command.Transaction.Commit();
                    }
                    else
                    {
                        // rowsnum is still returned as 0 on this path, with strException unset,
                        // which lets callers tell a missing row apart from a failure.
                        command.Transaction.Rollback();
                    }
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_smsDAO.cs updatesmsset", e.Message);
                    this.trinfo.strException = "修改短信设置异常。";
                    return this.trinfo;
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
            return this.trinfo;
        }
    }
}
