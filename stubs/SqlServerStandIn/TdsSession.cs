// Part of the SQL Server stand-in: one client connection, spoken in TDS 7.4 (PRELOGIN without
// encryption, LOGIN7, SQL batch, RPC of sp_executesql or of a procedure by name, attention).
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

/// <summary>
/// Speaks TDS on one socket: it reads each client message, answers it from a SQLite-backed engine
/// instead of a real SQL Server, and writes token streams in response packets. It handles far fewer
/// features than SQL Server, and the comments below note where it behaves differently.
/// </summary>
class TdsSession
{
    const int PacketSize = 4096;
    // SQL_Latin1_General_CP1_CI_AS
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly SqlEngine engine;
    SqliteConnection database;

    public TdsSession(TcpClient client, SqlEngine engine)
    {
        this.client = client;
        this.engine = engine;
        stream = client.GetStream();
    }

    public void Run()
    {
        try
        {
            while (ReadMessage(out byte type, out byte[] data))
            {
                var response = new MemoryStream();
                var writer = new BinaryWriter(response);
                switch (type)
                {
                    case 0x12:
                        Send(PreloginResponse());
                        continue;
                    case 0x10:
                        Login(writer, data);
                        break;
                    case 0x01:
                        Respond(writer, 0xFD, () =>
                        {
                            int headers = BitConverter.ToInt32(data, 0);
                            var results = engine.Execute(database, Encoding.Unicode.GetString(data, headers, data.Length - headers), new Dictionary<string, object>(), out int count);
                            return (results, count);
                        });
                        break;
                    case 0x03:
                        Respond(writer, 0xFE, () => Rpc(data));
                        break;
                    // Unlike SQL Server, which cancels the running request, this answers an
                    // attention at once with DONE and the attention-acknowledged status. Each
                    // request runs to completion before the next message is read, so there is
                    // nothing left to cancel.
                    case 0x06:
                        Done(writer, 0xFD, 0x20, 0);
                        break;
                    default:
                        Error(writer, 50000, "TDS message type " + type + " is not supported by the stand-in.");
                        Done(writer, 0xFD, 0x02, 0);
                        break;
                }
                Send(response.ToArray());
            }
        }
        catch (IOException)
        {
        }
        finally
        {
            database?.Dispose();
            client.Dispose();
        }
    }

