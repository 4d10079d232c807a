using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using CommonUtils;


namespace Innemodul
{
    /// <summary>
    /// Klasse for å representere sammendrag i resultatvinduet
    /// </summary>
    public class Sammendrag
    {
        #region Definisjoner og deklarasjoner
        
        //Klassebeskrivelse
        //7. november 2016: klonefunksjon implementert
        private const int VERSIONMAIN = 1; //versjon av sammendragsklassen
        private const int VERSIONSUB = 2; //revisjon av sammendragsklassen
        
        //Medlemsvariable
        private Bygning Bygning_; //eieren
        private byte[] Guid_; //unik ID
        private Situasjon Situasjon_; //representerer denne situasjonen
        private int AntallBruksenheter; //antall bruksenheter etter multiplikasjon med bruksenhet_.representererAnt
        private int AntallRom; //antall rom etter multiplikasjon med bruksenhet_.representererAnt
        private double AntallPersoner; //antall personer etter multiplikasjon med bruksenhet_.representererAnt
        private int AntallBoenheter; //antall boenheter etter multiplikasjon med bruksenhet_.representererAnt
        private enBrukskategori DominerendeBruk; //dominerende brukernes aktivitet
        private bool HarTiltak; //true hvis det fins tiltak for den aktuelle situasjon
        private double MaxLeqInne = -999; //PDP: maksverdi for LEQ for alle bruksenheter, alle rom, bruk dempet verdi hvis gir bruksenhetsSpesifikt = true
        private double MaxLeqInneFull = -999; //PDP: maksverdi for LEQ for alle bruksenheter, alle rom
        private double MaxLeqInneRed = -999; //PDP: maksverdi for LEQ for alle bruksenheter, alle rom, bruk dempet verdi gitt situasjon har red. spektr.
        private double MaxLnightInne = -999; //PDP: maksverdi for Lnight for alle bruksenheter, alle rom, bruk dempet verdi hvis gir bruksenhetsSpesifikt = true
        private double MaxLnightInneFull = -999; //tilsvarende, bruk full verdi
        private double MaxLnightInneRed = -999; //tilsvarende, bruk redusert verdi
        private double MaxNA45Inne = -999; //PDP: maksverdi for NA45 for alle bruksenheter, alle rom, bruk dempet verdi hvis gir bruksenhetsSpesifikt = true
        private double MaxNA45InneFull = -999; //tilsvarende, bruk full verdi
        private double MaxNA45InneRed = -999; //tilsvarende, bruk redusert verdi
        private double MaxLmaxInne = -999; //PDP: maksverdi for dagens LMAX for alle bruksenheter, alle rom, bruk dempet verdi hvis gir bruksenhetsSpesifikt = true
        private double MaxLmaxInneFull = -999; //tilsvarende, bruk full verdi
        private double MaxLmaxInneRed = -999; //tilsvarende, bruk redusert verdi
        private double PSP_; //PDP: prolongert søvnproblem
        private double SPI_; //PDP: søvnproblemindikatoren
        private double SumKostnader; //sum kostnader for denne situasjonen
        private int sitidx = -1; //indeksen til situasjonen i konfigurasjonen, settes ved validering
        private CommonUtils.SBindingList<SammendragK> SammendragK_ = new CommonUtils.SBindingList<SammendragK>(); //hver kilde
        #endregion //Definisjoner og deklarasjoner
        
        #region Initialisering etter manuell oppstart eller lasting, kloning, validering
        /// <summary>
        /// Initialisering
        /// </summary>
        /// <param name="bygg">Parent med konfigurasjon</param>
        /// <param name="GUID">Unik ID</param>
        /// <param name="sit">Romsituasjonen som representeres av dette sammendrag</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="bygg"/> eller <paramref name="GUID"/> eller <paramref name="sit"/> == null</exception>
        public Sammendrag(Bygning bygg, byte[] GUID, Situasjon sit)
        {
            if (bygg == null)
            {
                throw new ArgumentNullException("bygg", "Bygning kan ikke være tom");
            }
            if (GUID == null)
            {
                throw new ArgumentNullException("GUID", "GUID kan ikke være tom");
            }
            if (sit == null)
            {
                throw new ArgumentNullException("sit", "Situasjon kan ikke være tom");
            }
            Bygning_ = bygg;
            Guid_ = GUID;
            Situasjon_ = sit;
        }
        #endregion //Initialisering etter manuell oppstart eller lasting, kloning, validering

        #region Offentlige egenskaper

        /// <summary>
        /// Egenskap til å lese eieren av dette sammendrag
        /// </summary>
        public Bygning bygning
        {
            get
            {
                return Bygning_;
            }
        }

        /// <summary>
        /// Egenskap til å lese unik ID som sådan
        /// </summary>
        public byte[] guid
        {
            get
            {
                return Guid_;
            }
        }

        /// <summary>
        /// Egenskap for å lese/sette situasjonen
        /// </summary>
        /// <exception cref="System.ArgumentNullException">Verdi == null</exception>
        public Situasjon situasjon
        {
            get
            {
                return Situasjon_;
            }
            set
            {
                //Ikke oppdater hvis verdiene er de samme
                if (Situasjon_ == value)
                    return;

                if (value == null)
                    throw new System.ArgumentNullException("situasjon", "Situasjon kan ikke være tom");

                Situasjon_ = value;
            }
        }

        /// <summary>
        /// Egenskap for å lese antall bruksenheter, dvs. Antall i metoden
        /// </summary>
        public int antallBruksenheter
        {
            get
            {
                return AntallBruksenheter;
            }
        }

        /// <summary>
        /// Egenskap til å lese antall rom
        /// </summary>
        public int antallRom
        {
            get
            {
                return AntallRom;
            }
        }

        /// <summary>
        /// Egenskap til å lese antall personer
        /// </summary>
        public double antallPersoner
        {
            get
            {
                return AntallPersoner;
            }
        }

        /// <summary>
        /// Egenskap til å lese antall boenheter
        /// </summary>
        public int antallBoenheter
        {
            get
            {
                return AntallBoenheter;
            }
        }

        /// <summary>
        /// Egenskap til å lese dominerende bruk
        /// </summary>
        public enBrukskategori dominerendeBruk
        {
            get
            {
                return DominerendeBruk;
            }
        }

        /// <summary>
        /// Egenskap til å lese om det finnes tiltak i denne situasjonen
        /// </summary>
        public bool harTiltak
        {
            get
            {
                return HarTiltak;
            }
        }

        /// <summary>
        /// Egenskap for å lese maks. støy i Leq-innestøyen som peker dagens bygg
        /// </summary>
        public double maxLeqInne { get { return MaxLeqInne; } }

        /// <summary>
        /// Egenskap for å lese maks. støy i Leq-innestøyen med standardisert spekter brukt overalt
        /// </summary>
        public double maxLeqInneFull { get { return MaxLeqInneFull; } }

        /// <summary>
        /// Egenskap for å lese maks. støy i Leq-innestøyen med redusert spektrum brukt overalt
        /// </summary>
        public double maxLeqInneRed { get { return MaxLeqInneRed; } }

        /// <summary>
        /// Egenskap for å lese maks. støy i innestøyen som peker dagens bygg
        /// </summary>
        public double maxLnightInne { get { return MaxLnightInne; } }

        /// <summary>
        /// Egenskap for å lese maks. støy i innestøyen med standardisert spekter brukt overalt
        /// </summary>
        public double maxLnightInneFull { get { return MaxLnightInneFull; } }

        /// <summary>
        /// Egenskap for å lese maks. støy i innestøyen med redusert spektrum brukt overalt
        /// </summary>
        public double maxLnightInneRed { get { return MaxLnightInneRed; } }

        /// <summary>
        /// Egenskap for å lese maks. støy i NA45 som peker dagens bygg
        /// </summary>
        public double maxNA45Inne { get { return MaxNA45Inne; } }

        /// <summary>
        /// Egenskap for å lese maks. støy i NA45 med standardisert spekter brukt overalt
        /// </summary>
        public double maxNA45InneFull { get { return MaxNA45InneFull; } }

        /// <summary>
        /// Egenskap for å lese maks. støy i NA45 med redusert spektrum brukt overalt
        /// </summary>
        public double maxNA45InneRed { get { return MaxNA45InneRed; } }

        /// <summary>
        /// Egenskap for å lese maks. støy i LmaxNight som peker dagens bygg
        /// </summary>
        public double maxLmaxInne { get { return MaxLmaxInne; } }
        /// <summary>
        /// Egenskap for å lese maks. støy i LmaxNight med standardisert spekter brukt overalt
        /// </summary>
        public double maxLmaxInneFull { get { return MaxLmaxInneFull; } }

