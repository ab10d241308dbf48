/*
 * Records and reads login attempts in ls_managerlog, where each row holds a login name, a time, an
 * IP and a password-check result. Writes and deletes report through a TransitInfo whose
 * StrException is set only on failure, and table reads report the same way through a DataSetInfo.
 * GetForbidDate and GetId instead log the error and fall back to a default value. GetId and DelAll
 * work as a pair: the id GetId finds for a row count is the cut-off below which DelAll removes
 * that user's older rows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LS.Model;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 管理员日志
    /// </summary>
    public class LSManagerLogDAO
    {
        /// <summary>
        /// 初始化
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();
        /// <summary>
        /// Each method that returns trinfo or dsinfo assigns a new object first, so a result
        /// already handed out is not changed by later calls; UpdateManagerlog also reads
        /// SelectManagerlog's output back through dsinfo.
        /// </summary>
        private DataSetInfo dsinfo = new DataSetInfo();
        private readonly LSExceptionDAO exlog = new LSExceptionDAO();
        private readonly LSConfigStringDAO ConfigstringDAO = new LSConfigStringDAO();
        /// <summary>
        /// 写入登录验证记录
        /// </summary>
        /// <param name="LoginName">登录名</param>
        /// <param name="LoginTime">登陆时间</param>
        /// <param name="LoginIp">登陆IP</param>
        /// <param name="LoginYanzheng">输入密码验证结果</param>
        /// <returns></returns>
        public TransitInfo InsManagerLog(string LoginName, string LoginTime, string LoginIp, string LoginYanzheng)
        {
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                // The time is bound as the string it arrives as, so any conversion to the column's
                // type is left to SQL Server, and a value it rejects fails the insert and lands in
                // the catch.
                cm.CommandText = "insert into ls_managerlog ([登录名],[登录时间],[登录IP],[密码验证]) values (@loginname,@logintime,@loginip,@loginyanzheng)";
                cm.CommandType = CommandType.Text;
                cm.Parameters.AddWithValue("@loginname", LoginName);
                cm.Parameters.AddWithValue("@logintime", LoginTime);
                cm.Parameters.AddWithValue("@loginip", LoginIp);
                cm.Parameters.AddWithValue("@loginyanzheng", LoginYanzheng);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    // Unlike DelAll, the affected row count is not stored, so success shows only
                    // as StrException staying null.
                    cm.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagerLogDAO.cs InsManagerLog", ex.Message);
                    trinfo.StrException = "写入登录验证记录异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 获取禁止日期
        /// </summary>
        /// <param name="UserName">登录名</param>
        /// <returns>返回登陆时间</returns>
        public DateTime GetForbidDate(string UserName)
        {
            // DateTime.Now is what comes back when no "禁用" row exists or the query fails, so
            // callers cannot tell those cases from a ban recorded at this moment.
            DateTime dt = DateTime.Now;
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                // Sorting by id descending makes ExecuteScalar return the time from the newest row
                // whose check result is "禁用".
                cm.CommandText = "select [登录时间] from ls_managerlog where [登录名]=@UserName AND [密码验证]=@state Order by id  desc";
                cm.Parameters.AddWithValue("@UserName", UserName);
                cm.Parameters.AddWithValue("@state", "禁用");
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    object obj = cm.ExecuteScalar();
                    // A database NULL arrives as DBNull rather than null, so it passes this test
                    // and makes Convert.ToDateTime throw; the catch logs it and the fallback time
                    // is returned.
                    if (obj != null)
                    {
                        dt = Convert.ToDateTime(obj);
                    }
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagerLogDAO.cs GetForbidDate", ex.Message);
                }

            }
            return dt;
        }
        /// <summary>
        /// 查询管理员日志
        /// </summary>
        /// <param name="Star"></param>
        /// <param name="RecordPerPage"></param>
        /// <returns></returns>
        public DataSetInfo SelectManagerLog(int Star, int RecordPerPage)
        {
            // The adapter's Fill opens and closes this connection on its own, which is why no Open
            // call appears below.
            SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString());
            dsinfo = new DataSetInfo();
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();

            SqlCommand cm = cn.CreateCommand();
            // Paging works by exclusion: the inner query picks the newest Star ids, and the outer
            // query takes the next RecordPerPage rows, newest first. With Star 20 and
            // RecordPerPage 10 it returns the 21st to 30th newest rows, and Star 0 gives the first
            // page. Style 20 turns the time into yyyy-mm-dd hh:mi:ss text. Both integers are
            // written straight into the SQL text.
            cm.CommandText = "select TOP " + RecordPerPage + " [登录名],CONVERT(varchar(100),[登录时间],20) AS 登录时间,[登录IP],[密码验证] from ls_managerlog where id not in (select TOP " + Star + " id from ls_managerlog Order by id desc)  Order by id  desc";
            da.SelectCommand = cm;
            try
            {
                da.Fill(ds);
                dsinfo.Ds = ds;
            }
            catch (Exception ex)
            {
                exlog.InsException("LSManagerLogDAO.cs SelectManagerLog", ex.Message);
                dsinfo.StrException = "查询管理员日志异常。";
                return dsinfo;
            }
            return dsinfo;
        }
        /// <summary>
        /// 查询单个管理员日志
        /// </summary>
        /// <param name="ManagerLoginName"></param>
        /// <returns></returns>
        public DataSetInfo SelectManagerlog(string ManagerLoginName)
        {
            SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString());
            dsinfo = new DataSetInfo();
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();

            SqlCommand cm = cn.CreateCommand();
            // Returns all columns of one user's rows, newest first; UpdateManagerlog depends on
            // this order to find the latest entry.
            cm.CommandText = "select * from ls_managerlog where [登录名]=@ManagerLoginName  Order by id  desc";
            cm.Parameters.AddWithValue("@ManagerLoginName", ManagerLoginName);
            da.SelectCommand = cm;
            try
            {
                da.Fill(ds);
                dsinfo.Ds = ds;
            }
            catch (Exception ex)
            {
                exlog.InsException("LSManagerLogDAO.cs SelectManagerlog", ex.Message);
                dsinfo.StrException = "查询管理员日志异常。";
                return dsinfo;
            }
            return dsinfo;
        }
        /// <summary>
        /// 批量删除日志
        /// </summary>
        /// <param name="LoginName"></param>
        /// <param name="Id"></param>
        /// <returns></returns>
        public TransitInfo DelAll(string LoginName, int Id)
        {
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                cm.CommandType = CommandType.Text;
                // Removes this user's rows whose id is strictly below Id, so the row holding Id
                // itself survives; SuccessRows gives the number removed. Passing the value from
                // GetId(name, 3) keeps that user's three newest rows.
                cm.CommandText = "DELETE ls_managerlog WHERE id<@nid AND [登录名]=@loginname";
                cm.Parameters.AddWithValue("@nid", Id);
                cm.Parameters.AddWithValue("@loginname", LoginName);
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
                    exlog.InsException("LSManagerLogDAO.cs DelAll", ex.Message);
                    trinfo.StrException = "批删除日志异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 修改登录验证日志
        /// </summary>
        /// <param name="ManagerLoginName">登录名</param>
        /// <returns></returns>
        public TransitInfo UpdateManagerlog(string ManagerLoginName)
        {
            trinfo = new TransitInfo();
            string Id = "";
            // Reuses SelectManagerlog, which overwrites the dsinfo field as well; if it failed,
            // its error message is passed on unchanged.
            dsinfo = SelectManagerlog(ManagerLoginName);
            if (dsinfo.StrException != null)
            {
                trinfo.StrException = dsinfo.StrException;
                return trinfo;
            }

            // If the name has no rows, Id stays empty and the method returns with no update and no
            // error.
            if (dsinfo.Ds.Tables[0].Rows.Count > 0)
            {
                // The first column of the newest row is taken as the id used in the update below.
                Id = dsinfo.Ds.Tables[0].Rows[0][0].ToString();
            }

            if (!string.IsNullOrWhiteSpace(Id))
            {
                using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
                {
                    SqlCommand cm = cn.CreateCommand();
                    cm.CommandType = CommandType.Text;
                    // Only that single newest row is set to "正确", whatever its check result was
                    // before.
                    cm.CommandText = "UPDATE ls_managerlog SET [密码验证]='正确' WHERE [id]=@id";
                    cm.Parameters.AddWithValue("@id", Id);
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
                        exlog.InsException("LSManagerLogDAO.cs UpdateManagerlog", ex.Message);
                        trinfo.StrException = "修改日志异常。";
                        return trinfo;
                    }
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 获取要日志删除的相关数据的ID
        /// </summary>
        /// <param name="LoginName"></param>
        /// <param name="DescRows"></param>
        /// <returns></returns>
        public int GetId(string LoginName, int DescRows)
        {
            // Zero comes back when the user has no rows, when DescRows is 0, or when the query
            // fails.
            int Id = 0;
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cm = cn.CreateCommand();
                // The subquery takes the user's DescRows newest ids, and the outer query picks the
                // smallest of them, which is the DescRows-th newest. With ids 1 to 10 and DescRows
                // 3, the subquery yields 10, 9 and 8, and the result is 8. If the user has fewer
                // rows than DescRows, the oldest id comes back, and DelAll with that id deletes
                // nothing.
                cm.CommandText = "select TOP 1 id from (SELECT TOP " + DescRows + " id FROM  ls_managerlog  where [登录名] =@loginname ORDER BY id DESC) AS SubQuery ORDER BY id ";
                cm.Parameters.AddWithValue("@loginname", LoginName);
                // Opening happens outside the try block, so a connection failure reaches the
                // caller instead of being logged and turned into zero.
                if (cn.State == ConnectionState.Closed)
                {
                    cn.Open();
                }
                try
                {
                    object obj = cm.ExecuteScalar();
                    if (obj != null)
                    {
                        Id = Convert.ToInt32(obj);
                    }
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSManagerLogDAO.cs GetId", ex.Message);
                }
            }
            return Id;
        }
    }
}
