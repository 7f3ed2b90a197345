/*
 * Tests zClassApplication: the settings its constructor derives from title and language, the
 * single-instance check through a named mutex, the static message dictionary, and log writing. The
 * Local mutex is named by the title and the Generic one by the assembly's Guid attribute. The
 * tests hold that name on another thread and expect the enquiry to report Found. The log tests
 * write into the working directory and delete their files afterwards.
 */
using System;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

// zClassApplication
public class zClassApplicationTests
{
    // tiene il mutex in un altro thread mentre gira zAction
    private static void zWhileHeld(string sMutex, Action zAction)
    {
        // oTaken makes the caller wait until the holder owns the mutex, and oDone keeps the holder
        // alive until zAction ends. A Mutex must be released on the thread that acquired it, hence
        // the separate thread.
        ManualResetEvent oTaken = new ManualResetEvent(false), oDone = new ManualResetEvent(false);
        Thread oHolder = new Thread(() =>
        {
            using (Mutex oMutex = new Mutex(true, sMutex))
            {
                oTaken.Set();
                oDone.WaitOne();
                oMutex.ReleaseMutex();
            }
        });
        oHolder.Start();
        oTaken.WaitOne();
        try
        {
            zAction();
        }
        finally
        {
            // Setting oDone in finally lets the holder release and exit even when an assertion in
            // zAction throws, so Join cannot wait forever.
            oDone.Set();
            oHolder.Join();
        }
    }

