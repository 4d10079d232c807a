using GeoUtils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Text;
using CommonUtils;

namespace Innemodul
{
    /// <summary>
    /// Bruksenhet er bygget opp av et antall rom med tilhørende støy, personer og forhold
    /// </summary>
    public class Bruksenhet : INotifyPropertyChanged, IHarGUID
    {
        #region Egenskaper

        /// <summary>
        /// The format version written by Save. Load reads these two numbers first and uses them to
        /// pick which fields exist. Raise VERSIONSUB, and add a matching gate in Load, whenever the
        /// byte layout changes.
        /// </summary>
        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 3;
        /// <summary>
        /// Hvilket bygg som Bruksenheten hører til
        /// </summary>
        Bygning Bygning_ = null;
        /// <summary>
        /// Rappar, i bruk under Import, kan overstyre andre egenskaper spesifisert under
        /// </summary>
        System.Collections.Hashtable Rappar = null;
        /// <summary>
        /// Beskrivelse, for eksempel navn på leilighet
        /// </summary>
        string Beskrivelse = "";
        /// <summary>
        /// Brukes til det endelige nummeret på bruksenheten i rapporten, f.eks. leilighetsnummer som finnes i matrikkelen
        /// </summary>
        string Bruksenhetsnummer = "0";
        /// <summary>
        /// Rom og rommet tilhørende situasjoner og støykilder er hierarkisk oppbygget fra dette objektet
        /// </summary>
        SBindingList<Rom> Rom_ = new SBindingList<Rom>();
        /// <summary>
        /// Globalt unikt ID som identifiserer objektet
        /// </summary>
        byte[] Guid_ = null;
        /// <summary>
        /// Referanse til vedlegg i dokumentasjonen
        /// </summary>
        string Referanse = "";
        /// <summary>
        /// Antall personer bruksenheten representerer
        /// </summary>
        double AntallPersoner = 0d;
        /// <summary>
        /// Personens adresse (navn og nr) 
        /// </summary>
        string EierAdresse = "";
        /// <summary>
        /// Personens eMail
        /// </summary>
        string EiereMail_ = "";
        /// <summary>
        /// Personens navn
        /// </summary>
        string EierNavn = "";
        /// <summary>
        /// Personens telefonnummer
        /// </summary>
        string EierTelefon = "";
        /// <summary>
        /// Bruksenheten representerer andre på samme adresse
        /// </summary>
        bool Representerer = false;
        /// <summary>
        /// Antall personer bruksenheten når den representerer andre på samme adresse
        /// </summary>
        int RepresentererAnt = 0;
        /// <summary>
        /// Set only when an old file or old database row is converted through
        /// clsImport.HentLeilInst. Clone and Merge copy it across. It is not written by Save or
        /// UpdateDBTable.
        /// </summary>
        public int _tempRepresentererInst = 0;
        enBrukskategori Brukskategori = enBrukskategori.Bolig; // Flyttet 11.08.20
        int Etasje = 0; // Flyttet 11.08.20
        bool Autogenerert = false; // Lagt til 26.08.20
        string KontaktAdresse = "";
        string KontakteMail_ = "";
        string KontaktNavn = "";
        string KontaktTelefon = "";
        /// <summary>
        /// While true, NotifyPropertyChanged does nothing. Load, Clone, Merge and UpdateFromTable
        /// set it around bulk assignments so that loading does not fire events or reset
        /// Autogenerert.
        /// </summary>
        bool _IsUpdating =false;


        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region construct

        /// <summary>
        /// Both arguments are required. NotifyPropertyChanged reads bygning._isUpdating, so a unit
        /// without a building would fail on its first change.
        /// </summary>
        public Bruksenhet(Bygning bygn, byte[] GUID)
        {
            if (bygn == null) throw new ArgumentNullException("bygn", "Bygning kan ikke være tom");
            if (GUID == null) throw new ArgumentNullException("GUID", "GUID kan ikke være tom");

            Bygning_ = bygn;
            Guid_ = GUID;
            // Any add, remove or change in the room list raises "rom" for this unit. Through
            // NotifyPropertyChanged it also clears Autogenerert unless updating is suppressed.
            Rom_.ListChanged += Rom__ListChanged;
        }

        #endregion

        #region Hierarkisk egenskaper

        /// <summary>
        /// Hvilket bygg som Bruksenheten hører til.
        /// </summary>
        public Bygning bygning
        {
            get { return Bygning_; }
            set
            {
                if (this.Bygning_ != value)
                {
                    if (value == null) throw new ArgumentNullException("bygning", "Bygning kan ikke være tom");
                    Bygning_ = value;
                    NotifyPropertyChanged("bygning");
                }
            }
        }
        public System.Collections.Hashtable rappar
        {
            get { return this.Rappar; } set { this.Rappar = value; }
        }

        /// <summary>
        /// Globalt unikt ID som identifiserer objektet.
        /// </summary>
        public byte[] guid { get { return Guid_; } }

        /// <summary>
        /// Antall personer bruksenheten representerer.
        /// </summary>
        public double antallPersoner
        {
            get { return AntallPersoner; }
            set
            {
                if (AntallPersoner != value)
                {
                    // The check runs only when the value actually changes. Zero is allowed, and
                    // negative values are refused with no state change.
                    if (value < 0) throw new ArgumentException("Antall personer kan ikke være mindre enn 0", "antallPersoner");
                    AntallPersoner = value;
                    NotifyPropertyChanged("antallPersoner");
                }
            }
        }

        /// <summary>
        /// Beskrivelser, for eksempel navn på leilighet.
        /// </summary>
        public string beskrivelse
        {
            get { return Beskrivelse; }
            set
            {
                if (Beskrivelse != value)
                {
                    // Null is stored as "" so that Save, Validate and the Trim calls in Merge can
                    // use the string without null checks. The other string setters follow the same
                    // rule.
                    if (value == null)
                        Beskrivelse = "";
                    else
                        Beskrivelse = value;
                    NotifyPropertyChanged("beskrivelse");
                }
            }
        }

        /// <summary>
        /// Brukes til det endelige nummeret på bruksenheten i rapporten
        /// </summary>
        public string bruksenhetsnummer
        {
            get { return Bruksenhetsnummer; }
            set
            {
                // Like the other string properties, null is stored as "". Validate, Save
                // and Merge call members on this field and expect it to be non-null.
                if (Bruksenhetsnummer != value)
                {
                    if (value == null)
                        Bruksenhetsnummer = "";
                    else
                        Bruksenhetsnummer = value;
                    NotifyPropertyChanged("bruksenhetsnummer");
                }
            }
        }

