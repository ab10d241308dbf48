/*
 * Records administrator login attempts in the ls_managerlog table and reads them back to count
 * failures, page through entries and list one user's history. Each public method opens its own
 * SqlConnection from the "lsstring" connection string and runs one statement. On a database error
 * it logs through ls_exception and sets strException on the returned transitinfo or datasetinfo
 * instead of throwing, so callers must check strException before using the result. The value '正确'
 * in [密码验证] is what the counting and update methods treat as a successful login.
 * updateManagerlogzhuantai reuses selectmanagerlog_ManagerLoginName, so that query's newest-first
 * order matters.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;


namespace LS.DAL_SQL
{
    //管理员登录记录。
    public class ls_managerlogDAO
    {
        /// <summary>
        /// Holds the result object; every method that returns a transitinfo replaces it at the
        /// start and returns it, so no values carry over between calls.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Holds the result of the last dataset query; updateManagerlogzhuantai overwrites it with
        /// the per-user lookup.
        /// </summary>
        datasetinfo dsinfo = new datasetinfo();
        ls_publicclass publicclassDAO = new ls_publicclass();
        /// <summary>
        /// Writes a row naming the method and the exception message whenever a database call fails.
        /// </summary>
        ls_exception exlog = new ls_exception();

        /// <summary>
        /// 增加验证的记录。
        /// </summary>
        public transitinfo insls_managerlog(string loginname, string logintime, string loginip, string loginyanzheng)
        {
            // Starts each call with an empty transitinfo, so a successful insert returns it with
            // strException still unset.
            trinfo = new transitinfo();
            SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand myCommand = con.CreateCommand();
                // The value passed as loginyanzheng is stored in [密码验证]; only the exact text '正确'
                // counts as a successful login in the other queries.
                myCommand.CommandText = "insert into ls_managerlog "
                                            + "([登录名],[登录时间],[登录IP],[密码验证]) "
                                            + "values "
                                            + "(@loginname,@logintime,@loginip,@loginyanzheng)";
                myCommand.CommandType = CommandType.Text;
                myCommand.Parameters.AddWithValue("@loginname", loginname);
                myCommand.Parameters.AddWithValue("@logintime", logintime);
                myCommand.Parameters.AddWithValue("@loginip", loginip);
                myCommand.Parameters.AddWithValue("@loginyanzheng", loginyanzheng);
                try
                {
                    if (con.State == ConnectionState.Closed)
                    { con.Open(); }
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // Returns as soon as the error is logged; the finally block still disposes the
                    // connection.
                    exlog.insexception("ls_managerlogDAO.cs insls_managerlog", ex.Message);
                    trinfo.strException = "写入一条登录验证记录异常。";
                    return trinfo;
                }
            }
            finally
            {
                if (con != null)
                { con.Dispose(); }
            }
            return trinfo;
        }
        /// <summary>
        /// 查询连续错误输入密码的次数。
        /// </summary>
        public transitinfo selecterrornum(string loginname)
        {
            trinfo = new transitinfo();
            SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                // Newest rows come first, so the loop reads the attempts from latest to earliest.
                string strSQLSelect = "select [密码验证] from ls_managerlog where [登录名] =@loginname order by [id] desc";
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(strSQLSelect, con);
                // A null name becomes DBNull, and "= NULL" matches no rows, so the count is 0.
                myDataAdapter.SelectCommand.Parameters.AddWithValue("@loginname", (object)loginname ?? DBNull.Value);
                System.Data.DataSet myDataSet = new System.Data.DataSet();
                try
                {
                    myDataAdapter.Fill(myDataSet);
                    // Counts the failures since the last success: for results 错误, 错误, 正确, 错误
                    // (newest first) it stops at index 2 and returns errnum 2.
                    for (int i = 0; i < myDataSet.Tables[0].Rows.Count; i++)
                    {
                        if (myDataSet.Tables[0].Rows[i][0].ToString() == "正确")
                        {
                            trinfo.errnum = i;
                            return trinfo;
                        }

                    }
                    // Reached only when no row reads '正确': three failed rows give 3, and a name
                    // with no rows gives 0.
                    trinfo.errnum = myDataSet.Tables[0].Rows.Count;
                    return trinfo;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_managerlogDAO.cs selecterrornum", ex.Message);
                    trinfo.strException = "查询连续错误输入密码的次数异常。";
                    return trinfo;
                }
            }
            finally
            {
                if (con != null)
                { con.Dispose(); }
            }
        }

    public transitinfo selectrowscount()
        {
            // Returns whatever the shared row-count helper produces for this table, replacing the
            // held transitinfo.
            trinfo = publicclassDAO.rowscount("ls_managerlog");
            return trinfo;
        }

    /// <summary>
    /// 查询当前页的记录。
    /// </summary>
    public datasetinfo selectmanagerlog(int nStar, int Record_Per_Page)
        {
            dsinfo = new datasetinfo();
            SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            SqlDataAdapter myDataAdapter = new SqlDataAdapter();
            System.Data.DataSet myDataSet = new System.Data.DataSet();
            SqlCommand myCommand = con.CreateCommand();
            // Skips the nStar newest ids and takes the next Record_Per_Page rows, so nStar 20 with
            // 10 per page gives the 21st to 30th newest entries; nStar 0 gives the first page.
            myCommand.CommandText = "select TOP " + Record_Per_Page + " * from ls_managerlog where id not in (select TOP " + nStar + " id from ls_managerlog Order by id desc) " +
             " Order by id  desc";//跳过前面各页的记录。
            myDataAdapter.SelectCommand = myCommand;
            try
            {
                // The adapter opens the closed connection itself for the fill and closes it again
                // afterwards.
                myDataAdapter.Fill(myDataSet);
                dsinfo.ds = myDataSet;
            }
            catch (Exception ex)
            {
                exlog.insexception("ls_managerlogDAO.cs selectmanagerlog", ex.Message);
                dsinfo.strException = "查询当前页记录异常。";
                return dsinfo;
            }
            return dsinfo;
        }
        /// <summary>
        /// 查询成功登录的次数。
        /// </summary>
        public transitinfo selectmanagerlognum(string strManagerLoginName)
        {
            trinfo = new transitinfo();
            SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand myCommand = con.CreateCommand();
                // Counts only this user's rows marked '正确', so failed attempts are not included.
                myCommand.CommandText = "select count(*) from ls_managerlog where [登录名]=@strManagerLoginName and [密码验证]='正确'";
                myCommand.CommandType = CommandType.Text;
                myCommand.Parameters.AddWithValue("@strManagerLoginName", (object)strManagerLoginName ?? DBNull.Value);
                try
                {
                    if (con.State == ConnectionState.Closed)
                    { con.Open(); }
                    // ExecuteScalar returns the single count(*) value, which fits in an int.
                    trinfo.rowscount = Convert.ToInt32(myCommand.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_managerlogDAO.cs selectmanagerlognum", ex.Message);
                    trinfo.strException = "查询登录异常。";
                    return trinfo;
                }
                return trinfo;
            }
            finally
            {
                if (con != null)
                { con.Dispose(); }
            }
        }
        /// <summary>
        /// 查询指定用户名的登录记录。
        /// </summary>
        public datasetinfo selectmanagerlog_ManagerLoginName(string strManagerLoginName)
        {
            dsinfo = new datasetinfo();
            SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            SqlDataAdapter myDataAdapter = new SqlDataAdapter();
            System.Data.DataSet myDataSet = new System.Data.DataSet();
            SqlCommand myCommand = con.CreateCommand();
            // The newest row comes first, and updateManagerlogzhuantai depends on that order to
            // find the latest attempt.
            myCommand.CommandText = "select  * from ls_managerlog where [登录名]=@strManagerLoginName  Order by id  desc";
            myCommand.Parameters.AddWithValue("@strManagerLoginName", strManagerLoginName);

            myDataAdapter.SelectCommand = myCommand;
            try
            {
                myDataAdapter.Fill(myDataSet);
                dsinfo.ds = myDataSet;
            }
            catch (Exception ex)
            {
                exlog.insexception("ls_managerlogDAO.cs selectmanagerlog_ManagerLoginName", ex.Message);
                dsinfo.strException = "查询登录日志异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 删除管理员登录日志
        /// </summary>
        public transitinfo delmanagerlog(int nid)
        {
            trinfo = new transitinfo();
            SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand myCommand = con.CreateCommand();
                myCommand.CommandType = CommandType.Text;
                // Deletes at most the one row with this id; rowsnum is 0 if the id does not exist.
                myCommand.CommandText = "DELETE ls_managerlog WHERE id=@nid";
                myCommand.Parameters.AddWithValue("@nid", nid);
                try
                {
                    if (con.State == ConnectionState.Closed)
                    { con.Open(); }
                    trinfo.rowsnum = myCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_managerlogDAO.cs delmanagerlog", ex.Message);
                    trinfo.strException = "删除登录日志异常。";
                    return trinfo;
                }
            }
            finally
            {
                if (con != null)
                { con.Dispose(); }
            }
            return trinfo;
        }


    /// <summary>
    /// 修改登录状态
    /// </summary>
    public transitinfo updateManagerlogzhuantai(string strManagerLoginName)
        {
            trinfo = new transitinfo();
            string strid = "";
            // Takes the user's full history just to read its newest row.
            dsinfo = selectmanagerlog_ManagerLoginName(strManagerLoginName);

            // A failed lookup passes its error message on without trying the update.
            if (dsinfo.strException != null)
            { trinfo.strException = dsinfo.strException; return trinfo; }
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            { strid = dsinfo.ds.Tables[0].Rows[0][0].ToString(); }
            // A user with no log rows leaves strid empty, so nothing is updated and rowsnum stays
            // at its default.
            if (strid != "")
            {
                SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
                try
                {
                    SqlCommand myCommand = con.CreateCommand();
                    myCommand.CommandType = CommandType.Text;
                    // Marks the latest attempt as a success. Because selecterrornum counts the
                    // failures before the newest '正确' row, its count for this user becomes 0
                    // afterwards.
                    myCommand.CommandText = "UPDATE ls_managerlog SET [密码验证]='正确' WHERE [id]=@strid ";
                    myCommand.Parameters.AddWithValue("@strid", strid);
                    try
                    {
                        if (con.State == ConnectionState.Closed)
                        { con.Open(); }
                        // rowsnum shows whether the row was changed: 1 if the id matched, 0 if it
                        // did not.
                        trinfo.rowsnum = myCommand.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        exlog.insexception("ls_managerlogDAO.cs updateManagerlogzhuantai", ex.Message);
                        trinfo.strException = "修改登录状态异常。";
                        return trinfo;
                    }
                }
                finally
                {
                    if (con != null)
                    { con.Dispose(); }
                }
            }
            return trinfo;
        }

    }
}
