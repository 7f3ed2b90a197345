/*
 * Tests zClassDatabase without opening a connection: the check on the connection string,
 * placeholder replacement that follows the second database type given, and parsing of type names.
 */
using System;
using Xunit;

// l'eccezione della libreria e le impostazioni di zClassDatabase
public class zClassDatabaseTests
{
    [Fact]
    public void zClassDatabase_EmptyConnection_ThrowsCustomException()
    {
        // A string of blanks is refused by the constructor with this message. Oracle is accepted
        // there, but opening it throws a zClassCustomException.
        zClassCustomException e = Assert.Throws<zClassCustomException>(() => new zClassDatabase("  ", zClassDatabase.zDatabaseTypes.MySQL, zClassDatabase.zDatabaseTypes.MySQL));
        Assert.Equal("Invalid or empty connection string", e.Message);
        zClassDatabase oOracle = new zClassDatabase("x", zClassDatabase.zDatabaseTypes.Oracle, zClassDatabase.zDatabaseTypes.Oracle);
        Assert.Throws<zClassCustomException>(() => oOracle.zManageConnection(zClassDatabase.zConnectionOperations.Open));
    }

    [Fact]
    public void zSQLReplaceParameters_UsesTheRealTypeDelimiters()
    {
        string sSQL = " Delete <WD>From <TH>t Where d = <DD>2024-01-02<DD> And n Like <SD>a<WM>b<WS><SD> ";
        // The prefix " dbo. " is trimmed, and -5 given as the timeout reads back as 0.
        zClassDatabase oAccess = new zClassDatabase("x", zClassDatabase.zDatabaseTypes.Other, zClassDatabase.zDatabaseTypes.MSAccess, " dbo. ", -5);
        // For MSAccess, <WD> becomes *, <TH> the prefix, <DD> and <SD> become # and ', <WM>
        // becomes * and <WS> becomes ?. The outer spaces are trimmed.
        Assert.Equal("Delete * From dbo.t Where d = #2024-01-02# And n Like 'a*b?'", oAccess.zSQLReplaceParameters(sSQL));
        Assert.Equal(0, oAccess.zCommandTimeout);

        zClassDatabase oServer = new zClassDatabase("x", zClassDatabase.zDatabaseTypes.MSAccess, zClassDatabase.zDatabaseTypes.MSSQLServer);
        // For MSSQLServer, <WD> vanishes, the date is delimited by ', and the wildcards become %
        // and _. No prefix was given, so <TH> is empty.
        Assert.Equal("Delete From t Where d = '2024-01-02' And n Like 'a%b_'", oServer.zSQLReplaceParameters(sSQL));
        // zGetCommandByDatabaseType returns null here, and zSetMSSQLServerDateFormat returns false
        // for the Access instance.
        Assert.Null(oServer.zGetCommandByDatabaseType("Select 1"));
        Assert.False(oAccess.zSetMSSQLServerDateFormat());
    }

    [Fact]
    public void zGetDatabaseTypeFromString_OtherWhenUnknown()
    {
        // Names match after trimming and without regard to case. An unknown name gives Other.
        Assert.Equal(zClassDatabase.zDatabaseTypes.MSSQLServer, zClassDatabase.zGetDatabaseTypeFromString(" mssqlserver "));
        Assert.Equal(zClassDatabase.zDatabaseTypes.Oracle, zClassDatabase.zGetDatabaseTypeFromString("Oracle"));
        Assert.Equal(zClassDatabase.zDatabaseTypes.MySQL, zClassDatabase.zGetDatabaseTypeFromString("MySql"));
        Assert.Equal(zClassDatabase.zDatabaseTypes.MSAccess, zClassDatabase.zGetDatabaseTypeFromString("MSACCESS"));
        Assert.Equal(zClassDatabase.zDatabaseTypes.Other, zClassDatabase.zGetDatabaseTypeFromString("db2"));
    }
}
