namespace Støybygg_3
{
	partial class frmKonstruksjoner
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer split;
		private System.Windows.Forms.GroupBox bygningselement_spektergroupBox;
		private ZedGraph.ZedGraphControl zedGraphControl1;
		private System.Windows.Forms.GroupBox byggelement_skissegroupBox;
		private CommonUtils.AspectRatioPictureBox elem_skissebox;
		private System.Windows.Forms.GroupBox byggelement_beskrivelsegroupbox;
		private System.Windows.Forms.TextBox byggelement_beskrivelsetextbox;
		private System.Windows.Forms.DataGridView elem_dgv;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.MenuStrip menustrip;
		private System.Windows.Forms.ToolStripButton bindingNavigatorMoveFirstItem;
		private System.Windows.Forms.ToolStripButton bindingNavigatorMovePreviousItem;
		private System.Windows.Forms.ToolStripSeparator bindingNavigatorSeparator;
		private System.Windows.Forms.ToolStripTextBox bindingNavigatorPositionItem;
		private System.Windows.Forms.ToolStripLabel bindingNavigatorCountItem;
		private System.Windows.Forms.ToolStripSeparator bindingNavigatorSeparator1;
		private System.Windows.Forms.ToolStripButton bindingNavigatorMoveNextItem;
		private System.Windows.Forms.ToolStripButton bindingNavigatorMoveLastItem;
		private System.Windows.Forms.ToolStripSeparator bindingNavigatorSeparator2;
		private System.Windows.Forms.ToolStripButton bindingNavigatorAddNewItem;
		private System.Windows.Forms.ToolStripButton bindingNavigatorDeleteItem;
		private System.Windows.Forms.ToolStripButton copyToolStripButton;
		private System.Windows.Forms.BindingNavigator bndNav;
		private System.Windows.Forms.ToolStripMenuItem filToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem eksportToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem verktøyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem importBFToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem oppdatereBygningerToolStripMenuItem;
		public System.Windows.Forms.BindingSource bndSrc;
		private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn1;
		private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn2;
		private System.Windows.Forms.Timer tmrCheck;
		private System.Windows.Forms.HelpProvider helpKonstruk;
		private System.Windows.Forms.ToolStripMenuItem hjelptoolStripMenuItem;
		private System.Windows.Forms.MenuStrip dummyMenu;
		private System.Windows.Forms.DataGridViewTextBoxColumn opprinnelse;
		private System.Windows.Forms.DataGridViewTextBoxColumn konstruksjonsID;
		private System.Windows.Forms.DataGridViewTextBoxColumn kortnavn;
		private System.Windows.Forms.DataGridViewTextBoxColumn dato;
		private System.Windows.Forms.DataGridViewComboBoxColumn kategori;
		private System.Windows.Forms.DataGridViewCheckBoxColumn favoritt;
		private System.Windows.Forms.DataGridViewCheckBoxColumn aktiveData;
		private System.Windows.Forms.DataGridViewTextBoxColumn beskrivelse;
		private System.Windows.Forms.DataGridViewTextBoxColumn rw;
		private System.Windows.Forms.DataGridViewTextBoxColumn Ctr505000;
		private System.Windows.Forms.DataGridViewTextBoxColumn Ctr1003150;
		private System.Windows.Forms.DataGridViewTextBoxColumn R25Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R31_5Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R40Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R50Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R63Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R80Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R100Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R125Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R160Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R200Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R250Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R315Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R400Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R500Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R630Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R800Hz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R1kHz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R1_25kHz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R1_6kHz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R2kHz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R2_5kHz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R3_15kHz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R4kHz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R5kHz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R6_3kHz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R8kHz;
		private System.Windows.Forms.DataGridViewTextBoxColumn R10kHz;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmKonstruksjoner));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			this.split = new System.Windows.Forms.SplitContainer();
			this.elem_dgv = new System.Windows.Forms.DataGridView();
			this.bndSrc = new System.Windows.Forms.BindingSource(this.components);
			this.byggelement_beskrivelsegroupbox = new System.Windows.Forms.GroupBox();
			this.byggelement_beskrivelsetextbox = new System.Windows.Forms.TextBox();
			this.byggelement_skissegroupBox = new System.Windows.Forms.GroupBox();
			this.elem_skissebox = new CommonUtils.AspectRatioPictureBox();
			this.bygningselement_spektergroupBox = new System.Windows.Forms.GroupBox();
			this.zedGraphControl1 = new ZedGraph.ZedGraphControl();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.menustrip = new System.Windows.Forms.MenuStrip();
			this.filToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.importToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.eksportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.verktøyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.importBFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.oppdatereBygningerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.hjelptoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.bindingNavigatorMoveFirstItem = new System.Windows.Forms.ToolStripButton();
			this.bindingNavigatorMovePreviousItem = new System.Windows.Forms.ToolStripButton();
			this.bindingNavigatorSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.bindingNavigatorPositionItem = new System.Windows.Forms.ToolStripTextBox();
			this.bindingNavigatorCountItem = new System.Windows.Forms.ToolStripLabel();
			this.bindingNavigatorSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.bindingNavigatorMoveNextItem = new System.Windows.Forms.ToolStripButton();
			this.bindingNavigatorMoveLastItem = new System.Windows.Forms.ToolStripButton();
			this.bindingNavigatorSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.bindingNavigatorAddNewItem = new System.Windows.Forms.ToolStripButton();
			this.bindingNavigatorDeleteItem = new System.Windows.Forms.ToolStripButton();
			this.copyToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.bndNav = new System.Windows.Forms.BindingNavigator(this.components);
			this.dataGridViewComboBoxColumn1 = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.dataGridViewComboBoxColumn2 = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.tmrCheck = new System.Windows.Forms.Timer(this.components);
			this.helpKonstruk = new System.Windows.Forms.HelpProvider();
			this.dummyMenu = new System.Windows.Forms.MenuStrip();
			this.opprinnelse = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.konstruksjonsID = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.kortnavn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dato = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.kategori = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.favoritt = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.aktiveData = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.beskrivelse = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.rw = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Ctr505000 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Ctr1003150 = new System.Windows.Forms.DataGridViewTextBoxColumn();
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
			((System.ComponentModel.ISupportInitialize)(this.split)).BeginInit();
			this.split.Panel1.SuspendLayout();
			this.split.Panel2.SuspendLayout();
			this.split.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.elem_dgv)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bndSrc)).BeginInit();
			this.byggelement_beskrivelsegroupbox.SuspendLayout();
			this.byggelement_skissegroupBox.SuspendLayout();
			this.bygningselement_spektergroupBox.SuspendLayout();
			this.menustrip.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bndNav)).BeginInit();
			this.bndNav.SuspendLayout();
			this.SuspendLayout();
			// 
			// split
			// 
			this.split.Dock = System.Windows.Forms.DockStyle.Fill;
			this.split.Location = new System.Drawing.Point(0, 49);
			this.split.Name = "split";
			this.split.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.split.Panel1.Controls.Add(this.elem_dgv);
			this.split.Panel2.Controls.Add(this.byggelement_beskrivelsegroupbox);
			this.split.Panel2.Controls.Add(this.byggelement_skissegroupBox);
			this.split.Panel2.Controls.Add(this.bygningselement_spektergroupBox);
			this.split.Size = new System.Drawing.Size(574, 477);
			this.split.SplitterDistance = 323;
			this.split.TabIndex = 2;
			// 
			// elem_dgv
			// 
			this.elem_dgv.AllowUserToAddRows = false;
			this.elem_dgv.AutoGenerateColumns = false;
			this.elem_dgv.BorderStyle = System.Windows.Forms.BorderStyle.None;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.elem_dgv.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.elem_dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.elem_dgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
									this.opprinnelse,
									this.konstruksjonsID,
									this.kortnavn,
									this.dato,
									this.kategori,
									this.favoritt,
									this.aktiveData,
									this.beskrivelse,
									this.rw,
									this.Ctr505000,
									this.Ctr1003150,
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
			this.elem_dgv.DataSource = this.bndSrc;
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.elem_dgv.DefaultCellStyle = dataGridViewCellStyle2;
			this.elem_dgv.Dock = System.Windows.Forms.DockStyle.Fill;
			this.elem_dgv.Location = new System.Drawing.Point(0, 0);
			this.elem_dgv.Name = "elem_dgv";
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.elem_dgv.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			this.elem_dgv.RowHeadersWidth = 31;
			this.elem_dgv.Size = new System.Drawing.Size(574, 323);
			this.elem_dgv.TabIndex = 0;
			this.elem_dgv.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.elem_dgv_CellClick);
			this.elem_dgv.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.elem_dgv_CellEndEdit);
			this.elem_dgv.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.elem_dgv_CellFormatting);
			this.elem_dgv.CellParsing += new System.Windows.Forms.DataGridViewCellParsingEventHandler(this.elem_dgv_CellParsing);
			this.elem_dgv.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.elem_dgv_CellValidating);
			this.elem_dgv.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.elem_dgv_DataError);
			this.elem_dgv.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.elem_dgv_EditingControlShowing);
			this.elem_dgv.Sorted += new System.EventHandler(this.elem_dgv_Sorted);
			this.elem_dgv.KeyUp += new System.Windows.Forms.KeyEventHandler(this.elem_dgv_KeyUp);
			// 
			// bndSrc
			// 
			this.bndSrc.AllowNew = true;
			this.bndSrc.DataSource = typeof(Innemodul.Bygningselement);
			this.bndSrc.PositionChanged += new System.EventHandler(this.bndSrc_PositionChanged);
			// 
			// byggelement_beskrivelsegroupbox
			// 
			this.byggelement_beskrivelsegroupbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
									| System.Windows.Forms.AnchorStyles.Right)));
			this.byggelement_beskrivelsegroupbox.Controls.Add(this.byggelement_beskrivelsetextbox);
			this.byggelement_beskrivelsegroupbox.Location = new System.Drawing.Point(334, 3);
			this.byggelement_beskrivelsegroupbox.Name = "byggelement_beskrivelsegroupbox";
			this.byggelement_beskrivelsegroupbox.Size = new System.Drawing.Size(232, 122);
			this.byggelement_beskrivelsegroupbox.TabIndex = 2;
			this.byggelement_beskrivelsegroupbox.TabStop = false;
			this.byggelement_beskrivelsegroupbox.Text = "Beskrivelse";
			// 
			// byggelement_beskrivelsetextbox
			// 
			this.byggelement_beskrivelsetextbox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.byggelement_beskrivelsetextbox.Location = new System.Drawing.Point(3, 16);
			this.byggelement_beskrivelsetextbox.Multiline = true;
			this.byggelement_beskrivelsetextbox.Name = "byggelement_beskrivelsetextbox";
			this.byggelement_beskrivelsetextbox.Size = new System.Drawing.Size(226, 103);
			this.byggelement_beskrivelsetextbox.TabIndex = 0;
			// 
			// byggelement_skissegroupBox
			// 
			this.byggelement_skissegroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
									| System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right)));
			this.byggelement_skissegroupBox.Controls.Add(this.elem_skissebox);
			this.byggelement_skissegroupBox.Location = new System.Drawing.Point(171, 3);
			this.byggelement_skissegroupBox.Name = "byggelement_skissegroupBox";
			this.byggelement_skissegroupBox.Size = new System.Drawing.Size(157, 122);
			this.byggelement_skissegroupBox.TabIndex = 1;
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
			this.elem_skissebox.Size = new System.Drawing.Size(151, 103);
			this.elem_skissebox.TabIndex = 0;
			this.elem_skissebox.Text = "aspectRatioPictureBox1";
			this.elem_skissebox.DoubleClick += new System.EventHandler(this.elem_skissebox_DoubleClick);
			// 
			// bygningselement_spektergroupBox
			// 
			this.bygningselement_spektergroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
									| System.Windows.Forms.AnchorStyles.Left)));
			this.bygningselement_spektergroupBox.Controls.Add(this.zedGraphControl1);
			this.bygningselement_spektergroupBox.Location = new System.Drawing.Point(8, 3);
			this.bygningselement_spektergroupBox.Name = "bygningselement_spektergroupBox";
			this.bygningselement_spektergroupBox.Size = new System.Drawing.Size(157, 122);
			this.bygningselement_spektergroupBox.TabIndex = 0;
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
			this.zedGraphControl1.Size = new System.Drawing.Size(151, 103);
			this.zedGraphControl1.TabIndex = 0;
			this.zedGraphControl1.Click += new System.EventHandler(this.zedGraphControl1_Click);
			this.zedGraphControl1.DoubleClick += new System.EventHandler(this.zedGraphControl1_DoubleClick);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Location = new System.Drawing.Point(0, 504);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(574, 22);
			this.statusStrip1.SizingGrip = false;
			this.statusStrip1.TabIndex = 2;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// menustrip
			// 
			this.menustrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.filToolStripMenuItem,
									this.verktøyToolStripMenuItem,
									this.hjelptoolStripMenuItem});
			this.menustrip.Location = new System.Drawing.Point(0, 0);
			this.menustrip.Name = "menustrip";
			this.menustrip.Size = new System.Drawing.Size(574, 24);
			this.menustrip.TabIndex = 0;
			this.menustrip.Text = "menuStrip1";
			// 
			// filToolStripMenuItem
			// 
			this.filToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.importToolStripMenuItem1,
									this.eksportToolStripMenuItem});
			this.filToolStripMenuItem.Name = "filToolStripMenuItem";
			this.filToolStripMenuItem.Size = new System.Drawing.Size(31, 20);
			this.filToolStripMenuItem.Text = "Fil";
			// 
			// importToolStripMenuItem1
			// 
			this.importToolStripMenuItem1.Name = "importToolStripMenuItem1";
			this.importToolStripMenuItem1.Size = new System.Drawing.Size(122, 22);
			this.importToolStripMenuItem1.Text = "Import...";
			this.importToolStripMenuItem1.Click += new System.EventHandler(this.importToolStripMenuItem1_Click);
			// 
			// eksportToolStripMenuItem
			// 
			this.eksportToolStripMenuItem.Name = "eksportToolStripMenuItem";
			this.eksportToolStripMenuItem.Size = new System.Drawing.Size(122, 22);
			this.eksportToolStripMenuItem.Text = "Eksport...";
			this.eksportToolStripMenuItem.Click += new System.EventHandler(this.eksportToolStripMenuItem_Click);
			// 
			// verktøyToolStripMenuItem
			// 
			this.verktøyToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.importBFToolStripMenuItem,
									this.oppdatereBygningerToolStripMenuItem});
			this.verktøyToolStripMenuItem.Name = "verktøyToolStripMenuItem";
			this.verktøyToolStripMenuItem.Size = new System.Drawing.Size(59, 20);
			this.verktøyToolStripMenuItem.Text = "Verktøy";
			// 
			// importBFToolStripMenuItem
			// 
			this.importBFToolStripMenuItem.Name = "importBFToolStripMenuItem";
			this.importBFToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
			this.importBFToolStripMenuItem.Text = "Import fra Byggforsk...";
			this.importBFToolStripMenuItem.Click += new System.EventHandler(this.importBFToolStripMenuItem_Click);
			// 
			// oppdatereBygningerToolStripMenuItem
			// 
			this.oppdatereBygningerToolStripMenuItem.Name = "oppdatereBygningerToolStripMenuItem";
			this.oppdatereBygningerToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
			this.oppdatereBygningerToolStripMenuItem.Text = "Oppdatere bygninger";
			this.oppdatereBygningerToolStripMenuItem.Click += new System.EventHandler(this.oppdatereBygningerToolStripMenuItem_Click);
			// 
			// hjelptoolStripMenuItem
			// 
			this.hjelptoolStripMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.hjelptoolStripMenuItem.Name = "hjelptoolStripMenuItem";
			this.hjelptoolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
			this.hjelptoolStripMenuItem.Size = new System.Drawing.Size(47, 20);
			this.hjelptoolStripMenuItem.Text = "Hjelp";
			this.hjelptoolStripMenuItem.ToolTipText = "Hjelp";
			this.hjelptoolStripMenuItem.Click += new System.EventHandler(this.hjelptoolStripMenuItem_Click);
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
			// bindingNavigatorCountItem
			// 
			this.bindingNavigatorCountItem.Name = "bindingNavigatorCountItem";
			this.bindingNavigatorCountItem.Size = new System.Drawing.Size(36, 22);
			this.bindingNavigatorCountItem.Text = "av {0}";
			this.bindingNavigatorCountItem.ToolTipText = "Total number of items";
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
			// bindingNavigatorDeleteItem
			// 
			this.bindingNavigatorDeleteItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.bindingNavigatorDeleteItem.Image = ((System.Drawing.Image)(resources.GetObject("bindingNavigatorDeleteItem.Image")));
			this.bindingNavigatorDeleteItem.Name = "bindingNavigatorDeleteItem";
			this.bindingNavigatorDeleteItem.RightToLeftAutoMirrorImage = true;
			this.bindingNavigatorDeleteItem.Size = new System.Drawing.Size(23, 22);
			this.bindingNavigatorDeleteItem.Text = "Slett";
			// 
			// copyToolStripButton
			// 
			this.copyToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.copyToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("copyToolStripButton.Image")));
			this.copyToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.copyToolStripButton.Name = "copyToolStripButton";
			this.copyToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.copyToolStripButton.Text = "Kopier";
			this.copyToolStripButton.Click += new System.EventHandler(this.copyToolStripButton_Click);
			// 
			// bndNav
			// 
			this.bndNav.AddNewItem = null;
			this.bndNav.BindingSource = this.bndSrc;
			this.bndNav.CountItem = this.bindingNavigatorCountItem;
			this.bndNav.CountItemFormat = "av {0}";
			this.bndNav.DeleteItem = this.bindingNavigatorDeleteItem;
			this.bndNav.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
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
									this.copyToolStripButton});
			this.bndNav.Location = new System.Drawing.Point(0, 24);
			this.bndNav.MoveFirstItem = this.bindingNavigatorMoveFirstItem;
			this.bndNav.MoveLastItem = this.bindingNavigatorMoveLastItem;
			this.bndNav.MoveNextItem = this.bindingNavigatorMoveNextItem;
			this.bndNav.MovePreviousItem = this.bindingNavigatorMovePreviousItem;
			this.bndNav.Name = "bndNav";
			this.bndNav.PositionItem = this.bindingNavigatorPositionItem;
			this.bndNav.Size = new System.Drawing.Size(574, 25);
			this.bndNav.TabIndex = 1;
			this.bndNav.Text = "bindingNavigator1";
			// 
			// dataGridViewComboBoxColumn1
			// 
			this.dataGridViewComboBoxColumn1.DataPropertyName = "kategori";
			this.dataGridViewComboBoxColumn1.HeaderText = "Kategori";
			this.dataGridViewComboBoxColumn1.Name = "dataGridViewComboBoxColumn1";
			this.dataGridViewComboBoxColumn1.Width = 70;
			// 
			// dataGridViewComboBoxColumn2
			// 
			this.dataGridViewComboBoxColumn2.DataPropertyName = "kategori";
			this.dataGridViewComboBoxColumn2.HeaderText = "Kategori";
			this.dataGridViewComboBoxColumn2.Name = "dataGridViewComboBoxColumn2";
			this.dataGridViewComboBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			this.dataGridViewComboBoxColumn2.Width = 70;
			// 
			// tmrCheck
			// 
			this.tmrCheck.Enabled = true;
			this.tmrCheck.Tick += new System.EventHandler(this.tmrCheck_Tick);
			// 
			// helpKonstruk
			// 
			this.helpKonstruk.HelpNamespace = "Konstruk.htm";
			// 
			// dummyMenu
			// 
			this.dummyMenu.Location = new System.Drawing.Point(0, 49);
			this.dummyMenu.Name = "dummyMenu";
			this.dummyMenu.Size = new System.Drawing.Size(574, 24);
			this.dummyMenu.TabIndex = 13;
			this.dummyMenu.Text = "menuStrip1";
			this.dummyMenu.Visible = false;
			// 
			// opprinnelse
			// 
			this.opprinnelse.DataPropertyName = "opprinnelse";
			this.opprinnelse.FillWeight = 88F;
			this.opprinnelse.HeaderText = "Opprinnelse";
			this.opprinnelse.Name = "opprinnelse";
			this.opprinnelse.Width = 88;
			// 
			// konstruksjonsID
			// 
			this.konstruksjonsID.DataPropertyName = "konstruksjonsId";
			this.konstruksjonsID.FillWeight = 65F;
			this.konstruksjonsID.HeaderText = "ID";
			this.konstruksjonsID.Name = "konstruksjonsID";
			this.konstruksjonsID.Width = 65;
			// 
			// kortnavn
			// 
			this.kortnavn.DataPropertyName = "kortnavn";
			this.kortnavn.FillWeight = 170F;
			this.kortnavn.HeaderText = "Kortnavn";
			this.kortnavn.Name = "kortnavn";
			this.kortnavn.Width = 170;
			// 
			// dato
			// 
			this.dato.DataPropertyName = "dato";
			dataGridViewCellStyle4.Format = "d";
			dataGridViewCellStyle4.NullValue = null;
			this.dato.DefaultCellStyle = dataGridViewCellStyle4;
			this.dato.FillWeight = 55F;
			this.dato.HeaderText = "Dato";
			this.dato.Name = "dato";
			this.dato.Width = 55;
			// 
			// kategori
			// 
			this.kategori.DataPropertyName = "kategori";
			this.kategori.FillWeight = 70F;
			this.kategori.HeaderText = "Kategori";
			this.kategori.Name = "kategori";
			this.kategori.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			this.kategori.Width = 70;
			// 
			// favoritt
			// 
			this.favoritt.DataPropertyName = "User.favoritt";
			this.favoritt.FalseValue = "false";
			this.favoritt.FillWeight = 55F;
			this.favoritt.HeaderText = "Favoritt";
			this.favoritt.Name = "favoritt";
			this.favoritt.TrueValue = "true";
			this.favoritt.Width = 55;
			// 
			// aktiveData
			// 
			this.aktiveData.DataPropertyName = "User.aktiveData";
			this.aktiveData.FalseValue = "false";
			this.aktiveData.FillWeight = 55F;
			this.aktiveData.HeaderText = "Aktiv";
			this.aktiveData.Name = "aktiveData";
			this.aktiveData.TrueValue = "true";
			this.aktiveData.Width = 55;
			// 
			// beskrivelse
			// 
			this.beskrivelse.DataPropertyName = "beskrivelse";
			this.beskrivelse.FillWeight = 86F;
			this.beskrivelse.HeaderText = "Beskrivelse";
			this.beskrivelse.Name = "beskrivelse";
			this.beskrivelse.Visible = false;
			this.beskrivelse.Width = 86;
			// 
			// rw
			// 
			this.rw.DataPropertyName = "Rw.Rw";
			this.rw.FillWeight = 48F;
			this.rw.HeaderText = "Rw";
			this.rw.Name = "rw";
			this.rw.Width = 48;
			// 
			// Ctr505000
			// 
			this.Ctr505000.DataPropertyName = "Ctr.505000";
			this.Ctr505000.FillWeight = 48F;
			this.Ctr505000.HeaderText = "Ctr";
			this.Ctr505000.Name = "Ctr505000";
			this.Ctr505000.Width = 48;
			// 
			// Ctr1003150
			// 
			this.Ctr1003150.DataPropertyName = "Ctr.1003150";
			this.Ctr1003150.FillWeight = 48F;
			this.Ctr1003150.HeaderText = "Ctr (red)";
			this.Ctr1003150.Name = "Ctr1003150";
			this.Ctr1003150.Width = 48;
			// 
			// R25Hz
			// 
			this.R25Hz.DataPropertyName = "R.R1";
			this.R25Hz.HeaderText = "R25Hz";
			this.R25Hz.Name = "R25Hz";
			this.R25Hz.Width = 65;
			// 
			// R31_5Hz
			// 
			this.R31_5Hz.DataPropertyName = "R.R2";
			this.R31_5Hz.HeaderText = "R31.5Hz";
			this.R31_5Hz.Name = "R31_5Hz";
			this.R31_5Hz.Width = 74;
			// 
			// R40Hz
			// 
			this.R40Hz.DataPropertyName = "R.R3";
			this.R40Hz.HeaderText = "R40Hz";
			this.R40Hz.Name = "R40Hz";
			this.R40Hz.Width = 65;
			// 
			// R50Hz
			// 
			this.R50Hz.DataPropertyName = "R.R4";
			this.R50Hz.HeaderText = "R50Hz";
			this.R50Hz.Name = "R50Hz";
			this.R50Hz.Width = 65;
			// 
			// R63Hz
			// 
			this.R63Hz.DataPropertyName = "R.R5";
			this.R63Hz.HeaderText = "R63Hz";
			this.R63Hz.Name = "R63Hz";
			this.R63Hz.Width = 65;
			// 
			// R80Hz
			// 
			this.R80Hz.DataPropertyName = "R.R6";
			this.R80Hz.HeaderText = "R80Hz";
			this.R80Hz.Name = "R80Hz";
			this.R80Hz.Width = 65;
			// 
			// R100Hz
			// 
			this.R100Hz.DataPropertyName = "R.R7";
			this.R100Hz.HeaderText = "R100Hz";
			this.R100Hz.Name = "R100Hz";
			this.R100Hz.Width = 71;
			// 
			// R125Hz
			// 
			this.R125Hz.DataPropertyName = "R.R8";
			this.R125Hz.HeaderText = "R125Hz";
			this.R125Hz.Name = "R125Hz";
			this.R125Hz.Width = 71;
			// 
			// R160Hz
			// 
			this.R160Hz.DataPropertyName = "R.R9";
			this.R160Hz.HeaderText = "R160Hz";
			this.R160Hz.Name = "R160Hz";
			this.R160Hz.Width = 71;
			// 
			// R200Hz
			// 
			this.R200Hz.DataPropertyName = "R.R10";
			this.R200Hz.HeaderText = "R200Hz";
			this.R200Hz.Name = "R200Hz";
			this.R200Hz.Width = 71;
			// 
			// R250Hz
			// 
			this.R250Hz.DataPropertyName = "R.R11";
			this.R250Hz.HeaderText = "R250Hz";
			this.R250Hz.Name = "R250Hz";
			this.R250Hz.Width = 71;
			// 
			// R315Hz
			// 
			this.R315Hz.DataPropertyName = "R.R12";
			this.R315Hz.HeaderText = "R315Hz";
			this.R315Hz.Name = "R315Hz";
			this.R315Hz.Width = 71;
			// 
			// R400Hz
			// 
			this.R400Hz.DataPropertyName = "R.R13";
			this.R400Hz.HeaderText = "R400Hz";
			this.R400Hz.Name = "R400Hz";
			this.R400Hz.Width = 71;
			// 
			// R500Hz
			// 
			this.R500Hz.DataPropertyName = "R.R14";
			this.R500Hz.HeaderText = "R500Hz";
			this.R500Hz.Name = "R500Hz";
			this.R500Hz.Width = 71;
			// 
			// R630Hz
			// 
			this.R630Hz.DataPropertyName = "R.R15";
			this.R630Hz.HeaderText = "R630Hz";
			this.R630Hz.Name = "R630Hz";
			this.R630Hz.Width = 71;
			// 
			// R800Hz
			// 
			this.R800Hz.DataPropertyName = "R.R16";
			this.R800Hz.HeaderText = "R800Hz";
			this.R800Hz.Name = "R800Hz";
			this.R800Hz.Width = 71;
			// 
			// R1kHz
			// 
			this.R1kHz.DataPropertyName = "R.R17";
			this.R1kHz.HeaderText = "R1kHz";
			this.R1kHz.Name = "R1kHz";
			this.R1kHz.Width = 65;
			// 
			// R1_25kHz
			// 
			this.R1_25kHz.DataPropertyName = "R.R18";
			this.R1_25kHz.HeaderText = "R1.25kHz";
			this.R1_25kHz.Name = "R1_25kHz";
			this.R1_25kHz.Width = 80;
			// 
			// R1_6kHz
			// 
			this.R1_6kHz.DataPropertyName = "R.R19";
			this.R1_6kHz.HeaderText = "R1.6kHz";
			this.R1_6kHz.Name = "R1_6kHz";
			this.R1_6kHz.Width = 74;
			// 
			// R2kHz
			// 
			this.R2kHz.DataPropertyName = "R.R20";
			this.R2kHz.HeaderText = "R2kHz";
			this.R2kHz.Name = "R2kHz";
			this.R2kHz.Width = 65;
			// 
			// R2_5kHz
			// 
			this.R2_5kHz.DataPropertyName = "R.R21";
			this.R2_5kHz.HeaderText = "R2.5kHz";
			this.R2_5kHz.Name = "R2_5kHz";
			this.R2_5kHz.Width = 74;
			// 
			// R3_15kHz
			// 
			this.R3_15kHz.DataPropertyName = "R.R22";
			this.R3_15kHz.HeaderText = "R3.15kHz";
			this.R3_15kHz.Name = "R3_15kHz";
			this.R3_15kHz.Width = 80;
			// 
			// R4kHz
			// 
			this.R4kHz.DataPropertyName = "R.R23";
			this.R4kHz.HeaderText = "R4kHz";
			this.R4kHz.Name = "R4kHz";
			this.R4kHz.Width = 65;
			// 
			// R5kHz
			// 
			this.R5kHz.DataPropertyName = "R.R24";
			this.R5kHz.HeaderText = "R5kHz";
			this.R5kHz.Name = "R5kHz";
			this.R5kHz.Width = 65;
			// 
			// R6_3kHz
			// 
			this.R6_3kHz.DataPropertyName = "R.R25";
			this.R6_3kHz.HeaderText = "R6.3kHz";
			this.R6_3kHz.Name = "R6_3kHz";
			this.R6_3kHz.Width = 74;
			// 
			// R8kHz
			// 
			this.R8kHz.DataPropertyName = "R.R26";
			this.R8kHz.HeaderText = "R8kHz";
			this.R8kHz.Name = "R8kHz";
			this.R8kHz.Width = 65;
			// 
			// R10kHz
			// 
			this.R10kHz.DataPropertyName = "R.R27";
			this.R10kHz.HeaderText = "R10kHz";
			this.R10kHz.Name = "R10kHz";
			this.R10kHz.Width = 71;
			// 
			// frmKonstruksjoner
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(574, 526);
			this.Controls.Add(this.dummyMenu);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.split);
			this.Controls.Add(this.bndNav);
			this.Controls.Add(this.menustrip);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmKonstruksjoner";
			this.helpKonstruk.SetShowHelp(this, false);
			this.Text = "Konstruksjoner";
			this.split.Panel1.ResumeLayout(false);
			this.split.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.split)).EndInit();
			this.split.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.elem_dgv)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bndSrc)).EndInit();
			this.byggelement_beskrivelsegroupbox.ResumeLayout(false);
			this.byggelement_beskrivelsegroupbox.PerformLayout();
			this.byggelement_skissegroupBox.ResumeLayout(false);
			this.bygningselement_spektergroupBox.ResumeLayout(false);
			this.menustrip.ResumeLayout(false);
			this.menustrip.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.bndNav)).EndInit();
			this.bndNav.ResumeLayout(false);
			this.bndNav.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
