/*
 * Reads, deletes and relinks building and situation data in the database, using one connection per
 * call that is always closed before returning. Every method reports progress by queueing messages
 * on Signal.MsgQueue, and errors on Signal.ErrorQueue, always under clsInMod.SignalLock, and
 * returns false rather than throwing when something fails. Deleting situations reads the whole
 * Situasjon table, marks matching rows as deleted and writes them back inside one transaction.
 * Fetching buildings runs three steps in order (an optional temporary ID table, filling the
 * tables, then building objects), and each step runs only if the ones before it succeeded. Any
 * temporary tables are dropped at the end, reconnecting if needed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using CommonUtils;

namespace Innemodul
{
public partial class clsDatabase
{
    #region Håndtering av Situasjoner (opprette, slette og endre)
    public static bool SlettDBSituasjoner(List<string> DBsitdelete, clsSignal Signal, string connstr)
    {
        // Used as the source name on every progress and error message this method queues.
        const string MetodeNavn = "DB Fjerner situasjoner";

        #region lokale deklarasjoner
        bool ok = true;
        bool Avbryt = false;

        string SQL;
        string sbuf = "";
        CommonUtils.clsDataIO DBref = null;
        enDBSystem DBSubSystem;
        IDbTransaction trans = null;
        DataSet dsDB = null;
        IDbDataAdapter adap = null;
        DataTable TabellDB;
        Dictionary<string, DataTable> Tabeller = new Dictionary<string, DataTable>();
        // Maps a table key to the delegate that supplies its columns. It uses the same lowercase
        // key as Tabeller and TabellerSkrivOk, and UpdateTables receives all three.
        Dictionary<string, dlgGetDBFields> HentFelterliste = new Dictionary<string, dlgGetDBFields>();
        List<string> TabellerSkrivOk = new List<string>();
        #endregion

        try
        {
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress(MetodeNavn, "Fjerning av situasjoner fra database pågår", -999, TimeSpan.Zero, Avbrytbar: true));
            }

            if (!ConnectToDB(out DBref, out DBSubSystem, Signal, connstr, -1))
                throw new InvalidOperationException("Oppkobling feilet");


            adap = DBref.GetAdapter();
            dsDB = new DataSet();

            TabellerSkrivOk.Add("situasjon");
            HentFelterliste.Add("situasjon", new dlgGetDBFields(Situasjon.GetFields));

            SQL = "SELECT * FROM Situasjon";
            // The whole table is loaded, and rows are filtered on the client side by name in the
            // loop below.
            if (!DBref.GetRecordset(SQL, "Situasjon", dsDB, adap, out TabellDB))
                throw new Exception("Innlesing av tabell 'Situasjoner' mislyktes");
            Tabeller.Add("situasjon", TabellDB);

            // The transaction starts only after the read, so it covers just the write done by
            // UpdateTables.
            trans = DBref.conn.BeginTransaction();

            foreach (DataRow DBrad in TabellDB.Rows)
            {
                sbuf = "";
                TabCol2Str(DBrad, "navn", ref sbuf);
                // Names are trimmed and upper-cased before the lookup, so DBsitdelete must hold
                // names in that form. For example, a row named " Sommer " is deleted only if the
                // list contains "SOMMER".
                sbuf = sbuf.Trim().ToUpper();
                if (DBsitdelete.Contains(sbuf))
                    DBrad.Delete();
            }

            // Avbryt is passed by reference so the progress messages after the write can tell
            // whether the user cancelled or a write failed.
            ok = UpdateTables(DBref, TabellerSkrivOk, Tabeller, dsDB, adap, trans, HentFelterliste, enDatabredde.Full, true, MetodeNavn, "Oppdaterer databasetabell", Signal, ref Avbryt);

            if (ok)
                trans.Commit();
            else
                trans.Rollback();

            lock (clsInMod.SignalLock)
            {
                if (Avbryt)
                    Signal.MsgQueue.Enqueue(new typProgress(MetodeNavn, "Fjerning av situasjoner avbrutt", 0, TimeSpan.Zero));
                else if (!ok)
                    Signal.MsgQueue.Enqueue(new typProgress(MetodeNavn, "ADVARSEL: Fjerning av situasjoner avbrutt pga feil", 0, TimeSpan.Zero));
            }
        }
        catch (Exception Ex)
        {
            try
            {
                // Errors from the rollback itself are swallowed, so the original exception is the
                // one that gets reported.
                if (trans != null)
                    trans.Rollback();
            }
            catch
            {
            }
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress(MetodeNavn, "ADVARSEL: Fjerning av situasjoner avbrutt pga feil", 0, TimeSpan.Zero));
                CommonUtils.CU.SetError(Signal.ErrorQueue, Ex, "Feil ved fjerning av situasjoner i database", ModName);
            }
            ok = false;
        }
        finally
        {
            // The connection is closed before the transaction is disposed.
            if (DBref != null)
                DBref.CloseConnection(null);
            DBref = null;
            if (trans != null)
                trans.Dispose();
            if (dsDB != null)
            {
                dsDB.Clear();
                dsDB.Dispose();
            }
            if (adap != null)
                adap = null;
        }

        return ok;
    }
    #endregion


    #region Overskriving av situasjoner og kilder med ev. nye verdier

    /// <summary>
    /// Relinks imported buildings to the in-memory configuration minne. It matches each situation
    /// and source by name, taking the names from the first building's configuration. That
    /// configuration is taken to be shared by every building in the list.
    /// </summary>
    private static bool OppdaterSituasjonerKilder(Konfigurasjon minne, clsSignal Signal, CommonUtils.SBindingList<Bygning> liste)
    {
        const string MetodeNavn = "DB Oppdater sit./kld.";

        #region lokale deklarasjoner
        bool ok = true;
        #endregion

        try
        {
            // An empty list returns true at once, without queueing any progress message.
            if (liste.Count == 0)
                return true;
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress(MetodeNavn, "Oppdatering av situasjoner og kilder i importerte bygninger pågår", -999, TimeSpan.Zero, Avbrytbar: true));
            }
            Konfigurasjon config = liste[0].konfigurasjon;

            foreach (Situasjon sit in config.situasjoner)
            {
                Situasjon finn = minne.FinnSituasjon(sit.navn);

                // Stops at the first name missing from minne. Buildings relinked before the throw
                // keep their new links, and the method returns false.
                if (finn == null)   /// ikke funnet i minnetabell
                    throw new Exception("Situasjon med navn '" + sit.navn + "' ble ikke funnet i konfigurasjon");

                foreach (Bygning bygn in liste)   /// bytt til denne
                {
                    bygn.OmkobleSituasjon(sit.navn, finn);
                }
            }

            foreach (Kilde kld in config.kilder)
            {
                Kilde finn = minne.FinnKilde(kld.navn);

                if (finn == null)   /// ikke funnet i minnetabell
                    throw new Exception("Kilde med navn '" + kld.navn + "' ble ikke funnet i konfigurasjon");

                foreach (Bygning bygn in liste)   /// bytt til denne
                {
                    bygn.EndreKilde(kld.navn, finn);
                }
            }
            // The configuration is switched only after all situations and sources have been
            // relinked.
            foreach (Bygning bygn in liste)   /// bytt til denne
            {
                bygn.SettKonfigurasjon(minne);
            }
        }
        catch (Exception Ex)
        {
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress(MetodeNavn, "Oppdatering av situasjoner og kilder avbrutt pga feil", 0, TimeSpan.Zero));
                CommonUtils.CU.SetError(Signal.ErrorQueue, Ex, "Feil ved oppdatering av situasjoner og kilder i importerte bygninger", ModName);
            }
            ok = false;
        }
        return ok;
    }
    #endregion


    #region Henting av ID (fra databasen og innlesing i Datatable)
    /// <summary>
    /// Henter ID'er fra databasen
    /// </summary>
    /// <param name="ByggID">Tabell med definerte ID'er i minnet</param>
    /// <returns>Om innlesingen gikk bra (evt. feil lagres i Errorliste)</returns>
    public static bool HenteByggID(List<long> ByggID, string filter, clsSignal Signal, string connstr)
    {
        // The list is cleared first, so after a failure it is empty or holds only the IDs read
        // before the error.
        ByggID.Clear();

        #region lokale deklarasjoner
        bool ok = true;
        long ID;
        const string MetodeNavn = "DB Hente data";
        List<Hashtable> CellHash;
        CommonUtils.clsDataIO DBref = null;
        #endregion

        try
        {
            enDBSystem DBSubSystem;

            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress(MetodeNavn, "Innlesing av ID fra database pågår", -999, TimeSpan.Zero, Avbrytbar: true));
            }

            if (!ConnectToDB(out DBref, out DBSubSystem, Signal, connstr, -1))
                throw new InvalidOperationException("Oppkobling feilet");

            // filter is inserted verbatim after WHERE, so it must be a complete SQL condition.
            CellHash = DBref.GetDataTable("SELECT ID FROM Bygning WHERE " + filter);
            // A null result means the query failed. The data layer's own errors are then copied
            // into the error queue.
            if (CellHash == null)
            {
                lock (clsInMod.SignalLock)
                {
                    DBref.GetErrors(Signal.ErrorQueue);
                }
                ok = false;
            }
            if (ok)
            {
                foreach (Hashtable CellRow in CellHash)
                {
                    // Each row's ID column is converted to a long and appended in the order the
                    // rows were returned.
                    Hash2Lng(CellRow, "ID", out ID);
                    ByggID.Add(ID);
                }
            }
            lock (clsInMod.SignalLock)
            {
                if (!ok)
                    Signal.MsgQueue.Enqueue(new typProgress(MetodeNavn, "Innlesing av ID avbrutt pga feil", 0, TimeSpan.Zero));
            }

        }
        catch (Exception Ex)
        {
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress(MetodeNavn, "Innlesing av ID avbrutt pga feil", 0, TimeSpan.Zero));
                CommonUtils.CU.SetError(Signal.ErrorQueue, Ex, "Feil ved innlesing av ID fra database", ModName);
            }
            ok = false;
        }
        finally
        {
            if (DBref != null)
                DBref.CloseConnection(null);
        }

        return ok;
    }

    #endregion


    #region Sub: Hent bygninger fra database

    /// <summary>
    /// Fills liste with buildings whose IDs are given in filter as a comma-separated list. A list
    /// of exactly "NULL" is treated as matching nothing. liste is cleared first, so on failure it
    /// may be empty or only partly filled.
    /// </summary>
    private static bool HenteBygninger(CommonUtils.SBindingList<Bygning> liste, Konfigurasjon konfig, enDatabredde bredde, string filter,
                                       int DBverM, int DBverS, clsSignal Signal, string connstr)
    {
        #region lokale deklarasjoner
        bool ok = true;
        bool Avbryt = false;
        bool fortset = true;
        bool tilkoblet;
        const string MetodeNavn = "DB Hente data";
        // Lists longer than this are sent through a temporary table instead of an inline IN list.
        // For example, 1500 IDs use the table, while 1000 IDs stay inline.
        const int MaxInLinje = 1000;   // maks verdier i en SQL-setning f.eks. TabRef IN (1,2,3..)
        string[] filterliste;
        string tempTabnavn = "";
        enDBSystem DBSubSystem;
        List<long> InnlesteID = new List<long>();
        List<string> TempTab = new List<string>();
        List<string> TempTabFeil = new List<string>();
        CommonUtils.clsDataIO DBref = null;
        IDbDataAdapter adap;
        DataSet dsDB = new DataSet();
        Dictionary<string, DataTable> Tabeller = new Dictionary<string, DataTable>();
        Dictionary<string, dlgGetDBFields> HentFelterliste = new Dictionary<string, dlgGetDBFields>();
        // Filled by GetAllTables and then read by UpdateObjects, so both steps share the same set
        // of IDs.
        Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> AlleHovedId;   // Varselliste for korrupt links i database


        liste.Clear();
        AlleHovedId = new Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>>();
        #endregion

        try
        {
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress(MetodeNavn, "Henting av bygninger fra database pågår", -999, TimeSpan.Zero, Avbrytbar: true));
            }

            if (!ConnectToDB(out DBref, out DBSubSystem, Signal, connstr, -1))
            {
                throw new InvalidOperationException("Oppkobling feilet");
            }
            adap = DBref.GetAdapter();

            #region Gå gjennom alle filter, dette vil gi mange tabeller

            // Empty entries are dropped, so "1,,2" gives two IDs.
            filterliste = filter.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);

            if (filterliste.Length > MaxInLinje)       // sjekk om filterlisten er for lang for en SQL-kommando: velger da en temporærtabell hvor alle unike ID'er legges inn
            {
                // fortset becomes false only on this path, and GetAllTables then receives !fortset
                // as true along with the temporary table name.
                fortset = false;
                foreach (string buf in filterliste)
                    InnlesteID.Add(Convert.ToInt64(buf));
                tempTabnavn = GetTempTableName("BygningEdit_");

                // The name is recorded before the table is filled, so the finally block still
                // tries to drop it if filling fails.
                TempTab.Add(tempTabnavn);

                ok = ok && MakeBygningEdit(DBref, DBSubSystem, InnlesteID, dsDB, adap, tempTabnavn, true, MetodeNavn, "Fyller temporær tabell 'BygningEdit_*')", Signal,ref Avbryt);
            }
            else if (filter == "NULL")   // mye lettere å ikke finne noe med et ugylding filter
                filter = (-999999999).ToString();

            ok = ok && GetAllTables(DBref, Tabeller, dsDB, adap, HentFelterliste, bredde, AlleHovedId, filter, !fortset, tempTabnavn, true, MetodeNavn, "Fyller tabeller", Signal,ref Avbryt);

            #endregion

            ok = ok && UpdateObjects(liste, Tabeller, konfig, bredde, AlleHovedId, true, MetodeNavn, "Fyller objekter", DBverM, DBverS, Signal, ref Avbryt);

            lock (clsInMod.SignalLock)
            {
                if (Avbryt)
                    Signal.MsgQueue.Enqueue(new typProgress(MetodeNavn, "Henting av bygninger avbrutt", 0, TimeSpan.Zero));
                else if (!ok)
                    Signal.MsgQueue.Enqueue(new typProgress(MetodeNavn, "Henting av bygninger avbrutt pga feil", 0, TimeSpan.Zero));
            }

        }
        catch (Exception Ex)
        {
            lock (clsInMod.SignalLock)
            {
                Signal.MsgQueue.Enqueue(new typProgress(MetodeNavn, "Henting av bygninger avbrutt pga feil", 0, TimeSpan.Zero));
                CommonUtils.CU.SetError(Signal.ErrorQueue, Ex, "Feil ved henting av bygninger fra database", ModName);
            }
            ok = false;
        }
        finally
        {
            // Counts the temporary tables not yet dropped. Each successful DROP lowers it, and
            // whatever remains is reported below.
            int NrTemp = TempTab.Count;

            try
            {
                foreach (string buf in TempTab)
                {
                    // The short-circuit avoids touching conn when DBref is null. If the connection
                    // is not open, it is reopened before the DROP.
                    tilkoblet = DBref != null && DBref.conn.State == ConnectionState.Open;
                    if (!tilkoblet)
                        tilkoblet = ConnectToDB(out DBref, out DBSubSystem, Signal, connstr, -1);

                    // A table that cannot be reached or dropped is added to TempTabFeil, and
                    // NrTemp is left unchanged for it.
                    tilkoblet = tilkoblet && DBref.Execute("DROP TABLE " + buf);  // slett midlertidig tabell
                    if (tilkoblet)
                        NrTemp--;
                    else
                        TempTabFeil.Add(buf);
                }
            }
            catch (Exception Ex)
            {
                lock (clsInMod.SignalLock)
                {
                    CommonUtils.CU.SetError(Signal.ErrorQueue, "DeleteTempTab", "Feil ved sletting av temporære tabeller: " + Ex.Message, ModName);
                }
                // This runs before the return below, so an exception while dropping tables makes
                // the method return false. A DROP that merely returns false does not change ok.
                ok = false;
            }
            finally
            {
                // Midlertidige tabeller som ikke ble slettet: logg dette
                if (NrTemp > 0)
                {
                    lock (clsInMod.SignalLock)
                    {
                        // For example, if 1 temporary table was listed and its DROP failed, the
                        // message reads "1 av 1".
                        Signal.MsgQueue.Enqueue(new typProgress("DeleteTempTab", "Feil ved sletting av midlertidige tabeller: " + NrTemp + " av " + TempTab.Count + " ble ikke slettet!", 0, TimeSpan.Zero));
                    }
                }
            }

            if (DBref != null)
                DBref.CloseConnection(null);
            if (dsDB != null)
            {
                dsDB.Clear();
                dsDB.Dispose();
            }
            GC.Collect();
        }

        return ok;
    }

    #endregion
}
}
