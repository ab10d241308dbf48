/*
 * Manages SQL Server schema and table maintenance over the connection string named lsstring. It
 * can find which columns are nullable, list a table's constraints, add, drop, rename and alter
 * columns, drop constraints and tables, check that a table or column exists, read a column's
 * maximum and count rows. Every method opens its own connection, runs one statement, and reports
 * through a new result object that it stores in a field and also returns. Errors raised while
 * filling or executing are caught. Their message is logged through ls_exception with the file and
 * method name, and strException is set to a fixed message. Table names, column definitions and
 * conditions go into the SQL text as given, so callers pass them as ready SQL fragments. Lookups
 * against syscolumns and the stored procedures take their names as parameters instead.
 */
namespace LS.DAL_SQL
{
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;

    public class ls_publicclass
    {
        /// <summary>
        /// Result holder for the command-style methods. Each of them replaces it with a new object
        /// before running and returns that same object, so a later call on this instance replaces
        /// what the field holds.
        /// </summary>
        private LS.Model.transitinfo trinfo = new LS.Model.transitinfo();
        /// <summary>
        /// Result holder for the DataSet-returning methods, replaced at the start of each call in
        /// the same way as trinfo.
        /// </summary>
        private LS.Model.datasetinfo dsinfo = new LS.Model.datasetinfo();
        /// <summary>
        /// Logger shared by every method, always called with "ls_publicclass.cs" plus the method
        /// name and the exception message.
        /// </summary>
        private ls_exception exlog = new ls_exception();

        /// <summary>
        /// Returns the names of the table's nullable columns (isnullable = 1 in syscolumns) as the
        /// first table of ds. An unknown table makes OBJECT_ID yield NULL, so the result is an
        /// empty table rather than an error.
        /// </summary>
        public LS.Model.datasetinfo selectIsnullfield(string strTable)
        {
            this.dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                SqlDataAdapter adapter = new SqlDataAdapter("SELECT name FROM syscolumns WHERE (id = OBJECT_ID(@table)) AND (isnullable = 1)", connection);
                // A null table name is sent as an empty string, which matches no object and gives
                // no rows.
                adapter.SelectCommand.Parameters.AddWithValue("@table", strTable ?? "");
                DataSet dataSet = new DataSet();
                try
                {
                    adapter.Fill(dataSet);
                }
                catch (Exception e)
                {
                    // On failure ds is left unset and only strException is filled, so callers must
                    // check strException before reading ds.
                    this.exlog.insexception("ls_publicclass.cs selectIsnullfield", e.Message);
                    this.dsinfo.strException = "查询表异常。";
                    return this.dsinfo;
                }
                this.dsinfo.ds = dataSet;
                return this.dsinfo;
            }
        }

