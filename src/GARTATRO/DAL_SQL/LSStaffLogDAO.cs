/*
 * Reads, writes and prunes rows of the ls_stafflog login log table in SQL Server. Every method
 * builds its own SqlConnection from ConfigstringDAO.DecryptLsString(), runs one command, and on
 * failure writes the exception message through exlog.InsException instead of throwing; most
 * methods also put a short message in StrException. Queries return their rows in a DataSetInfo,
 * and the writes return a TransitInfo whose SuccessRows holds the affected count for the deletes.
 * GetId and DelAll work as a pair: the id GetId returns for a staff member, passed to DelAll,
 * trims that member's log down to the newest rows.
 */
using LS.DAL_SQL;
using System;
using System.Data.SqlClient;
using System.Data;



namespace GARTATRO.DAL_SQL
{
    /// <summary>
    /// 操作数据库[ls_stafflog](登录日志)
    /// </summary>
    public class LSStaffLogDAO
    {
        /// <summary>
        /// Replaced with a fresh DataSetInfo at the start of every query, so it holds only the
        /// result of the latest call on this instance; use the returned object, not the field.
        /// </summary>
        GARTATRO.Model.DataSetInfo dsinfo = new Model.DataSetInfo();
        /// <summary>
        /// Same pattern as dsinfo for the write methods: Ins and each delete assign a new
        /// TransitInfo before touching the database.
        /// </summary>
        GARTATRO.Model.TransitInfo trinfo = new Model.TransitInfo();
        readonly LSExceptionDAO exlog = new LSExceptionDAO();
        readonly LSConfigStringDAO ConfigstringDAO = new LSConfigStringDAO();
        readonly GARTATRO.Model.Mg mg = new GARTATRO.Model.Mg();

        /// <summary>
        /// 返回 所有的登录记录
        /// </summary>
        /// <param name="Star">集记录集起始位置</param>
        /// <returns></returns>
        public GARTATRO.Model.DataSetInfo SelectStaffLog(int Star, int RecordPerPage)
        {
            SqlConnection myConnection = new SqlConnection(ConfigstringDAO.DecryptLsString());
            dsinfo = new GARTATRO.Model.DataSetInfo();
            SqlDataAdapter MyDAP = new SqlDataAdapter();
            DataSet MyDS = new DataSet();
            SqlCommand MyCommand = myConnection.CreateCommand();
            // Pages newest-first by skipping ids: the subquery picks the Star highest ids and the
            // outer query takes the next RecordPerPage. Example: Star=20, RecordPerPage=10 returns
            // the 21st to 30th newest rows; Star=0 makes the subquery empty, giving the first
            // page. Style 20 in CONVERT renders the login time as text in yyyy-mm-dd hh:mi:ss
            // form.
            MyCommand.CommandText = "select TOP "+ RecordPerPage + " [人员编号],[姓名],CONVERT(varchar(100),[登录时间],20) AS 登录时间,[登录IP],[密码验证],[登录方式] from ls_stafflog where id not in (select TOP "+Star+" id from ls_stafflog Order by id desc)  Order by id  desc";

            MyDAP.SelectCommand = MyCommand;
            try
            {
                // Fill opens the still-closed connection itself and closes it again afterwards,
                // which is why no Open call appears here.
                MyDAP.Fill(MyDS);
                dsinfo.Ds = MyDS;
            }
            catch (Exception ex)
            {
                // On error Ds is never assigned in this call, so callers must check StrException
                // before reading Ds.
                exlog.InsException("LSStaffLogDAO.cs SelectStaffLog", ex.Message);
                dsinfo.StrException = "查询员工登录日志异常。";
                return dsinfo;
            }
            return dsinfo;
        }


