/*
 * Provides string extension methods in the style of classic VB helpers: clamped Left/Right/Mid
 * extraction, case-optional replacement and counting, edge stripping, checks for e-mail, IPv4,
 * numbers and dates, culture-tolerant numeric parsing, hex encoding, EAN-13 check digits and
 * chunked reading. Many methods clamp out-of-range lengths and return an empty string, false or
 * zero instead of throwing, although a null receiver still throws on its first member access.
 * Several methods build on each other: zReplaceAll repeats zReplace, zReplaceCtrl uses
 * zReplaceAll, and zCalc splits on a connective and evaluates each side with zCalcSimple.
 * zCheckIP4Valid and zEAN13AddCheck validate through zIsNumeric, and the numeric helpers read the
 * separator from zClassCommon.zDecimalSeparator.
 */
using System;
using System.Globalization;

public static class zClassString
{

    /// <summary>
    /// Selects which edge zRemoveLeftRight strips: the prefix only, the suffix only, or both, with
    /// the prefix pass running first.
    /// </summary>
    public enum zRemoveLeftRightOptions
    {
        Left = 0,
        Right = 1,
        LeftAndRight = 2,
    }

    /// <summary>
    /// Direction for zHexadecimal: Encode turns each character into hex digits, and Decode turns
    /// two-digit pairs back into characters.
    /// </summary>
    public enum zHexadecimalOptions
    {
        Encode = 0,
        Decode = 1,
    }

    /// <summary>
    /// Target type for zIsNumeric. Int16 and Int32 reject any separator and parse into that width,
    /// while Decimal allows one '.' and parses as decimal.
    /// </summary>
    public enum zNumberTypes
    {
        Int16 = 0,
        Int32 = 1,
        Decimal = 2,
    }

    /// <summary>
    /// Restituisce la sottostringa da sinistra della lunghezza specificata
    /// </summary>
    /// <param name="sExpression"></param>
    /// <param name="iLeftLength"></param>
    /// <returns></returns>
    public static string zLeft(this string sExpression, int iLeftLength)
    {
        // A non-positive length or an empty input yields an empty string, and a length beyond the
        // end is clamped, so zLeft("abc", 10) returns "abc" instead of throwing.
        int len = sExpression.Length;
        string retValue = "";
        if ((len > 0) && (iLeftLength > 0))
        {
            if (iLeftLength > len)
                iLeftLength = len;
            retValue = sExpression.Substring(0, iLeftLength);
        }
        return retValue;
    }
    /// <summary>
    /// Restituisce la sottostringa da destra della lunghezza specificata
    /// </summary>
    /// <param name="sExpression"></param>
    /// <param name="iRightLength"></param>
    /// <returns></returns>
    public static string zRight(this string sExpression, int iRightLength)
    {
        // Same clamping as zLeft but counted from the end: zRight("abcdef", 2) takes Substring(4,
        // 2) = "ef", and any length over 6 returns the whole string.
        int len = sExpression.Length;
        string retValue = "";
        if ((len > 0) && (iRightLength > 0))
        {
            if (iRightLength > len)
                iRightLength = len;
            retValue = sExpression.Substring(len - iRightLength, iRightLength);
        }
        return retValue;
    }

