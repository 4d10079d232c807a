/*
 * Shows the building elements in InMod.konstruksjoner in a grid bound through bndSrc, with a
 * spectrum graph, a sketch image and a description box for the current row. Grid columns whose
 * DataPropertyName contains a dot are not plain properties: CellFormatting computes their text
 * from the element and CellParsing writes edits back into it, or CellEndEdit does so on Mono.
 * Changing the current row runs EndretValgtKonstruk, which refreshes the graph, the sketch and the
 * description. Import and export first detach the list with EnableControls(false) and tag the
 * shared StoppIO signal, and tmrCheck_Tick attaches it again once the IO job is over. The Init
 * flag keeps the refresh methods idle until the constructor has finished, and window position and
 * size are written to the "konstrukUI" settings as they change.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using Innemodul;

namespace Støybygg_3
{
	/// <summary>
	/// Hovedskjema for vedlikehold og overføring av konstruksjonsdata
	/// </summary>
	public partial class frmKonstruksjoner : Form
	{
		/// <summary>
		/// Model holding konstruksjoner, bygninger, signal, Import and ByggTabell; every menu
		/// action of the form goes through it.
		/// </summary>
		private clsInMod InMod;
		/// <summary>
		/// RWstyle, ROstyle and RWCstyle come from InModStatic.SetCommonGridViewStyle; NAstyle is
		/// built in the constructor for rows whose aktiveData is false.
		/// </summary>
		private DataGridViewCellStyle ROstyle, RWstyle, RWCstyle, NAstyle;
		
		/// <summary>
		/// Set by OppdaterDGV for the length of a refresh so that elem_dgv_CellValidating skips the
		/// unique-ID check while rows are being restyled.
		/// </summary>
		private bool DontValidate = false;
		/// <summary>
		/// Stays null until the end of the constructor; frm_Move and frm_Resize return early while
		/// it is null, so layout events raised before that point store nothing.
		/// </summary>
		private clsSignal InModSignal;
		
		/// <summary>
		/// Labels for the text X axis, 27 entries in the same order as frekvenser and as the grid
		/// columns R.R1 to R.R27.
		/// </summary>
		private string[] frektekst = new string[] {"25", "31.5", "40", "50", "63", "80", "100", "125", "160", "200", "250", "315", "400", "500", "630", "800", "1k",
												   "1.25k", "1.6k", "2k", "2.5k", "3.15k", "4k", "5k", "6.3k", "8k", "10k"};
		/// <summary>
		/// X values of the graph points; index i matches spectrum index i and grid column R.R(i+1),
		/// and frekvenser[26] (10000) is the upper bound of the log axis.
		/// </summary>
		private double[] frekvenser = new double[] {25, 31.5, 40, 50, 63, 80, 100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000,
													1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000, 10000};
		/// <summary>
		/// Holds the last spectrum that OppdaterGraf read from an element.
		/// </summary>
		private double[] spekterverdier = Spekter.HentTomtSpekter();
		/// <summary>
		/// One point list shared by the bar and the line curve, so setting a Y value here changes
		/// both curves at once.
		/// </summary>
		private ZedGraph.PointPairList grafpunkt = new ZedGraph.PointPairList();
		private ToolTip spekterTT = new ToolTip();
		/// <summary>
		/// While true, OppdaterDGV and EndretValgtKonstruk return at once; this covers bndSrc
		/// events raised inside InitializeComponent, before InMod has been assigned.
		/// </summary>
		private bool Init = true;
		
		public frmKonstruksjoner(clsInMod IM)
		{
			Init = true;
			InitializeComponent();
			

			// A zero-size item with the F1 shortcut on the hidden dummyMenu, which also leads to
			// hjelptoolStripMenuItem_Click.
			ToolStripMenuItem tsmi = new ToolStripMenuItem();
			tsmi.Size = new Size(0, 0);
			tsmi.ShortcutKeys = Keys.F1;
			tsmi.Click += this.hjelptoolStripMenuItem_Click;
			dummyMenu.Items.Add(tsmi);
			
			// ROstyle becomes the default for every row; OppdaterDGV later gives editable rows
			// RWstyle and inactive rows NAstyle.
			InModStatic.SetCommonGridViewStyle(elem_dgv, out RWstyle, out ROstyle, out RWCstyle);
			
			elem_dgv.RowsDefaultCellStyle = ROstyle;
			elem_dgv.DefaultCellStyle = ROstyle;
			
			// The two check-box columns get RWCstyle; elem_dgv_CellFormatting sets the same style
			// on each of their cells again.
			elem_dgv.Columns["favoritt"].DefaultCellStyle = RWCstyle;
			elem_dgv.Columns["aktiveData"].DefaultCellStyle = RWCstyle;
			NAstyle = new DataGridViewCellStyle();
			NAstyle.ForeColor = Color.FromArgb(160, 160, 160);
			NAstyle.BackColor = Color.Gainsboro;
			NAstyle.SelectionBackColor = SystemColors.Highlight;
			NAstyle.SelectionForeColor = SystemColors.GrayText;
			
			// The combo shows each entry's desc and stores its val; PasteClipboard2DGV maps pasted
			// text to val through the same list.
			DataGridViewComboBoxColumn kategoriColumn = (DataGridViewComboBoxColumn)elem_dgv.Columns["kategori"];
			kategoriColumn.DataSource = ElementKategori.elementkategoriliste;
			kategoriColumn.DisplayMember = "desc";
			kategoriColumn.ValueMember = "val";
			kategoriColumn.Width = 70;
			kategoriColumn.FlatStyle = FlatStyle.Popup;
			
			// Titles are set but hidden in the small view; zedGraphControl1_DoubleClick shows them
			// when the graph is enlarged.
			zedGraphControl1.GraphPane.Title.Text = "Reduksjonstall";
			zedGraphControl1.GraphPane.XAxis.Title.Text = "Frekvens [Hz]";
			zedGraphControl1.GraphPane.YAxis.Title.Text = "Reduksjonstall [dB]";
			zedGraphControl1.GraphPane.XAxis.IsVisible = false;
			zedGraphControl1.GraphPane.YAxis.IsVisible = false;
			zedGraphControl1.GraphPane.Title.IsVisible = false;
			
			zedGraphControl1.GraphPane.YAxis.MajorGrid.DashOff = 2;
			zedGraphControl1.GraphPane.YAxis.MinorGrid.DashOff = 4;
			
			spekterTT.SetToolTip(zedGraphControl1, "Dobbeltklikk på figuren for å forstørre/forminske\r\n\r\nAlt-klikk for å skifte mellom kurver/stolper");
			
			// One point per band, each with Y = double.MaxValue, which ZedGraph treats as a
			// missing value, so nothing is drawn until OppdaterGraf fills in real values.
			grafpunkt = new ZedGraph.PointPairList();
			for (int i = 0; i < frekvenser.Length; i++) {
				grafpunkt.Add(frekvenser[i], double.MaxValue);
			}
			
			// Both curves use grafpunkt; the line stays hidden until an Alt-click switches the
			// view.
			zedGraphControl1.GraphPane.AddBar ("Stolpe", grafpunkt, Color.Blue);
			ZedGraph.LineItem temp = zedGraphControl1.GraphPane.AddCurve("Linje", grafpunkt, Color.Red, ZedGraph.SymbolType.Circle);
			temp.IsVisible = false;
			// On a Text axis the points sit at ordinal positions labelled with frektekst, not at
			// their X values.
			zedGraphControl1.GraphPane.XAxis.Type = ZedGraph.AxisType.Text;
			zedGraphControl1.GraphPane.XAxis.Scale.TextLabels = frektekst;
			zedGraphControl1.GraphPane.Legend.IsVisible = false;
			zedGraphControl1.AxisChange();
			
			// Registers AddSkisseMethod as the callback that receives the extension and bytes of
			// an image inserted into the sketch box.
			elem_skissebox.EnableInsert(new CommonUtils.ARPB_LoadImage(this.AddSkisseMethod));
			
			InMod = IM;
			
			if (InMod == null) {
				Close();
			}
			
			InModSignal = IM.signal;
			Init = false;
			
			// Attached after Init is cleared and before ApplySettings, so the position and size
			// that ApplySettings sets also pass through these handlers and go back into the
			// settings.
			Resize += new System.EventHandler(frm_Resize);
			Move += new System.EventHandler(frm_Move);
			
			ApplySettings();
		}
		
		/// <summary>
		/// Polls for the end of an import or export started by this form: once the IO slot is idle
		/// again and the job is still tagged "Konstruk" while the list is detached, the tag is
		/// cleared and the controls are enabled again (once per job).
		/// </summary>
		private void tmrCheck_Tick(object sender, EventArgs e)
		{
			bool import;
			// Both fields are read under SignalLock so that the state and the name come from the
			// same moment.
			lock (clsInMod.SignalLock) {
				import = (InMod.signal.StoppIO.stoppSignal == enuStoppSignal.Continue);
				import &= InMod.signal.StoppIO.navn == "Konstruk";
			}
			
			// DataSource is null only after EnableControls(false), so ticks that arrive while the
			// list is attached do nothing.
			if (import && bndSrc.DataSource == null) {
				lock (clsInMod.SignalLock) {
					// With the tag cleared, later ticks see an empty name and skip, so
					// EnableControls(true) runs once per job.
					InMod.signal.StoppIO.navn = "";
				}
				EnableControls(true);
			}
		}

		private void frm_Move(object sender, EventArgs e)
		{
			if (InModSignal == null)
				return;
			
			// Settings go to the "konstrukUI" section; state is stored as 0 for normal, -1 for
			// minimized and 1 for maximized.
			Oppsett Oppsett = InModSignal.InModKonfig.oppsett;

			// The position is stored only in the normal state, so a minimized or maximized window
			// does not overwrite the restore position.
			if (WindowState == FormWindowState.Normal)
			{
				Oppsett.AddSetting("konstrukUI", "posx", this.Left);
				Oppsett.AddSetting("konstrukUI", "posy", this.Top);
				Oppsett.AddSetting("konstrukUI", "state", 0); //Normal
			}
			else if (WindowState == FormWindowState.Minimized)
			{
				Oppsett.AddSetting("konstrukUI", "state", -1); //Minimized
			}
			else if (WindowState == FormWindowState.Maximized)
			{
				Oppsett.AddSetting("konstrukUI", "state", 1); //Maximized
			}
		}

		private void frm_Resize(object sender, EventArgs e)
		{
			if (InModSignal == null)
				return;
			
			// Same scheme as frm_Move, with width and height in place of left and top.
			Oppsett Oppsett = InModSignal.InModKonfig.oppsett;

			if (WindowState == FormWindowState.Normal)
			{
				Oppsett.AddSetting("konstrukUI", "sizex", this.Width);
				Oppsett.AddSetting("konstrukUI", "sizey", this.Height);
				Oppsett.AddSetting("konstrukUI", "state", 0); //Normal
			}
			else if (WindowState == FormWindowState.Minimized)
			{
				Oppsett.AddSetting("konstrukUI", "state", -1); //Minimized
			}
			else if (WindowState == FormWindowState.Maximized)
			{
				Oppsett.AddSetting("konstrukUI", "state", 1); //Maximized
			}
		}

		public void ApplySettings()
		{
			// Reads back the values that frm_Move and frm_Resize store under "konstrukUI".
			Oppsett Oppsett = InModSignal.InModKonfig.oppsett;
			
			// Sett posisjon og størrelse
			CommonUtils.CU.SetFormPositionFromSettings("konstrukUI", this, Oppsett,	0, 0, true, 520, 550);
		}

		
		private void bndSrc_PositionChanged(object sender, EventArgs e)
		{
			// Mono raises PositionChanged once with Position -1 while a new list is bound (Current
			// then throws); the next event carries the real position.
			if (bndSrc.Count > 0 && bndSrc.Position < 0)
				return;
			// Each change of the current row refreshes the graph, sketch and description.
			EndretValgtKonstruk(sender, e);
		}
		
		/// <summary>
		/// Oppdatere datatabell med verdier fra klassen
		/// </summary>
		/// <param name="rownum">Raden som skal oppdateres, negativ verdi for alle rader</param>
		public void OppdaterDGV(int rownum)
		{
			if (Init)
				return;
			
			// The wait cursor is shown only for a refresh of all rows; finally resets the cursor
			// in either case.
			if (rownum < 0)
				this.Cursor = Cursors.WaitCursor;
			
			try {
				DontValidate = true;
				
				// Repainting makes the grid run CellFormatting again, so computed columns show the
				// current model values.
				elem_dgv.Refresh();
				// This return still passes through finally, so DontValidate and the cursor are
				// reset.
				if (elem_dgv.Rows.Count == 0)
					return ;
				
				if (InMod != null && InMod.konstruksjoner != null && bndSrc.Count > 0) {
					Bygningselement elem;
					// Uses list index i as the grid row index, which relies on the grid rows being
					// in the same order as bndSrc.
					for (int i=0; i<bndSrc.Count; i++) {
						if (rownum < 0 || rownum == i) {
							elem = bndSrc[i] as Bygningselement;
							if (elem != null) {
								// A row is read-only when opprinnelse, trimmed and uppercased,
								// starts with BYGGFORSK; for example " Byggforsk 2003" gives a
								// read-only row, and such rows keep their current style.
								elem_dgv.Rows[i].ReadOnly = elem.opprinnelse.Trim().ToUpper().StartsWith("BYGGFORSK");
								if (!elem_dgv.Rows[i].ReadOnly && elem_dgv.Rows[i].DefaultCellStyle != RWstyle)
									elem_dgv.Rows[i].DefaultCellStyle = RWstyle;
								// Inactive rows get NAstyle whether or not they are read-only,
								// overriding the RWstyle set just above.
								if (!elem.aktiveData)
									elem_dgv.Rows[i].DefaultCellStyle = NAstyle;
							}
						}
					}
				}
				// Refreshes the side panels last, after every row has its style.
				EndretValgtKonstruk(null, null);
			} finally {
				DontValidate = false;
				this.Cursor = Cursors.Default;
			}
		}
		
		/// <summary>
		/// Oppdaterer formen med verdier fra den valgte datatabellrad
		/// </summary>
		public void EndretValgtKonstruk(object sender, EventArgs e)
		{
			// Skipped while the constructor is running.
			if (Init)
				return;
			
			Bygningselement selem = null;
			
			// The three panels are enabled only when the list has a current item; otherwise selem
			// stays null and the graph and description are cleared below.
			if (InMod != null && InMod.konstruksjoner != null && bndSrc.Count > 0 && bndSrc.Current != null) {
				bygningselement_spektergroupBox.Enabled = true;
				byggelement_skissegroupBox.Enabled = true;
				byggelement_beskrivelsegroupbox.Enabled = true;
				selem = bndSrc.Current as Bygningselement;
			} else {
				bygningselement_spektergroupBox.Enabled = false;
				byggelement_skissegroupBox.Enabled = false;
				byggelement_beskrivelsegroupbox.Enabled = false;
			}

			OppdaterGraf(selem);
			zedGraphControl1.Refresh();
			OppdaterElementBeskrivelse(selem);
		}
		
		
		private void OppdaterElementBeskrivelse(Bygningselement elem)
		{
			// Calls the sketch method directly with the element as sender; with null it falls back
			// to bndSrc.Current.
			byggelement_skisseOnPaint(elem, null);

			if (elem != null)
			{
				try
				{
					// Old bindings are removed first, because adding a second binding to the Text
					// property of the same control throws.
					CommonUtils.CU.FjernBindinger(byggelement_beskrivelsetextbox);
					// Edits in the text box are written back to the element's beskrivelse through
					// this binding.
					Binding bnd = new Binding("Text", elem, "beskrivelse");
					byggelement_beskrivelsetextbox.DataBindings.Add(bnd);
					byggelement_beskrivelsetextbox.Enabled = true;
				}
				catch
				{
					// Any failure while binding leaves the box empty and disabled, the same as
					// when no element is given.
					CommonUtils.CU.FjernBindinger(byggelement_beskrivelsetextbox);
					byggelement_beskrivelsetextbox.Text = "";
					byggelement_beskrivelsetextbox.Enabled = false;
				}
			}
			else
			{
				CommonUtils.CU.FjernBindinger(byggelement_beskrivelsetextbox);
				byggelement_beskrivelsetextbox.Text = "";
				byggelement_beskrivelsetextbox.Enabled = false;
			}
		}
		
		/// <summary>
		/// Oppdatere gafen med valgt bygningselement.
		/// </summary>
		private void OppdaterGraf(Bygningselement elem)
		{
			// A null argument falls back to the current row, which lets zedGraphControl1_Click
			// call OppdaterGraf(null).
			if (elem == null && bndSrc.Count > 0 && bndSrc.Current != null)
				elem = (Bygningselement)bndSrc.Current;

			// Only the first spectrum, spekter[0], is plotted; an element with no spectra gets the
			// empty graph.
			if (elem != null && elem.lydisolering.spekter.Count > 0) {
				zedGraphControl1.GraphPane.Title.Text = "Reduksjonstall for '" + elem.konstruksjonsId + " (" + elem.kortnavn + ")'";
				spekterverdier = elem.lydisolering.spekter[0].getSpekterverdier(true);
				for (int i = 0; i < frekvenser.Length; i ++) {
					// Values of 200 or more become missing points: for example 38.5 is drawn as a
					// bar, while 250 leaves a gap.
					if (spekterverdier[i] < 200)
						grafpunkt[i].Y = spekterverdier[i];
					else
						grafpunkt[i].Y = double.MaxValue;
				}
				// AxisChange recomputes the scale for the new values before the repaint.
				zedGraphControl1.AxisChange();
				zedGraphControl1.Refresh();
			}
			else
			{
				// Every point is set to missing, so the graph shows only this title.
				zedGraphControl1.GraphPane.Title.Text = "[Ingen reduksjonstall er gitt]";
				for (int i = 0; i < frekvenser.Length; i++) {
					grafpunkt[i].Y = double.MaxValue;
				}
				zedGraphControl1.AxisChange();
				zedGraphControl1.Refresh();
			}

		}
		
		private void zedGraphControl1_DoubleClick(object sender, EventArgs e)
		{
			// Toggles between the small view inside the group box and an enlarged view parented to
			// the form itself, switching axis and title visibility and the tooltip text with it.
			if (zedGraphControl1.Parent.Equals(this)) {
				zedGraphControl1.Parent = bygningselement_spektergroupBox;
				zedGraphControl1.GraphPane.XAxis.IsVisible = false;
				zedGraphControl1.GraphPane.YAxis.IsVisible = false;
				zedGraphControl1.GraphPane.Title.IsVisible = false;
				spekterTT.SetToolTip(zedGraphControl1, "Dobbeltklikk på figuren for å forstørre/forminske\r\n\r\nAlt-klikk for å skifte mellom kurver/stolper");
			}
			else if (zedGraphControl1.Parent.Equals(bygningselement_spektergroupBox)) {
				zedGraphControl1.Parent = this;
				zedGraphControl1.GraphPane.XAxis.IsVisible = true;
				zedGraphControl1.GraphPane.YAxis.IsVisible = true;
				zedGraphControl1.GraphPane.Title.IsVisible = true;
				spekterTT.SetToolTip(zedGraphControl1, "Dobbeltklikk på figuren for å forstørre/forminske\r\n\r\nAlt-klikk for å skifte mellom kurver/stolper\r\nShift-klikk for å endre grid-linjer\r\nAlt+Shift-klikk for å endre retning på tekst langs X-aksen");
			}
			// Fills its new parent; BringToFront puts it at the top of the parent's z-order so it
			// lies over the form's other controls.
			zedGraphControl1.Dock = DockStyle.Fill;
			zedGraphControl1.BringToFront();
		}
		
		
		private void zedGraphControl1_Click(object sender, EventArgs e)
		{
			ZedGraph.YAxis y = zedGraphControl1.GraphPane.YAxis;
			ZedGraph.XAxis x = zedGraphControl1.GraphPane.XAxis;
			
			// Shift+Alt is tested first because it would also pass the Shift-only and Alt-only
			// tests below.
			if ((ModifierKeys & Keys.Shift) != 0 && (ModifierKeys & Keys.Alt) != 0) {
				// Shift+Alt ved klikk bytter mellom retninger på timeXAxis
				if (x.Scale.FontSpec.Angle == 0)
					x.Scale.FontSpec.Angle = 90;
				else
					x.Scale.FontSpec.Angle = 0;
				// The X-axis labels turn between 0 and 90 degrees on each click.
				zedGraphControl1.AxisChange();
			}
			else if ((ModifierKeys & Keys.Shift) != 0) {
				// Shift ved klikk endrer grid-visning
				if (!y.MajorGrid.IsVisible)
					y.MajorGrid.IsVisible = true;
				else if (!y.MinorGrid.IsVisible)
					y.MinorGrid.IsVisible = true;
				else {
					// Shift-clicks cycle through no grid, major grid only, major and minor grid,
					// and back to no grid.
					y.MajorGrid.IsVisible = false;
					y.MinorGrid.IsVisible = false;
				}
			}
			else if ((ModifierKeys & Keys.Alt) != 0) {
				// Alt ved klikk bytter mellom stolpe/linje-visning
				if (x.Type == ZedGraph.AxisType.Text) {
					// A log axis places the points at their real frequencies, so the line curve is
					// shown in place of the bars.
					x.Type = ZedGraph.AxisType.Log;
					zedGraphControl1.GraphPane.CurveList["Stolpe"].IsVisible = false;
					zedGraphControl1.GraphPane.CurveList["Linje"].IsVisible = true;
					x.Scale.MinAuto = false;
					// Fixed bounds of 25 to 10000 Hz, with labels written as plain integers and no
					// powers of ten.
					x.Scale.Min = frekvenser[0];
					x.Scale.MaxAuto = false;
					x.Scale.Max = frekvenser[26];
					x.Scale.IsUseTenPower = false;
					x.Scale.Format = "f0";
				}
				else {
					x.Type = ZedGraph.AxisType.Text;
					zedGraphControl1.GraphPane.CurveList["Stolpe"].IsVisible = true;
					zedGraphControl1.GraphPane.CurveList["Linje"].IsVisible = false;
					// Back on the text axis, bounds are automatic again.
					x.Scale.MinAuto = true;
					x.Scale.MaxAuto = true;
				}
				// Reloads the current element into grafpunkt after the axis type has changed.
				OppdaterGraf(null);
			}
			
			zedGraphControl1.Refresh();
		}

		/// <summary>
		/// Importere en bildefil og tilordne denne med valgt
		/// bygningselement.
		/// </summary>
		/// <param name="ext">Filendelse for bildet (JPG, GIF, PNG, BMP, TIF)</param>
		/// <param name="bytes">Bildedata</param>
		private void AddSkisseMethod(string ext, byte[] bytes)
		{
			Innemodul.Bilde bilde = null;
			
			// Nothing happens unless there is a current Bygningselement.
			if (bndSrc.Current == null)
				return;
			
			Bygningselement elem = bndSrc.Current as Bygningselement;
			
			if (elem == null)
				return;
			
			// Kan ikke sette skisse på Byggforskelementer
			if (elem.opprinnelse.ToUpper() == "BYGGFORSK")
				return;

			// The old sketch is dropped first; for an unknown format the method returns after the
			// message, so the element is left with no sketch.
			elem.skisse = null;

			// Cases match uppercase text only: "JPEG" maps to the JPG type and "TIFF" to TIF,
			// while "jpg" would reach the default branch.
			switch (ext) {
				case "JPG":
				case "JPEG":
					// Each image gets a new Guid as its id and the caption "Element " followed by
					// the element's konstruksjonsId.
					bilde = new Innemodul.Bilde(
						Guid.NewGuid().ToByteArray(),
						enBildeType.JPG,
						bytes,
						"Element " + elem.konstruksjonsId
					);

					break;
				case "GIF":
					bilde = new Innemodul.Bilde(
						Guid.NewGuid().ToByteArray(),
						enBildeType.GIF,
						bytes,
						"Element " + elem.konstruksjonsId
					);

					break;
				case "PNG":
					bilde = new Innemodul.Bilde(
						Guid.NewGuid().ToByteArray(),
						enBildeType.PNG,
						bytes,
						"Element " + elem.konstruksjonsId
					);

					break;
				case "BMP":
					bilde = new Innemodul.Bilde(
						Guid.NewGuid().ToByteArray(),
						enBildeType.BMP,
						bytes,
						"Element " + elem.konstruksjonsId
					);

					break;
				case "TIF":
				case "TIFF":
					bilde = new Innemodul.Bilde(
						Guid.NewGuid().ToByteArray(),
						enBildeType.TIF,
						bytes,
						"Element " + elem.konstruksjonsId
					);

					break;
				default:
					MessageBox.Show("Feil ved oppretting av grafikk: Ukjent bildeformat", "Feil",
					                MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
			}
			bilde.bildeKlasse = enBildeKlasse.KONSTRUKSJON;
			elem.skisse = bilde;
			
			// Runs the full refresh so the new sketch is shown at once.
			EndretValgtKonstruk(null, null);
		}

		private void byggelement_skisseOnPaint(object sender, PaintEventArgs e)
		{
			// Called from OppdaterElementBeskrivelse with the element passed as sender; the
			// PaintEventArgs argument is not used.
			Bygningselement elem = sender as Bygningselement;
			
			if (elem == null && bndSrc.Count > 0 && bndSrc.Current != null)
				elem = (Bygningselement)bndSrc.Current;
			
			if (elem != null && elem.skisse != null)
			{
				byte[] imgBuffer = elem.skisse.getBildeData();
				MemoryStream theMemStream = new MemoryStream (imgBuffer, 0, imgBuffer.Length);
				theMemStream.Write(imgBuffer, 0, imgBuffer.Length);
				// The stream is set back to position 0 so that Image.FromStream reads from the
				// start of the image.
				theMemStream.Position = 0;
				
				// Format follows the stored image type; a type not listed here keeps the previous
				// Format.
				switch (elem.skisse.bildeType) {
					case enBildeType.JPG:
						elem_skissebox.Format = ImageFormat.Jpeg;
						break;
					case enBildeType.GIF:
						elem_skissebox.Format = ImageFormat.Gif;
						break;
					case enBildeType.PNG:
						elem_skissebox.Format = ImageFormat.Png;
						break;
					case enBildeType.BMP:
						elem_skissebox.Format = ImageFormat.Bmp;
						break;
					case enBildeType.TIF:
						elem_skissebox.Format = ImageFormat.Tiff;
						break;
				}
				elem_skissebox.Photo = Image.FromStream(theMemStream);
			} else {
				elem_skissebox.Photo = null;
			}
		}

		private void elem_skissebox_DoubleClick(object sender, EventArgs e)
		{
			// Only acts when an image is shown; it moves the sketch box between its group box and
			// the form in the same way as the graph.
			if (elem_skissebox.Photo != null) {
				if (elem_skissebox.Parent.Equals(this)) {
					elem_skissebox.Parent = byggelement_skissegroupBox;
				} else if (elem_skissebox.Parent.Equals(byggelement_skissegroupBox)) {
					elem_skissebox.Parent = this;
				}
				elem_skissebox.BringToFront();
			}
		}
		
		/// <summary>
		/// Fil ▸ Import: takes the IO slot, tags the job "Konstruk" for tmrCheck_Tick, detaches the
		/// list and lets OnImport read a construction file and merge it into the list.
		/// </summary>
		private void importToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			// When GetIOLock returns false, nothing changes and the list stays attached.
			if (!InMod.GetIOLock("Fil Import (konstruksjoner)", "Støybygg"))
				return;
			
			// The tag is set before EnableControls(false) detaches the list; tmrCheck_Tick needs
			// both conditions to reattach it.
			lock (clsInMod.SignalLock) {
				InMod.signal.StoppIO.navn = "Konstruk";
			}
			
			EnableControls(false);
			// Reads a construction file; the merge mode asks the user.
			InMod.Import.OnImport(enImpSource.KonstrFil, enFletting.SpørBruker, enDatabredde.Irrelevant, "", "");
		}
		
		/// <summary>
		/// Fil ▸ Eksport: as the import, with the construction list written to a file.
		/// </summary>
		private void eksportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!InMod.GetIOLock("Fil Eksport (konstruksjoner)", "Støybygg"))
				return;
			
			lock (clsInMod.SignalLock) {
				InMod.signal.StoppIO.navn = "Konstruk";
			}
			
			EnableControls(false);
			// Writes the construction list to a file; merge mode and data width do not apply.
			InMod.Import.OnImport(enImpSource.TIL_KonstrFil, enFletting.Irrelevant, enDatabredde.Irrelevant, "", "");
		}
		
		/// <summary>
		/// Verktøy ▸ Import fra Byggforsk: as the import, from a Byggforsk database.
		/// </summary>
		private void importBFToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!InMod.GetIOLock("Byggforsk Import", "Støybygg"))
				return;
			
			lock (clsInMod.SignalLock) {
				InMod.signal.StoppIO.navn = "Konstruk";
			}
			
			EnableControls(false);
			// Reads from the Byggforsk database; the merge mode asks the user.
			InMod.Import.OnImport(enImpSource.KonstrAccess, enFletting.SpørBruker, enDatabredde.Irrelevant, "", "");
		}

		void oppdatereBygningerToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// With no buildings, nothing is asked and nothing changes.
			if (InMod.bygninger.Count == 0)
				return;
			
			// No is the default button, so pressing Enter cancels the update.
			if (MessageBox.Show("Ønsker du å oppdatere alle konstruksjonselementene i bygningene med data fra denne listen?",
			                "Oppdatere bygninger?",
			                MessageBoxButtons.YesNo, MessageBoxIcon.Question,
			                MessageBoxDefaultButton.Button2) != DialogResult.Yes)
				return;
			
			// Every building is updated with every element in the list: 3 buildings and 40
			// elements give 120 calls to OppdaterByggElem.
			foreach (Bygning byg in InMod.bygninger) {
				foreach (Bygningselement elem in bndSrc) {
					byg.OppdaterByggElem(elem);
				}
			}
			
			// Refreshes the building table so it shows the updated elements.
			InMod.ByggTabell.dgv_EndretValgtBygning(null, null);
		}
		
		void hjelptoolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The help file path is the "Hjelp" folder from the settings plus "/" plus
			// Konstruk.htm.
			Help.ShowHelp(this, InMod.signal.InModKonfig.oppsett.GetPath("Hjelp") + "/" + helpKonstruk.HelpNamespace );
		}
		
		void elem_dgv_KeyUp(object sender, KeyEventArgs e)
		{
			DataGridView dgv = sender as DataGridView;
			if (dgv == null)
				return;
			
			// Both Shift+Insert and Ctrl+V paste; the name check limits pasting to this grid.
			if ((e.Shift && e.KeyCode == Keys.Insert)
			    || (e.Control && e.KeyCode == Keys.V)) {
				if (dgv.Name == "elem_dgv") {
					PasteClipboard2DGV(dgv);
				}
			}
		}
		
		/// <summary>
		/// Pastes tab-separated clipboard text into the grid, starting at the top-left cell of the
		/// selection, skipping hidden columns and read-only cells, and sending each value to the
		/// model according to the column's DataPropertyName.
		/// </summary>
		private void PasteClipboard2DGV(DataGridView dgv)
		{
			int ccol = 0;
			int crow = 0;			
			int a = 0;
			int b = 0;
			int i;
			
			int jj = 0;
			int ii = 0;
			
			try {
				DataGridViewSelectedCellCollection cells = dgv.SelectedCells;
				
				if (cells.Count > 0)
				{
					// Start at the lowest row and the lowest column of the selection: cells at
					// (row 3, column 5) and (row 2, column 7) give start row 2, column 5.
					crow = ccol = int.MaxValue;
					foreach (DataGridViewCell selCell in cells)
					{
						if ((selCell.RowIndex) < crow)
							crow = selCell.RowIndex;

						if (selCell.ColumnIndex < ccol)
							ccol = selCell.ColumnIndex;
					}

					a = crow;
					b = ccol;
					
					// ii and jj keep the current cell so that finally can restore it.
					ii = dgv.CurrentCell.RowIndex;
					jj = dgv.CurrentCell.ColumnIndex;

				}
				else
				{
					// With nothing selected, the paste starts at the current cell.
					ii = a = crow = dgv.CurrentCell.RowIndex;
					jj = b = ccol = dgv.CurrentCell.ColumnIndex;
				}

				string st = Clipboard.GetText();
				// Splitting on both \r and \n with RemoveEmptyEntries turns CRLF into one break,
				// and it also drops blank lines: "a\tb\r\n\r\nc" gives two lines.
				string[] lines = st.Split(new char[]{'\n', '\r'}, StringSplitOptions.RemoveEmptyEntries);
				string[] cell;
				
				foreach (string line in lines)
				{
					// The paste stops at the last row; no rows are added, since the grid does not
					// allow users to add rows.
					if (a >= dgv.RowCount)
						break;

					cell = line.Split(new char[]{'\t'});
					
					// b starts one column before the start column and moves one column per value.
					b = ccol - 1;
					for (i = 0; i < cell.Length; i++)
					{
						b++;
						// Hidden columns are skipped: beskrivelse (index 7) is hidden, so the
						// value after aktiveData (6) lands in rw (8).
						if (b < dgv.ColumnCount && !dgv.Columns[b].Visible)
							for (;b<dgv.ColumnCount && !dgv.Columns[b].Visible; b++) {};
						
						// Values beyond the last column are dropped.
						if (b >= dgv.ColumnCount)
							break;
						
						
						string val = cell[i];

						// Read-only cells are skipped, but b has already moved on, so the values
						// that follow stay in their columns.
						if (!dgv[b, a].ReadOnly) {

							switch (dgv.Columns[b].DataPropertyName) {
								case "konstruksjonsId":
									string ID = val.Trim().ToUpper();
									// The ID is checked against the other rows, using the paste
									// row a as a list index; a duplicate is replaced with
									// FinnNesteID.
									if (ValidateID(a, ID)) {
										dgv[b, a].Value = val;
									} else {
										dgv[b, a].Value = FinnNesteID(); //ROLL OVER FALLBACKKE!!!
									}
									break;
								case "kategori":
									string KATstr = val.Trim().ToUpper();
									bool KATflag = false;
									// Matches desc case-insensitively; when several entries match
									// the last one wins, and when none does the last entry of the
									// list is used.
									foreach (ElementKategoriStruct x in ElementKategori.elementkategoriliste) {
										if (x.desc.Trim().ToUpper() == KATstr) {
											KATflag = true;
											dgv[b, a].Value = x.val;
										}
									}
									if (!KATflag)
										dgv[b, a].Value = ElementKategori.elementkategoriliste[ElementKategori.elementkategoriliste.Count-1].val;
									break;
								case "User.aktiveData":
								case "User.favoritt":
									// Only "TRUE" in any case, or "1", gives true; any other text
									// gives false.
									if (val.Trim().ToUpper() == "TRUE" || val.Trim() == "1")
										dgv[b, a].Value = true;
									else
										dgv[b, a].Value = false;
									break;
								case "opprinnelse":
								case "kortnavn":
								case "dato":
									dgv[b, a].Value = val;
									break;
								case "Rw.Rw":
									
									// Rw and Ctr are written straight into the element rather than
									// through the cell; a missing RW level is created with the RW
									// parameter from the configuration.
									Bygningselement e = bndSrc[a] as Bygningselement;
									Støynivå s = e.lydisolering.FinnNivå("RW");
									if (s != null) {
										s.verdi = Convert.ToDouble(val);
									} else {
										s = new Støynivå(Guid.NewGuid().ToByteArray(), Convert.ToDouble(val), InMod.signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("RW"));
										e.lydisolering.nivå.Add(s);
									}
									break;
								case "Ctr.1003150":
									e = bndSrc[a] as Bygningselement;
									e.Ctr1003150 = Convert.ToDouble(val);
									break;
								case "Ctr.505000":
									e = bndSrc[a] as Bygningselement;
									e.Ctr505000 = Convert.ToDouble(val);
									break;
								default:
									string[] Column_string = dgv.Columns[b].DataPropertyName.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
									
									// Spectrum column names look like "R.Rn" and give index n-1:
									// "R.R5" gives 4, the 63 Hz band.
									int oct = Convert.ToInt32(Column_string[1].Substring(1)) - 1;
									
									e = bndSrc[a] as Bygningselement;
									if (e.lydisolering.spekter.Count != 0) {
										double[] sp = e.lydisolering.spekter[0].getSpekterverdier(true);
										sp[oct] = Convert.ToDouble(val);
										e.lydisolering.spekter[0].setSpekterverdier(sp, true);
									} else {
										// An element without a spectrum gets a new TERTS spectrum,
										// empty except for the pasted band.
										double[] sp = Spekter.HentTomtSpekter();
										sp[oct] = Convert.ToDouble(val);
										Innemodul.Spekter sp1 = new Innemodul.Spekter(Guid.NewGuid().ToByteArray(), enSpektertype.TERTS);;
										sp1.setSpekterverdier(sp, true);
										e.lydisolering.spekter.Add(sp1);
									}
									break;
							}
						}
					}
					// The next line goes into the next row.
					a++;
				}
				return;
			} catch (Exception ee) {
				MessageBox.Show("Feil ved innliming av innhold fra utklippstavle:\n\n" + ee.Message, "Feil",
				                MessageBoxButtons.OK, MessageBoxIcon.Error);
			} finally {
				dgv.Focus();
				// Setting CurrentCell can throw, for example when the grid has no rows; that error
				// is ignored.
				try {
					dgv.CurrentCell = dgv[jj, ii];
				} catch {}
			}
		}
		
		void elem_dgv_Sorted(object sender, EventArgs e)
		{
			// Sorting changes the row order, and styles are assigned by row index, so every row is
			// styled again.
			OppdaterDGV(-1);
		}
		
		void elem_dgv_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			// Header clicks carry index -1; a click on a combo cell starts editing and drops the
			// list down in one step.
			bool overRow = e.RowIndex != -1 && !(e.ColumnIndex == -1);
			DataGridView dgv = sender as DataGridView;
			
			if (overRow && dgv.Columns[e.ColumnIndex] is DataGridViewComboBoxColumn) {
				dgv.BeginEdit(true);
				if (dgv.EditingControl != null)
					(dgv.EditingControl as ComboBox).DroppedDown = true;
			}
		}
		
		void elem_dgv_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			// The grid reuses its editing controls, so the handler is removed before it is added,
			// which keeps one DropDown handler per combo box; Tag carries the grid for
			// cmb_DropDown.
			ComboBox cmb = e.Control as ComboBox;
			if (cmb != null) {
				cmb.Tag = sender as DataGridView;
			    cmb.DropDown -= new EventHandler(cmb_DropDown);
			    cmb.DropDown += new EventHandler(cmb_DropDown);
			}
		}
		
		void cmb_DropDown(object sender, EventArgs e)
		{
			ComboBox cmb = sender as ComboBox;
			
			// The width never shrinks: it is the larger of the current width and the widest item
			// text plus scroll-bar width plus 3 pixels.
			int newWidth = cmb.DropDownWidth;
			Graphics g = cmb.CreateGraphics();
			Font font = cmb.Font;
			int vertScrollBarWidth = 0;

			//Scrollbar width as element may contains too many items and so only a few items are visible AND elma may go under the list
			if (cmb.Items.Count > cmb.MaxDropDownItems)
				vertScrollBarWidth = SystemInformation.VerticalScrollBarWidth;

			//check each element and record the largest string's width
			foreach (object elma in cmb.Items)  {
				string skn1 = "";
				if (elma.GetType().Equals(typeof(ElementKategoriStruct))) {
					ElementKategoriStruct xx = (ElementKategoriStruct)elma;
					skn1 = xx.desc;
				} else {
					if (elma.GetType().Equals(typeof(string))) {
						skn1 = (string)elma;
					} else {
						// An item that is neither an ElementKategoriStruct nor a string ends the
						// method without changing the width.
						return;
					}
				}

				//SizeF so get accuate width else if int will be less than acutual
				int newItemWidth = (int)g.MeasureString(skn1, font).Width + vertScrollBarWidth + 3;

				if (newWidth < newItemWidth)
					newWidth = newItemWidth;
			}
			//Select appropiate combobox (if there are multiple) and set dropdown width
			DataGridView dgv = cmb.Tag as DataGridView;
			if (dgv != null) {
				// The width is stored on the column of the current cell.
				DataGridViewComboBoxColumn col = dgv.Columns[dgv.CurrentCell.ColumnIndex] as DataGridViewComboBoxColumn;
				if (col != null)
					col.DropDownWidth = newWidth;
			}
		}

		void elem_dgv_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			try {
				if (bndSrc.Count == 0)
					return;
				
				Bygningselement element = elem_dgv.Rows[e.RowIndex].DataBoundItem as Bygningselement;
				
				if (element == null)
					return;
				
				// Only columns whose DataPropertyName contains a dot are handled here; plain
				// columns are filled by data binding.
				string para = elem_dgv.Columns[e.ColumnIndex].DataPropertyName;
				
				if (!para.Contains("."))
					return;
				
				// "R.R12" splits into obj "R" and elem "R12", which gives index 11, the 315 Hz
				// band.
				string[] param = para.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
				string obj = param[0];
				string elem = param.Length > 1 ? param[1] : "";

				if (obj == "Rw") {
					if (elem == "Rw") {
						Støynivå s = element.lydisolering.FinnNivå("RW");
						if (s == null)
							e.Value = clsInMod.TomVerdi(999.0, 1, "N1");
						else
							e.Value = clsInMod.TomVerdi(s.verdi, 1, "N1");
					}
				} else if (obj == "R") {
					int num = Convert.ToInt32(elem.Substring(1)) - 1;
					if (element.lydisolering.spekter.Count == 0) {
						e.Value = clsInMod.TomVerdi(999.0, 1, "N1");
					} else {
						double[] sp = element.lydisolering.spekter[0].getSpekterverdier(true);
						e.Value = clsInMod.TomVerdi(sp[num], 1, "N1");
					}
				} else if (obj == "Ctr" && elem == "1003150") {
					// Ctr values are shown with no decimals (N0); Rw and the bands with one (N1).
					e.Value = clsInMod.TomVerdi(element.Ctr1003150, 0, "N0");
				} else if (obj == "Ctr" && elem == "505000") {
					e.Value = clsInMod.TomVerdi(element.Ctr505000, 0, "N0");
				}
				else if (obj == "User" && elem == "favoritt") {
					// Check boxes take their values from the element, and the cell's ReadOnly flag
					// is cleared and given RWCstyle on each format pass.
					e.Value = (bool)element.favoritt;
					elem_dgv[e.ColumnIndex, e.RowIndex].ReadOnly = false;
					e.CellStyle = RWCstyle;
				}
				else if (obj == "User" && elem == "aktiveData") {
					e.Value = (bool)element.aktiveData;
					elem_dgv[e.ColumnIndex, e.RowIndex].ReadOnly = false;
					e.CellStyle = RWCstyle;
				}
			} catch (Exception ee) {
				MessageBox.Show("Feil ved formatering av verdier:\n\n" + ee.Message, "Feil",
				                MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		
		
		void elem_dgv_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
		{
			try {
				if (bndSrc.Count == 0)
					return;
				
				Bygningselement element = elem_dgv.Rows[e.RowIndex].DataBoundItem as Bygningselement;
				
				if (element == null)
					return;
				
				string para = elem_dgv.Columns[e.ColumnIndex].DataPropertyName;
				
				if (!para.Contains("."))
					return;
				
				string[] param = para.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
				string obj = param[0];
				// Unlike formatting, this assumes a part after the dot; a column without one
				// throws and ends in the message below.
				string elem = param[1];

				if (obj == "Rw") {
					if (elem == "Rw") {
						Støynivå s = element.lydisolering.FinnNivå("RW");
						if (s != null) {
							// A missing RW level is created, as in the paste.
							s.verdi = clsInMod.ParseTomVerdi(e.Value, 1);
						} else {
							s = new Støynivå(System.Guid.NewGuid().ToByteArray(), clsInMod.ParseTomVerdi(e.Value, 1), InMod.signal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("RW"));
							element.lydisolering.nivå.Add(s);
						}
					}
				} else if (obj == "R") {
					int num = Convert.ToInt32(elem.Substring(1)) - 1;
					if (element.lydisolering.spekter.Count != 0) {
						double[] sp = element.lydisolering.spekter[0].getSpekterverdier(true);
						// Replaces one band in the first spectrum; without a spectrum, a new TERTS
						// spectrum is built from an empty one.
						sp[num] = clsInMod.ParseTomVerdi(e.Value, 1);
						element.lydisolering.spekter[0].setSpekterverdier(sp, true);
					} else {
						double[] sp = Spekter.HentTomtSpekter();
						sp[num] = clsInMod.ParseTomVerdi(e.Value, 1);
						Innemodul.Spekter sp1 = new Innemodul.Spekter(Guid.NewGuid().ToByteArray(), enSpektertype.TERTS);
						sp1.setSpekterverdier(sp, true);
						element.lydisolering.spekter.Add(sp1);
					}
				} else if (obj == "Ctr" && elem == "1003150") {
					element.Ctr1003150 = clsInMod.ParseTomVerdi(e.Value, 0);
				} else if (obj == "Ctr" && elem == "505000") {
					element.Ctr505000 = clsInMod.ParseTomVerdi(e.Value, 0);
				}
				else if (obj == "User" && elem == "favoritt") {
					// The cast requires the cell value to already be a bool.
					element.favoritt = (bool)e.Value;
				} else if (obj == "User" && elem == "aktiveData") {
					element.aktiveData = (bool)e.Value;
				}
			} catch (Exception ee) {
				MessageBox.Show("Feil ved koding av verdier:\n\n" + ee.Message, "Feil",
				                MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		
		private void bindingNavigatorAddNewItem_Click(object sender, EventArgs e)
		{
			Bygningselement elem = new Bygningselement(Guid.NewGuid().ToByteArray(), "00.00");
			// A new element is active, carries the user's name as opprinnelse, and gets the next
			// numeric ID.
			elem.aktiveData = true;			
			elem.opprinnelse = InMod.signal.InModKonfig.oppsett.bruker.navn;
			elem.dato = DateTime.Now;
			elem.konstruksjonsId = FinnNesteID().ToString();
			// Add returns the new row's index, so OppdaterDGV styles only that row; MoveLast then
			// selects it, which triggers PositionChanged.
			int rownum = bndSrc.Add(elem);
			OppdaterDGV(rownum);
			bndSrc.MoveLast();
		}
		
		private void copyToolStripButton_Click(object sender, EventArgs e)
		{
			// Commits a pending cell edit so the copy includes it.
			elem_dgv.EndEdit();
			
			if (bndSrc.Current == null)
				return;
			
			Bygningselement orig = bndSrc.Current as Bygningselement;
			Bygningselement elem = orig.CopyNew();
			elem.aktiveData = true;
			// A copy of a Byggforsk row gets opprinnelse "Kopi av Byggforsk", which does not start
			// with BYGGFORSK, so the copy is editable.
			elem.opprinnelse = "Kopi av " + orig.opprinnelse;
			elem.konstruksjonsId = FinnNesteID().ToString();
			int rownum = bndSrc.Add(elem);
			OppdaterDGV(rownum);
			bndSrc.MoveLast();
		}
		
		private int FinnNesteID() //ALTSÅ ROLL OVER METODA!!
		{
			// Returns the highest numeric ID plus one, with a floor of 999: IDs "1003", "12.1" and
			// "A7" give 1004, and a list with no numeric IDs, or a detached list, gives 1000.
			int maxnum = 999;
			if (bndSrc.DataSource == null)
				return  maxnum + 1;
			int x;
			foreach (Bygningselement spek in bndSrc) {
				if (int.TryParse(spek.konstruksjonsId, out x)) {
					if (x > maxnum)
						maxnum = x;
				}
			}
			return maxnum + 1;
		}
		
		private bool ValidateID(int rowno, string ID)
		{
			// IDs are compared trimmed and case-insensitively, skipping the row being checked: "
			// ab1" clashes with "AB1" in another row.
			string cid = ID.Trim().ToUpper();
			
			// A detached list makes every ID invalid.
			if (bndSrc.DataSource == null)
				return false;
			
			for (int rno=0; rno<bndSrc.Count; rno++)
			{
				if (rno != rowno && ((Bygningselement)bndSrc[rno]).konstruksjonsId.Trim().ToUpper() == cid)
					return false;
			}
			
			return true;
		}
		
		void elem_dgv_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// Only the konstruksjonsID column is checked, found by column Name.
			if (!elem_dgv.Columns[e.ColumnIndex].Name.Equals("konstruksjonsID"))
				return;
				
			if (!DontValidate) {
				// Kolonnen er konstruksjonsID og det skal valideres
				if (!ValidateID(e.RowIndex, e.FormattedValue.ToString())) {
					elem_dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = "KonstruksjonsID må være unik";
					// Cancel keeps focus in the cell and shows the error text; CellEndEdit clears
					// the text once the edit is accepted.
					e.Cancel = true;
				}
			}
		}

		void elem_dgv_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// Mono never raises CellParsing: it keeps the committed text in the cell, which is
			// handed to the parsing handler here once and then cleared.
			DataGridViewCell celle = elem_dgv[e.ColumnIndex, e.RowIndex];
			if (Type.GetType("Mono.Runtime") != null && celle.Value != null && elem_dgv.Columns[e.ColumnIndex].DataPropertyName.Contains("."))
			{
				elem_dgv_CellParsing(sender, new DataGridViewCellParsingEventArgs(e.RowIndex, e.ColumnIndex, celle.Value, typeof(object), celle.InheritedStyle));
				celle.Value = null;
			}
			// Clears any error text that CellValidating set on this cell.
			elem_dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = String.Empty;
		}
		
		void elem_dgv_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Shows the name of the column and the exception message.
			string feilkolonne = (sender as DataGridView).Columns[e.ColumnIndex].Name;
			
			MessageBox.Show("Datafeil, kolonne '" + feilkolonne + "':\n\n" + e.Exception.Message, "Feil",
			                MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void EnableControls(bool enable)
		{
			elem_dgv.Enabled = enable;
			bndNav.Enabled = enable;
			
			// Disabling also detaches the list and clears the grid and side panels while IO runs.
			if (!enable) {
				// DataSource is set to null before Clear, so Clear empties only the BindingSource
				// and not the model's list.
				bndSrc.DataSource = null;
				bndSrc.Clear();
				elem_dgv.Rows.Clear();
				
				EndretValgtKonstruk(null, null);
			} else {
				// Reattaches InMod.konstruksjoner, which import may have changed, and restyles
				// every row.
				bndSrc.DataSource = InMod.konstruksjoner;
				
				OppdaterDGV(-1);
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				// Mono's BindingSource.Dispose leaves it on the model's list: a closed editor's
				// grid would still take (and break off) the list's changes meant for the open one.
				bndSrc.DataSource = null;
				// Also disposes bndSrc, bndNav and tmrCheck, which InitializeComponent created
				// with this container.
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
