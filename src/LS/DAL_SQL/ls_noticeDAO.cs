/*
 * Reads, counts, adds, changes and deletes notices in the ls_notice table through ADO.NET, each
 * call opening its own connection from the lsstring connection string. List queries page by id in
 * descending order, taking TOP n rows whose id is not among the first nStar ids. Each list filter
 * has a count method with the same filter, so page totals line up with the pages returned. Results
 * come back in datasetinfo (a DataSet) or transitinfo (row counts); on any exception the message
 * is logged through ls_exception, strException is set and the object is returned rather than the
 * exception thrown.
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
        /// Fields reused as return values: each method replaces the field before filling it, so an
        /// earlier call's result is not carried over, but the field keeps only the most recent
        /// result.
        /// </summary>
        datasetinfo dsinfo = new datasetinfo();
        transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Shared helper, used here only by selectrowscount() to count the rows of a table given by
        /// name.
        /// </summary>
        ls_publicclass publicclassDAO = new ls_publicclass();//公共
        ls_exception exlog = new ls_exception(); //异常类
        /// <summary>
        /// Looks up one notice by id with all columns, noticecontent included; an id that does not
        /// exist gives a result table with no rows rather than an error.
        /// </summary>
        public datasetinfo selectnotice(int nid)
        { 
            dsinfo = new datasetinfo();
            //链接数据库连接
            using (SqlConnection pubcnn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                //定义要使用的1)DataAdapter、2)DataSet对像的对像实体
                SqlDataAdapter datasetcnn = new SqlDataAdapter();
                DataSet pubdataset = new DataSet();
                SqlCommand cmd = pubcnn.CreateCommand();
                cmd.CommandText = "select * from ls_notice where id =@id";
                //添加sql参数
                cmd.Parameters.AddWithValue("@id", nid);
                //运行要执行的SSQL语句并存储结果集
                datasetcnn.SelectCommand = cmd;
                // Fill opens and closes the connection itself; on failure ds is not assigned by
                // this call, so callers should test strException before reading ds.
                try
                {
                    //运行SQL语句并放到DataSet中
                    datasetcnn.Fill(pubdataset);
                    //返回DataSet结果集
                    dsinfo.ds = pubdataset;//查询公告结果集
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_noticeDAO.cs selectnotice", ex.Message);
                    dsinfo.strException = "查询公告异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// Returns the single notice with the highest id; an empty table gives a result table with
        /// no rows.
        /// </summary>
        public datasetinfo selectnotice()
        { 
            dsinfo = new datasetinfo();
            //链接数据库连接
            using (SqlConnection pubcnn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                //定义要使用的1)DataAdapter、2)DataSet对像的对像实体
                SqlDataAdapter datasetcnn = new SqlDataAdapter();
                DataSet pubdataset = new DataSet();
                SqlCommand cmd = pubcnn.CreateCommand();
                cmd.CommandText = "select TOP 1 * from ls_notice Order by id "+" desc";
                //运行要执行的SSQL语句并存储结果集
                datasetcnn.SelectCommand = cmd;
                try
                {
                    //运行SQL语句并放到DataSet中
                    datasetcnn.Fill(pubdataset);
                    //返回DataSet结果集
                    dsinfo.ds = pubdataset;//查询公告结果集
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_noticeDAO.cs selectnotice", ex.Message);
                    dsinfo.strException = "查询公告异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// Pages over all notices, highest id first, whatever their industry, department or
        /// noviceview. The inner TOP nStar query picks the ids to skip and the outer TOP
        /// Record_Per_Page takes the next ones: with nStar 20 and Record_Per_Page 10 the 20 highest
        /// ids are skipped and the ids ranked 21 to 30 are returned. nStar 0 skips nothing and
        /// gives the first page. The column list leaves out noticecontent.
        /// </summary>
        public datasetinfo selectnotice(int nStar, int Record_Per_Page)
        
        {
            dsinfo = new datasetinfo();
            //链接数据库连接
            using (SqlConnection pubcnn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                //定义要使用的1)DataAdapter、2)DataSet对像的对像实体
                SqlDataAdapter datasetcnn = new SqlDataAdapter();
                DataSet pubdataset = new DataSet();
                SqlCommand cmd = pubcnn.CreateCommand();
                // Both queries must order by id desc: the inner one must skip the same rows the
                // outer one would list first, or pages would overlap or leave gaps.
                cmd.CommandText = "select TOP "+Record_Per_Page+" id,noticetitle,industry,department,noticedate,noticemanages,managerid,noviceview from ls_notice where"
                               +" id not in (select TOP "+nStar+" id from ls_notice Order by id"+" desc)"
                               +"  Order by id " + " desc";
                //运行要执行的SSQL语句并存储结果集
                datasetcnn.SelectCommand = cmd;
                try
                {
                    //运行SQL语句并放到DataSet中
                    datasetcnn.Fill(pubdataset);
                    //返回DataSet结果集
                    dsinfo.ds = pubdataset;//查询公告结果集
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_noticeDAO.cs selectnotice", ex.Message);
                    dsinfo.strException = "查询公告异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// Pages like the three-argument selectnotice, but only over notices whose industry is
        /// '所有'. The filter is repeated in the inner query so nStar counts only such rows: nStar 10
        /// skips the ten highest '所有' ids even if other notices lie between them. noviceview is not
        /// checked here. selectrowscount_all gives the matching total.
        /// </summary>
        public datasetinfo selectnotice_all(int nStar, int Record_Per_Page)
        
        {
            dsinfo = new datasetinfo();
            //链接数据库连接
            using (SqlConnection pubcnn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                //定义要使用的1)DataAdapter、2)DataSet对像的对像实体
                SqlDataAdapter datasetcnn = new SqlDataAdapter();
                DataSet pubdataset = new DataSet();
                SqlCommand cmd = pubcnn.CreateCommand();
                cmd.CommandText = "select TOP " + Record_Per_Page + " id,noticetitle,industry,department,noticedate,noticemanages,managerid,noviceview from ls_notice where industry='所有' AND ("
                               + "   id not in (select TOP " + nStar + " id from ls_notice where industry='所有' Order by id" + " desc)  " 
                               + " ) Order by id " + " desc";
                //运行要执行的SSQL语句并存储结果集
                datasetcnn.SelectCommand = cmd;
                try
                {
                    //运行SQL语句并放到DataSet中
                    datasetcnn.Fill(pubdataset);
                    //返回DataSet结果集
                    dsinfo.ds = pubdataset;//查询公告结果集
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_noticeDAO.cs selectnotice_all", ex.Message);
                    dsinfo.strException = "查询公告异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        //查询公告By人员权限
        public datasetinfo selectnotice(int nStar, int Record_Per_Page, string strIndustry, string strDepartment)
        {
            // A notice is listed when noviceview is '是' and either its industry is '所有', or its
            // industry equals strIndustry with department '所有', or both industry and department
            // match. The predicate appears twice, in the page query and in the skipped-id
            // subquery, so skipping counts only listable notices; change both together and keep
            // selectrowscount(string, string) in step. Unlike the other list forms this returns
            // every column, noticecontent included.
            dsinfo = new datasetinfo();
            //链接数据库连接
            using (SqlConnection pubcnn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                //定义要使用的1)DataAdapter、2)DataSet对像的对像实体
                SqlDataAdapter datasetcnn = new SqlDataAdapter();
                DataSet pubdataset = new DataSet();
                SqlCommand cmd = pubcnn.CreateCommand();
                cmd.CommandText = "select TOP " + Record_Per_Page + " * from ls_notice where ((industry = '所有' OR (industry =@industry"
                               + " AND department = '所有') OR   (industry =@industry AND department = @department)) AND noviceview='是') AND ("
                               + " id not in (select TOP " + nStar +" id from ls_notice WHERE (industry = '所有' OR (industry =@industry"
                               + " AND department = '所有') OR   (industry =@industry AND department = @department"
                               + ")) AND noviceview='是' Order by id " + " desc) " 
                               + " ) Order by id  " + " desc";
                //添加sql参数
                cmd.Parameters.AddWithValue("@industry", strIndustry ?? "");
                // A null argument becomes an empty string, so each named parameter always has a
                // value; @industry and @department each appear several times in the text but are
                // bound once.
                cmd.Parameters.AddWithValue("@department", strDepartment ?? "");
                //运行要执行的SSQL语句并存储结果集
                datasetcnn.SelectCommand = cmd;
                try
                {
                    //运行SQL语句并放到DataSet中
                    datasetcnn.Fill(pubdataset);
                    //返回DataSet结果集
                    dsinfo.ds = pubdataset;//查询公告结果集
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_noticeDAO.cs selectnotice", ex.Message);
                    dsinfo.strException = "查询公告异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// Pages over the notices whose managerid equals strManagerid, skipping and ordering as
        /// above, with null treated as an empty managerid; a manager with no notices gets a table
        /// with no rows. selectrowscount(string) gives the matching total.
        /// </summary>
        public datasetinfo selectnotice(int nStar, int Record_Per_Page,string strManagerid)

        {
            dsinfo = new datasetinfo();
            //链接数据库连接
            using (SqlConnection pubcnn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                //定义要使用的1)DataAdapter、2)DataSet对像的对像实体
                SqlDataAdapter datasetcnn = new SqlDataAdapter();
                DataSet pubdataset = new DataSet();
                SqlCommand cmd = pubcnn.CreateCommand();
                cmd.CommandText = "select TOP " + Record_Per_Page + " id,noticetitle,industry,department,noticedate,noticemanages,managerid,noviceview from ls_notice where managerid=@managerid AND "
                               + " id not in (select TOP " + nStar + " id from ls_notice WHERE managerid=@managerid Order by id" + " desc)"
                               + "  Order by id " + " desc";
                //添加sql参数
                cmd.Parameters.AddWithValue("@managerid", strManagerid ?? "");
                //运行要执行的SSQL语句并存储结果集
                datasetcnn.SelectCommand = cmd;
                try
                {
                    //运行SQL语句并放到DataSet中
                    datasetcnn.Fill(pubdataset);
                    //返回DataSet结果集
                    dsinfo.ds = pubdataset;//查询公告结果集
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_noticeDAO.cs selectnotice", ex.Message);
                    dsinfo.strException = "查询公告异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        //总条数
        public transitinfo selectrowscount()
        { 
            // The unfiltered total for the whole table, matching the two-argument selectnotice;
            // trinfo becomes the helper's own result object, strException included, rather than a
            // new instance.
            trinfo = publicclassDAO.rowscount("ls_notice");
            return trinfo;
        }
        //总条数
        public transitinfo selectrowscount_all()
        {
            // Counts only notices with industry '所有', the same filter selectnotice_all pages over:
            // for example 25 such rows at 10 per page are covered by nStar 0, 10 and 20.
            trinfo = new transitinfo();
            using (SqlConnection pubcnn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = pubcnn.CreateCommand();
                cmd.CommandText = "select count(*) from ls_notice where industry='所有'";
                cmd.CommandType = CommandType.Text;
                try
                {
                                // ExecuteNonQuery and ExecuteScalar, unlike Fill, need an open
                                // connection; leaving the using block closes it after both success
                                // and failure.
                                if (pubcnn.State == ConnectionState.Closed)
                                    pubcnn.Open();
                                // count(*) always yields exactly one row, so ExecuteScalar returns
                                // a value and Convert.ToInt32 turns it into rowscount.
                                trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_noticeDAO.cs selectrowscount_all", ex.Message);
                    trinfo.strException = "查询公告异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
      //总条数  按人员权限查询
        public transitinfo selectrowscount(string strIndustry, string strDepartment)
        {
            // Uses the same visibility predicate as the four-argument selectnotice, noviceview '是'
            // included, so the total agrees with the pages that method returns; edit the two
            // together.
            trinfo = new transitinfo();
            using (SqlConnection pubcnn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = pubcnn.CreateCommand();
                cmd.CommandText = "select count(*) from ls_notice where  (industry = '所有' OR (industry =@industry"
                               + " AND department = '所有') OR   (industry =@industry AND department = @department"
                               + ")) AND noviceview='是'";
                cmd.Parameters.AddWithValue("@industry", strIndustry ?? "");
                cmd.Parameters.AddWithValue("@department", strDepartment ?? "");
                cmd.CommandType = CommandType.Text;
                try
                {
                    if (pubcnn.State == ConnectionState.Closed)
                        pubcnn.Open();
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_noticeDAO.cs selectrowscount", ex.Message);
                    trinfo.strException = "查询公告异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        public transitinfo selectrowscount(string strManagerid)
        {
            // Counts the notices whose managerid equals strManagerid, matching the three-argument
            // selectnotice; null is counted as an empty managerid.
            trinfo = new transitinfo();
            using (SqlConnection pubcnn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = pubcnn.CreateCommand();
                cmd.CommandText = "select count(*) from ls_notice where managerid=@managerid";
                cmd.Parameters.AddWithValue("@managerid", strManagerid ?? "");
                cmd.CommandType = CommandType.Text;
                try
                {
                    if (pubcnn.State == ConnectionState.Closed)
                        pubcnn.Open();
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_noticeDAO.cs selectrowscount", ex.Message);
                    trinfo.strException = "查询公告异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        public transitinfo insnotice(string strNoticetitle, string strNoticecontent, string strIndustry, string strDepartment, string strNoticemanages, string strManagerid, string strNoviceview, string strFileIsSelected)
        {
            // Adds one notice; rowsnum is the number of rows inserted. noticedate comes from the
            // local clock of the calling process, not from an argument. id is left out of the
            // column list, so its value comes from the database, and the paging queries order by
            // it.
            trinfo = new transitinfo();
            using (SqlConnection pubcnn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = pubcnn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "INSERT INTO ls_notice (noticetitle,noticecontent,industry,department,noticedate,noticemanages,managerid,noviceview,attachment)"
                               +"  VALUES (@noticetitle,@noticecontent,@industry,@department,@noticedate,@noticemanages,@managerid,@noviceview,@attachment)";
                //加参数
                cmd.Parameters.AddWithValue("@noticetitle", strNoticetitle);
                cmd.Parameters.AddWithValue("@noticecontent", strNoticecontent);
                cmd.Parameters.AddWithValue("@industry", strIndustry);
                cmd.Parameters.AddWithValue("@department", strDepartment);
                // Passed as a datetime value. Ordering everywhere uses id, not this date.
                cmd.Parameters.AddWithValue("@noticedate", DateTime.Now);
                cmd.Parameters.AddWithValue("@noticemanages", strNoticemanages);
                cmd.Parameters.AddWithValue("@managerid", strManagerid);
                cmd.Parameters.AddWithValue("@noviceview", strNoviceview);
                cmd.Parameters.AddWithValue("@attachment", strFileIsSelected);
                try
                {
                                if (pubcnn.State == ConnectionState.Closed)
                                    pubcnn.Open();
                                trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_noticeDAO.cs insnotice", ex.Message);
                    trinfo.strException = "添加公告异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        public transitinfo updatenotice(int id, string strNoticetitle, string strNoticecontent, string strIndustry, string strDepartment, string strNoticemanages, string strManagerid, string strNoviceview, string strFileIsSelected)
        {
            // Overwrites every listed column of the notice with the given id, attachment included,
            // while noticedate keeps its stored value; rowsnum is 0 when no notice has that id.
            trinfo = new transitinfo();
            using (SqlConnection pubcnn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = pubcnn.CreateCommand();
                cmd.CommandType = CommandType.Text;

                cmd.CommandText = "UPDATE ls_notice SET noticetitle=@noticetitle,noticecontent=@noticecontent,industry=@industry,department=@department,noticemanages=@noticemanages,managerid=@managerid,noviceview=@noviceview ,attachment=@attachment where id=@id";
                //加参数
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Parameters.AddWithValue("@noticetitle", strNoticetitle);
                cmd.Parameters.AddWithValue("@noticecontent", strNoticecontent);
                cmd.Parameters.AddWithValue("@industry", strIndustry);
                cmd.Parameters.AddWithValue("@department", strDepartment);
                cmd.Parameters.AddWithValue("@noticemanages", strNoticemanages);
                cmd.Parameters.AddWithValue("@managerid", strManagerid);
                cmd.Parameters.AddWithValue("@noviceview", strNoviceview);
                cmd.Parameters.AddWithValue("@attachment", strFileIsSelected);
                try
                {
                                if (pubcnn.State == ConnectionState.Closed)
                                    pubcnn.Open();
                                trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_noticeDAO.cs updatenotice", ex.Message);
                    trinfo.strException = "修改公告异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        public transitinfo delnotice(int nid)
        {
            // Deletes the notice with this id; rowsnum is the number of rows removed, 0 when none
            // has that id.
            trinfo = new transitinfo();
            using (SqlConnection pubcnn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = pubcnn.CreateCommand();
                cmd.CommandType = CommandType.Text;

                cmd.CommandText = "DELETE ls_notice where id=@id";
                //加参数
                cmd.Parameters.AddWithValue("@id", nid);
                try
                {
                                if (pubcnn.State == ConnectionState.Closed)
                                    pubcnn.Open();
                                trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_noticeDAO.cs delnotice", ex.Message);
                    trinfo.strException = "删除公告异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        public transitinfo delnotice(int nIdStar, int nIdEnd)
        {
            // Deletes all notices whose ids lie from nIdStar to nIdEnd, both ends included: 5 and
            // 8 remove ids 5, 6, 7 and 8 where present. If nIdStar is greater than nIdEnd nothing
            // matches and rowsnum is 0.
            trinfo = new transitinfo();
            using (SqlConnection pubcnn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = pubcnn.CreateCommand();
                cmd.CommandType = CommandType.Text;

                cmd.CommandText = "DELETE ls_notice where id>=@nIdStar AND id<=@nIdEnd";
                //加参数
                cmd.Parameters.AddWithValue("@nIdStar", nIdStar);
                cmd.Parameters.AddWithValue("@nIdEnd", nIdEnd);
                try
                {
                                if (pubcnn.State == ConnectionState.Closed)
                                    pubcnn.Open();
                                trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_noticeDAO.cs delnotice", ex.Message);
                    trinfo.strException = "删除公告异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

    }

}
