/*
 * Reads and writes rows of the ls_managers table and checks manager logins against it. Every
 * method builds its own SqlConnection from the "lsstring" connection string, passing it through
 * configstringDAO.Decryplssting first. Each method runs one parameterised statement and reports a
 * database failure by logging through exlog and setting nException to 1. On success nException is
 * left at -1. select_ls_managers is the login path: it loads the row by login name, may switch a
 * 禁用 account back to 正常 when the first managerlogDAO entry is over 180 minutes old, then compares
 * the password. Results also go into the shared dsinfo and trinfo fields.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;
using LS.Common;


namespace LS.DAL_SQL
{
    /// <summary>
    /// Most methods create a new transitinfo or datasetinfo, store it in the trinfo or dsinfo field
    /// and return it. The field then points at that latest result until another call on the same
    /// instance replaces it.
    /// </summary>
    public class ls_managersDAO
    {
        /// <summary>
        /// The returned errormessage has these values: 0 means success and fills the name fields; 1
        /// means zero or several rows matched the login name; 2 means a wrong password; 3 means the
        /// status is not 正常 after the unlock step. When nException is 1 the database work failed,
        /// and errormessage is left at -1.
        /// </summary>
        public ls_managersinfo select_ls_managers(string UserName, string Password)
        {
            ls_managersinfo inlsinfo = new ls_managersinfo();

            // Both flags start at -1. A caller can then tell a failed query (nException 1 with
            // errormessage still -1) from a check that ran to the end.
            inlsinfo.nException = -1;
            inlsinfo.errormessage = -1;
            // -------------------------------------------
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();

                // Every column is fetched because status, password, name and rank are all read
                // below from this one row.
                cmd.CommandText = @"select * from ls_managers where managersloginname=@managersloginname";    //登陆名
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Parameters.AddWithValue("@managersloginname", UserName);

                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = cmd;
                DataSet ds = new DataSet();
                try
                {
                    // SqlDataAdapter.Fill opens a closed connection itself and closes it
                    // afterwards, so this method has no explicit Open.
                    adapter.Fill(ds);
                }
                catch (Exception ex)
                {
                    //异常登记
                    inlsinfo.nException = 1;
                    exlog.insexception("ls_managersDAO.cs select_ls_managers", ex.Message);
                    return inlsinfo;
                }

                // Exactly one row is required. An unknown name and a duplicated name both end in
                // errormessage 1.
                if (ds.Tables[0].Rows.Count == 1)
                {
                    // A 禁用 account can unlock itself here. The managerlogDAO entries for this
                    // login name decide whether enough time has passed since the recorded 登录时间.
                    if (ds.Tables[0].Rows[0]["zhuangtai"].ToString() == "禁用")
                    {
                        // The lookup result replaces the shared dsinfo field. An nException above
                        // 0 aborts the login with nException 1.
                        dsinfo = managerlogDAO.selectmanagerlog_ManagerLoginName(UserName);
                        //7>>
                        if (dsinfo.nException > 0)
                        {
                            inlsinfo.nException = 1;
                            return inlsinfo;
                        }
                        //7<<
                        if (dsinfo.ds.Tables[0].Rows.Count > 0)
                        {
                            // Only the first row returned by managerlogDAO is used. Its 登录时间 text
                            // is parsed with Convert.ToDateTime and subtracted from the local
                            // current time.
                            String strlogintime = dsinfo.ds.Tables[0].Rows[0]["登录时间"].ToString();
                            TimeSpan ts = DateTime.Now - Convert.ToDateTime(strlogintime);
                            // Suppose 登录时间 is 09:00 and the time is now 12:01. The difference is
                            // 181 minutes, so the account is unlocked. At exactly 180 minutes it
                            // stays 禁用, because the test is strictly greater than 180.
                            if (ts.TotalMinutes > 180)
                            {
                                //8>>
                                trinfo = managerlogDAO.updateManagerlogzhuantai(ds.Tables[0].Rows[0]["managersloginname"].ToString());
                                // The managerlog status update runs first. If it fails, the
                                // ls_managers row is left untouched and the caller only gets
                                // nException 1.
                                if (trinfo.nException > 0)
                                {
                                    inlsinfo.nException = 1;
                                    return inlsinfo;
                                }
                                //8<<
                                //9>>
                                if (updatezhuangtai_true(ds.Tables[0].Rows[0]["managersloginname"].ToString()) > 0)
                                {
                                    inlsinfo.nException = 1;
                                    return inlsinfo;
                                }
                                // The in-memory row is changed as well. The status test just below
                                // then sees 正常 and goes on to the password comparison in this same
                                // call, without re-reading the table.
                                ds.Tables[0].Rows[0]["zhuangtai"] = "正常";
                                //9<<

                            }
                        }
                    }

                    // Any status other than exactly 正常 leads to errormessage 3. That includes a 禁用
                    // row whose time window has not yet passed.
                    if (ds.Tables[0].Rows[0]["zhuangtai"].ToString() == "正常")
                    {
                        // The typed password is compared with the stored managerspwd column by
                        // ordinal, case-sensitive string equality.
                        if (ds.Tables[0].Rows[0]["managerspwd"].ToString() == Password)
                        {
                            // The identity fields are filled only on this success branch, together
                            // with errormessage 0.
                            inlsinfo.managersloginname = ds.Tables[0].Rows[0]["managersloginname"].ToString();
                            inlsinfo.managersname = ds.Tables[0].Rows[0]["managersname"].ToString();
                            inlsinfo.rank = ds.Tables[0].Rows[0]["rank"].ToString();
                            inlsinfo.errormessage = 0;
                        }
                        else
                        {
                            inlsinfo.errormessage = 2;   //密码错误
                        }
                    }
                    else
                    {
                        inlsinfo.errormessage = 3;   //状态错误
                    }
                }
                else
                {
                    inlsinfo.errormessage = 1;   //登陆名不存在
                }
            }
            // --------------------------------------------

            return inlsinfo;
        }

        /// <summary>
        /// This method sets zhuangtai to 禁用 on every row with the given login name. It returns -1
        /// on success and 1 after a logged failure. The affected-row count is not reported, so a
        /// name with no row also returns -1.
        /// </summary>
        public int updatezhuangtai(string UserName)
        {
            int nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandText = @"update ls_managers set [zhuangtai]='禁用' where managersloginname = @managersloginname";    //登陆名
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Parameters.AddWithValue("@managersloginname", UserName);
                try
                {
                    // The connection was created a moment ago, so it is always Closed here and
                    // Open always runs.
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                    // Close runs only on success. If an exception is thrown, Dispose at the end of
                    // the using block closes the connection instead.
                    conn.Close();
                }
                catch (Exception ex)
                {
                    //异常登记
                    nException = 1;
                    exlog.insexception("ls_managersDAO.cs updatezhuangtai", ex.Message);
                    return nException;
                }
            }
            return nException;
        }

        /// <summary>
        /// This method sets zhuangtai back to 正常 for the login name. select_ls_managers calls it
        /// during the unlock step and treats any return above 0 as a failure.
        /// </summary>
        public int updatezhuangtai_true(string UserName)
        {
            int nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandText = @"update ls_managers set [zhuangtai]='正常' where managersloginname = @managersloginname";    //登陆名
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Parameters.AddWithValue("@managersloginname", UserName);

                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
                catch (Exception ex)
                {
                    //异常登记
                    nException = 1;
                    exlog.insexception("ls_managersDAO.cs updatezhuangtai_true", ex.Message);
                    return nException;
                }
            }
            return nException;
        }

        /// <summary>
        /// This method loads the full row with the given id into a new datasetinfo held in dsinfo.
        /// An unknown id gives an empty table rather than an error, so callers must check
        /// Rows.Count as well as nException.
        /// </summary>
        public datasetinfo selectmanager(int nid)
        {
            //-3>>
            dsinfo = new datasetinfo();
            dsinfo.nException = -1;
            // ------------------------
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter adapter = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandText = @"select * from ls_managers where id =@id";
                cmd.Parameters.AddWithValue("@id", nid);

                adapter.SelectCommand = cmd;
                try
                {
                    adapter.Fill(ds);
                    // ds is assigned only after Fill succeeds. On failure this method never sets
                    // dsinfo.ds, so callers must test nException first.
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs selectmanager", ex.Message);
                    //-1>>exception>>1
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// This works the same as selectmanager but is keyed by managersloginname. Duplicated login
        /// names come back as several rows.
        /// </summary>
        public datasetinfo selectmanager_loginname(string strLoginName)
        {
            //-3>>
            dsinfo = new datasetinfo();
            dsinfo.nException = -1;
            // ------------------------
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter adapter = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand cmd = conn.CreateCommand();

                cmd.CommandText = @"select * from ls_managers where managersloginname =@strLoginName";
                cmd.Parameters.AddWithValue("@strLoginName", strLoginName);

                adapter.SelectCommand = cmd;
                try
                {
                    adapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs selectmanager_loginname", ex.Message);
                    //-1>>exception>>1
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }


        /// <summary>
        /// 查询接口
        /// </summary>
        public transitinfo selectconn()
        {
            //-3>>
            trinfo = new transitinfo();
            // This overload counts the rows whose rank is exactly 超级管理员 and puts the count into
            // trinfo.rowscount.
            trinfo.nException = -1;
            // ------------------------
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = @"select count(*) from ls_managers where rank = '超级管理员'";
                cmd.CommandType = System.Data.CommandType.Text;
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // count(*) always yields a single integer, and 0 when nothing matches.
                    // Convert.ToInt32 turns that scalar into rowscount.
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                    conn.Close();
                }
                //-1>>exception>>1
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs selectconn", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 查询是否存在改用户
        /// </summary>
        public transitinfo selectconn(string strLoginId,string strLoginName)
        {
            //-3>> 
            trinfo = new transitinfo();
            // rowscount starts at 0, so a failed query reports nothing found, alongside nException
            // 1.
            trinfo.nException = -1;
            trinfo.rowscount = 0;
            // ------------------------
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Each input is tested against both shenfenzheng and managersloginname, so a value
                // used in either column of any row counts as a clash. For example, take strLoginId
                // "A1" and strLoginName "bob". One row with managersloginname "A1" and another
                // with shenfenzheng "bob" give rowscount 2. A row matching several conditions is
                // still counted once.
                cmd.CommandText = @"select count(*) from ls_managers where [shenfenzheng]=@loginid OR [managersloginname]=@loginid OR [shenfenzheng]=@strLoginName OR [managersloginname]=@strLoginName";
                cmd.Parameters.AddWithValue("@loginid", strLoginId);
                cmd.Parameters.AddWithValue("@strLoginName", strLoginName);
                cmd.CommandType = System.Data.CommandType.Text;
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                    conn.Close();
                }
                //-1>>exception>>1
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs selectconn", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 查询是否存在改用户
        /// </summary>
        public transitinfo selectconn(int nid, string strLoginId, string strLoginName)
        {
            //-3>> 
            trinfo = new transitinfo();
            trinfo.nException = -1;
            trinfo.rowscount = 0;
            // ------------------------
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // This is the same clash test but it ignores the row being edited. Say row 5 keeps
                // managersloginname "bob": that row is excluded by id<>@nid, so rowscount is 0
                // unless some other row holds "bob" or the id value.
                cmd.CommandText = @"select count(*) from ls_managers where id<>@nid AND ([shenfenzheng]=@loginid OR [managersloginname]=@loginid OR [shenfenzheng]=@strLoginName OR [managersloginname]=@strLoginName)";
                cmd.Parameters.AddWithValue("@nid", nid);
                cmd.Parameters.AddWithValue("@loginid", strLoginId);
                cmd.Parameters.AddWithValue("@strLoginName", strLoginName);
                cmd.CommandType = System.Data.CommandType.Text;
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                    conn.Close();
                }
                //-1>>exception>>1
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs selectconn", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        //查询级别
        public datasetinfo selectManagerRank()
        {
            //-3>>
            dsinfo = new datasetinfo();
            dsinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                String strSQL;
                // Only the rank column of ls_managerrank is read. There is no ORDER BY, so the
                // server decides the row order.
                strSQL = "select rank from [ls_managerrank] ";
                // This constructor builds the SelectCommand from the SQL text and the connection,
                // and Fill then opens and closes that connection.
                SqlDataAdapter adapter = new SqlDataAdapter(strSQL, conn);

                DataSet ds = new DataSet();

                try
                {
                    adapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                //-1>>
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs selectManagerRank", ex.Message);
                    //-1>>exception>>1
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        //删除
        public transitinfo delmanager(int nid)
        {
            //-3>>
            trinfo = new transitinfo();
            trinfo.nException = -1;
            // rowsnum starts at -1, so -1 means the delete did not complete. A value of 0 means it
            // ran but no row had that id.
            trinfo.rowsnum = -1;
            // ------------------------
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = @"DELETE ls_managers WHERE id=@nid";

                cmd.Parameters.AddWithValue("@nid", nid);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // ExecuteNonQuery returns the number of rows deleted, which is 1 when the id
                    // existed.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                    conn.Close();
                }
                //-1>>exception>>1
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs delmanager", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        //修改
        public transitinfo updatemanager(int nid, string strPassword)
        {
            //-3>> 
            trinfo = new transitinfo();
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            // ------------------------
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;

                // Only managerspwd changes, and the new value is stored exactly as passed in.
                cmd.CommandText = @"UPDATE ls_managers SET [managerspwd]=@strPassword WHERE id=@nid";

                cmd.Parameters.AddWithValue("@nid", nid);
                cmd.Parameters.AddWithValue("@strPassword", strPassword);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                    conn.Close();
                }
                //-1>>exception>>1
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs updatemanager", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        //修改
        public transitinfo updatemanager(int nid, string strLoginName, string strManagerName, string strManagerId, string strRank, string strZhuangtai)
        {
            //-3>> 
            trinfo = new transitinfo();
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            // ------------------------
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;

                // Five columns of row nid are overwritten, but managerspwd is not. This method
                // performs no uniqueness check; the selectconn overload that takes nid counts
                // clashes for the same inputs.
                cmd.CommandText = @"UPDATE ls_managers SET [managersloginname]=@strLoginName,[managersname]=@strManagerName,[shenfenzheng]=@strManagerId,[rank]=@strRank,[zhuangtai]=@strZhuangtai WHERE id=@nid";

                cmd.Parameters.AddWithValue("@nid", nid);
                cmd.Parameters.AddWithValue("@strLoginName", strLoginName);
                cmd.Parameters.AddWithValue("@strManagerName", strManagerName);
                cmd.Parameters.AddWithValue("@strManagerId", strManagerId);
                cmd.Parameters.AddWithValue("@strRank", strRank);
                cmd.Parameters.AddWithValue("@strZhuangtai", strZhuangtai);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                    conn.Close();
                }
                //-1>>exception>>1
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs updatemanager", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }


        //添加
        public transitinfo insmanager(string strLoginName, string strPassword, string strManagerName, string strManagerId, string strRank, string strZhuangtai)
        {
            //-3>>
            trinfo = new transitinfo();
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            // ------------------------
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                // There is no column list, so the six values bind to the table's columns in
                // declared order. They go in as login name, password, name, strManagerId, rank and
                // status, and the parameter order must keep matching that column order.
                cmd.CommandText = @"INSERT INTO  ls_managers VALUES(@strLoginName,@strPassword,@strManagerName,@strManagerId,@strRank,@strZhuangtai)";

                cmd.Parameters.AddWithValue("@strLoginName", strLoginName);
                cmd.Parameters.AddWithValue("@strPassword", strPassword);
                cmd.Parameters.AddWithValue("@strManagerName", strManagerName);
                cmd.Parameters.AddWithValue("@strManagerId", strManagerId);
                cmd.Parameters.AddWithValue("@strRank", strRank);
                cmd.Parameters.AddWithValue("@strZhuangtai", strZhuangtai);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                    conn.Close();
                }
                //-1>>exception>>1
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs insmanager", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        //删除   strZhengjian
        public transitinfo delmanager_zhengjian(string strZhengjian)
        {
            //-3>>
            trinfo = new transitinfo();
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            // ------------------------
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                // Every row whose shenfenzheng equals strZhengjian is deleted, so rowsnum can be
                // greater than 1.
                cmd.CommandText = @"DELETE ls_managers WHERE shenfenzheng=@shenfenzheng";

                cmd.Parameters.AddWithValue("@shenfenzheng", strZhengjian);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                    conn.Close();
                }
                //-1>>exception>>1
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs delmanager_zhengjian", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        //查询管理员
        public datasetinfo selectmanager_staff(string strStaff)
        {
            //-3>>
            dsinfo = new datasetinfo();
            dsinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                String strWhere,strSQL;
                // strStaff must equal shenfenzheng or managersloginname exactly, or appear
                // anywhere inside managersname. For example, "li" matches a managersname
                // containing "li". The % signs are joined in SQL, so the input stays a parameter,
                // and any % or _ it contains keeps its LIKE meaning.
                strWhere = "(([shenfenzheng]=@strStaff) OR ([managersloginname]=@strStaff) OR ([managersname] LIKE '%' + @strStaff + '%') )";
                strSQL = "select * from [ls_managers] where " + strWhere + " order by id ";
                SqlDataAdapter adapter = new SqlDataAdapter(strSQL, conn);
                // A null search becomes an empty string. The pattern '%%' then matches every
                // non-null managersname.
                adapter.SelectCommand.Parameters.AddWithValue("@strStaff", strStaff ?? "");
                DataSet ds = new DataSet();

                try
                {
                    adapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                //-1>>
                catch (Exception ex)
                {
                    exlog.insexception("ls_managersDAO.cs selectmanager_staff", ex.Message);
                    //-1>>exception>>1
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }




        /// <summary>
        /// Decryplssting is applied to the configured connection string on every call; no
        /// connection is cached.
        /// </summary>
        private ls_configstring configstringDAO = new ls_configstring();
        /// <summary>
        /// These two fields hold the most recent result objects. select_ls_managers also overwrites
        /// them with the objects returned by managerlogDAO.
        /// </summary>
        private transitinfo trinfo = new transitinfo();
        private datasetinfo dsinfo = new datasetinfo();
        /// <summary>
        /// Only the unlock step of select_ls_managers uses this field.
        /// </summary>
        private ls_managerlogDAO managerlogDAO = new ls_managerlogDAO();
        /// <summary>
        /// Each catch block passes exlog a "file method" tag and the exception message.
        /// </summary>
        private ls_exception exlog = new ls_exception();
    }
}
