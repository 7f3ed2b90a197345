// Stand-in for Microsoft SQL Server, which can't be had here: a TDS 7.4 listener on 127.0.0.1 that
// speaks as much of the protocol as System.Data.SqlClient uses for zClassDatabase with Encrypt=false
// (PRELOGIN, LOGIN7, SQL batches, transaction manager requests), written from the public description
// of TDS. The SQL runs on SQLite through Microsoft.Data.Sqlite, one database file for the whole
// stand-in; only master.dbo.x and @@LANGUAGE are translated. Rows come back as NVARCHAR columns.
// Start: dotnet run --project stubs/SqlServer -- PORT [DATABASE FILE]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

public class zClassSqlServerStandIn
{
    // ----------
    // Costanti TDS
    // ----------
    private const byte PACKET_SQLBATCH = 0x01;
    private const byte PACKET_TABULAR = 0x04;
    private const byte PACKET_TRANSACTION = 0x0E;
    private const byte PACKET_LOGIN7 = 0x10;
    private const byte PACKET_PRELOGIN = 0x12;
    private const byte TOKEN_COLMETADATA = 0x81;
    private const byte TOKEN_ERROR = 0xAA;
    private const byte TOKEN_LOGINACK = 0xAD;
    private const byte TOKEN_ROW = 0xD1;
    private const byte TOKEN_ENVCHANGE = 0xE3;
    private const byte TOKEN_DONE = 0xFD;
    private const string SERVER_NAME = "zSqlServerStandIn";
    private static readonly byte[] _Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    private static long _LastTransaction = 0;

    // ----------
    // Variabili private
    // ----------
    private TcpListener _Listener;
    private string _DatabaseFile;

    // ----------
    // Costruttore: ascolta su 127.0.0.1 alla porta data (0: una libera)
    // ----------
    public zClassSqlServerStandIn(int iPort, string sDatabaseFile)
    {
        _DatabaseFile = sDatabaseFile;
        _Listener = new TcpListener(IPAddress.Loopback, iPort);
        _Listener.Start();
        new Thread(zAccept) { IsBackground = true }.Start();
    } // zClassSqlServerStandIn

    public int zPort
    {
        get { return ((IPEndPoint)_Listener.LocalEndpoint).Port; }
    } // get zPort

    public void zStop()
    {
        _Listener.Stop();
    } // zStop

    public static void Main(string[] aArgs)
    {
        int iPort = (aArgs.Length > 0) ? int.Parse(aArgs[0]) : 1433;
        string sFile = (aArgs.Length > 1) ? aArgs[1] : Path.Combine(Path.GetTempPath(), "zSqlServerStandIn.db");

        zClassSqlServerStandIn oServer = new zClassSqlServerStandIn(iPort, sFile);
        Console.WriteLine("SQL Server stand-in on 127.0.0.1," + oServer.zPort + ", database " + sFile);
        Thread.Sleep(Timeout.Infinite);
    } // Main

    // ----------
    // Sessioni
    // ----------
    private void zAccept()
    {
        try
        {
            while (true)
            {
                TcpClient oClient = _Listener.AcceptTcpClient();
                new Thread(() => zSession(oClient)) { IsBackground = true }.Start();
            }
        }
        catch (Exception)
        {
            // listener fermato (SocketException, o InvalidOperationException prima dell'attesa)
        }
    } // zAccept

