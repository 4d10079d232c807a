/*
 * Builds two buildings in memory and opens each report as the building table or the task-file path
 * would. It then reads the report viewer's text back and parses it. Åpne opens the table, selects
 * a row, and clicks the report menu item whose Tag is the report name, while MedOK answers the
 * parameter dialog from Application.Idle. Vist pulls the first TextBox text out of the viewer, and
 * Par and Tabell turn it into parameter values and column-keyed rows. UseReducedSpectrum is
 * switched off per test and restored, and the temp folder deleted, in Dispose. Expected numbers go
 * through F, so they use the current culture's decimal separator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using CommonUtils;
using Innemodul;
using Xunit;

namespace Stoybygg.Tests
{
    /// <summary>
    /// The reports as the building table opens them (frmRappParam, then clsGUI.InitRapport) and as a
    /// task file makes them (clsInMod.MakeReport, LagSSBRapport), on two buildings in memory. What a
    /// report holds is read from the report viewer stand-in's text.
    /// </summary>
    public class ReportTests : IDisposable
    {
        /// <summary>
        /// The static's value is captured before the constructor changes it, so Dispose can restore
        /// it. xUnit builds a new instance for each test, so each test starts with it off.
        /// </summary>
        readonly bool redusert = clsInMod.UseReducedSpectrum;
        /// <summary>
        /// The module is built without arguments; its GUI is attached in the constructor.
        /// </summary>
        readonly clsInMod im = new clsInMod();
        readonly Konfigurasjon k;
        /// <summary>
        /// A per-test folder for the files MakeReport and LagSSBRapport write.
        /// </summary>
        readonly string mappe = Path.Combine(Path.GetTempPath(), "rapp" + Guid.NewGuid().ToString("N"));

        public ReportTests()
        {
            clsInMod.UseReducedSpectrum = false;
            // The GUI is built over the module's own signal and lists, so forms opened through it
            // see the buildings added below.
            im.GUI = new clsGUI(im.signal, im.bygninger, im.konstruksjoner);
            k = im.signal.InModKonfig.konfig;
            // The dialog's remembered choice of the situation after.
            im.signal.InModKonfig.oppsett.AddSetting("rapport", "postsit", "Tiltak 1");
            // Building 1001 has one unit. Building 1002 has two, the second standing for 3 units.
            im.bygninger.Add(Bygg(1001, "Storgata 5", 34.64, 28.46, 1));
            im.bygninger.Add(Bygg(1002, "Bakken 2", 41.3, 30.6, 2));
            Directory.CreateDirectory(mappe);
        }

        public void Dispose()
        {
            clsInMod.UseReducedSpectrum = redusert;
            Directory.Delete(mappe, true);
        }

        /// <summary>
        /// Each call returns a new random id for the parts built below.
        /// </summary>
        static byte[] G() => Guid.NewGuid().ToByteArray();

        /// <summary>
        /// Looks up the named noise parameter among the configuration's allowed units and sets its
        /// value on the given noise object.
        /// </summary>
        void Nivå(Støy s, string navn, double v) => s.FinnLeggtilStøynivå(k.lovligeEnheterStøy.FinnParameter(navn), false, v);

        /// <summary>
        /// A building with road and rail facade points, units of two rooms (Stue, Soverom) with indoor
        /// Leq for both sources in Basis and Tiltak 1, and a window measure in Tiltak 1. Road Leq in the
        /// Stue is basisLeq / tiltakLeq, 3 dB less in the Soverom; rail is 20 dB everywhere. The second
        /// unit, if any, stands for 3 units of 2.5 persons.
        /// </summary>
        Bygning Bygg(long nr, string adr, double basisLeq, double tiltakLeq, int enheter)
        {
            // These situation and source names must exist in the module's configuration; every
            // part below refers to them.
            Situasjon basis = k.FinnSituasjon("Basis"), t1 = k.FinnSituasjon("Tiltak 1");
            Kilde veg = k.FinnKilde("Veg"), jb = k.FinnKilde("Jernbane");
            var b = new Bygning(k, null) { bygningsnummer = nr, adresse = adr };
            // The flag is held true while the parts are built and cleared before the single change
            // notification at the end.
            b._isUpdating = true;
            foreach (Kilde kld in new[] { veg, jb })
            {
                var fp = new Fasadepunkt(b, G(), kld) { fasaderetning = GeoUtils.enHimmelretning.Nord };
                foreach (Situasjon s in new[] { basis, t1 })
                {
                    var u = new Utesituasjon(fp, G(), s);
                    // Outdoors, road is basisLeq+30 for Lden and basisLeq+27 for Leq in both
                    // situations, for example 64.64 and 61.64 for building 1001. Rail is 50 and
                    // 47.
                    Nivå(u.utestøy, "Lden", kld == veg ? basisLeq + 30 : 50);
                    Nivå(u.utestøy, "Leq", kld == veg ? basisLeq + 27 : 47);
                    fp.utesituasjoner.Add(u);
                }
                b.fasadepunkt.Add(fp);
            }
            for (int e = 1; e <= enheter; e++)
            {
                // Unit numbers come out as H0101, H0102 and so on.
                var be = new Bruksenhet(b, G()) { bruksenhetsnummer = "H010" + e, eierNavn = "Eier " + nr, brukskategori = enBrukskategori.Bolig };
                // The first unit has 2 persons. Each later unit has 2.5 persons and represents 3
                // units.
                be.antallPersoner = e == 1 ? 2 : 2.5;
                be.representerer = e > 1;
                be.representererAnt = e > 1 ? 3 : 0;
                b.bruksenheter.Add(be);
                foreach (string romnavn in new[] { "Stue", "Soverom" })
                {
                    var rom = new Rom(be, G(), romnavn) { volum = 40, etterklangstid = 0.5 };
                    be.rom.Add(rom);
                    foreach (Situasjon s in new[] { basis, t1 })
                    {
                        var rs = new Romsituasjon(rom, G(), s) { beskrivelse = romnavn + " " + s.navn };
                        rom.romsituasjoner.Add(rs);
                        foreach (Kilde kld in new[] { veg, jb })
                        {
                            var si = new StøyInne(rs, G(), kld);
                            rs.innestøy.Add(si);
                            // For building 1001, the Basis Stue has road 34.64, the Soverom 31.64
                            // and rail 20. In Tiltak 1 the Stue has 28.46 and the Soverom 25.46.
                            Nivå(si.innestøy, "Leq", kld == jb ? 20 : (s == basis ? basisLeq : tiltakLeq) - (romnavn == "Stue" ? 0 : 3));
                        }
                        // The room situation's sums are computed only after both sources' indoor
                        // levels are in place.
                        rs.DoInSumCalc();
                    }
                }
            }
            // There is one measure, in Tiltak 1 only: a "Vindu" measure type costing 25000 under
            // the post "Vinduer".
            var tt = new Tiltak(b, G(), t1) { beskrivelse = "Nye vinduer " + nr };
            tt.tiltaksliste.Add(new Tiltakstype(tt, G(), k.lovligeTiltak.FinnParameter("Vindu")));
            tt.kostnader.Add(new Situasjonskostnad(tt, G(), 25000, "Vinduer"));
            b.tiltak.Add(tt);
            b._isUpdating = false;
            // A changed measure list makes the summaries, as an edit in the program does.
            b.CallNotifyPropChanged("tiltak");
            return b;
        }

        /// <summary>
        /// Opens a report from the building table's report menu, on the building in row bygg, with
        /// OK pressed on the parameter dialog; gives the text the viewer shows (null when the form
        /// closed itself).
        /// </summary>
        string Åpne(string rapport, string sit = "Basis", int bygg = 0)
        {
            // The table is opened for the given situation and the road source; it is closed in the
            // finally block.
            frmByggTabell tab = im.GUI.InitByggTabell(im, k.FinnSituasjon(sit), k.FinnKilde("Veg"));
            try
            {
                // The shown table gets a pass of the message loop before its row is chosen.
                Application.DoEvents();
                tab.bindingSource.Position = bygg;
                // Searches the drop-down items of all tool strips for the one whose Tag is the
                // report name. Single throws if there is none, or more than one.
                ToolStripItem valg = tab.Controls.OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripDropDownItem>())
                    .SelectMany(d => d.DropDownItems.Cast<ToolStripItem>()).Single(i => (i.Tag as string) == rapport);
                // An enabled item is clicked with OK answered for it; the disabled one is opened
                // below through the same dialog and InitRapport.
                if (valg.Enabled)
                    MedOK(valg.PerformClick);
                else
                {
                    // G_PROG-vedlegg is hidden in the table's menu: opened as the menu opens the others.
                    using (var p = new frmRappParam(rapport, im.bygninger[bygg], tab.currSituasjon, tab.currKilde, k.kilder, k.situasjoner, im.signal.InModKonfig.oppsett))
                        im.GUI.InitRapport(rapport, bygg, p.GetData());
                }
                // The viewer is found among the open forms. It is null when the form closed
                // itself, as the missing-definition test expects.
                frmRapport f = Application.OpenForms.OfType<frmRapport>().SingleOrDefault();
                if (f == null)
                    return null;
                using (f)
                {
                    // Three reports must also set a left page margin of 60, in the hundredths of
                    // an inch PageSettings uses.
                    string tekst = Vist(f.reportViewer1);
                    if (tekst != null && new[] { "Huseierrapport", "GPROGVedlegg", "Tiltaksrapport" }.Contains(rapport))
                        Assert.Equal(60, f.reportViewer1.GetPageSettings().Margins.Left);
                    f.Close();
                    return tekst;
                }
            }
            finally
            {
                // The table is closed and disposed even when an assertion fails.
                tab.Close();
                tab.Dispose();
            }
        }

        /// <summary>Runs the action with OK pressed on the report parameter dialog it shows.</summary>
        static void MedOK(Action handling)
        {
            // Application.Idle fires from the modal dialog's own message loop too, so this clicks
            // the accept button of the first open frmRappParam while handling waits on it.
            EventHandler ok = (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f is frmRappParam) { ((Button)f.AcceptButton).PerformClick(); break; }
            };
            Application.Idle += ok;
            // The handler is removed afterwards, so later dialogs are not clicked.
            try { handling(); } finally { Application.Idle -= ok; }
        }

        static string Vist(Control c)
        {
            // Searches depth first and returns the first TextBox's text, or null if the tree holds
            // none.
            if (c is TextBox) return c.Text;
            foreach (Control x in c.Controls)
            {
                string t = Vist(x);
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>
        /// Carriage returns are dropped, so "\r\n" and "\n" line endings split alike.
        /// </summary>
        static string[] Linjer(string tekst) => tekst.Replace("\r", "").Split('\n');

        /// <summary>A parameter's value in the report's parameter table.</summary>
        static string Par(string tekst, string navn)
        {
            // Parameter lines are indented two spaces, with the name either alone or followed by a
            // space. For example, "  kilde2navn Jernbane" gives "Jernbane". First throws if the
            // name is missing.
            string l = Linjer(tekst).First(x => x == "  " + navn || x.StartsWith("  " + navn + " "));
            return l.Substring(navn.Length + 2).Trim();
        }

        /// <summary>The rows of a table in the report ("Datakilde X", "Underrapport Y, datakilde X"), by column.</summary>
        static List<Dictionary<string, string>> Tabell(string tekst, string del)
        {
            string[] l = Linjer(tekst);
            // The table's title line starts with del followed by " (". The column heads follow on
            // the next line, and rows begin two lines after that.
            int i = Array.FindIndex(l, x => x.StartsWith(del + " ("));
            Assert.True(i >= 0, "'" + del + "' mangler i rapporten:\n" + tekst);
            string hode = l[i + 1];
            var start = new List<int>();
            // A column starts wherever a non-space follows two spaces. For example, "  id  navn"
            // gives starts 2 and 6, so heads are expected indented at least two spaces.
            for (int c = 2; c < hode.Length; c++)
                if (hode[c] != ' ' && hode[c - 1] == ' ' && hode[c - 2] == ' ') start.Add(c);
            var rader = new List<Dictionary<string, string>>();
            // Rows are read until the first empty line.
            foreach (string r in l.Skip(i + 3).TakeWhile(x => x.Length > 0))
            {
                var rad = new Dictionary<string, string>();
                for (int c = 0; c < start.Count; c++)
                {
                    // Each cell runs to the next column start; the last column runs to the end of
                    // the line.
                    int s = start[c], e = c + 1 < start.Count ? start[c + 1] : int.MaxValue;
                    string navn = hode.Substring(s, Math.Min(e, hode.Length) - s).Trim();
                    // Rows shorter than a column's start give "" for it.
                    rad[navn] = s >= r.Length ? "" : r.Substring(s, Math.Min(e, r.Length) - s).Trim();
                }
                rader.Add(rad);
            }
            return rader;
        }

        /// <summary>
        /// Uses default ToString, so the expected values follow the current culture.
        /// </summary>
        static string F(double d) => d.ToString();

        [Fact]
        public void DetaljerLannerioShowsTheUnitsRoomsInTheSituationAfter()
        {
            // Opened in Basis; the dialog's remembered situation after supplies Tiltak 1.
            string t = Åpne("detaljer_Lannerio");
            Assert.Equal("Basis", Par(t, "preSituasjonsnavn"));
            Assert.Equal("Tiltak 1", Par(t, "postSituasjonsnavn"));
            Assert.Equal("Jernbane", Par(t, "kilde2navn"));
            Assert.Contains("EIER=Eier 1001", Tabell(t, "Datakilde Innemodul_bruksenheter").Single()["rappar"]);
            // One row per room and source, all for the situation after, with both situations' sums.
            var støy = Tabell(t, "Datakilde Innemodul_StøyInne");
            Assert.Equal(4, støy.Count);
            Assert.All(støy, r => Assert.Contains("SITUASJONSNAVN=Tiltak 1", r["rappar"]));
            // PREINNENIVÅ is the energy sum of road 34.64 and rail 20: 10·log10(2911+100) ≈ 34.8.
            // POSTINNENIVÅ sums 28.46 and 20 to ≈ 29.04, which shows as 29.
            Assert.Contains(støy, r => r["rappar"].Contains("ROMNAVN=Stue;") && r["rappar"].Contains("PREINNENIVÅ=" + F(34.8) + ";")
                                       && r["rappar"].Contains("POSTINNENIVÅ=" + F(29) + ";"));
            Assert.Contains("TILTAKTYPEBESKRIVELSE=Skifte vindu", Tabell(t, "Datakilde Innemodul_tiltaksliste").Single()["rappar"]);
        }

        [Fact]
        public void DetaljrapportFillsTheBuildingAndBothSubreports()
        {
            string t = Åpne("detaljrapport");
            string bygg = Tabell(t, "Datakilde Innemodul_Bygning").Single()["rappar"];
            // 34.64 is building 1001's highest indoor road Leq in Basis; its Soverom has 31.64.
            Assert.Contains("MAXLEQINNE=" + F(34.64) + ";", bygg);
            // The report is opened in Basis, while the building's only measure belongs to Tiltak
            // 1.
            Assert.Contains("HARTILTAK=False;", bygg);
            var kost = Tabell(t, "Underrapport SubDetaljer2_v2, datakilde Innemodul_kostnader").Single();
            Assert.Equal(("Vinduer", F(25000), "SITUASJONSNAVN=Tiltak 1"), (kost["kostnadspost"], kost["beløp"], kost["rappar"]));
            Assert.Contains("TILTAKTYPEBESKRIVELSE=Skifte vindu", Tabell(t, "Underrapport SubDetaljer_v2, datakilde Innemodul_tiltaksliste").Single()["rappar"]);
        }

        [Fact]
        public void ListerapportBygningHasOneRowPerBuildingAndPicksTheVariantBySituation()
        {
            string t = Åpne("listerapport_bygning");
            Assert.Contains("Rapport: listerapport_bygning_basis_v2", t);
            Assert.Equal("Basis", Par(t, "currSituasjonsnavn"));
            // Basis is expected as situation index 0.
            Assert.Equal("0", Par(t, "currSituasjonsInt"));
            var rader = Tabell(t, "Datakilde Innemodul_Bygning");
            Assert.Equal(new[] { "1001", "1002" }, rader.Select(r => r["bygningsnummer"]));
            Assert.Contains("MAXLEQINNE=" + F(34.64) + ";", rader[0]["rappar"]);
            Assert.Contains("MAXLEQINNE=" + F(41.3) + ";", rader[1]["rappar"]);
            // Building 1002 has two units, the second standing for 3; the report counts 5.
            Assert.Contains("ANTALLBRUKSENHETER=5;", rader[1]["rappar"]);
            // No NA45 level is set anywhere: this report shows "-", while the summary report below
            // shows -999.
            Assert.Contains("MAXNA45INNE=-;", rader[0]["rappar"]);

            t = Åpne("listerapport_bygning", "Tiltak 1");
            Assert.Contains("Rapport: listerapport_bygning_tiltak_v2", t);
            Assert.Equal("Tiltak 1", Par(t, "currSituasjonsnavn"));
            rader = Tabell(t, "Datakilde Innemodul_Bygning");
            Assert.Contains("MAXLEQINNE=" + F(28.46) + ";", rader[0]["rappar"]);
            Assert.Contains("TILTAKBESKRIVELSE=Nye vinduer 1002;", rader[1]["rappar"]);
        }

        [Fact]
        public void OppsummeringKeepsTheSummariesOfTheChosenSituationAndSourceAsNumbers()
        {
            string t = Åpne("oppsummeringsrapport");
            var sum = Tabell(t, "Datakilde Innemodul_sammendragK");
            // One row per building with its Basis road maximum: 34.64 and 41.3.
            Assert.Equal(new[] { F(34.64), F(41.3) }, sum.Select(r => r["maxLeqInne"]));
            Assert.Contains("MAXNA45INNE=-999;", Tabell(t, "Datakilde Innemodul_Bygning")[0]["rappar"]);
        }

        [Fact]
        public void NaborapportGivesEachRoomBothSituationsAndTheBuildingItsMeasure()
        {
            string t = Åpne("naborapport");
            Assert.Equal("Tiltak 1", Par(t, "ReportParameterPostSit"));
            var rom = Tabell(t, "Datakilde Rom");
            // The room values are the road Stue levels rounded to one decimal: 28.46 becomes 28.5
            // and 34.64 becomes 34.6.
            Assert.Equal("BESKRIVELSE=Stue Tiltak 1; LPAPOST=" + F(28.5) + "; LPAPRE=" + F(34.6), rom[0]["rappar"]);
            Assert.Equal(2, rom.Count);
            string bygg = Tabell(t, "Datakilde Bygning").Single()["rappar"];
            Assert.Contains("ETTERBESKRIVELSE=Nye vinduer 1001;", bygg);
            Assert.Contains("FASADEENDRING=True;", bygg);
            Assert.Single(Tabell(t, "Datakilde Bruksenheter"));
        }

        [Fact]
        public void NaborapportBruksenhetOnAFreshBuildingShowsTheUnitsRooms()
        {
            // Row 1 is building 1002, whose summaries have not been used by an earlier report in
            // this instance.
            string t = Åpne("naborapport_brenh", bygg: 1);
            Assert.True(t != null, string.Join("; ", im.signal.ErrorQueue.Select(e => e.ErrMsg)));
            string bygg = Tabell(t, "Datakilde Bygning").Single()["rappar"];
            Assert.Contains("EIER=Eier 1002;", bygg);
            Assert.Contains("ETTERBESKRIVELSE=Nye vinduer 1002;", bygg);
            // Building 1002's Soverom is 3 dB below its Stue: 41.3−3 = 38.3 before and 30.6−3 =
            // 27.6 after.
            Assert.Equal("BESKRIVELSE=Soverom Tiltak 1; LPAPOST=" + F(27.6) + "; LPAPRE=" + F(38.3), Tabell(t, "Datakilde Rom")[1]["rappar"]);
        }

        [Fact]
        public void HuseierAndGProgRoundTheRoomTableToOneDecimalAndSetTheMargins()
        {
            foreach (string rapport in new[] { "Huseierrapport", "GPROGVedlegg" })
            {
                string t = Åpne(rapport);
                Assert.True(t != null, string.Join("; ", im.signal.ErrorQueue.Select(e => e.ErrMsg)));
                Assert.Contains(rapport == "GPROGVedlegg" ? "Rapport: G_PROG-vedlegg" : "Rapport: HuseierRapport", t);
                // With no second source chosen, kilde2navn is "-" and the k2 column stays empty,
                // while ktot still sums road and rail: 34.64 with 20 gives 34.8.
                Assert.Equal("-", Par(t, "kilde2navn"));
                Assert.Equal("false", Par(t, "ManuellTrafikkinfo"));
                var stue = Tabell(t, "Datakilde Rominfo")[0];
                Assert.Equal(new[] { "Stue", F(34.6), "", F(34.8), F(28.5), F(29), "Nye vinduer 1001" },
                    new[] { "romnavn", "preleq_k1", "preleq_k2", "preleq_ktot", "postleq_k1", "postleq_ktot", "tiltakbeskrivelse" }.Select(c => stue[c]));
            }
        }

        [Fact]
        public void TiltaksrapportRoundsToWholeNumbersAndCountsTheUnitsWithMeasures()
        {
            string t = Åpne("Tiltaksrapport");
            Assert.True(t != null, string.Join("; ", im.signal.ErrorQueue.Select(e => e.ErrMsg)));
            var stue = Tabell(t, "Datakilde Rominfo")[0];
            // Whole-number rounding: 34.64 and 34.79 both give 35, 28.46 gives 28, and 29.04 gives
            // 29.
            Assert.Equal(new[] { F(35), F(35), F(28), F(29) }, new[] { "preleq_k1", "preleq_ktot", "postleq_k1", "postleq_ktot" }.Select(c => stue[c]));
            var kost = Tabell(t, "Datakilde kostnadsListe").Single();
            // Building 1001 has one unit, and its measure covers it.
            Assert.Equal("antallBruksenheter=1; antallBruksenheterMedTiltak=1", kost["rappar"]);
        }

        [Fact]
        public void MeasureReportsRunWithoutAMeasureAndShowOneMadeOnTheSituasjonsdataTab()
        {
            string[] rapporter = { "detaljer_Lannerio", "Huseierrapport", "Tiltaksrapport" };
            // As fresh from Import ▸ CADNA: Basis and Tiltak 1, but no measure.
            im.bygninger[0].tiltak.Clear();
            foreach (string rapport in rapporter)
            {
                string t = Åpne(rapport);
                Assert.True(t != null, rapport + ": " + string.Join("; ", im.signal.ErrorQueue.Select(e => e.ErrMsg)));
                // Without a measure, each indoor row still appears, with an empty measure
                // description.
                Assert.All(Tabell(t, "Datakilde Innemodul_StøyInne"), r => Assert.Contains("TILTAKBESKRIVELSE=;", r["rappar"]));
            }

            // The measure as the user makes it in Bygning…, tab Situasjonsdata, situation Tiltak 1.
            using (frmByggDetaljer f = im.GUI.InitByggDetaljer(0, im))
            {
                // Finds a control by name anywhere in the form's tree; exactly one must match.
                T K<T>(string navn) where T : Control => (T)f.Controls.Find(navn, true).Single();
                // The form is switched to Tiltak 1 and its fields refreshed before the measure tab
                // is used.
                f.valgtSituasjon = k.situasjoner.IndexOf(k.FinnSituasjon("Tiltak 1"));
                f.OppdaterSituasjon();
                f.OppdaterFelter(clsInMod.UseReducedSpectrum);
                K<TabControl>("tabBygning").SelectedTab = K<TabPage>("tabPageInnendørs");
                K<Button>("tiltak_AddTiltak").PerformClick();
                K<TextBox>("tiltak_SituasjonsBeskrivelseTextBox").Text = "Lydvinduer i stue";
                // Validation pushes the typed description into the new measure before the type is
                // ticked.
                f.ValidateChildren();
                CheckedListBox inne = K<CheckedListBox>("checkedListBox2");
                inne.SetItemChecked(inne.FindStringExact("Skifte vindu"), true);
                K<Button>("btnAdd").PerformClick();
                DataGridView dgv = K<DataGridView>("kostnad_dgv");
                // Each cost cell is edited through its editing control as a user would; BeginEdit
                // needs the cell to be current first.
                foreach (var (kol, verdi) in new[] { ("kostnadspost", "Vinduer stue"), ("beløp", "18000") })
                {
                    dgv.CurrentCell = dgv.Rows[0].Cells[kol];
                    Assert.True(dgv.BeginEdit(true));
                    dgv.EditingControl.Text = verdi;
                    Assert.True(dgv.EndEdit());
                }
                f.Close();
            }
            foreach (string rapport in rapporter)
            {
                string t = Åpne(rapport);
                Assert.All(Tabell(t, "Datakilde Innemodul_StøyInne"), r => Assert.Contains("TILTAKBESKRIVELSE=Lydvinduer i stue;", r["rappar"]));
                Assert.Contains("TILTAKTYPEBESKRIVELSE=Skifte vindu", Tabell(t, "Datakilde Innemodul_tiltaksliste").Single()["rappar"]);
                if (rapport != "detaljer_Lannerio")
                    Assert.All(Tabell(t, "Datakilde Rominfo"), r => Assert.Equal("Lydvinduer i stue", r["tiltakbeskrivelse"]));
                if (rapport == "Tiltaksrapport")
                {
                    var kost = Tabell(t, "Datakilde kostnadsListe").Single();
                    Assert.Equal(("Vinduer stue", F(18000)), (kost["kostnadspost"], kost["beløp"]));
                }
            }
        }

        [Fact]
        public void MakeReportWritesTheBuildingsLevelsInTheTaskFilesFormat()
        {
            // MakeReport is private, so it is called through reflection.
            MethodInfo lag = typeof(clsInMod).GetMethod("MakeReport", BindingFlags.NonPublic | BindingFlags.Instance);
            // As the task file's LISTEBYGG, LISTEENHET and DETALJ reports call it; the parameter
            // dialog is shown in batch mode too.
            MedOK(() =>
            {
                // Each tuple holds a template, a building index (-1 for the list reports, 0 for
                // the detail report) and an output format. The file is named after the template
                // and the format.
                foreach (var (mal, idx, format) in new[] { ("listerapport_bygning", -1, "PDF"), ("listerapport_bruksenhet", -1, "DOC"), ("detaljrapport", 0, "XLS"), ("listerapport_bygning", -1, "PRN") })
                    lag.Invoke(im, new object[] { mal, idx, format, Path.Combine(mappe, mal + "." + format), k.FinnSituasjon("Basis"), k.FinnKilde("Veg") });
            });
            // ISO-8859-1 maps each byte to one character, so the PDF's bytes can be searched as
            // text.
            string pdf = Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(Path.Combine(mappe, "listerapport_bygning.PDF")));
            Assert.StartsWith("%PDF-", pdf);
            Assert.Contains("Rapport: listerapport_bygning_basis_v2", pdf);
            Assert.Contains("MAXLEQINNE=" + F(34.64) + ";", pdf);
            Assert.Contains("MAXLEQINNE=" + F(41.3) + ";", pdf);
            Assert.StartsWith(@"{\rtf1", File.ReadAllText(Path.Combine(mappe, "listerapport_bruksenhet.DOC")));
            string xls = File.ReadAllText(Path.Combine(mappe, "detaljrapport.XLS"));
            // The XLS output is tab-separated text; building 1001's row starts with its number and
            // address.
            Assert.Contains("\r\n1001\tStorgata 5\t", xls);
            Assert.Contains("MAXLEQINNE=" + F(34.64) + ";", xls);
            // The PRN format leaves no file behind.
            Assert.False(File.Exists(Path.Combine(mappe, "listerapport_bygning.PRN")));
        }

        [Fact]
        public void SSBReportHasARowPerUnitWithItsPersonsAndMeasures()
        {
            string fil = Path.Combine(mappe, "ssb.txt");
            clsInMod.LagSSBRapport(im.bygninger, k.FinnSituasjon("Tiltak 1"), k.FinnKilde("Veg"), fil, im.signal);
            string[] l = File.ReadAllLines(fil, Encoding.Default);
            // A leading byte-order mark is trimmed before comparing the first line.
            Assert.Equal("Situasjon    :\tTiltak 1", l[0].TrimStart('\uFEFF'));
            // The column heads are on the fifth line and the rows follow. Every row must have as
            // many fields as there are heads.
            string[] hode = l[4].Split('\t');
            var rader = l.Skip(5).Where(x => x.Length > 0).Select(x => x.Split('\t')).ToList();
            Assert.All(rader, r => Assert.Equal(hode.Length, r.Length));
            string Kol(string[] r, string navn) => r[Array.IndexOf(hode, navn)];
            Assert.Equal(new[] { "1001 H0101", "1002 H0101", "1002 H0102" }, rader.Select(r => Kol(r, "Bygningsnummer") + " " + Kol(r, "BruksenhetNr")));
            // A unit standing for 3 units of 2.5 persons counts 7.5 persons.
            Assert.Equal(new[] { 2.0, 2.0, 7.5 }.Select(p => p.ToString("N2")), rader.Select(r => Kol(r, "AntallPersoner")));
            // Each unit, including the one standing for three, shows one window change, no
            // ventilation change and the building's 25000 total.
            Assert.All(rader, r => Assert.Equal(("1", "0", (25000.0).ToString("N0")), (Kol(r, "SkifteVindu"), Kol(r, "SkifteVentil"), Kol(r, "SumKostnad"))));
            // 28.46 in the Tiltak 1 Stue, rounded to one decimal, is building 1001's highest
            // indoor level.
            Assert.Equal(F(28.5), Kol(rader[0], "InneHøyLeq"));
        }

        [Fact]
        public void MissingReportDefinitionIsReportedAndTheFormClosesOnLoad()
        {
            // The definition file is moved aside and restored in the finally block, even when the
            // assertion fails.
            string def = Path.Combine(Application.StartupPath, "Rapportdefinisjonsfiler", "Naborapport.rdlc");
            File.Move(def, def + ".borte");
            try
            {
                Assert.Null(Åpne("naborapport"));
            }
            finally
            {
                File.Move(def + ".borte", def);
            }
            // Exactly one error must come from the "frmRapport" module, naming the missing file.
            typError feil = im.signal.ErrorQueue.Single(e => e.Modul == "frmRapport");
            Assert.StartsWith("Feil ved generering av rapport: ", feil.ErrMsg);
            Assert.Contains("Naborapport.rdlc", feil.ErrMsg);
        }
    }
}
