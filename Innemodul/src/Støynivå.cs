/*
 * Holds one noise level: a GUID, a numeric value and a Parametertype that names its unit, and
 * re-raises changes to either as PropertyChanged events. Every path that sets the value through
 * the constructor or the setter turns NaN, infinity or anything below -200 into -999, and Merge
 * treats -999 as "no value". Save and Load turn the object into a versioned byte array and back
 * through the CU helpers, and Clone copies it with the same GUID. The database methods must run in
 * order: GetTable loads the "stoyniva" rows and builds a GUID index, then UpdateDBTable writes
 * this object into its row or UpdateFromTable reads it back, both finding the row through that
 * index and mapping the unit through the configured list of noise units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using Microsoft.VisualBasic;
using CommonUtils;
using System.Runtime.ConstrainedExecution;
using Microsoft.VisualBasic.Logging;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Data.Common;
using GeoUtils;



namespace Innemodul
{
    /// <summary>
    /// Andre støynivåer i et bygningsteknisk objekt
    /// </summary>
    public class Støynivå : INotifyPropertyChanged, IHarGUID
    {
        /// <summary>
        /// Main and sub version are the first two ints of every Save output.
        /// </summary>
        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 0;

        #region "variable deklarasjoner"
        /// <summary>
        /// Identity bytes; the constructors reject null, and ResetGuid or Load with NewGUID replace
        /// them with a fresh 16-byte Guid.
        /// </summary>
        private Byte[] Guid_;
        /// <summary>
        /// Starts as a Parametertype built from -1, so the constructor has an object to subscribe
        /// to; the type setter, Load and UpdateFromTable replace it.
        /// </summary>
        private Parametertype Type_ = new Parametertype(-1);
        /// <summary>
        /// -999 is the value every normalization falls back to, and Merge skips a source whose
        /// value is -999.
        /// </summary>
        private double Verdi= -999;

        #endregion

        #region "constructor & property deklarasjoner"

        /// <summary>
        /// Lager et støynivåobjekt med nydefinert ID
        /// </summary>
        public Støynivå(byte[] GUID)
        {
            // Only null is rejected; the array reference itself is stored, so later changes to the
            // caller's array show up in this object's GUID.
            if (GUID == null) throw new ArgumentNullException("GUID", "GUID kan ikke være tom");
            Guid_ = GUID;
            // After subscribing, any change inside the type is re-raised on this object as "type".
            Type_.PropertyChanged += Type__PropertyChanged;
        }

        /// <summary>
        /// Lager et støynivåobjekt med eksisterende ID og data
        /// </summary>
        public Støynivå(byte[] GUID, double vrd, Parametertype typ)
        {
            if (GUID == null) throw new ArgumentNullException("GUID", "GUID kan ikke være tom");
            if (typ == null) throw new ArgumentNullException("typ", "Type kan ikke være tom");
            Guid_ = GUID;
            // Same normalization as the verdi setter: vrd = -250 gives -999, vrd = -200 and vrd =
            // -30 are kept.
            if (double.IsNaN(vrd) || double.IsInfinity(vrd)) Verdi = -999;
            else
            {
                Verdi = vrd;
                if (Verdi < -200) Verdi = -999;
            }
            // The given Parametertype object is stored without cloning, so it is shared with the
            // caller.
            Type_ = typ;
            Type_.PropertyChanged += Type__PropertyChanged;
        }


        public byte[] guid { get { return Guid_; } }

        /// <summary>
        /// Gives a new random 16-byte identity; GetAllIDs and the database index key on this GUID,
        /// so afterwards the object no longer finds a row stored under its old GUID.
        /// </summary>
        public void ResetGuid()
        {
            Guid_ = System.Guid.NewGuid().ToByteArray();
        }

        public Parametertype type
        {
            get
            {
                return Type_;
            }
            set
            {
                // Assigning the object already held does nothing and raises no event.
                if ((Type_ != value)) 
                {
                    if (value == null) throw new ArgumentNullException("type", "Type kan ikke være tom");
                    value.ClearNotify();
                    // The handler is removed from the old type before the field changes; otherwise
                    // later edits to the discarded object would still raise "type" here.
                    Type_.PropertyChanged -= Type__PropertyChanged;
                    Type_ = value;
                    Type_.PropertyChanged += Type__PropertyChanged;
                    NotifyPropertyChanged("type");
                }
            }
        }

        /// <summary>
        /// Every change inside the current type, whatever property it concerns, reaches listeners
        /// as a single "type" change.
        /// </summary>
        private void Type__PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("type");
        }

        public double verdi
        {
            get
            {
                return Verdi;
            }
            set
            {

                // The test uses the raw input, so setting -500 while the value is already -999
                // still passes, normalizes back to -999 and raises "verdi" again.
                if (Verdi != value)
                {
                    // NaN and infinity become -999; after that, any value below -200 also becomes
                    // -999, while -200 itself is kept.
                    if (double.IsNaN(value) || double.IsInfinity(value)) Verdi = -999;
                    else
                    {
                        Verdi = value;
                        if (Verdi < -200) Verdi = -999;
                    }
                    NotifyPropertyChanged("verdi");
                }
            }
        }

        #endregion

        #region "funksjoner"

        #region "Events"

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Removes every handler at once, including those attached by other objects.
        /// </summary>
        public void ClearNotify()
        {
            PropertyChanged = null;
        }

        private void NotifyPropertyChanged(String name)
        {
            // The event field is null when nobody has subscribed or after ClearNotify, so raising
            // it needs this check.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region "Lagring/lesing/klon/merge"

        /// <summary>
        /// Frigjør et byte-array med data som beskriver objektet
        /// </summary>
        /// <returns></returns>
        public byte[] Save()
        {
            // The type is saved first because its byte length decides the size of the output
            // buffer.
            byte[] f = Type_.Save();
            // The 32 bytes cover the fixed fields written below, and 4 + (4 + f.Length) covers the
            // one-element list that carries the type bytes.
            int len = 32 + (4 + (4 + f.Length));
            int pos = 0;
            byte[] ret = new byte[len];
            // The write order here must match Load exactly: version, subversion, GUID, value, then
            // the list holding the type.
            CU.PutBytesInt(ret, ref pos, VERSIONMAIN);
            CU.PutBytesInt(ret, ref pos, VERSIONSUB);

            CU.PutBytesHash(ret, ref pos, Guid_);
            CU.PutBytesDouble(ret, ref pos, Verdi);

            List<byte[]> lst = new List<byte[]>();
            lst.Add(f);
            CU.PutBytesLstBytes(ret, ref pos, lst);

            return ret;
        }

        /// <summary>
        /// Genererer Støynivå-objekt fra data-array som er hentet tidligere med objektets .Save()-funksjon
        /// </summary>
        /// <param name="bytes">Data som beskriver objektet</param>
        /// <param name="NewGUID">True: GUID skrives over, False: beholdes</param>
        /// <returns></returns>
        public static Støynivå Load(byte[] bytes, bool NewGUID)
        {
            int pos = 0;
            int ver = CU.GetBytesInt(bytes, ref pos);
            int sub = CU.GetBytesInt(bytes, ref pos);

            // The stored GUID is always read, even when NewGUID is true, so that pos moves past it
            // to the value.
            byte[] Guid = CU.GetBytesHash(bytes, ref pos);
            if (NewGUID)
            {
                Guid = System.Guid.NewGuid().ToByteArray();
            }

            // The one-argument constructor is used, so Type_ holds the -1 placeholder until it is
            // replaced below.
            Støynivå ret = new Støynivå(Guid);
            // The value goes straight into the field, so it is neither normalized nor announced
            // with PropertyChanged.
            ret.Verdi = CU.GetBytesDouble(bytes, ref pos);

            List<byte[]> lst;
            CU.GetBytesLstBytes(bytes, ref pos, out lst);
            // The handler is detached from the placeholder before it is replaced, so the discarded
            // object holds no handler pointing here.
            ret.Type_.PropertyChanged -= ret.Type__PropertyChanged;
            // Only the first element of the list is read.
            ret.Type_ = Parametertype.Load(lst[0]);
            ret.Type_.PropertyChanged += ret.Type__PropertyChanged;

            return ret;
        }

        /// <summary>
        /// Genererer en kopi av objektet
        /// </summary>
        public Støynivå Clone()
        {
            // The copy keeps the same GUID but gets a cloned type, so changes inside one copy's
            // type never reach the other. It goes through the checking constructor, so a raw value
            // below -200 comes out as -999.
            Støynivå ret = new Støynivå(Guid_, Verdi, Type_.Clone());
            return ret;
        }

        /// <summary>
        /// Flétter sammen med medsendt objekt
        /// </summary>
        /// <param name="other">Objekt som skal flettes med</param>
        /// <param name="fletting">Metode som legges til grunn ved flettingen: Oppdater: Utfør overskriving med verdi i argumentet</param>
        public void Merge(Støynivå other, enFletting fletting, enDatabredde bredde)
        {
            // Only Oppdater is handled; every other mode throws with the mode's name in the
            // message.
            if (fletting == enFletting.Oppdater)
            {
                // Value and type are taken together or not at all: other.Verdi = 55 overwrites
                // this value and merges the type, while other.Verdi = -999 leaves both unchanged.
                if (other.Verdi != -999) // Støy verdi kan kun settes
                {
                    Verdi = other.Verdi;
                    // Catches source values below -200 that reached the field without
                    // normalization, for instance through Load.
                    if (Verdi < -200) Verdi = -999;
                    Type_.Merge(other.Type_, fletting, bredde);
                }
            }
            else throw new Exception("Flettemetode '" + clsInMod.enFletting2Str(fletting) + "' er ikke implementert");
        }

        #endregion

        #region Database

        /// <summary>
        /// Describes the stoyniva columns as three parallel lists of name, OleDb type and length,
        /// with 0 used for the fixed-size columns. For widths below B1 all three lists come back
        /// empty.
        /// </summary>
        public static void GetFields(enDatabredde bredde, out List<string> felt, out List<OleDbType> typ, out List<int> len)
        {
            felt = new List<string>();
            typ = new List<OleDbType>();
            len = new List<int>();
            if (bredde < enDatabredde.B1)
            {
                return;
            }
            // id and stoy are 16-byte GUIDs, the object's own and its parent Støy's as
            // UpdateDBTable writes them; typ holds the configured unit id.
            felt.Add("id");
            typ.Add(OleDbType.Binary);
            len.Add(16);
            felt.Add("stoy");
            typ.Add(OleDbType.Binary);
            len.Add(16);
            felt.Add("typ");
            typ.Add(OleDbType.Integer);
            len.Add(0);
            felt.Add("verdi");
            typ.Add(OleDbType.Double);
            len.Add(0);
            return;
        }

        /// <summary>
        /// Registers this GUID under "stoyniva". Dictionary.Add throws if the same GUID is already
        /// there, for instance when a clone with the same GUID was registered first.
        /// </summary>
        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            string tablenavn = "stoyniva";
            if (!IDlst.ContainsKey(tablenavn))
                IDlst.Add(tablenavn, new Dictionary<string, bool>());
            IDlst[tablenavn].Add(CU.Bytes2Hash(Guid_), true);
        }

        /// <summary>
        /// Fills the shared "stoyniva" table in two queries: rows whose Stoy belongs to a building
        /// element of a matching building, then rows whose Stoy belongs to an outdoor situation of
        /// a facade point of a matching building. Widths below B1 return true without registering
        /// the table, so the later update methods find no table and do nothing.
        /// </summary>
        public static bool GetTable(clsDataIO dbconn, enDatabredde bredde, string filter, bool BrukByggedit, string byggedit, Dictionary<string, DataTable> tables, Dictionary<string, dlgGetDBFields> tabflds, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, DataSet ds, IDbDataAdapter adapt, ConcurrentQueue<typError> Errors)
        {
            if (bredde < enDatabredde.B1)
            {
                return true;
            }
            StringBuilder sb = new StringBuilder(1000);
            string tabnavn = "stoyniva";
            try
            {
                List<string> felt;
                List<OleDbType> typ;
                List<int> len;
                GetFields(bredde, out felt, out typ, out len);

                sb.Append("SELECT " + tabnavn + ".*");
                // cmd1 keeps just the SELECT part so the second query can reuse it with a
                // different FROM and WHERE.
                string cmd1 = sb.ToString();
                sb.Append(" FROM Stoyniva WHERE ");
                sb.Append("EXISTS (SELECT NULL FROM Stoy WHERE Stoyniva.stoy = Stoy.id" +
                    " AND EXISTS (SELECT NULL FROM Bygningselement WHERE Stoy.bygningselement = Bygningselement.id AND ");
                sb.Append(clsDatabase.GetSqlEndClause("Bygningselement.bygning", filter, byggedit, !BrukByggedit));
                sb.Append("))");

                DataTable tab;
                // GetRecordset returns the table, and AddRecordset gets the same table name and
                // DataSet; either failure copies the connection's errors into Errors and stops.
                if (!dbconn.GetRecordset(sb.ToString(), tabnavn, ds, adapt, out tab))
                {
                    dbconn.GetErrors(Errors);
                    return false;
                }

                sb = new StringBuilder(1000);
                sb.Append(cmd1);
                sb.Append(" FROM Stoyniva WHERE ");
                sb.Append("EXISTS (SELECT NULL FROM Stoy WHERE Stoyniva.stoy = Stoy.id" +
                    " AND EXISTS (SELECT NULL FROM Utesituasjon WHERE Stoy.utesituasjon = Utesituasjon.id" +
                    " AND EXISTS (SELECT NULL FROM Fasadepunkt WHERE Utesituasjon.fasadepunkt = Fasadepunkt.id AND ");
                sb.Append(clsDatabase.GetSqlEndClause("Fasadepunkt.bygning", filter, byggedit, !BrukByggedit));
                sb.Append(")))");

                if (!dbconn.AddRecordset(sb.ToString(), tabnavn, ds, adapt))
                {
                    dbconn.GetErrors(Errors);
                    return false;
                }

                // The table is registered only after both queries succeed; tables.Add throws on a
                // name that is already present, and the catch reports that as an error.
                tables.Add(tabnavn, tab);
                // GetFields is stored as a delegate so the column layout can be asked for later by
                // table name.
                tabflds.Add(tabnavn, new dlgGetDBFields(GetFields));

                Dictionary<string, Dictionary<string,List<int>>> ind = new Dictionary<string, Dictionary<string, List<int>>>();
                tabidcs.Add(tabnavn, ind);

                // Indexes rows by the GUID text in both id and stoy; the update methods look up
                // positions in ind["id"].
                clsDatabase.GetGuidIDX(tab, ind, new List<string>(new string[] { "id", "stoy" }));
                return true;
            }
            catch (Exception f)
            {
                // SetError runs under the shared clsInMod.SignalLock, as in every catch in this
                // class.
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, f, "Feil ved fylling av tabell '" + tabnavn + "'", tabnavn);
                }
                return false;
            }
        }

        public bool UpdateDBTable(Konfigurasjon konfig, Støy parent, int idx, Dictionary<string, DataTable> tables, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde, ConcurrentQueue<typError> Errors)
        {
            string tabnavn = null;
            string idtxt = "";
            try
            {
                tabnavn = "stoyniva";
                // A missing table means GetTable did not register it, for example for widths below
                // B1, so nothing is written and the call counts as success.
                if (!tables.ContainsKey(tabnavn)) return true;
                DataTable tab = tables[tabnavn];

                Dictionary<string, Dictionary<string, List<int>>> ind = tabidcs[tabnavn];

                idtxt = CU.Bytes2Hash(Guid_);
                DataRow r;
                // An existing row is found through the first position in its index entry;
                // otherwise a new row is appended and indexed.
                if (ind["id"].ContainsKey(idtxt))
                {
                    r = tab.Rows[ind["id"][idtxt][0]];
                }
                else
                {
                    // The position is recorded as the row count before the add: with 5 rows the
                    // new row gets index 5, which is where Rows.Add puts it.
                    ind["id"].Add(idtxt, new List<int>(new int[] { tab.Rows.Count }));
                    r = tab.NewRow();
                    tab.Rows.Add(r);
                    clsDatabase.Obj2TabCol(r, "id", Guid_);
                }
                // These columns are written for both new and existing rows, so an existing row is
                // overwritten with the current parent, unit and value.
                clsDatabase.Obj2TabCol(r, "stoy", parent.guid);
                // The unit is found by name in the configuration, and the configuration's id is
                // stored rather than any id on Type_ itself.
                Parametertype parm = konfig.lovligeEnheterStøy.FinnParameter(Type_.parameternavn);
                if (parm == null) throw new Exception("Ukjent navn for støyenhet");
                clsDatabase.Obj2TabCol(r, "typ", parm.id);
                clsDatabase.Obj2TabCol(r, "verdi", Verdi);
                return true;
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock)
                {
                    // tabnavn is set at the top of the try so the message can use it; idx only
                    // labels the message.
                    CU.SetError(Errors, ex, "Feil ved oppdatering av " + tabnavn.ToLower() + " # " + idx.ToString() + " [" + idtxt + "] i tabell", tabnavn);
                }
                return false;
            }

        }

        public bool UpdateFromTable(Konfigurasjon konfig, int idx, Dictionary<string, DataTable> tables, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde, int DBverM, int DBverS, ConcurrentQueue<typError> Errors)
        {
            string tabnavn = null;
            string idtxt = "";
            try
            {
                tabnavn = "stoyniva";
                // As in UpdateDBTable, a missing table is treated as nothing to read.
                if (!tables.ContainsKey(tabnavn)) return true;
                DataTable tab = tables[tabnavn];

                Dictionary<string, Dictionary<string, List<int>>> ind = tabidcs[tabnavn];

                idtxt = CU.Bytes2Hash(Guid_);
                DataRow r;
                if (ind["id"].ContainsKey(idtxt))
                {
                    // Unlike UpdateDBTable, a GUID with no row is an error and nothing is changed.
                    r = tab.Rows[ind["id"][idtxt][0]];
                }
                else throw new Exception("Finner ikke data for " + tabnavn + " med id " + idtxt);

                int id = Int32.MinValue;
                // The typ column holds the configured unit id that UpdateDBTable wrote; it is
                // mapped back to the configuration's Parametertype.
                clsDatabase.TabCol2Int(r, "typ", ref id);
                Parametertype hjlp = konfig.lovligeEnheterStøy.FinnParameter(id);
                if (hjlp != null)
                {
                    Type_.PropertyChanged -= Type__PropertyChanged;
                    // Type_ becomes the configuration's own object, not a copy, so changes made to
                    // it through the configuration also raise "type" here.
                    Type_ = hjlp;
                    Type_.PropertyChanged += Type__PropertyChanged;
                }
                else throw new Exception("Ukjent ID-nummer for støyenhet");
                // The value is read into the field without an event; afterwards only the below
                // -200 rule is applied.
                clsDatabase.TabCol2Dbl(r, "verdi", ref Verdi);
                if (Verdi < -200) Verdi = -999;

                return true;
            }
            catch (Exception fe)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, fe, "Feil ved oppdatering av " + tabnavn.ToLower() + " med id " + idtxt, tabnavn);
                }
                return false;
            }

        }



        #endregion



        #endregion

    }
}
