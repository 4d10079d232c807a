using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using CommonUtils;
using GeoUtils;
using Microsoft.Reporting.WinForms;

namespace Innemodul
{
    /// <summary>
    /// Alle funksjoner for oppkopling og datautveksling med alle datakilder (databaser).
    /// </summary>
    public partial class clsDatabase
    {
        //Variabler som peker på andre klasseinstanser
        /// <summary>
        /// Intern klasse for kommunikasjon med tråden
        /// </summary>
        private clsSignal InModSignal;
        /// <summary>
        /// Lokalt ark med bygninger
        /// </summary>
        private SBindingList<Bygning> InModBygninger;
        /// <summary>
        /// Tråd for bakgrunnsjobber
        /// </summary>
        private BackgroundWorker backwork;
        //Shared variables
        /// <summary>
        /// Ikon for wait-dialog
        /// </summary>
        public static Icon MainIcon;


        
        /// <summary>
        /// Oppretter klasse for håndtering av databaseIO operasjoner og initierer private variabler for denne instansen
        /// </summary>
        /// <param name="RefSignal">Klasse for meldings- og signalutveksling mellom forskjellige deler av programmet</param>
        /// <param name="RefBygninger">Filarket som skal eksporteres til databasen</param>
        public clsDatabase(clsSignal RefSignal, SBindingList<Bygning> RefBygninger)
        {
            //Initierer private variabler
            InModSignal = RefSignal;
            InModBygninger = RefBygninger;
        }

