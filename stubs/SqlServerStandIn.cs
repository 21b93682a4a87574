// Stand-in for SQL Server, not SQL Server: it speaks the part of the TDS protocol that the program's
// System.Data.SqlClient uses (PRELOGIN without encryption, LOGIN7, SQL batches) and runs each batch on SQLite.
// One database per NAME.sql script of its folder, loaded into memory at start; catalog master answers
// sys.databases, has_dbaccess(name) and db_name(id). Only the T-SQL forms that SQLite lacks are rewritten.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Stubs;

sealed class SqlServerStandIn
{
    static readonly string[] SystemDatabases = { "master", "tempdb", "model", "msdb" };
    const byte PreLogin = 0x12, Login7 = 0x10, SqlBatch = 0x01, TabularResult = 0x04;
    const ushort DoneCount = 0x10, DoneError = 0x02;

    readonly string login, password;
    readonly Dictionary<string, SqliteConnection> databases = new(StringComparer.OrdinalIgnoreCase);

    public SqlServerStandIn(string login, string password, string scriptFolder)
    {
        this.login = login;
        this.password = password;
        var names = new List<string>(SystemDatabases);
        foreach (string script in Directory.GetFiles(scriptFolder, "*.sql").OrderBy(s => s))
        {
            string name = Path.GetFileNameWithoutExtension(script);
            databases[name] = Load(File.ReadAllText(script));
            names.Add(name);
        }
        // The master catalog holds only a sys.databases table with database_id and name, whereas
        // SQL Server's sys.databases view has many more columns.
        var master = Load("ATTACH ':memory:' AS sys; CREATE TABLE sys.databases(database_id INTEGER, name TEXT);");
        for (int i = 0; i < names.Count; i++)
        {
            using var insert = new SqliteCommand("INSERT INTO sys.databases VALUES ($id, $name)", master);
            insert.Parameters.AddWithValue("$id", i + 1);
            insert.Parameters.AddWithValue("$name", names[i]);
            insert.ExecuteNonQuery();
        }
        // has_dbaccess gives 1 for every listed database whatever the login, whereas SQL Server
        // checks whether the current user can access that database.
        master.CreateFunction("has_dbaccess", (string name) => names.Contains(name, StringComparer.OrdinalIgnoreCase) ? 1 : 0);
        // db_name exists only in master here and needs its argument, while SQL Server's DB_NAME()
        // works in every database and, without an argument, names the current one.
        master.CreateFunction("db_name", (long id) => id >= 1 && id <= names.Count ? names[(int)id - 1] : null);
        databases["master"] = master;
    }

    static SqliteConnection Load(string script)
    {
        var connection = new SqliteConnection("Data Source=:memory:");
        connection.Open();
        using var command = new SqliteCommand(script, connection);
        command.ExecuteNonQuery();
        return connection;
    }

    public void Start(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
    }

