/*
 * Shows the configuration's situations and sources in two bound grids, one above the other. "Ny
 * situasjon" appends a situation straight to the configuration reached through InMod, rebinds both
 * grids and selects the new row. Name edits in either grid are checked against that same
 * configuration so that names stay non-empty and unique. Values a bound property rejects become
 * row error text rather than a dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;

namespace Innemodul
{
    /// <summary>
    /// Skjema for å se og redigere situasjonene og kildene i konfigurasjonen.
    /// Kalleren binder bndSrcSit og bndSrcKld til konfigurasjonens lister, viser skjemaet og
    /// kaller OppdaterDGV.
    /// </summary>
    public class frmKonfigurasjon : Form
    {
        /// <summary>
        /// Holds the module the configuration is read from when a button is clicked or a cell is
        /// validated, so those actions use the configuration current at that moment.
        /// </summary>
        private clsInMod InMod;
        /// <summary>
        /// SetCommonGridViewStyle writes these on each call, so after the constructor they hold the
        /// styles made for dgvKld.
        /// </summary>
        private DataGridViewCellStyle RWstyle, ROstyle, RWCstyle;

        public BindingSource bndSrcSit;
        public BindingSource bndSrcKld;

        private IContainer components = null;
        private SplitContainer split;
        private GroupBox grpSit;
        private GroupBox grpKld;
        private DataGridView dgvSit;
        private DataGridView dgvKld;
        private ToolStrip tsSit;
        private ToolStripButton tsbNySit;

        public frmKonfigurasjon(clsInMod IM)
        {
            InitializeComponent();
            InMod = IM;

            // The columns are found by the Name given in InitializeComponent, so this must run
            // after it, and a renamed column there breaks these lookups.
            InModStatic.SetCommonGridViewStyle(dgvSit, out RWstyle, out ROstyle, out RWCstyle);
            dgvSit.Columns["sitId"].DefaultCellStyle = ROstyle;
            dgvSit.Columns["sitIkkeInnestoy"].DefaultCellStyle = RWCstyle;
            InModStatic.SetCommonGridViewStyle(dgvKld, out RWstyle, out ROstyle, out RWCstyle);
            dgvKld.Columns["kldId"].DefaultCellStyle = ROstyle;
        }

        /// <summary>
        /// egenskap goes into DataPropertyName and must match a property of the bound items, and
        /// lesbar true makes the column read-only.
        /// </summary>
        private static DataGridViewTextBoxColumn TekstKolonne(string navn, string egenskap, string overskrift, bool lesbar, int bredde)
        {
            DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
            col.Name = navn;
            col.DataPropertyName = egenskap;
            col.HeaderText = overskrift;
            col.ReadOnly = lesbar;
            col.Width = bredde;
            return col;
        }

        /// <summary>
        /// AutoGenerateColumns is off on both grids, so only the columns added here are shown, and
        /// each is bound through its DataPropertyName.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            bndSrcSit = new BindingSource(components);
            bndSrcKld = new BindingSource(components);
            split = new SplitContainer();
            grpSit = new GroupBox();
            grpKld = new GroupBox();
            dgvSit = new DataGridView();
            dgvKld = new DataGridView();
            tsSit = new ToolStrip();
            tsbNySit = new ToolStripButton();
            ((ISupportInitialize)bndSrcSit).BeginInit();
            ((ISupportInitialize)bndSrcKld).BeginInit();
            ((ISupportInitialize)dgvSit).BeginInit();
            ((ISupportInitialize)dgvKld).BeginInit();
            split.Panel1.SuspendLayout();
            split.Panel2.SuspendLayout();
            split.SuspendLayout();
            SuspendLayout();

            // Situasjoner
            tsbNySit.Text = "Ny situasjon";
            tsbNySit.DisplayStyle = ToolStripItemDisplayStyle.Text;
            tsbNySit.Click += tsbNySit_Click;
            tsSit.Items.Add(tsbNySit);
            tsSit.Dock = DockStyle.Top;
            tsSit.GripStyle = ToolStripGripStyle.Hidden;

            dgvSit.Dock = DockStyle.Fill;
            dgvSit.AutoGenerateColumns = false;
            dgvSit.AllowUserToAddRows = false;
            dgvSit.AllowUserToDeleteRows = false;
            dgvSit.RowHeadersWidth = 30;
            dgvSit.Columns.Add(TekstKolonne("sitId", "id", "ID", true, 50));
            dgvSit.Columns.Add(TekstKolonne("sitNavn", "navn", "Navn", false, 150));
            dgvSit.Columns.Add(TekstKolonne("sitBeskrivelse", "beskrivelse", "Beskrivelse", false, 300));
            DataGridViewCheckBoxColumn chk = new DataGridViewCheckBoxColumn();
            chk.Name = "sitIkkeInnestoy";
            chk.DataPropertyName = "ikkeInnestoy";
            chk.HeaderText = "Uten innestøy";
            chk.Width = 80;
            dgvSit.Columns.Add(chk);
            dgvSit.DataSource = bndSrcSit;
            dgvSit.CellValidating += dgv_CellValidating;
            dgvSit.DataError += dgv_DataError;

            grpSit.Dock = DockStyle.Fill;
            grpSit.Text = "Situasjoner";
            grpSit.Controls.Add(dgvSit);
            grpSit.Controls.Add(tsSit);

            // Kilder
            dgvKld.Dock = DockStyle.Fill;
            dgvKld.AutoGenerateColumns = false;
            dgvKld.AllowUserToAddRows = false;
            dgvKld.AllowUserToDeleteRows = false;
            dgvKld.RowHeadersWidth = 30;
            dgvKld.Columns.Add(TekstKolonne("kldId", "id", "ID", true, 50));
            dgvKld.Columns.Add(TekstKolonne("kldNavn", "navn", "Navn", false, 150));
            dgvKld.Columns.Add(TekstKolonne("kldSnarvei", "snarvei", "Snarvei", false, 60));
            dgvKld.DataSource = bndSrcKld;
            dgvKld.CellValidating += dgv_CellValidating;
            dgvKld.DataError += dgv_DataError;

            grpKld.Dock = DockStyle.Fill;
            grpKld.Text = "Kilder";
            grpKld.Controls.Add(dgvKld);

            split.Dock = DockStyle.Fill;
            split.Orientation = Orientation.Horizontal;
            split.Panel1.Controls.Add(grpSit);
            split.Panel2.Controls.Add(grpKld);

            ClientSize = new Size(640, 480);
            split.SplitterDistance = 260;
            Controls.Add(split);
            Name = "frmKonfigurasjon";
            Text = "Konfigurasjon - situasjoner og kilder";
            StartPosition = FormStartPosition.CenterScreen;

            ((ISupportInitialize)bndSrcSit).EndInit();
            ((ISupportInitialize)bndSrcKld).EndInit();
            ((ISupportInitialize)dgvSit).EndInit();
            ((ISupportInitialize)dgvKld).EndInit();
            split.Panel1.ResumeLayout(false);
            split.Panel2.ResumeLayout(false);
            split.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Oppdaterer begge tabellene fra listene de er bundet til
        /// </summary>
        public void OppdaterDGV()
        {
            // ResetBindings makes the grids reread every item, which is needed after items are
            // added to the underlying lists outside the BindingSource.
            bndSrcSit.ResetBindings(false);
            bndSrcKld.ResetBindings(false);
            dgvSit.Refresh();
            dgvKld.Refresh();
        }

        /// <summary>
        /// Legger til en situasjon med neste ledige ID nederst i lista
        /// </summary>
        private void tsbNySit_Click(object sender, EventArgs e)
        {
            Konfigurasjon konfig = InMod.signal.InModKonfig.konfig;
            // The name gets a number when "Ny situasjon" is taken, since situations are found by
            // name.
            string navn = "Ny situasjon";
            // With "Ny situasjon" and "Ny situasjon 2" taken, n=2 gives a taken name, n=3 gives
            // "Ny situasjon 3", which is free, and the loop stops.
            for (int n = 2; konfig.FinnSituasjon(navn) != null; n++)
                navn = "Ny situasjon " + n.ToString();
            konfig.situasjoner.Add(new Situasjon(konfig.FinnNesteSituasjonID(), navn));
            OppdaterDGV();
            // This runs after the rebind so that Count includes the new situation and the last row
            // is selected.
            bndSrcSit.Position = bndSrcSit.Count - 1;
        }

        /// <summary>
        /// Navn kan ikke være tomme, og to situasjoner (eller to kilder) kan ikke hete det samme,
        /// fordi de slås opp etter navn (Konfigurasjon.FinnSituasjon/FinnKilde).
        /// </summary>
        private void dgv_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            // Both grids bind their name column to "navn", so this one check covers both.
            if (dgv.Columns[e.ColumnIndex].DataPropertyName != "navn")
                return;
            // FormattedValue is the text being committed, and trimming makes a name of only spaces
            // count as empty.
            string navn = Convert.ToString(e.FormattedValue).Trim();
            string feil = "";
            if (navn.Length == 0)
                feil = "Navnet kan ikke være tomt";
            else
            {
                Konfigurasjon konfig = InMod.signal.InModKonfig.konfig;
                // The cast to object gives both branches of the conditional one type.
                object funnet = dgv == dgvSit ? (object)konfig.FinnSituasjon(navn) : konfig.FinnKilde(navn);
                // The row's own bound item is excluded, so leaving a cell with its name unchanged
                // does not report a clash with itself.
                if (funnet != null && funnet != dgv.Rows[e.RowIndex].DataBoundItem)
                    feil = "Navnet '" + navn + "' er allerede i bruk";
            }
            // A valid name sets an empty text, which clears an error left from an earlier attempt.
            dgv.Rows[e.RowIndex].ErrorText = feil;
            if (feil.Length > 0)
                e.Cancel = true;
        }

        private void dgv_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // A value the property setter refuses is shown in the row instead of in a dialog.
            ((DataGridView)sender).Rows[e.RowIndex].ErrorText = e.Exception != null ? e.Exception.Message : "Ugyldig verdi";
            // With ThrowException off, the grid raises no exception and keeps the row in edit
            // mode.
            e.ThrowException = false;
        }
    }
}
