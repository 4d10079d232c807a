/*
 * Builds one radio button per entry in Valg, in order, each tagged with its enum value. Form
 * height follows the count: y starts at 34 and grows by 24, so three buttons give y = 106 and a
 * client height of 153. SetData checks the matching button, and GetData returns the checked
 * button's tag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Innemodul
{
    /// <summary>
    /// Dialog for å velge databredde, dvs. hvor mye av bygningsdataene som hentes/lagres.
    /// SetData før visning, GetData etter OK.
    /// </summary>
    public class frmVelgDatabredde : Form
    {
        /// <summary>
        /// Databreddene brukeren kan velge mellom, fra minst til mest data
        /// </summary>
        private static readonly enDatabredde[] Valg = { enDatabredde.Liste, enDatabredde.Støy, enDatabredde.Full };

        /// <summary>
        /// Kept in the same order as Valg, so an index into Valg is also an index here.
        /// </summary>
        private List<RadioButton> knapper = new List<RadioButton>();
        private Label lblInfo;
        private Button cmdOK;
        private Button cmdAvbryt;

        public frmVelgDatabredde()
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
            lblInfo.Size = new Size(276, 20);
            lblInfo.Text = "Velg hvor mye data som skal tas med:";

            int y = 34;
            foreach (enDatabredde b in Valg)
            {
                RadioButton rad = new RadioButton();
                rad.Location = new Point(20, y);
                rad.AutoSize = true;
                rad.Text = clsInMod.enBredde2Str(b);
                rad.Tag = b;
                knapper.Add(rad);
                Controls.Add(rad);
                y += 24;
            }

            cmdOK.Location = new Point(132, y + 12);
            cmdOK.Size = new Size(75, 23);
            cmdOK.Text = "OK";
            cmdOK.DialogResult = DialogResult.OK;
            cmdAvbryt.Location = new Point(213, y + 12);
            cmdAvbryt.Size = new Size(75, 23);
            cmdAvbryt.Text = "Avbryt";
            cmdAvbryt.DialogResult = DialogResult.Cancel;

            AcceptButton = cmdOK;
            CancelButton = cmdAvbryt;
            ClientSize = new Size(300, y + 47);
            Controls.Add(lblInfo);
            Controls.Add(cmdOK);
            Controls.Add(cmdAvbryt);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Name = "frmVelgDatabredde";
            Text = "Databredde";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Forvalgt databredde; er den ikke blant valgene (f.eks. SpørBruker), forvelges alle data
        /// </summary>
        public void SetData(enDatabredde bredde)
        {
            int idx = Array.IndexOf(Valg, bredde);
            // IndexOf returns -1 for a value not in Valg, so index 2 is checked.
            knapper[idx >= 0 ? idx : Valg.Length - 1].Checked = true;
        }

        /// <summary>
        /// Valgt databredde
        /// </summary>
        public enDatabredde GetData()
        {
            foreach (RadioButton rad in knapper)
                if (rad.Checked)
                    return (enDatabredde)rad.Tag;
            // Same fallback as SetData when no button is checked.
            return Valg[Valg.Length - 1];
        }
    }
}
