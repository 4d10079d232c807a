using System;
using System.Drawing;
using System.Windows.Forms;

namespace Innemodul
{
    /// <summary>
    /// Dialog ved fletting av bygninger der autogenererte romsituasjoner med ulik opprinnelse
    /// møtes: brukeren velger flettemetode (A, B eller Z) og om nærmeste fasadepunkt skal finnes.
    /// SetData før visning, GetData etter OK.
    /// </summary>
    public class frmVelgFlettingDetaljer : Form
    {
        private Label lblInfo;
        private GroupBox grpMetode;
        private RadioButton radA;
        private RadioButton radB;
        private RadioButton radZ;
        private CheckBox chkBestFP;
        private Button cmdOK;
        private Button cmdAvbryt;

        public frmVelgFlettingDetaljer()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblInfo = new Label();
            grpMetode = new GroupBox();
            radA = new RadioButton();
            radB = new RadioButton();
            radZ = new RadioButton();
            chkBestFP = new CheckBox();
            cmdOK = new Button();
            cmdAvbryt = new Button();
            SuspendLayout();

            lblInfo.Location = new Point(12, 9);
            lblInfo.Size = new Size(396, 70);
            lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            grpMetode.Location = new Point(12, 84);
            grpMetode.Size = new Size(396, 94);
            grpMetode.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            grpMetode.Text = "Flettemetode";
            radA.Location = new Point(12, 20);
            radA.AutoSize = true;
            radA.Text = "Metode A";
            radA.Tag = "A";
            radB.Location = new Point(12, 44);
            radB.AutoSize = true;
            radB.Text = "Metode B";
            radB.Tag = "B";
            radZ.Location = new Point(12, 68);
            radZ.AutoSize = true;
            radZ.Text = "Metode Z";
            radZ.Tag = "Z";
            grpMetode.Controls.AddRange(new Control[] { radA, radB, radZ });

            chkBestFP.Location = new Point(12, 186);
            chkBestFP.AutoSize = true;
            chkBestFP.Text = "Finn nærmeste fasadepunkt";

            cmdOK.Location = new Point(252, 216);
            cmdOK.Size = new Size(75, 23);
            cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdOK.Text = "OK";
            cmdOK.DialogResult = DialogResult.OK;
            cmdAvbryt.Location = new Point(333, 216);
            cmdAvbryt.Size = new Size(75, 23);
            cmdAvbryt.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdAvbryt.Text = "Avbryt";
            cmdAvbryt.DialogResult = DialogResult.Cancel;

            AcceptButton = cmdOK;
            CancelButton = cmdAvbryt;
            ClientSize = new Size(420, 251);
            Controls.AddRange(new Control[] { lblInfo, grpMetode, chkBestFP, cmdOK, cmdAvbryt });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Name = "frmVelgFlettingDetaljer";
            Text = "Fletting av romsituasjoner";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Setter tekstene og forvalgt metode
        /// </summary>
        /// <param name="FlSrc">Hvor de innleste bygningene kommer fra, f.eks. "fra fil"</param>
        /// <param name="FlDest">Hvor de flettes inn, f.eks. "i minnet"</param>
        /// <param name="opprn">Opprinnelse for romsituasjonene i bygningene det flettes inn i</param>
        /// <param name="opprnSkygge">Opprinnelse for romsituasjonene i de innleste bygningene</param>
        /// <param name="antall">Antall par av romsituasjoner med disse opprinnelsene</param>
        /// <param name="Method">Forvalgt metode ("A", "B" eller "Z")</param>
        /// <param name="BestFP">Forvalg for å finne nærmeste fasadepunkt</param>
        public void SetData(string FlSrc, string FlDest, string opprn, string opprnSkygge, int antall, string Method, bool BestFP)
        {
            // An empty origin is shown as "(ukjent)".
            lblInfo.Text = "Autogenererte romsituasjoner med opprinnelse '" + (opprnSkygge.Length > 0 ? opprnSkygge : "(ukjent)") +
                "' " + FlSrc + " skal flettes med romsituasjoner med opprinnelse '" + (opprn.Length > 0 ? opprn : "(ukjent)") +
                "' " + FlDest + " (" + antall.ToString() + " romsituasjoner).\n\nVelg flettemetode:";
            radA.Checked = Method == "A";
            radB.Checked = Method == "B";
            radZ.Checked = Method != "A" && Method != "B";
            chkBestFP.Checked = BestFP;
        }

        /// <summary>
        /// Valgt metode og valg for nærmeste fasadepunkt
        /// </summary>
        public void GetData(ref string Method, ref bool BestFP)
        {
            if (radA.Checked) Method = "A";
            else if (radB.Checked) Method = "B";
            else Method = "Z";
            BestFP = chkBestFP.Checked;
        }
    }
}
