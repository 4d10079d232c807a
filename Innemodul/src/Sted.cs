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
    /// Structure that reflects the status of a coordinate that 
    /// is experienced through an interval. Normally this would 
    /// be about 1m horisontally and a few cm vertically, but may 
    /// also be bigger if roads have been raised in time, for instance.
    /// </summary>
    public class Sted : INotifyPropertyChanged, IHarGUID
    {
        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 1;

        private byte[] Guid_;
        private string Beskrivelse = "", Etasje = "", Skissereferanse = "",
            KldRef = "", KldNavn = "", KldIdent = "";
        public long _ByggNr;
        private double PosisjonE, PosisjonN, H, KldRefPos;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Creates a new location
        /// </summary>
        /// <param name="GUID">Guid that separates this element from all others</param>
        /// <param name="kildenavn">Navn på kilde</param>
        public Sted(byte[] GUID, string kildenavn)
        {
            // A null GUID is rejected because the GUID is the key for serialization, ID lists and
            // table rows.
            if (GUID == null)
            {
                throw new ArgumentNullException("GUID", "GUID kan ikke være tom");
            }

            Guid_ = GUID;
            KldNavn = kildenavn;
        }
        /// <summary>
        /// Supposed to be readonly
        /// </summary>
        public byte[] guid => Guid_;
        /// <summary>
        /// Creates a new GUID for this item
        /// </summary>
        public void ResetGuid()
        {
            // This replaces the array rather than mutating it, so clones made earlier keep their
            // own ID.
            Guid_ = Guid.NewGuid().ToByteArray();
        }
        /// <summary>
        /// Description of location
        /// </summary>
        public string beskrivelse
        {
            get { return Beskrivelse; }
            set
            {
                if (this.Beskrivelse != value)
                {
                    // The comparison is made against the raw value, so assigning null while the
                    // field is "" counts as a change. It stores "" again and raises a notice.
                    Beskrivelse = (value != null) ? value : "";
                    NotifyPropertyChanged("beskrivelse");
                }
            }
        }
        /// <summary>
        /// Etasjenummer (etasjeskille, ___ etg)
        /// </summary>
        public string etasje
        {
            get { return Etasje; }
            set
            {
                if (this.Etasje != value)
                {
                    Etasje = (value != null) ? value : "";
                    NotifyPropertyChanged("etasje");
                }
            }
        }
        /// <summary>
        /// The east position. Not sure how accurate this is, 
        /// but it is collected by an external device when 
        /// choosing a skissereferanse. This device has GPS 
        /// accuracy, but the value is only decoded on some 
        /// prices, and not others, so valuse should be expected
        /// to vary.
        /// </summary>
        public double posisjonE
        {
            get { return this.PosisjonE; }
            set
            {
                if (this.PosisjonE != value)
                {
                    this.PosisjonE = value;
                    NotifyPropertyChanged("posisjonE");
                }
            }
        }        
        /// <summary>
        /// The north position. Not sure how accurate this is, 
        /// but it is collected by an external device when 
        /// choosing a skissereferanse. This device has GPS 
        /// accuracy, but the value is only decoded on some 
        /// prices, and not others, so valuse should be expected
        /// to vary.
        /// </summary>
        public double posisjonN
        {
            get { return this.PosisjonN; }
            set
            {
                if (this.PosisjonN != value)
                {
                    this.PosisjonN = value;
                    NotifyPropertyChanged("posisjonN");
                }
            }
        }
        public double h
        {
            get { return this.H; }
            set
            {
                if (this.H != value)
                {
                    this.H = value;
                    NotifyPropertyChanged("h");
                }
            }
        }
        public string kldRef
        {
            get { return KldRef; }
            set
            {
                if (this.KldRef != value)
                {
                    // A null reference clears both the reference and its identifier instead of
                    // looking one up.
                    if (value != null)
                    {
                        KldRef = value;
                        // The source identifier is derived from the source name, the reference and
                        // the current position, joined with a space. For example, reference "A12"
                        // at position 3.5 gives "A12 3.5". Setting kldRefPos afterwards does not
                        // refresh the identifier, so set the position before the reference.
                        KldIdent = clsRefLink.HentKldident(KldNavn, KldRef + " " + KldRefPos.ToString(), 
                            clsRefLink.EnumRefPriority.medium_notice, _ByggNr.ToString());
                    }
                    else
                    {
                        KldRef = "";
                        KldIdent = "";
                    }
                    NotifyPropertyChanged("kldRef");
                }
            }
        }
        public double kldRefPos
        {
            get { return KldRefPos; }
            set
            {
                if (this.KldRefPos != value)
                {
                    this.KldRefPos = value;
                    NotifyPropertyChanged("kldRefPos");
                }
            }
        }
        public string kldNavn
        {
            get { return KldNavn; }
            set
            {
                if (this.KldNavn != value)
                {
                    this.KldNavn = value;
                    // A changed source name re-derives the identifier but raises no change notice,
                    // unlike the other setters. A null name is stored as null here, not replaced
                    // by "".
                    KldIdent = clsRefLink.HentKldident(KldNavn, KldRef + " " + KldRefPos.ToString(), 
                        clsRefLink.EnumRefPriority.medium_notice, _ByggNr.ToString());
                }
            }
        }
        public string skissereferanse
        {
            get { return Skissereferanse; }
            set
            {
                if (this.Skissereferanse != value)
                {
                    this.Skissereferanse = (value != null) ? value : "";
                    NotifyPropertyChanged("skissereferanse");
                }
            }
        }
        public string kldIdent
        {
            get { return KldIdent; }
            set
            {
                if (this.KldIdent != value)
                {
                    this.KldIdent = (value != null) ? value : "";
                    // The notice name "kldident" differs in case from the property name kldIdent,
                    // so listeners that match on the exact name will not see it.
                    NotifyPropertyChanged("kldident");
                }
            }
        }

        /// <summary>
        /// Remove all delegates still pointing to this object
        /// </summary>
        public void ClearNotify()
        {
            // Clearing the event detaches every subscriber at once, which lets a discarded place
            // be released even while listeners are still alive.
            PropertyChanged = null;
        }
        /// <summary>
        /// Updates whenever stuff is changed
        /// </summary>
        private void NotifyPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// Creates binary coded serialization, for use in .innmod
        /// </summary>
        public byte[] Save()
        {
            // Buffer size is estimated from string lengths in characters. The 64 bytes cover the
            // two version ints, the GUID and the four doubles, and each string adds a 4-byte
            // length prefix. Growing the double or string arrays means growing this sum to match.
            int CalcBytes = 64
                + 4
                + (4 + Beskrivelse.Length) + (4 + Etasje.Length) + (4 + Skissereferanse.Length)
                + (4 + KldRef.Length) + (4 + KldIdent.Length);
            int pek = 0;
            byte[] res = new byte[CalcBytes];

            // The version pair is written first so Load can choose how to map the strings. Bump
            // VERSIONSUB or VERSIONMAIN whenever the layout changes.
            CommonUtils.CU.PutBytesInt(res, ref pek, VERSIONMAIN);
            CommonUtils.CU.PutBytesInt(res, ref pek, VERSIONSUB);
            CommonUtils.CU.PutBytesHash(res, ref pek, this.Guid_);
            // The int array is empty but still written, because Load reads ints, doubles and
            // strings in this same order. Both the order of the doubles (E, N, H, kldRefPos) and
            // the order of the strings must match the indices used in Load.
            CommonUtils.CU.PutBytesValues(res, ref pek, new int[] { },
                new double[] { this.PosisjonE, this.PosisjonN, this.H, KldRefPos },
                new string[] { this.Beskrivelse, this.Etasje, this.Skissereferanse, this.KldRef, KldIdent });

            return res;
        }
        /// <summary>
        /// Creates a new instance of this class, using data in .innmod file
        /// </summary>
        /// <param name="bytes">The content of the .innmod that represent this instance</param>
        /// <param name="NewGUID">Set the GUID to a new GUID if true</param>
        /// <returns>A new copy of this object</returns>
        public static Sted Load(byte[] bytes, bool NewGUID, string kildenavn, long byggnr)
        {
            Sted res;
            int pek = 0;
            double[] DblVerdier;
            string[] StrVerdier;

            if (bytes == null)
            {
                return null;
            }

            int versionMain = CU.GetBytesInt(bytes, ref pek);
            int versionSub = CU.GetBytesInt(bytes, ref pek);
            byte[] GUID3 = CU.GetBytesHash(bytes, ref pek);

            // The GUID is still read when a new one is requested, because the read advances pek
            // past the hash to where the values start.
            if (NewGUID)
                GUID3 = Guid.NewGuid().ToByteArray();
            res = new Sted(GUID3, kildenavn);
            res._ByggNr = byggnr;

            CU.GetBytesValues(bytes, ref pek, out _, out DblVerdier, out StrVerdier);
            // Fields are assigned directly rather than through the properties, so no change
            // notices fire and the source identifier is not looked up once per field during
            // loading.
            res.PosisjonE = DblVerdier[0];
            res.PosisjonN = DblVerdier[1];
            res.H = DblVerdier[2];
            res.KldRefPos = DblVerdier[3];
            res.Beskrivelse = StrVerdier[0];
            // Version 1.0 data stores only three strings: description, sketch reference and source
            // reference. Floor and source identifier were added in 1.1, which shifts the string
            // indices. For example, the sketch reference is index 1 in 1.0 but index 2 in 1.1.
            if (versionMain > 1 || versionSub > 0)
            {
                res.Etasje = StrVerdier[1];
                res.Skissereferanse = StrVerdier[2];
                res.KldRef = StrVerdier[3];
                res.KldIdent = StrVerdier[4];
            }
            else
            {
                res.Skissereferanse = StrVerdier[1];
                res.KldRef = StrVerdier[2];
            }
            string kldident = clsRefLink.HentKldident(res.KldNavn, res.KldRef + " " + res.KldRefPos.ToString(), 
                clsRefLink.EnumRefPriority.medium_notice, res._ByggNr.ToString());
            // An empty lookup result leaves the identifier that was read from version 1.1+ data in
            // place, so a saved identifier survives when the reference can no longer be resolved.
            if (kldident.Length > 0)
                res.KldIdent = kldident;
            return res;
        }
        /// <summary>
        /// Create a new instance of this class that has a new GUID, but shares 
        /// some information about this instance.
        /// </summary>
        public Sted CopyNew()
        {
            // MemberwiseClone shares the GUID array reference, so a new array is assigned instead
            // of changing the old one in place. Strings are immutable, so sharing them is
            // harmless.
            Sted newSted = (Sted)this.MemberwiseClone();
            newSted.PropertyChanged = null;
            newSted.Guid_ = Guid.NewGuid().ToByteArray();
            return newSted;
        }
        public Sted Clone()
        {
            Sted newSted = (Sted)this.MemberwiseClone();
            // Listeners are dropped so that changes to the copy do not notify the original's
            // subscribers. The GUID array is still shared with the original.
            newSted.PropertyChanged = null;
            return newSted;
        }
        /// <summary>
        /// Merge data from other instance into this instance
        /// </summary>
        /// <param name="other">Copy all relevant data from this instance</param>
        public void Merge(Sted other, enFletting fletting, enDatabredde bredde)
        {
            if (fletting == enFletting.Oppdater)
            {
                // Update merge only takes non-blank values from other, so empty fields in an
                // update never erase existing data.
                if (other.Beskrivelse.Trim().Length > 0)
                {
                    Beskrivelse = other.Beskrivelse;
                }
                if (other.Etasje.Trim().Length > 0)
                {
                    Etasje = other.Etasje;
                }
                // A height of exactly 0 is treated as "not given", so a true height of 0 cannot be
                // merged in.
                if (other.H != 0)
                {
                    H = other.H;
                }
                // The source fields move as a group, so name, position, reference and identifier
                // stay consistent. The group is keyed only on the reference being present.
                if (other.KldRef.Trim().Length > 0)
                {
                    KldNavn = other.KldNavn;
                    KldRefPos = other.KldRefPos;
                    KldRef = other.KldRef;
                    KldIdent = other.KldIdent;
                }
                // Position is only taken when both coordinates are non-zero, so a half-filled
                // position never overwrites a full one.
                if (other.posisjonE != 0 && other.posisjonN != 0)
                {
                    PosisjonE = other.PosisjonE;
                    PosisjonN = other.PosisjonN;
                }
                if (other.Skissereferanse.Trim().Length > 0)
                {
                    Skissereferanse = other.Skissereferanse;
                }
            }
            else
            {
                throw new Exception("Flettemetode '" + clsInMod.enFletting2Str(fletting) + "' er ikke implementert");
            }
        }
        /// <summary>
        /// Returns the field names, types and lengths of the table
        /// </summary>
        public static void GetFields(enDatabredde bredde,
            out List<string> felt, out List<OleDbType> typ,
            out List<int> len)
        {
            felt = new List<string>();
            typ = new List<OleDbType>();
            len = new List<int>();

            const int TXT = 4000, SHORT = 50, FILNAME = 255;

            // Narrower data widths than Fire get no columns at all, so this table is left out at
            // those widths.
            if (bredde < enDatabredde.Fire)
            {
                return;
            }
            // id and fasadepunkt are 16-byte binary GUIDs. These two columns are what GetTable
            // indexes.
            felt.Add("id"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("beskrivelse"); typ.Add(OleDbType.VarChar); len.Add(TXT);
            felt.Add("fasadepunkt"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("etasje"); typ.Add(OleDbType.VarChar); len.Add(SHORT);
            felt.Add("h"); typ.Add(OleDbType.Double); len.Add(0);
            felt.Add("kldRefPos"); typ.Add(OleDbType.Double); len.Add(0);
            felt.Add("kldRef"); typ.Add(OleDbType.VarChar); len.Add(SHORT);
            felt.Add("posE"); typ.Add(OleDbType.Double); len.Add(0);
            felt.Add("posN"); typ.Add(OleDbType.Double); len.Add(0);
            felt.Add("skissereferanse"); typ.Add(OleDbType.VarChar); len.Add(FILNAME);
        }
        /// <summary>
        /// Populates the dictionary with unique IDs that 
        /// can be used to cross reference database tables
        /// when updating DB instances
        /// Note: The signature of this method differs from
        /// the others
        /// </summary>
        /// <param name="IDlst">The list to be added to</param>
        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            string tbl = "sted";
            if (!IDlst.ContainsKey(tbl))
            {
                IDlst.Add(tbl, new Dictionary<string, bool>());
            }
            // Dictionary.Add throws if the same GUID is registered twice for this table.
            IDlst[tbl].Add(CU.Bytes2Hash(Guid_), true);
        }
        /// <summary>
        /// Create a new DataTable and fill it with data
        /// </summary>
        /// <param name="dbconn">Database to read data from</param>
        /// <param name="bredde">Width of data set to fill out</param>
        /// <param name="filter">An SQL restriction for the table to be filled out</param>
        /// <param name="BrukByggedit">Set this to true if the edit table named
        /// by the byggedit variable should be included</param>
        /// <param name="byggedit">Name of edit table</param>
        /// <param name="tables">List (OUT) with all tables needed for data management</param>
        /// <param name="tabflds">One function for each table</param>
        /// <param name="tabidcs">One index set for each table</param>
        /// <param name="ds">The DataSet that is filled</param>
        /// <param name="adapt">The DataAdapter that is filled</param>
        /// <param name="Errors">List with all errors</param>
        public static bool GetTable(clsDataIO dbconn, enDatabredde bredde, string filter,
            bool BrukByggedit, string byggedit,
            Dictionary<string, DataTable> tables, Dictionary<string, dlgGetDBFields> tabflds,
            Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
            DataSet ds, IDbDataAdapter adapt, System.Collections.Concurrent.ConcurrentQueue<CommonUtils.typError> Errors)
        {
            StringBuilder strSQL = new StringBuilder(1000);
            string tab = "sted";
            try
            {
                DataTable tbl;
                List<string> flds; List<OleDbType> typer; List<int> lengder;

                GetFields(bredde, out flds, out typer, out lengder);
                strSQL.Append("SELECT " + tab + ".*");
                // Only places whose facade point belongs to the filtered buildings are read.
                // Places with no matching facade point are left out.
                strSQL.Append(" FROM Sted" +
                    " WHERE EXISTS (SELECT NULL FROM Fasadepunkt WHERE" +
                    " Sted.fasadepunkt = Fasadepunkt.id AND ");
                // When BrukByggedit is false, the last argument is passed as true.
                strSQL.Append(clsDatabase.GetSqlEndClause("Fasadepunkt.bygning", filter, byggedit, !BrukByggedit));
                strSQL.Append(")");
                if (dbconn.GetRecordset(strSQL.ToString(), tab, ds, adapt, out tbl))
                {
                    tables.Add(tab, tbl);
                    // The GetFields method group is stored as the field provider for this table.
                    tabflds.Add(tab, GetFields);
                    Dictionary<string, Dictionary<string, List<int>>> indexlst = new Dictionary<string, Dictionary<string, List<int>>>();
                    tabidcs.Add(tab, indexlst);
                    clsDatabase.GetGuidIDX(tbl, indexlst, new List<string>(new string[] { "id", "fasadepunkt" }));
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
                // Errors are recorded under the shared signal lock, since several tables may
                // report into the same queue.
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, e, "Feil ved fylling av tabell '" + tab + "'", tab);
                }
                return false;
            }
        }
        /// <summary>
        /// Update the relevant DataTable after a change has 
        /// been done to this instance
        /// </summary>
        /// <param name="parent">The parent of this instance</param>
        /// <param name="idx">Nr of element to try to change in DataTable</param>
        /// <param name="tables">Dictionary pairing names of tables to DataTables</param>
        /// <param name="tabidcs">Indexable pointer pairs from name og table and
        /// name of field further into a dictionary that has another key-value pair
        /// mapping id and index number in the DataTable</param>
        public bool UpdateDBTable(Fasadepunkt parent, int idx, Dictionary<string, DataTable> tables,
            Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
            enDatabredde bredde, ConcurrentQueue<typError> Errors)
        {
            DataTable tbl; DataRow rad; Dictionary<string, Dictionary<string, List<int>>> idxs;
            string tab = "sted", key = "";
            try
            {
                // Updates the relevant DataTable
                if (!tables.ContainsKey(tab))
                {   // Table was not extracted - no need to bother
                    // A table that was not extracted at this data width is skipped and counted as
                    // success.
                    return true;
                }
                tbl = tables[tab];
                idxs = tabidcs[tab];
                key = CU.Bytes2Hash(this.Guid_);
                if (idxs["id"].ContainsKey(key))
                {   // Update element
                    // Only the first row registered under the GUID is used.
                    rad = tbl.Rows[idxs["id"][key][0]];
                }
                else
                {   // Add a new one
                    // The index is recorded as Rows.Count before the row is added, which equals
                    // the new row's position. This holds only if rows are added to the table
                    // through this index.
                    idxs["id"].Add(key, new List<int>(new int[] { tbl.Rows.Count }));
                    rad = tbl.NewRow();
                    tbl.Rows.Add(rad);
                    clsDatabase.Obj2TabCol(rad, "id", this.Guid_);
                }
                clsDatabase.Obj2TabCol(rad, "beskrivelse", this.Beskrivelse);
                // The parent link is rewritten on every update, so moving a place to another
                // facade point is carried into the row.
                clsDatabase.Obj2TabCol(rad, "fasadepunkt", parent.guid);
                clsDatabase.Obj2TabCol(rad, "etasje", Etasje);
                clsDatabase.Obj2TabCol(rad, "h", H);
                clsDatabase.Obj2TabCol(rad, "kldRefPos", KldRefPos);
                clsDatabase.Obj2TabCol(rad, "kldRef", KldRef);
                clsDatabase.Obj2TabCol(rad, "posE", PosisjonE);
                clsDatabase.Obj2TabCol(rad, "posN", PosisjonN);
                clsDatabase.Obj2TabCol(rad, "skissereferanse", this.Skissereferanse);                
                return true;
            }
            catch (Exception e)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, e,
                        "Feil ved oppdatering av " + tab.ToLower() + " # " + idx.ToString() + " [" + key + "] i tabell",
                        tab);
                }
                return false;
            }
        }
        /// <summary>
        /// Check for changes in data structure whenever the corresponding datatable changes
        /// </summary>
        public bool UpdateFromTable(int idx, Dictionary<string, DataTable> tables,
            Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
            enDatabredde bredde, int DBverM, int DBverS, ConcurrentQueue<typError> Errors)
        {
            DataTable tbl; DataRow rad; Dictionary<string, Dictionary<string, List<int>>> idxs;
            string tab = "sted", key = "";
            try
            {
                // Updates the relevant DataTable
                if (!tables.ContainsKey(tab))
                {   // Table was not extracted - no need to bother
                    return true;
                }
                tbl = tables[tab];
                idxs = tabidcs[tab];
                key = CU.Bytes2Hash(this.Guid_);
                if (idxs["id"].ContainsKey(key))
                {   // Update element
                    rad = tbl.Rows[idxs["id"][key][0]];
                }
                else
                {   // Don't add new ones!
                    // Reading back never creates a place. A GUID missing from the index is
                    // reported as an error through the catch.
                    throw new Exception("Finner ikke data for " + tab + " med id " + key);
                }
                // Values are read straight into the fields, so no change notices fire while the
                // table is synced back.
                clsDatabase.TabCol2Str(rad, "beskrivelse", ref this.Beskrivelse);
                this.Beskrivelse = this.Beskrivelse.Trim();
                clsDatabase.TabCol2Str(rad, "etasje", ref this.Etasje);
                this.Etasje = this.Etasje.Trim();
                clsDatabase.TabCol2Dbl(rad, "h", ref this.H);
                clsDatabase.TabCol2Dbl(rad, "kldRefPos", ref this.KldRefPos);
                clsDatabase.TabCol2Str(rad, "kldRef", ref this.KldRef);
                KldRef = KldRef.Trim();
                // The identifier is rebuilt after both kldRef and kldRefPos have been read, so it
                // uses the new position. It also uses the stored source name, since the name is
                // not a column.
                KldIdent = clsRefLink.HentKldident(KldNavn, KldRef + " " + KldRefPos.ToString(),
                    clsRefLink.EnumRefPriority.medium_notice, _ByggNr.ToString());                
                clsDatabase.TabCol2Dbl(rad, "posE", ref this.PosisjonE);
                clsDatabase.TabCol2Dbl(rad, "posN", ref this.PosisjonN);
                clsDatabase.TabCol2Str(rad, "skissereferanse", ref this.Skissereferanse);
                this.Skissereferanse = this.Skissereferanse.Trim();

                return true;
            }
            catch (Exception e)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, e,
                        "Feil ved oppdatering av " + tab.ToLower() + " med id " + key,
                        tab);
                }
                return false;
            }
        }
    }
}
