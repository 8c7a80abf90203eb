// Stand-in for the Microsoft Jet 4.0 OLE DB provider (Access .mdb files), which exists only on Windows.
// An .mdb path is opened as an SQLite database through Mono.Data.Sqlite; Jet's own functions that the
// client's SQL calls (Now, DateAdd, CInt, CLng) are added. A missing file is built from the SQL text of the
// same name beside it (x.mdb from x.sql), otherwise opening fails as Jet's does.
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;

namespace Microsoft.Jet.OLEDB
{
    public class JetFactory : DbProviderFactory
    {
        static JetFactory()
        {
            SqliteFunction.RegisterFunction(typeof(Now));
            SqliteFunction.RegisterFunction(typeof(DateAdd));
            SqliteFunction.RegisterFunction(typeof(CInt));
            SqliteFunction.RegisterFunction(typeof(CLng));
        }

        public override DbConnection CreateConnection() { return new JetConnection(); }
        public override DbCommand CreateCommand() { return new SqliteCommand(); }
        public override DbDataAdapter CreateDataAdapter() { return new SqliteDataAdapter(); }
        public override DbParameter CreateParameter() { return new SqliteParameter(); }

        [SqliteFunction(Name = "Now", Arguments = 0, FuncType = FunctionType.Scalar)]
        class Now : SqliteFunction
        {
            public override object Invoke(object[] args) { return DateTime.Now; }
        }

        /// <summary>DateAdd(interval, number, date) with Jet's interval codes.</summary>
        [SqliteFunction(Name = "DateAdd", Arguments = 3, FuncType = FunctionType.Scalar)]
        class DateAdd : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                DateTime date = args[2] is DateTime ? (DateTime)args[2] : DateTime.Parse(Convert.ToString(args[2], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                double n = Convert.ToDouble(args[1], CultureInfo.InvariantCulture);
                switch (Convert.ToString(args[0]).ToLowerInvariant())
                {
                    case "s": return date.AddSeconds(n);
                    case "n": return date.AddMinutes(n);
                    case "h": return date.AddHours(n);
                    case "d": case "y": case "w": return date.AddDays(n);
                    case "ww": return date.AddDays(7 * n);
                    case "m": return date.AddMonths((int)n);
                    case "q": return date.AddMonths(3 * (int)n);
                    case "yyyy": return date.AddYears((int)n);
                }
                throw new ArgumentException("DateAdd: invalid interval " + args[0]);
            }
        }

        [SqliteFunction(Name = "CInt", Arguments = 1, FuncType = FunctionType.Scalar)]
        class CInt : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return Convert.ToInt16(Convert.ToDouble(args[0], CultureInfo.InvariantCulture));
            }
        }

        [SqliteFunction(Name = "CLng", Arguments = 1, FuncType = FunctionType.Scalar)]
        class CLng : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return Convert.ToInt32(Convert.ToDouble(args[0], CultureInfo.InvariantCulture));
            }
        }
    }

    /// <summary>
    /// A connection to one Jet file: "Provider=...;Data source=dir\name.mdb".
    /// </summary>
    public class JetConnection : DbConnection
    {
        private SqliteConnection inner = new SqliteConnection();
        private string connectionString = "";

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value ?? "";
                var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
                string file = builder.ContainsKey("Data Source") ? ((string)builder["Data Source"]).Replace('\\', '/') : "";
                string script = Path.ChangeExtension(file, ".sql");
                bool build = file != "" && !File.Exists(file) && File.Exists(script);
                // Write-ahead logging lets one connection write while another still reads, as Jet does.
                inner.ConnectionString = "Data Source=" + file + ";Journal Mode=Wal;FailIfMissing=" + (!build);
                if (build)
                {
                    inner.Open();
                    using (var command = inner.CreateCommand())
                    {
                        command.CommandText = File.ReadAllText(script);
                        command.ExecuteNonQuery();
                    }
                    inner.Close();
                }
            }
        }

        public override string Database { get { return inner.Database; } }
        public override string DataSource { get { return inner.DataSource; } }
        public override string ServerVersion { get { return inner.ServerVersion; } }
        public override ConnectionState State { get { return inner.State; } }
        public override void Open() { inner.Open(); }
        public override void Close() { inner.Close(); }
        public override void ChangeDatabase(string databaseName) { inner.ChangeDatabase(databaseName); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return inner.BeginTransaction(isolationLevel); }
        protected override DbCommand CreateDbCommand() { return inner.CreateCommand(); }
        protected override DbProviderFactory DbProviderFactory { get { return new JetFactory(); } }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
