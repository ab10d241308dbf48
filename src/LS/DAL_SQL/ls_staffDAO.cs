/*
 * Stores and queries staff records in the ls_staff table through ADO.NET, using the connection
 * string named "lsstring", and decides whether a staff login succeeds. Each method opens its own
 * SqlConnection in a using block, runs one statement, and reports back through a transitinfo
 * (rowscount for scalars, rowsnum for affected rows) or a datasetinfo (ds for filled results). On
 * any exception a method logs through ls_exception and sets strException, so callers test
 * strException for null instead of catching. The batch import insstaff(DataSet) chains the
 * duplicate check, the id lookup, the column-wise update and the single-row insert for every row,
 * and select_staff combines staff rows with ls_stafflogDAO login records.
 */
using System; 
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;
using System.Data.SqlClient;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// Keeps no open connection between calls; its only instance state is the result holders and
    /// helper objects below, which every method overwrites, so calls on one instance share those
    /// fields and run one after another.
    /// </summary>
    public class ls_staffDAO
    {
        /// <summary>
        /// Reassigned by almost every method and then returned as the result. Because insstaff and
        /// select_staff call other methods of this class, the field holds whichever result was
        /// produced last, so callers keep the returned reference rather than reading this field
        /// later.
        /// </summary>
        private transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Same sharing rule as trinfo, for methods that return a filled DataSet; select_staff also
        /// overwrites it with login-log lookups.
        /// </summary>
        private datasetinfo dsinfo = new datasetinfo();
        /// <summary>
        /// Used only by select_staff, to read login records and to reset their state when an
        /// account is unlocked automatically.
        /// </summary>
        private ls_stafflogDAO stafflogDAO = new ls_stafflogDAO();
        /// <summary>
        /// Used only by the parameterless selectconn, which hands it the table name and returns its
        /// result as is.
        /// </summary>
        private ls_publicclass publicclassDAO = new ls_publicclass();
        /// <summary>
        /// Every catch block passes a location tag and the exception message here before setting
        /// the user-facing strException text.
        /// </summary>
        private ls_exception exlog = new ls_exception();
        //获取连接，返回所有行
        public transitinfo selectconn()
        {
            // The helper receives only the table name, so this count has no filter; whatever
            // fields that helper sets are what the caller sees.
            trinfo = publicclassDAO.rowscount("ls_staff");
            return trinfo;
        }
        //获取连接，返回查询指定对象的行数
        public transitinfo selectconn(string strStaffKey)
        {
            // A fresh holder per call, so a strException left by an earlier call on this instance
            // cannot make this result look failed.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                // A row counts when the key equals its [证件号] or [登录名] exactly, or appears anywhere
                // inside [姓名]. Example: key "张" counts every row whose name contains 张; an empty
                // key turns the pattern into '%%', which matches every row whose [姓名] is not NULL.
                myCommand.CommandText = "select count(*) from ls_staff where ([证件号]=@strStaffKey) OR ([登录名]=@strStaffKey) OR ([姓名] LIKE '%'+@strStaffKey+'%') ";
                // The `?? ""` turns a null key into the empty search described above instead of
                // passing a null parameter value.
                myCommand.Parameters.AddWithValue("@strStaffKey", strStaffKey ?? "");
                myCommand.CommandType = CommandType.Text;
                try
                {
                    // The connection was just created, so it is always closed here; leaving the
                    // using block disposes it and closes it again.
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    // count(*) comes back as a boxed int, and Convert.ToInt32 unboxes it into
                    // rowscount.
                    trinfo.rowscount = Convert.ToInt32(myCommand.ExecuteScalar());
                }
                catch (Exception exp)
                {
                    // On failure rowscount is never assigned, so callers must check strException
                    // before trusting the count.
                    exlog.insexception("ls_staffDAO.cs selectconn", exp.Message);
                    trinfo.strException = "查询员工异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        //获取连接，返回查询指定对象的行数，可以选择单位和主管部门
        public transitinfo selectconn_Department(string strStaffKey, string strDepartment, string strIndustry)
        {
            trinfo = new transitinfo();
            // Picks the extra filter. Department "A" with industry "" gives both conditions, so
            // only rows with an empty [主管部门] match. Department "" with industry "B" filters on
            // industry only. Both empty add no filter.
            string strsql="";
            if (strDepartment!="")
            {
                strsql=" AND [单位]=@strDepartment AND [主管部门]=@strIndustry";
            }
            else
            {
                if (strIndustry!="")
                strsql = "AND [主管部门]=@strIndustry";
            }

            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                // The three key tests are wrapped in an outer pair of parentheses so the appended
                // AND applies to the whole OR group and not only to the LIKE test.
                myCommand.CommandText = "select count(*) from ls_staff where (([证件号]=@strStaffKey) OR ([登录名]=@strStaffKey) OR ([姓名] LIKE '%'+@strStaffKey+'%')) " + strsql + "  ";
                myCommand.Parameters.AddWithValue("@strStaffKey", strStaffKey ?? "");
                // Both parameters are always declared, even when the chosen fragment does not use
                // them; SQL Server accepts declared parameters that the text never references.
                myCommand.Parameters.AddWithValue("@strDepartment", strDepartment ?? "");
                myCommand.Parameters.AddWithValue("@strIndustry", strIndustry ?? "");
                myCommand.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowscount = Convert.ToInt32(myCommand.ExecuteScalar());
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs selectconn_Department", exp.Message);
                    trinfo.strException = "查询员工异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        
        //查询身份证号、登录名和卡号的数量
        public transitinfo selectconn(int nid, string strShenfenzheng, string strLoginId, string strCard)
        {
            // Counts other staff rows whose [证件号], [登录名] or [卡号] equals any of the given values.
            // The ID number is always checked; the login name and card are checked only when they
            // are non-empty.
            trinfo = new transitinfo();
            StringBuilder strBuilder = new StringBuilder();
            // Each value is compared against all three identity columns, so a login name that
            // equals someone else's card number also counts as a clash.
            if (strLoginId != "")
                strBuilder.Append(" [证件号]=@loginname OR [登录名]=@loginname OR [卡号]=@loginname  ");
            if (strCard != "")
            {
                if (strBuilder.Length > 0)
                    strBuilder.Append(" OR ");
                strBuilder.Append(" [证件号]=@card OR [登录名]=@card OR [卡号]=@card  ");
            }
            // A trailing OR is appended because the ID-number clause is always added after the
            // builder text. Example: login "u1" and card "" give "( [证件号]=@loginname OR
            // [登录名]=@loginname OR [卡号]=@loginname OR [证件号]=@shengfenzheng OR …)".
            if (strBuilder.Length > 0)
                strBuilder.Append(" OR ");
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                // `id!=@id` leaves out the row being edited, so a record never clashes with its
                // own values; for a record not yet saved, any id not in the table makes every row
                // count.
                myCommand.CommandText = "select count(*) from ls_staff where id!=@id AND ( " + strBuilder.ToString() + " [证件号]=@shengfenzheng OR [登录名]=@shengfenzheng OR [卡号]=@shengfenzheng)";
                // The login and card parameters are declared even when they are empty and the text
                // does not use them.
                myCommand.Parameters.AddWithValue("@loginname", strLoginId);
                myCommand.Parameters.AddWithValue("@card", strCard);
                myCommand.Parameters.AddWithValue("@shengfenzheng", strShenfenzheng);
                myCommand.Parameters.AddWithValue("@id", nid);
                myCommand.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowscount = Convert.ToInt32(myCommand.ExecuteScalar());
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs selectconn", exp.Message);
                    trinfo.strException = "查询数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        //查询登录名和卡号的数量
        public transitinfo selectconn(string strLoginId, string strCard,string strShenfenzheng)
        {
            // Counts rows that belong to a different ID number but already use the given login
            // name or card, or use the ID number itself as a login name or card. The batch import
            // uses this to reject colliding rows.
            trinfo = new transitinfo();
            StringBuilder strBuilder = new StringBuilder();
            if (strLoginId != "")
                strBuilder.Append(" [证件号]=@loginname OR [登录名]=@loginname OR [卡号]=@loginname  ");
            if (strCard != "")
            {
                if (strBuilder.Length > 0)
                    strBuilder.Append(" OR ");
                strBuilder.Append(" [证件号]=@card OR [登录名]=@card OR [卡号]=@card  ");
            }
            // With both login name and card empty the method returns 0 without a query, so a row
            // that carries only an ID number is never reported as a clash here.
            if (strBuilder.Length == 0)
            {
                trinfo.rowscount = 0;
                return trinfo;
            }
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                // Example: login "u1", card "", ID "X" counts rows where (any identity column =
                // 'u1' OR [登录名]='X' OR [卡号]='X') AND [证件号]!='X'. Rows whose [证件号] is 'X' are
                // excluded, so importing the same person again counts 0 and goes on to the update
                // path.
                myCommand.CommandText = "select count(*) from ls_staff where (" + strBuilder.ToString() + " OR [登录名]=@shenfenzheng OR [卡号]=@shenfenzheng) AND [证件号]!=@shenfenzheng";
                myCommand.Parameters.AddWithValue("@loginname", strLoginId);
                myCommand.Parameters.AddWithValue("@card", strCard);
                myCommand.Parameters.AddWithValue("@shenfenzheng", strShenfenzheng);
                myCommand.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowscount = Convert.ToInt32(myCommand.ExecuteScalar());
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs selectconn", exp.Message);
                    trinfo.strException = "查询数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// Uses the same OR chain as the id-based overload but with no row excluded, so any row
        /// that already holds one of the values, including the person's own row, makes the count at
        /// least 1.
        /// </summary>
        public transitinfo selectconn_str(string strLoginId, string strCard, string strShenfenzheng)
        {
            trinfo = new transitinfo();
            StringBuilder strBuilder = new StringBuilder();
            if (strLoginId != "")
                strBuilder.Append(" [证件号]=@loginname OR [登录名]=@loginname OR [卡号]=@loginname  ");
            if (strCard != "")
            {
                if (strBuilder.Length > 0)
                    strBuilder.Append(" OR ");
                strBuilder.Append(" [证件号]=@card OR [登录名]=@card OR [卡号]=@card  ");
            }
            // The trailing OR joins the built clauses to the ID-number clause that always follows;
            // with both optional values empty only that clause remains.
            if (strBuilder.Length > 0)
                strBuilder.Append(" OR ");
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandText = "select count(*) from ls_staff where " + strBuilder.ToString() + " [证件号]=@shenfenzheng OR [登录名]=@shenfenzheng OR [卡号]=@shenfenzheng";
                myCommand.Parameters.AddWithValue("@loginname", strLoginId);
                myCommand.Parameters.AddWithValue("@card", strCard);
                myCommand.Parameters.AddWithValue("@shenfenzheng", strShenfenzheng);
                myCommand.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowscount = Convert.ToInt32(myCommand.ExecuteScalar());
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs selectconn_str", exp.Message);
                    trinfo.strException = "查询数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        //执行批量插入
        public datasetinfo insstaff(DataSet ds)
        {
            #region 初始化
            // The batch reads its rows from the table named "all". If that table is missing, the
            // lookup returns null and the Clone call throws out of this method, since no try
            // surrounds it.
            dsinfo = new datasetinfo();
            //初始化登录名，身份证，密码，卡号，姓名，行业，单位，权限，电话，邮箱，帐号状态，登录选择
            string str_LoginId = "";
            // Login name and card stay "" for every row when their columns are absent, which makes
            // the clash check below skip the query.
            string str_Card = "";
            // Defaults for new rows: 权限 "员工", 帐号状态 "正常", 登录选择 "全部允许". They are reset at the top of
            // each iteration, so a previous row's value never carries over.
            string str_Post = "员工";
            string str_Tel = "";
            string str_Email = "";
            string str_State = "正常";
            string str_LoginSelect = "全部允许";
            StringBuilder strBuilder = new StringBuilder();
            // Clone copies only the columns, giving an empty table that collects rejected rows.
            // The caller gets this table back.
            DataTable dtWrong = ds.Tables["all"].Clone();
            // The loop body spans the first two regions. The region markers only fold text in the
            // editor and do not change where the loop ends.
            for (int i = 0; i < ds.Tables["all"].Rows.Count; i++)
            {
                str_Post = "员工";
                str_State = "正常";
                str_LoginSelect = "全部允许";
                // Each optional column is read only when it exists, so the same code accepts
                // sheets with any subset of these columns.
                if (ds.Tables["all"].Columns.Contains("登录名"))
                {
                    str_LoginId = ds.Tables["all"].Rows[i]["登录名"].ToString();
                }
                if (ds.Tables["all"].Columns.Contains("卡号"))
                {
                    str_Card = ds.Tables["all"].Rows[i]["卡号"].ToString();
                }
                // The [证件号] column is required; every path reads it directly, and its absence
                // throws from the DataRow indexer.
                trinfo = selectconn(str_LoginId, str_Card, ds.Tables["all"].Rows[i]["证件号"].ToString());
                // A database failure in the clash check ends the whole batch at once. Rows handled
                // in earlier iterations stay written, because each statement runs on its own
                // connection with no enclosing transaction.
                if (trinfo.strException != null)
                {
                    dsinfo.strException = trinfo.strException;
                    return dsinfo;
                }
            #endregion
            #region  添加用户
                // The reason is written into the source row's 登录选择 cell before ImportRow, so the
                // copied row carries it. If the sheet has no such column, the row is still
                // rejected but carries no reason.
                if (trinfo.rowscount > 0)//登录名和卡号----重复，错误
                {
                    if (dtWrong.Columns.Contains("登录选择"))
                    {
                        ds.Tables["all"].Rows[i]["登录选择"] = "登录名或卡号有重复";
                    }
                    dtWrong.ImportRow(ds.Tables["all"].Rows[i]);
                }
                else
                {
                    strBuilder.Clear();
                    // The call actually returns the id of the row with this ID number, or 0 when
                    // none exists, so nid below is both an existence flag and the key for the
                    // update.
                    trinfo = selectconn_strloginid(ds.Tables["all"].Rows[i]["证件号"].ToString());//查询身份证号数量
                    if (trinfo.strException != null)
                    {
                        dsinfo.strException = trinfo.strException;
                        return dsinfo;
                    }
                    int nid = trinfo.rowscount;
                    if (nid > 0)//用户存在
                    {
                        // Builds the SET list by opening each value's quote and closing it with
                        // the next column's leading "'". Example: only 证件号 "X" and 姓名 "Y" give
                        // "[证件号]='X',[姓名]='Y'" after the final quote. Every value passes through
                        // strEscape because the text is sent verbatim.
                        strBuilder.Append("[证件号]='" + strEscape(ds.Tables["all"].Rows[i]["证件号"].ToString()));
                        if (ds.Tables["all"].Columns.Contains("登录名"))
                            strBuilder.Append("',[登录名]='" + strEscape(ds.Tables["all"].Rows[i]["登录名"].ToString()));
                        if (ds.Tables["all"].Columns.Contains("卡号"))
                            strBuilder.Append("',[卡号]='" + strEscape(ds.Tables["all"].Rows[i]["卡号"].ToString()));
                        if (ds.Tables["all"].Columns.Contains("密码"))
                            strBuilder.Append("',[密码]='" + strEscape(ds.Tables["all"].Rows[i]["密码"].ToString()));
                        if (ds.Tables["all"].Columns.Contains("姓名"))
                            strBuilder.Append("',[姓名]='" + strEscape(ds.Tables["all"].Rows[i]["姓名"].ToString()));
                        if (ds.Tables["all"].Columns.Contains("主管部门"))
                            strBuilder.Append("',[主管部门]='" + strEscape(ds.Tables["all"].Rows[i]["主管部门"].ToString()));
                        if (ds.Tables["all"].Columns.Contains("单位"))
                            strBuilder.Append("',[单位]='" + strEscape(ds.Tables["all"].Rows[i]["单位"].ToString()));
                        if (ds.Tables["all"].Columns.Contains("权限"))
                        {
                            // An empty 权限 cell is skipped, so the stored value stays as it is. 电话
                            // and 邮箱 have no such check, so an empty cell clears them.
                            if (ds.Tables["all"].Rows[i]["权限"].ToString() != "")
                                strBuilder.Append("',[权限]='" + strEscape(ds.Tables["all"].Rows[i]["权限"].ToString()));
                        }
                        if (ds.Tables["all"].Columns.Contains("电话"))
                            strBuilder.Append("',[电话]='" + strEscape(ds.Tables["all"].Rows[i]["电话"].ToString()));
                        if (ds.Tables["all"].Columns.Contains("邮箱"))
                            strBuilder.Append("',[邮箱]='" + strEscape(ds.Tables["all"].Rows[i]["邮箱"].ToString()));
                        if (ds.Tables["all"].Columns.Contains("帐号状态"))
                        {
                            if (ds.Tables["all"].Rows[i]["帐号状态"].ToString() != "")
                                strBuilder.Append("',[帐号状态]='" + strEscape(ds.Tables["all"].Rows[i]["帐号状态"].ToString()));
                        }
                        if (ds.Tables["all"].Columns.Contains("登录选择"))
                        {
                            if (ds.Tables["all"].Rows[i]["登录选择"].ToString() != "")
                                strBuilder.Append("',[登录选择]='" + strEscape(ds.Tables["all"].Rows[i]["登录选择"].ToString()));
                        }
                        // Closes the quote that the last appended value left open.
                        strBuilder.Append("'");

                        // A failed update aborts the whole batch, while a failed insert below only
                        // rejects that one row.
                        trinfo = editstaff_Column(nid, strBuilder.ToString());
                        if (trinfo.strException != null)
                        {
                            dsinfo.strException = trinfo.strException;
                            return dsinfo;
                        }
                    }
                    else
                    {
                        // A brand-new staff row needs 密码, 姓名, 主管部门 and 单位 columns; 权限, 电话, 邮箱,
                        // 帐号状态 and 登录选择 are optional and fall back to the defaults.
                        if (ds.Tables["all"].Columns.Contains("密码") && ds.Tables["all"].Columns.Contains("姓名") && ds.Tables["all"].Columns.Contains("主管部门") && ds.Tables["all"].Columns.Contains("单位"))
                        {
                            if (ds.Tables["all"].Columns.Contains("权限"))
                            {
                                if (ds.Tables["all"].Rows[i]["权限"].ToString() != "")
                                    str_Post = ds.Tables["all"].Rows[i]["权限"].ToString();

                            }
                            if (ds.Tables["all"].Columns.Contains("电话"))
                                str_Tel = ds.Tables["all"].Rows[i]["电话"].ToString();
                            if (ds.Tables["all"].Columns.Contains("邮箱"))
                                str_Email = ds.Tables["all"].Rows[i]["邮箱"].ToString();
                            if (ds.Tables["all"].Columns.Contains("帐号状态"))
                            {
                                if (ds.Tables["all"].Rows[i]["帐号状态"].ToString() != "")
                                    str_State = ds.Tables["all"].Rows[i]["帐号状态"].ToString();
                            }
                            if (ds.Tables["all"].Columns.Contains("登录选择"))
                            {
                                if (ds.Tables["all"].Rows[i]["登录选择"].ToString() != "")
                                    str_LoginSelect = ds.Tables["all"].Rows[i]["登录选择"].ToString();
                            }
                            // [主管部门] goes into the strIndustry position and [单位] into
                            // strDepartment, matching the insert method's parameter order.
                            trinfo = insstaff(ds.Tables["all"].Rows[i]["证件号"].ToString(), str_LoginId, ds.Tables["all"].Rows[i]["密码"].ToString(), str_Card, ds.Tables["all"].Rows[i]["姓名"].ToString(),
                                ds.Tables["all"].Rows[i]["主管部门"].ToString(), ds.Tables["all"].Rows[i]["单位"].ToString(), str_Post, str_Tel, str_Email, str_State, str_LoginSelect);
                            // The insert's error text becomes the row's reason, and the loop moves
                            // on to the next row.
                            if (trinfo.strException != null)
                            {
                                if (dtWrong.Columns.Contains("登录选择"))
                                {
                                    ds.Tables["all"].Rows[i]["登录选择"] = trinfo.strException;
                                }
                                dtWrong.ImportRow(ds.Tables["all"].Rows[i]);
                            }
                        }
                        else
                        {
                            // Without the four required columns every new person is rejected with
                            // this hint, while people who already exist can still be updated.
                            if (dtWrong.Columns.Contains("登录选择"))
                            {
                                ds.Tables["all"].Rows[i]["登录选择"] = "请检查是否有密码、姓名、主管部门和单位列";
                            }
                                dtWrong.ImportRow(ds.Tables["all"].Rows[i]);
                        }
                    }
                }
            #endregion
            #region  返回错误
            }
            // Renaming happens only on the rejected-rows copy, after the loop, so the reasons
            // written into 登录选择 are shown under 错误原因.
            if (dtWrong.Columns.Contains("登录选择"))
            {
                dtWrong.Columns["登录选择"].ColumnName = "错误原因";
            }
            // Counts updated and inserted rows alike. Example: 50 rows with 3 rejected gives
            // dsrowscount 47.
            dsinfo.dsrowscount = ds.Tables["all"].Rows.Count - dtWrong.Rows.Count;
            dtWrong.TableName = "all";
            // The caller's DataSet is changed in place: its original tables are removed and the
            // rejected-rows table, renamed "all", is the only table left.
            ds.Tables.Clear();
            ds.Tables.Add(dtWrong);
            dsinfo.ds = ds;

            return dsinfo;
            #endregion
        }
        //修改一条员工的列
        public transitinfo editstaff_Column(int nId, string strColumn)
        {
            // strColumn is placed verbatim after SET and only the id is a parameter, so the caller
            // must quote and escape every value, as insstaff does with strEscape. rowsnum is 0
            // when no row has that id.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = "UPDATE ls_staff SET " + strColumn + " WHERE id=@nId";
                myCommand.Parameters.AddWithValue("@nId", nId);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = myCommand.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs editstaff_Column", exp.Message);
                    trinfo.strException = "修改员工信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }



        /// <summary>
        /// Returns the id of a row with the given [证件号] in rowscount. With no match, ExecuteScalar
        /// returns null and Convert.ToInt32 turns it into 0. If several rows share the number, the
        /// id is whichever row the server returns first.
        /// </summary>
        public transitinfo selectconn_strloginid(string strLoginId)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandText = "select id from ls_staff where [证件号]=@loginid";
                myCommand.Parameters.AddWithValue("@loginid", strLoginId);
                myCommand.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowscount = Convert.ToInt32(myCommand.ExecuteScalar());
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs selectconn_strloginid", exp.Message);
                    trinfo.strException = "查询员工异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        //获取员工的DataSet
        public datasetinfo selectstaff(int nid)
        {
            // Fill creates the result table even when no row has this id, so ds.Tables[0] exists
            // with zero rows in that case.
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandText = "select * from ls_staff where id =@id";
                myCommand.Parameters.AddWithValue("@id", nid);
                // Fill runs this command and opens and closes the connection itself, so no
                // explicit Open is needed here.
                da.SelectCommand = myCommand;//重要
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        //查询指定证件号的员工
        public datasetinfo selectstaff_zhengjian(string strZhengjian)
        {
            // Returns every row with exactly this [证件号]; unlike the login lookups, [登录名] is not
            // checked.
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandText = "select * from ls_staff where [证件号] =@strZhengjian";
                myCommand.Parameters.AddWithValue("@strZhengjian", strZhengjian);
                da.SelectCommand = myCommand;//重要
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff_zhengjian", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        //获取员工的DataSet
        public datasetinfo selectstaff(string strStaff)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                // Uses the same three-way key match as selectconn(string), so that count and this
                // list agree; newest ids come first.
                string strSql_Selectstaff = "(([证件号]=@strStaff) OR ([登录名]=@strStaff) OR ([姓名] LIKE '%'+@strStaff+'%') )";
                string strSql = "select * from [ls_staff] where " + strSql_Selectstaff + " order by id desc";
                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                da.SelectCommand.Parameters.AddWithValue("@strStaff", strStaff ?? "");
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);//没找到结果，ds.tables[0].row.count=0
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        //查询
        public datasetinfo selectstaff_Department(string strStaff, string strDepartment, string strIndustry)
        {
            // The filter is built exactly as in selectconn_Department, so that count matches the
            // rows returned here.
            dsinfo = new datasetinfo();
            string strsql = "";
            if (strDepartment != "")
            {
                strsql = " AND [单位]=@strDepartment AND [主管部门]=@strIndustry";
            }
            else
            {
                if (strIndustry != "")
                    strsql = "AND [主管部门]=@strIndustry";
            }
            string strSql_Selectstaff = "(([证件号]=@strStaff) OR ([登录名]=@strStaff) OR ([姓名] LIKE '%'+@strStaff+'%') ) " + strsql + " ";
            string strSql = "select * from [ls_staff] where " + strSql_Selectstaff + " order by id desc";
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                da.SelectCommand.Parameters.AddWithValue("@strStaff", strStaff ?? "");
                da.SelectCommand.Parameters.AddWithValue("@strDepartment", strDepartment ?? "");
                da.SelectCommand.Parameters.AddWithValue("@strIndustry", strIndustry ?? "");
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);//没找到结果，ds.tables[0].row.count=0
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff_Department", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// Only an exact [证件号] match is used here, with the same department and industry rule as
        /// the other overloads.
        /// </summary>
        public datasetinfo selectstaff(string strStaff, string strDepartment, string strIndustry)
        {
            dsinfo = new datasetinfo();
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("[证件号]=@strStaff");
            if (strDepartment != "")
            {
                strBuilder.Append(" AND [单位]=@strDepartment AND [主管部门]=@strIndustry");
            }
            else
            {
                if (strIndustry != "")
                    strBuilder.Append(" AND [主管部门]=@strIndustry");
            }
            string strSql = "select * from [ls_staff] where " + strBuilder.ToString() + " order by id desc";
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                da.SelectCommand.Parameters.AddWithValue("@strStaff", strStaff ?? "");
                da.SelectCommand.Parameters.AddWithValue("@strDepartment", strDepartment ?? "");
                da.SelectCommand.Parameters.AddWithValue("@strIndustry", strIndustry ?? "");
                DataSet ds = new DataSet();

                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// Returns at most the first 10 staff of the industry in ascending id order; the rest are
        /// not fetched.
        /// </summary>
        public datasetinfo selectstaff_Industry(string strIndustry)
        {
            dsinfo = new datasetinfo();

            string strSql = "select TOP 10 * from [ls_staff] where [主管部门]= @strIndustry order by id ";
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                da.SelectCommand.Parameters.AddWithValue("@strIndustry", strIndustry ?? "");
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff_Industry", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// Returns one page of the three-way key search. nStar is the number of rows to skip and
        /// Record_Per_Page is the page size.
        /// </summary>
        public datasetinfo selectstaff(int nStar, int Record_Per_Page, string strStaff)
        {
            dsinfo = new datasetinfo();
            string strSql_Selectstaff = "(([证件号]=@strStaff) OR ([登录名]=@strStaff) OR ([姓名] LIKE '%'+@strStaff+'%') )";
            // Example: nStar 20 and page size 10. The subquery takes the 20 highest matching ids,
            // and the outer query returns the next 10 in descending order, which are items 21–30.
            // With nStar 0, TOP 0 yields an empty set, NOT IN is true for every row, and the first
            // page is returned.
            String strSql =
            "select TOP " + Record_Per_Page + "  * from [ls_staff] where " + strSql_Selectstaff +
            " AND ( id not in (select TOP " + nStar + " id from ls_staff where " + strSql_Selectstaff + " Order by id desc)) order by id desc";
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                da.SelectCommand.Parameters.AddWithValue("@strStaff", strStaff ?? "");
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// strConditions is inserted verbatim into both the outer query and the skip subquery and
        /// carries no parameters; it expects a fragment in the form that strPage_Conditions builds.
        /// </summary>
        public datasetinfo selectstaff_Conditions(int nStar, int Record_Per_Page, string strConditions)
        {
            dsinfo = new datasetinfo();
            String strSql =
            "select TOP " + Record_Per_Page + "  * from [ls_staff] where " + strConditions +
            " AND ( id not in (select TOP " + nStar + " id from ls_staff where " + strConditions + " Order by id desc)) order by id desc";
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff_Conditions", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// Combines the paging scheme above with the department and industry rule of
        /// selectconn_Department, so that count gives the total for these pages.
        /// </summary>
        public datasetinfo selectstaff(int nStar, int Record_Per_Page, string strStaff, string strDepartment, string strIndustry)
        {
            dsinfo = new datasetinfo();
            string strsql = "";
            if (strDepartment != "")
            {
                strsql = " AND [单位]=@strDepartment AND [主管部门]=@strIndustry";
            }
            else
            {
                if (strIndustry != "")
                    strsql = "AND [主管部门]=@strIndustry";
            }
            string strSql_Selectstaff = "(([证件号]=@strStaff) OR ([登录名]=@strStaff) OR ([姓名] LIKE '%'+@strStaff+'%') ) " + strsql + " ";
            // The same fragment, parameters included, appears in both the page query and the skip
            // subquery; both read the single set of parameter values.
            String strSql =
            "select TOP " + Record_Per_Page + "  * from [ls_staff] where " + strSql_Selectstaff +
            " AND ( id not in (select TOP " + nStar + " id from ls_staff where " + strSql_Selectstaff + " Order by id desc)) order by id desc";
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                da.SelectCommand.Parameters.AddWithValue("@strStaff", strStaff ?? "");
                da.SelectCommand.Parameters.AddWithValue("@strDepartment", strDepartment ?? "");
                da.SelectCommand.Parameters.AddWithValue("@strIndustry", strIndustry ?? "");
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        //重设一条员工的密码
        public transitinfo updatestaff(int nid, string strPassword)
        {
            // The password is stored exactly as passed, and select_staff compares it as plain
            // text, so both sides must use the same form.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = "UPDATE ls_staff SET [密码]=@strPassword WHERE id=@nid";
                myCommand.Parameters.AddWithValue("@nid", nid);
                myCommand.Parameters.AddWithValue("@strPassword", strPassword);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = myCommand.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs updatestaff", exp.Message);
                    trinfo.strException = "修改员工密码异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        //修改
        public transitinfo updatestaff(int nid, string strLoginName, string strTel, string strEmail)
        {
            // Changes only login name, telephone and email; the other columns keep their values.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = "UPDATE ls_staff SET [登录名]=@strLoginName,[电话]=@strTel,[邮箱]=@strEmail WHERE id=@nid";
                myCommand.Parameters.AddWithValue("@nid", nid);
                myCommand.Parameters.AddWithValue("@strLoginName", strLoginName);
                myCommand.Parameters.AddWithValue("@strTel",strTel);
                myCommand.Parameters.AddWithValue("@strEmail", strEmail);
                
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = myCommand.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs updatestaff", exp.Message);
                    trinfo.strException = "修改员工信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        public transitinfo updatestaff(int nid, string strStaffId, string strLoginName, string strCardid, string strStaffName, string strDepartment,string strIndustry, string strPost, string strTel, string strEmail, string strZhuangtai, string strLoginSelect)
        {
            // This overload takes strDepartment before strIndustry, the reverse of the insert
            // method, while the SQL binds by parameter name. Callers must pass values in this
            // method's own order.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = "UPDATE ls_staff SET [证件号]=@strStaffId,[登录名]=@strLoginName,[卡号]=@strCardid,[姓名]=@strStaffName,[主管部门]=@strIndustry,[单位]=@strDepartment,[权限]=@strPost,[电话]=@strTel,[邮箱]=@strEmail,[帐号状态]=@strZhuangtai,[登录选择]=@strLoginSelect WHERE id=@nid";
                myCommand.Parameters.AddWithValue("@nid", nid);
                myCommand.Parameters.AddWithValue("@strStaffId",strStaffId);
                myCommand.Parameters.AddWithValue("@strLoginName", strLoginName);
                myCommand.Parameters.AddWithValue("@strCardid", strCardid);
                myCommand.Parameters.AddWithValue("@strStaffName", strStaffName);
                myCommand.Parameters.AddWithValue("@strIndustry", strIndustry);
                myCommand.Parameters.AddWithValue("@strDepartment", strDepartment);
                myCommand.Parameters.AddWithValue("@strPost", strPost);
                myCommand.Parameters.AddWithValue("@strTel",strTel);
                myCommand.Parameters.AddWithValue("@strEmail", strEmail);
                myCommand.Parameters.AddWithValue("@strZhuangtai", strZhuangtai);
                myCommand.Parameters.AddWithValue("@strLoginSelect", strLoginSelect);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = myCommand.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs updatestaff", exp.Message);
                    trinfo.strException = "修改员工信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        //删除一条员工
        public transitinfo delstaff(int nid)
        {
            // rowsnum is 0 when no row has this id; that case is not an error.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = "DELETE ls_staff WHERE id=@nid";
                myCommand.Parameters.AddWithValue("@nid", nid);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = myCommand.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs delstaff", exp.Message);
                    trinfo.strException = "删除员工信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        //删除指定查询条件的员工
        public transitinfo delstaff(int nIdStar, int nIdEnd, string strStaff)
        {
            // Deletes rows whose id lies between both bounds inclusive and that also match the key
            // search. Example: 10, 20 and "李" remove rows 10 to 20 whose name contains 李 or whose
            // ID or login equals it.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                string strSql_delstaff = "(([证件号]=@strStaff) OR ([登录名]=@strStaff) OR ([姓名] LIKE '%'+@strStaff+'%') )";
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = "DELETE ls_staff  where id>=@nIdStar AND id<=@nIdEnd AND " + strSql_delstaff + " ";
                myCommand.Parameters.AddWithValue("@nIdStar", nIdStar);
                myCommand.Parameters.AddWithValue("@nIdEnd", nIdEnd);
                myCommand.Parameters.AddWithValue("@strStaff", strStaff ?? "");
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = myCommand.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs delstaff", exp.Message);
                    trinfo.strException = "删除员工信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        //插入一条新建的员工
        public transitinfo insstaff(string strStaffId, string strLoginName, string strPassword, string strCardid, string strStaffName, string strIndustry,string strDepartment, string strPost, string strTel, string strEmail, string strStatus, string strLoginSelect)
        {
            // Writes twelve columns; id and [重设密码] are not listed, so their values come from the
            // table definition.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = "INSERT INTO ls_staff ([证件号],[登录名],[密码],[卡号],[姓名],[主管部门],[单位],[权限],[电话],[邮箱],[帐号状态],[登录选择]) VALUES(@strStaffId,@strLoginName,@strPassword,@strCardid,@strStaffName,@industry,@strDepartment,@strPost,@strTel,@strEmail,@strStatus,@strLoginSelect)";
                myCommand.Parameters.AddWithValue("@strStaffId", strStaffId);
                myCommand.Parameters.AddWithValue("@strLoginName", strLoginName);
                myCommand.Parameters.AddWithValue("@strPassword", strPassword);
                myCommand.Parameters.AddWithValue("@strCardid", strCardid);
                myCommand.Parameters.AddWithValue("@strStaffName", strStaffName);
                myCommand.Parameters.AddWithValue("@industry", strIndustry);
                myCommand.Parameters.AddWithValue("@strDepartment", strDepartment);
                myCommand.Parameters.AddWithValue("@strPost", strPost);
                myCommand.Parameters.AddWithValue("@strTel",strTel);
                myCommand.Parameters.AddWithValue("@strEmail", strEmail);
                myCommand.Parameters.AddWithValue("@strStatus", strStatus);
                myCommand.Parameters.AddWithValue("@strLoginSelect", strLoginSelect);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = myCommand.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs insstaff", exp.Message);
                    trinfo.strException = "添加员工信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        //新登录用户--第一次登录
        public logininfo select_staff(string UserName, string Password)
        {
            // errormessage codes: -1 untouched, 0 or 4 correct password, 1 wrong login choice,
            // unknown user or locked account, 2 wrong password, 3 account not in normal state.
            // nException becomes 1 on a database failure.
            logininfo logminfo = new logininfo();
            logminfo.nException = -1;
            logminfo.errormessage = -1;
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                // The name may be either an ID number or a login name. Only exactly one matching
                // row proceeds, so a name that matches two rows, one by each column, is treated
                // like an unknown user.
                myCommand.CommandText = "select * from ls_staff where [证件号]=@managersloginname OR [登录名]=@managersloginname";
                myCommand.CommandType = CommandType.Text;
                myCommand.Parameters.AddWithValue("@managersloginname", UserName);
                SqlDataAdapter myDataAdapter = new SqlDataAdapter();
                myDataAdapter.SelectCommand = myCommand;
                DataSet userDataSet = new DataSet();
                try
                {     //表ls_staff中有则count₌1
                    myDataAdapter.Fill(userDataSet);                    
                }
                catch (Exception exp) {
                    // On a query failure errormessage stays -1, so callers check nException first.
                    logminfo.nException = 1; 
                    exlog.insexception("ls_staffDAO.cs select_staff",exp.Message);
                    return logminfo; 
                }
              //账户存在且状态不为锁定
                if(userDataSet.Tables[0].Rows.Count == 1 && userDataSet.Tables[0].Rows[0]["帐号状态"].ToString() != "锁定")
                {
                    // An account restricted to one login style rejects the other style with code
                    // 1, the same code used for an unknown user.
                    if(userDataSet.Tables[0].Rows[0]["登录选择"].ToString() == "仅登录名登录")//只允许登录名登录
                    {
                        if(userDataSet.Tables[0].Rows[0]["登录名"].ToString() != UserName)//登录名不是用证件登录
                        {
                            logminfo.errormessage = 1;//登录选择错误
                            return logminfo;
                        }
                    }
                    if(userDataSet.Tables[0].Rows[0]["登录选择"].ToString() == "仅证件号登录")//只允许证件号登录
                    {
                        if(userDataSet.Tables[0].Rows[0]["证件号"].ToString() != UserName)//证件号不是用登录名登录
                        {
                            logminfo.errormessage = 1;//登录选择错误
                            return logminfo;                           
                        }
                    }
                    // A state other than 正常 may clear itself. The account's login records are
                    // read, and if the first one is more than 180 minutes old, the account is
                    // reset. Example: login time 09:00 and now 12:30 give 210 minutes, so it is
                    // reset.
                    if(userDataSet.Tables[0].Rows[0]["帐号状态"].ToString() != "正常")//状态为异常或禁用
                    { 
                        dsinfo = stafflogDAO.selectstafflog_Login(userDataSet.Tables[0].Rows[0]["证件号"].ToString());
                        if (dsinfo.strException != null)
                        {
                            logminfo.nException = 1;
                            return logminfo;
                        }
                        // Only the first record returned is used; its order is set by
                        // selectstafflog_Login. With no records the state stays as it is and the
                        // code below reports 3.
                        if (dsinfo.ds.Tables[0].Rows.Count > 0)
                        {
                            string strLogintime = dsinfo.ds.Tables[0].Rows[0]["登录时间"].ToString();
                            // Convert.ToDateTime parses the stored text with the current culture,
                            // and the difference uses local time.
                            TimeSpan ts = System.DateTime.Now - Convert.ToDateTime(strLogintime);
                            if (ts.TotalMinutes > 180 )
                            {
                                // The log state is reset before the staff row. If the second
                                // update fails, the log change remains and the method returns
                                // nException 1.
                                trinfo = stafflogDAO.updatestafflogzhuantai(userDataSet.Tables[0].Rows[0]["证件号"].ToString());
                                if (trinfo.strException != null)
                                {
                                    logminfo.nException = 1;
                                    return logminfo;
                                }
                                trinfo = updatezhuangtai_true(userDataSet.Tables[0].Rows[0]["证件号"].ToString());
                                if (trinfo.strException != null)
                                {
                                    logminfo.nException = 1;
                                    return logminfo;
                                }
                                // Updates the in-memory copy so the check just below sees 正常
                                // without querying again.
                                userDataSet.Tables[0].Rows[0]["帐号状态"] = "正常";
                            }
                        }
                    }
                    if(userDataSet.Tables[0].Rows[0]["帐号状态"].ToString() == "正常")
                    {
                        // Ordinal, case-sensitive comparison of the stored text with the supplied
                        // password.
                        if (userDataSet.Tables[0].Rows[0]["密码"].ToString() == Password)
                        {
                            // Both outcomes mean a correct password: no matching record gives 4,
                            // and one or more gives 0.
                            dsinfo = stafflogDAO.selectstafflog_Login(userDataSet.Tables[0].Rows[0]["证件号"].ToString(), "正确");
                            if (dsinfo.strException != null)
                            {
                                logminfo.nException = 1;
                                return logminfo;
                            }
                            if (dsinfo.ds.Tables[0].Rows.Count == 0)//登录正确，且不再线用户
                                logminfo.errormessage = 4;
                            else
                                logminfo.errormessage = 0;
                        }
                        else//密码错误
                            logminfo.errormessage = 2;
                        // The profile fields are filled for a wrong password too, so callers must
                        // check errormessage before treating them as a logged-in user.
                        logminfo.shenfenzheng = userDataSet.Tables[0].Rows[0]["证件号"].ToString();
                        logminfo.loginname = userDataSet.Tables[0].Rows[0]["登录名"].ToString();
                        logminfo.name = userDataSet.Tables[0].Rows[0]["姓名"].ToString();
                        logminfo.rank = userDataSet.Tables[0].Rows[0]["权限"].ToString();
                        logminfo.industry = userDataSet.Tables[0].Rows[0]["主管部门"].ToString();
                        logminfo.department = userDataSet.Tables[0].Rows[0]["单位"].ToString();
                    }
                    else
                    {
                        // Any state other than 正常 after the 180-minute rule lands here, including
                        // 禁用 and states whose login record is still recent.
                        logminfo.errormessage = 3;//在用或禁用
                    }               
                }
                else
                {
                    // Also reached when the name matches zero rows or more than one.
                    logminfo.errormessage = 1;//用户不存在或状态锁定
                }
                
            }
            return logminfo;
        }
        //修改用户状态
        public transitinfo updatezhuangtai(string UserName)
        {
            // Sets 禁用 on every row whose ID number or login name equals the value. rowsnum is not
            // recorded, so success shows only as a null strException.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandText = "update ls_staff set [帐号状态]='禁用' where [证件号]=@UserName OR [登录名]=@UserName";
                myCommand.CommandType = CommandType.Text;
                myCommand.Parameters.AddWithValue("@UserName",UserName);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    myCommand.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    trinfo.strException = "设置用户状态异常。";
                    exlog.insexception("ls_staffDAO.cs updatezhuangtai", exp.Message);
                    return trinfo;
                }
            }
            return trinfo;
        }

        public transitinfo updatezhuangtai_true(string UserName)
        {
            // select_staff calls this with the ID number when it lifts a non-normal state; every
            // row matching by ID number or login name becomes 正常.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandText = "update ls_staff set [帐号状态]='正常' where [证件号]=@UserName OR [登录名]=@UserName";
                myCommand.CommandType = CommandType.Text;
                myCommand.Parameters.AddWithValue("@UserName", UserName);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    myCommand.ExecuteNonQuery();
                    conn.Close();
                }
                catch (Exception exp)
                {
                    trinfo.strException = "设置用户状态异常。";
                    exlog.insexception("ls_staffDAO.cs updatezhuangtai_true", exp.Message);
                    return trinfo;
                }
            }
            return trinfo;
        }

        //获取行业    所有    主管部门和单位的下拉菜单
        public datasetinfo selectstaff_Department(string strIndustry)
        {
            // Lists each distinct 单位 that occurs under the given 主管部门, for filling a department
            // dropdown.
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandText = "select DISTINCT [单位] from ls_staff where [主管部门] =@strIndustry";
                myCommand.Parameters.AddWithValue("@strIndustry",strIndustry);
                da.SelectCommand = myCommand;//重要
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs selectstaff_Department", exp.Message);
                    dsinfo.strException = "查询单位异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// Builds a WHERE fragment for the condition-based pages and exports. The value "所有" means
        /// no filter for that column. Example: staff "O'Li", department "D1", all others "所有" give
        /// "(([证件号]='O''Li') OR ([登录名]='O''Li') OR ([姓名] LIKE '%O''Li%') ) AND [单位]='D1' ". A null
        /// filter is not "所有", so it adds a test for an empty string.
        /// </summary>
        public string strPage_Conditions(string strStaff, string strIndustry, string strDepartment, string strPost, string strState, string strLoginselect)
        {
            StringBuilder strBuilder = new StringBuilder();
            // strEscape only doubles quotes, so % or _ typed into the staff key still act as LIKE
            // wildcards in the name test.
            strBuilder.Append("(([证件号]='" + strEscape(strStaff) + "') OR ([登录名]='" + strEscape(strStaff) + "') OR ([姓名] LIKE '%" + strEscape(strStaff) + "%') ) ");
            if (strIndustry != "所有")//行业不是所有，根据行业查询
                strBuilder.Append("AND [主管部门]='" + strEscape(strIndustry) + "' ");
            if (strDepartment != "所有")//单位不是所有
                strBuilder.Append("AND [单位]='" + strEscape(strDepartment) + "' ");
            if (strPost != "所有")//权限不是所有
                strBuilder.Append("AND [权限]='" + strEscape(strPost) + "' ");
            if (strState != "所有")//状态不是所有
                strBuilder.Append("AND [帐号状态]='" + strEscape(strState) + "' ");
            if (strLoginselect != "所有")//登录选择不是所有
                strBuilder.Append("AND [登录选择]='" + strEscape(strLoginselect) + "' ");
            return strBuilder.ToString();
        }

        /// <summary>
        /// Returns every matching row for export, taking a strPage_Conditions fragment verbatim.
        /// </summary>
        public datasetinfo select_staff_conditions(string strConditions)
        {
            dsinfo = new datasetinfo();
            string strSql = "select * from [ls_staff] where " + strConditions + " order by id desc";
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);//没找到结果，ds.tables[0].row.count=0
                    // id and [重设密码] are removed from the result. If either column is absent,
                    // Remove throws inside the try and the call reports a query error.
                    ds.Tables[0].Columns.Remove("id");
                    ds.Tables[0].Columns.Remove("重设密码");
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs select_staff_conditions", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        //查询的名字
        public datasetinfo select_staff_name(string strStaffName)
        {
            // Exact full-name match, unlike the LIKE search used elsewhere; it may return several
            // people.
            dsinfo = new datasetinfo();
            string strSql = "select * from [ls_staff] where [姓名]=@strStaffName";
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                da.SelectCommand.Parameters.AddWithValue("@strStaffName", strStaffName ?? "");
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs select_staff_name", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        //查询的名字-单位
        public datasetinfo select_staff_name(string strStaffName, string strDepartment)
        {
            // Name and department must both match exactly.
            dsinfo = new datasetinfo();
            string strSql = "select * from [ls_staff] where [姓名]=@strStaffName AND  [单位]=@strDepartment";//不能用in
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                da.SelectCommand.Parameters.AddWithValue("@strStaffName", strStaffName ?? "");
                da.SelectCommand.Parameters.AddWithValue("@strDepartment", strDepartment ?? "");
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs select_staff_name", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        //查询的名字-单位-主管部门
        public datasetinfo select_staff_name(string strStaffName, string strDepartment, string strIndustry)
        {
            // Name, department and industry must all match exactly.
            dsinfo = new datasetinfo();
            string strSql = "select * from [ls_staff] where [姓名]=@strStaffName AND  [单位]=@strDepartment AND [主管部门]=@strIndustry";
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                da.SelectCommand.Parameters.AddWithValue("@strStaffName", strStaffName ?? "");
                da.SelectCommand.Parameters.AddWithValue("@strDepartment", strDepartment ?? "");
                da.SelectCommand.Parameters.AddWithValue("@strIndustry", strIndustry ?? "");
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs select_staff_name", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        //查询的名字-主管部门
        public datasetinfo select_staff_name_industry(string strStaffName,string strIndustry)
        {
            // Name and industry must both match, with any department.
            dsinfo = new datasetinfo();
            string strSql = "select * from [ls_staff] where [姓名]=@strStaffName AND  [主管部门]=@strIndustry";
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                da.SelectCommand.Parameters.AddWithValue("@strStaffName", strStaffName ?? "");
                da.SelectCommand.Parameters.AddWithValue("@strIndustry", strIndustry ?? "");
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs select_staff_name_industry", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        //修改一条员工的权限
        public transitinfo editstaff_post(string strid, string strPost)
        {
            // The id arrives as a string and is compared with the id column; SQL Server converts
            // the text to a number, so non-numeric text fails and is reported as an error.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = "UPDATE ls_staff SET [权限]=@strPost WHERE id=@strid";
                myCommand.Parameters.AddWithValue("@strid", strid);
                myCommand.Parameters.AddWithValue("@strPost", strPost);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = myCommand.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs editstaff_post", exp.Message);
                    trinfo.strException = "修改员工权限异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        //修改一条员工的账户状态
        public transitinfo editstaff_zhuangtai(string strid, string strZhuangtai)
        {
            // Same string-id handling as editstaff_post; the state text is stored as given, and
            // select_staff only admits accounts whose state is exactly 正常.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = "UPDATE ls_staff SET [帐号状态]=@strZhuangtai WHERE id=@strid";
                myCommand.Parameters.AddWithValue("@strid", strid);
                myCommand.Parameters.AddWithValue("@strZhuangtai", strZhuangtai);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = myCommand.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs editstaff_zhuangtai", exp.Message);
                    trinfo.strException = "修改员工的账号状态异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        //修改一条员工的登录选择
        public transitinfo editstaff_loginSelect(string strid, string strLoginSelect)
        {
            // Same string-id handling. select_staff acts on the stored values 仅登录名登录 and 仅证件号登录;
            // any other value allows both login styles.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = "UPDATE ls_staff SET [登录选择]=@strLoginSelect WHERE id=@strid";
                myCommand.Parameters.AddWithValue("@strid", strid);
                myCommand.Parameters.AddWithValue("@strLoginSelect", strLoginSelect);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = myCommand.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs editstaff_loginSelect", exp.Message);
                    trinfo.strException = "修改员工的登录选择异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        //查询一条员工(用户名、姓名、电话)是否存在，用于重设密码
        public datasetinfo select_staff_Mobile(string strUser, string strUserName, string strMobile)
        {
            // All three values must match one row: user by ID number or login name, plus exact
            // name and telephone. An empty result table means no match.
            dsinfo = new datasetinfo();
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandText = "select * from [ls_staff] where ([证件号]=@strUser OR [登录名]=@strUser) AND [姓名]=@strUserName AND [电话]=@strMobile";
                myCommand.Parameters.AddWithValue("@strUser", strUser);
                myCommand.Parameters.AddWithValue("@strUserName", strUserName);
                myCommand.Parameters.AddWithValue("@strMobile", strMobile);
                da.SelectCommand = myCommand;
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs select_staff_Mobile", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        //修改一条员工的“重设密码”键
        public transitinfo update_loginforgetreset(string user, string forgetkey)
        {
            // Stores the reset key in [重设密码] for every row whose ID number or login name equals
            // user; update_loginpasswd clears it again.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = "UPDATE ls_staff SET [重设密码]=@forgetkey  where [证件号]=@user OR [登录名]=@user ";
                myCommand.Parameters.AddWithValue("@user", user);
                myCommand.Parameters.AddWithValue("@forgetkey", forgetkey);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = myCommand.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs update_loginforgetreset", exp.Message);
                    trinfo.strException = "修改员工重设密码状态异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        public datasetinfo select_login(string strStaff)
        {
            // Uses the same match as the login check but returns every matching row, so callers
            // can see when a name matches more than one person.
            dsinfo = new datasetinfo(); 
            string strSql = "select * from [ls_staff] where [证件号]=@strStaff OR [登录名]=@strStaff ";
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                da.SelectCommand.Parameters.AddWithValue("@strStaff", strStaff ?? "");
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);//没找到结果，ds.tables[0].row.count=0
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs select_login", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
      
        //修改一条员工的“密码”键
        public transitinfo update_loginpasswd(string user, string strPassword)
        {
            // Completes a reset in one statement: it stores the new password, forces 帐号状态 to 正常
            // and clears [重设密码], so a 禁用 or other state is lifted as well.
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = "UPDATE ls_staff SET [密码]=@strPassword ,[帐号状态]='正常',[重设密码]='' where [证件号]=@user OR [登录名]=@user ";
                myCommand.Parameters.AddWithValue("@user",user);
                myCommand.Parameters.AddWithValue("@strPassword", strPassword);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                        conn.Open();
                    trinfo.rowsnum = myCommand.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs update_loginpasswd", exp.Message);
                    trinfo.strException = "修改一条员工密码异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        //查询一条员工(用户名、姓名、邮箱)是否存在，用于重设密码
        public datasetinfo select_staff_Email(string strUser, string strUserName, string strEmail)
        {
            // Email variant of select_staff_Mobile: user, exact name and email must all match one
            // row.
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {

                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand myCommand = conn.CreateCommand();
                myCommand.CommandText = "select * from [ls_staff] where ([证件号]=@strUser OR [登录名]=@strUser) AND [姓名]=@strUserName AND [邮箱]=@strEmail";
               
                myCommand.Parameters.AddWithValue("@strUser",strUser);
                myCommand.Parameters.AddWithValue("@strUserName",strUserName);
                myCommand.Parameters.AddWithValue("@strEmail",strEmail);
                
                da.SelectCommand = myCommand;//重要
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_staffDAO.cs select_staff_Email", exp.Message);
                    dsinfo.strException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        //单引号转义
        private static string strEscape(string str)
        {
            // Null becomes "", and each single quote is doubled so the value stays inside a '…'
            // literal. Example: O'Li becomes O''Li.
            return str == null ? "" : str.Replace("'", "''");
        }
    }
}