        /// <summary>
        /// Runs sp_helpconstraint for the table and puts every result set it returns into the
        /// DataSet, so ds can hold several tables. An unknown object raises an error in SQL Server,
        /// which lands in the catch below.
        /// </summary>
        public LS.Model.datasetinfo selectConstraint(string strTable)
        {
            this.dsinfo = new LS.Model.datasetinfo();
            using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString))
            {
                // The procedure name is the first statement of a text batch, which lets SQL Server
                // execute it without an EXEC keyword.
                SqlDataAdapter adapter = new SqlDataAdapter("sp_helpconstraint @objname", connection);
                adapter.SelectCommand.Parameters.AddWithValue("@objname", strTable ?? "");
                DataSet dataSet = new DataSet();
                try
                {
                    adapter.Fill(dataSet);
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_publicclass.cs selectConstraint", e.Message);
                    this.dsinfo.strException = "查询指定表的所有约束异常。";
                    return this.dsinfo;
                }
                this.dsinfo.ds = dataSet;
                return this.dsinfo;
            }
        }

        /// <summary>
        /// Adds a column. strField must carry the whole column definition, e.g. strTable "ls_sms"
        /// and strField "memo nvarchar(50) null" give "alter table ls_sms add memo nvarchar(50)
        /// null".
        /// </summary>
        public LS.Model.transitinfo insField(string strTable, string strField)
        {
            this.trinfo = new LS.Model.transitinfo();
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = "alter table " + strTable + " add " + strField;
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command.ExecuteNonQuery();
                    // DDL statements do not report affected rows, so success is marked by setting
                    // rowsnum to 1 by hand once the statement has run without error.
                    this.trinfo.rowsnum = 1;
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_publicclass.cs insField", e.Message);
                    this.trinfo.strException = "插入列异常。";
                    return this.trinfo;
                }
            }
            finally
            {
                // The finally runs on both the success path and the early return from the catch,
                // so the connection is always disposed.
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
            return this.trinfo;
        }

        /// <summary>
        /// Drops the named column. SQL Server refuses to drop a column that a constraint still
        /// references, so such constraints have to be found with selectConstraint and removed with
        /// delConstraint first.
        /// </summary>
        public LS.Model.transitinfo delField(string strTable, string strField)
        {
            this.trinfo = new LS.Model.transitinfo();
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = "alter table " + strTable + " drop column " + strField + " ";
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command.ExecuteNonQuery();
                    this.trinfo.rowsnum = 1;
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_publicclass.cs delField", e.Message);
                    this.trinfo.strException = "删除列异常。";
                    return this.trinfo;
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
            return this.trinfo;
        }

        /// <summary>
        /// Drops a constraint by name from the table. rowsnum is set to 1 on success as in the
        /// column methods.
        /// </summary>
        public LS.Model.transitinfo delConstraint(string strTable, string strConstraint)
        {
            this.trinfo = new LS.Model.transitinfo();
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = "alter table " + strTable + " drop constraint " + strConstraint + " ";
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command.ExecuteNonQuery();
                    this.trinfo.rowsnum = 1;
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_publicclass.cs delConstraint", e.Message);
                    this.trinfo.strException = "删除列异常。";
                    return this.trinfo;
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
            return this.trinfo;
        }

        public LS.Model.transitinfo RenameField(string strTable, string strOldField, string strNewField)
        {
            this.trinfo = new LS.Model.transitinfo();
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = "sp_rename @objname,@newname";
                command.Parameters.AddWithValue("@objname", strTable + "." + strOldField);
                // Only the new name is null-coalesced; a null table or old name simply drops out
                // of the concatenation, e.g. a null table gives ".sign".
                command.Parameters.AddWithValue("@newname", strNewField ?? "");
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command.ExecuteNonQuery();
                    this.trinfo.rowsnum = 1;
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_publicclass.cs RenameField", e.Message);
                    this.trinfo.strException = "修改列名称异常。";
                    return this.trinfo;
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
            return this.trinfo;
        }

        /// <summary>
        /// Changes a column's definition. strField must hold the column name followed by its new
        /// type and nullability, e.g. "memo nvarchar(100) not null" gives "alter table T alter
        /// column memo nvarchar(100) not null".
        /// </summary>
        public LS.Model.transitinfo EditField(string strTable, string strField)
        {
            this.trinfo = new LS.Model.transitinfo();
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = "alter table " + strTable + " alter column " + strField + "  ";
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    command.ExecuteNonQuery();
                    this.trinfo.rowsnum = 1;
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_publicclass.cs EditField", e.Message);
                    this.trinfo.strException = "修改列属性异常。";
                    return this.trinfo;
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
            return this.trinfo;
        }

        /// <summary>
        /// Reads the largest value of column strId in the table and returns it in rowscount, which
        /// here carries a value rather than a count.
        /// </summary>
        public LS.Model.transitinfo selectMaxId(string strId, string strTable)
        {
            this.trinfo = new LS.Model.transitinfo();
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "select max(" + strId + ") from " + strTable + " ";
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    // MAX over an empty table yields DBNull, whose ToString is "", so that case
                    // becomes 0. A stored maximum of 41 becomes "41" and then 41.
                    string str = command.ExecuteScalar().ToString();
                    if ((str == null) || (str == ""))
                    {
                        this.trinfo.rowscount = 0;
                    }
                    else
                    {
                        // A value that is not a whole number in Int32 range, such as "3.5" or a
                        // date, makes Convert.ToInt32 throw, and the catch reports it as a query
                        // error.
                        this.trinfo.rowscount = Convert.ToInt32(str);
                    }
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_publicclass.cs selectMaxId", e.Message);
                    this.trinfo.strException = "查询数据异常。";
                    return this.trinfo;
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
            return this.trinfo;
        }

        /// <summary>
        /// Same as the two-argument overload but restricted by strConditions, which is appended
        /// after "where" as given. It must therefore be non-empty SQL, e.g. "status='T'".
        /// </summary>
        public LS.Model.transitinfo selectMaxId(string strId, string strTable, string strConditions)
        {
            this.trinfo = new LS.Model.transitinfo();
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "select max(" + strId + ") from " + strTable + "  where " + strConditions;
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    string str = command.ExecuteScalar().ToString();
                    if ((str == null) || (str == ""))
                    {
                        this.trinfo.rowscount = 0;
                    }
                    else
                    {
                        this.trinfo.rowscount = Convert.ToInt32(str);
                    }
                    // The result is returned from inside the try. The finally still disposes the
                    // connection before control leaves.
                    return this.trinfo;
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_publicclass.cs selectMaxId", e.Message);
                    this.trinfo.strException = "查询数据异常。";
                    return this.trinfo;
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Tests whether the table exists by looking for any syscolumns row with its object id.
        /// rowsnum becomes 1 when at least one row is read and is otherwise left as the new result
        /// object holds it.
        /// </summary>
        public LS.Model.transitinfo selectTable(string strTableName)
        {
            this.trinfo = new LS.Model.transitinfo();
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "SELECT id FROM syscolumns WHERE id = OBJECT_ID(@table)";
                command.Parameters.AddWithValue("@table", strTableName ?? "");
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    // Only the first row matters; the reader is never read further and ends with
                    // the connection's disposal.
                    if (command.ExecuteReader().Read())
                    {
                        this.trinfo.rowsnum = 1;
                    }
                    return this.trinfo;
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_publicclass.cs selectTable", e.Message);
                    this.trinfo.strException = "查询数据异常。";
                    return this.trinfo;
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Drops the whole table, with its data, in one statement.
        /// </summary>
        public LS.Model.transitinfo delTable(string strTableName)
        {
            this.trinfo = new LS.Model.transitinfo();
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "DROP TABLE " + strTableName;
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    // For DDL, ExecuteNonQuery returns -1, so on success rowsnum holds -1 here,
                    // not the 1 the column methods set. Test strException to tell success from
                    // failure.
                    this.trinfo.rowsnum = command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_publicclass.cs delTable", e.Message);
                    this.trinfo.strException = "删除表异常。";
                    return this.trinfo;
                }
                return this.trinfo;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Counts all rows of the table and returns the count in rowscount.
        /// </summary>
        public LS.Model.transitinfo rowscount(string strTable)
        {
            this.trinfo = new LS.Model.transitinfo();
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "select count(*) from " + strTable;
                command.CommandType = CommandType.Text;
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    this.trinfo.rowscount = Convert.ToInt32(command.ExecuteScalar());
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_publicclass.cs rowscount", e.Message);
                    this.trinfo.strException = "查询数据异常。";
                    return this.trinfo;
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
            return this.trinfo;
        }

        /// <summary>
        /// Counts rows matching strConditions. Note the argument order: conditions first, table
        /// second. For example, ("status='T'", "ls_sms") gives "select count(*)  from ls_sms  where
        /// status='T' ".
        /// </summary>
        public LS.Model.transitinfo rowscount(string strConditions, string strTable)
        {
            this.trinfo = new LS.Model.transitinfo();
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand command = connection.CreateCommand();
                string wstr = "";
                // Only an empty string skips the where clause. A null condition still adds " where
                // " with nothing after it, and that SQL fails and is reported through
                // strException.
                if (strConditions != "")
                {
                    wstr = " where " + strConditions;
                }
                command.CommandText = "select count(*)  from " + strTable + " " + wstr + " ";
                command.CommandType = CommandType.Text;
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    this.trinfo.rowscount = Convert.ToInt32(command.ExecuteScalar());
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_publicclass.cs rowscount", e.Message);
                    this.trinfo.strException = "查询数据异常。";
                    return this.trinfo;
                }
                return this.trinfo;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Sets the named column to the same value in every row, since the UPDATE has no where
        /// clause. This is suited to filling a newly added column. The column name is wrapped in
        /// brackets, and the value goes in as a parameter.
        /// </summary>
        public LS.Model.transitinfo editAdddefault(string strTableName, string strproject, string strdefault)
        {
            this.trinfo = new LS.Model.transitinfo();
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = "UPDATE " + strTableName + " SET [" + strproject + "] =@default";
                command.Parameters.AddWithValue("@default", strdefault ?? "");
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    // rowsnum is not set here, so success is shown only by strException staying
                    // unset.
                    command.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_publicclass.cs editAdddefault", e.Message);
                    this.trinfo.strException = "填充数据异常。";
                    return this.trinfo;
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
            return this.trinfo;
        }

        /// <summary>
        /// Checks whether the table has a column with the given name and sets columnscount to 1
        /// when it does.
        /// </summary>
        public LS.Model.transitinfo selectproject(string strTable, string strproject)
        {
            this.trinfo = new LS.Model.transitinfo();
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["lsstring"].ConnectionString);
            try
            {
                SqlCommand command = connection.CreateCommand();
                command.CommandText = "SELECT name FROM syscolumns WHERE (id = OBJECT_ID(@table)) AND (name=@name)";
                command.Parameters.AddWithValue("@table", strTable ?? "");
                command.Parameters.AddWithValue("@name", strproject ?? "");
                command.CommandType = CommandType.Text;
                try
                {
                    if (connection.State == ConnectionState.Closed)
                    {
                        connection.Open();
                    }
                    // ExecuteScalar returns null when the query yields no row, that is, when the
                    // column or the table does not exist, and columnscount then stays untouched.
                    if (command.ExecuteScalar() != null)
                    {
                        this.trinfo.columnscount = 1;
                    }
                }
                catch (Exception e)
                {
                    this.exlog.insexception("ls_publicclass.cs selectproject", e.Message);
                    this.trinfo.strException = "查询数据异常。";
                    return this.trinfo;
                }
            }
            finally
            {
                if (connection != null)
                {
                    connection.Dispose();
                }
            }
            return this.trinfo;
        }
    }
}
