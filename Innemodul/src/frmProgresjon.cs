using System;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;

namespace Innemodul
{
    /// <summary>
    /// Vindu som viser progresjonsmeldingene fra Innemodulen (import, database, beregning, ...)
    /// </summary>
    public class frmProgresjon : Form
    {
        private clsSignal InModSignal;
        private ListView lstProgresjon;

        /// <summary>
        /// Høyst så mange meldinger vises, som i modulens egen kø (clsInMod.Progresses)
        /// </summary>
        private const int MAKSANTALL = 1000;

        public frmProgresjon(clsSignal s)
        {
            InitializeComponent();
            InModSignal = s;
            ApplySettings();
        }

        private void InitializeComponent()
        {
            lstProgresjon = new ListView();
            SuspendLayout();

            lstProgresjon.Dock = DockStyle.Fill;
            lstProgresjon.View = View.Details;
            lstProgresjon.FullRowSelect = true;
            lstProgresjon.GridLines = true;
            lstProgresjon.HideSelection = false;
            lstProgresjon.Columns.Add("Tid", 130);
            lstProgresjon.Columns.Add("Prosess", 130);
            lstProgresjon.Columns.Add("Beskrivelse", 330);
            lstProgresjon.Columns.Add("Ferdig", 55, HorizontalAlignment.Right);
            lstProgresjon.Columns.Add("Tid igjen", 70, HorizontalAlignment.Right);

            ClientSize = new Size(600, 250);
            Controls.Add(lstProgresjon);
            Name = "frmProgresjon";
            Text = "Progresjon";
            ShowIcon = false;
            Move += frmProgresjon_Move;
            Resize += frmProgresjon_Resize;
            ResumeLayout(false);
        }

        /// <summary>
        /// Legger en ny progresjonsmelding nederst i lista. Kalles også fra meldingstimeren i
        /// clsInMod, som går i en annen tråd; da sendes meldingen over til vinduets egen tråd.
        /// </summary>
        public void SetNewInfo(typProgress prog)
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                // The window may be closing on its own thread meanwhile; the message then stays
                // only in clsInMod.Progresses.
                try { BeginInvoke(new Action<typProgress>(SetNewInfo), prog); }
                catch (InvalidOperationException) { }
                return;
            }

            // A negative percentage means that no share is known, and a zero time left is not
            // shown.
            ListViewItem itm = new ListViewItem(prog.MeldingsTid.ToString("yyyy-MM-dd HH:mm:ss"));
            itm.SubItems.Add(prog.Prosess);
            itm.SubItems.Add(prog.Beskrivelse);
            itm.SubItems.Add(prog.ProsentFerdig >= 0 ? prog.ProsentFerdig.ToString("0") + " %" : "");
            itm.SubItems.Add(prog.TidIgjen > TimeSpan.Zero ? prog.TidIgjen.ToString(@"hh\:mm\:ss") : "");

            lstProgresjon.BeginUpdate();
            lstProgresjon.Items.Add(itm);
            while (lstProgresjon.Items.Count > MAKSANTALL)
                lstProgresjon.Items.RemoveAt(0);
            lstProgresjon.EndUpdate();
            itm.EnsureVisible();
        }

        /// <summary>
        /// Setter posisjon, størrelse og tilstand fra brukerinnstillingene
        /// </summary>
        public void ApplySettings()
        {
            Oppsett oppsett = InModSignal.InModKonfig.oppsett;
            CU.SetFormPositionFromSettings("progresjon", this, oppsett, 0, 260, true, 600, 250);
        }

        private void frmProgresjon_Move(object sender, EventArgs e)
        {
            // Move fires inside InitializeComponent, before the signal is set.
            if (InModSignal == null)
                return;
            Oppsett innOppsett = InModSignal.InModKonfig.oppsett;
            if (WindowState == FormWindowState.Normal)
            {
                innOppsett.AddSetting("progresjon", "posx", Left);
                innOppsett.AddSetting("progresjon", "posy", Top);
                innOppsett.AddSetting("progresjon", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
                innOppsett.AddSetting("progresjon", "state", -1);
            else if (WindowState == FormWindowState.Maximized)
                innOppsett.AddSetting("progresjon", "state", 1);
        }

        private void frmProgresjon_Resize(object sender, EventArgs e)
        {
            if (InModSignal == null)
                return;
            Oppsett innOppsett = InModSignal.InModKonfig.oppsett;
            if (WindowState == FormWindowState.Normal)
            {
                innOppsett.AddSetting("progresjon", "sizex", Width);
                innOppsett.AddSetting("progresjon", "sizey", Height);
                innOppsett.AddSetting("progresjon", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
                innOppsett.AddSetting("progresjon", "state", -1);
            else if (WindowState == FormWindowState.Maximized)
                innOppsett.AddSetting("progresjon", "state", 1);
        }
    }
}
