/*
 * Collects building search criteria and turns them into SQL for the building database. The
 * criteria are address or cadastral text, situation, source and noise level, a municipality tree,
 * road class, number and section, a step-by-step advanced condition builder, or hand-written SQL.
 * Each group of controls keeps its own WHERE fragment in a string field. GetSQL ANDs these
 * fragments into one SELECT over Bygning, Sammendrag and SammendragK, and mirrors the result into
 * the SQL tab. Hit counts run from the test button or a one-shot timer that most handlers restart.
 * GetData returns a comma-separated building id list and a data width. When road classes are
 * selected (HarVeger), DoExtraRefQuery fetches reference-link measures through clsRefLink and
 * filters the rows in memory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonUtils;

namespace Innemodul
{
    public partial class frmSpørring : Form
    {
        #region private variables
        /// <summary>
        /// Result of the last clsRefLink lookup, keyed by link id; element 0 is used as the lower
        /// bound and element 1 as the upper bound in the overlap test. It is refetched only when
        /// the road ident or the checked municipality set changes.
        /// </summary>
        private Dictionary<string, double[]> wantedRoadsFromToMeasure;
        /// <summary>
        /// Passed to clsDatabase.ConnectToDB on every query. The constructor stores it before
        /// loading situations and sources from the database.
        /// </summary>
        private clsSignal InModSignal;
        /// <summary>
        /// Set as a side effect of each ConnectDBGetData call. SetSeekFilter reads it to choose
        /// LCASE or LOWER; the constructor's database loads set it before any user input arrives.
        /// </summary>
        private enDBSystem DBSystem;
        /// <summary>
        /// Reassigned by every ConnectDBGetData call and closed in that method's finally block.
        /// DoCountHitsQuery still reads its error text afterwards.
        /// </summary>
        private CommonUtils.clsDataIO dbconn;
        /// <summary>
        /// Raised while GetSQL writes txtSQL, so txtSQL_TextChanged does not treat the change as a
        /// user edit. Without it, a timer count would rewrite the box, restart the timer, and loop.
        /// </summary>
        private bool IsSettingSQLTextbox = false;
        /// <summary>
        /// True while the SQL tab (index 1) is selected. GetSQL then uses the typed SQL verbatim
        /// instead of building it from the criteria controls.
        /// </summary>
        private bool SQLTabIsActive = false;
        /// <summary>
        /// Written only by BuildRoadIdent. True when a road class is checked and the number and
        /// section fields are empty or integers. It selects the DoExtraRefQuery path in counting
        /// and in GetSelectedBuildings.
        /// </summary>
        private bool HarVeger;
        /// <summary>
        /// Reentrancy guard for treeViewKommune_AfterCheck. Setting Checked on child or parent
        /// nodes raises AfterCheck again.
        /// </summary>
        private bool InUse;
        /// <summary>
        /// WHERE fragment from the text search. This and the three fragments below are empty when
        /// their group imposes no restriction, and GetSQL skips empty ones.
        /// </summary>
        private string SQLWhereText = "";
        private string SQLSitKldLev = "";
        private string SQLWhereKommune = "";
        private string SQLWhereAvansert = "";
        /// <summary>
        /// Message from the last failed query. lblHits_MouseHover shows it.
        /// </summary>
        private string dataConnectionErrorMessage = "";
        /// <summary>
        /// Cache key for wantedRoadsFromToMeasure, together with previousKommunerHash below.
        /// </summary>
        private string previousRoadRequest = "";
        private string previousKommunerHash = "";
        /// <summary>
        /// Maps display name to database id. The "(alle situasjoner)" entry maps to -999.
        /// Dictionary.Add throws if two rows share a name.
        /// </summary>
        private Dictionary<string, int> Situasjoner = new Dictionary<string, int>();
        /// <summary>
        /// Same layout as Situasjoner, with "(sum av alle kilder)" mapped to -999.
        /// </summary>
        private Dictionary<string, int> Kilder = new Dictionary<string, int>();
        /// <summary>
        /// Column stems, kept parallel to UnitsDesc. A cmbStøyenhet index equals an index here
        /// because SettStøyenhet always adds a prefix of these lists.
        /// </summary>
        private List<string> UnitsName = new List<string>();
        private List<string> UnitsDesc = new List<string>();
        /// <summary>
        /// Last non-negative cmbKilde index. It lets a chosen source come back after the situation
        /// is set to "all" and then changed again.
        /// </summary>
        private int lastSelectedKilde = -1;
        /// <summary>
        /// Ordered tokens of the advanced filter. SetFilterStep concatenates their Word values, and
        /// StoreSettings and RestoreSettings persist them.
        /// </summary>
        private List<typStep> Steps = new List<typStep>();
        #endregion

        //--------------------------------------------------
        #region public properties
        public bool wasCanceled
        {
            // Read by the caller after the dialog closes. Only btnOK_Click sets it to false.
            get { return WasCanceled; }
            set { WasCanceled = value; }
        }
        /// <summary>
        /// Starts true, so closing the window any way other than OK counts as cancel.
        /// </summary>
        private bool WasCanceled = true;
        #endregion

        //--------------------------------------------------
        #region window management event handlers

        public frmSpørring(clsSignal refSignal)
        {
            // Must be set before the database loads below, since ConnectDBGetData passes it to
            // ConnectToDB.
            this.InModSignal = refSignal;
            InitializeComponent();

            // Setting SelectedIndex below raises cmbSeekCategory_SelectedIndexChanged, which
            // clears the text and builds an empty SQLWhereText. chkAutoHits is still unchecked, so
            // no count is scheduled.
            cmbSeekCategory.Items.Clear();
            cmbSeekCategory.Items.Add("Adresse");
            cmbSeekCategory.Items.Add("Gnr/Bnr");
            cmbSeekCategory.Items.Add("Bygningsnummer");
            cmbSeekCategory.Items.Add("Beskrivelse");
            cmbSeekCategory.SelectedIndex = 0;
            cmbSeekMethod.Items.Clear();
            cmbSeekMethod.Items.Add("Er lik");
            cmbSeekMethod.Items.Add("Begynner med");
            cmbSeekMethod.Items.Add("Inneholder");
            cmbSeekMethod.Items.Add("Ender med");
            // Index 2 is "Inneholder", so address searches default to a %text% pattern.
            cmbSeekMethod.SelectedIndex = 2;

            // Both calls query the database. A failed connection or a row without ID or NAVN
            // throws out of the constructor.
            SettSituasjoner();
            SettKilder();
            // The lists must be filled before SettStøyenhet reads them. cmbKilde is at -1 after
            // SettKilder, so only the first seven units are offered.
            InitStøyenheter(); SettStøyenhet();
            // Replaces the designer items with padded versions. SetSitKldLevFilter trims the
            // selected text, so the padding only affects display.
            cmbStøyOper.Items.Clear();
            cmbStøyOper.Items.Add("     >=");
            cmbStøyOper.Items.Add("     <=");
            cmbStøyOper.SelectedIndex = 0;

            SettKommuneListe();

            cmbDatatype.Items.Clear();
            cmbDatatype.Items.Add("Bygning");
            cmbDatatype.Items.Add("Tiltak");
            cmbDatatype.Items.Add("Sammendrag");
            cmbDatatype.Items.Add("SammendragK");
            // Raises cmbDatatype_SelectedIndexChanged, which fills cmbAttributt with the Bygning
            // columns and selects the first one.
            cmbDatatype.SelectedIndex = 0;
            cmbOperator.Items.Clear();
            cmbOperator.Items.Add("=");
            cmbOperator.Items.Add("LIKE");
            cmbOperator.Items.Add("<");
            cmbOperator.Items.Add("<=");
            cmbOperator.Items.Add(">");
            cmbOperator.Items.Add(">=");
            cmbOperator.Items.Add("<>");
            cmbOperator.SelectedIndex = 0;
            txtVerdi.Text = "0";

            // The text is set once here. cmbStøyenhet_SelectedIndexChanged later shows it only for
            // indoor units 1 to 4.
            lblFrekOmr.Text = clsInMod.UseReducedSpectrum ? clsInMod.ReducedSpecText : "";
            lblFrekOmr.Visible = false;

            // Called with null arguments to apply the collapsed layout at startup, since
            // btnAvansert starts unchecked. The handler ignores both arguments.
            btnAvansert_CheckedChanged(null, null);
        }

        private void frmSpørring_Shown(object sender, EventArgs e)
        {
            // BuildRoadIdent has not run before this point, so HarVeger is false until here. This
            // computes road-field visibility and the road ident from the current checkbox states.
            SetVisibleVegnummer();
        }

        private void frmSpørring_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only the OK path reaches this with wasCanceled false. Otherwise the Avbryt button's
            // designer DialogResult of Cancel remains.
            if (!(wasCanceled))
            {
                this.DialogResult = DialogResult.OK;
            }
        }
        #endregion

        //--------------------------------------------------
        //--------------------------------------------------
        private void SettKommuneListe()
        {
            // Builds a two-level tree: county nodes keyed by two-digit number, each holding
            // municipality nodes keyed by four-digit number.
            int i;

            // legg inn fylker først
            foreach (Innemodul.FylkeStruct thisFylke in Bygning.fylkeliste)
            {
                // The key is zero-padded to two digits, e.g. county 3 becomes "03". The lookup
                // below relies on this form.
                treeViewKommune.Nodes.Add(thisFylke.val.ToString("00"), thisFylke.desc);
            }

            // legg så inn kommuner i fylkene
            for (i = 0; i < 100000; i++)
            { 
                // Scans every candidate number. A municipality number's county is number / 100,
                // e.g. 301 goes under "03" with key "0301". Every municipality's county must
                // already be in fylkeliste, or the key lookup finds no node.
                if (Bygning.kommunenr2navn.ContainsKey(i))
                {
                    treeViewKommune.Nodes[(i / 100).ToString("00")].Nodes.Add(i.ToString("0000"), Bygning.kommunenr2navn[i]);
                }
            }
        }
        #region mhtSituasjon
        //--------------------------------------------------
        private void SettSituasjoner()
        {
            // Loads situations into the dictionary and the combo. The sentinel entry goes first so
            // it sorts to index 0, provided database ids are greater than -999.
            string thisNavn = "";
            int thisID = -1;

            // hent verdier fra DB til midlertidig liste
            Situasjoner.Clear();
            Situasjoner.Add("(alle situasjoner)", -999);
            List<Hashtable> hashListe = ConnectDBGetData("SELECT * FROM Situasjon");
            foreach (Hashtable hashtable in hashListe)
            {
                // GetInt is called with the required flag. If it returns false, the row is
                // rejected by throwing, which aborts form construction.
                if (!(CommonUtils.CU.GetInt(hashtable["ID"], true, ref thisID)))
                { throw new System.MissingFieldException("Mangler ID"); }
                if (!(CommonUtils.CU.GetString(hashtable["NAVN"], true, ref thisNavn)))
                { throw new System.MissingFieldException("Mangler navn"); }

                // Throws ArgumentException on a duplicate situation name, because the name is the
                // lookup key used later.
                Situasjoner.Add(thisNavn, thisID);
            }

            // slang over til UI-ordbok og sorter
            cmbSituasjon.Items.Clear();
            // Combo order follows id order. SetSitKldLevFilter maps the selected text back to an
            // id through the dictionary, not by position.
            foreach (KeyValuePair<string, int> Situasjon in Situasjoner.OrderBy(x => x.Value))
            {
                cmbSituasjon.Items.Add(Situasjon.Key);
            }
            // Index 0 raises cmbSituasjon_SelectedIndexChanged, which disables the source combo
            // for "all situations".
            cmbSituasjon.SelectedIndex = 0;
        }
        #endregion

        #region mhtKilde
        //--------------------------------------------------
        private void SettKilder()
        {
            string thisNavn = "";
            int thisID = -1;

            // hent verdier fra DB til midlertidig liste
            Kilder.Clear();
            // Source list loading works like SettSituasjoner: -999 marks "sum of all sources" and
            // sorts first.
            Kilder.Add("(sum av alle kilder)", -999);
            List<Hashtable> hashListe = ConnectDBGetData("SELECT * FROM Kilde");
            foreach (Hashtable hashtable in hashListe)
            {
                if (!(CommonUtils.CU.GetInt(hashtable["ID"], true, ref thisID)))
                { throw new System.MissingFieldException("Mangler ID"); }
                if (!(CommonUtils.CU.GetString(hashtable["NAVN"], true, ref thisNavn)))
                { throw new System.MissingFieldException("Mangler navn"); }

                // As with situations, a duplicate source name throws here.
                Kilder.Add(thisNavn, thisID);
            }

            // slang over til UI-ordbok og sorter
            cmbKilde.Items.Clear();
            foreach (KeyValuePair<string, int> Kilde in Kilder.OrderBy(x => x.Value))
            {
                cmbKilde.Items.Add(Kilde.Key);
            }
            // No source is selected at start. cmbSituasjon_SelectedIndexChanged fills one in once
            // a specific situation is chosen.
            cmbKilde.SelectedIndex = -1;
        }
        #endregion

        //--------------------------------------------------
        private void InitStøyenheter()
        {
            /* Kolonne i tabellen + beskrivelsestekst */
            UnitsName.Add("NULL"); UnitsDesc.Add("(ikke valgt)");
            // Indices 1 to 4 are indoor columns that get a Full or Red suffix in
            // SetSitKldLevFilter. Index 0 "NULL" means no unit. Indices 5 and up get no suffix.
            UnitsName.Add("maxLeqInne"); UnitsDesc.Add("Innendørs Leq");
            UnitsName.Add("maxLnightInne"); UnitsDesc.Add("Innendørs Lnatt");
            UnitsName.Add("maxNA45Inne"); UnitsDesc.Add("Innendørs NA45");
            UnitsName.Add("maxLmaxInne"); UnitsDesc.Add("Innendørs Lmax,natt");
            // PSP and SPI sit at indices 5 and 6, the last entries offered when no specific source
            // is selected.
            UnitsName.Add("PSP"); UnitsDesc.Add("Personer Sterkt Plaget (PSP)");
            UnitsName.Add("SPI"); UnitsDesc.Add("Støyplageindeks (SPI)");
            // Indices 7 to 11 are outdoor columns. SettStøyenhet lists them only when a specific
            // source is selected, and the filter then uses the SammendragK table.
            UnitsName.Add("maxLdenUte"); UnitsDesc.Add("Utendørs Lden");
            UnitsName.Add("maxLeqUte"); UnitsDesc.Add("Utendørs Leq");
            UnitsName.Add("maxLnightUte"); UnitsDesc.Add("Utendørs Lnatt");
            UnitsName.Add("maxL5AUte"); UnitsDesc.Add("Utendørs L5A");
            UnitsName.Add("maxLmaxUte"); UnitsDesc.Add("Utendørs LAmax,natt");
        } // InitStøyenheter

        //--------------------------------------------------
        private void SettStøyenhet()
        {
            // Rebuilds the unit combo for the current source and keeps the previous choice when it
            // is still offered.
            string lastUnitDesc = "";
            int i, pos = -1;

            /* Lagre evt. tidligere valgt */
            if (cmbStøyenhet.SelectedItem != null)
            { lastUnitDesc = (string)cmbStøyenhet.SelectedItem; }
            /* ... og gjør deretter en full reinitialisering av støyenhet-comboboksen */
            cmbStøyenhet.Items.Clear();
            for (i = 0; i < UnitsName.Count; i++)
            {
                // With a real source (index > 0) all twelve units are added; otherwise only
                // indices 0 to 6. Example: "Utendørs Lden" was selected and the source goes back
                // to "(sum av alle kilder)": the entry is not re-added, pos stays -1, and index 0
                // is chosen.
                if ((cmbKilde.SelectedIndex > 0) | (i < 7))
                {
                    // pos records where the old description lands. It equals i because the added
                    // entries are always a prefix of the lists.
                    if (UnitsDesc[i] == lastUnitDesc)
                    { pos = cmbStøyenhet.Items.Count; }
                    cmbStøyenhet.Items.Add(UnitsDesc[i]);
                }
            }
            // Setting SelectedIndex raises cmbStøyenhet_SelectedIndexChanged, which updates
            // enabling and the filter.
            if (pos >= 0)
            { cmbStøyenhet.SelectedIndex = pos; }
            else
            { cmbStøyenhet.SelectedIndex = 0; }
        } // SettStøyenhet

        //--------------------------------------------------
        private void mainTab_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the flag changes. GetSQL rewrites txtSQL whenever it builds from the criteria
            // tab, so SQL typed in the SQL tab is replaced after switching back and counting.
            SQLTabIsActive = (mainTab.SelectedIndex == 1);
            if (chkAutoHits.Checked)
            { timerTestHits.Enabled = true; }
        }

        private void chkAutoHits_CheckedChanged(object sender, EventArgs e)
        {
            // While auto-count is on, the manual test button is disabled and the timer drives
            // counting.
            timerTestHits.Enabled = chkAutoHits.Checked;
            btnTest.Enabled = !chkAutoHits.Checked;
        }

        private void timerTestHits_Tick(object sender, EventArgs e)
        {
            // The timer is one-shot: each tick disables it before counting, and a later change has
            // to enable it again.
            timerTestHits.Enabled = false;
            DoCountHitsQuery();
        }

        private void lblHits_MouseHover(object sender, EventArgs e)
        {
            // Matches the "(feil)" text that the count paths set on failure, so the dialog appears
            // only after an error.
            if (lblHits.Text.ToLower().Contains("feil"))
            {
                MessageBox.Show(
                    "Spørring mot database feilet:\n\n" +
                    dataConnectionErrorMessage,
                    "Feil",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                    );
            }
        }

        //--------------------------------------------------
        #region searches and filters
        #region tfSeek
        private void txtSeekText_TextChanged(object sender, EventArgs e)
        {
            SetSeekFilter();
        }

        private void cmbSeekCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the text also raises txtSeekText_TextChanged. For Gnr/Bnr, SetSeekFilter
            // then pre-fills "1/1".
            txtSeekText.Text = "";
            SetSeekFilter();
        }

        private void cmbSeekMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetSeekFilter();
        }

        /// <summary>
        /// Builds SQLWhereText from the search category, method and text, and tints the text box
        /// pink when a numeric category gets unparsable input.
        /// </summary>
        private void SetSeekFilter()
        {
            int val1, val2;
            long val;
            string lcase = "LOWER";
            string[] splitter;
            Color returnColor = Color.FromKnownColor(KnownColor.Window);

            // hvis du søker etter hhv Gnr/Bnr, så vil listen starte på 1/1
            if ((cmbSeekCategory.SelectedIndex == 1) && (txtSeekText.Text.Trim().Length == 0))
            { txtSeekText.Text = "1/1"; }

            // Access uses LCASE; other systems get LOWER. The column is lowered in SQL and the
            // input with ToLower, so the match ignores case.
            if (DBSystem == enDBSystem.Access_2003_OleDB)
            { lcase = "LCASE"; }

            // Empty or whitespace-only text means no text restriction.
            if (txtSeekText.Text.Trim().Length == 0)
                { SQLWhereText = ""; }
            // Adresse
            else if (cmbSeekCategory.SelectedIndex == 0)
            { 
                // Single quotes are doubled, e.g. O'Brien becomes 'o''brien'. For "Inneholder"
                // with "gate" the result is LOWER(Bygning.adresse) LIKE ('%gate%').
                if (cmbSeekMethod.SelectedIndex == 0) // Er lik
                { SQLWhereText = lcase + "(Bygning.adresse) = '" + txtSeekText.Text.ToLower().Replace("'", "''") + "'"; }
                if (cmbSeekMethod.SelectedIndex == 1) // Begynner med
                { SQLWhereText = lcase + "(Bygning.adresse) LIKE ('" + txtSeekText.Text.ToLower().Replace("'", "''") + "%')"; }
                else if (cmbSeekMethod.SelectedIndex == 2) // Inneholder
                { SQLWhereText = lcase + "(Bygning.adresse) LIKE ('%" + txtSeekText.Text.ToLower().Replace("'", "''") + "%')"; }
                else if (cmbSeekMethod.SelectedIndex == 3) // Ender med
                { SQLWhereText = lcase + "(Bygning.adresse) LIKE ('%" + txtSeekText.Text.ToLower().Replace("'", "''") + "')"; }
            }
            // Gnr/Bnr
            else if (cmbSeekCategory.SelectedIndex == 1) 
            {
                // sjekk at begge deler er numeriske
                splitter = txtSeekText.Text.Split((new char[] { '/', '\\', ' ', '-', '_', '+', '\t', ';'}), StringSplitOptions.RemoveEmptyEntries);
                // Many separators are accepted: "12/3", "12-3" and "12 3" all give gardsnummer =
                // 12 AND bruksnummer = 3. A single number or three parts fall to the else branch.
                if ((splitter.Length == 2) && Int32.TryParse(splitter[0], out val1) && Int32.TryParse(splitter[1], out val2))
                {
                    SQLWhereText = "Bygning.gardsnummer = " + val1.ToString() + " AND Bygning.bruksnummer = " + val2.ToString();
                }
                else
                {
                    SQLWhereText = "";
                    // Invalid input leaves an empty fragment, so that search imposes no
                    // restriction; the pink colour is the only signal.
                    returnColor = Color.LightPink;
                }
            }
            // Id
            else if (cmbSeekCategory.SelectedIndex == 2) 
            {
                // sjekk at verdien er ID
                if (Int64.TryParse(txtSeekText.Text, out val))
                { SQLWhereText = "Bygning.id = " + val.ToString(); }
                else
                {
                    SQLWhereText = "";
                    returnColor = Color.LightPink;
                }
            }
            // Beskrivelse
            else if (cmbSeekCategory.SelectedIndex == 3)
            {
                // Description search uses the same four patterns as address, applied to
                // Bygning.beskrivelse.
                if (cmbSeekMethod.SelectedIndex == 0) // Er lik
                { SQLWhereText = lcase + "(Bygning.beskrivelse) = '" + txtSeekText.Text.ToLower().Replace("'", "''") + "'"; }
                if (cmbSeekMethod.SelectedIndex == 1) // Begynner med
                { SQLWhereText = lcase + "(Bygning.beskrivelse) LIKE ('" + txtSeekText.Text.ToLower().Replace("'", "''") + "%')"; }
                else if (cmbSeekMethod.SelectedIndex == 2) // Inneholder
                { SQLWhereText = lcase + "(Bygning.beskrivelse) LIKE ('%" + txtSeekText.Text.ToLower().Replace("'", "''") + "%')"; }
                else if (cmbSeekMethod.SelectedIndex == 3) // Ender med
                { SQLWhereText = lcase + "(Bygning.beskrivelse) LIKE ('%" + txtSeekText.Text.ToLower().Replace("'", "''") + "')"; }
            }





            // The colour is only reassigned when it differs from the current one.
            if (txtSeekText.BackColor != returnColor)
            { txtSeekText.BackColor = returnColor; }
            // The method combo is hidden for Gnr/Bnr and building number, which always use exact
            // numeric equality.
            cmbSeekMethod.Visible = (cmbSeekCategory.SelectedIndex != 1) && (cmbSeekCategory.SelectedIndex != 2);

            if (chkAutoHits.Checked)
            { timerTestHits.Enabled = true; }
        }
        #endregion

        #region tfSitKldLev (Situasjon, Kilde, Støyenhet)
        private void cmbSituasjon_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A source filter only applies within a specific situation. Choosing "all situations"
            // clears and disables the source.
            if (cmbSituasjon.SelectedIndex == 0)
            { 
                cmbKilde.SelectedIndex = -1;
                cmbKilde.Enabled = false;
                lblKilde.Enabled = false;
            }
            else
            {
                // When the source is empty, the last used source is restored, or else index 1, the
                // first real source after the sentinel. Setting it raises
                // cmbKilde_SelectedIndexChanged.
                if (cmbKilde.SelectedIndex < 0)
                {
                    if (lastSelectedKilde >= 0)
                    { cmbKilde.SelectedIndex = lastSelectedKilde; }
                    else
                    { cmbKilde.SelectedIndex = 1; }
                }
                cmbKilde.Enabled = true;
                lblKilde.Enabled = true;
            }

            SetSitKldLevFilter();
        }

        private void cmbKilde_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The unit list depends on whether a real source is chosen, so it is rebuilt when the
            // new or previous index is 0 or less. Example: moving from source 2 to 3 skips the
            // rebuild; moving from 0 to 3 rebuilds and adds the outdoor units.
            if ((cmbKilde.SelectedIndex <= 0) | (lastSelectedKilde <= 0))
            { SettStøyenhet(); }
            // A cleared index of -1 is not remembered, so cmbSituasjon_SelectedIndexChanged can
            // bring back the previous source.
            if (cmbKilde.SelectedIndex >= 0)
            { lastSelectedKilde = cmbKilde.SelectedIndex; }

            SetSitKldLevFilter();
        }

        private void cmbStøyenhet_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 "(ikke valgt)" disables the operator and value and clears the value.
            // Clearing raises txtStøyverdi_TextChanged.
            if (cmbStøyenhet.SelectedIndex == 0)
            {
                cmbStøyOper.Enabled = false;
                txtStøyverdi.Text = "";
                txtStøyverdi.Enabled = false;
            }
            else
            {
                cmbStøyOper.Enabled = true;
                txtStøyverdi.Enabled = true;
            }

            // Shows the frequency-range note only for indoor units 1 to 4, the ones that get a
            // Full or Red suffix.
            lblFrekOmr.Visible = (cmbStøyenhet.SelectedIndex > 0)  && (cmbStøyenhet.SelectedIndex <= 4);

            SetSitKldLevFilter();
        }

        private void cmbStøyOper_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetSitKldLevFilter();
        }

        private void txtStøyverdi_TextChanged(object sender, EventArgs e)
        {
            SetSitKldLevFilter();
        }

        /// <summary>
        /// Builds SQLSitKldLev. Example: situation id 2, source id 5, unit 1, "&gt;=", value 40,
        /// full spectrum gives "Sammendrag.situasjon = 2 AND SammendragK.kilde = 5 AND
        /// SammendragK.maxLeqInneFull&gt;=40 AND SammendragK.maxLeqInneFull &gt; -999".
        /// </summary>
        private void SetSitKldLevFilter()
        {
            double val;
            StringBuilder builder = new StringBuilder();
            Color returnColor = Color.FromKnownColor(KnownColor.Window);
            // The noise column is read from Sammendrag unless a specific source is chosen; then it
            // is read from SammendragK.
            string SammendragFilter = "Sammendrag.";
            // The suffix selects the column variant matching clsInMod.UseReducedSpectrum.
            string FreqOmr = clsInMod.UseReducedSpectrum ? "Red" : "Full";

            if (cmbSituasjon.SelectedIndex > 0)
            {
                // The name-to-id lookup assumes the combo text came from Situasjoner, which
                // SettSituasjoner guarantees.
                builder.Append("Sammendrag.situasjon = " + Situasjoner[(string)cmbSituasjon.SelectedItem].ToString());
                if (cmbKilde.SelectedIndex > 0)
                {
                    builder.Append(" AND SammendragK.kilde = " + Kilder[(string)cmbKilde.SelectedItem].ToString());
                    SammendragFilter = "SammendragK.";
                }
            }
            else
                builder.Clear();

            if (cmbStøyenhet.SelectedIndex > 0)
            {
                // Units at index 5 and up (PSP, SPI and the outdoor columns) have no Full or Red
                // variant, so the suffix is dropped.
                if (cmbStøyenhet.SelectedIndex >= 5) FreqOmr = ""; // gjelder PSP og SPI som ikke er frekvensavhengige

                if (builder.Length > 0) builder.Append(" AND ");
                // Parsed with the current culture. An empty value also fails, so choosing a unit
                // without a value gives the else branch.
                if (Double.TryParse(txtStøyverdi.Text, out val))
                {
                    builder.Append(SammendragFilter + UnitsName[cmbStøyenhet.SelectedIndex] + FreqOmr + ((string)cmbStøyOper.SelectedItem).Trim() + val.ToString());
                    builder.Append(" AND ");
                    // A second condition excludes rows whose column holds -999.
                    builder.Append(SammendragFilter + UnitsName[cmbStøyenhet.SelectedIndex] + FreqOmr + " > -999");
                }
                else
                {
                    // A bad value clears the whole fragment, including any situation and source
                    // parts, and marks the field pink.
                    builder.Clear();
                    returnColor = Color.LightPink;
                }
            }

            if (txtStøyverdi.BackColor != returnColor)
            { txtStøyverdi.BackColor = returnColor; }
            SQLSitKldLev = builder.ToString();

            if (chkAutoHits.Checked)
            { timerTestHits.Enabled = true; }
        }
        #endregion

        #region grpKommune
        /// <summary>
        /// Keeps county and municipality checkmarks consistent, then rebuilds SQLWhereKommune from
        /// the checked municipality nodes.
        /// </summary>
        private void treeViewKommune_AfterCheck(object sender, TreeViewEventArgs e)
        {
            int i;
            StringBuilder bilder;
            bool isFirst = false;

            // Checked assignments below raise AfterCheck again. The guard makes those nested calls
            // return at once, so only the outer call cascades and builds the filter.
            if (InUse) return;
            try
            {
                InUse = true;

                // alle barna er som meg selv
                foreach (TreeNode tn in e.Node.Nodes)
                { tn.Checked = e.Node.Checked; }

                // hvis jeg har en mamma, og den er forskjellig fra meg, så må jeg sjekke om det er noen av mine søsken med den samme checkstatusen
                if (e.Node.Parent != null)
                {
                    // Counts checked siblings, including the changed node, to decide the parent's
                    // state.
                    i = 0;
                    foreach (TreeNode tn in e.Node.Parent.Nodes)
                    {
                        if (tn.Checked) { i++; }
                    }

                    // The parent becomes unchecked only when no child is checked. Any checked
                    // child keeps it checked, whether some or all are checked.
                    if (i == 0) { e.Node.Parent.Checked = false; }
                    else if (i == e.Node.Parent.Nodes.Count) { e.Node.Parent.Checked = true; }
                    else { e.Node.Parent.Checked = true; }
                } // if (e.Node.Parent != null)
            }
            finally
            {
                // Released in finally so an exception cannot leave the tree permanently ignored.
                InUse = false;
            }

            // og så blir det litt jobb for å få opp den aktuelle filterstrengen
            bilder = new StringBuilder("Kommune IN (");
            // Only municipality-level nodes contribute. Example: 0301 and 1103 checked gives
            // "Kommune IN (0301,1103)".
            foreach (TreeNode tn in treeViewKommune.Nodes)
            {
                foreach (TreeNode tn2 in tn.Nodes)
                {
                    if (tn2.Checked)
                    {
                        // isFirst is false until the first item is appended, so a comma goes
                        // before every later item.
                        if (isFirst) { bilder.Append(","); }
                        bilder.Append(tn2.Name);
                        isFirst = true;
                    }
                }
            }

            bilder.Append(")");
            // With nothing checked the IN list would be empty, so no municipality restriction is
            // used instead.
            if (isFirst) { SQLWhereKommune = bilder.ToString(); }
            else { SQLWhereKommune = ""; }
           
            // Refreshes the road ident and schedules a count. The municipality set is also part of
            // the road lookup cache key.
            BuildRoadIdent(true);
        }
        #endregion

        //--------------------------------------------------
        #region grpVeg
        private void chkRute_CheckedChanged(object sender, EventArgs e)
        {
            SetVisibleVegnummer();
        }

        private void chkEuropa_CheckedChanged(object sender, EventArgs e)
        {
            SetVisibleVegnummer();
        }

        private void chkRiks_CheckedChanged(object sender, EventArgs e)
        {
            SetVisibleVegnummer();
        }

        private void chkFylke_CheckedChanged(object sender, EventArgs e)
        {
            SetVisibleVegnummer();
        }

        private void chkKommune_CheckedChanged(object sender, EventArgs e)
        {
            SetVisibleVegnummer();
        }

        private void chkPrivat_CheckedChanged(object sender, EventArgs e)
        {
            SetVisibleVegnummer();
        }

        /// <summary>
        /// Counts checked checkboxes among grpVeg's direct children, which are the five road
        /// classes. The number field is shown only when exactly one is checked.
        /// </summary>
        private void SetVisibleVegnummer()
        {
            int t = 0;
            bool v1;
            foreach (Control c in grpVeg.Controls)
            {
                if ((c.GetType() == typeof(CheckBox)) && ((CheckBox)c).Checked)
                { t++; }
            }
            v1 = (t == 1);

            lblVegnummer.Visible = v1;
            txtVegnummer.Visible = v1;
            // Section visibility depends on the number field's visibility, so it is updated
            // afterwards.
            SetVisibleStrekning();

        }

        private void txtVegnummer_TextChanged(object sender, EventArgs e)
        {
            SetVisibleStrekning();
        }

        /// <summary>
        /// The section field appears only when the number field is visible and holds nothing or an
        /// integer.
        /// </summary>
        private void SetVisibleStrekning()
        {
            /* Dette styrer om muligheten for å spesifisere strekning skal vises eller ikke */
            int i;

            /* Til slutt styrer vi strekning-opsjonene */
            bool v2 = ((txtVegnummer.Visible) && ((txtVegnummer.Text.Trim().Length == 0) || (Int32.TryParse(txtVegnummer.Text, out i))));
            lblStrekning.Visible = v2;
            txtStrekning.Visible = v2;
            // Every road-field change ends here, so the road ident and HarVeger stay current.
            BuildRoadIdent(true);
        }
        private void txtStrekning_TextChanged(object sender, EventArgs e)
        {
            BuildRoadIdent(true);
        } 

        /// <summary>
        /// Composes the road ident (class code, optional number, optional "S" plus section) into
        /// txtRoadIdent and sets HarVeger. Example: FV, 17, section 2 gives "FV17S2".
        /// </summary>
        private void BuildRoadIdent(bool autoupdate)
        {
            string roadsql = "";
            // Assumed true and cleared on every early exit below. The finally block still runs on
            // those exits.
            HarVeger = true;

            try
            {
                // No class checked means no road restriction, and queries take the plain SQL path.
                if (!(chkEuropa.Checked | chkRiks.Checked | chkFylke.Checked | chkKommune.Checked | chkPrivat.Checked))
                {
                    HarVeger = false;
                    txtRoadIdent.ForeColor = SystemColors.Highlight;
                    txtRoadIdent.Text = "";
                    return;
                }

                // Only the first checked class in the order EV, RV, FV, KV, PV supplies the code.
                if (chkEuropa.Checked) { roadsql = "EV"; }
                else if (chkRiks.Checked) { roadsql = "RV"; }
                else if (chkFylke.Checked) { roadsql = "FV"; }
                else if (chkKommune.Checked) { roadsql = "KV"; }
                else if (chkPrivat.Checked) { roadsql = "PV"; }

                string tmp = txtVegnummer.Text.Trim();
                int i;
                // A non-integer number sets HarVeger to false with a red message. Counting and
                // GetData then run without any road restriction.
                if (Int32.TryParse(tmp, out i))
                { roadsql += tmp; }
                else if (tmp.Length != 0)
                {
                    HarVeger = false;
                    txtRoadIdent.ForeColor = Color.Red;
                    txtRoadIdent.Text = "(vegnummer har feil format)";
                    return;
                }

                tmp = txtStrekning.Text.Trim();
                // The section text is handled the same way as the number and is appended after an
                // "S".
                if (Int32.TryParse(tmp, out i))
                { roadsql = roadsql + "S" + tmp; }
                else if (tmp.Length != 0)
                {
                    HarVeger = false;
                    txtRoadIdent.ForeColor = Color.Red;
                    txtRoadIdent.Text = "(strekning har feil format)";
                    return;
                }

                txtRoadIdent.ForeColor = SystemColors.Highlight;
                txtRoadIdent.Text = roadsql;
            }
            finally
            {
                // DoExtraRefQuery passes false, so refreshing the ident during a count does not
                // schedule another count.
                if (autoupdate && chkAutoHits.Checked)
                { timerTestHits.Enabled = true; }
            }
        }
        #endregion

        #region tfAvansertBetingelse
        //--------------------------------------------------
        private void btnAvansert_CheckedChanged(object sender, EventArgs e)
        {
            // Shows or hides the advanced group, resizes the tab and form to end at that group or
            // at the municipality group, and resets SQLWhereAvansert.
            if (btnAvansert.Checked)
            {
                grpAvansert.Visible = true;
                btnAvansert.Text = "<< Avansert";
                mainTab.Width = (tabKriterier.Padding.Left + tabKriterier.Padding.Right + grpText.Padding.Left + grpAvansert.Padding.Right
                                + grpAvansert.Left + grpAvansert.Width);
                this.Width = mainTab.Padding.X + mainTab.Left * 2 + mainTab.Width;
                // Steps are kept while the group is hidden. SetFilterStep rebuilds the fragment
                // and the display from them when the group is shown again.
                SQLWhereAvansert = "";
                SetFilterStep();
            }
            else
            {
                grpAvansert.Visible = false;
                btnAvansert.Text = "Avansert >>";
                mainTab.Width = (tabKriterier.Padding.Left + tabKriterier.Padding.Right + grpText.Padding.Left + grpKommune.Padding.Right
                                + grpKommune.Left + grpKommune.Width);
                this.Width = mainTab.Padding.X + mainTab.Left * 2 + mainTab.Width;
                // The fragment is emptied when hidden, and GetSQL also checks btnAvansert.Checked
                // before using it.
                SQLWhereAvansert = "";

                if (chkAutoHits.Checked)
                { timerTestHits.Enabled = true; }
            }
        }

        /// <summary>
        /// Fills the attribute list for the chosen table. The datatype text later becomes the table
        /// prefix in btnBetingelse_Click, so these names must match real table and column names.
        /// </summary>
        private void cmbDatatype_SelectedIndexChanged(object sender, EventArgs e)
        {
            cmbAttributt.Items.Clear();
            if (cmbDatatype.Text == "Bygning")
            {
                cmbAttributt.Items.Add("ID");
                cmbAttributt.Items.Add("Kommune");
                cmbAttributt.Items.Add("Gardsnummer");
                cmbAttributt.Items.Add("Bruksnummer");
                cmbAttributt.Items.Add("Adresse");
                cmbAttributt.Items.Add("Beskrivelse");
                cmbAttributt.Items.Add("Kommentarer");
                cmbAttributt.Items.Add("Bygningstype");
                cmbAttributt.Items.Add("AntallEtasjer");
                cmbAttributt.Items.Add("DatoForBygning");
                cmbAttributt.Items.Add("KodeForHistorikk");
                cmbAttributt.Items.Add("PosE");
                cmbAttributt.Items.Add("PosN");
                cmbAttributt.Items.Add("EndretAv");
                cmbAttributt.Items.Add("EndretDen");
            }
            else if (cmbDatatype.Text == "Tiltak")
            {
                cmbAttributt.Items.Add("PrognoseÅr");
                cmbAttributt.Items.Add("OrigBeregningsdato");
                cmbAttributt.Items.Add("JustBeregningsdato");
                cmbAttributt.Items.Add("Tiltakdato");
                cmbAttributt.Items.Add("Beskrivelse");
            }
            else if (cmbDatatype.Text == "Sammendrag")
            {
                cmbAttributt.Items.Add("AntallBruksenheter");
                cmbAttributt.Items.Add("AntallRom");
                cmbAttributt.Items.Add("AntallPersoner");
                cmbAttributt.Items.Add("AntallBoenheter");
                cmbAttributt.Items.Add("DominerendeBruk");
                cmbAttributt.Items.Add("HarTiltak");
                cmbAttributt.Items.Add("maxLeqInneFull");
                cmbAttributt.Items.Add("maxLnightInneFull");
                cmbAttributt.Items.Add("maxNA45InneFull");
                cmbAttributt.Items.Add("maxLmaxInneFull");
                cmbAttributt.Items.Add("maxLeqInneRed");
                cmbAttributt.Items.Add("maxLnightInneRed");
                cmbAttributt.Items.Add("maxNA45InneRed");
                cmbAttributt.Items.Add("maxLmaxInneRed");
                cmbAttributt.Items.Add("PSP");
                cmbAttributt.Items.Add("SPI");
                cmbAttributt.Items.Add("SumKostnader");
            }
            else if (cmbDatatype.Text == "SammendragK")
            {
                cmbAttributt.Items.Add("Fasadedemping");
                cmbAttributt.Items.Add("KoblingsID");
                cmbAttributt.Items.Add("KoblingsIDFrom");
                cmbAttributt.Items.Add("KoblingsIDTo");
                cmbAttributt.Items.Add("StilleSide");
                cmbAttributt.Items.Add("maxLdenUte");
                cmbAttributt.Items.Add("maxLeqUte");
                cmbAttributt.Items.Add("maxLnightUte");
                cmbAttributt.Items.Add("maxL5AUte");
                cmbAttributt.Items.Add("maxLmaxUte");
                cmbAttributt.Items.Add("maxLeqInneFull");
                cmbAttributt.Items.Add("maxLnightInneFull");
                cmbAttributt.Items.Add("maxNA45InneFull");
                cmbAttributt.Items.Add("maxLmaxInneFull");
                cmbAttributt.Items.Add("maxLeqInneRed");
                cmbAttributt.Items.Add("maxLnightInneRed");
                cmbAttributt.Items.Add("maxNA45InneRed");
                cmbAttributt.Items.Add("maxLmaxInneRed");
                cmbAttributt.Items.Add("PSP");
                cmbAttributt.Items.Add("SPI");
            }

            // Selecting the first attribute raises cmbAttributt_SelectedIndexChanged, which
            // updates the hint text.
            if (cmbAttributt.Items.Count > 0)
            { cmbAttributt.SelectedIndex = 0; }
        }

        /// <summary>
        /// Sets only the hint label describing the expected value format. Values are checked in
        /// btnBetingelse_Click, and only dates are checked there.
        /// </summary>
        private void cmbAttributt_SelectedIndexChanged(object sender, EventArgs e)
        {
            string txt;
            if (cmbDatatype.Text == "Bygning")
            {
                txt = cmbAttributt.Text;
                switch (txt)
                {
                    case "ID": lblAdvInfo.Text = "Verdi er bygningsnummer"; break;
                    case "Kommune": lblAdvInfo.Text = "Verdi er kommunenummer"; break;
                    case "Bygningstype": lblAdvInfo.Text = "Verdi er bygningstypekode"; break;
                    case "DatoForBygning": lblAdvInfo.Text = "Verdi må angis på formatet 'YYYY-MM-DD'"; break;
                    case "EndretDen": lblAdvInfo.Text = "Verdi må angis på formatet 'YYYY-MM-DD' (evt. med '_hh:mm:ss')"; break;
                    case "KodeForHistorikk": lblAdvInfo.Text = "Typiske verdier er 'FA', 'IG', 'MB', 'TB'"; break;

                    case "Gardsnummer":
                    case "Bruksnummer":
                    case "Adresse":
                    case "Beskrivelse":
                    case "Kommentarer":
                    case "AntallEtasjer":
                    case "PosE":
                    case "PosN":
                    case "EndretAv":
                        lblAdvInfo.Text = ""; break;
                }
            }
            else if (cmbDatatype.Text == "Tiltak")
            {
                txt = cmbAttributt.Text;
                switch (txt)
                {
                    case "PrognoseÅr": lblAdvInfo.Text = "Verdi må angis på formatet 'YYYY'"; break;
                    case "OrigBeregningsdato":
                    case "JustBeregningsdato":
                    case "Tiltakdato": lblAdvInfo.Text = "Verdi må angis på formatet 'YYYY-MM-DD'"; break;

                    case "Beskrivelse": lblAdvInfo.Text = ""; break;
                }
            }
            else if (cmbDatatype.Text == "Sammendrag")
            {
                txt = cmbAttributt.Text;
                switch (txt)
                {
                    case "DominerendeBruk": lblAdvInfo.Text = "Verdi: 0:Ukjent, 1:Bolig, 2:Skole, 3:Sykeh., 98:Ikke støyf., 99:Annen støyf."; break;
                    case "HarTiltak": lblAdvInfo.Text = "Verdi: 0:Nei (har ikke tiltak), 1:Ja (har tiltak)"; break;

                    case "AntallBruksenheter":
                    case "AntallRom":
                    case "AntallPersoner":
                    case "AntallBoenheter":
                    case "maxLeqInneFull":
                    case "maxLnightInneFull":
                    case "maxNA45InneFull":
                    case "maxLmaxInneFull":
                    case "maxLeqInneRed":
                    case "maxLnightInneRed":
                    case "maxNA45InneRed":
                    case "maxLmaxInneRed":
                    case "PSP":
                    case "SPI":
                    case "SumKostnader":
                        lblAdvInfo.Text = ""; break;
                }
            }
            else if (cmbDatatype.Text == "SammendragK")
            {
                txt = cmbAttributt.Text;
                switch (txt)
                {
                    case "KoblingsID": lblAdvInfo.Text = "Verdi er referanselenke-ID"; break;
                    case "KoblingsIDFrom": lblAdvInfo.Text = "Verdi må angis som flyttall mellom 0.0 og 1.0"; break;
                    case "KoblingsIDTo": lblAdvInfo.Text = "Verdi må angis som flyttall mellom 0.0 og 1.0"; break;
                    case "StilleSide": lblAdvInfo.Text = "Verdi må angis som 'Ja' eller 'Nei'"; break;

                    case "Fasadedemping":
                    case "maxLdenUte":
                    case "maxLeqUte":
                    case "maxLnightUte":
                    case "maxL5AUte":
                    case "maxLmaxUte":
                    case "maxLeqInneFull":
                    case "maxLnightInneFull":
                    case "maxNA45InneFull":
                    case "maxLmaxInneFull":
                    case "maxLeqInneRed":
                    case "maxLnightInneRed":
                    case "maxNA45InneRed":
                    case "maxLmaxInneRed":
                    case "PSP":
                    case "SPI":
                        lblAdvInfo.Text = ""; break;
                }
            }
        }

        /// <summary>
        /// Typ drives button enabling and the completeness check in SetFilterStep. Word is a raw
        /// SQL piece concatenated as is.
        /// </summary>
        private enum enumStep { enParentesStart, enParentesStopp, enBetingelse, enBindeord }
        private struct typStep
        {
            public enumStep Typ;
            public string Word;
        }

        /// <summary>
        /// Each button handler appends one step and calls SetFilterStep to redraw the display and
        /// update button states.
        /// </summary>
        private void btnStartParentes_Click(object sender, EventArgs e)
        {
            typStep nyStep;

            nyStep.Typ = enumStep.enParentesStart;
            nyStep.Word = "(";

            Steps.Add(nyStep);
            SetFilterStep();
        }

        private void btnStoppParentes_Click(object sender, EventArgs e)
        {
            typStep nyStep;

            nyStep.Typ = enumStep.enParentesStopp;
            nyStep.Word = ")";

            Steps.Add(nyStep);
            SetFilterStep();
        }

        /// <summary>
        /// Builds one "Table.Column operator value" condition from the combos and the value box.
        /// </summary>
        private void btnBetingelse_Click(object sender, EventArgs e)
        {
            DateTime thisTime;
            typStep nyStep;

            nyStep.Typ = enumStep.enBetingelse;

            string txt = txtVerdi.Text.Trim();
            string attributt = cmbAttributt.Text.Trim();
            // Date attributes must parse with DateTime.TryParse; otherwise an error box is shown
            // and no step is added. The parsed date is written through CommonUtils'
            // ToISODateString inside quotes.
            if ((attributt == "DatoForBygning") | (attributt == "EndretDen") | 
                (attributt == "OrigBeregningsdato") | (attributt == "JustBeregningsdato") | (attributt == "Tiltakdato"))
            {
                if (!(DateTime.TryParse(txt, out thisTime)))
                {
                    MessageBox.Show("Verdi har ugyldig datoformat", "Feil", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                txt = "'" + thisTime.ToISODateString("_", true) + "'";
            }
            else if ((attributt == "Adresse") | (attributt == "Beskrivelse") | (attributt == "Kommentarer") | 
                (attributt == "KodeForHistorikk") | (attributt == "EndretAv") | (attributt == "KoblingsID") | (attributt == "StilleSide"))
            { txt = "'" + txt.Replace("'", "''") + "'";  }
            else if (attributt == "PrognoseÅr")
            { attributt = "PrognoseAr"; }

            // Example: Bygning, Adresse, LIKE, %gate% gives "Bygning.Adresse LIKE '%gate%'".
            nyStep.Word = cmbDatatype.Text.Trim() + "." + attributt + 
                " " + cmbOperator.Text.Trim() + " " + txt;

            Steps.Add(nyStep);
            SetFilterStep();
        }

        private void btnBindeordOg_Click(object sender, EventArgs e)
        {
            typStep nyStep;

            nyStep.Typ = enumStep.enBindeord;
            nyStep.Word = " AND ";

            Steps.Add(nyStep);
            SetFilterStep();
        }

        private void btnBindeordEller_Click(object sender, EventArgs e)
        {
            typStep nyStep;

            nyStep.Typ = enumStep.enBindeord;
            nyStep.Word = " OR ";

            Steps.Add(nyStep);
            SetFilterStep();
        }

        /// <summary>
        /// Turns Steps into an indented display and SQLWhereAvansert, then enables only the buttons
        /// that may follow the last step.
        /// </summary>
        private void SetFilterStep()
        {
            int parenteser = 0;
            int i;
            int k;
            String visningstekst = "";

            SQLWhereAvansert = "";
            // With no steps this defaults to ParentesStart, so an empty filter allows "(" or a
            // condition, as after an opening parenthesis.
            enumStep siste = enumStep.enParentesStart;
            if (Steps.Count > 0)
            {
                siste = Steps[Steps.Count - 1].Typ;
                for (i = 0; i < Steps.Count; i++)
                {
                    // The depth is reduced before indenting, so ")" lines up with its "(".
                    if (Steps[i].Typ == enumStep.enParentesStopp) { parenteser--; }
                    for (k = 0; k < parenteser; k++) { visningstekst += "    "; }
                    visningstekst += Steps[i].Word.Trim() + "\r\n";

                    // Words are joined without extra spaces. Binder words carry their own spaces,
                    // e.g. "(", "Bygning.ID = 5", " OR ", "Bygning.ID = 7", ")" gives "(Bygning.ID
                    // = 5 OR Bygning.ID = 7)".
                    SQLWhereAvansert += Steps[i].Word;
                    if (Steps[i].Typ == enumStep.enParentesStart) { parenteser++; }
                }

                btnDelete.Visible = true;
                // An incomplete expression (open parentheses, or ending in AND/OR or "(") yields
                // no fragment and a pink display, so it is never sent.
                if ((parenteser != 0) | (Steps[Steps.Count - 1].Typ == enumStep.enBindeord) | (Steps[Steps.Count - 1].Typ == enumStep.enParentesStart))
                {
                    SQLWhereAvansert = ""; 
                    txtFilter.BackColor = Color.LightPink;                    
                }
                else
                { txtFilter.BackColor = this.BackColor; }
            }
            else
            { btnDelete.Visible = false; }

            txtFilter.Text = visningstekst;

            // Allowed next steps: after "(" or a binder, a condition or "("; after a condition, a
            // binder, or ")" if one is open; after ")", only a binder.
            if (siste == enumStep.enParentesStart)
            {
                btnStartParentes.Enabled = true;
                btnStoppParentes.Enabled = false;
                btnBetingelse.Enabled = true;
                btnBindeordOg.Enabled = false;
                btnBindeordEller.Enabled = false;
            }
            else if (siste == enumStep.enParentesStopp)
            {
                btnStartParentes.Enabled = false;
                btnStoppParentes.Enabled = false;
                btnBetingelse.Enabled = false;
                btnBindeordOg.Enabled = true;
                btnBindeordEller.Enabled = true;
            }
            else if (siste == enumStep.enBetingelse)
            {
                btnStartParentes.Enabled = false;
                btnStoppParentes.Enabled = parenteser > 0;
                btnBetingelse.Enabled = false;
                btnBindeordOg.Enabled = true;
                btnBindeordEller.Enabled = true;
            }
            else if (siste == enumStep.enBindeord)
            {
                btnStartParentes.Enabled = true;
                btnStoppParentes.Enabled = false;
                btnBetingelse.Enabled = true;
                btnBindeordOg.Enabled = false;
                btnBindeordEller.Enabled = false;
            }

            // The labels and condition inputs follow the enabled state of their buttons.
            lblParentes.Enabled = ((btnStartParentes.Enabled) || (btnStoppParentes.Enabled));
            lblDatatype.Enabled = btnBetingelse.Enabled;
            cmbDatatype.Enabled = btnBetingelse.Enabled;
            lblAttributt.Enabled = btnBetingelse.Enabled;
            cmbAttributt.Enabled = btnBetingelse.Enabled;
            lblOperator.Enabled = btnBetingelse.Enabled;
            cmbOperator.Enabled = btnBetingelse.Enabled;
            lblVerdi.Enabled = btnBetingelse.Enabled;
            txtVerdi.Enabled = btnBetingelse.Enabled;
            lblBindeord.Enabled = ((btnBindeordOg.Enabled) || (btnBindeordEller.Enabled));

            if (chkAutoHits.Checked)
            { timerTestHits.Enabled = true; }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Removes only the last step. The list is then redrawn and the button states
            // recomputed from the new last step.
            if (Steps.Count > 0)
            { Steps.RemoveAt(Steps.Count - 1); }
            SetFilterStep();
        }
        #endregion

        #region txtStreng og spørring

        private void txtSQL_KeyDown(object sender, KeyEventArgs e)
        {
            // Adds Ctrl+A select-all to the SQL box and marks the key as handled.
            if (e.Control && e.KeyCode == Keys.A)
            {
                if (sender != null)
                { ((TextBox)sender).SelectAll(); }
                e.Handled = true;
            }
        }

        private void txtSQL_TextChanged(object sender, EventArgs e)
        {
            // Ignores changes made by GetSQL, so only user edits schedule a count.
            if (IsSettingSQLTextbox)
            { return; }

            if (chkAutoHits.Checked)
            { timerTestHits.Enabled = true; }
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            DoCountHitsQuery();
        }
        #endregion

        #region OK og Avbryt
        private void btnOK_Click(object sender, EventArgs e)
        {
            // FormClosing reads the flag and sets DialogResult to OK.
            wasCanceled = false;
            Close();
        }

        private void btnAvbryt_Click(object sender, EventArgs e)
        {
            wasCanceled = true;
            Close();
        }

        #endregion
        #endregion searches og filters

        //--------------------------------------------------
        private async void DoCountHitsQuery()
        {
            // Shows the hit count in lblHits. Runs on the UI thread; the plain path blocks during
            // the database call.
            bool val;
            string thisSQL;
            int count = 0;

            lblHits.Text = "(vent...)";
            // Forces the "(vent...)" text to paint before the synchronous query holds the UI
            // thread.
            lblHits.Refresh();

            // Without a road restriction, one COUNT query is enough. With one,
            // DoExtraRefQuery(true) filters rows in memory and writes the label itself.
            if (!(HarVeger))
            {
                thisSQL = GetSQL(true, out val);
                try
                {
                    // Checks txtSQL.Text, which the GetSQL call above has just refreshed in
                    // criteria mode or which holds the user's own SQL in SQL-tab mode.
                    if (!(SQLIsSafe(txtSQL.Text)))
                    {
                        throw new FormatException("SQL-spørring inneholder ulovlige ord eller tegn");
                    }

                    List<Hashtable> hashListe = ConnectDBGetData(thisSQL);
                    if (hashListe == null)
                    { throw new Exception(dbconn.GetErrors(true)); }

                    // Reads the count from the first row through the NHITS alias set in GetSQL.
                    if (!(CommonUtils.CU.GetInt(hashListe[0]["NHITS"], true, ref count)))
                    { throw new System.MissingFieldException("Mangler NHITS"); }
                    lblHits.Text = count.ToString();
                }
                catch (Exception e)
                {
                    lblHits.Text = "(feil)";
                    // Kept for lblHits_MouseHover, including one level of inner exception.
                    dataConnectionErrorMessage = e.Message;
                    if (e.InnerException != null)
                    { dataConnectionErrorMessage = dataConnectionErrorMessage + "\r\n" + e.InnerException.Message; }
                    return;
                }
            }
            else
            {
                await DoExtraRefQuery(true);
            }
        }
        
        /// <summary>
        /// Returns the query to run: a count wrapper or the plain id query. NoFilter is true when
        /// nothing restricts the result.
        /// </summary>
        private string GetSQL(bool CountOnly, out bool NoFilter)
        {
            StringBuilder wheresql = new StringBuilder();
            StringBuilder fromsql = new StringBuilder();
            // A local copy, so the Tiltak situation condition added below does not persist into
            // SQLSitKldLev.
            string thisSitKldLev = SQLSitKldLev;

            NoFilter = false;
            
            if (SQLTabIsActive)
            {
                // Any "WHERE" substring, in any case, counts as a filter for the load-everything
                // warning.
                if(!(txtSQL.Text.ToUpper().Contains("WHERE")))
                { NoFilter = true; }

                // Example: "SELECT Count (id) as NHITS FROM (" + typed SQL + ")". The typed query
                // must expose a column named id.
                if (CountOnly)
                { return "SELECT Count (id) as NHITS FROM (" + txtSQL.Text + ")"; }
                else
                { return txtSQL.Text; }
            }

            // DISTINCT keeps one row per building despite the one-to-many joins. The parentheses
            // nest the joins in the form Access requires for more than one join.
            fromsql.Append("SELECT DISTINCT Bygning.id FROM ((Bygning\r\n");
            fromsql.Append("LEFT JOIN Sammendrag ON Bygning.id = Sammendrag.bygning)\r\n");
            fromsql.Append("LEFT JOIN SammendragK ON Sammendrag.id = SammendragK.sammendrag)\r\n");

            if (btnAvansert.Checked)
            {
                // The Tiltak join is added only when the displayed advanced filter mentions Tiltak
                // columns.
                if (
                    (txtFilter.Text.Contains("Tiltak.")) || 
                    (txtFilter.Text.Contains("Tiltak.PrognoseAr")) ||
                    (txtFilter.Text.Contains("Tiltak.OrigBeregningsdato")) ||
                    (txtFilter.Text.Contains("Tiltak.JustBeregningsdato")) ||
                    (txtFilter.Text.Contains("Tiltak.Tiltakdato")) ||
                    (txtFilter.Text.Contains("Tiltak.Beskrivelse")) 
                    )
                {
                    fromsql.Append("LEFT JOIN Tiltak ON Bygning.id = Tiltak.bygning\r\n");

                    // With a specific situation chosen, Tiltak rows are also limited to that
                    // situation.
                    if (cmbSituasjon.SelectedIndex > 0)
                    {
                        if (thisSitKldLev.Length > 0) { thisSitKldLev += " AND "; }
                        thisSitKldLev += "Tiltak.situasjon = " + Situasjoner[(string)cmbSituasjon.SelectedItem].ToString();
                    }
                }
            }


            // Each non-empty fragment is wrapped in parentheses and joined with AND. Example: "(
            // LOWER(Bygning.adresse) LIKE ('%gate%') ) AND ( Kommune IN (0301) )".
            if (SQLWhereText.Length > 0)
            {
                if (wheresql.Length > 0) wheresql.Append(" AND ");
                wheresql.Append("( " + SQLWhereText + " )"); 
            }
            if (thisSitKldLev.Length > 0)
            {
                if (wheresql.Length > 0) wheresql.Append(" AND ");
                wheresql.Append("( " + thisSitKldLev + " )"); 
            }
            if (SQLWhereKommune.Length > 0)
            {
                if (wheresql.Length > 0) wheresql.Append(" AND ");
                wheresql.Append("( " + SQLWhereKommune + " )"); 
            }
            // The advanced fragment counts only while the advanced group is shown.
            if ((SQLWhereAvansert.Length > 0) && (btnAvansert.Checked))
            {
                if (wheresql.Length > 0) wheresql.Append(" AND ");
                wheresql.Append("( " + SQLWhereAvansert + " )"); 
            }

            // No fragments means no WHERE clause, which GetSelectedBuildings treats as load
            // everything.
            if (wheresql.Length == 0)
            { NoFilter = true; }
            else
            {
                fromsql.Append("\r\nWHERE ");
                fromsql.Append(wheresql.ToString());
            }

            try
            {
                // Mirrors the generated SQL into the SQL tab under the guard flag, so it does not
                // read as a user edit.
                IsSettingSQLTextbox = true;
                txtSQL.Text = fromsql.ToString();
            }
            finally
            {
                IsSettingSQLTextbox = false;
            }
           

            if (CountOnly)
            { return "SELECT Count (id) as NHITS FROM (" + fromsql.ToString() + ")"; }
            else
            { return fromsql.ToString(); }
        }

        /// <summary>
        /// Uppercases the SQL and returns false on a whole-word match of any listed keyword, or on
        /// a backslash-asterisk pair in either order, or on "--". Word boundaries keep substrings
        /// from matching: "INTOLERANT" does not match INTO.
        /// </summary>
        private bool SQLIsSafe(string sql)
        {
            string[] ufarlige = new string[] {
                "ALTER", "BEGIN", "CREATE", "DECLARE", "DELETE", "DROP",
                "END", "EXEC", "EXECUTE", "INSERT", "INTO", "KILL",
                "OPEN", "SYS", "TABLE", "UPDATE" };

            string tmp = sql.ToUpper();

            foreach (string role in ufarlige)
            {
                if (System.Text.RegularExpressions.Regex.IsMatch(tmp, "\\b" + role + "\\b"))
                { return false; }
            }

            // sjekk også for: *\,\*,--
            if (System.Text.RegularExpressions.Regex.IsMatch(tmp, @"\\\*") ||
                System.Text.RegularExpressions.Regex.IsMatch(tmp, @"\*\\") ||
                System.Text.RegularExpressions.Regex.IsMatch(tmp, @"--")
                )
            { return false; }

            return true;
        }

        /// <summary>
        /// Runs the criteria query with link columns added and keeps buildings whose link interval
        /// overlaps the requested road. Returns a comma list, "NULL" on error or no hits, or "" in
        /// count mode.
        /// </summary>
        private async Task<string> DoExtraRefQuery(bool CountOnly)
        {
            StringBuilder buildinglist = new StringBuilder();
            string refer = "";
            long ID = -1;
            Dictionary<long, bool> IncludedBuildings = new Dictionary<long, bool>();

            // Refreshes the ident without scheduling another timer count.
            BuildRoadIdent(false);

            #region Her blir det tung jobb - sjekk om vi kan gjenbruke svar fra tidligere spørringer!
            // Collects municipality numbers from checked nodes under checked counties. AfterCheck
            // keeps a county checked whenever any of its municipalities is.
            List<int> thisKommuneList = new List<int>();
            foreach (TreeNode tn in treeViewKommune.Nodes)
            {
                if (tn.Checked)
                {
                    foreach (TreeNode tn2 in tn.Nodes)
                    {
                        if (tn2.Checked && Int32.TryParse(tn2.Name, out int i))
                            thisKommuneList.Add(i);
                    }
                }
            }
            byte[] data;
            string roadIdent = txtRoadIdent.Text;
            // Hashes the municipality list through CommonUtils so it can be compared with the
            // previous lookup.
            string kommuneHash = CommonUtils.CU.MakeHash(thisKommuneList.ToBytes(), out data);

            // The reference-link lookup runs only when the road ident or the municipality set has
            // changed; otherwise the cached dictionary is reused.
            if (roadIdent != previousRoadRequest || kommuneHash != previousKommunerHash)
            {
                wantedRoadsFromToMeasure = await clsRefLink.Direct_GetRefLinks_At_IdentSection(roadIdent, thisKommuneList);
                previousRoadRequest = roadIdent;
                previousKommunerHash = kommuneHash;
            }
            #endregion

            #region Del 2: Finn bygninger som ligger i ruter som ligger i forespurt veg
            string thisSQL = GetSQL(false, out bool NoFilter);
            // Adds the link columns by replacing the exact prefix GetSQL emits. Typed SQL in the
            // SQL tab gets them only if it starts with that same text.
            thisSQL = thisSQL.Replace("SELECT DISTINCT Bygning.id", "SELECT DISTINCT Bygning.id, SammendragK.koblingsID, SammendragK.koblingsIDFrom, SammendragK.koblingsIDTo");

            try
            {
                if (!(SQLIsSafe(txtSQL.Text)))
                {
                    throw new FormatException("SQL-spørring inneholder ulovlige ord eller tegn");
                }

                List<Hashtable> hashListe = ConnectDBGetData(thisSQL);
                // A building can appear on several rows, one per SammendragK link. Once a building
                // is included, its later rows are skipped.
                if (hashListe.Count > 0)
                {
                    for (int i = 0; i < hashListe.Count; i++)
                    {
                        if (!(CommonUtils.CU.GetLong(hashListe[i]["ID"], true, ref ID)))
                        { throw new System.MissingFieldException("Mangler ID"); }
                        if (!(IncludedBuildings.ContainsKey(ID)))
                        {
                            if (!(CommonUtils.CU.GetString(hashListe[i]["KOBLINGSID"], true, ref refer)))
                            { throw new System.MissingFieldException("Mangler koblingsID"); }

                            refer = refer.Trim();
                            // Rows whose link id is not part of the requested road are ignored.
                            if (wantedRoadsFromToMeasure.ContainsKey(refer))
                            {
                                double bFrom = 0; CommonUtils.CU.GetDouble(hashListe[i]["KOBLINGSIDFROM"], false, ref bFrom);
                                double bTo = 0; CommonUtils.CU.GetDouble(hashListe[i]["KOBLINGSIDTO"], false, ref bTo);
                                // A from and to of 0 counts as not fixed to a link, and the
                                // building is always included.
                                if ((bFrom == 0) && (bTo == 0))
                                {
                                    // legg alltid inn bygninger som ikke er lenkefestet til referansenettet
                                    IncludedBuildings.Add(ID, true);
                                }
                                else if ((bFrom < wantedRoadsFromToMeasure[refer][1]) && (bTo > wantedRoadsFromToMeasure[refer][0]))
                                {
                                        IncludedBuildings.Add(ID, true);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (CountOnly)
                { lblHits.Text = "(feil)"; }
                dataConnectionErrorMessage = e.Message;
                if (e.InnerException != null)
                { dataConnectionErrorMessage = dataConnectionErrorMessage + "\r\n" + e.InnerException.Message; }
                // "NULL" is returned so callers building an id list get a value that matches no
                // id.
                return "NULL";
            }

            if (CountOnly)
            {
                lblHits.Text = IncludedBuildings.Count.ToString();
            }
            else
            {
                // Example output: "17, 42". Order follows the dictionary's enumeration.
                foreach (KeyValuePair<long, bool> kvp in IncludedBuildings)
                {
                    if (buildinglist.Length > 0)
                    { buildinglist.Append(", "); }
                    buildinglist.Append(kvp.Key.ToString());
                }
                if (buildinglist.Length == 0) // tilfelle veg finnes, men inneholder ingen bygninger
                { return "NULL"; }
            }
            #endregion

            return buildinglist.ToString();
        }

        //--------------------------------------------------
        public void SetData(enDatabredde bredde)
        {
            // Selects the radio button for the requested data width; unknown values fall back to
            // all data.
            if (bredde == enDatabredde.Liste)
            {
                radRapport.Checked = true;
            }
            else if (bredde == enDatabredde.Støy)
            {
                radBeregning.Checked = true;
            }
            else if (bredde == enDatabredde.Full)
            {
                radAlle.Checked = true;
            }
            else
            {
                radAlle.Checked = true;
            }
        }

        /// <summary>
        /// Runs the selection and returns the id list, the chosen data width and whether the user
        /// cancelled. Full is used if no radio button is checked.
        /// </summary>
        public async Task<Tuple<string, enDatabredde, bool>> GetData()
        {
            Tuple<string, bool> CancelSuccess = await GetSelectedBuildings();
            string buildinglist = CancelSuccess.Item1;
            bool Cancel = CancelSuccess.Item2;
            enDatabredde db;

            if (radRapport.Checked)
            {
                db = enDatabredde.Liste;
            }
            else if (radBeregning.Checked)
            {
                db = enDatabredde.Støy;
            }
            else if (radAlle.Checked)
            {
                db = enDatabredde.Full;
            }
            else
            {
                db = enDatabredde.Full;
            }
            return new Tuple<string, enDatabredde, bool>(buildinglist, db, Cancel);
        }

        private async Task<Tuple<string, bool>> GetSelectedBuildings()
        {
            bool Cancel = false;
            List<Hashtable> hashListe;
            int ID = -1;
            StringBuilder buildinglist;
            bool NoFilter;

            // The plain path runs a single id query; the road path goes to DoExtraRefQuery.
            if (!(HarVeger))
            {
                buildinglist = new StringBuilder();
                string thisSQL = GetSQL(false, out NoFilter);

                // With no filter the user must confirm. Both answers return "": Cancel true means
                // stop, and "" with Cancel false means load all buildings.
                if (NoFilter)
                {
                    if (MessageBox.Show(
                            "ADVARSEL: Spørringen angir ingen filter.\r\n\r\nSAMTLIGE BYGNINGER I DATABASEN VIL BLI LASTET INN!\r\n\r\nØnsker du å fortsette?",
                            "Laste inn ALLE bygninger?",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning,
                            MessageBoxDefaultButton.Button2
                            ) == DialogResult.No)
                    {
                        Cancel = true;
                    }
                    return new Tuple<string, bool>("", Cancel);
                }

                try
                {
                    if (!(SQLIsSafe(txtSQL.Text)))
                    {
                        throw new FormatException("SQL-spørring inneholder ulovlige ord eller tegn");
                    }

                    hashListe = ConnectDBGetData(thisSQL);
                    // An empty result gives "NULL" instead of "", so it cannot be read as the
                    // load-all case.
                    if (hashListe.Count > 0)
                    {
                        for (int i = 0; i < hashListe.Count; i++)
                        {
                            if (buildinglist.Length > 0)
                            { buildinglist.Append(", "); }
                            if (!(CommonUtils.CU.GetInt(hashListe[i]["ID"], true, ref ID)))
                            { throw new System.MissingFieldException("Mangler ID"); }
                            buildinglist.Append(ID.ToString());
                        }
                    }
                    else
                    { buildinglist = new StringBuilder("NULL"); }
                }
                catch (Exception e)
                {
                    // On any failure the list becomes "NULL", the message is stored, and Cancel
                    // stays false.
                    buildinglist = new StringBuilder("NULL");
                    dataConnectionErrorMessage = e.Message;
                    if (e.InnerException != null)
                    { dataConnectionErrorMessage = dataConnectionErrorMessage + "\r\n" + e.InnerException.Message; }
                }
                return new Tuple<string, bool>(buildinglist.ToString(), Cancel);
            }
            else
            {
                // The road path never asks for confirmation, because a road restriction is always
                // present.
                return new Tuple<string, bool>(await DoExtraRefQuery(false), Cancel);
            }
        }

        private List<Hashtable> ConnectDBGetData(string SQL)
        {
            try
            {
                // Opens a new connection for every call and also sets dbconn and DBSystem, which
                // other methods read afterwards.
                if (!(clsDatabase.ConnectToDB(out dbconn, out DBSystem, InModSignal, "", -1)))
                { throw new System.InvalidOperationException("Oppkobling feilet"); }

                // Callers read each row by upper-case keys such as ID, NAVN and NHITS.
                List<Hashtable> hashtableListe = dbconn.GetDataTable(SQL);
                // A null result becomes an exception carrying the connection's error text, so
                // callers get either rows or an exception.
                if (hashtableListe == null)
                { throw new Exception(dbconn.GetErrors(true)); }
                return hashtableListe;
            }
            finally
            {
                // The connection is closed even when the query throws.
                if (dbconn != null)
                { dbconn.CloseConnection(); }
            }
        }

        //--------------------------------------------------
        #region settings
        public void StoreSettings(String RegistryPath)
        {
            string RegistryKey;
            int i;

            // Opens the key for writing, creating it if absent.
            Microsoft.Win32.RegistryKey ir = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryPath, true);
            if (ir == null)
            { ir = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegistryPath); }

            // Bool values are written through SetValue as strings ("True" or "False"), which is
            // why RestoreSettings parses them with Boolean.TryParse.
            ir.SetValue("EV", chkEuropa.Checked);
            ir.SetValue("RV", chkRiks.Checked);
            ir.SetValue("FV", chkFylke.Checked);
            ir.SetValue("KV", chkKommune.Checked);
            ir.SetValue("PV", chkPrivat.Checked);
            ir.SetValue("Vegnummer", txtVegnummer.Text);
            ir.SetValue("Strekning", txtStrekning.Text);

            ir.SetValue("SeekField", cmbSeekCategory.Text);
            ir.SetValue("SeekMethod", cmbSeekMethod.Text);
            ir.SetValue("SeekText", txtSeekText.Text);

            ir.SetValue("Situasjon", cmbSituasjon.Text);
            ir.SetValue("Kilde", cmbKilde.Text);
            ir.SetValue("Støyenhet", cmbStøyenhet.Text);
            ir.SetValue("Støyoper", cmbStøyOper.Text);
            ir.SetValue("Støyverdi", txtStøyverdi.Text);

            // Each municipality's check state is stored under its four-digit node name.
            foreach (TreeNode tn in treeViewKommune.Nodes)
            {
                foreach (TreeNode tn2 in tn.Nodes)
                { ir.SetValue(tn2.Name, tn2.Checked); }
            }

            // The count is an int and is stored as a DWORD. Each step is stored as "Typ;Word",
            // e.g. "enBindeord; AND ".
            ir.SetValue("NumSteps", Steps.Count);
            if (Steps.Count > 0)
            {
                for (i = 0; i < Steps.Count; i++)
                {
                    RegistryKey = "Step_" + i.ToString();
                    ir.SetValue(RegistryKey, Steps[i].Typ.ToString() + ";" + Steps[i].Word);
                }
            }

            ir.SetValue("Datatype", cmbDatatype.Text);
            ir.SetValue("Attributt", cmbAttributt.Text);
            ir.SetValue("Operator", cmbOperator.Text);
            ir.SetValue("Verdi", txtVerdi.Text);

            ir.SetValue("SQL", txtSQL.Text);
            ir.SetValue("Avansert", btnAvansert.Checked);

            // Stored as an int, matching the Int32 type check in RestoreSettings.
            ir.SetValue("TABIndex", mainTab.SelectedIndex );

        }

        public void RestoreSettings(String RegistryPath)
        {
            int i, NumSteps;
            bool val;
            string txt;
            object obj;
            int Index = 0;

            // Read-only open. A missing key leaves the constructor defaults in place.
            Microsoft.Win32.RegistryKey ir = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryPath);
            if (ir == null)
            { return; }

            // Checkbox changes raise their handlers, which update road-field visibility and the
            // road ident.
            obj = ir.GetValue("EV");
            if (((obj) != null) && (Boolean.TryParse((string)obj, out val)))
            { chkEuropa.Checked = val; }
            obj = ir.GetValue("RV");
            if (((obj) != null) && (Boolean.TryParse((string)obj, out val)))
            { chkRiks.Checked = val; }
            obj = ir.GetValue("FV");
            if (((obj) != null) && (Boolean.TryParse((string)obj, out val)))
            { chkFylke.Checked = val; }
            obj = ir.GetValue("KV");
            if (((obj) != null) && (Boolean.TryParse((string)obj, out val)))
            { chkKommune.Checked = val; }
            obj = ir.GetValue("PV");
            if (((obj) != null) && (Boolean.TryParse((string)obj, out val)))
            { chkPrivat.Checked = val; }
            obj = ir.GetValue("Vegnummer");
            if (obj != null) { txtVegnummer.Text = (string)obj; }
            obj = ir.GetValue("Strekning");
            if (obj != null) { txtStrekning.Text = (string)obj; }

            obj = ir.GetValue("SeekField");
            // Assigning Text to a drop-down list combo selects the matching item and raises its
            // handler. The category must be restored before SeekText, because the category handler
            // clears the text.
            if (obj != null) { cmbSeekCategory.Text = (string)obj; }
            obj = ir.GetValue("SeekMethod");
            if (obj != null) { cmbSeekMethod.Text = (string)obj; }
            obj = ir.GetValue("SeekText");
            if (obj != null) { txtSeekText.Text = (string)obj; }

            obj = ir.GetValue("Situasjon");
            if (obj != null) { cmbSituasjon.Text = (string)obj; }
            obj = ir.GetValue("Kilde");
            // The source must come before the unit, because the unit list gains the outdoor
            // entries only once a real source is selected.
            if (obj != null) { cmbKilde.Text = (string)obj; }
            obj = ir.GetValue("Støyenhet");
            if (obj != null) { cmbStøyenhet.Text = (string)obj; }
            obj = ir.GetValue("StøyOper");
            if (obj != null) { cmbStøyOper.Text = (string)obj; }
            obj = ir.GetValue("Støyverdi");
            if (obj != null) { txtStøyverdi.Text = (string)obj; }

            foreach (TreeNode tn in treeViewKommune.Nodes)
            {
                foreach (TreeNode tn2 in tn.Nodes)
                {
                    obj = ir.GetValue(tn2.Name);
                    // Each node assignment raises AfterCheck, which cascades and rebuilds the
                    // municipality filter.
                    if (((obj) != null) && (Boolean.TryParse((string)obj, out val)))
                    { tn2.Checked = val; }
                }
            }

            /* Dette tar inn steps i avansert visning */
            NumSteps = 0;
            obj = ir.GetValue("NumSteps");
            // The value is accepted only when stored as a DWORD, which comes back as Int32.
            if ((obj != null) && (obj.GetType() == typeof(System.Int32)))
            { NumSteps = (int)obj; }
            // Steps are replaced, not merged. The new list reaches txtFilter and SQLWhereAvansert
            // only when SetFilterStep next runs, for example through the btnAvansert change below.
            Steps.Clear(); 
            if (NumSteps > 0)
            {
                for (i = 0; i < NumSteps; i++)
                {
                    obj = ir.GetValue("Step_" + i.ToString());
                    if (obj != null)
                    {
                        typStep thisStep = new typStep();
                        txt = (string)obj;
                        // An entry without ";" discards every step loaded so far and stops
                        // reading.
                        if (!(txt.Contains(";"))) { Steps.Clear(); break; }
                        string[] thisStepString = txt.Split(";".ToCharArray());
                        // Enum.Parse throws if the stored type name is not an enumStep member.
                        if (thisStepString.Length >= 1) { thisStep.Typ = (enumStep)Enum.Parse(typeof(enumStep), thisStepString[0]); }
                        if (thisStepString.Length >= 2) { thisStep.Word = thisStepString[1]; }
                        Steps.Add(thisStep);
                    }
                }
            }


            obj = ir.GetValue("Datatype");
            if (obj != null) { cmbDatatype.Text = (string)obj; }
            obj = ir.GetValue("Attributt");
            // Restored after Datatype, because the Datatype handler repopulates the attribute
            // list.
            if (obj != null) { cmbAttributt.Text = (string)obj; }
            obj = ir.GetValue("Operator");
            if (obj != null) { cmbOperator.Text = (string)obj; }
            obj = ir.GetValue("Verdi");
            if (obj != null) { txtVerdi.Text = (string)obj; }

            obj = ir.GetValue("SQL");
            // This assignment is not guarded by IsSettingSQLTextbox, so it may schedule a count if
            // auto-count is on.
            if (obj != null) { txtSQL.Text = (string)obj;  }
            obj = ir.GetValue("Avansert");
            if (((obj) != null) && (Boolean.TryParse((string)obj, out val)))
            {
                btnAvansert.Checked = val;
            }

            Index = 0;
            obj = ir.GetValue("TABIndex");
            if ((obj != null) && (obj.GetType() == typeof(System.Int32)))
            { Index = (int)obj; }
            // Changing the tab raises mainTab_SelectedIndexChanged, which sets SQLTabIsActive. The
            // next line also sets it in case the index does not change and the event does not
            // fire.
            mainTab.SelectedIndex = Index;
            if (Index > 0) { SQLTabIsActive = true; }
        } // RestoreSettings
        #endregion

    }
}