        /// <summary>
        /// Bruksenheten representerer andre på samme adresse
        /// </summary>
        public bool representerer
        {
            get { return Representerer; }
            set
            {
                if (Representerer != value)
                {
                    Representerer = value;
                    NotifyPropertyChanged("representerer");
                }
            }
        }

        /// <summary>
        /// Antall personer bruksenheten når den representerer andre på samme adresse
        /// </summary>
        public int representererAnt
        {
            get { return RepresentererAnt; }
            set
            {
                if (RepresentererAnt != value)
                {
                    RepresentererAnt = value;
                    NotifyPropertyChanged("representererAnt");
                }
            }
        }

        /// <summary>
        /// Brukskategori, bolig eller undervisning.
        /// </summary>
        public enBrukskategori brukskategori
        {
            get { return Brukskategori; }
            set
            {
                if (Brukskategori != value)
                {
                    Brukskategori = value;
                    NotifyPropertyChanged("brukskategori");
                }
            }
        }
        /// <summary>
        /// Personens adresse (navn og nr).
        /// </summary>
        public string eierAdresse
        {
            get { return EierAdresse; }
            set
            {
                if (EierAdresse != value)
                {
                    if (value == null)
                        EierAdresse = "";
                    else
                        EierAdresse = value;

                    NotifyPropertyChanged("eierAdresse");
                }
            }
        }

        /// <summary>
        /// Personens eMail.
        /// </summary>
        public string eiereMail_
        {
            get { return EiereMail_; }
            set
            {
                if (EiereMail_ != value)
                {
                    if (value == null)
                        EiereMail_ = "";
                    else
                        EiereMail_ = value;

                    NotifyPropertyChanged("eiereMail_");
                }
            }
        }

        /// <summary>
        /// Personens navn.
        /// </summary>
        public string eierNavn
        {
            get { return EierNavn; }
            set
            {
                if (EierNavn != value)
                {
                    if (value == null)
                        EierNavn = "";
                    else
                        EierNavn = value;

                    NotifyPropertyChanged("eierNavn");
                }
            }
        }

        /// <summary>
        /// Personens telefonnummer.
        /// </summary>
        public string eierTelefon
        {
            get { return EierTelefon; }
            set
            {
                if (EierTelefon != value)
                {
                    if (value == null)
                        EierTelefon = "";
                    else
                        EierTelefon = value;

                    NotifyPropertyChanged("eierTelefon");
                }
            }
        }

        /// <summary>
        /// Etasje der leilighetene ligger. Hvis bolig settes
        /// </summary>
        public int etasje { get { return Etasje; } set { if (Etasje != value) { Etasje = value; NotifyPropertyChanged("etasje"); } } }
        public string kontaktAdresse { get { return KontaktAdresse; } set { if (KontaktAdresse != value) { if (value == null) KontaktAdresse = ""; else KontaktAdresse = value; NotifyPropertyChanged("kontaktAdresse"); } } }
        public string kontakteMail_ { get { return KontakteMail_; } set { if (KontakteMail_ != value) { if (value == null) KontakteMail_ = ""; else KontakteMail_ = value; NotifyPropertyChanged("kontakteMail_"); } } }
        public string kontaktNavn { get { return KontaktNavn; } set { if (KontaktNavn != value) { if (value == null) KontaktNavn = ""; else KontaktNavn = value; NotifyPropertyChanged("kontaktNavn"); } } }
        public string kontaktTelefon { get { return KontaktTelefon; } set { if (KontaktTelefon != value) { if (value == null) KontaktTelefon = ""; else KontaktTelefon = value; NotifyPropertyChanged("kontaktTelefon"); } } }

        /// <summary>
        /// Inneholder støyberegningspunkter i rom
        /// </summary>
        public SBindingList<Rom> rom { get { return Rom_; } }
        private void Rom__ListChanged(object sender, ListChangedEventArgs e) { NotifyPropertyChanged("rom"); }
        /// <summary>
        /// Referanse til dokumentasjon.
        /// </summary>
        public string referanse
        {
            get { return Referanse; }
            set
            {
                if (Referanse != value)
                {
                    if (value == null)
                        Referanse = "";
                    else
                        Referanse = value;
                    NotifyPropertyChanged("referanse");
                }
            }
        }
        /// <summary>
        /// Hvorvidt bygningen er autogenerert ved enkel beregningsmodus, lagt til 26.08.20 
        /// </summary>
        public bool autogenerert { get { return Autogenerert; } set { if (Autogenerert != value) { Autogenerert = value; } } }

        #endregion



        #region Funksjoner