    /// <summary>
    /// Restituisce la sottostringa partendo dalla posizione specificata e con lunghezza data da iRightLength (se non specificatoarriva a destra)
    /// </summary>
    /// <param name="sExpression"></param>
    /// <param name="iStartPosition"></param>
    /// <param name="iRightLength"></param>
    /// <returns></returns>
    public static string zMid(this string sExpression, int iStartPosition, int? iRightLength = null)
    {
        // Start is zero-based. A negative start is raised to 0, and a start past the end returns
        // "". With no length the rest of the string is taken. A given length is clamped to what
        // remains, and a negative one gives "", so zMid("abcdef", 4, 5) returns "ef".
        int len = sExpression.Length;
        int iDestraDisponibile, iMaxLunghezza;
        string retValue = "";
        if (iStartPosition < 0)
            iStartPosition = 0;
        if (len > 0 && (iStartPosition <= len))
        {
            iDestraDisponibile = len - iStartPosition;
            if (iRightLength == null)
                iMaxLunghezza = iDestraDisponibile;
            else
            {
                iMaxLunghezza = (int)iRightLength;
                if (iMaxLunghezza > iDestraDisponibile)
                    iMaxLunghezza = iDestraDisponibile;
                else
                {
                    if (iMaxLunghezza < 0)
                        iMaxLunghezza = 0;
                }
            }
            retValue = sExpression.Substring(iStartPosition, iMaxLunghezza);
        }
        return retValue;
    }
    /// <summary>
    /// Replaces every occurrence of sSubString1 with sSubString2, and an empty input or empty
    /// search string returns the input unchanged. The case-sensitive path delegates to
    /// String.Replace, while the case-insensitive path scans by hand.
    /// </summary>
    public static string zReplace(this string sExpression, string sSubString1, string sSubString2, bool bIgnoreCase = false)
    {
        int iSubLen1 = sSubString1.Length;
        int iLenExp = sExpression.Length;
        int iMaxLen;
        string sOneChar;
        string sRetValue = "";

        if ((iLenExp > 0) && (iSubLen1 > 0))
        {
            if (!bIgnoreCase)
                sExpression = sExpression.Replace(sSubString1, sSubString2);
            else
            {
                // iMaxLen is the last start index at which a full match still fits. Characters
                // after the scan are too few to match and are appended unchanged at the end.
                iMaxLen = iLenExp - iSubLen1 + 1;
                if (iMaxLen > 0)
                {
                    int i = 0;
                    while (i < iMaxLen)
                    {
                        // The window has exactly the search length, so the IndexOf test amounts to
                        // a case-insensitive equality check. On a miss one character is copied and
                        // the scan moves by one. On a hit the replacement is emitted and the whole
                        // match is skipped, so matches never overlap. For example, "aXbx" with "x"
                        // replaced by "-" gives "a-b-".
                        sOneChar = sExpression.Substring(i, iSubLen1);
                        if (sOneChar.IndexOf(sSubString1, 0, StringComparison.OrdinalIgnoreCase) == -1)
                        {
                            sOneChar = sExpression.Substring(i, 1);
                            i++;
                        }
                        else
                        {
                            sOneChar = sSubString2;
                            i = i + iSubLen1;
                        }
                        sRetValue = sRetValue + sOneChar;
                    }
                    // After the loop, i lies between iMaxLen and the string length, and
                    // Substring(i) returns "" when i equals the length.
                    sExpression = sRetValue + sExpression.Substring(i);
                }
            }
        }
        return sExpression;
    }

    /// <summary>
    /// Calls zReplace repeatedly while the search string is still found, so matches created by a
    /// replacement are replaced too. For example, "aaab" with "ab" replaced by "b" becomes "aab",
    /// then "ab", then "b".
    /// </summary>
    public static string zReplaceAll(this string sExpression, string sSubString1, string sSubString2, bool bIgnoreCase = false)
    {
        StringComparison eComp = StringComparison.Ordinal;

        if (bIgnoreCase)
            eComp = StringComparison.OrdinalIgnoreCase;
        if (sSubString1.Length > 0)
        {
            while (sExpression.IndexOf(sSubString1, 0, eComp) > -1)
            {
                sExpression = zReplace(sExpression, sSubString1, sSubString2, bIgnoreCase);
            }
        }
        return sExpression;
    }

