using CommonUtils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;

namespace Innemodul
{
    /// <summary>
    /// Klasse for å holde et bilde, tilknyttet en bruksenhet
    /// </summary>
    public class Bilde : System.ComponentModel.INotifyPropertyChanged, IHarGUID
    {
        /// <summary>
        /// Bildetype
        /// </summary>
        private enBildeType BildeType = enBildeType.Annet;
        /// <summary>
        /// Bildedata
        /// </summary>
        private byte[] BildeData = new byte[0];
        /// <summary>
        /// Fritekstbeskrivelse av bildet
        /// </summary>
        private string Beskrivelse = "";
        /// <summary>
        /// Forstand av bildet
        /// </summary>
        private enBildeKlasse BildeKlasse;
        /// <summary>
        /// Versjon
        /// </summary>
        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 2;
        /// <summary>
        /// GUID
        /// </summary>
        private byte[] Guid_;
        /// <summary>
        /// Bruksenhet
        /// </summary>
        private string Bruksenhet = "";
        /// <summary>
        /// Event for PropertyChanged
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Konstruktør
        /// </summary>
        /// <param name="GUID"></param>
        public Bilde(byte[] GUID)
        {
            // The constructors store the GUID array as given, without copying it.
            if (GUID is null)
            {
                throw new System.ArgumentNullException("GUID", "GUID kan ikke være tom");
            }
            Guid_ = GUID;
        }
        /// <summary>
        /// Konstruktør for bilde
        /// </summary>
        /// <param name="typ">Type bilde</param>
        /// <param name="bytes">Bildedata i bytes</param>
        public Bilde(byte[] GUID, enBildeType typ, byte[] bytes)
        {
            if (bytes is null)
            {
                throw new System.ArgumentNullException("bytes", "Bilde kan ikke være tomt");
            }
            if (GUID is null)
            {
                throw new System.ArgumentNullException("GUID", "GUID kan ikke være tom");
            }
            Guid_ = GUID;
            BildeType = typ;
            BildeData = bytes;
        }
        /// <summary>
        /// Konstruktør med beskrivelse
        /// </summary>
        /// <param name="typ">Type bilde</param>
        /// <param name="bytes">Bildedata</param>
        /// <param name="besk">Beskrivelse</param>
        public Bilde(byte[] GUID, enBildeType typ, byte[] bytes, string besk)
        {
            if (bytes is null)
            {
                throw new System.ArgumentNullException("bytes", "Bilde kan ikke være tomt");
            }
            if (GUID is null)
            {
                throw new System.ArgumentNullException("GUID", "GUID kan ikke være tom");
            }
            Guid_ = GUID;
            BildeType = typ;
            BildeData = bytes;
            // A null description is stored as the empty string, so Save and Merge can always read
            // Beskrivelse.Length.
            Beskrivelse = (besk is null) ? "" : besk;
        }

        /// <summary>
        /// GUID
        /// </summary>
        public byte[] guid
        {
            get { return Guid_; }
        }
        /// <summary>
        /// Nullstill GUID til en helt ny og unik en
        /// </summary>
        public void ResetGuid()
        {
            Guid_ = Guid.NewGuid().ToByteArray();
        }
        /// <summary>
        /// Bildetype
        /// </summary>
        public enBildeType bildeType
        {
            get { return BildeType; }
            set
            {
                if (BildeType != value)
                {
                    BildeType = value;
                    NotifyPropertyChanged("bildeType");
                }
            }
        }
        /// <summary>
        /// Bildeklasse
        /// </summary>
        public enBildeKlasse bildeKlasse
        {
            get { return BildeKlasse; }
            set
            {
                // Unlike the other setters, PropertyChanged is raised here even when the value did
                // not change.
                if (BildeKlasse != value)
                {
                    BildeKlasse = value;
                }
                NotifyPropertyChanged("bildeKlasse");
            }
        }
        /// <summary>
        /// Hent bildedata
        /// </summary>
        /// <returns>Bildedata</returns>
        public byte[] getBildeData()
        {
            // A copy is returned, so callers cannot change the stored image through the array they
            // get back.
            return (byte[])BildeData.Clone();
        }

