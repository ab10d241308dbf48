/*
 * Reads, counts, publishes, edits and deletes notices in the ls_notice table. Paged reads skip the
 * nStar newest matching ids and return the next Record_Per_Page rows by id descending in a
 * datasetinfo, and each count method uses the same filter as its paged read so callers can derive
 * page totals. Three filtered views exist: all notices, notices visible to a department, and
 * notices by one publisher id. Methods that run their own SQL catch failures, log the message
 * through ls_exception and set nException to 1, and the dsinfo and trinfo fields are reset and
 * returned by successive calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;

namespace LS.DAL_SQL
{
    public class ls_noticeDAO
    {
        /// <summary>
        /// Shared by every select method: each call resets nException to -1 and replaces ds only on
        /// success.
        /// </summary>
        datasetinfo dsinfo = new datasetinfo();
        /// <summary>
        /// Reset and returned by the count and write methods. selectrowscount() swaps in the object
        /// that ls_publicclass.rowscount returns, and later calls reuse that object.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        ls_configstring configstringDAO = new ls_configstring();
        ls_publicclass publicclassDAO = new ls_publicclass();
        ls_exception exlog = new ls_exception();

        #region selectnotice(获取公告信息)
        /// <summary>
        /// 获取公告信息 by id
        /// </summary>
        /// <returns></returns>
        public datasetinfo selectnotice(int nid)
        {
            // Fill opens and closes the connection itself, and an id with no notice yields an
            // empty table with nException still -1.
            dsinfo.nException = -1;
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = "select * from ls_notice where id =@id";
            cmd.Parameters.AddWithValue("@id",nid);
            da.SelectCommand = cmd;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception exp)
            {
                // Every selectnotice overload logs under this same label, so log rows do not tell
                // them apart.
                exlog.insexception("ls_noticeDAO.cs selectnotice", exp.Message);
                dsinfo.nException = 1;
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 获取公告信息（最新）
        /// </summary>
        /// <returns></returns>
        public datasetinfo selectnotice()
        {
            dsinfo.nException = -1;
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = conn.CreateCommand();
            // The highest id is taken as the newest notice; an empty table gives an empty result
            // rather than a failure.
            cmd.CommandText = "select TOP 1 * from ls_notice Order by id  desc";
            da.SelectCommand = cmd;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception exp)
            {
                exlog.insexception("ls_noticeDAO.cs selectnotice", exp.Message);
                dsinfo.nException = 1;
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 获取前几条公告信息
        /// </summary>
        /// <param name="nStar"></param>
        /// <param name="Record_Per_Page"></param>
        /// <returns></returns>
        public datasetinfo selectnotice(int nStar,int Record_Per_Page)
        {
            dsinfo.nException = -1;
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = conn.CreateCommand();
            // With nStar 0 the subquery selects nothing, so the Record_Per_Page newest notices
            // come back; with nStar 10 and Record_Per_Page 5 the rows are the 11th to 15th newest.
            // The two ints are concatenated into the text, and a negative value makes the TOP
            // clause fail, which is logged.
            cmd.CommandText = "select TOP " + Record_Per_Page + " * from ls_notice where id not in (select TOP " + nStar + " id from ls_notice Order by id desc)  Order by id  desc";
            da.SelectCommand = cmd;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception exp)
            {
                exlog.insexception("ls_noticeDAO.cs selectnotice", exp.Message);
                dsinfo.nException = 1;
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 获取前几条公告信息(科室)
        /// </summary>
        /// <param name="nStar"></param>
        /// <param name="Record_Per_Page"></param>
        /// <param name="strDepartment"></param>
        /// <returns></returns>
        public datasetinfo selectnotice(int nStar, int Record_Per_Page, string strDepartment)
        {
            dsinfo.nException = -1;
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = conn.CreateCommand();
            // A notice is shown to a department when its department is the literal '所有' or equals
            // the argument, and its noviceview is '是'. The full condition is repeated in the
            // subquery so that the nStar skipped rows are themselves visible notices; otherwise
            // hidden notices would use up skip slots and pages would overlap or leave gaps.
            cmd.CommandText = "select TOP " + Record_Per_Page + " * from ls_notice where ((department = '所有'  OR  department = @department) AND noviceview='是') AND ( id not in (select TOP " + nStar + " id from ls_notice WHERE ((department = '所有'  OR  department = @department) AND noviceview='是') Order by id desc) ) Order by id  desc";
            // A null department is sent as an empty string instead of as a parameter with no
            // value.
            cmd.Parameters.AddWithValue("@department", strDepartment ?? string.Empty);
            da.SelectCommand = cmd;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception exp)
            {
                exlog.insexception("ls_noticeDAO.cs selectnotice", exp.Message);
                dsinfo.nException = 1;
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 前台 发布人获取公告信息（分页）
        /// </summary>
        /// <param name="nStar"></param>
        /// <param name="Record_Per_Page"></param>
        /// <param name="strManagerid"></param>
        /// <returns></returns>
        public datasetinfo selectnotice_Release(int nStar, int Record_Per_Page,string strManagerid)
        {
            dsinfo.nException = -1;
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = conn.CreateCommand();
            // Restricts both the page and the skipped ids to the given managerid, so the pages
            // match the total from selectrowscount(string).
            cmd.CommandText = "select TOP " + Record_Per_Page + " * from ls_notice where managerid=@managerid" + " AND  id not in (select TOP " + nStar + " id from ls_notice WHERE managerid=@managerid Order by id desc)  Order by id  desc";
            cmd.Parameters.AddWithValue("@managerid", strManagerid ?? string.Empty);
            da.SelectCommand = cmd;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception exp)
            {
                exlog.insexception("ls_noticeDAO.cs selectnotice_Release", exp.Message);
                dsinfo.nException = 1;
                return dsinfo;
            }
            return dsinfo;
        }
        #endregion

        #region 查询公告记录数
        /// <summary>
        /// 查询公告记录数
        /// </summary>
        /// <returns></returns>
        public transitinfo selectrowscount()
        {
            // This is the unfiltered total for selectnotice(int, int); the returned object
            // replaces the trinfo field.
            trinfo = publicclassDAO.rowscount("ls_notice");
            return trinfo;
        }

        /// <summary>
        /// 查询公告记录数(科室)
        /// </summary>
        /// <param name="strDepartment"></param>
        /// <returns></returns>
        public transitinfo selectrowscount_department(string strDepartment)
        {
            // Only nException is reset; rowscount keeps its value from an earlier call until the
            // new count is read.
            trinfo.nException = -1;
            using SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlCommand cmd = conn.CreateCommand();
            // Same condition as the department overload of selectnotice, so this count and those
            // pages cover the same rows.
            cmd.CommandText = "select count(*) from ls_notice where  (department = '所有'  OR  department = @department) AND noviceview='是'";
            cmd.Parameters.AddWithValue("@department", strDepartment ?? string.Empty);
            cmd.CommandType = CommandType.Text;
            try
            {
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }
                // ExecuteScalar returns a single count. After an exception the using declaration
                // still closes the connection.
                trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                conn.Close();
            }
            catch (Exception exp)
            {
                exlog.insexception("ls_noticeDAO.cs selectrowscount_department", exp.Message);
                trinfo.nException = 1;
                return trinfo;
            }
            return trinfo;
        }
        /// <summary>
        /// 发布者查询公告记录数
        /// </summary>
        /// <param name="strManagerid"></param>
        /// <returns></returns>
        public transitinfo selectrowscount(string strManagerid)
        {
            // Counts the notices published under one managerid, which is the total for
            // selectnotice_Release; a null id is sent as an empty string.
            trinfo.nException = -1;
            using SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = "select count(*) from ls_notice where managerid=@managerid";
            cmd.Parameters.AddWithValue("@managerid", strManagerid ?? string.Empty);
            cmd.CommandType = CommandType.Text;
            try
            {
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }
                // count(*) without grouping always returns one row, so Convert.ToInt32 receives a
                // number.
                trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                conn.Close();
            }
            catch (Exception exp)
            {
                exlog.insexception("ls_noticeDAO.cs selectrowscount", exp.Message);
                trinfo.nException = 1;
                return trinfo;
            }
            return trinfo;
        }
        #endregion

        #region insnotice 发布公告

        /// <summary>
        /// 发布公告
        /// </summary>
        /// <param name="strNoticetitle">公告标题</param>
        /// <param name="strNoticecontent">公告内容</param>
        /// <param name="strDepartment">发布部门</param>
        /// <param name="strNoticemanages">发布人</param>
        /// <param name="strManagerid">发布人工号</param>
        /// <param name="strNoviceview">新人可见</param>
        ///  <param name="strFileIsSelected">附件</param>
        /// <returns></returns>
        public transitinfo insnotice(string strNoticetitle, string strNoticecontent, string strDepartment, string strNoticemanages, string strManagerid, string strNoviceview, string strFileIsSelected)
        {
            // rowsnum -1 marks that the insert did not run; nException -1 means no error was
            // caught.
            trinfo.rowsnum = -1;
            trinfo.nException = -1;
            // Each write opens a fresh connection from the decrypted lsstring and holds it only
            // for this one command.
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // The date is passed as a datetime value, so no culture's date text is parsed.
                cmd.CommandText = "INSERT INTO ls_notice (noticetitle,noticecontent,department,noticedate,noticemanages,managerid,noviceview,attachment) " +
                                  " VALUES (@noticetitle,@noticecontent,@department,@noticedate,@noticemanages,@managerid,@noviceview,@attachment)";
                cmd.Parameters.AddWithValue("@noticedate", System.DateTime.Now);
                // SqlClient binds these parameters by name, so the order in which they are added
                // need not follow the column list.
                cmd.Parameters.AddWithValue("@noticetitle", strNoticetitle);
                cmd.Parameters.AddWithValue("@noticecontent", strNoticecontent);
                cmd.Parameters.AddWithValue("@department", strDepartment);
                cmd.Parameters.AddWithValue("@noticemanages", strNoticemanages);
                cmd.Parameters.AddWithValue("@managerid", strManagerid);
                cmd.Parameters.AddWithValue("@noviceview", strNoviceview);
                cmd.Parameters.AddWithValue("@attachment", strFileIsSelected);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                    // Explicit close after a successful insert; if an exception is thrown, the
                    // using block still disposes the connection.
                    conn.Close();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_noticeDAO.cs insnotice", exp.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion

        #region update
        /// <summary>
        /// 修改公告信息
        /// </summary>
        /// <param name="id">公告ID</param>
        /// <param name="strNoticetitle">公告标题</param>
        /// <param name="strNoticecontent">公告内容</param>
        /// <param name="strDepartment">发布部门</param>
        /// <param name="strNoticemanages">发布人</param>
        /// <param name="strManagerid">发布人工号</param>
        /// <param name="strNoviceview">新人可见</param>
        /// <param name="strFileIsSelected">附件</param>
        /// <returns></returns>
        public transitinfo updatenotice(int id,string strNoticetitle,string strNoticecontent,string strDepartment,string strNoticemanages,string strManagerid,string strNoviceview,string strFileIsSelected)
        {
            trinfo.rowsnum = -1;
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // The publisher name and id are both taken from the parameters.
                cmd.CommandText = "UPDATE ls_notice SET noticetitle=@noticetitle,noticecontent=@noticecontent,department=@department,noticemanages=@noticemanages," +
                                  "managerid=@managerid,noviceview=@noviceview,attachment=@attachment where id=@id";
                // Every listed column is overwritten, so callers must pass current values for the
                // fields they mean to keep; noticedate is not in the SET list and keeps the
                // publish time.
                cmd.Parameters.AddWithValue("@id",id);
                cmd.Parameters.AddWithValue("@noticetitle",strNoticetitle);
                cmd.Parameters.AddWithValue("@noticecontent",strNoticecontent);
                cmd.Parameters.AddWithValue("@department",strDepartment);
                cmd.Parameters.AddWithValue("@noticemanages",strNoticemanages);
                cmd.Parameters.AddWithValue("@managerid",strManagerid);
                cmd.Parameters.AddWithValue("@noviceview",strNoviceview);
                cmd.Parameters.AddWithValue("@attachment",strFileIsSelected);

                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // rowsnum counts the notices with this id; 0 after a clean run means none was
                    // found and nothing changed.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception exp)
                {
                    exlog.insexception("ls_noticeDAO.cs updatenotice", exp.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion

        #region delnotice (删除公告)

        /// <summary>
        /// 删除公告
        /// </summary>
        /// <returns></returns>
        public transitinfo delnotice(int nid)
        {
            trinfo.rowsnum = -1;
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Deletes by id only; rowsnum is 0 when no notice has that id.
                cmd.CommandText = "DELETE ls_notice where id=@id";
                cmd.Parameters.AddWithValue("@id", nid);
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
                    exlog.insexception("ls_noticeDAO.cs delnotice", exp.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion


    }
}
