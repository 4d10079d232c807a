using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Text;
using CommonUtils;
using GeoUtils;

namespace Innemodul
{
    /// <summary>
    /// Fasadepunkt er et beregningspunkt på (eller foran) fasaden til en bygning for én kilde. Det
    /// har et sted, én utesituasjon per situasjon med utendørs støy og beregningsgrunnlag, og
    /// eventuelt et utvidet beregningsgrunnlag (NorCalc/NVDB) som utendørsberegningen bruker.
    /// </summary>
    public class Fasadepunkt : INotifyPropertyChanged, IHarGUID
    {
        #region Egenskaper

        /// <summary>
        /// The format version written by Save. Load reads these two numbers first; raise
        /// VERSIONSUB, and add a matching gate in Load, whenever the byte layout changes.
        /// </summary>
        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 0;
        /// <summary>
        /// Hvilket bygg som fasadepunktet hører til
        /// </summary>
        Bygning Bygning_ = null;
        /// <summary>
        /// Globalt unikt ID som identifiserer objektet
        /// </summary>
        byte[] Guid_ = null;
        /// <summary>
        /// Kilden punktet gjelder for (veg, bane, fly ...)
        /// </summary>
        Kilde Kilde_ = null;
        /// <summary>
        /// Punktets plassering
        /// </summary>
        Sted Sted_ = null;
        /// <summary>
        /// Utendørs støy og beregningsgrunnlag, én per situasjon
        /// </summary>
        SBindingList<Utesituasjon> Utesituasjoner = new SBindingList<Utesituasjon>();
        /// <summary>
        /// Retningen fasaden vender mot
        /// </summary>
        enHimmelretning Fasaderetning = enHimmelretning.Ukjent;
        /// <summary>
        /// Hvor nivået gjelder: frittfelt, 2 m foran fasaden eller på veggen
        /// </summary>
        enFasaderefleksjontype Fasaderefleksjon = enFasaderefleksjontype.Frittfelt;
        /// <summary>
        /// Kvaliteten på punktets data
        /// </summary>
        enKvalitet Kvalitet = enKvalitet.Ukjent;
        /// <summary>
        /// Hvor punktet kommer fra, f.eks. "CADNA", "NORTIM" eller "VSTØY ..."
        /// </summary>
        string Opprinnelse = "";
        /// <summary>
        /// Utvidet beregningsgrunnlag (NorCalc-, eldre NorCalc- eller NVDB-blob), null hvis ingen
        /// </summary>
        byte[] UtvidetBeregningsgrunnlag = null;
        /// <summary>
        /// Kildens plass i konfigurasjonens kildeliste, satt av Validate og skrevet av Save
        /// </summary>
        int kldidx = -1;
        /// <summary>
        /// While true, NotifyPropertyChanged does nothing, and the outdoor situations below stay
        /// silent as well. The outdoor calculation (InModCalc.OutCalc*) sets it while it writes
        /// levels and parameters, and Load, Clone, Merge and UpdateFromTable set it around bulk
        /// assignments.
        /// </summary>
        public bool _IsUpdating = false;

        /// <summary>
        /// Raised for every property change. After an outdoor calculation, and whenever the
        /// outdoor values the indoor calculation reads change (outdoor situations, facade
        /// reflection), it is raised with the name "OutCalc"; Lydveg passes that one on so the
        /// indoor noise behind the facade point is recalculated.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region construct

        /// <summary>
        /// All arguments are required. The point gets a new, empty place whose source name and
        /// building number come from the arguments.
        /// </summary>
        public Fasadepunkt(Bygning bygn, byte[] GUID, Kilde kld)
        {
            if (bygn == null) throw new ArgumentNullException("bygn", "Bygning kan ikke være tom");
            if (GUID == null) throw new ArgumentNullException("GUID", "GUID kan ikke være tom");
            if (kld == null) throw new ArgumentNullException("kld", "Kilde kan ikke være tom");

            Bygning_ = bygn;
            Guid_ = GUID;
            Kilde_ = kld;
            Sted_ = new Sted(Guid.NewGuid().ToByteArray(), kld.navn);
            Sted_._ByggNr = bygn.bygningsnummer;
            Sted_.PropertyChanged += Sted__PropertyChanged;
            Utesituasjoner.ListChanged += Utesituasjoner_ListChanged;
        }

        #endregion

