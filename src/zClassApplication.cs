/*
 * Holds per-application settings (title, paths, language, INI and log file names, machine name,
 * user), runs a single-instance check through a named Mutex, keeps a static message dictionary
 * with English fallback, and appends timestamped lines to log files. The constructor derives the
 * defaults in order: title, application path, language, then the INI and log names built from the
 * title, and finally the optional mutex check. The language field and the dictionary are static,
 * so every instance and all the static message methods share them, and the last constructor or
 * zLanguage assignment decides the language for all. Log writers pass every file name through
 * zNameClear and skip writing when it comes back empty.
 */
using System;
using System.IO;   
using System.Threading;
using System.Reflection;
using System.Diagnostics;    
using System.Collections.Generic;
using System.Globalization;

// Classe app
public class zClassApplication
{
    // ----------
    // Enum
    // ----------
    public enum zMutexTypes
    {
          /// <summary>
          /// NoMutex skips the instance check; Local names the mutex after the title; Generic
          /// passes an empty token, so zApplicationCheckInstance falls back to _ApplicationToken or
          /// the assembly GUID.
          /// </summary>
          NoMutex
        , Local
        , Generic
    }
    public enum zMutexEnquiryValues
    {
          /// <summary>
          /// NoEnquiry means no check was made; Found means another owner already held the mutex at
          /// construction.
          /// </summary>
          NoEnquiry
        , Found
        , NotFound
    }
    public enum zLogLevel
    {
          All
        , Debug
        , Info
        , Warn
        , Error
        , Fatal
        , Off
    }

    // ----------
    // Variabili private
    // ----------
    private string _Title;
    /// <summary>
    /// Result of the constructor's instance check, exposed through zMutexEnquiry.
    /// </summary>
    private zMutexEnquiryValues _MutexEnquiry;
    /// <summary>
    /// Holds the mutex created by the latest zApplicationCheckInstance call; each call replaces it.
    /// </summary>
    private Mutex _MyMutex;
    private string _ApplicationPath;
    private string _WorkPath;
    private string _ApplicationToken;
    private bool _DebugMode;
    /// <summary>
    /// Static three-letter lowercase code, used whenever a message method gets an empty language.
    /// </summary>
    static private string _Language;
    private string _ComputerName;
    private string _User;
    private string _IniFile;
    private string _LogFile;

