/*
 * Runs zClassDatabase with the MySQL type over an ODBC connection whose string comes from
 * ZCLASSES_ODBC or a local default. Each test gets a fresh instance whose constructor opens the
 * connection and recreates zt_items, and Dispose closes it. The SQL uses the class's placeholders,
 * which are replaced before execution: <TH> becomes the table prefix given to the constructor,
 * <SD> the string delimiter and <WM> the multi-character wildcard.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using Xunit;

// zClassDatabase con zDatabaseTypes.MySQL, via ODBC su MariaDB (tests/run crea il database e l'utente)
public class zClassDatabaseOdbcTests : IDisposable
{
    public static readonly string sConnection = Environment.GetEnvironmentVariable("ZCLASSES_ODBC")
        ?? "Driver={MariaDB Unicode};Server=localhost;Database=zclasses_test;Uid=zclasses;Pwd=zclasses;";
    private zClassDatabase _Db;

    public zClassDatabaseOdbcTests()
    {
        // The last argument, "zclasses_test.", is the table prefix that replaces <TH>.
        _Db = new zClassDatabase(sConnection, zClassDatabase.zDatabaseTypes.MySQL, zClassDatabase.zDatabaseTypes.MySQL, "zclasses_test.");
        _Db.zManageConnection(zClassDatabase.zConnectionOperations.Open);
        _Db.zExecuteSQLCommand("Drop Table If Exists <TH>zt_items");
        _Db.zExecuteSQLCommand("Create Table <TH>zt_items (id Int, name VarChar(20)) Engine=InnoDB");
    }

    public void Dispose()
    {
        _Db.zManageConnection(zClassDatabase.zConnectionOperations.Close);
    }

    [Fact]
    public void zManageConnection_OpensTestsAndCloses()
    {
        Assert.True(_Db.zManageConnection(zClassDatabase.zConnectionOperations.TestOpen));
        // Database reports the schema named in the connection string.
        Assert.Equal("zclasses_test", _Db.zConnectionOdbc().Database);
        _Db.zManageConnection(zClassDatabase.zConnectionOperations.Close);
        Assert.False(_Db.zManageConnection(zClassDatabase.zConnectionOperations.TestOpen));
    }

    [Fact]
    public void zCommands_ReturnWhatTheSqlComputes()
    {
        Assert.Equal(2, _Db.zExecuteSQLCommand("Insert Into <TH>zt_items Values (1, <SD>alpha<SD>), (2, <SD>beta<SD>)"));
        // The call with false still returns the affected row count. A failing statement reaches
        // the caller as an OdbcException.
        Assert.Equal(1, _Db.zExecuteSQLCommand("Insert Into <TH>zt_items Values (3, 'gamma')", false));
        Assert.Throws<OdbcException>(() => _Db.zExecuteSQLCommand("Insert Into <TH>zt_none Values (4)", false));
        // Only alpha matches al%, so the count is "1", returned as text.
        Assert.Equal("1", _Db.zSQLReturn("Select Count(*) From <TH>zt_items Where name Like <SD>al<WM><SD>"));

        DataTable dtItems = _Db.zDataTable("Select id, name From <TH>zt_items Order By id");
        Assert.Equal(3, dtItems.Rows.Count);
        Assert.Equal("gamma", dtItems.Rows[2]["name"]);

        using (DbDataReader oReader = _Db.zDataReader("Select name From <TH>zt_items Where id = 2"))
        {
            Assert.True(oReader.Read());
            Assert.Equal("beta", oReader.GetString(0));
        }
    }

    [Fact]
    public void zTransactions_CommitKeepsAndRollbackDrops()
    {
        // Inside the second transaction the reader sees both rows. After the rollback,
        // Group_Concat finds only the committed "kept".
        OdbcTransaction oTransaction = _Db.zBeginTransactionOdbc();
        _Db.zExecuteSQLCommand(oTransaction, "Insert Into <TH>zt_items Values (1, 'kept')");
        _Db.zCommitTransaction(oTransaction);

        oTransaction = _Db.zBeginTransactionOdbc();
        _Db.zExecuteSQLCommand(oTransaction, "Insert Into <TH>zt_items Values (2, 'dropped')");
        using (DbDataReader oReader = _Db.zDataReader(oTransaction, "Select Count(*) From <TH>zt_items"))
        {
            Assert.True(oReader.Read());
            Assert.Equal(2, oReader.GetInt32(0));
        }
        _Db.zRollbackTransaction(oTransaction);

        Assert.Equal("kept", _Db.zSQLReturn("Select Group_Concat(name) From <TH>zt_items"));
    }

    [Fact]
    public void zManageConnection_RefusedLogin_RaisesOdbcException()
    {
        // Changing only the password makes Open fail with an OdbcException.
        zClassDatabase oDb = new zClassDatabase(sConnection.Replace("Pwd=zclasses", "Pwd=wrong"), zClassDatabase.zDatabaseTypes.MySQL, zClassDatabase.zDatabaseTypes.MySQL);
        Assert.Throws<OdbcException>(() => oDb.zManageConnection(zClassDatabase.zConnectionOperations.Open));
    }
}
