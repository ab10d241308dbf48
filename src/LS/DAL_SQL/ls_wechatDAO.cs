/*
 * Reads and writes the WeChat settings kept in the ls_wechat table: app credentials, a domain, and
 * a cached access token with its expiry time. Each method builds its own SqlConnection from the
 * lsstring connection string after passing it through configstringDAO.Decryplssting, runs one
 * parameterised statement, and disposes the connection when the using block ends. Failures are not
 * rethrown. The exception message is logged through exlog.insexception with a method label, a
 * fixed message goes into strException, and the result object is returned, so callers must check
 * strException rather than catch. Reads return a datasetinfo carrying the DataSet, and writes
 * return a transitinfo carrying the affected row count.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using LS.DBUtility;

namespace LS.DAL_SQL
{
    public class ls_wechatDAO
    {
        ls_exception exlog = new ls_exception();

        /// <summary>
        /// Each method replaces the matching result field with a new object at its start, so the
        /// object a caller gets back is the one this field holds until the next call on the same
        /// instance.
        /// </summary>
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();

        ls_configstring configstringDAO = new ls_configstring();

        /// <summary>
        /// Loads every row and column of ls_wechat into dsinfo.ds, with no filter or ordering.
        /// </summary>
        public LS.Model.datasetinfo selectwechat()
        {
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter da = new SqlDataAdapter("select * from [ls_wechat]", conn);
                DataSet ds = new DataSet();
                try
                {
                    // Fill opens and closes the connection itself, which is why no explicit Open
                    // is needed here; on failure dsinfo.ds stays unset and only strException is
                    // filled.
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception erx)
                {
                    exlog.insexception("ls_wechatDAO.cs selectwechat", erx.Message);
                    dsinfo.strException = "查询微信设置表异常。";
                    // Returning from inside catch still disposes the connection through the using
                    // block.
                    return dsinfo;
                }
            }
            return dsinfo;
        }


        //修改微信访问账户设置 
        public LS.Model.transitinfo updatewechat(string appid, string appsecret,string open_appid,string open_appsecret, string domain)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                // There is no WHERE clause, so every row in ls_wechat gets these five values. With
                // no rows it changes nothing and rowsnum is 0, the case inswechat covers.
                cmd.CommandText = "UPDATE ls_wechat SET appid=@appid ,appsecret=@appsecret,open_appid=@open_appid ,open_appsecret=@open_appsecret,domain=@domain";
                cmd.Parameters.AddWithValue("@appid", appid);
                cmd.Parameters.AddWithValue("@appsecret", appsecret);
                cmd.Parameters.AddWithValue("@open_appid", open_appid);
                cmd.Parameters.AddWithValue("@open_appsecret", open_appsecret);
                cmd.Parameters.AddWithValue("@domain", domain);
                try
                {
                    // The connection was created just above, so it is closed here and gets opened
                    // once before the command runs.
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // rowsnum is the number of rows the UPDATE touched.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception erx)
                {
                    exlog.insexception("ls_wechatDAO.cs updatewechat", erx.Message);
                    trinfo.strException = "修改微信设置异常。";
                    return trinfo;
                }
            }
            return trinfo;

        }
        //修改微信访问acctoken

        public LS.Model.transitinfo updatewechat(string accesstoken)
        {
            // This one-argument overload leaves the credentials alone and only stores a new access
            // token with its expiry time.
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = "UPDATE ls_wechat SET accesstoken=@accesstoken ,accesstokentime=@accesstokentime";
                cmd.Parameters.AddWithValue("@accesstoken", accesstoken);
                // Expiry is local server time plus 6600 seconds (1 hour 50 minutes), so a token
                // saved at 10:00:00 is stored with accesstokentime 11:50:00. Like the other
                // update, it has no WHERE and applies to every row.
                cmd.Parameters.AddWithValue("@accesstokentime", DateTime.Now.AddSeconds(6600));
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception erx)
                {
                    // Both overloads log under the same label, so the log text alone does not show
                    // which overload failed.
                    exlog.insexception("ls_wechatDAO.cs updatewechat", erx.Message);
                    trinfo.strException = "修改微信access_token设置。";
                    return trinfo;
                }
            }
            return trinfo;

        }


        /// <summary>
        /// Adds a settings row with credentials and domain only; accesstoken and accesstokentime
        /// are not supplied. No existing row is checked for, so two calls give two rows, and both
        /// UPDATE methods then change all of them.
        /// </summary>
        public LS.Model.transitinfo inswechat(string appid, string appsecret,string open_appid,string open_appsecret,string domain)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // CommandType is left at its default, Text, which is what the other methods set
                // explicitly.
                cmd.CommandText = "INSERT INTO ls_wechat (appid, appsecret,open_appid, open_appsecret,domain) VALUES (@appid, @appsecret,@open_appid,@open_appsecret,@domain)";

                cmd.Parameters.AddWithValue("@appid", appid);
                cmd.Parameters.AddWithValue("@appsecret", appsecret);
                cmd.Parameters.AddWithValue("@open_appid", open_appid);
                cmd.Parameters.AddWithValue("@open_appsecret", open_appsecret);
                cmd.Parameters.AddWithValue("@domain", domain);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // rowsnum is 1 when the insert succeeds.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception erx)
                {
                    exlog.insexception("ls_wechatDAO.cs inswechat", erx.Message);
                    trinfo.strException = "添加微信设置异常。";
                    return trinfo;
                }
            }
            return trinfo;

        }



    }

}
