/*
 * Maintains the ls_post table of post names, whose rows are matched by their text rather than by
 * an id. inspost, updatepost and delpost each run one command on a fresh connection and report the
 * affected row count in the shared trinfo field. selectconn counts the rows with a given name, and
 * selectpost reads every name into a DataSet. Failures are logged through ls_exception and flagged
 * by setting nException to 1.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;

namespace LS.DAL_SQL
{
    public class ls_postDAO
    {
        ls_configstring configstringDAO = new ls_configstring();
        /// <summary>
        /// Used by every method except selectpost; each call resets its fields and returns this
        /// same instance.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        ls_exception exlog = new ls_exception();

        #region inspost添加职务
        /// <summary>
        /// 添加职务
        /// </summary>
        /// <param name="strPost"></param>
        /// <returns></returns>
        public transitinfo inspost(string strPost)
        {
            // rowsnum -1 means the insert did not run. Nothing in this method stops a second row
            // with the same name; selectconn can tell whether the name is already present.
            trinfo.rowsnum = -1;
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "INSERT INTO ls_post (post) VALUES (@post)";
                cmd.Parameters.AddWithValue("@post", strPost);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_postDAO.cs inspost", exp.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion

        #region updatepost 修改职务
        /// <summary>
        /// 修改职务
        /// </summary>
        /// <param name="oldstrpost">原职务</param>
        /// <param name="newstrpost">修改职务</param>
        /// <returns></returns>
        public transitinfo updatepost(string oldstrpost, string newstrpost)
        {
            trinfo.rowsnum = -1;
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Every row whose post equals oldstrpost is renamed, so rowsnum can exceed 1 when
                // the name appears more than once, and it is 0 when the name does not appear.
                cmd.CommandText = "UPDATE ls_post SET post=@newstrpost where post=@oldstrpost";
                cmd.Parameters.AddWithValue("@newstrpost", newstrpost);
                cmd.Parameters.AddWithValue("@oldstrpost", oldstrpost);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_postDAO.cs updatepost", exp.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion

        #region delpost 删除职务
        /// <summary>
        /// 删除职务
        /// </summary>
        /// <param name="strPost">职务</param>
        /// <returns></returns>
        public transitinfo delpost(string strPost)
        {
            trinfo.rowsnum = -1;
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Deletes all rows with this exact name; rowsnum is the number of rows removed.
                cmd.CommandText = "DELETE ls_post where post=@post";
                cmd.Parameters.AddWithValue("@post", strPost);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_postDAO.cs delpost", exp.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion

        #region 查询职务
        public transitinfo selectconn(string strPost)
        {
            // rowscount starts at 0, so a failed count also reads as 0, together with nException
            // 1; callers must check nException before treating 0 as absent.
            trinfo.nException = -1;
            trinfo.rowscount = 0;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select count(*) from ls_post where post=@post";
                cmd.Parameters.AddWithValue("@post",strPost);
                cmd.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // A result above zero means the name is already in ls_post.
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                    conn.Close();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_postDAO.cs selectconn", exp.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion

        public datasetinfo selectpost()
        {
            // Uses its own datasetinfo, so each call returns a new object, unlike the other
            // methods.
            datasetinfo dsinfo = new datasetinfo();
            dsinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                string Resultquery = "select post from [ls_post] ";
                // The adapter opens the closed connection for Fill and closes it again, and the
                // using block disposes it afterward. Only the post column is read, and the query
                // sets no order.
                SqlDataAdapter da = new SqlDataAdapter(Resultquery, conn);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_postDAO.cs selectpost", exp.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
                }
            }
            return dsinfo;
        }
    }
}