    /// <summary>
    /// Remove a substring found to left or right (or both) of an expression
    /// </summary>
    /// <param name="sExpression">EXpression to work on</param>
    /// <param name="sRemove">String to be removed</param>
    /// <param name="eRemoveType">Left, right, or both</param>
    /// <param name="bTrim">Trim spaces around</param>
    /// <returns></returns>
    public static string zRemoveLeftRight(this string sExpression, string sRemove, zRemoveLeftRightOptions eRemoveType = zRemoveLeftRightOptions.LeftAndRight, bool bTrim = false)
    {
        // Strips sRemove repeatedly, so "//x//" with "/" becomes "x". With bTrim, spaces are
        // trimmed before the first removal, after each removal and at the end, so " / x / " also
        // reduces to "x".
        bool bSuccess;
        int iOriLen, iRemoveLen;
        string sWork = sExpression;

        if (bTrim)
            sWork = sWork.Trim();
        iRemoveLen = sRemove.Length;
        // The emptiness test looks at the original sExpression, not the trimmed copy. An empty
        // sRemove returns sWork with only the optional trimming applied.
        if ((sExpression.Length > 0) && (iRemoveLen > 0))
        {
            if ((eRemoveType == zRemoveLeftRightOptions.Left) || (eRemoveType == zRemoveLeftRightOptions.LeftAndRight))
            {
                do
                {
                    iOriLen = sWork.Length;
                    // The length check stops Substring from throwing once sWork has become shorter
                    // than sRemove.
                    bSuccess = iOriLen >= iRemoveLen;
                    if (bSuccess)
                    {
                        bSuccess = sWork.Substring(0, iRemoveLen) == sRemove;
                        if (bSuccess)
                        {
                            sWork = sWork.Substring(iRemoveLen, iOriLen - iRemoveLen);
                            if (bTrim)
                                sWork = sWork.TrimStart();
                        }
                    }
                } while (bSuccess);
            }
            if ((eRemoveType == zRemoveLeftRightOptions.Right) || (eRemoveType == zRemoveLeftRightOptions.LeftAndRight))
            {
                do
                {
                    iOriLen = sWork.Length;
                    // Requires room for a full suffix, and the loop stops once sWork is empty.
                    bSuccess = (iOriLen > 0) && ((iOriLen - iRemoveLen) >= 0);
                    if (bSuccess)
                    {
                        bSuccess = sWork.Substring(iOriLen - iRemoveLen) == sRemove;
                        if (bSuccess)
                        {
                            sWork = sWork.Substring(0, iOriLen - iRemoveLen);
                            if (bTrim)
                                sWork = sWork.TrimEnd();
                        }
                    }
                } while (bSuccess);
            }
        }
        if (bTrim)
            sWork = sWork.Trim();
        return sWork;
    }

    public static int zWordCount(this string sExpression)
    {
        // Counts runs of text between spaces and the listed punctuation, dropping empty pieces, so
        // "Hi,  there!" gives 2. Other whitespace such as tabs is not a delimiter.
        char[] aDelimiters = { ' ', '.', '?', '!', ',', ':', ';' };
        string[] sParsed;

        sParsed = sExpression.Split(aDelimiters, StringSplitOptions.RemoveEmptyEntries);
        return sParsed.Length;
    }

    public static int zStringCount(this string sExpression, string sSearchSubString, bool bIgnoreCase = false)
    {
        // Counts occurrences, including overlapping ones, because each next search starts one
        // character after the last hit, so "aaa" contains "aa" twice. iPos starts at -2 only so
        // that the loop runs at least once.
        int iStart = 0;
        int iPos = -2;
        int iCount = 0;
        StringComparison eComp = StringComparison.Ordinal;

        if (bIgnoreCase)
            eComp = StringComparison.OrdinalIgnoreCase;
        while (iPos != -1)
        {
            iPos = sExpression.IndexOf(sSearchSubString, iStart, eComp);
            if (iPos > -1)
            {
                iCount++;
                iStart = iPos + 1;
            }
        }
        return iCount;
    }

    /// <summary>
    /// Analizza rapidamente una stringa contenente una operazione aritmetica di valutazione
    /// </summary>
    /// <param name="sExpression"></param>
    /// <returns></returns>
    public static bool zCalcSimple(this string sExpression)
    {
        // Evaluates one comparison, "left{=}right" or "left{!}right", by comparing the two sides
        // upper-cased. "{!}" is looked for first, and text with neither operator yields false.
        // "abc{=}ABC" is true. The sides are not trimmed, so spaces count.
        bool bRetValue = false;
        int iPos;

        iPos = sExpression.IndexOf("{!}");
        if (iPos < 0)
            iPos = sExpression.IndexOf("{=}");
        if (iPos >= 0)
        {
            // Only the first operator found splits the text, and anything after it, even another
            // operator, belongs to the right side.
            string sOperator = sExpression.Substring(iPos, 3);
            string sLeft = sExpression.Substring(0, iPos);
            string sRight = sExpression.Substring(iPos + 3);
            if (sOperator == "{=}")
                bRetValue = (sLeft.ToUpper() == sRight.ToUpper());
            else
            {
                if (sOperator == "{!}")
                    bRetValue = (sLeft.ToUpper() != sRight.ToUpper());
            }
        }

        return bRetValue;
    }

