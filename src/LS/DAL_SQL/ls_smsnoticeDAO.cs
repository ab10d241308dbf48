/*
 * Manages the ls_smsnotice table of notification templates, where each row holds modular,
 * templatecategories, smsname, template and smssign values. The full listing sorts by modular and
 * then by category, a second overload filters by category, and selectconn_templatecategories
 * counts the rows of one category. inssmsnotice adds a row, and delsmsnotice removes rows by
 * numeric id. Each method opens its own connection from the decrypted "lsstring" entry. On an
 * exception it logs the message through exlog.insexception and returns a fixed strException
 * message with no data.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using LS.Model;


namespace LS.DAL_SQL
{
    public class ls_smsnoticeDAO
    {
        /// <summary>
        /// Used only as the second argument of the count conversion in
        /// selectconn_templatecategories.
        /// </summary>
        LS.Model.mg mg = new mg();
        ls_exception exlog = new ls_exception();
        LS.Model.datasetinfo dsinfo = new datasetinfo();
        LS.Model.transitinfo trinfo = new transitinfo();
        ls_configstring configstringDAO = new ls_configstring();
        public datasetinfo selectsmsnotice()
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // Ordered by modular, then by templatecategories within each modular value; rows
                // equal on both have no fixed order. Fill opens and closes the connection by
                // itself.
                SqlDataAdapter da = new SqlDataAdapter("select * from [ls_smsnotice]  Order by modular,templatecategories", conn);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_smsnoticeDAO.cs selectsmsnotice", ex.Message);
                    dsinfo.strException = "查询通知短信设置表异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// count(*) always yields one value: three templates in a category give rowscount 3, and an
        /// unknown category gives 0.
        /// </summary>
        public transitinfo selectconn_templatecategories(string templatecategories)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select count(*) from ls_smsnotice where templatecategories=@templatecategories ";
                cmd.Parameters.AddWithValue("@templatecategories", templatecategories);
                cmd.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    // ExecuteScalar returns an object, which Convert.ToInt32 turns into the int
                    // stored in rowscount.
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar(), mg.cu());
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_smsnoticeDAO.cs selectconn_templatecategories", ex.Message);
                    trinfo.strException = "查询模板数量异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// Returns the templates of one category. On failure the message repeats that of the
        /// account query.
        /// </summary>
        public datasetinfo selectsmsnotice(string templatecategories)
        {
            dsinfo = new datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // An unknown category gives an empty table in ds rather than an error.
                cmd.CommandText = "select * from [ls_smsnotice] where templatecategories =@templatecategories";
                cmd.Parameters.AddWithValue("@templatecategories", templatecategories);
                SqlDataAdapter sda = new SqlDataAdapter();
                DataSet ds = new DataSet();
                sda.SelectCommand = cmd;
                try
                {
                    sda.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_smsnoticeDAO.cs selectsmsnotice", ex.Message);
                    dsinfo.strException = "查询短信设置表异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// All five values are stored as given. Nothing here checks whether the category already
        /// has rows; selectconn_templatecategories returns that count.
        /// </summary>
        public transitinfo inssmsnotice(string modular,string templatecategories,string smsname,string template,string smssign)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "INSERT INTO ls_smsnotice ([modular],[templatecategories],[smsname],[template],[smssign]) VALUES (@modular,@templatecategories,@smsname,@template,@smssign)";
                cmd.Parameters.AddWithValue("@modular", modular);
                cmd.Parameters.AddWithValue("@templatecategories", templatecategories);
                cmd.Parameters.AddWithValue("@smsname", smsname);
                cmd.Parameters.AddWithValue("@template", template);
                cmd.Parameters.AddWithValue("@smssign", smssign);
                try
                {
                    // A freshly built connection is always closed, so this always opens it.
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_smsnoticeDAO.cs inssmsnotice", ex.Message);
                    trinfo.strException = "向通知SMS表中写入数据异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        
        /// <summary>
        /// The id goes in as an int parameter, and rowsnum is 0 when no row has that id.
        /// </summary>
        public transitinfo delsmsnotice(int nid)
        {
            trinfo = new transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "DELETE ls_smsnotice WHERE id=@nid";
                // The parameter is named @nid while the column is id; the name here must match the
                // placeholder in the SQL text above.
                cmd.Parameters.AddWithValue("@nid", nid);
                try
                {
                    if (conn.State == ConnectionState.Closed) { conn.Open(); }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_smsnoticeDAO.cs delsmsnotice", ex.Message);
                    trinfo.strException = "删除通知短信异常。";
                    return trinfo;
                }

            }

            return trinfo;
        }
    }
}
