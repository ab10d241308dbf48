/*
 * Reads and writes the settings kept in the ls_information table, and backs up the database. Each
 * getter runs "select top 1 <column>" on its own connection and converts the result, returning 0
 * or an empty string when the table is empty or the query fails. Failures are logged through
 * LSExceptionDAO and never rethrown. Up and UpIc have no WHERE clause, so they rewrite every row,
 * and they report the count through TransitInfo. UdateTime stamps updatetime, which
 * SelectUpdateTime reads back. GetDataName returns the current database name, the kind of value
 * DataBack takes to build its backup file.
 */
namespace LS.DAL_SQL
{
    using LS.Model;
    using System;
    using System.Data;
    using System.Data.SqlClient;

    public class LSInformationDAO
    {
        private readonly Mg mg = new Mg();
        /// <summary>
        /// Replaced with a new instance in Up and UpIc before it is filled and returned.
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();
        /// <summary>
        /// Replaced in several getters, but only SelectInformation fills it and returns it.
        /// </summary>
        private DataSetInfo dsinfo = new DataSetInfo();
        private readonly LSExceptionDAO exlog = new LSExceptionDAO();
        private readonly LSConfigStringDAO configstringDAO = new LSConfigStringDAO();
        /// <summary>
        /// 查询错误次数限制
        /// </summary>
        public int LogNum()
        {
            // Stays 0 when the table has no rows, because ExecuteScalar then returns null and the
            // conversion is skipped.
            int logerrnum = 0;
            dsinfo = new DataSetInfo();
            using (SqlConnection sqlConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                cmd.CommandText = "select top 1 logerrnum from ls_information";
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    // A NULL column value arrives as DBNull, which passes the null check.
                    // Convert.ToInt16 then throws InvalidCastException, and the catch returns 0
                    // after logging it.
                    object obj = cmd.ExecuteScalar();
                    if (obj != null)
                    {
                        // Int16 covers -32768 to 32767. A larger stored value throws
                        // OverflowException, which is logged and makes the method return 0.
                        logerrnum = Convert.ToInt16(obj,mg.Cu());
                    }
                    // Closing here is redundant with the using block, which closes the connection
                    // on every path.
                    sqlConnection.Close();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInformationDAO.cs LogNum", ex.Message);
                    return 0;
                }
            }
            return logerrnum;
        }
        /// <summary>
        /// 查询密码强度
        /// </summary>
        public int PasswordStrength()
        {
            int passwordstrength = 0;
            dsinfo = new DataSetInfo();
            using (SqlConnection sqlConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                cmd.CommandText = "select top 1 passwordstrength from ls_information";
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    object obj = cmd.ExecuteScalar();
                    // The whitespace test also drops DBNull, because DBNull.ToString() is empty. A
                    // NULL strength therefore returns 0 silently, unlike LogNum, which logs it.
                    if (obj != null && !string.IsNullOrWhiteSpace(obj.ToString()))
                    {
                        passwordstrength = Convert.ToInt16(obj, mg.Cu());
                    }
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInformationDAO.cs PasswordStrength", ex.Message);
                    return 0;
                }
            }
            return passwordstrength;
        }
        /// <summary>
        /// 查询病区医师信息表
        /// </summary>
        public DataSetInfo SelectInformation()
        {
            dsinfo = new DataSetInfo();
            using (SqlConnection sqlConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                // Returns the whole first row with all its columns. Without ORDER BY, it is
                // whichever row the server reads first if the table has more than one.
                cmd.CommandText = "select top 1 * from ls_information";
                SqlDataAdapter sda = new SqlDataAdapter();
                DataSet ds = new DataSet();
                sda.SelectCommand = cmd;
                try
                {
                    // Fill opens and closes the connection itself, so no explicit Open is needed
                    // here.
                    sda.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInformationDAO.cs SelectInformation", ex.Message);
                    dsinfo.StrException = "查询异常。";
                    return dsinfo;
                }
            }
            return dsinfo;
        }
        /// <summary>
        /// 查询更新时间
        /// </summary>
        public string SelectUpdateTime()
        {
            string updatetime = string.Empty;
            using (SqlConnection sqlConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                cmd.CommandText = "select top 1 updatetime from ls_information";
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    // A NULL value comes back as DBNull, whose ToString gives an empty string. A
                    // datetime value is turned into text with the current culture's format.
                    object obj = cmd.ExecuteScalar();
                    if (obj != null)
                    {
                        updatetime = obj.ToString();
                    }
                    sqlConnection.Close();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInformationDAO.cs SelectUpdateTime", ex.Message);
                    return updatetime;
                }
            }
            return updatetime;
        }
        /// <summary>
        /// 查询医师登录验证方式
        /// </summary>
        public string SelectDirectory()
        {
            string directory = string.Empty;
            using (SqlConnection sqlConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                cmd.CommandText = "select top 1 yanzheng from ls_information";
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    object obj = cmd.ExecuteScalar();
                    if (obj != null)
                    {
                        // The yanzheng value is returned as raw text with no checking. It is the
                        // same column that Up writes from YanzhengView.
                        directory = obj.ToString();
                    }
                    sqlConnection.Close();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInformationDAO.cs SelectDirectory", ex.Message);
                    return directory;
                }
            }
            return directory;
        }
        /// <summary>
        /// 用户无操作登出时间
        /// </summary>
        public int StaffLogNum()//其他人员等出时间
        {
            int stafflognum = 0;
            using (SqlConnection sqlConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                // Same pattern as ManagerLogNum, but for stafflognum. Both are written by Up from
                // StaffLoginNum and ManagerLoginNum.
                cmd.CommandText = "select top 1 stafflognum from ls_information";
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    object obj = cmd.ExecuteScalar();
                    if (obj != null)
                    {
                        // Read as Int16, so a NULL or a value outside -32768 to 32767 goes to the
                        // catch and yields 0.
                        stafflognum = Convert.ToInt16(obj, mg.Cu());
                    }
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInformationDAO.cs StaffLogNum", ex.Message);
                    return 0;
                }
            }
            return stafflognum;
        }
        /// <summary>
        /// 刷卡IP查询
        /// </summary>
        public long IcClientStar()
        {
            long icclientstar = 0;
            using (SqlConnection sqlConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                // The value is read as Int64, so a stored number beyond the int range still
                // converts. UpIc writes this column.
                cmd.CommandText = "select top 1 icclientstar from ls_information";
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    object obj = cmd.ExecuteScalar();
                    if (obj != null)
                    {
                        icclientstar = Convert.ToInt64(obj, mg.Cu());
                    }
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInformationDAO.cs IcClientStar", ex.Message);
                    return 0;
                }
            }
            return icclientstar;
        }
        /// <summary>
        /// Counterpart of IcClientStar for icclientend. A missing, NULL or unconvertible value
        /// gives 0.
        /// </summary>
        public long IcClientEnd()
        {
            long icclientend = 0;
            using (SqlConnection sqlConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                cmd.CommandText = "select top 1 icclientend from ls_information";
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    object obj = cmd.ExecuteScalar();
                    if (obj != null)
                    {
                        // Int64 conversion. A stored text value is parsed, and text that does not
                        // parse throws, which leads to a return of 0.
                        icclientend = Convert.ToInt64(obj, mg.Cu());
                    }
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInformationDAO.cs IcClientEnd", ex.Message);
                    return 0;
                }
            }
            return icclientend;
        }
        /// <summary>
        /// 管理登出时间
        /// </summary>
        public int ManagerLogNum()//管理登出时间
        {
            int managerlognum = 0;
            dsinfo = new DataSetInfo();
            using (SqlConnection sqlConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                cmd.CommandText = "select top 1 managerlognum from ls_information";
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    object obj = cmd.ExecuteScalar();
                    if (obj != null)
                    {
                        // As with the other Int16 getters, a NULL or out-of-range value is logged
                        // and 0 is returned.
                        managerlognum = Convert.ToInt16(obj, mg.Cu());
                    }
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInformationDAO.cs ManagerLogNum", ex.Message);
                    return 0;
                }
            }
            return managerlognum;
        }
        /// <summary>
        /// 更新时间
        /// </summary>
        public void UdateTime()
        {
            using (SqlConnection sqlConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                // With no WHERE clause, every row of ls_information gets the same time.
                cmd.CommandText = "UPDATE [ls_information] SET  updatetime =@updatetime";
                // The stamp comes from the application's clock, not the database server's.
                cmd.Parameters.AddWithValue("@updatetime", DateTime.Now);
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    cmd.ExecuteNonQuery();
                    return;
                }
                catch (Exception ex)
                {
                    // A failure is only logged. Callers get no return value or flag, so they
                    // cannot tell that the stamp failed.
                    exlog.InsException("LSInformationDAO.cs UdateTime", ex.Message);
                    return;
                }
            }
        }
        /// <summary>
        /// 修改数据库参数
        /// </summary>
        public TransitInfo Up(string Department,string Tel, string Email, string Beian, string PasswordTest, string StaffLoginNum, string ManagerLoginNum, string YanzhengView, string DefaultStyleW, string IPStar, string IPEnd,string PsdGrade)
        {
            trinfo = new TransitInfo();
            using (SqlConnection sqlConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                // With no WHERE clause, every row is overwritten. The getters read "top 1" without
                // ORDER BY, so they return these values whichever row they see.
                cmd.CommandText = "UPDATE [ls_information] SET  department=@department,tel=@tel,email=@email,beian=@beian,logerrnum=@logerrnum,stafflognum=@stafflognum,managerlognum=@managerlognum,yanzheng=@yanzheng,"
                                            + "defaultstyle_w=@defaultstyle_w,lanipstar=@lanipstar,lanipend=@lanipend,passwordstrength=@psdgrade";
                cmd.Parameters.AddWithValue("@department", Department);
                cmd.Parameters.AddWithValue("@tel", Tel);
                cmd.Parameters.AddWithValue("@email", Email);
                cmd.Parameters.AddWithValue("@beian", Beian);
                // PasswordTest is stored in logerrnum, the column LogNum reads.
                cmd.Parameters.AddWithValue("@logerrnum", PasswordTest);
                cmd.Parameters.AddWithValue("@stafflognum", StaffLoginNum);
                cmd.Parameters.AddWithValue("@managerlognum", ManagerLoginNum);
                cmd.Parameters.AddWithValue("@yanzheng", YanzhengView);
                cmd.Parameters.AddWithValue("@defaultstyle_w", DefaultStyleW);
                cmd.Parameters.AddWithValue("@lanipstar", IPStar);
                cmd.Parameters.AddWithValue("@lanipend", IPEnd);
                // PsdGrade is stored in passwordstrength, the column PasswordStrength reads. All
                // twelve values are bound as strings. If a column is numeric, text that does not
                // convert makes the statement fail, and the catch below handles it.
                cmd.Parameters.AddWithValue("@psdgrade", PsdGrade);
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
                    exlog.InsException("LSInformationDAO.cs Up", ex.Message);
                    trinfo.StrException = "修改信息异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        public TransitInfo UpIc(string IcStar, string IcEnd)
        {
            trinfo = new TransitInfo();
            using (SqlConnection sqlConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                // Updates only the two range columns, on every row, leaving the settings written
                // by Up alone.
                cmd.CommandText = "UPDATE [ls_information] SET icclientstar=@icclientstar,icclientend=@icclientend";
                cmd.Parameters.AddWithValue("@icclientstar", IcStar);
                cmd.Parameters.AddWithValue("@icclientend", IcEnd);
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
                    exlog.InsException("LSInformationDAO.cs UpIc", ex.Message);
                    trinfo.StrException = "修改刷卡IP异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }
        /// <summary>
        /// 查询数据库名称
        /// </summary>
        public string GetDataName()
        {
            string dataname = string.Empty;
            using (SqlConnection sqlConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                // DB_NAME() gives the database this connection is using, which is the one named in
                // the decrypted connection string.
                cmd.CommandText = "SELECT DB_NAME() AS [Databasename]";
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    object obj = cmd.ExecuteScalar();
                    if (obj != null)
                    {
                        dataname = obj.ToString();
                    }
                    // Returning inside the try still disposes the connection and command through
                    // the using blocks.
                    return dataname;
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInformationDAO.cs GetDataName", ex.Message);
                    return dataname;
                }
            }
        }
        /// <summary>
        /// 同服务器器备份数据库
        /// </summary>
        public string DataBack(string DataName, string Path)
        {
            // The name is DataName, an underscore, a 14-digit "yyyyMMddHHmmss" stamp and ".bak".
            // Two backups in the same second would get the same name.
            string backupfile = DataName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss", mg.Cu()) + ".bak";
            SqlConnection cnn = new SqlConnection();
            cnn.ConnectionString = configstringDAO.DecryptLsString();
            // The connection is opened before the try, so a failure to connect is thrown to the
            // caller rather than logged.
            cnn.Open();
            SqlCommand sqlcmd = new SqlCommand();
            sqlcmd.Connection = cnn;
            sqlcmd.CommandText = "backup database @dataname to disk = @path";
            sqlcmd.Parameters.AddWithValue("@dataname", DataName);
            // Path is joined with no separator, so it needs a trailing one. For example, "D:\Bak\"
            // gives "D:\Bak\<name>.bak". BACKUP writes this path on the SQL Server machine's file
            // system.
            sqlcmd.Parameters.AddWithValue("@path", Path + backupfile);
            try
            {
                sqlcmd.ExecuteNonQuery();//执行备份
                // Only the file name is returned, without Path. The caller must join the two again
                // to find the file.
                return backupfile;
            }
            catch (Exception ex)
            {
                exlog.InsException("LSInformationDAO.cs DataBack", ex.Message);
            }
            finally
            {
                // The finally block closes the connection on both the success path and the failure
                // path.
                cnn.Close();//关闭数据库
            }
            // An empty string means the backup failed, as in GetDataName.
            return string.Empty;
        }
        /// <summary>
        /// 查询护士默认界面生成
        /// </summary>
        public string GetDefaultStyle()
        {
            string defaultstyle = string.Empty;
            using (SqlConnection sqlConnection = new SqlConnection(configstringDAO.DecryptLsString()))
            using (SqlCommand cmd = sqlConnection.CreateCommand())
            {
                // defaultstyle_w is the column Up fills from DefaultStyleW. A NULL or missing
                // value, or a failure, gives an empty string.
                cmd.CommandText = "select top 1 defaultstyle_w from ls_information";
                try
                {
                    if (sqlConnection.State == ConnectionState.Closed)
                    {
                        sqlConnection.Open();
                    }
                    object obj = cmd.ExecuteScalar();
                    if (obj != null)
                    {
                        defaultstyle = obj.ToString();
                    }
                    sqlConnection.Close();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInformationDAO.cs GetDefaultStyle", ex.Message);
                    return defaultstyle;
                }
            }
            return defaultstyle;
        }
    }
}
