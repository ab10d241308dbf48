/*
 * Generic SQL Server helpers that inspect and change table layout and contents by name. They read
 * column metadata from syscolumns, add and drop columns, run max and count queries, and set one
 * column to a value in every row. Each method opens its own connection from the decrypted
 * "lsstring" string, logs caught exceptions through exlog.insexception, and reports the outcome in
 * nException (-1 success, 1 failure). Table and column names for DDL, max, count and update are
 * joined into the SQL text. Names looked up in syscolumns and the default value are bound as
 * parameters. Some methods return the shared dsinfo or trinfo fields, while others build a new
 * result on each call.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;

namespace LS.DAL_SQL
{
    /// <summary>
    /// 公开函数类
    /// </summary>
    public class ls_publicclass
    {

        /// <summary>
        /// These two results are reused by the methods that return them. A caller holding an
        /// earlier result sees it change on the next such call.
        /// </summary>
        LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        LS.Model.transitinfo trinfo=new LS.Model.transitinfo();
        ls_configstring configstringDAO=new ls_configstring();
        ls_exception exlog= new ls_exception();
 

        /// <summary>
        /// 选择空字段
        /// </summary>
        public LS.Model.datasetinfo selectIsnullfield(string strTable)
        {
            // Only nException is reset, so on failure ds still holds the previous call's table.
            dsinfo.nException = -1;
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using(SqlConnection conn =new SqlConnection(strcon))
            {
                // syscolumns holds one row per column. OBJECT_ID yields NULL for an unknown table,
                // so the result is an empty table rather than an error. A null table name is sent
                // as an empty string, which also yields no rows.
                string strSql = "SELECT name FROM syscolumns WHERE (id = OBJECT_ID(@strTable)) AND (isnullable = 1)";
            
                SqlDataAdapter da = new SqlDataAdapter(strSql, conn);
                da.SelectCommand.Parameters.AddWithValue("@strTable", strTable ?? "");
                DataSet ds = new DataSet();
                try
	            {	        
        		  da.Fill(ds);
	            }
	            catch (Exception ex)
	            {
                    exlog.insexception("ls_publicclass.cs selectIsnullfield", ex.Message);
                    dsinfo.nException = 1;
                    return dsinfo;
	            }
                dsinfo.ds = ds;
                return dsinfo;
            }

        }


        /// <summary>
        /// 增加字段 strTable表名 strField字段定义
        /// </summary>
        public LS.Model.transitinfo insField(string strTable,string strField)
        {
            // A new result is made per call here, so rowsnum and nException never carry over from
            // other methods.
            LS.Model.transitinfo info = new LS.Model.transitinfo();
            info.rowsnum = -1;
            info.nException = -1;
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using(SqlConnection conn=new SqlConnection(strcon))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Both arguments go into the statement text as given, and strField must be a full
                // column definition. For example, table "t" and field "age int null" make "alter
                // table t add age int null".
                cmd.CommandText = "alter table " + strTable + " add " + strField;

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                    // ALTER TABLE reports -1 from ExecuteNonQuery, so rowsnum is set to 1 by hand
                    // to mark success.
                    info.rowsnum = 1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_publicclass.cs insField", ex.Message);
                    info.nException = 1;
                    return info;
                }
            }
            return info;
        }

        public LS.Model.transitinfo delField(string strTable, string strField)
        {
            LS.Model.transitinfo info = new LS.Model.transitinfo();
            info.rowsnum = -1;
            info.nException = -1;
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection conn = new SqlConnection(strcon))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // Here strField is only the column name, e.g. "alter table t drop column age ". A
                // missing column makes the statement throw, and the catch path returns nException
                // 1.
                cmd.CommandText = "alter table " + strTable + " drop column " + strField + " ";

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    cmd.ExecuteNonQuery();
                    info.rowsnum = 1;
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_publicclass.cs delField", ex.Message);
                    info.nException = 1;
                    return info;
                }
            }
            return info;
        }



        /// <summary>
        /// 选择最大ID strId字段 strTable表名
        /// </summary>
        public LS.Model.transitinfo selectMaxId(string strId,string strTable)
        {
            LS.Model.transitinfo info = new LS.Model.transitinfo();
            info.nException = -1;
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection conn = new SqlConnection(strcon))
            {
                SqlCommand cmd = conn.CreateCommand();
                
                // CommandType stays at its default, Text. MAX over an empty table yields NULL.
                cmd.CommandText = "select max("+strId+") from " + strTable + " ";

                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // A NULL result comes back as DBNull, whose ToString is an empty string, so an
                    // empty table gives rowscount 0. A maximum of 42 gives "42" and then rowscount
                    // 42. A non-integer or out-of-range value makes Convert throw, and the catch
                    // path runs.
                    String s = cmd.ExecuteScalar().ToString();
                    if (s == null || s == "")
                        info.rowscount = 0;
                    else
                        info.rowscount = Convert.ToInt32(s);
                    
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_publicclass.cs selectMaxId", ex.Message);
                    info.nException = 1;
                    return info;
                }
            }
            return info;
        }

        /// <summary>
        /// 选择表记录行 strTable表名
        /// </summary>
        public LS.Model.transitinfo rowscount(string strTable)
        {
            LS.Model.transitinfo info = new LS.Model.transitinfo();
            // This local trinfo hides the field, so the count comes back in a new object and the
            // shared field is not touched. The table name is joined into the text as given.
            LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
            trinfo.nException = -1;
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection conn = new SqlConnection(strcon))
            {
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "select count(*) from " + strTable;

                cmd.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowscount = Convert.ToInt32(cmd.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_publicclass.cs rowscount", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }                                    
            }
            return trinfo;
        }



        /// <summary>
        /// 选择表记录数 count记录数，table表 各种条件合并
        /// </summary>
        public LS.Model.transitinfo rowscount(string strConditions,string strTable)
        {
            LS.Model.transitinfo info = new LS.Model.transitinfo();
            LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
            trinfo.nException = -1;
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection conn = new SqlConnection(strcon))
            {
                SqlCommand cmd = conn.CreateCommand();
                string wstr = "";
                // An empty condition drops the WHERE clause; otherwise the text is appended as is.
                // For example, ("age>30", "staff") builds "select count(*)  from staff  where
                // age>30 ". A null condition is not equal to "" and leaves a bare " where ", so
                // the query throws and nException becomes 1.
                if (strConditions != "")
                    wstr = " where " + strConditions;

                cmd.CommandText = "select count(*)  from " + strTable + " " + wstr + " ";
                
                cmd.CommandType = CommandType.Text;
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    trinfo.rowscount=Convert.ToInt32(cmd.ExecuteScalar());
                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_publicclass.cs rowscount", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;                     
            }
        }

        /// <summary>
        /// 将该字段所有记录设为默认值
        /// </summary>
        public LS.Model.transitinfo editAdddefault(string strTableName, string strproject, string strdefault)
        {
            trinfo.nException = -1;
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using(SqlConnection conn =new SqlConnection(strcon))
            {
               
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                // The column name is wrapped in brackets so names with spaces or reserved words
                // still parse. There is no WHERE, so every row of the table receives the value,
                // and a null default is sent as an empty string.
                cmd.CommandText = "UPDATE " + strTableName + " SET [" + strproject + "] =@strdefault";
                cmd.Parameters.AddWithValue("@strdefault", strdefault ?? "");
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // The affected row count is not recorded; only nException reports the outcome.
                    cmd.ExecuteNonQuery();

                }
                catch (Exception ex)
                {
                    exlog.insexception("ls_publicclass.cs editAdddefault", ex.Message);
                    trinfo.nException = 1;
                    return trinfo;
                }
            }
            return trinfo;
        }


        /// <summary>
        /// 选字段是否存在
        /// </summary>
        public LS.Model.transitinfo selectproject(string strTable, string strproject)
        {
            trinfo.nException = -1;
            // columnscount is reset to 0, so it reads 1 only when this call finds the column.
            trinfo.columnscount = 0;
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection conn = new SqlConnection(strcon))
            {
               
                    SqlCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "SELECT name FROM syscolumns WHERE (id = OBJECT_ID(@strTable)) AND (name=@strproject)";
                    cmd.Parameters.AddWithValue("@strTable", strTable ?? "");
                    cmd.Parameters.AddWithValue("@strproject", strproject ?? "");
                    cmd.CommandType = CommandType.Text;
                    try
                    {
                        if (conn.State == ConnectionState.Closed)
                        {
                            conn.Open();
                        }

                        // ExecuteScalar returns null when no row matches, that is, when either the
                        // table or the column is missing. Any found row sets columnscount to 1.
                        Object obj = cmd.ExecuteScalar();
                        if (obj != null)
                        {
                            trinfo.columnscount = 1;
                        }
                        conn.Close();
                    }
                    catch (Exception ex)
                    {
                        exlog.insexception("ls_publicclass.cs selectproject", ex.Message);
                        trinfo.nException = 1;
                        return trinfo;
                    }               
            }
            return trinfo;
        }


        /// <summary>
        /// 检测表是否存在
        /// </summary>
        public LS.Model.transitinfo selectTable(string strTableName)
        {
            trinfo.nException = -1;
            string strcon = configstringDAO.Decryplssting(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            using (SqlConnection conn = new SqlConnection(strcon))
            {
                SqlCommand cmd = conn.CreateCommand();
                // Counts the table's rows in syscolumns, one per column. An unknown name makes
                // OBJECT_ID NULL and the count 0, so rowsnum above 0 means the table exists.
                cmd.CommandText = "SELECT count(*) FROM syscolumns WHERE id = OBJECT_ID(@strTableName)";
                cmd.Parameters.AddWithValue("@strTableName", strTableName ?? "");
                try
                {
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                    // rowsnum is not reset beforehand, so after a failure it keeps the shared
                    // object's earlier value and callers should check nException first. This catch
                    // does not log.
                    trinfo.rowsnum=Convert.ToInt32(cmd.ExecuteScalar());
                }
                catch
                {
                    trinfo.nException = 1;
                    return trinfo;
                }
                return trinfo;
            }
        }



    }
}
