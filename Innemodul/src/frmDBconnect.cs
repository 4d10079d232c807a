/*
 * Shows and edits a database connection setup. SetData copies the fields of a DBInf into the
 * controls, the user picks a connection type, and GetData writes the values back into a DBInf. A
 * list position maps to an enum value through the parallel arrays Typer and TypeTekster.
 * EnableControls enables only the group box that fits the chosen type, or none in read-only mode;
 * it runs after SetData and on every change of type. The browse button opens a file picker that
 * starts from the current file path or from the directory given to SetData.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Innemodul
{
    /// <summary>
    /// Dialog for å se og/eller endre oppkoblingen til databasen: tilkoblingstype, databasefil,
    /// tilkoblingsstreng eller server (adresse, port, bruker og passord).
    /// SetData før visning, GetData etter OK.
    /// </summary>
    public class frmDBconnect : Form
    {
        /// <summary>
        /// Tilkoblingstypene i valglista, i samme rekkefølge som tekstene i TypeTekster
        /// </summary>
        private static readonly enDBConntype[] Typer = {
            enDBConntype.SQLite, enDBConntype.Access, enDBConntype.Connect,
            enDBConntype.ADOdotNET, enDBConntype.OracleDB, enDBConntype.OraOleDb };
        /// <summary>
        /// Must keep the same length and order as Typer: list item i stands for Typer[i].
        /// </summary>
        private static readonly string[] TypeTekster = {
            "SQLite-databasefil", "Access-databasefil (bare Windows)", "Tilkoblingsstreng (ODBC/OLE DB)",
            "Tilkoblingsstreng (ADO.NET)", "Oracle-server (ODP.NET)", "Oracle-server (OraOLEDB)" };

        /// <summary>
        /// Fixed by the constructor; katalog and filterIndeks are set by SetData and read only by
        /// cmdBla_Click.
        /// </summary>
        private bool skrivebeskyttet;
        private string katalog = "";
        private int filterIndeks = 0;

        private Label lblType;
        private ComboBox cmbType;
        private GroupBox grpFil;
        private TextBox txtFil;
        private Button cmdBla;
        private GroupBox grpStreng;
        private TextBox txtStreng;
        private GroupBox grpServer;
        private Label lblAdresse;
        private TextBox txtAdresse;
        private Label lblPort;
        private NumericUpDown numPort;
        private Label lblBruker;
        private TextBox txtBruker;
        private Label lblPassord;
        private TextBox txtPassord;
        private CheckBox chkPassord;
        private Button cmdOK;
        private Button cmdAvbryt;

        /// <summary>
        /// Lager dialogen
        /// </summary>
        /// <param name="product">Programnavnet, vises i tittelen</param>
        /// <param name="ikon">Vinduets ikon (kan være null)</param>
        /// <param name="skrivebeskyttet">true: innstillingene vises bare, og kan ikke endres</param>
        public frmDBconnect(string product, Icon ikon, bool skrivebeskyttet)
        {
            InitializeComponent();
            Text = product + " - oppkobling til database";
            if (ikon != null)
                Icon = ikon;
            else
                ShowIcon = false;
            // Must be set before SelectedIndex below, because that assignment raises
            // SelectedIndexChanged, and EnableControls reads this flag.
            this.skrivebeskyttet = skrivebeskyttet;
            foreach (string s in TypeTekster)
                cmbType.Items.Add(s);
            cmbType.SelectedIndex = 0;
        }

        private void InitializeComponent()
        {
            lblType = new Label();
            cmbType = new ComboBox();
            grpFil = new GroupBox();
            txtFil = new TextBox();
            cmdBla = new Button();
            grpStreng = new GroupBox();
            txtStreng = new TextBox();
            grpServer = new GroupBox();
            lblAdresse = new Label();
            txtAdresse = new TextBox();
            lblPort = new Label();
            numPort = new NumericUpDown();
            lblBruker = new Label();
            txtBruker = new TextBox();
            lblPassord = new Label();
            txtPassord = new TextBox();
            chkPassord = new CheckBox();
            cmdOK = new Button();
            cmdAvbryt = new Button();
            SuspendLayout();

            AnchorStyles topLR = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            lblType.Location = new Point(12, 15);
            lblType.AutoSize = true;
            lblType.Text = "Tilkoblingstype:";
            cmbType.Location = new Point(110, 12);
            cmbType.Size = new Size(338, 21);
            cmbType.Anchor = topLR;
            cmbType.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbType.SelectedIndexChanged += cmbType_SelectedIndexChanged;

            // Databasefil
            grpFil.Location = new Point(12, 42);
            grpFil.Size = new Size(436, 50);
            grpFil.Anchor = topLR;
            grpFil.Text = "Databasefil";
            txtFil.Location = new Point(10, 19);
            txtFil.Size = new Size(382, 20);
            txtFil.Anchor = topLR;
            cmdBla.Location = new Point(398, 18);
            cmdBla.Size = new Size(28, 22);
            cmdBla.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            cmdBla.Text = "...";
            cmdBla.Click += cmdBla_Click;
            grpFil.Controls.Add(txtFil);
            grpFil.Controls.Add(cmdBla);

            // Tilkoblingsstreng
            grpStreng.Location = new Point(12, 98);
            grpStreng.Size = new Size(436, 70);
            grpStreng.Anchor = topLR;
            grpStreng.Text = "Tilkoblingsstreng";
            txtStreng.Location = new Point(10, 19);
            txtStreng.Size = new Size(416, 42);
            txtStreng.Anchor = topLR;
            txtStreng.Multiline = true;
            txtStreng.ScrollBars = ScrollBars.Vertical;
            grpStreng.Controls.Add(txtStreng);

            // Server
            grpServer.Location = new Point(12, 174);
            grpServer.Size = new Size(436, 102);
            grpServer.Anchor = topLR;
            grpServer.Text = "Databaseserver";
            lblAdresse.Location = new Point(10, 22);
            lblAdresse.AutoSize = true;
            lblAdresse.Text = "Adresse:";
            txtAdresse.Location = new Point(75, 19);
            txtAdresse.Size = new Size(220, 20);
            txtAdresse.Anchor = topLR;
            lblPort.Location = new Point(305, 22);
            lblPort.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblPort.AutoSize = true;
            lblPort.Text = "Port:";
            numPort.Location = new Point(346, 19);
            numPort.Size = new Size(80, 20);
            numPort.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            numPort.Minimum = 0;
            numPort.Maximum = 65535;
            lblBruker.Location = new Point(10, 48);
            lblBruker.AutoSize = true;
            lblBruker.Text = "BrukerID:";
            txtBruker.Location = new Point(75, 45);
            txtBruker.Size = new Size(140, 20);
            lblPassord.Location = new Point(225, 48);
            lblPassord.AutoSize = true;
            lblPassord.Text = "Passord:";
            txtPassord.Location = new Point(286, 45);
            txtPassord.Size = new Size(140, 20);
            txtPassord.UseSystemPasswordChar = true;
            chkPassord.Location = new Point(75, 72);
            chkPassord.AutoSize = true;
            chkPassord.Text = "Passord kreves ved oppkobling";
            grpServer.Controls.AddRange(new Control[] { lblAdresse, txtAdresse, lblPort, numPort, lblBruker, txtBruker, lblPassord, txtPassord, chkPassord });

            cmdOK.Location = new Point(292, 288);
            cmdOK.Size = new Size(75, 23);
            cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdOK.Text = "OK";
            cmdOK.DialogResult = DialogResult.OK;
            cmdAvbryt.Location = new Point(373, 288);
            cmdAvbryt.Size = new Size(75, 23);
            cmdAvbryt.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdAvbryt.Text = "Avbryt";
            cmdAvbryt.DialogResult = DialogResult.Cancel;

            AcceptButton = cmdOK;
            CancelButton = cmdAvbryt;
            ClientSize = new Size(460, 323);
            Controls.AddRange(new Control[] { lblType, cmbType, grpFil, grpStreng, grpServer, cmdOK, cmdAvbryt });
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimumSize = new Size(420, 360);
            MaximumSize = new Size(2000, 360);
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Name = "frmDBconnect";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Fyller dialogen fra databaseoppsettet
        /// </summary>
        /// <param name="dbinfo">Databaseoppsettet som vises</param>
        /// <param name="katalog">Startkatalog for filvalget når ingen fil er angitt ("" gir standard)</param>
        /// <param name="filterIndeks">Filtervalg (1, 2, ...) i filvalget; 0 velger etter tilkoblingstypen</param>
        public void SetData(DBInf dbinfo, string katalog, int filterIndeks)
        {
            this.katalog = katalog == null ? "" : katalog;
            this.filterIndeks = filterIndeks;

            // A type that is not in Typer falls back to index 0, so GetData then returns SQLite.
            int idx = Array.IndexOf(Typer, dbinfo.connType);
            cmbType.SelectedIndex = idx >= 0 ? idx : 0;
            txtFil.Text = dbinfo.filename;
            txtStreng.Text = dbinfo.connString;
            txtAdresse.Text = dbinfo.IPAdresse;
            // NumericUpDown.Value throws outside Minimum..Maximum, so the port is clamped to
            // 0..65535 first: -1 becomes 0 and 70000 becomes 65535.
            numPort.Value = Math.Max(numPort.Minimum, Math.Min(numPort.Maximum, dbinfo.portNo));
            txtBruker.Text = dbinfo.userId;
            txtPassord.Text = dbinfo.password;
            chkPassord.Checked = dbinfo.passRequired;
            EnableControls();
        }

        /// <summary>
        /// Skriver dialogens verdier tilbake til databaseoppsettet
        /// </summary>
        public void GetData(DBInf dbinfo)
        {
            // Every field is written whatever the type, so values in disabled groups are kept as
            // well.
            dbinfo.connType = Typer[cmbType.SelectedIndex];
            dbinfo.filename = txtFil.Text.Trim();
            dbinfo.connString = txtStreng.Text.Trim();
            dbinfo.IPAdresse = txtAdresse.Text.Trim();
            dbinfo.portNo = (int)numPort.Value;
            dbinfo.userId = txtBruker.Text.Trim();
            // The password is not trimmed, so leading and trailing spaces stay part of it.
            dbinfo.password = txtPassord.Text;
            dbinfo.passRequired = chkPassord.Checked;
        }

        /// <summary>
        /// Bare feltene for valgt tilkoblingstype kan endres (ingen når dialogen er skrivebeskyttet)
        /// </summary>
        private void EnableControls()
        {
            // SelectedIndex is valid here, since the constructor fills the list and selects index
            // 0. SQLite and Access use the file group, Connect and ADOdotNET the string group, and
            // the two Oracle types the server group.
            enDBConntype t = Typer[cmbType.SelectedIndex];
            bool fil = t == enDBConntype.SQLite || t == enDBConntype.Access;
            bool streng = t == enDBConntype.Connect || t == enDBConntype.ADOdotNET;
            bool server = t == enDBConntype.OracleDB || t == enDBConntype.OraOleDb;
            cmbType.Enabled = !skrivebeskyttet;
            grpFil.Enabled = fil && !skrivebeskyttet;
            grpStreng.Enabled = streng && !skrivebeskyttet;
            grpServer.Enabled = server && !skrivebeskyttet;
        }

        private void cmbType_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableControls();
        }

        private void cmdBla_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = "Velg databasefil";
                dlg.Filter = "SQLite-database (*.sqlite;*.db;*.db3)|*.sqlite;*.db;*.db3|Access-database (*.mdb;*.accdb)|*.mdb;*.accdb|Alle filer (*.*)|*.*";
                // FilterIndex is 1-based. A positive filterIndeks wins: 3 gives "Alle filer". With
                // 0, Access gives 2 and every other type gives 1.
                dlg.FilterIndex = filterIndeks > 0 ? filterIndeks : (Typer[cmbType.SelectedIndex] == enDBConntype.Access ? 2 : 1);
                // A file that does not exist yet may be named: the connection then creates it.
                dlg.CheckFileExists = false;
                string fil = txtFil.Text.Trim();
                if (fil.Length > 0)
                {
                    // An existing path is split, so the picker opens in its directory with its
                    // name filled in.
                    dlg.FileName = Path.GetFileName(fil);
                    dlg.InitialDirectory = Path.GetDirectoryName(fil);
                }
                else if (katalog.Length > 0)
                    dlg.InitialDirectory = katalog;
                // On cancel the text box keeps its old value.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    txtFil.Text = dlg.FileName;
            }
        }
    }
}