        /// <summary>
        /// Egenskap for å lese maks. støy i LmaxNight med redusert spektrum brukt overalt
        /// </summary>
        public double maxLmaxInneRed { get { return MaxLmaxInneRed; } }

        /// <summary>
        /// Egenskap til å lese prolongert søvnproblem
        /// </summary>
        public double PSP { get { return PSP_; } }

        /// <summary>
        /// Egenskap til å lese søvnproblemindikatoren
        /// </summary>
        public double SPI { get { return SPI_; } }

        /// <summary>
        /// Egenskap til å lese sum kostnader for denne situasjonen
        /// </summary>
        public double sumKostnader
        {
            get { return SumKostnader; }
        }

        /// <summary>
        /// Egenskap til å lese SammendragK_
        /// </summary>
        public CommonUtils.SBindingList<SammendragK> sammendragK
        {
            get { return SammendragK_; }
        }
        #endregion //Offentlige egenskaper

        #region Metoder

        /// <summary>
        /// Validerer tilstanden til denne instansen
        /// </summary>
        /// <param name="sti">Strengtillegg til feilmelding som er å foretrekke utlevert</param>
        /// <returns>En liste av feil funnet eller tom liste om alt er OK</returns>
        public List<string> Validate(string sti)
        {
            List<string> lst = new List<string>();

            sti += "; Sammendrag '" + Situasjon_.ToString() + "' [" + CommonUtils.CU.Bytes2Hash(Guid_) + "]";

            try
            {
                //Sjekk at situasjonen og sammendraget finnes i bygningen
                SBindingList<Situasjon> sits = this.bygning.konfigurasjon.situasjoner;
                SBindingList<Sammendrag> snds = this.bygning.sammendrag;
                sitidx = -1;
                for (int i = 0; i < sits.Count; i++) if (sits[i] == Situasjon_) { sitidx = i; break; }
                int sactr = -1;
                for (int i = 0; i < snds.Count; i++) if (snds[i] == this) { sactr = i; break; }
                if (sitidx == -1) lst.Add(sti + ": Situasjon finnes ikke i liste over situasjoner");
                if (sactr == -1) lst.Add(sti + ": Finnes ikke i tilhørende bygning");
            }
            catch
            {
                lst.Add(sti + ": Ukjent feil ved validering");
            }

            return lst;
        }

        /// <summary>
        /// Om tilstanden til denne instansen er gyldig eller ikke
        /// </summary>
        /// <returns>True = OK</returns>
        bool IsValid()
        {
            return Validate("").Count == 0;
        }

        /// <summary>
        /// Lagring av sammendrag
        /// </summary>
        /// <returns>Byte-rep. som dekoder seg selv igjen med <see cref="Load"/>(...)</returns>
        /// <exception cref="System.InvalidOperationException">Instansen er ikke i en gyldig tilstand det er fornuftig å lagre den i (<see cref="IsValid()"/> == false)</exception>
        public byte[] Save()
        {
            if (!this.IsValid())
                throw new System.InvalidOperationException("Sammendrag kan ikke lagres i den nåværende tilstanden");

            byte[] bSammendragK = null;
            List<byte[]> lSammendragK = new List<byte[]>();
            // Save layout: main version, revision, 16-byte GUID, situation index, then the values
            // block and the length-prefixed list of per-source blobs. Load reads the fields in the
            // same order, so any change here must be mirrored there and the version constants
            // raised.
            int len = 4 + 4 + 16; //versjon revisjon guid
            int d = 0;

            len += 4;//sitidx

            len += 4; //SammendragK_.Count
            for (int i = 0; i < SammendragK_.Count; i++)
            {
                bSammendragK = SammendragK_[i].Save();
                lSammendragK.Add(bSammendragK);
                len += 4 + bSammendragK.Length;
            }

            // The 4 * 3 covers one count for each of the three arrays passed to PutBytesValues
            // (ints, doubles, strings). The string array is empty, so only its count takes up
            // space.
            len += 4 * 3; //antall elementer i hver av de tre tabellene
            len += 4 * 5; //ints i første blokk
            // Twelve doubles. Adding a value means changing this count, the array below and the
            // dbls indices in Load together, or the buffer length no longer matches.
            len += 8 * 12; //doubles i andre blokk

            byte[] ret = new byte[len];

            CU.PutBytesInt(ret, ref d, VERSIONMAIN);
            CU.PutBytesInt(ret, ref d, VERSIONSUB);
            CU.PutBytesHash(ret, ref d, Guid_);

            // sitidx is only correct after Validate has run. IsValid above calls Validate, so Save
            // always writes a freshly computed index.
            CU.PutBytesInt(ret, ref d, sitidx);

            CU.PutBytesValues(ret, ref d,
                new int[] {
                    AntallBruksenheter, AntallRom, (int)DominerendeBruk, (HarTiltak ? 1 : 0), AntallBoenheter
                },
                new double[] {
                    AntallPersoner, MaxLeqInneFull, MaxLnightInneFull, MaxNA45InneFull, MaxLmaxInneFull, //5 per linje etter dette
                    PSP_, SPI_, SumKostnader, MaxLeqInneRed, MaxLnightInneRed, //10 per linje etter dette
                    MaxNA45InneRed, MaxLmaxInneRed //12 per linje etter dette
                },
                new string[] { });

            CU.PutBytesLstBytes(ret, ref d, lSammendragK);

            return ret;
        }

        /// <summary>
        /// Laster data inn i en ny instans fra byte-representasjon
        /// </summary>
        /// <param name="parent">Bygningen som eier sammendraget</param>
        /// <param name="bytes">Byte-representasjonen som dekoder til denne instansens data </param>
        /// <param name="NewGUID">Om en ny GUID skal genereres</param>
        /// <returns>Den innleste instansen</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="bytes"/> == null</exception>
        /// <exception cref="System.ArgumentException"><paramref name="bytes"/>er på feil format eller har ugyldige verdier</exception>
        public static Sammendrag Load(Bygning parent, byte[] bytes, bool NewGUID)
        {
            Sammendrag ret;
            int d = 0;
            int revisjon, versjon;
            int i, l;

            versjon = CU.GetBytesInt(bytes, ref d);
            revisjon = CU.GetBytesInt(bytes, ref d);

            byte[] bGUID = CU.GetBytesHash(bytes, ref d);
            // The stored GUID is read even when a new one is generated, because the read also
            // advances the offset d past the 16 bytes.
            if (NewGUID) bGUID = System.Guid.NewGuid().ToByteArray();

            int sitidx = CU.GetBytesInt(bytes, ref d);
            // The situation is found by position in the configuration, not by identity. The
            // configuration must therefore have the same order of situations as when the data was
            // saved, or the summary is tied to the wrong situation. An index outside the list
            // throws.
            Situasjon s = parent.konfigurasjon.situasjoner[sitidx];

            ret = new Sammendrag(parent, bGUID, s);

            string[] strs;
            int[] ints;
            double[] dbls;
            CU.GetBytesValues(bytes, ref d, out ints, out dbls, out strs);
            ret.AntallBruksenheter = ints[0];
            ret.AntallRom = ints[1];
            ret.DominerendeBruk = (enBrukskategori)Enum.ToObject(typeof(enBrukskategori), ints[2]);
            ret.HarTiltak = (ints[3] == 1);
            ret.AntallPersoner = dbls[0];
            // Data from version 1 revision 1 holds only the combined maxima in dbls[1..4] and no
            // AntallBoenheter. Newer data holds the Full values there, and the Red values in
            // dbls[8..11].
            if ((versjon > 1) || (revisjon > 1))
            {
                ret.AntallBoenheter = ints[4];
                ret.MaxLeqInneFull = dbls[1];
                ret.MaxLnightInneFull = dbls[2];
                ret.MaxNA45InneFull = dbls[3];
                ret.MaxLmaxInneFull = dbls[4];
                ret.MaxLeqInneRed = dbls[8];
                ret.MaxLnightInneRed = dbls[9];
                ret.MaxNA45InneRed = dbls[10];
                ret.MaxLmaxInneRed = dbls[11];
            }
            else
            {
                // For old data the Full and Red fields stay at -999 until LagSammendrag is run
                // again.
                ret.MaxLeqInne = dbls[1];
                ret.MaxLnightInne = dbls[2];
                ret.MaxNA45Inne = dbls[3];
                ret.MaxLmaxInne = dbls[4];
            }
            ret.PSP_ = dbls[5];
            ret.SPI_ = dbls[6];
            ret.SumKostnader = dbls[7];

            List<byte[]> lSammendragK;
            CU.GetBytesLstBytes(bytes, ref d, out lSammendragK);
            l = lSammendragK.Count;
            // Each per-source summary is loaded with this instance as its parent, and takes a new
            // GUID when NewGUID is set.
            for (i = 0; i < l; i++) ret.SammendragK_.Add(SammendragK.Load(ret, lSammendragK[i], NewGUID));

            return ret;
        }

