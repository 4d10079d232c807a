/*
 * Shows the buildings in a grid bound to `bindingSource`, with summary columns whose values depend
 * on the situation and source picked in the two toolbar combo boxes. The constructor builds the
 * grid, including a building-type combo column, a hidden municipality tree and tinted column
 * styles, and enables toolbar items by the configured data width. `Load` binds the combo boxes and
 * subscribes to `ListChanged`. `ApplySettings` then restores saved column widths, order and
 * visibility. Selection changes, list changes, `RefreshViews` and `EndretRefLinkMetode` all go
 * through `dgv_EndretValgtBygning`, which hands the current building to whichever of the four
 * detail windows on `InMod` is open. Those window references are shared state: the toolbar toggles
 * set them, the windows' `FormClosed` handlers clear them, and `FormClosing` records and closes
 * them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using GeoUtils;
using System.Linq;
using Microsoft.VisualBasic;
using CommonUtils;

namespace Innemodul
{
	/// <summary>
	/// Hovedvinduet med støybidragstabellen for Innemodulen
	/// </summary>
	public partial class frmByggTabell : Form
	{
		/// <summary>
		/// Used as the module name when a report parameter failure is queued on the error queue in
		/// `rapportToolStripMenuItem_Click`.
		/// </summary>
		private static string ModName = "frmByggTabell";
		/// <summary>
		/// Peker til signalklassen
		/// </summary>
		private clsSignal InModSignal;
		/// <summary>
		/// Peker til det primare datadatabases objekt
		/// </summary>
		private clsInMod InMod;
		/// <summary>
		/// Peker til det nåværende situasjonsobjektet
		/// </summary>
		public Situasjon currSituasjon;
		/// <summary>
		/// Peker til det situasjonen objektet som ble overført ved starten
		/// </summary>
		private Situasjon origSit;
		/// <summary>
		/// Peker til det nåværende kildeobjektet
		/// </summary>
		public Kilde currKilde;
		/// <summary>
		/// Peker til det kildene objektet som ble overført ved starten
		/// </summary>
		private Kilde origKld;
		/// <summary>
		/// Stilsett for redigerbare felt
		/// </summary>
		private DataGridViewCellStyle RWstyle;
		/// <summary>
		/// Stilsett for redigerbare og verdikompletterte felt
		/// </summary>
		private DataGridViewCellStyle RWCstyle;
		/// <summary>
		/// Stilsett for sittuasjonsavhengige felter
		/// </summary>
		private DataGridViewCellStyle Sitstyle;
		/// <summary>
		/// Stilsett for situasjonsavhengige støyfelter
		/// </summary>
		private DataGridViewCellStyle SPIstyle;
		/// <summary>
		/// Stilsett for situasjonsavhengige utestøyfelter
		/// </summary>
		private DataGridViewCellStyle Utestyle;
		/// <summary>
		/// Stilsett for situasjonsavhengige innestøyfelter
		/// </summary>
		private DataGridViewCellStyle Innestyle;

        /// <summary>
        /// Assigned in the constructor to wrap `EndretRefLinkMetode`, before the form is passed to
        /// `clsRefLink.Initiate`.
        /// </summary>
        public EndretRefLink_delegat EndretRefLink;

		/// <summary>
		/// Oppdaterer identene til bygningene som er endret, og visningen dersom den valgte bygningen er blant dem
		/// </summary>
		/// <param name="byggSomErEndret">Bygningsnumrene til de endrede bygningene</param>
		public void EndretRefLinkMetode(long[] byggSomErEndret)
		{
			// A null or empty array ends the call before any building is visited.
			if (byggSomErEndret == null || byggSomErEndret.Length == 0)
				return;

			// Holds each building's previous `_isUpdating` value, so the `finally` block restores
			// it even when `UpdateIdents` throws.
			bool wasUpdating;
			// Every building whose number appears in the array is updated; `Array.IndexOf` is a
			// linear search, so the work grows with buildings times changed numbers.
			foreach (Bygning bygg in InMod.bygninger)
			{
				if (Array.IndexOf(byggSomErEndret, bygg.bygningsnummer) < 0)
					continue;

				wasUpdating = bygg._isUpdating;
				try
				{
					// The flag stays true only for the duration of `UpdateIdents` and is then put
					// back to what it was.
					bygg._isUpdating = true;
					bygg.UpdateIdents();
				}
				finally
				{
					bygg._isUpdating = wasUpdating;
				}

				// The open detail windows are refreshed only when the changed building is the
				// grid's current item and `CheckIOLock()` returns false.
				if (!InMod.CheckIOLock() && bindingSource.Current != null && ((Bygning)bindingSource.Current).bygningsnummer == bygg.bygningsnummer)
					dgv_EndretValgtBygning(null, null);
			}
		}

		#region Generell DGV funksjonalitet
		/// <summary>
		/// Konstruktør som initierer peker til databaser og henter datagrunnlagene ut i BindData
		/// </summary>
		/// <param name="RefSignal">Signalklassen</param>
		/// <param name="InMod_">Databaseklassen</param>
		/// <param name="StartSit">Situasjonsklassen som settes i visningen</param>
		/// <param name="StartKld">Kildeklassen som settes i visningen</param>
		public frmByggTabell(clsSignal RefSignal, clsInMod InMod_, Situasjon StartSit, Kilde StartKld)
		{
			// Must run first, because everything below reads or replaces controls and columns
			// created by the designer code.
			InitializeComponent();
            EndretRefLink = new EndretRefLink_delegat(EndretRefLinkMetode);
            clsRefLink.Initiate(RefSignal, this);

			origSit = StartSit;
			origKld = StartKld;

			// The second style from the shared helper is discarded; `RWstyle` goes to the combo
			// column and `RWCstyle` to the delete checkbox column.
			InModStatic.SetCommonGridViewStyle(dataGridView, out RWstyle, out _, out RWCstyle);
			// Shows each entry's `desc` but reads and writes its `val` into `bygningstype`.
			// `dgv_DataError` finds this column by the name `byggtyp`, so the name must stay in
			// step with it.
			DataGridViewComboBoxColumn cmbCol = new DataGridViewComboBoxColumn();
			cmbCol.HeaderText = "Byggtyp";
			cmbCol.Name = "byggtyp";
			cmbCol.DataSource = Bygning.byggtypeliste;
			cmbCol.DataPropertyName = "bygningstype";
			cmbCol.DisplayMember = "desc";
			cmbCol.ValueMember = "val";
			cmbCol.DefaultCellStyle = RWstyle;
			cmbCol.FlatStyle = FlatStyle.Popup;
			// Index 5 is the designer's `bygningstype` text column, the sixth in its column list.
			// Reordering the designer columns would make this replace a different column, though
			// the column count stays the same.
			dataGridView.Columns.RemoveAt(5);
			dataGridView.Columns.Insert(5, cmbCol);

			// Each style lowers one or two colour channels to 225 for a light tint. For example,
			// `Sitstyle` gets (225,255,255), a pale cyan, and `Utestyle` gets (255,225,225), a
			// pale red.
			int val = 225;
			Sitstyle = new DataGridViewCellStyle();
			Sitstyle.ForeColor = SystemColors.WindowText;
			Sitstyle.BackColor = Color.FromArgb(val, 255, 255);
			Sitstyle.SelectionBackColor = SystemColors.Highlight;
			Sitstyle.SelectionForeColor = SystemColors.HighlightText;
			SPIstyle = new DataGridViewCellStyle();
			SPIstyle.ForeColor = SystemColors.WindowText;
			SPIstyle.BackColor = Color.FromArgb(val, 255, val);
			SPIstyle.SelectionBackColor = SystemColors.Highlight;
			SPIstyle.SelectionForeColor = SystemColors.HighlightText;
			Utestyle = new DataGridViewCellStyle();
			Utestyle.ForeColor = SystemColors.WindowText;
			Utestyle.BackColor = Color.FromArgb(255, val, val);
			Utestyle.SelectionBackColor = SystemColors.Highlight;
			Utestyle.SelectionForeColor = SystemColors.HighlightText;
			Innestyle = new DataGridViewCellStyle();
			Innestyle.ForeColor = SystemColors.WindowText;
			Innestyle.BackColor = Color.FromArgb(val, val, 255);
			Innestyle.SelectionBackColor = SystemColors.Highlight;
			Innestyle.SelectionForeColor = SystemColors.HighlightText;
			// Groups the read-only summary columns by colour: situation totals, noise index
			// values, outdoor levels and indoor levels.
			dataGridView.Columns["harTiltak"].DefaultCellStyle = Sitstyle;
			dataGridView.Columns["sumKostnader"].DefaultCellStyle = Sitstyle;
			dataGridView.Columns["SPI"].DefaultCellStyle = SPIstyle;
			dataGridView.Columns["PSP"].DefaultCellStyle = SPIstyle;
			dataGridView.Columns["RepR"].DefaultCellStyle = SPIstyle;
			dataGridView.Columns["stilleSide"].DefaultCellStyle = SPIstyle;
			dataGridView.Columns["LdenUte"].DefaultCellStyle = Utestyle;
			dataGridView.Columns["LeqUte"].DefaultCellStyle = Utestyle;
			dataGridView.Columns["LmaxUte"].DefaultCellStyle = Utestyle;
			dataGridView.Columns["L5Aute"].DefaultCellStyle = Utestyle;
			dataGridView.Columns["LeqInne"].DefaultCellStyle = Innestyle;
			dataGridView.Columns["LmaxInne"].DefaultCellStyle = Innestyle;
			dataGridView.Columns["NA45Inne"].DefaultCellStyle = Innestyle;
			dataGridView.Columns["toBeDeleted"].DefaultCellStyle = RWCstyle;


			#region Legger til treeview for kommune-kolonnen
			//Definerer treeview
			TreeView tview = new TreeView();
			// The tree is kept in the kommune column's `Tag`, where `dgv_CellClick` and
			// `dgv_CellLeave` find it again.
			dataGridView.Columns["kommune"].Tag = tview;
			// Making the grid its parent lets the tree float over the cells, and
			// `tview_AfterSelect` reaches the grid through `Parent`.
			tview.Parent = dataGridView;

			//Setjer størrelse og posisjon, og gøymer viewet
			Rectangle kmRect = dataGridView.GetColumnDisplayRectangle(dataGridView.Columns["kommune"].Index, false);
			// This is only the starting place; `dgv_CellClick` recomputes it, because the column
			// can be scrolled or resized later.
			tview.Location = new Point(kmRect.Left, kmRect.Top);
			// A temporary width of two columns, replaced by the measured width at 1235.
			tview.Size = new Size(2 * (kmRect.Right - kmRect.Left), kmRect.Bottom - kmRect.Top);
			// Keeps the selected municipality highlighted after the tree loses focus.
			tview.HideSelection = false;
			string knr, fnr;
			// Builds county nodes keyed by a two-digit county number, with municipality nodes
			// under them keyed by a four-digit number. For example, county 3 gets key "03", and
			// municipality 301 gets key "0301" and text "0301-" followed by its name.
			foreach (KommuneStruct kr in Bygning.kommuneliste)
			{
				knr = kr.val.ToString("0000");
				fnr = kr.fylkeNr.ToString("00");
				// A county node is created by the first municipality of that county and reused by
				// key for the rest. Its "F" tag makes `tview_AfterSelect` ignore it.
				if (!tview.Nodes.ContainsKey(fnr))
					tview.Nodes.Add(fnr, kr.fylke).Tag = "F";
				// The "K" tag marks a selectable municipality; its key is later parsed back to the
				// integer written into the cell.
				tview.Nodes[fnr].Nodes.Add(knr, knr + "-" + kr.desc).Tag = "K";
			}
			// The tree is collapsed again at 1236 after measuring, and `dgv_CellClick` collapses
			// it each time it is shown.
			tview.ExpandAll();

			//Setjer større av bredda på treview og største element
			Graphics g = tview.CreateGraphics();
			Font f_font = tview.Font;
			int maxw = 0, width = 0;
			// With `width` still 0, the test below only seeds `maxw` with the scrollbar width.
			int scrollerWidth = SystemInformation.VerticalScrollBarWidth;
			if (width + scrollerWidth > maxw)
				maxw = width + scrollerWidth;
			foreach (TreeNode fl in tview.Nodes)
				foreach (TreeNode km in fl.Nodes)
				{
					string str = km.Text;
					// Each municipality's width is its text plus the scrollbar plus 30 px, and the
					// widest wins. For example, 120 px of text with a 17 px bar gives 167. County
					// names are not measured.
					width = (int)g.MeasureString(str, f_font).Width + scrollerWidth + 30;
					if (width > maxw)
						maxw = width;
				}
			tview.Width = maxw;
			tview.CollapseAll();
			// Stays hidden until a kommune cell is clicked.
			tview.Hide();
			#endregion

			//Kopierer databasene
			InModSignal = RefSignal;
			InMod = InMod_;

			// `Liste` disables graphics, outdoor noise, use units, the use-unit list report and
			// the SSB report. `Støy` enables everything but graphics. `Full` and any other value
			// enable every item.
			switch (InModSignal.InModKonfig.konfig.databredde)
			{
				case enDatabredde.Liste:
					toolStripbtnGrafikk.Enabled = false;
					toolStripbtnUteStoy.Enabled = false;
					toolStripbtnBruksRom.Enabled = false;
					toolStripbtnBygnDetalj.Enabled = true;
					toolStrip_rapportDropDownButton.Enabled = true;
					listerapportBruksenhetToolStripMenuItem.Enabled = false;
					SSBrapporttoolStripMenuItem.Enabled = false;
					break;
				case enDatabredde.Støy:
					toolStripbtnGrafikk.Enabled = false;
					toolStripbtnUteStoy.Enabled = true;
					toolStripbtnBruksRom.Enabled = true;
					toolStripbtnBygnDetalj.Enabled = true;
					toolStrip_rapportDropDownButton.Enabled = true;
					listerapportBruksenhetToolStripMenuItem.Enabled = true;
					SSBrapporttoolStripMenuItem.Enabled = true;
					break;
				case enDatabredde.Full:
				default:
					toolStripbtnGrafikk.Enabled = true;
					toolStripbtnUteStoy.Enabled = true;
					toolStripbtnBruksRom.Enabled = true;
					toolStripbtnBygnDetalj.Enabled = true;
					toolStrip_rapportDropDownButton.Enabled = true;
					listerapportBruksenhetToolStripMenuItem.Enabled = true;
					SSBrapporttoolStripMenuItem.Enabled = true;
					break;
			}
		}

		/// <summary>
		/// Laster inn combobox'ene og setter rett situasjon og kilde
		/// </summary>
		/// <param name="sender">Skjemaet</param>
		/// <param name="e">EventArgs</param>
		private void frmByggTabell_Load(object sender, EventArgs e)
		{
			//Henter ut foretrukken combobox presentasjon
			ComboBox cbs = toolStrip_situasjonComboBox.Control as ComboBox;
			// The underlying `ComboBox` controls are used so `DataSource` and `DisplayMember` can
			// be set, which the tool strip wrappers do not offer here.
			ComboBox ckl = toolStrip_kildeComboBox.Control as ComboBox;
			// The combo boxes are bound before the preselection is applied. Setting SelectedItem
			// raises SelectedIndexChanged, and that event fills currSituasjon and currKilde. The
			// preselection is found by name: a fetch from the database replaces the configuration.
			cbs.DataSource = InModSignal.InModKonfig.konfig.situasjoner;
			cbs.DisplayMember = "navn";
			// Without a start situation, whatever selection the binding produced is left as it is.
			if (origSit != null)
				cbs.SelectedItem = InModSignal.InModKonfig.konfig.FinnSituasjon(origSit.navn);
			ckl.DataSource = InModSignal.InModKonfig.konfig.kilder;
			ckl.DisplayMember = "navn";
			if (origKld != null)
				ckl.SelectedItem = InModSignal.InModKonfig.konfig.FinnKilde(origKld.navn);

			// Removed again in `FormClosing`, so the handler is only attached while the form is
			// open.
			bindingSource.ListChanged += new ListChangedEventHandler(bindingSource_ListChanged);

			// The designer already hides this item; it is hidden once more here.
			gPROGvedleggToolStripMenuItem.Visible = false;

			// Selects `currSituasjon` and `currKilde` in the combo boxes again and restores the
			// saved column layout.
			ApplySettings();
		}

		/// <summary>
		/// Lagrer ned hva som sist var valgt
		/// </summary>
		/// <param name="sender">Skjemaet</param>
		/// <param name="e">FormClosingEventArgs</param>
		private void frmByggTabell_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Stores the shown situation and source on `InMod`, so they can be used as the start
			// selection later.
			InMod.CurrSit = currSituasjon;
			InMod.CurrKld = currKilde;
			// Must run before the windows are closed below, because it reads their active indexes
			// and whether each one is open.
			GetLastWindows();

			// Widths and display positions are stored per column index; `ApplySettings` reads them
			// back only if their count still equals the column count.
			List<int> bredder = new List<int>(dataGridView.Columns.Count);
			List<int> sorteringer = new List<int>(dataGridView.Columns.Count);
			for (int i = 0; i < dataGridView.Columns.Count; i++)
			{
				bredder.Add(dataGridView.Columns[i].Width);
				sorteringer.Add(dataGridView.Columns[i].DisplayIndex);
			}
			InModSignal.InModKonfig.oppsett.AddSetting("main", "bredder", bredder);
			InModSignal.InModKonfig.oppsett.AddSetting("main", "sortering", sorteringer);
			// Unsubscribing with a fresh delegate works because delegates compare equal by target
			// and method.
			bindingSource.ListChanged -= new ListChangedEventHandler(bindingSource_ListChanged);
			// Each open detail window is closed and its shared reference cleared, so no window
			// outlives the table it follows.
			if (InMod.ByggBruksRom is not null)
			{
				InMod.ByggBruksRom.Close();
				InMod.ByggBruksRom = null;
			}
			if (InMod.ByggDetaljer is not null)
			{
				InMod.ByggDetaljer.Close();
				InMod.ByggDetaljer = null;
			}
			if (InMod.ByggGrafikk is not null)
			{
				InMod.ByggGrafikk.Close();
				InMod.ByggGrafikk = null;
			}
			if (InMod.ByggUteStoy is not null)
			{
				InMod.ByggUteStoy.Close();
				InMod.ByggUteStoy = null;
			}
		}

		/// <summary>
		/// Setter opp igjen tidligere aktive vinduer
		/// </summary>
		public void SetLastWindows()
		{
			// An empty dictionary means nothing was stored; otherwise all ten keys written by
			// `GetLastWindows` are expected to be present.
			Dictionary<String, int> lastWindows = InMod.LastWindows;
			if (lastWindows.Count == 0)
				return;

			int byggnr = lastWindows["byggnr"];
			int visbygg = lastWindows["visbygg"];

			int visgraf = lastWindows["visgraf"];
			int idxgraf = lastWindows["idxgraf"];

			int visute = lastWindows["visute"];
			int idxute = lastWindows["idxute"];

			int visbruk = lastWindows["visbruk"];
			int idxbruk = lastWindows["idxbruk"];
			int idxrom = lastWindows["idxrom"];
			int visrom = lastWindows["visrom"];

			bool found = false;
			// `int.MinValue` marks "no current building". The rows are scanned in order and the
			// first one with a matching number becomes current.
			if (byggnr != int.MinValue && dataGridView.Rows.Count > 0)
				foreach (DataGridViewRow row in dataGridView.Rows)
					if ((int)(long)row.Cells["bygningsnummer"].Value == byggnr)
					{
						found = true;
						dataGridView.CurrentCell = dataGridView[0, row.Index];
						break;
					}
			// If the stored building is gone, none of the windows are reopened.
			if (!found)
				return;

			// Each window is reopened only if it was flagged open and is not already open. The
			// click handlers toggle, so calling one on an open window would close it.
			if (visbygg != 0 && InMod.ByggDetaljer is null)
				bygningsdetaljer_Click(null, null);

			if (visgraf != 0 && InMod.ByggGrafikk is null)
			{
				Grafikk_Click(null, null);
				// The active index is applied after the window exists, because `Grafikk_Click` is
				// what creates it.
				InMod.ByggGrafikk.SettAktiv(idxgraf);
			}

			if (visute != 0 && InMod.ByggUteStoy is null)
			{
				UtendorsStoy_Click(null, null);
				InMod.ByggUteStoy.SettAktiv(idxute);
			}

			if (visbruk != 0 && InMod.ByggBruksRom is null)
			{
				BruksRom_Click(null, null);
				// Restores the use unit index, the room index and the room view flag together, as
				// `HentAktivIndeks` returned them.
				InMod.ByggBruksRom.SettAktiv(idxbruk, idxrom, visrom);
			}
		}
		/// <summary>
		/// Henter ut aktive vinduer til lagring
		/// </summary>
		private void GetLastWindows()
		{
			// Stays `int.MinValue` when the list is empty or has no current item, which makes
			// `SetLastWindows` skip reopening.
			int byggnr = int.MinValue;
			if (bindingSource.Count > 0 && bindingSource.Current is not null)
				byggnr = (int)((Bygning)bindingSource.Current).bygningsnummer;

			// Each window is stored as an open flag (1 or 0) plus its active index, with -1 when
			// closed. For example, closed graphics gives `visgraf` 0 and `idxgraf` -1.
			int visbygg = InMod.ByggDetaljer is not null ? 1 : 0;

			int visgraf, idxgraf;
			if (InMod.ByggGrafikk is not null)
			{
				visgraf = 1;
				idxgraf = InMod.ByggGrafikk.HentAktivIndeks();
			}
			else
			{
				visgraf = 0;
				idxgraf = -1;
			}

			int visute, idxute;
			if (InMod.ByggUteStoy is not null)
			{
				visute = 1;
				idxute = InMod.ByggUteStoy.HentAktivIndeks();
			}
			else
			{
				visute = 0;
				idxute = -1;
			}

			int visbruk, idxbruk, idxrom, visrom;
			if (InMod.ByggBruksRom is not null)
			{
				visbruk = 1;
				InMod.ByggBruksRom.HentAktivIndeks(out idxbruk, out idxrom, out visrom);
			}
			else
			{
				visbruk = 0;
				idxbruk = -1;
				idxrom = -1;
				visrom = 0;
			}

			// A new dictionary replaces the old one, so closed windows do not keep stale entries.
			Dictionary<String, int> lastWindows = new Dictionary<string, int>();
			lastWindows.Add("byggnr", byggnr);
			lastWindows.Add("visbygg", visbygg);
			lastWindows.Add("visgraf", visgraf);
			lastWindows.Add("idxgraf", idxgraf);
			lastWindows.Add("visute", visute);
			lastWindows.Add("idxute", idxute);
			lastWindows.Add("visbruk", visbruk);
			lastWindows.Add("idxbruk", idxbruk);
			lastWindows.Add("idxrom", idxrom);
			lastWindows.Add("visrom", visrom);
			InMod.LastWindows = lastWindows;
		}

		/// <summary>
		/// Called from `Load` and from outside through the public method; it both re-selects the
		/// combo items and restores the column layout.
		/// </summary>
		public void ApplySettings()
		{
			Oppsett oppsett = InModSignal.InModKonfig.oppsett;
			int numCols = dataGridView.Columns.Count;
			// Null values leave the current combo selection untouched.
			if (currSituasjon != null)
				toolStrip_situasjonComboBox.SelectedItem = currSituasjon;
			if (currKilde != null)
				toolStrip_kildeComboBox.SelectedItem = currKilde;

			//Viser lagret oppsett for tabellen
			List<int> bredder = oppsett.GetSetting("main", "bredder", new List<int>() { 65, 73, 60, 30, 30, 60, 30, 90, 95, 90, 80, 90, 75, 45, 45, 40, 45, 35, 35, 45, 50, 50, 50, 50, 50, 50, 50, 60, 110, 80 }) as List<int>;
			// Stored widths are applied only when their count equals the column count; otherwise
			// the designer widths stay.
			if (bredder != null && bredder.Count == numCols)
				for (int i = 0; i < bredder.Count; i++)
					dataGridView.Columns[i].Width = bredder[i];

			// The fallback ordering 0, 1, 2, and so on keeps the designer order. Display indexes
			// are assigned column by column in index order.
			List<int> sorteringer = oppsett.GetSetting("main", "sortering", Enumerable.Range(0, numCols).ToList()) as List<int>;
			if (sorteringer != null && sorteringer.Count == numCols)
				for (int i = 0; i < sorteringer.Count; i++)
					dataGridView.Columns[i].DisplayIndex = sorteringer[i];

			// Keys are column `Name` values, not `DataPropertyName` values; the building-type
			// column, for example, is keyed as "byggtyp".
			Dictionary<String, bool> defaultSynlighet = new Dictionary<string, bool>(numCols);
			foreach (DataGridViewColumn column in dataGridView.Columns)
				defaultSynlighet.Add(column.Name, true);

			Dictionary<String, bool> synlighet = oppsett.GetSetting("main", "synlighet", defaultSynlighet) as Dictionary<String, bool>;
			// Nothing else stores the set, which the main window's Vis ▸ Kolonner lists and toggles
			if (synlighet == defaultSynlighet)
				oppsett.AddSetting("main", "synlighet", synlighet);
			// Applied only when the stored map has one entry per column; each key is looked up as
			// a column name.
			if (synlighet != null && synlighet.Count == numCols)
				foreach (KeyValuePair<String, bool> pair in synlighet)
					dataGridView.Columns[pair.Key].Visible = pair.Value;
		}

		/// <summary>
		/// Metode som kalles når endringer i databasene detekteres
		/// </summary>
		public void RefreshViews()
		{
			// Repainting makes `dgv_CellFormatting` recompute the summary columns, and the second
			// call pushes the current building to the open windows.
			dataGridView.Refresh();
			dgv_EndretValgtBygning(null, null);
		}

		/// <summary>
		/// Hendelsesfunksjon når ny linje skal legges til
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">EventArgs</param>
		private void bindingNavigatorAddNewItem_Click(object sender, EventArgs e)
		{
			// Loops until a parseable number not already in the list is given. Text that does not
			// parse re-prompts with that text as the default, and an empty reply from the input
			// box ends without adding anything.
			bool created = false;
			string bnrStr = "Gi inn bygningsnummeret";
			long bnr = 0;
			while (!created)
			{
				//Henter ny inn bygningsnummer
				bnrStr = Interaction.InputBox("Bygningsnummer:", "Input til ny bygning", bnrStr, (int)(Parent.Parent.Left + 0.5 * Width - 150), (int)(Parent.Parent.Top + 0.5 * Height - 50));

				//Avbrutt
				if (bnrStr.Length == 0)
					return;

				//Kunne oversette til tall
				if (long.TryParse(bnrStr, out bnr))
				{
					//Bygningsnummer finnes antakelig allerede
					if (bindingSource.Find("bygningsnummer", bnr.ToString()) != -1)
						MessageBox.Show("Bygningsnummeret eksisterer allerede", "Legg til bygning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					else
						created = true;
				}
			}
			try
			{
				// The new building gets the configuration and the user from settings, then the
				// chosen number. Adding it to `bindingSource` raises `ListChanged`, which repaints
				// and updates the windows.
				Bygning b = new Bygning(InModSignal.InModKonfig.konfig, InModSignal.InModKonfig.oppsett.bruker);
				b.bygningsnummer = bnr;
				bindingSource.Add(b);
			}
			catch (Exception ex)
			{
				// Any failure while creating or adding the building is shown to the user, and
				// nothing is added.
				MessageBox.Show("Feil ved oppretting av bygning:\n\n" + ex.Message, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Metode som håndterer endring av innholdet i bindingsource og dermed oppdaterer visninger
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">ListChangedEventArgs</param>
		private void bindingSource_ListChanged(object sender, ListChangedEventArgs e)
		{
			// Runs for every add, remove or item change in the bound list.
			dataGridView.Refresh();
			dgv_EndretValgtBygning(null, null);		//Må oppdateres når kun bindingsource er oppdatert!
		}

		/// <summary>
		/// Håndterer situasjons- og kildebyttet i menyene
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">EventArgs</param>
		private void toolStrip_ComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Both toolbar combos share this handler and are told apart by control name.
			ToolStripComboBox cmb = (ToolStripComboBox)sender;

			if (cmb.Name.Equals("toolStrip_situasjonComboBox"))
			{
				// A situation change is forwarded by index to the detail and outdoor noise
				// windows, each followed by its own refresh sequence.
				currSituasjon = (Situasjon)cmb.SelectedItem;
				if (InMod.ByggDetaljer is not null)
				{
					InMod.ByggDetaljer.valgtSituasjon = cmb.SelectedIndex;
					InMod.ByggDetaljer.OppdaterSituasjon();
					InMod.ByggDetaljer.OppdaterFelter(clsInMod.UseReducedSpectrum);
				}
				if (InMod.ByggUteStoy is not null)
				{
					InMod.ByggUteStoy.valgtSituasjon = cmb.SelectedIndex;
					InMod.ByggUteStoy.OppdaterSituasjon();
					InMod.ByggUteStoy.OppdaterUteStoy(true, true);
					InMod.ByggUteStoy.OppdaterKildeparametere(-1);
					InMod.ByggUteStoy.OppdaterGraf(-1);
					InMod.ByggUteStoy.OppdaterMelding(-1);
				}
			}
			else if (cmb.Name.Equals("toolStrip_kildeComboBox"))
			{
				// A source change only sets the outdoor window's source index; none of its refresh
				// methods are called here.
				currKilde = (Kilde)cmb.SelectedItem;
				if (InMod.ByggUteStoy is not null)
					InMod.ByggUteStoy.valgtKilde = cmb.SelectedIndex;
			}

			// Repaints the grid so the summary columns are recomputed for the new situation and
			// source pair.
			dataGridView.Refresh();
		}

		/// <summary>
		/// Callback metode som setter kombokasen til valgt verdi
		/// </summary>
		/// <param name="sit">Verdien som skal settes</param>
		/// <param name="cmbidx">Kan sette indeks istedenfor objekt</param>
		public void SettSituasjon(Situasjon sit, int cmbidx)
		{
			// Given to the detail windows as their `SettSituasjon` callback. Setting the item
			// raises `toolStrip_ComboBox_SelectedIndexChanged`, which forwards the change back to
			// them.
			toolStrip_situasjonComboBox.SelectedItem = sit;
		}

		/// <summary>
		/// Callback metode som setter kombokasen til valgt verdi
		/// </summary>
		/// <param name="kld">Verdien som skal settes</param>
		/// <param name="cmbidx">Kan sette indeks istedenfor objekt</param>
		public void SettKilde(Kilde kld, int cmbidx)
		{
			// Like `SettSituasjon`, the item is set and the combo's change handler does the rest.
			toolStrip_kildeComboBox.SelectedItem = kld;
		}

		/// <summary>
		/// Håndterer inntasting som skif med slett og klipp og lim, og refreshe visninger om nødvendig
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">KeyEventArgs</param>
		private void dgv_KeyUp(object sender, KeyEventArgs e)
		{
			// Handled on key release, after the grid has processed the key itself.
			DataGridView dgv = sender as DataGridView;
			if (dgv == null)
				return;

			// Ctrl/Shift+Delete, Ctrl+C and Ctrl+Insert copy. Shift+Insert and Ctrl+V paste.
			if ((e.Control && e.KeyCode == Keys.Delete) || (e.Shift && e.KeyCode == Keys.Delete) || (e.Control && e.KeyCode == Keys.C) || (e.Control && !e.Shift && e.KeyCode == Keys.Insert))
				CU.CopyDGV2Clipboard(dgv);
			// Pasting goes through `PasteClipboard2DGV`, which writes only to a fixed set of
			// editable columns.
			if ((e.Shift && e.KeyCode == Keys.Insert) || (e.Control && e.KeyCode == Keys.V))
				PasteClipboard2DGV(dgv);
		}
		/// <summary>
		/// Sporer bruken av tastatur opp mot CurrentCell endring
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">EventArgs</param>
		private bool LastWasClick = true;
		/// <summary>
		/// `dgv_DirtyStateChanged` reads `LastWasClick`: a changed combo cell is committed
		/// immediately only when the last input was a mouse click, so changing a combo from the
		/// keyboard does not commit on each step.
		/// </summary>
		private void dgv_Click(object sender, EventArgs e)
		{
			LastWasClick = true;
		}
		private void dgv_KeyDown(object sender, KeyEventArgs e)
		{
			LastWasClick = false;
		}

		/// <summary>
		/// Skjuler kommunetre når feltet skiftes
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">EvenArgs</param>
		private void dgv_CellLeave(object sender, DataGridViewCellEventArgs e)
		{
			// Hides the municipality tree as soon as focus leaves a kommune cell.
			DataGridView dgv = (DataGridView)sender;
			if (dgv.Columns[e.ColumnIndex].Name == "kommune")
				((TreeView)dgv.Columns[e.ColumnIndex].Tag).Hide();
		}

		/// <summary>
		/// Viser kommunetre når feltet skal endres og forbereder combobxene
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">EvenArgs</param>
		private void dgv_CellClick(object sender, DataGridViewCellEventArgs e)
		{
			// Works from `CurrentCell`, not the event's indexes, to decide whether the tree should
			// open.
			DataGridView dgv = (DataGridView)sender;
			if (dgv.CurrentCell.OwningColumn.Name == "kommune")
			{
				TreeView tview = dgv.CurrentCell.OwningColumn.Tag as TreeView;
				// Recomputed on every click, because the column may have been scrolled, resized or
				// moved since the constructor ran.
				Rectangle kmRect = dataGridView.GetColumnDisplayRectangle(dataGridView.Columns["kommune"].Index, false);
				tview.Location = new Point(kmRect.Left, kmRect.Top);
				tview.Height = kmRect.Bottom - kmRect.Top;
				// Stores the column and row being edited, so `tview_AfterSelect` knows which cell
				// to write.
				tview.Tag = new int[] { dgv.CurrentCell.OwningColumn.Index, dgv.CurrentCell.OwningRow.Index };
				tview.CollapseAll();
				TreeNode nodeView = null;
				foreach (TreeNode nodeFl in tview.Nodes)
				{
					foreach (TreeNode nodeKm in nodeFl.Nodes)
					{
						string name = nodeKm.Name;
						// The cell value must be an int; it is formatted to four digits to match
						// the node key. For example, 301 becomes "0301".
						if (name == ((int)dgv.CurrentCell.Value).ToString("0000"))
						{
							nodeView = nodeKm;
							break;
						}
					}
					if (nodeView != null)
						break;
				}

				tview.Show();
				// `AfterSelect` is detached while preselecting, so the programmatic selection does
				// not write the value back and hide the tree straight away. If no node matched,
				// nothing is selected.
				tview.AfterSelect -= tview_AfterSelect;
				tview.SelectedNode = nodeView;
				tview.AfterSelect += tview_AfterSelect;
			}

			// Header clicks have index -1 and are skipped. For combo columns, editing starts and
			// the list opens on the first click.
			if (e.RowIndex != -1 && e.ColumnIndex != -1)
				if (dgv.Columns[e.ColumnIndex] as DataGridViewComboBoxColumn is DataGridViewComboBoxColumn)
				{
					dgv.BeginEdit(true);
					if (dgv.EditingControl is not null)
						((ComboBox)dgv.EditingControl).DroppedDown = true;
				}
		}

		/// <summary>
		/// Håndterer valg av kommune i treevisningen
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">TreeViewEventArgs</param>
		private void tview_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Selecting a county node does nothing, and the tree stays open.
			if ((string)e.Node.Tag == "F")
				return;

			TreeView tview = (TreeView)sender;
			DataGridView dgv = (DataGridView)((TreeView)sender).Parent;
			int[] rc = (int[])tview.Tag;
			// The node key is parsed back to an int; for example, "0301" becomes 301. Hiding the
			// tree and ending the edit come after the value is written.
			dgv[rc[0], rc[1]].Value = Convert.ToInt32(e.Node.Name);
			tview.Hide();
			dgv.EndEdit();
			dgv[rc[0], rc[1]].Selected = true;
		}

		/// <summary>
		/// Registerer DropDown eventen til combobxene
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">DataGridViewEditingControlShowingEventArgs</param>
		private void dgv_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			DataGridView dgv = (DataGridView)sender;
			ComboBox cmb = e.Control as ComboBox;
			// The grid reuses its editing control, so removing the handler before adding it keeps
			// exactly one `DropDown` handler attached.
			if (cmb is not null)
			{
				cmb.Tag = (DataGridView)sender;
				cmb.DropDown -= new EventHandler(cmb_DropDown);
				cmb.DropDown += new EventHandler(cmb_DropDown);
			}
		}

		/// <summary>
		/// Hendler når en combobx i dgv åpnes, justerer DropDownWidth passende til verdiene
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">EventArgs</param>
		private void cmb_DropDown(object sender, EventArgs e)
		{
			ComboBox cmb = sender as ComboBox;
			// Starts from the current drop-down width and only grows it. Each item is measured
			// plus 3 px, plus the scrollbar width when there are more items than
			// `MaxDropDownItems`. For example, 140 px of text with a 17 px bar gives 160.
			int w = cmb.DropDownWidth;
			Graphics g = cmb.CreateGraphics();
			Font f_font = cmb.Font;
			int sbarw = 0;
			if (cmb.Items.Count > cmb.MaxDropDownItems)
				sbarw = SystemInformation.VerticalScrollBarWidth;
			int newWidth;
			foreach (object o in cmb.Items)
			{
				string name;
				// Any item that is neither a `ByggtypeStruct` nor a string ends the method without
				// changing any width.
				if (o is ByggtypeStruct)
					name = ((ByggtypeStruct)o).desc;
				else if (o is string)
					name = (string)o;
				else
					return;

				newWidth = (int)g.MeasureString(name, f_font).Width + sbarw + 3;
				if (w < newWidth)
					w = newWidth;
			}
			// The width is set on the owning column, found through the grid stored in the
			// control's `Tag`, rather than on the reused editing control.
			DataGridView dgv = cmb.Tag as DataGridView;
			if (dgv is not null)
			{
				DataGridViewComboBoxColumn dgvc = dgv.Columns[dgv.CurrentCell.ColumnIndex] as DataGridViewComboBoxColumn;
				if (dgvc is not null)
					dgvc.DropDownWidth = w;
			}
		}
		/// <summary>
		/// Hendler når en combobx i topmenyen åpnes, justerer DropDownWidth passende til verdiene
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">EventArgs</param>
		private void TScmb_DropDown(object sender, EventArgs e)
		{
			// Does the same measuring for the toolbar combos, matching exact item types `Kilde`,
			// `Situasjon` or `string`; any other type leaves the width as it is.
			ToolStripComboBox cmb = sender as ToolStripComboBox;
			int w = cmb.DropDownWidth;
			Graphics g = cmb.ComboBox.CreateGraphics();
			Font f_font = cmb.Font;
			int sbarw = 0;
			if (cmb.Items.Count > cmb.MaxDropDownItems)
				sbarw = SystemInformation.VerticalScrollBarWidth;
			int newWidth;
			foreach (object o in cmb.Items)
			{
				string name;
				if (o.GetType().Equals(typeof(Kilde)))
					name = ((Kilde)o).navn;
				else if (o.GetType().Equals(typeof(Situasjon)))
					name = ((Situasjon)o).navn;
				else if (o.GetType().Equals(typeof(string)))
					name = (string)o;
				else
					return;

				newWidth = (int)g.MeasureString(name, f_font).Width + sbarw + 3;
				if (w < newWidth)
					w = newWidth;
			}
			cmb.DropDownWidth = w;
		}

		/// <summary>
		/// Formaterer verdiene ag konverterer byggtype og kommunenr til tekstformatet som er ønskelig
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">DataGridViewCellFormattingEventArgs</param>
		private void dgv_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			// Dotted names such as "sammendrag.SPI" are not resolved by grid binding, so the cell
			// value is replaced by the string `BindProperty` computes. A string value is not
			// reformatted by the column's numeric `Format`, so for example persons are shown with
			// `BindProperty`'s "N2" rather than the column's "N3".
			if (bindingSource.Count > 0 && dataGridView.Rows[e.RowIndex].DataBoundItem is not null)
				if (dataGridView.Columns[e.ColumnIndex].DataPropertyName.Contains("."))
					e.Value = BindProperty(dataGridView.Rows[e.RowIndex].DataBoundItem, dataGridView.Columns[e.ColumnIndex].DataPropertyName);
			if (e.Value is null)
				return;

			DataGridView dgv = (DataGridView)sender;
			// Only the kommune column is converted further; every other column keeps the value set
			// above.
			if (dgv.Columns[e.ColumnIndex].Name != "kommune")
				return;

			try
			{
				e.FormattingApplied = false;
				if (e.DesiredType == typeof(string) && dgv.Columns[e.ColumnIndex].Name == "kommune")
				{
					// Turns a municipality number into its name when known; otherwise the number
					// gets a suffix, for example 9999 becomes "9999 ???".
					int knr = (int)e.Value;
					if (Bygning.kommunenr2navn.ContainsKey(knr))
#pragma warning disable CS8601 // Mulig tildeling av null-referanse.
						e.Value = Bygning.kommunenr2navn[knr];
#pragma warning restore CS8601 // Mulig tildeling av null-referanse.
					else
						e.Value = knr.ToString() + " ???";
				}
				// Formatting counts as applied only when no exception was thrown; an exception
				// shows a message box for that cell.
				e.FormattingApplied = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Feil ved koding av verdier:\n\n" + ex.Message, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Rekursiv funksjon for å binde navne til double-dotted eventname til objektene property
		/// </summary>
		/// <param name="property">Objektet</param>
		/// <param name="propertyName">Navnet</param>
		/// <returns></returns>
		private string BindProperty(object property, string propertyName)
		{
			// Returns an empty string when no property matches a path segment or when the summary
			// has no entry for the selected pair.
			string result = "";
			if (propertyName.Contains("."))
			{
				// Peels off the first segment and recurses on that property's value with the rest.
				// For example, "sammendrag.SPI" reads `sammendrag` and then resolves "SPI" on its
				// value.
				string firstPropertyName = propertyName.Substring(0, propertyName.IndexOf("."));
				foreach (PropertyInfo prop in property.GetType().GetProperties())
				{
					if (prop.Name == firstPropertyName)
					{
						result = BindProperty(prop.GetValue(property, null), propertyName.Substring(propertyName.IndexOf(".") + 1));
						break;
					}
				}
			}
			else
			{
				// Get index of currently selected situation and source
				Type propType = property.GetType();
				// A leaf value whose runtime type is named `SBindingList`1` is treated as the
				// per-situation summary list.
				if (propType.Name.Equals("SBindingList`1"))
				{
					BindingList<Sammendrag> dgvSummary = (BindingList<Sammendrag>)property;
					int idxSituasjon = -1;
					int idxKilde = -1;
					// Situations and sources are matched by reference to `currSituasjon` and
					// `currKilde`. The loop does not stop at a match, so the last matching pair
					// wins.
					for (int i = 0; i < dgvSummary.Count; i++)
						if (dgvSummary[i].situasjon == currSituasjon)
							for (int j = 0; j < dgvSummary[i].sammendragK.Count; j++)
								if (dgvSummary[i].sammendragK[j].kilde == currKilde)
								{
									idxSituasjon = i;
									idxKilde = j;
								}

					// Without a matching pair, every summary cell in the row is blank.
					if (idxSituasjon < 0 || idxKilde < 0)
						return result;

					switch (propertyName)
					{
#pragma warning disable CS0618 // Type or member is obsolete
						case "dominerendeBruk":
							result = clsInMod.enBrukskat2Str(dgvSummary[idxSituasjon].dominerendeBruk); break;
#pragma warning restore CS0618 // Type or member is obsolete
						// Counts, persons, dominant use, measures and costs come from the
						// situation entry; the remaining cases read the source entry within it.
						case "antallBruksenheter":
							int antallBruksenheter = dgvSummary[idxSituasjon].antallBruksenheter;
							result = antallBruksenheter.ToString(); break;
						case "antallBoenheter":
							int antallBoenheter = dgvSummary[idxSituasjon].antallBoenheter;
							result = antallBoenheter.ToString(); break;
						case "antallRom":
							int antallRom = dgvSummary[idxSituasjon].antallRom;
							result = antallRom.ToString(); break;
						case "antallPersoner":
							result = dgvSummary[idxSituasjon].antallPersoner.ToString("N2"); break;
#pragma warning disable CS0618 // Type or member is obsolete
						case "harTiltak":
							result = (dgvSummary[idxSituasjon].harTiltak) ? "Ja" : "Nei"; break;
#pragma warning restore CS0618 // Type or member is obsolete
						case "stilleSide":
							result = dgvSummary[idxSituasjon].sammendragK[idxKilde].stilleSide; break;
						case "SPI":
							result = dgvSummary[idxSituasjon].sammendragK[idxKilde].SPI.ToString("N1"); break;
						case "PSP":
							result = dgvSummary[idxSituasjon].sammendragK[idxKilde].PSP.ToString("N1"); break;
						case "maxLdenUte":
							// Each level value, together with -1 and "N1", is passed to
							// `clsInMod.TomVerdi` to build the cell text; facade damping passes 1
							// instead.
							result = clsInMod.TomVerdi(dgvSummary[idxSituasjon].sammendragK[idxKilde].maxLdenUte, -1, "N1"); break;
						case "maxLeqUte":
							result = clsInMod.TomVerdi(dgvSummary[idxSituasjon].sammendragK[idxKilde].maxLeqUte, -1, "N1"); break;
						case "maxL5AUte":
							result = clsInMod.TomVerdi(dgvSummary[idxSituasjon].sammendragK[idxKilde].maxL5AUte, -1, "N1"); break;
						case "maxLmaxUte":
							result = clsInMod.TomVerdi(dgvSummary[idxSituasjon].sammendragK[idxKilde].maxLmaxUte, -1, "N1"); break;
						case "maxLeqInne":
							result = clsInMod.TomVerdi(dgvSummary[idxSituasjon].sammendragK[idxKilde].maxLeqInne, -1, "N1"); break;
						case "maxNA45Inne":
							result = clsInMod.TomVerdi(dgvSummary[idxSituasjon].sammendragK[idxKilde].maxNA45Inne, -1, "N1"); break;
						case "maxLmaxInne":
							result = clsInMod.TomVerdi(dgvSummary[idxSituasjon].sammendragK[idxKilde].maxLmaxInne, -1, "N1"); break;
						case "fasadedemping":
							result = clsInMod.TomVerdi(dgvSummary[idxSituasjon].sammendragK[idxKilde].fasadedemping, 1, "N1"); break;
						case "sumKostnader":
							result = dgvSummary[idxSituasjon].sumKostnader.ToString("C0"); break;
						default: break;
					}
				}
				else
					result = propType.GetProperty(propertyName).GetValue(property, null).ToString();
			}
			return result;
		}


		#endregion

		#region Datagridview kontekstmenyfunksjonalitet

		/// <summary>
		/// Henter inn bruker spesifiserte verdier til rapportrutinen og utfører denne
		/// </summary>
		/// <param name="sender">Kalleren (Menyknappen trykkes)</param>
		/// <param name="e">EventArgs</param>
		private void rapportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The menu item's `Tag` names the report type; the SSB item has no `Tag` and is
			// handled by its own handler.
			string rapporttype = ((ToolStripMenuItem)sender).Tag as string;
			Bygning rapportbygning;
			Dictionary<string, string> data = new Dictionary<string, string>();
			if (bindingSource.Count == 0)
				return;
			try
			{
				// The parameter dialog gets the current building, the shown situation and source,
				// and the full lists to choose from. Cancelling starts no report.
				rapportbygning = bindingSource.Current as Bygning;
				frmRappParam parametre = new frmRappParam(rapporttype, rapportbygning,
					currSituasjon, currKilde,
					InModSignal.InModKonfig.konfig.kilder, InModSignal.InModKonfig.konfig.situasjoner,
					InModSignal.InModKonfig.oppsett);
				if (parametre.ShowDialog() == DialogResult.Cancel)
					return;
				data = parametre.GetData();
			}
			catch (Exception ex)
			{
				// Failures are queued on the shared error queue under `SignalLock` instead of
				// being shown here, and no report is started.
				lock (clsInMod.SignalLock)
					CU.SetError(InModSignal.ErrorQueue, "Rapport", "Feil ved uthenting av brukerstyrte parametere for rapport: " + ex.Message, ModName);
				return;
			}
			//Starter rapport
			InMod.GUI.InitRapport(rapporttype, dataGridView.CurrentRow.Index, data);
		}

		/// <summary>
		/// Hendler for å lage rapport til SSB
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">EventArgs</param>
		private void SSBrapporttoolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Writes the SSB report for all buildings in `InMod.bygninger` under the shown
			// situation and source to the chosen file.
			SaveFileDialog rappDialog = new SaveFileDialog();
			rappDialog.Title = "Velg fil som SSB-rapport skal lagres til";
			rappDialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
			rappDialog.FileName = "";
			if (rappDialog.ShowDialog() != DialogResult.OK)
				return;
			string fileName = rappDialog.FileName;
			clsInMod.LagSSBRapport(InMod.bygninger, currSituasjon, currKilde, fileName, InModSignal);
		}

		/// <summary>
		/// Åpner byggdetaljer for den valgte bygningen i nytt vindu
		/// </summary>
		/// <param name="sender">Skjemaet</param>
		/// <param name="e">EventArgs</param>
		private void bygningsdetaljer_Click(object sender, EventArgs e)
		{
			// The button toggles: if the window is open, it is closed and the button is unchecked.
			if (InMod.ByggDetaljer is not null)
			{
				InMod.ByggDetaljer.Close();
				InMod.ByggDetaljer = null;
				toolStripbtnBygnDetalj.Checked = false;
				return;
			}
			if (bindingSource.Count > 0 && InMod.ByggDetaljer is null)
			{
				// The window is built for the current row's index, then given the situation index
				// before its fields are filled.
				int row = InMod.ByggTabell.dataGridView.CurrentRow.Index;
				InMod.ByggDetaljer = InMod.GUI.InitByggDetaljer(row, InMod);

				//Knytter hendelser til skjemaet etter init for å unngå problemer ved innledning
				InMod.ByggDetaljer.FormClosed += new FormClosedEventHandler(ByggDetaljer_FormClosed);
				InMod.ByggDetaljer.valgtSituasjon = toolStrip_situasjonComboBox.SelectedIndex;
				InMod.ByggDetaljer.SettSituasjon += new dlgSettSituasjon(SettSituasjon);
				InMod.ByggDetaljer.OppdaterSituasjon();
				InMod.ByggDetaljer.OppdaterFelter(clsInMod.UseReducedSpectrum);
				toolStripbtnBygnDetalj.Checked = true;
			}
		}

		/// <summary>
		/// Keeps the shared reference and the button state in step when the user closes the window
		/// directly.
		/// </summary>
		private void ByggDetaljer_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (InMod.ByggDetaljer is not null)
				InMod.ByggDetaljer = null;
			toolStripbtnBygnDetalj.Checked = false;
		}

		/// <summary>
		/// Åpner byggnings ved støygrafikken i et nytt vindu
		/// </summary>
		/// <param name="sender">Skjemaet</param>
		/// <param name="e">EventArgs</param>
		private void Grafikk_Click(object sender, EventArgs e)
		{
			if (InMod.ByggGrafikk is not null)
			{
				InMod.ByggGrafikk.Close();
				InMod.ByggGrafikk = null;
				toolStripbtnGrafikk.Checked = false;
				return;
			}
			// Also requires the current row index to lie inside the list before indexing
			// `bindingSource` with it.
			if (bindingSource.Count > 0 && bindingSource.Count > InMod.ByggTabell.dataGridView.CurrentRow.Index && InMod.ByggGrafikk is null)
			{
				InMod.ByggGrafikk = InMod.GUI.InitByggGrafikk((Bygning)bindingSource[InMod.ByggTabell.dataGridView.CurrentRow.Index]);

				//Knytter hendelser til skjemaet etter init for å unngå problemer ved innledning
				InMod.ByggGrafikk.FormClosed += new FormClosedEventHandler(ByggGrafikk_FormClosed);
				toolStripbtnGrafikk.Checked = true;
			}
		}

		/// <summary>
		/// Clears the shared reference and unchecks the button when the graphics window closes on
		/// its own.
		/// </summary>
		private void ByggGrafikk_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (InMod.ByggGrafikk is not null)
				InMod.ByggGrafikk = null;
			toolStripbtnGrafikk.Checked = false;
		}

		/// <summary>
		/// Åpner byggningsdetaljene ved utendørsstøydataene i et nytt vindu
		/// </summary>
		/// <param name="sender">Skjemaet</param>
		/// <param name="e">Eventargs</param>
		private void UtendorsStoy_Click(object sender, EventArgs e)
		{
			if (InMod.ByggUteStoy is not null)
			{
				InMod.ByggUteStoy.Close();
				InMod.ByggUteStoy = null;
				toolStripbtnUteStoy.Checked = false;
				return;
			}
			if (bindingSource.Count > 0 && bindingSource.Count > InMod.ByggTabell.dataGridView.CurrentRow.Index && InMod.ByggUteStoy is null)
			{
				InMod.ByggUteStoy = InMod.GUI.InitByggUteStoy((Bygning)bindingSource[InMod.ByggTabell.dataGridView.CurrentRow.Index]);

				//Knytter hendelser til skjemaet etter init for å unngå problemer ved innledning
				InMod.ByggUteStoy.FormClosed += new FormClosedEventHandler(ByggUteStoy_FormClosed);
				// Both indexes must be set before the update calls below, which use them.
				InMod.ByggUteStoy.valgtKilde = toolStrip_kildeComboBox.SelectedIndex;
				InMod.ByggUteStoy.valgtSituasjon = toolStrip_situasjonComboBox.SelectedIndex;
				InMod.ByggUteStoy.SettSituasjon += new dlgSettSituasjon(SettSituasjon);
				InMod.ByggUteStoy.OppdaterSituasjon();
				InMod.ByggUteStoy.OppdaterUteStoy(true, true);
				InMod.ByggUteStoy.OppdaterKildeparametere(-1);
				InMod.ByggUteStoy.OppdaterGraf(-1);
				InMod.ByggUteStoy.OppdaterMelding(-1);
				toolStripbtnUteStoy.Checked = true;
			}
		}

		/// <summary>
		/// Clears the shared reference and unchecks the button when the outdoor noise window closes
		/// on its own.
		/// </summary>
		private void ByggUteStoy_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (InMod.ByggUteStoy is not null)
				InMod.ByggUteStoy = null;
			toolStripbtnUteStoy.Checked = false;
		}

		/// <summary>
		/// Åpner byggningsdetaljene ved innendørsstøydataene i et nytt vindu
		/// </summary>
		/// <param name="sender">Skjemaet</param>
		/// <param name="e">EventArgs</param>
		private void BruksRom_Click(object sender, EventArgs e)
		{
			if (InMod.ByggBruksRom is not null)
			{
				InMod.ByggBruksRom.Close();
				InMod.ByggBruksRom = null;
				toolStripbtnBruksRom.Checked = false;
				return;
			}
			// Unlike the other toggles, no null check is repeated here; the early return above
			// already covers an open window.
			if (bindingSource.Count > 0 && bindingSource.Count > InMod.ByggTabell.dataGridView.CurrentRow.Index)
			{
				InMod.ByggBruksRom = InMod.GUI.InitByggBruksRom((Bygning)bindingSource[InMod.ByggTabell.dataGridView.CurrentRow.Index]);

				//Knytter hendelser til skjemaet etter init for å unngå problemer ved innledning
				InMod.ByggBruksRom.FormClosed += new FormClosedEventHandler(ByggBruksRom_FormClosed);
				toolStripbtnBruksRom.Checked = true;
			}
		}

		/// <summary>
		/// Clears the shared reference and unchecks the button when the use-unit window closes on
		/// its own.
		/// </summary>
		private void ByggBruksRom_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (InMod.ByggBruksRom is not null)
				InMod.ByggBruksRom = null;
			toolStripbtnBruksRom.Checked = false;
		}

		/// <summary>
		/// Hendelse som kopierer bygning incl eventuelle rom, bruksenheter etc som hører til bygningen, men ikke støyberegningene for denne
		/// </summary>
		/// <param name="sender">Skjemaet</param>
		/// <param name="e">EventArgs</param>
		private void KopierBygning(object sender, EventArgs e)
		{
			// Holding Alt sets the flag, shows the warning, and passes the negated flag to
			// `CopyNew`.
			bool UtenFasadePunkt = Control.ModifierKeys == Keys.Alt;
			if (UtenFasadePunkt)
				MessageBox.Show(
					"ADVARSEL: Bygningen kopieres med alle fasadepunkter og lydveger. Disse kan ha begrenset gyldighet for den nye bygningen og bør derfor kontrolleres og om nødvendig redigeres",
					"Kopiere bygning",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);

			// Uses the same number prompt loop as adding a building: an empty reply cancels, and
			// an existing number asks again.
			bool created = false;
			string bnrStr = "Gi inn bygningsnummeret";
			long bnr = 0;
			while (!created)
			{
				//Henter ny inn bygningsnummer
				bnrStr = Interaction.InputBox("Bygningsnummer:", "Input til ny bygning", bnrStr, (int)(Parent.Parent.Left + 0.5 * Width - 150), (int)(Parent.Parent.Top + 0.5 * Height - 50));

				//Avbrutt
				if (bnrStr.Length == 0)
					return;

				//Kunne oversette til tall
				if (long.TryParse(bnrStr, out bnr))
				{
					//Bygningsnummer finnes antakelig allerede
					if (bindingSource.Find("bygningsnummer", bnr.ToString()) != -1)
						MessageBox.Show("Bygningsnummeret eksisterer allerede", "Kopiere bygning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					else
						created = true;
				}
			}
			try
			{
				// Copies the building in the current row, gives the copy the new number and
				// appends it, which raises `ListChanged`.
				Bygning b = ((Bygning)bindingSource[dataGridView.CurrentRow.Index]).CopyNew(!UtenFasadePunkt);
				b.bygningsnummer = bnr;
				bindingSource.Add(b);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Feil ved kopiering av bygning:\n\n" + ex.Message, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion

		#region Datagridview cellevalg (med edit og combo)

		/// <summary>
		/// Fanger opp feil som oppstår i celler
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">DataGridViewDataErrorEventArgs</param>
		private void dgv_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Mono's combo cell passes the shown text (desc) on instead of the value (val): map it back
			DataGridView dgv = (DataGridView)sender;
			// After any mapping, the edit is cancelled for every column; for `byggtyp` the value
			// already written to the building stays.
			if (dgv.Columns[e.ColumnIndex].Name == "byggtyp" && dgv.Rows[e.RowIndex].DataBoundItem is Bygning b)
				foreach (ByggtypeStruct bt in Bygning.byggtypeliste)
					if (bt.desc.Equals(dgv[e.ColumnIndex, e.RowIndex].EditedFormattedValue)) b.bygningstype = bt.val;
			((DataGridView)sender).CancelEdit();
		}

		/// <summary>
		/// Sørger for at endringene i checkbox og combobx cellene tas med direkte
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">EventArgs</param>
		private void dgv_DirtyStateChanged(object sender, EventArgs e)
		{
			// The delete checkbox's pending value, read before commit, gives the whole row a
			// struck-out font when set and a regular one when cleared.
			DataGridView dgv = (DataGridView)sender;
			if (dgv.CurrentCell.OwningColumn.DataPropertyName.Equals("toBeDeleted"))
			{
				if (!(bool)dgv.CurrentCell.EditedFormattedValue)
					dgv.CurrentRow.DefaultCellStyle.Font = new Font("Microsoft Sans Serif", (float)8.25, FontStyle.Regular);
				else
					dgv.CurrentRow.DefaultCellStyle.Font = new Font("Microsoft Sans Serif", (float)8.25, FontStyle.Strikeout);
			}

			// Checkbox changes are always committed at once; combo changes are committed only when
			// the cell is dirty and the last input was a click.
			string testStr = dgv.CurrentCell.OwningColumn.GetType().ToString();
			if ((dgv.IsCurrentCellDirty && LastWasClick && testStr.Equals("System.Windows.Forms.DataGridViewComboBoxColumn")) || testStr.Equals("System.Windows.Forms.DataGridViewCheckBoxColumn"))
				dgv.EndEdit(DataGridViewDataErrorContexts.Commit);
		}

		/// <summary>
		/// Oppdaterer visning av detaljer og graf hvis vinduet er i bruk
		/// </summary>
		/// <param name="sender">Kalleren</param>
		/// <param name="e">EventArgs</param>
		public void dgv_EndretValgtBygning(object sender, EventArgs e)
		{
			// An empty list closes every open detail window and clears its reference.
			if (bindingSource.Count <= 0)
			{
				if (InMod.ByggDetaljer is not null)
				{
					InMod.ByggDetaljer.Close();
					InMod.ByggDetaljer = null;
				}
				if (InMod.ByggGrafikk is not null)
				{
					InMod.ByggGrafikk.Close();
					InMod.ByggGrafikk = null;
				}
				if (InMod.ByggUteStoy is not null)
				{
					InMod.ByggUteStoy.Close();
					InMod.ByggUteStoy = null;
				}
				if (InMod.ByggBruksRom is not null)
				{
					InMod.ByggBruksRom.Close();
					InMod.ByggBruksRom = null;
				}
				return;
			}
			else if (InMod.ByggTabell is null)
				return;
			else if ((InMod.ByggTabell.dataGridView.CurrentRow?.Index ?? bindingSource.Count) >= bindingSource.Count)
				return;		//CurrentRow er null under sortering

			//Henter data til visning
			Bygning bygn = (Bygning)bindingSource[InMod.ByggTabell.dataGridView.CurrentRow.Index];
			if (InMod.ByggDetaljer is not null)
			{
				InMod.ByggDetaljer.bygningBindingSource.Add(bygn);
				InMod.ByggDetaljer.bygningBindingSource.RemoveAt(0);
				InMod.ByggDetaljer.OppdaterFelter(clsInMod.UseReducedSpectrum);
			}
			// Any exception from these `NyBygning` calls is dropped, and the selection change
			// still completes.
			try
			{
				if (InMod.ByggTabell is not null && InMod.ByggGrafikk is not null)
					InMod.ByggGrafikk.NyBygning(bygn);
				if (InMod.ByggTabell is not null && InMod.ByggUteStoy is not null)
					InMod.ByggUteStoy.NyBygning(bygn);
				if (InMod.ByggTabell is not null && InMod.ByggBruksRom is not null)
					InMod.ByggBruksRom.NyBygning(bygn);
			}
			catch { }
		}
		#endregion

		#region Classespesifikk funksjoner

		/// <summary>
		/// Klippe-og-lim funksjonalitet i dgv
		/// </summary>
		/// <param name="dgv">DGVet som skal oppdateres med klipp og lim</param>
		private void PasteClipboard2DGV(DataGridView dgv)
		{
			// Pastes from the top-left corner of the selection, whatever its shape. Each clipboard
			// line fills one row and each tab-separated value the next visible column. `rowout`
			// and `colout` remember the current cell so it can be restored.
			int i, minr, mincol, maxrow, maxcol, row, col, rowout = 0, colout = 0;
			try
			{
				//Henter ut verdiene
				DataGridViewSelectedCellCollection cells = dgv.SelectedCells;
				if (cells.Count > 0)		//Ct settes til ingen om cellene eventuelt er av type unbound, selv om valgt
				{
					//Finner øvre venstre hjørne merket i selecteringen
					minr = mincol = int.MaxValue;
					foreach (DataGridViewCell ctmp in cells)
					{
						if (ctmp.RowIndex < minr) minr = ctmp.RowIndex;
						if (ctmp.ColumnIndex < mincol) mincol = ctmp.ColumnIndex;
					}
					maxrow = minr;
					maxcol = mincol;
					// The current cell is remembered so the `finally` block can put focus back on
					// it.
					rowout = dgv.CurrentCell.RowIndex;
					colout = dgv.CurrentCell.ColumnIndex;
				}
				else
				{
					minr = maxrow = rowout = dgv.CurrentCell.RowIndex;
					mincol = maxcol = colout = dgv.CurrentCell.ColumnIndex;
				}

				//Leser innliming fra utklippstavle
				string pastestr = Clipboard.GetText();
				// Splitting on both CR and LF while dropping empty entries makes CRLF line ends,
				// and blank lines, yield no empty rows.
				string[] lines = pastestr.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string line in lines)
				{
					// Lines past the last grid row are ignored.
					if (maxrow >= dgv.RowCount)
						break;

					string[] vals = line.Split(new char[] { '\t' });
					// Resets to just left of the anchor for each line. For example, with anchor
					// column 2 and "a\tb", "a" goes to 2 and "b" to 3, or to 4 if 3 is hidden.
					maxcol = mincol - 1;
					for (i = 0; i < vals.Length; i++)
					{
						maxcol++;
						if (maxcol < dgv.ColumnCount && !dgv.Columns[maxcol].Visible)
							for (; (maxcol < dgv.ColumnCount) && !dgv.Columns[maxcol].Visible; maxcol++) ;
						if (maxcol >= dgv.ColumnCount)
							break;

						string vstr = vals[i];

						// A read-only target cell still uses up its clipboard value; that value is
						// simply not written.
						if (!dgv[maxcol, maxrow].ReadOnly)
							switch (dgv.Columns[maxcol].DataPropertyName)
							{
								//Literal initierte felter
								case "adresse":
								case "gårdsnummer":
								case "bruksnummer":
								case "antallEtasjer":

								case "datoForBygning":
								case "posisjonE":
								case "posisjonN":
									// These fields get the raw text, and the grid converts it to
									// the bound property's type.
									dgv[maxcol, maxrow].Value = vstr;
									break;

								//spesialkoda felter
								case "kommune":
									int knr;
									// A name match is tried first, on trimmed upper-case text,
									// then a number. A value that is neither throws, which ends
									// the whole paste, and cells already written stay.
									if (Bygning.kommunenavn2nr.ContainsKey(vstr.Trim().ToUpper()))
										knr = Bygning.kommunenavn2nr[vstr.Trim().ToUpper()];
									else
									{
										try
										{
											knr = Convert.ToInt32(vstr);
										}
										catch
										{
											throw new Exception("Kommunenavn/nummer ikke kjent");
										}
									}
									dgv[maxcol, maxrow].Value = knr;
									break;

								case "bygningstype":
									int byt;
									// The building type is resolved like the municipality, by
									// trimmed upper-case name first and then by number.
									if (Bygning.byggtypenavn2nr.ContainsKey(vstr.Trim().ToUpper()))
										byt = Bygning.byggtypenavn2nr[vstr.Trim().ToUpper()];
									else
									{
										try
										{
											byt = Convert.ToInt32(vstr);
										}
										catch
										{
											throw new Exception("Byggtypenavn/nummer ikke kjent");
										}
									}
									dgv[maxcol, maxrow].Value = byt;
									break;

								case "toBeDeleted":
									// "TRUE" in any case or "1" sets deletion with a struck-out
									// row; any other text clears it.
									if (vstr.Trim().ToUpper() == "TRUE" || vstr.Trim() == "1")
									{
										dgv[maxcol, maxrow].Value = true;
										dgv.Rows[maxrow].DefaultCellStyle.Font = new Font("Microsoft Sans Serif", (float)8.25, FontStyle.Strikeout);
									}
									else
									{
										dgv[maxcol, maxrow].Value = false;
										dgv.Rows[maxrow].DefaultCellStyle.Font = new Font("Microsoft Sans Serif", (float)8.25, FontStyle.Regular);
									}
									break;

								// Columns not listed, such as the computed summaries, are never
								// pasted into.
								default:
									break;
							}
					}
					maxrow++;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Feil ved innliming av innhold fra utklippstavle:\n\n" + ex.Message, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// Focus returns to the grid and the earlier current cell is restored; if that cell
				// no longer exists, the restore is skipped.
				dgv.Focus();
				try
				{
					dgv.CurrentCell = dgv[colout, rowout];
				}
				catch { }
			}
		}
		#endregion
	}
}