        /// <summary>
        /// 返回 用户的登录记录
        /// </summary>
        /// <param name="LoginId">登录账号</param>
        /// <returns></returns>
        public GARTATRO.Model.DataSetInfo SelectStaffLog(string LoginId)
        {
            SqlConnection myConnection = new SqlConnection(ConfigstringDAO.DecryptLsString());
            dsinfo = new GARTATRO.Model.DataSetInfo();
            SqlDataAdapter MyDAP = new SqlDataAdapter();
            DataSet MyDS = new DataSet();
            SqlCommand MyCommand = myConnection.CreateCommand();
            // Returns every log row for one staff number, newest first, and unlike the paged
            // overload includes the id column.
            MyCommand.CommandText = "select [id], [人员编号],[姓名],CONVERT(varchar(100),[登录时间],20) AS 登录时间,[登录IP],[密码验证],[登录方式] from ls_stafflog where [人员编号]=@staffid Order by id  desc";
            MyCommand.Parameters.AddWithValue("@staffid", LoginId);
            MyDAP.SelectCommand = MyCommand;
            try
            {
                MyDAP.Fill(MyDS);
                dsinfo.Ds = MyDS;
            }
            catch (Exception ex)
            {
                exlog.InsException("LSStaffLogDAO.cs SelectStaffLog", ex.Message);
                dsinfo.StrException = "查询员工登录日志异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 获取用户被禁用时间
        /// </summary>
        /// <param name="LoginId">登录账号</param>
        /// <returns></returns>
        public DateTime GetForbidDate(string LoginId)
        {
            // Default result: if no matching entry exists or the query fails, the caller receives
            // the current time rather than an error.
            DateTime ForbidDate = DateTime.Now;
            using (SqlConnection myConnection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand MyCommand = myConnection.CreateCommand();
                // ExecuteScalar takes the first column of the first row, and the id-descending
                // order makes that the login time of the most recent entry whose [密码验证] is "禁用".
                MyCommand.CommandText = "select [登录时间] from ls_stafflog where [人员编号]=@staffid AND [密码验证]=@state Order by id  desc";


                MyCommand.Parameters.AddWithValue("@staffid", LoginId);
                 
                MyCommand.Parameters.AddWithValue("@state", "禁用");

               
                try
                {
                    if (myConnection.State == ConnectionState.Closed)
                    {
                        myConnection.Open();
                    }
                    object result = MyCommand.ExecuteScalar();
                    // Null means no matching row; a DBNull value passes this check, but
                    // Convert.ToDateTime then throws, the catch logs it, and the default is kept.
                    if (result != null)
                    {
                        ForbidDate = Convert.ToDateTime(result);
                    }
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSStaffLogDAO.cs GetForbidDate", ex.Message);
                }

            }
            return ForbidDate;
        }

        /// <summary>
        /// 返回 两个时间段的登录记录
        /// </summary>
        /// <param name="Update">开始时间</param>
        /// <param name="Lastdate">结束时间</param>
        /// <returns></returns>
        public GARTATRO.Model.DataSetInfo SelectStaffLogDate(string Update, string Lastdate)
        {
            SqlConnection myConnection = new SqlConnection(ConfigstringDAO.DecryptLsString());
            dsinfo = new GARTATRO.Model.DataSetInfo();
            SqlDataAdapter MyDAP = new SqlDataAdapter();
            DataSet MyDS = new DataSet();
            SqlCommand MyCommand = myConnection.CreateCommand();
            // Both bounds are exclusive and only rows whose [密码验证] is '正确' come back, oldest id
            // first; select * returns the raw login time, not the text form the other queries
            // produce.
            MyCommand.CommandText = "select  * from ls_stafflog where [登录时间]>@Update AND [登录时间]<@Lastdate AND [密码验证]='正确' Order by id  ";
            // The strings are converted before the try block, so one that Convert.ToDateTime
            // cannot parse throws FormatException to the caller without being logged.
            MyCommand.Parameters.AddWithValue("@Update", Convert.ToDateTime(Update, mg.Cu()));
            MyCommand.Parameters.AddWithValue("@Lastdate", Convert.ToDateTime(Lastdate, mg.Cu()));
            MyDAP.SelectCommand = MyCommand;
            try
            {
                MyDAP.Fill(MyDS);
                dsinfo.Ds = MyDS;
            }
            catch (Exception ex)
            {
                exlog.InsException("LSStaffLogDAO.cs SelectStaffLogDate", ex.Message);
                dsinfo.StrException = "查询员工登录日志异常。";
                return dsinfo;
            }
            return dsinfo;
        }

        /// <summary>
        /// 登录记录
        /// </summary>
        /// <param name="LoginId">登录账号</param>
        /// <param name="LoginType">登录方式</param>
        /// <param name="LoginYanzheng">密码验证</param>
        /// <returns></returns>
        public GARTATRO.Model.TransitInfo Ins(string LoginId, string LoginType, string Name, string LoginTime, string LoginIp, string LoginYanzheng)
        {
            trinfo = new GARTATRO.Model.TransitInfo();

           

            using (SqlConnection myConnection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand MyCommand = myConnection.CreateCommand();
                // LoginTime is bound as text, not as a DateTime, so any conversion [登录时间] needs
                // happens on the server; if the server rejects it, ExecuteNonQuery fails and the
                // catch handles it.
                MyCommand.CommandText = "insert into ls_stafflog ([人员编号],[姓名],[登录时间],[登录IP],[密码验证],[登录方式]) values (@strLoginId,@strName,@logintime,@loginip,@loginyanzheng,@logintype)";
                MyCommand.CommandType = CommandType.Text;
                MyCommand.Parameters.AddWithValue("@strLoginId", LoginId);
                MyCommand.Parameters.AddWithValue("@logintype", LoginType);
                MyCommand.Parameters.AddWithValue("@strName", Name);
                MyCommand.Parameters.AddWithValue("@logintime", LoginTime);
                MyCommand.Parameters.AddWithValue("@loginip", LoginIp);
                MyCommand.Parameters.AddWithValue("@loginyanzheng", LoginYanzheng);
                try
                {
                    if (myConnection.State == ConnectionState.Closed)
                    {
                        myConnection.Open();
                    }
                    MyCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // Only the failure path fills in the result; on success SuccessRows is not
                    // set, unlike the delete methods.
                    exlog.InsException("LSStaffLogDAO.cs Ins", ex.Message);
                    trinfo.StrException = "添加登录验证记录异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }


        /// <summary>
        /// 删除编号不大于指定值的日志
        /// </summary>
        /// <param name="Id">日志编号</param>
        /// <returns></returns>
        public GARTATRO.Model.TransitInfo DelStaffLog(int Id)
        {
            trinfo = new GARTATRO.Model.TransitInfo();
            using (SqlConnection myConnection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand MyCommand = myConnection.CreateCommand();
                MyCommand.CommandType = CommandType.Text;
                // Removes the rows of every staff member whose id is at or below Id, and
                // SuccessRows receives the number deleted; with positive ids, Id=0 deletes nothing
                // and reports 0.
                MyCommand.CommandText = "DELETE ls_stafflog WHERE id<=@nid";
                MyCommand.Parameters.AddWithValue("@nid", Id);
                try
                {
                    if (myConnection.State == ConnectionState.Closed)
                    {
                        myConnection.Open();
                    }
                    trinfo.SuccessRows = MyCommand.ExecuteNonQuery();

                }
                catch (Exception ex)
                {
                    exlog.InsException("LSStaffLogDAO.cs DelStaffLog", ex.Message);
                    trinfo.StrException = "删除日志记录异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }


         /// <summary>
         /// Finds the id of a staff member's DescRows-th newest log entry: the inner query keeps
         /// the DescRows highest ids for StaffId and the outer one takes the lowest of those.
         /// Example: ids 3, 8, 12, 15, 20 with DescRows=3 keep 20, 15, 12 and return 12. With fewer
         /// rows than DescRows the member's oldest id comes back. With no rows ExecuteScalar yields
         /// null and the method returns 0, as it does after a logged error.
         /// </summary>
         public int GetId(string StaffId,int DescRows)
        {
           
            int id = 0;

            using (SqlConnection connection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "select TOP 1 id from (SELECT TOP "+ DescRows + " id FROM  ls_stafflog  where [人员编号] =@staffid ORDER BY id DESC) AS SubQuery ORDER BY id ";
                command.Parameters.AddWithValue("@staffid", StaffId);
                       
               
               
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                try
                {
                    object result = command.ExecuteScalar();
                    if (result != null)
                    {
                        id = Convert.ToInt32(result);
                    }
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSStaffLogDAO.cs GetId", ex.Message);
                   
                }
            }
            return id;

        }


        /// <summary>
        /// 按人员编号批量删除
        /// </summary>
        /// <param name="StaffId">员工编号</param>
        /// <param name="Id">日志编号上限</param>
        /// <returns></returns>
        public GARTATRO.Model.TransitInfo DelAll(string StaffId,int Id)
        {
            trinfo = new GARTATRO.Model.TransitInfo();
            using (SqlConnection myConnection = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand MyCommand = myConnection.CreateCommand();
                MyCommand.CommandType = CommandType.Text;
                // Strictly less than, and limited to one staff number: passing GetId's result
                // deletes everything older than that entry. In the example above, Id=12 drops ids
                // 3 and 8 and keeps the three newest. A 0 from GetId matches no positive id and
                // deletes nothing.
                MyCommand.CommandText = "DELETE ls_stafflog WHERE id<@nid AND [人员编号]=@staffid";
                MyCommand.Parameters.AddWithValue("@nid", Id);
                MyCommand.Parameters.AddWithValue("@staffid", StaffId);
                if (myConnection.State == ConnectionState.Closed)
                {
                    myConnection.Open();
                }
                try
                {
                    trinfo.SuccessRows = MyCommand.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSStaffLogDAO.cs DelAll", ex.Message);
                    trinfo.StrException = "批删除日志异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
