/*
 * Models one sound path for an indoor-noise object. Each path links a required parent, a required
 * building element and an optional facade point, and carries area, description, reference numbers,
 * extra damping and its reason. Changes to its own properties raise PropertyChanged, and change
 * events from the linked element and facade point are passed on under this object's property
 * names. Validate finds the linked objects by reference in the parent building's lists and stores
 * their positions in pntidx and elmidx. Save and Clone depend on those positions and run the
 * validation themselves first. Load rebuilds a path from a byte record, and GetTable,
 * UpdateDBTable and UpdateFromTable move the same data to and from a database table keyed by the
 * id hash.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using ZedGraph;
using System.Text;
using System.Windows.Forms;
using CommonUtils;
using GeoUtils;

#nullable disable

namespace Innemodul
{
    public class Lydveg : INotifyPropertyChanged, IHarGUID
    {
        #region variables

        #region versjon

        /// <summary>
        /// Written as the first two ints of every Save record; Load reads both back before the id.
        /// </summary>
        const int VERSIONMAIN = 1;
        const int VERSIONSUB = 1;

        #endregion

        private StøyInne StøyInne_;
        /// <summary>
        /// Raw id bytes; CU.Bytes2Hash turns them into the string key used in error paths, the ID
        /// list and the table index.
        /// </summary>
        private byte[] Guid_;

        private Fasadepunkt Fasadepunkt_;
        private Bygningselement Bygningselement_;
        public double _BidragLEQ;
        double Areal;
        string Beskrivelse = "";
        int RefID;
        int KoblingID;
        double Tilleggsdemping;
        string ÅrsakTilTillegg = "";
        /// <summary>
        /// Positions of the facade point and element in the building's lists, or -1 when not found.
        /// Only Validate sets them, and Save and Clone read whatever the last validation left here.
        /// </summary>
        int pntidx = -1;
        int elmidx = -1;

        #endregion

        #region constructors and destructor

        /// <summary>
        /// The parent and element must be non-null, but fpunkt may be null. RefID gets a fresh
        /// number from the room here; Load and Clone overwrite it straight after construction.
        /// </summary>
        public Lydveg(StøyInne sti, byte[] GUID, Fasadepunkt fpunkt, Bygningselement elem)
        {
            if (sti == null) throw new ArgumentNullException("sit", "Innestøy kan ikke være tom");
            if (GUID == null) throw new ArgumentNullException("GUID", "GUID kan ikke være tom");
            if (elem == null) throw new ArgumentNullException("elem", "Bygningselement kan ikke være tomt");

            Guid_ = GUID;
            StøyInne_ = sti;
            Fasadepunkt_ = fpunkt;
            Bygningselement_ = elem;
            RefID = sti.romsituasjon.rom.HentNyLydvegRefID();

            // Subscribing here lets edits to the linked element reach this object's listeners.
            // DisconnectNotifications and NullstillElement remove the subscription again.
            Bygningselement_.PropertyChanged += Bygningselement__PropertyChanged;
            if (Fasadepunkt_ != null) Fasadepunkt_.PropertyChanged += Fasadepunkt__PropertyChanged;
        }

        #endregion

        #region properties

        public StøyInne støyInne
        {
            get => StøyInne_;
            set
            {
                // Assigning null always reaches the throw, because the field cannot be null after
                // construction and so always differs from null.
                if (StøyInne_ != value)
                {
                    if (value == null) throw new ArgumentNullException("støyInne", "Innestøy kan ikke være tom");
                    StøyInne_ = value;
                    NotifyPropertyChanged("støyInne");
                }
            }
        }

        public byte[] guid => Guid_;

        public Fasadepunkt fasadepunkt
        {
            get => Fasadepunkt_;
            set
            {
                // The handler is moved from the old facade point to the new one, so the old
                // point's changes stop being relayed. Null is allowed on both sides.
                if (Fasadepunkt_ != value)
                {
                    if (Fasadepunkt_ != null) Fasadepunkt_.PropertyChanged -= Fasadepunkt__PropertyChanged;
                    Fasadepunkt_ = value;
                    if (Fasadepunkt_ != null) Fasadepunkt_.PropertyChanged += Fasadepunkt__PropertyChanged;
                    NotifyPropertyChanged("fasadepunkt");
                }
            }
        }

        private void Fasadepunkt__PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only "OutCalc" changes on the facade point are forwarded, and they are re-raised
            // under the name "fasadepunkt".
            if (e.PropertyName == "OutCalc") NotifyPropertyChanged("fasadepunkt");
        }

        public Bygningselement bygningselement
        {
            get => Bygningselement_;
            set
            {
                if (Bygningselement_ != value)
                {
                    if (value == null) throw new ArgumentNullException("bygningselement", "Bygningselement kan ikke være tomt");
                    if (Bygningselement_ != null) Bygningselement_.PropertyChanged -= Bygningselement__PropertyChanged;
                    Bygningselement_ = value;
                    Bygningselement_.PropertyChanged += Bygningselement__PropertyChanged;
                    NotifyPropertyChanged("bygningselement");
                }
            }
        }

        private void Bygningselement__PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every change on the element is forwarded, whatever property name it carries.
            NotifyPropertyChanged("bygningselement");
        }

        public double areal
        {
            get => Areal;
            set
            {
                if (Areal != value)
                {
                    Areal = value;
                    NotifyPropertyChanged("areal");
                }
            }
        }

        public string beskrivelse
        {
            get => Beskrivelse;
            set
            {
                if (Beskrivelse != value)
                {
                    // Null becomes "", so Save's length sum and UpdateFromTable's Trim always get
                    // a string. Assigning null over "" still raises a notification, because ""
                    // differs from null.
                    if (value == null) Beskrivelse = ""; else Beskrivelse = value;
                    NotifyPropertyChanged("beskrivelse");
                }
            }
        }

        public int refID
        {
            get => RefID;
            set
            {
                if (RefID != value)
                {
                    RefID = value;
                    NotifyPropertyChanged("refID");
                }
            }
        }

        public int koblingID
        {
            get => KoblingID;
            set
            {
                if (KoblingID != value)
                {
                    KoblingID = value;
                    NotifyPropertyChanged("koblingID");
                }
            }
        }

        public double tilleggsdemping
        {
            get => Tilleggsdemping;
            set
            {
                if (Tilleggsdemping != value)
                {
                    // Values must lie within -20..20 inclusive. For example, 20 and -20 pass and
                    // 20.5 throws. Load, Clone, CopyNew and UpdateFromTable write the field
                    // directly and skip this check.
                    if (Math.Abs(value) > 20) throw new ArgumentOutOfRangeException("tilleggsdemping", value, "Tilleggsdemping større enn tillatt verdi");
                    Tilleggsdemping = value;
                    NotifyPropertyChanged("tilleggsdemping");
                }
            }
        }

        public string årsakTilTillegg
        {
            get => ÅrsakTilTillegg;
            set
            {
                if (ÅrsakTilTillegg != value)
                {
                    if (value == null) ÅrsakTilTillegg = ""; else ÅrsakTilTillegg = value;
                    NotifyPropertyChanged("årsakTilTillegg");
                }
            }
        }
        #endregion

        #region notification
        public event PropertyChangedEventHandler PropertyChanged;

        public void ClearNotify()
        {
            // Drops every outside subscriber at once, including handlers this class did not add.
            PropertyChanged = null;
        }

        public void DisconnectNotifications()
        {
            if (Bygningselement_ != null) Bygningselement_.PropertyChanged -= Bygningselement__PropertyChanged;
            if (Fasadepunkt_ != null) Fasadepunkt_.PropertyChanged -= Fasadepunkt__PropertyChanged;
        }

        /// <summary>
        /// Each handler is removed and then added, so each link ends with exactly one subscription.
        /// Removing a handler that is not attached does nothing.
        /// </summary>
        public void ReApplyNotifications()
        {
            if (Bygningselement_ != null)
            {
                Bygningselement_.PropertyChanged -= Bygningselement__PropertyChanged;
                Bygningselement_.PropertyChanged += Bygningselement__PropertyChanged;
            }
            if (Fasadepunkt_ != null)
            {
                Fasadepunkt_.PropertyChanged -= Fasadepunkt__PropertyChanged;
                Fasadepunkt_.PropertyChanged += Fasadepunkt__PropertyChanged;
            }
        }

        private void NotifyPropertyChanged(String name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Leaves the path without an element. Validate then reports the element as missing, and
        /// FinnFasadePBElement needs a non-null element because it reads konstruksjonsId from it.
        /// </summary>
        public void NullstillElement()
        {
            if (Bygningselement_ != null)
            {
                Bygningselement_.PropertyChanged -= Bygningselement__PropertyChanged;
                Bygningselement_ = null;
                NotifyPropertyChanged("bygningselement");
            }
        }

        #endregion

        /// <summary>
        /// Re-points the links to the instances held in the given lists. The element is matched by
        /// konstruksjonsId and the facade point by guid. The property setters are used so that
        /// event subscriptions move along with the links.
        /// </summary>
        public void FinnFasadePBElement(SBindingList<Fasadepunkt> fpnts, SBindingList<Bygningselement> belems)
        {
            Bygningselement be;
            Fasadepunkt fp;

            be = Bygningselement.FinnElement(belems, Bygningselement_.konstruksjonsId);
            if (be != Bygningselement_) bygningselement = be;
            
            if (Fasadepunkt_ != null)
            {
                fp = Fasadepunkt.FinnFasadepunkt(fpnts, Fasadepunkt_.guid);
                // If the list has no facade point with this guid, the current one is added to the
                // list rather than dropping the link.
                if (fp == null) fpnts.Add(Fasadepunkt_);
                else if (fp != Fasadepunkt_) fasadepunkt = fp;
            }
        }

        /// <summary>
        /// The sti argument is the caller's location prefix, and this path's RefID and id hash are
        /// appended to it for every message. An empty result means valid.
        /// </summary>
        public List<string> Validate(string sti, bool ignoreMissingFP)
        {
            List<string> errors = new List<string>();

            try
            {
                sti += "; Lydveg '" + RefID + "' [" + CU.Bytes2Hash(Guid_) + "]";

                SBindingList<Fasadepunkt> fpnts = støyInne.romsituasjon.rom.bruksenhet.bygning.fasadepunkt;
                SBindingList<Bygningselement> belems = støyInne.romsituasjon.rom.bruksenhet.bygning.bygningselement;
                SBindingList<Lydveg> lveger = støyInne.lydveger;

                // Reset so that a position from an earlier run cannot survive when the object is
                // no longer in the list.
                pntidx = -1;
                for (int p = 0; p < fpnts.Count; p++)
                {
                    // Comparison is by reference, so an equal but separate instance counts as
                    // missing.
                    if (fpnts[p] == fasadepunkt)
                    {
                        pntidx = p;
                        break;
                    }
                }

                elmidx = -1;
                for (int e = 0; e < belems.Count; e++)
                {
                    if (belems[e] == bygningselement)
                    {
                        elmidx = e;
                        break;
                    }
                }

                int thisidx = -1;
                for (int l = 0; l < lveger.Count; l++)
                {
                    if (lveger[l] == this)
                    {
                        thisidx = l;
                        break;
                    }
                }

                if (elmidx == -1) errors.Add(sti + ": Bygningselement finnes ikke i bygningens liste over bygningselement");
                if (thisidx == -1) errors.Add(sti + ": Finnes ikke i tilhørende innestøy");

                // When this block is skipped, pntidx is still searched above. With no facade point
                // it stays -1, Save writes -1, and Load reads that back as no facade point.
                if (!ignoreMissingFP)
                {
                    if (pntidx == -1) errors.Add(sti + ": Fasadepunkt finnes ikke i bygningens liste over fasadepunkt");
                    // With no facade point, reading fasadepunkt.kilde throws, and the catch below
                    // replaces the detailed errors with the single generic one.
                    if (fasadepunkt.kilde != støyInne.kilde) errors.Add(sti + ": Fasadepunkt og innestøy tilhører ulike kilder");

                    int utsitnum = -1;
                    SBindingList<Utesituasjon> utsits = fasadepunkt.utesituasjoner;
                    for (int u = 0; u < utsits.Count; u++)
                    {
                        // The facade point must have an outdoor situation with the same situation
                        // as the parent's room situation; the first match is enough.
                        if (utsits[u].situasjon == støyInne.romsituasjon.situasjon)
                        {
                            utsitnum = u;
                            break;
                        }
                    }
                    if (utsitnum == -1) errors.Add(sti + ": Uoverensstemmelse mellom tilhørende romsituasjon og fasadepunktets utesituasjoner");
                }
            }
            catch (Exception)
            {
                // Any exception during the checks ends up here, and errors gathered before it stay
                // in the list.
                errors.Add(sti + ": Ukjent feil ved validering");
            }

            return errors;
        }

        private bool IsValid(bool ignoreMissingFP)
        {
            // Uses an empty prefix because only the error count matters.
            return Validate("", ignoreMissingFP).Count == 0;
        }

        public byte[] Save(bool ignoreMissingFP)
        {
            int bytelen, pos;

            // This validation also refreshes pntidx and elmidx, which are written below.
            if (!IsValid(ignoreMissingFP))
                throw new InvalidOperationException("Lydveg kan ikke lagres i den nåværende tilstanden");

            // The 40 covers the two version ints, the 16-byte id, the two positions and Areal
            // (4+4+16+4+4+8). Each string counts 4 plus its Length, and the remaining 4+4+8 are
            // RefID, KoblingID and Tilleggsdemping. For example, with both strings empty the array
            // is 64 bytes, and a 5-character description makes it 69.
            bytelen = 40 + 4 + Beskrivelse.Length + 4 + 4 + 8 + 4 + ÅrsakTilTillegg.Length;

            pos = 0;
            byte[] barr = new byte[bytelen];
            // The write order must match the read order in Load exactly, since pos just advances
            // field by field.
            CU.PutBytesInt(barr, ref pos, VERSIONMAIN);
            CU.PutBytesInt(barr, ref pos, VERSIONSUB);
            CU.PutBytesHash(barr, ref pos, Guid_);
            CU.PutBytesInt(barr, ref pos, pntidx);
            CU.PutBytesInt(barr, ref pos, elmidx);
            CU.PutBytesDouble(barr, ref pos, Areal);
            CU.PutBytesString(barr, ref pos, Beskrivelse);
            CU.PutBytesInt(barr, ref pos, RefID);
            CU.PutBytesInt(barr, ref pos, KoblingID);
            CU.PutBytesDouble(barr, ref pos, Tilleggsdemping);
            CU.PutBytesString(barr, ref pos, ÅrsakTilTillegg);

            return barr;
        }

        /// <summary>
        /// Reads a record written by Save. The positions refer to the parent building's current
        /// element and facade point lists, so those lists must be in the same order as when the
        /// record was saved.
        /// </summary>
        public static Lydveg Load(StøyInne parent, byte[] bytes, bool NewGUID)
        {
            int bytept, majver, minver, pntidx, elmidx;
            byte[] guid;
            Fasadepunkt fpnt;
            Bygningselement elem;
            Lydveg res;

            bytept = 0;
            majver = CU.GetBytesInt(bytes, ref bytept);
            minver = CU.GetBytesInt(bytes, ref bytept);
            guid = CU.GetBytesHash(bytes, ref bytept);
            // The stored id is read first even when it is replaced, so bytept still moves past it.
            if (NewGUID) guid = System.Guid.NewGuid().ToByteArray();
            pntidx = CU.GetBytesInt(bytes, ref bytept);
            elmidx = CU.GetBytesInt(bytes, ref bytept);

            fpnt = null;
            // The element position is used as is; only the facade point position is checked, with
            // -1 meaning none.
            elem = parent.romsituasjon.rom.bruksenhet.bygning.bygningselement[elmidx];
            if (pntidx >= 0) fpnt = parent.romsituasjon.rom.bruksenhet.bygning.fasadepunkt[pntidx];
            res = new Lydveg(parent, guid, fpnt, elem);

            // The fields are set directly, so no PropertyChanged is raised and the damping range
            // is not checked.
            res.Areal = CU.GetBytesDouble(bytes, ref bytept);
            res.Beskrivelse = CU.GetBytesString(bytes, ref bytept);
            res.RefID = CU.GetBytesInt(bytes, ref bytept);
            res.KoblingID = CU.GetBytesInt(bytes, ref bytept);
            res.Tilleggsdemping = CU.GetBytesDouble(bytes, ref bytept);
            // A record that ends right after Tilleggsdemping is accepted, and ÅrsakTilTillegg then
            // keeps its "" default.
            if (bytept == bytes.Length) return res;
            res.ÅrsakTilTillegg = CU.GetBytesString(bytes, ref bytept);
            return res;
        }

        /// <summary>
        /// Builds a copy under another parent by using the same list positions in that parent's
        /// building. It keeps the same id and RefID. Because IsValid(false) is used, a facade point
        /// is required.
        /// </summary>
        public Lydveg Clone(StøyInne parent)
        {
            Lydveg res;

            if (!IsValid(false))
                throw new InvalidOperationException("Lydveg kan ikke klones i den nåværende tilstanden");

            // pntidx and elmidx come from the IsValid call above. The object initializer then
            // overwrites the RefID that the constructor just drew.
            res = new Lydveg(parent, Guid_, parent.romsituasjon.rom.bruksenhet.bygning.fasadepunkt[pntidx], parent.romsituasjon.rom.bruksenhet.bygning.bygningselement[elmidx])
            {
                Areal = Areal,
                Beskrivelse = Beskrivelse,
                RefID = RefID,
                KoblingID = KoblingID,
                Tilleggsdemping = Tilleggsdemping,
                ÅrsakTilTillegg = ÅrsakTilTillegg
            };

            return res;
        }

        /// <summary>
        /// Makes an independent copy with a new random id, a fresh RefID from SI's room and
        /// KoblingID reset to 0. It does no validation, and FP may be null.
        /// </summary>
        public Lydveg CopyNew(StøyInne SI, Fasadepunkt FP, Bygningselement BE)
        {
            Lydveg res = new Lydveg(SI, System.Guid.NewGuid().ToByteArray(), FP, BE)
            {
                Areal = Areal,
                Beskrivelse = Beskrivelse,
                RefID = SI.romsituasjon.rom.HentNyLydvegRefID(),
                KoblingID = 0,
                Tilleggsdemping = Tilleggsdemping,
                ÅrsakTilTillegg = ÅrsakTilTillegg
            };

            return res;
        }

        /// <summary>
        /// Describes the table columns in storage order as parallel lists of name, OLE DB type and
        /// length, with 0 for fixed-size types. Below basis width all three lists come back empty.
        /// </summary>
        public static void GetFields(enDatabredde bredde, out List<string> felt, out List<OleDbType> typ, out List<int> len)
        {
            felt = new List<string>();
            typ = new List<OleDbType>();
            len = new List<int>();

            if (bredde < enDatabredde.basis) return;

            felt.Add("id"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("bygningselement"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("fasadepunkt"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("stoyInne"); typ.Add(OleDbType.Binary); len.Add(16);
            felt.Add("areal"); typ.Add(OleDbType.Double); len.Add(0);
            felt.Add("beskrivelse"); typ.Add(OleDbType.VarChar); len.Add(4000);
            felt.Add("koblingID"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("refID"); typ.Add(OleDbType.Integer); len.Add(0);
            felt.Add("tilleggsdemping"); typ.Add(OleDbType.Double); len.Add(0);
            felt.Add("årsakTilTillegg"); typ.Add(OleDbType.VarChar); len.Add(255);
        }

        /// <summary>
        /// Registers the id hash under "lydveg". Dictionary.Add throws on a hash already present,
        /// and the catch passes that on unchanged.
        /// </summary>
        public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            string bnavn = "lydveg";
            try
            {
                if (!IDlst.ContainsKey(bnavn)) IDlst.Add(bnavn, new Dictionary<string, bool>());
                IDlst[bnavn].Add(CU.Bytes2Hash(Guid_), true);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads only paths whose element's building matches the filter clause from
        /// clsDatabase.GetSqlEndClause. On success it registers the table, a GetFields delegate and
        /// an index built over the "id" and "stoyInne" columns, all under "lydveg".
        /// </summary>
        public static bool GetTable(CommonUtils.clsDataIO dbconn, enDatabredde bredde, string filter, bool BrukByggedit, string byggedit, Dictionary<string, DataTable> tables, Dictionary<string, dlgGetDBFields> tabflds, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, DataSet ds, IDbDataAdapter adapt, ConcurrentQueue<typError> Errors)
        {
            if (bredde < enDatabredde.basis) return true;

            Dictionary<string, Dictionary<string, List<int>>> tabidxs;
            List<string> felt, tgkeys;
            List<OleDbType> typ;
            List<int> len;
            DataTable table;
            StringBuilder clause = new StringBuilder(1000);

            string bnavn = "lydveg";
            try
            {
                GetFields(bredde, out felt, out typ, out len);
                clause.Append("SELECT " + bnavn + ".*");
                clause.Append(" FROM Lydveg WHERE EXISTS (SELECT NULL FROM Bygningselement WHERE Lydveg.bygningselement = Bygningselement.id AND ");
                clause.Append(clsDatabase.GetSqlEndClause("Bygningselement.bygning",filter, byggedit, !BrukByggedit));
                clause.Append(")");
                // On failure the connection's own errors are copied into Errors and false is
                // returned, so the caller can stop.
                if (dbconn.GetRecordset(clause.ToString(), bnavn, ds, adapt, out table))
                {
                    tables.Add(bnavn, table);
                    tabflds.Add(bnavn, new dlgGetDBFields(GetFields));
                    tabidxs = new Dictionary<string, Dictionary<string, List<int>>>();
                    tabidcs.Add(bnavn, tabidxs);
                    tgkeys = new List<string>(); tgkeys.Add("id"); tgkeys.Add("stoyInne");
                    clsDatabase.GetGuidIDX(table, tabidxs, tgkeys);
                    return true;
                }
                else
                {
                    dbconn.GetErrors(Errors); return false;
                }
            }
            catch (Exception ex)
            {
                // Errors is shared, so entries are added under clsInMod.SignalLock.
                lock (clsInMod.SignalLock) CU.SetError(Errors, ex, "Feil ved fylling av tabell '" + bnavn + "'", bnavn);
                return false;
            }
        }

        public bool UpdateDBTable(int idx, Dictionary<string, DataTable> tables, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde, ConcurrentQueue<typError> Errors)
        {
            DataTable table;
            DataRow trow;
            Dictionary<string, Dictionary<string, List<int>>> tabidxs;
            string bnavn = "lydveg";
            string idstrg = "";

            try
            {
                // A path is written only with the building elements it points at (GetTable finds
                // stored paths through them), so a store below full width leaves the table alone.
                if (!tables.ContainsKey(bnavn) || !tables.ContainsKey("bygningselement")) return true;
                table = tables[bnavn];
                tabidxs = tabidcs[bnavn];
                idstrg = CU.Bytes2Hash(Guid_);
                // An existing row is found through the id index. Otherwise a new row is appended,
                // and its index entry records Rows.Count read before the add, which is the new
                // row's position.
                if (tabidxs["id"].ContainsKey(idstrg))
                {
                    trow = table.Rows[tabidxs["id"][idstrg][0]];
                }
                else
                {
                    tabidxs["id"].Add(idstrg, new List<int>(new int[] { table.Rows.Count }));
                    trow = table.NewRow();
                    table.Rows.Add(trow);
                    clsDatabase.Obj2TabCol(trow, "id", Guid_);
                }

                clsDatabase.Obj2TabCol(trow, "stoyInne", StøyInne_.guid);
                // A facade point is needed here. Without one the exception is logged through the
                // catch and false is returned.
                clsDatabase.Obj2TabCol(trow, "fasadepunkt", Fasadepunkt_.guid);
                clsDatabase.Obj2TabCol(trow, "bygningselement", Bygningselement_.guid);
                clsDatabase.Obj2TabCol(trow, "areal", Areal);
                clsDatabase.Obj2TabCol(trow, "beskrivelse", Beskrivelse);
                clsDatabase.Obj2TabCol(trow, "koblingID", KoblingID);
                clsDatabase.Obj2TabCol(trow, "refID", RefID);
                clsDatabase.Obj2TabCol(trow, "tilleggsdemping", Tilleggsdemping);
                clsDatabase.Obj2TabCol(trow, "årsakTilTillegg", ÅrsakTilTillegg);
                
                return true;
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock) CU.SetError(Errors, ex, "Feil ved oppdatering av " + bnavn.ToLower() + " # " + idx + " [" + idstrg + "] i tabell", bnavn);
                return false;
            }
        }

        /// <summary>
        /// Refreshes only the scalar fields from the stored row; the links to parent, element and
        /// facade point stay as they are. A missing row is reported as an error rather than
        /// skipped.
        /// </summary>
        public bool UpdateFromTable(int idx, Dictionary<string, DataTable> tables, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde, int DBverM, int DBverS, ConcurrentQueue<typError> Errors)
        {
            DataTable table;
            DataRow trow;
            Dictionary<string, Dictionary<string, List<int>>> tabidxs;
            string bnavn = "lydveg";
            string idstrg = "";

            try
            {
                if (!tables.ContainsKey(bnavn)) return true;
                table = tables[bnavn];
                tabidxs = tabidcs[bnavn];
                idstrg = CU.Bytes2Hash(Guid_);
                if (tabidxs["id"].ContainsKey(idstrg))
                {
                    trow = table.Rows[tabidxs["id"][idstrg][0]];
                }
                else
                {
                    throw new Exception("Finner ikke data for " + bnavn + " med id " + idstrg);
                }

                // The values go straight into the fields, so no notifications are raised and the
                // damping range is not checked.
                clsDatabase.TabCol2Dbl(trow, "areal", ref Areal);
                // Trim removes padding the database may have added, so text compares equal to what
                // was saved.
                clsDatabase.TabCol2Str(trow, "beskrivelse", ref Beskrivelse); Beskrivelse = Beskrivelse.Trim();
                clsDatabase.TabCol2Int(trow, "refID", ref RefID);
                clsDatabase.TabCol2Int(trow, "koblingID", ref KoblingID);
                clsDatabase.TabCol2Dbl(trow, "tilleggsdemping", ref Tilleggsdemping);
                clsDatabase.TabCol2Str(trow, "årsakTilTillegg", ref ÅrsakTilTillegg); ÅrsakTilTillegg = ÅrsakTilTillegg.Trim();

                return true;
            }
            catch (Exception ex)
            {
                lock (clsInMod.SignalLock) CU.SetError(Errors, ex, "Feil ved oppdatering av " + bnavn.ToLower() + " med id " + idstrg, bnavn);
                return false;
            }
        }
    }
}
