using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using CommonUtils;

namespace Innemodul
{
    /// <summary>
    /// Bygning er roten i bygningsmodellen. Den har bruksenheter (med rom, romsituasjoner og
    /// innestøy), fasadepunkter med utendørs støy, egne kopier av bygningselementene som
    /// lydvegene bruker, tiltak, sammendrag per situasjon og bilder. Nøkkelen er bygningsnummeret.
    /// </summary>
    public class Bygning : INotifyPropertyChanged
    {
        #region Oppslagstabeller

        // The nine lookup tables are filled once at start by clsInMod (HentKommuner and
        // HentByggtyper). They are shared by every building and by the grids that show them.

        /// <summary>
        /// Fylkene i kommuner.txt
        /// </summary>
        public static List<FylkeStruct> fylkeliste = new List<FylkeStruct>();
        /// <summary>
        /// Kommunene i kommuner.txt
        /// </summary>
        public static List<KommuneStruct> kommuneliste = new List<KommuneStruct>();
        /// <summary>
        /// Kommunenavn (store bokstaver) til kommunenummer
        /// </summary>
        public static Dictionary<string, int> kommunenavn2nr = new Dictionary<string, int>();
        /// <summary>
        /// Kommunenummer til kommunenavn
        /// </summary>
        public static Dictionary<int, string> kommunenr2navn = new Dictionary<int, string>();
        /// <summary>
        /// Kommunenummer til plass i kommunelisten
        /// </summary>
        public static Dictionary<int, int> kommuneindex = new Dictionary<int, int>();
        /// <summary>
        /// Bygningstypene i byggtyper.txt ("Ukjent" på plass 0)
        /// </summary>
        public static List<ByggtypeStruct> byggtypeliste = new List<ByggtypeStruct>();
        /// <summary>
        /// Bygningstypenavn (store bokstaver) til bygningstypenummer
        /// </summary>
        public static Dictionary<string, int> byggtypenavn2nr = new Dictionary<string, int>();
        /// <summary>
        /// Bygningstypenummer til bygningstypenavn
        /// </summary>
        public static Dictionary<int, string> byggtypenr2navn = new Dictionary<int, string>();
        /// <summary>
        /// Bygningstypenummer til plass i byggtypelisten
        /// </summary>
        public static Dictionary<int, int> byggtypeindex = new Dictionary<int, int>();

        #endregion

        #region Egenskaper

        /// <summary>
        /// The format version written by Save. Load reads these two numbers first and uses them to
        /// pick which fields exist. Raise VERSIONSUB, and add a matching gate in Load, whenever the
        /// byte layout changes. The building number and the list of situations in use come right
        /// after the version, so LoadID and LoadSits can read them without a full load.
        /// </summary>
        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 0;
        /// <summary>
        /// Bygningsnummeret (matrikkelens bygningsnummer), nøkkelen til bygningen
        /// </summary>
        long Bygningsnummer = 0;
        string Adresse = "";
        int Kommune = 0;
        int Gårdsnummer = 0;
        int Bruksnummer = 0;
        int Bygningstype = 0;
        int AntallEtasjer = 0;
        DateTime DatoForBygning = DateTime.MinValue;
        string KodeForHistorikk = "";
        /// <summary>
        /// Fasadedetaljeringsnivå
        /// </summary>
        int Detaljeringsnivå = 0;
        double PosisjonE = 0d;
        double PosisjonN = 0d;
        string Beskrivelse = "";
        string Kommentarer = "";
        /// <summary>
        /// Hvem som sist endret bygningen, og når. Every reported change outside a bulk update
        /// stamps these two with the user given to the constructor and the current time.
        /// </summary>
        string EndretAv = "";
        DateTime EndretDen = DateTime.Now;
        /// <summary>
        /// endretAv/endretDen as they were when the building was last read from or written to the
        /// database (SetDBInfo). DateTime.MaxValue means the building never came from the
        /// database.
        /// </summary>
        string OriginalDBAv = "";
        DateTime OriginalDBDato = DateTime.MaxValue;
        /// <summary>
        /// endretDen as it was when the building was read from file (SetFILInfo). DateTime.MaxValue
        /// means the building did not come from a file.
        /// </summary>
        DateTime OriginalFILDato = DateTime.MaxValue;
        bool ToBeDeleted = false;
        /// <summary>
        /// Rappar, i bruk under rapportering
        /// </summary>
        System.Collections.Hashtable Rappar = new System.Collections.Hashtable();
        /// <summary>
        /// Konfigurasjonen (situasjoner og kilder) bygningen refererer til. Den deles med andre
        /// bygninger og eies ikke av bygningen.
        /// </summary>
        Konfigurasjon Konfigurasjon_ = null;
        /// <summary>
        /// Brukeren som stemples som endretAv
        /// </summary>
        BrukerInf Bruker_ = null;
        SBindingList<Bruksenhet> Bruksenheter_ = new SBindingList<Bruksenhet>();
        SBindingList<Fasadepunkt> Fasadepunkt_ = new SBindingList<Fasadepunkt>();
        SBindingList<Bygningselement> Bygningselement_ = new SBindingList<Bygningselement>();
        SBindingList<Tiltak> Tiltak_ = new SBindingList<Tiltak>();
        SBindingList<Sammendrag> Sammendrag_ = new SBindingList<Sammendrag>();
        SBindingList<Bilde> Bilder_ = new SBindingList<Bilde>();
        /// <summary>
        /// While true, NotifyPropertyChanged does nothing here and in every child below the
        /// building (they all read this flag). Importers, Load, Clone, Merge, UpdateFromTable and
        /// the calculations set it around bulk work, so nothing is stamped or recalculated per
        /// single change.
        /// </summary>
        public bool _isUpdating = false;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region construct

        /// <summary>
        /// Ny, tom bygning. The building starts as changed now by the given user, so a new
        /// building always counts as modified against the database.
        /// </summary>
        /// <param name="konfig">Konfigurasjonen med situasjoner og kilder</param>
        /// <param name="bruker">Brukeren som stemples på endringer</param>
        public Bygning(Konfigurasjon konfig, BrukerInf bruker)
        {
            if (konfig == null) throw new ArgumentNullException("konfig", "Konfigurasjon kan ikke være tom");

            Konfigurasjon_ = konfig;
            Bruker_ = bruker;
            if (Bruker_ != null) EndretAv = Bruker_.navn;
            // Any add, remove or change in a child list is reported as a change of that list
            // (for example "bruksenheter"), which stamps the building and refreshes its summaries.
            Bruksenheter_.ListChanged += Bruksenheter__ListChanged;
            Fasadepunkt_.ListChanged += Fasadepunkt__ListChanged;
            Bygningselement_.ListChanged += Bygningselement__ListChanged;
            Tiltak_.ListChanged += Tiltak__ListChanged;
            Bilder_.ListChanged += Bilder__ListChanged;
        }

        #endregion

        #region Skalare egenskaper

        /// <summary>
        /// Bygningsnummeret, nøkkelen til bygningen. The facade points' places keep a copy of the
        /// number (used in their source identifiers), so it is passed on to them.
        /// </summary>
        public long bygningsnummer
        {
            get { return Bygningsnummer; }
            set
            {
                if (Bygningsnummer != value)
                {
                    Bygningsnummer = value;
                    foreach (Fasadepunkt fp in Fasadepunkt_)
                        if (fp.sted != null) fp.sted._ByggNr = value;
                    NotifyPropertyChanged("bygningsnummer");
                }
            }
        }

        public string adresse
        {
            get { return Adresse; }
            set
            {
                if (Adresse != value)
                {
                    // Null is stored as "" so Save and Merge can use the string without checks. The
                    // other string setters follow the same rule.
                    Adresse = value == null ? "" : value;
                    NotifyPropertyChanged("adresse");
                }
            }
        }

        /// <summary>
        /// Kommunenummer. Vises med navn gjennom kommunenr2navn.
        /// </summary>
        public int kommune { get { return Kommune; } set { if (Kommune != value) { Kommune = value; NotifyPropertyChanged("kommune"); } } }
        public int gårdsnummer { get { return Gårdsnummer; } set { if (Gårdsnummer != value) { Gårdsnummer = value; NotifyPropertyChanged("gårdsnummer"); } } }
        public int bruksnummer { get { return Bruksnummer; } set { if (Bruksnummer != value) { Bruksnummer = value; NotifyPropertyChanged("bruksnummer"); } } }
        /// <summary>
        /// Bygningstypenummer (val i byggtypeliste)
        /// </summary>
        public int bygningstype { get { return Bygningstype; } set { if (Bygningstype != value) { Bygningstype = value; NotifyPropertyChanged("bygningstype"); } } }

        /// <summary>
        /// Navnet på bygningstypen fra byggtyper.txt, eller "" for et ukjent nummer.
        /// </summary>
        public string bygningstypeNavn
        {
            get { return byggtypenr2navn.ContainsKey(Bygningstype) ? byggtypenr2navn[Bygningstype] : ""; }
        }

        public int antallEtasjer { get { return AntallEtasjer; } set { if (AntallEtasjer != value) { AntallEtasjer = value; NotifyPropertyChanged("antallEtasjer"); } } }
        /// <summary>
        /// Dato for bygningen (byggeår/tatt i bruk). DateTime.MinValue betyr ukjent.
        /// </summary>
        public DateTime datoForBygning { get { return DatoForBygning; } set { if (DatoForBygning != value) { DatoForBygning = value; NotifyPropertyChanged("datoForBygning"); } } }
        public string kodeForHistorikk { get { return KodeForHistorikk; } set { if (KodeForHistorikk != value) { KodeForHistorikk = value == null ? "" : value; NotifyPropertyChanged("kodeForHistorikk"); } } }
        /// <summary>
        /// Fasadedetaljeringsnivå
        /// </summary>
        public int detaljeringsnivå { get { return Detaljeringsnivå; } set { if (Detaljeringsnivå != value) { Detaljeringsnivå = value; NotifyPropertyChanged("detaljeringsnivå"); } } }
        /// <summary>
        /// Bygningens posisjon, øst (EUREF89 UTM 33 i minnet)
        /// </summary>
        public double posisjonE { get { return PosisjonE; } set { if (PosisjonE != value) { PosisjonE = value; NotifyPropertyChanged("posisjonE"); } } }
        /// <summary>
        /// Bygningens posisjon, nord (EUREF89 UTM 33 i minnet)
        /// </summary>
        public double posisjonN { get { return PosisjonN; } set { if (PosisjonN != value) { PosisjonN = value; NotifyPropertyChanged("posisjonN"); } } }
        public string beskrivelse { get { return Beskrivelse; } set { if (Beskrivelse != value) { Beskrivelse = value == null ? "" : value; NotifyPropertyChanged("beskrivelse"); } } }
        public string kommentarer { get { return Kommentarer; } set { if (Kommentarer != value) { Kommentarer = value == null ? "" : value; NotifyPropertyChanged("kommentarer"); } } }

