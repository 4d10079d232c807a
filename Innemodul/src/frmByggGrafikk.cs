/*
 * Shows and edits the pictures attached to one building as a Windows Forms window. The building's
 * bilder list feeds the picture selector, and the selected Bilde is bound to the description box,
 * the category list and the unit list. Adding, deleting or moving a picture edits bilder directly
 * and then sets grafikkComboBox.SelectedIndex, which fires EndretBilde and so OppdaterGrafikk to
 * rebind and redraw. NyBygning lets the owner swap in a new building instance, and the Move and
 * Resize handlers store the window placement that ApplySettings reads back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using CommonUtils;

namespace Innemodul
{
    /// <summary>
    /// Brukergrensesnitt for visning av forbundet grafikk i en bygning i innemodulen
    /// </summary>
    ///
    public class frmByggGrafikk : Form
    {
        /// <summary>
        /// Building whose bilder list is shown and edited; when it is null, OppdaterGrafikk does
        /// nothing and EnableControls disables the inputs.
        /// </summary>
        private Bygning bygningen;
        /// <summary>
        /// Building shown before the last NyBygning call, used to decide whether the previous
        /// picture selection can be kept.
        /// </summary>
        private Bygning forrigebygg;
        private clsSignal InModSignal;
        /// <summary>
        /// Units of the current building, used as the data source of cmbBruksenhet and rebuilt on
        /// each OppdaterGrafikk.
        /// </summary>
        private List<BruksenhetStruct> bruksenheter = new List<BruksenhetStruct>();

        //Bitmap icon
        private Bitmap leggTilIcon;

        /// <summary>
        /// Icons for the delete, move-down and move-up buttons, built in the constructor from
        /// navigator bitmaps.
        /// </summary>
        private Bitmap slettIcon;
        private Bitmap downIcon;
        private Bitmap upIcon;
        private ToolTip spekterTT = new ToolTip();

        /// <summary>
        /// Designer variabel.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private GroupBox grafikkGroupBox;
        private Label label28;
        private Button button2;
        private Button button1;
        private ComboBox grafikkComboBox;
        private ToolStrip toolStrip1;
        private StatusStrip statusStrip1;
        private Button button3;
        private Button button4;
        private TextBox txtBeskrivelse;
        private AspectRatioPictureBox grafikkPictureBox;
        private GroupBox groupBox1;
        private Label label1;
        private ComboBox cmbKategori;
        private HelpProvider helpGraf;
        private ToolStripButton TSHjelp;
        private MenuStrip dummyMenu;
        private ComboBox cmbBruksenhet;
        private Label label2;

        /// <summary>
        /// Innebygd konstrukr
        /// </summary>
        /// <param name="s"></param>
        /// <param name="b"></param>
        public frmByggGrafikk(clsSignal s, Bygning b)
        {
            // A hidden menu item with F1 as its shortcut runs the same handler as the Help button;
            // dummyMenu is set as MainMenuStrip in InitializeComponent, so the key reaches it even
            // though the menu is invisible.
            InitializeComponent();

            // Must add a fake F1 shortcutkey to enable help via show.help connects. This is an awful hack
            ToolStripMenuItem itm = new ToolStripMenuItem();
            itm.Size = new Size(0, 0);
            itm.ShortcutKeys = Keys.F1;
            itm.Click += TSHjelp_Click;
            dummyMenu.Items.Add(itm);

            // Both fields start on the same building, so the first NyBygning with this building
            // keeps the current selection.
            forrigebygg = bygningen = b;
            InModSignal = s;

            // Magenta is made transparent so the bitmap background does not show on the buttons.
            leggTilIcon = frmByggDetaljer.HentNavigatorBilde("BindingNavigator.AddNew.bmp", "nav_plus.png");
            leggTilIcon.MakeTransparent(Color.Magenta);
            slettIcon = frmByggDetaljer.HentNavigatorBilde("BindingNavigator.Delete.bmp", "nav_delete.png");
            slettIcon.MakeTransparent(Color.Magenta);
            downIcon = frmByggDetaljer.HentNavigatorBilde("BindingNavigator.MoveNext.bmp", "nav_next.png");
            // Up and down use the same "next" bitmap, turned 90 degrees for down and 270 degrees
            // for up.
            upIcon = frmByggDetaljer.HentNavigatorBilde("BindingNavigator.MoveNext.bmp", "nav_next.png");
            downIcon.MakeTransparent(Color.Magenta);
            downIcon.RotateFlip(RotateFlipType.Rotate90FlipNone);
            upIcon.MakeTransparent(Color.Magenta);
            upIcon.RotateFlip(RotateFlipType.Rotate270FlipNone);
            button1.Image = leggTilIcon;
            button2.Image = slettIcon;
            button3.Image = downIcon;
            button4.Image = upIcon;
            ToolTip toolTip = new ToolTip();
            toolTip.SetToolTip(button1, "Legg til ny grafikk");
            toolTip.SetToolTip(button2, "Slett valgt grafikk");
            toolTip.SetToolTip(button3, "Flytt valgt grafikk nedover på lista");
            toolTip.SetToolTip(button4, "Flytt valgt grafikk oppover på lista");
            // Binding the data first and enabling after means an empty or missing building leaves
            // the inputs disabled from the start.
            OppdaterGrafikk();
            EnableControls();

            ApplySettings();
        }

        /// <summary>
        /// Saves position only in the normal state, so a minimized or maximized window does not
        /// overwrite the last normal placement; state is stored as 0 normal, -1 minimized and 1
        /// maximized.
        /// </summary>
        private void frmByggGrafikk_Move(object sender, EventArgs e)
        {
            if (InModSignal == null)
                return;
            Oppsett innOppsett = InModSignal.InModKonfig.oppsett;
            if (WindowState == FormWindowState.Normal)
            {
                innOppsett.AddSetting("grafikk", "posx", Left);
                innOppsett.AddSetting("grafikk", "posy", Top);
                innOppsett.AddSetting("grafikk", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
                innOppsett.AddSetting("grafikk", "state", -1);
            else if (WindowState == FormWindowState.Maximized)
                innOppsett.AddSetting("grafikk", "state", 1);
        }

        /// <summary>
        /// Same scheme as the Move handler, but stores width and height, again only while the
        /// window is in the normal state.
        /// </summary>
        private void frmByggGrafikk_Resize(object sender, EventArgs e)
        {
            if (InModSignal == null)
                return;
            Oppsett innOppsett = InModSignal.InModKonfig.oppsett;
            if (WindowState == FormWindowState.Normal)
            {
                innOppsett.AddSetting("grafikk", "sizex", Width);
                innOppsett.AddSetting("grafikk", "sizey", Height);
                innOppsett.AddSetting("grafikk", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
                innOppsett.AddSetting("grafikk", "state", -1);
            else if (WindowState == FormWindowState.Maximized)
                innOppsett.AddSetting("grafikk", "state", 1);
        }

        /// <summary>
        /// Moving focus to the picture selector takes it away from a bound input, which under the
        /// default OnValidation update mode lets that input write a pending edit to the bound
        /// Bilde.
        /// </summary>
        private void frmByggGrafikk_Deactivate(object sender, EventArgs e)
        {
            grafikkComboBox.Focus();
        }

        private void TSHjelp_Click(object sender, EventArgs e)
        {
            // The help file is the configured "Hjelp" folder joined with helpGraf.HelpNamespace,
            // which InitializeComponent sets to "Grafikk.htm".
            Help.ShowHelp(this, InModSignal.InModKonfig.oppsett.GetPath("Hjelp") + "/" + helpGraf.HelpNamespace);
        }

        public void ApplySettings()
        {
            Oppsett oppsett = InModSignal.InModKonfig.oppsett;
            // Reads back the "grafikk" section that the Move and Resize handlers write.
            CU.SetFormPositionFromSettings("grafikk", this, oppsett, 0, 0, true, 520, 550);
        }

        /// <summary>
        /// Hvis datagrunnlaget endrer seg, kan bygningsinstansen endre seg og må oppdateres
        /// via denne metoden
        /// </summary>
        /// <param name="b"></param>
        public void NyBygning(Bygning b)
        {
            // The old index is taken before the reset, because setting SelectedIndex to -1 fires
            // EndretBilde and rebinds.
            int idx = grafikkComboBox.SelectedIndex;
            bygningen = b;
            grafikkComboBox.SelectedIndex = -1;
            // For a different building the selection stays at -1, so OppdaterGrafikk shows no
            // picture and clears the bound inputs.
            if (bygningen == forrigebygg) // Bare hvis det er samme bygning kopier forrige valg
                grafikkComboBox.SelectedIndex = idx;
            OppdaterGrafikk();
            forrigebygg = bygningen;
            EnableControls();
        }

        private void EnableControls()
        {
            // With no building or no pictures there is nothing to bind, so the inputs are disabled
            // and the description is blanked.
            if (bygningen == null || bygningen.bilder.Count == 0)
            {
                grafikkComboBox.Enabled = false;
                cmbKategori.Enabled = false;
                cmbBruksenhet.Enabled = false;
                grafikkPictureBox.Enabled = false;
                txtBeskrivelse.Text = "";
                txtBeskrivelse.Enabled = false;
                return;
            }
            grafikkComboBox.Enabled = true;
            cmbKategori.Enabled = true;
            cmbBruksenhet.Enabled = true;
            grafikkPictureBox.Enabled = true;
            txtBeskrivelse.Enabled = true;
        }

        /// <summary>
        /// Retunerer indksen til aktivt valgt grafikk
        /// </summary>
        /// <returns></returns>
        public int HentAktivIndeks() => grafikkComboBox.SelectedIndex;

        /// <summary>
        /// Gir kommando til å sette aktiv indeks til ønsket
        /// bildeuttrekk for bygning
        /// </summary>
        /// <param name="indeks"></param>
        public void SettAktiv(int indeks)
        {
            // Out-of-range requests are ignored, so with three pictures an index of 3 or -1 leaves
            // the selection unchanged.
            if (indeks >= 0 && grafikkComboBox.Items.Count > 0 && indeks < grafikkComboBox.Items.Count)
            {
                grafikkComboBox.SelectedIndex = indeks;
            }
        }

        /// <summary>
        /// Oppdaterer skjerm når endring i data gjøres.
        /// </summary>
        public void OppdaterGrafikk()
        {
            if (bygningen != null)
            {
                // Every call resets all three data sources, so this runs after any change to
                // bilder or to the building's units.
                Text = "Grafikk for bygning " + bygningen.bygningsnummer.ToString();
                grafikkComboBox.DataSource = bygningen.bilder;
                grafikkComboBox.DisplayMember = "beskrivelse";

                // Sett opp bruksenhetene i kombovalget
                bruksenheter = bygningen.ListeBruksenheter();

                //Sett opp disambiguate for bildetype
                cmbKategori.DataSource = Bilde.bildeklasseliste;
                cmbKategori.DisplayMember = "desc";
                cmbKategori.ValueMember = "val";
                cmbKategori.SelectedIndex = Bilde.bildeklasseliste.Count - 1; // Ukjent sist

                // Tilsvarende for evt bruksenhet koblet til grafikken
                cmbBruksenhet.DataSource = bruksenheter;
                cmbBruksenhet.DisplayMember = "desc";
                cmbBruksenhet.ValueMember = "val";
                cmbBruksenhet.SelectedIndex = bruksenheter.Count > 0 ? 0 : -1;

                // The selected Bilde is bound only when there is a valid selection; otherwise the
                // else branch clears the display.
                if (grafikkComboBox.SelectedIndex >= 0 && grafikkComboBox.Items.Count > 0)
                {
                    Binding b = new Binding("Text", (object)bygningen.bilder[grafikkComboBox.SelectedIndex], "beskrivelse");
                    // Old bindings are removed first, because WinForms throws when a second
                    // binding is added for the same property of a control.
                    CU.FjernBindinger(txtBeskrivelse);
                    txtBeskrivelse.DataBindings.Add(b);

                    b = new Binding("SelectedValue", (object)bygningen.bilder[grafikkComboBox.SelectedIndex], "bildeKlasse");
                    CU.FjernBindinger(cmbKategori);
                    cmbKategori.DataBindings.Add(b);

                    b = new Binding("SelectedValue", (object)bygningen.bilder[grafikkComboBox.SelectedIndex], "bruksenhet");
                    // No unit chosen is "" in the picture; Mono would write DBNull and keep the focus
                    b.DataSourceNullValue = "";
                    CU.FjernBindinger(cmbBruksenhet);
                    cmbBruksenhet.DataBindings.Add(b);

                    // The stored bytes are loaded into a stream at position 0 so Image.FromStream
                    // can decode them.
                    byte[] buf = bygningen.bilder[grafikkComboBox.SelectedIndex].getBildeData();
                    MemoryStream ms = new MemoryStream(buf, 0, buf.Length);
                    ms.Write(buf, 0, buf.Length);
                    ms.Position = 0;
                    // Tells the picture box which format the bytes are in; a type outside the five
                    // listed cases falls to default and leaves Format as it was.
                    switch (bygningen.bilder[grafikkComboBox.SelectedIndex].bildeType)
                    {
                        case enBildeType.JPEG: grafikkPictureBox.Format = ImageFormat.Jpeg; break;
                        case enBildeType.GIF: grafikkPictureBox.Format = ImageFormat.Gif; break;
                        case enBildeType.PNG: grafikkPictureBox.Format = ImageFormat.Png; break;
                        case enBildeType.BMP: grafikkPictureBox.Format = ImageFormat.Bmp; break;
                        case enBildeType.TIFF: grafikkPictureBox.Format = ImageFormat.Tiff; break;
                        default: break;
                    }
                    // Only reached when Format already holds Wmf, since none of the switch cases
                    // sets it.
                    if (grafikkPictureBox.Format == ImageFormat.Wmf)
                    {
                        // MS bruker en wmf type metafil. Denne får ikke C# tak i direkte, så vi må bruke omvei gjennom fil i appdata
                        string path = CU.GetUserDataPath(Application.ProductName) + "\\temporary.wmf";
                        // The bytes are written to temporary.wmf in the user data folder, loaded
                        // with Image.FromFile, and the file is then deleted, with any delete
                        // errors collected in a new queue that is not read afterwards.
                        StreamWriter sw = new StreamWriter(path);
                        sw.BaseStream.Write(buf, 0, buf.Length);
                        sw.BaseStream.Flush();
                        sw.BaseStream.Close();
                        grafikkPictureBox.Photo = System.Drawing.Image.FromFile(path, true);
                        CU.DeleteAnyFile(path, new ConcurrentQueue<typError>(), "");
                    }
                    else
                        grafikkPictureBox.Photo = System.Drawing.Image.FromStream(ms, true);
                }
                else
                {
                    // With no selection the picture and unit list are emptied and the description
                    // bindings removed, so no stale picture stays visible.
                    grafikkPictureBox.Photo = null;
                    CU.FjernBindinger(cmbBruksenhet);
                    cmbBruksenhet.DataSource = null;
                    CU.FjernBindinger(txtBeskrivelse);
                    txtBeskrivelse.Text = "";
                }
            }
        }

        /// <summary>
        /// Handles SelectedIndexChanged on the picture selector, so every change of selection,
        /// whether by the user or by code, rebinds and redraws.
        /// </summary>
        private void EndretBilde(object sender, EventArgs e)
        {
            OppdaterGrafikk();
        }

        private void LeggTilBilde(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = true;
            // The filter limits picking to the five formats the switch below accepts.
            dlg.Filter = "Grafikkfiler (*.jpg; *.gif; *.png; *.bmp; *.tif; *.tiff)|*.jpg;*.jpeg;*.gif;*.png;*.bmp;*.tif;*.tiff";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                foreach (String fn in dlg.FileNames)
                {
                    // Each chosen file is decoded and saved again in its own format; the file name
                    // without extension becomes the description, so "Fasade.JPEG" gives
                    // description "Fasade" and type "JPEG".
                    System.Drawing.Image bm = System.Drawing.Image.FromFile(fn);
                    string besk = Path.GetFileNameWithoutExtension(fn);
                    string tp = Path.GetExtension(fn).ToUpper().Substring(1);
                    MemoryStream ms = new MemoryStream();
                    switch (tp)
                    {
                        case "JPG":
                        case "JPEG":
                            bm.Save(ms, ImageFormat.Jpeg);
                            byte[] aBytes = ms.ToArray();
                            // Every new picture gets a fresh Guid as its first constructor
                            // argument and starts in category Ukjent.
                            Bilde bl = new Bilde(Guid.NewGuid().ToByteArray(), enBildeType.JPEG, aBytes, besk);
                            bl.bildeKlasse = enBildeKlasse.Ukjent;
                            bygningen.bilder.Add(bl);
                            break;
                        case "GIF":
                            bm.Save(ms, ImageFormat.Gif);
                            aBytes = ms.ToArray();
                            bl = new Bilde(Guid.NewGuid().ToByteArray(), enBildeType.GIF, aBytes, besk);
                            bl.bildeKlasse = enBildeKlasse.Ukjent;
                            bygningen.bilder.Add(bl);
                            break;
                        case "PNG":
                            bm.Save(ms, ImageFormat.Png);
                            aBytes = ms.ToArray();
                            bl = new Bilde(Guid.NewGuid().ToByteArray(), enBildeType.PNG, aBytes, besk);
                            bl.bildeKlasse = enBildeKlasse.Ukjent;
                            bygningen.bilder.Add(bl);
                            break;
                        case "BMP":
                            bm.Save(ms, ImageFormat.Bmp);
                            aBytes = ms.ToArray();
                            bl = new Bilde(Guid.NewGuid().ToByteArray(), enBildeType.BMP, aBytes, besk);
                            bl.bildeKlasse = enBildeKlasse.Ukjent;
                            bygningen.bilder.Add(bl);
                            break;
                        case "TIF":
                        case "TIFF":
                            bm.Save(ms, ImageFormat.Tiff);
                            aBytes = ms.ToArray();
                            bl = new Bilde(Guid.NewGuid().ToByteArray(), enBildeType.TIFF, aBytes, besk);
                            bl.bildeKlasse = enBildeKlasse.Ukjent;
                            bygningen.bilder.Add(bl);
                            break;
                        default:
                            // An unknown extension stops the loop, so files handled before it stay
                            // added and the rest are skipped.
                            MessageBox.Show("Feil ved oppretting av grafikk: Ukjent bildeformat", "Feil", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            return;
                    }
                    // Selecting the last item shows the picture just added at the end of bilder.
                    grafikkComboBox.SelectedIndex = grafikkComboBox.Items.Count - 1;
                    OppdaterGrafikk();
                    EnableControls();
                }
            }
        }

        private void SlettBilde(object sender, EventArgs e)
        {
            if (bygningen.bilder.Count > 0)
            {
                // Deletion needs a Yes, and No is the default button, so pressing Enter keeps the
                // picture.
                if (MessageBox.Show("Ønsker du å slette grafikk '" + bygningen.bilder[grafikkComboBox.SelectedIndex].beskrivelse + "'?", "Slett valgt grafikk?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    // Removes the selected entry; OppdaterGrafikk then rebinds to whatever is
                    // selected after the removal.
                    bygningen.bilder.RemoveAt(grafikkComboBox.SelectedIndex);
                    OppdaterGrafikk();
                }
            }
            EnableControls();
        }

        private void FlyttBildeOpp(object sender, EventArgs e)
        {
            // Index 0 is already at the top, so nothing moves; for index 2 the picture is taken
            // out and put back at index 1.
            if (grafikkComboBox.SelectedIndex > 0)
            {
                int idx = grafikkComboBox.SelectedIndex;
                Bilde bl = bygningen.bilder[idx];
                bygningen.bilder.RemoveAt(idx);
                bygningen.bilder.Insert(idx - 1, bl);
                // Moving the selection with the picture fires EndretBilde, which rebinds the
                // inputs to the moved Bilde.
                grafikkComboBox.SelectedIndex = idx - 1;
            }
        }

        private void FlyttBildeNed(object sender, EventArgs e)
        {
            // Mirror of FlyttBildeOpp: the last picture cannot move down, and for index 1 the
            // picture goes to index 2 with the selection following it.
            if (grafikkComboBox.SelectedIndex < bygningen.bilder.Count - 1)
            {
                int idx = grafikkComboBox.SelectedIndex;
                Bilde bl = bygningen.bilder[idx];
                bygningen.bilder.RemoveAt(idx);
                bygningen.bilder.Insert(idx + 1, bl);
                grafikkComboBox.SelectedIndex = idx + 1;
            }
        }

        /// <summary>
        /// Klient hvis det allokeres ressurser
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer-created components only on an explicit dispose, then lets the
            // Form clean up its own handle.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events: button1 adds, button2 deletes, button4 moves
        /// up and button3 moves down, and the picture selector's SelectedIndexChanged runs
        /// EndretBilde.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmByggGrafikk));
            grafikkGroupBox = new GroupBox();
            grafikkPictureBox = new AspectRatioPictureBox();
            txtBeskrivelse = new TextBox();
            label28 = new Label();
            button2 = new Button();
            button1 = new Button();
            grafikkComboBox = new ComboBox();
            toolStrip1 = new ToolStrip();
            TSHjelp = new ToolStripButton();
            statusStrip1 = new StatusStrip();
            button3 = new Button();
            button4 = new Button();
            groupBox1 = new GroupBox();
            label1 = new Label();
            cmbKategori = new ComboBox();
            helpGraf = new HelpProvider();
            dummyMenu = new MenuStrip();
            cmbBruksenhet = new ComboBox();
            label2 = new Label();
            grafikkGroupBox.SuspendLayout();
            toolStrip1.SuspendLayout();
            groupBox1.SuspendLayout();
            SuspendLayout();
            //
            // grafikkGroupBox
            //
            grafikkGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            grafikkGroupBox.Controls.Add(grafikkPictureBox);
            grafikkGroupBox.Location = new Point(8, 115);
            grafikkGroupBox.Name = "grafikkGroupBox";
            grafikkGroupBox.Size = new Size(489, 367);
            grafikkGroupBox.TabIndex = 11;
            grafikkGroupBox.TabStop = false;
            grafikkGroupBox.Text = "Bilde / Skisse / Kart for bygningen";
            //
            // grafikkPictureBox
            //
            grafikkPictureBox.Dock = DockStyle.Fill;
            grafikkPictureBox.Format = null;
            grafikkPictureBox.Location = new Point(3, 16);
            grafikkPictureBox.Name = "grafikkPictureBox";
            grafikkPictureBox.Photo = null;
            grafikkPictureBox.Restrict = false;
            grafikkPictureBox.Size = new Size(483, 348);
            grafikkPictureBox.TabIndex = 0;
            grafikkPictureBox.Text = "aspectRatioPictureBox1";
            //
            // txtBeskrivelse
            //
            txtBeskrivelse.AcceptsReturn = true;
            txtBeskrivelse.BorderStyle = BorderStyle.None;
            txtBeskrivelse.Dock = DockStyle.Fill;
            txtBeskrivelse.Location = new Point(3, 16);
            txtBeskrivelse.Multiline = true;
            txtBeskrivelse.Name = "txtBeskrivelse";
            txtBeskrivelse.Size = new Size(483, 46);
            txtBeskrivelse.TabIndex = 0;
            //
            // label28
            //
            label28.AutoSize = true;
            label28.Location = new Point(12, 37);
            label28.Name = "label28";
            label28.Size = new Size(63, 13);
            label28.TabIndex = 1;
            label28.Text = "Velg grafikk";
            //
            // button2
            //
            button2.Location = new Point(362, 32);
            button2.Name = "button2";
            button2.Size = new Size(26, 23);
            button2.TabIndex = 4;
            button2.TextImageRelation = TextImageRelation.ImageAboveText;
            button2.UseVisualStyleBackColor = true;
            button2.Click += SlettBilde;
            //
            // button1
            //
            button1.Location = new Point(330, 32);
            button1.Name = "button1";
            button1.Size = new Size(26, 23);
            button1.TabIndex = 3;
            button1.TextImageRelation = TextImageRelation.ImageAboveText;
            button1.UseVisualStyleBackColor = true;
            button1.Click += LeggTilBilde;
            //
            // grafikkComboBox
            //
            grafikkComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            grafikkComboBox.FormattingEnabled = true;
            grafikkComboBox.Location = new Point(81, 34);
            grafikkComboBox.Name = "grafikkComboBox";
            grafikkComboBox.Size = new Size(243, 21);
            grafikkComboBox.TabIndex = 2;
            grafikkComboBox.SelectedIndexChanged += EndretBilde;
            //
            // toolStrip1
            //
            toolStrip1.Items.AddRange(new ToolStripItem[] { TSHjelp });
            toolStrip1.Location = new Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new Size(506, 25);
            toolStrip1.TabIndex = 0;
            toolStrip1.Text = "toolStrip1";
            //
            // TSHjelp
            //
            TSHjelp.Alignment = ToolStripItemAlignment.Right;
            TSHjelp.DisplayStyle = ToolStripItemDisplayStyle.Text;
            TSHjelp.Image = (Image)resources.GetObject("TSHjelp.Image");
            TSHjelp.ImageTransparentColor = Color.Magenta;
            TSHjelp.Name = "TSHjelp";
            TSHjelp.Size = new Size(39, 22);
            TSHjelp.Text = "Hjelp";
            TSHjelp.Click += TSHjelp_Click;
            //
            // statusStrip1
            //
            statusStrip1.Location = new Point(0, 556);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Size = new Size(506, 22);
            statusStrip1.SizingGrip = false;
            statusStrip1.TabIndex = 13;
            statusStrip1.Text = "statusStrip1";
            //
            // button3
            //
            button3.Location = new Point(426, 32);
            button3.Name = "button3";
            button3.Size = new Size(26, 23);
            button3.TabIndex = 6;
            button3.TextImageRelation = TextImageRelation.ImageAboveText;
            button3.UseVisualStyleBackColor = true;
            button3.Click += FlyttBildeNed;
            //
            // button4
            //
            button4.Location = new Point(394, 32);
            button4.Name = "button4";
            button4.Size = new Size(26, 23);
            button4.TabIndex = 5;
            button4.TextImageRelation = TextImageRelation.ImageAboveText;
            button4.UseVisualStyleBackColor = true;
            button4.Click += FlyttBildeOpp;
            //
            // groupBox1
            //
            groupBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox1.Controls.Add(txtBeskrivelse);
            groupBox1.Location = new Point(8, 488);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(489, 65);
            groupBox1.TabIndex = 12;
            groupBox1.TabStop = false;
            groupBox1.Text = "Beskrivelse av grafikk";
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new Point(29, 64);
            label1.Name = "label1";
            label1.Size = new Size(46, 13);
            label1.TabIndex = 7;
            label1.Text = "Kategori";
            //
            // cmbKategori
            //
            cmbKategori.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbKategori.Location = new Point(81, 61);
            cmbKategori.Name = "cmbKategori";
            cmbKategori.Size = new Size(243, 21);
            cmbKategori.TabIndex = 8;
            //
            // helpGraf
            //
            helpGraf.HelpNamespace = "Grafikk.htm";
            //
            // dummyMenu
            //
            dummyMenu.Location = new Point(0, 0);
            dummyMenu.Name = "dummyMenu";
            dummyMenu.Size = new Size(512, 24);
            dummyMenu.TabIndex = 12;
            dummyMenu.Text = "menuStrip1";
            dummyMenu.Visible = false;
            //
            // cmbBruksenhet
            //
            cmbBruksenhet.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbBruksenhet.Location = new Point(81, 88);
            cmbBruksenhet.Name = "cmbBruksenhet";
            cmbBruksenhet.Size = new Size(371, 21);
            cmbBruksenhet.TabIndex = 10;
            //
            // label2
            //
            label2.AutoSize = true;
            label2.Location = new Point(14, 91);
            label2.Name = "label2";
            label2.Size = new Size(61, 13);
            label2.TabIndex = 9;
            label2.Text = "Bruksenhet";
            //
            // frmByggGrafikk
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(506, 578);
            Controls.Add(cmbBruksenhet);
            Controls.Add(label2);
            Controls.Add(cmbKategori);
            Controls.Add(label1);
            Controls.Add(groupBox1);
            Controls.Add(button3);
            Controls.Add(button4);
            Controls.Add(statusStrip1);
            Controls.Add(toolStrip1);
            Controls.Add(dummyMenu);
            Controls.Add(grafikkGroupBox);
            Controls.Add(label28);
            Controls.Add(button2);
            Controls.Add(button1);
            Controls.Add(grafikkComboBox);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MainMenuStrip = dummyMenu;
            Name = "frmByggGrafikk";
            helpGraf.SetShowHelp(this, false);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Grafikk";
            Deactivate += frmByggGrafikk_Deactivate;
            Move += frmByggGrafikk_Move;
            Resize += frmByggGrafikk_Resize;
            grafikkGroupBox.ResumeLayout(false);
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
