using System;
using System.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using GeoUtils;
using CommonUtils;


namespace Innemodul
{
    /// <summary>
    /// Class containing routines that handle the interaction between the database and 
    /// the modules objects and classes
    /// </summary>
    public partial class clsDatabase
    {
        // <summary>
        // Flett Bygninger fra arbeidsområdet til databasen
        // </summary>
        // <remarks>
        // Raden flettes inn i databasen hvis den allerede ikke er der. Skal den overskrives, 
        // erstattes raden i databasen med raden fra arbeidsområdet.
        // </remarks>
        private static bool DBFlettBygninger(SBindingList<Bygning> DBbygg, SBindingList<Bygning> RAMbygg, Dictionary<Int64, Int32> Aidx,
                                            List<enDBop> DBoper, bool doLog, string What, clsSignal Signal)
        {
            // Returns false on abort or on any exception. In both cases DBbygg and RAMbygg are
            // cleared before returning.
            bool RetVal = true, Avbryt = false;
            int i, j;
            Int64 bygningsnummer;
            Dictionary<Int64, Int32> DBidx = new Dictionary<Int64, Int32>(DBbygg.Count);

            try
            {
                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(What, "Fletting av bygninger pågår", -999, TimeSpan.Zero, true));
                    }
                }

                // DBidx maps each bygningsnummer in the database list to its row, so each working
                // building is found without a scan. A number that occurs twice in DBbygg makes Add
                // throw, and the whole merge fails.
                for (i = 0; i < DBbygg.Count; i++)
                { DBidx.Add(DBbygg[i].bygningsnummer, i); }

                for (i = 0; i < RAMbygg.Count; i++)
                {
                    // abort pressed - abort is expected to have been signaled
                    lock (clsInMod.SignalLock)
                    {
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.ABORT)
                        {
                            Avbryt = true;
                            RetVal = false;
                            break;
                        }
                    }

                    bygningsnummer = RAMbygg[i].bygningsnummer;
                    if (DBidx.ContainsKey(bygningsnummer)) { j = DBidx[bygningsnummer]; }
                    else { j = -1; }