    /// <summary>
    /// Keys have the form language_class_identifier; values may contain {0}, {1} placeholders
    /// filled by zMessageDictionary. Entries can be added or removed at run time and are shared
    /// process-wide.
    /// </summary>
    static Dictionary<string, string> _DictionaryLanguage = new Dictionary<string, string>()
    {
          { "ita_zGeneric_CommandLineParametersError", "Errore sui parametri sulla linea di comando." }
        , { "eng_zGeneric_CommandLineParametersError", "Command line parameters error." }
        , { "ita_zGeneric_FileConfigurationFatalError", "File di configurazione '{0}' non trovato. Impossibile procedere." }
        , { "ita_zGeneric_FileConfigurationError", "File di configurazione '{0}' non trovato." }
        , { "ita_zGeneric_FileConfigurationParametersError", "File di configurazione '{0}' con parametri errati o mancanti. Impossibile procedere." }
        , { "ita_zGeneric_MutexError", "Applicazione già in funzione." }
        , { "eng_zGeneric_MutexError", "Application already running." }
        , { "ita_zGeneric_DatabaseConnectionStringError", "Stringa di connessione database impostata come nulla o non valida. Impossibile procedere" }
        , { "ita_zGeneric_DatabaseConnectionError", "Connessione al database non riuscita. Impossibile procedere." }
        , { "ita_zClassEMail_SendEMailElementBodyFileNotFound", "Non è stato rilevato il file contenente il corpo dell'e-mail '{1}'. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailElementRecipientsFileNotFound", "Non è stato rilevato il file contenente i destinatari dell'e-mail '{1}'. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailElementRecipientsCCFileNotFound", "Non è stato rilevato il file contenente i destinatari in copia dell'e-mail '{1}'. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailElementRecipientsBCCFileNotFound", "Non è stato rilevato il file contenente i destinatari in copia nascosta dell'e-mail '{1}'. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailElementFileNotSet", "Non è stato impostato il file con il corpo dell'e-mail. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailElementFileNotWrite", "Si è verificata un'anomalia durante la crezione del file temporaneo '{0}' necessario al funzionamento del tool di invio e-mail. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailElementFileNameNotGet", "Non è stato possibile ottenere un nome di file temporaneo. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailWorkPathNotSet", "Path di lavoro vuoto o non valido. Impossibile effettuare l'invio" }
        , { "ita_zClassEMail_SendEMailElementFileInvalidWorkPath", "Path di lavoro non valido. Non è stato possibile ottenere un nome di file temporaneo. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailElementFileKillError", "Non è stato possibile cancellare il file temporaneo '{0}' necessario al funzionamento del tool di invio e-mail." }
        , { "ita_zClassEMail_SendEMailSenderNotSet", "Non è stato impostato l'indirizzo e-mail mittente. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailTargetNotSet", "Non è stato impostato alcun indirizzo e-mail di destinazione. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailEMailerNotDetected", "Non è stato rilevato il tool di invio e-mail '{0}'. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailEMailerNotSet", "Non è stato impostato il tool esterno di invio e-mail. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailSMTPNotSet", "Non è stato impostato il server SMTP per l'invio e-mail. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailSubjectNotSet", "Non è stato impostato l'oggetto dell'e-mail. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailTooManyAttachments", "Numero di allegati troppo alto (massimo {0}). Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailAttachmentInvalid", "E' presente un allegato vuoto o non valido. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailAttachmentNotDetected", "Non è stato rilevato l'allegato '{0}'. Impossibile effettuare l'invio." }
        , { "ita_zClassEMail_SendEMailEMailerShellFailure", "Errore sul lancio del tool di invio e-mail" }
        , { "ita_zClassEMail_SendEMailMinorAnomaly", "Invio comunque effettuato." }
        , { "eng_zClassEMail_SendEMailMinorAnomaly", "E-Mail was sent anyway." }
        , { "ita_zClassFTP_FTPScriptNotSet", "Non è stato impostato lo script FTP. Impossibile effettuare l'operazione." }
        , { "ita_zClassFTP_FTPScriptFileNotSet", "Non è stato impostato il nome del file script FTP. Impossibile effettuare l'operazione." }
        , { "ita_zClassFTP_FTPScriptFileNotFound", "Non è stato rilevato il file script FTP '{0}'. Impossibile effettuare l'operazione." }
        , { "ita_zClassFTP_FTPSecureClientNotSet", "Non è stato impostato il path col nome del programma del tool psftp. Impossibile effettuare l'operazione." }
        , { "ita_zClassFTP_FTPSecureClientFileNotFound", "Non è stato rilevato il tool psftp '{0}'. Impossibile effettuare l'operazione." }
        , { "ita_zClassFTP_FTPServerNotSet", "Server FTP non impostato. Impossibile effettuare l'operazione." }
        , { "ita_zClassFTP_FTPUserNotSet", "Utente FTP non impostato. Impossibile effettuare l'operazione." }
        , { "ita_zClassFTP_FTPPasswordNotSet", "Password FTP (per l'utente selezionato) non impostata. Impossibile effettuare l'operazione." }
        , { "ita_zClassFTP_FTPTemporaryWorkFileNotDeleted", "Non è stato possibile cancellare il file temporaneo di lavoro '{0}'. Operazione comunque effettuata." }
        , { "ita_zClassFTP_FTPShellFailure", "Errore sul lancio del tool FTP" }

    };

