/*
 * Runs the real main window in the test process: each test saves a settings file, constructs
 * mdiStøyBygg with command-line arguments, shows it and pumps messages with Application.DoEvents
 * while waiting on conditions. A Windows Forms timer ticks on the test thread during those pumps
 * and inside modal dialogs' own message loops, and answers every visible modal form. File dialogs
 * get the path in nesteFil, and the others get Yes or OK and are recorded in besvart. Private
 * fields of the window and its module are reached through reflection, to click menu items and
 * inspect state. The reduced-spectrum flag, the coordinate system list and the settings file are
 * saved or removed again in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonUtils;
using Innemodul;
using Støybygg_3;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Stoybygg.Tests
{
    /// <summary>
    /// The start and the main window as Program starts them: mdiStøyBygg(args), Show, the message
    /// pump, and the menu items clicked (PerformClick). A timer answers the modal dialogs the
    /// program shows (the user-info dialog, questions, file dialogs, error boxes) as a user would.
    /// </summary>
    public class MainWindowTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "mainwin_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The user settings file under the program's data folder, deleted in Dispose so that one
        /// test's saved settings do not reach the next.
        /// </summary>
        private readonly string innstillinger = CU.GetUserDataPath(Application.ProductName) + "/settings.dat";
        /// <summary>
        /// The start changes this static flag from the settings, so its value is saved here and put
        /// back in Dispose.
        /// </summary>
        private readonly bool redSpek = clsInMod.UseReducedSpectrum;
        /// <summary>
        /// A copy of the registered coordinate systems, because each start registers them again.
        /// </summary>
        private readonly List<clsCSys> cSys = new List<clsCSys>(clsCSys.GetCSystems());
        private readonly List<string> besvart = new List<string>();
        /// <summary>
        /// Ticks every 150 ms, but only while messages are pumped on the test thread, as in Vent,
        /// DoEvents or a modal dialog's loop.
        /// </summary>
        private readonly Timer svarer = new Timer { Interval = 150 };
        private string nesteFil;
        private mdiStøyBygg m;

        public MainWindowTests()
        {
            Directory.CreateDirectory(dir);
            // A saved user, so the start shows no "settings not found" warning
            LagreInnstillinger(o => { });
            svarer.Tick += (s, e) =>
            {
                // ToList takes a snapshot, because answering closes forms and so changes
                // OpenForms.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.Modal && x.Visible).ToList())
                    Svar(f);
            };
            svarer.Start();
        }

        public void Dispose()
        {
            // Lukk runs while the timer still ticks, so the close question gets answered.
            Lukk();
            svarer.Stop();
            svarer.Dispose();
            clsInMod.UseReducedSpectrum = redSpek;
            // Each start registers the coordinate systems again
            clsCSys.Clear();
            cSys.ForEach(clsCSys.AddCSystem);
            File.Delete(innstillinger);
            try { Directory.Delete(dir, true); } catch { }
        }

        #region Helpers

        /// <summary>
        /// The window's private module, read on each use, because Lukk and Start replace the
        /// window.
        /// </summary>
        private clsInMod InMod => (clsInMod)typeof(mdiStøyBygg).GetField("InMod", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m);

        private T Felt<T>(string navn) => (T)typeof(mdiStøyBygg).GetField(navn, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m);

        /// <summary>
        /// PerformClick runs the item's Click handler at once, on the test thread.
        /// </summary>
        private void Klikk(string meny) => Felt<ToolStripMenuItem>(meny).PerformClick();

        /// <summary>Answers a modal dialog: a file dialog gets nesteFil, the others Yes/OK (noted in besvart)</summary>
        private void Svar(Form f)
        {
            IEnumerable<Control> alle = Alle(f).ToList();
            Button knapp(params string[] t) => alle.OfType<Button>().FirstOrDefault(b => t.Contains(b.Text.Replace("&", "")));
            // File dialogs are recognised by a control whose type is named DirComboBox. The file
            // name box is the plain, editable ComboBox.
            if (alle.Any(c => c.GetType().Name == "DirComboBox"))
            {
                alle.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = nesteFil;
                // The null check skips a dialog without a Save or Open button.
                knapp("Save", "Open")?.PerformClick();
                return;
            }
            // The form's type and caption are recorded before it is answered, so tests can check
            // which dialogs came, as with frmUserInfo.
            besvart.Add(f.GetType().Name + ": " + f.Text);
            knapp("Yes", "OK")?.PerformClick();
        }

        private static IEnumerable<Control> Alle(Control c)
        {
            foreach (Control x in c.Controls)
            {
                yield return x;
                foreach (Control y in Alle(x)) yield return y;
            }
        }

        /// <summary>
        /// Pumps messages between checks, so the answering timer and the window's events keep
        /// running. After the deadline, 90 s by default, it fails with the description.
        /// </summary>
        private static void Vent(Func<bool> ferdig, string hva, double sekunder = 90)
        {
            DateTime slutt = DateTime.Now.AddSeconds(sekunder);
            while (!ferdig())
            {
                Assert.True(DateTime.Now < slutt, "Ventet forgjeves: " + hva);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>As Program.Main: the window with the arguments, shown, its Load run</summary>
        private void Start(params string[] args)
        {
            m = new mdiStøyBygg(args);
            m.Show();
            // A start with arguments runs the task without necessarily showing the building table,
            // so only the module is awaited then.
            Vent(() => InMod != null && (args.Length > 0 || InMod.ByggTabell != null), "hovedvinduet");
        }

        /// <summary>Waits until no job holds the I/O slot or the batch signal (the table is back)</summary>
        private void VentLedig() => Vent(() =>
        {
            // Both signals are read under SignalLock, so the pair is seen as the workers set it.
            lock (clsInMod.SignalLock)
                if (InMod.signal.StoppIO.stoppSignal != enuStoppSignal.Ledig || InMod.signal.StoppBatchIO.stoppSignal != enuStoppSignal.Ledig) return false;
            // The table is also waited for, as the summary notes, before the next step.
            return InMod.ByggTabell != null;
        }, "ledig I/O");

        /// <summary>Closes the window as the user does (the question answered Yes)</summary>
        private void Lukk()
        {
            if (m == null) return;
            // Close asks a question, which the timer answers Yes. Vent then pumps until the window
            // is disposed.
            if (!m.IsDisposed) m.Close();
            Vent(() => m.IsDisposed, "lukking");
            // The module's message timer lives on; it no longer reports to the closed window
            if (InMod != null) typeof(clsInMod).GetField("OnMessage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(InMod, null);
            m = null;
        }

        private static void LagreInnstillinger(Action<Oppsett> endre)
        {
            // Each saved settings file holds the test user and a marker setting. endre can add
            // more settings before the save.
            Oppsett o = new Oppsett();
            o.bruker.navn = "Testbruker";
            o.AddSetting("test", "lagret", true);
            endre(o);
            Assert.True(o.SaveSettings(new clsSignal()));
        }

        /// <summary>An archive file made by the program's own export, with the given building numbers</summary>
        private string LagArkiv(string navn, params long[] nr)
        {
            // A separate module is used, so the export never touches the window's module.
            clsInMod im = new clsInMod();
            Konfigurasjon k = im.signal.InModKonfig.konfig;
            foreach (long n in nr)
            {
                Bygning b = new Bygning(k, im.signal.InModKonfig.oppsett.bruker) { bygningsnummer = n, adresse = "Storgata " + n };
                b.bruksenheter.Add(new Bruksenhet(b, Guid.NewGuid().ToByteArray()) { bruksenhetsnummer = "H0101", eierNavn = "Eier " + n });
                im.bygninger.Add(b);
            }
            string fil = Path.Combine(dir, navn);
            Assert.True(im.GetIOLock("Test", "MainWindowTests"));
            // The export runs through OnImport in batch mode on that module. Vent then waits for
            // its stop signal to return to Ledig.
            new clsImport(im.signal, im.bygninger, im.konstruksjoner).OnImport(enImpSource.TIL_ByggFil, enFletting.Irrelevant, enDatabredde.Irrelevant, fil, "__SKIP__", -1, -1, true);
            Vent(() => { lock (clsInMod.SignalLock) return im.signal.StoppIO.stoppSignal == enuStoppSignal.Ledig; }, "eksport");
            Assert.True(File.Exists(fil));
            return fil;
        }

        /// <summary>A task file: read the archive, write it to ut, close when all is well</summary>
        private string LagOppgave(string inn, string ut)
        {
            string fil = Path.Combine(dir, "oppgave.xml");
            // The task sets a dot as the decimal separator, loads the archive at FULL width, saves
            // to ut and closes only if all went well.
            File.WriteAllText(fil, "<init><defaults><decimalseparator>.</decimalseparator></defaults>"
                + $"<load><fromfile><filename>{inn}</filename><datawidth>FULL</datawidth></fromfile></load>"
                + $"<save><tofile><filename>{ut}</filename></tofile></save><closeifok>true</closeifok></init>");
            return fil;
        }

        /// <summary>Fil ▸ Importer bygninger fra fil, the archive chosen in the file dialog</summary>
        private void Importer(string arkiv)
        {
            nesteFil = arkiv;
            Klikk("TSFilImport");
            VentLedig();
        }

        private static List<long> ByggIDer(string fil)
        {
            List<long> ider = new List<long>();
            // A fresh signal is used, and the configuration read from the file is discarded.
            Assert.True(clsImport.BygningIDFraFil(fil, ider, new clsSignal(), out Konfigurasjon _));
            return ider;
        }

        #endregion

        [Fact]
        public void StartUtenArgumentViserBrukerdialogOgBygningstabellen()
        {
            // With no argument, the user-info dialog is shown and answered.
            Start();
            Assert.Contains(besvart, s => s.StartsWith("frmUserInfo"));
            // The reference lists shipped beside the program are read, with no error
            Assert.DoesNotContain(InMod.Errors.Concat(InMod.signal.ErrorQueue), e => e.ErrMsg.Contains(".txt"));
            // Checks three shipped lists: municipality 4601 maps to Bergen, type 111 to "111 -
            // Enebolig" and category "04.08" to Yttervegg.
            Assert.Equal(("Bergen", "111 - Enebolig", "Yttervegg"), (Bygning.kommunenr2navn[4601],
                Bygning.byggtypeliste[Bygning.byggtypeindex[111]].desc, ElementKategori.elementkategoriindex["04.08"]));
            Assert.Same(m, InMod.ByggTabell.MdiParent);
            Assert.True(InMod.ByggTabell.Visible);
            // The caption is the product name, " v." and the version.
            Assert.Equal(Application.ProductName + " v." + Application.ProductVersion, m.Text);
            Assert.False(string.IsNullOrEmpty(Felt<ToolStripMenuItem>("TSFilImport").Text));
        }

        [Fact]
        public void OppgavefilSomArgumentImportererEksportererOgAvslutter()
        {
            string ut = Path.Combine(dir, "ut.dat");
            // An archive of 101, 102 and 103 becomes the input of a task file, which is the only
            // argument.
            string oppgave = LagOppgave(LagArkiv("inn.dat", 101, 102, 103), ut);
            Start(oppgave);
            // In task mode the user-info dialog is not shown.
            Assert.DoesNotContain(besvart, s => s.StartsWith("frmUserInfo"));
            // "closeifok" and no error: the window closes through Application.Exit
            Vent(() => m.IsDisposed, "Application.Exit");
            Assert.Equal(new long[] { 101, 102, 103 }, ByggIDer(ut));
            // The status file lands in the test folder, beside the task and output files.
            Assert.Contains("INGEN FEIL", File.ReadAllText(Path.Combine(dir, "initstatus.txt")));
        }

        [Fact]
        public void OppgavefilMedFilSomManglerEnderMedFeilOgLukkerIkke()
        {
            // The task reads a file that does not exist, so the load fails, nothing is saved and
            // closeifok does not close the window.
            string oppgave = LagOppgave(Path.Combine(dir, "finnesikke.dat"), Path.Combine(dir, "ut.dat"));
            Start(oppgave);
            VentLedig();
            // The module's message timer hands the worker's error on to the window
            Vent(() => InMod.Errors.Any(e => (e.ExMsg ?? "").Contains("finnes ikke")), "feilmeldingen");
            Assert.False(m.IsDisposed);
            Assert.False(File.Exists(Path.Combine(dir, "ut.dat")));
            Assert.Contains("Feil i tråd for initiell prosessering", File.ReadAllText(Path.Combine(dir, "initstatus.txt")));
        }

        [Fact]
        public void NullstillFjernerBygningeneIMinnet()
        {
            Start();
            Importer(LagArkiv("arkiv.dat", 201, 202));
            // Two imported buildings give two rows in the table.
            Assert.Equal(2, InMod.ByggTabell.dataGridView.Rows.Count);
            // Clearing the owners keeps the buildings but empties each unit's owner name.
            Klikk("TSNullstillEier");
            VentLedig();
            Assert.All(InMod.bygninger, b => Assert.Equal("", b.bruksenheter[0].eierNavn));
            // Clearing everything empties both the list and the grid.
            Klikk("TSNullstill");
            VentLedig();
            Assert.Empty(InMod.bygninger);
            Assert.Equal(0, InMod.ByggTabell.dataGridView.Rows.Count);
        }

        [Fact]
        public void NyligBrukteDatabaserHarNyesteFørstOgHøyst10()
        {
            // Eleven saved paths, db0 through db10.
            List<string> dbs = Enumerable.Range(0, 11).Select(i => Path.Combine(dir, "db" + i + ".sqlite")).ToList();
            LagreInnstillinger(o => o.AddSetting("main", "lastdatabases", new List<string>(dbs)));
            Start();
            ToolStripMenuItem koble = Felt<ToolStripMenuItem>("TSDBConnect");
            koble.ShowDropDown();
            // On opening, the menu shows "Velg database..." followed by all eleven saved entries,
            // in the saved order.
            Assert.Equal(new[] { "Velg database..." }.Concat(dbs), koble.DropDownItems.Cast<ToolStripItem>().Where(i => i is ToolStripMenuItem).Select(i => i.Text));
            koble.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == dbs[5]).PerformClick();
            koble.HideDropDown();
            // Clicking db5 moves it to the front, and the list is cut to 10: db5, then db0 to db4,
            // then db6 to db9. db10 drops out.
            List<string> forventet = new[] { dbs[5] }.Concat(dbs.Take(5)).Concat(dbs.Skip(6).Take(4)).ToList();
            Assert.Equal(forventet, Felt<List<string>>("recentDBs"));
            Assert.Equal(forventet, InMod.signal.InModKonfig.oppsett.GetSetting("main", "lastdatabases", null));
            // The status bar shows the chosen file's name.
            Assert.Equal("Database: Fil (db5.sqlite)", Felt<ToolStripStatusLabel>("toolStripDatabase").Text);
        }

        [Fact]
        public void NullstillAlleInnstillingerGirStandardVerdierVedNesteStart()
        {
            LagreInnstillinger(o =>
            {
                // Saved non-default values, checked after the first start: reduced spectrum off,
                // left edge 300, one recent database.
                o.AddSetting("main", "redfrek", false);
                o.AddSetting("main", "posx", 300);
                o.AddSetting("main", "lastdatabases", new List<string> { Path.Combine(dir, "x.sqlite") });
            });
            Start();
            Assert.False(clsInMod.UseReducedSpectrum);
            Assert.Equal(300, m.Left);
            // The reset is followed by a close and a new start, so the defaults are read from
            // scratch.
            Klikk("TSNullstillAlleSettings");
            Lukk();
            Start();
            // After the reset, reduced spectrum is on again, the recent list is empty and posx is
            // no longer 300.
            Assert.True(Felt<ToolStripMenuItem>("TSRedFrek").Checked);
            Assert.True(clsInMod.UseReducedSpectrum);
            Assert.Empty(Felt<List<string>>("recentDBs"));
            Assert.NotEqual(300, InMod.signal.InModKonfig.oppsett.GetSettingI("main", "posx", 0));
        }

        [Fact]
        public void VisKolonnerSkjulerKolonnenITabellen()
        {
            Start();
            ToolStripMenuItem vis = Felt<ToolStripMenuItem>("visToolStripMenuItem");
            // Clicking Vis fills TSVisKolonner with one item per grid column, in column order and
            // named after the columns.
            vis.PerformClick();
            DataGridView dgv = InMod.ByggTabell.dataGridView;
            ToolStripItemCollection kolonner = Felt<ToolStripMenuItem>("TSVisKolonner").DropDownItems;
            Assert.Equal(dgv.Columns.Cast<DataGridViewColumn>().Select(c => c.Name), kolonner.Cast<ToolStripItem>().Select(i => i.Text));
            string navn = dgv.Columns[1].Name;
            // Clicking the second item hides the column of the same name.
            kolonner[1].PerformClick();
            Assert.False(InMod.ByggTabell.dataGridView.Columns[navn].Visible);
        }

        [Fact]
        public void KonstruksjonRedigeresOgOppdatererBygningene()
        {
            Start();
            Importer(LagArkiv("arkiv.dat", 301));
            // Opened and closed once before
            Klikk("TSkonstruksjoner");
            // The form is closed here, so the second click builds EditKonstruk anew.
            Felt<frmKonstruksjoner>("EditKonstruk").Close();
            Klikk("TSkonstruksjoner");
            frmKonstruksjoner k = Felt<frmKonstruksjoner>("EditKonstruk");
            DataGridView dgv = Felt<DataGridView>(k, "elem_dgv");
            Assert.Equal(InMod.konstruksjoner.Count, dgv.Rows.Count);
            // Each element keeps the description typed while it was shown; the box is left as a user does
            TextBox besk = Felt<TextBox>(k, "byggelement_beskrivelsetextbox");
            string[] tekster = { "Besk A", "Besk B" };
            for (int i = 0; i < tekster.Length; i++)
            {
                // Focus moves from the box back to the grid, so each text is committed as a user
                // leaving the box commits it.
                dgv.CurrentCell = dgv.Rows[i].Cells["konstruksjonsID"];
                Assert.True(besk.Focus());
                besk.Text = tekster[i];
                Assert.True(dgv.Focus());
            }
            dgv.CurrentCell = dgv.Rows[0].Cells["konstruksjonsID"];
            // Each of the first two elements keeps its own description, and the box shows row 0's
            // text again.
            Assert.Equal(tekster, dgv.Rows.Cast<DataGridViewRow>().Take(2).Select(r => ((Bygningselement)r.DataBoundItem).beskrivelse).ToArray());
            Assert.Equal("Besk A", besk.Text);
            // The navigator's add button appends a new element to InMod.konstruksjoner.
            Felt<ToolStripButton>(k, "bindingNavigatorAddNewItem").PerformClick();
            Bygningselement ny = InMod.konstruksjoner.Last();
            // A copy of the new element is put into the first building, for the update step to
            // refresh.
            Bygningselement iBygg = ny.CopyNew();
            InMod.bygninger[0].bygningselement.Add(iBygg);
            // 55 dB typed at 1 kHz in the new row
            dgv.CurrentCell = dgv.Rows[dgv.Rows.Count - 1].Cells["R1kHz"];
            Assert.True(dgv.BeginEdit(true));
            dgv.EditingControl.Text = "55";
            Assert.True(dgv.EndEdit());
            // The R1kHz cell writes to position 16 of the spectrum array.
            Assert.Equal(55, ny.lydisolering.spekter[0].getSpekterverdier(true)[16]);
            // The update copies the library element's values into the building's copy, which then
            // reads 55 at the same position.
            Felt<ToolStripMenuItem>(k, "oppdatereBygningerToolStripMenuItem").PerformClick();
            Assert.Equal(55, iBygg.lydisolering.spekter[0].getSpekterverdier(true)[16]);
            // Another element's ID typed in the new row is refused; the user stays in the cell
            string id = ny.konstruksjonsId;
            dgv.CurrentCell = dgv.Rows[dgv.Rows.Count - 1].Cells["konstruksjonsID"];
            Assert.True(dgv.BeginEdit(true));
            dgv.EditingControl.Text = InMod.konstruksjoner[0].konstruksjonsId;
            // A duplicate ID makes EndEdit return false. The cell stays in edit mode with the
            // error text, and the element keeps its old ID.
            Assert.False(dgv.EndEdit());
            Assert.True(dgv.IsCurrentCellInEditMode);
            Assert.Equal("KonstruksjonsID må være unik", dgv.CurrentCell.ErrorText);
            Assert.Equal(id, ny.konstruksjonsId);
            // The program goes on: an ID of its own is taken
            dgv.EditingControl.Text = "Ny vegg";
            // A unique ID is accepted, and the error text is cleared.
            Assert.True(dgv.EndEdit());
            Assert.Equal("Ny vegg", ny.konstruksjonsId);
            Assert.Equal("", dgv.CurrentCell.ErrorText);
            // The navigator's delete takes the row out of the list and the grid
            Felt<ToolStripButton>(k, "bindingNavigatorDeleteItem").PerformClick();
            Assert.DoesNotContain(ny, InMod.konstruksjoner);
            Assert.Equal(InMod.konstruksjoner.Count, dgv.Rows.Count);
            k.Close();
        }

        /// <summary>
        /// Reads a field of any form by name, looking at both public and non-public instance
        /// fields.
        /// </summary>
        private static T Felt<T>(Form f, string navn) => (T)f.GetType().GetField(navn, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(f);
    }
}
