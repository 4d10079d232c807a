/*
 * Models a building element: a set of descriptive text fields, an owned sound-insulation object
 * (Støy) and an optional sketch (Bilde). Changes are announced through PropertyChanged, and change
 * events from the two child objects are forwarded as changes of lydisolering or skisse. The
 * element is persisted in two ways: as a versioned byte array through the CU helpers (Save/Load),
 * and as rows in DataTables that GetTable fills and UpdateDBTable/UpdateFromTable write and read.
 * CalculateCtr derives the two Ctr values from the RW level and the R spectrum of lydisolering. It
 * reruns on every lydisolering notification unless _IsUpdating is set; Merge and UpdateFromTable
 * set that flag during bulk changes and recalculate once in their finally blocks.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Collections.Concurrent;
using System;
using CommonUtils;
namespace Innemodul
{
    public class Bygningselement : INotifyPropertyChanged, IHarGUID
    {
        /// <summary>
        /// Save writes these two values first, and Load compares the stored pair against them to
        /// decide which fields exist in older byte arrays.
        /// </summary>
        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB = 3;
        private bool AktiveData = true;                                         // versjon 1.2
        private string Beskrivelse = "";
        private byte[] Guid_;
        private string Kategori;
        private System.DateTime Dato = System.DateTime.MinValue;
        private bool Favoritt;
        private string KonstruksjonsId = "";
        private string Kortnavn = "";                                           // versjon 1.1
        /// <summary>
        /// A fresh Støy with its own GUID exists from construction, so lydisolering is never null;
        /// the constructor subscribes to it.
        /// </summary>
        private Støy Lydisolering = new Støy(System.Guid.NewGuid().ToByteArray());
        private string Opprinnelse = "";
        private Bilde Skisse;
        /// <summary>
        /// Ctr1003150 and Ctr505000 are cached results of CalculateCtr; their setters raise no
        /// notification.
        /// </summary>
        private double ctr1003150;
        private double ctr505000;
        /// <summary>
        /// While true, NotifyPropertyChanged skips the automatic CalculateCtr, so a bulk update can
        /// recalculate once at the end.
        /// </summary>
        public bool _IsUpdating = false;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only the GUID is checked for null; kat may be null, and Save would then throw on
        /// Kategori.Length.
        /// </summary>
        public Bygningselement(byte[] GUID, string kat)
        {
            if (GUID == null)
                throw new ArgumentNullException(nameof(GUID), "GUID kan ikke være tom");
            Guid_ = GUID;
            this.Kategori = kat;
            // Forwards any change inside the initial Støy as a change of lydisolering, which also
            // triggers CalculateCtr.
            this.Lydisolering.PropertyChanged += this.Lydisolering_PropertyChanged;
        }

        public byte[] guid
        {
            get { return Guid_; }
        }

        public string kategori
        {
            get
            {
                return Kategori;
            }
            set
            {
                if (Kategori != value)
                {
                    Kategori = value;
                    NotifyPropertyChanged(nameof(kategori));
                }
            }
        }

        public bool aktiveData
        {
            get { return AktiveData; }
            set 
            {
                if (AktiveData != value )
                {
                    AktiveData = value;
                    NotifyPropertyChanged(nameof(aktiveData));
                }
            }
        }

        public string beskrivelse
        {
            get { return Beskrivelse; }
            set 
            {
                if (Beskrivelse != value)
                {
                    // Null is stored as "", so Save, FinnElement and Merge can call Length and
                    // Trim without checks; the same rule applies to konstruksjonsId, kortnavn and
                    // opprinnelse.
                    if (value is null)
                        Beskrivelse = "";
                    else
                        Beskrivelse = value;
                    NotifyPropertyChanged(nameof(beskrivelse));
                }
            }
        }

        public System.DateTime dato
        {
            get { return Dato; }
            set 
            {
                if (Dato != value )
                {
                    Dato = value;
                    NotifyPropertyChanged(nameof(dato));
                }
            }
        }

        public bool favoritt
        {
            get { return Favoritt; }
            set 
            { 
                if (Favoritt != value)
                {
                    Favoritt = value;
                    NotifyPropertyChanged(nameof(favoritt));
                }
            }
        }

        public string konstruksjonsId
        {
            get { return KonstruksjonsId; }
            set
            {
                if (KonstruksjonsId != value)
                {
                    if (value is null)
                        KonstruksjonsId = "";
                    else
                        KonstruksjonsId = value;
                    NotifyPropertyChanged(nameof(konstruksjonsId));
                }
            }
        }

        public string kortnavn                                                  // versjon 1.1
        {
            get { return Kortnavn; }
            set
            {
                if (Kortnavn != value)
                {
                    if (value is null)
                        Kortnavn = "";
                    else
                        Kortnavn = value;
                    NotifyPropertyChanged(nameof(kortnavn));
                }
            }
        }

        public Støy lydisolering
        {
            get { return Lydisolering; }
            set
            {
                // Assigning the same instance does nothing, so no event and no recalculation
                // happen in that case.
                if (!ReferenceEquals(Lydisolering, value))
                {
                    if (value is null)
                        throw new ArgumentNullException(nameof(lydisolering), "Lydisolering kan ikke være tom");
                    // ClearNotify runs on the incoming object before this element subscribes, so
                    // the subscription added two lines below is not removed by it.
                    value.ClearNotify();
                    // Unsubscribes from the old object so its later changes no longer reach this
                    // element.
                    Lydisolering.PropertyChanged -= this.Lydisolering_PropertyChanged;
                    Lydisolering = value;
                    Lydisolering.PropertyChanged += this.Lydisolering_PropertyChanged;
                    // Because the name is lydisolering, this also recalculates the Ctr values
                    // unless _IsUpdating is set.
                    NotifyPropertyChanged(nameof(lydisolering));
                }
            }
        }

        private void Lydisolering_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(lydisolering));
        }

        public string opprinnelse
        {
            get { return Opprinnelse; }
            set
            {
                if (Opprinnelse != value)
                {
                    if (value is null)
                        Opprinnelse = "";
                    else
                        Opprinnelse = value;
                    NotifyPropertyChanged(nameof(opprinnelse));
                }
            }
        }

        public Bilde skisse
        {
            get { return Skisse; }
            set
            {
                // Unlike lydisolering, the sketch may be set to null; subscriptions are only
                // touched for non-null objects.
                if (!ReferenceEquals(Skisse, value))
                {
                    if (!(Skisse is null))
                        Skisse.PropertyChanged -= this.Skisse_PropertyChanged;
                    if (!(value is null))
                        value.ClearNotify();
                    Skisse = value;
                    if (!(Skisse is null))
                        Skisse.PropertyChanged += this.Skisse_PropertyChanged;
                    NotifyPropertyChanged(nameof(skisse));
                }
            }
        }

        public double Ctr1003150
        {
            get 
            { 
                return ctr1003150;
            }
            set 
            { 
                ctr1003150 = value;
            }
        }

        public double Ctr505000
        {
            get 
            { 
                return ctr505000; 
            }
            set 
            { 
                ctr505000 = value;
            }
        }

        private void Skisse_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(skisse));
        }

        /// <summary>
        /// Drops every subscriber of this element, including the handler of any owner that was
        /// listening to it.
        /// </summary>
        public void ClearNotify()
        {
            PropertyChanged = null;
        }

        private void NotifyPropertyChanged(string name)
        {
            // The event is raised before CalculateCtr runs, so a listener handling a lydisolering
            // change still reads the previous Ctr values.
            if (!(PropertyChanged is null)) PropertyChanged(this, new PropertyChangedEventArgs(name));
            if (!_IsUpdating && name == nameof(lydisolering))
                CalculateCtr();
        }

        public byte[] Save()
        {
            // Children are serialized first because their byte lengths are needed to size the
            // output buffer exactly.
            byte[] byt1 = Lydisolering.Save();  // lydisolering
            byte[] byt2;
            if (Skisse != null)
                byt2  = Skisse.Save();
            else
                byt2 = null;
            // The size sum mirrors the write sequence below: the two version ints, the 16-byte
            // GUID, the length-prefixed category, the value block (with its prefixes and four
            // prefixed strings), 8 bytes of ticks, two one-byte booleans, and the list count
            // followed by the prefixed Støy bytes.
            int Len1 = 4 + 4 + 16 + (4 + Kategori.Length) + 4 + 4 + (4 + (4 + KonstruksjonsId.Length) + (4 + Opprinnelse.Length)
               + (4 + Beskrivelse.Length) + (4 + Kortnavn.Length)) + 8 + 1 + 1 + 4 + (4 + byt1.Length);
            

            // A missing sketch still gets a 4-byte entry in the list, so Load always finds two
            // list elements.
            if (Skisse != null)
                Len1 += (4 + byt2.Length);
            else 
                Len1 += 4;
          

            byte[] byt = new byte[Len1];
            int idx = 0;
            CU.PutBytesInt(byt, ref idx, VERSIONMAIN);
            CU.PutBytesInt(byt, ref idx, VERSIONSUB);
            CU.PutBytesHash(byt, ref idx, Guid_);
            CU.PutBytesString(byt, ref idx, Kategori);
            // The order KonstruksjonsId, Opprinnelse, Beskrivelse, Kortnavn must match the indexes
            // s[0] to s[3] that Load uses.
            CU.PutBytesValues(byt, ref idx, new int[] { }, new double[] { }, new string[] { KonstruksjonsId, Opprinnelse, Beskrivelse, Kortnavn });
            CU.PutBytesLong(byt, ref idx, Dato.Ticks);
            CU.PutBytesBool(byt, ref idx, Favoritt);
            CU.PutBytesBool(byt, ref idx, AktiveData);           
            CU.PutBytesLstBytes(byt, ref idx, new List<byte[]> { byt1, byt2 });
            return byt;
        }

        /// <summary>
        /// Reads fields in the same order that Save writes them. NewGUID gives the element a fresh
        /// GUID and passes the flag on to the children, so the result can coexist with the element
        /// it was saved from.
        /// </summary>
        public static Bygningselement Load(byte[] bytes, bool NewGUID) 
        {
            int idx = 0;
            int VersM = CU.GetBytesInt(bytes, ref idx);
            int VersS = CU.GetBytesInt(bytes, ref idx);
            byte[] g = CU.GetBytesHash(bytes, ref idx);
            if (NewGUID)
                g = System.Guid.NewGuid().ToByteArray();
            string kat;
            // Versions 1.0 to 1.2 stored the category as an int; for example, a stored 7 becomes
            // the category "U7".
            if (VersM == VERSIONMAIN && VersS <= 2)
            {
                int i = CU.GetBytesInt(bytes, ref idx);
                kat = "U" + i.ToString();
            }
            else
                kat = CU.GetBytesString(bytes, ref idx);

            // The constructor subscribes to its own default Støy, which is replaced further down.
            var oRetur = new Bygningselement(g, kat);
            CU.GetBytesValues(bytes, ref idx, out int[] a, out double[] d, out string[] s);

            // Fields are assigned directly rather than through the properties, so no events fire
            // while loading.
            oRetur.KonstruksjonsId = s[0];
            oRetur.Opprinnelse = s[1];
            oRetur.Beskrivelse = s[2];
            // Kortnavn is read only from data newer than version 1.0; older data keeps the ""
            // default.
            if (VersM > 1 || VersS > 0)                                         // versjon 1.1
                oRetur.Kortnavn = s[3];
            
            oRetur.Dato = new System.DateTime(CU.GetBytesLong(bytes, ref idx));
            oRetur.Favoritt = CU.GetBytesBool(bytes, ref idx);
            // Data older than 1.2 has no AktiveData byte, so reading it would misalign everything
            // after it; such elements are treated as active.
            if (VersM > 1 || VersS >= 2)                                         // versjon 1.2
                oRetur.AktiveData = CU.GetBytesBool(bytes, ref idx);
            else
                oRetur.AktiveData = true;
            CU.GetBytesLstBytes(bytes, ref idx, out List<byte[]> lstBytes);
            // Detaches the handler from the constructor's default Støy before the field is
            // overwritten, then attaches it to the loaded one.
            oRetur.Lydisolering.PropertyChanged -= oRetur.Lydisolering_PropertyChanged;
            oRetur.Lydisolering = Støy.Load(lstBytes[0], NewGUID);
            oRetur.Lydisolering.PropertyChanged += oRetur.Lydisolering_PropertyChanged;
            // Bilde.Load may return null, matching the null list entry Save writes for a missing
            // sketch.
            oRetur.Skisse = Bilde.Load(lstBytes[1], NewGUID);
            
            if (oRetur.Skisse != null )
                oRetur.Skisse.PropertyChanged += oRetur.Skisse_PropertyChanged;

            // Needed because the direct field assignments above never go through
            // NotifyPropertyChanged.
            oRetur.CalculateCtr();
            return oRetur;
        }
        /// <summary>
        /// Produces an independent copy with a new GUID. Støy is copied by a Save/Load round trip
        /// with NewGUID set to true, so its GUIDs differ too, and the sketch is copied through
        /// Bilde.CopyNew.
        /// </summary>
        public Bygningselement CopyNew()
        {
            var oRetur = new Bygningselement(System.Guid.NewGuid().ToByteArray(), Kategori);
            oRetur.Beskrivelse = Beskrivelse;
            oRetur.Dato = Dato;
            oRetur.Favoritt = Favoritt;
            oRetur.AktiveData = AktiveData;
            oRetur.KonstruksjonsId = KonstruksjonsId;
            oRetur.Kortnavn = Kortnavn;
            oRetur.Lydisolering.PropertyChanged -= oRetur.Lydisolering_PropertyChanged;
            oRetur.Lydisolering = Støy.Load(Lydisolering.Save(), true);
            oRetur.Lydisolering.PropertyChanged += oRetur.Lydisolering_PropertyChanged;
            oRetur.Opprinnelse = Opprinnelse;
            if (Skisse != null)
            {
                oRetur.Skisse = Skisse.CopyNew();
                oRetur.Skisse.PropertyChanged += oRetur.Skisse_PropertyChanged;
            }
            // The Ctr values are copied rather than recalculated, since the copied sound data is
            // the same.
            oRetur.Ctr505000 = Ctr505000;
            oRetur.Ctr1003150 = Ctr1003150;
            return oRetur;
        }

        /// <summary>
        /// Unlike CopyNew, this keeps the same GUID and uses the children's Clone methods, giving
        /// an equal-identity copy.
        /// </summary>
        public Bygningselement Clone()
        {
            var oRetur = new Bygningselement(Guid_, Kategori);
            oRetur.AktiveData = AktiveData;
            oRetur.Beskrivelse = Beskrivelse;
            oRetur.Dato = Dato;
            oRetur.Favoritt = Favoritt;
            oRetur.KonstruksjonsId = KonstruksjonsId;
            oRetur.Kortnavn = Kortnavn;
            oRetur.Lydisolering.PropertyChanged -= oRetur.Lydisolering_PropertyChanged;
            oRetur.Lydisolering = Lydisolering.Clone();
            oRetur.Lydisolering.PropertyChanged += oRetur.Lydisolering_PropertyChanged;
            oRetur.Opprinnelse = Opprinnelse;
            if (Skisse != null)
            {
                oRetur.Skisse = Skisse.Clone();
                oRetur.Skisse.PropertyChanged += oRetur.Skisse_PropertyChanged;
            }
            oRetur.Ctr505000 = Ctr505000;
            oRetur.Ctr1003150 = Ctr1003150;
            return oRetur;
        }

        /// <summary>
        /// Returns the first element whose trimmed, upper-cased construction id equals the trimmed,
        /// upper-cased argument, so " k1" matches "K1". Returns null if nothing matches; a null
        /// argument throws on Trim.
        /// </summary>
        public static Bygningselement FinnElement(SBindingList<Bygningselement> liste, string KonstruksjonsID)
        {
            KonstruksjonsID = KonstruksjonsID.Trim().ToUpper();
            foreach (var the in liste)
            {
                if (the.KonstruksjonsId.Trim().ToUpper() == KonstruksjonsID)
                    return the;
            }
            return null;
        }

        /// <summary>
        /// Builds a label such as "K1: 52.3 dB (+2) (short)". The kortnavn part is left out when it
        /// is blank.
        /// </summary>
        public string HentIDBeskrivelse()
        {
            string sRetur;
            // -999 is shown when lydisolering has no RW level.
            double d = -999D;
            var n = lydisolering.FinnNivå("RW");
            if (n != null)
                d = n.verdi;
            d = Math.Round(d, 1);
            // The global clsInMod.UseReducedSpectrum switch selects which of the two cached Ctr
            // values is displayed.
            double ctr = clsInMod.UseReducedSpectrum ? Ctr1003150 : Ctr505000;
            // Non-positive values are formatted with no decimals, so -3.4 shows as "-3"; positive
            // values keep the default formatting with a "+" prefix, so 2 shows as "+2". d.ToString
            // uses the current culture's decimal separator.
            string ctrStr = ctr <= 0D ? ctr.ToString("0") : "+" + ctr.ToString();
            if (kortnavn.Trim().Length > 0)
                sRetur = konstruksjonsId + ": " + d.ToString() + " dB (" + ctrStr + ") (" + kortnavn + ")";
            else
                sRetur = konstruksjonsId + ": " + d.ToString() + " dB (" + ctrStr + ")";
            return sRetur;
        }

        // Slå sammen med other og lagre i this
        public void Merge(Bygningselement other, enFletting fletting, enDatabredde bredde)
        {
            // Only the Oppdater mode is handled; any other mode throws with the mode's text.
            if (fletting == enFletting.Oppdater)
            {
                // Oppdater med verdiene i other
                AktiveData = other.AktiveData;
                Kategori = other.Kategori;
                // Blank text in other never overwrites existing text, and a DateTime.MinValue date
                // in other counts as unset.
                if (other.Beskrivelse.Trim().Length > 0)
                    Beskrivelse = other.Beskrivelse;
                if (other.Dato.CompareTo(System.DateTime.MinValue) > 0)
                    Dato = other.Dato;
                // AktiveData has already been taken from other, so an inactive result can never be
                // a favourite.
                Favoritt = other.Favoritt && AktiveData;
                if (other.KonstruksjonsId.Trim().Length > 0)
                    KonstruksjonsId = other.KonstruksjonsId;
                if (other.Kortnavn.Trim().Length > 0)
                    Kortnavn = other.Kortnavn;
                if (other.Opprinnelse.Trim().Length > 0)
                    Opprinnelse = other.Opprinnelse;
                // _IsUpdating suppresses a recalculation on every forwarded Støy change during the
                // merge; finally clears it and recalculates once, even if Merge throws.
                try
                {
                    _IsUpdating = true;
                    Lydisolering.Merge(other.Lydisolering, fletting, true, bredde);
                }
                finally
                {
                    _IsUpdating = false;
                    CalculateCtr();
                }
                if (AktiveData)
                {
                    if (other.Skisse != null)
                    {
                        // The sketch object is taken over from other, not copied: its existing
                        // listeners are cleared, and it is then shared with other.
                        other.Skisse.ClearNotify();
                        if (Skisse != null)
                            Skisse.ClearNotify();
                        // Assigning the field bypasses the skisse setter, so the subscription is
                        // added by hand and no skisse change event is raised.
                        Skisse = other.Skisse;
                        if (Skisse != null)
                            Skisse.PropertyChanged += this.Skisse_PropertyChanged;
                    }
                }
                else
                {
                    // Inactive elements drop their sketch completely.
                    if (Skisse != null)
                        Skisse.ClearNotify();
                    Skisse = null;
                }
            }
            else
                throw new Exception("Flettemetode '" + clsInMod.enFletting2Str(fletting) + "' er ikke implementert");
        }

        /// <summary>
        /// Defines the columns of the Bygningselement table. Below Full width, all three lists are
        /// empty, matching GetTable, which loads no table in that case. The three lists are
        /// parallel: entry n of felt, typ and len describe the same column.
        /// </summary>
        public static void GetFields(enDatabredde bredde, out List<string> felt, out List<OleDbType> typ, out List<int> len)
        {
            felt = new List<string>();
            typ = new List<OleDbType>();
            len = new List<int>();
            if (bredde < enDatabredde.Full)
                return;
            felt.Add("id");
            typ.Add(OleDbType.Binary);
            len.Add(16);
            felt.Add("kategori");
            typ.Add(OleDbType.VarChar);
            len.Add(50);
            felt.Add("beskrivelse");
            typ.Add(OleDbType.VarChar);
            len.Add(4000);
            felt.Add("bygning");
            // The bygning column holds the parent building number written by UpdateDBTable; 0 is
            // the length given for this fixed-size integer column.
            typ.Add(OleDbType.Integer);
            len.Add(0);
            felt.Add("dato");
            typ.Add(OleDbType.VarChar);
            len.Add(50);
            felt.Add("kortnavn");
            typ.Add(OleDbType.VarChar);
            len.Add(50);
            felt.Add("konstruksjonsid");
            typ.Add(OleDbType.VarChar);
            len.Add(50);
            felt.Add("opprinnelse");
            typ.Add(OleDbType.VarChar);
            len.Add(255);
        }

        /// <summary>
        /// Adds this element's GUID hash under "bygningselement" and then asks the children to add
        /// theirs. A duplicate GUID makes Dictionary.Add throw, and the rethrown message is
        /// prefixed with epos to show which part failed.
        /// </summary>
        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            string subtyp = "bygningselement";
            string epos = "";
            // Dette inkluderer selv og underklasser
            try
            {
                epos = "bygningselement";
                if (!IDlst.ContainsKey(subtyp))
                    IDlst.Add(subtyp, new Dictionary<string, bool>());
                IDlst[subtyp].Add(CU.Bytes2Hash(Guid_), true);
                epos = "lydisolering";
                Lydisolering.GetAllIDs(IDlst);
                epos = "skisse";
                if (Skisse != null)
                    Skisse.GetAllIDs(IDlst);
            }
            catch (Exception e)
            {
                throw new Exception(epos + "; " + e.Message);
            }
        }

        /// <summary>
        /// Loads the element rows that match the filter or building selection, then registers in
        /// the shared dictionaries the table, the column delegate and indexes on "id" and
        /// "bygning". UpdateDBTable and UpdateFromTable look rows up through these dictionaries.
        /// Returns false and queues errors on failure. Below Full width, nothing is loaded and true
        /// is returned.
        /// </summary>
        public static bool GetTable(clsDataIO dbconn, enDatabredde bredde, string filter, bool BrukByggedit, string byggedit,
            Dictionary<string, DataTable> tables, Dictionary<string, dlgGetDBFields> tabflds,
            Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, DataSet ds, IDbDataAdapter adapt, ConcurrentQueue<CommonUtils.typError> Errors)
        {
            if (bredde < enDatabredde.Full)
                return true;

            System.Text.StringBuilder sqlstr = new System.Text.StringBuilder(1000);
            string subtype = "bygningselement";

            try
            {
                List<string> felt;
                List<OleDbType> typ;
                List<int> len;
                GetFields(bredde, out felt, out typ, out len);

                sqlstr.Append("SELECT " + subtype + ".*");
                sqlstr.Append(" FROM Bygningselement WHERE ");
                sqlstr.Append(clsDatabase.GetSqlEndClause("Bygningselement.bygning", filter, byggedit, !BrukByggedit));

                if (!dbconn.GetRecordset(sqlstr.ToString(), subtype, ds, adapt, out DataTable tabell))
                {
                    dbconn.GetErrors(Errors);
                    return false;
                }
                // Dictionary.Add throws if this subtype is already registered; the catch below
                // turns that into a queued error and false.
                tables.Add(subtype, tabell);
                tabflds.Add(subtype, new dlgGetDBFields(GetFields));

                var idx = new Dictionary<string, Dictionary<string, List<int>>>();
                tabidcs.Add(subtype, idx);
                // Lag indekser
                clsDatabase.GetGuidIDX(tabell, idx, new List<string> { "id", "bygning" });

                return true;
            }
            catch (Exception e)
            {
                // Errors is shared, so reporting is serialized on clsInMod.SignalLock.
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, e, "Feil ved fylling av tabell '" + subtype + "'", subtype);
                }
                return false;
            }
        }

        /// <summary>
        /// Writes this element into the loaded table, reusing its row if the id index has one and
        /// otherwise appending a row. It then lets the Støy write its rows, and the sketch too at
        /// Full width. A missing table means this width does not store elements, so true is
        /// returned.
        /// </summary>
        public bool UpdateDBTable(Bygning parent, int idx, Dictionary<string, DataTable> tables,
            Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde, ConcurrentQueue<CommonUtils.typError> Errors)
        {
            string subtype = "bygningselement";
            string id = "";
            try
            {
                if (!tables.ContainsKey(subtype))
                    return true;

                DataTable tabell = tables[subtype];
                var idx2 = tabidcs[subtype];

                id = CU.Bytes2Hash(Guid_);
                DataRow raden;
                if (idx2["id"].ContainsKey(id))
                    raden = tabell.Rows[idx2["id"][id][0]];
                else
                {
                    // Rows.Count is read before the row is added, so the recorded index is exactly
                    // the position of the new row.
                    idx2["id"].Add(id, new List<int> { tabell.Rows.Count });
                    raden = tabell.NewRow();
                    tabell.Rows.Add(raden);
                    clsDatabase.Obj2TabCol(raden, "id", Guid_);
                }
                // Updated on every call, so an existing row is moved to the parent passed in.
                clsDatabase.Obj2TabCol(raden, "bygning", parent.bygningsnummer);
                clsDatabase.Obj2TabCol(raden, "kategori", Kategori);
                clsDatabase.Obj2TabCol(raden, "beskrivelse", Beskrivelse);
                clsDatabase.Obj2TabCol(raden, "dato", Dato.ToISODateString("_", true, ':'));
                clsDatabase.Obj2TabCol(raden, "konstruksjonsid", KonstruksjonsId);
                clsDatabase.Obj2TabCol(raden, "kortnavn", Kortnavn);
                clsDatabase.Obj2TabCol(raden, "opprinnelse", Opprinnelse);

                if (!Lydisolering.UpdateDBTable(this, parent.konfigurasjon, 0, tables, tabidcs, bredde, Errors))
                    return false;
                if (bredde == enDatabredde.Full && Skisse != null)
                {
                    if (!Skisse.UpdateDBTable(null, this, 0, tables, tabidcs, bredde, Errors))
                        return false;
                }
                return true;
            }
            catch (Exception e)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, e, "Feil ved oppdatering av " + subtype.ToLower() + " # " + idx.ToString() +
                    " [" + id + "] i tabell", subtype);
                }
                return false;
            }
        }

        /// <summary>
        /// Reads this element back from the table rows that GetTable loaded. A missing row for this
        /// id throws and ends in a queued error with false. The Støy row, and at Full width the
        /// Bilde row, are found through the indexes stored under "stoy" and "bilde" and keyed by
        /// this element's id.
        /// </summary>
        public bool UpdateFromTable(Konfigurasjon konfig, int idx, Dictionary<string, DataTable> tables,
            Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde, int DBverM, int DBverS, ConcurrentQueue<CommonUtils.typError> Errors)
        {
            string subtype = "bygningselement";
            string id = "";
            try
            {
                if (!tables.ContainsKey(subtype))
                    return true;

                DataTable tabell = tables[subtype];
                var idx2 = tabidcs[subtype];

                id = CU.Bytes2Hash(Guid_);
                DataRow raden;
                if (idx2["id"].ContainsKey(id))
                    raden = tabell.Rows[idx2["id"][id][0]];
                else
                    throw new Exception("Finner ikke data for " + subtype + " med id " + id);

                // TabCol2Str writes through ref directly into the fields, so no change events are
                // raised for these values.
                clsDatabase.TabCol2Str(raden, "beskrivelse", ref Beskrivelse);
                Beskrivelse = Beskrivelse.Trim();
                clsDatabase.TabCol2Str(raden, "konstruksjonsid", ref KonstruksjonsId);
                KonstruksjonsId = konstruksjonsId.Trim();
                clsDatabase.TabCol2Str(raden, "kortnavn", ref Kortnavn);
                Kortnavn = Kortnavn.Trim();
                clsDatabase.TabCol2DT(raden, "dato", ref Dato);
                clsDatabase.TabCol2Str(raden, "opprinnelse", ref Opprinnelse);
                Opprinnelse = Opprinnelse.Trim();
                try
                {
                    _IsUpdating = true;
                    string subtype2 = "stoy";
                    // Only the first indexed Støy row for this id is used; if none exists, the
                    // current lydisolering is kept.
                    if (tabidcs[subtype2][subtype].ContainsKey(id) && tabidcs[subtype2][subtype][id].Count > 0)
                    {
                        raden = tables[subtype2].Rows[tabidcs[subtype2][subtype][id][0]];
                        var gid = (byte[])raden["id"];
                        Lydisolering.PropertyChanged -= this.Lydisolering_PropertyChanged;
                        // A new Støy is created with the row's GUID and then filled by its own
                        // UpdateFromTable.
                        Lydisolering = new Støy(gid);
                        Lydisolering.PropertyChanged += this.Lydisolering_PropertyChanged;
                        if (!Lydisolering.UpdateFromTable(konfig, 0, tables, tabidcs, bredde, DBverM, DBverS, Errors))
                            return false;
                    }
                    if (bredde == enDatabredde.Full)
                    {
                        subtype2 = "bilde";
                        if (tabidcs[subtype2][subtype].ContainsKey(id) && tabidcs[subtype2][subtype][id].Count > 0)
                        {
                            raden = tables[subtype2].Rows[tabidcs[subtype2][subtype][id][0]];
                            var gid = (byte[])raden["id"];
                            Skisse = new Bilde(gid);
                            Skisse.PropertyChanged += this.Skisse_PropertyChanged;
                            if (!Skisse.UpdateFromTable(0, tables, tabidcs, bredde, DBverM, DBverS, Errors))
                                return false;
                        }
                    }
                }
                finally
                {
                    _IsUpdating = false;
                    CalculateCtr();
                }
                return true;
            }
            catch (Exception e)
            {
                lock (clsInMod.SignalLock)
                {
                    CU.SetError(Errors, e, "Feil ved oppdatering av " + subtype.ToLower() + " med id " + id, subtype);
                }
                return false;
            }
        }

        /// <summary>
        /// Needs an RW level and an R-type spectrum on lydisolering; if either is missing, both
        /// values become 0. The first R spectrum found is used, and it must have at least 24
        /// entries, one per weighting position 0 to 23.
        /// </summary>
        public void CalculateCtr()
        {
            int j;
            double rw, sum1, sum2;
            double[] r = null;
            double[] LNT = { 0D, 0D, 0D, 0D, 0D, 0D, -20D, -20D, -18D, -16D, -15D, -14D, -13D, -12D, -11D, -9D, -8D, -9D, -10D, -11D, -13D, -15D, 0D, 0D };
            double[] NT = { 0D, 0D, 0D, -25D, -23D, -21D, -20D, -20D, -18D, -16D, -15D, -14D, -13D, -12D, -11D, -9D, -8D, -9D, -10D, -11D, -13D, -15D, -16D, -18D };


            var p = lydisolering.FinnNivå("RW");
            if (p != null)
                rw = p.verdi;
            else
            {
                Ctr1003150 = Ctr505000 = 0D;
                return;
            }

            for (var i = 0; i < lydisolering.spekter.Count; i++)
            {
                var sp = lydisolering.spekter[i];

                if (sp.spektertype == enSpektertype.R)
                {
                    r = sp.getSpekterverdier(true);
                    break;
                }
            }
            if (r == null)
            {
                Ctr1003150 = Ctr505000 = 0D;
                return;
            }

            // C50-5000
            sum2 = sum1 = 0D;
            // Ctr505000 sums NT over positions 3 to 23, while Ctr1003150 sums LNT only over
            // positions 6 to 21. Each spectrum value is rounded to one decimal before use.
            for (j = 3; j < 24; j++)
            {
                sum2 += Math.Pow(10, 0.1 * (NT[j] - Math.Round(r[j], 1)));
                if (j >= 6 && j < 22)
                    sum1 += Math.Pow(10, 0.1 * (LNT[j] - Math.Round(r[j], 1)));
            }
            // The level is rounded to whole dB before RW is subtracted. For example, if
            // -10·log10(sum1) is 52.3, it rounds to 52, and with RW 50 the result is +2.
            Ctr1003150 = Math.Round(-10 * Math.Log10(sum1)) - rw;
            Ctr505000 = Math.Round(-10 * Math.Log10(sum2)) - rw;
        }

    }
}
