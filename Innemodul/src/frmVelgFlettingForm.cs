using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Innemodul
{
    /// <summary>
    /// Dialog for å velge hvordan innleste data skal flettes med dataene i minnet.
    /// SetData før visning, GetData etter OK.
    /// </summary>
    public class frmVelgFlettingForm : Form
    {
        /// <summary>
        /// Flettemåtene brukeren kan velge mellom
        /// </summary>
        private static readonly enFletting[] Valg = {
            enFletting.NullstillErstatt, enFletting.Erstatt, enFletting.Oppdater, enFletting.Vask, enFletting.Tilføy };

        private List<RadioButton> knapper = new List<RadioButton>();
        private Label lblInfo;
        private Button cmdOK;
        private Button cmdAvbryt;

        public frmVelgFlettingForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblInfo = new Label();
            cmdOK = new Button();
            cmdAvbryt = new Button();
            SuspendLayout();

            lblInfo.Location = new Point(12, 9);
            lblInfo.Size = new Size(376, 32);
            lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            int y = 46;
            foreach (enFletting f in Valg)
            {
                RadioButton rad = new RadioButton();
                rad.Location = new Point(20, y);
                rad.AutoSize = true;
                rad.Text = clsInMod.enFletting2Str(f);
                rad.Tag = f;
                knapper.Add(rad);
                Controls.Add(rad);
                y += 24;
            }

            cmdOK.Location = new Point(232, y + 12);
            cmdOK.Size = new Size(75, 23);
            cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdOK.Text = "OK";
            cmdOK.DialogResult = DialogResult.OK;
            cmdAvbryt.Location = new Point(313, y + 12);
            cmdAvbryt.Size = new Size(75, 23);
            cmdAvbryt.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdAvbryt.Text = "Avbryt";
            cmdAvbryt.DialogResult = DialogResult.Cancel;

            AcceptButton = cmdOK;
            CancelButton = cmdAvbryt;
            ClientSize = new Size(400, y + 47);
            Controls.Add(lblInfo);
            Controls.Add(cmdOK);
            Controls.Add(cmdAvbryt);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Name = "frmVelgFlettingForm";
            Text = "Fletting";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Setter tekstene og forvalgt flettemåte
        /// </summary>
        /// <param name="typName">Hva som flettes, f.eks. "Bygning" eller "Konstruksjon"</param>
        /// <param name="fra">Hvor de innleste dataene kommer fra, f.eks. "fra fil"</param>
        /// <param name="til">Hvor de flettes inn, f.eks. "i minnet"</param>
        /// <param name="standard">Forvalgt flettemåte (den første når den ikke er blant valgene)</param>
        public void SetData(string typName, string fra, string til, enFletting standard)
        {
            string typ = typName.ToLower();
            Text = "Fletting av " + typ + "er";
            lblInfo.Text = "Velg hvordan " + typ + "er " + fra + " skal flettes med " + typ + "er " + til + ":";
            int idx = Array.IndexOf(Valg, standard);
            knapper[idx >= 0 ? idx : 0].Checked = true;
        }

        /// <summary>
        /// Valgt flettemåte
        /// </summary>
        public enFletting GetData()
        {
            foreach (RadioButton rad in knapper)
                if (rad.Checked)
                    return (enFletting)rad.Tag;
            return Valg[0];
        }
    }
}
