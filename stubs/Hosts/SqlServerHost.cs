// Stand-in for the SQL Server that holds the Ixretix databases (SSMASTER, SSCAPTURE and the
// document databases). It listens on 127.0.0.1:1433 and speaks the TDS that SqlClient sends:
// pre-login (no encryption), login (any account; its database becomes the connection's) and SQL
// batches. Each batch is rewritten where S9Logic's SQL Server dialect differs from SQLite's and
// run by SQLite (Mono.Data.Sqlite). Every DATA/sql/NAME.sql becomes database NAME in a temporary
// folder; "%DATA%" in those files stands for the data folder's full path.
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace Hosts
{
    public class SqlServerHost : TcpHost
    {
        private readonly string databaseFolder;
        private readonly List<string> databases = new List<string>();

        public SqlServerHost(string dataFolder, int port = 1433) : base(port)
        {
            SqliteFunction.RegisterFunction(typeof(LenFunction));
            SqliteFunction.RegisterFunction(typeof(ConcatFunction));
            SqliteFunction.RegisterFunction(typeof(ServerPropertyFunction));
            databaseFolder = Path.Combine(Path.GetTempPath(), "sqlserver-standin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(databaseFolder);
            string fullDataFolder = Path.GetFullPath(dataFolder);
            foreach (string file in Directory.GetFiles(Path.Combine(dataFolder, "sql"), "*.sql").OrderBy(file => file))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                databases.Add(name);
                using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(databaseFolder, name + ".db")))
                using (SqliteCommand command = connection.CreateCommand())
                {
                    connection.Open();
                    command.CommandText = Rewrite(File.ReadAllText(file).Replace("%DATA%", fullDataFolder), name);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Rewrites what S9Logic's SQL uses and SQLite lacks; string literals are left as they are.
        /// </summary>
        public static string Rewrite(string sql, string database)
        {
            List<string> literals = new List<string>();
            string text = Regex.Replace(sql, "'(?:[^']|'')*'", m => { literals.Add(m.Value); return "\u0001" + (literals.Count - 1) + "\u0002"; });
            RegexOptions ignoreCase = RegexOptions.IgnoreCase;
            text = Regex.Replace(text, @"\[?master\]?\.\[?sys\]?\.\[?databases\]?", "sys_databases", ignoreCase);
            text = Regex.Replace(text, @"\bsys\.(tables|indexes|partitions|allocation_units|schemas|database_files)\b", "sys_$1", ignoreCase);
            text = Regex.Replace(text, @"(\[?)(\w+)(\]?)\.\[?dbo\]?\.", m => string.Equals(m.Groups[2].Value, database, StringComparison.OrdinalIgnoreCase) ? "main." : m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value + ".", ignoreCase);
            text = Regex.Replace(text, @"@@VERSION\b", "('Microsoft SQL Server stand-in on SQLite ' || sqlite_version())", ignoreCase);
            text = Regex.Replace(text, @"(\u0001\d+\u0002)\s*\+", "$1 ||");
            text = Regex.Replace(text, @"\+\s*(\u0001\d+\u0002)", "|| $1");
            text = Regex.Replace(text, @"\bOBJECT_SCHEMA_NAME\(([^()]*)\)", "(SELECT sys_s.name FROM sys_tables sys_t JOIN sys_schemas sys_s ON sys_s.schema_id = sys_t.schema_id WHERE sys_t.object_id = $1)", ignoreCase);
            text = Regex.Replace(text, @"\bOBJECT_NAME\(([^()]*)\)", "(SELECT sys_t.name FROM sys_tables sys_t WHERE sys_t.object_id = $1)", ignoreCase);
            Match top;
            while ((top = Regex.Match(text, @"\bSELECT\s+(DISTINCT\s+)?TOP\s*\(?\s*(\d+)\s*\)?", ignoreCase)).Success)
            {
                // LIMIT goes where the SELECT ends: the closing bracket of its subquery, a ';' or the end.
                int end = top.Index + top.Length, depth = 0;
                for (; end < text.Length && !(depth == 0 && (text[end] == ')' || text[end] == ';')); end++)
                    depth += text[end] == '(' ? 1 : text[end] == ')' ? -1 : 0;
                text = text.Substring(0, top.Index) + "SELECT " + top.Groups[1].Value + text.Substring(top.Index + top.Length, end - top.Index - top.Length)
                    + " LIMIT " + top.Groups[2].Value + " " + text.Substring(end);
            }
            return Regex.Replace(text, "\u0001(\\d+)\u0002", m => literals[int.Parse(m.Groups[1].Value)]);
        }

        private SqliteConnection openDatabase(string database)
        {
            string main = databases.FirstOrDefault(name => string.Equals(name, database, StringComparison.OrdinalIgnoreCase));
            // A database name that matches no file opens an empty in-memory database in this stub,
            // unlike SQL Server, which fails the login.
            SqliteConnection connection = new SqliteConnection("Data Source=" + (main == null ? ":memory:" : Path.Combine(databaseFolder, main + ".db")));
            connection.Open();
            StringBuilder setup = new StringBuilder();
            foreach (string name in databases.Where(name => name != main))
                setup.Append("ATTACH DATABASE '" + Path.Combine(databaseFolder, name + ".db").Replace("'", "''") + "' AS [" + name + "];");
            setup.Append("CREATE TEMP TABLE sys_databases (name TEXT);");
            foreach (string name in databases)
                setup.Append("INSERT INTO sys_databases VALUES ('" + name.Replace("'", "''") + "');");
            setup.Append(@"CREATE TEMP VIEW sys_tables AS SELECT rowid + 1000 AS object_id, name, 1 AS schema_id, 0 AS is_ms_shipped FROM main.sqlite_master WHERE type = 'table';
CREATE TEMP VIEW sys_schemas AS SELECT 1 AS schema_id, 'dbo' AS name;
CREATE TEMP VIEW sys_indexes AS SELECT object_id, 1 AS index_id, NULL AS name, name AS btree FROM sys_tables
  UNION ALL SELECT t.object_id, i.rowid + 1 AS index_id, i.name, i.name FROM main.sqlite_master i JOIN sys_tables t ON t.name = i.tbl_name WHERE i.type = 'index';
CREATE TEMP VIEW sys_partitions AS SELECT i.object_id, i.index_id, i.object_id * 1000 + i.index_id AS partition_id,
  (SELECT COALESCE(SUM(d.ncell), 0) FROM dbstat('main') d WHERE d.name = t.name AND d.pagetype = 'leaf') AS rows
  FROM sys_indexes i JOIN sys_tables t ON t.object_id = i.object_id;
CREATE TEMP VIEW sys_allocation_units AS SELECT p.partition_id AS container_id,
  (SELECT (COALESCE(SUM(d.pgsize), 0) + 8191) / 8192 FROM dbstat('main') d WHERE d.name = i.btree) AS total_pages,
  (SELECT (COALESCE(SUM(d.pgsize - d.unused), 0) + 8191) / 8192 FROM dbstat('main') d WHERE d.name = i.btree) AS used_pages
  FROM sys_partitions p JOIN sys_indexes i ON i.object_id = p.object_id AND i.index_id = p.index_id;
CREATE TEMP VIEW sys_database_files AS SELECT (c.page_count * s.page_size + 8191) / 8192 AS size FROM pragma_page_count('main') c, pragma_page_size('main') s;");
            using (SqliteCommand command = new SqliteCommand(setup.ToString(), connection))
                command.ExecuteNonQuery();
            return connection;
        }

        protected override void serve(TcpClient client)
        {
            SqliteConnection database = null;
            string name = "master";
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    byte type;
                    byte[] message;
                    while ((message = readMessage(stream, out type)) != null)
                    {
                        if (type == 0x12)
                            writeMessage(stream, preloginResponse());
                        else if (type == 0x10)
                        {
                            // Any login is accepted here and its password is never checked, unlike
                            // SQL Server, which rejects bad credentials.
                            name = readLoginDatabase(message);
                            name = name == "" ? "master" : name;
                            database = openDatabase(name);
                            writeMessage(stream, loginResponse(name));
                        }
                        else if (type == 0x01)
                            writeMessage(stream, runBatch(database, name, Encoding.Unicode.GetString(message, BitConverter.ToInt32(message, 0), message.Length - BitConverter.ToInt32(message, 0))));
                        else if (type != 0x06)
                            writeMessage(stream, error("The SQL Server stand-in answers SQL batches only.").Concat(done(0x02, 0, 0)).ToArray());
                    }
                }
            }
            catch (IOException) { }
            finally
            {
                if (database != null)
                    database.Dispose();
            }
        }

        private static byte[] readMessage(NetworkStream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!readExactly(stream, header))
                    return null;
                type = header[0];
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!readExactly(stream, body))
                    return null;
                message.Write(body, 0, body.Length);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static bool readExactly(NetworkStream stream, byte[] buffer)
        {
            for (int read = 0, count; read < buffer.Length; read += count)
                if ((count = stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
            return true;
        }

        private static void writeMessage(NetworkStream stream, byte[] message)
        {
            const int packetSize = 4096;
            int packetID = 1;
            for (int offset = 0; offset < message.Length || offset == 0; offset += packetSize - 8)
            {
                int length = Math.Min(packetSize - 8, message.Length - offset);
                bool last = offset + length >= message.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = (byte)packetID++;
                Array.Copy(message, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                if (last)
                    break;
            }
        }

        private static byte[] preloginResponse()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT and MARS, then their values.
            return new byte[] { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                11, 0, 0, 0, 0, 0, 0x02, 0x00, 0x00 };
        }

        private static string readLoginDatabase(byte[] login)
        {
            int offset = BitConverter.ToUInt16(login, 68), length = BitConverter.ToUInt16(login, 70);
            return Encoding.Unicode.GetString(login, offset, length * 2);
        }

        private static byte[] loginResponse(string database)
        {
            TdsWriter writer = new TdsWriter();
            writer.envChange(1, database, "master");
            // The packet size is always reported as 4096, whatever the login asked for, unlike SQL
            // Server, which grants the requested size within its limits.
            writer.envChange(4, "4096", "4096");
            byte[] name = Encoding.Unicode.GetBytes("SQL Server stand-in");
            writer.Write((byte)0xAD);
            writer.Write((ushort)(1 + 4 + 1 + name.Length + 4));
            writer.Write(new byte[] { 1, 0x74, 0x00, 0x00, 0x04 });
            writer.bVarchar("SQL Server stand-in");
            writer.Write(new byte[] { 11, 0, 0, 0 });
            writer.Write(done(0x00, 0, 0));
            return writer.bytes();
        }

        private static byte[] error(string message)
        {
            TdsWriter body = new TdsWriter();
            // Every SQLite failure is reported as error 50000, severity 16, unlike SQL Server,
            // which sends the number of the actual error.
            body.Write(50000);
            body.Write((byte)1);
            body.Write((byte)16);
            body.usVarchar(message);
            body.bVarchar("SQL Server stand-in");
            body.bVarchar("");
            body.Write(1);
            byte[] token = body.bytes();
            TdsWriter writer = new TdsWriter();
            writer.Write((byte)0xAA);
            writer.Write((ushort)token.Length);
            writer.Write(token);
            return writer.bytes();
        }

        private static byte[] done(ushort status, ushort command, long rows)
        {
            TdsWriter writer = new TdsWriter();
            writer.Write((byte)0xFD);
            writer.Write(status);
            writer.Write(command);
            writer.Write(rows);
            return writer.bytes();
        }

        private byte[] runBatch(SqliteConnection database, string name, string sql)
        {
            TdsWriter writer = new TdsWriter();
            try
            {
                using (SqliteCommand command = new SqliteCommand(Rewrite(sql, name), database))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount == 0)
                            continue;
                        List<object[]> rows = new List<object[]>();
                        while (reader.Read())
                            rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => normalize(reader.GetValue(i))).ToArray());
                        writer.resultSet(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray(), rows);
                        writer.Write(done(0x10 | 0x01, 0xC1, rows.Count));
                    } while (reader.NextResult());
                    writer.Write(done(0x10, 0xC1, Math.Max(reader.RecordsAffected, 0)));
                }
            }
            catch (SqliteException ex)
            {
                writer = new TdsWriter();
                writer.Write(error(ex.Message));
                writer.Write(done(0x02, 0xC1, 0));
            }
            return writer.bytes();
        }

        private static object normalize(object value)
        {
            if (value == null || value is DBNull)
                return null;
            if (value is string || value is long || value is double)
                return value;
            if (value is bool)
                return (bool)value ? 1L : 0L;
            TypeCode code = Type.GetTypeCode(value.GetType());
            if (code >= TypeCode.SByte && code <= TypeCode.UInt64)
                return Convert.ToInt64(value);
            if (code == TypeCode.Single || code == TypeCode.Decimal)
                return Convert.ToDouble(value);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private class TdsWriter : BinaryWriter
        {
            public TdsWriter() : base(new MemoryStream(), Encoding.Unicode) { }

            public byte[] bytes()
            {
                Flush();
                return ((MemoryStream)BaseStream).ToArray();
            }

            public void bVarchar(string value)
            {
                Write((byte)value.Length);
                Write(Encoding.Unicode.GetBytes(value));
            }

            public void usVarchar(string value)
            {
                Write((ushort)value.Length);
                Write(Encoding.Unicode.GetBytes(value));
            }

            public void envChange(byte type, string newValue, string oldValue)
            {
                Write((byte)0xE3);
                Write((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
                Write(type);
                bVarchar(newValue);
                bVarchar(oldValue);
            }

            /// <summary>
            /// Each column is typed from its values: nvarchar when any is text, else float, else
            /// bigint when any does not fit an int, else int.
            /// </summary>
            public void resultSet(string[] names, List<object[]> rows)
            {
                Write((byte)0x81);
                Write((ushort)names.Length);
                char[] types = new char[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    IEnumerable<object> values = rows.Select(row => row[i]).Where(value => value != null);
                    // Columns are typed from the values returned, not from the declared types as
                    // SQL Server does, so a column that holds only nulls comes back as int.
                    types[i] = values.Any(value => value is string) ? 's' : values.Any(value => value is double) ? 'f'
                        : values.Any(value => (long)value > int.MaxValue || (long)value < int.MinValue) ? 'l' : 'i';
                    Write(0);
                    Write((ushort)0x0009);
                    if (types[i] == 's')
                        Write(new byte[] { 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 });
                    else
                        Write(new byte[] { (byte)(types[i] == 'f' ? 0x6D : 0x26), (byte)(types[i] == 'i' ? 4 : 8) });
                    bVarchar(names[i]);
                }
                foreach (object[] row in rows)
                {
                    Write((byte)0xD1);
                    for (int i = 0; i < names.Length; i++)
                    {
                        if (types[i] == 's')
                        {
                            byte[] text = row[i] == null ? null : Encoding.Unicode.GetBytes(Convert.ToString(row[i], CultureInfo.InvariantCulture));
                            Write((ushort)(text == null ? 0xFFFF : Math.Min(text.Length, 8000)));
                            if (text != null)
                                Write(text, 0, Math.Min(text.Length, 8000));
                        }
                        else if (row[i] == null)
                            Write((byte)0);
                        else if (types[i] == 'f')
                        {
                            Write((byte)8);
                            Write(Convert.ToDouble(row[i]));
                        }
                        else if (types[i] == 'l')
                        {
                            Write((byte)8);
                            Write((long)row[i]);
                        }
                        else
                        {
                            Write((byte)4);
                            Write((int)(long)row[i]);
                        }
                    }
                }
            }
        }

        [SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
        private class LenFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return args[0] == null || args[0] is DBNull ? null : (object)(long)Convert.ToString(args[0], CultureInfo.InvariantCulture).TrimEnd(' ').Length;
            }
        }

        [SqliteFunction(Name = "CONCAT", Arguments = -1, FuncType = FunctionType.Scalar)]
        private class ConcatFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return string.Concat(args.Select(arg => arg is DBNull ? "" : Convert.ToString(arg, CultureInfo.InvariantCulture)));
            }
        }

        [SqliteFunction(Name = "SERVERPROPERTY", Arguments = 1, FuncType = FunctionType.Scalar)]
        private class ServerPropertyFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                // Only MachineName gives a value in this stub; SQL Server also answers properties
                // such as ProductVersion and Edition.
                return string.Equals(Convert.ToString(args[0]), "MachineName", StringComparison.OrdinalIgnoreCase) ? Environment.MachineName : null;
            }
        }
    }
}
