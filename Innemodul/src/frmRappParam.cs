/*
 * Builds a report parameter dialog in code, adding only the rows the chosen report type uses, one
 * below the other from the running y position. The constructor sets the flags for each group from
 * the report type, fills the combo boxes from the configuration's situations and sources, and
 * fills text fields and remembered choices from the "rapport" section of the settings. Choosing
 * another post situation resets the ticked measure types from the building's measures in that
 * situation. Clicking OK stores texts and choices back into the settings, and GetData then gives
 * all values as strings under the report's keys.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CommonUtils;

namespace Innemodul
{
    /// <summary>
    /// Dialog for parametrene til en rapport: situasjoner, kilder, bruksenhet, logoer, nordpil,
    /// tiltakstyper, tekster for listerapportene og bildene som skal tas med. Bare feltene den
    /// valgte rapporttypen bruker vises. GetData gir verdiene under nøklene frmRapport leser
    /// ("presit", "postsit", "kld1", "kld2", "breindex", "logo1", "logo2", "Nordpil", ...).
    /// Filstier, tekster og siste valg av situasjon/kilde 2 huskes i brukerinnstillingene.
    /// </summary>
    public class frmRappParam : Form
    {
        /// <summary>
        /// The settings section where every remembered value of this dialog is stored and read.
        /// </summary>
        private const string SEKSJON = "rapport";
        /// <summary>
        /// The empty choice for source 2. It can be stored as the remembered "kld2", and GetData
        /// leaves out "kld2" when it is chosen.
        /// </summary>
        private const string INGEN = "(ingen)";

        /// <summary>
        /// Tekstfeltene for liste- og oppsummeringsrapportene: nøkkel og ledetekst
        /// </summary>
        private static readonly string[,] ListeFelt = {
            { "fylke", "Fylke:" }, { "kommune", "Kommune:" }, { "veg", "Veg:" }, { "filter", "Utvalg (filter):" } };
        /// <summary>
        /// Each row is key and label; the key is used both in the settings and as the key in
        /// GetData.
        /// </summary>
        private static readonly string[,] OppsummeringFelt = {
            { "fraMeter", "Fra meter:" }, { "tilMeter", "Til meter:" },
            { "årGrunnlag", "År for grunnlagsdata:" }, { "årTrafikktall", "År for trafikktall:" } };
        /// <summary>
        /// Avkrysningene for tiltakstyper: nøkkel og ledetekst
        /// </summary>
        private static readonly string[,] TiltakFelt = {
            { "FasadeChecked", "Fasadetiltak" }, { "UteSkjermChecked", "Utendørs skjerming" },
            { "UteplassChecked", "Uteplass" }, { "BalVentChecked", "Balansert ventilasjon" }, { "AnnetChecked", "Annet" } };

        /// <summary>
        /// Ett bilde i bygningens bildeliste, med indeksen frmRapport bruker
        /// </summary>
        private class BildeValg
        {
            /// <summary>
            /// Index in bygning.bilder, written into the "grafikk_" values by GetData.
            /// </summary>
            public int idx;
            public enBildeKlasse klasse;
            public string tekst;
            /// <summary>
            /// The CheckedListBox shows an item through ToString.
            /// </summary>
            public override string ToString() { return tekst; }
        }

        private string rapport;
        private Bygning bygning;
        private SBindingList<Situasjon> situasjoner;
        private Oppsett oppsett;
        /// <summary>
        /// Set once in the constructor from the report type, and they decide which controls exist;
        /// a control whose flag is false stays null.
        /// </summary>
        private bool medPostSit, medKld2, kld2Påkrevd, medBruksenhet, medLogo, medTiltak, medBilder;

        private ComboBox cmbPreSit, cmbPostSit, cmbKld1, cmbKld2, cmbBruksenhet;
        private Dictionary<string, TextBox> tekstfelt = new Dictionary<string, TextBox>();
        private Dictionary<string, CheckBox> avkrysning = new Dictionary<string, CheckBox>();
        private CheckedListBox clbBilder;
        private Button cmdOK, cmdAvbryt;
        /// <summary>
        /// Top of the next free row; every helper that adds a row moves it down, and the final
        /// height is taken from it.
        /// </summary>
        private int y = 12;

        /// <summary>
        /// Lager dialogen for en rapporttype
        /// </summary>
        /// <param name="rapporttype">Rapporttypen (samme tekst som frmRapport velger rapport etter)</param>
        /// <param name="bygg">Bygningen rapporten gjelder (null for rapporter over alle bygninger)</param>
        /// <param name="sit">Situasjonen som forvelges</param>
        /// <param name="kld">Kilden som forvelges</param>
        /// <param name="kilder">Kildene i konfigurasjonen</param>
        /// <param name="situasjoner">Situasjonene i konfigurasjonen</param>
        /// <param name="opp">Brukerinnstillingene (forvalg som huskes)</param>
        public frmRappParam(string rapporttype, Bygning bygg, Situasjon sit, Kilde kld, SBindingList<Kilde> kilder, SBindingList<Situasjon> situasjoner, Oppsett opp)
        {
            rapport = rapporttype;
            bygning = bygg;
            this.situasjoner = situasjoner;
            oppsett = opp;

            // Which fields each report reads follows frmRapport.
            bool liste = rapport == "listerapport_bygning" || rapport == "listerapport_bruksenhet" || rapport == "oppsummeringsrapport";
            // For example, "Tiltaksrapport" gets every group, "detaljer_Lannerio" gets post
            // situation, a required source 2 and use unit but no logos or measures, and the list
            // reports get none of these.
            bool huseier = rapport == "Huseierrapport" || rapport == "GPROGVedlegg" || rapport == "Tiltaksrapport";
            medPostSit = huseier || rapport == "detaljer_Lannerio" || rapport == "naborapport" || rapport == "naborapport_brenh";
            medKld2 = huseier || rapport == "detaljer_Lannerio";
            kld2Påkrevd = rapport == "detaljer_Lannerio";
            medBruksenhet = huseier || rapport == "detaljer_Lannerio" || rapport == "naborapport_brenh";
            medLogo = huseier || rapport == "naborapport" || rapport == "naborapport_brenh";
            medTiltak = huseier;
            medBilder = !liste && bygning != null;

            SuspendLayout();
            // Only the width counts here; the rows take their widths from it, and the height is
            // set from y at the end.
            ClientSize = new Size(480, 100);

            cmbPreSit = LeggTilValg(medPostSit ? "Situasjon før:" : "Situasjon:");
            foreach (Situasjon s in situasjoner)
                cmbPreSit.Items.Add(s.navn);
            // With no situation given, Velg falls back to the first entry.
            Velg(cmbPreSit, sit != null ? sit.navn : "");

            if (medPostSit)
            {
                cmbPostSit = LeggTilValg("Situasjon etter:");
                foreach (Situasjon s in situasjoner)
                    cmbPostSit.Items.Add(s.navn);
                // The remembered post situation wins; without one the pre situation's name is
                // used.
                Velg(cmbPostSit, oppsett.GetSettingS(SEKSJON, "postsit", sit != null ? sit.navn : ""));
                cmbPostSit.SelectedIndexChanged += cmbPostSit_SelectedIndexChanged;
            }

            cmbKld1 = LeggTilValg(medKld2 ? "Kilde 1:" : "Kilde:");
            foreach (Kilde k in kilder)
                cmbKld1.Items.Add(k.navn);
            Velg(cmbKld1, kld != null ? kld.navn : "");

            if (medKld2)
            {
                cmbKld2 = LeggTilValg("Kilde 2:");
                // The Lannerio report needs a second source; the others may leave it out.
                if (!kld2Påkrevd)
                    cmbKld2.Items.Add(INGEN);
                foreach (Kilde k in kilder)
                    cmbKld2.Items.Add(k.navn);
                // When source 2 is required, INGEN is not in the list, so a remembered INGEN falls
                // back to the first source.
                Velg(cmbKld2, oppsett.GetSettingS(SEKSJON, "kld2", INGEN));
                // A required second source starts on another source than source 1 when one
                // exists.
                if (kld2Påkrevd && cmbKld2.SelectedIndex == cmbKld1.SelectedIndex && cmbKld2.Items.Count > 1)
                    cmbKld2.SelectedIndex = cmbKld1.SelectedIndex == 0 ? 1 : 0;
            }

            if (medBruksenhet)
            {
                cmbBruksenhet = LeggTilValg("Bruksenhet:");
                // Entries follow the order of bygning.bruksenheter, because GetData returns the
                // selected index, not the text.
                if (bygning != null)
                    foreach (Bruksenhet be in bygning.bruksenheter)
                        cmbBruksenhet.Items.Add(be.bruksenhetsnummer + (!string.IsNullOrEmpty(be.eierNavn) ? " - " + be.eierNavn : ""));
                if (cmbBruksenhet.Items.Count > 0)
                    cmbBruksenhet.SelectedIndex = 0;
            }

            // The summary report gets the list fields and the summary fields below them.
            if (liste)
                for (int i = 0; i < ListeFelt.GetLength(0); i++)
                    LeggTilTekst(ListeFelt[i, 0], ListeFelt[i, 1], false);
            if (rapport == "oppsummeringsrapport")
                for (int i = 0; i < OppsummeringFelt.GetLength(0); i++)
                    LeggTilTekst(OppsummeringFelt[i, 0], OppsummeringFelt[i, 1], false);

            if (medLogo)
            {
                // Logo paths are remembered under "logo1" and "logo2" like the other text fields.
                LeggTilTekst("logo1", "Logo i topptekst:", true);
                LeggTilTekst("logo2", "Logo i bunntekst:", true);
            }
            if (medTiltak)
            {
                LeggTilTekst("Nordpil", "Nordpil (bildefil):", true);
                Label lbl = new Label();
                lbl.Location = new Point(12, y + 3);
                lbl.Size = new Size(130, 20);
                lbl.Text = "Tiltak som omtales:";
                Controls.Add(lbl);
                for (int i = 0; i < TiltakFelt.GetLength(0); i++)
                {
                    CheckBox chk = new CheckBox();
                    // Two boxes per row at x 145 and 305; y moves on after each odd index and
                    // after the last, so the five types take three rows of 24, plus 4 below.
                    chk.Location = new Point(145 + (i % 2) * 160, y);
                    chk.Size = new Size(155, 22);
                    chk.Text = TiltakFelt[i, 1];
                    avkrysning.Add(TiltakFelt[i, 0], chk);
                    Controls.Add(chk);
                    if (i % 2 == 1 || i == TiltakFelt.GetLength(0) - 1)
                        y += 24;
                }
                y += 4;
                // This must follow the creation of the boxes, which it clears and ticks, and it
                // runs once even though the post situation was chosen before the event was
                // attached.
                SettTiltakForvalg();
            }

            if (medBilder)
            {
                Label lbl = new Label();
                lbl.Location = new Point(12, y + 3);
                lbl.Size = new Size(130, 20);
                lbl.Text = "Bilder som tas med:";
                clbBilder = new CheckedListBox();
                clbBilder.Location = new Point(145, y);
                // The width fills the dialog to a right margin of 12.
                clbBilder.Size = new Size(ClientSize.Width - 145 - 12, 100);
                clbBilder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                clbBilder.CheckOnClick = true;
                // All the building's images are taken along to start with; each goes to the
                // report under its image class.
                for (int i = 0; i < bygning.bilder.Count; i++)
                {
                    Bilde b = bygning.bilder[i];
                    string klasse = b.bildeKlasse.ToString();
                    // The class description comes from Bilde.bildeklasseliste; a class not listed
                    // there is shown by its enum name.
                    foreach (BildeklasseStruct bk in Bilde.bildeklasseliste)
                        if (bk.val == b.bildeKlasse)
                            klasse = bk.desc;
                    // The second argument ticks each image.
                    clbBilder.Items.Add(new BildeValg { idx = i, klasse = b.bildeKlasse, tekst = b.beskrivelse + " (" + klasse + ")" }, true);
                }
                Controls.Add(lbl);
                Controls.Add(clbBilder);
                // The list is 100 high, plus 8 space below.
                y += 108;
            }

            cmdOK = new Button();
            // The buttons sit 8 below the last row; the final height y + 43 covers that gap, the
            // 23-pixel button and a margin of 12.
            cmdOK.Location = new Point(ClientSize.Width - 168, y + 8);
            cmdOK.Size = new Size(75, 23);
            cmdOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            cmdOK.Text = "OK";
            cmdOK.DialogResult = DialogResult.OK;
            cmdOK.Click += cmdOK_Click;
            cmdAvbryt = new Button();
            cmdAvbryt.Location = new Point(ClientSize.Width - 87, y + 8);
            cmdAvbryt.Size = new Size(75, 23);
            cmdAvbryt.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            cmdAvbryt.Text = "Avbryt";
            cmdAvbryt.DialogResult = DialogResult.Cancel;
            Controls.Add(cmdOK);
            Controls.Add(cmdAvbryt);

            AcceptButton = cmdOK;
            CancelButton = cmdAvbryt;
            ClientSize = new Size(ClientSize.Width, y + 43);
            // Equal minimum and maximum heights let the user change only the width.
            MinimumSize = new Size(400, Height);
            MaximumSize = new Size(2000, Height);
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Name = "frmRappParam";
            Text = "Rapportparametre - " + RapportNavn(rapport);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// The display name for the window title; an unknown type is shown as given.
        /// </summary>
        private static string RapportNavn(string rapport)
        {
            switch (rapport)
            {
                case "listerapport_bygning": return "Listerapport - Bygning";
                case "listerapport_bruksenhet": return "Listerapport - Bruksenhet";
                case "oppsummeringsrapport": return "Oppsummeringsrapport";
                case "detaljrapport": return "Detaljrapport";
                case "detaljer_Lannerio": return "Detaljrapport - Lannerio";
                case "naborapport": return "Bygningsrapport";
                case "naborapport_brenh": return "Bruksenhetsrapport";
                case "Huseierrapport": return "Huseierrapport";
                case "Tiltaksrapport": return "Tiltaksrapport - Boenhet";
                case "GPROGVedlegg": return "G_PROG-vedlegg";
                default: return rapport;
            }
        }

        /// <summary>
        /// Legger til en linje med ledetekst og nedtrekksliste
        /// </summary>
        private ComboBox LeggTilValg(string ledetekst)
        {
            Label lbl = new Label();
            lbl.Location = new Point(12, y + 3);
            lbl.Size = new Size(130, 20);
            lbl.Text = ledetekst;
            ComboBox cmb = new ComboBox();
            cmb.Location = new Point(145, y);
            // The combo box reaches to a right margin of 12 and widens with the dialog.
            cmb.Size = new Size(ClientSize.Width - 145 - 12, 21);
            cmb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            cmb.DropDownStyle = ComboBoxStyle.DropDownList;
            Controls.Add(lbl);
            Controls.Add(cmb);
            y += 28;
            return cmb;
        }

        /// <summary>
        /// Legger til en linje med ledetekst og tekstfelt (med knapp for filvalg når fil er sann).
        /// Feltet fylles med det som sist ble brukt.
        /// </summary>
        private void LeggTilTekst(string nøkkel, string ledetekst, bool fil)
        {
            Label lbl = new Label();
            lbl.Location = new Point(12, y + 3);
            lbl.Size = new Size(130, 20);
            lbl.Text = ledetekst;
            TextBox txt = new TextBox();
            txt.Location = new Point(145, y);
            // 34 leaves room for the 28-pixel browse button and a gap.
            txt.Size = new Size(ClientSize.Width - 145 - 12 - (fil ? 34 : 0), 20);
            txt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // The field starts with the value stored under its key, or empty.
            txt.Text = oppsett.GetSettingS(SEKSJON, nøkkel, "");
            tekstfelt.Add(nøkkel, txt);
            Controls.Add(lbl);
            Controls.Add(txt);
            if (fil)
            {
                Button cmd = new Button();
                cmd.Location = new Point(ClientSize.Width - 40, y - 1);
                cmd.Size = new Size(28, 22);
                cmd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                cmd.Text = "...";
                // Tag holds the text box itself, which the browse handler fills.
                cmd.Tag = txt;
                cmd.Click += cmdBla_Click;
                Controls.Add(cmd);
            }
            y += 28;
        }

        private static void Velg(ComboBox cmb, string navn)
        {
            // When the name is missing the first entry is chosen; on an empty list idx stays -1
            // and nothing is selected.
            int idx = cmb.Items.IndexOf(navn);
            if (idx < 0 && cmb.Items.Count > 0)
                idx = 0;
            cmb.SelectedIndex = idx;
        }

        /// <summary>
        /// Krysser av tiltakstypene bygningen har tiltak for i situasjonen etter
        /// </summary>
        private void SettTiltakForvalg()
        {
            // Clearing first ensures that changing the post situation does not keep ticks from the
            // earlier one.
            foreach (CheckBox chk in avkrysning.Values)
                chk.Checked = false;
            // Without a building or a chosen post situation all measure types stay unticked.
            if (bygning == null || cmbPostSit == null || cmbPostSit.SelectedIndex < 0)
                return;
            // The post situation is found again by name in the configuration's list.
            Situasjon postsit = Situasjon.FinnSituasjon(situasjoner, (string)cmbPostSit.SelectedItem);
            Tiltak tiltak = postsit != null ? bygning.FinnTiltak(postsit) : null;
            if (tiltak == null)
                return;
            // The groups are those frmRapport uses for the neighbour report's facade and outdoor
            // measures; any other measure type counts as "Annet".
            foreach (Tiltakstype tt in tiltak.tiltaksliste)
            {
                switch (tt.type.parameternavn)
                {
                    case "IsolUte":
                    case "IsolInne":
                    case "Vindu":
                    case "Ventil":
                        avkrysning["FasadeChecked"].Checked = true; break;
                    case "LokSkjerm":
                    case "VegSkjerm":
                    case "Voll":
                        avkrysning["UteSkjermChecked"].Checked = true; break;
                    case "Uteplass":
                        avkrysning["UteplassChecked"].Checked = true; break;
                    case "BalVent":
                        avkrysning["BalVentChecked"].Checked = true; break;
                    default:
                        avkrysning["AnnetChecked"].Checked = true; break;
                }
            }
        }

        /// <summary>
        /// Only attached when a post situation box exists; every report with measures also has one.
        /// </summary>
        private void cmbPostSit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (medTiltak)
                SettTiltakForvalg();
        }

        private void cmdBla_Click(object sender, EventArgs e)
        {
            // Only picks a file path, the file itself is not opened.
            TextBox txt = (TextBox)((Button)sender).Tag;
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = "Velg bildefil";
                dlg.Filter = "Bildefiler (*.png;*.jpg;*.jpeg;*.gif;*.bmp)|*.png;*.jpg;*.jpeg;*.gif;*.bmp|Alle filer (*.*)|*.*";
                dlg.FileName = txt.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    txt.Text = dlg.FileName;
            }
        }

        /// <summary>
        /// Husker filstier, tekster og valgene for situasjon etter og kilde 2 til neste gang
        /// </summary>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            // OK has DialogResult OK, so this click handler runs before the dialog closes; Avbryt
            // stores nothing.
            foreach (KeyValuePair<string, TextBox> kv in tekstfelt)
                oppsett.AddSetting(SEKSJON, kv.Key, kv.Value.Text.Trim());
            if (cmbPostSit != null && cmbPostSit.SelectedIndex >= 0)
                oppsett.AddSetting(SEKSJON, "postsit", (string)cmbPostSit.SelectedItem);
            if (cmbKld2 != null && cmbKld2.SelectedIndex >= 0)
                oppsett.AddSetting(SEKSJON, "kld2", (string)cmbKld2.SelectedItem);
        }

        /// <summary>
        /// Parametrene til rapporten, under nøklene frmRapport leser
        /// </summary>
        public Dictionary<string, string> GetData()
        {
            Dictionary<string, string> pars = new Dictionary<string, string>();
            // An empty string stands for no selection.
            pars["presit"] = cmbPreSit.SelectedIndex >= 0 ? (string)cmbPreSit.SelectedItem : "";
            pars["kld1"] = cmbKld1.SelectedIndex >= 0 ? (string)cmbKld1.SelectedItem : "";
            if (medPostSit)
                pars["postsit"] = cmbPostSit.SelectedIndex >= 0 ? (string)cmbPostSit.SelectedItem : "";
            // Without a second source the key is left out, which the reports read as "only
            // source 1".
            if (medKld2 && cmbKld2.SelectedIndex >= 0 && (string)cmbKld2.SelectedItem != INGEN)
                pars["kld2"] = (string)cmbKld2.SelectedItem;
            if (medBruksenhet)
                pars["breindex"] = cmbBruksenhet.SelectedIndex.ToString();
            foreach (KeyValuePair<string, TextBox> kv in tekstfelt)
                pars[kv.Key] = kv.Value.Text.Trim();
            foreach (KeyValuePair<string, CheckBox> kv in avkrysning)
                pars[kv.Key] = kv.Value.Checked.ToString();
            if (medBilder)
            {
                // "grafikk_<image class number>" lists the chosen images of that class, separated
                // by spaces, in list order (see frmRapport.HentBildeIndekser).
                foreach (object o in clbBilder.CheckedItems)
                {
                    BildeValg bv = (BildeValg)o;
                    string nøkkel = "grafikk_" + ((int)bv.klasse).ToString();
                    // For example, ticked images 0 and 3 both of class 2 give "grafikk_2" = "0 3".
                    pars[nøkkel] = pars.ContainsKey(nøkkel) ? pars[nøkkel] + " " + bv.idx.ToString() : bv.idx.ToString();
                }
            }
            return pars;
        }
    }
}
