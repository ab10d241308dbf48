/*
 * Reads and writes rows of the ls_staff table in SQL Server. It covers counts and duplicate
 * checks, single and paged queries, single and bulk inserts and updates, and the login and
 * password-reset lookups. Every method builds its own SqlConnection from the "lsstring" connection
 * string after passing it through Decryplssting, so no connection is held between calls. Results
 * come back in the shared trinfo and dsinfo fields: nException is set to -1 first and to 1 only
 * after an exception has been logged through insexception. The same field objects are returned by
 * every call, so a later call on this instance overwrites values an earlier caller may still hold.
 * Wherever these methods write 岗位, the value is the post text plus the last two characters of 证件号,
 * passed through EncryDatasting.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// Every public method mutates or replaces the trinfo and dsinfo fields below, so two calls
    /// running at once on one instance would write into the same result objects.
    /// </summary>
    public class ls_staffDAO
    {
        #region 变量声明

        /// <summary>
        /// Supplies Decryplssting for the connection string, Decryppassting for the key bytes, and
        /// EncryDatasting, which uses that key to produce the stored 岗位 text.
        /// </summary>
        ls_configstring configstringDAO = new ls_configstring();
        /// <summary>
        /// Used only by selectconn() to count the rows of ls_staff.
        /// </summary>
        ls_publicclass publicclassDAO = new ls_publicclass();
        /// <summary>
        /// Shared result for counts and writes: rowscount carries a COUNT(*) or a looked-up id, and
        /// rowsnum carries the number of rows a write affected. selectconn() and select_staff
        /// replace this object outright instead of only changing its fields.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Shared result for queries: ds holds the filled DataSet, and dsrowscount holds the
        /// accepted-row count of the bulk insert. select_staff replaces this object with the one
        /// returned by selectstafflog_Login.
        /// </summary>
        datasetinfo dsinfo = new datasetinfo();
        /// <summary>
        /// Used only inside select_staff, to read the latest login record and to update it when an
        /// account is reactivated.
        /// </summary>
        ls_stafflogDAO stafflogDAO = new ls_stafflogDAO();
        /// <summary>
        /// Receives a method label and the exception message whenever a catch block runs; each
        /// method then reports failure through nException or a return code and never rethrows.
        /// </summary>
        ls_exception exlog = new ls_exception();

        #endregion

        /// <summary>
        /// 转义拼接到SQL语句中的字符串值
        /// </summary>
        /// <param name="strValue">字符串值</param>
        /// <returns>转义后的值</returns>
        private static string sqlquote(string strValue)
        {
            // Doubling every single quote keeps a value inside one '...' literal when it is
            // concatenated into SQL text, for example O'Neil becomes O''Neil. Null passes through
            // unchanged, and concatenating null in C# adds nothing, so a null value ends up as ''.
            return strValue == null ? null : strValue.Replace("'", "''");
        }

        #region 绑定   

        /// <summary>
        /// 显示总记录数
        /// </summary>
        /// <returns>记录数</returns>
        public transitinfo selectconn()
        {
            // Replaces the shared trinfo with the object rowscount returns, so later methods that
            // only set fields on trinfo write into that returned object.
            trinfo= publicclassDAO.rowscount("ls_staff");
            return trinfo;
        }

        /// <summary>
        /// 判断部门下是否有员工，员工将无法删除
        /// </summary>
        /// <param name="strStaffKey">关键字</param>
        /// <param name="strDepartment">部门</param>
        /// <returns>记录数</returns>
        public transitinfo selectconn_department(string strStaffKey, string strDepartment)
        {
            // Counts staff in one department whose 证件号 or 登录名 equals the keyword, or whose 姓名
            // contains it. rowscount is not reset here, so after a failure it keeps whatever an
            // earlier call left in it; check nException before reading it.
            trinfo.nException = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                // With an empty keyword, '%'+@strStaffKey+'%' becomes '%%', which matches every
                // non-null 姓名, so "" counts almost the whole department.
                objSqlCommand.CommandText = "select count(*) from ls_staff where (([证件号]=@strStaffKey) OR ([登录名]=@strStaffKey) OR ([姓名] LIKE '%'+@strStaffKey+'%')) AND  [部门]=@strDepartment ";
                // Null arguments are sent as empty strings, so each parameter always carries a
                // value.
                objSqlCommand.Parameters.AddWithValue("@strStaffKey", strStaffKey ?? "");
                objSqlCommand.Parameters.AddWithValue("@strDepartment", strDepartment ?? "");
                objSqlCommand.CommandType = CommandType.Text;
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    // ExecuteScalar returns the single COUNT(*) value, which Convert.ToInt32 turns
                    // into the int stored in rowscount.
                    trinfo.rowscount = Convert.ToInt32(objSqlCommand.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    // The catch returns inside the using block, so the connection is still
                    // disposed when a failure is reported.
                    exlog.insexception("ls_staffDAO.cs selectconn_department", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 判断是否已存在有该帐户信息
        /// </summary>
        /// <param name="strLoginId">登录ID</param>
        /// <param name="strLoginName">登录名</param>
        /// <param name="strCardid">卡号</param>
        /// <returns>记录数</returns>
        public transitinfo selectconn(string strLoginId, string strLoginName, string strCardid)
        {
            // Duplicate check before creating an account. It counts rows where the candidate 证件号
            // matches an existing 证件号 or 登录名, and, when they are given, rows whose 证件号 or 登录名
            // equals the candidate 登录名 or whose 卡号 equals the candidate 卡号. A count of 0 means
            // nothing collides.
            trinfo.nException = -1; 
            trinfo.rowscount = 0;
            string strLoginName_conn = "";
            // An empty 登录名 or 卡号 leaves its OR clause out, so other accounts that also have an
            // empty 登录名 or 卡号 are not counted as conflicts. For example ("A1","","") tests only
            // whether "A1" appears as 证件号 or 登录名.
            if (strLoginName != "")
            {
                strLoginName_conn = "OR [证件号]=@strLoginName OR [登录名]=@strLoginName ";
            }
            string strCardid_conn = "";
            if (strCardid != "")
            {
                strCardid_conn = "OR [卡号]=@strCardid ";
            }
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                // Each optional clause starts with OR and joins the same WHERE, so one match on
                // any branch is enough. All three parameters are added even when a clause was left
                // out; a parameter the SQL does not mention is simply unused.
                objSqlCommand.CommandText = "select count(*) from ls_staff where [证件号]=@loginid OR [登录名]=@loginid " + strLoginName_conn + " " + strCardid_conn;
                objSqlCommand.Parameters.AddWithValue("@loginid", strLoginId);
                objSqlCommand.Parameters.AddWithValue("@strLoginName", strLoginName);
                objSqlCommand.Parameters.AddWithValue("@strCardid", strCardid);
                objSqlCommand.CommandType = CommandType.Text;
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    // rowscount was set to 0 above, so a failure reports nException 1 with
                    // rowscount 0 rather than a stale count.
                    trinfo.rowscount = Convert.ToInt32(objSqlCommand.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs selectconn", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 判断是否已存在有该帐户信息
        /// </summary>
        /// <param name="nid">帐户ID</param>
        /// <param name="strLoginId">登录ID</param>
        /// <param name="strLoginName">登录名</param>
        /// <param name="strCardid">卡号</param>
        /// <returns>记录数</returns>
        public transitinfo selectconn(int nid, string strLoginId, string strLoginName, string strCardid)
        {
            // Same check for editing an existing row: id<>@nid leaves out the row being edited, so
            // an account that keeps its own 证件号, 登录名 or 卡号 is not counted against itself.
            trinfo.nException = -1; 
            trinfo.rowscount = 0;
            string strLoginName_conn = "";
            if (strLoginName != "")
            {
                strLoginName_conn = "OR [证件号]=@strLoginName OR [登录名]=@strLoginName ";
            }
            string strCardid_conn = "";
            if (strCardid != "")
            {
                strCardid_conn = "OR [卡号]=@strCardid ";
            }
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                // The parentheses make id<>@nid apply to every OR branch; without them AND would
                // bind only to the first comparison, and the row's own 登录名 or 卡号 would count as a
                // conflict.
                objSqlCommand.CommandText = "select count(*) from ls_staff where id<>@nid AND ([证件号]=@loginid OR [登录名]=@loginid "+strLoginName_conn+" "+strCardid_conn+")";
                objSqlCommand.Parameters.AddWithValue("@nid", nid);
                objSqlCommand.Parameters.AddWithValue("@loginid", strLoginId);
                objSqlCommand.Parameters.AddWithValue("@strLoginName", strLoginName);
                objSqlCommand.Parameters.AddWithValue("@strCardid", strCardid);
                objSqlCommand.CommandType = CommandType.Text;
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    // A result above 0 means another row already uses one of the values.
                    trinfo.rowscount = Convert.ToInt32(objSqlCommand.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs selectconn", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        

        /// <summary>
        /// 增加账户信息
        /// </summary>
        /// <param name="ds">数据集</param>
        /// <returns>数据集，记录</returns>
        public datasetinfo insstaff(DataSet ds)
        {
            // Bulk import of the table named "all". Each row either updates the existing account
            // with the same 证件号 or is inserted as a new one, and rows that cannot be inserted are
            // collected and handed back. dsrowscount stays -1 unless the loop finishes.
            dsinfo.nException = -1;
            dsinfo.dsrowscount = -1;
            string strLoginName = "";
            string strCardid = "";
            // Defaults used when a column is missing or its cell is empty. Status, lock and login
            // choice are reset at the top of every row, so one row's values do not carry into the
            // next.
            string strPost = "员工";
            string strTel = "";
            string strEmail = "";
            string strZhuangtai = "正常";
            string strLock = "未锁";
            string strLoginSelect = "全部允许";
            // The EncryDatasting key is fetched once and reused for every row of the import.
            byte[] insertkey = configstringDAO.Decryppassting();
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            { 
                StringBuilder strconn=new StringBuilder();
                // Clone copies only the schema of "all", so every rejected row can be imported
                // here with its original values.
                DataTable dtNoconn = ds.Tables["all"].Clone();
                for (int k = 0; k < ds.Tables["all"].Rows.Count; k++)
                {
                        strZhuangtai = "正常";
                        strLock = "未锁";
                        strLoginSelect = "全部允许";
                        // Looks up the id of an existing row with this 证件号, giving 0 when there is
                        // none. A lookup failure ends the whole import with nException 1. Rows
                        // already written stay written, and ds is left as it was.
                        trinfo=selectconn_strloginid(ds.Tables["all"].Rows[k]["证件号"].ToString());
                        if (trinfo.nException > 0)
                        {
                            dsinfo.nException = 1;
                            return dsinfo;
                        }

                        // nid is the matching row's id, or 0 for a new account.
                        int nid = trinfo.rowscount;

                        // Existing account: builds a SET list from whichever columns the input
                        // table has, then updates that id through editstaff_Column.
                        if (nid > 0)
                        {
                            // Empties the builder left over from the previous row.
                            strconn.Remove(0, strconn.Length);
                            // Each piece opens a quoted value, and the next piece closes it with
                            // "',". For example, a table with only 证件号 and 姓名 yields
                            // [证件号]='A1',[姓名]='Li' once the final quote is added. Every cell goes
                            // through sqlquote because this text is spliced into the SQL rather
                            // than sent as parameters.
                            strconn.Append("[证件号]='" + sqlquote(ds.Tables["all"].Rows[k]["证件号"].ToString()));
                            if (ds.Tables["all"].Columns.Contains("登录名"))
                            {
                                    strconn.Append("',[登录名]='" + sqlquote(ds.Tables["all"].Rows[k]["登录名"].ToString()));
                            }
                            if (ds.Tables["all"].Columns.Contains("密码"))
                            {
                                    // 密码 is written exactly as it appears in the input cell.
                                    strconn.Append("',[密码]='" + sqlquote(ds.Tables["all"].Rows[k]["密码"].ToString()));                                
                            }
                            if (ds.Tables["all"].Columns.Contains("卡号"))
                            {
                                    strconn.Append("',[卡号]='" + sqlquote(ds.Tables["all"].Rows[k]["卡号"].ToString()));
                            }
                            if (ds.Tables["all"].Columns.Contains("姓名"))
                            {
                                    strconn.Append("',[姓名]='" + sqlquote(ds.Tables["all"].Rows[k]["姓名"].ToString()));
                            }
                            if (ds.Tables["all"].Columns.Contains("部门"))
                            {
                                    strconn.Append("',[部门]='" + sqlquote(ds.Tables["all"].Rows[k]["部门"].ToString()));
                            }
                            if (ds.Tables["all"].Columns.Contains("岗位"))
                            {
                                if (ds.Tables["all"].Rows[k]["岗位"].ToString() != "")
                                {
                                    // 岗位 is stored as EncryDatasting of the post text plus the
                                    // last two characters of 证件号; for 证件号 "A1234" and post P, the
                                    // plaintext is P34. 证件号 must therefore have at least two
                                    // characters.
                                    strconn.Append("',[岗位]='" + sqlquote(configstringDAO.EncryDatasting(ds.Tables["all"].Rows[k]["岗位"].ToString() + ds.Tables["all"].Rows[k]["证件号"].ToString().Substring(ds.Tables["all"].Rows[k]["证件号"].ToString().Length - 2, 2), insertkey)));
                                }
                                else
                                {
                                    // An empty 岗位 cell falls back to "员工" with the same
                                    // two-character suffix.
                                    strconn.Append("',[岗位]='" + sqlquote(configstringDAO.EncryDatasting("员工" + ds.Tables["all"].Rows[k]["证件号"].ToString().Substring(ds.Tables["all"].Rows[k]["证件号"].ToString().Length - 2, 2), insertkey)));
                                }
                            }
                            if (ds.Tables["all"].Columns.Contains("电话"))
                            {
                                    strconn.Append("',[电话]='" + sqlquote(ds.Tables["all"].Rows[k]["电话"].ToString()));
                            }
                            if (ds.Tables["all"].Columns.Contains("邮箱"))
                            {
                                    strconn.Append("',[邮箱]='" + sqlquote(ds.Tables["all"].Rows[k]["邮箱"].ToString()));
                            }
                            if (ds.Tables["all"].Columns.Contains("帐号状态"))
                            {
                                if (ds.Tables["all"].Rows[k]["帐号状态"].ToString() != "")
                                {
                                    strconn.Append("',[帐号状态]='" + sqlquote(ds.Tables["all"].Rows[k]["帐号状态"].ToString()));
                                }
                                else
                                {
                                    // An empty status cell falls back to the default. These
                                    // constants contain no quotes, so they are appended without
                                    // sqlquote; the lock and login-choice branches below do the
                                    // same.
                                    strconn.Append("',[帐号状态]='" + strZhuangtai);
                                }
                            }

                            if (ds.Tables["all"].Columns.Contains("账号锁定"))
                            {
                                if (ds.Tables["all"].Rows[k]["账号锁定"].ToString() != "")
                                {
                                    strconn.Append("',[账号锁定]='" + sqlquote(ds.Tables["all"].Rows[k]["账号锁定"].ToString()));                                    
                                }
                                else
                                {
                                    strconn.Append("',[账号锁定]='" + strLock);
                                }
                            }
                            if (ds.Tables["all"].Columns.Contains("登录选择"))
                            {
                                if (ds.Tables["all"].Rows[k]["登录选择"].ToString() != "")
                                {
                                    strconn.Append("',[登录选择]='" + sqlquote(ds.Tables["all"].Rows[k]["登录选择"].ToString()));                                    
                                }
                                else
                                {
                                    strconn.Append("',[登录选择]='" + strLoginSelect);
                                }
                            }
                            // Closes the literal of the last value appended.
                            strconn.Append("'");
                            // Only a failure is checked here; the row is counted as accepted even
                            // if the update changed no row.
                            trinfo = editstaff_Column(nid, strconn.ToString());
                            if (trinfo.nException > 0)
                            {
                                dsinfo.nException = 1;
                                return dsinfo;
                            }
                        }
                        else
                        {
                            // New account: 登录名 and 卡号 are read only when their columns exist.
                            // Otherwise they stay empty, and selectconn leaves out their conflict
                            // clauses.
                            if (ds.Tables["all"].Columns.Contains("登录名"))
                            {
                                    strLoginName = ds.Tables["all"].Rows[k]["登录名"].ToString();
                            }
                            if (ds.Tables["all"].Columns.Contains("卡号"))
                            {
                                    strCardid = ds.Tables["all"].Rows[k]["卡号"].ToString();
                            }
                            // Any existing row that shares the 证件号, 登录名 or 卡号 sends this row to
                            // the rejected table instead of inserting it.
                            trinfo = selectconn(ds.Tables["all"].Rows[k]["证件号"].ToString(), strLoginName, strCardid);
                            if (trinfo.nException > 0)
                            {
                                dsinfo.nException = 1;
                                return dsinfo;
                            }
                            if (trinfo.rowscount == 0)
                            {
                                strconn.Remove(0, strconn.Length);
                                // A new row can be inserted only if the input has 密码, 姓名 and 部门
                                // columns; without all three, every new row is rejected.
                                if (ds.Tables["all"].Columns.Contains("密码") && ds.Tables["all"].Columns.Contains("姓名") && ds.Tables["all"].Columns.Contains("部门"))
                                {
                                    // Same 岗位 encoding as in the update branch, using "员工" when
                                    // the column is missing or the cell is empty.
                                    if (ds.Tables["all"].Columns.Contains("岗位"))
                                    {
                                        if (ds.Tables["all"].Rows[k]["岗位"].ToString() != "")
                                        {
                                            strPost = configstringDAO.EncryDatasting(ds.Tables["all"].Rows[k]["岗位"].ToString() + ds.Tables["all"].Rows[k]["证件号"].ToString().Substring(ds.Tables["all"].Rows[k]["证件号"].ToString().Length - 2, 2), insertkey);
                                        }
                                        else
                                        {
                                            strPost = configstringDAO.EncryDatasting("员工" + ds.Tables["all"].Rows[k]["证件号"].ToString().Substring(ds.Tables["all"].Rows[k]["证件号"].ToString().Length - 2, 2), insertkey);
                                        }
                                    }
                                    else
                                    {
                                        strPost = configstringDAO.EncryDatasting("员工" + ds.Tables["all"].Rows[k]["证件号"].ToString().Substring(ds.Tables["all"].Rows[k]["证件号"].ToString().Length - 2, 2), insertkey);
                                    }

                                    // 电话 and 邮箱 are overwritten on every row whenever their
                                    // columns exist, so nothing from a previous row remains.
                                    if (ds.Tables["all"].Columns.Contains("电话"))
                                    {
                                        strTel = ds.Tables["all"].Rows[k]["电话"].ToString();
                                    }
                                    if (ds.Tables["all"].Columns.Contains("邮箱"))
                                    {
                                        strEmail = ds.Tables["all"].Rows[k]["邮箱"].ToString();
                                    }
                                    if (ds.Tables["all"].Columns.Contains("帐号状态"))
                                    {
                                        if (ds.Tables["all"].Rows[k]["帐号状态"].ToString() != "")
                                        {
                                            strZhuangtai = ds.Tables["all"].Rows[k]["帐号状态"].ToString();
                                        }
                                    }

                                    if (ds.Tables["all"].Columns.Contains("账号锁定"))
                                    {
                                        if (ds.Tables["all"].Rows[k]["账号锁定"].ToString() != "")
                                        {
                                            strLock = ds.Tables["all"].Rows[k]["账号锁定"].ToString();
                                        }
                                    }
                                    if (ds.Tables["all"].Columns.Contains("登录选择"))
                                    {
                                        if (ds.Tables["all"].Rows[k]["登录选择"].ToString() != "")
                                        {
                                            strLoginSelect = ds.Tables["all"].Rows[k]["登录选择"].ToString();
                                        }
                                    }

                                    // Positional insert: the twelve parameters and the trailing ''
                                    // must line up, in table order, with the ls_staff columns that
                                    // follow its identity id.
                                    SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                                    objSqlCommand.CommandText = "insert into ls_staff  values(@strLoginId,@strLoginName,@strPassword,@strCardid,@strName,@strDepartments,@strPost,@strTel,@strEmail,@strStatus,@strLock,@strLoginSelect,'')";
                                    objSqlCommand.Parameters.AddWithValue("@strLoginId", ds.Tables["all"].Rows[k]["证件号"].ToString());
                                    objSqlCommand.Parameters.AddWithValue("@strLoginName", strLoginName);
                                    objSqlCommand.Parameters.AddWithValue("@strPassword", ds.Tables["all"].Rows[k]["密码"].ToString());
                                    objSqlCommand.Parameters.AddWithValue("@strCardid", strCardid);
                                    objSqlCommand.Parameters.AddWithValue("@strName", ds.Tables["all"].Rows[k]["姓名"].ToString());
                                    objSqlCommand.Parameters.AddWithValue("@strDepartments", ds.Tables["all"].Rows[k]["部门"].ToString());
                                    objSqlCommand.Parameters.AddWithValue("@strPost", strPost);
                                    objSqlCommand.Parameters.AddWithValue("@strTel", strTel);
                                    objSqlCommand.Parameters.AddWithValue("@strEmail", strEmail);
                                    objSqlCommand.Parameters.AddWithValue("@strStatus", strZhuangtai);
                                    objSqlCommand.Parameters.AddWithValue("@strLock", strLock);
                                    objSqlCommand.Parameters.AddWithValue("@strLoginSelect", strLoginSelect);
                                    try
                                    {
                                        if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                                        {
                                            // The connection is opened here and closed after each
                                            // insert, then reopened by this check for the next
                                            // inserted row.
                                            objSqlConnection.Open();
                                        }
                                        objSqlCommand.ExecuteNonQuery();
                                        objSqlConnection.Close();
                                    }
                                    catch (Exception ex)
                                    {
                                        exlog.insexception("ls_staffDAO.cs insstaff", ex.Message);
                                        // An insert error is logged and the row is rejected, and
                                        // the loop carries on with the next row rather than
                                        // aborting.
                                        dtNoconn.ImportRow(ds.Tables["all"].Rows[k]);
                                    }
                                }
                                else
                                {
                                    // Rows lacking the required columns are rejected without
                                    // touching the database.
                                    dtNoconn.ImportRow(ds.Tables["all"].Rows[k]);
                                }
                            }
                            else
                            {
                                // The row collided with an existing 证件号, 登录名 or 卡号.
                                dtNoconn.ImportRow(ds.Tables["all"].Rows[k]);
                            }
                        }
                }
                // Accepted rows are the input rows minus the rejected rows, counting updates and
                // inserts alike; for example, 10 input rows with 3 rejected give 7.
                dsinfo.dsrowscount = ds.Tables["all"].Rows.Count - dtNoconn.Rows.Count;
                dtNoconn.TableName = "all";
                // The caller's DataSet is emptied and refilled with only the rejected rows, still
                // under the name "all", so the same object can be shown or submitted again.
                ds.Tables.Clear();
                ds.Tables.Add(dtNoconn);
                
            }
            dsinfo.ds = ds;
            return dsinfo;
        }

        /// <summary>
        /// 修改个别字段
        /// </summary>
        /// <param name="nId">编号</param>
        /// <param name="strColumn">修改字段内容</param>
        /// <returns>修改记录</returns>
        public transitinfo editstaff_Column(int nId, string strColumn)
        {
            // Runs UPDATE ls_staff SET <strColumn> WHERE id=@nId, with rowsnum set to the number
            // of rows changed: 1 for a known id, 0 when no row has it.
            trinfo.nException = -1; 
            trinfo.rowsnum = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandType = CommandType.Text;
                // strColumn is inserted into the SQL text unchanged, so the caller must pass a
                // complete assignment list with values already quoted, as insstaff builds it.
                objSqlCommand.CommandText = "UPDATE ls_staff SET " + strColumn + " WHERE id=@nId";
                objSqlCommand.Parameters.AddWithValue("@nId", nId);
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    trinfo.rowsnum = objSqlCommand.ExecuteNonQuery();
                    objSqlConnection.Close();
                }
                catch (Exception myerr)
                {
                    exlog.insexception("ls_staffDAO.cs editstaff_Column", myerr.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        
        /// <summary>
        /// 增加账户统计选用
        /// </summary>
        /// <param name="strLoginId">帐号</param>
        /// <returns>记录数</returns>
        public transitinfo selectconn_strloginid(string strLoginId)
        {
            // Despite the field name, this stores an id, not a count. ExecuteScalar returns the
            // first column of the first row, or null when nothing matches, and
            // Convert.ToInt32(null) gives 0. With several rows sharing the 证件号, the id comes from
            // whichever row the server returns first.
            trinfo.nException = -1; 
            trinfo.rowscount = 0;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandText = "select id from ls_staff where [证件号]=@loginid";
                objSqlCommand.Parameters.AddWithValue("@loginid", strLoginId);
                objSqlCommand.CommandType = CommandType.Text;
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    // The explicit Close is followed by the using block's dispose; both end the
                    // same connection.
                    trinfo.rowscount = Convert.ToInt32(objSqlCommand.ExecuteScalar());
                    objSqlConnection.Close();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs selectconn_strloginid", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }                
            }
                        
            return trinfo;
        }
        #endregion

        #region CRUD

        /// <summary>
        /// 显示某一账户信息
        /// </summary>
        /// <param name="nid">编号</param>
        /// <returns>数据集</returns>
        public datasetinfo selectstaff(int nid)
        {
            // Fills ds with the full row whose id equals nid; an unknown id gives an empty table,
            // not an error.
            dsinfo.nException = -1;
            SqlDataAdapter  objSqlDataAdapter= new SqlDataAdapter();
            DataSet ds = new DataSet();
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandText = "select * from ls_staff where id =@id";
                objSqlCommand.Parameters.AddWithValue("@id", nid);
                // Fill opens and closes the connection itself, which is why no Open call appears
                // in these query methods.
                objSqlDataAdapter.SelectCommand = objSqlCommand;
                try
                {
                objSqlDataAdapter.Fill(ds);
                dsinfo.ds = ds;
                }
                catch(Exception ex)
            {
                exlog.insexception("ls_staffDAO.cs selectstaff", ex.Message);
                dsinfo.nException = 1;
                return dsinfo;
            }    
            }
            return dsinfo;
        }

        /// <summary>
        /// 显示身份证号为某一数值的员工信息
        /// </summary>
        /// <param name="strZhengjian">证件号</param>
        /// <returns>数据集</returns>
        public datasetinfo selectstaff_zhengjian(string strZhengjian)
        {
            // Full rows whose 证件号 equals the argument; the table can hold more than one row if 证件号
            // is repeated.
            dsinfo.nException = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter();
                 DataSet ds = new DataSet();
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandText = "select * from ls_staff where [证件号] =@strZhengjian";
                objSqlCommand.Parameters.AddWithValue("@strZhengjian", strZhengjian);
                objSqlDataAdapter.SelectCommand = objSqlCommand;
                try
                {
                    objSqlDataAdapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff_zhengjian", ex.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }    
            }
            return dsinfo;
        }

        /// <summary>
        /// 显示关键字为某一数值（证件号或登录名或姓名）的员工信息 
        /// </summary>
        /// <param name="strStaff">关键字</param>
        /// <returns>数据集</returns>
        public datasetinfo selectstaff(string strStaff)
        {
            // Keyword search with exact matches on 证件号 and 登录名 and a substring match on 姓名, newest
            // id first. The column list leaves out 密码 and 卡号.
            dsinfo.nException = -1;
            string strfind = "(([证件号]=@strStaff) OR ([登录名]=@strStaff) OR ([姓名] LIKE '%'+@strStaff+'%') )";
            string strsql = "select [id],[证件号],[登录名],[姓名],[部门],[岗位],[电话],[邮箱],[帐号状态],[账号锁定],[登录选择] from [ls_staff] where " + strfind + " order by id desc";
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // This constructor builds the SelectCommand from the SQL and connection, so
                // parameters are added through SelectCommand.
                SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter(strsql, objSqlConnection);
                objSqlDataAdapter.SelectCommand.Parameters.AddWithValue("@strStaff", strStaff ?? "");
                DataSet ds = new DataSet();
                try
                {
                    objSqlDataAdapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff", ex.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 以登录名为条件，显示某一帐户的证件号
        /// </summary>
        /// <param name="strStaff">登录名</param>
        /// <returns>数据集</returns>
        public datasetinfo selectstaff_login(string strStaff)
        {
            // Returns only 证件号 for the rows matched by 证件号 or 登录名, letting a caller turn either
            // login form into the 证件号.
            dsinfo.nException = -1;
            string strfind = "([证件号]=@strStaff) OR ([登录名]=@strStaff) ";
            string strsql = "select [证件号] from [ls_staff] where " + strfind + " order by id desc";
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter(strsql, objSqlConnection);
                objSqlDataAdapter.SelectCommand.Parameters.AddWithValue("@strStaff", strStaff ?? "");
                DataSet ds = new DataSet();
                try
                {
                    objSqlDataAdapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff_login", ex.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 显示部门为某一数值的所有员工信息
        /// </summary>
        /// <param name="strDepartment">部门</param>
        /// <returns>数据集</returns>
        public datasetinfo selectstaff_Department(string strDepartment)
        {
            dsinfo.nException = -1;
            string strsql = "select * from [ls_staff] where [部门]=@strDepartment order by id";
            // "所有" switches to the unfiltered query; the @strDepartment parameter is still added,
            // but the SQL no longer refers to it.
            if (strDepartment == "所有")
            {
                strsql = "select * from [ls_staff] order by id";
            }
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter(strsql, objSqlConnection);
                objSqlDataAdapter.SelectCommand.Parameters.AddWithValue("@strDepartment", strDepartment ?? "");
                DataSet ds = new DataSet();
                try
                {
                    objSqlDataAdapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff_Department", ex.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 显示关键字为某一数值（证件号或登录名或姓名）且部门为某一数值的员工信息
        /// </summary>
        /// <param name="strStaff">关键字</param>
        /// <param name="strDepartment">部门</param>
        /// <returns>数据集</returns>
        public datasetinfo selectstaff_Department(string strStaff, string strDepartment)
        {
            dsinfo.nException = -1;
            string strfind = "(([证件号]=@strStaff) OR ([登录名]=@strStaff) OR ([姓名] LIKE '%'+@strStaff+'%') ) AND [部门]=@strDepartment ";
            string strsql = "select * from [ls_staff] where " + strfind + " order by id desc";
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter(strsql, objSqlConnection);
                objSqlDataAdapter.SelectCommand.Parameters.AddWithValue("@strStaff", strStaff ?? "");
                objSqlDataAdapter.SelectCommand.Parameters.AddWithValue("@strDepartment", strDepartment ?? "");
                DataSet ds = new DataSet();
                try
                {
                    objSqlDataAdapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff_Department", ex.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 得到有限数据（分情况）
        /// </summary>
        /// <param name="nStar">起始位置</param>
        /// <param name="Record_Per_Page">末尾位置</param>
        /// <param name="strStaff">关键词</param>
        /// <param name="strDepartment">部门</param>
        /// <returns>数据集</returns>
        public datasetinfo selectstaff_Department(int nStar, int Record_Per_Page, string strStaff, string strDepartment)
        {
            // Returns one page of the keyword-and-department search in descending id order. The
            // subquery takes the first nStar ids of the same filtered, identically ordered list,
            // and TOP Record_Per_Page returns the rows after them. For example, nStar 20 with
            // Record_Per_Page 10 returns the 21st to 30th matches, and nStar 0 returns the first
            // page.
            dsinfo.nException = -1; 
            string strfind;
            string strsql;
            strfind = "([证件号]=@strStaff OR [登录名]=@strStaff OR [姓名] LIKE '%'+@strStaff+'%') AND [部门]=@strDepartment";
            // The filter appears twice, but both copies use the same @strStaff and @strDepartment
            // parameters, so one pair of values serves both. nStar and Record_Per_Page are ints,
            // so concatenating them yields plain numbers in the TOP clauses.
            strsql = "select TOP " + Record_Per_Page + "  * from [ls_staff] where "+strfind+" AND ( id not in (select TOP " + nStar + " id from ls_staff where " + strfind + " Order by id desc)) order by id desc";
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {   
                SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter(strsql,objSqlConnection);   
                objSqlDataAdapter.SelectCommand.Parameters.AddWithValue("@strStaff", strStaff ?? "");
                objSqlDataAdapter.SelectCommand.Parameters.AddWithValue("@strDepartment", strDepartment ?? "");
                DataSet ds = new DataSet();
                try
                {
                    objSqlDataAdapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff_Department", ex.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 修改密码信息
        /// </summary>
        /// <param name="nid">编号</param>
        /// <param name="strPassword">密码</param>
        /// <returns>修改记录</returns>
        public transitinfo updatestaff(int nid, string strPassword)
        {
            // Sets 密码 for one id to the given text unchanged; no other column is touched.
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandType = CommandType.Text;
                objSqlCommand.CommandText = "UPDATE ls_staff SET [密码]=@strPassword WHERE id=@nid";
                objSqlCommand.Parameters.AddWithValue("@nid", nid);
                objSqlCommand.Parameters.AddWithValue("@strPassword", strPassword);
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    // rowsnum is 1 when the id exists and 0 when it does not.
                    trinfo.rowsnum = objSqlCommand.ExecuteNonQuery();
                }
                catch (Exception myerr)
                {
                    exlog.insexception("ls_staffDAO.cs updatestaff", myerr.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }


        /// <summary>
        /// 修改自助修改信息
        /// </summary>
        /// <param name="nid">编号</param>
        /// <param name="strLoginName">登录名</param>
        /// <param name="strTel">电话</param>
        /// <param name="strEmail">邮箱</param>
        /// <returns>修改记录</returns>
        public transitinfo updatestaff(int nid, string strLoginName, string strTel, string strEmail)
        {
            // Self-service edit of 登录名, 电话 and 邮箱 only; none of the other columns change.
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandType = CommandType.Text;
                objSqlCommand.CommandText = "UPDATE ls_staff SET [登录名]=@strLoginName,[电话]=@strTel,[邮箱]=@strEmail WHERE id=@nid";
                objSqlCommand.Parameters.AddWithValue("@nid", nid);
                objSqlCommand.Parameters.AddWithValue("@strLoginName", strLoginName);
                objSqlCommand.Parameters.AddWithValue("@strTel", strTel);
                objSqlCommand.Parameters.AddWithValue("@strEmail", strEmail);
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    trinfo.rowsnum = objSqlCommand.ExecuteNonQuery();
                }
                catch (Exception myerr)
                {
                    exlog.insexception("ls_staffDAO.cs updatestaff", myerr.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 修改信息表
        /// </summary>
        /// <param name="nid">编号</param>
        /// <param name="strStaffId">员工ID</param>
        /// <param name="strLoginName">登录名</param>
        /// <param name="strCardid">卡号</param>
        /// <param name="strStaffName">姓名</param>
        /// <param name="strDepartment">部门</param>
        /// <param name="strPost">岗位</param>
        /// <param name="strTel">电话</param>
        /// <param name="strEmail">邮箱</param>
        /// <param name="strZhuangtai">账号状态</param>
        /// <param name="strLock">账号锁</param>
        /// <param name="strLoginSelect">登录选择</param>
        /// <returns>修改记录</returns>
        public transitinfo updatestaff(int nid, string strStaffId, string strLoginName, string strCardid, string strStaffName, string strDepartment, string strPost, string strTel, string strEmail, string strZhuangtai, string strLock, string strLoginSelect)
        {
            // Full edit of one row by id that leaves 密码 and 重设密码 as they are.
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            byte[] insertkey = configstringDAO.Decryppassting();
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandType = CommandType.Text;
                objSqlCommand.CommandText = "UPDATE ls_staff SET [证件号]=@strStaffId,[登录名]=@strLoginName,[卡号]=@strCardid,[姓名]=@strStaffName,[部门]=@strDepartment,[岗位]=@strPost,[电话]=@strTel,[邮箱]=@strEmail,[帐号状态]=@strZhuangtai,[账号锁定]=@strLock,[登录选择]=@strLoginSelect WHERE id=@nid";
                objSqlCommand.Parameters.AddWithValue("@nid", nid);
                objSqlCommand.Parameters.AddWithValue("@strStaffId", strStaffId);
                objSqlCommand.Parameters.AddWithValue("@strLoginName", strLoginName);
                objSqlCommand.Parameters.AddWithValue("@strCardid", strCardid);
                objSqlCommand.Parameters.AddWithValue("@strStaffName", strStaffName);
                objSqlCommand.Parameters.AddWithValue("@strDepartment", strDepartment);
                // 岗位 is re-encoded from strPost plus the last two characters of strStaffId, so the
                // suffix follows the new 证件号; strStaffId needs at least two characters, or
                // Substring throws before any query runs.
                objSqlCommand.Parameters.AddWithValue("@strPost", configstringDAO.EncryDatasting(strPost + strStaffId.Substring(strStaffId.Length - 2, 2), insertkey));
                objSqlCommand.Parameters.AddWithValue("@strTel", strTel);
                objSqlCommand.Parameters.AddWithValue("@strEmail", strEmail);
                objSqlCommand.Parameters.AddWithValue("@strZhuangtai", strZhuangtai);
                objSqlCommand.Parameters.AddWithValue("@strLock", strLock);
                objSqlCommand.Parameters.AddWithValue("@strLoginSelect", strLoginSelect);
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    trinfo.rowsnum = objSqlCommand.ExecuteNonQuery();
                }
                catch (Exception myerr)
                {
                    exlog.insexception("ls_staffDAO.cs updatestaff", myerr.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 删除信息
        /// </summary>
        /// <param name="nid">编号</param>
        /// <returns>删除记录</returns>
        public transitinfo delstaff(int nid)
        {
            // Deletes by id; rowsnum 0 means no row had that id.
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandType = CommandType.Text;
                objSqlCommand.CommandText = "DELETE ls_staff WHERE id=@nid";
                objSqlCommand.Parameters.AddWithValue("@nid", nid);
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    // A delete the database refuses (for example through a constraint) lands in
                    // the catch and is reported as nException 1.
                    trinfo.rowsnum = objSqlCommand.ExecuteNonQuery();
                }
                catch (Exception myerr)
                {
                    exlog.insexception("ls_staffDAO.cs delstaff", myerr.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 增加账户信息
        /// </summary>
        /// <param name="strStaffId">员工ID</param>
        /// <param name="strLoginName">登录名</param>
        /// <param name="strPassword">密码</param>
        /// <param name="strCardid">卡号</param>
        /// <param name="strStaffName">姓名</param>
        /// <param name="strDepartment">部门</param>
        /// <param name="strPost">岗位</param>
        /// <param name="strTel">电话</param>
        /// <param name="strEmail">邮箱</param>
        /// <returns>修改记录</returns>
        public transitinfo insstaff(string strStaffId, string strLoginName, string strPassword, string strCardid, string strStaffName, string strDepartment,string strPost, string strTel, string strEmail)
        {
            // Inserts one account with status '正常', lock '未锁', login choice '全部允许' and '' for the
            // last column. Unlike the bulk import it makes no duplicate check itself; selectconn
            // provides that check.
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            byte[] insertkey = configstringDAO.Decryppassting();
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandType = CommandType.Text;
                objSqlCommand.CommandText = "INSERT INTO  ls_staff VALUES(@strStaffId,@strLoginName,@strPassword,@strCardid,@strStaffName,@strDepartment,@strPost,@strTel,@strEmail,'正常','未锁','全部允许','')";
                objSqlCommand.Parameters.AddWithValue("@strStaffId", strStaffId);
                objSqlCommand.Parameters.AddWithValue("@strLoginName", strLoginName);
                objSqlCommand.Parameters.AddWithValue("@strPassword", strPassword);
                objSqlCommand.Parameters.AddWithValue("@strCardid", strCardid);
                objSqlCommand.Parameters.AddWithValue("@strStaffName", strStaffName);
                objSqlCommand.Parameters.AddWithValue("@strDepartment", strDepartment);
                // Same 岗位 encoding as the other writers; strStaffId needs at least two characters.
                objSqlCommand.Parameters.AddWithValue("@strPost", configstringDAO.EncryDatasting(strPost + strStaffId.Substring(strStaffId.Length - 2, 2),insertkey));
                objSqlCommand.Parameters.AddWithValue("@strTel", strTel);
                objSqlCommand.Parameters.AddWithValue("@strEmail", strEmail);
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    trinfo.rowsnum = objSqlCommand.ExecuteNonQuery();
                }
                catch (Exception myerr)
                {
                    exlog.insexception("ls_staffDAO.cs insstaff", myerr.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        #endregion

        #region 登录

        /// <summary>
        /// 登录验证
        /// </summary>
        /// <param name="UserName">登录名</param>
        /// <param name="Password">密码</param>
        /// <returns>登录信息</returns>
        public logininfo select_staff(string UserName, string Password)
        {
            // Login check. errormessage values set below: 0 accepted; 1 for no single unlocked
            // account or the wrong login form; 2 for a wrong password; 3 when status is not '正常';
            // 4 when the password is right but selectstafflog_Login(...,"正确") returns no rows. It
            // stays -1 only when nException is 1.
            logininfo objlogininfo = new logininfo();
            objlogininfo.nException = -1; 
            objlogininfo.errormessage = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                // A name can match one account's 证件号 and another account's 登录名; both rows come
                // back, and the login is then refused with code 1.
                objSqlCommand.CommandText = "select * from ls_staff where [证件号]=@managersloginname OR [登录名]=@managersloginname";
                objSqlCommand.CommandType = CommandType.Text;
                objSqlCommand.Parameters.AddWithValue("@managersloginname", UserName);
                SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter();
                objSqlDataAdapter.SelectCommand = objSqlCommand;
                DataSet ds = new DataSet();
                try
                {
                    // A query failure returns at once with nException 1, before any checks run.
                    objSqlDataAdapter.Fill(ds);
                }
                catch (Exception ex)
                {
                    objlogininfo.nException = 1;
                    exlog.insexception("ls_staffDAO.cs select_staff", ex.Message);
                    return objlogininfo;
                }
                // Requires exactly one row whose 账号锁定 is not "锁定"; any other lock text, such as
                // '未锁', lets the login continue.
                if (ds.Tables[0].Rows.Count == 1 && ds.Tables[0].Rows[0]["账号锁定"].ToString() != "锁定")
                {
                    // "仅登录名登录" and "仅证件号登录" require UserName to equal that specific column. Any
                    // other value accepts either form, because the query already matched both.
                    if (ds.Tables[0].Rows[0]["登录选择"].ToString() == "仅登录名登录")
                    {
                        if (ds.Tables[0].Rows[0]["登录名"].ToString() != UserName)
                        {
                            objlogininfo.errormessage = 1;
                            return objlogininfo;
                        }
                    }
                    if (ds.Tables[0].Rows[0]["登录选择"].ToString() == "仅证件号登录")
                    {
                        if (ds.Tables[0].Rows[0]["证件号"].ToString() != UserName)
                        {
                            objlogininfo.errormessage = 1;
                            return objlogininfo;
                        }
                    }
                    // A status other than '正常' is lifted once 180 minutes have passed since the
                    // 登录时间 in the first row selectstafflog_Login returns for this 证件号. With no
                    // rows, the status stays and code 3 follows.
                    if (ds.Tables[0].Rows[0]["帐号状态"].ToString() != "正常")
                    {
                        // This assignment replaces the shared dsinfo with the object the stafflog
                        // call returns.
                        dsinfo = stafflogDAO.selectstafflog_Login(ds.Tables[0].Rows[0]["证件号"].ToString());
                        if (dsinfo.nException > 0)
                        {
                            objlogininfo.nException = 1;
                            return objlogininfo;
                        }
                        if (dsinfo.ds.Tables[0].Rows.Count > 0)
                        {
                            string login_time = dsinfo.ds.Tables[0].Rows[0]["登录时间"].ToString();
                            // Example: 登录时间 10:00 and now 13:01 gives 181 minutes, above 180, so
                            // the account is reactivated; at exactly 13:00 the difference is 180,
                            // and the account stays blocked.
                            TimeSpan time = System.DateTime.Now - Convert.ToDateTime(login_time);
                            if (time.TotalMinutes > 180)
                            {
                                // The login record is updated first, then the staff status; a
                                // failure in either ends the call with nException 1.
                                trinfo = stafflogDAO.updatestafflogzhuantai(ds.Tables[0].Rows[0]["证件号"].ToString());
                                if (trinfo.nException > 0)
                                {
                                    objlogininfo.nException = 1;
                                    return objlogininfo;
                                }
                                // updatezhuangtai_true returns -1 on success and 1 on failure,
                                // hence the > 0 test.
                                int inum = updatezhuangtai_true(ds.Tables[0].Rows[0]["证件号"].ToString());
                                if (inum > 0)
                                {
                                    objlogininfo.nException = 1;
                                    return objlogininfo;
                                }
                                // Changes the in-memory row, so the password check below runs in
                                // this same call rather than on the next attempt.
                                ds.Tables[0].Rows[0]["帐号状态"] = "正常";
                            }
                        }
                    }
                    if (ds.Tables[0].Rows[0]["帐号状态"].ToString() == "正常")
                    {
                        // The entered Password is compared exactly, case included, with the stored
                        // 密码 text.
                        if (ds.Tables[0].Rows[0]["密码"].ToString() == Password)
                        {
                            dsinfo = stafflogDAO.selectstafflog_Login(ds.Tables[0].Rows[0]["证件号"].ToString(),"正确");
                            if (dsinfo.nException > 0)
                            {
                                objlogininfo.nException = 1;
                                return objlogininfo;
                            }
                            // Code 4 versus 0 depends only on whether this second stafflog lookup
                            // returns any rows.
                            if (dsinfo.ds.Tables[0].Rows.Count == 0)
                            {
                                objlogininfo.errormessage = 4;
                            }
                            else
                            {
                                objlogininfo.errormessage = 0;
                            }
                        }
                        else
                        {
                            objlogininfo.errormessage = 2;
                        }
                        // Identity fields are filled whenever the status is '正常', even when
                        // errormessage is 2 for a wrong password. 岗位 is returned as stored, that
                        // is, the EncryDatasting output written by this class.
                        objlogininfo.shenfenzheng = ds.Tables[0].Rows[0]["证件号"].ToString();
                        objlogininfo.loginname = ds.Tables[0].Rows[0]["登录名"].ToString();
                        objlogininfo.name = ds.Tables[0].Rows[0]["姓名"].ToString();
                        objlogininfo.rank = ds.Tables[0].Rows[0]["岗位"].ToString();
                    }
                    else
                    {
                        // The status is not '正常' and was not lifted by the 180-minute rule above.
                        objlogininfo.errormessage = 3;
                    }
                }
                else
                {
                    objlogininfo.errormessage = 1;
                }
            }
            return objlogininfo;
        }

        /// <summary>
        /// 将帐号状态设为禁用
        /// </summary>
        /// <param name="UserName">登录名</param>
        /// <returns>状态值</returns>
        public int updatezhuangtai(string UserName)
        {
            // Sets 帐号状态 to '禁用' on every row whose 证件号 or 登录名 equals UserName. Returns -1 on
            // success, including when no row matched, and 1 after a logged failure, the same
            // convention as nException.
            int iref = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandText = "update ls_staff set [帐号状态]='禁用' where [证件号]=@UserName OR [登录名]=@UserName";
                objSqlCommand.CommandType = CommandType.Text;
                objSqlCommand.Parameters.AddWithValue("@UserName", UserName);
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    objSqlCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    iref = 1;
                    exlog.insexception("ls_staffDAO.cs updatezhuangtai", ex.Message);
                    return iref;
                }
            }
            return iref;
        }

        /// <summary>
        /// 将帐号状态设为正常
        /// </summary>
        /// <param name="UserName">登录名</param>
        /// <returns>状态值</returns>
        public int updatezhuangtai_true(string UserName)
        {
            // Sets 帐号状态 back to '正常' by 证件号 or 登录名; select_staff calls it with the 证件号 when the
            // 180-minute rule applies. Returns -1 on success and 1 on failure.
            int iref = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandText = "update ls_staff set [帐号状态]='正常' where [证件号]=@UserName OR [登录名]=@UserName";
                objSqlCommand.CommandType = CommandType.Text;
                objSqlCommand.Parameters.AddWithValue("@UserName", UserName);
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    objSqlCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    iref = 1;
                    exlog.insexception("ls_staffDAO.cs updatezhuangtai_true", ex.Message);
                    return iref;
                }
            }
            return iref;
        }



        /// <summary>
        /// 显示用
        /// </summary>
        /// <param name="strStaff">关键字</param>
        /// <param name="strDepartment">部门</param>
        /// <param name="strState">状态</param>
        /// <param name="strLock">锁定</param>
        /// <param name="strLoginselect">登录选择</param>
        /// <returns>条件</returns>
        public string strPage_Conditions(string strStaff, string strDepartment, string strState, string strLock, string strLoginselect)
        {
            // Builds a WHERE fragment, without the WHERE keyword, for select_staff_conditions and
            // selectstaff_Conditions. A filter argument equal to "所有" adds no condition for that
            // column.
            StringBuilder strfind = new StringBuilder();
            // Every value goes through sqlquote because the finished fragment is later spliced
            // into SQL text; a null keyword becomes an empty one.
            strStaff = sqlquote(strStaff);
            // The keyword matches 证件号, 登录名 or 卡号 exactly, or 姓名 as a substring. An empty keyword
            // produces LIKE '%%', so ("", "所有", "正常", "所有", "所有") selects every row with a
            // non-null 姓名 and 帐号状态 '正常'.
            strfind.Append("(([证件号]='" + strStaff + "') OR ([登录名]='" + strStaff + "') OR ([卡号]='" + strStaff + "') OR ([姓名] LIKE '%" + strStaff + "%') ) ");
            if (strDepartment != "所有")
            {
                // Each added condition starts with AND and ends with a space, so the pieces join
                // without further separators.
                strfind.Append("AND [部门]='" + sqlquote(strDepartment) + "' ");
            }
            if (strState != "所有")
            {
                strfind.Append("AND [帐号状态]='" + sqlquote(strState) + "' ");
            }
            if (strLock != "所有")
            {
                strfind.Append("AND [账号锁定]='" + sqlquote(strLock) + "' ");
            }
            if (strLoginselect != "所有")
            {
                strfind.Append("AND [登录选择]='" + sqlquote(strLoginselect) + "' ");
            }
            return strfind.ToString();
            
        }

        /// <summary>
        /// 显示信息
        /// </summary>
        /// <param name="strConditions">条件</param>
        /// <returns>数据集</returns>
        public datasetinfo select_staff_conditions( string strConditions)
        {
            dsinfo.nException = -1;
            // strConditions is concatenated unchanged, so it must be a complete condition such as
            // strPage_Conditions returns.
            string strsql = "select * from [ls_staff] where " + strConditions + " order by id desc";
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter(strsql, objSqlConnection);
                DataSet ds = new DataSet();
                try
                {                    
                    objSqlDataAdapter.Fill(ds);
                    // Removes id and 重设密码 from the result, so rows here cannot be matched back by
                    // id. If either column is missing, Remove throws, and the call reports
                    // nException 1.
                    ds.Tables[0].Columns.Remove("id");
                    ds.Tables[0].Columns.Remove("重设密码");//重设密码字段为重冲密码用户校验字段
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs select_staff_conditions", ex.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 得到有限数据
        /// </summary>
        /// <param name="nStar">起始位置</param>
        /// <param name="Record_Per_Page">末尾位置</param>
        /// <param name="strConditions">条件</param>
        /// <returns>数据集</returns>
        public datasetinfo selectstaff_Conditions(int nStar, int Record_Per_Page, string strConditions)
        {
            dsinfo.nException = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // Same TOP/NOT IN paging as the keyword-and-department overload, applied to a
                // condition built by the caller. Using the same filter and order in both parts
                // keeps the skipped ids and the returned page on one list; for example, nStar 0
                // returns the first Record_Per_Page rows.
                string strsql = "select TOP " + Record_Per_Page + "  * from [ls_staff] where " + strConditions + " AND ( id not in (select TOP " + nStar + " id from ls_staff where " + strConditions + " Order by id desc)) order by id desc";   
                SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter(strsql, objSqlConnection);   
                DataSet ds = new DataSet();
                try
                {
                    objSqlDataAdapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff_Conditions", ex.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }


        /// <summary>
        /// 显示姓名为某一数值的员工信息
        /// </summary>
        /// <param name="strStaffName">姓名</param>
        /// <returns>数据集</returns>
        public datasetinfo select_staff_name(string strStaffName)
        {
            // Full rows whose 姓名 equals the argument exactly; unlike the keyword searches, this
            // uses no substring match.
            dsinfo.nException = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandText = "select * from ls_staff where [姓名] =@strName";
                objSqlCommand.Parameters.AddWithValue("@strName", strStaffName);
                objSqlDataAdapter.SelectCommand = objSqlCommand;
                try
                {
                    objSqlDataAdapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs select_staff_name", ex.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 显示姓名为某一数值且部门为某一数值的员工信息
        /// </summary>
        /// <param name="strStaffName">姓名</param>
        /// <param name="strDepartment">部门</param>
        /// <returns>数据集</returns>
        public datasetinfo select_staff_name(string strStaffName, string strDepartment)
        {
            // Same exact 姓名 match, restricted to one 部门.
            dsinfo.nException = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandText = "select * from ls_staff where [姓名] =@strName AND [部门]=@strDepartment";
                objSqlCommand.Parameters.AddWithValue("@strName", strStaffName);
                objSqlCommand.Parameters.AddWithValue("@strDepartment", strDepartment);
                objSqlDataAdapter.SelectCommand = objSqlCommand;
                try
                {
                    objSqlDataAdapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs select_staff_name", ex.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 转换部門歸屬
        /// </summary>
        /// <param name="strOldDepartment">原部门</param>
        /// <param name="strNewDepartment">新部门</param>
        /// <returns>转换记录</returns>
        public transitinfo updatestaff_department(string strOldDepartment, string strNewDepartment)
        {
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandType = CommandType.Text;
                // Moves every row of the old department to the new one in a single statement;
                // rowsnum reports how many rows moved, 0 when the old department had none.
                objSqlCommand.CommandText = "UPDATE ls_staff SET [部门]=@newDepartment where [部门]=@oldDepartment";
                objSqlCommand.Parameters.AddWithValue("@oldDepartment", strOldDepartment);
                objSqlCommand.Parameters.AddWithValue("@newDepartment", strNewDepartment);
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    trinfo.rowsnum = objSqlCommand.ExecuteNonQuery();
                    objSqlConnection.Close();
                }
                catch (Exception myerr)
                {
                    exlog.insexception("ls_staffDAO.cs updatestaff_department", myerr.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 判断部门下是否有员工，员工将无法删除
        /// </summary>
        /// <param name="strDepartment">部门</param>
        /// <returns>记录数</returns>
        public transitinfo selectconn_department(string strDepartment)
        {
            // Counts every row in a department with no keyword filter, unlike the two-argument
            // overload. rowscount is not reset first, so read it only when nException is -1.
            trinfo.nException = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandText = "select count(*) from ls_staff where [部门]=@department ";
                objSqlCommand.Parameters.AddWithValue("@department", strDepartment);
                objSqlCommand.CommandType = CommandType.Text;
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    trinfo.rowscount = Convert.ToInt32(objSqlCommand.ExecuteScalar());
                    objSqlConnection.Close();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs selectconn_department", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 修改部门信息
        /// </summary>
        /// <param name="strid">编号</param>
        /// <param name="strDepartment">部门</param>
        /// <returns>修改记录</returns>
        public transitinfo editstaff_department(string strid, string strDepartment)
        {
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandType = CommandType.Text;
                // strid is sent as a string parameter and compared with id; the server converts
                // it, so a non-numeric strid fails that conversion and is reported as nException
                // 1.
                objSqlCommand.CommandText = "UPDATE ls_staff SET [部门]=@strDepartment WHERE id=@strid";
                objSqlCommand.Parameters.AddWithValue("@strid", strid);
                objSqlCommand.Parameters.AddWithValue("@strDepartment", strDepartment);
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    trinfo.rowsnum = objSqlCommand.ExecuteNonQuery();
                    objSqlConnection.Close();
                }
                catch (Exception myerr)
                {
                    exlog.insexception("ls_staffDAO.cs editstaff_department", myerr.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 修改岗位信息
        /// </summary>
        /// <param name="strStaffId">员工ID</param>
        /// <param name="strPost">岗位</param>
        /// <returns>修改记录</returns>
        public transitinfo editstaff_post(string strStaffId, string strPost)
        {
            // Updates by 证件号, not by id, so every row with that 证件号 gets the new 岗位.
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            byte[] insertkey = configstringDAO.Decryppassting();
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandType = CommandType.Text;
                objSqlCommand.CommandText = "UPDATE ls_staff SET [岗位]=@strPost WHERE [证件号]=@strStaffId";
                objSqlCommand.Parameters.AddWithValue("@strStaffId", strStaffId);
                
                // The last two characters of strStaffId are both the match key's tail and the
                // encoding suffix; strStaffId needs at least two characters.
                objSqlCommand.Parameters.AddWithValue("@strPost", configstringDAO.EncryDatasting(strPost + strStaffId.Substring(strStaffId.Length - 2, 2), insertkey));
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    trinfo.rowsnum = objSqlCommand.ExecuteNonQuery();
                    objSqlConnection.Close();
                }
                catch (Exception myerr)
                {
                    exlog.insexception("ls_staffDAO.cs editstaff_post", myerr.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 修改账号状态信息
        /// </summary>
        /// <param name="strid">编号</param>
        /// <param name="strZhuangtai">账号状态</param>
        /// <returns>修改记录</returns>
        public transitinfo editstaff_zhuangtai(string strid, string strZhuangtai)
        {
            // Sets 帐号状态 for one id given as a string; select_staff admits only the value '正常'
            // without the 180-minute check.
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandType = CommandType.Text;
                objSqlCommand.CommandText = "UPDATE ls_staff SET [帐号状态]=@strZhuangtai WHERE id=@strid";
                objSqlCommand.Parameters.AddWithValue("@strid", strid);
                objSqlCommand.Parameters.AddWithValue("@strZhuangtai", strZhuangtai);
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    trinfo.rowsnum = objSqlCommand.ExecuteNonQuery();
                    objSqlConnection.Close();
                }
                catch (Exception myerr)
                {
                    exlog.insexception("ls_staffDAO.cs editstaff_zhuangtai", myerr.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        //解锁
        /// <summary>
        /// 修改锁定信息
        /// </summary>
        /// <param name="strid">编号</param>
        /// <param name="strLock">账户锁定</param>
        /// <returns>修改记录</returns>
        public transitinfo editstaff_lock(string strid, string strLock)
        {
            // Sets 账号锁定 for one id; select_staff treats only the exact text "锁定" as locked.
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandType = CommandType.Text;
                objSqlCommand.CommandText = "UPDATE ls_staff SET [账号锁定]=@strLock WHERE id=@strid";
                objSqlCommand.Parameters.AddWithValue("@strid", strid);
                objSqlCommand.Parameters.AddWithValue("@strLock", strLock);
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    trinfo.rowsnum = objSqlCommand.ExecuteNonQuery();
                    objSqlConnection.Close();
                }
                catch (Exception myerr)
                {
                    exlog.insexception("ls_staffDAO.cs editstaff_lock", myerr.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        //登录选择
        /// <summary>
        /// 修改登录选择信息
        /// </summary>
        /// <param name="strid">编号</param>
        /// <param name="strLoginSelect">登录选择</param>
        /// <returns>修改记录</returns>
        public transitinfo editstaff_loginSelect(string strid, string strLoginSelect)
        {
            // Sets 登录选择 for one id; select_staff acts only on "仅登录名登录" and "仅证件号登录", and any other
            // value allows both login forms.
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandType = CommandType.Text;
                objSqlCommand.CommandText = "UPDATE ls_staff SET [登录选择]=@strLoginSelect WHERE id=@strid";
                objSqlCommand.Parameters.AddWithValue("@strid", strid);
                objSqlCommand.Parameters.AddWithValue("@strLoginSelect", strLoginSelect);
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    trinfo.rowsnum = objSqlCommand.ExecuteNonQuery();
                    objSqlConnection.Close();
                }
                catch (Exception myerr)
                {
                    exlog.insexception("ls_staffDAO.cs editstaff_loginSelect", myerr.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 用于恢复忘记的登录密码
        /// </summary>
        /// <param name="strUser">登录名</param>
        /// <param name="strUserName">用户姓名</param>
        /// <param name="strEmail">用户邮箱</param>
        /// <returns>数据集</returns>
        public datasetinfo select_staff_Email(string strUser, string strUserName, string strEmail)
        {
            // Password-recovery lookup: rows come back only when the login (证件号 or 登录名), 姓名 and 邮箱
            // all match exactly; an empty table means the details did not match.
            dsinfo.nException = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandText = "select * from [ls_staff] where ([证件号]=@strUser OR [登录名]=@strUser) AND [姓名]=@strUserName AND [邮箱]=@strEmail";
                objSqlCommand.Parameters.AddWithValue("@strUser", strUser);
                objSqlCommand.Parameters.AddWithValue("@strUserName", strUserName);
                objSqlCommand.Parameters.AddWithValue("@strEmail", strEmail);
                objSqlDataAdapter.SelectCommand = objSqlCommand;
                try
                {
                    objSqlDataAdapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs select_staff_Email", ex.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// 设置重设密码校验值
        /// </summary>
        /// <param name="user">登录名</param>
        /// <param name="forgetkey">重设密码校验值</param>
        /// <returns>修改记录</returns>
        public transitinfo update_loginforgetreset(string user, string forgetkey)
        {
            // Stores forgetkey in 重设密码 on every row whose 证件号 or 登录名 equals user; rowsnum 0 means
            // no account matched. update_loginpasswd empties the column again.
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandType = CommandType.Text; 
                objSqlCommand.CommandText = "UPDATE ls_staff SET [重设密码]=@forgetkey  where [证件号]=@user OR [登录名]=@user ";
                objSqlCommand.Parameters.AddWithValue("@user", user);
                objSqlCommand.Parameters.AddWithValue("@forgetkey", forgetkey);
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    trinfo.rowsnum = objSqlCommand.ExecuteNonQuery();
                    objSqlConnection.Close();
                }
                catch (Exception myerr)
                {
                    exlog.insexception("ls_staffDAO.cs update_loginforgetreset", myerr.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }


        /// <summary>
        /// 显示关键字
        /// </summary>
        /// <param name="strStaff">用户名</param>
        /// <returns>数据集</returns>
        public datasetinfo select_login(string strStaff)
        {
            // Returns all columns, 密码 and 重设密码 included, for rows matched by 证件号 or 登录名; a null
            // argument is sent as an empty string.
            dsinfo.nException = -1;
            string strsql = "select * from [ls_staff] where [证件号]=@strStaff OR [登录名]=@strStaff ";
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter(strsql, objSqlConnection);
                objSqlDataAdapter.SelectCommand.Parameters.AddWithValue("@strStaff", strStaff ?? "");
                DataSet ds = new DataSet();
                try
                {
                    objSqlDataAdapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs select_login", ex.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }


        /// <summary>
        /// 重设登录密码并恢复帐号状态
        /// </summary>
        /// <param name="user">登录名</param>
        /// <param name="strPassword">新密码</param>
        /// <returns>修改记录</returns>
        public transitinfo update_loginpasswd(string user, string strPassword)
        {
            // In one statement, sets the new 密码, resets 帐号状态 to '正常' and empties 重设密码, so a reset
            // also reopens an account blocked by status. It matches by 证件号 or 登录名, so rowsnum can
            // exceed 1.
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {                
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandType = CommandType.Text;
                objSqlCommand.CommandText = "UPDATE ls_staff SET [密码]=@strPassword ,[帐号状态]='正常',[重设密码]='' where [证件号]=@user OR [登录名]=@user ";
                objSqlCommand.Parameters.AddWithValue("@user", user);
                objSqlCommand.Parameters.AddWithValue("@strPassword", strPassword);
                try
                {
                    if (objSqlConnection.State == System.Data.ConnectionState.Closed)
                    {
                        objSqlConnection.Open();
                    }
                    trinfo.rowsnum = objSqlCommand.ExecuteNonQuery();
                    objSqlConnection.Close();
                }
                catch (Exception myerr)
                {
                    exlog.insexception("ls_staffDAO.cs update_loginpasswd", myerr.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 用于恢复忘记的登录密码
        /// </summary>
        /// <param name="strUser">登录名</param>
        /// <param name="strUserName">用户姓名</param>
        /// <param name="strMobile">用户电话</param>
        /// <returns>数据集</returns>
        public datasetinfo select_staff_Mobile(string strUser, string strUserName, string strMobile)
        {
            // Same recovery lookup as select_staff_Email, but the third check is an exact match on
            // 电话 instead of 邮箱.
            dsinfo.nException = -1;
            using (SqlConnection objSqlConnection = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter objSqlDataAdapter = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand objSqlCommand = objSqlConnection.CreateCommand();
                objSqlCommand.CommandText = "select * from [ls_staff] where ([证件号]=@strUser OR [登录名]=@strUser) AND [姓名]=@strUserName AND [电话]=@strMobile";
                objSqlCommand.Parameters.AddWithValue("@strUser", strUser);
                objSqlCommand.Parameters.AddWithValue("@strUserName", strUserName);
                objSqlCommand.Parameters.AddWithValue("@strMobile", strMobile);
                objSqlDataAdapter.SelectCommand = objSqlCommand;
                try
                {
                    objSqlDataAdapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_staffDAO.cs select_staff_Mobile", ex.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        #endregion

    }

}