        /// <summary>
        /// Hvem som sist endret bygningen. Setting it does not stamp the building (the database
        /// jobs put back the stored value this way), it is only reported.
        /// </summary>
        public string endretAv
        {
            get { return EndretAv; }
            set
            {
                if (EndretAv != value)
                {
                    EndretAv = value == null ? "" : value;
                    RaisePropertyChanged("endretAv");
                }
            }
        }

        /// <summary>
        /// Når bygningen sist ble endret. Compared with originalDBDato and originalFILDato to see
        /// whether the building was edited since it was read. Setting it does not stamp the
        /// building again.
        /// </summary>
        public DateTime endretDen
        {
            get { return EndretDen; }
            set
            {
                if (EndretDen != value)
                {
                    EndretDen = value;
                    RaisePropertyChanged("endretDen");
                }
            }
        }

        /// <summary>
        /// endretAv slik den var ved siste lesing fra eller lagring til database (se SetDBInfo)
        /// </summary>
        public string originalDBAv { get { return OriginalDBAv; } }
        /// <summary>
        /// endretDen ved siste lesing fra eller lagring til database. DateTime.MaxValue betyr at
        /// bygningen ikke er lest fra database.
        /// </summary>
        public DateTime originalDBDato { get { return OriginalDBDato; } }
        /// <summary>
        /// endretDen da bygningen ble lest fra fil. DateTime.MaxValue betyr at bygningen ikke er
        /// lest fra fil.
        /// </summary>
        public DateTime originalFILDato { get { return OriginalFILDato; } }

        /// <summary>
        /// Bygningen er merket for sletting (slettes fra databasen ved neste lagring). Marking
        /// stamps the building, so the save sees it as changed.
        /// </summary>
        public bool toBeDeleted { get { return ToBeDeleted; } set { if (ToBeDeleted != value) { ToBeDeleted = value; NotifyPropertyChanged("toBeDeleted"); } } }

        /// <summary>
        /// Rapportparametre, fylles av rapportene
        /// </summary>
        public System.Collections.Hashtable rappar { get { return Rappar; } set { Rappar = value; } }

        /// <summary>
        /// Konfigurasjonen med situasjoner og kilder. Byttes med SettKonfigurasjon.
        /// </summary>
        public Konfigurasjon konfigurasjon { get { return Konfigurasjon_; } }

        #endregion

        #region Hierarkisk egenskaper

        /// <summary>
        /// Bruksenhetene i bygningen
        /// </summary>
        public SBindingList<Bruksenhet> bruksenheter { get { return Bruksenheter_; } }
        private void Bruksenheter__ListChanged(object sender, ListChangedEventArgs e) { NotifyPropertyChanged("bruksenheter"); }
        /// <summary>
        /// Fasadepunktene med utendørs støy
        /// </summary>
        public SBindingList<Fasadepunkt> fasadepunkt { get { return Fasadepunkt_; } }
        private void Fasadepunkt__ListChanged(object sender, ListChangedEventArgs e) { NotifyPropertyChanged("fasadepunkt"); }
        /// <summary>
        /// Bygningens egne kopier av konstruksjonselementene som lydvegene bruker
        /// </summary>
        public SBindingList<Bygningselement> bygningselement { get { return Bygningselement_; } }
        private void Bygningselement__ListChanged(object sender, ListChangedEventArgs e) { NotifyPropertyChanged("bygningselement"); }
        /// <summary>
        /// Tiltak per situasjon
        /// </summary>
        public SBindingList<Tiltak> tiltak { get { return Tiltak_; } }
        private void Tiltak__ListChanged(object sender, ListChangedEventArgs e) { NotifyPropertyChanged("tiltak"); }
        /// <summary>
        /// Sammendrag per situasjon (resultater, lages av LagSammendrag)
        /// </summary>
        public SBindingList<Sammendrag> sammendrag { get { return Sammendrag_; } }
        /// <summary>
        /// Bilder (foto, kart, skisser) av bygningen
        /// </summary>
        public SBindingList<Bilde> bilder { get { return Bilder_; } }
        private void Bilder__ListChanged(object sender, ListChangedEventArgs e) { NotifyPropertyChanged("bilder"); }

        #endregion

        #region Varsling

        /// <summary>
        /// Drops every subscriber, so a building handed to another list no longer reports to its
        /// old owner.
        /// </summary>
        public void ClearNotify() { PropertyChanged = null; }

        /// <summary>
        /// Raises a change as if the named property had changed: the building is stamped, the
        /// matching recalculation runs (see NotifyPropertyChanged) and listeners are told. Used
        /// after bulk updates made under _isUpdating.
        /// </summary>
        public void CallNotifyPropChanged(string name)
        {
            NotifyPropertyChanged(name);
        }

        private void NotifyPropertyChanged(string name)
        {
            // Changes are silent while the building is in bulk update.
            if (_isUpdating) return;
            // Any other reported change stamps the building with the user and the time.
            Stemple(Bruker_);
            // Changed building elements change every sound path that uses them, so the indoor
            // noise is calculated again. Changed units, facade points or measures change what the
            // summaries read (the children recalculate their own noise).
            if (name == "bygningselement")
                BeregnInne(clsInMod.UseReducedSpectrum, true);
            else if ((name == "bruksenheter") || (name == "fasadepunkt") || (name == "tiltak"))
                BeregnInne(clsInMod.UseReducedSpectrum, false);
            RaisePropertyChanged(name);
        }

