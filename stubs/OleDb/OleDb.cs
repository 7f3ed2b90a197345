// Stand-in for the System.Data.OleDb package where the build is not on Windows (the package works
// there only, and the Access engine can't be had): the connection, command and transaction that
// zClassDatabase calls, handed on to SQLite through Microsoft.Data.Sqlite. The connection string's
// Data Source names the database file; its Provider is read and left alone.
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    // ----------
    // Connessione
    // ----------
    public sealed class OleDbConnection : DbConnection
    {
        private string _ConnectionString;
        internal SqliteConnection _Sqlite = new SqliteConnection();

        public OleDbConnection(string sConnection)
        {
            ConnectionString = sConnection;
        }

        public override string ConnectionString
        {
            get { return _ConnectionString; }
            set
            {
                object oFile;
                DbConnectionStringBuilder oBuilder = new DbConnectionStringBuilder();

                // Data Source: il file del database; Provider letto e ignorato
                oBuilder.ConnectionString = value;
                oBuilder.TryGetValue("Data Source", out oFile);
                _ConnectionString = value;
                _Sqlite.ConnectionString = new SqliteConnectionStringBuilder { DataSource = Convert.ToString(oFile) }.ToString();
            }
        }

        public override string Database
        {
            // Gives SQLite's name for the database, "main", not the catalog name a real
            // OleDbConnection reports.
            get { return _Sqlite.Database; }
        }

        public override string DataSource
        {
            get { return _Sqlite.DataSource; }
        }

        public override string ServerVersion
        {
            // Reports the SQLite library's version, where a real OleDbConnection reports the
            // provider's server version.
            get { return _Sqlite.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return _Sqlite.State; }
        }

        public override void ChangeDatabase(string sDatabase)
        {
            // SqliteConnection does not support changing database and throws
            // NotSupportedException, where OleDb switches the catalog.
            _Sqlite.ChangeDatabase(sDatabase);
        }

        public override void Open()
        {
            _Sqlite.Open();
        }

        public override void Close()
        {
            _Sqlite.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel eLevel)
        {
            return new OleDbTransaction(this, _Sqlite.BeginTransaction(eLevel));
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OleDbCommand("", this);
        }

        protected override void Dispose(bool bDisposing)
        {
            if (bDisposing)
                _Sqlite.Dispose();
            base.Dispose(bDisposing);
        }
    } // OleDbConnection

    // ----------
    // Transazione
    // ----------
    public sealed class OleDbTransaction : DbTransaction
    {
        private OleDbConnection _Connection;
        internal SqliteTransaction _Sqlite;

        internal OleDbTransaction(OleDbConnection oConnection, SqliteTransaction oTransaction)
        {
            _Connection = oConnection;
            _Sqlite = oTransaction;
        }

        protected override DbConnection DbConnection
        {
            get { return _Connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return _Sqlite.IsolationLevel; }
        }

        public override void Commit()
        {
            _Sqlite.Commit();
        }

        public override void Rollback()
        {
            _Sqlite.Rollback();
        }
    } // OleDbTransaction

    // ----------
    // Comando
    // ----------
    public sealed class OleDbCommand : DbCommand
    {
        private OleDbConnection _Connection;
        private OleDbTransaction _Transaction;
        private SqliteCommand _Sqlite = new SqliteCommand();

        public OleDbCommand(string sSQL, OleDbConnection oConnection)
        {
            _Sqlite.CommandText = sSQL;
            _Connection = oConnection;
        }

        public override string CommandText
        {
            get { return _Sqlite.CommandText; }
            set { _Sqlite.CommandText = value; }
        }

        public override int CommandTimeout
        {
            get { return _Sqlite.CommandTimeout; }
            set { _Sqlite.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return _Sqlite.CommandType; }
            set { _Sqlite.CommandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        /// <summary>
        /// Starts at None here, where a real OleDbCommand starts at Both.
        /// </summary>
        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get { return _Connection; }
            set { _Connection = (OleDbConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return _Sqlite.Parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return _Transaction; }
            set { _Transaction = (OleDbTransaction)value; }
        }

        public override void Cancel()
        {
            _Sqlite.Cancel();
        }

        public override void Prepare()
        {
            zBind().Prepare();
        }

        protected override DbParameter CreateDbParameter()
        {
            // Hands out a SqliteParameter, not an OleDbParameter, so callers that cast the result
            // to OleDbParameter fail here.
            return _Sqlite.CreateParameter();
        }

        public override int ExecuteNonQuery()
        {
            return zBind().ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            return zBind().ExecuteScalar();
        }

        // il lettore resta aperto anche dopo il Dispose del comando, come per OleDb
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior eBehavior)
        {
            return zBind().ExecuteReader(eBehavior);
        }

        // lega connessione e transazione SQLite al comando
        private SqliteCommand zBind()
        {
            _Sqlite.Connection = _Connection._Sqlite;
            _Sqlite.Transaction = (_Transaction == null) ? null : _Transaction._Sqlite;
            return _Sqlite;
        }
    } // OleDbCommand
}
