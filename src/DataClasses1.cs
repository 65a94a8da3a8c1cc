/*
 * Maps a SQL Server table of integers for LINQ to SQL. The context class exposes the table as
 * Numbers, and each Number row holds a database-generated key and a digit value. Property setters
 * raise change notifications so a context can track edits before SubmitChanges writes them. The
 * parameterless constructor takes its connection string from the application settings. The other
 * constructors take a connection string or an existing connection, and can also take a different
 * mapping source.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;

namespace _0003
{
    [global::System.Data.Linq.Mapping.DatabaseAttribute(Name = "abc")]
    public class DataClasses1DataContext : System.Data.Linq.DataContext
    {

        /// <summary>
        /// Every constructor that takes no mapping source uses this one static instance, so the
        /// mapping attributes on Number are read through a single source.
        /// </summary>
        private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();

        /// <summary>
        /// The connection string comes from Settings.Default.abcConnectionString, which reads the
        /// configuration file and falls back to the default value in that property's attribute.
        /// </summary>
        public DataClasses1DataContext() :
                base(global::_0003.Properties.Settings.Default.abcConnectionString, mappingSource)
        {
        }

        public DataClasses1DataContext(string connection) :
                base(connection, mappingSource)
        {
        }

        public DataClasses1DataContext(System.Data.IDbConnection connection) :
                base(connection, mappingSource)
        {
        }

        public DataClasses1DataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) :
                base(connection, mappingSource)
        {
        }

        public DataClasses1DataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) :
                base(connection, mappingSource)
        {
        }

        public System.Data.Linq.Table<Number> Numbers
        {
            get
            {
                // The query runs only when the returned table is enumerated; building a query on
                // it sends nothing to the database.
                return this.GetTable<Number>();
            }
        }
    }

    [global::System.Data.Linq.Mapping.TableAttribute(Name = "dbo.Number")]
    public class Number : INotifyPropertyChanging, INotifyPropertyChanged
    {

        /// <summary>
        /// One shared, nameless args object is sent with every PropertyChanging event, so handlers
        /// can't tell from it which property is about to change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private int _IDNumber;

        private int _digit;

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        public Number()
        {
        }

        /// <summary>
        /// The database fills this identity key on insert, and AutoSync.OnInsert copies the
        /// generated value back into _IDNumber after SubmitChanges.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_IDNumber", AutoSync = AutoSync.OnInsert, DbType = "Int NOT NULL IDENTITY", IsPrimaryKey = true, IsDbGenerated = true)]
        public int IDNumber
        {
            get
            {
                return this._IDNumber;
            }
            set
            {
                // Assigning the current value again raises neither event.
                if ((this._IDNumber != value))
                {
                    // The changing event fires before the field is written, so a listener can
                    // still read the old value.
                    this.SendPropertyChanging();
                    this._IDNumber = value;
                    this.SendPropertyChanged("IDNumber");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_digit", DbType = "Int NOT NULL")]
        public int digit
        {
            get
            {
                return this._digit;
            }
            set
            {
                if ((this._digit != value))
                {
                    this.SendPropertyChanging();
                    this._digit = value;
                    this.SendPropertyChanged("digit");
                }
            }
        }

        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                // Unlike the changing event, a new args object carrying the property name is built
                // for each change.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