        /// <summary>
        /// Oppdater bildedata
        /// </summary>
        /// <param name="bytes">Nye bildedata</param>
        public void setBildeData(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new System.ArgumentNullException("bytes", "BildeData kan ikke være tom");
            }
            // The input is cloned, so later changes to the caller's array do not reach this
            // object.
            BildeData = (byte[])bytes.Clone();
            NotifyPropertyChanged("bildeData");
        }

        /// <summary>
        /// Fritekstbeskrivelse
        /// </summary>
        public string beskrivelse
        {
            get { return Beskrivelse; }
            set
            {
                if (Beskrivelse != value)
                {
                    // A null value is stored as the empty string, so Save can always take
                    // Beskrivelse.Length.
                    if (value is null)
                    {
                        Beskrivelse = "";
                    }
                    else
                    {
                        Beskrivelse = value;
                    }
                    NotifyPropertyChanged("beskrivelse");
                }
            }
        }

        /// <summary>
        /// Bruksenhet
        /// </summary>
        public string bruksenhet
        {
            get => Bruksenhet; 
            set 
            {
                // Like beskrivelse, a null value is stored as the empty string, so Save can always
                // take Bruksenhet.Length.
                if(Bruksenhet != value )
                {
                    Bruksenhet = value ?? "";
                    NotifyPropertyChanged("bruksenhet");
                }
            }
        }

        /// <summary>
        /// Ta bort notification
        /// </summary>
        public void ClearNotify()
        {
            // This removes every subscriber at once. After this, property changes raise no events
            // until handlers are added again.
            PropertyChanged = null;
        }
        /// <summary>
        /// Melding om endringer til event(s)
        /// </summary>
        /// <param name="name"></param>
        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Lagre til Bytes
        /// </summary>
        /// <returns>Bytes</returns>
        public byte[] Save()
        {
            // The fixed 36 bytes cover the version pair, the GUID and the other fixed-size fields.
            // Each variable field adds a 4-byte length plus its own length. The string parts are
            // sized by character count, so the buffer is only exact when each character takes one
            // byte.
            byte[] bytes = new byte[36 + (sizeof(Int32) + BildeData.Length) + (sizeof(Int32) + Beskrivelse.Length) +
                (sizeof(Int32) + Bruksenhet.Length)];
            int bytind = 0;
            // The write order here is the file format and must match Load step by step. New fields
            // go at the end, with a higher VERSIONSUB, so older data still reads.
            CU.PutBytesInt(bytes, ref bytind, VERSIONMAIN);
            CU.PutBytesInt(bytes, ref bytind, VERSIONSUB);
            CU.PutBytesHash(bytes, ref bytind, Guid_);
            CU.PutBytesInt(bytes, ref bytind, (int)BildeType);
            CU.PutBytesInt(bytes, ref bytind, (int)BildeKlasse);
            // The image is written as a list with one element, so Load reads it back with
            // GetBytesLstBytes and takes element 0.
            CU.PutBytesLstBytes(bytes, ref bytind, new List<byte[]> { BildeData });
            CU.PutBytesString(bytes, ref bytind, Beskrivelse);
            CU.PutBytesString(bytes, ref bytind, Bruksenhet);
            return bytes;
        }


        /// <summary>
        /// Last Bilde fra Bytes
        /// </summary>
        /// <param name="bytes">Data med informasjon</param>
        /// <param name="NewGUID">Gi bildet en ny GUID</param>
        /// <returns>Bilde</returns>
        static public Bilde Load(byte[] bytes, bool NewGUID)
        {
            Bilde b;
            int bytind = 0;
            int ver;
            int verSub;
            if (bytes == null)
            {
                return null;
            }
            //Hent version
            ver = CU.GetBytesInt(bytes, ref bytind);
            verSub = CU.GetBytesInt(bytes, ref bytind);
            //Hent bytes
            byte[] GUID;
            List<byte[]> bar;
            GUID = CU.GetBytesHash(bytes, ref bytind);
            // The stored GUID is always read, even when it is then thrown away, so that the read
            // position moves on to the next field.
            if (NewGUID)
            {
                GUID = System.Guid.NewGuid().ToByteArray();
            }
            // Enum.ToObject accepts any integer, so a value with no matching member still comes
            // back as an enBildeType.
            enBildeType typ = (enBildeType)Enum.ToObject(typeof(enBildeType), CU.GetBytesInt(bytes, ref bytind));
            enBildeKlasse typK = enBildeKlasse.Ukjent;
            // Bildeklasse exists from version 1.1 on. For 1.0 data it stays Ukjent and no bytes
            // are consumed. For example, ver 1 with verSub 0 skips this read.
            if (ver > 1 || verSub > 0)
            {
                typK = (enBildeKlasse)Enum.ToObject(typeof(enBildeKlasse), CU.GetBytesInt(bytes, ref bytind));
            }

            CU.GetBytesLstBytes(bytes, ref bytind, out bar);
            // An entry with no image data gives null rather than a Bilde. The remaining fields are
            // then left unread.
            if (bar[0] == null || bar[0].Length == 0)
            {
                return null;
            }

            // This constructor keeps the array it is given, so the new object holds the array read
            // from the byte data.
            b = new Bilde(GUID, typ, bar[0]);
            b.BildeKlasse = typK;
            b.Beskrivelse = CU.GetBytesString(bytes, ref bytind);
            // Bruksenhet exists from version 1.2 on. Older data leaves it as the empty string.
            if (ver > 1 || verSub > 1)
            {
                b.Bruksenhet = CU.GetBytesString(bytes, ref bytind);
            }
            return b;
        }