    bool ReadMessage(out byte type, out byte[] data)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        data = null;
        do
        {
            if (stream.ReadAtLeast(header, 8, false) < 8)
                return false;
            type = header[0];
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            if (stream.ReadAtLeast(body, body.Length, false) < body.Length)
                return false;
            message.Write(body);
        } while ((header[1] & 0x01) == 0);
        data = message.ToArray();
        return true;
    }

    /// <summary>Sends a tabular response, split into packets of PacketSize bytes.</summary>
    void Send(byte[] payload)
    {
        int offset = 0;
        byte packetId = 1;
        do
        {
            int length = Math.Min(PacketSize - 8, payload.Length - offset);
            bool last = offset + length == payload.Length;
            // The SPID bytes are always zero here, whereas SQL Server puts the session's ID in
            // them.
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 });
            stream.Write(payload, offset, length);
            offset += length;
        } while (offset < payload.Length);
    }

    static byte[] PreloginResponse()
    {
        // VERSION, ENCRYPTION (2: not supported, so no TLS), INSTOPT, THREADID, MARS
        byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        var payload = new List<byte>();
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            payload.AddRange(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length });
            offset += options[i].Length;
        }
        payload.Add(0xFF);
        foreach (var option in options)
            payload.AddRange(option);
        return payload.ToArray();
    }

    void Login(BinaryWriter writer, byte[] data)
    {
        // Only the database name is read from LOGIN7. User name and password are ignored, so any
        // credentials are accepted, unlike SQL Server, which authenticates the login.
        string name = Encoding.Unicode.GetString(data, BitConverter.ToUInt16(data, 68), BitConverter.ToUInt16(data, 70) * 2);
        database = engine.Open(name, false);
        if (database == null)
        {
            Error(writer, 4060, "Cannot open database \"" + name + "\" requested by the login. The login failed.");
            Done(writer, 0xFD, 0x02, 0);
            return;
        }
        EnvChange(writer, 1, name, "master");
        writer.Write((byte)0xE3);
        writer.Write((ushort)(3 + Collation.Length));
        writer.Write((byte)7);
        writer.Write((byte)Collation.Length);
        writer.Write(Collation);
        writer.Write((byte)0);
        EnvChange(writer, 2, "us_english", "");
        const string program = "SqlServerStandIn";
        writer.Write((byte)0xAD);
        writer.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
        writer.Write((byte)1);
        // This always reports TDS 7.4, whatever version the client asked for, whereas SQL Server
        // negotiates the version with the client.
        writer.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        BVarChar(writer, program);
        writer.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        // The packet size is fixed at 4096, and the client's requested size is ignored, unlike SQL
        // Server, which can accept it.
        EnvChange(writer, 4, PacketSize.ToString(), PacketSize.ToString());
        Done(writer, 0xFD, 0, 0);
    }

    (List<ResultSet>, int) Rpc(byte[] data)
    {
        int position = BitConverter.ToInt32(data, 0);
        string name;
        // A procedure given by ID is recognised only for sp_executesql (ID 10). Any other ID gets
        // an empty name, unlike SQL Server, which runs the other special procedures too.
        int nameLength = ReadUInt16(data, ref position);
        if (nameLength == 0xFFFF)
            name = ReadUInt16(data, ref position) == 10 ? "sp_executesql" : "";
        else
        {
            name = Encoding.Unicode.GetString(data, position, nameLength * 2);
            position += nameLength * 2;
        }
        position += 2;
        var values = new List<KeyValuePair<string, object>>();
        while (position < data.Length)
        {
            int length = data[position++];
            string parameter = Encoding.Unicode.GetString(data, position, length * 2);
            position += length * 2 + 1;
            values.Add(new KeyValuePair<string, object>(parameter, ReadValue(data, ref position)));
        }
        int count;
        List<ResultSet> results;
        // The second sp_executesql parameter, the parameter declaration, is skipped without being
        // parsed or checked against the values passed.
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            results = engine.Execute(database, (string)values[0].Value, values.Skip(2).ToDictionary(v => v.Key, v => v.Value), out count);
        else
            results = engine.ExecuteProcedure(database, name, values.ToDictionary(v => v.Key, v => v.Value), out count);
        return (results, count);
    }

    static int ReadUInt16(byte[] data, ref int position)
    {
        position += 2;
        return BitConverter.ToUInt16(data, position - 2);
    }

    static object ReadValue(byte[] data, ref int position)
    {
        byte type = data[position++];
        switch (type)
        {
            case 0x26: // INTN
            case 0x68: // BITN
            case 0x6D: // FLTN
                int length = data[++position];
                int start = ++position;
                position += length;
                if (length == 0)
                    return DBNull.Value;
                if (type == 0x6D)
                    return length == 4 ? BitConverter.ToSingle(data, start) : BitConverter.ToDouble(data, start);
                return length == 1 ? data[start] : length == 2 ? BitConverter.ToInt16(data, start) : length == 4 ? BitConverter.ToInt32(data, start) : BitConverter.ToInt64(data, start);
            case 0xE7: // NVARCHAR
            case 0xEF: // NCHAR
            case 0xA7: // VARCHAR
            case 0xAF: // CHAR
            case 0xA5: // VARBINARY
            case 0xAD: // BINARY
                bool partLengthPrefixed = ReadUInt16(data, ref position) == 0xFFFF;
                bool binary = type == 0xA5 || type == 0xAD;
                if (!binary)
                    position += Collation.Length;
                byte[] bytes = ReadBytes(data, ref position, partLengthPrefixed);
                if (bytes == null)
                    return DBNull.Value;
                if (binary)
                    return bytes;
                return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
            // Only the integer, bit, float, character and binary parameter types are read. Any
            // other type fails the whole request with error 50000, where SQL Server would accept
            // it.
            default:
                throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported by the stand-in.");
        }
    }

    static byte[] ReadBytes(byte[] data, ref int position, bool partLengthPrefixed)
    {
        if (!partLengthPrefixed)
        {
            int length = ReadUInt16(data, ref position);
            if (length == 0xFFFF)
                return null;
            position += length;
            return data[(position - length)..position];
        }
        ulong total = BitConverter.ToUInt64(data, position);
        position += 8;
        if (total == ulong.MaxValue)
            return null;
        var bytes = new MemoryStream();
        for (int chunk; (chunk = BitConverter.ToInt32(data, position)) > 0; position += chunk)
        {
            position += 4;
            bytes.Write(data, position, chunk);
        }
        position += 4;
        return bytes.ToArray();
    }

    /// <summary>Runs a request and writes its results, or an ERROR token that the client raises as a SqlException.</summary>
    static void Respond(BinaryWriter writer, byte doneToken, Func<(List<ResultSet>, int)> run)
    {
        try
        {
            var (results, count) = run();
            foreach (var result in results)
            {
                WriteResult(writer, result);
                Done(writer, doneToken == 0xFE ? (byte)0xFF : doneToken, 0x11, result.Rows.Count);
            }
            if (doneToken == 0xFE)
            {
                writer.Write((byte)0x79);
                writer.Write(0);
            }
            Done(writer, doneToken, 0x10, count);
        }
        catch (Exception exception)
        {
            // Every engine failure becomes error 50000 with severity 16 and the exception's
            // message, rather than the specific error number SQL Server would raise.
            Error(writer, 50000, exception.Message);
            Done(writer, doneToken, 0x02, 0);
        }
    }

    static void WriteResult(BinaryWriter writer, ResultSet result)
    {
        writer.Write((byte)0x81);
        writer.Write((ushort)result.Names.Length);
        for (int i = 0; i < result.Names.Length; i++)
        {
            writer.Write(0);
            writer.Write((ushort)0x0001);
            // Columns are described only as nullable int, float, nvarchar(max) or varbinary(max),
            // with user type 0, rather than with the exact types a real table has.
            switch (result.Kinds[i])
            {
                case ColumnKind.Float:
                    writer.Write(new byte[] { 0x6D, 8 });
                    break;
                case ColumnKind.Text:
                    writer.Write(new byte[] { 0xE7, 0xFF, 0xFF });
                    writer.Write(Collation);
                    break;
                case ColumnKind.Binary:
                    writer.Write(new byte[] { 0xA5, 0xFF, 0xFF });
                    break;
                default:
                    writer.Write(new byte[] { 0x26, (byte)IntegerLength(result.Kinds[i]) });
                    break;
            }
            BVarChar(writer, result.Names[i]);
        }
        foreach (var row in result.Rows)
        {
            writer.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++)
                WriteValue(writer, result.Kinds[i], row[i]);
        }
    }

    static int IntegerLength(ColumnKind kind)
    {
        return kind == ColumnKind.SmallInt ? 2 : kind == ColumnKind.Int ? 4 : 8;
    }

    static void WriteValue(BinaryWriter writer, ColumnKind kind, object value)
    {
        bool partLengthPrefixed = kind == ColumnKind.Text || kind == ColumnKind.Binary;
        if (value == DBNull.Value)
        {
            if (partLengthPrefixed)
                writer.Write(ulong.MaxValue);
            else
                writer.Write((byte)0);
            return;
        }
        if (partLengthPrefixed)
        {
            byte[] bytes = kind == ColumnKind.Text ? Encoding.Unicode.GetBytes(Convert.ToString(value)) : value as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(value));
            writer.Write((ulong)bytes.Length);
            if (bytes.Length > 0)
            {
                writer.Write(bytes.Length);
                writer.Write(bytes);
            }
            writer.Write(0);
            return;
        }
        if (kind == ColumnKind.Float)
        {
            writer.Write((byte)8);
            writer.Write(Convert.ToDouble(value));
            return;
        }
        writer.Write((byte)IntegerLength(kind));
        if (kind == ColumnKind.SmallInt)
            writer.Write(Convert.ToInt16(value));
        else if (kind == ColumnKind.Int)
            writer.Write(Convert.ToInt32(value));
        else
            writer.Write(Convert.ToInt64(value));
    }

    static void BVarChar(BinaryWriter writer, string text)
    {
        writer.Write((byte)text.Length);
        writer.Write(Encoding.Unicode.GetBytes(text));
    }

    static void EnvChange(BinaryWriter writer, byte type, string newValue, string oldValue)
    {
        writer.Write((byte)0xE3);
        writer.Write((ushort)(3 + (newValue.Length + oldValue.Length) * 2));
        writer.Write(type);
        BVarChar(writer, newValue);
        BVarChar(writer, oldValue);
    }

    static void Error(BinaryWriter writer, int number, string message)
    {
        const string server = "SqlServerStandIn";
        writer.Write((byte)0xAA);
        writer.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
        writer.Write(number);
        writer.Write((byte)1);
        writer.Write((byte)16);
        writer.Write((ushort)message.Length);
        writer.Write(Encoding.Unicode.GetBytes(message));
        BVarChar(writer, server);
        BVarChar(writer, "");
        writer.Write(1);
    }

    static void Done(BinaryWriter writer, byte token, ushort status, long count)
    {
        writer.Write(token);
        writer.Write(status);
        writer.Write((ushort)0);
        writer.Write(count);
    }
}