        #region Hierarkisk egenskaper

        /// <summary>
        /// Hvilket bygg som fasadepunktet hører til.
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

        /// <summary>
        /// Globalt unikt ID som identifiserer objektet.
        /// </summary>
        public byte[] guid { get { return Guid_; } }

        /// <summary>
        /// Kilden punktet gjelder for. The place's source name follows the source, so its source
        /// identifier is derived from the new name.
        /// </summary>
        public Kilde kilde
        {
            get { return Kilde_; }
            set
            {
                if (this.Kilde_ != value)
                {
                    if (value == null) throw new ArgumentNullException("kilde", "Kilde kan ikke være tom");
                    Kilde_ = value;
                    if (Sted_ != null) Sted_.kldNavn = value.navn;
                    NotifyPropertyChanged("kilde");
                }
            }
        }

        /// <summary>
        /// Punktets plassering. Changes inside the place are raised as "sted".
        /// </summary>
        public Sted sted
        {
            get { return Sted_; }
            set
            {
                if (this.Sted_ != value)
                {
                    if (Sted_ != null) Sted_.PropertyChanged -= Sted__PropertyChanged;
                    Sted_ = value;
                    if (Sted_ != null) Sted_.PropertyChanged += Sted__PropertyChanged;
                    NotifyPropertyChanged("sted");
                }
            }
        }
        private void Sted__PropertyChanged(object sender, PropertyChangedEventArgs e) { NotifyPropertyChanged("sted"); }

        /// <summary>
        /// Utendørs støy og beregningsgrunnlag, én per situasjon
        /// </summary>
        public SBindingList<Utesituasjon> utesituasjoner { get { return Utesituasjoner; } }
        private void Utesituasjoner_ListChanged(object sender, ListChangedEventArgs e) { NotifyPropertyChanged("utesituasjoner"); }

        public enHimmelretning fasaderetning
        {
            get { return Fasaderetning; }
            set
            {
                if (Fasaderetning != value)
                {
                    Fasaderetning = value;
                    NotifyPropertyChanged("fasaderetning");
                }
            }
        }

        public enFasaderefleksjontype fasaderefleksjon
        {
            get { return Fasaderefleksjon; }
            set
            {
                if (Fasaderefleksjon != value)
                {
                    Fasaderefleksjon = value;
                    NotifyPropertyChanged("fasaderefleksjon");
                }
            }
        }

        public enKvalitet kvalitet
        {
            get { return Kvalitet; }
            set
            {
                if (Kvalitet != value)
                {
                    Kvalitet = value;
                    NotifyPropertyChanged("kvalitet");
                }
            }
        }

        public string opprinnelse
        {
            get { return Opprinnelse; }
            set
            {
                if (Opprinnelse != value)
                {
                    // Null is stored as "", so Save and the callers' Contains/Trim never see null.
                    Opprinnelse = (value != null) ? value : "";
                    NotifyPropertyChanged("opprinnelse");
                }
            }
        }

        #endregion

        #region Funksjoner

        /// <summary>
        /// Utvidet beregningsgrunnlag som bytes (null hvis punktet ikke har noe)
        /// </summary>
        public byte[] getUtvidetBeregningsgrunnlag()
        {
            return UtvidetBeregningsgrunnlag;
        }

        /// <summary>
        /// Setter utvidet beregningsgrunnlag. Null fjerner det. Unless the point or its building
        /// is updating, a changed basis starts a new outdoor calculation (see DoOutCalc).
        /// </summary>
        public void setUtvidetBeregningsgrunnlag(byte[] grunnlag)
        {
            if (UtvidetBeregningsgrunnlag == null && grunnlag == null) return;
            if (UtvidetBeregningsgrunnlag != null && grunnlag != null && CU.ByteArraysEqual(UtvidetBeregningsgrunnlag, grunnlag)) return;
            UtvidetBeregningsgrunnlag = grunnlag;
            NotifyPropertyChanged("utvidetBeregningsgrunnlag");
        }