    public static bool zCalc(this string sExpression)
    {
        // Combines at most two comparisons joined by "{&}" (and) or "{%}" (or). "{&}" wins: if it
        // is present it is the split point even when "{%}" also occurs. Text with neither
        // connective goes whole to zCalcSimple. For example, "a{=}A{%}b{=}c" gives true | false =
        // true.
        bool bRetValue = false;
        bool bAnd = false;
        bool bOr = false;
        bool b1, b2;
        int iPos;
        string sOper;

        iPos = sExpression.IndexOf("{&}");
        bAnd = iPos > -1;
        if (!bAnd)
        {
            iPos = sExpression.IndexOf("{%}");
            bOr = iPos > -1;
        }

        if (iPos > -1)
        {
            sOper = sExpression.Substring(0, iPos);
            b1 = zCalcSimple(sOper);
            sOper = "";
            // The right operand is the text after the three-character connective. When that text
            // is empty, zCalcSimple finds no operator and returns false.
            if (sExpression.Length >= (iPos + 3))
                sOper = sExpression.Substring(iPos + 3);
            b2 = zCalcSimple(sOper);
            if (bAnd)
                bRetValue = b1 & b2;
            else
            {
                if (bOr)
                    bRetValue = b1 | b2;
            }
        }
        else
        {
            sOper = sExpression;
            bRetValue = zCalcSimple(sOper);
        }

        return bRetValue;
    }

    /// <summary>
    /// Checks text as an e-mail address. It needs more than four characters, printable ASCII only,
    /// exactly one '@' that is neither first nor last, no dot at either end, and at least one dot
    /// after the '@'.
    /// </summary>
    public static bool zCheckEMail(this string sEMail, bool bTrimBeforeVerify = true)
    {
        int i, iPos, iMax;
        int c;
        bool bRetValue;

        if (bTrimBeforeVerify)
            sEMail = sEMail.Trim();
        bRetValue = sEMail.Length > 4;
        if (bRetValue)
        {
            // Escludo i casi più ovvii...
            sEMail = sEMail.Replace("@@", " ");
            sEMail = sEMail.Replace("..", " ");
            sEMail = sEMail.Replace("@.", " ");
            sEMail = sEMail.Replace(".@", " ");
            // Verifico il set di caratteri
            iMax = sEMail.Length;
            i = 0;
            while (i < iMax)
            {
                c = sEMail.Substring(i, 1)[0];
                // Rejects spaces, control characters and anything outside 7-bit ASCII. iMax was
                // taken after the replacements, so it matches the shortened string.
                if ((c <= 32) || (c >= 128))
                {
                    bRetValue = false;
                    break;
                }
                i++;
            }
            if (bRetValue)
            {
                // Un punto non può stare all'inizio o alla fine, e se c'è defve esserci un punto dopo @
                iPos = sEMail.IndexOf("@");
                // iPos > 0 keeps '@' off the first position, and iPos < iMax - 1 keeps it off the
                // last.
                bRetValue = (iPos > 0) && (iPos < (iMax - 1));
                if (bRetValue)
                {
                    bRetValue = sEMail.IndexOf("@", iPos + 1) == -1;
                    if (bRetValue)
                        bRetValue = (sEMail.Substring(0, 1) != ".") && (sEMail.Substring(iMax - 1, 1) != ".") && (sEMail.IndexOf(".", iPos) > -1);
                }
            }
        }
        return bRetValue;
    }

