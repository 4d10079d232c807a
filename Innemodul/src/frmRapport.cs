/*
 * Builds and shows a ReportViewer report for noise data on buildings, one building or use unit, or
 * a whole list, depending on the requested report name. The constructor picks a report definition
 * for that name and checks the situations and sources named in the parameter dictionary against
 * the configuration and the building. It then fills the per-object 'rappar' hashtables through the
 * FillRappar overloads, builds lists and DataTables as data sources, and sets report parameters.
 * Any exception there sets the error flag and goes to the shared error queue, and the Load handler
 * then closes the form instead of rendering. The detaljrapport subreports read the tiltakListe and
 * kostnadsListe fields later, through the SubreportProcessing handler, so those fields must stay
 * filled after the constructor returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.ComponentModel;
using CommonUtils;
using Microsoft.Reporting.WinForms;
using System.Data;
using System.IO;
using GeoUtils;
using System.Linq;

namespace Innemodul
{
    /// <summary>
    /// Rapport-skjemaet viser en rapport basert på en rapportfil
    /// og et sett data
    /// </summary>
    public class frmRapport : Form
    {
        /// <summary>
        /// Replaced by the constructor's building list. List reports bind this whole list, while
        /// single-building reports only index into it with the building index.
        /// </summary>
        private SBindingList<Bygning> bygninger = new SBindingList<Bygning>();
        /// <summary>
        /// Holds the report name passed by the caller, not a file path. The constructor's switch
        /// maps known names to .rdlc files under Rapportdefinisjonsfiler. A name that matches no
        /// case loads no definition and adds no data sources.
        /// </summary>
        private String reportDefinitionFile;
        /// <summary>
        /// Taken from the signal's configuration at construction. Only the detaljer_Lannerio case
        /// looks up situations and sources through this field; the other cases reach the same
        /// configuration through InModSignal.InModKonfig.konfig.
        /// </summary>
        private Konfigurasjon konfig;
        /// <summary>
        /// Set by the constructor's catch block. frmRapport_Load reads it to close the form instead
        /// of refreshing a report that failed to build.
        /// </summary>
        private bool error = false;
        /// <summary>
        /// Shared list of per-source summaries. It is cleared and refilled by the detaljrapport and
        /// oppsummeringsrapport cases, and then bound as the Innemodul_sammendragK dataset.
        /// </summary>
        private SBindingList<SammendragK> sammendragK = new SBindingList<SammendragK>();
        /// <summary>
        /// Measure types gathered by the detaljrapport case. The list is kept as a field because
        /// LocalReport_SubreportProcessing hands it to the subreports when they are processed,
        /// after the constructor has finished.
        /// </summary>
        private SBindingList<Tiltakstype> tiltakListe = new SBindingList<Tiltakstype>();
        /// <summary>
        /// Measures of the chosen building, refilled by the detaljrapport case and bound as the
        /// Innemodul_tiltak dataset.
        /// </summary>
        private SBindingList<Tiltak> tiltak = new SBindingList<Tiltak>();
        /// <summary>
        /// Cost entries from every measure of the building in the detaljrapport case. Like
        /// tiltakListe, it is read again by the subreport handler during rendering.
        /// </summary>
        private SBindingList<Situasjonskostnad> kostnadsListe = new SBindingList<Situasjonskostnad>();
        /// <summary>
        /// Building elements of the chosen building, refilled by the detaljrapport case and bound
        /// as Innemodul_Bygningselement.
        /// </summary>
        private SBindingList<Bygningselement> bygningselementListe = new SBindingList<Bygningselement>();
        /// <summary>
        /// Supplies the configuration, the error queue and the help path. It is set inside the try
        /// block, so the catch block and later handlers depend on that assignment having run.
        /// </summary>
        clsSignal InModSignal;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The viewer that every case loads a definition into and adds data sources and parameters
        /// to. Its RenderingComplete event switches it to print layout.
        /// </summary>
        public ReportViewer reportViewer1;
        /// <summary>
        /// Only carries HelpNamespace ("Rapporter.htm"), which TSHjelp_Click appends to the
        /// configured help folder.
        /// </summary>
        private HelpProvider helpRapp;
        /// <summary>
        /// A hidden menu strip whose only job is to host the F1 menu item added in the constructor.
        /// </summary>
        private MenuStrip dummyMenu;

        /// <summary>
        /// Builds the report for repFil from the buildings in bygg. byggidx selects the building
        /// for single-building reports, and pars carries string parameters such as presit, postsit,
        /// kld1, optional kld2, breindex, logo1, logo2, Nordpil, grafikk_N and user fields. A
        /// missing key, an unknown name or a bad index throws inside the try block. The catch block
        /// records it, and the form then closes itself on Load.
        /// </summary>
        public frmRapport(string repFil, SBindingList<Bygning> bygg, int byggidx, Dictionary<string, string> pars, clsSignal signal)
        {
            //
            // Windows Form Designer support
            //
            InitializeComponent();
            // The help item has zero size, so nothing shows. Its only role is to carry the F1
            // shortcut key that calls TSHjelp_Click.
            var tsmiHjelp = new System.Windows.Forms.ToolStripMenuItem();
            tsmiHjelp.Size = new System.Drawing.Size(0, 0);
            tsmiHjelp.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.F1));
            tsmiHjelp.Click += TSHjelp_Click;
            dummyMenu.Items.Add(tsmiHjelp);
            // i is the chosen building's index in bygninger, and r is the chosen use unit's index
            // in that building's bruksenheter.
            int i, r;
            // Starts false and is set true when any examined building's edit date differs from its
            // original database or file date. It is passed to the report as the "advarsel"
            // parameter.
            bool bDatoEndret = false;
            // The whole build runs inside this try. A KeyNotFoundException from a missing pars
            // key, a lookup failure, an index error or an I/O error while loading a definition all
            // end in the catch block below.
            try
            {
                InModSignal = signal;
                this.konfig = signal.InModKonfig.konfig;
                this.reportDefinitionFile = repFil;
                this.bygninger = bygg;
                i = byggidx;
                // Without a "breindex" key r becomes -1. The cases that read bruksenheter[r]
                // (detaljer_Lannerio, naborapport_brenh, GPROGVedlegg, Huseierrapport and
                // Tiltaksrapport) therefore need that key.
                r = pars.ContainsKey("breindex") ? Convert.ToInt32(pars["breindex"]) : -1;

                Text = "Rapport";
                // The fixed size set here comes after InitializeComponent, so it overrides the
                // designer's client size.
                Size = new System.Drawing.Size(850, 700);

                reportViewer1.ShowPrintButton = true;
                reportViewer1.RenderingComplete += new RenderingCompleteEventHandler(reportViewer1_RenderingComplete);
                // Reset comes before any LoadReportDefinition call, so the viewer starts from an
                // empty local report before the chosen case configures it.
                reportViewer1.Reset();
                // Lets the report show images from file paths, such as the logo and north-arrow
                // parameters that some cases pass. It is set after Reset so that it applies to the
                // report the cases load.
                reportViewer1.LocalReport.EnableExternalImages = true;
                // Bestemme rapporttype og filler dataene

                switch (reportDefinitionFile)
                {
                    // Single use unit report: it needs the building at i, the unit at r, two
                    // situations and two sources.
                    case "detaljer_Lannerio":
                        reportViewer1.LocalReport.LoadReportDefinition(new StreamReader(Application.StartupPath + @"\Rapportdefinisjonsfiler\detaljer_Lannerio.rdlc"));

                        // DateTime.MaxValue marks a date that was never set, so only a real
                        // original database date is compared with the edit date.
                        if (bygninger[i].originalDBDato < DateTime.MaxValue)
                        {
                            // A nonzero result from the fuzzy compare (tolerance argument 15)
                            // means endretDen and the original date count as different, which
                            // turns on the change warning.
                            bool datoEndret = CU.FuzzyDateTimeCompare(bygninger[i].endretDen, bygninger[i].originalDBDato, 15) != 0;
                            if (datoEndret) bDatoEndret = true;
                        }
                        if (bygninger[i].originalFILDato < DateTime.MaxValue)
                        {
                            bool datoEndret = CU.FuzzyDateTimeCompare(bygninger[i].endretDen, bygninger[i].originalFILDato, 15) != 0;
                            if (datoEndret) bDatoEndret = true;
                        }

                        // presit, postsit and kld1 are read with the indexer and throw
                        // KeyNotFoundException if they are absent. kld2 gets an explicit check
                        // instead, so its error message names the missing second source.
                        String prest = pars["presit"];
                        String postst = pars["postsit"];
                        String kld1 = pars["kld1"];
                        String kld2;
                        if (!pars.ContainsKey("kld2")) throw new Exception("Kilde 2 er ikke oppgitt");
                        kld2 = pars["kld2"];

                        // Each name is resolved through the configuration, and a null result means
                        // that name is not configured. The thrown messages carry the unresolved
                        // name into the error queue.
                        Situasjon currPresit = konfig.FinnSituasjon(prest);
                        if (currPresit == null) throw new Exception("Situasjon '" + prest + "' finnes ikke");
                        Situasjon currPostsit = konfig.FinnSituasjon(postst);
                        if (currPostsit == null) throw new Exception("Situasjon '" + postst + "' finnes ikke");
                        Kilde currKld1 = konfig.FinnKilde(kld1);
                        if (currKld1 == null) throw new Exception("Kilde '" + kld1 + "' finnes ikke");
                        Kilde currKld2 = konfig.FinnKilde(kld2);
                        if (currKld2 == null) throw new Exception("Kilde '" + kld2 + "' finnes ikke");

                        // The report reads room data for both situations and both sources, so the
                        // building must use all four. Otherwise the constructor aborts before
                        // binding anything.
                        if (!bygninger[i].SituasjonerIBruk().Contains(currPresit) ||
                            !bygninger[i].SituasjonerIBruk().Contains(currPostsit))
                            throw new Exception("Bygningen inneholder ikke begge situasjonene ('" + prest + "', '" + postst + "')");
                        if (!bygninger[i].KilderIBruk().Contains(currKld1) ||
                            !bygninger[i].KilderIBruk().Contains(currKld2))
                            throw new Exception("Bygningen inneholder ikke begge kildene ('" + kld1 + "', '" + kld2 + "')");

                        // Fills the rappar tables of the unit, its rooms and its post-situation
                        // noise entries before those objects are bound as data sources, so the
                        // report finds the fields when it renders.
                        FillRappar(reportDefinitionFile, currPresit, currPostsit, currKld1, currKld2, bygninger[i].bruksenheter[r], pars);

                        // The report dataset takes a list, so the one unit is wrapped in a
                        // single-element list.
                        SBindingList<Bruksenhet> datasourceBruksenhet = new SBindingList<Bruksenhet>();
                        datasourceBruksenhet.Add(bygninger[i].bruksenheter[r]);

                        // Collects the indoor noise entries of every room in the unit, but only
                        // for the post situation. The pre situation reaches the report only
                        // through rappar values.
                        SBindingList<StøyInne> datasourcestøy = new SBindingList<StøyInne>();
                        foreach (Rom rom in bygninger[i].bruksenheter[r].rom)
                            foreach (StøyInne d in rom.GetRomSit(currPostsit).innestøy)
                                datasourcestøy.Add(d);

                        // Only measure types whose measure belongs to the post situation are
                        // listed. Measures for other situations of the building are left out.
                        SBindingList<Tiltakstype> datasourcettliste = new SBindingList<Tiltakstype>();
                        foreach (Tiltak t in bygninger[i].tiltak)
                            if (t.situasjon == currPostsit)
                                foreach (Tiltakstype tl in t.tiltaksliste)
                                    datasourcettliste.Add(tl);

                        // The dataset names passed here must match the dataset names inside the
                        // loaded .rdlc, or the report cannot bind them.
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_bruksenheter", datasourceBruksenhet));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_StøyInne", datasourcestøy));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_tiltaksliste", datasourcettliste));

                        //Setting report-parametre:

                        List<ReportParameter> rps = new List<ReportParameter>();
                        // bool.ToString gives "True" or "False", which is what the report receives
                        // as the advarsel parameter.
                        rps.Add(new ReportParameter("advarsel", bDatoEndret.ToString()));
                        // The frequency warning text is passed only when the reduced spectrum
                        // setting is on; otherwise the parameter is an empty string.
                        rps.Add(new ReportParameter("frekadvarsel", clsInMod.UseReducedSpectrum ? clsInMod.ReducedSpecTextReports : ""));
                        rps.Add(new ReportParameter("preSituasjonsnavn", currPresit.navn));
                        rps.Add(new ReportParameter("postSituasjonsnavn", currPostsit.navn));
                        rps.Add(new ReportParameter("kilde1navn", currKld1.navn));
                        rps.Add(new ReportParameter("kilde2navn", currKld2.navn));

                        reportViewer1.LocalReport.SetParameters(rps);

                        break;

                    // Detailed building report. The main definition is loaded together with two
                    // subreport definitions, registered under the names the main report uses to
                    // reference them.
                    case "detaljrapport":
                        reportViewer1.LocalReport.LoadReportDefinition(new StreamReader(Application.StartupPath + @"\Rapportdefinisjonsfiler\detaljrapport_v2.rdlc"));
                        reportViewer1.LocalReport.LoadSubreportDefinition("SubDetaljer_v2", new StreamReader(Application.StartupPath + @"\Rapportdefinisjonsfiler\SubDetaljer_v2.rdlc"));
                        reportViewer1.LocalReport.LoadSubreportDefinition("SubDetaljer2_v2", new StreamReader(Application.StartupPath + @"\Rapportdefinisjonsfiler\SubDetaljer2_v2.rdlc"));
                        // The same edit-date check as above, applied to the chosen building only.
                        if (bygninger[i].originalDBDato < DateTime.MaxValue)
                        {
                            bool datoEndret = CU.FuzzyDateTimeCompare(bygninger[i].endretDen, bygninger[i].originalDBDato, 15) != 0;
                            if (datoEndret) bDatoEndret = true;
                        }
                        if (bygninger[i].originalFILDato < DateTime.MaxValue)
                        {
                            bool datoEndret = CU.FuzzyDateTimeCompare(bygninger[i].endretDen, bygninger[i].originalFILDato, 15) != 0;
                            if (datoEndret) bDatoEndret = true;
                        }
                        // psit and kld are declared in this case and reused by the later list
                        // cases, because all switch sections share one scope.
                        String psit = pars["presit"];
                        String kld = pars["kld1"];

                        Situasjon currPsit = InModSignal.InModKonfig.konfig.FinnSituasjon(psit);
                        if (currPsit == null) throw new Exception("Situasjon '" + psit + "' finnes ikke");
                        Kilde currKld = InModSignal.InModKonfig.konfig.FinnKilde(kld);
                        if (currKld == null) throw new Exception("Kilde '" + kld + "' finnes ikke");

                        // Fills the building's rappar without BeholdTall, so missing maximum
                        // levels appear as "-" strings.
                        FillRappar(currPsit, currKld, bygninger[i], false);
                        // Every summary and every measure of the building gets its own rappar
                        // fields, whatever its situation. The filtering by the chosen situation
                        // and source happens only in the building-level call above.
                        foreach (Sammendrag s in bygninger[i].sammendrag)
                            FillRappar(s, pars);

                        foreach (Tiltak t in bygninger[i].tiltak)
                            FillRappar(t);

                        // The field lists are cleared before refilling so they hold only this
                        // building's rows. They stay alive for the subreport handler.
                        sammendragK.Clear();
                        foreach (Sammendrag s in bygninger[i].sammendrag)
                            foreach (SammendragK sk in s.sammendragK)
                                sammendragK.Add(sk);

                        tiltak.Clear();
                        tiltakListe.Clear();
                        kostnadsListe.Clear();

                        // Unlike the use unit reports, every measure of the building is taken
                        // here, with its types and costs, and not only the post-situation one.
                        foreach (Tiltak t in bygninger[i].tiltak)
                        {
                            tiltak.Add(t);
                            foreach (Tiltakstype tt in t.tiltaksliste)
                                tiltakListe.Add(tt);
                            foreach (Situasjonskostnad sk in t.kostnader)
                                kostnadsListe.Add(sk);
                        }

                        bygningselementListe.Clear();
                        foreach (Bygningselement be in bygninger[i].bygningselement)
                            bygningselementListe.Add(be);

                        // The building is wrapped in a one-element list, because the
                        // Innemodul_Bygning dataset is bound as a list.
                        SBindingList<Bygning> byggdata = new SBindingList<Bygning>();
                        byggdata.Add(bygninger[i]);

                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_Bygning", byggdata));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_sammendragK", sammendragK));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_tiltaksliste", tiltakListe));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_Bygningselement", bygningselementListe));
                        // The last of the five main datasets. The subreports get their two
                        // datasets separately, through LocalReport_SubreportProcessing, which is
                        // subscribed next.
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_tiltak", tiltak));

                        // Behandl undersituasjoner og subdatasett:
                        reportViewer1.LocalReport.SubreportProcessing +=
                            new SubreportProcessingEventHandler(LocalReport_SubreportProcessing);

                        // Only the warning parameters are set for this report; situation and
                        // source names travel in the rappar tables instead.
                        List<ReportParameter> prps = new List<ReportParameter>();
                        prps.Add(new ReportParameter("advarsel", bDatoEndret.ToString()));
                        prps.Add(new ReportParameter("frekadvarsel", clsInMod.UseReducedSpectrum ? clsInMod.ReducedSpecTextReports : ""));

                        reportViewer1.LocalReport.SetParameters(prps);
                        break;

                    // List report over all buildings for one situation and one source. The
                    // definition depends on whether the situation is named "Basis".
                    case "listerapport_bygning":
                        psit = pars["presit"];
                        kld = pars["kld1"];

                        Situasjon currPreSit = InModSignal.InModKonfig.konfig.FinnSituasjon(psit);
                        if (currPreSit == null) throw new Exception("Situasjon '" + psit + "' finnes ikke");
                        Kilde currKilde = InModSignal.InModKonfig.konfig.FinnKilde(kld);
                        if (currKilde == null) throw new Exception("Kilde '" + kld + "' finnes ikke");

                        // A situation named exactly "Basis" selects the basis layout; any other
                        // situation name selects the measures layout.
                        if (currPreSit.navn == "Basis")
                            reportViewer1.LocalReport.LoadReportDefinition(new StreamReader(Application.StartupPath + @"/Rapportdefinisjonsfiler/listerapport_bygning_basis_v2.rdlc"));
                        else
                            reportViewer1.LocalReport.LoadReportDefinition(new StreamReader(Application.StartupPath + @"/Rapportdefinisjonsfiler/listerapport_bygning_tiltak_v2.rdlc"));
                        // The change warning turns on if any building in the list was edited after
                        // it was loaded. Every building also gets its rappar filled for the chosen
                        // situation and source.
                        foreach (Bygning b in bygninger)
                        {
                            if (b.originalDBDato < DateTime.MaxValue)
                            {
                                bool datoEndret = CU.FuzzyDateTimeCompare(b.endretDen, b.originalDBDato, 15) != 0;
                                if (datoEndret) bDatoEndret = true;
                            }
                            if (b.originalFILDato < DateTime.MaxValue)
                            {
                                bool datoEndret = CU.FuzzyDateTimeCompare(b.endretDen, b.originalFILDato, 15) != 0;
                                if (datoEndret) bDatoEndret = true;
                            }
                            FillRappar(currPreSit, currKilde, b);
                        }

                        // The whole building list is bound, so each building's rappar must already
                        // be filled by the loop above.
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_Bygning", bygninger));

                        List<ReportParameter> rt = new List<ReportParameter>();
                        rt.Add(new ReportParameter("currSituasjonsnavn", currPreSit.navn));
                        rt.Add(new ReportParameter("currKildenavn", currKilde.navn));
                        rt.Add(new ReportParameter("advarsel", bDatoEndret.ToString()));
                        rt.Add(new ReportParameter("frekadvarsel", clsInMod.UseReducedSpectrum ? clsInMod.ReducedSpecTextReports : ""));
                        // AddUserPar reads fylke, kommune, veg and filter from pars, so all four
                        // keys must be present.
                        AddUserPar(rt, "fylke", pars);
                        AddUserPar(rt, "kommune", pars);
                        AddUserPar(rt, "veg", pars);
                        AddUserPar(rt, "filter", pars);
                        // Situation and source ids are passed as strings in addition to their
                        // names.
                        rt.Add(new ReportParameter("currSituasjonsInt", currPreSit.id.ToString()));
                        rt.Add(new ReportParameter("currKildeInt", currKilde.id.ToString()));

                        reportViewer1.LocalReport.SetParameters(rt);
                        break;

                    // List report over use units. It follows the building list report, but always
                    // loads the same definition and passes no id parameters.
                    case "listerapport_bruksenhet":
                        reportViewer1.LocalReport.LoadReportDefinition(new StreamReader(Application.StartupPath + @"/Rapportdefinisjonsfiler/listerapport_bruksenhet_v2.rdlc"));

                        psit = pars["presit"];
                        kld = pars["kld1"];
                        Situasjon currPresit3 = InModSignal.InModKonfig.konfig.FinnSituasjon(psit);
                        if (currPresit3 == null) throw new Exception("Situasjon '" + psit + "' finnes ikke");
                        Kilde currKld3 = InModSignal.InModKonfig.konfig.FinnKilde(kld);
                        if (currKld3 == null) throw new Exception("Kilde '" + kld + "' finnes ikke");

                        // Same per-building date check and rappar fill as the building list
                        // report.
                        foreach (Bygning b in bygninger)
                        {
                            if (b.originalDBDato < DateTime.MaxValue)
                            {
                                bool datoEndret = CU.FuzzyDateTimeCompare(b.endretDen, b.originalDBDato, 15) != 0;
                                if (datoEndret) bDatoEndret = true;
                            }
                            if (b.originalFILDato < DateTime.MaxValue)
                            {
                                bool datoEndret = CU.FuzzyDateTimeCompare(b.endretDen, b.originalFILDato, 15) != 0;
                                if (datoEndret) bDatoEndret = true;
                            }
                            FillRappar(currPresit3, currKld3, b);
                        }

                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_Bygning", bygninger));

                        List<ReportParameter> lt = new List<ReportParameter>();
                        lt.Add(new ReportParameter("currSituasjonsnavn", currPresit3.navn));
                        lt.Add(new ReportParameter("currKildenavn", currKld3.navn));
                        lt.Add(new ReportParameter("advarsel", bDatoEndret.ToString()));
                        lt.Add(new ReportParameter("frekadvarsel", clsInMod.UseReducedSpectrum ? clsInMod.ReducedSpecTextReports : ""));
                        AddUserPar(lt, "fylke", pars);
                        AddUserPar(lt, "kommune", pars);
                        AddUserPar(lt, "veg", pars);
                        AddUserPar(lt, "filter", pars);

                        reportViewer1.LocalReport.SetParameters(lt);
                        break;

                    // Summary report over all buildings for one situation and one source.
                    case "oppsummeringsrapport":
                        reportViewer1.LocalReport.LoadReportDefinition(new StreamReader(Application.StartupPath + @"/Rapportdefinisjonsfiler/oppsummeringsrapport_v2.rdlc"));

                        psit = pars["presit"];
                        kld = pars["kld1"];
                        Situasjon currPresit4 = InModSignal.InModKonfig.konfig.FinnSituasjon(psit);
                        if (currPresit4 == null) throw new Exception("Situasjon '" + psit + "' finnes ikke");
                        Kilde currKld4 = InModSignal.InModKonfig.konfig.FinnKilde(kld);
                        if (currKld4 == null) throw new Exception("Kilde '" + kld + "' finnes ikke");

                        foreach (Bygning b in bygninger)
                        {
                            if (b.originalDBDato < DateTime.MaxValue)
                            {
                                bool datoEndret = CU.FuzzyDateTimeCompare(b.endretDen, b.originalDBDato, 15) != 0;
                                if (datoEndret) bDatoEndret = true;
                            }
                            if (b.originalFILDato < DateTime.MaxValue)
                            {
                                bool datoEndret = CU.FuzzyDateTimeCompare(b.endretDen, b.originalFILDato, 15) != 0;
                                if (datoEndret) bDatoEndret = true;
                            }
                            // BeholdTall is true here, so the maximum levels stay as raw numbers,
                            // including values of -998 and below, instead of being turned into "-"
                            // strings.
                            FillRappar(currPresit4, currKld4, b, true);
                        }

                        // Picks summaries by comparing situation and source names, not object
                        // references. For example, with situation "Basis" and source "Veg1", only
                        // SammendragK rows under a "Basis" summary whose source is named "Veg1"
                        // are added.
                        sammendragK.Clear();
                        foreach (Bygning b in bygninger)
                            foreach (Sammendrag s in b.sammendrag)
                                if (s.situasjon.navn == currPresit4.navn)
                                    foreach (SammendragK sk in s.sammendragK)
                                        if (sk.kilde.navn == currKld4.navn)
                                            sammendragK.Add(sk);

                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_sammendragK", sammendragK));

                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_Bygning", bygninger));

                        List<ReportParameter> lq = new List<ReportParameter>();
                        lq.Add(new ReportParameter("currSituasjonsnavn", currPresit4.navn));
                        lq.Add(new ReportParameter("currKildenavn", currKld4.navn));
                        lq.Add(new ReportParameter("advarsel", bDatoEndret.ToString()));
                        lq.Add(new ReportParameter("frekadvarsel", clsInMod.UseReducedSpectrum ? clsInMod.ReducedSpecTextReports : ""));
                        AddUserPar(lq, "fylke", pars);
                        AddUserPar(lq, "kommune", pars);
                        AddUserPar(lq, "veg", pars);
                        // This report also needs fraMeter, tilMeter, årGrunnlag and årTrafikktall
                        // in pars, besides the four keys the list reports need.
                        AddUserPar(lq, "fraMeter", pars);
                        AddUserPar(lq, "tilMeter", pars);
                        AddUserPar(lq, "filter", pars);
                        AddUserPar(lq, "årGrunnlag", pars);
                        AddUserPar(lq, "årTrafikktall", pars);

                        reportViewer1.LocalReport.SetParameters(lq);
                        break;

                    // Neighbour report for the building at i, covering all its use units.
                    case "naborapport":
                        reportViewer1.LocalReport.LoadReportDefinition(
                            new StreamReader(Application.StartupPath + @"\Rapportdefinisjonsfiler\Naborapport.rdlc"));
                        // Enabled again so that the logo file paths passed below can be shown.
                        reportViewer1.LocalReport.EnableExternalImages = true;

                        Bygning Ownbyg = bygninger[i];
                        if (Ownbyg.originalDBDato < DateTime.MaxValue)
                        {
                            bool datoEndret = CU.FuzzyDateTimeCompare(Ownbyg.endretDen, Ownbyg.originalDBDato, 15) != 0;
                            if (datoEndret) bDatoEndret = true;
                        }
                        if (Ownbyg.originalFILDato < DateTime.MaxValue)
                        {
                            bool datoEndret = CU.FuzzyDateTimeCompare(Ownbyg.endretDen, Ownbyg.originalFILDato, 15) != 0;
                            if (datoEndret) bDatoEndret = true;
                        }

                        prest = pars["presit"];
                        postst = pars["postsit"];
                        kld1 = pars["kld1"];

                        currPresit = InModSignal.InModKonfig.konfig.FinnSituasjon(prest);
                        if (currPresit == null) throw new Exception("Situasjon '" + prest + "' finnes ikke");
                        currPostsit = InModSignal.InModKonfig.konfig.FinnSituasjon(postst);
                        if (currPostsit == null) throw new Exception("Situasjon '" + postst + "' finnes ikke");
                        currKld1 = InModSignal.InModKonfig.konfig.FinnKilde(kld1);
                        if (currKld1 == null) throw new Exception("Kilde '" + kld1 + "' finnes ikke");

                        // Both situations must be in use, but only the first source is checked,
                        // because this report shows a single source.
                        if (!Ownbyg.SituasjonerIBruk().Contains(currPresit) ||
                            !Ownbyg.SituasjonerIBruk().Contains(currPostsit))
                            throw new Exception("Bygningen inneholder ikke begge situasjonene ('" + prest + "', '" + postst + "')");
                        if (!Ownbyg.KilderIBruk().Contains(currKld1))
                            throw new Exception("Bygningen inneholder ikke kilden ('" + kld1 + "')");

                        // This call must come first. It replaces the building's rappar with a new
                        // table, and the unit overload below then adds building-level keys with
                        // Add into that same table.
                        FillRappar(currPresit, currKld1, Ownbyg);

                        SBindingList<Rom> datasourceRom = new SBindingList<Rom>();
                        SBindingList<Bruksenhet> datasourceBruksenhet2 = new SBindingList<Bruksenhet>();

                        // Only the first unit call adds building-level keys such as image fields
                        // and ETTERBESKRIVELSE. Adding them again for later units would repeat
                        // Hashtable.Add with existing keys.
                        bool first = true;
                        foreach (Bruksenhet benh in Ownbyg.bruksenheter)
                        {
                            datasourceBruksenhet2.Add(benh);
                            FillRappar(benh, first, currPresit, currPostsit, currKld1, pars);
                            first = false;
                            foreach (Rom rom in benh.rom)
                                datasourceRom.Add(rom);
                        }

                        List<ReportParameter> rapts = new List<ReportParameter>();
                        // The situation parameters carry the names as given in pars, while the
                        // source parameter uses the configured source's name.
                        rapts.Add(new ReportParameter("ReportParameterPreSit", prest));
                        rapts.Add(new ReportParameter("ReportParameterPostSit", postst));
                        rapts.Add(new ReportParameter("ReportParameterKilde", currKld1.navn));

                        // logo1 and logo2 must exist in pars. A path with no file behind it
                        // becomes "", so the report gets an empty path instead of a missing file.
                        String logopath1 = pars["logo1"];
                        String logopath2 = pars["logo2"];
                        if (!File.Exists(logopath1)) logopath1 = "";
                        if (!File.Exists(logopath2)) logopath2 = "";
                        rapts.Add(new ReportParameter("logo1Path", logopath1));
                        rapts.Add(new ReportParameter("logo2Path", logopath2));

                        rapts.Add(new ReportParameter("frekadvarsel", clsInMod.UseReducedSpectrum ? clsInMod.ReducedSpecTextReports : ""));

                        reportViewer1.LocalReport.SetParameters(rapts);

                        SBindingList<Bygning> byggdata2 = new SBindingList<Bygning>();
                        byggdata2.Add(Ownbyg);

                        // The dataset names here have no Innemodul_ prefix, which matches what the
                        // neighbour report definition expects.
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Bygning", byggdata2));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Rom", datasourceRom));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Bruksenheter", datasourceBruksenhet2));
                        break;

                    // Neighbour report for a single use unit r of the building at i.
                    case "naborapport_brenh":
                        reportViewer1.LocalReport.LoadReportDefinition(
                            new StreamReader(Application.StartupPath + @"\Rapportdefinisjonsfiler\Naborapport_brenh.rdlc"));
                        reportViewer1.LocalReport.EnableExternalImages = true;

                        // Both the building and the unit are taken by index before any check, so a
                        // bad i or r throws here and ends in the catch block.
                        Bygning Ownbyg_brenh = bygninger[i];
                        Bruksenhet benh_brenh = Ownbyg_brenh.bruksenheter[r];

                        if (Ownbyg_brenh.originalDBDato < DateTime.MaxValue)
                        {
                            bool datoEndret = CU.FuzzyDateTimeCompare(Ownbyg_brenh.endretDen, Ownbyg_brenh.originalDBDato, 15) != 0;
                            if (datoEndret) bDatoEndret = true;
                        }
                        if (Ownbyg_brenh.originalFILDato < DateTime.MaxValue)
                        {
                            bool datoEndret = CU.FuzzyDateTimeCompare(Ownbyg_brenh.endretDen, Ownbyg_brenh.originalFILDato, 15) != 0;
                            if (datoEndret) bDatoEndret = true;
                        }

                        prest = pars["presit"];
                        postst = pars["postsit"];
                        kld1 = pars["kld1"];

                        currPresit = InModSignal.InModKonfig.konfig.FinnSituasjon(prest);
                        if (currPresit == null) throw new Exception("Situasjon '" + prest + "' finnes ikke");
                        currPostsit = InModSignal.InModKonfig.konfig.FinnSituasjon(postst);
                        if (currPostsit == null) throw new Exception("Situasjon '" + postst + "' finnes ikke");
                        currKld1 = InModSignal.InModKonfig.konfig.FinnKilde(kld1);
                        if (currKld1 == null) throw new Exception("Kilde '" + kld1 + "' finnes ikke");

                        if (!Ownbyg_brenh.SituasjonerIBruk().Contains(currPresit) ||
                            !Ownbyg_brenh.SituasjonerIBruk().Contains(currPostsit))
                            throw new Exception("Bygningen inneholder ikke begge situasjonene ('" + prest + "', '" + postst + "')");
                        if (!Ownbyg_brenh.KilderIBruk().Contains(currKld1))
                            throw new Exception("Bygningen inneholder ikke kilden ('" + kld1 + "')");

                        // Reuses the datasourceRom variable declared in the naborapport section,
                        // with a new empty list.
                        datasourceRom = new SBindingList<Rom>();

                        // This overload clears the building's rappar itself before filling it, so
                        // no building-level FillRappar call is needed before it.
                        FillRappar(benh_brenh, currPresit, currPostsit, currKld1, pars);

                        foreach (Rom rom in benh_brenh.rom)
                            datasourceRom.Add(rom);

                        List<ReportParameter> raptr = new List<ReportParameter>();

                        String logopath1_brenh = pars["logo1"];
                        String logopath2_brenh = pars["logo2"];
                        if (!File.Exists(logopath1_brenh)) logopath1_brenh = "";
                        if (!File.Exists(logopath2_brenh)) logopath2_brenh = "";
                        raptr.Add(new ReportParameter("logo1Path", logopath1_brenh));
                        raptr.Add(new ReportParameter("logo2Path", logopath2_brenh));

                        raptr.Add(new ReportParameter("frekadvarsel", clsInMod.UseReducedSpectrum ? clsInMod.ReducedSpecTextReports : ""));

                        reportViewer1.LocalReport.SetParameters(raptr);

                        SBindingList<Bygning> byggdata_brenh = new SBindingList<Bygning>();
                        byggdata_brenh.Add(Ownbyg_brenh);

                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Bygning", byggdata_brenh));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Rom", datasourceRom));
                        break;

                    // Both report names share the data preparation below; only the definition file
                    // loaded differs.
                    case "GPROGVedlegg":
                    case "Huseierrapport":
                        //load the rapportfile
                        if (reportDefinitionFile.Equals("Huseierrapport"))
                            reportViewer1.LocalReport.LoadReportDefinition(new StreamReader(Application.StartupPath + @"\Rapportdefinisjonsfiler\HuseierRapport.rdlc"));
                        else
                            reportViewer1.LocalReport.LoadReportDefinition(new StreamReader(Application.StartupPath + @"\Rapportdefinisjonsfiler\G_PROG-vedlegg.rdlc"));

                        //get the necessary datafields from the user, the current situation, the source, and all the apartments.
                        Bygning currBygn = bygninger[i];
                        if (currBygn.originalDBDato < DateTime.MaxValue)
                        {
                            bool datoEndret = CU.FuzzyDateTimeCompare(currBygn.endretDen, currBygn.originalDBDato, 15) != 0;
                            if (datoEndret) bDatoEndret = true;
                        }
                        if (currBygn.originalFILDato < DateTime.MaxValue)
                        {
                            bool datoEndret = CU.FuzzyDateTimeCompare(currBygn.endretDen, currBygn.originalFILDato, 15) != 0;
                            if (datoEndret) bDatoEndret = true;
                        }
                        String presitnavn = pars["presit"];
                        String postsitnavn = pars["postsit"];
                        List<Kilde> kildeliste = new List<Kilde>();
                        String k1navn = pars["kld1"];
                        // An absent kld2 leaves k2navn empty, and the report is then built for one
                        // source only.
                        String k2navn = "";
                        if (pars.ContainsKey("kld2"))
                        {
                            k2navn = pars["kld2"];
                        }
                        Situasjon valgtPreSit = InModSignal.InModKonfig.konfig.FinnSituasjon(presitnavn);
                        if (valgtPreSit == null)
                            throw new Exception("Situasjon '" + presitnavn + "' finnes ikke");
                        Situasjon valgtPostSit = InModSignal.InModKonfig.konfig.FinnSituasjon(postsitnavn);
                        if (valgtPostSit == null)
                            throw new Exception("Situasjon '" + postsitnavn + "' finnes ikke");
                        Kilde valgtKld1 = InModSignal.InModKonfig.konfig.FinnKilde(k1navn);
                        if (valgtKld1 == null)
                            throw new Exception("Kilde '" + k1navn + "' finnes ikke");
                        kildeliste.Add(valgtKld1);
                        Kilde valgtKld2 = null;
                        // The second source is looked up only when it was named; otherwise
                        // valgtKld2 stays null and kildeliste holds one entry.
                        if (!k2navn.Equals(""))
                        {
                            valgtKld2 = InModSignal.InModKonfig.konfig.FinnKilde(k2navn);
                            if (valgtKld2 == null)
                                throw new Exception("Kilde '" + k2navn + "' finnes ikke");
                            kildeliste.Add(valgtKld2);
                        }

                        if (!currBygn.SituasjonerIBruk().Contains(valgtPreSit) ||
                            !currBygn.SituasjonerIBruk().Contains(valgtPostSit))
                            throw new Exception("Bygningen inneholder ikke begge situasjonene ('" + presitnavn + "', '" + postsitnavn + "')");

                        // Collects the names of all missing sources before throwing, so the
                        // message lists each of them. For example, if only "Veg1" is missing,
                        // sManglende is "Veg1, " and Trim leaves "Veg1,".
                        bool kilderOK = true;
                        String sManglende = "";
                        foreach (Kilde k in kildeliste)
                        {
                            if (!currBygn.KilderIBruk().Contains(k))
                            {
                                kilderOK = false;
                                sManglende += k.navn + ", ";
                            }
                        }
                        if (!kilderOK)
                            throw new Exception("Bygningen inneholder ikke alle kildene ('" + sManglende.Trim() + "')");

                        // valgtKld2 may be null here; that overload only compares against kilde2
                        // after checking it for null.
                        FillRappar(reportDefinitionFile, valgtPreSit, valgtPostSit, valgtKld1, valgtKld2, currBygn.bruksenheter[r], pars);

                        SBindingList<Bruksenhet> dsbruksenheter = new SBindingList<Bruksenhet>();
                        dsbruksenheter.Add(bygninger[i].bruksenheter[r]);

                        SBindingList<StøyInne> dsstoeyinne = new SBindingList<StøyInne>();
                        foreach (Rom currRom in bygninger[i].bruksenheter[r].rom)
                            foreach (StøyInne stoyIn in currRom.GetRomSit(valgtPostSit).innestøy)
                                dsstoeyinne.Add(stoyIn);

                        SBindingList<Tiltakstype> dstiltak = new SBindingList<Tiltakstype>();
                        foreach (Tiltak t in bygninger[i].tiltak)
                            if (t.situasjon == valgtPostSit)
                                foreach (Tiltakstype tt in t.tiltaksliste)
                                    dstiltak.Add(tt);

                        // One row per traffic source, keyed by name. The primary key on navn is
                        // what lets Rows.Contains and Rows.Find look rows up below.
                        DataTable trafikk = new DataTable();
                        trafikk.Columns.Add("navn", typeof(String));
                        trafikk.PrimaryKey = new DataColumn[] { trafikk.Columns["navn"] };
                        trafikk.Columns.Add("ådt", typeof(Double));
                        trafikk.Columns.Add("tungandel", typeof(Double));
                        trafikk.Columns.Add("hastighet", typeof(Double));
                        // Walks every source, facade point, outdoor situation and calculation
                        // basis entry of the building. Entries that map to the same key are merged
                        // into one row.
                        foreach (Kilde k in kildeliste)
                        {
                            foreach (Fasadepunkt fasp in bygninger[i].fasadepunkt)
                            {
                                foreach (Utesituasjon uts in fasp.utesituasjoner)
                                {
                                    for (int j = 0; j < uts.beregningsgrunnlag.Count; j++)
                                    {
                                        // The key comes from HentKldident, using the source name,
                                        // the first source-selection value cast to String, Intern
                                        // priority and the building number as a string. A new key
                                        // adds a row; a known key updates it.
                                        if (!trafikk.Rows.Contains(clsRefLink.HentKldident(k.navn, (String)uts.beregningsgrunnlag[j].kildeutvalgparametre[0].verdi, clsRefLink.EnumRefPriority.Intern, "" + bygninger[i].bygningsnummer)))
                                        {
                                            DataRow dr = trafikk.NewRow();
                                            dr["navn"] = clsRefLink.HentKldident(k.navn, (String)uts.beregningsgrunnlag[j].kildeutvalgparametre[0].verdi, clsRefLink.EnumRefPriority.Intern, "" + bygninger[i].bygningsnummer);
                                            // Each basis entry fills at most one column, chosen by
                                            // its type id: 1000 goes to ådt, 1004 to tungandel
                                            // rounded to one decimal, and 1005 to hastighet. Any
                                            // other id adds or leaves the row with only a name.
                                            if (uts.beregningsgrunnlag[j].type.id == 1000)
                                                dr["ådt"] = uts.beregningsgrunnlag[j].verdi;
                                            else if (uts.beregningsgrunnlag[j].type.id == 1004)
                                                dr["tungandel"] = Math.Round((Double)uts.beregningsgrunnlag[j].verdi, 1);
                                            else if (uts.beregningsgrunnlag[j].type.id == 1005)
                                                dr["hastighet"] = uts.beregningsgrunnlag[j].verdi;
                                            trafikk.Rows.Add(dr);
                                        }
                                        else
                                        {
                                            // The row is edited in place, between BeginEdit and
                                            // EndEdit, when a later basis entry for the same key
                                            // brings another column's value.
                                            DataRow dr = trafikk.Rows.Find(clsRefLink.HentKldident(k.navn, (String)uts.beregningsgrunnlag[j].kildeutvalgparametre[0].verdi, clsRefLink.EnumRefPriority.Intern, "" + bygninger[i].bygningsnummer));
                                            dr.BeginEdit();
                                            if (uts.beregningsgrunnlag[j].type.id == 1000)
                                                dr["ådt"] = uts.beregningsgrunnlag[j].verdi;
                                            else if (uts.beregningsgrunnlag[j].type.id == 1004)
                                                dr["tungandel"] = Math.Round((Double)uts.beregningsgrunnlag[j].verdi, 1);
                                            else if (uts.beregningsgrunnlag[j].type.id == 1005)
                                                dr["hastighet"] = uts.beregningsgrunnlag[j].verdi;
                                            dr.EndEdit();
                                        }
                                    }
                                }
                            }
                        }

                        // Room table with one row per room of the unit, keyed by room name. Its
                        // columns are defined only in the one-source and two-source branches.
                        DataTable romInfo = new DataTable();
                        // With one source, the k2 columns are created but never written, so they
                        // stay DBNull in every row.
                        if (kildeliste.Count == 1)
                        {
                            romInfo.Columns.Add("romnavn", typeof(String));
                            romInfo.PrimaryKey = new DataColumn[] { romInfo.Columns["romnavn"] };
                            romInfo.Columns.Add("preleq_k1", typeof(Double));
                            romInfo.Columns.Add("preleq_k2", typeof(Double));
                            romInfo.Columns.Add("preleq_ktot", typeof(Double));
                            romInfo.Columns.Add("postleq_k1", typeof(Double));
                            romInfo.Columns.Add("postleq_k2", typeof(Double));
                            romInfo.Columns.Add("postleq_ktot", typeof(Double));
                            romInfo.Columns.Add("kommentar", typeof(String));
                            romInfo.Columns.Add("tiltakbeskrivelse", typeof(String));
                            foreach (Rom rom in bygninger[i].bruksenheter[r].rom)
                            {
                                DataRow dr = romInfo.NewRow();
                                dr["romnavn"] = rom.navn;
                                // Totals come from the room's summed LEQ level in each situation,
                                // rounded to one decimal. For example, 54.36 becomes 54.4.
                                dr["preleq_ktot"] = Math.Round(rom.GetRomSit(valgtPreSit).sumStøy.FinnNivå("LEQ").verdi, 1);
                                dr["postleq_ktot"] = Math.Round(rom.GetRomSit(valgtPostSit).sumStøy.FinnNivå("LEQ").verdi, 1);

                                dr["kommentar"] = rom.GetRomSit(valgtPostSit).beskrivelse;
                                // The measure description is looked up on the owning building for
                                // the post situation, and is empty when there is none.
                                Tiltak til = rom.bruksenhet.bygning.FinnTiltak(valgtPostSit);
                                dr["tiltakbeskrivelse"] = til != null ? til.beskrivelse : "";
                                // Per-source levels are matched with ErLik against the chosen
                                // source; an entry for any other source is skipped.
                                foreach (StøyInne s in rom.GetRomSit(valgtPreSit).innestøy)
                                {
                                    if (s.kilde.ErLik(valgtKld1))
                                        dr["preleq_k1"] = Math.Round(s.innestøy.FinnNivå("LEQ").verdi, 1);
                                }
                                foreach (StøyInne s in rom.GetRomSit(valgtPostSit).innestøy)
                                {
                                    if (s.kilde.ErLik(valgtKld1))
                                        dr["postleq_k1"] = Math.Round(s.innestøy.FinnNivå("LEQ").verdi, 1);
                                }
                                romInfo.Rows.Add(dr);
                            }
                        }
                        else if (kildeliste.Count == 2)
                        {
                            // Same columns as the one-source branch; here both k1 and k2 values
                            // are filled.
                            romInfo.Columns.Add("romnavn", typeof(String));
                            romInfo.PrimaryKey = new DataColumn[] { romInfo.Columns["romnavn"] };
                            romInfo.Columns.Add("preleq_k1", typeof(Double));
                            romInfo.Columns.Add("preleq_k2", typeof(Double));
                            romInfo.Columns.Add("preleq_ktot", typeof(Double));
                            romInfo.Columns.Add("postleq_k1", typeof(Double));
                            romInfo.Columns.Add("postleq_k2", typeof(Double));
                            romInfo.Columns.Add("postleq_ktot", typeof(Double));
                            romInfo.Columns.Add("kommentar", typeof(String));
                            romInfo.Columns.Add("tiltakbeskrivelse", typeof(String));
                            foreach (Rom rom in bygninger[i].bruksenheter[r].rom)
                            {
                                DataRow dr = romInfo.NewRow();
                                dr["romnavn"] = rom.navn;
                                dr["preleq_ktot"] = Math.Round(rom.GetRomSit(valgtPreSit).sumStøy.FinnNivå("LEQ").verdi, 1);
                                dr["postleq_ktot"] = Math.Round(rom.GetRomSit(valgtPostSit).sumStøy.FinnNivå("LEQ").verdi, 1);
                                dr["kommentar"] = rom.GetRomSit(valgtPostSit).beskrivelse;
                                Tiltak til = rom.bruksenhet.bygning.FinnTiltak(valgtPostSit);
                                dr["tiltakbeskrivelse"] = til != null ? til.beskrivelse : "";
                                foreach (StøyInne s in rom.GetRomSit(valgtPreSit).innestøy)
                                {
                                    // The else-if means an entry that matches the first source is
                                    // never also written into the k2 column.
                                    if (s.kilde.ErLik(valgtKld1))
                                        dr["preleq_k1"] = Math.Round(s.innestøy.FinnNivå("LEQ").verdi, 1);
                                    else if (s.kilde.ErLik(valgtKld2))
                                        dr["preleq_k2"] = Math.Round(s.innestøy.FinnNivå("LEQ").verdi, 1);
                                }
                                foreach (StøyInne s in rom.GetRomSit(valgtPostSit).innestøy)
                                {
                                    if (s.kilde.ErLik(valgtKld1))
                                        dr["postleq_k1"] = Math.Round(s.innestøy.FinnNivå("LEQ").verdi, 1);
                                    else if (s.kilde.ErLik(valgtKld2))
                                        dr["postleq_k2"] = Math.Round(s.innestøy.FinnNivå("LEQ").verdi, 1);
                                }
                                romInfo.Rows.Add(dr);
                            }
                        }

                        //Hente bilder:
                        DataTable dt = new DataTable();
                        // The five image tables share this shape. idx is the image's index in the
                        // building's bilder list, and as primary key it makes a repeated index in
                        // the grafikk parameter throw on Rows.Add.
                        dt.Columns.Add("idx", typeof(Int32));
                        dt.PrimaryKey = new DataColumn[] { dt.Columns["idx"] };
                        dt.Columns.Add("bilde", typeof(Byte[]));
                        dt.Columns.Add("bildetype", typeof(String));
                        // The indices come from the grafikk_ entry in pars for this image class.
                        // An index outside bilder throws when it is used on the next lines.
                        var bilder_utendors = HentBildeIndekser(pars, enBildeKlasse.UtendørsSituasjon);
                        for (int j = 0; j < bilder_utendors.Count; j++)
                        {
                            Bilde currBilde = bygninger[i].bilder[bilder_utendors[j]];
                            DataRow dr = dt.NewRow();
                            dr["idx"] = bilder_utendors[j];
                            dr["bilde"] = currBilde.getBildeData();
                            // The image type is turned into a MIME string for the report. A type
                            // outside these five leaves bildetype null.
                            if (currBilde.bildeType == enBildeType.JPG)
                                dr["bildetype"] = "image/jpeg";
                            else if (currBilde.bildeType == enBildeType.BMP)
                                dr["bildetype"] = "image/bmp";
                            else if (currBilde.bildeType == enBildeType.PNG)
                                dr["bildetype"] = "image/png";
                            else if (currBilde.bildeType == enBildeType.GIF)
                                dr["bildetype"] = "image/gif";
                            else if (currBilde.bildeType == enBildeType.TIFF)
                                dr["bildetype"] = "image/tiff";
                            dt.Rows.Add(dr);
                        }

                        // Outdoor space images, built the same way as the table above.
                        DataTable dtu = new DataTable();
                        dtu.Columns.Add("idx", typeof(Int32));
                        dtu.PrimaryKey = new DataColumn[] { dtu.Columns["idx"] };
                        dtu.Columns.Add("bilde", typeof(Byte[]));
                        dtu.Columns.Add("bildetype", typeof(String));
                        var bilder_uteplass = HentBildeIndekser(pars, enBildeKlasse.Uteplass);
                        for (int j = 0; j < bilder_uteplass.Count; j++)
                        {
                            Bilde currBilde = bygninger[i].bilder[bilder_uteplass[j]];
                            DataRow dr = dtu.NewRow();
                            dr["idx"] = bilder_uteplass[j];
                            dr["bilde"] = currBilde.getBildeData();
                            if (currBilde.bildeType == enBildeType.JPG)
                                dr["bildetype"] = "image/jpeg";
                            else if (currBilde.bildeType == enBildeType.BMP)
                                dr["bildetype"] = "image/bmp";
                            else if (currBilde.bildeType == enBildeType.PNG)
                                dr["bildetype"] = "image/png";
                            else if (currBilde.bildeType == enBildeType.GIF)
                                dr["bildetype"] = "image/gif";
                            else if (currBilde.bildeType == enBildeType.TIFF)
                                dr["bildetype"] = "image/tiff";
                            dtu.Rows.Add(dr);
                        }

                        // Outdoor screening images, built the same way.
                        DataTable dte = new DataTable();
                        dte.Columns.Add("idx", typeof(Int32));
                        dte.PrimaryKey = new DataColumn[] { dte.Columns["idx"] };
                        dte.Columns.Add("bilde", typeof(Byte[]));
                        dte.Columns.Add("bildetype", typeof(String));
                        var bilder_skjerming = HentBildeIndekser(pars, enBildeKlasse.UtendørsSkjerming);
                        for (int j = 0; j < bilder_skjerming.Count; j++)
                        {
                            Bilde currBilde = bygninger[i].bilder[bilder_skjerming[j]];
                            DataRow dr = dte.NewRow();
                            dr["idx"] = bilder_skjerming[j];
                            dr["bilde"] = currBilde.getBildeData();
                            if (currBilde.bildeType == enBildeType.JPG)
                                dr["bildetype"] = "image/jpeg";
                            else if (currBilde.bildeType == enBildeType.BMP)
                                dr["bildetype"] = "image/bmp";
                            else if (currBilde.bildeType == enBildeType.PNG)
                                dr["bildetype"] = "image/png";
                            else if (currBilde.bildeType == enBildeType.GIF)
                                dr["bildetype"] = "image/gif";
                            else if (currBilde.bildeType == enBildeType.TIFF)
                                dr["bildetype"] = "image/tiff";
                            dte.Rows.Add(dr);
                        }

                        // Map images, built the same way.
                        DataTable dtk = new DataTable();
                        dtk.Columns.Add("idx", typeof(Int32));
                        dtk.PrimaryKey = new DataColumn[] { dtk.Columns["idx"] };
                        dtk.Columns.Add("bilde", typeof(Byte[]));
                        dtk.Columns.Add("bildetype", typeof(String));
                        var bilder_kart = HentBildeIndekser(pars, enBildeKlasse.Kart);
                        for (int j = 0; j < bilder_kart.Count; j++)
                        {
                            Bilde currBilde = bygninger[i].bilder[bilder_kart[j]];
                            DataRow dr = dtk.NewRow();
                            dr["idx"] = bilder_kart[j];
                            dr["bilde"] = currBilde.getBildeData();
                            if (currBilde.bildeType == enBildeType.JPG)
                                dr["bildetype"] = "image/jpeg";
                            else if (currBilde.bildeType == enBildeType.BMP)
                                dr["bildetype"] = "image/bmp";
                            else if (currBilde.bildeType == enBildeType.PNG)
                                dr["bildetype"] = "image/png";
                            else if (currBilde.bildeType == enBildeType.GIF)
                                dr["bildetype"] = "image/gif";
                            else if (currBilde.bildeType == enBildeType.TIFF)
                                dr["bildetype"] = "image/tiff";
                            dtk.Rows.Add(dr);
                        }

                        // Images of the "other" class, built the same way.
                        DataTable dta = new DataTable();
                        dta.Columns.Add("idx", typeof(Int32));
                        dta.PrimaryKey = new DataColumn[] { dta.Columns["idx"] };
                        dta.Columns.Add("bilde", typeof(Byte[]));
                        dta.Columns.Add("bildetype", typeof(String));
                        var bilder_annet = HentBildeIndekser(pars, enBildeKlasse.Annet);
                        for (int j = 0; j < bilder_annet.Count; j++)
                        {
                            Bilde currBilde = bygninger[i].bilder[bilder_annet[j]];
                            DataRow dr = dta.NewRow();
                            dr["idx"] = bilder_annet[j];
                            dr["bilde"] = currBilde.getBildeData();
                            if (currBilde.bildeType == enBildeType.JPG)
                                dr["bildetype"] = "image/jpeg";
                            else if (currBilde.bildeType == enBildeType.BMP)
                                dr["bildetype"] = "image/bmp";
                            else if (currBilde.bildeType == enBildeType.PNG)
                                dr["bildetype"] = "image/png";
                            else if (currBilde.bildeType == enBildeType.GIF)
                                dr["bildetype"] = "image/gif";
                            else if (currBilde.bildeType == enBildeType.TIFF)
                                dr["bildetype"] = "image/tiff";
                            dta.Rows.Add(dr);
                        }

                        // Binds the lists, the traffic and room tables and the five image tables
                        // under the dataset names the report definition uses.
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_bruksenheter", dsbruksenheter));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_StøyInne", dsstoeyinne));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_tiltaksliste", dstiltak));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Veginfo", trafikk));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Rominfo", romInfo));

                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("utendørssituasjon", dt));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("uteplass", dtu));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("uteskjerm", dte));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("kart", dtk));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("annet_bilder", dta));

                        // An empty DataTable is registered as dummyData, so the definition has a
                        // dataset by that name, with no rows.
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("dummyData", new DataTable()));

                        // PageSettings margins are in hundredths of an inch, so 60 gives 0.6 inch
                        // at the sides and 50 gives 0.5 inch at the top and bottom.
                        PageSettings ps3 = reportViewer1.GetPageSettings();
                        ps3.Margins.Left = 60;
                        ps3.Margins.Right = 60;
                        ps3.Margins.Top = 50;
                        ps3.Margins.Bottom = 50;
                        reportViewer1.SetPageSettings(ps3);

                        //Setting report-parametre:
                        List<ReportParameter> rp2s = new List<ReportParameter>();
                        rp2s.Add(new ReportParameter("advarsel", bDatoEndret.ToString()));
                        rp2s.Add(new ReportParameter("frekadvarsel", clsInMod.UseReducedSpectrum ? clsInMod.ReducedSpecTextReports : ""));
                        rp2s.Add(new ReportParameter("preSituasjonsnavn", valgtPreSit.navn));
                        rp2s.Add(new ReportParameter("postSituasjonsnavn", valgtPostSit.navn));
                        // The first source name is passed as given in pars, not as the configured
                        // name.
                        rp2s.Add(new ReportParameter("kilde1navn", k1navn));
                        // With one source the report gets "-" as the second source name.
                        if (kildeliste.Count == 2)
                            rp2s.Add(new ReportParameter("kilde2navn", k2navn));
                        else
                            rp2s.Add(new ReportParameter("kilde2navn", "-"));
                        String logop1 = pars["logo1"];
                        String logop2 = pars["logo2"];
                        if (!File.Exists(logop1)) logop1 = "";
                        if (!File.Exists(logop2)) logop2 = "";
                        rp2s.Add(new ReportParameter("HeaderLogoPath", logop1));
                        rp2s.Add(new ReportParameter("FooterLogoPath", logop2));
                        String mantrafinfo = "true";  //Manuell-trafikk-info kommer først i dataTable-en, dvs at table har rows hvis manuell er bestemt
                        // The flag is "true" exactly when the traffic table got at least one row.
                        if (trafikk.Rows.Count == 0)
                            mantrafinfo = "false";
                        rp2s.Add(new ReportParameter("ManuellTrafikkinfo", mantrafinfo));
                        // The building's comment text is passed as the traffic information
                        // parameter.
                        rp2s.Add(new ReportParameter("Trafikkinfo", currBygn.kommentarer));

                        // These five checkbox values come from pars and must all be present, or
                        // AddUserPar throws.
                        AddUserPar(rp2s, "FasadeChecked", pars);
                        AddUserPar(rp2s, "UteSkjermChecked", pars);
                        AddUserPar(rp2s, "UteplassChecked", pars);
                        AddUserPar(rp2s, "BalVentChecked", pars);
                        AddUserPar(rp2s, "AnnetChecked", pars);

                        // The north-arrow path follows the same rule as the logos: no file means
                        // an empty string.
                        String nordpil = pars["Nordpil"];
                        if (!File.Exists(nordpil)) nordpil = "";
                        rp2s.Add(new ReportParameter("Nordpil", nordpil));

                        reportViewer1.LocalReport.SetParameters(rp2s);

                        break;

                    // Measures report for unit r. It uses the same validation, traffic and room
                    // tables and image tables as the owner report, and adds facade element tables
                    // and a cost list.
                    case "Tiltaksrapport":
                        //load the rapportfile
                        reportViewer1.LocalReport.LoadReportDefinition(new StreamReader(Application.StartupPath + @"\Rapportdefinisjonsfiler\Tiltaksrapport.rdlc"));

                        //get the necessary datafields from the user, the current situation, the source, and all the apartments.
                        Bygning currBygn2 = bygninger[i];
                        // The same edit-date check as the other single-building cases.
                        if (currBygn2.originalDBDato < DateTime.MaxValue)
                        {
                            bool datoEndret = CU.FuzzyDateTimeCompare(currBygn2.endretDen, currBygn2.originalDBDato, 15) != 0;
                            if (datoEndret) bDatoEndret = true;
                        }
                        if (currBygn2.originalFILDato < DateTime.MaxValue)
                        {
                            bool datoEndret = CU.FuzzyDateTimeCompare(currBygn2.endretDen, currBygn2.originalFILDato, 15) != 0;
                            if (datoEndret) bDatoEndret = true;
                        }
                        String pres = pars["presit"];
                        String postsit = pars["postsit"];
                        List<Kilde> kilde1liste = new List<Kilde>();
                        String kilde1 = pars["kld1"];
                        String kilde2 = "";
                        // kld2 is optional here, just as in the owner report.
                        if (pars.ContainsKey("kld2"))
                        {
                            kilde2 = pars["kld2"];
                        }
                        Situasjon preSit = InModSignal.InModKonfig.konfig.FinnSituasjon(pres);
                        if (preSit == null)
                            throw new Exception("Situasjon '" + pres + "' finnes ikke");
                        Situasjon postSit = InModSignal.InModKonfig.konfig.FinnSituasjon(postsit);
                        if (postSit == null)
                            throw new Exception("Situasjon '" + postsit + "' finnes ikke");
                        Kilde valgtKilde1 = InModSignal.InModKonfig.konfig.FinnKilde(kilde1);
                        if (valgtKilde1 == null)
                            throw new Exception("Kilde '" + kilde1 + "' finnes ikke");
                        kilde1liste.Add(valgtKilde1);
                        Kilde valgtKilde2 = null;
                        if (!kilde2.Equals(""))
                        {
                            valgtKilde2 = InModSignal.InModKonfig.konfig.FinnKilde(kilde2);
                            if (valgtKilde2 == null)
                                throw new Exception("Kilde '" + kilde2 + "' finnes ikke");
                            kilde1liste.Add(valgtKilde2);
                        }

                        if (!currBygn2.SituasjonerIBruk().Contains(preSit) ||
                            !currBygn2.SituasjonerIBruk().Contains(postSit))
                            throw new Exception("Bygningen inneholder ikke begge situasjonene ('" + pres + "', '" + postsit + "')");

                        // Every missing source is collected into one error message before the
                        // report aborts.
                        bool kilderOK2 = true;
                        String sManglende2 = "";
                        foreach (Kilde k in kilde1liste)
                        {
                            if (!currBygn2.KilderIBruk().Contains(k))
                            {
                                kilderOK2 = false;
                                sManglende2 += k.navn + ", ";
                            }
                        }
                        if (!kilderOK2)
                            throw new Exception("Bygningen inneholder ikke alle kildene ('" + sManglende2.Trim() + "')");

                        // Fills rappar for the unit, its rooms and its noise entries. The second
                        // source may be null.
                        FillRappar(reportDefinitionFile, preSit, postSit, valgtKilde1, valgtKilde2, currBygn2.bruksenheter[r], pars);

                        SBindingList<Bruksenhet> dsbruksenheter2 = new SBindingList<Bruksenhet>();
                        dsbruksenheter2.Add(bygninger[i].bruksenheter[r]);

                        SBindingList<StøyInne> dsstoeyinne2 = new SBindingList<StøyInne>();
                        foreach (Rom currRom in bygninger[i].bruksenheter[r].rom)
                            foreach (StøyInne stoyIn in currRom.GetRomSit(postSit).innestøy)
                                dsstoeyinne2.Add(stoyIn);

                        SBindingList<Tiltakstype> dsttliste = new SBindingList<Tiltakstype>();
                        foreach (Tiltak t in bygninger[i].tiltak)
                            if (t.situasjon == postSit)
                                foreach (Tiltakstype tt in t.tiltaksliste)
                                    dsttliste.Add(tt);

                        // The traffic table is built exactly like the owner report's: keyed rows,
                        // merged by source identifier.
                        DataTable trafikk2 = new DataTable();
                        trafikk2.Columns.Add("navn", typeof(String));
                        trafikk2.PrimaryKey = new DataColumn[] { trafikk2.Columns["navn"] };
                        trafikk2.Columns.Add("ådt", typeof(Double));
                        trafikk2.Columns.Add("tungandel", typeof(Double));
                        trafikk2.Columns.Add("hastighet", typeof(Double));
                        foreach (Kilde k in kilde1liste)
                        {
                            foreach (Fasadepunkt fasp in bygninger[i].fasadepunkt)
                            {
                                foreach (Utesituasjon uts in fasp.utesituasjoner)
                                {
                                    for (int j = 0; j < uts.beregningsgrunnlag.Count; j++)
                                    {
                                        if (!trafikk2.Rows.Contains(clsRefLink.HentKldident(k.navn, (String)uts.beregningsgrunnlag[j].kildeutvalgparametre[0].verdi, clsRefLink.EnumRefPriority.Intern, "" + bygninger[i].bygningsnummer)))
                                        {
                                            DataRow dr = trafikk2.NewRow();
                                            dr["navn"] = clsRefLink.HentKldident(k.navn, (String)uts.beregningsgrunnlag[j].kildeutvalgparametre[0].verdi, clsRefLink.EnumRefPriority.Intern, "" + bygninger[i].bygningsnummer);
                                            if (uts.beregningsgrunnlag[j].type.id == 1000)
                                                dr["ådt"] = uts.beregningsgrunnlag[j].verdi;
                                            else if (uts.beregningsgrunnlag[j].type.id == 1004)
                                                dr["tungandel"] = Math.Round((Double)uts.beregningsgrunnlag[j].verdi, 1);
                                            else if (uts.beregningsgrunnlag[j].type.id == 1005)
                                                dr["hastighet"] = uts.beregningsgrunnlag[j].verdi;
                                            trafikk2.Rows.Add(dr);
                                        }
                                        else
                                        {
                                            DataRow dr = trafikk2.Rows.Find(clsRefLink.HentKldident(k.navn, (String)uts.beregningsgrunnlag[j].kildeutvalgparametre[0].verdi, clsRefLink.EnumRefPriority.Intern, "" + bygninger[i].bygningsnummer));
                                            dr.BeginEdit();
                                            if (uts.beregningsgrunnlag[j].type.id == 1000)
                                                dr["ådt"] = uts.beregningsgrunnlag[j].verdi;
                                            else if (uts.beregningsgrunnlag[j].type.id == 1004)
                                                dr["tungandel"] = Math.Round((Double)uts.beregningsgrunnlag[j].verdi, 1);
                                            else if (uts.beregningsgrunnlag[j].type.id == 1005)
                                                dr["hastighet"] = uts.beregningsgrunnlag[j].verdi;
                                            dr.EndEdit();
                                        }
                                    }
                                }
                            }
                        }

                        DataTable romInfo2 = new DataTable();
                        if (kilde1liste.Count == 1)
                        {
                            romInfo2.Columns.Add("romnavn", typeof(String));
                            romInfo2.PrimaryKey = new DataColumn[] { romInfo2.Columns["romnavn"] };
                            romInfo2.Columns.Add("preleq_k1", typeof(Double));
                            romInfo2.Columns.Add("preleq_k2", typeof(Double));
                            romInfo2.Columns.Add("preleq_ktot", typeof(Double));
                            romInfo2.Columns.Add("postleq_k1", typeof(Double));
                            romInfo2.Columns.Add("postleq_k2", typeof(Double));
                            romInfo2.Columns.Add("postleq_ktot", typeof(Double));
                            romInfo2.Columns.Add("kommentar", typeof(String));
                            romInfo2.Columns.Add("tiltakbeskrivelse", typeof(String));
                            foreach (Rom rom in bygninger[i].bruksenheter[r].rom)
                            {
                                DataRow dr = romInfo2.NewRow();
                                dr["romnavn"] = rom.navn;
                                // Here the levels are rounded to whole numbers. Math.Round without
                                // digits rounds halves to even, so 62.5 gives 62 and 63.5 gives
                                // 64.
                                dr["preleq_ktot"] = Math.Round(rom.GetRomSit(preSit).sumStøy.FinnNivå("LEQ").verdi);
                                dr["postleq_ktot"] = Math.Round(rom.GetRomSit(postSit).sumStøy.FinnNivå("LEQ").verdi);
                                dr["kommentar"] = rom.GetRomSit(postSit).beskrivelse;
                                Tiltak til = rom.bruksenhet.bygning.FinnTiltak(postSit);
                                dr["tiltakbeskrivelse"] = til != null ? til.beskrivelse : "";
                                foreach (StøyInne s in rom.GetRomSit(preSit).innestøy)
                                {
                                    if (s.kilde.ErLik(valgtKilde1))
                                        dr["preleq_k1"] = Math.Round(s.innestøy.FinnNivå("LEQ").verdi);
                                }
                                foreach (StøyInne s in rom.GetRomSit(postSit).innestøy)
                                {
                                    if (s.kilde.ErLik(valgtKilde1))
                                        dr["postleq_k1"] = Math.Round(s.innestøy.FinnNivå("LEQ").verdi);
                                }
                                romInfo2.Rows.Add(dr);
                            }
                        }
                        else if (kilde1liste.Count == 2)
                        {
                            romInfo2.Columns.Add("romnavn", typeof(String));
                            romInfo2.PrimaryKey = new DataColumn[] { romInfo2.Columns["romnavn"] };
                            romInfo2.Columns.Add("preleq_k1", typeof(Double));
                            romInfo2.Columns.Add("preleq_k2", typeof(Double));
                            romInfo2.Columns.Add("preleq_ktot", typeof(Double));
                            romInfo2.Columns.Add("postleq_k1", typeof(Double));
                            romInfo2.Columns.Add("postleq_k2", typeof(Double));
                            romInfo2.Columns.Add("postleq_ktot", typeof(Double));
                            romInfo2.Columns.Add("kommentar", typeof(String));
                            romInfo2.Columns.Add("tiltakbeskrivelse", typeof(String));
                            foreach (Rom rom in bygninger[i].bruksenheter[r].rom)
                            {
                                DataRow dr = romInfo2.NewRow();
                                dr["romnavn"] = rom.navn;
                                dr["preleq_ktot"] = Math.Round(rom.GetRomSit(preSit).sumStøy.FinnNivå("LEQ").verdi);
                                dr["postleq_ktot"] = Math.Round(rom.GetRomSit(postSit).sumStøy.FinnNivå("LEQ").verdi);
                                dr["kommentar"] = rom.GetRomSit(postSit).beskrivelse;
                                Tiltak til = rom.bruksenhet.bygning.FinnTiltak(postSit);
                                dr["tiltakbeskrivelse"] = til != null ? til.beskrivelse : "";
                                foreach (StøyInne s in rom.GetRomSit(preSit).innestøy)
                                {
                                    // As in the owner report, an entry for the first source never
                                    // fills the k2 column.
                                    if (s.kilde.ErLik(valgtKilde1))
                                        dr["preleq_k1"] = Math.Round(s.innestøy.FinnNivå("LEQ").verdi);
                                    else if (s.kilde.ErLik(valgtKilde2))
                                        dr["preleq_k2"] = Math.Round(s.innestøy.FinnNivå("LEQ").verdi);
                                }
                                foreach (StøyInne s in rom.GetRomSit(postSit).innestøy)
                                {
                                    if (s.kilde.ErLik(valgtKilde1))
                                        dr["postleq_k1"] = Math.Round(s.innestøy.FinnNivå("LEQ").verdi);
                                    else if (s.kilde.ErLik(valgtKilde2))
                                        dr["postleq_k2"] = Math.Round(s.innestøy.FinnNivå("LEQ").verdi);
                                }
                                romInfo2.Rows.Add(dr);
                            }
                        }

                        // Fasadekomponenter
                        DataTable dt2 = new DataTable();
                        // Pre-situation facade elements: one row per sound path of the first
                        // source in each room of the unit. idx keeps counting across rooms, so it
                        // stays unique as the primary key.
                        dt2.Columns.Add("idx", typeof(Int32));
                        dt2.PrimaryKey = new DataColumn[] { dt2.Columns["idx"] };
                        dt2.Columns.Add("elementnavn", typeof(String));
                        dt2.Columns.Add("himmelretning", typeof(String));
                        dt2.Columns.Add("beskrivelse", typeof(String));
                        int idx = 0;
                        foreach (Rom rom in bygninger[i].bruksenheter[r].rom)
                        {
                            foreach (Lydveg l in rom.GetRomSit(preSit).GetInnestøy(valgtKilde1).lydveger)
                            {
                                DataRow dr = dt2.NewRow();
                                dr["idx"] = idx++;
                                // The element name is the category text before the first '-',
                                // trimmed. For example, "A - B" gives "A", and a text with no '-'
                                // is kept whole.
                                dr["elementnavn"] = ElementKategori.elementkategoriindex[l.bygningselement.kategori].Split(new Char[] { '-' })[0].Trim();
                                // A sound path without a facade point gets "-". Otherwise the
                                // direction's description is found by matching the facade's
                                // direction value.
                                dr["himmelretning"] = l.fasadepunkt == null ? "-" : Himmelretning.himmelretninger.Find(h => h.val == l.fasadepunkt.fasaderetning).desc;
                                dr["beskrivelse"] = l.bygningselement.beskrivelse;
                                dt2.Rows.Add(dr);
                            }
                        }

                        // Post-situation facade elements: one row per sound path of the first
                        // source's post-situation entry, with room data repeated on each row.
                        DataTable dt3 = new DataTable();
                        dt3.Columns.Add("idx", typeof(Int32));
                        dt3.PrimaryKey = new DataColumn[] { dt3.Columns["idx"] };
                        dt3.Columns.Add("romnavn", typeof(String));
                        dt3.Columns.Add("romvolum", typeof(Double));
                        dt3.Columns.Add("rometterklang", typeof(Double));
                        dt3.Columns.Add("preLeq", typeof(Double));
                        dt3.Columns.Add("postLeq", typeof(Double));
                        dt3.Columns.Add("elementnavn", typeof(String));
                        dt3.Columns.Add("himmelretning", typeof(String));
                        dt3.Columns.Add("preKonstruksjon", typeof(String));
                        dt3.Columns.Add("postKonstruksjon", typeof(String));
                        dt3.Columns.Add("Rw", typeof(Double));
                        dt3.Columns.Add("areal", typeof(Double));
                        // The counter restarts, because this table has its own primary key.
                        idx = 0;
                        foreach (Rom rom in bygninger[i].bruksenheter[r].rom)
                        {
                            Romsituasjon presitutviklet = rom.GetRomSit(preSit);
                            Romsituasjon postsitutviklet = rom.GetRomSit(postSit);
                            StøyInne pre_innestoy = presitutviklet.GetInnestøy(valgtKilde1);
                            StøyInne post_innestoy = postsitutviklet.GetInnestøy(valgtKilde1);
                            // Rooms with no post-situation entry for the first source add no rows.
                            if (post_innestoy != null)
                            {
                                foreach (Lydveg l in post_innestoy.lydveger)
                                {
                                    DataRow dr = dt3.NewRow();
                                    dr["idx"] = idx++;
                                    dr["romnavn"] = rom.navn;
                                    dr["romvolum"] = rom.volum;
                                    dr["rometterklang"] = rom.etterklangstid;
                                    // The room's summed levels are repeated on every row of that
                                    // room and rounded to whole numbers.
                                    dr["preLeq"] = Math.Round(rom.GetRomSit(preSit).sumStøy.FinnNivå("Leq").verdi);
                                    dr["postLeq"] = Math.Round(rom.GetRomSit(postSit).sumStøy.FinnNivå("Leq").verdi);
                                    dr["elementnavn"] = ElementKategori.elementkategoriindex[l.bygningselement.kategori].Split(new Char[] { '-' })[0].Trim();
                                    dr["himmelretning"] = l.fasadepunkt == null ? "-" : Himmelretning.himmelretninger.Find(h => h.val == l.fasadepunkt.fasaderetning).desc;
                                    dr["postKonstruksjon"] = l.bygningselement.beskrivelse;
                                    // Rw is read from the element's sound insulation levels and
                                    // added without rounding.
                                    dr["Rw"] = l.bygningselement.lydisolering.FinnNivå("Rw").verdi;
                                    dr["areal"] = l.areal;
                                    dt3.Rows.Add(dr);
                                }
                            }
                        }

                        //Hente bilder:
                        DataTable dt4 = new DataTable();
                        // The five image tables are rebuilt for this report, with the same classes
                        // and shape as in the owner report.
                        dt4.Columns.Add("idx", typeof(Int32));
                        dt4.PrimaryKey = new DataColumn[] { dt4.Columns["idx"] };
                        dt4.Columns.Add("bilde", typeof(Byte[]));
                        dt4.Columns.Add("bildetype", typeof(String));
                        var bilder_situasjon = HentBildeIndekser(pars, enBildeKlasse.UtendørsSituasjon);
                        for (int j = 0; j < bilder_situasjon.Count; j++)
                        {
                            Bilde currBilde = bygninger[i].bilder[bilder_situasjon[j]];
                            DataRow dr = dt4.NewRow();
                            dr["idx"] = bilder_situasjon[j];
                            dr["bilde"] = currBilde.getBildeData();
                            if (currBilde.bildeType == enBildeType.JPG)
                                dr["bildetype"] = "image/jpeg";
                            else if (currBilde.bildeType == enBildeType.BMP)
                                dr["bildetype"] = "image/bmp";
                            else if (currBilde.bildeType == enBildeType.PNG)
                                dr["bildetype"] = "image/png";
                            else if (currBilde.bildeType == enBildeType.GIF)
                                dr["bildetype"] = "image/gif";
                            else if (currBilde.bildeType == enBildeType.TIFF)
                                dr["bildetype"] = "image/tiff";
                            dt4.Rows.Add(dr);
                        }

                        DataTable dtu2 = new DataTable();
                        dtu2.Columns.Add("idx", typeof(Int32));
                        dtu2.PrimaryKey = new DataColumn[] { dtu2.Columns["idx"] };
                        dtu2.Columns.Add("bilde", typeof(Byte[]));
                        dtu2.Columns.Add("bildetype", typeof(String));
                        var bilder_uteplass2 = HentBildeIndekser(pars, enBildeKlasse.Uteplass);
                        for (int j = 0; j < bilder_uteplass2.Count; j++)
                        {
                            Bilde currBilde = bygninger[i].bilder[bilder_uteplass2[j]];
                            DataRow dr = dtu2.NewRow();
                            dr["idx"] = bilder_uteplass2[j];
                            dr["bilde"] = currBilde.getBildeData();
                            if (currBilde.bildeType == enBildeType.JPG)
                                dr["bildetype"] = "image/jpeg";
                            else if (currBilde.bildeType == enBildeType.BMP)
                                dr["bildetype"] = "image/bmp";
                            else if (currBilde.bildeType == enBildeType.PNG)
                                dr["bildetype"] = "image/png";
                            else if (currBilde.bildeType == enBildeType.GIF)
                                dr["bildetype"] = "image/gif";
                            else if (currBilde.bildeType == enBildeType.TIFF)
                                dr["bildetype"] = "image/tiff";
                            dtu2.Rows.Add(dr);
                        }

                        DataTable dte2 = new DataTable();
                        dte2.Columns.Add("idx", typeof(Int32));
                        dte2.PrimaryKey = new DataColumn[] { dte2.Columns["idx"] };
                        dte2.Columns.Add("bilde", typeof(Byte[]));
                        dte2.Columns.Add("bildetype", typeof(String));
                        var bilder_skjerming2 = HentBildeIndekser(pars, enBildeKlasse.UtendørsSkjerming);
                        for (int j = 0; j < bilder_skjerming2.Count; j++)
                        {
                            Bilde currBilde = bygninger[i].bilder[bilder_skjerming2[j]];
                            DataRow dr = dte2.NewRow();
                            dr["idx"] = bilder_skjerming2[j];
                            dr["bilde"] = currBilde.getBildeData();
                            if (currBilde.bildeType == enBildeType.JPG)
                                dr["bildetype"] = "image/jpeg";
                            else if (currBilde.bildeType == enBildeType.BMP)
                                dr["bildetype"] = "image/bmp";
                            else if (currBilde.bildeType == enBildeType.PNG)
                                dr["bildetype"] = "image/png";
                            else if (currBilde.bildeType == enBildeType.GIF)
                                dr["bildetype"] = "image/gif";
                            else if (currBilde.bildeType == enBildeType.TIFF)
                                dr["bildetype"] = "image/tiff";
                            dte2.Rows.Add(dr);
                        }

                        DataTable dtk2 = new DataTable();
                        dtk2.Columns.Add("idx", typeof(Int32));
                        dtk2.PrimaryKey = new DataColumn[] { dtk2.Columns["idx"] };
                        dtk2.Columns.Add("bilde", typeof(Byte[]));
                        dtk2.Columns.Add("bildetype", typeof(String));
                        var bilder_kart2 = HentBildeIndekser(pars, enBildeKlasse.Kart);
                        for (int j = 0; j < bilder_kart2.Count; j++)
                        {
                            Bilde currBilde = bygninger[i].bilder[bilder_kart2[j]];
                            DataRow dr = dtk2.NewRow();
                            dr["idx"] = bilder_kart2[j];
                            dr["bilde"] = currBilde.getBildeData();
                            if (currBilde.bildeType == enBildeType.JPG)
                                dr["bildetype"] = "image/jpeg";
                            else if (currBilde.bildeType == enBildeType.BMP)
                                dr["bildetype"] = "image/bmp";
                            else if (currBilde.bildeType == enBildeType.PNG)
                                dr["bildetype"] = "image/png";
                            else if (currBilde.bildeType == enBildeType.GIF)
                                dr["bildetype"] = "image/gif";
                            else if (currBilde.bildeType == enBildeType.TIFF)
                                dr["bildetype"] = "image/tiff";
                            dtk2.Rows.Add(dr);
                        }

                        DataTable dta2 = new DataTable();
                        dta2.Columns.Add("idx", typeof(Int32));
                        dta2.PrimaryKey = new DataColumn[] { dta2.Columns["idx"] };
                        dta2.Columns.Add("bilde", typeof(Byte[]));
                        dta2.Columns.Add("bildetype", typeof(String));
                        var bilder_annet2 = HentBildeIndekser(pars, enBildeKlasse.Annet);
                        for (int j = 0; j < bilder_annet2.Count; j++)
                        {
                            Bilde currBilde = bygninger[i].bilder[bilder_annet2[j]];
                            DataRow dr = dta2.NewRow();
                            dr["idx"] = bilder_annet2[j];
                            dr["bilde"] = currBilde.getBildeData();
                            if (currBilde.bildeType == enBildeType.JPG)
                                dr["bildetype"] = "image/jpeg";
                            else if (currBilde.bildeType == enBildeType.BMP)
                                dr["bildetype"] = "image/bmp";
                            else if (currBilde.bildeType == enBildeType.PNG)
                                dr["bildetype"] = "image/png";
                            else if (currBilde.bildeType == enBildeType.GIF)
                                dr["bildetype"] = "image/gif";
                            else if (currBilde.bildeType == enBildeType.TIFF)
                                dr["bildetype"] = "image/tiff";
                            dta2.Rows.Add(dr);
                        }

                        SBindingList<Situasjonskostnad> dskostnader = new SBindingList<Situasjonskostnad>();
                        // Costs are taken only from the building's measure for the post situation;
                        // without one, the cost list stays empty.
                        Tiltak valgtTiltak = currBygn2.FinnTiltak(postSit);
                        if (valgtTiltak != null)
                        {
                            foreach (Situasjonskostnad skt in valgtTiltak.kostnader)
                            {
                                // Each cost gets a fresh rappar table with the number of units and
                                // the number of units that have the post situation.
                                skt.rappar = new Hashtable();
                                skt.rappar.Add("antallBruksenheter", currBygn2.bruksenheter.Count);
                                // idx is reused as a counter. For example, with 3 units of which 2
                                // have a room with a post-situation entry,
                                // antallBruksenheterMedTiltak is 2. Every cost gets the same
                                // count.
                                idx = 0;
                                foreach (Bruksenhet benh in currBygn2.bruksenheter)
                                {
                                    // A unit counts once any of its rooms returns a non-null room
                                    // situation for the post situation.
                                    bool harTiltak = false;
                                    foreach (Rom rom in benh.rom)
                                        if (rom.GetRomSit(postSit) != null)
                                            harTiltak = true;
                                    if (harTiltak)
                                        idx++;
                                }
                                skt.rappar.Add("antallBruksenheterMedTiltak", idx);
                                dskostnader.Add(skt);
                            }
                        }

                        // Binds the datasets this report definition expects, including both facade
                        // element tables and the cost list.
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_bruksenheter", dsbruksenheter2));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_StøyInne", dsstoeyinne2));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Innemodul_tiltaksliste", dsttliste));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Veginfo", trafikk2));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("Rominfo", romInfo2));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("PreFasadeElementTabell", dt2));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("PostFasadeElementTabell", dt3));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("utendørssituasjon", dt4));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("uteplass", dtu2));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("uteskjerm", dte2));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("kart", dtk2));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("annet_bilder", dta2));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("kostnadsListe", dskostnader));
                        reportViewer1.LocalReport.DataSources.Add(new ReportDataSource("dummyData", new DataTable()));

                        // Same margins as the owner report: 0.6 inch at the sides and 0.5 inch at
                        // the top and bottom.
                        PageSettings ps4 = reportViewer1.GetPageSettings();
                        ps4.Margins.Left = 60;
                        ps4.Margins.Right = 60;
                        ps4.Margins.Top = 50;
                        ps4.Margins.Bottom = 50;
                        reportViewer1.SetPageSettings(ps4);

                        //Setting report-parametre:
                        List<ReportParameter> rp3s = new List<ReportParameter>();
                        rp3s.Add(new ReportParameter("advarsel", bDatoEndret.ToString()));
                        rp3s.Add(new ReportParameter("frekadvarsel", clsInMod.UseReducedSpectrum ? clsInMod.ReducedSpecTextReports : ""));
                        rp3s.Add(new ReportParameter("preSituasjonsnavn", preSit.navn));
                        rp3s.Add(new ReportParameter("postSituasjonsnavn", postSit.navn));
                        // As in the owner report, names come from pars, and a missing second
                        // source is shown as "-".
                        rp3s.Add(new ReportParameter("kilde1navn", kilde1));
                        if (kilde1liste.Count == 2)
                            rp3s.Add(new ReportParameter("kilde2navn", kilde2));
                        else
                            rp3s.Add(new ReportParameter("kilde2navn", "-"));
                        String headerlogo = pars["logo1"];
                        String footerlogo = pars["logo2"];
                        if (!File.Exists(headerlogo)) headerlogo = "";
                        if (!File.Exists(footerlogo)) footerlogo = "";
                        rp3s.Add(new ReportParameter("HeaderLogoPath", headerlogo));
                        rp3s.Add(new ReportParameter("FooterLogoPath", footerlogo));
                        String mantrafinfo2 = "true";  //Manuell-trafikk-info kommer først i dataTable-en, dvs at table har rows hvis manuell er bestemt
                        if (trafikk2.Rows.Count == 0)
                            mantrafinfo2 = "false";
                        rp3s.Add(new ReportParameter("ManuellTrafikkinfo", mantrafinfo2));
                        rp3s.Add(new ReportParameter("Trafikkinfo", currBygn2.kommentarer));

                        AddUserPar(rp3s, "FasadeChecked", pars);
                        AddUserPar(rp3s, "UteSkjermChecked", pars);
                        AddUserPar(rp3s, "UteplassChecked", pars);
                        AddUserPar(rp3s, "BalVentChecked", pars);
                        AddUserPar(rp3s, "AnnetChecked", pars);

                        String nordpil2 = pars["Nordpil"];
                        if (!File.Exists(nordpil2)) nordpil2 = "";
                        rp3s.Add(new ReportParameter("Nordpil", nordpil2));

                        reportViewer1.LocalReport.SetParameters(rp3s);
                        break;
                }
            }
            catch (Exception e)
            {
                // The flag makes frmRapport_Load close the form instead of rendering a half-built
                // report.
                error = true;
                // Cancels any processing the viewer may have started.
                reportViewer1.CancelRendering(0);
                // The error queue is shared, so writing to it is done under the common signal
                // lock.
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(InModSignal.ErrorQueue, "Rapport", "Feil ved generering av rapport: " + e.Message, "frmRapport");
                }
            }
        }

        /// <summary>
        /// Runs when the first rendering finishes and switches the viewer to print layout.
        /// </summary>
        private void reportViewer1_RenderingComplete(Object sender, RenderingCompleteEventArgs e)
        {
            // The handler removes itself; delegates with the same target and method compare equal.
            // After that, later renderings no longer force print layout, so a layout the user
            // picks stays.
            reportViewer1.RenderingComplete -= new RenderingCompleteEventHandler(reportViewer1_RenderingComplete);
            reportViewer1.SetDisplayMode(DisplayMode.PrintLayout);
        }

        /// <summary>
        /// Runs when the form loads. A build error closes the form at once; otherwise the report is
        /// processed with everything the constructor set up.
        /// </summary>
        private void frmRapport_Load(object sender, EventArgs e)
        {
            if (error)
            {
                this.Close();
                return;
            }
            // Starts report processing. RenderingComplete fires when it ends.
            reportViewer1.RefreshReport();
        }

        /// <summary>
        /// Sets userparam ('parnavn') into the provided list of reportparameters
        /// Precondition: userparams contains an entry with key 'parnavn'
        /// </summary>
        private void AddUserPar(List<ReportParameter> rps, String parnavn, 
                                Dictionary<String, String> userparams)
        {
            // Dictionary's indexer throws KeyNotFoundException for a missing key. In the
            // constructor that ends in the catch block and the form closes.
            rps.Add(new ReportParameter(parnavn, userparams[parnavn]));
        }

        /// <summary>
        /// Gives every subreport the measure types and cost entries held in the fields, whichever
        /// subreport is being processed. It is only subscribed in the detaljrapport case.
        /// </summary>
        private void LocalReport_SubreportProcessing(Object sender,
            SubreportProcessingEventArgs e)
        {
            e.DataSources.Add(new ReportDataSource("Innemodul_tiltaksliste", this.tiltakListe));
            e.DataSources.Add(new ReportDataSource("Innemodul_kostnader", this.kostnadsListe));
        }

        #region fyll datafelt ("rappar") for rapporten:
        /// <summary>
        /// Fyller rappar-felt i alle involverte objekter, avhengig av situasjon 'currSit' 
        /// og kilde 'currKilde'.
        /// Er det mer enn én kilde som ønskes presentert, vil f.eks. kildenavn være ønsket som
        /// parameter til funksjonen.
        /// Før denne metoden brukes, må det sikres at bygningen faktisk refererer til kilden og situasjonen.
        /// Det er valgfritt om det kalles både for situasjon 1 og 2 eller bare for én situasjon.
        /// </summary>
        private void FillRappar(Situasjon currSit, Kilde currKilde, Bygning b, bool BeholdTall = false)
        {
            // Builds a new table that replaces the building's rappar at the end, so keys from
            // earlier fills are gone.
            Hashtable ht = new Hashtable();
            // The owner name is taken from the first use unit only; a building with no units gets
            // no EIER key.
            if (b.bruksenheter.Count > 0)
                ht.Add("EIER", b.bruksenheter[0].eierNavn);

            foreach (Sammendrag s in b.sammendrag)
            {
                // Situations are matched by reference here, while sources are matched with ErLik.
                if (s.situasjon == currSit)
                {
                    foreach (SammendragK sk in s.sammendragK)
                    {
                        if (sk.kilde.ErLik(currKilde))
                        {
                            ht.Add("ANTALLBRUKSENHETER", s.antallBruksenheter);
                            ht.Add("ANTALLROM", s.antallRom);
                            ht.Add("DOMINERENDEBRUK", s.dominerendeBruk);
                            ht.Add("ANTALLPERSONER", s.antallPersoner);
                            ht.Add("ANTALLBOENHETER", s.antallBoenheter);
                            // With BeholdTall the raw doubles are kept; otherwise Level2String
                            // turns values of -998 or below into "-".
                            if (BeholdTall)
                            {
                                ht.Add("MAXLDENUTE", sk.maxLdenUte);
                                ht.Add("MAXLEQINNE", sk.maxLeqInne);
                                ht.Add("MAXL5AUTE", sk.maxL5AUte);
                                ht.Add("MAXNA45INNE", sk.maxNA45Inne);
                            }
                            else
                            {
                                ht.Add("MAXLDENUTE", Level2String(sk.maxLdenUte));
                                ht.Add("MAXLEQINNE", Level2String(sk.maxLeqInne));
                                ht.Add("MAXL5AUTE", Level2String(sk.maxL5AUte));
                                ht.Add("MAXNA45INNE", Level2String(sk.maxNA45Inne));
                            }
                            ht.Add("SPI", sk.SPI);
                            ht.Add("PSP", sk.PSP);
                            ht.Add("KOBLINGSID", sk.koblingsID);
                            ht.Add("SUMKOSTNADER", s.sumKostnader);
                        }
                    }
                }
            }

            // HARTILTAK is true only if a measure for the situation has at least one measure type.
            // A measure with an empty list still adds its date and description.
            bool harTiltak = false;
            foreach (Tiltak t in b.tiltak)
            {
                if (t.situasjon == currSit)
                {
                    ht.Add("TILTAKDATO", t.tiltakdato);
                    ht.Add("TILTAKBESKRIVELSE", t.beskrivelse);
                    if (t.tiltaksliste.Count > 0)
                        harTiltak = true;
                }
            }
            ht.Add("HARTILTAK", harTiltak);

            // MINLDENUTE is the smallest outdoor LDEN level over facade points for the source in
            // the situation. For example, levels 61.0, -999 and 58.3 give 58.3, and with no valid
            // level the value is "-".
            List<Double> verdier = new List<double>();
            foreach (Fasadepunkt fp in b.fasadepunkt)
            {

                if (fp.kilde.ErLik(currKilde))
                {
                    foreach (Utesituasjon utsit in fp.utesituasjoner)
                    {
                        if (utsit.situasjon == currSit)
                        {
                            Støynivå niv = utsit.utestøy.FinnNivå("LDEN");
                            // Values of -998 and below are treated as no level and left out of the
                            // minimum.
                            if (niv != null)
                                if (niv.verdi > -998) verdier.Add(niv.verdi);
                        }
                    }
                }
            }
            if (verdier.Count > 0)
                ht.Add("MINLDENUTE", verdier.Min());
            else
                ht.Add("MINLDENUTE", "-");

            // The finished table is assigned last, so report fields read only this call's keys.
            b.rappar = ht;
        }

        /// <summary>
        /// Gjør nivåverdi klar for presentasjon i rapport.
        /// </summary>
        /// <param name="level"> - støynivå som inn-verdi</param>
        Object Level2String(Double level)
        {
            // Returns the boxed number for real levels and "-" otherwise. For example, 55.2 stays
            // 55.2 and -999 becomes "-".
            if (level > -998)
                return level;
            else
                return "-";
        }

        /// <summary>
        /// Setter alle aktuelle parametre, for å utnytte rapporten til en og en bruksenhet.
        /// Trenger to situasjoner for å sette felt for både før og etter.
        /// </summary>
        private void FillRappar(String rapport, Situasjon preSit, Situasjon postSit, 
                                Kilde kilde1, Kilde kilde2, Bruksenhet bruksenh, Dictionary<String, String> pars)
        {
            // Fills the unit's rappar with address, contact and image fields. It then gives each
            // post-situation noise entry of each room a table with levels per direction and room
            // data, and rebuilds the rappar of post-situation measure types.
            Bygning b = bruksenh.bygning;
            Hashtable ht = new Hashtable();
            ht.Add("GNR", b.gårdsnummer);
            ht.Add("BNR", b.bruksnummer);
            ht.Add("ADRESSE", b.adresse);
            ht.Add("BRUKSENHETNUMMER", bruksenh.bruksenhetsnummer);
            ht.Add("KONTAKTPERSON", bruksenh.kontaktNavn);
            ht.Add("SAKREF", bruksenh.referanse);

            // Only the first photo index is used for the image field.
            List<int> enFoto = HentBildeIndekser(pars, enBildeKlasse.Foto);
            // detaljer_Lannerio uses the BILDE1 keys for the photo and leaves out map, screening
            // and other images. Other reports use the BYGNINGSFOTO keys.
            if (rapport == "detaljer_Lannerio")
            {
                if (enFoto.Count > 0)
                {
                    Bilde foto = b.bilder[enFoto[0]];
                    ht.Add("BILDE1EXIST", true.ToString());
                    ht.Add("BILDE1", foto.getBildeData());
                    ht.Add("BILDE1TYPE", foto.bildeType);
                }
                else
                    ht.Add("BILDE1EXIST", false.ToString());
            }
            else
            {
                if (enFoto.Count > 0)
                {
                    Bilde foto = b.bilder[enFoto[0]];
                    ht.Add("BYGNINGSFOTOEXIST", true.ToString());
                    ht.Add("BYGNINGSFOTO", foto.getBildeData());
                    ht.Add("BYGNINGSFOTOTYPE", foto.bildeType);
                }
                else
                    ht.Add("BYGNINGSFOTOEXIST", false.ToString());
            }

            // The first drawing becomes BILDE2 in every report that uses this overload.
            var enTegning = HentBildeIndekser(pars, enBildeKlasse.Tegning);
            if (enTegning.Count > 0)
            {
                Bilde tegning = b.bilder[enTegning[0]];
                ht.Add("BILDE2EXIST", true.ToString());
                ht.Add("BILDE2", tegning.getBildeData());
                ht.Add("BILDE2TYPE", tegning.bildeType);
            }
            else
                ht.Add("BILDE2EXIST", false.ToString());

            // Map, screening and "other" image fields are added only for reports other than
            // detaljer_Lannerio.
            if (rapport != "detaljer_Lannerio")
            {
                var enKart = HentBildeIndekser(pars, enBildeKlasse.Kart);
                if (enKart.Count > 0)
                {
                    Bilde kart = b.bilder[enKart[0]];
                    ht.Add("KARTEXIST", true.ToString());
                    ht.Add("KART", kart.getBildeData());
                    ht.Add("KARTTYPE", kart.bildeType);
                }
                else
                    ht.Add("KARTEXIST", false.ToString());

                var enSkjerming = HentBildeIndekser(pars, enBildeKlasse.UtendørsSkjerming);
                if (enSkjerming.Count > 0)
                {
                    Bilde skjerming = b.bilder[enSkjerming[0]];
                    ht.Add("UTESKJERMINGEXIST", true.ToString());
                    ht.Add("UTESKJERMING", skjerming.getBildeData());
                    ht.Add("UTESKJERMINGTYPE", skjerming.bildeType);
                }
                else
                    ht.Add("UTESKJERMINGEXIST", false.ToString());

                var enAnnen = HentBildeIndekser(pars, enBildeKlasse.Annet);
                if (enAnnen.Count > 0)
                {
                    Bilde annen = b.bilder[enAnnen[0]];
                    ht.Add("ANNETEXIST", true.ToString());
                    ht.Add("ANNET", annen.getBildeData());
                    ht.Add("ANNETTYPE", annen.bildeType);
                }
                else
                    ht.Add("ANNETEXIST", false.ToString());
            }

            ht.Add("BRUKSENHETBESKRIVELSE", bruksenh.beskrivelse);
            ht.Add("BYGNINGBESKRIVELSE", b.beskrivelse);
            ht.Add("EIER", bruksenh.eierNavn);
            ht.Add("TELEFON", bruksenh.kontaktTelefon);
            ht.Add("EPOST", bruksenh.kontakteMail_);
            ht.Add("BYGGID", b.bygningsnummer);
            ht.Add("BYGNINGSTYPE", b.bygningstypeNavn);
            // The build date is passed as a short date string in the current culture.
            ht.Add("BYGGEAAR", b.datoForBygning.ToShortDateString());

            // These measure flags are fixed values here, 1 or 0, and are not taken from pars.
            ht.Add("Tiltak_FasadeChecked", 1);
            ht.Add("Tiltak_UteskjermChecked", 0);
            ht.Add("Tiltak_UteplassChecked", 1);
            ht.Add("Tiltak_BalVentChecked", 1);
            ht.Add("Tiltak_AnnetChecked", 0);

            ht.Add("BYGNINGSBESKRIVELSE", b.beskrivelse);
            ht.Add("BYGNINGSDATAKOMMENTAR", b.kommentarer);

            // The unit's table is complete at this point; the loop below only sets tables on
            // rooms' noise entries and on measure types.
            bruksenh.rappar = ht;
            foreach (Rom rom in bruksenh.rom)
            {
                Romsituasjon romsitPost = rom.GetRomSit(postSit);
                Romsituasjon romsitPre = rom.GetRomSit(preSit);
                Hashtable ht2 = new Hashtable();
                // ht2 is created once per room and shared by every post-situation entry of that
                // room. Each entry's rappar points to the same table, which then holds both
                // UTENIVÅKILDE1 and UTENIVÅKILDE2.
                foreach (StøyInne stoyIn in romsitPost.innestøy)
                {
                    if (stoyIn.kilde.ErLik(kilde1))
                    {
                        String noiseoutstring = "";
                        // The string holds two lines of four values each, N/Ø/S/V and then
                        // NV/NØ/SV/SØ. For example: "55.2/-/60.1/-" followed by "-/-/-/-".
                        noiseoutstring += FinnHimmelretningNivå(stoyIn, enHimmelretning.Nord, postSit, kilde1);
                        noiseoutstring += "/" + FinnHimmelretningNivå(stoyIn, enHimmelretning.Øst, postSit, kilde1);
                        noiseoutstring += "/" + FinnHimmelretningNivå(stoyIn, enHimmelretning.Sør, postSit, kilde1);
                        noiseoutstring += "/" + FinnHimmelretningNivå(stoyIn, enHimmelretning.Vest, postSit, kilde1) + "\n";
                        noiseoutstring += FinnHimmelretningNivå(stoyIn, enHimmelretning.Nordvest, postSit, kilde1);
                        noiseoutstring += "/" + FinnHimmelretningNivå(stoyIn, enHimmelretning.Nordøst, postSit, kilde1);
                        noiseoutstring += "/" + FinnHimmelretningNivå(stoyIn, enHimmelretning.Sørvest, postSit, kilde1);
                        noiseoutstring += "/" + FinnHimmelretningNivå(stoyIn, enHimmelretning.Sørøst, postSit, kilde1);
                        ht2["UTENIVÅKILDE1"] = noiseoutstring;
                    }
                    else if (kilde2 != null && stoyIn.kilde.ErLik(kilde2))
                    {
                        String noiseoutstring = "";
                        noiseoutstring += FinnHimmelretningNivå(stoyIn, enHimmelretning.Nord, postSit, kilde2);
                        noiseoutstring += "/" + FinnHimmelretningNivå(stoyIn, enHimmelretning.Øst, postSit, kilde2);
                        noiseoutstring += "/" + FinnHimmelretningNivå(stoyIn, enHimmelretning.Sør, postSit, kilde2);
                        noiseoutstring += "/" + FinnHimmelretningNivå(stoyIn, enHimmelretning.Vest, postSit, kilde2) + "\n";
                        noiseoutstring += FinnHimmelretningNivå(stoyIn, enHimmelretning.Nordvest, postSit, kilde2);
                        noiseoutstring += "/" + FinnHimmelretningNivå(stoyIn, enHimmelretning.Nordøst, postSit, kilde2);
                        noiseoutstring += "/" + FinnHimmelretningNivå(stoyIn, enHimmelretning.Sørvest, postSit, kilde2);
                        noiseoutstring += "/" + FinnHimmelretningNivå(stoyIn, enHimmelretning.Sørøst, postSit, kilde2);
                        ht2["UTENIVÅKILDE2"] = noiseoutstring;
                    }
                    // These keys are rewritten on each pass with the same room values, so the
                    // shared table holds them whichever entry was last.
                    ht2["ROMNAVN"] = rom.navn;
                    ht2["SITUASJONSNAVN"] = romsitPost.situasjon.navn;
                    ht2["HOVEDKILDENAVN"] = romsitPost.hovedkilde != null ? romsitPost.hovedkilde.navn : "-";
                    ht2["ROMBESKRIVELSE"] = rom.GetRomSit(postSit).beskrivelse;

                    Støynivå nivå;
                    // A missing level or one of -998 or below becomes "-"; otherwise it is rounded
                    // to one decimal.
                    nivå = romsitPost.sumStøy.FinnNivå("LEQ");
                    if (nivå != null && nivå.verdi > -998)
                        ht2["POSTINNENIVÅ"] = Math.Round(nivå.verdi, 1);
                    else
                        ht2["POSTINNENIVÅ"] = "-";

                    nivå = romsitPre.sumStøy.FinnNivå("LEQ");
                    if (nivå != null && nivå.verdi > -998)
                        ht2["PREINNENIVÅ"] = Math.Round(nivå.verdi, 1);
                    else
                        ht2["PREINNENIVÅ"] = "-";

                    Tiltak til = b.FinnTiltak(postSit);
                    ht2["TILTAKBESKRIVELSE"] = til != null ? til.beskrivelse : "";
                    stoyIn.rappar = ht2;

                    // Measure-type tables are rebuilt on every pass through the room and entry
                    // loops. The last assignment is what remains.
                    foreach (Tiltak t in b.tiltak)
                    {
                        if (t.situasjon == postSit)
                            foreach (Tiltakstype tt in t.tiltaksliste)
                            {
                                Hashtable ht3 = new Hashtable();
                                ht3.Add("TILTAKTYPEBESKRIVELSE", tt.type.parameterbeskrivelse);
                                ht3.Add("TILTAKMÅLEENHET", tt.type.måleenhet);
                                ht3.Add("TILTAKBESKRIVELSE", t.beskrivelse);
                                ht3.Add("SITUASJONSNAVN", t.situasjon.navn);
                                tt.rappar = ht3;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Gives each per-source summary row its own table, with building number, situation,
        /// source, summary maxima and up to three images.
        /// </summary>
        private void FillRappar(Sammendrag s, Dictionary<String, String> pars)
        {
            foreach (SammendragK sk in s.sammendragK)
            {
                Hashtable ht = new Hashtable();
                ht.Add("BYGNINGSNUMMER", s.bygning.bygningsnummer);
                ht.Add("SITUASJONSNAVN", s.situasjon.navn);
                ht.Add("KILDENAVN", sk.kilde.navn);
                // b is the building reached through the summary row's own summary; it provides the
                // image list.
                Bygning b = sk.sammendrag.bygning;
                ht.Add("SUMMAXLEQINNE", s.maxLeqInne);
                ht.Add("SUMMAXNA45INNE", s.maxNA45Inne);
                ht.Add("SUMMAXLMAXINNE", s.maxLmaxInne);
                ht.Add("SUMKOSTNADER", s.sumKostnader);

                // Images are numbered differently here than in the unit overload: BILDE1 is the
                // photo, BILDE2 the map and BILDE3 the drawing.
                List<int> enFoto = HentBildeIndekser(pars, enBildeKlasse.Foto);
                if (enFoto.Count > 0)
                {
                    Bilde foto = b.bilder[enFoto[0]];
                    ht.Add("BILDE1EXIST", true.ToString());
                    ht.Add("BILDE1", foto.getBildeData());
                    ht.Add("BILDE1TYPE", foto.bildeType);
                }
                else
                    ht.Add("BILDE1EXIST", false.ToString());

                var enKart = HentBildeIndekser(pars, enBildeKlasse.Kart);
                if (enKart.Count > 0)
                {
                    Bilde kart = b.bilder[enKart[0]];
                    ht.Add("BILDE2EXIST", true.ToString());
                    ht.Add("BILDE2", kart.getBildeData());
                    ht.Add("BILDE2TYPE", kart.bildeType);
                }
                else
                    ht.Add("BILDE2EXIST", false.ToString());

                var enTegning = HentBildeIndekser(pars, enBildeKlasse.Tegning);
                if (enTegning.Count > 0)
                {
                    Bilde tegning = b.bilder[enTegning[0]];
                    ht.Add("BILDE3EXIST", true.ToString());
                    ht.Add("BILDE3", tegning.getBildeData());
                    ht.Add("BILDE3TYPE", tegning.bildeType);
                }
                else
                    ht.Add("BILDE3EXIST", false.ToString());

                sk.rappar = ht;
            }
        }

        /// <summary>
        /// Each measure type of the measure gets a table with the measure's situation, date and
        /// descriptions. Each cost gets one with only the situation name.
        /// </summary>
        private void FillRappar(Tiltak tiltak)
        {
            foreach (Tiltakstype tt in tiltak.tiltaksliste)
            {
                Hashtable ht = new Hashtable();
                ht.Add("SITUASJONSNAVN", tiltak.situasjon.navn);
                ht.Add("TILTAKDATO", tiltak.tiltakdato);
                ht.Add("TILTAKTYPEBESKRIVELSE", tt.type.parameterbeskrivelse);
                ht.Add("TILTAKBESKRIVELSE", tiltak.beskrivelse);
                tt.rappar = ht;
            }
            foreach (Situasjonskostnad skt in tiltak.kostnader)
            {
                Hashtable ht = new Hashtable();
                ht.Add("SITUASJONSNAVN", tiltak.situasjon.navn);
                skt.rappar = ht;
            }
        }

        /// <summary>
        /// Setter alle aktuelle parametre, for å utnytte rapporten til en og en bruksenhet.
        /// Trenger to situasjoner for å sette felt for både før og etter.
        /// </summary>
        private void FillRappar(Bruksenhet benh, bool first, Situasjon presit, Situasjon postsit, Kilde kilde, 
                                Dictionary<String,String> pars)
        {
            // Adds to the building's existing rappar, so the building-level FillRappar must have
            // run first for this building.
            Bygning b = benh.bygning;
            // Building-level keys are added only on the first unit, because Hashtable.Add throws
            // on a key that is already there.
            if (first)
            {
                foreach (Tiltak t in b.tiltak)
                {
                    if (t.situasjon.ErLik(postsit))
                    {
                        b.rappar.Add("ETTERBESKRIVELSE", t.beskrivelse);
                        foreach (Tiltakstype tt in t.tiltaksliste)
                        {
                            // These flags are set with the indexer, so several matching types do
                            // no harm. When no type matches, the key is simply absent.
                            if (tt.type.parameternavn.Equals("BalVent"))
                                b.rappar["VENTILASJONEXIST"] = true;

                            if (tt.type.parameternavn.Equals("IsolUte") || tt.type.parameternavn.Equals("IsolInne") ||
                                tt.type.parameternavn.Equals("Vindu") || tt.type.parameternavn.Equals("Ventil"))
                                b.rappar["FASADEENDRING"] = true;
                            if (tt.type.parameternavn.Equals("LokSkjerm") || tt.type.parameternavn.Equals("VegSkjerm") ||
                                tt.type.parameternavn.Equals("Voll") || tt.type.parameternavn.Equals("TrafReg")
                                || tt.type.parameternavn.Equals("Vegdekke"))
                                b.rappar["UTETILTAK"] = true;
                        }
                    }
                }
                
                // The first photo, map and drawing indices fill the FASADEBILDE1, KARTBILDE1 and
                // SKISSEBILDE1 fields.
                List<int> enFoto = HentBildeIndekser(pars, enBildeKlasse.Foto);
                if (enFoto.Count > 0)
                {
                    Bilde foto = b.bilder[enFoto[0]];
                    b.rappar.Add("FASADEBILDE1EXIST", true.ToString());
                    b.rappar.Add("FASADEBILDE1", foto.getBildeData());
                    b.rappar.Add("FASADEBILDE1TYPE", foto.bildeType);
                }
                else
                    b.rappar.Add("FASADEBILDE1EXIST", false.ToString());

                var enKart = HentBildeIndekser(pars, enBildeKlasse.Kart);
                if (enKart.Count > 0)
                {
                    Bilde kart = b.bilder[enKart[0]];
                    b.rappar.Add("KARTBILDE1EXIST", true.ToString());
                    b.rappar.Add("KARTBILDE1", kart.getBildeData());
                    b.rappar.Add("KARTBILDE1TYPE", kart.bildeType);
                }
                else
                    b.rappar.Add("KARTBILDE1EXIST", false.ToString());

                // Up to four drawings are used in order. For example, with two drawing indices,
                // SKISSEBILDE1 and SKISSEBILDE2 exist and SKISSEBILDE3EXIST and SKISSEBILDE4EXIST
                // are "False".
                var enSkisse = HentBildeIndekser(pars, enBildeKlasse.Tegning);
                if (enSkisse.Count > 0)
                {
                    Bilde skisse = b.bilder[enSkisse[0]];
                    b.rappar.Add("SKISSEBILDE1EXIST", true.ToString());
                    b.rappar.Add("SKISSEBILDE1", skisse.getBildeData());
                    b.rappar.Add("SKISSEBILDE1TYPE", skisse.bildeType);
                    b.rappar.Add("SKISSEBILDE1BESKRIVELSE", skisse.beskrivelse);
                }
                else
                    b.rappar.Add("SKISSEBILDE1EXIST", false.ToString());

                if (enSkisse.Count > 1)
                {
                    Bilde skisse = b.bilder[enSkisse[1]];
                    b.rappar.Add("SKISSEBILDE2EXIST", true.ToString());
                    b.rappar.Add("SKISSEBILDE2", skisse.getBildeData());
                    b.rappar.Add("SKISSEBILDE2TYPE", skisse.bildeType);
                    b.rappar.Add("SKISSEBILDE2BESKRIVELSE", skisse.beskrivelse);
                }
                else
                    b.rappar.Add("SKISSEBILDE2EXIST", false.ToString());

                if (enSkisse.Count > 2)
                {
                    Bilde skisse = b.bilder[enSkisse[2]];
                    b.rappar.Add("SKISSEBILDE3EXIST", true.ToString());
                    b.rappar.Add("SKISSEBILDE3", skisse.getBildeData());
                    b.rappar.Add("SKISSEBILDE3TYPE", skisse.bildeType);
                    b.rappar.Add("SKISSEBILDE3BESKRIVELSE", skisse.beskrivelse);
                }
                else
                    b.rappar.Add("SKISSEBILDE3EXIST", false.ToString());

                if (enSkisse.Count > 3)
                {
                    Bilde skisse = b.bilder[enSkisse[3]];
                    b.rappar.Add("SKISSEBILDE4EXIST", true.ToString());
                    b.rappar.Add("SKISSEBILDE4", skisse.getBildeData());
                    b.rappar.Add("SKISSEBILDE4TYPE", skisse.bildeType);
                    b.rappar.Add("SKISSEBILDE4BESKRIVELSE", skisse.beskrivelse);
                }
                else
                    b.rappar.Add("SKISSEBILDE4EXIST", false.ToString());
            }

            // Every room of the unit gets a new table with the pre and post indoor levels for the
            // one source.
            foreach (Rom rom in benh.rom)
            {
                Hashtable ht = new Hashtable();
                Romsituasjon preutv = rom.GetRomSit(presit);
                Romsituasjon postutv = rom.GetRomSit(postsit);
                Støynivå nivå;
                // Without a pre situation the level is "-". With a pre situation but no entry for
                // the source, LPAPRE is not added at all.
                if (preutv != null)
                {
                    foreach (StøyInne s in preutv.innestøy)
                    {
                        if (s.kilde.ErLik(kilde))
                        {
                            nivå = s.innestøy.FinnNivå("Leq");
                            if (nivå != null && nivå.verdi > -998)
                                ht.Add("LPAPRE", Math.Round(nivå.verdi, 1));
                            else
                                ht.Add("LPAPRE", "-");
                        }
                    }
                }
                else
                    ht.Add("LPAPRE", "-");

                if (postutv != null)
                {
                    ht.Add("BESKRIVELSE", postutv.beskrivelse);
                    foreach (StøyInne s in postutv.innestøy)
                    {
                        if (s.kilde.ErLik(kilde))
                        {
                            nivå = s.innestøy.FinnNivå("Leq");
                            if (nivå != null && nivå.verdi > -998)
                                ht.Add("LPAPOST", Math.Round(nivå.verdi, 1));
                            else
                                ht.Add("LPAPOST", "-");
                        }
                    }
                }
                else
                {
                    // A room without a post situation gets "???" as description and "-" as level.
                    ht.Add("BESKRIVELSE", "???");
                    ht.Add("LPAPOST", "-");
                }

                rom.rappar = ht;
            }
        }

        /// <summary>
        /// Fills the building's rappar for one unit of the neighbour report, and the rappar of each
        /// of its rooms. MAXLDENUTE is the highest pre-situation outdoor LDEN level reached through
        /// the rooms' sound paths.
        /// </summary>
        private void FillRappar(Bruksenhet benh, Situasjon presit, Situasjon postsit, Kilde kld,
                                Dictionary<String, String> pars)
        {
            Bygning b = benh.bygning;
            // Clearing first lets this overload add its keys with Add even if the table was filled
            // before.
            b.rappar.Clear();
            b.rappar.Add("BESKRIVELSE", benh.beskrivelse);
            b.rappar.Add("EIER", benh.eierNavn);
            b.rappar.Add("SAKREF", benh.referanse);

            foreach (Tiltak t in b.tiltak)
            {
                if (t.situasjon.ErLik(postsit))
                {
                    b.rappar.Add("ETTERBESKRIVELSE", t.beskrivelse);
                    foreach (Tiltakstype tt in t.tiltaksliste)
                    {
                        // Only facade-related measure types set a flag here; ventilation and
                        // outdoor flags are not computed in this overload.
                        if (tt.type.parameternavn.Equals("IsolUte") || tt.type.parameternavn.Equals("IsolInne") ||
                            tt.type.parameternavn.Equals("Vindu") || tt.type.parameternavn.Equals("Ventil"))
                            b.rappar["FASADEENDRING"] = true;
                    }
                }
            }

            List<int> enFoto = HentBildeIndekser(pars, enBildeKlasse.Foto);
            if (enFoto.Count > 0)
            {
                Bilde foto = b.bilder[enFoto[0]];
                b.rappar.Add("FASADEBILDE1EXIST", true.ToString());
                b.rappar.Add("FASADEBILDE1", foto.getBildeData());
                b.rappar.Add("FASADEBILDE1TYPE", foto.bildeType);
            }
            else
                b.rappar.Add("FASADEBILDE1EXIST", false.ToString());

            var enKart = HentBildeIndekser(pars, enBildeKlasse.Kart);
            if (enKart.Count > 0)
            {
                Bilde kart = b.bilder[enKart[0]];
                b.rappar.Add("KARTBILDE1EXIST", true.ToString());
                b.rappar.Add("KARTBILDE1", kart.getBildeData());
                b.rappar.Add("KARTBILDE1TYPE", kart.bildeType);
            }
            else
                b.rappar.Add("KARTBILDE1EXIST", false.ToString());

            var enSkisse = HentBildeIndekser(pars, enBildeKlasse.Tegning);
            if (enSkisse.Count > 0)
            {
                Bilde skisse = b.bilder[enSkisse[0]];
                b.rappar.Add("SKISSEBILDE1EXIST", true.ToString());
                b.rappar.Add("SKISSEBILDE1", skisse.getBildeData());
                b.rappar.Add("SKISSEBILDE1TYPE", skisse.bildeType);
                b.rappar.Add("SKISSEBILDE1BESKRIVELSE", skisse.beskrivelse);
            }
            else
                b.rappar.Add("SKISSEBILDE1EXIST", false.ToString());

            if (enSkisse.Count > 1)
            {
                Bilde skisse = b.bilder[enSkisse[1]];
                b.rappar.Add("SKISSEBILDE2EXIST", true.ToString());
                b.rappar.Add("SKISSEBILDE2", skisse.getBildeData());
                b.rappar.Add("SKISSEBILDE2TYPE", skisse.bildeType);
                b.rappar.Add("SKISSEBILDE2BESKRIVELSE", skisse.beskrivelse);
            }
            else
                b.rappar.Add("SKISSEBILDE2EXIST", false.ToString());

            if (enSkisse.Count > 2)
            {
                Bilde skisse = b.bilder[enSkisse[2]];
                b.rappar.Add("SKISSEBILDE3EXIST", true.ToString());
                b.rappar.Add("SKISSEBILDE3", skisse.getBildeData());
                b.rappar.Add("SKISSEBILDE3TYPE", skisse.bildeType);
                b.rappar.Add("SKISSEBILDE3BESKRIVELSE", skisse.beskrivelse);
            }
            else
                b.rappar.Add("SKISSEBILDE3EXIST", false.ToString());

            if (enSkisse.Count > 3)
            {
                Bilde skisse = b.bilder[enSkisse[3]];
                b.rappar.Add("SKISSEBILDE4EXIST", true.ToString());
                b.rappar.Add("SKISSEBILDE4", skisse.getBildeData());
                b.rappar.Add("SKISSEBILDE4TYPE", skisse.bildeType);
                b.rappar.Add("SKISSEBILDE4BESKRIVELSE", skisse.beskrivelse);
            }
            else
                b.rappar.Add("SKISSEBILDE4EXIST", false.ToString());


            // Starts at -999, so any valid level above it replaces the value. When none is found,
            // the result stays at or below -998 and is shown as "-".
            Double maksverdi = -999;
            foreach (Rom rom in benh.rom)
            {
                Hashtable ht = new Hashtable();
                Romsituasjon preutv = rom.GetRomSit(presit);
                Romsituasjon postutv = rom.GetRomSit(postsit);
                Støynivå nivå;
                if (preutv != null)
                {
                    foreach (StøyInne stoyinn in preutv.innestøy)
                    {
                        if (stoyinn.kilde.ErLik(kld))
                        {
                            nivå = stoyinn.innestøy.FinnNivå("Leq");
                            if (nivå != null && nivå.verdi > -998)
                                ht.Add("LPAPRE", Math.Round(nivå.verdi, 1));
                            else
                                ht.Add("LPAPRE", "-");

                            // Only sound paths with a facade point and an outdoor situation for
                            // the pre situation contribute their LDEN level to the maximum.
                            foreach (Lydveg lvg in stoyinn.lydveger)
                            {
                                if (lvg.fasadepunkt != null)
                                {
                                    Utesituasjon utesit = lvg.fasadepunkt.GetUtSit(presit);
                                    if (utesit != null)
                                    {
                                        nivå = utesit.utestøy.FinnNivå("LDEN");
                                        if (nivå != null)
                                            if (nivå.verdi > maksverdi) maksverdi = nivå.verdi;
                                    }
                                }
                            }
                            // The break stops after the first entry matching the source, so a room
                            // contributes through one entry only.
                            break;
                        }
                    }
                }
                else
                    ht.Add("LPAPRE", "-");

                if (postutv != null)
                {
                    ht.Add("BESKRIVELSE", postutv.beskrivelse);
                    foreach (StøyInne stoyinn in postutv.innestøy)
                    {
                        if (stoyinn.kilde.ErLik(kld))
                        {
                            nivå = stoyinn.innestøy.FinnNivå("Leq");
                            if (nivå != null && nivå.verdi > -998)
                                ht.Add("LPAPOST", Math.Round(nivå.verdi, 1));
                            else
                                ht.Add("LPAPOST", "-");
                        }
                    }
                }
                else
                {
                    ht.Add("BESKRIVELSE", "???");
                    ht.Add("LPAPOST", "-");
                }

                rom.rappar = ht;
            }

            // The maximum is formatted with one decimal, for example 62.345 gives "62.3", in the
            // current culture's number format.
            String maksverdistr;
            if (maksverdi > -998)
                maksverdistr = maksverdi.ToString("0.0");
            else
                maksverdistr = "-";
            b.rappar.Add("MAXLDENUTE", maksverdistr); 
        }

        /// <summary>
        /// Henter indekser til bilder av typen 'klasse' i bildelisten
        /// </summary>
        private List<int> HentBildeIndekser(Dictionary<String, String> pars, enBildeKlasse klasse)
        {
            // Reads the entry "grafikk_" plus the class's integer value from pars. That entry
            // holds space-separated image indices. For example, " 4  7" gives [4, 7], and a
            // missing key gives an empty list. A token that is not a number makes Convert.ToInt32
            // throw.
            List<int> retur = new List<int>();
            var csklasse = "grafikk_" + (int)klasse;
            if (!pars.ContainsKey(csklasse))
                return retur;
            var idxString = pars[csklasse].Split(new Char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
            foreach (String s in idxString)
            {
                retur.Add(Convert.ToInt32(s));
            }
            return retur;
        }

        /// <summary>
        /// Returnerer inn-nivåverdi i gitt himmelretning for gitt kilde
        /// </summary>
        private String FinnHimmelretningNivå(StøyInne noisein, enHimmelretning enH, Situasjon valgtSit, Kilde valgtKilde)
        {
            // Takes the outdoor LEQ level of the chosen situation at each facade point that faces
            // the given direction and is reached by a sound path. It returns the highest one,
            // rounded to one decimal. For example, 61.24 and 63.46 give "63.5"; when there are
            // none it gives "-".
            String retur;
            List<Double> vlista = new List<Double>();
            for (int i = 0; i < noisein.lydveger.Count; i++)
            {
                if (noisein.lydveger[i].fasadepunkt != null)
                    if (noisein.lydveger[i].fasadepunkt.fasaderetning == enH)
                    {
                        Støynivå s = noisein.lydveger[i].fasadepunkt.GetUtSit(valgtSit).utestøy.FinnNivå("LEQ");
                        if (s != null && s.verdi > -998)
                            vlista.Add(s.verdi);
                    }
            }
            if (vlista.Count > 0)
                retur = (Math.Round(vlista.Max(), 1)).ToString();
            else
                retur = "-";
            return retur;
        }
        #endregion

        #region disposing

        /// <summary>
        /// Disposes the designer container's components before the base form's own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the viewer, the help provider and the hidden menu, docks the viewer to fill the
        /// form, and hooks frmRapport_Load to the Load event.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmRapport));
            this.reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
            this.helpRapp = new System.Windows.Forms.HelpProvider();
            this.dummyMenu = new System.Windows.Forms.MenuStrip();
            this.SuspendLayout();
            // 
            // reportViewer1
            // 
            this.reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportViewer1.Location = new System.Drawing.Point(0, 0);
            this.reportViewer1.Name = "reportViewer1";
            this.reportViewer1.Size = new System.Drawing.Size(665, 320);
            this.reportViewer1.TabIndex = 0;
            // 
            // helpRapp
            // 
            this.helpRapp.HelpNamespace = "Rapporter.htm";
            // 
            // dummyMenu
            // 
            this.dummyMenu.Location = new System.Drawing.Point(0, 0);
            this.dummyMenu.Name = "dummyMenu";
            this.dummyMenu.Size = new System.Drawing.Size(665, 24);
            this.dummyMenu.TabIndex = 13;
            this.dummyMenu.Text = "menuStrip1";
            this.dummyMenu.Visible = false;
            // 
            // frmRapport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(665, 320);
            this.Controls.Add(this.dummyMenu);
            this.Controls.Add(this.reportViewer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmRapport";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmRapport";
            this.Load += new System.EventHandler(this.frmRapport_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Opens the report help page, built from the configured help folder path plus the help
        /// provider's namespace file name.
        /// </summary>
        private void TSHjelp_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, InModSignal.InModKonfig.oppsett.GetPath("Hjelp") + "/" + helpRapp.HelpNamespace);
        }
    }
}
