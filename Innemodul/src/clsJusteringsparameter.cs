/*
 * Holds one adjustment parameter: a value, an adjustment kind, a parameter type and a list of
 * Kildeutvalgparameter children. It raises PropertyChanged for its own edits and also for changes
 * forwarded from the type object and the child list. Save and Load write and read the same state
 * as a versioned byte array, and Clone (same GUID) and CopyNew (fresh GUIDs) duplicate it. For the
 * database path, GetTable first loads the "justeringsparameter" rows and builds id indexes. After
 * that, UpdateDBTable writes this object's row and UpdateFromTable rebuilds the children from the
 * indexed "kildeutvalgparameter" rows. The _IsUpdating flag silences notifications while children
 * are added in bulk.
 */
using System;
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
    /// Numeric input of any of the six listed types is normalized to Double at construction, so
    /// code that casts Verdi can assume a boxed Double whenever VerdiType is Double.
    /// </summary>
    public class Justeringsparameter : INotifyPropertyChanged, IHarGUID
    {
        #region ---Public-events---

        /// <summary>
        /// Slår ut når et av egenskapene i objektet endres.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region ---Private-variabler---

        /// <summary>
        /// Versjon i Innemodul.dll der dette feltet ble lagt inn
        /// </summary>
        private const int VERSIONMAIN = 1;

        /// <summary>
        /// Versjon i Innemodul.dll der dette feltet ble lagt inn
        /// </summary>
        private const int VERSIONSUB = 0;

        /// <summary>
        /// GUID for objektet
        /// </summary>
        private byte[] Guid_;

        /// <summary>
        /// Datatype for parameterverdi
        /// </summary>
        private Type VerdiType;

        /// <summary>
        /// Parameterverdi
        /// </summary>
        private object Verdi;

        /// <summary>
        /// Hvorvidt objektet akkurat nå gjør interne oppdateringer
        /// </summary>
        private Boolean _IsUpdating;

        /// <summary>
        /// Måten parameteren justerer på
        /// </summary>
        private enJusteringstype Justeringstype = enJusteringstype.Absolutt;

        /// <summary>
        /// Liste med underparametre
        /// </summary>
        private SBindingList<Kildeutvalgparameter> Kildeutvalgparametre =
         new SBindingList<Kildeutvalgparameter>();

        /// <summary>
        /// Type for parameter
        /// </summary>
        private Parametertype Type_ = new Parametertype(-1);

        #endregion

        #region ---Konstruktører---

        /// <summary>
        /// Konstruktør
        /// </summary>
        /// <param name="GUID">GUID for objektet</param>
        /// <param name="vrd">Parameterverdi</param>
        public Justeringsparameter(byte[] GUID, Object vrd)
        {
            // Both arguments are required; without a non-null value there would be no runtime type
            // for VerdiType, and every later type check depends on it.
            if (GUID == null) { throw new ArgumentNullException("GUID", "GUID kan ikke være tom"); }
            if (vrd == null) { throw new ArgumentNullException("vrd", "Verdi kan ikke være tom"); }

            Guid_ = GUID;

            VerdiType = vrd.GetType();
            // Example: an Int32 5 or a Decimal 2.5m is stored as the double 5.0 or 2.5, and
            // VerdiType becomes Double rather than the argument's own type.
            if(VerdiType == typeof(Double) || VerdiType == typeof(Single) ||
             VerdiType == typeof(Decimal) || VerdiType == typeof(Int32) ||
             VerdiType == typeof(Int16) || VerdiType == typeof(Int64))
            {
                Verdi = Convert.ToDouble(vrd);
                VerdiType = typeof(Double);
            }
            else
            {
                // Any other type, such as String or Byte[], is kept by reference with its own
                // runtime type.
                Verdi = vrd;
            }

            // Changes to the child list and to the type object are forwarded as PropertyChanged,
            // so a listener on this object also sees edits made further down.
            Kildeutvalgparametre.ListChanged += Kildeutvalgparametre_ListChanged; ;
            Type_.PropertyChanged += Type__PropertyChanged;
        }
        /// <summary>
        /// Same as the first constructor, but it also takes the adjustment kind and the type, and
        /// it rejects a null type.
        /// </summary>
        public Justeringsparameter(byte[] GUID, Object vrd, enJusteringstype jtyp,
         Parametertype typ)
        {
            if (GUID == null) { throw new ArgumentNullException("GUID", "GUID kan ikke være tom"); }
            if (vrd == null) { throw new ArgumentNullException("vrd", "Verdi kan ikke være tom"); }
            if (typ == null) { throw new ArgumentNullException("typ", "Type kan ikke være tom"); }

            Guid_ = GUID;

            VerdiType = vrd.GetType();
            if(VerdiType == typeof(Double) || VerdiType == typeof(Single) ||
             VerdiType == typeof(Decimal) || VerdiType == typeof(Int32) ||
             VerdiType == typeof(Int16) || VerdiType == typeof(Int64))
            {
                Verdi = Convert.ToDouble(vrd);
                VerdiType = typeof(Double);
            }
            else
            {
                Verdi = vrd;
            }

            Justeringstype = jtyp;
            // Type_ is replaced before the subscription below, so the handler is attached to the
            // caller's object and not to the placeholder Parametertype(-1) from the field
            // initializer.
            Type_ = typ;

            Kildeutvalgparametre.ListChanged += Kildeutvalgparametre_ListChanged; ;
            Type_.PropertyChanged += Type__PropertyChanged;
        }

        #endregion

        #region ---Offentlige-egenskaper---

        /// <summary>
        /// GUID for objektet
        /// </summary>
        public byte[] guid
        {
            get { return Guid_; }
        }

        /// <summary>
        /// Datatype for parameterverdi
        /// </summary>
        public Type verdiType
        {
            get { return VerdiType; }
        }

        /// <summary>
        /// Parameterverdi
        /// </summary>
        public object verdi
        {
            get { return Verdi; }
            set
            {
                // A value is only accepted if its type matches the current kind: numeric onto
                // Double, String onto String, Byte[] onto Byte[]. Any other combination leaves
                // Verdi unchanged and raises nothing.
                if (value == null) { throw new ArgumentNullException("verdi", "Verdi kan ikke være tom"); }

                bool SignChange = false;
                Type typ = value.GetType();
                if(VerdiType == typeof(Double))
                {
                    if(typ == typeof(Double) || typ == typeof(Single) ||
                     typ == typeof(Decimal) || typ == typeof(Int32) ||
                     typ == typeof(Int16) || typ == typeof(Int64))
                    {
                        // Values are compared after conversion, so assigning Int32 2 when 2.0 is
                        // stored raises no event, while assigning 2.5f over 2.0 stores 2.5 and
                        // notifies.
                        if ((Double)Verdi != Convert.ToDouble(value))
                        {
                            Verdi = Convert.ToDouble(value);
                            VerdiType = Verdi.GetType();
                            NotifyPropertyChanged("verdi");
                        }
                    }
                }
                else if(VerdiType == typeof(String) && typ == typeof(String))
                {
                    if ((String)Verdi != (String)value)
                    {
                        // The string and byte-array branches only flag the change and let the
                        // shared block below store it. The numeric branch stores and notifies on
                        // its own.
                        SignChange = true;
                    }
                }
                else if(VerdiType == typeof(Byte[]) && typ == typeof(Byte[]))
                {
                    // Arrays are compared by content through CU.ByteArraysEqual, so a new array
                    // holding the same bytes is not treated as a change.
                    if (!CU.ByteArraysEqual((Byte[])Verdi, (Byte[])value))
                    {
                        SignChange = true;
                    }
                }

                if (SignChange)
                {
                    // The incoming reference is stored as is, so a caller that later modifies its
                    // byte array also changes this parameter's value.
                    Verdi = value;
                    VerdiType = Verdi.GetType();
                    NotifyPropertyChanged("verdi");
                }
            }
        }

        /// <summary>
        /// Måten parameteren justerer på
        /// </summary>
        public enJusteringstype justeringstype
        {
            get { return Justeringstype; }
            set
            {
                // Assigning the kind already held is a no-op and raises nothing.
                if (Justeringstype != value)
                {
                    Justeringstype = value;
                    NotifyPropertyChanged("justeringstype");
                }
            }
        }

        /// <summary>
        /// Liste med underparametre
        /// </summary>
        public SBindingList<Kildeutvalgparameter> kildeutvalgparametre
        {
            get { return Kildeutvalgparametre; }
        }
        private void Kildeutvalgparametre_ListChanged(object sender,  ListChangedEventArgs e)
        {
            // Every add, remove or item change in the child list is reported as a change of the
            // kildeutvalgparametre property.
            NotifyPropertyChanged("kildeutvalgparametre");
        }

        /// <summary>
        /// Type for parameter
        /// </summary>
        public Parametertype type
        {
            get { return Type_; }
            set
            {
                // Assigning the instance already held does nothing; a null is only rejected once
                // it has passed this check.
                if (Type_ != value)
                {
                    if (value == null) { throw new ArgumentNullException("type",
                     "Type kan ikke være tom"); }

                    // ClearNotify is called on the incoming type before this object subscribes.
                    // This cuts its links to a previous owner, in the same way as this class's own
                    // ClearNotify.
                    value.ClearNotify();

                    // The handler is moved from the old type to the new one, so the old object no
                    // longer triggers notifications here if it stays in use elsewhere.
                    Type_.PropertyChanged -= Type__PropertyChanged;
                    Type_ = value;
                    Type_.PropertyChanged += Type__PropertyChanged;

                    NotifyPropertyChanged("type");
                }
            }
        }
        private void Type__PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change inside the type is reported as a change of the type property
            // itself.
            NotifyPropertyChanged("type");
        }

        #endregion

        #region ---Offentlige-metoder---

        /// <summary>
        /// Brukes for å kutte koblinger til events fra en forelder dette objektet
        /// ikke lenger skal brukes av.
        /// </summary>
        public void ClearNotify()
        {
            // Setting the event field to null removes every subscriber at once. This object's own
            // handlers on its child list and type stay attached.
            PropertyChanged = null;
        }

        #endregion

        #region ---Private-metoder---

        /// <summary>
        /// Igangsetter eventen <code>PropertyChanged</code>
        /// </summary>
        /// <param name="name"></param>
        private void NotifyPropertyChanged(String name)
        {
            // While _IsUpdating is set, as in Load, CopyNew, Clone and UpdateFromTable while they
            // add children, notifications are dropped rather than queued. No event is raised
            // afterwards for those changes.
            if (_IsUpdating) { return; }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region ---Lagring-/-lesing---

        /// <summary>
        /// Lagrer objektet i en byte-array
        /// </summary>
        public byte[] Save()
        {
            List<byte[]> Parametere = new List<byte[]>();

            // Value and type are serialized first because their lengths are needed to size the
            // buffer.
            byte[] VerdiS = CU.ObjSave(Verdi);
            byte[] TypeS = Type_.Save();
            byte[] Kildeutvalgparametres;

            // The buffer size must equal exactly what the Put calls below write. The formula
            // counts a 4-byte prefix per block and 4 bytes per list and per int. Example with no
            // children, an 8-byte value and a 10-byte type: 24 + 4 + 12 + 14 + 4 + 4 = 62 bytes.
            int Length = 24 + 4 + (4 + VerdiS.Length) + (4 + TypeS.Length) + 4;

            int p = 0;

            Length += 4; // Kildeutvalgparametre.Count
            // Each child is serialized once and its bytes are kept in Parametere, so the size sum
            // and the written data come from the same arrays.
            foreach (Kildeutvalgparameter Kildeutvalgparameter in Kildeutvalgparametre)
            {
                Kildeutvalgparametres = Kildeutvalgparameter.Save();

                Parametere.Add(Kildeutvalgparametres);
                Length += 4 + Kildeutvalgparametres.Length;
            }

            byte[] ret = new byte[Length];

            // The field order here is the stored format, and Load reads it back in exactly this
            // sequence, so a change on one side must be mirrored on the other.
            CU.PutBytesInt(ret, ref p, VERSIONMAIN); // Slot for framtidige byteversjoner
            CU.PutBytesInt(ret, ref p, VERSIONSUB); // Slot for framtidige byteversjoner
            CU.PutBytesHash(ret, ref p, Guid_); // GUID
            // Value and type travel as a two-element list, with the value at index 0 and the type
            // at index 1; Load picks them apart by these indexes.
            CU.PutBytesLstBytes(ret, ref p, new List<Byte[]> { VerdiS, TypeS });
            // The enum is stored as its integer, so the order of enJusteringstype members is part
            // of the saved data.
            CU.PutBytesInt(ret, ref p, (int)Justeringstype); // Justeringstype
            CU.PutBytesLstBytes(ret, ref p, Parametere); // Kildeutvalgparametre

            return ret;
        }

        /// <summary>
        /// Oppretter en ny Justeringsparameter fra en byte-array
        /// </summary>
        /// <param name="bytes">byte-array å lese fra</param>
        /// <param name="NewGUID">Skal objektet ha ny GUID?</param>
        public static Justeringsparameter Load(byte[] bytes, bool NewGUID)
        {
            Justeringsparameter Ret;
            int p = 0;

            // Both version ints are read only to advance the position; their values do not affect
            // how the rest is parsed.
            CU.GetBytesInt(bytes, ref p); // Slot for framtidige byteversjoner
            CU.GetBytesInt(bytes, ref p); // Slot for framtidige byteversjoner
            byte[] Guid_ = CU.GetBytesHash(bytes, ref p);
            // With NewGUID the stored GUID is still read, so the position moves past it, and is
            // then replaced by a fresh one.
            if (NewGUID) { Guid_ = System.Guid.NewGuid().ToByteArray(); } // Ny GUID
            List<byte[]> Andre;
            CU.GetBytesLstBytes(bytes, ref p, out Andre);
            Parametertype Type_ = Parametertype.Load(Andre[1]);
            // Enum.ToObject does not check that the integer is a defined member, so an unknown
            // stored number yields a value outside the three named ones.
            enJusteringstype Justeringstype
                = (enJusteringstype)Enum.ToObject(typeof(enJusteringstype),
                    CU.GetBytesInt(bytes, ref p)); // Justeringstype
            // Going through the full constructor re-runs the null checks and the numeric-to-Double
            // normalization on the loaded value.
            Ret = new Justeringsparameter(Guid_, CU.ObjLoad(Andre[0]),
                Justeringstype, Type_);
            // Children are added with notifications off, and the same NewGUID choice is passed on
            // to each child's Load.
            Ret._IsUpdating = true;
            CU.GetBytesLstBytes(bytes, ref p, out Andre);
            int l = Andre.Count; // Kildeutvalgparametre
            for (int i = 0; i < l; ++i)
            {
                Ret.Kildeutvalgparametre.Add(Kildeutvalgparameter.Load(Andre[i], NewGUID));
            }
            Ret._IsUpdating = false;

            return Ret;
        }

        /// <summary>
        /// Oppretter en ny Justeringsparameter som er kopi av dette objektet, men med ny GUID
        /// </summary>
        public Justeringsparameter CopyNew()
        {
            object Verdi_;
            // Numbers and strings are shared because they are immutable. A byte array is
            // duplicated, so the copy and the original do not share one buffer.
            if(VerdiType == typeof(Double) || VerdiType == typeof(Single) ||
             VerdiType == typeof(Decimal) || VerdiType == typeof(Int32) ||
             VerdiType == typeof(Int16) || VerdiType == typeof(Int64) ||
             VerdiType == typeof(String))
            {
                Verdi_ = Verdi;
            }
            else if(VerdiType == typeof(Byte[]))
            {
                Verdi_ = new Byte[((Byte[])Verdi).Length];
                ((Byte[])Verdi).CopyTo((Byte[])Verdi_, 0);
            }
            else
            {
                // Any other value type, which the first constructor can accept, makes copying fail
                // with an exception.
                throw new Exception("Parameterverdi har ikke-støttet type");
            }

            // Only the GUID is new here; the type is cloned, and each child is produced by its own
            // CopyNew.
            Justeringsparameter Ret = new Justeringsparameter(System.Guid.NewGuid().ToByteArray(),
             Verdi_, Justeringstype, Type_.Clone());

            Ret._IsUpdating = true;
            int l = Kildeutvalgparametre.Count;
            for (int i = 0; i < l; ++i)
            {
                Ret.Kildeutvalgparametre.Add(Kildeutvalgparametre[i].CopyNew());
            }
            Ret._IsUpdating = false;

            return Ret;
        }

        /// <summary>
        /// Oppretter en ny Justeringsparameter som er kopi av alle felt og underobjekter
        /// </summary>
        public Justeringsparameter Clone()
        {
            // Value handling matches CopyNew. The difference is that the same GUID array is handed
            // to the clone, and children are cloned rather than copied.
            object Verdi_;
            if(VerdiType == typeof(Double) || VerdiType == typeof(Single) ||
             VerdiType == typeof(Decimal) || VerdiType == typeof(Int32) ||
             VerdiType == typeof(Int16) || VerdiType == typeof(Int64) ||
             VerdiType == typeof(String))
            {
                Verdi_ = Verdi;
            }
            else if(VerdiType == typeof(Byte[]))
            {
                Verdi_ = new Byte[((Byte[])Verdi).Length];
                ((Byte[])Verdi).CopyTo((Byte[])Verdi_, 0);
            }
            else
            {
                throw new Exception("Parameterverdi har ikke-støttet type");
            }

            Justeringsparameter Ret = new Justeringsparameter(Guid_, Verdi_, Justeringstype,
             Type_.Clone());

            Ret._IsUpdating = true;
            int l = Kildeutvalgparametre.Count;
            for (int i = 0; i < l; ++i)
            {
                Ret.Kildeutvalgparametre.Add(Kildeutvalgparametre[i].Clone());
            }
            Ret._IsUpdating = false;

            return Ret;
        }

        #endregion

        #region ---Databasefunksjoner---

        /// <summary>
        /// Rekvirerer en liste med feltnavn, datatyper og feltlengder nødvendig for å
        /// opprette en tabell med denne tabellen sine data.
        /// </summary>
        public static void GetFields(enDatabredde bredde,
         out System.Collections.Generic.List<string> felt,
         out System.Collections.Generic.List<System.Data.OleDb.OleDbType> typ,
         out System.Collections.Generic.List<int> len)
        {
            felt = new System.Collections.Generic.List<string>();
            typ = new System.Collections.Generic.List<System.Data.OleDb.OleDbType>();
            len = new System.Collections.Generic.List<int>();

            // Below MedBildedata the lists come back empty; this is the same width at which
            // GetTable skips the table.
            if (bredde < enDatabredde.MedBildedata) { return; }

            // id and kildejustering hold 16-byte GUIDs, and kildejustering links each row to its
            // parent Kildejustering.
            felt.Add("id");
            typ.Add(System.Data.OleDb.OleDbType.Binary);
            len.Add(16);

            felt.Add("kildejustering");
            typ.Add(System.Data.OleDb.OleDbType.Binary);
            len.Add(16);

            // justeringstype holds the enum's integer value.
            felt.Add("justeringstype");
            typ.Add(System.Data.OleDb.OleDbType.Decimal);
            len.Add(2);

            // The value is spread over ivalue, svalue and bvalue, and UpdateDBTable fills exactly
            // one of them according to the value's type.
            felt.Add("ivalue");
            typ.Add(System.Data.OleDb.OleDbType.Double);
            len.Add(0);

            felt.Add("svalue");
            typ.Add(System.Data.OleDb.OleDbType.VarChar);
            len.Add(255);

            felt.Add("bvalue");
            typ.Add(System.Data.OleDb.OleDbType.LongVarBinary);
            len.Add(0);

            // typ stores the id of the matching type found in the parent source's list, not the
            // type object itself.
            felt.Add("typ");
            typ.Add(System.Data.OleDb.OleDbType.Integer);
            len.Add(0);
        }

        /// <summary>
        /// Samler alle guid'er til objektene denne parameteren har i databasen
        /// </summary>
        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            String TableNavn = "justeringsparameter";

            // The table's inner dictionary is created on first use, so several parameters can
            // register into the same one.
            if (!IDlst.ContainsKey(TableNavn))
            {
                IDlst.Add(TableNavn, new Dictionary<string, bool>());
            }
            // Dictionary.Add throws ArgumentException on a key already present, so registering the
            // same GUID twice fails in the caller.
            IDlst[TableNavn].Add(CU.Bytes2Hash(Guid_), true);

            // The same dictionary is passed to each child, so all ids below this parameter are
            // collected in one place.
            for (int i = 0; i < Kildeutvalgparametre.Count; ++i)
            {
                Kildeutvalgparametre[i].GetAllIDs(IDlst);
            }
        }

        /// <summary>
        /// Fyller datatabell med rader fra denne listens objekter.
        /// </summary>
        /// <param name="dbconn">Databasekobling som skal benyttes</param>
        /// <param name="bredde">
        /// Hvilke felter skal vi fylle med data? Merk at også underelementer av
        /// denne listen ikke fylles med data dersom denne feltna er utelatt.
        /// </param>
        /// <param name="filter">Hvilke eventuelle kriterier skal legges til</param>
        /// <param name="BrukByggedit">Skal vi bruke den midlertidige databasen til først</param>
        /// <param name="byggedit">Prefiks til byggedit-databasen.</param>
        /// <param name="tables">Dictionary med datatabeller som skal fylles</param>
        /// <param name="tabflds">Liste med funksjoner som kan returnere alle felter</param>
        /// <param name="tabidcs">
        /// Liste med indekser for feltnavn og id verdier i hver av tabellene
        /// </param>
        /// <param name="ds">DataSet tabellene hører til</param>
        /// <param name="adapt">Adapter med kommandoer for henting av data</param>
        /// <param name="Errors">Kø med feilmeldinger som har oppstått</param>
        public static bool GetTable(clsDataIO dbconn, enDatabredde bredde, string filter,
         bool BrukByggedit, string byggedit, Dictionary<string, DataTable> tables,
         Dictionary<string, dlgGetDBFields> tabflds,
         Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
         DataSet ds, IDbDataAdapter adapt, Queue<typError> Errors)
        {
            // Returning true here means skipped, not failed. The table is then absent from tables,
            // and the update methods return early because of that.
            if (bredde < enDatabredde.MedBildedata) { return true; }

            StringBuilder sb = new StringBuilder(1000);
            string TableNavn = "justeringsparameter";

            try
            {
                DataTable tab;
                List<string> felt;
                List<OleDbType> typ;
                List<int> len;
                GetFields(bredde, out felt, out typ, out len);

                // Only parameters whose parent Kildejustering row exists and satisfies the
                // building filter are selected, so rows without such a parent are not loaded.
                sb.Append(@"SELECT " + TableNavn + @".*");
                sb.Append(@" FROM Justeringsparameter WHERE EXISTS " +
                 "(SELECT NULL FROM Kildejustering WHERE Justeringsparameter.kildejustering = Kildejustering.id AND ");
                // The clause is built against Kildejustering.bygning, and its last argument is the
                // negation of BrukByggedit.
                sb.Append(clsDatabase.GetSqlEndClause("Kildejustering.bygning", filter,
                 byggedit, !BrukByggedit));
                sb.Append(@")");

                if (dbconn.GetRecordset(sb.ToString(), TableNavn, ds, adapt, out tab))
                {
                    // On success the table, its field function and its index are registered under
                    // the same name. Each Add throws if the name is already present, which ends in
                    // the catch block with false.
                    tables.Add(TableNavn, tab);

                    tabflds.Add(TableNavn, new dlgGetDBFields(GetFields));
                    Dictionary<string, Dictionary<string, List<int>>> idx =
                     new Dictionary<string, Dictionary<string, List<int>>>();
                    tabidcs.Add(TableNavn, idx);
                    // The index is keyed by column name, then by GUID hash, giving row positions;
                    // UpdateDBTable looks up rows through its "id" entry.
                    clsDatabase.GetGuidIDX(tab, idx, new List<string> { "id", "kildejustering" });

                    return true;
                }
                else
                {
                    // Failure details are taken from the connection and appended to Errors.
                    dbconn.GetErrors(Errors);
                    return false;
                }
            }
            catch (Exception e)
            {
                // Additions to the shared Errors queue are made under clsInMod.SignalLock.
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, e,
                    "Feil ved fylling av tabell '" + TableNavn + "'", TableNavn);
                }
                return false;
            }
        }

        /// <summary>
        /// Oppdaterer denne objektet i databasen
        /// </summary>
        /// <param name="parent">Kildejusteringen som objektet ligger under</param>
        /// <param name="idx">
        /// Indeksen objektet har i kilden sin justeringsparameterliste
        /// </param>
        /// <param name="tables">Liste med datataballer som skal fylles med data</param>
        /// <param name="tabidcs">
        /// Liste med indekser for id kolonnene i datatabellene
        /// </param>
        /// <param name="bredde">Bredden på databasen</param>
        /// <param name="Errors">Kø med feilmeldinger som har oppstått</param>
        public bool UpdateDBTable(Kildejustering parent, int idx,
         Dictionary<string, DataTable> tables,
         Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
         enDatabredde bredde, Queue<typError> Errors)
        {
            string TableNavn = "justeringsparameter";
            string idstr = "";

            try
            {
                // If GetTable did not load this table, for instance at a lower width, there is
                // nothing to write, and the call counts as success.
                if (!tables.ContainsKey(TableNavn)) { return true; }

                DataTable Tabell = tables[TableNavn];
                DataRow Rad;
                Dictionary<string, Dictionary<string, List<int>>> TabIdx = tabidcs[TableNavn];

                idstr = CU.Bytes2Hash(Guid_);
                // An existing row is reused through the id index; otherwise a new row is appended.
                if (TabIdx["id"].ContainsKey(idstr))
                {
                    Rad = Tabell.Rows[TabIdx["id"][idstr][0]];
                }
                else
                {
                    // The index entry is recorded before the row is added, so Rows.Count is the
                    // position the new row will take. With 10 rows, for example, the new one is
                    // indexed as 10.
                    TabIdx["id"].Add(idstr, new List<int> { Tabell.Rows.Count });
                    Rad = Tabell.NewRow();
                    Tabell.Rows.Add(Rad);
                    // id is written only for new rows; existing rows keep theirs.
                    clsDatabase.Obj2TabCol(Rad, "id", Guid_);
                }

                clsDatabase.Obj2TabCol(Rad, "kildejustering", parent.guid);
                clsDatabase.Obj2TabCol(Rad, "justeringstype", (Int32)Justeringstype);

                // The type is resolved by name in the parent source's parameter list, and that
                // entry's id is stored. A name missing there aborts the update through the
                // exception below.
                Parametertype TypeFunnet = parent.kilde.justeringsparametre.FinnParameter(Type_.parameternavn);
                if (TypeFunnet == null)
                {
                    throw new Exception("Ukjent navn for parametertype");
                }
                clsDatabase.Obj2TabCol(Rad, "typ", TypeFunnet.id);

                // Exactly one value column is filled and the other two are set to DBNull. Because
                // VerdiType is normalized to Double at construction, the numeric branch covers
                // every number.
                if(VerdiType == typeof(Double) || VerdiType == typeof(Single) ||
                 VerdiType == typeof(Decimal) || VerdiType == typeof(Int32) ||
                 VerdiType == typeof(Int16) || VerdiType == typeof(Int64))
                {
                    clsDatabase.Obj2TabCol(Rad, "ivalue", Verdi);
                    clsDatabase.Obj2TabCol(Rad, "svalue", DBNull.Value);
                    clsDatabase.Obj2TabCol(Rad, "bvalue", DBNull.Value);
                }
                else if(VerdiType == typeof(String))
                {
                    clsDatabase.Obj2TabCol(Rad, "ivalue", DBNull.Value);
                    clsDatabase.Obj2TabCol(Rad, "svalue", Verdi);
                    clsDatabase.Obj2TabCol(Rad, "bvalue", DBNull.Value);
                }
                else if(VerdiType == typeof(Byte[]))
                {
                    clsDatabase.Obj2TabCol(Rad, "ivalue", DBNull.Value);
                    clsDatabase.Obj2TabCol(Rad, "svalue", DBNull.Value);
                    clsDatabase.Obj2TabCol(Rad, "bvalue", Verdi);
                }
                else
                {
                    throw new Exception("Parameterverdi har ikke-støttet type");
                }
                
                // Children are written with this parameter as their owner and the parent's source.
                // The first child that fails stops the loop and makes this call return false.
                for (int i = 0; i < Kildeutvalgparametre.Count; ++i)
                {
                    if (!Kildeutvalgparametre[i].UpdateDBTable(
                     this, null, parent.kilde, 0, tables, tabidcs, bredde, Errors))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                // The message carries both the list index idx and the GUID hash, so the failing
                // object can be identified.
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, e, "Feil ved oppdatering av " +
                     TableNavn.ToLower() + " # " + idx.ToString() + " [" + idstr + "] i tabell",
                     TableNavn);
                }

                return false;
            }
        }

        /// <summary>
        /// Ajourfører listen og alle objektene i denne med den angitte dataen
        /// </summary>
        public bool UpdateFromTable(Kildejustering parent, int idx, Dictionary<string, DataTable> tables,
         Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
         enDatabredde bredde,
         Int32 DBverM, Int32 DBverS, Queue<typError> Errors)
        {
            string TableNavn = "justeringsparameter";
            string idstr = "";

            try
            {
                if (!tables.ContainsKey(TableNavn)) { return true; }

                DataTable Tabell = tables[TableNavn];
                DataRow Rad;
                Int32 p;

                // Notifications stay off until the finally block, which resets the flag on every
                // exit, including the early return and any exception.
                _IsUpdating = true;

                Dictionary<string, Dictionary<string, List<int>>> TabIdx = tabidcs[TableNavn];
                idstr = CU.Bytes2Hash(Guid_);

                // Only the existence of this object's row is checked; its columns are not read
                // back here, and a missing row is reported as an error.
                if (TabIdx["id"].ContainsKey(idstr))
                {
                    Rad = Tabell.Rows[TabIdx["id"][idstr][0]];
                }
                else
                {
                    throw new Exception("Finner ikke data for " + TableNavn + " med id " + idstr);
                }

                string NavnUnderTab;

                // Kildeutvalgparametre

                NavnUnderTab = "kildeutvalgparameter";
                // Child rows are found through the kildeutvalgparameter index, keyed by this
                // table's name and this parameter's GUID hash. Without an entry for this hash, no
                // children are added.
                if (tabidcs[NavnUnderTab][TableNavn].ContainsKey(idstr))
                {
                    // Children are appended to the existing list, which is not cleared first.
                    for (int i = 0; i < tabidcs[NavnUnderTab][TableNavn][idstr].Count; ++i)
                    {
                        Rad = tables[NavnUnderTab].Rows[tabidcs[NavnUnderTab][TableNavn][idstr][i]];

                        Byte[] RadID = (Byte[])Rad["id"];

                        p = Int32.MinValue;
                        clsDatabase.TabCol2Int(Rad, "parametertype", ref p);
                        // The type is resolved by numeric id in the source's kildeutvalgsparametre
                        // list, and an unknown id aborts the whole load through the catch block.
                        var TypeFunnet = parent.kilde.kildeutvalgsparametre.FinnParameter(p);
                        if(TypeFunnet == null)
                        {
                            throw new Exception("Ukjent ID-nummer for parametertype");
                        }

                        // The value comes from the first non-null of ivalue, svalue and bvalue, in
                        // that order. Strings are trimmed, and a row with all three null adds no
                        // child.
                        if (Rad["ivalue"] != DBNull.Value)
                        {
                            // ivalue is unboxed directly to Double, so the column must hold a
                            // double; any other type throws InvalidCastException and ends in the
                            // catch block.
                            Kildeutvalgparametre.Add(new Kildeutvalgparameter(RadID,
                             (Double)Rad["ivalue"],
                             TypeFunnet));
                        }
                        else if (Rad["svalue"] != DBNull.Value)
                        {
                            Kildeutvalgparametre.Add(new Kildeutvalgparameter(RadID,
                             ((String)Rad["svalue"]).Trim(),
                             TypeFunnet));
                        }
                        else if (Rad["bvalue"] != DBNull.Value)
                        {
                            Kildeutvalgparametre.Add(new Kildeutvalgparameter(RadID,
                             (Byte[])Rad["bvalue"],
                             TypeFunnet));
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, e, "Feil ved oppdatering av " +
                     TableNavn.ToLower() + " med id " + idstr, TableNavn);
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

    #region ---enumer---

    /// <summary>
    /// Members have the implicit values Relativ 0, Prosent 1 and Absolutt 2, and Save and
    /// UpdateDBTable store these integers, so reordering or inserting members changes the meaning
    /// of stored data.
    /// </summary>
    public enum enJusteringstype
    {
        Relativ,
        Prosent,
        Absolutt
    }

    #endregion
}