        /// <summary>
        /// Kloning (deep copy) av sammendrag
        /// </summary>
        /// <param name="parent">Bygningen som kopien skal tilhøre</param>
        /// <returns>Kopien som ny instans</returns>
        /// <exception cref="System.ArgumentNullException"><paramref name="parent"/> == null</exception>
        public Sammendrag Clone(Bygning parent)
        {
            // The clone keeps the same GUID and the same Situasjon reference. Only the owning
            // building changes, so the copy writes to the same database row as the original.
            Sammendrag ret = new Sammendrag(parent, this.Guid_, this.Situasjon_);
            ret.AntallBruksenheter = this.AntallBruksenheter;
            ret.AntallRom = this.AntallRom;
            ret.AntallPersoner = this.AntallPersoner;
            ret.AntallBoenheter = this.AntallBoenheter;
            ret.DominerendeBruk = this.DominerendeBruk;
            ret.HarTiltak = this.HarTiltak;
            ret.MaxLeqInne = this.MaxLeqInne;
            ret.MaxLnightInne = this.MaxLnightInne;
            ret.MaxNA45Inne = this.MaxNA45Inne;
            ret.MaxLmaxInne = this.MaxLmaxInne;
            ret.MaxLeqInneFull = this.MaxLeqInneFull;
            ret.MaxLnightInneFull = this.MaxLnightInneFull;
            ret.MaxNA45InneFull = this.MaxNA45InneFull;
            ret.MaxLmaxInneFull = this.MaxLmaxInneFull;
            ret.MaxLeqInneRed = this.MaxLeqInneRed;
            ret.MaxLnightInneRed = this.MaxLnightInneRed;
            ret.MaxNA45InneRed = this.MaxNA45InneRed;
            ret.MaxLmaxInneRed = this.MaxLmaxInneRed;
            ret.PSP_ = this.PSP_;
            ret.SPI_ = this.SPI_;
            ret.SumKostnader = this.SumKostnader;

            for (int r = 0; r < this.SammendragK_.Count; r++)
                ret.SammendragK_.Add(this.SammendragK_[r].Clone(ret));

            return ret;
        }

