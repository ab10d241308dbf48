/*
 * Manages WeChat notification templates stored in ls_wechatnotice, where each row holds a modular
 * value, a templatecategories value and the template text, identified by an integer id. Callers
 * can list all rows, count or fetch the rows for one category, insert a row, and delete a row by
 * id. Every method follows one pattern. It builds a connection from the lsstring connection string
 * via configstringDAO.Decryplssting and runs one statement. On any exception it logs through
 * exlog.insexception and returns the result object with strException set instead of throwing.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using LS.DBUtility;

namespace LS.DAL_SQL
{
    public class ls_wechatnoticeDAO
    {
        /// <summary>
        /// Used only for the format provider passed to Convert.ToInt32 in
        /// selectconn_templatecategories.
        /// </summary>
        LS.Model.mg mg = new LS.Model.mg();
        ls_exception exlog = new ls_exception();

        /// <summary>
        /// Each method replaces these fields with new objects at its start, so a returned object
        /// stays the one the field holds until the next call on this instance.
        /// </summary>
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        ls_configstring configstringDAO = new ls_configstring();

        public LS.Model.datasetinfo selectls_wechatnotice()
        {
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // Sorting by modular first keeps all rows of one module together, ordered by
                // category within it. For example, rows (B, 1), (A, 2), (A, 1) come back as (A,
                // 1), (A, 2), (B, 1).
                SqlDataAdapter da = new SqlDataAdapter("select * from [ls_wechatnotice]  Order by modular,templatecategories", conn);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception erx)
                {
                    exlog.insexception("ls_wechatnoticeDAO.cs selectls_wechatnotice", erx.Message);
                    dsinfo.strException = "查询通知微信设置表异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }

        /// <summary>
        /// Counts the rows whose templatecategories equals the argument and stores the number in
        /// trinfo.rowscount, not rowsnum as the write methods do. A result of 0 means no template
        /// exists for that category.
        /// </summary>
        public LS.Model.transitinfo selectconn_templatecategories(string templatecategories)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select count(*) from ls_wechatnotice where templatecategories=@templatecategories ";
                cmd.Parameters.AddWithValue("@templatecategories", templatecategories);
                cmd.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // COUNT(*) always yields one row, so ExecuteScalar returns a number even when
                    // nothing matches; it is converted to int with the provider from mg.cu().
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar(), mg.cu());
                }
                catch (Exception erx)
                {
                    exlog.insexception("ls_wechatnoticeDAO.cs selectconn_templatecategories", erx.Message);
                    trinfo.strException = "查询模板数量异常。";
                    return trinfo;
                }

            }

            return trinfo;


        }


        /// <summary>
        /// Returns the full rows for one category in dsinfo.ds; unlike selectls_wechatnotice it
        /// applies no ORDER BY.
        /// </summary>
        public LS.Model.datasetinfo selectwechatnotice(string templatecategories)
        {
            dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // The adapter is created without a query and is given a command built on this
                // connection, so the category can be bound as a parameter. Fill then opens and
                // closes that connection itself.
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select * from [ls_wechatnotice] where templatecategories =@templatecategories";
                cmd.Parameters.AddWithValue("@templatecategories", templatecategories);
                da.SelectCommand = cmd;
                try
                {
                    // On failure dsinfo.ds stays unset and only strException carries the error.
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception erx)
                {
                    exlog.insexception("ls_wechatnoticeDAO.cs selectwechatnotice", erx.Message);
                    dsinfo.strException = "查询微信设置表异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }


        /// <summary>
        /// Adds one template row without supplying id, which comes from the table. No duplicate
        /// check is made, so the same templatecategories can be inserted more than once.
        /// selectconn_templatecategories shows how many rows already exist for a category.
        /// </summary>
        public LS.Model.transitinfo inswechatnotice(string modular, string templatecategories, string template)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "INSERT INTO ls_wechatnotice ([modular],[templatecategories],[template]) VALUES (@modular,@templatecategories,@template)";

                cmd.Parameters.AddWithValue("@modular", modular);
                cmd.Parameters.AddWithValue("@templatecategories", templatecategories);
                cmd.Parameters.AddWithValue("@template", template);

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        // The new connection is closed at this point, so it is opened once before
                        // executing.
                        conn.Open();
                    }
                    // rowsnum is 1 when the insert succeeds.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception erx)
                {
                    exlog.insexception("ls_wechatnoticeDAO.cs inswechatnotice", erx.Message);
                    trinfo.strException = "向通知SMS表中写入数据异常。";
                    return trinfo;
                }
            }
            return trinfo;

        }


        /// <summary>
        /// Removes the row whose id equals nid. When no row has that id, rowsnum is 0, and that is
        /// not treated as an error.
        /// </summary>
        public LS.Model.transitinfo delwechatnotice(int nid)
        {
            trinfo = new LS.Model.transitinfo();
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                // T-SQL accepts DELETE without FROM, so this deletes from ls_wechatnotice.
                cmd.CommandText = "DELETE ls_wechatnotice WHERE id=@nid";
                cmd.Parameters.AddWithValue("@nid", nid);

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
                    exlog.insexception("ls_wechatnoticeDAO.cs delwechatnotice", erx.Message);
                    trinfo.strException = "删除通知微信异常。";
                    // Returning here still disposes the connection through the using block.
                    return trinfo;
                }

            }

            return trinfo;
        }

    }

}
