/*
 * Ties a Tiltak to one Parametertype and relays every change the type reports as a "type" change
 * of this object. The same three forms are handled as for the cost entry: a versioned byte buffer
 * with the type's own buffer nested inside it, a copy with its own type, and a row of the
 * "tiltakstype" table that stores only the type's id. The constructor and the type setter keep
 * exactly one subscription from this object on the current type, which Clone and Load depend on by
 * going through the constructor.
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
    public class Tiltakstype : INotifyPropertyChanged, IHarGUID
    {
        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 0;

        private Tiltak Tiltak_;
        private Parametertype Type_;
        private byte[] Guid_;
        private Hashtable Rappar;

        public event PropertyChangedEventHandler PropertyChanged;

        public Tiltakstype(Tiltak tilt, byte[] GUID, Parametertype typ)
        {
            if (tilt == null) { throw new ArgumentNullException("tilt", "Tiltak kan ikke være tomt"); }
            if (GUID == null) { throw new ArgumentNullException("GUID", "GUID kan ikke være tom"); }
            if (typ == null) { throw new ArgumentNullException("typ", "Parametertype kan ikke være tom"); }

            Tiltak_ = tilt;
            Guid_ = GUID;
            Type_ = typ;
            // This subscription makes changes inside the type show up as a "type" change here.
            Type_.PropertyChanged += Type__PropertyChanged;
        }

        public Tiltak tiltak
        {
            get { return Tiltak_; }
            set {
                if (Tiltak_ != value) {
                    if (value == null) { throw new ArgumentNullException("tiltak", "Tiltak kan ikke være tomt"); }
                    Tiltak_ = value;
                    NotifyPropertyChanged("tiltak");
                }
            }
        }

        public byte[] guid { get { return Guid_; } }

        public Hashtable rappar
        {
            get { return Rappar; }
            set { Rappar = value; }
        }

        public Parametertype type
        {
            get { return Type_; }
            set {
                if (Type_ != value) {
                    if (value == null) { throw new ArgumentNullException("type", "Parametertype kan ikke være tom"); }
                    // Clearing the new type's subscribers first means it relays to this object
                    // alone, not to an earlier owner.
                    value.ClearNotify();
                    // Unsubscribing from the old type stops it from still raising changes on this
                    // object.
                    Type_.PropertyChanged -= Type__PropertyChanged;
                    Type_ = value;
                    Type_.PropertyChanged += Type__PropertyChanged;
                    NotifyPropertyChanged("type");
                }
            }
        }

        private void Type__PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("type");
        }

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
            byte[] type = Type_.Save();

            // Counts 8 bytes for the two version ints, 16 for the GUID, then a one-entry byte
            // list: 4 for the entry count, 4 for the entry's length, and the type bytes; a 20-byte
            // type buffer gives 8 + 16 + 4 + 4 + 20 = 52.
            int len = 8 + 16 + (4 + (4 + type.Length));

            int pos = 0;
            byte[] byts = new byte[len];

            CU.PutBytesInt(byts, ref pos, VERSIONMAIN);
            CU.PutBytesInt(byts, ref pos, VERSIONSUB);

            CU.PutBytesHash(byts, ref pos, Guid_);

            // The type buffer goes in as a one-entry list, and Load takes entry 0 back out.
            List<byte[]> tmp = new List<byte[]>() { type };
            CU.PutBytesLstBytes(byts, ref pos, tmp);

            return byts;
        }

        public static Tiltakstype Load(Tiltak parent, byte[] bytes, bool NewGUID)
        {
            int pos = 0;
            int hovedv = CU.GetBytesInt(bytes, ref pos);
            int undrev = CU.GetBytesInt(bytes, ref pos);

            byte[] guid = CU.GetBytesHash(bytes, ref pos);
            // With NewGUID the stored GUID is read only to move pos past it.
            if (NewGUID) { guid = Guid.NewGuid().ToByteArray(); }

            List<byte[]> tmp;
            CU.GetBytesLstBytes(bytes, ref pos, out tmp);

            Parametertype type = Parametertype.Load(tmp[0]);

            // Going through the constructor subscribes to the loaded type.
            return new Tiltakstype(parent, guid, type);
        }

        public Tiltakstype Clone(Tiltak parent)
        {
            // The type is cloned, so the copy does not share it with this object; the GUID stays
            // the same.
            Parametertype nyeT = Type_.Clone();
            return new Tiltakstype(parent, Guid_, nyeT);
        }

        public void Merge(Tiltakstype other, enFletting fletting, enDatabredde bredde)
        {
            switch (fletting) {
                case enFletting.Oppdater:
                    // Merging happens inside the type with the same mode.
                    Type_.Merge(other.Type_, fletting, bredde);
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

            if (bredde < enDatabredde.Utvidet) { return; }

            felt.Add("id"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("tiltak"); typ.Add(OleDbType.Binary); len.Add(16);
            // The type is stored as an integer id, not as its serialized parameters.
            felt.Add("typ"); typ.Add(OleDbType.Integer); len.Add(0);
        }

        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            string tabNam = "tiltakstype";

            if (!IDlst.ContainsKey(tabNam)) { IDlst.Add(tabNam, new Dictionary<string, bool>()); }
            IDlst[tabNam].Add(CU.Bytes2Hash(Guid_), true);
        }

        public static bool GetTable(clsDataIO dbconn, enDatabredde bredde, string filter, bool BrukByggedit, string byggedit,
                                    Dictionary<string, DataTable> tables, Dictionary<string, dlgGetDBFields> tabflds, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                                    DataSet ds, IDbDataAdapter adapt, System.Collections.Concurrent.ConcurrentQueue<typError> Errors)
        {
            if (bredde < enDatabredde.Utvidet) { return true; }

            StringBuilder sql = new StringBuilder(1000);
            string tabNam = "tiltakstype";

            try {
                DataTable dtabel;
                List<string> felt;
                List<OleDbType> typ;
                List<int> len;

                GetFields(bredde, out felt, out typ, out len);

                sql.Append("SELECT " + tabNam + ".*");
                // Fetches only rows whose tiltak column points at a Tiltak row that the end clause
                // on Tiltak.bygning accepts.
                sql.Append(" FROM Tiltakstype WHERE EXISTS (SELECT NULL FROM Tiltak WHERE Tiltakstype.tiltak = Tiltak.id AND ");
                sql.Append(clsDatabase.GetSqlEndClause("Tiltak.bygning", filter, byggedit, !BrukByggedit));
                sql.Append(")");

                if (dbconn.GetRecordset(sql.ToString(), tabNam, ds, adapt, out dtabel)) {
                    tables.Add(tabNam, dtabel);
                    // Registering the same table name twice throws, and the catch turns that into
                    // an error entry and a false result.
                    tabflds.Add(tabNam, new dlgGetDBFields(GetFields));

                    Dictionary<string, Dictionary<string, List<int>>> tabidc = new Dictionary<string, Dictionary<string, List<int>>>();
                    tabidcs.Add(tabNam, tabidc);
                    // Indexes the row positions by the id and tiltak columns for UpdateDBTable to
                    // look up.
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
            string tabNam = "tiltakstype";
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
                    drad = dtabel.Rows[tabidc["id"][id][0]];
                }
                else {
                    // The new row's index is Rows.Count before the Add; for example, with 3 rows
                    // it is recorded as 3.
                    tabidc["id"].Add(id, new List<int>() { dtabel.Rows.Count });
                    drad = dtabel.NewRow();
                    dtabel.Rows.Add(drad);

                    clsDatabase.Obj2TabCol(drad, "id", Guid_);
                }

                clsDatabase.Obj2TabCol(drad, "tiltak", Tiltak_.guid);
                // Only the type's id reaches the table.
                clsDatabase.Obj2TabCol(drad, "typ", Type_.id);

                return true;
            }
            catch (Exception e) {
                lock (clsInMod.SignalLock) { CU.SetError(Errors, e, "Feil ved oppdatering av " + tabNam.ToLower() + " # " + idx.ToString() + " [" + id + "] i tabell", tabNam); }
                return false;
            }
        }
    }
}
