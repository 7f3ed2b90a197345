/*
 * Tests zClassAPI's INI read and write calls and its focus call. Each test instance uses a
 * temporary file that Dispose deletes. The round-trip test shows that section and key names match
 * without regard to case, that a rewrite replaces the stored key, and that new keys go under their
 * existing section. The other tests cover the default for a missing file, section, key or empty
 * value, and the trim and case options on a quoted value.
 */
using System;
using System.IO;
using Xunit;

// zClassAPI sulle API di Windows (su Linux gli stand-in di stubs/WinApi)
public class zClassAPITests : IDisposable
{
    private string _Ini = Path.GetTempFileName();

    public void Dispose()
    {
        File.Delete(_Ini);
    }

    [Fact]
    public void zWriteReadIniFile_RoundTripsAndRewrites()
    {
        Assert.NotEqual(0, zClassAPI.zWriteIniFile(_Ini, "Main", "Name", "first"));
        Assert.NotEqual(0, zClassAPI.zWriteIniFile(_Ini, "Other", "Name", "other"));
        Assert.NotEqual(0, zClassAPI.zWriteIniFile(_Ini, "main", "Path", "/tmp"));
        Assert.NotEqual(0, zClassAPI.zWriteIniFile(_Ini, "Main", "NAME", "second"));

        Assert.Equal("second", zClassAPI.zReadIniFile(_Ini, "MAIN", "name", "none"));
        Assert.Equal("/tmp", zClassAPI.zReadIniFile(_Ini, "Main", "Path", "none"));
        Assert.Equal("other", zClassAPI.zReadIniFile(_Ini, "Other", "Name", "none"));
        // The exact text shows three things: the rewritten key is now spelled NAME, Path landed
        // under [Main] although it was written to "main", and lines end with a bare newline.
        Assert.Equal("[Main]\nNAME=second\nPath=/tmp\n[Other]\nName=other\n", File.ReadAllText(_Ini));
    }

    [Fact]
    public void zReadIniFile_DefaultForWhatIsMissing()
    {
        zClassAPI.zWriteIniFile(_Ini, "Main", "Empty", "");
        Assert.Equal("none", zClassAPI.zReadIniFile(_Ini, "Main", "Missing", "none"));
        Assert.Equal("none", zClassAPI.zReadIniFile(_Ini, "Missing", "Empty", "none"));
        Assert.Equal("none", zClassAPI.zReadIniFile(_Ini, "Main", "Empty", "none"));
        // For a file that does not exist the default itself comes back trimmed, so " none "
        // returns "none".
        Assert.Equal("none", zClassAPI.zReadIniFile(_Ini + ".missing", "Main", "Empty", " none "));
        // A write into a folder that does not exist reports 0.
        Assert.Equal(0, zClassAPI.zWriteIniFile("/missing-folder/x.ini", "Main", "Name", "x"));
    }

    [Fact]
    public void zReadIniFile_TrimAndCaseOnAQuotedValue()
    {
        zClassAPI.zWriteIniFile(_Ini, "Main", "Quoted", "\"  Hello World  \"");
        // The surrounding quotes are stripped before the trim option applies, so NoTrim keeps both
        // inner runs of spaces. Upper and Lower then change only the letters.
        Assert.Equal("  Hello World  ", zClassAPI.zReadIniFile(_Ini, "Main", "Quoted", "", zClassAPI.zIniTrim.NoTrim));
        Assert.Equal("Hello World  ", zClassAPI.zReadIniFile(_Ini, "Main", "Quoted", "", zClassAPI.zIniTrim.LeftTrim));
        Assert.Equal("  HELLO WORLD", zClassAPI.zReadIniFile(_Ini, "Main", "Quoted", "", zClassAPI.zIniTrim.RightTrim, zClassAPI.zIniCase.Upper));
        Assert.Equal("hello world", zClassAPI.zReadIniFile(_Ini, "Main", "Quoted", "", zClassAPI.zIniTrim.Trim, zClassAPI.zIniCase.Lower));
    }

    [Fact]
    public void zSetFocus_TrueForAHandleOnly()
    {
        Assert.True(zClassAPI.zSetFocus(new IntPtr(42)));
        Assert.False(zClassAPI.zSetFocus(IntPtr.Zero));
    }
}
