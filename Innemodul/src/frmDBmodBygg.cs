/*
 * Lets the user resolve save conflicts per building. SetData adds one grid row per building number
 * in the given list, with a combo cell preset to keep or overwrite. GetData turns those cells back
 * into enDBop values in the same order. Rows are added only by SetData, so row i stands for
 * modified[i]. Only the choice column can be edited, and the two bulk buttons set every row at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;

namespace Innemodul
{
    /// <summary>
    /// Dialog ved lagring til database når bygninger også er endret i databasen: for hver bygning
    /// som skal lagres velger brukeren om databasen skal overskrives eller beholdes.
    /// SetData før visning, GetData etter OK (én operasjon per bygning, i samme rekkefølge).
    /// </summary>
    public class frmDBmodBygg : Form
    {
        /// <summary>
        /// These texts are both the combo items and the values GetData compares; any value other
        /// than BEHOLD counts as overwrite.
        /// </summary>
        private const string OVERSKRIV = "Overskriv i databasen";
        private const string BEHOLD = "Behold databasens versjon";

        /// <summary>
        /// Stores the caller's list itself, not a copy; GetData reads only its Count.
        /// </summary>
        private List<long> modified = new List<long>();
        private DataGridViewCellStyle RWstyle, ROstyle, RWCstyle;

        private Label lblInfo;
        private DataGridView dgv;
        private DataGridViewComboBoxColumn colValg;
        private Button cmdAlleOverskriv;
        private Button cmdAlleBehold;
        private Button cmdOK;
        private Button cmdAvbryt;

        public frmDBmodBygg()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblInfo = new Label();
            dgv = new DataGridView();
            colValg = new DataGridViewComboBoxColumn();
            cmdAlleOverskriv = new Button();
            cmdAlleBehold = new Button();
            cmdOK = new Button();
            cmdAvbryt = new Button();
            ((System.ComponentModel.ISupportInitialize)dgv).BeginInit();
            SuspendLayout();

            lblInfo.Location = new Point(12, 9);
            lblInfo.Size = new Size(836, 42);
            lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblInfo.Text = "Noen av bygningene som skal lagres, er endret i databasen etter at de ble hentet, " +
                "eller bygningsnummeret finnes allerede i databasen. Velg for hver bygning om bygningen i minnet " +
                "skal overskrive den i databasen, eller om databasens versjon skal beholdes.";

            dgv.Location = new Point(12, 54);
            dgv.Size = new Size(836, 300);
            dgv.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dgv.AllowUserToAddRows = false;
            dgv.AllowUserToDeleteRows = false;
            dgv.RowHeadersVisible = false;
            dgv.SelectionMode = DataGridViewSelectionMode.CellSelect;
            dgv.Columns.Add("bygningsnummer", "Bygningsnummer");
            dgv.Columns.Add("adresse", "Adresse");
            colValg.Name = "valg";
            colValg.HeaderText = "Lagring";
            colValg.Items.AddRange(OVERSKRIV, BEHOLD);
            colValg.FlatStyle = FlatStyle.Popup;
            colValg.Width = 160;
            dgv.Columns.Add(colValg);
            dgv.Columns.Add("status", "Status");
            dgv.Columns.Add("endretAvDB", "Endret i databasen av");
            dgv.Columns.Add("endretDenDB", "Endret i databasen");
            dgv.Columns.Add("endretDen", "Endret i minnet");
            // A choice in the combo column is committed at once, not only when the cell is left.
            dgv.CurrentCellDirtyStateChanged += dgv_CurrentCellDirtyStateChanged;

            cmdAlleOverskriv.Location = new Point(12, 364);
            cmdAlleOverskriv.Size = new Size(120, 23);
            cmdAlleOverskriv.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            cmdAlleOverskriv.Text = "Overskriv alle";
            cmdAlleOverskriv.Click += cmdAlleOverskriv_Click;

            cmdAlleBehold.Location = new Point(138, 364);
            cmdAlleBehold.Size = new Size(120, 23);
            cmdAlleBehold.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            cmdAlleBehold.Text = "Behold alle";
            cmdAlleBehold.Click += cmdAlleBehold_Click;

            cmdOK.Location = new Point(692, 364);
            cmdOK.Size = new Size(75, 23);
            cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdOK.Text = "Lagre";
            cmdOK.DialogResult = DialogResult.OK;

            cmdAvbryt.Location = new Point(773, 364);
            cmdAvbryt.Size = new Size(75, 23);
            cmdAvbryt.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdAvbryt.Text = "Avbryt";
            cmdAvbryt.DialogResult = DialogResult.Cancel;

            CancelButton = cmdAvbryt;
            ClientSize = new Size(860, 399);
            Controls.AddRange(new Control[] { lblInfo, dgv, cmdAlleOverskriv, cmdAlleBehold, cmdOK, cmdAvbryt });
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Name = "frmDBmodBygg";
            Text = "Bygninger endret i databasen";
            ((System.ComponentModel.ISupportInitialize)dgv).EndInit();
            ResumeLayout(false);

            InModStatic.SetCommonGridViewStyle(dgv, out RWstyle, out ROstyle, out RWCstyle);
            foreach (DataGridViewColumn col in dgv.Columns)
            {
                col.ReadOnly = col != colValg;
                col.DefaultCellStyle = col != colValg ? ROstyle : RWstyle;
            }
        }

        /// <summary>
        /// Viser bygningene som skal lagres
        /// </summary>
        /// <param name="Modified">Bygningsnummer for bygningene som skal lagres</param>
        /// <param name="arbeid">Bygningene i minnet</param>
        /// <param name="idx">Bygningsnummer → indeks i arbeid</param>
        /// <param name="endret">Bygningsnummer → status, endret av og endret dato i databasen</param>
        public void SetData(List<long> Modified, SBindingList<Bygning> arbeid, Dictionary<long, int> idx, Dictionary<long, DBEndretStruct> endret)
        {
            modified = Modified;
            dgv.Rows.Clear();
            foreach (long nr in Modified)
            {
                // The dictionary lookups throw KeyNotFoundException when a number is missing from
                // idx or endret.
                Bygning b = arbeid[idx[nr]];
                DBEndretStruct e = endret[nr];
                // Only a building changed in the database since it was read, or a new one whose
                // number is already taken there, keeps the database version unless the user
                // chooses otherwise.
                bool konflikt = e.status == enDBEndret.DBErNyest || e.status == enDBEndret.NyFinnesOgsåIDB;
                // Cell values must follow the column order set in InitializeComponent.
                dgv.Rows.Add(
                    nr.ToString(),
                    b.adresse,
                    konflikt ? BEHOLD : OVERSKRIV,
                    StatusTekst(e.status),
                    e.EndretAv,
                    e.EndretDen < DateTime.MaxValue ? e.EndretDen.ToString("yyyy-MM-dd HH:mm:ss") : "",
                    b.endretDen.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            // Columns are sized only after all rows are added, so each column fits its widest
            // cell.
            dgv.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        /// <summary>
        /// Valgt operasjon for hver bygning, i samme rekkefølge som Modified i SetData
        /// </summary>
        public List<enDBop> GetData()
        {
            List<enDBop> ops = new List<enDBop>();
            // Assumes the grid still has exactly one row per entry in modified.
            for (int i = 0; i < modified.Count; i++)
                ops.Add((string)dgv.Rows[i].Cells["valg"].Value == BEHOLD ? enDBop.BeholdIDB : enDBop.OverskrivIDB);
            return ops;
        }

        private static string StatusTekst(enDBEndret status)
        {
            switch (status)
            {
                case enDBEndret.DBErNyest: return "Endret i databasen etter at den ble hentet";
                case enDBEndret.RAMErNyest: return "Endret bare i minnet";
                case enDBEndret.NyFantesIkkeIDB: return "Ny, finnes ikke i databasen";
                case enDBEndret.NyFinnesOgsåIDB: return "Ny, men nummeret finnes i databasen";
                default: return "Ukjent";
            }
        }

        private void dgv_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Commits the pending combo change at once, so Value is current when GetData or a bulk
            // button reads it.
            if (dgv.IsCurrentCellDirty)
                dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void cmdAlleOverskriv_Click(object sender, EventArgs e)
        {
            // Any open cell edit is ended first, so the cell being edited also gets the new value.
            dgv.EndEdit();
            foreach (DataGridViewRow row in dgv.Rows)
                row.Cells["valg"].Value = OVERSKRIV;
        }

        private void cmdAlleBehold_Click(object sender, EventArgs e)
        {
            dgv.EndEdit();
            foreach (DataGridViewRow row in dgv.Rows)
                row.Cells["valg"].Value = BEHOLD;
        }
    }
}
