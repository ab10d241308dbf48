/*
 * Reads, pages, answers, deletes and adds rows of the ls_guestbook table. Every public method
 * builds its own SqlConnection from the string that LSConfigStringDAO decrypts. The read methods
 * fill a DataSet through a SqlDataAdapter and return it inside a new DataSetInfo. The write
 * methods return a new TransitInfo that holds the affected row count. On any exception a method
 * logs the message through LSExceptionDAO under a "file method" tag, puts a Chinese error text in
 * StrException and returns instead of throwing, so callers check StrException. The paged queries
 * skip the newest Star rows by id and return the next RecordPerPage rows, newest first.
 */
namespace LS.DAL_SQL
{
    using LS.Model;
    using System;
    using System.Data;
    using System.Data.SqlClient;

    public class LSGuestBookDAO
    {
        private readonly Mg mg = new Mg();
        /// <summary>
        /// Replaced with a new instance at the start of each write method, so a TransitInfo already
        /// handed to a caller is not changed by a later call.
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();
        /// <summary>
        /// Replaced with a new instance at the start of each read method for the same reason as
        /// trinfo.
        /// </summary>
        private DataSetInfo dsinfo = new DataSetInfo();
        /// <summary>
        /// Receives the method tag and exception message for every failure caught in this class.
        /// </summary>
        private readonly LSExceptionDAO exlog = new LSExceptionDAO();
        /// <summary>
        /// Source of the connection string that every method here decrypts on each call.
        /// </summary>
        private readonly LSConfigStringDAO ConfigstringDAO = new LSConfigStringDAO();
        /// <summary>
        /// 查询留言
        /// </summary>
        public DataSetInfo SelectGuestbook(string Id)
        {
            dsinfo = new DataSetInfo();
            // The connection is never opened here; SqlDataAdapter.Fill opens a closed connection
            // itself and closes it again when it finishes.
            SqlConnection sqlConnection = new SqlConnection(ConfigstringDAO.DecryptLsString());
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = sqlConnection.CreateCommand();
            // CONVERT style 20 turns both time columns into "yyyy-mm-dd hh:mi:ss" text, so callers
            // get strings rather than DateTime values for them.
            cmd.CommandText = "select [id],[人员编号],[留言人],[department],CONVERT(varchar(100),[留言时间],20) AS 留言时间,[留言内容],[回复内容],CONVERT(varchar(100),[回复时间],20) AS 回复时间,[回复人],[回复人编号] from ls_guestbook where id =@id";
            cmd.Parameters.AddWithValue("@id", Id);
            sda.SelectCommand = cmd;
            try
            {
                // An id that matches nothing gives a table with zero rows, not an exception, so
                // StrException stays unset.
                sda.Fill(ds);
                dsinfo.Ds = ds;
            }
            catch (Exception ex)
            {
                // Ds is left unset on this path, so callers must test StrException before reading
                // Ds.
                exlog.InsException("LSGuestBookDAO.cs SelectGuestbook", ex.Message);
                dsinfo.StrException = "查询留言异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 查询留言
        /// </summary>
        public DataSetInfo SelectGuestBook(int Star, int RecordPerPage)
        {
            dsinfo = new DataSetInfo();
            SqlConnection sqlConnection = new SqlConnection(ConfigstringDAO.DecryptLsString());
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = sqlConnection.CreateCommand();
            // RecordPerPage and Star are joined into the text as integers. Example: Star=20 and
            // RecordPerPage=10 make the subquery pick the 20 highest ids, and the outer query then
            // returns the next 10 highest. With Star=0 the subquery is empty and the first 10 rows
            // come back.
            cmd.CommandText = "select TOP " + RecordPerPage + "[id],[人员编号],[留言人],[department],CONVERT(varchar(100),[留言时间],20) AS 留言时间,[留言内容],[回复内容],CONVERT(varchar(100),[回复时间],20) AS 回复时间,[回复人],[回复人编号] "
                            +"from ls_guestbook where id not in (select TOP " + Star + " id from ls_guestbook Order by id desc)  Order by id  desc";
            sda.SelectCommand = cmd;
            try
            {
                sda.Fill(ds);
                dsinfo.Ds = ds;
            }
            catch (Exception ex)
            {
                dsinfo.StrException = "查询留言异常。";
                exlog.InsException("LSGuestBookDAO.cs SelectGuestBook", ex.Message);
                return dsinfo;
            }
            return dsinfo;
        }
        /// <summary>
        /// 查询留言
        /// </summary>
        public DataSetInfo SelectGuestBook(int Star,int RecordPerPage, string Zhengjian)
        {
            dsinfo = new DataSetInfo();
            SqlConnection sqlConnection = new SqlConnection(ConfigstringDAO.DecryptLsString());
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = sqlConnection.CreateCommand();
            // The staff filter is applied both inside the subquery and in the outer query, so Star
            // counts only this person's rows. Example: Star=10 skips that person's 10 newest
            // messages, not the 10 newest in the table. A single parameter serves both uses of
            // @staffid.
            cmd.CommandText = "select TOP " + RecordPerPage + " [id],[人员编号],[留言人],[department],CONVERT(varchar(100),[留言时间],20) AS 留言时间,[留言内容],[回复内容],CONVERT(varchar(100),[回复时间],20) AS 回复时间,[回复人],[回复人编号] "
                                +"from ls_guestbook where [人员编号]=@staffid AND id not in (select TOP " + Star +" id from ls_guestbook where [人员编号]=@staffid Order by id desc) Order by id  desc";
            cmd.Parameters.AddWithValue("@staffid", Zhengjian);
            sda.SelectCommand = cmd;
            try
            {
                sda.Fill(ds);
                dsinfo.Ds = ds;
            }
            catch (Exception ex)
            {
                dsinfo.StrException = "查询留言异常。";
                exlog.InsException("LSGuestBookDAO.cs SelectGuestBook", ex.Message);
                return dsinfo;
            }
            return dsinfo;
        }
        /// <summary>
        /// 查询科室留言
        /// </summary>
        public DataSetInfo SelectGuestBookDepartment(int Star, int RecordPerPage,string Department)
        {
            // sqlB filters the skip subquery and sqlA filters the outer query. Both stay empty
            // when Department is "所有", which pages across every department.
            string sqlA = string.Empty;
            string sqlB = string.Empty;
            // Only the exact string "所有" turns the filter off. Any other value, including null,
            // adds the department condition.
            if(!string.Equals(Department,"所有"))
            {
                sqlA = " AND department=@department ";
                sqlB = " where department=@department ";
            }
            dsinfo = new DataSetInfo();
            SqlConnection sqlConnection = new SqlConnection(ConfigstringDAO.DecryptLsString());
            SqlDataAdapter sda = new SqlDataAdapter();
            DataSet ds = new DataSet();
            SqlCommand cmd = sqlConnection.CreateCommand();
            cmd.CommandText = "select TOP " + RecordPerPage + " [id],[人员编号],[留言人],[department],CONVERT(varchar(100),[留言时间],20) AS 留言时间,[留言内容],[回复内容],CONVERT(varchar(100),[回复时间],20) AS 回复时间,[回复人],[回复人编号] "
                                +"from ls_guestbook where (id not in (select TOP " + Star + " id from ls_guestbook " +sqlB + "  Order by id desc))"+sqlA +" Order by id  desc";
            // Added on every call. When Department is "所有" the text has no @department, and the
            // parameter is simply never referenced.
            cmd.Parameters.AddWithValue("@department", Department);
            sda.SelectCommand = cmd;
            try
            {
                sda.Fill(ds);
                dsinfo.Ds = ds;
            }
            catch (Exception ex)
            {
                dsinfo.StrException = "查询留言异常。";
                exlog.InsException("LSGuestBookDAO.cs SelectGuestBookDepartment", ex.Message);
                return dsinfo;
            }
            return dsinfo;
        }
        /// <summary>
        /// 修改留言
        /// </summary>
        public TransitInfo Up(string Id, string Content, string ManageName, string ManageId)
        {
            trinfo = new TransitInfo();
            using (SqlConnection sqlConnection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                // Only the four reply columns are written. The original author, department, time
                // and text of the message stay as they were.
                cmd.CommandText = "UPDATE ls_guestbook SET [回复时间]=@dt,[回复内容]=@content,[回复人]=@managename ,[回复人编号]= @managezhengjian"
                                + " where id=@id";
                cmd.Parameters.AddWithValue("@id", Id);
                cmd.Parameters.AddWithValue("@content", Content);
                cmd.Parameters.AddWithValue("@managename", ManageName);
                cmd.Parameters.AddWithValue("@managezhengjian", ManageId);
                // The reply time is passed as a DateTime from the application's clock, whereas Ins
                // sends its time as a formatted string.
                cmd.Parameters.AddWithValue("@dt", DateTime.Now);
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                    {
                        // A newly created connection is closed, so this check always leads to Open
                        // here.
                        sqlConnection.Open();
                    }
                    // SuccessRows is 0 when no row has this id, which lets callers tell "not
                    // found" apart from an exception.
                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSGuestBookDAO.cs Up", ex.Message);
                    trinfo.StrException = "修改留言异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 删除留言
        /// </summary>
        public TransitInfo DelGuestBook(string Id)
        {
            trinfo = new TransitInfo();
            using (SqlConnection sqlConnection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                // T-SQL accepts DELETE without FROM. SuccessRows again reports how many rows
                // matched the id.
                cmd.CommandText = "DELETE ls_guestbook where id=@id";
                cmd.Parameters.AddWithValue("@id", Id);
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSGuestBookDAO.cs DelGuestBook", ex.Message);
                    trinfo.StrException = "删除留言异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 添加留言
        /// </summary>
        public TransitInfo Ins(string StaffId, string Name,string Department, string Neirong)
        {
            trinfo = new TransitInfo();
            using (SqlConnection sqlConnection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                // The reply columns are left out, so a new message starts with whatever defaults
                // the table gives them.
                cmd.CommandText = "INSERT INTO ls_guestbook ([人员编号],[留言人],[department],[留言时间],[留言内容])"
                                +"VALUES (@strZhengjian,@strName,@department,@guestbooktime,@strNeirong)";
                cmd.Parameters.AddWithValue("@strZhengjian", StaffId);
                cmd.Parameters.AddWithValue("@strName", Name);
                cmd.Parameters.AddWithValue("@department", Department);
                // The time is sent as a string rather than a DateTime, so the database must
                // convert this text to the column's type.
                cmd.Parameters.AddWithValue("@guestbooktime", DateTime.Now.ToString(mg.Cu()));
                cmd.Parameters.AddWithValue("@strNeirong", Neirong);
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSGuestBookDAO.cs Ins", ex.Message);
                    trinfo.StrException = "添加留言异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
