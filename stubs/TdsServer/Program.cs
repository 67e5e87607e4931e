// Stand-in for SQL Server, for the tests and the example: a small TDS server on 127.0.0.1:1433 that
// accepts every login and runs each statement on one in-memory SQLite database per database name.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace TdsServer
{
    public static class Program
    {
        private static readonly Dictionary<string, SqliteConnection> Databases = new Dictionary<string, SqliteConnection>(StringComparer.OrdinalIgnoreCase);
        private static readonly ConcurrentDictionary<(SqliteConnection, string), string> Procedures = new ConcurrentDictionary<(SqliteConnection, string), string>();
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime Day0 = new DateTime(1900, 1, 1);

        public static void Main()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 1433);
            listener.Start();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)).Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                SqliteConnection db = null;
                try
                {
                    while (true)
                    {
                        byte type = ReadMessage(stream, out byte[] msg);
                        BinaryWriter w = new BinaryWriter(new MemoryStream());
                        // Batches and RPC calls run in SQLite's SQL dialect, one at a time per
                        // database under a lock, and any other request type gets a bare DONE
                        // without being acted on, whereas SQL Server runs T-SQL, serves sessions
                        // side by side and carries such requests out.
                        if (type == 0x12)
                            w.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 0x0F, 0x00, 0x07, 0xD0, 0, 0, 0x02 });
                        else if (type == 0x10)
                            db = Login(msg, w);
                        else if (type == 0x01)
                            lock (db) Run(db, Encoding.Unicode.GetString(msg, BitConverter.ToInt32(msg, 0), msg.Length - BitConverter.ToInt32(msg, 0)), new List<(string, object)>(), w, false);
                        else if (type == 0x03)
                            lock (db) Rpc(db, msg, w);
                        else
                            Done(w, 0xFD, 0x20, 0);
                        Send(stream, ((MemoryStream)w.BaseStream).ToArray());
                    }
                }
                catch (Exception)
                {
                    // The client closed the connection, or sent what this stand-in does not read.
                }
            }
        }

        private static byte ReadMessage(Stream stream, out byte[] message)
        {
            MemoryStream body = new MemoryStream();
            byte[] header = new byte[8];
            do
            {
                stream.ReadExactly(header);
                byte[] part = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(part);
                body.Write(part);
            } while ((header[1] & 0x01) == 0);
            message = body.ToArray();
            return header[0];
        }

        private static void Send(Stream stream, byte[] data)
        {
            int at = 0;
            do
            {
                int n = Math.Min(4096 - 8, data.Length - at);
                stream.Write(new byte[] { 0x04, (byte)(at + n == data.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, 0, 0 });
                stream.Write(data, at, n);
                at += n;
            } while (at < data.Length);
        }

        private static SqliteConnection Login(byte[] msg, BinaryWriter w)
        {
            string name = Encoding.Unicode.GetString(msg, BitConverter.ToUInt16(msg, 68), BitConverter.ToUInt16(msg, 70) * 2);
            SqliteConnection db;
            lock (Databases)
            {
                if (!Databases.TryGetValue(name, out db))
                {
                    db = new SqliteConnection("Data Source=:memory:");
                    db.Open();
                    // Here GETDATE returns text and sysobjects holds only id and name from
                    // sqlite_master, whereas in SQL Server GETDATE returns a datetime and
                    // sysobjects has further columns such as the object type.
                    db.CreateFunction("GETDATE", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                    new SqliteCommand("CREATE VIEW sysobjects AS SELECT rowid AS id, name FROM sqlite_master", db).ExecuteNonQuery();
                    Databases[name] = db;
                }
            }
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + name.Length * 2));
            w.Write((byte)1);
            BVarChar(w, name);
            w.Write((byte)0);
            w.Write(new byte[] { 0xE3, 8, 0, 7, 5 });
            w.Write(Collation);
            w.Write((byte)0);
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + 2 * "TdsServer".Length + 4));
            w.Write(new byte[] { 1, 0x74, 0, 0, 0x04 });
            BVarChar(w, "TdsServer");
            w.Write(new byte[] { 15, 0, 0, 0 });
            Done(w, 0xFD, 0, 0);
            return db;
        }

        private static void Rpc(SqliteConnection db, byte[] msg, BinaryWriter w)
        {
            int p = BitConverter.ToInt32(msg, 0);
            int nameLength = BitConverter.ToUInt16(msg, p);
            // 0xFFFF is followed by a procedure number: SqlClient sends sp_executesql that way.
            string procedure = nameLength == 0xFFFF ? null : Encoding.Unicode.GetString(msg, p + 2, nameLength * 2);
            p += 2 + (procedure == null ? 2 : nameLength * 2) + 2;
            List<(string, object)> parameters = new List<(string, object)>();
            while (p < msg.Length)
            {
                string name = Encoding.Unicode.GetString(msg, p + 1, msg[p] * 2);
                p += 1 + msg[p] * 2 + 1;
                parameters.Add((name, ReadValue(msg, ref p)));
            }
            string sql = procedure == null ? (string)parameters[0].Item2 : Procedures.GetValueOrDefault((db, procedure.ToUpperInvariant()));
            Run(db, sql, procedure == null ? parameters.Skip(2).ToList() : parameters, w, true);
        }

        private static object ReadValue(byte[] m, ref int p)
        {
            byte type = m[p++];
            if (type == 0x26 || type == 0x6D || type == 0x68 || type == 0x6F)
            {
                int length = m[p + 1];
                int at = p + 2;
                p = at + length;
                if (length == 0)
                    return null;
                if (type == 0x6D)
                    return length == 4 ? BitConverter.ToSingle(m, at) : BitConverter.ToDouble(m, at);
                if (type == 0x6F)
                    return Day0.AddDays(BitConverter.ToInt32(m, at)).AddMilliseconds(Math.Round(BitConverter.ToInt32(m, at + 4) / 0.3)).ToString("yyyy-MM-dd HH:mm:ss.fff");
                return length == 1 ? m[at] : length == 2 ? BitConverter.ToInt16(m, at) : length == 4 ? BitConverter.ToInt32(m, at) : BitConverter.ToInt64(m, at);
            }
            int max = BitConverter.ToUInt16(m, p);
            p += type == 0xA5 ? 2 : 7;
            MemoryStream bytes = new MemoryStream();
            if (max == 0xFFFF)
            {
                bool isNull = BitConverter.ToUInt64(m, p) == ulong.MaxValue;
                p += 8;
                if (isNull)
                    return null;
                for (int chunk; (chunk = BitConverter.ToInt32(m, p)) != 0; p += 4 + chunk)
                    bytes.Write(m, p + 4, chunk);
                p += 4;
            }
            else
            {
                int length = BitConverter.ToUInt16(m, p);
                p += 2;
                if (length == 0xFFFF)
                    return null;
                bytes.Write(m, p, length);
                p += length;
            }
            return type == 0xE7 ? Encoding.Unicode.GetString(bytes.ToArray()) : type == 0xA7 ? Encoding.Latin1.GetString(bytes.ToArray()) : bytes.ToArray();
        }

        private static void Run(SqliteConnection db, string sql, List<(string Name, object Value)> parameters, BinaryWriter w, bool rpc)
        {
            long start = w.BaseStream.Position;
            try
            {
                if (sql == null)
                    throw new InvalidOperationException("Could not find the stored procedure.");
                sql = Regex.Replace(sql, @"\btruncate\s+table\b", "DELETE FROM", RegexOptions.IgnoreCase);
                // CREATE PROCEDURE only stores the text after AS under the upper-cased name,
                // checking nothing until a call runs it as a plain statement, whereas SQL Server
                // parses the body when the procedure is created.
                Match create = Regex.Match(sql, @"^\s*create\s+proc(edure)?\s+(\w+).*?\bas\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                int count = -1;
                if (create.Success)
                    Procedures[(db, create.Groups[2].Value.ToUpperInvariant())] = create.Groups[3].Value;
                else
                {
                    using (SqliteCommand cmd = new SqliteCommand(sql, db))
                    {
                        foreach ((string name, object value) in parameters)
                            cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
                        int changes = SQLitePCL.raw.sqlite3_total_changes(db.Handle);
                        using (SqliteDataReader reader = cmd.ExecuteReader())
                        {
                            do
                            {
                                if (reader.FieldCount > 0)
                                    WriteResult(reader, w, rpc);
                            } while (reader.NextResult());
                            // RecordsAffected also counts, after DDL, the rows of the DML before it.
                            count = reader.RecordsAffected < 0 ? -1 : SQLitePCL.raw.sqlite3_total_changes(db.Handle) - changes;
                        }
                    }
                }
                if (rpc)
                    Done(w, 0xFF, count < 0 ? 0x01 : 0x11, count);
                Done(w, rpc ? 0xFE : 0xFD, count < 0 || rpc ? 0 : 0x10, count);
            }
            catch (Exception x)
            {
                w.BaseStream.SetLength(start);
                string text = x.Message;
                w.Write((byte)0xAA);
                w.Write((ushort)(14 + 2 * text.Length));
                // Every failure goes out with the one error number 50000 and the exception's
                // message, whereas SQL Server sends each error's own number.
                w.Write(50000);
                w.Write(new byte[] { 1, 16 });
                w.Write((ushort)text.Length);
                w.Write(Encoding.Unicode.GetBytes(text));
                w.Write(new byte[] { 0, 0, 1, 0, 0, 0 });
                Done(w, rpc ? 0xFE : 0xFD, 0x02, 0);
            }
        }

        private static void WriteResult(SqliteDataReader reader, BinaryWriter w, bool rpc)
        {
            int n = reader.FieldCount;
            string[] types = new string[n];
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[n];
                reader.GetValues(row);
                for (int i = 0; i < n; i++)
                    if (types[i] == null && !(row[i] is DBNull))
                        types[i] = reader.GetDataTypeName(i).ToUpperInvariant();
                rows.Add(row);
            }
            // Each column goes as (TYPE_INFO type, length); a length of 0xFFFF marks (max).
            (byte Type, int Length)[] columns = new (byte, int)[n];
            w.Write((byte)0x81);
            w.Write((ushort)n);
            for (int i = 0; i < n; i++)
            {
                string t = types[i] ?? reader.GetDataTypeName(i).ToUpperInvariant();
                bool wide = rows.Any(r => r[i] is long v && (v < int.MinValue || v > int.MaxValue));
                // A column's type comes from the type name SQLite reports on the first row with a
                // non-null value, or from the declared type when every value is null, and an
                // integer column is sent 8 bytes wide when any value falls outside int range; SQL
                // Server instead sends each column's declared type.
                columns[i] = t.Contains("BIGINT") || t.Contains("INT") && wide ? ((byte)0x26, 8) : t.Contains("INT") ? ((byte)0x26, 4)
                    : t.Contains("REAL") || t.Contains("FLOA") || t.Contains("DOUB") ? ((byte)0x6D, 8)
                    : t.Contains("DATE") || t.Contains("TIME") ? ((byte)0x6F, 8)
                    : t.Contains("BLOB") || rows.Any(r => r[i] is byte[]) ? ((byte)0xA5, 0xFFFF) : ((byte)0xE7, 0xFFFF);
                w.Write(0);
                w.Write((ushort)1);
                w.Write(columns[i].Type);
                if (columns[i].Length == 0xFFFF)
                    w.Write((ushort)0xFFFF);
                else
                    w.Write((byte)columns[i].Length);
                if (columns[i].Type == 0xE7)
                    w.Write(Collation);
                BVarChar(w, reader.GetName(i));
            }
            foreach (object[] row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < n; i++)
                    WriteValue(w, columns[i].Type, columns[i].Length, row[i]);
            }
            Done(w, rpc ? 0xFF : 0xFD, 0x01, 0);
        }

        private static void WriteValue(BinaryWriter w, byte type, int length, object value)
        {
            if (length == 0xFFFF)
            {
                if (value is DBNull)
                {
                    w.Write(ulong.MaxValue);
                    return;
                }
                byte[] bytes = value as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                w.Write((ulong)bytes.Length);
                if (bytes.Length > 0)
                {
                    w.Write(bytes.Length);
                    w.Write(bytes);
                }
                w.Write(0);
                return;
            }
            w.Write((byte)(value is DBNull ? 0 : length));
            if (value is DBNull)
                return;
            if (type == 0x6D)
                w.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            else if (type == 0x6F)
            {
                DateTime d = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                w.Write((d.Date - Day0).Days);
                w.Write((int)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
            }
            else if (length == 4)
                w.Write(Convert.ToInt32(value));
            else
                w.Write(Convert.ToInt64(value));
        }

        private static void BVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        private static void Done(BinaryWriter w, int token, int status, long count)
        {
            w.Write((byte)token);
            w.Write((ushort)status);
            w.Write((ushort)0);
            w.Write(count);
        }
    }
}
