/*
 * Reads and writes rows of the ls_staff table in SQL Server for staff lookups, searches, paged
 * lists, login and account fields, and bulk import. Each method builds its own SqlConnection from
 * the string returned by ConfigstringDAO.DecryptLsString, runs one parameterized command, and
 * disposes the connection when its using block ends. InsStaff is the exception: it chains the
 * class's own SelectId, DuplicateCheck, EditStaf and Ins calls for each imported row. Errors
 * raised while a command runs are caught, logged through Exlog.InsException with a method tag, and
 * then reported through the return value: StrException on a DataSetInfo or TransitInfo, an empty
 * string, false, 0 or -1. Most search filters treat the exact text 所有 as no filter for department,
 * account status and employment status.
 */
using GARTATRO.DAL_SQL;
using LS.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 类 员工信息SQL访问数据库类
    /// </summary>
    public class LSStaffDAO
    {
        /// <summary>
        /// Used only to build the paging clause that the paged GetStaffDepartment overload appends
        /// to its query.
        /// </summary>
        private readonly LSPublicClassDAO LSPCDAO = new LSPublicClassDAO();
        private readonly Mg mg = new Mg();
        /// <summary>
        /// Supplies the connection string, and every method calls DecryptLsString again for each
        /// new connection instead of caching the result.
        /// </summary>
        private readonly LSConfigStringDAO ConfigstringDAO = new LSConfigStringDAO();
        /// <summary>
        /// Shared result holder for write methods. Each write method replaces it with a fresh
        /// TransitInfo before running, and InsStaff reads the one left by EditStaf or Ins to decide
        /// whether a row failed.
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();
        /// <summary>
        /// Shared result holder for read methods. It is reassigned at the start of each call, so a
        /// DataSetInfo already handed to a caller is not modified by later calls on this instance.
        /// </summary>
        private DataSetInfo dsinfo = new DataSetInfo();
        /// <summary>
        /// Error sink for every catch block in the class, which passes it a tag of the form
        /// LSStaffDAO.cs plus the method name, and the exception message.
        /// </summary>
        private readonly LSExceptionDAO Exlog = new LSExceptionDAO();
        /// <summary>
        /// DAO 根据给出的值查询符合条件的User
        /// </summary>
        /// <param name="Unionid"> unionid </param>
        /// <returns>DAO DataSetInfo</returns>
        public DataSetInfo SelectStaffUnIonid(string Unionid)
        {
            // Returns as table 0 of Ds every column of the rows whose [unionid] equals the
            // argument. No match gives an empty table rather than an error.
            dsinfo = new DataSetInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var sda = new SqlDataAdapter();
                var ds = new DataSet();
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select * from ls_staff where [unionid] =@unionid";
                comm.Parameters.AddWithValue("@unionid", Unionid);
                sda.SelectCommand = comm;
                try
                {
                    // Fill opens the closed connection itself and closes it again afterwards,
                    // which is why the adapter-based methods never call Open.
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs SelectStaffUnIonid", ex.Message);
                    // On failure Ds stays unset and StrException carries the message, so callers
                    // must check StrException before reading Ds.
                    dsinfo.StrException = "查询记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// DAO 根据Id查询信息
        /// </summary>
        /// <param name="Id">员工 Id</param>
        /// <returns> DAO DataSetInfo</returns>
        public DataSetInfo GetStaff(string Id)
        {
            // Matches the [id] column, whereas most other single-row lookups here match [人员编号].
            // The id arrives as a string and is bound as a string parameter.
            dsinfo = new DataSetInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var sda = new SqlDataAdapter();
                var ds = new DataSet();
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select * from ls_staff where id =@id";
                comm.Parameters.AddWithValue("@id", Id);
                sda.SelectCommand = comm;
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs GetStaff", ex.Message);
                    dsinfo.StrException = "查询记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// DAO 根据员工编号查询信息
        /// </summary>
        /// <param name="StaffId"> 员工编号 </param>
        /// <returns> DAO DataSetInfo </returns>
        public DataSetInfo GetStaffStaffId(string StaffId)
        {
            // Same pattern as GetStaff(Id) but keyed on [人员编号]. That staff number is also the key
            // used by GetPsd, GetTel, UpStaffPsd and the other per-staff lookups.
            dsinfo = new DataSetInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var sda = new SqlDataAdapter();
                var ds = new DataSet();
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select * from ls_staff where [人员编号] =@strZhengjian";
                comm.Parameters.AddWithValue("@strZhengjian", StaffId);
                sda.SelectCommand = comm;
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs GetStaffStaffId", ex.Message);
                    dsinfo.StrException = "查询记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// DAO 根据员工编号查询该员工密码
        /// </summary>
        /// <param name="StaffId">员工编号</param>
        /// <returns> string 员工编号的密码</returns>
        public string GetPsd(string StaffId)
        {
            // Returns the stored [密码] text for a staff number. It returns an empty string when no
            // row matches, when the column is NULL, or when the query fails, and the caller cannot
            // tell these cases apart.
            string passWord = string.Empty;
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select 密码 from ls_staff where [人员编号] =@strZhengjian";
                comm.Parameters.AddWithValue("@strZhengjian", StaffId);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    // ExecuteScalar yields null when no row matches and DBNull.Value for a NULL
                    // column. DBNull.ToString() is empty, so both cases leave the result as an
                    // empty string.
                    object obj = comm.ExecuteScalar();
                    if (obj != null)
                    {
                        passWord = obj.ToString();
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs GetPsd", ex.Message);
                    return passWord;
                }
            }
            return passWord;
        }
        /// <summary>
        /// DAO 根据编号查询员工重设密码的值
        /// </summary>
        /// <param name="StaffId">员工编号</param>
        /// <returns>string 重设密码的值</returns>
        public string GetPsdTag(string StaffId)
        {
            // Reads the [重设密码] marker for a staff number. Ins writes '0' there for every new row,
            // and UpStaffPsd and UpdateForget overwrite it later.
            string Tag = string.Empty;
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select [重设密码] from ls_staff where [人员编号] =@Zhengjian";
                comm.Parameters.AddWithValue("@Zhengjian", StaffId);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    object obj = comm.ExecuteScalar();
                    if (obj != null)
                    {
                        Tag = obj.ToString();
                    }
                }
                catch (Exception ex)
                {
                    // Unlike GetPsd, this catch does not return early, but the outcome is the
                    // same: Tag still holds its initial empty string.
                    Exlog.InsException("LSStaffDAO.cs GetPsdTag", ex.Message);
                }
            }
            return Tag;
        }
        /// <summary>
        /// DAO 根据查询条件得到人员编号
        /// </summary>
        /// <param name="Staff">人员编号 登录名 手机号 邮箱</param>
        /// <returns>员工编号</returns>
        public string GetStaffId(string Staff)
        {
            // Resolves any one of staff number, login name, phone or email to the row's [人员编号] by
            // binding the same input to all four parameters. Example: passing a value stored in
            // some row's [电话] returns that row's staff number.
            string StaffId = string.Empty;
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select [人员编号] from ls_staff where [人员编号] =@StaffId OR [登录名]=@LoginName OR [电话]=@Tel OR [邮箱]=@Email";
                comm.Parameters.AddWithValue("@StaffId", Staff);
                comm.Parameters.AddWithValue("@LoginName", Staff);
                comm.Parameters.AddWithValue("@Tel", Staff);
                comm.Parameters.AddWithValue("@Email", Staff);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    // When several rows match, for instance one row's login name equals another
                    // row's phone, ExecuteScalar takes the first row returned. With no order by,
                    // the query does not fix which row that is.
                    object obj = comm.ExecuteScalar();
                    if (obj != null)
                    {
                        StaffId = obj.ToString();
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs GetStaffId", ex.Message);
                }
            }
            return StaffId;
        }
        /// <summary>
        /// DAO 根据人员编号查询员工Openid
        /// </summary>
        /// <param name="StaffId"> 员工ID </param>
        /// <returns> string Openid</returns>
        public string GetOpenId(string StaffId)
        {
            // Returns [openid] for a staff number, the column that UpdateOpenid writes. It falls
            // back to an empty string for no match, a NULL value or a failed query.
            string openid = string.Empty;
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select openid from ls_staff where [人员编号] =@strZhengjian";
                comm.Parameters.AddWithValue("@strZhengjian", StaffId);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    object obj = comm.ExecuteScalar();
                    if (obj != null)
                    {
                        openid = obj.ToString();
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs GetOpenId", ex.Message);
                    return openid;
                }
            }
            return openid;
        }
        /// <summary>
        /// DAO 根据人员编号查询员工电话
        /// </summary>
        /// <param name="StaffId">员工Id</param>
        /// <returns>string tel</returns>
        public string GetTel(string StaffId)
        {
            // Returns [电话] for a staff number, with the same empty-string fallbacks as GetOpenId.
            string tel = string.Empty;
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select 电话 from ls_staff where [人员编号] =@strZhengjian";
                comm.Parameters.AddWithValue("@strZhengjian", StaffId);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    object obj = comm.ExecuteScalar();
                    if (obj != null)
                    {
                        tel = obj.ToString();
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs GetTel", ex.Message);
                    return tel;
                }
            }
            return tel;
        }
        /// <summary>
        /// DAO 获取数据库的记录,按照ID 排列
        /// </summary>
        /// <returns>DAO DataSetInfo</returns>
        public DataSetInfo GetStaff()
        {
            // Returns every row of ls_staff with all columns, ascending by id. There is no paging,
            // so the DataSet grows with the table.
            dsinfo = new DataSetInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var sda = new SqlDataAdapter();
                var ds = new DataSet();
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select * from ls_staff  order by id ";
                sda.SelectCommand = comm;
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    // This log tag is identical to the one in GetStaff(Id), so entries from the
                    // two overloads look the same in the exception log.
                    Exlog.InsException("LSStaffDAO.cs GetStaff", ex.Message);
                    dsinfo.StrException = "查询记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// DAO 根据查询条件返回员工信息
        /// </summary>
        /// <param name="Staff">人员编号 登录名 智能卡 姓名</param>
        /// <returns>DAO DataSetInfo</returns>
        public DataSetInfo GetStaffA(string Staff)
        {
            // Searches by exact staff number, login name or card ([智能卡]), or by a name that
            // contains the text, with the highest id first. Only the eleven listed columns come
            // back, so [密码], [重设密码], [unionid], [openid] and [wxopenid] are not included.
            dsinfo = new DataSetInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select [id],[人员编号],[登录名],[智能卡],[姓名],[所属机构],[权限],[电话],[邮箱],[帐号状态],[在职状态] from [ls_staff] where [人员编号]=@staff OR [登录名]=@staff OR [智能卡]=@staff OR [姓名] LIKE @staffname order by id desc";
                comm.Parameters.AddWithValue("@staff", Staff);
                // The name parameter is wrapped in % on both sides, so 'abc' matches any name
                // containing abc. An empty Staff becomes '%%', which matches every row with a
                // non-NULL name, and any % or _ in the input keeps its LIKE meaning.
                comm.Parameters.AddWithValue("@staffname", "%" + Staff + "%");
                var sda = new SqlDataAdapter { SelectCommand = comm };
                var ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs GetStaffA", ex.Message);
                    dsinfo.StrException = "查询记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// DAO 根据员工工号查询该员工的信息，管理员功能模块的选择
        /// </summary>
        /// <param name="Staff">员工工号</param>
        /// <returns>DAO DataSetInfo</returns>
        public DataSetInfo SelectStaff(string Staff)
        {
            // Matches one value against staff number, phone, card or email, whereas GetStaffA uses
            // login name and a name LIKE. It returns the same eleven columns in no fixed order.
            dsinfo = new DataSetInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select [id],[人员编号],[登录名],[智能卡],[姓名],[所属机构],[权限],[电话],[邮箱],[帐号状态],[在职状态] from [ls_staff] where [人员编号]=@staffid OR [电话]=@staffid OR [智能卡]=@staffid OR [邮箱]=@staffid";
                comm.Parameters.AddWithValue("@staffid", Staff);
                var sda = new SqlDataAdapter { SelectCommand = comm };
                var ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs SelectStaff", ex.Message);
                    dsinfo.StrException = "查询记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// DAO 根据所属机构和查询条件查询员工信息
        /// </summary>
        /// <param name="Staff">员工</param>
        /// <param name="Department">所属机构</param>
        /// <returns>DAO DataSetInfo</returns>
        public DataSetInfo GetStaff(string Department, string Staff)
        {
            // The department condition is added only when Department is not exactly 所有, using an
            // ordinal comparison. Passing 所有 therefore searches all departments, and '所有 ' with a
            // trailing space would not.
            string strDep = string.Empty;
            if (!string.Equals(Department, "所有", StringComparison.Ordinal))
            {
                strDep = " AND [所属机构]=@department ";
            }
            dsinfo = new DataSetInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                // The text is assembled as the parenthesised OR group, then the optional
                // department condition, then the order by. The parentheses keep the department AND
                // applied to all four alternatives instead of only to the LIKE.
                comm.CommandText = "select [id],[人员编号],[登录名],[智能卡],[姓名],[所属机构],[权限],[电话],[邮箱],[帐号状态],[在职状态] from [ls_staff] where ([人员编号]=@staffid OR [登录名]=@staffid OR [智能卡]=@staffid OR [姓名] LIKE @staffname) " + strDep + " order by id desc";
                comm.Parameters.AddWithValue("@staffid", Staff);
                comm.Parameters.AddWithValue("@staffname", "%" + Staff + "%");
                // @department is added even when strDep is empty. It is then sent with the command
                // but nothing in the statement refers to it.
                comm.Parameters.AddWithValue("@department", Department);
                var sda = new SqlDataAdapter { SelectCommand = comm };
                var ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs GetStaff", ex.Message);
                    dsinfo.StrException = "查询记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// DAO 根据查询条件返回员工信息
        /// </summary>
        /// <param name="Staff">人员ID或者员工登录名</param>
        /// <returns>DAO DataSetInfo</returns>
        public DataSetInfo GetLogin(string Staff)
        {
            // Returns the full row, password column included, for a value equal to either the
            // staff number or the login name. If one user's login name equals another user's staff
            // number, both rows come back.
            dsinfo = new DataSetInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select * from [ls_staff] where [人员编号]=@staffid OR [登录名]=@staffid";
                comm.Parameters.AddWithValue("@staffid", Staff);
                var sda = new SqlDataAdapter { SelectCommand = comm };
                var ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs GetLogin", ex.Message);
                    dsinfo.StrException = "查询记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// DAO 根据所属机构查询员工信息
        /// </summary>
        /// <param name="Department">所属机构</param>
        /// <returns>DAO DataSetInfo</returns>
        public DataSetInfo GetStaffDepartment(string Department)
        {
            // Lists every row whose [所属机构] equals Department exactly, ascending by id. Here 所有
            // gets no special treatment and would match only a department stored under that text.
            dsinfo = new DataSetInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var sda = new SqlDataAdapter();
                var ds = new DataSet();
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select * from [ls_staff] WHERE [所属机构]=@department order by id";
                comm.Parameters.AddWithValue("@department", Department);
                sda.SelectCommand = comm;
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs GetStaffDepartment", ex.Message);
                    dsinfo.StrException = "查询记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// DAO 据所属机构和查询条件的分页查询
        /// </summary>
        /// <param name="Staff">员工</param>
        /// <param name="Department">所属机构</param>
        /// <param name="PageNum">页数</param>
        /// <param name="PageRows">显示行数</param>
        /// <returns> DAO DataSetInfo</returns>
        public DataSetInfo GetStaffDepartment(string Staff, string Department, int PageNum, int PageRows)
        {
            // Paged form of the department search. It uses the same 所有 rule and OR group as
            // GetStaff(Department, Staff) but returns all columns, with the highest id first.
            string strDep = string.Empty;
            if (!string.Equals(Department, "所有", StringComparison.Ordinal))
            {
                strDep = " AND [所属机构]=@department ";
            }
            dsinfo = new DataSetInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var sda = new SqlDataAdapter();
                var ds = new DataSet();
                var comm = sqlconn.CreateCommand();
                // The string from LSPCDAO.Paging is appended directly after the order by, with
                // PageNum and PageRows passed to it unchanged, so its text has to be valid SQL in
                // that position. RowsDepartment applies the same WHERE conditions and can supply
                // the matching total.
                comm.CommandText = "select * from [ls_staff] where ([人员编号]=@staffid OR [登录名]=@staffid OR [智能卡]=@staffid OR [姓名] LIKE @staff) " + strDep + " order by id desc" + LSPCDAO.Paging(PageNum, PageRows);
                comm.Parameters.AddWithValue("@department", Department);
                comm.Parameters.AddWithValue("@staffid", Staff);
                comm.Parameters.AddWithValue("@staff", "%" + Staff + "%");
                sda.SelectCommand = comm;
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs GetStaffDepartment", ex.Message);
                    dsinfo.StrException = "查询记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// DAO 员工信息查询模块查询记录
        /// </summary>
        /// <param name="Department">部门</param>
        /// <param name="Post">权限</param>
        /// <param name="State">帐号状态</param>
        /// <param name="Loginselect">在职状态</param>
        /// <returns>DAO DataSetInfo</returns>
        public DataSetInfo Select(string Department, string Post, string State, string Loginselect)
        {
            // Builds the WHERE text from pieces that each end in ' AND '. [权限] is always included,
            // so Post is never treated as 所有, while account status, employment status and
            // department are added only when their argument is not 所有.
            var build = new StringBuilder();
            build.Append("[权限]=@post AND ");
            if (!string.Equals(State, "所有", StringComparison.Ordinal))
            {
                build.Append("[帐号状态]=@state AND ");
            }
            if (!string.Equals(Loginselect, "所有", StringComparison.Ordinal))
            {
                build.Append("[在职状态]=@loginselect AND ");
            }
            if (!string.Equals(Department, "所有", StringComparison.Ordinal))
            {
                build.Append("[所属机构]=@department AND ");
            }
            dsinfo = new DataSetInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                // Substring drops the last four characters 'AND ', leaving the final condition
                // followed by a space. Example: State=正常 with Loginselect and Department 所有 builds
                // '[权限]=@post AND [帐号状态]=@state AND ', which is trimmed to '[权限]=@post AND
                // [帐号状态]=@state '.
                var sda = new SqlDataAdapter("select [id],[人员编号],[登录名],[智能卡],[姓名],[所属机构],[权限],[电话],[邮箱],[帐号状态],[在职状态] from [ls_staff] where " + build.ToString().Substring(0, build.Length - 4) + " order by id ", sqlconn);
                // All four parameters are added whether or not their condition was kept, and null
                // arguments are sent as DBNull. Under SQL Server's default ANSI_NULLS setting a
                // comparison with NULL matches nothing, so a null Post yields an empty result.
                sda.SelectCommand.Parameters.AddWithValue("@post", (object)Post ?? DBNull.Value);
                sda.SelectCommand.Parameters.AddWithValue("@state", (object)State ?? DBNull.Value);
                sda.SelectCommand.Parameters.AddWithValue("@loginselect", (object)Loginselect ?? DBNull.Value);
                sda.SelectCommand.Parameters.AddWithValue("@department", (object)Department ?? DBNull.Value);
                var ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs Select", ex.Message);
                    dsinfo.StrException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// DAO 员工信息分页查询模块查询记录
        /// </summary>
        /// <param name="Star">起始行数</param>
        /// <param name="PageRows">显示行</param>
        /// <param name="Department">部门</param>
        /// <param name="Post">权限</param>
        /// <param name="State">帐号状态</param>
        /// <param name="Loginselect">在职状态</param>
        /// <returns>DAO DataSetInfo</returns>
        public DataSetInfo Select(int Star, int PageRows, string Department, string Post, string State, string Loginselect)
        {
            // Uses the same WHERE building as Select. The untrimmed text, still ending in 'AND ',
            // is used in the outer query so the NOT IN condition can follow it directly.
            var build = new StringBuilder();
            build.Append("[权限]=@post AND ");
            if (!string.Equals(State, "所有", StringComparison.Ordinal))
            {
                build.Append("[帐号状态]=@state AND ");
            }
            if (!string.Equals(Loginselect, "所有", StringComparison.Ordinal))
            {
                build.Append("[在职状态]=@loginselect AND ");
            }
            if (!string.Equals(Department, "所有", StringComparison.Ordinal))
            {
                build.Append("[所属机构]=@department AND ");
            }
            dsinfo = new DataSetInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                // Skip-and-take paging: the inner query picks the first Star ids in descending
                // order under the same conditions, and the outer query takes the next PageRows
                // rows not among them. Example: Star=20 and PageRows=10 return matches 21 to 30,
                // highest id first. Star is a row offset, and a negative value in either TOP makes
                // the statement fail into the catch.
                comm.CommandText = "select TOP " + PageRows.ToString() + " * from ls_staff WHERE "
                    + build.ToString() + " ( id not in (select TOP " + Star.ToString() + " id from ls_staff where " + build.ToString().Substring(0, build.Length - 4) + " Order by id desc)) order by id desc";
                comm.Parameters.AddWithValue("@post", (object)Post ?? DBNull.Value);
                comm.Parameters.AddWithValue("@state", (object)State ?? DBNull.Value);
                comm.Parameters.AddWithValue("@loginselect", (object)Loginselect ?? DBNull.Value);
                comm.Parameters.AddWithValue("@department", (object)Department ?? DBNull.Value);
                var sda = new SqlDataAdapter { SelectCommand = comm };
                var ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs Select", ex.Message);
                    dsinfo.StrException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// DAO 根据员工的智能卡信息查询该员工信息
        /// </summary>
        /// <param name="StaffCardId">员工智能卡信息</param>
        /// <returns>DAO DataSetInfo</returns>
        public DataSetInfo SelectCardId(string StaffCardId)
        {
            // Exact match on [智能卡], returning full rows. The parameter is named @staffname but
            // carries the card value.
            dsinfo = new DataSetInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select * from [ls_staff] where [智能卡]=@staffname";
                comm.Parameters.AddWithValue("@staffname", StaffCardId);
                var sda = new SqlDataAdapter { SelectCommand = comm };
                var ds = new DataSet();
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs SelectCardId", ex.Message);
                    dsinfo.StrException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// DAO 根据员工的电话号码查询该员工信息
        /// </summary>
        /// <param name="Mobile">员工手机号</param>
        /// <returns>DAO DataSetInfo</returns>
        public DataSetInfo SelectMobile(string Mobile)
        {
            // Exact match on [电话], returning full rows. No trimming or normalization is applied,
            // so ' 123' and '123' count as different values.
            dsinfo = new DataSetInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var sda = new SqlDataAdapter();
                var ds = new DataSet();
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select * from [ls_staff] where [电话]=@strMobile";
                comm.Parameters.AddWithValue("@strMobile", Mobile);
                sda.SelectCommand = comm;
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs SelectMobile", ex.Message);
                    dsinfo.StrException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// DAO 根据员工的邮箱信息查询该员工信息
        /// </summary>
        /// <param name="Email">员工邮箱</param>
        /// <returns>DAO DataSetInfo</returns>
        public DataSetInfo SelectEmail(string Email)
        {
            // Exact match on [邮箱], returning full rows. Whether letter case matters depends on the
            // column's collation in SQL Server, not on this code.
            dsinfo = new DataSetInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var sda = new SqlDataAdapter();
                var ds = new DataSet();
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select * from [ls_staff] where [邮箱]=@strEmail";
                comm.Parameters.AddWithValue("@strEmail", Email);
                sda.SelectCommand = comm;
                try
                {
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs SelectEmail", ex.Message);
                    dsinfo.StrException = "查询员工异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        #region SelectStaffId 返回员工编号Array
        /// <summary>
        /// DAO 查询员工的员工编号返回Array
        /// </summary>
        /// <returns>string Array</returns>
        public string[] SelectStaffId()
        {
            // Starts as null so that, after the using block, a failed query can be detected and
            // replaced with an empty array.
            string[] staffid = null;
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var sda = new SqlDataAdapter();
                var ds = new DataSet();
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select [人员编号] from ls_staff";
                sda.SelectCommand = comm;
                try
                {
                    sda.Fill(ds);
                    // Field<string> gives null for a NULL [人员编号], so the array can contain null
                    // entries. With no order by, the row order is whatever SQL Server returns.
                    staffid = ds.Tables[0].AsEnumerable().Select(d => d.Field<string>("人员编号")).ToArray();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs SelectStaffId", ex.Message);
                }
            }
            // Guarantees a non-null result, but a failed query then looks the same as an empty
            // table.
            if (staffid == null)
            {
                staffid = new string[0];
            }
            return staffid;
        }
        #endregion
        /// <summary>
        /// DAO 查询最后的ID
        /// </summary>
        /// <returns>string Id</returns>
        public string SelectMaxId()
        {
            // Orders by id but returns the [人员编号] of the row with the highest id, not the id
            // itself. An empty table or a failure gives an empty string.
            string staffid = string.Empty;
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select TOP 1 [人员编号] from ls_staff order by id desc";
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    object obj = comm.ExecuteScalar();
                    if (obj != null)
                    {
                        staffid = obj.ToString();
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs SelectMaxId", ex.Message);
                }
            }
            return staffid;
        }
        /// <summary>
        /// DAO 根据人员编号更新员工一体通Unionid
        /// </summary>
        /// <param name="StaffId">员工ID</param>
        /// <param name="Unionid">Unionid</param>
        /// <returns>Exception</returns>
        public TransitInfo UpdateUnIonid(string StaffId, string Unionid)
        {
            // Sets [unionid] on every row with this staff number. The affected row count is not
            // stored in SuccessRows here, so an unknown staff number still returns with no
            // StrException.
            trinfo = new TransitInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "update ls_staff set [unionid]=@unionid where [人员编号]=@StaffId";
                comm.CommandType = CommandType.Text;
                comm.Parameters.AddWithValue("@StaffId", StaffId);
                comm.Parameters.AddWithValue("@unionid", Unionid);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    trinfo.StrException = "更新开放平台unionid异常。";
                    Exlog.InsException("LSStaffDAO.cs UpdateUnIonid", ex.Message);
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// DAO 根据员工编号 更新员工微信Openid
        /// </summary>
        /// <param name="StaffId">员工Id</param>
        /// <param name="Openid">微信Openid</param>
        /// <returns>TransitInfo</returns>
        public TransitInfo UpdateOpenid(string StaffId, string Openid)
        {
            // Same shape as UpdateUnIonid but for [openid]. This one records the affected row
            // count, so a caller sees 0 when the staff number does not exist.
            trinfo = new TransitInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "update ls_staff set [openid]=@openid where [人员编号]=@staffid";
                comm.CommandType = CommandType.Text;
                comm.Parameters.AddWithValue("@staffid", StaffId);
                comm.Parameters.AddWithValue("@openid", Openid);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    trinfo.SuccessRows = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    trinfo.StrException = "更新公众平台openid异常。";
                    Exlog.InsException("LSStaffDAO.cs UpdateOpenid", ex.Message);
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// DAO 根据人员编号查询员工Id
        /// </summary>
        /// <param name="StaffId">员工编号</param>
        /// <returns>string 员工Id</returns>
        public string SelectId(string StaffId)
        {
            // Maps a staff number to its [id]. InsStaff treats a non-empty result as an existing
            // row to update; a failed lookup also returns empty and so sends that row down the
            // insert path.
            string id = string.Empty;
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select id from ls_staff where [人员编号]=@staffid";
                comm.Parameters.AddWithValue("@staffid", StaffId);
                comm.CommandType = CommandType.Text;
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    object obj = comm.ExecuteScalar();
                    if (obj != null)
                    {
                        id = obj.ToString();
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs SelectId", ex.Message);
                    return id;
                }
            }
            return id;
        }
        /// <summary>
        /// DAO 返回数据库的连接结果
        /// </summary>
        /// <returns> 查询的行数</returns>
        public int StaffConn()
        {
            // Runs count(*) on ls_staff. It returns 0 both for an empty table and for any failure
            // to open or query, so only a positive value proves the connection works.
            int RowNum = 0;
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select count(*) from ls_staff";
                comm.CommandType = CommandType.Text;
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    object obj = comm.ExecuteScalar();
                    if (obj != null)
                    {
                        RowNum = Convert.ToInt32(obj, mg.Cu());
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs StaffConn", ex.Message);
                    return 0;
                }
            }
            return RowNum;
        }
        #region GetRows 获取查询行数
        /// <summary>
        /// DAO 获取查询的记录行数 
        /// </summary>
        /// <param name="Department">部门</param>
        /// <param name="Post">权限</param>
        /// <param name="State">帐号状态</param>
        /// <param name="Loginselect">在职状态</param>
        /// <returns>int 记录行数</returns>
        public int GetRows(string Department, string Post, string State, string Loginselect)
        {
            // Count companion to the two Select overloads. Its WHERE text is built by identical
            // rules, so the result is the number of rows the paged Select pages through.
            var build = new StringBuilder();
            build.Append("[权限]=@post AND ");
            if (!string.Equals(State, "所有", StringComparison.Ordinal))
            {
                build.Append("[帐号状态]=@state AND ");
            }
            if (!string.Equals(Loginselect, "所有", StringComparison.Ordinal))
            {
                build.Append("[在职状态]=@loginselect AND ");
            }
            if (!string.Equals(Department, "所有", StringComparison.Ordinal))
            {
                build.Append("[所属机构]=@department AND ");
            }
            int rowscount = 0;
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                // Uses the same trailing 'AND ' trim as Select. With every optional filter set to
                // 所有 the statement becomes 'select count(*) from ls_staff WHERE [权限]=@post '.
                comm.CommandText = "select count(*) from ls_staff WHERE " + build.ToString().Substring(0, build.Length - 4);
                comm.Parameters.AddWithValue("@post", (object)Post ?? DBNull.Value);
                comm.Parameters.AddWithValue("@state", (object)State ?? DBNull.Value);
                comm.Parameters.AddWithValue("@loginselect", (object)Loginselect ?? DBNull.Value);
                comm.Parameters.AddWithValue("@department", (object)Department ?? DBNull.Value);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    object obj = comm.ExecuteScalar();
                    if (obj != null)
                    {
                        rowscount = Convert.ToInt32(obj, mg.Cu());
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs GetRows", ex.Message);
                    return rowscount;
                }
            }
            return rowscount;
        }
        #endregion
        /// <summary>
        /// DAO 数据库查重
        /// </summary>
        /// <param name="Str">字符串 人员编号 登录名 智能卡 电话 邮箱</param>
        /// <returns>int 重复数 -1异常</returns>
        #region DuplicateCheck 数据库查重
        //数据库查重程序
        public int DuplicateCheck(string Str)
        {
            // Counts rows where the value appears in any of seven identity columns, so a login
            // name equal to someone's phone or openid counts as a duplicate. It returns -1 when
            // the query fails, and InsStaff tests only for values above zero, so -1 adds no error
            // text there.
            int count = 0;
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select count(*) from ls_staff where [人员编号]=@str OR [登录名]=@str OR [智能卡]=@str OR [电话]=@str OR [邮箱]=@str OR [unionid]=@str OR [openid]=@str";
                comm.Parameters.AddWithValue("@str", Str);
                comm.CommandType = CommandType.Text;
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    object obj = comm.ExecuteScalar();
                    if (obj != null)
                    {
                        count = Convert.ToInt32(obj, mg.Cu());
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs DuplicateCheck", ex.Message);
                    return -1;
                }
            }
            return count;
        }
        // 重载函数
        public int DuplicateCheck(string Str, string Id)
        {
            // Same count as the first overload but excludes the row whose [id] equals Id, so an
            // edited record is not reported as duplicating its own values. Example: for a row with
            // id 5 holding phone X, checking (X, '5') returns 0 unless another row also holds X.
            int count = 0;
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select count(*) from ls_staff where id!=@id AND ([人员编号]=@str OR [登录名]=@str OR [智能卡]=@str OR [电话]=@str OR [邮箱]=@str OR [unionid]=@str OR [openid]=@str)";
                comm.Parameters.AddWithValue("@str", Str);
                comm.Parameters.AddWithValue("@id", Id);
                comm.CommandType = CommandType.Text;
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    object obj = comm.ExecuteScalar();
                    if (obj != null)
                    {
                        count = Convert.ToInt32(obj, mg.Cu());
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs DuplicateCheck", ex.Message);
                    return -1;
                }
            }
            return count;
        }
        #endregion
        /// <summary>
        /// DAO 判断 该记录是否存在
        /// </summary>
        /// <param name="Staff">人员编号 登录名 智能卡 姓名</param>
        /// <param name="Department">所属机构</param>
        /// <returns>bool 存在return true 不存在retrun false</returns>
        public bool ExistValue(string Staff, string Department)
        {
            // Unlike the other search methods, the department filter is skipped only for a null,
            // empty or whitespace Department. The text 所有 is compared literally here.
            string strDep = string.Empty;
            if (!string.IsNullOrWhiteSpace(Department))
            {
                strDep = " AND [所属机构]=@department ";
            }
            var exists = false;
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select count(*) from ls_staff where ([人员编号]=@staffid OR [登录名]=@staffid OR [智能卡]=@staffid OR [姓名] LIKE @staff) " + strDep;
                comm.Parameters.AddWithValue("@staffid", Staff);
                comm.Parameters.AddWithValue("@staff", "%" + Staff + "%");
                // A null Department is converted to DBNull so the parameter can always be added,
                // even when strDep leaves it unused.
                comm.Parameters.AddWithValue("@department", (object)Department ?? DBNull.Value);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    object obj = comm.ExecuteScalar();
                    // Any count above zero means true. Because the name is matched with LIKE, a
                    // fragment of a name is enough to report that the record exists.
                    if (obj != null && Convert.ToInt32(obj, mg.Cu()) > 0)
                    {
                        exists = true;
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs ExistValue", ex.Message);
                    return exists;
                }
            }
            return exists;
        }
        /// <summary>
        /// Imports the staff rows of table 'all' in Ds: rows whose [人员编号] already exists are
        /// updated, other rows are inserted, and rows that fail a check or the insert are
        /// collected. Ds is changed in place, and on normal completion it holds only the failed
        /// rows under the name 'all', with their reasons in [错误提示]. Ds must contain table 'all'
        /// with a [人员编号] column, because these accesses sit outside any try block.
        /// </summary>
        public DataSetInfo InsStaff(DataSet Ds)
        {
            dsinfo = new DataSetInfo();
            // Defaults for optional import columns. A column missing from the table leaves its
            // default for every row, because column presence belongs to the table rather than to
            // individual rows.
            string strLoginName = "";
            string strCardid = "";
            // Newly imported staff get [权限] 无 and [在职状态] 在职, and the Ins call below fixes [帐号状态]
            // to 正常.
            string strPost = "无";
            string strTel = "";
            string strEmail = "";
            string strLoginSelect = "在职";
            // The reason column is added before Clone so the error table inherits it. Adding a
            // column whose name already exists throws, so Ds must not already contain [错误提示].
            Ds.Tables["all"].Columns.Add("错误提示");
            var build = new StringBuilder();
            // Clone copies the schema only, giving an empty table with the same columns into which
            // failed rows are copied by ImportRow.
            DataTable ErrorTable = Ds.Tables["all"].Clone();
            for (int n = 0; n < Ds.Tables["all"].Rows.Count; n++)
            {
                // build is reused for each row and is cleared here so the previous row's SET list
                // does not carry over.
                build.Clear();
                // A non-empty id means this staff number is already in ls_staff, which selects the
                // update branch below.
                string SelectId = this.SelectId(Ds.Tables["all"].Rows[n]["人员编号"].ToString());
                if (SelectId != string.Empty)
                {
                    // Each optional column is checked only when it exists and its cell holds
                    // non-whitespace text, using the overload that ignores this row's own id.
                    // Reasons are appended, so one row can collect several, such as '登录名有重复 电话有重复
                    // '.
                    if (Ds.Tables["all"].Columns.Contains("登录名") && !string.IsNullOrWhiteSpace(Ds.Tables["all"].Rows[n]["登录名"].ToString()))
                    {
                        if (this.DuplicateCheck(Ds.Tables["all"].Rows[n]["登录名"].ToString(), SelectId) > 0)
                        {
                            Ds.Tables["all"].Rows[n]["错误提示"] = Ds.Tables["all"].Rows[n]["错误提示"].ToString() + "登录名有重复 ";
                        }
                    }
                    if (Ds.Tables["all"].Columns.Contains("智能卡") && !string.IsNullOrWhiteSpace(Ds.Tables["all"].Rows[n]["智能卡"].ToString()))
                    {
                        if (this.DuplicateCheck(Ds.Tables["all"].Rows[n]["智能卡"].ToString(), SelectId) > 0)
                        {
                            Ds.Tables["all"].Rows[n]["错误提示"] = Ds.Tables["all"].Rows[n]["错误提示"].ToString() + "智能卡有重复 ";
                        }
                    }
                    if (Ds.Tables["all"].Columns.Contains("电话") && !string.IsNullOrWhiteSpace(Ds.Tables["all"].Rows[n]["电话"].ToString()))
                    {
                        if (this.DuplicateCheck(Ds.Tables["all"].Rows[n]["电话"].ToString(), SelectId) > 0)
                        {
                            Ds.Tables["all"].Rows[n]["错误提示"] = Ds.Tables["all"].Rows[n]["错误提示"].ToString() + "电话有重复 ";
                        }
                    }
                    if (Ds.Tables["all"].Columns.Contains("邮箱") && !string.IsNullOrWhiteSpace(Ds.Tables["all"].Rows[n]["邮箱"].ToString()))
                    {
                        if (this.DuplicateCheck(Ds.Tables["all"].Rows[n]["邮箱"].ToString(), SelectId) > 0)
                        {
                            Ds.Tables["all"].Rows[n]["错误提示"] = Ds.Tables["all"].Rows[n]["错误提示"].ToString() + "邮箱有重复 ";
                        }
                    }
                    // Trim removes the trailing space left by each appended reason, so any
                    // remaining text means the row failed.
                    if (Ds.Tables["all"].Rows[n]["错误提示"].ToString().Trim().Length > 0)
                    {
                        ErrorTable.ImportRow(Ds.Tables["all"].Rows[n]);
                    }
                    else
                    {
                        var values = new List<SqlParameter>();
                        // The SET list always includes [人员编号], written back with the same value it
                        // was found by, plus each listed column that exists in the table. Example:
                        // columns 人员编号, 姓名 and 电话 give '[人员编号]=@col0,[姓名]=@col1,[电话]=@col2' with
                        // three matching parameters.
                        foreach (string column in new[] { "人员编号", "登录名", "智能卡", "密码", "姓名", "所属机构", "电话", "邮箱" })
                        {
                            if (column == "人员编号" || Ds.Tables["all"].Columns.Contains(column))
                            {
                                string name = "@col" + values.Count.ToString(mg.Cu());
                                build.Append(values.Count == 0 ? "" : ",").Append("[" + column + "]=" + name);
                                // Cells go through ToString, so an empty or DBNull cell overwrites
                                // the stored value with an empty string. A present [密码] column
                                // replaces the stored password with the cell text.
                                values.Add(new SqlParameter(name, Ds.Tables["all"].Rows[n][column].ToString()));
                            }
                        }
                        // Calls the private overload so the built parameters travel with the SET
                        // text; fresh SqlParameter objects are created for each row because one
                        // parameter can belong to only one command.
                        trinfo = EditStaf(SelectId, build.ToString(), values.ToArray());
                        // An update failure ends the whole import at once. Earlier rows stay
                        // written, later rows are not processed, and dsinfo comes back with
                        // StrException set but no Ds or DsRowsCount.
                        if (trinfo.StrException != null)
                        {
                            dsinfo.StrException = trinfo.StrException;
                            return dsinfo;
                        }
                    }
                }
                else
                {
                    // For a new row the staff number is checked against all seven identity
                    // columns, so it can clash with another row's login name or phone, not only
                    // with its staff number.
                    if (this.DuplicateCheck(Ds.Tables["all"].Rows[n]["人员编号"].ToString()) > 0)
                    {
                        Ds.Tables["all"].Rows[n]["错误提示"] = Ds.Tables["all"].Rows[n]["错误提示"].ToString() + "人员编号有重复 ";
                    }
                    if (Ds.Tables["all"].Columns.Contains("登录名") && !string.IsNullOrWhiteSpace(Ds.Tables["all"].Rows[n]["登录名"].ToString()))
                    {
                        if (this.DuplicateCheck(Ds.Tables["all"].Rows[n]["登录名"].ToString()) > 0)
                        {
                            Ds.Tables["all"].Rows[n]["错误提示"] = Ds.Tables["all"].Rows[n]["错误提示"].ToString() + "登录名有重复 ";
                        }
                    }
                    if (Ds.Tables["all"].Columns.Contains("智能卡") && !string.IsNullOrWhiteSpace(Ds.Tables["all"].Rows[n]["智能卡"].ToString()))
                    {
                        if (this.DuplicateCheck(Ds.Tables["all"].Rows[n]["智能卡"].ToString()) > 0)
                        {
                            Ds.Tables["all"].Rows[n]["错误提示"] = Ds.Tables["all"].Rows[n]["错误提示"].ToString() + "智能卡有重复 ";
                        }
                    }
                    if (Ds.Tables["all"].Columns.Contains("电话") && !string.IsNullOrWhiteSpace(Ds.Tables["all"].Rows[n]["电话"].ToString()))
                    {
                        if (this.DuplicateCheck(Ds.Tables["all"].Rows[n]["电话"].ToString()) > 0)
                        {
                            Ds.Tables["all"].Rows[n]["错误提示"] = Ds.Tables["all"].Rows[n]["错误提示"].ToString() + "电话有重复 ";
                        }
                    }
                    if (Ds.Tables["all"].Columns.Contains("邮箱") && !string.IsNullOrWhiteSpace(Ds.Tables["all"].Rows[n]["邮箱"].ToString()))
                    {
                        if (this.DuplicateCheck(Ds.Tables["all"].Rows[n]["邮箱"].ToString()) > 0)
                        {
                            Ds.Tables["all"].Rows[n]["错误提示"] = Ds.Tables["all"].Rows[n]["错误提示"].ToString() + "邮箱有重复 ";
                        }
                    }
                    if (Ds.Tables["all"].Rows[n]["错误提示"].ToString().Trim().Length > 0)
                    {
                        ErrorTable.ImportRow(Ds.Tables["all"].Rows[n]);
                    }
                    else if (Ds.Tables["all"].Columns.Contains("密码") && Ds.Tables["all"].Columns.Contains("姓名") && Ds.Tables["all"].Columns.Contains("所属机构"))
                    {
                        if (Ds.Tables["all"].Columns.Contains("登录名"))
                        {
                            strLoginName = Ds.Tables["all"].Rows[n]["登录名"].ToString();
                        }
                        if (Ds.Tables["all"].Columns.Contains("智能卡"))
                        {
                            strCardid = Ds.Tables["all"].Rows[n]["智能卡"].ToString();
                        }
                        if (Ds.Tables["all"].Columns.Contains("电话"))
                        {
                            strTel = Ds.Tables["all"].Rows[n]["电话"].ToString();
                        }
                        if (Ds.Tables["all"].Columns.Contains("邮箱"))
                        {
                            strEmail = Ds.Tables["all"].Rows[n]["邮箱"].ToString();
                        }
                        // Inserts the row's staff number, password, name and department together
                        // with the optional values gathered above. Ins also sets [重设密码] to '0'.
                        trinfo = Ins(Ds.Tables["all"].Rows[n]["人员编号"].ToString(), strLoginName,
                                      Ds.Tables["all"].Rows[n]["密码"].ToString(), strCardid,
                                      Ds.Tables["all"].Rows[n]["姓名"].ToString(),
                                      Ds.Tables["all"].Rows[n]["所属机构"].ToString(), strPost, strTel, strEmail, "正常", strLoginSelect);
                        // An insert failure, unlike an update failure, only marks this row: the
                        // returned StrException becomes its reason and the loop moves on.
                        if (trinfo.StrException != null)
                        {
                            Ds.Tables["all"].Rows[n]["错误提示"] = trinfo.StrException;
                            ErrorTable.ImportRow(Ds.Tables["all"].Rows[n]);
                        }
                    }
                    else
                    {
                        // Reached when no duplicate was found but the table lacks [密码], [姓名] or
                        // [所属机构]. Every new row then fails with this reason, while rows matching
                        // existing staff are still updated.
                        Ds.Tables["all"].Rows[n]["错误提示"] = "请检查是否有密码、姓名和所属机构列";
                        ErrorTable.ImportRow(Ds.Tables["all"].Rows[n]);
                    }
                }
            }
            // If the imported table had an [在职状态] column, that column is renamed 错误原因 in the
            // returned error table.
            if (ErrorTable.Columns.Contains("在职状态"))
            {
                ErrorTable.Columns["在职状态"].ColumnName = "错误原因";
            }
            // Computed before Tables.Clear, while Tables['all'] still refers to the imported
            // table: rows updated or inserted equal total rows minus failed rows. Example: 10 rows
            // with 3 failures give 7.
            dsinfo.DsRowsCount = Ds.Tables["all"].Rows.Count - ErrorTable.Rows.Count;
            ErrorTable.TableName = "all";
            // The imported table is removed first so the error table can be added under the same
            // name 'all' without a name clash.
            Ds.Tables.Clear();
            Ds.Tables.Add(ErrorTable);
            dsinfo.Ds = Ds;
            return dsinfo;
        }
        /// <summary>
        /// DAO 设置员工帐号状态
        /// </summary>
        /// <param name="Id">员工Id</param>
        /// <param name="Zhuangtai">账号状态</param>
        /// <returns> TransitIno</returns>
        public TransitInfo SetStaffZhuangtai(string Id, string Zhuangtai)
        {
            // Sets [帐号状态] for the row with this [id]. SuccessRows is 0 when the id matches
            // nothing, and that is not reported as an error.
            trinfo = new TransitInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandType = CommandType.Text;
                comm.CommandText = "UPDATE ls_staff SET [帐号状态]=@strZhuangtai WHERE id=@strid";
                comm.Parameters.AddWithValue("@strid", Id);
                comm.Parameters.AddWithValue("@strZhuangtai", Zhuangtai);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    trinfo.SuccessRows = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs SetStaffZhuangtai", ex.Message);
                    trinfo.StrException = "修改账号状态异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// DAO 编辑的选择处理的更新数据库记录
        /// </summary>
        /// <param name="Id">员工的id</param>
        /// <param name="Column">selec语句的列</param>
        /// <returns>DAO DataSetInfo</returns>
        public TransitInfo EditStaf(string Id, string Column)
        {
            // Public entry that runs Column with no extra parameters, so Column must be a complete
            // SET list whose only placeholder, if any, is @nId.
            return EditStaf(Id, Column, new SqlParameter[0]);
        }
        private TransitInfo EditStaf(string Id, string Column, SqlParameter[] Values)
        {
            trinfo = new TransitInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandType = CommandType.Text;
                // Column is placed verbatim between SET and WHERE, so every placeholder inside it
                // must have a matching entry in Values.
                comm.CommandText = "UPDATE ls_staff SET " + Column + " WHERE id=@nId";
                comm.Parameters.AddWithValue("@nId", Id);
                // AddRange attaches the caller's SqlParameter objects themselves rather than
                // copies, so the same array cannot be reused for a second call while this command
                // holds them.
                comm.Parameters.AddRange(Values);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    trinfo.SuccessRows = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs EditStaf", ex.Message);
                    trinfo.StrException = "修改员工信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// DAO 更新在职状态
        /// </summary>
        /// <param name="Id">员工Id</param>
        /// <param name="LoginSelect">在职状态</param>
        /// <returns>TransitInfo</returns>
        public TransitInfo EditStaffZaizhi(string Id, string LoginSelect)
        {
            // Sets [在职状态] for one [id]. It shares its failure message with UpdateStaff and
            // UpdateForget, so StrException alone does not show which of them failed.
            trinfo = new TransitInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandType = CommandType.Text;
                comm.CommandText = "UPDATE ls_staff SET [在职状态]=@strLoginSelect WHERE id=@strid";
                comm.Parameters.AddWithValue("@strid", Id);
                comm.Parameters.AddWithValue("@strLoginSelect", LoginSelect);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    trinfo.SuccessRows = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs EditStaffZaizhi", ex.Message);
                    trinfo.StrException = "修改员工信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// DAO 更新数据库中员工的密码 
        /// </summary>
        /// <param name="StaffId">员工编号</param>
        /// <param name="PassWord">密码</param>
        /// <param name="PsdTag">密码重置标志位</param>
        /// <returns>TransitInfo</returns>
        public TransitInfo UpStaffPsd(string StaffId, string PassWord, string PsdTag)
        {
            // Writes the new password and the [重设密码] value, and in the same statement forces
            // [帐号状态] back to 正常, on every row with this staff number.
            trinfo = new TransitInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandType = CommandType.Text;
                comm.CommandText = "UPDATE ls_staff SET [密码]=@strPassword,[重设密码]=@psdtag,[帐号状态]='正常' WHERE [人员编号]=@StaffId";
                comm.Parameters.AddWithValue("@StaffId", StaffId);
                comm.Parameters.AddWithValue("@strPassword", PassWord);
                comm.Parameters.AddWithValue("@psdtag", PsdTag);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    trinfo.SuccessRows = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs UpStaffPsd", ex.Message);
                    trinfo.StrException = "修改密码异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// DAO 更新忘记密码的状态值
        /// </summary>
        /// <param name="User">工号 登录名</param>
        /// <param name="ForgetKey">值</param>
        /// <returns>TransitInfo</returns>
        public TransitInfo UpdateForget(string User, string ForgetKey)
        {
            // Matches by staff number or login name, so one call can change several rows when the
            // value appears in different rows' columns. SuccessRows reports how many rows changed.
            trinfo = new TransitInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandType = CommandType.Text;
                comm.CommandText = "UPDATE ls_staff SET [重设密码]=@forgetkey  where [人员编号]=@user OR [登录名]=@user ";
                comm.Parameters.AddWithValue("@user", User);
                comm.Parameters.AddWithValue("@forgetkey", ForgetKey);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    trinfo.SuccessRows = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs UpdateForget", ex.Message);
                    trinfo.StrException = "修改员工信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// DAO 按机构批量更新员工数据
        /// </summary>
        /// <param name="OldDepartment">使用更新的机构</param>
        /// <param name="NewDepartment">更新值</param>
        /// <returns>DAO TransitInfo</returns>
        public TransitInfo UpStaffAll(string OldDepartment, string NewDepartment)
        {
            // Moves every staff row from one department name to another in a single statement, and
            // SuccessRows gives the number moved. If the two names are equal, the rows are
            // rewritten unchanged but still counted.
            trinfo = new TransitInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandType = CommandType.Text;
                comm.CommandText = "UPDATE ls_staff SET [所属机构]=@newDepartment where [所属机构]=@oldDepartment";
                comm.Parameters.AddWithValue("@oldDepartment", OldDepartment);
                comm.Parameters.AddWithValue("@newDepartment", NewDepartment);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    trinfo.SuccessRows = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs UpStaffAll", ex.Message);
                    trinfo.StrException = "批量更新机构异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// DAO 根据员工的ID修改表里该行的登录名、电话、邮箱
        /// </summary>
        /// <param name="Id">员工的ID</param>
        /// <param name="LoginName">登录名</param>
        /// <param name="Tel">电话</param>
        /// <param name="Email">邮箱</param>
        /// <returns>DAO TransitInfo</returns>
        public TransitInfo UpdateStaff(string Id, string LoginName, string Tel, string Email)
        {
            // Overwrites login name, phone and email together. Every column is always set, so
            // passing an empty string clears that field.
            trinfo = new TransitInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandType = CommandType.Text;
                comm.CommandText = "UPDATE ls_staff SET [登录名]=@strLoginName,[电话]=@strTel,[邮箱]=@strEmail WHERE id=@nid";
                comm.Parameters.AddWithValue("@nid", Id);
                comm.Parameters.AddWithValue("@strLoginName", LoginName);
                comm.Parameters.AddWithValue("@strTel", Tel);
                comm.Parameters.AddWithValue("@strEmail", Email);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    trinfo.SuccessRows = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs UpdateStaff", ex.Message);
                    trinfo.StrException = "修改员工信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// DAO 根据人员ID修改表里该行的所有数据
        /// </summary>
        /// <param name="Id">人员ID</param>
        /// <param name="StaffId">人员编号</param>
        /// <param name="LoginName">登录名</param>
        /// <param name="CardId">智能卡号</param>
        /// <param name="Unionid">Unionid</param>
        /// <param name="Openid">公众平员工Openid</param>
        /// <param name="WxOpenid">小程序Openid</param>
        /// <param name="StaffName">姓名</param>
        /// <param name="Department">所属机构</param>
        /// <param name="Post">权限</param>
        /// <param name="Tel">电话</param>
        /// <param name="Email">邮箱</param>
        /// <param name="Zhuangtai">帐号状态</param>
        /// <param name="LoginSelect">在职状态</param>
        /// <returns>TransitInfo</returns>
        public TransitInfo UpdateStaff(string Id, string StaffId, string LoginName, string CardId, string Unionid, string Openid, string WxOpenid, string StaffName, string Department, string Post, string Tel, string Email, string Zhuangtai, string LoginSelect)
        {
            // Rewrites every listed column of the row with this [id], including [人员编号], [unionid],
            // [openid] and [wxopenid], but not [密码] or [重设密码]. Callers must pass the current
            // values for any fields they mean to keep.
            trinfo = new TransitInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandType = CommandType.Text;
                // The statement text is two literals joined with +, and the split has no effect on
                // the SQL.
                comm.CommandText = "UPDATE ls_staff SET [人员编号]=@strStaffId,[登录名]=@strLoginName,[智能卡]=@strCardid,[unionid]=@unionid,[openid]=@openid,[wxopenid]=@wxopenid,[姓名]=@strStaffName,[所属机构]=@strDepartment,[权限]=@strPost,[电话]=@strTel" + ",[邮箱]=@strEmail,[帐号状态]=@strZhuangtai,[在职状态]=@strLoginSelect WHERE id=@nid";
                comm.Parameters.AddWithValue("@nid", Id);
                comm.Parameters.AddWithValue("@strStaffId", StaffId);
                comm.Parameters.AddWithValue("@strLoginName", LoginName);
                comm.Parameters.AddWithValue("@strCardid", CardId);
                comm.Parameters.AddWithValue("@unionid", Unionid);
                comm.Parameters.AddWithValue("@openid", Openid);
                comm.Parameters.AddWithValue("@wxopenid", WxOpenid);
                comm.Parameters.AddWithValue("@strStaffName", StaffName);
                comm.Parameters.AddWithValue("@strDepartment", Department);
                comm.Parameters.AddWithValue("@strPost", Post);
                comm.Parameters.AddWithValue("@strTel", Tel);
                comm.Parameters.AddWithValue("@strEmail", Email);
                comm.Parameters.AddWithValue("@strZhuangtai", Zhuangtai);
                comm.Parameters.AddWithValue("@strLoginSelect", LoginSelect);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    trinfo.SuccessRows = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs UpdateStaff", ex.Message);
                    trinfo.StrException = "修改人员信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// DAO 根据员工Id删除连接数据库的员工信息
        /// </summary>
        /// <param name="Id">员工的Id</param>
        /// <returns>DAO TransitInfo</returns>
        public TransitInfo Del(string Id)
        {
            // Deletes by [id]. SuccessRows is 0 when nothing matched, and that is not treated as a
            // failure.
            trinfo = new TransitInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandType = CommandType.Text;
                comm.CommandText = "DELETE ls_staff WHERE id=@nid";
                comm.Parameters.AddWithValue("@nid", Id);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    trinfo.SuccessRows = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs Del", ex.Message);
                    trinfo.StrException = "删除异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// DAO 向数据库中添加员工信息
        /// </summary>
        /// <param name="StaffId">员工编号</param>
        /// <param name="LoginName">登录名</param>
        /// <param name="PassWord">密码</param>
        /// <param name="Cardid">智能卡</param>
        /// <param name="StaffName">姓名</param>
        /// <param name="Department">所属机构</param>
        /// <param name="Post">权限</param>
        /// <param name="Tel">电话</param>
        /// <param name="Email">邮箱</param>
        /// <param name="Status">账号状态</param>
        /// <param name="LoginSelect"> 在职状态</param>
        /// <returns>DAO TransitInfo</returns>
        public TransitInfo Ins(string StaffId, string LoginName, string PassWord, string Cardid, string StaffName, string Department, string Post, string Tel, string Email, string Status, string LoginSelect)
        {
            // Inserts one staff row without [id] in the column list. It checks nothing for
            // uniqueness itself; InsStaff runs DuplicateCheck before calling it.
            trinfo = new TransitInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandType = CommandType.Text;
                comm.CommandText = "INSERT INTO ls_staff ([人员编号],[登录名],[密码],[智能卡],[姓名],[所属机构],[权限],[电话],[邮箱],[帐号状态],[在职状态],[重设密码])" + " VALUES(@strStaffId,@strLoginName,@strPassword,@strCardid,@strStaffName,@strDepartment,@strPost,@strTel,@strEmail,@strStatus,@strLoginSelect,@psdtag)";
                comm.Parameters.AddWithValue("@strStaffId", StaffId);
                comm.Parameters.AddWithValue("@strLoginName", LoginName);
                comm.Parameters.AddWithValue("@strPassword", PassWord);
                comm.Parameters.AddWithValue("@strCardid", Cardid);
                comm.Parameters.AddWithValue("@strStaffName", StaffName);
                comm.Parameters.AddWithValue("@strDepartment", Department);
                comm.Parameters.AddWithValue("@strPost", Post);
                comm.Parameters.AddWithValue("@strTel", Tel);
                comm.Parameters.AddWithValue("@strEmail", Email);
                comm.Parameters.AddWithValue("@strStatus", Status);
                comm.Parameters.AddWithValue("@strLoginSelect", LoginSelect);
                // Every new row starts with [重设密码] set to '0'. GetPsdTag reads it back, and
                // UpStaffPsd or UpdateForget change it.
                comm.Parameters.AddWithValue("@psdtag", "0");
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    trinfo.SuccessRows = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs Ins", ex.Message);
                    trinfo.StrException = "添加异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// DAO 登录时根据人员编号更新账号状态
        /// </summary>
        /// <param name="StaffId">人员编号</param>
        /// <param name="State">账号状态</param>
        /// <returns>DAO TransitInfo</returns>
        public TransitInfo UpdateZhuangtai(string StaffId, string State)
        {
            // Sets [帐号状态] by staff number, whereas SetStaffZhuangtai uses [id]. The affected row
            // count is not stored, so an unknown staff number looks like success.
            trinfo = new TransitInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "update ls_staff set [帐号状态]=@State where [人员编号]=@StaffId";
                comm.CommandType = CommandType.Text;
                comm.Parameters.AddWithValue("@StaffId", StaffId);
                comm.Parameters.AddWithValue("@State", State);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    trinfo.StrException = "更新账号状态异常。";
                    Exlog.InsException("LSStaffDAO.cs UpdateZhuangtai", ex.Message);
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// DAO员工编号查询员工部门
        /// </summary>
        /// <param name="StaffId">员工编号</param>
        /// <returns>string 部门</returns>
        public string GetStaffDep(string StaffId)
        {
            // Returns [所属机构] for a staff number, or an empty string on no match, a NULL value or a
            // failed query.
            string dep = "";
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select [所属机构] from [ls_staff] where [人员编号]=@strStaffnumber";
                comm.Parameters.AddWithValue("@strStaffnumber", StaffId);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    object obj = comm.ExecuteScalar();
                    if (obj != null)
                    {
                        dep = obj.ToString();
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs GetStaffDep", ex.Message);
                    return dep;
                }
            }
            return dep;
        }
        /// <summary>
        /// DAO 根据员工编号查询员工帐号状态
        /// </summary>
        /// <param name="StaffId">员工编号</param>
        /// <returns>string 帐号状态</returns>
        public string GetStaffState(string StaffId)
        {
            // Returns the [帐号状态] text for a staff number. An empty result covers no match, NULL
            // and query failure alike, so it should not be read as a status value.
            string State = "";
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select [帐号状态] from [ls_staff] where [人员编号]=@StaffId";
                comm.Parameters.AddWithValue("@StaffId", StaffId);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    object obj = comm.ExecuteScalar();
                    if (obj != null)
                    {
                        State = obj.ToString();
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs GetStaffState", ex.Message);
                    return State;
                }
            }
            return State;
        }
        /// <summary>
        /// DAO 根据员工编号得到员工姓名
        /// </summary>
        /// <param name="StaffId">员工编号</param>
        /// <returns>string 员工姓名</returns>
        public string GetStaffName(string StaffId)
        {
            // Returns [姓名] for a staff number, with the same empty-string fallbacks as the other
            // single-column lookups.
            string Name = "";
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select [姓名] from [ls_staff] where [人员编号]=@strStaffnumber";
                comm.Parameters.AddWithValue("@strStaffnumber", StaffId);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    object obj = comm.ExecuteScalar();
                    if (obj != null)
                    {
                        Name = obj.ToString();
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs GetStaffName", ex.Message);
                    return Name;
                }
            }
            return Name;
        }

        /// <summary>
        /// DAO 员工机构更换
        /// </summary>
        /// <param name="Id">员工ID</param>
        /// <param name="Department"> 机构</param>
        /// <returns>DAO TransitInfo</returns>
        public TransitInfo EditDepartment(string Id, string Department)
        {
            // Moves a single row, chosen by [id], to another department. UpStaffAll does the same
            // for all rows of one department.
            trinfo = new TransitInfo();
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandType = CommandType.Text;
                comm.CommandText = "UPDATE ls_staff SET [所属机构]=@strDepartment WHERE id=@id";
                comm.Parameters.AddWithValue("@id", Id);
                comm.Parameters.AddWithValue("@strDepartment", Department);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    trinfo.SuccessRows = comm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs EditDepartment", ex.Message);
                    trinfo.StrException = "修改所属机构异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// DAO 根据查询条件和所属机构得到该查询条件返回行数
        /// </summary>
        /// <param name="Staff">员工</param>
        /// <param name="Department">所属机构</param>
        /// <returns>int 返回的数据库连接记录</returns>
        public int RowsDepartment(string Staff, string Department)
        {
            // Counts the rows matched by the same search and 所有 rule as the paged
            // GetStaffDepartment overload, and returns 0 on failure.
            string strDep = string.Empty;
            if (!string.Equals(Department, "所有", StringComparison.Ordinal))
            {
                strDep = " AND [所属机构]=@department ";
            }
            int rowscount = 0;
            using (var sqlconn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                var comm = sqlconn.CreateCommand();
                comm.CommandText = "select count(*) from ls_staff where ([人员编号]=@staffid OR [登录名]=@staffid OR [智能卡]=@staffid OR [姓名] LIKE @staff) " + strDep;
                comm.Parameters.AddWithValue("@staffid", Staff);
                comm.Parameters.AddWithValue("@staff", "%" + Staff + "%");
                // @department is sent even when strDep leaves it unused. A null Department still
                // adds the filter, because string.Equals(null, 所有) is false.
                comm.Parameters.AddWithValue("@department", Department);
                try
                {
                    if (sqlconn.State != ConnectionState.Open)
                    {
                        sqlconn.Open();
                    }
                    object obj = comm.ExecuteScalar();
                    if (obj != null)
                    {
                        rowscount = Convert.ToInt32(obj, mg.Cu());
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSStaffDAO.cs RowsDepartment", ex.Message);
                    return 0;
                }
            }
            return rowscount;
        }
    }
}
