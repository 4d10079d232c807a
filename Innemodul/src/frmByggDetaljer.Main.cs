using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using CommonUtils;

namespace Innemodul
{
    /// <summary>
    /// Brukergrensesnitt for detaljer om én bygning i innemodulen: bygningsdata og sammendrag for
    /// valgt situasjon, situasjonsdata (tiltak og kostnader) og bygningselementene med
    /// reduksjonstall, spekter og skisse.
    /// </summary>
    public partial class frmByggDetaljer : Form
    {
        #region Kontroller (opprettes i InitializeComponent)
        private ToolStrip toolStrip;
        private ToolStripLabel TSsitlabel;
        private ToolStripComboBox TScmbSituasjon;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripDropDownButton TSVerktøy;
        private ToolStripMenuItem TSNullstillSettings;
        private ToolStripButton TSHjelp;
        private TabPage tabPageReferanse;
        private GroupBox gbxKommentarer;
        private TextBox bygdata_kommentarerTextBox;
        private GroupBox gbxByggdata;
        private Label label8;
        private TextBox bygdata_datoKodeTextBox;
        private Label label7;
        private TextBox bygdata_posisjonETextBox;
        private TextBox bygdata_posisjonNTextBox;
        private TextBox bygdata_datoByggTextBox;
        private Label label13;
        private TextBox bygdata_etasjerTextBox;
        private TextBox bygdata_bygtypeTextBox;
        private Label label16;
        private Label label17;
        private TextBox bygdata_kommuneTextBox;
        private Label label14;
        private TextBox bygdata_bygnrTextBox;
        private TextBox bygdata_bnrTextBox;
        private TextBox bygdata_gnrTextBox;
        private Label label12;
        private Label label11;
        private Label label10;
        private TextBox bygdata_adresseTextBox;
        private Label label9;
        private GroupBox gbxSammendrag;
        private Label bygdata_antallBoenheter;
        private Label label6;
        private Label bygdata_hartiltak;
        private Label label5;
        private Label label4;
        private Label bygdata_dombruk;
        private Label bygdata_antallRom;
        private Label label2;
        private Label bygdata_sumKostnad;
        private Label bygdata_SPI;
        private Label label35;
        private DataGridView sammendrag_dgv;
        private DataGridViewTextBoxColumn sammendragKilde;
        private DataGridViewTextBoxColumn sammendragSPI;
        private DataGridViewTextBoxColumn sammendragStilleSide;
        private DataGridViewTextBoxColumn sammendragLdenUte;
        private DataGridViewTextBoxColumn sammendragLeqUte;
        private DataGridViewTextBoxColumn sammendragLmaxUte;
        private DataGridViewTextBoxColumn sammendragL5AUte;
        private DataGridViewTextBoxColumn sammendragLeqInne;
        private DataGridViewTextBoxColumn sammendragLmaxInne;
        private DataGridViewTextBoxColumn sammendragNA45Inne;
        private Label bygdata_antallBruksenheter;
        private Label bygdata_antallPersoner;
        private Label label3;
        private Label label1;
        private GroupBox gbxBeskrivelse;
        private TextBox bygdata_beskrivelseTextBox;
        private TabControl tabBygning;
        private HelpProvider helpByggDetalj;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel lblStatus;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripStatusLabel toolStripFreqFlag;
        private MenuStrip dummyMenu;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private TabPage tabPageBygningselement;
        private Button KopierTilDBButton;
        private Button SlettUbrukteButton;
        private GroupBox byggelement_beskrivelsegroupbox;
        private TextBox byggelement_beskrivelsetextbox;
        private GroupBox byggelement_skissegroupBox;
        private CommonUtils.AspectRatioPictureBox elem_skissebox;
        private Button kopierBygningselementButton;
        private Button slettBygningselementButton;
        private Button nyttBygningselementButton;
        private GroupBox bygningselement_spektergroupBox;
        private ZedGraph.ZedGraphControl zedGraphControl1;
        private GroupBox groupBox20;
        private DataGridView elem_dgv;
        private TabPage tabPageInnendørs;
        private Label tiltak_lblPrognoseÅr;
        private TextBox tiltak_txtPrognoseÅr;
        private Button tiltak_AddTiltak;
        private TextBox tiltak_txtDatoTiltak;
        private TextBox tiltak_txtOrigBeregning;
        private Label tiltak_lbltiltak;
        private Label tiltak_lblorigberegn;
        private Panel panel1;
        private GroupBox gbxTiltakKat;
        private CheckedListBox checkedListBox2;
        private CheckedListBox checkedListBox1;
        private Label label34;
        private Label label21;
        private DataGridView kostnad_dgv;
        private DataGridViewTextBoxColumn kostnadspost;
        private DataGridViewTextBoxColumn beløp;
        private Button btnDel;
        private Button btnAdd;
        private GroupBox gbxByggSitBeskrivelse;
        private TextBox tiltak_SituasjonsBeskrivelseTextBox;
        private Label label20;
        private TextBox tiltak_SumSituasjonKostnadTextBox;

