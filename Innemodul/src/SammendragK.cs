/*
 * Holds one summary entry that belongs to a Sammendrag and is tied to one Kilde: outdoor (Ute)
 * maximum and minimum values, indoor (Inne) values in full and reduced variants, traffic inputs,
 * and the two values PSP and SPI, which are rounded to three decimals. The entry moves between
 * three forms: a versioned byte array (Save and Load), a row in the in-memory "sammendragK"
 * DataTable (GetTable fetches rows, UpdateDBTable writes one, UpdateFromTable reads one back), and
 * an in-memory copy made by Clone. Save first runs Validate, which as a side effect stores the
 * Kilde's position in the configuration's source list in kldidx. That position is what the byte
 * format carries, while the table row carries the Kilde's id, looked up by name. Both readers
 * accept older layouts, and fields added in later versions keep their current values when an older
 * record is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Text;
using System.Collections.Concurrent;
using System.Data;
using CommonUtils;
using GeoUtils;

namespace Innemodul
{
    public class SammendragK
    {
        /// <summary>
        /// Save writes this version pair at the head of every array. Load compares the pair it
        /// reads against the thresholds sub &gt; 0, sub &gt; 1 and sub &gt; 2 to decide which
        /// blocks are present. Raising the format therefore means bumping VERSIONSUB, appending the
        /// new fields in Save and adding a matching gate in Load.
        /// </summary>
        private const int VERSIONMAIN = 1;
        private const int VERSIONSUB  = 3;

        private Sammendrag Sammendrag_   = null;
        /// <summary>
        /// Held and exposed only through the rappar property; Save, Load, Clone and the table
        /// methods never touch it.
        /// </summary>
        private Hashtable Rappar         = null;
        private byte[]    Guid_          = null;
        private Kilde     Kilde_         = null;
        private double    Fasadedemping  = 999.0;
        /// <summary>
        /// Position of Kilde_ in the configuration's source list. Validate resets it to -1 and
        /// searches again on every call. Save writes it after IsValid has just refreshed it, so the
        /// saved value is never -1.
        /// </summary>
        private int       kldidx         = -1;
        private string    KoblingsID     = "";
        /// <summary>
        /// When Load reads a 1.0 array, which has no From/To values, these defaults of 0.0 and 1.0
        /// remain in place.
        /// </summary>
        private double    KoblingsIDFrom = 0.0;   // v1.1
        private double    KoblingsIDTo   = 1.0;   // v1.1
        private string    StilleSide     = "-";
        /// <summary>
        /// The Max*Ute fields start at -999.0 and the Min*Ute fields at +999.0. A record read from
        /// an older byte or table version keeps these defaults for every field that version lacks.
        /// </summary>
        private double    MaxLdenUte     = -999.0;
        private double    MaxLeqUte      = -999.0;
        private double    MaxLnightUte   = -999.0;
        private double    MaxL5AUte      = -999.0;
        private double    MaxLmaxUte     = -999.0;
        private double    MinLdenUte     = +999.0; // v1.3
        private double    MinLeqUte      = +999.0; // v1.3
        private double    MinL5AUte      = +999.0; // v1.3
        private double    MaxFPHøyde     = -999.0; // v1.3
        /// <summary>
        /// The traffic fields below and the three minimum fields above come from the 1.3 block.
        /// Load reads them only for versions above 1.2, and UpdateFromTable reads them only for
        /// table versions above 1.4.
        /// </summary>
        private double    ÅDT            = 0.0;    // v1.3
        private double    AndelKveld     = 0.0;    // v1.3
        private double    AndelNatt      = 0.0;    // v1.3
        private double    AndelMiddels   = 0.0;    // v1.3
        private double    AndelTung      = 0.0;    // v1.3
        private int       GrunnlagÅr     = 0;      // v1.3
        private int       PrognoseÅr     = 0;      // v1.3
        private double    Hastighet      = 0.0;    // v1.3
        private string    Dekketype      = "";     // v1.3
        /// <summary>
        /// The four unsuffixed Inne fields belong to the 1.0–1.1 layout. Load and UpdateFromTable
        /// fill them only for old versions, and Clone copies them. Save and UpdateDBTable never
        /// write them, so once a record is stored again only the Full/Red pairs remain.
        /// </summary>
        private double    MaxLeqInne     = -999.0; // v1.0..v1.1
        private double    MaxLeqInneFull = -999.0; // v1.2
        private double    MaxLeqInneRed  = -999.0; // v1.2
        private double    MaxLnightInne  = -999.0; // v1.0..v1.1
        private double    MaxLnightInneFull = -999.0; // v1.2
        private double    MaxLnightInneRed  = -999.0; // v1.2
        private double    MaxNA45Inne    = -999.0; // v1.0..v1.1
        private double    MaxNA45InneFull = -999.0; // v1.2
        private double    MaxNA45InneRed  = -999.0; // v1.2
        private double    MaxLmaxInne    = -999.0; // v1.0..v1.1
        private double    MaxLmaxInneFull = -999.0; // v1.2
        private double    MaxLmaxInneRed  = -999.0; // v1.2
        /// <summary>
        /// These are rounded to three decimals only when set through the PSP and SPI properties.
        /// Load, Clone and UpdateFromTable assign the backing fields directly.
        /// </summary>
        private double    PSP_           = 0.0;
        private double    SPI_           = 0.0;

        /// <summary>
        /// All three arguments are required. The GUID array reference is stored as passed, so the
        /// caller and this object share the same array.
        /// </summary>
        public SammendragK(Sammendrag sdrag, byte[] GUID, Kilde kld)
        {
            if (sdrag == null)
                throw new ArgumentNullException("sdrag", "Sammendrag kan ikke være tomt");
            if (GUID == null)
                throw new ArgumentNullException("GUID", "GUID kan ikke være tom");
            if (kld == null)
                throw new ArgumentNullException("kld", "Kilde kan ikke være tom");
            Sammendrag_ = sdrag;
            Guid_       = GUID;
            Kilde_      = kld;
        }

        public Sammendrag
            sammendrag
        {
            get { return Sammendrag_; }
        }

        public Hashtable
            rappar
        {
            get { return Rappar; }
            set { Rappar = value; }
        }

        public byte[]
            guid
        {
            get { return Guid_; }
        }

        public Kilde
            kilde
        {
            get { return Kilde_; }
            // Assigning the value already held returns without a check. Any other null assignment
            // throws, which keeps Kilde_ non-null for Validate, Save and UpdateDBTable, all of
            // which dereference it.
            set {
                if (Kilde_ != value) {
                    if (value == null)
                        throw new ArgumentNullException("kilde", "Kilde kan ikke være tom");
                    Kilde_ = value;
                }
            }
        }

        public double
            fasadedemping
        {
            get { return Fasadedemping; }
            set { Fasadedemping = value; }
        }

        public string
            koblingsID
        {
            get { return KoblingsID; }
            set { KoblingsID = value; }
        }

        public double
            koblingsIDFrom
        {
            get { return KoblingsIDFrom; }
            set { KoblingsIDFrom = value; }
        }

        public double
            koblingsIDTo
        {
            get { return KoblingsIDTo; }
            set { KoblingsIDTo = value; }
        }

        public string
            stilleSide
        {
            get { return StilleSide; }
            set { StilleSide = value; }
        }

        public double
            maxLdenUte
        {
            get { return MaxLdenUte; }
            set { MaxLdenUte = value; }
        }

        public double
            maxLeqUte
        {
            get { return MaxLeqUte; }
            set { MaxLeqUte = value; }
        }

        public double
            maxLnightUte
        {
            get { return MaxLnightUte; }
            set { MaxLnightUte = value; }
        }

        public double
            maxL5AUte
        {
            get { return MaxL5AUte; }
            set { MaxL5AUte = value; }
        }

        public double
            maxLmaxUte
        {
            get { return MaxLmaxUte; }
            set { MaxLmaxUte = value; }
        }

        public double
            minLdenUte
        {
            get { return MinLdenUte; }
            set { MinLdenUte = value; }
        }

        public double
            minLeqUte
        {
            get { return MinLeqUte; }
            set { MinLeqUte = value; }
        }

        public double
            minL5AUte
        {
            get { return MinL5AUte; }
            set { MinL5AUte = value; }
        }
        
        public double
            maxFPHøyde
        {
            get { return MaxFPHøyde; }
            set { MaxFPHøyde = value; }
        }
        
        public double
            ådt
        {
            get { return ÅDT; }
            set { ÅDT = value; }
        }
        
        public double
            andelKveld
        {
            get { return AndelKveld; }
            set { AndelKveld = value; }
        }
        
        public double
            andelNatt
        {
            get { return AndelNatt; }
            set { AndelNatt = value; }
        }
        
        public double
            andelMiddels
        {
            get { return AndelMiddels; }
            set { AndelMiddels = value; }
        }
        
        public double
            andelTung
        {
            get { return AndelTung; }
            set { AndelTung = value; }
        }
        
        public int
            grunnlagÅr
        {
            get { return GrunnlagÅr; }
            set { GrunnlagÅr = value; }
        }
        
        public int
            prognoseÅr
        {
            get { return PrognoseÅr; }
            set { PrognoseÅr = value; }
        }
        
        public double
            hastighet
        {
            get { return Hastighet; }
            set { Hastighet = value; }
        }
        
        public string
            dekketype
        {
            get { return Dekketype; }
            set { Dekketype = value; }
        }
        
        public double
            maxLeqInne
        {
            get { return MaxLeqInne; }
            set { MaxLeqInne = value; }
        }
        
        public double
            maxLeqInneFull
        {
            get { return MaxLeqInneFull; }
            set { MaxLeqInneFull = value; }
        }
        
        public double
            maxLeqInneRed
        {
            get { return MaxLeqInneRed; }
            set { MaxLeqInneRed = value; }
        }
        
        public double
            maxLnightInne
        {
            get { return MaxLnightInne; }
            set { MaxLnightInne = value; }
        }
        
        public double
            maxLnightInneFull
        {
            get { return MaxLnightInneFull; }
            set { MaxLnightInneFull = value; }
        }
        
        public double
            maxLnightInneRed
        {
            get { return MaxLnightInneRed; }
            set { MaxLnightInneRed = value; }
        }
        
        public double
            maxNA45Inne
        {
            get { return MaxNA45Inne; }
            set { MaxNA45Inne = value; }
        }
        
        public double
            maxNA45InneFull
        {
            get { return MaxNA45InneFull; }
            set { MaxNA45InneFull = value; }
        }
        
        public double
            maxNA45InneRed
        {
            get { return MaxNA45InneRed; }
            set { MaxNA45InneRed = value; }
        }
        
        public double
            maxLmaxInne
        {
            get { return MaxLmaxInne; }
            set { MaxLmaxInne = value; }
        }
        
        public double
            maxLmaxInneFull
        {
            get { return MaxLmaxInneFull; }
            set { MaxLmaxInneFull = value; }
        }
        
        public double
            maxLmaxInneRed
        {
            get { return MaxLmaxInneRed; }
            set { MaxLmaxInneRed = value; }
        }

        public double
            PSP
        {
            get { return PSP_; }
            // Example: assigning 1.23456 stores 1.235.
            set { PSP_ = Math.Round(value, 3); }
        }
        
        public double
            SPI
        {
            get { return SPI_; }
            set { SPI_ = Math.Round(value, 3); }
        }
        
        /// <summary>
        /// Returns one message per problem and an empty list when the entry is consistent. It
        /// checks that Kilde_ is in the building configuration's source list and that this object
        /// is in its parent's sammendragK list, both by linear scan. Any exception raised while
        /// following sammendrag → bygning → konfigurasjon, such as a null link, is turned into a
        /// single generic message. As a side effect it refreshes kldidx, which Save depends on.
        /// </summary>
        public List<string>
            Validate(string sti)
        {
            List<string> Errors = new List<string>();

            // Appends the Kilde text and the GUID hash to the caller's path, so every message
            // identifies this entry. This line sits outside the try block, and Kilde_ cannot be
            // null here because both the constructor and the setter reject null.
            sti = sti + "; SammendragK '" + Kilde_.ToString() + "' [" + CommonUtils.CU.Bytes2Hash(Guid_) + "]";
            try {
                SBindingList<Kilde> klds = sammendrag.bygning.konfigurasjon.kilder;
                SBindingList<SammendragK> sammK = sammendrag.sammendragK;
                // The reset comes before the search, so a Kilde that has been removed from the
                // configuration since the last call leaves -1 rather than a stale position.
                kldidx = -1;
                for (int i = 0; i < klds.Count; ++i) {
                    if (klds[i] == Kilde_) {
                        kldidx = i;
                        break;
                    }
                }
                int idx = -1;
                // SammendragK defines no == overload, so this search matches this exact instance
                // by reference.
                for (int i = 0; i < sammK.Count; ++i) {
                    if (sammK[i] == this) {
                        idx = i;
                        break;
                    }
                }
                if (kldidx == -1)
                    Errors.Add(sti + ": Kilde finnes ikke i liste over situasjoner");
                if (idx == -1)
                    Errors.Add(sti + ": Finnes ikke i tilhørende Sammendrag");
            } catch {
                Errors.Add(sti + ": Ukjent feil ved validering");
            }
            return Errors;
        }

        private bool
            IsValid()
        {
            // An empty path is passed because only the number of messages matters here.
            return Validate("").Count == 0;
        }

        // Lagre Kilde til blank byte-array
        public byte[]
            Save()
        {
            // Save refuses to write an entry that fails Validate. Running Validate is also the
            // step that refreshes kldidx, so this check must stay ahead of the writes.
            if (!IsValid())
                throw new InvalidOperationException("SammendragK kan ikke lagres i den nåværende tilstanden");
            // Computes the byte count in advance: two version ints, 16 bytes for the GUID, 4 per
            // int, 8 per double, and for each string a 4-byte prefix plus one byte per character.
            // Example: with KoblingsID "", StilleSide "-" and Dekketype "", the total is 24 + 4 +
            // 8 + 4 + 16 + 5 + 40 + 64 + 16 + 40 + 32 + 8 + 8 + 4 = 273 bytes.
            int size =
                    2 * 4 +     // Versjon
                    16 +        // Hendelse-ID
                    4 +         // kldidx (int)
                    8 +         // Fasadedemping
                    4 + KoblingsID.Length +
                    8 +         // KoblingsIDFrom
                    8 +         // KoblingsIDTo
                    4 + StilleSide.Length +
                    5 * 8 +     // Ute-verdiane, 5 stk
                    8 * 8 +     // Inne-verdiane
                    2 * 8 +     // PSP, SPI
                    5 * 8 +     // MinLden, MinLeq, MinL5A, MaxFPHøyde, ÅDT
                    4 * 8 +     // AndelKveld, AndelNatt, AndelMiddels, AndelTung
                    2 * 4 +     // GrunnlagÅr, PrognoseÅr
                    8 +         // Hastighet
                    4 + Dekketype.Length; // Dekketype

            // The write order below must match Load's read order exactly. New fields belong at the
            // end, behind a new version gate in Load.
            int index = 0;
            byte[] Bytes = new byte[size];
            CommonUtils.CU.PutBytesInt(Bytes, ref index, VERSIONMAIN);
            CommonUtils.CU.PutBytesInt(Bytes, ref index, VERSIONSUB);
            CommonUtils.CU.PutBytesHash(Bytes, ref index, Guid_);
            CommonUtils.CU.PutBytesInt(Bytes, ref index, kldidx);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, Fasadedemping);
            CommonUtils.CU.PutBytesString(Bytes, ref index, KoblingsID);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, KoblingsIDFrom);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, KoblingsIDTo);
            CommonUtils.CU.PutBytesString(Bytes, ref index, StilleSide);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MaxLdenUte);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MaxLeqUte);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MaxLnightUte);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MaxL5AUte);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MaxLmaxUte);
            // The four Full values are written first, then the four Red values, in the same order
            // Load reads them for version 1.2 and later.
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MaxLeqInneFull);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MaxLnightInneFull);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MaxNA45InneFull);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MaxLmaxInneFull);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MaxLeqInneRed);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MaxLnightInneRed);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MaxNA45InneRed);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MaxLmaxInneRed);
            // PSP and SPI come between the 1.2 block and the 1.3 block, which matches Load's reads
            // between its second and third gates.
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, PSP_);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, SPI_);
            // The 1.3 block, written last: three minimum values, MaxFPHøyde, the traffic values,
            // the two years, Hastighet and the Dekketype string.
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MinLdenUte);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MinLeqUte);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MinL5AUte);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, MaxFPHøyde);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, ÅDT);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, AndelKveld);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, AndelNatt);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, AndelMiddels);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, AndelTung);
            CommonUtils.CU.PutBytesInt(Bytes, ref index, GrunnlagÅr);
            CommonUtils.CU.PutBytesInt(Bytes, ref index, PrognoseÅr);
            CommonUtils.CU.PutBytesDouble(Bytes, ref index, Hastighet);
            CommonUtils.CU.PutBytesString(Bytes, ref index, Dekketype);
            return Bytes;
        }
        
        // Lag en Kilde fra byte-array
        public static SammendragK
            Load(Sammendrag parent, byte[] bytes, bool NewGUID)
        {
            // Reads the layout written by Save in the same order and uses the stored version to
            // skip blocks that older writers did not produce. Example: a 1.1 array (main 1, sub 1)
            // passes sub > 0 and reads From/To. It fails sub > 1 and reads the four legacy Inne
            // values, then fails sub > 2, so the minimum and traffic fields keep their constructor
            // defaults. Any main above 1 reads every block.
            SammendragK sdragk;

            int index = 0;
            int main, sub;
            main = CommonUtils.CU.GetBytesInt(bytes, ref index);
            sub  = CommonUtils.CU.GetBytesInt(bytes, ref index);
            byte[] GUID = CommonUtils.CU.GetBytesHash(bytes, ref index);
            // The stored GUID is still read so that index moves past it, and only then is it
            // replaced. This gives the loaded copy an identity of its own.
            if (NewGUID)
                GUID = Guid.NewGuid().ToByteArray();
            int kldidx = CommonUtils.CU.GetBytesInt(bytes, ref index);
            // The Kilde is looked up by its saved position, so the parent's source list must be in
            // the same order as when the array was written. The stored index is not range-checked
            // here.
            Kilde kld = parent.bygning.konfigurasjon.kilder[kldidx];
            // The parent must already reach its bygning and konfigurasjon, because the Kilde
            // lookup above goes through that chain.
            sdragk = new SammendragK(parent, GUID, kld);
            sdragk.Fasadedemping = CommonUtils.CU.GetBytesDouble(bytes, ref index);
            sdragk.KoblingsID = CommonUtils.CU.GetBytesString(bytes, ref index);
            // From 1.1 onward, From/To follow KoblingsID.
            if (main > 1 || sub > 0) {
                sdragk.KoblingsIDFrom = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.KoblingsIDTo   = CommonUtils.CU.GetBytesDouble(bytes, ref index);
            }
            sdragk.StilleSide = CommonUtils.CU.GetBytesString(bytes, ref index);
            sdragk.MaxLdenUte = CommonUtils.CU.GetBytesDouble(bytes, ref index);
            sdragk.MaxLeqUte = CommonUtils.CU.GetBytesDouble(bytes, ref index);
            sdragk.MaxLnightUte = CommonUtils.CU.GetBytesDouble(bytes, ref index);
            sdragk.MaxL5AUte = CommonUtils.CU.GetBytesDouble(bytes, ref index);
            sdragk.MaxLmaxUte = CommonUtils.CU.GetBytesDouble(bytes, ref index);
            // From 1.2 onward, the single Inne set is split into Full and Red.
            if (main > 1 || sub > 1) {
                sdragk.MaxLeqInneFull = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.MaxLnightInneFull = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.MaxNA45InneFull = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.MaxLmaxInneFull = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.MaxLeqInneRed = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.MaxLnightInneRed = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.MaxNA45InneRed = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.MaxLmaxInneRed = CommonUtils.CU.GetBytesDouble(bytes, ref index);
            } else {
                sdragk.MaxLeqInne = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.MaxLnightInne = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.MaxNA45Inne = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.MaxLmaxInne = CommonUtils.CU.GetBytesDouble(bytes, ref index);
            }
            // PSP and SPI are assigned to the fields directly, so the property rounding is not
            // applied again on load.
            sdragk.PSP_ = CommonUtils.CU.GetBytesDouble(bytes, ref index);
            sdragk.SPI_ = CommonUtils.CU.GetBytesDouble(bytes, ref index);
            // From 1.3 onward, the minimum values, MaxFPHøyde and the traffic data follow PSP/SPI.
            if (main > 1 || sub > 2) {
                sdragk.MinLdenUte = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.MinLeqUte = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.MinL5AUte = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.MaxFPHøyde = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.ÅDT = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.AndelKveld = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.AndelNatt = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.AndelMiddels = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.AndelTung = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.GrunnlagÅr = CommonUtils.CU.GetBytesInt(bytes, ref index);
                sdragk.PrognoseÅr = CommonUtils.CU.GetBytesInt(bytes, ref index);
                sdragk.Hastighet = CommonUtils.CU.GetBytesDouble(bytes, ref index);
                sdragk.Dekketype = CommonUtils.CU.GetBytesString(bytes, ref index);
            }
            return sdragk;
        }
        
        /// <summary>
        /// Copies every value field onto a new entry attached to the given parent, keeping the same
        /// GUID array and Kilde. Rappar and kldidx are not carried over. Because the id is shared,
        /// UpdateDBTable maps the clone and the original to the same table row.
        /// </summary>
        public SammendragK
            Clone(Sammendrag parent)
        {
            return new SammendragK(parent, Guid_, Kilde_) {
                Fasadedemping = Fasadedemping,
                KoblingsID = KoblingsID,
                KoblingsIDFrom = KoblingsIDFrom,
                KoblingsIDTo = KoblingsIDTo,
                StilleSide = StilleSide,
                MaxLdenUte = MaxLdenUte,
                MaxLeqUte = MaxLeqUte,
                MaxLnightUte = MaxLnightUte,
                MaxL5AUte = MaxL5AUte,
                MaxLmaxUte = MaxLmaxUte,
                MinLdenUte = MinLdenUte,
                MinLeqUte = MinLeqUte,
                MinL5AUte = MinL5AUte,
                MaxFPHøyde = MaxFPHøyde,
                ÅDT = ÅDT,
                AndelKveld = AndelKveld,
                AndelNatt = AndelNatt,
                AndelMiddels = AndelMiddels,
                AndelTung = AndelTung,
                GrunnlagÅr = GrunnlagÅr,
                PrognoseÅr = PrognoseÅr,
                Hastighet = Hastighet,
                Dekketype = Dekketype,
                MaxLeqInne = MaxLeqInne,
                MaxLnightInne = MaxLnightInne,
                MaxNA45Inne = MaxNA45Inne,
                MaxLmaxInne = MaxLmaxInne,
                MaxLeqInneFull = MaxLeqInneFull,
                MaxLnightInneFull = MaxLnightInneFull,
                MaxNA45InneFull = MaxNA45InneFull,
                MaxLmaxInneFull = MaxLmaxInneFull,
                MaxLeqInneRed = MaxLeqInneRed,
                MaxLnightInneRed = MaxLnightInneRed,
                MaxNA45InneRed = MaxNA45InneRed,
                MaxLmaxInneRed = MaxLmaxInneRed,
                PSP_ = PSP_,
                SPI_ = SPI_
            };
        }

        /// <summary>
        /// Fills three parallel lists in which entry i of each describes one column: its name, its
        /// OleDb type, and a length that is set for Binary and VarChar and is 0 for numeric types.
        /// Column names use ASCII spellings where the fields use Norwegian letters, for example
        /// maxFPHoyde, ADT and grunnlagAr. The bredde argument does not change the result. The
        /// signature must stay compatible with dlgGetDBFields, because GetTable registers this
        /// method as that delegate.
        /// </summary>
        public static void
            GetFields(enDatabredde bredde, out List<string> felt, out List<OleDbType> typ, out List<int> len)
        {
            felt = new List<string>();
            typ = new List<OleDbType>();
            len = new List<int>();

            // id and sammendrag are the two 16-byte GUID columns, and GetTable builds its row
            // index on exactly these two.
            felt.Add("id");
            typ.Add(OleDbType.Binary);
            len.Add(16);
            felt.Add("sammendrag");
            typ.Add(OleDbType.Binary);
            len.Add(16);
            // An integer column that UpdateDBTable fills with the Kilde's id, not with the list
            // position that Save uses.
            felt.Add("kilde");
            typ.Add(OleDbType.Integer);
            len.Add(0);
            felt.Add("fasadedemping");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("koblingsID");
            typ.Add(OleDbType.VarChar);
            len.Add(255);
            felt.Add("koblingsIDFrom");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("koblingsIDTo");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("stilleSide");
            typ.Add(OleDbType.VarChar);
            len.Add(50);
            felt.Add("maxLdenUte");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("maxLeqUte");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("maxLnightUte");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("maxL5AUte");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("maxLmaxUte");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("minLdenUte");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("minLeqUte");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("minL5AUte");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("maxFPHoyde");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("ADT");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("andelKveld");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("andelNatt");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("andelMiddel");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("andelTung");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("grunnlagAr");
            typ.Add(OleDbType.Integer);
            len.Add(0);
            felt.Add("prognoseAr");
            typ.Add(OleDbType.Integer);
            len.Add(0);
            felt.Add("hastighet");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("dekketype");
            typ.Add(OleDbType.VarChar);
            len.Add(50);
            // Only the Full/Red columns are listed. The unsuffixed legacy columns that
            // UpdateFromTable reads from old databases do not appear here.
            felt.Add("maxLeqInneFull");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("maxLnightInneFull");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("maxNA45InneFull");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("maxLmaxInneFull");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("maxLeqInneRed");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("maxLnightInneRed");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("maxNA45InneRed");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("maxLmaxInneRed");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("PSP");
            typ.Add(OleDbType.Double);
            len.Add(0);
            felt.Add("SPI");
            typ.Add(OleDbType.Double);
            len.Add(0);
        }

        /// <summary>
        /// Registers this entry's GUID hash under "sammendragK" and creates the inner dictionary on
        /// first use. Dictionary.Add throws ArgumentException if the same hash is already
        /// registered, for example when a Clone that shares the GUID was registered earlier.
        /// </summary>
        public void
            GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
        {
            string tabellnavn = "sammendragK";

            if (!IDlst.ContainsKey(tabellnavn))
                IDlst.Add(tabellnavn, new Dictionary<string, bool>());
            IDlst[tabellnavn].Add(CU.Bytes2Hash(guid), true);
        }

        /// <summary>
        /// Loads the rows of every entry whose parent Sammendrag matches the building filter. When
        /// bredde is below Komplett it returns true without adding anything, and then UpdateDBTable
        /// and UpdateFromTable find no "sammendragK" table and return true without doing any work.
        /// </summary>
        public static bool
            GetTable(clsDataIO dbconn, enDatabredde bredde, string filter, bool BrukByggedit, string byggedit, Dictionary<string, DataTable> tables, Dictionary<string, dlgGetDBFields> tabflds, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, DataSet ds, IDbDataAdapter adapt, ConcurrentQueue<typError> Errors)
        {
            if (bredde < enDatabredde.Komplett)
                return true;

            StringBuilder strbld = new StringBuilder(1000);
            string tabellnavn = "sammendragK";
            try {
                List<string>    felt;
                List<OleDbType> typ;
                List<int>       len;
                GetFields(bredde, out felt, out typ, out len);

                // The EXISTS subquery keeps only rows whose sammendrag column equals the id of a
                // Sammendrag that passes the end clause. clsDatabase builds that clause from
                // Sammendrag.bygning, the filter and byggedit.
                strbld.Append("SELECT " + tabellnavn + ".*");
                strbld.Append(" FROM SammendragK WHERE EXISTS (SELECT NULL FROM Sammendrag WHERE SammendragK.sammendrag = Sammendrag.id AND ");
                strbld.Append(clsDatabase.GetSqlEndClause("Sammendrag.bygning", filter, byggedit, !BrukByggedit));
                strbld.Append(")");

                DataTable tabell;
                // On success the method registers the table, the GetFields delegate and an index
                // keyed by column name and then by GUID hash, giving row positions. The Update
                // methods use idcs["id"][hash][0] from this index to find their row.
                if (dbconn.GetRecordset(strbld.ToString(), tabellnavn, ds, adapt, out tabell)) {
                    tables.Add(tabellnavn, tabell);
                    tabflds.Add(tabellnavn, new dlgGetDBFields(GetFields));

                    Dictionary<string, Dictionary<string, List<int>>> idcs = new Dictionary<string, Dictionary<string, List<int>>>();
                    tabidcs.Add(tabellnavn, idcs);

                    clsDatabase.GetGuidIDX(tabell, idcs, new List<string> { "id", "sammendrag" });
                    return true;
                } else {
                    // On failure the connection's errors are copied into Errors and false is
                    // returned.
                    dbconn.GetErrors(Errors);
                    return  false;
                }

            } catch (Exception eks) {
                // Exceptions are recorded in the shared error queue while holding
                // clsInMod.SignalLock.
                lock (clsInMod.SignalLock) {
                    CommonUtils.CU.SetError(Errors, eks, "Feil ved fylling av tabell '" + tabellnavn + "'", tabellnavn);
                }
                return false;
            }
        }

        /// <summary>
        /// Writes this entry into the in-memory DataTable and leaves the database itself untouched.
        /// It reuses the row found through the id index, or appends a new row and indexes it. Keys
        /// are GUID hashes, the parent link is the Sammendrag's guid, and the Kilde is stored by
        /// id. idx is used only in the error message.
        /// </summary>
        public bool
            UpdateDBTable(int idx, Dictionary<string, DataTable> tables, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde, ConcurrentQueue<typError> Errors)
        {
            string tabellnavn = "sammendragK";
            string guid = "";
            try {
                // No table means GetTable skipped this level of detail, and that counts as success
                // with nothing to write.
                if (!tables.ContainsKey(tabellnavn))
                    return true;

                DataTable tabell = tables[tabellnavn];
                Dictionary<string, Dictionary<string, List<int>>> idcs = tabidcs[tabellnavn];
                guid = CU.Bytes2Hash(Guid_);

                DataRow r;
                if (idcs["id"].ContainsKey(guid)) {
                    r = tabell.Rows[idcs["id"][guid][0]];
                } else {
                    // The position is recorded before Rows.Add, while Count still equals the new
                    // row's future position. Example: with 5 rows, the index gets [5] and the new
                    // row lands at position 5. Swapping the two steps would index position 6.
                    idcs["id"].Add(guid, new List<int> { tabell.Rows.Count });
                    r = tabell.NewRow();
                    tabell.Rows.Add(r);
                    clsDatabase.Obj2TabCol(r, "id", Guid_);
                }

                clsDatabase.Obj2TabCol(r, "sammendrag", Sammendrag_.guid);
                // The Kilde is resolved by name in the current configuration. If no source has
                // that name, the throw is caught below and false is returned, and a newly appended
                // row keeps only its id, with its index entry already added.
                Kilde k = sammendrag.bygning.konfigurasjon.FinnKilde(Kilde_.navn);
                if (k == null)
                    throw new Exception("Kilde-navn ble ikke funnet i konfigurasjon");
                clsDatabase.Obj2TabCol(r, "kilde", k.id);
                clsDatabase.Obj2TabCol(r, "fasadedemping", Fasadedemping);
                clsDatabase.Obj2TabCol(r, "stilleSide", StilleSide);
                clsDatabase.Obj2TabCol(r, "koblingsID", KoblingsID);
                clsDatabase.Obj2TabCol(r, "koblingsIDFrom", KoblingsIDFrom);
                clsDatabase.Obj2TabCol(r, "koblingsIDTo", KoblingsIDTo);
                clsDatabase.Obj2TabCol(r, "maxLdenUte", MaxLdenUte);
                clsDatabase.Obj2TabCol(r, "maxLeqUte", MaxLeqUte);
                clsDatabase.Obj2TabCol(r, "maxLnightUte", MaxLnightUte);
                clsDatabase.Obj2TabCol(r, "maxL5AUte", MaxL5AUte);
                clsDatabase.Obj2TabCol(r, "maxLmaxUte", MaxLmaxUte);
                clsDatabase.Obj2TabCol(r, "minLdenUte", MinLdenUte);
                clsDatabase.Obj2TabCol(r, "minLeqUte", MinLeqUte);
                clsDatabase.Obj2TabCol(r, "minL5AUte", MinL5AUte);
                clsDatabase.Obj2TabCol(r, "maxFPHoyde", MaxFPHøyde);
                clsDatabase.Obj2TabCol(r, "ADT", ÅDT);
                clsDatabase.Obj2TabCol(r, "andelKveld", AndelKveld);
                clsDatabase.Obj2TabCol(r, "andelNatt", AndelNatt);
                clsDatabase.Obj2TabCol(r, "andelMiddel", AndelMiddels);
                clsDatabase.Obj2TabCol(r, "andelTung", AndelTung);
                clsDatabase.Obj2TabCol(r, "grunnlagAr", GrunnlagÅr);
                clsDatabase.Obj2TabCol(r, "prognoseAr", PrognoseÅr);
                clsDatabase.Obj2TabCol(r, "hastighet", Hastighet);
                clsDatabase.Obj2TabCol(r, "dekketype", Dekketype);
                clsDatabase.Obj2TabCol(r, "maxLeqInneFull", MaxLeqInneFull);
                clsDatabase.Obj2TabCol(r, "maxLnightInneFull", MaxLnightInneFull);
                clsDatabase.Obj2TabCol(r, "maxNA45InneFull", MaxNA45InneFull);
                clsDatabase.Obj2TabCol(r, "maxLmaxInneFull", MaxLmaxInneFull);
                clsDatabase.Obj2TabCol(r, "maxLeqInneRed", MaxLeqInneRed);
                clsDatabase.Obj2TabCol(r, "maxLnightInneRed", MaxLnightInneRed);
                clsDatabase.Obj2TabCol(r, "maxNA45InneRed", MaxNA45InneRed);
                // Each column name must match a name listed in GetFields for the row to receive
                // the value.
                clsDatabase.Obj2TabCol(r, "maxLmaxInnered", MaxLmaxInneRed);
                clsDatabase.Obj2TabCol(r, "PSP", PSP_);
                clsDatabase.Obj2TabCol(r, "SPI", SPI_);
                return true;
            } catch (Exception eks) {
                // The message carries the entry's position and GUID hash so the failing entry can
                // be identified.
                lock (clsInMod.SignalLock) {
                    CommonUtils.CU.SetError(Errors, eks,
                            "Feil ved oppdatering av " + tabellnavn.ToLower() + " # " +
                            idx.ToString() + " [" + guid + "] i tabell",
                            tabellnavn);
                }
                return false;
            }       
        }

        /// <summary>
        /// Reads this entry's row back into its value fields. The GUID, Kilde and parent are not
        /// changed. The database version pair DBverM.DBverS decides which columns exist. Fields
        /// whose columns are skipped keep their current values.
        /// </summary>
        public bool
            UpdateFromTable(int idx, Dictionary<string, DataTable> tables, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde, int DBverM, int DBverS, ConcurrentQueue<typError> Errors)
        {
            string tabellnavn = "sammendragK";
            string guid = "";
            try {
                if (!tables.ContainsKey(tabellnavn))
                    return true;

                DataTable tabell = tables[tabellnavn];
                Dictionary<string, Dictionary<string, List<int>>> idcs = tabidcs[tabellnavn];
                guid = CU.Bytes2Hash(Guid_);

                DataRow r;
                // A missing row is treated as an error: the throw is caught below, logged, and
                // false is returned.
                if (idcs["id"].ContainsKey(guid))
                    r = tabell.Rows[idcs["id"][guid][0]];
                else
                    throw new Exception("Finner ikke data for " + tabellnavn + " med id " + guid);

                clsDatabase.TabCol2Dbl(r, "fasadedemping", ref Fasadedemping);
                clsDatabase.TabCol2Str(r, "koblingsID", ref KoblingsID);
                // Leading and trailing whitespace is removed after reading, and the same is done
                // for StilleSide below.
                KoblingsID = KoblingsID.Trim();
                clsDatabase.TabCol2Dbl(r, "koblingsIDFrom", ref KoblingsIDFrom);
                clsDatabase.TabCol2Dbl(r, "koblingsIDTo", ref KoblingsIDTo);
                clsDatabase.TabCol2Str(r, "stilleSide", ref StilleSide);
                StilleSide = StilleSide.Trim();
                clsDatabase.TabCol2Dbl(r, "maxLdenUte", ref MaxLdenUte);
                clsDatabase.TabCol2Dbl(r, "maxLeqUte", ref MaxLeqUte);
                clsDatabase.TabCol2Dbl(r, "maxLnightUte", ref MaxLnightUte);
                clsDatabase.TabCol2Dbl(r, "maxL5AUte", ref MaxL5AUte);
                clsDatabase.TabCol2Dbl(r, "maxLmaxUte", ref MaxLmaxUte);
                // The table versions use their own thresholds, separate from the byte format's.
                // The minimum and traffic block needs a sub version above 4, while the Full/Red
                // split needs one above 0. Example: a 1.3 database reads the Full/Red columns but
                // leaves the minimum and traffic fields as they were.
                if (DBverM > 1 || DBverS > 4) {
                    clsDatabase.TabCol2Dbl(r, "minLdenUte", ref MinLdenUte);
                    clsDatabase.TabCol2Dbl(r, "minLeqUte", ref MinLeqUte);
                    clsDatabase.TabCol2Dbl(r, "minL5AUte", ref MinL5AUte);
                    clsDatabase.TabCol2Dbl(r, "maxFPHoyde", ref MaxFPHøyde);
                    clsDatabase.TabCol2Dbl(r, "ADT", ref ÅDT);
                    clsDatabase.TabCol2Dbl(r, "andelKveld", ref AndelKveld);
                    clsDatabase.TabCol2Dbl(r, "andelNatt", ref AndelNatt);
                    clsDatabase.TabCol2Dbl(r, "andelMiddel", ref AndelMiddels);
                    clsDatabase.TabCol2Dbl(r, "andelTung", ref AndelTung);
                    clsDatabase.TabCol2Int(r, "grunnlagAr", ref GrunnlagÅr);
                    clsDatabase.TabCol2Int(r, "prognoseAr", ref PrognoseÅr);
                    clsDatabase.TabCol2Dbl(r, "hastighet", ref Hastighet);
                    clsDatabase.TabCol2Str(r, "dekketype", ref Dekketype);
                }
                // Databases at version 1.0 have only the unsuffixed Inne columns, so the else
                // branch fills the legacy fields instead.
                if (DBverM > 1 || DBverS > 0) {
                    clsDatabase.TabCol2Dbl(r, "maxLeqInneFull", ref MaxLeqInneFull);
                    clsDatabase.TabCol2Dbl(r, "maxLnightInneFull", ref MaxLnightInneFull);
                    clsDatabase.TabCol2Dbl(r, "maxNA45InneFull", ref MaxNA45InneFull);
                    clsDatabase.TabCol2Dbl(r, "maxLmaxInneFull", ref MaxLmaxInneFull);
                    clsDatabase.TabCol2Dbl(r, "maxLeqInneRed", ref MaxLeqInneRed);
                    clsDatabase.TabCol2Dbl(r, "maxLnightInneRed", ref MaxLnightInneRed);
                    clsDatabase.TabCol2Dbl(r, "maxNA45InneRed", ref MaxNA45InneRed);
                    clsDatabase.TabCol2Dbl(r, "maxLmaxInneRed", ref MaxLmaxInneRed);
                } else {
                    clsDatabase.TabCol2Dbl(r, "maxLeqInne", ref MaxLeqInne);
                    clsDatabase.TabCol2Dbl(r, "maxLnightInne", ref MaxLnightInne);
                    clsDatabase.TabCol2Dbl(r, "maxNA45Inne", ref MaxNA45Inne);
                    clsDatabase.TabCol2Dbl(r, "maxLmaxInne", ref MaxLmaxInne);
                }
                // These columns are read into the fields directly, so the property rounding is not
                // applied here.
                clsDatabase.TabCol2Dbl(r, "PSP", ref PSP_);
                clsDatabase.TabCol2Dbl(r, "SPI", ref SPI_);
                return true;
            } catch (Exception eks) {
                // As in the other table methods, the error is recorded under the shared lock and
                // false is returned.
                lock (clsInMod.SignalLock) {
                    CommonUtils.CU.SetError(Errors, eks,
                            "Feil ved oppdatering av " + tabellnavn.ToLower() + " med id " + guid,
                            tabellnavn);
                }
                return false;
            }       
        }
    }
}
