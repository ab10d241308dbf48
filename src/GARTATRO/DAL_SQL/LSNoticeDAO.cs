/*
 * Reads and writes notices in the ls_notice table: single-notice lookups, paged lists filtered by
 * department or by author, a matching row count, insert, update, attachment update and delete.
 * Every query builds its connection from configstringDAO.DecryptLsString and binds the caller's
 * values as parameters. Select and RowsDepartment apply the same visibility and department filter,
 * so the count fits the rows that Select pages through. InsNotice returns the new id and leaves
 * the attachment column unset; a separate Up overload writes it. Errors are logged through exlog
 * and become default results or error text.
 */
using LS.DAL_SQL;
using System;
using System.Data;
using System.Data.SqlClient;

namespace GARTATRO.DAL_SQL
{
    public class LSNoticeDAO
    {
        /// <summary>
        /// Result holder reassigned by SelectNotice and by Select; Select resets it but does not
        /// use it.
        /// </summary>
        private GARTATRO.Model.DataSetInfo dsinfo = new GARTATRO.Model.DataSetInfo();
        /// <summary>
        /// Result holder for the update and delete methods, replaced with a new TransitInfo on each
        /// call.
        /// </summary>
        private GARTATRO.Model.TransitInfo trinfo = new GARTATRO.Model.TransitInfo();

        private readonly LSExceptionDAO exlog = new LSExceptionDAO();
        private readonly LSConfigStringDAO configstringDAO = new LSConfigStringDAO();
        /// <summary>
        /// Supplies the paging text appended to the list queries.
        /// </summary>
        private readonly LSPublicClassDAO LSPCDAO = new LSPublicClassDAO();