        /// <summary>
        /// Holds the one building shown (clsGUI and clsInMod set DataSource to the building;
        /// frmByggTabell swaps it with Add and RemoveAt(0)). The text boxes are bound to it by the
        /// Designer.
        /// </summary>
        public BindingSource bygningBindingSource;
        #endregion

        #region Data
        /// <summary>
        /// Peker til modulen (null når vinduet åpnes fra clsInMod.VisSammendrag)
        /// </summary>
        private clsInMod InMod;
        /// <summary>
        /// Peker til signalklassen
        /// </summary>
        private clsSignal InModSignal;
        /// <summary>
        /// Konstruksjonsdatabasen (settes av clsGUI); KopierTilDBButton legger elementer til her
        /// </summary>
        public SBindingList<Bygningselement> konstruksjoner;

        /// <summary>
        /// Gir beskjed om at brukeren har valgt en ny situasjon i vinduet. Mottakeren
        /// (frmByggTabell/clsInMod) setter valgtSituasjon og kaller OppdaterSituasjon og
        /// OppdaterFelter.
        /// </summary>
        public event dlgSettSituasjon SettSituasjon;

        private int ValgtSituasjon = 0;
        /// <summary>
        /// Indeks i konfigurasjonens situasjonsliste for situasjonen som vises
        /// </summary>
        public int valgtSituasjon
        {
            get { return ValgtSituasjon; }
            set { ValgtSituasjon = value; }
        }

        /// <summary>
        /// From the constructor flags: the tab with the building elements is shown, and anything
        /// may be edited. clsGUI opens the full window (true, true, true); clsInMod.VisSammendrag
        /// shows only the building data and the summary, read-only (false, false, false).
        /// </summary>
        private bool VisBygningselement;
        private bool KanEndre;

        /// <summary>
        /// Set while a cell edit or a paste writes into the elements, so the list notification
        /// does not rebuild elem_dgv in the middle of it (OppdaterBygningselement checks it).
        /// </summary>
        private bool IsUpdatingElem = false;
        /// <summary>
        /// Set while the situation combo box is refilled or reselected from code.
        /// </summary>
        private bool IsUpdatingSit = false;
        /// <summary>
        /// Set while the situation data tab is filled from the model, so ItemCheck does not write
        /// back what is only being shown.
        /// </summary>
        private bool IsFillingTiltak = false;
        /// <summary>
        /// Set while a handler of the situation data tab writes to the Tiltak. The change notice
        /// comes back here through the building (OppdaterFelter from frmByggTabell), and
        /// OppdaterTiltak must not refill the check boxes or the cost grid in the middle of
        /// ItemCheck or CellEndEdit.
        /// </summary>
        private bool IsUpdatingTiltak = false;
        /// <summary>
        /// Sporer om siste valg i tabellene kom fra mus (true) eller tastatur (false)
        /// </summary>
        private bool LastWasClick = true;

        /// <summary>
        /// The building whose bygningselement list this window listens to.
        /// </summary>
        private Bygning visteBygning;
        /// <summary>
        /// Situasjonsdata (tiltak) for bygningen i valgt situasjon, null når det ikke finnes
        /// </summary>
        private Tiltak valgtTiltak;

        /// <summary>
        /// frektekst and frekvenser are parallel arrays of the 27 bands shown in the spectrum
        /// columns 9-35 of elem_dgv and in the chart.
        /// </summary>
        private string[] frektekst = new string[] {"25", "31.5", "40", "50", "63", "80", "100", "125", "160", "200", "250", "315", "400", "500", "630", "800", "1k",
                                                   "1.25k", "1.6k", "2k", "2.5k", "3.15k", "4k", "5k", "6.3k", "8k", "10k"};
        private double[] frekvenser = new double[] {25, 31.5, 40, 50, 63, 80, 100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000,
                                                    1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000, 10000};
        private double[] spekterverdier = Spekter.HentTomtSpekter();
        private ZedGraph.PointPairList grafpunkt = new ZedGraph.PointPairList();
        private ToolTip spekterTT = new ToolTip();
        #endregion