        /// <summary>
        /// Avleser tabellstrukturen som behøves for å lagre data til databasen
        /// </summary>
        /// <param name="bredde">Nåværende forventet bredde på feltene i tabellene</param>
        /// <param name="felt">Feltnavnene i tabellen</param>
        /// <param name="typ">Datatypene som passer til feltene</param>
        /// <param name="len">Hvor lenge hvert felt skal være (der det gir mening)</param>
        public static void GetFields(enDatabredde bredde, out List<string> felt, out List<System.Data.OleDb.OleDbType> typ, out List<int> len)
        {
            felt = new List<string>();
            typ = new List<OleDbType>();
            len = new List<int>();
            // With less than full width no fields are defined. GetTable and the database writes
            // then skip this table completely.
            if (bredde < enDatabredde.Full) return; //ikke full bredde

            felt.Add("id"); typ.Add(System.Data.OleDb.OleDbType.Binary); len.Add(16);
            felt.Add("bygning"); typ.Add(System.Data.OleDb.OleDbType.Integer); len.Add(0);
            felt.Add("situasjon"); typ.Add(System.Data.OleDb.OleDbType.Integer); len.Add(0);

            felt.Add("antallBruksenheter"); typ.Add(System.Data.OleDb.OleDbType.Integer); len.Add(0);
            felt.Add("antallPersoner"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
            felt.Add("antallRom"); typ.Add(System.Data.OleDb.OleDbType.Integer); len.Add(0);
            felt.Add("antallBoenheter"); typ.Add(System.Data.OleDb.OleDbType.Integer); len.Add(0);

            // dominerendeBruk is stored as a decimal of length 2, even though the enum value is
            // written as an int.
            felt.Add("dominerendeBruk"); typ.Add(System.Data.OleDb.OleDbType.Decimal); len.Add(2);
            felt.Add("harTiltak"); typ.Add(System.Data.OleDb.OleDbType.Integer); len.Add(0);

            felt.Add("maxLeqInneFull"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
            felt.Add("maxLnightInneFull"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
            felt.Add("maxNA45InneFull"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
            felt.Add("maxLmaxInneFull"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);

            felt.Add("maxLeqInneRed"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
            felt.Add("maxLnightInneRed"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
            felt.Add("maxNA45InneRed"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
            felt.Add("maxLmaxInneRed"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);

            felt.Add("PSP"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
            felt.Add("SPI"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
            felt.Add("sumKostnader"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
        }

        /// <summary>
        /// Alle definerte ID-er for alle underliggende datatyper
        /// </summary>
        /// <param name="IDlst">lst[Tabellnavn][IDen] = har blitt filtrert gjennom eller ikke</param>
        /// <exception cref="System.Exception">Hvis noe annet går galt</exception>
        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            string tbl = "sammendrag";
            string fld = "";
            int i = 0;

            try
            {
                fld = "sammendrag";
                if (!IDlst.ContainsKey(tbl)) IDlst.Add(tbl, new Dictionary<string, bool>());
                // Dictionary.Add throws if the same GUID is already registered, for example for a
                // clone that kept its GUID. The catch then prefixes the field name and index.
                IDlst[tbl].Add(CU.Bytes2Hash(Guid_), true);

                fld = "sammendragK";
                for (i = 0; i < SammendragK_.Count; i++) SammendragK_[i].GetAllIDs(IDlst);
            }
            catch (Exception ex)
            {
                // The prefix gives the failing part and index, e.g. "sammendragK 3; ..." for the
                // fourth per-source summary.
                throw new System.Exception(fld + " " + i.ToString() + "; " + ex.Message);
            }
        }

        /// <summary>
        /// Kopiering av database til tabell(er)
        /// </summary>
        /// <param name="dbconn">Databasekoblingen å bruke</param>
        /// <param name="bredde">Hvordan databasen skal endres før oppdatering av tabellen</param>
        /// <param name="filter">Tekst, '*' separert liste av beregningsmodulidenter  hvis database kun skal leses fra en bestemt version av modulen</param>
        /// <param name="BrukByggedit">Styrer filteret på <paramref name="byggedit"/></param>
        /// <param name="byggedit">Innholdet som må stemme overens for at byggets data skal leses inn</param>
        /// <param name="Errors">Koe med feilmeldinger som kan oppstå</param>
        /// <param name="tables">Alle tabellene som kopieringen foregår til/fra</param>
        /// <param name="tabflds">Informasjon om hvilke felter de enkelte tabellene har</param>
        /// <param name="tabidcs">Indexen til hvert element i hver tabell</param>
        /// <param name="ds">Objektet alle dataadaptere kan registrere seg mot</param>
        /// <param name="adapt">Spesifikk Data-adapter som gir rask kobling til databasen</param>
        /// <returns>Om det gikk bra eller ikke</returns>
        public static bool GetTable(clsDataIO dbconn, enDatabredde bredde, string filter, bool BrukByggedit, string byggedit,
                                    Dictionary<string, DataTable> tables, Dictionary<string, dlgGetDBFields> tabflds,
                                    Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                                    DataSet ds, IDbDataAdapter adapt, ConcurrentQueue<typError> Errors)
        {
            // Returning true here means "nothing to read", not a failure. With a narrower width no
            // table is added, and the update methods later return early.
            if (bredde < enDatabredde.Full) return true;

            StringBuilder strFra = new StringBuilder(1000);
            string tbl = "sammendrag";

            try
            {
                List<string> felt; List<OleDbType> typ; List<int> len;

                GetFields(bredde, out felt, out typ, out len);
                strFra.Append("SELECT " + tbl + ".*");
                strFra.Append(" FROM Sammendrag WHERE ");
                strFra.Append(clsDatabase.GetSqlEndClause("Sammendrag.bygning", filter, byggedit, !BrukByggedit));
                DataTable tbl1;
                if (dbconn.GetRecordset(strFra.ToString(), tbl, ds, adapt, out tbl1))
                {
                    tables.Add(tbl, tbl1);
                    tabflds.Add(tbl, new dlgGetDBFields(Sammendrag.GetFields));
                    Dictionary<string, Dictionary<string, List<int>>> dix = new Dictionary<string, Dictionary<string, List<int>>>();
                    tabidcs.Add(tbl, dix);
                    // The table is indexed both by id and by bygning. UpdateFromTable for the
                    // per-source table looks up its rows through the parent key in
                    // tabidcs["sammendragK"]["sammendrag"].
                    clsDatabase.GetGuidIDX(tbl1, dix, new List<string> { "id", "bygning" });
                    return true;
                }
                else
                {
                    dbconn.GetErrors(Errors);
                    return false;
                }
            }
            catch (Exception e)
            {
                // The error queue is shared with other loaders, so writing to it is done under the
                // common signal lock.
                lock (clsInMod.SignalLock) { CU.SetError(Errors, e, "Feil ved fylling av tabell '" + tbl + "'", tbl); }
                return false;
            }
        }

        /// <summary>
        /// Oppdaterer tabell(er) fra objektet
        /// </summary>
        /// <param name="idx">Hvis objektet er et element i en blokk, map dette inn i feltet 'idx'</param>
        /// <param name="tables">Alle de forskjellige tabellene som finnes objektfelt i</param>
        /// <param name="tabidcs">Hvilken rekkefølge tabellenes id-er ligger på i tabellene</param>
        /// <param name="bredde">Skal tabellene oppdateres fullt ut eller nøyaktig hvordan databasen skal endres for å kompensere for det</param>
        /// <param name="Errors">Eventuelle feil som oppstår</param>
        /// <returns>Om feltoverføringen gikk bra</returns>
        public bool UpdateDBTable(int idx,
                                  Dictionary<string, DataTable> tables, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                                  enDatabredde bredde, ConcurrentQueue<typError> Errors)
        {
            DataTable ta;
            DataRow ra;

            string tbl = "sammendrag";
            string id = "";

            try
            {
                //Initialisere
                if (!tables.ContainsKey(tbl)) return true;
                ta = tables[tbl];
                Dictionary<string, Dictionary<string, List<int>>> dix = tabidcs[tbl];
                id = CU.Bytes2Hash(Guid_);

                // An existing row is reused by its stored index. Otherwise the index of the new
                // row (the row count before Add) is registered first, so later lookups hit the row
                // that is appended next.
                if (dix["id"].ContainsKey(id)) ra = ta.Rows[dix["id"][id][0]];
                else
                {
                    dix["id"].Add(id, new List<int>() { ta.Rows.Count });
                    ra = ta.NewRow();
                    ta.Rows.Add(ra);
                    clsDatabase.Obj2TabCol(ra, "id", Guid_);
                }

                //Feltdata
                clsDatabase.Obj2TabCol(ra, "bygning", Bygning_.bygningsnummer);

                //Den situasjonen som er i konfigurasjonen kan ha annet navn enn det som står i Situasjon_
                Situasjon s = this.bygning.konfigurasjon.FinnSituasjon(Situasjon_.navn);
                if (s == null) throw new Exception("Situasjon-navn ble ikke funnet i konfigurasjon");
                clsDatabase.Obj2TabCol(ra, "situasjon", s.id);

                clsDatabase.Obj2TabCol(ra, "antallBruksenheter", AntallBruksenheter);
                clsDatabase.Obj2TabCol(ra, "antallPersoner", AntallPersoner);
                clsDatabase.Obj2TabCol(ra, "antallRom", AntallRom);
                clsDatabase.Obj2TabCol(ra, "antallBoenheter", AntallBoenheter);
                clsDatabase.Obj2TabCol(ra, "dominerendeBruk", (int)DominerendeBruk);
                clsDatabase.Obj2TabCol(ra, "harTiltak", (HarTiltak ? 1 : 0));
                clsDatabase.Obj2TabCol(ra, "maxLeqInneFull", MaxLeqInneFull);
                clsDatabase.Obj2TabCol(ra, "maxLnightInneFull", MaxLnightInneFull);
                clsDatabase.Obj2TabCol(ra, "maxNA45InneFull", MaxNA45InneFull);
                clsDatabase.Obj2TabCol(ra, "maxLmaxInneFull", MaxLmaxInneFull);
                clsDatabase.Obj2TabCol(ra, "maxLeqInneRed", MaxLeqInneRed);
                clsDatabase.Obj2TabCol(ra, "maxLnightInneRed", MaxLnightInneRed);
                clsDatabase.Obj2TabCol(ra, "maxNA45InneRed", MaxNA45InneRed);
                clsDatabase.Obj2TabCol(ra, "maxLmaxInneRed", MaxLmaxInneRed);
                clsDatabase.Obj2TabCol(ra, "PSP", PSP_);
                clsDatabase.Obj2TabCol(ra, "SPI", SPI_);
                clsDatabase.Obj2TabCol(ra, "sumKostnader", SumKostnader);

                //Rekursivt
                for (int i = 0; i < SammendragK_.Count; i++)
                    if (!SammendragK_[i].UpdateDBTable(i, tables, tabidcs, bredde, Errors))
                        return false;

                return true;
            }
            catch (Exception e)
            {
                lock (clsInMod.SignalLock) { CU.SetError(Errors, e, "Feil ved oppdatering av " + tbl.ToLower() + " # " + idx.ToString() + " [" + id + "] i tabell", tbl); }
                return false;
            }
        }

        /// <summary>
        /// Kopiering av data til bygningen fra database
        /// </summary>
        /// <param name="idx">Kan inneholde anvist index i en blokk med data med samme type</param>
        /// <param name="tables">Dataene som skal overføres (ifra)</param>
        /// <param name="tabidcs">Indexen til tabellens innhold</param>
        /// <param name="bredde">Skal alt som finnes i tabellene overføres eller forsøke å kompensere i sanntid</param>
        /// <param name="DBverM">Databaseversjonen som leses fra - hoved</param>
        /// <param name="DBverS">Databaseversjonen som leses fra - sub</param>
        /// <param name="Errors">Eventuelle generererte feil her</param>
        /// <returns>Om alt gikk ok eller ikke</returns>
        public bool UpdateFromTable(int idx,
                                    Dictionary<string, DataTable> tables, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                                    enDatabredde bredde, int DBverM, int DBverS, ConcurrentQueue<typError> Errors)
        {
            DataTable ta;
            DataRow ra;

            Kilde k;
            int pos, pls;
            byte[] bid;

            string tbl = "sammendrag";
            string tbl2;
            string str = "";

            try
            {
                //Initialisere
                if (!tables.ContainsKey(tbl)) return true;
                ta = tables[tbl];
                Dictionary<string, Dictionary<string, List<int>>> dix = tabidcs[tbl];
                str = CU.Bytes2Hash(Guid_);

                // A missing row is an error here, unlike UpdateDBTable, which creates one.
                if (dix["id"].ContainsKey(str)) ra = ta.Rows[dix["id"][str][0]];
                else throw new Exception("Finner ikke data for " + tbl + " med id " + str);

                //Feltdata

                clsDatabase.TabCol2Int(ra, "antallBruksenheter", ref AntallBruksenheter);
                clsDatabase.TabCol2Dbl(ra, "antallPersoner", ref AntallPersoner);
                clsDatabase.TabCol2Int(ra, "antallRom", ref AntallRom);
                clsDatabase.TabCol2Enm(ra, "dominerendeBruk", out pos); DominerendeBruk = (enBrukskategori)Enum.ToObject(typeof(enBrukskategori), pos);
                pls = 0; clsDatabase.TabCol2Int(ra, "harTiltak", ref pls); this.HarTiltak = (pls == 1);

                // The database version limit is not the same as in Load. Here any main version
                // above 1 or sub version above 0 has the Full/Red columns, while older databases
                // only have the combined columns.
                if ((DBverM > 1) || (DBverS > 0))
                {
                    clsDatabase.TabCol2Int(ra, "antallBoenheter", ref AntallBoenheter);
                    clsDatabase.TabCol2Dbl(ra, "maxLeqInneFull", ref MaxLeqInneFull);
                    clsDatabase.TabCol2Dbl(ra, "maxLnightInneFull", ref MaxLnightInneFull);
                    clsDatabase.TabCol2Dbl(ra, "maxNA45InneFull", ref MaxNA45InneFull);
                    clsDatabase.TabCol2Dbl(ra, "maxLmaxInneFull", ref MaxLmaxInneFull);
                    clsDatabase.TabCol2Dbl(ra, "maxLeqInneRed", ref MaxLeqInneRed);
                    clsDatabase.TabCol2Dbl(ra, "maxLnightInneRed", ref MaxLnightInneRed);
                    clsDatabase.TabCol2Dbl(ra, "maxNA45InneRed", ref MaxNA45InneRed);
                    clsDatabase.TabCol2Dbl(ra, "maxLmaxInneRed", ref MaxLmaxInneRed);
                }
                else
                {
                    clsDatabase.TabCol2Dbl(ra, "maxLeqInne", ref MaxLeqInne);
                    clsDatabase.TabCol2Dbl(ra, "maxLnightInne", ref MaxLnightInne);
                    clsDatabase.TabCol2Dbl(ra, "maxNA45Inne", ref MaxNA45Inne);
                    clsDatabase.TabCol2Dbl(ra, "maxLmaxInne", ref MaxLmaxInne);
                }

                clsDatabase.TabCol2Dbl(ra, "PSP", ref PSP_);
                clsDatabase.TabCol2Dbl(ra, "SPI", ref SPI_);
                clsDatabase.TabCol2Dbl(ra, "sumKostnader", ref SumKostnader);

                //Rekursivt
                tbl2 = "sammendragK";
                // Per-source rows are found through the index keyed by this summary's GUID. With
                // no rows the list stays as it is.
                if (tabidcs[tbl2][tbl].ContainsKey(str))
                {
                    int idix = tables[tbl2].Columns.IndexOf("id");
                    for (pls = 0; pls < tabidcs[tbl2][tbl][str].Count; pls++)
                    {
                        ra = tables[tbl2].Rows[tabidcs[tbl2][tbl][str][pls]];
                        bid = (byte[])ra[idix];

                        clsDatabase.TabCol2Int(ra, "kilde", out pos, true);
                        k = this.bygning.konfigurasjon.FinnKilde(pos);
                        if (k == null) throw new Exception("Kilde-ID ble ikke funnet i konfigurasjon");

                        // New per-source summaries are appended to the list. If the list already
                        // had entries, SammendragK_[pls] would not be the one just added, so this
                        // relies on the list being empty on entry.
                        this.SammendragK_.Add(new SammendragK(this, bid, k));
                        if (!SammendragK_[pls].UpdateFromTable(pls, tables, tabidcs, bredde, DBverM, DBverS, Errors))
                            return false;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                lock (clsInMod.SignalLock) { CU.SetError(Errors, e, "Feil ved oppdatering av " + tbl.ToLower() + " med id " + str, tbl); }
                return false;
            }
        }

        /// <summary>
        /// Genererer et sammendrag av diverse tall
        /// </summary>
        /// <remarks>
        /// Denne metoden må endres hver gang en ny parameter legges til.
        /// </remarks>
        public void LagSammendrag()
        {
            int Antall;
            double Verdi, MaxLeq, MinUte, MinL4, MaxL4;
            double NattLmaxInne;
            double SkoleLden, LdenGrense;
            double SpiAndel, SpiBruksenhet; //for beregning av SPI
            bool IsVeg;
            bool NoStøyVeg = true;
            // The global reduced-spectrum setting decides which of the two values in each room
            // situation counts as Red and which counts as Full. When it is set, the summed value
            // is the reduced one and the _Alt value is the full one; otherwise the roles are
            // swapped.
            bool erByggetNå = clsInMod.UseReducedSpectrum;
            string[] IDs;
            Utesituasjon utst;

            //Tilbakestill alle felt som høres
            AntallBruksenheter = 0;
            AntallRom = 0;
            AntallPersoner = 0;
            AntallBoenheter = 0;
            DominerendeBruk = enBrukskategori.Ukjent;
            HarTiltak = false;
            MaxLeqInne = -999;
            MaxLnightInne = -999;
            MaxNA45Inne = -999;
            MaxLmaxInne = -999;
            MaxLeqInneFull = -999;
            MaxLnightInneFull = -999;
            MaxNA45InneFull = -999;
            MaxLmaxInneFull = -999;
            MaxLeqInneRed = -999;
            MaxLnightInneRed = -999;
            MaxNA45InneRed = -999;
            MaxLmaxInneRed = -999;
            PSP_ = 0;
            SPI_ = 0;
            SumKostnader = 0;
            HarTiltak = false;
            
            //Hvis for eksempel situasjoner eller støykilder er slettet eller lagt til etter at sammendraget sist ble generert
            //må lista oppdateres

            //Sum opp kostnader i sammendrag: kostnad for tiltak i een situasjon, alle kilder
            foreach(Tiltak tlt in bygning.tiltak)
            {
                if(tlt.situasjon == Situasjon_)
                {
                    // The sum is assigned, not added. If more than one measure set matches this
                    // situation, the last one in the list wins.
                    SumKostnader = tlt.HentSumKostnader();
                    if(tlt.tiltaksliste.Count > 0) HarTiltak = true;
                }
            }
            //Slett sammendrag for kilder som ikke lenger finnes
            for(int i = SammendragK_.Count - 1; i >= 0; i--)
                if(!bygning.konfigurasjon.kilder.Contains(SammendragK_[i].kilde))
                    SammendragK_.RemoveAt(i);
            //Legg til sammendrag for nye kilder
            foreach(Kilde knav in bygning.konfigurasjon.kilder)
            {
                bool exists = false;
                for(int j = 0; j < SammendragK_.Count; j++)
                {
                    if(knav == SammendragK_[j].kilde)
                    {
                        exists = true;
                        break;
                    }
                }
                // New sources get a new GUID, so their database rows are created on the next
                // write.
                if(!exists) SammendragK_.Add(new SammendragK(this, Guid.NewGuid().ToByteArray(), knav));
            }

            //Sammendrag om støynivået utendørs i fasadepunkter
            //Her nulles verdiene i SammendragK før de settes
            for(int i = 0; i < SammendragK_.Count; i++)
            {
                SammendragK s = SammendragK_[i];
                Kilde knav = s.kilde;
                // 999 means "no facade attenuation found". It is replaced in the indoor loop when
                // a facade point with LEQ is seen.
                s.fasadedemping = 999; //settes senere
                s.koblingsID = "";
                s.koblingsIDFrom = 0;
                // The default range 0 to 1 stays when the link ID has no from/to part or the
                // numbers cannot be read.
                s.koblingsIDTo = 1;
                s.stilleSide = "-";
                s.maxLdenUte = -999;
                s.maxLeqUte = -999;
                s.maxLnightUte = -999;
                s.maxL5AUte = -999;
                s.maxLmaxUte = -999;
                s.minLdenUte = 999;
                s.minLeqUte = 999;
                s.minL5AUte = 999;
                s.maxFPHøyde = 0;
                s.ådt = 0;
                s.andelKveld = 0;
                s.andelNatt = 0;
                s.andelMiddels = 0;
                s.andelTung = 0;
                s.grunnlagÅr = 0;
                s.prognoseÅr = 0;
                s.hastighet = 0;
                s.dekketype = "";
                s.maxLeqInne = -999;
                s.maxLnightInne = -999;
                s.maxNA45Inne = -999;
                s.maxLmaxInne = -999;
                s.maxLeqInneFull = -999;
                s.maxLnightInneFull = -999;
                s.maxNA45InneFull = -999;
                s.maxLmaxInneFull = -999;
                s.maxLeqInneRed = -999;
                s.maxLnightInneRed = -999;
                s.maxNA45InneRed = -999;
                s.maxLmaxInneRed = -999;
                s.PSP = 0;
                s.SPI = 0;

                //For veg: sjekk om det finnes fasadepunkter som ikke stammer fra VSTØY
                if(knav.navn.ToUpper() == "VEG")
                {
                    IsVeg = true;
                    NoStøyVeg = true;
                    foreach(Fasadepunkt fpnt in bygning.fasadepunkt)
                    {
                        if(fpnt.kilde == knav)
                        {
                            Utesituasjon utest = fpnt.GetUtSit(Situasjon_);
                            if((utest != null) && !fpnt.opprinnelse.Contains("VSTØY"))
                            {
                                NoStøyVeg = false;
                                break;
                            }
                        }
                    }
                }
                else IsVeg = false;
                Antall = 0;
                MinL4 = 999;
                MaxL4 = -999;
                Utesituasjon uty = null;
                foreach(Fasadepunkt fpnt in bygning.fasadepunkt)
                {
                    if(fpnt.kilde == knav)
                    {
                        utst = fpnt.GetUtSit(Situasjon_);
                        if(utst != null)
                        {
                            //For veg hoppes punkter fra VSTØY over, med mindre alle punktene kommer derfra
                            if(!IsVeg || NoStøyVeg || !fpnt.opprinnelse.Contains("VSTØY"))
                            {
                                foreach(Støynivå støy in utst.utestøy.nivå)
                                {
                                    // Outdoor levels are made comparable to free-field: -3 dB for
                                    // a point 2 m in front of the facade and -6 dB for a point on
                                    // the wall. For example, 65 on the wall counts as 59.
                                    Verdi = støy.verdi + utst.korreksjon;
                                    if(fpnt.fasaderefleksjon == enFasaderefleksjontype.Foran2m)
                                        Verdi -= 3;
                                    else if(fpnt.fasaderefleksjon == enFasaderefleksjontype.PåVeggen)
                                        Verdi -= 6;
                                    switch(støy.type.parameternavn.ToUpper())
                                    {
                                        case "LDEN":
                                            // >= lets a later point with an equal Lden take over
                                            // the height and link ID, so on ties the last point
                                            // wins.
                                            if(Verdi >= s.maxLdenUte)
                                            {
                                                s.maxLdenUte = Verdi;
                                                uty = utst;
                                                s.maxFPHøyde = fpnt.sted.h;
                                                // The link ID is expected as "id from to", separated
                                                // by spaces or semicolons. Only with exactly three
                                                // parts are the from/to numbers read.
                                                IDs = utst._koblingsIDFromTo.Split(new char[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);
                                                if(IDs.Length > 0) s.koblingsID = IDs[0];
                                                if(IDs.Length == 3)
                                                {
                                                    if((double.TryParse(IDs[1], out double A))
                                                        && (double.TryParse(IDs[2], out double B)))
                                                    {
                                                        s.koblingsIDFrom = A;
                                                        s.koblingsIDTo = B;
                                                    }
                                                    else if(IDs[1].Contains(',') || IDs[2].Contains(','))
                                                    {
                                                        IDs[1] = IDs[1].Replace(',', '.');
                                                        IDs[2] = IDs[2].Replace(',', '.');
                                                        s.koblingsIDFrom = Convert.ToDouble(IDs[1]);
                                                        s.koblingsIDTo = Convert.ToDouble(IDs[2]);
                                                    }
                                                    else if(IDs[1].Contains('.') || IDs[2].Contains('.'))
                                                    {
                                                        IDs[1] = IDs[1].Replace('.', ',');
                                                        IDs[2] = IDs[2].Replace('.', ',');
                                                        s.koblingsIDFrom = Convert.ToDouble(IDs[1]);
                                                        s.koblingsIDTo = Convert.ToDouble(IDs[2]);
                                                    }
                                                }
                                            }
                                            if(Verdi <= s.minLdenUte) s.minLdenUte = Verdi;
                                            // Only points at 4 m height (within 0.01) count for
                                            // the quiet-side rule.
                                            if(Math.Abs(fpnt.sted.h - 4) < 0.01)
                                            {
                                                Antall++;
                                                if(Verdi < MinL4) MinL4 = Verdi;
                                                if(Verdi > MaxL4) MaxL4 = Verdi;
                                            }
                                            break;
                                        case "LEQ":
                                            if(Verdi >= s.maxLeqUte) s.maxLeqUte = Verdi;
                                            if(Verdi <= s.minLeqUte) s.minLeqUte = Verdi;
                                            break;
                                        case "LNIGHT":
                                            if(Verdi >= s.maxLnightUte) s.maxLnightUte = Verdi;
                                            break;
                                        case "L5A":
                                            if(Verdi >= s.maxL5AUte) s.maxL5AUte = Verdi;
                                            if(Verdi <= s.minL5AUte) s.minL5AUte = Verdi;
                                            break;
                                        case "LMAX,NIGHT":
                                            if(Verdi >= s.maxLmaxUte) s.maxLmaxUte = Verdi;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
                // Traffic parameters are read only for road, and only from the outdoor situation
                // of the point with the highest Lden.
                if(uty != null)
                {
                    List<string> prmz;
                    if(knav.navn.ToUpper() == "VEG") prmz = new List<string> { "ÅDT", "Kveldandel", "Nattandel", "Middelandel", "Tungandel", "Hastighet", "Dekketype", "Grunnlagår", "Prognoseår" };
                    else prmz = null;
                    if(prmz != null)
                    {
                        foreach(string prm in prmz)
                        {
                            Beregningsparameter prmeter = uty.FinnBeregningsparameter(prm, null);
                            if(prmeter != null)
                            {
                                switch(prm)
                                {
                                    case "ÅDT":
                                        s.ådt = Convert.ToDouble(prmeter.verdi);
                                        break;
                                    case "Kveldandel":
                                        s.andelKveld = Convert.ToDouble(prmeter.verdi);
                                        break;
                                    case "Nattandel":
                                        s.andelNatt = Convert.ToDouble(prmeter.verdi);
                                        break;
                                    case "Middelandel":
                                        s.andelMiddels = Convert.ToDouble(prmeter.verdi);
                                        break;
                                    case "Tungandel":
                                        s.andelTung = Convert.ToDouble(prmeter.verdi);
                                        break;
                                    case "Hastighet":
                                        s.hastighet = Convert.ToDouble(prmeter.verdi);
                                        break;
                                    case "Dekketype":
                                        s.dekketype = Convert.ToString(prmeter.verdi);
                                        break;
                                    case "Grunnlagår":
                                        s.grunnlagÅr = Convert.ToInt32(prmeter.verdi);
                                        break;
                                    case "Prognoseår":
                                        s.prognoseÅr = Convert.ToInt32(prmeter.verdi);
                                        break;
                                }
                            }
                        }
                    }
                }
                //Stillesidekravet
                if(Antall > 1)
                {
                    if((MaxL4 - MinL4) > 20) s.stilleSide = "Ja"; else s.stilleSide = "Nei";
                }
            }

            // MinUte starts at the lowest double and only rises, so it tracks the highest LEQ seen
            // for each source across all units, not a minimum. The facade attenuation is updated
            // only when a new highest value is found.
            MinUte = double.MinValue;
            double[] MaxUteK = Enumerable.Repeat(double.MinValue, SammendragK_.Count).ToArray();

            //Sammendrag innendørs, økt prolongert søvnproblem og søvnproblemindikatoren
            foreach (Bruksenhet bseh in bygning.bruksenheter)
            {
                // A unit that represents others counts itself plus the ones it represents. For
                // example, representererAnt = 3 gives 4 units, and 4 times the rooms and persons.
                Antall = bseh.representerer ? 1 + bseh.representererAnt : 1;
                AntallBruksenheter += Antall;
                AntallRom += Antall * bseh.rom.Count;
                AntallPersoner += Antall * bseh.antallPersoner;
                if (bseh.brukskategori == enBrukskategori.Bolig)
                    AntallBoenheter += Antall;
                // 20 dB is the floor. Levels below it add nothing to PSP, since PSP grows with
                // (level - 20).
                NattLmaxInne = 20; //høyeste Leq inne i bruksenheten
                SpiBruksenhet = 0;
                for (int i = 0; i < SammendragK_.Count; i++)
                {
                    SammendragK s = SammendragK_[i];
                    Kilde knav = s.kilde;
                    MinUte = MaxUteK[i];
                    switch (knav.navn.ToUpper())
                    {
                        case "JERNBANE":
                            {
                                // Lden thresholds per source type for the sleep-problem share.
                                // Unknown sources use the road value.
                                LdenGrense = 45.4;
                                break;
                            }

                        case "FLY":
                            {
                                LdenGrense = 33.4;
                                break;
                            }

                        case "VEG":
                            {
                                LdenGrense = 39.4;
                                break;
                            }

                        default:
                            {
                                LdenGrense = 39.4;
                                break;
                            }
                    }

                    MaxLeq = 20;
                    // SkoleLden starts at the threshold, so a unit with no facade Lden above it
                    // gets a share of 0.
                    SkoleLden = LdenGrense;
                    foreach (Rom rm in bseh.rom) //rom-loop
                    {
                        foreach (Romsituasjon romsit in rm.romsituasjoner) //romsituasjoner-loop, filtrert på denne situasjonen
                        {
                            if (romsit.situasjon == Situasjon_)
                            {
                                foreach (Støynivå romsitsum in romsit.sumStøy.nivå) //sumStøy.nivå-loop
                                {
                                    if (romsitsum.type.parameternavn.ToUpper() == "LEQ")
                                    {
                                        if (erByggetNå)
                                        {
                                            // The unit's night level always follows the value that
                                            // is considered full spectrum. With reduced spectrum
                                            // that value is in _AltLeq, otherwise it is the summed
                                            // value.
                                            if (romsit._AltLeq > NattLmaxInne)
                                                NattLmaxInne = romsit._AltLeq;
                                            if (romsitsum.verdi > MaxLeqInneRed) MaxLeqInneRed = romsitsum.verdi;
                                            if (romsit._AltLeq > MaxLeqInneFull) MaxLeqInneFull = romsit._AltLeq;
                                        }
                                        else
                                        {
                                            if (romsitsum.verdi > NattLmaxInne)
                                                NattLmaxInne = romsitsum.verdi;
                                            if (romsitsum.verdi > MaxLeqInneFull) MaxLeqInneFull = romsitsum.verdi;
                                            if (romsit._AltLeq > MaxLeqInneRed) MaxLeqInneRed = romsit._AltLeq;
                                        }
                                    }
                                    else if (romsitsum.type.parameternavn.ToUpper() == "LNIGHT")
                                    {
                                        if (erByggetNå)
                                        {
                                            if (romsitsum.verdi > MaxLnightInneRed) MaxLnightInneRed = romsitsum.verdi;
                                            if (romsit._AltLnight > MaxLnightInneFull) MaxLnightInneFull = romsit._AltLnight;
                                        }
                                        else
                                        {
                                            if (romsitsum.verdi > MaxLnightInneFull) MaxLnightInneFull = romsitsum.verdi;
                                            if (romsit._AltLnight > MaxLnightInneRed) MaxLnightInneRed = romsit._AltLnight;
                                        }
                                    }
                                    else if (romsitsum.type.parameternavn.ToUpper() == "NA45")
                                    {
                                        if (erByggetNå)
                                        {
                                            if (romsitsum.verdi > MaxNA45InneRed) MaxNA45InneRed = romsitsum.verdi;
                                            if (romsit._AltNA45 > MaxNA45InneFull) MaxNA45InneFull = romsit._AltNA45;
                                        }
                                        else
                                        {
                                            if (romsitsum.verdi > MaxNA45InneFull) MaxNA45InneFull = romsitsum.verdi;
                                            if (romsit._AltNA45 > MaxNA45InneRed) MaxNA45InneRed = romsit._AltNA45;
                                        }
                                    }
                                    else if (romsitsum.type.parameternavn.ToUpper() == "LMAX,NIGHT")
                                    {
                                        if (erByggetNå)
                                        {
                                            if (romsitsum.verdi > MaxLmaxInneRed) MaxLmaxInneRed = romsitsum.verdi;
                                            if (romsit._AltLmaxnight > MaxLmaxInneFull) MaxLmaxInneFull = romsit._AltLmaxnight;
                                        }
                                        else
                                        {
                                            if (romsitsum.verdi > MaxLmaxInneFull) MaxLmaxInneFull = romsitsum.verdi;
                                            if (romsit._AltLmaxnight > MaxLmaxInneRed) MaxLmaxInneRed = romsit._AltLmaxnight;
                                        }
                                    }
                                }
                                
                                foreach (StøyInne inee in romsit.innestøy) //innestøy-loop
                                {
                                    if (inee.kilde == knav)
                                    {
                                        foreach (Støynivå romsitkilde in inee.innestøy.nivå) //innestøy.innestøy.nivå-loop
                                        {
                                            if (romsitkilde.type.parameternavn.ToUpper() == "LEQ")
                                            {
                                                if (erByggetNå)
                                                {
                                                    // MaxLeq (used for the source's PSP) likewise uses
                                                    // the full-spectrum value, whichever field holds it.
                                                    if (inee._AltLeq > MaxLeq) MaxLeq = inee._AltLeq;
                                                    if (romsitkilde.verdi > s.maxLeqInneRed) s.maxLeqInneRed = romsitkilde.verdi;
                                                    if (inee._AltLeq > s.maxLeqInneFull) s.maxLeqInneFull = inee._AltLeq;
                                                }
                                                else
                                                {
                                                    if (romsitkilde.verdi > MaxLeq) MaxLeq = romsitkilde.verdi;
                                                    if (romsitkilde.verdi > s.maxLeqInneFull) s.maxLeqInneFull = romsitkilde.verdi;
                                                    if (inee._AltLeq > s.maxLeqInneRed) s.maxLeqInneRed = inee._AltLeq;
                                                }
                                            }
                                            else if (romsitkilde.type.parameternavn.ToUpper() == "LNIGHT")
                                            {
                                                if (erByggetNå)
                                                {
                                                    if (romsitkilde.verdi > s.maxLnightInneRed) s.maxLnightInneRed = romsitkilde.verdi;
                                                    if (inee._AltLnight > s.maxLnightInneFull) s.maxLnightInneFull = inee._AltLnight;
                                                }
                                                else
                                                {
                                                    if (romsitkilde.verdi > s.maxLnightInneFull) s.maxLnightInneFull = romsitkilde.verdi;
                                                    if (inee._AltLnight > s.maxLnightInneRed) s.maxLnightInneRed = inee._AltLnight;
                                                }
                                            }
                                            else if (romsitkilde.type.parameternavn.ToUpper() == "NA45")
                                            {
                                                if (erByggetNå)
                                                {
                                                    if (romsitkilde.verdi > s.maxNA45InneRed) s.maxNA45InneRed = romsitkilde.verdi;
                                                    if (inee._AltNA45 > s.maxNA45InneFull) s.maxNA45InneFull = inee._AltNA45;
                                                }
                                                else
                                                {
                                                    if (romsitkilde.verdi > s.maxNA45InneFull) s.maxNA45InneFull = romsitkilde.verdi;
                                                    if (inee._AltNA45 > s.maxNA45InneRed) s.maxNA45InneRed = inee._AltNA45;
                                                }
                                            }
                                            else if (romsitkilde.type.parameternavn.ToUpper() == "LMAX,NIGHT")
                                            {
                                                if (erByggetNå)
                                                {
                                                    if (romsitkilde.verdi > s.maxLmaxInneRed) s.maxLmaxInneRed = romsitkilde.verdi;
                                                    if (inee._AltLmaxnight > s.maxLmaxInneFull) s.maxLmaxInneFull = inee._AltLmaxnight;
                                                }
                                                else
                                                {
                                                    if (romsitkilde.verdi > s.maxLmaxInneFull) s.maxLmaxInneFull = romsitkilde.verdi;
                                                    if (inee._AltLmaxnight > s.maxLmaxInneRed) s.maxLmaxInneRed = inee._AltLmaxnight;
                                                }
                                            }
                                        }

                                        //Utestøy i fasadepunktene til lydvegene
                                        foreach (Lydveg lvg in inee.lydveger) //lydveg-loop
                                        {
                                            if (lvg.fasadepunkt != null)
                                            {
                                                utst = lvg.fasadepunkt.GetUtSit(Situasjon_);
                                                if (utst != null)
                                                {
                                                    foreach (Støynivå utesit in utst.utestøy.nivå) //utestøy.nivå-loop
                                                    {
                                                        Verdi = utesit.verdi + utst.korreksjon;
                                                        if (utst.fasadepunkt.fasaderefleksjon == enFasaderefleksjontype.Foran2m)
                                                            Verdi -= 3;
                                                        else if (utst.fasadepunkt.fasaderefleksjon == enFasaderefleksjontype.PåVeggen)
                                                            Verdi -= 6;
                                                        if (utesit.type.parameternavn.ToUpper() == "LDEN")
                                                        {
                                                            if (Verdi > SkoleLden) SkoleLden = Verdi;
                                                        }
                                                        else if (utesit.type.parameternavn.ToUpper() == "LEQ")
                                                        {
                                                            if (Verdi > MinUte)
                                                            {
                                                                MinUte = Verdi;
                                                                // The attenuation is the outdoor LEQ minus the
                                                                // indoor LEQ for this source. For example, 62
                                                                // outside and 30 inside gives 32. Values above 998
                                                                // are clamped to the "not set" marker 999.
                                                                Støynivå lydnivå = inee.innestøy.FinnNivå("LEQ");
                                                                if (lydnivå != null)
                                                                {
                                                                    s.fasadedemping = MinUte - lydnivå.verdi;
                                                                    if (s.fasadedemping > 998) s.fasadedemping = 999;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        } //end lydveg-loop
                                    }
                                } //end innestøy-loop
                            }
                        } //end romsituasjoner-loop
                    } //end rom-loop
                    MaxUteK[i] = MinUte;
                    // PSP per source: 2 % per dB above 20, times persons. For example, MaxLeq 35,
                    // 2 persons and Antall 1 gives 2*15/100*2 = 0.6.
                    s.PSP += 2 * (MaxLeq - 20) / 100 * bseh.antallPersoner * Antall;
                    // SPI share: 1.58 % per dB of Lden above the threshold. For example, road at
                    // 49.4 gives 1.58*10/100 = 0.158. From 1 upward the share is capped, so every
                    // person counts once.
                    SpiAndel = 1.58 * (SkoleLden - LdenGrense) / 100;
                    if (SpiAndel < 1)
                    {
                        s.SPI += SpiAndel * bseh.antallPersoner * Antall;
                    }
                    else
                    {
                        s.SPI += bseh.antallPersoner * Antall; //Må være i hele personer..
                    }

                    // The unit's shares from all sources are added up and capped at 1 below. The
                    // building SPI therefore counts each person at most once, even with several
                    // sources.
                    SpiBruksenhet += SpiAndel;

                    if (erByggetNå) //velg redusert eller fullt spektrum
                    {
                        s.maxLeqInne = s.maxLeqInneRed;
                        s.maxLnightInne = s.maxLnightInneRed;
                        s.maxNA45Inne = s.maxNA45InneRed;
                        s.maxLmaxInne = s.maxLmaxInneRed;
                    }
                    else
                    {
                        s.maxLeqInne = s.maxLeqInneFull;
                        s.maxLnightInne = s.maxLnightInneFull;
                        s.maxNA45Inne = s.maxNA45InneFull;
                        s.maxLmaxInne = s.maxLmaxInneFull;
                    }
                }
                if (SpiBruksenhet > 1) SpiBruksenhet = 1;
                SPI_ += SpiBruksenhet * bseh.antallPersoner * Antall;
                // Building PSP uses the highest level in the unit across all sources, not the sum
                // of the per-source PSP values.
                PSP_ += 2 * (NattLmaxInne - 20) / 100 * bseh.antallPersoner * Antall;
            } //end bygning.bruksenheter-loop
            
            int rbo = 0;
            int rsb = 0;
            int rei = 0;
            int cbo = 0;
            int csb = 0;
            int cei = 0;
            double pbo = 0;
            double psb = 0;
            double pei = 0;
            foreach (Bruksenhet bsehdom in bygning.bruksenheter) //bruksenheter-loop
            {
                // First pass: the first known category is taken, a non-sensitive one is overridden
                // by any known category, and "other sensitive" is overridden by housing, school or
                // care. The next block then sets any of those three directly.
                if(DominerendeBruk == enBrukskategori.Ukjent) DominerendeBruk = bsehdom.brukskategori;
                else if(DominerendeBruk == enBrukskategori.IkkeStøyfølsom && bsehdom.brukskategori != enBrukskategori.Ukjent)
                    DominerendeBruk = bsehdom.brukskategori;
                else if(DominerendeBruk == enBrukskategori.AnnenStøyfølsom)
                {
                    if(bsehdom.brukskategori == enBrukskategori.Bolig || bsehdom.brukskategori == enBrukskategori.SkoleBarnehage
                        || bsehdom.brukskategori == enBrukskategori.SykehusEldreInst)
                        DominerendeBruk = bsehdom.brukskategori;
                }
                if (bsehdom.brukskategori == enBrukskategori.Bolig
                    || bsehdom.brukskategori == enBrukskategori.SkoleBarnehage
                    || bsehdom.brukskategori == enBrukskategori.SykehusEldreInst)
                {
                    DominerendeBruk = bsehdom.brukskategori;
                    Antall = bsehdom.representerer ? 1 + bsehdom.representererAnt : 1;
                    if (bsehdom.brukskategori == enBrukskategori.Bolig)
                    {
                        rbo += Antall;
                        cbo += Antall * bsehdom.rom.Count;
                        pbo += Antall * bsehdom.antallPersoner;
                    }
                    else if (bsehdom.brukskategori == enBrukskategori.SkoleBarnehage)
                    {
                        rsb += Antall;
                        csb += Antall * bsehdom.rom.Count;
                        psb += Antall * bsehdom.antallPersoner;
                    }
                    else if (bsehdom.brukskategori == enBrukskategori.SykehusEldreInst)
                    {
                        rei += Antall;
                        cei += Antall * bsehdom.rom.Count;
                        pei += Antall * bsehdom.antallPersoner;
                    }
                }
            } //end bruksenheter-loop
            // Among housing, school and care the one with most units wins. On a tie the room
            // counts decide, and after that the person counts. Categories not in the tie are set
            // to 0 so they cannot win a later round.
            if ((DominerendeBruk == enBrukskategori.Bolig)
                || (DominerendeBruk == enBrukskategori.SkoleBarnehage)
                || (DominerendeBruk == enBrukskategori.SykehusEldreInst))
            {
                List<int> liste = new List<int> { rbo, rsb, rei };
                List<int> idxes = CommonUtils.CU.IndexOfLargestInArray(liste);
                if (idxes.Count == 1)
                {
                    if (idxes[0] == 0) DominerendeBruk = enBrukskategori.Bolig;
                    else if (idxes[0] == 1) DominerendeBruk = enBrukskategori.SkoleBarnehage;
                    else if (idxes[0] == 2) DominerendeBruk = enBrukskategori.SykehusEldreInst;
                }
                else
                {
                    liste.Clear();
                    if(idxes.Contains(0)) liste.Add(cbo); else liste.Add(0);
                    if(idxes.Contains(1)) liste.Add(csb); else liste.Add(0);
                    if(idxes.Contains(2)) liste.Add(cei); else liste.Add(0);
                    idxes = CommonUtils.CU.IndexOfLargestInArray(liste);
                    if (idxes.Count == 1)
                    {
                        if (idxes[0] == 0) DominerendeBruk = enBrukskategori.Bolig;
                        else if (idxes[0] == 1) DominerendeBruk = enBrukskategori.SkoleBarnehage;
                        else if (idxes[0] == 2) DominerendeBruk = enBrukskategori.SykehusEldreInst;
                    }
                    else
                    {
                        List<double> lst = new List<double>();
                        if (idxes.Contains(0)) lst.Add(pbo); else lst.Add(0);
                        if (idxes.Contains(1)) lst.Add(psb); else lst.Add(0);
                        if (idxes.Contains(2)) lst.Add(pei); else lst.Add(0);
                        // If persons are tied too, the first index returned is used, so housing
                        // comes before school, and school before care.
                        idxes = CommonUtils.CU.IndexOfLargestInArray(lst);
                        //Hvis ikke en av dem er den høyeste gjenstår en tilnærming (bør flagges om dette skjer)
                        if (idxes[0] == 0) DominerendeBruk = enBrukskategori.Bolig;
                        else if (idxes[0] == 1) DominerendeBruk = enBrukskategori.SkoleBarnehage;
                        else if (idxes[0] == 2) DominerendeBruk = enBrukskategori.SykehusEldreInst;
                    }
                }
            }

            // The combined maxima follow the same spectrum choice as the per-source values above.
            if(erByggetNå) //velg redusert eller fullt spektrum
            {
                MaxLeqInne = MaxLeqInneRed;
                MaxLnightInne = MaxLnightInneRed;
                MaxNA45Inne = MaxNA45InneRed;
                MaxLmaxInne = MaxLmaxInneRed;
            }
            else
            {
                MaxLeqInne = MaxLeqInneFull;
                MaxLnightInne = MaxLnightInneFull;
                MaxNA45Inne = MaxNA45InneFull;
                MaxLmaxInne = MaxLmaxInneFull;
            }
        } //end sub LagSammendrag

        /// <summary>
        /// Switches the combined maxima between reduced and full spectrum without recomputing.
        /// Because only stored Red/Full values are used, it works after Load, which restores only
        /// those.
        /// </summary>
        public void RefreshSammendrag(bool UseRedSpec)
        {
            MaxLeqInne = UseRedSpec ? MaxLeqInneRed : MaxLeqInneFull;
            MaxLmaxInne = UseRedSpec ? MaxLmaxInneRed : MaxLmaxInneFull;
            MaxLnightInne = UseRedSpec ? MaxLnightInneRed : MaxLnightInneFull;
            MaxNA45Inne = UseRedSpec ? MaxNA45InneRed : MaxNA45InneFull;

            //sammendragk
            for (int s = 0; s < SammendragK_.Count; s++)
            {
                SammendragK sm = SammendragK_[s];
                sm.maxLeqInne = UseRedSpec ? sm.maxLeqInneRed : sm.maxLeqInneFull;
                sm.maxLmaxInne = UseRedSpec ? sm.maxLmaxInneRed : sm.maxLmaxInneFull;
                sm.maxLnightInne = UseRedSpec ? sm.maxLnightInneRed : sm.maxLnightInneFull;
                sm.maxNA45Inne = UseRedSpec ? sm.maxNA45InneRed : sm.maxNA45InneFull;
            }
        }
        #endregion //Metoder
    } //end class Sammendrag
} //end namespace
