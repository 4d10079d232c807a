/*
 * Shows and edits the outdoor noise data of one building in a WinForms window. The top grid lists
 * facade points, filtered by the selected source. For the selected point and situation, the lower
 * panels show the outdoor situation's levels, correction, calculation parameters, spectrum and
 * message. The building table drives the form through valgtKilde, valgtSituasjon, NyBygning and
 * SettAktiv. When the user picks a situation, the form raises SettSituasjon, or updates itself if
 * nothing listens. A refresh runs OppdaterSituasjon, OppdaterUteStoy, OppdaterKildeparametere,
 * OppdaterGraf and OppdaterMelding in that order. Edits write straight into the model objects kept
 * in row Tags and flag the buildings as changed under the signal lock. IsUpdating and Redigerer
 * stop code-driven grid events and re-entrant NyBygning calls from feeding back into the model.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;

namespace Innemodul
{
    /// <summary>
    /// Brukergrensesnitt for visning og redigering av utendørs støy for en bygning: fasadepunktene
    /// for valgt kilde, og for valgt situasjon utesituasjonens støynivåer, korreksjon,
    /// beregningsgrunnlag (kildeparametre), spekter og melding.
    /// </summary>
    public class frmByggUteStoy : Form
    {
        /// <summary>
        /// The building shown. When it is null, every lookup helper returns null or -1 and the
        /// grids stay empty.
        /// </summary>
        private Bygning bygningen;
        /// <summary>
        /// The building shown before the latest NyBygning call. It is compared by reference to
        /// decide whether the facade point selection carries over.
        /// </summary>
        private Bygning forrigebygg;
        /// <summary>
        /// Gives access to the configuration lists (situations, sources, allowed units), the
        /// settings and the status flag that EndretBygning sets.
        /// </summary>
        private clsSignal InModSignal;

        /// <summary>
        /// Indeksene er plasser i konfigurasjonens situasjons- og kildeliste, de samme som i
        /// kombovalgene i bygningstabellen. -1 betyr ingen valgt.
        /// </summary>
        private int ValgtSituasjon = -1;
        /// <summary>
        /// When ValgtKilde is -1 or past the end of the source list, AktivKilde returns null and
        /// the facade grid shows the points of every source.
        /// </summary>
        private int ValgtKilde = -1;

        /// <summary>
        /// Satt mens tabellene og kombovalgene fylles fra koden, slik at hendelsene de gir ikke
        /// skrives tilbake til modellen.
        /// </summary>
        private bool IsUpdating = false;
        /// <summary>
        /// Satt til konstruktøren er ferdig
        /// </summary>
        private bool Init = true;
        /// <summary>
        /// Satt mens en redigering skrives til modellen. Bygningen melder da endring, og
        /// bygningstabellen kaller NyBygning med samme bygning midt i tabellens egen hendelse;
        /// tabellene bygges ikke opp på nytt da (hendelsen viser selv de nye verdiene).
        /// </summary>
        private bool Redigerer = false;

        /// <summary>
        /// Gir beskjed om at brukeren har valgt en ny situasjon i skjemaet
        /// </summary>
        public event dlgSettSituasjon SettSituasjon;

        /// <summary>
        /// Støynivåene som vises for en utesituasjon, i denne rekkefølgen (samme navn som
        /// utendørsberegningen skriver). Andre nivåer som finnes vises etter disse.
        /// </summary>
        private static readonly string[] UteNivåer = new string[] { "Lden", "Leq", "Lnight", "L5A", "Lmax,night" };

        /// <summary>
        /// These are the axis labels, paired index for index with frekvenser. The two arrays must
        /// stay the same length, because SettPunkter walks both point lists by frekvenser.Length.
        /// </summary>
        private string[] frektekst = new string[] {"25", "31.5", "40", "50", "63", "80", "100", "125", "160", "200", "250", "315", "400", "500", "630", "800", "1k",
                                                   "1.25k", "1.6k", "2k", "2.5k", "3.15k", "4k", "5k", "6.3k", "8k", "10k"};
        /// <summary>
        /// One x value per third-octave band, 27 in all. Any spectrum passed to SettPunkter must
        /// deliver at least this many values.
        /// </summary>
        private double[] frekvenser = new double[] {25, 31.5, 40, 50, 63, 80, 100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000,
                                                    1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000, 10000};
        /// <summary>
        /// Created once and attached to the pane in the constructor. SettPunkter only changes the Y
        /// values in place, so the lists must not be replaced, and the number of points must not
        /// change.
        /// </summary>
        private ZedGraph.PointPairList leqpunkt = new ZedGraph.PointPairList();
        private ZedGraph.PointPairList maxpunkt = new ZedGraph.PointPairList();

        /// <summary>
        /// Designer variabel.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private ToolStrip toolStrip1;
        private ToolStripLabel lblSituasjon;
        private ToolStripComboBox cmbSituasjon;
        private ToolStripLabel lblKilde;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton TSNyttFP;
        private ToolStripButton TSSlettFP;
        private ToolStripButton TSNyUtesit;
        private ToolStripButton TSHjelp;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel lblMelding;
        private MenuStrip dummyMenu;
        private HelpProvider helpUte;
        private SplitContainer splitMain;
        private GroupBox gbFasadepunkt;
        private DataGridView dgvFasadepunkt;
        private TableLayoutPanel tableNede;
        private GroupBox gbNivå;
        private DataGridView dgvNivå;
        private Panel panelKorreksjon;
        private Label lblKorreksjon;
        private TextBox txtKorreksjon;
        private Label lblÅrsak;
        private TextBox txtÅrsak;
        private GroupBox gbParametre;
        private DataGridView dgvParametre;
        private GroupBox gbSpekter;
        private ZedGraph.ZedGraphControl zedGraph;

        /// <summary>
        /// Innebygd konstruktør
        /// </summary>
        /// <param name="s">Signalklassen</param>
        /// <param name="b">Bygningen som vises</param>
        public frmByggUteStoy(clsSignal s, Bygning b)
        {
            // Must run first: it creates the grids whose combo columns are filled below. It also
            // attaches the Move and Resize handlers, which therefore guard against a null
            // InModSignal.
            InitializeComponent();

            // F1 gis gjennom en usynlig meny, som i de andre bygningsvinduene
            ToolStripMenuItem itm = new ToolStripMenuItem();
            // The item has zero size and its menu strip is hidden, so only its F1 shortcut is
            // reachable. It runs the same handler as the Hjelp button.
            itm.Size = new Size(0, 0);
            itm.ShortcutKeys = Keys.F1;
            itm.Click += TSHjelp_Click;
            dummyMenu.Items.Add(itm);

            // Begge feltene starter på samme bygning, så første NyBygning med samme bygning
            // beholder valget.
            forrigebygg = bygningen = b;
            InModSignal = s;

            // Kombovalgene i tabellene
            foreach (HimmelretningStruct h in Himmelretning.himmelretninger)
                ((DataGridViewComboBoxColumn)dgvFasadepunkt.Columns["retning"]).Items.Add(h.desc);
            // For the direction list above and for this one and the next, the desc text is both
            // what the combo shows and the key that FyllFasadepunktRad and
            // dgvFasadepunkt_CellValueChanged use to map back to val. Descriptions must therefore
            // be unique within each list.
            foreach (RefleksjonStruct r in Refleksjon.refleksjonliste)
                ((DataGridViewComboBoxColumn)dgvFasadepunkt.Columns["refleksjon"]).Items.Add(r.desc);
            foreach (KvalitetStruct k in Kvalitet.kvalitetliste)
                ((DataGridViewComboBoxColumn)dgvFasadepunkt.Columns["kvalitet"]).Items.Add(k.desc);

            // Spekteret: Leq som stolper og Lmax som kurve, over de 27 tersbåndene
            zedGraph.GraphPane.Title.Text = "Spekter";
            zedGraph.GraphPane.XAxis.Title.Text = "Frekvens [Hz]";
            zedGraph.GraphPane.YAxis.Title.Text = "Lydtrykknivå [dB]";
            // Each band starts as a missing point, so the chart is empty until OppdaterGraf
            // supplies a spectrum.
            for (int i = 0; i < frekvenser.Length; i++)
            {
                // double.MaxValue er ZedGraphs markør for manglende punkt
                leqpunkt.Add(frekvenser[i], double.MaxValue);
                maxpunkt.Add(frekvenser[i], double.MaxValue);
            }
            zedGraph.GraphPane.AddBar("Leq", leqpunkt, Color.Blue);
            zedGraph.GraphPane.AddCurve("Lmax", maxpunkt, Color.Red, ZedGraph.SymbolType.Circle);
            // The text axis labels the points in order with frektekst, so label i belongs to the
            // point at frekvenser[i].
            zedGraph.GraphPane.XAxis.Type = ZedGraph.AxisType.Text;
            zedGraph.GraphPane.XAxis.Scale.TextLabels = frektekst;
            zedGraph.AxisChange();

            // From here on, a change to valgtKilde refreshes the view; before this, the setter
            // only stores the index. ApplySettings comes after this, so any Move and Resize events
            // it causes find InModSignal set.
            Init = false;
            ApplySettings();
        }

        #region Innstillinger og protokoll mot bygningstabellen

        private void frmByggUteStoy_Move(object sender, EventArgs e)
        {
            // Move og Resize kan komme fra InitializeComponent før InModSignal er satt
            if (InModSignal == null)
                return;
            // The "utestoy" section written here and in the Resize handler is what ApplySettings
            // reads back when the window opens.
            Oppsett innOppsett = InModSignal.InModKonfig.oppsett;
            // Posisjonen lagres bare i normal tilstand; tilstanden lagres som -1 (minimert), 0
            // (normal) eller 1 (maksimert).
            if (WindowState == FormWindowState.Normal)
            {
                innOppsett.AddSetting("utestoy", "posx", Left);
                innOppsett.AddSetting("utestoy", "posy", Top);
                innOppsett.AddSetting("utestoy", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
                innOppsett.AddSetting("utestoy", "state", -1);
            else if (WindowState == FormWindowState.Maximized)
                innOppsett.AddSetting("utestoy", "state", 1);
        }

        /// <summary>
        /// Mirrors the Move handler, but stores the width and height instead of the position. The
        /// state values are the same: -1, 0 or 1.
        /// </summary>
        private void frmByggUteStoy_Resize(object sender, EventArgs e)
        {
            if (InModSignal == null)
                return;
            Oppsett innOppsett = InModSignal.InModKonfig.oppsett;
            if (WindowState == FormWindowState.Normal)
            {
                innOppsett.AddSetting("utestoy", "sizex", Width);
                innOppsett.AddSetting("utestoy", "sizey", Height);
                innOppsett.AddSetting("utestoy", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
                innOppsett.AddSetting("utestoy", "state", -1);
            else if (WindowState == FormWindowState.Maximized)
                innOppsett.AddSetting("utestoy", "state", 1);
        }

        private void TSHjelp_Click(object sender, EventArgs e)
        {
            // The help file path is the settings' "Hjelp" folder plus "/" plus HelpNamespace,
            // which gives a path ending in "/ByggUteStoy.htm".
            Help.ShowHelp(this, InModSignal.InModKonfig.oppsett.GetPath("Hjelp") + "/" + helpUte.HelpNamespace);
        }

        public void ApplySettings()
        {
            Oppsett oppsett = InModSignal.InModKonfig.oppsett;
            // Restores the window from the "utestoy" values stored by the Move and Resize
            // handlers. The remaining arguments are passed unchanged to
            // CU.SetFormPositionFromSettings.
            CU.SetFormPositionFromSettings("utestoy", this, oppsett, 0, 0, true, 820, 620);
        }

        /// <summary>
        /// Indeks (i konfigurasjonens situasjonsliste) for situasjonen som vises. Kalleren
        /// oppdaterer visningen selv etterpå (OppdaterSituasjon, OppdaterUteStoy, ...).
        /// </summary>
        public int valgtSituasjon
        {
            // Stores the index only, with no range check and no refresh. An index outside the list
            // makes AktivSituasjon return null, so the lower panels then show no outdoor
            // situation.
            set { ValgtSituasjon = value; }
        }

        /// <summary>
        /// Indeks (i konfigurasjonens kildeliste) for kilden som vises. Bygningstabellen setter
        /// den uten å oppdatere skjemaet etterpå, så visningen oppdateres her.
        /// </summary>
        public int valgtKilde
        {
            set
            {
                // Setting the same index again does nothing, so repeated sets from the building
                // table do not rebuild the grids.
                if (ValgtKilde == value)
                    return;
                ValgtKilde = value;
                // During construction only the index is stored.
                if (Init)
                    return;
                // Full refresh: header and source label, facade grid and levels, then parameters,
                // chart and message for the point that ends up selected.
                OppdaterSituasjon();
                OppdaterUteStoy(true, true);
                OppdaterKildeparametere(-1);
                OppdaterGraf(-1);
                OppdaterMelding(-1);
            }
        }

        /// <summary>
        /// Hvis datagrunnlaget endrer seg, kan bygningsinstansen endre seg og må oppdateres
        /// via denne metoden
        /// </summary>
        public void NyBygning(Bygning b)
        {
            // Only the same building is skipped while an edit is being written. A different
            // building is always taken.
            if (Redigerer && b == bygningen)
                return;
            // Captured before bygningen is replaced, because HentAktivIndeks looks up the current
            // row's point in the building's list.
            int idx = HentAktivIndeks();
            bygningen = b;
            OppdaterSituasjon();
            OppdaterUteStoy(true, true);
            // Bare hvis det er samme bygning beholdes forrige valg
            if (bygningen == forrigebygg)
                SettAktiv(idx);
            // Updated only after the comparison above, so the next call compares against the
            // building shown now.
            forrigebygg = bygningen;
            OppdaterKildeparametere(-1);
            OppdaterGraf(-1);
            OppdaterMelding(-1);
        }

        /// <summary>
        /// Returnerer indeksen (i bygningens fasadepunktliste) til valgt fasadepunkt, -1 om ingen
        /// </summary>
        public int HentAktivIndeks()
        {
            // With -1, this returns the point in the grid's current row, taken from the row Tag.
            Fasadepunkt fp = HentFasadepunkt(-1);
            if (fp == null || bygningen == null)
                return -1;
            // The result is the position in the full list, not the grid row. With a source filter,
            // grid row 0 can be list index 2.
            return bygningen.fasadepunkt.IndexOf(fp);
        }

        /// <summary>
        /// Velger fasadepunktet med gitt indeks i bygningens fasadepunktliste, hvis det vises
        /// </summary>
        public void SettAktiv(int indeks)
        {
            // An index outside the list is ignored, and nothing is refreshed.
            if (bygningen == null || indeks < 0 || indeks >= bygningen.fasadepunkt.Count)
                return;
            // A point of another source has no row, so no row matches and the current cell stays
            // where it was. The lower panels are refreshed anyway.
            foreach (DataGridViewRow row in dgvFasadepunkt.Rows)
            {
                // Rows are matched to the point by reference through the Tag set in
                // OppdaterFasadepunkter.
                if (row.Tag == bygningen.fasadepunkt[indeks])
                {
                    dgvFasadepunkt.CurrentCell = row.Cells["nr"];
                    break;
                }
            }
            // The grid is not rebuilt. Only the levels and the panels below follow the new
            // selection.
            OppdaterUteStoy(false, true);
            OppdaterKildeparametere(-1);
            OppdaterGraf(-1);
            OppdaterMelding(-1);
        }

        #endregion

        #region Hjelpemetoder

        private Situasjon AktivSituasjon()
        {
            SBindingList<Situasjon> sits = InModSignal.InModKonfig.konfig.situasjoner;
            // Returns null for -1, and also for an index left over after the situation list has
            // shrunk.
            if (ValgtSituasjon >= 0 && ValgtSituasjon < sits.Count)
                return sits[ValgtSituasjon];
            return null;
        }

        private Kilde AktivKilde()
        {
            SBindingList<Kilde> klds = InModSignal.InModKonfig.konfig.kilder;
            // Same range rule as AktivSituasjon. A null result means no source filter.
            if (ValgtKilde >= 0 && ValgtKilde < klds.Count)
                return klds[ValgtKilde];
            return null;
        }

        /// <summary>
        /// Fasadepunktet med indeks idx i bygningens liste, eller det valgte når idx er -1
        /// </summary>
        private Fasadepunkt HentFasadepunkt(int idx)
        {
            // With no building there is no point, whatever idx is.
            if (bygningen == null)
                return null;
            // A non-negative idx bypasses the grid, so it can address points hidden by the source
            // filter. An index past the end gives null.
            if (idx >= 0)
                return idx < bygningen.fasadepunkt.Count ? bygningen.fasadepunkt[idx] : null;
            if (dgvFasadepunkt.CurrentRow != null)
                return dgvFasadepunkt.CurrentRow.Tag as Fasadepunkt;
            return null;
        }

        /// <summary>
        /// Utesituasjonen for valgt situasjon i fasadepunktet med indeks idx (-1: det valgte)
        /// </summary>
        private Utesituasjon HentUtesituasjon(int idx)
        {
            // Returns null if either the point or the situation is missing. GetUtSit can also
            // return null, which the callers treat as the point having no outdoor situation for
            // that situation.
            Fasadepunkt fp = HentFasadepunkt(idx);
            Situasjon sit = AktivSituasjon();
            if (fp == null || sit == null)
                return null;
            return fp.GetUtSit(sit);
        }

        /// <summary>
        /// En endring i skjemaet er skrevet til bygningen: merker bygningene som endret. Ny
        /// beregning går gjennom modellens egne hendelser: endrede utesituasjoner og refleksjon gir
        /// fasadepunktets "OutCalc", som lydvegene sender videre til inneberegningen, og
        /// bygningen stempler seg og lager sammendragene på nytt når et fasadepunkt endres.
        /// </summary>
        private void EndretBygning()
        {
            // Only the status flag is set here, and it is written under clsInMod.SignalLock.
            // Recalculation relies on the model's own events, as described above.
            lock (clsInMod.SignalLock)
                InModSignal.InModStatus.BygningerErEndret = true;
        }

        private void dgv_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Et valg i en kombocelle tas med med en gang
            DataGridView dgv = (DataGridView)sender;
            // Without this commit, a combo choice would reach CellValueChanged only when the user
            // leaves the cell.
            if (dgv.IsCurrentCellDirty && dgv.CurrentCell is DataGridViewComboBoxCell)
                dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>
        /// A value the grid cannot convert or show is dropped, and the cell returns to its previous
        /// value instead of raising the grid's default error dialog.
        /// </summary>
        private void dgv_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            ((DataGridView)sender).CancelEdit();
        }

        private void dgv_KeyUp(object sender, KeyEventArgs e)
        {
            DataGridView dgv = sender as DataGridView;
            if (dgv == null)
                return;
            // Ctrl+Delete, Shift+Delete and Ctrl+C all copy the grid to the clipboard. None of
            // them deletes anything.
            if ((e.Control && e.KeyCode == Keys.Delete) || (e.Shift && e.KeyCode == Keys.Delete) || (e.Control && e.KeyCode == Keys.C))
                CU.CopyDGV2Clipboard(dgv);
        }

        #endregion

        #region Oppdatering av visningen

        /// <summary>
        /// Fyller situasjonsvalget og viser valgt kilde og bygning i tittelen
        /// </summary>
        public void OppdaterSituasjon()
        {
            // Clear, Add and setting SelectedIndex all raise SelectedIndexChanged. The flag makes
            // cmbSituasjon_SelectedIndexChanged ignore them.
            IsUpdating = true;
            try
            {
                SBindingList<Situasjon> sits = InModSignal.InModKonfig.konfig.situasjoner;
                cmbSituasjon.Items.Clear();
                foreach (Situasjon sit in sits)
                    cmbSituasjon.Items.Add(sit.navn);
                // An index out of range shows no selection rather than throwing.
                cmbSituasjon.SelectedIndex = (ValgtSituasjon >= 0 && ValgtSituasjon < sits.Count) ? ValgtSituasjon : -1;

                Kilde kld = AktivKilde();
                // "(alle)" matches the unfiltered grid that OppdaterFasadepunkter builds when no
                // source is selected.
                lblKilde.Text = "Kilde: " + (kld != null ? kld.navn : "(alle)");
                // With no building, the previous title is kept.
                if (bygningen != null)
                    Text = "Utendørs støy for bygning " + bygningen.bygningsnummer.ToString();
            }
            finally
            {
                IsUpdating = false;
            }
        }

        /// <summary>
        /// Oppdaterer fasadepunkttabellen og/eller visningen av utesituasjonen (nivåer og
        /// korreksjon) for valgt fasadepunkt og situasjon
        /// </summary>
        /// <param name="fasadepunkter">Bygg opp igjen tabellen med fasadepunkter</param>
        /// <param name="utesituasjon">Vis utesituasjonen til valgt fasadepunkt</param>
        public void OppdaterUteStoy(bool fasadepunkter, bool utesituasjon)
        {
            // The grid is rebuilt first so that OppdaterNivåer reads the selection from the
            // rebuilt rows.
            if (fasadepunkter)
                OppdaterFasadepunkter();
            if (utesituasjon)
                OppdaterNivåer();
        }

        private void OppdaterFasadepunkter()
        {
            // The selected point and the column are remembered before Clear, so the rebuilt grid
            // can put the current cell back on the same point and column.
            Fasadepunkt valgt = HentFasadepunkt(-1);
            int col = dgvFasadepunkt.CurrentCell != null ? dgvFasadepunkt.CurrentCell.ColumnIndex : 0;
            IsUpdating = true;
            try
            {
                // With a null building the grid is left empty. The finally block still clears the
                // flag.
                dgvFasadepunkt.Rows.Clear();
                if (bygningen == null)
                    return;
                Kilde kld = AktivKilde();
                for (int i = 0; i < bygningen.fasadepunkt.Count; i++)
                {
                    Fasadepunkt fp = bygningen.fasadepunkt[i];
                    // Bare punktene for valgt kilde vises
                    if (kld != null && !fp.kilde.ErLik(kld))
                        continue;
                    // Only points of the selected source get a row. The Tag holds the model object
                    // that every edit handler writes to.
                    int r = dgvFasadepunkt.Rows.Add();
                    dgvFasadepunkt.Rows[r].Tag = fp;
                    FyllFasadepunktRad(dgvFasadepunkt.Rows[r], fp);
                    // The point is found again by reference. If it is now filtered out, the grid
                    // keeps whatever current cell it sets itself.
                    if (fp == valgt)
                        dgvFasadepunkt.CurrentCell = dgvFasadepunkt.Rows[r].Cells[col];
                }
            }
            finally
            {
                IsUpdating = false;
            }
            // Delete is enabled only while at least one row is shown.
            TSSlettFP.Enabled = dgvFasadepunkt.Rows.Count > 0;
        }

        private void FyllFasadepunktRad(DataGridViewRow row, Fasadepunkt fp)
        {
            // "Nr" is the 1-based position in the full list, so numbers skip under a filter. For
            // example, a source owning list items 0 and 2 shows rows "1" and "3".
            row.Cells["nr"].Value = (bygningen.fasadepunkt.IndexOf(fp) + 1).ToString();
            row.Cells["kilde"].Value = fp.kilde.navn;
            // The direction falls back to the text "Ukjent" when no entry matches. The reflection
            // and quality cells are left as they are in that case.
            string retning = "Ukjent";
            foreach (HimmelretningStruct h in Himmelretning.himmelretninger)
                if (h.val == fp.fasaderetning) { retning = h.desc; break; }
            row.Cells["retning"].Value = retning;
            foreach (RefleksjonStruct rs in Refleksjon.refleksjonliste)
                if (rs.val == fp.fasaderefleksjon) { row.Cells["refleksjon"].Value = rs.desc; break; }
            foreach (KvalitetStruct k in Kvalitet.kvalitetliste)
                if (k.val == fp.kvalitet) { row.Cells["kvalitet"].Value = k.desc; break; }
            row.Cells["beskrivelse"].Value = fp.sted.beskrivelse;
            row.Cells["etasje"].Value = fp.sted.etasje;
            row.Cells["posE"].Value = fp.sted.posisjonE.ToString("F1");
            row.Cells["posN"].Value = fp.sted.posisjonN.ToString("F1");
            row.Cells["hoyde"].Value = fp.sted.h.ToString("F1");
            row.Cells["kldRef"].Value = fp.sted.kldRef;
            row.Cells["kldRefPos"].Value = fp.sted.kldRefPos.ToString("F3");
            row.Cells["kldIdent"].Value = fp.sted.kldIdent;
            row.Cells["opprinnelse"].Value = fp.opprinnelse;
            // The Leq column follows the selected situation. It shows " - " when there is no
            // situation, no outdoor situation or no Leq level.
            Situasjon sit = AktivSituasjon();
            Utesituasjon us = sit != null ? fp.GetUtSit(sit) : null;
            Støynivå leq = us != null ? us.utestøy.FinnNivå("Leq") : null;
            row.Cells["leq"].Value = leq != null ? clsInMod.TomVerdi(leq.verdi, 1, "N1") : " - ";
        }

        private void OppdaterNivåer()
        {
            // The lookups happen before the flag is set. They raise no grid events.
            Utesituasjon us = HentUtesituasjon(-1);
            Fasadepunkt fp = HentFasadepunkt(-1);
            Situasjon sit = AktivSituasjon();
            IsUpdating = true;
            try
            {
                dgvNivå.Rows.Clear();
                // Enabled exactly when a point and a situation are chosen but the point has no
                // outdoor situation for that situation. NyUtesituasjon checks the same condition
                // again.
                TSNyUtesit.Enabled = fp != null && sit != null && us == null;
                // With no outdoor situation, the correction boxes are cleared and disabled. Their
                // Validated handlers also return when the outdoor situation is null.
                if (us == null)
                {
                    gbNivå.Text = "Støynivåer";
                    txtKorreksjon.Text = "";
                    txtÅrsak.Text = "";
                    txtKorreksjon.Enabled = false;
                    txtÅrsak.Enabled = false;
                    return;
                }
                gbNivå.Text = "Støynivåer (" + sit.navn + ")";
                // A name in UteNivåer gets a row only if it exists among the allowed units. A
                // level missing from the outdoor noise still gets a " - " row, so the user can
                // enter a value for it.
                Parametertypeliste enheter = InModSignal.InModKonfig.konfig.lovligeEnheterStøy;
                List<string> vist = new List<string>();
                foreach (string navn in UteNivåer)
                {
                    Parametertype typ = enheter.FinnParameter(navn);
                    if (typ == null)
                        continue;
                    // Names are compared trimmed and upper-cased, so a stored level named "leq "
                    // is not listed a second time after the fixed "Leq" row.
                    vist.Add(typ.parameternavn.Trim().ToUpper());
                    LeggTilNivåRad(typ, us.utestøy.FinnNivå(navn));
                }
                // Andre nivåer som finnes i utestøyen
                foreach (Støynivå niv in us.utestøy.nivå)
                {
                    // The remaining stored levels are appended in their stored order, after the
                    // fixed ones.
                    if (vist.Contains(niv.type.parameternavn.Trim().ToUpper()))
                        continue;
                    vist.Add(niv.type.parameternavn.Trim().ToUpper());
                    LeggTilNivåRad(niv.type, niv);
                }
                txtKorreksjon.Enabled = true;
                txtÅrsak.Enabled = true;
                // Shown with one decimal (N1). txtKorreksjon_Validated parses this text back when
                // the box is left.
                txtKorreksjon.Text = us.korreksjon.ToString("N1");
                txtÅrsak.Text = us.årsakTilKorreksjon;
            }
            finally
            {
                IsUpdating = false;
            }
        }

        private void LeggTilNivåRad(Parametertype typ, Støynivå niv)
        {
            int r = dgvNivå.Rows.Add();
            // The row's parameter type tells dgvNivå_CellValueChanged which level to write and
            // which one to read back.
            dgvNivå.Rows[r].Tag = typ;
            dgvNivå.Rows[r].Cells["parameter"].Value = typ.parameternavn;
            dgvNivå.Rows[r].Cells["verdi"].Value = niv != null ? clsInMod.TomVerdi(niv.verdi, 1, "N1") : " - ";
            dgvNivå.Rows[r].Cells["enhet"].Value = typ.måleenhet;
        }

        /// <summary>
        /// Viser beregningsgrunnlaget (kildeparametrene) til utesituasjonen for valgt situasjon
        /// </summary>
        /// <param name="idx">Fasadepunktets indeks i bygningens liste, -1 for det valgte</param>
        public void OppdaterKildeparametere(int idx)
        {
            // Without an outdoor situation, the parameter grid stays empty.
            Utesituasjon us = HentUtesituasjon(idx);
            IsUpdating = true;
            try
            {
                dgvParametre.Rows.Clear();
                if (us == null)
                    return;
                foreach (Beregningsparameter bp in us.beregningsgrunnlag)
                {
                    int r = dgvParametre.Rows.Add();
                    DataGridViewRow row = dgvParametre.Rows[r];
                    row.Tag = bp;
                    // The reference column shows the value of the first source selection
                    // parameter, or is empty when there are none.
                    row.Cells["referanse"].Value = bp.kildeutvalgparametre.Count > 0 ? Convert.ToString(bp.kildeutvalgparametre[0].verdi) : "";
                    row.Cells["bparameter"].Value = bp.type.parameternavn;
                    // The "(binær)" text is never written back, because the cell is made read-only
                    // just below.
                    row.Cells["bverdi"].Value = (bp.verdi is byte[]) ? "(binær)" : Convert.ToString(bp.verdi);
                    row.Cells["benhet"].Value = bp.type.måleenhet;
                    // Binære verdier kan ikke redigeres som tekst
                    row.Cells["bverdi"].ReadOnly = bp.verdi is byte[];
                }
            }
            finally
            {
                IsUpdating = false;
            }
        }

        /// <summary>
        /// Viser spekteret (Leq og Lmax) til utesituasjonen for valgt situasjon
        /// </summary>
        /// <param name="idx">Fasadepunktets indeks i bygningens liste, -1 for det valgte</param>
        public void OppdaterGraf(int idx)
        {
            // A non-negative idx shows the spectrum of a point that is not selected.
            Utesituasjon us = HentUtesituasjon(idx);
            // The LAmax spectrum is drawn as the "Lmax" curve.
            Spekter leq = us != null ? us.utestøy.FinnSpekter(enSpektertype.Leq) : null;
            Spekter max = us != null ? us.utestøy.FinnSpekter(enSpektertype.LAmax) : null;
            SettPunkter(leqpunkt, leq);
            SettPunkter(maxpunkt, max);
            // The else branch reads us.fasadepunkt. That is safe here because a non-null spectrum
            // exists only when us is non-null. The number is the 1-based position in the full
            // list.
            if (leq == null && max == null)
                zedGraph.GraphPane.Title.Text = "[Ingen spekter er gitt]";
            else
                zedGraph.GraphPane.Title.Text = "Spekter for fasadepunkt " + (bygningen.fasadepunkt.IndexOf(us.fasadepunkt) + 1).ToString() + " (" + us.situasjon.navn + ")";
            // AxisChange rescales the axes to the new Y values before Refresh redraws.
            zedGraph.AxisChange();
            zedGraph.Refresh();
        }

        private void SettPunkter(ZedGraph.PointPairList punkter, Spekter sp)
        {
            // With no spectrum, the empty spectrum from Spekter.HentTomtSpekter goes through the
            // same filter, so no point is drawn. The bounds are strict: 199.9 is drawn, while 200
            // and -200 are hidden.
            double[] verdier = sp != null ? sp.getSpekterverdier(true) : Spekter.HentTomtSpekter();
            for (int i = 0; i < frekvenser.Length; i++)
            {
                // Tomme bånd (-999) og urimelige verdier tegnes ikke
                if (verdier[i] > -200 && verdier[i] < 200)
                    punkter[i].Y = verdier[i];
                else
                    punkter[i].Y = double.MaxValue;
            }
        }

        /// <summary>
        /// Viser meldingen fra beregningen av utesituasjonen for valgt situasjon
        /// </summary>
        /// <param name="idx">Fasadepunktets indeks i bygningens liste, -1 for det valgte</param>
        public void OppdaterMelding(int idx)
        {
            // Priority: with no point the message is empty. With a point but no outdoor situation,
            // the text names the situation, or is empty when none is selected. Otherwise it shows
            // the calculation's own message.
            Fasadepunkt fp = HentFasadepunkt(idx);
            Situasjon sit = AktivSituasjon();
            Utesituasjon us = HentUtesituasjon(idx);
            if (fp == null)
                lblMelding.Text = "";
            else if (us == null)
                lblMelding.Text = sit != null ? "Fasadepunktet har ingen utesituasjon for situasjon '" + sit.navn + "'" : "";
            else
                lblMelding.Text = us.melding;
        }

        #endregion

        #region Hendelser

        private void cmbSituasjon_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while OppdaterSituasjon fills the combo, and when nothing is selected.
            if (IsUpdating || cmbSituasjon.SelectedIndex < 0)
                return;
            int idx = cmbSituasjon.SelectedIndex;
            // The combo index equals the list index, because OppdaterSituasjon adds the names in
            // list order.
            Situasjon sit = InModSignal.InModKonfig.konfig.situasjoner[idx];
            // Bygningstabellen følger valget og oppdaterer dette skjemaet tilbake
            if (SettSituasjon != null)
                SettSituasjon(sit, idx);
            else
            {
                // With no listener, the form sets the index itself and does the full refresh. With
                // a listener, the form waits for the building table to set valgtSituasjon and
                // refresh it.
                ValgtSituasjon = idx;
                OppdaterUteStoy(true, true);
                OppdaterKildeparametere(-1);
                OppdaterGraf(-1);
                OppdaterMelding(-1);
            }
        }

        private void dgvFasadepunkt_SelectionChanged(object sender, EventArgs e)
        {
            // Grid rebuilds raise SelectionChanged. IsUpdating skips those events.
            if (IsUpdating)
                return;
            // Only the lower panels follow the selection. The grid itself is not rebuilt.
            OppdaterUteStoy(false, true);
            OppdaterKildeparametere(-1);
            OppdaterGraf(-1);
            OppdaterMelding(-1);
        }

        private void dgvFasadepunkt_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Changes made by code, and header cells, are ignored.
            if (IsUpdating || e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            DataGridViewRow row = dgvFasadepunkt.Rows[e.RowIndex];
            Fasadepunkt fp = row.Tag as Fasadepunkt;
            if (fp == null)
                return;
            object val = row.Cells[e.ColumnIndex].Value;
            string sval = Convert.ToString(val);
            // Held while the model is written, so a NyBygning call for this same building,
            // triggered by the building's change notification, returns early.
            Redigerer = true;
            try
            {
                // Read-only columns (nr, kilde, kldIdent, leq) fall to default and return. The
                // building is not marked changed and the row is not refilled in that case.
                switch (dgvFasadepunkt.Columns[e.ColumnIndex].Name)
                {
                    case "retning":
                        foreach (HimmelretningStruct h in Himmelretning.himmelretninger)
                            if (h.desc == sval) { fp.fasaderetning = h.val; break; }
                        break;
                    case "refleksjon":
                        foreach (RefleksjonStruct r in Refleksjon.refleksjonliste)
                            if (r.desc == sval) { fp.fasaderefleksjon = r.val; break; }
                        break;
                    case "kvalitet":
                        foreach (KvalitetStruct k in Kvalitet.kvalitetliste)
                            if (k.desc == sval) { fp.kvalitet = k.val; break; }
                        break;
                    case "beskrivelse": fp.sted.beskrivelse = sval; break;
                    case "etasje": fp.sted.etasje = sval; break;
                    case "posE": fp.sted.posisjonE = Convert.ToDouble(val); break;
                    case "posN": fp.sted.posisjonN = Convert.ToDouble(val); break;
                    case "hoyde": fp.sted.h = Convert.ToDouble(val); break;
                    // Posisjonen settes før referansen, fordi kildeidenten regnes ut når
                    // referansen settes
                    case "kldRefPos": fp.sted.kldRefPos = Convert.ToDouble(val); break;
                    // Setting the reference derives the source ident, which FyllFasadepunktRad
                    // shows in the kldIdent cell afterwards.
                    case "kldRef": fp.sted.kldRef = sval; break;
                    case "opprinnelse": fp.opprinnelse = sval; break;
                    default: return;
                }
                EndretBygning();
                // A successful edit clears any earlier error text.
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
            // The row is refilled from the model whether the edit succeeded or failed. The cell
            // then shows the stored, formatted value, for example "12" in Øst becomes "12.0",
            // together with derived cells such as kldIdent.
            IsUpdating = true;
            try
            {
                FyllFasadepunktRad(row, fp);
            }
            finally
            {
                IsUpdating = false;
            }
        }

        private void dgvNivå_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Only the "verdi" column is editable. Header cells are ignored.
            if (IsUpdating || e.RowIndex < 0 || dgvNivå.Columns[e.ColumnIndex].Name != "verdi")
                return;
            Utesituasjon us = HentUtesituasjon(-1);
            DataGridViewRow row = dgvNivå.Rows[e.RowIndex];
            Parametertype typ = row.Tag as Parametertype;
            if (us == null || typ == null)
                return;
            Redigerer = true;
            try
            {
                // " - " gir tom verdi (999), slik som ellers i programmet
                double verdi = clsInMod.ParseTomVerdi(row.Cells[e.ColumnIndex].Value, 1);
                // Passes the row's type, true and the parsed value to FinnLeggtilStøynivå, so a "
                // - " row with no stored level can take a value too.
                us.utestøy.FinnLeggtilStøynivå(typ, true, verdi);
                EndretBygning();
                // The message is refreshed because the outdoor situation's message may change
                // after the edit.
                OppdaterMelding(-1);
            }
            catch (Exception ex)
            {
                lblMelding.Text = "Kunne ikke sette verdi: " + ex.Message;
            }
            finally
            {
                Redigerer = false;
            }
            // Viser verdien slik den ble lagret, og de nye verdiene i fasadepunkttabellen og
            // spekteret
            IsUpdating = true;
            try
            {
                // The level is read back by name, so a failed entry shows the old value again. A
                // changed Leq also reaches the facade grid's Leq column below.
                Støynivå niv = us.utestøy.FinnNivå(typ.parameternavn);
                row.Cells["verdi"].Value = niv != null ? clsInMod.TomVerdi(niv.verdi, 1, "N1") : " - ";
                if (dgvFasadepunkt.CurrentRow != null && dgvFasadepunkt.CurrentRow.Tag is Fasadepunkt fp)
                    FyllFasadepunktRad(dgvFasadepunkt.CurrentRow, fp);
            }
            finally
            {
                IsUpdating = false;
            }
            // The chart is redrawn outside the flag. Drawing raises no grid events.
            OppdaterGraf(-1);
        }

        private void dgvParametre_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Only the value column is edited. Binary values never reach this point, because their
            // cells are read-only.
            if (IsUpdating || e.RowIndex < 0 || dgvParametre.Columns[e.ColumnIndex].Name != "bverdi")
                return;
            DataGridViewRow row = dgvParametre.Rows[e.RowIndex];
            Beregningsparameter bp = row.Tag as Beregningsparameter;
            if (bp == null)
                return;
            object val = row.Cells[e.ColumnIndex].Value;
            Redigerer = true;
            try
            {
                // Tall lagres som tall og tekst som tekst, som parameteren allerede har
                if (bp.verdiType == typeof(double))
                    bp.verdi = Convert.ToDouble(val);
                else
                    bp.verdi = Convert.ToString(val);
                EndretBygning();
                OppdaterMelding(-1);
            }
            catch (Exception ex)
            {
                lblMelding.Text = "Kunne ikke sette verdi: " + ex.Message;
            }
            finally
            {
                Redigerer = false;
            }
            IsUpdating = true;
            try
            {
                // The cell is rewritten with the stored value. For example, "3.50" entered for a
                // double parameter comes back as "3.5".
                row.Cells[e.ColumnIndex].Value = Convert.ToString(bp.verdi);
            }
            finally
            {
                IsUpdating = false;
            }
        }

        private void txtKorreksjon_Validated(object sender, EventArgs e)
        {
            // Validated runs when focus leaves the box. The outdoor situation is the one for the
            // currently selected point and situation.
            Utesituasjon us = HentUtesituasjon(-1);
            if (IsUpdating || us == null)
                return;
            Redigerer = true;
            try
            {
                // Empty or non-numeric text throws. The message is shown, and the last line puts
                // the stored value back.
                double verdi = Convert.ToDouble(txtKorreksjon.Text);
                // An unchanged value neither writes to the model nor marks the building as
                // changed.
                if (verdi != us.korreksjon)
                {
                    us.korreksjon = verdi;
                    EndretBygning();
                }
            }
            catch (Exception ex)
            {
                lblMelding.Text = "Kunne ikke sette korreksjon: " + ex.Message;
            }
            finally
            {
                Redigerer = false;
            }
            // Always reformatted with N1, for example "2" becomes "2.0".
            txtKorreksjon.Text = us.korreksjon.ToString("N1");
        }

        private void txtÅrsak_Validated(object sender, EventArgs e)
        {
            Utesituasjon us = HentUtesituasjon(-1);
            // Unchanged text writes nothing. Assigning a string cannot fail to parse, so no catch
            // is needed here.
            if (IsUpdating || us == null || txtÅrsak.Text == us.årsakTilKorreksjon)
                return;
            Redigerer = true;
            try
            {
                us.årsakTilKorreksjon = txtÅrsak.Text;
                EndretBygning();
            }
            finally
            {
                Redigerer = false;
            }
        }

        private void NyttFasadepunkt(object sender, EventArgs e)
        {
            if (bygningen == null)
                return;
            // A new point must belong to a source, and using the selected one keeps it visible in
            // the filtered grid.
            Kilde kld = AktivKilde();
            if (kld == null)
            {
                MessageBox.Show("Velg først en kilde i bygningstabellen", "Nytt fasadepunkt", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Fresh GUID bytes give the point, and its outdoor situation below, their own
            // identities.
            Fasadepunkt fp = new Fasadepunkt(bygningen, Guid.NewGuid().ToByteArray(), kld);
            fp.opprinnelse = "Egen";
            // Det nye punktet får en utesituasjon for valgt situasjon
            Situasjon sit = AktivSituasjon();
            if (sit != null)
                fp.utesituasjoner.Add(new Utesituasjon(fp, Guid.NewGuid().ToByteArray(), sit));
            // Appended last, so SettAktiv(Count - 1) below addresses the new point.
            bygningen.fasadepunkt.Add(fp);
            EndretBygning();
            // Only the grid is rebuilt here. SettAktiv then selects the new point and refreshes
            // the lower panels.
            OppdaterUteStoy(true, false);
            SettAktiv(bygningen.fasadepunkt.Count - 1);
        }

        private void SlettFasadepunkt(object sender, EventArgs e)
        {
            Fasadepunkt fp = HentFasadepunkt(-1);
            if (fp == null)
                return;
            // The 1-based position in the full list, matching the "Nr" column.
            int nr = bygningen.fasadepunkt.IndexOf(fp) + 1;
            // Et punkt som brukes av en lydveg kan ikke slettes
            foreach (Bruksenhet bruk in bygningen.bruksenheter)
                foreach (Rom rom in bruk.rom)
                    foreach (Romsituasjon rs in rom.romsituasjoner)
                        foreach (StøyInne si in rs.innestøy)
                            foreach (Lydveg lv in si.lydveger)
                                if (lv.fasadepunkt == fp)
                                {
                                    // The first use found stops the search, and nothing is
                                    // deleted.
                                    MessageBox.Show("Fasadepunkt " + nr.ToString() + " er i bruk i en eller flere lydveger og kan derfor ikke slettes", "Slett fasadepunkt", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    return;
                                }
            // The default button is No, so pressing Enter does not delete.
            if (MessageBox.Show("Ønsker du å slette fasadepunkt " + nr.ToString() + "?", "Slett fasadepunkt?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // After removal the grid is rebuilt. The removed point is gone, so the grid
                // chooses the new current cell itself.
                bygningen.fasadepunkt.Remove(fp);
                EndretBygning();
                OppdaterUteStoy(true, true);
                OppdaterKildeparametere(-1);
                OppdaterGraf(-1);
                OppdaterMelding(-1);
            }
        }

        private void NyUtesituasjon(object sender, EventArgs e)
        {
            Fasadepunkt fp = HentFasadepunkt(-1);
            Situasjon sit = AktivSituasjon();
            // Returns when the point already has an outdoor situation for this situation, so
            // duplicates are never added.
            if (fp == null || sit == null || fp.GetUtSit(sit) != null)
                return;
            fp.utesituasjoner.Add(new Utesituasjon(fp, Guid.NewGuid().ToByteArray(), sit));
            EndretBygning();
            // The grid is not rebuilt, and the levels panel now shows the new, empty outdoor
            // situation.
            OppdaterUteStoy(false, true);
            OppdaterKildeparametere(-1);
            OppdaterGraf(-1);
            OppdaterMelding(-1);
        }

        private void frmByggUteStoy_Deactivate(object sender, EventArgs e)
        {
            // Avslutter pågående redigering, slik at verdien skrives til modellen
            dgvFasadepunkt.EndEdit();
            // All three grids are ended, because each of them has a CellValueChanged handler that
            // writes to the model.
            dgvNivå.EndEdit();
            dgvParametre.EndEdit();
        }

        #endregion

        /// <summary>
        /// Klient hvis det allokeres ressurser
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The last argument becomes ReadOnly, so true gives a column the user cannot edit, such as
        /// "nr" or "leq".
        /// </summary>
        private static DataGridViewTextBoxColumn Tekstkolonne(string navn, string overskrift, int bredde, bool lesbar)
        {
            DataGridViewTextBoxColumn c = new DataGridViewTextBoxColumn();
            c.Name = navn;
            c.HeaderText = overskrift;
            c.Width = bredde;
            c.ReadOnly = lesbar;
            // Not sortable, so rows keep the building's list order in which OppdaterFasadepunkter
            // adds them.
            c.SortMode = DataGridViewColumnSortMode.NotSortable;
            return c;
        }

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
        /// Users cannot add or delete rows; points come from the toolbar. Cell selection with
        /// MultiSelect lets dgv_KeyUp copy a block of cells, and editing starts on a keystroke or
        /// F2.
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
        /// Builds the layout: toolbar on top, status line at the bottom, and a horizontal split
        /// with the facade grid above and the levels, parameters and chart side by side below
        /// (28/34/38 percent). It also attaches every event handler.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            toolStrip1 = new ToolStrip();
            lblSituasjon = new ToolStripLabel();
            cmbSituasjon = new ToolStripComboBox();
            lblKilde = new ToolStripLabel();
            toolStripSeparator1 = new ToolStripSeparator();
            TSNyttFP = new ToolStripButton();
            TSSlettFP = new ToolStripButton();
            TSNyUtesit = new ToolStripButton();
            TSHjelp = new ToolStripButton();
            statusStrip1 = new StatusStrip();
            lblMelding = new ToolStripStatusLabel();
            dummyMenu = new MenuStrip();
            helpUte = new HelpProvider();
            splitMain = new SplitContainer();
            gbFasadepunkt = new GroupBox();
            dgvFasadepunkt = new DataGridView();
            tableNede = new TableLayoutPanel();
            gbNivå = new GroupBox();
            dgvNivå = new DataGridView();
            panelKorreksjon = new Panel();
            lblKorreksjon = new Label();
            txtKorreksjon = new TextBox();
            lblÅrsak = new Label();
            txtÅrsak = new TextBox();
            gbParametre = new GroupBox();
            dgvParametre = new DataGridView();
            gbSpekter = new GroupBox();
            zedGraph = new ZedGraph.ZedGraphControl();
            toolStrip1.SuspendLayout();
            statusStrip1.SuspendLayout();
            splitMain.Panel1.SuspendLayout();
            splitMain.Panel2.SuspendLayout();
            splitMain.SuspendLayout();
            gbFasadepunkt.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvFasadepunkt).BeginInit();
            tableNede.SuspendLayout();
            gbNivå.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvNivå).BeginInit();
            panelKorreksjon.SuspendLayout();
            gbParametre.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvParametre).BeginInit();
            gbSpekter.SuspendLayout();
            SuspendLayout();
            //
            // toolStrip1
            //
            toolStrip1.Items.AddRange(new ToolStripItem[] { lblSituasjon, cmbSituasjon, lblKilde, toolStripSeparator1, TSNyttFP, TSSlettFP, TSNyUtesit, TSHjelp });
            toolStrip1.Location = new Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new Size(760, 25);
            toolStrip1.TabIndex = 0;
            //
            // lblSituasjon
            //
            lblSituasjon.Name = "lblSituasjon";
            lblSituasjon.Text = "Situasjon:";
            //
            // cmbSituasjon
            //
            cmbSituasjon.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbSituasjon.Name = "cmbSituasjon";
            cmbSituasjon.Size = new Size(110, 25);
            cmbSituasjon.SelectedIndexChanged += cmbSituasjon_SelectedIndexChanged;
            //
            // lblKilde
            //
            lblKilde.Name = "lblKilde";
            lblKilde.Text = "Kilde:";
            //
            // TSNyttFP
            //
            TSNyttFP.DisplayStyle = ToolStripItemDisplayStyle.Text;
            TSNyttFP.Name = "TSNyttFP";
            TSNyttFP.Text = "Nytt fasadepunkt";
            TSNyttFP.ToolTipText = "Legger til et fasadepunkt for valgt kilde, med utesituasjon for valgt situasjon";
            TSNyttFP.Click += NyttFasadepunkt;
            //
            // TSSlettFP
            //
            TSSlettFP.DisplayStyle = ToolStripItemDisplayStyle.Text;
            TSSlettFP.Name = "TSSlettFP";
            TSSlettFP.Text = "Slett fasadepunkt";
            TSSlettFP.ToolTipText = "Sletter valgt fasadepunkt";
            TSSlettFP.Click += SlettFasadepunkt;
            //
            // TSNyUtesit
            //
            TSNyUtesit.DisplayStyle = ToolStripItemDisplayStyle.Text;
            TSNyUtesit.Name = "TSNyUtesit";
            TSNyUtesit.Text = "Ny utesituasjon";
            TSNyUtesit.ToolTipText = "Legger til utesituasjon for valgt situasjon i valgt fasadepunkt";
            TSNyUtesit.Enabled = false;
            TSNyUtesit.Click += NyUtesituasjon;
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
            statusStrip1.Location = new Point(0, 598);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Size = new Size(760, 22);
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
            dummyMenu.Size = new Size(760, 24);
            dummyMenu.TabIndex = 3;
            dummyMenu.Visible = false;
            //
            // helpUte
            //
            helpUte.HelpNamespace = "ByggUteStoy.htm";
            //
            // splitMain
            //
            splitMain.Dock = DockStyle.Fill;
            splitMain.Location = new Point(0, 25);
            splitMain.Name = "splitMain";
            splitMain.Orientation = Orientation.Horizontal;
            splitMain.Panel1.Controls.Add(gbFasadepunkt);
            splitMain.Panel2.Controls.Add(tableNede);
            splitMain.Size = new Size(760, 573);
            splitMain.SplitterDistance = 250;
            splitMain.TabIndex = 1;
            //
            // gbFasadepunkt
            //
            gbFasadepunkt.Controls.Add(dgvFasadepunkt);
            gbFasadepunkt.Dock = DockStyle.Fill;
            gbFasadepunkt.Name = "gbFasadepunkt";
            gbFasadepunkt.Text = "Fasadepunkter";
            //
            // dgvFasadepunkt
            //
            Tabelloppsett(dgvFasadepunkt);
            dgvFasadepunkt.Name = "dgvFasadepunkt";
            dgvFasadepunkt.Columns.AddRange(new DataGridViewColumn[] {
                Tekstkolonne("nr", "Nr", 35, true),
                Tekstkolonne("kilde", "Kilde", 60, true),
                Kombokolonne("retning", "Retning", 75),
                Kombokolonne("refleksjon", "Refleksjon", 80),
                Kombokolonne("kvalitet", "Kvalitet", 65),
                Tekstkolonne("beskrivelse", "Beskrivelse", 120, false),
                Tekstkolonne("etasje", "Etasje", 45, false),
                Tekstkolonne("posE", "Øst", 70, false),
                Tekstkolonne("posN", "Nord", 75, false),
                Tekstkolonne("hoyde", "Høyde", 45, false),
                Tekstkolonne("kldRef", "Kildereferanse", 90, false),
                Tekstkolonne("kldRefPos", "Ref.pos.", 55, false),
                Tekstkolonne("kldIdent", "Kildeident", 90, true),
                Tekstkolonne("opprinnelse", "Opprinnelse", 70, false),
                Tekstkolonne("leq", "Leq", 45, true)});
            dgvFasadepunkt.SelectionChanged += dgvFasadepunkt_SelectionChanged;
            dgvFasadepunkt.CellValueChanged += dgvFasadepunkt_CellValueChanged;
            dgvFasadepunkt.CurrentCellDirtyStateChanged += dgv_CurrentCellDirtyStateChanged;
            dgvFasadepunkt.DataError += dgv_DataError;
            dgvFasadepunkt.KeyUp += dgv_KeyUp;
            //
            // tableNede
            //
            tableNede.ColumnCount = 3;
            tableNede.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 28F));
            tableNede.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 34F));
            tableNede.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 38F));
            tableNede.RowCount = 1;
            tableNede.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableNede.Controls.Add(gbNivå, 0, 0);
            tableNede.Controls.Add(gbParametre, 1, 0);
            tableNede.Controls.Add(gbSpekter, 2, 0);
            tableNede.Dock = DockStyle.Fill;
            tableNede.Name = "tableNede";
            //
            // gbNivå
            //
            gbNivå.Controls.Add(dgvNivå);
            gbNivå.Controls.Add(panelKorreksjon);
            gbNivå.Dock = DockStyle.Fill;
            gbNivå.Name = "gbNivå";
            gbNivå.Text = "Støynivåer";
            //
            // dgvNivå
            //
            Tabelloppsett(dgvNivå);
            dgvNivå.Name = "dgvNivå";
            dgvNivå.Columns.AddRange(new DataGridViewColumn[] {
                Tekstkolonne("parameter", "Nivå", 70, true),
                Tekstkolonne("verdi", "Verdi", 50, false),
                Tekstkolonne("enhet", "Enhet", 40, true)});
            dgvNivå.CellValueChanged += dgvNivå_CellValueChanged;
            dgvNivå.DataError += dgv_DataError;
            dgvNivå.KeyUp += dgv_KeyUp;
            //
            // panelKorreksjon
            //
            panelKorreksjon.Controls.Add(lblKorreksjon);
            panelKorreksjon.Controls.Add(txtKorreksjon);
            panelKorreksjon.Controls.Add(lblÅrsak);
            panelKorreksjon.Controls.Add(txtÅrsak);
            panelKorreksjon.Dock = DockStyle.Bottom;
            panelKorreksjon.Name = "panelKorreksjon";
            panelKorreksjon.Size = new Size(200, 52);
            //
            // lblKorreksjon
            //
            lblKorreksjon.AutoSize = true;
            lblKorreksjon.Location = new Point(3, 6);
            lblKorreksjon.Name = "lblKorreksjon";
            lblKorreksjon.Text = "Korreksjon";
            //
            // txtKorreksjon
            //
            txtKorreksjon.Location = new Point(70, 3);
            txtKorreksjon.Name = "txtKorreksjon";
            txtKorreksjon.Size = new Size(50, 20);
            txtKorreksjon.Validated += txtKorreksjon_Validated;
            //
            // lblÅrsak
            //
            lblÅrsak.AutoSize = true;
            lblÅrsak.Location = new Point(3, 30);
            lblÅrsak.Name = "lblÅrsak";
            lblÅrsak.Text = "Årsak";
            //
            // txtÅrsak
            //
            txtÅrsak.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtÅrsak.Location = new Point(70, 27);
            txtÅrsak.Name = "txtÅrsak";
            txtÅrsak.Size = new Size(125, 20);
            txtÅrsak.Validated += txtÅrsak_Validated;
            //
            // gbParametre
            //
            gbParametre.Controls.Add(dgvParametre);
            gbParametre.Dock = DockStyle.Fill;
            gbParametre.Name = "gbParametre";
            gbParametre.Text = "Kildeparametre (beregningsgrunnlag)";
            //
            // dgvParametre
            //
            Tabelloppsett(dgvParametre);
            dgvParametre.Name = "dgvParametre";
            dgvParametre.Columns.AddRange(new DataGridViewColumn[] {
                Tekstkolonne("referanse", "Referanse", 75, true),
                Tekstkolonne("bparameter", "Parameter", 70, true),
                Tekstkolonne("bverdi", "Verdi", 55, false),
                Tekstkolonne("benhet", "Enhet", 40, true)});
            dgvParametre.CellValueChanged += dgvParametre_CellValueChanged;
            dgvParametre.DataError += dgv_DataError;
            dgvParametre.KeyUp += dgv_KeyUp;
            //
            // gbSpekter
            //
            gbSpekter.Controls.Add(zedGraph);
            gbSpekter.Dock = DockStyle.Fill;
            gbSpekter.Name = "gbSpekter";
            gbSpekter.Text = "Spekter";
            //
            // zedGraph
            //
            zedGraph.Dock = DockStyle.Fill;
            zedGraph.Name = "zedGraph";
            zedGraph.IsShowPointValues = true;
            //
            // frmByggUteStoy
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(760, 620);
            Controls.Add(splitMain);
            Controls.Add(statusStrip1);
            Controls.Add(toolStrip1);
            Controls.Add(dummyMenu);
            MainMenuStrip = dummyMenu;
            Name = "frmByggUteStoy";
            helpUte.SetShowHelp(this, false);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Utendørs støy";
            Deactivate += frmByggUteStoy_Deactivate;
            Move += frmByggUteStoy_Move;
            Resize += frmByggUteStoy_Resize;
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvFasadepunkt).EndInit();
            gbFasadepunkt.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)dgvNivå).EndInit();
            panelKorreksjon.ResumeLayout(false);
            panelKorreksjon.PerformLayout();
            gbNivå.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)dgvParametre).EndInit();
            gbParametre.ResumeLayout(false);
            gbSpekter.ResumeLayout(false);
            tableNede.ResumeLayout(false);
            splitMain.Panel1.ResumeLayout(false);
            splitMain.Panel2.ResumeLayout(false);
            splitMain.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
