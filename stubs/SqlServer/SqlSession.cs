// Part of the stand-in for Microsoft SQL Server (not the real server): it keeps each database in a SQLite
// file and runs the T-SQL that the built library sends, rewritten into SQLite by TSqlRewriter.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// One client session: the database it is in (a SQLite file in the data folder) and the statements it runs.
    /// </summary>
    public sealed class SqlSession : IDisposable
    {
        /// <summary>How datetime values are stored: one sortable text form.</summary>
        internal const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private readonly string dataFolder;
        private readonly string loginDatabase;
        private readonly Dictionary<string, List<ColumnInfo>> schema =
            new Dictionary<string, List<ColumnInfo>>(StringComparer.OrdinalIgnoreCase);

        private SqliteConnection connection;
        private bool inTransaction;

        public SqlSession(string dataFolder, string database)
        {
            this.dataFolder = dataFolder;
            loginDatabase = database;
            Use(database);
        }

        public string Database { get; private set; }

        /// <summary>Reset-connection: back to the login database; a plain reset (not "skip tran") also rolls back.</summary>
        public void Reset(bool rollback)
        {
            if (rollback && inTransaction)
            {
                Transaction("ROLLBACK");
            }

            if (!string.Equals(Database, loginDatabase, StringComparison.Ordinal))
            {
                Use(loginDatabase);
            }
        }

        /// <summary>
        /// Runs a batch; hands each statement's result to emit as it is done, and throws SqlServerException
        /// on the first failing statement.
        /// </summary>
        public void Execute(string sql, IReadOnlyList<ParameterValue> parameters, Action<StatementResult> emit)
        {
            schema.Clear();
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (ParameterValue p in parameters ?? new List<ParameterValue>())
            {
                values[p.Name] = p.Value;
            }

            bool hasInsert = false;
            foreach (List<Token> tokens in TSqlRewriter.Split(sql))
            {
                StatementKind kind = TSqlRewriter.KindOf(tokens);
                switch (kind)
                {
                    case StatementKind.Unsupported:
                        throw TSqlRewriter.Unsupported(tokens[0].Text, tokens);
                    case StatementKind.Exec:
                        emit(RunExec(tokens, values));
                        break;
                    case StatementKind.Backup:
                        emit(RunBackup(tokens, values));
                        break;
                    default:
                        emit(Run(kind, TSqlRewriter.Rewrite(tokens, kind, Database, hasInsert), values));
                        hasInsert |= kind == StatementKind.Insert;
                        break;
                }
            }
        }

        public void Dispose()
        {
            connection?.Dispose();
        }

        /// <summary>The session's local transaction on its database: BEGIN, COMMIT or ROLLBACK.</summary>
        public void Transaction(string statement)
        {
            using (SqliteCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = statement;
                cmd.ExecuteNonQuery();
            }

            inTransaction = statement == "BEGIN";
        }

        private void Use(string database)
        {
            connection?.Dispose();
            connection = null;
            Database = database;
            schema.Clear();
            try
            {
                // SQLite creates the file when it is missing, so a database name that does not
                // exist opens here as a new empty database, whereas SQL Server refuses the login
                // with error 4060; here 4060 comes only when SQLite cannot open the file at all.
                connection = Open(Path.Combine(dataFolder, database + ".db"));
            }
            catch (SqliteException ex)
            {
                throw new SqlServerException(4060, "Cannot open database \"" + database + "\" requested by the login. The login failed. " + ex.Message, 11);
            }
        }

        private static SqliteConnection Open(string file)
        {
            SqliteConnection c = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = file,
                Pooling = false,
            }.ToString());
            c.Open();
            c.CreateFunction<string, string>("ss_objname", ObjectName, true);
            return c;
        }

        /// <summary>OBJECT_ID's argument: 'dbo.t', '[dbo].[t]' and 't' all name t.</summary>
        private static string ObjectName(string name)
        {
            if (name == null)
            {
                return null;
            }

            List<Token> tokens = TSqlRewriter.Tokenize(name);
            if (tokens.Count == 3 && tokens[0].IsName && string.Equals(tokens[0].Text, "dbo", StringComparison.OrdinalIgnoreCase)
                && tokens[1].IsSymbol(".") && tokens[2].IsName)
            {
                return tokens[2].Text;
            }

            return tokens.Count == 1 && tokens[0].IsName ? tokens[0].Text : name;
        }

        private StatementResult Run(StatementKind kind, List<Token> tokens, Dictionary<string, object> values)
        {
            List<string> tables = TSqlRewriter.Tables(tokens);
            Dictionary<string, object> bound = Bind(kind, tokens, tables, values);
            using (SqliteCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = TSqlRewriter.ToSql(tokens);
                foreach (KeyValuePair<string, object> p in bound)
                {
                    cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                }

                try
                {
                    switch (kind)
                    {
                        case StatementKind.Select:
                            return Read(cmd, tables);
                        case StatementKind.Insert:
                        case StatementKind.Update:
                        case StatementKind.Delete:
                            return new StatementResult { Count = cmd.ExecuteNonQuery(), HasCount = true };
                        default:
                            cmd.ExecuteNonQuery();
                            schema.Clear();
                            return new StatementResult();
                    }
                }
                catch (SqliteException ex)
                {
                    throw Translate(ex, kind, tokens);
                }
            }
        }

        /// <summary>
        /// The values to bind, by lower-case name: DATETIME parameters as stored text, and parameters compared
        /// with or written into a datetime or int column converted as SQL Server converts them.
        /// </summary>
        private Dictionary<string, object> Bind(StatementKind kind, List<Token> tokens, List<string> tables, Dictionary<string, object> values)
        {
            Dictionary<string, ColumnInfo> targets = new Dictionary<string, ColumnInfo>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < tokens.Count; i++)
            {
                if (tokens[i].Kind != TokenKind.Parameter || targets.ContainsKey(tokens[i].Text))
                {
                    continue;
                }

                ColumnInfo column = null;
                if (i >= 2 && IsComparison(tokens[i - 1]) && tokens[i - 2].IsName)
                {
                    column = FindColumn(tables, tokens[i - 2].Text);
                }
                else if (i + 2 < tokens.Count && IsComparison(tokens[i + 1]) && tokens[i + 2].IsName
                    && (i + 3 >= tokens.Count || !tokens[i + 3].IsSymbol("(")))
                {
                    column = FindColumn(tables, tokens[i + 2].Text);
                }

                if (column != null)
                {
                    targets[tokens[i].Text] = column;
                }
            }

            if (kind == StatementKind.Insert)
            {
                MapInsert(tokens, targets);
            }

            Dictionary<string, object> bound = new Dictionary<string, object>();
            foreach (Token t in tokens)
            {
                if (t.Kind != TokenKind.Parameter || bound.ContainsKey(t.Text.ToLowerInvariant()))
                {
                    continue;
                }

                object value;
                if (!values.TryGetValue(t.Text, out value))
                {
                    throw new SqlServerException(137, "Must declare the scalar variable \"" + t.Text + "\".", 15);
                }

                ColumnInfo target;
                bound[t.Text.ToLowerInvariant()] = targets.TryGetValue(t.Text, out target)
                    ? ConvertTo(value, target)
                    : (value is DateTime ? ((DateTime)value).ToString(DateTimeFormat, CultureInfo.InvariantCulture) : value);
            }

            return bound;
        }

        private static bool IsComparison(Token t)
        {
            return t.Kind == TokenKind.Symbol
                && (t.Text == "=" || t.Text == "<" || t.Text == ">" || t.Text == "<=" || t.Text == ">=" || t.Text == "<>" || t.Text == "!=");
        }

        /// <summary>INSERT INTO t (columns) VALUES (values): which column each parameter or literal goes into.</summary>
        private void MapInsert(List<Token> tokens, Dictionary<string, ColumnInfo> targets)
        {
            if (tokens.Count < 4 || !tokens[1].IsWord("INTO") || !tokens[2].IsName || !tokens[3].IsSymbol("("))
            {
                return;
            }

            string table = tokens[2].Text;
            int close = TSqlRewriter.MatchingParen(tokens, 3);
            List<List<Token>> names = TSqlRewriter.SplitCommas(tokens, 4, close);
            List<ColumnInfo> columns = new List<ColumnInfo>();
            foreach (List<Token> name in names)
            {
                ColumnInfo column = name.Count == 1 ? FindColumn(new List<string> { table }, name[0].Text) : null;
                if (column != null && column.Identity)
                {
                    throw new SqlServerException(544, "Cannot insert explicit value for identity column in table '" + table
                        + "' when IDENTITY_INSERT is set to OFF.");
                }

                columns.Add(column);
            }

            int i = close + 1;
            if (i >= tokens.Count || !tokens[i].IsWord("VALUES"))
            {
                return;
            }

            i++;
            while (i < tokens.Count && tokens[i].IsSymbol("("))
            {
                int end = TSqlRewriter.MatchingParen(tokens, i);
                List<List<Token>> row = TSqlRewriter.SplitCommas(tokens, i + 1, end);
                if (row.Count != columns.Count)
                {
                    throw new SqlServerException(213, "Column name or number of supplied values does not match table definition.");
                }

                int position = i + 1;
                for (int c = 0; c < row.Count; c++)
                {
                    if (row[c].Count == 1 && columns[c] != null)
                    {
                        Token value = row[c][0];
                        if (value.Kind == TokenKind.Parameter && !targets.ContainsKey(value.Text))
                        {
                            targets[value.Text] = columns[c];
                        }
                        else if (value.Kind == TokenKind.String && columns[c].SqlType == SqlType.DateTime)
                        {
                            tokens[position] = new Token(TokenKind.String, (string)ConvertTo(value.Text, columns[c]));
                        }
                    }

                    position += row[c].Count + 1;
                }

                i = end + 1;
                if (i < tokens.Count && tokens[i].IsSymbol(","))
                {
                    i++;
                }
            }
        }

        /// <summary>A value written into or compared with a column, converted as SQL Server converts it.</summary>
        private static object ConvertTo(object value, ColumnInfo column)
        {
            if (value is DateTime)
            {
                return ((DateTime)value).ToString(DateTimeFormat, CultureInfo.InvariantCulture);
            }

            string text = value as string;
            if (text == null)
            {
                return value;
            }

            switch (column.SqlType)
            {
                case SqlType.DateTime:
                    DateTime date;
                    if (!TryParseDateTime(text, out date))
                    {
                        throw new SqlServerException(241, "Conversion failed when converting date and/or time from character string.");
                    }

                    // Only the datetime lower bound is checked, and date, datetime2 and
                    // smalldatetime columns all map to DateTime, so a year before 1753 is refused
                    // for every one of them and smalldatetime takes dates outside 1900 to 2079;
                    // SQL Server accepts year 1 for date and datetime2 and refuses such
                    // smalldatetime values.
                    if (date.Year < 1753)
                    {
                        throw new SqlServerException(242, "The conversion of a nvarchar data type to a datetime data type resulted in an out-of-range value.");
                    }

                    // The stored value keeps its exact milliseconds, whereas SQL Server's datetime
                    // rounds them to steps of .000, .003 and .007.
                    return date.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                case SqlType.Int:
                case SqlType.BigInt:
                    string trimmed = text.Trim();
                    if (trimmed.Length == 0)
                    {
                        return 0L;
                    }

                    long number;
                    if (!long.TryParse(trimmed, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number))
                    {
                        throw new SqlServerException(245, "Conversion failed when converting the nvarchar value '" + text + "' to data type int.");
                    }

                    if (column.SqlType == SqlType.Int && (number < int.MinValue || number > int.MaxValue))
                    {
                        throw new SqlServerException(248, "The conversion of the nvarchar value '" + text + "' overflowed an int column.");
                    }

                    return number;
                default:
                    return value;
            }
        }

        /// <summary>Reads a date as SQL Server reads one: ISO forms, then the current culture, then the invariant one.</summary>
        internal static bool TryParseDateTime(string text, out DateTime value)
        {
            string s = text.Trim();
            if (s.Length == 0)
            {
                value = new DateTime(1900, 1, 1);
                return true;
            }

            string[] iso =
            {
                DateTimeFormat, "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd",
                "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyyMMdd HH:mm:ss.FFF",
            };
            return DateTime.TryParseExact(s, iso, CultureInfo.InvariantCulture, DateTimeStyles.None, out value)
                || DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out value)
                || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out value);
        }

        private StatementResult Read(SqliteCommand cmd, List<string> tables)
        {
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                StatementResult result = new StatementResult { HasCount = true };
                int n = reader.FieldCount;
                if (n == 0)
                {
                    return result;
                }

                DataTable info = reader.GetSchemaTable();
                List<object[]> raw = new List<object[]>();
                while (reader.Read())
                {
                    object[] row = new object[n];
                    for (int i = 0; i < n; i++)
                    {
                        row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    }

                    raw.Add(row);
                }

                result.Columns = new List<ResultColumn>();
                for (int i = 0; i < n; i++)
                {
                    DataRow column = info.Rows[i];
                    string name = reader.GetName(i);
                    bool expression = column["IsExpression"] is bool && (bool)column["IsExpression"];
                    SqlType type = ColumnType(column, name, expression, raw, i, tables);
                    if (expression && !IsAlias(cmd.CommandText, name))
                    {
                        // SQL Server leaves an expression without an alias unnamed
                        name = string.Empty;
                    }

                    result.Columns.Add(new ResultColumn(name, type));
                }

                foreach (object[] row in raw)
                {
                    for (int i = 0; i < n; i++)
                    {
                        row[i] = ToSqlValue(row[i], result.Columns[i].Type);
                    }

                    result.Rows.Add(row);
                }

                result.Count = raw.Count;
                return result;
            }
        }

        private static bool IsAlias(string sql, string name)
        {
            return sql.IndexOf(" AS " + TSqlRewriter.QuoteName(name), StringComparison.OrdinalIgnoreCase) >= 0
                || Regex.IsMatch(sql, @"\bAS\s+" + Regex.Escape(name) + @"(\s|,|$)", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// A result column's type: the declared type of a table column; for an expression, what its values
        /// are (count(*) and max(int column) are int even without rows).
        /// </summary>
        private SqlType ColumnType(DataRow info, string name, bool expression, List<object[]> rows, int ordinal, List<string> tables)
        {
            if (!expression)
            {
                ColumnInfo declared = FindColumn(new List<string> { Convert.ToString(info["BaseTableName"]) }, Convert.ToString(info["BaseColumnName"]));
                if (declared != null)
                {
                    return Widen(declared.SqlType, rows, ordinal);
                }
            }

            bool any = false;
            bool text = false;
            bool real = false;
            foreach (object[] row in rows)
            {
                object v = row[ordinal];
                if (v == null)
                {
                    continue;
                }

                any = true;
                text |= v is string || v is byte[];
                real |= v is double;
            }

            if (any)
            {
                return text ? SqlType.NVarChar : real ? SqlType.Float : Widen(SqlType.Int, rows, ordinal);
            }

            Match m = Regex.Match(name, "^(max|min)\\s*\\(\\s*\"?([^\"()]+?)\"?\\s*\\)$", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                ColumnInfo column = FindColumn(tables, m.Groups[2].Value);
                if (column != null)
                {
                    return column.SqlType;
                }
            }

            if (Regex.IsMatch(name, "^count\\s*\\(", RegexOptions.IgnoreCase))
            {
                return SqlType.Int;
            }

            // With no rows to look at, an expression other than count or max/min of a known column
            // is typed nvarchar here, whereas SQL Server derives the type from the expression
            // itself, so SELECT 1+1 with no rows is int there.
            return expression ? SqlType.NVarChar : MapDeclared(Convert.ToString(info["DataTypeName"]));
        }

        private static SqlType Widen(SqlType type, List<object[]> rows, int ordinal)
        {
            if (type != SqlType.Int)
            {
                return type;
            }

            foreach (object[] row in rows)
            {
                if (row[ordinal] is long && ((long)row[ordinal] < int.MinValue || (long)row[ordinal] > int.MaxValue))
                {
                    return SqlType.BigInt;
                }
            }

            return type;
        }

        /// <summary>The SQL Server type of a declared column type (int, nvarchar(50), datetime, text, ...).</summary>
        internal static SqlType MapDeclared(string declared)
        {
            string d = (declared ?? string.Empty).Replace(" ", string.Empty).ToLowerInvariant();
            int paren = d.IndexOf('(');
            string baseType = paren < 0 ? d : d.Substring(0, paren);
            switch (baseType)
            {
                case "int":
                case "integer":
                case "smallint":
                // smallint, tinyint and bit all become Int, so ConvertTo checks only the int
                // range: the string '70000' goes into a smallint column and '5' stays 5 in a bit
                // column, where SQL Server raises an overflow and stores 1 for any nonzero bit.
                case "tinyint":
                case "bit":
                    return SqlType.Int;
                case "bigint":
                    return SqlType.BigInt;
                case "float":
                case "real":
                case "double":
                // decimal, numeric and money come back as double here and so lose exactness, while
                // SQL Server returns them as decimal.
                case "decimal":
                case "numeric":
                case "money":
                    return SqlType.Float;
                case "datetime":
                case "datetime2":
                case "smalldatetime":
                case "date":
                    return SqlType.DateTime;
                case "text":
                case "ntext":
                    return SqlType.NVarCharMax;
                default:
                    long size;
                    // nvarchar(5000) is accepted and treated as nvarchar(max) here, while SQL
                    // Server refuses an nvarchar length above 4000.
                    if (paren >= 0 && long.TryParse(d.Substring(paren + 1).TrimEnd(')'), NumberStyles.None, CultureInfo.InvariantCulture, out size)
                        && size > 4000)
                    {
                        return SqlType.NVarCharMax;
                    }

                    return SqlType.NVarChar;
            }
        }

        private static object ToSqlValue(object value, SqlType type)
        {
            if (value == null)
            {
                return null;
            }

            try
            {
                switch (type)
                {
                    case SqlType.Int:
                        return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    case SqlType.BigInt:
                        return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    case SqlType.Float:
                        return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    case SqlType.DateTime:
                        DateTime date;
                        if (value is string && TryParseDateTime((string)value, out date))
                        {
                            return date;
                        }

                        throw new FormatException();
                    default:
                        if (value is double)
                        {
                            return ((double)value).ToString("R", CultureInfo.InvariantCulture);
                        }

                        // Binary values come back as Base64 text, whereas SQL Server returns
                        // varbinary columns as bytes.
                        return value is byte[] ? Convert.ToBase64String((byte[])value) : Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                if (type == SqlType.DateTime)
                {
                    throw new SqlServerException(241, "Conversion failed when converting date and/or time from character string.");
                }

                throw new SqlServerException(245, "Conversion failed when converting the nvarchar value '" + value + "' to data type int.");
            }
        }

        private ColumnInfo FindColumn(List<string> tables, string name)
        {
            foreach (string table in tables)
            {
                foreach (ColumnInfo column in Columns(table))
                {
                    if (string.Equals(column.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return column;
                    }
                }
            }

            return null;
        }

        /// <summary>A table's columns with their declared types (none for a missing table).</summary>
        private List<ColumnInfo> Columns(string table)
        {
            List<ColumnInfo> list;
            if (string.IsNullOrEmpty(table) || table.StartsWith("sqlite_", StringComparison.OrdinalIgnoreCase)
                || table.StartsWith("pragma_", StringComparison.OrdinalIgnoreCase))
            {
                return new List<ColumnInfo>();
            }

            if (schema.TryGetValue(table, out list))
            {
                return list;
            }

            list = new List<ColumnInfo>();
            using (SqliteCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = "SELECT name, type, pk FROM pragma_table_info($table)";
                cmd.Parameters.AddWithValue("$table", table);
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string type = reader.GetString(1);
                        list.Add(new ColumnInfo
                        {
                            Name = reader.GetString(0),
                            SqlType = MapDeclared(type),
                            Identity = string.Equals(type, "INTEGER", StringComparison.Ordinal) && reader.GetInt64(2) == 1,
                        });
                    }
                }
            }

            schema[table] = list;
            return list;
        }

        /// <summary>EXEC sp_rename 'table.column', 'new' (or 'table', 'new').</summary>
        private StatementResult RunExec(List<Token> tokens, Dictionary<string, object> values)
        {
            // Only sp_rename is run; every other procedure, including existing system ones, gets
            // error 2812, while SQL Server runs any procedure that exists.
            if (tokens.Count < 2 || !tokens[1].IsName || !string.Equals(tokens[1].Text, "sp_rename", StringComparison.OrdinalIgnoreCase))
            {
                string name = tokens.Count > 1 ? tokens[1].Text : string.Empty;
                throw new SqlServerException(2812, "Could not find stored procedure '" + name + "'.");
            }

            List<List<Token>> args = TSqlRewriter.SplitCommas(tokens, 2, tokens.Count);
            if (args.Count < 2 || args.Count > 3)
            {
                // Fewer than two arguments also get this too-many-arguments message, while SQL
                // Server reports that the @newname parameter was not supplied.
                throw new SqlServerException(8144, "Procedure or function sp_rename has too many arguments specified.");
            }

            // A third argument (@objtype) is accepted but never read, so the kind of rename comes
            // only from the parts of the name; SQL Server uses @objtype to choose what it renames.
            string objname = Argument(args[0], values);
            string newname = Argument(args[1], values);
            List<Token> parts = objname == null ? new List<Token>() : TSqlRewriter.Tokenize(objname);
            List<string> names = new List<string>();
            for (int i = 0; i < parts.Count; i++)
            {
                if (i % 2 == 0 ? !parts[i].IsName : !parts[i].IsSymbol("."))
                {
                    names.Clear();
                    break;
                }

                if (i % 2 == 0)
                {
                    names.Add(parts[i].Text);
                }
            }

            if (names.Count > 1 && string.Equals(names[0], "dbo", StringComparison.OrdinalIgnoreCase) && Columns(names[1]).Count > 0)
            {
                names.RemoveAt(0);
            }

            string sql;
            if (names.Count == 2 && FindColumn(new List<string> { names[0] }, names[1]) != null && !string.IsNullOrEmpty(newname))
            {
                sql = "ALTER TABLE " + TSqlRewriter.QuoteName(names[0]) + " RENAME COLUMN " + TSqlRewriter.QuoteName(names[1])
                    + " TO " + TSqlRewriter.QuoteName(newname);
            }
            else if (names.Count == 1 && Columns(names[0]).Count > 0 && !string.IsNullOrEmpty(newname))
            {
                sql = "ALTER TABLE " + TSqlRewriter.QuoteName(names[0]) + " RENAME TO " + TSqlRewriter.QuoteName(newname);
            }
            else
            {
                throw new SqlServerException(15248, "Either the parameter @objname is ambiguous or the claimed @objtype (COLUMN) is wrong.", 11);
            }

            using (SqliteCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = sql;
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (SqliteException ex)
                {
                    if (ex.Message.Contains("duplicate column name") || ex.Message.Contains("already"))
                    {
                        throw new SqlServerException(15335, "Error: The new name '" + newname + "' is already in use as a COLUMN name and would cause a duplicate that is not permitted.", 11);
                    }

                    throw Translate(ex, StatementKind.AlterTable, tokens);
                }
            }

            schema.Clear();
            return new StatementResult();
        }

        private static string Argument(List<Token> arg, Dictionary<string, object> values)
        {
            if (arg.Count != 1)
            {
                throw new SqlServerException(102, "Incorrect syntax near 'sp_rename'.");
            }

            if (arg[0].Kind == TokenKind.Parameter)
            {
                object value;
                if (!values.TryGetValue(arg[0].Text, out value))
                {
                    throw new SqlServerException(137, "Must declare the scalar variable \"" + arg[0].Text + "\".", 15);
                }

                return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            return arg[0].Text;
        }

        /// <summary>BACKUP DATABASE name TO DISK = path: a copy of that database's file at path.</summary>
        private StatementResult RunBackup(List<Token> tokens, Dictionary<string, object> values)
        {
            if (tokens.Count != 7 || !tokens[1].IsWord("DATABASE") || !tokens[3].IsWord("TO") || !tokens[4].IsWord("DISK") || !tokens[5].IsSymbol("="))
            {
                throw TSqlRewriter.Unsupported("BACKUP", tokens);
            }

            string name = Argument(new List<Token> { tokens[2] }, values);
            string path = Argument(new List<Token> { tokens[6] }, values);
            string file = Path.Combine(dataFolder, name + ".db");
            bool current = string.Equals(name, Database, StringComparison.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(name) || (!current && !File.Exists(file)))
            {
                throw new SqlServerException(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            }

            string folder = string.IsNullOrEmpty(path) ? null : Path.GetDirectoryName(Path.GetFullPath(path));
            if (folder == null || !Directory.Exists(folder))
            {
                throw new SqlServerException(3201, "Cannot open backup device '" + path
                    + "'. Operating system error 3(The system cannot find the path specified.). BACKUP DATABASE is terminating abnormally.");
            }

            SqliteConnection source = current ? connection : Open(file);
            try
            {
                // The copy is a SQLite database file at the path as resolved against this
                // process's working directory, not a SQL Server backup set; SQL Server writes its
                // own backup format and resolves a relative path against its default backup
                // folder.
                using (SqliteConnection target = Open(path))
                {
                    source.BackupDatabase(target);
                }
            }
            catch (SqliteException ex)
            {
                throw new SqlServerException(3201, "Cannot open backup device '" + path + "'. " + ex.Message + " BACKUP DATABASE is terminating abnormally.");
            }
            finally
            {
                if (!current)
                {
                    source.Dispose();
                }
            }

            return new StatementResult();
        }

        /// <summary>A SQLite error as the SQL Server error a client would get.</summary>
        private SqlServerException Translate(SqliteException ex, StatementKind kind, List<Token> tokens)
        {
            string m = ex.Message;
            Match quoted = Regex.Match(m, "^SQLite Error \\d+: '(.*)'\\.?$", RegexOptions.Singleline);
            if (quoted.Success)
            {
                m = quoted.Groups[1].Value;
            }

            string table = tokens.Count > 2 ? tokens[2].Text : string.Empty;
            Match match;
            if ((match = Regex.Match(m, "^no such table: (.*)$")).Success || (match = Regex.Match(m, "^unknown database (.+)$")).Success)
            {
                string name = match.Groups[1].Value;
                if (kind == StatementKind.DropTable)
                {
                    return new SqlServerException(3701, "Cannot drop the table '" + name + "', because it does not exist or you do not have permission.", 11);
                }

                return new SqlServerException(208, "Invalid object name '" + name + "'.");
            }

            if ((match = Regex.Match(m, "^no such column: \"?(.+?)\"?$")).Success)
            {
                string name = match.Groups[1].Value;
                if (kind == StatementKind.AlterTable)
                {
                    return new SqlServerException(4924, "ALTER TABLE DROP COLUMN failed because column '" + name + "' does not exist in table '" + table + "'.");
                }

                return new SqlServerException(207, "Invalid column name '" + name + "'.");
            }

            if ((match = Regex.Match(m, "^table \"?(.+?)\"? already exists$")).Success)
            {
                return new SqlServerException(2714, "There is already an object named '" + match.Groups[1].Value + "' in the database.");
            }

            if ((match = Regex.Match(m, "^UNIQUE constraint failed: ([^.]+)\\.")).Success)
            {
                // Every UNIQUE failure is reported as a primary key violation named PK_ plus the
                // table, while SQL Server names the actual constraint and reports a unique
                // constraint as a UNIQUE KEY violation.
                return new SqlServerException(2627, "Violation of PRIMARY KEY constraint 'PK_" + match.Groups[1].Value
                    + "'. Cannot insert duplicate key in object 'dbo." + match.Groups[1].Value + "'.", 14);
            }

            if ((match = Regex.Match(m, "^NOT NULL constraint failed: ([^.]+)\\.(.+)$")).Success)
            {
                return new SqlServerException(515, "Cannot insert the value NULL into column '" + match.Groups[2].Value + "', table '" + Database
                    + ".dbo." + match.Groups[1].Value + "'; column does not allow nulls. " + (kind == StatementKind.Update ? "UPDATE" : "INSERT") + " fails.");
            }

            if (m.StartsWith("CHECK constraint failed", StringComparison.Ordinal))
            {
                // A failed CHECK becomes error 8152 (truncation) here, while SQL Server reports a
                // CHECK constraint violation as error 547.
                return new SqlServerException(8152, "String or binary data would be truncated.");
            }

            if ((match = Regex.Match(m, "^near \"(.*)\": syntax error$")).Success)
            {
                return new SqlServerException(102, "Incorrect syntax near '" + match.Groups[1].Value + "'.", 15);
            }

            if ((match = Regex.Match(m, "^no such function: (.+)$")).Success)
            {
                return new SqlServerException(195, "'" + match.Groups[1].Value + "' is not a recognized built-in function name.", 15);
            }

            if ((match = Regex.Match(m, "^duplicate column name: (.+)$")).Success)
            {
                return new SqlServerException(2705, "Column names in each table must be unique. Column name '" + match.Groups[1].Value
                    + "' in table '" + table + "' is specified more than once.");
            }

            if (m.Contains("values were supplied") || m.Contains("values for"))
            {
                return new SqlServerException(213, "Column name or number of supplied values does not match table definition.");
            }

            if (m.StartsWith("Cannot add a NOT NULL column", StringComparison.Ordinal))
            {
                return new SqlServerException(4901, "ALTER TABLE only allows columns to be added that can contain nulls, or have a DEFAULT definition specified. "
                    + "Table '" + table + "'.");
            }

            if (m.Contains("datatype mismatch"))
            {
                return new SqlServerException(245, "Conversion failed when converting the nvarchar value to data type int.");
            }

            if (ex.SqliteErrorCode == 5 || ex.SqliteErrorCode == 6)
            {
                return new SqlServerException(1222, "Lock request time out period exceeded.");
            }

            Console.Error.WriteLine("SqlServerStandIn: SQLite error " + ex.SqliteErrorCode + " (" + m + ") for: " + TSqlRewriter.ToSql(tokens));
            // Any other SQLite error becomes error 102 carrying SQLite's message, whereas SQL
            // Server would report the specific error.
            return new SqlServerException(102, "Incorrect syntax: " + m, 15);
        }

        private sealed class ColumnInfo
        {
            public string Name { get; set; }

            public SqlType SqlType { get; set; }

            public bool Identity { get; set; }
        }
    }
}