    public static bool zCheckIP4Valid(this string sIP4Address, bool bTrimBeforeVerify = true)
    {
        bool bRetValue = true;
        char cDot = '.';
        string[] aNum = sIP4Address.Split(cDot);
        short sMaxNum = 255;
        int iNum;

        if (aNum.Length != 4)
            bRetValue = false;
        if (bRetValue)
        {
            foreach (string sOne in aNum)
            {
                bRetValue = (sOne.Length > 0) && (sOne.Length <= 3);
                if (bRetValue)
                    bRetValue = zIsNumeric(sOne, zNumberTypes.Int16);
                if (bRetValue)
                {
                    iNum = zValInt(sOne);
                    bRetValue = iNum <= sMaxNum;
                }
                if (!bRetValue)
                    break;
            }
        }
        return bRetValue;
    }
    // Rimuove i caratteri di controllo (0-31)
    public static string zReplaceCtrl(this string sExpression)
    {
        // Removes character codes 0 through 31 one code at a time, while DEL (127) and characters
        // above it are kept.
        for (int i = 0; i <= 31; i++)
            sExpression = zReplaceAll(sExpression, ((char)i).ToString(), "");
        return sExpression;
    }

    /// <summary>
    /// Verifica se la stringa contiene un numero del tipo desiderato
    /// </summary>
    /// <param name="sExpression"></param>
    /// <returns></returns>
    public static bool zIsNumeric(this string sExpression, zNumberTypes eType, bool bSignPlusAllowed = false, bool bSignMinusAllowed = false, bool bLiteralNotationAllowed = false, bool bDecimalSeparatorAllowed = true)
    {
        // Applies text filters before parsing: no inner spaces, a sign only where allowed, no 'E'
        // unless exponent notation is allowed, and '.' only if the decimal separator is allowed.
        // The text is upper-cased first, so a lower-case 'e' is caught too.
        int iDot, iSep;
        bool bRetValue = false;
        short sTest;
        int iTest;
        decimal dTest;

        sExpression = sExpression.Trim().ToUpper();
        bRetValue = sExpression.Length > 0;
        if (bRetValue)
            bRetValue = sExpression.IndexOf(" ") == -1;

        if (bRetValue && (!bSignPlusAllowed))
            bRetValue = sExpression.Substring(0, 1) != "+";

        if (bRetValue && (!bSignMinusAllowed))
            bRetValue = sExpression.Substring(0, 1) != "-";

        if (bRetValue && (!bLiteralNotationAllowed))
            bRetValue = sExpression.IndexOf("E") == -1;

        if (bRetValue && (!bDecimalSeparatorAllowed))
            bRetValue = sExpression.IndexOf(".") == -1;

        if (bRetValue)
        {
            // Counts '.', ',' and, when it is a different string, the separator from
            // zClassCommon.zDecimalSeparator. Decimal allows at most one of these in total and the
            // integer types none. When one is present it must be '.', so "1,5" is rejected and
            // "1.5" accepted.
            string sSeparator = zClassCommon.zDecimalSeparator();
            iDot = zStringCount(sExpression, ".");
            iSep = iDot + zStringCount(sExpression, ",");
            if ((sSeparator != ".") && (sSeparator != ","))
                iSep = iSep + zStringCount(sExpression, sSeparator);
            bRetValue = ((eType == zNumberTypes.Decimal) && (iSep <= 1)) || ((eType != zNumberTypes.Decimal) && (iSep == 0));
            if (bRetValue && (iSep == 1))
                bRetValue = (iDot == 1);
        }

        if (bRetValue)
        {
            // Parsing uses NumberStyles.Any with the invariant culture, so the value must also fit
            // the chosen type: "40000" passes the filters but fails Int16.
            if (eType == zNumberTypes.Int16)
                bRetValue = Int16.TryParse(sExpression, NumberStyles.Any, CultureInfo.InvariantCulture, out sTest);
            else
            {
                if (eType == zNumberTypes.Int32)
                    bRetValue = Int32.TryParse(sExpression, NumberStyles.Any, CultureInfo.InvariantCulture, out iTest);
                else
                    bRetValue = Decimal.TryParse(sExpression, NumberStyles.Any, CultureInfo.InvariantCulture, out dTest);
            }
        }

        return bRetValue;
    }