    [Fact]
    public void zClassApplication_DerivesItsSettings()
    {
        // The title "My App.Test" becomes the file stem "My_App_Test", with the space and dot
        // turned into underscores. The language "ITA" is stored lower-cased.
        zClassApplication oApp = new zClassApplication("My App.Test", "ITA");
        Assert.Equal("My App.Test", oApp.zTitle);
        Assert.Equal("ita", oApp.zLanguage);
        Assert.EndsWith(@"\", oApp.zApplicationPath);
        Assert.Equal(oApp.zApplicationPath + "My_App_Test.ini", oApp.zIniFile);
        Assert.Equal(oApp.zApplicationPath + "My_App_Test.log", oApp.zLogFile);
        Assert.Equal(oApp.zApplicationPath, oApp.zWorkPath);
        Assert.Equal(Environment.MachineName, oApp.zComputerName);
        Assert.Equal(zClassApplication.zMutexEnquiryValues.NoEnquiry, oApp.zMutexEnquiry);

        // The work path setter trims the value and appends a backslash, so " work " reads back as
        // "work\".
        oApp.zWorkPath = " work ";
        Assert.Equal(@"work\", oApp.zWorkPath);
        // Assigning "english" leaves the language at "ita".
        oApp.zLanguage = "english";
        Assert.Equal("ita", oApp.zLanguage);
        // The parameterless constructor takes "zClasses" as the title.
        Assert.Equal("zClasses", new zClassApplication().zTitle);
    }

    [Fact]
    public void zMutexLocal_SeesASecondHolder()
    {
        // A fresh Guid in the title keeps this mutex name apart from any other run.
        string sTitle = "zTest" + Guid.NewGuid().ToString("N");
        zWhileHeld(sTitle, () =>
            Assert.Equal(zClassApplication.zMutexEnquiryValues.Found, new zClassApplication(sTitle, "eng", zClassApplication.zMutexTypes.Local).zMutexEnquiry));

        // After the holder has released, the same title reports NotFound, and the token is the
        // title itself.
        zClassApplication oApp = new zClassApplication(sTitle, "eng", zClassApplication.zMutexTypes.Local);
        Assert.Equal(zClassApplication.zMutexEnquiryValues.NotFound, oApp.zMutexEnquiry);
        Assert.Equal(sTitle, oApp.zApplicationToken);
    }

    [Fact]
    public void zMutexGeneric_IsNamedFromTheAssemblyGuid()
    {
        // The Generic name is "Global\{" followed by the library's Guid attribute value and "}",
        // so the test builds the same name from the attribute.
        string sGuid = typeof(zClassApplication).Assembly.GetCustomAttribute<GuidAttribute>().Value;
        zWhileHeld("Global\\{" + sGuid + "}", () =>
        {
            zClassApplication oApp = new zClassApplication("zTest", "eng", zClassApplication.zMutexTypes.Generic);
            Assert.Equal(zClassApplication.zMutexEnquiryValues.Found, oApp.zMutexEnquiry);
            Assert.Equal("Global\\{" + sGuid + "}", oApp.zApplicationToken);
        });
    }

    [Fact]
    public void zMessageDictionary_FallsBackToEngAndFillsParameters()
    {
        // An Italian entry exists for this message, and its {0} is filled from the parameter
        // array.
        Assert.Equal("File di configurazione 'a.ini' non trovato.", zClassApplication.zMessageDictionary("zGeneric", "FileConfigurationError", new[] { "a.ini" }, "ita"));
        // For "fra" there is no entry, so the English text is returned.
        Assert.Equal("Application already running.", zClassApplication.zMessageDictionary("zGeneric", "MutexError", null, "fra"));
        // An unknown key returns the section and the key joined by an underscore.
        Assert.Equal("zGeneric_Unknown", zClassApplication.zMessageDictionary("zGeneric", "Unknown", null, "ita"));
        Assert.EndsWith("WarningEmptyMessage", zClassApplication.zMessageDictionary("", "", null, "ita"));
        // The array overload takes the section, then the key, then the parameters.
        Assert.Equal("File di configurazione 'b.ini' non trovato.", zClassApplication.zMessageDictionary(new[] { "zGeneric", "FileConfigurationError", "b.ini" }, "ita"));
    }

    [Fact]
    public void zMessaggeDictionaryAddRemove_KeepOrOverwrite()
    {
        // Constructing with "deu" sets the static language that the calls below use when no
        // language is passed.
        new zClassApplication("zTest", "deu");
        Assert.True(zClassApplication.zMessaggeDictionaryAdd("Hallo {0}", "zTest", "Hello"));
        // Adding an existing key without the overwrite flag returns false and keeps the first
        // text. Passing true, with "DEU" in any case, replaces it.
        Assert.False(zClassApplication.zMessaggeDictionaryAdd("Servus {0}", "zTest", "Hello"));
        Assert.Equal("Hallo Welt", zClassApplication.zMessageDictionary("zTest", "Hello", new[] { "Welt" }));
        Assert.True(zClassApplication.zMessaggeDictionaryAdd("Servus {0}", "zTest", "Hello", "DEU", true));
        Assert.Equal("Servus Welt", zClassApplication.zMessageDictionary(new[] { "zTest", "Hello", "Welt" }, "deu"));
        // Removal without a language acts on the current one, "deu", so the second removal finds
        // nothing and returns false.
        Assert.True(zClassApplication.zMessaggeDictionaryRemove("zTest", "Hello"));
        Assert.False(zClassApplication.zMessaggeDictionaryRemove("zTest", "Hello", "deu"));
    }

    [Fact]
    public void zAddToLog_AppendsDatedLines()
    {
        zClassApplication oApp = new zClassApplication("zTest");
        File.Delete("zTestLog.log");
        // Each line starts with a date in the pattern two digits, two digits, four digits, then a
        // time, " - " and the text. The padded file name is trimmed before use.
        oApp.zAddToLog("first", " zTestLog.log ");
        oApp.zAddToLog("second", "zTestLog.log");
        string[] aLines = File.ReadAllLines("zTestLog.log");
        File.Delete("zTestLog.log");

        Assert.Equal(2, aLines.Length);
        Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d - first$", aLines[0]);
        Assert.EndsWith(" - second", aLines[1]);
    }

    [Fact]
    public void zAddToLogMulti_AddsPrefixAndSuffix()
    {
        zClassApplication oApp = new zClassApplication("zTest");
        // The prefix and the suffix wrap the file stem, before the extension.
        oApp.zAddToLogMulti("line", "pre_", "_suf", "zTestMulti.log");
        Assert.EndsWith(" - line", File.ReadAllText("pre_zTestMulti_suf.log").TrimEnd());
        File.Delete("pre_zTestMulti_suf.log");
    }

    [Fact]
    public void zGetNameLogMulti_CleansAndRefusesNames()
    {
        zClassApplication oApp = new zClassApplication("zTest");
        // Forward slashes become backslashes, and the prefix and suffix go around the stem only.
        Assert.Equal(@"logs\pre_app_suf.log", oApp.zGetNameLogMulti("pre_", "_suf", "logs/app.log"));
        Assert.Equal(@"logs\app_suf", oApp.zGetNameLogMulti("", "_suf", @"logs\app"));
        // A leading ..\ and any trailing dots and spaces are removed.
        Assert.Equal("app.log", oApp.zGetNameLogMulti("", "", @"..\app.log. "));
        // A prefix or suffix containing a backslash or a colon is dropped, and the name itself is
        // still returned.
        Assert.Equal("app.log", oApp.zGetNameLogMulti(@"a\b", "a:b", "app.log"));
        // Any ?, <, > or * in the name makes the result empty.
        Assert.Equal("", oApp.zGetNameLogMulti("", "", "a?b.log"));
        Assert.Equal("", oApp.zGetNameLogMulti("", "", "a<b>.log"));
        Assert.Equal("", oApp.zGetNameLogMulti("", "", "a*b.log"));
        // With no arguments the name comes from zLogFile, with slashes turned into backslashes and
        // leading backslashes removed.
        Assert.Equal(oApp.zLogFile.Replace("/", @"\").TrimStart('\\'), oApp.zGetNameLogMulti());
    }
}