        #region Konstruktør og innstillinger
        /// <summary>
        /// Konstruktør
        /// </summary>
        /// <param name="RefSignal">Signalklassen</param>
        /// <param name="InMod_">Modulen (kan være null)</param>
        /// <param name="visSituasjonsdata">Vis fanen med situasjonsdata (tiltak og kostnader)</param>
        /// <param name="visBygningselement">Vis fanen med bygningselementene</param>
        /// <param name="kanEndre">Tillat endringer</param>
        public frmByggDetaljer(clsSignal RefSignal, clsInMod InMod_, bool visSituasjonsdata, bool visBygningselement, bool kanEndre)
        {
            InitializeComponent();

            // Fake F1 shortcut in the hidden dummyMenu (MainMenuStrip), as in frmByggGrafikk, so
            // F1 opens the help page.
            ToolStripMenuItem itm = new ToolStripMenuItem();
            itm.Size = new Size(0, 0);
            itm.ShortcutKeys = Keys.F1;
            itm.Click += TSHjelp_Click;
            dummyMenu.Items.Add(itm);

            InModSignal = RefSignal;
            InMod = InMod_;
            VisBygningselement = visBygningselement;
            KanEndre = kanEndre;

            // Dato for bygning og statuskode er ikke bundet i designeren. The date shows empty for
            // DateTime.MinValue (no date) and an empty text is stored as MinValue.
            BindDato(bygdata_datoByggTextBox, bygningBindingSource, "datoForBygning");
            bygdata_datoKodeTextBox.DataBindings.Add(new Binding("Text", bygningBindingSource, "kodeForHistorikk", true));

            // Kategori i elementtabellen velges fra listen over elementkategorier. CellEndEdit
            // stores the combo value (the category code) in Bygningselement.kategori.
            kategori.DataSource = ElementKategori.elementkategoriliste;
            kategori.DisplayMember = "desc";
            kategori.ValueMember = "val";
            kategori.FlatStyle = FlatStyle.Popup;

            // Spektergrafen: stolper på tekstakse, skjult kurve på logaritmisk akse (Alt-klikk
            // skifter, se zedGraphControl1_Click). Bar and curve share grafpunkt, so OppdaterGraf
            // updates both.
            zedGraphControl1.GraphPane.Title.Text = "Reduksjonstall";
            zedGraphControl1.GraphPane.XAxis.Title.Text = "Frekvens [Hz]";
            zedGraphControl1.GraphPane.YAxis.Title.Text = "Reduksjonstall [dB]";
            zedGraphControl1.GraphPane.XAxis.IsVisible = false;
            zedGraphControl1.GraphPane.YAxis.IsVisible = false;
            zedGraphControl1.GraphPane.Title.IsVisible = false;
            zedGraphControl1.GraphPane.YAxis.MajorGrid.DashOff = 2;
            zedGraphControl1.GraphPane.YAxis.MinorGrid.DashOff = 4;
            spekterTT.SetToolTip(zedGraphControl1, "Dobbeltklikk på figuren for å forstørre/forminske\r\n\r\nAlt-klikk for å skifte mellom kurver/stolper");
            grafpunkt = new ZedGraph.PointPairList();
            for (int i = 0; i < frekvenser.Length; i++)
                grafpunkt.Add(frekvenser[i], double.MaxValue);
            zedGraphControl1.GraphPane.AddBar("Stolpe", grafpunkt, Color.Blue);
            ZedGraph.LineItem linje = zedGraphControl1.GraphPane.AddCurve("Linje", grafpunkt, Color.Red, ZedGraph.SymbolType.Circle);
            linje.IsVisible = false;
            zedGraphControl1.GraphPane.XAxis.Type = ZedGraph.AxisType.Text;
            zedGraphControl1.GraphPane.XAxis.Scale.TextLabels = frektekst;
            zedGraphControl1.GraphPane.Legend.IsVisible = false;
            zedGraphControl1.AxisChange();

            // Knappebilder (legg til/slett) fra BindingNavigator, som i frmByggGrafikk
            Bitmap leggTilIcon = HentNavigatorBilde("BindingNavigator.AddNew.bmp", "nav_plus.png");
            Bitmap slettIcon = HentNavigatorBilde("BindingNavigator.Delete.bmp", "nav_delete.png");
            nyttBygningselementButton.Image = leggTilIcon;
            slettBygningselementButton.Image = slettIcon;
            kopierBygningselementButton.Text = "Kopi";
            btnAdd.Image = leggTilIcon;
            btnDel.Image = slettIcon;
            ToolTip toolTip = new ToolTip();
            toolTip.SetToolTip(nyttBygningselementButton, "Legg til nytt bygningselement");
            toolTip.SetToolTip(slettBygningselementButton, "Slett valgt bygningselement");
            toolTip.SetToolTip(kopierBygningselementButton, "Kopier valgt bygningselement");
            toolTip.SetToolTip(SlettUbrukteButton, "Slett bygningselementer som ikke er i bruk i noen lydveg");
            toolTip.SetToolTip(KopierTilDBButton, "Kopier valgt bygningselement til konstruksjonsdatabasen");
            toolTip.SetToolTip(btnAdd, "Legg til kostnadspost");
            toolTip.SetToolTip(btnDel, "Slett valgt kostnadspost");

            // Fanene som ikke skal vises tas ut
            if (!visSituasjonsdata)
                tabBygning.TabPages.Remove(tabPageInnendørs);
            if (!VisBygningselement)
                tabBygning.TabPages.Remove(tabPageBygningselement);

            if (KanEndre)
            {
                // Sketches can be inserted into the current element through the picture box's menu
                elem_skissebox.EnableInsert(new ARPB_LoadImage(AddSkisseMethod));
            }
            else
            {
                foreach (TextBox tb in new TextBox[] { bygdata_kommuneTextBox, bygdata_adresseTextBox, bygdata_gnrTextBox, bygdata_bnrTextBox,
                                                       bygdata_bygtypeTextBox, bygdata_etasjerTextBox, bygdata_posisjonETextBox, bygdata_posisjonNTextBox,
                                                       bygdata_datoByggTextBox, bygdata_datoKodeTextBox, bygdata_beskrivelseTextBox, bygdata_kommentarerTextBox,
                                                       tiltak_SituasjonsBeskrivelseTextBox, tiltak_txtOrigBeregning, tiltak_txtDatoTiltak, tiltak_txtPrognoseÅr,
                                                       byggelement_beskrivelsetextbox })
                    tb.ReadOnly = true;
                elem_dgv.ReadOnly = true;
                kostnad_dgv.ReadOnly = true;
                foreach (Button btn in new Button[] { nyttBygningselementButton, slettBygningselementButton, kopierBygningselementButton,
                                                      SlettUbrukteButton, KopierTilDBButton, btnAdd, btnDel, tiltak_AddTiltak })
                    btn.Enabled = false;
                gbxTiltakKat.Enabled = false;
            }
            // Without the module there is no construction database to copy to
            if (InMod == null)
                KopierTilDBButton.Enabled = false;

            ApplySettings();
        }