    /// <summary>
    /// Verifica se la stringa contiene una data consistente
    /// </summary>
    /// <param name="sDate"></param>
    /// <returns></returns>
    public static bool zIsDate(this string sDate)
    {
        // DateTime.TryParse uses the current culture, so the same text can be a date on one
        // machine and not on another.
        bool bRetValue = false;
        DateTime dtData;

        bRetValue = DateTime.TryParse(sDate, out dtData);
        return bRetValue;
    }

    /// <summary>
    /// Restituisce il valore numerico Int16 della stringa (facilita la gestione del valore decimale anche se contiene separatori)
    /// </summary>
    /// <param name="sExpression"></param>
    /// <returns></returns>
    public static Int16 zValShort(this string sExpression)
    {
        Int16 iRetValue = 0;

        // Both ',' and the zClassCommon separator become '.', and parsing uses the invariant
        // culture, so "12,0" and "12.0" both give 12. Any failure, such as "12.5" or a value
        // outside Int16, leaves the result at 0.
        sExpression = sExpression.Trim();
        if (sExpression.Length > 0)
        {
            sExpression = sExpression.Replace(",", ".");
            string sSeparator = zClassCommon.zDecimalSeparator();
            if ((sSeparator != ".") && (sSeparator != ","))
                sExpression = sExpression.Replace(sSeparator, ".");
            Int16.TryParse(sExpression, NumberStyles.Any, CultureInfo.InvariantCulture, out iRetValue);
        }
        return iRetValue;
    }

    /// <summary>
    /// Restituisce il valore numerico Int32 della stringa (facilita la gestione del valore decimale anche se contiene separatori)
    /// </summary>
    /// <param name="sExpression"></param>
    /// <returns></returns>
    public static int zValInt(this string sExpression)
    {
        int iRetValue = 0;

        // Same normalization as zValShort but into Int32. "1,000" becomes "1.000", which parses as
        // 1, not one thousand.
        sExpression = sExpression.Trim();
        if (sExpression.Length > 0)
        {
            sExpression = sExpression.Replace(",", ".");
            string sSeparator = zClassCommon.zDecimalSeparator();
            if ((sSeparator != ".") && (sSeparator != ","))
                sExpression = sExpression.Replace(sSeparator, ".");
            Int32.TryParse(sExpression, NumberStyles.Any, CultureInfo.InvariantCulture, out iRetValue);
        }
        return iRetValue;
    }

    /// <summary>
    /// Restituisce il valore decimale della stringa (facilita la gestione del valore decimale anche se contiene separatori)
    /// </summary>
    /// <param name="sExpression"></param>
    /// <returns></returns>
    public static double zVal(this string sExpression)
    {
        double dRetValue = 0;

        // Returns a double with ',' treated as the decimal point, so "3,25" gives 3.25. Empty or
        // unparseable text gives 0, so a result of 0 cannot be told apart from a failure.
        sExpression = sExpression.Trim();
        if (sExpression.Length > 0)
        {
            sExpression = sExpression.Replace(",", ".");
            string sSeparator = zClassCommon.zDecimalSeparator();
            if ((sSeparator != ".") && (sSeparator != ","))
                sExpression = sExpression.Replace(sSeparator, ".");
            Double.TryParse(sExpression, NumberStyles.Any, CultureInfo.InvariantCulture, out dRetValue);
        }
        return dRetValue;
    }

