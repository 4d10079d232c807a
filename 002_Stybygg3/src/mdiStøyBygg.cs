/*
 * Runs the main MDI window, which hands all work to a clsInMod instance and reflects its state in
 * the menus, the status bar and the title. InMod is created in Load, and most handlers wrap the
 * same steps around it: take an IO lock, hide the building table, then start an import or database
 * job. Worker threads report through the InMod_OnMessage callback, which queues errors for message
 * boxes and keeps only the newest progress message. A 100 ms timer then paints that message, shows
 * the building table once no job runs, and keeps the title and status labels current. Window
 * bounds and several user options are stored in the "main" section of the settings object and read
 * back in ApplySettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Innemodul;
using CommonUtils;
namespace Støybygg_3
{
    public partial class mdiStøyBygg : Form
    {
        /// <summary>
        /// Command-line arguments, kept for clsInMod in Load and passed again to the background
        /// worker when an init batch is started from the menu.
        /// </summary>
        private string[] StartArgs;

        /// <summary>
        /// Open editor windows, at most one of each; the FormClosed handlers set them back to null
        /// so the next menu click creates a fresh window.
        /// </summary>
        private frmKonstruksjoner EditKonstruk = null;
        private frmKonfigurasjon EditKonfig = null;

        /// <summary>
        /// UI timer that polls shared state every 100 ms, so the status bar is updated on the UI
        /// thread and not from the worker callback.
        /// </summary>
        readonly Timer tmrAnimate = new Timer();

        /// <summary>
        /// Guards LastProgress, which InMod_OnMessage writes and tmrAnimate_Tick reads; NewProgress
        /// tells the timer that a newer message is waiting.
        /// </summary>
        readonly object ProgressLock = new object();
        private bool NewProgress;
        private typProgress LastProgress;

        /// <summary>
        /// Created in mdiStøyBygg_Load, so it is null while InitializeComponent runs; Resize, Move
        /// and FormClosing check for null for that reason.
        /// </summary>
        private clsInMod InMod;

        public mdiStøyBygg(string[] args)
        {
            // Kept before InitializeComponent because Load, which uses the arguments, fires later.
            StartArgs = args;

            InitializeComponent();

            //For å få F1 til å finne Hjelpetekst
            ToolStripMenuItem HelpItem = new ToolStripMenuItem();
            // The item has zero size and sits on dummyMenu instead of the visible menu, so F1
            // reaches the same handler as the Hjelp menu item without adding another visible
            // entry.
            HelpItem.Size = new System.Drawing.Size(0, 0);
            HelpItem.ShortcutKeys = Keys.F1;
            HelpItem.Click += new System.EventHandler(hjelpToolStripMenuItem_Click);
            dummyMenu.Items.Add(HelpItem);


        }

        /// <summary>
        /// Load order matters: InMod must exist before ApplySettings, which reads its settings and
        /// writes its flags, and the timer starts only after both, since every tick reads
        /// InMod.signal.
        /// </summary>
        private void mdiStøyBygg_Load(object sender, EventArgs e)
        {
            typInModKonfigurasjon Konfig = new typInModKonfigurasjon();

            Konfig.mdiParent = this;
            // The message delegate is the channel for all error and progress reports; Icon is
            // handed on to the module.
            InMod = new clsInMod(Konfig, StartArgs, new dlgOnMessageEventHandler(InMod_OnMessage), Icon);

            ApplySettings();

            // 100 ms gives ten ticks per second.
            tmrAnimate.Interval = 100;
            tmrAnimate.Tick += new EventHandler(tmrAnimate_Tick);
            tmrAnimate.Start();

            // Initial title; the timer later adds " [bygninger endret]" while buildings in memory
            // have changes.
            Text = Application.ProductName + " v." + Application.ProductVersion; ;

            // Fills the database label once at start; it is refreshed again only after a
            // connection test.
            VisDatabaseInfo();
        }



        /// <summary>
        /// Reads window bounds and options from the "main" settings section with built-in defaults,
        /// for example 50,50 and 1000x350 on a first run. Called at load, after "reset window
        /// settings" and through ReApplySettings.
        /// </summary>
        private void ApplySettings()
        {
            Oppsett os = InMod.signal.InModKonfig.oppsett;

            // Setting Location and Size below raises Move and Resize, whose handlers write the
            // same values back into the settings.
            int X = os.GetSettingI("main", "posx", 50);
            int Y = os.GetSettingI("main", "posy", 50);
            int W = os.GetSettingI("main", "sizex", 1000);
            int H = os.GetSettingI("main", "sizey", 350);
            int State = os.GetSettingI("main", "state", 0);
            Location = new Point(X, Y);
            Size = new Size(W, H);
            // State -1 means minimized and 1 maximized, as written by the Resize and Move
            // handlers; any other value leaves the window as it is, normal on first load.
            if (State == -1)
                WindowState = FormWindowState.Minimized;
            else if (State == 1)
                WindowState = FormWindowState.Maximized;

            // The chosen situation and source names are looked up in the loaded configuration and
            // become the current ones used when the building table opens.
            string Sitnavn = os.GetSettingS("main", "sitnavn", "Basis");
            if (Sitnavn != null)
                InMod.CurrSit = InMod.signal.InModKonfig.konfig.FinnSituasjon(Sitnavn);

            string Kldnavn = os.GetSettingS("main", "kldnavn", "Veg");
            if (Kldnavn != null)
                InMod.CurrKld = InMod.signal.InModKonfig.konfig.FinnKilde(Kldnavn);

            // Default 5 minutes; SettAutoSaveInfo writes the value back, so a default becomes a
            // stored setting.
            int intervall = os.GetSettingI("main", "autosaveintervall", 5);
            SettAutoSaveInfo(intervall);

            // "-" is the value meaning no time server, see SettAutoTidInfo.
            string TT = os.GetSettingS("main", "tidtjener", "-");
            SettAutoTidInfo(TT);

            // Called here as well, so the reduced-spectrum choice is reapplied, and buildings
            // recalculated, on every load and reset.
            bool redfrek = os.GetSettingB("main", "redfrek", false);
            SettRedFrekFlagg(redfrek);
        }

        /// <summary>
        /// Reapplies the main window settings and then asks the module to reapply its own; used
        /// after the column visibility or all settings are changed.
        /// </summary>
        private void ReApplySettings()
        {
            ApplySettings();
            InMod.ReApplySettings(true);
            return;
        }

        /// <summary>
        /// Updates the menu check, the menu text, the module flag and idle time, and the stored
        /// value together. For example 5 gives "Automatisk lagring (5 minutt)" and an idle time of
        /// 5 minutes, while 0 gives "(AV)" and turns autosave off.
        /// </summary>
        private void SettAutoSaveInfo(int autosaveintervall)
        {

            // Intern lagringsentervall i minutter: 0 eller ugyldig verdi --> autolagring deaktiveres
            if (autosaveintervall > 0)
            {
                TSautosave.Checked = InMod.AutoSaveEnabled = true;
                TSautosave.Text = "Automatisk lagring (" + autosaveintervall.ToString() + " minutt)";
            }
            else
            {
                TSautosave.Checked = InMod.AutoSaveEnabled = false;
                TSautosave.Text = "Automatisk lagring (AV)";
            }
            // Stored even when autosave is off, so the input dialog in TSautosave_Click shows the
            // current minute count as its default.
            InMod.AutoSaveIdleTime = new TimeSpan(0, autosaveintervall, 0);
            InMod.signal.InModKonfig.oppsett.AddSetting("main", "autosaveintervall", autosaveintervall);
        }

        /// <summary>
        /// Any trimmed value other than "-" marks automatic time sync as enabled; the trimmed text
        /// is what gets stored.
        /// </summary>
        private void SettAutoTidInfo(string TT)
        {
            TT = TT.Trim();

            // Intern lagringstabell for tidstjeneren
            if (TT != "-")
            {
                TSautotid.Checked = InMod.AutoTidEnabled = true;
            }
            else
            {
                TSautotid.Checked = InMod.AutoTidEnabled = false;
            }
            InMod.signal.InModKonfig.oppsett.AddSetting("main", "tidtjener", TT);

        }



        /// <summary>
        /// Switches between full and reduced spectrum and recalculates all buildings in memory.
        /// Nothing changes, not even the menu check, when CheckIOLock reports a running IO job.
        /// </summary>
        private void SettRedFrekFlagg(bool redfrek)
        {
            if (InMod.CheckIOLock()) return;


            TSRedFrek.Checked = redfrek;
            // Lagre I settings
            InMod.signal.InModKonfig.oppsett.AddSetting("main", "redfrek", redfrek);

            if (redfrek)
            {
                // UseReducedSpectrum is static on clsInMod, so the choice applies to every later
                // DB read, store and import, which pass it along.
                clsInMod.UseReducedSpectrum = true;
                toolStripFreqFlag.Text = clsInMod.ReducedSpecText;
            }
            else
            {
                clsInMod.UseReducedSpectrum = false;
                toolStripFreqFlag.Text = "";
            }

            try
            {
                Cursor = Cursors.WaitCursor;               
                // Runs on the UI thread with a wait cursor, so the window is busy until every
                // building has been recalculated.
                clsImport.CalcBygninger(InMod.bygninger, "Reberegning", enDatabredde.Spectrum, clsInMod.UseReducedSpectrum, InMod.signal);
                // The building table exists only once the timer has opened it, so the refresh is
                // skipped before that.
                if (InMod.ByggTabell != null)
                {
                    InMod.ByggTabell.RefreshViews();                    
                }
            }
            finally
            {
                // The final progress message is queued in finally, so the status bar is cleared
                // with "Ferdig!" even if the recalculation throws; the 0 percent and false flag
                // hide the progress bar.
                lock(clsInMod.SignalLock)
                    InMod.signal.MsgQueue.Enqueue(new typProgress("Reberegning", "Ferdig!", 0.0f, new TimeSpan(0), false));
                Cursor = Cursors.Default;
            }
        }

        // -----------------------------------------

        private void mdiStøyBygg_Resize(object sender, EventArgs e)
        {
            // Resize fires during InitializeComponent before InMod exists, and nothing can be
            // saved then.
            if (InMod == null)
                return;

            Oppsett os = InMod.signal.InModKonfig.oppsett;

            // Size is stored only in Normal state, so maximizing or minimizing keeps the last
            // normal size for the next start while only the state value changes.
            if (WindowState == FormWindowState.Normal)
            {
                os.AddSetting("main", "sizex", this.Width);
                os.AddSetting("main", "sizey", this.Height);
                os.AddSetting("main", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
                os.AddSetting("main", "state", -1);
            else if (WindowState == FormWindowState.Maximized)
                os.AddSetting("main", "state", 1);
        }

        /// <summary>
        /// Same rule as Resize: position is stored only in Normal state, so the restored position
        /// is never the one of a minimized or maximized window.
        /// </summary>
        private void mdiStøyBygg_Move(object sender, EventArgs e)
        {
            if (InMod == null)
                return;

            Oppsett os = InMod.signal.InModKonfig.oppsett;

            if (WindowState == FormWindowState.Normal)
            {
                os.AddSetting("main", "posx", this.Left);
                os.AddSetting("main", "posy", this.Top);
                os.AddSetting("main", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
                os.AddSetting("main", "state", -1);
            else if (WindowState == FormWindowState.Maximized)
                os.AddSetting("main", "state", 1);
        }

        /// <summary>
        /// Asks the user only for user or task manager closes; system shutdown, MDI, owner and
        /// Application.Exit closes skip the question. Then it saves settings, stops the reference
        /// link and waits for running IO to stop.
        /// </summary>
        private void mdiStøyBygg_FormClosing(object sender, FormClosingEventArgs e)
        {
            bool Shutdown = false;

            // Any other CloseReason keeps Shutdown false, so the user is still asked.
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

            // Checked after the switch but before any use of InMod, since the form could close
            // before Load completed.
            if (InMod == null)
                return;
            if (!Shutdown)
            {
                if (!SpørOmAvslutting())
                {
                    e.Cancel = true;
                    return;
                }
            }

            // Saved before the IO stop, so window and option changes survive even if waiting for
            // IO takes long.
            InMod.signal.InModKonfig.oppsett.SaveSettings(InMod.signal);

            InMod.StopRefLink();

            // Prøver å gå pent ut av programmet

            lock (clsInMod.SignalLock)
            {
                // Only a running job (Ikke2) is switched to Stopp; idle or already stopping states
                // stay as they are.
                if (InMod.signal.StoppIO.stoppSignal == enuStoppSignal.Ikke2)
                    InMod.signal.StoppIO.stoppSignal = enuStoppSignal.Stopp;
            }
            // Blocks the close until the IO lock is released, so a running job can end before the
            // process exits.
            InMod.WaitForIOLockRelease();
        }

        /// <summary>
        /// Returns true when the user confirms exit. The question warns about running jobs, or,
        /// when changed buildings are in memory, is replaced by a stronger warning about lost
        /// changes.
        /// </summary>
        private bool SpørOmAvslutting()
        {
            bool Aktiv = false;
            // Counts as changed only when the change flag is set and buildings are present, so an
            // emptied memory never triggers the data-loss warning.
            bool Endret = InMod.signal.InModStatus.BygningerErEndret && InMod.bygninger.Count > 0;

            lock (clsInMod.SignalLock)
            {
                // Any state other than Ikke on either signal means an IO or batch job is running
                // or stopping.
                if (InMod.signal.StoppIO.stoppSignal != enuStoppSignal.Ikke) Aktiv = true;
                if (InMod.signal.StoppBatchIO.stoppSignal != enuStoppSignal.Ikke) Aktiv = true;
            }

            string spm = @"Ønsker du å avslutte Støybygg?";

            if (Aktiv) spm = spm + "\n\nNB: Aktive prosesser vil bli avsluttet!";
            // This replaces the whole text rather than adding to it, so with both conditions the
            // running-job note is not shown.
            if (Endret) spm =
                        "BYGNINGER I MINNET ER ENDRET!\n" +
                        "DISSE ENDRINGENE VIL GÅ TAPT VED AVSLUTNING!\n\n" +
                        "Ønsker du likevel å avslutte Støybygg?";

            // Button2 (No) is the default, so pressing Enter keeps the program open.
            if (MessageBox.Show(spm,
                  "Avslutte Støybygg", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                return true;
            else
                return false;
        }



        /// <summary>
        /// Callback handed to clsInMod in Load. Each error is shown in a message box unless an init
        /// batch is running, and from the progress queue only the newest entry is kept, read
        /// without removing it.
        /// </summary>
        private void InMod_OnMessage(Queue<typError> NewErrorMessages, Queue<typProgress> ProgressMessages)
        {
            if ((NewErrorMessages != null) && (NewErrorMessages.Count > 0))
            {
                typError Error;
                bool ShowMessage = false;

                while (NewErrorMessages.Count > 0)
                {
                    Error = NewErrorMessages.Dequeue();
                    // The batch state is read again for each error, so messages stop being shown
                    // as soon as a batch starts.
                    lock (clsInMod.SignalLock)
                        ShowMessage = (InMod.signal.StoppBatchIO.stoppSignal != enuStoppSignal.Ikke2);

                    // While StoppBatchIO is Ikke2, the state set by toolRunInit for a running init
                    // batch, errors are dequeued and dropped without a dialog, so a long batch is
                    // not halted by modal boxes.
                    if (ShowMessage)
                        MessageBox.Show(CU.FormatErrorString(Error, true), "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            if (ProgressMessages != null && ProgressMessages.Count > 0)
            {
                // Older entries are skipped because the timer shows only one line; if several
                // arrive between ticks, only the last is displayed.
                NewProgress = true;
                lock (ProgressLock)
                    LastProgress = ProgressMessages.Last();
            }
        }

        // -------------------

        private void tmrAnimate_Tick(object sender, EventArgs e)
        {

            // Opens the building table once nothing runs, shows the newest progress, and keeps the
            // data width label and window title current.
            bool Start;

            // Bygningstabell åpnes når ingen prosesser er aktive
            lock (clsInMod.SignalLock)
            {
                // Both the IO and the batch signal must be Ikke; a job in any other state keeps
                // the table closed.
                Start = (InMod.signal.StoppIO.stoppSignal == enuStoppSignal.Ikke);
                Start &= (InMod.signal.StoppBatchIO.stoppSignal == enuStoppSignal.Ikke);
            }

            // The table is created only once per closed period: while ByggTabell stays non-null
            // this branch is skipped.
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
                    Progress = LastProgress;

                toolStripLabel.Text = Progress.MeldingsTid + ": " + Progress.Prosess + ": " + Progress.Beskrivelse;
                // A negative percentage means unknown progress and switches to the moving marquee;
                // otherwise the value is truncated, so 42.7 shows as 42.
                if (Progress.ProsentFerdig < 0)
                {
                    // The Style is compared before it is set, so the marquee animation is not
                    // restarted on every tick.
                    if (toolStripProgressBar.Style != ProgressBarStyle.Marquee) toolStripProgressBar.Style = ProgressBarStyle.Marquee;
                    toolStripProgressBar.Value = 0;
                }
                else
                {
                    if (toolStripProgressBar.Style != ProgressBarStyle.Blocks) toolStripProgressBar.Style = ProgressBarStyle.Blocks;
                    toolStripProgressBar.Value = (int)(Progress.ProsentFerdig);
                }
                // Cleared after drawing; a message that arrives meanwhile sets it again and is
                // shown on the next tick.
                NewProgress = false;

                // Pågår false, as in the final "Ferdig!" messages, hides the bar and leaves only
                // the text.
                if (Progress.Pågår)
                    toolStripProgressBar.Visible = true;
                else
                    toolStripProgressBar.Visible = false;
            }


            // Visning av databredde og tittel

            string txt = "Databredde: " + clsInMod.enBredde2Str(InMod.signal.InModKonfig.konfig.databredde);
            // Text is assigned only when it differs, so the status bar is not redrawn ten times a
            // second.
            if (toolStripDatabredde.Text != txt)
                toolStripDatabredde.Text = txt;

            string T;
            if (InMod.signal.InModStatus.BygningerErEndret)
                T = Application.ProductName + " v." + Application.ProductVersion + " [bygninger endret]";
            else
                T = Application.ProductName + " v." + Application.ProductVersion;
            if (Text != T)
                Text = T;

        }

        /// <summary>
        /// Import handlers follow one pattern: take the IO lock with a process name, and return
        /// silently if it is refused; then hide the building table, which the timer reopens once IO
        /// is idle, and start the import with source, merge mode and data width.
        /// </summary>
        private void toolImpFile_Click(object sender, EventArgs e)
        {
            if (!InMod.GetIOLock("Fil Import", "Støybygg", true))
                return;
            InMod.SkjulTabell();
            InMod.Import.OnImport(enImpSource.FBFil, enFletting.AltØverallt, enDatabredde.Alle, "", "", -1, -1, false);
        }
        private void toolExpFile_Click(object sender, EventArgs e)
        {
            // With no buildings in memory there is nothing to export, so not even the lock is
            // taken.
            if (InMod.bygninger.Count == 0)
                return;

            if (!InMod.GetIOLock("Fil Eksport", "Støybygg", true)) return;
            InMod.SkjulTabell();
            // Export goes through the import path with the file buffer as source.
            InMod.Import.OnImport(enImpSource.FilBuffer, enFletting.Sammenfletting, enDatabredde.Sammenfletting, "", "", -1, -1, false);
        }

        private void TSNullstill_Click(object sender, EventArgs e)
        {
            // The default button is No, and only an explicit Yes continues to the lock and
            // SlettAlt.
            if (MessageBox.Show("Ønsker du å fjerne alle data fra minnet?",
                  "Fjerne alle data", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;


            if (!InMod.GetIOLock("Fil Eksport", "Støybygg", true)) return;
            InMod.SkjulTabell();
            InMod.SlettAlt();
        }

        /// <summary>
        /// Starts an init batch from a user-chosen XML file on a BackgroundWorker. The batch signal
        /// is set to Ikke2 under the lock before the dialog opens, so no second batch can start
        /// meanwhile, and it is reset to Ikke on every path where the batch does not start.
        /// </summary>
        private void toolRunInit_Click(object sender, EventArgs e)
        {
            lock (clsInMod.SignalLock)
            {
                // A running batch is checked first, then a running import or export; each refusal
                // goes to the error queue and is shown through InMod_OnMessage.
                if (InMod.signal.StoppBatchIO.stoppSignal != enuStoppSignal.Ikke)
                {
                    CU.SetError(InMod.signal.ErrorQueue, "Init", "En initialiseringsjobb pågår allerede", "Støybygg");
                    return;
                }
                else if (InMod.signal.StoppIO.stoppSignal != enuStoppSignal.Ikke)
                {
                    CU.SetError(InMod.signal.ErrorQueue, "Init", "En import/eksport pågår allerede", "Støybygg");
                    return;
                }
                InMod.signal.StoppBatchIO.stoppSignal = enuStoppSignal.Ikke2;
            }

            var fd = new OpenFileDialog();
            fd.Title = "Velg initaliseringsfil for Støybygg";
            fd.Filter = "XML files (*.xml)|*.xml"; 
            fd.FileName = "";
            fd.Multiselect = false;
            if (fd.ShowDialog() != DialogResult.OK)
            {
                lock (clsInMod.SignalLock)
                    InMod.signal.StoppBatchIO.stoppSignal = enuStoppSignal.Ikke;
                return;
            }

            // The chosen file is read by the module's worker method and not passed as the worker
            // argument, which is StartArgs.
            InMod.InitFileName = fd.FileName;
            InMod.SkjulTabell();

            try
            {
                InMod.backwork = new BackgroundWorker();
                InMod.backwork.DoWork += new DoWorkEventHandler(InMod.backwork_DoWork);
                InMod.backwork.RunWorkerCompleted += new RunWorkerCompletedEventHandler(InMod.backwork_RunWorkerCompleted);
                InMod.backwork.RunWorkerAsync(StartArgs);
            }
            catch (Exception exp)
            {
                // If the worker cannot be started, the reservation is released so the timer can
                // reopen the table and later jobs are not refused.
                InMod.backwork.Dispose();
                CU.SetError(InMod.signal.ErrorQueue, exp, "Feil ved oppretting av tråd for initiell prosessering", "Støybygg");
                lock (clsInMod.SignalLock)
                    InMod.signal.StoppBatchIO.stoppSignal = enuStoppSignal.Ikke;
            }

        }
        private void TSFilSplitt_Click(object sender, EventArgs e)
        {
            if (!InMod.GetIOLock("Fil oppdeling", "Støybygg", true))
                return;

            InMod.SkjulTabell();
            InMod.Import.OnImport(enImpSource.FilSplitt, enFletting.Sammenfletting, enDatabredde.Sammenfletting, "", "", -1, -1, false);
        }
        /// <summary>
        /// Shared by the Cancel items of every menu. Only jobs in the running state Ikke2 are
        /// switched to Stopp; the job itself must notice the signal and end.
        /// </summary>
        private void toolCancelImport_Click(object sender, EventArgs e)
        {
            lock (clsInMod.SignalLock)
            {
                if (InMod.signal.StoppIO.stoppSignal == enuStoppSignal.Ikke2)
                    InMod.signal.StoppIO.stoppSignal = enuStoppSignal.Stopp;

                if (InMod.signal.StoppBatchIO.stoppSignal == enuStoppSignal.Ikke2)
                    InMod.signal.StoppBatchIO.stoppSignal = enuStoppSignal.Stopp;
            }
        }

        private void TSFilAvslutt_Click(object sender, EventArgs e)
        {
            // Application.Exit raises FormClosing with ApplicationExitCall, which does not ask
            // again, so the user sees one question.
            if (SpørOmAvslutting())
                Application.Exit();
        }

        /// <summary>
        /// Reading from the database replaces the buildings in memory, so unsaved changes are
        /// confirmed first, with No as the default.
        /// </summary>
        private void toolGetDB_Click(object sender, EventArgs e)
        {
            if (InMod.signal.InModStatus.BygningerErEndret && InMod.bygninger.Count > 0)
                if (MessageBox.Show(
                    "BYGNINGER I MINNET ER ENDRET!\n" +
                    "DISSE ENDRINGENE VIL GÅ TAPT NÅR DATA HENTES FRA DATABASE!\n\n" +
                    "Ønsker du likevel å fortsette å hente data fra database?",
                        "Forkaste endringer?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    return;

            if (!InMod.GetIOLock("DB Innlesing", "Støybygg", true))
                return;
            InMod.SkjulTabell();

            // Reads use all data widths, while Store below uses the configured data width; both
            // pass the current reduced-spectrum choice.
            InMod.Database.OnDbIO(enDbIO.Read, null, enDatabredde.Alle, enFletting.Sammenfletting, -1, "", "", false, clsInMod.UseReducedSpectrum);
        }

        private void toolStoreDB_Click(object sender, EventArgs e)
        {

            if (!InMod.GetIOLock("DB Lagring", "Støybygg", true))
                return;
            InMod.SkjulTabell();

            InMod.Database.OnDbIO(enDbIO.Store, null, InMod.signal.InModKonfig.konfig.databredde, enFletting.Sammenfletting,
                0, "", "", false, clsInMod.UseReducedSpectrum);
        }
        private void toolImportDB_Click(object sender, EventArgs e)
        {
            if (!InMod.GetIOLock("DB Import", "Støybygg", true))
                return;
            InMod.SkjulTabell();

            InMod.Database.OnDbIO(enDbIO.Import, null, enDatabredde.Alle, enFletting.AltØverallt, -1, "", "", false, clsInMod.UseReducedSpectrum);
        }
        /// <summary>
        /// The connection test runs on the UI thread inside the IO lock; afterwards the database
        /// label is refreshed and the lock is released by setting StoppIO back to Ikke.
        /// </summary>
        private void toolConnectDB_Click(object sender, EventArgs e)
        {
            if (!InMod.GetIOLock("DB Oppkobling", "Støybygg", true))
                return;

            clsDatabase.TestConnectToDB(InMod.signal);

            VisDatabaseInfo();

            lock (clsInMod.SignalLock)
                InMod.signal.StoppIO.stoppSignal = enuStoppSignal.Ikke;
        }

        /// <summary>
        /// Two confirmations, both defaulting to No, come before existing tables are dropped and
        /// recreated. The second names the target database; declining either releases the IO lock
        /// by setting StoppIO to Ikke.
        /// </summary>
        private void toolCreateDB_Click(object sender, EventArgs e)
        {
            if (!InMod.GetIOLock("Lage ny DB", "Støybygg", true))
                return;

            if (MessageBox.Show("Ønsker du å opprette alle tabeller som er nødvendig for støybygg?\n\n" +
                "ADVARSEL: Eventuelle eksisterende tabeller, inkludert alle data, vil bli slettet!",
                "Opprette ny tabellstruktur", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                lock (clsInMod.SignalLock)
                    InMod.signal.StoppIO.stoppSignal = enuStoppSignal.Ikke;
                return;
            }
            
            if (MessageBox.Show("Endringer gjelder denne databasen:\n\n" + clsDatabase.GetDBDescription(InMod.signal) + 
                "\n\nER DETTE KORREKT DATABASE?",
                "Opprette ny tabellstruktur", MessageBoxButtons.YesNo,
                MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                lock (clsInMod.SignalLock)
                    InMod.signal.StoppIO.stoppSignal = enuStoppSignal.Ikke;
                return;
            }

            InMod.SkjulTabell();
            InMod.Database.OnDbIO(enDbIO.NewTables, "", enDatabredde.Sammenfletting, enFletting.Sammenfletting, 0, "", "", false, clsInMod.UseReducedSpectrum);
        }


        /// <summary>
        /// Both matrikkel update commands use spectrum width and the MatrikkelFil merge mode and
        /// differ only in source, file or database.
        /// </summary>
        private void toolVaskMatrFil_Click(object sender, EventArgs e)
        {
            if (!InMod.GetIOLock("Matrikkel Oppdatering", "Støybygg", true))
                return;
            InMod.SkjulTabell();
            InMod.Import.OnImport(enImpSource.MatrFilUpdate, enFletting.MatrikkelFil, enDatabredde.Spectrum, "", "", -1, -1, false);
        }
        private void toolVaskMatrDB_Click(object sender, EventArgs e)
        {
            if (!InMod.GetIOLock("Matrikkel Oppdatering", "Støybygg", true))
                return;
            InMod.SkjulTabell();
            InMod.Import.OnImport(enImpSource.MatrDBUpdate, enFletting.MatrikkelFil, enDatabredde.Spectrum, "", "", -1, -1, false);
        }

        /// <summary>
        /// The external imports below differ only in source and process name; all merge everywhere
        /// (AltØverallt) with spectrum width.
        /// </summary>
        private void toolImpCadna_Click(object sender, EventArgs e)
        {
            if (!InMod.GetIOLock("CADNA Import", "Støybygg", true))
                return;
            InMod.SkjulTabell();
            InMod.Import.OnImport(enImpSource.Cadna, enFletting.AltØverallt, enDatabredde.Spectrum, "", "", -1, -1, false);
        }
        private void toolImpCadna_2_Click(object sender, EventArgs e)
        {
            if (!InMod.GetIOLock("CADNA Import (utvidet)", "Støybygg", true))
                return;
            InMod.SkjulTabell();
            InMod.Import.OnImport(enImpSource.Cadna2, enFletting.AltØverallt, enDatabredde.Spectrum, "", "", -1, -1, false);
        }
        private void toolImpNortim_Click(object sender, EventArgs e)
        {
            if (!InMod.GetIOLock("Nortim Import", "Støybygg", true))
                return;
            InMod.SkjulTabell();
            InMod.Import.OnImport(enImpSource.Nortim, enFletting.AltØverallt, enDatabredde.Spectrum, "", "", -1, -1, false);
        }
        private void toolImpStøybygg_Click(object sender, EventArgs e)
        {
            if (!InMod.GetIOLock("Støybygg II Import", "Støybygg", true))
                return;
            InMod.SkjulTabell();
            InMod.Import.OnImport(enImpSource.Stoybygg, enFletting.AltØverallt, enDatabredde.Spectrum, "", "", -1, -1, false);
        }


        private void toolImpMatrFil_Click(object sender, EventArgs e)
        {
            if (!InMod.GetIOLock("Matrikkel Import", "Støybygg", true))
                return;
            InMod.SkjulTabell();
            InMod.Import.OnImport(enImpSource.Matrikkelregisteret, enFletting.AltØverallt, enDatabredde.Spectrum, "", "", -1, -1, false);
        }

        #region " Bygningstabell 'vis kolonner' "

        /// <summary>
        /// Rebuilds the column submenu each time the Vis menu is clicked, one checkable item per
        /// entry of the "synlighet" setting. Without that setting the submenu stays empty.
        /// </summary>
        private void visToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The submenu is found by its designer Name, so renaming TSVisKolonner breaks this
            // lookup.
            ToolStripMenuItem SubMeny = (ToolStripMenuItem)((ToolStripMenuItem)sender).DropDownItems["TSVisKolonner"];
            SubMeny.DropDownItems.Clear();

            Oppsett os = InMod.signal.InModKonfig.oppsett;
            Dictionary<string, bool> synlighet = null;
            synlighet = os.GetSetting("main", "synlighet", synlighet) as Dictionary<string, bool>;
            if (synlighet == null)
                return;

            ToolStripMenuItem TSMen;
            foreach (KeyValuePair<string, bool> Kol in synlighet)
            {
                TSMen = new ToolStripMenuItem(Kol.Key);
                TSMen.CheckOnClick = true;
                TSMen.Checked = Kol.Value;
                TSMen.Click += TSVisKolkol_Click;
                SubMeny.DropDownItems.Add(TSMen);
            }
        }

        /// <summary>
        /// Uses the item text as the column key. CheckOnClick has already flipped Checked when
        /// Click runs, so the new state is stored and applied to the building table through
        /// ReApplySettings.
        /// </summary>
        private void TSVisKolkol_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem TSMen = (ToolStripMenuItem)sender;
            string Ref = TSMen.Text;

            Oppsett os = InMod.signal.InModKonfig.oppsett;
            Dictionary<string, bool> synlighet = null;
            synlighet = os.GetSetting("main", "synlighet", synlighet) as Dictionary<string, bool>;
            if (synlighet == null)
                return;

            // A key missing from the stored dictionary is added before the assignment below; the
            // assignment would add it anyway.
            if (!synlighet.ContainsKey(Ref)) synlighet.Add(Ref, true);

            synlighet[Ref] = TSMen.Checked;
            os.AddSetting("main", "synlighet", synlighet);
            ReApplySettings();
        }

        #endregion " Bygningstabell 'vis kolonner' "


        /// <summary>
        /// Binds the editor to the module's construction list, so edits go straight into that list;
        /// a second click while it is open does nothing.
        /// </summary>
        private void toolKonstrEdit_Click(object sender, EventArgs e)
        {
            if (EditKonstruk == null)
            {
                EditKonstruk = new frmKonstruksjoner(InMod);
                EditKonstruk.bndSrc.DataSource = InMod.konstruksjoner;

                EditKonstruk.Show();
                // OppdaterDGV runs after Show, once the window and grid exist.
                EditKonstruk.OppdaterDGV(-1);
                EditKonstruk.FormClosed += new FormClosedEventHandler(Konstruk_FormClosed);
            }
        }
        private void Konstruk_FormClosed(object sender, FormClosedEventArgs e)
        {
            EditKonstruk = null;
        }


        /// <summary>
        /// Same single-instance pattern as the construction editor, bound to the configuration's
        /// situations and sources.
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
                EditKonfig.FormClosed += new FormClosedEventHandler(EditKonfig_FormClosed);
            }
        }
        private void EditKonfig_FormClosed(object sender, FormClosedEventArgs e)
        {
            EditKonfig = null;
        }

        #region " Tidjustering og autosave "

        /// <summary>
        /// Clears every stored setting, saves the empty set at once, and reapplies, so all windows
        /// fall back to their built-in defaults.
        /// </summary>
        private void TSNullstillAlleSettings_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Ønsker du å nullstille ALLE brukerinnstillinger?",
                  "Nullstille ALLE brukerinnstillinger", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;
            InMod.signal.InModKonfig.oppsett.ClearSettings();
            InMod.signal.InModKonfig.oppsett.SaveSettings(InMod.signal);
            ReApplySettings();
        }

        /// <summary>
        /// Clears only the "main" section and is not saved here; the result is written at the next
        /// save, for example on close.
        /// </summary>
        private void TSNullstillSettings_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Ønsker du å nullstille brukerinnstillinger for dette vinduet?",
                  "Nullstille brukerinnstillinger", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;
            InMod.signal.InModKonfig.oppsett.ClearModuleSettings("main");

            ApplySettings();
            InMod.ApplySettings();
        }

        /// <summary>
        /// Asks for 0..59 idle minutes. Text that is not a number, or a value such as 60, is
        /// reported in a message box and leaves the setting unchanged.
        /// </summary>
        private void TSautosave_Click(object sender, EventArgs e)
        {
            const string spm = "Antall minutter før data lagres ved brukerinaktivitet:\n(0..59 minutt; 0 minutt deaktiverer autolagring)";
            string Verdi = Microsoft.VisualBasic.Interaction.InputBox(spm,
                "Tid for autolagring", InMod.AutoSaveIdleTime.Minutes.ToString());
            try
            {
                int Min = Convert.ToInt32(Verdi);
                if (Min < 0 || Min > 59)
                    throw new Exception("Ugyldig verdi - må være 0..59 minutt");
                SettAutoSaveInfo(Min);
            }
            catch (Exception exp)
            {
                MessageBox.Show("Feil verdi '" + Verdi + "': \n" + exp.Message,
                    "Tid for autolagring", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// An empty answer, which InputBox also returns on Cancel, changes nothing. "-" turns time
        /// sync off without contacting a server, and any other value is stored only after SetClock
        /// succeeds with it.
        /// </summary>
        private void TSautotid_Click(object sender, EventArgs e)
        {
            const string spm = "'Vertsnavn : port' eller 'IP-adresse : port'\n" +
                "for tidstjener. For å deaktivere justering av systemklokke, legg inn '-'";
            string Verdi = Microsoft.VisualBasic.Interaction.InputBox(spm,
                "Tid justering", InMod.signal.InModKonfig.oppsett.GetSettingS("main", "tidtjener", "-"));
            try
            {
                Verdi = Verdi.Trim();
                if (Verdi.Length == 0)
                    return;
                else
                {
                    if (Verdi != "-")
                        if (!InMod.SetClock(1, Verdi, false))
                            throw new Exception();
                }
                SettAutoTidInfo(Verdi);
            }
            catch
            {
                MessageBox.Show("Kunne ikke justere systemklokke. Feil i angivelse av tidstjener, eller feil ved oppkobling til internett",
                    "Tid justering", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        #endregion  " Tidjustering og autosave "

        /// <summary>
        /// Shows the directory setup dialog and reloads each changed item it reports, under the IO
        /// lock. Each reload builds new data first and replaces the shared lists only on success,
        /// so a failed reload keeps the old data.
        /// </summary>
        private void TSOppsett_Click(object sender, EventArgs e)
        {
            List<string> oppdaterte = new List<string>();
            try
            {
                frmOppsett fOpp = new frmOppsett();
                fOpp.SetData(InMod.signal.InModKonfig.oppsett);
                if (fOpp.ShowDialog() != DialogResult.OK)
                    return;
                // oppdaterte receives the keys of the changed entries handled in the switch below;
                // an empty list means nothing to reload.
                fOpp.GetData(InMod.signal.InModKonfig.oppsett, out oppdaterte);
            }
            catch (Exception exp)
            {
                lock (clsInMod.SignalLock)
                {
                    CommonUtils.CU.SetError(InMod.signal.ErrorQueue, exp, "Feil i dialog for oppsett av kataloger", "Støybygg");
                    InMod.signal.MsgQueue.Enqueue(new typProgress("Katalogoppsett", "Avbrutt pga feil", 0.0f, new TimeSpan(0), false));
                }
                return;
            }
            if (oppdaterte.Count == 0)
                return;

            bool dialogOK = true;
            // The dialog is already closed here; if the lock is refused, the new values stay in
            // memory but are not saved or reloaded.
            if (!InMod.GetIOLock("Katalogoppsett", "Støybygg", true))
                return;
            InMod.SkjulTabell();

            try
            {
                // If saving fails the method returns, and the finally block still releases the IO
                // lock.
                if (!InMod.signal.InModKonfig.oppsett.SaveSettings(InMod.signal))
                    return;

                foreach (string oppd in oppdaterte)
                {
                    switch (oppd)
                    {
                        case "Konfig":
                            Konfigurasjon konf = new Konfigurasjon();
                            // A new configuration is not loaded while buildings are in memory; the
                            // user is told it takes effect at next start, and this does not count
                            // as an error.
                            if (InMod.bygninger.Count > 0)
                            {
                                System.Windows.Forms.MessageBox.Show("Sti til konfigurasjonsfil er endret, " +
                                    "men konfigurasjon kan ikke leses inn på nytt fordi det er bygninger i minnet." +
                                    "\n\nNy konfigurasjon vil bli lest inn neste gang programmet startes."
                                    , "Kan ikke lese inn konfigurasjon"
                                    , System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                            }
                            else if (InMod.HentKonfigurasjon(ref konf, enFletting.Minne))
                                InMod.signal.InModKonfig.konfig = konf;
                            else
                            {
                                lock (clsInMod.SignalLock)
                                    CU.SetError(InMod.signal.ErrorQueue, "TSOppsett_Click", "Feil ved import av konfigurasjon", "Støybygg");
                                dialogOK = false;
                            }
                            break;

                        case "Konstruk":
                            SBindingList<Bygningselement> konstruksjoner = new SBindingList<Bygningselement>();
                            if (InMod.HentKonstruksjoner(konstruksjoner))
                            {
                                // The existing list object is cleared and refilled rather than
                                // replaced, so bindings to InMod.konstruksjoner, such as the
                                // construction editor, see the new items.
                                InMod.konstruksjoner.Clear();
                                foreach (Bygningselement elem in konstruksjoner)
                                    InMod.konstruksjoner.Add(elem);
                            }
                            else
                            {
                                lock (clsInMod.SignalLock)
                                    CU.SetError(InMod.signal.ErrorQueue, "TSOppsett_Click", "Feil ved import av konstruksjoner", "Støybygg");
                                dialogOK = false;
                            }
                            break;
                        case "Elemkat":
                            {
                                List<ElementKategoriStruct> elemkat = new List<ElementKategoriStruct>();
                                Dictionary<string, string> innekatmap = new Dictionary<string, string>();
                                if (InMod.HentElemKategorier(elemkat, innekatmap))
                                {
                                    // The static list and its lookup are cleared together and
                                    // refilled from the same data, so both stay consistent.
                                    ElementKategori.elementkategoriliste.Clear();
                                    ElementKategori.elementkategoriindex.Clear();
                                    foreach (ElementKategoriStruct ekat in elemkat)
                                    {
                                        ElementKategori.elementkategoriliste.Add(ekat);
                                        ElementKategori.elementkategoriindex.Add(ekat.val, ekat.desc);
                                    }
                                }
                                else
                                {
                                    lock (clsInMod.SignalLock)
                                        CU.SetError(InMod.signal.ErrorQueue, "TSOppsett_Click", "Feil ved import av elementkategorier", "Støybygg");
                                    dialogOK = false;
                                }
                            }
                            break;
                        case "Byggtype":
                            {
                                List<ByggtypeStruct> btype = new List<ByggtypeStruct>();
                                Dictionary<string, int> Rt_navn2nr = new Dictionary<string, int>();
                                Dictionary<int, string> Rt_nr2navn = new Dictionary<int, string>();
                                Dictionary<int, int> Rt_intern_indeks = new Dictionary<int, int>();
                                if (InMod.HentByggtyper(btype, Rt_navn2nr, Rt_nr2navn, Rt_intern_indeks))
                                {
                                    // The four static building-type tables are cleared and
                                    // refilled together from one load, so lookups between names,
                                    // numbers and indexes agree.
                                    Bygning.byggtypeliste.Clear();
                                    Bygning.byggtypenavn2nr.Clear();
                                    Bygning.byggtypenr2navn.Clear();
                                    Bygning.byggtypeindex.Clear();

                                    foreach (ByggtypeStruct bst in btype)
                                        Bygning.byggtypeliste.Add(bst);
                                    foreach (KeyValuePair<string, int> nv2nr in Rt_navn2nr)
                                        Bygning.byggtypenavn2nr.Add(nv2nr.Key, nv2nr.Value);
                                    foreach (KeyValuePair<int, string> nr2nv in Rt_nr2navn)
                                        Bygning.byggtypenr2navn.Add(nr2nv.Key, nr2nv.Value);
                                    foreach (KeyValuePair<int, int> ind in Rt_intern_indeks)
                                        Bygning.byggtypeindex.Add(ind.Key, ind.Value);
                                }
                                else
                                {
                                    lock (clsInMod.SignalLock)
                                        CU.SetError(InMod.signal.ErrorQueue, "TSOppsett_Click", "Feil ved import av byggtyper", "Støybygg");
                                    dialogOK = false;
                                }
                            }
                            break;
                        case "Kommune":
                            {
                                List<KommuneStruct> rkommune = new List<KommuneStruct>();
                                Dictionary<string, int> Kw_navn2nr = new Dictionary<string, int>();
                                Dictionary<int, string> Kw_nr2navn = new Dictionary<int, string>();
                                Dictionary<int, int> Kw_intern_indeks = new Dictionary<int, int>();
                                if (InMod.HentKommuner(rkommune, Kw_navn2nr, Kw_nr2navn, Kw_intern_indeks))
                                {
                                    // Same pattern as building types, for the four static
                                    // municipality tables.
                                    Bygning.kommuneliste.Clear();
                                    Bygning.kommunenavn2nr.Clear();
                                    Bygning.kommunenr2navn.Clear();
                                    Bygning.kommuneindex.Clear();

                                    foreach (KommuneStruct rt in rkommune)
                                        Bygning.kommuneliste.Add(rt);
                                    foreach (KeyValuePair<string, int> nv2nr in Kw_navn2nr)
                                        Bygning.kommunenavn2nr.Add(nv2nr.Key, nv2nr.Value);
                                    foreach (KeyValuePair<int, string> nr2nv in Kw_nr2navn)
                                        Bygning.kommunenr2navn.Add(nr2nv.Key, nr2nv.Value);
                                    foreach (KeyValuePair<int, int> ind in Kw_intern_indeks)
                                        Bygning.kommuneindex.Add(ind.Key, ind.Value);
                                }
                                else
                                {
                                    lock (clsInMod.SignalLock)
                                        CU.SetError(InMod.signal.ErrorQueue, "TSOppsett_Click", "Feil ved import av kommuner", "Støybygg");
                                    dialogOK = false;
                                }
                            }
                            break;
                        case "Kilderef":
                            // Restarted rather than reloaded, so the new reference settings are
                            // picked up.
                            InMod.RestartRefLink();
                            break;
                    }
                }

                // The final status says whether any item failed; the failures themselves are
                // already in the error queue.
                if (dialogOK)
                {
                    lock (clsInMod.SignalLock)
                        InMod.signal.MsgQueue.Enqueue(new typProgress("Katalogoppsett", "Oppsett av kataloger", 0.0f, new TimeSpan(0), false));
                }
                else
                {
                    lock (clsInMod.SignalLock)
                        InMod.signal.MsgQueue.Enqueue(new typProgress("Katalogoppsett", "Oppsett av kataloger ferdig med feil", 0.0f, new TimeSpan(0), false));
                }
            }
            catch (Exception exp)
            {
                lock (clsInMod.SignalLock)
                {
                    InMod.signal.MsgQueue.Enqueue(new typProgress("Katalogoppsett", "Oppsett av kataloger avbrutt pga feil", 0.0f, new TimeSpan(0), false));
                    CU.SetError(InMod.signal.ErrorQueue, exp, "Feil ved oppsett av kataloger", "Støybygg");
                }
            }
            finally
            {
                // Releases the IO lock on every path after it was taken, including the early
                // return when saving fails.
                lock (clsInMod.SignalLock)
                    InMod.signal.StoppIO.stoppSignal = enuStoppSignal.Ikke;
            }
        }

        private void TSRedFrek_Click(object sender, EventArgs e)
        {
            // TSRedFrek has no CheckOnClick, so the new state is computed here from the current
            // check.
            bool redfrek = !TSRedFrek.Checked;
            SettRedFrekFlagg(redfrek);
        }

        #region " Brukergrensesnitt vinduer " 


        /// <summary>
        /// Toggles the progress window: it opens when none exists and closes when one is open. The
        /// explicit Checked sets keep the check mark in line with the window, whatever CheckOnClick
        /// did.
        /// </summary>
        private void toolVinduProgresjon_Click(object sender, EventArgs e)
        {
            if (InMod.Progresjon == null)
            {
                InMod.Progresjon = InMod.GUI.InitProgresjon(InMod.Progresses);

                InMod.Progresjon.FormClosed += new FormClosedEventHandler(Progresjon_FormClosed);
                TSVinduProgr.Checked = true;
            }
            else if (InMod.Progresjon != null)
            {
                // Close also raises Progresjon_FormClosed, which sets the same null and check
                // state; that is harmless.
                InMod.Progresjon.Close();
                InMod.Progresjon = null;
                TSVinduProgr.Checked = false;
            }
        }
        /// <summary>
        /// Handles the window being closed from its own close box, so the next menu click opens a
        /// new one.
        /// </summary>
        private void Progresjon_FormClosed(object sender, FormClosedEventArgs e)
        {
            InMod.Progresjon = null;
            TSVinduProgr.Checked = false;
        }

        /// <summary>
        /// Same toggle pattern as the progress window, for the message window.
        /// </summary>
        private void toolVinduFeil_Click(object sender, EventArgs e)
        {
            if (InMod.FeilMelding == null)
            {
                InMod.FeilMelding = InMod.GUI.InitMeldinger(InMod.Errors);

                InMod.FeilMelding.FormClosed += new FormClosedEventHandler(FeilMelding_FormClosed);
                TSVinduFeil.Checked = true;
            }
            else if (InMod.FeilMelding != null)
            {
                InMod.FeilMelding.Close();
                InMod.FeilMelding = null;
                TSVinduFeil.Checked = false;
            }
        }
        private void FeilMelding_FormClosed(object sender, FormClosedEventArgs e)
        {
            InMod.FeilMelding = null;
            TSVinduFeil.Checked = false;
        }
        #endregion " Brukergrensesnitt vinduer " 

        /// <summary>
        /// Builds the database label from the connection type: a file shows only its file name
        /// without folder, Oracle shows host and port, and an empty file name leaves just
        /// "Database: ". The settings are read under SignalLock.
        /// </summary>
        private void VisDatabaseInfo()
        {
            string dbName = "Database: ";

            lock (clsInMod.SignalLock)
            {
                DBStruct db = InMod.signal.InModKonfig.oppsett.dbinfo;
                switch (db.connType)
                {
                    case enDBConntype.File:
                    case enDBConntype.FileEncrypted:
                        string FB_Database = db.filename;
                        if (FB_Database.Trim().Length != 0)
                        {
                            // FileInfo.Name gives the last path part, for example a full path
                            // ending in data.fdb shows as "Fil (data.fdb)".
                            FileInfo fi = new FileInfo(FB_Database);
                            dbName = dbName + "Fil (" + fi.Name  + ")";
                        }
                        break;
                    case enDBConntype.Oracle:
                    case enDBConntype.OracleEncrypted:
                        dbName = dbName + "Oracle (" + db.IPAdresse + ":" + db.portNo.ToString() + ")";
                            break;
                    case enDBConntype.DirectString:
                    case enDBConntype.EncryptedString:
                        dbName += "Connectionstring";
                        break;
                    default:
                        dbName += " - ";
                        break;
                }
            }

            if (dbName != toolStripDatabase.Text)
                toolStripDatabase.Text = dbName;

        }

        /// <summary>
        /// The help file path is the configured "Hjelp" folder joined with "/" to the HelpNamespace
        /// set from the form resources; F1 arrives here through the dummy menu item.
        /// </summary>
        private void hjelpToolStripMenuItem_Click(object sender, EventArgs e)
        {

            Help.ShowHelp(this, InMod.signal.InModKonfig.oppsett.GetPath("Hjelp") + "/" + helpHoved.HelpNamespace);
        }
    }
}
