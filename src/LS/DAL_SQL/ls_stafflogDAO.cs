/*
 * Reads, counts, inserts, deletes and updates rows of the ls_stafflog staff login log through
 * ADO.NET, using the "lsstring" connection string. Each method makes its own connection and
 * catches every exception, sends its message to exlog.insexception, and reports the failure
 * through strException on the returned object instead of throwing. The [密码验证] column drives login
 * checks: selecterrornum counts the newest rows for an id that come before its latest "正确" row,
 * and updatestafflogzhuantai sets that id's newest row to "正确". updatestafflogzhuantai calls the
 * one-argument selectstafflog_Login and shares the dsinfo field with it.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient; 
namespace LS.DAL_SQL
{
    public class ls_stafflogDAO
    {
        /// <summary>
        /// Shared by the select methods and updatestafflogzhuantai. Each select replaces it with a
        /// new instance before filling it, and updatestafflogzhuantai sets it to null when it is
        /// done, so it holds no lasting state between calls.
        /// </summary>
        private Model.datasetinfo dsinfo = new Model.datasetinfo();
        /// <summary>
        /// Replaced on every call. selectrowscount stores whatever rowscount returns, so its
        /// contents come entirely from that call.
        /// </summary>
        private Model.transitinfo trinfo = new Model.transitinfo();
        private ls_publicclass publicclassDAO = new ls_publicclass();
        private ls_exception exlog = new ls_exception();
        /// <summary>
        /// 分页查询员工登录日志
        /// </summary>
        /// <param name="nStar">起始号</param>
        /// <param name="Record_Per_Page">每页查询条数</param>
        /// <returns></returns>
        public Model.datasetinfo selectstafflog(int nStar, int Record_Per_Page)
        {
            //创建一个返回返回值
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlDataAdapter sda = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand myCommand = myConnection.CreateCommand();
                // Paging by exclusion: the subquery takes the nStar highest ids, and the outer
                // query returns the next Record_Per_Page rows, newest first. With ids 1 to 100,
                // nStar 20 and Record_Per_Page 10, the ids skipped are 100 to 81 and the rows
                // returned are 80 to 71. nStar is a row offset, not a page number, and 0 gives the
                // first page.
                myCommand.CommandText = @"select TOP " + Record_Per_Page + " * from ls_stafflog where id not in (select TOP " + nStar + " id from ls_stafflog Order by id desc)  Order by id  desc";
                sda.SelectCommand = myCommand;
                try
                {
                    // Fill opens the closed connection itself and closes it again afterwards,
                    // which is why there is no explicit Open here.
                    sda.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (System.Exception ex)
                {
                    //写入日志
                    exlog.insexception("ls_stafflogDAO.cs selectstafflog", ex.Message);
                    // ds is not assigned on this path, so callers must check strException before
                    // reading ds.
                    dsinfo.strException = "查询员工登录日志异常。";
                    return dsinfo;
                }
                return dsinfo;
            }
        }

        /// <summary>
        ///按照登录证件号查询员工登录日志，最近的记录在前
        /// </summary>
        /// <param name="strLoginId">登录证件号</param>
        /// <returns></returns>
        public Model.datasetinfo selectstafflog_Login(string strLoginId)
        {
            //创建一个返回返回值
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlDataAdapter sda = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandText = @"select  * from ls_stafflog where [证件号]=@strLoginId  Order by id  desc";
                // A null id is sent as an empty string so the parameter always carries a value. It
                // then matches only rows whose [证件号] is empty.
                myCommand.Parameters.AddWithValue("@strLoginId", strLoginId ?? "");
                sda.SelectCommand = myCommand;
                try
                {
                    sda.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (System.Exception ex)
                {
                    //写入日志
                    exlog.insexception("ls_stafflogDAO.cs selectstafflog_Login", ex.Message);
                    dsinfo.strException = "查询员工登录日志异常。";
                    return dsinfo;
                }
                return dsinfo;
            }

        }

        /// <summary>
        /// 获取员工登录日志的记录数
        /// </summary>
        /// <returns>返回行数</returns>
        public Model.transitinfo selectrowscount()
        {
            // The row count and any error text come from publicclassDAO.rowscount for the
            // ls_stafflog table.
            trinfo = publicclassDAO.rowscount("ls_stafflog");
            return trinfo;
        }
        /// <summary>
        /// 获取员工登录日志查询失败次数
        /// </summary>
        /// <param name="loginId">证件号</param>
        /// <returns>失败的次数</returns>
        public Model.transitinfo selecterrornum(string loginId)
        {
            trinfo = new Model.transitinfo();
            using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                try
                {
                    string sqlerrornum = "select [密码验证] from ls_stafflog where [证件号] =@loginId order by [id] desc";
                    // The adapter is built on myConnection, and Fill opens and closes that
                    // connection as needed.
                    SqlDataAdapter sda = new SqlDataAdapter(sqlerrornum, myConnection);
                    sda.SelectCommand.Parameters.AddWithValue("@loginId", loginId ?? "");
                    DataSet dts = new DataSet();//定义存储数据集类
                    try
                    {
                        sda.Fill(dts);
                        // Rows arrive newest first, so the index of the first "正确" row equals the
                        // number of rows logged after the latest success. With statuses, newest
                        // first, of two other values, then "正确", then another value, the loop
                        // returns errnum 2.
                        for (int i = 0; i < dts.Tables[0].Rows.Count; i++)
                        {
                            // Exact string match only. A null column value turns into an empty
                            // string here and counts as a failure.
                            if (dts.Tables[0].Rows[i][0].ToString() == "正确")
                            {
                                trinfo.errnum = i;
                                return trinfo;
                            }
                        }
                        // No "正确" row was found, so every row counts as a failure. An id with no
                        // rows gives 0.
                        trinfo.errnum = dts.Tables[0].Rows.Count;
                        return trinfo;
                    }
                    catch (System.Exception ex)
                    {
                        //写入日志
                        exlog.insexception("ls_stafflogDAO.cs selecterrornum", ex.Message);
                        trinfo.strException = "查询异常。";
                        return trinfo;
                    }
                }
                finally
                {
                    if (myConnection != null)
                    {
                        myConnection.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// 记录登录的日志
        /// </summary>
        /// <param name="strLoginId">证件号</param>
        /// <param name="strLoginName">登录账号</param>
        /// <param name="strName">登录姓名</param>
        /// <param name="logintime">登录时间</param>
        /// <param name="loginip">登录IP</param>
        /// <param name="loginyanzheng">登录验证</param>
        /// <returns></returns>
        public Model.transitinfo insls_log(string strLoginId, string strLoginName, string strName, string logintime, string loginip, string loginyanzheng)
        {
            trinfo = new Model.transitinfo();
            using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = myConnection.CreateCommand();
                // The insert has no column list, so the table's insertable columns must match
                // these six parameters in number and order.
                cmd.CommandText = "insert into ls_stafflog  values (@strLoginId,@strLoginName,@strName,@logintime,@loginip,@loginyanzheng)";
                cmd.CommandType=CommandType.Text;

                cmd.Parameters.AddWithValue("@strLoginId", strLoginId);
                cmd.Parameters.AddWithValue("@strLoginName", strLoginName);
                cmd.Parameters.AddWithValue("@strName", strName);
                // logintime is sent as a string. SQL Server converts it to the column's type, so
                // its format must be one the server can parse.
                cmd.Parameters.AddWithValue("@logintime", logintime);
                cmd.Parameters.AddWithValue("@loginip", loginip);
                cmd.Parameters.AddWithValue("@loginyanzheng", loginyanzheng);
                try
                {
                    if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                    cmd.ExecuteNonQuery();
                }
                catch (System.Exception ex)
                {
                    //写入日志
                    exlog.insexception("ls_stafflogDAO.cs insls_log", ex.Message);
                    trinfo.strException = "写入登录验证异常。";
                    return trinfo;
                }
                finally
                {
                    if (myConnection != null)
                    {
                        myConnection.Dispose();
                    }
                }
            }
            // A successful insert returns trinfo with strException unset and no row count.
            return trinfo;
        }
        /// <summary>
        /// 删除库中的员工登录记录
        /// </summary>
        /// <param name="nid"></param>
        /// <returns></returns>
        public Model.transitinfo delstafflog(int nid)
        {
            trinfo = new Model.transitinfo();
            using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = myConnection.CreateCommand();
                myCommand.CommandType = CommandType.Text;
                //以下实现对员工登录记录进行删除
                myCommand.CommandText = "DELETE ls_stafflog WHERE id=@nid";
                myCommand.Parameters.AddWithValue("@nid", nid);
                try
                {
                    if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                    // rowsnum is the number of rows deleted. It is 0 when no row has this id.
                    trinfo.rowsnum = myCommand.ExecuteNonQuery();
                }
                catch (System.Exception ex)
                {
                    //写入日志
                    exlog.insexception("ls_stafflogDAO.cs delstafflog", ex.Message);
                    trinfo.strException = "删除员工登录日志异常。";
                    return trinfo;
                }
                finally
                {
                    if (myConnection != null)
                    {
                        myConnection.Dispose();
                    }

                }

            }
            return trinfo;
        }
        /// <summary>
        /// 通过员工的证件号修改日志的密码验证状态
        /// </summary>
        /// <param name="strStaffId">证件号</param>
        /// <returns></returns>
        public LS.Model.transitinfo updatestafflogzhuantai(string strStaffId)
        {
            //创建一个实例
            trinfo = new Model.transitinfo();
            string strid = "";
            //先查询出该证件号最近一条记录的id
            dsinfo = this.selectstafflog_Login(strStaffId);
            if (dsinfo.strException != null)
            {
                trinfo.strException = dsinfo.strException;
                return trinfo;
            }
            // When the id has no rows, strid stays empty and the update below is skipped.
            if(dsinfo.ds.Tables[0].Rows.Count>0)
            {
                // Reads the first column of the newest row. That column must be the id for the
                // UPDATE to reach this row.
                strid= dsinfo.ds.Tables[0].Rows[0][0].ToString();
            }
            // Clears the shared field. After this call the instance's dsinfo is null until another
            // select runs.
            dsinfo = null;
            // With no matching row, the method returns with no strException and rowsnum left at
            // its default. Callers can only tell this case apart by rowsnum.
            if(strid!="")
            {
                using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
                {
                    SqlCommand myCommand = myConnection.CreateCommand();
                    myCommand.CommandType = CommandType.Text;
                    myCommand.CommandText = "UPDATE ls_stafflog SET [密码验证]='正确' WHERE [id]=@nid ";
                    // strid is passed as a string, and SQL Server converts it for comparison with
                    // the id column.
                    myCommand.Parameters.AddWithValue("@nid", strid);
                    try
                    {
                        if (myConnection.State == ConnectionState.Closed) { myConnection.Open(); }
                        // rowsnum is 1 when the newest row was updated.
                        trinfo.rowsnum = myCommand.ExecuteNonQuery();
                    }
                    catch (System.Exception ex)
                    {
                        //写入日志
                        exlog.insexception("ls_stafflogDAO.cs updatestafflogzhuantai", ex.Message);
                        trinfo.strException = "修改登录状态异常。";
                        return trinfo;
                    }
                    finally
                    {
                        if (myConnection != null)
                        {
                            myConnection.Dispose();
                        }
                    }
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 按照登录证件号和登录状态查询员工登录日志，最近的记录在前
        /// </summary>
        /// <param name="strLoginId">登录证件号</param>
        /// <param name="strStatus">登录状态</param>
        /// <returns></returns>
        public Model.datasetinfo selectstafflog_Login(string strLoginId, string strStatus)
        {
            //创建一个返回返回值
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlDataAdapter sda = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand myCommand = myConnection.CreateCommand();
                // Both filters are exact matches, so only rows with this id and exactly this
                // [密码验证] value are returned, newest first.
                myCommand.CommandText = @"select  * from ls_stafflog where [证件号]=@strLoginId AND [密码验证]=@strStatus Order by id  desc";
                // A null argument is replaced with an empty string, as in the one-argument
                // overload.
                myCommand.Parameters.AddWithValue("@strLoginId", strLoginId ?? "");
                myCommand.Parameters.AddWithValue("@strStatus", strStatus ?? "");
                sda.SelectCommand = myCommand;
                try
                {
                    sda.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (System.Exception ex)
                {
                    //写入日志
                    exlog.insexception("ls_stafflogDAO.cs selectstafflog_Login", ex.Message);
                    // Both overloads log under the same tag, so their log entries cannot be told
                    // apart by the tag alone.
                    dsinfo.strException = "查询员工登录日志异常。";
                    return dsinfo;
                }
                return dsinfo;
            }

        }
    }
}
