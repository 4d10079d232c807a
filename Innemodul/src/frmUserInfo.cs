/*
 * Collects a name, user ID and password in a fixed-size dialog. SetData copies a BrukerInf's
 * fields into the text boxes, and GetData writes the name and ID back trimmed and the password
 * unchanged. The OK button stays enabled only while the name has non-blank text;
 * txtNavn_TextChanged keeps this rule and is also called from SetData.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Innemodul
{
    /// <summary>
    /// Dialog for brukeropplysningene (navn, brukerID og passord) ved oppstart.
    /// SetData før visning, GetData etter OK.
    /// </summary>
    public class frmUserInfo : Form
    {
        private Label lblInfo;
        private Label lblNavn;
        private Label lblBrukerID;
        private Label lblPassord;
        private TextBox txtNavn;
        private TextBox txtBrukerID;
        private TextBox txtPassord;
        private Button cmdOK;
        private Button cmdAvbryt;

        public frmUserInfo()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblInfo = new Label();
            lblNavn = new Label();
            lblBrukerID = new Label();
            lblPassord = new Label();
            txtNavn = new TextBox();
            txtBrukerID = new TextBox();
            txtPassord = new TextBox();
            cmdOK = new Button();
            cmdAvbryt = new Button();
            SuspendLayout();

            lblInfo.Location = new Point(12, 9);
            lblInfo.Size = new Size(336, 30);
            lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblInfo.Text = "Oppgi brukeropplysninger:";

            lblNavn.Location = new Point(12, 48);
            lblNavn.AutoSize = true;
            lblNavn.Text = "Navn:";
            txtNavn.Location = new Point(100, 45);
            txtNavn.Size = new Size(248, 20);
            txtNavn.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtNavn.TextChanged += txtNavn_TextChanged;

            lblBrukerID.Location = new Point(12, 76);
            lblBrukerID.AutoSize = true;
            lblBrukerID.Text = "BrukerID:";
            txtBrukerID.Location = new Point(100, 73);
            txtBrukerID.Size = new Size(248, 20);
            txtBrukerID.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            lblPassord.Location = new Point(12, 104);
            lblPassord.AutoSize = true;
            lblPassord.Text = "Passord:";
            txtPassord.Location = new Point(100, 101);
            txtPassord.Size = new Size(248, 20);
            txtPassord.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtPassord.UseSystemPasswordChar = true;

            cmdOK.Location = new Point(192, 136);
            cmdOK.Size = new Size(75, 23);
            cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdOK.Text = "OK";
            cmdOK.DialogResult = DialogResult.OK;

            cmdAvbryt.Location = new Point(273, 136);
            cmdAvbryt.Size = new Size(75, 23);
            cmdAvbryt.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdAvbryt.Text = "Avbryt";
            cmdAvbryt.DialogResult = DialogResult.Cancel;

            AcceptButton = cmdOK;
            CancelButton = cmdAvbryt;
            ClientSize = new Size(360, 171);
            Controls.AddRange(new Control[] { lblInfo, lblNavn, txtNavn, lblBrukerID, txtBrukerID, lblPassord, txtPassord, cmdOK, cmdAvbryt });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = true;
            StartPosition = FormStartPosition.CenterScreen;
            Name = "frmUserInfo";
            Text = "Brukeropplysninger";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Fyller feltene fra brukeropplysningene
        /// </summary>
        public void SetData(BrukerInf bruker)
        {
            txtNavn.Text = bruker.navn;
            txtBrukerID.Text = bruker.userId;
            txtPassord.Text = bruker.password;
            // Assigning an unchanged Text raises no TextChanged, so an empty name would leave OK
            // enabled without this direct call.
            txtNavn_TextChanged(null, null);
        }

        /// <summary>
        /// Skriver feltene tilbake til brukeropplysningene
        /// </summary>
        public void GetData(BrukerInf bruker)
        {
            // OK is only enabled with a name, so the setter's check for an empty name holds.
            bruker.navn = txtNavn.Text.Trim();
            bruker.userId = txtBrukerID.Text.Trim();
            // Not trimmed, so leading and trailing spaces stay part of the password.
            bruker.password = txtPassord.Text;
        }

        private void txtNavn_TextChanged(object sender, EventArgs e)
        {
            // A name of only spaces, such as "  ", trims to length 0 and disables OK.
            cmdOK.Enabled = txtNavn.Text.Trim().Length > 0;
        }
    }
}
