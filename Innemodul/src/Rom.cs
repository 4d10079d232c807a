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
    /// Rom i en bruksenhet. Rommet har sine akustiske data (volum og etterklangstid) og én
    /// romsituasjon per situasjon med innestøy fra hver kilde.
    /// </summary>
    public class Rom : INotifyPropertyChanged, IHarGUID
    {
        #region Egenskaper

        /// <summary>
        /// The format version written by Save. Load reads these two numbers first. Raise
        /// VERSIONSUB, and add a matching gate in Load, whenever the byte layout changes.
        /// </summary>
        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 0;
        /// <summary>
        /// Hvilken bruksenhet rommet hører til
        /// </summary>
        Bruksenhet Bruksenhet_ = null;
        /// <summary>
        /// Rappar, i bruk under rapportering
        /// </summary>
        System.Collections.Hashtable Rappar = null;
        /// <summary>
        /// Globalt unikt ID som identifiserer objektet
        /// </summary>
        byte[] Guid_ = null;
        /// <summary>
        /// Navn på rommet, unikt innen bruksenheten
        /// </summary>
        string Navn = "";
        /// <summary>
        /// Beskrivelse av rommet
        /// </summary>
        string Beskrivelse = "";
        /// <summary>
        /// Etterklangstid i sekunder
        /// </summary>
        double Etterklangstid = 0d;
        /// <summary>
        /// Romvolum i kubikkmeter
        /// </summary>
        double Volum = 0d;
        /// <summary>
        /// Rommets situasjoner med tilhørende innestøy
        /// </summary>
        SBindingList<Romsituasjon> Romsituasjoner = new SBindingList<Romsituasjon>();
        /// <summary>
        /// Next ref id HentNyLydvegRefID may hand out. It is not stored; after a load it is raised
        /// past the loaded paths' ids when the next id is asked for.
        /// </summary>
        int NesteLydvegRefID = 1;
        /// <summary>
        /// While true, NotifyPropertyChanged does nothing. Load, Clone, Merge and UpdateFromTable
        /// set it around bulk assignments.
        /// </summary>
        bool _IsUpdating = false;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region construct

        /// <summary>
        /// Unit and GUID are required. NotifyPropertyChanged reads bruksenhet.bygning._isUpdating,
        /// so a room without a unit would fail on its first change. A null name is stored as "".
        /// </summary>
        public Rom(Bruksenhet bruk, byte[] GUID, string navn)
        {
            if (bruk == null) throw new ArgumentNullException("bruk", "Bruksenhet kan ikke være tom");
            if (GUID == null) throw new ArgumentNullException("GUID", "GUID kan ikke være tom");

            Bruksenhet_ = bruk;
            Guid_ = GUID;
            Navn = navn ?? "";
            Romsituasjoner.ListChanged += Romsituasjoner_ListChanged;
        }

        #endregion

        #region Hierarkisk egenskaper

        /// <summary>
        /// Hvilken bruksenhet rommet hører til.
        /// </summary>
        public Bruksenhet bruksenhet
        {
            get { return Bruksenhet_; }
            set
            {
                if (Bruksenhet_ != value)
                {
                    if (value == null) throw new ArgumentNullException("bruksenhet", "Bruksenhet kan ikke være tom");
                    Bruksenhet_ = value;
                    NotifyPropertyChanged("bruksenhet");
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
        /// Navn på rommet. Null lagres som "".
        /// </summary>
        public string navn
        {
            get { return Navn; }
            set
            {
                if (Navn != value)
                {
                    if (value == null)
                        Navn = "";
                    else
                        Navn = value;
                    NotifyPropertyChanged("navn");
                }
            }
        }

        /// <summary>
        /// Beskrivelse av rommet. Null lagres som "".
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
        /// Etterklangstid i sekunder. StøyInne.DoInCalc krever en positiv verdi.
        /// </summary>
        public double etterklangstid { get { return Etterklangstid; } set { if (Etterklangstid != value) { Etterklangstid = value; NotifyPropertyChanged("etterklangstid"); } } }
        /// <summary>
        /// Romvolum i kubikkmeter. StøyInne.DoInCalc krever en positiv verdi.
        /// </summary>
        public double volum { get { return Volum; } set { if (Volum != value) { Volum = value; NotifyPropertyChanged("volum"); } } }

        /// <summary>
        /// Rommets situasjoner
        /// </summary>
        public SBindingList<Romsituasjon> romsituasjoner { get { return Romsituasjoner; } }
        private void Romsituasjoner_ListChanged(object sender, ListChangedEventArgs e) { NotifyPropertyChanged("romsituasjoner"); }

        #endregion

        #region Funksjoner

        /// <summary>
        /// Drops every subscriber. Bruksenhet.Merge calls this on rooms moved from another unit.
        /// </summary>
        public void ClearNotify() { PropertyChanged = null; }
        private void NotifyPropertyChanged(string name)
        {
            // Changes are silent while this room or its building is in bulk update.
            if (_IsUpdating || Bruksenhet_.bygning._isUpdating) return;
            // The indoor levels depend on volume and reverberation time, so a change in either
            // recalculates every room situation.
            if ((name == "volum") || (name == "etterklangstid"))
                foreach (Romsituasjon rs in Romsituasjoner)
                    rs.DoInCalc(clsInMod.UseReducedSpectrum);
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Romsituasjonen for en situasjon (samme objekt), eller null hvis rommet ikke har den.
        /// </summary>
        public Romsituasjon GetRomSit(Situasjon sit)
        {
            foreach (Romsituasjon rs in Romsituasjoner)
            {
                if (rs.situasjon == sit) return rs;
            }
            return null;
        }

        /// <summary>
        /// Gir en ny referanse-id for en lydveg i rommet: ett mer enn den største id-en som er i
        /// bruk i rommets lydveger, og aldri en id som allerede er delt ut. For example, paths with
        /// ids 1, 2 and 5 give 6, and the next call gives 7 even if no path took 6.
        /// </summary>
        public int HentNyLydvegRefID()
        {
            int maks = 0;
            foreach (Romsituasjon rs in Romsituasjoner)
                foreach (StøyInne si in rs.innestøy)
                    foreach (Lydveg lv in si.lydveger)
                        if (lv.refID > maks) maks = lv.refID;
            int id = Math.Max(NesteLydvegRefID, maks + 1);
            NesteLydvegRefID = id + 1;
            return id;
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
                sti = sti + "; Rom '" + Navn + "' [" + CU.Bytes2Hash(Guid_) + "]";
                // The room must be this exact instance in its unit's list.
                int indRom = -1;
                SBindingList<Rom> romliste = Bruksenhet_.rom;
                for (int ii = 0; ii < romliste.Count; ii++)
                {
                    if (romliste[ii] == this)
                    {
                        indRom = ii;
                        break;
                    }
                }
                if (indRom == -1) errors.Add(sti + ": Finnes ikke i tilhørende bruksenhet");
                // A situation may occur only once in a room; each pair gives two messages, one per
                // room situation.
                foreach (Romsituasjon rs1 in Romsituasjoner)
                {
                    foreach (Romsituasjon rs2 in Romsituasjoner)
                    {
                        if (rs2 == rs1) continue;
                        if (rs2.situasjon == rs1.situasjon)
                            errors.Add(sti + ": Situasjon '" + rs1.situasjon.navn + "' er gjentatt");
                    }
                }
                foreach (Romsituasjon rs in Romsituasjoner) errors.AddRange(rs.Validate(sti, ignoreMissingFP));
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
        /// Lagrer objektet til en byteverdi. Denne kan igjen leses inn med statisk metode Load.
        /// </summary>
        /// <param name="ignoreMissingFP">Ikke fortapse validering om fasadepunkt mangler</param>
        /// <returns>Objektet lagret til en byteverdi.</returns>
        public byte[] Save(bool ignoreMissingFP)
        {
            if (!IsValid(ignoreMissingFP))
                throw new InvalidOperationException("Rom kan ikke lagres i den nåværende tilstanden");
            List<byte[]> sitbytes = new List<byte[]>();
            byte[] b;
            // Fixed part: two version ints and the 16-byte GUID. The value block has no ints, two
            // doubles and two strings, each array with its 4-byte count.
            int len = 4 + 4 + 16 +
                      4 + (4 + 8 * 2) +
                      (4 + (4 + Navn.Length) + (4 + Beskrivelse.Length));
            // Count prefix for the room situations, then a length prefix and the bytes per item.
            len += 4;
            for (int ii = 0; ii < Romsituasjoner.Count; ii++)
            {
                b = Romsituasjoner[ii].Save(ignoreMissingFP);
                sitbytes.Add(b);
                len += 4 + b.Length;
            }
            byte[] bytes = new byte[len];
            int pos = 0;
            CU.PutBytesInt(bytes, ref pos, VERSIONMAIN);
            CU.PutBytesInt(bytes, ref pos, VERSIONSUB);
            CU.PutBytesHash(bytes, ref pos, Guid_);
            CU.PutBytesValues(bytes, ref pos,
                new int[] { },
                new double[] { Etterklangstid, Volum },
                new string[] { Navn, Beskrivelse });
            CU.PutBytesLstBytes(bytes, ref pos, sitbytes);
            return bytes;
        }

        /// <summary>
        /// Leser inn byteverdier som et Rom-objekt.
        /// </summary>
        /// <param name="parent">Hvilken bruksenhet dette rommet tilhører</param>
        /// <param name="bytes">Byteverdiene brukt til å lese inn objektet</param>
        /// <param name="NewGUID">Om objektet skal bruke en nyopprettet GUID eller den som var lagret</param>
        /// <returns>Et nytt objekt med de leste verdiene</returns>
        public static Rom Load(Bruksenhet parent, byte[] bytes, bool NewGUID)
        {
            Rom r;
            int pos = 0;
            Int32 Versjonnummer = CU.GetBytesInt(bytes, ref pos);
            Int32 Subversjon = CU.GetBytesInt(bytes, ref pos);
            byte[] g = CU.GetBytesHash(bytes, ref pos);
            // The stored GUID is read even when a new one replaces it, so pos moves past it.
            if (NewGUID) g = Guid.NewGuid().ToByteArray();
            CU.GetBytesValues(bytes, ref pos, out int[] valInts, out double[] valDbls, out string[] valStrs);
            r = new Rom(parent, g, valStrs[0]);
            r._IsUpdating = true;
            r.Etterklangstid = valDbls[0];
            r.Volum = valDbls[1];
            r.Beskrivelse = valStrs[1];
            List<byte[]> bytLst;
            CU.GetBytesLstBytes(bytes, ref pos, out bytLst);
            // Room situations are loaded with this new room as parent, so their back references
            // point here.
            for (int i = 0; i < bytLst.Count; i++) r.Romsituasjoner.Add(Romsituasjon.Load(r, bytLst[i], NewGUID));
            r._IsUpdating = false;
            return r;
        }

        /// <summary>
        /// Kopierer objektet med samme GUID til en annen bruksenhet
        /// </summary>
        /// <param name="parent">Foreldreobjekt som det klonede rommet skal puttes inn i</param>
        /// <returns>Det nye rommet som peker til bruksenheten</returns>
        public Rom Clone(Bruksenhet parent)
        {
            Rom r = new Rom(parent, Guid_, Navn);
            r._IsUpdating = true;
            r.Beskrivelse = Beskrivelse;
            r.Etterklangstid = Etterklangstid;
            r.Volum = Volum;
            r.NesteLydvegRefID = NesteLydvegRefID;
            for (int i = 0; i < Romsituasjoner.Count; i++) r.Romsituasjoner.Add(Romsituasjoner[i].Clone(r));
            r._IsUpdating = false;
            return r;
        }

        /// <summary>
        /// Only the Oppdater mode is supported, and any other mode throws. Values from other
        /// overwrite this room only where they carry data: a positive volume or reverberation
        /// time, or a non-blank description. Room situations are matched by GUID and then by
        /// situation name; matched ones are merged, the rest are moved from other into this room.
        /// </summary>
        public void Merge(Rom other, enFletting fletting, enDatabredde bredde)
        {
            int ii;
            string guidhash, navn;
            Dictionary<string, int> havn = new Dictionary<string, int>();
            Dictionary<string, int> snavn = new Dictionary<string, int>();
            if (fletting == enFletting.Oppdater)
            {
                _IsUpdating = true;
                if (other.Etterklangstid > 0) this.Etterklangstid = other.Etterklangstid;
                if (other.Volum > 0) this.Volum = other.Volum;
                if (other.Beskrivelse.Trim().Length > 0) this.Beskrivelse = other.Beskrivelse;
                // Indexes this room's situations by GUID hash and by trimmed upper-case situation
                // name. Two with the same hash or situation make Dictionary.Add throw.
                for (ii = 0; ii < Romsituasjoner.Count; ii++)
                {
                    havn.Add(CU.Bytes2Hash(Romsituasjoner[ii].guid), ii);
                    snavn.Add(Romsituasjoner[ii].situasjon.navn.Trim().ToUpper(), ii);
                }
                for (ii = 0; ii < other.Romsituasjoner.Count; ii++)
                {
                    guidhash = CU.Bytes2Hash(other.Romsituasjoner[ii].guid);
                    navn = other.Romsituasjoner[ii].situasjon.navn.Trim().ToUpper();
                    if (havn.ContainsKey(guidhash))
                        Romsituasjoner[havn[guidhash]].Merge(other.Romsituasjoner[ii], fletting, bredde);
                    else if (snavn.ContainsKey(navn))
                        Romsituasjoner[snavn[navn]].Merge(other.Romsituasjoner[ii], fletting, bredde);
                    else
                    {
                        // Ny romsituasjon. It is moved, not copied, and still remains in other's
                        // list.
                        other.Romsituasjoner[ii].ClearNotify();
                        other.Romsituasjoner[ii].rom = this;
                        Romsituasjoner.Add(other.Romsituasjoner[ii]);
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
            // Below Medium width, as for Bruksenhet, the table takes no part.
            if (bredde < enDatabredde.Medium) return;

            felt.Add("id"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("navn"); typ.Add(OleDbType.VarChar); len.Add(50);
            felt.Add("bruksenhet"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("beskrivelse"); typ.Add(OleDbType.VarChar); len.Add(4000);
            felt.Add("etterklangstid"); typ.Add(OleDbType.Double); len.Add(0);
            felt.Add("volum"); typ.Add(OleDbType.Double); len.Add(0);
        }

        /// <summary>
        /// Records this room's GUID hash under "rom" and then recurses into the room situations. A
        /// GUID already present makes Dictionary.Add throw; the exception is rethrown with the
        /// step name and index.
        /// </summary>
        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            string tname = "rom";
            string trinn = "";
            int i = -1;
            try
            {
                trinn = tname;
                if (!IDlst.ContainsKey(tname)) IDlst.Add(tname, new Dictionary<string, bool>());
                IDlst[tname].Add(CU.Bytes2Hash(Guid_), true);
                trinn = "romsituasjon"; i = 0;
                for (i = 0; i < Romsituasjoner.Count; i++) Romsituasjoner[i].GetAllIDs(IDlst);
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
            string tname = "rom";
            try
            {
                List<string> felt;
                List<OleDbType> typ;
                List<int> len;
                GetFields(bredde, out felt, out typ, out len);

                sb.Append("SELECT " + tname + ".*");
                // Rooms reach a building through their unit.
                sb.Append(" FROM Rom WHERE EXISTS (SELECT NULL FROM Bruksenhet WHERE Rom.bruksenhet = Bruksenhet.id AND ");
                sb.Append(clsDatabase.GetSqlEndClause("Bruksenhet.bygning", filter, byggedit, !BrukByggedit));
                sb.Append(")");
                DataTable tab;
                if (dbconn.GetRecordset(sb.ToString(), tname, ds, adapt, out tab))
                {
                    tables.Add(tname, tab); tabflds.Add(tname, new dlgGetDBFields(GetFields));
                    Dictionary<string, Dictionary<string, List<int>>> tabidx = new Dictionary<string, Dictionary<string, List<int>>>();
                    tabidcs.Add(tname, tabidx);
                    // Bruksenhet.UpdateFromTable finds a unit's rooms through the "bruksenhet"
                    // index.
                    clsDatabase.GetGuidIDX(tab, tabidx, new List<string>() { "id", "bruksenhet" });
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
            string tname = "rom";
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
                clsDatabase.Obj2TabCol(r, "navn", Navn);
                clsDatabase.Obj2TabCol(r, "bruksenhet", Bruksenhet_.guid);
                clsDatabase.Obj2TabCol(r, "beskrivelse", Beskrivelse);
                clsDatabase.Obj2TabCol(r, "etterklangstid", Etterklangstid);
                clsDatabase.Obj2TabCol(r, "volum", Volum);
                for (int i = 0; i < Romsituasjoner.Count; i++)
                    if (!Romsituasjoner[i].UpdateDBTable(i, tables, tabidcs, bredde, Errors)) return false;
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
            string tname = "rom";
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

                clsDatabase.TabCol2Str(r, "navn", ref Navn); Navn = Navn.Trim();
                clsDatabase.TabCol2Str(r, "beskrivelse", ref Beskrivelse); Beskrivelse = Beskrivelse.Trim();
                clsDatabase.TabCol2Dbl(r, "etterklangstid", ref Etterklangstid);
                clsDatabase.TabCol2Dbl(r, "volum", ref Volum);

                // Rekursivt ned i hierarkiet. Room situations are appended and addressed as [j],
                // which assumes the list is empty when this method starts.
                string subname = "romsituasjon";
                if (tabidcs[subname][tname].ContainsKey(guidhash))
                {
                    for (int j = 0; j < tabidcs[subname][tname][guidhash].Count; j++)
                    {
                        r = tables[subname].Rows[tabidcs[subname][tname][guidhash][j]];
                        byte[] id = (byte[])r["id"];
                        int sitid = int.MinValue;
                        clsDatabase.TabCol2Int(r, "situasjon", ref sitid);
                        Situasjon sit = Bruksenhet_.bygning.konfigurasjon.FinnSituasjon(sitid);
                        if (sit == null) throw new Exception("Ukjent ID-nummer for situasjon");
                        Romsituasjoner.Add(new Romsituasjon(this, id, sit));
                        if (!Romsituasjoner[j].UpdateFromTable(j, tables, tabidcs, bredde, DBverM, DBverS, Errors)) return false;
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
