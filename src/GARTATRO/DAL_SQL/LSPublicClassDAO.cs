/*
 * Provides generic schema and data helpers for SQL Server tables. They read nullable columns, add,
 * drop and rename columns, drop tables, count rows, read a column's maximum or a table's newest
 * row, fill a column with one value, and build an OFFSET/FETCH paging suffix. Each method opens
 * its own SqlConnection from ConfigstringDAO.DecryptLsString(), runs one command, and lets the
 * using block dispose the connection. Names spliced into SQL go through
 * QuoteTableName/QuoteIdentifier, while values travel as parameters. Failures are caught and
 * logged through Exlog, then surface as a default return value or a StrException message rather
 * than as a thrown exception.
 */
using GARTATRO.Model;
using LS.DAL_SQL;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace GARTATRO.DAL_SQL
{
    public class LSPublicClassDAO
    {
        /// <summary>
        /// Read only by the integer conversions in GetMaxField, Rows and ExistProject, where
        /// mg.Cu() is passed as the second argument to Convert.ToInt32.
        /// </summary>
        private readonly GARTATRO.Model.Mg mg = new GARTATRO.Model.Mg();
        /// <summary>
        /// Result object of the latest column or table change; every such method replaces it with a
        /// new TransitInfo before running, so nothing carries over from an earlier call.
        /// </summary>
        private TransitInfo trinfo = new TransitInfo();
        /// <summary>
        /// Result object of LastRow, replaced with a new instance on each call.
        /// </summary>
        private DataSetInfo dsinfo = new DataSetInfo();
        /// <summary>
        /// Receives a "file method" tag and the exception message from every catch block except
        /// DelTable's.
        /// </summary>
        private readonly LSExceptionDAO Exlog = new LSExceptionDAO();
        /// <summary>
        /// DecryptLsString() is called again in every method, so each call builds its connection
        /// from a freshly obtained string.
        /// </summary>
        private readonly LSConfigStringDAO ConfigstringDAO = new LSConfigStringDAO();
        /// <summary>
        /// Wraps one name part in square brackets and doubles any ']' inside it. For example
        /// "my]col" becomes "[my]]col]". Surrounding whitespace is trimmed, and null becomes "[]".
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            string part = (name ?? string.Empty).Trim();
            // An already bracketed part is unwrapped first so it is not wrapped twice: "[a]]b]"
            // gives inner "a]]b", which un-escapes to "a]b" and is re-quoted as "[a]]b]". A lone
            // "[" has length 1 and is not unwrapped.
            if (part.Length > 1 && part.StartsWith("[", StringComparison.Ordinal) && part.EndsWith("]", StringComparison.Ordinal))
            {
                part = part.Substring(1, part.Length - 2).Replace("]]", "]");
            }
            return "[" + part.Replace("]", "]]") + "]";
        }
        /// <summary>
        /// Splits on every '.' and quotes each part separately, so "dbo.Orders" becomes
        /// "[dbo].[Orders]" and a one-part "Orders" becomes "[Orders]".
        /// </summary>
        private static string QuoteTableName(string name)
        {
            return string.Join(".", (name ?? string.Empty).Split('.').Select(QuoteIdentifier));
        }
        /// <summary>
        /// 获取允许为空的列
        /// </summary>
        public string[] SelectIsNullField(string Table)
        {
            // Lists nullable column names from syscolumns for OBJECT_ID(@table). An unknown table
            // makes OBJECT_ID return NULL, so no rows match and the result is an empty array. A
            // failure is logged and also yields an empty array, so callers cannot tell an error
            // from a table without nullable columns.
            String[] FieldArr = null;
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                // The table name reaches OBJECT_ID as a parameter, so it may be schema-qualified
                // and is never spliced into the SQL text.
                SqlDataAdapter da = new SqlDataAdapter("SELECT name FROM syscolumns WHERE (id = OBJECT_ID(@table)) AND (isnullable = 1)", cn);
                da.SelectCommand.Parameters.AddWithValue("@table", Table);
                DataSet ds = new DataSet();
                try
                {
                    // Fill opens the closed connection itself and closes it again afterwards,
                    // which is why this method never calls Open.
                    da.Fill(ds);
                    FieldArr = ds.Tables[0].AsEnumerable().Select(d => d.Field<String>("name")).ToArray();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSPublicClassDAO.cs SelectIsNullField", ex.Message);
                }
                // FieldArr is still null only when Fill or the projection threw.
                if (FieldArr == null)
                {
                    FieldArr = new String[] { };
                }
                return FieldArr;
            }
        }
        /// <summary>
        /// 添加字段
        /// </summary>
        public TransitInfo InsField(string Table, string Field)
        {
            // Only the table name is bracket-quoted. Field is appended after "add" as raw text, so
            // it must be a whole column definition. For example Table "dbo.T" and Field "Remark
            // nvarchar(50) NULL" give "alter table [dbo].[T] add Remark nvarchar(50) NULL".
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "alter table " + QuoteTableName(Table) + " add " + Field;
                try
                {
                    // The connection was just created and is therefore always closed here, so this
                    // always opens it.
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    // ExecuteNonQuery returns -1 for statements other than INSERT, UPDATE and
                    // DELETE. A successful ALTER therefore shows as -1 here, and success must be
                    // judged by StrException staying unset.
                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSPublicClassDAO.cs InsField", ex.Message);
                    // StrException is set only on failure.
                    trinfo.StrException = "添加列异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// 删除字段
        /// </summary>
        public TransitInfo DelField(string Table, string Field)
        {
            // Unlike InsField, Field is quoted as a bare column name here, so it must not carry a
            // type or other clauses.
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "alter table " + QuoteTableName(Table) + " drop column " + QuoteIdentifier(Field) + " ";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSPublicClassDAO.cs DelField", ex.Message);
                    trinfo.StrException = "删除列异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// Renames a column through sp_rename, with "Table.OldField" as the object name and
        /// NewField as the bare new name. Both reach the server as parameters and are not
        /// bracket-quoted. A failure, for example an unknown column, is logged and reported through
        /// StrException.
        /// </summary>
        public TransitInfo RenameField(string Table, string OldField, string NewField)
        {
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "EXEC sp_rename @objname,@newname";
                cmd.Parameters.AddWithValue("@objname", Table + "." + OldField);
                cmd.Parameters.AddWithValue("@newname", NewField);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSPublicClassDAO.cs RenameField", ex.Message);
                    trinfo.StrException = "修改列名称异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// 查询最后一行
        /// </summary>
        public DataSetInfo LastRow(string Table)
        {
            // Returns the top row ordered by id descending, so the table must have a column named
            // id. Ds then holds one table with zero or one row. On failure Ds stays as the fresh
            // DataSetInfo left it, and StrException is set.
            dsinfo = new DataSetInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandText = "select Top 1 * from " + QuoteTableName(Table) + " ORDER BY id DESC ";
                SqlDataAdapter da = new SqlDataAdapter();
                DataSet ds = new DataSet();
                // The adapter runs cmd on cn and opens and closes the connection itself during
                // Fill.
                da.SelectCommand = cmd;
                try
                {
                    da.Fill(ds);
                    dsinfo.Ds = ds;
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSPublicClassDAO.cs LastRow", ex.Message);
                    dsinfo.StrException = "查询最新一行数据异常。";
                    return dsinfo;
                }
                return dsinfo;
            }
        }
        /// <summary>
        /// 得到某字段最大值，返回INT类型
        /// </summary>
        /// <param name="Field">字段</param>
        /// <param name="Table">表名称</param>
        public int GetMaxField(string Field, string Table)
        {
            // Returns the maximum of Field as an int, or 0 on any failure. On an empty table MAX
            // yields NULL, so ExecuteScalar returns DBNull.Value rather than null. Its ToString()
            // is "", and Convert.ToInt32("") throws a FormatException, which is logged and gives
            // 0. Values that do not parse as an integer, such as "12.5", take the same path.
            int maxid = 0;
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandText = "select max(" + QuoteIdentifier(Field) + ") from " + QuoteTableName(Table) + " ";
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    Object obj = cmd.ExecuteScalar();
                    if (obj != null)
                    {
                        maxid = Convert.ToInt32(obj.ToString(), mg.Cu());
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSPublicClassDAO.cs GetMaxField", ex.Message);
                    return maxid;
                }
                return maxid;
            }
        }
        /// <summary>
        /// 输出选中表的行数
        /// </summary>
        public int Rows(string Table)
        {
            // Counts every row in Table. Both an empty table and a failure return 0.
            int Rows = 0;
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandText = "select count(*) from " + QuoteTableName(Table);
                cmd.CommandType = CommandType.Text;
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    Object obj = cmd.ExecuteScalar();
                    if (obj != null)
                    {
                        Rows = Convert.ToInt32(obj, mg.Cu());
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSPublicClassDAO.cs Rows", ex.Message);
                    return Rows;
                }
                return Rows;
            }
        }
        /// <summary>
        /// 输出某表的行数
        /// </summary>
        /// <param name="Table">表名</param>
        /// <param name="Field">字段名</param>
        /// <param name="Value">值</param>
        public int Rows(string Table, string Field, string Value)
        {
            // Starts at -1 and falls back to -1 on error, so unlike the one-argument overload,
            // failure is distinguishable from zero matches.
            int Rows = -1;
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandText = "select count(*) from " + QuoteTableName(Table) + "  where " + QuoteIdentifier(Field) + "=@value";
                // Value is sent as a string parameter, so SQL Server converts it when comparing
                // against a column of another type; a failed conversion lands in the catch and
                // returns -1.
                cmd.Parameters.AddWithValue("@value", Value);
                cmd.CommandType = CommandType.Text;
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    // count(*) always returns exactly one row, so no null check is needed before
                    // converting.
                    Rows = Convert.ToInt32(cmd.ExecuteScalar(), mg.Cu());
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSPublicClassDAO.cs Rows", ex.Message);
                    Rows = -1;
                }
                return Rows;
            }
        }
        /// <summary>
        /// 判断工程是否存在
        /// </summary>
        /// <param name="Table">表</param>
        /// <param name="Project">工程</param>
        public bool ExistProject(string Table, string Project)
        {
            // Returns true when syscolumns has at least one row for OBJECT_ID(@table) whose name
            // equals Project, that is, when Table has a column of that name. An unknown table or
            // any error gives false.
            bool exists = false;
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                string TabSql = "SELECT count(*) FROM syscolumns WHERE (id = OBJECT_ID(@table)) AND (name=@name)";
                cmd.CommandText = TabSql;
                cmd.Parameters.AddWithValue("@table", Table);
                cmd.Parameters.AddWithValue("@name", Project);
                cmd.CommandType = CommandType.Text;
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    Object returnvalue = cmd.ExecuteScalar();
                    if (returnvalue != null)
                    {
                        if (Convert.ToInt32(returnvalue, mg.Cu()) > 0)
                        {
                            exists = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSPublicClassDAO.cs ExistProject", ex.Message);
                }
            }

            return exists;
        }
        /// <summary>
        /// 设置字段中的数据为同一默认值
        /// </summary>
        /// <param name="TableName">表名</param>
        /// <param name="Field">字段</param>
        /// <param name="Default">数值</param>
        public TransitInfo SetFieldDefault(string TableName, string Field, string Default)
        {
            // Writes Default into Field on every row of the table, since the UPDATE has no WHERE
            // clause. SuccessRows is never assigned, so callers learn the outcome only from
            // StrException.
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = "UPDATE " + QuoteTableName(TableName) + " SET " + QuoteIdentifier(Field) + " =@str";
                // Default travels as a string parameter and SQL Server converts it to the column
                // type. A value that cannot be converted raises an error that is caught below.
                cmd.Parameters.AddWithValue("@str", Default);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSPublicClassDAO.cs SetFieldDefault", ex.Message);
                    trinfo.StrException = "填充数据异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// 判断数据表是否存在
        /// </summary>
        /// <param name="TableName">表名</param>
        public bool ExistTable(string TableName)
        {
            // Returns true when OBJECT_ID resolves TableName and that object has at least one row
            // in syscolumns. An unresolved name matches no rows and yields false, and so does a
            // logged failure.
            bool exists = false;
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                string TabSql = "SELECT count(*) FROM syscolumns WHERE id = OBJECT_ID(@tablename)";
                cmd.CommandText = TabSql;
                cmd.Parameters.AddWithValue("@tablename", TableName);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    Object returnvalue = cmd.ExecuteScalar();
                    if (returnvalue != null)
                    {
                        // count(*) is an int, so this conversion takes no culture argument.
                        if (Convert.ToInt32(returnvalue) > 0)
                        {
                            exists = true;
                        }
                    }
                    // Closes explicitly before the using block disposes the connection, which
                    // would close it anyway.
                    cn.Close();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSPublicClassDAO.cs ExistTable", ex.Message);
                }

            }

            return exists;
        }
        /// <summary>
        /// 删除表
        /// </summary>
        /// <param name="TableName">表名</param>
        public TransitInfo DelTable(string TableName)
        {
            // Drops the table given by TableName after quoting each dotted part. As with InsField,
            // success reports SuccessRows as -1.
            trinfo = new TransitInfo();
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandText = "DROP TABLE " + QuoteTableName(TableName);
                try
                {
                    if (cn.State == ConnectionState.Closed)
                    {
                        cn.Open();
                    }
                    trinfo.SuccessRows = cmd.ExecuteNonQuery();
                }
                catch
                {
                    // Unlike the other methods, the exception is not passed to Exlog; only
                    // StrException records the failure.
                    trinfo.StrException = "删除表异常。";
                    return trinfo;
                }
                return trinfo;
            }
        }
        /// <summary>
        /// 判断指定表中指定字段中是否已使用指定值
        /// </summary>
        /// <param name="Table">表名</param>
        /// <param name="Field">字段</param>
        /// <param name="Value">值</param>
        /// <returns>true/false</returns>
        public bool ExistValue(string Table, string Field, string Value)
        {
            // Runs the same parameterised count as Rows(Table, Field, Value) but returns only
            // whether the count is above zero.
            bool exists = false;
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlCommand cmd = cn.CreateCommand();
                cmd.CommandText = "select count(*) from " + QuoteTableName(Table) + "  where " + QuoteIdentifier(Field) + "=@value";
                cmd.Parameters.AddWithValue("@value", Value);
                // Open sits outside the try, so a failure to connect propagates to the caller
                // instead of being logged and turned into false.
                if (cn.State == ConnectionState.Closed)
                {
                    cn.Open();
                }
                try
                {
                    Object returnvalue = cmd.ExecuteScalar();
                    if (returnvalue != null)
                    {
                        if (Convert.ToInt32(returnvalue) > 0)
                        {
                            exists = true;
                        }
                    }
                    cn.Close();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSPublicClassDAO.cs ExistValue", ex.Message);
                }
            }
            return exists;
        }

        /// <summary>
        /// 获取允许为空的列
        /// </summary>
        public string[] GetIsNullField(string Table)
        {
            // Runs the same query as SelectIsNullField and returns an empty array on no rows or on
            // error. It differs only in its log tag and in applying the empty-array fallback after
            // the using block.
            String[] FieldArr = null;
            using (SqlConnection cn = new SqlConnection(ConfigstringDAO.DecryptLsString()))
            {
                SqlDataAdapter da = new SqlDataAdapter("SELECT name FROM syscolumns WHERE (id = OBJECT_ID(@table)) AND (isnullable = 1)", cn);
                da.SelectCommand.Parameters.AddWithValue("@table", Table);
                DataSet ds = new DataSet();
                try
                {
                    da.Fill(ds);
                    FieldArr = ds.Tables[0].AsEnumerable().Select(d => d.Field<String>("name")).ToArray();
                }
                catch (Exception ex)
                {
                    Exlog.InsException("LSPublicClassDAO.cs GetIsNullField", ex.Message);
                }
            }
            if (FieldArr == null)
            {
                FieldArr = new String[] { };
            }
            return FieldArr;
        }
        /// <summary>
        /// 分页语句生成(动态生成分页)
        /// </summary>
        /// <param name="PageNum">第几页</param>
        /// <param name="PageRows">每页显示数</param>
        /// <returns>分页语句</returns>
        public string Paging(int PageNum, int PageRows)
        {
            // Builds an OFFSET/FETCH suffix for 1-based pages. For PageNum 3 and PageRows 20 it
            // gives " OFFSET 40 ROWS FETCH NEXT 20 ROWS ONLY". When both arguments are 0 it
            // returns an empty string, meaning no paging. SQL Server accepts OFFSET only after an
            // ORDER BY, so the caller's query must end with one.
            string PagingSql = string.Empty;
            if (PageRows != 0 || PageNum != 0)
            {
                PagingSql = " OFFSET " + (PageRows * (PageNum - 1)).ToString() + " ROWS FETCH NEXT " + PageRows.ToString() + " ROWS ONLY";
            }
            return PagingSql;
        }
    }
}