        /// <summary>
        /// Tar inn parametre for databaseIO operasjon og starter tråden som kommuniserer med passende metoder.
        /// </summary>
        /// <param name="mode">Type operasjon: Hente data eller lagre data</param>
        /// <param name="filter">Optional spørring som avgrenser dataene som skal hentes</param>
        /// <param name="bredde">Dataminimering, dvs hvor mye data som skal hentes/lagres</param>
        /// <param name="fletting">Angir hvordan innhenta data skal forholde seg til data som allerede er i minnet</param>
        /// <param name="doForce">Angir om "TIL_ByggDB" operasjonen skal tvinges til å bli gjennomført. 0: ved behov spør bruker om dette, 1: forsøk å gjennomføre, -1: ikke tving skriving av dataene</param>
        /// <param name="DontAsk">Angir at brukeren ikke skal spørres om valg (standardverdier benyttes istedet)</param>
        /// <param name="connstr">Dynamisk oppkoblingsstreng for databasen</param>
        public async void OnDbIO(enDbIO mode, string filter, enDatabredde bredde, enFletting fletting, int doForce, bool DontAsk, string connstr, string connstrB, bool IsBatch, bool UseRedSpec)
        {
            var DoIt = true;
            var ForceIt = -1;
            Hashtable param = new Hashtable();
            try
            {
                lock (clsInMod.SignalLock)
                {
                    InModSignal.InModStatus.IOError = false;
                }

                // A null filter opens the query dialog, but only for fetch and import. For other
                // modes a null filter is passed on unchanged.
                if (filter == null && (mode == enDbIO.ByggDB_EXP || mode == enDbIO.ByggDB_IMP))
                {
                    var spfrm = new frmSpørring(InModSignal);
                    spfrm.RestoreSettings(@"Software\StøyBygg\Spørring");
                    spfrm.SetData(bredde);
                    if (spfrm.ShowDialog() == DialogResult.OK)
                    {
                        var data = await spfrm.GetData();
                        filter = data.Item1;
                        bredde = data.Item2;
                        var hidden = data.Item3;
                        spfrm.StoreSettings(@"Software\StøyBygg\Spørring");

                        // A hidden result from the query dialog is treated like a cancel.
                        if (hidden)
                        {
                            DoIt = false;
                        }
                    }
                    else
                    {
                        DoIt = false;
                    }
                }
                else if (bredde == enDatabredde.SpørBruker)
                {
                    var df = new frmVelgDatabredde();
                    df.SetData(bredde);
                    if (df.ShowDialog() == DialogResult.OK)
                    {
                        bredde = df.GetData();
                    }
                    else
                    {
                        DoIt = false;
                    }
                }

                if (DoIt && mode == enDbIO.ByggDB_IMP && fletting == enFletting.SpørBruker)
                {
                    var bn = new frmVelgFlettingForm();
                    bn.SetData("Bygning", "fra database", "i minnet", enFletting.Oppdater);
                    if (bn.ShowDialog() == DialogResult.OK)
                    {
                        fletting = bn.GetData();
                    }
                    else
                    {
                        DoIt = false;
                    }
                }

                if (DoIt && mode == enDbIO.TIL_ByggDB)
                {
                    if (doForce == 0)
                    {
                        // sjekk attr. fra database for bygning. Hvis "endretden" og "lastetden" er = i alle bygg, spør bruker.
                        var ikkeEndret = true;
                        foreach (Bygning b in InModBygninger)
                        {
                            // Comparison uses a tolerance of 15 via CU.FuzzyDateTimeCompare. Any
                            // non-zero result counts as changed, and one changed building is
                            // enough to skip the question.
                            if (CU.FuzzyDateTimeCompare(b.endretDen, b.originalDBDato, 15) != 0)
                            {
                                ikkeEndret = false;
                                break;
                            }
                        }

                        // This is reached only when every building matches, including when the
                        // list is empty. An empty list therefore also asks the user whether to
                        // save anyway.
                        if (ikkeEndret)
                        {
                            if (MessageBox.Show("Ingen bygninger i minnet er endret i forhold til siste uthenting fra database.\n\nØnsker du å likevel å lagre bygningene til database?",
                                                "Ingen bygninger er endret. Lagre likevel?",
                                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) ==
                                DialogResult.Yes)
                            {
                                // ForceIt ends up as 2 when the user confirms, 1 or -1 when passed
                                // in, and stays -1 for any other doForce value.
                                ForceIt = 2; // tving skriving til database, lagre uansett
                            }
                            else
                            {
                                DoIt = false;
                            }
                        }
                    }
                    else if (doForce == 1)
                    {
                        ForceIt = 1; // tving skriving til database: Forsøk å lagre, men gjennomfør uansett utfall
                    }
                    else if (doForce == -1)
                    {
                        ForceIt = -1; // ikke tving skriving til database: Fors0k å lagre, men forkast alt som kan synes å føre til konflikt
                    }
                }



                // On cancel the stop signal is reset here because no worker will run to reset it
                // in its finally block.
                if (!DoIt)
                {
                    lock (clsInMod.SignalLock)
                    {
                        InModSignal.MsgQueue.Enqueue(new typProgress("DB Lagre/Hente data", "Bruker avbrøt operasjonen. Ingen data endret", 0.0F, TimeSpan.Zero, false));
                        InModSignal.StoppIO.stoppSignal = enuStoppSignal.Ingen;
                    }
                }
                else
                {
                    //Parametertyper som overføres til tråden
                    param.Add("mode", mode); //enDbIO
                    param.Add("arbeid", InModBygninger);
                    param.Add("filter", filter); //string
                    param.Add("bredde", bredde); //enDatabredde
                    param.Add("fletting", fletting); //enFletting
                    param.Add("isBatch", IsBatch); //bool
                    param.Add("useredspec", UseRedSpec); // bool
                    param.Add("forceit", ForceIt); // int
                    param.Add("dontask", DontAsk); // bool
                    param.Add("connstr", connstr); // string dynamisk oppkoblingsstreng for databasen
                    param.Add("connstrB", connstrB); // string oppkoblingsstreng for måldatabasen

                    //Oppretter BackGroundWorker asynkront og starter med nødvendig parameter.
                    backwork = new BackgroundWorker();
                    backwork.DoWork += backwork_DoWork;
                    backwork.RunWorkerAsync(param);
                }
            }
            catch (Exception e)
            {
                lock (clsInMod.SignalLock)
                {
                    //Oppretter feilmelding
                    CU.SetError(InModSignal.ErrorQueue, e, "Feil ved oppretting av tråd for datautveksling med database", ModName);
                    //Returnerer melding til aktuelle lyttere
                    InModSignal.MsgQueue.Enqueue(new typProgress("DB Lagre/Hente data", "Avbrutt pga feil", 0.0F, TimeSpan.Zero, false));
                    //Stopper kjøring og opprydding
                    InModSignal.InModStatus.IOError = true;
                    // The stop signal is also reset after a setup failure, for the same reason.
                    InModSignal.StoppIO.stoppSignal = enuStoppSignal.Ingen;
                }
            }
        }

