/*
 * Builds the application's SQL Server schema at install time and seeds a few starting rows. Each
 * public method opens its own connection from the decrypted connection string supplied by
 * ConfigstringDAO and, except TestConn, runs one CREATE TABLE, INSERT or DROP statement. It
 * reports the outcome in a fresh TransitInfo. SQL errors raised while opening or executing are
 * caught, most are logged through LSExceptionDAO under a file-and-method tag, and the caller sees
 * them only as a StrException message; on success these methods leave StrException unset. The
 * seeding methods InsInformation, InsManagers, InsDepartment, InsPost and InsEmail write into
 * tables made by the matching Create methods, so each must run after its table exists.
 */
using System;
using System.Data.SqlClient;
using LS.Model;


namespace LS.DAL_SQL
{
    /// <summary>
    /// None of the CREATE statements checks for an existing table, and SQL Server raises an error
    /// for a duplicate name, so re-running a step on an installed database reports that step as
    /// failed while leaving the existing table untouched. Because each step uses its own connection
    /// and no transaction, a failure part-way through an install leaves the tables created so far
    /// in place.
    /// </summary>
    public class LSInstallDAO
    {
        //实例类
        TransitInfo trinfo = new TransitInfo();
        /// <summary>
        /// Receives a tag naming this file and method plus ex.Message from almost every catch;
        /// CreateTableException, TestConn and DelTable never call it, and CreateTablePermission
        /// logs through its own instance instead.
        /// </summary>
        readonly LSExceptionDAO exlog = new LSExceptionDAO();
        /// <summary>
        /// DecryptLsString is called once per public method to build a new SqlConnection, so no
        /// connection or command is shared between steps.
        /// </summary>
        readonly LSConfigStringDAO ConfigstringDAO = new LSConfigStringDAO();

        //创建LS基本信息表
        public TransitInfo CreateTableInformation()
        {
            // Replacing trinfo first keeps a StrException set by an earlier call out of this
            // result. The same object is returned on both paths, so the caller tells success from
            // failure only by whether StrException was set.
            trinfo = new TransitInfo();
            // The connection string is decrypted and the SqlConnection constructed before the try,
            // so an exception thrown by DecryptLsString, or an ArgumentException from a malformed
            // connection string, escapes to the caller instead of becoming a StrException; the
            // same holds in every method here.
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                // id is a plain NOT NULL int with no IDENTITY and no key, so the row's id must
                // come from the insert (InsInformation writes 1), and a second row with the same
                // id is not rejected. Seven columns are NOT NULL without defaults: logerrnum,
                // stafflognum, managerlognum, defaultstyle_w, defaultstyle_l, lanipstar and
                // lanipend. Any insert must supply all of them.
                cmd.CommandText = "CREATE TABLE ls_information(" +
                                                            "[id] [int] not null," +
                                                            "[department] [nvarchar] (50) null, " +
                                                            "[tel] [nvarchar] (50) null," +
                                                            "[email] [nvarchar] (100) null," +
                                                            "[beian] [nvarchar] (50) null," +
                                                            "[yanzheng] [nvarchar] (50) null," +
                                                            "[logerrnum] [int] not null," +
                                                            "[stafflognum] [int] not null," +
                                                            "[managerlognum] [int] not null," +
                                                            "[sqlbackpath] [nvarchar] (150) null," +
                                                            "[updatetime] [datetime] null," +
                                                            "[defaultstyle_w] [nvarchar] (50) not null," +
                                                            "[defaultstyle_l] [nvarchar] (50) not null," +
                                                            "[lanipstar] [nvarchar] (50) not null," +
                                                            "[lanipend] [nvarchar] (50) not null," +
                                                            "[icclientstar] [nvarchar] (50) null," +
                                                            "[icclientend] [nvarchar] (50) null," +
                                                            "[passwordstrength] [nvarchar] (50) null," +
                                                            //预留
                                                            "[A1] [nvarchar] (50) null," +
                                                            "[A2] [nvarchar] (50) null," +
                                                            "[A3] [nvarchar] (50) null) ";

                try
                {
                    // A SqlConnection fresh from its constructor starts Closed, so this branch
                    // opens it on every call.
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // The row count returned by ExecuteNonQuery is ignored; success is judged only
                    // by the absence of an exception.
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // Only ex.Message is passed on, so the stack trace and any inner exception are
                    // not recorded with the entry.
                    exlog.InsException("LSInstallDAO.cs CreateTableInformation", ex.Message);
                    trinfo.StrException = "创建基本信息表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //向LS基本信息表中写入信息
        public TransitInfo InsInformation()
        {
            // Needs ls_information to exist, so CreateTableInformation must have succeeded first.
            // Otherwise the INSERT fails on the unknown table and the failure lands in the catch.
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Numeric columns receive quoted literals such as '10', which SQL Server converts
                // to int. The 12-digit strings go into nvarchar(50) columns unchanged. department,
                // tel, email, beian, sqlbackpath and the three trailing columns are left out and
                // stay NULL. Calling this twice adds a second row with id 1.
                cmd.CommandText = "INSERT INTO ls_information " +
                                            "([id],[yanzheng],[logerrnum],[stafflognum],[managerlognum],[updatetime],[defaultstyle_w],[defaultstyle_l],[lanipstar],[lanipend],[icclientstar],[icclientend],[passwordstrength]) " +
                                            " VALUES " +
                                            "('1','upload','10','20','50',@dt,'0','0','192168000001','192168000255','192168000250','192168000250','1')";
                // Only the timestamp is parameterised. AddWithValue infers a DateTime parameter
                // from DateTime.Now, which is the local clock of the machine running this code,
                // not UTC.
                cmd.Parameters.AddWithValue("@dt", DateTime.Now);

                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs InsInformation", ex.Message);
                    trinfo.StrException = "向基本信息表中写入数据异常。";
                    return trinfo;
                }
                return trinfo;

            }
        }

