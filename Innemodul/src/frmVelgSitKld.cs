/*
 * Builds a modal chooser that lists Situasjon items, Kilde items or plain strings, chosen by
 * VelgerWhat. It shows them as generated radio buttons for a single choice or as checkboxes for
 * several. The caller sets it up with SetData, shows it, then checks wasCanceled and reads the
 * choice with GetData or GetDataMulti. SetFormLayout rebuilds the generated controls through Clean
 * and resizes the form each time it runs, and the optional default/alternative toggle pair
 * triggers that rebuild while keeping checked positions. In single mode a click on an item records
 * it and closes the form at once; in multi mode OK closes it, and optional shortcut keys toggle
 * items by position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;

namespace Innemodul
{
    public class frmVelgSitKld : Form
    {
        /// <summary>
        /// Single-mode result, set by rad_CheckedChanged from the clicked button's Tag. Only the
        /// one matching VelgerWhat is filled, and Clean resets all three.
        /// </summary>
        private Situasjon sit = null;
        private Kilde kld = null;
        private int formwidth;
        /// <summary>
        /// Designer height captured in the constructor. Each layout starts from it, so repeated
        /// rebuilds do not keep growing the form.
        /// </summary>
        private int origheight;
        private int altidx = -1;

        private IContainer components = null;
        private Button cmdCancel;
        private Label lblInfo;
        private RadioButton radDummy;
        private CheckBox boxDummy;
        private Button cmdOK;
        private RadioButton radAlternative;
        private RadioButton radDefault;

        /// <summary>
        /// Generated controls in source order, so index i matches item i, its Tag and shortcuts[i].
        /// </summary>
        private List<RadioButton> knapper = new List<RadioButton>();
        private List<CheckBox> bokser = new List<CheckBox>();

        /// <summary>
        /// Backed by WasCanceled, which starts true, so closing by the title bar or Escape counts
        /// as cancel. Only an item click or OK sets it false.
        /// </summary>
        public bool wasCanceled { get => WasCanceled; set => WasCanceled = value; }

        private int VelgerWhat;     //1=sit -1=kld --> alt
        private bool multi = false;
        private bool showDefAlt = false;
        private bool defIsSelected = true;

        private string vinduDef;
        private string vinduAlt;
        private string overskrDef;
        private string overskrAlt;

        /// <summary>
        /// Lower bound for the computed form width in SetFormLayout.
        /// </summary>
        private int minformwidth = 278;
        private bool WasCanceled = true;
        private SBindingList<Kilde> kldr;
        private string[] alt;
        private SBindingList<Situasjon> sits;
        private List<string> shortcuts;

        public frmVelgSitKld()
        {
            InitializeComponent();
            origheight = Height;
        }

        /// <summary>
        /// Walks Controls backwards so RemoveAt does not shift indexes not yet visited. It removes
        /// every generated CheckBox and RadioButton but keeps the hidden Dummy templates and the
        /// two toggle buttons, then clears the lists and the single-mode result.
        /// </summary>
        private void Clean()
        {
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                if (!(Controls[i].Name.Contains("Dummy")))
                {
                    if (Controls[i].Name == "radDefault" || Controls[i].Name == "radAlternative")
                    {
                        continue;

                    }
                    if (Controls[i].GetType() == typeof(CheckBox) || Controls[i].GetType() == typeof(RadioButton))
                    {
                        Controls.RemoveAt(i);
                    }

                }
            }
            bokser.Clear();
            knapper.Clear();
            sit = null;
            kld = null;
            altidx = -1;
        }

        /// <summary>
        /// Only the collection that matches What is read, so the other two may be passed as null.
        /// VinduTekstAlt and OverskriftAlt are stored before the toggles are touched because
        /// checking radAlternative below fires its handler, which reads them.
        /// </summary>
        public void SetData(int What, string Vindutekst, string Overskrift, SBindingList<Kilde> _kldr, string[] _alt, SBindingList<Situasjon> _sits, bool _multi, bool _showDefAlt = false, bool _defIsSelected = true, string VinduTekstAlt = "", string OverskriftAlt = "", List<string> _shortcuts = null)
        {
            VelgerWhat = What;
            Text = vinduDef = Vindutekst;
            lblInfo.Text = overskrDef = Overskrift;
            kldr = _kldr;
            alt = _alt;
            sits = _sits;
            multi = _multi;
            showDefAlt = _showDefAlt;
            defIsSelected = _defIsSelected;

            vinduAlt = VinduTekstAlt;
            overskrAlt = OverskriftAlt;
            shortcuts = _shortcuts;

            // Setting Checked here can fire the matching toggle handler, which already runs
            // SetFormLayout(true) once; the call at the end then rebuilds again from scratch.
            if (showDefAlt == true)
            {
                radDefault.Visible = true;
                radAlternative.Visible = true;
                if (defIsSelected == false)
                {
                    radAlternative.Checked = true;
                }
                else
                {
                    radDefault.Checked = true;
                }

            }

            SetFormLayout();
        }

        /// <summary>
        /// Rebuilds the generated list and resizes the form. With keepChecks in multi mode, the
        /// positions of checked boxes are saved before Clean and re-checked afterwards by index, so
        /// a toggle switch keeps the same rows checked.
        /// </summary>
        private void SetFormLayout(bool keepChecks = false)
        {
            int count;
            int tempwidth = 0;
            List<int> checkedints = new List<int>(); //hold oversikt over Sit/Kld/Alternativ indekser som var checked før formstørrelse endres.
            if (multi & keepChecks)
            {
                for (int i = 0; i < bokser.Count; i++)
                {
                    if (bokser[i].Checked)
                    {
                        checkedints.Add(i);
                    }
                }
            }

            Clean();
            Height = origheight;
            // Without the toggle row the form loses one toggle height, which is 17 pixels with the
            // designer sizes.
            if (!radDefault.Visible && !radAlternative.Visible)
            {
                Height = Height - radDefault.Height;
            }


            if (VelgerWhat == -1) { count = kldr.Count;  }
            else if (VelgerWhat == 1) { count = sits.Count; }
            else { count = alt.Length;}

            // A shortcut list whose length differs from the item count is dropped, so every later
            // shortcuts[i] lookup here and in KeyDown stays in range.
            if (shortcuts != null && shortcuts.Count != count)
            {
                shortcuts = null;
            }

            if (multi == true)
            {
                cmdOK.Visible = true;
                CheckBox cbox;
                for (int i = 0; i < count; i++)
                {
                    cbox = new CheckBox();
                    cbox.AutoSize = true;
                    if (VelgerWhat == -1) { cbox.Text = kldr[i].navn; }
                    else if (VelgerWhat == 1) { cbox.Text = sits[i].navn; }
                    else { cbox.Text = alt[i]; }
                    if (shortcuts != null)
                    {
                        if (shortcuts[i].Length > 0)
                        {
                            cbox.Text = cbox.Text + " (" + shortcuts[i] + ")"; 
                        }
                    }
                  
                    cbox.Checked = false;
                    cbox.Left = boxDummy.Left;
                    // Rows step by 1.25 template heights. With the 17-pixel template that is 21
                    // pixels, so row 3 sits 63 pixels below the template.
                    cbox.Top = boxDummy.Top + i * (int)(boxDummy.Height * 1.25);
                    if (VelgerWhat == -1) { cbox.Tag = kldr[i]; }
                    else if (VelgerWhat == 1) { cbox.Tag = sits[i]; }
                    else { cbox.Tag = i; }
                    cbox.Parent = this;
                    Controls.Add(cbox);
                    cbox.BringToFront();
                    bokser.Add(cbox);
                    if (cbox.Width > tempwidth) { tempwidth = cbox.Width; }
                }

                cbox = bokser[count - 1];
                // The template row already fits in origheight, so only count - 1 extra rows are
                // added; four items add 3 × 21 = 63 pixels.
                Height = Height + (count - 1) * (int)(boxDummy.Height * 1.25);
                if (keepChecks == true) { PreChkMultiElems(checkedints); }
            }
            else
            {
                RadioButton rad;
                for (int i = 0; i < count; i++)
                {
                    rad = new RadioButton();
                    rad.AutoSize = true;
                    if (VelgerWhat == -1) { rad.Text = kldr[i].navn; }
                    else if (VelgerWhat == 1) { rad.Text = sits[i].navn; }
                    else { rad.Text = alt[i]; }
                    if (shortcuts != null)
                    {
                        if (shortcuts[i].Length > 0)
                        {
                            rad.Text = rad.Text + " (" + shortcuts[i] + ")";
                        }
                    }
                    rad.Checked = false;
                    rad.Left = radDummy.Left;
                    rad.Top = radDummy.Top + i * (int)(radDummy.Height * 1.25);
                    if (VelgerWhat == -1) { rad.Tag = kldr[i]; }
                    else if (VelgerWhat == 1) { rad.Tag = sits[i]; }
                    else { rad.Tag = i; }
                    // Only radio buttons get this handler, so checking one ends the dialog.
                    rad.CheckedChanged += rad_CheckedChanged;
                    rad.Parent = this;
                    Controls.Add(rad);
                    rad.BringToFront();
                    knapper.Add(rad);
                    if (rad.Width > tempwidth) { tempwidth = rad.Width; }
                }

                rad = knapper[count - 1];
                Height = Height + (count - 1) * (int)(radDummy.Height * 1.25);
            }

            if (showDefAlt)
            {
                Height = Height + (int)(radDefault.Height * 1.25);
            }

            // Width is the largest of three values: label plus margins, widest item plus margins,
            // and the toggle row, with minformwidth as the floor. With the designer sizes the
            // toggle row gives 120 + 119 + 24 = 263, so the 278 floor wins unless a label or item
            // is wider.
            formwidth = 3 * lblInfo.Left + lblInfo.Width;
            tempwidth = tempwidth + 3 * lblInfo.Left;
            if (formwidth < tempwidth) { formwidth = tempwidth; }
            tempwidth = radAlternative.Left + radAlternative.Width + 2 * lblInfo.Left;
            if (formwidth < tempwidth) { formwidth = tempwidth; }
            if (formwidth < minformwidth) { formwidth = minformwidth; }

            Width = formwidth;

            // Centres the buttons. At width 278, OK goes to 139 - 10 - 75 = 54 and Cancel to 149;
            // when Cancel is alone it goes to 139 - 37 = 102.
            if (multi == true)
            {
                cmdOK.Left = Width / 2 - 10 - cmdOK.Width;
                cmdCancel.Left = Width / 2 + 10;
            }
            else
            {
                cmdCancel.Left = Width / 2 - cmdCancel.Width / 2;
            }

        }


        /// <summary>
        /// Checks each box whose position appears in idxtocheck; indexes past the end match nothing
        /// and are ignored.
        /// </summary>
        public void PreChkMultiElems(List<int> idxtocheck)
        {
            int i = -1;
            foreach (CheckBox box in bokser)
            {
                i = i + 1;
                if (idxtocheck.Contains(i))
                {
                    box.Checked = true;
                }
            }

        }


        /// <summary>
        /// Single-mode selection: reads the item from the sender's Tag into the field matching
        /// VelgerWhat, then closes the form as confirmed.
        /// </summary>
        private void rad_CheckedChanged(object sender, EventArgs e)
        {
            if (VelgerWhat == 1)
            {
                sit = ((RadioButton)sender).Tag as Situasjon;
            }
            else if (VelgerWhat == -1)
            {
                kld = ((RadioButton)sender).Tag as Kilde;
            }
            else
            {
                altidx = (int)((RadioButton)sender).Tag;
            }
            wasCanceled = false;
            Close();
        }


        /// <summary>
        /// Returns only the single-mode result matching VelgerWhat; the other outputs stay null or
        /// -1. After a cancel, the matching output is also null or -1 because nothing was recorded.
        /// </summary>
        public void GetData(out Situasjon situt, out Kilde kldut, out int aidxut, out bool defSelected)
        {
            situt = null;
            kldut = null;
            aidxut = -1;
            if (VelgerWhat == 1)
            {
                situt = sit;
            }
            else if (VelgerWhat == -1)
            {
                kldut = kld;
            }
            else
            {
                aidxut = altidx;
            }

            defSelected = defIsSelected;

        }

        /// <summary>
        /// Collects the Tags of checked boxes in display order and fills only the list matching
        /// VelgerWhat; the other two come back empty.
        /// </summary>
        public void GetDataMulti(out List<Situasjon> sitsut, out List<Kilde> kldrut, out List<int> aidxerut, out bool defSelected)
        {
            sitsut = new List<Situasjon>();
            kldrut = new List<Kilde>();
            aidxerut = new List<int>();

            if (VelgerWhat == 1)
            {
                foreach (CheckBox box in bokser)
                {
                    if (box.Checked)
                    {
                        sitsut.Add(box.Tag as Situasjon);
                    }
                }
            }
            else if (VelgerWhat == -1)
            {
                foreach (CheckBox box in bokser)
                {
                    if (box.Checked)
                    {
                        kldrut.Add(box.Tag as Kilde);
                    }
                }
            }
            else
            {
                foreach (CheckBox box in bokser)
                {
                    if (box.Checked)
                    {
                        aidxerut.Add((int)box.Tag);
                    }
                }

            }

            defSelected = defIsSelected;
        }



        private void cmdCancel_Click(object sender, EventArgs e)
        {
            wasCanceled = true;
            Close();
        }


        private void frmVelgSitKld_Shown(object sender, EventArgs e)
        {
            cmdOK.Focus();
        }

        /// <summary>
        /// KeyPreview lets the form see keys before its controls do. The key code is turned into
        /// text with KeysConverter and compared with each shortcut, and the first match toggles the
        /// item at that position. In single mode that checks a radio button, whose handler records
        /// the choice and closes the form.
        /// </summary>
        private void frmVelgSitKld_KeyDown(object sender, KeyEventArgs e)
        {
            if (shortcuts == null) { return;  }
            KeysConverter kc = new KeysConverter();
            string stringPressed = kc.ConvertToString(e.KeyCode);    

            for (int i = 0; i < shortcuts.Count; i++)
            {
                if (shortcuts[i] == stringPressed)
                {
                    if (multi)
                    {
                        bokser[i].Checked = !bokser[i].Checked;
                    }
                    else
	                {
                        knapper[i].Checked = !knapper[i].Checked;
                    }
                    return;
                }
                
            }
            

        }

        private void radDefault_CheckedChanged(object sender, EventArgs e)
        {
            // Skips the rebuild while neither toggle is checked.
            if (!radDefault.Checked && !radAlternative.Checked) { return; }
            this.Text = vinduDef;
            lblInfo.Text = overskrDef;
            defIsSelected = radDefault.Checked;
            SetFormLayout(true);
        }

        /// <summary>
        /// Switches to the alternative texts and rebuilds while keeping checked positions.
        /// defIsSelected is read back from radDefault rather than set to a fixed value.
        /// </summary>
        private void radAlternative_CheckedChanged(object sender, EventArgs e)
        {
            this.Text = vinduAlt;
            lblInfo.Text = overskrAlt;
            defIsSelected = radDefault.Checked;
            SetFormLayout(true);
        }

        /// <summary>
        /// Any close not marked canceled reports OK. The item handlers are detached so later
        /// Checked changes on those buttons no longer overwrite the stored choice or call Close
        /// again.
        /// </summary>
        private void frmVelgSitKld_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!wasCanceled)
            {
                this.DialogResult = DialogResult.OK;
            }

            foreach (RadioButton rad in knapper)
            {
                rad.CheckedChanged -= rad_CheckedChanged;
            }
           
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            wasCanceled = false;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The hidden Dummy controls only supply the start position and row height for generated
        /// items. KeyPreview routes keys to frmVelgSitKld_KeyDown, and AcceptButton and
        /// CancelButton tie Enter and Escape to cmdOK and cmdCancel.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmVelgSitKld));
            this.cmdCancel = new Button();
            this.lblInfo = new Label();
            this.radDummy = new RadioButton();
            this.boxDummy = new CheckBox();
            this.cmdOK = new Button();
            this.radAlternative = new RadioButton();
            this.radDefault = new RadioButton();
            this.SuspendLayout();
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cmdCancel.DialogResult = DialogResult.Cancel;
            this.cmdCancel.Location = new Point(102, 82);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new Size(75, 23);
            this.cmdCancel.TabIndex = 6;
            this.cmdCancel.Text = "Avbryt";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new EventHandler(this.cmdCancel_Click);
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo.Location = new Point(12, 9);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new Size(52, 13);
            this.lblInfo.TabIndex = 0;
            this.lblInfo.Text = "Velg ... ";
            // 
            // radDummy
            // 
            this.radDummy.Enabled = false;
            this.radDummy.Location = new Point(29, 29);
            this.radDummy.Name = "radDummy";
            this.radDummy.Size = new Size(83, 17);
            this.radDummy.TabIndex = 1;
            this.radDummy.Text = "abc";
            this.radDummy.UseVisualStyleBackColor = true;
            this.radDummy.Visible = false;
            // 
            // boxDummy
            // 
            this.boxDummy.AutoSize = true;
            this.boxDummy.Enabled = false;
            this.boxDummy.Location = new Point(29, 30);
            this.boxDummy.Name = "boxDummy";
            this.boxDummy.Size = new Size(41, 17);
            this.boxDummy.TabIndex = 2;
            this.boxDummy.Text = "def";
            this.boxDummy.UseVisualStyleBackColor = true;
            this.boxDummy.Visible = false;
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cmdOK.DialogResult = DialogResult.OK;
            this.cmdOK.Location = new Point(37, 82);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new Size(75, 23);
            this.cmdOK.TabIndex = 5;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Visible = false;
            this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
            // 
            // radAlternative
            // 
            this.radAlternative.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.radAlternative.AutoSize = true;
            this.radAlternative.Location = new Point(120, 55);
            this.radAlternative.Name = "radAlternative";
            this.radAlternative.Size = new Size(119, 17);
            this.radAlternative.TabIndex = 4;
            this.radAlternative.TabStop = true;
            this.radAlternative.Text = "ERSTATT situasjon";
            this.radAlternative.UseVisualStyleBackColor = true;
            this.radAlternative.Visible = false;
            this.radAlternative.CheckedChanged += new EventHandler(this.radAlternative_CheckedChanged);
            // 
            // radDefault
            // 
            this.radDefault.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.radDefault.AutoSize = true;
            this.radDefault.Location = new Point(12, 55);
            this.radDefault.Name = "radDefault";
            this.radDefault.Size = new Size(102, 17);
            this.radDefault.TabIndex = 3;
            this.radDefault.TabStop = true;
            this.radDefault.Text = "FLETT situasjon";
            this.radDefault.UseVisualStyleBackColor = true;
            this.radDefault.Visible = false;
            this.radDefault.CheckedChanged += new EventHandler(this.radDefault_CheckedChanged);
            // 
            // frmVelgSitKld
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new Size(272, 117);
            this.Controls.Add(this.radDefault);
            this.Controls.Add(this.radAlternative);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.boxDummy);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.radDummy);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVelgSitKld";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Velg";
            this.TopMost = true;
            this.FormClosing += new FormClosingEventHandler(this.frmVelgSitKld_FormClosing);
            this.Shown += new EventHandler(this.frmVelgSitKld_Shown);
            this.KeyDown += new KeyEventHandler(this.frmVelgSitKld_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
