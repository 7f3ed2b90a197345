/*
 * Wraps three Win32 calls: writing and reading keys of INI-style profile files through kernel32,
 * and bringing a window to the foreground through user32. The write and focus methods return the
 * native result unchanged. The read path adds post-processing: it falls back to the default when
 * nothing was read or only blanks remained, then trims and optionally changes case.
 */
using System;
using System.Text;                   // for StringBuilder
using System.Security;
using System.Threading;              // for Mutex
using System.Reflection;             // to get some information from Assembly
using System.Collections.Generic;    // for Dictionary
using System.Runtime.InteropServices; // for DllImport

internal static class zClassAPI
{
    // ----------
    // Enumeratori
    // ----------
    public enum zIniCase
    {
          /// <summary>
          /// Selects the case conversion zReadIniFile applies as its last step; NoCase leaves the
          /// value as read.
          /// </summary>
          NoCase
        , Upper
        , Lower
    }
    public enum zIniTrim
    {
          /// <summary>
          /// Trim uses String.Trim and so removes all whitespace, while LeftTrim and RightTrim
          /// strip only space characters.
          /// </summary>
          NoTrim
        , LeftTrim
        , RightTrim
        , Trim
    }

    // ----------
    // API
    // ----------
    [DllImport("kernel32")]
    private static extern int WritePrivateProfileString(
        string section, 
        string key, 
        string val, 
        string filePath
    );

    [DllImport("kernel32")]
    private static extern int GetPrivateProfileString(
        string section, 
        string key, 
        string def, 
        StringBuilder retVal, 
        int size, 
        string filePath
    );

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    // ----------
    // Metodi pubblici
    // ----------
    public static int zWriteIniFile (string sIniFileName, string sSection, string sName, string sValue)
    {
        int iRet;

        // WritePrivateProfileString returns nonzero on success and zero on failure; the value is
        // passed back as is.
        iRet = WritePrivateProfileString(sSection, sName, sValue, sIniFileName);
        return iRet;
    }  // zWriteIniFile

    public static string zReadIniFile (string sIniFileName, string sSection, string sName, string sDefault, 
    zClassAPI.zIniTrim eTrim = zClassAPI.zIniTrim.Trim, zClassAPI.zIniCase eCase = zClassAPI.zIniCase.NoCase)
    {
        int iRet;
        string sRet;
        // The capacity of 255 bounds what the API can copy, so longer values come back truncated.
        StringBuilder retVal = new StringBuilder(255);

        // lettura INI da file
        iRet = GetPrivateProfileString(sSection, sName, sDefault, retVal, retVal.Capacity, sIniFileName);
        // iRet is the count of characters copied without the terminator, so ToString(0, iRet) cuts
        // the buffer exactly there; zero means an empty result and sDefault is used directly.
        if (iRet != 0)
            sRet = retVal.ToString(0, iRet);
        else
            sRet = sDefault;

        // trim eventuali blank posti a destra e/o a sinistra
        if (eTrim == zClassAPI.zIniTrim.Trim)
            sRet = sRet.Trim();
        else if (eTrim == zClassAPI.zIniTrim.LeftTrim)
            sRet = sRet.TrimStart(' ');
        else if (eTrim == zClassAPI.zIniTrim.RightTrim)
            sRet = sRet.TrimEnd(' ');

        // se il valore letto è vuoto restituisco il default
        if (sRet.Length == 0 && iRet > 0 && sDefault.Length > 0)
        {
            // Reached when the value held only blanks that trimming removed, e.g. a key set to
            // three spaces returns iRet 3 and becomes empty after Trim; the default is then
            // returned, trimmed the same way.
            sRet = sDefault;
            if (eTrim == zClassAPI.zIniTrim.Trim)
                sRet = sRet.Trim();
            else if (eTrim == zClassAPI.zIniTrim.LeftTrim)
                sRet = sRet.TrimStart(' ');
            else if (eTrim == zClassAPI.zIniTrim.RightTrim)
                sRet = sRet.TrimEnd(' ');
        }

        // gestione case
        if (eCase == zClassAPI.zIniCase.Upper)
            sRet = sRet.ToUpper();
        else if (eCase == zClassAPI.zIniCase.Lower)
            sRet = sRet.ToLower();

        // fine
        retVal = null;
        return sRet;
    }  // zReadIniFile

    public static bool zSetFocus (IntPtr oHandle)
    {
        bool bRet;

        // True when the window was brought to the foreground.
        bRet = SetForegroundWindow(oHandle);
        return bRet;
    }  // zSetFocus

}  // zClassAPI
