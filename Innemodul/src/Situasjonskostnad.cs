/*
 * Holds one cost entry, an amount and a cost-post text, that belongs to a Tiltak and is keyed by a
 * byte-array GUID. The entry moves between three forms: a versioned byte buffer (Save and Load),
 * another entry (Clone and Merge), and a row of the "situasjonskostnad" DataTable (GetTable,
 * UpdateDBTable, UpdateFromTable). GetTable must run first for a given tables/tabidcs pair,
 * because the two row methods look rows up through the id index it builds, keyed by the string
 * CU.Bytes2Hash makes from the GUID. Below the Utvidet data width, every table step is skipped and
 * reports success.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Text;
using CommonUtils;


namespace Innemodul
{
    /// <summary>
    /// Public setters raise PropertyChanged only when the value really changes, while Load, Merge
    /// and UpdateFromTable write the fields directly and raise nothing.
    /// </summary>
    public class Situasjonskostnad : INotifyPropertyChanged, IHarGUID
    {
        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 0;

        private Tiltak Tiltak_;
        private string Kostnadspost = "";
        private Hashtable Rappar;
        private byte[] Guid_;
        private double Beløp;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Leaves Beløp at 0 and Kostnadspost at "", so Save and Merge can read Length and Trim on
        /// it without a null check.
        /// </summary>
        public Situasjonskostnad(Tiltak tilt, byte[] GUID)
        {
            if (tilt == null) { throw new ArgumentNullException("tilt", "Tiltak kan ikke være tomt"); }
            if (GUID == null) { throw new ArgumentNullException("GUID", "GUID kan ikke være tom"); }

            Tiltak_ = tilt;
            Guid_ = GUID;
        }

        public Situasjonskostnad(Tiltak tilt, byte[] GUID, double tall, string post)
        {
            if (tilt == null) { throw new ArgumentNullException("tilt", "Tiltak kan ikke være tomt"); }
            if (GUID == null) { throw new ArgumentNullException("GUID", "GUID kan ikke være tom"); }

            Tiltak_ = tilt;
            Guid_ = GUID;
            Beløp = tall;
            // Null becomes "" here and in the setter, so Kostnadspost is never null after
            // construction or assignment.
            Kostnadspost = post ?? "";
        }

        public Tiltak tiltak
        {
            get { return Tiltak_; }
            set
            {
                if (Tiltak_ != value) {
                    if (value == null) { throw new ArgumentNullException("tiltak", "Tiltak kan ikke være tomt"); }
                    Tiltak_ = value;
                    NotifyPropertyChanged("tiltak");
                }
            }
        }
        /// <summary>
        /// Has no null check and raises no change, and it is neither written by Save nor stored in
        /// the table.
        /// </summary>
        public Hashtable rappar
        {
            get { return Rappar; }
            set { Rappar = value; }
        }
        public byte[] guid { get { return Guid_; } }

        public double beløp
        {
            get { return Beløp; }
            set
            {
                if (Beløp != value) {
                    Beløp = value;
                    NotifyPropertyChanged("beløp");
                }
            }
        }

        public string kostnadspost
        {
            get { return Kostnadspost; }
            set
            {
                if (Kostnadspost != value) {
                    Kostnadspost = value ?? "";
                    NotifyPropertyChanged("kostnadspost");
                }
            }
        }

        /// <summary>
        /// Drops every subscriber at once, which Tiltakstype relies on before it attaches itself to
        /// a new object of this kind.
        /// </summary>
        public void ClearNotify()
        {
            PropertyChanged = null;
        }

        private void NotifyPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public byte[] Save()
        {
            // Counts 8 bytes for the two version ints, 24 for the GUID and the amount, and a
            // 4-byte prefix plus one byte per character of the cost post; for example, the post
            // "Maling" gives 8 + 24 + 10 = 42 bytes.
            int len = 8 + 24 + (4 + Kostnadspost.Length);

            int pos = 0;
            byte[] byts = new byte[len];

            CU.PutBytesInt(byts, ref pos, VERSIONMAIN);
            CU.PutBytesInt(byts, ref pos, VERSIONSUB);

            CU.PutBytesHash(byts, ref pos, Guid_);

            CU.PutBytesDouble(byts, ref pos, Beløp);
            CU.PutBytesString(byts, ref pos, Kostnadspost);

            return byts;
        }

        /// <summary>
        /// Reads the fields back in the order Save writes them, so both methods must change
        /// together.
        /// </summary>
        public static Situasjonskostnad Load(Tiltak parent, byte[] bytes, bool NewGUID)
        {
            int pos = 0;
            int hovedv = CU.GetBytesInt(bytes, ref pos);
            int undrev = CU.GetBytesInt(bytes, ref pos);

            byte[] guid = CU.GetBytesHash(bytes, ref pos);
            // With NewGUID the stored GUID is still read, to move pos past it, and then replaced
            // by a fresh one.
            if (NewGUID) { guid = Guid.NewGuid().ToByteArray(); }

            double bel = CU.GetBytesDouble(bytes, ref pos);
            string kostnadspost = CU.GetBytesString(bytes, ref pos);

            return new Situasjonskostnad(parent, guid) { Beløp = bel, Kostnadspost = kostnadspost };
        }

        public Situasjonskostnad Clone(Tiltak parent)
        {
            // MemberwiseClone is a shallow copy, so the clone keeps the same GUID and shares the
            // Guid_ array and the Rappar table with this entry.
            Situasjonskostnad nyeST = (Situasjonskostnad)this.MemberwiseClone();
            nyeST.Tiltak_ = parent;
            // Without this the clone would notify the original's subscribers.
            nyeST.PropertyChanged = null;
            return nyeST;
        }

        public void Merge(Situasjonskostnad other, enFletting fletting, enDatabredde bredde)
        {
            switch (fletting) {
                case enFletting.Oppdater:
                    // Only a positive amount and a non-blank post overwrite; for example,
                    // other.Beløp of 0 keeps the current amount, while 1500 replaces it.
                    if (other.Beløp > 0.0) { Beløp = other.Beløp; }
                    if (other.Kostnadspost.Trim().Length > 0) { Kostnadspost = other.Kostnadspost; }
                    break;

                default:
                    throw new Exception("Flettemetode '" + clsInMod.enFletting2Str(fletting) + "' er ikke implementert");
            }
        }

        public static void GetFields(enDatabredde bredde, out List<string> felt, out List<OleDbType> typ, out List<int> len)
        {
            felt = new List<string>();
            typ = new List<OleDbType>();
            len = new List<int>();

            // Below Utvidet all three lists come back empty.
            if (bredde < enDatabredde.Utvidet) { return; }

            felt.Add("id"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("tiltak"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("belop"); typ.Add(OleDbType.Double); len.Add(0);
            felt.Add("kostnadspost"); typ.Add(OleDbType.VarChar); len.Add(50);
        }

        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            string tabNam = "situasjonskostnad";

            if (!IDlst.ContainsKey(tabNam)) { IDlst.Add(tabNam, new Dictionary<string, bool>()); }
            // Dictionary.Add throws if this GUID is already recorded under the table, so each GUID
            // can be listed only once per call chain.
            IDlst[tabNam].Add(CU.Bytes2Hash(Guid_), true);
        }

        public static bool GetTable(clsDataIO dbconn, enDatabredde bredde, string filter, bool BrukByggedit, string byggedit,
                                    Dictionary<string, DataTable> tables, Dictionary<string, dlgGetDBFields> tabflds, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                                    DataSet ds, IDbDataAdapter adapt, System.Collections.Concurrent.ConcurrentQueue<typError> Errors)
        {
            if (bredde < enDatabredde.Utvidet) { return true; }

            StringBuilder sql = new StringBuilder(1000);
            string tabNam = "situasjonskostnad";

            try {
                DataTable dtabel;
                List<string> felt;
                List<OleDbType> typ;
                List<int> len;

                GetFields(bredde, out felt, out typ, out len);

                sql.Append("SELECT " + tabNam + ".*");
                // Fetches only cost rows whose tiltak column points at a Tiltak row that the end
                // clause on Tiltak.bygning accepts.
                sql.Append(" FROM Situasjonskostnad WHERE EXISTS (SELECT NULL FROM Tiltak WHERE Situasjonskostnad.tiltak = Tiltak.id AND ");
                sql.Append(clsDatabase.GetSqlEndClause("Tiltak.bygning", filter, byggedit, !BrukByggedit));
                sql.Append(")");

                if (dbconn.GetRecordset(sql.ToString(), tabNam, ds, adapt, out dtabel)) {
                    // The Add calls throw if this table name is already registered; the catch
                    // turns that into an error entry and a false result.
                    tables.Add(tabNam, dtabel);
                    tabflds.Add(tabNam, new dlgGetDBFields(GetFields));

                    Dictionary<string, Dictionary<string, List<int>>> tabidc = new Dictionary<string, Dictionary<string, List<int>>>();
                    tabidcs.Add(tabNam, tabidc);
                    // Indexes the row positions by the id and tiltak columns, which UpdateDBTable
                    // and UpdateFromTable then look up.
                    clsDatabase.GetGuidIDX(dtabel, tabidc, new List<string>() { "id", "tiltak" });
                }
                else {
                    dbconn.GetErrors(Errors);
                    return false;
                }

                return true;
            }
            catch (Exception e) {
                lock (clsInMod.SignalLock) { CU.SetError(Errors, e, "Feil ved fylling av tabell '" + tabNam + "'", tabNam); }
                return false;
            }
        }

        public bool UpdateDBTable(int idx, Dictionary<string, DataTable> tables, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                                  enDatabredde bredde, System.Collections.Concurrent.ConcurrentQueue<typError> Errors)
        {
            string tabNam = "situasjonskostnad";
            string id = "";

            try {
                // A missing table means GetTable was skipped for this width, which counts as
                // success.
                if (!tables.ContainsKey(tabNam)) { return true; }

                DataTable dtabel = tables[tabNam];
                Dictionary<string, Dictionary<string, List<int>>> tabidc = tabidcs[tabNam];

                id = CU.Bytes2Hash(Guid_);

                DataRow drad;
                if (tabidc["id"].ContainsKey(id)) {
                    // The first index of the list is taken as this entry's row.
                    drad = dtabel.Rows[tabidc["id"][id][0]];
                }
                else {
                    // Rows.Count before the Add is the position the new row gets; for example,
                    // with 5 rows the new one is recorded as 5.
                    tabidc["id"].Add(id, new List<int>() { dtabel.Rows.Count });
                    drad = dtabel.NewRow();
                    dtabel.Rows.Add(drad);

                    // The id column is written only for a new row, while the other three columns
                    // are rewritten for existing rows too.
                    clsDatabase.Obj2TabCol(drad, "id", Guid_);
                }

                clsDatabase.Obj2TabCol(drad, "tiltak", Tiltak_.guid);
                clsDatabase.Obj2TabCol(drad, "belop", Beløp);
                clsDatabase.Obj2TabCol(drad, "kostnadspost", Kostnadspost);

                return true;
            }
            catch (Exception e) {
                lock (clsInMod.SignalLock) { CU.SetError(Errors, e, "Feil ved oppdatering av " + tabNam.ToLower() + " # " + idx.ToString() + " [" + id + "] i tabell", tabNam); }
                return false;
            }
        }

        /// <summary>
        /// Reads back only the amount and the cost post, leaving the GUID and the owning Tiltak
        /// untouched.
        /// </summary>
        public bool UpdateFromTable(int idx, Dictionary<string, DataTable> tables, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                                    enDatabredde bredde, int DBverM, int DBverS, System.Collections.Concurrent.ConcurrentQueue<typError> Errors)
        {
            string tabNam = "situasjonskostnad";
            string id = "";

            try {
                if (!tables.ContainsKey(tabNam)) { return true; }

                DataTable dtabel = tables[tabNam];
                Dictionary<string, Dictionary<string, List<int>>> tabidc = tabidcs[tabNam];

                id = CU.Bytes2Hash(Guid_);

                DataRow drad;
                if (tabidc["id"].ContainsKey(id)) {
                    drad = dtabel.Rows[tabidc["id"][id][0]];
                }
                else {
                    // A row absent from the index becomes an error entry through the catch below
                    // instead of leaving the entry unchanged.
                    throw new Exception("Finner ikke data for " + tabNam + " med id " + id);
                }

                clsDatabase.TabCol2Dbl(drad, "belop", ref Beløp);
                clsDatabase.TabCol2Str(drad, "kostnadspost", ref Kostnadspost);
                // Trimming keeps surrounding whitespace from the column out of the field.
                Kostnadspost = Kostnadspost.Trim();

                return true;
            }
            catch (Exception e) {
                lock (clsInMod.SignalLock) { CU.SetError(Errors, e, "Feil ved oppdatering av " + tabNam.ToLower() + " med id " + id, tabNam); }
                return false;
            }
        }
    }
}
