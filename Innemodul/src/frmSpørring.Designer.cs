namespace Innemodul
{
    partial class frmSpørring
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TreeView treeViewKommune;
        private System.Windows.Forms.GroupBox grpDatabredde;
        private System.Windows.Forms.RadioButton radAlle;
        private System.Windows.Forms.RadioButton radBeregning;
        private System.Windows.Forms.RadioButton radRapport;
        private System.Windows.Forms.GroupBox grpVeg;
        private System.Windows.Forms.CheckBox chkPrivat;
        private System.Windows.Forms.CheckBox chkKommune;
        private System.Windows.Forms.CheckBox chkFylke;
        private System.Windows.Forms.CheckBox chkRiks;
        private System.Windows.Forms.CheckBox chkEuropa;
        private System.Windows.Forms.TextBox txtVegnummer;
        private System.Windows.Forms.Label lblVegnummer;
        private System.Windows.Forms.CheckBox btnAvansert;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnAvbryt;
        private System.Windows.Forms.GroupBox grpAvansert;
        private System.Windows.Forms.TextBox txtFilter;
        private System.Windows.Forms.Label lblDatatype;
        private System.Windows.Forms.ComboBox cmbDatatype;
        private System.Windows.Forms.Label lblVerdi;
        private System.Windows.Forms.Label lblOperator;
        private System.Windows.Forms.ComboBox cmbOperator;
        private System.Windows.Forms.ComboBox cmbAttributt;
        private System.Windows.Forms.Label lblAttributt;
        private System.Windows.Forms.Button btnTest;
        private System.Windows.Forms.TextBox txtVerdi;
        private System.Windows.Forms.Button btnBetingelse;
        private System.Windows.Forms.Button btnBindeordEller;
        private System.Windows.Forms.Button btnBindeordOg;
        private System.Windows.Forms.Label lblBindeord;
        private System.Windows.Forms.Label lblParentes;
        private System.Windows.Forms.Button btnStoppParentes;
        private System.Windows.Forms.Button btnStartParentes;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.GroupBox grpText;
        private System.Windows.Forms.ComboBox cmbSeekCategory;
        private System.Windows.Forms.TextBox txtSeekText;
        private System.Windows.Forms.ComboBox cmbSeekMethod;
        private System.Windows.Forms.Label lblHits;
        private System.Windows.Forms.CheckBox chkAutoHits;
        private System.Windows.Forms.Timer timerTestHits;
        private System.Windows.Forms.TextBox txtStrekning;
        private System.Windows.Forms.Label lblStrekning;
        private System.Windows.Forms.TextBox txtRoadIdent;
        private System.Windows.Forms.TabControl mainTab;
        private System.Windows.Forms.TabPage tabKriterier;
        private System.Windows.Forms.GroupBox grpKommune;
        private System.Windows.Forms.TabPage tabSQL;
        private System.Windows.Forms.GroupBox grpSitKldLev;
        private System.Windows.Forms.ComboBox cmbStøyenhet;
        private System.Windows.Forms.Label lblStøyenhet;
        private System.Windows.Forms.Label lblKilde;
        private System.Windows.Forms.Label lblSituasjon;
        private System.Windows.Forms.ComboBox cmbKilde;
        private System.Windows.Forms.ComboBox cmbSituasjon;
        private System.Windows.Forms.TextBox txtStøyverdi;
        private System.Windows.Forms.ComboBox cmbStøyOper;
        private System.Windows.Forms.Label lblFrekOmr;
        private System.Windows.Forms.TextBox txtSQL;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblAdvInfo;
        private System.Windows.Forms.GroupBox groupBox1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSpørring));
            this.treeViewKommune = new System.Windows.Forms.TreeView();
            this.grpDatabredde = new System.Windows.Forms.GroupBox();
            this.radAlle = new System.Windows.Forms.RadioButton();
            this.radBeregning = new System.Windows.Forms.RadioButton();
            this.radRapport = new System.Windows.Forms.RadioButton();
            this.grpVeg = new System.Windows.Forms.GroupBox();
            this.txtRoadIdent = new System.Windows.Forms.TextBox();
            this.txtStrekning = new System.Windows.Forms.TextBox();
            this.lblStrekning = new System.Windows.Forms.Label();
            this.txtVegnummer = new System.Windows.Forms.TextBox();
            this.lblVegnummer = new System.Windows.Forms.Label();
            this.chkPrivat = new System.Windows.Forms.CheckBox();
            this.chkKommune = new System.Windows.Forms.CheckBox();
            this.chkFylke = new System.Windows.Forms.CheckBox();
            this.chkRiks = new System.Windows.Forms.CheckBox();
            this.chkEuropa = new System.Windows.Forms.CheckBox();
            this.btnAvansert = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnAvbryt = new System.Windows.Forms.Button();
            this.grpAvansert = new System.Windows.Forms.GroupBox();
            this.lblAdvInfo = new System.Windows.Forms.Label();
            this.btnDelete = new System.Windows.Forms.Button();
            this.lblBindeord = new System.Windows.Forms.Label();
            this.lblParentes = new System.Windows.Forms.Label();
            this.btnStoppParentes = new System.Windows.Forms.Button();
            this.btnStartParentes = new System.Windows.Forms.Button();
            this.btnBindeordEller = new System.Windows.Forms.Button();
            this.btnBindeordOg = new System.Windows.Forms.Button();
            this.btnBetingelse = new System.Windows.Forms.Button();
            this.txtVerdi = new System.Windows.Forms.TextBox();
            this.lblVerdi = new System.Windows.Forms.Label();
            this.lblOperator = new System.Windows.Forms.Label();
            this.cmbOperator = new System.Windows.Forms.ComboBox();
            this.cmbAttributt = new System.Windows.Forms.ComboBox();
            this.lblAttributt = new System.Windows.Forms.Label();
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.lblDatatype = new System.Windows.Forms.Label();
            this.cmbDatatype = new System.Windows.Forms.ComboBox();
            this.btnTest = new System.Windows.Forms.Button();
            this.grpText = new System.Windows.Forms.GroupBox();
            this.cmbSeekMethod = new System.Windows.Forms.ComboBox();
            this.txtSeekText = new System.Windows.Forms.TextBox();
            this.cmbSeekCategory = new System.Windows.Forms.ComboBox();
            this.lblHits = new System.Windows.Forms.Label();
            this.chkAutoHits = new System.Windows.Forms.CheckBox();
            this.timerTestHits = new System.Windows.Forms.Timer(this.components);
            this.mainTab = new System.Windows.Forms.TabControl();
            this.tabKriterier = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblStøyenhet = new System.Windows.Forms.Label();
            this.cmbStøyenhet = new System.Windows.Forms.ComboBox();
            this.txtStøyverdi = new System.Windows.Forms.TextBox();
            this.cmbStøyOper = new System.Windows.Forms.ComboBox();
            this.lblFrekOmr = new System.Windows.Forms.Label();
            this.grpSitKldLev = new System.Windows.Forms.GroupBox();
            this.lblKilde = new System.Windows.Forms.Label();
            this.lblSituasjon = new System.Windows.Forms.Label();
            this.cmbKilde = new System.Windows.Forms.ComboBox();
            this.cmbSituasjon = new System.Windows.Forms.ComboBox();
            this.grpKommune = new System.Windows.Forms.GroupBox();
            this.tabSQL = new System.Windows.Forms.TabPage();
            this.txtSQL = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.grpDatabredde.SuspendLayout();
            this.grpVeg.SuspendLayout();
            this.grpAvansert.SuspendLayout();
            this.grpText.SuspendLayout();
            this.mainTab.SuspendLayout();
            this.tabKriterier.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.grpSitKldLev.SuspendLayout();
            this.grpKommune.SuspendLayout();
            this.tabSQL.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeViewKommune
            // 
            this.treeViewKommune.CheckBoxes = true;
            this.treeViewKommune.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeViewKommune.Location = new System.Drawing.Point(3, 16);
            this.treeViewKommune.Name = "treeViewKommune";
            this.treeViewKommune.Size = new System.Drawing.Size(294, 344);
            this.treeViewKommune.TabIndex = 0;
            this.treeViewKommune.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeViewKommune_AfterCheck);
            // 
            // grpDatabredde
            // 
            this.grpDatabredde.Controls.Add(this.radAlle);
            this.grpDatabredde.Controls.Add(this.radBeregning);
            this.grpDatabredde.Controls.Add(this.radRapport);
            this.grpDatabredde.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpDatabredde.ForeColor = System.Drawing.SystemColors.Highlight;
            this.grpDatabredde.Location = new System.Drawing.Point(22, 12);
            this.grpDatabredde.Name = "grpDatabredde";
            this.grpDatabredde.Size = new System.Drawing.Size(144, 127);
            this.grpDatabredde.TabIndex = 0;
            this.grpDatabredde.TabStop = false;
            this.grpDatabredde.Text = "Begrense databredde";
            // 
            // radAlle
            // 
            this.radAlle.AutoSize = true;
            this.radAlle.Checked = true;
            this.radAlle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radAlle.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radAlle.Location = new System.Drawing.Point(22, 76);
            this.radAlle.Name = "radAlle";
            this.radAlle.Size = new System.Drawing.Size(66, 17);
            this.radAlle.TabIndex = 2;
            this.radAlle.TabStop = true;
            this.radAlle.Text = "Alle data";
            this.radAlle.UseVisualStyleBackColor = true;
            // 
            // radBeregning
            // 
            this.radBeregning.AutoSize = true;
            this.radBeregning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radBeregning.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radBeregning.Location = new System.Drawing.Point(22, 48);
            this.radBeregning.Name = "radBeregning";
            this.radBeregning.Size = new System.Drawing.Size(73, 17);
            this.radBeregning.TabIndex = 1;
            this.radBeregning.Text = "Beregning";
            this.radBeregning.UseVisualStyleBackColor = true;
            // 
            // radRapport
            // 
            this.radRapport.AutoSize = true;
            this.radRapport.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.radRapport.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radRapport.Location = new System.Drawing.Point(22, 20);
            this.radRapport.Name = "radRapport";
            this.radRapport.Size = new System.Drawing.Size(86, 17);
            this.radRapport.TabIndex = 0;
            this.radRapport.Text = "Rapportering";
            this.radRapport.UseVisualStyleBackColor = true;
            // 
            // grpVeg
            // 
            this.grpVeg.Controls.Add(this.txtRoadIdent);
            this.grpVeg.Controls.Add(this.txtStrekning);
            this.grpVeg.Controls.Add(this.lblStrekning);
            this.grpVeg.Controls.Add(this.txtVegnummer);
            this.grpVeg.Controls.Add(this.lblVegnummer);
            this.grpVeg.Controls.Add(this.chkPrivat);
            this.grpVeg.Controls.Add(this.chkKommune);
            this.grpVeg.Controls.Add(this.chkFylke);
            this.grpVeg.Controls.Add(this.chkRiks);
            this.grpVeg.Controls.Add(this.chkEuropa);
            this.grpVeg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpVeg.ForeColor = System.Drawing.SystemColors.Highlight;
            this.grpVeg.Location = new System.Drawing.Point(172, 12);
            this.grpVeg.Name = "grpVeg";
            this.grpVeg.Size = new System.Drawing.Size(432, 127);
            this.grpVeg.TabIndex = 1;
            this.grpVeg.TabStop = false;
            this.grpVeg.Text = "Begrense veg til";
            // 
            // txtRoadIdent
            // 
            this.txtRoadIdent.BackColor = System.Drawing.SystemColors.Control;
            this.txtRoadIdent.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtRoadIdent.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRoadIdent.ForeColor = System.Drawing.SystemColors.Highlight;
            this.txtRoadIdent.Location = new System.Drawing.Point(9, 102);
            this.txtRoadIdent.Multiline = true;
            this.txtRoadIdent.Name = "txtRoadIdent";
            this.txtRoadIdent.Size = new System.Drawing.Size(252, 19);
            this.txtRoadIdent.TabIndex = 14;
            // 
            // txtStrekning
            // 
            this.txtStrekning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtStrekning.Location = new System.Drawing.Point(343, 44);
            this.txtStrekning.Name = "txtStrekning";
            this.txtStrekning.Size = new System.Drawing.Size(83, 20);
            this.txtStrekning.TabIndex = 9;
            this.txtStrekning.Visible = false;
            this.txtStrekning.TextChanged += new System.EventHandler(this.txtStrekning_TextChanged);
            // 
            // lblStrekning
            // 
            this.lblStrekning.AutoSize = true;
            this.lblStrekning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStrekning.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblStrekning.Location = new System.Drawing.Point(267, 47);
            this.lblStrekning.Name = "lblStrekning";
            this.lblStrekning.Size = new System.Drawing.Size(52, 13);
            this.lblStrekning.TabIndex = 8;
            this.lblStrekning.Text = "Strekning";
            this.lblStrekning.Visible = false;
            // 
            // txtVegnummer
            // 
            this.txtVegnummer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtVegnummer.Location = new System.Drawing.Point(343, 16);
            this.txtVegnummer.Name = "txtVegnummer";
            this.txtVegnummer.Size = new System.Drawing.Size(83, 20);
            this.txtVegnummer.TabIndex = 7;
            this.txtVegnummer.Visible = false;
            this.txtVegnummer.TextChanged += new System.EventHandler(this.txtVegnummer_TextChanged);
            // 
            // lblVegnummer
            // 
            this.lblVegnummer.AutoSize = true;
            this.lblVegnummer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVegnummer.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblVegnummer.Location = new System.Drawing.Point(267, 19);
            this.lblVegnummer.Name = "lblVegnummer";
            this.lblVegnummer.Size = new System.Drawing.Size(63, 13);
            this.lblVegnummer.TabIndex = 6;
            this.lblVegnummer.Text = "Vegnummer";
            this.lblVegnummer.Visible = false;
            // 
            // chkPrivat
            // 
            this.chkPrivat.AutoSize = true;
            this.chkPrivat.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkPrivat.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkPrivat.Location = new System.Drawing.Point(96, 42);
            this.chkPrivat.Name = "chkPrivat";
            this.chkPrivat.Size = new System.Drawing.Size(74, 17);
            this.chkPrivat.TabIndex = 5;
            this.chkPrivat.Text = "Privat veg";
            this.chkPrivat.UseVisualStyleBackColor = true;
            this.chkPrivat.CheckedChanged += new System.EventHandler(this.chkPrivat_CheckedChanged);
            // 
            // chkKommune
            // 
            this.chkKommune.AutoSize = true;
            this.chkKommune.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkKommune.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkKommune.Location = new System.Drawing.Point(96, 21);
            this.chkKommune.Name = "chkKommune";
            this.chkKommune.Size = new System.Drawing.Size(96, 17);
            this.chkKommune.TabIndex = 4;
            this.chkKommune.Text = "Kommunal veg";
            this.chkKommune.UseVisualStyleBackColor = true;
            this.chkKommune.CheckedChanged += new System.EventHandler(this.chkKommune_CheckedChanged);
            // 
            // chkFylke
            // 
            this.chkFylke.AutoSize = true;
            this.chkFylke.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkFylke.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkFylke.Location = new System.Drawing.Point(9, 65);
            this.chkFylke.Name = "chkFylke";
            this.chkFylke.Size = new System.Drawing.Size(72, 17);
            this.chkFylke.TabIndex = 3;
            this.chkFylke.Text = "Fylkerveg";
            this.chkFylke.UseVisualStyleBackColor = true;
            this.chkFylke.CheckedChanged += new System.EventHandler(this.chkFylke_CheckedChanged);
            // 
            // chkRiks
            // 
            this.chkRiks.AutoSize = true;
            this.chkRiks.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkRiks.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkRiks.Location = new System.Drawing.Point(9, 42);
            this.chkRiks.Name = "chkRiks";
            this.chkRiks.Size = new System.Drawing.Size(65, 17);
            this.chkRiks.TabIndex = 2;
            this.chkRiks.Text = "Riksveg";
            this.chkRiks.UseVisualStyleBackColor = true;
            this.chkRiks.CheckedChanged += new System.EventHandler(this.chkRiks_CheckedChanged);
            // 
            // chkEuropa
            // 
            this.chkEuropa.AutoSize = true;
            this.chkEuropa.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkEuropa.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkEuropa.Location = new System.Drawing.Point(9, 21);
            this.chkEuropa.Name = "chkEuropa";
            this.chkEuropa.Size = new System.Drawing.Size(78, 17);
            this.chkEuropa.TabIndex = 1;
            this.chkEuropa.Text = "Europaveg";
            this.chkEuropa.UseVisualStyleBackColor = true;
            this.chkEuropa.CheckedChanged += new System.EventHandler(this.chkEuropa_CheckedChanged);
            // 
            // btnAvansert
            // 
            this.btnAvansert.Appearance = System.Windows.Forms.Appearance.Button;
            this.btnAvansert.AutoSize = true;
            this.btnAvansert.Location = new System.Drawing.Point(511, 372);
            this.btnAvansert.Name = "btnAvansert";
            this.btnAvansert.Size = new System.Drawing.Size(74, 23);
            this.btnAvansert.TabIndex = 4;
            this.btnAvansert.Text = "Avansert >>";
            this.btnAvansert.UseVisualStyleBackColor = true;
            this.btnAvansert.CheckedChanged += new System.EventHandler(this.btnAvansert_CheckedChanged);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(903, 587);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnAvbryt
            // 
            this.btnAvbryt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAvbryt.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnAvbryt.Location = new System.Drawing.Point(984, 587);
            this.btnAvbryt.Name = "btnAvbryt";
            this.btnAvbryt.Size = new System.Drawing.Size(75, 23);
            this.btnAvbryt.TabIndex = 8;
            this.btnAvbryt.Text = "Avbryt";
            this.btnAvbryt.UseVisualStyleBackColor = true;
            this.btnAvbryt.Click += new System.EventHandler(this.btnAvbryt_Click);
            // 
            // grpAvansert
            // 
            this.grpAvansert.Controls.Add(this.lblAdvInfo);
            this.grpAvansert.Controls.Add(this.btnDelete);
            this.grpAvansert.Controls.Add(this.lblBindeord);
            this.grpAvansert.Controls.Add(this.lblParentes);
            this.grpAvansert.Controls.Add(this.btnStoppParentes);
            this.grpAvansert.Controls.Add(this.btnStartParentes);
            this.grpAvansert.Controls.Add(this.btnBindeordEller);
            this.grpAvansert.Controls.Add(this.btnBindeordOg);
            this.grpAvansert.Controls.Add(this.btnBetingelse);
            this.grpAvansert.Controls.Add(this.txtVerdi);
            this.grpAvansert.Controls.Add(this.lblVerdi);
            this.grpAvansert.Controls.Add(this.lblOperator);
            this.grpAvansert.Controls.Add(this.cmbOperator);
            this.grpAvansert.Controls.Add(this.cmbAttributt);
            this.grpAvansert.Controls.Add(this.lblAttributt);
            this.grpAvansert.Controls.Add(this.txtFilter);
            this.grpAvansert.Controls.Add(this.lblDatatype);
            this.grpAvansert.Controls.Add(this.cmbDatatype);
            this.grpAvansert.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpAvansert.ForeColor = System.Drawing.SystemColors.Highlight;
            this.grpAvansert.Location = new System.Drawing.Point(594, 6);
            this.grpAvansert.Name = "grpAvansert";
            this.grpAvansert.Size = new System.Drawing.Size(450, 392);
            this.grpAvansert.TabIndex = 5;
            this.grpAvansert.TabStop = false;
            this.grpAvansert.Text = "Ytterligere begrensinger (avansert)";
            this.grpAvansert.Visible = false;
            // 
            // lblAdvInfo
            // 
            this.lblAdvInfo.AutoSize = true;
            this.lblAdvInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAdvInfo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAdvInfo.Location = new System.Drawing.Point(6, 371);
            this.lblAdvInfo.Name = "lblAdvInfo";
            this.lblAdvInfo.Size = new System.Drawing.Size(0, 13);
            this.lblAdvInfo.TabIndex = 17;
            // 
            // btnDelete
            // 
            this.btnDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDelete.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnDelete.Location = new System.Drawing.Point(369, 18);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(75, 23);
            this.btnDelete.TabIndex = 15;
            this.btnDelete.Text = "Slett siste";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Visible = false;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // lblBindeord
            // 
            this.lblBindeord.AutoSize = true;
            this.lblBindeord.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBindeord.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblBindeord.Location = new System.Drawing.Point(14, 199);
            this.lblBindeord.Name = "lblBindeord";
            this.lblBindeord.Size = new System.Drawing.Size(49, 13);
            this.lblBindeord.TabIndex = 12;
            this.lblBindeord.Text = "Bindeord";
            // 
            // lblParentes
            // 
            this.lblParentes.AutoSize = true;
            this.lblParentes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblParentes.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblParentes.Location = new System.Drawing.Point(6, 23);
            this.lblParentes.Name = "lblParentes";
            this.lblParentes.Size = new System.Drawing.Size(58, 13);
            this.lblParentes.TabIndex = 0;
            this.lblParentes.Text = "Parenteser";
            // 
            // btnStoppParentes
            // 
            this.btnStoppParentes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStoppParentes.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnStoppParentes.Location = new System.Drawing.Point(111, 18);
            this.btnStoppParentes.Name = "btnStoppParentes";
            this.btnStoppParentes.Size = new System.Drawing.Size(35, 23);
            this.btnStoppParentes.TabIndex = 2;
            this.btnStoppParentes.Text = ") ->";
            this.btnStoppParentes.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnStoppParentes.UseVisualStyleBackColor = true;
            this.btnStoppParentes.Click += new System.EventHandler(this.btnStoppParentes_Click);
            // 
            // btnStartParentes
            // 
            this.btnStartParentes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnStartParentes.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnStartParentes.Location = new System.Drawing.Point(70, 19);
            this.btnStartParentes.Name = "btnStartParentes";
            this.btnStartParentes.Size = new System.Drawing.Size(35, 23);
            this.btnStartParentes.TabIndex = 1;
            this.btnStartParentes.Text = "( ->";
            this.btnStartParentes.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnStartParentes.UseVisualStyleBackColor = true;
            this.btnStartParentes.Click += new System.EventHandler(this.btnStartParentes_Click);
            // 
            // btnBindeordEller
            // 
            this.btnBindeordEller.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBindeordEller.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnBindeordEller.Location = new System.Drawing.Point(70, 223);
            this.btnBindeordEller.Name = "btnBindeordEller";
            this.btnBindeordEller.Size = new System.Drawing.Size(120, 23);
            this.btnBindeordEller.TabIndex = 14;
            this.btnBindeordEller.Text = "ELLER ->";
            this.btnBindeordEller.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnBindeordEller.UseVisualStyleBackColor = true;
            this.btnBindeordEller.Click += new System.EventHandler(this.btnBindeordEller_Click);
            // 
            // btnBindeordOg
            // 
            this.btnBindeordOg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBindeordOg.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnBindeordOg.Location = new System.Drawing.Point(69, 194);
            this.btnBindeordOg.Name = "btnBindeordOg";
            this.btnBindeordOg.Size = new System.Drawing.Size(120, 23);
            this.btnBindeordOg.TabIndex = 13;
            this.btnBindeordOg.Text = "OG ->";
            this.btnBindeordOg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnBindeordOg.UseVisualStyleBackColor = true;
            this.btnBindeordOg.Click += new System.EventHandler(this.btnBindeordOg_Click);
            // 
            // btnBetingelse
            // 
            this.btnBetingelse.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBetingelse.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnBetingelse.Location = new System.Drawing.Point(70, 155);
            this.btnBetingelse.Name = "btnBetingelse";
            this.btnBetingelse.Size = new System.Drawing.Size(120, 23);
            this.btnBetingelse.TabIndex = 11;
            this.btnBetingelse.Text = "Betingelse ->";
            this.btnBetingelse.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnBetingelse.UseVisualStyleBackColor = true;
            this.btnBetingelse.Click += new System.EventHandler(this.btnBetingelse_Click);
            // 
            // txtVerdi
            // 
            this.txtVerdi.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtVerdi.ForeColor = System.Drawing.SystemColors.ControlText;
            this.txtVerdi.Location = new System.Drawing.Point(70, 120);
            this.txtVerdi.Name = "txtVerdi";
            this.txtVerdi.Size = new System.Drawing.Size(120, 20);
            this.txtVerdi.TabIndex = 10;
            // 
            // lblVerdi
            // 
            this.lblVerdi.AutoSize = true;
            this.lblVerdi.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVerdi.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblVerdi.Location = new System.Drawing.Point(32, 123);
            this.lblVerdi.Name = "lblVerdi";
            this.lblVerdi.Size = new System.Drawing.Size(31, 13);
            this.lblVerdi.TabIndex = 9;
            this.lblVerdi.Text = "Verdi";
            // 
            // lblOperator
            // 
            this.lblOperator.AutoSize = true;
            this.lblOperator.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOperator.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblOperator.Location = new System.Drawing.Point(15, 102);
            this.lblOperator.Name = "lblOperator";
            this.lblOperator.Size = new System.Drawing.Size(48, 13);
            this.lblOperator.TabIndex = 7;
            this.lblOperator.Text = "Operator";
            // 
            // cmbOperator
            // 
            this.cmbOperator.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbOperator.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmbOperator.FormattingEnabled = true;
            this.cmbOperator.Location = new System.Drawing.Point(70, 99);
            this.cmbOperator.Name = "cmbOperator";
            this.cmbOperator.Size = new System.Drawing.Size(120, 21);
            this.cmbOperator.TabIndex = 8;
            // 
            // cmbAttributt
            // 
            this.cmbAttributt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbAttributt.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmbAttributt.FormattingEnabled = true;
            this.cmbAttributt.Location = new System.Drawing.Point(70, 78);
            this.cmbAttributt.Name = "cmbAttributt";
            this.cmbAttributt.Size = new System.Drawing.Size(120, 21);
            this.cmbAttributt.TabIndex = 6;
            this.cmbAttributt.SelectedIndexChanged += new System.EventHandler(this.cmbAttributt_SelectedIndexChanged);
            // 
            // lblAttributt
            // 
            this.lblAttributt.AutoSize = true;
            this.lblAttributt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAttributt.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAttributt.Location = new System.Drawing.Point(20, 81);
            this.lblAttributt.Name = "lblAttributt";
            this.lblAttributt.Size = new System.Drawing.Size(43, 13);
            this.lblAttributt.TabIndex = 5;
            this.lblAttributt.Text = "Attributt";
            // 
            // txtFilter
            // 
            this.txtFilter.BackColor = System.Drawing.SystemColors.ControlLight;
            this.txtFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFilter.ForeColor = System.Drawing.SystemColors.ControlText;
            this.txtFilter.Location = new System.Drawing.Point(196, 46);
            this.txtFilter.Multiline = true;
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.ReadOnly = true;
            this.txtFilter.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtFilter.Size = new System.Drawing.Size(248, 317);
            this.txtFilter.TabIndex = 16;
            // 
            // lblDatatype
            // 
            this.lblDatatype.AutoSize = true;
            this.lblDatatype.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDatatype.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDatatype.Location = new System.Drawing.Point(13, 60);
            this.lblDatatype.Name = "lblDatatype";
            this.lblDatatype.Size = new System.Drawing.Size(50, 13);
            this.lblDatatype.TabIndex = 3;
            this.lblDatatype.Text = "Datatype";
            // 
            // cmbDatatype
            // 
            this.cmbDatatype.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbDatatype.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmbDatatype.FormattingEnabled = true;
            this.cmbDatatype.Location = new System.Drawing.Point(70, 57);
            this.cmbDatatype.Name = "cmbDatatype";
            this.cmbDatatype.Size = new System.Drawing.Size(120, 21);
            this.cmbDatatype.TabIndex = 4;
            this.cmbDatatype.SelectedIndexChanged += new System.EventHandler(this.cmbDatatype_SelectedIndexChanged);
            // 
            // btnTest
            // 
            this.btnTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTest.Location = new System.Drawing.Point(820, 587);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(77, 23);
            this.btnTest.TabIndex = 6;
            this.btnTest.Text = "Test antall...";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // grpText
            // 
            this.grpText.Controls.Add(this.cmbSeekMethod);
            this.grpText.Controls.Add(this.txtSeekText);
            this.grpText.Controls.Add(this.cmbSeekCategory);
            this.grpText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpText.ForeColor = System.Drawing.SystemColors.Highlight;
            this.grpText.Location = new System.Drawing.Point(6, 6);
            this.grpText.Name = "grpText";
            this.grpText.Size = new System.Drawing.Size(276, 83);
            this.grpText.TabIndex = 0;
            this.grpText.TabStop = false;
            this.grpText.Text = "Søk på tekst";
            // 
            // cmbSeekMethod
            // 
            this.cmbSeekMethod.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbSeekMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSeekMethod.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbSeekMethod.FormattingEnabled = true;
            this.cmbSeekMethod.Location = new System.Drawing.Point(153, 19);
            this.cmbSeekMethod.Name = "cmbSeekMethod";
            this.cmbSeekMethod.Size = new System.Drawing.Size(117, 21);
            this.cmbSeekMethod.TabIndex = 1;
            this.cmbSeekMethod.SelectedIndexChanged += new System.EventHandler(this.cmbSeekMethod_SelectedIndexChanged);
            // 
            // txtSeekText
            // 
            this.txtSeekText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSeekText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSeekText.Location = new System.Drawing.Point(9, 46);
            this.txtSeekText.Name = "txtSeekText";
            this.txtSeekText.Size = new System.Drawing.Size(261, 20);
            this.txtSeekText.TabIndex = 2;
            this.txtSeekText.TextChanged += new System.EventHandler(this.txtSeekText_TextChanged);
            // 
            // cmbSeekCategory
            // 
            this.cmbSeekCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSeekCategory.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbSeekCategory.FormattingEnabled = true;
            this.cmbSeekCategory.Location = new System.Drawing.Point(9, 19);
            this.cmbSeekCategory.Name = "cmbSeekCategory";
            this.cmbSeekCategory.Size = new System.Drawing.Size(138, 21);
            this.cmbSeekCategory.TabIndex = 0;
            this.cmbSeekCategory.SelectedIndexChanged += new System.EventHandler(this.cmbSeekCategory_SelectedIndexChanged);
            // 
            // lblHits
            // 
            this.lblHits.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblHits.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHits.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblHits.Location = new System.Drawing.Point(58, 588);
            this.lblHits.Name = "lblHits";
            this.lblHits.Size = new System.Drawing.Size(644, 20);
            this.lblHits.TabIndex = 4;
            this.lblHits.Text = "...";
            this.lblHits.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblHits.MouseHover += new System.EventHandler(this.lblHits_MouseHover);
            // 
            // chkAutoHits
            // 
            this.chkAutoHits.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.chkAutoHits.AutoSize = true;
            this.chkAutoHits.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkAutoHits.Location = new System.Drawing.Point(708, 591);
            this.chkAutoHits.Name = "chkAutoHits";
            this.chkAutoHits.Size = new System.Drawing.Size(106, 17);
            this.chkAutoHits.TabIndex = 5;
            this.chkAutoHits.Text = "Automatisk antall";
            this.chkAutoHits.UseVisualStyleBackColor = true;
            this.chkAutoHits.CheckedChanged += new System.EventHandler(this.chkAutoHits_CheckedChanged);
            // 
            // timerTestHits
            // 
            this.timerTestHits.Interval = 1000;
            this.timerTestHits.Tick += new System.EventHandler(this.timerTestHits_Tick);
            // 
            // mainTab
            // 
            this.mainTab.Controls.Add(this.tabKriterier);
            this.mainTab.Controls.Add(this.tabSQL);
            this.mainTab.Location = new System.Drawing.Point(12, 145);
            this.mainTab.Name = "mainTab";
            this.mainTab.SelectedIndex = 0;
            this.mainTab.Size = new System.Drawing.Size(1056, 430);
            this.mainTab.TabIndex = 2;
            this.mainTab.SelectedIndexChanged += new System.EventHandler(this.mainTab_SelectedIndexChanged);
            // 
            // tabKriterier
            // 
            this.tabKriterier.BackColor = System.Drawing.SystemColors.Control;
            this.tabKriterier.Controls.Add(this.groupBox1);
            this.tabKriterier.Controls.Add(this.grpSitKldLev);
            this.tabKriterier.Controls.Add(this.grpKommune);
            this.tabKriterier.Controls.Add(this.grpText);
            this.tabKriterier.Controls.Add(this.grpAvansert);
            this.tabKriterier.Controls.Add(this.btnAvansert);
            this.tabKriterier.Location = new System.Drawing.Point(4, 22);
            this.tabKriterier.Name = "tabKriterier";
            this.tabKriterier.Padding = new System.Windows.Forms.Padding(3);
            this.tabKriterier.Size = new System.Drawing.Size(1048, 404);
            this.tabKriterier.TabIndex = 0;
            this.tabKriterier.Text = "Kriterier";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblStøyenhet);
            this.groupBox1.Controls.Add(this.cmbStøyenhet);
            this.groupBox1.Controls.Add(this.txtStøyverdi);
            this.groupBox1.Controls.Add(this.cmbStøyOper);
            this.groupBox1.Controls.Add(this.lblFrekOmr);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.ForeColor = System.Drawing.SystemColors.Highlight;
            this.groupBox1.Location = new System.Drawing.Point(6, 181);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(276, 103);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Begrense til støyverdi";
            // 
            // lblStøyenhet
            // 
            this.lblStøyenhet.AutoSize = true;
            this.lblStøyenhet.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStøyenhet.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblStøyenhet.Location = new System.Drawing.Point(6, 24);
            this.lblStøyenhet.Name = "lblStøyenhet";
            this.lblStøyenhet.Size = new System.Drawing.Size(55, 13);
            this.lblStøyenhet.TabIndex = 0;
            this.lblStøyenhet.Text = "Støyenhet";
            // 
            // cmbStøyenhet
            // 
            this.cmbStøyenhet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbStøyenhet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbStøyenhet.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbStøyenhet.FormattingEnabled = true;
            this.cmbStøyenhet.Location = new System.Drawing.Point(89, 21);
            this.cmbStøyenhet.Name = "cmbStøyenhet";
            this.cmbStøyenhet.Size = new System.Drawing.Size(181, 21);
            this.cmbStøyenhet.TabIndex = 1;
            this.cmbStøyenhet.SelectedIndexChanged += new System.EventHandler(this.cmbStøyenhet_SelectedIndexChanged);
            // 
            // txtStøyverdi
            // 
            this.txtStøyverdi.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStøyverdi.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtStøyverdi.Location = new System.Drawing.Point(89, 48);
            this.txtStøyverdi.Name = "txtStøyverdi";
            this.txtStøyverdi.Size = new System.Drawing.Size(181, 20);
            this.txtStøyverdi.TabIndex = 3;
            this.txtStøyverdi.TextChanged += new System.EventHandler(this.txtStøyverdi_TextChanged);
            // 
            // cmbStøyOper
            // 
            this.cmbStøyOper.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbStøyOper.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbStøyOper.FormattingEnabled = true;
            this.cmbStøyOper.Items.AddRange(new object[] {
            ">=",
            "<="});
            this.cmbStøyOper.Location = new System.Drawing.Point(9, 48);
            this.cmbStøyOper.Name = "cmbStøyOper";
            this.cmbStøyOper.Size = new System.Drawing.Size(71, 21);
            this.cmbStøyOper.TabIndex = 2;
            this.cmbStøyOper.SelectedIndexChanged += new System.EventHandler(this.cmbStøyOper_SelectedIndexChanged);
            // 
            // lblFrekOmr
            // 
            this.lblFrekOmr.AutoSize = true;
            this.lblFrekOmr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFrekOmr.ForeColor = System.Drawing.Color.Red;
            this.lblFrekOmr.Location = new System.Drawing.Point(6, 80);
            this.lblFrekOmr.Name = "lblFrekOmr";
            this.lblFrekOmr.Size = new System.Drawing.Size(0, 13);
            this.lblFrekOmr.TabIndex = 6;
            // 
            // grpSitKldLev
            // 
            this.grpSitKldLev.Controls.Add(this.lblKilde);
            this.grpSitKldLev.Controls.Add(this.lblSituasjon);
            this.grpSitKldLev.Controls.Add(this.cmbKilde);
            this.grpSitKldLev.Controls.Add(this.cmbSituasjon);
            this.grpSitKldLev.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpSitKldLev.ForeColor = System.Drawing.SystemColors.Highlight;
            this.grpSitKldLev.Location = new System.Drawing.Point(6, 95);
            this.grpSitKldLev.Name = "grpSitKldLev";
            this.grpSitKldLev.Size = new System.Drawing.Size(276, 80);
            this.grpSitKldLev.TabIndex = 1;
            this.grpSitKldLev.TabStop = false;
            this.grpSitKldLev.Text = "Begrense til situasjon og evt. kilde";
            // 
            // lblKilde
            // 
            this.lblKilde.AutoSize = true;
            this.lblKilde.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblKilde.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblKilde.Location = new System.Drawing.Point(6, 49);
            this.lblKilde.Name = "lblKilde";
            this.lblKilde.Size = new System.Drawing.Size(30, 13);
            this.lblKilde.TabIndex = 2;
            this.lblKilde.Text = "Kilde";
            // 
            // lblSituasjon
            // 
            this.lblSituasjon.AutoSize = true;
            this.lblSituasjon.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSituasjon.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSituasjon.Location = new System.Drawing.Point(6, 22);
            this.lblSituasjon.Name = "lblSituasjon";
            this.lblSituasjon.Size = new System.Drawing.Size(50, 13);
            this.lblSituasjon.TabIndex = 0;
            this.lblSituasjon.Text = "Situasjon";
            // 
            // cmbKilde
            // 
            this.cmbKilde.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbKilde.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbKilde.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbKilde.FormattingEnabled = true;
            this.cmbKilde.Location = new System.Drawing.Point(89, 46);
            this.cmbKilde.Name = "cmbKilde";
            this.cmbKilde.Size = new System.Drawing.Size(181, 21);
            this.cmbKilde.TabIndex = 3;
            this.cmbKilde.SelectedIndexChanged += new System.EventHandler(this.cmbKilde_SelectedIndexChanged);
            // 
            // cmbSituasjon
            // 
            this.cmbSituasjon.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbSituasjon.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSituasjon.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbSituasjon.FormattingEnabled = true;
            this.cmbSituasjon.Location = new System.Drawing.Point(89, 19);
            this.cmbSituasjon.Name = "cmbSituasjon";
            this.cmbSituasjon.Size = new System.Drawing.Size(181, 21);
            this.cmbSituasjon.TabIndex = 1;
            this.cmbSituasjon.SelectedIndexChanged += new System.EventHandler(this.cmbSituasjon_SelectedIndexChanged);
            // 
            // grpKommune
            // 
            this.grpKommune.Controls.Add(this.treeViewKommune);
            this.grpKommune.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.grpKommune.ForeColor = System.Drawing.SystemColors.Highlight;
            this.grpKommune.Location = new System.Drawing.Point(288, 6);
            this.grpKommune.Name = "grpKommune";
            this.grpKommune.Size = new System.Drawing.Size(300, 363);
            this.grpKommune.TabIndex = 3;
            this.grpKommune.TabStop = false;
            this.grpKommune.Text = "Begrense til fylke(r) og kommune(r)";
            // 
            // tabSQL
            // 
            this.tabSQL.BackColor = System.Drawing.SystemColors.Control;
            this.tabSQL.Controls.Add(this.txtSQL);
            this.tabSQL.Location = new System.Drawing.Point(4, 22);
            this.tabSQL.Name = "tabSQL";
            this.tabSQL.Padding = new System.Windows.Forms.Padding(3);
            this.tabSQL.Size = new System.Drawing.Size(1048, 404);
            this.tabSQL.TabIndex = 1;
            this.tabSQL.Text = "SQL";
            // 
            // txtSQL
            // 
            this.txtSQL.AcceptsReturn = true;
            this.txtSQL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSQL.Location = new System.Drawing.Point(3, 3);
            this.txtSQL.Multiline = true;
            this.txtSQL.Name = "txtSQL";
            this.txtSQL.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtSQL.Size = new System.Drawing.Size(1042, 398);
            this.txtSQL.TabIndex = 0;
            this.txtSQL.TextChanged += new System.EventHandler(this.txtSQL_TextChanged);
            this.txtSQL.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtSQL_KeyDown);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(13, 592);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Antall:";
            // 
            // frmSpørring
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnAvbryt;
            this.ClientSize = new System.Drawing.Size(1076, 622);
            this.Controls.Add(this.lblHits);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.grpVeg);
            this.Controls.Add(this.chkAutoHits);
            this.Controls.Add(this.mainTab);
            this.Controls.Add(this.btnTest);
            this.Controls.Add(this.btnAvbryt);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.grpDatabredde);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSpørring";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "  Spørring mot bygningsdatabasen";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmSpørring_FormClosing);
            this.Shown += new System.EventHandler(this.frmSpørring_Shown);
            this.grpDatabredde.ResumeLayout(false);
            this.grpDatabredde.PerformLayout();
            this.grpVeg.ResumeLayout(false);
            this.grpVeg.PerformLayout();
            this.grpAvansert.ResumeLayout(false);
            this.grpAvansert.PerformLayout();
            this.grpText.ResumeLayout(false);
            this.grpText.PerformLayout();
            this.mainTab.ResumeLayout(false);
            this.tabKriterier.ResumeLayout(false);
            this.tabKriterier.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.grpSitKldLev.ResumeLayout(false);
            this.grpSitKldLev.PerformLayout();
            this.grpKommune.ResumeLayout(false);
            this.tabSQL.ResumeLayout(false);
            this.tabSQL.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
