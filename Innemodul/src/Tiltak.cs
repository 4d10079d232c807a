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
    /// Støytiltak for en bygning i én situasjon: beskrivelse, datoer, hvilke tiltakstyper som er
    /// gjort og hva de kostet.
    /// </summary>
    public class Tiltak : INotifyPropertyChanged, IHarGUID
    {
        #region Egenskaper

        /// <summary>
        /// The format version written by Save. Load reads these two numbers first. Raise
        /// VERSIONSUB, and add a matching gate in Load, whenever the byte layout changes.
        /// </summary>
        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 0;
        /// <summary>
        /// Hvilket bygg tiltaket hører til
        /// </summary>
        Bygning Bygning_ = null;
        /// <summary>
        /// Globalt unikt ID som identifiserer objektet
        /// </summary>
        byte[] Guid_ = null;
        /// <summary>
        /// Situasjonen tiltaket gjelder for
        /// </summary>
        Situasjon Situasjon_ = null;
        /// <summary>
        /// Beskrivelse av tiltaket
        /// </summary>
        string Beskrivelse = "";
        /// <summary>
        /// Dato for opprinnelig beregning, for justert beregning og for når tiltaket ble gjort.
        /// DateTime.MinValue betyr at datoen ikke er satt.
        /// </summary>
        DateTime OrigBeregningsdato = DateTime.MinValue;
        DateTime JustBeregningsdato = DateTime.MinValue;
        DateTime Tiltakdato = DateTime.MinValue;
        /// <summary>
        /// Prognoseåret tiltaket er dimensjonert for
        /// </summary>
        int PrognoseÅr = 0;
        /// <summary>
        /// Tiltakstypene (fra konfigurasjonens lovlige tiltak) som inngår i tiltaket
        /// </summary>
        SBindingList<Tiltakstype> Tiltaksliste = new SBindingList<Tiltakstype>();
        /// <summary>
        /// Kostnadspostene for tiltaket
        /// </summary>
        SBindingList<Situasjonskostnad> Kostnader = new SBindingList<Situasjonskostnad>();
        /// <summary>
        /// Situasjonens plass i konfigurasjonen, satt av Validate og skrevet av Save
        /// </summary>
        int sitidx = -1;
        /// <summary>
        /// While true, NotifyPropertyChanged does nothing. Load, Clone, Merge and UpdateFromTable
        /// set it around bulk assignments.
        /// </summary>
        bool _IsUpdating = false;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region construct

        /// <summary>
        /// All three arguments are required. The measure is not added to the building's list; the
        /// caller does that.
        /// </summary>
        public Tiltak(Bygning bygn, byte[] GUID, Situasjon sit)
        {
            if (bygn == null) throw new ArgumentNullException("bygn", "Bygning kan ikke være tom");
            if (GUID == null) throw new ArgumentNullException("GUID", "GUID kan ikke være tom");
            if (sit == null) throw new ArgumentNullException("sit", "Situasjon kan ikke være tom");

            Bygning_ = bygn;
            Guid_ = GUID;
            Situasjon_ = sit;
            Tiltaksliste.ListChanged += Tiltaksliste_ListChanged;
            Kostnader.ListChanged += Kostnader_ListChanged;
        }

        #endregion

        #region Hierarkisk egenskaper

        /// <summary>
        /// Hvilket bygg tiltaket hører til.
        /// </summary>
        public Bygning bygning
        {
            get { return Bygning_; }
            set
            {
                if (Bygning_ != value)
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
        /// Situasjonen tiltaket gjelder for.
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
        /// Beskrivelse av tiltaket. Null lagres som "".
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
        /// Dato for den opprinnelige beregningen.
        /// </summary>
        public DateTime origBeregningsdato { get { return OrigBeregningsdato; } set { if (OrigBeregningsdato != value) { OrigBeregningsdato = value; NotifyPropertyChanged("origBeregningsdato"); } } }
        /// <summary>
        /// Dato for den justerte beregningen.
        /// </summary>
        public DateTime justBeregningsdato { get { return JustBeregningsdato; } set { if (JustBeregningsdato != value) { JustBeregningsdato = value; NotifyPropertyChanged("justBeregningsdato"); } } }
        /// <summary>
        /// Dato for tiltaket.
        /// </summary>
        public DateTime tiltakdato { get { return Tiltakdato; } set { if (Tiltakdato != value) { Tiltakdato = value; NotifyPropertyChanged("tiltakdato"); } } }
        /// <summary>
        /// Prognoseår for tiltaket.
        /// </summary>
        public int prognoseÅr { get { return PrognoseÅr; } set { if (PrognoseÅr != value) { PrognoseÅr = value; NotifyPropertyChanged("prognoseÅr"); } } }

        /// <summary>
        /// Tiltakstypene som inngår i tiltaket.
        /// </summary>
        public SBindingList<Tiltakstype> tiltaksliste { get { return Tiltaksliste; } }
        private void Tiltaksliste_ListChanged(object sender, ListChangedEventArgs e) { NotifyPropertyChanged("tiltaksliste"); }

        /// <summary>
        /// Kostnadspostene for tiltaket.
        /// </summary>
        public SBindingList<Situasjonskostnad> kostnader { get { return Kostnader; } }
        private void Kostnader_ListChanged(object sender, ListChangedEventArgs e) { NotifyPropertyChanged("kostnader"); }

        #endregion

        #region Funksjoner

        /// <summary>
        /// Drops every subscriber, so a measure moved from another building no longer reports to
        /// its old owner.
        /// </summary>
        public void ClearNotify() { PropertyChanged = null; }
        private void NotifyPropertyChanged(string name)
        {
            // Changes are silent while this measure or its building is in bulk update.
            if (_IsUpdating || Bygning_._isUpdating) return;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Summen av beløpene i alle kostnadspostene. For example, posts of 1000 and 2500 give
        /// 3500; no posts give 0.
        /// </summary>
        public double HentSumKostnader()
        {
            double sum = 0;
            foreach (Situasjonskostnad sk in Kostnader) sum += sk.beløp;
            return sum;
        }

        /// <summary>
        /// Sjekker om alle forutsetninger for objektet er oppfylt.
        /// </summary>
        /// <param name="sti">Hierarkisk sti for lettere å identifisere feilende objekt</param>
        /// <returns>List med alle valideringsfeil.</returns>
        public List<string> Validate(string sti)
        {
            List<string> errors = new List<string>();
            try
            {
                sti = sti + "; Tiltak '" + Situasjon_.navn + "' [" + CU.Bytes2Hash(Guid_) + "]";
                // The situation index found here is what Save writes, so Load needs the same
                // situation list in the same order.
                SBindingList<Situasjon> sits = Bygning_.konfigurasjon.situasjoner;
                sitidx = -1;
                for (int i = 0; i < sits.Count; i++) if (sits[i] == Situasjon_) { sitidx = i; break; }
                int tidx = -1;
                for (int i = 0; i < Bygning_.tiltak.Count; i++) if (Bygning_.tiltak[i] == this) { tidx = i; break; }
                if (sitidx == -1) errors.Add(sti + ": Situasjon finnes ikke i liste over situasjoner");
                if (tidx == -1) errors.Add(sti + ": Finnes ikke i tilhørende bygning");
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
        private bool IsValid() { return Validate("").Count == 0; }

        /// <summary>
        /// Lagrer objektet til en byteverdi. Denne kan igjen leses inn med statisk metode Load.
        /// </summary>
        /// <returns>Objektet lagret til en byteverdi.</returns>
        public byte[] Save()
        {
            // Validate also sets sitidx, which is written below.
            if (!IsValid())
                throw new InvalidOperationException("Tiltak kan ikke lagres i den nåværende tilstanden");

            List<byte[]> typbytes = new List<byte[]>();
            List<byte[]> kostbytes = new List<byte[]>();
            byte[] b;
            // Fixed part: two version ints, the 16-byte GUID and the situation index. The value
            // block holds one int and one string, each array with its 4-byte count. The three
            // dates are 8-byte tick counts.
            int len = 4 + 4 + 16 + 4 +
                      (4 + 4 * 1) + (4 + 8 * 0) + (4 + 4 + Beskrivelse.Length) +
                      8 * 3;
            // Count prefixes for the two lists, then a length prefix and the bytes per item.
            len += 4;
            for (int i = 0; i < Tiltaksliste.Count; i++)
            {
                b = Tiltaksliste[i].Save();
                typbytes.Add(b);
                len += 4 + b.Length;
            }
            len += 4;
            for (int i = 0; i < Kostnader.Count; i++)
            {
                b = Kostnader[i].Save();
                kostbytes.Add(b);
                len += 4 + b.Length;
            }

            byte[] bytes = new byte[len];
            int pos = 0;
            CU.PutBytesInt(bytes, ref pos, VERSIONMAIN);
            CU.PutBytesInt(bytes, ref pos, VERSIONSUB);
            CU.PutBytesHash(bytes, ref pos, Guid_);
            CU.PutBytesInt(bytes, ref pos, sitidx);
            CU.PutBytesValues(bytes, ref pos,
                new int[] { PrognoseÅr },
                new double[] { },
                new string[] { Beskrivelse });
            // The write order here must match Load.
            CU.PutBytesLong(bytes, ref pos, OrigBeregningsdato.Ticks);
            CU.PutBytesLong(bytes, ref pos, JustBeregningsdato.Ticks);
            CU.PutBytesLong(bytes, ref pos, Tiltakdato.Ticks);
            CU.PutBytesLstBytes(bytes, ref pos, typbytes);
            CU.PutBytesLstBytes(bytes, ref pos, kostbytes);
            return bytes;
        }

        /// <summary>
        /// Leser inn byteverdier som et Tiltak-objekt.
        /// </summary>
        /// <param name="parent">Hvilket bygg dette tiltaket tilhører</param>
        /// <param name="bytes">Byteverdiene brukt til å lese inn objektet</param>
        /// <param name="NewGUID">Om objektet skal bruke en nyopprettet GUID eller den som var lagret</param>
        /// <returns>Et nytt objekt med de leste verdiene</returns>
        public static Tiltak Load(Bygning parent, byte[] bytes, bool NewGUID)
        {
            Tiltak t;
            int pos = 0;
            Int32 Versjonnummer = CU.GetBytesInt(bytes, ref pos);
            Int32 Subversjon = CU.GetBytesInt(bytes, ref pos);
            byte[] g = CU.GetBytesHash(bytes, ref pos);
            // The stored GUID is read even when a new one replaces it, so pos moves past it.
            if (NewGUID) g = Guid.NewGuid().ToByteArray();
            int idx = CU.GetBytesInt(bytes, ref pos);
            // The situation is found by its position in the configuration; an index from another
            // configuration, or -1, throws here.
            Situasjon s = parent.konfigurasjon.situasjoner[idx];
            t = new Tiltak(parent, g, s);
            t._IsUpdating = true;

            CU.GetBytesValues(bytes, ref pos, out int[] valInts, out double[] valDbls, out string[] valStrs);
            t.PrognoseÅr = valInts[0];
            t.Beskrivelse = valStrs[0];
            t.OrigBeregningsdato = new DateTime(CU.GetBytesLong(bytes, ref pos));
            t.JustBeregningsdato = new DateTime(CU.GetBytesLong(bytes, ref pos));
            t.Tiltakdato = new DateTime(CU.GetBytesLong(bytes, ref pos));

            List<byte[]> bytLst;
            CU.GetBytesLstBytes(bytes, ref pos, out bytLst);
            for (int i = 0; i < bytLst.Count; i++) t.Tiltaksliste.Add(Tiltakstype.Load(t, bytLst[i], NewGUID));
            CU.GetBytesLstBytes(bytes, ref pos, out bytLst);
            for (int i = 0; i < bytLst.Count; i++) t.Kostnader.Add(Situasjonskostnad.Load(t, bytLst[i], NewGUID));

            t._IsUpdating = false;
            return t;
        }

        /// <summary>
        /// Kopierer objektet med nye GUID-er og fyller det inn i et bygg. Situasjonen er den samme
        /// som originalens.
        /// </summary>
        /// <param name="parent">Foreldreobjekt som det kopierte objektet skal puttes inn i</param>
        /// <returns>Den nye kopien kopiert med nye GUID-er</returns>
        public Tiltak CopyNew(Bygning parent)
        {
            Tiltak t = new Tiltak(parent, Guid.NewGuid().ToByteArray(), Situasjon_);
            t._IsUpdating = true;
            t.Beskrivelse = Beskrivelse;
            t.OrigBeregningsdato = OrigBeregningsdato;
            t.JustBeregningsdato = JustBeregningsdato;
            t.Tiltakdato = Tiltakdato;
            t.PrognoseÅr = PrognoseÅr;
            // Children go through their own Save and Load with new GUIDs, so the copy shares no
            // ids or type objects with the original.
            for (int i = 0; i < Tiltaksliste.Count; i++) t.Tiltaksliste.Add(Tiltakstype.Load(t, Tiltaksliste[i].Save(), true));
            for (int i = 0; i < Kostnader.Count; i++) t.Kostnader.Add(Situasjonskostnad.Load(t, Kostnader[i].Save(), true));
            t._IsUpdating = false;
            return t;
        }

        /// <summary>
        /// Kopierer objektet med samme GUID til et annet bygg
        /// </summary>
        /// <param name="parent">Foreldreobjekt som det klonede tiltaket skal puttes inn i</param>
        /// <returns>Det nye tiltaket som peker til bygget</returns>
        public Tiltak Clone(Bygning parent)
        {
            Tiltak t = new Tiltak(parent, Guid_, Situasjon_);
            t._IsUpdating = true;
            t.Beskrivelse = Beskrivelse;
            t.OrigBeregningsdato = OrigBeregningsdato;
            t.JustBeregningsdato = JustBeregningsdato;
            t.Tiltakdato = Tiltakdato;
            t.PrognoseÅr = PrognoseÅr;
            for (int i = 0; i < Tiltaksliste.Count; i++) t.Tiltaksliste.Add(Tiltaksliste[i].Clone(t));
            for (int i = 0; i < Kostnader.Count; i++) t.Kostnader.Add(Kostnader[i].Clone(t));
            t._IsUpdating = false;
            return t;
        }

        /// <summary>
        /// Only the Oppdater mode is supported, and any other mode throws. Values from other
        /// overwrite this measure only where they carry data: a non-blank description, a set date
        /// or a positive forecast year. Measure types are matched by GUID and then by type id,
        /// cost posts by GUID and then by post name; matched ones are merged, the rest are moved
        /// from other into this measure.
        /// </summary>
        public void Merge(Tiltak other, enFletting fletting, enDatabredde bredde)
        {
            int ii;
            Dictionary<string, int> havn = new Dictionary<string, int>();
            Dictionary<string, int> tnavn = new Dictionary<string, int>();
            if (fletting == enFletting.Oppdater)
            {
                _IsUpdating = true;
                if (other.Beskrivelse.Trim().Length > 0) this.Beskrivelse = other.Beskrivelse;
                if (other.OrigBeregningsdato > DateTime.MinValue) this.OrigBeregningsdato = other.OrigBeregningsdato;
                if (other.JustBeregningsdato > DateTime.MinValue) this.JustBeregningsdato = other.JustBeregningsdato;
                if (other.Tiltakdato > DateTime.MinValue) this.Tiltakdato = other.Tiltakdato;
                if (other.PrognoseÅr > 0) this.PrognoseÅr = other.PrognoseÅr;

                // Measure types. A type id present twice in this measure keeps its first entry.
                for (ii = 0; ii < Tiltaksliste.Count; ii++)
                {
                    havn.Add(CU.Bytes2Hash(Tiltaksliste[ii].guid), ii);
                    string key = Tiltaksliste[ii].type.id.ToString();
                    if (!tnavn.ContainsKey(key)) tnavn.Add(key, ii);
                }
                for (ii = 0; ii < other.Tiltaksliste.Count; ii++)
                {
                    string guidhash = CU.Bytes2Hash(other.Tiltaksliste[ii].guid);
                    string key = other.Tiltaksliste[ii].type.id.ToString();
                    if (havn.ContainsKey(guidhash))
                        Tiltaksliste[havn[guidhash]].Merge(other.Tiltaksliste[ii], fletting, bredde);
                    else if (tnavn.ContainsKey(key))
                        Tiltaksliste[tnavn[key]].Merge(other.Tiltaksliste[ii], fletting, bredde);
                    else
                    {
                        other.Tiltaksliste[ii].ClearNotify();
                        other.Tiltaksliste[ii].tiltak = this;
                        Tiltaksliste.Add(other.Tiltaksliste[ii]);
                    }
                }

                // Cost posts, matched on the trimmed upper-case post name after the GUID.
                havn.Clear();
                tnavn.Clear();
                for (ii = 0; ii < Kostnader.Count; ii++)
                {
                    havn.Add(CU.Bytes2Hash(Kostnader[ii].guid), ii);
                    string key = Kostnader[ii].kostnadspost.Trim().ToUpper();
                    if (!tnavn.ContainsKey(key)) tnavn.Add(key, ii);
                }
                for (ii = 0; ii < other.Kostnader.Count; ii++)
                {
                    string guidhash = CU.Bytes2Hash(other.Kostnader[ii].guid);
                    string key = other.Kostnader[ii].kostnadspost.Trim().ToUpper();
                    if (havn.ContainsKey(guidhash))
                        Kostnader[havn[guidhash]].Merge(other.Kostnader[ii], fletting, bredde);
                    else if (tnavn.ContainsKey(key))
                        Kostnader[tnavn[key]].Merge(other.Kostnader[ii], fletting, bredde);
                    else
                    {
                        other.Kostnader[ii].ClearNotify();
                        other.Kostnader[ii].tiltak = this;
                        Kostnader.Add(other.Kostnader[ii]);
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
            // Below Utvidet width, as for Tiltakstype and Situasjonskostnad, the table takes no
            // part.
            if (bredde < enDatabredde.Utvidet) return;

            // The three dates are stored as ISO text ("_" between date and time).
            felt.Add("id"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("bygning"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("situasjon"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("beskrivelse"); typ.Add(OleDbType.VarChar); len.Add(4000);
            felt.Add("origBeregningsdato"); typ.Add(OleDbType.VarChar); len.Add(50);
            felt.Add("justBeregningsdato"); typ.Add(OleDbType.VarChar); len.Add(50);
            felt.Add("tiltakdato"); typ.Add(OleDbType.VarChar); len.Add(50);
            felt.Add("prognosear"); typ.Add(OleDbType.Integer); len.Add(0);
        }

        /// <summary>
        /// Records this measure's GUID hash under "tiltak" and then recurses into the measure
        /// types and cost posts. A GUID already present makes Dictionary.Add throw; the exception
        /// is rethrown with the step name and index.
        /// </summary>
        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            string tname = "tiltak";
            string trinn = "";
            int i = -1;
            try
            {
                trinn = tname;
                if (!IDlst.ContainsKey(tname)) IDlst.Add(tname, new Dictionary<string, bool>());
                IDlst[tname].Add(CU.Bytes2Hash(Guid_), true);
                trinn = "tiltakstype"; i = 0;
                for (i = 0; i < Tiltaksliste.Count; i++) Tiltaksliste[i].GetAllIDs(IDlst);
                trinn = "situasjonskostnad"; i = 0;
                for (i = 0; i < Kostnader.Count; i++) Kostnader[i].GetAllIDs(IDlst);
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
            // Nothing is read below Utvidet width. This counts as success.
            if (bredde < enDatabredde.Utvidet) return true;
            StringBuilder sb = new StringBuilder(1000);
            string tname = "tiltak";
            try
            {
                List<string> felt;
                List<OleDbType> typ;
                List<int> len;
                GetFields(bredde, out felt, out typ, out len);

                sb.Append("SELECT " + tname + ".*");
                sb.Append(" FROM Tiltak WHERE ");
                sb.Append(clsDatabase.GetSqlEndClause("Tiltak.bygning", filter, byggedit, !BrukByggedit));
                DataTable tab;
                if (dbconn.GetRecordset(sb.ToString(), tname, ds, adapt, out tab))
                {
                    tables.Add(tname, tab); tabflds.Add(tname, new dlgGetDBFields(GetFields));
                    Dictionary<string, Dictionary<string, List<int>>> tabidx = new Dictionary<string, Dictionary<string, List<int>>>();
                    tabidcs.Add(tname, tabidx);
                    // Rows are indexed by id and by building number, so a building finds its
                    // measures and the children find their parent row.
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
            string tname = "tiltak";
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
                    // The new row's index is recorded before the row is added, so it equals the
                    // row's position.
                    tabidx["id"].Add(guidhash, new List<int>() { tab.Rows.Count });
                    r = tab.NewRow();
                    tab.Rows.Add(r);
                    clsDatabase.Obj2TabCol(r, "id", Guid_);
                }
                clsDatabase.Obj2TabCol(r, "bygning", Bygning_.bygningsnummer);
                // The situation in the configuration may be another object with the same name, so
                // its id is found by name.
                Situasjon s = Bygning_.konfigurasjon.FinnSituasjon(Situasjon_.navn);
                if (s == null) throw new Exception("Situasjon-navn ble ikke funnet i konfigurasjon");
                clsDatabase.Obj2TabCol(r, "situasjon", s.id);
                clsDatabase.Obj2TabCol(r, "beskrivelse", Beskrivelse);
                clsDatabase.Obj2TabCol(r, "origBeregningsdato", OrigBeregningsdato.ToISODateString("_", true, ':'));
                clsDatabase.Obj2TabCol(r, "justBeregningsdato", JustBeregningsdato.ToISODateString("_", true, ':'));
                clsDatabase.Obj2TabCol(r, "tiltakdato", Tiltakdato.ToISODateString("_", true, ':'));
                clsDatabase.Obj2TabCol(r, "prognosear", PrognoseÅr);
                for (int i = 0; i < Tiltaksliste.Count; i++)
                    if (!Tiltaksliste[i].UpdateDBTable(i, tables, tabidcs, bredde, Errors)) return false;
                for (int i = 0; i < Kostnader.Count; i++)
                    if (!Kostnader[i].UpdateDBTable(i, tables, tabidcs, bredde, Errors)) return false;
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
            string tname = "tiltak";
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

                clsDatabase.TabCol2Str(r, "beskrivelse", ref Beskrivelse); Beskrivelse = Beskrivelse.Trim();
                clsDatabase.TabCol2DT(r, "origBeregningsdato", ref OrigBeregningsdato);
                clsDatabase.TabCol2DT(r, "justBeregningsdato", ref JustBeregningsdato);
                clsDatabase.TabCol2DT(r, "tiltakdato", ref Tiltakdato);
                clsDatabase.TabCol2Int(r, "prognosear", ref PrognoseÅr);

                // Rekursivt ned i hierarkiet. The lists are appended to and addressed as [j], which
                // assumes they are empty when this method starts.
                string subname = "tiltakstype";
                if (tabidcs[subname][tname].ContainsKey(guidhash))
                {
                    for (int j = 0; j < tabidcs[subname][tname][guidhash].Count; j++)
                    {
                        r = tables[subname].Rows[tabidcs[subname][tname][guidhash][j]];
                        byte[] id = (byte[])r["id"];
                        int typid = int.MinValue;
                        clsDatabase.TabCol2Int(r, "typ", ref typid);
                        // The measure type comes from the configuration's legal measures; each
                        // Tiltakstype gets its own copy, since it takes over the type's events.
                        Parametertype ptyp = Bygning_.konfigurasjon.lovligeTiltak.FinnParameter(typid);
                        if (ptyp == null) throw new Exception("Ukjent ID-nummer for tiltakstype");
                        Tiltaksliste.Add(new Tiltakstype(this, id, ptyp.Clone()));
                    }
                }
                subname = "situasjonskostnad";
                if (tabidcs[subname][tname].ContainsKey(guidhash))
                {
                    for (int j = 0; j < tabidcs[subname][tname][guidhash].Count; j++)
                    {
                        r = tables[subname].Rows[tabidcs[subname][tname][guidhash][j]];
                        byte[] id = (byte[])r["id"];
                        Kostnader.Add(new Situasjonskostnad(this, id));
                        if (!Kostnader[j].UpdateFromTable(j, tables, tabidcs, bredde, DBverM, DBverS, Errors)) return false;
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
