/*
 * Coordinates a noise assessment session for buildings. One object owns the shared building list,
 * the list of construction elements and the clsSignal hub, and it hands those same instances to
 * the GUI, import and database helpers it creates. At startup it loads user settings and reference
 * tables from files, each with a built-in fallback. It then either waits for the user or runs a
 * batch job, described by an XML file, on a BackgroundWorker. Batch work and single loads share
 * one I/O gate: GetIOLock sets StoppIO to Stop under SignalLock, a helper runs, and
 * WaitForIOLockRelease polls until the flag is Continue again. A one-shot timer moves queued
 * errors and progress messages from clsSignal to the message forms and the OnMessage subscribers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GeoUtils;
using CommonUtils;
using System.Xml;
using System.Timers;
using Microsoft.Reporting.WinForms;

namespace Innemodul
{
    /// <summary>
    /// The two constructors give two levels of setup. The full one builds every helper, loads all
    /// reference data and starts the message timer. The parameterless one creates only the database
    /// helper and a default configuration, and leaves GUI, Import and the timer unset. Most
    /// instance members read Signal.InModKonfig, so callers need an instance whose constructor got
    /// past the settings and configuration steps.
    /// </summary>
    public class clsInMod
    {
        /// <summary>
        /// Module tag passed to CU.SetError with every error this class reports, so entries in the
        /// shared error queue can be traced back to this class.
        /// </summary>
        private static string ModName = "clsInMod";

        /// <summary>
        /// Returns the same list object held in Bygninger, not a copy, so changes made through it
        /// raise ListChanged and mark the buildings as changed once the full constructor has hooked
        /// the handler.
        /// </summary>
        public SBindingList<Bygning> bygninger { get { return Bygninger; } }
        public SBindingList<Bygningselement> konstruksjoner { get { return Konstruksjoner; } }
        public clsSignal signal { get { return Signal; } }
        /// <summary>
        /// The setter does nothing when the same reference is assigned again. Otherwise it stores
        /// the situation name under the "main"/"sitnavn" setting, or clears that setting for null.
        /// Signal.InModKonfig.oppsett must therefore be loaded before the setter is used.
        /// ApplySettings later pushes the value to the building table.
        /// </summary>
        public Situasjon CurrSit
        {
            get { return currSit; }
            set
            {
                if (value != currSit)
                {
                    currSit = value;
                    if (currSit != null)
                        Signal.InModKonfig.oppsett.AddSetting("main", "sitnavn", currSit.navn);
                    else
                        Signal.InModKonfig.oppsett.ClearSetting("main", "sitnavn");
                }
            }
        }
        /// <summary>
        /// Mirrors CurrSit for the noise source. A new reference stores its name under
        /// "main"/"kldnavn" and null clears that setting. Assigning the current value again leaves
        /// the settings untouched.
        /// </summary>
        public Kilde CurrKld
        { 
            get { return currKld; } 
            set
            {
                if (value != currKld)
                {
                    currKld = value;
                    if (currKld != null)
                        Signal.InModKonfig.oppsett.AddSetting("main", "kldnavn", currKld.navn);
                    else
                        Signal.InModKonfig.oppsett.ClearSetting("main", "kldnavn");
                }
            }
        }

        /// <summary>
        /// One static lock shared by all instances and by the static helpers. Every read or write
        /// of Signal's queues, stop signals and status flags in this class is done while holding
        /// it. This lets the timer thread, the batch worker and the UI thread exchange state
        /// consistently.
        /// </summary>
        public static object SignalLock = new object();

        /// <summary>
        /// Static switch passed to every Database.OnDbIO call of the batch worker, used by the
        /// detail form when the situation changes, and printed in the SSB report header.
        /// VisSammendrag has a parameter of the same name, which hides this field inside that
        /// method only.
        /// </summary>
        public static bool UseReducedSpectrum = true;
        public static string ReducedSpecText = "Frekvensområde 100-3150 Hz";
        public static string ReducedSpecTextReports = " (Frekvensområde 100-3150 Hz)";

        /// <summary>
        /// Selects which lookup table GetIdx uses. SetDistr maps the XML element names month,
        /// weekday, period and class to four of these members. SourceHeight and Speedkmh are
        /// handled only inside GetIdx.
        /// </summary>
        private enum enDWM
        {
            None = 0,
            VehicleClass = 1,
            DEN = 2,
            Weekday = 3,
            Month = 4,
            SourceHeight = 5,
            Speedkmh = 6,
        }

        /// <summary>
        /// Created with AutoReset off, so each tick runs once and MessTimer_Elapsed restarts the
        /// timer in its finally block. Ticks therefore never overlap, and a one-second gap follows
        /// the end of each handler run.
        /// </summary>
        private System.Timers.Timer MessTimer;
        private System.Drawing.Icon MainIcon;
        /// <summary>
        /// Event-tracked list shared with GUI, Import and Database. Once the full constructor has
        /// hooked it, Bygninger_ListChanged sets Signal.InModStatus.BygningerErEndret on every
        /// change.
        /// </summary>
        private SBindingList<Bygning> Bygninger = new SBindingList<Bygning>();
        private SBindingList<Bygningselement> Konstruksjoner = new SBindingList<Bygningselement>();
        private clsSignal Signal = new clsSignal();
        private Situasjon currSit;
        private Kilde currKld;

        public Dictionary<string, int> LastWindows = new Dictionary<string, int>();

        public string InitFileName = "";
        /// <summary>
        /// Each RunTaskXMLFile call creates a new worker that replaces the previous reference.
        /// backwork_RunWorkerCompleted disposes it when the job ends.
        /// </summary>
        public BackgroundWorker backwork;

        public clsDatabase Database;
        public clsImport Import;
        public clsRapport Rapport;
        public clsGUI GUI;
        public frmByggTabell ByggTabell;
        public frmByggDetaljer ByggDetaljer;
        public frmByggGrafikk ByggGrafikk;
        public frmByggUteStoy ByggUteStoy;
        public frmByggBruksenhetRom ByggBruksRom;
        public frmMeldinger FeilMelding;
        public frmProgresjon Progresjon;

        /// <summary>
        /// Long-lived record of every error the timer moves off Signal.ErrorQueue. After each tick,
        /// Errors.Clear(1000) is applied to it.
        /// </summary>
        public ConcurrentQueue<typError> Errors = new ConcurrentQueue<typError>();
        /// <summary>
        /// Full progress history kept for OnMessage. The timer drops the oldest entries whenever it
        /// grows past 1000, so subscribers see at most the latest thousand or so messages.
        /// </summary>
        public Queue<typProgress> Progresses = new Queue<typProgress>();

        /// <summary>
        /// Raised by the timer with the errors new in that tick and with the whole Progresses
        /// queue. Exceptions thrown by a subscriber are swallowed so they cannot stop the timer
        /// loop.
        /// </summary>
        public event dlgOnMessageEventHandler OnMessage;

        /// <summary>
        /// Startup runs in a fixed order because later steps read what earlier ones set. Settings
        /// must exist before paths are resolved, and the configuration must exist before the
        /// default constructions look up the "Rw" unit. The helpers are built before any loading so
        /// they share the same Signal and lists. Any exception stops the remaining steps and shows
        /// a message naming the step held in HvaSkjer. The constructor still returns normally,
        /// leaving a partly initialised object.
        /// </summary>
        public clsInMod(typInModKonfigurasjon StartKonfig, String[] StartArgs, dlgOnMessageEventHandler MessageDelegate, Icon icon)
        {
            // Describes the step in progress. It is updated before each stage and shown in the
            // fatal error box if that stage throws.
            string HvaSkjer = "";

            try
            {
                MainIcon = icon;
                clsDatabase.MainIcon = icon;

                // The configuration object is stored under the lock because the timer and worker
                // threads read Signal.
                lock (SignalLock)
                    Signal.InModKonfig = StartKonfig;

                HvaSkjer = "start av GUI modul";
                // GUI receives the konstruksjoner property, which returns the same list that
                // Import receives through the field.
                GUI = new clsGUI(Signal, Bygninger, konstruksjoner);
                
                HvaSkjer = "start av import modul";
                Import = new clsImport(Signal, Bygninger, Konstruksjoner);

                HvaSkjer = "start av database modul";
                Database = new clsDatabase(Signal, Bygninger);

                HvaSkjer = "start av signalering";
                // Subscribing here lets the caller see messages from the first timer tick on. A
                // null delegate adds no handler, and OnMessage then stays null.
                OnMessage += MessageDelegate;

                // The change handler is attached before any data is loaded. The flag is reset
                // immediately afterwards so the session starts as unchanged.
                Bygninger.RaiseListChangedEvents = true;
                Bygninger.ListChanged += new ListChangedEventHandler(this.Bygninger_ListChanged);
                lock (SignalLock)
                    Signal.InModStatus.BygningerErEndret = false;

                // The timer starts before settings and reference data are loaded, so its first
                // tick can already forward messages that the loading steps queue on Signal.
                MessTimer = new System.Timers.Timer(1000.0);
                MessTimer.Elapsed += new ElapsedEventHandler(this.MessTimer_Elapsed);
                MessTimer.AutoReset = false;
                MessTimer.Start();

                HvaSkjer = "innlasting av brukerinnstillinger";
                // Replaces the settings inside the configuration given by the caller. Every later
                // path lookup through GetPath depends on this object.
                Signal.InModKonfig.oppsett = Oppsett.LoadSettings(Signal);
                // With no command-line arguments the session is interactive, and accepted user
                // details are written back to the settings and saved at once. Cancelling calls
                // Application.Exit, which asks the message loops to close but returns. The
                // constructor therefore goes on loading the remaining data.
                if (StartArgs.Length == 0)
                {
                    HvaSkjer = "innhenting av brukerinformasjon";
                    frmUserInfo frm = new frmUserInfo();
                    frm.SetData(Signal.InModKonfig.oppsett.bruker);
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        frm.GetData(Signal.InModKonfig.oppsett.bruker);
                        Signal.InModKonfig.oppsett.OppsettEndret = true;
                        Signal.InModKonfig.oppsett.SaveSettings(Signal);
                    }
                    else
                    {
                        Application.Exit();
                    }
                }
                else
                {
                    // Minimer GUI
                    Signal.InModKonfig.mdiParent.WindowState = FormWindowState.Minimized;
                }

                // Last konfigurasjon
                HvaSkjer = "innlasting av konfigurasjon";
                // A fresh Konfigurasjon is assigned first so the ref argument holds a value.
                // HentKonfigurasjon replaces it only on success. On failure,
                // LagKonfigurasjon(true) builds the default set and writes it to the configured
                // folder.
                Signal.InModKonfig.konfig = new Konfigurasjon();
                if (!HentKonfigurasjon(ref Signal.InModKonfig.konfig, enFletting.NullstillErstatt))
                    Signal.InModKonfig.konfig = LagKonfigurasjon(true);

                HvaSkjer = "innlasting av konstruksjonskategorier";
                // The category tables are static and are cleared before loading, so a second start
                // in the same process does not add entries twice. When loading fails, the three
                // tables are already empty. A single "00.00" entry with count 1 is then inserted
                // so lookups find a "not chosen" category.
                ElementKategori.elementkategoriliste.Clear();
                ElementKategori.elementkategoriindex.Clear();
                if (!HentElemKategorier(ElementKategori.elementkategoriliste, ElementKategori.elementkategoriindex, ElementKategori.elementkategoricount))
                {
                    ElementKategori.elementkategoriliste.Add(new ElementKategoriStruct("00.00", "(ikke valgt)"));
                    ElementKategori.elementkategoriindex.Add("00.00", "(ikke valgt)");
                    ElementKategori.elementkategoricount.Add("00.00", 1);
                }

                // Last konstruksjoner
                HvaSkjer = "innlasting av konstruksjoner";
                // Must follow the configuration load. LagKonstruksjoner looks up the "Rw" unit in
                // Signal.InModKonfig.konfig, and with TilNyFil true it also writes the nine
                // defaults to konstruk.dat through Import.
                Konstruksjoner.Clear();
                if (!HentKonstruksjoner(Konstruksjoner))
                    LagKonstruksjoner(Konstruksjoner, true);

                // Last kommuner
                HvaSkjer = "innlasting av kommuneliste";
                // The five municipality tables are static and are emptied before loading. The
                // fallback adds one county and one municipality numbered 0. The name key is stored
                // in upper case as "UKJENT", while the display name stays "Ukjent".
                Bygning.fylkeliste.Clear();
                Bygning.kommuneliste.Clear();
                Bygning.kommunenavn2nr.Clear();
                Bygning.kommunenr2navn.Clear();
                Bygning.kommuneindex.Clear();
                if (!HentKommuner(Bygning.fylkeliste, Bygning.kommuneliste, Bygning.kommunenavn2nr, Bygning.kommunenr2navn, Bygning.kommuneindex))
                {
                    Bygning.fylkeliste.Add(new FylkeStruct(0, "Ukjent"));
                    Bygning.kommuneliste.Add(new KommuneStruct(0, "Ukjent", 0, "Ukjent"));
                    Bygning.kommunenavn2nr.Add("UKJENT", 0);
                    Bygning.kommunenr2navn.Add(0, "Ukjent");
                    Bygning.kommuneindex.Add(0, 0);
                }

                // Last brukerdefinerte spekter
                HvaSkjer = "innlasting av brukerdefinerte støyspekter";
                // Previously loaded user spectra are removed first. The three lists returned by
                // HentBrukerspektra are parallel, so index ks picks the source name, tag and
                // values of one spectrum. The source name is compared in upper case, so "veg" goes
                // to the road lists. Names other than VEG, JERNBANE, FLY and ANNET are skipped
                // without a message.
                clsImport.TømBrukerSpekter();
                List<string> KldNavn = new List<string> ();
                List<string> SpektTag = new List<string> ();
                List<double[]> Spekt = new List<double[]>();
                if (HentBrukerspektra(KldNavn, SpektTag, Spekt)) 
                {
                    for (int ks = 0; ks < Spekt.Count; ks++)
                    {
                        switch (KldNavn[ks].ToUpper())
                        {
                            case "VEG":
                                clsImport.VegSpektTag.Add(SpektTag[ks]);
                                clsImport.VegSpektA.Add(Spekt[ks]);
                                break;
                            case "JERNBANE":
                                clsImport.JBSpektTag.Add(SpektTag[ks]);
                                clsImport.JBSpektA.Add(Spekt[ks]);
                                break;
                            case "FLY":
                                clsImport.FlySpektTag.Add(SpektTag[ks]);
                                clsImport.FlySpektA.Add(Spekt[ks]);
                                break;
                            case "ANNET":
                                clsImport.AnnetSpektTag.Add(SpektTag[ks]);
                                clsImport.AnnetSpektA.Add(Spekt[ks]);
                                break;
                        }
                    }
                }

                // Last bygningstyper
                HvaSkjer = "innlasting av byggtypeliste";
                // Same pattern as the municipalities: the static tables are emptied first. On
                // failure, a single type numbered 0 is added, with the upper-case name key
                // "UKJENT" and the list label "0 - Ukjent".
                Bygning.byggtypeliste.Clear();
                Bygning.byggtypenavn2nr.Clear();
                Bygning.byggtypenr2navn.Clear();
                Bygning.byggtypeindex.Clear();
                if (!HentByggtyper(Bygning.byggtypeliste, Bygning.byggtypenavn2nr, Bygning.byggtypenr2navn, Bygning.byggtypeindex))
                {
                    Bygning.byggtypeliste.Add(new ByggtypeStruct(0, "0 - Ukjent"));
                    Bygning.byggtypenavn2nr.Add("UKJENT", 0);
                    Bygning.byggtypenr2navn.Add(0, "Ukjent");
                    Bygning.byggtypeindex.Add(0, 0);
                }

                // Last koordinatsystemer
                HvaSkjer = "innlasting av koordinatsystemliste";
                // Each entry pairs a display name with a numeric code and a short tag. The first
                // entry, with code 0, is the "not chosen" choice. The batch matrikkel file import
                // later passes 25833, which is the code used here for the UTM zone 33 entry.
                clsCSys.AddCSystem(new clsCSys("(Ikke valgt)", 0, 2, "(None)"));
                clsCSys.AddCSystem(new clsCSys("Euref89 UTM Sone 32", 25832, 2, "UTM32"));
                clsCSys.AddCSystem(new clsCSys("Euref89 UTM Sone 33", 25833, 2, "UTM33"));
                clsCSys.AddCSystem(new clsCSys("Euref89 UTM Sone 35", 25835, 2, "UTM35"));
                clsCSys.AddCSystem(new clsCSys("ETRS89 lat/long", 4258, 2, "ETRS89"));

                // Evt. kjør i bakgrunnen
                if ((StartArgs != null) && (StartArgs.Length > 0))
                {
                    string filename = StartArgs[0];
                    HvaSkjer = "start av tråd for initiell prosessering";
                    lock (SignalLock)
                        Signal.StoppBatchIO.stoppSignal = enuStoppSignal.Stop;
                    SkjulTabell();
                    RunTaskXMLFile(filename, true);
                }
            }
            catch (Exception er)
            {
                // Startup errors are reported here and not rethrown, so the caller receives an
                // object even when loading stopped part way.
                MessageBox.Show("FATAL FEIL VED OPPSTART AV STØYBYGG (ved " + HvaSkjer + "):\n\n" + er.Message, "FATAL FEIL", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return;
        }

        /// <summary>
        /// Fires for any list change: add, remove, reset or item change. SlettAlt, SlettEierInfo
        /// and the batch completion handler reset the flag to false.
        /// </summary>
        private void Bygninger_ListChanged(object sender, ListChangedEventArgs e)
        {
            lock (SignalLock)
                Signal.InModStatus.BygningerErEndret = true;
            return;
        }

        /// <summary>
        /// Lightweight setup without GUI, Import, timer or list tracking. LagKonfigurasjon writes
        /// konfig.dat only when oppsett is non-null at the time it runs. Here the new Oppsett is
        /// assigned afterwards, so the file is written only if clsSignal already held settings.
        /// </summary>
        public clsInMod()
        {
            Database = new clsDatabase(Signal, Bygninger);
            Signal.InModKonfig.konfig = LagKonfigurasjon(true);
            Signal.InModKonfig.oppsett = new Oppsett();
            Signal.InModKonfig.oppsett.bruker.navn = "(Ukjent)";
        }

        /// <summary>
        /// The main table is refreshed first. Each child form is refreshed only while its field is
        /// non-null; ByggDetaljer_FormClosed and SkjulTabell clear their fields when those forms
        /// close. SubToo is passed on only to the units and rooms form.
        /// </summary>
        public void ReApplySettings(bool SubToo)
        {
            ApplySettings();
            if (ByggDetaljer != null)
                ByggDetaljer.ApplySettings();
            if (ByggGrafikk != null)
                ByggGrafikk.ApplySettings();
            if (ByggUteStoy != null)
                ByggUteStoy.ApplySettings();
            if (ByggBruksRom != null)
                ByggBruksRom.ApplySettings(SubToo);
            if (FeilMelding != null)
                FeilMelding.ApplySettings();
            if (Progresjon != null)
                Progresjon.ApplySettings();
        }
        /// <summary>
        /// The current situation and source are copied to the table before the table's own
        /// ApplySettings runs, so the refresh uses them. A null current value leaves the table's
        /// previous choice in place.
        /// </summary>
        public void ApplySettings()
        {
            if (CurrSit != null && ByggTabell != null)
                ByggTabell.currSituasjon = currSit;
            if (CurrKld != null && ByggTabell != null)
                ByggTabell.currKilde = currKld;
            if (ByggTabell != null)
                ByggTabell.ApplySettings();
        }

        /// <summary>
        /// Parameters travel to backwork_DoWork in a Hashtable under the keys "filename" and
        /// "commandline", which DoWork casts back to string and bool. If setup throws, the error is
        /// queued, StoppBatchIO is reset to Continue and the main window is restored from its
        /// minimised batch state.
        /// </summary>
        public void RunTaskXMLFile(string filename, bool runFromCommandLine)
        {
            try
            {
                System.Collections.Hashtable Params = new System.Collections.Hashtable();
                Params["filename"] = filename;
                Params["commandline"] = runFromCommandLine;

                backwork = new BackgroundWorker();
                backwork.DoWork += new DoWorkEventHandler(backwork_DoWork);
                backwork.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backwork_RunWorkerCompleted);
                backwork.RunWorkerAsync(Params);
            }
            catch (Exception er)
            {
                backwork.Dispose();
                lock (SignalLock)
                {
                    CU.SetError(Signal.ErrorQueue, er, "Feil ved oppretting av tråd for initiell prosessering", ModName);
                    Signal.StoppBatchIO.stoppSignal = enuStoppSignal.Continue;
                }
                Signal.InModKonfig.mdiParent.WindowState = FormWindowState.Normal;
            }
            return;
        }

        /// <summary>
        /// Loads one building with all its data from the database given by ConnString and opens the
        /// detail form on it. The call waits for the I/O gate and treats any error left in
        /// Signal.ErrorQueue as failure, showing all of them in one box. Those errors are removed
        /// from the queue, so the timer no longer forwards them. If the gate is already taken, the
        /// method returns at once after GetIOLock has queued its own error.
        /// </summary>
        public void VisSammendrag(Int64 ByggNummer, string ConnString, bool UseReducedSpectrum = false)
        {
            bool OK = true;
            string ByggNr;
            StringBuilder sb = new StringBuilder();

            try
            {
                ByggNr = ByggNummer.ToString();
                // GetIOLock sets StoppIO to Stop. The wait below ends only once another party sets
                // it back to Continue, since nothing in this method does. The wait blocks the
                // calling thread while polling.
                if ( !GetIOLock("Init", ModName, true) )
                    return;
                // Full width: the stored summaries (Sammendrag/SammendragK) are read only at Full
                Database.OnDbIO(enDbIO.ByggDB, ByggNr, enDatabredde.Full, enFletting.Irrelevant, -1, false, ConnString, "", false, UseReducedSpectrum);
                WaitForIOLockRelease();
                // Any entry present after the load counts as failure. Each entry is dequeued and
                // appended, followed by a newline, to the text shown to the user.
                if (Signal.ErrorQueue.Count > 0)
                {
                    OK = false;
                    while (Signal.ErrorQueue.Count > 0)
                    {
                        if (Signal.ErrorQueue.TryDequeue(out typError typErr))
                        {
                            sb.Append(typErr.ErrMsg);
                            sb.Append("\n");
                        }
                    }
                }
                if (!OK)
                {
                    MessageBox.Show("Innlesing av bygning '" + ByggNummer.ToString() + "' fra database med tilkoblingsstreng '" + ConnString + "' feilet:\n\n" + sb.ToString(), "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // The load itself can succeed with an empty list. A missing building is therefore
                // turned into an exception, which the catch below shows as a display error.
                if (Bygninger.Count == 0)
                    throw new Exception("Bygning med ID '" + ByggNummer.ToString() + "' ble ikke funnet i databasen");

                // The form is bound to the first building in the list. The FormClosed handler
                // clears ByggDetaljer, so later ReApplySettings calls skip the closed form.
                ByggDetaljer = new frmByggDetaljer(Signal, null, false, false, false);
                ByggDetaljer.FormClosed += new FormClosedEventHandler(ByggDetaljer_FormClosed);
                ByggDetaljer.bygningBindingSource.DataSource = Bygninger[0];
                // Situation index 0 is chosen below, so at least one situation must exist;
                // otherwise the created form is never shown.
                if (Signal.InModKonfig.konfig.situasjoner.Count == 0)
                    throw new Exception("Konfigurasjon inneholder ingen situasjoner");
                ByggDetaljer.valgtSituasjon = 0;
                ByggDetaljer.SettSituasjon += new dlgSettSituasjon(ByggDetaljer_SettSituasjon);
                ByggDetaljer.OppdaterSituasjon();
                ByggDetaljer.OppdaterFelter(UseReducedSpectrum);
                ByggDetaljer.Show();
            }
            catch (Exception er)
            {
                MessageBox.Show("Feil ved visning av sammendrag:\n\n" + er.Message, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clearing the field lets ReApplySettings and later VisSammendrag calls know that no
        /// detail form is open.
        /// </summary>
        private void ByggDetaljer_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (ByggDetaljer != null)
                ByggDetaljer = null;
        }

        /// <summary>
        /// Raised by the detail form when the user picks another situation. The combo index becomes
        /// valgtSituasjon. The fields are refreshed with the static UseReducedSpectrum, not with
        /// the value given to VisSammendrag.
        /// </summary>
        private void ByggDetaljer_SettSituasjon(Situasjon sit, int cmbidx)
        {
            ByggDetaljer.valgtSituasjon = cmbidx;
            ByggDetaljer.OppdaterSituasjon();
            ByggDetaljer.OppdaterFelter(UseReducedSpectrum);
        }

        /// <summary>
        /// No SynchronizingObject is set, so System.Timers.Timer raises Elapsed on a thread-pool
        /// thread. Errors and progress items are moved into local queues while SignalLock is held
        /// and forwarded after it is released, so form updates and subscriber calls never run under
        /// the lock. The condition tests the whole Progresses queue, so once any progress message
        /// has arrived, OnMessage is raised on every tick even when nothing new came in.
        /// </summary>
        private void MessTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                ConcurrentQueue<typError> tmpErrQueue = new ConcurrentQueue<typError>();
                ConcurrentQueue<typError> msgErrQueue = new ConcurrentQueue<typError>();
                Queue<typProgress> newProgQueue = new Queue<typProgress>();
                lock (SignalLock)
                {
                    // TransferTo hands the shared error entries to a local queue while the lock is
                    // held, so the forwarding below works on a fixed set.
                    Signal.ErrorQueue.TransferTo(tmpErrQueue);
                    while (Signal.MsgQueue.Count > 0)
                        newProgQueue.Enqueue(Signal.MsgQueue.Dequeue());
                }
                // Each new error goes to three places: the long-lived Errors history, the per-tick
                // queue given to OnMessage, and the error form if one is open.
                while (tmpErrQueue.TryDequeue(out typError typErr))
                {
                    Errors.Enqueue(typErr);
                    msgErrQueue.Enqueue(typErr);
                    if (FeilMelding != null)
                        FeilMelding.SetNewInfo(typErr);
                }
                while (newProgQueue.Count > 0)
                {
                    typProgress typProg = newProgQueue.Dequeue();
                    Progresses.Enqueue(typProg);
                    if (Progresjon != null)
                        Progresjon.SetNewInfo(typProg);
                }

                if (OnMessage != null)
                {
                    if ((msgErrQueue.Count > 0) || (Progresses.Count > 0))
                    {
                        try
                        {
                            OnMessage(msgErrQueue, Progresses);
                        }
                        catch { }
                    }
                }
                // Trimming runs after the subscribers were called. A tick can therefore deliver
                // slightly more than 1000 progress items, for example 1050 when 50 arrive on top
                // of 1000, before the oldest are dropped.
                Errors.Clear(1000);
                while (Progresses.Count > 1000) Progresses.Dequeue();
            }
            finally
            {
                // With AutoReset off, this restart in finally keeps the timer running even when
                // forwarding throws.
                MessTimer.Start();
            }
        }

        /// <summary>
        /// When called from a thread other than the one that owns the table form, the method
        /// re-invokes itself synchronously on that thread through Invoke. Close therefore runs on
        /// the UI thread. The field is cleared afterwards, making later calls do nothing.
        /// </summary>
        public void SkjulTabell()
        {
            if (ByggTabell != null)
            {
                if (ByggTabell.InvokeRequired)
                {
                    ByggTabell.Invoke(new MethodInvoker(SkjulTabell));
                }
                else
                {
                    ByggTabell.Close();
                    ByggTabell = null;
                }
            }
        }

        /// <summary>
        /// Resets the session. The buildings are cleared through clsImport, and the configuration
        /// is reloaded from file with the same default fallback as at startup. The changed flag and
        /// both stop signals are reset so a new import can take the I/O gate.
        /// </summary>
        public void SlettAlt()
        {
            clsImport.ClearBygninger(Bygninger);

            Signal.InModKonfig.konfig = new Konfigurasjon();
            if (!HentKonfigurasjon(ref Signal.InModKonfig.konfig, enFletting.NullstillErstatt))
                Signal.InModKonfig.konfig = LagKonfigurasjon(true);

            lock (SignalLock)
            {
                Signal.InModStatus.BygningerErEndret = false;
                Signal.StoppIO.stoppSignal = enuStoppSignal.Continue;
                Signal.StoppBatchIO.stoppSignal = enuStoppSignal.Continue;
            }
        }

        /// <summary>
        /// Like SlettAlt, but clears only owner information on the buildings. The configuration is
        /// kept, and both stop signals are still reset to Continue.
        /// </summary>
        public void SlettEierInfo()
        {
            clsImport.ClearEierInfo(Bygninger);

            lock (SignalLock)
            {
                Signal.InModStatus.BygningerErEndret = false;
                Signal.StoppIO.stoppSignal = enuStoppSignal.Continue;
                Signal.StoppBatchIO.stoppSignal = enuStoppSignal.Continue;
            }
        }

        public void RestartRefLink()
        {
            clsRefLink.Initiate(null, null);
        }
        public void StopRefLink()
        {
            clsRefLink.Terminate();
        }

        /// <summary>
        /// Tries the settings folder first and the program folder second. When only the program
        /// folder copy can be read, it is copied into the settings folder so the next start finds
        /// it there. File.Copy without the overwrite flag throws if that target already exists; the
        /// exception lands in the catch and the method returns false. The ref argument is replaced
        /// only when a file was read and no step threw, so on failure the caller keeps the object
        /// it passed in.
        /// </summary>
        public bool HentKonfigurasjon(ref Konfigurasjon konfig, enFletting fletting)
        {
            bool OK;
            string HvaSkjer = "";
            string Filnavn = "";
            string Filnavn2 = "";
            Konfigurasjon KonfigFraFil;

            try
            {
                Filnavn = Signal.InModKonfig.oppsett.GetPath("Konfig") + @"\konfig.dat";
                HvaSkjer = "fil '" + Filnavn + "'";
                if (!clsImport.LesKonfigurasjon(Filnavn, out KonfigFraFil))
                {
                    lock (SignalLock)
                        Signal.MsgQueue.Enqueue(new typProgress("Import konfig.", "Import av konfigurasjon fra '" + Filnavn + "' mislyktes", 0f, TimeSpan.Zero, false));

                    Filnavn2 = Application.StartupPath + @"\konfig.dat";
                    HvaSkjer = "fil '" + Filnavn2 + "'";
                    if (!clsImport.LesKonfigurasjon(Filnavn2, out KonfigFraFil))
                    {
                        lock (SignalLock)
                        {
                            Signal.MsgQueue.Enqueue(new typProgress("Import konfig.", "Import av standardkonfigurasjon fra '" + Filnavn2 + "' mislyktes", 0f, TimeSpan.Zero, false));
                            CU.SetError(Signal.ErrorQueue, ModName, "Kunne ikke importere konfigurasjon fra valgt katalog eller programkatalog", ModName);
                        }
                        return false;
                    }
                    HvaSkjer = "Kopierer fra '" + Filnavn2+ "' til '" + Filnavn + "'";
                    System.IO.File.Copy(Filnavn2, Filnavn);
                    lock (SignalLock)
                        Signal.MsgQueue.Enqueue(new typProgress("Import konfig.", "Har kopiert standardkonfigurasjon til valgt katalog ('" + Filnavn + "')", 0f, TimeSpan.Zero, false));
                }

                konfig = KonfigFraFil;
                lock (SignalLock)
                    Signal.MsgQueue.Enqueue(new typProgress("Import konfig.", "Import av konfigurasjon ferdig", 0f, TimeSpan.Zero, false));
                OK = true;
            }
            catch (Exception er)
            {
                lock (SignalLock)
                    CU.SetError(Signal.ErrorQueue, er, "Feil ved import av konfigurasjon (" + HvaSkjer + ")", ModName);
                OK = false;
            }
            return OK;
        }

        /// <summary>
        /// Builds the default configuration entirely in code: six situations numbered 0 to 5, three
        /// of which (the EU mapping situations) have ikkeInnestoy set, and ten sources numbered 0
        /// to 9. For source k, the selection parameter block has id 10k and the source parameter
        /// block has id 10k+1; Fly (k=2) gets 20 and 21. Parameter type ids 1001 and 1002 (evening
        /// and night share) appear in every source. Ids 9990, 9999 and 9980 are shared by the
        /// generic sources from Industri onwards.
        /// </summary>
        public Konfigurasjon LagKonfigurasjon(bool TilFil)
        {
            Konfigurasjon konfig;
            Situasjon sit;
            Kilde kld;

            konfig = new Konfigurasjon();
            sit = new Situasjon(0, "Basis", "Basis situasjon");
            konfig.situasjoner.Add(sit);
            sit = new Situasjon(1, "Tiltak 1", "Situasjon med tiltak 1");
            konfig.situasjoner.Add(sit);
            sit = new Situasjon(2, "Tiltak 2", "Situasjon med tiltak 2");
            konfig.situasjoner.Add(sit);
            sit = new Situasjon(3, "EU 2012", "Situasjon for EU-kartlegging 2012");
            sit.ikkeInnestoy = true;
            konfig.situasjoner.Add(sit);
            sit = new Situasjon(4, "EU 2017", "Situasjon for EU-kartlegging 2017");
            sit.ikkeInnestoy = true;
            konfig.situasjoner.Add(sit);
            sit = new Situasjon(5, "EU 2022", "Situasjon for EU-kartlegging 2022");
            sit.ikkeInnestoy = true;
            konfig.situasjoner.Add(sit);
            kld = new Kilde(0, "Veg", "");
            kld.kildeutvalgsparametre.id = 0;
            kld.kildeutvalgsparametre.navn = "Kildeutvalg_veg";
            kld.kildeutvalgsparametre.beskrivelse = "Parametere for å beskrive et kildeutvalg (for Veg)";
            // Road is the only source with nine source parameters. Its list ends with base-year
            // and forecast-year entries that have empty units.
            kld.kildeutvalgsparametre.parametertyper.Add(new Parametertype(0) { parameternavn = "Referanselenke", parameterbeskrivelse = "ID/Referanse til veglenke" });
            kld.kildeparametre.id = 1;
            kld.kildeparametre.navn = "Kilde_veg";
            kld.kildeparametre.beskrivelse = "Parametere for å beskrive en kilde (for Veg)";
            kld.kildeparametre.parametertyper.Add(new Parametertype(1000) { parameternavn = "ÅDT", parameterbeskrivelse = "Årsdøgntrafikk" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1001) { parameternavn = "Kveldandel", parameterbeskrivelse = "Andel på kveld", måleenhet = "%" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1002) { parameternavn = "Nattandel", parameterbeskrivelse = "Andel på natt", måleenhet = "%" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1003) { parameternavn = "Middelandel", parameterbeskrivelse = "Andel med middels tunge kjøretøy", måleenhet = "%" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1004) { parameternavn = "Tungandel", parameterbeskrivelse = "Andel med tunge kjøretøy", måleenhet = "%" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1005) { parameternavn = "Hastighet", parameterbeskrivelse = "Skiltet hastighet", måleenhet = "km/h" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1006) { parameternavn = "Dekketype", parameterbeskrivelse = "Type dekke på vegen" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1007) { parameternavn = "Grunnlagår", parameterbeskrivelse = "År for beregningsgrunnlag", måleenhet = "" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1008) { parameternavn = "Prognoseår", parameterbeskrivelse = "År som parameterverdier gjelder for", måleenhet = "" });
            konfig.kilder.Add(kld);
            kld = new Kilde(1, "Jernbane", "");
            kld.kildeutvalgsparametre.id = 10;
            kld.kildeutvalgsparametre.navn = "Kildeutvalg_jernbane";
            kld.kildeutvalgsparametre.beskrivelse = "Parametere for å beskrive et kildeutvalg (for Jernbane)";
            kld.kildeutvalgsparametre.parametertyper.Add(new Parametertype(1) { parameternavn = "Banenummer", parameterbeskrivelse = "ID til jernbanestrekning" });
            kld.kildeparametre.id = 11;
            kld.kildeparametre.navn = "Kilde_jernbane";
            kld.kildeparametre.beskrivelse = "Parametere for å beskrive en kilde (for Jernbane)";
            kld.kildeparametre.parametertyper.Add(new Parametertype(1100) { parameternavn = "Løpemeter", parameterbeskrivelse = "Antall togløpemeter per døgn", måleenhet = "m" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1001) { parameternavn = "Kveldandel", parameterbeskrivelse = "Andel på kveld", måleenhet = "%" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1002) { parameternavn = "Nattandel", parameterbeskrivelse = "Andel på natt", måleenhet = "%" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1101) { parameternavn = "Godsandel", parameterbeskrivelse = "Andel med godstog", måleenhet = "%" });
            konfig.kilder.Add(kld);
            kld = new Kilde(2, "Fly", "");
            kld.kildeutvalgsparametre.id = 20;
            kld.kildeutvalgsparametre.navn = "Kildeutvalg_fly";
            kld.kildeutvalgsparametre.beskrivelse = "Parametere for å beskrive et kildeutvalg (for Fly)";
            kld.kildeutvalgsparametre.parametertyper.Add(new Parametertype(2) { parameternavn = "FLTkode", parameterbeskrivelse = "Kategori flyging" });
            kld.kildeparametre.id = 21;
            kld.kildeparametre.navn = "Kilde_fly";
            kld.kildeparametre.beskrivelse = "Parametere for å beskrive en kilde (for Fly)";
            kld.kildeparametre.parametertyper.Add(new Parametertype(1200) { parameternavn = "Bevegelser", parameterbeskrivelse = "Antall operasjoner" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1001) { parameternavn = "Kveldandel", parameterbeskrivelse = "Andel på kveld", måleenhet = "%" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1002) { parameternavn = "Nattandel", parameterbeskrivelse = "Andel på natt", måleenhet = "%" });
            konfig.kilder.Add(kld);
            kld = new Kilde(3, "Industri", "");
            kld.kildeutvalgsparametre.id = 30;
            kld.kildeutvalgsparametre.navn = "Kildeutvalg_industri";
            kld.kildeutvalgsparametre.beskrivelse = "Parametere for å beskrive et kildeutvalg (for Industri)";
            kld.kildeutvalgsparametre.parametertyper.Add(new Parametertype(9) { parameternavn = "ReferanseID", parameterbeskrivelse = "Generell ID/referanse for kilden" });
            kld.kildeparametre.id = 31;
            kld.kildeparametre.navn = "Kilde_industri";
            kld.kildeparametre.beskrivelse = "Parametere for å beskrive en kilde (for Industri)";
            kld.kildeparametre.parametertyper.Add(new Parametertype(9990) { parameternavn = "Timer", parameterbeskrivelse = "Antall timer", måleenhet = "h" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(9999) { parameternavn = "Mengde", parameterbeskrivelse = "Generell mengde" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(9980) { parameternavn = "Type", parameterbeskrivelse = "Type kilde" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1001) { parameternavn = "Kveldandel", parameterbeskrivelse = "Andel på kveld", måleenhet = "%" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1002) { parameternavn = "Nattandel", parameterbeskrivelse = "Andel på natt", måleenhet = "%" });
            konfig.kilder.Add(kld);
            kld = new Kilde(4, "Havn/Terminal", "");
            kld.kildeutvalgsparametre.id = 40;
            kld.kildeutvalgsparametre.navn = "Kildeutvalg_terminal";
            kld.kildeutvalgsparametre.beskrivelse = "Parametere for å beskrive et kildeutvalg (for Terminal)";
            kld.kildeutvalgsparametre.parametertyper.Add(new Parametertype(9) { parameternavn = "ReferanseID", parameterbeskrivelse = "Generell ID/referanse for kilden" });
            kld.kildeparametre.id = 41;
            kld.kildeparametre.navn = "Kilde_terminal";
            kld.kildeparametre.beskrivelse = "Parametere for å beskrive en kilde (for Terminal)";
            kld.kildeparametre.parametertyper.Add(new Parametertype(9990) { parameternavn = "Timer", parameterbeskrivelse = "Antall timer", måleenhet = "h" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(9999) { parameternavn = "Mengde", parameterbeskrivelse = "Generell mengde" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(9980) { parameternavn = "Type", parameterbeskrivelse = "Type kilde" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1001) { parameternavn = "Kveldandel", parameterbeskrivelse = "Andel på kveld", måleenhet = "%" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1002) { parameternavn = "Nattandel", parameterbeskrivelse = "Andel på natt", måleenhet = "%" });
            konfig.kilder.Add(kld);
            kld = new Kilde(5, "Skytebane", "");
            kld.kildeutvalgsparametre.id = 50;
            kld.kildeutvalgsparametre.navn = "Kildeutvalg_skytebane";
            kld.kildeutvalgsparametre.beskrivelse = "Parametere for å beskrive et kildeutvalg (for Skytebane)";
            kld.kildeutvalgsparametre.parametertyper.Add(new Parametertype(9) { parameternavn = "ReferanseID", parameterbeskrivelse = "Generell ID/referanse for kilden" });
            kld.kildeparametre.id = 51;
            kld.kildeparametre.navn = "Kilde_skytebane";
            kld.kildeparametre.beskrivelse = "Parametere for å beskrive en kilde (for Skytebane)";
            kld.kildeparametre.parametertyper.Add(new Parametertype(1500) { parameternavn = "Skudd", parameterbeskrivelse = "Antall skudd" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(9990) { parameternavn = "Timer", parameterbeskrivelse = "Antall timer", måleenhet = "h" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(9999) { parameternavn = "Mengde", parameterbeskrivelse = "Generell mengde" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(9980) { parameternavn = "Type", parameterbeskrivelse = "Type kilde" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1001) { parameternavn = "Kveldandel", parameterbeskrivelse = "Andel på kveld", måleenhet = "%" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1002) { parameternavn = "Nattandel", parameterbeskrivelse = "Andel på natt", måleenhet = "%" });
            konfig.kilder.Add(kld);
            kld = new Kilde(6, "Motorsport", "");
            kld.kildeutvalgsparametre.id = 60;
            kld.kildeutvalgsparametre.navn = "Kildeutvalg_motorsport";
            kld.kildeutvalgsparametre.beskrivelse = "Parametere for å beskrive et kildeutvalg (for Motorsport)";
            kld.kildeutvalgsparametre.parametertyper.Add(new Parametertype(9) { parameternavn = "ReferanseID", parameterbeskrivelse = "Generell ID/referanse for kilden" });
            kld.kildeparametre.id = 61;
            kld.kildeparametre.navn = "Kilde_motorsport";
            kld.kildeparametre.beskrivelse = "Parametere for å beskrive en kilde (for Motorsport)";
            kld.kildeparametre.parametertyper.Add(new Parametertype(9990) { parameternavn = "Timer", parameterbeskrivelse = "Antall timer", måleenhet = "h" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(9999) { parameternavn = "Mengde", parameterbeskrivelse = "Generell mengde" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(9980) { parameternavn = "Type", parameterbeskrivelse = "Type kilde" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1001) { parameternavn = "Kveldandel", parameterbeskrivelse = "Andel på kveld", måleenhet = "%" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1002) { parameternavn = "Nattandel", parameterbeskrivelse = "Andel på natt", måleenhet = "%" });
            konfig.kilder.Add(kld);
            kld = new Kilde(7, "Vindturbin", "");
            kld.kildeutvalgsparametre.id = 70;
            kld.kildeutvalgsparametre.navn = "Kildeutvalg_vindturbin";
            kld.kildeutvalgsparametre.beskrivelse = "Parametere for å beskrive et kildeutvalg (for Vindturbin)";
            kld.kildeutvalgsparametre.parametertyper.Add(new Parametertype(9) { parameternavn = "ReferanseID", parameterbeskrivelse = "Generell ID/referanse for kilden" });
            kld.kildeparametre.id = 71;
            kld.kildeparametre.navn = "Kilde_vindturbin";
            kld.kildeparametre.beskrivelse = "Parametere for å beskrive en kilde (for Vindturbin)";
            kld.kildeparametre.parametertyper.Add(new Parametertype(9990) { parameternavn = "Timer", parameterbeskrivelse = "Antall timer", måleenhet = "h" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(9999) { parameternavn = "Mengde", parameterbeskrivelse = "Generell mengde" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(9980) { parameternavn = "Type", parameterbeskrivelse = "Type kilde" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1001) { parameternavn = "Kveldandel", parameterbeskrivelse = "Andel på kveld", måleenhet = "%" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1002) { parameternavn = "Nattandel", parameterbeskrivelse = "Andel på natt", måleenhet = "%" });
            konfig.kilder.Add(kld);
            kld = new Kilde(8, "Anlegg", "");
            kld.kildeutvalgsparametre.id = 80;
            kld.kildeutvalgsparametre.navn = "Kildeutvalg_anlegg";
            kld.kildeutvalgsparametre.beskrivelse = "Parametere for å beskrive et kildeutvalg (for Anlegg)";
            kld.kildeutvalgsparametre.parametertyper.Add(new Parametertype(9) { parameternavn = "ReferanseID", parameterbeskrivelse = "Generell ID/referanse for kilden" });
            kld.kildeparametre.id = 81;
            kld.kildeparametre.navn = "Kilde_anlegg";
            kld.kildeparametre.beskrivelse = "Parametere for å beskrive en kilde (for Anlegg)";
            kld.kildeparametre.parametertyper.Add(new Parametertype(9990) { parameternavn = "Timer", parameterbeskrivelse = "Antall timer", måleenhet = "h" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(9999) { parameternavn = "Mengde", parameterbeskrivelse = "Generell mengde" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(9980) { parameternavn = "Type", parameterbeskrivelse = "Type kilde" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1001) { parameternavn = "Kveldandel", parameterbeskrivelse = "Andel på kveld", måleenhet = "%" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1002) { parameternavn = "Nattandel", parameterbeskrivelse = "Andel på natt", måleenhet = "%" });
            konfig.kilder.Add(kld);

            kld = new Kilde(9, "Annet", "");
            kld.kildeutvalgsparametre.id = 90;
            kld.kildeutvalgsparametre.navn = "Kildeutvalg_annet";
            kld.kildeutvalgsparametre.beskrivelse = "Parametere for å beskrive et kildeutvalg (for Annet)";
            kld.kildeutvalgsparametre.parametertyper.Add(new Parametertype(9) { parameternavn = "ReferanseID", parameterbeskrivelse = "Generell ID/referanse for kilden" });
            kld.kildeparametre.id = 91;
            kld.kildeparametre.navn = "Kilde_annet";
            kld.kildeparametre.beskrivelse = "Parametere for å beskrive en kilde (for Annet)";
            kld.kildeparametre.parametertyper.Add(new Parametertype(9990) { parameternavn = "Timer", parameterbeskrivelse = "Antall timer", måleenhet = "h" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(9999) { parameternavn = "Mengde", parameterbeskrivelse = "Generell mengde" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(9980) { parameternavn = "Type", parameterbeskrivelse = "Type kilde" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1001) { parameternavn = "Kveldandel", parameterbeskrivelse = "Andel på kveld", måleenhet = "%" });
            kld.kildeparametre.parametertyper.Add(new Parametertype(1002) { parameternavn = "Nattandel", parameterbeskrivelse = "Andel på natt", måleenhet = "%" });
            konfig.kilder.Add(kld);

            // Called once, only after all ten sources are in the list.
            konfig.LagKildeSnarveier();

            // Other code looks these unit names up by name, for example FinnParameter("Rw") when
            // LagKonstruksjoner attaches a single-number level to each default construction.
            konfig.lovligeEnheterStøy.navn = "Støyenheter";
            konfig.lovligeEnheterStøy.beskrivelse = "Lovlige støyenheter";
            konfig.lovligeEnheterStøy.parametertyper.Add(new Parametertype(10000) { parameternavn = "Lden", parameterbeskrivelse = "A-veid ekvivalentnivå for dag-kveld-natt", måleenhet = "dBA" });
            konfig.lovligeEnheterStøy.parametertyper.Add(new Parametertype(10001) { parameternavn = "L5A", parameterbeskrivelse = "A-veid nivå som overskrides av 5% av hendelsene", måleenhet = "dBA" });
            konfig.lovligeEnheterStøy.parametertyper.Add(new Parametertype(10002) { parameternavn = "Lnight", parameterbeskrivelse = "A-veid ekvivalentnivå for natt", måleenhet = "dBA" });
            konfig.lovligeEnheterStøy.parametertyper.Add(new Parametertype(10003) { parameternavn = "Lmax,night", parameterbeskrivelse = "Maksimalt A-veid nivå på natt", måleenhet = "dBA" });
            konfig.lovligeEnheterStøy.parametertyper.Add(new Parametertype(10004) { parameternavn = "Lmax", parameterbeskrivelse = "Maksimalt A-veid nivå", måleenhet = "dBA" });
            konfig.lovligeEnheterStøy.parametertyper.Add(new Parametertype(10005) { parameternavn = "Leq", parameterbeskrivelse = "A-veid døgnekvivalentnivå", måleenhet = "dBA" });
            konfig.lovligeEnheterStøy.parametertyper.Add(new Parametertype(10006) { parameternavn = "NA45", parameterbeskrivelse = "Antall hendelser på natt med maksnivå over 45 dB" });

            konfig.lovligeEnheterStøy.parametertyper.Add(new Parametertype(10007) { parameternavn = "Rw", parameterbeskrivelse = "Veid lydreduksjonstall", måleenhet = "dB" });
            konfig.lovligeEnheterStøy.parametertyper.Add(new Parametertype(10008) { parameternavn = "RA", parameterbeskrivelse = "Lydreduksjonstall for vegtrafikk", måleenhet = "dB" });

            // The parameternavn values of these measures are the exact strings that HarTT searches
            // for in the SSB report. Of the eleven, only Uteplass has no column there.
            konfig.lovligeTiltak.navn = "Tiltak";
            konfig.lovligeTiltak.beskrivelse = "Lovlige tiltak, utendørs og innendørs";
            konfig.lovligeTiltak.parametertyper.Add(new Parametertype(11000) { parameternavn = "IsolUte", parameterbeskrivelse = "Etterisolering utvendig", måleenhet = "" });
            konfig.lovligeTiltak.parametertyper.Add(new Parametertype(11001) { parameternavn = "IsolInne", parameterbeskrivelse = "Etterisolering innvendig", måleenhet = "" });
            konfig.lovligeTiltak.parametertyper.Add(new Parametertype(11002) { parameternavn = "Vindu", parameterbeskrivelse = "Skifte vindu", måleenhet = "" });
            konfig.lovligeTiltak.parametertyper.Add(new Parametertype(11003) { parameternavn = "Ventil", parameterbeskrivelse = "Skifte ventil", måleenhet = "" });
            konfig.lovligeTiltak.parametertyper.Add(new Parametertype(11004) { parameternavn = "BalVent", parameterbeskrivelse = "Balansert ventilasjon", måleenhet = "" });
            konfig.lovligeTiltak.parametertyper.Add(new Parametertype(11005) { parameternavn = "LokSkjerm", parameterbeskrivelse = "Lokal støyskjerm", måleenhet = "" });
            konfig.lovligeTiltak.parametertyper.Add(new Parametertype(11006) { parameternavn = "VegSkjerm", parameterbeskrivelse = "Støyskjerm ved veg", måleenhet = "" });
            konfig.lovligeTiltak.parametertyper.Add(new Parametertype(11007) { parameternavn = "Voll", parameterbeskrivelse = "Voll", måleenhet = "" });
            konfig.lovligeTiltak.parametertyper.Add(new Parametertype(11008) { parameternavn = "TrafReg", parameterbeskrivelse = "Trafikkregulering", måleenhet = "" });
            konfig.lovligeTiltak.parametertyper.Add(new Parametertype(11009) { parameternavn = "Vegdekke", parameterbeskrivelse = "Støysvakt vegdekke", måleenhet = "" });
            konfig.lovligeTiltak.parametertyper.Add(new Parametertype(11010) { parameternavn = "Uteplass", parameterbeskrivelse = "Uteplass", måleenhet = "" });

            // Full is the widest data width. The batch worker compares a building file's
            // databredde with the requested width and lowers the request when the file holds less.
            konfig.databredde = enDatabredde.Full;

            // The default is written to disk only when TilFil is set and settings exist to supply
            // the "Konfig" path.
            if ( TilFil && (Signal.InModKonfig.oppsett != null) )
                clsImport.SkrivKonfigurasjon(Signal.InModKonfig.oppsett.GetPath("Konfig") + @"\konfig.dat", konfig, "Fil eksport", Signal);

            return konfig;
        }

        /// <summary>
        /// Same two-step lookup as HentKonfigurasjon: settings folder first, program folder second,
        /// and the program copy is placed in the settings folder after a successful read. The
        /// fourth argument to HentKonstruksjonerFraFil is true for the settings file and false for
        /// the program copy. On failure the constructor calls LagKonstruksjoner, which clears the
        /// list before filling it.
        /// </summary>
        public bool HentKonstruksjoner(SBindingList <Bygningselement> konslist)
        {
            bool OK;
            string HvaSkjer = "";
            string Filnavn = "";
            string Filnavn2 = "";

            try
            {
                Filnavn = Signal.InModKonfig.oppsett.GetPath("Konstruk") + @"\konstruk.dat";
                HvaSkjer = "fil '" + Filnavn + "'";
                if (!clsImport.HentKonstruksjonerFraFil(Filnavn, konslist, Signal, true))
                {
                    lock (SignalLock)
                        Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av konstruksjoner fra '" + Filnavn + "' mislyktes", 0f, TimeSpan.Zero, false));

                    Filnavn2 = Application.StartupPath + @"\konstruk.dat";
                    HvaSkjer = "fil '" + Filnavn2 + "'";
                    if (!clsImport.HentKonstruksjonerFraFil(Filnavn2, konslist, Signal, false))
                    {
                        lock (SignalLock)
                        {
                            Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av standardkonstruksjoner fra '" + Filnavn2 + "' mislyktes", 0f, TimeSpan.Zero, false));
                            CU.SetError(Signal.ErrorQueue, ModName, "Kunne ikke importere konstruksjoner fra valgt katalog eller programkatalog", ModName);
                        }
                        return false;
                    }
                    HvaSkjer = "Kopierer fra '" + Filnavn2 + "' til '" + Filnavn + "'";
                    System.IO.File.Copy(Filnavn2, Filnavn);
                    lock (SignalLock)
                        Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Har kopiert standardkonstruksjoner til valgt katalog ('" + Filnavn + "')", 0f, TimeSpan.Zero, false));
                }

                lock (SignalLock)
                    Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av konstruksjoner ferdig", 0f, TimeSpan.Zero, false));
                OK = true;
            }
            catch (Exception er)
            {
                lock (SignalLock)
                    CU.SetError(Signal.ErrorQueue, er, "Feil ved import av konstruksjoner (" + HvaSkjer + ")", ModName);
                OK = false;
            }
            return OK;
        }

        /// <summary>
        /// Builds nine default constructions from parallel tables. Row n of SpektDaata, StøyIndeks,
        /// Kategori, Navn and BeskM all describe the same element, so every table must have at
        /// least as many rows as Navn. Each element gets new Guid ids for itself, its spectrum and
        /// its level. It also gets a konstruksjonsId of "VS_" plus its short name, one R spectrum
        /// of 27 values and one level in the "Rw" unit. Row 0 becomes "VS_Lett vegg" in category
        /// "04.08" with value 37.0.
        /// </summary>
        private void LagKonstruksjoner(SBindingList<Bygningselement> konslist, bool TilNyFil)
        {
            // Each row holds 27 values, matching the 27-element Frekv buffer that the loop fills
            // column by column before calling setSpekterverdier.
            double[,] SpektDaata =
            {
                { 999.0, 999.0, 999.0, 999.0, 999.0, 999.0, 20.5, 21.1, 23.8, 28.3, 29.5, 31.3, 30.7, 31.0, 32.6,  34.8,  36.2,  37.7,  40.1,  43.0,  44.0,  43.0,  999.0, 999.0, 999.0, 999.0, 999.0 },
                { 999.0, 999.0, 999.0, 999.0, 999.0, 999.0, 41.7, 39.9, 42.1, 42.0, 45.1, 47.8, 49.3, 50.8, 53.9,  54.4,  57.3,  59.6,  61.1,  62.4,  63.1,  64.4,  999.0, 999.0, 999.0, 999.0, 999.0 },
                { 999.0, 999.0, 999.0, 19.5, 17.0, 23.0, 28.5, 35.8, 37.7, 37.7, 36.0, 40.2, 42.2,  44.2,  46.8,  48.3,  51.1,  54.1,  57.0,  58.2,  57.4,  55.8,  58.6,  62.0,  999.0, 999.0, 999.0 },
                { 999.0, 999.0, 999.0, 999.0, 999.0, 999.0, 21.2, 20.8, 23.5, 22.4, 22.2, 23.4, 24.0,  25.0,  25.0,  25.0,  25.0,  25.0,  25.0,  25.0,  25.0,  24.0,  999.0, 999.0, 999.0, 999.0, 999.0 },
                { 999.0, 999.0, 999.0, 999.0, 999.0, 999.0, 20.0, 17.0, 19.0, 21.0, 24.6, 28.2, 30.6,  32.0,  33.0,  34.0,  34.0,  35.0,  36.0,  35.0,  35.0,  32.0,  999.0, 999.0, 999.0, 999.0, 999.0 },
                { 999.0, 999.0, 999.0, 999.0, 999.0, 999.0, 23.0, 23.4, 26.0, 30.0, 33.8, 37.1, 38.0,  40.0,  39.5,  38.4,  37.9,  37.9,  39.8,  40.9,  43.0,  44.1,  999.0, 999.0, 999.0, 999.0, 999.0 },
                { 999.0, 999.0, 999.0, 999.0, 999.0, 999.0, 30.0, 33.0, 34.0, 33.3, 35.3, 38.5, 40.5,  41.9,  43.3,  46.0,  48.0,  48.0,  49.0,  50.0,  51.0,  51.0,  999.0, 999.0, 999.0, 999.0, 999.0 },
                { 999.0, 999.0, 999.0, 32.4, 27.9, 32.5, 32.9, 33.4, 34.8, 34.9, 33.2, 30.7, 29.3, 29.4,  29.6,  27.2,  27.8,  28.4,  29.5,  29.8,  29.6,  30.6,  32.4,  32.1,  999.0, 999.0, 999.0 },
                { 999.0, 999.0, 999.0, 32.8, 29.3, 36.2, 36.7, 36.1, 37.0, 36.6, 37.7, 37.0, 39.3, 39.9,  38.9,  37.5,  39.2,  39.2,  40.6,  40.5,  39.4,  41.4,  44.5,  42.9,  999.0, 999.0, 999.0 },
            };
            // One single-number value per construction row, stored as a level in the
            // configuration's "Rw" unit.
            double[] StøyIndeks = { 37.0, 55.0, 49.0, 25.0, 33.0, 40.0, 46.0, 29.0, 40.0 };
            string[] Kategori =
            {
                "04.08",
                "04.08",
                "04.08",
                "03.10",
                "03.10",
                "03.10",
                "03.10",
                "02.05",
                "02.05"
            };
            string[] Navn =
            {
                "Lett vegg",
                "Tung vegg",
                "Lett, lydisolert vegg",
                "Enkeltvindu",
                "Dobbeltvindu",
                "Standard lydvindu",
                "Spesial lydvindu",
                "Ytterveggventil åpen",
                "Ytterveggventil lukket"
            };
            string[] BeskM =
            {
                "Hovedmaterialet i veggen er tre eller lette plater",
                "Hovedmaterialet i veggen er mur, betong, lettbetong, o.l.",
                "Hovedmaterialet i veggen er tre eller lette plater, men med særskilt lydisolering mot støy. For boliger som har fått veggforsterkning eller nybygg med særskilt lydisolert vegg",
                "Ett-lags glass med Rw+Ctr= 22 dB (enkel rute 3 mm)",
                "Koblet vindu, vindu med forseglet isolerglass, eller vindu med separat ramme (inn- og utadslående). Rw+Ctr=25 dB",
                "For boliger som har fått vindusforsterkning, eller med særskilt lydisolert vindu. Rw+Ctr=35 dB",
                "For boliger som har fått vindusforsterkning, eller med særskilt lydisolert vindu. Rw+Ctr=37 dB",
                "Vanlige udempede lufteventiler for vegg og spalteventiler i vinduskarm. Middel klaffluke og spaltventil ev. justert, åpen",
                "Vanlige udempede lufteventiler for vegg og spalteventiler i vinduskarm. Middel klaffluke og spaltventil ev. justert, lukket"
            };
            string sKildeRef = "Byggforsk";
            // Every default construction gets the same origin text and the same fixed reference
            // date, parsed from this literal.
            DateTime dtKildeRef = DateTime.Parse("2010-1-1 00:00:00");

            Bygningselement konstr;
            Spekter spekt;
            Støynivå StøyN;
            double[] Frekv = new double[27];
            Guid id;

            // The list is emptied first, so any content left from a failed file load is replaced
            // by the nine defaults.
            konslist.Clear();

            for (int n = 0; n < Navn.Length; n++)
            {
                id = Guid.NewGuid();
                konstr = new Bygningselement(id.ToByteArray(), Kategori[n]);
                konslist.Add(konstr);
                konstr.konstruksjonsId = "VS_" + Navn[n];
                konstr.opprinnelse = sKildeRef;
                konstr.dato = dtKildeRef;
                konstr.beskrivelse = BeskM[n];
                konstr.kortnavn = Navn[n];
                id = Guid.NewGuid();
                spekt = new Spekter(id.ToByteArray(), enSpektertype.R);
                for (int f = 0; f < 27; f++)
                    Frekv[f] = SpektDaata[n, f];
                spekt.setSpekterverdier(Frekv, true);
                konstr.lydisolering.spekter.Add(spekt);
                id = Guid.NewGuid();
                // FinnParameter("Rw") needs Signal.InModKonfig.konfig to be loaded, which is why
                // the constructor loads the configuration before the constructions.
                StøyN = new Støynivå(id.ToByteArray(), StøyIndeks[n], Signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("Rw"));
                konstr.lydisolering.nivå.Add(StøyN);
            }

            // Writing konstruk.dat goes through the I/O gate like any other import or export. If
            // the gate is busy, the method returns with the nine elements in memory but no file
            // written, and GetIOLock has queued an error.
            if (TilNyFil)
            {
                if ( !GetIOLock("Fil Eksport (konstruksjoner)", ModName, true) )
                    return;
                Import.OnImport(enImpSource.TIL_KonstrFil, enFletting.Irrelevant, enDatabredde.Irrelevant, Signal.InModKonfig.oppsett.GetPath("Konstruk") + @"\konstruk.dat", "", -1, -1, false);
                WaitForIOLockRelease();
            }
        }

        /// <summary>
        /// Wraps the file reader so the caller sees all or nothing. On a false result or any
        /// exception, the finally block empties all three collections, and the constructor then
        /// adds its single fallback entry. The file name is fixed as elementkategorier.txt inside
        /// the "Elemkat" folder.
        /// </summary>
        public bool HentElemKategorier(System.Collections.Generic.List<ElementKategoriStruct> Kategorier,
                            System.Collections.Generic.Dictionary<string, string> KategoriIndex,
                            System.Collections.Generic.Dictionary<string, int> KategoriCount)
        {
            bool OK = false;
            string Filnavn = "";
            try
            {
                Filnavn = Signal.InModKonfig.oppsett.GetPath("Elemkat") + @"\elementkategorier.txt";
                OK = clsImport.HentElementkategorierFraFil(Filnavn, Kategorier, KategoriIndex, KategoriCount, Signal);
                if (OK)
                {
                    lock (SignalLock)
                        Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av elementkategorier ferdig", 0f, TimeSpan.Zero, false));
                }
            }
            catch (Exception er)
            {
                lock (SignalLock)
                    CU.SetError(Signal.ErrorQueue, er, "Feil ved import av elementkategorier fra '" + Filnavn + "'", ModName);
                OK = false;
            }
            finally
            {
                if (!OK)
                {
                    Kategorier.Clear();
                    KategoriIndex.Clear();
                    KategoriCount.Clear();
                }
            }
            return OK;
        }

        /// <summary>
        /// Same all-or-nothing wrapper for kommuner.txt in the "Kommune" folder. On failure all
        /// five tables are cleared together, so the name, number and index lookups never disagree.
        /// </summary>
        public bool HentKommuner(System.Collections.Generic.List<FylkeStruct> Fylker,
                            System.Collections.Generic.List<KommuneStruct> Kommuner,
                            System.Collections.Generic.Dictionary<string, int> KommuneNavn2Num,
                            System.Collections.Generic.Dictionary<int, string> KommuneNum2Navn,
                            System.Collections.Generic.Dictionary<int, int> KommuneIdx)
        {
            bool OK = false;
            string Filnavn = "";
            try
            {
                Filnavn = Signal.InModKonfig.oppsett.GetPath("Kommune") + @"\kommuner.txt";
                OK = clsImport.HentKommunerFraFil(Filnavn, Fylker, Kommuner, KommuneNavn2Num, KommuneNum2Navn, KommuneIdx, Signal);
                if (OK)
                {
                    lock (SignalLock)
                        Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av kommuner ferdig", 0f, TimeSpan.Zero, false));
                }
            }
            catch (Exception er)
            {
                lock (SignalLock)
                    CU.SetError(Signal.ErrorQueue, er, "Feil ved import av kommuner fra '" + Filnavn + "'", ModName);
                OK = false;
            }
            finally
            {
                if (!OK)
                {
                    Fylker.Clear();
                    Kommuner.Clear();
                    KommuneNavn2Num.Clear();
                    KommuneNum2Navn.Clear();
                    KommuneIdx.Clear();
                }
            }
            return OK;
        }

        /// <summary>
        /// An empty or blank "Spekter" path means no user spectra and returns true. The finally
        /// block still runs with OK false at that moment and clears the three lists, which are
        /// empty anyway. Otherwise spekter.txt is read, and on any failure the three parallel lists
        /// are cleared together so index positions stay aligned.
        /// </summary>
        public bool HentBrukerspektra(
                List<string> Kildenavn,
                List<string> Tags,
                List<double[]> Spekter)
        {
            bool OK = false;
            string Filnavn = "";
            string Sti;
            try
            {
                Sti = Signal.InModKonfig.oppsett.GetPath("Spekter");
                if (Sti.Trim().Length == 0)
                    return true;

                Filnavn = Sti + @"\spekter.txt";
                OK = clsImport.HentSpekterFraFil(Filnavn, Kildenavn, Tags, Spekter, Signal);
                if (OK)
                {
                    lock (SignalLock)
                        Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av spekter ferdig", 0f, TimeSpan.Zero, false));
                }
            }
            catch (Exception er)
            {
                lock (SignalLock)
                    CU.SetError(Signal.ErrorQueue, er, "Feil ved import av spekter fra '" + Filnavn + "'", ModName);
                OK = false;
            }
            finally
            {
                if (!OK)
                {
                    Kildenavn.Clear();
                    Tags.Clear();
                    Spekter.Clear();
                }
            }
            return OK;
        }


        /// <summary>
        /// Same all-or-nothing wrapper for byggtyper.txt in the "Byggtype" folder. On failure the
        /// four tables are cleared together.
        /// </summary>
        public bool HentByggtyper(System.Collections.Generic.List<ByggtypeStruct> Byggtyper,
                        System.Collections.Generic.Dictionary<string, int> ByggtypeNavn2Num,
                        System.Collections.Generic.Dictionary<int, string> ByggtypeNr2Navn,
                        System.Collections.Generic.Dictionary<int, int> ByggtypeIdx)
        {
            bool OK = false;
            string Filnavn = "";
            try
            {
                Filnavn = Signal.InModKonfig.oppsett.GetPath("Byggtype") + @"\byggtyper.txt";
                OK = clsImport.HentByggtyperFraFil(Filnavn, Byggtyper, ByggtypeNavn2Num, ByggtypeNr2Navn, ByggtypeIdx, Signal);
                if (OK)
                {
                    lock (SignalLock)
                        Signal.MsgQueue.Enqueue(new typProgress("Fil Import", "Import av byggtyper ferdig", 0f, TimeSpan.Zero, false));
                }
            }
            catch (Exception er)
            {
                lock (SignalLock)
                    CU.SetError(Signal.ErrorQueue, er, "Feil ved import av byggtyper fra '" + Filnavn + "'", ModName);
                OK = false;
            }
            finally
            {
                if (!OK)
                {
                    Byggtyper.Clear();
                    ByggtypeNavn2Num.Clear();
                    ByggtypeNr2Navn.Clear();
                    ByggtypeIdx.Clear();
                }
            }
            return OK;
        }

        /// <summary>
        /// Reports whether the I/O gate is taken. Any StoppIO value other than Continue, including
        /// Abort, counts as busy.
        /// </summary>
        public bool CheckIOLock()
        {
            bool Status;
            lock (clsInMod.SignalLock)
            {
                Status = (Signal.StoppIO.stoppSignal != enuStoppSignal.Continue);
            }
            return Status;
        }

        /// <summary>
        /// Test and set happen inside one lock, so two threads cannot both take the gate. A busy
        /// gate returns false and, when FlagError is set, queues an error naming What and Modul;
        /// the caller must then not start I/O. On success StoppIO stays at Stop until another party
        /// sets it back to Continue.
        /// </summary>
        public bool GetIOLock(string What, string Modul, bool FlagError = true)
        {
            lock (clsInMod.SignalLock)
            {
                if (Signal.StoppIO.stoppSignal != enuStoppSignal.Continue)
                {
                    if (FlagError)
                        CU.SetError(Signal.ErrorQueue, What, "En import/eksport pågår allerede", Modul);
                    return false;
                }
                Signal.StoppIO.stoppSignal = enuStoppSignal.Stop;
            }
            return true;
        }

        /// <summary>
        /// Polls StoppIO every 100 ms with no time limit, blocking the calling thread. The sleep
        /// follows each check, so even a gate that is already released costs one 100 ms pause. The
        /// loop keeps waiting while the value is Abort, because only Continue ends it.
        /// </summary>
        public void WaitForIOLockRelease()
        {
            bool Run = true;
            while (Run)
            {
                lock (clsInMod.SignalLock)
                {
                    Run = (Signal.StoppIO.stoppSignal != enuStoppSignal.Continue);
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Runs an XML job on the worker thread. After parsing the job file, it collects the ids of
        /// the buildings to handle and processes them in batches. Each batch runs the chosen
        /// database-only update, or loads its buildings and applies the situation copy,
        /// description, matrikkel and report steps. It then raises change notifications when needed
        /// and saves to the database and file. A failed batch is retried from the same start with
        /// half the batch size. A status file next to the job records the outcome.
        /// </summary>
        public void backwork_DoWork(object sender, DoWorkEventArgs e)
        {
            bool KommandoLinje, LesFil, SkrivFil, LesDB, DBImport, KunKopi, OppdSammendrag, OppdLVtilHiFP, OppdKoord, SkrivDB, OpprettDB, IgnorerTidsstempel, LukkHvisOK;
            bool OK = true;
            bool Avbrutt = false;
            bool ListeGitt, Beregn;
            string FilLesNavn, FilSkrivNavn, ConnStrLes, ConnStrSkriv, Where, RappType, RappFormat, RappNavn, RappMal, MatrFil;
            string IDListe = "";
            string FraSit;
            Dictionary<string, List<string>> SitKopi;
            Dictionary<string, string> SitBeskr;
            List<string> DBSitSlett;
            List<Int64> ByggListe;
            List<Int64> ByggIDer = null;
            typBBox Boks;
            enFletting Fletting;
            enDatabredde Bredde;
            enDBSystem DBSystem = enDBSystem.Unknown;
            Hashtable Resultat = new Hashtable();
            List<Hashtable> Rapporter;
            Situasjon FraSituasjon, TilSituasjon, RappSit;
            Kilde RappKld;
            Konfigurasjon FilKonfig;
            FileStream FilStrøm = null;
            BinaryWriter Skriver = null;
            StringBuilder sb;
            int AntallBygg = 0;
            int AntallSkrevet = 0;
            int AntallSkrevetFør = 0;
            int i, BatchNr;
            int BatchStart = 0;
            int BatchStørrelse = 0;
            int BatchSlutt = 0;
            int Tidsstempel, BatchOK, MatrFlagg;
            long FilStart = 0;
            long FilPosFør = 0;
            string InitFil, StatusFil;
            string DBFil = "";
            string DBBackup = "";
            StreamWriter sw = null;
            ConcurrentQueue<typError> TmpErr = new ConcurrentQueue<typError>();
            int Teller = 0;

            try
            {
                // The shared list is emptied before anything else, so the job starts with no
                // buildings. ClearBygninger is called on the bygninger property, which is the same
                // list as the field.
                clsImport.ClearBygninger(bygninger);
                Hashtable Params = (Hashtable)e.Argument;
                InitFil = (string)Params["filename"];
                KommandoLinje = (bool)Params["commandline"];
                // "mini" carries the command-line flag to the completion handler, which minimises
                // the main window again when it is true.
                Resultat["mini"] = KommandoLinje;
                // The status file is written next to the job file. Example: "C:\jobs\run.xml"
                // gives "C:\jobs\initstatus.txt". A name with no backslash gives
                // ".\initstatus.txt" in the current directory. Any old status file is deleted
                // first, so its presence reflects only this run. A '/' separates too (Mono).
                int SkillePos = InitFil.LastIndexOfAny(new char[] { '\\', '/' });
                StatusFil = (SkillePos >= 0 ? InitFil.Substring(0, SkillePos) : ".") + @"\initstatus.txt";
                lock (SignalLock)
                    CU.DeleteAnyFile(StatusFil, Signal.ErrorQueue, ModName);
                // Opened with append false and AutoFlush on, so each status line reaches the disk
                // as soon as it is written.
                sw = new StreamWriter(StatusFil, false, Encoding.Default);
                sw.AutoFlush = true;

                // On a parse error, ProcessXMLFile returns false, and every later step guarded by
                // OK is skipped. The run then ends with the error status line.
                OK = ProcessXMLFile(InitFil, Signal.ErrorQueue, out LesFil, out FilLesNavn, out LesDB, out DBImport, out ByggListe, out Boks, out Where, out Bredde, out ConnStrLes,
                    out SitKopi, out SitBeskr, out KunKopi, out OppdSammendrag, out OppdLVtilHiFP, out OppdKoord, out Rapporter, out MatrFil,
                    out MatrFlagg,
                    out SkrivFil, out FilSkrivNavn, out SkrivDB, out OpprettDB, out IgnorerTidsstempel, out Fletting, out DBSitSlett, out ConnStrSkriv, out LukkHvisOK);
                // The database helper's static starting batch size is raised to 1000 for the
                // summary and coordinate updates. The value is not set back at the end of the run.
                if (OppdSammendrag || OppdKoord)
                    clsDatabase.InitBatchSize = 1000;
                // Closing after success is honoured only for command-line runs, whatever the job
                // file says.
                Resultat["closeifok"] = KommandoLinje && LukkHvisOK;
                // Passed to the database helper as 1 when timestamps are ignored and -1 when they
                // are respected.
                Tidsstempel = IgnorerTidsstempel ? 1 : -1;

                if (OK)
                {
                    // A job must read from a file, read from a database or create tables. With
                    // none of these, the worker throws into the outer catch.
                    if (!(LesFil || LesDB || OpprettDB))
                        throw new Exception("Ingen datakilde er valgt");
                    if (SkrivDB)
                    {
                        // For an Access 2003 OleDB target, the database file name is resolved from
                        // the connection string, and a backup name is derived by appending
                        // "_backup". Both names are used by the batch loop and by the final
                        // restore.
                        DBSystem = clsDatabase.GetDBType(enDBInterfaceType.Unknown, ConnStrSkriv, out DBFil);
                        if (DBSystem == enDBSystem.Access_2003_OleDB)
                            DBBackup = CU.AppendToFileName(DBFil, "_backup");
                    }
                }

                // Opprett databasetabeller
                if (OK && OpprettDB)
                {
                    // Table creation needs the save connection string. An empty string or a failed
                    // creation ends the run through the outer catch.
                    if (ConnStrSkriv.Trim().Length == 0)
                        throw new Exception("Kan ikke opprette databasetabeller; Tilkoblingsstreng er tom");
                    OK = clsDatabase.OpprettDBTabeller(Signal, ConnStrSkriv, 1);
                    if (!OK)
                        throw new Exception("Feil ved oppretting av databasetabeller");
                }

                // Finn bygningsnummer som skal behandles
                if (OK && (LesFil || LesDB))
                {
                    ByggIDer = new List<Int64>();
                    if (LesFil)
                    {
                        if (!File.Exists(FilLesNavn))
                            throw new Exception("Filen '" + FilLesNavn + "' finnes ikke");
                        OK = clsImport.BygningIDFraFil(FilLesNavn, ByggIDer, Signal, out FilKonfig);
                        if (!OK)
                            throw new Exception("Feil ved innlesing av bygningsnummer fra fil");
                        // Relies on the order of the enDatabredde values. When the file carries
                        // less data than requested, the requested width is lowered to the file's
                        // width and a warning is queued.
                        if (FilKonfig.databredde < Bredde)
                        {
                            Bredde = FilKonfig.databredde;
                            lock (SignalLock)
                                Signal.MsgQueue.Enqueue(new typProgress("Init", "ADVARSEL: Ønsket databredde støttes ikke av data i fil. Databredde settes til " + enBredde2Str(Bredde), 0f, TimeSpan.Zero, false));
                        }
                        // Joins the ids with commas, so 5, 7 and 9 give "5,7,9". Each batch later
                        // builds its own id list the same way.
                        sb = new StringBuilder();
                        for (i = 0; i < ByggIDer.Count; i++)
                        {
                            sb.Append(ByggIDer[i].ToString());
                            if (i < ByggIDer.Count - 1)
                                sb.Append(",");
                        }
                        IDListe = sb.ToString();
                    }
                    else if (LesDB)
                    {
                        // A where text is used as is. Without one, and without an id list, a
                        // bounding-box filter on Bygning.PosE and Bygning.PosN is built from the
                        // box. Otherwise the given id list is used directly. Only the first two
                        // cases query the database for the ids through HenteByggID.
                        if (Where.Length > 0)
                        {
                            IDListe = Where;
                            ListeGitt = false;
                        }
                        else if ((ByggListe == null) || (ByggListe.Count == 0))
                        {
                            IDListe = "Bygning.PosE >= " + Boks.Xlow.ToString() + " AND Bygning.PosE <= " + Boks.Xhigh.ToString() + " AND Bygning.PosN >= " + Boks.Ylow.ToString() + " AND Bygning.PosN <= " + Boks.Yhigh.ToString();
                            ListeGitt = false;
                        }
                        else
                        {
                            sb = new StringBuilder();
                            for (i = 0; i < ByggListe.Count; i++)
                            {
                                sb.Append(ByggListe[i].ToString());
                                if (i < ByggListe.Count - 1)
                                    sb.Append(",");
                            }
                            IDListe = sb.ToString();
                            ListeGitt = true;
                        }
                        if (ListeGitt)
                            ByggIDer = new List<Int64>(ByggListe);
                        else
                            OK = clsDatabase.HenteByggID(ByggIDer, IDListe, Signal, ConnStrLes);
                    }
                    // The first batch size is the smaller of the building count and InitBatchSize,
                    // and it is also stored in the shared CurrBatchSize. For example, 2500
                    // buildings with a starting size of 1000 give the ranges 0..999, 1000..1999
                    // and 2000..2499.
                    ByggListe = null;
                    AntallBygg = ByggIDer.Count;
                    BatchStart = 0;
                    if (AntallBygg > clsDatabase.InitBatchSize)
                        BatchStørrelse = clsDatabase.CurrBatchSize = clsDatabase.InitBatchSize;
                    else
                        BatchStørrelse = clsDatabase.CurrBatchSize = AntallBygg;
                }

                // The output file is opened once for the whole run. FilStart is kept for the final
                // close, and FilPosFør becomes the first rollback point.
                if (OK && SkrivFil)
                    OK = clsImport.BygningerTilFilÅpne(FilSkrivNavn, Signal.InModKonfig.konfig, Signal.ErrorQueue, out FilStrøm, out Skriver, out FilStart);
                if (OK && SkrivFil)
                    FilPosFør = FilStrøm.Position;

                // Behandle bygningene i grupper
                BatchNr = 0;
                AntallSkrevet = 0;
                BatchOK = 1;
                // BatchOK is 1 at the start, 0 after a failed batch, and grows by one after each
                // successful batch. After a failure the size is halved, never below MinBatchSize.
                // After two or more successes in a row it is doubled, never above InitBatchSize.
                // Trace starting at 1000 with a failure: the retry uses 500, and its success sets
                // BatchOK to 1. The next batch stays at 500; its success sets BatchOK to 2, and
                // the batch after that uses 1000.
                while (OK && (BatchStart < AntallBygg))
                {
                    // For Access targets, the database file is copied to the backup before a batch
                    // that follows a success. Before a retry the backup is copied back, so the
                    // retry starts from the file as it was before the failed batch.
                    if (SkrivDB && (DBSystem == enDBSystem.Access_2003_OleDB))
                    {
                        if (BatchOK >= 1)
                        {
                            lock (SignalLock)
                                Signal.MsgQueue.Enqueue(new typProgress("Init", "Tar sikkerhetskopi av destinasjonsdatabase", -999f, TimeSpan.Zero, false));
                            File.Copy(DBFil, DBBackup, true);
                        }
                        else
                        {
                            lock (SignalLock)
                                Signal.MsgQueue.Enqueue(new typProgress("Init", "Tar tilbake sikkerhetskopi av destinasjonsdatabase", -999f, TimeSpan.Zero, false));
                            File.Copy(DBBackup, DBFil, true);
                        }
                    }
                    if (BatchOK == 0)
                    {
                        clsDatabase.CurrBatchSize /= 2;
                        if (clsDatabase.CurrBatchSize < clsDatabase.MinBatchSize)
                            clsDatabase.CurrBatchSize = clsDatabase.MinBatchSize;
                        BatchStørrelse = clsDatabase.CurrBatchSize;
                    }
                    else if ((BatchOK > 1) && (clsDatabase.CurrBatchSize < clsDatabase.InitBatchSize))
                    {
                        clsDatabase.CurrBatchSize *= 2;
                        if (clsDatabase.CurrBatchSize > clsDatabase.InitBatchSize)
                            clsDatabase.CurrBatchSize = clsDatabase.InitBatchSize;
                        BatchStørrelse = clsDatabase.CurrBatchSize;
                    }
                    // The last index is clamped to the final building. Start 2000 with size 1000
                    // and 2500 buildings gives 2000..2499, and the loop ends once BatchStart
                    // reaches 3000.
                    BatchSlutt = BatchStart + BatchStørrelse - 1;
                    if (BatchSlutt >= AntallBygg)
                        BatchSlutt = AntallBygg - 1;

                    try
                    {
                        // Each building's notifications are cleared before the list is emptied,
                        // and a full garbage collection follows, so one batch's buildings are
                        // released before the next batch loads.
                        foreach (Bygning ByggUt in bygninger)
                            ByggUt.ClearNotify();
                        bygninger.Clear();
                        GC.Collect();

                        // The batch's ids are joined with commas. This string is the id list given
                        // to every database and import call of the batch.
                        sb = new StringBuilder();
                        for (i = BatchStart; i <= BatchSlutt; i++)
                        {
                            sb.Append(ByggIDer[i].ToString());
                            if (i < BatchSlutt)
                                sb.Append(",");
                        }
                        IDListe = sb.ToString();
                        BatchNr++;
                        lock (SignalLock)
                        {
                            Signal.MsgQueue.Enqueue(new typProgress("Init", "Behandler gruppe # " + BatchNr.ToString() + " [" + BatchStart.ToString() + ".." + BatchSlutt.ToString() + "]", 0f, TimeSpan.Zero, false));
                            // A break here leaves the batch loop, not only the try block, because
                            // break targets the enclosing while loop.
                            if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
                            {
                                Avbrutt = true;
                                OK = false;
                                break;
                            }
                        }

                        // Kopiering mellom databaser
                        if (KunKopi)
                        {
                            // Each step follows the same sequence: take the I/O gate, start the
                            // helper, wait until the gate is released, then check under the lock
                            // for Abort and for the IOError flag. If the gate cannot be taken, the
                            // worker returns at once, and the outer finally still records the
                            // current OK in the result. The copy, summary, sound-path and
                            // coordinate updates are independent flags; when several are set, they
                            // run in this order within one batch.
                            if (!GetIOLock("Init", ModName, true))
                                return;
                            Database.OnDbIO(enDbIO.ByggDB_COPY, IDListe, Bredde, enFletting.Irrelevant, -1, false, ConnStrLes, ConnStrSkriv, true, UseReducedSpectrum);
                            WaitForIOLockRelease();
                            lock (SignalLock)
                            {
                                if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
                                {
                                    Avbrutt = true;
                                    OK = false;
                                    break;
                                }
                                if (Signal.InModStatus.IOError)
                                    throw new Exception("Feil ved kopiering mellom databaser");
                            }
                        }

                        // Oppdatering av sammendrag
                        if (OppdSammendrag)
                        {
                            if (!GetIOLock("Init", ModName, true))
                                return;
                            Database.OnDbIO(enDbIO.ByggDB_UPD_SUMMARY, IDListe, Bredde, enFletting.Irrelevant, -1, false, ConnStrLes, ConnStrSkriv, true, UseReducedSpectrum);
                            WaitForIOLockRelease();
                            lock (SignalLock)
                            {
                                if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
                                {
                                    Avbrutt = true;
                                    OK = false;
                                    break;
                                }
                                if (Signal.InModStatus.IOError)
                                    throw new Exception("Feil ved oppdatering av Sammendrag*");
                            }
                        }

                        // Oppdatering av lydveger
                        if (OppdLVtilHiFP)
                        {
                            if (!GetIOLock("Init", ModName, true))
                                return;
                            Database.OnDbIO(enDbIO.ByggDB_UPD_LV_TO_HI_FP, IDListe, Bredde, enFletting.Irrelevant, -1, false, ConnStrLes, ConnStrSkriv, true, UseReducedSpectrum);
                            WaitForIOLockRelease();
                            lock (SignalLock)
                            {
                                if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
                                {
                                    Avbrutt = true;
                                    OK = false;
                                    break;
                                }
                                if (Signal.InModStatus.IOError)
                                    throw new Exception("Feil ved oppdatering av Lydveger");
                            }
                        }

                        // Oppdatering av koordinater
                        if (OppdKoord)
                        {
                            if (!GetIOLock("Init", ModName, true))
                                return;
                            // Coordinate updates use the Liste data width, whatever width the job
                            // asked for.
                            Database.OnDbIO(enDbIO.ByggDB_UPD_COORDS, IDListe, enDatabredde.Liste, enFletting.Irrelevant, -1, false, ConnStrLes, ConnStrSkriv, true, UseReducedSpectrum);
                            WaitForIOLockRelease();
                            lock (SignalLock)
                            {
                                if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
                                {
                                    Avbrutt = true;
                                    OK = false;
                                    break;
                                }
                                if (Signal.InModStatus.IOError)
                                    throw new Exception("Feil ved oppdatering av koordinater for Bygning*");
                            }
                        }

                        // Innlesing fra database
                        if (LesDB && !KunKopi && !OppdSammendrag && !OppdLVtilHiFP && !OppdKoord)
                        {
                            // The ordinary load runs only when none of the four database-only
                            // updates is set. With both database saving and import status, the
                            // existing buildings are first read from the target database, and the
                            // source is then merged in with the job's merge mode and timestamp
                            // rule. Otherwise the buildings are read directly from the source.
                            if (SkrivDB && DBImport)
                            {
                                if (!GetIOLock("Init", ModName, true))
                                    return;
                                Database.OnDbIO(enDbIO.ByggDB, IDListe, Bredde, enFletting.Irrelevant, -1, false, ConnStrSkriv, "", true, UseReducedSpectrum);
                                WaitForIOLockRelease();
                                lock (SignalLock)
                                {
                                    if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
                                    {
                                        Avbrutt = true;
                                        OK = false;
                                        break;
                                    }
                                    if (Signal.InModStatus.IOError)
                                        throw new Exception("Feil ved innlesing fra database");
                                }
                                // AlleBygg is true only when the where text is exactly "1=1" after
                                // trimming and no situations are to be copied.
                                bool AlleBygg = (Where.Trim() == "1=1") && (SitKopi.Count == 0);
                                if (!GetIOLock("Init", ModName, true))
                                    return;
                                Database.OnDbIO(enDbIO.ByggDB_IMP, IDListe, Bredde, Fletting, Tidsstempel, AlleBygg, ConnStrLes, "", true, UseReducedSpectrum);
                                WaitForIOLockRelease();
                                lock (SignalLock)
                                {
                                    if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
                                    {
                                        Avbrutt = true;
                                        OK = false;
                                        break;
                                    }
                                    if (Signal.InModStatus.IOError)
                                        throw new Exception("Feil ved import fra database");
                                }
                            }
                            else
                            {
                                if (!GetIOLock("Init", ModName, true))
                                    return;
                                Database.OnDbIO(enDbIO.ByggDB, IDListe, Bredde, enFletting.Irrelevant, -1, false, ConnStrLes, "", true, UseReducedSpectrum);
                                WaitForIOLockRelease();
                                lock (SignalLock)
                                {
                                    if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
                                    {
                                        Avbrutt = true;
                                        OK = false;
                                        break;
                                    }
                                    if (Signal.InModStatus.IOError)
                                        throw new Exception("Feil ved innlesing fra database");
                                }
                            }
                        }
                        // Innlesing fra fil
                        else if (LesFil && !KunKopi && !OppdSammendrag && !OppdLVtilHiFP && !OppdKoord)
                        {
                            // When saving to a database, the batch's buildings are first read from
                            // the target so the file can be merged into them. Without database
                            // saving, the merge mode is set to NullstillErstatt. Because Fletting
                            // is a local for the whole run, that mode then stays for all later
                            // batches. The import reads only the file records BatchStart to
                            // BatchSlutt.
                            if (SkrivDB)
                            {
                                if (!GetIOLock("Init", ModName, true))
                                    return;
                                Database.OnDbIO(enDbIO.ByggDB, IDListe, Bredde, enFletting.Irrelevant, -1, false, ConnStrSkriv, "", true, UseReducedSpectrum);
                                WaitForIOLockRelease();
                                lock (SignalLock)
                                {
                                    if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
                                    {
                                        Avbrutt = true;
                                        OK = false;
                                        break;
                                    }
                                    if (Signal.InModStatus.IOError)
                                        throw new Exception("Feil ved innlesing fra database");
                                }
                            }
                            else
                                Fletting = enFletting.NullstillErstatt;
                            if (!GetIOLock("Init", ModName, true))
                                return;
                            Import.OnImport(enImpSource.ByggFil, Fletting, Bredde, FilLesNavn, "__SKIP__", BatchStart, BatchSlutt, true);
                            WaitForIOLockRelease();
                            lock (SignalLock)
                            {
                                if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
                                {
                                    Avbrutt = true;
                                    OK = false;
                                    break;
                                }
                                if (Signal.InModStatus.IOError)
                                    throw new Exception("Feil ved import fra fil");
                            }
                        }

                        // Beregn becomes true only when situations were copied or matrikkel data
                        // was imported. Situation descriptions and reports alone do not set it.
                        Beregn = false;
                        if (!KunKopi && !OppdSammendrag && !OppdLVtilHiFP && !OppdKoord)
                        {
                            // Kopiering av situasjoner
                            if (SitKopi.Count > 0)
                            {
                                // For each pair, the target situation, if it exists, is deleted
                                // from every building and from the configuration. It is then
                                // recreated with the next free id and filled from the source
                                // situation. A source that is not found, or a target name that
                                // resolves to the source itself, is skipped. The step runs in
                                // every batch, so the configuration's target situation is replaced
                                // once per batch.
                                foreach (KeyValuePair<string, List<string>> Kopi in SitKopi)
                                {
                                    FraSit = Kopi.Key;
                                    foreach (string TilSit in Kopi.Value)
                                    {
                                        FraSituasjon = Signal.InModKonfig.konfig.FinnSituasjon(FraSit);
                                        if (FraSituasjon != null)
                                        {
                                            TilSituasjon = Signal.InModKonfig.konfig.FinnSituasjon(TilSit);
                                            if (FraSituasjon != TilSituasjon)
                                            {
                                                if (TilSituasjon != null)
                                                {
                                                    foreach (Bygning ByggSlett in Bygninger)
                                                        ByggSlett.SlettSituasjon(TilSituasjon, false);
                                                    Signal.InModKonfig.konfig.situasjoner.Remove(TilSituasjon);
                                                }
                                                TilSituasjon = new Situasjon(Signal.InModKonfig.konfig.FinnNesteSituasjonID(), TilSit);
                                                Signal.InModKonfig.konfig.situasjoner.Add(TilSituasjon);
                                                foreach (Bygning ByggKopi in Bygninger)
                                                    ByggKopi.KopierSituasjon(FraSituasjon, TilSituasjon);
                                            }
                                        }
                                    }
                                }
                                Beregn = true;
                            }

                            // Beskrivelser av situasjoner
                            if (SitBeskr.Count > 0)
                            {
                                // Sets the situation's description in the configuration and makes
                                // sure each building has a Tiltak for that situation. When none
                                // matches by name through ErLik, an empty one is created with a
                                // new Guid.
                                Tiltak TT;
                                Situasjon Sit;
                                foreach (KeyValuePair<string, string> Beskr in SitBeskr)
                                {
                                    Sit = Signal.InModKonfig.konfig.FinnSituasjon(Beskr.Key);
                                    if (Sit != null)
                                    {
                                        Sit.beskrivelse = Beskr.Value;
                                        foreach (Bygning ByggBeskr in Bygninger)
                                        {
                                            TT = null;
                                            foreach (Tiltak T in ByggBeskr.tiltak)
                                            {
                                                if (T.situasjon.ErLik(Beskr.Key))
                                                {
                                                    TT = T;
                                                    break;
                                                }
                                            }
                                            if (TT == null)
                                            {
                                                TT = new Tiltak(ByggBeskr, Guid.NewGuid().ToByteArray(), Sit);
                                                ByggBeskr.tiltak.Add(TT);
                                            }
                                        }
                                    }
                                }
                            }

                            // Matrikkelopplysninger
                            if (MatrFil.Length > 0)
                            {
                                // The literal "MATRIKKEL-DATABASE", compared after trimming and in
                                // upper case, selects the matrikkel database. Any other text is
                                // taken as a file path and read with coordinate code 25833. A
                                // failure throws into the batch catch and is retried like any
                                // other batch failure.
                                if (MatrFil.Trim().ToUpper() == "MATRIKKEL-DATABASE")
                                {
                                    if (!clsImport.FraMatrikkel_DB(Bygninger, Signal, MatrFlagg, false, false, false))
                                        throw new Exception("Feil ved import fra matrikkeldatabase");
                                    Beregn = true;
                                }
                                else
                                {
                                    if (!clsImport.FraGAB_TXTCSV(true, MatrFil, Bygninger, Signal, MatrFlagg, 25833))
                                        throw new Exception("Feil ved import fra matrikkelfil");
                                    Beregn = true;
                                }
                            }

                            // Rapporter
                            foreach (Hashtable Rapp in Rapporter)
                            {
                                // Reports run inside the batch loop, so each report sees only the
                                // buildings of the current batch. For types that need a situation
                                // and a source, both names are checked against the configuration,
                                // and a missing one throws. PRN gets an empty name, and MakeReport
                                // produces nothing for formats other than DOC, XLS and PDF.
                                // Unknown types fall through the switch without output.
                                RappType = (string)Rapp["type"];
                                RappSit = null;
                                RappKld = null;
                                if ((RappType == "LISTEBYGG") || (RappType == "LISTEENHET") || (RappType == "OPPSUMMERING") || (RappType == "SSB") || (RappType == "DETALJ"))
                                {
                                    RappSit = Signal.InModKonfig.konfig.FinnSituasjon((string)Rapp["sit"]);
                                    RappKld = Signal.InModKonfig.konfig.FinnKilde((string)Rapp["kld"]);
                                    if (RappSit == null)
                                        throw new Exception("Konfigurasjon inneholder ikke situasjon '" + (string)Rapp["sit"] + "'");
                                    if (RappKld == null)
                                        throw new Exception("Konfigurasjon inneholder ikke kilde '" + (string)Rapp["kld"] + "'");
                                }
                                RappFormat = (string)Rapp["format"];
                                if (RappFormat != "PRN")
                                    RappNavn = (string)Rapp["navn"];
                                else
                                    RappNavn = "";
                                switch (RappType)
                                {
                                    case "LISTEBYGG":
                                        RappMal = "listerapport_bygning";
                                        MakeReport(RappMal, -1, RappFormat, RappNavn, RappSit, RappKld);
                                        break;
                                    case "LISTEENHET":
                                        RappMal = "listerapport_bruksenhet";
                                        MakeReport(RappMal, -1, RappFormat, RappNavn, RappSit, RappKld);
                                        break;
                                    case "OPPSUMMERING":
                                        RappMal = "oppsummeringsrapport";
                                        MakeReport(RappMal, -1, RappFormat, RappNavn, RappSit, RappKld);
                                        break;
                                    case "DETALJ":
                                        RappMal = "detaljrapport";
                                        // The detail report is made only for the first building of
                                        // the batch, at index 0.
                                        MakeReport(RappMal, 0, RappFormat, RappNavn, RappSit, RappKld);
                                        break;
                                    case "SSB":
                                        LagSSBRapport(Bygninger, RappSit, RappKld, RappNavn, Signal);
                                        break;
                                }
                            }
                        }

                        // Støyberegning
                        Teller = 0;
                        if (Beregn)
                        {
                            // Progress is queued every Steg buildings, with the percentage taken
                            // from Teller and Antall; 50 of 200 buildings gives 25. Each building
                            // gets _isUpdating cleared and a change notification for
                            // "bygningselement".
                            int Steg = CU.CalcNDiff(Bygninger.Count, 5, 20);
                            int Antall = Bygninger.Count;
                            foreach (Bygning ByggBeregn in Bygninger)
                            {
                                if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
                                {
                                    Avbrutt = true;
                                    OK = false;
                                    break;
                                }
                                Teller++;
                                if (Teller % Steg == 0)
                                {
                                    lock (SignalLock)
                                        Signal.MsgQueue.Enqueue(new typProgress("Init", "Støyberegning pågår", (float)Teller / (float)Antall * 100f, TimeSpan.Zero, true));
                                }
                                ByggBeregn._isUpdating = false;
                                ByggBeregn.CallNotifyPropChanged("bygningselement");
                            }
                            // The inner break leaves only the foreach. This second break ends the
                            // batch loop as well.
                            if (Avbrutt)
                                break;
                        }

                        // Lagring
                        if (!KunKopi && !OppdSammendrag && !OppdLVtilHiFP && !OppdKoord)
                        {
                            if (SkrivDB)
                            {
                                if (!GetIOLock("Init", ModName, true))
                                    return;
                                // The empty id list and the save connection string hand the whole
                                // current batch list to the database helper, together with the
                                // job's width and timestamp rule.
                                Database.OnDbIO(enDbIO.TIL_ByggDB, "", Bredde, enFletting.Irrelevant, Tidsstempel, false, ConnStrSkriv, "", true, UseReducedSpectrum);
                                WaitForIOLockRelease();
                                lock (SignalLock)
                                {
                                    if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
                                    {
                                        Avbrutt = true;
                                        OK = false;
                                        break;
                                    }
                                    if (Signal.InModStatus.IOError)
                                        throw new Exception("Feil ved lagring til database");
                                }
                            }
                            if (SkrivFil)
                            {
                                // An abort here leaves only the foreach. The batch then counts as
                                // done, and the abort check at the start of the next batch ends
                                // the loop.
                                foreach (Bygning ByggSkriv in Bygninger)
                                {
                                    if (Signal.StoppIO.stoppSignal == enuStoppSignal.Abort)
                                    {
                                        Avbrutt = true;
                                        OK = false;
                                        break;
                                    }
                                    AntallSkrevet++;
                                    if (!clsImport.BygningTilFilSkriv(FilStrøm, Skriver, ByggSkriv, Signal.ErrorQueue))
                                    {
                                        // On a write failure, the writer is moved back to the
                                        // position after the last good batch and the written count
                                        // is restored. The retry then overwrites the partial
                                        // output of this batch.
                                        Skriver.Seek((int)FilPosFør, SeekOrigin.Begin);
                                        AntallSkrevet = AntallSkrevetFør;
                                        throw new Exception("Feil ved lagring til fil");
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception er)
                    {
                        // The message text is chosen before the retry decision. At or below the
                        // minimum size, the batch cannot be made smaller and the run ends;
                        // otherwise the same start is retried. An Abort on StoppBatchIO ends the
                        // loop without logging. BatchNr is decreased so the retry reuses the batch
                        // number in its progress message.
                        string Tekst = (clsDatabase.CurrBatchSize <= clsDatabase.MinBatchSize) ? "AVSLUTTER!" : "(Forsøker igjen)";
                        lock (SignalLock)
                        {
                            if (Signal.StoppBatchIO.stoppSignal == enuStoppSignal.Abort)
                            {
                                Avbrutt = true;
                                OK = false;
                                break;
                            }
                            CU.SetError(Signal.ErrorQueue, er, "Feil i batch # " + BatchNr.ToString() + ". " + Tekst, ModName);
                        }
                        BatchOK = 0;
                        if (clsDatabase.CurrBatchSize > clsDatabase.MinBatchSize)
                        {
                            BatchNr--;
                            continue;
                        }
                        OK = false;
                        break;
                    }
                    // FilPosFør is first set when the output file is opened. After that, FilPosFør
                    // and AntallSkrevetFør are only updated after a batch has fully
                    // succeeded. This keeps them as the rollback point used when a later batch
                    // fails during the file write.
                    if (SkrivFil)
                    {
                        FilPosFør = FilStrøm.Position;
                        AntallSkrevetFør = AntallSkrevet;
                    }
                    BatchOK++;
                    BatchStart += BatchStørrelse;
                }

                // Situations listed for deletion are removed from the target database after all
                // batches, and only when the run is still OK.
                if (OK && SkrivDB && (DBSitSlett.Count > 0))
                    OK = clsDatabase.SlettDBSituasjoner(DBSitSlett, Signal, ConnStrSkriv);

                // When a run against an Access target fails, this copies back the backup taken at
                // the start of the most recent batch that followed a success. The backup file is
                // then deleted whatever the outcome.
                if (!OK && SkrivDB && (DBSystem == enDBSystem.Access_2003_OleDB))
                {
                    lock (SignalLock)
                        Signal.MsgQueue.Enqueue(new typProgress("Init", "Tar tilbake sikkerhetskopi av destinasjonsdatabase", -999f, TimeSpan.Zero, false));
                    File.Copy(DBBackup, DBFil, true);
                }
                CU.DeleteAnyFile(DBBackup, TmpErr, ModName);

                // An aborted run also empties the building list, so no partial batch remains in
                // memory.
                if (Avbrutt)
                {
                    Bygninger.Clear();
                    lock (SignalLock)
                        Signal.MsgQueue.Enqueue(new typProgress("Init", "Initiell prosessering avbrutt", 0f, TimeSpan.Zero, false));
                    sw.WriteLine("Initiell prosessering avbrutt");
                }
                else if (!OK)
                {
                    lock (SignalLock)
                        Signal.MsgQueue.Enqueue(new typProgress("Init", "Initiell prosessering ferdig med feil", 0f, TimeSpan.Zero, false));
                    sw.WriteLine("Initiell prosessering ferdig, MED FEIL");
                }

                // The output file is closed even after errors, with AntallSkrevet as the record
                // count. The configuration stored in the file is then replaced by the current one,
                // which may include copied situations.
                if (SkrivFil)
                {
                    if (!clsImport.BygningerTilFilLukk(FilStrøm, Skriver, FilStart, AntallSkrevet, Signal.ErrorQueue))
                        OK = false;
                    if (!clsImport.BygningFilErstattKonfig(FilSkrivNavn, Signal.InModKonfig.konfig, Signal.ErrorQueue))
                        OK = false;
                }
            }
            catch (Exception er)
            {
                lock (SignalLock)
                {
                    Signal.MsgQueue.Enqueue(new typProgress("Init", "Avbrutt pga feil", 0f, TimeSpan.Zero, false));
                    CU.SetError(Signal.ErrorQueue, er, "Feil i tråd for initiell prosessering", ModName);
                }
                OK = false;
                if (sw != null)
                    sw.WriteLine("Feil i tråd for initiell prosessering");
            }
            finally
            {
                // The result Hashtable gets "OK" here, in the finally block, so the completion
                // handler can read it. The success status line is written and the status file
                // closed only when the run ended without error or abort.
                Resultat.Add("OK", OK);
                e.Result = Resultat;
                if (OK && !Avbrutt)
                {
                    lock (SignalLock)
                        Signal.MsgQueue.Enqueue(new typProgress("Init", "Initiell prosessering ferdig", 0f, TimeSpan.Zero, false));
                    if (sw != null)
                    {
                        sw.WriteLine("Initiell prosessering ferdig, INGEN FEIL");
                        sw.Close();
                        sw.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the worker ends, on the thread that started it when that thread has a
        /// synchronisation context. A worker exception is rethrown into the catch so it is queued
        /// as an error. The application exits only for command-line runs with closeifok set and a
        /// successful result. The finally block releases both stop signals and the changed flag,
        /// sets the main window to minimised for command-line runs and to normal otherwise, and
        /// disposes the worker.
        /// </summary>
        public void backwork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Hashtable Resultat;
            bool OK;
            bool Mini = false;

            try
            {
                if (e.Error != null)
                    throw e.Error;
                if (!e.Cancelled)
                {
                    Resultat = e.Result as Hashtable;
                    if (Resultat != null)
                    {
                        bool Lukk = (bool)Resultat["closeifok"];
                        OK = (bool)Resultat["OK"];
                        Mini = (bool)Resultat["mini"];
                        if (Lukk && OK)
                            Application.Exit();
                    }
                }
            }
            catch (Exception er)
            {
                lock (SignalLock)
                    CU.SetError(Signal.ErrorQueue, er, "Feil i tråd for initialisering", ModName);
            }
            finally
            {
                lock (SignalLock)
                {
                    Signal.InModStatus.BygningerErEndret = false;
                    Signal.StoppBatchIO.stoppSignal = enuStoppSignal.Continue;
                    Signal.StoppIO.stoppSignal = enuStoppSignal.Continue;
                }
                if (Mini)
                    Signal.InModKonfig.mdiParent.WindowState = FormWindowState.Minimized;
                else
                    Signal.InModKonfig.mdiParent.WindowState = FormWindowState.Normal;
                backwork.Dispose();
            }
        }

        /// <summary>
        /// Maps each merge mode to the label shown to the user. A value without a case gives
        /// "UKJENT VERDI".
        /// </summary>
        public static string enFletting2Str(enFletting flett)
        {
            switch (flett)
            {
                case enFletting.NullstillErstatt:
                    return "NULLSTILL: Nullstill og erstatt alt";
                case enFletting.Erstatt:
                    return "ERSTATT: Erstatt eksisterende og legg til nye";
                case enFletting.Oppdater:
                    return "OPPDATER: Oppdater eksisterende, og legg til nye";
                case enFletting.Vask:
                    return "VASK: Oppdater eksisterende, men IKKE legg til nye";
                case enFletting.Tilføy:
                    return "TILFØY: Ikke oppdater eksisterende, bare legg til nye";
                case enFletting.Manuell:
                    return "MANUELL: Manuelt brukervalg";
                case enFletting.Irrelevant:
                    return "Fletting er ikke relevant";
                case enFletting.SpørBruker:
                    return "(Spør bruker)";
                default:
                    return "UKJENT VERDI";
            }
        }

        /// <summary>
        /// Maps each data width to its user label. The batch worker uses it in the warning about a
        /// lowered width.
        /// </summary>
        public static string enBredde2Str(enDatabredde bredd)
        {
            switch(bredd)
            {
                case enDatabredde.Liste:
                    return "Rapportering";
                case enDatabredde.Støy:
                    return "Beregning";
                case enDatabredde.Full:
                    return "Alle data";
                case enDatabredde.Irrelevant:
                    return "Databredde er ikke relevant";
                case enDatabredde.SpørBruker:
                    return "(Spør bruker)";
                default:
                    return "UKJENT VERDI";
            }
        }

        /// <summary>
        /// Maps each use category to its display text. A value without a case gives "UKJENT VERDI".
        /// </summary>
        public static string enBrukskat2Str(enBrukskategori bruk)
        {
            switch(bruk)
            {
                case enBrukskategori.Bolig:
                    return "Bolig";
                case enBrukskategori.SkoleBarnehage:
                    return "Skole/Barnehage";
                case enBrukskategori.SykehusEldreInst:
                    return "Sykehus/Eldreinst.";
                case enBrukskategori.AnnenStøyfølsom:
                    return "Annen støyfølsom";
                case enBrukskategori.IkkeStøyfølsom:
                    return "Ikke støyfølsom";
                case enBrukskategori.Ukjent:
                    return "Ukjent";
                default:
                    return "UKJENT VERDI";
            }
        }

        /// <summary>
        /// Shows an empty marker for out-of-range sentinel values. With pos above 0, values of 998
        /// and more give " - "; with pos below 0, values of -998 and less do; with pos 0, exactly 0
        /// does. Any other value is formatted, so TomVerdi(999.0, 1, "N1") and TomVerdi(-999.0, -1,
        /// "N1") both give " - ". The argument must be a boxed double, because unboxing another
        /// numeric type throws InvalidCastException.
        /// </summary>
        public static string TomVerdi(object verdi, int pos, string format)
        {
            double x = (double)verdi;
            if ( ((pos > 0) && (x >= 998)) || ((pos < 0) && (x <= -998)) || ((pos == 0) && (x == 0)) )
                return " - ";
            return x.ToString(format);
        }

        public static double ParseTomVerdi(object instring, int pos)
        {
            if ( instring.GetType() == typeof(string) )
            {
                if ( ((string)instring).Trim() == "-" )
                    return (pos) == 0 ? 0 : (pos > 0) ? 999 : -999;
                else
                    return Convert.ToDouble(instring);
            }
            else
                return Convert.ToDouble(instring);
        }

        /// <summary>
        /// Returns without output when the list is empty or the format is not DOC, XLS or PDF;
        /// those three map to the render format names WORD, Excel and PDF. A parameter dialog is
        /// shown first, and Cancel ends the report silently. A building index of -1 means a list
        /// report with no single building. The rendered bytes are written to rappname, and a failed
        /// write throws.
        /// </summary>
        private void MakeReport(string rappmal, int byggidx, string rappformat, string rappname, Situasjon rappsit, Kilde rappkld)
        {
            string FormatRapp;
            Dictionary<string, string> parametre;
            frmRappParam RappParamD;
            Bygning Bygg = null;

            if (Bygninger.Count == 0)
                return;

            switch (rappformat)
            {
                case "DOC":
                    FormatRapp = "WORD";
                    break;
                case "XLS":
                    FormatRapp = "Excel";
                    break;
                case "PDF":
                    FormatRapp = "PDF";
                    break;
                default:
                    FormatRapp = "";
                    break;
            }

            if (FormatRapp.Length > 0)
            {
                if (byggidx >= 0)
                    Bygg = Bygninger[byggidx];
                RappParamD = new frmRappParam(rappmal, Bygg, rappsit, rappkld, Signal.InModKonfig.konfig.kilder, Signal.InModKonfig.konfig.situasjoner, Signal.InModKonfig.oppsett);
                if (RappParamD.ShowDialog() == DialogResult.Cancel)
                    return;
                parametre = RappParamD.GetData();

                lock (SignalLock)
                    Signal.MsgQueue.Enqueue(new typProgress("Rapport", "Lager rapport '" + rappname + "'", 0f, TimeSpan.Zero, false));

                frmRapport RappD = new frmRapport(rappmal, Bygninger, byggidx, parametre, Signal);
                Byte[] Rapp = RappD.reportViewer1.LocalReport.Render(FormatRapp);

                ConcurrentQueue<typError> Err = new ConcurrentQueue<typError>();
                if (!CU.WriteBytes2File(Rapp, rappname, Err, ModName))
                    throw new Exception("Feil ved generering av rapport '" + rappname + "'");

                lock (SignalLock)
                    Signal.MsgQueue.Enqueue(new typProgress("Rapport", "Ferdig med å lage rapport '" + rappname + "'", 0f, TimeSpan.Zero, false));
            }
        }

        /// <summary>
        /// Writes a tab-separated file: four header lines, a column header, then one row per use
        /// unit of each building, so buildings without units give no rows. The source's own
        /// parameter names become extra columns after Høyde, in the source's order, and
        /// FinnFPBerPar fills them in that same order. Errors are queued with a progress note and
        /// not rethrown, and the writer is closed in finally.
        /// </summary>
        public static void LagSSBRapport(SBindingList<Bygning> bygninger, Situasjon currSituasjon, Kilde currKilde, string Fil, clsSignal signal)
        {
            StreamWriter sw = null;
            try
            {
                StringBuilder sb = new StringBuilder();
                List<string> parlist = new List<string>();
                // Each parameter name is prefixed with a tab, so names A and B give "\tA\tB". The
                // header then adds a tab before InneHøyLeq, matching the tab that ends each value
                // written by FinnFPBerPar.
                foreach (Parametertype ptype in currKilde.kildeparametre.parametertyper)
                {
                    sb.Append("\t" + ptype.parameternavn);
                    parlist.Add(ptype.parameternavn);
                }
                string pars = sb.ToString();

                sw = new StreamWriter(Fil, false, Encoding.Default);
                sw.AutoFlush = true;

                sw.WriteLine("Situasjon    :\t" + currSituasjon.navn);
                sw.WriteLine("Kilde        :\t" + currKilde.navn);
                sw.WriteLine("Frek. område :\t" + (UseReducedSpectrum ? "Redusert (100-3150 Hz)" : "Fullt"));
                sw.WriteLine("");
                sw.WriteLine("Bygningsnummer" + "\t" +
                    "Adresse" + "\t" +
                    "Kommune" + "\t" +
                    "Gårdsnummer" + "\t" +
                    "Bruksnummer" + "\t" +
                    "Bygningstype" + "\t" +
                    "ByggPosNord" + "\t" +
                    "ByggPosØst" + "\t" +
                    "EndretAv" + "\t" +
                    "EndretDen" + "\t" +
                    "Beregningsdato" + "\t" +
                    "TiltakDato" + "\t" +
                    "LokalSkjerm" + "\t" +
                    "SkjermVedVeg" + "\t" +
                    "Voll" + "\t" +
                    "Trafikkregulering" + "\t" +
                    "Vegdekke" + "\t" +
                    "IsoleringUte" + "\t" +
                    "IsoleringInne" + "\t" +
                    "SkifteVindu" + "\t" +
                    "SkifteVentil" + "\t" +
                    "BalansertVentilasjon" + "\t" +
                    "SumKostnad" + "\t" +
                    "BruksenhetNr" + "\t" +
                    "Brukskategori" + "\t" +
                    "AntallPersoner" + "\t" +
                    "SPI" + "\t" +
                    "PSP" + "\t" +
                    "UteHøyLden" + "\t" +
                    "UteHøyLeq" + "\t" +
                    "UteHøyLnatt" + "\t" +
                    "UteHøyL5ANatt" + "\t" +
                    "UteLavLden" + "\t" +
                    "UteLavLeq" + "\t" +
                    "UteLavL5ANatt" + "\t" +
                    "PosNord" + "\t" +
                    "PosØst" + "\t" +
                    "Høyde" +
                    pars + "\t" +
                    "InneHøyLeq" + "\t" +
                    "InneHøyLnatt" + "\t" +
                    "InneHøyNA45" + "\t" +
                    "InneHøyLmaxNatt");

                foreach (Bygning by in bygninger)
                {
                    // When the building has no measures for the situation, a temporary Tiltak is
                    // created so the date and measure columns can still be written.
                    Tiltak TT = by.FinnTiltak(currSituasjon);
                    if (TT == null)
                        TT = new Tiltak(by, Guid.NewGuid().ToByteArray(), currSituasjon);
                    Sammendrag Sum = by.FinnSammendrag(currSituasjon);
                    Fasadepunkt FP;
                    // The outdoor columns for the highest level come from one façade point. The
                    // position and parameter columns use that same point, returned through FP.
                    string UteHåi = FinnHøyesteUtenivå(by, currSituasjon, currKilde, out FP);
                    string UteLäv = FinnLavesteUtenivå(by, currSituasjon, currKilde);
                    string Pos = FinnFPPos(FP);
                    string Bp = FinnFPBerPar(FP, currSituasjon, currKilde, parlist);

                    foreach (Bruksenhet br in by.bruksenheter)
                    {
                        // A unit that stands for several identical units multiplies the person
                        // count: representererAnt 3 with 2.5 persons gives 7.50.
                        int antall = br.representerer ? br.representererAnt : 1;
                        string IneHøi = FinnHøyesteInnenivå(br, currSituasjon, currKilde);
                        DateTime beregnetdato = TT.origBeregningsdato;
                        sw.WriteLine(by.bygningsnummer.ToString() + "\t" + by.adresse + "\t" + by.kommune.ToString() + "\t" + by.gårdsnummer.ToString() + "\t" +
                                        by.bruksnummer.ToString() + "\t" + by.bygningstype.ToString() + "\t" + by.posisjonN.ToString("N1") + "\t" + by.posisjonE.ToString("N1") + "\t" +
                                        by.endretAv + "\t" + by.endretDen.ToShortDateTimeString(" ", true, "-") + "\t" + beregnetdato.ToShortDateTimeString(" ", false, "-") + "\t" + TT.tiltakdato.ToShortDateTimeString(" ", false, "-") +
                                        HarTT(TT, "LokSkjerm") + HarTT(TT, "VegSkjerm") + HarTT(TT, "Voll") + HarTT(TT, "TrafReg") + HarTT(TT, "Vegdekke") +
                                        HarTT(TT, "IsolUte") + HarTT(TT, "IsolInne") + HarTT(TT, "Vindu") + HarTT(TT, "Ventil") + HarTT(TT, "BalVent") +
                                        "\t" + Sum.sumKostnader.ToString("N0") + "\t" +
                                        br.bruksenhetsnummer + "\t" + (br.brukskategori == enBrukskategori.Ukjent ? nameof(enBrukskategori.Ukjent) : br.brukskategori.ToString()) + "\t" + (antall * br.antallPersoner).ToString("N2") + "\t" + Sum.SPI.ToString("N2") + "\t" + Sum.PSP.ToString("N2") + "\t" +
                                        UteHåi + "\t" + UteLäv + "\t" + Pos + "\t" + Bp + IneHøi);
                    }
                }

                sw.Close();
            }
            catch (Exception er)
            {
                lock (SignalLock)
                {
                    signal.MsgQueue.Enqueue(new typProgress("SSB Rapport", "Generering av rapport avbrutt pga feil", 0f, TimeSpan.Zero, false));
                    CU.SetError(signal.ErrorQueue, er, "Feil ved generering av SSB Rapport til fil '" + Fil + "'", "");
                }
            }
            finally
            {
                if (sw != null)
                    sw.Close();
            }
        }

        /// <summary>
        /// Returns a tab followed by 1 when any measure in the list has a type whose parameter name
        /// equals S exactly, case included, and a tab followed by 0 otherwise. Each call therefore
        /// adds one column.
        /// </summary>
        private static string HarTT(Tiltak TT, string S)
        {
            foreach (Tiltakstype T in TT.tiltaksliste)
            {
                if (T.type.parameternavn == S)
                    return "\t1";
            }
            return "\t0";
        }

        /// <summary>
        /// Picks the façade point of the given source with the lowest LDEN for the situation;
        /// points with LDEN 55 and 48 select the second. If no point has LDEN, it tries LEQ, then
        /// L5A. The chosen point's LDEN, LEQ and L5A are then written as three tab-separated
        /// fields. Values of -999 or below, and missing levels, are left empty. Sources are matched
        /// by reference.
        /// </summary>
        private static string FinnLavesteUtenivå(Bygning By, Situasjon sit, Kilde kld)
        {
            Fasadepunkt FP = null;
            Utesituasjon utSit = null;
            Støynivå StøyDög, StøyTime, StøyA5;
            double MinVerdi = double.MaxValue;
            bool Søk = true;
            string Verdi = "LDEN";
            while (Søk)
            {
                foreach (Fasadepunkt F in By.fasadepunkt)
                {
                    if (F.kilde == kld)
                    {
                        utSit = F.GetUtSit(sit);
                        if (utSit != null)
                        {
                            StøyDög = utSit.utestøy.FinnNivå(Verdi);
                            if ((StøyDög != null) && (StøyDög.verdi < MinVerdi))
                            {
                                FP = F;
                                MinVerdi = StøyDög.verdi;
                            }
                        }
                    }
                }
                if (FP == null)
                {
                    if (Verdi == "LDEN")
                        Verdi = "LEQ";
                    else if (Verdi == "LEQ")
                        Verdi = "L5A";
                    else
                        Søk = false;
                }
                else
                    Søk = false;
            }
            if ((FP != null) && ((utSit = FP.GetUtSit(sit)) != null))
            {
                StøyDög = utSit.utestøy.FinnNivå("LDEN");
                StøyTime = utSit.utestøy.FinnNivå("LEQ");
                StøyA5 = utSit.utestøy.FinnNivå("L5A");
            }
            else
            {
                StøyA5 = null;
                StøyTime = null;
                StøyDög = null;
            }
            StringBuilder sb = new StringBuilder();
            if ((StøyDög != null) && (StøyDög.verdi > -999))
                sb.Append(StøyDög.verdi.ToString("N1"));
            sb.Append("\t");
            if ((StøyTime != null) && (StøyTime.verdi > -999))
                sb.Append(StøyTime.verdi.ToString("N1"));
            sb.Append("\t");
            if ((StøyA5 != null) && (StøyA5.verdi > -999))
                sb.Append(StøyA5.verdi.ToString("N1"));
            return sb.ToString();
        }

        /// <summary>
        /// Same search as FinnLavesteUtenivå, but for the highest value, with LNIGHT added to the
        /// fallback order LDEN, LEQ, LNIGHT, L5A. Four fields are written: LDEN, LEQ, LNIGHT and
        /// L5A. The chosen point is returned through FP, or null when no point had any of the four
        /// levels.
        /// </summary>
        private static string FinnHøyesteUtenivå(Bygning By, Situasjon sit, Kilde kld, out Fasadepunkt FP)
        {
            FP = null;
            Utesituasjon utSit = null;
            Støynivå StøyDög, StøyTime, StøyNatt, StøyA5;
            double MaxVerdi = double.MinValue;
            bool Søk = true;
            string Verdi = "LDEN";
            while (Søk)
            {
                foreach (Fasadepunkt F in By.fasadepunkt)
                {
                    if (F.kilde == kld)
                    {
                        utSit = F.GetUtSit(sit);
                        if (utSit != null)
                        {
                            StøyDög = utSit.utestøy.FinnNivå(Verdi);
                            if ((StøyDög != null) && (StøyDög.verdi > MaxVerdi))
                            {
                                FP = F;
                                MaxVerdi = StøyDög.verdi;
                            }
                        }
                    }
                }
                if (FP == null)
                {
                    if (Verdi == "LDEN")
                        Verdi = "LEQ";
                    else if (Verdi == "LEQ")
                        Verdi = "LNIGHT";
                    else if (Verdi == "LNIGHT")
                        Verdi = "L5A";
                    else
                        Søk = false;
                }
                else
                    Søk = false;
            }
            if ((FP != null) && ((utSit = FP.GetUtSit(sit)) != null))
            {
                StøyDög = utSit.utestøy.FinnNivå("LDEN");
                StøyTime = utSit.utestøy.FinnNivå("LEQ");
                StøyNatt = utSit.utestøy.FinnNivå("LNIGHT");
                StøyA5 = utSit.utestøy.FinnNivå("L5A");
            }
            else
            {
                StøyA5 = null;
                StøyNatt = null;
                StøyTime = null;
                StøyDög = null;
            }
            StringBuilder sb = new StringBuilder();
            if ((StøyDög != null) && (StøyDög.verdi > -999))
                sb.Append(StøyDög.verdi.ToString("N1"));
            sb.Append("\t");
            if ((StøyTime != null) && (StøyTime.verdi > -999))
                sb.Append(StøyTime.verdi.ToString("N1"));
            sb.Append("\t");
            if ((StøyNatt != null) && (StøyNatt.verdi > -999))
                sb.Append(StøyNatt.verdi.ToString("N1"));
            sb.Append("\t");
            if ((StøyA5 != null) && (StøyA5.verdi > -999))
                sb.Append(StøyA5.verdi.ToString("N1"));
            return sb.ToString();
        }
        /// <summary>
        /// Searches every room of the unit, every room situation that is the given situation, and
        /// every indoor entry for the given source, keeping the entry with the highest LEQ. Without
        /// any LEQ it tries LNIGHT, then LMAX,NIGHT, then NA45. Four fields follow in the order
        /// LEQ, LNIGHT, NA45, LMAX,NIGHT, matching the report header. Values of -999 or below are
        /// left empty.
        /// </summary>
        private static string FinnHøyesteInnenivå(Bruksenhet Br, Situasjon sit, Kilde kld)
        {
            StøyInne IneVerdi = null;
            Støynivå StøyTime, StøyNatt, StøyMax, StøyNA45;
            double MaxVerdi = double.MinValue;
            bool Søk = true;
            string Verdi = "LEQ";
            while (Søk)
            {
                foreach (Rom R in Br.rom)
                {
                    foreach (Romsituasjon RSit in R.romsituasjoner)
                    {
                        if (RSit.situasjon == sit)
                        {
                            foreach (StøyInne SI in RSit.innestøy)
                            {
                                if (SI.kilde == kld)
                                {
                                    StøyTime = SI.innestøy.FinnNivå(Verdi);
                                    if ((StøyTime != null) && (StøyTime.verdi > MaxVerdi))
                                    {
                                        IneVerdi = SI;
                                        MaxVerdi = StøyTime.verdi;
                                    }
                                }
                            }
                        }
                    }
                }
                if (IneVerdi == null)
                {
                    if (Verdi == "LEQ")
                        Verdi = "LNIGHT";
                    else if (Verdi == "LNIGHT")
                        Verdi = "LMAX,NIGHT";
                    else if (Verdi == "LMAX,NIGHT")
                        Verdi = "NA45";
                    else
                        Søk = false;
                }
                else
                    Søk = false;
            }
            if (IneVerdi != null)
            {
                StøyTime = IneVerdi.innestøy.FinnNivå("LEQ");
                StøyNatt = IneVerdi.innestøy.FinnNivå("LNIGHT");
                StøyNA45 = IneVerdi.innestøy.FinnNivå("NA45");
                StøyMax = IneVerdi.innestøy.FinnNivå("LMAX,NIGHT");
            }
            else
            {
                StøyMax = null;
                StøyNA45 = null;
                StøyNatt = null;
                StøyTime = null;
            }
            StringBuilder sb = new StringBuilder();
            if ((StøyTime != null) && (StøyTime.verdi > -999))
                sb.Append(StøyTime.verdi.ToString("N1"));
            sb.Append("\t");
            if ((StøyNatt != null) && (StøyNatt.verdi > -999))
                sb.Append(StøyNatt.verdi.ToString("N1"));
            sb.Append("\t");
            if ((StøyNA45 != null) && (StøyNA45.verdi > -999))
                sb.Append(StøyNA45.verdi.ToString("N1"));
            sb.Append("\t");
            if ((StøyMax != null) && (StøyMax.verdi > -999))
                sb.Append(StøyMax.verdi.ToString("N1"));
            return sb.ToString();
        }
        /// <summary>
        /// North and east are written with one decimal and height with two. Without a point, two
        /// tabs give three empty fields, keeping the column count.
        /// </summary>
        private static string FinnFPPos(Fasadepunkt FP)
        {
            if (FP == null)
                return "\t\t";
            return FP.sted.posisjonN.ToString("N1") + "\t" + FP.sted.posisjonE.ToString("N1") + "\t" + FP.sted.h.ToString("N2");
        }
        /// <summary>
        /// Writes one field per name in berparlst, each value followed by a tab; a missing
        /// parameter leaves its field empty. Without a point, or without a situation on it, the
        /// same number of tabs is returned so the columns stay aligned.
        /// </summary>
        private static string FinnFPBerPar(Fasadepunkt FP, Situasjon sit, Kilde kld, List<string> berparlst)
        {
            Utesituasjon utsit;
            if ((FP == null) || ((utsit = FP.GetUtSit(sit)) == null))
                return new string('\t', berparlst.Count);
            StringBuilder sb = new StringBuilder();
            Beregningsparameter bp;
            foreach (string S in berparlst)
            {
                bp = utsit.FinnBeregningsparameter(S, null);
                if (bp != null)
                    sb.Append(bp.verdi.ToString());
                sb.Append("\t");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the job file into the output flags and lists, starting from the defaults below.
        /// Paths are built with a stack P: GetNP pushes an element name and selects the joined path
        /// under the root, and GetPP pops it. Every GetNP must therefore be followed by exactly one
        /// GetPP, whether or not the node was found. Any exception, including bad numbers and
        /// booleans, is queued, and the method returns false with the values set so far. The thread
        /// culture is changed for the decimal separator and restored in finally.
        /// </summary>
        private bool ProcessXMLFile(string Filename, ConcurrentQueue<typError> Q,
            out bool loadfile, out string fileloadname, out bool loaddb, out bool dbimport, out List<Int64> bygnlist, out typBBox box, out string where, out enDatabredde bredde, out string connstrload,
            out Dictionary<string, List<string>> sitcopy, out Dictionary<string, string> sitdescr, out bool copyonly, out bool updatesummary, out bool updateLVtoHiFP, out bool updateONLYcoords, out List<Hashtable> reports, out string GABfile,
            out int MatrUpdateFlag,
            out bool savefile, out string filesavename, out bool savedb, out bool createdb, out bool ignoretimestamp, out enFletting mergemode, out List<string> DBsitdelete, out string connstrsave, out bool closeifok)
        {
            bool OK = true;
            XmlDocument xd = new XmlDocument();
            XmlNode xn1 = null;     // init
            XmlNode xn2 = null;     // load | defaults
            XmlNode xn3;            // Annen node
            ArrayList P = new ArrayList();

            int i;
            double d1, d2, d3, d4;
            string S;
            string[] sub;
            Hashtable Lst;
            CultureInfo dkents;
            CultureInfo OrigKultur = Thread.CurrentThread.CurrentCulture;

            // Default verdier
            loadfile = false;                   // Det skal ikke leses fra fil
            fileloadname = "";                  // Navn i filen det skal leses fra
            loaddb = false;                     // Det skal ikke leses fra database
            dbimport = false;                   // Nye oppføringer skal aldri importeres fra databasen
            bygnlist = null;                    // Ingen liste over bygninger som skal leses
            box = new typBBox();                // Ingen boks å lese innen
            where = "";                         // Ingen strengfelt for 'where'
            bredde = enDatabredde.Full;         // Ikke angitt, settes default til dybde 'Full'
            connstrload = "";                   // Ingen tilkoblingsstreng for lasting
            connstrsave = "";                   // Ingen tilkoblingsstreng for lagring
            sitcopy = new Dictionary<string, List<string>>();       // Ingen situasjoner som skal kopieres til andre
            sitdescr = new Dictionary<string, string>();            // Ingen beskrivelser til de situasjoner som eksisterer
            copyonly = false;                                       // Normal post/oppdatering til alle eksisterende bygninger i databasen
            updatesummary = false;                                  // Normal beregning av støy
            updateLVtoHiFP = false;                                 // Normal beregning av støy
            updateONLYcoords = false;                               // Normal beregning av støy
            reports = new List<Hashtable>();                        // Liste over rapporter som skal generes
            GABfile = "";                                           // Fil å laste matrikkelopplysninger fra
            MatrUpdateFlag = 0;                                     // Ikke oppdatere kun bygninger med endret elendom/løpenr.
            savefile = false;                   // Det skal ikke skrives til fil
            filesavename = "";                  // Navn i filen det skal skrives til
            savedb = false;                     // Det skal ikke skrives til database
            createdb = false;                   // Det skal ikke opprettes nye tabeller i databasen
            ignoretimestamp = false;            // Tidsstempel i databasen respekteres som den er angitt der
            mergemode = enFletting.Oppdater;    // Standard skal være oppdatering
            DBsitdelete = new List<string>();   // Liste over situasjoner som skal slettes i database før ny post gjøres
            closeifok = true;                   // Avslutt programmet hvis alt er ok til slutt

            try
            {
                // Without a resolver, external entities and DTDs referenced by the file are not
                // fetched.
                xd.XmlResolver = null;
                xd.Load(Filename);
                // Rot må være <init>
                xn1 = xd.SelectSingleNode("init");
                // Fix for norske innstillinger
                dkents = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
                NumberFormatInfo ni = dkents.NumberFormat;
                string decsep = ni.NumberDecimalSeparator;
                lock (SignalLock)
                    Signal.MsgQueue.Enqueue(new typProgress("Init", "Leser initialiseringsfil", 0f, TimeSpan.Zero, true));

                // A missing defaults or decimalseparator element is logged by ChkMandatory, but
                // the result is not checked, so parsing continues with the current culture's
                // separator. If the root element is not <init>, the root node is null and this
                // call throws into the catch.
                ChkMandatory(new string[] { "defaults" }, xn1, Filename, Q);
                if (GetNP(P, "defaults", xn1, out xn2))
                {
                    ChkMandatory(new string[] { "decimalseparator" }, xn2, Filename, Q);
                    if ((xn3 = xn2.SelectSingleNode("decimalseparator")) != null)
                    {
                        decsep = xn3.FirstChild.Value.Trim();
                        ni.NumberDecimalSeparator = decsep;
                        Thread.CurrentThread.CurrentCulture = dkents;
                    }
                }
                // Pops "defaults". The following pop, on the empty stack, does nothing because
                // GetPP ignores an empty list.
                GetPP(P);       // defaults


                // Load
                GetPP(P);       // _ROT_
                if (GetNP(P, "load", xn1, out xn2))
                {
                    // Fra fil
                    if (GetNP(P, "fromfile", xn1, out xn2))
                    {
                        loaddb = false;
                        // loadfile is set only when a filename is given under fromfile. A fromfile
                        // element without a filename leaves loading from file off.
                        if (GetNP(P, "filename", xn1, out xn3))
                        {
                            fileloadname = xn3.FirstChild.Value;
                            loadfile = true;
                        }
                        GetPP(P);
                        // FULL, NOISE and REPORT, in any letter case, map to the three data
                        // widths. Any other text throws and ends parsing.
                        if (GetNP(P, "datawidth", xn1, out xn3))
                        {
                            S = xn3.FirstChild.Value.Trim().ToUpper();
                            if (S == "FULL")
                                bredde = enDatabredde.Full;
                            else if (S == "NOISE")
                                bredde = enDatabredde.Støy;
                            else if (S == "REPORT")
                                bredde = enDatabredde.Liste;
                            else
                                throw new Exception("Ukjent databredde: " + S);
                        }
                        GetPP(P);
                    }
                    GetPP(P);
                    // Fra database
                    if (GetNP(P, "fromdb", xn1, out xn2))
                    {
                        loadfile = false;
                        // The load connection string also becomes the save connection string,
                        // which a later save/todb/connstring element can override.
                        if (GetNP(P, "connstring", xn1, out xn3))
                        {
                            connstrload = xn3.FirstChild.Value.Trim();
                            connstrsave = connstrload;
                        }
                        GetPP(P);
                        if (GetNP(P, "datawidth", xn1, out xn3))
                        {
                            S = xn3.FirstChild.Value.Trim().ToUpper();
                            if (S == "FULL")
                                bredde = enDatabredde.Full;
                            else if (S == "NOISE")
                                bredde = enDatabredde.Støy;
                            else if (S == "REPORT")
                                bredde = enDatabredde.Liste;
                            else
                                throw new Exception("Ukjent databredde: " + S);
                        }
                        GetPP(P);
                        // IMPORT sets dbimport, LOAD clears it, and any other value throws.
                        if (GetNP(P, "datastatus", xn1, out xn3))
                        {
                            S = xn3.FirstChild.Value.Trim().ToUpper();
                            if (S == "IMPORT")
                                dbimport = true;
                            else if (S == "LOAD")
                                dbimport = false;
                            else
                                throw new Exception("Ukjent datastatus: " + S);
                        }
                        GetPP(P);
                        // <where>(Bygning.Gnr=1 or Bygning.Gnr=2 or Bygning.Gnr=3) and Bygning.Bnr>4</where>
                        if ( GetNP(P, "where", xn1, out xn3) )
                        {
                            where = xn3.FirstChild.Value.Trim();
                            // loaddb becomes true only through where, box or list. A where element
                            // takes precedence and hides box and list, since both are read only
                            // while loaddb is still false. A connection string alone does not
                            // select a database load.
                            loaddb = true;
                        }
                        GetPP(P);
                        //
                        // <box>4.33439+05 2.12230+06 8.34461+05 1.54721+06</box>
                        if (!loaddb)
                        {
                            // The four numbers are passed in the order first, third, second,
                            // fourth, so "a b c d" gives typBBox(a, c, b, d, true). Parsing uses
                            // the culture with the job's decimal separator. Any count other than
                            // four throws.
                            if (GetNP(P, "box", xn1, out xn3))
                            {
                                S = xn3.FirstChild.Value;
                                sub = S.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                                if (sub.Length == 4)
                                {
                                    d1 = Convert.ToDouble(sub[0]);
                                    d2 = Convert.ToDouble(sub[2]);
                                    d3 = Convert.ToDouble(sub[1]);
                                    d4 = Convert.ToDouble(sub[3]);

                                    box = new typBBox(d1, d2, d3, d4, true);
                                    loaddb = true;
                                }
                                else
                                    throw new Exception("Feil antall verdier i elementet <box>");
                            }
                            GetPP(P);
                        }
                        // <list>30001010 30001016 30001024 30001032 30001873</list>
                        if (!loaddb)
                        {
                            // Ids are split on spaces and tabs, parsed as 64-bit integers and
                            // sorted in ascending order. A non-numeric entry throws.
                            if (GetNP(P, "list", xn1, out xn3))
                            {
                                S = xn3.FirstChild.Value;
                                sub = S.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                                bygnlist = new List<Int64>();
                                for (i = 0; i < sub.Length; i++)
                                    bygnlist.Add(Convert.ToInt64(sub[i]));
                                bygnlist.Sort();
                                loaddb = true;
                            }
                            GetPP(P);
                        }
                    }
                    GetPP(P);
                }
                GetPP(P);       // _ROT_

                // Action
                if (GetNP(P, "action", xn1, out xn2))
                {
                    // copysit
                    xn3 = xn2.FirstChild;
                    // copysit elements are found by walking the direct children of the action
                    // element. Each one holds "from;to1;to2", so "Basis;Tiltak 1;Tiltak 2" maps
                    // Basis to both targets. Several elements with the same source merge into one
                    // list, duplicate targets are ignored, and empty parts between semicolons are
                    // dropped.
                    while (xn3 != null)
                    {
                        if (xn3.Name != "copysit")
                            xn3 = xn3.NextSibling;
                        else
                        {
                            S = xn3.FirstChild.Value.Trim();
                            sub = S.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                            string fra = sub[0].Trim();
                            if ( !sitcopy.ContainsKey(fra) )
                                sitcopy[fra] = new List<string>();
                            for (i = 1; i < sub.Length; i++)
                            {
                                string til = sub[i].Trim();
                                if (!sitcopy[fra].Contains(til))
                                    sitcopy[fra].Add(til);
                            }
                            xn3 = xn3.NextSibling;
                        }
                    }

                    // sitdescript
                    xn3 = xn2.FirstChild;
                    // Each sitdescript holds "situation;description", and a later element for the
                    // same situation replaces the earlier text. Because the text is split on
                    // semicolons, only the part of a description before its first semicolon is
                    // kept.
                    while (xn3 != null)
                    {
                        if (xn3.Name != "sitdescript")
                            xn3 = xn3.NextSibling;
                        else
                        {
                            S = xn3.FirstChild.Value.Trim();
                            sub = S.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                            if (sitdescr.ContainsKey(sub[0].Trim()))
                                sitdescr[sub[0].Trim()] = sub[1].Trim();
                            else
                                sitdescr.Add(sub[0].Trim(), sub[1].Trim());  // Situasjon og beskrivelse
                            xn3 = xn3.NextSibling;
                        }
                    }
                    
                    // report
                    if (GetNP(P, "report", xn1, out xn3))
                    {
                        // Each typedest holds "type;situation;source;format;name", for example
                        // "LISTEBYGG;Basis;Veg;PDF;liste.pdf". Type and format are stored in upper
                        // case, and the name is read only when the format is not PRN. Unknown
                        // types are stored with only their type, and the worker produces nothing
                        // for them.
                        xn3 = xn3.FirstChild;
                        while (xn3 != null)
                        {
                            if (xn3.Name != "typedest")
                                xn3 = xn3.NextSibling;
                            else
                            {
                                S = xn3.FirstChild.Value.Trim();
                                sub = S.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                Lst = new Hashtable();
                                reports.Add(Lst);
                                Lst["type"] = sub[0].ToUpper();
                                switch (sub[0].ToUpper())
                                {
                                    case "LISTEBYGG":
                                    case "LISTEENHET":
                                    case "OPPSUMMERING":
                                    case "SSB":
                                    case "DETALJ":
                                        Lst["sit"] = sub[1];
                                        Lst["kld"] = sub[2];
                                        Lst["format"] = sub[3].ToUpper();
                                        if (sub[3].ToUpper() != "PRN")
                                            Lst["navn"] = sub[4];
                                        break;
                                }
                                xn3 = xn3.NextSibling;
                            }
                        }
                    }
                    GetPP(P);

                    // onlydbcopy
                    if ( GetNP(P, "onlydbcopy", xn1, out xn3) )
                    {
                        S = xn3.FirstChild.Value.Trim();
                        // Convert.ToBoolean accepts "true" or "false" in any letter case. Other
                        // text throws and ends parsing with an error.
                        copyonly = Convert.ToBoolean(S);
                    }
                    GetPP(P);

                    // updatesummary
                    if (GetNP(P, "updatesummary", xn1, out xn3))
                    {
                        S = xn3.FirstChild.Value.Trim();
                        updatesummary = Convert.ToBoolean(S);
                    }
                    GetPP(P);

                    // updatelvtohifp
                    if (GetNP(P, "updatelvtohifp", xn1, out xn3))
                    {
                        S = xn3.FirstChild.Value.Trim();
                        updateLVtoHiFP = Convert.ToBoolean(S);
                    }
                    GetPP(P);

                    // updatecoords
                    if (GetNP(P, "updatecoords", xn1, out xn3))
                    {
                        S = xn3.FirstChild.Value.Trim();
                        updateONLYcoords = Convert.ToBoolean(S);
                    }
                    GetPP(P);

                    // buildingfile loading etc.
                    if (GetNP(P, "buildingfile", xn1, out xn3))
                    {
                        GABfile = xn3.FirstChild.Value.Trim();
                    }
                    GetPP(P);
                    if (GetNP(P, "alwaysupdatebld", xn1, out xn3))
                    {
                        // The two matrikkel options add 2 and 1. Both true gives 3; only
                        // createnewunits gives 1.
                        MatrUpdateFlag = MatrUpdateFlag + (Convert.ToBoolean(xn3.FirstChild.Value.Trim()) ? 2 : 0);
                    }
                    GetPP(P);
                    if (GetNP(P, "createnewunits", xn1, out xn3))
                    {
                        MatrUpdateFlag = MatrUpdateFlag + (Convert.ToBoolean(xn3.FirstChild.Value.Trim()) ? 1 : 0);
                    }
                    GetPP(P);
                }
                GetPP(P);       // _ROT_

                // save
                GetPP(P);       // _ROT_
                if (GetNP(P, "save", xn1, out xn2))
                {
                    // tofile
                    if (GetNP(P, "tofile", xn1, out xn3))
                    {
                        // savefile is set only when a filename is given under tofile.
                        if (GetNP(P, "filename", xn1, out xn3))
                        {
                            filesavename = xn3.FirstChild.Value;
                            savefile = true;
                        }
                        GetPP(P);
                    }
                    GetPP(P);

                    // todb
                    if (GetNP(P, "todb", xn1, out xn3))
                    {
                        // The presence of todb alone turns on database saving, even without
                        // further child elements.
                        savedb = true;
                        if (GetNP(P, "mergemode", xn1, out xn3))
                        {
                            S = xn3.FirstChild.Value.Trim().ToUpper();
                            // REPLACE, UPDATE and MANUAL map to three merge modes.
                            // NullstillErstatt cannot be chosen here, and any other word throws.
                            if (S == "REPLACE")
                                mergemode = enFletting.Erstatt;
                            else if (S == "UPDATE")
                                mergemode = enFletting.Oppdater;
                            else if (S == "MANUAL")
                                mergemode = enFletting.Manuell;
                            else
                                throw new Exception("Ukjent flettemetode: " + S);
                        }
                        GetPP(P);
                        if (GetNP(P, "connstring", xn1, out xn3))
                        {
                            connstrsave = xn3.FirstChild.Value.Trim();
                        }
                        GetPP(P);
                        if (GetNP(P, "createdb", xn1, out xn3))
                        {
                            createdb = Convert.ToBoolean(xn3.FirstChild.Value);
                        }
                        GetPP(P);
                        if (GetNP(P, "ignoretimestamp", xn1, out xn3))
                        {
                            ignoretimestamp = Convert.ToBoolean(xn3.FirstChild.Value);
                        }
                        GetPP(P);
                        // deletesit - 1;2;3;MULIG
                        if (GetNP(P, "deletesit", xn1, out xn3))
                        {
                            // Situation names to delete are trimmed and stored in upper case, so
                            // "1;2;mulig" gives 1, 2 and MULIG.
                            S = xn3.FirstChild.Value.Trim();
                            sub = S.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                            for (i = 0; i < sub.Length; i++)
                            {
                                DBsitdelete.Add(sub[i].Trim().ToUpper());
                            }
                        }
                        GetPP(P);
                    }

                    GetPP(P);
                }
                GetPP(P);       // _ROT_

                // closeifok
                if (GetNP(P, "closeifok", xn1, out xn2))
                {
                    // Without this element the default true stays, so command-line runs close
                    // after success unless the job says false.
                    closeifok = Convert.ToBoolean(xn2.FirstChild.Value);
                }
                GetPP(P);

                // Any of the four database-only modes clears the file load, import status,
                // descriptions, reports, file output, table creation and timestamp options. The
                // database save flag, connection strings, situation copies and matrikkel settings
                // stay as read.
                if (copyonly || updatesummary || updateLVtoHiFP || updateONLYcoords)
                {
                    loadfile = false;
                    fileloadname = "";
                    dbimport = false;
                    // Rydd unødvendige elementer
                    sitdescr.Clear();
                    reports.Clear();
                    savefile = false;
                    filesavename = "";
                    createdb = false;
                    ignoretimestamp = false;
                }
            }
            catch (Exception er)
            {
                lock (SignalLock)
                    CU.SetError(Q, er, "Feil ved lesing av '" + Filename + "'", ModName);
                OK = false;
            }
            finally
            {
                // Restores the culture captured on entry even when parsing failed, so the
                // separator change never outlives the call.
                Thread.CurrentThread.CurrentCulture = OrigKultur;
            }

            return OK;
        }

        /// <summary>
        /// Pushes newnode onto P even when nothing is found, joins all entries with "/" and
        /// searches relative to xnr. P holding load and fromdb plus "where" gives
        /// "load/fromdb/where". Returns false when the path does not exist.
        /// </summary>
        private static bool GetNP(ArrayList P, string newnode, XmlNode xnr, out XmlNode xn)
        {
            StringBuilder sb = new StringBuilder();
            P.Add(newnode);
            foreach (string S in P)
            {
                if (sb.Length > 0)
                    sb.Append("/");
                sb.Append(S);
            }
            xn = xnr.SelectSingleNode(sb.ToString());
            if (xn == null)
                return false;
            return true;
        }
        /// <summary>
        /// Removes the last path element. On an empty stack it does nothing, so an extra pop does
        /// not throw.
        /// </summary>
        private static void GetPP(ArrayList P)
        {
            if (P.Count == 0)
                return;
            P.RemoveAt(P.Count - 1);
        }
        /// <summary>
        /// Compares child element names with each mandatory name, ignoring case, and queues one
        /// error per missing name. The result is false if any name is missing, but parsing does not
        /// stop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ChkMandatory(string[] M, XmlNode xn, string F, ConcurrentQueue<typError> Q)
        {
            XmlNodeList XNL = xn.ChildNodes;
            bool OK = true;
            for (int m = 0; m < M.Length; m++)
            {
                bool OKhere = false;
                foreach (XmlNode XN in XNL)
                {
                    if (XN.Name.ToUpper() == M[m].ToUpper())
                    {
                        OKhere = true;
                        break;
                    }
                }
                if (!OKhere)
                {
                    lock (SignalLock)
                        CU.SetError(Q, "ChkMandatory", "Feil i '" + F + "': Element '" + xn.Name + "' inneholder ikke obligatorisk element '" + M[m] + "'", ModName);
                    OK = false;
                }
            }
            return OK;
        }
        /// <summary>
        /// Includes the record number only when RecNum is 0 or more. A negative value means the
        /// error is not tied to a record.
        /// </summary>
        private static void ErrMsg(ConcurrentQueue<typError> Q, Exception ee, string Filename, int RecNum, string Parameter)
        {
            lock (SignalLock)
            {
                if (RecNum >= 0)
                    CU.SetError(Q, ee, "Error in '" + Filename + "', record no. " + RecNum.ToString() + ", parameter '" + Parameter + "'", ModName);
                else
                    CU.SetError(Q, ee, "Error in '" + Filename + "', parameter '" + Parameter + "'", ModName);
            }
        }

        /// <summary>
        /// Same record-number rule as the other overload, with the rejected value quoted in the
        /// message.
        /// </summary>
        private static void ErrMsg(ConcurrentQueue<typError> Q, string FuncName, string Filename, int RecNum, string Parameter, string Value)
        {
            lock (SignalLock)
            {
                if (RecNum >= 0)
                    CU.SetError(Q, FuncName, "Error in '" + Filename + "', record no. " + RecNum.ToString() +
                        ", parameter '" + Parameter + "': Invalid value '" + Value + "'", ModName);
                else
                    CU.SetError(Q, FuncName, "Error in '" + Filename + "', parameter '" + Parameter + "': Invalid value '" + Value + "'", ModName);
            }
        }

        /// <summary>
        /// Fills the factor table Tfac[d, w, m][c] from a nested distribution element. The
        /// element's text is a percentage, optionally ending in %, divided by 100 and required to
        /// lie between 0 and 1 within a tiny tolerance. The element name decides whether it sets
        /// the month, weekday, period or class factor, and its name attribute or from/to attributes
        /// give the index range. The factor is split evenly over that range. Ranges and factors are
        /// passed by value, so each branch of the recursion narrows its own copy.
        /// </summary>
        private static bool SetDistr(XmlNode xn, int snum, ref double[,,][] Tfac, int m1, int m2, double mfac, int w1, int w2, double wfac, int d1, int d2, double dfac, int c1, int c2, double cfac, string Filename, ConcurrentQueue<typError> Q)
        {
            string FunkName="SetDistr";
            bool OK = true;
            double tt = 0;
            XmlNode XNch = xn.FirstChild;
            // Childless nodes return true at once. This includes the text node of a level when
            // that level's children are visited.
            if (XNch == null) return (OK);
            string K = XNch.Value;
            int idx;
            if (K != null)
            {
                K = K.Trim();
                if ((idx = K.IndexOf("%")) >= 0)
                    K = K.Substring(0, idx);
                try
                {
                    // "50%" gives 0.5 and "101%" is rejected as out of range. A non-numeric value
                    // is reported as invalid, and tt stays 0.
                    tt = Convert.ToDouble(K) / 100.0;
                    if ((tt < -1E-12) || (tt > (1.000000000001)))
                    {
                        lock (SignalLock)
                            CU.SetError(Q, FunkName, "Error in '" + Filename + "', record no. " + snum.ToString() +
                                ": Percent value ('" + K + "') out of range", ModName);
                        OK = false;
                    }
                }
                catch (Exception er)
                {
                    lock (SignalLock)
                        CU.SetError(Q, er, "Error in '" + Filename + "', record no. " + snum.ToString() +
                            ": Percent value ('" + K + "') invalid", ModName);
                    OK = false;
                }
            }
            // Negative values inside the tolerance are made positive.
            tt = Math.Abs(tt);
            enDWM type;
            switch (xn.Name)
            {
                case "timedistribution":
                case "no_classes":
                    type = enDWM.None;
                    break;
                case "month":
                    type = enDWM.Month;
                    mfac = tt;
                    break;
                case "weekday":
                    type = enDWM.Weekday;
                    wfac = tt;
                    break;
                case "period":
                    type = enDWM.DEN;
                    dfac = tt;
                    break;
                case "class":
                    type = enDWM.VehicleClass;
                    cfac = tt;
                    break;
                default:
                    lock (SignalLock)
                        CU.SetError(Q, FunkName, "Error in '" + Filename + "', record no. " + snum.ToString() +
                            ": Unknown element '" + xn.Name + "'", ModName);
                    OK = false;
                    return (OK);
            }
            if (type != enDWM.None)
            {
                XmlNode xn_name, xn_from, xn_to;
                int to, from;
                int factor = 1;
                xn_name = xn.Attributes.GetNamedItem("name");
                xn_from = xn.Attributes.GetNamedItem("from");
                xn_to = xn.Attributes.GetNamedItem("to");
                from = -1;
                to = -1;
                if (xn_name != null)
                {
                    from = GetIdx(xn_name.FirstChild.Value, type, null);
                    to = from;
                }
                else if ((xn_from != null) && (xn_to != null))
                {
                    from = GetIdx(xn_from.FirstChild.Value, type, null);
                    to = GetIdx(xn_to.FirstChild.Value, type, null);
                }
                if ((from < 0) || (to < 0))
                {
                    lock (SignalLock)
                        CU.SetError(Q, FunkName, "Error in '" + Filename + "'', record no. " + snum.ToString() +
                            ": Unknown attribute value", ModName);
                    OK = false;
                }
                else
                {
                    // The factor is shared across the range: period from day to evening with 60%
                    // covers indices 0 and 1, giving 0.6 / 2 = 0.3 per period.
                    factor = to - from + 1;
                    switch (type)
                    {
                        case enDWM.Month:
                            m1 = from; m2 = to;
                            mfac = mfac / factor;
                            break;
                        case enDWM.Weekday:
                            w1 = from; w2 = to;
                            wfac = wfac / factor;
                            break;
                        case enDWM.DEN:
                            d1 = from; d2 = to;
                            dfac = dfac / factor;
                            break;
                        case enDWM.VehicleClass:
                            c1 = from; c2 = to;
                            cfac = cfac / factor;
                            break;
                    }
                }
            }
            // Cells are written at the deepest level present: a class element, or a period,
            // weekday or month element with no deeper level below it. The value is the product of
            // the four current factors, written for every index combination in the four ranges. An
            // index outside Tfac's bounds throws, and the exception is caught and reported.
            if ((xn.Name == "class") ||
                ((xn.Name == "period") && (xn.SelectSingleNode("class") == null)) ||
                ((xn.Name == "weekday") && (xn.SelectSingleNode("class") == null) && (xn.SelectSingleNode("period") == null)) ||
                ((xn.Name == "month") && (xn.SelectSingleNode("class") == null) && (xn.SelectSingleNode("period") == null) && (xn.SelectSingleNode("weekday") == null)))
            {
                try
                {
                    for (int m = m1; m <= m2; m++)
                    {
                        for (int w = w1; w <= w2; w++)
                        {
                            for (int d = d1; d <= d2; d++)
                            {
                                for (int c = c1; c <= c2; c++)
                                {
                                    Tfac[d, w, m][c] = mfac * wfac * dfac * cfac;
                                }
                            }
                        }
                    }
                }
                catch (Exception er)
                {
                    lock (SignalLock)
                        CU.SetError(Q, er, "Error in '" + Filename + "', record no. " + snum.ToString(), ModName);
                    OK = false;
                }
            }
            else
            {
                // Higher levels recurse into every child. Because of the && short-circuit, once a
                // child fails the remaining children are not visited.
                foreach (XmlNode XN in xn.ChildNodes)
                {
                    OK = OK && SetDistr(XN, snum, ref Tfac, m1, m2, mfac, w1, w2, wfac, d1, d2, dfac, c1, c2, cfac, Filename, Q);
                }
            }
            return (OK);
        }
        /// <summary>
        /// Converts an attribute value to a zero-based index for the given dimension. English month
        /// names give 0 to 11, weekdays give MONDAY 0 to SUNDAY 6, and DAY, EVENING and NIGHT give
        /// 0 to 2, all ignoring case. Class and source height are one-based numbers, so "3" gives
        /// 2, while "0" or non-numeric text gives -1. Speedkmh compares the upper-cased text with
        /// the entries of vals as given. Unknown text or type gives -1.
        /// </summary>
        private static int GetIdx(string S, enDWM type, string[] vals)
        {
            if (type == enDWM.Month)
            {
                switch (S.Trim().ToUpper())
                {
                    case "JANUARY": return (0);
                    case "FEBRUARY": return (1);
                    case "MARCH": return (2);
                    case "APRIL": return (3);
                    case "MAY": return (4);
                    case "JUNE": return (5);
                    case "JULY": return (6);
                    case "AUGUST": return (7);
                    case "SEPTEMBER": return (8);
                    case "OCTOBER": return (9);
                    case "NOVEMBER": return (10);
                    case "DECEMBER": return (11);
                    default: return (-1);
                }
            }
            else if (type == enDWM.Weekday)
            {
                switch (S.Trim().ToUpper())
                {
                    case "MONDAY": return (0);
                    case "TUESDAY": return (1);
                    case "WEDNESDAY": return (2);
                    case "THURSDAY": return (3);
                    case "FRIDAY": return (4);
                    case "SATURDAY": return (5);
                    case "SUNDAY": return (6);
                    default: return (-1);
                }
            }
            else if (type == enDWM.DEN)
            {
                switch (S.Trim().ToUpper())
                {
                    case "DAY": return (0);
                    case "EVENING": return (1);
                    case "NIGHT": return (2);
                    default: return (-1);
                }
            }
            else if (type == enDWM.VehicleClass)
            {
                int c;

                try
                {
                    c = Convert.ToInt32(S.Trim()) - 1;
                }
                catch
                {
                    c = -1;
                }
                return (c);
            }
            else if (type == enDWM.SourceHeight)
            {
                int c;

                try
                {
                    c = Convert.ToInt32(S.Trim()) - 1;
                }
                catch
                {
                    c = -1;
                }
                return (c);
            }
            else if (type == enDWM.Speedkmh)
            {
                string s = S.Trim().ToUpper();
                for (int i = 0; i < vals.Length; i++)
                {
                    if (s == vals[i]) return (i);
                }
                return (-1);
            }
            return (-1);
        }

        /// <summary>
        /// Checks that every mandatory key is present in the Hashtable and queues one error per
        /// missing key. Null arguments return false without any message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ChkMandatory(string[] M, Hashtable P, string F, ConcurrentQueue<typError> Q)
        {
            if ((M == null) || (P == null))
                return false;

            bool OK = true;

            for (int m = 0; m < M.Length; m++)
            {
                if (!P.Contains(M[m]))
                {
                    lock (SignalLock)
                        CU.SetError(Q, 1, "Error: '" + F + "' does not contain mandatory parameter '" + M[m] + "'", ModName);
                    OK = false;
                }
            }
            return OK;
        }
    }
}