    // ----------
    // Costruttore
    // ----------
    public zClassApplication(string sTitle = "", string sLanguage = "", zMutexTypes eMutexType = zMutexTypes.NoMutex)
    {
        // Stays empty unless the type is Local, and an empty token makes the check choose its own
        // name.
        string sMutex = "";

        // parametri di lancio
        _Title = sTitle.Trim();
        // An empty or blank title falls back to the executing assembly's name.
        if (_Title.Length == 0)
            _Title = (Assembly.GetExecutingAssembly().GetName().Name).Trim();

        // attributi di default
        _MutexEnquiry = zMutexEnquiryValues.NoEnquiry;
        _ApplicationPath = AppDomain.CurrentDomain.BaseDirectory;
        // A trailing backslash is guaranteed so file names can be appended directly.
        if (_ApplicationPath.Substring(_ApplicationPath.Length - 1) != @"\")
            _ApplicationPath += @"\";
        // The work path starts equal to the application path until zWorkPath is set.
        _WorkPath = _ApplicationPath;
        _ApplicationToken = "";
        _DebugMode = false;
        sLanguage = sLanguage.Trim().ToLower();
        // Anything that is not exactly three characters after trimming is replaced by the current
        // culture's three-letter ISO name, e.g. "it" is replaced, while " ITA " becomes "ita" and
        // is kept.
        if (sLanguage.Length != 3)
        {
            sLanguage = CultureInfo.CurrentCulture.ThreeLetterISOLanguageName;
            if (sLanguage.Length == 0)
                sLanguage = "eng";
        }
        // Writing the static field here changes the language for every instance and for the static
        // message methods.
        _Language = sLanguage;
        _ComputerName = Environment.MachineName;
        _User = "";

        // nomi file standard
        string sTitleStandard = _Title.Trim().Replace(" ", "_").Replace(".", "_");
        // E.g. title "My App.v2" yields My_App_v2.ini and My_App_v2.log in the application path.
        _IniFile = _ApplicationPath + sTitleStandard + ".ini";
        _LogFile = _ApplicationPath + sTitleStandard + ".log";

        // gestione mutex
        if (eMutexType != zMutexTypes.NoMutex)
        {
            // Set before the check so that any mutex type other than NoMutex ends as either
            // NotFound or Found.
            _MutexEnquiry = zMutexEnquiryValues.NotFound;
            if(eMutexType == zMutexTypes.Local)
                sMutex = _Title;

            // Passing true stores the token actually used in _ApplicationToken.
            if(zApplicationCheckInstance(sMutex, true) == true)
                _MutexEnquiry = zMutexEnquiryValues.Found;
        }
    } // zClassApplication

    // ----------
    // Proprietà pubbliche
    // ----------
    public string zTitle
    {
        get { return _Title; }
    } // get zTitle

    public zMutexEnquiryValues zMutexEnquiry
    {
        get { return _MutexEnquiry; }
    } // get zMutexEnquiry

    public string zApplicationPath
    {
        get { return _ApplicationPath; }
    } // get zApplicationPath

    public string zWorkPath
    {
        get { return _WorkPath; }
        set
        {
            // Trims and appends a backslash unless the result is empty, which is stored as empty.
            string sWorkPath = value.Trim();
            if (sWorkPath.Length > 0)
                if (sWorkPath.Substring(sWorkPath.Length - 1) != @"\")
                    sWorkPath += @"\";
            _WorkPath = sWorkPath;
        }
    } // get-set zWorkPath

    public string zApplicationToken
    {
        get { return _ApplicationToken; }
        set { _ApplicationToken = value.Trim(); }
    } // get-set zApplicationToken

    public string zIniFile
    {
        get { return _IniFile; }
        set { _IniFile = value.Trim(); }
    } // get-set zIniFile

    public string zLogFile
    {
        get { return _LogFile; }
        set { _LogFile = value.Trim(); }
    } // get-set zLogFile

    public bool zDebugMode
    {
        get { return _DebugMode; }
        set { _DebugMode = value; }
    } // get-set zDebugMode

    public string zLanguage
    {
        get { return _Language; }
        set { 
                string sLanguage = value.Trim().ToLower(); 
                // Values that are not three characters after trimming are silently ignored;
                // accepted ones change the static language.
                if(sLanguage.Length == 3)
                    _Language = sLanguage;
        }
    } // get-set zLanguage

    public string zComputerName
    {
        get { return _ComputerName; }
        set { _ComputerName = value.Trim(); }
    } // get-set zComputerName

    public string zUser
    {
        get { return _User; }
        set { _User = value.Trim(); }
    } // get-set zUser

    // ----------
    // Metodi pubblici
    // ----------
    public bool zApplicationCheckInstance(string sApplicationToken = "", bool bTakeApplicationToken = false)
    {
        bool bAlreadyRun;

        // imposta il token da assegnare all'oggetto mutex sul SO
        sApplicationToken = sApplicationToken.Trim();
        // Token resolution order: the argument, then _ApplicationToken, then a name built from the
        // assembly GUID.
        if (sApplicationToken.Length == 0)
        {
            // se il chiamante non ha passato il mutex...
            sApplicationToken = _ApplicationToken;

            if (sApplicationToken.Length == 0)
            {
                // se anche lo specifico attributo dell'istanza per questo scopo non è impostato, calcolo io il mutex...
                string sAppGuidType = ((System.Runtime.InteropServices.GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false).GetValue(0)).Value;
                // The Global\ prefix places the mutex in the machine-wide kernel namespace;
                // doubled braces emit literal braces, giving Global\{guid}.
                sApplicationToken = string.Format("Global\\{{{0}}}", sAppGuidType);
            }
        }

        // istanza dell'oggetto mutex per l'applicazione corrente
        _MyMutex = new Mutex(true, sApplicationToken);

        // verifica se una istanza di esecuzione è già attiva
        bAlreadyRun = !(_MyMutex.WaitOne(0, false));

        // imposta l'attributo dell'istanza col mutex appena creato, se il parametro richiesto è true
        if (bTakeApplicationToken == true)
            _ApplicationToken = sApplicationToken;

        return bAlreadyRun;
    }  // zApplicationCheckInstance

    /// <summary>
    /// Looks up language_class_identifier, retries with English, and otherwise returns the key text
    /// itself; placeholders are filled afterwards in every case.
    /// </summary>
    public static string zMessageDictionary(string sClassName, string sMessageIdentifier, string[] aParMessage = null, string sLanguage = "")
    {
        bool bIsLanguage;
        int iMax, i;
        string sMessage;

        // lingua da utilizzare
        iMax = 0;
        sMessage = "";
        sLanguage = sLanguage.Trim().ToLower();
        // An empty language falls back to the shared static language.
        if (sLanguage.Length == 0)
            sLanguage = _Language;

        // chiave del messaggio nel dizionario
        string sRow = sLanguage + "_" + sClassName + "_" + sMessageIdentifier;
        bIsLanguage = _DictionaryLanguage.ContainsKey(sRow);
        // E.g. language "fra", class "zGeneric", identifier "MutexError":
        // "fra_zGeneric_MutexError" is missing, so "eng_zGeneric_MutexError" is tried and found.
        if (!bIsLanguage)
        {
            // la lingua non esiste...recupero la lingua di default
            if (sLanguage != "eng")
            {
                sLanguage = "eng";
                sRow = sLanguage + "_" + sClassName + "_" + sMessageIdentifier;
                bIsLanguage = _DictionaryLanguage.ContainsKey(sRow);
            }
        }
        if (bIsLanguage)
            sMessage = _DictionaryLanguage[sRow];
        else
        {
            // dalla classe e dal nome non ho risolto l'indirizzamento...restituisco la chiave, o se vuota un avviso col metodo corrente
            sMessage = (sClassName + "_" + sMessageIdentifier).Trim();
            // Both class and identifier empty leave just "_", which is replaced by a warning
            // string built from the declaring type and the current method name.
            if (sMessage == "_")
                sMessage = new StackFrame().GetMethod().DeclaringType + "_" + System.Reflection.MethodBase.GetCurrentMethod().Name + "WarningEmptyMessage";
        }

        // rimpiazzo eventuali parametri
        if (aParMessage != null)
            iMax = aParMessage.Length;

        // Each {i} is replaced in turn by aParMessage[i]; a message using {1} with only one
        // parameter keeps "{1}" as text, and a value containing "{1}" is itself replaced on the
        // next pass.
        if (iMax > 0)
        {
            for (i = 0; i < iMax; i++)
                sMessage = sMessage.Replace("{" + i.ToString() + "}", aParMessage[i]);
        }
        return sMessage;
    }  // zMessageDictionary

    /// <summary>
    /// Packed overload: element 0 is the class, element 1 the identifier, and the remaining
    /// elements become the placeholder parameters, e.g. ["zClassFTP", "FTPScriptFileNotFound",
    /// "a.txt"] fills {0} with a.txt.
    /// </summary>
    public static string zMessageDictionary(string[] aParMessage = null, string sLanguage = "")
    {
        int iLen, i;
        string sClassName, sMessageIdentifier, sMessage;
        string[] aPar = null;

        // recupero e separo i valori necessari
        // inizializzazioni
        iLen = 0;
        sClassName = "";
        sMessageIdentifier = "";
        sMessage = "";
        if (aParMessage != null)
            iLen = aParMessage.Length;
        if (iLen > 0)
        {
            sClassName = aParMessage[0];
            if (iLen > 1)
            {             
                sMessageIdentifier = aParMessage[1];
                if (iLen > 2)
                {
                    // Shifts the parameters down by two so that aPar[0] fills {0}.
                    aPar = new string[iLen - 2];
                    for (i = 2; i < iLen; i++)
                        aPar[i - 2] = aParMessage[i];
                }
            }
        }

        // formattazione del messaggio
        sMessage = zClassApplication.zMessageDictionary(sClassName, sMessageIdentifier, aPar, sLanguage);
        return sMessage;
    }  // zMessageDictionary

    /// <summary>
    /// Returns true only when an entry was inserted; an existing key without bOverwrite keeps its
    /// old text and returns false.
    /// </summary>
    public static bool zMessaggeDictionaryAdd(string sMessage, string sClassName, string sMessageIdentifier, string sLanguage = "", bool bOverwrite = false)
    {
        bool bExists, bInsert;

        sLanguage = sLanguage.Trim().ToLower();
        if (sLanguage.Length == 0)
            sLanguage = _Language;

        string sRow = sLanguage + "_" + sClassName + "_" + sMessageIdentifier;
        bExists = _DictionaryLanguage.ContainsKey(sRow);

        // Overwrite is done as remove then add, so the insert below runs.
        if (bExists && bOverwrite)
        {
            _DictionaryLanguage.Remove(sRow);
            bExists = false;
        }

        bInsert = !bExists;
        if(bInsert)
            _DictionaryLanguage.Add(sRow, sMessage);

        return bInsert;
    } // zMessaggeDictionaryAdd

    public static bool zMessaggeDictionaryRemove(string sClassName, string sMessageIdentifier, string sLanguage = "")
    {
        bool bExists;

        sLanguage = sLanguage.Trim().ToLower();
        if (sLanguage.Length == 0)
            sLanguage = _Language;

        string sRow = sLanguage + "_" + sClassName + "_" + sMessageIdentifier;
        // Returns whether the key existed and was removed.
        bExists = _DictionaryLanguage.ContainsKey(sRow);

        if (bExists)
            _DictionaryLanguage.Remove(sRow);

        return bExists;
    } // zMessaggeDictionaryRemove

    public void zAddToLog(string sMessage, string sLogFile = "")
    {
        int iLen;

        // An empty path means the default _LogFile.
        sLogFile = sLogFile.Trim();
        if (sLogFile.Length == 0)
            sLogFile = _LogFile;

        // If sanitizing leaves an empty name, the method returns without writing anything.
        sLogFile = zNameClear(sLogFile);

        iLen = sLogFile.Length;
        if (iLen > 0)
        {
            // Prefixes each line with day/month/year hour:minute:second and a dash.
            sMessage = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " - " + sMessage;
            // Opens in append mode, creating the file if it does not exist.
            using (StreamWriter sw = new System.IO.StreamWriter(sLogFile, true))
            {
                sw.WriteLine(sMessage);
                sw.Close();
            }
        }
    }  // zAddToLog

    public void zAddToLogMulti(string sMessage, string sPrefix = "", string sSuffix = "", string sLogFile = "")
    {
        int iLen;

        // The name is built and sanitized by zGetNameLogMulti, which returns empty when it cannot
        // be used.
        sLogFile = zGetNameLogMulti(sPrefix, sSuffix, sLogFile);

        iLen = sLogFile.Length;
        if (iLen > 0)
        {
            sMessage = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " - " + sMessage;
            using (StreamWriter sw = new System.IO.StreamWriter(sLogFile, true))
            {
                sw.WriteLine(sMessage);
                sw.Close();
            }
        }

    } // zAddToLogMulti

    /// <summary>
    /// Inserts the prefix before the file-name part and the suffix before the last extension, e.g.
    /// C:\logs\app.log with prefix "x_" and suffix "_01" gives C:\logs\x_app_01.log.
    /// </summary>
    public string zGetNameLogMulti(string sPrefix = "", string sSuffix = "", string sLogFile = "")
    {
        int iSlashPos;
        string sFilePath, sSufFile;

        iSlashPos = -1;
        sSufFile = "";
        sFilePath = "";

        // recupera il nome del log
        sLogFile = sLogFile.Trim();
        if (sLogFile.Length == 0)
            sLogFile = _LogFile;

        // pulizia stringa
        sLogFile = zNameClear(sLogFile);
        // Prefix and suffix are cleaned with bSubStr true, so one holding a backslash or colon
        // becomes empty and is not applied.
        sPrefix = zNameClear(sPrefix, true);
        sSuffix = zNameClear(sSuffix, true);

        // estrazione prefisso
        if (sPrefix.Length > 0)
        {
            sFilePath = "";
            // Splits at the last backslash so the prefix lands on the file name, not the
            // directory; with no backslash the prefix goes at the very start.
            iSlashPos = sLogFile.LastIndexOf(@"\");
            if (iSlashPos > -1)
            {
                sFilePath = sLogFile.Substring(0, iSlashPos + 1);
                sLogFile = sLogFile.Substring(iSlashPos + 1, sLogFile.Length - iSlashPos - 1);
            }
            sLogFile = sFilePath + sPrefix + sLogFile;
        }

        // estrazione suffisso
        if (sSuffix.Length > 0)
        {
            sSufFile = "";
            // Splits at the last dot, keeping the dot with the extension; with no dot the suffix
            // is appended at the end.
            iSlashPos = sLogFile.LastIndexOf(".");
            if (iSlashPos > -1)
            {
                sSufFile = sLogFile.Substring(iSlashPos, sLogFile.Length - iSlashPos);
                sLogFile = sLogFile.Substring(0, iSlashPos);
            }
            sLogFile = sLogFile + sSuffix + sSufFile;
        }

        return sLogFile;
    } // zGetNameLogMulti

    //----------
    // metodi privati
    //----------
    private static string zNameClear(string sFileName, bool bSubStr = false)
    {
        bool bChange;
        int iLen;
        string sOrigin, sFile;

        sFile = zClassString.zReplace(sFileName.Trim(), "/", @"\");
        sOrigin = "";

        // rimozione di eventuali caratteri illegali:
        // 1 - dalla parte finale
        bChange = true;
        // Repeatedly strips a trailing dot, backslash, ? | < > * : or quote plus any whitespace
        // this exposes, e.g. "C:\logs\app.log." becomes "C:\logs\app.log".
        while (bChange)
        {
            bChange = false;
            iLen = sFile.Length - 1;
            if (iLen < 0)
                break;
            
            sOrigin = sFile.Substring(iLen, 1);
            if (".\\?|<>*:\"".IndexOf(sOrigin) > -1)
            {
                sFile = sFile.Substring(0, iLen).TrimEnd();
                bChange = true;
            }
        }

        // 2 - dalla parte iniziale
        bChange = true;
        // The same stripping at the start, e.g. ".\app.log" becomes "app.log".
        while (bChange)
        {
            bChange = false;
            iLen = sFile.Length - 1;
            if (iLen < 0)
                break;
            
            sOrigin = sFile.Substring(0, 1);
            if (".\\?|<>*:\"".IndexOf(sOrigin) > -1)
            {
                sFile = sFile.Substring(1, iLen).TrimStart();
                bChange = true;
            }
        }

        // 3 - dalla parte centrale
        if (!(sFile.IndexOf("?") <= -1 && sFile.IndexOf("<") <= -1 && sFile.IndexOf(">") <= -1) || sFile.IndexOf("*") > -1)
            sFile = "";

        // Above, a remaining ?, < or > or a * anywhere empties the name; here, for prefixes and
        // suffixes, a backslash or colon empties it too.
        if (sFile.Length > 0 & bSubStr)
            if (sFile.IndexOf(@"\") > -1 || sFile.IndexOf(":") > -1)
                sFile = "";

        // An empty result tells callers the name is unusable.
        return sFile;
    } // zNameClear


}  // zClassApplication