    private void zSession(TcpClient oClient)
    {
        byte iType;
        byte[] aIn;
        int iPacketSize = 4096;
        long lTransaction = 0;
        string sLanguage = "us_english";
        string sConnection = new SqliteConnectionStringBuilder { DataSource = _DatabaseFile, Pooling = false }.ToString();

        using (oClient)
        using (NetworkStream oStream = oClient.GetStream())
        using (SqliteConnection oDb = new SqliteConnection(sConnection))
        {
            oDb.Open();
            // master holds one in-memory table of five languages, each with only a name and a date
            // format. That is far fewer rows and columns than SQL Server's syslanguages, and the
            // table lasts only as long as this session's connection.
            zRun(oDb, "ATTACH DATABASE ':memory:' AS master; CREATE TABLE master.syslanguages (name, dateformat); "
                + "INSERT INTO master.syslanguages VALUES ('us_english', 'mdy'), ('British', 'dmy'), ('Italiano', 'dmy'), ('Deutsch', 'dmy'), ('Japanese', 'ymd')");

            while ((aIn = zReadMessage(oStream, out iType)) != null)
            {
                MemoryStream oOut = new MemoryStream();
                BinaryWriter w = new BinaryWriter(oOut);

                if (iType == PACKET_PRELOGIN)
                    zPrelogin(w);
                else if (iType == PACKET_LOGIN7)
                    sLanguage = zLogin(aIn, w, ref iPacketSize);
                else if (iType == PACKET_SQLBATCH)
                    zBatch(oDb, aIn, sLanguage, w);
                else if (iType == PACKET_TRANSACTION)
                    zTransaction(oDb, aIn, ref lTransaction, w);
                else
                    zDone(w, 0x20, 0, 0);    // attention: richiesta annullata

                if (!zWriteMessage(oStream, oOut.ToArray(), iPacketSize))
                    break;
            }
        }
    } // zSession

    // ----------
    // Richieste
    // ----------
    private static void zPrelogin(BinaryWriter w)
    {
        // VERSION, ENCRYPTION (2: non supportata), INSTOPT, MARS; poi i loro valori
        w.Write(new byte[] { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
            15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00 });
    } // zPrelogin