        //创建LS公告空表
        public TransitInfo CreateTableNotice()
        {
            // Like the other Create methods, success leaves the new table empty; nothing is seeded
            // here.
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // Unlike ls_information, id here is IDENTITY(1,1) and the primary key, so the
                // database numbers rows 1, 2, 3 and inserts must leave id out. noticecontent uses
                // the text type, with no declared length, while attachment is capped at 200
                // characters.
                cmd.CommandText = "CREATE TABLE ls_notice(" +
                                                           "[id] [int] IDENTITY (1,1) not null primary key," +
                                                            "[noticetitle] [nvarchar] (50) not null," +
                                                            "[noticecontent] [text] null," +
                                                            "[department] [nvarchar] (50) not null ," +
                                                            "[noticedate] [datetime] not null, " +
                                                            "[noticemanages] [nvarchar] (50) not null," +
                                                            "[managerid] [nvarchar] (50) not null," +
                                                            "[noviceview] [nvarchar] (50) not null," +
                                                            "[attachment] [nvarchar] (200) null," +
                                                            //预留
                                                            "[A1] [nvarchar] (50) null," +
                                                            "[A2] [nvarchar] (50) null," +
                                                            "[A3] [nvarchar] (50) null) ";


                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableNotice", ex.Message);
                    trinfo.StrException = "创建公告空表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //创建LS留言空表
        public TransitInfo CreateTableGuestBook()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // Several columns have Chinese names, and queries against ls_guestbook must use
                // these exact bracketed names. The message and reply text columns cap at 220
                // characters. The four reply columns are nullable, so a row can be inserted with
                // only the message side filled.
                cmd.CommandText = "CREATE TABLE ls_guestbook " +
                                   "(" +
                                   "[id] [int] IDENTITY (1,1) not null primary key, " +
                                   "[人员编号] [nvarchar] (50) not null," +
                                   "[留言人] [nvarchar] (50) not null," +
                                   "[department] [nvarchar] (50) not null," +
                                   "[留言时间] [datetime] not null, " +
                                   "[留言内容] [nvarchar] (220) not null," +
                                   "[回复内容] [nvarchar] (220) null," +
                                   "[回复时间] [datetime] null," +
                                   "[回复人] [nvarchar] (50) null," +
                                   "[回复人编号] [nvarchar] (50) null ," +
                                       //预留
                                   "[A1] [nvarchar] (50) null," +
                                   "[A2] [nvarchar] (50) null," +
                                   "[A3] [nvarchar] (50) null " +
                                   ") ";

                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableGuestBook", ex.Message);
                    trinfo.StrException = "创建留言表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //创建LS员工表
        public TransitInfo CreateTableStaff()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // id is an IDENTITY but not the key; the primary key is 人员编号. Two rows with the
                // same 人员编号 are rejected while id keeps counting up. 登录名, 智能卡, 电话, 邮箱, 重设密码,
                // unionid, openid and wxopenid may be NULL. 密码, 姓名, 所属机构, 权限, 帐号状态 and 在职状态 are
                // required.
                cmd.CommandText = "CREATE TABLE ls_staff" +
                                                  "(" +
                                                  "[id] [int] IDENTITY (1,1) not null , " +
                                                  "[人员编号] [nvarchar] (50) not null primary key," +
                                                  "[登录名] [nvarchar] (50) null, " +
                                                  "[密码] [nvarchar] (50)  not null," +
                                                  "[智能卡] [nvarchar] (50)  null," +
                                                  "[姓名] [nvarchar] (50)  not null," +
                                                  "[所属机构] [nvarchar] (50) not null, " +
                                                  "[权限] [nvarchar] (50) not null, " +
                                                  "[电话] [nvarchar] (50) null," +
                                                  "[邮箱] [nvarchar] (100) null," +
                                                  "[帐号状态] [nvarchar] (50) not null ," +
                                                  "[在职状态] [nvarchar] (50) not null," +
                                                  "[重设密码] [nvarchar] (50) null," +
                                                  "[unionid] [nvarchar](50) NULL," +
                                                  "[openid][nvarchar](50) NULL," +
                                                  "[wxopenid][nvarchar](50) NULL," +
                                                      //预留
                                                  "[A1] [nvarchar] (50) null," +
                                                  "[A2] [nvarchar] (50) null," +
                                                  "[A3] [nvarchar] (50) null) ";



                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableStaff", ex.Message);
                    trinfo.StrException = "创建员工表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //创建管理员表
        public TransitInfo CreateTableManagers()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // managersloginname carries no unique constraint. Nothing in this table rejects a
                // second row with the same login name, for example if InsManagers runs twice.
                cmd.CommandText = "CREATE TABLE ls_managers" +
                                   "(" +
                                   "[id] [int] IDENTITY (1,1) not null primary key, " +
                                   "[managersloginname] [nvarchar] (50) not null," +
                                   "[managerspwd] [nvarchar] (50) not null, " +
                                   "[managersname] [nvarchar] (50)  not null , " +
                                   "[shenfenzheng] [nvarchar] (50)  null, " +
                                   "[rank] [nvarchar] (50)  not null," +
                                   "[zhuangtai] [nvarchar] (50)  not null," +
                                       //预留
                                   "[A1] [nvarchar] (50) null," +
                                   "[A2] [nvarchar] (50) null," +
                                   "[A3] [nvarchar] (50) null " +
                                   ") ";




                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableManagers", ex.Message);
                    trinfo.StrException = "创建管理员表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //向管理员表中写入信息
        public TransitInfo InsManagers(string Password)
        {
            // Needs ls_managers to exist. Writes one row with a fixed login name, display name,
            // identity-number value, rank and state; only the password comes from the caller.
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "INSERT INTO ls_managers " +
                                    "(managersloginname,managerspwd,managersname,shenfenzheng,rank,zhuangtai) " +
                                    " VALUES " +
                                    "('admin',@psd,'管理员','1234567890','超级管理员','正常')";
                // The password is bound as a parameter and stored as passed. It must fit
                // nvarchar(50): a longer value makes SQL Server raise a truncation error, and a
                // null Password also fails the insert. Both cases end in the catch with the
                // message below.
                cmd.Parameters.AddWithValue("@psd", Password);

                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs InsManagers", ex.Message);
                    trinfo.StrException = "向管理员表中写入数据异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //创建LS所属机构表
        public TransitInfo CreateTableDepartment()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Only department is required; the rest of the row is the identity key and three
                // nullable columns.
                cmd.CommandText = "CREATE TABLE ls_department " +
                                   "(" +
                                   "[id] [int] IDENTITY (1,1) not null  primary key, " +
                                   "[department] [nvarchar] (50) not null," +
                                       //预留
                                   "[A1] [nvarchar] (50) null," +
                                   "[A2] [nvarchar] (50) null," +
                                   "[A3] [nvarchar] (50) null " +
                                   ") ";


                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableDepartment", ex.Message);
                    trinfo.StrException = "创建所属机构表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //向LS所属机构表中写入信息
        public TransitInfo InsDepartment()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Seeds one department row with a fixed name. id comes from the identity, so a
                // repeated call adds another row with the same name and the next id rather than
                // failing.
                cmd.CommandText = "INSERT INTO ls_department " +
                                    "(department) " +
                                    "VALUES " +
                                    "('办公室')";

                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs InsDepartment", ex.Message);
                    trinfo.StrException = "向所属机构表中写入数据异常。";
                    return trinfo;
                }
                return trinfo;

            }
        }

