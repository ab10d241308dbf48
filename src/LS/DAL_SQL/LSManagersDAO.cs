/*
 * Reads and writes manager accounts in ls_managers, holding managersloginname, managerspwd,
 * managersname, shenfenzheng, rank and zhuangtai. Each method opens its own connection from
 * LSConfigStringDAO.DecryptLsString() and logs any exception through LSExceptionDAO. Writes return
 * a TransitInfo and table reads return a DataSetInfo, each carrying a message in StrException on
 * failure. The scalar lookups GetRank, GetId and both SelectConn overloads fall back to an empty
 * string or zero, so a failure looks like a missing record. Updates find rows by id, while state
 * changes and deletion find them by login name.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 管理员
    /// </summary>
    public class LSManagersDAO
    {
        /// <summary>
        /// 初始化
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();
        /// <summary>
        /// Every method that returns trinfo or dsinfo assigns a new object first, so a result
        /// already handed to a caller is not altered by a later call on the same instance.
        /// </summary>
        private DataSetInfo dsinfo = new DataSetInfo();
        private readonly LSExceptionDAO exlog = new LSExceptionDAO();
        private readonly LSConfigStringDAO ConfigstringDAO = new LSConfigStringDAO();
        private readonly Mg mg = new Mg();
        /// <summary>
        /// 更改用户状态
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="State"></param>
        /// <returns></returns>
        public TransitInfo UpdateState(string UserName, string State)
        {
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                cm.CommandText = "update ls_managers set [zhuangtai]=@zhuangtai where managersloginname = @managersloginname";
                cm.CommandType = CommandType.Text;
                cm.Parameters.AddWithValue("@managersloginname", UserName);
                cm.Parameters.AddWithValue("@zhuangtai", State);

                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    // The affected count is thrown away, so an unknown login name still returns
                    // with no error message.
                    cm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagersDAO.cs UpdateState", ex.Message);
                    trinfo.StrException = "修改用户状态异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 查询管理员信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public DataSetInfo SelectManager(string Id)
        {
            // A missing id gives an empty table in Ds rather than an error.
            dsinfo = new DataSetInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand cm = cn.CreateCommand();
                cm.CommandText = "select * from ls_managers where id =@id";
                cm.Parameters.AddWithValue("@id", Id);
                da.SelectCommand = cm;
                try
                {
                    // No explicit Open is needed because Fill opens and closes the connection
                    // itself.
                    da.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagersDAO.cs SelectManager", ex.Message);
                    dsinfo.StrException = "查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 查询管理员信息
        /// </summary>
        /// <param name="LoginName"></param>
        /// <returns></returns>
        public DataSetInfo SelectManagerLoginName(string LoginName)
        {
            dsinfo = new DataSetInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand cm = cn.CreateCommand();
                // Every column comes back, managerspwd included; an empty table means no manager
                // has that login name.
                cm.CommandText = "select * from ls_managers where managersloginname =@strLoginName";
                cm.Parameters.AddWithValue("@strLoginName", LoginName);
                da.SelectCommand = cm;
                try
                {
                    da.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagersDAO.cs SelectManagerLoginName", ex.Message);
                    dsinfo.StrException = "查询记录异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 获取管理员权限
        /// </summary>
        /// <param name="LoginName"></param>
        /// <returns></returns>
        public string GetRank(string LoginName)
        {
            // The result stays empty when no manager has the login name or the query fails, and a
            // NULL rank also becomes empty because DBNull.ToString() returns an empty string.
            string rank = string.Empty;
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                cm.CommandText = "select rank from ls_managers where managersloginname =@strLoginName";
                cm.Parameters.AddWithValue("@strLoginName", LoginName);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    // If several rows share the name, ExecuteScalar returns the rank from the
                    // first row returned.
                    object obj = cm.ExecuteScalar();
                    if (obj != null)
                    {
                        rank = obj.ToString();
                    }
                    cn.Close();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagersDAO.cs GetRank", ex.Message);
                }
            }
            return rank;
        }
        /// <summary>
        /// 查询管理员信息
        /// </summary>
        /// <returns></returns>
        public DataSetInfo SelectManagerStaff()
        {
            dsinfo = new DataSetInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                // Returns every manager row and column, with no ordering or paging.
                SqlDataAdapter da = new SqlDataAdapter("select * from [ls_managers]", cn);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagersDAO.cs SelectManagerStaff", ex.Message);
                    dsinfo.StrException = "查询管理员异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 查询超级管理员数量
        /// </summary>
        /// <returns></returns>
        public int SelectConn()
        {
            int count = 0;
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                // Counts only rows whose rank is exactly "超级管理员", unlike SelectRank's LIKE search,
                // which would also match longer ranks that contain it.
                cm.CommandText = "select count(*) from ls_managers where rank = '超级管理员'";
                cm.CommandType = CommandType.Text;
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    object obj = cm.ExecuteScalar();
                    if (obj != null)
                    {
                        // Convert.ToInt16 narrows the count to the Int16 range, so a count above
                        // 32767 throws and, like any failure, ends in the catch that returns 0.
                        count = Convert.ToInt16(obj, mg.Cu());
                    }
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagersDAO.cs SelectConn", ex.Message);
                    // Returning 0 here makes an error look the same as having no such managers.
                    return 0;
                }
            }
            return count;
        }
        /// <summary>
        /// 查询管理员数量
        /// </summary>
        /// <param name="LoginId"></param>
        /// <param name="LoginName"></param>
        /// <returns></returns>
        public int SelectConn(string LoginId, string LoginName)
        {
            int count = 0;
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                // Each of the two values is compared with both shenfenzheng and managersloginname,
                // so a row counts if any of the four comparisons holds. For LoginId "A" and
                // LoginName "B", a row with shenfenzheng "B" counts, and so does one with
                // managersloginname "A". Each row counts once even when several comparisons match.
                cm.CommandText = "select count(*) from ls_managers where [shenfenzheng]=@loginid OR [managersloginname]=@loginid OR [shenfenzheng]=@strLoginName OR [managersloginname]=@strLoginName";
                cm.Parameters.AddWithValue("@loginid", LoginId);
                cm.Parameters.AddWithValue("@strLoginName", LoginName);
                cm.CommandType = CommandType.Text;
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    object obj = cm.ExecuteScalar();
                    if (obj != null)
                    {
                        // The same Int16 narrowing and zero-on-failure rules apply as in the
                        // overload without parameters.
                        count = Convert.ToInt16(obj, mg.Cu());
                    }
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagersDAO.cs SelectConn", ex.Message);
                    return 0;
                }
            }
            return count;
        }
        /// <summary>
        /// 获取ID
        /// </summary>
        /// <param name="ZhengJian"></param>
        /// <returns></returns>
        public string GetId(string ZhengJian)
        {
            string Id = string.Empty;
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                // The value may match either column, and because the query has no ORDER BY, it
                // does not decide which id ExecuteScalar returns when several rows match.
                cm.CommandText = "select id from ls_managers where [shenfenzheng]=@zhengjian OR [managersloginname]=@zhengjian ";
                cm.Parameters.AddWithValue("@zhengjian", ZhengJian);
                cm.CommandType = CommandType.Text;
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    object obj = cm.ExecuteScalar();
                    if (obj != null)
                    {
                        // Id stays empty when nothing matches or the query fails.
                        Id = obj.ToString();
                    }
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagersDAO.cs GetId", ex.Message);
                }
            }
            return Id;
        }
        /// <summary>
        /// 删除管理员
        /// </summary>
        /// <param name="LoginName"></param>
        /// <returns></returns>
        public TransitInfo DelManager(string LoginName)
        {
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                cm.CommandType = CommandType.Text;
                // SuccessRows is the number of rows deleted, which is zero for an unknown login
                // name.
                cm.CommandText = "DELETE ls_managers WHERE managersloginname=@managersloginname";
                cm.Parameters.AddWithValue("@managersloginname", LoginName);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    trinfo.SuccessRows = cm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagersDAO.cs DelManager", ex.Message);
                    trinfo.StrException = "删除管理员异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 修改管理员信息
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="Password"></param>
        /// <returns></returns>
        public TransitInfo UpdateManager(string Id, string Password)
        {
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                cm.CommandType = CommandType.Text;
                // The managerspwd value is stored exactly as it is passed in, so any change to its
                // form must happen before this call.
                cm.CommandText = "UPDATE ls_managers SET [managerspwd]=@strPassword WHERE id=@nid";
                cm.Parameters.AddWithValue("@nid", Id);
                cm.Parameters.AddWithValue("@strPassword", Password);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    trinfo.SuccessRows = cm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagersDAO.cs UpdateManager", ex.Message);
                    trinfo.StrException = "修改管理员密码异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        ///功能描述：修改管理员信息
        /// <summary>
        /// 修改管理员信息
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="ManagerName"></param>
        /// <param name="ManagerId"></param>
        /// <param name="Rank"></param>
        /// <param name="Zhuangtai"></param>
        /// <returns></returns>
        public TransitInfo UpdateManager(string Id, string ManagerName, string ManagerId, string Rank, string Zhuangtai)
        {
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                cm.CommandType = CommandType.Text;
                // The login name and managerspwd are left untouched, but every other editable
                // column is overwritten. Callers must pass the current values for fields they do
                // not mean to change.
                cm.CommandText = "UPDATE ls_managers SET [managersname]=@strManagerName,[shenfenzheng]=@strManagerId,[rank]=@strRank,[zhuangtai]=@strZhuangtai WHERE id=@id";
                cm.Parameters.AddWithValue("@id", Id);
                cm.Parameters.AddWithValue("@strManagerName", ManagerName);
                cm.Parameters.AddWithValue("@strManagerId", ManagerId);
                cm.Parameters.AddWithValue("@strRank", Rank);
                cm.Parameters.AddWithValue("@strZhuangtai", Zhuangtai);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    // A SuccessRows of zero means no manager has that id.
                    trinfo.SuccessRows = cm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagersDAO.cs UpdateManager", ex.Message);
                    trinfo.StrException = "修改管理员信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 添加管理员信息
        /// </summary>
        /// <param name="LoginName"></param>
        /// <param name="Password"></param>
        /// <param name="ManagerName"></param>
        /// <param name="ManagerId"></param>
        /// <param name="Rank"></param>
        /// <param name="Zhuangtai"></param>
        /// <returns></returns>
        public TransitInfo InsManager(string LoginName, string Password, string ManagerName, string ManagerId, string Rank, string Zhuangtai)
        {
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                cm.CommandType = CommandType.Text;
                // All six columns are written from the arguments with no check for an existing
                // login name or shenfenzheng here. SelectConn(LoginId, LoginName) is the lookup
                // that can count existing matches beforehand.
                cm.CommandText = "INSERT INTO ls_managers (managersloginname,managerspwd,managersname,shenfenzheng,rank,zhuangtai) VALUES(@strLoginName,@strPassword,@strManagerName,@strManagerId,@strRank,@strZhuangtai)";
                cm.Parameters.AddWithValue("@strLoginName", LoginName);
                cm.Parameters.AddWithValue("@strPassword", Password);
                cm.Parameters.AddWithValue("@strManagerName", ManagerName);
                cm.Parameters.AddWithValue("@strManagerId", ManagerId);
                cm.Parameters.AddWithValue("@strRank", Rank);
                cm.Parameters.AddWithValue("@strZhuangtai", Zhuangtai);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    trinfo.SuccessRows = cm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagersDAO.cs InsManager", ex.Message);
                    trinfo.StrException = "添加管理员信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 查询管理员信息
        /// </summary>
        /// <param name="Rank"></param>
        /// <returns></returns>
        public DataSetInfo SelectRank(string Rank)
        {
            dsinfo = new DataSetInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand cm = cn.CreateCommand();
                cm.CommandText = "select * from ls_managers where [rank] LIKE @rank";
                // Wrapping the value in % makes this a substring match, so "管理员" also returns rows
                // ranked "超级管理员". An empty Rank matches every non-null rank, and any % or _ inside
                // Rank acts as a wildcard.
                cm.Parameters.AddWithValue("@rank", "%" + Rank + "%");
                da.SelectCommand = cm;
                try
                {
                    da.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagersDAO.cs SelectRank", ex.Message);
                    dsinfo.StrException = "查询管理员异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
    }
}
