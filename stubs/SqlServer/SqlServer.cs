// A plain stand-in for Microsoft SQL Server: it speaks the part of TDS 7.4 that Mono's SqlClient uses
// for this project, on 127.0.0.1:1433, and hands each SQL text to SQLite, with the data file ATTACHed
// AS dbo. Usage: SqlServer.exe DATAFILE [SCRIPT.sql ...]; the scripts run first, as received SQL does.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

class SqlServer
{
    static string data;

    static void Main(string[] args)
    {
        data = args[0];
        for (int i = 1; i < args.Length; i++)
        {
            Run(new SqliteCommand(File.ReadAllText(args[i]), Open()), new BinaryWriter(Stream.Null));
        }
        var listener = new TcpListener(IPAddress.Loopback, 1433);
        listener.Start();
        Console.WriteLine("Listening on 127.0.0.1:1433");
        while (true)
        {
            var client = listener.AcceptTcpClient().GetStream();
            new Thread(() => Serve(client)).Start();
        }
    }

    static SqliteConnection Open()
    {
        var db = new SqliteConnection("Data Source=:memory:");
        db.Open();
        var attach = new SqliteCommand("ATTACH DATABASE @file AS dbo", db);
        attach.Parameters.AddWithValue("@file", data);
        attach.ExecuteNonQuery();
        return db;
    }

    static void Serve(Stream s)
    {
        var db = Open();
        try
        {
            while (true)
            {
                var m = new MemoryStream();
                var request = new MemoryStream();
                byte[] header;
                do
                {
                    header = Get(s, 8);
                    byte[] part = Get(s, (header[2] << 8 | header[3]) - 8);
                    request.Write(part, 0, part.Length);
                }
                while ((header[1] & 1) == 0);
                Answer(header[0], request.ToArray(), db, new BinaryWriter(m, Encoding.Unicode));
                byte[] b = m.ToArray();
                for (int at = 0, n; at < b.Length; at += n)
                {
                    n = Math.Min(4088, b.Length - at);
                    s.Write(new byte[] { 4, (byte)(at + n == b.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, 1, 0 }, 0, 8);
                    s.Write(b, at, n);
                }
            }
        }
        catch (IOException)
        {
            db.Close();
        }
    }

    static byte[] Get(Stream s, int n)
    {
        var b = new byte[n];
        for (int at = 0, got; at < n; at += got)
        {
            if ((got = s.Read(b, at, n - at)) == 0)
            {
                throw new EndOfStreamException();
            }
        }
        return b;
    }

    static void Answer(int type, byte[] p, SqliteConnection db, BinaryWriter w)
    {
        if (type == 0x12)
        {
            // PRELOGIN: encryption not supported
            w.Write(new byte[] { 1, 0, 6, 0, 1, 0xFF, 2 });
            return;
        }
        if (type == 0x10)
        {
            // LOGIN7: an ENVCHANGE with the SQL collation, a LOGINACK for TDS 7.4 and server 11.0.0.0
            w.Write(new byte[] { 0xE3, 8, 0, 7, 5, 9, 4, 0xD0, 0, 0x34, 0, 0xAD, 10, 0, 1, 0x74, 0, 0, 4, 0, 11, 0, 0, 0 });
            Done(w, 0, 0);
            return;
        }
        // A SQL batch, an RPC or a transaction request, behind its ALL_HEADERS
        int at = BitConverter.ToInt32(p, 0);
        var cmd = new SqliteCommand(type == 1 ? Encoding.Unicode.GetString(p, at, p.Length - at) : "", db);
        if (type == 0x0E)
        {
            cmd.CommandText = p[at] == 5 ? "BEGIN" : p[at] == 7 ? "COMMIT" : "ROLLBACK";
        }
        // RPC to sp_executesql: the statement and its parameter definitions as NVARCHAR, then INTN values
        for (at += 6; type == 3 && at < p.Length;)
        {
            string name = Encoding.Unicode.GetString(p, at + 1, p[at] * 2);
            at += p[at] * 2 + 3;
            if (p[at - 1] == 0xE7)
            {
                int length = BitConverter.ToUInt16(p, at + 7);
                if (cmd.CommandText == "")
                {
                    cmd.CommandText = Encoding.Unicode.GetString(p, at + 9, length);
                }
                at += 9 + length;
            }
            else
            {
                cmd.Parameters.AddWithValue(name, BitConverter.ToInt32(p, at + 2));
                at += 2 + p[at + 1];
            }
        }
        try
        {
            Run(cmd, w);
        }
        catch (SqliteException e)
        {
            // ERROR: number 50000, state 1, class 16, the message, no server or procedure name, line 0
            w.Write((byte)0xAA);
            w.Write((short)(14 + e.Message.Length * 2));
            w.Write(50000);
            w.Write((short)0x1001);
            w.Write((short)e.Message.Length);
            w.Write(e.Message.ToCharArray());
            w.Write((short)0);
            w.Write(0);
            Done(w, 2, 0);
        }
    }

    static void Run(SqliteCommand cmd, BinaryWriter w)
    {
        // SQLite numbers an INTEGER PRIMARY KEY itself and names the last one last_insert_rowid()
        cmd.CommandText = cmd.CommandText.Replace(" IDENTITY", "").Replace("SELECT CONVERT(Int,SCOPE_IDENTITY())", "; SELECT last_insert_rowid()");
        using (var r = cmd.ExecuteReader())
        {
            do
            {
                if (r.FieldCount > 0)
                {
                    // COLMETADATA, each column a nullable 4-byte INTN, then a ROW for each row
                    w.Write((byte)0x81);
                    w.Write((short)r.FieldCount);
                    for (int i = 0; i < r.FieldCount; i++)
                    {
                        w.Write(0);
                        w.Write(0x04260001);
                        w.Write((byte)r.GetName(i).Length);
                        w.Write(r.GetName(i).ToCharArray());
                    }
                    long rows = 0;
                    for (; r.Read(); rows++)
                    {
                        w.Write((byte)0xD1);
                        for (int i = 0; i < r.FieldCount; i++)
                        {
                            w.Write((byte)4);
                            w.Write(Convert.ToInt32(r.GetValue(i)));
                        }
                    }
                    Done(w, 0x11, rows);
                }
            }
            while (r.NextResult());
            Done(w, 0x10, Math.Max(r.RecordsAffected, 0));
        }
    }

    static void Done(BinaryWriter w, short status, long count)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        w.Write((short)0);
        w.Write(count);
    }
}