        /// <summary>
        /// Ny instans av Bilde med samme data som dette
        /// </summary>
        /// <returns>Bilde</returns>
        public Bilde CopyNew()
        {
            // This gives a fresh GUID and its own copy of the image data, so the copy and this
            // object never share an identity or a buffer.
            Bilde b = new Bilde(Guid.NewGuid().ToByteArray(), BildeType, (byte[])BildeData.Clone(), Beskrivelse);
            b.BildeKlasse = BildeKlasse;
            b.Bruksenhet = Bruksenhet;
            return b;
        }
        /// <summary>
        /// Kopier til ny instans av Bilde med samme data som dette
        /// Bruker eksisterende Guid
        /// </summary>
        /// <returns>Bilde</returns>
        public Bilde Clone()
        {
            // This keeps the same GUID, so GetAllIDs will reject having both this object and its
            // clone in the same tree.
            Bilde b = new Bilde(Guid_, BildeType, (byte[])BildeData.Clone(), Beskrivelse);
            b.BildeKlasse = BildeKlasse;
            b.Bruksenhet = Bruksenhet;
            return b;
        }

        /// <summary>
        /// Slå sammen data fra et annet objekt med dette
        /// </summary>
        /// <param name="other">andre objektet</param>
        /// <param name="fletting">fletting</param>
        /// <param name="bredde">Databredde</param>
        public void Merge(Bilde other, enFletting fletting, enDatabredde bredde)
        {
            if (fletting == enFletting.Oppdater)
            {
                // Only a source that has image data replaces this object's fields. A source with
                // empty data leaves this object unchanged. No PropertyChanged events are raised,
                // and afterwards both objects refer to the same image array.
                if (other.BildeData.Length != 0)
                {
                    Beskrivelse = other.Beskrivelse;
                    BildeType = other.BildeType;
                    BildeKlasse = other.BildeKlasse;
                    BildeData = other.BildeData;
                    Bruksenhet = other.Bruksenhet;
                }
            }
            else
            {
                // Every merge mode other than Oppdater is rejected, and the object is left
                // unchanged.
                throw new Exception("Flettemetode '" + clsInMod.enFletting2Str(fletting) + "' er ikke implementert");
            }
        }
        /// <summary>
        /// Bildeklasse liste
        /// </summary>
        public static List<BildeklasseStruct> bildeklasseliste = new List<BildeklasseStruct>
        {
            new BildeklasseStruct(enBildeKlasse.Foto,"Fotografi"),
            new BildeklasseStruct(enBildeKlasse.Kart,"Kart"),
            new BildeklasseStruct(enBildeKlasse.Tegning,"Tegning / skisse"),
            new BildeklasseStruct(enBildeKlasse.UtendørsSituasjon,"Utendørs situasjon"),
            new BildeklasseStruct(enBildeKlasse.Uteplass,"Uteplass"),
            new BildeklasseStruct(enBildeKlasse.UtendørsSkjerming,"Utendørs skjerming"),
            new BildeklasseStruct(enBildeKlasse.Annet,"Annet"),
            new BildeklasseStruct(enBildeKlasse.Ukjent,"Ukjent")
        };

