using System;
using System.Threading;             
using System.Globalization;
using System.Security.Principal;

/// <summary>
/// Internal helpers for culture data, swapping and yielding the thread.
/// </summary>
internal static class zClassCommon
{
    // scambia i contenuti tra due variabili
    public static void zSwap<T>(ref T outVariable1, ref T outVariable2)
    {
        T temp = outVariable1;
        outVariable1 = outVariable2;
        outVariable2 = temp;
    }

    // recupera il separatore dei decimali
    public static string zDecimalSeparator()
    {
        // Read from the current thread culture, e.g. "," for Italian.
        NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
        string sDecimalSeparator = nfi.NumberDecimalSeparator;
        nfi = null;
        return sDecimalSeparator;
    }  // zDecimalSeparator

    // cede momentaneamente il processo al sistema operativo per lasciarlo operare fino al suo timeout interno o fino all'evento specificato in millisecondi
    public static void zDoEvents(int iMilliseconds = 0, bool bYeld = false)
    {
        // A negative wait is clamped to 0. Sleep(0) always runs first and gives the rest of the
        // time slice to ready threads; Yield is optional.
        if (iMilliseconds < 0)
            iMilliseconds = 0;

        // ceduto controllo agli eventi in modo incodizionato, altrimenti non è garantito si rilascino gli eventi
        Thread.Sleep(0);

        // se richiesto, lascio che l'OS faccia il giro per il rilascio del controllo degli eventi
        if (bYeld)
            Thread.Yield();

        // se impostato il tempo di attesa del wait, effettuo il relativo passaggio al sistema operativo per valutare gli eventi
        if (iMilliseconds > 0)
            Thread.Sleep(iMilliseconds);
    }

    // cede momentaneamente il processo al sistema operativo per lasciarlo operare fino al suo timeout interno o fino all'evento specificato in millisecondi per iNumber volte
    public static void zDoEventsN(int iNumber = 1, int iMilliseconds = 0, bool bYeld = false)
    {
        // Counts below 1 still make one pass.
        if (iNumber < 1)
            iNumber = 1;

        while (iNumber > 0)
        {
            zDoEvents(iMilliseconds, bYeld);
            iNumber -= 1;
        }
    }

    // cede momentaneamente il processo al sistema operativo per lasciarlo operare fino al suo timeout interno o fino all'evento specificato in millisecondi con un nuovo thread
    public static void zDoEventsThread(int iMilliseconds = 0, bool bYeld = false)
    {
        // The caller blocks on Join, so it waits as long as the new thread plus the cost of
        // creating it.
        var tLocalThread = new Thread(() => zDoEvents(iMilliseconds, bYeld));
        tLocalThread.Start();
        tLocalThread.Join();
        tLocalThread = null; 
    }

    // cede momentaneamente il processo al sistema operativo per lasciarlo operare fino al suo timeout interno o fino all'evento specificato in millisecondi per iNumber volte, ogni volta con un nuovo thread
    public static void zDoEventsThreadN(int iNumber = 1, int iMilliseconds = 0, bool bYeld = false)
    {
        // Counts below 1 still make one pass, and every pass creates a new thread.
        if (iNumber < 1)
            iNumber = 1;

        while (iNumber > 0)
        {
            zDoEventsThread(iMilliseconds, bYeld);
            iNumber -= 1;
        }
    }

    // attende che sia trascorso il timeout in secondi specificato
    public static void zTimeWait(double dSec)
    {
        // elaboro attesa
        DateTime timeout = DateTime.Now;
        // The loop keeps the CPU busy until local time passes the deadline. A zero or negative
        // dSec returns after at most one check, and a clock change moves the end.
        timeout = timeout.AddSeconds(dSec);
        while (timeout >= DateTime.Now)
        { 
            // tengo premuto per la durata predefinita
        }
    } // zTimeWait
}  // zClassCommon
