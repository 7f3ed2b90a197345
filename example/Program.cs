/*
 * Runs the library on its command-line arguments. It builds a zClassApplication, prints its title,
 * language and a dictionary message, and appends the three middle arguments to the log file named
 * first. It then prints the numeric, e-mail and EAN check results for those arguments. When six
 * arguments are given, it opens the connection named in the fifth, prints each row of the query in
 * the sixth, and closes it.
 */
using System;
using System.Data;

// Esempio: la libreria usata da un'applicazione sui suoi argomenti
// uso: LOG-FILE NUMBER E-MAIL EAN-12 [ODBC-CONNECTION QUERY]
public static class zExample
{
    public static int Main(string[] aArgs)
    {
        // Fewer than four arguments prints the usage line and returns exit code 1. The connection
        // and query pair is optional.
        if (aArgs.Length < 4)
        {
            Console.WriteLine("usage: LOG-FILE NUMBER E-MAIL EAN-12 [ODBC-CONNECTION QUERY]");
            return 1;
        }

        // applicazione, messaggio con parametro e log
        zClassApplication oApp = new zClassApplication("zExample", "ita");
        Console.WriteLine(oApp.zTitle + " (" + oApp.zLanguage + ")");
        Console.WriteLine(zClassApplication.zMessageDictionary("zGeneric", "FileConfigurationError", new[] { oApp.zIniFile }));
        oApp.zAddToLog("zExample " + string.Join(" ", aArgs, 1, 3), aArgs[0]);
        Console.WriteLine("log written to " + aArgs[0]);

        // stringhe
        Console.WriteLine("zIsNumeric(" + aArgs[1] + "): " + aArgs[1].zIsNumeric(zClassString.zNumberTypes.Decimal));
        Console.WriteLine("zCheckEMail(" + aArgs[2] + "): " + aArgs[2].zCheckEMail());
        Console.WriteLine("zEAN13AddCheck(" + aArgs[3] + "): " + aArgs[3].zEAN13AddCheck());

        // database via ODBC
        if (aArgs.Length >= 6)
        {
            zClassDatabase oDb = new zClassDatabase(aArgs[4], zClassDatabase.zDatabaseTypes.MySQL, zClassDatabase.zDatabaseTypes.MySQL);
            oDb.zManageConnection(zClassDatabase.zConnectionOperations.Open);
            foreach (DataRow oRow in oDb.zDataTable(aArgs[5]).Rows)
                Console.WriteLine(string.Join(" | ", oRow.ItemArray));
            oDb.zManageConnection(zClassDatabase.zConnectionOperations.Close);
        }
        return 0;
    }
}
