/*
 * Reads the connection string named "abc" from the configuration file and selects the Number rows
 * whose digit is even and greater than 6. It prints those digits on one line, separated by spaces,
 * then waits for a key and returns 0.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Data.Linq;
using _0003;

class Program
{
    public static int Main()
    {
        // An absent entry makes the indexer return null and the next line throw.
        const string connectionStringName = "abc";
        var cs = ConfigurationManager.ConnectionStrings[connectionStringName].ConnectionString;
        // A plain DataContext is used here, and the table attributes on Number are enough to map
        // the query.
        DataContext NumbersDB = new DataContext(cs);
        Table<Number> Numbers = NumbersDB.GetTable<Number>();
        IQueryable<Number> NumEvenExpr =
        from val in Numbers
        where (val.digit % 2 == 0 && val.digit > 6)
        select val;

        // The query is sent to the database here, when enumeration starts, not when it is
        // declared.
        foreach (var number in NumEvenExpr)
        {
          Console.Write("{0} ", number.digit);
        }
        Console.WriteLine();
        // Keeps the console window open until a key is pressed.
        Console.ReadKey();
        return 0;
    }
}

namespace _0003.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {

        /// <summary>
        /// Synchronized wraps the single shared instance so access to it from several threads is
        /// serialized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=sqlhost.example\\MSSQLSERVER2012;Initial Catalog=abc;Integrated Security=True")]
        public string abcConnectionString
        {
            get
            {
                return ((string)(this["abcConnectionString"]));
            }
        }
    }
}
