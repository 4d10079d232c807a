/*
 * Runs the main MDI window: Load creates one clsInMod, and most menu handlers take the IO slot
 * with GetIOLock, hide the building table and pass the work to Import.OnImport or Database.OnDbIO.
 * Background work is tracked through the StoppIO and StoppBatchIO signals in InMod.signal, which
 * are read and written under clsInMod.SignalLock. InMod_OnMessage shows queued errors and stores
 * the newest progress message. A 100 ms timer displays that message and reopens the building table
 * once both signals are back to Continue. Window geometry, the reduced-spectrum flag, recent
 * databases and column visibility live in the "main" module of the oppsett settings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using Innemodul;

using CommonUtils;

namespace Støybygg_3
{
    public partial class mdiStøyBygg : Form
    {
        /// <summary>
        /// Command-line arguments, kept from the constructor until Load passes them to clsInMod.
        /// </summary>
        private string[] StartArgs;
        /// <summary>
        /// File paths of recently connected databases, newest first. updateRecentDBList caps the
        /// list at 10 entries. ApplySettings replaces it with the stored "lastdatabases" setting.
        /// </summary>
        List<string> recentDBs = new List<string>();

        /// <summary>
        /// The single open construction editor, or null. Konstruk_FormClosed sets it back to null
        /// so the menu can open a new editor.
        /// </summary>
        private frmKonstruksjoner EditKonstruk;
        /// <summary>
        /// The single open configuration editor, or null. EditKonfig_FormClosed sets it back to
        /// null.
        /// </summary>
        private frmKonfigurasjon EditKonfig;
        /// <summary>
        /// Stays null until Load runs. Resize, Move and FormClosing test for this; the other
        /// handlers assume Load has already run.
        /// </summary>
        private clsInMod InMod;
        /// <summary>
        /// Set by InMod_OnMessage when progress arrives, and cleared by tmrAnimate_Tick after it
        /// shows the message.
        /// </summary>
        private bool NewProgress;
        /// <summary>
        /// The newest progress message. It is written in InMod_OnMessage and read in
        /// tmrAnimate_Tick, both under ProgressLock.
        /// </summary>
        private typProgress LastProgress;
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread. It is started in Load and stopped
        /// in FormClosing.
        /// </summary>
        Timer tmrAnimate = new Timer();
        /// <summary>
        /// Guards only LastProgress; the signal fields use clsInMod.SignalLock instead.
        /// </summary>
        private object ProgressLock = new object();


        /// <summary>
        /// Only stores the arguments and builds the controls. InMod does not exist until Load.
        /// </summary>
        public mdiStøyBygg(string[] args)
        {
            StartArgs = args;

            // Must come first: it creates dummyMenu, which the next lines fill.
            InitializeComponent();
            // Legg til ikke-synlig menyknapp med shortcut for hjelp
            ToolStripMenuItem TSDummyMenu = new ToolStripMenuItem { Size = new Size(0, 0), ShortcutKeys = Keys.F1 };
            // Shares its handler with the visible help menu item, so F1 and the menu open the same
            // help file.
            TSDummyMenu.Click += hjelpToolStripMenuItem_Click;

            // Legg til knapp i dummy-menyen
            dummyMenu.Items.Add(TSDummyMenu);
        }


        /// <summary>
        /// Creates InMod, applies the stored settings, starts the timer, then sets the title and
        /// the database label.
        /// </summary>
        private void mdiStøyBygg_Load(object sender, EventArgs e)
        {
            // Opprett Innemodul
            typInModKonfigurasjon InModKonfig = new typInModKonfigurasjon
            {
                mdiParent = this
            };

            // The form is passed as mdiParent, and InMod_OnMessage is the callback through which
            // queued errors and progress reach this window.
            InMod = new clsInMod(InModKonfig, StartArgs, InMod_OnMessage, Icon);

            // Must follow the creation of InMod, because ApplySettings reads
            // InMod.signal.InModKonfig.oppsett and sets InMod.CurrSit and CurrKld.
            ApplySettings();

            // The timer starts only once InMod exists, because every tick dereferences it.
            tmrAnimate.Interval = 100;
            tmrAnimate.Tick += tmrAnimate_Tick;
            tmrAnimate.Start();

            this.Text = Application.ProductName + " v." + Application.ProductVersion;
            // Shows the connection described by the settings; no connection is tested here.
            VisDatabaseInfo();
        }

        /// <summary>
        /// Reads the "main" module: window placement, the current situation and source by name, the
        /// reduced-spectrum flag and the recent database list.
        /// </summary>
        private void ApplySettings()
        {            
            Oppsett oppsett = InMod.signal.InModKonfig.oppsett;

            CommonUtils.CU.SetFormPositionFromSettings("main", this, oppsett, 0, 0, true, 1000, 350);

            // Sitnavn
            string? nvn = oppsett.GetSettingS("main", "sitnavn", "Basis");
            // A situation is looked up only when the setting yields a name; "Basis" is the default
            // passed in.
            if (nvn != null)
            {
                InMod.CurrSit = InMod.signal.InModKonfig.konfig.FinnSituasjon(nvn);
            }

            // Kildenavn
            string? kldnvn = oppsett.GetSettingS("main", "kldnavn", "Veg");
            // Same for the source, with "Veg" as the default passed in.
            if (kldnvn != null)
            {
                InMod.CurrKld = InMod.signal.InModKonfig.konfig.FinnKilde(kldnvn);
            }

            // Redusert frekvensett
            bool redfrek = oppsett.GetSettingB("main", "redfrek", true); // True som default
            // This also recalculates every building, so each call of ApplySettings, and therefore
            // ReApplySettings, triggers a full recalculation unless CheckIOLock stops it.
            SettRedFrekFlagg(redfrek);


            // Eventuelle brukte databaser.
            List<string> DBList = new();
            // The stored list replaces the field. This is how the order written by the connect
            // handlers survives a restart.
            recentDBs = (List<string>?)oppsett.GetSetting("main", "lastdatabases", DBList);
        }

        /// <summary>
        /// Reloads this form's settings, then has InMod reapply its own settings, passing true.
        /// </summary>
        private void ReApplySettings()
        {
            ApplySettings();
            InMod.ReApplySettings(true);
        }

        /// <summary>
        /// Sets the reduced-spectrum flag, shows it in the menu and the red status label, stores
        /// it, then recalculates all buildings.
        /// </summary>
        private void SettRedFrekFlagg(bool redfrek)
        {
           // When CheckIOLock returns true nothing changes: the menu check, the stored setting and
           // clsInMod.UseReducedSpectrum all keep their old values.
           if (InMod.CheckIOLock()) { return; }

            TSRedFrek.Checked = redfrek;
            InMod.signal.InModKonfig.oppsett.AddSetting("main", "redfrek", redfrek);

            if (redfrek)
            {
                // A static flag; later database calls read it again, since every OnDbIO call below
                // passes clsInMod.UseReducedSpectrum.
                clsInMod.UseReducedSpectrum = true;
                toolStripFreqFlag.Text = clsInMod.ReducedSpecText;
            }
            else
            {
                clsInMod.UseReducedSpectrum = false;
                toolStripFreqFlag.Text = "";
            }

            // Gjør en reberegning
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // Runs synchronously on the UI thread with Hybrid data width and the new flag,
                // which is why the cursor is switched to a wait cursor first.
                clsImport.CalcBygninger(InMod.bygninger, "Reberegning", enDatabredde.Hybrid, clsInMod.UseReducedSpectrum, InMod.signal);

                // The table is refreshed only if one is open; with none open, the timer will later
                // build a fresh one.
                if (InMod.ByggTabell != null) { InMod.ByggTabell.RefreshViews(); }
            }
            finally
            {
                // Runs even when the calculation throws. The final "Ferdig!" message has Pågår
                // false, so it goes into the same queue as other progress messages and ends the
                // run.
                lock (clsInMod.SignalLock)
                {

                    // Melding til progresjonsvindu om at reberegning er avsluttet
                    InMod.signal.MsgQueue.Enqueue(new typProgress("Reberegning", "Ferdig!",
                        0f, TimeSpan.Zero, false));
                }
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Width and height are saved only in the Normal state, so maximizing or minimizing never
        /// overwrites the restored size. The state codes are 0 for normal, -1 for minimized and 1
        /// for maximized.
        /// </summary>
        private void mdiStøyBygg_Resize(object? sender, EventArgs? e)
        {
            // Resize can fire before Load has created InMod; nothing is stored then.
            if (InMod == null) {return;}

            // Innemodul
            Oppsett oppsett = InMod.signal.InModKonfig.oppsett;

            if (WindowState == FormWindowState.Normal)
            {
                oppsett.AddSetting("main", "sizex", this.Width);
                oppsett.AddSetting("main", "sizey", this.Height);
                oppsett.AddSetting("main", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
            {
                oppsett.AddSetting("main", "state", -1);
            }
            else if (WindowState == FormWindowState.Maximized)
            {
                oppsett.AddSetting("main", "state", 1);
            }
        }

        /// <summary>
        /// Mirrors the Resize handler: the position is saved only while the window is Normal, with
        /// the same state codes.
        /// </summary>
        private void mdiStøyBygg_Move(object sender, EventArgs e)
        {
            if (InMod == null) {return;}


            // Innemodul
            Oppsett oppsett = InMod.signal.InModKonfig.oppsett;

            if (WindowState == FormWindowState.Normal)
            {
                oppsett.AddSetting("main", "posx", Left);
                oppsett.AddSetting("main", "posy", Top);
                oppsett.AddSetting("main", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
            {
                oppsett.AddSetting("main", "state", -1);
            }
            else if (WindowState == FormWindowState.Maximized)
            {
                oppsett.AddSetting("main", "state", 1);
            }
        }

        /// <summary>
        /// Shutdown, MDI, owner and Application.Exit closes are not asked about (Avslutt has asked
        /// already); the others go through SpørOmAvslutting. Then settings are saved, the
        /// reference link stopped, and a running I/O job is told to stop and waited for.
        /// </summary>
        private void mdiStøyBygg_FormClosing(object sender, FormClosingEventArgs e)
        {
            bool Shutdown = false;

            // Any close reason not listed here, such as None, leaves Shutdown false, so the user
            // is asked.
            switch (e.CloseReason)
            {
                case CloseReason.WindowsShutDown:
                case CloseReason.MdiFormClosing:
                case CloseReason.FormOwnerClosing:
                case CloseReason.ApplicationExitCall:
                    Shutdown = true;
                    break;
                case CloseReason.UserClosing:
                case CloseReason.TaskManagerClosing:
                    Shutdown = false;
                    break;
            }

            // Load never created InMod: close without asking and without saving settings.
            if (InMod == null) {return;}

            if (!Shutdown && !SpørOmAvslutting())
            {
                e.Cancel = true;
                return;
            }

            // The timer is no part of the form's components: once the window closes it must not
            // open the building table again.
            tmrAnimate.Stop();

            // Writes every setting gathered during the session, including window geometry and the
            // recent database list.
            InMod.signal.InModKonfig.oppsett.SaveSettings(InMod.signal);

            InMod.StopRefLink();

            // Prøver å gå pent ut av programmet
            lock (clsInMod.SignalLock)
            {
                // Only a job holding StoppIO is told to abort here; StoppBatchIO is not changed on
                // close.
                if (InMod.signal.StoppIO.stoppSignal == enuStoppSignal.stoppIO)
                {
                    InMod.signal.StoppIO.stoppSignal = enuStoppSignal.Abort;
                }
            }
            // Comes after the abort request, so a job that polls the signal has already been told
            // to stop before this wait.
            InMod.WaitForIOLockRelease();
        }

        /// <summary>
        /// Asks whether to end the program, default No. The changed-buildings warning replaces the
        /// whole question, including the note about active processes.
        /// </summary>
        private bool SpørOmAvslutting()
        {
            bool Aktiv = false;
            // Changes only count while buildings remain in memory, so an emptied memory never
            // triggers the loss warning.
            bool Endret = InMod.signal.InModStatus.BygningerErEndret && InMod.bygninger.Count > 0;

            lock (clsInMod.SignalLock)
            {
                // Any value other than Continue counts as active, so a job that is already
                // aborting still adds the note.
                if (InMod.signal.StoppIO.stoppSignal != enuStoppSignal.Continue) { Aktiv = true; }
                if (InMod.signal.StoppBatchIO.stoppSignal != enuStoppSignal.Continue) { Aktiv = true; }
            }

            string spm = "Ønsker du å avslutte Støybygg?";

            if (Aktiv) { spm += "\n\nNB: Aktive prosesser vil bli avsluttet!"; }
            if (Endret)
            {
                spm = "BYGNINGER I MINNET ER ENDRET!\n" +
                      "DISSE ENDRINGENE VIL GÅ TAPT VED AVSLUTNING!\n\n" +
                      "Ønsker du likevel å avslutte Støybygg?";
            }

            // MessageBoxDefaultButton.Button2 makes No the default, so Enter keeps the program
            // running; only Yes returns true.
            return MessageBox.Show(spm, "Avslutte Støybygg", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }


        /// <summary>
        /// Called by InMod with queued errors and progress messages. It shows the errors and
        /// records only the newest progress message for the timer.
        /// </summary>
        private void InMod_OnMessage(ConcurrentQueue<typError> NewErrorMessages, Queue<typProgress> ProgressMessages)
        {
            // InMod's message timer calls from the thread pool; Mono's Windows Forms leaves a
            // message box made on such a thread behind, so the call is handed to the UI thread.
            if (InvokeRequired)
            {
                // Invoke blocks until the UI thread has run this method again with the same
                // queues.
                Invoke(new dlgOnMessageEventHandler(InMod_OnMessage), NewErrorMessages, ProgressMessages);
                return;
            }

            if (NewErrorMessages != null)
            {
                // Drains the concurrent queue. Each error is dequeued whether or not it is then
                // shown.
                while (NewErrorMessages.Count > 0)
                {
                    bool dequeued = NewErrorMessages.TryDequeue(out typError msg);

                    // Ved stop: undertrykk feilmelding i forbindelse med aktive database-connections el.
                    bool stopworks;
                    lock (clsInMod.SignalLock)
                    {
                        // While StoppBatchIO is in stoppIO, as TSOppgavefil_Click sets it, each
                        // error is dropped without a message box. The signal is read again for
                        // every message.
                        stopworks = InMod.signal.StoppBatchIO.stoppSignal == enuStoppSignal.stoppIO; // Filimport
                    }


                    if (dequeued && !stopworks)
                    {
                        MessageBox.Show(CU.FormatErrorString(msg, true), "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }


            if (ProgressMessages != null)
            {
                if (ProgressMessages.Count > 0)
                {
                    NewProgress = true;
                    lock (ProgressLock)
                    {
                        // Only the last message counts; for example, with three queued messages,
                        // the third is shown and the first two are never displayed. Last() does
                        // not remove anything from the queue.
                        LastProgress = ProgressMessages.Last();
                    }
                }
            }
        }

        /// <summary>
        /// Every 100 ms on the UI thread: opens the building table once no job holds either
        /// signal, shows the newest progress message, the data width and the changed flag in the
        /// title.
        /// </summary>
        private void tmrAnimate_Tick(object? sender, EventArgs? e)
        {
            bool Start;

            // Bygningstabell åpnes når ingen prosesser er aktive
            lock (clsInMod.SignalLock)
            {
                Start = (InMod.signal.StoppIO.stoppSignal == enuStoppSignal.Continue);
                Start &= (InMod.signal.StoppBatchIO.stoppSignal == enuStoppSignal.Continue);
            }

            // Handlers hide the table before starting a job. The table is created here only while
            // no job holds either signal and no table exists, and it opens maximized.
            if (Start && InMod.ByggTabell == null)
            {
                InMod.ByggTabell = InMod.GUI.InitByggTabell(InMod, InMod.CurrSit, InMod.CurrKld);
                InMod.ByggTabell.WindowState = FormWindowState.Maximized;
                InMod.ByggTabell.SetLastWindows();
            }

            // Visning av aktuelle fremdriftsmåler
            if (NewProgress)
            {
                typProgress Progress;
                lock (ProgressLock)
                {
                    Progress = LastProgress;
                }

                // The status text takes the form "time: process: description".
                toolStripLabel.Text = Progress.MeldingsTid + ": " + Progress.Prosess + ": " + Progress.Beskrivelse;
                // A negative ProsentFerdig means no known percentage: the bar runs as a marquee.
                if (Progress.ProsentFerdig < 0)
                {
                    if (toolStripProgressBar.Style != ProgressBarStyle.Marquee) { toolStripProgressBar.Style = ProgressBarStyle.Marquee; }
                    toolStripProgressBar.Value = 0;
                }
                else
                {
                    if (toolStripProgressBar.Style != ProgressBarStyle.Blocks) { toolStripProgressBar.Style = ProgressBarStyle.Blocks; }
                    // The cast truncates the percentage, so 37.8 shows as 37.
                    toolStripProgressBar.Value = (int)Progress.ProsentFerdig;
                }
                // Cleared only after the message has been applied, so the next tick does nothing
                // until new progress arrives.
                NewProgress = false;

                // A message with Pågår false hides the bar.
                toolStripProgressBar.Visible = Progress.Pågår;
            }

            // Visning av databredde og tittel
            string txt = "Databredde: " + clsInMod.enBredde2Str(InMod.signal.InModKonfig.konfig.databredde);
            // Compared first so the label and the title below are set only when their text
            // changes, not on every 100 ms tick.
            if (toolStripDatabredde.Text != txt) { toolStripDatabredde.Text = txt; }

            string T = Application.ProductName + " v." + Application.ProductVersion;
            if (InMod.signal.InModStatus.BygningerErEndret) { T += " [bygninger endret]"; }
            if (Text != T) { Text = T; }
        }

        /// <summary>
        /// The usual menu pattern: when GetIOLock refuses, nothing happens. On success, the table
        /// is hidden and the import gets the IO slot.
        /// </summary>
        private void toolImpFile_Click(object sender, EventArgs e)
        {
            // Sjekke tilgjengelighet til IO-port er flyttet til InMod
            if (InMod.GetIOLock("Fil Import", "Støybygg"))
            {
                InMod.SkjulTabell();
                // A file import with the Pre merge mode and the BredTabell data width; the two
                // empty strings are passed as given.
                InMod.Import.OnImport(enImpSource.ArkivFil, enFletting.Pre, enDatabredde.BredTabell, "", "");
            }
        }

        private void toolExpFile_Click(object sender, EventArgs e)
        {
            // With no buildings in memory, the export returns before it takes the IO slot.
            if (InMod.bygninger.Count == 0) {return;}
            
            if (InMod.GetIOLock("Fil Eksport", "Støybygg"))
            {
                InMod.SkjulTabell();
                InMod.Import.OnImport(enImpSource.EksportFil, enFletting.Ingen, enDatabredde.BredEksport, "", "");
            }
        }

        /// <summary>
        /// Asks first, with No as the default, and takes the IO slot only after Yes.
        /// </summary>
        private void TSNullstill_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Ønsker du å fjerne alle data fra minnet?", "Fjerne alle data?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            if (InMod.GetIOLock("Fil Eksport", "Støybygg"))
            {
                InMod.SkjulTabell();
                // The table is hidden before memory is cleared, and the timer builds a new one
                // once the signals are Continue.
                InMod.SlettAlt();
            }
        }

        /// <summary>
        /// Same order as TSNullstill_Click: confirm, take the slot, hide the table, then remove
        /// only the owner information.
        /// </summary>
        private void TSNullstillEierInfo_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Ønsker du å fjerne all informasjon om eiere av bruksenheter fra bygningene i minnet?", "Fjerne all informasjon om eiere?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            if (InMod.GetIOLock("Fil Eksport", "Støybygg"))
            {
                InMod.SkjulTabell();
                InMod.SlettEierInfo();
            }
        }


        /// <summary>
        /// Splits a file through OnImport with the FilOppdeling source, no merging and the
        /// BredEksport data width.
        /// </summary>
        private void TSFilSplitt_Click(object sender, EventArgs? e)
        {
             
            if (InMod.GetIOLock("Fil oppdeling", "Støybygg"))
            {
                InMod.SkjulTabell();
                InMod.Import.OnImport(enImpSource.FilOppdeling, enFletting.Ingen, enDatabredde.BredEksport, "", "");
            }
        }

        /// <summary>
        /// Runs a task file. It uses the batch signal instead of GetIOLock.
        /// </summary>
        private void TSOppgavefil_Click(object sender, EventArgs e)
        {            
            OpenFileDialog Dia = new()
            {
                Title = "Velg oppgavefil som skal kjøres",
                Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*",
                FileName = ""
            };

            // Cancelling the file dialog leaves both signals untouched.
            if (Dia.ShowDialog() != DialogResult.OK) { return; }

            string fil = Dia.FileName;
            lock (clsInMod.SignalLock)
            {
                // Marking the batch slot busy keeps the timer from reopening the table and
                // suppresses error boxes in InMod_OnMessage until the batch signal returns to
                // Continue.
                InMod.signal.StoppBatchIO.stoppSignal = enuStoppSignal.stoppIO;
            }

            InMod.SkjulTabell();
            // The task file runs with false as its second argument; the table is hidden first.
            InMod.RunTaskXMLFile(fil, false);
        }

        /// <summary>
        /// Shared by the four Avbryt items: a job holding StoppIO or StoppBatchIO is asked to
        /// stop; an idle slot, or one already stopping, is left alone.
        /// </summary>
        private void toolCancelImport_Click(object sender, EventArgs e)
        {
            lock (clsInMod.SignalLock)
            {
                if (InMod.signal.StoppIO.stoppSignal == enuStoppSignal.stoppIO)
                {
                    InMod.signal.StoppIO.stoppSignal = enuStoppSignal.Abort;
                }

                if (InMod.signal.StoppBatchIO.stoppSignal == enuStoppSignal.stoppIO)
                {
                    InMod.signal.StoppBatchIO.stoppSignal = enuStoppSignal.Abort;
                }
            }
        }

        /// <summary>
        /// Application.Exit raises FormClosing with ApplicationExitCall, which skips the question,
        /// so the user is asked only once.
        /// </summary>
        private void TSFilAvslutt_Click(object sender, EventArgs e)
        {
            // Avslutt ikke før minne og database er rene
            if (SpørOmAvslutting()) { Application.Exit(); }
        }

/////////////////// DB-meny ///////////////////
        private void toolGetDB_Click(object? sender, EventArgs? e)
        {
            // Sjekk at ikke data i minnet allerede er endret
            if (InMod.signal.InModStatus.BygningerErEndret && 
                    InMod.bygninger.Count > 0 &&
                    MessageBox.Show("ADVARSEL: BYGNINGER I MINNET ER ENDRET!\nDISSE ENDRINGENE VIL GÅ TAPT NÅR DATA HENTES FRA DATABASE!\n\nØnsker du å hente data fra database?",
                    "Forkaste endringer?",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            { return; }

            if (InMod.GetIOLock("DB Innlesing", "Støybygg"))
            {
                InMod.SkjulTabell();
                // Replaces memory without merging (Ingen) and reads with the BredTabell data
                // width.
                InMod.Database.OnDbIO(enDbIO.GetDB, null, enDatabredde.BredTabell, enFletting.Ingen, -1, false, "", "", false, clsInMod.UseReducedSpectrum);
            }
        }

        private void toolStoreDB_Click(object sender, EventArgs e)
        {
            if (InMod.GetIOLock("DB Lagring", "Støybygg"))
            {
                InMod.SkjulTabell();
                // Unlike fetching and importing, storing uses the configured data width from
                // konfig.databredde.
                InMod.Database.OnDbIO(enDbIO.StoreDB, null, InMod.signal.InModKonfig.konfig.databredde, enFletting.Ingen, 0, false, "", "", false, clsInMod.UseReducedSpectrum);
            }
        }

        private void toolImportDB_Click(object sender, EventArgs e)
        {
            if (InMod.GetIOLock("DB Import", "Støybygg"))
            {
                InMod.SkjulTabell();
                // Differs from fetching by the Pre merge mode, so database rows are combined with
                // the buildings already in memory.
                InMod.Database.OnDbIO(enDbIO.ImportDB, null, enDatabredde.BredTabell, enFletting.Pre, -1, false, "", "", false, clsInMod.UseReducedSpectrum);
            }
        }

        /// <summary>
        /// The submenu is rebuilt each time it opens, so changes to recentDBs show up without any
        /// other refresh.
        /// </summary>
        private void TSDBConnect_DropDownOpening(object sender, EventArgs e)
        {
            ToolStripMenuItem sMenu;
            ToolStripMenuItem? src = sender as ToolStripMenuItem;

            src.DropDownItems.Clear();

            sMenu = new ToolStripMenuItem();
            sMenu.Text = "Velg database...";
            sMenu.Click += toolConnectDB_Click;
            src.DropDownItems.Add(sMenu);

            ToolStripSeparator sSep = new ToolStripSeparator();
            src.DropDownItems.Add(sSep);

            // With no recent databases, the submenu holds only the dialog item and the separator.
            if (recentDBs.Count == 0) {return;}

            // Ellers skriv tidligere databasetilkobling
            foreach (string db in recentDBs)
            {
                sMenu = new ToolStripMenuItem();
                sMenu.Text = db;
                sMenu.Click += MenuRecentDatabase_Click;
                src.DropDownItems.Add(sMenu);
            }
        }

        /// <summary>
        /// Opens the connection dialog. This handler does not hand the work to OnDbIO, so it sets
        /// the IO slot back to idle itself. A database file that connects goes first in the
        /// recent list.
        /// </summary>
        private void toolConnectDB_Click(object? sender, EventArgs? e)
        {
            if (!InMod.GetIOLock("DB Oppkobling", "Støybygg")) {return;}

            if (clsDatabase.TestConnectToDB(InMod.signal))
            {
                DBInf db = InMod.signal.InModKonfig.oppsett.dbinfo;
                // Only file-based connections with a non-blank file name enter the recent list;
                // Oracle, ODBC and ADO connections never do.
                if ((db.connType == enDBConntype.SQLite || db.connType == enDBConntype.MDB) && db.filename.Trim().Length > 0)
                {
                    updateRecentDBList(db.filename);
                    // Stored at once in memory, and written to disk by SaveSettings.
                    InMod.signal.InModKonfig.oppsett.AddSetting("main", "lastdatabases", recentDBs);
                }
            }

            // Runs whether or not the connection test passed, so the label always shows what the
            // settings now describe.
            VisDatabaseInfo();

            lock (clsInMod.SignalLock)
            {
                InMod.signal.StoppIO.stoppSignal = enuStoppSignal.Continue;
            }
        }

        /// <summary>
        /// Connects straight to the recent database named by the item text, and moves it to the
        /// front of the list. The IO slot is taken and released as in toolConnectDB_Click.
        /// </summary>
        private void MenuRecentDatabase_Click(object? sender, EventArgs? e)
        {
            // The item text is the database path, as set in TSDBConnect_DropDownOpening.
            string fil = ((ToolStripMenuItem)sender).Text;

            if (!InMod.GetIOLock("DB Oppkobling", "Støybygg")) {return;}

            // A failed connection leaves the recent list unchanged.
            if (clsDatabase.TestConnectToDB(InMod.signal, fil))
            {
                updateRecentDBList(fil);
                InMod.signal.InModKonfig.oppsett.AddSetting("main", "lastdatabases", recentDBs);
            }

            VisDatabaseInfo();

            lock (clsInMod.SignalLock)
            {
                InMod.signal.StoppIO.stoppSignal = enuStoppSignal.Continue;
            }
        }

        /// <summary>
        /// The lock is taken before the two confirmations (both default No), so each No releases
        /// it; OnDbIO releases it otherwise.
        /// </summary>
        private void toolCreateDB_Click(object sender, EventArgs e)
        {
            if (!InMod.GetIOLock("Lage ny DB", "Støybygg")) {return;}

            if (MessageBox.Show("Ønsker du å opprette alle tabeller som er nødvendig for støybygg?\n\n" +
                "ADVARSEL: Eventuelle eksisterende tabeller, inkludert alle data, vil bli slettet!",
                "Opprette ny tabellstruktur", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                lock (clsInMod.SignalLock)
                {
                    InMod.signal.StoppIO.stoppSignal = enuStoppSignal.Continue;
                }
                return;
            }

            if (MessageBox.Show("Endringer gjelder denne databasen:\n\n" + clsDatabase.GetDBDescription(InMod.signal) +
                "\n\nER DETTE KORREKT DATABASE?",
                "Opprette ny tabellstruktur", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                lock (clsInMod.SignalLock)
                {
                    InMod.signal.StoppIO.stoppSignal = enuStoppSignal.Continue;
                }
                return;
            }

            InMod.SkjulTabell();
            // Builds the table structure in the connected database, using the Irrelevant data
            // width and merge mode.
            InMod.Database.OnDbIO(enDbIO.ByggDB_CREATE, "", enDatabredde.Irrelevant, enFletting.Irrelevant, 0, false, "", "", false, clsInMod.UseReducedSpectrum);
        }


        /// <summary>
        /// Moves a path to the front of the list. For example, [A, B, C] with B gives [B, A, C],
        /// and an 11th entry drops the oldest one.
        /// </summary>
        private void updateRecentDBList(string fil)
        {
            // Uses string equality, so two spellings of one path count as separate entries.
            if (recentDBs.Contains(fil))
                recentDBs.Remove(fil);

            recentDBs.Insert(0, fil);

            while (recentDBs.Count > 10)
                recentDBs.RemoveAt(recentDBs.Count - 1);

        }

        /// <summary>
        /// The three Matrikkel update handlers differ only in source and lock label; all use
        /// PostVask merging and the Hybrid data width.
        /// </summary>
        private void toolVaskMatrFil_Click(object sender, EventArgs e)
        {
            if (InMod.GetIOLock("Matrikkel Oppdatering", "Støybygg"))
            {
                InMod.SkjulTabell();
                InMod.Import.OnImport(enImpSource.MatrikkelVask, enFletting.PostVask, enDatabredde.Hybrid, "", "");
            }
        }

        private void toolVaskMatrDB_Click(object sender, EventArgs e)
        {
            if (InMod.GetIOLock("Matrikkel Oppdatering", "Støybygg"))
            {
                InMod.SkjulTabell();
                InMod.Import.OnImport(enImpSource.MatrikkelDB, enFletting.PostVask, enDatabredde.Hybrid, "", "");
            }
        }
        private void toolVaskMatrEierDB_Click(object sender, EventArgs e)
        {
            if (InMod.GetIOLock("Matrikkel Eier-oppdatering", "Støybygg"))
            {
                InMod.SkjulTabell();
                InMod.Import.OnImport(enImpSource.MatrikkelEierDB, enFletting.PostVask, enDatabredde.Hybrid, "", "");
            }
        }

        /// <summary>
        /// The four import handlers share the Pre merge mode and the Hybrid data width, and differ
        /// only in source and lock label.
        /// </summary>
        private void toolImpCadna_Click(object sender, EventArgs e)
        {
            if (InMod.GetIOLock("CADNA Import", "Støybygg"))
            {
                InMod.SkjulTabell();
                InMod.Import.OnImport(enImpSource.Cadna, enFletting.Pre, enDatabredde.Hybrid, "", "");
            }
        }

        private void toolImpCadna_2_Click(object sender, EventArgs e)
        {
            if (InMod.GetIOLock("CADNA Import (utvidet)", "Støybygg"))
            {
                InMod.SkjulTabell();
                InMod.Import.OnImport(enImpSource.CadnaUtv, enFletting.Pre, enDatabredde.Hybrid, "", "");
            }
        }

        private void toolImpNortim_Click(object sender, EventArgs e)
        {
            if (InMod.GetIOLock("Nortim Import", "Støybygg"))
            {
                InMod.SkjulTabell();
                InMod.Import.OnImport(enImpSource.Nortim, enFletting.Pre, enDatabredde.Hybrid, "", "");
            }
        }

        private void toolImpMatrFil_Click(object sender, EventArgs e)
        {
            if (InMod.GetIOLock("Matrikkel Import", "Støybygg"))
            {
                InMod.SkjulTabell();
                InMod.Import.OnImport(enImpSource.Matrikkel, enFletting.Pre, enDatabredde.Hybrid, "", "");
            }
        }

        /// <summary>
        /// Rebuilds the column submenu from the "synlighet" setting each time the top menu is
        /// clicked. With no such setting, the submenu stays empty.
        /// </summary>
        private void visToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The item is found by the Name string set in the layout code, so renaming that item
            // also requires changing this string.
            ToolStripMenuItem kolkol = (ToolStripMenuItem)((ToolStripMenuItem)sender).DropDownItems["TSVisKolonner"];
            kolkol.DropDownItems.Clear();

            Oppsett oppsett = InMod.signal.InModKonfig.oppsett;

            Dictionary<string, bool>? dic = null;
            Dictionary<string, bool>? kolonner = (Dictionary<string, bool>?)oppsett.GetSetting("main", "synlighet", dic);
            if (kolonner == null)
            {
                return;
            }

            // Each entry maps a column name to whether it is visible; the item starts checked when
            // visible.
            foreach (KeyValuePair<string, bool> kol in kolonner)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(kol.Key)
                {
                    CheckOnClick = true,
                    Checked = kol.Value
                };
                item.Click += TSVisKolkol_Click;
                kolkol.DropDownItems.Add(item);
            }
        }

        /// <summary>
        /// Stores the new visibility of one column and reapplies all settings.
        /// </summary>
        private void TSVisKolkol_Click(object? sender, EventArgs? e)
        {
            // Fjern uønskede kolonner
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            // CheckOnClick has already flipped Checked before Click is raised, so item.Checked
            // holds the new state.
            string s = item.Text;

            Oppsett oppsett = InMod.signal.InModKonfig.oppsett;

            Dictionary<string, bool>? dic = null;
            Dictionary<string, bool>? kolonner = (Dictionary<string, bool>?)oppsett.GetSetting("main", "synlighet", dic);
            if (kolonner == null)
            {
                return;
            }

            // A name not yet in the dictionary is added before it is set.
            if (!kolonner.ContainsKey(s)) { kolonner.Add(s, true); }
            kolonner[s] = item.Checked;
            oppsett.AddSetting("main", "synlighet", kolonner);

            // This also runs ApplySettings, which triggers a recalculation through
            // SettRedFrekFlagg.
            ReApplySettings();
        }


        /// <summary>
        /// Opens the construction editor, bound to InMod.konstruksjoner. A second click while it is
        /// open does nothing.
        /// </summary>
        private void toolKonstrEdit_Click(object sender, EventArgs e)
        {
            if (EditKonstruk == null)
            {
                EditKonstruk = new frmKonstruksjoner(InMod);
                EditKonstruk.bndSrc.DataSource = InMod.konstruksjoner;
                EditKonstruk.Show();
                // Called after Show, with -1 as its argument.
                EditKonstruk.OppdaterDGV(-1);
                EditKonstruk.FormClosed += Konstruk_FormClosed;
            }
        }

        private void Konstruk_FormClosed(object sender, FormClosedEventArgs e)
        {
            EditKonstruk = null;
        }

        /// <summary>
        /// Same single-instance pattern, binding the situations and the sources of the active
        /// configuration.
        /// </summary>
        private void toolKonfigEdit_Click(object sender, EventArgs e)
        {
            if (EditKonfig == null)
            {
                EditKonfig = new frmKonfigurasjon(InMod);
                EditKonfig.bndSrcSit.DataSource = InMod.signal.InModKonfig.konfig.situasjoner;
                EditKonfig.bndSrcKld.DataSource = InMod.signal.InModKonfig.konfig.kilder;
                EditKonfig.Show();
                EditKonfig.OppdaterDGV();
                EditKonfig.FormClosed += EditKonfig_FormClosed;
            }
        }

        private void EditKonfig_FormClosed(object sender, FormClosedEventArgs e)
        {
            EditKonfig = null;
        }

        /// <summary>
        /// Clears every module's settings, saves the emptied settings to disk, then reloads
        /// defaults through ReApplySettings.
        /// </summary>
        private void TSNullstillAlleSettings_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Ønsker du å nullstille ALLE brukerinnstillinger?", "Nullstille ALLE brukerinnstillinger?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            // Nullstille alle som er inne i minnet
            InMod.signal.InModKonfig.oppsett.ClearSettings();

            // Nå lagre diverse i minnet på disk
            InMod.signal.InModKonfig.oppsett.SaveSettings(InMod.signal);

            // Og overfør fra oppsett til aktuelt minne på vanlig hjemmel
            ReApplySettings();
        }

        /// <summary>
        /// Clears only the "main" module. Nothing is written to disk here; FormClosing's
        /// SaveSettings does that later.
        /// </summary>
        private void TSNullstillSettings_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Ønsker du å nullstille brukerinnstillinger for dette vinduet?", "Nullstille brukerinnstillinger?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            InMod.signal.InModKonfig.oppsett.ClearModuleSettings("main");
            ApplySettings();
            // Calls InMod.ApplySettings rather than ReApplySettings(true), so this reset goes
            // through a different InMod path than the column and reset-all handlers.
            InMod.ApplySettings();
        }

        /// <summary>
        /// Directory setup. Nothing changed: nothing happens and no lock is taken. Otherwise the
        /// settings are saved and each changed catalogue is read again; the configuration only
        /// while no buildings are in memory.
        /// </summary>
        private void TSOppsett_Click(object sender, EventArgs e)
        {
            List<string> oppdaterte = new List<string>();
            try
            {
                frmOppsett fOpp = new frmOppsett();
                fOpp.SetData(InMod.signal.InModKonfig.oppsett);
                // Cancelling the dialog returns with the list empty, and no IO slot is taken.
                if (fOpp.ShowDialog() != DialogResult.OK) {return;}
                // Writes the dialog values into oppsett and lists which catalogue keys changed.
                fOpp.GetData(InMod.signal.InModKonfig.oppsett, out oppdaterte);
            }
            catch (Exception exp)
            {
                // A failure in the dialog is reported before any lock is taken, so the finally
                // block below is not involved.
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(InMod.signal.ErrorQueue, exp, "Feil i dialog for oppsett av kataloger", "Støybygg");
                    InMod.signal.MsgQueue.Enqueue(new typProgress("Katalogoppsett", "Avbrutt pga feil", 0f, TimeSpan.Zero, false));
                }
                return;
            }

            if (oppdaterte.Count == 0) {return;}

            bool dialogOK = true;
            if (!InMod.GetIOLock("Katalogoppsett", "Støybygg")) {return;}
            InMod.SkjulTabell();

            try
            {
                // The finally block releases the IO slot also when saving fails.
                if (!InMod.signal.InModKonfig.oppsett.SaveSettings(InMod.signal)) {return;}

                foreach (string oppd in oppdaterte)
                {
                    // The keys are handled in the order GetData listed them; an unknown key is
                    // ignored.
                    switch (oppd)
                    {
                        case "Konfig":
                            Konfigurasjon konf = new Konfigurasjon();
                            // Only re-read while memory is empty; else at the next start.
                            if (InMod.bygninger.Count > 0)
                            {
                                MessageBox.Show("Sti til konfigurasjonsfil er endret, " +
                                    "men konfigurasjon kan ikke leses inn på nytt fordi det er bygninger i minnet." +
                                    "\n\nNy konfigurasjon vil bli lest inn neste gang programmet startes.",
                                    "Kan ikke lese inn konfigurasjon", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else if (InMod.HentKonfigurasjon(ref konf, enFletting.NullstillErstatt))
                            {
                                // The configuration object is replaced as a whole, unlike the
                                // tables below, which are refilled in place.
                                InMod.signal.InModKonfig.konfig = konf;
                            }
                            else
                            {
                                lock (clsInMod.SignalLock)
                                {
                                    CU.SetError(InMod.signal.ErrorQueue, "TSOppsett_Click", "Feil ved import av konfigurasjon", "Støybygg");
                                }
                                dialogOK = false;
                            }
                            break;

                        case "Konstruk":
                            SBindingList<Bygningselement> konstruksjoner = new SBindingList<Bygningselement>();
                            if (InMod.HentKonstruksjoner(konstruksjoner))
                            {
                                // Refilled in place: frmKonstruksjoner is bound to this instance.
                                InMod.konstruksjoner.Clear();
                                // Copied in only after a successful read, so a failed read keeps
                                // the old constructions.
                                foreach (Bygningselement elem in konstruksjoner) { InMod.konstruksjoner.Add(elem); }
                            }
                            else
                            {
                                lock (clsInMod.SignalLock)
                                {
                                    CU.SetError(InMod.signal.ErrorQueue, "TSOppsett_Click", "Feil ved import av konstruksjoner", "Støybygg");
                                }
                                dialogOK = false;
                            }
                            break;

                        case "Elemkat":
                            List<ElementKategoriStruct> elemkat = new List<ElementKategoriStruct>();
                            Dictionary<string, string> innekatmap = new Dictionary<string, string>();
                            Dictionary<string, int> katcount = new Dictionary<string, int>();
                            if (InMod.HentElemKategorier(elemkat, innekatmap, katcount))
                            {
                                // The static category tables are cleared only on success, so a
                                // failed read leaves them as they were.
                                ElementKategori.elementkategoriliste.Clear();
                                ElementKategori.elementkategoriindex.Clear();
                                ElementKategori.elementkategoricount.Clear();
                                foreach (ElementKategoriStruct ekat in elemkat) { ElementKategori.elementkategoriliste.Add(ekat); }
                                foreach (KeyValuePair<string, string> kat in innekatmap) { ElementKategori.elementkategoriindex.Add(kat.Key, kat.Value); }
                                foreach (KeyValuePair<string, int> kat in katcount) { ElementKategori.elementkategoricount.Add(kat.Key, kat.Value); }
                            }
                            else
                            {
                                lock (clsInMod.SignalLock)
                                {
                                    CU.SetError(InMod.signal.ErrorQueue, "TSOppsett_Click", "Feil ved import av elementkategorier", "Støybygg");
                                }
                                dialogOK = false;
                            }
                            break;

                        case "Byggtype":
                            List<ByggtypeStruct> btype = new List<ByggtypeStruct>();
                            Dictionary<string, int> Rt_navn2nr = new Dictionary<string, int>();
                            Dictionary<int, string> Rt_nr2navn = new Dictionary<int, string>();
                            Dictionary<int, int> Rt_intern_indeks = new Dictionary<int, int>();
                            if (InMod.HentByggtyper(btype, Rt_navn2nr, Rt_nr2navn, Rt_intern_indeks))
                            {
                                // The static tables are refilled in place.
                                Bygning.byggtypeliste.Clear();
                                Bygning.byggtypenavn2nr.Clear();
                                Bygning.byggtypenr2navn.Clear();
                                Bygning.byggtypeindex.Clear();
                                foreach (ByggtypeStruct bst in btype) { Bygning.byggtypeliste.Add(bst); }
                                foreach (KeyValuePair<string, int> nv2nr in Rt_navn2nr) { Bygning.byggtypenavn2nr.Add(nv2nr.Key, nv2nr.Value); }
                                foreach (KeyValuePair<int, string> nr2nv in Rt_nr2navn) { Bygning.byggtypenr2navn.Add(nr2nv.Key, nr2nv.Value); }
                                foreach (KeyValuePair<int, int> ind in Rt_intern_indeks) { Bygning.byggtypeindex.Add(ind.Key, ind.Value); }
                            }
                            else
                            {
                                lock (clsInMod.SignalLock)
                                {
                                    CU.SetError(InMod.signal.ErrorQueue, "TSOppsett_Click", "Feil ved import av byggtyper", "Støybygg");
                                }
                                dialogOK = false;
                            }
                            break;

                        case "Kommune":
                            List<FylkeStruct> rfylke = new List<FylkeStruct>();
                            List<KommuneStruct> rkommune = new List<KommuneStruct>();
                            Dictionary<string, int> Kw_navn2nr = new Dictionary<string, int>();
                            Dictionary<int, string> Kw_nr2navn = new Dictionary<int, string>();
                            Dictionary<int, int> Kw_intern_indeks = new Dictionary<int, int>();
                            if (InMod.HentKommuner(rfylke, rkommune, Kw_navn2nr, Kw_nr2navn, Kw_intern_indeks))
                            {
                                // Same rule for the county and municipality tables: they are
                                // cleared and refilled only after a successful read.
                                Bygning.fylkeliste.Clear();
                                Bygning.kommuneliste.Clear();
                                Bygning.kommunenavn2nr.Clear();
                                Bygning.kommunenr2navn.Clear();
                                Bygning.kommuneindex.Clear();
                                foreach (FylkeStruct fy in rfylke) { Bygning.fylkeliste.Add(fy); }
                                foreach (KommuneStruct rt in rkommune) { Bygning.kommuneliste.Add(rt); }
                                foreach (KeyValuePair<string, int> nv2nr in Kw_navn2nr) { Bygning.kommunenavn2nr.Add(nv2nr.Key, nv2nr.Value); }
                                foreach (KeyValuePair<int, string> nr2nv in Kw_nr2navn) { Bygning.kommunenr2navn.Add(nr2nv.Key, nr2nv.Value); }
                                foreach (KeyValuePair<int, int> ind in Kw_intern_indeks) { Bygning.kommuneindex.Add(ind.Key, ind.Value); }
                            }
                            else
                            {
                                lock (clsInMod.SignalLock)
                                {
                                    CU.SetError(InMod.signal.ErrorQueue, "TSOppsett_Click", "Feil ved import av kommuner", "Støybygg");
                                }
                                dialogOK = false;
                            }
                            break;

                        case "Kilderef":
                            // Restarts the reference link without checking a result, so this key
                            // never sets dialogOK to false.
                            InMod.RestartRefLink();
                            break;
                    }
                }

                lock (clsInMod.SignalLock)
                {
                    // A failed key changes only the wording of this message; the keys processed
                    // before it stay applied.
                    InMod.signal.MsgQueue.Enqueue(new typProgress("Katalogoppsett",
                        dialogOK ? "Oppsett av kataloger" : "Oppsett av kataloger ferdig med feil", 0f, TimeSpan.Zero, false));
                }
            }
            catch (Exception exp)
            {
                lock (clsInMod.SignalLock)
                {
                    // An exception stops the loop, and keys processed before it keep their new
                    // data.
                    InMod.signal.MsgQueue.Enqueue(new typProgress("Katalogoppsett", "Oppsett av kataloger avbrutt pga feil", 0f, TimeSpan.Zero, false));
                    CU.SetError(InMod.signal.ErrorQueue, exp, "Feil ved oppsett av kataloger", "Støybygg");
                }
            }
            finally
            {
                lock (clsInMod.SignalLock)
                {
                    InMod.signal.StoppIO.stoppSignal = enuStoppSignal.Continue;
                }
            }
        }

        /// <summary>
        /// TSRedFrek has no CheckOnClick, so the new value is computed here and SettRedFrekFlagg
        /// sets the check mark.
        /// </summary>
        private void TSRedFrek_Click(object sender, EventArgs e)
        {
            bool redfrek = !TSRedFrek.Checked;
            SettRedFrekFlagg(redfrek);
        }

        /// <summary>
        /// Opens or closes the progress window. CheckOnClick flips the check mark first, and this
        /// handler then sets it to match whether the window exists.
        /// </summary>
        private void toolVinduProgresjon_Click(object sender, EventArgs e)
        {
            if (InMod.Progresjon == null)
            {
                InMod.Progresjon = InMod.GUI.InitProgresjon(InMod.Progresses);
                InMod.Progresjon.FormClosed += Progresjon_FormClosed;
                TSVinduProgr.Checked = true;
            }
            else
            {
                if (InMod.Progresjon != null)
                {
                    InMod.Progresjon.Close();
                    InMod.Progresjon = null;
                    TSVinduProgr.Checked = false;
                }
            }
        }

        /// <summary>
        /// Also runs when the user closes the window directly, keeping the reference and the check
        /// mark in step.
        /// </summary>
        private void Progresjon_FormClosed(object sender, FormClosedEventArgs e)
        {
            InMod.Progresjon = null;
            TSVinduProgr.Checked = false;
        }
        /// <summary>
        /// Same toggle as the progress window, applied to the error message window.
        /// </summary>
        private void toolVinduFeil_Click(object sender, EventArgs e)
        {
            if (InMod.FeilMelding == null)
            {
                InMod.FeilMelding = InMod.GUI.InitMeldinger(InMod.Errors);
                InMod.FeilMelding.FormClosed += FeilMelding_FormClosed;
                TSVinduFeil.Checked = true;
            }
            else
            {
                if (InMod.FeilMelding != null)
                {
                    InMod.FeilMelding.Close();
                    InMod.FeilMelding = null;
                    TSVinduFeil.Checked = false;
                }
            }
        }

        private void FeilMelding_FormClosed(object sender, FormClosedEventArgs e)
        {
            InMod.FeilMelding = null;
            TSVinduFeil.Checked = false;
        }

        /// <summary>
        /// Builds the status text from the settings. For example, file "data/b.sqlite" gives
        /// "Database: Fil (b.sqlite)", and an unknown type gives "Database:  - ".
        /// </summary>
        private void VisDatabaseInfo()
        {
            string s = "Database: ";
            lock (clsInMod.SignalLock)
            {
                switch (InMod.signal.InModKonfig.oppsett.dbinfo.connType)
                {
                    case enDBConntype.SQLite:
                    case enDBConntype.MDB:
                        string FilPath = InMod.signal.InModKonfig.oppsett.dbinfo.filename;
                        // A blank file name leaves just "Database: ".
                        if (FilPath.Trim().Length > 0)
                        {
                            var fi = new System.IO.FileInfo(FilPath);
                            s += "Fil (" + fi.Name + ")";
                        }
                        break;
                    case enDBConntype.ODP:
                    case enDBConntype.ODP_EXP:
                        s += $"Oracle ({InMod.signal.InModKonfig.oppsett.dbinfo.IPAdresse}:{InMod.signal.InModKonfig.oppsett.dbinfo.portNo})";
                        break;
                    case enDBConntype.ODBC:
                    case enDBConntype.ADO:
                        s += "Connectionstring";
                        break;
                    default:
                        s += " - ";
                        break;
                }
            }

            if (s != toolStripDatabase.Text)
            {
                toolStripDatabase.Text = s;
            }
        }

        /// <summary>
        /// Opens the help file at the "Hjelp" path joined by "/" to the HelpNamespace set on
        /// helpHoved in the layout code.
        /// </summary>
        private void hjelpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, InMod.signal.InModKonfig.oppsett.GetPath("Hjelp") + @"/" + helpHoved.HelpNamespace);
        }
    }
}
