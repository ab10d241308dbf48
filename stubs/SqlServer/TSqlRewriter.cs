// Part of the stand-in for Microsoft SQL Server (not the real server): rewrites the T-SQL that the built library
// sends into SQLite for SqlSession.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>The kinds of tokens of a T-SQL batch.</summary>
    internal enum TokenKind
    {
        Word,
        Identifier,
        String,
        Number,
        Parameter,
        Symbol,
    }

    /// <summary>
    /// One token. Text is the word, symbol or number as written, the name of a [quoted] or "quoted"
    /// identifier without its quotes, the content of a string literal, or a parameter's name with '@'.
    /// </summary>
    internal sealed class Token
    {
        public Token(TokenKind kind, string text)
        {
            Kind = kind;
            Text = text;
        }

        public TokenKind Kind { get; }

        public string Text { get; }

        public bool IsName
        {
            get { return Kind == TokenKind.Word || Kind == TokenKind.Identifier; }
        }

        public bool IsWord(string word)
        {
            return Kind == TokenKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsSymbol(string symbol)
        {
            return Kind == TokenKind.Symbol && Text == symbol;
        }

        /// <summary>The token as SQLite reads it.</summary>
        public string ToSqlite()
        {
            switch (Kind)
            {
                case TokenKind.Identifier:
                    return TSqlRewriter.QuoteName(Text);
                case TokenKind.String:
                    return "'" + Text.Replace("'", "''") + "'";
                case TokenKind.Parameter:
                    return Text.ToLowerInvariant();
                default:
                    return Text;
            }
        }
    }

    internal enum StatementKind
    {
        Unsupported,
        Select,
        Insert,
        Update,
        Delete,
        CreateTable,
        DropTable,
        AlterTable,
        Exec,
        Backup,
    }

    /// <summary>
    /// Turns the T-SQL that the library sends into SQLite: tokens, statements of a batch, brackets,
    /// N'' strings, TOP / OFFSET FETCH, CONVERT(..., 20), SCOPE_IDENTITY(), DB_NAME(), OBJECT_ID(),
    /// syscolumns, DELETE without FROM, CREATE TABLE and ALTER TABLE ADD column definitions.
    /// </summary>
    internal static class TSqlRewriter
    {
        private static readonly string[] StatementStarts =
        {
            "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER", "EXEC", "EXECUTE", "BACKUP",
        };

        public static string QuoteName(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        public static string ToSql(List<Token> tokens)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Token t in tokens)
            {
                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }

                sb.Append(t.ToSqlite());
            }

            return sb.ToString();
        }

        /// <summary>Splits a batch into statements: at ';' or where a new statement begins.</summary>
        public static List<List<Token>> Split(string sql)
        {
            List<List<Token>> statements = new List<List<Token>>();
            List<Token> current = new List<Token>();
            int depth = 0;
            foreach (Token t in Tokenize(sql))
            {
                if (depth == 0 && t.IsSymbol(";"))
                {
                    if (current.Count > 0)
                    {
                        statements.Add(current);
                        current = new List<Token>();
                    }

                    continue;
                }

                if (depth == 0 && current.Count > 0 && StartsStatement(t, current))
                {
                    statements.Add(current);
                    current = new List<Token>();
                }

                if (t.IsSymbol("("))
                {
                    depth++;
                }
                else if (t.IsSymbol(")"))
                {
                    depth--;
                }

                current.Add(t);
            }

            if (current.Count > 0)
            {
                statements.Add(current);
            }

            return statements;
        }

        private static bool StartsStatement(Token t, List<Token> current)
        {
            if (t.Kind != TokenKind.Word)
            {
                return false;
            }

            foreach (string word in StatementStarts)
            {
                if (t.IsWord(word))
                {
                    // ALTER TABLE t DROP COLUMN c is one statement
                    return !(t.IsWord("DROP") && current[0].IsWord("ALTER"));
                }
            }

            if (!t.IsWord("SELECT"))
            {
                return false;
            }

            Token previous = current[current.Count - 1];
            if (previous.IsWord("UNION") || previous.IsWord("ALL") || previous.IsWord("EXCEPT") || previous.IsWord("INTERSECT"))
            {
                return false;
            }

            // INSERT INTO t (...) SELECT ... is one statement
            if (current[0].IsWord("INSERT"))
            {
                foreach (Token c in current)
                {
                    if (c.IsWord("VALUES"))
                    {
                        return true;
                    }
                }

                return false;
            }

            return true;
        }

        public static List<Token> Tokenize(string sql)
        {
            List<Token> tokens = new List<Token>();
            int i = 0;
            int n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '-' && i + 1 < n && sql[i + 1] == '-')
                {
                    while (i < n && sql[i] != '\n')
                    {
                        i++;
                    }
                }
                else if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    if (end < 0)
                    {
                        throw new SqlServerException(113, "Missing end comment mark '*/'.");
                    }

                    i = end + 2;
                }
                else if (c == '[')
                {
                    tokens.Add(new Token(TokenKind.Identifier, ReadQuoted(sql, ref i, ']')));
                }
                else if (c == '"')
                {
                    tokens.Add(new Token(TokenKind.Identifier, ReadQuoted(sql, ref i, '"')));
                }
                else if (c == '\'')
                {
                    tokens.Add(new Token(TokenKind.String, ReadQuoted(sql, ref i, '\'')));
                }
                else if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'')
                {
                    i++;
                    tokens.Add(new Token(TokenKind.String, ReadQuoted(sql, ref i, '\'')));
                }
                else if (c == '@' && i + 1 < n && IsNameChar(sql[i + 1]))
                {
                    int start = i;
                    i++;
                    while (i < n && IsNameChar(sql[i]))
                    {
                        i++;
                    }

                    tokens.Add(new Token(TokenKind.Parameter, sql.Substring(start, i - start)));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    // A number is only digits and dots in this stub, so 1e5 becomes the number 1
                    // followed by the word e5, and 1.2.3 is one token; SQL Server reads 1e5 as a
                    // float literal and rejects 1.2.3.
                    int start = i;
                    while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.'))
                    {
                        i++;
                    }

                    tokens.Add(new Token(TokenKind.Number, sql.Substring(start, i - start)));
                }
                else if (IsNameStart(c))
                {
                    int start = i;
                    while (i < n && IsNameChar(sql[i]))
                    {
                        i++;
                    }

                    tokens.Add(new Token(TokenKind.Word, sql.Substring(start, i - start)));
                }
                else
                {
                    string two = i + 1 < n ? sql.Substring(i, 2) : string.Empty;
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>")
                    {
                        tokens.Add(new Token(TokenKind.Symbol, two));
                        i += 2;
                    }
                    else
                    {
                        tokens.Add(new Token(TokenKind.Symbol, c.ToString()));
                        i++;
                    }
                }
            }

            return tokens;
        }

        private static string ReadQuoted(string sql, ref int i, char close)
        {
            int start = i;
            StringBuilder sb = new StringBuilder();
            i++;
            while (i < sql.Length)
            {
                if (sql[i] == close)
                {
                    if (i + 1 < sql.Length && sql[i + 1] == close)
                    {
                        sb.Append(close);
                        i += 2;
                        continue;
                    }

                    i++;
                    return sb.ToString();
                }

                sb.Append(sql[i]);
                i++;
            }

            throw new SqlServerException(105, "Unclosed quotation mark after the character string '" + sql.Substring(start + 1) + "'.");
        }

        private static bool IsNameStart(char c)
        {
            return char.IsLetter(c) || c == '_' || c == '#' || c > 127;
        }

        private static bool IsNameChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$' || c == '@' || c > 127;
        }

        public static StatementKind KindOf(List<Token> tokens)
        {
            Token first = tokens[0];
            Token second = tokens.Count > 1 ? tokens[1] : null;
            if (first.IsWord("SELECT"))
            {
                return StatementKind.Select;
            }

            if (first.IsWord("INSERT"))
            {
                return StatementKind.Insert;
            }

            if (first.IsWord("UPDATE"))
            {
                return StatementKind.Update;
            }

            if (first.IsWord("DELETE"))
            {
                return StatementKind.Delete;
            }

            if (first.IsWord("EXEC") || first.IsWord("EXECUTE"))
            {
                return StatementKind.Exec;
            }

            if (first.IsWord("BACKUP"))
            {
                return StatementKind.Backup;
            }

            if (second != null && second.IsWord("TABLE"))
            {
                if (first.IsWord("CREATE"))
                {
                    return StatementKind.CreateTable;
                }

                if (first.IsWord("DROP"))
                {
                    return StatementKind.DropTable;
                }

                if (first.IsWord("ALTER"))
                {
                    return StatementKind.AlterTable;
                }
            }

            return StatementKind.Unsupported;
        }

        /// <summary>Rewrites one statement (not EXEC or BACKUP) into SQLite tokens.</summary>
        /// <param name="tokens">The statement's tokens.</param>
        /// <param name="kind">Its kind.</param>
        /// <param name="database">The session's database, for DB_NAME().</param>
        /// <param name="hasInsert">Whether an INSERT ran earlier in the batch, for SCOPE_IDENTITY().</param>
        public static List<Token> Rewrite(List<Token> tokens, StatementKind kind, string database, bool hasInsert)
        {
            List<Token> list = new List<Token>(tokens);
            DropSchema(list);
            RewriteFunctions(list, database, hasInsert);
            RewriteTop(list);
            RewriteOffsetFetch(list);
            switch (kind)
            {
                case StatementKind.Delete:
                    if (list.Count > 1 && !list[1].IsWord("FROM"))
                    {
                        list.Insert(1, Word("FROM"));
                    }

                    break;
                case StatementKind.CreateTable:
                    list = RewriteCreateTable(list);
                    break;
                case StatementKind.AlterTable:
                    list = RewriteAlterTable(list);
                    break;
            }

            return list;
        }

        /// <summary>The tables a statement names (after FROM, JOIN, INTO, UPDATE, TABLE).</summary>
        public static List<string> Tables(List<Token> tokens)
        {
            List<string> tables = new List<string>();
            for (int i = 0; i + 1 < tokens.Count; i++)
            {
                Token t = tokens[i];
                if (t.IsWord("FROM") || t.IsWord("JOIN") || t.IsWord("INTO") || t.IsWord("UPDATE") || t.IsWord("TABLE"))
                {
                    int j = i + 1;
                    while (j + 2 < tokens.Count && tokens[j].IsName && tokens[j + 1].IsSymbol("."))
                    {
                        j += 2;
                    }

                    if (tokens[j].IsName)
                    {
                        tables.Add(tokens[j].Text);
                    }
                }
            }

            return tables;
        }

        public static int MatchingParen(List<Token> tokens, int open)
        {
            int depth = 0;
            for (int i = open; i < tokens.Count; i++)
            {
                if (tokens[i].IsSymbol("("))
                {
                    depth++;
                }
                else if (tokens[i].IsSymbol(")"))
                {
                    depth--;
                    if (depth == 0)
                    {
                        return i;
                    }
                }
            }

            throw new SqlServerException(102, "Incorrect syntax near '" + tokens[tokens.Count - 1].Text + "'.");
        }

        /// <summary>Splits tokens[start, end) at commas outside parentheses.</summary>
        public static List<List<Token>> SplitCommas(List<Token> tokens, int start, int end)
        {
            List<List<Token>> parts = new List<List<Token>>();
            List<Token> current = new List<Token>();
            int depth = 0;
            for (int i = start; i < end; i++)
            {
                Token t = tokens[i];
                if (t.IsSymbol("("))
                {
                    depth++;
                }
                else if (t.IsSymbol(")"))
                {
                    depth--;
                }
                else if (depth == 0 && t.IsSymbol(","))
                {
                    parts.Add(current);
                    current = new List<Token>();
                    continue;
                }

                current.Add(t);
            }

            parts.Add(current);
            return parts;
        }

        private static Token Word(string text)
        {
            return new Token(TokenKind.Word, text);
        }

        private static Token Symbol(string text)
        {
            return new Token(TokenKind.Symbol, text);
        }

        private static List<Token> Words(string sql)
        {
            return Tokenize(sql);
        }

        /// <summary>[dbo].[t] and dbo.t name t: the stand-in keeps every table in dbo.</summary>
        private static void DropSchema(List<Token> list)
        {
            for (int i = 0; i + 2 < list.Count; i++)
            {
                if (list[i].IsName && string.Equals(list[i].Text, "dbo", StringComparison.OrdinalIgnoreCase)
                    && list[i + 1].IsSymbol(".") && list[i + 2].IsName && (i == 0 || !list[i - 1].IsSymbol(".")))
                {
                    list.RemoveRange(i, 2);
                }
            }
        }

        private static void RewriteFunctions(List<Token> list, string database, bool hasInsert)
        {
            for (int i = 0; i < list.Count; i++)
            {
                Token t = list[i];
                bool call = t.Kind == TokenKind.Word && i + 1 < list.Count && list[i + 1].IsSymbol("(");
                if (call && t.IsWord("isnull"))
                {
                    // SQLite's ifnull gives whichever argument is not null, with that argument's
                    // type. SQL Server's ISNULL gives the type of its first argument, so a longer
                    // replacement is cut to the first argument's length there but not here.
                    list[i] = Word("ifnull");
                }
                else if (call && t.IsWord("len"))
                {
                    // SQLite's length counts trailing spaces, so length('ab  ') is 4. SQL Server's
                    // LEN ignores them and gives 2.
                    list[i] = Word("length");
                }
                else if (call && t.IsWord("CONVERT"))
                {
                    int close = MatchingParen(list, i + 1);
                    List<List<Token>> args = SplitCommas(list, i + 2, close);
                    // Only the type name is read and any (n) after it is ignored, so
                    // CONVERT(varchar(10), d, 120) still gives all 19 characters here. SQL Server
                    // cuts the result to 10, leaving only the date.
                    string type = args[0].Count > 0 ? args[0][0].Text.ToLowerInvariant() : string.Empty;
                    bool text = type == "varchar" || type == "nvarchar" || type == "char" || type == "nchar";
                    if (args.Count != 3 || !text || (args[2].Count != 1 || (args[2][0].Text != "20" && args[2][0].Text != "120")))
                    {
                        throw Unsupported("CONVERT", list);
                    }

                    // yyyy-mm-dd hh:mi:ss of the stored 'yyyy-MM-dd HH:mm:ss.fff'
                    List<Token> replacement = new List<Token> { Word("substr"), Symbol("(") };
                    replacement.AddRange(args[1]);
                    replacement.AddRange(Words(", 1, 19)"));
                    list.RemoveRange(i, close - i + 1);
                    list.InsertRange(i, replacement);
                }
                else if (call && t.IsWord("SCOPE_IDENTITY") && i + 2 < list.Count && list[i + 2].IsSymbol(")"))
                {
                    list.RemoveRange(i, 3);
                    // last_insert_rowid() gives the rowid of the connection's latest insert into
                    // any rowid table, from any scope. SQL Server's SCOPE_IDENTITY gives only the
                    // last identity value inserted in the current scope, and NULL when that scope
                    // inserted no identity value.
                    list.InsertRange(i, hasInsert ? Words("last_insert_rowid()") : Words("NULL"));
                }
                else if (call && t.IsWord("DB_NAME") && i + 2 < list.Count && list[i + 2].IsSymbol(")"))
                {
                    list.RemoveRange(i, 3);
                    list.Insert(i, new Token(TokenKind.String, database));
                }
                else if (call && t.IsWord("OBJECT_ID"))
                {
                    int close = MatchingParen(list, i + 1);
                    List<Token> arg = list.GetRange(i + 2, close - i - 2);
                    // Only tables listed in sqlite_master are found here, with their names
                    // compared without regard to case. SQL Server's OBJECT_ID also finds views,
                    // procedures and other objects.
                    List<Token> replacement = Words(
                        "(SELECT rowid FROM sqlite_master WHERE type = 'table' AND name = ss_objname(");
                    replacement.AddRange(arg);
                    replacement.AddRange(Words(") COLLATE NOCASE)"));
                    list.RemoveRange(i, close - i + 1);
                    list.InsertRange(i, replacement);
                    i += replacement.Count - 1;
                }
                else if (t.IsName && string.Equals(t.Text, "syscolumns", StringComparison.OrdinalIgnoreCase)
                    && i > 0 && (list[i - 1].IsWord("FROM") || list[i - 1].IsWord("JOIN")))
                {
                    // This syscolumns has only the id, name, isnullable and colid columns, and id
                    // is the sqlite_master rowid, the same number the OBJECT_ID rewrite gives. SQL
                    // Server's syscolumns view has many more columns.
                    List<Token> replacement = Words(
                        "(SELECT m.rowid AS id, p.name AS name, CASE WHEN p.\"notnull\" = 0 THEN 1 ELSE 0 END AS isnullable, "
                        + "p.cid + 1 AS colid FROM sqlite_master m JOIN pragma_table_info(m.name) p "
                        + "WHERE m.type = 'table' AND m.name NOT LIKE 'sqlite%') AS syscolumns");
                    list.RemoveAt(i);
                    list.InsertRange(i, replacement);
                    i += replacement.Count - 1;
                }
            }
        }

        /// <summary>SELECT [DISTINCT] TOP n ... becomes SELECT [DISTINCT] ... LIMIT n at the end of that SELECT.</summary>
        private static void RewriteTop(List<Token> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (!list[i].IsWord("SELECT"))
                {
                    continue;
                }

                int j = i + 1;
                if (j < list.Count && (list[j].IsWord("DISTINCT") || list[j].IsWord("ALL")))
                {
                    j++;
                }

                if (j >= list.Count || !list[j].IsWord("TOP"))
                {
                    continue;
                }

                List<Token> count;
                int end;
                Token next = j + 1 < list.Count ? list[j + 1] : null;
                if (next != null && next.Kind == TokenKind.Number)
                {
                    if (next.Text.Contains('.'))
                    {
                        throw TopCountError();
                    }

                    count = new List<Token> { next };
                    end = j + 2;
                }
                else if (next != null && next.IsSymbol("("))
                {
                    int close = MatchingParen(list, j + 1);
                    count = list.GetRange(j + 1, close - j);
                    end = close + 1;
                }
                else if (next != null && next.IsSymbol("-"))
                {
                    throw TopCountError();
                }
                else
                {
                    throw new SqlServerException(102, "Incorrect syntax near 'TOP'.");
                }

                if (end < list.Count && (list[end].IsWord("PERCENT") || list[end].IsWord("WITH")))
                {
                    throw Unsupported("TOP " + list[end].Text, list);
                }

                list.RemoveRange(j, end - j);

                // the end of this SELECT: the ')' that closes it, or the end of the statement
                int depth = 0;
                int k = i + 1;
                for (; k < list.Count; k++)
                {
                    if (list[k].IsSymbol("("))
                    {
                        depth++;
                    }
                    else if (list[k].IsSymbol(")"))
                    {
                        if (depth == 0)
                        {
                            break;
                        }

                        depth--;
                    }
                }

                list.Insert(k, Word("LIMIT"));
                list.InsertRange(k + 1, count);
            }
        }

        private static SqlServerException TopCountError()
        {
            return new SqlServerException(1060, "The number of rows provided for a TOP or FETCH clauses row count parameter must be an integer.");
        }

        /// <summary>OFFSET x ROWS [FETCH NEXT y ROWS ONLY] becomes LIMIT y OFFSET x.</summary>
        private static void RewriteOffsetFetch(List<Token> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (!list[i].IsWord("OFFSET"))
                {
                    continue;
                }

                int j = i + 1;
                long offset;
                // OFFSET and FETCH take only an integer literal, optionally with a minus sign, and
                // a missing ORDER BY goes unchecked. SQL Server also accepts variables and
                // expressions there, and it rejects OFFSET without ORDER BY.
                if (!ReadInteger(list, ref j, out offset) || j >= list.Count || !(list[j].IsWord("ROWS") || list[j].IsWord("ROW")))
                {
                    throw Unsupported("OFFSET", list);
                }

                j++;
                if (offset < 0)
                {
                    throw new SqlServerException(10742, "The offset specified in a OFFSET clause may not be negative.");
                }

                string limit = "-1";
                if (j < list.Count && list[j].IsWord("FETCH"))
                {
                    j++;
                    long fetch;
                    if (j >= list.Count || !(list[j].IsWord("NEXT") || list[j].IsWord("FIRST")))
                    {
                        throw new SqlServerException(102, "Incorrect syntax near 'FETCH'.");
                    }

                    j++;
                    if (!ReadInteger(list, ref j, out fetch) || j + 1 >= list.Count
                        || !(list[j].IsWord("ROWS") || list[j].IsWord("ROW")) || !list[j + 1].IsWord("ONLY"))
                    {
                        throw Unsupported("FETCH", list);
                    }

                    j += 2;
                    if (fetch <= 0)
                    {
                        throw new SqlServerException(10744, "The number of rows provided for a FETCH clause must be greater then zero.");
                    }

                    limit = fetch.ToString(CultureInfo.InvariantCulture);
                }

                List<Token> replacement = Words("LIMIT " + limit + " OFFSET " + offset.ToString(CultureInfo.InvariantCulture));
                list.RemoveRange(i, j - i);
                list.InsertRange(i, replacement);
                i += replacement.Count - 1;
            }
        }

        private static bool ReadInteger(List<Token> list, ref int j, out long value)
        {
            value = 0;
            bool negative = false;
            if (j < list.Count && list[j].IsSymbol("-"))
            {
                negative = true;
                j++;
            }

            if (j >= list.Count || list[j].Kind != TokenKind.Number
                || !long.TryParse(list[j].Text, NumberStyles.None, CultureInfo.InvariantCulture, out value))
            {
                return false;
            }

            j++;
            if (negative)
            {
                value = -value;
            }

            return true;
        }

        /// <summary>
        /// CREATE TABLE: IDENTITY → INTEGER PRIMARY KEY AUTOINCREMENT (another declared key → UNIQUE),
        /// declared type names kept, text columns COLLATE NOCASE (and no longer than their declared size).
        /// </summary>
        private static List<Token> RewriteCreateTable(List<Token> list)
        {
            int open = 2;
            while (open < list.Count && !list[open].IsSymbol("("))
            {
                open++;
            }

            if (open != 3 || open >= list.Count)
            {
                throw new SqlServerException(102, "Incorrect syntax near '" + list[Math.Min(3, list.Count - 1)].Text + "'.");
            }

            int close = MatchingParen(list, open);
            if (close != list.Count - 1)
            {
                throw Unsupported("CREATE TABLE ... " + list[close + 1].Text, list);
            }

            List<List<Token>> defs = SplitCommas(list, open + 1, close);
            bool hasIdentity = false;
            foreach (List<Token> def in defs)
            {
                foreach (Token t in def)
                {
                    hasIdentity |= t.IsWord("IDENTITY");
                }
            }

            List<Token> result = list.GetRange(0, open + 1);
            for (int d = 0; d < defs.Count; d++)
            {
                if (d > 0)
                {
                    result.Add(Symbol(","));
                }

                result.AddRange(RewriteColumn(defs[d], true, hasIdentity));
            }

            result.Add(Symbol(")"));
            return result;
        }

        /// <summary>ALTER TABLE t ADD column-definition → ALTER TABLE t ADD COLUMN ...; DROP COLUMN stays.</summary>
        private static List<Token> RewriteAlterTable(List<Token> list)
        {
            if (list.Count > 4 && list[3].IsWord("ADD"))
            {
                if (SplitCommas(list, 4, list.Count).Count > 1)
                {
                    throw Unsupported("ALTER TABLE ADD with several columns", list);
                }

                List<Token> result = list.GetRange(0, 4);
                result.Add(Word("COLUMN"));
                // SQLite's ADD COLUMN rejects PRIMARY KEY and UNIQUE columns, and NOT NULL columns
                // without a non-null default. SQL Server accepts these, although it allows NOT
                // NULL without a default only on an empty table.
                result.AddRange(RewriteColumn(list.GetRange(4, list.Count - 4), false, false));
                return result;
            }

            if (list.Count == 6 && list[3].IsWord("DROP") && list[4].IsWord("COLUMN") && list[5].IsName)
            {
                return list;
            }

            throw Unsupported("ALTER TABLE", list);
        }

        private static List<Token> RewriteColumn(List<Token> def, bool identityAllowed, bool keyAsUnique)
        {
            if (def.Count < 2 || !def[0].IsName)
            {
                throw Unsupported("column definition", def);
            }

            if (def[0].IsWord("CONSTRAINT") || def[0].IsWord("PRIMARY") || def[0].IsWord("UNIQUE")
                || def[0].IsWord("FOREIGN") || def[0].IsWord("CHECK"))
            {
                throw Unsupported("table constraint", def);
            }

            // the type: int, [int], nvarchar (50), [nvarchar](max)
            int i = 1;
            if (!def[i].IsName)
            {
                throw new SqlServerException(102, "Incorrect syntax near '" + def[i].Text + "'.");
            }

            string type = def[i].Text.ToLowerInvariant();
            i++;
            if (i < def.Count && def[i].IsSymbol("("))
            {
                int close = MatchingParen(def, i);
                StringBuilder size = new StringBuilder("(");
                for (int k = i + 1; k < close; k++)
                {
                    size.Append(def[k].IsWord("max") ? "2147483647" : def[k].Text);
                }

                type += size.Append(')').ToString();
                i = close + 1;
            }

            bool identity = false;
            bool notNull = false;
            bool key = false;
            bool unique = false;
            List<Token> rest = new List<Token>();
            while (i < def.Count)
            {
                Token t = def[i];
                if (t.IsWord("IDENTITY"))
                {
                    identity = true;
                    i++;
                    if (i < def.Count && def[i].IsSymbol("("))
                    {
                        // The seed and increment in IDENTITY(seed, increment) are skipped.
                        // AUTOINCREMENT always counts up by one from the table's largest rowid, so
                        // IDENTITY(100, 10) starts at 1 here, where SQL Server starts at 100 and
                        // steps by 10.
                        i = MatchingParen(def, i) + 1;
                    }
                }
                else if (t.IsWord("NOT") && i + 1 < def.Count && def[i + 1].IsWord("NULL"))
                {
                    notNull = true;
                    i += 2;
                }
                else if (t.IsWord("NULL"))
                {
                    notNull = false;
                    i++;
                }
                else if (t.IsWord("PRIMARY") && i + 1 < def.Count && def[i + 1].IsWord("KEY"))
                {
                    key = true;
                    i += 2;
                }
                else if (t.IsWord("UNIQUE"))
                {
                    unique = true;
                    i++;
                }
                else if (t.IsWord("CLUSTERED") || t.IsWord("NONCLUSTERED"))
                {
                    i++;
                }
                else
                {
                    rest.Add(t);
                    i++;
                }
            }

            List<Token> result = new List<Token> { def[0] };
            if (identity)
            {
                if (!identityAllowed)
                {
                    throw Unsupported("IDENTITY column added by ALTER TABLE", def);
                }

                result.AddRange(Words("INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL"));
                result.AddRange(rest);
                return result;
            }

            // SQLite stores the declared type name only as a type affinity. An int column here
            // still takes a value such as 'abc' as text, where SQL Server fails the conversion.
            result.Add(Word(type));
            if (notNull || key)
            {
                result.AddRange(Words("NOT NULL"));
            }

            if (key)
            {
                result.AddRange(keyAsUnique ? Words("UNIQUE") : Words("PRIMARY KEY"));
            }

            if (unique)
            {
                result.Add(Word("UNIQUE"));
            }

            string baseType = type.Split('(')[0];
            if (baseType == "char" || baseType == "varchar" || baseType == "nchar" || baseType == "nvarchar"
                || baseType == "text" || baseType == "ntext")
            {
                result.AddRange(Words("COLLATE NOCASE"));
                int size;
                if (type.Contains("(") && int.TryParse(type.Substring(baseType.Length + 1).TrimEnd(')'), out size) && size < 2147483647)
                {
                    // a longer value fails as in SQL Server (trailing spaces aside)
                    result.AddRange(Words("CHECK (length(rtrim("));
                    result.Add(def[0]);
                    result.AddRange(Words(")) <= " + size.ToString(CultureInfo.InvariantCulture) + ")"));
                }
            }

            result.AddRange(rest);
            return result;
        }

        public static SqlServerException Unsupported(string what, List<Token> tokens)
        {
            Console.Error.WriteLine("SqlServerStandIn: unsupported (" + what + "): " + ToSql(tokens));
            // This is error 102 with an extra sentence and a line on standard error, raised for
            // statements that SQL Server itself runs.
            return new SqlServerException(102, "Incorrect syntax near '" + what + "'. The stand-in does not support this statement.");
        }
    }
}
