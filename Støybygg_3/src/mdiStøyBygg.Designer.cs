namespace Støybygg_3
{
    partial class mdiStøyBygg
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(mdiStøyBygg));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.filToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TSFilImport = new System.Windows.Forms.ToolStripMenuItem();
            this.TSFilExport = new System.Windows.Forms.ToolStripMenuItem();
            this.TSFilSplitt = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.TSNullstill = new System.Windows.Forms.ToolStripMenuItem();
            this.TSNullstillEier = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.TSFilAvbryt = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.TSFilAvslutt = new System.Windows.Forms.ToolStripMenuItem();
            this.databaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TSDBGet = new System.Windows.Forms.ToolStripMenuItem();
            this.TSDBStore = new System.Windows.Forms.ToolStripMenuItem();
            this.TSDBImport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.TSDBConnect = new System.Windows.Forms.ToolStripMenuItem();
            this.TSDBCreate = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.TSDBAvbryt = new System.Windows.Forms.ToolStripMenuItem();
            this.importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TSMatrFilVask = new System.Windows.Forms.ToolStripMenuItem();
            this.TSMatrDBVask = new System.Windows.Forms.ToolStripMenuItem();
            this.TSMatrEierDBVask = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.TSCadnaImp = new System.Windows.Forms.ToolStripMenuItem();
            this.TSCadnaImp_2 = new System.Windows.Forms.ToolStripMenuItem();
            this.TSNortimImp = new System.Windows.Forms.ToolStripMenuItem();
            this.TSMatrImp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.TSImpAvbryt = new System.Windows.Forms.ToolStripMenuItem();
            this.visToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TSVisKolonner = new System.Windows.Forms.ToolStripMenuItem();
            this.verktøyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TSkonstruksjoner = new System.Windows.Forms.ToolStripMenuItem();
            this.TSkonfigurasjon = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.TSNullstillSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.TSNullstillAlleSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.TSOppsett = new System.Windows.Forms.ToolStripMenuItem();
            this.TSRedFrek = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.TSVerktøyAvbryt = new System.Windows.Forms.ToolStripMenuItem();
            this.vinduerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TSVinduProgr = new System.Windows.Forms.ToolStripMenuItem();
            this.TSVinduFeil = new System.Windows.Forms.ToolStripMenuItem();
            this.hjelpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripDatabredde = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripDatabase = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripFreqFlag = new System.Windows.Forms.ToolStripStatusLabel();
            this.helpHoved = new System.Windows.Forms.HelpProvider();
            this.dummyMenu = new System.Windows.Forms.MenuStrip();
            this.TSOppgavefil = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.filToolStripMenuItem,
            this.databaseToolStripMenuItem,
            this.importToolStripMenuItem,
            this.visToolStripMenuItem,
            this.verktøyToolStripMenuItem,
            this.vinduerToolStripMenuItem,
            this.hjelpToolStripMenuItem});
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            // 
            // filToolStripMenuItem
            // 
            this.filToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSFilImport,
            this.TSFilExport,
            this.TSFilSplitt,
            this.toolStripSeparator4,
            this.TSNullstill,
            this.TSNullstillEier,
            this.TSOppgavefil,
            this.toolStripSeparator8,
            this.TSFilAvbryt,
            this.toolStripSeparator7,
            this.TSFilAvslutt});
            this.filToolStripMenuItem.Name = "filToolStripMenuItem";
            resources.ApplyResources(this.filToolStripMenuItem, "filToolStripMenuItem");
            // 
            // TSFilImport
            // 
            this.TSFilImport.Name = "TSFilImport";
            resources.ApplyResources(this.TSFilImport, "TSFilImport");
            this.TSFilImport.Click += new System.EventHandler(this.toolImpFile_Click);
            // 
            // TSFilExport
            // 
            this.TSFilExport.Name = "TSFilExport";
            resources.ApplyResources(this.TSFilExport, "TSFilExport");
            this.TSFilExport.Click += new System.EventHandler(this.toolExpFile_Click);
            // 
            // TSFilSplitt
            // 
            this.TSFilSplitt.Name = "TSFilSplitt";
            resources.ApplyResources(this.TSFilSplitt, "TSFilSplitt");
            this.TSFilSplitt.Click += new System.EventHandler(this.TSFilSplitt_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // TSNullstill
            // 
            this.TSNullstill.Name = "TSNullstill";
            resources.ApplyResources(this.TSNullstill, "TSNullstill");
            this.TSNullstill.Click += new System.EventHandler(this.TSNullstill_Click);
            // 
            // TSNullstillEier
            // 
            this.TSNullstillEier.Name = "TSNullstillEier";
            resources.ApplyResources(this.TSNullstillEier, "TSNullstillEier");
            this.TSNullstillEier.Click += new System.EventHandler(this.TSNullstillEierInfo_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
            // 
            // TSFilAvbryt
            // 
            this.TSFilAvbryt.Name = "TSFilAvbryt";
            resources.ApplyResources(this.TSFilAvbryt, "TSFilAvbryt");
            this.TSFilAvbryt.Click += new System.EventHandler(this.toolCancelImport_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // TSFilAvslutt
            // 
            this.TSFilAvslutt.Name = "TSFilAvslutt";
            resources.ApplyResources(this.TSFilAvslutt, "TSFilAvslutt");
            this.TSFilAvslutt.Click += new System.EventHandler(this.TSFilAvslutt_Click);
            // 
            // databaseToolStripMenuItem
            // 
            this.databaseToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSDBGet,
            this.TSDBStore,
            this.TSDBImport,
            this.toolStripSeparator2,
            this.TSDBConnect,
            this.TSDBCreate,
            this.toolStripSeparator3,
            this.TSDBAvbryt});
            this.databaseToolStripMenuItem.Name = "databaseToolStripMenuItem";
            resources.ApplyResources(this.databaseToolStripMenuItem, "databaseToolStripMenuItem");
            // 
            // TSDBGet
            // 
            this.TSDBGet.Name = "TSDBGet";
            resources.ApplyResources(this.TSDBGet, "TSDBGet");
            this.TSDBGet.Click += new System.EventHandler(this.toolGetDB_Click);
            // 
            // TSDBStore
            // 
            this.TSDBStore.Name = "TSDBStore";
            resources.ApplyResources(this.TSDBStore, "TSDBStore");
            this.TSDBStore.Click += new System.EventHandler(this.toolStoreDB_Click);
            // 
            // TSDBImport
            // 
            this.TSDBImport.Name = "TSDBImport";
            resources.ApplyResources(this.TSDBImport, "TSDBImport");
            this.TSDBImport.Click += new System.EventHandler(this.toolImportDB_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // TSDBConnect
            // 
            this.TSDBConnect.Name = "TSDBConnect";
            resources.ApplyResources(this.TSDBConnect, "TSDBConnect");
            this.TSDBConnect.DropDownOpening += new System.EventHandler(this.TSDBConnect_DropDownOpening);
            // 
            // TSDBCreate
            // 
            this.TSDBCreate.Name = "TSDBCreate";
            resources.ApplyResources(this.TSDBCreate, "TSDBCreate");
            this.TSDBCreate.Click += new System.EventHandler(this.toolCreateDB_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // TSDBAvbryt
            // 
            this.TSDBAvbryt.Name = "TSDBAvbryt";
            resources.ApplyResources(this.TSDBAvbryt, "TSDBAvbryt");
            this.TSDBAvbryt.Click += new System.EventHandler(this.toolCancelImport_Click);
            // 
            // importToolStripMenuItem
            // 
            this.importToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSMatrFilVask,
            this.TSMatrDBVask,
            this.TSMatrEierDBVask,
            this.toolStripSeparator6,
            this.TSCadnaImp,
            this.TSCadnaImp_2,
            this.TSNortimImp,
            this.TSMatrImp,
            this.toolStripSeparator5,
            this.TSImpAvbryt});
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            resources.ApplyResources(this.importToolStripMenuItem, "importToolStripMenuItem");
            // 
            // TSMatrFilVask
            // 
            this.TSMatrFilVask.Name = "TSMatrFilVask";
            resources.ApplyResources(this.TSMatrFilVask, "TSMatrFilVask");
            this.TSMatrFilVask.Click += new System.EventHandler(this.toolVaskMatrFil_Click);
            // 
            // TSMatrDBVask
            // 
            this.TSMatrDBVask.Name = "TSMatrDBVask";
            resources.ApplyResources(this.TSMatrDBVask, "TSMatrDBVask");
            this.TSMatrDBVask.Click += new System.EventHandler(this.toolVaskMatrDB_Click);
            // 
            // TSMatrEierDBVask
            // 
            this.TSMatrEierDBVask.Name = "TSMatrEierDBVask";
            resources.ApplyResources(this.TSMatrEierDBVask, "TSMatrEierDBVask");
            this.TSMatrEierDBVask.Click += new System.EventHandler(this.toolVaskMatrEierDB_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // TSCadnaImp
            // 
            this.TSCadnaImp.Name = "TSCadnaImp";
            resources.ApplyResources(this.TSCadnaImp, "TSCadnaImp");
            this.TSCadnaImp.Click += new System.EventHandler(this.toolImpCadna_Click);
            // 
            // TSCadnaImp_2
            // 
            this.TSCadnaImp_2.Name = "TSCadnaImp_2";
            resources.ApplyResources(this.TSCadnaImp_2, "TSCadnaImp_2");
            this.TSCadnaImp_2.Click += new System.EventHandler(this.toolImpCadna_2_Click);
            // 
            // TSNortimImp
            // 
            this.TSNortimImp.Name = "TSNortimImp";
            resources.ApplyResources(this.TSNortimImp, "TSNortimImp");
            this.TSNortimImp.Click += new System.EventHandler(this.toolImpNortim_Click);
            // 
            // TSMatrImp
            // 
            this.TSMatrImp.Name = "TSMatrImp";
            resources.ApplyResources(this.TSMatrImp, "TSMatrImp");
            this.TSMatrImp.Click += new System.EventHandler(this.toolImpMatrFil_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // TSImpAvbryt
            // 
            this.TSImpAvbryt.Name = "TSImpAvbryt";
            resources.ApplyResources(this.TSImpAvbryt, "TSImpAvbryt");
            this.TSImpAvbryt.Click += new System.EventHandler(this.toolCancelImport_Click);
            // 
            // visToolStripMenuItem
            // 
            this.visToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSVisKolonner});
            this.visToolStripMenuItem.Name = "visToolStripMenuItem";
            resources.ApplyResources(this.visToolStripMenuItem, "visToolStripMenuItem");
            this.visToolStripMenuItem.Click += new System.EventHandler(this.visToolStripMenuItem_Click);
            // 
            // TSVisKolonner
            // 
            this.TSVisKolonner.Name = "TSVisKolonner";
            resources.ApplyResources(this.TSVisKolonner, "TSVisKolonner");
            // 
            // verktøyToolStripMenuItem
            // 
            this.verktøyToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSkonstruksjoner,
            this.TSkonfigurasjon,
            this.toolStripSeparator10,
            this.TSNullstillSettings,
            this.TSNullstillAlleSettings,
            this.toolStripSeparator11,
            this.TSOppsett,
            this.TSRedFrek,
            this.toolStripSeparator9,
            this.TSVerktøyAvbryt});
            this.verktøyToolStripMenuItem.Name = "verktøyToolStripMenuItem";
            resources.ApplyResources(this.verktøyToolStripMenuItem, "verktøyToolStripMenuItem");
            // 
            // TSkonstruksjoner
            // 
            this.TSkonstruksjoner.Name = "TSkonstruksjoner";
            resources.ApplyResources(this.TSkonstruksjoner, "TSkonstruksjoner");
            this.TSkonstruksjoner.Click += new System.EventHandler(this.toolKonstrEdit_Click);
            // 
            // TSkonfigurasjon
            // 
            this.TSkonfigurasjon.Name = "TSkonfigurasjon";
            resources.ApplyResources(this.TSkonfigurasjon, "TSkonfigurasjon");
            this.TSkonfigurasjon.Click += new System.EventHandler(this.toolKonfigEdit_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            resources.ApplyResources(this.toolStripSeparator10, "toolStripSeparator10");
            // 
            // TSNullstillSettings
            // 
            this.TSNullstillSettings.Name = "TSNullstillSettings";
            resources.ApplyResources(this.TSNullstillSettings, "TSNullstillSettings");
            this.TSNullstillSettings.Click += new System.EventHandler(this.TSNullstillSettings_Click);
            // 
            // TSNullstillAlleSettings
            // 
            this.TSNullstillAlleSettings.Name = "TSNullstillAlleSettings";
            resources.ApplyResources(this.TSNullstillAlleSettings, "TSNullstillAlleSettings");
            this.TSNullstillAlleSettings.Click += new System.EventHandler(this.TSNullstillAlleSettings_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            resources.ApplyResources(this.toolStripSeparator11, "toolStripSeparator11");
            // 
            // TSOppsett
            // 
            this.TSOppsett.Name = "TSOppsett";
            resources.ApplyResources(this.TSOppsett, "TSOppsett");
            this.TSOppsett.Click += new System.EventHandler(this.TSOppsett_Click);
            // 
            // TSRedFrek
            // 
            this.TSRedFrek.Name = "TSRedFrek";
            resources.ApplyResources(this.TSRedFrek, "TSRedFrek");
            this.TSRedFrek.Click += new System.EventHandler(this.TSRedFrek_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
            // 
            // TSVerktøyAvbryt
            // 
            this.TSVerktøyAvbryt.Name = "TSVerktøyAvbryt";
            resources.ApplyResources(this.TSVerktøyAvbryt, "TSVerktøyAvbryt");
            this.TSVerktøyAvbryt.Click += new System.EventHandler(this.toolCancelImport_Click);
            // 
            // vinduerToolStripMenuItem
            // 
            this.vinduerToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TSVinduProgr,
            this.TSVinduFeil});
            this.vinduerToolStripMenuItem.Name = "vinduerToolStripMenuItem";
            resources.ApplyResources(this.vinduerToolStripMenuItem, "vinduerToolStripMenuItem");
            // 
            // TSVinduProgr
            // 
            this.TSVinduProgr.CheckOnClick = true;
            this.TSVinduProgr.Name = "TSVinduProgr";
            resources.ApplyResources(this.TSVinduProgr, "TSVinduProgr");
            this.TSVinduProgr.Click += new System.EventHandler(this.toolVinduProgresjon_Click);
            // 
            // TSVinduFeil
            // 
            this.TSVinduFeil.CheckOnClick = true;
            this.TSVinduFeil.Name = "TSVinduFeil";
            resources.ApplyResources(this.TSVinduFeil, "TSVinduFeil");
            this.TSVinduFeil.Click += new System.EventHandler(this.toolVinduFeil_Click);
            // 
            // hjelpToolStripMenuItem
            // 
            this.hjelpToolStripMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.hjelpToolStripMenuItem.Name = "hjelpToolStripMenuItem";
            resources.ApplyResources(this.hjelpToolStripMenuItem, "hjelpToolStripMenuItem");
            this.hjelpToolStripMenuItem.Click += new System.EventHandler(this.hjelpToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar,
            this.toolStripLabel,
            this.toolStripDatabredde,
            this.toolStripStatusLabel2,
            this.toolStripDatabase,
            this.toolStripFreqFlag});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.SizingGrip = false;
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            resources.ApplyResources(this.toolStripProgressBar, "toolStripProgressBar");
            this.toolStripProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // toolStripLabel
            // 
            this.toolStripLabel.Name = "toolStripLabel";
            resources.ApplyResources(this.toolStripLabel, "toolStripLabel");
            this.toolStripLabel.Spring = true;
            // 
            // toolStripDatabredde
            // 
            this.toolStripDatabredde.ForeColor = System.Drawing.SystemColors.Highlight;
            this.toolStripDatabredde.Name = "toolStripDatabredde";
            resources.ApplyResources(this.toolStripDatabredde, "toolStripDatabredde");
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            resources.ApplyResources(this.toolStripStatusLabel2, "toolStripStatusLabel2");
            // 
            // toolStripDatabase
            // 
            resources.ApplyResources(this.toolStripDatabase, "toolStripDatabase");
            this.toolStripDatabase.ForeColor = System.Drawing.SystemColors.Highlight;
            this.toolStripDatabase.Name = "toolStripDatabase";
            // 
            // toolStripFreqFlag
            // 
            resources.ApplyResources(this.toolStripFreqFlag, "toolStripFreqFlag");
            this.toolStripFreqFlag.ForeColor = System.Drawing.Color.Red;
            this.toolStripFreqFlag.Name = "toolStripFreqFlag";
            // 
            // helpHoved
            // 
            resources.ApplyResources(this.helpHoved, "helpHoved");
            // 
            // dummyMenu
            // 
            this.dummyMenu.ImageScalingSize = new System.Drawing.Size(20, 20);
            resources.ApplyResources(this.dummyMenu, "dummyMenu");
            this.dummyMenu.Name = "dummyMenu";
            // 
            // TSOppgavefil
            // 
            this.TSOppgavefil.Name = "TSOppgavefil";
            resources.ApplyResources(this.TSOppgavefil, "TSOppgavefil");
            this.TSOppgavefil.Click += new System.EventHandler(this.TSOppgavefil_Click);
            // 
            // mdiStøyBygg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dummyMenu);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "mdiStøyBygg";
            this.helpHoved.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.mdiStøyBygg_FormClosing);
            this.Load += new System.EventHandler(this.mdiStøyBygg_Load);
            this.Move += new System.EventHandler(this.mdiStøyBygg_Move);
            this.Resize += new System.EventHandler(this.mdiStøyBygg_Resize);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem vinduerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem TSVinduFeil;
        private System.Windows.Forms.ToolStripMenuItem TSVinduProgr;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripMenuItem filToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem TSFilImport;
        private System.Windows.Forms.ToolStripMenuItem TSFilExport;
        private System.Windows.Forms.ToolStripMenuItem databaseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem TSDBGet;
        private System.Windows.Forms.ToolStripMenuItem TSDBStore;
        private System.Windows.Forms.ToolStripMenuItem importToolStripMenuItem;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripStatusLabel toolStripLabel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem TSDBCreate;
        private System.Windows.Forms.ToolStripMenuItem TSDBConnect;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem TSFilAvbryt;
        private System.Windows.Forms.ToolStripMenuItem TSDBAvbryt;
        private System.Windows.Forms.ToolStripMenuItem TSMatrImp;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem TSCadnaImp;
        private System.Windows.Forms.ToolStripMenuItem TSNortimImp;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem TSImpAvbryt;
        private System.Windows.Forms.ToolStripMenuItem verktøyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem TSVerktøyAvbryt;
        private System.Windows.Forms.ToolStripMenuItem TSDBImport;
        private System.Windows.Forms.ToolStripMenuItem TSkonstruksjoner;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem TSkonfigurasjon;
        private System.Windows.Forms.ToolStripMenuItem TSMatrFilVask;
        private System.Windows.Forms.ToolStripStatusLabel toolStripDatabase;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem TSFilAvslutt;
        private System.Windows.Forms.ToolStripStatusLabel toolStripDatabredde;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.ToolStripMenuItem TSNullstill;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem TSNullstillAlleSettings;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripMenuItem TSNullstillSettings;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        private System.Windows.Forms.HelpProvider helpHoved;
        private System.Windows.Forms.ToolStripMenuItem TSOppsett;
        private System.Windows.Forms.ToolStripMenuItem hjelpToolStripMenuItem;
        private System.Windows.Forms.MenuStrip dummyMenu;
        private System.Windows.Forms.ToolStripMenuItem visToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem TSVisKolonner;
        private System.Windows.Forms.ToolStripMenuItem TSFilSplitt;
        private System.Windows.Forms.ToolStripMenuItem TSMatrDBVask;
        private System.Windows.Forms.ToolStripMenuItem TSCadnaImp_2;
        private System.Windows.Forms.ToolStripMenuItem TSRedFrek;
        private System.Windows.Forms.ToolStripStatusLabel toolStripFreqFlag;
        private System.Windows.Forms.ToolStripMenuItem TSMatrEierDBVask;
        private System.Windows.Forms.ToolStripMenuItem TSNullstillEier;
        private System.Windows.Forms.ToolStripMenuItem TSOppgavefil;
    }
}