    // T-SQL that SQLite lacks: ISNULL, the [dbo]. prefix, convert(varchar, X, 23) and "select top N" in parentheses.
    static string Rewrite(string sql)
    {
        sql = Regex.Replace(sql, @"\bISNULL\(", "IFNULL(", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\[dbo\]\.", "", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"convert\(\s*varchar\s*,\s*([^,()]+?)\s*,\s*23\s*\)", "date($1)", RegexOptions.IgnoreCase);
        Match top;
        while ((top = Regex.Match(sql, @"\(\s*select\s+top\s+(\d+)\s+", RegexOptions.IgnoreCase)).Success)
        {
            int depth = 0, close = top.Index;
            for (; close < sql.Length; close++)
            {
                if (sql[close] == '(') depth++;
                else if (sql[close] == ')' && --depth == 0) break;
            }
            sql = sql[..top.Index] + "(select " + sql[(top.Index + top.Length)..close] + " limit " + top.Groups[1].Value + sql[close..];
        }
        return sql;
    }

    void Serve(TcpClient client)
    {
        using var stream = client.GetStream();
        int packetSize = 4096;
        SqliteConnection database = null;
        try
        {
            while (true)
            {
                var (type, message) = ReadMessage(stream);
                var answer = new MemoryStream();
                var writer = new BinaryWriter(answer);
                if (type == PreLogin)
                {
                    Send(stream, TabularResult, PreLoginAnswer(), packetSize);
                    continue;
                }
                if (type == Login7)
                {
                    string user = Field(message, 40), catalog = Field(message, 68);
                    int requestedSize = BitConverter.ToInt32(message, 8);
                    if (user != login || Password(message) != password)
                        Error(writer, 18456, 14, $"Login failed for user '{user}'.");
                    else if (!databases.TryGetValue(catalog == "" ? "master" : catalog, out database))
                        Error(writer, 4060, 11, $"Cannot open database \"{catalog}\" requested by the login. The login failed.");
                    else
                    {
                        // An empty catalog opens master but reports an empty name as the new
                        // database, where SQL Server reports the database it actually opened.
                        EnvChange(writer, 1, catalog, "master");
                        EnvChange(writer, 4, requestedSize.ToString(), packetSize.ToString());
                        LoginAck(writer);
                        Done(writer, 0, 0);
                    }
                    Send(stream, TabularResult, answer.ToArray(), packetSize);
                    if (database == null)
                        return;
                    packetSize = requestedSize;
                    continue;
                }
                // Only SQL batches sent after a login get an answer. RPC requests, which SqlClient
                // sends for parameterized commands and SQL Server answers, get no reply here.
                if (type == SqlBatch && database != null)
                {
                    int headers = BitConverter.ToInt32(message, 0);
                    Run(writer, database, Encoding.Unicode.GetString(message, headers, message.Length - headers));
                    Send(stream, TabularResult, answer.ToArray(), packetSize);
                }
            }
        }
        catch (EndOfStreamException) { }
        catch (IOException) { }
    }

    static void Run(BinaryWriter writer, SqliteConnection database, string sql)
    {
        lock (database)
        {
            try
            {
                using var command = new SqliteCommand(Rewrite(sql), database);
                using var reader = command.ExecuteReader();
                if (reader.FieldCount == 0)
                {
                    Done(writer, DoneCount, Math.Max(reader.RecordsAffected, 0));
                    return;
                }
                // Only the first result set of a batch is sent, since NextResult is never called.
                // Every column goes out as nullable NVARCHAR(4000) text rather than in its own
                // type.
                writer.Write((byte)0x81);
                writer.Write((ushort)reader.FieldCount);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    writer.Write(0);                                             // user type
                    writer.Write((ushort)0x0001);                                // nullable
                    writer.Write((byte)0xE7);                                    // NVARCHAR(4000)
                    writer.Write((ushort)8000);
                    writer.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); // Latin1_General_CI_AS
                    string name = reader.GetName(i);
                    BVarChar(writer, name.Length > 128 ? name[..128] : name);
                }
                long rows = 0;
                while (reader.Read())
                {
                    writer.Write((byte)0xD1);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        if (reader.IsDBNull(i))
                        {
                            writer.Write((ushort)0xFFFF);
                            continue;
                        }
                        string value = Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture);
                        byte[] bytes = Encoding.Unicode.GetBytes(value.Length > 4000 ? value[..4000] : value);
                        writer.Write((ushort)bytes.Length);
                        writer.Write(bytes);
                    }
                    rows++;
                }
                Done(writer, DoneCount, rows);
            }
            catch (SqliteException exception)
            {
                writer.BaseStream.SetLength(0);
                // Every SQLite failure becomes error 50000 at severity 16 with SQLite's message,
                // not SQL Server's own error numbers and texts.
                Error(writer, 50000, 16, exception.Message);
            }
        }
    }

    static (byte type, byte[] message) ReadMessage(Stream stream)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        do
        {
            stream.ReadExactly(header);
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(body);
            message.Write(body);
        } while ((header[1] & 0x01) == 0);                                      // end of message
        return (header[0], message.ToArray());
    }

    static void Send(Stream stream, byte type, byte[] message, int packetSize)
    {
        int offset = 0;
        byte packet = 1;
        do
        {
            int length = Math.Min(packetSize - 8, message.Length - offset);
            bool last = offset + length == message.Length;
            stream.Write(new byte[] { type, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packet++, 0 });
            stream.Write(message, offset, length);
            offset += length;
        } while (offset < message.Length);
        stream.Flush();
    }

    // VERSION, ENCRYPTION = not supported (the connection stays plain TCP), INSTOPT, MARS off.
    static byte[] PreLoginAnswer()
    {
        byte[][] options = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[] { 0x00 } };
        byte[] tokens = { 0x00, 0x01, 0x02, 0x04 };
        var answer = new List<byte>();
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            answer.AddRange(new byte[] { tokens[i], (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length });
            offset += options[i].Length;
        }
        answer.Add(0xFF);
        foreach (byte[] option in options)
            answer.AddRange(option);
        return answer.ToArray();
    }

    static string Field(byte[] login7, int position)
    {
        int offset = BitConverter.ToUInt16(login7, position), length = BitConverter.ToUInt16(login7, position + 2);
        return Encoding.Unicode.GetString(login7, offset, length * 2);
    }

    // LOGIN7 password bytes: XOR 0xA5, then swap the two nibbles.
    static string Password(byte[] login7)
    {
        int offset = BitConverter.ToUInt16(login7, 44), length = BitConverter.ToUInt16(login7, 46) * 2;
        var bytes = new byte[length];
        for (int i = 0; i < length; i++)
        {
            int b = login7[offset + i] ^ 0xA5;
            bytes[i] = (byte)((b << 4 | b >> 4) & 0xFF);
        }
        return Encoding.Unicode.GetString(bytes);
    }

    static void BVarChar(BinaryWriter writer, string text)
    {
        writer.Write((byte)text.Length);
        writer.Write(Encoding.Unicode.GetBytes(text));
    }

    static void Token(BinaryWriter writer, byte token, Action<BinaryWriter> body)
    {
        var content = new MemoryStream();
        body(new BinaryWriter(content));
        writer.Write(token);
        writer.Write((ushort)content.Length);
        writer.Write(content.ToArray());
    }

    static void EnvChange(BinaryWriter writer, byte type, string newValue, string oldValue) =>
        Token(writer, 0xE3, w => { w.Write(type); BVarChar(w, newValue); BVarChar(w, oldValue); });

    static void LoginAck(BinaryWriter writer) =>
        Token(writer, 0xAD, w => { w.Write((byte)1); w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); BVarChar(w, "SQL Server stand-in"); w.Write(new byte[] { 16, 0, 0, 0 }); });

    static void Error(BinaryWriter writer, int number, byte severity, string text)
    {
        Token(writer, 0xAA, w =>
        {
            w.Write(number);
            w.Write((byte)1);
            w.Write(severity);
            w.Write((ushort)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
            BVarChar(w, "stand-in");
            BVarChar(w, "");
            w.Write(1);
        });
        Done(writer, DoneError, 0);
    }

    static void Done(BinaryWriter writer, ushort status, long rows)
    {
        writer.Write((byte)0xFD);
        writer.Write(status);
        writer.Write((ushort)0);
        writer.Write(rows);
    }
}
