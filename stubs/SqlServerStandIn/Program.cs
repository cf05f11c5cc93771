// Stands in for Microsoft SQL Server, which can't be had here. Usage:
// SqlServerStandIn.exe <port> <schema file>. Listens on 127.0.0.1 and speaks enough TDS 7.4 for
// SqlClient: any login is accepted and the session stays unencrypted. Tables and columns come from
// the schema file's CREATE TABLE statements; every column is kept and sent as NVARCHAR(MAX), and
// rows live in memory. It answers "SELECT TOP 1 [column] FROM [dbo].[table]" (alone or inside SET
// FMTONLY/NO_BROWSETABLE statements) and stores the row of "INSERT INTO [dbo].[table]
// VALUES(@p, ...)" sent through sp_executesql; anything else is an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    class table_class
    {
        public List<string> columns = new List<string>();
        public List<string[]> rows = new List<string[]>();
    }

    static class Program
    {
        const string name_pattern = @"\[((?:[^\]]|\]\])+)\]";
        static readonly byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static Dictionary<string, table_class> tables = new Dictionary<string, table_class>(StringComparer.OrdinalIgnoreCase);

        static void Main(string[] args)
        {
            load_schema(File.ReadAllText(args[1]));
            TcpListener listener = new TcpListener(IPAddress.Loopback, Convert.ToInt32(args[0]));
            listener.Start();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => serve(client)) { IsBackground = true }.Start();
            }
        }

        static string unquote(string name)
        {
            return name.Replace("]]", "]");
        }

        static void load_schema(string sql)
        {
            foreach (Match m in Regex.Matches(sql, @"CREATE\s+TABLE\s+(?:\[dbo\]\.)?" + name_pattern + @"\s*\(", RegexOptions.IgnoreCase))
            {
                table_class t = new table_class();
                int start = m.Index + m.Length;
                int depth = 1;
                for (int i = start; depth > 0; i++)
                {
                    depth += sql[i] == '(' ? 1 : sql[i] == ')' ? -1 : 0;
                    if (depth == 0 || (depth == 1 && sql[i] == ','))
                    {
                        Match column = Regex.Match(sql.Substring(start, i - start), @"^\s*" + name_pattern);
                        if (column.Success)
                        {
                            t.columns.Add(unquote(column.Groups[1].Value));
                        }
                        start = i + 1;
                    }
                }
                // A table declared twice keeps only its last definition, whereas SQL Server
                // rejects a second CREATE TABLE of an existing name with error 2714.
                tables[unquote(m.Groups[1].Value)] = t;
            }
        }

        static void serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    int type;
                    byte[] message;
                    while ((message = read_message(stream, out type)) != null)
                    {
                        MemoryStream reply = new MemoryStream();
                        BinaryWriter w = new BinaryWriter(reply, Encoding.Unicode);
                        if (type == 0x12)
                        {
                            //PRELOGIN: VERSION, then ENCRYPTION = not supported
                            w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 2 });
                        }
                        else if (type == 0x10)
                        {
                            //LOGIN7: the SQL collation, LOGINACK for TDS 7.4, DONE
                            token(w, 0xE3, t => { t.Write((byte)7); t.Write((byte)5); t.Write(collation); t.Write((byte)0); });
                            // Sent for every LOGIN7 without reading its contents, so any user
                            // name, password or database is accepted; SQL Server checks the login
                            // and answers a failed one with error 18456.
                            token(w, 0xAD, t => { t.Write((byte)1); t.Write(new byte[] { 0x74, 0, 0, 4 }); b_varchar(t, "SqlServerStandIn"); t.Write(new byte[] { 15, 0, 0, 0 }); });
                            done(w, 0, 0);
                        }
                        else
                        {
                            try
                            {
                                // The ALL_HEADERS block is skipped unread, so a transaction
                                // descriptor has no effect; this stub keeps no transactions, and
                                // each insert is stored at once.
                                int headers = BitConverter.ToInt32(message, 0);
                                if (type == 0x01)
                                {
                                    select(w, Encoding.Unicode.GetString(message, headers, message.Length - headers));
                                }
                                else if (type == 0x03)
                                {
                                    insert(w, new BinaryReader(new MemoryStream(message, headers, message.Length - headers)));
                                }
                                else
                                {
                                    throw new sql_error(102, "Unsupported request.");
                                }
                            }
                            catch (sql_error e)
                            {
                                reply.SetLength(0);
                                token(w, 0xAA, t => { t.Write(e.number); t.Write((byte)1); t.Write((byte)16); t.Write((ushort)e.Message.Length); t.Write(Encoding.Unicode.GetBytes(e.Message)); b_varchar(t, "SqlServerStandIn"); b_varchar(t, ""); t.Write(1); });
                                done(w, 0x02, 0);
                            }
                        }
                        send_message(stream, reply.ToArray());
                    }
                }
            }
            catch (Exception)
            {
                //a broken or malformed stream ends the session
            }
        }

        class sql_error : Exception
        {
            public int number;

            public sql_error(int number_in, string message) : base(message)
            {
                number = number_in;
            }
        }

        static table_class find_table(string name)
        {
            table_class t;
            if (!tables.TryGetValue(name, out t))
            {
                throw new sql_error(208, "Invalid object name 'dbo." + name + "'.");
            }
            return t;
        }

        static void select(BinaryWriter w, string batch)
        {
            string statement = Regex.Replace(batch, @"SET (FMTONLY|NO_BROWSETABLE) (ON|OFF);?", "").Trim();
            Match m = Regex.Match(statement, @"^SELECT TOP 1 " + name_pattern + @" FROM \[dbo\]\." + name_pattern + "$");
            if (!m.Success)
            {
                throw new sql_error(102, "Incorrect syntax: only SELECT TOP 1 [column] FROM [dbo].[table] is served.");
            }
            string column = unquote(m.Groups[1].Value);
            lock (tables)
            {
                table_class t = find_table(unquote(m.Groups[2].Value));
                int c = t.columns.FindIndex(n => n.Equals(column, StringComparison.OrdinalIgnoreCase));
                if (c < 0)
                {
                    throw new sql_error(207, "Invalid column name '" + column + "'.");
                }
                //COLMETADATA: one nullable NVARCHAR(MAX) column
                w.Write((byte)0x81);
                w.Write((ushort)1);
                w.Write(0);
                w.Write((ushort)1);
                w.Write((byte)0xE7);
                w.Write((ushort)0xFFFF);
                w.Write(collation);
                b_varchar(w, t.columns[c]);
                // When rows are stored, only the first one ever comes back; SQL Server promises no
                // particular row for TOP 1 without ORDER BY.
                int rows = (batch.Contains("SET FMTONLY ON") || t.rows.Count == 0) ? 0 : 1;
                if (rows == 1)
                {
                    //ROW, the value as PLP
                    w.Write((byte)0xD1);
                    string value = t.rows[0][c];
                    if (value == null)
                    {
                        w.Write(ulong.MaxValue);
                    }
                    else
                    {
                        byte[] data = Encoding.Unicode.GetBytes(value);
                        w.Write((ulong)data.Length);
                        if (data.Length > 0)
                        {
                            w.Write(data.Length);
                            w.Write(data);
                        }
                        w.Write(0);
                    }
                }
                done(w, 0x10, rows);
            }
        }

        //an sp_executesql RPC whose statement is INSERT INTO [dbo].[table] VALUES(@p, ...)
        static void insert(BinaryWriter w, BinaryReader r)
        {
            // Only the sp_executesql procedure ID passes. Any procedure called by name or by
            // another ID gets error 2812, which SQL Server raises only for a procedure it can't
            // find.
            if (r.ReadUInt16() != 0xFFFF || r.ReadUInt16() != 10)
            {
                throw new sql_error(2812, "Only sp_executesql is served.");
            }
            r.ReadUInt16();
            List<string> names = new List<string>();
            List<string> values = new List<string>();
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                names.Add(Encoding.Unicode.GetString(r.ReadBytes(2 * r.ReadByte())));
                r.ReadByte();
                // Every parameter must be NVARCHAR, whereas SQL Server accepts parameters of any
                // type.
                if (r.ReadByte() != 0xE7)
                {
                    throw new sql_error(8016, "Only NVARCHAR parameters are served.");
                }
                ushort max_length = r.ReadUInt16();
                r.ReadBytes(5);
                values.Add(max_length == 0xFFFF ? read_plp(r) : read_short_value(r));
            }
            Match m = Regex.Match(values[0], @"^\s*INSERT INTO \[dbo\]\." + name_pattern + @" VALUES\(\s*(@\w+(?:\s*,\s*@\w+)*)\s*\)\s*$");
            if (!m.Success)
            {
                throw new sql_error(102, "Incorrect syntax: only INSERT INTO [dbo].[table] VALUES(@p, ...) is served.");
            }
            string[] row = m.Groups[2].Value.Split(',').Select(p =>
            {
                int i = names.IndexOf(p.Trim(), 2);
                if (i < 0)
                {
                    throw new sql_error(137, "Must declare the scalar variable \"" + p.Trim() + "\".");
                }
                return values[i];
            }).ToArray();
            lock (tables)
            {
                table_class t = find_table(unquote(m.Groups[1].Value));
                if (row.Length != t.columns.Count)
                {
                    throw new sql_error(213, "Column name or number of supplied values does not match table definition.");
                }
                // Rows are stored without any type, length, NULL or key check, with only the count
                // of values matched; SQL Server enforces the table's declared constraints.
                t.rows.Add(row);
            }
            done(w, 0x10, 1);
        }

        static string read_short_value(BinaryReader r)
        {
            ushort length = r.ReadUInt16();
            return length == 0xFFFF ? null : Encoding.Unicode.GetString(r.ReadBytes(length));
        }

        static string read_plp(BinaryReader r)
        {
            if (r.ReadUInt64() == ulong.MaxValue)
            {
                return null;
            }
            MemoryStream data = new MemoryStream();
            int chunk;
            while ((chunk = r.ReadInt32()) > 0)
            {
                data.Write(r.ReadBytes(chunk), 0, chunk);
            }
            return Encoding.Unicode.GetString(data.ToArray());
        }

        static void b_varchar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        //a token with a two-byte length ahead of its body
        static void token(BinaryWriter w, byte token_type, Action<BinaryWriter> body)
        {
            MemoryStream ms = new MemoryStream();
            body(new BinaryWriter(ms, Encoding.Unicode));
            w.Write(token_type);
            w.Write((ushort)ms.Length);
            w.Write(ms.ToArray());
        }

        static void done(BinaryWriter w, ushort status, long row_count)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(row_count);
        }

        //a whole message: its packets' bodies up to the one marked end of message
        static byte[] read_message(Stream s, out int type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!read_exact(s, header))
                {
                    return null;
                }
                type = header[0];
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!read_exact(s, body))
                {
                    return null;
                }
                message.Write(body, 0, body.Length);
            }
            while ((header[1] & 1) == 0);
            return message.ToArray();
        }

        static bool read_exact(Stream s, byte[] buffer)
        {
            for (int got = 0, n; got < buffer.Length; got += n)
            {
                if ((n = s.Read(buffer, got, buffer.Length - got)) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        //a tabular result, in packets of at most 4096 bytes
        static void send_message(Stream s, byte[] payload)
        {
            int offset = 0;
            byte packet_id = 1;
            do
            {
                int n = Math.Min(4088, payload.Length - offset);
                bool last = offset + n == payload.Length;
                s.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, packet_id++, 0 }, 0, 8);
                s.Write(payload, offset, n);
                offset += n;
            }
            while (offset < payload.Length);
        }
    }
}
