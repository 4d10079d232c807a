using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonUtils;
using ZedGraph;
using Microsoft.Reporting.WinForms;
using System.Drawing.Printing;
using System.Net.NetworkInformation;

namespace Innemodul
{
	public partial class frmByggDetaljer : Form
	{
        private void PasteClipboard2ElemDGV(DataGridView dgv)
        {
            int tmpi, minC, minR, C, R;
            int currRow, currCol;

            currRow = 0; currCol = 0;
            // IsUpdatingElem stays set during the paste, and the finally block always clears it
            // before the single OppdaterBygningselement refresh, even on error.
            IsUpdatingElem = true;
            try
            {
                DataGridViewSelectedCellCollection selCC = dgv.SelectedCells;
                if (selCC.Count > 0)
                {
                    // minC ends up holding the smallest row index and minR the smallest column
                    // index, despite the names. R and C are taken from them just below.
                    minC = minR = Int32.MaxValue;
                    foreach (DataGridViewCell cell in selCC)
                    {
                        if (cell.RowIndex < minC)
                            minC = cell.RowIndex;
                        if (cell.ColumnIndex < minR)
                            minR = cell.ColumnIndex;
                    }
                    R = minC;
                    C = minR;
                    currRow = dgv.CurrentCell.RowIndex;
                    currCol = dgv.CurrentCell.ColumnIndex;
                }
                else
                {
                    currRow = dgv.CurrentCell.RowIndex;
                    R = currRow;
                    minC = currRow;
                    currCol = dgv.CurrentCell.ColumnIndex;
                    C = currCol;
                    minR = currCol;
                }
                // Each clipboard line fills one grid row, starting at the top-left selected cell
                // (or the current cell when nothing is selected). Both CR and LF split lines and
                // empty entries are dropped, so CRLF text gives no blank rows; a truly blank line
                // in the data is skipped too, not pasted as an empty row.
                foreach (String row in Clipboard.GetText().Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Rows past the end of the grid are dropped rather than added.
                    if (R >= dgv.RowCount)
                        break;
                    String[] values = row.Split(new char[] { '\t' });
                    // The column restarts at the left edge of the paste area for every row.
                    // Starting at minR - 1 makes the first C++ land on minR.
                    C = minR - 1;
                    for (tmpi = 0; tmpi < values.Length; tmpi++)
                    {
                        C++;
                        // Hidden columns take no clipboard value. The value goes to the next
                        // visible column instead, so tab-separated fields match only the visible
                        // layout.
                        if (C < dgv.ColumnCount && !dgv.Columns[C].Visible)
                        {
                            while ((C < dgv.ColumnCount) && !dgv.Columns[C].Visible)
                                C++;
                        }
                        if (C >= dgv.ColumnCount)
                            break;
                        String currVal = values[tmpi];
                        // Read-only cells keep their value, but they still use up one
                        // tab-separated field, so the fields after them do not shift left.
                        if (!dgv[C, R].ReadOnly)
                        {
                            // Column indices are hard-wired to Bygningselement fields. Reordering
                            // or inserting grid columns changes which field each pasted value
                            // lands in. Columns 9 and up are spectrum bands, indexed from 0 as C -
                            // 9.
                            switch (C)
                            {
                                case 0: //opprinnelse
                                    ((Bygning)bygningBindingSource[0]).bygningselement[R].opprinnelse = currVal;
                                    break;
                                case 1: //konstruksjonsId
                                    ((Bygning)bygningBindingSource[0]).bygningselement[R].konstruksjonsId = currVal;
                                    break;
                                case 2: //kortnavn
                                    ((Bygning)bygningBindingSource[0]).bygningselement[R].kortnavn = currVal;
                                    break;
                                case 3: //dato
                                    ((Bygning)bygningBindingSource[0]).bygningselement[R].dato = Convert.ToDateTime(currVal);
                                    break;
                                case 4: //kategori
                                    ((Bygning)bygningBindingSource[0]).bygningselement[R].kategori = currVal;
                                    break;
                                case 5: //beskrivelse
                                    ((Bygning)bygningBindingSource[0]).bygningselement[R].beskrivelse = currVal;
                                    break;
                                case 6: //RW
                                    // A cell Tag holds the existing Støynivå. Without one, a new
                                    // RW level is created and added to the element's lydisolering.
                                    if (dgv[C, R].Tag != null)
                                        ((Støynivå)dgv[C, R].Tag).verdi = Convert.ToDouble(currVal);
                                    else
                                    {
                                        Støynivå støy = new Støynivå(Guid.NewGuid().ToByteArray(), Convert.ToDouble(currVal), InModSignal.InModKonfig.konfig.lovligeEnheterStøy.FinnParameter("RW"));
                                        ((Bygning)bygningBindingSource[0]).bygningselement[R].lydisolering.nivå.Add(støy);
                                    }
                                    break;
                                case 7: //Ctr505000
                                    ((Bygning)bygningBindingSource[0]).bygningselement[R].Ctr505000 = Convert.ToDouble(currVal);
                                    break;
                                case 8: //Ctr1003150
                                    ((Bygning)bygningBindingSource[0]).bygningselement[R].Ctr1003150 = Convert.ToDouble(currVal);
                                    break;
                                default: //spekterverdi
                                    // This spectrum starts as the negated empty spectrum, so only
                                    // the pasted band gets a real value. It is used only when the
                                    // cell has no Spekter yet.
                                    double[] tmp2 = Spekter.HentTomtSpekter();
                                    for (int i = 0; i < tmp2.Length; i++)
                                        tmp2[i] = -tmp2[i];
                                    if (dgv[C, R].Tag != null)
                                    {
                                        Spekter spekterListe = (Spekter)dgv[C, R].Tag;
                                        // For an existing spectrum, the other bands are kept; only
                                        // index C - 9 is overwritten.
                                        tmp2 = spekterListe.getSpekterverdier(true);
                                        tmp2[C - 9] = Convert.ToDouble(currVal);
                                        spekterListe.setSpekterverdier(tmp2, true);
                                    }
                                    else
                                    {
                                        Spekter tmpS = new Spekter(Guid.NewGuid().ToByteArray(), enSpektertype.R);
                                        tmp2[C - 9] = Convert.ToDouble(currVal);
                                        tmpS.setSpekterverdier(tmp2, true);
                                        ((Bygningselement)dgv.Rows[R].Tag).lydisolering.spekter.Add(tmpS);
                                    }
                                    break;
                            }
                        }
                    }
                    R++;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Feil ved innliming av innhold fra utklippstavle:\n\n" + e.Message, "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                IsUpdatingElem = false;
                OppdaterBygningselement();
                dgv.Focus();
                try
                {
                    // Selection is restored to the cell that was current before the paste. This
                    // can throw if the grid shrank, which is why the exception is swallowed.
                    dgv.CurrentCell = dgv[currCol, currRow];
                }
                catch { }
            }
        }

        private void DirtyCellChanged(object sender, EventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            // The column type is compared by full name, so a subclass of
            // DataGridViewComboBoxColumn does not match.
            String ColType = dgv.CurrentCell.OwningColumn.GetType().ToString();
            // Commits a combo box choice right away after a click, so the bound value changes
            // without the user leaving the cell.
            if (dgv.IsCurrentCellDirty && LastWasClick)
            {
                if (ColType.Equals("System.Windows.Forms.DataGridViewComboBoxColumn"))
                {
                    dgv.EndEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
        }
        private void dgv_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            ComboBox cmb = e.Control as ComboBox;
            if (cmb is object)
            {
                cmb.Tag = (DataGridView)sender;
                // Unsubscribing before subscribing keeps one handler, because the grid reuses the
                // same editing control every time it is shown.
                cmb.DropDown -= cmb_DropDown;
                cmb.DropDown += cmb_DropDown;
            }
        }

        private void cmb_DropDown(object sender, EventArgs e)
        {
            ComboBox senderComboBox = sender as ComboBox;
            int width = senderComboBox.DropDownWidth;
            // The Graphics object from CreateGraphics is never disposed here.
            Graphics g = senderComboBox.CreateGraphics();
            Font font = senderComboBox.Font;
            int maxDropDownRows = senderComboBox.MaxDropDownItems;
            int vertScrollBarWidth = 0;
            // Room for a scrollbar is added only when the list is longer than MaxDropDownItems.
            // The extra 3 pixels are padding.
            if (senderComboBox.Items.Count > maxDropDownRows)
                vertScrollBarWidth = SystemInformation.VerticalScrollBarWidth;
            foreach (var item in senderComboBox.Items)
            {
                string desc;
                if (item.GetType().Equals(typeof(ElementKategoriStruct)))
                {
                    ElementKategoriStruct tmpI = (ElementKategoriStruct)item;
                    desc = tmpI.desc;
                }
                else if (item.GetType().Equals(typeof(string)))
                {
                    desc = (string)item;
                }
                else
                    return;
                int itemWidth = (int)g.MeasureString(desc, font).Width + vertScrollBarWidth + 3;
                if (width < itemWidth)
                    width = itemWidth;
            }
            DataGridView dgv = senderComboBox.Tag as DataGridView;
            if (dgv is object)
            {
                // The widened dropdown width is stored on the column, so it persists for later
                // edits in that column.
                if (dgv.Columns[dgv.CurrentCell.ColumnIndex] is DataGridViewComboBoxColumn dgvc)
                    dgvc.DropDownWidth = width;
            }
        }

        private void SlettBygningselement(object sender, EventArgs e)
        {
            if (elem_dgv.CurrentRow is null)
                return;
            int tmpi;
            tmpi = elem_dgv.CurrentRow.Index;
            if (tmpi >= 0 && tmpi < ((Bygning)bygningBindingSource[0]).bygningselement.Count)
            {
                Bygningselement tmpB;
                tmpB = ((Bygning)bygningBindingSource[0]).bygningselement[elem_dgv.CurrentRow.Index];
                // Elements used by any lydvegg cannot be deleted. The default answer is No.
                if (((Bygning)bygningBindingSource[0]).ElementIBruk(tmpB))
                {
                    MessageBox.Show("Bygningselement '" + tmpB.konstruksjonsId + "' er i bruk i en eller flere lydveger og kan derfor ikke slettes", "Slett bygningselement", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                if (MessageBox.Show("Ønsker du å slette bygningselement '" + tmpB.konstruksjonsId + "'?", "Slett bygningselement?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    ((Bygning)bygningBindingSource[0]).bygningselement.RemoveAt(elem_dgv.CurrentRow.Index);
                }
                return;
            }
        }
        private void LeggTilBygningselement(object sender, EventArgs e)
        {
            Bygningselement newBelem;
            // New elements get a fresh GUID, the placeholder ID "00.00", origin "Egen" and the
            // current time.
            newBelem = new Bygningselement(Guid.NewGuid().ToByteArray(), "00.00");
            newBelem.opprinnelse = "Egen";
            newBelem.dato = DateTime.Now;
            ((Bygning)bygningBindingSource[0]).bygningselement.Add(newBelem);
        }
        private void KopierBygningselement(object sender, EventArgs e)
        {
            if (elem_dgv.CurrentRow is null)
                return;
            // The copy is appended at the end of the list, not placed next to its source row.
            if (((Bygning)bygningBindingSource[0]).bygningselement.Count > elem_dgv.CurrentRow.Index)
            {
                ((Bygning)bygningBindingSource[0]).bygningselement.Add(((Bygning)bygningBindingSource[0]).bygningselement[elem_dgv.CurrentRow.Index].CopyNew());
                OppdaterBygningselement();
            }
        }
        private void SlettUbrukteButton_Click(object sender, EventArgs e)
        {
            ((Bygning)bygningBindingSource[0]).SlettUbrukteElement();
        }
        private void KopierTilDBButton_Click(object sender, EventArgs e)
        {
            if (elem_dgv.CurrentRow is null)
                return;
            // The element exported is the one in the current grid row.
            Bygningselement currBelem = ((Bygning)bygningBindingSource[0]).bygningselement[elem_dgv.CurrentRow.Index] as Bygningselement;
            string newID = currBelem.konstruksjonsId;
            // On an ID clash the export gets ID + "X", for example "12.34" becomes "12.34X". Only
            // one such check is made, so "12.34X" could itself already exist.
            string oldID = newID + "X";
            Bygningselement oldElem = Bygningselement.FinnElement(konstruksjoner, newID);
            bool endreID = false;
            if (oldElem is object)
            {
                if (MessageBox.Show("ADVARSEL: Konstruksjonselement med ID '" + newID + "' finnes fra før i konstruksjonsdatabasen.\n\nØnsker du å kopiere elementet til databasen med ny ID '" + oldID + "'?", "Endre ID og kopiere til database?", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
                    return;
                endreID = true;
            }
            else
            {
                if (MessageBox.Show("Ønsker du å kopiere konstruksjonselementet med ID '" + newID + "' til konstruksjonsdatabasen?", "Kopiere til database?", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
                    return;
                oldElem = currBelem;
            }
            // The database always receives a CopyNew copy of the edited element. When the ID is
            // taken, only the copy's ID is replaced.
            Bygningselement dbElem = (Bygningselement)currBelem.CopyNew();
            if (endreID)
            {
                dbElem.konstruksjonsId = oldID;
            }
            // The element is added to konstruksjoner before the IO lock is requested. If the lock
            // is refused, the in-memory list still holds it but the file is not rewritten.
            konstruksjoner.Add(dbElem);
            if (InMod is object)
            {
                if (!InMod.GetIOLock("Fil Eksport (konstruksjoner)", "frmByggDetaljer", true))
                    return;
                // Writes the whole konstruksjoner list to konstruk.dat under the configured
                // "Konstruk" path, then blocks until the IO lock is released.
                InMod.Import.OnImport(enImpSource.TIL_KonstrFil, enFletting.Irrelevant, enDatabredde.Irrelevant, InModSignal.InModKonfig.oppsett.GetPath("Konstruk") + "\\konstruk.dat", "", -1, -1, false);
                InMod.WaitForIOLockRelease();
            }
        }
#if false // Dispose(bool) is defined in frmByggDetaljer.Designer.cs
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
#endif
    }
}