        //Returner liste over alle felt
        /// <summary>
        /// Hent feltinformasjon
        /// </summary>
        /// <param name="bredde">Tabellbredde i DB</param>
        /// <param name="felt">Returnerer liste med feltnavn</param>
        /// <param name="typ">Returnerer feltypeliste</param>
        /// <param name="len">Returnerer feltlengdeliste</param>
        public static void GetFields(enDatabredde bredde, out List<string> felt,
            out List<OleDbType> typ, out List<int> len)
        {
            felt = new List<string>();
            typ = new List<OleDbType>();
            len = new List<int>();
            // Narrower table widths have no picture columns, so the lists stay empty.
            if (bredde < enDatabredde.Bred)
            {
                return;
            }

            // id and bygningselement are 16-byte binary columns that hold GUID bytes, while
            // bygning holds the building number as an integer.
            felt.Add("id");
            typ.Add(OleDbType.Binary);
            len.Add(16);

            felt.Add("bildetype");
            typ.Add(OleDbType.Decimal);
            len.Add(2);

            felt.Add("bildeklasse");
            typ.Add(OleDbType.Decimal);
            len.Add(2);

            felt.Add("bildedata");
            typ.Add(OleDbType.LongVarBinary);
            len.Add(0);

            felt.Add("beskrivelse");
            typ.Add(OleDbType.VarChar);
            len.Add(4000);

            felt.Add("bygning");
            typ.Add(OleDbType.Integer);
            len.Add(0);

            felt.Add("bygningselement");
            typ.Add(OleDbType.Binary);
            len.Add(16);

            felt.Add("bruksenhet");
            typ.Add(OleDbType.VarChar);
            len.Add(50);
        }

        //Henter alle IDs som skal returneres til Server
        /// <summary>
        /// Hent alle IDs for denne instans av objektet til IDlst
        /// </summary>
        /// <param name="IDlst">Liste med hittil funnede IDs</param>
        public void GetAllIDs(System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, bool>> IDlst)
        {
            const string TABNAVN = "bilde";
            // The bilde entry is created the first time any Bilde reports its ID.
            if (!IDlst.ContainsKey(TABNAVN))
            {
                IDlst.Add(TABNAVN, new Dictionary<string, bool>());
            }
            try
            {
                // Dictionary.Add throws on a duplicate key. That is turned into a message naming
                // the GUID that appears twice.
                IDlst[TABNAVN].Add(CU.Bytes2Hash(Guid_), true);
            }
            catch
            {
                throw new System.InvalidOperationException("Det er flere instanser av Bilde med GUID '" + CU.Bytes2Hash(Guid_) + "'");
            }
        }

