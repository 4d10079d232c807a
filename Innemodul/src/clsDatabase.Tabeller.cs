using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

using CommonUtils;


namespace Innemodul
{
    public partial class clsDatabase
    {

        /// <summary>Henter inne-modellen fra databasen. </summary>
        /// <param name="dbconn">Databaseforbindelse.</param>
        /// <param name="tables">Dictionary med tabeller fra databasen.</param>
        /// <param name="ds">DataSet med tabeller fra databasen.</param>
        /// <param name="adapt">DataAdapter for databasen.</param>
        /// <param name="tabflds">Dictionary med felter som skal leses fra databasen.</param>
        /// <param name="bredde">Bestemmer om det skal leses inn med redusert informasjon, eller med full informasjon.</param>
        /// <param name="tabidcs">Dictionary med oppslagstabeller for database som inneholdes Guids.</param>
        /// <param name="filter">Hvis ikke blank lastes kun de objekter som er med i den kommaseparerte filteliste inn.</param>
        /// <param name="brukbyggedit">Hvis skal leses inn kun fra en design (+ fra tabeller uten bygedit).</param>
        /// <param name="byggedit">Definerer design som skal brukes.</param>
        /// <param name="doLog">true hvis leseprosessen skal logges som fremdriftsmeldinger</param>
        /// <param name="optype">Type aktivitet som eventuelt skal logges</param>
        /// <param name="opdesc">Beskrivelse av aktivitet som eventuelt skal logges</param>
        /// <param name="Signal">Inneholder diverse informasjon brukt til styring av tråden, samt informasjon og statussignaler som passeres tilbake til brukergrensesnittet.</param>
        /// <param name="Avbryt">Settes til true hvis man mottok avbrytingssignal underveis</param>
        /// <returns>true hvis suksess, false hvis feil</returns>
        private static bool GetAllTables(clsDataIO dbconn, Dictionary<string, DataTable> tables, DataSet ds, IDbDataAdapter adapt,
            Dictionary<string, dlgGetDBFields> tabflds, enDatabredde bredde,
            Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, string filter, bool brukbyggedit, string byggedit,
            bool doLog, string optype, string opdesc, clsSignal Signal, ref bool Avbryt)
        {
            // Reads every table of the model in a fixed order, each step only while all earlier
            // ones succeeded. Before each read it queues a progress message and checks for an
            // abort. Tables marked Medium are read only when bredde is at least Medium, and Sted
            // and Bilde only when bredde is Full.
            bool ok = true;

            if (doLog)
            {
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Bygning)"));
                    // An abort does not return at once: it sets ok to false, so the "ok &&" below
                    // skips this and every later GetTable call. Progress messages for the skipped
                    // tables are still queued.
                    if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                }
            }
            // The short-circuit "ok &&" is what stops the reading. Once one table fails or an
            // abort is seen, no later table is read, and the result stays false.
            ok = ok && Bygning.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);
            // Bygningselement is read only for Medium or wider. Moving it outside this check would
            // read it for the narrowest level as well.
            if (bredde>=enDatabredde.Medium)
            {
                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Bygningselement)"));
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                    }
                }
                ok = ok && Bygningselement.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);
            }
            if (doLog)
            {
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Tiltak)"));
                    if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                }
            }
            ok = ok && Tiltak.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);

            if (doLog)
            {
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Situasjonskostnad)"));
                    if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                }
            }
            ok = ok && Situasjonskostnad.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);

            if (doLog)
            {
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Tiltakstype)"));
                    if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                }
            }
            ok = ok && Tiltakstype.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);

            if (doLog)
            {
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Sammendrag)"));
                    if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                }
            }
            ok = ok && Sammendrag.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);

            if (doLog)
            {
                lock (clsInMod.SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (SammendragK)"));
                    if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                }
            }
            ok = ok && SammendragK.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);

            if (bredde>=enDatabredde.Medium)
            {
                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Bruksenhet)"));
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                    }
                }
                ok = ok && Bruksenhet.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);

                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Rom)"));
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                    }
                }
                ok = ok && Rom.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);

                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Romsituasjon)"));
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                    }
                }
                ok = ok && Romsituasjon.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);

                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (StøyInne)"));
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                    }
                }
                ok = ok && StøyInne.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);

                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Fasadepunkt)"));
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                    }
                }
                ok = ok && Fasadepunkt.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);
            }

            // Only the Full level reads Sted. Medium skips it, although Medium reads the tables on
            // either side.
            if (bredde==enDatabredde.Full)
            {
                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Sted)"));
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                    }
                }
                ok = ok && Sted.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);
            }

            if (bredde>=enDatabredde.Medium)
            {
                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Utesituasjon)"));
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                    }
                }
                ok = ok && Utesituasjon.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);
            
                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Beregningsparameter)"));
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                    }
                }
                ok = ok && Beregningsparameter.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);
            
                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Støy)"));
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                    }
                }
                ok = ok && Støy.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);
            
                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Spekter)"));
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                    }
                }
                ok = ok && Spekter.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);
            
                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Støynivå)"));
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                    }
                }
                ok = ok && Støynivå.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);
            }

            // Bilde is read only at the Full level, like Sted.
            if (bredde==enDatabredde.Full)
            {
                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Bilde)"));
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                    }
                }
                ok = ok && Bilde.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);
            }

            if (bredde>=enDatabredde.Medium)
            {
                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Lydveg)"));
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                    }
                }
                ok = ok && Lydveg.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);

                if (doLog)
                {
                    lock (clsInMod.SignalLock)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " (Kildeutvalgparameter)"));
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) {Avbryt = true; ok = false;}
                    }
                }
                ok = ok && Kildeutvalgparameter.GetTable(dbconn, bredde, filter, brukbyggedit, byggedit, tables, tabflds, tabidcs, ds, adapt, Signal.ErrorQueue);
            }

            return ok;
        }


        /// <summary>Oppdaterer databasetabeller med data fra DataTables for alle overgitte tabeller</summary>
        /// <param name="dbconn">Databaseforbindelse.</param>
        /// <param name="tablist">Liste med navn på alle tables som oppdateres.</param>
        /// <param name="tables">Dictionary med tabeller fra databasen.</param>
        /// <param name="ds">DataSet med tabeller fra databasen.</param>
        /// <param name="adapt">DataAdapter for databasen.</param>
        /// <param name="trans">SQL transaksjon.</param>
        /// <param name="tabflds">Dictionary med felter som skal oppdateres i databasen.</param>
        /// <param name="bredde">Bestemmer om det skal lagres med redusert informasjon, eller med full informasjon.</param>
        /// <param name="doLog">true hvis leseprosessen skal logges som fremdriftsmeldinger</param>
        /// <param name="optype">Type aktivitet som eventuelt skal logges</param>
        /// <param name="opdesc">Beskrivelse av aktivitet som eventuelt skal logges</param>
        /// <param name="Signal">Inneholder diverse informasjon brukt til styring av tråden, samt informasjon og statussignaler som passeres tilbake til brukergrensesnittet.</param>
        /// <param name="Avbryt">Settes til true hvis man mottok avbrytingssignal underveis</param>
        /// <returns>true hvis suksess, false hvis feil</returns>
        private static bool UpdateTables(clsDataIO dbconn, List<string> tablist, Dictionary<string, DataTable> tables, DataSet ds, IDbDataAdapter adapt, IDbTransaction trans,
            Dictionary<string, dlgGetDBFields> tabflds, enDatabredde bredde,
            bool doLog, string optype, string opdesc, clsSignal Signal, ref bool Avbryt)
        {
            // Writes each named table back through the adapter, one table at a time. Names with no
            // loaded DataTable are skipped without an error. The first exception stops all
            // remaining tables and is reported under the table that was current.
            bool ok = true;
            List<string> RecognizedFlds;
            List<OleDbType> RecognizedTyps;
            List<int> RecognizedLens;
            int RecognizedLen;
            bool byflag;
            bool doflag;
            string tableName = "";
            string colName = "";

            try
            {
                foreach (string i in tablist)
                {
                    // Kept outside the loop so the catch block can name the table that failed.
                    tableName = i;
                    lock (clsInMod.SignalLock)
                    {
                        // The abort is checked before each table, so tables written earlier stay
                        // written. The break leaves the remaining tables unwritten and returns
                        // false.
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) { Avbryt = true; ok = false; break; }
                    }
                    if (tables.ContainsKey(i))
                    {
                        if (doLog)
                        {
                            lock (clsInMod.SignalLock)
                            {
                                Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc + " '" + i + "'"));
                            }
                        }
                        // The delegate gives the field names, OleDb types and lengths for this
                        // table at the chosen bredde. The three lists are matched by index.
                        tabflds[i](bredde, out RecognizedFlds, out RecognizedTyps, out RecognizedLens);
                        byflag = false;
                        doflag = false;
                        // These tables have one binary column whose declared length is replaced
                        // below. Only bygning is written with the concurrency check.
                        if (i == "bilde") {byflag = true; colName = "bildedata";}
                        else if (i == "fasadepunkt") {byflag = true; colName = "utvidetBeregningsgrunnlag";}
                        else if (i == "justeringsparameter") {byflag = true; colName = "bvalue";}
                        else if (i == "beregningsparameter") {byflag = true; colName = "bvalue";}
                        else if (i == "kildeutvalgparameter") {byflag = true; colName = "bvalue";}
                        else if (i == "bygning") {doflag = true;}
                        if (byflag)
                        {
                            // The length becomes the longest non-null value in the column. For
                            // example, blobs of 10, 300 and 40 bytes give 300. A column that is
                            // null in every row gives 0.
                            RecognizedLen = 0;
                            int ii = -1;
                            for (int j=0; j<RecognizedFlds.Count; ++j)
                            {
                                if (RecognizedFlds[j].Trim().ToUpper() == colName.Trim().ToUpper()) { ii = j; break; }
                            }
                            // The binary column must be one of the fields the delegate returned.
                            // The match ignores case and surrounding spaces; if there is no match,
                            // the whole update fails here.
                            if (ii < 0) { throw new Exception("Kolonne '" + colName + "' ble ikke funnet"); }
                            foreach (DataRow r in tables[i].Rows)
                            {
                                if (r.RowState != DataRowState.Deleted && r[colName] != DBNull.Value)
                                {
                                    // This cast requires the column to hold byte arrays. Any other
                                    // non-null type throws and ends the update.
                                    byte[] b = (byte[])r[colName];
                                    if (b.Length > RecognizedLen) RecognizedLen = b.Length;
                                }
                            }
                            // This changes the list the delegate returned, before MakeCommands
                            // builds the commands from it.
                            RecognizedLens[ii] = RecognizedLen;
                        }
                        dbconn.MakeCommands(i, RecognizedFlds, RecognizedTyps, RecognizedLens, adapt, trans, doflag, 7);
                        // The handler is attached for bygning and removed for every other table.
                        // The same adapter is reused for all tables, so each table must set this
                        // state again.
                        if (doflag)
                        {
                            dbconn.AddRemoveRowUpdatedConcurrencyCheckEvent(adapt, true);
                        }
                        else
                        {
                            dbconn.AddRemoveRowUpdatedConcurrencyCheckEvent(adapt, false);
                        }
                        dbconn.UpdateRecordset(adapt, ds, i);
                    }
                }
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Signal.ErrorQueue, ex, "Feil ved oppdatering av databasetabell '" + tableName + "'", ModName);
                }
                ok = false;
            }
            return ok;
        }

        /// <summary>Oppretter alle objekter fra data i overgitte DataTables</summary>
        /// <param name="liste">Liste som skal fylles med nye data (må alltid være tom ved kall på metoden).</param>
        /// <param name="tables">Dictionary med tabeller fra databasen.</param>
        /// <param name="konfig">Referanse til konfigurasjonsobjektet.</param>
        /// <param name="bredde">Bestemmer om det skal lagres med redusert informasjon, eller med full informasjon.</param>
        /// <param name="tabidcs">Dictionary med oppslagstabeller for database som inneholdes Guids.</param>
        /// <param name="doLog">true hvis leseprosessen skal logges som fremdriftsmeldinger</param>
        /// <param name="optype">Type aktivitet som eventuelt skal logges</param>
        /// <param name="opdesc">Beskrivelse av aktivitet som eventuelt skal logges</param>
        /// <param name="DBverM">Databasens main version</param>
        /// <param name="DBverS">Databasens sub version</param>
        /// <param name="Signal">Inneholder diverse informasjon brukt til styring av tråden, samt informasjon og statussignaler som passeres tilbake til brukergrensesnittet.</param>
        /// <param name="Avbryt">Settes til true hvis man mottok avbrytingssignal underveis</param>
        /// <returns>true hvis suksess, false hvis feil</returns>
        private static bool UpdateObjects(SBindingList<Bygning> liste, Dictionary<string, DataTable> tables, Konfigurasjon konfig, enDatabredde bredde,
            Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
            bool doLog, string optype, string opdesc, int DBverM, int DBverS, clsSignal Signal, ref bool Avbryt)
        {
            // Builds one Bygning per row of the bygning table, in row order. Row i of the table
            // becomes the object at index i, as long as liste was empty on entry.
            Bygning b;
            int nrows;
            bool ok = true;
            int nlog;
            int i;

            try
            {
                // This throws if the bygning table was not loaded. The catch then reports it and
                // returns false.
                nrows = tables["bygning"].Rows.Count;
                nlog = CU.CalcNDiff(nrows, 5, 20);
                for (i = 0; i < nrows; i++)
                {
                    lock (clsInMod.SignalLock)
                    {
                        if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort) { Avbryt = true; ok = false; break; }
                    }
                    // Progress is reported every nlog rows. The percentage is taken before row i
                    // is built; for example, i = 50 of nrows = 200 reports 25.
                    if (doLog && i % nlog == 0)
                    {
                        lock (clsInMod.SignalLock)
                        {
                            Signal.MsgQueue.Enqueue(new typProgress(optype, opdesc, (float)i / (float)nrows * 100f));
                        }
                    }

                    b = new Bygning(konfig, Signal.InModKonfig.oppsett.bruker);
                    // The object is added before it is filled. If UpdateFromTable fails, the
                    // partly filled object stays in liste, and the loop stops with false.
                    liste.Add(b);
                    if (!b.UpdateFromTable(i, tables, tabidcs, bredde, DBverM, DBverS, Signal.ErrorQueue))
                    {
                        ok = false;
                        break;
                    }
                    // Only called after a successful fill, so a failed object never gets this
                    // call.
                    b.SetDBInfo();
                }
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Signal.ErrorQueue, ex, "Feil ved fylling av objekter med data fra tabeller", ModName);
                }
                ok = false;
            }

            return ok;
        }


        /// <summary>Fyller inn indeksdata i tabidcs for alle GUID-felter som oppgis i fields (med unntak av 'id'-feltet).</summary>
        /// <param name="tab">Tabellen som leses.</param>
        /// <param name="idx">Dictionary med felter som skal indekseres.</param>
        /// <param name="fields">Alle GUID-felter som skal indekseres.</param>
        public static void GetGuidIDX(DataTable tab, Dictionary<string, Dictionary<string, List<int>>> idx, List<string> fields)
        {
            // When SkipIndex is set, idx is left untouched and no lookups are built.
            if (SkipIndex) {return;}
            foreach (string f in fields)
            {
                Dictionary<string, List<int>> ix = new Dictionary<string, List<int>>();
                // Add throws if a field already has an index in idx, so each field may be indexed
                // only once per idx.
                idx.Add(f, ix);
                string h; Type d = tab.Columns[f].DataType;
                for (int i = 0; i < tab.Rows.Count; i++)
                {
                    if (tab.Rows[i][f] != DBNull.Value)
                    {
                        // Every numeric key is turned into the text of a long. The same id
                        // therefore gives the same key whether the column is decimal, long or int;
                        // for example, decimal 42 and int 42 both give "42". The cast to long
                        // drops any fraction of a decimal.
                        if (d == typeof(Byte[])) {h = CU.Bytes2Hash((Byte[])tab.Rows[i][f]);}
                        else if (d == typeof(decimal)) {h = ((long)(decimal)tab.Rows[i][f]).ToString();}
                        else if (d == typeof(long)) {h = ((long)tab.Rows[i][f]).ToString();}
                        else if (d == typeof(int)) {h = ((long)(int)tab.Rows[i][f]).ToString();}
                        else {throw new Exception("Column '" + f + "' in table '" + tab.TableName + "' has unknown data type");}
                        // Equal values collect all their row numbers. Rows where the value is null
                        // are not indexed at all.
                        if (!ix.ContainsKey(h)) ix.Add(h, new List<int>());
                        ix[h].Add(i);
                    }
                }
            }
        }


        /// <summary>Generer SQL sluttekst, som skal brukes som siste leddet ved opprettelse av SQL tekst som inneholder liste med id-er.</summary>
        /// <param name="idField">Feltnavn for tabellens Id-felt.</param>
        /// <param name="filterliste">Hvis tom eller lengde 0 returneres "1=1"</param>
        /// <param name="tempTableName">Navnet på temp. tabellen som det refereres til i sluttekstene.</param>
        /// <param name="brukfilterliste">Hvis false ignoreres filterliste og det refereres til temp. tabellen.</param>
        /// <returns>SQL tekst.</returns>
        public static string GetSqlEndClause(string idField, string filterliste, string tempTableName, bool brukfilterliste)
        {
            // With brukfilterliste set, filterliste is pasted into the SQL as given, so it must
            // already be a valid comma-separated list of ids. For example, "3,7" gives "idField IN
            // (3,7)". A blank list gives "1=1", which matches every row, and a null list throws.
            if (brukfilterliste) 
            {
                if (filterliste.Trim().Length > 0) return idField + " IN (" + filterliste + ")";
                else return "1=1";
            }
            else return "EXISTS (SELECT NULL FROM " + tempTableName + " WHERE " + idField + "=" + tempTableName + ".id)";
        }



        /// <summary>Verdikonvertering. Dersom val er DBNull throw Argument exception.</summary>
        /// <param name="H">Hashtable.</param>
        /// <param name="kolonne">Nøkkel.</param>
        /// <param name="val">Returnert verdi.</param>
        public static void Hash2Int(Hashtable H, string kolonne, out int val)
        {
            // Hashtable returns null, not DBNull, for a missing key, so this check does not catch
            // a missing key. Convert.ToInt32 then turns that null into 0.
            if (H[kolonne] == DBNull.Value) throw new ArgumentException("Value '" + kolonne + "' cannot be null");
            val = Convert.ToInt32(H[kolonne]);
        }
        /// <summary>Verdikonvertering. Dersom val er DBNull throw Argument exception.</summary>
        /// <param name="H">Hashtable.</param>
        /// <param name="kolonne">Nøkkel.</param>
        /// <param name="val">Returnert verdi.</param>
        public static void Hash2Lng(Hashtable H, string kolonne, out long val)
        {
            // As in Hash2Int, a missing key slips past the check and becomes 0.
            if (H[kolonne] == DBNull.Value) throw new ArgumentException("Value '" + kolonne + "' cannot be null");
            val = Convert.ToInt64(H[kolonne]);
        }

        /// <summary>Verdikonvertering. Hvis verdi er DBNull hvis verdi ikke endres.</summary>
        /// <param name="r">DataRow.</param>
        /// <param name="kolonne">Nøkkel.</param>
        /// <param name="val">Returnert verdi.</param>
        public static void TabCol2Str(DataRow r, string kolonne, ref string val)
        {
            // A null column leaves val as the caller set it, so the caller's starting value acts
            // as the default. A non-string column value throws on the cast.
            if (r[kolonne] != DBNull.Value)
                val = (string)r[kolonne];
        }
        /// <summary>Verdikonvertering. Hvis verdi er DBNull hvis verdi ikke endres.</summary>
        /// <param name="r">DataRow.</param>
        /// <param name="kolonne">Nøkkel.</param>
        /// <param name="val">Returnert verdi.</param>
        public static void TabCol2Int(DataRow r, string kolonne, ref int val)
        {
            if (r[kolonne] != DBNull.Value)
                val = Convert.ToInt32(r[kolonne]);
        }
        /// <summary>Verdikonvertering. ThrowIfNull throw Argument exception.</summary>
        /// <param name="r">DataRow.</param>
        /// <param name="kolonne">Nøkkel.</param>
        /// <param name="val">Returnert verdi.</param>
        public static void TabCol2Int(DataRow r, string kolonne, out int val, bool ThrowIfNull)
        {
            // With ThrowIfNull false, a DBNull value goes straight to Convert.ToInt32, which
            // throws InvalidCastException rather than giving a default.
            if (ThrowIfNull && (r[kolonne] == DBNull.Value)) throw new ArgumentException("Value '" + kolonne + "' cannot be null");
            val = Convert.ToInt32(r[kolonne]);
        }
        /// <summary>Verdikonvertering. Hvis verdi er DBNull hvis verdi ikke endres.</summary>
        /// <param name="r">DataRow.</param>
        /// <param name="kolonne">Nøkkel.</param>
        /// <param name="val">Returnert verdi.</param>
        public static void TabCol2Lng(DataRow r, string kolonne, ref long val)
        {
            if (r[kolonne] != DBNull.Value)
                val = Convert.ToInt64(r[kolonne]);
        }
        /// <summary>Verdikonvertering. ThrowIfNull throw Argument exception.</summary>
        /// <param name="r">DataRow.</param>
        /// <param name="kolonne">Nøkkel.</param>
        /// <param name="val">Returnert verdi.</param>
        public static void TabCol2Lng(DataRow r, string kolonne, out long val, bool ThrowIfNull)
        {
            // With ThrowIfNull false, DBNull reaches Convert.ToInt64 and throws there instead of
            // producing a value.
            if (ThrowIfNull && (r[kolonne] == DBNull.Value)) throw new ArgumentException("Value '" + kolonne + "' cannot be null");
            val = Convert.ToInt64(r[kolonne]);
        }

        /// <summary>Verdikonvertering til enum. Hvis verdi er DBNull hvis verdi settes til int.MinValue.</summary>
        /// <param name="r">DataRow.</param>
        /// <param name="kolonne">Nøkkel.</param>
        /// <param name="val">Returnert verdi.</param>
        public static void TabCol2Enm(DataRow r, string kolonne, out int val)
        {
            // Int32.MinValue marks a missing value, so callers must test for it before casting the
            // result to an enum.
            if (r[kolonne] != DBNull.Value)
                val = Convert.ToInt32(r[kolonne]);
            else val = Int32.MinValue;
        }

        /// <summary>Verdikonvertering. Hvis verdi er DBNull hvis verdi ikke endres.</summary>
        /// <param name="r">DataRow.</param>
        /// <param name="kolonne">Nøkkel.</param>
        /// <param name="val">Returnert verdi.</param>
        public static void TabCol2Sng(DataRow r, string kolonne, ref float val)
        {
            // This unboxes as decimal first, so the column must hold decimals. A double or int
            // column throws InvalidCastException. Precision beyond float is lost.
            if (r[kolonne] != DBNull.Value)
                val = (float)((decimal)r[kolonne]);
        }
        /// <summary>Verdikonvertering. Hvis verdi er DBNull hvis verdi ikke endres.</summary>
        /// <param name="r">DataRow.</param>
        /// <param name="kolonne">Nøkkel.</param>
        /// <param name="val">Returnert verdi.</param>
        public static void TabCol2Dbl(DataRow r, string kolonne, ref double val)
        {
            // Direct unboxing: the column must hold doubles, or the cast throws.
            if (r[kolonne] != DBNull.Value)
                val = (double)r[kolonne];
        }
        /// <summary>Verdikonvertering av ISO formatert dato. Hvis verdi er DBNull hvis verdi ikke endres.</summary>
        /// <param name="r">DataRow.</param>
        /// <param name="kolonne">Nøkkel.</param>
        /// <param name="val">Returnert verdi.</param>
        public static void TabCol2DT(DataRow r, string kolonne, ref DateTime val)
        {
            // Dates are stored as ISO text using "_" as the separator passed to the decoder. A
            // date column typed DateTime would throw on the string cast.
            if (r[kolonne] != DBNull.Value)
                val = CU.DecodeISODateString((string)r[kolonne], "_");
        }

        /// <summary>Verdikonvertering. Hvis verdi er DBNull hvis er val verdi DBNull.
        /// Hvis DataRow[kolonne] og val er DBNull ikke endres DataRow[kollonne]</summary>
        /// <param name="r">DataRow.</param>
        /// <param name="kolonne">Nøkkel.</param>
        /// <param name="val">Returnert verdi.</param>
        public static void Obj2TabCol(DataRow r, string kolonne, object val)
        {
            // Writes val to the column only when it differs from what is stored. Assigning even an
            // equal value marks a DataRow as Modified, so the adapter would then write it back.
            // The comparison uses the type of the stored value, and val is converted to that type.
            int ix = r.Table.Columns.IndexOf(kolonne);
            object tabval = r[ix];
            // Null or DBNull in val clears the column only if it currently holds a value.
            if (val == null || val == DBNull.Value)
            {
                if (tabval != null && tabval != DBNull.Value)
                    r[ix] = val;
                return;
            }
            // An empty column takes any non-null val. An empty string is written as a single
            // space.
            if (tabval == null || tabval == DBNull.Value)
            {
                if (val != null && val != DBNull.Value)
                {
                    if (val.GetType() == typeof(string))
                        r[ix] = ((string)val).Length != 0 ? val : " "; // we cant store emtpy strings in database, so we write a blank character instead
                    else r[ix] = val;
                }
                return;
            }
            Type ot = tabval.GetType();
            // The comparison is exact. For example, a stored 0.1 float against a double 0.1
            // converts the double to float first, so the two compare equal and nothing is written.
            if (ot == typeof(double)) {if ((double)tabval != Convert.ToDouble(val)) r[ix] = val;}
            else if (ot == typeof(float)) {if ((float)tabval != Convert.ToSingle(val)) r[ix] = val;}
            else if (ot == typeof(decimal)) {if ((decimal)tabval != Convert.ToDecimal(val)) r[ix] = val;}
            else if (ot == typeof(int)) {if ((int)tabval != Convert.ToInt32(val)) r[ix] = val;}
            else if (ot == typeof(long)) { if ((long)tabval != Convert.ToInt64(val)) r[ix] = val; }
            else if (ot == typeof(string))
            {
                // An empty val compares against the stored single space, so re-saving an empty
                // string does not mark the row changed. A non-string val throws on the cast.
                if (((string)val).Length == 0) { if ((string)tabval != " ") r[ix] = " "; } // we cant store emtpy strings in database, so we write a blank character instead
                else { if ((string)tabval != (string)val) r[ix] = val; }
            }
            else if (ot == typeof(Byte[])) {if (!CU.ByteArraysEqual((Byte[])tabval, (Byte[])val)) r[ix] = val;}
            else if (ot == typeof(DateTime))
            {
                // val is unboxed directly, so it must already be a DateTime, or the cast throws.
                if ((DateTime)tabval != (DateTime)val) r[ix] = val;
            }
            else if (ot == typeof(Int16)) {if ((Int16)tabval != Convert.ToInt16(val)) r[ix] = val;}
            else if (ot == typeof(Byte)) {if ((Byte)tabval != Convert.ToByte(val)) r[ix] = val;}
            else {throw new Exception("Unknown type '" + ot.ToString() + "' in Obj2TabCol (column '" + kolonne + "'");}
        }

    }


}
