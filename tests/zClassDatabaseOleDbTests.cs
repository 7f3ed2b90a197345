/*
 * Runs zClassDatabase with the MSAccess type over OleDb, on a temporary file named in the Data
 * Source. The constructor opens the connection and creates zt_items. Dispose closes the connection
 * before deleting the file. No table prefix is given, so the SQL has no <TH>, while <SD> still
 * becomes the string delimiter.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using Xunit;

// zClassDatabase con zDatabaseTypes.MSAccess, sullo stand-in di OleDb (stubs/OleDb) e un file fatto qui
public class zClassDatabaseOleDbTests : IDisposable
{
    private string _File = Path.GetTempFileName();
    private zClassDatabase _Db;

    public zClassDatabaseOleDbTests()
    {
        string sConnection = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + _File + ";";
        _Db = new zClassDatabase(sConnection, zClassDatabase.zDatabaseTypes.MSAccess, zClassDatabase.zDatabaseTypes.MSAccess);
        _Db.zManageConnection(zClassDatabase.zConnectionOperations.Open);
        _Db.zExecuteSQLCommand("Create Table zt_items (id Integer, name Text)");
    }

    public void Dispose()
    {
        _Db.zManageConnection(zClassDatabase.zConnectionOperations.Close);
        File.Delete(_File);
    }

    [Fact]
    public void zManageConnection_OpensTestsAndCloses()
    {
        Assert.True(_Db.zManageConnection(zClassDatabase.zConnectionOperations.TestOpen));
        // DataSource reports the file path given in the connection string.
        Assert.Equal(_File, _Db.zConnectionOledb().DataSource);
        _Db.zManageConnection(zClassDatabase.zConnectionOperations.Close);
        Assert.False(_Db.zManageConnection(zClassDatabase.zConnectionOperations.TestOpen));
    }

    [Fact]
    public void zCommands_ReturnWhatTheSqlComputes()
    {
        Assert.Equal(2, _Db.zExecuteSQLCommand("Insert Into zt_items Values (1, <SD>alpha<SD>), (2, <SD>beta<SD>)"));
        Assert.Equal(1, _Db.zExecuteSQLCommand("Insert Into zt_items Values (3, 'gamma')", false));
        Assert.Equal("3", _Db.zSQLReturn("Select Count(*) From zt_items"));

        DataTable dtItems = _Db.zDataTable("Select id, name From zt_items Order By id");
        Assert.Equal(3, dtItems.Rows.Count);
        Assert.Equal("gamma", dtItems.Rows[2]["name"]);

        using (DbDataReader oReader = _Db.zDataReader("Select name From zt_items Where id = 2"))
        {
            Assert.True(oReader.Read());
            Assert.Equal("beta", oReader.GetString(0));
        }
    }

    [Fact]
    public void zTransactions_CommitKeepsAndRollbackDrops()
    {
        OleDbTransaction oTransaction = _Db.zBeginTransactionOleDb();
        _Db.zExecuteSQLCommand(oTransaction, "Insert Into zt_items Values (1, 'kept')");
        _Db.zCommitTransaction(oTransaction);

        // The second transaction is begun directly on the connection that zConnectionOledb
        // returns. zExecuteSQLCommand and zDataReader accept it just as they accept the one from
        // zBeginTransactionOleDb.
        oTransaction = _Db.zConnectionOledb().BeginTransaction() as OleDbTransaction;
        _Db.zExecuteSQLCommand(oTransaction, "Insert Into zt_items Values (2, 'dropped')");
        using (DbDataReader oReader = _Db.zDataReader(oTransaction, "Select Count(*) From zt_items"))
        {
            Assert.True(oReader.Read());
            // Here the count comes back as a 64-bit integer, where the ODBC test reads an Int32.
            Assert.Equal(2L, oReader.GetInt64(0));
        }
        _Db.zRollbackTransaction(oTransaction);

        // The rollback drops "dropped", leaving "kept" as the only name.
        Assert.Equal("kept", _Db.zSQLReturn("Select Group_Concat(name) From zt_items"));
    }
}