        /// <summary>
        /// Sett sammen QueryString for SQL SELECT for å hente tabellinformasjon fra databasen
        /// </summary>
        /// <param name="dbconn">Database objekt</param>
        /// <param name="bredde">Databasebredde som skal hentes</param>
        /// <param name="filter">Filter som tas med i SQL query</param>
        /// <param name="BrukByggedit">Benytt Byggedit for å filtrere?</param>
        /// <param name="byggedit">String for informasjon om Byggedit objektet</param>
        /// <param name="tables">Dictionary med tabeller</param>
        /// <param name="tabflds">Dictionary med dlgGetDBFields funksjoner for å hente felt for gitt tabellbredde</param>
        /// <param name="tabidcs">Indeksering av primærnøkkel som string(hexstring)</param>
        /// <param name="ds">Dataset som benyttes for denne databasen</param>
        /// <param name="adapt">Adapter som benyttes for denne databasen</param>
        /// <param name="Errors">Eventuelle databasefeil som oppstår listes med feilmelding</param>
        /// <returns>True hvis OK</returns>
        public static bool GetTable(clsDataIO dbconn, enDatabredde bredde, string filter, bool BrukByggedit, string byggedit,
            Dictionary<string, DataTable> tables, Dictionary<string, dlgGetDBFields> tabflds,
            Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
            DataSet ds, IDbDataAdapter adapt, ConcurrentQueue<typError> Errors)
        {
            // Narrower widths fetch no picture table and count as success, so callers carry on
            // without a bilde table.
            if (bredde < enDatabredde.Bred)
            {
                return true;
            }
            StringBuilder sb = new StringBuilder(1000);
            const string STRREF = "bilde";
            try
            {
                string strsql;
                DataTable dt;
                //Få nødvendige felt - alle felt med samme bredde / type
                GetFields(bredde, out List<string> felt, out List<OleDbType> typ, out List<int> len);
                sb.Append("SELECT " + STRREF + ".*");
                // strsql keeps only "SELECT bilde.*" so the second query can reuse the same column
                // list.
                strsql = sb.ToString();
                sb.Append(" FROM Bilde WHERE ");
                sb.Append(clsDatabase.GetSqlEndClause("Bilde.bygning", filter, byggedit, !BrukByggedit));
                if (!dbconn.GetRecordset(sb.ToString(), STRREF, ds, adapt, out dt))
                {
                    dbconn.GetErrors(Errors);
                    return false;
                }
                // Koble til data som kun er tilknyttet via element
                sb = new StringBuilder(1000);
                sb.Append(strsql);
                sb.Append(" FROM Bilde WHERE ");
                sb.Append("EXISTS (SELECT NULl FROM Bygningselement WHERE Bilde.bygningselement = Bygningselement.id AND ");
                sb.Append(clsDatabase.GetSqlEndClause("Bygningselement.bygning", filter, byggedit, !BrukByggedit));
                sb.Append(")");
                if (!dbconn.AddRecordset(sb.ToString(), STRREF, ds, adapt))
                {
                    dbconn.GetErrors(Errors);
                    return false;
                }

                //Legg data til dictionary med nøkkel = tabellnavn
                tables.Add(STRREF, dt);
                tabflds.Add(STRREF, GetFields);
                Dictionary<string, Dictionary<string, List<int>>> idcs = new Dictionary<string, Dictionary<string, List<int>>>();
                tabidcs.Add(STRREF, idcs);
                // Indexes are built for id and the two link columns, so rows can be found by GUID
                // hex string without scanning.
                clsDatabase.GetGuidIDX(dt, idcs, new List<string> { "id", "bygning", "bygningselement" });
                return true;
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, ex, "Feil ved fylling av tabell '" + STRREF + "'", STRREF);
                }
                return false;
            }
        }


        /// <summary>
        /// Oppdater tabell med data fra dette objektet til tables
        /// </summary>
        /// <param name="par1">Bygning tilknyttet tabellen, Tilknytningsverdi, hvis ikke null</param>
        /// <param name="par2">Bygningselement, tilknytningsverdi, hvis ikke null</param>
        /// <param name="idx">Indeks i materialeliste som objektet har - forbedrer ytelse, benytt -1 for å ikke benytte</param>
        /// <param name="tables">Tabell som objektene i lstObj oppdateres til</param>
        /// <param name="tabidcs">Indeksering av ID i tables som string(hexstring)</param>
        public bool UpdateDBTable(Bygning par1, Bygningselement par2, int idx, Dictionary<string, DataTable> tables,
            Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde, ConcurrentQueue<typError> Errors)
        {
            DataTable dt;
            DataRow dr;
            Dictionary<string, Dictionary<string, List<int>>> idcs;
            const string STRREF = "bilde";
            string tid = "";
            try
            {
                //Hvis tabell ikke eksisterer - REturner OK
                if (!tables.ContainsKey(STRREF))
                {
                    return true;
                }
                dt = tables[STRREF];
                idcs = tabidcs[STRREF];
                tid = CU.Bytes2Hash(Guid_);
                //Hent datarow med benyttelse av indeks
                if (idcs["id"].ContainsKey(tid))
                {
                    dr = dt.Rows[(idcs["id"][tid])[0]];
                }
                else
                {
                    //Finner ikke Guid - legg til ny rad og legg til indeks
                    idcs["id"].Add(tid, new List<int>() { dt.Rows.Count });
                    dr = dt.NewRow();
                    dt.Rows.Add(dr);
                    clsDatabase.Obj2TabCol(dr, "id", Guid_);
                }
                clsDatabase.Obj2TabCol(dr, "beskrivelse", Beskrivelse);
                clsDatabase.Obj2TabCol(dr, "bildedata", BildeData);
                clsDatabase.Obj2TabCol(dr, "bildetype", (int)BildeType);
                clsDatabase.Obj2TabCol(dr, "bildeklasse", (int)BildeKlasse);
                // The bruksenhet column is written only when there is a building. Without one,
                // both columns become DB null.
                if (!(par1 is null))
                {
                    clsDatabase.Obj2TabCol(dr, "bygning", par1.bygningsnummer);
                    clsDatabase.Obj2TabCol(dr, "bruksenhet", Bruksenhet);
                }
                else
                {
                    clsDatabase.Obj2TabCol(dr, "bygning", DBNull.Value);
                    clsDatabase.Obj2TabCol(dr, "bruksenhet", DBNull.Value);
                }
                // A missing element writes DB null, so a picture moved off an element loses its
                // old link.
                if (!(par2 is null))
                {
                    clsDatabase.Obj2TabCol(dr, "bygningselement", par2.guid);
                }
                else
                {
                    clsDatabase.Obj2TabCol(dr, "bygningselement", DBNull.Value);
                }
                return true;
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    // idx is used only in this message. It does not affect which row is chosen.
                    CU.SetError(Errors, ex, "Feil ved oppdatering av " + STRREF.ToLower() + " # " + idx.ToString() + " [" + tid + "] i tabell", STRREF);
                }
                return false;
            }
        }


        /// <summary>
        /// Oppdater dette objektet med data fra tables-tabell
        /// </summary>
        /// <param name="idx">Indeks i materialeliste som objektet har i tables</param>
        /// <param name="tables">Dictionary med tabell som benyttes til oppdatering av objektet</param>
        /// <param name="tabidcs">Indeksering av datakolonne i tables som string(hexstring), Dictionary,
        /// key er tabellnavn, Dictionary: key er guid som string(hexstring)</param>
        /// <param name="bredde">Max tilnærmet db bredde som er hentet</param>
        /// <param name="DBverM">DB-versjon som databasen er i</param>
        /// <param name="DBverS">DB-sub-versjon som databasen er i</param>
        /// <param name="Errors">Eventuelle databasefeil som oppstår listes med feilmelding</param>
        /// <returns>True hvis OK</returns>
        public bool UpdateFromTable(int idx, Dictionary<string, DataTable> tables,
            Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde,
            int DBverM, int DBverS, ConcurrentQueue<typError> Errors)
        {
            DataTable dt;
            DataRow dr;
            int iVal;
            Dictionary<string, Dictionary<string, List<int>>> idcs;
            const string STRREF = "bilde";
            string tid = "";
            try
            {
                //Hvis tabell ikke eksisterer - Returner OK
                if (!tables.ContainsKey(STRREF))
                {
                    return true;
                }
                dt = tables[STRREF];
                idcs = tabidcs[STRREF];
                tid = CU.Bytes2Hash(Guid_);
                //Hent datarow med benyttelse av indeks
                if (idcs["id"].ContainsKey(tid))
                {
                    dr = dt.Rows[(idcs["id"][tid])[0]];
                }
                else
                {
                    // A picture that has no row in the loaded table is reported as an error, not
                    // created.
                    throw new Exception("Finner ikke data for " + STRREF + " med id " + tid);
                }
                clsDatabase.TabCol2Str(dr, "beskrivelse", ref Beskrivelse);
                Beskrivelse = Beskrivelse.Trim();
                // A DB null image column leaves an empty array, not null, so Save and Merge still
                // work.
                if (dr["bildedata"] != DBNull.Value)
                {
                    byte[] bytes = (byte[])dr["bildedata"];
                    setBildeData(bytes);
                }
                else
                {
                    BildeData = new byte[0];
                }
                clsDatabase.TabCol2Enm(dr, "bildetype", out iVal);
                BildeType = (enBildeType)Enum.ToObject(typeof(enBildeType), iVal);
                clsDatabase.TabCol2Enm(dr, "bildeklasse", out iVal);
                BildeKlasse = (enBildeKlasse)Enum.ToObject(typeof(enBildeKlasse), iVal);
                // The bruksenhet column only exists from database version 1.4 on. For older
                // databases the current value is kept and only trimmed.
                if (DBverM > 1 || DBverS > 3)
                {
                    clsDatabase.TabCol2Str(dr, "bruksenhet", ref Bruksenhet);
                }
                Bruksenhet = Bruksenhet.Trim();
                return true;
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, ex, "Feil ved oppdatering av " + STRREF.ToLower() + " med id " + tid, STRREF);
                }
                return false;
            }
        }
    }
}
