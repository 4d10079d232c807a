/*
 * Shows the construction elements in InMod.konstruksjoner in an editable grid, and shows the
 * selected element's sound reduction spectrum, sketch and description. The grid is bound through
 * bndSrc. Columns whose DataPropertyName contains a dot ("Rw.Rw", "R.R1" to "R.R27") have no
 * matching property on the element, so CellFormatting and CellParsing translate them to and from
 * the element's RW level and its first spectrum. Changing the selected row goes through
 * EndretValgtKonstruk, which redraws the graph, the picture and the description binding. Import
 * and export detach the grid from the data with EnableControls(false) and mark the job as
 * "Konstruk". A timer polls the shared signal and rebinds the grid once the job no longer reports
 * a stop signal.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using CommonUtils;
using Innemodul;

namespace Støybygg_3 {
    public partial class frmKonstruksjoner : Form {

        // Spektertabellen
        private ToolTip spekterTT = new ToolTip();

        /// <summary>
        /// Shared module state that holds the construction list, the buildings, the IO signal and
        /// the configuration; every data path in this form goes through it.
        /// </summary>
        private clsInMod InMod;

        /// <summary>
        /// Axis labels for the bar graph; entry n lines up with frekvenser[n] and with grid column
        /// "R.R(n+1)", so all three must keep the same 27-band order.
        /// </summary>
        string[] frektekst = { "25", "31.5", "40", "50", "63", "80", "100", "125", "160", "200", "250", "315", "400", "500", "630", "800", "1k", "1.25k", "1.6k", "2k", "2.5k", "3.15k", "4k", "5k", "6.3k", "8k", "10k" };
        /// <summary>
        /// Band centre frequencies in Hz, used as X values for both graph series and as the fixed
        /// 25 to 10000 range of the linear axis.
        /// </summary>
        double[] frekvenser = { 25, 31.5, 40, 50, 63, 80, 100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000, 10000 };
        double[] spekterverdier = Spekter.HentTomtSpekter();
        ZedGraph.PointPairList grafpunkt = new ZedGraph.PointPairList();

        /// <summary>
        /// Read-only row style, filled in together with RWstyle by SetCommonGridViewStyle through
        /// its ref parameters.
        /// </summary>
        DataGridViewCellStyle ROstyle;
        DataGridViewCellStyle RWstyle;
        /// <summary>
        /// Grey style for rows whose element has aktiveData false; it is applied after the
        /// read-only or editable style, so it takes precedence.
        /// </summary>
        DataGridViewCellStyle NAstyle;

        /// <summary>
        /// Set while OppdaterDGV restyles rows, so that CellValidating skips the ID uniqueness
        /// check during refreshes.
        /// </summary>
        bool DontValidate = false;

        /// <summary>
        /// True for the whole constructor; OppdaterDGV and EndretValgtKonstruk return at once while
        /// it is set, because InMod and the graph are not ready yet.
        /// </summary>
        bool Init = true;


        public frmKonstruksjoner(clsInMod IM)
        {

            Init = true;

            this.InitializeComponent();

            // A zero-size item in the hidden dummyMenu carries an F1 shortcut wired to the same
            // help handler as the visible Hjelp item.
            System.Windows.Forms.ToolStripMenuItem tmpKey = new System.Windows.Forms.ToolStripMenuItem();
            tmpKey.Size = new System.Drawing.Size(0, 0);
            tmpKey.ShortcutKeys = Keys.F1;
            tmpKey.Click += new System.EventHandler(this.hjelptoolStripMenuItem_Click);
            this.dummyMenu.Items.Add(tmpKey);

            // Sett opp datagridview
            InModStatic.SetCommonGridViewStyle(this.elem_dgv, ref RWstyle, ref ROstyle);
            // Rows default to the read-only look; OppdaterDGV later gives rows that are not from
            // Byggforsk the editable style, one row at a time.
            this.elem_dgv.RowsDefaultCellStyle = ROstyle;
            this.elem_dgv.DefaultCellStyle = ROstyle;

            // The favourite check box keeps the editable style in every row, matching OppdaterDGV,
            // which leaves that cell writable even in read-only rows.
            this.elem_dgv.Columns["favoritt"].DefaultCellStyle = RWstyle;

            NAstyle = new DataGridViewCellStyle();
            NAstyle.ForeColor = Color.FromArgb(160, 160, 160);
            NAstyle.BackColor = Color.Gainsboro;
            NAstyle.SelectionBackColor = SystemColors.Highlight;
            NAstyle.SelectionForeColor = SystemColors.GrayText;

            // The category combo box stores the "val" member in the element and shows "desc";
            // paste resolves typed text against the same list.
            DataGridViewComboBoxColumn cmb = (DataGridViewComboBoxColumn)this.elem_dgv.Columns["kategori"];
            cmb.DataSource = ElementKategori.elementkategoriliste;
            cmb.DisplayMember = "desc";
            cmb.ValueMember = "val";
            cmb.Width = 70;

            // Opprett spektergrafen
            zedGraphControl1.GraphPane.Title.Text = "Reduksjonstall";
            zedGraphControl1.GraphPane.XAxis.Title.Text = "Frekvens [Hz]";
            zedGraphControl1.GraphPane.YAxis.Title.Text = "Reduksjonstall [dB]";
            zedGraphControl1.GraphPane.XAxis.IsVisible = false;
            zedGraphControl1.GraphPane.YAxis.IsVisible = false;
            zedGraphControl1.GraphPane.Title.IsVisible = false;

            // A non-zero DashOff gives the dashed grid lines, which the Shift-click cycle in
            // zedGraphControl1_Click turns on and off.
            zedGraphControl1.GraphPane.YAxis.MajorGrid.DashOff = 2.00f;     // Få opp grid på y-aksen
            zedGraphControl1.GraphPane.YAxis.MinorGrid.DashOff = 4.00f;

            spekterTT.SetToolTip(zedGraphControl1,
                                  "Dobbeltklikk på figuren for å forstørre/forminske" +
                                  "\r\n\r\nAlt-klikk for å skifte mellom kurver/stolper");

            // Every band starts at double.MaxValue, ZedGraph's marker for a missing point, so the
            // empty graph draws nothing.
            grafpunkt = new ZedGraph.PointPairList();
            for (int i = 0; i < frekvenser.Length; i++)
                grafpunkt.Add(frekvenser[i], double.MaxValue);

            // The bar series and the hidden line series share the same grafpunkt list, so
            // OppdaterGraf updates both by changing the Y values in place.
            zedGraphControl1.GraphPane.AddBar("Stolpe", grafpunkt, Color.Blue);
            zedGraphControl1.GraphPane.AddCurve("Linje", grafpunkt, Color.Red, ZedGraph.SymbolType.Circle).IsVisible = false;

            // The text axis places one bar per label in frektekst; Alt-click in
            // zedGraphControl1_Click switches to a linear axis for the line view.
            zedGraphControl1.GraphPane.XAxis.Type = ZedGraph.AxisType.Text;
            zedGraphControl1.GraphPane.XAxis.Scale.TextLabels = frektekst;
            zedGraphControl1.GraphPane.Legend.IsVisible = false;
            zedGraphControl1.AxisChange();


            // Sett opp bildeboksene
            elem_skissebox.EnableInsert(this.AddSkisseMethod);

            InMod = IM;

            if (InMod == null)
            {
                this.Close();
            }

            Init = false;

        }

        /// <summary>
        /// Polls the shared IO signal under clsInMod.SignalLock. It re-enables the grid only when
        /// no stop signal is set and the job name is "Konstruk", the name set by this form's menu
        /// handlers.
        /// </summary>
        private void tmrCheck_Tick(Object sender, EventArgs e) {

            bool import;
            lock (clsInMod.SignalLock) {
                import = (InMod.signal.StoppIO.stoppSignal == enuStoppSignal.none);
                import &= InMod.signal.StoppIO.navn == "Konstruk";
            }

            // A null DataSource means EnableControls(false) ran and the grid has not been rebound
            // yet. Clearing the name under the lock makes sure later ticks do not rebind again.
            if (import && bndSrc.DataSource == null) {
                lock (clsInMod.SignalLock) {
                    InMod.signal.StoppIO.navn = "";
                }
                this.EnableControls(true);
            }
        }

        /// <summary>
        /// Any change of current row, from the grid, the navigator or code, refreshes the graph,
        /// picture and description.
        /// </summary>
        private void bndSrc_PositionChanged(object sender, EventArgs e) {
            this.EndretValgtKonstruk(sender, e);
        }

        /// <summary>
        /// Restyles grid rows after a data change. A negative rownum restyles every row and shows a
        /// wait cursor; otherwise only row rownum is styled, as after an add or copy. It assumes
        /// row i of the grid shows bndSrc[i].
        /// </summary>
        public void OppdaterDGV(int rownum) {

            if (this.Init) return;

            if (rownum < 0)
                this.Cursor = Cursors.WaitCursor;

            try {

                // The finally block clears the flag again and restores the cursor even when the
                // empty-grid return below is taken.
                DontValidate = true;

                elem_dgv.Refresh();

                if (elem_dgv.Rows.Count == 0)
                    return;

                if (InMod != null && InMod.konstruksjoner != null && bndSrc.Count > 0) {
                    for (int i = 0; i < bndSrc.Count; i++) {
                        if (rownum < 0 || rownum == i) {
                            Bygningselement elem = bndSrc[i] as Bygningselement;
                            if (elem != null) {
                                bool ro = false;
                                // An origin starting with "BYGGFORSK", ignoring case and leading
                                // or trailing spaces, makes the whole row read-only; for example "
                                // Byggforsk 2" gives ro = true.
                                if (elem.opprinnelse.Trim().ToUpper().StartsWith("BYGGFORSK")) {
                                    ro = true;
                                }

                                elem_dgv.Rows[i].DefaultCellStyle = ro ? ROstyle : RWstyle;
                                // The comparison avoids setting ReadOnly when it already has the
                                // wanted value.
                                if (elem_dgv.Rows[i].ReadOnly != ro)
                                    elem_dgv.Rows[i].ReadOnly = ro;
                                elem_dgv.Rows[i].Cells["favoritt"].Style = RWstyle;
                                elem_dgv.Rows[i].Cells["favoritt"].ReadOnly = false;

                                if (!elem.aktiveData) {
                                    elem_dgv.Rows[i].DefaultCellStyle = NAstyle;
                                }
                            }
                        }
                    }
                }

                // Ends by refreshing the side panels for the current row, because restyling does
                // not raise PositionChanged.
                this.EndretValgtKonstruk(null, null);
            } finally {
                DontValidate = false;

                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Enables the three side group boxes only when there is a current element. It then redraws
        /// the graph and picture and rebinds the description, passing null when no element is
        /// selected.
        /// </summary>
        public void EndretValgtKonstruk(object sender, EventArgs e) {

            if (this.Init) return;

            Bygningselement elem = null;

            if (InMod != null && InMod.konstruksjoner != null && bndSrc.Count > 0 && bndSrc.Current != null) {
                bygningselement_spektergroupBox.Enabled = true;
                byggelement_skissegroupBox.Enabled = true;
                byggelement_beskrivelsegroupbox.Enabled = true;

                elem = bndSrc.Current as Bygningselement;
            }
            else {
                bygningselement_spektergroupBox.Enabled = false;
                byggelement_skissegroupBox.Enabled = false;
                byggelement_beskrivelsegroupbox.Enabled = false;
            }

            OppdaterGraf(elem);
            zedGraphControl1.Refresh();

            OppdaterElementBeskrivelse(elem);

        }

        /// <summary>
        /// Loads the sketch by calling the paint routine with the element as sender, then binds the
        /// description text box to the element's "beskrivelse" property. The old binding must be
        /// cleared first, because a control accepts only one binding per property.
        /// </summary>
        private void OppdaterElementBeskrivelse(Bygningselement elem)
        {
            byggelement_skisseOnPaint(elem, null);
            if (elem != null)
            {
                try
                {
                    byggelement_beskrivelsetextbox.DataBindings.Clear();
                    Binding bind = new Binding("Text", elem, "beskrivelse");
                    byggelement_beskrivelsetextbox.DataBindings.Add(bind);
                    byggelement_beskrivelsetextbox.Enabled = true;
                }
                catch
                {
                    byggelement_beskrivelsetextbox.DataBindings.Clear();
                    byggelement_beskrivelsetextbox.Text = "";
                    byggelement_beskrivelsetextbox.Enabled = false;
                }
            }
            else
            {
                byggelement_beskrivelsetextbox.DataBindings.Clear();
                byggelement_beskrivelsetextbox.Text = "";
                byggelement_beskrivelsetextbox.Enabled = false;
            }

        }

        // Oppdater spektergrafen
        private void OppdaterGraf(Bygningselement elem) {

            // A null element falls back to the current row, which is how the Alt-click handler
            // redraws the graph with OppdaterGraf(null).
            if (elem == null && bndSrc.Count > 0 && bndSrc.Current != null)
                elem = (Bygningselement)bndSrc.Current;

            if (elem != null && elem.lydisolering.spekter.Count > 0) {

                zedGraphControl1.GraphPane.Title.Text = "Reduksjonstall for '"
                                                        + elem.konstruksjonsId
                                                        + " (" + elem.kortnavn + ")'";

                // Only the first spectrum of the element is drawn. Values of 200 or more are
                // turned into ZedGraph's missing marker so that they leave a gap.
                spekterverdier = elem.lydisolering.spekter[0].getSpekterverdier(true);
                for (int i = 0; i < frekvenser.Length; i++)
                    if (spekterverdier[i] < 200) {
                        grafpunkt[i].Y = spekterverdier[i];
                    }
                    else {
                        grafpunkt[i].Y = double.MaxValue;
                    }

                zedGraphControl1.AxisChange();
                zedGraphControl1.Refresh();
            }
            else {
                // Without an element or spectrum, every band is set to missing, so the previous
                // element's bars disappear.
                zedGraphControl1.GraphPane.Title.Text = "[Ingen reduksjonstall er gitt]";
                for (int i = 0; i < frekvenser.Length; i++)
                    grafpunkt[i].Y = double.MaxValue;
                zedGraphControl1.AxisChange();
                zedGraphControl1.Refresh();
            }
        }

        /// <summary>
        /// Double-click moves the graph between its small group box and the whole form. Axes, title
        /// and the longer tooltip are shown only in the large view. BringToFront puts the enlarged
        /// graph above the grid and panels.
        /// </summary>
        private void zedGraphControl1_DoubleClick(object sender, EventArgs e) {
            if (zedGraphControl1.Parent.Equals(this)) {
                zedGraphControl1.Parent = this.bygningselement_spektergroupBox;
                zedGraphControl1.GraphPane.XAxis.IsVisible = false;
                zedGraphControl1.GraphPane.YAxis.IsVisible = false;
                zedGraphControl1.GraphPane.Title.IsVisible = false;
                spekterTT.SetToolTip(zedGraphControl1,
                    "Dobbeltklikk på figuren for å forstørre/forminske" +
                    "\r\n\r\nAlt-klikk for å skifte mellom kurver/stolper");
            }
            else if (zedGraphControl1.Parent.Equals(this.bygningselement_spektergroupBox)) {
                zedGraphControl1.Parent = this;
                zedGraphControl1.GraphPane.XAxis.IsVisible = true;
                zedGraphControl1.GraphPane.YAxis.IsVisible = true;
                zedGraphControl1.GraphPane.Title.IsVisible = true;
                spekterTT.SetToolTip(zedGraphControl1,
                    "Dobbeltklikk på figuren for å forstørre/forminske" +
                    "\r\n\r\nAlt-klikk for å skifte mellom kurver/stolper" +
                    "\r\nShift-klikk for å endre grid-linjer" +
                    "\r\nAlt+Shift-klikk for å endre retning på tekst langs X-aksen");
            }

            zedGraphControl1.Dock = DockStyle.Fill;
            zedGraphControl1.BringToFront();
        }

        /// <summary>
        /// Modifier clicks change the graph view. Shift+Alt turns the X labels between 0 and 90
        /// degrees. Shift cycles the Y grid from none to major to major and minor and back to none.
        /// Alt switches between bars on a text axis and a line on a linear axis.
        /// </summary>
        private void zedGraphControl1_Click(object sender, EventArgs e) {

            ZedGraph.YAxis yAxis = zedGraphControl1.GraphPane.YAxis;
            ZedGraph.XAxis xAxis = zedGraphControl1.GraphPane.XAxis;


            // Shift+Alt must be tested before Shift or Alt alone, because each single test would
            // also match the combined keys.
            if ((Control.ModifierKeys & Keys.Shift) != 0 && (Control.ModifierKeys & Keys.Alt) != 0) {
                // Endre rotasjon på stringene langs x-aksen
                if (xAxis.Scale.FontSpec.Angle == 0.0f)
                    xAxis.Scale.FontSpec.Angle = 90.0f;
                else
                    xAxis.Scale.FontSpec.Angle = 0.0f;
                zedGraphControl1.AxisChange();
            }
            else if ((Control.ModifierKeys & Keys.Shift) != 0) {
                if (!yAxis.MajorGrid.IsVisible) {
                    yAxis.MajorGrid.IsVisible = true;
                }
                else if (!yAxis.MinorGrid.IsVisible) {
                    yAxis.MinorGrid.IsVisible = true;
                }
                else {
                    yAxis.MajorGrid.IsVisible = false;
                    yAxis.MinorGrid.IsVisible = false;
                }
            }
            else if ((Control.ModifierKeys & Keys.Alt) != 0) {
                // The linear view fixes the range to the first and last band (25 to 10000 Hz) and
                // prints plain whole numbers instead of powers of ten.
                if (xAxis.Type == ZedGraph.AxisType.Text) {
                    xAxis.Type = ZedGraph.AxisType.Linear;
                    zedGraphControl1.GraphPane.CurveList["Stolpe"].IsVisible = false;
                    zedGraphControl1.GraphPane.CurveList["Linje"].IsVisible = true;
                    xAxis.Scale.MinAuto = false;
                    xAxis.Scale.Min = (double)frekvenser[0];
                    xAxis.Scale.MaxAuto = false;
                    xAxis.Scale.Max = (double)frekvenser[frekvenser.Length - 1];
                    xAxis.Scale.IsUseTenPower = false;
                    xAxis.Scale.Format = "f0";

                }
                else {
                    xAxis.Type = ZedGraph.AxisType.Text;
                    zedGraphControl1.GraphPane.CurveList["Stolpe"].IsVisible = true;
                    zedGraphControl1.GraphPane.CurveList["Linje"].IsVisible = false;
                    xAxis.Scale.MinAuto = true;
                    xAxis.Scale.MaxAuto = true;
                }
                // The points are reloaded after the axis type changes, then AxisChange recomputes
                // the scales.
                this.OppdaterGraf(null);
            }




            zedGraphControl1.Refresh();
        }

        /// <summary>
        /// Image insert callback from the picture box. It expects an upper-case extension and
        /// ignores elements whose origin is exactly "Byggforsk" in any case. Each stored picture
        /// gets a fresh GUID id and the caption "Element " plus the construction ID.
        /// </summary>
        private void AddSkisseMethod(string ext, byte[] bytes) {

            Bilde tmpBilde = null;

            if (bndSrc.Current == null) return;

            Bygningselement elem = bndSrc.Current as Bygningselement;

            if (elem == null)
                return;
            if (elem.opprinnelse.ToUpper() == "BYGGFORSK") {
                return;
            }

            // The old sketch is cleared before the format is checked, so an unknown extension
            // leaves the element with no sketch after the error box.
            elem.skisse = null;

            switch (ext) {
                case "JPG":
                case "JPEG":
                    tmpBilde = new Bilde(Guid.NewGuid().ToByteArray(), enBildeType.JPG, bytes, "Element " + elem.konstruksjonsId);
                    break;
                case "GIF":
                    tmpBilde = new Bilde(Guid.NewGuid().ToByteArray(), enBildeType.GIF, bytes, "Element " + elem.konstruksjonsId);
                    break;
                case "PNG":
                    tmpBilde = new Bilde(Guid.NewGuid().ToByteArray(), enBildeType.PNG, bytes, "Element " + elem.konstruksjonsId);
                    break;
                case "BMP":
                    tmpBilde = new Bilde(Guid.NewGuid().ToByteArray(), enBildeType.BMP, bytes, "Element " + elem.konstruksjonsId);
                    break;
                case "TIF":
                case "TIFF":
                    tmpBilde = new Bilde(Guid.NewGuid().ToByteArray(), enBildeType.TIFF, bytes, "Element " + elem.konstruksjonsId);
                    break;
                default:
                    MessageBox.Show("Ukjent bildeformat", "Legg til grafikk", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
            }

            tmpBilde.bildeKlasse = enBildeKlasse.Skisse;
            elem.skisse = tmpBilde;

            // Redraws the side panels so that the new sketch appears at once.
            this.EndretValgtKonstruk(null, null);

        }

        /// <summary>
        /// Used as a loader rather than a paint handler: the element arrives as sender, and a null
        /// falls back to the current row. It sets the picture box format from the stored image type
        /// and decodes the bytes into a new Bitmap, or clears the picture when there is no sketch.
        /// </summary>
        private void byggelement_skisseOnPaint(object sender, PaintEventArgs e) {

            Bygningselement elem = sender as Bygningselement;

            if (elem == null && bndSrc.Count > 0 && bndSrc.Current != null)
                elem = (Bygningselement)bndSrc.Current;

            if (elem != null && elem.skisse != null) {

                byte[] bildedata = elem.skisse.getBildeData();

                System.IO.MemoryStream stream = new System.IO.MemoryStream(bildedata, 0, bildedata.Length);
                stream.Write(bildedata, 0, bildedata.Length);

                switch (elem.skisse.bildeType) {
                    case enBildeType.JPG:
                        elem_skissebox.Format = System.Drawing.Imaging.ImageFormat.Jpeg;
                        break;
                    case enBildeType.GIF:
                        elem_skissebox.Format = System.Drawing.Imaging.ImageFormat.Gif;
                        break;
                    case enBildeType.PNG:
                        elem_skissebox.Format = System.Drawing.Imaging.ImageFormat.Png;
                        break;
                    case enBildeType.BMP:
                        elem_skissebox.Format = System.Drawing.Imaging.ImageFormat.Bmp;
                        break;
                    case enBildeType.TIFF:
                        elem_skissebox.Format = System.Drawing.Imaging.ImageFormat.Tiff;
                        break;
                }

                // The stream is rewound so that the Bitmap reads the image from its first byte.
                stream.Position = 0;
                elem_skissebox.Photo = new Bitmap(stream);
            }
            else
                elem_skissebox.Photo = null;
        }

        /// <summary>
        /// Double-click moves a shown sketch between its group box and the whole form, as the graph
        /// does; nothing happens while there is no picture.
        /// </summary>
        private void elem_skissebox_DoubleClick(object sender, EventArgs e) {
            if (elem_skissebox.Photo != null) {
                if (elem_skissebox.Parent.Equals(this)) {
                    elem_skissebox.Parent = this.byggelement_skissegroupBox;
                }
                else if (elem_skissebox.Parent.Equals(this.byggelement_skissegroupBox)) {
                    elem_skissebox.Parent = this;
                }
                elem_skissebox.BringToFront();
            }
        }

        /// <summary>
        /// Takes the shared IO lock, or gives up if it cannot. It tags the job as "Konstruk" so
        /// that tmrCheck_Tick rebinds the grid afterwards. The grid is detached before the import
        /// starts.
        /// </summary>
        private void importToolStripMenuItem1_Click(object sender, EventArgs e) {

            if (!InMod.GetIOLock("Fil Import (konstruksjoner)", "Støybygg", true))
                return;

            lock (clsInMod.SignalLock) {
                InMod.signal.StoppIO.navn = "Konstruk";
            }

            this.EnableControls(false);
            InMod.Import.OnImport(
                enImpSource.DIRECTORY_BIN, enFletting.PREFER_NEW,
                enDatabredde.FULL_STRUCTURE, "", "", -1, -1, false);
        }

        /// <summary>
        /// Export uses the same lock, tag and detach sequence as import, but with the EXPORT_BIN
        /// source and IF_UNIQUE merging.
        /// </summary>
        private void eksportToolStripMenuItem_Click(object sender, EventArgs e) {

            if (!InMod.GetIOLock("Fil Eksport (konstruksjoner)", "Støybygg", true))
                return;

            lock (clsInMod.SignalLock) {
                InMod.signal.StoppIO.navn = "Konstruk";
            }

            this.EnableControls(false);
            InMod.Import.OnImport(
                enImpSource.EXPORT_BIN, enFletting.IF_UNIQUE,
                enDatabredde.FULL_STRUCTURE, "", "", -1, -1, false);
        }

        /// <summary>
        /// Same sequence as the file import, with Byggforsk as the source; rows whose origin starts
        /// with "BYGGFORSK" are later shown read-only.
        /// </summary>
        private void importBFToolStripMenuItem_Click(object sender, EventArgs e) {

            if (!InMod.GetIOLock("Byggforsk Import", "Støybygg", true))
                return;

            lock (clsInMod.SignalLock) {
                InMod.signal.StoppIO.navn = "Konstruk";
            }

            this.EnableControls(false);
            InMod.Import.OnImport(
                enImpSource.DIRECTORY_BYGGFORSK, enFletting.PREFER_NEW,
                enDatabredde.FULL_STRUCTURE, "", "", -1, -1, false);
        }
        

        /// <summary>
        /// After a confirmation whose default answer is No, passes every element in the list to
        /// every building's OppdaterByggElem. It then refreshes the building table; with no
        /// buildings it returns at once.
        /// </summary>
        private void oppdatereBygningerToolStripMenuItem_Click(object sender, EventArgs e) {

            if (InMod.bygninger.Count == 0)
                return;

            // Bekreft oppdatering
            if (MessageBox.Show("Ønsker du å oppdatere alle konstruksjonselementene i bygningene med data fra denne listen?",
                            "Oppdatere bygninger", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                return;

            foreach (Bygning bygg in InMod.bygninger) {
                foreach (Bygningselement byggelem in bndSrc) {
                    bygg.OppdaterByggElem(byggelem);
                }
            }

            InMod.ByggTabell.dgv_EndretValgtBygning(null, null);
        }

        /// <summary>
        /// The help file path is the configured "Hjelp" folder joined with the HelpNamespace value
        /// set in the designer, "Konstruk.htm".
        /// </summary>
        private void hjelptoolStripMenuItem_Click(object sender, EventArgs e) {
            Help.ShowHelp(this, InMod.signal.InModKonfig.oppsett.GetPath("Hjelp") + "/" + helpKonstruk.HelpNamespace);
        }

        /// <summary>
        /// Shift+Insert and Ctrl+V both paste clipboard text, starting at the current cell.
        /// </summary>
        private void elem_dgv_KeyUp(object sender, KeyEventArgs e) {

            DataGridView dgv = sender as DataGridView;
            if (dgv == null) return;

            if ((e.Shift && e.KeyCode == Keys.Insert) || (e.Control && e.KeyCode == Keys.V)) {
                // Lim inn fra Clipboard
                if (dgv.Name == "elem_dgv") {
                    PasteClipboard2DGV(dgv);
                }
            }
        }

        /// <summary>
        /// Pastes tab-separated clipboard rows starting at the current cell. Each line fills one
        /// grid row and each field the next visible column. Read-only cells still use up their
        /// field. Pasting stops at the last row or column, and the first exception ends the paste
        /// with an error box.
        /// </summary>
        private void PasteClipboard2DGV(DataGridView dgv) {
            int i, j;
            int rIdx = 0;
            int cIdx = 0;

            try {
                rIdx = j = dgv.CurrentCell.RowIndex;
                cIdx = i = dgv.CurrentCell.ColumnIndex;
                // Splitting on both CR and LF while removing empty entries turns a CRLF into one
                // break, but it also drops blank lines instead of treating them as empty rows.
                foreach (string rad in Clipboard.GetText().Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)) {
                    if (j >= dgv.RowCount) {
                        break;
                    }
                    string[] felt = rad.Split(new char[] { '\t' });
                    i = cIdx - 1;
                    for (int k = 0; k < felt.Length; k++) {
                        i++;
                        // Hidden columns such as beskrivelse are skipped, so the next field goes
                        // into the next visible column.
                        if (i < dgv.ColumnCount && !dgv.Columns[i].Visible) {
                            for (; i < dgv.ColumnCount && !dgv.Columns[i].Visible; i++) {
                            }
                        }
                        if (i >= dgv.ColumnCount) {
                            break;
                        }
                        string tekst = felt[k];
                        if (dgv[i, j].ReadOnly) {
                            continue;
                        }
                        string kwd = dgv.Columns[i].DataPropertyName;
                        switch (kwd) {
                            // Kolonner som ikke må valideres...
                            case "konstruksjonsId": {
                                    string tmpID = tekst.Trim().ToUpper();
                                    // A duplicate ID is not pasted; the next free number from
                                    // FinnNesteID is used instead.
                                    if (ValidateID(j, tmpID)) {
                                        dgv[i, j].Value = tekst;
                                    }
                                    else {
                                        dgv[i, j].Value = FinnNesteID();
                                    }
                                    break;
                                }
                            case "kategori": {
                                    string tmpText = tekst.Trim().ToUpper();
                                    bool foundKategori = false;
                                    // Categories are matched on their trimmed, upper-case display
                                    // text; if none matches, the last category in the list is
                                    // used.
                                    foreach (ElementKategoriStruct kat in ElementKategori.elementkategoriliste) {
                                        if (kat.desc.Trim().ToUpper() == tmpText) {
                                            foundKategori = true;
                                            dgv[i, j].Value = kat.val;
                                        }
                                    }
                                    if (foundKategori) {
                                        break;
                                    }
                                    dgv[i, j].Value = ElementKategori.elementkategoriliste[ElementKategori.elementkategoriliste.Count - 1].val;
                                    break;
                                }
                            case "favoritt":
                                // Only "true" in any case or "1" ticks the favourite box; any
                                // other text clears it.
                                if (tekst.Trim().ToUpper() == "TRUE" || tekst.Trim() == "1") {
                                    dgv[i, j].Value = true;
                                }
                                else {
                                    dgv[i, j].Value = false;
                                }

                                break;

                            case "opprinnelse":
                            case "kortnavn":
                            case "dato":
                                dgv[i, j].Value = tekst;
                                break;

                            // Reduksjonstallet
                            case "Rw.Rw": {
                                    // RW is written straight into the element's RW level; a new
                                    // level with a fresh GUID is made when none exists. Text that
                                    // is not a number throws and ends the paste.
                                    Bygningselement elem = bndSrc[j] as Bygningselement;
                                    Støynivå Rwnivå = elem.lydisolering.FinnNivå("RW");
                                    if (Rwnivå != null) {
                                        Rwnivå.verdi = Convert.ToDouble(tekst);
                                    }
                                    else {
                                        Rwnivå = new Støynivå(Guid.NewGuid().ToByteArray(),
                                                              Convert.ToDouble(tekst),
                                                              InMod.signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("RW"));
                                        elem.lydisolering.nivå.Add(Rwnivå);
                                    }
                                    break;
                                }

                            default: {
                                    // The band column names give the index: "R.R5" splits into "R"
                                    // and "R5", and "5" minus 1 gives index 4, the 63 Hz band.
                                    string[] tmpType = dgv.Columns[i].DataPropertyName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                                    string type = tmpType[0];
                                    int tall = Convert.ToInt32(tmpType[1].Substring(1)) - 1;
                                    Bygningselement elem = bndSrc[j] as Bygningselement;
                                    if (elem.lydisolering.spekter.Count != 0) {
                                        double[] temp9 = elem.lydisolering.spekter[0].getSpekterverdier(true);
                                        temp9[tall] = Convert.ToDouble(tekst);
                                        elem.lydisolering.spekter[0].setSpekterverdier(temp9, true);
                                    }
                                    else {
                                        // An element with no spectrum gets a new RW_curve
                                        // spectrum, starting from the empty template, that holds
                                        // only the pasted band.
                                        double[] spektertmp = Spekter.HentTomtSpekter();
                                        spektertmp[tall] = Convert.ToDouble(tekst);

                                        Spekter spekter = new Spekter(Guid.NewGuid().ToByteArray(), enSpektertype.RW_curve);
                                        spekter.setSpekterverdier(spektertmp, true);

                                        elem.lydisolering.spekter.Add(spekter);
                                    }
                                    break;
                                }
                        }
                    }
                    j++;
                }
            }
            catch (Exception ex) {
                MessageBox.Show("Feil ved innliming av innhold fra utklippstavle:\n\n" + ex.Message, "Feil ved innliming", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally {
                dgv.Focus();
                try {
                    // Puts the selection back on the starting cell; any error here is swallowed so
                    // that it cannot replace the paste message.
                    dgv.CurrentCell = dgv[cIdx, rIdx];
                }
                catch {
                }
            }
        }

        /// <summary>
        /// Sorting moves rows, so every row's read-only and grey styles are applied again.
        /// </summary>
        private void elem_dgv_Sorted(object sender, EventArgs e) {
            this.OppdaterDGV(-1);
        }

        private void elem_dgv_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// The grid reuses its editing combo box, so the handler is removed before it is added to
        /// keep a single subscription.
        /// </summary>
        private void elem_dgv_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            ComboBox cmb = e.Control as ComboBox;

            if (cmb != null)
            {
                cmb.Tag = (DataGridView)sender;
                cmb.DropDown -= new EventHandler(cmb_DropDown);
                cmb.DropDown += new EventHandler(cmb_DropDown);
            }
        }

        /// <summary>
        /// Widens the category drop-down to its longest item text: measured width plus the scroll
        /// bar width when there are more items than MaxDropDownItems, plus 3 pixels. The width is
        /// saved on the grid column so that later drop-downs use it.
        /// </summary>
        private void cmb_DropDown(object sender, EventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            int width = cmb.DropDownWidth;
            Graphics g = cmb.CreateGraphics();
            Font font = cmb.Font;

            // determine if scrollbar is visibled
            int vertScrollBarWidth = 0;
            if (cmb.Items.Count > cmb.MaxDropDownItems)
                vertScrollBarWidth = SystemInformation.VerticalScrollBarWidth;

            foreach (object obj in cmb.Items)
            {
                int newWidth;
                string itemString = "";

                if (obj.GetType().Equals(typeof(ElementKategoriStruct)))
                {
                    ElementKategoriStruct i = (ElementKategoriStruct)obj;
                    itemString = i.desc;
                }
                else if (obj.GetType().Equals(typeof(string)))
                {
                    itemString = (string)obj;
                }
                else
                {
                    // An item that is neither a category struct nor a string stops the measuring,
                    // and the drop-down width stays unchanged.
                    return;
                }

                newWidth = (int)g.MeasureString(itemString, font).Width
                                    + vertScrollBarWidth + 3;  // Adjust as necessary
                if (width < newWidth)
                {
                    width = newWidth;
                }
            }

            DataGridView dgv = cmb.Tag as DataGridView;
            if (dgv != null)
            {
                int idx = dgv.CurrentCell.ColumnIndex;
                DataGridViewComboBoxColumn dgvCmb = dgv.Columns[idx] as DataGridViewComboBoxColumn;
                if (dgvCmb != null)
                    dgvCmb.DropDownWidth = width;
            }
        }

        /// <summary>
        /// Supplies display text for the dotted columns, which have no matching property on the
        /// element. "Rw.Rw" shows the RW level, and "R.Rn" shows band n-1 of the first spectrum.
        /// 999.0 is passed to TomVerdi when the level or spectrum is missing.
        /// </summary>
        private void elem_dgv_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {

            try {
                if (bndSrc.Count == 0) return;

                Bygningselement elem = elem_dgv.Rows[e.RowIndex].DataBoundItem as Bygningselement;
                if (elem == null) return;

                string tekst = elem_dgv.Columns[e.ColumnIndex].DataPropertyName;

                if (!tekst.Contains(".")) return;

                string[] felter = tekst.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                string type = felter[0];
                string identifier = felter[1];

                if (type == "Rw") {
                    if (identifier == "Rw") {
                        Støynivå nivå = elem.lydisolering.FinnNivå("RW");
                        if (nivå == null) {
                            e.Value = clsInMod.TomVerdi(999.0, true, "N1");
                        }
                        else {
                            e.Value = clsInMod.TomVerdi(nivå.verdi, true, "N1");
                        }
                    }
                }
                else if (type == "R") {
                    int tall = Convert.ToInt32(identifier.Substring(1)) - 1;
                    if (elem.lydisolering.spekter.Count == 0) {
                        e.Value = clsInMod.TomVerdi(999.0, true, "N1");
                    }
                    else {
                        double[] spektertmp = elem.lydisolering.spekter[0].getSpekterverdier(true);
                        e.Value = clsInMod.TomVerdi(spektertmp[tall], true, "N1");
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show("Feil ved formatering av verdier\n\n" + ex.Message, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// The reverse of CellFormatting: the edited text of a dotted column is written into the RW
        /// level or band n-1 of the first spectrum. A missing level or spectrum is created first,
        /// as in paste.
        /// </summary>
        private void elem_dgv_CellParsing(object sender, DataGridViewCellParsingEventArgs e) {
            try {
                if (bndSrc.Count == 0) return;

                Bygningselement elem = elem_dgv.Rows[e.RowIndex].DataBoundItem as Bygningselement;
                if (elem == null) return;

                string tekst = elem_dgv.Columns[e.ColumnIndex].DataPropertyName;

                if (!tekst.Contains(".")) return;

                string[] felter = tekst.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                string type = felter[0];
                string identifier = felter[1];

                if (type == "Rw") {
                    if (identifier == "Rw") {
                        Støynivå nivå = elem.lydisolering.FinnNivå("RW");
                        if (nivå == null) {
                            Støynivå Rwnivå = new Støynivå(Guid.NewGuid().ToByteArray(),
                                                    Convert.ToDouble(e.Value),
                                                    InMod.signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("RW"));
                            elem.lydisolering.nivå.Add(Rwnivå);
                        }
                        else {
                            nivå.verdi = Convert.ToDouble(e.Value);
                        }
                    }
                }
                else if (type == "R") {
                    int tall = Convert.ToInt32(identifier.Substring(1)) - 1;
                    double[] spektertmp;

                    if (elem.lydisolering.spekter.Count != 0) {
                        spektertmp = elem.lydisolering.spekter[0].getSpekterverdier(true);
                        spektertmp[tall] = Convert.ToDouble(e.Value);
                        elem.lydisolering.spekter[0].setSpekterverdier(spektertmp, true);
                    }
                    else {
                        spektertmp = Spekter.HentTomtSpekter();
                        spektertmp[tall] = Convert.ToDouble(e.Value);

                        Spekter spekter = new Spekter(Guid.NewGuid().ToByteArray(), enSpektertype.RW_curve);
                        spekter.setSpekterverdier(spektertmp, true);

                        elem.lydisolering.spekter.Add(spekter);
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show("Feil ved koding av verdier\n\n" + ex.Message, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Replaces the navigator's own add action, since AddNewItem is null in the designer. The
        /// new element is active, has the current user name as origin and the next free numeric ID,
        /// and is styled and selected as the last row.
        /// </summary>
        private void bindingNavigatorAddNewItem_Click(object sender, EventArgs e)
        {
            Bygningselement elem = new Bygningselement(Guid.NewGuid().ToByteArray(), "00.00");
            elem.aktiveData = true;
            elem.opprinnelse = InMod.signal.InModKonfig.oppsett.bruker.navn;
            elem.dato = DateTime.Now;

            // Finn første ledige ID ~ bnd_sort
            elem.konstruksjonsId = FinnNesteID().ToString();

            int id = bndSrc.Add(elem);
            OppdaterDGV(id);
            bndSrc.MoveLast();
        }

        /// <summary>
        /// EndEdit commits a pending cell edit before the current element is copied. The copy
        /// always gets the origin "Kopi av Byggforsk", so it does not start with "BYGGFORSK" and
        /// stays editable.
        /// </summary>
        private void copyToolStripButton_Click(object sender, EventArgs e)
        {
            elem_dgv.EndEdit();

            if (bndSrc.Current == null) return;

            Bygningselement elem = (bndSrc.Current as Bygningselement).CopyNew();
            elem.aktiveData = true;
            elem.opprinnelse = "Kopi av Byggforsk";

            // Finn første ledige ID
            elem.konstruksjonsId = FinnNesteID().ToString();

            int id = bndSrc.Add(elem);
            OppdaterDGV(id);
            bndSrc.MoveLast();
        }

        /// <summary>
        /// Returns one more than the highest ID that parses as an integer, and never less than
        /// 1000. For example, IDs "1003", "12.34" and "abc" give 1004, because the last two do not
        /// parse.
        /// </summary>
        private int FinnNesteID() {

            int maxID = 999;

            if (bndSrc.DataSource == null) return maxID + 1;

            foreach (Bygningselement item in bndSrc) {
                int id;
                if (int.TryParse(item.konstruksjonsId, out id)) {
                    if (id > maxID) maxID = id;
                }
            }

            return maxID + 1;
        }

        /// <summary>
        /// An ID is accepted only if no other row has the same text after trimming and
        /// upper-casing. With no data source it is always rejected, which makes paste fall back to
        /// FinnNesteID.
        /// </summary>
        private bool ValidateID(int rowno, string ID) {
            string tmpID = ID.Trim().ToUpper();

            if (bndSrc.DataSource == null) return false;

            for (int j = 0; j < bndSrc.Count; j++) {
                if (j != rowno) {
                    string currID = ((Bygningselement)bndSrc[j]).konstruksjonsId.Trim().ToUpper();
                    if (currID == tmpID)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only the ID column is checked. A duplicate gets an error text and cancels the change,
        /// which keeps the user in the cell until the value is unique or the edit is undone.
        /// </summary>
        private void elem_dgv_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) {
            if (!elem_dgv.Columns[e.ColumnIndex].Name.Equals("konstruksjonsID")) return;

            if (!DontValidate && !ValidateID(e.RowIndex, e.FormattedValue.ToString())) {
                elem_dgv.EndEdit();
                elem_dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = "KonstruksjonsID må være unik";
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Removes any uniqueness error once editing of the cell ends.
        /// </summary>
        private void elem_dgv_CellEndEdit(object sender, DataGridViewCellEventArgs e) {
            elem_dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = string.Empty;
        }

        /// <summary>
        /// Replaces the grid's default data error dialog with a message that names the failing
        /// column.
        /// </summary>
        private void elem_dgv_DataError(object sender, DataGridViewDataErrorEventArgs e) {

            string col = ((DataGridView)sender).Columns[e.ColumnIndex].Name;

            MessageBox.Show("Feil i '" + col + "': " +
                            "\n\n" + e.Exception.Message
                            , "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);

        }

        /// <summary>
        /// Enabling rebinds bndSrc to the module's list and restyles every row. Disabling unbinds
        /// and empties the grid before an import or export, so the list is not shown while it
        /// changes.
        /// </summary>
        private void EnableControls(bool enable) {
            elem_dgv.Enabled = enable;
            bndNav.Enabled = enable;

            if (!enable) {
                bndSrc.DataSource = null;
                bndSrc.Clear();
                elem_dgv.Rows.Clear();
                EndretValgtKonstruk(null, null);
                return;
            }

            bndSrc.DataSource = InMod.konstruksjoner;

            OppdaterDGV(-1);
        }


    }

}