    /// <summary>
    /// Converte in esadecimale una stringa, o la decodifica
    /// </summary>
    /// <param name="sExpression"></param>
    /// <param name="eOption"></param>
    /// <returns></returns>
    public static string zHexadecimal(this string sExpression, zHexadecimalOptions eOption)
    {
        int i, iMax;
        string sBlock = "";
        string sValue = "";

        // Encode writes each UTF-16 code unit in upper-case hex padded to two digits, so "A"
        // becomes "41". Decode reads fixed pairs, so only text whose code units are all below 256
        // comes back the same.
        if (eOption == zHexadecimalOptions.Encode)
        {
            iMax = sExpression.Length;
            for (i = 1; i <= iMax; i++)
            {
                sBlock = String.Format("{0:X}", (int)sExpression.Substring(i - 1, 1)[0]);
                if (sBlock.Length == 1)
                    sBlock = "0" + sBlock;
                sValue = sValue + sBlock;
            }
        }
        else
        {
            // Decode takes two hex digits at a time, so "4142" gives "AB". An odd length makes the
            // final Substring throw, and a non-hex pair makes Convert.ToInt32 throw.
            i = 1;
            while (i <= sExpression.Length)
            {
                sBlock = sExpression.Substring(i - 1, 2);
                sValue = sValue + Convert.ToChar(Convert.ToInt32(sBlock, 16));
                i = i + 2;
            }
        }
        return sValue;
    }

    /// <summary>
    /// Assegna un valore ad una stringa e restituisce il valore precedente (come VB.SWAP)
    /// </summary>
    /// <param name="sExpression"></param>
    /// <param name="outValue"></param>
    /// <returns></returns>
    public static string zSwap(this string sExpression, ref string outValue)
    {
        // Stores sExpression into outValue and returns what outValue held before. With outValue
        // "old", "new".zSwap(ref outValue) returns "old" and leaves outValue "new".
        string sOld = outValue;

        outValue = sExpression;
        return sOld;
    }

    /// <summary>
    /// Aggiunge una cifra di controllo in coda ad un codice EAN13 
    /// </summary>
    /// <param name="sEAN13"></param>
    /// <returns></returns>
    public static string zEAN13AddCheck(this string sEAN13)
    {
        // Returns a 13-digit code. Twelve digits get their check digit appended, thirteen digits
        // have the last one dropped and recomputed, and any other input, including signs or
        // separators, returns "".
        int iTot = 0;
        int iNum = 0;
        int iWork = 0;
        int iMaxLen = 0;
        string sCode = sEAN13.Trim();
        string sRetValue = "";

        if (zIsNumeric(sCode, zNumberTypes.Decimal, false, false, false, false))
        {
            iMaxLen = sCode.Length;
            if ((iMaxLen == 12) || (iMaxLen == 13))
            {
                if (iMaxLen == 13)
                {
                    sCode = sCode.Substring(0, 12);
                    iMaxLen = 12;
                }
                // Walks the 12 digits from right to left, weighting 1-based even positions by 3
                // and odd positions by 1. For "400638133393" the odd positions sum to 20 and the
                // even ones to 23, for a total of 20 + 69 = 89, so the check digit is (10 - 9) %
                // 10 = 1.
                for (int i = iMaxLen; i >= 1; i--)
                {
                    iWork = Convert.ToInt32(sCode.Substring(i - 1, 1));
                    if ((i % 2) == 0)
                        iTot = iTot + (iWork * 3);
                    else
                        iTot = iTot + iWork;
                }
                // The outer % 10 maps a total already divisible by 10 to check digit 0 instead of
                // 10.
                iNum = (10 - (iTot % 10)) % 10;
                sRetValue = sCode + iNum.ToString();
            }
        }
        return sRetValue;
    }

    /// <summary>
    /// Reads text in pieces of iAmount characters, using iPos as a cursor that moves forward by
    /// iAmount and becomes -1 once the end is reached or the input is invalid. "abcdef" with 4 from
    /// 0 gives "abcd" and cursor 4, then "ef" and -1. Callers must stop at -1, because passing -1
    /// back in is clamped to 0 and restarts from the beginning.
    /// </summary>
    public static string zGetChunk(this string sText, int iAmount, ref int iPos)
    {
        bool bOk = false;
        int iMaxLen = sText.Length;
        string sRetValue = "";

        bOk = sText.Length > 0;
        if (bOk)
            bOk = iAmount > 0;
        if (bOk)
            bOk = iPos < iMaxLen;
        if (bOk)
        {
            if (iPos < 0)
                iPos = 0;
            sRetValue = zMid(sText, iPos, iAmount);
            iPos = iPos + iAmount;
            if (!(iPos < iMaxLen))
                iPos = -1;
        }
        else
            iPos = -1;
        return sRetValue;
    }

}