        //创建LS权限表
        public TransitInfo CreateTablePost()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // Same shape as ls_department: an identity primary key, one required nvarchar(50)
                // value and three nullable columns.
                cmd.CommandText = "CREATE TABLE ls_post " +
                                   "(" +
                                   "[id] [int] IDENTITY (1,1) not null  primary key, " +
                                   "[post] [nvarchar] (50) not null," +
                                       //预留
                                   "[A1] [nvarchar] (50) null," +
                                   "[A2] [nvarchar] (50) null," +
                                   "[A3] [nvarchar] (50) null" +
                                   ") ";


                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTablePost", ex.Message);
                    trinfo.StrException = "创建权限表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //向LS权限表中写入信息
        public TransitInfo InsPost(string Post)
        {
            // Needs ls_post to exist. Each call adds one row holding the caller's value with the
            // next identity id. No existing row is checked, so the same text can be stored twice.
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // Here the command text and parameter are set inside the try, so an exception from
                // preparing the command is caught and logged the same way as one from executing
                // it.
                try
                {
                    cmd.CommandText = "INSERT INTO ls_post " +
                                        "(post) " +
                                        "VALUES " +
                                        "(@post)";
                    // A null Post fails because post is NOT NULL, and a value longer than 50
                    // characters fails with a truncation error; both are caught below.
                    cmd.Parameters.AddWithValue("@post", Post);
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs InsPost", ex.Message);
                    trinfo.StrException = "向权限表中写入数据异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }


        //创建权限配置表
        public TransitInfo CreateTablePermission()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // Declares no primary key or unique constraint, and every column except id is
                // nullable. The table accepts any number of rows for the same staffid, and rows
                // with no staffid at all.
                cmd.CommandText = @"CREATE TABLE ls_permission (
                    [id] [int] IDENTITY(1,1) NOT NULL,
	                [staffid] [nvarchar](50) NULL,
	                [staff] [nvarchar](50) NULL,
	                [role] [nvarchar](50) NULL,
	                [managedepartment] [nvarchar](50) NULL,
	                [A1] [nvarchar](50) NULL,
	                [A2] [nvarchar](50) NULL,
	                [A3] [nvarchar](50) NULL
                ) ";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    // This catch logs through a locally created LSExceptionDAO rather than the
                    // exlog field. The caller still only sees the StrException message.
                    LSExceptionDAO exceptionDAL = new LSExceptionDAO();
                    exceptionDAL.InsException("LSInstallDAO.cs CreateTablePermission", ex.Message);
                    trinfo.StrException = "创建权限权限表异常。";
                    return trinfo;
                }
            }
            // The return sits after the using block here, so the connection has already been
            // disposed when it runs; the catch path returns from inside the block and is disposed
            // on the way out.
            return trinfo;
        }

        //创建LS员工登录日志表
        public TransitInfo CreateTableStaffLog()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // Every column apart from id accepts NULL, unlike ls_managerlog where each logged
                // field is NOT NULL, so inserts into this table may omit any of them.
                cmd.CommandText = "CREATE TABLE ls_stafflog " +
                                   "(" +
                                   "[id] [int] IDENTITY (1,1) not null primary key, " +
                                   "[人员编号] [nvarchar] (50) null," +
                                   "[姓名] [nvarchar] (50)  null," +
                                   "[登录时间] [datetime] null," +
                                   "[登录IP] [nvarchar](50) null," +
                                   "[密码验证] [nvarchar] (50) null," +
                                   "[登录方式] [nvarchar] (50) null) ";


                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableStaffLog", ex.Message);
                    trinfo.StrException = "创建员工登录日志表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //创建LS员工事件记录表
        public TransitInfo CreateTableEvent()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // eventtime and staffid are required; staffname and the event text, capped at 100
                // characters, may be NULL.
                cmd.CommandText = "CREATE TABLE ls_event " +
                                   "(" +
                                   "[id] [int] IDENTITY (1,1) not null primary key, " +
                                   "[eventtime] [datetime] not null," +
                                   "[staffid] [nvarchar] (50) not null," +
                                   "[staffname] [nvarchar] (50)  null," +
                                   "[event] [nvarchar] (100) null," +
                                     //预留
                                   "[A1] [nvarchar] (50) null," +
                                   "[A2] [nvarchar] (50) null," +
                                   "[A3] [nvarchar] (50) null" +
                                   ") ";


                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableEvent", ex.Message);
                    trinfo.StrException = "创建员工事件记录表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //创建LS管理员事件记录表
        public TransitInfo CreateTableEventM()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // Mirrors ls_event column for column, with managerid and managername in place of
                // the staff columns; the same NOT NULL rules apply.
                cmd.CommandText = "CREATE TABLE ls_event_m " +
                                   "(" +
                                   "[id] [int] IDENTITY (1,1) not null primary key, " +
                                   "[eventtime] [datetime] not null," +
                                   "[managerid] [nvarchar] (50) not null," +
                                   "[managername] [nvarchar] (50)  null," +
                                   "[event] [nvarchar] (100) null," +
                                     //预留
                                   "[A1] [nvarchar] (50) null," +
                                   "[A2] [nvarchar] (50) null," +
                                   "[A3] [nvarchar] (50) null" +
                                   ") ";


                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableEventM", ex.Message);
                    trinfo.StrException = "创建管理员事件记录表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //创建LS找回密码表
        public TransitInfo CreateTableForget()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                // The key column is bracketed because KEY is a reserved word in T-SQL, so every
                // query on this column must bracket it too. All columns other than id are
                // nullable.
                cmd.CommandText = "CREATE TABLE ls_forget " +
                                   "(" +
                                   "[id] [int] IDENTITY (1,1) not null primary key, " +
                                   "[staffid] [nvarchar] (50) null," +
                                   "[forgettime] [datetime] null," +
                                   "[key] [nvarchar](50) null, " +
                                   "[forgetstate] [nvarchar] (50) null," +
                                     //预留
                                   "[A1] [nvarchar] (50) null," +
                                   "[A2] [nvarchar] (50) null," +
                                   "[A3] [nvarchar] (50) null" +
                                   ") ";

                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableForget", ex.Message);
                    trinfo.StrException = "创建找回密码表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //创建管理员登录日志表
        public TransitInfo CreateTableManagerLog()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // Every logged field is NOT NULL, so an insert must supply 登录名, 登录时间, 登录IP and
                // 密码验证; only the three trailing columns may be left out.
                cmd.CommandText = "CREATE TABLE ls_managerlog" +
                                   "(" +
                                   "[id] [int] IDENTITY (1,1) not null primary key, " +
                                   "[登录名] [nvarchar] (50) not null," +
                                   "[登录时间] [datetime] not null," +
                                   "[登录IP] [nvarchar](50) not null, " +
                                   "[密码验证] [nvarchar] (50) not null," +
                                     //预留
                                   "[A1] [nvarchar] (50) null," +
                                   "[A2] [nvarchar] (50) null," +
                                   "[A3] [nvarchar] (50) null) ";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableManagerLog", ex.Message);
                    trinfo.StrException = "创建管理员登录日志表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //创建LS错误日志表
        public TransitInfo CreateTableException()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // files holds up to 100 characters and exceptions up to 1000. A longer value
                // written into either column makes SQL Server raise a truncation error.
                cmd.CommandText = "CREATE TABLE ls_exception " +
                                   "(" +
                                   "[id] [int] IDENTITY (1,1) not null primary key, " +
                                  "[time] [datetime]  null, " +
                                   "[files] [nvarchar] (100)  null," +
                                   "[exceptions] [nvarchar] (1000)  null," +
                                     //预留
                                   "[A1] [nvarchar] (50) null," +
                                   "[A2] [nvarchar] (50) null," +
                                   "[A3] [nvarchar] (50) null" +
                                   ") ";


                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                    // This catch takes no exception variable and calls no logger. The cause of the
                    // failure is discarded, and only this message reaches the caller.
                    trinfo.StrException = "创建错误日志表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }


        //测试数据库连接
        public TransitInfo TestConn()
        {
            // Success means only that Open worked with the decrypted connection string; no
            // statement is run, and the using block closes the connection on either return.
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                }
                catch
                {
                    // Any failure from Open, such as an unreachable server, a rejected login or an
                    // unknown database, is caught without logging. The exception is not kept, so
                    // the caller cannot tell these causes apart.
                    trinfo.StrException = "测试数据库连接异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //创建表EMAIL空表
        public TransitInfo CreateTableEmail()
        { 
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // id is a plain NOT NULL int with no identity or key, so the row's id comes from
                // InsEmail, and a second insert with the same id is not rejected. smtpport and
                // testtime are nvarchar, so the port and test time are stored as text.
                cmd.CommandText = @"CREATE TABLE ls_email(
                    [id] [int] NOT NULL,
                    [emailname][nvarchar](200) NULL,
	                [username] [nvarchar](100) NULL,
	                [passwd] [nvarchar](50) NULL,
	                [smtpname] [nvarchar](50) NULL,
	                [smtpport] [nvarchar](50) NULL,
	                [emailsign] [nvarchar](50) NULL,
	                [testemail] [nvarchar](250) NULL,
	                [testnote] [nvarchar](250) NULL,
	                [testtime] [nvarchar](50) NULL) ";

                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableEmail", ex.Message);
                    trinfo.StrException = "创建EMAIL表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //向EMAIL表中写入信息
        public TransitInfo InsEmail()
        { 
            // Needs ls_email to exist. One call writes a single row; a repeat adds a second row
            // with the same id.
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Fills id and six settings columns with fixed literals. id '1' is converted to
                // int by SQL Server. testemail, testnote and testtime are not listed and stay
                // NULL.
                cmd.CommandText = "INSERT INTO ls_email " +
                                            "([id],[emailname],[username],[passwd],[smtpname],[smtpport],[emailsign]) " +
                                            " VALUES " +
                                            "('1','demo@163.com','demo@163.com','123456','smtp.163.com','25','XXX公司')";
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs InsEmail", ex.Message);
                    trinfo.StrException = "向EMAIL表中写入数据异常。";
                    return trinfo;
                }
                return trinfo;

            }
        }

        //创建表ls_smslist空表
        public TransitInfo CreateTableSmsList()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // id is IDENTITY but no primary key is declared. Only smsname is required, so
                // every other column can be left NULL on insert.
                cmd.CommandText = "CREATE TABLE ls_smslist"+
                                    "([id] [int] IDENTITY(1,1) NOT NULL,"+
                                    "[smsname] [nvarchar] (50) not null,"+                  
	                                "[status] [nvarchar] (50) null, " +
                                    "[userid] [nvarchar] (50) null,"+
                                    "[passwd] [nvarchar] (50) null,"+
                                    "[channel] [nvarchar] (50) null,"+
                                    "[sign] [nvarchar] (50) null,"+
                                    "[str1] [nvarchar] (50) null,"+
	                                "[str2] [nvarchar] (50) null,"+
	                                "[A1] [nvarchar] (50) null,"+
	                                "[A2] [nvarchar] (50) null,"+
	                                "[A3] [nvarchar] (50) null) ";

                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableSmsList", ex.Message);
                    trinfo.StrException = "创建SMS空表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //创建表ls_messagetype空表
        public TransitInfo CreateTableMessageType()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // messagetype and norder are both NOT NULL with no default, so each insert must
                // supply both.
                cmd.CommandText = "CREATE TABLE [ls_messagetype] "+
                                "([id] [int] IDENTITY(1,1) NOT NULL,"+
                                "[messagetype][nvarchar](50) NOT NULL,"+ 
                                "[norder] [int] NOT NULL,"+                              
	                            //预留
	                            "[A1] [nvarchar] (50) NULL,"+
	                            "[A2] [nvarchar] (50) NULL,"+
	                            "[A3] [nvarchar] (50) NULL) ";

            // This try is indented at method level but still lies inside the using block, so the
            // connection is disposed on both returns; the same applies in the next two methods.
            try
            {
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                exlog.InsException("LSInstallDAO.cs CreateTableMessageType", ex.Message);
                trinfo.StrException = "创建信息发送表异常。";
                return trinfo;
            }
            return trinfo;
            }
        }

        //创建表ls_code空表
        public TransitInfo CreateTableCode()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // Four required int columns without defaults mean an insert must supply codewidth,
                // fontsize, space and codeorder along with codetype. space is bracketed like every
                // other column name, so queries can use it in the same bracketed form.
                cmd.CommandText = "CREATE TABLE [ls_code] "+
                                "([id] [int] IDENTITY(1, 1) NOT NULL,"+
                                "[codetype] [nvarchar](50) NOT NULL,    "+
                                "[codewidth] [int] NOT NULL,"+
                                "[fontsize] [int] NOT NULL,"+
                                "[space] [int] NOT NULL,"+
                                "[codeorder] [int] NOT NULL,"+
                                "[A1] [nvarchar](50) NULL,"+
                                "[A2] [nvarchar](50) NULL,"+
                                "[A3] [nvarchar](50) NULL) ";

            try
            {
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                exlog.InsException("LSInstallDAO.cs CreateTableCode", ex.Message);
                trinfo.StrException = "创建条码类型表异常。";
                return trinfo;
            }
            return trinfo;
            }
        }

        //创建表ls_smsnotice空表
        public TransitInfo CreateTableSmsNotice()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();

                // All five content columns are NOT NULL, so a row needs modular,
                // templatecategories, smsname, template and smssign. template here allows 50
                // characters, while ls_wechatnotice allows 200.
                cmd.CommandText = "CREATE TABLE [ls_smsnotice] "+
                                "([id] [int] IDENTITY(1,1) NOT NULL,"+
                                "[modular] [nvarchar](50) NOT NULL,"+
                                "[templatecategories] [nvarchar](50) NOT NULL,"+
                                "[smsname] [nvarchar](50) NOT NULL,"+
                                "[template] [nvarchar](50) NOT NULL,"+
                                "[smssign] [nvarchar](50) NOT NULL,"+
                                "[A1] [nvarchar](50) NULL,"+
                                "[A2] [nvarchar](50) NULL,"+
                                "[A3] [nvarchar](50) NULL) ";

            try
            {
                if (conn.State == System.Data.ConnectionState.Closed)
                {
                    conn.Open();
                }
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                exlog.InsException("LSInstallDAO.cs CreateTableSmsNotice", ex.Message);
                trinfo.StrException = "创建通知短信配置表异常。";
                return trinfo;
            }
            return trinfo;
            }
        }

        //创建表ls_iplist空表
        public TransitInfo CreateTableIpList()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Both ends of the pair are nullable and no constraint relates ipstar to ipend.
                // Their order and format depend entirely on the code that writes them.
                cmd.CommandText = "CREATE TABLE ls_iplist (" +
                                    "[id] [int] IDENTITY (1,1) not null , " +
	                                "[ipstar] [nvarchar] (50) null," +
                                    "[ipend] [nvarchar] (50) null," +
	                                "[A1] [nvarchar] (50) null," +
	                                "[A2] [nvarchar] (50) null," +
	                                "[A3] [nvarchar] (50) null) ";

                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableIpList", ex.Message);
                    trinfo.StrException = "创建IP表异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        //创建表ls_wechat空表
        public TransitInfo CreateTableWechat()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                // appid, appsecret and domain are required; the open_ pair is optional.
                // accesstoken and accesstokentime are nullable, so a row can exist before any
                // token has been stored.
                cmd.CommandText = "CREATE TABLE [ls_wechat]"+
                                "([id][int] IDENTITY(1, 1) NOT NULL,"+
                                "[appid] [nvarchar](200) NOT NULL,"+
                                "[appsecret] [nvarchar](1000) NOT NULL,"+
                                "[open_appid] [nvarchar](200) NULL,"+
                                "[open_appsecret] [nvarchar](1000) NULL,"+
                                "[domain] [nvarchar](100) NOT NULL,"+
                                "[accesstoken] [nvarchar](1000) NULL,"+
                                "[accesstokentime] [datetime] NULL,"+
                                "[A1] [nvarchar](50) NULL,"+
                                "[A2] [nvarchar](50) NULL,"+
                                "[A3] [nvarchar](50) NULL) ";

                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableWechat", ex.Message);
                    trinfo.StrException = "创建微信设置表异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        //创建表ls_wechatnotice空表
        public TransitInfo CreateTableWechatNotice()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Only this statement names the dbo schema. The other tables are created in the
                // connecting login's default schema, so the two can differ when that default is
                // not dbo.
                cmd.CommandText = "CREATE TABLE [dbo].[ls_wechatnotice]"+
                                "([id][int] IDENTITY(1, 1) NOT NULL," +
                                "[modular] [nvarchar](50) NOT NULL," +
                                "[templatecategories] [nvarchar](50) NOT NULL," +
                                "[template] [nvarchar](200) NOT NULL," +
                                "[A1] [nvarchar](50) NULL," +
                                "[A2] [nvarchar](50) NULL," +
                                "[A3] [nvarchar](50) NULL) ";

                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableWechatNotice", ex.Message);
                    trinfo.StrException = "创建通知微信表异常。";
                    return trinfo;
                }
            }
            return trinfo;
        }

        /// <summary>
        /// 创建管理员权限表
        /// </summary>
        public TransitInfo CreateTableManagerRank()
        {
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                // No primary key or unique constraint is declared on manager, so one manager value
                // can appear in several rows with different rank values.
                cmd.CommandText = "CREATE TABLE ls_managerrank" +
                                "(" +
                                //主键
                                "[id] [int] IDENTITY(1,1) NOT NULL," +
                                //managers
                                "[manager][nvarchar](50) NOT NULL," +
                                //管理员权限
                                "[rank] [nvarchar](50) NOT NULL" +
                                ") ";

                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    exlog.InsException("LSInstallDAO.cs CreateTableManagerRank", ex.Message);
                    trinfo.StrException = "创建管理员权限表空表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //删除表
        public TransitInfo DelTable(string TableName)
        {
            // Drops whatever table the caller names. An object name cannot be passed as a command
            // parameter, so it is embedded as text after QuoteTableName brackets each dotted part.
            trinfo = new TransitInfo();
            using (SqlConnection conn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = conn.CreateCommand();
                // For example, a TableName of dbo.ls_notice produces DROP TABLE [dbo].[ls_notice].
                cmd.CommandText = "DROP TABLE " + QuoteTableName(TableName);
                try
                {
                    if (conn.State == System.Data.ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch
                {
                    // A table that does not exist, or an empty or null name, ends here without
                    // logging, and the cause of the failure is not recorded.
                    trinfo.StrException = "删除表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }

        //表名转为带方括号的标识符
        private static string QuoteTableName(string tableName)
        {
            // A null name is treated as empty. Splitting gives one empty part and the result is
            // [], which SQL Server rejects as a zero-length name, so DelTable reports failure.
            string[] parts = (tableName ?? string.Empty).Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                // Trim('[', ']') strips every leading and trailing bracket, so [[x]] becomes [x].
                // Any ] left inside is doubled, the T-SQL escape within brackets, so ls_a]b
                // becomes [ls_a]]b] and cannot close the identifier early.
                parts[i] = "[" + parts[i].Trim().Trim('[', ']').Replace("]", "]]") + "]";
            }
            // Parts are rejoined with dots. Input that is already bracketed, such as
            // [dbo].[ls_notice], comes back the same rather than double-wrapped.
            return string.Join(".", parts);
        }
    }
}
