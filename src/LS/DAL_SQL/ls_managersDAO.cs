/*
 * Reads and maintains the ls_managers table: login checking with a timed lockout, status changes,
 * lookups, duplicate counts, paged search and bulk delete, updates and inserts, plus the rank list
 * from ls_managerrank. Every method opens its own connection from the "lsstring" connection
 * string, used as is without Decryplssting, and catches database errors, logging them through
 * ls_exception.insexception and signalling them through strException or nException instead of
 * throwing. The fields trinfo and dsinfo are shared by all methods and replaced at the start of
 * most calls. On login, select_ls_managers reads the account and, if it is '禁用', asks
 * ls_managerlogDAO for the last login time; once three hours have passed it marks the log and
 * calls updatezhuangtai_true before checking the password.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 数据访问层接口
    /// </summary>
    public class ls_managersDAO
    {
        /// <summary>
        /// Replaced by each transitinfo-returning method; inside select_ls_managers it temporarily
        /// holds the results of the two unlock updates.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Replaced by each dataset query; inside select_ls_managers it holds the login-log rows
        /// read for the lockout check.
        /// </summary>
        datasetinfo dsinfo = new datasetinfo();

        /// <summary>
        /// Used only by select_ls_managers, to read the last login time and to update the log when
        /// a lockout expires.
        /// </summary>
        ls_managerlogDAO managerlogDAO = new ls_managerlogDAO();     //管理员登录Log

        //异常处理模块
        ls_exception exlog = new ls_exception();

        /// <summary>
        /// 查询管理员
        /// </summary>
        /// <param name="UserName">登录帐号</param>
        /// <param name="Password">登录密码</param>
        /// <returns>成功/失败</returns>
        public ls_managersinfo select_ls_managers(string UserName, string Password)
        {
            // errormessage codes: 0 success, 1 no single matching account, 2 wrong password, 3 not
            // '正常'. A database failure sets nException to 1 instead and leaves errormessage at its
            // default.
            ls_managersinfo lsinfo = new ls_managersinfo();

            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                try
                {
                    SqlCommand comm = conn.CreateCommand();
                    // The row is fetched by login name alone; the password is compared in code
                    // after loading.
                    comm.CommandText = "select * from ls_managers where managersloginname=@managersloginname";
                    comm.CommandType = CommandType.Text;
                    comm.Parameters.AddWithValue("@managersloginname", UserName);

                    SqlDataAdapter da = new SqlDataAdapter();
                    da.SelectCommand = comm;
                    DataSet ds = new DataSet();
                    try
                    {
                        da.Fill(ds);
                      
                    }
                     catch (Exception ex)
                    {
                        // Returning here skips all status and password checks, so the caller must
                        // look at nException before errormessage.
                        lsinfo.nException=1;          
                        exlog.insexception("ls_managersDAO.cs select_ls_managers", ex.Message);
                        return lsinfo; 
                    }
                  

                    // Exactly one row is required; zero rows and duplicate login names both end
                    // with errormessage 1.
                    if (ds.Tables[0].Rows.Count == 1)
                    {

                        // The lockout check only runs for accounts whose stored status is '禁用'.
                        if (ds.Tables[0].Rows[0]["zhuangtai"].ToString() == "禁用")
                        {
                            //Ststart:登录时间三小时内禁止登录
                            dsinfo = managerlogDAO.selectmanagerlog_ManagerLoginName(UserName);
                            if (dsinfo.strException != null)
                            {
                                lsinfo.nException = 1; 
                                return lsinfo;
                            }

                            // With no log rows the status stays '禁用', and the code falls through
                            // to errormessage 3.
                            if (dsinfo.ds.Tables[0].Rows.Count > 0)
                            {
                                // The first returned row's '登录时间' value is the reference time for
                                // the three-hour wait.
                                string loginsjstr = dsinfo.ds.Tables[0].Rows[0]["登录时间"].ToString();
                                TimeSpan ts = DateTime.Now - Convert.ToDateTime(loginsjstr);

                                // Minutes elapsed must exceed 180: a login at 10:00 checked at
                                // 13:01 gives 181 and unlocks, while at exactly 13:00 it gives 180
                                // and the account stays locked.
                                if (ts.TotalMinutes > 180)
                                {
                                    //更新Log表：登录为成功
                                    trinfo = managerlogDAO.updateManagerlogzhuantai(ds.Tables[0].Rows[0]["managersloginname"].ToString());
                                    // The log update and the status update run on separate
                                    // connections with no transaction, so if the second fails the
                                    // log change is already stored while the account stays '禁用'.
                                    if (trinfo.strException != null)
                                    {
                                        lsinfo.nException = 1; 
                                        return lsinfo;
                                    }

                                    //更新ls_managers for 为‘禁用’的 状态为 ‘正常’
                                    trinfo = updatezhuangtai_true(ds.Tables[0].Rows[0]["managersloginname"].ToString());
                                    if (trinfo.strException != null)
                                    {
                                        lsinfo.nException = 1; 
                                        return lsinfo;
                                    }
                                    // Changing the in-memory row lets the '正常' check below pass in
                                    // this same call without querying the table again.
                                    ds.Tables[0].Rows[0]["zhuangtai"] = "正常";
                                }
                            }
                            //End:登录时间三小时内禁止登录
                        }

                        // Any status other than '正常', including an unexpired '禁用', ends with
                        // errormessage 3 without comparing the password.
                        if (ds.Tables[0].Rows[0]["zhuangtai"].ToString() == "正常")
                        {
                            // Compared as text with ==, which is ordinal and case-sensitive,
                            // against the stored managerspwd value.
                            if (ds.Tables[0].Rows[0]["managerspwd"].ToString() == Password)
                            {

                                #region 包装实体赋值
                                    // The entity fields are filled only on a successful match; on
                                    // every other path they keep their defaults.
                                    lsinfo.shenfenzheng = ds.Tables[0].Rows[0]["shenfenzheng"].ToString();
                                    lsinfo.managersloginname = ds.Tables[0].Rows[0]["managersloginname"].ToString();
                                    lsinfo.managersname = ds.Tables[0].Rows[0]["managersname"].ToString();
                                    lsinfo.rank = ds.Tables[0].Rows[0]["rank"].ToString();

                                    lsinfo.errormessage = 0;   //成功
                                #endregion

                            }
                            else/*----有账户，密码错误----------*/
                            {
                                lsinfo.errormessage = 2;
                            }
                        }
                        else/*----有账户，被禁用----------*/
                        {
                            lsinfo.errormessage = 3;
                        }

                    }
                    else/*----无账户----------*/
                    {
                        lsinfo.errormessage = 1;
                    }
                }
                finally
                {
                    if (conn != null) conn.Dispose();
                }
                return lsinfo;
            }
        }

        /// <summary>
        /// 更新状态已达设定次数的账户 为不可用
        /// </summary>
        /// <returns></returns>
        public transitinfo updatezhuangtai(string UserName)
        {
            // Sets the account to '禁用' by login name, which starts the three-hour wait checked in
            // select_ls_managers.
            trinfo = new transitinfo();

            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                try
                {
                    SqlCommand comm = conn.CreateCommand();
                    comm.CommandText = "update ls_managers set [zhuangtai]='禁用' where managersloginname = @managersloginname";
                    comm.CommandType = CommandType.Text;
                    comm.Parameters.AddWithValue("@managersloginname", UserName);

                    try
                    {
                        if (conn.State == ConnectionState.Closed) conn.Open();
                        // The affected-row count is not kept, so an unknown login name looks the
                        // same as success to the caller.
                        comm.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        trinfo.strException = "设置用户状态异常。";
                        exlog.insexception("ls_managersDAO.cs updatezhuangtai", ex.Message);
                        return trinfo;
                    }
                }
                finally
                {
                    if (conn != null) conn.Dispose();
                }
                return trinfo;
            }
        }

        /// <summary>
        /// 3个错误需要等待3小时，账户才可用
        /// </summary>
        /// <returns></returns>
        public transitinfo updatezhuangtai_true(string UserName)
        {
            // Counterpart of updatezhuangtai, setting '正常'; select_ls_managers calls it once the
            // lockout has expired.
            trinfo = new transitinfo();

            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                try
                {
                    SqlCommand comm = conn.CreateCommand();
                    comm.CommandText = "update ls_managers set [zhuangtai]='正常' where managersloginname = @managersloginname";
                    comm.CommandType = CommandType.Text;
                    comm.Parameters.AddWithValue("@managersloginname", UserName);

                    try
                    {
                        if (conn.State == ConnectionState.Closed) conn.Open();
                        comm.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        trinfo.strException = "设置用户状态异常。";
                        exlog.insexception("ls_managersDAO.cs updatezhuangtai_true", ex.Message);
                        return trinfo;
                    }
                }
                finally
                {
                    if (conn != null) conn.Dispose();
                }
                return trinfo;
            }
        }

        /// <summary>
        /// 查询指定管理员是否存在
        /// </summary>
        /// <param name="nid">ID</param>
        /// <returns>成功/失败</returns>
        public datasetinfo selectmanager(int nid)
        {
            // Existence is judged by the caller from the row count; an unknown id gives an empty
            // table, not an error.
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();

                SqlCommand comm = conn.CreateCommand();
                comm.CommandText = "select * from ls_managers where id =@id";
                comm.Parameters.AddWithValue("@id", nid);
                da.SelectCommand = comm;
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs selectmanager", ex.Message);
                    dsinfo.strException = "查询记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        
        /// <summary>
        /// 查询指定权限的管理员
        /// </summary>
        /// <param name="strRank">权限名称</param>
        /// <returns>成功/失败</returns>
        public datasetinfo selectrank(string strRank)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();

                SqlCommand comm = conn.CreateCommand();
                // Exact match on the rank text; no rows when no manager holds that rank.
                comm.CommandText = "select * from ls_managers where rank =@rank";
                comm.Parameters.AddWithValue("@rank", strRank);
                da.SelectCommand = comm;
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs selectrank", ex.Message);
                    dsinfo.strException = "查询管理等级记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 通过LoginName查询指定管理员
        /// </summary>
        /// <param name="strLoginName">登录名称</param>
        /// <returns>成功/失败</returns>
        public datasetinfo selectmanager_loginname(string strLoginName)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();

                SqlCommand comm = conn.CreateCommand();
                // Fetches every column of the row, including managerspwd; an unknown name gives an
                // empty table.
                comm.CommandText = "select * from ls_managers where managersloginname =@strLoginName";
                comm.Parameters.AddWithValue("@strLoginName", strLoginName);
                da.SelectCommand = comm;
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs selectmanager_loginname", ex.Message);
                    dsinfo.strException = "查询管理员异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 多条件查询管理员
        /// </summary>
        /// <param name="nStar">搜索起始位置</param>
        /// <param name="Record_Per_Page">需要查询的记录数</param>
        /// <param name="strStaff">  (身份证=strStaff OR 登录名=strStaff or 管理员姓名 like %strStaff%)  </param>
        /// <returns>成功/失败</returns>
        public datasetinfo selectmanager(int nStar, int Record_Per_Page, string strStaff)
        {
            // Pages through matches newest first: TOP Record_Per_Page rows whose id is not among
            // the first nStar matches in the same order. With nStar 20 and Record_Per_Page 10 it
            // returns matches 21 to 30; nStar 0 excludes nothing.
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                // A row matches on exact ID card, exact login name, or a name containing the text.
                // An empty string turns the LIKE into '%%', so it matches every row whose
                // managersname is not null.
                string strWhere = "(([shenfenzheng]=@strStaff) OR ([managersloginname]=@strStaff) OR ([managersname] LIKE '%' + @strStaff + '%') )";

                // The two ints are concatenated because TOP takes them here as literal text; they
                // can only produce digits and a sign, and a negative value fails in SQL and lands
                // in the catch.
                string strSql = "select TOP " + Record_Per_Page + " * from [ls_managers] where " + strWhere + " AND ( id not in (select TOP " + nStar + " id from ls_managers where " + strWhere + " Order by id desc)) order by id desc";
                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                // One parameter serves both the outer filter and the subquery. Null is turned into
                // an empty string so the parameter always carries a value, and a missing filter
                // matches every row with a name.
                da.SelectCommand.Parameters.AddWithValue("@strStaff", strStaff ?? string.Empty);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs selectmanager", ex.Message);
                    dsinfo.strException = "查询管理员异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询超级管理员总数
        /// </summary>
        /// <returns>成功/失败</returns>
        public transitinfo selectconn()
        {
            // rowscount holds the number of managers whose rank is exactly '超级管理员'.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                try
                {
                    SqlCommand comm = conn.CreateCommand();
                    comm.CommandText = "select count(*) from ls_managers where rank = '超级管理员'";
                    comm.CommandType = CommandType.Text;

                    try
                    {
                        if (conn.State == ConnectionState.Closed) conn.Open();
                        // COUNT(*) always returns one value, so the conversion never sees null.
                        trinfo.rowscount = Convert.ToInt32(comm.ExecuteScalar());
                    }
                    catch(Exception ex)
                    {
                        exlog.insexception("ls_managersDAO.cs selectconn", ex.Message);
                        trinfo.strException = "查询管理员异常。";
                        return trinfo;
                    }
                }
                finally
                {
                    if (conn != null) conn.Dispose();
                }
                return trinfo;
            }
        }

        /// <summary>
        ///查询管理员(按管理员搜索时的判重)
        /// </summary>
        /// <param name="strManager">登录名=strManager or 管理员姓名 = strManager or 身份证 = strManager</param>
        /// <returns>成功/失败</returns>
        public transitinfo selectconn(string strManager)
        {
            // Uses the same filter as the paged selectmanager, so this total and the pages agree;
            // rowscount is the number of matches.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                try
                {
                    SqlCommand comm = conn.CreateCommand();
                    comm.CommandText = "select count(*) from ls_managers where ([shenfenzheng]=@strManager) OR ([managersloginname]=@strManager) OR ([managersname] LIKE '%' + @strManager + '%') ";
                    comm.Parameters.AddWithValue("@strManager", strManager ?? string.Empty);
                    comm.CommandType = CommandType.Text;


                    try
                    {
                        if (conn.State == ConnectionState.Closed) conn.Open();
                        trinfo.rowscount = Convert.ToInt32(comm.ExecuteScalar());
                    }
                    catch (Exception ex)
                    {
                        exlog.insexception("ls_managersDAO.cs selectconn", ex.Message);
                        trinfo.strException = "查询管理员异常。";
                        return trinfo;
                    }
                }
                finally
                {
                    if (conn != null) conn.Dispose();
                }
                return trinfo;
            }
        }


        /// <summary>
        ///查询管理员-(添加判重-根据登录名和身份证)
        /// </summary>
        /// <param name="strLoginId">登录名和身份证id</param>
        /// <returns>成功/失败</returns>
        public transitinfo selectconn(string strLoginId, string strLoginName)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                try
                {
                    SqlCommand comm = conn.CreateCommand();
                    // Each of the two inputs is checked against both the ID card and the login
                    // name columns, so an ID card equal to another manager's login name also
                    // counts. Any rowscount above 0 means a clash.
                    comm.CommandText = "select count(*) from ls_managers where [shenfenzheng]=@loginid OR [managersloginname]=@loginid OR [shenfenzheng]=@strLoginName OR [managersloginname]=@strLoginName";
                    comm.Parameters.AddWithValue("@loginid", strLoginId);
                    comm.Parameters.AddWithValue("@strLoginName", strLoginName);
                    comm.CommandType = CommandType.Text;

                    try
                    {
                        if (conn.State == ConnectionState.Closed) conn.Open();
                        trinfo.rowscount = Convert.ToInt32(comm.ExecuteScalar());
                    }
                    catch (Exception ex)
                    {
                        exlog.insexception("ls_managersDAO.cs selectconn", ex.Message);
                        trinfo.strException = "查询管理员异常。";
                        return trinfo;
                    }
                }
                finally
                {
                    if (conn != null) conn.Dispose();
                }
                return trinfo;
            }
        }

        /// <summary>
        ///查询管理员-(添加判重-根据登录名和身份证) -判重到的个数减去自身的row nid
        /// </summary>
        /// <param name="nid">ID</param>
        /// <param name="strLoginId">登录名和身份证id</param>
        /// <returns>成功/失败</returns>
        public transitinfo selectconn(int nid, string strLoginId, string strLoginName)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                try
                {
                    SqlCommand comm = conn.CreateCommand();
                    // Leaves out row nid so that an edit saving a manager's own unchanged login
                    // name or ID card does not count as a clash.
                    comm.CommandText = "select count(*) from ls_managers where id<>@nid AND ([shenfenzheng]=@loginid OR [managersloginname]=@loginid OR [shenfenzheng]=@strLoginName OR [managersloginname]=@strLoginName)";
                    comm.Parameters.AddWithValue("@nid", nid);
                    comm.Parameters.AddWithValue("@loginid", strLoginId);
                    comm.Parameters.AddWithValue("@strLoginName", strLoginName); 
                    comm.CommandType = CommandType.Text;

                    try
                    {
                        if (conn.State == ConnectionState.Closed) conn.Open();
                        trinfo.rowscount = Convert.ToInt32(comm.ExecuteScalar());
                    }
                    catch (Exception ex)
                    {
                        exlog.insexception("ls_managersDAO.cs selectconn", ex.Message);
                        trinfo.strException = "查询管理员异常。";
                        return trinfo;
                    }
                }
                finally
                {
                    if (conn != null) conn.Dispose();
                }
                return trinfo;
            }
        }

        /// <summary>
        /// 查询指定ID范围的管理员条数
        /// </summary>
        /// <param name="nIdStar">开始ID</param>
        /// <param name="nIdEnd">结束ID</param>
        /// <param name="strStaff">  (身份证=strStaff OR 登录名=strStaff or 管理员姓名 like %strStaff%)  </param>
        /// <returns>成功/失败</returns>
        public transitinfo selectconn_sup(int nIdStar, int nIdEnd, string strStaff)
        {
            // Counts matches in the inclusive id range nIdStar to nIdEnd; a start above the end
            // yields 0. Given the same arguments, it counts exactly the rows delmanager(nIdStar,
            // nIdEnd, strStaff) would remove.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                try
                {
                    string strWhere = "(([shenfenzheng]=@strStaff) OR ([managersloginname]=@strStaff) OR ([managersname] LIKE '%' + @strStaff + '%') )";

                    SqlCommand comm = conn.CreateCommand();
                    // strWhere is a fixed string, so only constant text is joined in; the values
                    // still go through parameters.
                    comm.CommandText = "select count(*) from ls_managers where id>=@nIdStar AND id<=@nIdEnd AND " + strWhere;
                    comm.Parameters.AddWithValue("@nIdStar", nIdStar);
                    comm.Parameters.AddWithValue("@nIdEnd", nIdEnd);
                    comm.Parameters.AddWithValue("@strStaff", strStaff ?? string.Empty);
                    comm.CommandType = CommandType.Text;

                    try
                    {
                        if (conn.State == ConnectionState.Closed) conn.Open();
                        trinfo.rowscount = Convert.ToInt32(comm.ExecuteScalar());
                    }
                    catch (Exception ex)
                    {
                        exlog.insexception("ls_managersDAO.cs selectconn_sup", ex.Message);
                        trinfo.strException = "查询管理员异常。";
                        return trinfo;
                    }
                }
                finally
                {
                    if (conn != null) conn.Dispose();
                }
                return trinfo;
            }
        }

        /// <summary>
        /// 查询管理员等级
        /// </summary>
        /// <returns>成功/失败</returns>
        public datasetinfo selectManagerRank()
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                // Returns every rank name with no ORDER BY, so the row order is whatever the
                // server returns.
                string strSql = "select rank from [ls_managerrank] ";
                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs selectManagerRank", ex.Message);
                    dsinfo.strException = "查询管理员等级异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 删除指定管理员
        /// </summary>
        /// <param name="nid">ID</param>
        /// <returns>成功/失败</returns>
        public transitinfo delmanager(int nid)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.Text;
                // rowsnum is 1 when the id existed and 0 when it did not; a missing id is not
                // reported as an error.
                comm.CommandText = "DELETE ls_managers WHERE id=@nid";
                comm.Parameters.AddWithValue("@nid", nid);
                
                try
                {
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch(Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs delmanager", ex.Message);
                    trinfo.strException = "删除管理员异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 删除指定ID范围的管理员
        /// </summary>
        /// <param name="nIdStar">开始ID</param>
        /// <param name="nIdEnd">结束ID</param>
        /// <param name="strStaff">  (身份证=strStaff OR 登录名=strStaff or 管理员姓名 like %strStaff%)  </param>
        /// <returns>成功/失败</returns>
        public transitinfo delmanager(int nIdStar, int nIdEnd, string strStaff)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                // Same filter as the paged search and selectconn_sup, with an empty string
                // matching every row with a name. An empty filter therefore deletes the whole id
                // range.
                string strWhere = "(([shenfenzheng]=@strStaff) OR ([managersloginname]=@strStaff) OR ([managersname] LIKE '%' + @strStaff + '%') )";

                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.Text;
                comm.CommandText = "DELETE ls_managers  where id>=@nIdStar AND id<=@nIdEnd AND " + strWhere;
                comm.Parameters.AddWithValue("@nIdStar", nIdStar);
                comm.Parameters.AddWithValue("@nIdEnd", nIdEnd);
                comm.Parameters.AddWithValue("@strStaff", strStaff ?? string.Empty);
                
                try
                {
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs delmanager", ex.Message);
                    trinfo.strException = "删除管理员异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 修改管理员密码
        /// </summary>
        /// <param name="nid">ID</param>
        /// <param name="strPassword">密码</param>
        /// <returns>成功/失败</returns>
        public transitinfo updatemanager(int nid, string strPassword)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.Text;
                // The new password is stored exactly as given, and select_ls_managers later
                // compares against this text. rowsnum is 0 when no row has that id.
                comm.CommandText = "UPDATE ls_managers SET [managerspwd]=@strPassword WHERE id=@nid";
                comm.Parameters.AddWithValue("@nid", nid);             
                comm.Parameters.AddWithValue("@strPassword", strPassword);
                try
                {
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs updatemanager", ex.Message);
                    trinfo.strException = "修改管理员密码异常。";
                    return trinfo;
                }
            }
            return trinfo;

        }

        /// <summary>
        /// 根据ID更改管理员信息
        /// </summary>
        /// <param name="nid">ID</param>
        /// <param name="strLoginName">登录名</param>
        /// <param name="strManagerName">管理员名称</param>
        /// <param name="strManagerId">管理员身份证</param>
        /// <param name="strRank">管理员等级</param>
        /// <param name="strZhuangtai">管理员状态</param>
        /// <returns>成功/失败</returns>
        public transitinfo updatemanager(int nid, string strLoginName, string strManagerName, string strManagerId, string strRank, string strZhuangtai)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.Text;
                // Overwrites all five columns at once, so the caller must pass the current values
                // for fields it keeps. Passing '禁用' or '正常' here sets the lock state directly
                // without touching the login log.
                comm.CommandText = "UPDATE ls_managers SET [managersloginname]=@strLoginName,[managersname]=@strManagerName,[shenfenzheng]=@strManagerId,[rank]=@strRank,[zhuangtai]=@strZhuangtai WHERE id=@nid";

                comm.Parameters.AddWithValue("@nid", nid);
                comm.Parameters.AddWithValue("@strLoginName", strLoginName);
                comm.Parameters.AddWithValue("@strManagerName", strManagerName);
                comm.Parameters.AddWithValue("@strManagerId", strManagerId);
                comm.Parameters.AddWithValue("@strRank", strRank);
                comm.Parameters.AddWithValue("@strZhuangtai", strZhuangtai);
                try
                {
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs updatemanager", ex.Message);
                    trinfo.strException = "修改管理员信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 插入管理员信息
        /// </summary>
        /// <param name="strLoginName">登录名</param>
        /// <param name="strPassword">密码</param>
        /// <param name="strManagerName">管理员名称</param>
        /// <param name="strManagerId">管理员身份证</param>
        /// <param name="strRank">管理员等级</param>
        /// <param name="strZhuangtai">管理员状态</param>
        /// <returns>成功/失败</returns>
        public transitinfo insmanager(string strLoginName, string strPassword, string strManagerName, string strManagerId, string strRank, string strZhuangtai)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.Text;
                // Values are positional with no column list, so they bind to the ls_managers
                // columns in table order; the id is not supplied here.
                comm.CommandText = "INSERT INTO  ls_managers VALUES(@strLoginName,@strPassword,@strManagerName,@strManagerId,@strRank,@strZhuangtai)";
                comm.Parameters.AddWithValue("@strLoginName", strLoginName);
                comm.Parameters.AddWithValue("@strPassword", strPassword);
                comm.Parameters.AddWithValue("@strManagerName", strManagerName);
                comm.Parameters.AddWithValue("@strManagerId", strManagerId);
                comm.Parameters.AddWithValue("@strRank", strRank);
                comm.Parameters.AddWithValue("@strZhuangtai", strZhuangtai);
                try
                {
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs insmanager", ex.Message);
                    trinfo.strException = "添加管理员信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 根据身份证删除管理员
        /// </summary>
        /// <param name="strZhengjian">身份证</param>
        /// <returns>成功/失败</returns>
        public transitinfo delmanager_zhengjian(string strZhengjian)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand comm = conn.CreateCommand();
                comm.CommandType = CommandType.Text;
                // Removes every row with that ID card, so rowsnum can exceed 1 when the value is
                // shared; it is 0 when none match.
                comm.CommandText = "DELETE ls_managers WHERE shenfenzheng=@shenfenzheng";
                comm.Parameters.AddWithValue("@shenfenzheng", strZhengjian);
                try
                {
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    trinfo.rowsnum = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs delmanager_zhengjian", ex.Message);
                    trinfo.strException = "删除管理员异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
