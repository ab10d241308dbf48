// This is a stand-in for Microsoft SQL Server, not the real server: a small TDS server over SQLite for the
// library's tests and example. It speaks the part of the TDS protocol ([MS-TDS], TDS 7.4, no TLS) that
// System.Data.SqlClient uses: PRELOGIN, LOGIN7, SQL batches, RPC sp_executesql, local transactions and attention;
// the statements themselves are run by SqlSession.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>
    /// The TDS listener on 127.0.0.1: one thread and one SqlSession per client connection.
    /// </summary>
    public sealed class TdsServer : IDisposable
    {
        private readonly string dataFolder;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;
        private Thread acceptThread;
        private int lastSpid = 50;

        public TdsServer(string dataFolder)
        {
            this.dataFolder = dataFolder;
        }

        /// <summary>The port bound by Start.</summary>
        public int Port { get; private set; }

        /// <summary>Listens on 127.0.0.1:port (0 = a free port).</summary>
        public void Start(int port)
        {
            Directory.CreateDirectory(dataFolder);
            // Binds only the loopback address, unlike SQL Server, which can also accept
            // connections on other network interfaces.
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "TDS accept" };
            acceptThread.Start(listener);
        }

        /// <summary>Stops listening and closes every client connection.</summary>
        public void Stop()
        {
            TcpListener current = listener;
            listener = null;
            if (current == null)
            {
                return;
            }

            current.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients)
                {
                    client.Close();
                }

                clients.Clear();
            }

            acceptThread.Join();
        }

        public void Dispose()
        {
            Stop();
        }

        private void AcceptLoop(object state)
        {
            TcpListener current = (TcpListener)state;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = current.AcceptTcpClient();
                }
                catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
                {
                    return;
                }

                client.NoDelay = true;
                lock (clients)
                {
                    clients.Add(client);
                }

                Connection connection = new Connection(client.GetStream(), dataFolder, Interlocked.Increment(ref lastSpid));
                Thread thread = new Thread(() =>
                {
                    connection.Run();
                    lock (clients)
                    {
                        clients.Remove(client);
                    }

                    client.Close();
                });
                thread.IsBackground = true;
                thread.Name = "TDS connection";
                thread.Start();
            }
        }

        /// <summary>One client connection: reads request messages, answers with token streams.</summary>
        private sealed class Connection
        {
            // packet types and status bits (MS-TDS 2.2.3.1)
            private const byte SqlBatch = 0x01, Rpc = 0x03, TabularResult = 0x04, Attention = 0x06, TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;
            private const byte StatusEom = 0x01, StatusIgnore = 0x02, StatusReset = 0x08, StatusResetSkipTran = 0x10;

            // tokens (MS-TDS 2.2.7)
            private const byte ReturnStatusToken = 0x79, ColMetadataToken = 0x81, ErrorToken = 0xAA, LoginAckToken = 0xAD;
            private const byte RowToken = 0xD1, EnvChangeToken = 0xE3, DoneToken = 0xFD, DoneProcToken = 0xFE, DoneInProcToken = 0xFF;

            // DONE status bits, and the CurCmd of a SELECT (its count is not added to the rows affected)
            private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20, CurCmdSelect = 0xC1;

            // data types (MS-TDS 2.2.5.4)
            private const byte IntN = 0x26, FltN = 0x6D;
            private const byte DateTimeN = 0x6F, NVarChar = 0xE7;

            private const int ProcIdExecuteSql = 10, NVarCharMaxBytes = 8000;

            // LCID 0x0804 (Chinese, PRC), ignore case, kana and width, version 0, sort id 0: like Chinese_PRC_CI_AS
            private static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
            private static readonly DateTime SqlEpoch = new DateTime(1900, 1, 1);

            private readonly NetworkStream stream;
            private readonly string dataFolder;
            private readonly int spid;
            private int packetSize = 4096;
            private SqlSession session;
            private byte[] transactionDescriptor = new byte[8];
            private int transactionCount;
            private MemoryStream reply;
            private BinaryWriter writer;

            // the DONE of the last statement, written once it is known whether more follows
            private (ushort Status, ushort CurCmd, long Count)? pendingDone;

            public Connection(NetworkStream stream, string dataFolder, int spid)
            {
                this.stream = stream;
                this.dataFolder = dataFolder;
                this.spid = spid;
            }

            public void Run()
            {
                try
                {
                    while (true)
                    {
                        byte[] message = ReadMessage(out byte type, out byte status);
                        if (message == null)
                        {
                            return;
                        }

                        if ((status & (StatusReset | StatusResetSkipTran)) != 0)
                        {
                            session?.Reset((status & StatusReset) != 0);
                        }

                        if ((status & StatusIgnore) == 0)
                        {
                            Handle(type, message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // a closed socket ends the connection quietly
                    if (!(ex is IOException || ex is ObjectDisposedException))
                    {
                        Console.Error.WriteLine("TDS connection failed: " + ex);
                    }
                }
                finally
                {
                    session?.Dispose();
                }
            }

            private void Handle(byte type, byte[] message)
            {
                reply = new MemoryStream();
                writer = new BinaryWriter(reply, Encoding.Unicode);
                int nextPacketSize = packetSize;
                try
                {
                    switch (type)
                    {
                        case PreLogin:
                            // PRELOGIN always answers that encryption is not supported, so no TLS
                            // handshake follows. SQL Server can encrypt at least the login packet
                            // instead.
                            WritePreLogin();
                            break;
                        case Login7:
                            nextPacketSize = Login(message);
                            break;
                        case SqlBatch:
                            int headers = BitConverter.ToInt32(message, 0);
                            string sql = Encoding.Unicode.GetString(message, headers, message.Length - headers);
                            Execute(sql, new List<ParameterValue>(), false);
                            break;
                        case Rpc:
                            ExecuteRpc(message);
                            break;
                        case TransactionManager:
                            Transaction(message);
                            break;
                        case Attention:
                            // Messages are handled one at a time on this thread, so an attention
                            // is read only after the previous request has been fully answered. A
                            // running statement is therefore never cancelled, as SQL Server would
                            // cancel it; the reply is just a DONE with the attention bit.
                            WriteDone(DoneToken, DoneAttention, 0, 0);
                            break;
                        default:
                            throw new NotSupportedException("TDS packet type 0x" + type.ToString("X2"));
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("TDS request failed: " + ex);
                    reply.SetLength(0);
                    // Any failure outside a statement is reported as error 50000, class 16, with
                    // the exception text. SQL Server reports the specific error number for the
                    // problem.
                    WriteFailure(type == Rpc, 50000, 16, ex.Message);
                }

                writer.Flush();
                Send(reply.GetBuffer(), (int)reply.Length);
                packetSize = nextPacketSize;
            }

            private void WritePreLogin()
            {
                // VERSION 16.0.1000 sub-build 0, ENCRYPTION not supported, INSTOPT ok, THREADID, MARS off
                byte[][] options =
                {
                    new byte[] { 16, 0, 0x03, 0xE8, 0, 0 },
                    new byte[] { 0x02 },
                    new byte[] { 0x00 },
                    new byte[] { 0, 0, 0, 0 },
                    new byte[] { 0x00 },
                };
                int offset = options.Length * 5 + 1;
                for (int i = 0; i < options.Length; i++)
                {
                    writer.Write((byte)i);
                    WriteBigEndian((ushort)offset);
                    WriteBigEndian((ushort)options[i].Length);
                    offset += options[i].Length;
                }

                writer.Write((byte)0xFF);
                foreach (byte[] option in options)
                {
                    writer.Write(option);
                }
            }

            /// <summary>Answers LOGIN7; returns the packet size to use after this reply.</summary>
            private int Login(byte[] message)
            {
                // Only the packet size and the database are read from LOGIN7. The user name and
                // password are never checked, whereas SQL Server refuses a failed login with error
                // 18456.
                int requested = BitConverter.ToInt32(message, 8);
                int size = requested == 0 ? 4096 : Math.Clamp(requested, 512, 32767);

                // OffsetLength block: ibDatabase at 68, cchDatabase at 70
                int databaseOffset = BitConverter.ToUInt16(message, 68);
                int databaseChars = BitConverter.ToUInt16(message, 70);
                string database = Encoding.Unicode.GetString(message, databaseOffset, databaseChars * 2);
                if (database.Length == 0)
                {
                    database = "master";
                }

                session?.Dispose();
                session = new SqlSession(dataFolder, database);

                WriteEnvChange(1, database, "master");
                writer.Write(EnvChangeToken);
                writer.Write((ushort)(3 + Collation.Length));
                writer.Write((byte)7);
                writer.Write((byte)Collation.Length);
                writer.Write(Collation);
                writer.Write((byte)0);
                WriteEnvChange(4, size.ToString(CultureInfo.InvariantCulture), packetSize.ToString(CultureInfo.InvariantCulture));

                string program = "SQL Server stand-in";
                writer.Write(LoginAckToken);
                writer.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
                writer.Write((byte)1);
                // LOGINACK always claims TDS 7.4 and a fixed program name. There is none of the
                // version negotiation SQL Server does for clients that speak an older TDS version.
                writer.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                WriteBVarChar(program);
                writer.Write(new byte[] { 16, 0, 0x03, 0xE8 });
                WriteDone(DoneToken, 0, 0, 0);
                return size;
            }

            private void ExecuteRpc(byte[] message)
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(message));
                reader.BaseStream.Position = reader.ReadInt32();
                int nameLength = reader.ReadUInt16();
                string procedure = nameLength == 0xFFFF ? "#" + reader.ReadUInt16() : ReadChars(reader, nameLength);
                reader.ReadUInt16();

                List<string> names = new List<string>();
                List<byte> flags = new List<byte>();
                List<object> values = new List<object>();
                while (reader.BaseStream.Position < message.Length)
                {
                    names.Add(ReadChars(reader, reader.ReadByte()));
                    flags.Add(reader.ReadByte());
                    values.Add(ReadValue(reader));
                }

                string name = procedure.Replace("[", "").Replace("]", "");
                // Only sp_executesql is run, whether named or given as ProcID 10. Any other
                // procedure, such as sp_prepexec or a user procedure, gets error 2812 here, where
                // SQL Server would execute it.
                if (procedure != "#" + ProcIdExecuteSql
                    && !name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)
                    && !name.Equals("sys.sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    WriteFailure(true, 2812, 16, "Could not find stored procedure '" + procedure + "'.");
                    return;
                }

                string statement = values.Count > 0 ? values[0] as string : null;
                string declaration = values.Count > 1 ? values[1] as string : null;
                List<ParameterValue> parameters = new List<ParameterValue>();
                for (int i = 2; i < values.Count; i++)
                {
                    string parameter = names[i].StartsWith("@", StringComparison.Ordinal) ? names[i] : "@" + names[i];
                    if ((flags[i] & 0x02) != 0)
                    {
                        // fDefaultValue: a C# null in AddWithValue
                        string text = "The parameterized query '(" + declaration + ")" + statement + "' expects the parameter '"
                            + parameter + "', which was not supplied.";
                        WriteFailure(true, 8178, 16, text);
                        return;
                    }

                    parameters.Add(new ParameterValue(parameter, values[i]));
                }

                Execute(statement ?? "", parameters, true);
            }

            /// <summary>Runs a batch (DONE per statement) or the body of sp_executesql (DONEINPROC, DONEPROC).</summary>
            private void Execute(string sql, List<ParameterValue> parameters, bool rpc)
            {
                pendingDone = null;
                long mark = -1;
                try
                {
                    session.Execute(sql, parameters, result =>
                    {
                        FlushDone(rpc, true);
                        writer.Flush();
                        mark = reply.Length;
                        if (result.Columns != null && result.Columns.Count > 0)
                        {
                            WriteResultSet(result);
                        }

                        pendingDone = (result.HasCount ? DoneCount : (ushort)0, result.Columns != null ? CurCmdSelect : (ushort)0,
                            result.HasCount ? result.Count : 0);
                        mark = -1;
                    });
                }
                catch (Exception ex)
                {
                    SqlServerException error = ex as SqlServerException;
                    if (error == null)
                    {
                        Console.Error.WriteLine("Statement failed: " + ex);
                    }

                    // drop a half-written result set, keep the ones before it
                    writer.Flush();
                    if (mark >= 0)
                    {
                        reply.SetLength(mark);
                        reply.Position = mark;
                    }

                    FlushDone(rpc, true);
                    WriteFailure(rpc, error?.Number ?? 50000, error?.Class ?? 16, ex.Message);
                    return;
                }

                // a batch ends with a final DONE (also when it ran nothing), an RPC with RETURNSTATUS and DONEPROC
                pendingDone = pendingDone ?? (0, 0, 0);
                FlushDone(rpc, rpc);
                if (rpc)
                {
                    writer.Write(ReturnStatusToken);
                    writer.Write(0);
                    WriteDone(DoneProcToken, 0, 0, 0);
                }
            }

            private void FlushDone(bool rpc, bool more)
            {
                if (pendingDone is (ushort, ushort, long) done)
                {
                    WriteDone(rpc ? DoneInProcToken : DoneToken, (ushort)(done.Status | (more ? DoneMore : 0)), done.CurCmd, done.Count);
                    pendingDone = null;
                }
            }

            private void WriteResultSet(StatementResult result)
            {
                int count = result.Columns.Count;
                SqlType[] types = new SqlType[count];
                for (int i = 0; i < count; i++)
                {
                    types[i] = result.Columns[i].Type;
                }

                // a value that does not fit the column's wire type takes the wider one
                foreach (object[] row in result.Rows)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (types[i] == SqlType.NVarChar && row[i] is string text && text.Length * 2 > NVarCharMaxBytes)
                        {
                            types[i] = SqlType.NVarCharMax;
                        }
                        else if (types[i] == SqlType.Int && row[i] is long number && (number < int.MinValue || number > int.MaxValue))
                        {
                            types[i] = SqlType.BigInt;
                        }
                    }
                }

                writer.Write(ColMetadataToken);
                writer.Write((ushort)count);
                for (int i = 0; i < count; i++)
                {
                    writer.Write(0u);
                    writer.Write((ushort)0x0001);
                    if (types[i] == SqlType.NVarChar || types[i] == SqlType.NVarCharMax)
                    {
                        writer.Write(NVarChar);
                        writer.Write(types[i] == SqlType.NVarCharMax ? (ushort)0xFFFF : (ushort)NVarCharMaxBytes);
                        writer.Write(Collation);
                    }
                    else
                    {
                        writer.Write(types[i] == SqlType.Float ? FltN : types[i] == SqlType.DateTime ? DateTimeN : IntN);
                        writer.Write(types[i] == SqlType.Int ? (byte)4 : (byte)8);
                    }

                    WriteBVarChar(result.Columns[i].Name ?? "");
                }

                foreach (object[] row in result.Rows)
                {
                    writer.Write(RowToken);
                    for (int i = 0; i < count; i++)
                    {
                        WriteValue(types[i], row[i]);
                    }
                }
            }

            private void WriteValue(SqlType type, object value)
            {
                if (value == null || value is DBNull)
                {
                    if (type == SqlType.NVarCharMax)
                    {
                        writer.Write(ulong.MaxValue);
                    }
                    else if (type == SqlType.NVarChar)
                    {
                        writer.Write((ushort)0xFFFF);
                    }
                    else
                    {
                        writer.Write((byte)0);
                    }

                    return;
                }

                IFormatProvider invariant = CultureInfo.InvariantCulture;
                switch (type)
                {
                    case SqlType.Int:
                        writer.Write((byte)4);
                        writer.Write(Convert.ToInt32(value, invariant));
                        break;
                    case SqlType.BigInt:
                        writer.Write((byte)8);
                        writer.Write(Convert.ToInt64(value, invariant));
                        break;
                    case SqlType.Float:
                        writer.Write((byte)8);
                        writer.Write(Convert.ToDouble(value, invariant));
                        break;
                    case SqlType.DateTime:
                        // days since 1900-01-01, then 1/300 seconds since midnight
                        DateTime date = Convert.ToDateTime(value, invariant);
                        long ticks = (long)(date.TimeOfDay.Ticks / (double)TimeSpan.TicksPerMillisecond * 0.3 + 0.5);
                        int days = (date.Date - SqlEpoch).Days;
                        if (ticks >= 300L * 86400)
                        {
                            days++;
                            ticks = 0;
                        }

                        writer.Write((byte)8);
                        writer.Write(days);
                        writer.Write((uint)ticks);
                        break;
                    case SqlType.NVarCharMax:
                        byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, invariant));
                        writer.Write((ulong)text.Length);
                        if (text.Length > 0)
                        {
                            writer.Write((uint)text.Length);
                            writer.Write(text);
                        }

                        writer.Write(0u);
                        break;
                    default:
                        byte[] bytes = Encoding.Unicode.GetBytes(Convert.ToString(value, invariant));
                        writer.Write((ushort)bytes.Length);
                        writer.Write(bytes);
                        break;
                }
            }

            /// <summary>Reads one RPC parameter's TYPE_INFO and value (the types the library sends); NULL gives null.</summary>
            private static object ReadValue(BinaryReader reader)
            {
                byte type = reader.ReadByte();
                if (type == NVarChar)
                {
                    int maxLength = reader.ReadUInt16();
                    reader.ReadBytes(5);
                    byte[] text = maxLength == 0xFFFF ? ReadPlp(reader) : ReadUShortBytes(reader);
                    return text == null ? null : Encoding.Unicode.GetString(text);
                }

                // RPC parameters of any type other than nvarchar, intn and datetimen fail the
                // whole request. SQL Server accepts every TDS data type here.
                if (type != IntN && type != DateTimeN)
                {
                    throw new NotSupportedException("RPC parameter type 0x" + type.ToString("X2"));
                }

                reader.ReadByte();
                int length = reader.ReadByte();
                if (length == 0)
                {
                    return null;
                }

                if (type == IntN)
                {
                    return length == 1 ? (int)reader.ReadByte() : length == 2 ? (int)reader.ReadInt16()
                        : length == 4 ? reader.ReadInt32() : (object)reader.ReadInt64();
                }

                // datetime: days since 1900-01-01, 1/300 seconds since midnight
                DateTime day = SqlEpoch.AddDays(reader.ReadInt32());
                return day.AddMilliseconds((long)(reader.ReadUInt32() / 0.3 + 0.5));
            }

            private static string ReadChars(BinaryReader reader, int count)
            {
                return Encoding.Unicode.GetString(reader.ReadBytes(count * 2));
            }

            /// <summary>USHORT length then bytes; 0xFFFF is NULL.</summary>
            private static byte[] ReadUShortBytes(BinaryReader reader)
            {
                int length = reader.ReadUInt16();
                return length == 0xFFFF ? null : reader.ReadBytes(length);
            }

            /// <summary>PLP: ULONGLONG total length (all ones = NULL), chunks of ULONG length, a zero terminator.</summary>
            private static byte[] ReadPlp(BinaryReader reader)
            {
                if (reader.ReadUInt64() == ulong.MaxValue)
                {
                    return null;
                }

                MemoryStream value = new MemoryStream();
                for (int chunk = reader.ReadInt32(); chunk != 0; chunk = reader.ReadInt32())
                {
                    value.Write(reader.ReadBytes(chunk));
                }

                return value.ToArray();
            }

            /// <summary>
            /// Transaction manager request (ALL_HEADERS, then the request type): TM_BEGIN_XACT (5), TM_COMMIT_XACT (7)
            /// and TM_ROLLBACK_XACT (8), answered with the ENVCHANGE that hands out or ends the transaction descriptor.
            /// </summary>
            private void Transaction(byte[] message)
            {
                // Only begin, commit and rollback are handled. The isolation level and name
                // carried by TM_BEGIN_XACT are ignored. Savepoint, promote and
                // distributed-transaction requests, which SQL Server supports, throw
                // NotSupportedException.
                ushort request = BitConverter.ToUInt16(message, BitConverter.ToInt32(message, 0));
                byte[] none = new byte[0];
                switch (request)
                {
                    case 5:
                        session.Transaction("BEGIN");
                        transactionDescriptor = BitConverter.GetBytes(((long)spid << 32) + ++transactionCount);
                        WriteEnvChange(8, transactionDescriptor, none);
                        break;
                    case 7:
                    case 8:
                        session.Transaction(request == 7 ? "COMMIT" : "ROLLBACK");
                        WriteEnvChange((byte)(request == 7 ? 9 : 10), none, transactionDescriptor);
                        break;
                    default:
                        throw new NotSupportedException("transaction manager request " + request);
                }

                WriteDone(DoneToken, 0, 0, 0);
            }

            private void WriteDone(byte token, ushort status, ushort curCmd, long count)
            {
                writer.Write(token);
                writer.Write(status);
                writer.Write(curCmd);
                writer.Write(count);
            }

            /// <summary>ERROR (state 1, line 1, no procedure name), then the final DONE or DONEPROC with the error bit.</summary>
            private void WriteFailure(bool rpc, int number, byte errorClass, string message)
            {
                message = message.Length > 4000 ? message.Substring(0, 4000) : message;
                string server = Environment.MachineName;
                writer.Write(ErrorToken);
                writer.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
                writer.Write(number);
                writer.Write((byte)1);
                writer.Write(errorClass);
                writer.Write((ushort)message.Length);
                writer.Write(Encoding.Unicode.GetBytes(message));
                WriteBVarChar(server);
                WriteBVarChar("");
                writer.Write(1);
                WriteDone(rpc ? DoneProcToken : DoneToken, DoneError, 0, 0);
            }

            private void WriteEnvChange(byte type, string newValue, string oldValue)
            {
                writer.Write(EnvChangeToken);
                writer.Write((ushort)(1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2));
                writer.Write(type);
                WriteBVarChar(newValue);
                WriteBVarChar(oldValue);
            }

            private void WriteEnvChange(byte type, byte[] newValue, byte[] oldValue)
            {
                writer.Write(EnvChangeToken);
                writer.Write((ushort)(1 + 1 + newValue.Length + 1 + oldValue.Length));
                writer.Write(type);
                writer.Write((byte)newValue.Length);
                writer.Write(newValue);
                writer.Write((byte)oldValue.Length);
                writer.Write(oldValue);
            }

            private void WriteBVarChar(string value)
            {
                writer.Write((byte)value.Length);
                writer.Write(Encoding.Unicode.GetBytes(value));
            }

            private void WriteBigEndian(ushort value)
            {
                writer.Write((byte)(value >> 8));
                writer.Write((byte)value);
            }

            /// <summary>Reads packets up to end-of-message; null when the client has gone.</summary>
            private byte[] ReadMessage(out byte type, out byte status)
            {
                MemoryStream body = new MemoryStream();
                byte[] header = new byte[8];
                type = 0;
                status = 0;
                while (true)
                {
                    if (!ReadFully(header))
                    {
                        return null;
                    }

                    type = header[0];
                    status |= header[1];
                    byte[] data = new byte[((header[2] << 8) | header[3]) - 8];
                    if (!ReadFully(data))
                    {
                        return null;
                    }

                    body.Write(data, 0, data.Length);
                    if ((header[1] & StatusEom) != 0)
                    {
                        return body.ToArray();
                    }
                }
            }

            private bool ReadFully(byte[] buffer)
            {
                return stream.ReadAtLeast(buffer, buffer.Length, false) == buffer.Length;
            }

            /// <summary>Sends one reply message, split into packets of the negotiated size.</summary>
            private void Send(byte[] data, int length)
            {
                int offset = 0;
                byte packetId = 1;
                do
                {
                    int n = Math.Min(packetSize - 8, length - offset);
                    bool last = offset + n == length;
                    byte[] packet = new byte[n + 8];
                    packet[0] = TabularResult;
                    packet[1] = last ? StatusEom : (byte)0;
                    packet[2] = (byte)((n + 8) >> 8);
                    packet[3] = (byte)(n + 8);
                    packet[4] = (byte)(spid >> 8);
                    packet[5] = (byte)spid;
                    packet[6] = packetId++;
                    Buffer.BlockCopy(data, offset, packet, 8, n);
                    stream.Write(packet, 0, packet.Length);
                    offset += n;
                }
                while (offset < length);
            }
        }
    }
}