        /// <summary>
        /// The add and delete images of BindingNavigator: .NET names them
        /// "BindingNavigator.AddNew.bmp"/"BindingNavigator.Delete.bmp" (magenta background),
        /// Mono's System.Windows.Forms "nav_plus.png"/"nav_delete.png".
        /// </summary>
        internal static Bitmap HentNavigatorBilde(string navn, string monoNavn)
        {
            Stream s = typeof(BindingNavigator).Assembly.GetManifestResourceStream(typeof(BindingNavigator), navn)
                       ?? typeof(BindingNavigator).Assembly.GetManifestResourceStream(monoNavn);
            if (s == null)
                return null;
            Bitmap bmp = new Bitmap(s);
            bmp.MakeTransparent(Color.Magenta);
            return bmp;
        }

        /// <summary>
        /// Binder en tekstboks til en datoegenskap; DateTime.MinValue vises som tom tekst
        /// </summary>
        private void BindDato(TextBox tb, object kilde, string egenskap)
        {
            Binding bnd = new Binding("Text", kilde, egenskap, true);
            bnd.Format += Dato_Format;
            bnd.Parse += Dato_Parse;
            tb.DataBindings.Add(bnd);
        }

        private void Dato_Format(object sender, ConvertEventArgs e)
        {
            if (e.DesiredType != typeof(string) || !(e.Value is DateTime dato))
                return;
            e.Value = dato == DateTime.MinValue ? "" : dato.ToShortDateString();
        }

        private void Dato_Parse(object sender, ConvertEventArgs e)
        {
            if (e.DesiredType != typeof(DateTime))
                return;
            string tekst = Convert.ToString(e.Value).Trim();
            e.Value = tekst.Length == 0 ? DateTime.MinValue : Convert.ToDateTime(tekst);
        }

        private void frmByggDetaljer_Move(object sender, EventArgs e)
        {
            // Move and Resize fire inside InitializeComponent, before InModSignal is set.
            if (InModSignal == null)
                return;
            Oppsett innOppsett = InModSignal.InModKonfig.oppsett;
            // Position is stored only in the Normal state; the state is -1 minimized, 0 normal,
            // 1 maximized.
            if (WindowState == FormWindowState.Normal)
            {
                innOppsett.AddSetting("byggdetaljer", "posx", Left);
                innOppsett.AddSetting("byggdetaljer", "posy", Top);
                innOppsett.AddSetting("byggdetaljer", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
                innOppsett.AddSetting("byggdetaljer", "state", -1);
            else if (WindowState == FormWindowState.Maximized)
                innOppsett.AddSetting("byggdetaljer", "state", 1);
        }

        private void frmByggDetaljer_Resize(object sender, EventArgs e)
        {
            if (InModSignal == null)
                return;
            Oppsett innOppsett = InModSignal.InModKonfig.oppsett;
            if (WindowState == FormWindowState.Normal)
            {
                innOppsett.AddSetting("byggdetaljer", "sizex", Width);
                innOppsett.AddSetting("byggdetaljer", "sizey", Height);
                innOppsett.AddSetting("byggdetaljer", "state", 0);
            }
            else if (WindowState == FormWindowState.Minimized)
                innOppsett.AddSetting("byggdetaljer", "state", -1);
            else if (WindowState == FormWindowState.Maximized)
                innOppsett.AddSetting("byggdetaljer", "state", 1);
        }

        private void frmByggDetaljer_Deactivate(object sender, EventArgs e)
        {
            // Moving the focus away when the window loses activation lets a text box bound with
            // OnValidation, or a grid cell in edit, validate and write its value to the building.
            tabBygning.Focus();
        }

        private void frmByggDetaljer_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stop listening to the building's element list, so a later change in the building
            // does not reach the closed window.
            KobleBygning(null);
        }

        private void TSHjelp_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, InModSignal.InModKonfig.oppsett.GetPath("Hjelp") + "/" + helpByggDetalj.HelpNamespace);
        }