        /// <summary>
        /// 查询单个公告
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public GARTATRO.Model.DataSetInfo SelectNotice(string Id)
        {
            dsinfo = new GARTATRO.Model.DataSetInfo();
            SqlConnection connection = new SqlConnection(configstringDAO.DecryptLsString());
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand command = connection.CreateCommand();
            // CONVERT with style 20 turns noticedate into yyyy-mm-dd hh:mi:ss text, so callers get
            // a string column rather than a DateTime.
            command.CommandText = @"select [id],[noticetitle],[noticecontent],[department],CONVERT(varchar(100),[noticedate],20) AS noticedate ,[noticemanages] ,[managerid] ,[noviceview],[attachment] from ls_notice where id =@id";
            command.Parameters.AddWithValue("@id", Id);
            da.SelectCommand = command;
            try
            {
                // Fill opens and closes the connection on its own. An id that matches no notice
                // gives an empty first table rather than an error.
                da.Fill(ds);
                dsinfo.Ds = ds;
            }
            catch (Exception e)
            {
                exlog.InsException("LSNoticeDAO.cs SelectNotice", e.Message);
                dsinfo.StrException = "查询公告异常。";
                return dsinfo;
            }
            return dsinfo;
        }
        /// <summary>
        /// Returns the attachment column of one notice as a string. The result is empty when the id
        /// matches no row, when the column is NULL, or when the query fails, so callers cannot tell
        /// these cases apart.
        /// </summary>
        public string GetAttachment(string Id)
        {
            string Attachment = string.Empty;
            SqlConnection connection = new SqlConnection(configstringDAO.DecryptLsString());
            SqlCommand command = connection.CreateCommand();
            command.CommandText = @"select [attachment] from ls_notice where id =@id";
            command.Parameters.AddWithValue("@id", Id);
            try
            {
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                // ExecuteScalar yields null when no row matches and DBNull.Value when the column
                // is NULL. DBNull.ToString() gives an empty string, so both cases end as empty.
                object obj = command.ExecuteScalar();
                if (obj != null)
                {
                    Attachment = obj.ToString();
                }
                // The connection is opened by hand here, so it is closed explicitly on both the
                // success path and the error path.
                connection.Close();
            }
            catch (Exception e)
            {
                connection.Close();
                exlog.InsException("LSNoticeDAO.cs GetAttachment", e.Message);
                return Attachment;
            }
            return Attachment;
        }
        /// <summary>
        /// 查询所有公告
        /// </summary>
        /// <param name="PageNum"></param>
        /// <param name="PageRows"></param>
        /// <param name="Department"></param>
        /// <returns></returns>
        public DataTable Select(int PageNum, int PageRows, string Department)
        {
            // Returns one page of visible notices (noviceview = '是'), highest id first. On failure
            // the method returns this empty DataTable and only logs the error.
            DataTable dt = new DataTable();
            string strDep = string.Empty;
            // A blank Department drops the filter entirely. Otherwise the query keeps rows whose
            // department is '所有' or contains the given text; for example, Department "Sales" binds
            // "%Sales%" and matches both "Sales East" and "Sales".
            if (!string.IsNullOrWhiteSpace(Department))
            {
                strDep = " AND (department = '所有' OR [department] LIKE @department) ";
            }
            dsinfo = new GARTATRO.Model.DataSetInfo();
            SqlConnection connection = new SqlConnection(configstringDAO.DecryptLsString());
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand command = connection.CreateCommand();
            // The text from LSPCDAO.Paging is appended verbatim after the ORDER BY, so it must be
            // valid SQL at the end of this statement.
            command.CommandText = @"select 
            [id]
            ,[noticetitle]
            ,[noticecontent]
            ,[department]
            ,CONVERT(varchar(100),[noticedate],20) AS noticedate 
            ,[noticemanages]
            ,[managerid] 
            ,[noviceview]
            ,[attachment] 
            from ls_notice 
            where noviceview='是' " + strDep + " Order by id desc " + LSPCDAO.Paging(PageNum, PageRows);
            // The parameter is added even when strDep is empty; SQL Server ignores a declared
            // parameter that the statement never references.
            command.Parameters.AddWithValue("@department", "%" + Department + "%");
            da.SelectCommand = command;
            try
            {
                da.Fill(ds);
                // Tables[0] exists after a successful Fill even when no row matches, because the
                // result set still defines the columns.
                dt = ds.Tables[0];
            }
            catch (Exception e)
            {
                exlog.InsException("LSNoticeDAO.cs Select", e.Message);
            }
            return dt;
        }
        /// <summary>
        /// 查询个人的公告
        /// </summary>
        /// <param name="PageNum"></param>
        /// <param name="PageRows"></param>
        /// <param name="ManagerId"></param>
        /// <returns></returns>
        public DataTable SelectM(int PageNum, int PageRows, string ManagerId)
        {
            DataTable dt = new DataTable();
            SqlConnection connection = new SqlConnection(configstringDAO.DecryptLsString());
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand command = connection.CreateCommand();
            // Same paged listing as Select, but it keeps only visible notices whose managerid
            // equals ManagerId exactly, with no department filter.
            command.CommandText = @"select 
            [id]
            ,[noticetitle]
            ,[noticecontent]
            ,[department]
            ,CONVERT(varchar(100),[noticedate],20) AS noticedate 
            ,[noticemanages]
            ,[managerid] 
            ,[noviceview]
            ,[attachment] 
            from ls_notice 
            where noviceview='是'  AND [managerid]=@managerid Order by id desc " + LSPCDAO.Paging(PageNum, PageRows);
            command.Parameters.AddWithValue("@managerid", ManagerId);
            da.SelectCommand = command;
            try
            {
                da.Fill(ds);
                dt = ds.Tables[0];
            }
            catch (Exception e)
            {
                exlog.InsException("LSNoticeDAO.cs SelectM", e.Message);
            }
            return dt;
        }
        /// <summary>
        /// 查询所有公告的总行数
        /// </summary>
        /// <param name="Department"></param>
        /// <returns></returns>
        public int RowsDepartment(string Department)
        {
            // Builds the same department filter as Select, so the total it counts matches the rows
            // that Select pages through for the same Department.
            string strDep = string.Empty;
            if (!string.IsNullOrWhiteSpace(Department))
            {
                strDep = " AND (department = '所有' OR [department] LIKE @department) ";
            }
            int rows = 0;
            using (SqlConnection connection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "select count(*) from ls_notice where noviceview='是'" + strDep;
                command.Parameters.AddWithValue("@department", "%" + Department + "%");
                command.CommandType = CommandType.Text;
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    // count(*) always returns one row, so obj is not null on success. rows stays 0
                    // if the query fails.
                    object obj = command.ExecuteScalar();
                    if (obj != null)
                    {
                        rows = Convert.ToInt32(obj);
                    }
                }
                catch (Exception e)
                {
                    exlog.InsException("LSNoticeDAO.cs RowsDepartment", e.Message);
                }
            }
            return rows;
        }
        /// <summary>
        /// 添加公告
        /// </summary>
        /// <param name="NoticeTitle"></param>
        /// <param name="NoticeContent"></param>
        /// <param name="Department"></param>
        /// <param name="NoticeManages"></param>
        /// <param name="ManagerId"></param>
        /// <param name="NoviceView"></param>
        /// <returns></returns>
        public int InsNotice(string NoticeTitle, string NoticeContent, string Department
            , string NoticeManages, string ManagerId, string NoviceView)
        {
            // id stays 0 unless the insert succeeds, so 0 tells callers that no notice was
            // created.
            int id = 0;
            using (SqlConnection connection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                // The batch inserts and then selects SCOPE_IDENTITY() in the same scope. This
                // returns the identity produced by this insert, not one from a trigger or another
                // session. The attachment column is not part of the insert.
                command.CommandText = @"INSERT INTO ls_notice (noticetitle,noticecontent,department,noticedate,noticemanages,managerid,noviceview)  VALUES (@noticetitle,@noticecontent,@department,@dt,@noticemanages,@managerid,@noviceview); SELECT SCOPE_IDENTITY()";
                command.Parameters.AddWithValue("@noticetitle", NoticeTitle);
                command.Parameters.AddWithValue("@noticecontent", NoticeContent);
                command.Parameters.AddWithValue("@department", Department);
                command.Parameters.AddWithValue("@noticemanages", NoticeManages);
                command.Parameters.AddWithValue("@managerid", ManagerId);
                command.Parameters.AddWithValue("@noviceview", NoviceView);
                // noticedate comes from the application server clock at insert time, not from the
                // database.
                command.Parameters.AddWithValue("@dt", DateTime.Now);
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    object ret = command.ExecuteScalar();
                    if (ret != null)
                    {
                        // SCOPE_IDENTITY() returns a decimal; converting through its string form,
                        // for example "57" to 57, yields the int id.
                        id = Convert.ToInt32(ret.ToString());
                    }
                }
                catch (Exception e)
                {
                    exlog.InsException("LSNoticeDAO.cs InsNotice", e.Message);
                }
            }
            return id;
        }
        /// <summary>
        /// 修改公告
        /// </summary>
        /// <param name="NoticeTitle"></param>
        /// <param name="NoticeContent"></param>
        /// <param name="Department"></param>
        /// <param name="NoticeManages"></param>
        /// <param name="ManagerId"></param>
        /// <param name="NoviceView"></param>
        /// <returns></returns>
        public GARTATRO.Model.TransitInfo Up(int Id, string NoticeTitle, string NoticeContent, string Department
            , string NoticeManages, string ManagerId, string NoviceView)
        {
            trinfo = new GARTATRO.Model.TransitInfo();
            using (SqlConnection connection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                // Every editable field is overwritten with the values passed in, while noticedate
                // and attachment keep their current values. SuccessRows is 0 when no notice has
                // that id.
                command.CommandText = @"UPDATE ls_notice SET noticetitle=@noticetitle,noticecontent=@noticecontent,department=@department,noticemanages=@noticemanages,managerid=@managerid,noviceview=@noviceview where id=@id";
                command.Parameters.AddWithValue("@id", Id);
                command.Parameters.AddWithValue("@noticetitle", NoticeTitle);
                command.Parameters.AddWithValue("@noticecontent", NoticeContent);
                command.Parameters.AddWithValue("@department", Department);
                command.Parameters.AddWithValue("@noticemanages", NoticeManages);
                command.Parameters.AddWithValue("@managerid", ManagerId);
                command.Parameters.AddWithValue("@noviceview", NoviceView);
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    trinfo.SuccessRows = command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSNoticeDAO.cs Up", e.Message);
                    trinfo.StrException = "修改公告异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// Sets only the attachment column of one notice. Its log tag is shared with the other Up
        /// overload, so log entries do not show which overload failed.
        /// </summary>
        public GARTATRO.Model.TransitInfo Up(string Id, string Att)
        {
            trinfo = new GARTATRO.Model.TransitInfo();
            using (SqlConnection connection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = @"UPDATE ls_notice SET [attachment]=@attachment where id=@id";
                command.Parameters.AddWithValue("@id", Id);
                command.Parameters.AddWithValue("@attachment", Att);
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    trinfo.SuccessRows = command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSNoticeDAO.cs Up", e.Message);
                    trinfo.StrException = "更新附件异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 删除公告
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public GARTATRO.Model.TransitInfo DelNotice(string Id)
        {
            trinfo = new GARTATRO.Model.TransitInfo();
            using (SqlConnection connection = new SqlConnection(configstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                // Deletes the notice row only; nothing here acts on whatever the attachment column
                // refers to.
                command.CommandText = @"DELETE ls_notice where id=@id";
                command.Parameters.AddWithValue("@id", Id);
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    trinfo.SuccessRows = command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.InsException("LSNoticeDAO.cs DelNotice", e.Message);
                    trinfo.StrException = "删除公告异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
