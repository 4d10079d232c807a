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
    /// Et rom i én situasjon: innestøyen fra hver kilde og summen av dem.
    /// </summary>
    public class Romsituasjon : INotifyPropertyChanged, IHarGUID
    {
        #region Egenskaper

        /// <summary>
        /// The format version written by Save. Load reads these two numbers first. Raise
        /// VERSIONSUB, and add a matching gate in Load, whenever the byte layout changes.
        /// </summary>
        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 0;
        /// <summary>
        /// Hvilket rom situasjonen hører til
        /// </summary>
        Rom Rom_ = null;
        /// <summary>
        /// Globalt unikt ID som identifiserer objektet
        /// </summary>
        byte[] Guid_ = null;
        /// <summary>
        /// Situasjonen som representeres
        /// </summary>
        Situasjon Situasjon_ = null;
        /// <summary>
        /// Beskrivelse (kommentar i rapportene)
        /// </summary>
        string Beskrivelse = "";
        /// <summary>
        /// Hvor dataene kom fra (f.eks. NORCALC, NORTIM, CADNA). Tømmes når situasjonen endres
        /// for hånd.
        /// </summary>
        string Opprinnelse = "";
        /// <summary>
        /// Kilden med høyest innendørs Leq, satt av DoInSumCalc. Null når ingen kilde gir nivå.
        /// </summary>
        Kilde Hovedkilde = null;
        /// <summary>
        /// Innestøy per kilde
        /// </summary>
        SBindingList<StøyInne> Innestøy = new SBindingList<StøyInne>();
        /// <summary>
        /// Summen av innestøyen fra alle kilder, beregnet av DoInSumCalc
        /// </summary>
        Støy SumStøy = new Støy(Guid.NewGuid().ToByteArray());
        /// <summary>
        /// Sum over the sources of the alternative-range results (StøyInne._Alt*); -999 means no
        /// value.
        /// </summary>
        public double _AltLeq = -999;
        public double _AltLnight = -999;
        public double _AltNA45 = -999;
        public double _AltLmaxnight = -999;
        /// <summary>
        /// Set by Validate and written by Save: the situation's and the main source's positions in
        /// the configuration (-1 for no main source).
        /// </summary>
        int sitidx = -1;
        int hkidx = -1;
        /// <summary>
        /// While true, NotifyPropertyChanged does nothing. Load, Clone, CopyNew, Merge,
        /// UpdateFromTable and DoInSumCalc set it around bulk assignments.
        /// </summary>
        bool _IsUpdating = false;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region construct

        /// <summary>
        /// All three arguments are required. NotifyPropertyChanged reads
        /// rom.bruksenhet.bygning._isUpdating, so the room must belong to a unit.
        /// </summary>
        public Romsituasjon(Rom rom, byte[] GUID, Situasjon sit)
        {
            if (rom == null) throw new ArgumentNullException("rom", "Rom kan ikke være tomt");
            if (GUID == null) throw new ArgumentNullException("GUID", "GUID kan ikke være tom");
            if (sit == null) throw new ArgumentNullException("sit", "Situasjon kan ikke være tom");

            Rom_ = rom;
            Guid_ = GUID;
            Situasjon_ = sit;
            Innestøy.ListChanged += Innestøy_ListChanged;
            SumStøy.PropertyChanged += SumStøy_PropertyChanged;
        }

        #endregion

        #region Hierarkisk egenskaper

        /// <summary>
        /// Hvilket rom situasjonen hører til.
        /// </summary>
        public Rom rom
        {
            get { return Rom_; }
            set
            {
                if (Rom_ != value)
                {
                    if (value == null) throw new ArgumentNullException("rom", "Rom kan ikke være tomt");
                    Rom_ = value;
                    NotifyPropertyChanged("rom");
                }
            }
        }

        /// <summary>
        /// Globalt unikt ID som identifiserer objektet.
        /// </summary>
        public byte[] guid { get { return Guid_; } }

        /// <summary>
        /// Situasjonen som representeres.
        /// </summary>
        public Situasjon situasjon
        {
            get { return Situasjon_; }
            set
            {
                if (Situasjon_ != value)
                {
                    if (value == null) throw new ArgumentNullException("situasjon", "Situasjon kan ikke være tom");
                    Situasjon_ = value;
                    NotifyPropertyChanged("situasjon");
                }
            }
        }

        /// <summary>
        /// Beskrivelse av rommet i denne situasjonen. Null lagres som "".
        /// </summary>
        public string beskrivelse
        {
            get { return Beskrivelse; }
            set
            {
                if (Beskrivelse != value)
                {
                    if (value == null)
                        Beskrivelse = "";
                    else
                        Beskrivelse = value;
                    NotifyPropertyChanged("beskrivelse");
                }
            }
        }

        /// <summary>
        /// Hvor dataene kom fra. Null lagres som "".
        /// </summary>
        public string opprinnelse
        {
            get { return Opprinnelse; }
            set
            {
                if (Opprinnelse != value)
                {
                    if (value == null)
                        Opprinnelse = "";
                    else
                        Opprinnelse = value;
                    NotifyPropertyChanged("opprinnelse");
                }
            }
        }

        /// <summary>
        /// Kilden som gir høyest innendørs Leq, eller null.
        /// </summary>
        public Kilde hovedkilde { get { return Hovedkilde; } set { if (Hovedkilde != value) { Hovedkilde = value; NotifyPropertyChanged("hovedkilde"); } } }

        /// <summary>
        /// Innestøy per kilde.
        /// </summary>
        public SBindingList<StøyInne> innestøy { get { return Innestøy; } }
        private void Innestøy_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Adding or removing a source is an edit of this situation. A change inside a source
            // (new results, or a recalculation after an outdoor change) only passes through.
            NotifyPropertyChanged("innestøy", e.ListChangedType != ListChangedType.ItemChanged);
        }

        /// <summary>
        /// Summen av innestøyen fra alle kilder (nivåene "Leq", "Lnight", "NA45" og "Lmax,night").
        /// </summary>
        public Støy sumStøy { get { return SumStøy; } }
        private void SumStøy_PropertyChanged(object sender, PropertyChangedEventArgs e) { NotifyPropertyChanged("sumStøy", false); }

        #endregion

        #region Funksjoner

        /// <summary>
        /// Drops every subscriber. Bruksenhet and Rom call this on room situations moved from
        /// another room.
        /// </summary>
        public void ClearNotify() { PropertyChanged = null; }
        private void NotifyPropertyChanged(string name) { NotifyPropertyChanged(name, name != "opprinnelse"); }
        /// <summary>
        /// With endret set, the change is an edit of this situation (for example a new room, a
        /// new description or an added source), so the origin of imported data no longer holds
        /// and is cleared. Bruksenhet.CheckAndCreateMissingSituationsForMerge restores it after
        /// moving a situation to another room.
        /// </summary>
        private void NotifyPropertyChanged(string name, bool endret)
        {
            // Changes are silent while this situation or its building is in bulk update.
            if (_IsUpdating || Rom_.bruksenhet.bygning._isUpdating) return;
            if (endret) Opprinnelse = "";
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Innestøyen fra en kilde (samme objekt), eller null hvis situasjonen ikke har den.
        /// </summary>
        public StøyInne GetInnestøy(Kilde kld)
        {
            foreach (StøyInne si in Innestøy)
            {
                if (si.kilde == kld) return si;
            }
            return null;
        }

        /// <summary>
        /// Beregner innestøyen fra hver kilde, både for hele og for det alternative
        /// frekvensområdet, og deretter summen.
        /// </summary>
        public void DoInCalc(bool UseRedSpec)
        {
            // Alle = true keeps each child from refreshing the sum; it is done once at the end.
            foreach (StøyInne si in Innestøy)
            {
                si.DoInCalc(true, false, UseRedSpec);
                si.DoInCalc(true, true, UseRedSpec);
            }
            DoInSumCalc();
        }

        /// <summary>
        /// Summerer innestøyen fra alle kildene i situasjonen. Leq and Lnight are summed as
        /// energy (for example 30 dB and 30 dB give 33.0 dB), NA45 as a count of events, and
        /// Lmax,night is the highest of the sources. Values of -999 or below -998 mean "no value"
        /// and are skipped; a level no source gives is removed from the sum. The alternative-range
        /// fields are summed the same way, and the source with the highest Leq becomes the main
        /// source. A situation without indoor noise gets an empty sum.
        /// </summary>
        public void DoInSumCalc()
        {
            bool upd = _IsUpdating;
            _IsUpdating = true;
            try
            {
                if (Situasjon_.ikkeInnestoy)
                {
                    SumStøy.nivå.Clear();
                    SumStøy.spekter.Clear();
                    _AltLeq = -999;
                    _AltLnight = -999;
                    _AltNA45 = -999;
                    _AltLmaxnight = -999;
                    Hovedkilde = null;
                }
                else
                    SummerKilder();
            }
            finally
            {
                _IsUpdating = upd;
            }
            // One notification for the whole new sum.
            NotifyPropertyChanged("sumStøy", false);
        }

        /// <summary>
        /// The summing part of DoInSumCalc, for a situation that has indoor noise.
        /// </summary>
        private void SummerKilder()
        {
            double eLeq = 0, eLnight = 0, na45 = 0, lmax = -999;
            double eAltLeq = 0, eAltLnight = 0, altNa45 = 0, altLmax = -999;
            bool hLeq = false, hLnight = false, hNa45 = false, hLmax = false;
            bool hAltLeq = false, hAltLnight = false, hAltNa45 = false, hAltLmax = false;
            Parametertype tLeq = null, tLnight = null, tNa45 = null, tLmax = null;
            Kilde hoved = null;
            double hovedLeq = -999;
            Støynivå n;

            foreach (StøyInne si in Innestøy)
            {
                n = si.innestøy.FinnNivå("Leq");
                if (n != null && n.verdi > -998)
                {
                    eLeq += Math.Pow(10, 0.1 * n.verdi); hLeq = true; tLeq = n.type;
                    if (n.verdi > hovedLeq) { hovedLeq = n.verdi; hoved = si.kilde; }
                }
                n = si.innestøy.FinnNivå("Lnight");
                if (n != null && n.verdi > -998) { eLnight += Math.Pow(10, 0.1 * n.verdi); hLnight = true; tLnight = n.type; }
                n = si.innestøy.FinnNivå("NA45");
                if (n != null && n.verdi > -998) { na45 += n.verdi; hNa45 = true; tNa45 = n.type; }
                n = si.innestøy.FinnNivå("Lmax,night");
                if (n != null && n.verdi > -998) { if (n.verdi > lmax) lmax = n.verdi; hLmax = true; tLmax = n.type; }

                if (si._AltLeq > -998) { eAltLeq += Math.Pow(10, 0.1 * si._AltLeq); hAltLeq = true; }
                if (si._AltLnight > -998) { eAltLnight += Math.Pow(10, 0.1 * si._AltLnight); hAltLnight = true; }
                if (si._AltNA45 > -998) { altNa45 += si._AltNA45; hAltNa45 = true; }
                if (si._AltLmaxnight > -998) { if (si._AltLmaxnight > altLmax) altLmax = si._AltLmaxnight; hAltLmax = true; }
            }

            // Levels no source gave are dropped, so an old sum cannot linger. The level types
            // are the ones the sources used (the configuration's legal noise units).
            List<string> keepers = new List<string>();
            if (hLeq) keepers.Add(tLeq.parameternavn);
            if (hLnight) keepers.Add(tLnight.parameternavn);
            if (hNa45) keepers.Add(tNa45.parameternavn);
            if (hLmax) keepers.Add(tLmax.parameternavn);
            SumStøy.FjernGamleStøynivå(keepers);
            if (hLeq) SumStøy.FinnLeggtilStøynivå(tLeq, false, 10 * Math.Log10(eLeq));
            if (hLnight) SumStøy.FinnLeggtilStøynivå(tLnight, false, 10 * Math.Log10(eLnight));
            if (hNa45) SumStøy.FinnLeggtilStøynivå(tNa45, false, na45);
            if (hLmax) SumStøy.FinnLeggtilStøynivå(tLmax, false, lmax);

            _AltLeq = hAltLeq ? 10 * Math.Log10(eAltLeq) : -999;
            _AltLnight = hAltLnight ? 10 * Math.Log10(eAltLnight) : -999;
            _AltNA45 = hAltNa45 ? altNa45 : -999;
            _AltLmaxnight = hAltLmax ? altLmax : -999;

            Hovedkilde = hoved;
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
                sti = sti + "; Romsituasjon '" + Situasjon_.navn + "' [" + CU.Bytes2Hash(Guid_) + "]";
                Konfigurasjon konfig = Rom_.bruksenhet.bygning.konfigurasjon;
                // The indexes found here are what Save writes, so Load needs the same lists in the
                // same order.
                sitidx = -1;
                for (int i = 0; i < konfig.situasjoner.Count; i++) if (konfig.situasjoner[i] == Situasjon_) { sitidx = i; break; }
                hkidx = -1;
                if (Hovedkilde != null)
                    for (int i = 0; i < konfig.kilder.Count; i++) if (konfig.kilder[i] == Hovedkilde) { hkidx = i; break; }
                int rsidx = -1;
                for (int i = 0; i < Rom_.romsituasjoner.Count; i++) if (Rom_.romsituasjoner[i] == this) { rsidx = i; break; }

                if (sitidx == -1) errors.Add(sti + ": Situasjon finnes ikke i liste over situasjoner");
                if (Hovedkilde != null && hkidx == -1) errors.Add(sti + ": Hovedkilde finnes ikke i liste over kilder");
                if (rsidx == -1) errors.Add(sti + ": Finnes ikke i tilhørende rom");
                // A source may occur only once per room situation.
                foreach (StøyInne s1 in Innestøy)
                {
                    foreach (StøyInne s2 in Innestøy)
                    {
                        if (s2 == s1) continue;
                        if (s2.kilde == s1.kilde)
                            errors.Add(sti + ": Innestøy for kilde '" + s1.kilde.navn + "' er gjentatt");
                    }
                }
                foreach (StøyInne si in Innestøy) errors.AddRange(si.Validate(sti, ignoreMissingFP));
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
        private bool IsValid(bool ignoreMissingFP) { return Validate("", ignoreMissingFP).Count == 0; }

        /// <summary>
        /// Lagrer objektet til en byteverdi. Denne kan igjen leses inn med statisk metode Load. The
        /// sum and the indoor levels are results and are not stored; they come back with the next
        /// calculation.
        /// </summary>
        /// <param name="ignoreMissingFP">Ikke fortapse validering om fasadepunkt mangler</param>
        /// <returns>Objektet lagret til en byteverdi.</returns>
        public byte[] Save(bool ignoreMissingFP)
        {
            // Validate also sets sitidx and hkidx, which are written below.
            if (!IsValid(ignoreMissingFP))
                throw new InvalidOperationException("Romsituasjon kan ikke lagres i den nåværende tilstanden");
            List<byte[]> innbytes = new List<byte[]>();
            byte[] b;
            // Fixed part: two version ints, the 16-byte GUID, the situation and main source
            // indexes, then the two strings with their 4-byte lengths.
            int len = 4 + 4 + 16 + 4 + 4 +
                      (4 + Beskrivelse.Length) + (4 + Opprinnelse.Length);
            // Count prefix for the indoor noise list, then a length prefix and the bytes per item.
            len += 4;
            for (int i = 0; i < Innestøy.Count; i++)
            {
                b = Innestøy[i].Save(ignoreMissingFP);
                innbytes.Add(b);
                len += 4 + b.Length;
            }
            byte[] bytes = new byte[len];
            int pos = 0;
            CU.PutBytesInt(bytes, ref pos, VERSIONMAIN);
            CU.PutBytesInt(bytes, ref pos, VERSIONSUB);
            CU.PutBytesHash(bytes, ref pos, Guid_);
            CU.PutBytesInt(bytes, ref pos, sitidx);
            CU.PutBytesInt(bytes, ref pos, hkidx);
            CU.PutBytesString(bytes, ref pos, Beskrivelse);
            CU.PutBytesString(bytes, ref pos, Opprinnelse);
            CU.PutBytesLstBytes(bytes, ref pos, innbytes);
            return bytes;
        }

        /// <summary>
        /// Leser inn byteverdier som et Romsituasjon-objekt.
        /// </summary>
        /// <param name="parent">Hvilket rom denne situasjonen tilhører</param>
        /// <param name="bytes">Byteverdiene brukt til å lese inn objektet</param>
        /// <param name="NewGUID">Om objektet skal bruke en nyopprettet GUID eller den som var lagret</param>
        /// <returns>Et nytt objekt med de leste verdiene</returns>
        public static Romsituasjon Load(Rom parent, byte[] bytes, bool NewGUID)
        {
            Romsituasjon rs;
            int pos = 0;
            Int32 Versjonnummer = CU.GetBytesInt(bytes, ref pos);
            Int32 Subversjon = CU.GetBytesInt(bytes, ref pos);
            byte[] g = CU.GetBytesHash(bytes, ref pos);
            // The stored GUID is read even when a new one replaces it, so pos moves past it.
            if (NewGUID) g = Guid.NewGuid().ToByteArray();
            Konfigurasjon konfig = parent.bruksenhet.bygning.konfigurasjon;
            // Situation and main source are found by position in the configuration; an index
            // from another configuration throws here.
            int idx = CU.GetBytesInt(bytes, ref pos);
            Situasjon s = konfig.situasjoner[idx];
            int hk = CU.GetBytesInt(bytes, ref pos);
            rs = new Romsituasjon(parent, g, s);
            rs._IsUpdating = true;
            if (hk >= 0) rs.Hovedkilde = konfig.kilder[hk];
            rs.Beskrivelse = CU.GetBytesString(bytes, ref pos);
            rs.Opprinnelse = CU.GetBytesString(bytes, ref pos);
            List<byte[]> bytLst;
            CU.GetBytesLstBytes(bytes, ref pos, out bytLst);
            for (int i = 0; i < bytLst.Count; i++) rs.Innestøy.Add(StøyInne.Load(rs, bytLst[i], NewGUID));
            rs._IsUpdating = false;
            return rs;
        }

        /// <summary>
        /// Kopierer situasjonen med nye GUID-er til en annen situasjon i samme rom. The copy is
        /// not added to the room. Its sound paths get new ref ids and are coupled (koblingID) to
        /// the paths they were copied from; the origin is kept.
        /// </summary>
        /// <param name="sit">Situasjonen kopien skal representere</param>
        /// <returns>Den nye kopien</returns>
        public Romsituasjon CopyNew(Situasjon sit)
        {
            Romsituasjon rs = new Romsituasjon(Rom_, Guid.NewGuid().ToByteArray(), sit);
            rs._IsUpdating = true;
            rs.Beskrivelse = Beskrivelse;
            rs.Hovedkilde = Hovedkilde;
            rs._AltLeq = _AltLeq;
            rs._AltLnight = _AltLnight;
            rs._AltNA45 = _AltNA45;
            rs._AltLmaxnight = _AltLmaxnight;
            rs.SumStøy.PropertyChanged -= rs.SumStøy_PropertyChanged;
            rs.SumStøy = Støy.Load(SumStøy.Save(), true);
            rs.SumStøy.PropertyChanged += rs.SumStøy_PropertyChanged;
            foreach (StøyInne si in Innestøy)
            {
                List<int> refliste = new List<int>();
                foreach (Lydveg lv in si.lydveger) refliste.Add(lv.refID);
                // StøyInne.CopyNew leaves the copy under this situation; it is moved to the new
                // one here.
                StøyInne ny = si.CopyNew(si.kilde, true, refliste);
                ny.romsituasjon = rs;
                rs.Innestøy.Add(ny);
            }
            rs.Opprinnelse = Opprinnelse;
            rs._IsUpdating = false;
            return rs;
        }

        /// <summary>
        /// Kopierer objektet med samme GUID til et annet rom
        /// </summary>
        /// <param name="parent">Foreldreobjekt som den klonede situasjonen skal puttes inn i</param>
        /// <returns>Den nye situasjonen som peker til rommet</returns>
        public Romsituasjon Clone(Rom parent)
        {
            Romsituasjon rs = new Romsituasjon(parent, Guid_, Situasjon_);
            rs._IsUpdating = true;
            rs.Beskrivelse = Beskrivelse;
            rs.Opprinnelse = Opprinnelse;
            rs.Hovedkilde = Hovedkilde;
            rs._AltLeq = _AltLeq;
            rs._AltLnight = _AltLnight;
            rs._AltNA45 = _AltNA45;
            rs._AltLmaxnight = _AltLmaxnight;
            rs.SumStøy.PropertyChanged -= rs.SumStøy_PropertyChanged;
            rs.SumStøy = SumStøy.Clone();
            rs.SumStøy.PropertyChanged += rs.SumStøy_PropertyChanged;
            for (int i = 0; i < Innestøy.Count; i++) rs.Innestøy.Add(Innestøy[i].Clone(rs));
            rs._IsUpdating = false;
            return rs;
        }

        /// <summary>
        /// Only the Oppdater mode is supported, and any other mode throws. A non-blank description
        /// or origin and a main source from other replace this situation's. Indoor noise is
        /// matched by source name; matched ones are merged, the rest are moved from other into
        /// this situation.
        /// </summary>
        public void Merge(Romsituasjon other, enFletting fletting, enDatabredde bredde)
        {
            int ii;
            Dictionary<string, int> knavn = new Dictionary<string, int>();
            if (fletting == enFletting.Oppdater)
            {
                _IsUpdating = true;
                if (other.Beskrivelse.Trim().Length > 0) this.Beskrivelse = other.Beskrivelse;
                if (other.Opprinnelse.Trim().Length > 0) this.Opprinnelse = other.Opprinnelse;
                if (other.Hovedkilde != null) this.Hovedkilde = other.Hovedkilde;
                // Two entries for the same source make Dictionary.Add throw.
                for (ii = 0; ii < Innestøy.Count; ii++)
                    knavn.Add(Innestøy[ii].kilde.navn.Trim().ToUpper(), ii);
                for (ii = 0; ii < other.Innestøy.Count; ii++)
                {
                    string navn = other.Innestøy[ii].kilde.navn.Trim().ToUpper();
                    if (knavn.ContainsKey(navn))
                        Innestøy[knavn[navn]].Merge(other.Innestøy[ii], fletting, bredde);
                    else
                    {
                        other.Innestøy[ii].ClearNotify();
                        other.Innestøy[ii].romsituasjon = this;
                        Innestøy.Add(other.Innestøy[ii]);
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
        /// Lager en oversikt i lister over skulle høre inn i en Dataseries for en Excelfil
        /// </summary>
        /// <param name="felt">Liste med alle feltnavn som skal skrives inn</param>
        /// <param name="typ">Liste med typen til hvert felt</param>
        /// <param name="len">Liste med max lengde for strenger. Ikke i bruk for numeriske typer</param>
        public static void GetFields(enDatabredde bredde, out List<string> felt, out List<OleDbType> typ, out List<int> len)
        {
            felt = new List<string>();
            typ = new List<OleDbType>();
            len = new List<int>();
            // Below Medium width, as for Rom and StøyInne, the table takes no part.
            if (bredde < enDatabredde.Medium) return;

            felt.Add("id"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("situasjon"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("rom"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("beskrivelse"); typ.Add(OleDbType.VarChar); len.Add(4000);
            felt.Add("opprinnelse"); typ.Add(OleDbType.VarChar); len.Add(255);
            felt.Add("hovedkilde"); typ.Add(OleDbType.Integer); len.Add(0);
        }

        /// <summary>
        /// Records this situation's GUID hash under "romsituasjon" and then recurses into the
        /// indoor noise. A GUID already present makes Dictionary.Add throw; the exception is
        /// rethrown with the step name and index. The sum is not stored and has no id here.
        /// </summary>
        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            string tname = "romsituasjon";
            string trinn = "";
            int i = -1;
            try
            {
                trinn = tname;
                if (!IDlst.ContainsKey(tname)) IDlst.Add(tname, new Dictionary<string, bool>());
                IDlst[tname].Add(CU.Bytes2Hash(Guid_), true);
                trinn = "stoyInne"; i = 0;
                for (i = 0; i < Innestøy.Count; i++) Innestøy[i].GetAllIDs(IDlst);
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
        public static bool GetTable(clsDataIO dbconn, enDatabredde bredde, string filter,
                                  bool BrukByggedit, string byggedit,
                                  Dictionary<string, DataTable> tables, Dictionary<string, dlgGetDBFields> tabflds, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                                  DataSet ds, IDbDataAdapter adapt,
                                  ConcurrentQueue<typError> Errors)
        {
            // Nothing is read below Medium width. This counts as success.
            if (bredde < enDatabredde.Medium) return true;
            StringBuilder sb = new StringBuilder(1000);
            string tname = "romsituasjon";
            try
            {
                List<string> felt;
                List<OleDbType> typ;
                List<int> len;
                GetFields(bredde, out felt, out typ, out len);

                sb.Append("SELECT " + tname + ".*");
                // Room situations reach a building through their room and its unit.
                sb.Append(" FROM Romsituasjon WHERE EXISTS (SELECT NULL FROM Rom WHERE Romsituasjon.rom = Rom.id AND EXISTS (SELECT NULL FROM Bruksenhet WHERE Rom.bruksenhet = Bruksenhet.id AND ");
                sb.Append(clsDatabase.GetSqlEndClause("Bruksenhet.bygning", filter, byggedit, !BrukByggedit));
                sb.Append("))");
                DataTable tab;
                if (dbconn.GetRecordset(sb.ToString(), tname, ds, adapt, out tab))
                {
                    tables.Add(tname, tab); tabflds.Add(tname, new dlgGetDBFields(GetFields));
                    Dictionary<string, Dictionary<string, List<int>>> tabidx = new Dictionary<string, Dictionary<string, List<int>>>();
                    tabidcs.Add(tname, tabidx);
                    // Rom.UpdateFromTable finds a room's situations through the "rom" index.
                    clsDatabase.GetGuidIDX(tab, tabidx, new List<string>() { "id", "rom" });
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
            string tname = "romsituasjon";
            string guidhash = "";
            try
            {
                if (!tables.ContainsKey(tname)) return true;
                tab = tables[tname];
                Dictionary<string, Dictionary<string, List<int>>> tabidx = tabidcs[tname];
                guidhash = CU.Bytes2Hash(Guid_);
                if (tabidx["id"].ContainsKey(guidhash))
                    r = tab.Rows[tabidx["id"][guidhash][0]];
                else
                {
                    tabidx["id"].Add(guidhash, new List<int>() { tab.Rows.Count });
                    r = tab.NewRow();
                    tab.Rows.Add(r);
                    clsDatabase.Obj2TabCol(r, "id", Guid_);
                }
                Konfigurasjon konfig = Rom_.bruksenhet.bygning.konfigurasjon;
                // Situation and main source are written by their configuration ids, found by name.
                Situasjon s = konfig.FinnSituasjon(Situasjon_.navn);
                if (s == null) throw new Exception("Situasjon-navn ble ikke funnet i konfigurasjon");
                clsDatabase.Obj2TabCol(r, "situasjon", s.id);
                clsDatabase.Obj2TabCol(r, "rom", Rom_.guid);
                clsDatabase.Obj2TabCol(r, "beskrivelse", Beskrivelse);
                clsDatabase.Obj2TabCol(r, "opprinnelse", Opprinnelse);
                if (Hovedkilde != null)
                {
                    Kilde k = konfig.FinnKilde(Hovedkilde.navn);
                    if (k == null) throw new Exception("Kilde-navn ble ikke funnet i konfigurasjon");
                    clsDatabase.Obj2TabCol(r, "hovedkilde", k.id);
                }
                else
                    clsDatabase.Obj2TabCol(r, "hovedkilde", DBNull.Value);
                for (int i = 0; i < Innestøy.Count; i++)
                    if (!Innestøy[i].UpdateDBTable(i, tables, tabidcs, bredde, Errors)) return false;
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
            string tname = "romsituasjon";
            string guidhash = "";
            try
            {
                if (!tables.ContainsKey(tname)) return true;
                tab = tables[tname];
                // Silences notifications while fields are filled; finally clears the flag.
                _IsUpdating = true;
                Dictionary<string, Dictionary<string, List<int>>> tabidx = tabidcs[tname];
                guidhash = CU.Bytes2Hash(Guid_);
                if (tabidx["id"].ContainsKey(guidhash))
                    r = tab.Rows[tabidx["id"][guidhash][0]];
                else
                    throw new Exception("Finner ikke data for " + tname + " med id " + guidhash);

                Konfigurasjon konfig = Rom_.bruksenhet.bygning.konfigurasjon;
                clsDatabase.TabCol2Str(r, "beskrivelse", ref Beskrivelse); Beskrivelse = Beskrivelse.Trim();
                clsDatabase.TabCol2Str(r, "opprinnelse", ref Opprinnelse); Opprinnelse = Opprinnelse.Trim();
                int hk;
                clsDatabase.TabCol2Enm(r, "hovedkilde", out hk);
                // A null column (int.MinValue) means no main source.
                if (hk != int.MinValue)
                {
                    Hovedkilde = konfig.FinnKilde(hk);
                    if (Hovedkilde == null) throw new Exception("Ukjent ID-nummer for kilde");
                }

                // Rekursivt ned i hierarkiet. Indoor noise is appended and addressed as [j], which
                // assumes the list is empty when this method starts.
                string subname = "stoyInne";
                if (tabidcs[subname][tname].ContainsKey(guidhash))
                {
                    for (int j = 0; j < tabidcs[subname][tname][guidhash].Count; j++)
                    {
                        r = tables[subname].Rows[tabidcs[subname][tname][guidhash][j]];
                        byte[] id = (byte[])r["id"];
                        int kid = int.MinValue;
                        clsDatabase.TabCol2Int(r, "kilde", ref kid);
                        Kilde kld = konfig.FinnKilde(kid);
                        if (kld == null) throw new Exception("Ukjent ID-nummer for kilde");
                        Innestøy.Add(new StøyInne(this, id, kld));
                        if (!Innestøy[j].UpdateFromTable(j, tables, tabidcs, bredde, DBverM, DBverS, Errors)) return false;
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
