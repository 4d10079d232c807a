/*
 * Drives the building screens through their real WinForms controls in xUnit tests. The constructor
 * builds a fresh module and MDI main window for each test, and the helpers add fully calculated
 * buildings and open the building table. The other screens are then reached by calling the table's
 * private click handlers through reflection. Edits, list picks and focus moves are done as a user
 * would, each followed by Application.DoEvents so that pending events run before the asserts.
 * Modal dialogs are answered by a timer that polls the open modal forms while the blocking action
 * runs, and Dispose closes the windows and restores the static reduced-spectrum flag.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonUtils;
using Innemodul;
using Xunit;

namespace Stoybygg.Tests
{
    /// <summary>
    /// The building screens, opened as the program opens them: the module (clsInMod), its GUI
    /// (clsGUI) in an MDI main window, the building table, and from its toolbar the other screens.
    /// </summary>
    public class ScreenTests : IDisposable
    {
        private readonly Form mdi;
        private readonly clsInMod inMod;
        private readonly Konfigurasjon konfig;
        private readonly bool redusert = clsInMod.UseReducedSpectrum;

        public ScreenTests()
        {
            // Set before the module exists and before any DoCalc in LagBygning, which is called
            // with this same flag.
            clsInMod.UseReducedSpectrum = true;
            inMod = new clsInMod();
            mdi = new Form { IsMdiContainer = true, Width = 1200, Height = 800 };
            mdi.Show();
            inMod.signal.InModKonfig.mdiParent = mdi;
            inMod.GUI = new clsGUI(inMod.signal, inMod.bygninger, inMod.konstruksjoner);
            inMod.Import = new clsImport(inMod.signal, inMod.bygninger, inMod.konstruksjoner);
            konfig = inMod.signal.InModKonfig.konfig;
        }

        public void Dispose()
        {
            // ByggTabell is null in tests that never open the table, and it is disposed when a
            // test closed it itself; calling Close on a disposed form would throw
            // ObjectDisposedException.
            if (inMod.ByggTabell != null && !inMod.ByggTabell.IsDisposed) inMod.ByggTabell.Close();
            mdi.Close();
            mdi.Dispose();
            // Lets the close and dispose messages be handled before the next test builds its own
            // windows.
            Application.DoEvents();
            clsInMod.UseReducedSpectrum = redusert;
        }

        #region Helpers

        /// <summary>
        /// A random 16-byte id per object, so no two parts of a building share an id.
        /// </summary>
        private static byte[] Id() => Guid.NewGuid().ToByteArray();

        /// <summary>
        /// A building with one facade point (road, outdoor Leq per situation), one unit with one
        /// room whose sound path goes through one element to that point, and one picture; then
        /// calculated as the program does after a load.
        /// </summary>
        private Bygning LagBygning(long nr, params double[] leqPerSituasjon)
        {
            Bygning b = new Bygning(konfig, inMod.signal.InModKonfig.oppsett.bruker);
            b._isUpdating = true;
            b.bygningsnummer = nr;
            b.adresse = "Storgata " + nr;
            // The first configured source is used both for the facade point and for the indoor
            // noise, so the sound path links matching sources.
            Kilde veg = konfig.kilder[0];
            Bygningselement el = new Bygningselement(Id(), "00.00");
            b.bygningselement.Add(el);
            Fasadepunkt fp = new Fasadepunkt(b, Id(), veg);
            fp.fasaderefleksjon = enFasaderefleksjontype.Frittfelt;
            // One outdoor situation per argument, paired by index with konfig.situasjoner;
            // LagBygning(101, 62, 55) gives Leq 62 in situation 0 and 55 in situation 1. Passing
            // more levels than there are configured situations indexes past the list.
            for (int s = 0; s < leqPerSituasjon.Length; s++)
            {
                Utesituasjon us = new Utesituasjon(fp, Id(), konfig.situasjoner[s]);
                us.utestøy.FinnLeggtilStøynivå(konfig.lovligeEnheterStøy.FinnParameter("Leq"), true, leqPerSituasjon[s]);
                fp.utesituasjoner.Add(us);
            }
            b.fasadepunkt.Add(fp);
            Bruksenhet be = new Bruksenhet(b, Id());
            be.bruksenhetsnummer = "H0101";
            b.bruksenheter.Add(be);
            Rom rom = new Rom(be, Id(), "Stue");
            be.rom.Add(rom);
            // The room gets a situation only for situation 0, however many outdoor levels were
            // passed.
            Romsituasjon rs = new Romsituasjon(rom, Id(), konfig.situasjoner[0]);
            rom.romsituasjoner.Add(rs);
            StøyInne si = new StøyInne(rs, Id(), veg);
            rs.innestøy.Add(si);
            // The sound path ties the indoor noise to facade point fp through element el, which is
            // how the room is connected to the outdoor level.
            si.lydveger.Add(new Lydveg(si, Id(), fp, el));
            b.bilder.Add(LagBilde("Fasade mot veg", Color.Red));
            b._isUpdating = false;
            // Calculated with the same reduced-spectrum flag the constructor set, so the stored
            // summaries match what the screens compute.
            b.DoCalc(clsInMod.UseReducedSpectrum);
            return b;
        }

        private static Bilde LagBilde(string besk, Color farge)
        {
            // An 8x8 bitmap filled with one colour and encoded as PNG; ms.ToArray copies the
            // bytes, so they outlive the stream disposed at the end of the using block.
            using (Bitmap bmp = new Bitmap(8, 8))
            using (MemoryStream ms = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bmp)) g.Clear(farge);
                bmp.Save(ms, ImageFormat.Png);
                return new Bilde(Id(), enBildeType.PNG, ms.ToArray(), besk);
            }
        }

        /// <summary>Opens the building table as the main window's timer does</summary>
        private frmByggTabell ÅpneTabell(int situasjon = 0)
        {
            // The index picks which entry of konfig.situasjoner the table shows; callers pass 1 to
            // see the second level of each building.
            inMod.ByggTabell = inMod.GUI.InitByggTabell(inMod, konfig.situasjoner[situasjon], konfig.kilder[0]);
            inMod.ByggTabell.WindowState = FormWindowState.Maximized;
            // Lets the form load and fill its grid before the caller reads any rows.
            Application.DoEvents();
            return inMod.ByggTabell;
        }

        /// <summary>
        /// Reads a public or non-public instance field by name; a wrong name makes GetField return
        /// null and throws NullReferenceException, and a wrong T throws InvalidCastException.
        /// </summary>
        private static T Felt<T>(object o, string navn) =>
            (T)o.GetType().GetField(navn, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(o);

        /// <summary>
        /// Calls a private instance handler with a null sender and empty arguments; an exception
        /// thrown inside the handler arrives wrapped in a TargetInvocationException.
        /// </summary>
        private static void Klikk(Form f, string knapp) =>
            f.GetType().GetMethod(knapp, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { null, EventArgs.Empty });

        /// <summary>
        /// FormattedValue returns the text as displayed, so numbers are compared with
        /// ToString("N1") in the same culture rather than as doubles.
        /// </summary>
        private static string Celle(DataGridView dgv, int rad, string kol) => Convert.ToString(dgv.Rows[rad].Cells[kol].FormattedValue);

        /// <summary>Types a value into a cell as a user does: select it, edit, leave the edit</summary>
        private static void SkrivCelle(DataGridView dgv, int rad, string kol, string tekst)
        {
            dgv.CurrentCell = dgv.Rows[rad].Cells[kol];
            // BeginEdit(true) selects the existing text so the new text replaces it; the assert
            // fails if the cell is read-only.
            Assert.True(dgv.BeginEdit(true));
            dgv.EditingControl.Text = tekst;
            // EndEdit commits through the grid's own parsing and returns false if the value is
            // rejected, which fails the test.
            Assert.True(dgv.EndEdit());
            Application.DoEvents();
        }

        /// <summary>Picks an entry in a combo cell by its text, as a user does in the drop-down</summary>
        private static void VelgIListe(DataGridView dgv, int rad, string kol, string tekst)
        {
            dgv.CurrentCell = dgv.Rows[rad].Cells[kol];
            Assert.True(dgv.BeginEdit(true));
            ComboBox cmb = (ComboBox)dgv.EditingControl;
            // FindStringExact returns -1 when no entry matches, which clears the selection instead
            // of failing here; the caller's later assert then catches it.
            cmb.SelectedIndex = cmb.FindStringExact(tekst);
            dgv.EndEdit();
            Application.DoEvents();
        }

        /// <summary>
        /// Answers the next modal dialog (InputBox, MessageBox, a picker) while the action runs:
        /// svar gets each open modal form and returns true when it has answered it.
        /// </summary>
        private static void MedDialog(Func<Form, bool> svar, Action handling)
        {
            // A WinForms timer ticks on the UI thread. While the action blocks in a modal dialog,
            // that dialog's message loop still dispatches the ticks, so the callback runs inside
            // the dialog every 200 ms.
            Timer t = new Timer { Interval = 200 };
            t.Tick += (o, e) =>
            {
                // ToList takes a snapshot, because answering a dialog can close it and change
                // Application.OpenForms while it is being enumerated.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.Modal).ToList())
                    if (svar(f)) { t.Stop(); return; }
            };
            t.Start();
            // The finally stops and disposes the timer even when the action throws, so it cannot
            // answer a dialog opened later.
            try { handling(); } finally { t.Stop(); t.Dispose(); }
        }

        /// <summary>Types the text into the dialog's text box and presses OK</summary>
        private static void MedInput(string tekst, Action handling) => MedDialog(f =>
        {
            // The ampersand is stripped because it marks a keyboard mnemonic in button text; a
            // dialog without an OK button returns false, and the timer tries again on its next
            // tick.
            Button ok = Alle(f).OfType<Button>().FirstOrDefault(x => x.Text.Replace("&", "") == "OK");
            if (ok == null) return false;
            // Takes the first TextBox in depth-first order and sets its text before OK is pressed.
            Alle(f).OfType<TextBox>().First().Text = tekst;
            ok.PerformClick();
            return true;
        }, handling);

        /// <summary>
        /// Yields each control before its children, recursively, so nested panels and group boxes
        /// are searched as well.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> Alle(Control c)
        {
            foreach (Control x in c.Controls)
            {
                yield return x;
                foreach (Control y in Alle(x)) yield return y;
            }
        }

        /// <summary>
        /// Find with searchAllChildren set to true looks through the whole form; Single throws if
        /// the name matches no control or more than one.
        /// </summary>
        private static T Kontroll<T>(Form f, string navn) where T : Control => (T)f.Controls.Find(navn, true).Single();

        #endregion

        [Fact]
        public void Tabell_viser_bygningene_med_valgt_situasjons_nivåer()
        {
            // Each building has a level per situation; the table is opened on situation 1, so it
            // must show 55 and 64, the second values.
            inMod.bygninger.Add(LagBygning(101, 62, 55));
            inMod.bygninger.Add(LagBygning(102, 70, 64));
            frmByggTabell f = ÅpneTabell(1);
            DataGridView dgv = f.dataGridView;
            Assert.Equal(2, dgv.Rows.Count);
            Assert.Equal("Storgata 102", Celle(dgv, 1, "adresse"));
            Assert.Equal(55.0.ToString("N1"), Celle(dgv, 0, "LeqUte"));
            Assert.Equal(64.0.ToString("N1"), Celle(dgv, 1, "LeqUte"));
        }

        [Fact]
        public void Tabell_celleendring_når_bygningen_og_stempler_den()
        {
            Bygning b = LagBygning(101, 62);
            // An old stamp, so the later check that it moved into the last minute proves the edit
            // restamped the building.
            b.endretDen = new DateTime(2020, 1, 1);
            inMod.bygninger.Add(b);
            DataGridView dgv = ÅpneTabell().dataGridView;
            SkrivCelle(dgv, 0, "adresse", "Kirkeveien 7");
            SkrivCelle(dgv, 0, "antallEtasjer", "3");
            Assert.Equal("Kirkeveien 7", b.adresse);
            Assert.Equal(3, b.antallEtasjer);
            Assert.True(b.endretDen > DateTime.Now.AddMinutes(-1));
            // The grid cell must hold the same stamp, compared through DateTime.ToString in the
            // current culture.
            Assert.Equal(b.endretDen.ToString(), Convert.ToString(dgv.Rows[0].Cells["endretDen"].Value));
        }

        [Fact]
        public void Listevalg_i_tabell_og_detaljer_lagrer_koden_ikke_teksten()
        {
            // The lists shipped beside the program, read as the start reads them
            Assert.True(inMod.HentKommuner(Bygning.fylkeliste, Bygning.kommuneliste, Bygning.kommunenavn2nr, Bygning.kommunenr2navn, Bygning.kommuneindex));
            // The loads must succeed before the table builds its list columns, since the picks
            // below look up entries in these lists.
            Assert.True(inMod.HentByggtyper(Bygning.byggtypeliste, Bygning.byggtypenavn2nr, Bygning.byggtypenr2navn, Bygning.byggtypeindex));
            Assert.True(inMod.HentElemKategorier(ElementKategori.elementkategoriliste, ElementKategori.elementkategoriindex, ElementKategori.elementkategoricount));
            Bygning b = LagBygning(101, 62);
            inMod.bygninger.Add(b);
            frmByggTabell tab = ÅpneTabell();
            DataGridView dgv = tab.dataGridView;
            // Municipality: the tree shows only when the cell is clicked, and a pick sets it
            TreeView tre = (TreeView)dgv.Columns["kommune"].Tag;
            Assert.False(tre.Visible);
            dgv.CurrentCell = dgv.Rows[0].Cells["kommune"];
            // There is no real mouse click, so the private CellClick handler is called with the
            // grid as sender and the current cell's coordinates.
            tab.GetType().GetMethod("dgv_CellClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tab, new object[] { dgv, new DataGridViewCellEventArgs(dgv.CurrentCell.ColumnIndex, 0) });
            Assert.True(tre.Visible);
            // Nodes are looked up by key, a child under its parent; the assert expects the
            // municipality to take the child's key as a number and the tree to hide again.
            tre.SelectedNode = tre.Nodes["11"].Nodes["1103"];
            Assert.Equal(1103, b.kommune);
            Assert.False(tre.Visible);
            // Building type and element category are picked by their text and stored by code
            VelgIListe(dgv, 0, "byggtyp", "111 - Enebolig");
            Assert.Equal(111, b.bygningstype);
            // Opens the detail screen, whose element grid is used for the category pick.
            Klikk(tab, "bygningsdetaljer_Click");
            VelgIListe(Kontroll<DataGridView>(inMod.ByggDetaljer, "elem_dgv"), 0, "kategori", "Yttervegg");
            // The element stores the category code, not the text picked in the list.
            Assert.Equal("04.08", b.bygningselement[0].kategori);
        }

        [Fact]
        public void Utestøy_viser_fasadepunktene_og_en_nivåendring_gir_nytt_sammendrag_i_tabellen()
        {
            inMod.bygninger.Add(LagBygning(101, 62));
            frmByggTabell tab = ÅpneTabell();
            // The handler opens the outdoor-noise screen; DoEvents lets it load before its grids
            // are read.
            Klikk(tab, "UtendorsStoy_Click");
            frmByggUteStoy f = inMod.ByggUteStoy;
            Application.DoEvents();
            DataGridView fp = Kontroll<DataGridView>(f, "dgvFasadepunkt");
            DataGridView niv = Kontroll<DataGridView>(f, "dgvNivå");
            Assert.Equal(1, fp.Rows.Count);
            Assert.Equal(62.0.ToString("N1"), Celle(fp, 0, "leq"));
            // The Leq row is found by its parameter value rather than by position, so the row
            // order in the level grid does not matter.
            int leq = niv.Rows.Cast<DataGridViewRow>().Single(r => Convert.ToString(r.Cells["parameter"].Value) == "Leq").Index;
            SkrivCelle(niv, leq, "verdi", "66");
            // A single cell edit has to reach the building's stored summary for situation 0, the
            // facade-point grid and the table's LeqUte column, as the three asserts check.
            Assert.Equal(66.0, inMod.bygninger[0].FinnSammendrag(konfig.situasjoner[0]).sammendragK[0].maxLeqUte);
            Assert.Equal(66.0.ToString("N1"), Celle(fp, 0, "leq"));
            Assert.Equal(66.0.ToString("N1"), Celle(tab.dataGridView, 0, "LeqUte"));
        }

        [Fact]
        public void Detaljer_åpner_på_bygningen_og_viser_bruksenheter_og_fasadepunktnivåer()
        {
            inMod.bygninger.Add(LagBygning(101, 62));
            inMod.bygninger.Add(LagBygning(102, 70));
            frmByggTabell tab = ÅpneTabell();
            // Selecting the second row makes the detail screen open on building 102, as its title
            // shows.
            tab.dataGridView.CurrentCell = tab.dataGridView.Rows[1].Cells[0];
            Klikk(tab, "bygningsdetaljer_Click");
            frmByggDetaljer f = inMod.ByggDetaljer;
            Application.DoEvents();
            Assert.Equal("Bygning 102", f.Text);
            Assert.Equal("1", Kontroll<Label>(f, "bygdata_antallBruksenheter").Text);
            Assert.Equal("1", Kontroll<Label>(f, "bygdata_antallRom").Text);
            DataGridView sdg = Kontroll<DataGridView>(f, "sammendrag_dgv");
            // Column 4 of the summary grid is read by index, not by name.
            Assert.Equal(70.0.ToString("N1"), Convert.ToString(sdg.Rows[0].Cells[4].Value));
            Assert.Equal("Storgata 102", Kontroll<TextBox>(f, "bygdata_adresseTextBox").Text);

            // Each element and each measure keeps the description typed while it was shown; the
            // box is left each time as a user does
            Bygning b = inMod.bygninger[1];
            // A second element is added to the open building so the description box can be checked
            // against two rows.
            b.bygningselement.Add(new Bygningselement(Id(), "00.00"));
            TabControl faner = Kontroll<TabControl>(f, "tabBygning");
            faner.SelectedTab = Kontroll<TabPage>(f, "tabPageBygningselement");
            DataGridView edg = Kontroll<DataGridView>(f, "elem_dgv");
            TextBox besk = Kontroll<TextBox>(f, "byggelement_beskrivelsetextbox");
            // Focuses the box, sets the text, then moves focus elsewhere so the box's leave
            // handling runs; Focus returns false when the control cannot take focus, which fails
            // the test.
            void Skriv(TextBox boks, string tekst, Control ut)
            {
                Assert.True(boks.Focus());
                boks.Text = tekst;
                Assert.True(ut.Focus());
                Application.DoEvents();
            }
            edg.CurrentCell = edg.Rows[0].Cells["kategori"];
            Skriv(besk, "Besk A", edg);
            edg.CurrentCell = edg.Rows[1].Cells["kategori"];
            Skriv(besk, "Besk B", edg);
            // Going back to row 0 must show "Besk A" again, proving each text stayed with its own
            // element and was not carried over to the next.
            edg.CurrentCell = edg.Rows[0].Cells["kategori"];
            Assert.Equal(new[] { "Besk A", "Besk B" }, b.bygningselement.Select(x => x.beskrivelse).ToArray());
            Assert.Equal("Besk A", besk.Text);
            faner.SelectedTab = Kontroll<TabPage>(f, "tabPageInnendørs");
            // The situation picker sits on a tool strip and is not in the form's Controls
            // collection, so it is read through its field.
            ToolStripComboBox sit = Felt<ToolStripComboBox>(f, "TScmbSituasjon");
            TextBox tbesk = Kontroll<TextBox>(f, "tiltak_SituasjonsBeskrivelseTextBox");
            DataGridView kost = Kontroll<DataGridView>(f, "kostnad_dgv");
            // A measure is added and described while situation 0 is selected, then again for
            // situation 1; the list must then hold both in order, and situation 0 must show its
            // own text.
            foreach (int s in new[] { 0, 1 })
            {
                sit.SelectedIndex = s;
                Kontroll<Button>(f, "tiltak_AddTiltak").PerformClick();
                Skriv(tbesk, "Tiltak S" + s, kost);
            }
            sit.SelectedIndex = 0;
            Assert.Equal(new[] { "Tiltak S0", "Tiltak S1" }, b.tiltak.Select(x => x.beskrivelse).ToArray());
            Assert.Equal("Tiltak S0", tbesk.Text);

            // The element "Besk A" copied to the construction database, whose "12.34" it does not
            // replace: the copy gets the ID "12.34X"
            string katalog = Path.Combine(Path.GetTempPath(), "konstruk_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(katalog);
            inMod.signal.InModKonfig.oppsett.paths["Konstruk"] = katalog;
            // The element and an existing database entry share the id "12.34", so the copy has to
            // get a different id; the asserts expect "12.34X".
            b.bygningselement[0].konstruksjonsId = "12.34";
            f.konstruksjoner.Add(new Bygningselement(Id(), "00.00") { konstruksjonsId = "12.34", beskrivelse = "I databasen" });
            faner.SelectedTab = Kontroll<TabPage>(f, "tabPageBygningselement");
            edg.CurrentCell = edg.Rows[0].Cells["kategori"];
            // Clicks OK on any dialog the copy raises, and keeps polling while a dialog without OK
            // is open.
            MedDialog(d =>
            {
                Button ok = Alle(d).OfType<Button>().FirstOrDefault(x => x.Text.Replace("&", "") == "OK");
                ok?.PerformClick();
                return ok != null;
            }, () => Klikk(f, "KopierTilDBButton_Click"));
            Bygningselement kopi = f.konstruksjoner.Last();
            Assert.Equal("12.34X", kopi.konstruksjonsId);
            Assert.Equal("Besk A", kopi.beskrivelse);
            Directory.Delete(katalog, true);
        }

        [Fact]
        public void Grafikk_åpner_på_bygningen_og_flytter_bildene()
        {
            Bygning b = LagBygning(101, 62);
            // LagBygning already adds one picture, so the building now has two, and the combo box
            // must list both.
            b.bilder.Add(LagBilde("Plan 1. etasje", Color.Blue));
            inMod.bygninger.Add(b);
            frmByggTabell tab = ÅpneTabell();
            Klikk(tab, "Grafikk_Click");
            frmByggGrafikk f = inMod.ByggGrafikk;
            Application.DoEvents();
            ComboBox cmb = Kontroll<ComboBox>(f, "grafikkComboBox");
            Assert.Equal("Grafikk for bygning 101", f.Text);
            Assert.Equal(2, cmb.Items.Count);
            Assert.NotNull(Kontroll<AspectRatioPictureBox>(f, "grafikkPictureBox").Photo);
            cmb.SelectedIndex = 0;
            // The first picture moved down lands at index 1, and the active index follows it
            // there; moving it up restores the original order.
            Klikk(f, "FlyttBildeNed");
            Assert.Equal("Fasade mot veg", b.bilder[1].beskrivelse);
            Assert.Equal(1, f.HentAktivIndeks());
            Klikk(f, "FlyttBildeOpp");
            Assert.Equal("Fasade mot veg", b.bilder[0].beskrivelse);

            // A description typed for the second picture, and the box left as a user does
            cmb.SelectedIndex = 1;
            TextBox txt = Kontroll<TextBox>(f, "txtBeskrivelse");
            Assert.True(txt.Focus());
            txt.Text = "Forst";
            Assert.True(cmb.Focus());
            Application.DoEvents();
            Assert.Equal(new[] { "Fasade mot veg", "Forst" }, b.bilder.Select(x => x.beskrivelse).ToArray());
            Assert.Equal("Forst", txt.Text);
            // and a category picked for it
            ComboBox kat = Kontroll<ComboBox>(f, "cmbKategori");
            Assert.True(kat.Focus());
            // Index 1 in the category list is expected to be Kart; the first picture keeps Ukjent.
            kat.SelectedIndex = 1;
            Assert.True(cmb.Focus());
            Application.DoEvents();
            Assert.Equal(new[] { enBildeKlasse.Ukjent, enBildeKlasse.Kart }, b.bilder.Select(x => x.bildeKlasse).ToArray());
            // and a dwelling unit: a box left without one lets the user go on
            ComboBox bru = Kontroll<ComboBox>(f, "cmbBruksenhet");
            // Entering and leaving the unit box without a pick must still let focus move; a Leave
            // or Validating handler that blocked it would make the next Focus return false.
            Assert.True(bru.Focus());
            Assert.True(cmb.Focus());
            Assert.True(bru.Focus());
            bru.SelectedIndex = 0;
            Assert.True(cmb.Focus());
            // The first picture keeps an empty unit, and the second gets the unit number set in
            // LagBygning.
            Assert.Equal(new[] { "", "H0101" }, b.bilder.Select(x => x.bruksenhet).ToArray());
        }

        [Fact]
        public void BruksenhetRom_åpner_på_bygningen_og_viser_enheter_rom_og_lydveger()
        {
            inMod.bygninger.Add(LagBygning(101, 62));
            frmByggTabell tab = ÅpneTabell();
            Klikk(tab, "BruksRom_Click");
            frmByggBruksenhetRom f = inMod.ByggBruksRom;
            Application.DoEvents();
            Assert.Equal("H0101", Celle(Kontroll<DataGridView>(f, "dgvBruksenhet"), 0, "bnr"));
            Assert.Equal("Stue", Celle(Kontroll<DataGridView>(f, "dgvRom"), 0, "navn"));
            // The expected texts are the names of the first configured situation and source, which
            // LagBygning used for the room situation and the indoor noise.
            Assert.Equal("Basis", Celle(Kontroll<DataGridView>(f, "dgvRomsit"), 0, "situasjon"));
            Assert.Equal("Veg", Celle(Kontroll<DataGridView>(f, "dgvInnestøy"), 0, "kilde"));
            // Only the start is checked, because the cell holds more text after the facade-point
            // label.
            Assert.StartsWith("FP 1", Celle(Kontroll<DataGridView>(f, "dgvLydveg"), 0, "fasadepunkt"));
        }

        [Fact]
        public void Tabell_ny_kopier_og_slett_bygning()
        {
            inMod.bygninger.Add(LagBygning(101, 62));
            // The main window closes the table for each load and opens a new one afterwards
            ÅpneTabell().Close();
            frmByggTabell tab = ÅpneTabell();
            // The add handler asks for a number in an input dialog; MedInput types "202", and the
            // new building must be appended with that number.
            MedInput("202", () => Klikk(tab, "bindingNavigatorAddNewItem_Click"));
            Assert.Equal(2, inMod.bygninger.Count);
            Assert.Equal(202, inMod.bygninger[1].bygningsnummer);
            // The copy acts on the current row, building 101; the copy gets 303 and keeps its
            // address and single unit.
            tab.dataGridView.CurrentCell = tab.dataGridView.Rows[0].Cells[0];
            MedInput("303", () => Klikk(tab, "KopierBygning"));
            Bygning kopi = inMod.bygninger[2];
            Assert.Equal(303, kopi.bygningsnummer);
            Assert.Equal("Storgata 101", kopi.adresse);
            Assert.Single(kopi.bruksenheter);
            // Row 1 is building 202; PerformClick on the delete button runs its click handler,
            // leaving 101 and 303 in that order.
            tab.dataGridView.CurrentCell = tab.dataGridView.Rows[1].Cells[0];
            Felt<ToolStripButton>(tab, "bindingNavigatorDeleteItem").PerformClick();
            Assert.Equal(new long[] { 101, 303 }, inMod.bygninger.Select(x => x.bygningsnummer).ToArray());
            Assert.Equal(2, tab.dataGridView.Rows.Count);
        }

        [Fact]
        public void Tabell_kopieres_til_utklippstavlen()
        {
            inMod.bygninger.Add(LagBygning(101, 62));
            inMod.bygninger.Add(LagBygning(102, 70));
            DataGridView dgv = ÅpneTabell().dataGridView;
            // Selects every row and sends Ctrl+C to the private KeyUp handler; Clipboard calls
            // need a single-threaded apartment thread.
            dgv.SelectAll();
            inMod.ByggTabell.GetType().GetMethod("dgv_KeyUp", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(inMod.ByggTabell, new object[] { dgv, new KeyEventArgs(Keys.Control | Keys.C) });
            // Splitting on CRLF with empty entries removed leaves one line per building, with no
            // header line, and each line starts with number, tab, address.
            string[] linjer = Clipboard.GetText().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, linjer.Length);
            Assert.StartsWith("102\tStorgata 102\t", linjer[1]);
            Assert.Contains(70.0.ToString("N1"), linjer[1].Split('\t'));
        }

        [Fact]
        public void VelgSitKld_lister_situasjonene_og_gir_den_valgte()
        {
            using frmVelgSitKld f = new frmVelgSitKld();
            // Fills the picker with the configured situations before it is shown.
            f.SetData(1, "Velg situasjon", "Situasjon for importen:", null, null, konfig.situasjoner, false);
            string[] vist = null;
            MedDialog(d =>
            {
                // Only visible radio buttons tagged with a Situasjon count; sorting by Top gives
                // their on-screen order, and the second is checked before the timer stops.
                RadioButton[] valg = Alle(d).OfType<RadioButton>().Where(r => r.Visible && r.Tag is Situasjon).OrderBy(r => r.Top).ToArray();
                vist = valg.Select(r => r.Text).ToArray();
                valg[1].Checked = true;
                return true;
            }, () => f.ShowDialog());
            // The dialog must list every configured situation name, in configuration order.
            Assert.Equal(konfig.situasjoner.Select(s => s.navn), vist);
            // Only the returned situation is checked; it must be the same object as the second
            // configured one.
            f.GetData(out Situasjon sit, out Kilde kld, out int alt, out bool _);
            Assert.Same(konfig.situasjoner[1], sit);
            Assert.False(f.wasCanceled);
        }

        [Fact]
        public void VisSammendrag_viser_en_lagret_bygning_fra_databasen()
        {
            // A unique temporary file, so each run starts with an empty database.
            string fil = Path.Combine(Path.GetTempPath(), "skjerm_" + Guid.NewGuid().ToString("N") + ".sqlite");
            string conn = "Provider=SQLITE;Data Source=" + fil;
            try
            {
                inMod.bygninger.Add(LagBygning(4711, 62));
                // First creates the database and then writes the buildings; each job takes the IO
                // lock, runs, and is waited on until the lock is released, after which the error
                // queue must hold no messages.
                foreach (enDbIO jobb in new[] { enDbIO.ByggDB_CREATE, enDbIO.TIL_ByggDB })
                {
                    Assert.True(inMod.GetIOLock("Test", "ScreenTests"));
                    inMod.Database.OnDbIO(jobb, "", enDatabredde.Full, enFletting.Irrelevant, 1, true, conn, "", false, true);
                    inMod.WaitForIOLockRelease();
                    Assert.Empty(inMod.signal.ErrorQueue.Select(e => e.ErrMsg));
                }

                // A separate module instance opens the building by its number from the same
                // connection, and its detail screen must show the saved address, unit count and
                // level.
                clsInMod vis = new clsInMod();
                vis.VisSammendrag(4711, conn);
                frmByggDetaljer f = vis.ByggDetaljer;
                Assert.NotNull(f);
                Application.DoEvents();
                Assert.True(f.Visible);
                Assert.Equal("Bygning 4711", f.Text);
                Assert.Equal("Storgata 4711", Kontroll<TextBox>(f, "bygdata_adresseTextBox").Text);
                Assert.Equal("1", Kontroll<Label>(f, "bygdata_antallBruksenheter").Text);
                Assert.Equal(62.0.ToString("N1"), Convert.ToString(Kontroll<DataGridView>(f, "sammendrag_dgv").Rows[0].Cells[4].Value));
                f.Close();
            }
            finally
            {
                // Removes the database file even when an assert above failed.
                if (File.Exists(fil)) File.Delete(fil);
            }
        }
    }
}