        private void TSNullstillSettings_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Ønsker du å nullstille brukerinnstillinger for dette vinduet?", "Nullstille brukerinnstillinger?",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;

            // Only this window's section is cleared; nothing is saved to disk here.
            InModSignal.InModKonfig.oppsett.ClearModuleSettings("byggdetaljer");
            ApplySettings();
        }

        public void ApplySettings()
        {
            Oppsett oppsett = InModSignal.InModKonfig.oppsett;
            CU.SetFormPositionFromSettings("byggdetaljer", this, oppsett, 0, 0, true, 573, 632);
        }
        #endregion

        #region Situasjon og oppdatering av feltene
        /// <summary>
        /// Fyller situasjonsvalget og setter valgt situasjon (valgtSituasjon)
        /// </summary>
        public void OppdaterSituasjon()
        {
            ComboBox cbs = TScmbSituasjon.Control as ComboBox;
            IsUpdatingSit = true;
            try
            {
                if (cbs.DataSource == null)
                {
                    cbs.DataSource = InModSignal.InModKonfig.konfig.situasjoner;
                    cbs.DisplayMember = "navn";
                }
                if (valgtSituasjon >= 0 && valgtSituasjon < cbs.Items.Count)
                    cbs.SelectedIndex = valgtSituasjon;
                else
                    cbs.SelectedIndex = -1;
            }
            finally
            {
                IsUpdatingSit = false;
            }
        }

        private void TScmbSituasjon_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IsUpdatingSit || TScmbSituasjon.SelectedIndex < 0)
                return;
            // The owner (frmByggTabell or clsInMod) is told, and it sets valgtSituasjon and
            // updates this window. Without an owner the window updates itself.
            if (SettSituasjon != null)
                SettSituasjon((Situasjon)TScmbSituasjon.SelectedItem, TScmbSituasjon.SelectedIndex);
            else
            {
                valgtSituasjon = TScmbSituasjon.SelectedIndex;
                OppdaterFelter(clsInMod.UseReducedSpectrum);
            }
        }

        /// <summary>
        /// Situasjonen som vises, eller null
        /// </summary>
        private Situasjon HentValgtSituasjon()
        {
            SBindingList<Situasjon> situasjoner = InModSignal.InModKonfig.konfig.situasjoner;
            if (valgtSituasjon >= 0 && valgtSituasjon < situasjoner.Count)
                return situasjoner[valgtSituasjon];
            return null;
        }

        /// <summary>
        /// Lytter på elementlisten til bygningen som vises (null: ingen)
        /// </summary>
        private void KobleBygning(Bygning b)
        {
            if (visteBygning == b)
                return;
            if (visteBygning != null)
                visteBygning.bygningselement.ListChanged -= Bygningselement_ListChanged;
            visteBygning = b;
            if (visteBygning != null)
                visteBygning.bygningselement.ListChanged += Bygningselement_ListChanged;
        }

        private void Bygningselement_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Adding, deleting or editing an element rebuilds the grid (not during a cell edit or
            // a paste, see IsUpdatingElem). The building has calculated again on the same notice,
            // so the summary is shown again too.
            OppdaterBygningselement();
            if (bygningBindingSource.Count > 0)
                OppdaterSammendrag((Bygning)bygningBindingSource[0], HentValgtSituasjon(), clsInMod.UseReducedSpectrum);
        }

        /// <summary>
        /// Oppdaterer alle feltene for bygningen i bygningBindingSource og valgt situasjon
        /// </summary>
        /// <param name="UseRedSpec">Bruk redusert frekvensområde i sammendraget</param>
        public void OppdaterFelter(bool UseRedSpec)
        {
            if (bygningBindingSource.Count == 0)
                return;
            Bygning bygn = (Bygning)bygningBindingSource[0];
            KobleBygning(bygn);

            Text = "Bygning " + bygn.bygningsnummer.ToString();
            lblStatus.Text = "Endret av " + bygn.endretAv + " " + bygn.endretDen.ToShortDateString();
            toolStripFreqFlag.Text = UseRedSpec ? clsInMod.ReducedSpecText : "";

            Situasjon sit = HentValgtSituasjon();
            OppdaterSammendrag(bygn, sit, UseRedSpec);
            OppdaterTiltak(bygn, sit);
            if (VisBygningselement)
                OppdaterBygningselement();
        }

        /// <summary>
        /// Viser sammendraget for bygningen i valgt situasjon, ett rad per kilde
        /// </summary>
        private void OppdaterSammendrag(Bygning bygn, Situasjon sit, bool UseRedSpec)
        {
            Sammendrag sdrag = sit != null ? bygn.FinnSammendrag(sit) : null;
            gbxSammendrag.Text = "Sammendrag for situasjon: " + (sit != null ? sit.navn : "");
            sammendrag_dgv.Rows.Clear();
            if (sdrag == null)
            {
                foreach (Label lbl in new Label[] { bygdata_antallBruksenheter, bygdata_antallBoenheter, bygdata_antallRom, bygdata_hartiltak,
                                                    bygdata_dombruk, bygdata_antallPersoner, bygdata_sumKostnad, bygdata_SPI })
                    lbl.Text = " - ";
                return;
            }

            // Velg redusert eller fullt spektrum for innenivåene
            sdrag.RefreshSammendrag(UseRedSpec);

            bygdata_antallBruksenheter.Text = sdrag.antallBruksenheter.ToString();
            bygdata_antallBoenheter.Text = sdrag.antallBoenheter.ToString();
            bygdata_antallRom.Text = sdrag.antallRom.ToString();
            bygdata_hartiltak.Text = sdrag.harTiltak ? "Ja" : "Nei";
            bygdata_dombruk.Text = clsInMod.enBrukskat2Str(sdrag.dominerendeBruk);
            bygdata_antallPersoner.Text = sdrag.antallPersoner.ToString("N2");
            bygdata_sumKostnad.Text = sdrag.sumKostnader.ToString("C0");
            bygdata_SPI.Text = sdrag.SPI.ToString("N1");

            // Levels use TomVerdi as the main table does: -999 (no value) shows as " - ".
            foreach (SammendragK sk in sdrag.sammendragK)
            {
                DataGridViewRow rad = sammendrag_dgv.Rows[sammendrag_dgv.Rows.Add()];
                rad.Cells[sammendragKilde.Index].Value = sk.kilde.navn;
                rad.Cells[sammendragSPI.Index].Value = sk.SPI;
                rad.Cells[sammendragStilleSide.Index].Value = sk.stilleSide;
                rad.Cells[sammendragLdenUte.Index].Value = clsInMod.TomVerdi(sk.maxLdenUte, -1, "N1");
                rad.Cells[sammendragLeqUte.Index].Value = clsInMod.TomVerdi(sk.maxLeqUte, -1, "N1");
                rad.Cells[sammendragLmaxUte.Index].Value = clsInMod.TomVerdi(sk.maxLmaxUte, -1, "N1");
                rad.Cells[sammendragL5AUte.Index].Value = clsInMod.TomVerdi(sk.maxL5AUte, -1, "N1");
                rad.Cells[sammendragLeqInne.Index].Value = clsInMod.TomVerdi(sk.maxLeqInne, -1, "N1");
                rad.Cells[sammendragLmaxInne.Index].Value = clsInMod.TomVerdi(sk.maxLmaxInne, -1, "N1");
                rad.Cells[sammendragNA45Inne.Index].Value = clsInMod.TomVerdi(sk.maxNA45Inne, -1, "N1");
            }
        }

        private void EndretTab(object sender, EventArgs e)
        {
            // The chart and the element description follow the current row only while the element
            // tab is shown, so they are refreshed when it is selected.
            OppdaterGraf();
            zedGraphControl1.Refresh();
            OppdaterElementBeskrivelse();
        }

        /// <summary>
        /// Markerer at bygningene i minnet er endret
        /// </summary>
        private void MarkerEndret()
        {
            lock (clsInMod.SignalLock)
                InModSignal.InModStatus.BygningerErEndret = true;
        }
        #endregion

        #region Situasjonsdata (tiltak og kostnader)
        /// <summary>
        /// Viser situasjonsdata (Tiltak) for bygningen i valgt situasjon
        /// </summary>
        private void OppdaterTiltak(Bygning bygn, Situasjon sit)
        {
            if (IsUpdatingTiltak)
                return;
            Tiltak tlt = sit != null ? bygn.FinnTiltak(sit) : null;
            bool harTiltak = tlt != null;
            // "Legg til situasjon" creates the situation data when the building has none
            tiltak_AddTiltak.Enabled = !harTiltak && sit != null && KanEndre;
            panel1.Enabled = harTiltak;
            tiltak_txtDatoTiltak.Enabled = harTiltak;
            tiltak_txtOrigBeregning.Enabled = harTiltak;
            tiltak_txtPrognoseÅr.Enabled = harTiltak;

            // The text boxes are bound to the Tiltak object itself, so typing there updates it.
            // They are bound again only when another Tiltak is shown: the change notice of a
            // text box's own write comes back here, and must not remove the binding doing it.
            if (tlt != valgtTiltak || tlt == null)
            {
                CU.FjernBindinger(tiltak_SituasjonsBeskrivelseTextBox);
                CU.FjernBindinger(tiltak_txtDatoTiltak);
                CU.FjernBindinger(tiltak_txtOrigBeregning);
                CU.FjernBindinger(tiltak_txtPrognoseÅr);
                if (harTiltak)
                {
                    tiltak_SituasjonsBeskrivelseTextBox.DataBindings.Add(new Binding("Text", tlt, "beskrivelse"));
                    BindDato(tiltak_txtDatoTiltak, tlt, "tiltakdato");
                    BindDato(tiltak_txtOrigBeregning, tlt, "origBeregningsdato");
                    tiltak_txtPrognoseÅr.DataBindings.Add(new Binding("Text", tlt, "prognoseÅr", true));
                }
                else
                {
                    tiltak_SituasjonsBeskrivelseTextBox.Text = "";
                    tiltak_txtDatoTiltak.Text = "";
                    tiltak_txtOrigBeregning.Text = "";
                    tiltak_txtPrognoseÅr.Text = "";
                }
            }
            bool nyttTiltak = tlt != valgtTiltak;
            valgtTiltak = tlt;

            IsFillingTiltak = true;
            try
            {
                // A category is checked when the measure list holds its type; the list items are
                // the types' descriptions (konfigurasjon.lovligeTiltak).
                foreach (CheckedListBox clb in new CheckedListBox[] { checkedListBox1, checkedListBox2 })
                    for (int i = 0; i < clb.Items.Count; i++)
                        clb.SetItemChecked(i, harTiltak && FinnTiltakstype(tlt, clb.Items[i].ToString()) != null);
                OppdaterKostnader(nyttTiltak);
                OppdaterKostnadSum();
            }
            finally
            {
                IsFillingTiltak = false;
            }
        }

        /// <summary>
        /// Fyller kostnadstabellen, én rad per kostnadspost (raden har kostnaden som Tag). The rows
        /// are made again only for another Tiltak or another set of cost items; otherwise only
        /// the values are put back (not while a cell is being edited).
        /// </summary>
        private void OppdaterKostnader(bool nyttTiltak)
        {
            bool sammeRader = !nyttTiltak && valgtTiltak != null && kostnad_dgv.Rows.Count == valgtTiltak.kostnader.Count;
            for (int i = 0; sammeRader && i < kostnad_dgv.Rows.Count; i++)
                sammeRader = kostnad_dgv.Rows[i].Tag == valgtTiltak.kostnader[i];
            if (sammeRader)
            {
                if (kostnad_dgv.IsCurrentCellInEditMode)
                    return;
                for (int i = 0; i < kostnad_dgv.Rows.Count; i++)
                {
                    kostnad_dgv.Rows[i].Cells[kostnadspost.Index].Value = valgtTiltak.kostnader[i].kostnadspost;
                    kostnad_dgv.Rows[i].Cells[beløp.Index].Value = valgtTiltak.kostnader[i].beløp;
                }
                return;
            }
            kostnad_dgv.Rows.Clear();
            if (valgtTiltak == null)
                return;
            foreach (Situasjonskostnad kost in valgtTiltak.kostnader)
            {
                DataGridViewRow rad = kostnad_dgv.Rows[kostnad_dgv.Rows.Add(kost.kostnadspost, kost.beløp)];
                rad.Tag = kost;
            }
        }

        /// <summary>
        /// Tiltakstypen i tiltakslisten med denne beskrivelsen, eller null
        /// </summary>
        private Tiltakstype FinnTiltakstype(Tiltak tlt, string beskrivelse)
        {
            foreach (Tiltakstype tt in tlt.tiltaksliste)
                if (tt.type.parameterbeskrivelse.Trim().ToUpper() == beskrivelse.ToUpper())
                    return tt;
            return null;
        }

        private void OppdaterKostnadSum()
        {
            tiltak_SumSituasjonKostnadTextBox.Text = valgtTiltak != null ? valgtTiltak.HentSumKostnader().ToString("C0") : "";
        }

        /// <summary>
        /// After a change to the situation data: the buildings are marked as changed, and the
        /// sum and the summary are shown again (the building makes its summaries again when a
        /// Tiltak changes).
        /// </summary>
        private void TiltakEndret()
        {
            MarkerEndret();
            OppdaterKostnadSum();
            if (bygningBindingSource.Count > 0)
                OppdaterSammendrag((Bygning)bygningBindingSource[0], HentValgtSituasjon(), clsInMod.UseReducedSpectrum);
        }

        private void tiltak_AddTiltak_Click(object sender, EventArgs e)
        {
            if (bygningBindingSource.Count == 0)
                return;
            Bygning bygn = (Bygning)bygningBindingSource[0];
            Situasjon sit = HentValgtSituasjon();
            // Only one set of situation data per building and situation
            if (sit == null || bygn.FinnTiltak(sit) != null)
                return;
            bygn.tiltak.Add(new Tiltak(bygn, Guid.NewGuid().ToByteArray(), sit));
            OppdaterTiltak(bygn, sit);
            TiltakEndret();
        }

        private void checkedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (IsFillingTiltak)
                return;
            if (valgtTiltak == null)
            {
                e.NewValue = e.CurrentValue;
                return;
            }
            string beskrivelse = ((CheckedListBox)sender).Items[e.Index].ToString();
            Tiltakstype tt = FinnTiltakstype(valgtTiltak, beskrivelse);
            IsUpdatingTiltak = true;
            try
            {
                if (e.NewValue == CheckState.Checked)
                {
                    if (tt != null)
                        return;
                    Parametertype typ = valgtTiltak.bygning.konfigurasjon.lovligeTiltak.FinnParameterBeskrivelse(beskrivelse);
                    if (typ == null)
                    {
                        MessageBox.Show("Tiltaket '" + beskrivelse + "' finnes ikke blant lovlige tiltak i konfigurasjonen", "Tiltak", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        e.NewValue = e.CurrentValue;
                        return;
                    }
                    valgtTiltak.tiltaksliste.Add(new Tiltakstype(valgtTiltak, Guid.NewGuid().ToByteArray(), typ));
                }
                else
                {
                    if (tt == null)
                        return;
                    valgtTiltak.tiltaksliste.Remove(tt);
                }
            }
            finally
            {
                IsUpdatingTiltak = false;
            }
            TiltakEndret();
        }

        /// <summary>
        /// Tolker et beløp skrevet inn i kostnadstabellen (tall eller valutaformat)
        /// </summary>
        private static double TolkBeløp(object verdi)
        {
            if (verdi is string tekst)
                return double.Parse(tekst, NumberStyles.Currency, CultureInfo.CurrentCulture);
            return Convert.ToDouble(verdi);
        }

        private void DataGridView_Kostnad_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView mydgv = (DataGridView)sender;
            if (e.RowIndex < 0 || !(mydgv.Rows[e.RowIndex].Tag is Situasjonskostnad kost))
                return;
            DataGridViewCell celle = mydgv[e.ColumnIndex, e.RowIndex];
            IsUpdatingTiltak = true;
            try
            {
                if (e.ColumnIndex == kostnadspost.Index)
                {
                    kost.kostnadspost = Convert.ToString(celle.Value);
                }
                else if (e.ColumnIndex == beløp.Index)
                {
                    double nyttBeløp;
                    try
                    {
                        nyttBeløp = TolkBeløp(celle.Value);
                    }
                    catch
                    {
                        // Kunne ikke tolke beløpet, beholder verdien i modellen
                        nyttBeløp = kost.beløp;
                    }
                    kost.beløp = nyttBeløp;
                    // The cell gets the number back, so the column's currency format applies
                    celle.Value = kost.beløp;
                }
            }
            finally
            {
                IsUpdatingTiltak = false;
            }
            TiltakEndret();
        }

        private void LeggTilKostnad(object sender, EventArgs e)
        {
            if (valgtTiltak == null)
                return;
            valgtTiltak.kostnader.Add(new Situasjonskostnad(valgtTiltak, Guid.NewGuid().ToByteArray(), 0, ""));
            OppdaterKostnader(false);
            kostnad_dgv.CurrentCell = kostnad_dgv.Rows[kostnad_dgv.Rows.Count - 1].Cells[kostnadspost.Index];
            TiltakEndret();
        }

        private void SlettKostnad(object sender, EventArgs e)
        {
            if (valgtTiltak == null || kostnad_dgv.CurrentRow == null || !(kostnad_dgv.CurrentRow.Tag is Situasjonskostnad kost))
                return;
            if (MessageBox.Show("Ønsker du å slette kostnadsposten '" + kost.kostnadspost + "'?", "Slett kostnadspost?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;
            valgtTiltak.kostnader.Remove(kost);
            OppdaterKostnader(false);
            TiltakEndret();
        }

        /// <summary>
        /// Limer inn tekst fra utklippstavlen i kostnadstabellen (kolonnene kostnadspost og beløp),
        /// fra øverste venstre valgte celle. Rader utenfor tabellen tas ikke med.
        /// </summary>
        private void PasteClipboard2KostDGV(DataGridView dgv)
        {
            if (valgtTiltak == null || dgv.CurrentCell == null)
                return;
            int currRow = dgv.CurrentCell.RowIndex;
            int currCol = dgv.CurrentCell.ColumnIndex;
            int minR = currRow, minC = currCol;
            foreach (DataGridViewCell cell in dgv.SelectedCells)
            {
                if (cell.RowIndex < minR)
                    minR = cell.RowIndex;
                if (cell.ColumnIndex < minC)
                    minC = cell.ColumnIndex;
            }
            IsUpdatingTiltak = true;
            try
            {
                int R = minR;
                foreach (string row in Clipboard.GetText().Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (R >= dgv.RowCount)
                        break;
                    Situasjonskostnad kost = (Situasjonskostnad)dgv.Rows[R].Tag;
                    string[] values = row.Split(new char[] { '\t' });
                    for (int i = 0; i < values.Length; i++)
                    {
                        int C = minC + i;
                        if (C >= dgv.ColumnCount)
                            break;
                        if (C == kostnadspost.Index)
                            kost.kostnadspost = values[i];
                        else if (C == beløp.Index)
                            kost.beløp = TolkBeløp(values[i]);
                    }
                    R++;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Feil ved innliming av innhold fra utklippstavle:\n\n" + ex.Message, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                IsUpdatingTiltak = false;
                // The cells are filled again from the model, and the cursor is put back
                OppdaterKostnader(false);
                TiltakEndret();
                dgv.Focus();
                if (currRow < dgv.RowCount && currCol < dgv.ColumnCount)
                    dgv.CurrentCell = dgv[currCol, currRow];
            }
        }
        #endregion
    }
}
