/*
 * Reads, counts, inserts, replies to and deletes rows of the ls_guestbook message table. Paged
 * reads return a datasetinfo whose DataSet holds one page ordered by id descending, and the count
 * methods give the totals for the same filters so a caller can work out page counts. Writes return
 * a transitinfo carrying the affected row count. Methods that run their own SQL catch failures,
 * log the message through ls_exception and set nException to 1. The trinfo and dsinfo fields
 * belong to the instance, so successive calls reset and return the same objects.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;


namespace LS.DAL_SQL
{
    public class ls_guestbookDAO
    {
        /// <summary>
        /// Reused across calls: most methods reset its fields and return this same instance, while
        /// selectrowscount replaces it with the object that ls_publicclass.rowscount returns.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Shared by every select method; each call sets nException to -1 and replaces ds only on
        /// success.
        /// </summary>
        datasetinfo dsinfo = new datasetinfo();
        ls_configstring configstringDAO = new ls_configstring();
        /// <summary>
        /// Supplies the counts for both selectrowscount overloads; its argument is the table name
        /// plus any where clause.
        /// </summary>
        ls_publicclass publicclassDAO = new ls_publicclass();
        ls_exception exlog = new ls_exception();

        #region selectguestbook 读取留言簿
        /// <summary>
        /// 获取留言信息 by id
        /// </summary>
        /// <returns></returns>
        public datasetinfo selectguestbook(int nid)
        {
            // Fill opens the closed connection and closes it again when done, so this method has
            // no explicit Open.
            dsinfo.nException = -1;
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = "select * from ls_guestbook where id =@id";
            // An unknown id yields a table with no rows rather than a failure, and nException
            // stays -1.
            cmd.Parameters.AddWithValue("@id", nid);
            da.SelectCommand = cmd;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception exp)
            {
                // The label names the file and the method; all three selectguestbook overloads log
                // under the same label.
                exlog.insexception("ls_guestbookDAO.cs selectguestbook", exp.Message);
                dsinfo.nException = 1;
                return dsinfo;

            }
            return dsinfo;
        }

        /// <summary>
        /// 获取前几条留言信息
        /// </summary>
        /// <param name="nStar"></param>
        /// <param name="Record_Per_Page"></param>
        /// <returns></returns>
        public datasetinfo selectguestbook(int nStar,int Record_Per_Page)
        {
            dsinfo.nException = -1;
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = conn.CreateCommand();
            // Skips the nStar newest ids and takes the next Record_Per_Page rows by id descending.
            // With nStar 20 and Record_Per_Page 10 the result is the 21st to 30th newest messages,
            // and nStar 0 gives the first page because TOP 0 excludes nothing. Both values are
            // ints, so only digits and a minus sign enter the text; a negative TOP makes SQL
            // Server raise an error, which lands in the catch.
            cmd.CommandText = "select TOP " + Record_Per_Page + " * from ls_guestbook where id not in (select TOP " + nStar + " id from ls_guestbook Order by id desc)  Order by id  desc";
            da.SelectCommand = cmd;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception exp)
            {
                dsinfo.nException = 1;
                exlog.insexception("ls_guestbookDAO.cs selectguestbook", exp.Message);
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询留言
        /// </summary>
        /// <param name="nStar"></param>
        /// <param name="Record_Per_Page"></param>
        /// <param name="strZhengjian"></param>
        /// <returns></returns>
        public datasetinfo selectguestbook(int nStar, int Record_Per_Page, string strZhengjian)
        {
            dsinfo.nException = -1;
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = conn.CreateCommand();
            // The [证件号] filter is repeated inside the subquery so that the skipped rows are
            // counted among matching messages only; filtering just the outer query would skip ids
            // that belong to other numbers and shift the pages.
            cmd.CommandText = "select TOP " + Record_Per_Page + " * from ls_guestbook where ([证件号]=@zhengjian) AND (id not in (select TOP " + nStar + " id from ls_guestbook where ([证件号]=@zhengjian) Order by id desc) ) Order by id  desc";
            // A null argument is sent as an empty string instead of as a parameter with no value.
            cmd.Parameters.AddWithValue("@zhengjian", strZhengjian ?? string.Empty);
            da.SelectCommand = cmd;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception exp)
            {
                dsinfo.nException = 1;
                exlog.insexception("ls_guestbookDAO.cs selectguestbook", exp.Message);
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询科室留言
        /// </summary>
        /// <param name="nStar"></param>
        /// <param name="Record_Per_Page"></param>
        /// <param name="strDepartment"></param>
        /// <returns></returns>
        public datasetinfo selectguestbook_department(int nStar, int Record_Per_Page, string strDepartment)
        {
            dsinfo.nException = -1;
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = conn.CreateCommand();
            // Same paging as the [证件号] overload, with department as the filter in both the outer
            // query and the subquery.
            cmd.CommandText = "select TOP " + Record_Per_Page + " * from ls_guestbook where department =@department AND (id not in (select TOP " + nStar + " id from ls_guestbook where department =@department Order by id desc) ) Order by id  desc";
            cmd.Parameters.AddWithValue("@department", strDepartment ?? string.Empty);
            da.SelectCommand = cmd;
            try
            {
                da.Fill(ds);
                dsinfo.ds = ds;
            }
            catch (Exception exp)
            {
                dsinfo.nException = 1;
                exlog.insexception("ls_guestbookDAO.cs selectguestbook_department", exp.Message);
                return dsinfo;
            }
            return dsinfo;
        }
                
        #endregion

        #region selectrowscount 查询留言记录数

        /// <summary>
        /// 查询留言记录数
        /// </summary>
        /// <returns></returns>
        public transitinfo selectrowscount()
        {
            // This is the total for the unfiltered paged selectguestbook; the returned object
            // replaces the trinfo field.
            trinfo = publicclassDAO.rowscount("ls_guestbook");
            return trinfo;
        }

        /// <summary>
        /// 查询留言记录数
        /// </summary>
        /// <param name="strZhengjian"></param>
        /// <returns></returns>
        public transitinfo selectrowscount(string strZhengjian)
        {
            // Builds the where clause as text: each single quote in the number is doubled so the
            // value stays inside one SQL string literal, and null becomes an empty literal. The
            // count uses the same filter as the three-argument selectguestbook.
            trinfo = publicclassDAO.rowscount("ls_guestbook where [证件号]='"+(strZhengjian ?? string.Empty).Replace("'", "''")+"'");
            return trinfo;
        }

        #endregion

        #region updateguestbook 回复留言

        /// <summary>
        /// 回复留言
        /// </summary>
        /// <param name="id">留言ID</param>
        /// <param name="strContent">回复内容</param>
        /// <param name="strManageName">回复人</param>
        /// <param name="strManageZhengjian">回复人证件号</param>
        /// <returns></returns>
        public transitinfo updateguestbook(int id, string strContent, string strManageName, string strManageZhengjian)
        {
            // rowsnum stays -1 only when the command does not run; 0 after a clean run means no
            // message has that id and nothing was changed.
            trinfo.nException = -1;
            trinfo.rowsnum = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // The reply time is passed as a datetime value. The reply fields overwrite any
                // earlier reply on that message.
                cmd.CommandText = "UPDATE ls_guestbook SET [回复时间]=@replytime,[回复内容]=@content,[回复人]=@managename ,[回复人证件号]= @managezhengjian where id=@id";
                cmd.Parameters.AddWithValue("@replytime", System.DateTime.Now);
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Parameters.AddWithValue("@content", strContent);
                cmd.Parameters.AddWithValue("@managename", strManageName);
                cmd.Parameters.AddWithValue("@managezhengjian", strManageZhengjian);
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
                    exlog.insexception("ls_guestbookDAO.cs updateguestbook", exp.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo; 
        }
        #endregion

        #region 删除留言

        /// <summary>
        /// 删除留言
        /// </summary>
        /// <param name="nid"></param>
        /// <returns></returns>
        public transitinfo delguestbook(int nid)
        {
            // After a clean run rowsnum is the number of rows with that id that were deleted, and
            // 0 if there were none.
            trinfo.rowsnum = -1;
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "DELETE ls_guestbook where id=@id";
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
                    exlog.insexception("ls_guestbookDAO.cs delguestbook", exp.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion

        #region 添加留言
        /// <summary>
        /// Adds one message stamped with the current local time. The reply columns are not part of
        /// this insert; updateguestbook sets them later.
        /// </summary>
        public transitinfo insguestbook(string strZhengjian, string strName, string strDepartment, string strNeirong)
        {
            trinfo.rowsnum = -1;
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "INSERT INTO ls_guestbook  ([证件号],[留言人],[department],[留言时间],[留言内容])" +
                                  "VALUES (@strZhengjian,@strName,@department,@guestbooktime,@strNeirong)";
                cmd.Parameters.AddWithValue("@strZhengjian", strZhengjian);
                cmd.Parameters.AddWithValue("@strName", strName);
                cmd.Parameters.AddWithValue("@department", strDepartment);
                // The time is sent as a DateTime value.
                cmd.Parameters.AddWithValue("@guestbooktime", System.DateTime.Now);
                cmd.Parameters.AddWithValue("@strNeirong", strNeirong);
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
                    exlog.insexception("ls_guestbookDAO.cs insguestbook", exp.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        #endregion

        #region 查询科室留言记录数
        /// <summary>
        /// Counts messages for one department with the same filter as selectguestbook_department.
        /// The using declaration disposes the connection when the method returns, including on the
        /// return from the catch.
        /// </summary>
        public transitinfo selectrowscount_department(string strDepartment)
        {
            trinfo.nException = -1;
            using SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = "select count(*) from ls_guestbook where department=@department  ";
            cmd.Parameters.AddWithValue("@department", strDepartment ?? string.Empty);
            cmd.CommandType = CommandType.Text;
            try
            {
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }
                // count(*) without grouping always yields one row, so ExecuteScalar returns a
                // number here.
                trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                conn.Close();
            }
            catch (Exception exp)
            {
                exlog.insexception("ls_guestbookDAO.cs selectrowscount_department", exp.Message);
                trinfo.nException = 1;
                return trinfo;
            }
            return trinfo;
        }
        #endregion
    }
}