        /// <summary>
        /// Tråden som bestemmer hvilken av klassens metoder som skal igangsettes
        /// </summary>
        private void backwork_DoWork(object sender, DoWorkEventArgs e)
        {
            //Oppretter parametervariabler som leses ut fra innparameter
            var param = (Hashtable)e.Argument;
            enDbIO mode;
            string filter;
            string connstr;
            enDatabredde bredde;
            string oprasjon = "";
            enFletting fletting;
            var result = true;
            bool IsBatch, UseRedSpec, DontAsk;
            int ForceIt;

            // save a reference to the current config
            var tmpCfg = InModSignal.InModKonfig.konfig;

            try
            {
                mode = (enDbIO)param["mode"];
                filter = (string)param["filter"];
                bredde = (enDatabredde)param["bredde"];
                fletting = (enFletting)param["fletting"];
                IsBatch = (bool)param["isBatch"];
                UseRedSpec = (bool)param["useredspec"];
                ForceIt = (int)param["forceit"];
                DontAsk = (bool)param["dontask"];
                connstr = (string)param["connstr"];

                if (mode == enDbIO.ByggDB_EXP)
                {
                    oprasjon = "DB Hente data";
                    var arbeid = ((SBindingList<Bygning>)param["arbeid"]);
                    SBindingList<Bygning> nyeBygninger;
                    // In batch mode the buildings are loaded into the working list itself after
                    // clearing it. Otherwise they go into a new list and are moved over by
                    // SkyggeTilArbeid.
                    if (IsBatch)
                    {
                        nyeBygninger = arbeid;
                        clsImport.ClearBygninger(nyeBygninger);
                    }
                    else
                    {
                        nyeBygninger = new SBindingList<Bygning>();
                    }

                    // The out argument replaces InModKonfig.konfig as soon as the call returns,
                    // even if a later step fails. This is why the finally block restores tmpCfg
                    // when the result is false.
                    result = HentDBKonfig(out InModSignal.InModKonfig.konfig, out int DBverM, out int DBverS, InModSignal, connstr);
                    // The steps are chained with && so that each one runs only if every earlier
                    // step returned true.
                    result = result && HenteBygninger(nyeBygninger, InModSignal.InModKonfig.konfig, bredde, filter, DBverM, DBverS, InModSignal, connstr);
                    result = result && clsImport.CalcBygninger(nyeBygninger, oprasjon, bredde, UseRedSpec, InModSignal);
                    result = result && clsImport.SkyggeTilArbeid(IsBatch, nyeBygninger, arbeid, InModSignal, oprasjon);

                    if (result == true)
                    {
                        // Benytter kun databredden aktuell for siste dataset som er hentet
                        InModSignal.InModKonfig.konfig.databredde = (enDatabredde)param["bredde"];
                        lock (clsInMod.SignalLock)
                        {
                            InModSignal.InModStatus.BygningerErEndret = false;
                        }
                    }
                }
                else if (mode == enDbIO.ByggDB_IMP)
                {
                    oprasjon = "DB Importere data";
                    var arbeid = ((SBindingList<Bygning>)param["arbeid"]);
                    SBindingList<Bygning> tmpBygninger = null;

                    var result1 = new SBindingList<Bygning>();
                    var fase2 = new List<string>();
                    var fase2sit = new List<Situasjon>();
                    var flettesituasjoner = new Dictionary<Situasjon, bool>();
                    Konfigurasjon dbKonf;

                    result = HentDBKonfig(out dbKonf, out int DBverM, out int DBverS, InModSignal, connstr);
                    result = result && HenteBygninger(result1, dbKonf, bredde, filter, DBverM, DBverS, InModSignal, connstr);

                    // fjern unødvendige situasjoner, og ta stilling til at nye situasjoner kommer inn
                    if (result)
                    {
                        // Lag liste med alle situasjoner i importerte bygg og en separat liste med alle Situasjon objektene
                        for (var i = 0; i < result1.Count; ++i)
                        {
                            foreach (var bs in result1[i].bruksenheter)
                            {
                                foreach (var r in bs.rom)
                                {
                                    foreach (var rs in r.romsituasjoner)
                                    {
                                        // Each Situasjon object is collected once, even when many
                                        // rooms refer to it. Its names are then listed in
                                        // first-seen order.
                                        if (!fase2sit.Contains(rs.situasjon))
                                        {
                                            fase2sit.Add(rs.situasjon);
                                        }
                                    }
                                }
                            }
                        }

                        foreach (var s in fase2sit)
                        {
                            fase2.Add(s.navn);
                        }

                        // Both passes of FlettKonfigurasjon run, with true first and then false,
                        // before the situations and sources of the fetched buildings are updated
                        // against the merged configuration.
                        clsImport.FlettKonfigurasjon(true, dbKonf, InModSignal);
                        clsImport.FlettKonfigurasjon(false, dbKonf, InModSignal);

                        result = OppdaterSituasjonerKilder(InModSignal.InModKonfig.konfig, InModSignal, result1);
                    }

                    // Oppdater situasjoner - flett disse inn i eksisterende situasjoner
                    if (InModBygninger.Count > 0 && fletting != enFletting.IngenFletting)
                    {
                        var frmSit = new frmVelgSitKld();
                        var mynesit = new SBindingList<Situasjon>();
                        int ix = -1, nutidigFletteSituasjonIndeks = -1;
                        bool erstattAlle;
                        var mydu = new System.Text.StringBuilder();

                        foreach (var s in fase2)
                        {
                            // In silent mode every situation maps onto itself with replace. Each
                            // entry has the form "name, target[, target...], MODE; ". For example,
                            // "Dag" becomes "Dag, Dag, __REPLACE__; ".
                            if (DontAsk)
                            {
                                // Søk status, anta erstatt
                                mydu.Append(s + ", " + s + ", __REPLACE__; ");
                            }
                            else
                            {
                                // Kommentarer til søk status: endres til å fungere både med multi og ikke-multi
                                mynesit.Clear();
                                nutidigFletteSituasjonIndeks = -1;

                                ix = -1;
                                foreach (Situasjon sit in InModSignal.InModKonfig.konfig.situasjoner)
                                {
                                    ix++;
                                    // Matching ignores case and surrounding spaces. If several
                                    // local situations match, the last one found wins the
                                    // pre-check.
                                    if (sit.navn.Trim().ToUpper() == s.Trim().ToUpper())                // Hvis ny/uhåndtert situasjon er identisk med fra databasen, pek på databasen.
                                    {
                                        nutidigFletteSituasjonIndeks = ix;
                                    }
                                    mynesit.Add(sit);
                                }

                                frmSit.SetData(1, $"Flett '{s}' inn som...", $"Velg situasjon(er) som '{s}' skal flettes inn i:", null, null, mynesit, true, 
                                               true, false, $"Sett '{s}' inn som...", $"Velg situasjon(er) som '{s}' skal erstatte:", null);

                                // Hvis indeksen for den nye situasjonen som skal flettes inn er identisk med databasens, markerer nå denne som flere-valg.
                                // Tanken er å få informert brukeren om at valget som blir tatt nå vil også gjelde databasen..
                                frmSit.PreChkMultiElems(new List<int> { nutidigFletteSituasjonIndeks });

                                if (frmSit.ShowDialog() == DialogResult.OK)
                                {
                                    frmSit.GetDataMulti(out List<Situasjon> flett, out List<Kilde> pip, out List<int> pop, out erstattAlle);
                                    // The source name comes first, then the chosen targets, then
                                    // the mode. An empty choice is written as __NULL__ so the
                                    // entry is still present for the copy step.
                                    mydu.Append(s);
                                    if (flett.Count > 0)
                                    {
                                        foreach (var ss in flett)
                                        {
                                            mydu.Append(", " + ss.navn);
                                        }
                                        if (erstattAlle)
                                        {
                                            mydu.Append(", __UPDATE__");
                                        }
                                        else
                                        {
                                            mydu.Append(", __REPLACE__");
                                        }
                                    }
                                    else
                                    {
                                        mydu.Append(", __NULL__");
                                    }

                                    mydu.Append("; ");
                                }
                                else
                                {
                                    // Cancelling the dialog for any one situation aborts the whole
                                    // import, and the remaining situations are not asked about.
                                    result = false;
                                    break;
                                }
                            }
                        }

                        // With no answers collected, for example because nothing was fetched, no
                        // situation copying is attempted.
                        if (mydu.Length > 0)
                        {
                            result = result && clsImport.KopierSituasjonerFørMerge(mydu.ToString(), result1, flettesituasjoner, InModSignal, oprasjon);
                        }
                    }

                    result = result && clsImport.FlettKalkErstatt(ref arbeid, ref tmpBygninger, ref result1, flettesituasjoner, IsBatch, fletting, 
                                                                  bredde, UseRedSpec, "fra database", "i minnet", InModSignal, oprasjon);

                    if (result)
                    {
                        // The same applies after an import. On failure the previous value is kept
                        // through the restored configuration.
                        InModSignal.InModKonfig.konfig.databredde = (enDatabredde)param["bredde"];
                    }
                }
                else if (mode == enDbIO.TIL_ByggDB)
                {
                    SBindingList<Bygning> arbeid = ((SBindingList<Bygning>)param["arbeid"]);

                    oprasjon = "DB Oppdater situasjoner";
                    // Situations are written to the database before its configuration is read
                    // back. This way new situations already have database IDs when the buildings
                    // are saved.
                    result = OppdaterDBSituasjoner(InModSignal.InModKonfig.konfig, InModSignal, connstr, false);

                    oprasjon = "DB Lagre data";
                    var result2 = -1;
                    Konfigurasjon dbKonfig = null;
                    // Only the minor version is captured here, and the major version is discarded.
                    result = result && HentDBKonfig(out dbKonfig, out int _, out int DBverS, InModSignal, connstr);
                    result = result && LagreBygninger(arbeid, dbKonfig, bredde, ForceIt, InModSignal, connstr, out result2);

                    // Rows flagged toBeDeleted are removed from memory only when the save
                    // succeeded and LagreBygninger reported result2 greater than zero. With zero
                    // or -1 they stay, so nothing disappears locally that was not written.
                    if (result && result2 > 0)
                    {
                        // The loop walks backwards so that RemoveAt does not shift items that have
                        // not been checked yet. Going forwards would skip the element that follows
                        // each removed one.
                        for (var i = arbeid.Count - 1; i >= 0; i--)
                        {
                            if (arbeid[i].toBeDeleted)
                            {
                                // Notifications are cleared before removal so the removed building
                                // stops raising change events into the list.
                                arbeid[i].ClearNotify();
                                arbeid.RemoveAt(i);
                            }
                        }

                        lock (clsInMod.SignalLock)
                        {
                            // The save updates dbConfigID in the buildings, which would otherwise
                            // look like unsaved changes and trigger a save prompt.
                            InModSignal.InModStatus.BygningerErEndret = false;      // silence save-confirm pga endringer i filen for dbConfigID
                        }
                    }
                }
                else if (mode == enDbIO.ByggDB_COPY)
                {
                    oprasjon = "DB Kopiere data";
                    var addr = (string)param["connstrB"];
                    result = KopierBygninger(bredde, filter, InModSignal, connstr, addr);
                }
                else if (mode == enDbIO.ByggDB_UPD_SUMMARY)
                {
                    oprasjon = "DB Oppdater sammendrag";
                    result = OppdaterSammendrag(filter, InModSignal, connstr);
                }
                else if (mode == enDbIO.ByggDB_UPD_LV_TO_HI_FP)
                {
                    oprasjon = "DB Oppdater lydveger";
                    result = OppdaterLVTilHøyesteFP(filter, InModSignal, connstr);
                }
                else if (mode == enDbIO.ByggDB_UPD_COORDS)
                {
                    oprasjon = "DB Oppdater koordinater for bygning";
                    result = OppdaterKoordinater(filter, InModSignal, connstr);
                }
                else if (mode == enDbIO.ByggDB_CREATE)
                {
                    oprasjon = "DB Opprette struktur/data";
                    result = OpprettDBTabeller(InModSignal, connstr, 2);
                }
            }
            catch (Exception err)
            {
                lock (clsInMod.SignalLock)
                {
                    //Oppretter feilmelding
                    CU.SetError(InModSignal.ErrorQueue, err, "Feil i tråd for datautveksling med database", ModName);
                    //Returnerer melding til aktuelle lyttere
                    InModSignal.MsgQueue.Enqueue(new typProgress("DB Lagre/Hente data", "Avbrutt pga feil", 0.0F, TimeSpan.Zero, false));
                }
                result = false;
            }
            finally
            {
                //Returnerer sluttmelding til aktuelle lyttere
                if (result)
                {
                    lock (clsInMod.SignalLock)
                    {
                        InModSignal.MsgQueue.Enqueue(new typProgress(oprasjon, "Ferdig!", 0.0F, TimeSpan.Zero, false));
                    }
                }
                else
                {
                    // Puts back the configuration reference saved before the job started. A fetch
                    // writes a new configuration straight into the shared slot before it knows
                    // whether it succeeded. Without this, a failed fetch would leave a half-loaded
                    // configuration in use.
                    InModSignal.InModKonfig.konfig = tmpCfg;
                    lock (clsInMod.SignalLock)
                    {
                        InModSignal.InModStatus.IOError = true;
                    }
                    InModSignal.MsgQueue.Enqueue(new typProgress("DB Lagre/Hente data", "Avbrutt", 0.0F, TimeSpan.Zero, false));
                }
                // Clearing the table drops its reference to the building list once the job is
                // done.
                param?.Clear();
                lock (clsInMod.SignalLock)
                {
                    // The stop signal is always reset, whether the job succeeded, failed or threw.
                    InModSignal.StoppIO.stoppSignal = enuStoppSignal.Ingen;
                }
                // The worker disposes itself, and a new one is created for every OnDbIO call.
                backwork.Dispose();
            }
        }


