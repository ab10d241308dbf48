// Part of the stand-in for Microsoft SQL Server (not the real server): the result sets, columns, rows and errors
// it sends back to the library.
using System;
using System.Collections.Generic;

namespace SqlServerStandIn
{
    /// <summary>The SQL Server types the stand-in sends back.</summary>
    public enum SqlType
    {
        Int,
        BigInt,
        Float,
        NVarChar,
        NVarCharMax,
        DateTime,
    }

    /// <summary>One column of a result set.</summary>
    public sealed class ResultColumn
    {
        public ResultColumn(string name, SqlType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }

        public SqlType Type { get; }
    }

    /// <summary>
    /// What one statement of a batch gives back: a result set (Columns not null) and/or a row count.
    /// Row values are int, long, double, string, DateTime or null, matching the column's SqlType.
    /// </summary>
    public sealed class StatementResult
    {
        public List<ResultColumn> Columns { get; set; }

        public List<object[]> Rows { get; } = new List<object[]>();

        /// <summary>Rows affected (or returned); sent with DONE_COUNT when HasCount is set.</summary>
        public long Count { get; set; }

        public bool HasCount { get; set; }
    }

    /// <summary>A parameter value of an RPC call: string, int, long, DateTime, double or null (NULL).</summary>
    public sealed class ParameterValue
    {
        public ParameterValue(string name, object value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>The name with its '@'.</summary>
        public string Name { get; }

        public object Value { get; }
    }

    /// <summary>An error that the client gets as an ERROR token (SqlException).</summary>
    public sealed class SqlServerException : Exception
    {
        public SqlServerException(int number, string message, byte errorClass = 16)
            : base(message)
        {
            Number = number;
            Class = errorClass;
        }

        public int Number { get; }

        public byte Class { get; }
    }
}
