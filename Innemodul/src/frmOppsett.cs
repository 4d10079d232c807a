/*
 * Edits the path for each key in Oppsett.KatKeys, one label, text box and usually a browse button
 * per row, laid out when the form is built. SetData fills the boxes from oppsett.GetPath. After
 * OK, GetData compares the trimmed text with GetPath again and writes only changed entries into
 * oppsett.paths, returning their keys. The stier dictionary links each key to its box for all
 * three steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Innemodul
{
    /// <summary>
    /// Dialog for katalogoppsettet: én linje per nøkkel i Oppsett.KatKeys.
    /// SetData før visning, GetData etter OK gir nøklene som er endret.
    /// </summary>
    public class frmOppsett : Form
    {
        /// <summary>
        /// Key to text box. Each browse button carries its key in Tag to find its box here.
        /// </summary>
        private Dictionary<string, TextBox> stier = new Dictionary<string, TextBox>();
        private Button cmdOK;
        private Button cmdAvbryt;

        public frmOppsett()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ledetekst for hver katalognøkkel; ukjente nøkler vises med nøkkelnavnet
        /// </summary>
        private static string Ledetekst(string key)
        {
            switch (key)
            {
                case "Konfig": return "Konfigurasjon (konfig.dat):";
                case "Konstruk": return "Konstruksjoner (konstruk.dat):";
                case "Spekter": return "Brukerdefinerte spekter (spekter.txt):";
                case "Elemkat": return "Elementkategorier (elementkategorier.txt):";
                case "Byggtype": return "Bygningstyper (byggtyper.txt):";
                case "Kommune": return "Kommuner (kommuner.txt):";
                case "Kilderef": return "Kildereferanser:";
                case "Hjelp": return "Hjelpefiler:";
                case "Matrikkel": return "Matrikkel (oppkoblingsstreng):";
                default: return key + ":";
            }
        }

        /// <summary>
        /// The height is 12 at the top, 28 per key and 45 for the buttons; nine keys, for example,
        /// give 12 + 252 + 45 = 309.
        /// </summary>
        private void InitializeComponent()
        {
            int y = 12;
            SuspendLayout();
            ClientSize = new Size(680, 12 + Oppsett.KatKeys.Length * 28 + 45);

            foreach (string key in Oppsett.KatKeys)
            {
                Label lbl = new Label();
                lbl.Location = new Point(12, y + 3);
                lbl.Size = new Size(260, 20);
                lbl.Text = Ledetekst(key);

                TextBox txt = new TextBox();
                txt.Location = new Point(275, y);
                txt.Size = new Size(ClientSize.Width - 275 - 45, 20);
                txt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                stier.Add(key, txt);
                Controls.Add(lbl);
                Controls.Add(txt);

                // The Matrikkel entry is a connection string, not a folder, so it has no browse
                // button.
                if (key != "Matrikkel")
                {
                    Button cmd = new Button();
                    cmd.Location = new Point(ClientSize.Width - 40, y - 1);
                    cmd.Size = new Size(28, 22);
                    cmd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                    cmd.Text = "...";
                    cmd.Tag = key;
                    cmd.Click += cmdBla_Click;
                    Controls.Add(cmd);
                }
                y += 28;
            }

            cmdOK = new Button();
            cmdOK.Location = new Point(ClientSize.Width - 168, ClientSize.Height - 35);
            cmdOK.Size = new Size(75, 23);
            cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdOK.Text = "OK";
            cmdOK.DialogResult = DialogResult.OK;

            cmdAvbryt = new Button();
            cmdAvbryt.Location = new Point(ClientSize.Width - 87, ClientSize.Height - 35);
            cmdAvbryt.Size = new Size(75, 23);
            cmdAvbryt.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cmdAvbryt.Text = "Avbryt";
            cmdAvbryt.DialogResult = DialogResult.Cancel;

            Controls.Add(cmdOK);
            Controls.Add(cmdAvbryt);
            AcceptButton = cmdOK;
            CancelButton = cmdAvbryt;
            MinimumSize = new Size(500, Height);
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "frmOppsett";
            Text = "Katalogoppsett";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Fyller feltene med stiene i oppsettet
        /// </summary>
        public void SetData(Oppsett oppsett)
        {
            // This must run before the dialog is shown, since the boxes start empty.
            foreach (KeyValuePair<string, TextBox> kv in stier)
                kv.Value.Text = oppsett.GetPath(kv.Key);
        }

        /// <summary>
        /// Skriver endrede stier til oppsettet og lister nøklene som er endret
        /// </summary>
        public void GetData(Oppsett oppsett, out List<string> oppdaterte)
        {
            oppdaterte = new List<string>();
            foreach (KeyValuePair<string, TextBox> kv in stier)
            {
                string sti = kv.Value.Text.Trim();
                // Only trimmed text is compared, so added spaces alone do not count as a change.
                if (sti != oppsett.GetPath(kv.Key))
                {
                    oppsett.paths[kv.Key] = sti;
                    // SaveSettings writes only when the settings are marked as changed.
                    oppsett.OppsettEndret = true;
                    oppdaterte.Add(kv.Key);
                }
            }
        }

        private void cmdBla_Click(object sender, EventArgs e)
        {
            // The key stored in Tag at layout time selects the text box this button fills.
            TextBox txt = stier[(string)((Button)sender).Tag];
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.Description = "Velg katalog for " + Ledetekst((string)((Button)sender).Tag).TrimEnd(':');
                // The folder dialog opens at the path already in the box.
                dlg.SelectedPath = txt.Text.Trim();
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    txt.Text = dlg.SelectedPath;
            }
        }
    }
}
