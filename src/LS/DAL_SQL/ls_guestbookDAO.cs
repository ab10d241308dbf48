/*
 * Reads and writes the ls_guestbook message table in SQL Server through the "lsstring" connection
 * string. Reads come back as a datasetinfo holding a filled DataSet. Counts, replies, deletes and
 * inserts come back as a transitinfo holding a row count. On any exception a method logs the
 * message through exlog, puts a fixed text in strException and returns early, so callers check
 * strException rather than catching. The paged selectguestbook overloads pair with the
 * selectrowscount overloads of the same filter, which lets a caller turn a total into a page
 * count.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Configuration;
using LS.Model;

namespace LS.DAL_SQL
{
    public class ls_guestbookDAO
    {         
        /// <summary>
        /// Most calls replace the result field with a new object at their start, so each returned
        /// object belongs to that call. A later call on the same instance reassigns the field
        /// without changing an object already handed out.
        /// </summary>
        private transitinfo trinfo = new transitinfo();
        private datasetinfo dsinfo = new datasetinfo();
        // 其他类实例化 
        private ls_publicclass publicclassDAO = new ls_publicclass();        
        // 日志类实例化 
        private ls_exception exlog = new ls_exception();

        public datasetinfo selectguestbook(int nid)
        {
            dsinfo = new datasetinfo();
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand selectCmd = cn.CreateCommand();
            selectCmd.CommandText = "select * from ls_guestbook where id =@id";
            selectCmd.Parameters.AddWithValue("@id", nid);
            da.SelectCommand = selectCmd;
            try
            {
                // Fill opens the closed connection itself and closes it again afterward, so no
                // explicit Open is needed. An id that matches nothing leaves an empty table rather
                // than an error.
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                // 插入异常日志
                exlog.insexception("ls_guestbookDAO.cs selectguestbook", ex.Message);

                dsinfo.strException = "查询留言异常。";
                return dsinfo;
            } // try-catch
            return dsinfo;
        } // selectguestbook()

        public datasetinfo selectguestbook(int nStar, int Record_Per_Page)
        {
            dsinfo = new datasetinfo();
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand selectCmd = cn.CreateCommand();
            // Pages by skipping: the inner query takes the nStar highest ids, and the outer query
            // returns the next Record_Per_Page ids below them, newest first. For nStar 20 and
            // Record_Per_Page 10 it skips the ids ranked 1–20 and returns ranks 21–30. With nStar
            // 0 the inner TOP 0 is empty, NOT IN excludes nothing, and the first page results.
            selectCmd.CommandText = "select TOP " + Record_Per_Page + " * from ls_guestbook where id not in (select TOP " + nStar + " id from ls_guestbook Order by id desc)  Order by id  desc";
            da.SelectCommand = selectCmd;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                dsinfo.strException = "查询留言异常。";

                // 插入异常日志
                exlog.insexception("ls_guestbookDAO.cs selectguestbook", ex.Message);

                return dsinfo;
            } // try-catch
            return dsinfo;
        } // selectguestbook()



        public datasetinfo selectguestbook(int nStar, int Record_Per_Page, string strZhengjian)
        {
            dsinfo = new datasetinfo();
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand selectCmd = cn.CreateCommand();
            // Uses the same skip-and-take paging, with the id-number filter in both the inner and
            // the outer query, so ranks are counted only among that person's messages. Without it
            // in the inner query, other people's newer messages would use up the skipped slots.
            selectCmd.CommandText = "select TOP " + Record_Per_Page + " * from ls_guestbook where ([证件号]=@zhengjian) AND (id not in (select TOP " + nStar + " id from ls_guestbook where ([证件号]=@zhengjian) Order by id desc) ) Order by id  desc";
            // A null number becomes an empty string, which matches only rows whose number is
            // empty.
            selectCmd.Parameters.AddWithValue("@zhengjian", strZhengjian ?? "");
            da.SelectCommand = selectCmd;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                dsinfo.strException = "查询留言异常。";

                // 插入异常日志
                exlog.insexception("ls_guestbookDAO.cs selectguestbook", ex.Message);

                return dsinfo;
            } // try-catch
            return dsinfo;
        } // selectguestbook()


        public datasetinfo selectguestbook(int nStar, int Record_Per_Page, string strIndustry, string strDepartment, string strPost)
        {
            // Users whose post is 单位管理 or 单位查看 see only their own department within the industry;
            // every other post sees the whole industry. The matching selectrowscount overload
            // repeats this rule, and the two must stay alike or the totals will disagree with the
            // pages.
            string strSQLPath = "(industry=@industry)";
            if ((strPost == "单位管理") || (strPost == "单位查看"))
            {
                strSQLPath = "(industry=@industry AND department=@department)";
            }
            dsinfo = new datasetinfo();
            SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand selectCmd = cn.CreateCommand();
            // The filter fragment goes into both the outer and the inner query, so ranks are
            // counted within the filtered set, as in the id-number overload.
            selectCmd.CommandText = "select TOP " + Record_Per_Page + " * from ls_guestbook where " + strSQLPath + " AND (id not in (select TOP " + nStar + " id from ls_guestbook where " + strSQLPath + " Order by id desc) ) Order by id  desc";
            selectCmd.Parameters.AddWithValue("@industry", strIndustry ?? "");
            // @department is added even when the fragment does not reference it; the unused
            // parameter is sent with the command and ignored.
            selectCmd.Parameters.AddWithValue("@department", strDepartment ?? "");
            da.SelectCommand = selectCmd;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception ex)
            {
                dsinfo.strException = "查询留言异常。";

                // 插入异常日志
                exlog.insexception("ls_guestbookDAO.cs selectguestbook", ex.Message);

                return dsinfo;
            } // try-catch
            return dsinfo;
        } // selectguestbook()



        // 查询留言信息总记录数
        public transitinfo selectrowscount()
        {
            // Counts every row through the shared helper, which supplies its own transitinfo, so
            // the field takes whatever object that helper returns.
            trinfo = publicclassDAO.rowscount("ls_guestbook");            
            return trinfo;
        } // selectrowscount()

        // 查询查询条件满足的留言信息总记录数
        public transitinfo selectrowscount(string strZhengjian)
        {
            // The helper receives the table name and a where clause as one string. Single quotes
            // in the number are doubled so the value stays inside the literal; for example, O'Ne
            // becomes O''Ne. A null number counts the rows with an empty number.
            trinfo = publicclassDAO.rowscount("ls_guestbook where [证件号]='" + (strZhengjian ?? "").Replace("'", "''") +  "'");
            return trinfo;
        } // selectrowscount()

        // 查询查询条件满足的留言信息总记录数        
        public transitinfo selectrowscount(string strIndustry, string strDepartment, string strPost)
        {
            string strSQLPath = "(industry=@industry)";
            if ((strPost == "单位管理") || (strPost == "单位查看"))
            {
                strSQLPath = "(industry=@industry AND department=@department)";
            }                        
            trinfo=new transitinfo();
            using (SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = cn.CreateCommand();        
                // Applies the same department rule as the paged overload, so the total matches the
                // set being paged.
                cmd.CommandText = "select count(*) from ls_guestbook where " + strSQLPath + "  ";
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@industry", strIndustry ?? "");
                cmd.Parameters.AddWithValue("@department", strDepartment ?? "");
                try
                {
                    if (cn.State == ConnectionState.Closed)
                        cn.Open();
                    // ExecuteScalar returns the single count as an object, and it is converted to
                    // int here.
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_guestbookDAO.cs selectrowscount",ex.Message);                    
                    trinfo.strException = "查询留言异常。";
                    return trinfo;
                }
            }
            return trinfo;

        } // selectrowscount()

        public transitinfo updateguestbook(int id, string strContent, string strManageName, string strManageZhengjian)
        {
            trinfo = new transitinfo();
            using (SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.Text;                
                // Writes the reply fields onto the existing message row and leaves the message
                // itself unchanged. rowsnum is 1 when the id exists and 0 when it does not.
                cmd.CommandText = "UPDATE ls_guestbook SET [回复时间]=@replytime,[回复内容]=@content,[回复人]=@managename ,[回复人证件号]= @managezhengjian where id=@id";
                // The reply time is passed as a datetime value.
                cmd.Parameters.AddWithValue("@replytime", DateTime.Now);
                cmd.Parameters.AddWithValue("@id", id);
                // A null argument leaves its parameter without a value, so SQL Server rejects the
                // statement and the catch reports it through strException.
                cmd.Parameters.AddWithValue("@content", strContent);
                cmd.Parameters.AddWithValue("@managename", strManageName);
                cmd.Parameters.AddWithValue("@managezhengjian", strManageZhengjian);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                        cn.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_guestbookDAO.cs updateguestbook", ex.Message);
                    trinfo.strException = "留言回复异常。";
                    return trinfo;
                }
            }
            return trinfo;
        } // updateguestbook

        // 删除留言
        public transitinfo delguestbook(int nid)
        {
            trinfo = new transitinfo();
            using (SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // rowsnum is 0 when no message has this id; a missing id is not treated as an
                // error.
                cmd.CommandText = "DELETE ls_guestbook where id=@id";
                cmd.Parameters.AddWithValue("@id", nid);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                        cn.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_guestbookDAO.cs delguestbook",ex.Message);
                    trinfo.strException = "删除留言异常。";
                    return trinfo;
                }
            }
            return trinfo;
        } // delguestbook

        // 批量删除留言
        public transitinfo delguestbook(int nIdStar, int nIdEnd)
        {
            trinfo = new transitinfo();
            using (SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Both bounds are inclusive, so 5 and 8 delete ids 5, 6, 7 and 8. A start above
                // the end matches nothing and rowsnum is 0.
                cmd.CommandText = "DELETE ls_guestbook where id>=@nIdStar AND id<=@nIdEnd";
                cmd.Parameters.AddWithValue("@nIdStar", nIdStar);
                cmd.Parameters.AddWithValue("@nIdEnd", nIdEnd);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                        cn.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_guestbookDAO.cs delguestbook", ex.Message);
                    trinfo.strException = "删除留言异常。";
                    return trinfo;
                }
            }
            return trinfo;
        } // delguestbook


        // 添加留言
        public transitinfo insguestbook(string strZhengjian, string strName, string strIndustry, string strDepartment, string strNeirong)
        {
            trinfo = new transitinfo();
            using (SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // id is not in the column list, so the table supplies it. The reply columns stay
                // empty until updateguestbook fills them.
                cmd.CommandText = "INSERT INTO ls_guestbook  ([证件号],[留言人],[industry],[department],[留言时间],[留言内容])VALUES (@strZhengjian,@strName,@industry,@department,@guestbooktime,@strNeirong)";
                cmd.Parameters.AddWithValue("@strZhengjian", strZhengjian);
                cmd.Parameters.AddWithValue("@strName", strName);
                cmd.Parameters.AddWithValue("@industry", strIndustry);
                cmd.Parameters.AddWithValue("@department", strDepartment);
                // The message time is passed as a datetime value in local time.
                cmd.Parameters.AddWithValue("@guestbooktime", DateTime.Now);
                cmd.Parameters.AddWithValue("@strNeirong", strNeirong);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                        cn.Open();
                    // rowsnum is 1 after a successful insert.
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_guestbookDAO.cs insguestbook",ex.Message);
                    trinfo.strException = "添加留言异常。";
                    return trinfo;
                }
            }
            return trinfo;
        } // insguestbook()
    }
}