    // qualunque utente SQL; tiene la lingua del login, us_english se manca
    private static string zLogin(byte[] aIn, BinaryWriter w, ref int iPacketSize)
    {
        string sLanguage = zLoginField(aIn, 64);
        string sDatabase = zLoginField(aIn, 68);
        byte[] aProgram = Encoding.Unicode.GetBytes(SERVER_NAME);

        if (BitConverter.ToInt32(aIn, 8) >= 512)
            iPacketSize = BitConverter.ToInt32(aIn, 8);
        if (sLanguage.Length == 0)
            sLanguage = "us_english";
        if (sDatabase.Length == 0)
            sDatabase = "master";

        zEnvChange(w, 1, sDatabase, "master");
        zEnvChange(w, 2, sLanguage, "");
        zEnvChange(w, 7, _Collation, new byte[0]);

        w.Write(TOKEN_LOGINACK);
        w.Write((ushort)(10 + aProgram.Length));
        w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });    // TDS 7.4
        w.Write((byte)SERVER_NAME.Length);
        w.Write(aProgram);
        w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        zDone(w, 0, 0, 0);
        return sLanguage;
    } // zLogin

    private static void zBatch(SqliteConnection oDb, byte[] aIn, string sLanguage, BinaryWriter w)
    {
        int iHeaders = BitConverter.ToInt32(aIn, 0);
        string sSQL = Encoding.Unicode.GetString(aIn, iHeaders, aIn.Length - iHeaders);

        // le sole traduzioni T-SQL: master.dbo.x e @@LANGUAGE
        sSQL = Regex.Replace(sSQL, @"\bmaster\.dbo\.", "master.", RegexOptions.IgnoreCase);
        // @@LANGUAGE is replaced by a quoted literal of the login language before SQLite sees the
        // text. So SELECT @@LANGUAGE after an Italiano login returns 'Italiano' as plain text
        // rather than being evaluated by a server.
        sSQL = Regex.Replace(sSQL, "@@LANGUAGE", oMatch => "'" + sLanguage.Replace("'", "''") + "'", RegexOptions.IgnoreCase);
        try
        {
            using (SqliteCommand oCommand = new SqliteCommand(sSQL, oDb))
            using (SqliteDataReader oReader = oCommand.ExecuteReader())
            {
                do
                {
                    if (oReader.FieldCount > 0)
                        zRows(oReader, w);
                } while (oReader.NextResult());
                zDone(w, (ushort)((oReader.RecordsAffected >= 0) ? 0x10 : 0), 0, Math.Max(oReader.RecordsAffected, 0));
            }
        }
        catch (Exception e)
        {
            zError(w, e);
        }
    } // zBatch

    // begin (5), commit (7) e rollback (8) con il loro ENVCHANGE
    private static void zTransaction(SqliteConnection oDb, byte[] aIn, ref long lTransaction, BinaryWriter w)
    {
        int iRequest = BitConverter.ToUInt16(aIn, BitConverter.ToInt32(aIn, 0));
        byte[] aCurrent = BitConverter.GetBytes(lTransaction);

        try
        {
            if (iRequest == 5)
            {
                // The isolation level carried in the begin request is not read. SQLite's plain
                // BEGIN runs whatever level the client asked for.
                zRun(oDb, "BEGIN");
                lTransaction = Interlocked.Increment(ref _LastTransaction);
                zEnvChange(w, 8, BitConverter.GetBytes(lTransaction), new byte[0]);
            }
            else if (iRequest == 7 || iRequest == 8)
            {
                zRun(oDb, (iRequest == 7) ? "COMMIT" : "ROLLBACK");
                lTransaction = 0;
                zEnvChange(w, (byte)((iRequest == 7) ? 9 : 10), new byte[0], aCurrent);
            }
            // Any other request, such as a save point, gets only a DONE with nothing done, where
            // SQL Server would act on it.
            zDone(w, 0, 0, 0);
        }
        catch (Exception e)
        {
            zError(w, e);
        }
    } // zTransaction

    private static void zRun(SqliteConnection oDb, string sSQL)
    {
        using (SqliteCommand oCommand = new SqliteCommand(sSQL, oDb))
            oCommand.ExecuteNonQuery();
    } // zRun

    // ----------
    // Token
    // ----------
    // COLMETADATA con colonne NVARCHAR(MAX), le righe e il loro DONE
    private static void zRows(SqliteDataReader oReader, BinaryWriter w)
    {
        int i;
        long lRows = 0;
        int iMax = oReader.FieldCount;

        w.Write(TOKEN_COLMETADATA);
        w.Write((ushort)iMax);
        for (i = 0; i < iMax; i++)
        {
            w.Write(0);                 // user type
            w.Write((ushort)0x0001);    // nullable
            w.Write((byte)0xE7);
            w.Write((ushort)0xFFFF);
            w.Write(_Collation);
            zBVarChar(w, oReader.GetName(i));
        }

        while (oReader.Read())
        {
            w.Write(TOKEN_ROW);
            for (i = 0; i < iMax; i++)
            {
                if (oReader.IsDBNull(i))
                    w.Write(ulong.MaxValue);
                else
                {
                    // Each value is sent as its invariant-culture text. A REAL 2.5 reaches the
                    // client as the string "2.5", and integers arrive as text, not as numbers.
                    byte[] aValue = Encoding.Unicode.GetBytes(Convert.ToString(oReader.GetValue(i), CultureInfo.InvariantCulture));
                    w.Write((ulong)aValue.Length);
                    if (aValue.Length > 0)
                    {
                        w.Write(aValue.Length);
                        w.Write(aValue);
                    }
                    w.Write(0);
                }
            }
            lRows++;
        }
        zDone(w, 0x11, 0xC1, lRows);
    } // zRows

    private static void zDone(BinaryWriter w, ushort iStatus, ushort iCommand, long lRows)
    {
        w.Write(TOKEN_DONE);
        w.Write(iStatus);
        w.Write(iCommand);
        w.Write(lRows);
    } // zDone

    // ERROR (numero SQLite, o 50000) e il DONE che lo chiude
    private static void zError(BinaryWriter w, Exception e)
    {
        string sMessage = e.Message;
        // Error numbers are SQLite result codes, for example 1 for a syntax error, not SQL
        // Server's own numbers, and the message text is SQLite's.
        int iNumber = (e is SqliteException) ? ((SqliteException)e).SqliteErrorCode : 50000;
        byte[] aMessage = Encoding.Unicode.GetBytes(sMessage);

        w.Write(TOKEN_ERROR);
        w.Write((ushort)(15 + aMessage.Length + 2 * SERVER_NAME.Length));
        w.Write(iNumber);
        w.Write((byte)1);       // state
        w.Write((byte)16);      // class
        w.Write((ushort)sMessage.Length);
        w.Write(aMessage);
        zBVarChar(w, SERVER_NAME);
        w.Write((byte)0);
        w.Write(1);
        zDone(w, 0x02, 0, 0);
    } // zError

    private static void zEnvChange(BinaryWriter w, byte iType, string sNew, string sOld)
    {
        w.Write(TOKEN_ENVCHANGE);
        w.Write((ushort)(3 + 2 * (sNew.Length + sOld.Length)));
        w.Write(iType);
        zBVarChar(w, sNew);
        zBVarChar(w, sOld);
    } // zEnvChange

    private static void zEnvChange(BinaryWriter w, byte iType, byte[] aNew, byte[] aOld)
    {
        w.Write(TOKEN_ENVCHANGE);
        w.Write((ushort)(3 + aNew.Length + aOld.Length));
        w.Write(iType);
        w.Write((byte)aNew.Length);
        w.Write(aNew);
        w.Write((byte)aOld.Length);
        w.Write(aOld);
    } // zEnvChange

    private static void zBVarChar(BinaryWriter w, string sText)
    {
        w.Write((byte)sText.Length);
        w.Write(Encoding.Unicode.GetBytes(sText));
    } // zBVarChar

    // ----------
    // Pacchetti
    // ----------
    private static string zLoginField(byte[] aIn, int iAt)
    {
        return Encoding.Unicode.GetString(aIn, BitConverter.ToUInt16(aIn, iAt), 2 * BitConverter.ToUInt16(aIn, iAt + 2));
    } // zLoginField

    // un messaggio intero, anche su più pacchetti; null a connessione chiusa
    private static byte[] zReadMessage(Stream oStream, out byte iType)
    {
        byte[] aHeader = new byte[8];
        MemoryStream oMessage = new MemoryStream();

        iType = 0;
        try
        {
            do
            {
                oStream.ReadExactly(aHeader);
                byte[] aData = new byte[((aHeader[2] << 8) | aHeader[3]) - 8];
                oStream.ReadExactly(aData);
                oMessage.Write(aData, 0, aData.Length);
                iType = aHeader[0];
            } while ((aHeader[1] & 0x01) == 0);
        }
        catch (IOException)
        {
            return null;
        }
        return oMessage.ToArray();
    } // zReadMessage

    private static bool zWriteMessage(Stream oStream, byte[] aData, int iPacketSize)
    {
        int iPos = 0;
        byte iPacket = 1;

        try
        {
            do
            {
                int iLen = Math.Min(aData.Length - iPos, iPacketSize - 8);
                byte[] aPacket = new byte[iLen + 8];
                aPacket[0] = PACKET_TABULAR;
                aPacket[1] = (byte)((iPos + iLen >= aData.Length) ? 0x01 : 0x00);
                aPacket[2] = (byte)((iLen + 8) >> 8);
                aPacket[3] = (byte)(iLen + 8);
                aPacket[6] = iPacket++;
                Array.Copy(aData, iPos, aPacket, 8, iLen);
                oStream.Write(aPacket, 0, aPacket.Length);
                iPos += iLen;
            } while (iPos < aData.Length);
        }
        catch (IOException)
        {
            return false;
        }
        return true;
    } // zWriteMessage

} // zClassSqlServerStandIn