        /// <summary>
        /// Utendørsberegning for punktet: InModCalc.OutCalc computes levels, spectra and
        /// calculation parameters of every outdoor situation from the extended calculation basis
        /// (a point without one only gets its Z corrections refreshed). Afterwards "OutCalc" is
        /// raised, unless the point or its building is updating; Bygning.DoCalc runs it under
        /// its own _isUpdating and then drives the indoor calculation itself.
        /// </summary>
        public void DoOutCalc()
        {
            // The calculation's own writes (levels, parameters, messages) stay silent, and the one
            // "OutCalc" below reports them. The calculation clears _IsUpdating when it is done,
            // so the caller's state is put back afterwards.
            bool upd = _IsUpdating;
            try
            {
                _IsUpdating = true;
                InModCalc.OutCalc(this);
            }
            finally
            {
                _IsUpdating = upd;
            }
            NotifyPropertyChanged("OutCalc");
        }

        /// <summary>
        /// Utesituasjonen for en situasjon (samme objekt), eller null hvis punktet ikke har den.
        /// </summary>
        public Utesituasjon GetUtSit(Situasjon sit)
        {
            foreach (Utesituasjon u in Utesituasjoner)
            {
                if (u.situasjon == sit) return u;
            }
            return null;
        }

        /// <summary>
        /// Finner fasadepunktet med angitt GUID i listen, eller null.
        /// </summary>
        public static Fasadepunkt FinnFasadepunkt(SBindingList<Fasadepunkt> liste, byte[] guid)
        {
            foreach (Fasadepunkt fp in liste)
            {
                if (CU.ByteHashesEqual(fp.guid, guid)) return fp;
            }
            return null;
        }

        /// <summary>
        /// Drops every subscriber, so a point moved from another building no longer reports to
        /// its old owner.
        /// </summary>
        public void ClearNotify() { PropertyChanged = null; }