        private void RaisePropertyChanged(string name)
        {
            if (_isUpdating) return;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Sets endretDen to now and endretAv to the user's name (kept when there is no user).
        /// </summary>
        private void Stemple(BrukerInf bruker)
        {
            EndretDen = DateTime.Now;
            if (bruker != null) EndretAv = bruker.navn;
        }

        #endregion

        #region Beregning

        /// <summary>
        /// Full støyberegning av bygningen: utendørs for hvert fasadepunkt, innendørs for hver
        /// romsituasjon og til slutt sammendragene.
        /// </summary>
        /// <param name="UseRedSpec">Bruk redusert frekvensområde (100-3150 Hz)</param>
        public void DoCalc(bool UseRedSpec)
        {
            // The children's own recalculations are silenced while the building is calculated
            // here in one pass. The caller's flag is put back afterwards.
            bool upd = _isUpdating;
            _isUpdating = true;
            try
            {
                // Outdoor first: the indoor calculation reads the outdoor levels of the facade
                // points that the sound paths point to.
                foreach (Fasadepunkt fp in Fasadepunkt_) fp.DoOutCalc();
                InneOgSammendrag(UseRedSpec, true);
            }
            finally
            {
                _isUpdating = upd;
            }
        }

        /// <summary>
        /// Oppdaterer sammendragene uten ny beregning: hver velger redusert eller fullt spekter for
        /// de samlede maksimalverdiene ut fra lagrede verdier.
        /// </summary>
        /// <param name="UseRedSpec">Bruk redusert frekvensområde (100-3150 Hz)</param>
        public void RefreshAlleSammendrag(bool UseRedSpec)
        {
            foreach (Sammendrag s in Sammendrag_) s.RefreshSammendrag(UseRedSpec);
        }

        /// <summary>
        /// Runs the indoor calculation (when asked) and the summaries under _isUpdating, and puts
        /// the flag back.
        /// </summary>
        private void BeregnInne(bool UseRedSpec, bool medInne)
        {
            bool upd = _isUpdating;
            _isUpdating = true;
            try
            {
                InneOgSammendrag(UseRedSpec, medInne);
            }
            finally
            {
                _isUpdating = upd;
            }
        }

        /// <summary>
        /// For each room situation every indoor noise record is calculated for both frequency
        /// ranges (main range, then the alternative one), then the room situation sums them. The
        /// summaries are made afterwards from the results.
        /// </summary>
        private void InneOgSammendrag(bool UseRedSpec, bool medInne)
        {
            if (medInne)
            {
                foreach (Bruksenhet be in Bruksenheter_)
                    foreach (Rom r in be.rom)
                        foreach (Romsituasjon rs in r.romsituasjoner)
                        {
                            // Alle = true skips the per-record sum, which is done once below.
                            foreach (StøyInne si in rs.innestøy)
                            {
                                si.DoInCalc(true, false, UseRedSpec);
                                si.DoInCalc(true, true, UseRedSpec);
                            }
                            rs.DoInSumCalc();
                        }
            }
            LagAlleSammendrag(UseRedSpec);
        }

        /// <summary>
        /// Keeps one summary per situation of the configuration and makes each of them again. A
        /// building with neither units nor facade points has nothing to summarize (for example one
        /// read at list width, which holds only the stored summaries), so its summaries are only
        /// refreshed.
        /// </summary>
        private void LagAlleSammendrag(bool UseRedSpec)
        {
            if (Bruksenheter_.Count == 0 && Fasadepunkt_.Count == 0)
            {
                RefreshAlleSammendrag(UseRedSpec);
                return;
            }
            // Summaries of situations no longer in the configuration are dropped, and situations
            // without one get a new summary with a new GUID.
            for (int i = Sammendrag_.Count - 1; i >= 0; i--)
                if (!Konfigurasjon_.situasjoner.Contains(Sammendrag_[i].situasjon))
                    Sammendrag_.RemoveAt(i);
            foreach (Situasjon sit in Konfigurasjon_.situasjoner)
                if (FinnSammendrag(sit) == null)
                    Sammendrag_.Add(new Sammendrag(this, Guid.NewGuid().ToByteArray(), sit));
            // LagSammendrag sets both the full and the reduced values (it reads the global
            // spectrum setting to tell which is which); RefreshSammendrag then picks the ones
            // asked for here.
            foreach (Sammendrag s in Sammendrag_)
            {
                s.LagSammendrag();
                s.RefreshSammendrag(UseRedSpec);
            }
        }

        #endregion

        #region Funksjoner

        /// <summary>
        /// Tiltaket for situasjonen, eller null hvis bygningen ikke har noe
        /// </summary>
        public Tiltak FinnTiltak(Situasjon sit)
        {
            foreach (Tiltak t in Tiltak_)
                if (t.situasjon == sit) return t;
            return null;
        }

        /// <summary>
        /// Sammendraget for situasjonen, eller null hvis bygningen ikke har noe (det lages av
        /// beregningen, én per situasjon i konfigurasjonen)
        /// </summary>
        public Sammendrag FinnSammendrag(Situasjon sit)
        {
            foreach (Sammendrag s in Sammendrag_)
                if (s.situasjon == sit) return s;
            return null;
        }

        /// <summary>
        /// Situasjonene bygningen har innendørs data for (romsituasjoner), i konfigurasjonens
        /// rekkefølge. The reports use this before they look up room situations without null
        /// checks.
        /// </summary>
        public List<Situasjon> SituasjonerIBruk()
        {
            Dictionary<Situasjon, bool> funnet = new Dictionary<Situasjon, bool>();
            foreach (Bruksenhet be in Bruksenheter_)
                foreach (Rom r in be.rom)
                    foreach (Romsituasjon rs in r.romsituasjoner)
                        funnet[rs.situasjon] = true;
            return IKonfigRekkefølge(funnet);
        }

        /// <summary>
        /// Kildene bygningen har innendørs støy fra, i konfigurasjonens rekkefølge.
        /// </summary>
        public List<Kilde> KilderIBruk()
        {
            Dictionary<Kilde, bool> funnet = new Dictionary<Kilde, bool>();
            foreach (Bruksenhet be in Bruksenheter_)
                foreach (Rom r in be.rom)
                    foreach (Romsituasjon rs in r.romsituasjoner)
                        foreach (StøyInne si in rs.innestøy)
                            funnet[si.kilde] = true;
            List<Kilde> res = new List<Kilde>();
            foreach (Kilde k in Konfigurasjon_.kilder)
                if (funnet.ContainsKey(k)) res.Add(k);
            // Sources not (or no longer) in the configuration come last.
            foreach (Kilde k in funnet.Keys)
                if (!res.Contains(k)) res.Add(k);
            return res;
        }

        /// <summary>
        /// All situations with data in the building, indoor or outdoor. Save writes their indices
        /// at the start of the record, for LoadSits.
        /// </summary>
        private List<Situasjon> SituasjonerMedData()
        {
            Dictionary<Situasjon, bool> funnet = new Dictionary<Situasjon, bool>();
            foreach (Situasjon s in SituasjonerIBruk()) funnet[s] = true;
            foreach (Fasadepunkt fp in Fasadepunkt_)
                foreach (Utesituasjon us in fp.utesituasjoner)
                    funnet[us.situasjon] = true;
            return IKonfigRekkefølge(funnet);
        }

        private List<Situasjon> IKonfigRekkefølge(Dictionary<Situasjon, bool> funnet)
        {
            List<Situasjon> res = new List<Situasjon>();
            foreach (Situasjon s in Konfigurasjon_.situasjoner)
                if (funnet.ContainsKey(s)) res.Add(s);
            foreach (Situasjon s in funnet.Keys)
                if (!res.Contains(s)) res.Add(s);
            return res;
        }

        /// <summary>
        /// All sound paths of the building, through units, rooms, room situations and indoor
        /// noise records.
        /// </summary>
        private List<Lydveg> AlleLydveger()
        {
            List<Lydveg> res = new List<Lydveg>();
            foreach (Bruksenhet be in Bruksenheter_)
                foreach (Rom r in be.rom)
                    foreach (Romsituasjon rs in r.romsituasjoner)
                        foreach (StøyInne si in rs.innestøy)
                            res.AddRange(si.lydveger);
            return res;
        }

        /// <summary>
        /// Liste over bruksenhetene til bruk i kombobokser: verdien er bruksenhetsnummeret (som
        /// bildene kobles med), teksten beskriver enheten og indeksen er plassen i listen.
        /// </summary>
        public List<BruksenhetStruct> ListeBruksenheter()
        {
            List<BruksenhetStruct> res = new List<BruksenhetStruct>();
            for (int i = 0; i < Bruksenheter_.Count; i++)
                res.Add(new BruksenhetStruct(Bruksenheter_[i].bruksenhetsnummer, Bruksenheter_[i].IDTypeDescription(), i));
            return res;
        }

        /// <summary>
        /// Om bygningen ser ut til å være autogenerert (se clsImport.LagDummyRomOgLydveg): den har
        /// bruksenheter, hver med ett rom "(Ikke navngitt)", og alle lydvegene bruker
        /// standardelementene "VS_Lett vegg" og "VS_Enkeltvindu".
        /// </summary>
        public bool IsProbablyAutoGen()
        {
            if (Bruksenheter_.Count == 0) return false;
            foreach (Bruksenhet be in Bruksenheter_)
            {
                if (be.rom.Count != 1) return false;
                if (be.rom[0].navn.Trim() != "(Ikke navngitt)") return false;
                foreach (Romsituasjon rs in be.rom[0].romsituasjoner)
                    foreach (StøyInne si in rs.innestøy)
                        foreach (Lydveg lv in si.lydveger)
                        {
                            if (lv.bygningselement == null) return false;
                            string id = lv.bygningselement.konstruksjonsId.Trim().ToUpper();
                            if (id != "VS_LETT VEGG" && id != "VS_ENKELTVINDU") return false;
                        }
            }
            return true;
        }

        /// <summary>
        /// Bygger identene (kildeident) til fasadepunktenes steder på nytt, for eksempel etter at
        /// referanselenkene er endret. The caller holds _isUpdating.
        /// </summary>
        public void UpdateIdents()
        {
            foreach (Fasadepunkt fp in Fasadepunkt_)
            {
                Sted st = fp.sted;
                if (st == null) continue;
                st._ByggNr = Bygningsnummer;
                // Same rule as Sted.kldRef: an empty reference gives an empty identifier.
                if (st.kldRef.Length > 0)
                    st.kldIdent = clsRefLink.HentKldident(st.kldNavn, st.kldRef + " " + st.kldRefPos.ToString(),
                        clsRefLink.EnumRefPriority.medium_notice, Bygningsnummer.ToString());
                else
                    st.kldIdent = "";
            }
        }

        /// <summary>
        /// Peker bygningen til en annen konfigurasjon. Situations and sources are not looked up
        /// again here (see OmkobleSituasjon and EndreKilde); the file import and the database
        /// update have already made the children use the objects of the new configuration.
        /// </summary>
        public void SettKonfigurasjon(Konfigurasjon konfig)
        {
            if (konfig == null) throw new ArgumentNullException("konfig", "Konfigurasjon kan ikke være tom");
            if (Konfigurasjon_ != konfig)
            {
                Konfigurasjon_ = konfig;
                RaisePropertyChanged("konfigurasjon");
            }
        }

        /// <summary>
        /// Alle objekter i bygningen som refererer til en situasjon med navnet gammeltNavn, får
        /// situasjonen ny i stedet.
        /// </summary>
        public void OmkobleSituasjon(string gammeltNavn, Situasjon ny)
        {
            bool upd = _isUpdating;
            _isUpdating = true;
            try
            {
                foreach (Bruksenhet be in Bruksenheter_)
                    foreach (Rom r in be.rom)
                        foreach (Romsituasjon rs in r.romsituasjoner)
                            if (rs.situasjon.ErLik(gammeltNavn)) rs.situasjon = ny;
                foreach (Fasadepunkt fp in Fasadepunkt_)
                    foreach (Utesituasjon us in fp.utesituasjoner)
                        if (us.situasjon.ErLik(gammeltNavn)) us.situasjon = ny;
                foreach (Tiltak t in Tiltak_)
                    if (t.situasjon.ErLik(gammeltNavn)) t.situasjon = ny;
                foreach (Sammendrag s in Sammendrag_)
                    if (s.situasjon.ErLik(gammeltNavn)) s.situasjon = ny;
            }
            finally
            {
                _isUpdating = upd;
            }
        }

        /// <summary>
        /// Alle objekter i bygningen som refererer til en kilde med navnet gammeltNavn, får kilden
        /// ny i stedet.
        /// </summary>
        public void EndreKilde(string gammeltNavn, Kilde ny)
        {
            bool upd = _isUpdating;
            _isUpdating = true;
            try
            {
                foreach (Fasadepunkt fp in Fasadepunkt_)
                    if (fp.kilde.ErLik(gammeltNavn)) fp.kilde = ny;
                foreach (Bruksenhet be in Bruksenheter_)
                    foreach (Rom r in be.rom)
                        foreach (Romsituasjon rs in r.romsituasjoner)
                        {
                            if (rs.hovedkilde != null && rs.hovedkilde.ErLik(gammeltNavn)) rs.hovedkilde = ny;
                            foreach (StøyInne si in rs.innestøy)
                                if (si.kilde.ErLik(gammeltNavn)) si.kilde = ny;
                        }
                foreach (Sammendrag s in Sammendrag_)
                    foreach (SammendragK sk in s.sammendragK)
                        if (sk.kilde.ErLik(gammeltNavn)) sk.kilde = ny;
            }
            finally
            {
                _isUpdating = upd;
            }
        }

        /// <summary>
        /// Kopierer dataene for situasjonen fra til situasjonen til: utesituasjonene i
        /// fasadepunktene og romsituasjonene i rommene. Where til already has data, it is kept.
        /// Measures and summaries are not copied; the summaries come from the next calculation.
        /// </summary>
        public void KopierSituasjon(Situasjon fra, Situasjon til)
        {
            bool upd = _isUpdating;
            _isUpdating = true;
            try
            {
                Utesituasjon us;
                Romsituasjon rs;
                foreach (Fasadepunkt fp in Fasadepunkt_)
                {
                    us = fp.GetUtSit(fra);
                    if (us != null && fp.GetUtSit(til) == null)
                        fp.utesituasjoner.Add(us.CopyNew(til, fp));
                }
                foreach (Bruksenhet be in Bruksenheter_)
                    foreach (Rom r in be.rom)
                    {
                        rs = r.GetRomSit(fra);
                        // The copy's sound paths point to the same facade points, which now also
                        // have the copied outdoor situation.
                        if (rs != null && r.GetRomSit(til) == null)
                            r.romsituasjoner.Add(rs.CopyNew(til));
                    }
            }
            finally
            {
                _isUpdating = upd;
            }
        }

        /// <summary>
        /// Sletter alle data for situasjonen: romsituasjoner, utesituasjoner, tiltak og
        /// sammendrag. Situations are matched by name.
        /// </summary>
        /// <param name="sit">Situasjonen som skal slettes</param>
        /// <param name="slettTommeFasadepunkt">Fjern også fasadepunkter som ikke har flere
        /// utesituasjoner (lydveger som peker til dem mister fasadepunktet)</param>
        public void SlettSituasjon(Situasjon sit, bool slettTommeFasadepunkt)
        {
            bool upd = _isUpdating;
            _isUpdating = true;
            try
            {
                int i;
                foreach (Bruksenhet be in Bruksenheter_)
                    foreach (Rom r in be.rom)
                        for (i = r.romsituasjoner.Count - 1; i >= 0; i--)
                        {
                            Romsituasjon rs = r.romsituasjoner[i];
                            if (rs.situasjon.ErLik(sit))
                            {
                                r.romsituasjoner.RemoveAt(i);
                                FrakobleRomsituasjon(rs);
                            }
                        }
                foreach (Fasadepunkt fp in Fasadepunkt_)
                    for (i = fp.utesituasjoner.Count - 1; i >= 0; i--)
                        if (fp.utesituasjoner[i].situasjon.ErLik(sit))
                        {
                            fp.utesituasjoner[i].ClearNotify();
                            fp.utesituasjoner.RemoveAt(i);
                        }
                for (i = Tiltak_.Count - 1; i >= 0; i--)
                    if (Tiltak_[i].situasjon.ErLik(sit))
                    {
                        Tiltak_[i].ClearNotify();
                        Tiltak_.RemoveAt(i);
                    }
                for (i = Sammendrag_.Count - 1; i >= 0; i--)
                    if (Sammendrag_[i].situasjon.ErLik(sit))
                        Sammendrag_.RemoveAt(i);
                if (slettTommeFasadepunkt)
                {
                    List<Lydveg> lveger = AlleLydveger();
                    for (i = Fasadepunkt_.Count - 1; i >= 0; i--)
                    {
                        Fasadepunkt fp = Fasadepunkt_[i];
                        if (fp.utesituasjoner.Count > 0) continue;
                        foreach (Lydveg lv in lveger)
                            if (lv.fasadepunkt == fp) lv.fasadepunkt = null;
                        Fasadepunkt_.RemoveAt(i);
                        fp.ClearNotify();
                    }
                }
            }
            finally
            {
                _isUpdating = upd;
            }
        }

        /// <summary>
        /// A room situation taken out of the building keeps no links: its sound paths let go of
        /// their building element and facade point, so they no longer follow changes in the
        /// building.
        /// </summary>
        private static void FrakobleRomsituasjon(Romsituasjon rs)
        {
            foreach (StøyInne si in rs.innestøy)
                foreach (Lydveg lv in si.lydveger)
                {
                    lv.NullstillElement();
                    lv.fasadepunkt = null;
                }
            rs.ClearNotify();
        }

        /// <summary>
        /// Om bygningselementet brukes av en eller flere lydveger i bygningen
        /// </summary>
        public bool ElementIBruk(Bygningselement elem)
        {
            foreach (Lydveg lv in AlleLydveger())
                if (lv.bygningselement == elem) return true;
            return false;
        }

        /// <summary>
        /// Sletter bygningselementene som ingen lydveg bruker.
        /// </summary>
        public void SlettUbrukteElement()
        {
            bool slettet = false;
            bool upd = _isUpdating;
            _isUpdating = true;
            try
            {
                for (int i = Bygningselement_.Count - 1; i >= 0; i--)
                {
                    Bygningselement be = Bygningselement_[i];
                    if (!ElementIBruk(be))
                    {
                        Bygningselement_.RemoveAt(i);
                        be.ClearNotify();
                        slettet = true;
                    }
                }
            }
            finally
            {
                _isUpdating = upd;
            }
            // One change for the whole clean-up.
            if (slettet) NotifyPropertyChanged("bygningselement");
        }

        /// <summary>
        /// Oppdaterer bygningens element med samme konstruksjons-id som elem med dataene i elem
        /// (fra konstruksjonslisten). Buildings without such an element are left as they are.
        /// The building gets its own copy of the data, so the list entry is never shared.
        /// </summary>
        public void OppdaterByggElem(Bygningselement elem)
        {
            Bygningselement be = Bygningselement.FinnElement(Bygningselement_, elem.konstruksjonsId);
            if (be == null) return;
            bool upd = _isUpdating;
            _isUpdating = true;
            try
            {
                be.Merge(elem.CopyNew(), enFletting.Oppdater, enDatabredde.Full);
            }
            finally
            {
                _isUpdating = upd;
            }
            // Recalculates the indoor noise once, with the new insulation.
            NotifyPropertyChanged("bygningselement");
        }

        #endregion

        #region Kopiering og fletting

        /// <summary>
        /// Kopierer bygningen med nye GUID-er. The copy keeps the building number (the caller
        /// gives it a new one) and is stamped as changed now.
        /// </summary>
        /// <param name="medFasadepunkt">Ta med fasadepunktene. Without them the copy's sound paths
        /// have no facade point.</param>
        /// <returns>Den nye kopien</returns>
        public Bygning CopyNew(bool medFasadepunkt)
        {
            byte[] bytes;
            try
            {
                // Copies through a full save and load, with missing facade points allowed, so
                // every nested object gets a new GUID and the sound paths point into the copy.
                bytes = Save(true);
            }
            catch (InvalidOperationException)
            {
                throw new InvalidOperationException("Bygning kan ikke kopieres i den nåværende tilstanden");
            }
            ConcurrentQueue<typError> feil = new ConcurrentQueue<typError>();
            Bygning b = Load(bytes, true, Konfigurasjon_, Bruker_, feil);
            b._isUpdating = true;
            try
            {
                if (!medFasadepunkt)
                {
                    foreach (Lydveg lv in b.AlleLydveger()) lv.fasadepunkt = null;
                    foreach (Fasadepunkt fp in b.Fasadepunkt_) fp.ClearNotify();
                    b.Fasadepunkt_.Clear();
                }
                b.Stemple(Bruker_);
            }
            finally
            {
                b._isUpdating = false;
            }
            return b;
        }

        /// <summary>
        /// Kopierer bygningen med samme GUID-er, for eksempel som arbeidskopi eller for skriving
        /// til database. Situations and sources stay the same objects; the database code looks
        /// them up by name in the copy's configuration. toBeDeleted and rappar are not copied.
        /// </summary>
        /// <param name="konfig">Konfigurasjonen kopien skal peke til, eller null for samme som
        /// denne</param>
        /// <returns>Kopien</returns>
        public Bygning Clone(Konfigurasjon konfig)
        {
            Bygning b = new Bygning(konfig == null ? Konfigurasjon_ : konfig, Bruker_);
            b._isUpdating = true;
            try
            {
                b.Bygningsnummer = Bygningsnummer;
                b.Adresse = Adresse;
                b.Kommune = Kommune;
                b.Gårdsnummer = Gårdsnummer;
                b.Bruksnummer = Bruksnummer;
                b.Bygningstype = Bygningstype;
                b.AntallEtasjer = AntallEtasjer;
                b.DatoForBygning = DatoForBygning;
                b.KodeForHistorikk = KodeForHistorikk;
                b.Detaljeringsnivå = Detaljeringsnivå;
                b.PosisjonE = PosisjonE;
                b.PosisjonN = PosisjonN;
                b.Beskrivelse = Beskrivelse;
                b.Kommentarer = Kommentarer;
                b.EndretAv = EndretAv;
                b.EndretDen = EndretDen;
                b.OriginalDBAv = OriginalDBAv;
                b.OriginalDBDato = OriginalDBDato;
                b.OriginalFILDato = OriginalFILDato;
                // Elements and facade points first, in the same order: the sound paths of the
                // cloned units find theirs by index in the new building.
                foreach (Bygningselement be in Bygningselement_) b.Bygningselement_.Add(be.Clone());
                foreach (Fasadepunkt fp in Fasadepunkt_) b.Fasadepunkt_.Add(fp.Clone(b));
                foreach (Bruksenhet be in Bruksenheter_) b.Bruksenheter_.Add(be.Clone(b));
                foreach (Tiltak t in Tiltak_) b.Tiltak_.Add(t.Clone(b));
                foreach (Sammendrag s in Sammendrag_) b.Sammendrag_.Add(s.Clone(b));
                foreach (Bilde bi in Bilder_) b.Bilder_.Add(bi.Clone());
            }
            finally
            {
                b._isUpdating = false;
            }
            return b;
        }

        /// <summary>
        /// Fletter en importert bygning (other) inn i denne. Oppdater updates existing data and
        /// adds new; Vask only updates what exists (new units, measures and pictures are not
        /// added). Other modes throw.
        /// <para>Scalars are taken from other where they carry data. Building elements are matched
        /// by construction id (missing ones are added, as imported paths need them), facade points,
        /// measures and pictures by GUID (measures also by situation); summaries are replaced by
        /// the imported ones.</para>
        /// <para>Units matched by GUID, or non-generated units matched by unit number, are merged.
        /// For an autogenerated imported unit the method is chosen per existing unit from
        /// UseMethodABZ, keyed "imported origin_existing origin" of the room situations (see
        /// clsImport.MetodeValg): A merges the imported unit into the existing one, B keeps the
        /// existing rooms and only adds the imported situations to them, Z leaves the existing unit
        /// alone. Where situations are added from a base situation, their outdoor levels are taken
        /// from the closest (FindClosestFP) or the loudest imported facade point.</para>
        /// </summary>
        /// <param name="other">Bygningen som flettes inn. Its children are moved, not copied.</param>
        /// <param name="fletting">Oppdater eller Vask</param>
        /// <param name="bredde">Databredde</param>
        /// <param name="UseMethodABZ">Metode (A, B, Z) per opprinnelsesnøkkel</param>
        /// <param name="FindClosestFP">Nærmeste (true) eller høyeste (false) fasadepunkt per nøkkel</param>
        /// <param name="DestSits">Situasjonene som importeres (tom: alle i other)</param>
        /// <param name="bruker">Brukeren som stemples på bygningen</param>
        public void Merge(Bygning other, enFletting fletting, enDatabredde bredde, Dictionary<string, string> UseMethodABZ,
                          Dictionary<string, bool> FindClosestFP, Dictionary<Situasjon, bool> DestSits, BrukerInf bruker)
        {
            if (fletting != enFletting.Oppdater && fletting != enFletting.Vask)
                throw new Exception("Flettemetode '" + clsInMod.enFletting2Str(fletting) + "' er ikke implementert");

            bool leggTil = (fletting == enFletting.Oppdater);
            bool upd = _isUpdating;
            bool updOther = other._isUpdating;
            _isUpdating = true;
            other._isUpdating = true;
            try
            {
                FlettSkalarer(other);

                // Bygningselement: matched by construction id. Missing ones are always added,
                // since moved sound paths are bound to this building's elements by that id.
                foreach (Bygningselement oe in other.Bygningselement_)
                {
                    Bygningselement be = Bygningselement.FinnElement(Bygningselement_, oe.konstruksjonsId);
                    if (be != null)
                        be.Merge(oe, enFletting.Oppdater, bredde);
                    else
                    {
                        oe.ClearNotify();
                        Bygningselement_.Add(oe);
                    }
                }

                // Fasadepunkt: matched by GUID. The imported points, as they now are in this
                // building, are kept for the outdoor levels of added situations.
                List<Fasadepunkt> importerteFP = new List<Fasadepunkt>();
                foreach (Fasadepunkt ofp in other.Fasadepunkt_)
                {
                    Fasadepunkt fp = Fasadepunkt.FinnFasadepunkt(Fasadepunkt_, ofp.guid);
                    if (fp != null)
                    {
                        fp.Merge(ofp, enFletting.Oppdater, bredde);
                        importerteFP.Add(fp);
                    }
                    else if (leggTil)
                    {
                        ofp.ClearNotify();
                        ofp.bygning = this;
                        Fasadepunkt_.Add(ofp);
                        importerteFP.Add(ofp);
                    }
                    else
                        importerteFP.Add(ofp);
                }

                FlettBruksenheter(other, leggTil, bredde, UseMethodABZ, FindClosestFP, DestSits, importerteFP);

                // Tiltak: matched by GUID, then by situation.
                foreach (Tiltak ot in other.Tiltak_)
                {
                    Tiltak t = null;
                    foreach (Tiltak tt in Tiltak_)
                        if (CU.ByteHashesEqual(tt.guid, ot.guid)) { t = tt; break; }
                    if (t == null) t = FinnTiltak(ot.situasjon);
                    if (t != null)
                        t.Merge(ot, enFletting.Oppdater, bredde);
                    else if (leggTil)
                    {
                        ot.ClearNotify();
                        ot.bygning = this;
                        Tiltak_.Add(ot);
                    }
                }

                // Sammendrag: the imported summary of a situation replaces this one's. The next
                // calculation makes them again where the data allows it.
                foreach (Sammendrag os in other.Sammendrag_)
                {
                    for (int i = Sammendrag_.Count - 1; i >= 0; i--)
                        if (Sammendrag_[i].situasjon.ErLik(os.situasjon)) Sammendrag_.RemoveAt(i);
                    Sammendrag_.Add(os.Clone(this));
                }

                // Bilder: matched by GUID.
                foreach (Bilde ob in other.Bilder_)
                {
                    Bilde bi = null;
                    foreach (Bilde b in Bilder_)
                        if (CU.ByteHashesEqual(b.guid, ob.guid)) { bi = b; break; }
                    if (bi != null)
                        bi.Merge(ob, enFletting.Oppdater, bredde);
                    else if (leggTil)
                    {
                        ob.ClearNotify();
                        Bilder_.Add(ob);
                    }
                }

                // Every sound path is bound to this building's element (by construction id) and
                // facade point (by GUID); a point a moved path still uses is added to the list.
                foreach (Lydveg lv in AlleLydveger())
                    if (lv.bygningselement != null)
                        lv.FinnFasadePBElement(Fasadepunkt_, Bygningselement_);
                foreach (Fasadepunkt fp in Fasadepunkt_)
                    if (fp.bygning != this) fp.bygning = this;

                Stemple(bruker);
            }
            finally
            {
                other._isUpdating = updOther;
                _isUpdating = upd;
            }
        }

        /// <summary>
        /// Scalars are taken from other only where they carry data: a positive number, a set date
        /// or position, a non-blank string. Comments from other are appended unless already there.
        /// </summary>
        private void FlettSkalarer(Bygning other)
        {
            if (other.Adresse.Trim().Length > 0) Adresse = other.Adresse;
            if (other.Kommune > 0) Kommune = other.Kommune;
            if (other.Gårdsnummer > 0) Gårdsnummer = other.Gårdsnummer;
            if (other.Bruksnummer > 0) Bruksnummer = other.Bruksnummer;
            if (other.Bygningstype > 0) Bygningstype = other.Bygningstype;
            if (other.AntallEtasjer > 0) AntallEtasjer = other.AntallEtasjer;
            if (other.DatoForBygning > DateTime.MinValue) DatoForBygning = other.DatoForBygning;
            if (other.KodeForHistorikk.Trim().Length > 0) KodeForHistorikk = other.KodeForHistorikk;
            if (other.Detaljeringsnivå > 0) Detaljeringsnivå = other.Detaljeringsnivå;
            // The position is taken as a pair; (0, 0) means no position.
            if (other.PosisjonE != 0 || other.PosisjonN != 0)
            {
                PosisjonE = other.PosisjonE;
                PosisjonN = other.PosisjonN;
            }
            if (other.Beskrivelse.Trim().Length > 0) Beskrivelse = other.Beskrivelse;
            if (other.Kommentarer.Trim().Length > 0 && !Kommentarer.Contains(other.Kommentarer))
            {
                if (Kommentarer.Length > 0) Kommentarer += "\r\n";
                Kommentarer += other.Kommentarer;
            }
        }

        /// <summary>
        /// The unit part of Merge (see there).
        /// </summary>
        private void FlettBruksenheter(Bygning other, bool leggTil, enDatabredde bredde, Dictionary<string, string> UseMethodABZ,
                                       Dictionary<string, bool> FindClosestFP, Dictionary<Situasjon, bool> DestSits, List<Fasadepunkt> importerteFP)
        {
            // The existing units before anything is added; imported units are only compared with
            // these.
            List<Bruksenhet> eksisterende = new List<Bruksenhet>(Bruksenheter_);
            Dictionary<string, Bruksenhet> havn = new Dictionary<string, Bruksenhet>();
            foreach (Bruksenhet be in eksisterende) havn[CU.Bytes2Hash(be.guid)] = be;

            foreach (Bruksenhet ob in other.Bruksenheter_)
            {
                List<Situasjon> nysits = ImporterteSituasjoner(ob, DestSits);
                string guidhash = CU.Bytes2Hash(ob.guid);
                Bruksenhet eb = havn.ContainsKey(guidhash) ? havn[guidhash] : null;
                if (eb == null && !ob.autogenerert)
                {
                    // A unit made by hand is matched by its unit number among the units made by
                    // hand.
                    foreach (Bruksenhet be in eksisterende)
                        if (!be.autogenerert && be.bruksenhetsnummer.Trim().ToUpper() == ob.bruksenhetsnummer.Trim().ToUpper())
                        {
                            eb = be;
                            break;
                        }
                }
                if (eb != null)
                {
                    FlettInnIEnhet(eb, ob, nysits, bredde, importerteFP, true);
                    continue;
                }
                if (!ob.autogenerert || eksisterende.Count == 0)
                {
                    // New unit, or nothing to compare an autogenerated unit with.
                    if (leggTil) FlyttInnEnhet(ob);
                    continue;
                }

                // Autogenerated imported unit: one method per existing unit.
                bool flettet = false;
                foreach (Bruksenhet be in eksisterende)
                {
                    string nøkkel;
                    string metode = VelgMetode(ob, be, UseMethodABZ, out nøkkel);
                    bool nærmeste = FindClosestFP.ContainsKey(nøkkel) ? FindClosestFP[nøkkel] : true;
                    if (metode == "A" && !flettet)
                    {
                        // The imported unit's rooms go into the first unit with method A. Further
                        // A units are given the imported situations as with B.
                        FlettInnIEnhet(be, ob, nysits, bredde, importerteFP, nærmeste);
                        flettet = true;
                    }
                    else if (metode == "A" || metode == "B")
                        LeggTilSituasjoner(be, ob, nysits, bredde, importerteFP, nærmeste);
                }
            }
        }

        /// <summary>
        /// The situations an imported unit brings, limited to DestSits when that is given.
        /// </summary>
        private static List<Situasjon> ImporterteSituasjoner(Bruksenhet ob, Dictionary<Situasjon, bool> DestSits)
        {
            List<Situasjon> res = new List<Situasjon>();
            foreach (Rom r in ob.rom)
                foreach (Romsituasjon rs in r.romsituasjoner)
                    if (!res.Contains(rs.situasjon) && (DestSits == null || DestSits.Count == 0 || DestSits.ContainsKey(rs.situasjon)))
                        res.Add(rs.situasjon);
            return res;
        }

        /// <summary>
        /// The method for an imported (ob) and an existing unit (eb), from the keys "imported
        /// origin_existing origin" of their room situations, built as clsImport.MetodeValg builds
        /// them (imported side: the first room; an empty origin is ""). When the pairs disagree the
        /// most careful one wins (Z before B before A); without any known key the existing unit is
        /// left alone (Z). An existing unit with no room situation left (all of them replaced) has
        /// nothing to keep apart: the imported unit is merged into it (A).
        /// </summary>
        private static string VelgMetode(Bruksenhet ob, Bruksenhet eb, Dictionary<string, string> UseMethodABZ, out string nøkkel)
        {
            string res = "";
            nøkkel = "";
            if (ob.rom.Count == 0 || UseMethodABZ == null) return "Z";
            if (!eb.rom.Any(r => r.romsituasjoner.Count > 0)) return "A";
            foreach (Romsituasjon ors in ob.rom[0].romsituasjoner)
            {
                string oo = ors.opprinnelse;
                foreach (Rom r in eb.rom)
                    foreach (Romsituasjon ers in r.romsituasjoner)
                    {
                        string eo = ers.opprinnelse.Trim().Length == 0 ? "" : ers.opprinnelse;
                        string k = oo + "_" + eo;
                        if (!UseMethodABZ.ContainsKey(k)) continue;
                        string m = UseMethodABZ[k];
                        if (res == "" || m == "Z" || (m == "B" && res == "A"))
                        {
                            res = m;
                            nøkkel = k;
                        }
                    }
            }
            return res == "" ? "Z" : res;
        }

        /// <summary>
        /// Method A: the imported unit is merged into the existing one (rooms matched by GUID or
        /// name, the rest moved), and rooms still lacking an imported situation get it. A sound
        /// path id must be unique in its room (Rom.HentNyLydvegRefID); a room where moved paths
        /// brought ids already in use is numbered again from 1, which also clears the couplings.
        /// </summary>
        private void FlettInnIEnhet(Bruksenhet eb, Bruksenhet ob, List<Situasjon> nysits, enDatabredde bredde,
                                    List<Fasadepunkt> importerteFP, bool nærmeste)
        {
            eb.Merge(ob, enFletting.Oppdater, bredde);
            LeggTilSituasjoner(eb, ob, nysits, bredde, importerteFP, nærmeste);
            foreach (Rom r in eb.rom)
            {
                HashSet<int> ider = new HashSet<int>();
                bool dobbel = false;
                foreach (Romsituasjon rs in r.romsituasjoner)
                    foreach (StøyInne si in rs.innestøy)
                        foreach (Lydveg lv in si.lydveger)
                            if (!ider.Add(lv.refID)) dobbel = true;
                if (!dobbel) continue;
                int idx = 1;
                foreach (Romsituasjon rs in r.romsituasjoner)
                    foreach (StøyInne si in rs.innestøy)
                        si.ResetLVRefIDs(ref idx);
            }
        }

        /// <summary>
        /// Method B: every room of the existing unit that lacks an imported situation gets one,
        /// copied from the unit's base situation (or, without one, from the imported unit). The
        /// outdoor situations copied from the base situation then get the imported levels.
        /// </summary>
        private void LeggTilSituasjoner(Bruksenhet eb, Bruksenhet ob, List<Situasjon> nysits, enDatabredde bredde,
                                        List<Fasadepunkt> importerteFP, bool nærmeste)
        {
            string basesit = FinnBasissituasjon(eb, nysits);
            foreach (Situasjon nysit in nysits)
                eb.CheckAndCreateMissingSituationsForMerge(basesit, nysit, ob);
            OppdaterFraImporterteFP(importerteFP, nærmeste, bredde);
        }

        /// <summary>
        /// The unit's first situation in the configuration's order that is not being imported, or
        /// "" when it has none.
        /// </summary>
        private string FinnBasissituasjon(Bruksenhet eb, List<Situasjon> nysits)
        {
            foreach (Situasjon s in Konfigurasjon_.situasjoner)
            {
                if (nysits.Contains(s)) continue;
                foreach (Rom r in eb.rom)
                    if (r.GetRomSit(s) != null) return s.navn;
            }
            return "";
        }

        /// <summary>
        /// Outdoor situations marked by Bruksenhet.CheckAndCreateMissingSituationsForMerge: those
        /// copied from the base situation (_MergeFlag 1) take the levels of the same situation in
        /// the closest or the loudest (highest LEQ) imported facade point of the same source. The
        /// marks (1 and -1) are cleared.
        /// </summary>
        private void OppdaterFraImporterteFP(List<Fasadepunkt> importerteFP, bool nærmeste, enDatabredde bredde)
        {
            foreach (Fasadepunkt fp in Fasadepunkt_)
                foreach (Utesituasjon us in fp.utesituasjoner)
                {
                    if (us._MergeFlag == 1)
                    {
                        Fasadepunkt kandidat = nærmeste ? NærmesteFP(fp, us.situasjon, importerteFP) : HøyesteFP(fp, us.situasjon, importerteFP);
                        if (kandidat != null)
                            us.Merge(kandidat.GetUtSit(us.situasjon).CopyNew(us.situasjon, fp), enFletting.Oppdater, bredde);
                    }
                    us._MergeFlag = 0;
                }
        }

        private static Fasadepunkt NærmesteFP(Fasadepunkt fp, Situasjon sit, List<Fasadepunkt> kandidater)
        {
            Fasadepunkt res = null;
            double minAvstand = double.MaxValue;
            foreach (Fasadepunkt k in kandidater)
            {
                if (k == fp || k.kilde != fp.kilde || k.GetUtSit(sit) == null) continue;
                // Without places the distance is unknown; such a point is only taken when there is
                // nothing better.
                double avstand = double.MaxValue;
                if (fp.sted != null && k.sted != null)
                {
                    double dE = fp.sted.posisjonE - k.sted.posisjonE;
                    double dN = fp.sted.posisjonN - k.sted.posisjonN;
                    double dH = fp.sted.h - k.sted.h;
                    avstand = Math.Sqrt(dE * dE + dN * dN + dH * dH);
                }
                if (res == null || avstand < minAvstand)
                {
                    res = k;
                    minAvstand = avstand;
                }
            }
            return res;
        }

        private static Fasadepunkt HøyesteFP(Fasadepunkt fp, Situasjon sit, List<Fasadepunkt> kandidater)
        {
            Fasadepunkt res = null;
            double maks = double.MinValue;
            foreach (Fasadepunkt k in kandidater)
            {
                if (k == fp || k.kilde != fp.kilde) continue;
                Utesituasjon us = k.GetUtSit(sit);
                if (us == null) continue;
                Støynivå nivå = us.utestøy.FinnNivå("LEQ");
                if (nivå != null && nivå.verdi > maks)
                {
                    res = k;
                    maks = nivå.verdi;
                }
            }
            return res;
        }

        /// <summary>
        /// Moves an imported unit into this building.
        /// </summary>
        private void FlyttInnEnhet(Bruksenhet ob)
        {
            ob.ClearNotify();
            ob.bygning = this;
            Bruksenheter_.Add(ob);
        }

        #endregion

        #region Lagring til fil

        /// <summary>
        /// Sjekker om alle forutsetninger for objektet er oppfylt.
        /// </summary>
        /// <param name="sti">Hierarkisk sti for lettere å identifisere feilende objekt</param>
        /// <param name="ignoreMissingFP">Ikke fortapse validering om fasadepunkt mangler</param>
        /// <returns>Liste med alle valideringsfeil.</returns>
        public List<string> Validate(string sti, bool ignoreMissingFP)
        {
            List<string> errors = new List<string>();
            sti = sti + "Bygning " + Bygningsnummer.ToString();
            try
            {
                foreach (Fasadepunkt fp in Fasadepunkt_) errors.AddRange(fp.Validate(sti));
                foreach (Bruksenhet be in Bruksenheter_) errors.AddRange(be.Validate(sti, ignoreMissingFP));
                foreach (Tiltak t in Tiltak_) errors.AddRange(t.Validate(sti));
                foreach (Sammendrag s in Sammendrag_) errors.AddRange(s.Validate(sti));
            }
            catch (Exception)
            {
                errors.Add(sti + ": Ukjent feil ved validering");
            }
            return errors;
        }

        /// <summary>
        /// Lagrer objektet til en byteverdi. Denne kan igjen leses inn med statisk metode Load.
        /// </summary>
        /// <param name="ignoreMissingFP">Ikke fortapse validering om fasadepunkt mangler</param>
        /// <returns>Objektet lagret til en byteverdi.</returns>
        public byte[] Save(bool ignoreMissingFP)
        {
            if (Validate("", ignoreMissingFP).Count > 0)
                throw new InvalidOperationException("Bygning " + Bygningsnummer.ToString() + " kan ikke lagres i den nåværende tilstanden");

            // The situations in use are stored as their positions in the configuration, like the
            // children store theirs.
            List<Situasjon> sits = SituasjonerMedData();
            List<int> sitidx = new List<int>();
            foreach (Situasjon s in sits)
            {
                int i = Konfigurasjon_.situasjoner.IndexOf(s);
                if (i >= 0) sitidx.Add(i);
            }

            List<byte[]> elemBytes = new List<byte[]>();
            List<byte[]> fpBytes = new List<byte[]>();
            List<byte[]> bruBytes = new List<byte[]>();
            List<byte[]> tiltakBytes = new List<byte[]>();
            List<byte[]> sumBytes = new List<byte[]>();
            List<byte[]> bildeBytes = new List<byte[]>();
            foreach (Bygningselement be in Bygningselement_) elemBytes.Add(be.Save());
            foreach (Fasadepunkt fp in Fasadepunkt_) fpBytes.Add(fp.Save());
            foreach (Bruksenhet be in Bruksenheter_) bruBytes.Add(be.Save(ignoreMissingFP));
            foreach (Tiltak t in Tiltak_) tiltakBytes.Add(t.Save());
            foreach (Sammendrag s in Sammendrag_) sumBytes.Add(s.Save());
            foreach (Bilde bi in Bilder_) bildeBytes.Add(bi.Save());

            // Buffer size: versions (4+4) and the building number (8); the situation count and
            // indices; the value block (three 4-byte counts, 6 ints, 2 doubles, 5 strings each with
            // a 4-byte length and one byte per character); two dates as ticks (8+8); six lists, each
            // a 4-byte count plus a 4-byte length and the bytes per entry. This must stay in step
            // with what the CU.PutBytes* calls below write.
            int len = 4 + 4 + 8 +
                      4 + 4 * sitidx.Count +
                      4 + 4 * 6 + 4 + 8 * 2 + 4 +
                      4 + Adresse.Length +
                      4 + KodeForHistorikk.Length +
                      4 + Beskrivelse.Length +
                      4 + Kommentarer.Length +
                      4 + EndretAv.Length +
                      8 + 8;
            foreach (List<byte[]> lst in new List<byte[]>[] { elemBytes, fpBytes, bruBytes, tiltakBytes, sumBytes, bildeBytes })
            {
                len += 4;
                foreach (byte[] b in lst) len += 4 + b.Length;
            }

            int pos = 0;
            byte[] bytes = new byte[len];
            CU.PutBytesInt(bytes, ref pos, VERSIONMAIN);
            CU.PutBytesInt(bytes, ref pos, VERSIONSUB);
            CU.PutBytesLong(bytes, ref pos, Bygningsnummer);
            CU.PutBytesInt(bytes, ref pos, sitidx.Count);
            foreach (int i in sitidx) CU.PutBytesInt(bytes, ref pos, i);
            CU.PutBytesValues(bytes, ref pos,
                new int[] { Kommune, Gårdsnummer, Bruksnummer, Bygningstype, AntallEtasjer, Detaljeringsnivå },
                new double[] { PosisjonE, PosisjonN },
                new string[] { Adresse, KodeForHistorikk, Beskrivelse, Kommentarer, EndretAv });
            CU.PutBytesLong(bytes, ref pos, DatoForBygning.Ticks);
            CU.PutBytesLong(bytes, ref pos, EndretDen.Ticks);
            // Elements and facade points come before the units: the units' sound paths find
            // theirs by index when they are loaded.
            CU.PutBytesLstBytes(bytes, ref pos, elemBytes);
            CU.PutBytesLstBytes(bytes, ref pos, fpBytes);
            CU.PutBytesLstBytes(bytes, ref pos, bruBytes);
            CU.PutBytesLstBytes(bytes, ref pos, tiltakBytes);
            CU.PutBytesLstBytes(bytes, ref pos, sumBytes);
            CU.PutBytesLstBytes(bytes, ref pos, bildeBytes);
            return bytes;
        }

        /// <summary>
        /// Leser inn byteverdier som et Bygning-objekt.
        /// </summary>
        /// <param name="bytes">Byteverdiene brukt til å lese inn objektet</param>
        /// <param name="NewGUID">Om objektet (og alt under) skal få nye GUID-er</param>
        /// <param name="konfig">Konfigurasjonen bygningen ble lagret med (situasjoner og kilder
        /// lagres som plass i den)</param>
        /// <param name="bruker">Brukeren som stemples på senere endringer</param>
        /// <param name="Errors">Advarsler: summaries and pictures that cannot be read are skipped
        /// and reported here (the next calculation makes the summaries again)</param>
        /// <returns>Et nytt objekt med de leste verdiene</returns>
        public static Bygning Load(byte[] bytes, bool NewGUID, Konfigurasjon konfig, BrukerInf bruker, ConcurrentQueue<typError> Errors)
        {
            int pos = 0, i, n;
            int[] valInts;
            double[] valDbls;
            string[] valStrs;
            List<byte[]> bytLst;

            int Versjonnummer = CU.GetBytesInt(bytes, ref pos);
            int Subversjon = CU.GetBytesInt(bytes, ref pos);
            Bygning b = new Bygning(konfig, bruker);
            b._isUpdating = true;
            try
            {
                b.Bygningsnummer = CU.GetBytesLong(bytes, ref pos);
                // The situations in use are only read by LoadSits; the children hold their own.
                n = CU.GetBytesInt(bytes, ref pos);
                pos += 4 * n;
                CU.GetBytesValues(bytes, ref pos, out valInts, out valDbls, out valStrs);
                b.Kommune = valInts[0];
                b.Gårdsnummer = valInts[1];
                b.Bruksnummer = valInts[2];
                b.Bygningstype = valInts[3];
                b.AntallEtasjer = valInts[4];
                b.Detaljeringsnivå = valInts[5];
                b.PosisjonE = valDbls[0];
                b.PosisjonN = valDbls[1];
                b.Adresse = valStrs[0];
                b.KodeForHistorikk = valStrs[1];
                b.Beskrivelse = valStrs[2];
                b.Kommentarer = valStrs[3];
                b.EndretAv = valStrs[4];
                b.DatoForBygning = new DateTime(CU.GetBytesLong(bytes, ref pos));
                b.EndretDen = new DateTime(CU.GetBytesLong(bytes, ref pos));

                CU.GetBytesLstBytes(bytes, ref pos, out bytLst);
                for (i = 0; i < bytLst.Count; i++) b.Bygningselement_.Add(Bygningselement.Load(bytLst[i], NewGUID));
                CU.GetBytesLstBytes(bytes, ref pos, out bytLst);
                for (i = 0; i < bytLst.Count; i++) b.Fasadepunkt_.Add(Fasadepunkt.Load(b, bytLst[i], NewGUID));
                CU.GetBytesLstBytes(bytes, ref pos, out bytLst);
                for (i = 0; i < bytLst.Count; i++) b.Bruksenheter_.Add(Bruksenhet.Load(b, bytLst[i], NewGUID));
                CU.GetBytesLstBytes(bytes, ref pos, out bytLst);
                for (i = 0; i < bytLst.Count; i++) b.Tiltak_.Add(Tiltak.Load(b, bytLst[i], NewGUID));
                CU.GetBytesLstBytes(bytes, ref pos, out bytLst);
                for (i = 0; i < bytLst.Count; i++)
                {
                    try
                    {
                        b.Sammendrag_.Add(Sammendrag.Load(b, bytLst[i], NewGUID));
                    }
                    catch (Exception ex)
                    {
                        lock (clsInMod.SignalLock)
                        {
                            CU.SetError(Errors, ex, "Sammendrag # " + i.ToString() + " i bygning " + b.Bygningsnummer.ToString() + " kunne ikke leses og er utelatt", "bygning");
                        }
                    }
                }
                CU.GetBytesLstBytes(bytes, ref pos, out bytLst);
                for (i = 0; i < bytLst.Count; i++)
                {
                    try
                    {
                        // A picture without image data loads as null and is left out.
                        Bilde bi = Bilde.Load(bytLst[i], NewGUID);
                        if (bi != null) b.Bilder_.Add(bi);
                    }
                    catch (Exception ex)
                    {
                        lock (clsInMod.SignalLock)
                        {
                            CU.SetError(Errors, ex, "Bilde # " + i.ToString() + " i bygning " + b.Bygningsnummer.ToString() + " kunne ikke leses og er utelatt", "bygning");
                        }
                    }
                }
            }
            finally
            {
                b._isUpdating = false;
            }
            return b;
        }

        /// <summary>
        /// Leser bare bygningsnummeret fra byteverdiene til en lagret bygning.
        /// </summary>
        public static long LoadID(byte[] bytes)
        {
            // The number follows the two version ints.
            int pos = 8;
            return CU.GetBytesLong(bytes, ref pos);
        }

        /// <summary>
        /// Leser bare situasjonene som er i bruk (innendørs eller utendørs) fra byteverdiene til en
        /// lagret bygning, uten å lese resten.
        /// </summary>
        /// <param name="bytes">Byteverdiene til bygningen</param>
        /// <param name="NewGUID">As for Load; the situation list holds no GUIDs</param>
        /// <param name="konfig">Konfigurasjonen bygningen ble lagret med</param>
        /// <param name="bruker">As for Load; not needed for the situations</param>
        /// <returns>Situasjonene (objektene i konfig)</returns>
        public static List<Situasjon> LoadSits(byte[] bytes, bool NewGUID, Konfigurasjon konfig, BrukerInf bruker)
        {
            List<Situasjon> res = new List<Situasjon>();
            // Versions (4+4) and the building number (8) come first.
            int pos = 16;
            int n = CU.GetBytesInt(bytes, ref pos);
            for (int i = 0; i < n; i++)
            {
                // An index outside the configuration throws, as in the children's Load.
                res.Add(konfig.situasjoner[CU.GetBytesInt(bytes, ref pos)]);
            }
            return res;
        }

        /// <summary>
        /// Husker endretDen som datoen bygningen ble lest fra fil med.
        /// </summary>
        public void SetFILInfo()
        {
            OriginalFILDato = EndretDen;
        }

        /// <summary>
        /// Husker endretAv og endretDen som verdiene i databasen (etter lesing eller lagring).
        /// </summary>
        public void SetDBInfo()
        {
            OriginalDBAv = EndretAv;
            OriginalDBDato = EndretDen;
        }

        #endregion

        #region Database

        /// <summary>
        /// Lager en oversikt i lister over databasefeltene for tabellen. The building table is
        /// used at every width.
        /// </summary>
        /// <param name="felt">Liste med alle feltnavn som skal skrives inn</param>
        /// <param name="typ">Liste med typen til hvert felt</param>
        /// <param name="len">Liste med max lengde for strenger. Ikke i bruk for numeriske typer</param>
        public static void GetFields(enDatabredde bredde, out List<string> felt, out List<OleDbType> typ, out List<int> len)
        {
            felt = new List<string>();
            typ = new List<OleDbType>();
            len = new List<int>();

            // The column order and names must match the columns written by UpdateDBTable and read
            // by UpdateFromTable. The id is the building number; dates are ISO text.
            felt.Add("id"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("kommune"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("gardsnummer"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("bruksnummer"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("bygningstype"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("adresse"); typ.Add(OleDbType.VarChar); len.Add(255);
            felt.Add("beskrivelse"); typ.Add(OleDbType.VarChar); len.Add(4000);
            felt.Add("kommentarer"); typ.Add(OleDbType.VarChar); len.Add(4000);
            felt.Add("antallEtasjer"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("datoForBygning"); typ.Add(OleDbType.VarChar); len.Add(50);
            felt.Add("kodeForHistorikk"); typ.Add(OleDbType.VarChar); len.Add(50);
            felt.Add("fasadedetaljeringsniva"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("posE"); typ.Add(OleDbType.Double); len.Add(0);
            felt.Add("posN"); typ.Add(OleDbType.Double); len.Add(0);
            felt.Add("endretAv"); typ.Add(OleDbType.VarChar); len.Add(50);
            felt.Add("endretDen"); typ.Add(OleDbType.VarChar); len.Add(50);
        }

        /// <summary>
        /// Records the building number under "bygning" and then recurses into the children. A key
        /// already present makes Dictionary.Add throw. The exception is rethrown with the step name
        /// and index, for example "bruksenhet 2; ...".
        /// </summary>
        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            string tname = "bygning";
            string trinn = "";
            int i = -1;
            try
            {
                trinn = tname;
                if (!IDlst.ContainsKey(tname)) IDlst.Add(tname, new Dictionary<string, bool>());
                IDlst[tname].Add(Bygningsnummer.ToString(), true);
                trinn = "bygningselement";
                for (i = 0; i < Bygningselement_.Count; i++) Bygningselement_[i].GetAllIDs(IDlst);
                trinn = "fasadepunkt";
                for (i = 0; i < Fasadepunkt_.Count; i++) Fasadepunkt_[i].GetAllIDs(IDlst);
                trinn = "bruksenhet";
                for (i = 0; i < Bruksenheter_.Count; i++) Bruksenheter_[i].GetAllIDs(IDlst);
                trinn = "tiltak";
                for (i = 0; i < Tiltak_.Count; i++) Tiltak_[i].GetAllIDs(IDlst);
                trinn = "sammendrag";
                for (i = 0; i < Sammendrag_.Count; i++) Sammendrag_[i].GetAllIDs(IDlst);
                trinn = "bilde";
                for (i = 0; i < Bilder_.Count; i++) Bilder_[i].GetAllIDs(IDlst);
            }
            catch (Exception ex)
            {
                throw new Exception(trinn + " " + i.ToString() + "; " + ex.Message);
            }
        }

        /// <summary>
        /// Oppretter og fyller ut tabellen som inneholder alle objektene som tilhører dette hierarkinivået
        /// </summary>
        /// <param name="dbconn">connection mot databasen</param>
        /// <param name="bredde">Hvor langt i hierarkiet som skal leses inn</param>
        /// <param name="filter">Filter for hvilke rader som skal leses inn</param>
        /// <param name="BrukByggedit">Skal det filtreres på byggspesifikk id eller ikke</param>
        /// <param name="byggedit">Byggspesifikk id hvis det kjører databaseedit</param>
        /// <param name="tables">Liste med tabeller som tabellen skal legges til i</param>
        /// <param name="tabflds">Liste av funksjon for å hente felt i tabellen</param>
        /// <param name="tabidcs">Liste av indexeringsnyttige felt i tabellen</param>
        /// <param name="ds">DataSet for alle tabeller</param>
        /// <param name="adapt">Adaptert for å fylle tabellen</param>
        /// <param name="Errors">Eventuelle feil som kan ha oppstått</param>
        public static bool GetTable(clsDataIO dbconn, enDatabredde bredde, string filter,
                                  bool BrukByggedit, string byggedit,
                                  Dictionary<string, DataTable> tables, Dictionary<string, dlgGetDBFields> tabflds, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                                  DataSet ds, IDbDataAdapter adapt,
                                  ConcurrentQueue<typError> Errors)
        {
            // The building table is read at every width.
            StringBuilder sb = new StringBuilder(1000);
            string tname = "bygning";
            try
            {
                List<string> felt;
                List<OleDbType> typ;
                List<int> len;
                GetFields(bredde, out felt, out typ, out len);

                sb.Append("SELECT " + tname + ".*");
                sb.Append(" FROM Bygning WHERE ");
                sb.Append(clsDatabase.GetSqlEndClause("Bygning.id", filter, byggedit, !BrukByggedit));
                DataTable tab;
                if (dbconn.GetRecordset(sb.ToString(), tname, ds, adapt, out tab))
                {
                    tables.Add(tname, tab); tabflds.Add(tname, new dlgGetDBFields(GetFields));
                    Dictionary<string, Dictionary<string, List<int>>> tabidx = new Dictionary<string, Dictionary<string, List<int>>>();
                    tabidcs.Add(tname, tabidx);
                    // The id index (building number as text) lets UpdateDBTable find the row of a
                    // building. UpdateFromTable goes by row number.
                    clsDatabase.GetGuidIDX(tab, tabidx, new List<string>() { "id" });
                    return true;
                }
                else
                {
                    dbconn.GetErrors(Errors);
                    return false;
                }
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, ex, "Feil ved fylling av tabell '" + tname + "'", tname);
                }
                return false;
            }
        }

        /// <summary>
        /// Oppdaterer tabellen som inneholder alle objektene som tilhører dette hierarkinivået, og
        /// tabellene under
        /// </summary>
        /// <param name="idx">Bygningens plass i listen (brukes i feilmeldinger)</param>
        /// <param name="tables">Samling av alle tabeller med rader som ikke er oppdatert i databasen</param>
        /// <param name="tabidcs">Liste av indexeringsnyttige felt i tabellen</param>
        /// <param name="bredde">Hvilket detaljnivå som skrives</param>
        /// <param name="Errors">Eventuelle feil som kan ha oppstått</param>
        /// <returns>Om oppdateringen var vellykket eller ikke</returns>
        public bool UpdateDBTable(int idx,
                                   Dictionary<string, DataTable> tables,
                                   Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                                   enDatabredde bredde, ConcurrentQueue<typError> Errors)
        {
            DataTable tab;
            DataRow r;
            string tname = "bygning";
            string id = "";
            int i;
            try
            {
                if (!tables.ContainsKey(tname)) return true;
                tab = tables[tname];
                Dictionary<string, Dictionary<string, List<int>>> tabidx = tabidcs[tname];
                id = Bygningsnummer.ToString();
                if (tabidx["id"].ContainsKey(id))
                    r = tab.Rows[tabidx["id"][id][0]];
                else
                {
                    // The row number is recorded before the row is added, so it equals the new
                    // row's index.
                    tabidx["id"].Add(id, new List<int>() { tab.Rows.Count });
                    r = tab.NewRow();
                    tab.Rows.Add(r);
                    clsDatabase.Obj2TabCol(r, "id", Bygningsnummer);
                }
                clsDatabase.Obj2TabCol(r, "kommune", Kommune);
                clsDatabase.Obj2TabCol(r, "gardsnummer", Gårdsnummer);
                clsDatabase.Obj2TabCol(r, "bruksnummer", Bruksnummer);
                clsDatabase.Obj2TabCol(r, "bygningstype", Bygningstype);
                clsDatabase.Obj2TabCol(r, "adresse", Adresse);
                clsDatabase.Obj2TabCol(r, "beskrivelse", Beskrivelse);
                clsDatabase.Obj2TabCol(r, "kommentarer", Kommentarer);
                clsDatabase.Obj2TabCol(r, "antallEtasjer", AntallEtasjer);
                clsDatabase.Obj2TabCol(r, "datoForBygning", DatoForBygning.ToISODateString("_", true, ':'));
                clsDatabase.Obj2TabCol(r, "kodeForHistorikk", KodeForHistorikk);
                clsDatabase.Obj2TabCol(r, "fasadedetaljeringsniva", Detaljeringsnivå);
                clsDatabase.Obj2TabCol(r, "posE", PosisjonE);
                clsDatabase.Obj2TabCol(r, "posN", PosisjonN);
                clsDatabase.Obj2TabCol(r, "endretAv", EndretAv);
                clsDatabase.Obj2TabCol(r, "endretDen", EndretDen.ToISODateString("_", true, ':'));

                // Rekursivt ned i hierarkiet. A child table that was not read is skipped by the
                // child itself.
                for (i = 0; i < Bygningselement_.Count; i++)
                    if (!Bygningselement_[i].UpdateDBTable(this, i, tables, tabidcs, bredde, Errors)) return false;
                for (i = 0; i < Fasadepunkt_.Count; i++)
                    if (!Fasadepunkt_[i].UpdateDBTable(i, tables, tabidcs, bredde, Errors)) return false;
                for (i = 0; i < Bruksenheter_.Count; i++)
                    if (!Bruksenheter_[i].UpdateDBTable(i, tables, tabidcs, bredde, Errors)) return false;
                for (i = 0; i < Tiltak_.Count; i++)
                    if (!Tiltak_[i].UpdateDBTable(i, tables, tabidcs, bredde, Errors)) return false;
                for (i = 0; i < Sammendrag_.Count; i++)
                    if (!Sammendrag_[i].UpdateDBTable(i, tables, tabidcs, bredde, Errors)) return false;
                for (i = 0; i < Bilder_.Count; i++)
                    if (!Bilder_[i].UpdateDBTable(this, null, i, tables, tabidcs, bredde, Errors)) return false;
                return true;
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, ex, "Feil ved oppdatering av " + tname.ToLower() + " # " + idx.ToString() + " [" + id + "] i tabell", tname);
                }
                return false;
            }
        }

        /// <summary>
        /// Leser inn verdiene til bygningen fra rad idx i bygningstabellen, og bygger barna fra
        /// tabellene under
        /// </summary>
        /// <param name="idx">Radnummeret i tabellen "bygning"</param>
        /// <param name="tables">Samlingen av alle tabeller med rader fra databasen</param>
        /// <param name="tabidcs">Liste av indexeringsnyttige felt i tabellen</param>
        /// <param name="bredde">Hvilket detaljnivå som skal hentes inn</param>
        /// <param name="DBverM">Databaseversjonen som leses fra - hoved</param>
        /// <param name="DBverS">Databaseversjonen som leses fra - sub</param>
        /// <param name="Errors">Eventuelle feil som kan ha oppstått</param>
        /// <returns>Om oppdateringen var vellykket eller ikke</returns>
        public bool UpdateFromTable(int idx,
                                    Dictionary<string, DataTable> tables,
                                    Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                                    enDatabredde bredde,
                                    int DBverM, int DBverS,
                                    ConcurrentQueue<typError> Errors)
        {
            DataRow r;
            string tname = "bygning";
            string subname;
            string key = "";
            int j;
            try
            {
                if (!tables.ContainsKey(tname)) return true;
                // Silences notifications while fields are filled. The finally block clears the
                // flag on every exit, including errors.
                _isUpdating = true;
                r = tables[tname].Rows[idx];
                clsDatabase.TabCol2Lng(r, "id", out Bygningsnummer, true);
                key = Bygningsnummer.ToString();
                clsDatabase.TabCol2Int(r, "kommune", ref Kommune);
                clsDatabase.TabCol2Int(r, "gardsnummer", ref Gårdsnummer);
                clsDatabase.TabCol2Int(r, "bruksnummer", ref Bruksnummer);
                clsDatabase.TabCol2Int(r, "bygningstype", ref Bygningstype);
                clsDatabase.TabCol2Str(r, "adresse", ref Adresse); Adresse = Adresse.Trim();
                clsDatabase.TabCol2Str(r, "beskrivelse", ref Beskrivelse); Beskrivelse = Beskrivelse.Trim();
                clsDatabase.TabCol2Str(r, "kommentarer", ref Kommentarer); Kommentarer = Kommentarer.Trim();
                clsDatabase.TabCol2Int(r, "antallEtasjer", ref AntallEtasjer);
                // Database versions 1.1 and later have datoForBygning and kodeForHistorikk. Older
                // ones have the date in tattIBrukDato and no history code.
                if (DBverM > 1 || DBverS > 0)
                {
                    clsDatabase.TabCol2DT(r, "datoForBygning", ref DatoForBygning);
                    clsDatabase.TabCol2Str(r, "kodeForHistorikk", ref KodeForHistorikk); KodeForHistorikk = KodeForHistorikk.Trim();
                }
                else
                    clsDatabase.TabCol2DT(r, "tattIBrukDato", ref DatoForBygning);
                clsDatabase.TabCol2Int(r, "fasadedetaljeringsniva", ref Detaljeringsnivå);
                clsDatabase.TabCol2Dbl(r, "posE", ref PosisjonE);
                clsDatabase.TabCol2Dbl(r, "posN", ref PosisjonN);
                clsDatabase.TabCol2Str(r, "endretAv", ref EndretAv); EndretAv = EndretAv.Trim();
                clsDatabase.TabCol2DT(r, "endretDen", ref EndretDen);

                // Rekursivt ned i hierarkiet. Each child table is found through its index on the
                // "bygning" column. Elements and facade points come before the units, since the
                // sound paths look theirs up in the building.
                subname = "bygningselement";
                if (tables.ContainsKey(subname) && tabidcs[subname][tname].ContainsKey(key))
                {
                    for (j = 0; j < tabidcs[subname][tname][key].Count; j++)
                    {
                        r = tables[subname].Rows[tabidcs[subname][tname][key][j]];
                        string kat = "";
                        clsDatabase.TabCol2Str(r, "kategori", ref kat);
                        Bygningselement be = new Bygningselement((byte[])r["id"], kat.Trim());
                        Bygningselement_.Add(be);
                        if (!be.UpdateFromTable(Konfigurasjon_, j, tables, tabidcs, bredde, DBverM, DBverS, Errors)) return false;
                    }
                }
                subname = "fasadepunkt";
                if (tables.ContainsKey(subname) && tabidcs[subname][tname].ContainsKey(key))
                {
                    for (j = 0; j < tabidcs[subname][tname][key].Count; j++)
                    {
                        r = tables[subname].Rows[tabidcs[subname][tname][key][j]];
                        clsDatabase.TabCol2Int(r, "kilde", out int kid, true);
                        Kilde kld = Konfigurasjon_.FinnKilde(kid);
                        if (kld == null) throw new Exception("Ukjent ID-nummer for kilde");
                        Fasadepunkt fp = new Fasadepunkt(this, (byte[])r["id"], kld);
                        Fasadepunkt_.Add(fp);
                        if (!fp.UpdateFromTable(j, tables, tabidcs, bredde, DBverM, DBverS, Errors)) return false;
                    }
                }
                subname = "bruksenhet";
                if (tables.ContainsKey(subname) && tabidcs[subname][tname].ContainsKey(key))
                {
                    for (j = 0; j < tabidcs[subname][tname][key].Count; j++)
                    {
                        r = tables[subname].Rows[tabidcs[subname][tname][key][j]];
                        Bruksenhet be = new Bruksenhet(this, (byte[])r["id"]);
                        Bruksenheter_.Add(be);
                        if (!be.UpdateFromTable(j, tables, tabidcs, bredde, DBverM, DBverS, Errors)) return false;
                    }
                }
                subname = "tiltak";
                if (tables.ContainsKey(subname) && tabidcs[subname][tname].ContainsKey(key))
                {
                    for (j = 0; j < tabidcs[subname][tname][key].Count; j++)
                    {
                        r = tables[subname].Rows[tabidcs[subname][tname][key][j]];
                        clsDatabase.TabCol2Int(r, "situasjon", out int sid, true);
                        Situasjon sit = Konfigurasjon_.FinnSituasjon(sid);
                        if (sit == null) throw new Exception("Ukjent ID-nummer for situasjon");
                        Tiltak t = new Tiltak(this, (byte[])r["id"], sit);
                        Tiltak_.Add(t);
                        if (!t.UpdateFromTable(j, tables, tabidcs, bredde, DBverM, DBverS, Errors)) return false;
                    }
                }
                subname = "sammendrag";
                if (tables.ContainsKey(subname) && tabidcs[subname][tname].ContainsKey(key))
                {
                    for (j = 0; j < tabidcs[subname][tname][key].Count; j++)
                    {
                        r = tables[subname].Rows[tabidcs[subname][tname][key][j]];
                        clsDatabase.TabCol2Int(r, "situasjon", out int sid, true);
                        Situasjon sit = Konfigurasjon_.FinnSituasjon(sid);
                        if (sit == null) throw new Exception("Ukjent ID-nummer for situasjon");
                        Sammendrag s = new Sammendrag(this, (byte[])r["id"], sit);
                        Sammendrag_.Add(s);
                        if (!s.UpdateFromTable(j, tables, tabidcs, bredde, DBverM, DBverS, Errors)) return false;
                    }
                }
                // Pictures of the building itself; element sketches have no building number and
                // are read by their elements.
                subname = "bilde";
                if (tables.ContainsKey(subname) && tabidcs[subname][tname].ContainsKey(key))
                {
                    for (j = 0; j < tabidcs[subname][tname][key].Count; j++)
                    {
                        r = tables[subname].Rows[tabidcs[subname][tname][key][j]];
                        Bilde bi = new Bilde((byte[])r["id"]);
                        if (!bi.UpdateFromTable(j, tables, tabidcs, bredde, DBverM, DBverS, Errors)) return false;
                        Bilder_.Add(bi);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, ex, "Feil ved oppdatering av " + tname.ToLower() + " # " + idx.ToString() + " [" + key + "]", tname);
                }
                return false;
            }
            finally
            {
                _isUpdating = false;
            }
        }

        #endregion
    }
}
