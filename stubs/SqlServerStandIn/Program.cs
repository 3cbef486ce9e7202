// SQL Server stand-in, so that the program's SqlClient code runs where no SQL Server is to be had.
// It listens on 127.0.0.1, speaks the part of TDS 7.4 that the client uses (TdsSession.cs) and hands
// the SQL on to SQLite, one file per database in the data folder (SqlEngine.cs).
//   SqlServerStandIn serve <port> <data folder>
//   SqlServerStandIn load <data folder> <database> <file.sql>...   (each file split into batches on GO lines)
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

if (args.Length == 3 && args[0] == "serve")
{
    var engine = new SqlEngine(args[2]);
    var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
    listener.Start();
    Console.WriteLine("Listening on 127.0.0.1:" + args[1]);
    while (true)
    {
        var client = await listener.AcceptTcpClientAsync();
        _ = Task.Run(() => new TdsSession(client, engine).Run());
    }
}
if (args.Length >= 4 && args[0] == "load")
{
    var engine = new SqlEngine(args[1]);
    using var database = engine.Open(args[2], true);
    foreach (var file in args.Skip(3))
        foreach (var batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            if (batch.Trim().Length > 0)
                engine.Execute(database, batch, new Dictionary<string, object>(), out _);
    return 0;
}
Console.Error.WriteLine("usage: SqlServerStandIn serve <port> <data folder> | load <data folder> <database> <file.sql>...");
return 2;