                    // Aidx maps a bygningsnummer to its position in DBoper, so every building in
                    // RAMbygg must also be listed in Aidx, or the lookup throws and the catch
                    // below clears both lists.
                    if (DBoper[Aidx[bygningsnummer]] == enDBop.OverskrivIDB)
                    {
                        // clear the notifier of the bygning before it replaces the database row
                        RAMbygg[i].ClearNotify();
                        if (j >= 0)
                        {
                            // Removing and inserting at the same index keeps the row order of
                            // DBbygg, so the positions already stored in DBidx stay valid for
                            // later buildings.
                            DBbygg.RemoveAt(j);
                            DBbygg.Insert(j, RAMbygg[i]);
                        }
                        else
                        {
                            // Appended rows get no entry in DBidx. A second working building with
                            // the same number would be appended again, so this relies on the
                            // numbers in RAMbygg being unique, which GetModifiedList enforces.
                            DBbygg.Add(RAMbygg[i]);
                        }
                    }
                    else if (DBoper[Aidx[bygningsnummer]] == enDBop.BeholdIDB)
                    {
                        // the database bygning is retained, the working bygning is only added if missing
                        if (j < 0)
                        {
                            RAMbygg[i].ClearNotify();
                            DBbygg.Add(RAMbygg[i]);
                        }
                    }
                }

                // When the merge is aborted or fails, both lists are emptied rather than left half
                // merged, so the caller never works with a partial result.
                if (Avbryt)
                {
                    clsImport.ClearBygninger(DBbygg);
                    clsImport.ClearBygninger(RAMbygg);
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(What, "Fletting av bygninger avbrutt", 0, TimeSpan.Zero, false));
                    }
                }
                else if (!RetVal)
                {
                    clsImport.ClearBygninger(DBbygg);
                    clsImport.ClearBygninger(RAMbygg);
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(What, "Fletting av bygninger ferdig med feil", 0, TimeSpan.Zero, false));
                    }
                }
            }
            catch (Exception ex)
            {
                clsImport.ClearBygninger(DBbygg);
                clsImport.ClearBygninger(RAMbygg);
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Signal.ErrorQueue, ex, "Feil ved fletting av bygninger", ModName);
                    Signal.MsgQueue.Enqueue(new typProgress(What, "Fletting av bygninger avbrutt pga feil", 0, TimeSpan.Zero, false));
                }
                RetVal = false;
            }
            return RetVal;
        }

        /// <summary>
        /// Connect to the database, open connection, create tables and relations
        /// </summary>
        /// <remarks>
        /// This routine opens the connection, but it remains open until it is closed elsewhere
        /// </remarks>
        /// <param name="dbconn">Open connection to database instance found in the settings</param>
        /// <param name="dbtype">Type of the database</param>
        /// <param name="Signal">signal interface between threads</param>
        /// <param name="connstr">Compete DB connect string - if missing use program setting</param>
        /// <param name="RecreateDBFile">If database is a file (access, sqlite), then recreate database file (erase and start on scratch)</param>
        /// <returns>true if operation was successful</returns>
        public static bool ConnectToDB(out clsDataIO dbconn, out enDBSystem dbtype, clsSignal Signal, string connstr, int RecreateDBFile = -1)
        {
            dbconn = new clsDataIO();
            dbtype = enDBSystem.Unknown;

            Oppsett opp = Signal.InModKonfig.oppsett;

            string tmpstr, fnavn;
            bool connresult = false;

            // Makes up to five attempts. Only the first two failures are followed by a two second
            // pause, so the last attempts follow each other at once.
            for (int tries = 0; tries < 5; tries++)
            {
                // An explicit connection string passed by the caller takes priority over the
                // stored connection type in the settings.
                if (connstr.Trim().Length > 0)
                {
                    connstr = DeCipherConnString(connstr);
                    connresult = dbconn.ConnectionToDB(connstr, enDBInterfaceType.Generic, RecreateDBFile, out bool created);
                    // For a connection string the system type is read back from the opened
                    // connection and the string itself. For the other branches it follows directly
                    // from the configured connection type.
                    dbtype = GetDBType(dbconn.DBtyp, connstr, out fnavn);
                }
                else if (opp.dbinfo.connType == enDBConntype.OraOleDb) // connect to Oracle datbase
                {
                    connresult = dbconn.ConnectionToDB(opp.dbinfo.userId, opp.dbinfo.password, opp.dbinfo.IPAdresse, opp.dbinfo.portNo, "OraOLEDB.Oracle");
                    dbtype = enDBSystem.Oracle_OleDB;
                }
                else if (opp.dbinfo.connType == enDBConntype.OracleDB)  // connect to Oracle datbase
                {
                    connresult = dbconn.ConnectionToDB(opp.dbinfo.userId, opp.dbinfo.password, opp.dbinfo.IPAdresse, opp.dbinfo.portNo, "ORACLE");
                    dbtype = enDBSystem.Oracle_Oracle;
                }
                else if (opp.dbinfo.connType == enDBConntype.Connect ||
                    opp.dbinfo.connType == enDBConntype.ADOdotNET)
                {
                    tmpstr = DeCipherConnString(opp.dbinfo.connString);
                    connresult = dbconn.ConnectionToDB(tmpstr, enDBInterfaceType.Generic, RecreateDBFile, out bool created);
                    dbtype = GetDBType(dbconn.DBtyp, tmpstr, out fnavn);
                }
                else if (opp.dbinfo.connType == enDBConntype.Access)  // Connect to Access database
                {
                    connresult = dbconn.ConnectionToDB(opp.dbinfo.filename, clsDataIO.AccessProvider, RecreateDBFile, out bool created);
                    dbtype = enDBSystem.Access_2003_OleDB;
                }
                else if (opp.dbinfo.connType == enDBConntype.SQLite)  // Connect to SQLite database
                {
                    connresult = dbconn.ConnectionToDB(opp.dbinfo.filename, "SQLITE", RecreateDBFile, out bool created);
                    dbtype = enDBSystem.SQLite_SQLite;
                }

                // Returns on the first success without collecting errors. The error queue is only
                // filled after every attempt has failed.
                if (connresult) return true;

                // Sleeping after the second attempt as well means the total wait is at most four
                // seconds.
                if (tries < 2) System.Threading.Thread.Sleep(2000);
            }

            lock (clsInMod.SignalLock)
            {
                dbconn.GetErrors(Signal.ErrorQueue);
            }
            return false;
        }

        /// <summary>
        /// Connect to the database, open connection and create settings table if not already present
        /// </summary>
        /// <remarks>
        /// This routine opens the connection, but it remains open until the program settings are
        ///     changed and it is closed elsewhere
        /// </remarks>
        /// <param name="Signal">signal interface between threads</param>
        /// <returns>true if operation was successful</returns>
        public static bool TestConnectToDB(clsSignal Signal)
        {
            clsDataIO dbconn;
            Oppsett opp = Signal.InModKonfig.oppsett;

            bool connresult = true, recreate = false;
            string tmpstr;

            // fetch new connection info
            frmDBconnect frm = new frmDBconnect("Støybygg", MainIcon, false);

            // view and/or edit db connection settings
            frm.SetData(opp.dbinfo, "", 0);
            // Cancelling the dialog leaves the settings untouched and reports failure without
            // trying to connect.
            if (frm.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            // The edited settings are tried in a new object. If the connection fails, the choice
            // it replaced is put back, so a failed choice is neither used nor saved.
            DBInf forrige = opp.dbinfo;
            opp.dbinfo = new DBInf();
            frm.GetData(opp.dbinfo);

            dbconn = new clsDataIO();
            if (opp.dbinfo.connType == enDBConntype.OraOleDb)  // connect to Oracle datbase
            {
                connresult = dbconn.ConnectionToDB(opp.dbinfo.userId, opp.dbinfo.password, opp.dbinfo.IPAdresse, opp.dbinfo.portNo, "OraOLEDB.Oracle");
            }
            if (opp.dbinfo.connType == enDBConntype.OracleDB)  // connect to Oracle datbase
            {
                connresult = dbconn.ConnectionToDB(opp.dbinfo.userId, opp.dbinfo.password, opp.dbinfo.IPAdresse, opp.dbinfo.portNo, "ORACLE");
            }
            else if (opp.dbinfo.connType == enDBConntype.Connect ||
                opp.dbinfo.connType == enDBConntype.ADOdotNET)  // Connect by connection string
            {
                tmpstr = DeCipherConnString(opp.dbinfo.connString);
                connresult = dbconn.ConnectionToDB(tmpstr, enDBInterfaceType.Generic, 0, out recreate);
            }
            else if (opp.dbinfo.connType == enDBConntype.Access)  // Connect to Access database
            {
                connresult = dbconn.ConnectionToDB(opp.dbinfo.filename, clsDataIO.AccessProvider, 0, out recreate);
            }
            else if (opp.dbinfo.connType == enDBConntype.SQLite)  // Connect to SQLite database
            {
                connresult = dbconn.ConnectionToDB(opp.dbinfo.filename, "SQLITE", 0, out recreate);
            }

            if (!connresult)
            {
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("DB Oppkobling", "Oppkobling til database feilet", 0, TimeSpan.Zero, false));
                    dbconn.Errors.TransferTo(Signal.ErrorQueue);
                }
                opp.dbinfo = forrige;
            }
            else
            {
                // save settings
                opp.OppsettEndret = true;
                bool OK = opp.SaveSettings(Signal);
                string txt = OK ? "og lagring av oppsett OK" : "men lagring av oppsett feilet";

                // create tables
                if (OK && recreate)
                {
                    OK = OpprettDBTabeller(Signal, "", -1);
                    txt += OK ? ", og oppretting av tabellstruktur OK" : ", men oppretting av tabellstruktur feilet";
                }

                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("DB Oppkobling", "Oppkobling til database OK, " + txt, 0, TimeSpan.Zero, false));
                }
            }

            // The test connection is always closed. OpprettDBTabeller opens its own connections.
            dbconn.CloseConnection(null);
            return connresult;
        }

        /// <summary>
        /// Open a specific database file
        /// </summary>
        /// <remarks>
        /// This routine opens the connection, but it remains open until the program settings are
        ///     changed and it is closed elsewhere
        /// </remarks>
        /// <param name="Filename">name of file to open</param>
        /// <param name="Signal">signal interface between threads</param>
        /// <returns>true if operation was successful</returns>
        public static bool TestConnectToDB(clsSignal Signal, string Filename)
        {
            clsDataIO dbconn;
            enDBConntype connType;
            Oppsett opp = Signal.InModKonfig.oppsett;

            bool connresult = true, recreate = false;
            bool OK;
            string tmpstr, tstr = Filename.Trim().ToUpper();
            string connstr = "", provider = "";

            // The file type is chosen from the extension only. Any name not ending in MDB or ACCDB
            // is treated as SQLite.
            if (tstr.EndsWith("MDB") || tstr.EndsWith("ACCDB")) { connType = enDBConntype.Access; }
            else { connType = enDBConntype.SQLite; }

            dbconn = new clsDataIO();
            if (connType == enDBConntype.Access)  // Connect to Access database
            {
                connresult = dbconn.ConnectionToDB(Filename, clsDataIO.AccessProvider, 0, out recreate);
                connstr = "Data Source=" + Filename + ";Version=3";
                provider = clsDataIO.AccessProvider;
            }
            else if (connType == enDBConntype.SQLite)  // Connect to SQLite database
            {
                connresult = dbconn.ConnectionToDB(Filename, "SQLITE", 0, out recreate);
                connstr = "Provider=" + provider + ";Data Source=" + Filename + ";User Id=admin;Password=;";
                provider = "SQLITE";
            }

            if (!connresult)
            {
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("DB Oppkobling", "Oppkobling til database feilet", 0, TimeSpan.Zero, false));
                    dbconn.Errors.TransferTo(Signal.ErrorQueue);
                }
            }
            else
            {
                // set the new connection info
                opp.dbinfo.connString = connstr;
                opp.dbinfo.connType = connType;
                opp.dbinfo.filename = Filename;
                opp.dbinfo.IPAdresse = "";
                opp.dbinfo.portNo = 0;
                opp.dbinfo.provider = provider;
                opp.OppsettEndret = true;

                // save settings
                OK = opp.SaveSettings(Signal);
                tmpstr = OK ? "og lagring av oppsett OK" : "men lagring av oppsett feilet";

                // create tables
                if (OK && recreate)
                {
                    OK = OpprettDBTabeller(Signal, "", -1);
                    tmpstr += OK ? ", og oppretting av tabellstruktur OK" : ", men oppretting av tabellstruktur feilet";
                }

                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("DB Oppkobling", "Oppkobling til database OK, " + tmpstr, 0, TimeSpan.Zero, false));
                }
            }

            dbconn.CloseConnection(null);
            return connresult;
        }

        // <summary>
        // Remove a leading EncryptedPWD = YES; string from a connection string 
        // and decipher the password or return the original string unchanged
        // </summary>
        public static string DeCipherConnString(string cstring)
        {
            // Group 3 holds the flag value and group 5 holds the rest of the string. Because the
            // first group is greedy, only the last EncryptedPWD entry in the string is matched.
            Regex re = new Regex(@"(.*)(EncryptedPWD[ \t]*=[ \t]*)(\w+)([ ;]*)(.*)", RegexOptions.IgnoreCase);
            Match match = re.Match(cstring);
            if (!match.Success)
                return cstring;

            // The flag entry is always removed, even when it says NO, so the string passed on to
            // the driver never contains EncryptedPWD.
            cstring = re.Replace(cstring, @"$1$5");
            if (match.Groups[3].Value.ToUpper() == "NO")
                return cstring;

            // The lazy group 3 stops at the first semicolon or at the end of the string, so a
            // password value cannot itself contain a semicolon.
            re = new Regex(@"(.*)(Password[ \t]*=[ \t]*)(.*?)(;|\z)(.*)", RegexOptions.IgnoreCase);
            match = re.Match(cstring);
            if (!match.Success)
                return cstring;

            string DecryptedPWD = SVV.NorStoy.EncryptionLib.Decrypt(match.Groups[3].Value);
            // The decrypted password is placed into the replacement pattern with its $ characters
            // doubled and the group references braced, so Regex.Replace inserts it literally.
            cstring = re.Replace(cstring, @"${1}${2}" + DecryptedPWD.Replace("$", "$$") + @"${4}${5}");

            return cstring;
        }

        // <summary>
        // Create the database tables and fill them with data
        // </summary>
        public static bool OpprettDBTabeller(clsSignal Signal, string connstr, int RecreateDB)
        {
            bool RetVal = true;

            clsDataIO dbconn = null;
            enDBSystem DBSys = enDBSystem.Unknown;

            string optype;
            string tpl1;

            List<clsDBSpec> Specs = new List<clsDBSpec>();
            List<clsDBSpec> SpecsIndex = new List<clsDBSpec>();
            List<clsDBSpec> Constraints = new List<clsDBSpec>();
            List<string> AlterCreated = new List<string>();
            try
            {
                optype = "DB Opprette struktur";

                // Reconnect since we maybe changed connection settings
                RetVal = RetVal && ConnectToDB(out dbconn, out DBSys, Signal, connstr, RecreateDB);
                if (!RetVal)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, "Oppkobling til database feilet", 0, TimeSpan.Zero, false));
                    }
                }
                if (RetVal)
                {
                    // Specs is only defined after a successful connect. If the connect fails, the
                    // following steps are skipped through the && chain and never see the empty
                    // lists.
                    DefinerDatabaseTabeller(DBSys, out Specs, out Constraints, out SpecsIndex, out AlterCreated);
                }
                RetVal = RetVal && OpprettBygningsdatabasen(optype, DBSys, Specs, Constraints, SpecsIndex, AlterCreated, dbconn, Signal, out tpl1);

                // The connection is closed between the two phases so the insert phase starts from
                // a newly opened connection.
                if (dbconn != null)
                {
                    dbconn.CloseConnection(null);
                    dbconn = null;
                }

                optype = "DB Sette inn data";

                // Reconnect since we maybe changed connection settings
                RetVal = RetVal && ConnectToDB(out dbconn, out DBSys, Signal, connstr, -1);
                if (!RetVal)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, "Oppkobling til database feilet", 0, TimeSpan.Zero, false));
                    }
                }
                RetVal = RetVal && FyllBygningsdatabasen(optype, DBSys, Specs, dbconn, Signal, out tpl1);
            }
            finally
            {
                // This also covers an exception thrown by any of the steps, so the connection is
                // never left open when the method returns.
                if (dbconn != null)
                {
                    dbconn.CloseConnection(null);
                }
            }
            return RetVal;
        }

        /// <summary>
        /// Get database system type for documentation purposes
        /// </summary>
        /// <param name="iface">Database interface type of the connection</param>
        /// <param name="connstr">Connection string</param>
        /// <param name="filnavn">filename of database if file, or empty string otherwise</param>
        /// <remarks>
        /// </remarks>
        /// <returns></returns>
        public static enDBSystem GetDBType(enDBInterfaceType iface, string connstr, out string filnavn)
        {
            enDBSystem DBType = enDBSystem.Unknown;
            filnavn = "";
            string tmpstr;
            string[] str;

            // Are first mehod for getting DB provider. Not all provider have assigned enumerals
            if (iface == enDBInterfaceType.SQLite)
            { 
                DBType = enDBSystem.SQLite_SQLite;
            }
            else if (iface == enDBInterfaceType.OracleDB)
            {
                DBType = enDBSystem.Oracle_Oracle;
            }
            else
            {
                // Access
                str = connstr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < str.Length; i++)
                {
                    tmpstr = str[i].Trim().ToUpper();
                    if (tmpstr.StartsWith("PROVIDER"))
                    {
                        // Splitting on '=' and requiring exactly two parts means a provider value
                        // that itself contains '=' leaves the type as Unknown.
                        str = tmpstr.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                        if (str.Length != 2)
                            break;
                        tmpstr = str[1].Trim();
                        if (tmpstr == clsDataIO.AccessProvider || tmpstr == clsDataIO.AccessProvider2)
                        {
                            DBType = enDBSystem.Access_2003_OleDB;
                            break;
                        }
                        else if (tmpstr.StartsWith("ORAOLEDB.ORACLE"))
                        {
                            DBType = enDBSystem.Oracle_OleDB;
                            break;
                        }
                        // Only the first Provider entry is examined. An unrecognised provider
                        // leaves the type as Unknown.
                        break;
                    }
                }
            }

            // A file name is only extracted for file based systems. For all others filnavn stays
            // empty.
            if (DBType == enDBSystem.Access_2003_OleDB || DBType == enDBSystem.SQLite_SQLite)
            {
                // Access, Jet, SQLite
                str = connstr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < str.Length; i++)
                {
                    tmpstr = str[i].Trim().ToUpper();
                    if (tmpstr.StartsWith("DATA SOURCE"))
                    {
                        str = tmpstr.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                        if (str.Length == 2)
                            filnavn = str[1].Trim();
                        else
                            filnavn = "";
                        break;
                    }
                }
            }
            return DBType;
        }

        /// <summary>
        /// Return connection description string for further use
        /// </summary>
        /// <param name="Signal">signal to console</param>
        /// <returns>string containing string</returns>
        public static string GetDBDescription(clsSignal Signal)
        {
            System.Text.StringBuilder dbdesc = new System.Text.StringBuilder();
            Oppsett opp = Signal.InModKonfig.oppsett;

            // Shows the file name, the connection string or the server address and user, depending
            // on the connection type. Any other type gives an empty string.
            if (opp.dbinfo.connType == enDBConntype.Access ||
                opp.dbinfo.connType == enDBConntype.SQLite)
            {
                dbdesc.Append("Fil: " + opp.dbinfo.filename);
            }
            else if (opp.dbinfo.connType == enDBConntype.Connect ||
                opp.dbinfo.connType == enDBConntype.ADOdotNET)
            {
                dbdesc.Append("Tilkoblingstreng: " + opp.dbinfo.connString);
            }
            else if (opp.dbinfo.connType == enDBConntype.OraOleDb ||
                opp.dbinfo.connType == enDBConntype.OracleDB)
            {
                dbdesc.Append("Adresse:  [" + opp.dbinfo.IPAdresse + "] : " + opp.dbinfo.portNo.ToString()
                                + "\n" + "BrukerID: " + opp.dbinfo.userId);
            }

            return dbdesc.ToString();
        }

        /// <summary>
        /// Generate a list of entries that has to be inserted or updated
        /// </summary>
        /// <param name="arbeid">A list of records in the working dataset, usually containing new or updated entries</param>
        /// <param name="ForceIt">Force all entries to be stated as modified</param>
        /// <param name="optype">operation name - for messaging mostly</param>
        /// <param name="opdesc">operation description - for messaging mostly</param>
        /// <param name="Signal">signal between worker and console threads</param>
        /// <param name="Alst">list of record keys from arbeid for records that should be updated in database</param>
        /// <param name="Aidx">dictionary giving the record number in Alst for a record key</param>
        /// <param name="AidxAll">dictionary giving the row number in arbeid for a record key</param>
        /// <param name="DBoper">operation to perform on the database entry corresponding to an entry in Alst</param>
        /// <returns>true if operation was successful</returns>
        /// <remarks>
        /// </remarks>
        private static bool GetModifiedList(SBindingList<Bygning> arbeid, int ForceIt, string optype, string opdesc, clsSignal Signal, out List<Int64> Alst, out Dictionary<Int64, Int32> Aidx, out Dictionary<Int64, Int32> AidxAll, out List<enDBop> DBoper)
        {
            Alst = new List<Int64>();
            Aidx = new Dictionary<Int64, int>();
            AidxAll = new Dictionary<Int64, int>();
            DBoper = new List<enDBop>();

            Int32 IdNo, i;
            bool RetVal = true;

            try
            {
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc, -999, TimeSpan.Zero, true));
                }

                i = -1;
                for (IdNo = 0; IdNo < arbeid.Count; IdNo++)
                {
                    // list the building if it's modified OR if the ForceIt flag is set
                    if (ForceIt == 1 || ForceIt == 2 ||
                        CU.FuzzyDateTimeCompare(arbeid[IdNo].endretDen, arbeid[IdNo].originalDBDato, 15d) != 0)
                    {
                        // i always equals Alst.Count - 1, so Aidx points into Alst and DBoper, and
                        // AidxAll points back to the row in arbeid.
                        i += 1;
                        Alst.Add(arbeid[IdNo].bygningsnummer);
                        // Every listed building is marked for overwrite here. A BeholdIDB state
                        // can only be set elsewhere.
                        DBoper.Add(enDBop.OverskrivIDB);
                        // A duplicate bygningsnummer among the listed buildings aborts the whole
                        // list with an error instead of silently keeping only one of them.
                        if (!Aidx.ContainsKey(Alst[i])) Aidx.Add(Alst[i], i);
                        else throw new ArgumentException("Bygningsnummer " + arbeid[IdNo].bygningsnummer.ToString() + " er angitt for flere bygninger");
                        AidxAll.Add(Alst[i], IdNo);
                    }
                }
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Signal.ErrorQueue, ex, "Feil i rutine for å finne nye/endrete bygninger", ModName);
                }
                RetVal = false;
            }
            return RetVal;
        }

        /// <summary>
        /// Create temporary working table string
        /// </summary>
        private static string GetTempTableName(string basname)
        {
            byte[] guidbytes = new byte[8];
            // The base name is cut to 12 characters and suffixed with a hash of 8 random GUID
            // bytes, which keeps the temporary name short and unlikely to collide between runs.
            string navn = basname.Length <= 12 ? basname : basname.Substring(0, 12);

            Array.Copy(Guid.NewGuid().ToByteArray(), 0, guidbytes, 0, 8);
            return navn + CU.Bytes2Hash(guidbytes);
        }

        /// <summary>
        /// Fill a temporary table with the keys of the entries to work on
        /// </summary>
        /// <param name="dbconn">database connection interface</param>
        /// <param name="DBSys">Current database system</param>
        /// <param name="liste">list of keys to base work on</param>
        /// <param name="ds">work dataset</param>
        /// <param name="adapt">output table adapter</param>
        /// <param name="navn">temporary table name</param>
        /// <param name="doLog">produce log output</param>
        /// <param name="optype">operation name - for messaging mostly</param>
        /// <param name="opdesc">operation description - for messaging mostly</param>
        /// <param name="Signal">signal between worker and console threads</param>
        /// <param name="Avbryt">ouput abort signal</param>
        /// <returns>true if operation was successful</returns>
        /// <remarks>
        /// </remarks>
        private static bool MakeBygningEdit(clsDataIO dbconn, enDBSystem DBSys, List<Int64> liste, DataSet ds, IDbDataAdapter adapt, string navn,
            bool doLog, string optype, string opdesc, clsSignal Signal, ref bool Avbryt)
        {
            bool RetVal = true;
            DataTable dt = null;
            DataRow dr;
            IDbTransaction tran = null;

            try
            {
                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc, -999, TimeSpan.Zero, true));
                    }
                }

                // empty the table if it exists, otherwise create it
                if (dbconn.TableExists(navn))
                {
                    // An existing table is emptied rather than dropped, so the keys from an
                    // earlier run do not mix with the new ones.
                    RetVal = RetVal && dbconn.Execute("DELETE FROM " + navn);
                }
                else
                {
                    RetVal = RetVal && dbconn.Execute("CREATE TABLE " + navn +
                                            "(id " + DBTyp("StortTall", DBSys) + " primary key)");
                }

                RetVal = RetVal && dbconn.GetRecordset("SELECT * FROM " + navn, navn, ds, adapt, out dt);
                if (!RetVal)
                {
                    lock (clsInMod.SignalLock)
                    {
                        dbconn.GetErrors(Signal.ErrorQueue);
                    }
                    throw new Exception("Kunne ikke opprette/tømme '" + navn + "'");
                }

                // Only SQLite gets an explicit transaction around the batch insert. The other
                // systems update the rows without one.
                if (DBSys == enDBSystem.SQLite_SQLite)
                {
                    tran = dbconn.conn.BeginTransaction();
                }

                foreach (Int64 key in liste)
                {
                    dr = dt.NewRow();
                    dr[0] = key;
                    dt.Rows.Add(dr);

                    // Abort is checked after each added row, so at most one extra row is added
                    // after the stop signal is raised.
                    lock (clsInMod.SignalLock)
                    {
                        // break if abort
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.ABORT)
                        {
                            Avbryt = true;
                            RetVal = false;
                            break;
                        }
                    }
                }

                // On abort no rows are written to the database, and the finally block rolls back
                // the SQLite transaction.
                if (RetVal)
                {
                    dbconn.UpdateRecordset(adapt, ds, navn);
                    if (DBSys == enDBSystem.SQLite_SQLite) tran.Commit();
                }
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Signal.ErrorQueue, ex, "Feil ved utfylling av temperær tabell '" + navn + "'", ModName);
                }
                RetVal = false;
            }
            finally
            {
                // Rollback errors are swallowed so that the original error, already queued, stays
                // the reported cause.
                if (!RetVal && tran != null)
                    if (DBSys == enDBSystem.SQLite_SQLite)
                        try
                        {
                            tran.Rollback();
                        }
                        catch { }
            }

            return RetVal;
        }
    }
}
