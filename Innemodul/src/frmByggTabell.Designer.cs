namespace Innemodul
{
	partial class frmByggTabell
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				// Mono's BindingSource.Dispose leaves it on the model's list: a closed table's
				// grid would still take (and break off) the list's changes meant for the open one.
				bindingSource.DataSource = null;
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle12 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle13 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle14 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle15 = new System.Windows.Forms.DataGridViewCellStyle();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmByggTabell));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle16 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle17 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle18 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle19 = new System.Windows.Forms.DataGridViewCellStyle();
			this.dataGridView = new System.Windows.Forms.DataGridView();
			this.domBruk = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.antallBruksenheter = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.antallBoenheter = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.antallRom = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.antallPers = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.harTiltak = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.SPI = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.PSP = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.stilleSide = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.LdenUte = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.LeqUte = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.L5Aute = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.LmaxUte = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.LeqInne = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.NA45Inne = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.LmaxInne = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.RepR = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.sumKostnader = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.toBeDeleted = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.bindingNavigator = new System.Windows.Forms.BindingNavigator(this.components);
			this.bindingNavigatorCountItem = new System.Windows.Forms.ToolStripLabel();
			this.bindingNavigatorDeleteItem = new System.Windows.Forms.ToolStripButton();
			this.bindingNavigatorMoveFirstItem = new System.Windows.Forms.ToolStripButton();
			this.bindingNavigatorMovePreviousItem = new System.Windows.Forms.ToolStripButton();
			this.bindingNavigatorSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.bindingNavigatorPositionItem = new System.Windows.Forms.ToolStripTextBox();
			this.bindingNavigatorSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.bindingNavigatorMoveNextItem = new System.Windows.Forms.ToolStripButton();
			this.bindingNavigatorMoveLastItem = new System.Windows.Forms.ToolStripButton();
			this.bindingNavigatorSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.bindingNavigatorAddNewItem = new System.Windows.Forms.ToolStripButton();
			this.copyToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			this.toolStrip_situasjonComboBox = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
			this.toolStrip_kildeComboBox = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripbtnBygnDetalj = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripbtnGrafikk = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripbtnUteStoy = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripbtnBruksRom = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStrip_rapportDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.listerapportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.listerapportBruksenhetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.oppsummeringsrapportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.detaljrapportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.detaljrapportLannerioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.naborapportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.bruksenhetsrapportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.huseierrapportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tiltaksrapportBoenhetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gPROGvedleggToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SSBrapporttoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.bygningsnummer = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.adresse = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.kommune = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.gårdsnummer = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.bruksnummer = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.bygningstype = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.antallEtasjer = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.datoForBygning = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.endretDen = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.endretAv = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.posisjonE = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.posisjonN = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingNavigator)).BeginInit();
			this.bindingNavigator.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToOrderColumns = true;
			this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.dataGridView.AutoGenerateColumns = false;
			this.dataGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllHeaders;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.bygningsnummer,
			this.adresse,
			this.kommune,
			this.gårdsnummer,
			this.bruksnummer,
			this.bygningstype,
			this.antallEtasjer,
			this.datoForBygning,
			this.endretDen,
			this.endretAv,
			this.posisjonE,
			this.posisjonN,
			this.domBruk,
			this.antallBruksenheter,
			this.antallBoenheter,
			this.antallRom,
			this.antallPers,
			this.harTiltak,
			this.SPI,
			this.PSP,
			this.stilleSide,
			this.LdenUte,
			this.LeqUte,
			this.L5Aute,
			this.LmaxUte,
			this.LeqInne,
			this.NA45Inne,
			this.LmaxInne,
			this.RepR,
			this.sumKostnader,
			this.toBeDeleted});
			this.dataGridView.DataSource = this.bindingSource;
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dataGridView.DefaultCellStyle = dataGridViewCellStyle2;
			this.dataGridView.Location = new System.Drawing.Point(-1, 27);
			this.dataGridView.Name = "dataGridView";
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			this.dataGridView.RowHeadersWidth = 30;
			this.dataGridView.Size = new System.Drawing.Size(980, 313);
			this.dataGridView.TabIndex = 1;
			this.dataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellClick);
			this.dataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgv_CellFormatting);
			this.dataGridView.CellLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellLeave);
			this.dataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgv_DirtyStateChanged);
			this.dataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgv_DataError);
			this.dataGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dgv_EditingControlShowing);
			this.dataGridView.SelectionChanged += new System.EventHandler(this.dgv_EndretValgtBygning);
			this.dataGridView.Click += new System.EventHandler(this.dgv_Click);
			this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgv_KeyDown);
			this.dataGridView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dgv_KeyUp);
			// 
			// domBruk
			// 
			this.domBruk.DataPropertyName = "sammendrag.dominerendeBruk";
			this.domBruk.FillWeight = 75F;
			this.domBruk.HeaderText = "Dominerende bruk";
			this.domBruk.Name = "domBruk";
			this.domBruk.ReadOnly = true;
			this.domBruk.Width = 75;
			// 
			// antallBruksenheter
			// 
			this.antallBruksenheter.DataPropertyName = "sammendrag.antallBruksenheter";
			this.antallBruksenheter.FillWeight = 45F;
			this.antallBruksenheter.HeaderText = "Ant. Br.enh.";
			this.antallBruksenheter.Name = "antallBruksenheter";
			this.antallBruksenheter.ReadOnly = true;
			this.antallBruksenheter.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.antallBruksenheter.Width = 45;
			// 
			// antallBoenheter
			// 
			this.antallBoenheter.DataPropertyName = "sammendrag.antallBoenheter";
			this.antallBoenheter.FillWeight = 45F;
			this.antallBoenheter.HeaderText = "Ant. Boenh.";
			this.antallBoenheter.Name = "antallBoenheter";
			this.antallBoenheter.ReadOnly = true;
			this.antallBoenheter.Width = 45;
			// 
			// antallRom
			// 
			this.antallRom.DataPropertyName = "sammendrag.antallRom";
			this.antallRom.FillWeight = 45F;
			this.antallRom.HeaderText = "Ant. Rom";
			this.antallRom.Name = "antallRom";
			this.antallRom.ReadOnly = true;
			this.antallRom.Width = 45;
			// 
			// antallPers
			// 
			this.antallPers.DataPropertyName = "sammendrag.antallPersoner";
			dataGridViewCellStyle4.Format = "N3";
			dataGridViewCellStyle4.NullValue = null;
			this.antallPers.DefaultCellStyle = dataGridViewCellStyle4;
			this.antallPers.FillWeight = 45F;
			this.antallPers.HeaderText = "Ant. Pers.";
			this.antallPers.Name = "antallPers";
			this.antallPers.ReadOnly = true;
			this.antallPers.Width = 45;
			// 
			// harTiltak
			// 
			this.harTiltak.DataPropertyName = "sammendrag.harTiltak";
			this.harTiltak.FillWeight = 45F;
			this.harTiltak.HeaderText = "Har tiltak";
			this.harTiltak.Name = "harTiltak";
			this.harTiltak.ReadOnly = true;
			this.harTiltak.ToolTipText = "Angir om bygningen har tiltak (for denne situasjonen)";
			this.harTiltak.Width = 45;
			// 
			// SPI
			// 
			this.SPI.DataPropertyName = "sammendrag.SPI";
			dataGridViewCellStyle5.Format = "N3";
			dataGridViewCellStyle5.NullValue = null;
			this.SPI.DefaultCellStyle = dataGridViewCellStyle5;
			this.SPI.FillWeight = 45F;
			this.SPI.HeaderText = "SPI";
			this.SPI.Name = "SPI";
			this.SPI.ReadOnly = true;
			this.SPI.ToolTipText = "Støyplageindeks";
			this.SPI.Width = 45;
			// 
			// PSP
			// 
			this.PSP.DataPropertyName = "sammendrag.PSP";
			dataGridViewCellStyle6.Format = "N3";
			dataGridViewCellStyle6.NullValue = null;
			this.PSP.DefaultCellStyle = dataGridViewCellStyle6;
			this.PSP.FillWeight = 45F;
			this.PSP.HeaderText = "PSP";
			this.PSP.Name = "PSP";
			this.PSP.ReadOnly = true;
			this.PSP.ToolTipText = "Personer Sterkt Plaget";
			this.PSP.Width = 45;
			// 
			// stilleSide
			// 
			this.stilleSide.DataPropertyName = "sammendrag.stilleSide";
			this.stilleSide.FillWeight = 45F;
			this.stilleSide.HeaderText = "Stille side";
			this.stilleSide.Name = "stilleSide";
			this.stilleSide.ReadOnly = true;
			this.stilleSide.ToolTipText = "Angir om bygningen har en stille side (dvs. mer 20 dB nivåforskjell for Lden)";
			this.stilleSide.Width = 45;
			// 
			// LdenUte
			// 
			this.LdenUte.DataPropertyName = "sammendrag.maxLdenUte";
			dataGridViewCellStyle7.Format = "N1";
			dataGridViewCellStyle7.NullValue = null;
			this.LdenUte.DefaultCellStyle = dataGridViewCellStyle7;
			this.LdenUte.FillWeight = 50F;
			this.LdenUte.HeaderText = "Lden";
			this.LdenUte.Name = "LdenUte";
			this.LdenUte.ReadOnly = true;
			this.LdenUte.ToolTipText = "Høyeste innfallende Lden-nivå ute, for Bygning, Situasjon og Kilde";
			this.LdenUte.Width = 50;
			// 
			// LeqUte
			// 
			this.LeqUte.DataPropertyName = "sammendrag.maxLeqUte";
			dataGridViewCellStyle8.Format = "N1";
			dataGridViewCellStyle8.NullValue = null;
			this.LeqUte.DefaultCellStyle = dataGridViewCellStyle8;
			this.LeqUte.FillWeight = 50F;
			this.LeqUte.HeaderText = "Leq";
			this.LeqUte.Name = "LeqUte";
			this.LeqUte.ReadOnly = true;
			this.LeqUte.ToolTipText = "Høyeste innfallende Leq-nivå ute, for Bygning, Situasjon og Kilde";
			this.LeqUte.Width = 50;
			// 
			// L5Aute
			// 
			this.L5Aute.DataPropertyName = "sammendrag.maxL5AUte";
			dataGridViewCellStyle9.Format = "N1";
			this.L5Aute.DefaultCellStyle = dataGridViewCellStyle9;
			this.L5Aute.FillWeight = 50F;
			this.L5Aute.HeaderText = "L5A";
			this.L5Aute.Name = "L5Aute";
			this.L5Aute.ReadOnly = true;
			this.L5Aute.ToolTipText = "Høyeste innfallende L5A-nivå (på natt) ute, for Bygning, Situasjon og Kilde";
			this.L5Aute.Width = 50;
			// 
			// LmaxUte
			// 
			this.LmaxUte.DataPropertyName = "sammendrag.maxLmaxUte";
			dataGridViewCellStyle10.Format = "N1";
			this.LmaxUte.DefaultCellStyle = dataGridViewCellStyle10;
			this.LmaxUte.FillWeight = 50F;
			this.LmaxUte.HeaderText = "Lmax natt";
			this.LmaxUte.Name = "LmaxUte";
			this.LmaxUte.ReadOnly = true;
			this.LmaxUte.ToolTipText = "Høyeste innfallende Lmaxnivå ute (på natt), for Bygning, Situasjon og Kilde";
			this.LmaxUte.Width = 50;
			// 
			// LeqInne
			// 
			this.LeqInne.DataPropertyName = "sammendrag.maxLeqInne";
			dataGridViewCellStyle11.Format = "N1";
			this.LeqInne.DefaultCellStyle = dataGridViewCellStyle11;
			this.LeqInne.FillWeight = 50F;
			this.LeqInne.HeaderText = "Leq";
			this.LeqInne.Name = "LeqInne";
			this.LeqInne.ReadOnly = true;
			this.LeqInne.ToolTipText = "Høyeste Leq-nivå inne, for Bygning, Situasjon og Kilde";
			this.LeqInne.Width = 50;
			// 
			// NA45Inne
			// 
			this.NA45Inne.DataPropertyName = "sammendrag.maxNA45Inne";
			dataGridViewCellStyle12.Format = "N1";
			this.NA45Inne.DefaultCellStyle = dataGridViewCellStyle12;
			this.NA45Inne.FillWeight = 50F;
			this.NA45Inne.HeaderText = "NA45";
			this.NA45Inne.Name = "NA45Inne";
			this.NA45Inne.ReadOnly = true;
			this.NA45Inne.ToolTipText = "Høyeste antall hendelser med LAmax over 45 dB (på natt) inne, for Bygning, Situasjon og Kilde";
			this.NA45Inne.Width = 50;
			// 
			// LmaxInne
			// 
			this.LmaxInne.DataPropertyName = "sammendrag.maxLmaxInne";
			dataGridViewCellStyle13.Format = "N1";
			dataGridViewCellStyle13.NullValue = null;
			this.LmaxInne.DefaultCellStyle = dataGridViewCellStyle13;
			this.LmaxInne.FillWeight = 50F;
			this.LmaxInne.HeaderText = "Lmax natt";
			this.LmaxInne.Name = "LmaxInne";
			this.LmaxInne.ReadOnly = true;
			this.LmaxInne.ToolTipText = "Høyeste Lmax-nivå inne (på natt), for Bygning, Situasjon og Kilde";
			this.LmaxInne.Width = 50;
			// 
			// RepR
			// 
			this.RepR.DataPropertyName = "sammendrag.fasadedemping";
			dataGridViewCellStyle14.Format = "N1";
			this.RepR.DefaultCellStyle = dataGridViewCellStyle14;
			this.RepR.FillWeight = 60F;
			this.RepR.HeaderText = "Nivådiff. Ute-Inne";
			this.RepR.Name = "RepR";
			this.RepR.ReadOnly = true;
			this.RepR.ToolTipText = "Representativ demping i fasade: Høyeste Leq utendørs - Innendørs Leq i rom med lydveg til utenivået";
			this.RepR.Width = 60;
			// 
			// sumKostnader
			// 
			this.sumKostnader.DataPropertyName = "sammendrag.sumKostnader";
			dataGridViewCellStyle15.Format = "C0";
			dataGridViewCellStyle15.NullValue = null;
			this.sumKostnader.DefaultCellStyle = dataGridViewCellStyle15;
			this.sumKostnader.FillWeight = 110F;
			this.sumKostnader.HeaderText = "Sum Kostnader";
			this.sumKostnader.Name = "sumKostnader";
			this.sumKostnader.ReadOnly = true;
			this.sumKostnader.Width = 110;
			// 
			// toBeDeleted
			// 
			this.toBeDeleted.DataPropertyName = "toBeDeleted";
			this.toBeDeleted.FalseValue = "false";
			this.toBeDeleted.FillWeight = 80F;
			this.toBeDeleted.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.toBeDeleted.HeaderText = "Slett fra database";
			this.toBeDeleted.Name = "toBeDeleted";
			this.toBeDeleted.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.toBeDeleted.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			this.toBeDeleted.TrueValue = "true";
			this.toBeDeleted.Width = 80;
			// 
			// bindingNavigator
			// 
			this.bindingNavigator.AddNewItem = null;
			this.bindingNavigator.BindingSource = this.bindingSource;
			this.bindingNavigator.CountItem = this.bindingNavigatorCountItem;
			this.bindingNavigator.CountItemFormat = "av {0}";
			this.bindingNavigator.DeleteItem = this.bindingNavigatorDeleteItem;
			this.bindingNavigator.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.bindingNavigatorMoveFirstItem,
			this.bindingNavigatorMovePreviousItem,
			this.bindingNavigatorSeparator,
			this.bindingNavigatorPositionItem,
			this.bindingNavigatorCountItem,
			this.bindingNavigatorSeparator1,
			this.bindingNavigatorMoveNextItem,
			this.bindingNavigatorMoveLastItem,
			this.bindingNavigatorSeparator2,
			this.bindingNavigatorAddNewItem,
			this.bindingNavigatorDeleteItem,
			this.copyToolStripButton,
			this.toolStripSeparator2,
			this.toolStripLabel1,
			this.toolStrip_situasjonComboBox,
			this.toolStripLabel2,
			this.toolStrip_kildeComboBox,
			this.toolStripSeparator1,
			this.toolStripbtnBygnDetalj,
			this.toolStripSeparator3,
			this.toolStripbtnGrafikk,
			this.toolStripSeparator4,
			this.toolStripbtnUteStoy,
			this.toolStripSeparator7,
			this.toolStripbtnBruksRom,
			this.toolStripSeparator5,
			this.toolStrip_rapportDropDownButton,
			this.toolStripSeparator6});
			this.bindingNavigator.Location = new System.Drawing.Point(0, 0);
			this.bindingNavigator.MoveFirstItem = this.bindingNavigatorMoveFirstItem;
			this.bindingNavigator.MoveLastItem = this.bindingNavigatorMoveLastItem;
			this.bindingNavigator.MoveNextItem = this.bindingNavigatorMoveNextItem;
			this.bindingNavigator.MovePreviousItem = this.bindingNavigatorMovePreviousItem;
			this.bindingNavigator.Name = "bindingNavigator";
			this.bindingNavigator.PositionItem = this.bindingNavigatorPositionItem;
			this.bindingNavigator.Size = new System.Drawing.Size(980, 25);
			this.bindingNavigator.Stretch = true;
			this.bindingNavigator.TabIndex = 0;
			this.bindingNavigator.Text = "bindingNavigator";
			// 
			// bindingNavigatorCountItem
			// 
			this.bindingNavigatorCountItem.Name = "bindingNavigatorCountItem";
			this.bindingNavigatorCountItem.Size = new System.Drawing.Size(36, 22);
			this.bindingNavigatorCountItem.Text = "av {0}";
			this.bindingNavigatorCountItem.ToolTipText = "Total number of items";
			// 
			// bindingNavigatorDeleteItem
			// 
			this.bindingNavigatorDeleteItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.bindingNavigatorDeleteItem.Image = ((System.Drawing.Image)(resources.GetObject("bindingNavigatorDeleteItem.Image")));
			this.bindingNavigatorDeleteItem.Name = "bindingNavigatorDeleteItem";
			this.bindingNavigatorDeleteItem.RightToLeftAutoMirrorImage = true;
			this.bindingNavigatorDeleteItem.Size = new System.Drawing.Size(23, 22);
			this.bindingNavigatorDeleteItem.Text = "Slett";
			// 
			// bindingNavigatorMoveFirstItem
			// 
			this.bindingNavigatorMoveFirstItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.bindingNavigatorMoveFirstItem.Image = ((System.Drawing.Image)(resources.GetObject("bindingNavigatorMoveFirstItem.Image")));
			this.bindingNavigatorMoveFirstItem.Name = "bindingNavigatorMoveFirstItem";
			this.bindingNavigatorMoveFirstItem.RightToLeftAutoMirrorImage = true;
			this.bindingNavigatorMoveFirstItem.Size = new System.Drawing.Size(23, 22);
			this.bindingNavigatorMoveFirstItem.Text = "Første";
			// 
			// bindingNavigatorMovePreviousItem
			// 
			this.bindingNavigatorMovePreviousItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.bindingNavigatorMovePreviousItem.Image = ((System.Drawing.Image)(resources.GetObject("bindingNavigatorMovePreviousItem.Image")));
			this.bindingNavigatorMovePreviousItem.Name = "bindingNavigatorMovePreviousItem";
			this.bindingNavigatorMovePreviousItem.RightToLeftAutoMirrorImage = true;
			this.bindingNavigatorMovePreviousItem.Size = new System.Drawing.Size(23, 22);
			this.bindingNavigatorMovePreviousItem.Text = "Forrige";
			// 
			// bindingNavigatorSeparator
			// 
			this.bindingNavigatorSeparator.Name = "bindingNavigatorSeparator";
			this.bindingNavigatorSeparator.Size = new System.Drawing.Size(6, 25);
			// 
			// bindingNavigatorPositionItem
			// 
			this.bindingNavigatorPositionItem.AccessibleName = "Position";
			this.bindingNavigatorPositionItem.AutoSize = false;
			this.bindingNavigatorPositionItem.Name = "bindingNavigatorPositionItem";
			this.bindingNavigatorPositionItem.Size = new System.Drawing.Size(50, 21);
			this.bindingNavigatorPositionItem.Text = "0";
			this.bindingNavigatorPositionItem.ToolTipText = "Current position";
			// 
			// bindingNavigatorSeparator1
			// 
			this.bindingNavigatorSeparator1.Name = "bindingNavigatorSeparator1";
			this.bindingNavigatorSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// bindingNavigatorMoveNextItem
			// 
			this.bindingNavigatorMoveNextItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.bindingNavigatorMoveNextItem.Image = ((System.Drawing.Image)(resources.GetObject("bindingNavigatorMoveNextItem.Image")));
			this.bindingNavigatorMoveNextItem.Name = "bindingNavigatorMoveNextItem";
			this.bindingNavigatorMoveNextItem.RightToLeftAutoMirrorImage = true;
			this.bindingNavigatorMoveNextItem.Size = new System.Drawing.Size(23, 22);
			this.bindingNavigatorMoveNextItem.Text = "Neste";
			// 
			// bindingNavigatorMoveLastItem
			// 
			this.bindingNavigatorMoveLastItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.bindingNavigatorMoveLastItem.Image = ((System.Drawing.Image)(resources.GetObject("bindingNavigatorMoveLastItem.Image")));
			this.bindingNavigatorMoveLastItem.Name = "bindingNavigatorMoveLastItem";
			this.bindingNavigatorMoveLastItem.RightToLeftAutoMirrorImage = true;
			this.bindingNavigatorMoveLastItem.Size = new System.Drawing.Size(23, 22);
			this.bindingNavigatorMoveLastItem.Text = "Siste";
			// 
			// bindingNavigatorSeparator2
			// 
			this.bindingNavigatorSeparator2.Name = "bindingNavigatorSeparator2";
			this.bindingNavigatorSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// bindingNavigatorAddNewItem
			// 
			this.bindingNavigatorAddNewItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.bindingNavigatorAddNewItem.Image = ((System.Drawing.Image)(resources.GetObject("bindingNavigatorAddNewItem.Image")));
			this.bindingNavigatorAddNewItem.Name = "bindingNavigatorAddNewItem";
			this.bindingNavigatorAddNewItem.RightToLeftAutoMirrorImage = true;
			this.bindingNavigatorAddNewItem.Size = new System.Drawing.Size(23, 22);
			this.bindingNavigatorAddNewItem.Text = "Legg til ny";
			this.bindingNavigatorAddNewItem.Click += new System.EventHandler(this.bindingNavigatorAddNewItem_Click);
			// 
			// copyToolStripButton
			// 
			this.copyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.copyToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("copyToolStripButton.Image")));
			this.copyToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.copyToolStripButton.Name = "copyToolStripButton";
			this.copyToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.copyToolStripButton.Text = "Kopier";
			this.copyToolStripButton.ToolTipText = "Kopier bygning (hold Alt-tast nede for å kopiere også fasadepunkt og lydveger)";
			this.copyToolStripButton.Click += new System.EventHandler(this.KopierBygning);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripLabel1
			// 
			this.toolStripLabel1.BackColor = System.Drawing.SystemColors.Control;
			this.toolStripLabel1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.toolStripLabel1.Name = "toolStripLabel1";
			this.toolStripLabel1.Size = new System.Drawing.Size(58, 22);
			this.toolStripLabel1.Text = "Situasjon:";
			this.toolStripLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// toolStrip_situasjonComboBox
			// 
			this.toolStrip_situasjonComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.toolStrip_situasjonComboBox.Name = "toolStrip_situasjonComboBox";
			this.toolStrip_situasjonComboBox.Size = new System.Drawing.Size(80, 25);
			this.toolStrip_situasjonComboBox.ToolTipText = "Velger hvilken situasjon som skal vises i tabellen";
			this.toolStrip_situasjonComboBox.DropDown += new System.EventHandler(this.TScmb_DropDown);
			this.toolStrip_situasjonComboBox.SelectedIndexChanged += new System.EventHandler(this.toolStrip_ComboBox_SelectedIndexChanged);
			// 
			// toolStripLabel2
			// 
			this.toolStripLabel2.Name = "toolStripLabel2";
			this.toolStripLabel2.Size = new System.Drawing.Size(36, 22);
			this.toolStripLabel2.Text = "Kilde:";
			this.toolStripLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// toolStrip_kildeComboBox
			// 
			this.toolStrip_kildeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.toolStrip_kildeComboBox.Name = "toolStrip_kildeComboBox";
			this.toolStrip_kildeComboBox.Size = new System.Drawing.Size(80, 25);
			this.toolStrip_kildeComboBox.ToolTipText = "Velger hvilken kilde som skal vises i tabellen";
			this.toolStrip_kildeComboBox.DropDown += new System.EventHandler(this.TScmb_DropDown);
			this.toolStrip_kildeComboBox.SelectedIndexChanged += new System.EventHandler(this.toolStrip_ComboBox_SelectedIndexChanged);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripbtnBygnDetalj
			// 
			this.toolStripbtnBygnDetalj.BackColor = System.Drawing.SystemColors.Control;
			this.toolStripbtnBygnDetalj.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripbtnBygnDetalj.Image = ((System.Drawing.Image)(resources.GetObject("toolStripbtnBygnDetalj.Image")));
			this.toolStripbtnBygnDetalj.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripbtnBygnDetalj.Name = "toolStripbtnBygnDetalj";
			this.toolStripbtnBygnDetalj.Size = new System.Drawing.Size(64, 22);
			this.toolStripbtnBygnDetalj.Text = "Bygning...";
			this.toolStripbtnBygnDetalj.ToolTipText = "Åpner nytt vindu med bygningsdetaljene til den valgte bygningen";
			this.toolStripbtnBygnDetalj.Click += new System.EventHandler(this.bygningsdetaljer_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripbtnGrafikk
			// 
			this.toolStripbtnGrafikk.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripbtnGrafikk.Image = ((System.Drawing.Image)(resources.GetObject("toolStripbtnGrafikk.Image")));
			this.toolStripbtnGrafikk.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripbtnGrafikk.Name = "toolStripbtnGrafikk";
			this.toolStripbtnGrafikk.Size = new System.Drawing.Size(57, 22);
			this.toolStripbtnGrafikk.Text = "Grafikk...";
			this.toolStripbtnGrafikk.ToolTipText = "Åpner nytt vindu med grafikken til den valgte bygningen";
			this.toolStripbtnGrafikk.Click += new System.EventHandler(this.Grafikk_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripbtnUteStoy
			// 
			this.toolStripbtnUteStoy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripbtnUteStoy.Image = ((System.Drawing.Image)(resources.GetObject("toolStripbtnUteStoy.Image")));
			this.toolStripbtnUteStoy.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripbtnUteStoy.Name = "toolStripbtnUteStoy";
			this.toolStripbtnUteStoy.Size = new System.Drawing.Size(64, 22);
			this.toolStripbtnUteStoy.Text = "Støy Ute...";
			this.toolStripbtnUteStoy.ToolTipText = "Åpner nytt vindu med utendørs støydata til den valgte bygningen";
			this.toolStripbtnUteStoy.Click += new System.EventHandler(this.UtendorsStoy_Click);
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripbtnBruksRom
			// 
			this.toolStripbtnBruksRom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripbtnBruksRom.Image = ((System.Drawing.Image)(resources.GetObject("toolStripbtnBruksRom.Image")));
			this.toolStripbtnBruksRom.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripbtnBruksRom.Name = "toolStripbtnBruksRom";
			this.toolStripbtnBruksRom.Size = new System.Drawing.Size(89, 22);
			this.toolStripbtnBruksRom.Text = "Bruksenheter...";
			this.toolStripbtnBruksRom.ToolTipText = "Åpner nytt vindu med detaljer om bruksenheter og rom til den valgte bygningen";
			this.toolStripbtnBruksRom.Click += new System.EventHandler(this.BruksRom_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStrip_rapportDropDownButton
			// 
			this.toolStrip_rapportDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStrip_rapportDropDownButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.listerapportToolStripMenuItem,
			this.listerapportBruksenhetToolStripMenuItem,
			this.oppsummeringsrapportToolStripMenuItem,
			this.detaljrapportToolStripMenuItem,
			this.detaljrapportLannerioToolStripMenuItem,
			this.naborapportToolStripMenuItem,
			this.bruksenhetsrapportToolStripMenuItem,
			this.huseierrapportToolStripMenuItem,
			this.tiltaksrapportBoenhetToolStripMenuItem,
			this.gPROGvedleggToolStripMenuItem,
			this.SSBrapporttoolStripMenuItem});
			this.toolStrip_rapportDropDownButton.Image = ((System.Drawing.Image)(resources.GetObject("toolStrip_rapportDropDownButton.Image")));
			this.toolStrip_rapportDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStrip_rapportDropDownButton.Name = "toolStrip_rapportDropDownButton";
			this.toolStrip_rapportDropDownButton.Size = new System.Drawing.Size(62, 22);
			this.toolStrip_rapportDropDownButton.Text = "Rapport";
			// 
			// listerapportToolStripMenuItem
			// 
			this.listerapportToolStripMenuItem.Name = "listerapportToolStripMenuItem";
			this.listerapportToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.listerapportToolStripMenuItem.Tag = "listerapport_bygning";
			this.listerapportToolStripMenuItem.Text = "Listerapport - Bygning";
			this.listerapportToolStripMenuItem.Click += new System.EventHandler(this.rapportToolStripMenuItem_Click);
			// 
			// listerapportBruksenhetToolStripMenuItem
			// 
			this.listerapportBruksenhetToolStripMenuItem.Name = "listerapportBruksenhetToolStripMenuItem";
			this.listerapportBruksenhetToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.listerapportBruksenhetToolStripMenuItem.Tag = "listerapport_bruksenhet";
			this.listerapportBruksenhetToolStripMenuItem.Text = "Listerapport - Bruksenhet";
			this.listerapportBruksenhetToolStripMenuItem.Click += new System.EventHandler(this.rapportToolStripMenuItem_Click);
			// 
			// oppsummeringsrapportToolStripMenuItem
			// 
			this.oppsummeringsrapportToolStripMenuItem.Name = "oppsummeringsrapportToolStripMenuItem";
			this.oppsummeringsrapportToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.oppsummeringsrapportToolStripMenuItem.Tag = "oppsummeringsrapport";
			this.oppsummeringsrapportToolStripMenuItem.Text = "Oppsummeringsrapport";
			this.oppsummeringsrapportToolStripMenuItem.Click += new System.EventHandler(this.rapportToolStripMenuItem_Click);
			// 
			// detaljrapportToolStripMenuItem
			// 
			this.detaljrapportToolStripMenuItem.Name = "detaljrapportToolStripMenuItem";
			this.detaljrapportToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.detaljrapportToolStripMenuItem.Tag = "detaljrapport";
			this.detaljrapportToolStripMenuItem.Text = "Detaljrapport";
			this.detaljrapportToolStripMenuItem.Click += new System.EventHandler(this.rapportToolStripMenuItem_Click);
			// 
			// detaljrapportLannerioToolStripMenuItem
			// 
			this.detaljrapportLannerioToolStripMenuItem.Name = "detaljrapportLannerioToolStripMenuItem";
			this.detaljrapportLannerioToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.detaljrapportLannerioToolStripMenuItem.Tag = "detaljer_Lannerio";
			this.detaljrapportLannerioToolStripMenuItem.Text = "Detaljrapport - Lannerio";
			this.detaljrapportLannerioToolStripMenuItem.Click += new System.EventHandler(this.rapportToolStripMenuItem_Click);
			// 
			// naborapportToolStripMenuItem
			// 
			this.naborapportToolStripMenuItem.Name = "naborapportToolStripMenuItem";
			this.naborapportToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.naborapportToolStripMenuItem.Tag = "naborapport";
			this.naborapportToolStripMenuItem.Text = "Bygningsrapport";
			this.naborapportToolStripMenuItem.Click += new System.EventHandler(this.rapportToolStripMenuItem_Click);
			// 
			// bruksenhetsrapportToolStripMenuItem
			// 
			this.bruksenhetsrapportToolStripMenuItem.Name = "bruksenhetsrapportToolStripMenuItem";
			this.bruksenhetsrapportToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.bruksenhetsrapportToolStripMenuItem.Tag = "naborapport_brenh";
			this.bruksenhetsrapportToolStripMenuItem.Text = "Bruksenhetsrapport";
			this.bruksenhetsrapportToolStripMenuItem.Click += new System.EventHandler(this.rapportToolStripMenuItem_Click);
			// 
			// huseierrapportToolStripMenuItem
			// 
			this.huseierrapportToolStripMenuItem.Name = "huseierrapportToolStripMenuItem";
			this.huseierrapportToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.huseierrapportToolStripMenuItem.Tag = "Huseierrapport";
			this.huseierrapportToolStripMenuItem.Text = "Huseierrapport";
			this.huseierrapportToolStripMenuItem.Click += new System.EventHandler(this.rapportToolStripMenuItem_Click);
			// 
			// tiltaksrapportBoenhetToolStripMenuItem
			// 
			this.tiltaksrapportBoenhetToolStripMenuItem.Name = "tiltaksrapportBoenhetToolStripMenuItem";
			this.tiltaksrapportBoenhetToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.tiltaksrapportBoenhetToolStripMenuItem.Tag = "Tiltaksrapport";
			this.tiltaksrapportBoenhetToolStripMenuItem.Text = "Tiltaksrapport - Boenhet";
			this.tiltaksrapportBoenhetToolStripMenuItem.Click += new System.EventHandler(this.rapportToolStripMenuItem_Click);
			// 
			// gPROGvedleggToolStripMenuItem
			// 
			this.gPROGvedleggToolStripMenuItem.Enabled = false;
			this.gPROGvedleggToolStripMenuItem.Name = "gPROGvedleggToolStripMenuItem";
			this.gPROGvedleggToolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.gPROGvedleggToolStripMenuItem.Tag = "GPROGVedlegg";
			this.gPROGvedleggToolStripMenuItem.Text = "G_PROG-vedlegg";
			this.gPROGvedleggToolStripMenuItem.Visible = false;
			this.gPROGvedleggToolStripMenuItem.Click += new System.EventHandler(this.rapportToolStripMenuItem_Click);
			// 
			// SSBrapporttoolStripMenuItem
			// 
			this.SSBrapporttoolStripMenuItem.Name = "SSBrapporttoolStripMenuItem";
			this.SSBrapporttoolStripMenuItem.Size = new System.Drawing.Size(221, 22);
			this.SSBrapporttoolStripMenuItem.Text = "Rapport til SSB";
			this.SSBrapporttoolStripMenuItem.Click += new System.EventHandler(this.SSBrapporttoolStripMenuItem_Click);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
			// 
			// bindingSource
			// 
			this.bindingSource.AllowNew = true;
			this.bindingSource.DataSource = typeof(Bygning);
			// 
			// bygningsnummer
			// 
			this.bygningsnummer.DataPropertyName = "bygningsnummer";
			this.bygningsnummer.FillWeight = 65F;
			this.bygningsnummer.Frozen = true;
			this.bygningsnummer.HeaderText = "Byggnr";
			this.bygningsnummer.Name = "bygningsnummer";
			this.bygningsnummer.ReadOnly = true;
			this.bygningsnummer.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.bygningsnummer.Width = 65;
			// 
			// adresse
			// 
			this.adresse.DataPropertyName = "adresse";
			this.adresse.DividerWidth = 3;
			this.adresse.FillWeight = 75F;
			this.adresse.Frozen = true;
			this.adresse.HeaderText = "Adresse";
			this.adresse.Name = "adresse";
			this.adresse.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.adresse.Width = 73;
			// 
			// kommune
			// 
			this.kommune.DataPropertyName = "kommune";
			dataGridViewCellStyle16.Format = "0000";
			dataGridViewCellStyle16.NullValue = null;
			this.kommune.DefaultCellStyle = dataGridViewCellStyle16;
			this.kommune.FillWeight = 60F;
			this.kommune.HeaderText = "Kommune";
			this.kommune.Name = "kommune";
			this.kommune.Width = 60;
			// 
			// gårdsnummer
			// 
			this.gårdsnummer.DataPropertyName = "gårdsnummer";
			this.gårdsnummer.FillWeight = 30F;
			this.gårdsnummer.HeaderText = "Gnr";
			this.gårdsnummer.Name = "gårdsnummer";
			this.gårdsnummer.Width = 30;
			// 
			// bruksnummer
			// 
			this.bruksnummer.DataPropertyName = "bruksnummer";
			this.bruksnummer.FillWeight = 30F;
			this.bruksnummer.HeaderText = "Bnr";
			this.bruksnummer.Name = "bruksnummer";
			this.bruksnummer.Width = 30;
			// 
			// bygningstype
			// 
			this.bygningstype.DataPropertyName = "bygningstype";
			this.bygningstype.FillWeight = 60F;
			this.bygningstype.HeaderText = "Byggtyp";
			this.bygningstype.Name = "bygningstype";
			this.bygningstype.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.bygningstype.Width = 60;
			// 
			// antallEtasjer
			// 
			this.antallEtasjer.DataPropertyName = "antallEtasjer";
			this.antallEtasjer.FillWeight = 30F;
			this.antallEtasjer.HeaderText = "Etg";
			this.antallEtasjer.Name = "antallEtasjer";
			this.antallEtasjer.Width = 30;
			// 
			// datoForBygning
			// 
			this.datoForBygning.DataPropertyName = "datoForBygning";
			dataGridViewCellStyle17.Format = "d";
			dataGridViewCellStyle17.NullValue = null;
			this.datoForBygning.DefaultCellStyle = dataGridViewCellStyle17;
			this.datoForBygning.FillWeight = 90F;
			this.datoForBygning.HeaderText = "Dato for bygning";
			this.datoForBygning.Name = "datoForBygning";
			this.datoForBygning.Width = 90;
			// 
			// endretDen
			// 
			this.endretDen.DataPropertyName = "endretDen";
			dataGridViewCellStyle18.Format = "g";
			dataGridViewCellStyle18.NullValue = null;
			this.endretDen.DefaultCellStyle = dataGridViewCellStyle18;
			this.endretDen.FillWeight = 95F;
			this.endretDen.HeaderText = "Endret - Når";
			this.endretDen.Name = "endretDen";
			this.endretDen.ReadOnly = true;
			this.endretDen.Width = 95;
			// 
			// endretAv
			// 
			this.endretAv.DataPropertyName = "endretAv";
			dataGridViewCellStyle19.NullValue = null;
			this.endretAv.DefaultCellStyle = dataGridViewCellStyle19;
			this.endretAv.FillWeight = 90F;
			this.endretAv.HeaderText = "Endret - Av";
			this.endretAv.Name = "endretAv";
			this.endretAv.ReadOnly = true;
			this.endretAv.Width = 90;
			// 
			// posisjonE
			// 
			this.posisjonE.DataPropertyName = "posisjonE";
			this.posisjonE.FillWeight = 80F;
			this.posisjonE.HeaderText = "Pos (Øst)";
			this.posisjonE.Name = "posisjonE";
			this.posisjonE.Width = 80;
			// 
			// posisjonN
			// 
			this.posisjonN.DataPropertyName = "posisjonN";
			this.posisjonN.FillWeight = 90F;
			this.posisjonN.HeaderText = "Pos (Nord)";
			this.posisjonN.Name = "posisjonN";
			this.posisjonN.Width = 90;
			// 
			// frmByggTabell
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(980, 340);
			this.ControlBox = false;
			this.Controls.Add(this.bindingNavigator);
			this.Controls.Add(this.dataGridView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmByggTabell";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmByggTabell_FormClosing);
			this.Load += new System.EventHandler(this.frmByggTabell_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingNavigator)).EndInit();
			this.bindingNavigator.ResumeLayout(false);
			this.bindingNavigator.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.BindingNavigator bindingNavigator;
		private System.Windows.Forms.ToolStripButton bindingNavigatorAddNewItem;
		private System.Windows.Forms.ToolStripLabel bindingNavigatorCountItem;
		private System.Windows.Forms.ToolStripButton bindingNavigatorDeleteItem;
		private System.Windows.Forms.ToolStripButton bindingNavigatorMoveFirstItem;
		private System.Windows.Forms.ToolStripButton bindingNavigatorMovePreviousItem;
		private System.Windows.Forms.ToolStripSeparator bindingNavigatorSeparator;
		private System.Windows.Forms.ToolStripTextBox bindingNavigatorPositionItem;
		private System.Windows.Forms.ToolStripSeparator bindingNavigatorSeparator1;
		private System.Windows.Forms.ToolStripButton bindingNavigatorMoveNextItem;
		private System.Windows.Forms.ToolStripButton bindingNavigatorMoveLastItem;
		private System.Windows.Forms.ToolStripSeparator bindingNavigatorSeparator2;
		public System.Windows.Forms.BindingSource bindingSource;
		public System.Windows.Forms.DataGridView dataGridView;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
		private System.Windows.Forms.ToolStripLabel toolStripLabel2;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripDropDownButton toolStrip_rapportDropDownButton;
		private System.Windows.Forms.ToolStripMenuItem listerapportToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem oppsummeringsrapportToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripButton copyToolStripButton;
		public System.Windows.Forms.ToolStripComboBox toolStrip_situasjonComboBox;
		public System.Windows.Forms.ToolStripComboBox toolStrip_kildeComboBox;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
		private System.Windows.Forms.ToolStripMenuItem detaljrapportToolStripMenuItem;
		private System.Windows.Forms.ToolStripButton toolStripbtnBygnDetalj;
		private System.Windows.Forms.ToolStripButton toolStripbtnGrafikk;
		private System.Windows.Forms.ToolStripButton toolStripbtnUteStoy;
		private System.Windows.Forms.ToolStripButton toolStripbtnBruksRom;
		private System.Windows.Forms.ToolStripMenuItem listerapportBruksenhetToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem SSBrapporttoolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem detaljrapportLannerioToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem naborapportToolStripMenuItem;
		private System.Windows.Forms.DataGridViewTextBoxColumn bygningsnummer;
		private System.Windows.Forms.DataGridViewTextBoxColumn adresse;
		private System.Windows.Forms.DataGridViewTextBoxColumn kommune;
		private System.Windows.Forms.DataGridViewTextBoxColumn gårdsnummer;
		private System.Windows.Forms.DataGridViewTextBoxColumn bruksnummer;
		private System.Windows.Forms.DataGridViewTextBoxColumn bygningstype;
		private System.Windows.Forms.DataGridViewTextBoxColumn antallEtasjer;
		private System.Windows.Forms.DataGridViewTextBoxColumn datoForBygning;
		private System.Windows.Forms.DataGridViewTextBoxColumn endretDen;
		private System.Windows.Forms.DataGridViewTextBoxColumn endretAv;
		private System.Windows.Forms.DataGridViewTextBoxColumn posisjonE;
		private System.Windows.Forms.DataGridViewTextBoxColumn posisjonN;
		private System.Windows.Forms.DataGridViewTextBoxColumn domBruk;
		private System.Windows.Forms.DataGridViewTextBoxColumn antallBruksenheter;
		private System.Windows.Forms.DataGridViewTextBoxColumn antallBoenheter;
		private System.Windows.Forms.DataGridViewTextBoxColumn antallRom;
		private System.Windows.Forms.DataGridViewTextBoxColumn antallPers;
		private System.Windows.Forms.DataGridViewTextBoxColumn harTiltak;
		private System.Windows.Forms.DataGridViewTextBoxColumn SPI;
		private System.Windows.Forms.DataGridViewTextBoxColumn PSP;
		private System.Windows.Forms.DataGridViewTextBoxColumn stilleSide;
		private System.Windows.Forms.DataGridViewTextBoxColumn LdenUte;
		private System.Windows.Forms.DataGridViewTextBoxColumn LeqUte;
		private System.Windows.Forms.DataGridViewTextBoxColumn L5Aute;
		private System.Windows.Forms.DataGridViewTextBoxColumn LmaxUte;
		private System.Windows.Forms.DataGridViewTextBoxColumn LeqInne;
		private System.Windows.Forms.DataGridViewTextBoxColumn NA45Inne;
		private System.Windows.Forms.DataGridViewTextBoxColumn LmaxInne;
		private System.Windows.Forms.DataGridViewTextBoxColumn RepR;
		private System.Windows.Forms.DataGridViewTextBoxColumn sumKostnader;
		private System.Windows.Forms.DataGridViewCheckBoxColumn toBeDeleted;
		private System.Windows.Forms.ToolStripMenuItem bruksenhetsrapportToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem huseierrapportToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem tiltaksrapportBoenhetToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem gPROGvedleggToolStripMenuItem;
	}
}
