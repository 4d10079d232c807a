using System.Windows.Forms;

namespace Innemodul
{
    partial class frmByggDetaljer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
		private DataGridViewTextBoxColumn opprinnelse;
		private DataGridViewTextBoxColumn konstruksjonsID;
		private DataGridViewTextBoxColumn kortnavn;
		private DataGridViewTextBoxColumn dato;
		private DataGridViewComboBoxColumn kategori;
		private DataGridViewTextBoxColumn beskrivelse;
		private DataGridViewTextBoxColumn rw;
		private DataGridViewTextBoxColumn ctr505000;
		private DataGridViewTextBoxColumn ctr1003150;
		private DataGridViewTextBoxColumn R25Hz;
		private DataGridViewTextBoxColumn R31_5Hz;
		private DataGridViewTextBoxColumn R40Hz;
		private DataGridViewTextBoxColumn R50Hz;
		private DataGridViewTextBoxColumn R63Hz;
		private DataGridViewTextBoxColumn R80Hz;
		private DataGridViewTextBoxColumn R100Hz;
		private DataGridViewTextBoxColumn R125Hz;
		private DataGridViewTextBoxColumn R160Hz;
		private DataGridViewTextBoxColumn R200Hz;
		private DataGridViewTextBoxColumn R250Hz;
		private DataGridViewTextBoxColumn R315Hz;
		private DataGridViewTextBoxColumn R400Hz;
		private DataGridViewTextBoxColumn R500Hz;
		private DataGridViewTextBoxColumn R630Hz;
		private DataGridViewTextBoxColumn R800Hz;
		private DataGridViewTextBoxColumn R1kHz;
		private DataGridViewTextBoxColumn R1_25kHz;
		private DataGridViewTextBoxColumn R1_6kHz;
		private DataGridViewTextBoxColumn R2kHz;
		private DataGridViewTextBoxColumn R2_5kHz;
		private DataGridViewTextBoxColumn R3_15kHz;
		private DataGridViewTextBoxColumn R4kHz;
		private DataGridViewTextBoxColumn R5kHz;
		private DataGridViewTextBoxColumn R6_3kHz;
		private DataGridViewTextBoxColumn R8kHz;
		private DataGridViewTextBoxColumn R10kHz;
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
		/// <param name="disposing">true if managed resources should be 
		/// disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
		/// <summary>
		/// Required method for Designer support - do not modify the contents
		/// of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Innemodul.frmByggDetaljer));
			System.Windows.Forms.Label posisjonELabel;
			System.Windows.Forms.Label posisjonNLabel;
			System.Windows.Forms.Label sPILabel;
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle12 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle13 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle14 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle15 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle16 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle17 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle18 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle19 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle20 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle21 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle22 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle23 = new System.Windows.Forms.DataGridViewCellStyle();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.TSsitlabel = new System.Windows.Forms.ToolStripLabel();
			this.TScmbSituasjon = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.TSVerktøy = new System.Windows.Forms.ToolStripDropDownButton();
			this.TSNullstillSettings = new System.Windows.Forms.ToolStripMenuItem();
			this.TSHjelp = new System.Windows.Forms.ToolStripButton();
			tabPageReferanse = new System.Windows.Forms.TabPage();
			gbxKommentarer = new System.Windows.Forms.GroupBox();
			bygdata_kommentarerTextBox = new System.Windows.Forms.TextBox();
			this.bygningBindingSource = new System.Windows.Forms.BindingSource(this.components);
			gbxByggdata = new System.Windows.Forms.GroupBox();
			this.label8 = new System.Windows.Forms.Label();
			this.bygdata_datoKodeTextBox = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			posisjonELabel = new System.Windows.Forms.Label();
			this.bygdata_posisjonETextBox = new System.Windows.Forms.TextBox();
			posisjonNLabel = new System.Windows.Forms.Label();
			this.bygdata_posisjonNTextBox = new System.Windows.Forms.TextBox();
			this.bygdata_datoByggTextBox = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.bygdata_etasjerTextBox = new System.Windows.Forms.TextBox();
			this.bygdata_bygtypeTextBox = new System.Windows.Forms.TextBox();
			this.label16 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.bygdata_kommuneTextBox = new System.Windows.Forms.TextBox();
			this.label14 = new System.Windows.Forms.Label();
			this.bygdata_bygnrTextBox = new System.Windows.Forms.TextBox();
			this.bygdata_bnrTextBox = new System.Windows.Forms.TextBox();
			this.bygdata_gnrTextBox = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.bygdata_adresseTextBox = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			gbxSammendrag = new System.Windows.Forms.GroupBox();
			this.bygdata_antallBoenheter = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.bygdata_hartiltak = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.bygdata_dombruk = new System.Windows.Forms.Label();
			this.bygdata_antallRom = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.bygdata_sumKostnad = new System.Windows.Forms.Label();
			this.bygdata_SPI = new System.Windows.Forms.Label();
			this.label35 = new System.Windows.Forms.Label();
			sPILabel = new System.Windows.Forms.Label();
			this.sammendrag_dgv = new System.Windows.Forms.DataGridView();
			this.sammendragKilde = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.sammendragSPI = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.sammendragStilleSide = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.sammendragLdenUte = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.sammendragLeqUte = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.sammendragLmaxUte = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.sammendragL5AUte = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.sammendragLeqInne = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.sammendragLmaxInne = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.sammendragNA45Inne = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.bygdata_antallBruksenheter = new System.Windows.Forms.Label();
			this.bygdata_antallPersoner = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			gbxBeskrivelse = new System.Windows.Forms.GroupBox();
			bygdata_beskrivelseTextBox = new System.Windows.Forms.TextBox();
			tabBygning = new System.Windows.Forms.TabControl();
			this.helpByggDetalj = new System.Windows.Forms.HelpProvider();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolStripFreqFlag = new System.Windows.Forms.ToolStripStatusLabel();
			this.dummyMenu = new System.Windows.Forms.MenuStrip();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.tabPageBygningselement = new System.Windows.Forms.TabPage();
			this.KopierTilDBButton = new System.Windows.Forms.Button();
			this.SlettUbrukteButton = new System.Windows.Forms.Button();
			this.byggelement_beskrivelsegroupbox = new System.Windows.Forms.GroupBox();
			this.byggelement_beskrivelsetextbox = new System.Windows.Forms.TextBox();
			this.byggelement_skissegroupBox = new System.Windows.Forms.GroupBox();
			this.elem_skissebox = new CommonUtils.AspectRatioPictureBox();
			this.kopierBygningselementButton = new System.Windows.Forms.Button();
			this.slettBygningselementButton = new System.Windows.Forms.Button();
			this.nyttBygningselementButton = new System.Windows.Forms.Button();
			this.bygningselement_spektergroupBox = new System.Windows.Forms.GroupBox();
			this.zedGraphControl1 = new ZedGraph.ZedGraphControl();
			this.groupBox20 = new System.Windows.Forms.GroupBox();
			this.elem_dgv = new System.Windows.Forms.DataGridView();
			this.tabPageInnendørs = new System.Windows.Forms.TabPage();
			this.tiltak_lblPrognoseÅr = new System.Windows.Forms.Label();
			this.tiltak_txtPrognoseÅr = new System.Windows.Forms.TextBox();
			this.tiltak_AddTiltak = new System.Windows.Forms.Button();
			this.tiltak_txtDatoTiltak = new System.Windows.Forms.TextBox();
			this.tiltak_txtOrigBeregning = new System.Windows.Forms.TextBox();
			this.tiltak_lbltiltak = new System.Windows.Forms.Label();
			this.tiltak_lblorigberegn = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.gbxTiltakKat = new System.Windows.Forms.GroupBox();
			this.checkedListBox2 = new System.Windows.Forms.CheckedListBox();
			this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
			this.label34 = new System.Windows.Forms.Label();
			this.label21 = new System.Windows.Forms.Label();
			this.kostnad_dgv = new System.Windows.Forms.DataGridView();
			this.kostnadspost = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.beløp = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.btnDel = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.gbxByggSitBeskrivelse = new System.Windows.Forms.GroupBox();
			this.tiltak_SituasjonsBeskrivelseTextBox = new System.Windows.Forms.TextBox();
			this.label20 = new System.Windows.Forms.Label();
			this.tiltak_SumSituasjonKostnadTextBox = new System.Windows.Forms.TextBox();
			this.opprinnelse = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.konstruksjonsID = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.kortnavn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dato = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.kategori = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.beskrivelse = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.rw = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ctr505000 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ctr1003150 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R25Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R31_5Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R40Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R50Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R63Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R80Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R100Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R125Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R160Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R200Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R250Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R315Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R400Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R500Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R630Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R800Hz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R1kHz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R1_25kHz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R1_6kHz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R2kHz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R2_5kHz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R3_15kHz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R4kHz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R5kHz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R6_3kHz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R8kHz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.R10kHz = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.toolStrip.SuspendLayout();
			tabPageReferanse.SuspendLayout();
			gbxKommentarer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bygningBindingSource)).BeginInit();
			gbxByggdata.SuspendLayout();
			gbxSammendrag.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sammendrag_dgv)).BeginInit();
			gbxBeskrivelse.SuspendLayout();
			tabBygning.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.tabPageBygningselement.SuspendLayout();
			this.byggelement_beskrivelsegroupbox.SuspendLayout();
			this.byggelement_skissegroupBox.SuspendLayout();
			this.bygningselement_spektergroupBox.SuspendLayout();
			this.groupBox20.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.elem_dgv)).BeginInit();
			this.tabPageInnendørs.SuspendLayout();
			this.panel1.SuspendLayout();
			this.gbxTiltakKat.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.kostnad_dgv)).BeginInit();
			this.gbxByggSitBeskrivelse.SuspendLayout();
			this.dummyMenu.SuspendLayout();
			this.SuspendLayout();
			// posisjonELabel
			// 
			posisjonELabel.AutoSize = true;
			posisjonELabel.Location = new System.Drawing.Point(370, 54);
			posisjonELabel.Name = "posisjonELabel";
			posisjonELabel.Size = new System.Drawing.Size(65, 13);
			posisjonELabel.TabIndex = 10;
			posisjonELabel.Text = "Posisjon Øst";
			posisjonELabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// posisjonNLabel
			// 
			posisjonNLabel.AutoSize = true;
			posisjonNLabel.Location = new System.Drawing.Point(363, 73);
			posisjonNLabel.Name = "posisjonNLabel";
			posisjonNLabel.Size = new System.Drawing.Size(72, 13);
			posisjonNLabel.TabIndex = 16;
			posisjonNLabel.Text = "Posisjon Nord";
			posisjonNLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// sPILabel
			// 
			sPILabel.AutoSize = true;
			sPILabel.Location = new System.Drawing.Point(432, 64);
			sPILabel.Name = "sPILabel";
			sPILabel.Size = new System.Drawing.Size(54, 13);
			sPILabel.TabIndex = 12;
			sPILabel.Text = "Total SPI:";
			sPILabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// toolStrip
			// 
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSsitlabel,
            this.TScmbSituasjon,
            this.toolStripSeparator1,
            this.TSVerktøy,
            this.TSHjelp});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(557, 25);
			this.toolStrip.TabIndex = 0;
			this.toolStrip.Text = "toolStrip";
			// 
			// TSsitlabel
			// 
			this.TSsitlabel.Name = "TSsitlabel";
			this.TSsitlabel.Size = new System.Drawing.Size(58, 22);
			this.TSsitlabel.Text = "Situasjon:";
			// 
			// TScmbSituasjon
			// 
			this.TScmbSituasjon.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.TScmbSituasjon.Name = "TScmbSituasjon";
			this.TScmbSituasjon.Size = new System.Drawing.Size(121, 25);
			this.TScmbSituasjon.SelectedIndexChanged += new System.EventHandler(this.TScmbSituasjon_SelectedIndexChanged);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// TSVerktøy
			// 
			this.TSVerktøy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.TSVerktøy.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSNullstillSettings});
			this.TSVerktøy.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.TSVerktøy.Name = "TSVerktøy";
			this.TSVerktøy.Size = new System.Drawing.Size(60, 22);
			this.TSVerktøy.Text = "Verktøy";
			// 
			// TSNullstillSettings
			// 
			this.TSNullstillSettings.Name = "TSNullstillSettings";
			this.TSNullstillSettings.Size = new System.Drawing.Size(213, 22);
			this.TSNullstillSettings.Text = "Nullstill brukerinnstillinger";
			this.TSNullstillSettings.Click += new System.EventHandler(this.TSNullstillSettings_Click);
			// 
			// TSHjelp
			// 
			this.TSHjelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.TSHjelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.TSHjelp.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.TSHjelp.Name = "TSHjelp";
			this.TSHjelp.Size = new System.Drawing.Size(39, 22);
			this.TSHjelp.Text = "Hjelp";
			this.TSHjelp.Click += new System.EventHandler(this.TSHjelp_Click);
			// 
			// tabPageReferanse
			// 
			tabPageReferanse.BackColor = System.Drawing.SystemColors.Control;
			tabPageReferanse.Controls.Add(gbxKommentarer);
			tabPageReferanse.Controls.Add(gbxByggdata);
			tabPageReferanse.Controls.Add(gbxSammendrag);
			tabPageReferanse.Controls.Add(gbxBeskrivelse);
			tabPageReferanse.Location = new System.Drawing.Point(4, 22);
			tabPageReferanse.Name = "tabPageReferanse";
			tabPageReferanse.Padding = new System.Windows.Forms.Padding(3);
			tabPageReferanse.Size = new System.Drawing.Size(549, 514);
			tabPageReferanse.TabIndex = 0;
			tabPageReferanse.Text = "Bygningsdata";
			// 
			// gbxKommentarer
			// 
			gbxKommentarer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			gbxKommentarer.Controls.Add(bygdata_kommentarerTextBox);
			gbxKommentarer.Location = new System.Drawing.Point(8, 218);
			gbxKommentarer.Name = "gbxKommentarer";
			gbxKommentarer.Size = new System.Drawing.Size(533, 77);
			gbxKommentarer.TabIndex = 2;
			gbxKommentarer.TabStop = false;
			gbxKommentarer.Text = "Kommentarer";
			// 
			// bygdata_kommentarerTextBox
			// 
			bygdata_kommentarerTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			bygdata_kommentarerTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bygningBindingSource, "kommentarer", true));
			bygdata_kommentarerTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			bygdata_kommentarerTextBox.Location = new System.Drawing.Point(3, 16);
			bygdata_kommentarerTextBox.Multiline = true;
			bygdata_kommentarerTextBox.Name = "bygdata_kommentarerTextBox";
			bygdata_kommentarerTextBox.Size = new System.Drawing.Size(527, 58);
			bygdata_kommentarerTextBox.TabIndex = 0;
			// 
			// bygningBindingSource
			// 
			this.bygningBindingSource.DataSource = typeof(Innemodul.Bygning);
			// 
			// gbxByggdata
			// 
			gbxByggdata.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			gbxByggdata.BackColor = System.Drawing.Color.Transparent;
			gbxByggdata.Controls.Add(this.label8);
			gbxByggdata.Controls.Add(this.bygdata_datoKodeTextBox);
			gbxByggdata.Controls.Add(this.label7);
			gbxByggdata.Controls.Add(posisjonELabel);
			gbxByggdata.Controls.Add(this.bygdata_posisjonETextBox);
			gbxByggdata.Controls.Add(posisjonNLabel);
			gbxByggdata.Controls.Add(this.bygdata_posisjonNTextBox);
			gbxByggdata.Controls.Add(this.bygdata_datoByggTextBox);
			gbxByggdata.Controls.Add(this.label13);
			gbxByggdata.Controls.Add(this.bygdata_etasjerTextBox);
			gbxByggdata.Controls.Add(this.bygdata_bygtypeTextBox);
			gbxByggdata.Controls.Add(this.label16);
			gbxByggdata.Controls.Add(this.label17);
			gbxByggdata.Controls.Add(this.bygdata_kommuneTextBox);
			gbxByggdata.Controls.Add(this.label14);
			gbxByggdata.Controls.Add(this.bygdata_bygnrTextBox);
			gbxByggdata.Controls.Add(this.bygdata_bnrTextBox);
			gbxByggdata.Controls.Add(this.bygdata_gnrTextBox);
			gbxByggdata.Controls.Add(this.label12);
			gbxByggdata.Controls.Add(this.label11);
			gbxByggdata.Controls.Add(this.label10);
			gbxByggdata.Controls.Add(this.bygdata_adresseTextBox);
			gbxByggdata.Controls.Add(this.label9);
			gbxByggdata.Location = new System.Drawing.Point(8, 10);
			gbxByggdata.Name = "gbxByggdata";
			gbxByggdata.Size = new System.Drawing.Size(533, 119);
			gbxByggdata.TabIndex = 0;
			gbxByggdata.TabStop = false;
			gbxByggdata.Text = "Generelle bygningsdata";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(424, 92);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(10, 13);
			this.label8.TabIndex = 22;
			this.label8.Text = ")";
			this.label8.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// bygdata_datoKodeTextBox
			// 
			this.bygdata_datoKodeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.bygdata_datoKodeTextBox.Location = new System.Drawing.Point(392, 92);
			this.bygdata_datoKodeTextBox.Name = "bygdata_datoKodeTextBox";
			this.bygdata_datoKodeTextBox.Size = new System.Drawing.Size(26, 13);
			this.bygdata_datoKodeTextBox.TabIndex = 21;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(321, 92);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(65, 13);
			this.label7.TabIndex = 20;
			this.label7.Text = "( statuskode";
			this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// bygdata_posisjonETextBox
			// 
			this.bygdata_posisjonETextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.bygdata_posisjonETextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bygningBindingSource, "posisjonE", true));
			this.bygdata_posisjonETextBox.Location = new System.Drawing.Point(441, 54);
			this.bygdata_posisjonETextBox.Name = "bygdata_posisjonETextBox";
			this.bygdata_posisjonETextBox.Size = new System.Drawing.Size(86, 13);
			this.bygdata_posisjonETextBox.TabIndex = 11;
			// 
			// bygdata_posisjonNTextBox
			// 
			this.bygdata_posisjonNTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.bygdata_posisjonNTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bygningBindingSource, "posisjonN", true));
			this.bygdata_posisjonNTextBox.Location = new System.Drawing.Point(441, 73);
			this.bygdata_posisjonNTextBox.Name = "bygdata_posisjonNTextBox";
			this.bygdata_posisjonNTextBox.Size = new System.Drawing.Size(86, 13);
			this.bygdata_posisjonNTextBox.TabIndex = 17;
			// 
			// bygdata_datoByggTextBox
			// 
			this.bygdata_datoByggTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.bygdata_datoByggTextBox.Location = new System.Drawing.Point(250, 92);
			this.bygdata_datoByggTextBox.Name = "bygdata_datoByggTextBox";
			this.bygdata_datoByggTextBox.Size = new System.Drawing.Size(65, 13);
			this.bygdata_datoByggTextBox.TabIndex = 19;
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(159, 92);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(85, 13);
			this.label13.TabIndex = 18;
			this.label13.Text = "Dato for bygning";
			this.label13.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// bygdata_etasjerTextBox
			// 
			this.bygdata_etasjerTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.bygdata_etasjerTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bygningBindingSource, "antallEtasjer", true));
			this.bygdata_etasjerTextBox.Location = new System.Drawing.Point(250, 73);
			this.bygdata_etasjerTextBox.Name = "bygdata_etasjerTextBox";
			this.bygdata_etasjerTextBox.Size = new System.Drawing.Size(65, 13);
			this.bygdata_etasjerTextBox.TabIndex = 15;
			// 
			// bygdata_bygtypeTextBox
			// 
			this.bygdata_bygtypeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.bygdata_bygtypeTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bygningBindingSource, "bygningstype", true));
			this.bygdata_bygtypeTextBox.Location = new System.Drawing.Point(250, 54);
			this.bygdata_bygtypeTextBox.Name = "bygdata_bygtypeTextBox";
			this.bygdata_bygtypeTextBox.Size = new System.Drawing.Size(65, 13);
			this.bygdata_bygtypeTextBox.TabIndex = 9;
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(177, 73);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(67, 13);
			this.label16.TabIndex = 14;
			this.label16.Text = "Antall etasjer";
			this.label16.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(174, 54);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(70, 13);
			this.label17.TabIndex = 8;
			this.label17.Text = "Bygningstype";
			this.label17.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// bygdata_kommuneTextBox
			// 
			this.bygdata_kommuneTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.bygdata_kommuneTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bygningBindingSource, "kommune", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "0000"));
			this.bygdata_kommuneTextBox.Location = new System.Drawing.Point(74, 16);
			this.bygdata_kommuneTextBox.Name = "bygdata_kommuneTextBox";
			this.bygdata_kommuneTextBox.Size = new System.Drawing.Size(65, 13);
			this.bygdata_kommuneTextBox.TabIndex = 1;
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(14, 16);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(54, 13);
			this.label14.TabIndex = 0;
			this.label14.Text = "Kommune";
			this.label14.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// bygdata_bygnrTextBox
			// 
			this.bygdata_bygnrTextBox.BackColor = System.Drawing.SystemColors.Control;
			this.bygdata_bygnrTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.bygdata_bygnrTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bygningBindingSource, "bygningsnummer", true));
			this.bygdata_bygnrTextBox.Location = new System.Drawing.Point(250, 16);
			this.bygdata_bygnrTextBox.Name = "bygdata_bygnrTextBox";
			this.bygdata_bygnrTextBox.ReadOnly = true;
			this.bygdata_bygnrTextBox.Size = new System.Drawing.Size(115, 13);
			this.bygdata_bygnrTextBox.TabIndex = 3;
			this.bygdata_bygnrTextBox.TabStop = false;
			// 
			// bygdata_bnrTextBox
			// 
			this.bygdata_bnrTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.bygdata_bnrTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bygningBindingSource, "bruksnummer", true));
			this.bygdata_bnrTextBox.Location = new System.Drawing.Point(74, 73);
			this.bygdata_bnrTextBox.Name = "bygdata_bnrTextBox";
			this.bygdata_bnrTextBox.Size = new System.Drawing.Size(65, 13);
			this.bygdata_bnrTextBox.TabIndex = 13;
			// 
			// bygdata_gnrTextBox
			// 
			this.bygdata_gnrTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.bygdata_gnrTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bygningBindingSource, "gårdsnummer", true));
			this.bygdata_gnrTextBox.Location = new System.Drawing.Point(74, 54);
			this.bygdata_gnrTextBox.Name = "bygdata_gnrTextBox";
			this.bygdata_gnrTextBox.Size = new System.Drawing.Size(65, 13);
			this.bygdata_gnrTextBox.TabIndex = 7;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(22, 73);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(46, 13);
			this.label12.TabIndex = 12;
			this.label12.Text = "Bruksnr.";
			this.label12.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(21, 54);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(47, 13);
			this.label11.TabIndex = 6;
			this.label11.Text = "Gårdsnr.";
			this.label11.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(182, 16);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(62, 13);
			this.label10.TabIndex = 2;
			this.label10.Text = "Bygningsnr.";
			this.label10.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// bygdata_adresseTextBox
			// 
			this.bygdata_adresseTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.bygdata_adresseTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bygningBindingSource, "adresse", true));
			this.bygdata_adresseTextBox.Location = new System.Drawing.Point(74, 35);
			this.bygdata_adresseTextBox.Name = "bygdata_adresseTextBox";
			this.bygdata_adresseTextBox.Size = new System.Drawing.Size(453, 13);
			this.bygdata_adresseTextBox.TabIndex = 5;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(23, 35);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(45, 13);
			this.label9.TabIndex = 4;
			this.label9.Text = "Adresse";
			this.label9.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// gbxSammendrag
			// 
			gbxSammendrag.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			gbxSammendrag.BackColor = System.Drawing.Color.Transparent;
			gbxSammendrag.Controls.Add(this.bygdata_antallBoenheter);
			gbxSammendrag.Controls.Add(this.label6);
			gbxSammendrag.Controls.Add(this.bygdata_hartiltak);
			gbxSammendrag.Controls.Add(this.label5);
			gbxSammendrag.Controls.Add(this.label4);
			gbxSammendrag.Controls.Add(this.bygdata_dombruk);
			gbxSammendrag.Controls.Add(this.bygdata_antallRom);
			gbxSammendrag.Controls.Add(this.label2);
			gbxSammendrag.Controls.Add(this.bygdata_sumKostnad);
			gbxSammendrag.Controls.Add(this.bygdata_SPI);
			gbxSammendrag.Controls.Add(this.label35);
			gbxSammendrag.Controls.Add(sPILabel);
			gbxSammendrag.Controls.Add(this.sammendrag_dgv);
			gbxSammendrag.Controls.Add(this.bygdata_antallBruksenheter);
			gbxSammendrag.Controls.Add(this.bygdata_antallPersoner);
			gbxSammendrag.Controls.Add(this.label3);
			gbxSammendrag.Controls.Add(this.label1);
			gbxSammendrag.Location = new System.Drawing.Point(8, 301);
			gbxSammendrag.Name = "gbxSammendrag";
			gbxSammendrag.Size = new System.Drawing.Size(533, 207);
			gbxSammendrag.TabIndex = 3;
			gbxSammendrag.TabStop = false;
			gbxSammendrag.Text = "Sammendrag for situasjon:";
			// 
			// bygdata_antallBoenheter
			// 
			this.bygdata_antallBoenheter.Location = new System.Drawing.Point(305, 24);
			this.bygdata_antallBoenheter.Name = "bygdata_antallBoenheter";
			this.bygdata_antallBoenheter.Size = new System.Drawing.Size(35, 13);
			this.bygdata_antallBoenheter.TabIndex = 16;
			this.bygdata_antallBoenheter.Text = "2";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(202, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(87, 13);
			this.label6.TabIndex = 15;
			this.label6.Text = "Antall boenheter:";
			this.label6.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// bygdata_hartiltak
			// 
			this.bygdata_hartiltak.Location = new System.Drawing.Point(116, 44);
			this.bygdata_hartiltak.Name = "bygdata_hartiltak";
			this.bygdata_hartiltak.Size = new System.Drawing.Size(35, 13);
			this.bygdata_hartiltak.TabIndex = 7;
			this.bygdata_hartiltak.Text = "Ja";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(202, 44);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(97, 13);
			this.label5.TabIndex = 2;
			this.label5.Text = "Dominerende bruk:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(58, 44);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(52, 13);
			this.label4.TabIndex = 6;
			this.label4.Text = "Har tiltak:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// bygdata_dombruk
			// 
			this.bygdata_dombruk.Location = new System.Drawing.Point(305, 44);
			this.bygdata_dombruk.Name = "bygdata_dombruk";
			this.bygdata_dombruk.Size = new System.Drawing.Size(95, 13);
			this.bygdata_dombruk.TabIndex = 3;
			this.bygdata_dombruk.Text = "Sykehus/eldreinst.";
			// 
			// bygdata_antallRom
			// 
			this.bygdata_antallRom.Location = new System.Drawing.Point(492, 24);
			this.bygdata_antallRom.Name = "bygdata_antallRom";
			this.bygdata_antallRom.Size = new System.Drawing.Size(35, 13);
			this.bygdata_antallRom.TabIndex = 5;
			this.bygdata_antallRom.Text = "3";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(430, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Antall rom:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// bygdata_sumKostnad
			// 
			this.bygdata_sumKostnad.Location = new System.Drawing.Point(116, 64);
			this.bygdata_sumKostnad.Name = "bygdata_sumKostnad";
			this.bygdata_sumKostnad.Size = new System.Drawing.Size(85, 13);
			this.bygdata_sumKostnad.TabIndex = 11;
			this.bygdata_sumKostnad.Text = "kr. 999.999.999";
			// 
			// bygdata_SPI
			// 
			this.bygdata_SPI.Location = new System.Drawing.Point(492, 64);
			this.bygdata_SPI.Name = "bygdata_SPI";
			this.bygdata_SPI.Size = new System.Drawing.Size(35, 13);
			this.bygdata_SPI.TabIndex = 13;
			this.bygdata_SPI.Text = "1.7";
			// 
			// label35
			// 
			this.label35.AutoSize = true;
			this.label35.Location = new System.Drawing.Point(29, 64);
			this.label35.Name = "label35";
			this.label35.Size = new System.Drawing.Size(81, 13);
			this.label35.TabIndex = 10;
			this.label35.Text = "Sum kostnader:";
			this.label35.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// sammendrag_dgv
			// 
			this.sammendrag_dgv.AllowUserToAddRows = false;
			this.sammendrag_dgv.AllowUserToDeleteRows = false;
			this.sammendrag_dgv.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.sammendrag_dgv.BackgroundColor = System.Drawing.Color.Gainsboro;
			this.sammendrag_dgv.BorderStyle = System.Windows.Forms.BorderStyle.None;
			dataGridViewCellStyle12.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle12.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle12.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle12.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle12.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle12.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.sammendrag_dgv.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle12;
			this.sammendrag_dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.sammendrag_dgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.sammendragKilde,
            this.sammendragSPI,
            this.sammendragStilleSide,
            this.sammendragLdenUte,
            this.sammendragLeqUte,
            this.sammendragLmaxUte,
            this.sammendragL5AUte,
            this.sammendragLeqInne,
            this.sammendragLmaxInne,
            this.sammendragNA45Inne});
			dataGridViewCellStyle13.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle13.BackColor = System.Drawing.Color.Gainsboro;
			dataGridViewCellStyle13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle13.ForeColor = System.Drawing.Color.Black;
			dataGridViewCellStyle13.SelectionBackColor = System.Drawing.Color.Gainsboro;
			dataGridViewCellStyle13.SelectionForeColor = System.Drawing.Color.Black;
			dataGridViewCellStyle13.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.sammendrag_dgv.DefaultCellStyle = dataGridViewCellStyle13;
			this.sammendrag_dgv.Location = new System.Drawing.Point(3, 86);
			this.sammendrag_dgv.Name = "sammendrag_dgv";
			this.sammendrag_dgv.ReadOnly = true;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.sammendrag_dgv.RowHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.sammendrag_dgv.RowHeadersWidth = 31;
			this.sammendrag_dgv.Size = new System.Drawing.Size(527, 115);
			this.sammendrag_dgv.TabIndex = 14;
			// 
			// sammendragKilde
			// 
			this.sammendragKilde.DataPropertyName = "kilde.navn";
			this.sammendragKilde.FillWeight = 50F;
			this.sammendragKilde.HeaderText = "Kilde";
			this.sammendragKilde.Name = "sammendragKilde";
			this.sammendragKilde.ReadOnly = true;
			this.sammendragKilde.Width = 50;
			// 
			// sammendragSPI
			// 
			this.sammendragSPI.DataPropertyName = "SPI";
			dataGridViewCellStyle14.Format = "N3";
			dataGridViewCellStyle14.NullValue = null;
			this.sammendragSPI.DefaultCellStyle = dataGridViewCellStyle14;
			this.sammendragSPI.FillWeight = 50F;
			this.sammendragSPI.HeaderText = "SPI";
			this.sammendragSPI.Name = "sammendragSPI";
			this.sammendragSPI.ReadOnly = true;
			this.sammendragSPI.ToolTipText = "Støyplageindeks";
			this.sammendragSPI.Width = 50;
			// 
			// sammendragStilleSide
			// 
			this.sammendragStilleSide.DataPropertyName = "stilleSide";
			this.sammendragStilleSide.FillWeight = 49F;
			this.sammendragStilleSide.HeaderText = "Stille side";
			this.sammendragStilleSide.Name = "sammendragStilleSide";
			this.sammendragStilleSide.ReadOnly = true;
			this.sammendragStilleSide.ToolTipText = "Angir om bygninger har en \"stille side\"";
			this.sammendragStilleSide.Width = 49;
			// 
			// sammendragLdenUte
			// 
			this.sammendragLdenUte.DataPropertyName = "maxLdenUte";
			dataGridViewCellStyle15.Format = "N1";
			this.sammendragLdenUte.DefaultCellStyle = dataGridViewCellStyle15;
			this.sammendragLdenUte.FillWeight = 50F;
			this.sammendragLdenUte.HeaderText = "Lden";
			this.sammendragLdenUte.Name = "sammendragLdenUte";
			this.sammendragLdenUte.ReadOnly = true;
			this.sammendragLdenUte.ToolTipText = "Høyeste Lden-nivå ute, for Bygning, (Situasjon) og Kilde";
			this.sammendragLdenUte.Width = 50;
			// 
			// sammendragLeqUte
			// 
			this.sammendragLeqUte.DataPropertyName = "maxLeqUte";
			dataGridViewCellStyle16.Format = "N1";
			dataGridViewCellStyle16.NullValue = null;
			this.sammendragLeqUte.DefaultCellStyle = dataGridViewCellStyle16;
			this.sammendragLeqUte.FillWeight = 49F;
			this.sammendragLeqUte.HeaderText = "Leq";
			this.sammendragLeqUte.Name = "sammendragLeqUte";
			this.sammendragLeqUte.ReadOnly = true;
			this.sammendragLeqUte.ToolTipText = "Høyeste Leq-nivå ute, for Bygning, (Situasjon) og Kilde";
			this.sammendragLeqUte.Width = 49;
			// 
			// sammendragLmaxUte
			// 
			this.sammendragLmaxUte.DataPropertyName = "maxLmaxUte";
			dataGridViewCellStyle17.Format = "N1";
			this.sammendragLmaxUte.DefaultCellStyle = dataGridViewCellStyle17;
			this.sammendragLmaxUte.FillWeight = 50F;
			this.sammendragLmaxUte.HeaderText = "Lmax";
			this.sammendragLmaxUte.Name = "sammendragLmaxUte";
			this.sammendragLmaxUte.ReadOnly = true;
			this.sammendragLmaxUte.ToolTipText = "Høyeste Lmax-nivå ute, for Bygning, (Situasjon) og Kilde";
			this.sammendragLmaxUte.Width = 50;
			// 
			// sammendragL5AUte
			// 
			this.sammendragL5AUte.DataPropertyName = "maxL5AUte";
			dataGridViewCellStyle18.Format = "N1";
			this.sammendragL5AUte.DefaultCellStyle = dataGridViewCellStyle18;
			this.sammendragL5AUte.FillWeight = 50F;
			this.sammendragL5AUte.HeaderText = "L5A";
			this.sammendragL5AUte.Name = "sammendragL5AUte";
			this.sammendragL5AUte.ReadOnly = true;
			this.sammendragL5AUte.ToolTipText = "Høyeste L5A-nivå (på natt) ute, for Bygning, (Situasjon) og Kilde";
			this.sammendragL5AUte.Width = 50;
			// 
			// sammendragLeqInne
			// 
			this.sammendragLeqInne.DataPropertyName = "maxLeqInne";
			dataGridViewCellStyle19.Format = "N1";
			this.sammendragLeqInne.DefaultCellStyle = dataGridViewCellStyle19;
			this.sammendragLeqInne.FillWeight = 49F;
			this.sammendragLeqInne.HeaderText = "Leq";
			this.sammendragLeqInne.Name = "sammendragLeqInne";
			this.sammendragLeqInne.ReadOnly = true;
			this.sammendragLeqInne.ToolTipText = "Høyeste Leq-nivå inne, for Bygning, (Situasjon) og Kilde";
			this.sammendragLeqInne.Width = 49;
			// 
			// sammendragLmaxInne
			// 
			this.sammendragLmaxInne.DataPropertyName = "maxLmaxInne";
			dataGridViewCellStyle20.Format = "N1";
			dataGridViewCellStyle20.NullValue = null;
			this.sammendragLmaxInne.DefaultCellStyle = dataGridViewCellStyle20;
			this.sammendragLmaxInne.FillWeight = 50F;
			this.sammendragLmaxInne.HeaderText = "Lmax";
			this.sammendragLmaxInne.Name = "sammendragLmaxInne";
			this.sammendragLmaxInne.ReadOnly = true;
			this.sammendragLmaxInne.ToolTipText = "Høyeste Lmax-nivå inne, for Bygning, (Situasjon) og Kilde";
			this.sammendragLmaxInne.Width = 50;
			// 
			// sammendragNA45Inne
			// 
			this.sammendragNA45Inne.DataPropertyName = "maxNA45Inne";
			dataGridViewCellStyle21.Format = "N1";
			this.sammendragNA45Inne.DefaultCellStyle = dataGridViewCellStyle21;
			this.sammendragNA45Inne.FillWeight = 49F;
			this.sammendragNA45Inne.HeaderText = "NA45";
			this.sammendragNA45Inne.Name = "sammendragNA45Inne";
			this.sammendragNA45Inne.ReadOnly = true;
			this.sammendragNA45Inne.ToolTipText = "Høyeste antall hendelser med LAmax over 45 dB (på natt) inne, for Bygning, (Situas" +
    "jon) og Kilde";
			this.sammendragNA45Inne.Width = 49;
			// 
			// bygdata_antallBruksenheter
			// 
			this.bygdata_antallBruksenheter.Location = new System.Drawing.Point(116, 24);
			this.bygdata_antallBruksenheter.Name = "bygdata_antallBruksenheter";
			this.bygdata_antallBruksenheter.Size = new System.Drawing.Size(35, 13);
			this.bygdata_antallBruksenheter.TabIndex = 1;
			this.bygdata_antallBruksenheter.Text = "2";
			// 
			// bygdata_antallPersoner
			// 
			this.bygdata_antallPersoner.Location = new System.Drawing.Point(492, 44);
			this.bygdata_antallPersoner.Name = "bygdata_antallPersoner";
			this.bygdata_antallPersoner.Size = new System.Drawing.Size(35, 17);
			this.bygdata_antallPersoner.TabIndex = 9;
			this.bygdata_antallPersoner.Text = "2.5";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(406, 44);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 13);
			this.label3.TabIndex = 8;
			this.label3.Text = "Antall personer:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(9, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(101, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Antall bruksenheter:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// gbxBeskrivelse
			// 
			gbxBeskrivelse.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			gbxBeskrivelse.Controls.Add(bygdata_beskrivelseTextBox);
			gbxBeskrivelse.Location = new System.Drawing.Point(8, 135);
			gbxBeskrivelse.Name = "gbxBeskrivelse";
			gbxBeskrivelse.Size = new System.Drawing.Size(533, 77);
			gbxBeskrivelse.TabIndex = 1;
			gbxBeskrivelse.TabStop = false;
			gbxBeskrivelse.Text = "Generell beskrivelse av bygningen";
			// 
			// bygdata_beskrivelseTextBox
			// 
			bygdata_beskrivelseTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			bygdata_beskrivelseTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bygningBindingSource, "beskrivelse", true));
			bygdata_beskrivelseTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			bygdata_beskrivelseTextBox.Location = new System.Drawing.Point(3, 16);
			bygdata_beskrivelseTextBox.Multiline = true;
			bygdata_beskrivelseTextBox.Name = "bygdata_beskrivelseTextBox";
			bygdata_beskrivelseTextBox.Size = new System.Drawing.Size(527, 58);
			bygdata_beskrivelseTextBox.TabIndex = 0;
			// 
			// tabBygning
			// 
			tabBygning.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
			tabBygning.Controls.Add(tabPageReferanse);
			tabBygning.Controls.Add(this.tabPageInnendørs);
			tabBygning.Controls.Add(this.tabPageBygningselement);
			tabBygning.Location = new System.Drawing.Point(0, 28);
			tabBygning.Multiline = true;
			tabBygning.Name = "tabBygning";
			tabBygning.SelectedIndex = 0;
			tabBygning.Size = new System.Drawing.Size(557, 540);
			tabBygning.TabIndex = 1;
			tabBygning.SelectedIndexChanged += new System.EventHandler(this.EndretTab);
			// 
			// helpByggDetalj
			// 
			this.helpByggDetalj.HelpNamespace = "ByggDetalj.htm";
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus,
            this.toolStripStatusLabel1,
            this.toolStripFreqFlag});
			this.statusStrip.Location = new System.Drawing.Point(0, 571);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(557, 22);
			this.statusStrip.SizingGrip = false;
			this.statusStrip.TabIndex = 2;
			// 
			// lblStatus
			// 
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(0, 17);
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new System.Drawing.Size(542, 17);
			this.toolStripStatusLabel1.Spring = true;
			// 
			// toolStripFreqFlag
			// 
			this.toolStripFreqFlag.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.toolStripFreqFlag.ForeColor = System.Drawing.Color.Red;
			this.toolStripFreqFlag.Name = "toolStripFreqFlag";
			this.toolStripFreqFlag.Size = new System.Drawing.Size(0, 17);
			// 
			// dummyMenu
			// 
			this.dummyMenu.Location = new System.Drawing.Point(0, 0);
			this.dummyMenu.Name = "dummyMenu";
			this.dummyMenu.Size = new System.Drawing.Size(557, 24);
			this.dummyMenu.TabIndex = 3;
			this.dummyMenu.Text = "menuStrip1";
			this.dummyMenu.Visible = false;
			// 
			// dataGridViewTextBoxColumn1
			// 
			this.dataGridViewTextBoxColumn1.DataPropertyName = "lydisolering";
			this.dataGridViewTextBoxColumn1.HeaderText = "Lydisolering";
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			// 
			// dataGridViewTextBoxColumn2
			// 
			this.dataGridViewTextBoxColumn2.DataPropertyName = "situasjon";
			this.dataGridViewTextBoxColumn2.HeaderText = "situasjon";
			this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			// 
			// dataGridViewTextBoxColumn3
			// 
			this.dataGridViewTextBoxColumn3.DataPropertyName = "fasaderetning";
			this.dataGridViewTextBoxColumn3.HeaderText = "fasaderetning";
			this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
			this.dataGridViewTextBoxColumn3.Width = 90;
			// 
			// tabPageBygningselement
			// 
			this.tabPageBygningselement.BackColor = System.Drawing.SystemColors.Control;
			this.tabPageBygningselement.Controls.Add(this.KopierTilDBButton);
			this.tabPageBygningselement.Controls.Add(this.SlettUbrukteButton);
			this.tabPageBygningselement.Controls.Add(this.byggelement_beskrivelsegroupbox);
			this.tabPageBygningselement.Controls.Add(this.byggelement_skissegroupBox);
			this.tabPageBygningselement.Controls.Add(this.kopierBygningselementButton);
			this.tabPageBygningselement.Controls.Add(this.slettBygningselementButton);
			this.tabPageBygningselement.Controls.Add(this.nyttBygningselementButton);
			this.tabPageBygningselement.Controls.Add(this.bygningselement_spektergroupBox);
			this.tabPageBygningselement.Controls.Add(this.groupBox20);
			this.tabPageBygningselement.Location = new System.Drawing.Point(4, 22);
			this.tabPageBygningselement.Name = "tabPageBygningselement";
			this.tabPageBygningselement.Size = new System.Drawing.Size(549, 514);
			this.tabPageBygningselement.TabIndex = 7;
			this.tabPageBygningselement.Text = "Bygningselementer";
			// 
			// KopierTilDBButton
			// 
			this.KopierTilDBButton.Location = new System.Drawing.Point(200, 10);
			this.KopierTilDBButton.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.KopierTilDBButton.Name = "KopierTilDBButton";
			this.KopierTilDBButton.Size = new System.Drawing.Size(167, 23);
			this.KopierTilDBButton.TabIndex = 4;
			this.KopierTilDBButton.Text = "Kopier til konstruksjonsdatabase";
			this.KopierTilDBButton.UseVisualStyleBackColor = true;
			this.KopierTilDBButton.Click += new System.EventHandler(this.KopierTilDBButton_Click);
			// 
			// SlettUbrukteButton
			// 
			this.SlettUbrukteButton.Location = new System.Drawing.Point(113, 10);
			this.SlettUbrukteButton.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
			this.SlettUbrukteButton.Name = "SlettUbrukteButton";
			this.SlettUbrukteButton.Size = new System.Drawing.Size(81, 23);
			this.SlettUbrukteButton.TabIndex = 3;
			this.SlettUbrukteButton.Text = "Slett ubrukte";
			this.SlettUbrukteButton.UseVisualStyleBackColor = true;
			this.SlettUbrukteButton.Click += new System.EventHandler(this.SlettUbrukteButton_Click);
			// 
			// byggelement_beskrivelsegroupbox
			// 
			this.byggelement_beskrivelsegroupbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.byggelement_beskrivelsegroupbox.Controls.Add(this.byggelement_beskrivelsetextbox);
			this.byggelement_beskrivelsegroupbox.Location = new System.Drawing.Point(334, 381);
			this.byggelement_beskrivelsegroupbox.Name = "byggelement_beskrivelsegroupbox";
			this.byggelement_beskrivelsegroupbox.Size = new System.Drawing.Size(207, 130);
			this.byggelement_beskrivelsegroupbox.TabIndex = 8;
			this.byggelement_beskrivelsegroupbox.TabStop = false;
			this.byggelement_beskrivelsegroupbox.Text = "Beskrivelse";
			// 
			// byggelement_beskrivelsetextbox
			// 
			this.byggelement_beskrivelsetextbox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.byggelement_beskrivelsetextbox.Location = new System.Drawing.Point(3, 16);
			this.byggelement_beskrivelsetextbox.Multiline = true;
			this.byggelement_beskrivelsetextbox.Name = "byggelement_beskrivelsetextbox";
			this.byggelement_beskrivelsetextbox.Size = new System.Drawing.Size(201, 111);
			this.byggelement_beskrivelsetextbox.TabIndex = 0;
			// 
			// byggelement_skissegroupBox
			// 
			this.byggelement_skissegroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.byggelement_skissegroupBox.Controls.Add(this.elem_skissebox);
			this.byggelement_skissegroupBox.Location = new System.Drawing.Point(171, 381);
			this.byggelement_skissegroupBox.Name = "byggelement_skissegroupBox";
			this.byggelement_skissegroupBox.Size = new System.Drawing.Size(157, 130);
			this.byggelement_skissegroupBox.TabIndex = 7;
			this.byggelement_skissegroupBox.TabStop = false;
			this.byggelement_skissegroupBox.Text = "Skisse";
			// 
			// elem_skissebox
			// 
			this.elem_skissebox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.elem_skissebox.Format = null;
			this.elem_skissebox.Location = new System.Drawing.Point(3, 16);
			this.elem_skissebox.Name = "elem_skissebox";
			this.elem_skissebox.Photo = null;
			this.elem_skissebox.Restrict = false;
			this.elem_skissebox.Size = new System.Drawing.Size(151, 111);
			this.elem_skissebox.TabIndex = 0;
			this.elem_skissebox.Text = "aspectRatioPictureBox1";
			this.elem_skissebox.Paint += new System.Windows.Forms.PaintEventHandler(this.byggelement_skisseOnPaint);
			this.elem_skissebox.DoubleClick += new System.EventHandler(this.elem_skissebox_DoubleClick);
			// 
			// kopierBygningselementButton
			// 
			this.kopierBygningselementButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.kopierBygningselementButton.Location = new System.Drawing.Point(81, 10);
			this.kopierBygningselementButton.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.kopierBygningselementButton.Name = "kopierBygningselementButton";
			this.kopierBygningselementButton.Size = new System.Drawing.Size(26, 23);
			this.kopierBygningselementButton.TabIndex = 2;
			this.kopierBygningselementButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.kopierBygningselementButton.UseVisualStyleBackColor = true;
			this.kopierBygningselementButton.Click += new System.EventHandler(this.KopierBygningselement);
			// 
			// slettBygningselementButton
			// 
			this.slettBygningselementButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.slettBygningselementButton.Location = new System.Drawing.Point(49, 10);
			this.slettBygningselementButton.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.slettBygningselementButton.Name = "slettBygningselementButton";
			this.slettBygningselementButton.Size = new System.Drawing.Size(26, 23);
			this.slettBygningselementButton.TabIndex = 1;
			this.slettBygningselementButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.slettBygningselementButton.UseVisualStyleBackColor = true;
			this.slettBygningselementButton.Click += new System.EventHandler(this.SlettBygningselement);
			// 
			// nyttBygningselementButton
			// 
			this.nyttBygningselementButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.nyttBygningselementButton.Location = new System.Drawing.Point(17, 10);
			this.nyttBygningselementButton.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.nyttBygningselementButton.Name = "nyttBygningselementButton";
			this.nyttBygningselementButton.Size = new System.Drawing.Size(26, 23);
			this.nyttBygningselementButton.TabIndex = 0;
			this.nyttBygningselementButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.nyttBygningselementButton.UseVisualStyleBackColor = true;
			this.nyttBygningselementButton.Click += new System.EventHandler(this.LeggTilBygningselement);
			// 
			// bygningselement_spektergroupBox
			// 
			this.bygningselement_spektergroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.bygningselement_spektergroupBox.Controls.Add(this.zedGraphControl1);
			this.bygningselement_spektergroupBox.Location = new System.Drawing.Point(8, 381);
			this.bygningselement_spektergroupBox.Name = "bygningselement_spektergroupBox";
			this.bygningselement_spektergroupBox.Size = new System.Drawing.Size(157, 130);
			this.bygningselement_spektergroupBox.TabIndex = 6;
			this.bygningselement_spektergroupBox.TabStop = false;
			this.bygningselement_spektergroupBox.Text = "Reduksjonstall";
			// 
			// zedGraphControl1
			// 
			this.zedGraphControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.zedGraphControl1.Location = new System.Drawing.Point(3, 16);
			this.zedGraphControl1.Name = "zedGraphControl1";
			this.zedGraphControl1.ScrollGrace = 0D;
			this.zedGraphControl1.ScrollMaxX = 0D;
			this.zedGraphControl1.ScrollMaxY = 0D;
			this.zedGraphControl1.ScrollMaxY2 = 0D;
			this.zedGraphControl1.ScrollMinX = 0D;
			this.zedGraphControl1.ScrollMinY = 0D;
			this.zedGraphControl1.ScrollMinY2 = 0D;
			this.zedGraphControl1.Size = new System.Drawing.Size(151, 111);
			this.zedGraphControl1.TabIndex = 0;
			this.zedGraphControl1.Click += new System.EventHandler(this.zedGraphControl1_Click);
			this.zedGraphControl1.DoubleClick += new System.EventHandler(this.zedGraphControl1_DoubleClick);
			// 
			// groupBox20
			// 
			this.groupBox20.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox20.Controls.Add(this.elem_dgv);
			this.groupBox20.Location = new System.Drawing.Point(8, 37);
			this.groupBox20.Name = "groupBox20";
			this.groupBox20.Size = new System.Drawing.Size(533, 338);
			this.groupBox20.TabIndex = 5;
			this.groupBox20.TabStop = false;
			this.groupBox20.Text = "Fasadeelement for bygningen";
			// 
			// elem_dgv
			// 
			this.elem_dgv.AllowUserToAddRows = false;
			this.elem_dgv.AllowUserToDeleteRows = false;
			this.elem_dgv.BorderStyle = System.Windows.Forms.BorderStyle.None;
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.elem_dgv.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
			this.elem_dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.elem_dgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.opprinnelse,
            this.konstruksjonsID,
            this.kortnavn,
            this.dato,
            this.kategori,
            this.beskrivelse,
            this.rw,
            this.ctr505000,
            this.ctr1003150,
            this.R25Hz,
            this.R31_5Hz,
            this.R40Hz,
            this.R50Hz,
            this.R63Hz,
            this.R80Hz,
            this.R100Hz,
            this.R125Hz,
            this.R160Hz,
            this.R200Hz,
            this.R250Hz,
            this.R315Hz,
            this.R400Hz,
            this.R500Hz,
            this.R630Hz,
            this.R800Hz,
            this.R1kHz,
            this.R1_25kHz,
            this.R1_6kHz,
            this.R2kHz,
            this.R2_5kHz,
            this.R3_15kHz,
            this.R4kHz,
            this.R5kHz,
            this.R6_3kHz,
            this.R8kHz,
            this.R10kHz});
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.elem_dgv.DefaultCellStyle = dataGridViewCellStyle3;
			this.elem_dgv.Dock = System.Windows.Forms.DockStyle.Fill;
			this.elem_dgv.Location = new System.Drawing.Point(3, 16);
			this.elem_dgv.Name = "elem_dgv";
			dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.elem_dgv.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
			this.elem_dgv.RowHeadersWidth = 31;
			this.elem_dgv.Size = new System.Drawing.Size(527, 319);
			this.elem_dgv.TabIndex = 0;
			this.elem_dgv.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_Byggelem_CellClick);
			this.elem_dgv.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_Byggelem_CellEndEdit);
			this.elem_dgv.CurrentCellDirtyStateChanged += new System.EventHandler(this.DirtyCellChanged);
			this.elem_dgv.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dgv_EditingControlShowing);
			this.elem_dgv.SelectionChanged += new System.EventHandler(this.ValgtBygnElemEndret);
			this.elem_dgv.Click += new System.EventHandler(this.dgv_Click);
			this.elem_dgv.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgv_KeyDown);
			this.elem_dgv.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dgv_KeyUp);
			// 
			// tabPageInnendørs
			// 
			this.tabPageInnendørs.AutoScroll = true;
			this.tabPageInnendørs.BackColor = System.Drawing.SystemColors.Control;
			this.tabPageInnendørs.Controls.Add(this.tiltak_lblPrognoseÅr);
			this.tabPageInnendørs.Controls.Add(this.tiltak_txtPrognoseÅr);
			this.tabPageInnendørs.Controls.Add(this.tiltak_AddTiltak);
			this.tabPageInnendørs.Controls.Add(this.tiltak_txtDatoTiltak);
			this.tabPageInnendørs.Controls.Add(this.tiltak_txtOrigBeregning);
			this.tabPageInnendørs.Controls.Add(this.tiltak_lbltiltak);
			this.tabPageInnendørs.Controls.Add(this.tiltak_lblorigberegn);
			this.tabPageInnendørs.Controls.Add(this.panel1);
			this.tabPageInnendørs.Location = new System.Drawing.Point(4, 22);
			this.tabPageInnendørs.Name = "tabPageInnendørs";
			this.tabPageInnendørs.Size = new System.Drawing.Size(549, 514);
			this.tabPageInnendørs.TabIndex = 5;
			this.tabPageInnendørs.Text = "Situasjonsdata";
			// 
			// tiltak_lblPrognoseÅr
			// 
			this.tiltak_lblPrognoseÅr.AutoSize = true;
			this.tiltak_lblPrognoseÅr.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tiltak_lblPrognoseÅr.Location = new System.Drawing.Point(254, 29);
			this.tiltak_lblPrognoseÅr.Name = "tiltak_lblPrognoseÅr";
			this.tiltak_lblPrognoseÅr.Size = new System.Drawing.Size(61, 13);
			this.tiltak_lblPrognoseÅr.TabIndex = 6;
			this.tiltak_lblPrognoseÅr.Text = "Prognoseår";
			this.tiltak_lblPrognoseÅr.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// tiltak_txtPrognoseÅr
			// 
			this.tiltak_txtPrognoseÅr.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tiltak_txtPrognoseÅr.Location = new System.Drawing.Point(330, 29);
			this.tiltak_txtPrognoseÅr.Name = "tiltak_txtPrognoseÅr";
			this.tiltak_txtPrognoseÅr.Size = new System.Drawing.Size(50, 13);
			this.tiltak_txtPrognoseÅr.TabIndex = 7;
			// 
			// tiltak_AddTiltak
			// 
			this.tiltak_AddTiltak.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.tiltak_AddTiltak.Location = new System.Drawing.Point(434, 23);
			this.tiltak_AddTiltak.Name = "tiltak_AddTiltak";
			this.tiltak_AddTiltak.Size = new System.Drawing.Size(104, 25);
			this.tiltak_AddTiltak.TabIndex = 8;
			this.tiltak_AddTiltak.Text = "Legg til situasjon";
			this.tiltak_AddTiltak.UseVisualStyleBackColor = true;
			this.tiltak_AddTiltak.Click += new System.EventHandler(this.tiltak_AddTiltak_Click);
			// 
			// tiltak_txtDatoTiltak
			// 
			this.tiltak_txtDatoTiltak.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tiltak_txtDatoTiltak.Location = new System.Drawing.Point(330, 10);
			this.tiltak_txtDatoTiltak.Name = "tiltak_txtDatoTiltak";
			this.tiltak_txtDatoTiltak.Size = new System.Drawing.Size(100, 13);
			this.tiltak_txtDatoTiltak.TabIndex = 3;
			// 
			// tiltak_txtOrigBeregning
			// 
			this.tiltak_txtOrigBeregning.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tiltak_txtOrigBeregning.Location = new System.Drawing.Point(148, 10);
			this.tiltak_txtOrigBeregning.Name = "tiltak_txtOrigBeregning";
			this.tiltak_txtOrigBeregning.Size = new System.Drawing.Size(100, 13);
			this.tiltak_txtOrigBeregning.TabIndex = 1;
			// 
			// tiltak_lbltiltak
			// 
			this.tiltak_lbltiltak.AutoSize = true;
			this.tiltak_lbltiltak.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tiltak_lbltiltak.Location = new System.Drawing.Point(254, 10);
			this.tiltak_lbltiltak.Name = "tiltak_lbltiltak";
			this.tiltak_lbltiltak.Size = new System.Drawing.Size(70, 13);
			this.tiltak_lbltiltak.TabIndex = 2;
			this.tiltak_lbltiltak.Text = "Dato for tiltak";
			this.tiltak_lbltiltak.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// tiltak_lblorigberegn
			// 
			this.tiltak_lblorigberegn.AutoSize = true;
			this.tiltak_lblorigberegn.ForeColor = System.Drawing.SystemColors.ControlText;
			this.tiltak_lblorigberegn.Location = new System.Drawing.Point(11, 10);
			this.tiltak_lblorigberegn.Name = "tiltak_lblorigberegn";
			this.tiltak_lblorigberegn.Size = new System.Drawing.Size(131, 13);
			this.tiltak_lblorigberegn.TabIndex = 0;
			this.tiltak_lblorigberegn.Text = "Dato for original beregning";
			this.tiltak_lblorigberegn.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.AutoScroll = true;
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.Add(this.gbxTiltakKat);
			this.panel1.Controls.Add(this.kostnad_dgv);
			this.panel1.Controls.Add(this.btnDel);
			this.panel1.Controls.Add(this.btnAdd);
			this.panel1.Controls.Add(this.gbxByggSitBeskrivelse);
			this.panel1.Controls.Add(this.label20);
			this.panel1.Controls.Add(this.tiltak_SumSituasjonKostnadTextBox);
			this.panel1.Location = new System.Drawing.Point(0, 54);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(549, 464);
			this.panel1.TabIndex = 9;
			// 
			// gbxTiltakKat
			// 
			this.gbxTiltakKat.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbxTiltakKat.Controls.Add(this.checkedListBox2);
			this.gbxTiltakKat.Controls.Add(this.checkedListBox1);
			this.gbxTiltakKat.Controls.Add(this.label34);
			this.gbxTiltakKat.Controls.Add(this.label21);
			this.gbxTiltakKat.Location = new System.Drawing.Point(8, 87);
			this.gbxTiltakKat.Name = "gbxTiltakKat";
			this.gbxTiltakKat.Size = new System.Drawing.Size(533, 116);
			this.gbxTiltakKat.TabIndex = 1;
			this.gbxTiltakKat.TabStop = false;
			this.gbxTiltakKat.Text = "Kategorisering av eventuelle tiltak";
			// 
			// checkedListBox2
			// 
			this.checkedListBox2.CheckOnClick = true;
			this.checkedListBox2.FormattingEnabled = true;
			this.checkedListBox2.Items.AddRange(new object[] {
            "Etterisolering utvendig",
            "Etterisolering innvendig",
            "Skifte vindu",
            "Skifte ventil",
            "Balansert ventilasjon"});
			this.checkedListBox2.Location = new System.Drawing.Point(300, 19);
			this.checkedListBox2.Name = "checkedListBox2";
			this.checkedListBox2.Size = new System.Drawing.Size(210, 94);
			this.checkedListBox2.TabIndex = 3;
			this.checkedListBox2.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBox_ItemCheck);
			// 
			// checkedListBox1
			// 
			this.checkedListBox1.CheckOnClick = true;
			this.checkedListBox1.FormattingEnabled = true;
			this.checkedListBox1.Items.AddRange(new object[] {
            "Lokal støyskjerm",
            "Støyskjerm ved veg",
            "Voll",
            "Trafikkregulering",
            "Støysvakt vegdekke",
            "Uteplass"});
			this.checkedListBox1.Location = new System.Drawing.Point(39, 19);
			this.checkedListBox1.Name = "checkedListBox1";
			this.checkedListBox1.Size = new System.Drawing.Size(210, 94);
			this.checkedListBox1.TabIndex = 1;
			this.checkedListBox1.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBox_ItemCheck);
			// 
			// label34
			// 
			this.label34.AutoSize = true;
			this.label34.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label34.Location = new System.Drawing.Point(266, 19);
			this.label34.Name = "label34";
			this.label34.Size = new System.Drawing.Size(28, 13);
			this.label34.TabIndex = 2;
			this.label34.Text = "Inne";
			// 
			// label21
			// 
			this.label21.AutoSize = true;
			this.label21.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label21.Location = new System.Drawing.Point(6, 19);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(27, 13);
			this.label21.TabIndex = 0;
			this.label21.Text = "Ute:";
			// 
			// kostnad_dgv
			// 
			this.kostnad_dgv.AllowUserToAddRows = false;
			this.kostnad_dgv.AllowUserToDeleteRows = false;
			this.kostnad_dgv.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.kostnad_dgv.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.kostnad_dgv.BorderStyle = System.Windows.Forms.BorderStyle.None;
			dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.kostnad_dgv.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle5;
			this.kostnad_dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.kostnad_dgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.kostnadspost,
            this.beløp});
			dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.kostnad_dgv.DefaultCellStyle = dataGridViewCellStyle6;
			this.kostnad_dgv.Location = new System.Drawing.Point(8, 236);
			this.kostnad_dgv.Name = "kostnad_dgv";
			dataGridViewCellStyle22.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle22.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle22.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle22.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle22.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle22.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle22.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.kostnad_dgv.RowHeadersDefaultCellStyle = dataGridViewCellStyle22;
			this.kostnad_dgv.RowHeadersWidth = 31;
			this.kostnad_dgv.Size = new System.Drawing.Size(533, 200);
			this.kostnad_dgv.TabIndex = 4;
			this.kostnad_dgv.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_Kostnad_CellEndEdit);
			this.kostnad_dgv.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dgv_KeyUp);
			// 
			// kostnadspost
			// 
			this.kostnadspost.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.kostnadspost.FillWeight = 70F;
			this.kostnadspost.HeaderText = "Kostnadspost";
			this.kostnadspost.Name = "kostnadspost";
			// 
			// beløp
			// 
			this.beløp.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewCellStyle23.Format = "C0";
			this.beløp.DefaultCellStyle = dataGridViewCellStyle23;
			this.beløp.FillWeight = 30F;
			this.beløp.HeaderText = "Beløp";
			this.beløp.Name = "beløp";
			// 
			// btnDel
			// 
			this.btnDel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnDel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnDel.Location = new System.Drawing.Point(40, 209);
			this.btnDel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.btnDel.Name = "btnDel";
			this.btnDel.Size = new System.Drawing.Size(26, 23);
			this.btnDel.TabIndex = 3;
			this.btnDel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.btnDel.UseVisualStyleBackColor = true;
			this.btnDel.Click += new System.EventHandler(this.SlettKostnad);
			// 
			// btnAdd
			// 
			this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnAdd.Location = new System.Drawing.Point(8, 209);
			this.btnAdd.Margin = new System.Windows.Forms.Padding(3, 3, 3, 1);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(26, 23);
			this.btnAdd.TabIndex = 2;
			this.btnAdd.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.LeggTilKostnad);
			// 
			// gbxByggSitBeskrivelse
			// 
			this.gbxByggSitBeskrivelse.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gbxByggSitBeskrivelse.Controls.Add(this.tiltak_SituasjonsBeskrivelseTextBox);
			this.gbxByggSitBeskrivelse.Location = new System.Drawing.Point(8, 12);
			this.gbxByggSitBeskrivelse.Name = "gbxByggSitBeskrivelse";
			this.gbxByggSitBeskrivelse.Size = new System.Drawing.Size(533, 69);
			this.gbxByggSitBeskrivelse.TabIndex = 0;
			this.gbxByggSitBeskrivelse.TabStop = false;
			this.gbxByggSitBeskrivelse.Text = "Beskrivelse av bygningen for valgt situasjonen";
			// 
			// tiltak_SituasjonsBeskrivelseTextBox
			// 
			this.tiltak_SituasjonsBeskrivelseTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tiltak_SituasjonsBeskrivelseTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tiltak_SituasjonsBeskrivelseTextBox.Location = new System.Drawing.Point(3, 16);
			this.tiltak_SituasjonsBeskrivelseTextBox.Multiline = true;
			this.tiltak_SituasjonsBeskrivelseTextBox.Name = "tiltak_SituasjonsBeskrivelseTextBox";
			this.tiltak_SituasjonsBeskrivelseTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tiltak_SituasjonsBeskrivelseTextBox.Size = new System.Drawing.Size(527, 50);
			this.tiltak_SituasjonsBeskrivelseTextBox.TabIndex = 0;
			// 
			// label20
			// 
			this.label20.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.label20.AutoSize = true;
			this.label20.Location = new System.Drawing.Point(286, 442);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(28, 13);
			this.label20.TabIndex = 5;
			this.label20.Text = "Sum";
			// 
			// tiltak_SumSituasjonKostnadTextBox
			// 
			this.tiltak_SumSituasjonKostnadTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tiltak_SumSituasjonKostnadTextBox.BackColor = System.Drawing.Color.Gainsboro;
			this.tiltak_SumSituasjonKostnadTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tiltak_SumSituasjonKostnadTextBox.Location = new System.Drawing.Point(320, 442);
			this.tiltak_SumSituasjonKostnadTextBox.Name = "tiltak_SumSituasjonKostnadTextBox";
			this.tiltak_SumSituasjonKostnadTextBox.ReadOnly = true;
			this.tiltak_SumSituasjonKostnadTextBox.Size = new System.Drawing.Size(221, 13);
			this.tiltak_SumSituasjonKostnadTextBox.TabIndex = 6;
			this.tiltak_SumSituasjonKostnadTextBox.TabStop = false;
			// 
			// opprinnelse
			// 
			this.opprinnelse.FillWeight = 88F;
			this.opprinnelse.HeaderText = "Opprinnelse";
			this.opprinnelse.Name = "opprinnelse";
			this.opprinnelse.Width = 88;
			// 
			// konstruksjonsID
			// 
			this.konstruksjonsID.FillWeight = 65F;
			this.konstruksjonsID.HeaderText = "ID";
			this.konstruksjonsID.Name = "konstruksjonsID";
			this.konstruksjonsID.Width = 65;
			// 
			// kortnavn
			// 
			this.kortnavn.FillWeight = 170F;
			this.kortnavn.HeaderText = "Kortnavn";
			this.kortnavn.Name = "kortnavn";
			this.kortnavn.Width = 170;
			// 
			// dato
			// 
			this.dato.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.dato.FillWeight = 55F;
			this.dato.HeaderText = "Dato";
			this.dato.Name = "dato";
			this.dato.Width = 55;
			// 
			// kategori
			// 
			this.kategori.FillWeight = 70F;
			this.kategori.HeaderText = "Kategori";
			this.kategori.Name = "kategori";
			this.kategori.Width = 70;
			// 
			// beskrivelse
			// 
			this.beskrivelse.FillWeight = 86F;
			this.beskrivelse.HeaderText = "Beskrivelse";
			this.beskrivelse.Name = "beskrivelse";
			this.beskrivelse.Visible = false;
			this.beskrivelse.Width = 86;
			// 
			// rw
			// 
			this.rw.FillWeight = 48F;
			this.rw.HeaderText = "Rw";
			this.rw.Name = "rw";
			this.rw.Width = 48;
			// 
			// ctr505000
			// 
			this.ctr505000.DataPropertyName = "ctr.505000";
			this.ctr505000.FillWeight = 48F;
			this.ctr505000.HeaderText = "Ctr";
			this.ctr505000.Name = "ctr505000";
			this.ctr505000.Width = 48;
			// 
			// ctr1003150
			// 
			this.ctr1003150.DataPropertyName = "ctr.1003150";
			this.ctr1003150.FillWeight = 48F;
			this.ctr1003150.HeaderText = "Ctr (red)";
			this.ctr1003150.Name = "ctr1003150";
			this.ctr1003150.Width = 48;
			// 
			// R25Hz
			// 
			this.R25Hz.HeaderText = "R25Hz";
			this.R25Hz.Name = "R25Hz";
			this.R25Hz.Width = 65;
			// 
			// R31_5Hz
			// 
			this.R31_5Hz.HeaderText = "R31.5Hz";
			this.R31_5Hz.Name = "R31_5Hz";
			this.R31_5Hz.Width = 74;
			// 
			// R40Hz
			// 
			this.R40Hz.HeaderText = "R40Hz";
			this.R40Hz.Name = "R40Hz";
			this.R40Hz.Width = 65;
			// 
			// R50Hz
			// 
			this.R50Hz.HeaderText = "R50Hz";
			this.R50Hz.Name = "R50Hz";
			this.R50Hz.Width = 65;
			// 
			// R63Hz
			// 
			this.R63Hz.HeaderText = "R63Hz";
			this.R63Hz.Name = "R63Hz";
			this.R63Hz.Width = 65;
			// 
			// R80Hz
			// 
			this.R80Hz.HeaderText = "R80Hz";
			this.R80Hz.Name = "R80Hz";
			this.R80Hz.Width = 65;
			// 
			// R100Hz
			// 
			this.R100Hz.HeaderText = "R100Hz";
			this.R100Hz.Name = "R100Hz";
			this.R100Hz.Width = 71;
			// 
			// R125Hz
			// 
			this.R125Hz.HeaderText = "R125Hz";
			this.R125Hz.Name = "R125Hz";
			this.R125Hz.Width = 71;
			// 
			// R160Hz
			// 
			this.R160Hz.HeaderText = "R160Hz";
			this.R160Hz.Name = "R160Hz";
			this.R160Hz.Width = 71;
			// 
			// R200Hz
			// 
			this.R200Hz.HeaderText = "R200Hz";
			this.R200Hz.Name = "R200Hz";
			this.R200Hz.Width = 71;
			// 
			// R250Hz
			// 
			this.R250Hz.HeaderText = "R250Hz";
			this.R250Hz.Name = "R250Hz";
			this.R250Hz.Width = 71;
			// 
			// R315Hz
			// 
			this.R315Hz.HeaderText = "R315Hz";
			this.R315Hz.Name = "R315Hz";
			this.R315Hz.Width = 71;
			// 
			// R400Hz
			// 
			this.R400Hz.HeaderText = "R400Hz";
			this.R400Hz.Name = "R400Hz";
			this.R400Hz.Width = 71;
			// 
			// R500Hz
			// 
			this.R500Hz.HeaderText = "R500Hz";
			this.R500Hz.Name = "R500Hz";
			this.R500Hz.Width = 71;
			// 
			// R630Hz
			// 
			this.R630Hz.HeaderText = "R630Hz";
			this.R630Hz.Name = "R630Hz";
			this.R630Hz.Width = 71;
			// 
			// R800Hz
			// 
			this.R800Hz.HeaderText = "R800Hz";
			this.R800Hz.Name = "R800Hz";
			this.R800Hz.Width = 71;
			// 
			// R1kHz
			// 
			this.R1kHz.HeaderText = "R1kHz";
			this.R1kHz.Name = "R1kHz";
			this.R1kHz.Width = 65;
			// 
			// R1_25kHz
			// 
			this.R1_25kHz.HeaderText = "R1.25kHz";
			this.R1_25kHz.Name = "R1_25kHz";
			this.R1_25kHz.Width = 80;
			// 
			// R1_6kHz
			// 
			this.R1_6kHz.HeaderText = "R1.6kHz";
			this.R1_6kHz.Name = "R1_6kHz";
			this.R1_6kHz.Width = 74;
			// 
			// R2kHz
			// 
			this.R2kHz.HeaderText = "R2kHz";
			this.R2kHz.Name = "R2kHz";
			this.R2kHz.Width = 65;
			// 
			// R2_5kHz
			// 
			this.R2_5kHz.HeaderText = "R2.5kHz";
			this.R2_5kHz.Name = "R2_5kHz";
			this.R2_5kHz.Width = 74;
			// 
			// R3_15kHz
			// 
			this.R3_15kHz.HeaderText = "R3.15kHz";
			this.R3_15kHz.Name = "R3_15kHz";
			this.R3_15kHz.Width = 80;
			// 
			// R4kHz
			// 
			this.R4kHz.HeaderText = "R4kHz";
			this.R4kHz.Name = "R4kHz";
			this.R4kHz.Width = 65;
			// 
			// R5kHz
			// 
			this.R5kHz.HeaderText = "R5kHz";
			this.R5kHz.Name = "R5kHz";
			this.R5kHz.Width = 65;
			// 
			// R6_3kHz
			// 
			this.R6_3kHz.HeaderText = "R6.3kHz";
			this.R6_3kHz.Name = "R6_3kHz";
			this.R6_3kHz.Width = 74;
			// 
			// R8kHz
			// 
			this.R8kHz.HeaderText = "R8kHz";
			this.R8kHz.Name = "R8kHz";
			this.R8kHz.Width = 65;
			// 
			// R10kHz
			// 
			this.R10kHz.HeaderText = "R10kHz";
			this.R10kHz.Name = "R10kHz";
			this.R10kHz.Width = 71;
			// 
			// frmByggDetaljer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(557, 593);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.toolStrip);
			this.Controls.Add(this.dummyMenu);
			this.Controls.Add(tabBygning);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.dummyMenu;
			this.MaximizeBox = false;
			this.Name = "frmByggDetaljer";
			this.helpByggDetalj.SetShowHelp(this, false);
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Bygning";
			this.Deactivate += new System.EventHandler(this.frmByggDetaljer_Deactivate);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmByggDetaljer_FormClosing);
			this.Move += new System.EventHandler(this.frmByggDetaljer_Move);
			this.Resize += new System.EventHandler(this.frmByggDetaljer_Resize);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			tabPageReferanse.ResumeLayout(false);
			gbxKommentarer.ResumeLayout(false);
			gbxKommentarer.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.bygningBindingSource)).EndInit();
			gbxByggdata.ResumeLayout(false);
			gbxByggdata.PerformLayout();
			gbxSammendrag.ResumeLayout(false);
			gbxSammendrag.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sammendrag_dgv)).EndInit();
			gbxBeskrivelse.ResumeLayout(false);
			gbxBeskrivelse.PerformLayout();
			tabBygning.ResumeLayout(false);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.tabPageBygningselement.ResumeLayout(false);
			this.byggelement_beskrivelsegroupbox.ResumeLayout(false);
			this.byggelement_beskrivelsegroupbox.PerformLayout();
			this.byggelement_skissegroupBox.ResumeLayout(false);
			this.bygningselement_spektergroupBox.ResumeLayout(false);
			this.groupBox20.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.elem_dgv)).EndInit();
			this.tabPageInnendørs.ResumeLayout(false);
			this.tabPageInnendørs.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.gbxTiltakKat.ResumeLayout(false);
			this.gbxTiltakKat.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.kostnad_dgv)).EndInit();
			this.gbxByggSitBeskrivelse.ResumeLayout(false);
			this.gbxByggSitBeskrivelse.PerformLayout();
			this.dummyMenu.ResumeLayout(false);
			this.dummyMenu.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
