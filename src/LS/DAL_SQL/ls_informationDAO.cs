/*
 * Reads and changes the settings row in ls_information, reports the current database name and
 * server version, and backs up and restores the database. Every member builds its own connection
 * from the "lsstring" string. Most return a transitinfo whose strException is set after the error
 * is logged through exlog. updateinformation_updatetime and killsqid return nothing, and
 * databack2005 and killsqid log nothing. killsqid ends the other sessions on a database, which SQL
 * Server requires before it will restore over it, and restore switches to master so that its own
 * session is not one of them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Configuration;
using LS.Model;

namespace LS.DAL_SQL
{
    public class ls_informationDAO
    {       
        /// <summary>
        /// Each call that uses a result field replaces it with a new object at its start, so
        /// results already returned are not changed by later calls.
        /// </summary>
        private transitinfo trinfo = new transitinfo();
        // 日志类实例化 
        private ls_exception exlog = new ls_exception();
        private datasetinfo dsinfo = new datasetinfo();
        public datasetinfo selectinformation()
        {
            dsinfo = new datasetinfo();
            using (SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                // Only the first row is read, and the update methods below write without a filter,
                // so the table is used as a single settings record.
                SqlDataAdapter da = new SqlDataAdapter("select top 1 * from ls_information ", cn);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception ex)
                {
                    // 插入异常日志
                    exlog.insexception("ls_informationDAO.cs selectinformation", ex.Message);

                    dsinfo.strException = "查询基本信息表异常。";
                    return dsinfo;
                } // try-catch
            }
            return dsinfo;
        } // selectinformation()


        // 更新系统信息的更新时间
        public void updateinformation_updatetime()
        {
            using (SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = cn.CreateCommand();
                // There is no where clause, so every row in the table gets the same time. Failures
                // are logged and otherwise ignored, since the method returns nothing.
                cmd.CommandText = "UPDATE [ls_information] SET  updatetime =@updatetime";
                // The local time is passed as a datetime value.
                cmd.Parameters.AddWithValue("@updatetime", DateTime.Now);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                        cn.Open();
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_informationDAO.cs updateinformation_updatetime", ex.Message);
                }
            }
        }



        // 重写系统信息
        public transitinfo updateinformation(string strDepartment, string strTel, string strEmail, string strBeian, string strPasswordTest, string strStaffLoginNum, string strManagerLoginNum, string strYanzhengView ,string strDefaultStyle_w)
        {
            trinfo = new transitinfo();
            using (SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = cn.CreateCommand();
                // This update is also unfiltered and rewrites every row. All values are passed as
                // strings, so SQL Server converts them to the column types. A value it cannot
                // convert makes the statement fail, and strException is set.
                cmd.CommandText = "UPDATE [ls_information] SET  department=@department,tel=@tel,email=@email,beian=@beian,logerrnum=@logerrnum,stafflognum=@stafflognum,managerlognum=@managerlognum,yanzheng=@yanzheng,defaultstyle_w=@defaultstyle_w";
                cmd.Parameters.AddWithValue("@department", strDepartment);                
                cmd.Parameters.AddWithValue("@tel", strTel);
                cmd.Parameters.AddWithValue("@email", strEmail);
                cmd.Parameters.AddWithValue("@beian", strBeian);
                cmd.Parameters.AddWithValue("@logerrnum", strPasswordTest);
                cmd.Parameters.AddWithValue("@stafflognum", strStaffLoginNum);
                cmd.Parameters.AddWithValue("@managerlognum", strManagerLoginNum);
                cmd.Parameters.AddWithValue("@yanzheng", strYanzhengView);
                cmd.Parameters.AddWithValue("@defaultstyle_w", strDefaultStyle_w);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                        cn.Open();
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_informationDAO.cs updateinformation", ex.Message);
                    trinfo.strException = "重写系统信息表异常。";
                    return trinfo;
                }
            } // using   
            return trinfo;
        }


        // 得到当前数据库名称
        public transitinfo dataName()
        {
            trinfo = new transitinfo();
            using (SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = cn.CreateCommand();
                // DB_NAME() with no argument returns the database the connection is in: the one
                // named by the connection string or, if that names none, the login's default
                // database.
                cmd.CommandText = "SELECT DB_NAME() AS [Databasename]";                
                try
                {
                    if (cn.State == ConnectionState.Closed)
                        cn.Open();
                    trinfo.strTable = cmd.ExecuteScalar().ToString();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_informationDAO.cs dataName", ex.Message);
                    trinfo.strException = "获取当前数据库名称异常。";
                    return trinfo;
                }
            } // using   
            return trinfo;
        } // dataName   




        // 得到当前SQL SERVER 版本
        public transitinfo sqlver()
        {
            trinfo = new transitinfo();
            using (SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = cn.CreateCommand();
                // The full @@version text, which spans several lines, is stored in strTable.
                // Unlike its neighbours, this method does not return inside the catch, but the
                // result is the same object either way.
                cmd.CommandText = "select @@version";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                        cn.Open();
                    trinfo.strTable = cmd.ExecuteScalar().ToString();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_informationDAO.cs sqlver",ex.Message);                    
                    trinfo.strException = "获取数据库版本异常。";
                }
            } // using   
            return trinfo;
        } // sqlver   



        // 备份数据库
        public transitinfo databack2000(string strDataName, string strPath)
        {
            trinfo = new transitinfo();
            using (SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = cn.CreateCommand();
                // The database name is passed as a parameter, which BACKUP accepts in place of a
                // literal name. The file is strPath, a backslash, the name, an underscore, a
                // 14-digit stamp from year to second, then .bak, so backups taken in different
                // seconds get different files.
                cmd.CommandText = "backup database @dbname to disk= @disk";
                cmd.Parameters.AddWithValue("@dbname", strDataName ?? "");
                cmd.Parameters.AddWithValue("@disk", strPath + "\\" + strDataName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bak");
                try
                {
                    if (cn.State == ConnectionState.Closed)
                        cn.Open();                    
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_informationDAO.cs databack2000", ex.Message);
                    trinfo.strException = "备份数据库异常。";
                    return trinfo; 
                }
            } // using   
            return trinfo;
        } // databack


        // 备份文件
        public transitinfo databack2005(string strDataName, string strPath)
        {
            trinfo = new transitinfo();
            try
            {
                // Uses SQL Server Management Objects instead of a T-SQL command; the Server object
                // connects through the same connection string.
                Microsoft.SqlServer.Management.Common.ServerConnection conn = new Microsoft.SqlServer.Management.Common.ServerConnection();
                conn.ConnectionString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;

                Microsoft.SqlServer.Management.Smo.Server server = new Microsoft.SqlServer.Management.Smo.Server(conn);


                Microsoft.SqlServer.Management.Smo.Backup bk = new Microsoft.SqlServer.Management.Smo.Backup();
                bk.Action = Microsoft.SqlServer.Management.Smo.BackupActionType.Database;
                bk.Database = strDataName;
                bk.BackupSetDescription = "Full backup of master";
                bk.BackupSetName = "master Backup";
                Microsoft.SqlServer.Management.Smo.BackupDeviceItem bdi = new Microsoft.SqlServer.Management.Smo.BackupDeviceItem();
                bdi.DeviceType = Microsoft.SqlServer.Management.Smo.DeviceType.File;
                // Unlike databack2000, no separator is inserted here, so strPath must already end
                // with one for the file to land inside that folder.
                bdi.Name = strPath + strDataName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bak";
                bk.Devices.Add(bdi);
                // Incremental false makes this a full database backup rather than a differential
                // one.
                bk.Incremental = false;
                bk.LogTruncation = Microsoft.SqlServer.Management.Smo.BackupTruncateLogType.TruncateOnly;
                bk.SqlBackup(server);
            }
            catch
            {
                // Any failure is swallowed without logging and reported only through this fixed
                // text.
                trinfo.strException = "备份失败。";
                return trinfo;
            }            
            return trinfo;
        } // databack



        // 批量杀所有还原bak文件的用户进程
        public void killsqid(string strDateName)
        {
            using (SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                // db_id returns NULL for an unknown name, which matches no rows, so nothing is
                // killed. The own session (@@spid, which the pool hands back for the KILLs) is
                // left out, since a session cannot kill itself.
                SqlDataAdapter da = new SqlDataAdapter("select spid   from   master..sysprocesses   where  dbid=db_id( @dbname ) and spid<>@@spid ", cn);
                da.SelectCommand.Parameters.AddWithValue("@dbname", strDateName ?? "");
                DataSet ds = new DataSet();
                try
                {
                    // Fill opens the connection and closes it again when done, so the loop below
                    // reopens it once before the first KILL and keeps it open for the rest.
                    da.Fill(ds);
                    SqlCommand cmd = cn.CreateCommand();
                    // An error on any KILL, such as for a session that ended after the list was
                    // read, jumps to the empty catch, so the remaining sessions are not killed and
                    // no error surfaces.
                    for (int i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
                    {
                        if (cn.State == ConnectionState.Closed)
                            cn.Open();
                        // KILL takes a literal session id rather than a parameter, so the spid
                        // read above is written into the command text.
                        cmd.CommandText = "kill " + ds.Tables[0].Rows[i][0].ToString();
                        cmd.ExecuteNonQuery();                        
                    }
                }
                catch
                {
                } // trys-catch
            } // using
        } // killsqid()



        // 还原数据库 警告：默认在master数据库下运行。
        public transitinfo restore(string strDataName, string strDataBackPath)
        {
            trinfo = new transitinfo();
            using (SqlConnection cn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = cn.CreateCommand();
                // The use master comes first in the same batch so the connection is not inside the
                // database being restored. The name is wrapped in brackets with any ] doubled, and
                // the path is wrapped in quotes with any ' doubled, so each value stays within its
                // delimiter. A null becomes empty.
                cmd.CommandText = "use master restore database [" + (strDataName ?? "").Replace("]", "]]") + "] from disk='" + (strDataBackPath ?? "").Replace("'", "''") + "'";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                        cn.Open();                    
                    cmd.ExecuteNonQuery();
                    // rowsnum is set to 1 by hand as the success signal, rather than taken from
                    // the count ExecuteNonQuery returns.
                    trinfo.rowsnum = 1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_informationDAO.cs restore", ex.Message);
                    trinfo.strException = "还原数据库异常。";
                    return trinfo;
                }
            } // using   
            return trinfo;
        } // restore()
    }
}
