/*
 * Reads and updates the settings table ls_information and runs database maintenance: finding the
 * server's backup folder, backing up, ending other sessions and restoring. Each method opens its
 * own SqlConnection from the "lsstring" connection string after passing it through
 * configstringDAO.Decryplssting, runs one statement, and reports through a result object. That
 * object's nException is -1 on success and 1 after a logged failure. The update, backup and
 * restore methods share the single trinfo field, so they all hand back the same object. The UPDATE
 * statements have no WHERE clause and so write every row of ls_information. dataName returns the
 * connection's current database name, the kind of name that databack, killsqid and restore take as
 * their argument.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using LS.Model;

namespace LS.DAL_SQL
{
    public class ls_informationDAO
    {
        ls_configstring configstringDAO = new ls_configstring();
        /// <summary>
        /// Shared by every method that returns transitinfo. Each call resets only nException, so
        /// rowsnum keeps the last value set until the new statement sets it again. A caller still
        /// holding an earlier result sees it change.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Failure sink: each catch writes a label naming the file and method, plus the exception
        /// message.
        /// </summary>
        ls_exception exlog = new ls_exception();
        /// <summary>
        /// Returns the first row of ls_information as table 0 of dsinfo.ds. Fill opens and closes
        /// the connection itself, so no Open call is needed. A new datasetinfo is made on each
        /// call, unlike the shared trinfo.
        /// </summary>
        public datasetinfo selectinformation()
        {
            datasetinfo dsinfo = new datasetinfo();
            dsinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                string strsql = "select top 1 * from ls_information ";
                SqlDataAdapter adapter = new SqlDataAdapter(strsql, conn);
                DataSet ds = new DataSet();
                try
                {
                    adapter.Fill(ds);
                    dsinfo.ds = ds;
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_informationDAO.cs selectinformation", e.Message);
                    // On failure ds is never assigned, and the result carries nException 1.
                    dsinfo.nException = 1;
                    return dsinfo;
                }

            }
            return dsinfo;
        }

        /// <summary>
        /// Stamps every row with the current local time, passed as a datetime value. Failures are
        /// only logged; the caller gets no signal.
        /// </summary>
        public void updateinformation_updatetime()
        {
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "UPDATE [ls_information] SET  updatetime =@updatetime";
                cmd.Parameters.AddWithValue("@updatetime", DateTime.Now);
                try
                {
                    // The connection was just created, so it is always closed here and this opens
                    // it; the same check recurs in each method below.
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_informationDAO.cs updateinformation_updatetime", e.Message);
                }
            }
        }

        /// <summary>
        /// Saves the backup folder into sqlbackpath on every row. rowsnum is the number of rows
        /// changed, so 0 means the table holds no rows.
        /// </summary>
        public transitinfo updateinformation(string strBackPath)
        {
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "UPDATE [ls_information] SET  sqlbackpath =@sqlbackpath";
                cmd.Parameters.AddWithValue("@sqlbackpath", strBackPath);

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_informationDAO.cs updateinformation", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// Writes the general settings in one UPDATE across every row. Parameter names and columns
        /// do not all match: strPasswordTest goes to logerrnum, strStaffLoginNum to stafflognum,
        /// strManagerLoginNum to managerlognum, strYanzhengView to yanzheng, and strIPStar/strIPEnd
        /// to lanipstar/lanipend. Every value is sent as a string parameter.
        /// </summary>
        public transitinfo updateinformation(string strDepartment, string strTel, string strEmail, string strBeian, string strPasswordTest, string strStaffLoginNum, string strManagerLoginNum, string strYanzhengView, string strdefaultstyle_w, string strdefaultstyle_l, string strIPStar, string strIPEnd)
        {
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "UPDATE [ls_information] SET  department=@department,tel=@tel,email=@email,beian=@beian,logerrnum=@logerrnum,stafflognum=@stafflognum,managerlognum=@managerlognum,yanzheng=@yanzheng,defaultstyle_w=@defaultstyle_w,defaultstyle_l=@defaultstyle_l,lanipstar=@lanipstar,lanipend=@lanipend";
                cmd.Parameters.AddWithValue("@department", strDepartment);
                cmd.Parameters.AddWithValue("@tel", strTel);
                cmd.Parameters.AddWithValue("@email", strEmail);
                cmd.Parameters.AddWithValue("@beian", strBeian);
                cmd.Parameters.AddWithValue("@logerrnum", strPasswordTest);
                cmd.Parameters.AddWithValue("@stafflognum", strStaffLoginNum);
                cmd.Parameters.AddWithValue("@managerlognum", strManagerLoginNum);
                cmd.Parameters.AddWithValue("@yanzheng", strYanzhengView);
                cmd.Parameters.AddWithValue("@defaultstyle_w", strdefaultstyle_w);
                cmd.Parameters.AddWithValue("@defaultstyle_l", strdefaultstyle_l);
                cmd.Parameters.AddWithValue("@lanipstar", strIPStar);
                cmd.Parameters.AddWithValue("@lanipend", strIPEnd);

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_informationDAO.cs updateinformation", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// Asks the server for the current database of the connection through DB_NAME() and returns
        /// it in strPatch. strPatch stays "" if the query fails.
        /// </summary>
        public filesetinfo dataName()
        {
            filesetinfo fsinfo = new filesetinfo();
            fsinfo.nException = -1;
            fsinfo.strPatch = "";
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT DB_NAME() AS [Databasename]";
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    fsinfo.strPatch = cmd.ExecuteScalar().ToString();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_informationDAO.cs dataName", e.Message);
                    fsinfo.nException = 1;
                    return fsinfo;
                }
            }
            return fsinfo;
        }


        
        /// <summary>
        /// Returns the server's default backup folder in strPatch by reading the BackupDirectory
        /// registry value through master..xp_regread. dataType selects the registry path, and only
        /// the three listed values are handled.
        /// </summary>
        public filesetinfo datainfo(string dataType)
        {
            filesetinfo fsinfo = new filesetinfo();
            fsinfo.nException = -1;
            fsinfo.strPatch = "";
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                // Any other dataType leaves the text empty, so executing the command fails and
                // ends in the catch with strPatch still empty.
                string strSql = "";
                switch (dataType)
                {
                    case "SQL2000":
                        strSql = "DECLARE @BackupDirectory VARCHAR(100) ;EXEC master..xp_regread @rootkey='HKEY_LOCAL_MACHINE', @key='Software\\Microsoft\\MSSQLServer\\MSSQLServer', @value_name='BackupDirectory', @BackupDirectory=@BackupDirectory OUTPUT;SELECT @BackupDirectory ";
                        break;
                    case "SQL2005":
                        strSql = "DECLARE @BackupDirectory VARCHAR(100) ;EXEC master..xp_regread @rootkey='HKEY_LOCAL_MACHINE', @key='Software\\Microsoft\\Microsoft SQL Server\\MSSQL.1\\MSSQLServer', @value_name='BackupDirectory', @BackupDirectory=@BackupDirectory OUTPUT;SELECT @BackupDirectory ";
                        break;
                    case "SQL2008":
                        strSql = "DECLARE @BackupDirectory VARCHAR(100) ;EXEC master..xp_regread @rootkey='HKEY_LOCAL_MACHINE', @key='Software\\Microsoft\\Microsoft SQL Server\\MSSQL10.SQL2008\\MSSQLServer', @value_name='BackupDirectory', @BackupDirectory=@BackupDirectory OUTPUT;SELECT @BackupDirectory ";
                        break;
                }
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = strSql;
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    fsinfo.strPatch = cmd.ExecuteScalar().ToString();
                }
                catch (Exception e)
                {
                    // Unlike the other methods, a failure here is logged but nException stays -1,
                    // so a caller can tell a failure only from the empty strPatch.
                    exlog.insexception("ls_informationDAO.cs datainfo", e.Message);
                }
            }
            return fsinfo;
        }



        /// <summary>
        /// Backs up the named database to a .bak file. rowsnum is set to 1 by hand because
        /// ExecuteNonQuery reports -1 for statements other than INSERT, UPDATE and DELETE. It is
        /// set only when the backup completes.
        /// </summary>
        public transitinfo databack(string strDataName)
        {
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "backup database @dataname to disk= @backfile";
                cmd.Parameters.AddWithValue("@dataname", strDataName);
                // The file path is the database name, a backslash and a 14-digit yyyyMMddHHmmss
                // timestamp. For example, name "lsdb" gives "lsdb\" followed by the timestamp and
                // ".bak". The path is evaluated on the database server, not on this host. A
                // timestamp to the second gives each backup taken in a different second its own
                // file.
                cmd.Parameters.AddWithValue("@backfile", strDataName + "\\" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".bak");
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                    trinfo.rowsnum = 1;
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_informationDAO.cs databack", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// Ends every other session connected to the named database so a restore can get exclusive
        /// access; its own session (@@spid, which the pool hands back for the KILLs) cannot be
        /// killed and is left out. Run it before restore. Any error stops the loop and is dropped
        /// without logging.
        /// </summary>
        public void killsqid(string strDateName)
        {
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                string strSql = "select spid   from   master..sysprocesses   where  dbid=db_id(@dataname) and spid<>@@spid ";
                SqlDataAdapter adapter = new SqlDataAdapter(strSql, conn);
                adapter.SelectCommand.Parameters.AddWithValue("@dataname", strDateName);
                DataSet ds = new DataSet();
                try
                {
                    // When the connection is closed, Fill opens it and closes it again afterwards,
                    // which is why the loop reopens it before the first KILL.
                    adapter.Fill(ds);
                    SqlCommand cmd = conn.CreateCommand();
                    for (int i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }
                        // Each spid is read from column 0 of its row and appended as text. The one
                        // command object is reused with new text on each pass.
                        cmd.CommandText = "kill " + ds.Tables[0].Rows[i][0].ToString();
                        cmd.ExecuteNonQuery();
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Restores the named database from the given backup file. rowsnum 1 means the statement
        /// completed without error.
        /// </summary>
        public transitinfo restore(string strDataName, string strDataBackPath)
        {
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();

                // USE master runs first in the same batch so that this session is not itself using
                // the database being restored.
                cmd.CommandText = "use master restore database @dataname from disk=@backfile";
                cmd.Parameters.AddWithValue("@dataname", strDataName);
                cmd.Parameters.AddWithValue("@backfile", strDataBackPath);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                    trinfo.rowsnum = 1;
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_informationDAO.cs restore", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// Writes icclientstar and icclientend on every row. rowsnum gives the count of rows
        /// changed.
        /// </summary>
        public transitinfo updateinformation(string strIcStar, string strIcEnd)
        {
            trinfo.nException = -1;
            using (SqlConnection conn = new SqlConnection(configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString)))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "UPDATE [ls_information] SET  icclientstar=@icclientstar,icclientend=@icclientend";
                cmd.Parameters.AddWithValue("@icclientstar", strIcStar);
                cmd.Parameters.AddWithValue("@icclientend", strIcEnd);
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowsnum = cmd.ExecuteNonQuery();
                    // Explicit close on success; the using block also closes the connection,
                    // including after a failure.
                    conn.Close();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_informationDAO.cs updateinformation", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
    }
}
