/*
 * Reads, adds and deletes rows of the ls_iplist table, and each call opens its own SQL Server
 * connection from the "lsstring" configuration entry after passing it through
 * configstringDAO.Decryplssting. Results come back in a datasetinfo or a transitinfo. On success
 * the data set or the affected row count is filled in. On any exception the message is logged
 * through exlog.insexception with a file and method tag, strException gets a fixed message, and
 * the method returns at once. The methods share no state beyond the helper fields, so they can be
 * called in any order.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using LS.Model;

namespace LS.DAL_SQL
{
    public class ls_iplistDAO
    {

        /// <summary>
        /// selectiplist replaces this with a fresh object before filling it, so a result handed
        /// back earlier is not changed by a later call.
        /// </summary>
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        ls_exception exlog = new ls_exception();
        ls_configstring configstringDAO = new ls_configstring();

        public datasetinfo selectiplist()
        {
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlDataAdapter da = new SqlDataAdapter("select * from ls_iplist", conn);
                DataSet ds = new DataSet();
                try
                {
                    // Fill opens and closes the connection by itself, so no Open call is needed
                    // here.
                    da.Fill(ds);
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_iplistDAO.cs selectiplist", ex.Message);
                    dsinfo.strException = "查询IP列表异常。";
                    return dsinfo;
                }
                dsinfo.ds = ds;
            }
            return dsinfo;
        }
        /// <summary>
        /// Both bounds are stored exactly as given; nothing here parses them or compares the start
        /// with the end.
        /// </summary>
        public transitinfo insIP(string strIPStar,string strIPEnd)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "INSERT INTO ls_iplist ([ipstar],[ipend]) VALUES (@ipstar,@ipend)";
                cmd.Parameters.AddWithValue("@ipstar", strIPStar);
                cmd.Parameters.AddWithValue("@ipend", strIPEnd);
                try
                {
                    // A freshly built connection is always closed, so this always opens it.
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_iplistDAO.cs insIP", ex.Message);
                    trinfo.strException = "添加IP段异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        public transitinfo delIPid(string strId)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "DELETE  ls_iplist  WHERE [id]= @id";
                cmd.Parameters.AddWithValue("@id", strId);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    // rowsnum is 0 when no row has the given id.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_iplistDAO.cs delIPid", ex.Message);
                    trinfo.strException = "删除IP段异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
