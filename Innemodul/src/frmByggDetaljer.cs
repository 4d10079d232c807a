/*
 * Shows and edits the building elements of the first Bygning in bygningBindingSource on the
 * element tab. OppdaterBygningselement rebuilds elem_dgv from the model, and
 * DataGridView_Byggelem_CellEndEdit writes each edited cell back to it. Row and cell Tags link the
 * grid to model objects: the row to its Bygningselement, the Rw cell to a Støynivå, and columns 9
 * and up to an R Spekter. OppdaterGraf and byggelement_skisseOnPaint read the current row to draw
 * its spectrum in zedGraphControl1 and its sketch in elem_skissebox. The IsUpdatingElem flag, set
 * for the whole of an edit, makes OppdaterBygningselement return at once, so no rebuild runs while
 * a cell is being written back.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using CommonUtils;
using Innemodul;
using GeoUtils;

using ZedGraph;
using Application = System.Windows.Forms.Application;

namespace Innemodul
    {
    public partial class frmByggDetaljer : Form
        {
        #region Private methods
        /// <summary>
        /// Clears and refills elem_dgv with one row per Bygningselement in list order, so a grid
        /// row index equals its list index; OppdaterElementBeskrivelse, AddSkisseMethod and the
        /// edit handler rely on this. It then redraws the graph and rebinds the description.
        /// </summary>
        private void OppdaterBygningselement()
            {
            // Set by DataGridView_Byggelem_CellEndEdit while it writes a cell back, so a call made
            // during that write leaves the grid, and the cell being edited, untouched.
            if (IsUpdatingElem) return;

            SBindingList<Bygningselement> slBygningselement = ((Bygning)bygningBindingSource[0]).bygningselement;

            // The current row index is saved before Rows.Clear and restored after the refill. This
            // happens only if that row still exists and a current cell is set, and the column kept
            // is that of the current cell after the refill.
            int iCurrentLine = -1;
            if (elem_dgv.CurrentRow != null) iCurrentLine = elem_dgv.CurrentRow.Index;
            elem_dgv.Rows.Clear();
            for (int i = 0; i < slBygningselement.Count; i++)
                {
                elem_dgv.Rows.Add(new object[] { slBygningselement[i].opprinnelse, slBygningselement[i].konstruksjonsId, slBygningselement[i].kortnavn,
                                                 slBygningselement[i].dato.ToShortDateString(), slBygningselement[i].kategori, slBygningselement[i].beskrivelse
                                               });
                // The row Tag holds the model element itself; the spectrum edit path reads it back
                // to add a new Spekter to the right element.
                elem_dgv.Rows[elem_dgv.Rows.Count - 1].Tag = slBygningselement[i];
                for (int j = 0; j < slBygningselement[i].lydisolering.nivå.Count; j++)
                    {
                    Støynivå mystøy = slBygningselement[i].lydisolering.nivå[j];
                    // The match ignores case, so "rw" or "Rw" also fill the Rw column. If several
                    // levels match, the last one in nivå sets both the cell value and its Tag, and
                    // that Tag is what a later edit of column 6 changes.
                    switch (mystøy.type.parameternavn.ToUpper())
                        {
                        case "RW":
                            elem_dgv.Rows[elem_dgv.Rows.Count - 1].Cells["Rw"].Value = clsInMod.TomVerdi(mystøy.verdi, 1, "N1");
                            elem_dgv.Rows[elem_dgv.Rows.Count - 1].Cells["Rw"].Tag = mystøy;
                            break;
                        }
                    }
                // The C columns show 0 decimals (N0), matching the 0 passed to ParseTomVerdi when
                // these columns are edited back; Rw and spectrum values use 1 decimal.
                elem_dgv.Rows[elem_dgv.Rows.Count - 1].Cells["ctr505000"].Value = clsInMod.TomVerdi(slBygningselement[i].Ctr505000, 0, "N0");
                elem_dgv.Rows[elem_dgv.Rows.Count - 1].Cells["ctr1003150"].Value = clsInMod.TomVerdi(slBygningselement[i].Ctr1003150, 0, "N0");

                // Only spectra of type R are shown and other types are skipped; as with Rw, a
                // second R spectrum would overwrite the cells filled by the first.
                for (int j = 0; j < slBygningselement[i].lydisolering.spekter.Count; j++)
                    {
                    Spekter myspekter = slBygningselement[i].lydisolering.spekter[j];
                    switch (myspekter.spektertype)
                        {
                        case enSpektertype.R:
                            double[] dSpekterVerdi = myspekter.getSpekterverdier(true);
                            for (int k = 0; k < dSpekterVerdi.Length; k++)
                                {
                                // Band k goes in column 9 + k, so band 0 is column 9 and band 3 is
                                // column 12. Every one of these cells carries the same Spekter in
                                // its Tag, so editing any of them finds the whole spectrum, and
                                // OppdaterGraf tests column 9's Tag to see whether a row has one.
                                elem_dgv.Rows[elem_dgv.Rows.Count - 1].Cells[9 + k].Value = clsInMod.TomVerdi(dSpekterVerdi[k], 1, "N1");
                                elem_dgv.Rows[elem_dgv.Rows.Count - 1].Cells[9 + k].Tag = myspekter;
                                }
                            break;
                        }
                    }
                }
            // Plasser cellemarkøren tilbake
            if (iCurrentLine >= 0 && iCurrentLine < elem_dgv.Rows.Count && elem_dgv.CurrentCell != null) elem_dgv.CurrentCell = elem_dgv.Rows[iCurrentLine].Cells[elem_dgv.CurrentCell.ColumnIndex];

            // Oppdater grafen
            OppdaterGraf();
            // OppdaterGraf refreshes the control only when the element tab is selected; this call
            // repaints it in every case.
            zedGraphControl1.Refresh();

            // Oppdater beskrivelsen
            OppdaterElementBeskrivelse();
            }

        /// <summary>
        /// Repaints the sketch for the current row first, whatever tab is shown. Then, only on the
        /// element tab, it binds byggelement_beskrivelsetextbox to the current element's
        /// beskrivelse, or clears and disables the textbox when there is no current row or the
        /// lookup fails.
        /// </summary>
        private void OppdaterElementBeskrivelse()
            {
            byggelement_skisseOnPaint(null, null);
            if (tabBygning.SelectedTab.Equals(tabPageBygningselement))
                {
                if (elem_dgv.CurrentRow != null)
                    {
                    // Kjent radnummer
                    try
                        {
                        int iRadNr = elem_dgv.CurrentRow.Index;
                        // Uses the grid row index as the list index, which holds because
                        // OppdaterBygningselement adds rows in list order; an index outside the
                        // list throws and is handled by the catch below.
                        Bygningselement myelem = ((Bygning)bygningBindingSource[0]).bygningselement[iRadNr];
                        // Old bindings are removed first because WinForms rejects a second binding
                        // to the same Text property, and this keeps the textbox bound to one
                        // element at a time.
                        CU.FjernBindinger(byggelement_beskrivelsetextbox);
                        Binding bindelem = new Binding("Text", myelem, "beskrivelse");
                        byggelement_beskrivelsetextbox.DataBindings.Add(bindelem);
                        byggelement_beskrivelsetextbox.Enabled = true;
                        }
                    catch
                        {
                        // Klarte ikke å finne elementet
                        CU.FjernBindinger(byggelement_beskrivelsetextbox);
                        byggelement_beskrivelsetextbox.Text = "";
                        byggelement_beskrivelsetextbox.Enabled = false;
                        }
                    }
                else
                    {
                    // Ingen radnummer er kjent, men det er ingen rader heller
                    CU.FjernBindinger(byggelement_beskrivelsetextbox);
                    byggelement_beskrivelsetextbox.Text = "";
                    byggelement_beskrivelsetextbox.Enabled = false;
                    }
                }
            }

        /// <summary>
        /// Copies the current row's R spectrum into the grafpunkt point list and titles the graph
        /// with the element's id and short name. A row without a spectrum gets every point blanked
        /// and a placeholder title. Nothing happens while another tab is selected.
        /// </summary>
        private void OppdaterGraf()
            {

            // Oppdaterer grafen med verdier
            // Kontroll av at det fremdeles (etter en endring av en verdi i tabellen) er verdier i feltet for reduksjonstall
            if (tabBygning.SelectedTab.Equals(tabPageBygningselement))
                {
                // Column 9 carries a Spekter in its Tag only when a rebuild found an R spectrum or
                // an edit created one, so a null Tag means there is nothing to plot.
                if (elem_dgv.CurrentRow != null && elem_dgv.CurrentRow.Cells[9].Tag != null)
                    {
                    // Cells 1 and 2 hold konstruksjonsId and kortnavn, which the edit handler
                    // stores as strings.
                    zedGraphControl1.GraphPane.Title.Text = "Reduksjonstall for '" + (string)elem_dgv.CurrentRow.Cells[1].Value + " (" + (string)elem_dgv.CurrentRow.Cells[2].Value + ")'";
                    spekterverdier = ((Spekter)elem_dgv.CurrentRow.Cells[9].Tag).getSpekterverdier(true);

                    // spekterverdier and grafpunkt need at least frekvenser.Length entries. The
                    // Alt-click handler reads frekvenser[26], so frekvenser holds at least 27
                    // frequencies.
                    for (int i = 0; i < frekvenser.Length; i++)
                        {
                        // Values of 200 or more become double.MaxValue, which ZedGraph treats as a
                        // missing point and does not draw. For example, 45.0 is plotted, while a
                        // value of 200 or more leaves a gap at that frequency.
                        if (spekterverdier[i] < 200)
                            (grafpunkt as PointPairList)[i].Y = spekterverdier[i];
                        else
                            (grafpunkt as PointPairList)[i].Y = double.MaxValue;
                        }
                    zedGraphControl1.AxisChange();
                    zedGraphControl1.Refresh();
                    }
                else
                    {
                    zedGraphControl1.GraphPane.Title.Text = "[Ingen reduksjonstall er gitt]";
                    for (int i = 0; i < frekvenser.Length; i++)
                        (grafpunkt as PointPairList)[i].Y = double.MaxValue;
                    zedGraphControl1.AxisChange();
                    zedGraphControl1.Refresh();
                    }
                }
            }

        /// <summary>
        /// Moves the graph between the element tab page and bygningselement_spektergroupBox. On the
        /// tab page it fills the page with axes and title shown; in the group box it is a small
        /// preview with them hidden. The tooltip lists the click actions available at each size.
        /// </summary>
        private void zedGraphControl1_DoubleClick(object sender, EventArgs e)
            {
            if (tabBygning.SelectedTab.Equals(tabPageBygningselement))
                {
                if (zedGraphControl1.Parent.Equals(tabPageBygningselement))
                    {
                    zedGraphControl1.Parent = bygningselement_spektergroupBox;
                    zedGraphControl1.GraphPane.XAxis.IsVisible = false;
                    zedGraphControl1.GraphPane.YAxis.IsVisible = false;
                    zedGraphControl1.GraphPane.Title.IsVisible = false;
                    spekterTT.SetToolTip(zedGraphControl1, "Dobbeltklikk på figuren for å forstørre/forminske\r\n\r\nAlt-klikk for å skifte mellom kurver/stolper");
                    }
                else if (zedGraphControl1.Parent.Equals(bygningselement_spektergroupBox))
                    {
                    zedGraphControl1.Parent = tabPageBygningselement;
                    zedGraphControl1.GraphPane.XAxis.IsVisible = true;
                    zedGraphControl1.GraphPane.YAxis.IsVisible = true;
                    zedGraphControl1.GraphPane.Title.IsVisible = true;
                    spekterTT.SetToolTip(zedGraphControl1, "Dobbeltklikk på figuren for å forstørre/forminske\r\n\r\nAlt-klikk for å skifte mellom kurver/stolper\r\nShift-klikk for å endre grid-linjer\r\nAlt+Shift-klikk for å endre retning på tekst langs X-aksen");
                    }
                // Dock Fill makes the control fill whichever parent it now has, and BringToFront
                // keeps it above the tab page's other controls when enlarged.
                zedGraphControl1.Dock = DockStyle.Fill;
                zedGraphControl1.BringToFront();
                }
            }

        /// <summary>
        /// Handles modifier clicks on the graph. Shift+Alt is tested first, since the Shift-only
        /// and Alt-only branches would otherwise also catch that combination; a plain click only
        /// repaints.
        /// </summary>
        private void zedGraphControl1_Click(object sender, EventArgs e)
            {
            YAxis yAxis = zedGraphControl1.GraphPane.YAxis;
            XAxis xAxis = zedGraphControl1.GraphPane.XAxis;

            // Skift mellom stående og liggende tekst på x-aksen
            if ((ModifierKeys & Keys.Shift) != 0 && (ModifierKeys & Keys.Alt) != 0)
                {
                // Toggles the x-axis label angle between 0 and 90 degrees; any angle other than 0
                // is set back to 0.
                if (xAxis.Scale.FontSpec.Angle == 0)
                    xAxis.Scale.FontSpec.Angle = 90F;
                else
                    xAxis.Scale.FontSpec.Angle = 0;
                zedGraphControl1.AxisChange();
                }

            // Skift grid-visning på linjer
            else if ((ModifierKeys & Keys.Shift) != 0)
                {
                // Each Shift-click steps the y grid through three states: from none to major only,
                // then to major and minor, then back to none.
                if (!yAxis.MajorGrid.IsVisible)
                    yAxis.MajorGrid.IsVisible = true;
                else if (!yAxis.MinorGrid.IsVisible)
                    yAxis.MinorGrid.IsVisible = true;
                else
                    {
                    yAxis.MajorGrid.IsVisible = false;
                    yAxis.MinorGrid.IsVisible = false;
                    }
                }

            // Skift mellom stolper på tekstakse og kurve på logaritmisk skala
            else if ((ModifierKeys & Keys.Alt) != 0)
                {
                // Alt-click switches between bars on a text axis (the "Stolpe" curve) and a line
                // on a log axis (the "Linje" curve). Both named curves must exist in CurveList,
                // since each name lookup's result is used directly.
                if (xAxis.Type == AxisType.Text)
                    {
                    xAxis.Type = AxisType.Log;
                    zedGraphControl1.GraphPane.CurveList["Stolpe"].IsVisible = false;
                    zedGraphControl1.GraphPane.CurveList["Linje"].IsVisible = true;
                    xAxis.Scale.MinAuto = false;
                    // On the log axis the range is fixed from frekvenser[0] to frekvenser[26],
                    // with whole-number labels instead of powers of ten.
                    xAxis.Scale.Min = frekvenser[0];
                    xAxis.Scale.MaxAuto = false;
                    xAxis.Scale.Max = frekvenser[26];
                    xAxis.Scale.IsUseTenPower = false;
                    xAxis.Scale.Format = "f0";
                    }
                else
                    {
                    xAxis.Type = AxisType.Text;
                    zedGraphControl1.GraphPane.CurveList["Stolpe"].IsVisible = true;
                    zedGraphControl1.GraphPane.CurveList["Linje"].IsVisible = false;
                    xAxis.Scale.MinAuto = true;
                    xAxis.Scale.MaxAuto = true;
                    }
                // Reloads the point values after the axis type changes; OppdaterGraf does this
                // only while the element tab is selected.
                OppdaterGraf();
                }
            zedGraphControl1.Refresh();
            }

        /// <summary>
        /// Replaces the current element's sketch with a new Bilde built from bytes and repaints the
        /// sketch box at the end. The image type is chosen from ext, which has to match one of the
        /// upper-case names below with no dot, e.g. "JPG" or "TIFF".
        /// </summary>
        private void AddSkisseMethod(string ext, byte[] bytes)
            {
            SBindingList<Bygningselement> slBygningselement = ((Bygning)(bygningBindingSource[0])).bygningselement;
            Bygningselement myelem = null;
            int iRadNr;
            // Without a current row inside the list, nothing is changed and only the repaint at
            // the end runs.
            if (elem_dgv.CurrentRow != null && elem_dgv.CurrentRow.Index < slBygningselement.Count)
                {
                iRadNr = elem_dgv.CurrentRow.Index;
                myelem = slBygningselement[iRadNr];
                // The old sketch is cleared before the format is checked, so an unknown ext leaves
                // the element with no sketch. That path returns after the message without
                // repainting the sketch box.
                myelem.skisse = null;
                }
            if (myelem != null)
                {
                Bilde mybilde;
                switch (ext)
                    {
                    case "JPG":
                    case "JPEG":
                        // Each Bilde gets a fresh Guid as its id bytes and a title built from the
                        // element's konstruksjonsId.
                        mybilde = new Bilde(Guid.NewGuid().ToByteArray(), enBildeType.JPEG, bytes, "Element " + myelem.konstruksjonsId);
                        break;
                    case "GIF":
                        mybilde = new Bilde(Guid.NewGuid().ToByteArray(), enBildeType.GIF, bytes, "Element " + myelem.konstruksjonsId);
                        break;
                    case "PNG":
                        mybilde = new Bilde(Guid.NewGuid().ToByteArray(), enBildeType.PNG, bytes, "Element " + myelem.konstruksjonsId);
                        break;
                    case "BMP":
                        mybilde = new Bilde(Guid.NewGuid().ToByteArray(), enBildeType.BMP, bytes, "Element " + myelem.konstruksjonsId);
                        break;
                    case "TIF":
                    case "TIFF":
                        mybilde = new Bilde(Guid.NewGuid().ToByteArray(), enBildeType.TIFF, bytes, "Element " + myelem.konstruksjonsId);
                        break;
                    default:
                        MessageBox.Show("Feil ved oppretting av grafikk: Ukjent bildeformat", "Feil", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return;
                    }
                mybilde.bildeKlasse = enBildeKlasse.Tegning;
                myelem.skisse = mybilde;
                }
            byggelement_skisseOnPaint(null, null);
            }

        #endregion

        #region EndringerBygningselement methods

        /// <summary>
        /// Shows the current element's sketch in elem_skissebox. It clears the box when no row is
        /// current, the row lies outside the list, or the element has no sketch. It never reads its
        /// arguments, so it is also called directly with nulls after data changes.
        /// </summary>
        private void byggelement_skisseOnPaint(object sender, PaintEventArgs e)
            {
            SBindingList<Bygningselement> slBygningselement = ((Bygning)(bygningBindingSource[0])).bygningselement;
            int iRadNr;
            if (elem_dgv.CurrentRow != null && elem_dgv.CurrentRow.Index < slBygningselement.Count)
                {
                iRadNr = elem_dgv.CurrentRow.Index;
                if (slBygningselement[iRadNr].skisse != null)
                    {
                    byte[] bildedata = slBygningselement[iRadNr].skisse.getBildeData();
                    // ms wraps bildedata, and Write copies the same bytes onto the same positions,
                    // so the stream content stays equal to bildedata; Position goes back to 0 so
                    // FromStream reads from the start.
                    MemoryStream ms = new MemoryStream(bildedata, 0, bildedata.Length);
                    ms.Write(bildedata, 0, bildedata.Length);
                    ms.Position = 0;
                    // elem_skissebox.Format follows the stored bildeType; a type not listed here
                    // leaves Format at its previous value.
                    switch (slBygningselement[iRadNr].skisse.bildeType)
                        {
                        case enBildeType.JPEG:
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
                        case enBildeType.WMF:
                            elem_skissebox.Format = System.Drawing.Imaging.ImageFormat.Wmf;
                            break;
                        case enBildeType.EMF:
                            elem_skissebox.Format = System.Drawing.Imaging.ImageFormat.Emf;
                            break;
                        case enBildeType.EXIF:
                            elem_skissebox.Format = System.Drawing.Imaging.ImageFormat.Exif;
                            break;
                        }
                    // WMF data is written to temporary.wmf under the user data path and read back
                    // into a new MemoryStream for Image.FromStream, and the file is then deleted.
                    // All other formats load straight from ms.
                    if (elem_skissebox.Format == System.Drawing.Imaging.ImageFormat.Wmf)
                        {
                        // The same file name is used on every paint of a WMF sketch, so each paint
                        // overwrites the previous file before it is read back and deleted.
                        String reportPath = CU.GetUserDataPath(Application.ProductName) + "\\temporary.wmf";
                        StreamWriter sw = new StreamWriter(reportPath);
                        sw.BaseStream.Write(bildedata, 0, bildedata.Length);
                        sw.BaseStream.Flush();
                        sw.BaseStream.Close();
                        elem_skissebox.Photo = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(reportPath)), true);
                        CU.DeleteAnyFile(reportPath, new ConcurrentQueue<typError>(), "");
                        return;
                        }
                    else
                        {
                        elem_skissebox.Photo = System.Drawing.Image.FromStream(ms, true);
                        return;
                        }
                    }
                else
                    {
                    elem_skissebox.Photo = null;
                    return;
                    }
                }
            else
                {
                // Ingen rad er valgt, eller valgt rad er ikke i bindingliste...
                elem_skissebox.Photo = null;
                return;
                }
            }

        /// <summary>
        /// Enlarges or shrinks the sketch by moving it between the tab page and
        /// byggelement_skissegroupBox, and only when a picture is loaded. BringToFront keeps it
        /// above the tab page's other controls when enlarged.
        /// </summary>
        private void elem_skissebox_DoubleClick(object sender, EventArgs e)
            {
            if (elem_skissebox.Photo != null)
                {
                if (elem_skissebox.Parent.Equals(tabPageBygningselement))
                    {
                    elem_skissebox.Parent = byggelement_skissegroupBox;
                    }
                else if (elem_skissebox.Parent.Equals(byggelement_skissegroupBox))
                    {
                    elem_skissebox.Parent = tabPageBygningselement;
                    }
                elem_skissebox.BringToFront();
                }
            }

        #endregion

        #region Events for DataGridViewDetaljer
        /// <summary>
        /// Records that the last input on a grid was a mouse click; dgv_KeyDown clears the flag
        /// again, so LastWasClick tells which of the two came last.
        /// </summary>
        private void dgv_Click(object sender, EventArgs e)
            {
            LastWasClick = true;
            }

        private void dgv_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
            {
            LastWasClick = false;
            }

        /// <summary>
        /// Handles copy and paste keys, on key release, for any grid this handler is attached to.
        /// </summary>
        private void dgv_KeyUp(object sender, KeyEventArgs e)
            {
            // Other senders are ignored; the pattern also yields mydgv for the code below.
            if (!(sender is DataGridView mydgv)) return;

            // Copy (Gi to valgte kolonner (ikke headere) i DataGridView kopiert i utklippstavlen)
            if ((e.Control && e.KeyCode == Keys.Delete) || (e.Shift && e.KeyCode == Keys.Delete) || (e.Control && e.KeyCode == Keys.C) || (e.Control && !e.Shift && e.KeyCode == Keys.Insert))
                {
                // Copy keys are Ctrl+C, Ctrl+Insert, Ctrl+Delete and Shift+Delete.
                // Ctrl+Shift+Insert is left out here and counts as paste below, since the paste
                // test only asks for Shift with Insert.
                CU.CopyDGV2Clipboard(mydgv);
                }

            // Paste (Gi to valgte kolonner (ikke headere) i DataGridView innhold hentet fra utklippstavlen)
            if ((e.Shift && e.KeyCode == Keys.Insert) || (e.Control && e.KeyCode == Keys.V))
                {
                // Paste is chosen by the control's Name, so a grid with any other name ignores
                // paste keys, and renaming elem_dgv or kostnad_dgv would stop paste for it.
                if (mydgv.Name == "elem_dgv")
                    {
                    PasteClipboard2ElemDGV(mydgv);
                    return;
                    }
                if (mydgv.Name == "kostnad_dgv")
                    {
                    PasteClipboard2KostDGV(mydgv);
                    }
                }
            }
        #endregion

        /// <summary>
        /// Refreshes the graph and the description from the current row without rebuilding the
        /// grid.
        /// </summary>
        private void ValgtBygnElemEndret(object sender, EventArgs e)
            {
            OppdaterGraf();
            zedGraphControl1.Refresh();
            OppdaterElementBeskrivelse();
            }

        /// <summary>
        /// Lets a single click on a combo box cell both start editing and show its list; clicks on
        /// headers, where the row or column index is -1, are ignored.
        /// </summary>
        private void DataGridView_Byggelem_CellClick(object sender, DataGridViewCellEventArgs e)
            {
            bool validClick = (e.RowIndex != -1 && e.ColumnIndex != -1);
            if (!(sender is DataGridView dgv)||!validClick) return;
            
            if (dgv.Columns[e.ColumnIndex] is DataGridViewComboBoxColumn)
                {
                dgv.BeginEdit(true);
                // EditingControl is null when BeginEdit did not start editing, so the cast to
                // ComboBox is only made when there is one.
                if (dgv.EditingControl != null) ((ComboBox)dgv.EditingControl).DroppedDown = true;
                }
            }
        /// <summary>
        /// Writes the edited cell back to the Bygningselement at the row's index, choosing the
        /// field by column. Columns 0 to 5 are plain element fields, 6 is Rw, 7 and 8 are the C
        /// values, and 9 onward are bands of the R spectrum. A value that cannot be stored is
        /// undone with CancelEdit, and the cell is refilled from the model.
        /// </summary>
        private void DataGridView_Byggelem_CellEndEdit(object sender, DataGridViewCellEventArgs e)
            {
            DataGridView mydgv = (DataGridView)sender;
            // The flag stays set until the finally block, through every early return below, so
            // OppdaterBygningselement does nothing while a value is written back.
            IsUpdatingElem = true;
            try
                {
                switch (e.ColumnIndex)
                    {
                    case 0:
                        // Opprinnelse
                        try
                            {
                            ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].opprinnelse = (string)mydgv.CurrentCell.FormattedValue;
                            }
                        catch
                            {
                            // Kunne ikke sette verdi
                            mydgv.CancelEdit();
                            // Refilling the cell from the model puts back the last accepted value;
                            // the same pattern repeats for the other text and number columns
                            // below.
                            mydgv.CurrentCell.Value = ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].opprinnelse;
                            }
                        return;
                    case 1:
                        // ID
                        try
                            {
                            ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].konstruksjonsId = ((string)mydgv.CurrentCell.FormattedValue);
                            }
                        catch
                            {
                            // Kunne ikke sette verdi
                            mydgv.CancelEdit();
                            mydgv.CurrentCell.Value = ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].konstruksjonsId;
                            }
                        return;
                    case 2:
                        // Kortnavn
                        try
                            {
                            ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].kortnavn = ((string)mydgv.CurrentCell.FormattedValue);
                            }
                        catch
                            {
                            // Kunne ikke sette verdi
                            mydgv.CancelEdit();
                            mydgv.CurrentCell.Value = ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].kortnavn;
                            }
                        return;
                    // Convert.ToDateTime reads the shown text with the current culture; text it
                    // cannot read brings back the stored date.
                    case 3:
                        // Dato
                        try
                            {
                            ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].dato = Convert.ToDateTime(mydgv.CurrentCell.FormattedValue);
                            }
                        catch
                            {
                            // Kunne ikke sette verdi
                            mydgv.CancelEdit();
                            mydgv.CurrentCell.Value = ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].dato;
                            }
                        return;
                    // Unlike the other columns, this case has no catch; a value matching no desc
                    // is stored unchanged as the kategori.
                    case 4:
                        // Kategori (Mono's combo cell gives the shown text (desc), not the code (val): map it back)
                        foreach (ElementKategoriStruct ek in ElementKategori.elementkategoriliste)
                            if (ek.desc.Equals(mydgv.CurrentCell.Value)) mydgv.CurrentCell.Value = ek.val;
                        ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].kategori = ((string)mydgv.CurrentCell.Value);
                        return;
                    case 5:
                        // Beskrivelse
                        try
                            {
                            ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].beskrivelse = ((string)mydgv.CurrentCell.FormattedValue);
                            }
                        catch
                            {
                            // Kunne ikke sette verdi
                            mydgv.CancelEdit();
                            mydgv.CurrentCell.Value = ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].beskrivelse;
                            }
                        return;
                    case 6:
                        // Rw-verdi
                        if (mydgv.CurrentCell.Tag != null)
                            {
                            // An Rw cell with a Tag already has its Støynivå, so only that level's
                            // verdi is changed.
                            try
                                {
                                ((Støynivå)(mydgv.CurrentCell.Tag)).verdi = clsInMod.ParseTomVerdi(mydgv.CurrentCell.FormattedValue, 1);
                                }
                            catch
                                {
                                // Kunne ikke sette verdi
                                mydgv.CancelEdit();
                                mydgv.CurrentCell.Value = ((Støynivå)(mydgv.CurrentCell.Tag)).verdi;
                                }
                            }
                        else
                            {
                            try
                                {
                                Guid g = Guid.NewGuid();
                                // With no Tag, the element had no RW level in the grid yet. A new
                                // Støynivå with a fresh Guid and the RW parameter from the
                                // configuration is added to the element's nivå list.
                                Støynivå nystøy = new Støynivå(g.ToByteArray(), clsInMod.ParseTomVerdi(mydgv.CurrentCell.FormattedValue, 1), InModSignal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("RW"));
                                ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].lydisolering.nivå.Add(nystøy);
                                // Tagging the cell makes the next edit of it update this level
                                // instead of adding another one.
                                mydgv.CurrentCell.Tag = nystøy;
                                }
                            catch
                                {
                                // On failure the Tag is cleared so the cell stays unlinked;
                                // nothing reaches nivå, since Add comes after the parse and the
                                // parameter lookup.
                                mydgv.CancelEdit();
                                mydgv.CurrentCell.Tag = null;
                                }
                            }
                        return;
                    // C values are parsed with 0 as the second argument, the same figure used when
                    // OppdaterBygningselement formats them with N0.
                    case 7:
                    // C [50-5000]
                        try
                            {
                            ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].Ctr505000 = clsInMod.ParseTomVerdi(mydgv.CurrentCell.FormattedValue, 0);
                            }
                        catch
                            {
                            // Kunne ikke sette verdi
                            mydgv.CancelEdit();
                            mydgv.CurrentCell.Value = ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].Ctr505000;
                            }
                        return;
                    case 8:
                        // C [100-3150]
                        try
                            {
                            ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].Ctr1003150 = clsInMod.ParseTomVerdi(mydgv.CurrentCell.FormattedValue, 0);
                            }
                        catch
                            {
                            // Kunne ikke sette verdi
                            mydgv.CancelEdit();
                            mydgv.CurrentCell.Value = ((Bygning)bygningBindingSource[0]).bygningselement[e.RowIndex].Ctr1003150;
                            }
                        return;
                    default:
                        // Column c from 9 upward is band c - 9. The negated empty spectrum is the
                        // starting array used when the row has no spectrum yet.
                        double[] d = Spekter.HentTomtSpekter();
                        for (int i = 0; i < d.Length; i++) d[i] = -d[i];
                        if (mydgv.CurrentCell.Tag != null)
                            {
                            // Endre på spektertreff tilhørende dette spekteret
                            Spekter mster = (Spekter)(mydgv.CurrentCell.Tag);
                            try
                                {
                                // For an existing spectrum the stored array is fetched, one band
                                // is replaced and the whole array is stored back. Editing column
                                // 12 replaces d[3] and leaves every other band as it was.
                                d = mster.getSpekterverdier(true);
                                d[e.ColumnIndex - 9] = Innemodul.clsInMod.ParseTomVerdi(mydgv.CurrentCell.FormattedValue, 1);
                                mster.setSpekterverdier(d, true);
                                }
                            catch
                                {
                                // Kunne ikke sette verdi
                                mydgv.CancelEdit();
                                mydgv.CurrentCell.Value = d[e.ColumnIndex - 9];
                                }
                            }
                        else
                            {
                            try
                                {
                                // Etablere spekter
                                Guid g = System.Guid.NewGuid();
                                // With no Tag the row has no R spectrum. A new one is built from
                                // the starting array with only the edited band replaced, all
                                // spectrum cells of the row are filled and tagged with it, and
                                // only then is it added to the element taken from the row Tag.
                                Spekter nyspekter = new Spekter(g.ToByteArray(), enSpektertype.R);

                                // Regne om fra tekst til tall
                                d[e.ColumnIndex - 9] = Innemodul.clsInMod.ParseTomVerdi(mydgv.CurrentCell.FormattedValue, 1);

                                // Lagre verdiene til det nyetablerte spekteret
                                nyspekter.setSpekterverdier(d, true);

                                // Legg til de nylig regnede verdiene i DataGridViewen
                                for (int i = 0; i < d.Length; i++)
                                    {
                                    // These cells receive the raw double values, not the
                                    // N1-formatted values that OppdaterBygningselement writes.
                                    mydgv.CurrentRow.Cells[9 + i].Value = d[i];
                                    mydgv.CurrentRow.Cells[9 + i].Tag = nyspekter;
                                    }

                                // Legg til det nylig etablerte sepekteret i samlingen av spektere for dette elementet
                                ((Bygningselement)mydgv.CurrentRow.Tag).lydisolering.spekter.Add(nyspekter);
                                }
                            catch
                                {
                                // Tilording var ikke mulig, annuller denne endringen og gå tilbake til forrige verdi
                                mydgv.CancelEdit();
                                // On failure every spectrum cell of the row is blanked and
                                // untagged, so the row again counts as having no spectrum and the
                                // next edit starts over.
                                for (int i = 0; i < d.Length; i++)
                                    {
                                    mydgv.CurrentRow.Cells[9 + i].Value = "";
                                    mydgv.CurrentRow.Cells[9 + i].Tag = null;
                                    }
                                mydgv.CurrentCell.Value = "";
                                mydgv.CurrentCell.Tag = null;
                                }
                            }
                        // Only spectrum edits redraw the graph here; every other column returns
                        // before reaching this point.
                        OppdaterGraf();
                        zedGraphControl1.Refresh();
                        return;
                    }
                }
            finally
                {
                // Reset in finally so that neither an exception nor an early return leaves
                // OppdaterBygningselement blocked.
                IsUpdatingElem = false;
                }
            }

        }
    }
