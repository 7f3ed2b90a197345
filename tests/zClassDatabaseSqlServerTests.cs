/*
 * Runs zClassDatabase with the MSSQLServer type against a server object that each test creates
 * with port 0 and a temporary file, and stops in Dispose. zOpen builds the connection string from
 * the server's zPort, with encryption and pooling off, and opens a new zClassDatabase. A test can
 * therefore open a second connection with extra settings, such as a login language. The tests
 * cover commands, NULL and text-typed values, transactions, errors and the date format read from
 * the login language.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Xunit;

// zClassDatabase con zDatabaseTypes.MSSQLServer, sullo stand-in di SQL Server (stubs/SqlServer) avviato qui
public class zClassDatabaseSqlServerTests : IDisposable
{
    private string _File = Path.GetTempFileName();
    private zClassSqlServerStandIn _Server;
    private zClassDatabase _Db;

    public zClassDatabaseSqlServerTests()
    {
        _Server = new zClassSqlServerStandIn(0, _File);
        _Db = zOpen("");
        _Db.zExecuteSQLCommand("Create Table zt_items (id Integer, name Text)");
    }

    public void Dispose()
    {
        // The connection is closed before the server stops, and the file is removed last.
        _Db.zManageConnection(zClassDatabase.zConnectionOperations.Close);
        _Server.zStop();
        File.Delete(_File);
    }

    private zClassDatabase zOpen(string sMore)
    {
        // sMore is appended last, so it can add a key such as Current Language.
        string sConnection = "Data Source=127.0.0.1," + _Server.zPort + ";User ID=zclasses;Password=zclasses;Encrypt=false;Pooling=false;" + sMore;
        zClassDatabase oDb = new zClassDatabase(sConnection, zClassDatabase.zDatabaseTypes.MSSQLServer, zClassDatabase.zDatabaseTypes.MSSQLServer);
        oDb.zManageConnection(zClassDatabase.zConnectionOperations.Open);
        return oDb;
    }

    [Fact]
    public void zManageConnection_OpensTestsAndCloses()
    {
        Assert.True(_Db.zManageConnection(zClassDatabase.zConnectionOperations.TestOpen));
        Assert.Equal(ConnectionState.Open, _Db.zConnectionSql().State);
        _Db.zManageConnection(zClassDatabase.zConnectionOperations.Close);
        Assert.False(_Db.zManageConnection(zClassDatabase.zConnectionOperations.TestOpen));
    }

    [Fact]
    public void zCommands_ReturnWhatTheSqlComputes()
    {
        Assert.Equal(2, _Db.zExecuteSQLCommand("Insert Into zt_items Values (1, <SD>alpha<SD>), (2, <SD>beta<SD>)"));
        Assert.Equal("1", _Db.zSQLReturn("Select Count(*) From zt_items Where name Like <SD>al<WM><SD>"));
        // The Update sets one row's name to NULL and returns 1 affected row.
        Assert.Equal(1, _Db.zExecuteSQLCommand("Update zt_items Set name = Null Where id = 1"));

        DataTable dtItems = _Db.zDataTable("Select id, name From zt_items Order By id");
        Assert.Equal(2, dtItems.Rows.Count);
        // Values come back as text, so id reads as "2", while the NULL name arrives as
        // DBNull.Value.
        Assert.Equal("2", dtItems.Rows[1]["id"]);
        Assert.Equal(DBNull.Value, dtItems.Rows[0]["name"]);

        using (DbDataReader oReader = _Db.zDataReader("Select name From zt_items Where id = 2"))
        {
            Assert.True(oReader.Read());
            Assert.Equal("beta", oReader.GetString(0));
        }
    }

    [Fact]
    public void zTransactions_CommitKeepsAndRollbackDrops()
    {
        SqlTransaction oTransaction = _Db.zBeginTransactionSql();
        _Db.zExecuteSQLCommand(oTransaction, "Insert Into zt_items Values (1, 'kept')");
        _Db.zCommitTransaction(oTransaction);

        oTransaction = _Db.zConnectionSql().BeginTransaction();
        // The call with false also returns the affected row count, 1.
        Assert.Equal(1, _Db.zExecuteSQLCommand(oTransaction, "Insert Into zt_items Values (2, 'dropped')", false));
        using (DbDataReader oReader = _Db.zDataReader(oTransaction, "Select Count(*) From zt_items"))
        {
            Assert.True(oReader.Read());
            // Inside the open transaction the count reads as the text "2".
            Assert.Equal("2", oReader.GetString(0));
        }
        _Db.zRollbackTransaction(oTransaction);

        Assert.Equal("kept", _Db.zSQLReturn("Select Group_Concat(name) From zt_items"));
    }

    [Fact]
    public void zSetMSSQLServerDateFormat_FollowsTheLoginLanguage()
    {
        // With the default login language the format is MM/dd/yyyy. A login with Current
        // Language=Italiano gives dd/MM/yyyy.
        Assert.True(_Db.zSetMSSQLServerDateFormat());
        Assert.Equal("MM/dd/yyyy", _Db.zDateFormat);

        zClassDatabase oItalian = zOpen("Current Language=Italiano");
        Assert.True(oItalian.zSetMSSQLServerDateFormat());
        Assert.Equal("dd/MM/yyyy", oItalian.zDateFormat);
        oItalian.zManageConnection(zClassDatabase.zConnectionOperations.Close);
    }

    [Fact]
    public void zExecuteSQLCommand_WrongSql_RaisesSqlException()
    {
        // The failing insert raises a SqlException whose message names the table. The connection
        // stays usable for the count that follows, which is "0".
        SqlException e = Assert.Throws<SqlException>(() => _Db.zExecuteSQLCommand("Insert Into zt_missing Values (1)"));
        Assert.Contains("zt_missing", e.Message);
        Assert.Equal("0", _Db.zSQLReturn("Select Count(*) From zt_items"));
    }
}
