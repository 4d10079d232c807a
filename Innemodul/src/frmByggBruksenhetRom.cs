/*
 * Shows and edits one building's usage units as a chain of five grids: units, rooms, room
 * situations, indoor noise per source, and sound paths. Each grid has an Oppdater method that
 * refills it and then calls the method for the grid below, so a new selection in one grid rebuilds
 * only the grids beneath it. IsUpdating blocks the selection and value handlers while code fills
 * grids, and Redigerer lets NyBygning skip a rebuild when the change notice comes from this form's
 * own edit. Edits go straight to the model objects kept in each row's Tag, and OppdaterVerdier
 * then redraws every visible row to show recalculated values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;

namespace Innemodul
{
    /// <summary>
    /// Brukergrensesnitt for visning og redigering av bruksenhetene i en bygning, med rom,
    /// romsituasjoner, innestøy per kilde og lydveger (fasadepunkt og bygningselement)
    /// </summary>
    public class frmByggBruksenhetRom : Form
    {
        /// <summary>
        /// Building on display. When it is null the unit grid stays empty and adding a unit does
        /// nothing.
        /// </summary>
        private Bygning bygningen;
        /// <summary>
        /// Building shown before the last NyBygning call. The earlier selection is restored only
        /// when the incoming building is this same object.
        /// </summary>
        private Bygning forrigebygg;
        /// <summary>
        /// Shared signal object. Its configuration supplies the situations, sources, window
        /// settings and help path, and its status takes the "buildings changed" flag.
        /// </summary>
        private clsSignal InModSignal;
        /// <summary>
        /// Konstruksjonskatalogen; elementer herfra kopieres inn i bygningen ved bruk i en lydveg
        /// </summary>
        private SBindingList<Bygningselement> konstruksjoner;

        /// <summary>
        /// Satt mens tabellene fylles fra koden, slik at hendelsene de gir ikke skrives tilbake
        /// til modellen.
        /// </summary>
        private bool IsUpdating = false;
        /// <summary>
        /// Satt mens en redigering i en tabell skrives til modellen. Bygningen melder da endring,
        /// og bygningstabellen kaller NyBygning med samme bygning midt i tabellens egen hendelse;
        /// tabellene bygges ikke opp på nytt da (hendelsen viser selv de nye verdiene).
        /// </summary>
        private bool Redigerer = false;

        /// <summary>
        /// Fasadepunktene og bygningselementene som tilbys i lydvegtabellens kombovalg, i samme
        /// rekkefølge som valgene. Fasadepunktlisten starter med "(ingen)".
        /// </summary>
        private List<FPunktStruct> fpvalg = new List<FPunktStruct>();
        /// <summary>
        /// Unlike fpvalg it has no empty first entry. FyllLydvegRad appends to it when a path uses
        /// an element that is not among the building's own.
        /// </summary>
        private List<BelemStruct> elemvalg = new List<BelemStruct>();
        /// <summary>
        /// Text of the first point choice, which maps to a null point. It is also the point cell's
        /// text when a path has no point.
        /// </summary>
        private const string IngenFP = "(ingen)";

        /// <summary>
        /// Designer variabel.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Controls built in InitializeComponent. The unit grid fills the upper panel of splitMain,
        /// and the room, situation, noise and path grids fill the 2×2 tableRom in the lower panel.
        /// </summary>
        private ToolStrip toolStrip1;
        private ToolStripButton TSVisRom;
        private ToolStripButton TSHjelp;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel lblMelding;
        private MenuStrip dummyMenu;
        private HelpProvider helpBruk;
        private SplitContainer splitMain;
        private GroupBox gbBruksenhet;
        private ToolStrip tsBruksenhet;
        private ToolStripButton TSNyBruksenhet;
        private ToolStripButton TSSlettBruksenhet;
        private DataGridView dgvBruksenhet;
        private TableLayoutPanel tableRom;
        private GroupBox gbRom;
        private ToolStrip tsRom;
        private ToolStripButton TSNyttRom;
        private ToolStripButton TSSlettRom;
        private DataGridView dgvRom;
        private GroupBox gbRomsit;
        private ToolStrip tsRomsit;
        private ToolStripComboBox cmbNySituasjon;
        private ToolStripButton TSNyRomsit;
        private ToolStripButton TSSlettRomsit;
        private DataGridView dgvRomsit;
        private GroupBox gbInnestøy;
        private ToolStrip tsInnestøy;
        private ToolStripComboBox cmbNyKilde;
        private ToolStripButton TSNyInnestøy;
        private ToolStripButton TSSlettInnestøy;
        private DataGridView dgvInnestøy;
        private GroupBox gbLydveg;
        private ToolStrip tsLydveg;
        private ToolStripButton TSNyLydveg;
        private ToolStripButton TSSlettLydveg;
        private ToolStripComboBox cmbKatalog;
        private ToolStripButton TSFraKatalog;
        private DataGridView dgvLydveg;

        /// <summary>
        /// Innebygd konstruktør
        /// </summary>
        /// <param name="s">Signalklassen</param>
        /// <param name="b">Bygningen som vises</param>
        /// <param name="konstr">Konstruksjonskatalogen</param>
        public frmByggBruksenhetRom(clsSignal s, Bygning b, SBindingList<Bygningselement> konstr)
        {
            // Must run first. Move and Resize can fire inside it, which is why those handlers
            // check InModSignal for null.
            InitializeComponent();

            // F1 gis gjennom en usynlig meny, som i de andre bygningsvinduene
            ToolStripMenuItem itm = new ToolStripMenuItem();
            // The menu is hidden, but its zero-size item still catches the F1 shortcut and opens
            // help.
            itm.Size = new Size(0, 0);
            itm.ShortcutKeys = Keys.F1;
            itm.Click += TSHjelp_Click;
            dummyMenu.Items.Add(itm);

            // Both fields start at b, so a first NyBygning call with this same building keeps the
            // user's selection.
            forrigebygg = bygningen = b;
            InModSignal = s;
            konstruksjoner = konstr;

            // The category column shows descriptions. FyllBruksenhetRad and the edit handler
            // translate between code and description by matching the description text.
            foreach (BruksKategoriStruct bk in BruksKategori.brukskategoriliste)
                ((DataGridViewComboBoxColumn)dgvBruksenhet.Columns["kategori"]).Items.Add(bk.desc);
            // The positions in this list match konfig.situasjoner one to one. NyRomsituasjon
            // relies on that when it uses SelectedIndex straight as a list index.
            foreach (Situasjon sit in InModSignal.InModKonfig.konfig.situasjoner)
                cmbNySituasjon.Items.Add(sit.navn);
            if (cmbNySituasjon.Items.Count > 0)
                cmbNySituasjon.SelectedIndex = 0;
            // Same one-to-one match with konfig.kilder, which NyInnestøy relies on.
            foreach (Kilde kld in InModSignal.InModKonfig.konfig.kilder)
                cmbNyKilde.Items.Add(kld.navn);
            if (cmbNyKilde.Items.Count > 0)
                cmbNyKilde.SelectedIndex = 0;
            // FyllKatalog also runs each time the drop-down opens, so later changes to the
            // catalogue show up.
            FyllKatalog(null, null);

            // Fills the unit grid, and through the chain of Oppdater calls every grid below it.
            OppdaterBruksenheter();
            // Passing true also applies the stored splitter position.
            ApplySettings(true);
        }

        #region Innstillinger og protokoll mot bygningstabellen

        /// <summary>
        /// Keeps the window position and state in the "bruksrom" settings section.
        /// </summary>
        private void frmByggBruksenhetRom_Move(object sender, EventArgs e)
        {
            // Move og Resize kan komme fra InitializeComponent før InModSignal er satt
            if (InModSignal == null)
                return;
            // Left and Top are stored only in the normal state. In the other states only the state
            // code is written, so the stored position stays that of the normal window.
            Oppsett innOppsett = InModSignal.InModKonfig.oppsett;
            // Posisjonen lagres bare i normal tilstand; tilstanden lagres som -1 (minimert), 0
            // (normal) eller 1 (maksimert).
            if (WindowState == FormWindowState.Normal)
            {
                innOppsett.AddSetting("bruksrom", "posx", Left);
                innOppsett.AddSetting("bruksrom", "posy", Top);
                innOppsett.AddSetting("bruksrom", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
                innOppsett.AddSetting("bruksrom", "state", -1);
            else if (WindowState == FormWindowState.Maximized)
                innOppsett.AddSetting("bruksrom", "state", 1);
        }

        /// <summary>
        /// Same pattern as the Move handler. Width and Height are stored only in the normal state,
        /// so a maximised size never replaces the normal one.
        /// </summary>
        private void frmByggBruksenhetRom_Resize(object sender, EventArgs e)
        {
            if (InModSignal == null)
                return;
            Oppsett innOppsett = InModSignal.InModKonfig.oppsett;
            if (WindowState == FormWindowState.Normal)
            {
                innOppsett.AddSetting("bruksrom", "sizex", Width);
                innOppsett.AddSetting("bruksrom", "sizey", Height);
                innOppsett.AddSetting("bruksrom", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
                innOppsett.AddSetting("bruksrom", "state", -1);
            else if (WindowState == FormWindowState.Maximized)
                innOppsett.AddSetting("bruksrom", "state", 1);
        }

        /// <summary>
        /// Stores the height of the unit panel, which ApplySettings reads back.
        /// </summary>
        private void splitMain_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (InModSignal == null)
                return;
            InModSignal.InModKonfig.oppsett.AddSetting("bruksrom", "splitter", splitMain.SplitterDistance);
        }

        /// <summary>
        /// Opens the help page named by HelpNamespace ("ByggBruksRom.htm") in the folder the
        /// settings give as "Hjelp".
        /// </summary>
        private void TSHjelp_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, InModSignal.InModKonfig.oppsett.GetPath("Hjelp") + "/" + helpBruk.HelpNamespace);
        }

        /// <summary>
        /// Setter vinduets posisjon og størrelse fra oppsettet
        /// </summary>
        /// <param name="SubToo">Sett også delingen mellom bruksenhetene og romdelen</param>
        public void ApplySettings(bool SubToo)
        {
            // Restores position and size from the "bruksrom" section, with 820×640 passed as the
            // size.
            Oppsett oppsett = InModSignal.InModKonfig.oppsett;
            CU.SetFormPositionFromSettings("bruksrom", this, oppsett, 0, 0, true, 820, 640);
            if (SubToo)
            {
                // The default is 200, the same distance InitializeComponent sets.
                int dist = oppsett.GetSettingI("bruksrom", "splitter", 200);
                // A stored distance is used only if it lies strictly between the two panel
                // minimums. With a height of 593 and both minimums at 25, only values from 26 to
                // 567 are applied.
                if (dist > splitMain.Panel1MinSize && dist < splitMain.Height - splitMain.Panel2MinSize)
                    splitMain.SplitterDistance = dist;
            }
        }

        /// <summary>
        /// Hvis datagrunnlaget endrer seg, kan bygningsinstansen endre seg og må oppdateres
        /// via denne metoden
        /// </summary>
        public void NyBygning(Bygning b)
        {
            // During an edit in a grid, the building reports its own change and comes back here as
            // the same object. Rebuilding the grids in the middle of the grid's event is skipped.
            if (Redigerer && b == bygningen)
                return;
            // The indices must be read before bygningen changes, because they are positions in the
            // old building's lists.
            HentAktivIndeks(out int idxbruk, out int idxrom, out int visrom);
            bygningen = b;
            OppdaterBruksenheter();
            // Bare hvis det er samme bygning beholdes forrige valg
            if (bygningen == forrigebygg)
                SettAktiv(idxbruk, idxrom, visrom);
            forrigebygg = bygningen;
        }

        /// <summary>
        /// Henter valgt bruksenhet og rom (indekser i bygningens og bruksenhetens lister, -1 om
        /// ingen) og om romdelen vises (1) eller ikke (0)
        /// </summary>
        public void HentAktivIndeks(out int idxbruk, out int idxrom, out int visrom)
        {
            // The indices are positions in the model lists, not grid row numbers. They match only
            // because each grid lists its items in model order.
            Bruksenhet bruk = ValgtBruksenhet();
            Rom rom = ValgtRom();
            idxbruk = (bruk != null && bygningen != null) ? bygningen.bruksenheter.IndexOf(bruk) : -1;
            idxrom = (bruk != null && rom != null) ? bruk.rom.IndexOf(rom) : -1;
            // 1 means the room panel is shown and 0 means it is collapsed, the same code SettAktiv
            // accepts.
            visrom = splitMain.Panel2Collapsed ? 0 : 1;
        }

        /// <summary>
        /// Velger bruksenhet og rom etter indeks og viser eller skjuler romdelen. Indekser
        /// utenfor listene ignoreres.
        /// </summary>
        public void SettAktiv(int idxbruk, int idxrom, int visrom)
        {
            // Applied first, so the panel state is restored even when the indices turn out to be
            // invalid.
            VisRom(visrom != 0);
            if (bygningen == null || idxbruk < 0 || idxbruk >= bygningen.bruksenheter.Count)
                return;
            Bruksenhet bruk = bygningen.bruksenheter[idxbruk];
            // VelgRad suppresses the selection handler, so the room grid must be refilled
            // explicitly afterwards.
            VelgRad(dgvBruksenhet, bruk);
            OppdaterRom();
            if (idxrom < 0 || idxrom >= bruk.rom.Count)
                return;
            // Again the cascade is suppressed, so the situations (and the grids below them) are
            // refilled by hand.
            VelgRad(dgvRom, bruk.rom[idxrom]);
            OppdaterRomsituasjoner();
        }

        /// <summary>
        /// Collapses or shows the lower panel and keeps the toolbar button's check mark in step
        /// with it.
        /// </summary>
        private void VisRom(bool vis)
        {
            splitMain.Panel2Collapsed = !vis;
            TSVisRom.Checked = vis;
        }

        /// <summary>
        /// CheckOnClick has already flipped Checked before Click fires, so the new state is read
        /// here.
        /// </summary>
        private void TSVisRom_Click(object sender, EventArgs e)
        {
            VisRom(TSVisRom.Checked);
        }

        #endregion

        #region Hjelpemetoder

        /// <summary>
        /// Each helper returns the model object in the current row's Tag. It returns null when no
        /// row is current or when the Tag is of another type.
        /// </summary>
        private Bruksenhet ValgtBruksenhet() { return dgvBruksenhet.CurrentRow != null ? dgvBruksenhet.CurrentRow.Tag as Bruksenhet : null; }
        private Rom ValgtRom() { return dgvRom.CurrentRow != null ? dgvRom.CurrentRow.Tag as Rom : null; }
        private Romsituasjon ValgtRomsituasjon() { return dgvRomsit.CurrentRow != null ? dgvRomsit.CurrentRow.Tag as Romsituasjon : null; }
        private StøyInne ValgtInnestøy() { return dgvInnestøy.CurrentRow != null ? dgvInnestøy.CurrentRow.Tag as StøyInne : null; }
        private Lydveg ValgtLydveg() { return dgvLydveg.CurrentRow != null ? dgvLydveg.CurrentRow.Tag as Lydveg : null; }

        /// <summary>
        /// Setter markøren på raden som viser objektet, uten å utløse oppdatering
        /// </summary>
        private void VelgRad(DataGridView dgv, object obj)
        {
            // Holding IsUpdating here means moving the current cell does not trigger the cascade.
            // Callers refill the grids below themselves.
            IsUpdating = true;
            try
            {
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    if (row.Tag == obj)
                    {
                        // Keeps the column the user was in. For example, standing in column 3 of
                        // another row moves to column 3 of the target row, and with no current
                        // cell it uses column 0.
                        int col = dgv.CurrentCell != null ? dgv.CurrentCell.ColumnIndex : 0;
                        dgv.CurrentCell = row.Cells[col];
                        break;
                    }
                }
            }
            finally
            {
                IsUpdating = false;
            }
        }

        /// <summary>
        /// En endring i skjemaet er skrevet til bygningen: merker bygningene som endret. Ny
        /// beregning går gjennom modellens egne hendelser: innestøyen regnes på nytt når lydveger
        /// eller korreksjon endres, og bygningen stempler seg og lager sammendragene på nytt når
        /// noe i bruksenhetene endres. Romdata og fjernet innestøy regnes her (se
        /// BeregnRomsituasjoner).
        /// </summary>
        private void EndretBygning()
        {
            // The status object is shared with other threads, so the flag is written under the
            // common lock.
            lock (clsInMod.SignalLock)
                InModSignal.InModStatus.BygningerErEndret = true;
        }

        /// <summary>
        /// Regner innestøyen i romsituasjonene på nytt (ved endret volum eller etterklangstid,
        /// eller bare summen når en kilde er fjernet), og lar bygningen lage sammendragene av de
        /// nye resultatene.
        /// </summary>
        private void BeregnRomsituasjoner(IEnumerable<Romsituasjon> rsliste, bool barSum)
        {
            // With barSum true only the situation's total is recomputed from the remaining indoor
            // noise. Otherwise the full indoor calculation runs, with clsInMod.UseReducedSpectrum
            // passed on.
            foreach (Romsituasjon rs in rsliste)
            {
                if (barSum)
                    rs.DoInSumCalc();
                else
                    rs.DoInCalc(clsInMod.UseReducedSpectrum);
            }
            // Raises a change on the building's "bruksenheter" property, which makes the building
            // rebuild its summaries from the new results.
            bygningen.CallNotifyPropChanged("bruksenheter");
        }

        /// <summary>
        /// Returns the level with the given name (for example "Leq") formatted by clsInMod.TomVerdi
        /// with "N1". It returns " - " when the noise object or the named level is missing.
        /// </summary>
        private static string Nivå(Støy støy, string navn)
        {
            Støynivå niv = støy != null ? støy.FinnNivå(navn) : null;
            return niv != null ? clsInMod.TomVerdi(niv.verdi, 1, "N1") : " - ";
        }

        /// <summary>
        /// A combo choice only counts as dirty, and CellValueChanged fires only after a commit.
        /// Committing here writes the choice to the model at once instead of when the cell is left.
        /// </summary>
        private void dgv_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Et valg i en kombocelle tas med med en gang
            DataGridView dgv = (DataGridView)sender;
            if (dgv.IsCurrentCellDirty && dgv.CurrentCell is DataGridViewComboBoxCell)
                dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>
        /// A value the cell cannot accept, such as combo text missing from its items, is dropped
        /// and the cell reverts.
        /// </summary>
        private void dgv_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            ((DataGridView)sender).CancelEdit();
        }

        /// <summary>
        /// Ctrl+C, Ctrl+Delete and Shift+Delete all copy the grid to the clipboard through
        /// CU.CopyDGV2Clipboard. No keystroke deletes rows here.
        /// </summary>
        private void dgv_KeyUp(object sender, KeyEventArgs e)
        {
            DataGridView dgv = sender as DataGridView;
            if (dgv == null)
                return;
            if ((e.Control && e.KeyCode == Keys.Delete) || (e.Shift && e.KeyCode == Keys.Delete) || (e.Control && e.KeyCode == Keys.C))
                CU.CopyDGV2Clipboard(dgv);
        }

        #endregion

        #region Fylling av tabellene

        /// <summary>
        /// Bygger opp bruksenhetstabellen (og tabellene under) på nytt. Valgt bruksenhet beholdes
        /// hvis den fremdeles finnes.
        /// </summary>
        private void OppdaterBruksenheter()
        {
            // The selection is read before Rows.Clear removes it. It is restored below by matching
            // object references.
            Bruksenhet valgt = ValgtBruksenhet();
            IsUpdating = true;
            try
            {
                // Clearing and adding rows raises SelectionChanged. IsUpdating keeps those events
                // from cascading once for every row.
                dgvBruksenhet.Rows.Clear();
                if (bygningen != null)
                {
                    // The title names the building number. When the building is null the title
                    // keeps its last value.
                    Text = "Bruksenheter og rom for bygning " + bygningen.bygningsnummer.ToString();
                    foreach (Bruksenhet bruk in bygningen.bruksenheter)
                    {
                        int r = dgvBruksenhet.Rows.Add();
                        dgvBruksenhet.Rows[r].Tag = bruk;
                        FyllBruksenhetRad(dgvBruksenhet.Rows[r], bruk);
                        // Restores the selection only if the same unit object is still in the
                        // building.
                        if (bruk == valgt)
                            dgvBruksenhet.CurrentCell = dgvBruksenhet.Rows[r].Cells[0];
                    }
                }
            }
            finally
            {
                IsUpdating = false;
            }
            // Deleting needs at least one row, and adding is never disabled here.
            TSSlettBruksenhet.Enabled = dgvBruksenhet.Rows.Count > 0;
            // Called outside the try so the lower grids are built once, for the unit selected
            // after the refill.
            OppdaterRom();
        }

        /// <summary>
        /// Writes every column from the model. If the category code matches no description, that
        /// cell keeps its earlier value.
        /// </summary>
        private void FyllBruksenhetRad(DataGridViewRow row, Bruksenhet bruk)
        {
            row.Cells["bnr"].Value = bruk.bruksenhetsnummer;
            foreach (BruksKategoriStruct bk in BruksKategori.brukskategoriliste)
                if (bk.val == bruk.brukskategori) { row.Cells["kategori"].Value = bk.desc; break; }
            row.Cells["etasje"].Value = bruk.etasje.ToString();
            row.Cells["personer"].Value = bruk.antallPersoner.ToString();
            row.Cells["bbeskrivelse"].Value = bruk.beskrivelse;
            row.Cells["eierNavn"].Value = bruk.eierNavn;
            row.Cells["eierAdresse"].Value = bruk.eierAdresse;
            // The room count is shown read-only, so OppdaterVerdier refreshes it after rooms are
            // added or removed.
            row.Cells["antRom"].Value = bruk.rom.Count.ToString();
        }

        /// <summary>
        /// Same pattern as OppdaterBruksenheter, one level down, for the rooms of the selected
        /// unit.
        /// </summary>
        private void OppdaterRom()
        {
            Bruksenhet bruk = ValgtBruksenhet();
            Rom valgt = ValgtRom();
            IsUpdating = true;
            try
            {
                dgvRom.Rows.Clear();
                if (bruk != null)
                {
                    foreach (Rom rom in bruk.rom)
                    {
                        int r = dgvRom.Rows.Add();
                        dgvRom.Rows[r].Tag = rom;
                        FyllRomRad(dgvRom.Rows[r], rom);
                        if (rom == valgt)
                            dgvRom.CurrentCell = dgvRom.Rows[r].Cells[0];
                    }
                }
            }
            finally
            {
                IsUpdating = false;
            }
            // The group title and the add button follow whether a unit is selected. Delete needs
            // at least one room row.
            gbRom.Text = bruk != null ? "Rom i bruksenhet " + bruk.bruksenhetsnummer : "Rom";
            TSNyttRom.Enabled = bruk != null;
            TSSlettRom.Enabled = dgvRom.Rows.Count > 0;
            OppdaterRomsituasjoner();
        }

        private void FyllRomRad(DataGridViewRow row, Rom rom)
        {
            row.Cells["navn"].Value = rom.navn;
            row.Cells["rbeskrivelse"].Value = rom.beskrivelse;
            row.Cells["volum"].Value = rom.volum.ToString();
            row.Cells["etterklang"].Value = rom.etterklangstid.ToString();
        }

        /// <summary>
        /// Lists the situations of the selected room and then cascades to the indoor noise.
        /// </summary>
        private void OppdaterRomsituasjoner()
        {
            Rom rom = ValgtRom();
            Romsituasjon valgt = ValgtRomsituasjon();
            IsUpdating = true;
            try
            {
                dgvRomsit.Rows.Clear();
                if (rom != null)
                {
                    foreach (Romsituasjon rs in rom.romsituasjoner)
                    {
                        int r = dgvRomsit.Rows.Add();
                        dgvRomsit.Rows[r].Tag = rs;
                        FyllRomsitRad(dgvRomsit.Rows[r], rs);
                        if (rs == valgt)
                            dgvRomsit.CurrentCell = dgvRomsit.Rows[r].Cells[0];
                    }
                }
            }
            finally
            {
                IsUpdating = false;
            }
            gbRomsit.Text = rom != null ? "Situasjoner for rom '" + rom.navn + "'" : "Romsituasjoner";
            TSNyRomsit.Enabled = rom != null;
            TSSlettRomsit.Enabled = dgvRomsit.Rows.Count > 0;
            OppdaterInnestøy();
        }

        private void FyllRomsitRad(DataGridViewRow row, Romsituasjon rs)
        {
            // The situation name, origin, main source and sum are read-only columns. Of this grid,
            // only the description can be edited.
            row.Cells["situasjon"].Value = rs.situasjon.navn;
            row.Cells["rsbeskrivelse"].Value = rs.beskrivelse;
            row.Cells["opprinnelse"].Value = rs.opprinnelse;
            // A situation with no main source shows an empty cell.
            row.Cells["hovedkilde"].Value = rs.hovedkilde != null ? rs.hovedkilde.navn : "";
            row.Cells["leqSum"].Value = Nivå(rs.sumStøy, "Leq");
        }

        /// <summary>
        /// Lists the indoor noise per source for the selected situation and then cascades to the
        /// sound paths.
        /// </summary>
        private void OppdaterInnestøy()
        {
            Romsituasjon rs = ValgtRomsituasjon();
            StøyInne valgt = ValgtInnestøy();
            IsUpdating = true;
            try
            {
                dgvInnestøy.Rows.Clear();
                if (rs != null)
                {
                    foreach (StøyInne si in rs.innestøy)
                    {
                        int r = dgvInnestøy.Rows.Add();
                        dgvInnestøy.Rows[r].Tag = si;
                        FyllInnestøyRad(dgvInnestøy.Rows[r], si);
                        if (si == valgt)
                            dgvInnestøy.CurrentCell = dgvInnestøy.Rows[r].Cells[0];
                    }
                }
            }
            finally
            {
                IsUpdating = false;
            }
            gbInnestøy.Text = rs != null ? "Innestøy (" + rs.situasjon.navn + ")" : "Innestøy";
            TSNyInnestøy.Enabled = rs != null;
            TSSlettInnestøy.Enabled = dgvInnestøy.Rows.Count > 0;
            OppdaterLydveger();
        }

        private void FyllInnestøyRad(DataGridViewRow row, StøyInne si)
        {
            row.Cells["kilde"].Value = si.kilde.navn;
            row.Cells["korreksjon"].Value = si.korreksjon.ToString("N1");
            row.Cells["arsak"].Value = si.årsakTilKorreksjon;
            row.Cells["leqInne"].Value = Nivå(si.innestøy, "Leq");
            row.Cells["melding"].Value = si.melding;
        }

        /// <summary>
        /// The combo choices are rebuilt on every refill, because the selectable façade points
        /// depend on the selected noise's source.
        /// </summary>
        private void OppdaterLydveger()
        {
            StøyInne si = ValgtInnestøy();
            Lydveg valgt = ValgtLydveg();
            IsUpdating = true;
            try
            {
                dgvLydveg.Rows.Clear();
                DataGridViewComboBoxColumn fpcol = (DataGridViewComboBoxColumn)dgvLydveg.Columns["fasadepunkt"];
                DataGridViewComboBoxColumn elcol = (DataGridViewComboBoxColumn)dgvLydveg.Columns["element"];
                // The column items and the parallel lists fpvalg and elemvalg are cleared
                // together, so the items stay in the same order as the lists.
                fpcol.Items.Clear();
                elcol.Items.Clear();
                fpvalg.Clear();
                elemvalg.Clear();
                if (si != null)
                {
                    // Fasadepunktene til innestøyens kilde, og bygningens elementer
                    fpvalg.Add(new FPunktStruct(null, IngenFP));
                    // A plain index loop is used because the label numbers points by their place
                    // in the building's full list. The 2nd point becomes "FP 2" even when the 1st
                    // is filtered out.
                    for (int i = 0; i < bygningen.fasadepunkt.Count; i++)
                    {
                        Fasadepunkt fp = bygningen.fasadepunkt[i];
                        // Only points whose source matches the noise's source under ErLik are
                        // offered.
                        if (fp.kilde.ErLik(si.kilde))
                            fpvalg.Add(new FPunktStruct(fp, FPBeskrivelse(fp, i)));
                    }
                    foreach (Bygningselement be in bygningen.bygningselement)
                        elemvalg.Add(new BelemStruct(be));
                    foreach (FPunktStruct f in fpvalg)
                        fpcol.Items.Add(f.desc);
                    foreach (BelemStruct b in elemvalg)
                        elcol.Items.Add(b.desc);

                    // Rows are filled after the combo items exist, since a combo cell's value must
                    // be one of its items.
                    foreach (Lydveg lv in si.lydveger)
                    {
                        int r = dgvLydveg.Rows.Add();
                        dgvLydveg.Rows[r].Tag = lv;
                        FyllLydvegRad(dgvLydveg.Rows[r], lv);
                        if (lv == valgt)
                            dgvLydveg.CurrentCell = dgvLydveg.Rows[r].Cells[0];
                    }
                }
            }
            finally
            {
                IsUpdating = false;
            }
            // With no noise selected the grid and combos stay empty and adding a path is disabled.
            gbLydveg.Text = si != null ? "Lydveger (" + si.kilde.navn + ")" : "Lydveger";
            TSNyLydveg.Enabled = si != null;
            TSSlettLydveg.Enabled = dgvLydveg.Rows.Count > 0;
            // Using a catalogue element needs only a building. With no path selected it just
            // copies the element into the building.
            TSFraKatalog.Enabled = bygningen != null;
        }

        /// <summary>
        /// Builds a point label from its 0-based index and façade direction. Index 2 with the place
        /// text " mot gaten " gives "FP 3: &lt;direction&gt;, mot gaten", and "Ukjent" is used when
        /// no direction code matches.
        /// </summary>
        private string FPBeskrivelse(Fasadepunkt fp, int idx)
        {
            string retning = "Ukjent";
            foreach (HimmelretningStruct h in Himmelretning.himmelretninger)
                if (h.val == fp.fasaderetning) { retning = h.desc; break; }
            string tekst = "FP " + (idx + 1).ToString() + ": " + retning;
            if (fp.sted.beskrivelse.Trim().Length > 0)
                tekst += ", " + fp.sted.beskrivelse.Trim();
            return tekst;
        }

        /// <summary>
        /// The cell texts must equal entries in fpvalg and elemvalg, because the edit handler maps
        /// a chosen text back to its object through those lists.
        /// </summary>
        private void FyllLydvegRad(DataGridViewRow row, Lydveg lv)
        {
            DataGridViewComboBoxColumn fpcol = (DataGridViewComboBoxColumn)dgvLydveg.Columns["fasadepunkt"];
            DataGridViewComboBoxColumn elcol = (DataGridViewComboBoxColumn)dgvLydveg.Columns["element"];
            row.Cells["refID"].Value = lv.refID.ToString();
            string fptekst = IngenFP;
            // Points are matched by reference. A null point matches the first entry, which keeps
            // the text IngenFP.
            foreach (FPunktStruct f in fpvalg)
                if (f.fp == lv.fasadepunkt) { fptekst = f.desc; break; }
            // Et punkt for en annen kilde (eller utenfor bygningen) vises likevel
            if (lv.fasadepunkt != null && fptekst == IngenFP)
            {
                // IndexOf returns -1 for a point that is not in the building, which gives the
                // label "FP 0".
                fptekst = FPBeskrivelse(lv.fasadepunkt, bygningen.fasadepunkt.IndexOf(lv.fasadepunkt));
                // The extra point is added to the list and the column together so the cell value
                // is a valid combo item and stays selectable.
                fpvalg.Add(new FPunktStruct(lv.fasadepunkt, fptekst));
                fpcol.Items.Add(fptekst);
            }
            row.Cells["fasadepunkt"].Value = fptekst;
            // With no element the element cell is left empty.
            if (lv.bygningselement != null)
            {
                string eltekst = null;
                foreach (BelemStruct b in elemvalg)
                    if (b.be == lv.bygningselement) { eltekst = b.desc; break; }
                // An element outside the building's list is added to the choices in the same way
                // as an extra point.
                if (eltekst == null)
                {
                    BelemStruct ny = new BelemStruct(lv.bygningselement);
                    elemvalg.Add(ny);
                    elcol.Items.Add(ny.desc);
                    eltekst = ny.desc;
                }
                row.Cells["element"].Value = eltekst;
            }
            row.Cells["areal"].Value = lv.areal.ToString();
            row.Cells["tillegg"].Value = lv.tilleggsdemping.ToString();
            row.Cells["arsakTillegg"].Value = lv.årsakTilTillegg;
            row.Cells["lvbeskrivelse"].Value = lv.beskrivelse;
        }

        /// <summary>
        /// Viser verdiene i modellen på nytt i alle synlige rader, etter en endring som kan ha gitt
        /// ny beregning
        /// </summary>
        private void OppdaterVerdier()
        {
            // IsUpdating stops CellValueChanged from writing the refilled values back into the
            // model. The path rows may still add extra combo items through FyllLydvegRad.
            IsUpdating = true;
            try
            {
                foreach (DataGridViewRow row in dgvBruksenhet.Rows)
                    if (row.Tag is Bruksenhet bruk) FyllBruksenhetRad(row, bruk);
                foreach (DataGridViewRow row in dgvRom.Rows)
                    if (row.Tag is Rom rom) FyllRomRad(row, rom);
                foreach (DataGridViewRow row in dgvRomsit.Rows)
                    if (row.Tag is Romsituasjon rs) FyllRomsitRad(row, rs);
                foreach (DataGridViewRow row in dgvInnestøy.Rows)
                    if (row.Tag is StøyInne si) FyllInnestøyRad(row, si);
                foreach (DataGridViewRow row in dgvLydveg.Rows)
                    if (row.Tag is Lydveg lv) FyllLydvegRad(row, lv);
            }
            finally
            {
                IsUpdating = false;
            }
        }

        #endregion

        #region Valg i tabellene

        /// <summary>
        /// A user's choice in a grid refills only the grids below it. Code-driven changes are
        /// ignored while IsUpdating is set.
        /// </summary>
        private void dgvBruksenhet_SelectionChanged(object sender, EventArgs e)
        {
            if (!IsUpdating) OppdaterRom();
        }

        private void dgvRom_SelectionChanged(object sender, EventArgs e)
        {
            if (!IsUpdating) OppdaterRomsituasjoner();
        }

        private void dgvRomsit_SelectionChanged(object sender, EventArgs e)
        {
            if (!IsUpdating) OppdaterInnestøy();
        }

        private void dgvInnestøy_SelectionChanged(object sender, EventArgs e)
        {
            if (!IsUpdating) OppdaterLydveger();
        }

        #endregion

        #region Redigering

        /// <summary>
        /// Writes one edited cell back to the unit object in the row's Tag. Header cells (index -1)
        /// and code-driven fills are ignored.
        /// </summary>
        private void dgvBruksenhet_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (IsUpdating || e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            DataGridViewRow row = dgvBruksenhet.Rows[e.RowIndex];
            Bruksenhet bruk = row.Tag as Bruksenhet;
            if (bruk == null)
                return;
            object val = row.Cells[e.ColumnIndex].Value;
            string sval = Convert.ToString(val);
            // Set before the model changes, so a NyBygning call triggered by the building's change
            // notice returns without rebuilding the grids.
            Redigerer = true;
            try
            {
                switch (dgvBruksenhet.Columns[e.ColumnIndex].Name)
                {
                    case "bnr": bruk.bruksenhetsnummer = sval; break;
                    case "kategori":
                        foreach (BruksKategoriStruct bk in BruksKategori.brukskategoriliste)
                            if (bk.desc == sval) { bruk.brukskategori = bk.val; break; }
                        break;
                    // Text that is not a whole number makes Convert throw. The catch shows the
                    // message and the cell is redrawn below from the unchanged model.
                    case "etasje": bruk.etasje = Convert.ToInt32(val); break;
                    case "personer": bruk.antallPersoner = Convert.ToDouble(val); break;
                    case "bbeskrivelse": bruk.beskrivelse = sval; break;
                    case "eierNavn": bruk.eierNavn = sval; break;
                    case "eierAdresse": bruk.eierAdresse = sval; break;
                    // Read-only or unknown columns return here. The finally block still clears
                    // Redigerer, but no change is flagged and no redraw happens.
                    default: return;
                }
                EndretBygning();
                lblMelding.Text = "";
            }
            catch (Exception ex)
            {
                // Verdien kunne ikke settes; cellen viser igjen verdien i modellen
                lblMelding.Text = "Kunne ikke sette verdi: " + ex.Message;
            }
            finally
            {
                Redigerer = false;
            }
            // Redraws after success and after failure alike, so a rejected value is replaced by
            // the value still in the model.
            OppdaterVerdier();
        }

        /// <summary>
        /// Same pattern as the unit handler, for the room in the row's Tag.
        /// </summary>
        private void dgvRom_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (IsUpdating || e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            DataGridViewRow row = dgvRom.Rows[e.RowIndex];
            Rom rom = row.Tag as Rom;
            if (rom == null)
                return;
            object val = row.Cells[e.ColumnIndex].Value;
            Redigerer = true;
            try
            {
                // Only volume and reverberation time feed the indoor calculation. Name and
                // description need no recalculation.
                bool beregn = false;
                switch (dgvRom.Columns[e.ColumnIndex].Name)
                {
                    case "navn": rom.navn = Convert.ToString(val); break;
                    case "rbeskrivelse": rom.beskrivelse = Convert.ToString(val); break;
                    case "volum": rom.volum = Convert.ToDouble(val); beregn = true; break;
                    case "etterklang": rom.etterklangstid = Convert.ToDouble(val); beregn = true; break;
                    default: return;
                }
                // Volum og etterklangstid inngår i inneberegningen for alle situasjonene i rommet
                if (beregn)
                    BeregnRomsituasjoner(rom.romsituasjoner, false);
                EndretBygning();
                lblMelding.Text = "";
            }
            catch (Exception ex)
            {
                lblMelding.Text = "Kunne ikke sette verdi: " + ex.Message;
            }
            finally
            {
                Redigerer = false;
            }
            OppdaterVerdier();
        }

        private void dgvRomsit_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Only the description column is handled, and it is plain text, so no conversion can
            // fail and no catch is needed.
            if (IsUpdating || e.RowIndex < 0 || dgvRomsit.Columns[e.ColumnIndex].Name != "rsbeskrivelse")
                return;
            Romsituasjon rs = dgvRomsit.Rows[e.RowIndex].Tag as Romsituasjon;
            if (rs == null)
                return;
            Redigerer = true;
            try
            {
                rs.beskrivelse = Convert.ToString(dgvRomsit.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                EndretBygning();
            }
            finally
            {
                Redigerer = false;
            }
            OppdaterVerdier();
        }

        /// <summary>
        /// The correction and its reason are the only editable noise columns.
        /// </summary>
        private void dgvInnestøy_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (IsUpdating || e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            DataGridViewRow row = dgvInnestøy.Rows[e.RowIndex];
            StøyInne si = row.Tag as StøyInne;
            if (si == null)
                return;
            object val = row.Cells[e.ColumnIndex].Value;
            Redigerer = true;
            try
            {
                switch (dgvInnestøy.Columns[e.ColumnIndex].Name)
                {
                    // Innestøyen beregnes på nytt av seg selv når korreksjonen endres
                    case "korreksjon": si.korreksjon = Convert.ToDouble(val); break;
                    case "arsak": si.årsakTilKorreksjon = Convert.ToString(val); break;
                    default: return;
                }
                EndretBygning();
                lblMelding.Text = "";
            }
            catch (Exception ex)
            {
                lblMelding.Text = "Kunne ikke sette verdi: " + ex.Message;
            }
            finally
            {
                Redigerer = false;
            }
            OppdaterVerdier();
        }

        /// <summary>
        /// Writes a path edit back to the Lydveg in the row's Tag.
        /// </summary>
        private void dgvLydveg_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (IsUpdating || e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            DataGridViewRow row = dgvLydveg.Rows[e.RowIndex];
            Lydveg lv = row.Tag as Lydveg;
            if (lv == null)
                return;
            object val = row.Cells[e.ColumnIndex].Value;
            string sval = Convert.ToString(val);
            Redigerer = true;
            try
            {
                // Innestøyen beregnes på nytt av seg selv når en lydveg endres
                switch (dgvLydveg.Columns[e.ColumnIndex].Name)
                {
                    case "fasadepunkt":
                        // The chosen text is matched against fpvalg, so "(ingen)" sets a null
                        // point. With repeated labels the first match wins.
                        foreach (FPunktStruct f in fpvalg)
                            if (f.desc == sval) { lv.fasadepunkt = f.fp; break; }
                        break;
                    case "element":
                        // Matched through elemvalg in the same way, so any element shown in the
                        // column can be chosen.
                        foreach (BelemStruct b in elemvalg)
                            if (b.desc == sval) { lv.bygningselement = b.be; break; }
                        break;
                    case "areal": lv.areal = Convert.ToDouble(val); break;
                    case "tillegg": lv.tilleggsdemping = Convert.ToDouble(val); break;
                    case "arsakTillegg": lv.årsakTilTillegg = sval; break;
                    case "lvbeskrivelse": lv.beskrivelse = sval; break;
                    default: return;
                }
                EndretBygning();
                lblMelding.Text = "";
            }
            catch (Exception ex)
            {
                lblMelding.Text = "Kunne ikke sette verdi: " + ex.Message;
            }
            finally
            {
                Redigerer = false;
            }
            OppdaterVerdier();
        }

        #endregion

        #region Legg til og slett

        /// <summary>
        /// Adds an empty unit with a new GUID as its byte ID, rebuilds the grid and selects the new
        /// row.
        /// </summary>
        private void NyBruksenhet(object sender, EventArgs e)
        {
            if (bygningen == null)
                return;
            Bruksenhet bruk = new Bruksenhet(bygningen, Guid.NewGuid().ToByteArray());
            bygningen.bruksenheter.Add(bruk);
            EndretBygning();
            OppdaterBruksenheter();
            VelgRad(dgvBruksenhet, bruk);
            // VelgRad suppresses the cascade, so the room grids are refilled for the new unit
            // here.
            OppdaterRom();
        }

        private void SlettBruksenhet(object sender, EventArgs e)
        {
            Bruksenhet bruk = ValgtBruksenhet();
            if (bruk == null)
                return;
            // "No" is the default button, so pressing Enter does not delete.
            if (MessageBox.Show("Ønsker du å slette bruksenhet '" + bruk.bruksenhetsnummer + "' med alle rom?", "Slett bruksenhet?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                bygningen.bruksenheter.Remove(bruk);
                EndretBygning();
                OppdaterBruksenheter();
            }
        }

        /// <summary>
        /// Picks a free room name starting from count + 1, compared without regard to case. With
        /// rooms "Rom 1" and "Rom 3", n starts at 3, "ROM 3" is taken, and the new room becomes
        /// "Rom 4".
        /// </summary>
        private void NyttRom(object sender, EventArgs e)
        {
            Bruksenhet bruk = ValgtBruksenhet();
            if (bruk == null)
                return;
            // Romnavnene må være ulike innen bruksenheten
            List<string> navn = new List<string>();
            foreach (Rom r in bruk.rom)
                navn.Add(r.navn.Trim().ToUpper());
            int n = bruk.rom.Count + 1;
            while (navn.Contains(("Rom " + n.ToString()).ToUpper()))
                n++;
            Rom rom = new Rom(bruk, Guid.NewGuid().ToByteArray(), "Rom " + n.ToString());
            bruk.rom.Add(rom);
            EndretBygning();
            OppdaterRom();
            VelgRad(dgvRom, rom);
            OppdaterRomsituasjoner();
            // Redraws the unit row so its room-count column shows the new count.
            OppdaterVerdier();
        }

        /// <summary>
        /// Removes the selected room after confirmation and redraws, which updates the unit's room
        /// count.
        /// </summary>
        private void SlettRom(object sender, EventArgs e)
        {
            Bruksenhet bruk = ValgtBruksenhet();
            Rom rom = ValgtRom();
            if (bruk == null || rom == null)
                return;
            if (MessageBox.Show("Ønsker du å slette rom '" + rom.navn + "'?", "Slett rom?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                bruk.rom.Remove(rom);
                EndretBygning();
                OppdaterRom();
                OppdaterVerdier();
            }
        }

        /// <summary>
        /// Adds the situation chosen in cmbNySituasjon to the selected room. A situation the room
        /// already has is refused with a status message.
        /// </summary>
        private void NyRomsituasjon(object sender, EventArgs e)
        {
            Rom rom = ValgtRom();
            int idx = cmbNySituasjon.SelectedIndex;
            SBindingList<Situasjon> sits = InModSignal.InModKonfig.konfig.situasjoner;
            if (rom == null || idx < 0 || idx >= sits.Count)
                return;
            if (rom.GetRomSit(sits[idx]) != null)
            {
                lblMelding.Text = "Rommet har allerede situasjon '" + sits[idx].navn + "'";
                return;
            }
            // Created with a new GUID byte ID. Its indoor noise list is filled through NyInnestøy.
            Romsituasjon rs = new Romsituasjon(rom, Guid.NewGuid().ToByteArray(), sits[idx]);
            rom.romsituasjoner.Add(rs);
            EndretBygning();
            OppdaterRomsituasjoner();
            VelgRad(dgvRomsit, rs);
            OppdaterInnestøy();
        }

        private void SlettRomsituasjon(object sender, EventArgs e)
        {
            Rom rom = ValgtRom();
            Romsituasjon rs = ValgtRomsituasjon();
            if (rom == null || rs == null)
                return;
            if (MessageBox.Show("Ønsker du å slette situasjon '" + rs.situasjon.navn + "' for rom '" + rom.navn + "'?", "Slett romsituasjon?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                rom.romsituasjoner.Remove(rs);
                EndretBygning();
                OppdaterRomsituasjoner();
            }
        }

        /// <summary>
        /// Adds indoor noise for the source chosen in cmbNyKilde. A source already present in the
        /// situation is refused with a status message.
        /// </summary>
        private void NyInnestøy(object sender, EventArgs e)
        {
            Romsituasjon rs = ValgtRomsituasjon();
            int idx = cmbNyKilde.SelectedIndex;
            SBindingList<Kilde> klds = InModSignal.InModKonfig.konfig.kilder;
            if (rs == null || idx < 0 || idx >= klds.Count)
                return;
            if (rs.GetInnestøy(klds[idx]) != null)
            {
                lblMelding.Text = "Romsituasjonen har allerede innestøy for kilde '" + klds[idx].navn + "'";
                return;
            }
            StøyInne si = new StøyInne(rs, Guid.NewGuid().ToByteArray(), klds[idx]);
            rs.innestøy.Add(si);
            EndretBygning();
            OppdaterInnestøy();
            VelgRad(dgvInnestøy, si);
            OppdaterLydveger();
        }

        private void SlettInnestøy(object sender, EventArgs e)
        {
            Romsituasjon rs = ValgtRomsituasjon();
            StøyInne si = ValgtInnestøy();
            if (rs == null || si == null)
                return;
            if (MessageBox.Show("Ønsker du å slette innestøy for kilde '" + si.kilde.navn + "'?", "Slett innestøy?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // The noise is removed before the sum-only recalculation, so the new total leaves
                // this source out.
                rs.innestøy.Remove(si);
                // Summen for romsituasjonen regnes uten denne kilden
                BeregnRomsituasjoner(new Romsituasjon[] { rs }, true);
                EndretBygning();
                OppdaterInnestøy();
                OppdaterVerdier();
            }
        }

        /// <summary>
        /// Requires a selected indoor noise and at least one building element, because a new path
        /// always goes through an element.
        /// </summary>
        private void NyLydveg(object sender, EventArgs e)
        {
            StøyInne si = ValgtInnestøy();
            if (si == null)
                return;
            if (bygningen.bygningselement.Count == 0)
            {
                MessageBox.Show("Bygningen har ingen bygningselementer. Velg et element fra konstruksjonskatalogen først.", "Ny lydveg", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Den nye lydvegen går gjennom bygningens første element og, om det finnes, det
            // første fasadepunktet for kilden som har en utesituasjon for situasjonen
            Fasadepunkt fp = null;
            foreach (Fasadepunkt f in bygningen.fasadepunkt)
            {
                // A point qualifies only if its source matches and it has an outdoor situation for
                // this room situation's situation. If none qualifies, the path starts with no
                // point.
                if (f.kilde.ErLik(si.kilde) && f.GetUtSit(si.romsituasjon.situasjon) != null)
                {
                    fp = f;
                    break;
                }
            }
            // The first building element is only a default. The user can change it in the element
            // column or through the catalogue.
            Lydveg lv = new Lydveg(si, Guid.NewGuid().ToByteArray(), fp, bygningen.bygningselement[0]);
            si.lydveger.Add(lv);
            EndretBygning();
            OppdaterLydveger();
            VelgRad(dgvLydveg, lv);
            OppdaterVerdier();
        }

        private void SlettLydveg(object sender, EventArgs e)
        {
            StøyInne si = ValgtInnestøy();
            Lydveg lv = ValgtLydveg();
            if (si == null || lv == null)
                return;
            if (MessageBox.Show("Ønsker du å slette lydveg " + lv.refID.ToString() + "?", "Slett lydveg?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                si.lydveger.Remove(lv);
                // The removed path is detached from its notifications after it leaves the list.
                lv.DisconnectNotifications();
                EndretBygning();
                OppdaterLydveger();
                OppdaterVerdier();
            }
        }

        /// <summary>
        /// Rebuilds the catalogue list and keeps the previous choice by position. Index 4 stays
        /// chosen if at least 5 items remain, and otherwise nothing is chosen.
        /// </summary>
        private void FyllKatalog(object sender, EventArgs e)
        {
            int idx = cmbKatalog.SelectedIndex;
            cmbKatalog.Items.Clear();
            if (konstruksjoner == null)
                return;
            foreach (Bygningselement be in konstruksjoner)
                cmbKatalog.Items.Add(be.HentIDBeskrivelse());
            if (idx >= 0 && idx < cmbKatalog.Items.Count)
                cmbKatalog.SelectedIndex = idx;
        }

        /// <summary>
        /// Kopierer valgt element fra konstruksjonskatalogen inn i bygningen (hvis bygningen ikke
        /// har et element med samme ID) og lar valgt lydveg gå gjennom det
        /// </summary>
        private void BrukFraKatalog(object sender, EventArgs e)
        {
            // The combo positions match the konstruksjoner list because FyllKatalog adds the items
            // in list order.
            int idx = cmbKatalog.SelectedIndex;
            if (bygningen == null || konstruksjoner == null || idx < 0 || idx >= konstruksjoner.Count)
                return;
            // Looks for the element by konstruksjonsId. Using the same catalogue entry again
            // reuses the building's existing copy instead of adding a second one.
            Bygningselement be = Bygningselement.FinnElement(bygningen.bygningselement, konstruksjoner[idx].konstruksjonsId);
            if (be == null)
            {
                be = konstruksjoner[idx].CopyNew();
                bygningen.bygningselement.Add(be);
            }
            Lydveg lv = ValgtLydveg();
            // With no path selected the element is only copied into the building.
            if (lv != null)
                lv.bygningselement = be;
            EndretBygning();
            OppdaterLydveger();
            OppdaterVerdier();
        }

        /// <summary>
        /// Commits any edit still open in the grids when the window loses focus, so
        /// CellValueChanged writes it to the model.
        /// </summary>
        private void frmByggBruksenhetRom_Deactivate(object sender, EventArgs e)
        {
            // Avslutter pågående redigering, slik at verdien skrives til modellen
            dgvBruksenhet.EndEdit();
            dgvRom.EndEdit();
            dgvRomsit.EndEdit();
            dgvInnestøy.EndEdit();
            dgvLydveg.EndEdit();
        }

        #endregion

        /// <summary>
        /// Klient hvis det allokeres ressurser
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the container made in InitializeComponent, then the form itself.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Makes a text column that cannot be sorted. When lesbar is true the column is read-only.
        /// </summary>
        private static DataGridViewTextBoxColumn Tekstkolonne(string navn, string overskrift, int bredde, bool lesbar)
        {
            DataGridViewTextBoxColumn c = new DataGridViewTextBoxColumn();
            c.Name = navn;
            c.HeaderText = overskrift;
            c.Width = bredde;
            c.ReadOnly = lesbar;
            c.SortMode = DataGridViewColumnSortMode.NotSortable;
            return c;
        }

        /// <summary>
        /// Makes a combo column that cannot be sorted. Its items are added later by the constructor
        /// or by OppdaterLydveger.
        /// </summary>
        private static DataGridViewComboBoxColumn Kombokolonne(string navn, string overskrift, int bredde)
        {
            DataGridViewComboBoxColumn c = new DataGridViewComboBoxColumn();
            c.Name = navn;
            c.HeaderText = overskrift;
            c.Width = bredde;
            c.FlatStyle = FlatStyle.Popup;
            c.SortMode = DataGridViewColumnSortMode.NotSortable;
            return c;
        }

        /// <summary>
        /// Users cannot add or delete rows directly. Rows change only through the toolbar buttons,
        /// which keeps every row's Tag tied to a model object.
        /// </summary>
        private static void Tabelloppsett(DataGridView dgv)
        {
            dgv.Dock = DockStyle.Fill;
            dgv.AllowUserToAddRows = false;
            dgv.AllowUserToDeleteRows = false;
            dgv.AllowUserToResizeRows = false;
            dgv.RowHeadersWidth = 24;
            dgv.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dgv.MultiSelect = true;
            dgv.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        }

        /// <summary>
        /// Makes a text-only toolbar button wired to the given click handler.
        /// </summary>
        private static ToolStripButton Knapp(string navn, string tekst, string tips, EventHandler klikk)
        {
            ToolStripButton b = new ToolStripButton();
            b.DisplayStyle = ToolStripItemDisplayStyle.Text;
            b.Name = navn;
            b.Text = tekst;
            b.ToolTipText = tips;
            b.Click += klikk;
            return b;
        }

        /// <summary>
        /// Builds and wires all controls. The column names set here are the keys used in the
        /// Fyll*Rad methods and the CellValueChanged switches, so renaming a column means changing
        /// both.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            toolStrip1 = new ToolStrip();
            TSVisRom = new ToolStripButton();
            TSHjelp = new ToolStripButton();
            statusStrip1 = new StatusStrip();
            lblMelding = new ToolStripStatusLabel();
            dummyMenu = new MenuStrip();
            helpBruk = new HelpProvider();
            splitMain = new SplitContainer();
            gbBruksenhet = new GroupBox();
            tsBruksenhet = new ToolStrip();
            dgvBruksenhet = new DataGridView();
            tableRom = new TableLayoutPanel();
            gbRom = new GroupBox();
            tsRom = new ToolStrip();
            dgvRom = new DataGridView();
            gbRomsit = new GroupBox();
            tsRomsit = new ToolStrip();
            cmbNySituasjon = new ToolStripComboBox();
            dgvRomsit = new DataGridView();
            gbInnestøy = new GroupBox();
            tsInnestøy = new ToolStrip();
            cmbNyKilde = new ToolStripComboBox();
            dgvInnestøy = new DataGridView();
            gbLydveg = new GroupBox();
            tsLydveg = new ToolStrip();
            cmbKatalog = new ToolStripComboBox();
            dgvLydveg = new DataGridView();
            TSNyBruksenhet = Knapp("TSNyBruksenhet", "Ny bruksenhet", "Legger til en bruksenhet i bygningen", NyBruksenhet);
            TSSlettBruksenhet = Knapp("TSSlettBruksenhet", "Slett bruksenhet", "Sletter valgt bruksenhet med alle rom", SlettBruksenhet);
            TSNyttRom = Knapp("TSNyttRom", "Nytt rom", "Legger til et rom i valgt bruksenhet", NyttRom);
            TSSlettRom = Knapp("TSSlettRom", "Slett rom", "Sletter valgt rom", SlettRom);
            TSNyRomsit = Knapp("TSNyRomsit", "Legg til", "Legger til valgt situasjon for rommet", NyRomsituasjon);
            TSSlettRomsit = Knapp("TSSlettRomsit", "Slett", "Sletter valgt romsituasjon", SlettRomsituasjon);
            TSNyInnestøy = Knapp("TSNyInnestøy", "Legg til", "Legger til innestøy for valgt kilde", NyInnestøy);
            TSSlettInnestøy = Knapp("TSSlettInnestøy", "Slett", "Sletter valgt innestøy", SlettInnestøy);
            TSNyLydveg = Knapp("TSNyLydveg", "Ny lydveg", "Legger til en lydveg for valgt innestøy", NyLydveg);
            TSSlettLydveg = Knapp("TSSlettLydveg", "Slett lydveg", "Sletter valgt lydveg", SlettLydveg);
            TSFraKatalog = Knapp("TSFraKatalog", "Bruk fra katalog", "Kopierer valgt konstruksjon til bygningen og bruker den i valgt lydveg", BrukFraKatalog);
            toolStrip1.SuspendLayout();
            statusStrip1.SuspendLayout();
            splitMain.Panel1.SuspendLayout();
            splitMain.Panel2.SuspendLayout();
            splitMain.SuspendLayout();
            gbBruksenhet.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvBruksenhet).BeginInit();
            tableRom.SuspendLayout();
            gbRom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvRom).BeginInit();
            gbRomsit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvRomsit).BeginInit();
            gbInnestøy.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvInnestøy).BeginInit();
            gbLydveg.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvLydveg).BeginInit();
            SuspendLayout();
            //
            // toolStrip1
            //
            toolStrip1.Items.AddRange(new ToolStripItem[] { TSVisRom, TSHjelp });
            toolStrip1.Location = new Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new Size(820, 25);
            toolStrip1.TabIndex = 0;
            //
            // TSVisRom
            //
            TSVisRom.CheckOnClick = true;
            TSVisRom.Checked = true;
            TSVisRom.DisplayStyle = ToolStripItemDisplayStyle.Text;
            TSVisRom.Name = "TSVisRom";
            TSVisRom.Text = "Vis rom";
            TSVisRom.ToolTipText = "Viser eller skjuler rom, romsituasjoner, innestøy og lydveger";
            TSVisRom.Click += TSVisRom_Click;
            //
            // TSHjelp
            //
            TSHjelp.Alignment = ToolStripItemAlignment.Right;
            TSHjelp.DisplayStyle = ToolStripItemDisplayStyle.Text;
            TSHjelp.Name = "TSHjelp";
            TSHjelp.Text = "Hjelp";
            TSHjelp.Click += TSHjelp_Click;
            //
            // statusStrip1
            //
            statusStrip1.Items.AddRange(new ToolStripItem[] { lblMelding });
            // Fast høyde, så linjen også vises mens meldingen er tom
            statusStrip1.AutoSize = false;
            statusStrip1.Location = new Point(0, 618);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Size = new Size(820, 22);
            statusStrip1.SizingGrip = false;
            statusStrip1.TabIndex = 2;
            //
            // lblMelding
            //
            lblMelding.Name = "lblMelding";
            lblMelding.Spring = true;
            lblMelding.TextAlign = ContentAlignment.MiddleLeft;
            //
            // dummyMenu
            //
            dummyMenu.Location = new Point(0, 0);
            dummyMenu.Name = "dummyMenu";
            dummyMenu.Size = new Size(820, 24);
            dummyMenu.TabIndex = 3;
            dummyMenu.Visible = false;
            //
            // helpBruk
            //
            helpBruk.HelpNamespace = "ByggBruksRom.htm";
            //
            // splitMain
            //
            splitMain.Dock = DockStyle.Fill;
            splitMain.Location = new Point(0, 25);
            splitMain.Name = "splitMain";
            splitMain.Orientation = Orientation.Horizontal;
            splitMain.Panel1.Controls.Add(gbBruksenhet);
            splitMain.Panel2.Controls.Add(tableRom);
            splitMain.Size = new Size(820, 593);
            splitMain.SplitterDistance = 200;
            splitMain.TabIndex = 1;
            splitMain.SplitterMoved += splitMain_SplitterMoved;
            //
            // gbBruksenhet
            //
            gbBruksenhet.Controls.Add(dgvBruksenhet);
            gbBruksenhet.Controls.Add(tsBruksenhet);
            gbBruksenhet.Dock = DockStyle.Fill;
            gbBruksenhet.Name = "gbBruksenhet";
            gbBruksenhet.Text = "Bruksenheter";
            //
            // tsBruksenhet
            //
            tsBruksenhet.GripStyle = ToolStripGripStyle.Hidden;
            tsBruksenhet.Items.AddRange(new ToolStripItem[] { TSNyBruksenhet, TSSlettBruksenhet });
            tsBruksenhet.Name = "tsBruksenhet";
            //
            // dgvBruksenhet
            //
            Tabelloppsett(dgvBruksenhet);
            dgvBruksenhet.Name = "dgvBruksenhet";
            dgvBruksenhet.Columns.AddRange(new DataGridViewColumn[] {
                Tekstkolonne("bnr", "Bruksenhetsnr.", 85, false),
                Kombokolonne("kategori", "Brukskategori", 140),
                Tekstkolonne("etasje", "Etasje", 45, false),
                Tekstkolonne("personer", "Personer", 55, false),
                Tekstkolonne("bbeskrivelse", "Beskrivelse", 150, false),
                Tekstkolonne("eierNavn", "Eier", 120, false),
                Tekstkolonne("eierAdresse", "Eiers adresse", 140, false),
                Tekstkolonne("antRom", "Rom", 35, true)});
            dgvBruksenhet.SelectionChanged += dgvBruksenhet_SelectionChanged;
            dgvBruksenhet.CellValueChanged += dgvBruksenhet_CellValueChanged;
            dgvBruksenhet.CurrentCellDirtyStateChanged += dgv_CurrentCellDirtyStateChanged;
            dgvBruksenhet.DataError += dgv_DataError;
            dgvBruksenhet.KeyUp += dgv_KeyUp;
            //
            // tableRom
            //
            tableRom.ColumnCount = 2;
            tableRom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 42F));
            tableRom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 58F));
            tableRom.RowCount = 2;
            tableRom.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableRom.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableRom.Controls.Add(gbRom, 0, 0);
            tableRom.Controls.Add(gbRomsit, 1, 0);
            tableRom.Controls.Add(gbInnestøy, 0, 1);
            tableRom.Controls.Add(gbLydveg, 1, 1);
            tableRom.Dock = DockStyle.Fill;
            tableRom.Name = "tableRom";
            //
            // gbRom
            //
            gbRom.Controls.Add(dgvRom);
            gbRom.Controls.Add(tsRom);
            gbRom.Dock = DockStyle.Fill;
            gbRom.Name = "gbRom";
            gbRom.Text = "Rom";
            //
            // tsRom
            //
            tsRom.GripStyle = ToolStripGripStyle.Hidden;
            tsRom.Items.AddRange(new ToolStripItem[] { TSNyttRom, TSSlettRom });
            tsRom.Name = "tsRom";
            //
            // dgvRom
            //
            Tabelloppsett(dgvRom);
            dgvRom.Name = "dgvRom";
            dgvRom.Columns.AddRange(new DataGridViewColumn[] {
                Tekstkolonne("navn", "Navn", 90, false),
                Tekstkolonne("rbeskrivelse", "Beskrivelse", 110, false),
                Tekstkolonne("volum", "Volum [m³]", 60, false),
                Tekstkolonne("etterklang", "Etterklang [s]", 70, false)});
            dgvRom.SelectionChanged += dgvRom_SelectionChanged;
            dgvRom.CellValueChanged += dgvRom_CellValueChanged;
            dgvRom.DataError += dgv_DataError;
            dgvRom.KeyUp += dgv_KeyUp;
            //
            // gbRomsit
            //
            gbRomsit.Controls.Add(dgvRomsit);
            gbRomsit.Controls.Add(tsRomsit);
            gbRomsit.Dock = DockStyle.Fill;
            gbRomsit.Name = "gbRomsit";
            gbRomsit.Text = "Romsituasjoner";
            //
            // tsRomsit
            //
            tsRomsit.GripStyle = ToolStripGripStyle.Hidden;
            tsRomsit.Items.AddRange(new ToolStripItem[] { cmbNySituasjon, TSNyRomsit, TSSlettRomsit });
            tsRomsit.Name = "tsRomsit";
            //
            // cmbNySituasjon
            //
            cmbNySituasjon.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbNySituasjon.Name = "cmbNySituasjon";
            cmbNySituasjon.Size = new Size(110, 25);
            cmbNySituasjon.ToolTipText = "Situasjon som legges til for rommet";
            //
            // dgvRomsit
            //
            Tabelloppsett(dgvRomsit);
            dgvRomsit.Name = "dgvRomsit";
            dgvRomsit.Columns.AddRange(new DataGridViewColumn[] {
                Tekstkolonne("situasjon", "Situasjon", 80, true),
                Tekstkolonne("rsbeskrivelse", "Beskrivelse", 120, false),
                Tekstkolonne("opprinnelse", "Opprinnelse", 75, true),
                Tekstkolonne("hovedkilde", "Hovedkilde", 70, true),
                Tekstkolonne("leqSum", "Leq inne", 55, true)});
            dgvRomsit.SelectionChanged += dgvRomsit_SelectionChanged;
            dgvRomsit.CellValueChanged += dgvRomsit_CellValueChanged;
            dgvRomsit.DataError += dgv_DataError;
            dgvRomsit.KeyUp += dgv_KeyUp;
            //
            // gbInnestøy
            //
            gbInnestøy.Controls.Add(dgvInnestøy);
            gbInnestøy.Controls.Add(tsInnestøy);
            gbInnestøy.Dock = DockStyle.Fill;
            gbInnestøy.Name = "gbInnestøy";
            gbInnestøy.Text = "Innestøy";
            //
            // tsInnestøy
            //
            tsInnestøy.GripStyle = ToolStripGripStyle.Hidden;
            tsInnestøy.Items.AddRange(new ToolStripItem[] { cmbNyKilde, TSNyInnestøy, TSSlettInnestøy });
            tsInnestøy.Name = "tsInnestøy";
            //
            // cmbNyKilde
            //
            cmbNyKilde.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbNyKilde.Name = "cmbNyKilde";
            cmbNyKilde.Size = new Size(100, 25);
            cmbNyKilde.ToolTipText = "Kilde som legges til for romsituasjonen";
            //
            // dgvInnestøy
            //
            Tabelloppsett(dgvInnestøy);
            dgvInnestøy.Name = "dgvInnestøy";
            dgvInnestøy.Columns.AddRange(new DataGridViewColumn[] {
                Tekstkolonne("kilde", "Kilde", 70, true),
                Tekstkolonne("korreksjon", "Korreksjon", 65, false),
                Tekstkolonne("arsak", "Årsak", 100, false),
                Tekstkolonne("leqInne", "Leq", 45, true),
                Tekstkolonne("melding", "Melding", 160, true)});
            dgvInnestøy.SelectionChanged += dgvInnestøy_SelectionChanged;
            dgvInnestøy.CellValueChanged += dgvInnestøy_CellValueChanged;
            dgvInnestøy.DataError += dgv_DataError;
            dgvInnestøy.KeyUp += dgv_KeyUp;
            //
            // gbLydveg
            //
            gbLydveg.Controls.Add(dgvLydveg);
            gbLydveg.Controls.Add(tsLydveg);
            gbLydveg.Dock = DockStyle.Fill;
            gbLydveg.Name = "gbLydveg";
            gbLydveg.Text = "Lydveger";
            //
            // tsLydveg
            //
            tsLydveg.GripStyle = ToolStripGripStyle.Hidden;
            tsLydveg.Items.AddRange(new ToolStripItem[] { TSNyLydveg, TSSlettLydveg, cmbKatalog, TSFraKatalog });
            tsLydveg.Name = "tsLydveg";
            //
            // cmbKatalog
            //
            cmbKatalog.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbKatalog.DropDownWidth = 300;
            cmbKatalog.Name = "cmbKatalog";
            cmbKatalog.Size = new Size(130, 25);
            cmbKatalog.ToolTipText = "Konstruksjon fra konstruksjonskatalogen";
            cmbKatalog.DropDown += FyllKatalog;
            //
            // dgvLydveg
            //
            Tabelloppsett(dgvLydveg);
            dgvLydveg.Name = "dgvLydveg";
            dgvLydveg.Columns.AddRange(new DataGridViewColumn[] {
                Tekstkolonne("refID", "Ref.", 35, true),
                Kombokolonne("fasadepunkt", "Fasadepunkt", 120),
                Kombokolonne("element", "Bygningselement", 150),
                Tekstkolonne("areal", "Areal [m²]", 55, false),
                Tekstkolonne("tillegg", "Tilleggsdemping", 60, false),
                Tekstkolonne("arsakTillegg", "Årsak til tillegg", 90, false),
                Tekstkolonne("lvbeskrivelse", "Beskrivelse", 100, false)});
            ((DataGridViewComboBoxColumn)dgvLydveg.Columns["element"]).DropDownWidth = 300;
            dgvLydveg.CellValueChanged += dgvLydveg_CellValueChanged;
            dgvLydveg.CurrentCellDirtyStateChanged += dgv_CurrentCellDirtyStateChanged;
            dgvLydveg.DataError += dgv_DataError;
            dgvLydveg.KeyUp += dgv_KeyUp;
            //
            // frmByggBruksenhetRom
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(820, 640);
            Controls.Add(splitMain);
            Controls.Add(statusStrip1);
            Controls.Add(toolStrip1);
            Controls.Add(dummyMenu);
            MainMenuStrip = dummyMenu;
            Name = "frmByggBruksenhetRom";
            helpBruk.SetShowHelp(this, false);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Bruksenheter og rom";
            Deactivate += frmByggBruksenhetRom_Deactivate;
            Move += frmByggBruksenhetRom_Move;
            Resize += frmByggBruksenhetRom_Resize;
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvBruksenhet).EndInit();
            gbBruksenhet.ResumeLayout(false);
            gbBruksenhet.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvRom).EndInit();
            gbRom.ResumeLayout(false);
            gbRom.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvRomsit).EndInit();
            gbRomsit.ResumeLayout(false);
            gbRomsit.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvInnestøy).EndInit();
            gbInnestøy.ResumeLayout(false);
            gbInnestøy.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvLydveg).EndInit();
            gbLydveg.ResumeLayout(false);
            gbLydveg.PerformLayout();
            tableRom.ResumeLayout(false);
            splitMain.Panel1.ResumeLayout(false);
            splitMain.Panel2.ResumeLayout(false);
            splitMain.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
