using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// One client session: the database it is in (a SQLite file in the data folder) and the statements it runs.
    /// </summary>
    public sealed class SqlSession : IDisposable
    {
        private readonly string dataFolder;
        private readonly string loginDatabase;
        private SqliteConnection connection;

        public SqlSession(string dataFolder, string database)
        {
            this.dataFolder = dataFolder;
            loginDatabase = database;
            Use(database);
        }

        public string Database { get; private set; }

        /// <summary>Reset-connection: back to the login database.</summary>
        public void Reset()
        {
            Use(loginDatabase);
        }

        /// <summary>
        /// Runs a batch; hands each statement's result to emit as it is done, and throws SqlServerException
        /// on the first failing statement.
        /// </summary>
        public void Execute(string sql, IReadOnlyList<ParameterValue> parameters, Action<StatementResult> emit)
        {
            // placeholder: runs the text unchanged; the T-SQL rewriting replaces this
            using (SqliteCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = sql;
                foreach (ParameterValue p in parameters)
                {
                    cmd.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
                }

                try
                {
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        StatementResult result = new StatementResult { HasCount = true };
                        if (reader.FieldCount > 0)
                        {
                            result.Columns = new List<ResultColumn>();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                result.Columns.Add(new ResultColumn(reader.GetName(i), SqlType.NVarChar));
                            }

                            while (reader.Read())
                            {
                                object[] row = new object[reader.FieldCount];
                                for (int i = 0; i < row.Length; i++)
                                {
                                    row[i] = reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i));
                                }

                                result.Rows.Add(row);
                            }

                            result.Count = result.Rows.Count;
                        }
                        else
                        {
                            result.Count = reader.RecordsAffected;
                        }

                        emit(result);
                    }
                }
                catch (SqliteException ex)
                {
                    throw new SqlServerException(102, ex.Message);
                }
            }
        }

        public void Dispose()
        {
            connection?.Dispose();
        }

        private void Use(string database)
        {
            connection?.Dispose();
            Database = database;
            connection = new SqliteConnection("Data Source=" + Path.Combine(dataFolder, database + ".db"));
            connection.Open();
        }
    }
}
