using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using Microsoft.VisualBasic;

using CommonUtils;

namespace Innemodul
{
    /// <summary>
    /// Klasse for importrutiner
    /// </summary>
    public partial class clsImport
    {
        /// <summary>
        /// Navn på modul
        /// </summary>
        private static string ModName = "clsXPImport";
        #region Constants
        /// <summary>
        /// Std verdi for volum
        /// </summary>
        private const double StdVolum = 30.0;
        /// <summary>
        /// Std verdi for etterklangsareal
        /// </summary>
        private const double StdEtterklang = 0.55;
        /// <summary>
        /// Std verdi for vegg areal
        /// </summary>
        private const double StdArealVegg = 7.5;
        /// <summary>
        /// Std verdi for vindus areal
        /// </summary>
        private const double StdArealVindu = 2.5;
        #endregion

        /// <summary>
        /// Datamodell for innmeldinger
        /// </summary>
        private clsSignal InModSignal;
        /// <summary>
        /// Bygninger
        /// </summary>
        private SBindingList<Bygning> InModBygninger;
        /// <summary>
        /// Konstruksjoner
        /// </summary>
        private SBindingList<Bygningselement> InModKonstruk;
        /// <summary>
        /// Tråd
        /// </summary>
        private BackgroundWorker backwork;

        #region Public store variabler - brukes til sammenstilling av lydspekter pga batch-kalk

        /// <summary>
        /// Dummy-spekter, der alle framføringslinjekomponentene har satt '-1'
        /// (tallet '-1' er tolket som at vegprosjektmodulen i NORSTØY er informert om 
        /// at elementet har flere 1/3-oktavbånd vekk fra referanselytte)
        /// </summary>
        public static double[] DummyElemSpekt;
        /// <summary>
        /// Source-tag for framføringslinje som angitt i source-nodes innleses ved 'ImporterForelesTagSpekter()'
        /// </summary>
        public static List<string> VegSpektTag = new List<string>();
        /// <summary>
        /// Antall spekter med lastsekk-dim, som er lest av source-nodene, for framføringslinje
        /// </summary>
        public static int VegSpektHCCount = 0;
        /// <summary>
        /// Samlelisten for alle innleste lastsekk-spekter, for framføringslinje
        /// (tom dersom ingen er angitt)
        /// </summary>
        public static List<double[]> VegSpektA = new List<double[]>();

        /// <summary>
        /// Source-tag for togframføringslinje som angitt i source-nodes innleses 
        /// ved 'ImporterForelesTagSpekter()' (jernbanevegformålet i klasse
        /// 'enGeoTyp' i NORSTØY)
        /// </summary>
        public static List<string> JBSpektTag = new List<string>();
        /// <summary>
        /// Antall spekter med lastsekk-dim, som er lest av source-nodene, for togframføringslinje
        /// </summary>
        public static int JBSpektHCCount = 0;
        /// <summary>
        /// Samlelisten for alle innleste lastsekk-spekter, for togframføringslinje
        /// (tom dersom ingen er angitt)
        /// </summary>
        public static List<double[]> JBSpektA = new List<double[]>();

        /// <summary>
        /// Source-tag for flystøyelement (flyfraktrute, forbindelseslinje for fraktrute eller
        /// luftfartslinje) som angitt i source-nodes innleses ved 'ImporterForelesTagSpekter()'
        /// </summary>
        public static List<string> FlySpektTag = new List<string>();
        /// <summary>
        /// Antall spekter med lastsekkidentifikator, som er lest av source-nodene, for
        /// flystøyelement
        /// </summary>
        public static int FlySpektHCCount = 0;
        /// <summary>
        /// Samlelisten for alle innleste lastsekk-spekter, for flystøyelement
        /// (tom dersom ingen er angitt)
        /// </summary>
        public static List<double[]> FlySpektA = new List<double[]>();

