using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using _0003;
using Xunit;

// Each test gets the SQL Server stand-in on a fresh data file made by src/abc.sql.
public class ProgramTests : IDisposable
{
    static readonly string bin = AppDomain.CurrentDomain.BaseDirectory;

    readonly Process server;

    public ProgramTests()
    {
        string data = Path.GetTempFileName();
        // Only the unique path is kept, so the server starts on a fresh data file.
        File.Delete(data);
        server = Mono("SqlServer.exe", data + " " + Path.Combine(bin, "../../../../src/abc.sql"));
        // Blocks until the server prints its listening line, so no test connects before the
        // listener is up.
        server.StandardOutput.ReadLine();
    }

    public void Dispose()
    {
        // Pooled connections point at this server's port, and the next test's server would
        // otherwise get reused ones.
        SqlConnection.ClearAllPools();
        server.Kill();
        server.WaitForExit();
    }

    static Process Mono(string exe, string arguments)
    {
        var start = new ProcessStartInfo("mono", Path.Combine(bin, exe) + " " + arguments);
        start.UseShellExecute = false;
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        return Process.Start(start);
    }

    [Fact]
    public void MainPrintsTheEvenDigitsAboveSix()
    {
        var program = Mono("../../../../src/bin/Debug/net48/Program.exe", "");
        // Closing stdin gives the program end of input instead of leaving it waiting.
        program.StandardInput.Close();
        Assert.Equal("8 10 \n", program.StandardOutput.ReadToEnd());
    }

    // Mono's settings provider reads only the entry assembly's configuration, so the default
    // constructor is tried in this assembly's Main, in a process of its own.
    static void Main()
    {
        Console.Write(string.Join(" ", new DataClasses1DataContext().Numbers.Select(n => n.digit)));
    }

    [Fact]
    public void TheDefaultContextListsTheNumbersThroughItsSetting()
    {
        Assert.Equal("4 7 8 10", Mono("Tests.exe", "").StandardOutput.ReadToEnd());
    }

    [Fact]
    public void SubmitChangesSavesAnInsertAndAnEditAndRefusesAStaleEdit()
    {
        string abc = ConfigurationManager.ConnectionStrings["abc"].ConnectionString;
        var added = new Number { digit = 5 };
        var db = new DataClasses1DataContext(abc);
        db.Numbers.InsertOnSubmit(added);
        db.SubmitChanges();
        // The new key comes back through the server's rewrite of SCOPE_IDENTITY to
        // last_insert_rowid().
        Assert.Equal(5, added.IDNumber);

        db = new DataClasses1DataContext(abc);
        var loaded = db.Numbers.Single(n => n.IDNumber == 5);
        var stale = new DataClasses1DataContext(abc);
        stale.Numbers.Single(n => n.IDNumber == 5).digit = 1;
        var raised = new List<string>();
        loaded.PropertyChanging += (sender, e) => raised.Add("changing");
        loaded.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
        // Assigning the current value raises no events and records no update.
        loaded.digit = 5;
        Assert.Empty(raised);
        Assert.Empty(db.GetChangeSet().Updates);
        loaded.digit = 12;
        Assert.Equal(new[] { "changing", "digit" }, raised);
        db.SubmitChanges();
        // The stale context still expects digit 5, so its conditional UPDATE matches no row and
        // LINQ to SQL reports a conflict.
        Assert.Throws<ChangeConflictException>(() => stale.SubmitChanges());
        Assert.Equal(12, new DataClasses1DataContext(abc).Numbers.Single(n => n.IDNumber == 5).digit);
    }
}
