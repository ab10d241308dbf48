/*
 * Reads, adds, updates and deletes rows of ls_stafflog, which records login attempts keyed by 证件号
 * with a 密码验证 result. selecterrornum counts the failed attempts since the newest 正确 entry, and
 * updatestafflogzhuantai marks the newest entry as 正确, which resets that count. Unlike the manager
 * class, most methods reuse the single trinfo and dsinfo objects rather than creating new ones.
 * Values such as rowsnum or errnum therefore remain on the returned object until a later call
 * overwrites them. The query methods create a SqlConnection outside a using block and let Fill
 * open and close it.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using LS.Model;
using LS.Common;

namespace LS.DAL_SQL
{
    /// <summary>
    /// Every instance owns one dsinfo and one trinfo object, and most methods mutate and return
    /// those same objects.
    /// </summary>
    public class ls_stafflogDAO
    {
        /// <summary>
        /// 查询登陆信息
        /// </summary>
        public datasetinfo selectstafflog(int nStar, int Record_Per_Page)
        {
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            //-3>>
            dsinfo.nException = -1;
            // ------------------------

            SqlDataAdapter adapter = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = conn.CreateCommand();
            // This query pages through the log, newest first. It skips the newest nStar ids and
            // takes the next Record_Per_Page rows. With nStar 20 and Record_Per_Page 10 it returns
            // the 21st to 30th newest rows. Both values are ints, so the joined text holds only
            // numbers.
            cmd.CommandText = "select TOP " + Record_Per_Page + " * from ls_stafflog where id not in (select TOP " + nStar + " id from ls_stafflog Order by id desc)  Order by id  desc";
            adapter.SelectCommand = cmd;
            try
            {
                adapter.Fill(ds);
                // The same dsinfo object is returned on every call, so a later call on this
                // instance changes the ds and nException of a result already handed out.
                dsinfo.ds = ds;
            }
            //-1>>
            catch (Exception ex)
            {
                exlog.insexception("ls_stafflogDAO.cs selectstafflog", ex.Message);
                //-1>>exception>>1
                dsinfo.nException = 1;
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询登陆信息
        /// </summary>
        public datasetinfo selectstafflog_Login(string strLoginId)
        {
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            //-3>>
            dsinfo.nException = -1;
            // ------------------------
            
            SqlDataAdapter adapter = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = conn.CreateCommand();
            // The rows for one 证件号 come back with the highest id first. updatestafflogzhuantai
            // relies on this order to pick the newest entry.
            cmd.CommandText = "select  * from ls_stafflog where [证件号]=@strLoginId  Order by id  desc";
            cmd.Parameters.AddWithValue("@strLoginId", strLoginId ?? "");
            adapter.SelectCommand = cmd;
            try
            {
                adapter.Fill(ds);
                dsinfo.ds = ds;
            }
            //-1>>
            catch (Exception ex)
            {
                exlog.insexception("ls_stafflogDAO.cs selectstafflog_Login", ex.Message);
                //-1>>exception>>1
                dsinfo.nException = 1;
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询登陆信息总个数
        /// </summary>
        public transitinfo selectrowscount()
        {
            // The row count comes from publicclassDAO.rowscount for the table name, and the trinfo
            // field is replaced with the object it returns.
            trinfo = publicclassDAO.rowscount("ls_stafflog");
            return trinfo;
        }

        /// <summary>
        /// 查询密码输入次数
        /// </summary>
        public transitinfo selecterrornum(string loginId)
        {
            //-3>>
            trinfo.nException = -1;
            // ------------------------
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                String strSQL;
                // Only 密码验证 is read, newest entry first, and a null loginId becomes an empty
                // string.
                strSQL = "select [密码验证] from ls_stafflog where [证件号] =@loginId order by [id] desc";
                SqlDataAdapter adapter = new SqlDataAdapter(strSQL, conn);
                adapter.SelectCommand.Parameters.AddWithValue("@loginId", loginId ?? "");
                DataSet ds = new DataSet();
                try
                {
                    adapter.Fill(ds);

                    // errnum is the index of the newest 正确 row, which equals the number of newer
                    // non-正确 entries. Reading newest to oldest, X, X, 正确, X gives errnum 2. With
                    // no 正确 row at all, errnum is the total row count, and with no rows it is 0.
                    for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                    {
                        if (ds.Tables[0].Rows[i][0].ToString() == "正确")
                        {
                            trinfo.errnum = i;
                            return trinfo;
                        }
                    }
                    trinfo.errnum = ds.Tables[0].Rows.Count;
                }
                //-1>>
                catch (Exception ex)
                {
                    exlog.insexception("ls_stafflogDAO.cs selecterrornum", ex.Message);
                    //-1>>exception>>1
                    trinfo.nException = 1;
                    return trinfo;
                }

            }
            return trinfo;
        }

        //添加
        public int insls_log(string strLoginId, string strLoginName, string strName, string logintime, string loginip, string loginyanzheng)
        {
            //-3>>
            int nException = -1;
            // ------------------------
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                // There is no column list, so the six values must follow the table's column order.
                // logintime is sent as a string and the server converts it to the column's type.
                // The method returns -1 on success and 1 after a logged failure.
                cmd.CommandText = @"insert into ls_stafflog  values (@strLoginId,@strLoginName,@strName,@logintime,@loginip,@loginyanzheng)";
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Parameters.AddWithValue("@strLoginId", strLoginId);
                cmd.Parameters.AddWithValue("@strLoginName", strLoginName);
                cmd.Parameters.AddWithValue("@strName", strName);
                cmd.Parameters.AddWithValue("@logintime", logintime);
                cmd.Parameters.AddWithValue("@loginip", loginip);
                cmd.Parameters.AddWithValue("@loginyanzheng", loginyanzheng);

                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // The connection is not closed explicitly; Dispose at the end of the using
                    // block closes it.
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_stafflogDAO.cs insls_log", ex.Message);
                    nException = 1;
                    //存异常表
                    return nException;
                }
            }
            return nException;
        }

        //删除
        public transitinfo delstafflog(int nid)
        {
            //-3>>
            trinfo.nException = -1;
            // rowsnum is reset to -1 so that a failed delete does not show a count left over from
            // an earlier call on the shared trinfo.
            trinfo.rowsnum = -1;
            // ------------------------
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = @"DELETE ls_stafflog WHERE id=@nid";

                cmd.Parameters.AddWithValue("@nid", nid);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                //-1>>exception>>1
                catch (Exception ex)
                {
                    exlog.insexception("ls_stafflogDAO.cs delstafflog", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        //修改 (登陆正确)
        public transitinfo updatestafflogzhuantai(string strStaffId)
        {
            //-3>>
            trinfo.nException = -1;
            // This method marks the newest log entry for strStaffId as 正确, so that selecterrornum
            // then counts from zero.
            trinfo.rowsnum = -1;
            // ------------------------
            String strSelectID = "";
            dsinfo = selectstafflog_Login(strStaffId);
            //0>>
            if (dsinfo.nException > 0)
            {
                trinfo.nException = 1;
                return trinfo;
            }
            if (dsinfo.ds.Tables[0].Rows.Count > 0)
            {
                // The first column of the select * result is taken as the row's id for the update
                // below.
                strSelectID = dsinfo.ds.Tables[0].Rows[0][0].ToString();
            }

            // dsinfo is swapped for a fresh object, so the rows just read are no longer reachable
            // through the field.
            dsinfo = new datasetinfo();

            // With no log entries, no update runs. rowsnum stays -1 while nException stays -1, so
            // the caller sees no failure.
            if (strSelectID != "")
            {
                using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
                {
                    SqlCommand cmd = conn.CreateCommand();
                    cmd.CommandType = System.Data.CommandType.Text;

                    cmd.CommandText = @"UPDATE ls_stafflog SET [密码验证]='正确' WHERE [id]=@strSelectID ";
                    cmd.Parameters.AddWithValue("@strSelectID", strSelectID);

                    try
                    {
                        if (conn.State == System.Data.ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        trinfo.rowsnum = cmd.ExecuteNonQuery();
                    }
                    //-1>>exception>>1
                    catch (Exception ex)
                    {
                        exlog.insexception("ls_stafflogDAO.cs updatestafflogzhuantai", ex.Message);
                        trinfo.nException = 1;
                        return trinfo;
                    }
                }
            }
            return trinfo;
        }

        //删除       strStaffnumber
        public transitinfo delstafflog_staffnumber(string strStaffnumber)
        {
            //-3>>
            trinfo.nException = -1;
            // rowsnum is reset for the same reason as in delstafflog.
            trinfo.rowsnum = -1;
            // ------------------------
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = System.Data.CommandType.Text;
                // Every entry for that 证件号 is deleted, so rowsnum can be larger than 1.
                cmd.CommandText = @"DELETE ls_stafflog WHERE [证件号]=@strStaffnumber";

                cmd.Parameters.AddWithValue("@strStaffnumber", strStaffnumber);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                //-1>>exception>>1
                catch (Exception ex)
                {
                    exlog.insexception("ls_stafflogDAO.cs delstafflog_staffnumber", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 查询登陆信息
        /// </summary>
        public datasetinfo selectstafflog_Login(string strLoginId, string strStatus)
        {
            SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString));
            //-3>>
            dsinfo.nException = -1;
            // ------------------------

            SqlDataAdapter adapter = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = conn.CreateCommand();
            // Both filters are exact matches, and null arguments become empty strings. Results
            // come newest first, like the single-argument overload, and both overloads log under
            // the same tag.
            cmd.CommandText = "select  * from ls_stafflog where [证件号]=@strLoginId AND [密码验证]=@strStatus Order by id  desc";
            cmd.Parameters.AddWithValue("@strLoginId", strLoginId ?? "");
            cmd.Parameters.AddWithValue("@strStatus", strStatus ?? "");
            adapter.SelectCommand = cmd;
            try
            {
                adapter.Fill(ds);
                dsinfo.ds = ds;
            }
            //-1>>
            catch (Exception ex)
            {
                exlog.insexception("ls_stafflogDAO.cs selectstafflog_Login", ex.Message);
                //-1>>exception>>1
                dsinfo.nException = 1;
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// This object is shared by all the query methods and is replaced by a fresh one inside
        /// updatestafflogzhuantai.
        /// </summary>
        private datasetinfo dsinfo = new datasetinfo();
        /// <summary>
        /// Except in selectrowscount, this object is never recreated, so fields that a call does
        /// not reset keep their earlier values.
        /// </summary>
        private transitinfo trinfo = new transitinfo();
        private ls_configstring configstringDAO = new ls_configstring();
        private ls_publicclass publicclassDAO = new ls_publicclass();
        private ls_exception exlog = new ls_exception();
    }
}
