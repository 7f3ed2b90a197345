/*
 * Wraps one ADO.NET connection whose provider follows the connection type: SqlClient for
 * MSSQLServer, OleDb for MSAccess and ODBC for the rest, with Oracle refused on open. A second,
 * real database type chooses the dialect text (string and date delimiters, wildcards) that
 * zSQLReplaceParameters puts in place of tokens such as <SD> and <WM> in query text. Callers
 * construct the object, call zManageConnection(Open), run commands, readers or transactions
 * against the shared connection field, and finally call zManageConnection(Close). Query methods
 * build their command through zGetCommandByDatabaseType, which returns null when no connection is
 * open.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;

public class zClassDatabase
{

    public enum zConnectionOperations
    {
        Open = 0,
        Close = 1,
        TestOpen = 2,
    }

    public enum zDatabaseTypes
    {
        MSSQLServer = 0,
        Oracle = 1,
        MySQL = 2,
        MSAccess = 3,
        Other = 4,
    }

    /// <summary>
    /// Decides which ADO.NET provider classes are created and cast to.
    /// </summary>
    private zDatabaseTypes _DatabaseTypologyConnection;
    /// <summary>
    /// Decides the dialect values below, and it may differ from the connection type: a connection
    /// type of Other with a real type of MSAccess opens through ODBC but uses #, * and ?.
    /// </summary>
    private zDatabaseTypes _DatabaseTypologyReal;
    private string _Connection;
    private string _TableHeader;
    private int _CommandTimeout;
    private string _DateFormat;
    private string _StringDelimiter;
    private string _DateDelimiter;
    private string _WildcardMultiple;
    private string _WildcardSingle;
    /// <summary>
    /// Text for the &lt;WD&gt; token: "* " under MSAccess and empty elsewhere.
    /// </summary>
    private string _WildcardDelete;
    /// <summary>
    /// The one live connection shared by all commands and transactions. It is null before Open and
    /// after Close.
    /// </summary>
    private DbConnection _GenericDatabaseConnection;

    public zClassDatabase(string sConnection, zDatabaseTypes eDatabaseTypeConnection, zDatabaseTypes eDatabaseTypeReal, string sTableHeader = "", int iCommandTimeout = 60, string sDateFormat = "")
    {
        string sError = "";
        // Trims the connection string and throws zClassCustomException if nothing is left. A
        // negative timeout is raised to 0. The dialect settings default to the single quote and
        // the % and _ wildcards, and switch to #, * and ? when the real type is MSAccess.
        _Connection = sConnection.Trim();
        if (_Connection.Length == 0)
            sError = "Invalid or empty connection string";

        if (sError.Length == 0)
        {
            _DatabaseTypologyConnection = eDatabaseTypeConnection;
            _DatabaseTypologyReal = eDatabaseTypeReal;
            _TableHeader = sTableHeader.Trim();
            _CommandTimeout = iCommandTimeout;
            _DateFormat = sDateFormat.Trim();
            if (_CommandTimeout < 0)
                _CommandTimeout = 0;
            _StringDelimiter = "'";
            _DateDelimiter = "'";
            if (eDatabaseTypeReal == zDatabaseTypes.MSAccess)
                _DateDelimiter = "#";
            _WildcardMultiple = "%";
            if (eDatabaseTypeReal == zDatabaseTypes.MSAccess)
                _WildcardMultiple = "*";
            _WildcardSingle = "_";
            if (eDatabaseTypeReal == zDatabaseTypes.MSAccess)
                _WildcardSingle = "?";
            _WildcardDelete = "";
            if (eDatabaseTypeReal == zDatabaseTypes.MSAccess)
                _WildcardDelete = "* ";
        }
        if (sError.Length > 0)
            throw new zClassCustomException(sError);
    }

    public string zConnection
    {
        get
        {
            return _Connection;
        }
    }

    public zClassDatabase.zDatabaseTypes zDatabaseTypologyConnection
    {
        get
        {
            return _DatabaseTypologyConnection;
        }
    }

    public zClassDatabase.zDatabaseTypes zDatabaseTypologyReal
    {
        get
        {
            return _DatabaseTypologyReal;
        }
    }

    public string zTableHeader
    {
        get
        {
            return _TableHeader;
        }
    }

    public int zCommandTimeout
    {
        get
        {
            return _CommandTimeout;
        }
        set
        {
            _CommandTimeout = value;
        }
    }

    public string zDateFormat
    {
        get
        {
            return _DateFormat;
        }
        set
        {
            _DateFormat = value;
        }
    }

    public string zStringDelimiter
    {
        get
        {
            return _StringDelimiter;
        }
        set
        {
            _StringDelimiter = value;
        }
    }

    public string zDateDelimiter
    {
        get
        {
            return _DateDelimiter;
        }
        set
        {
            _DateDelimiter = value;
        }
    }

    public string zWildcardMultiple
    {
        get
        {
            return _WildcardMultiple;
        }
        set
        {
            _WildcardMultiple = value;
        }
    }

    public string zWildcardSingle
    {
        get
        {
            return _WildcardSingle;
        }
        set
        {
            _WildcardSingle = value;
        }
    }

    public string zWildcardDelete
    {
        get
        {
            return _WildcardDelete;
        }
        set
        {
            _WildcardDelete = value;
        }
    }

    public string zSQLReplaceParameters(string sSQL)
    {
        string sRetValue;

        sRetValue = sSQL.Trim();
        // Tokens are replaced as plain, case-sensitive text. With TableHeader "dbo." and real type
        // MSAccess, "Select * From <TH>T Where N Like <SD>A<WM><SD>" becomes "Select * From dbo.T
        // Where N Like 'A*'".
        sRetValue = sRetValue.Replace("<TH>", _TableHeader);
        sRetValue = sRetValue.Replace("<SD>", _StringDelimiter);
        sRetValue = sRetValue.Replace("<DD>", _DateDelimiter);
        sRetValue = sRetValue.Replace("<WM>", _WildcardMultiple);
        sRetValue = sRetValue.Replace("<WS>", _WildcardSingle);
        sRetValue = sRetValue.Replace("<WD>", _WildcardDelete);
        return sRetValue;
    }

    public DbCommand zGetCommandByDatabaseType(string sSQL, bool bReplaceStringParameters = true)
    {
        DbCommand retValue = null;

        // Returns null when no connection is open, so callers that use the result at once need
        // Open to have been called first.
        if (_GenericDatabaseConnection != null)
        {
            sSQL = sSQL.Trim();
            if (bReplaceStringParameters)
                sSQL = zSQLReplaceParameters(sSQL);

            // The cast must match the provider that zManageConnection created, and both branch on
            // the same connection type, so the two stay consistent.
            if (_DatabaseTypologyConnection == zDatabaseTypes.MSSQLServer)
                retValue = new SqlCommand(sSQL, (SqlConnection)_GenericDatabaseConnection);
            else
            {
                if (_DatabaseTypologyConnection == zDatabaseTypes.Oracle)
                    retValue = null;
                else
                {
                    if (_DatabaseTypologyConnection == zDatabaseTypes.MSAccess)
                        retValue = new OleDbCommand(sSQL, (OleDbConnection)_GenericDatabaseConnection);
                    else
                        retValue = new OdbcCommand(sSQL, (OdbcConnection)_GenericDatabaseConnection);
                }
            }

            retValue.CommandTimeout = _CommandTimeout;
        }

        return retValue;
    }

    public DbCommand zGetCommandByDatabaseType(SqlTransaction oDBTransaction, string sSQL, bool bReplaceStringParameters = true)
    {
        DbCommand retValue = null;

        if (_GenericDatabaseConnection != null)
        {
            sSQL = sSQL.Trim();
            if (bReplaceStringParameters)
                sSQL = zSQLReplaceParameters(sSQL);

            // Always builds a SqlCommand, so this overload only works when the connection type is
            // MSSQLServer; otherwise the cast throws InvalidCastException. The transaction should
            // come from zBeginTransactionSql on the same connection.
            retValue = new SqlCommand(sSQL, (SqlConnection)_GenericDatabaseConnection);
            retValue.CommandTimeout = _CommandTimeout;
            retValue.Transaction = oDBTransaction;
        }
        return retValue;
    }

    public DbCommand zGetCommandByDatabaseType(OdbcTransaction oDBTransaction, string sSQL, bool bReplaceStringParameters = true)
    {
        DbCommand retValue = null;

        if (_GenericDatabaseConnection != null)
        {
            sSQL = sSQL.Trim();
            if (bReplaceStringParameters)
                sSQL = zSQLReplaceParameters(sSQL);

            // ODBC counterpart, which needs an OdbcConnection. zManageConnection creates one for
            // the MySQL and Other connection types.
            retValue = new OdbcCommand(sSQL, (OdbcConnection)_GenericDatabaseConnection);
            retValue.CommandTimeout = _CommandTimeout;
            retValue.Transaction = oDBTransaction;
        }
        return retValue;
    }

    public DbCommand zGetCommandByDatabaseType(OleDbTransaction oDBTransaction, string sSQL, bool bReplaceStringParameters = true)
    {
        DbCommand retValue = null;

        if (_GenericDatabaseConnection != null)
        {
            sSQL = sSQL.Trim();
            if (bReplaceStringParameters)
                sSQL = zSQLReplaceParameters(sSQL);

            // OleDb counterpart, which needs the MSAccess connection type, the only one opened
            // through OleDbConnection.
            retValue = new OleDbCommand(sSQL, (OleDbConnection)_GenericDatabaseConnection);
            retValue.CommandTimeout = _CommandTimeout;
            retValue.Transaction = oDBTransaction;
        }
        return retValue;
    }

    public bool zManageConnection(zConnectionOperations eOperation)
    {
        bool bRetValue = true;

        // Open and Close both first close and dispose any existing connection, so Open always
        // starts a fresh one and a second Close does nothing more.
        if ((eOperation == zConnectionOperations.Open) || (eOperation == zConnectionOperations.Close))
        {
            if (_GenericDatabaseConnection != null)
            {
                if (_GenericDatabaseConnection.State != ConnectionState.Closed)
                    _GenericDatabaseConnection.Close();
                _GenericDatabaseConnection.Dispose();
                _GenericDatabaseConnection = null;
            }
        }

        // Oracle throws here after the previous connection has been released, leaving the field
        // null. If the provider's Open throws, the field keeps the unopened connection, and the
        // next Open or Close disposes it.
        if (eOperation == zConnectionOperations.Open)
        {
            if (_DatabaseTypologyConnection == zDatabaseTypes.MSSQLServer)
                _GenericDatabaseConnection = new SqlConnection(_Connection);
            else
            {
                if (_DatabaseTypologyConnection == zDatabaseTypes.Oracle)
                    throw new zClassCustomException("Oracle connection not supported");
                else
                {
                    if (_DatabaseTypologyConnection == zDatabaseTypes.MSAccess)
                        _GenericDatabaseConnection = new OleDbConnection(_Connection);
                    else
                        _GenericDatabaseConnection = new OdbcConnection(_Connection);
                }
            }
            _GenericDatabaseConnection.Open();
        }
        else
        {
            // TestOpen changes nothing and reports true only for an existing connection in any
            // state other than Closed. Open and Close report true whenever they return.
            if (eOperation == zConnectionOperations.TestOpen)
            {
                bRetValue = false;
                if (_GenericDatabaseConnection != null)
                    bRetValue = _GenericDatabaseConnection.State != ConnectionState.Closed;
            }
        }
        return bRetValue;
    }

    public string zSQLReturn(string sSQL, bool bReplaceStringParameters = true)
    {
        string sRetValue = "";

        // Returns the first column of the first row as text. No rows gives "", and a database NULL
        // also gives "" through DBNull's ToString.
        using (DbCommand oDBCommand = zGetCommandByDatabaseType(sSQL, bReplaceStringParameters))
        {
            object oDato = oDBCommand.ExecuteScalar();
            if (oDato != null)
            {
                sRetValue = oDato.ToString();
                oDato = null;
            }
        }
        return sRetValue;
    }

    public int zExecuteSQLCommand(string sSQLCommand, bool bSync = true, bool bReplaceStringParameters = true)
    {
        int iRetValue = 0;

        using (DbCommand oCommand = zGetCommandByDatabaseType(sSQLCommand, bReplaceStringParameters))
        {
            // With bSync false the async call is still waited on, so both paths block and return
            // the affected row count.
            if (bSync)
                iRetValue = oCommand.ExecuteNonQuery();
            else
                iRetValue = oCommand.ExecuteNonQueryAsync().GetAwaiter().GetResult();
        }

        return iRetValue;
    }

    public int zExecuteSQLCommand(SqlTransaction oDBTransaction, string sSQLCommand, bool bSync = true, bool bReplaceStringParameters = true)
    {
        int iRetValue = 0;
        
        // Same as the plain overload, but the command is enlisted in the given transaction through
        // the matching zGetCommandByDatabaseType overload.
        using (DbCommand oCommand = zGetCommandByDatabaseType(oDBTransaction, sSQLCommand, bReplaceStringParameters))
        {
            if (bSync)
                iRetValue = oCommand.ExecuteNonQuery();
            else
                iRetValue = oCommand.ExecuteNonQueryAsync().GetAwaiter().GetResult();
        }

        return iRetValue;
    }

    public int zExecuteSQLCommand(OdbcTransaction oDBTransaction, string sSQLCommand, bool bSync = true, bool bReplaceStringParameters = true)
    {
        int iRetValue = 0;

        using (DbCommand oCommand = zGetCommandByDatabaseType(oDBTransaction, sSQLCommand, bReplaceStringParameters))
        {
            if (bSync)
                iRetValue = oCommand.ExecuteNonQuery();
            else
                iRetValue = oCommand.ExecuteNonQueryAsync().GetAwaiter().GetResult();
        }

        return iRetValue;
    }

    public int zExecuteSQLCommand(OleDbTransaction oDBTransaction, string sSQLCommand, bool bSync = true, bool bReplaceStringParameters = true)
    {
        int iRetValue = 0;

        using (DbCommand oCommand = zGetCommandByDatabaseType(oDBTransaction, sSQLCommand, bReplaceStringParameters))
        {
            if (bSync)
                iRetValue = oCommand.ExecuteNonQuery();
            else
                iRetValue = oCommand.ExecuteNonQueryAsync().GetAwaiter().GetResult();
        }

        return iRetValue;
    }

    public DataTable zDataTable(string sSQL, bool bReplaceStringParameters = true)
    {
        DataTable dtRetValue = new DataTable();

        using (DbCommand oCommand = zGetCommandByDatabaseType(sSQL, bReplaceStringParameters))
        {
            // All rows are loaded into the DataTable before the reader and command are disposed,
            // so the result stays usable after the connection closes.
            using (DbDataReader oDr = oCommand.ExecuteReader())
            {
                dtRetValue.Load(oDr);
                oDr.Close();
            }
        }

        return dtRetValue;
    }

    public DbDataReader zDataReader(string sSQL, bool bReplaceStringParameters = true)
    {
        DbDataReader retValue;

        using (DbCommand oCommand = zGetCommandByDatabaseType(sSQL, bReplaceStringParameters))
        {
            // The reader is returned open after its command has been disposed. The caller owns it,
            // must close it, and must keep the connection open while reading.
            retValue = oCommand.ExecuteReader();
        }

        return retValue;
    }

    public DbDataReader zDataReader(SqlTransaction oDBTransaction, string sSQL, bool bReplaceStringParameters = true)
    {
        DbDataReader retValue;

        using (DbCommand oCommand = zGetCommandByDatabaseType(oDBTransaction, sSQL, bReplaceStringParameters))
        {
            retValue = oCommand.ExecuteReader();
        }

        return retValue;
    }

    public DbDataReader zDataReader(OdbcTransaction oDBTransaction, string sSQL, bool bReplaceStringParameters = true)
    {
        DbDataReader retValue;

        using (DbCommand oCommand = zGetCommandByDatabaseType(oDBTransaction, sSQL, bReplaceStringParameters))
        {
            retValue = oCommand.ExecuteReader();
        }

        return retValue;
    }

    public DbDataReader zDataReader(OleDbTransaction oDBTransaction, string sSQL, bool bReplaceStringParameters = true)
    {
        DbDataReader retValue;

        using (DbCommand oCommand = zGetCommandByDatabaseType(oDBTransaction, sSQL, bReplaceStringParameters))
        {
            retValue = oCommand.ExecuteReader();
        }

        return retValue;
    }

    public bool zSetMSSQLServerDateFormat()
    {
        // The query runs only when either the connection type or the real type is MSSQLServer;
        // otherwise the method returns false without querying.
        bool retValue = ((_DatabaseTypologyConnection == zDatabaseTypes.MSSQLServer) || (_DatabaseTypologyReal == zDatabaseTypes.MSSQLServer));

        if (retValue)
        {
            // Reads the date order of the session language, such as "dmy". Values outside the six
            // known orders are discarded, and the method then returns false and leaves _DateFormat
            // as it was.
            string sQuery = "Select Lower([dateformat]) date_format From master.dbo.syslanguages Where name = @@LANGUAGE";
            string sDateFormat = zSQLReturn(sQuery, false);
            sDateFormat = sDateFormat.Trim();
            if (("|dmy|dym|mdy|myd|ymd|ydm|").IndexOf("|" + sDateFormat + "|") < 0)
                sDateFormat = "";
            retValue = (sDateFormat.Length > 0);
            if (retValue)
            {
                // Turns the order into a .NET pattern. "dmy" becomes "/dd//MM//yyyy/", then
                // "/dd/MM/yyyy/", and zRemoveLeftRight strips the outer slashes to give
                // "dd/MM/yyyy".
                sDateFormat = sDateFormat.Replace("d", "/dd/").Replace("m", "/MM/").Replace("y", "/yyyy/");
                sDateFormat = sDateFormat.Replace("//", "/");
                sDateFormat = zClassString.zRemoveLeftRight(sDateFormat, "/");
                _DateFormat = sDateFormat;
            }
        }
        return retValue;
    }

    /// <summary>
    /// Matches the trimmed name without regard to case against MSSQLSERVER, ORACLE, MYSQL and
    /// MSACCESS. Any other name maps to Other, which opens through ODBC.
    /// </summary>
    public static zDatabaseTypes zGetDatabaseTypeFromString(string sDatabaseType)
    {
        zDatabaseTypes retValue = zDatabaseTypes.Other;

        sDatabaseType = sDatabaseType.Trim().ToUpper();

        if (sDatabaseType == "MSSQLSERVER")
            retValue = zDatabaseTypes.MSSQLServer;
        else
        {
            if (sDatabaseType == "ORACLE")
                retValue = zDatabaseTypes.Oracle;
            else
            {
                if (sDatabaseType == "MYSQL")
                    retValue = zDatabaseTypes.MySQL;
                else
                {
                    if (sDatabaseType == "MSACCESS")
                        retValue = zDatabaseTypes.MSAccess;
                }
            }
        }

        return retValue;
    }

    public SqlTransaction zBeginTransactionSql()
    {
        // Begins on the shared connection, which must be open. The cast throws
        // InvalidCastException when the provider is not SqlClient. Pass the result to the
        // SqlTransaction overloads.
        return (SqlTransaction)_GenericDatabaseConnection.BeginTransaction();
    }

    public OdbcTransaction zBeginTransactionOdbc()
    {
        // Needs an ODBC connection, that is, the MySQL or Other connection type, and the result
        // goes to the OdbcTransaction overloads.
        return (OdbcTransaction)_GenericDatabaseConnection.BeginTransaction();
    }

    public OleDbTransaction zBeginTransactionOleDb()
    {
        // Needs the MSAccess connection type, and the result goes to the OleDbTransaction
        // overloads.
        return (OleDbTransaction)_GenericDatabaseConnection.BeginTransaction();
    }

    public void zCommitTransaction(SqlTransaction oTransaction)
    {
        oTransaction.Commit();
    }

    public void zCommitTransaction(OdbcTransaction oTransaction)
    {
        oTransaction.Commit();
    }

    public void zCommitTransaction(OleDbTransaction oTransaction)
    {
        oTransaction.Commit();
    }

    public void zRollbackTransaction(SqlTransaction oTransaction)
    {
        oTransaction.Rollback();
    }

    public void zRollbackTransaction(OdbcTransaction oTransaction)
    {
        oTransaction.Rollback();
    }

    public void zRollbackTransaction(OleDbTransaction oTransaction)
    {
        oTransaction.Rollback();
    }

    public SqlConnection zConnectionSql()
    {
        // Exposes the shared connection as the provider type. A null field yields null, and a
        // different provider throws InvalidCastException.
        return (SqlConnection)_GenericDatabaseConnection;
    }

    public OdbcConnection zConnectionOdbc()
    {
        return (OdbcConnection)_GenericDatabaseConnection;
    }

    public OleDbConnection zConnectionOledb()
    {
        return (OleDbConnection)_GenericDatabaseConnection;
    }
}