        private void NotifyPropertyChanged(string name)
        {
            // Changes are silent while this point or its building is in bulk update.
            if (_IsUpdating || Bygning_._isUpdating) return;
            // A new calculation basis gives a new outdoor calculation, which raises "OutCalc".
            if (name == "utvidetBeregningsgrunnlag") DoOutCalc();
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            // Edited outdoor situations (levels, corrections, parameters, added or removed
            // situations) and a changed facade reflection change what the indoor calculation
            // reads, so they are reported as "OutCalc" too. Calculation parameters do not start
            // a new outdoor calculation: it would set them back to the values of the basis.
            if ((name == "utesituasjoner") || (name == "fasaderefleksjon"))
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("OutCalc"));
            }
        }

        /// <summary>
        /// Sjekker om alle forutsetninger for objektet er oppfylt.
        /// </summary>
        /// <param name="sti">Hierarkisk sti for lettere å identifisere feilende objekt</param>
        /// <returns>Liste med alle valideringsfeil.</returns>
        public List<string> Validate(string sti)
        {
            List<string> errors = new List<string>();
            try
            {
                sti = sti + "; Fasadepunkt '" + Kilde_.navn + "' [" + CU.Bytes2Hash(Guid_) + "]";
                // The source is stored by its position in the configuration list, so Load needs
                // the same list in the same order. Reference equality is used.
                SBindingList<Kilde> kilder = Bygning_.konfigurasjon.kilder;
                kldidx = -1;
                for (int i = 0; i < kilder.Count; i++)
                {
                    if (kilder[i] == Kilde_)
                    {
                        kldidx = i;
                        break;
                    }
                }
                int fpidx = -1;
                SBindingList<Fasadepunkt> fpnts = Bygning_.fasadepunkt;
                for (int i = 0; i < fpnts.Count; i++)
                {
                    if (fpnts[i] == this)
                    {
                        fpidx = i;
                        break;
                    }
                }
                if (kldidx == -1) errors.Add(sti + ": Kilde finnes ikke i liste over kilder");
                if (fpidx == -1) errors.Add(sti + ": Finnes ikke i tilhørende bygning");
                foreach (Utesituasjon u in Utesituasjoner) errors.AddRange(u.Validate(sti));
            }
            catch (Exception)
            {
                errors.Add(sti + ": Ukjent feil ved validering");
            }
            return errors;
        }
        private bool IsValid() { return Validate("").Count == 0; }

        /// <summary>
        /// Lagrer objektet til en byteverdi. Denne kan igjen leses inn med statisk metode Load.
        /// </summary>
        public byte[] Save()
        {
            // Validate also sets kldidx, which is written below.
            if (!IsValid())
                throw new InvalidOperationException("Fasadepunkt kan ikke lagres i den nåværende tilstanden");

            List<byte[]> grunnlag = new List<byte[]>();
            List<byte[]> steder = new List<byte[]>();
            List<byte[]> utesits = new List<byte[]>();
            byte[] b;
            // Fixed part: two version ints, the 16-byte GUID, the source index and the three enum
            // ints (40 bytes), then the origin string with its 4-byte length.
            int len = 40 + (4 + Opprinnelse.Length);
            // The basis and the place are each a list of zero or one item, so a missing one costs
            // only the 4-byte count.
            len += 4;
            if (UtvidetBeregningsgrunnlag != null)
            {
                grunnlag.Add(UtvidetBeregningsgrunnlag);
                len += 4 + UtvidetBeregningsgrunnlag.Length;
            }
            len += 4;
            if (Sted_ != null)
            {
                b = Sted_.Save();
                steder.Add(b);
                len += 4 + b.Length;
            }
            len += 4;
            for (int i = 0; i < Utesituasjoner.Count; i++)
            {
                b = Utesituasjoner[i].Save();
                utesits.Add(b);
                len += 4 + b.Length;
            }

            int pos = 0;
            byte[] bytes = new byte[len];
            // Load reads the fields back in exactly this order.
            CU.PutBytesInt(bytes, ref pos, VERSIONMAIN);
            CU.PutBytesInt(bytes, ref pos, VERSIONSUB);
            CU.PutBytesHash(bytes, ref pos, Guid_);
            CU.PutBytesInt(bytes, ref pos, kldidx);
            CU.PutBytesInt(bytes, ref pos, (int)Fasaderetning);
            CU.PutBytesInt(bytes, ref pos, (int)Fasaderefleksjon);
            CU.PutBytesInt(bytes, ref pos, (int)Kvalitet);
            CU.PutBytesString(bytes, ref pos, Opprinnelse);
            CU.PutBytesLstBytes(bytes, ref pos, grunnlag);
            CU.PutBytesLstBytes(bytes, ref pos, steder);
            CU.PutBytesLstBytes(bytes, ref pos, utesits);
            return bytes;
        }

        /// <summary>
        /// Leser inn byteverdier som et Fasadepunkt-objekt.
        /// </summary>
        /// <param name="parent">Hvilket bygg dette fasadepunktet tilhører</param>
        /// <param name="bytes">Byteverdiene brukt til å lese inn objektet</param>
        /// <param name="NewGUID">Om objektet (og alt under) skal få nye GUID-er</param>
        /// <returns>Et nytt objekt med de leste verdiene</returns>
        public static Fasadepunkt Load(Bygning parent, byte[] bytes, bool NewGUID)
        {
            Fasadepunkt fp;
            int pos = 0;
            List<byte[]> bytLst;

            // The version numbers are read past; 1.0 is the only layout so far.
            CU.GetBytesInt(bytes, ref pos);
            CU.GetBytesInt(bytes, ref pos);
            byte[] GUID = CU.GetBytesHash(bytes, ref pos);
            if (NewGUID) GUID = Guid.NewGuid().ToByteArray();
            int kidx = CU.GetBytesInt(bytes, ref pos);
            // An index from another configuration, or -1, throws here.
            Kilde kld = parent.konfigurasjon.kilder[kidx];
            fp = new Fasadepunkt(parent, GUID, kld);
            // Fields are assigned directly from here on, and the flag silences the lists.
            fp._IsUpdating = true;
            fp.Fasaderetning = (enHimmelretning)Enum.ToObject(typeof(enHimmelretning), CU.GetBytesInt(bytes, ref pos));
            fp.Fasaderefleksjon = (enFasaderefleksjontype)Enum.ToObject(typeof(enFasaderefleksjontype), CU.GetBytesInt(bytes, ref pos));
            fp.Kvalitet = (enKvalitet)Enum.ToObject(typeof(enKvalitet), CU.GetBytesInt(bytes, ref pos));
            fp.Opprinnelse = CU.GetBytesString(bytes, ref pos);
            CU.GetBytesLstBytes(bytes, ref pos, out bytLst);
            if (bytLst.Count > 0) fp.UtvidetBeregningsgrunnlag = bytLst[0];
            CU.GetBytesLstBytes(bytes, ref pos, out bytLst);
            if (bytLst.Count > 0)
            {
                // The loaded place replaces the empty one from the constructor.
                fp.Sted_.PropertyChanged -= fp.Sted__PropertyChanged;
                fp.Sted_ = Sted.Load(bytLst[0], NewGUID, kld.navn, parent.bygningsnummer);
                fp.Sted_.PropertyChanged += fp.Sted__PropertyChanged;
            }
            // Outdoor situations are loaded with this new point as parent, so their back
            // references point here.
            CU.GetBytesLstBytes(bytes, ref pos, out bytLst);
            for (int i = 0; i < bytLst.Count; i++) fp.Utesituasjoner.Add(Utesituasjon.Load(fp, bytLst[i], NewGUID));
            fp._IsUpdating = false;
            return fp;
        }

        /// <summary>
        /// Kopierer objektet med nye GUID-er (også for sted, utesituasjoner og parametre) og
        /// fyller det inn i nytt bygg
        /// </summary>
        /// <param name="parent">Bygget kopien skal tilhøre</param>
        public Fasadepunkt CopyNew(Bygning parent)
        {
            Fasadepunkt fp = new Fasadepunkt(parent, Guid.NewGuid().ToByteArray(), Kilde_);
            fp._IsUpdating = true;
            fp.Fasaderetning = Fasaderetning;
            fp.Fasaderefleksjon = Fasaderefleksjon;
            fp.Kvalitet = Kvalitet;
            fp.Opprinnelse = Opprinnelse;
            if (UtvidetBeregningsgrunnlag != null) fp.UtvidetBeregningsgrunnlag = (byte[])UtvidetBeregningsgrunnlag.Clone();
            fp.Sted_.PropertyChanged -= fp.Sted__PropertyChanged;
            fp.Sted_ = (Sted_ != null) ? Sted_.CopyNew() : null;
            if (fp.Sted_ != null)
            {
                fp.Sted_._ByggNr = parent.bygningsnummer;
                fp.Sted_.PropertyChanged += fp.Sted__PropertyChanged;
            }
            for (int i = 0; i < Utesituasjoner.Count; i++)
                fp.Utesituasjoner.Add(Utesituasjoner[i].CopyNew(Utesituasjoner[i].situasjon, fp));
            fp._IsUpdating = false;
            return fp;
        }

        /// <summary>
        /// Kopierer objektet med samme GUID til et annet bygg. Source and situations are the same
        /// objects as in this point; the database code looks them up by name.
        /// </summary>
        /// <param name="parent">Bygget kopien skal tilhøre</param>
        public Fasadepunkt Clone(Bygning parent)
        {
            Fasadepunkt fp = new Fasadepunkt(parent, Guid_, Kilde_);
            fp._IsUpdating = true;
            fp.Fasaderetning = Fasaderetning;
            fp.Fasaderefleksjon = Fasaderefleksjon;
            fp.Kvalitet = Kvalitet;
            fp.Opprinnelse = Opprinnelse;
            if (UtvidetBeregningsgrunnlag != null) fp.UtvidetBeregningsgrunnlag = (byte[])UtvidetBeregningsgrunnlag.Clone();
            fp.Sted_.PropertyChanged -= fp.Sted__PropertyChanged;
            fp.Sted_ = (Sted_ != null) ? Sted_.Clone() : null;
            if (fp.Sted_ != null) fp.Sted_.PropertyChanged += fp.Sted__PropertyChanged;
            for (int i = 0; i < Utesituasjoner.Count; i++) fp.Utesituasjoner.Add(Utesituasjoner[i].Clone(fp));
            fp._IsUpdating = false;
            return fp;
        }

        /// <summary>
        /// Only the Oppdater mode is supported, and any other mode throws. Values from other
        /// overwrite this point only where they carry data: a known direction or quality, a
        /// non-blank origin, a calculation basis. The reflection type is always taken. Outdoor
        /// situations are matched by GUID first and by situation name second; matched ones are
        /// merged, the others are moved from other to this point.
        /// </summary>
        public void Merge(Fasadepunkt other, enFletting fletting, enDatabredde bredde)
        {
            int ii;
            string guidhash, navn;
            Dictionary<string, int> havn = new Dictionary<string, int>();
            Dictionary<string, int> snavn = new Dictionary<string, int>();
            if (fletting == enFletting.Oppdater)
            {
                _IsUpdating = true;
                if (other.Fasaderetning != enHimmelretning.Ukjent) this.Fasaderetning = other.Fasaderetning;
                this.Fasaderefleksjon = other.Fasaderefleksjon;
                if (other.Kvalitet != enKvalitet.Ukjent) this.Kvalitet = other.Kvalitet;
                if (other.Opprinnelse.Trim().Length > 0) this.Opprinnelse = other.Opprinnelse;
                if (other.UtvidetBeregningsgrunnlag != null) this.UtvidetBeregningsgrunnlag = other.UtvidetBeregningsgrunnlag;
                if (other.Sted_ != null)
                {
                    if (this.Sted_ != null) this.Sted_.Merge(other.Sted_, fletting, bredde);
                    else
                    {
                        this.Sted_ = other.Sted_;
                        this.Sted_.ClearNotify();
                        this.Sted_._ByggNr = Bygning_.bygningsnummer;
                        this.Sted_.PropertyChanged += Sted__PropertyChanged;
                    }
                }
                // Two outdoor situations with the same GUID or situation name make
                // Dictionary.Add throw, so each must be unique on both.
                for (ii = 0; ii < Utesituasjoner.Count; ii++)
                {
                    havn.Add(CU.Bytes2Hash(Utesituasjoner[ii].guid), ii);
                    snavn.Add(Utesituasjoner[ii].situasjon.navn.Trim().ToUpper(), ii);
                }
                for (ii = 0; ii < other.Utesituasjoner.Count; ii++)
                {
                    guidhash = CU.Bytes2Hash(other.Utesituasjoner[ii].guid);
                    navn = other.Utesituasjoner[ii].situasjon.navn.Trim().ToUpper();
                    if (havn.ContainsKey(guidhash))
                        Utesituasjoner[havn[guidhash]].Merge(other.Utesituasjoner[ii], fletting, bredde);
                    else if (snavn.ContainsKey(navn))
                        Utesituasjoner[snavn[navn]].Merge(other.Utesituasjoner[ii], fletting, bredde);
                    else
                    {
                        // Ny utesituasjon: moved, not copied; it still remains in other's list.
                        other.Utesituasjoner[ii].ClearNotify();
                        other.Utesituasjoner[ii].fasadepunkt = this;
                        Utesituasjoner.Add(other.Utesituasjoner[ii]);
                    }
                }
                _IsUpdating = false;
            }
            else
            {
                throw new Exception("Flettemetode '" + clsInMod.enFletting2Str(fletting) + "' er ikke implementert");
            }
        }

        /// <summary>
        /// Facade reflection as a code of the database table Fasaderefleksjontype (1 På veggen,
        /// 2 2m foran, 3 Frittfelt), whose numbering differs from the enum's.
        /// </summary>
        private static int Refleksjon2DBKode(enFasaderefleksjontype r)
        {
            switch (r)
            {
                case enFasaderefleksjontype.PåVeggen: return 1;
                case enFasaderefleksjontype.Foran2m: return 2;
                default: return 3;
            }
        }

        /// <summary>
        /// Table code back to the enum. Ukjent (0), Annet (99) and an empty column leave the
        /// current value.
        /// </summary>
        private static void DBKode2Refleksjon(int kode, ref enFasaderefleksjontype r)
        {
            if (kode == 1) r = enFasaderefleksjontype.PåVeggen;
            else if (kode == 2) r = enFasaderefleksjontype.Foran2m;
            else if (kode == 3) r = enFasaderefleksjontype.Frittfelt;
        }

        /// <summary>
        /// Lager en oversikt i lister over databasefeltene for tabellen
        /// </summary>
        public static void GetFields(enDatabredde bredde, out List<string> felt, out List<OleDbType> typ, out List<int> len)
        {
            felt = new List<string>();
            typ = new List<OleDbType>();
            len = new List<int>();
            // Below Medium width the lists are returned empty, as the table is not read.
            if (bredde < enDatabredde.Medium) return;

            felt.Add("id"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("kilde"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("bygning"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("fasaderetning"); typ.Add(OleDbType.Decimal); len.Add(2);
            // The length is replaced by the longest blob before writing (clsDatabase.UpdateTables).
            felt.Add("utvidetBeregningsgrunnlag"); typ.Add(OleDbType.LongVarBinary); len.Add(0);
            felt.Add("fasaderefleksjon"); typ.Add(OleDbType.Decimal); len.Add(2);
            felt.Add("opprinnelse"); typ.Add(OleDbType.VarChar); len.Add(50);
            felt.Add("kvalitet"); typ.Add(OleDbType.Decimal); len.Add(2);
        }

        /// <summary>
        /// Records this point's GUID hash under "fasadepunkt" and then recurses into the place
        /// and the outdoor situations. A GUID already present makes Dictionary.Add throw; the
        /// exception is rethrown with the step name and index.
        /// </summary>
        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            string tname = "fasadepunkt";
            string trinn = "";
            int i = -1;
            try
            {
                trinn = tname;
                if (!IDlst.ContainsKey(tname)) IDlst.Add(tname, new Dictionary<string, bool>());
                IDlst[tname].Add(CU.Bytes2Hash(Guid_), true);
                trinn = "sted";
                if (Sted_ != null) Sted_.GetAllIDs(IDlst);
                trinn = "utesituasjon";
                for (i = 0; i < Utesituasjoner.Count; i++) Utesituasjoner[i].GetAllIDs(IDlst);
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
            // Nothing is read below Medium width. This counts as success.
            if (bredde < enDatabredde.Medium) return true;
            StringBuilder sb = new StringBuilder(1000);
            string tname = "fasadepunkt";
            try
            {
                List<string> felt;
                List<OleDbType> typ;
                List<int> len;
                GetFields(bredde, out felt, out typ, out len);

                sb.Append("SELECT " + tname + ".*");
                sb.Append(" FROM Fasadepunkt WHERE ");
                sb.Append(clsDatabase.GetSqlEndClause("Fasadepunkt.bygning", filter, byggedit, !BrukByggedit));
                DataTable tab;
                if (dbconn.GetRecordset(sb.ToString(), tname, ds, adapt, out tab))
                {
                    tables.Add(tname, tab); tabflds.Add(tname, new dlgGetDBFields(GetFields));
                    Dictionary<string, Dictionary<string, List<int>>> tabidx = new Dictionary<string, Dictionary<string, List<int>>>();
                    tabidcs.Add(tname, tabidx);
                    // The bygning index lets Bygning.UpdateFromTable find its points; the id index
                    // serves UpdateDBTable and UpdateFromTable here.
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
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, ex, "Feil ved fylling av tabell '" + tname + "'", tname);
                }
                return false;
            }
        }

        /// <summary>
        /// Oppdaterer tabellen som inneholder alle objektene som tilhører dette hierarkinivået,
        /// og tabellene under (sted, utesituasjon, ...)
        /// </summary>
        /// <param name="idx">Punktets plass i bygningens liste (brukes i feilmeldinger)</param>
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
            string tname = "fasadepunkt";
            string guidhash = "";
            try
            {
                // A missing table means this level was not loaded; it is skipped as a success.
                if (!tables.ContainsKey(tname)) return true;
                tab = tables[tname];
                Dictionary<string, Dictionary<string, List<int>>> tabidx = tabidcs[tname];
                guidhash = CU.Bytes2Hash(Guid_);
                if (tabidx["id"].ContainsKey(guidhash))
                    r = tab.Rows[tabidx["id"][guidhash][0]];
                else
                {
                    // The row number is recorded before the row is added, so it equals the new
                    // row's index.
                    tabidx["id"].Add(guidhash, new List<int>() { tab.Rows.Count });
                    r = tab.NewRow();
                    tab.Rows.Add(r);
                    clsDatabase.Obj2TabCol(r, "id", Guid_);
                }
                // The source is written by the configuration id found by name, so a point cloned
                // with another configuration's source still gets the right id; an unknown name
                // throws.
                Kilde kld = Bygning_.konfigurasjon.FinnKilde(Kilde_.navn);
                if (kld == null) throw new Exception("Kilde-navn ble ikke funnet i konfigurasjon");
                clsDatabase.Obj2TabCol(r, "kilde", kld.id);
                clsDatabase.Obj2TabCol(r, "bygning", Bygning_.bygningsnummer);
                // Direction codes 0..8 (Ukjent, N, NE ... NW) are the enum values.
                clsDatabase.Obj2TabCol(r, "fasaderetning", (int)Fasaderetning);
                clsDatabase.Obj2TabCol(r, "utvidetBeregningsgrunnlag", (UtvidetBeregningsgrunnlag != null) ? (object)UtvidetBeregningsgrunnlag : DBNull.Value);
                clsDatabase.Obj2TabCol(r, "fasaderefleksjon", Refleksjon2DBKode(Fasaderefleksjon));
                clsDatabase.Obj2TabCol(r, "opprinnelse", Opprinnelse);
                clsDatabase.Obj2TabCol(r, "kvalitet", (int)Kvalitet);
                if (Sted_ != null)
                    if (!Sted_.UpdateDBTable(this, 0, tables, tabidcs, bredde, Errors)) return false;
                for (int i = 0; i < Utesituasjoner.Count; i++)
                    if (!Utesituasjoner[i].UpdateDBTable(i, tables, tabidcs, bredde, Errors)) return false;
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
        /// Leser inn verdiene til objektet fra databasetabellene. The point itself (id, source)
        /// is made by Bygning.UpdateFromTable from its row; this fills the rest and creates the
        /// place and the outdoor situations, which assumes the point has none yet.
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
            string tname = "fasadepunkt";
            string guidhash = "";
            int kode;
            try
            {
                if (!tables.ContainsKey(tname)) return true;
                tab = tables[tname];
                // Silences notifications (and the outdoor calculation) while fields are filled.
                // The finally block clears the flag on every exit.
                _IsUpdating = true;
                Dictionary<string, Dictionary<string, List<int>>> tabidx = tabidcs[tname];
                guidhash = CU.Bytes2Hash(Guid_);
                if (tabidx["id"].ContainsKey(guidhash))
                    r = tab.Rows[tabidx["id"][guidhash][0]];
                else
                    throw new Exception("Finner ikke data for " + tname + " med id " + guidhash);

                clsDatabase.TabCol2Enm(r, "fasaderetning", out kode);
                if (kode != int.MinValue) Fasaderetning = (enHimmelretning)Enum.ToObject(typeof(enHimmelretning), kode);
                if (r["utvidetBeregningsgrunnlag"] != DBNull.Value) UtvidetBeregningsgrunnlag = (byte[])r["utvidetBeregningsgrunnlag"];
                clsDatabase.TabCol2Enm(r, "fasaderefleksjon", out kode);
                DBKode2Refleksjon(kode, ref Fasaderefleksjon);
                clsDatabase.TabCol2Str(r, "opprinnelse", ref Opprinnelse); Opprinnelse = Opprinnelse.Trim();
                clsDatabase.TabCol2Enm(r, "kvalitet", out kode);
                if (kode != int.MinValue) Kvalitet = (enKvalitet)Enum.ToObject(typeof(enKvalitet), kode);

                // Rekursivt ned i hierarkiet. The place table is read only at Full width, so
                // without it the point keeps its empty place.
                string subname = "sted";
                if (tables.ContainsKey(subname) && tabidcs[subname][tname].ContainsKey(guidhash))
                {
                    r = tables[subname].Rows[tabidcs[subname][tname][guidhash][0]];
                    Sted_.PropertyChanged -= Sted__PropertyChanged;
                    Sted_ = new Sted((byte[])r["id"], Kilde_.navn);
                    // The building number is set before the row is read, as the source
                    // identifier is derived from it there.
                    Sted_._ByggNr = Bygning_.bygningsnummer;
                    Sted_.PropertyChanged += Sted__PropertyChanged;
                    if (!Sted_.UpdateFromTable(0, tables, tabidcs, bredde, DBverM, DBverS, Errors)) return false;
                }

                subname = "utesituasjon";
                if (tabidcs[subname][tname].ContainsKey(guidhash))
                {
                    for (int j = 0; j < tabidcs[subname][tname][guidhash].Count; j++)
                    {
                        r = tables[subname].Rows[tabidcs[subname][tname][guidhash][j]];
                        byte[] id = (byte[])r["id"];
                        int sitid = int.MinValue;
                        clsDatabase.TabCol2Int(r, "situasjon", ref sitid);
                        Situasjon sit = Bygning_.konfigurasjon.FinnSituasjon(sitid);
                        if (sit == null) throw new Exception("Ukjent ID-nummer for situasjon");
                        // Situations are appended and then addressed as [j], which assumes the
                        // list was empty when this method started.
                        Utesituasjoner.Add(new Utesituasjon(this, id, sit));
                        if (!Utesituasjoner[j].UpdateFromTable(j, tables, tabidcs, bredde, DBverM, DBverS, Errors)) return false;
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