        /// <summary>
        /// Source-tag for punktbygning som angitt i source-nodes innleses ved 'ImporterForelesTagSpekter()'.
        /// Denne kommunikasjonen anvendes også for å overføre andre tilleggs-støykilder i InnEmisjonsmodulen.
        /// Akkurat nå er bare industribygningen et annet objekt. Denne har som konsekvens at bygningen ikke kan
        /// endre sitt støybidrag i rekkefølgeanalyser
        /// </summary>
        public static List<string> AnnetSpektTag = new List<string>();
        /// <summary>
        /// Antall spekter med lastsekkidentifikator, som er lest av source-nodene, for
        /// punktbygning. Denne kommunikasjonen anvendes også for å overføre andre tilleggs-støykilder i
        /// InnEmisjonsmodulen. Akkurat nå er bare industribygningen et annet objekt. Denne har som konsekvens
        /// at bygningen ikke kan endre sitt støybidrag i rekkefølgeanalyser
        /// </summary>
        public static int AnnetSpektHCCount = 0;
        /// <summary>
        /// Samlelisten for alle innleste lastsekk-spekter, for punktbygning.
        /// Denne kommunikasjonen anvendes også for å overføre andre tilleggs-støykilder i
        /// InnEmisjonsmodulen. Akkurat nå er bare industribygningen et annet objekt. Denne har som konsekvens
        /// at bygningen ikke kan endre sitt støybidrag i rekkefølgeanalyser
        /// (tom dersom ingen er angitt)
        /// </summary>
        public static List<double[]> AnnetSpektA = new List<double[]>();
        #endregion

        /// <summary>
        /// Objekter for dialog
        /// </summary>
        private OpenFileDialog openf = new OpenFileDialog();
        private SaveFileDialog savef = new SaveFileDialog();

        /// <summary>
        /// Konstruktør
        /// </summary>
        public clsImport(clsSignal RefSignal, SBindingList<Bygning> RefBygninger, SBindingList<Bygningselement> RefKonstruksjoner)
        {
            InModSignal = RefSignal;
            InModBygninger = RefBygninger;
            InModKonstruk = RefKonstruksjoner;
        }