        /// <summary>
        /// Henter konfigurasjon (situasjoner, kilder, justeringer og parametere) for støyprosjektberegninger fra database
        /// </summary>
        /// <param name="DBkonfig">konfigurasjon hentet fra databasen</param>
        /// <param name="DBverM">Databasens hovedversjon</param>
        /// <param name="DBverS">Databasens underversjon</param>
        /// <param name="Signal">Data-intern kommunikasjonsklasse</param>
        /// <param name="connstr">Dynamisk oppkoblingsstreng for databasen</param>
        public static bool HentDBKonfig(out Konfigurasjon DBkonfig, out int DBverM, out int DBverS, clsSignal Signal, string connstr)
        {
            // The outputs are set first, because out parameters must be assigned on every path. On
            // failure callers get an empty configuration and version 0.0.
            DBkonfig = new Konfigurasjon();
            DBverM = DBverS = 0;

            var result = true;
            var prog = "DB Hente konfig.";
            string sqlstrBase;
            string verdi;
            int ID;
            clsDataIO conn = null;
            enDBSystem t_dbSystem;

            try
            {
                //Åpner tilkobling til database
                if (!ConnectToDB(out conn, out t_dbSystem, Signal, connstr, -1))
                {
                    throw new InvalidOperationException("Oppkobling feilet");
                }

                // Metadata (inkl. versjon). Tilbakstående kompatibilitet: databaseverisjonen var ikke alltid satt i metadata, dette ble innført med DB v1.6.
                sqlstrBase = "SELECT * FROM Metadata";
                var mytabm = conn.GetDataTable(sqlstrBase);
                if (mytabm == null)
                {
                    throw new InvalidOperationException("Kunne ikke lese tabellen 'Metadata'");
                }
                foreach (Hashtable tverdi in mytabm)
                {
                    verdi = tverdi["SVALUE"] == DBNull.Value ? "" : ((string)tverdi["SVALUE"]).Trim().ToUpper();
                    // IVALUE is read as a double and truncated to int, so 6.0 gives 6. A missing
                    // value gives 0.
                    var ivalue = tverdi["IVALUE"] == DBNull.Value ? 0 : (int)(double)tverdi["IVALUE"];

                    // Rows with other keys are ignored. If no version rows exist, both versions
                    // stay 0.
                    if (verdi == "DB_HOVEDVERSJON")      // fra DB_VERSJON til DB_HOVEDVERSJON (20/11-22)
                    {
                        DBverM = ivalue;
                    }
                    else if (verdi == "DB_UNDERVERSJON")      // fra DB_VERSJON til DB_UNDERVERSJON (20/11-22)
                    {
                        DBverS = ivalue;
                    }
                }

                // Situasjoner
                sqlstrBase = "SELECT * FROM Situasjon ORDER BY ID";
                var mytabs = conn.GetDataTable(sqlstrBase);
                if (mytabs == null)
                {
                    throw new InvalidOperationException("Kunne ikke lese tabellen 'Situasjon'");
                }
                foreach (Hashtable tverdi in mytabs)
                {
                    Hash2Int(tverdi, "ID", out ID);
                    verdi = tverdi["NAVN"] == DBNull.Value ? "" : (string)tverdi["NAVN"];

                    var s = new Situasjon(ID, verdi)
                    {
                        beskrivelse = tverdi["BESKRIVELSE"] == DBNull.Value ? "" : (string)tverdi["BESKRIVELSE"]
                    };
                    DBkonfig.situasjoner.Add(s);

                    // IKKEINNESTOY is read only when either version part is above 1. For example,
                    // 1.6 and 2.0 read it, while 1.1 and 0.0 leave the default.
                    if (DBverM > 1 || DBverS > 1)
                    {
                        Hash2Int(tverdi, "IKKEINNESTOY", out int tCheck);
                        s.ikkeInnestoy = tCheck == 1;
                    }
                }

                // Kilder (som inkluderer kildeparametre, kildeutvalgsparametre, og kildejusteringer (?) sekundærkobling)
                sqlstrBase = "SELECT * FROM Kilde ORDER BY ID";
                var mytabk = conn.GetDataTable(sqlstrBase);

                
                if (mytabk == null)
                {
                    throw new InvalidOperationException("Kunne ikke lese tabellen 'Kilde'");
                }

                
                foreach (Hashtable tverdi in mytabk)
                {
                    Hash2Int(tverdi, "ID", out ID);
                    verdi = tverdi["NAVN"] == DBNull.Value ? "" : (string)tverdi["NAVN"];
                    var kilde = new Kilde(ID, verdi, "");
                    DBkonfig.kilder.Add(kilde);

                    Hash2Int(tverdi, "KILDEPARAMETRE", out int parlistid);
                    Hash2Int(tverdi, "JUSTERINGSPARAMETRE", out int juslistid);
                    Hash2Int(tverdi, "KILDEUTVALGSPARAMETRE", out int utvlistid);

                    result = result && kilde.kildeparametre.LoadParamlistFromDB(conn, parlistid, Signal.ErrorQueue);
                    result = result && kilde.kildeutvalgsparametre.LoadParamlistFromDB(conn, utvlistid, Signal.ErrorQueue);

                    //Vi kutter henting av kildejusteringer i konfigurasjon da disse hentes senere i prosessen. Problemet med konfigurasjon er at denne fungerer uavhengig av kilder.
                }
                // Shortcuts are built only after all sources have been added, so that every source
                // is included.
                DBkonfig.LagKildeSnarveier();

                

                // Lovlig Enheter (ligger i Parametertypeliste under Name="Støyenheter")
                if (result)
                {
                    sqlstrBase = "SELECT * FROM Parametertypeliste WHERE navn='Støyenheter' ORDER BY ID";
                    var mytabe = conn.GetDataTable(sqlstrBase);
                    if (mytabe == null)
                    {
                        throw new InvalidOperationException("Kunne ikke lese tabellen 'Parametertypeliste'");
                    }
                    // A missing list is an error rather than an empty result. Only the first
                    // matching row's ID is used.
                    if (mytabe.Count == 0)
                    {
                        throw new InvalidOperationException(
                            "Tabellen 'Parametertypeliste' inneholder ikke 'Støyenheter'");
                    }
                    Hash2Int(mytabe[0], "ID", out int ParListID);
                    result = DBkonfig.lovligeEnheterStøy.LoadParamlistFromDB(conn, ParListID, Signal.ErrorQueue);
                }

                // Lovlig/invalid Tiltak (ligger i Parametertypeliste under Name="tiltak")
                if (result)
                {
                    sqlstrBase = "SELECT * FROM Parametertypeliste WHERE navn='Tiltak' ORDER BY ID";
                    var mytabt = conn.GetDataTable(sqlstrBase);
                    if (mytabt == null)
                    {
                        throw new InvalidOperationException("Kunne ikke lese tabellen 'Parametertypeliste'");
                    }
                    if (mytabt.Count == 0)
                    {
                        throw new InvalidOperationException(
                            "Tabellen 'Parametertypeliste' inneholder ikke 'Tiltak'");
                    }
                    Hash2Int(mytabt[0], "ID", out int ParListID);
                    result = DBkonfig.lovligeTiltak.LoadParamlistFromDB(conn, ParListID, Signal.ErrorQueue);
                }

                // A false result without an exception still reports the abort to listeners.
                if (!result)
                {
                    lock (clsInMod.SignalLock)
                    {
                        //Returnerer melding til aktuelle lyttere
                        Signal.MsgQueue.Enqueue(new typProgress(prog, "Henting av konfigurasjon avbrutt pga feil", 0,
                            TimeSpan.Zero, false));
                    }
                }
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    //Returnerer melding til aktuelle lyttere
                    Signal.MsgQueue.Enqueue(new typProgress(prog, "Henting av konfigurasjon avbrutt pga feil", 0,
                        TimeSpan.Zero, false));
                    //Oppretter feilmelding
                    CU.SetError(Signal.ErrorQueue, ex, "Feil ved henting av konfigurasjon fra database", ModName);
                }
                result = false;
            }
            finally
            {
                //Lukker database-koblingen
                conn?.CloseConnection();
            }
            return result;
        }
        

        