        /// <summary>
        /// Drops every subscriber. Merge and CheckAndCreateMissingSituationsForMerge call
        /// ClearNotify on objects moved from another unit, so the old owner's handlers stop
        /// receiving their events.
        /// </summary>
        public void ClearNotify() { PropertyChanged = null; }
        private void NotifyPropertyChanged(string name)
        {
            // Changes are silent while this unit or its building is in bulk update. Any other
            // reported change marks the unit as edited by hand by clearing Autogenerert, even if
            // no one listens.
            if (_IsUpdating || bygning._isUpdating) return;
            Autogenerert = false;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Gir en beskrivelse av bruksenheten i hierarkiet
        /// </summary>
        /// <returns>Bruksenhetsnummer + brukskategori + beskrivelse</returns>
        public string IDTypeDescription()
        {
            // Example: number "12", category Bolig and description "Leil. A" give "12 (<category
            // text>): Leil. A". The category text comes from clsInMod.enBrukskat2Str.
            return Bruksenhetsnummer + " (" + clsInMod.enBrukskat2Str(Brukskategori) + "): " + Beskrivelse;
        }

        /// <summary>
        /// Sjekker om alle forutsetninger for objektet er oppfylt.
        /// </summary>
        /// <param name="sti">Hierarkisk sti for lettere å identifisere feilende objekt</param>
        /// <param name="ignoreMissingFP">Ikke fortapse validering om fasadepunkt mangler</param>
        /// <returns>List med alle valideringsfeil.</returns>
        public List<string> Validate(string sti, bool ignoreMissingFP)
        {
            List<string> errors = new List<string>();
            try
            {
                // Extends the caller's path, for example "Bygg 1; Bruksenhet '12' [<hash>]", so
                // every message below can be traced to this unit.
                sti = sti + "; Bruksenhet '" + Bruksenhetsnummer + "' [" + CU.Bytes2Hash(Guid_) + "]";
                // Hvis Bruksenheten ikke finnes i bygget
                SBindingList<Bruksenhet> bruksenheter = this.bygning.bruksenheter;
                int ii, indBru = -1;
                // Reports an error when the parent building's list does not hold this exact
                // instance. Reference equality is used, so an object with the same GUID does not
                // count.
                for (ii = 0; ii < bruksenheter.Count; ii++)
                {
                    if (bruksenheter[ii] == this)
                    {
                        indBru = ii;
                        break;
                    }
                }
                if (indBru == -1) errors.Add(sti + ": Finnes ikke i tilhørende bygning");
                // Every ordered pair is compared, so each pair of rooms whose names match after
                // trimming and ignoring case gives two messages, one per room. The cost grows with
                // the square of the room count.
                foreach (Rom r1 in Rom_)
                {
                    foreach (Rom r2 in Rom_)
                    {
                        if (r2 == r1) continue;
                        if (r2.navn.ToUpper().Trim() == r1.navn.ToUpper().Trim())
                            errors.Add(sti + ": Rom med navn '" + r1.navn.Trim() + "' er gjentatt");
                    }
                }
                foreach (Rom r in Rom_) errors.AddRange(r.Validate(sti, ignoreMissingFP));
            }
            catch (Exception)
            {
                errors.Add(sti + ": Ukjent feil ved validering");
            }
            return errors;
        }
        /// <summary>
        /// Sjekker om alle forutsetninger for objektet er oppfylt.
        /// </summary>
        /// <param name="ignoreMissingFP">Ikke fortapse validering om fasadepunkt mangler</param>
        /// <returns>Resultat av valideringssjekken</returns>
        private bool IsValid(bool ignoreMissingFP) { return Validate("", ignoreMissingFP).Count == 0; }

        /// <summary>
        /// Lagrer objektet til en byteverdi. Denne kan igjen leses inn med statisk metode Load.
        /// </summary>
        /// <param name="ignoreMissingFP">Ikke fortapse validering om fasadepunkt mangler</param>
        /// <returns>Objektet lagret til en byteverdi.</returns>
        public byte[] Save(bool ignoreMissingFP)
        {
            // Saving is refused when validation reports anything. With ignoreMissingFP true,
            // missing facade points are not counted. Rooms are validated again inside Rom.Save.
            if (!IsValid(ignoreMissingFP))
                throw new InvalidOperationException("Bruksenhet kan ikke lagres i den nåværende tilstanden");
            List<byte[]> rombytes = new List<byte[]>();
            byte[] b;
            byte[] bytes;
            // Buffer size before rooms: the fixed header bytes, then a 4-byte length plus Length
            // for each of the eleven strings, then one byte for each of the two bools. This must
            // stay in step with what CU.PutBytesValues and CU.PutBytesBool write.
            int len = 56 + // Guid
                        4 + // Version detect
                          4 + Beskrivelse.Length +
                          4 + Referanse.Length +
                          4 + EierAdresse.Length +
                          4 + EiereMail_.Length +
                          4 + EierNavn.Length +
                          4 + EierTelefon.Length +
                          4 + KontaktAdresse.Length +
                          4 + KontakteMail_.Length +
                          4 + KontaktNavn.Length +
                          4 + KontaktTelefon.Length +
                          4 + Bruksenhetsnummer.Length +
                          1 + 1; // Lagt til boolske felt

            int pos = 0;
            // 4 bytes for the room count. Each room then adds its own 4-byte length prefix plus
            // its saved bytes.
            len += 4;
            for (Int32 ii = 0; ii < Rom_.Count; ii++)
            {
                // Each room is serialised before the buffer is allocated, because its length is
                // needed to size the buffer. Rom.Save may throw on an invalid room.
                b = Rom_[ii].Save(ignoreMissingFP);
                rombytes.Add(b);
                len += 4 + b.Length;
            }
            bytes = new byte[len];
            CU.PutBytesInt(bytes, ref pos, VERSIONMAIN);
            CU.PutBytesInt(bytes, ref pos, VERSIONSUB);
            CU.PutBytesHash(bytes, ref pos, Guid_);
            CU.PutBytesValues(bytes, ref pos,
                new int[] { 0, (Int32)Brukskategori, Etasje, RepresentererAnt },
                new double[] { AntallPersoner },
                new string[] { Beskrivelse, Referanse, EierAdresse, EiereMail_, EierNavn, EierTelefon,
                               KontaktAdresse, KontakteMail_,KontaktNavn, KontaktTelefon,
                               Bruksenhetsnummer});
            // The write order here must match Load: value block, then Representerer, then the room
            // list, then Autogenerert. Load reads Representerer before the rooms and Autogenerert
            // after them.
            CU.PutBytesBool(bytes, ref pos, Representerer);
            CU.PutBytesLstBytes(bytes, ref pos, rombytes);
            CU.PutBytesBool(bytes, ref pos, Autogenerert);
            return bytes;
        }

        /// <summary>
        /// Leser inn byteverdier som et Bruksenhet-objekt.
        /// </summary>
        /// <param name="parent">Hvilket bygg denne bruksenheten tilhører</param>
        /// <param name="bytes">Byteverdiene brukt til å lese inn objektet</param>
        /// <param name="NewGUID">Om objektet skal bruke en nyopprettet GUID eller den som var lagret</param>
        /// <returns>Et nytt objekt med de leste verdiene</returns>
        public static Bruksenhet Load(Bygning parent, byte[] bytes, bool NewGUID)
        {
            Bruksenhet b;

            int pos = 0, i, len, lstCount;
            Int32 Versjonnummer = CU.GetBytesInt(bytes, ref pos);
            Int32 Subversjon = CU.GetBytesInt(bytes, ref pos);
            int[] valInts;
            double[] valDbls;
            string[] valStrs;
            List<byte[]> bytLst;
            byte[] Guid_ = CU.GetBytesHash(bytes, ref pos);
            // The stored GUID is still read so that pos advances past it, even when a fresh one
            // replaces it. NewGUID is passed on to the rooms so that a copy shares no IDs with the
            // source.
            if (NewGUID) Guid_ = Guid.NewGuid().ToByteArray();
            b = new Bruksenhet(parent, Guid_);
            // Fields are assigned directly from here on. The flag also silences the room list's
            // ListChanged while rooms are added.
            b._IsUpdating = true;
            CU.GetBytesValues(bytes, ref pos, out valInts, out valDbls, out valStrs);
            b.Brukskategori = (enBrukskategori)Enum.ToObject(typeof(enBrukskategori), valInts[1]); // Flyttet 11.08.20
            b.Etasje = valInts[2]; // Flyttet 11.08.20
            b.AntallPersoner = valDbls[0];
            b.Beskrivelse = valStrs[0];
            b.Referanse = valStrs[1];
            // Format 1.1 and later keep owner and contact details as strings 2 to 9 in the value
            // block. For 1.0 they are read from Person records after the rooms.
            if (Versjonnummer > 1 || Subversjon > 0)
            {
                b.EierAdresse = valStrs[2];
                b.EiereMail_ = valStrs[3];
                b.EierNavn = valStrs[4];
                b.EierTelefon = valStrs[5];
                b.KontaktAdresse = valStrs[6];
                b.KontakteMail_ = valStrs[7];
                b.KontaktNavn = valStrs[8];
                b.KontaktTelefon = valStrs[9];
            }
            // Format 1.2 and later store the unit number as string 10 and Representerer as a bool
            // right after the value block. Earlier formats have neither.
            if (Versjonnummer > 1 || Subversjon > 1)
            {
                b.Bruksenhetsnummer = valStrs[10];
                b.Representerer = CU.GetBytesBool(bytes, ref pos);
                b.RepresentererAnt = valInts[3];
            }
            else
            {
                // In format 1.0 and 1.1, the unit number was the integer in slot 0, and whether
                // the unit represents others is parsed from the description.
                b.Bruksenhetsnummer = valInts[0].ToString();
                // Example: if HentLeilInst reports ant = 3 and AntallPersoner is 6, then
                // RepresentererAnt = 2, Representerer = true, and AntallPersoner becomes 6 / 3 = 2
                // per dwelling. With ant of 1 or less, RepresentererAnt stays 0 and the count is
                // not divided. Beskrivelse is passed by ref and may be changed by the call.
                if (clsImport.HentLeilInst(ref b.Beskrivelse, out int ant, out int repinst, true))
                {
                    b.RepresentererAnt = Math.Max(0, ant - 1);
                    b.Representerer = (b.RepresentererAnt > 0);
                    b._tempRepresentererInst = repinst;
                    if (b.Representerer) b.AntallPersoner = b.AntallPersoner / (b.representererAnt + 1);
                }
            }
            CU.GetBytesLstBytes(bytes, ref pos, out bytLst);
            lstCount = bytLst.Count;
            // Rooms are loaded with this new unit as parent, so their back references point here
            // and not to the unit that was saved.
            for (i = 0; i < lstCount; i++) b.Rom_.Add(Rom.Load(b, bytLst[i], NewGUID));
            // The Autogenerert bool only exists from format 1.3 and sits after the room list. It
            // has to be read after the rooms.
            if (Versjonnummer > 1 || Subversjon > 2)
            {
                b.Autogenerert = CU.GetBytesBool(bytes, ref pos);
            }
            // Format 1.0 only: a trailing list with two Person records, owner first and contact
            // second. Their fields fill the owner and contact strings.
            if (Versjonnummer == 1 && Subversjon == 0)
            {
                CU.GetBytesLstBytes(bytes, ref pos, out bytLst);
                Person Eier = Person.Load(bytLst[0], NewGUID);
                Person Kontakt = Person.Load(bytLst[1], NewGUID);
                b.EierAdresse = Eier.Adresse;
                b.EiereMail_ = Eier.eMail_;
                b.EierNavn = Eier.Navn;
                b.EierTelefon = Eier.Telefon;
                b.KontaktAdresse = Kontakt.Adresse;
                b.KontakteMail_ = Kontakt.eMail_;
                b.KontaktNavn = Kontakt.Navn;
                b.KontaktTelefon = Kontakt.Telefon;
            }
            // Reset before returning so that edits after loading notify and clear Autogenerert as
            // normal.
            b._IsUpdating = false;
            return b;
        }

        /// <summary>
        /// Kopierer objektet med nye GUID-er og fyller det inn i nytt bygg
        /// </summary>
        /// <param name="parent">Foreldreobjekt som det kopierte objektet skal puttes inn i</param>
        /// <param name="FjernFPforLV">Hvorvidt fasadepunkt knyttet til LV skal fjernes ved kopiering</param>
        /// <returns>Den nye kopien kopiert med nye GUID-er</returns>
        public Bruksenhet CopyNew(Bygning parent, bool FjernFPforLV)
        {
            byte[] bytes;
            try
            {
                // Copies through a full save and load, with missing facade points allowed, so
                // every nested object gets a new GUID. A validation failure is reported as a copy
                // failure instead.
                bytes = Save(true);
            }
            catch (InvalidOperationException)
            {
                throw new InvalidOperationException("Bruksenhet kan ikke kopieres i den nåværende tilstanden");
            }

            Bruksenhet b = Load(parent, bytes, true);
            // The copy gets a marked number, for example "12" becomes "(Kopi av '12')".
            // _IsUpdating is already false here, so this assignment to the field raises no event.
            b.Bruksenhetsnummer = "(Kopi av '" + Bruksenhetsnummer + "')";

            // When asked, every sound path in the copy is detached from its facade point, so the
            // copy does not share facade points with the source.
            if (FjernFPforLV)
                foreach (Rom r in b.rom)
                    foreach (Romsituasjon rs in r.romsituasjoner)
                        foreach (StøyInne si in rs.innestøy)
                            foreach (Lydveg lv in si.lydveger)
                                lv.fasadepunkt = null;
            return b;
        }
        /// <summary>
        /// Kopierer objektet med samme GUID til et annet bygg
        /// </summary>
        /// <param name="parent">Foreldreobjekt som den kopierte bruksenheten skal puttes inn i</param>
        /// <returns>Den nye bruksenheten som peker til bygget</returns>
        public Bruksenhet Clone(Bygning parent)
        {
            Bruksenhet b = new Bruksenhet(parent, Guid_);
            b.AntallPersoner = AntallPersoner;
            b.Beskrivelse = Beskrivelse;
            b.Bruksenhetsnummer = Bruksenhetsnummer;
            b.Representerer = Representerer;
            b.RepresentererAnt = RepresentererAnt;
            b._tempRepresentererInst = _tempRepresentererInst;
            b.Brukskategori = Brukskategori;
            b.EierAdresse = EierAdresse;
            b.EiereMail_ = EiereMail_;
            b.EierNavn = EierNavn;
            b.EierTelefon = EierTelefon;
            b.Etasje = Etasje;
            b.KontaktAdresse = KontaktAdresse;
            b.KontakteMail_ = KontakteMail_;
            b.KontaktNavn = KontaktNavn;
            b.KontaktTelefon = KontaktTelefon;
            b.Referanse = Referanse;
            // Rooms are added under the flag so that ListChanged does not clear Autogenerert.
            // Autogenerert is copied only after the rooms for the same reason.
            b._IsUpdating = true;
            for (int i = 0; i < Rom_.Count; i++) b.Rom_.Add(Rom_[i].Clone(b));
            b.Autogenerert = Autogenerert;
            b._IsUpdating = false;
            return b;
        }
        /// <summary>
        /// Only the Oppdater mode is supported, and any other mode throws. Values from other
        /// overwrite this unit only where they carry data: a positive count or floor, a non-blank
        /// string, or a category other than Ingen. Representerer and RepresentererAnt are always
        /// copied.
        /// </summary>
        public void Merge(Bruksenhet other, enFletting fletting, enDatabredde bredde)
        {
            int ii;
            string guidhash, navn;

            Dictionary<string, int> havn = new Dictionary<string, int>();
            Dictionary<string, int> rnavn = new Dictionary<string, int>();
            if (fletting == enFletting.Oppdater)
            {
                _IsUpdating = true;
                // Merge fra andre til denne
                if (other.AntallPersoner > 0) this.AntallPersoner = other.AntallPersoner;
                if (other.Beskrivelse.Trim().Length > 0) this.Beskrivelse = other.Beskrivelse;
                if (other.Bruksenhetsnummer.Trim().Length > 0) this.Bruksenhetsnummer = other.Bruksenhetsnummer;
                this.Representerer = other.Representerer;
                this.RepresentererAnt = other.RepresentererAnt;
                _tempRepresentererInst = other._tempRepresentererInst;
                if (other.Brukskategori != enBrukskategori.Ingen) this.Brukskategori = other.Brukskategori;
                if (other.Etasje > 0) this.Etasje = other.Etasje;
                if (other.Referanse.Trim().Length > 0) this.Referanse = other.Referanse;
                // Owner fields are taken only when other has an owner name. Within that case,
                // blank address, email or phone values from other do not erase the existing ones.
                // The same rule applies to the contact fields below.
                if (other.EierNavn.Trim().Length > 0)
                {
                    if (other.EierAdresse.Trim().Length > 0) this.EierAdresse = other.EierAdresse;
                    if (other.EiereMail_.Trim().Length > 0) this.EiereMail_ = other.EiereMail_;
                    this.EierNavn = other.EierNavn;
                    if (other.EierTelefon.Trim().Length > 0) this.EierTelefon = other.EierTelefon;
                }
                if (other.KontaktNavn.Trim().Length > 0)
                {
                    if (other.KontaktAdresse.Trim().Length > 0) this.KontaktAdresse = other.KontaktAdresse;
                    if (other.KontakteMail_.Trim().Length > 0) this.KontakteMail_ = other.KontakteMail_;
                    this.KontaktNavn = other.KontaktNavn;
                    if (other.KontaktTelefon.Trim().Length > 0) this.KontaktTelefon = other.KontaktTelefon;
                }
                // Indexes this unit's rooms by GUID hash and by trimmed upper-case name. Two rooms
                // with the same hash or name make Dictionary.Add throw, so the rooms must be
                // unique on both.
                for (ii = 0; ii < Rom_.Count; ii++)
                {
                    havn.Add(CU.Bytes2Hash(this.Rom_[ii].guid), ii);
                    rnavn.Add(this.Rom_[ii].navn.Trim().ToUpper(), ii);
                }
                for (ii = 0; ii < other.Rom_.Count; ii++)
                {
                    guidhash = CU.Bytes2Hash(other.Rom_[ii].guid);
                    navn = other.Rom_[ii].navn.Trim().ToUpper();

                    // Rooms are matched by GUID first and by name second. Matched rooms are merged
                    // recursively. Unmatched rooms are moved out of other into this unit, not
                    // copied, and still remain in other's list.
                    if (havn.ContainsKey(guidhash))
                        Rom_[havn[guidhash]].Merge(other.Rom_[ii], fletting, bredde);
                    else if (rnavn.ContainsKey(navn))
                        Rom_[rnavn[navn]].Merge(other.Rom_[ii], fletting, bredde);
                    else
                    {
                        // Nytt rom må opprettes
                        other.Rom_[ii].ClearNotify();
                        other.Rom_[ii].bruksenhet = this;
                        Rom_.Add(other.Rom_[ii]);
                    }
                }
                Autogenerert = false;
                _IsUpdating = false;
            }
            else
            {
                throw new Exception("Flettemetode '" + clsInMod.enFletting2Str(fletting) + "' er ikke implementert"); ;
            }
        }

        /// <summary>
        /// For each room that lacks the situation nysit, one is created. A copy of the room's base
        /// situation is preferred. If that is missing, the situation of nysit from other's first
        /// room is copied, which requires other to have at least one room that holds nysit.
        /// Autogenerert is kept as it was.
        /// </summary>
        public void CheckAndCreateMissingSituationsForMerge(string basesit, Situasjon nysit, Bruksenhet other)
        {
            Situasjon bassit = Bygning_.konfigurasjon.FinnSituasjon(basesit);
            Romsituasjon rsit;
            Romsituasjon rsitn;
            Utesituasjon usit = null;
            Utesituasjon usitn = null;
            Bygningselement bel;
            bool autgen = Autogenerert;
            foreach (Rom r in this.rom)
            {
                //Finnes ny situasjon?
                rsitn = r.GetRomSit(nysit);
                // Ny situasjon finnes ikke
                if (rsitn == null)
                {
                    //Klarer vi kopiere basissituasjonen?
                    rsit = bassit == null ? null : r.GetRomSit(bassit);
                    // Hvis ikke: Kopier tilsvarende avvikende situasjon
                    if (rsit == null)
                    {
                        // The fallback copy comes from another unit. Its handlers are cleared and
                        // it is attached to room r, keeping the opprinnelse it had before the
                        // reassignment changed it.
                        rsitn = other.rom[0].GetRomSit(nysit).CopyNew(nysit);
                        // Rengjør opprinnelse for ny situasjon
                        string opprinnelse = rsitn.opprinnelse;
                        rsitn.ClearNotify();
                        rsitn.rom = r;
                        r.romsituasjoner.Add(rsitn);
                        foreach (StøyInne si in rsitn.innestøy)
                            foreach (Lydveg lv in si.lydveger)
                            {
                                // Building elements are looked up in this building by construction
                                // ID so that sound paths never point into another building's
                                // element list. Missing elements are copied into this building.
                                bel = Bygningselement.FinnElement(Bygning_.bygningselement, lv.bygningselement.konstruksjonsId);
                                if (bel == null)
                                {
                                    bel = lv.bygningselement.CopyNew();
                                    Bygning_.bygningselement.Add(bel);
                                }
                                lv.bygningselement = bel;
                                // Outdoor situations for nysit reached through this fallback are
                                // marked with _MergeFlag -1. Those created from the base situation
                                // below are marked 1.
                                if (lv.fasadepunkt != null)
                                    foreach (Utesituasjon u in lv.fasadepunkt.utesituasjoner)
                                        if (u.situasjon == nysit)
                                            u._MergeFlag = -1;
                            }
                        rsitn.opprinnelse = opprinnelse; // Gjenopprett opprinnelse til det den var
                    }
                    else
                    {
                        // Kopier og lagre basissituasjon til angitt ny situasjon
                        rsitn = rsit.CopyNew(nysit);
                        r.romsituasjoner.Add(rsitn);
                        // Kopier fasadepunktsitusjon fra basissituasjon
                        foreach (StøyInne si in rsitn.innestøy)
                        {
                            foreach (Lydveg lv in si.lydveger)
                            {
                                if (lv.fasadepunkt != null)
                                {
                                    // An outdoor situation for nysit is created only when the
                                    // facade point has none yet and a base-situation one exists to
                                    // copy.
                                    usitn = lv.fasadepunkt.GetUtSit(nysit);
                                    if (usitn == null)
                                    {
                                        usit = lv.fasadepunkt.GetUtSit(bassit);
                                        if (usit != null)
                                        {
                                            usitn = usit.CopyNew(nysit, lv.fasadepunkt);
                                            usitn._MergeFlag = 1;
                                            lv.fasadepunkt.utesituasjoner.Add(usitn);
                                        }
                                    }
                                }
                            }
                        }
                        // Overfør opprinnelse slik at alt har basissituasjonens status
                        rsitn.opprinnelse = rsit.opprinnelse;
                    }
                }
            }
            // Restores the flag, because the room and situation additions above may have cleared
            // it through notifications.
            Autogenerert = autgen; // Tilbakestilles
        }

        /// <summary>
        /// Lager en oversikt i lister over skulle høre inn i en Dataseries for en Excelfil
        /// </summary>
        /// <param name="felt">Liste med alle feltnavn som skal skrives inn</param>
        /// <param name="typ">Liste med typen til hvert felt. Char angis med kodeverdi 130, Nchar med kode 130 i streng</param>
        /// <param name="len">Liste med max lengde for strenger. Ikke i bruk for numeriske typer</param>
        public static void GetFields(enDatabredde bredde, out List<string> felt, out List<OleDbType> typ, out List<int> len)
        {
            felt = new List<string>();
            typ = new List<OleDbType>();
            len = new List<int>();
            // Below Medium width, the lists are returned empty and this table takes no part in the
            // export.
            if (bredde < enDatabredde.Medium) return;

            // The column order and names here must match the columns written by UpdateDBTable and
            // read by UpdateFromTable. The id is the 16-byte GUID, and bygning holds the building
            // number.
            felt.Add("id"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("bygning"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("antallPersoner"); typ.Add(OleDbType.Double); len.Add(0);
            felt.Add("beskrivelse"); typ.Add(OleDbType.VarChar); len.Add(4000);
            felt.Add("bruksenhetsnummer"); typ.Add(OleDbType.VarChar); len.Add(50);
            felt.Add("representerer"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("representererAnt"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("autogenerert"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("brukskategori"); typ.Add(OleDbType.Decimal); len.Add(2);
            felt.Add("etasje"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("referanse"); typ.Add(OleDbType.VarChar); len.Add(255);
            felt.Add("eiernavn"); typ.Add(OleDbType.VarChar); len.Add(4000);
            felt.Add("eieradresse"); typ.Add(OleDbType.VarChar); len.Add(4000);
            felt.Add("eiertelefon"); typ.Add(OleDbType.VarChar); len.Add(255);
            felt.Add("eiereMail"); typ.Add(OleDbType.VarChar); len.Add(255);
            felt.Add("kontaktnavn"); typ.Add(OleDbType.VarChar); len.Add(255);
            felt.Add("kontaktadresse"); typ.Add(OleDbType.VarChar); len.Add(255);
            felt.Add("kontakttelefon"); typ.Add(OleDbType.VarChar); len.Add(255);
            felt.Add("kontakteMail"); typ.Add(OleDbType.VarChar); len.Add(255);
        }

        /// <summary>
        /// Records this unit's GUID hash under "bruksenhet" and then recurses into the rooms. A
        /// GUID already present makes Dictionary.Add throw. The exception is rethrown with the step
        /// name and room index, for example "rom 2; ...".
        /// </summary>
        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            string tname = "bruksenhet";
            string trinn = "";
            int i = -1;
            try
            {
                trinn = tname;
                if (!IDlst.ContainsKey(tname)) IDlst.Add(tname, new Dictionary<string, bool>());
                IDlst[tname].Add(CU.Bytes2Hash(Guid_), true);
                trinn = "rom"; i = 0;
                for (i = 0; i < Rom_.Count; i++) Rom_[i].GetAllIDs(IDlst);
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
        /// <param name="byggedit">Byggspesifikk id hvis detkjører databaseedit</param>
        /// <param name="tables">Liste med tabeller som tabellen skal legges til i</param>
        /// <param name="tabflds">Liste av funksjon for å hente felt i tabellen</param>
        /// <param name="tabidcs">Liste av indexeringsnyttige felt i tabellen</param>
        /// <param name="ds">DataSet for alle tabeller</param>
        /// <param name="adapt">Adaptert for å fylle tabellen</param>
        /// <param name="Errors">Eventuelle feil som kan ha oppstått</param>
        public static bool GetTable(clsDataIO dbconn,enDatabredde bredde, string filter,
                                  bool BrukByggedit, string byggedit,
                                  Dictionary<string, DataTable> tables, Dictionary<string, dlgGetDBFields> tabflds, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                                  DataSet ds, IDbDataAdapter adapt,
                                  ConcurrentQueue<typError> Errors)
        {
            // Nothing is read below Medium width. This counts as success so that the caller
            // carries on.
            if (bredde < enDatabredde.Medium) return true;
            StringBuilder sb = new StringBuilder(1000);
            string tname = "bruksenhet";
            try
            {
                List<string> felt;
                List<OleDbType> typ;
                List<int> len;
                GetFields(bredde, out felt, out typ, out len);

                sb.Append("SELECT " + tname + ".*");
                sb.Append(" FROM Bruksenhet WHERE ");
                // The WHERE clause comes from clsDatabase.GetSqlEndClause, filtered on
                // Bruksenhet.bygning. The building-specific id is used only when BrukByggedit is
                // true.
                sb.Append(clsDatabase.GetSqlEndClause("Bruksenhet.bygning", filter, byggedit, !BrukByggedit));
                DataTable tab;
                if (dbconn.GetRecordset(sb.ToString(), tname, ds, adapt, out tab))
                {
                    tables.Add(tname, tab); tabflds.Add(tname, new dlgGetDBFields(GetFields));
                    Dictionary<string, Dictionary<string, List<int>>> tabidx = new Dictionary<string, Dictionary<string, List<int>>>();
                    tabidcs.Add(tname, tabidx);
                    // Builds lookups from GUID hash to row numbers on id, and on bygning for
                    // finding units per building. UpdateDBTable and UpdateFromTable depend on the
                    // "id" index.
                    clsDatabase.GetGuidIDX(tab, tabidx, new List<string>() { "id", "bygning" });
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
                // Errors is shared across threads, so SetError is called under the common lock.
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, ex, "Feil ved fylling av tabell '" + tname + "'", tname);
                }
                return false;
            }
        }
        /// <summary>
        /// Oppdaterer tabellen som inneholder alle objektene som tilhører dette hierarkinivået
        /// </summary>
        /// <param name="tables">Samling av alle tabeller med rader som ikke er oppdatert i databasen</param>
        /// <param name="tabidcs">Liste av indexeringsnyttige felt i tabellen</param>
        /// <param name="Errors">Eventuelle feil som kan ha oppstått</param>
        /// <returns>Om oppdateringen var vellykket eller ikke</returns>
        public bool UpdateDBTable(int idx,
                                   Dictionary<string, DataTable> tables,
                                   Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                                   enDatabredde bredde, ConcurrentQueue<typError> Errors)
        {
            DataTable tab;
            DataRow r;
            string tname = "bruksenhet";
            string guidhash = "";
            try
            {
                // A missing table means this level was not loaded, for example because the width
                // was too small. It is skipped as a success.
                if (!tables.ContainsKey(tname)) return true; // Brgner å ikke oppdatere denne
                tab = tables[tname];
                Dictionary<string, Dictionary<string, List<int>>> tabidx = tabidcs[tname];
                guidhash = CU.Bytes2Hash(Guid_);
                if (tabidx["id"].ContainsKey(guidhash))
                    r = tab.Rows[tabidx["id"][guidhash][0]];
                else
                {
                    // For a new row, the row number is recorded before the row is added, so it
                    // equals the new row's index. The index and the table must stay in step for
                    // later lookups.
                    tabidx["id"].Add(guidhash, new List<int>() { tab.Rows.Count });
                    r = tab.NewRow();
                    tab.Rows.Add(r);
                    clsDatabase.Obj2TabCol(r, "id", Guid_);
                }
                clsDatabase.Obj2TabCol(r, "bygning", Bygning_.bygningsnummer);
                clsDatabase.Obj2TabCol(r, "antallPersoner", AntallPersoner);
                clsDatabase.Obj2TabCol(r, "beskrivelse", Beskrivelse);
                clsDatabase.Obj2TabCol(r, "bruksenhetsnummer", Bruksenhetsnummer);
                // Bools are stored as 0 and 1 integers. UpdateFromTable reads any non-zero value
                // as true.
                clsDatabase.Obj2TabCol(r, "representerer", Representerer ? 1 : 0);
                clsDatabase.Obj2TabCol(r, "representererAnt", RepresentererAnt);
                clsDatabase.Obj2TabCol(r, "autogenerert", Autogenerert ? 1 : 0);
                clsDatabase.Obj2TabCol(r, "brukskategori", (int)Brukskategori); 
                clsDatabase.Obj2TabCol(r, "etasje", Etasje);
                clsDatabase.Obj2TabCol(r, "referanse", Referanse);
                clsDatabase.Obj2TabCol(r, "eiernavn", EierNavn);
                clsDatabase.Obj2TabCol(r, "eieradresse", EierAdresse);
                clsDatabase.Obj2TabCol(r, "eiertelefon", EierTelefon);
                clsDatabase.Obj2TabCol(r, "eiereMail", EiereMail_);
                clsDatabase.Obj2TabCol(r, "kontaktnavn", KontaktNavn);
                clsDatabase.Obj2TabCol(r, "kontaktadresse", KontaktAdresse);
                clsDatabase.Obj2TabCol(r, "kontakttelefon", KontaktTelefon);
                clsDatabase.Obj2TabCol(r, "kontakteMail", KontakteMail_);
                for (int i = 0; i < Rom_.Count; i++)
                    if (!Rom_[i].UpdateDBTable(i, tables, tabidcs, bredde, Errors)) return false;
                return true;
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, ex, "Feil ved oppdatering av " + tname.ToLower() + " # " + idx.ToString() + " [" + guidhash + "] i tabell", tname);
                }
                return false;
            }
        }
        /// <summary>
        /// Leser inn verdiene til objektet fra databasetabellene
        /// </summary>
        /// <param name="tables">Samlingen av alle tabeller med rader fra databasen</param>
        /// <param name="tabidcs">Liste av indexeringsnyttige felt i tabellen</param>
        /// <param name="bredde">Hvilket detaljnivå som skal hentes inn</param>
        /// <param name="Errors">Eventuelle feil som kan ha oppstått</param>
        /// <returns>Om oppdateringen var vellykket eller ikke</returns>
        public bool UpdateFromTable(int idx,
                                    Dictionary<string, DataTable> tables,
                                    Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                                    enDatabredde bredde,
                                     int DBverM, int DBverS,
                                    ConcurrentQueue<typError> Errors)
        {
            DataTable tab;
            DataRow r;
            string tname = "bruksenhet";
            string guidhash = "";
            try
            {
                // A missing table counts as success, and the unit keeps its current values.
                if (!tables.ContainsKey(tname)) return true; // Brgner å ikke oppdatere denne
                tab = tables[tname];
                // Silences notifications while fields are filled. The finally block clears the
                // flag on every exit, including errors.
                _IsUpdating = true;
                Dictionary<string, Dictionary<string, List<int>>> tabidx = tabidcs[tname];
                guidhash = CU.Bytes2Hash(Guid_);
                if (tabidx["id"].ContainsKey(guidhash))
                    r = tab.Rows[tabidx["id"][guidhash][0]];
                else
                {
                    // A unit without a matching row is an error. It is reported through Errors and
                    // returns false.
                    throw new Exception("Finner ikke data for " + tname + " med id " + guidhash);
                }
                clsDatabase.TabCol2Dbl(r, "antallPersoner", ref AntallPersoner);
                clsDatabase.TabCol2Str(r, "beskrivelse", ref Beskrivelse);
                 Beskrivelse = Beskrivelse.Trim();
                // Database versions 1.1 and later store the unit number as text along with the
                // representation fields. Autogenerert exists only from version 1.3.
                if (DBverM > 1 || DBverS > 0)
                {
                    clsDatabase.TabCol2Str(r, "bruksenhetsnummer", ref Bruksenhetsnummer);
                    int iRep = 0; 
                    clsDatabase.TabCol2Int(r, "representerer", ref iRep); Representerer = (iRep != 0);
                    clsDatabase.TabCol2Int(r, "representererAnt", ref RepresentererAnt);
                    if (DBverM > 1 || DBverS > 2)
                    {
                        iRep = 0;
                        clsDatabase.TabCol2Int(r, "autogenerert", ref iRep);
                        Autogenerert = (iRep != 0);
                    }
                }
                else
                {
                    // Older databases stored the unit number as an integer, and 9999 is the
                    // starting value before the column is read. Representation is then derived
                    // from the description, as in the legacy branch of Load. For example, ant 4
                    // with 8 persons gives RepresentererAnt 3 and 2 persons.
                    int Bruksenhetsnummertemp = 9999;
                    clsDatabase.TabCol2Int(r, "bruksenhetsnummer", ref Bruksenhetsnummertemp); Bruksenhetsnummer = Bruksenhetsnummertemp.ToString();
                    if (clsImport.HentLeilInst(ref Beskrivelse, out int ant, out int repinst, true))
                    {
                        RepresentererAnt = Math.Max(0, ant - 1);
                        Representerer = (RepresentererAnt > 0);
                        _tempRepresentererInst = repinst;
                        if (Representerer) AntallPersoner = AntallPersoner / (representererAnt + 1);
                    }
                }
                clsDatabase.TabCol2Enm(r, "brukskategori", out int bk);
                Brukskategori = (enBrukskategori)Enum.ToObject(typeof(enBrukskategori), bk);
                clsDatabase.TabCol2Int(r, "etasje", ref Etasje);
                clsDatabase.TabCol2Str(r, "referanse", ref Referanse); Referanse = Referanse.Trim();
                clsDatabase.TabCol2Str(r, "eiernavn", ref EierNavn); EierNavn = EierNavn.Trim();
                clsDatabase.TabCol2Str(r, "eieradresse", ref EierAdresse); EierAdresse = EierAdresse.Trim();
                clsDatabase.TabCol2Str(r, "eiertelefon", ref EierTelefon); EierTelefon = EierTelefon.Trim();
                clsDatabase.TabCol2Str(r, "eiereMail", ref EiereMail_); EiereMail_ = EiereMail_.Trim();
                clsDatabase.TabCol2Str(r, "kontaktnavn", ref KontaktNavn); KontaktNavn = KontaktNavn.Trim();
                clsDatabase.TabCol2Str(r, "kontaktadresse", ref KontaktAdresse); KontaktAdresse = KontaktAdresse.Trim();
                clsDatabase.TabCol2Str(r, "kontakttelefon", ref KontaktTelefon); KontaktTelefon = KontaktTelefon.Trim();
                clsDatabase.TabCol2Str(r, "kontakteMail", ref KontakteMail_); KontakteMail_ = KontakteMail_.Trim();

                // Rekursivt ned i hierarkiet. Alle underelementer
                string subname = "rom";
                // Finds this unit's rooms through the "rom" table's index on the "bruksenhet"
                // column. A unit with no rooms skips this block.
                if (tabidcs[subname][tname].ContainsKey(guidhash))
                {
                    for (int j = 0; j < tabidcs[subname][tname][guidhash].Count; j++)
                    {
                        r = tables[subname].Rows[tabidcs[subname][tname][guidhash][j]];
                        byte[] id = (byte[])r["id"];
                        string navn = ((string)r["navn"]).Trim();
                        // Rooms are appended and then addressed as Rom_[j], which assumes the room
                        // list is empty when this method starts.
                        Rom_.Add(new Rom(this, id, navn));
                        if (!Rom_[j].UpdateFromTable(j, tables, tabidcs, bredde, DBverM, DBverS, Errors)) return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, ex, "Feil ved oppdatering av " + tname.ToLower() + " med id " + guidhash, tname);
                }
                return false;
            }
            finally
            {
                _IsUpdating = false;
            }
        }
        #endregion
    }
}