        /// <summary>
        /// Utfører import eller eksport
        /// </summary>
        /// <param name="src">External data source eller eksport</param>
        /// <param name="fletting">Flettemetode (ignoreres for eksport)</param>
        /// <param name="bredde">Databredde på datafilene som importeres/databreden som eksporteres</param>
        /// <param name="filnavn">Fra hvilken fil importen/eksporten skal foregå</param>
        /// <param name="sitcopy">Hvor bygninger skal flettes inn dersom flettemetode er 
        /// 'TilSituasjon1' eller 'TilSituasjon2' ('') når ingen av disse flettemetodene velges.
        /// 'PUNKT-OVER-SITUASJONSNAVN[; Neste flettedirektiv...]', f.eks.: '2021; 2025' </param>
        /// <param name="IsBatch">Ja når kalkulator-skallet er på batch-modus</param>
        public void OnImport(enImpSource src, enFletting fletting, enDatabredde bredde, string filnavn, string sitcopy, int idxS = -1, int idxE = -1, bool IsBatch = false)
        {
            // Datadeklarasjoner
            Hashtable dt = new Hashtable();
            int updflag = 0;
            // This default is passed on as "CSysSource" unchanged whenever the coordinate-system
            // dialog is not shown, which includes batch mode and sources that never set ZoneSpm.
            int UTMzOfData = 25833;
            string filen = filnavn.Trim();
            string fSrc = "";
            string fDest = "";
            string TypName = "";
            bool OKflag = true;
            bool ZoneSpm = false;
            bool flSpm = false;
            DialogResult dresult;
            enFletting FlettingDefault = enFletting.NullstillErstatt;

            try
            {
                // The status and queue fields of InModSignal are shared with other threads. Every
                // access here goes through SignalLock.
                lock (clsInMod.SignalLock)
                {
                    // IOError is cleared first so that a failure from an earlier run is not
                    // reported for this one.
                    InModSignal.InModStatus.IOError = false;
                }

                // Oppsett datatabell
                dt.Add("src", src);
                dt.Add("arbeid", InModBygninger);
                dt.Add("konstr", InModKonstruk);
                // This records the data width of the buildings already in memory, before bredde is
                // possibly changed by the width dialog. The worker gets both "abredde" and
                // "bredde".
                dt.Add("abredde", InModSignal.InModKonfig.konfig.databredde);
                dt.Add("idxS", idxS);
                dt.Add("idxE", idxE);
                dt.Add("isBatch", IsBatch);

                if (src == enImpSource.ByggFil)
                {
                    #region Import bygninger fra fil

                    // Importer fra fil
                    if (filen.Length == 0)
                    {
                        openf.Title = "Velg fil som bygninger skal importeres fra";
                        openf.Filter = "Data files (*.dat)|*.dat|All files (*.*)|*.*";
                        openf.FileName = "";
                        dresult = openf.ShowDialog();
                        // Cancelling keeps the empty file name. OKflag false stops every later
                        // dialog and the worker.
                        OKflag = (dresult == DialogResult.OK);
                        flSpm = true;
                        ZoneSpm = true;
                        filen = openf.FileName;
                        FlettingDefault = enFletting.NullstillErstatt;
                    }
                    // "fil" is added even when the dialog was cancelled and the name is empty.
                    // OKflag then stops the run before the worker starts.
                    dt.Add("fil", filen);

                    TypName = "Bygning";
                    fSrc = "fra fil";
                    fDest = "i minnet";
                    #endregion
                }

                else if (src == enImpSource.SPLIT_ByggFil)
                {
                    #region Dele opp bygningsfil

                    // Velg fil som skal deles opp
                    if (filen.Length == 0)
                    {
                        openf.Title = "Velg fil med bygninger skal deles opp";
                        openf.Filter = "Data files (*.dat)|*.dat|All files (*.*)|*.*";
                        openf.FileName = "";
                        dresult = openf.ShowDialog();
                        OKflag = (dresult == DialogResult.OK);
                        filen = openf.FileName;
                    }
                    dt.Add("fil", filen);

                    // Maksimalt antall bygninger per fil
                    if (OKflag)
                    {
                        // An empty reply, which is also what Cancel returns from InputBox, aborts
                        // the split.
                        string maxTxt = Interaction.InputBox("Maksimalt antall bygninger per fil:", "Antall bygninger", "1000", -1, -1);
                        if (maxTxt.Length == 0)
                        {
                            OKflag = false;
                        }
                        else
                        {
                            // Non-numeric text makes Convert.ToInt32 throw. The import then ends
                            // in the catch block as an error, not as a cancel.
                            int maxPerFile = Convert.ToInt32(maxTxt);
                            dt.Add("MaxPerFile", maxPerFile);
                        }
                    }
                    #endregion
                }

                else if (src == enImpSource.GABCSV)
                {
                    #region Import Matrikkel fra attributt-tabell (.txt CSV)

                    // Importer fra fil
                    if (filen.Length == 0)
                    {
                        openf.Title = "Velg fil som inneholder matrikkel-data for bygninger";
                        openf.Filter = "Text files (*.txt,*.csv)|*.txt;*.csv|All files (*.*)|*.*";
                        openf.FileName = "";
                        dresult = openf.ShowDialog();
                        OKflag = (dresult == DialogResult.OK);
                        flSpm = true;
                        ZoneSpm = true;
                        filen = openf.FileName;
                    }
                    dt.Add("fil", filen);

                    // Overstyring av fletting
                    TypName = "Bygning";
                    fSrc = "fra matrikkel";
                    fDest = "i minnet";
                    FlettingDefault = enFletting.NullstillErstatt;
                    #endregion
                }

                else if (src == enImpSource.GABCSV_Update)
                {
                    #region Oppdatere eksisterende datasett fra matrikkelfil (CSV)

                    // Importer fra fil
                    if (filen.Length == 0)
                    {
                        // Spør om å velge fil dersom filnavnet var tomt
                        openf.Title = "Velg fil som inneholder matrikkel-data for bygninger";
                        openf.Filter = "Text files (*.txt,*.csv)|*.txt;*.csv|All files (*.*)|*.*";
                        openf.FileName = "";
                        dresult = openf.ShowDialog();
                        OKflag = (dresult == DialogResult.OK);
                        ZoneSpm = true;
                        filen = openf.FileName;
                    }
                    // Unlike GABCSV, the update does not set flSpm, so with SpørBruker the merge
                    // dialog is shown even when memory is empty.
                    dt.Add("fil", filen);

                    // Justere settinger for oppdatering
                    if (OKflag)
                    {
                        dresult = MessageBox.Show("Ønsker du å oppdatere verdier for antall personer og brukskategori uansett tidligere verdi?" +
                            "\n\nVelg NEI dersom bare verdier '0' og 'Ukjent' skal oppdateres",
                            "Oppdatere verdier fra matrikkel?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        if (dresult == System.Windows.Forms.DialogResult.Cancel)
                        {
                            OKflag = false;
                        }
                        else
                        {
                            // Bit value 2 means "overwrite person count and usage category
                            // whatever they held". If the user answers No, only values that are 0
                            // or 'Ukjent' are updated.
                            updflag += (dresult == System.Windows.Forms.DialogResult.Yes ? 2 : 0);
                        }
                    }
                    #endregion
                }

                else if (src == enImpSource.MatrDB_Update)
                {
                    #region Oppdatere datasett fra matrikkeldatabase (når DataOgArbeid-filen er nyeste versjon

                    // Justere settinger for oppdatering
                    dresult = MessageBox.Show("Ønsker du å opprette/oppdatere bruksenheter som samsvarer med hva som er oppført i matrikkel?" +
                        "\nEksisterende bruksenheter med andre bruksenhetsnummer vil forbli uberørt" +
                        "\n\nVelg NEI dersom eksisterende bruksenheter skal få justert antall som representeres",
                        "Opprette bruksenheter?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (dresult == System.Windows.Forms.DialogResult.Cancel)
                    {
                        OKflag = false;
                    }
                    else
                    {
                        // Bit value 1 means "create or update usage units as listed in the land
                        // registry". Together with the second question, updflag ranges 0 to 3. For
                        // example, Yes to both gives 1 + 2 = 3, and No to the first with Yes to
                        // the second gives 2.
                        updflag += (dresult == System.Windows.Forms.DialogResult.Yes ? 1 : 0);
                    }

                    // Justere settinger for oppdatering
                    if (OKflag)
                    {
                        dresult = MessageBox.Show("Ønsker du å oppdatere verdier for antall personer og brukskategori uansett tidligere verdi?" +
                            "\n\nVelg NEI dersom bare verdier '0' og 'Ukjent' skal oppdateres",
                            "Oppdatere verdier fra matrikkel?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                        if (dresult == System.Windows.Forms.DialogResult.Cancel)
                        {
                            OKflag = false;
                        }
                        else
                        {
                            updflag += (dresult == System.Windows.Forms.DialogResult.Yes ? 2 : 0);
                        }
                    }
                    #endregion
                }

                else if (src == enImpSource.MatrEierDB_Update)
                {
                    #region Oppdatere datasett fra matrikkeldatabase med informasjon om bygningseiere

                    // Ingen forberedende dialoger for denne kilden

                    #endregion
                }

                else if (src == enImpSource.CadnaText)
                {
                    #region Import fra Cadna-eksportert fil

                    // Importer fra fil
                    if (filen.Length == 0)
                    {
                        openf.Title = "Velg fil som inneholder CADNA-bygninger";
                        openf.Filter = "Text files (*.txt,*.csv)|*.txt;*.csv|All files (*.*)|*.*";
                        openf.FileName = "";
                        dresult = openf.ShowDialog();
                        OKflag = (dresult == DialogResult.OK);
                        flSpm = true;
                        ZoneSpm = true;
                        filen = openf.FileName;
                    }
                    dt.Add("fil", filen);

                    // Overstyring av fletting
                    TypName = "Bygning";
                    fSrc = "fra CADNA";
                    fDest = "i minnet";
                    FlettingDefault = enFletting.NullstillErstatt;
                    #endregion
                }

                else if (src == enImpSource.CadnaText_2)
                {
                    #region Import fra Cadna-eksportert fil (versjon 2 fra 2020)

                    // Importer fra fil
                    if (filen.Length == 0)
                    {
                        openf.Title = "Velg fil som inneholder CADNA-bygninger (utvidet)";
                        openf.Filter = "Text files (*.txt,*.csv)|*.txt;*.csv|All files (*.*)|*.*";
                        openf.FileName = "";
                        dresult = openf.ShowDialog();
                        OKflag = (dresult == DialogResult.OK);
                        flSpm = true;
                        ZoneSpm = true;
                        filen = openf.FileName;
                    }
                    dt.Add("fil", filen);

                    // Overstyring av fletting
                    TypName = "Bygning";
                    fSrc = "fra CADNA";
                    fDest = "i minnet";
                    FlettingDefault = enFletting.NullstillErstatt;
                    #endregion
                }

                else if (src == enImpSource.NORTIMText)
                {
                    #region Import fra NORTIM-eksportert fil (lydspekter: "*_buildspec.prn" og punktkoordinater: "buildings_<ICAO>.txt")

                    // Importer fra fil
                    if (filen.Length == 0)
                    {
                        openf.Title = "Velg fil som inneholder spekter for Nortim-bygninger (*_buildspec.prn)";
                        openf.Filter = "Text files (*.prn,*.txt,*.csv)|*.prn;*.txt;*.csv|All files (*.*)|*.*";
                        openf.FileName = "";
                        dresult = openf.ShowDialog();
                        OKflag = (dresult == DialogResult.OK);
                        flSpm = true;
                        ZoneSpm = true;
                        filen = openf.FileName;
                    }
                    dt.Add("fil", filen);

                    // Velge koordinatfil (punktdata) til import av NORTIM-spekter
                    if (OKflag)
                    {
                        // The coordinate file is optional. Cancel passes an empty "filBy", and the
                        // worker then imports spectra without point coordinates.
                        openf.Title = "Velg fil som inneholder Nortim input-fil med punktkoordinater ('buildings_<ICAO>.txt')" +
                            "\n\nVelg Avbryt dersom du ønsker å fortsette uten å inkludere koordinater";
                        openf.Filter = "Text files (*.prn,*.txt,*.csv)|*.prn;*.txt;*.csv|All files (*.*)|*.*";
                        openf.FileName = "";
                        dresult = openf.ShowDialog();
                        if (dresult == DialogResult.Cancel)
                            dt.Add("filBy", "");
                        else
                            dt.Add("filBy", openf.FileName);
                    }

                    // Overstyring av fletting
                    TypName = "Bygning";
                    fSrc = "fra Nortim";
                    fDest = "i minnet";
                    FlettingDefault = enFletting.NullstillErstatt;
                    #endregion
                }

                else if (src == enImpSource.KonstrFil)
                {
                    #region Import konstruksjonsåpninger fra fil

                    // Importer fra fil
                    if (filen.Length == 0)
                    {
                        openf.Title = "Velg fil som konstruksjoner skal importeres fra";
                        openf.Filter = "Data files (*.dat)|*.dat|All files (*.*)|*.*";
                        openf.FileName = "";
                        dresult = openf.ShowDialog();
                        OKflag = (dresult == DialogResult.OK);
                        filen = openf.FileName;
                    }
                    dt.Add("fil", filen);

                    // Overstyring av fletting
                    bredde = enDatabredde.Irrelevant;
                    TypName = "Konstruksjon";
                    fSrc = "fra fil";
                    fDest = "i minnet";
                    FlettingDefault = enFletting.Erstatt;
                    #endregion
                }

                else if (src == enImpSource.KonstrAccess)
                {
                    #region Import konstruksjonsåpninger fra Access-base

                    // Importer fra fil
                    if (filen.Length == 0)
                    {
                        openf.Title = "Velg fil som konstruksjoner skal importeres fra";
                        openf.Filter = "Microsoft Access files (*.mdb)|*.mdb|All files (*.*)|*.*";
                        openf.FileName = "";
                        dresult = openf.ShowDialog();
                        OKflag = (dresult == DialogResult.OK);
                        filen = openf.FileName;
                    }
                    dt.Add("fil", filen);

                    // Overstyring av fletting
                    bredde = enDatabredde.Irrelevant;
                    TypName = "Konstruksjon";
                    fSrc = "fra Byggforsk";
                    fDest = "i minnet";
                    FlettingDefault = enFletting.Erstatt;
                    #endregion
                }

                else if (src == enImpSource.TIL_ByggFil)
                {
                    #region Eksport byggningsgeometri til fil

                    // Eksporter til fil
                    if (filen.Length == 0)
                    {
                        savef.Title = "Velg fil som bygninger skal lagres til";
                        savef.Filter = "Data files (*.dat)|*.dat|All files (*.*)|*.*";
                        savef.FileName = "";
                        dresult = savef.ShowDialog();
                        OKflag = (dresult == DialogResult.OK);
                        filen = savef.FileName;
                    }
                    dt.Add("fil", filen);

                    // Overstyring av fletting
                    fletting = enFletting.Irrelevant;
                    bredde = InModSignal.InModKonfig.konfig.databredde;
                    #endregion
                }

                else if (src == enImpSource.TIL_KonstrFil)
                {
                    #region Eksport konstruksjonsåpninger til fil

                    // Eksporter til fil
                    if (filen.Length == 0)
                    {
                        savef.Title = "Velg fil som konstruksjoner skal lagres til";
                        savef.Filter = "Data files (*.dat)|*.dat|All files (*.*)|*.*";
                        savef.FileName = "";
                        dresult = savef.ShowDialog();
                        OKflag = (dresult == DialogResult.OK);
                        filen = savef.FileName;
                    }
                    dt.Add("fil", filen);

                    // Overstyring av fletting
                    fletting = enFletting.Irrelevant;
                    bredde = enDatabredde.Irrelevant;
                    #endregion
                }

                else
                {
                    // An unknown source is reported through the catch block, like any other setup
                    // error.
                    throw (new Exception("Unknown import source '" + src.ToString() + "'"));
                }

                // Setter inn flaggvariabel for oppdateringsjusteringer
                dt.Add("updflag", updflag);

                // Setter inn beskrivelse av kilde og mål for flettingen
                dt.Add("FlSrc", fSrc);
                dt.Add("FlDest", fDest);

                // Spør om flettemetode, dersom det er angitt i argumentene med enFletting.SpørBruker
                if (OKflag)
                {
                    if (fletting == enFletting.SpørBruker)
                    {
                        // The merge dialog is skipped only when the user picked the file through
                        // the open dialog (flSpm) and memory holds no buildings. There is nothing
                        // to merge with then, so NullstillErstatt is forced. KonstrFil,
                        // KonstrAccess and SPLIT_ByggFil never set flSpm, so they always show the
                        // dialog when SpørBruker is passed.
                        if (!flSpm || InModBygninger.Count > 0)
                        {
                            frmVelgFlettingForm frm = new frmVelgFlettingForm();
                            frm.SetData(TypName, fSrc, fDest, FlettingDefault);
                            dresult = frm.ShowDialog();
                            if (dresult == System.Windows.Forms.DialogResult.OK)
                                fletting = frm.GetData();
                            else
                                OKflag = false;
                        }
                        else
                            fletting = enFletting.NullstillErstatt;
                    }
                    // The "fletting" key is added only on the OK path. On cancel no worker is
                    // started, so the missing key is never read.
                    dt.Add("fletting", fletting);
                }

                // Spør om ny databredde dersom det er angitt i argumentene med enDatabredde.SpørBruker
                if (OKflag)
                {
                    if (bredde == enDatabredde.SpørBruker)
                    {
                        frmVelgDatabredde frm = new frmVelgDatabredde();
                        frm.SetData(bredde);
                        dresult = frm.ShowDialog();
                        if (dresult == System.Windows.Forms.DialogResult.OK)
                            bredde = frm.GetData();
                        else
                            OKflag = false;
                    }
                    dt.Add("bredde", bredde);
                }

                // Spørsmål om hvilket koordsystem brukeren ønsker å importere, dersom det er importert filer
                // med matrikkelattribut og utenfor batch-kalk på import-dialog
                if (OKflag)
                {
                    // The coordinate-system question is asked only for building imports where the
                    // file was picked interactively, and never in batch mode. Batch runs must not
                    // block on a dialog.
                    if ((ZoneSpm) && (!IsBatch))
                    {
                        List<clsCSys> luCSys = CommonUtils.clsCSys.GetCSystems();
                        string luDfltCS = clsCSys.GetDescription(CU.enCSys.UTM32_Euref89);
                        // The display texts are the choices in the combo. The default is
                        // preselected by its description, not by index.
                        List<string> dispSys = luCSys.Select(c => c.disp).ToList<string>();

                        // Hente info fra bruker
                        frmComboDialog frm = new frmComboDialog(null, "Koordinatsystem", "Angi koordinatsystem for innleste bygninger", "", dispSys, false, "OK", "Avbryt");
                        frm.SetData(luDfltCS, true);
                        dresult = frm.ShowDialog();
                        if (dresult == System.Windows.Forms.DialogResult.OK)
                            UTMzOfData = CommonUtils.clsCSys.GetCSystemFromDescription(frm.GetData());
                        else
                            OKflag = false;
                    }
                    dt.Add("CSysSource", UTMzOfData);
                }

                // Spørsmål om hvordan startsituasjonens bygningsposter skal se ut dersom en bygningsfil skrives til minnet i situasjonsstarten (og det ikke er noe i minnet fra før av)
                if (OKflag)
                {
                    // The situation mapping is built only for ByggFil with no sitcopy from the
                    // caller. It is needed only when buildings already exist and are merged, not
                    // cleared. Otherwise sitcopy is passed on as given.
                    if (src == enImpSource.ByggFil)
                    {
                        if (sitcopy.Length == 0)
                        {
                            if ((InModBygninger.Count > 0) && (fletting != enFletting.NullstillErstatt))
                            {
                                // Hent alle situasjonene
                                frmVelgSitKld frm = new frmVelgSitKld();
                                SBindingList<Situasjon> lSit = InModSignal.InModKonfig.konfig.situasjoner;
                                SBindingList<Situasjon> lSitRel = new SBindingList<Situasjon>();

                                // Hent navn på alle situasjonene som støyutredningen inneholder:
                                List<string> lSitStoyFraFil = new List<string> { };
                                // The situation names found in the file drive one dialog per name.
                                // If they cannot be read, the whole operation is aborted through
                                // the catch.
                                if (!BygningSitFraFil(filen, lSitStoyFraFil, InModSignal))
                                {
                                    throw (new Exception("Kunne ikke hente situasjoner fra fil"));
                                }

                                List<Situasjon> nySi; List<Kilde> nyKi; List<int> UpdIdx;
                                int idx;
                                int idxTo = -1;
                                bool UpdFlag;
                                StringBuilder sb = new StringBuilder();

                                foreach (string SitKr in lSitStoyFraFil)
                                {
                                    // lSitRel is rebuilt per file situation, so each dialog lists
                                    // that situation's own optional new entry followed by all
                                    // existing situations.
                                    lSitRel.Clear();

                                    // 1) Om situasjonnavnet i støyutr.fila ikke er preseterte navn i programmet, må dette
                                    //    først angis her som ny situasjon på øverste nivå i dialogen (index 0)
                                    if (Situasjon.FinnSituasjon(lSit, SitKr) == null)
                                    {
                                        // A name not already defined is offered first as a new
                                        // situation. The placeholder number -9999 marks it as not
                                        // yet existing.
                                        idxTo = lSitRel.Count;
                                        lSitRel.Add(new Situasjon(-9999, SitKr));
                                    }

                                    // 2) Fortsette med eksisterende situasjoner i programmet
                                    idx = -1;
                                    foreach (Situasjon KrSit in InModSignal.InModKonfig.konfig.situasjoner)
                                    {
                                        idx += 1;
                                        // The match ignores case and surrounding spaces, so "2025
                                        // " in the file preselects an existing "2025".
                                        if (KrSit.navn.Trim().ToUpper() == SitKr.Trim().ToUpper())
                                        {
                                            idxTo = idx;
                                        }
                                        lSitRel.Add(KrSit);
                                    }

                                    frm.SetData(1, "Flett '" + SitKr + "' inn som...", "Velg situasjon(er) som '" + SitKr + "' skal flettes inn i:", null, null, lSitRel, true, true, false,
                                        "Sett '" + SitKr + "' inn som...", "Velg situasjon(er) som '" + SitKr + "' skal erstatte:", null);
                                    // Only one entry is preselected: the matching or new situation
                                    // at idxTo.
                                    frm.PreChkMultiElems(new List<int> { idxTo });
                                    dresult = frm.ShowDialog();
                                    if (dresult == System.Windows.Forms.DialogResult.OK)
                                    {
                                        frm.GetDataMulti(out nySi, out nyKi, out UpdIdx, out UpdFlag);
                                        // Each file situation yields one directive "NAME, target1,
                                        // target2, __UPDATE__; " or "... __REPLACE__; ". For
                                        // example, "2021" merged into "A" as an update gives
                                        // "2021, A, __UPDATE__; ". With no targets chosen it gives
                                        // "2021, __NULL__; ".
                                        sb.Append(SitKr);
                                        if (nySi.Count > 0)
                                        {
                                            foreach (Situasjon Si in nySi)
                                            {
                                                sb.Append(", " + Si.navn);
                                            }
                                            if (UpdFlag)
                                            {
                                                sb.Append(", __UPDATE__");
                                            }
                                            else
                                            {
                                                sb.Append(", __REPLACE__");
                                            }
                                        }
                                        else
                                        {
                                            sb.Append(", " + "__NULL__");
                                        }
                                        sb.Append("; ");
                                    }
                                    else
                                    {
                                        // Cancelling any single situation dialog aborts the whole
                                        // import, and the directives collected so far are
                                        // discarded.
                                        OKflag = false;
                                        break;
                                    }
                                }
                                sitcopy = sb.ToString();
                            }
                        }
                    }
                    // "__SKIP__" leaves the "sitcopy" key out of dt altogether. An empty string is
                    // still passed on.
                    if (sitcopy != "__SKIP__")
                    {
                        // Send med angivelse av situasjonskopiering
                        dt.Add("sitcopy", sitcopy);
                    }
                }

                if (!OKflag)
                {
                    lock (clsInMod.SignalLock)
                    {
                        // Send melding om at brukeren avbrøt
                        InModSignal.MsgQueue.Enqueue(new typProgress("Import/eksport", "Bruker avbrøt operasjonen. Ingen data endret", 0, new TimeSpan(0), false));

                        // Signaliser at brukeren har avbrutt
                        InModSignal.StoppIO.stoppSignal = enuStoppSignal.Avbryt;
                    }
                    // Cancelling returns here before any worker is created. The in-memory
                    // buildings and constructions are therefore never touched, which matches the
                    // message sent to the user.
                    return;
                }

                // Sjekke om fletteflagget angir konvertering av databreden gjennom minneoppsettet
                if ((fletting != enFletting.Irrelevant) && (fletting != enFletting.SpørBruker) &&
                    (fletting != enFletting.NullstillErstatt) &&
                    (src != enImpSource.TIL_ByggFil) && (src != enImpSource.TIL_KonstrFil) &&
                    (src != enImpSource.GABCSV_Update) && (src != enImpSource.MatrDB_Update) &&
                    (src != enImpSource.MatrEierDB_Update) &&
                    (src != enImpSource.KonstrAccess) && (src != enImpSource.KonstrFil) &&
                    (bredde != InModSignal.InModKonfig.konfig.databredde))
                {
                    // The thrown exception lands in the catch below. It is reported the same way
                    // as any other failure, with IOError set and the stop signal at Avbryt.
                    throw (new ArgumentException("Ønsket databredde samsvarer ikke med bygninger i minnet; " +
                        "Andre flettemetoder enn '" + clsInMod.enFletting2Str(enFletting.NullstillErstatt) + "' er ikke tillatt"));
                }
                // NB!!!! Selve importen startes nå

                // Forbered å starte en ny tråd. Denne kan ikke startes opp igjen før den forrige er ferdig. 
                // Funksjonen starter tråden; funksjonen som utføres er igjen i modulen
                backwork = new BackgroundWorker();
                backwork.DoWork += new DoWorkEventHandler(backwork_DoWork);
                // After this call OnImport returns at once. Progress, completion and worker errors
                // must be reported by the worker through InModSignal, not by this method.
                backwork.RunWorkerAsync(dt);

            }
            catch (Exception ex)
            {
                // Dispose 
                if (backwork != null)
                    backwork.Dispose();

                // Melde fra om feil
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(InModSignal.ErrorQueue, ex, "Feil ved oppretting av tråd for import/eksport", ModName);
                    InModSignal.MsgQueue.Enqueue(new typProgress("Import/eksport", "Avbrutt pga feil", 0, new TimeSpan(0), false));
                    // The error path raises IOError and sets the same Avbryt stop signal as a user
                    // cancel, so callers see the run as stopped.
                    InModSignal.InModStatus.IOError = true;

                    // Signaliser at brukeren har avbrutt (importen har avbrutt)
                    InModSignal.StoppIO.stoppSignal = enuStoppSignal.Avbryt;
                }
                return;
            }
        }
    }
}
