/*
 * Reads and writes the ls_wechat table, whose columns hold app ids, secrets, a domain and an
 * access token with its time. Each method opens its own connection from
 * configstringDAO.DecryptLsString() and disposes it through using. On failure a method logs the
 * exception message via exlog.InsException and returns a result whose StrException holds a short
 * message, instead of throwing. InsWechat adds a row, the two UpdateWechat overloads overwrite
 * columns in place, and SelectWechat returns every row in a DataSetInfo.
 */
using LS.DAL_SQL;
using System;
using System.Data.SqlClient;
using System.Data;

namespace GARTATRO.DAL_SQL
{
    /// <summary>
    /// 操作[ls_wechat]表
    /// </summary>
   public class LSWechatDAO
    {
        readonly LSExceptionDAO exlog = new LSExceptionDAO();
        /// <summary>
        /// Reassigned at the start of SelectWechat, so it reflects only the latest query.
        /// </summary>
        GARTATRO.Model.DataSetInfo dsinfo = new GARTATRO.Model.DataSetInfo();
        /// <summary>
        /// Reassigned at the start of each write method; the returned object is the one to inspect.
        /// </summary>
        GARTATRO.Model.TransitInfo trinfo = new GARTATRO.Model.TransitInfo();
        readonly LSConfigStringDAO configstringDAO = new LSConfigStringDAO();
        #region //将以下参与查询优化

        /// <summary>
        /// 查询微信设置表记录
        /// </summary>
        /// <returns></returns>
        public GARTATRO.Model.DataSetInfo SelectWechat()
        {
            dsinfo = new GARTATRO.Model.DataSetInfo();
            using (SqlConnection myConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                    // Reads every column of every row with no ordering; the adapter opens and
                    // closes the connection during Fill, and the using block disposes it
                    // afterwards.
                    SqlDataAdapter MyDAP = new SqlDataAdapter("select * from [ls_wechat]", myConnection);
                    DataSet MyDS = new DataSet();
                    try
                    {
                        MyDAP.Fill(MyDS);
                        dsinfo.Ds = MyDS;
                    }
                    catch(Exception ex)
                    {
                    exlog.InsException("LSWechatDAO.cs SelectWechat", ex.Message);
                    dsinfo.StrException = "查询微信设置表异常。";
                        return dsinfo;
                     }
                
            }
            

            return dsinfo;
        }


        #endregion

        /// <summary>
        /// 修改微信基本配置
        /// </summary>
        /// <param name="AppId">公众号appid</param>
        /// <param name="Appsecret">公众号appsecret</param>
        /// <param name="OpenAppid">站点appid</param>
        /// <param name="OpenAppsecret">站点appsecret</param>
        /// <param name="Domain">站点域名</param>
        /// <returns></returns>
        public GARTATRO.Model.TransitInfo UpdateWechat(string AppId,string Appsecret,string OpenAppid,string OpenAppsecret,string Domain)
        {
            trinfo = new Model.TransitInfo();
            using (SqlConnection myConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand MyCommand = myConnection.CreateCommand();
                MyCommand.CommandType = CommandType.Text;
                // No WHERE clause, so every row in ls_wechat gets the same five values and the
                // table acts as one settings record. With no row present, nothing is updated and
                // no error is raised, so a row has to be added with InsWechat first.
                MyCommand.CommandText = "UPDATE ls_wechat SET appid=@appid ,appsecret=@appsecret,open_appid=@open_appid ,open_appsecret=@open_appsecret,domain=@domain";
               
                MyCommand.Parameters.AddWithValue("@appid",AppId);
                MyCommand.Parameters.AddWithValue("@appsecret", Appsecret);
                MyCommand.Parameters.AddWithValue("@open_appid", OpenAppid);
                MyCommand.Parameters.AddWithValue("@open_appsecret", OpenAppsecret);
                MyCommand.Parameters.AddWithValue("@domain", Domain);
                try
                {
                    if (myConnection.State == ConnectionState.Closed)
                    {
                        myConnection.Open();
                    }
                    // The row count from ExecuteNonQuery is not kept; success is signaled only by
                    // StrException not being set.
                    MyCommand.ExecuteNonQuery();
                    
                }
                catch (Exception ex)
                {
                    // Both overloads log under the same "LSWechatDAO.cs UpdateWechat" tag, so the
                    // log entry alone does not show which one failed.
                    exlog.InsException("LSWechatDAO.cs UpdateWechat", ex.Message);
                    trinfo.StrException = "修改微信设置异常。";
                    return trinfo;
                }
               
            }
            return trinfo;
        }

        /// <summary>
        /// 修改微信access_token
        /// </summary>
        /// <param name="Accesstoken"></param>
        /// <returns></returns>
        public GARTATRO.Model.TransitInfo UpdateWechat(string Accesstoken)
        {
            trinfo = new Model.TransitInfo();
            using (SqlConnection myConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand MyCommand = myConnection.CreateCommand();
                MyCommand.CommandType = CommandType.Text;
                // Also has no WHERE clause: the token and its time are written into every row of
                // the table.
                MyCommand.CommandText = "UPDATE ls_wechat SET accesstoken=@accesstoken ,accesstokentime=@accesstokentime";

                MyCommand.Parameters.AddWithValue("@accesstoken", Accesstoken);
                // The stored time is the local clock at the moment of writing plus 6600 seconds,
                // which is 110 minutes later.
                MyCommand.Parameters.AddWithValue("@accesstokentime", DateTime.Now.AddSeconds(6600));
                try
                {
                    if (myConnection.State == ConnectionState.Closed)
                    {
                        myConnection.Open();
                    }
                    MyCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSWechatDAO.cs UpdateWechat", ex.Message);
                    trinfo.StrException = "修改微信access_token设置。";
                    return trinfo;
                }
            }
            return trinfo;
        }


        /// <summary>
        /// 添加微信基本设置
        /// </summary>
        /// <param name="Appid">公众号appid</param>
        /// <param name="Appsecret">公众号appsecret</param>
        /// <param name="OpenAppid">站点appid</param>
        /// <param name="OpenAppsecret">站点appsecret</param>
        /// <param name="Domain">站点域名</param>
        public GARTATRO.Model.TransitInfo InsWechat(string Appid,string Appsecret,string OpenAppid,string OpenAppsecret,string Domain)
        {
            trinfo = new Model.TransitInfo();
            using (SqlConnection myConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand MyCommand = myConnection.CreateCommand();
                // Each call adds a new row rather than replacing one; accesstoken and
                // accesstokentime are not set here and stay at the table's values for new rows
                // until the token overload of UpdateWechat runs.
                MyCommand.CommandText = "INSERT INTO ls_wechat (appid, appsecret,open_appid, open_appsecret,domain) VALUES (@appid, @appsecret,@open_appid,@open_appsecret,@domain)";
             
                MyCommand.Parameters.AddWithValue("@appid", Appid);
                MyCommand.Parameters.AddWithValue("@appsecret", Appsecret);
                MyCommand.Parameters.AddWithValue("@open_appid", OpenAppid);
                MyCommand.Parameters.AddWithValue("@open_appsecret", OpenAppsecret);
                MyCommand.Parameters.AddWithValue("@domain", Domain);
                try
                {
                    if (myConnection.State == ConnectionState.Closed)
                    {
                        myConnection.Open();
                    }
                    MyCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSWechatDAO.cs InsWechat", ex.Message);
                    trinfo.StrException = "添加微信设置异常。";
                    return trinfo;
                }  

                // The return sits inside the using block; the connection is still disposed on the
                // way out.
                return trinfo;
            }
        }
    
    }
}