        /// <summary>
        /// Oppdaterer IDene for situasjoner som finnes i databasen ut ifra lokal(!) konfigurasjon, og legger til de situasjonene som ikke finnes i databasen fra før.
        /// </summary>
        /// <param name="konfig">Konfigurasjon</param>
        /// <param name="Signal">Klasse for meldings- og signalutveksling mellom forskjellige deler av programmet</param>
        /// <param name="connstr">Dynamisk oppkoblingsstreng for databasen</param>
        /// <param name="TryKeepID">Valgfri metode for å prøve å beholde ID'er for situasjoner som tilføyes i databasen</param>
        public static bool OppdaterDBSituasjoner(Konfigurasjon konfig, clsSignal Signal, string connstr, bool TryKeepID)
        {
            var result = true;
            var silent = false;
            var opr = "DB Oppdater situasjoner";
            string sqlstrBase;
            var boolstr = "";
            var higID = -1;
            clsDataIO conn = null;
            enDBSystem t_dbSystem;
            DataSet dataset = null;
            IDbDataAdapter adapter = null;
            IDbTransaction trans = null;
            var internalsetunus = new Dictionary<string, DataTable>();
            var internalgetunus = new Dictionary<string, dlgGetDBFields>();
            var inDatabase = new List<int>();
            var inDatabasetext = new List<string>();
            var listmiss = new List<string>();

            try
            {
                //Returnerer melding til aktuelle lyttere
                lock (clsInMod.SignalLock)
                {
                    //Returnerer melding til aktuelle lyttere
                    Signal.MsgQueue.Enqueue(new typProgress(opr, "Oppdatering av situasjoner i database pågår", -999, TimeSpan.Zero, true));
                }

                //Åpner tilkobling til database
                if (!ConnectToDB(out conn, out t_dbSystem, Signal, connstr, -1))
                {
                    throw new InvalidOperationException("Oppkobling feilet");
                }

                adapter = conn.GetAdapter();
                dataset = new DataSet();

                // Tabell-liste for å foreta oppdatering
                listmiss.Add("situasjon");
                internalgetunus.Add("situasjon", Situasjon.GetFields);

                // Situasjoner fra database
                sqlstrBase = "SELECT * FROM Situasjon";
                if (!conn.GetRecordset(sqlstrBase, "Situasjon", dataset, adapter, out DataTable mydt))
                {
                    throw new Exception("Innlesing av tabell 'Situasjoner' mislyktes");
                }
                internalsetunus.Add("situasjon", mydt);
                // The transaction starts only after the table has been read. Every change below is
                // committed or rolled back as one unit.
                trans = conn.conn.BeginTransaction();

                foreach (DataRow r in mydt.Rows)
                {
                    // higID is reset for each row. After the loop it holds the ID of the last row,
                    // and the next loop raises it to the maximum.
                    higID = -1;
                    TabCol2Int(r, "id", ref higID);
                    boolstr = "";
                    TabCol2Str(r, "navn", ref boolstr);
                    boolstr = boolstr.Trim();

                    // Names are stored trimmed and upper-cased so that the lookup for new
                    // situations below ignores case and spacing.
                    inDatabase.Add(higID);
                    inDatabasetext.Add(boolstr.ToUpper());

                    // Situations that already exist keep their database ID. Only the description
                    // and the ikkeInnestoy flag are overwritten from the local configuration.
                    var s = konfig.FinnSituasjon(boolstr);
                    if (s != null)
                    {
                        // Denne er i databasen - oppdater tekst og evt ikkeInnestoy
                        Obj2TabCol(r, "beskrivelse", s.beskrivelse);
                        Obj2TabCol(r, "ikkeInnestoy", (s.ikkeInnestoy ? 1 : 0));
                    }
                }

                // Sett type for nye, og fortsett telling pga muligheten for sletting i databasen. Bruker indeks +1 tellefunksjon, men ved høyere db-versjon kan dette håndteres annerledes
                foreach (var qw in inDatabase)
                {
                    // The highest ID is taken over all rows, not just the last, so gaps left by
                    // deleted rows are never reused. An empty table leaves -1, so the first new ID
                    // is 0.
                    if (qw > higID)
                    {
                        higID = qw;
                    }
                }

                foreach (var s in konfig.situasjoner)
                {
                    if (!inDatabasetext.Contains(s.navn.Trim().ToUpper()))
                    {
                        // Her ligger nye situasjoner i minnet, som ikke fins i databasen.
                        higID++;
                        var r = mydt.NewRow();
                        mydt.Rows.Add(r);

                        if (TryKeepID)
                        {
                            // Tving lokal id inn, som kan skape feil.
                            Obj2TabCol(r, "id", s.id);
                        }
                        else
                        {
                            // Bruk indeks +1
                            Obj2TabCol(r, "id", higID);
                        }

                        Obj2TabCol(r, "navn", s.navn.Trim());
                        Obj2TabCol(r, "beskrivelse", s.beskrivelse.Trim());
                        Obj2TabCol(r, "ikkeInnestoy", (s.ikkeInnestoy ? 1 : 0));
                    }
                }

                // Ta i bruk den gamle og standardiserte funksjonen for oppdatering av databasen
                result = UpdateTables(conn, listmiss, internalsetunus, dataset, adapter, trans, internalgetunus,
                                      enDatabredde.Full, true, opr, "Oppdaterer databasetabell", Signal, ref silent);

                if (result)
                {
                    trans.Commit();
                }
                else
                {
                    trans.Rollback();
                }

                lock (clsInMod.SignalLock)
                {
                    // A silent abort takes priority over the error message, and success sends no
                    // message here.
                    if (silent)
                    {
                        // Sendes kun som fjerdeklasses melding
                        Signal.MsgQueue.Enqueue(new typProgress(opr, "Oppdatering av situasjoner avbrutt", 0, TimeSpan.Zero, false));
                    }
                    else if (!result)
                    {
                        Signal.MsgQueue.Enqueue(new typProgress(opr, "ADVARSEL: Oppdatering av situasjoner avbrutt pga feil", 0, TimeSpan.Zero, false));
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // The rollback is attempted on its own, so a failure there does not hide the
                    // original error.
                    trans?.Rollback();
                }
                catch
                {
                    // ignored
                }

                lock (clsInMod.SignalLock)
                {
                    //Returnerer melding til aktuelle lyttere
                    Signal.MsgQueue.Enqueue(new typProgress(opr, "ADVARSEL: Oppdatering av situasjoner avbrutt pga feil", 0, TimeSpan.Zero, false));
                    //Oppretter feilmelding
                    CU.SetError(Signal.ErrorQueue, ex, "Feil ved oppdatering av situasjoner i database", ModName);
                }
                result = false;
            }
            finally
            {
                //Lukker database-koblingen
                conn?.CloseConnection();
                conn = null;

                // The transaction is disposed after the connection is closed, and the dataset is
                // cleared before it is disposed.
                trans?.Dispose();
                if (dataset != null)
                {
                    dataset.Clear();
                    dataset.Dispose();
                }
                adapter = null;
            }
            return result;
        }
    }
}
