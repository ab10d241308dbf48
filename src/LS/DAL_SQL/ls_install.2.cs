/*
 * Builds the application's SQL Server schema at install time: each public method opens its own
 * connection from the "lsstring" connection string, which is passed through
 * configstringDAO.Decryplssting first, runs one DDL or seed statement, and reports the outcome
 * through the shared trinfo object. The createTable_ methods each create one table, and the ins_
 * methods seed the table made by their matching createTable_ method. testConn only opens a
 * connection, and delTable drops a table by name. Every method resets trinfo.nException to -1 on
 * entry and sets it to 1 when its statement throws, so -1 means success and 1 means failure. Each
 * ins_ method must run after its createTable_ partner, because it inserts into that table without
 * creating it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LS.Model;
using System.Configuration;
namespace LS.DAL_SQL
{
    public class ls_install
    {
        /// <summary>
        /// Used only to turn the configured connection string into the one handed to SqlConnection
        /// in every method.
        /// </summary>
        ls_configstring configstringDAO = new ls_configstring();
        ls_publicclass publicclassDAO = new ls_publicclass();
        /// <summary>
        /// One transitinfo instance is shared by all methods and returned by reference, so each
        /// call overwrites the nException that an earlier caller may still hold. Read a result
        /// before making the next call on the same ls_install.
        /// </summary>
        transitinfo trinfo=new transitinfo();
        /// <summary>
        /// Receives a label made of the file name and method name, plus the exception message,
        /// whenever a statement fails. testConn, delTable and createTable_exception report failure
        /// without calling it.
        /// </summary>
        ls_exception exlog = new ls_exception();
        /// <summary>
        /// Creates ls_information, whose id has no identity or key, so ins_information supplies it.
        /// Running this a second time makes CREATE TABLE fail because the table already exists;
        /// that lands in the catch and returns 1.
        /// </summary>
        public transitinfo createTable_information()
        {
            // The reset is needed because trinfo is shared. Without it, a success that follows an
            // earlier failure would still report 1.
            trinfo.nException = -1;
            // If no "lsstring" entry exists, ConnectionStrings returns null and this line throws
            // outside the try. The exception then reaches the caller instead of becoming
            // nException = 1.
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            // The using block disposes, and so closes, the connection on every return path below,
            // including the early return from the catch.
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();
                // The NOT NULL columns are id, the three ...num counts, both defaultstyle columns,
                // lanipstar and lanipend. ins_information must supply all of them. It can leave
                // department, tel, email, beian, sqlbackpath and the icclient columns NULL.
                sqlcmd.CommandText = "CREATE TABLE ls_information(" +
                                "[id] [int]  not null ," +
                                "[department] [varchar] (22) null, " +
                                "[tel] [varchar] (22) null," +
                                "[email] [varchar] (102) null," +
                                "[beian] [varchar] (32) null," +
                                "[yanzheng] [varchar] (10)  null," +
                                "[logerrnum] [int] not null," +
                                "[stafflognum] [int] not null," +
                                "[managerlognum] [int] not null," +
                                "[sqlbackpath] [varchar] (150) null," +
                                "[updatetime] [datetime] null," +
                                "[defaultstyle_w] [varchar] (10) not null," +
                                "[defaultstyle_l] [varchar] (10) not null," +
                                "[lanipstar] [varchar] (50) not null," +//局域网IP起点
                                "[lanipend] [varchar] (50) not null," +//局域网IP终点
                                 "[icclientstar] [varchar] (50) null," +//IC静态客户端IP起点
                                "[icclientend] [varchar] (50) null" +//IC静态客户端IP终点
                                ") ";

                try
                {
                    // A freshly constructed SqlConnection is Closed, so this test always passes
                    // here. The same pattern only has an effect in ins_sms, where one connection
                    // is reused across loop iterations.
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    // Any SQL error, such as the table already existing, is thrown here and
                    // handled by the catch below.
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    // Only the message text goes to the log; the exception type and stack trace
                    // are dropped.
                    exlog.insexception("ls_install.cs createTable_information", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
     /// <summary>
     /// Seeds the single settings row into the table that createTable_information leaves empty, so
     /// that table must exist first. The table has no key, so each successful call adds another row
     /// with id 1.
     /// </summary>
     public transitinfo ins_information()
        {
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();
                // The numeric columns receive quoted literals such as '10', which SQL Server
                // converts to int on insert. The four IP columns receive 12-character digit
                // strings, which fit their varchar(50).
                sqlcmd.CommandText = "INSERT INTO ls_information " +
                                "([id],[yanzheng],[logerrnum],[stafflognum],[managerlognum],[updatetime],[defaultstyle_w],[defaultstyle_l],[lanipstar],[lanipend],[icclientstar],[icclientend]) " +
                                " VALUES ('1','upload','10','20','50',@dt,'0','0','192168000001','192168000255','192168000250','192168000250')";
                // updatetime is the only parameterised value. It comes from the web server's local
                // clock, not the database server's.
                sqlcmd.Parameters.AddWithValue("@dt", DateTime.Now);


                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs ins_information", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// ls_notice has an identity primary key, so the database numbers rows 1, 2, 3 and so on.
        /// attachment is the only nullable column, so every other field must be present on insert.
        /// </summary>
        public transitinfo createTable_notice()
        {
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();
                //ID 标题 内容 部门 发布人

                //返回SQL字符
                sqlcmd.CommandText = "CREATE TABLE ls_notice(" +
                                "[id] [int] IDENTITY (1,1) not null primary key," +
                                "[noticetitle] [varchar] (50) not null," +
                                "[noticecontent] [varchar] (620) not null," +
                                "[department] [varchar] (50) not null ," +
                                "[noticedate] [datetime] not null, " +
                                "[noticemanages] [varchar] (50) not null," +
                                "[managerid] [varchar] (50) not null," +
                                "[noviceview] [varchar] (4) not null," +
                                "[attachment] [varchar] (200) null" +
                                ") ";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_notice", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// The reply columns (回复内容, 回复时间, 回复人, 回复人证件号) are nullable, so a message row can be stored
        /// before it is answered. The poster columns are all required.
        /// </summary>
        public transitinfo createTable_guestbook()
        {
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();

                //返回SQL字符
                sqlcmd.CommandText = "CREATE TABLE ls_guestbook " +
                                "([id] [int] IDENTITY (1,1) not null primary key, " +
                                "[证件号] [varchar] (52) not null," +
                                "[留言人] [varchar] (22) not null," +
                                "[department] [varchar] (50) not null," +
                                "[留言时间] [datetime] not null, " +
                                "[留言内容] [varchar] (220) not null," +
                                "[回复内容] [varchar] (220) null," +
                                "[回复时间] [datetime] null," +
                                "[回复人] [varchar] (22) null," +
                                "[回复人证件号] [varchar] (50) null " +
                                ") ";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_guestbook", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// The primary key is 证件号, not id. id is still generated by IDENTITY but carries no key, so
        /// inserting two staff rows with the same 证件号 is rejected by the database.
        /// </summary>
        public transitinfo createTable_staff()
        {
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();

                //返回SQL字符
                sqlcmd.CommandText = "CREATE TABLE ls_staff" +
                                "([id] [int] IDENTITY (1,1) not null , " +
                                "[证件号] [varchar] (52) not null primary key, " +
                                "[登录名] [varchar] (42) null, " +
                                "[密码] [varchar] (42)  not null," +

                                "[卡号] [varchar] (50)  null," +
                                "[姓名] [varchar] (50)  not null, " +
                                "[部门] [varchar] (50) not null, " +
                                "[岗位] [varchar] (50) not null, " +
                                "[电话] [varchar] (22) null," +

                                "[邮箱] [varchar] (100) null ," +
                                "[帐号状态] [varchar] (8) not null  ," +
                                "[账号锁定] [varchar] (8) not null  ," +
                                "[登录选择] [varchar] (50) not null," +
                                "[重设密码] [varchar] (50) null" +
                                ") ";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_staff", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// Column order matters here. ins_managers inserts without a column list, so its six values
        /// map to these columns in the order written after the identity id.
        /// </summary>
        public transitinfo createTable_managers()
        {
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();

                //返回SQL字符
                sqlcmd.CommandText = "CREATE TABLE ls_managers(" +
                                 "[id] [int] IDENTITY (1,1) not null primary key, " +
                                 "[managersloginname] [varchar] (42) not null,"+
                                 "[managerspwd] [varchar] (34) not null, "+
                                 "[managersname] [varchar] (22)  not null , " +
                                 "[shenfenzheng] [varchar] (32)  null, " +
                                 "[rank] [varchar] (20)  not null,"+
                                 "[zhuangtai] [varchar] (8)  not null "+
                                 ") ";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_managers", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// Creates the first administrator row, storing strPassword exactly as passed. managerspwd
        /// is varchar(34), so a longer value makes the insert fail, and the catch returns 1.
        /// </summary>
        public transitinfo ins_managers(string strPassword)
        {
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();

                // Without a column list, SQL Server fills every non-identity column in table
                // order. 'admin' goes to managersloginname, the parameter to managerspwd, and '正常'
                // to zhuangtai. Adding or reordering columns in createTable_managers would break
                // this insert. The rank literal is the same text that ins_managerrank seeds.
                sqlcmd.CommandText = "INSERT INTO ls_managers " +
                                " VALUES ('admin',@managerspwd,'管理员','1234567890','超级管理员','正常')";
                // A null password becomes an empty string. A parameter whose value is left null is
                // not sent, so the command would fail for a missing @managerspwd.
                sqlcmd.Parameters.AddWithValue("@managerspwd", strPassword ?? "");
           

                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs ins_managers", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        //后台管理员身份级别表
        public transitinfo createTable_managerrank()
        {
            // ls_managerrank stores only a rank name per identity id. ins_managerrank must run
            // afterwards to add the rank that ins_managers refers to.
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();
                //ID 职务
                //创建表

                //返回SQL字符
                sqlcmd.CommandText = "CREATE TABLE ls_managerrank(" +
                                "[id] [int] IDENTITY (1,1) not null  primary key, "+
                                "[rank] [varchar] (50) not null "+
                                ") ";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_managerrank", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// ls_managers.rank is linked to this table by matching text, not by id, because no foreign
        /// key is declared. The literal here must stay equal to the one in ins_managers.
        /// </summary>
        public transitinfo ins_managerrank()
        {
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();

                //返回SQL字符
                sqlcmd.CommandText = "INSERT INTO ls_managerrank(rank) VALUES ('超级管理员')";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs ins_managerrank", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// department is limited to 20 characters here, while ls_notice and ls_guestbook use
        /// varchar(50) department columns and ls_staff a varchar(50) 部门 column. A 30-character name
        /// would fit those tables but fail to insert into this one.
        /// </summary>
        public transitinfo createTable_department()
        {
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();
                //创建表

                //返回SQL字符
                sqlcmd.CommandText = "CREATE TABLE ls_department " +
                                "([id] [int] IDENTITY (1,1) not null  primary key, "+
                                "[department] [varchar] (20) not null ) ";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_department", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// Seeds one default department. No unique constraint exists, so a repeat call inserts the
        /// same name again under a new identity id.
        /// </summary>
        public transitinfo ins_department()
        {
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();

                //返回SQL字符
                sqlcmd.CommandText = "INSERT INTO ls_department (department) VALUES ('办公室')";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs ins_department", e.Message); 
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// Same shape as ls_department: an identity key plus a 20-character name.
        /// </summary>
        public transitinfo createTable_post()
        {
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();
                //创建表

                //返回SQL字符
                sqlcmd.CommandText = "CREATE TABLE ls_post " +
                                "([id] [int] IDENTITY (1,1) not null  primary key, "+
                                "[post] [varchar] (20) not null"+
                                ") ";  
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_post", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// Seeds the single default post row. As with ins_department, repeating the call adds a
        /// duplicate.
        /// </summary>
        public transitinfo ins_post()
        {
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();

                //返回SQL字符
                sqlcmd.CommandText = "INSERT INTO ls_post (post) VALUES ('员工')"; 
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs ins_post", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        //角色权限对应表
        public transitinfo createTable_permission()
        {
            // This method logs through a fresh ls_exception rather than the exlog field, and
            // returns after the using block rather than inside it. Both paths produce the same
            // result as the other methods.
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();
                //ID

                //返回SQL字符
                sqlcmd.CommandText = "CREATE TABLE ls_permission (" +
                                "[id] [int] IDENTITY (1,1) not null  primary key, " +
                                "[部门] [varchar] (50) not null ) ";
                                
                                
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    ls_exception log = new ls_exception();
                    log.insexception("ls_install.cs createTable_permission", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }
        //员工登录日志表
        public transitinfo createTable_stafflog()
        {
            // Every column except id is nullable, so a login attempt can be recorded even when the
            // ID number, login name or name is unknown. ls_managerlog below requires all of its
            // columns instead.
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();

                //返回SQL字符
                sqlcmd.CommandText = "CREATE TABLE ls_stafflog " +
                                "([id] [int] IDENTITY (1,1) not null primary key, " +
                                "[证件号] [varchar] (32)  null," +
                                "[登录名] [varchar] (32) null," +
                                "[姓名] [varchar] (32)  null," +
                                "[登录时间] [datetime] null," +

                                "[登录IP] [varchar](32) null, " +
                                "[密码验证] [varchar] (10) null" +
                                ") ";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_stafflog", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        //后台管理员登录日志表
        public transitinfo createTable_managerlog()
        {
            // Unlike ls_stafflog, every column here is NOT NULL, so each insert must provide the
            // login name, time, IP and 密码验证 value.
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();

                //返回SQL字符
                sqlcmd.CommandText = "CREATE TABLE ls_managerlog" +
                                "([id] [int] IDENTITY (1,1) not null primary key, " +
                                "[登录名] [varchar] (32) not null," +
                                "[登录时间] [datetime] not null," +
                                "[登录IP] [varchar](32) not null, " +
                                "[密码验证] [varchar] (10) not null" +
                                ") ";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_managerlog", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }

        //系统异常
        public transitinfo createTable_exception()
        {
            // Creates ls_exception with an identity key and three nullable columns: time, files
            // and exceptions.
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();
                //返回SQL字符
                sqlcmd.CommandText = "CREATE TABLE ls_exception (" +
                                    "[id] [int] IDENTITY (1,1) not null primary key, " +
                                    "[time] [datetime]  null, " +
                                    "[files] [varchar] (100)  null," +
                                    "[exceptions] [varchar] (1000)  null" +
                                    ") ";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch
                {
                    // Failure here is reported only through nException; nothing is passed to
                    // exlog.
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        //测试连接
        public transitinfo testConn()
        {
            // Unlike the other methods, the configuration read and Decryplssting call sit inside
            // the try. A missing connection string, an exception from Decryplssting or an
            // unreachable server all end as nException = 1, with no log entry.
            trinfo.nException = -1;
            try
            {
                string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
                string newlsString = configstringDAO.Decryplssting(readlsString);
                using (SqlConnection cn = new SqlConnection(newlsString))
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        // Opening is the whole test. No command runs, and the using block disposes
                        // the connection right after.
                        cn.Open();
                    }
                }
            }
            catch
            {
                trinfo.nException = 1;
                return trinfo;
            }
            return trinfo;
        }
        //删除表
        public transitinfo delTable(string strTableName)
        {
            // Drops any table by the name passed in, reporting 1 when the drop fails.
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();
                // The name is wrapped as a bracketed identifier with each ] doubled, so it is read
                // as one name: "a]b" becomes DROP TABLE [a]]b]. A null name becomes "", giving
                // DROP TABLE [], which SQL Server rejects, so the catch returns 1. "dbo.x" is
                // treated as a single table named dbo.x, not as schema plus table.
                sqlcmd.CommandText = "DROP TABLE [" + (strTableName ?? "").Replace("]", "]]") + "]";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch
                {
                    // A table that does not exist also ends here, and the failure is not logged.
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
     
        /// <summary>
        /// Like ls_information, ls_email has an id with no identity or key, so its single
        /// configuration row gets id 1 from ins_email.
        /// </summary>
        public transitinfo createTable_email()
        {
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();

                //返回SQL字符
                sqlcmd.CommandText = "CREATE TABLE ls_email" +
                                "([id] [int]  not null ," +
                                "[emailname] [varchar] (200) null," +
                                "[username] [varchar] (100) null, " +
                                "[passwd] [varchar] (50) null," +

                                "[smtpname] [varchar] (50) null," +
                                "[smtpport] [varchar] (50) null," +
                                "[emailsign] [varchar] (50) null" +
                                ") ";              
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_email", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        public transitinfo ins_email()
        {
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                // Every value is a quoted literal, including id '1' and port '25'. The port stays
                // text, since smtpport is varchar. Repeating the call adds another id-1 row
                // because no key prevents it.
                SqlCommand sqlcmd = cn.CreateCommand();

                //返回SQL字符
                sqlcmd.CommandText = "INSERT INTO ls_email " +
                                "([id],[emailname],[username],[passwd],[smtpname],[smtpport],[emailsign]) " +
                                " VALUES ('1','demo@163.com','demo@163.com','123456','smtp.163.com','25','XXX公司')";


                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs ins_email", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// Only id and smsname are required. The remaining columns are nullable, so ins_sms can
        /// create rows that hold just an id and a name.
        /// </summary>
        public transitinfo createTable_sms()
        {
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();

                //返回SQL字符
                sqlcmd.CommandText = "CREATE TABLE ls_sms" +
                                "([id] [int]  not null ," +
                                "[smsname] [varchar] (50) not null," +
                                "[status] [varchar] (50) null, " +
                                "[userid] [varchar] (50) null," +
                                "[passwd] [varchar] (50) null," +
                                "[channel] [varchar] (50) null," +
                                "[sign] [varchar] (50) null," +
                                "[str1] [varchar] (50) null," +
                                "[str2] [varchar] (50) null" +
                                ") ";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    sqlcmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_sms", e.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// Seeds one ls_sms row per entry in a fixed list of names.
        /// </summary>
        public transitinfo ins_sms()
        {
            trinfo.nException = -1;
            string readlsString = ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString;
            string newlsString = configstringDAO.Decryplssting(readlsString);
            using (SqlConnection cn = new SqlConnection(newlsString))
            {
                SqlCommand sqlcmd = cn.CreateCommand();
                // The array order sets the ids: element j is inserted with id j + 1, giving ids 1,
                // 2 and 3.
                String[] smsarray = { "尚景", "拓鹏", "希奥" };
                // The same command and connection serve every iteration. Only CommandText changes,
                // and no parameters are added.
                for (int j = 0; j < smsarray.Length; j++)
                {
                    sqlcmd.CommandText = "INSERT INTO ls_sms " +
                                 "([id],[smsname]) " +
              " VALUES (" + (j + 1) + ",'" + smsarray[j] + "')";
                    try
                    {
                        // The connection opens on the first pass only. On later passes it is
                        // already Open, and this check prevents a second Open, which SqlConnection
                        // rejects with an exception.
                        if (cn.State == ConnectionState.Closed)
                        {
                            cn.Open();
                        }
                        // No transaction wraps the loop. If the second insert fails, the first row
                        // stays in ls_sms and the third is never attempted.
                        sqlcmd.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        exlog.insexception("ls_install.cs ins_sms", e.Message);
                        trinfo.nException = 1;
                        // Returning here leaves the loop early, and the using block still disposes
                        // the connection.
                        return trinfo;
                    }
                }
                // Reached only when all three inserts succeed, with nException still -1.
                return trinfo;
            }
        }

    }
}
