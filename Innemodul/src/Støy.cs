/*
 * Holds a set of Støynivå and Spekter objects under a 16-byte GUID and raises PropertyChanged
 * whenever either list changes, unless a bulk operation has set _IsUpdating. The object can be
 * written to a byte array and read back with Save and Load, deep-copied with Clone, and combined
 * with another instance through Merge. GetTable, UpdateDBTable and UpdateFromTable map it to the
 * "stoy" table. Each of them handles its own row and then passes the shared table and index
 * dictionaries on to the child objects, which handle their own rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.OleDb;
using System.ComponentModel;
using CommonUtils;
using GeoUtils;

namespace Innemodul
{
    /// <summary>
    /// Identity comes from the GUID bytes exposed by guid. GetAllIDs, Merge and the database
    /// methods use the hash of those bytes as the key.
    /// </summary>
    public class Støy : INotifyPropertyChanged, IHarGUID
    {
        #region "Atributter"

        // Versjonsnummer -----------------------------------------
        private const int VERSIONMAIN = 1;
        /// <summary>
        /// Save writes both version numbers at the start of the byte array. Load reads them and
        /// discards them.
        /// </summary>
        private const int VERSIONSUB = 0;
        // --------------------------------------------------------

        SBindingList<Støynivå> Nivå = new SBindingList<Støynivå>();
        /// <summary>
        /// The constructor hooks ListChanged on both lists, so any add, remove or clear on either
        /// list is forwarded as a PropertyChanged for "nivå" or "spekter".
        /// </summary>
        SBindingList<Spekter> Spekter_ = new SBindingList<Spekter>();

        /// <summary>
        /// The array passed to the constructor is kept as-is. Save budgets 16 bytes for it.
        /// </summary>
        private byte[] Guid_;
        /// <summary>
        /// While this is true, NotifyPropertyChanged returns early. Load, Clone, Merge and
        /// UpdateFromTable set it around their bulk list edits, so no notification fires during
        /// those edits and none is raised afterwards either.
        /// </summary>
        private bool _IsUpdating;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region "Konstruktør"
        public Støy(byte[] GUID)
        {
            // A null GUID would break Save, GetAllIDs and the database methods, which all hash or
            // write it, so it is rejected here.
            if (GUID == null)
            {
                throw new ArgumentNullException("GUID", "GUID kan ikke være tom");
            }

            Guid_ = GUID;

            Nivå.ListChanged +=
                 new ListChangedEventHandler(Nivå_ListChanged);
            Spekter_.ListChanged +=
                 new ListChangedEventHandler(Spekter__ListChanged);
        }
        #endregion

        #region "Properties"

        public byte[] guid
        {
            get { return Guid_; }
        }

        /// <summary>
        /// Only this object's identity changes. The child levels and spectra keep their own GUIDs.
        /// </summary>
        public void ResetGuid()
        {
            Guid_ = Guid.NewGuid().ToByteArray();
        }

        public SBindingList<Støynivå> nivå
        {
            get { return Nivå; }
        }
        private void Nivå_ListChanged(object sender, ListChangedEventArgs e)
        {
            NotifyPropertyChanged("nivå");
        }
        public SBindingList<Spekter> spekter
        {
            get { return Spekter_; }
        }
        private void Spekter__ListChanged(object sender, ListChangedEventArgs e)
        {
            NotifyPropertyChanged("spekter");
        }
        #endregion

        /// <summary>
        /// Drops every subscriber at once. Merge calls the children's ClearNotify before moving
        /// them into this instance, which detaches them from handlers attached while they belonged
        /// to the other instance.
        /// </summary>
        public void ClearNotify()
        {
            PropertyChanged = null;
        }
        private void NotifyPropertyChanged(string name)
        {
            if (_IsUpdating)
            {
                return;
            }
            if (PropertyChanged != null)  // test if anyone is listening
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The match ignores case and surrounding whitespace, so " abc" finds a level named "ABC ".
        /// The first match wins, and null is returned when nothing matches. A null navn throws.
        /// </summary>
        public Støynivå FinnNivå(string navn)
        {
            foreach (Støynivå lvl in Nivå)
            {
                if (lvl.type.parameternavn.Trim().ToUpper() == navn.Trim().ToUpper())
                    return lvl;
            }
            return null;
        }
        /// <summary>
        /// Returns the first spectrum of the given type, or null if there is none.
        /// </summary>
        public Spekter FinnSpekter(enSpektertype typ)
        {
            foreach (Spekter spk in Spekter_)
            {
                if (spk.spektertype == typ)
                    return spk;
            }
            return null;
        }
        /// <summary>
        /// Works as an upsert keyed by parameter name. An existing level only gets its value
        /// overwritten. A new level gets a fresh GUID and either a clone of typ or the shared typ
        /// instance, depending on klone.
        /// </summary>
        public void FinnLeggtilStøynivå(Parametertype typ, bool klone, double verdi)
        {
            Støynivå lvl = FinnNivå(typ.parameternavn);
            if (lvl == null)
            {
                lvl = new Støynivå(Guid.NewGuid().ToByteArray(), verdi, klone ? typ.Clone() : typ);
                nivå.Add(lvl);
            }
            else
            {
                lvl.verdi = verdi;
            }
        }
        /// <summary>
        /// Creates the spectrum with a fresh GUID only when none of that type exists. The values
        /// are then written in either case, passing the dB flag through unchanged.
        /// </summary>
        public void FinnLeggtilSpekter(enSpektertype typ, double[] spek, bool dB)
        {
            Spekter spk = FinnSpekter(typ);
            if (spk == null)
            {
                spk = new Spekter(Guid.NewGuid().ToByteArray(), typ);
                spekter.Add(spk);
            }
            spk.setSpekterverdier(spek, dB);
        }
        /// <summary>
        /// Walks backwards so that RemoveAt never shifts an element that has not been visited yet.
        /// Names not in keepers are removed; this check uses an exact, case-sensitive match, unlike
        /// FinnNivå. For duplicate names, the last occurrence survives. Example: with [A, B, A] and
        /// keepers {A}, i=2 keeps A, i=1 removes B, and i=0 removes the duplicate A.
        /// </summary>
        public void FjernGamleStøynivå(List<string> keepers)
        {
            Dictionary<string, bool> exists = new Dictionary<string, bool>();
            for (int i = nivå.Count - 1; i >= 0; i--)
            {
                if (!keepers.Contains(nivå[i].type.parameternavn))
                {
                    nivå.RemoveAt(i);
                    continue;
                }
                if (exists.ContainsKey(nivå[i].type.parameternavn))
                {
                    nivå.RemoveAt(i);
                    continue;
                }
                exists.Add(nivå[i].type.parameternavn, true);
            }

        }
        //-----------------------------------------------------------------
        public byte[] Save()
        {
            List<byte[]> bNiv = new List<byte[]>();
            List<byte[]> bSpk = new List<byte[]>();

            int len = 0, i, n = 0;
            // The header takes 8 bytes for the two int version numbers and 16 for the GUID.
            len += 8 + 16;

            // Støynivå
            len += 4;
            // Each list costs 4 bytes for its count plus, for every item, a 4-byte length prefix
            // and the item bytes. Two levels of 10 and 12 bytes therefore need 4 + 14 + 16 = 34
            // bytes. The total must match exactly what the Put calls below write.
            for (i = 0; i < Nivå.Count; i++)
            {
                byte[] b = Nivå[i].Save();
                bNiv.Add(b);
                len += 4 + b.Length;
            }

            // Spekter
            len += 4;
            for (i = 0; i < Spekter_.Count; i++)
            {
                byte[] b = Spekter_[i].Save();
                bSpk.Add(b);
                len += 4 + b.Length;
            }

            // The write order is version, GUID, levels, spectra. Load reads in the same order, so
            // the two methods must change together.
            byte[] bytes = new byte[len];
            CU.PutBytesInt(bytes, ref n, VERSIONMAIN);
            CU.PutBytesInt(bytes, ref n, VERSIONSUB);

            CU.PutBytesHash(bytes, ref n, Guid_);

            CU.PutBytesLstBytes(bytes, ref n, bNiv);
            CU.PutBytesLstBytes(bytes, ref n, bSpk);

            return bytes;

        }
        //--------------------------------------------------------------------------
        public static Støy Load(byte[] bytes, bool NewGUID)
        {

            Støy lt;

            int n = 0;

            // Versjonsnummer ikke i bruk ennå!
            CU.GetBytesInt(bytes, ref n);
            CU.GetBytesInt(bytes, ref n);

            byte[] id = CU.GetBytesHash(bytes, ref n);
            // With NewGUID the stored id is ignored. The flag is also passed to every child's
            // Load, so the whole loaded tree gets fresh ids, as needed when a copy must not
            // collide with the source.
            if (NewGUID)
            {
                id = Guid.NewGuid().ToByteArray();
            }
            lt = new Støy(id);
            // The lists are filled with notifications suppressed, then the flag is cleared before
            // the object is returned.
            lt._IsUpdating = true;

            List<byte[]> bytStøyniv;
            CU.GetBytesLstBytes(bytes, ref n, out bytStøyniv);

            int count = bytStøyniv.Count;

            int i;
            for (i = 0; i < count; i++)
            {
                lt.Nivå.Add(Støynivå.Load(bytStøyniv[i], NewGUID));
            }

            List<byte[]> bytSpekter;
            CU.GetBytesLstBytes(bytes, ref n, out bytSpekter);

            count = bytSpekter.Count;

            for (i = 0; i < count; i++)
            {
                lt.Spekter_.Add(Spekter.Load(bytSpekter[i], NewGUID));
            }

            lt._IsUpdating = false;

            return lt;

        }
        //-----------------------------------------------------------------
        public Støy Clone()
        {

            // Unlike Load with NewGUID, the copy keeps the same GUID. The children are copied
            // through their own Clone methods, and the copy starts with no PropertyChanged
            // subscribers.
            Støy lt = new Støy(Guid_);
            lt._IsUpdating = true;

            int i;

            for (i = 0; i < Nivå.Count; i++)
            {
                lt.Nivå.Add(Nivå[i].Clone());
            }
            for (i = 0; i < Spekter_.Count; i++)
            {
                lt.Spekter_.Add(Spekter_[i].Clone());
            }

            lt._IsUpdating = false;

            return lt;

        }
        //-----------------------------------------------------------------
        public void Merge(Støy other, enFletting fletting, bool atomic, enDatabredde bredde)
        {

            // Maps each existing child's GUID hash to its list index. A duplicate GUID within this
            // instance makes Add throw.
            Dictionary<string, int> current = new Dictionary<string, int>();
            string id;
            int i;


            // Only Oppdater is supported. Any other mode throws before any state is touched.
            if (fletting != enFletting.Oppdater)
            {
                throw new Exception("Flettemetode '" + clsInMod.enFletting2Str(fletting) + "' er ikke implementert");
            }

            _IsUpdating = true;

            // Atomic mode discards this instance's children and adopts the other instance's child
            // objects themselves rather than copies. Afterwards both instances' lists refer to the
            // same objects.
            if (atomic)
            {
                Nivå.Clear();
                for (i = 0; i < other.Nivå.Count; i++)
                {
                    other.Nivå[i].ClearNotify();
                    Nivå.Add(other.Nivå[i]);
                }

                Spekter_.Clear();
                for (i = 0; i < other.Spekter_.Count; i++)
                {
                    other.Spekter_[i].ClearNotify();
                    Spekter_.Add(other.Spekter_[i]);
                }
            }
            else
            {
                // Nivå

                for (i = 0; i < Nivå.Count; i++)
                    current.Add(CU.Bytes2Hash(Nivå[i].guid), i);

                // Children matched by GUID are merged in place. Children that exist only in the
                // other instance are appended. Children that exist only here are kept.
                for (i = 0; i < other.Nivå.Count; i++)
                {
                    id = CU.Bytes2Hash(other.Nivå[i].guid);
                    if (current.ContainsKey(id))
                    {
                        Nivå[current[id]].Merge(other.Nivå[i], fletting, bredde);
                    }
                    else
                    {
                        other.Nivå[i].ClearNotify();
                        Nivå.Add(other.Nivå[i]);
                    }
                }

                // The dictionary is reused for spectra. It must be cleared because level and
                // spectrum indexes refer to different lists.
                current.Clear();
                for (i = 0; i < Spekter_.Count; i++)
                    current.Add(CU.Bytes2Hash(Spekter_[i].guid), i);

                for (i = 0; i < other.Spekter_.Count; i++)
                {
                    id = CU.Bytes2Hash(other.Spekter_[i].guid);
                    if (current.ContainsKey(id))
                    {
                        Spekter_[current[id]].Merge(other.Spekter_[i], fletting, bredde);
                    }
                    else
                    {
                        other.Spekter_[i].ClearNotify();
                        Spekter_.Add(other.Spekter_[i]);
                    }
                }

            }

            _IsUpdating = false;

        }
        //-----------------------------------------------------------------
        public static void GetFields(enDatabredde bredde, out List<string> felt, out List<OleDbType> typ, out List<int> len)
        {

            // The four fields form parallel lists: name, OleDb type and length. The binary GUID
            // columns have length 16, and the integer column has length 0. Below CompleteModel all
            // three lists are empty. GetTable registers this method as the field delegate for
            // "stoy".
            felt = new List<string>();
            typ = new List<OleDbType>();
            len = new List<int>();

            if (bredde < enDatabredde.CompleteModel) return;

            felt.Add("id");
            typ.Add(OleDbType.Binary);
            len.Add(16);

            felt.Add("bygningselement");
            typ.Add(OleDbType.Binary);
            len.Add(16);

            felt.Add("lovligeMalenheterForStoy");
            typ.Add(OleDbType.Integer);
            len.Add(0);

            felt.Add("utesituasjon");
            typ.Add(OleDbType.Binary);
            len.Add(16);

        }
        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {

            // Registers this object's GUID hash under the "stoy" category, then lets every child
            // register its own. Dictionary.Add throws if the same GUID is already present in that
            // category.
            string category = "stoy";
            if (!IDlst.ContainsKey(category))
            {
                IDlst.Add(category, new Dictionary<string, bool>());
            }
            IDlst[category].Add(CU.Bytes2Hash(Guid_), true);

            int i;

            for (i = 0; i < Nivå.Count; i++)
            {
                Nivå[i].GetAllIDs(IDlst);
            }

            for (i = 0; i < Spekter_.Count; i++)
            {
                Spekter_[i].GetAllIDs(IDlst);
            }

        }

        /// <summary>
        /// Below CompleteModel nothing is loaded, and true is returned so the caller continues.
        /// Rows are selected in two ways: through bygningselement for building elements in the
        /// filtered buildings, and through utesituasjon to fasadepunkt for the filtered buildings.
        /// The first query creates the "stoy" table and the second adds to it.
        /// </summary>
        public static bool GetTable(clsDataIO dbconn, enDatabredde bredde, string filter, bool BrukByggedit, string byggedit,
                  Dictionary<string, System.Data.DataTable> tables,
                  Dictionary<string, dlgGetDBFields> tabflds,
                  Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                  System.Data.DataSet ds,
                  System.Data.IDbDataAdapter adapt,
                  System.Collections.Concurrent.ConcurrentQueue<typError> Errors)
        {

            if (bredde < enDatabredde.CompleteModel) return true;

            System.Text.StringBuilder sb = new System.Text.StringBuilder(1000);
            string tablename;

            tablename = "stoy";

            try
            {
                string sl;

                System.Data.DataTable dt;

                List<string> felt;
                List<OleDbType> typ;
                List<int> len;

                GetFields(bredde, out felt, out typ, out len);

                sb.Append("SELECT " + tablename + ".*");
                // sl keeps only the "SELECT stoy.*" prefix so that the second query can start from
                // it.
                sl = sb.ToString();

                sb.Append(" FROM Stoy WHERE ");
                sb.Append("EXISTS (SELECT NULL FROM Bygningselement WHERE Stoy.bygningselement = Bygningselement.id AND ");
                sb.Append(clsDatabase.GetSqlEndClause("Bygningselement.bygning", filter, byggedit, !BrukByggedit));
                sb.Append(")");
                if (!dbconn.GetRecordset(sb.ToString(), tablename, ds, adapt, out dt))
                {
                    dbconn.GetErrors(Errors);
                    return false;
                }

                sb = new StringBuilder(1000);
                sb.Append(sl);

                sb.Append(" FROM Stoy WHERE ");
                sb.Append("EXISTS (SELECT NULL FROM Utesituasjon WHERE Stoy.utesituasjon = Utesituasjon.id AND EXISTS (SELECT NULL FROM Fasadepunkt WHERE Utesituasjon.fasadepunkt = Fasadepunkt.id AND ");
                sb.Append(clsDatabase.GetSqlEndClause("Fasadepunkt.bygning", filter, byggedit, !BrukByggedit));
                sb.Append("))");

                if (!dbconn.AddRecordset(sb.ToString(), tablename, ds, adapt))
                {
                    dbconn.GetErrors(Errors);
                    return false;
                }

                // After both queries succeed, the table, its field delegate and a GUID index for
                // the id, bygningselement and utesituasjon columns are registered under "stoy".
                // The update methods look rows up through that index.
                tables.Add(tablename, dt);
                tabflds.Add(tablename, new dlgGetDBFields(GetFields));

                Dictionary<string, Dictionary<string, List<int>>> idx = new Dictionary<string, Dictionary<string, List<int>>>();

                tabidcs.Add(tablename, idx);

                clsDatabase.GetGuidIDX(dt, idx, new List<string>() { "id", "bygningselement", "utesituasjon" });

                return true;
            }
            catch (Exception ex)
            {
                // Errors are queued under the shared lock, and false tells the caller that loading
                // failed.
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, ex, "Feil ved fylling av tabell '" + tablename + "'", tablename);
                }
                return false;
            }
        }

        public bool UpdateDBTable(
                  object parent,
                  Konfigurasjon konfig,
                  int idx,
                  Dictionary<string, System.Data.DataTable> tables,
                  Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                  enDatabredde bredde,
                  System.Collections.Concurrent.ConcurrentQueue<typError> Errors)
        {

            string tablename;
            string id = "";

            tablename = "stoy";

            try
            {
                // Without a loaded "stoy" table there is nothing to write, so this counts as
                // success.
                if (!tables.ContainsKey(tablename))
                {
                    return true;
                }

                System.Data.DataTable dt = tables[tablename];

                System.Data.DataRow dr;
                Dictionary<string, Dictionary<string, List<int>>> idxs = tabidcs[tablename];

                id = CU.Bytes2Hash(Guid_);

                // An existing row is reused. Otherwise a new row is appended, and its index is
                // recorded first as the current row count; with 5 rows the new row gets index 5.
                // The id column is written only when the row is created.
                if (idxs["id"].ContainsKey(id))
                {
                    dr = dt.Rows[idxs["id"][id][0]];
                }
                else
                {
                    idxs["id"].Add(id, new List<int>() { dt.Rows.Count });

                    dr = dt.NewRow();
                    dt.Rows.Add(dr);

                    clsDatabase.Obj2TabCol(dr, "id", Guid_);
                }


                clsDatabase.Obj2TabCol(dr, "lovligeMalenheterForStoy", konfig.lovligeEnheterStøy.id);

                // The parent decides which foreign key is filled, and the other is set to DBNull,
                // so a row links to a building element or an outdoor situation, never both. Any
                // other parent throws, which the catch turns into false.
                Bygningselement bel = parent as Bygningselement;
                Utesituasjon ute = parent as Utesituasjon;
                if (bel != null)
                {
                    clsDatabase.Obj2TabCol(dr, "bygningselement", bel.guid);
                    clsDatabase.Obj2TabCol(dr, "utesituasjon", DBNull.Value);
                }
                else if (ute != null)
                {
                    clsDatabase.Obj2TabCol(dr, "bygningselement", DBNull.Value);
                    clsDatabase.Obj2TabCol(dr, "utesituasjon", ute.guid);
                }
                else
                {
                    throw new Exception("Foreldre-objekt er null!");
                }

                int i;

                // Children write their own rows with this object as parent, using their list
                // position as index. The first failure stops the loop and returns false.
                for (i = 0; i < Spekter_.Count; i++)
                {
                    if (!Spekter_[i].UpdateDBTable(this, i, tables, tabidcs, bredde, Errors)) return false;
                }

                for (i = 0; i < Nivå.Count; i++)
                {
                    if (!Nivå[i].UpdateDBTable(konfig, this, i, tables, tabidcs, bredde, Errors)) return false;
                }

                return true;

            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, ex,
                                "Feil ved oppdatering av " + tablename.ToLower() + " # " + idx.ToString() + " [" + id + "] i tabell",
                                tablename);
                }
                return false;
            }
        }

        public bool UpdateFromTable(
                  Konfigurasjon konfig,
                  int idx,
                  Dictionary<string, System.Data.DataTable> tables,
                  Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
                  enDatabredde bredde,
                  int DBverM, int DBverS,
                  System.Collections.Concurrent.ConcurrentQueue<typError> Errors)
        {

            string tablename;
            string id = "";

            tablename = "stoy";

            try
            {
                // A missing "stoy" table is treated as nothing to read.
                if (!tables.ContainsKey(tablename))
                {
                    return true;
                }

                System.Data.DataTable dt = tables[tablename];

                _IsUpdating = true;

                System.Data.DataRow dr;
                Dictionary<string, Dictionary<string, List<int>>> idxs = tabidcs[tablename];

                id = CU.Bytes2Hash(Guid_);

                // This object's row must already be indexed. Otherwise the exception is caught,
                // queued and reported as false.
                if (idxs["id"].ContainsKey(id))
                {
                    dr = dt.Rows[idxs["id"][id][0]];
                }
                else
                {
                    throw new Exception("Finner ikke data for " + tablename + " med id " + id);
                }

                int i;
                int j;

                string child = "stoyniva";
                // The child table's index under "stoy" lists the row numbers of children belonging
                // to this id. Each child is created with its stored id and then reads its own
                // fields. Because the new child is addressed as Nivå[i], the list must be empty
                // when this method starts.
                if (tabidcs[child][tablename].ContainsKey(id))
                {
                    for (i = 0; i < tabidcs[child][tablename][id].Count; i++)
                    {
                        byte[] lid = (byte[])tables[child].Rows[tabidcs[child][tablename][id][i]]["id"];
                        Nivå.Add(new Støynivå(lid));
                        if (!Nivå[i].UpdateFromTable(konfig, i, tables, tabidcs, bredde, DBverM, DBverS, Errors))
                        {
                            return false;
                        }
                    }
                }

                child = "spekter";
                if (tabidcs[child][tablename].ContainsKey(id))
                {
                    for (i = 0; i < tabidcs[child][tablename][id].Count; i++)
                    {
                        System.Data.DataRow tr = tables[child].Rows[tabidcs[child][tablename][id][i]];
                        byte[] lid = (byte[])tr["id"];
                        // The spectrum type is read from the row first because the Spekter
                        // constructor needs it. The stored integer is converted to enSpektertype
                        // through Enum.ToObject.
                        clsDatabase.TabCol2Enm(tr, "spektertype", out j);
                        enSpektertype typ = (enSpektertype)Enum.ToObject(typeof(enSpektertype), j);
                        Spekter_.Add(new Spekter(lid, typ));
                        if (!Spekter_[i].UpdateFromTable(i, tables, tabidcs, bredde, DBverM, DBverS, Errors))
                        {
                            return false;
                        }
                    }
                }


                return true;

            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, ex,
                                "Feil ved oppdatering av " + tablename.ToLower() + " med id " + id,
                                tablename);
                }
                return false;
            }
            finally
            {
                // Runs on every exit, including the early return false and the catch, so
                // notifications are always re-enabled.
                _IsUpdating = false;
            }
        }
    }
}
