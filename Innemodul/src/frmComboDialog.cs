using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Innemodul
{
    /// <summary>
    /// Enkel dialog der brukeren velger én verdi fra en liste (nedtrekksliste).
    /// SetData før visning, GetData etter OK.
    /// </summary>
    public class frmComboDialog : Form
    {
        private bool påkrevd = false;

        private Label lblLedetekst;
        private ComboBox cmbValg;
        private Label lblMerknad;
        private Button cmdOK;
        private Button cmdAvbryt;

        /// <summary>
        /// Lager dialogen
        /// </summary>
        /// <param name="owner">Vinduet dialogen sentreres over (null: midt på skjermen)</param>
        /// <param name="tittel">Vindustittel</param>
        /// <param name="ledetekst">Teksten over valglista</param>
        /// <param name="merknad">Tilleggstekst under valglista ("" viser ingen)</param>
        /// <param name="valg">Verdiene brukeren kan velge mellom</param>
        /// <param name="redigerbar">true: brukeren kan også skrive inn en verdi som ikke er i lista</param>
        /// <param name="okTekst">Teksten på OK-knappen</param>
        /// <param name="avbrytTekst">Teksten på Avbryt-knappen</param>
        public frmComboDialog(Form owner, string tittel, string ledetekst, string merknad, List<string> valg, bool redigerbar, string okTekst, string avbrytTekst)
        {
            InitializeComponent();
            if (owner != null)
            {
                Owner = owner;
                StartPosition = FormStartPosition.CenterParent;
            }
            Text = tittel;
            lblLedetekst.Text = ledetekst;
            lblMerknad.Text = merknad;
            // Without a note its line is taken out of the dialog; the buttons follow the bottom
            // edge.
            if (string.IsNullOrEmpty(merknad))
            {
                lblMerknad.Visible = false;
                ClientSize = new Size(ClientSize.Width, ClientSize.Height - 30);
            }
            cmbValg.DropDownStyle = redigerbar ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            foreach (string s in valg)
                cmbValg.Items.Add(s);
            cmdOK.Text = okTekst;
            cmdAvbryt.Text = avbrytTekst;
        }

        private void InitializeComponent()
        {
            lblLedetekst = new Label();
            cmbValg = new ComboBox();
            lblMerknad = new Label();
            cmdOK = new Button();
            cmdAvbryt = new Button();
            SuspendLayout();

            lblLedetekst.Location = new Point(12, 9);
            lblLedetekst.Size = new Size(336, 30);
            lblLedetekst.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            cmbValg.Location = new Point(12, 42);
            cmbValg.Size = new Size(336, 21);
            cmbValg.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cmbValg.SelectedIndexChanged += cmbValg_Changed;
            cmbValg.TextChanged += cmbValg_Changed;

            lblMerknad.Location = new Point(12, 70);
            lblMerknad.Size = new Size(336, 30);
            lblMerknad.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            cmdOK.Location = new Point(192, 108);
            cmdOK.Size = new Size(75, 23);
            cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdOK.DialogResult = DialogResult.OK;
            cmdAvbryt.Location = new Point(273, 108);
            cmdAvbryt.Size = new Size(75, 23);
            cmdAvbryt.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdAvbryt.DialogResult = DialogResult.Cancel;

            AcceptButton = cmdOK;
            CancelButton = cmdAvbryt;
            ClientSize = new Size(360, 143);
            Controls.AddRange(new Control[] { lblLedetekst, cmbValg, lblMerknad, cmdOK, cmdAvbryt });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Name = "frmComboDialog";
            ResumeLayout(false);
        }

        /// <summary>
        /// Forvelger en verdi
        /// </summary>
        /// <param name="forvalgt">Verdien som forvelges (ingen når den ikke er i lista og lista ikke er redigerbar)</param>
        /// <param name="påkrevd">true: OK kan bare velges når en verdi er valgt/angitt</param>
        public void SetData(string forvalgt, bool påkrevd)
        {
            this.påkrevd = påkrevd;
            int idx = forvalgt == null ? -1 : cmbValg.Items.IndexOf(forvalgt);
            if (idx >= 0)
                cmbValg.SelectedIndex = idx;
            else if (cmbValg.DropDownStyle == ComboBoxStyle.DropDown)
                cmbValg.Text = forvalgt;
            cmbValg_Changed(null, null);
        }

        /// <summary>
        /// Valgt (eller innskrevet) verdi; "" når ingen er valgt
        /// </summary>
        public string GetData()
        {
            return cmbValg.Text;
        }

        private void cmbValg_Changed(object sender, EventArgs e)
        {
            cmdOK.Enabled = !påkrevd || cmbValg.Text.Trim().Length > 0;
        }
    }
}
