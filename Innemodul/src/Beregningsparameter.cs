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
    /// Beregningsparameter i beregningsgrunnlaget til en utesituasjon, for eksempel ÅDT,
    /// hastighet eller tungandel for én veglenke. Verdien er et tall (lagret som Double), en
    /// streng eller en byte-array; kildeutvalgparametrene sier hvilken del av kilden (f.eks.
    /// referanselenke) parameteren gjelder for.
    /// </summary>
    public class Beregningsparameter : INotifyPropertyChanged, IHarGUID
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
        /// Konstruktør. Typen er en tom type (id -1) til den settes gjennom <code>type</code>.
        /// </summary>
        /// <param name="GUID">GUID for objektet</param>
        /// <param name="vrd">Parameterverdi</param>
        public Beregningsparameter(byte[] GUID, Object vrd)
        {
            if (GUID == null) { throw new ArgumentNullException("GUID", "GUID kan ikke være tom"); }
            if (vrd == null) { throw new ArgumentNullException("vrd", "Verdi kan ikke være tom"); }

            Guid_ = GUID;

            VerdiType = vrd.GetType();
            if(VerdiType == typeof(Double) || VerdiType == typeof(Single) ||
             VerdiType == typeof(Decimal) || VerdiType == typeof(Int32) ||
             VerdiType == typeof(Int16) || VerdiType == typeof(Int64))
            {
                // Every numeric input is stored as Double, so callers can read the value with a
                // plain (Double) cast whatever numeric type the calculation handed in (a float
                // speed or an Int16 year become Double).
                Verdi = Convert.ToDouble(vrd);
                VerdiType = Verdi.GetType();
            }
            else
            {
                Verdi = vrd;
            }

            // A change inside the sub-parameter list or the type is raised as a change of this
            // object, and from there of the outdoor situation that holds it.
            Kildeutvalgparametre.ListChanged += Kildeutvalgparametre_ListChanged;
            Type_.PropertyChanged += Type__PropertyChanged;
        }

        /// <summary>
        /// Konstruktør med angitt parametertype
        /// </summary>
        /// <param name="GUID">GUID for objektet</param>
        /// <param name="vrd">Parameterverdi</param>
        /// <param name="typ">Type for parameter</param>
        public Beregningsparameter(byte[] GUID, Object vrd, Parametertype typ)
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
                VerdiType = Verdi.GetType();
            }
            else
            {
                Verdi = vrd;
            }

            Type_ = typ;

            Kildeutvalgparametre.ListChanged += Kildeutvalgparametre_ListChanged;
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
        /// Parameterverdi. En verdi av en annen sort enn den lagrede (tall, streng, byte-array)
        /// ignoreres uten unntak og uten melding.
        /// </summary>
        public object verdi
        {
            get { return Verdi; }
            set
            {
                if (value == null) { throw new ArgumentNullException("verdi", "Verdi kan ikke være tom"); }

                bool SignChange = false;
                Type typ = value.GetType();
                if(VerdiType == typeof(Double))
                {
                    if(typ == typeof(Double) || typ == typeof(Single) ||
                     typ == typeof(Decimal) || typ == typeof(Int32) ||
                     typ == typeof(Int16) || typ == typeof(Int64))
                    {
                        // Numbers are compared after conversion, so the calculation writing the
                        // same ÅDT again raises no notification.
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
                        SignChange = true;
                    }
                }
                else if(VerdiType == typeof(Byte[]) && typ == typeof(Byte[]))
                {
                    if (!CU.ByteArraysEqual((Byte[])Verdi, (Byte[])value))
                    {
                        SignChange = true;
                    }
                }

                if (SignChange)
                {
                    Verdi = value;
                    VerdiType = Verdi.GetType();
                    NotifyPropertyChanged("verdi");
                }
            }
        }

        /// <summary>
        /// Liste med underparametre (kildeutvalg), normalt én referanselenke
        /// </summary>
        public SBindingList<Kildeutvalgparameter> kildeutvalgparametre
        {
            get { return Kildeutvalgparametre; }
        }
        private void Kildeutvalgparametre_ListChanged(object sender, ListChangedEventArgs e)
        {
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
                if (Type_ != value)
                {
                    if (value == null) { throw new ArgumentNullException("type",
                     "Type kan ikke være tom"); }

                    // The incoming type loses its other subscribers, so only this parameter hears
                    // its changes from now on.
                    value.ClearNotify();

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

        #endregion

        #region ---Offentlige-metoder---

        /// <summary>
        /// Brukes for å kutte koblinger til events fra en forelder dette objektet
        /// ikke lenger skal brukes av.
        /// </summary>
        public void ClearNotify()
        {
            PropertyChanged = null;
        }

        #endregion

        #region ---Private-metoder---

        /// <summary>
        /// Igangsetter eventen <code>PropertyChanged</code>
        /// </summary>
        private void NotifyPropertyChanged(String name)
        {
            // While _IsUpdating is set (Load, CopyNew, Clone, UpdateFromTable), notifications are
            // dropped, not queued.
            if (_IsUpdating) { return; }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Kopi av verdien: tall og strenger deles, byte-arrayer kopieres
        /// </summary>
        private object KopierVerdi()
        {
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
            return Verdi_;
        }

        #endregion

        #region ---Lagring-/-lesing---

        /// <summary>
        /// Lagrer objektet i en byte-array
        /// </summary>
        public byte[] Save()
        {
            List<byte[]> Parametere = new List<byte[]>();

            byte[] VerdiS = CU.ObjSave(Verdi);
            byte[] TypeS = Type_.Save();
            byte[] Kildeutvalgparametres;

            // The fixed 24 bytes are the two version ints and the GUID; then the value/type list
            // (count, and length plus bytes of each of its two entries) and the count of the
            // sub-parameter list.
            int Length = 24 + 4 + (4 + VerdiS.Length) + (4 + TypeS.Length);

            int p = 0;

            Length += 4; // Kildeutvalgparametre.Count
            foreach (Kildeutvalgparameter Kildeutvalgparameter in Kildeutvalgparametre)
            {
                Kildeutvalgparametres = Kildeutvalgparameter.Save();

                Parametere.Add(Kildeutvalgparametres);
                Length += 4 + Kildeutvalgparametres.Length;
            }

            byte[] ret = new byte[Length];

            // Load reads the fields back in exactly this order.
            CU.PutBytesInt(ret, ref p, VERSIONMAIN); // Slot for framtidige byteversjoner
            CU.PutBytesInt(ret, ref p, VERSIONSUB); // Slot for framtidige byteversjoner
            CU.PutBytesHash(ret, ref p, Guid_); // GUID
            CU.PutBytesLstBytes(ret, ref p, new List<Byte[]> { VerdiS, TypeS });
            CU.PutBytesLstBytes(ret, ref p, Parametere); // Kildeutvalgparametre

            return ret;
        }

        /// <summary>
        /// Oppretter en ny Beregningsparameter fra en byte-array
        /// </summary>
        /// <param name="bytes">byte-array å lese fra</param>
        /// <param name="NewGUID">Skal objektet ha ny GUID?</param>
        public static Beregningsparameter Load(byte[] bytes, bool NewGUID)
        {
            Beregningsparameter Ret;
            int p = 0;

            CU.GetBytesInt(bytes, ref p); // Slot for framtidige byteversjoner
            CU.GetBytesInt(bytes, ref p); // Slot for framtidige byteversjoner
            byte[] Guid_ = CU.GetBytesHash(bytes, ref p);
            // The stored GUID is read to move past it, then replaced; the same flag goes on to
            // each sub-parameter.
            if (NewGUID) { Guid_ = System.Guid.NewGuid().ToByteArray(); } // Ny GUID
            List<byte[]> Andre;
            CU.GetBytesLstBytes(bytes, ref p, out Andre);
            Parametertype Type_ = Parametertype.Load(Andre[1]);
            Ret = new Beregningsparameter(Guid_, CU.ObjLoad(Andre[0]), Type_);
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
        /// Oppretter en ny Beregningsparameter som er kopi av dette objektet, men med ny GUID
        /// (også for underparametrene)
        /// </summary>
        public Beregningsparameter CopyNew()
        {
            Beregningsparameter Ret = new Beregningsparameter(System.Guid.NewGuid().ToByteArray(),
             KopierVerdi(), Type_.Clone());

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
        /// Oppretter en ny Beregningsparameter som er kopi av alle felt og underobjekter, med
        /// samme GUID
        /// </summary>
        public Beregningsparameter Clone()
        {
            Beregningsparameter Ret = new Beregningsparameter(Guid_, KopierVerdi(), Type_.Clone());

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
        public static void GetFields(enDatabredde bredde, out List<string> felt,
         out List<OleDbType> typ, out List<int> len)
        {
            felt = new List<string>();
            typ = new List<OleDbType>();
            len = new List<int>();

            // The table is read together with Utesituasjon, from Medium width up; below that the
            // lists stay empty.
            if (bredde < enDatabredde.Medium) { return; }

            felt.Add("id");
            typ.Add(OleDbType.Binary);
            len.Add(16);

            felt.Add("utesituasjon");
            typ.Add(OleDbType.Binary);
            len.Add(16);

            // A row keeps its value in ivalue, svalue or bvalue, according to the value type;
            // UpdateDBTable sets the other two to DBNull.
            felt.Add("ivalue");
            typ.Add(OleDbType.Double);
            len.Add(0);

            felt.Add("svalue");
            typ.Add(OleDbType.VarChar);
            len.Add(255);

            // The length of bvalue is replaced by the longest value before writing
            // (clsDatabase.UpdateTables).
            felt.Add("bvalue");
            typ.Add(OleDbType.LongVarBinary);
            len.Add(0);

            felt.Add("typ");
            typ.Add(OleDbType.Integer);
            len.Add(0);
        }

        /// <summary>
        /// Samler alle guid'er til objektene denne parameteren har i databasen
        /// </summary>
        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            String TableNavn = "beregningsparameter";

            if (!IDlst.ContainsKey(TableNavn))
            {
                IDlst.Add(TableNavn, new Dictionary<string, bool>());
            }
            // Dictionary.Add throws if this GUID is already registered under the table.
            IDlst[TableNavn].Add(CU.Bytes2Hash(Guid_), true);

            for (int i = 0; i < Kildeutvalgparametre.Count; ++i)
            {
                Kildeutvalgparametre[i].GetAllIDs(IDlst);
            }
        }

        /// <summary>
        /// Fyller datatabell med rader fra denne listens objekter.
        /// </summary>
        /// <param name="dbconn">Databasekobling som skal benyttes</param>
        /// <param name="bredde">Hvilke felter skal vi fylle med data?</param>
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
         DataSet ds, IDbDataAdapter adapt, ConcurrentQueue<typError> Errors)
        {
            // Below Medium the table is not registered, so the update methods see no
            // beregningsparameter table and do nothing.
            if (bredde < enDatabredde.Medium) { return true; }

            StringBuilder sb = new StringBuilder(1000);
            string TableNavn = "beregningsparameter";

            try
            {
                DataTable tab;
                List<string> felt;
                List<OleDbType> typ;
                List<int> len;
                GetFields(bredde, out felt, out typ, out len);

                sb.Append(@"SELECT " + TableNavn + @".*");
                // Only rows whose outdoor situation belongs to a facade point of a building that
                // passes the filter are selected.
                sb.Append(@" FROM Beregningsparameter WHERE EXISTS " +
                 "(SELECT NULL FROM Utesituasjon WHERE Beregningsparameter.utesituasjon = Utesituasjon.id AND EXISTS " +
                 "(SELECT NULL FROM Fasadepunkt WHERE Utesituasjon.fasadepunkt = Fasadepunkt.id AND ");
                sb.Append(clsDatabase.GetSqlEndClause("Fasadepunkt.bygning", filter,
                 byggedit, !BrukByggedit));
                sb.Append(@"))");

                if (dbconn.GetRecordset(sb.ToString(), TableNavn, ds, adapt, out tab))
                {
                    tables.Add(TableNavn, tab);

                    tabflds.Add(TableNavn, new dlgGetDBFields(GetFields));
                    Dictionary<string, Dictionary<string, List<int>>> idx =
                     new Dictionary<string, Dictionary<string, List<int>>>();
                    tabidcs.Add(TableNavn, idx);
                    // Utesituasjon.UpdateFromTable finds its parameters through the utesituasjon
                    // index; the update methods here use the id index.
                    clsDatabase.GetGuidIDX(tab, idx, new List<string> { "id", "utesituasjon" });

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
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, e,
                    "Feil ved fylling av tabell '" + TableNavn + "'", TableNavn);
                }
                return false;
            }
        }

        /// <summary>
        /// Oppdaterer denne objektet i databasetabellen
        /// </summary>
        /// <param name="parent">Utesituasjonen som objektet ligger under</param>
        /// <param name="idx">Indeksen objektet har i utesituasjonens beregningsgrunnlag</param>
        /// <param name="tables">Liste med datataballer som skal fylles med data</param>
        /// <param name="tabidcs">
        /// Liste med indekser for id kolonnene i datatabellene
        /// </param>
        /// <param name="bredde">Bredden på databasen</param>
        /// <param name="Errors">Kø med feilmeldinger som har oppstått</param>
        public bool UpdateDBTable(Utesituasjon parent, int idx,
         Dictionary<string, DataTable> tables,
         Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
         enDatabredde bredde, ConcurrentQueue<typError> Errors)
        {
            string TableNavn = "beregningsparameter";
            string idstr = "";

            try
            {
                if (!tables.ContainsKey(TableNavn)) { return true; }

                DataTable Tabell = tables[TableNavn];
                DataRow Rad;
                Dictionary<string, Dictionary<string, List<int>>> TabIdx = tabidcs[TableNavn];

                idstr = CU.Bytes2Hash(Guid_);
                if (TabIdx["id"].ContainsKey(idstr))
                {
                    Rad = Tabell.Rows[TabIdx["id"][idstr][0]];
                }
                else
                {
                    // The index is taken before the row is added, so it is the position the new
                    // row gets.
                    TabIdx["id"].Add(idstr, new List<int> { Tabell.Rows.Count });
                    Rad = Tabell.NewRow();
                    Tabell.Rows.Add(Rad);
                    clsDatabase.Obj2TabCol(Rad, "id", Guid_);
                }

                clsDatabase.Obj2TabCol(Rad, "utesituasjon", parent.guid);

                // The stored typ is the id of the parameter found by name among the source's
                // parameters, as Utesituasjon.UpdateFromTable looks it up by that id.
                Kilde kld = parent.fasadepunkt.kilde;
                Parametertype TypeFunnet = kld.kildeparametre.FinnParameter(Type_.parameternavn);
                if (TypeFunnet == null)
                {
                    throw new Exception("Ukjent navn for parametertype");
                }
                clsDatabase.Obj2TabCol(Rad, "typ", TypeFunnet.id);

                // Exactly one value column is filled, and the other two are cleared.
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

                for (int i = 0; i < Kildeutvalgparametre.Count; ++i)
                {
                    if (!Kildeutvalgparametre[i].UpdateDBTable(this, kld, i, tables, tabidcs, bredde, Errors))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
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
        /// Ajourfører objektet og underparametrene med den angitte dataen. Verdi og type er
        /// allerede satt av <code>Utesituasjon.UpdateFromTable</code> da objektet ble laget.
        /// </summary>
        public bool UpdateFromTable(Utesituasjon parent, int idx, Dictionary<string, DataTable> tables,
         Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
         enDatabredde bredde,
         int DBverM, int DBverS, ConcurrentQueue<typError> Errors)
        {
            string TableNavn = "beregningsparameter";
            string idstr = "";

            try
            {
                if (!tables.ContainsKey(TableNavn)) { return true; }

                DataTable Tabell = tables[TableNavn];
                DataRow Rad;
                int p;

                // Suppresses notifications while sub-parameters are added; finally clears it.
                _IsUpdating = true;

                Dictionary<string, Dictionary<string, List<int>>> TabIdx = tabidcs[TableNavn];
                idstr = CU.Bytes2Hash(Guid_);

                if (TabIdx["id"].ContainsKey(idstr))
                {
                    Rad = Tabell.Rows[TabIdx["id"][idstr][0]];
                }
                else
                {
                    throw new Exception("Finner ikke data for " + TableNavn + " med id " + idstr);
                }

                // Kildeutvalgparametre

                string NavnUnderTab = "kildeutvalgparameter";
                // The sub-parameter rows of this parameter are found through the
                // kildeutvalgparameter table's index on its beregningsparameter column.
                if (tabidcs[NavnUnderTab][TableNavn].ContainsKey(idstr))
                {
                    for (int i = 0; i < tabidcs[NavnUnderTab][TableNavn][idstr].Count; ++i)
                    {
                        Rad = tables[NavnUnderTab].Rows[tabidcs[NavnUnderTab][TableNavn][idstr][i]];

                        Byte[] RadID = (Byte[])Rad["id"];

                        // A missing parametertype column leads to a failed lookup and an error,
                        // not to id 0.
                        p = Int32.MinValue;
                        clsDatabase.TabCol2Int(Rad, "parametertype", ref p);
                        Parametertype TypeFunnet = parent.fasadepunkt.kilde.kildeutvalgsparametre.FinnParameter(p);
                        if (TypeFunnet == null)
                        {
                            throw new Exception("Ukjent ID-nummer for parametertype");
                        }

                        // The first column that is not null decides the value kind. Text is
                        // trimmed because it comes back from a VarChar column.
                        if (Rad["ivalue"] != DBNull.Value)
                        {
                            Kildeutvalgparametre.Add(new Kildeutvalgparameter(RadID,
                             (Double)Rad["ivalue"], TypeFunnet));
                        }
                        else if (Rad["svalue"] != DBNull.Value)
                        {
                            Kildeutvalgparametre.Add(new Kildeutvalgparameter(RadID,
                             ((String)Rad["svalue"]).Trim(), TypeFunnet));
                        }
                        else if (Rad["bvalue"] != DBNull.Value)
                        {
                            Kildeutvalgparametre.Add(new Kildeutvalgparameter(RadID,
                             (Byte[])Rad["bvalue"], TypeFunnet));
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
}
