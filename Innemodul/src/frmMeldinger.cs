using System;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;

namespace Innemodul
{
    /// <summary>
    /// Vindu som viser feil og merknader fra Innemodulen, eldste øverst
    /// </summary>
    public class frmMeldinger : Form
    {
        private clsSignal InModSignal;
        private ListView lstMeldinger;

        /// <summary>
        /// Høyst så mange meldinger vises, som i modulens egen kø (clsInMod.Errors)
        /// </summary>
        private const int MAKSANTALL = 1000;

        public frmMeldinger(clsSignal s)
        {
            InitializeComponent();
            InModSignal = s;
            ApplySettings();
        }

        private void InitializeComponent()
        {
            lstMeldinger = new ListView();
            SuspendLayout();

            lstMeldinger.Dock = DockStyle.Fill;
            lstMeldinger.View = View.Details;
            lstMeldinger.FullRowSelect = true;
            lstMeldinger.GridLines = true;
            lstMeldinger.HideSelection = false;
            lstMeldinger.ShowItemToolTips = true;
            lstMeldinger.Columns.Add("Tid", 130);
            lstMeldinger.Columns.Add("Modul", 90);
            lstMeldinger.Columns.Add("Funksjon", 110);
            lstMeldinger.Columns.Add("Kode", 45);
            lstMeldinger.Columns.Add("Melding", 400);

            ClientSize = new Size(600, 250);
            Controls.Add(lstMeldinger);
            Name = "frmMeldinger";
            Text = "Feil og merknader";
            ShowIcon = false;
            Move += frmMeldinger_Move;
            Resize += frmMeldinger_Resize;
            ResumeLayout(false);
        }

        /// <summary>
        /// Legger en ny melding nederst i lista. Kalles også fra meldingstimeren i clsInMod, som
        /// går i en annen tråd; da sendes meldingen over til vinduets egen tråd.
        /// </summary>
        public void SetNewInfo(typError err)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                // The window may be closing on its own thread meanwhile; the message then stays
                // only in clsInMod.Errors.
                try { BeginInvoke(new Action<typError>(SetNewInfo), err); }
                catch (InvalidOperationException) { }
                return;
            }

            // The exception text, when there is one, follows the message in the same cell.
            string melding = err.ErrMsg;
            if (!string.IsNullOrEmpty(err.ExMsg))
                melding += " (" + err.ExMsg + ")";
            ListViewItem itm = new ListViewItem(err.Tid.ToString("yyyy-MM-dd HH:mm:ss"));
            itm.SubItems.Add(err.Modul);
            itm.SubItems.Add(err.Funksjon);
            itm.SubItems.Add(err.Kode != 0 ? err.Kode.ToString() : "");
            itm.SubItems.Add(melding);
            itm.ToolTipText = CU.FormatErrorString(err, true);

            lstMeldinger.BeginUpdate();
            lstMeldinger.Items.Add(itm);
            while (lstMeldinger.Items.Count > MAKSANTALL)
                lstMeldinger.Items.RemoveAt(0);
            lstMeldinger.EndUpdate();
            itm.EnsureVisible();
        }

        /// <summary>
        /// Setter posisjon, størrelse og tilstand fra brukerinnstillingene
        /// </summary>
        public void ApplySettings()
        {
            Oppsett oppsett = InModSignal.InModKonfig.oppsett;
            CU.SetFormPositionFromSettings("meldinger", this, oppsett, 0, 0, true, 600, 250);
        }

        private void frmMeldinger_Move(object sender, EventArgs e)
        {
            // Move fires inside InitializeComponent, before the signal is set.
            if (InModSignal == null)
                return;
            Oppsett innOppsett = InModSignal.InModKonfig.oppsett;
            if (WindowState == FormWindowState.Normal)
            {
                innOppsett.AddSetting("meldinger", "posx", Left);
                innOppsett.AddSetting("meldinger", "posy", Top);
                innOppsett.AddSetting("meldinger", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
                innOppsett.AddSetting("meldinger", "state", -1);
            else if (WindowState == FormWindowState.Maximized)
                innOppsett.AddSetting("meldinger", "state", 1);
        }

        private void frmMeldinger_Resize(object sender, EventArgs e)
        {
            if (InModSignal == null)
                return;
            Oppsett innOppsett = InModSignal.InModKonfig.oppsett;
            if (WindowState == FormWindowState.Normal)
            {
                innOppsett.AddSetting("meldinger", "sizex", Width);
                innOppsett.AddSetting("meldinger", "sizey", Height);
                innOppsett.AddSetting("meldinger", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
                innOppsett.AddSetting("meldinger", "state", -1);
            else if (WindowState == FormWindowState.Maximized)
                innOppsett.AddSetting("meldinger", "state", 1);
        }
    }
}
