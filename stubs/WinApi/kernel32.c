/* Stand-in for Windows' kernel32 where the build is not on Windows: the two INI file calls of
   zClassAPI, WritePrivateProfileString and GetPrivateProfileString, on a plain INI text file. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

/* ---------- */
/* where a key stands in the text of an INI file */
/* ---------- */
typedef struct
{
    int bSection;                       /* section found */
    const char *pInsert;                /* where a missing key goes: after the section's last line */
    const char *pLine, *pLineEnd;       /* the key's line, NULL when missing */
    const char *pValue, *pValueEnd;     /* its value, blanks removed */
} zIniPlace;

/* legge tutto il file; NULL se non leggibile */
static char *zReadFile(const char *sFile)
{
    long iLen;
    char *sText;
    FILE *f = fopen(sFile, "rb");

    if (f == NULL)
        return NULL;
    fseek(f, 0, SEEK_END);
    iLen = ftell(f);
    fseek(f, 0, SEEK_SET);
    sText = malloc(iLen + 1);
    iLen = (long)fread(sText, 1, iLen, f);
    sText[iLen] = 0;
    fclose(f);
    return sText;
}

/* toglie i blank attorno a [*pStart, *pEnd) */
static void zTrim(const char **pStart, const char **pEnd)
{
    while (*pStart < *pEnd && isspace((unsigned char)**pStart))
        (*pStart)++;
    while (*pEnd > *pStart && isspace((unsigned char)(*pEnd)[-1]))
        (*pEnd)--;
}

/* confronta [pStart, pEnd) con sName senza distinguere maiuscole e minuscole */
static int zSame(const char *pStart, const char *pEnd, const char *sName)
{
    size_t iLen = strlen(sName);
    return (size_t)(pEnd - pStart) == iLen && strncasecmp(pStart, sName, iLen) == 0;
}

static zIniPlace zFind(const char *sText, const char *sSection, const char *sKey)
{
    zIniPlace oPlace = { 0, NULL, NULL, NULL, NULL, NULL };
    int bIn = 0;
    const char *p = sText;

    while (*p)
    {
        const char *pEnd = p + strcspn(p, "\r\n");
        const char *pNext = pEnd;
        const char *s = p, *e = pEnd;
        if (*pNext == '\r')
            pNext++;
        if (*pNext == '\n')
            pNext++;
        zTrim(&s, &e);

        if (s < e && *s == '[')
        {
            const char *pClose = memchr(s, ']', e - s);
            if (bIn)
                break;
            if (pClose != NULL)
            {
                s++;
                e = pClose;
                zTrim(&s, &e);
                bIn = zSame(s, e, sSection);
                if (bIn)
                {
                    oPlace.bSection = 1;
                    oPlace.pInsert = pNext;
                }
            }
        }
        else if (bIn && s < e)
        {
            const char *pEqual = memchr(s, '=', e - s);
            const char *k = s, *ke = pEqual;
            if (pEqual != NULL)
            {
                zTrim(&k, &ke);
                if (zSame(k, ke, sKey))
                {
                    oPlace.pLine = p;
                    oPlace.pLineEnd = pEnd;
                    oPlace.pValue = pEqual + 1;
                    oPlace.pValueEnd = e;
                    zTrim(&oPlace.pValue, &oPlace.pValueEnd);
                    return oPlace;
                }
            }
            oPlace.pInsert = pNext;
        }
        p = pNext;
    }
    return oPlace;
}

/* ---------- */
/* API */
/* ---------- */
int WritePrivateProfileString(const char *sSection, const char *sKey, const char *sValue, const char *sFile)
{
    int iRet;
    char *sText = zReadFile(sFile);
    const char *sOld = sText != NULL ? sText : "";
    zIniPlace oPlace = zFind(sOld, sSection, sKey);
    FILE *f = fopen(sFile, "wb");

    if (f == NULL)
    {
        free(sText);
        return 0;
    }
    if (oPlace.pLine != NULL)
    {
        /* rimpiazza il valore della chiave */
        fwrite(sOld, 1, oPlace.pLine - sOld, f);
        fprintf(f, "%s=%s%s", sKey, sValue, oPlace.pLineEnd);
    }
    else if (oPlace.bSection)
    {
        /* aggiunge la chiave in coda alla sezione */
        fwrite(sOld, 1, oPlace.pInsert - sOld, f);
        if (oPlace.pInsert > sOld && oPlace.pInsert[-1] != '\n')
            fputs("\n", f);
        fprintf(f, "%s=%s\n%s", sKey, sValue, oPlace.pInsert);
    }
    else
    {
        /* aggiunge la sezione in coda al file */
        fputs(sOld, f);
        if (*sOld && sOld[strlen(sOld) - 1] != '\n')
            fputs("\n", f);
        fprintf(f, "[%s]\n%s=%s\n", sSection, sKey, sValue);
    }
    iRet = fclose(f) == 0;
    free(sText);
    return iRet;
}

int GetPrivateProfileString(const char *sSection, const char *sKey, const char *sDefault, char *sBuffer, int iSize, const char *sFile)
{
    int i, iLen, iChars = 0;
    char *sText = zReadFile(sFile);
    const char *s = sDefault != NULL ? sDefault : "";
    const char *e = s + strlen(s);

    if (sText != NULL)
    {
        zIniPlace oPlace = zFind(sText, sSection, sKey);
        if (oPlace.pLine != NULL)
        {
            /* valore senza blank attorno, poi senza una coppia di doppi apici */
            s = oPlace.pValue;
            e = oPlace.pValueEnd;
            if (e - s >= 2 && *s == '"' && e[-1] == '"')
            {
                s++;
                e--;
            }
        }
    }

    iLen = (int)(e - s);
    if (iLen > iSize - 1)
        iLen = iSize - 1;
    if (iLen < 0)
        iLen = 0;
    if (iSize > 0)
    {
        memcpy(sBuffer, s, iLen);
        sBuffer[iLen] = 0;
    }
    free(sText);

    /* caratteri copiati, non byte UTF-8 */
    for (i = 0; i < iLen; i++)
        if ((sBuffer[i] & 0xC0) != 0x80)
            iChars++;
    return iChars;
}
