/*
 * Builds the application's SQL Server schema and seed rows during installation, one table or one
 * insert per public method, all against the "lsstring" connection string. Every method follows the
 * same pattern: it replaces the shared trinfo field with a fresh transitinfo, opens its own
 * connection inside a using block, runs a fixed command, and on failure sets strException to a
 * message and returns early. Most failures are also passed to exlog with a "file method" label,
 * but createTable_exception, testConn and delTable catch without logging. Each ins_ method needs
 * the matching createTable_ method to have run first, and nothing here wraps the steps in a
 * transaction, so a failed step leaves earlier tables and rows in place.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LS.Model;
using System.Configuration;
namespace LS.DAL_SQL
{
    /// <summary>
    /// 安装程序与后台数据交换处理类
    /// </summary>
    public class ls_install
    {
        /// <summary>
        /// Every public method assigns a new transitinfo here before doing any work and returns
        /// that object, so a caller gets the result of its own call and never a message left over
        /// from an earlier step.
        /// </summary>
        transitinfo trinfo = new transitinfo();
        /// <summary>
        /// Receives the label and exception message of each failure caught by the logging methods;
        /// this class does nothing with its result.
        /// </summary>
        ls_exception exlog = new ls_exception();
       /// <summary>
        ///  创建基本信息表
        /// </summary>
        /// <returns></returns>
        public transitinfo createTable_information()
        {
            // Resetting here is what clears strException from any earlier call on this instance.
            trinfo = new transitinfo();
            // The connection-string lookup and the SqlConnection constructor run outside the try,
            // so a missing "lsstring" entry throws NullReferenceException (or a malformed string
            // throws ArgumentException) straight to the caller, not into strException.
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // id has no primary key and no identity, so the table accepts any number of rows
                // with the same id; the six NOT NULL columns are the ones ins_information must
                // fill.
                cmd.CommandText = "CREATE TABLE ls_information([id] [int]  not null ,[department] [varchar] (22) null, [tel] [varchar] (22) null,[email] [varchar] (102) null,[beian] [varchar] (32) null,[yanzheng] [varchar] (10) not null,[logerrnum] [int] not null,[stafflognum] [int] not null,[managerlognum] [int] not null,[sqlbackpath] [varchar] (150) null,[updatetime] [datetime] null,[defaultstyle_w] [varchar] (10) not null) ";
                try
                {
                    // A newly constructed connection is always Closed, so the check always opens
                    // it; the using block disposes and closes it on both the success and the
                    // failure path.
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    // Only the exception message is kept; the stack trace and exception type are
                    // not passed on.
                    exlog.insexception("ls_install.cs createTable_information", e.Message);
                    trinfo.strException = "创建基本信息表异常。";
                    // Returning inside the using still disposes the connection before the caller
                    // gets trinfo.
                    return trinfo;
                }                
            }
            // On success the fresh transitinfo is returned without strException being assigned,
            // which is how callers can tell the two outcomes apart.
            return trinfo;
        }

        /// <summary>
        ///  向基本信息表中写入数据
        /// </summary>
        /// <returns></returns>
        public transitinfo ins_information()
        {
            // Requires createTable_information to have run; because id is not a key, calling this
            // twice adds a second row with id 1 and does not fail.
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // updatetime is bound as a datetime parameter, so no culture's date text is parsed.
                // The quoted numbers '1', '10', '20', '50' and '0' are converted implicitly to the
                // int columns.
                cmd.CommandText = "INSERT INTO ls_information ([id],[yanzheng],[logerrnum],[stafflognum],[managerlognum],[updatetime],[defaultstyle_w])  VALUES ('1','upload','10','20','50',@dt,'0')";
                // AddWithValue infers the parameter type from the DateTime, and DateTime.Now is
                // the web server's local clock, not the database server's.
                cmd.Parameters.AddWithValue("@dt", DateTime.Now);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs ins_information", e.Message);
                    trinfo.strException = "向基本信息表中写入数据异常。";
                    return trinfo;
                }                
            }
            return trinfo;
        }

        /// <summary>
        ///  创建公告表
        /// </summary>
        /// <returns></returns>
        public transitinfo createTable_notice()
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // attachment is the only nullable column, so any insert must supply the title,
                // content, industry, department, date, manager name, manager id and noviceview
                // values.
                cmd.CommandText = "CREATE TABLE ls_notice([id] [int] IDENTITY (1,1) not null primary key,[noticetitle] [varchar] (50) not null,[noticecontent] [varchar] (620) not null,[industry] [varchar] (50) not null ,[department] [varchar] (50) not null ,[noticedate] [datetime] not null, [noticemanages] [varchar] (50) not null,[managerid] [varchar] (50) not null,[noviceview] [varchar] (4) not null,[attachment] [varchar] (200) null) ";
                try
                {
                    // Fails with a caught error if ls_notice already exists, because the statement
                    // has no existence check.
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_notice", e.Message);
                    trinfo.strException = "创建公告表异常。";
                    return trinfo;
                }                
            }
            return trinfo;

        }

        /// <summary>
        ///  创建留言表
        /// </summary>
        /// <returns></returns>
        public transitinfo createTable_guestbook()
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // The three reply columns are nullable, which lets a message row be stored before
                // anyone answers it; the question side is all NOT NULL.
                cmd.CommandText = "CREATE TABLE ls_guestbook ([id] [int] IDENTITY (1,1) not null primary key, [证件号] [varchar] (52) not null,[留言人] [varchar] (22) not null,[industry] [varchar] (22) not null,[department] [varchar] (50) not null,[留言时间] [datetime] not null, [留言内容] [varchar] (220) not null,[回复内容] [varchar] (220) null,[回复时间] [datetime] null,[回复人] [varchar] (22) null,[回复人证件号] [varchar] (50) null  ) ";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_guestbook", e.Message);
                    trinfo.strException = "创建留言表异常。";
                    return trinfo;
                }                
            }
            return trinfo;
        }

		/// <summary>
        ///  创建员工表
        /// </summary>
        /// <returns></returns>
        public transitinfo createTable_staff()
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // The primary key is 证件号, not id, so two staff rows with the same 证件号 are rejected
                // while id still counts up on its own; 登录名, 卡号, 电话, 邮箱 and 重设密码 may be left null.
                cmd.CommandText = "CREATE TABLE ls_staff([id] [int] IDENTITY (1,1) not null , [证件号] [varchar] (52) not null primary key, [登录名] [varchar] (52) null, [密码] [varchar] (52)  not null,[卡号] [varchar] (50)  null,[姓名] [varchar] (52)  not null,[主管部门] [varchar] (50) not null, [单位] [varchar] (50) not null,[权限] [varchar] (50) not null, [电话] [varchar] (22) null,[邮箱] [varchar] (200) null , [帐号状态] [varchar] (8) not null,[登录选择] [varchar] (50) not null,[重设密码] [varchar] (50) null) ";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_staff", e.Message);
                    trinfo.strException = "创建员工表异常。";
                    return trinfo;
                }                
            }
            return trinfo;
        }

		/// <summary>
        ///  创建管理员表
        /// </summary>
        /// <returns></returns>
        public transitinfo createTable_managers()
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Apart from the identity id there are exactly six columns, in this order, which
                // is what the positional insert in ins_managers relies on.
                cmd.CommandText = "CREATE TABLE ls_managers([id] [int] IDENTITY (1,1) not null primary key, [managersloginname] [varchar] (42) not null,[managerspwd] [varchar] (34) not null, [managersname] [varchar] (22)  not null , [shenfenzheng] [varchar] (32)  null, [rank] [varchar] (20)  not null,[zhuangtai] [varchar] (8)  not null ) ";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_managers", e.Message);
                    trinfo.strException = "创建管理员表异常。";
                    return trinfo;
                }                
            }
            return trinfo;
        }

        /// <summary>
        ///  向管理员表中写入数据
        /// </summary>
        /// <returns></returns>
        public transitinfo ins_managers()
        {
            // Requires createTable_managers; managersloginname has no unique constraint, so a
            // repeated call stores a second row with the same login name.
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // With no column list, SQL Server skips the identity column and maps the six
                // values in declared order: login name, managerspwd, managersname, shenfenzheng,
                // rank, zhuangtai; the rank text is the same string ins_managerrank inserts, but
                // no foreign key ties the two tables together.
                cmd.CommandText = "INSERT INTO ls_managers  VALUES ('admin','B6F36F18516456518F36105F0A3682DF','管理员','1234567890','超级管理员','正常')";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs ins_managers", e.Message);
                    trinfo.strException = "向管理员表中写入数据异常。";
                    return trinfo;
                }                
            }
            return trinfo;
        }
		
		/// <summary>
        ///  创建管理员等级表
        /// </summary>
        /// <returns></returns>
        public transitinfo createTable_managerrank()
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Holds rank names only; ls_managers stores the rank as text rather than referring
                // to this id.
                cmd.CommandText = "CREATE TABLE ls_managerrank([id] [int] IDENTITY (1,1) not null  primary key, [rank] [varchar] (50) not null ) ";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_managerrank", e.Message);
                    trinfo.strException = "创建管理员等级表异常。";
                    return trinfo;
                }               
            }
            return trinfo;
        }

        /// <summary>
        ///  向管理员等级表中写入数据
        /// </summary>
        /// <returns></returns>
        public transitinfo ins_managerrank()
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // On a freshly created table the identity makes this first row id 1; the column
                // list lets id be generated.
                cmd.CommandText = "INSERT INTO ls_managerrank(rank) VALUES ('超级管理员')";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs ins_managerrank", e.Message);
                    trinfo.strException = "向管理员等级表中写入数据异常。";
                    return trinfo;
                }                
            }
            return trinfo;
        }

        /// <summary>
        ///  创建主管部门及部门表
        /// </summary>
        /// <returns></returns>
        public transitinfo createTable_department()
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // department is nullable, so a row can describe a top-level industry without any
                // department under it.
                cmd.CommandText = "CREATE TABLE ls_department ([id] [int] IDENTITY (1,1) not null  primary key,[industry] [varchar] (50) not null, [department] [varchar] (50) null ) ";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_department", e.Message);
                    trinfo.strException = "创建主管部门及部门表异常。";
                    return trinfo;
                }                
            }
            return trinfo;
        }

        /// <summary>
        ///  向主管部门及部门表中写入数据
        /// </summary>
        /// <returns></returns>
        public transitinfo ins_department()
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Seeds one industry/department pair; repeating the call adds another identical
                // pair, since neither column is unique.
                cmd.CommandText = "INSERT INTO ls_department (industry,department) VALUES ('教育局','第一中学')";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs ins_department", e.Message);
                    trinfo.strException = "向主管部门及部门表中写入数据异常。";
                    return trinfo;
                }                
            }
            return trinfo;
        }

        /// <summary>
        ///  创建员工登录日志表
        /// </summary>
        /// <returns></returns>
        public transitinfo createTable_stafflog()
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Every column except id is nullable, so a login attempt can be logged even when
                // the staff lookup found no 证件号 or 姓名.
                cmd.CommandText = "CREATE TABLE ls_stafflog ([id] [int] IDENTITY (1,1) not null primary key, [证件号] [varchar] (32)  null,[登录名] [varchar] (32) null,[姓名] [varchar] (32)  null,[登录时间] [datetime] null,[登录IP] [varchar](32) null, [密码验证] [varchar] (10) null) ";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_stafflog", e.Message);
                    trinfo.strException = "创建员工登录日志表异常。";
                    return trinfo;
                }                
            }
            return trinfo;
        }
		/// <summary>
        ///  创建管理员登录日志表
        /// </summary>
        /// <returns></returns>
        public transitinfo createTable_managerlog()
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Unlike ls_stafflog, all manager log columns are NOT NULL, so each entry must
                // carry a login name, time, IP and 密码验证 value.
                cmd.CommandText = "CREATE TABLE ls_managerlog([id] [int] IDENTITY (1,1) not null primary key, [登录名] [varchar] (32) not null,[登录时间] [datetime] not null,[登录IP] [varchar](32) not null, [密码验证] [varchar] (10) not null) ";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_managerlog", e.Message);
                    trinfo.strException = "创建管理员登录日志表异常。";
                    return trinfo;
                }                
            }
            return trinfo;
        }

		/// <summary>
        ///  创建错误日志空表
        /// </summary>
        /// <returns></returns>
        public transitinfo createTable_exception()
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // All three data columns are nullable, and files (100) and exceptions (1000) are
                // varchar limits, so any longer label or message written here later would be
                // rejected by the server.
                cmd.CommandText = "CREATE TABLE ls_exception ([id] [int] IDENTITY (1,1) not null primary key, [time] [datetime]  null, [files] [varchar] (100)  null,[exceptions] [varchar] (1000)  null) ";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch
                {
                    trinfo.strException = "创建错误日志空表异常。";
                    return trinfo;
                }                
            }
            return trinfo;
        }

        /// <summary>
        ///  测试数据库连接
        /// </summary>
        /// <returns></returns>
        public transitinfo testConn()
        {
            // Opens and immediately disposes a connection without running a command, so success
            // shows only that the server accepted the connection string and login.
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                try
                {
                    // Any failure to open, whether a bad server name, a refused login or a
                    // timeout, ends up as the same single message.
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open();
                }
                catch
                {
                    trinfo.strException = "测试数据库连接失败。";
                    return trinfo;
                }                
            }
            return trinfo;
        }

		/// <summary>
        ///  删除一个表
        /// </summary>
        /// <returns></returns>
        public transitinfo delTable(string strTableName)
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // The name is wrapped in brackets with each ] doubled and null turned into an
                // empty string, so "ls_notice" gives DROP TABLE [ls_notice] and "a]b" gives DROP
                // TABLE [a]]b]; a dotted name such as "dbo.x" becomes the single identifier
                // [dbo.x], not a schema-qualified one.
                cmd.CommandText = "DROP TABLE [" + (strTableName ?? "").Replace("]", "]]") + "]";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch
                {
                    // Dropping a table that does not exist lands here too, and the caller cannot
                    // tell that apart from any other failure.
                    trinfo.strException = "删除一个表异常。";
                    return trinfo;
                }                
            }
            return trinfo;
        }

       /// <summary>
        ///  创建EMAIL表
        /// </summary>
        /// <returns></returns>
        public transitinfo createTable_email()
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Every column except id is nullable, and smtpport is stored as text rather than a
                // number.
                cmd.CommandText = "CREATE TABLE ls_email([id] [int]  not null ,[emailname] [varchar] (200) null,[username] [varchar] (100) null, [passwd] [varchar] (50) null,[smtpname] [varchar] (50) null,[smtpport] [varchar] (50) null,[emailsign] [varchar] (50) null) ";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_email", e.Message);
                    trinfo.strException = "创建EMAIL表异常。";
                    return trinfo;
                }               
            }
            return trinfo;
        }

        /// <summary>
        ///  向EMAIL表中写入数据
        /// </summary>
        /// <returns></returns>
        public transitinfo ins_email()
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Requires createTable_email; all values are literal placeholders, and id is set
                // to 1 explicitly because the column has no identity.
                cmd.CommandText = "INSERT INTO ls_email ([id],[emailname],[username],[passwd],[smtpname],[smtpport],[emailsign])  VALUES ('1','demo@163.com','demo@163.com','123456','smtp.163.com','25','XXX公司')";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs ins_email", e.Message);
                    trinfo.strException = "向EMAIL表中写入数据异常。";
                    return trinfo;
                }                
            }
            return trinfo;
        }

        /// <summary>
        ///  创建SMS空表
        /// </summary>
        /// <returns></returns>
        public transitinfo createTable_sms()
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Only id and smsname are NOT NULL, which are exactly the two columns ins_sms
                // fills; the remaining settings are left null.
                cmd.CommandText = "CREATE TABLE ls_sms([id] [int]  not null ,[smsname] [varchar] (50) not null,[status] [varchar] (50) null, [userid] [varchar] (50) null,[passwd] [varchar] (50) null,[channel] [varchar] (50) null,[sign] [varchar] (50) null,[str1] [varchar] (50) null,[str2] [varchar] (50) null) ";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                }
                catch (Exception e)
                {
                    exlog.insexception("ls_install.cs createTable_sms", e.Message);
                    trinfo.strException = "创建SMS空表异常。";
                    return trinfo;
                }               
            }
            return trinfo;
        }

		 /// <summary>
        ///  向SMS表中写入数据
        /// </summary>
        /// <returns></returns>
        public transitinfo ins_sms()
        {
            trinfo = new transitinfo();
            using ( SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlCommand cmd = conn.CreateCommand();
                // The array order fixes the ids: the first name gets id 1, the second id 2, the
                // third id 3.
                String[] smsarray = { "尚景","拓鹏","希奥" };

                // One command object and one connection are reused for all three inserts; only
                // CommandText changes between them.
                for (int n = 0; n < smsarray.Length; n++)
                {
                    // With n = 0 the text becomes VALUES (1,'…') using the first array entry; the
                    // id is spliced in as a bare number and the name as a quoted literal.
                    cmd.CommandText = "INSERT INTO ls_sms ([id],[smsname])  VALUES (" + (n + 1) +",'" + smsarray[n] +"')";
                    try
                    {
                        // The state check matters here: the connection opens on the first pass and
                        // stays open for the later passes.
                        if (conn.State == System.Data.ConnectionState.Closed) conn.Open(); cmd.ExecuteNonQuery(); 
                    }
                    catch (Exception e)
                    {
                        exlog.insexception("ls_install.cs ins_sms", e.Message);
                        trinfo.strException = "向SMS表中写入数据异常。";
                        // Returning on the first failure leaves any rows already inserted in place
                        // and skips the rest, so a failure at n = 1 leaves one row with id 1.
                        return trinfo;
                    } 
                }             
            }
            return trinfo;
        }

	}
}
