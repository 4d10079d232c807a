/*
 * Keeps one outdoor noise case of a Fasadepunkt for one Situasjon. It holds a correction within
 * ±20, a reason and a message text, a list of Beregningsparameter, one Støy object, and public
 * arrays that calculation code fills. Changes to the list or to the Støy bubble up as
 * PropertyChanged, unless this object, its fasadepunkt or that point's bygning is flagged as
 * updating. Save and Load write and read a byte layout in one fixed order. GetTable, UpdateDBTable
 * and UpdateFromTable move the same data through DataTables indexed by GUID hash, then hand off to
 * the child parameters and the Støy. Save runs Validate first, which also sets the situation index
 * that Save writes.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Text;
using CommonUtils;
using GeoUtils;

namespace Innemodul
{
	public class Utesituasjon : INotifyPropertyChanged, IHarGUID
	{
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Written as the first two ints by Save; Load reads both and ignores them.
		/// </summary>
		private const int VERSIONMAIN = 1;
		private const int VERSIONSUB = 00;
		
		private Fasadepunkt Fasadepunkt_;
		private Byte[] Guid_;
		private Situasjon Situasjon_;
		private SBindingList<Beregningsparameter> Beregningsgrunnlag =
			new SBindingList<Beregningsparameter>();
		
		/// <summary>
		/// Position of Situasjon_ in the configuration's situation list, found by Validate and
		/// written by Save; it stays -1 until Validate finds the situation.
		/// </summary>
		private int sitidx = -1;

		public string _koblingsIDFromTo = "";
		
		/// <summary>
		/// Starts as an empty Støy with its own fresh GUID, so a new Utesituasjon always has one to
		/// save; Load, CopyNew, Clone, Merge and UpdateFromTable replace or fill it.
		/// </summary>
		private Støy Utestøy = new Støy(Guid.NewGuid().ToByteArray());

		/// <summary>
		/// The arrays from here to _ÅDTNatt are not written by Save or read by Load; Clone is the
		/// only member here that carries them to another instance.
		/// </summary>
		public double[,] _AkkPPSpek = null;
		/// <summary>spekter x koblingsidx</summary>
		public double[,][] _FastSpek = null;
		public int[] _idxVelo = null;
		public int[] _idxSurf = null;
		public int[] _idxVeloDistr = null;
		/// <summary>lengdeidx x retning [0=direkte, 1=indirekte - 25m foran fp]</summary>
		public double[][] _ÅDTNatt = null;
		
		/// <summary>
		/// Results of CalcZKorr, recomputed from scratch on each call.
		/// </summary>
		public double _LeqZKorr;
		public double _LmaxZKorr;
		public double[] _LeqSpekNorm = null;
		public double[] _LmaxSpekNorm = null;
		public int _MergeFlag = 0;
		
		private double Korreksjon = 0;
		private string ÅrsakTilKorreksjon = "";
		private string Melding = "";
		
		/// <summary>
		/// While true, NotifyPropertyChanged raises nothing; Load, CopyNew, Clone, Merge and
		/// UpdateFromTable set it around their bulk changes and clear it afterwards.
		/// </summary>
		public bool _IsUpdating = false;

		/// <summary>
		/// All three arguments are required. The two hooks make any list change report
		/// "beregningsgrunnlag" and any change inside the Støy report "utestøy".
		/// </summary>
		public Utesituasjon(Fasadepunkt fpnt, Byte[] GUID, Situasjon sit)
		{
			if (fpnt == null)
				throw new System.ArgumentNullException("fpnt", "Fasadepunkt kan ikke være tomt");
			if (GUID == null)
				throw new System.ArgumentNullException("GUID", "GUID kan ikke være tom");
			if (sit == null)
				throw new System.ArgumentNullException("sit", "Situasjon kan ikke være tom");
			this.Fasadepunkt_ = fpnt;
			this.Guid_ = GUID;
			this.Situasjon_ = sit;
			this.Beregningsgrunnlag.ListChanged += this.Beregningsgrunnlag_ListChanged;
			this.Utestøy.PropertyChanged += this.Utestøy_PropertyChanged;
		}
		
		public Fasadepunkt fasadepunkt
		{
			get {return this.Fasadepunkt_;}
			set
			{
				// The setters compare first, so assigning the current value raises no event and
				// skips the checks.
				if (this.Fasadepunkt_ != value)
				{
					if (value == null)
						throw new System.ArgumentNullException("fasadepunkt", "Fasadepunkt kan ikke være tomt");
					this.Fasadepunkt_ = value;
					this.NotifyPropertyChanged("fasadepunkt");
				}
			}
		}
		
		public byte[] guid {get {return this.Guid_;}}
		/// <summary>
		/// BARE OG KUN FOR Valkontroll.frmModellbilder.cBK_Click; ikkje bruk det for noko anna
		/// </summary>
		public void ResetGuid()
		{
			// Database rows and ID lists keyed on the old GUID hash no longer match this object
			// after this call.
			this.Guid_ = Guid.NewGuid().ToByteArray();
		}
		
		public Situasjon situasjon
		{
			get {return this.Situasjon_;}
			set
			{
				if (this.Situasjon_ != value)
				{
					if (value == null)
						throw new System.ArgumentNullException("situasjon", "Situasjon kan ikke være tom");
					this.Situasjon_ = value;
					this.NotifyPropertyChanged("situasjon");
				}
			}
		}
		
		public SBindingList<Beregningsparameter> beregningsgrunnlag {get {return this.Beregningsgrunnlag;}}
		private void Beregningsgrunnlag_ListChanged(object sender, ListChangedEventArgs e) {this.NotifyPropertyChanged("beregningsgrunnlag");}
		
		public double korreksjon
		{
			get {return this.Korreksjon;}
			set
			{
				if (this.Korreksjon != value)
				{
					// Checked only when the value changes: 20 or -20 is accepted, 20.5 throws.
					// Load and UpdateFromTable write the field directly and skip this check.
					if (Math.Abs(value) > 20)
						throw new ArgumentOutOfRangeException("korreksjon", value, "Korreksjon større enn tillatt verdi");
					this.Korreksjon = value;
					this.NotifyPropertyChanged("korreksjon");
				}
			}
		}
		
		public string årsakTilKorreksjon
		{
			get {return this.ÅrsakTilKorreksjon;}
			set
			{
				if (this.ÅrsakTilKorreksjon != value)
				{
					// Null is stored as an empty string so later Length and Trim calls on this
					// field have text to work on.
					if (value == null)
						this.ÅrsakTilKorreksjon = "";
					else
						this.ÅrsakTilKorreksjon = value;
					this.NotifyPropertyChanged("årsakTilKorreksjon");
				}
			}
		}
		
		public string melding
		{
			get {return this.Melding;}
			set
			{
				if (this.Melding != value)
				{
					if (value == null)
						this.Melding = "";
					else
						this.Melding = value;
					this.NotifyPropertyChanged("melding");
				}
			}
		}
		
		public Støy utestøy
		{
			get {return this.Utestøy;}
			set
			{
				if (this.Utestøy != value)
				{
					if (value == null)
						throw new System.ArgumentNullException("utestøy", "Utestøy kan ikke være tom");
					// ClearNotify is called on the incoming Støy before it is hooked, and the old
					// one is unhooked, so only the current Støy's changes reach this object.
					value.ClearNotify();
					this.Utestøy.PropertyChanged -= this.Utestøy_PropertyChanged;
					this.Utestøy = value;
					this.Utestøy.PropertyChanged += this.Utestøy_PropertyChanged;
					this.NotifyPropertyChanged("utestøy");
				}
			}
		}
		private void Utestøy_PropertyChanged(object sender, PropertyChangedEventArgs e) {this.NotifyPropertyChanged("utestøy");}

		public void ClearNotify() {this.PropertyChanged = null;}
		
		private void NotifyPropertyChanged(string name)
		{
			// Needs fasadepunkt and its bygning to be set. Any of the three update flags being
			// true silences every property event of this class.
			if ((this._IsUpdating) || (this.fasadepunkt._IsUpdating) || (this.fasadepunkt.bygning._isUpdating))
				return;
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		public void CalcZKorr()
		{
			// Both norm spectra and corrections are reset first, so a spectrum type missing from
			// Utestøy leaves its array null and its correction 0.
			this._LeqSpekNorm = null;
			this._LmaxSpekNorm = null;
			// Only the first 27 band values are summed and scaled, so getSpekterverdier must
			// return at least that many.
			int Len = 27;
			this._LeqZKorr = 0;
			this._LmaxZKorr = 0;
			foreach (Spekter sp in this.Utestøy.spekter)
			{
				// If Utestøy holds several LAeq or LAmax spectra, each later one overwrites the
				// earlier result.
				if (sp.spektertype == enSpektertype.LAeq)
				{
					this._LeqSpekNorm = sp.getSpekterverdier(false);
					double SUM = 0;
					for (int i = 0; i < Len; i++)
						SUM += this._LeqSpekNorm[i];
					// Scaling by the reciprocal makes the bands sum to 1: if they sum to 54, each
					// is multiplied by 1/54. The correction is then -10·log10 of InModCalc.Aweight
					// for that shape, so a result of 0.5 would give about +3.01.
					double temp = 1 / SUM;
					for (int i = 0; i < Len; i++)
						this._LeqSpekNorm[i] *= temp;

					this._LeqZKorr = -10 * Math.Log10(InModCalc.Aweight(this._LeqSpekNorm));
				}
				else if (sp.spektertype == enSpektertype.LAmax)
				{
					this._LmaxSpekNorm = sp.getSpekterverdier(false);
					double SUM = 0;
					for (int i = 0; i < Len; i++)
						SUM += this._LmaxSpekNorm[i];
					double temp = 1 / SUM;
					for (int i = 0; i < Len; i++)
						this._LmaxSpekNorm[i] *= temp;

					this._LmaxZKorr = -10 * Math.Log10(InModCalc.Aweight(this._LmaxSpekNorm));
				}
			}
			// With no LAmax spectrum the Lmax correction falls back to the Leq one; an Lmax result
			// of exactly 0 is treated the same way.
			if (this._LmaxZKorr == 0)
				this._LmaxZKorr = this._LeqZKorr;
		}

		public Beregningsparameter FinnBeregningsparameter(string navn, Kildeutvalgparameter kupar)
		{
			// Names compare after Trim and ToUpper, so " leq " matches "LEQ"; a null navn throws.
			navn = navn.Trim().ToUpper();
			// A null kupar, or one whose value is blank after trimming, selects the name-only
			// search. Otherwise verdi must be a string, and the first kildeutvalgparameter of each
			// candidate must match it too.
			string kup = kupar != null ? ((string)kupar.verdi).Trim().ToUpper() : "";
			if (kup.Length > 0)
			{
				foreach (Beregningsparameter bp in this.Beregningsgrunnlag)
				{
					if (bp.type.parameternavn.Trim().ToUpper() == navn)
					{
						if ((((string)(bp.kildeutvalgparametre[0].verdi)).Trim().ToUpper() == kup))
							return bp;
					}
				}
			}
			else
			{
				foreach (Beregningsparameter bp in this.Beregningsgrunnlag)
				{
					if (bp.type.parameternavn.Trim().ToUpper() == navn)
						return bp;
				}
			}
			// Only the first match in list order is returned; null when none matches.
			return null;
		}

		public List<String> Validate(String sti)
		{
			List<String> Retur = new List<string>();
			// sti accumulates a path for messages: with sti empty it becomes "; Utesituasjon
			// 'name' [hash]".
			sti += "; Utesituasjon '" + this.Situasjon_.navn + "' ["
				+ CU.Bytes2Hash(this.Guid_) + "]";
			try
			{
				SBindingList<Situasjon> sitlst = this.fasadepunkt.bygning.konfigurasjon.situasjoner;
				SBindingList<Utesituasjon> utelst = this.fasadepunkt.utesituasjoner;
				this.sitidx = -1;
				// Both searches compare references, so an equal-looking but different Situasjon or
				// Utesituasjon counts as missing. The found index is kept in sitidx for Save.
				for (int i = 0; i < sitlst.Count; i++)
				{
					if (sitlst[i] == this.Situasjon_)
					{
						this.sitidx = i;
						break;
					}
				}
				int fasidx = -1;
				for (int i = 0; i < utelst.Count; i++)
				{
					if (utelst[i] == this)
					{
						fasidx = i;
						break;
					}
				}
				if (this.sitidx == -1)
					Retur.Add(sti + ": Situasjon finnes ikke i liste over situasjoner");
				if (fasidx == -1)
					Retur.Add(sti + ": Finnes ikke i tilhørende fasadepunkt");
			}
			catch
			{
				// Any exception, such as from a null bygning or konfigurasjon, becomes this one
				// message instead of propagating.
				Retur.Add(sti + ": Ukjent feil ved validering");
			}
			return Retur;
		}
		/// <summary>
		/// Valid means Validate reported nothing; calling it also refreshes sitidx.
		/// </summary>
		private bool IsValid() {return (this.Validate("").Count == 0);}
		
		public byte[] Save()
		{
			if (!this.IsValid())
				throw new InvalidOperationException("Utesituasjon kan ikke lagres i den nåværende tilstanden");
			
			byte[] Temps = this.Utestøy.Save();

			List<byte[]> Matrise_Beregningsgrunnlag = new List<byte[]>();
			byte[] tempb;
			// This total must equal what the Put calls below write, in the same order. Adding or
			// changing a field means updating this sum and Load together. Each parameter adds its
			// byte length plus 4.
			int Len = 28 + (4 + this.Melding.Length) + 8 + (4 + this.ÅrsakTilKorreksjon.Length) + (4 + (4 + Temps.Length));
			int BLen = 0;
			Len += 4;
			for (int i = 0; i < this.Beregningsgrunnlag.Count; i++)
			{
				// Each parameter is serialised once here, both to size the buffer and to be
				// written by PutBytesLstBytes.
				tempb = this.Beregningsgrunnlag[i].Save();
				Matrise_Beregningsgrunnlag.Add(tempb);
				Len += 4 + tempb.Length;
			}

			// Layout: two version ints, GUID, situation index, message, correction, reason,
			// parameter list, then a one-item list holding the Støy bytes.
			Byte[] Retur = new Byte[Len];
			CU.PutBytesInt(Retur, ref BLen, VERSIONMAIN);
			CU.PutBytesInt(Retur, ref BLen, VERSIONSUB);
			CU.PutBytesHash(Retur, ref BLen, this.Guid_);
			CU.PutBytesInt(Retur, ref BLen, this.sitidx);
			CU.PutBytesString(Retur, ref BLen, this.Melding);
			CU.PutBytesDouble(Retur, ref BLen, this.Korreksjon);
			CU.PutBytesString(Retur, ref BLen, this.ÅrsakTilKorreksjon);
			CU.PutBytesLstBytes(Retur, ref BLen, Matrise_Beregningsgrunnlag);
			CU.PutBytesLstBytes(Retur, ref BLen, new List<byte[]>() {Temps});
			
			return Retur;
		}
		
		public static Utesituasjon Load(Fasadepunkt parent, Byte[] bytes, bool NewGUID)
		{
			Utesituasjon Retur;
			int Ptr = 0;
			// The two version ints are read and discarded; the rest must follow the order Save
			// writes.
			CU.GetBytesInt(bytes, ref Ptr);
			CU.GetBytesInt(bytes, ref Ptr);
			Byte[] TG = CU.GetBytesHash(bytes, ref Ptr);
			// With NewGUID the stored identity is replaced, and the flag is also passed to
			// Beregningsparameter.Load and Støy.Load.
			if (NewGUID)
				TG = Guid.NewGuid().ToByteArray();
			int sitidx = CU.GetBytesInt(bytes, ref Ptr);
			// The stored index is looked up in the parent's current situation list, so that list
			// must have the same order as when saved.
			Situasjon sit = parent.bygning.konfigurasjon.situasjoner[sitidx];
			Retur = new Utesituasjon(parent, TG, sit);
			//hindrar notify nedanfor
			Retur._IsUpdating = true;
			// Fields are assigned directly, bypassing setter checks such as the ±20 correction
			// limit.
			Retur.Melding = CU.GetBytesString(bytes, ref Ptr);
			Retur.Korreksjon = CU.GetBytesDouble(bytes, ref Ptr);
			Retur.ÅrsakTilKorreksjon = CU.GetBytesString(bytes, ref Ptr);

			List<byte[]> Matrise;
			CU.GetBytesLstBytes(bytes, ref Ptr, out Matrise);
			int Len = Matrise.Count;
			for (int i = 0; i < Len; i++)
				Retur.Beregningsgrunnlag.Add(Beregningsparameter.Load(Matrise[i], NewGUID));
						
			CU.GetBytesLstBytes(bytes, ref Ptr, out Matrise);
			// The constructor's default Støy is unhooked and replaced by the first entry of the
			// second list.
			Retur.Utestøy.PropertyChanged -= Retur.Utestøy_PropertyChanged;
			Retur.Utestøy = Støy.Load(Matrise[0], NewGUID);
			Retur.Utestøy.PropertyChanged += Retur.Utestøy_PropertyChanged;
			
			//tek inn att notify
			Retur._IsUpdating = false;
			
			return Retur;
		}
		
		public Utesituasjon CopyNew(Situasjon sit, Fasadepunkt FP)
		{
			// Makes a copy for another situation and point. It gets a fresh GUID, a Støy rebuilt
			// from its own saved bytes with new GUIDs, and parameter copies from CopyNew. The
			// calculation arrays are not copied.
			Byte[] GUID = Guid.NewGuid().ToByteArray();
			Utesituasjon Retur = new Utesituasjon(FP, GUID, sit);
			Retur.Korreksjon = this.Korreksjon;
			Retur.ÅrsakTilKorreksjon = this.ÅrsakTilKorreksjon;
			Retur.Melding = this.Melding;
			Retur.Utestøy.PropertyChanged -= Retur.Utestøy_PropertyChanged;
			Retur.Utestøy = Støy.Load(this.Utestøy.Save(), true);
			Retur.Utestøy.PropertyChanged += Retur.Utestøy_PropertyChanged;
			// Adding to Beregningsgrunnlag fires ListChanged; the flag keeps those from raising
			// property events on the new object.
			Retur._IsUpdating = true;
			for (int i = 0; i < this.Beregningsgrunnlag.Count; i++)
				Retur.Beregningsgrunnlag.Add(this.Beregningsgrunnlag[i].CopyNew());
			Retur._IsUpdating = false;
			return Retur;
		}

		public Utesituasjon Clone(Fasadepunkt parent)
		{
			// Unlike CopyNew, the clone keeps this GUID and Situasjon, so it stands for the same
			// record under a possibly different parent.
			Utesituasjon Retur = new Utesituasjon(parent, this.Guid_, this.Situasjon_);
			Retur.Korreksjon = this.Korreksjon;
			Retur.ÅrsakTilKorreksjon = this.ÅrsakTilKorreksjon;
			Retur.Melding = this.Melding;
			Retur.Utestøy.PropertyChanged -= Retur.Utestøy_PropertyChanged;
			Retur.Utestøy = this.Utestøy.Clone();
			Retur.Utestøy.PropertyChanged += Retur.Utestøy_PropertyChanged;
			
			Retur._koblingsIDFromTo = this._koblingsIDFromTo;
			// Array.Clone copies only the outer array: the inner arrays of _FastSpek and _ÅDTNatt
			// stay shared with this object, while the plain double and int arrays get their own
			// values.
			if (this._AkkPPSpek != null) Retur._AkkPPSpek = (double[,])this._AkkPPSpek.Clone();
			if (this._FastSpek != null) Retur._FastSpek = (double[,][])this._FastSpek.Clone();
			if (this._idxVelo != null) Retur._idxVelo = (int[])this._idxVelo.Clone();
			if (this._idxSurf != null) Retur._idxSurf = (int[])this._idxSurf.Clone();
			if (this._idxVeloDistr != null) Retur._idxVeloDistr = (int[])this._idxVeloDistr.Clone();
			if (this._ÅDTNatt != null) Retur._ÅDTNatt = (double[][])this._ÅDTNatt.Clone();
			
			Retur._IsUpdating = true;
			for (int i = 0; i < this.Beregningsgrunnlag.Count; i++)
				Retur.Beregningsgrunnlag.Add(this.Beregningsgrunnlag[i].Clone());
			Retur._IsUpdating = false;
			return Retur;
		}

		public void Merge(Utesituasjon other, enFletting fletting, enDatabredde bredde)
		{
			// Only enFletting.Oppdater is handled; every other value throws.
			if (fletting == enFletting.Oppdater)
			{
				this._IsUpdating = true;
				
				// Situasjon_ and the text fields are written directly, so no per-field event is
				// raised; the Støy merge and the list refill run with the update flag set.
				this.Situasjon_ = other.Situasjon_;
				this.Korreksjon = other.Korreksjon;
				this.ÅrsakTilKorreksjon = other.ÅrsakTilKorreksjon;
				this.Melding = other.Melding;
				this.Utestøy.Merge(other.Utestøy, fletting, true, bredde);

				this.Beregningsgrunnlag.Clear();
				for (int i = 0; i < other.Beregningsgrunnlag.Count; i++)
				{
					// The other object's parameter instances are moved in, not copied, and their
					// subscribers are cleared first. They remain in other's list too, so both
					// objects share them.
					other.Beregningsgrunnlag[i].ClearNotify();
					this.Beregningsgrunnlag.Add(other.Beregningsgrunnlag[i]);
				}
				
				this._IsUpdating = false;
			}
			else
				throw new Exception("Flettemetode '" + clsInMod.enFletting2Str(fletting) + "' er ikke implementert");
		}
		
		public static void GetFields(enDatabredde bredde, out List<string> felt, out List<OleDbType> typ, out List<int> len)
		{
			felt = new List<string>();
			typ = new List<OleDbType>();
			len = new List<int>();
			// Below Send width this table has no columns; GetTable skips loading on the same test.
			if (bredde < enDatabredde.Send)
				return;
			felt.Add("id");
			typ.Add(OleDbType.Binary);
			// id and fasadepunkt hold the 16-byte GUIDs of this object and its point, matching the
			// keys UpdateDBTable writes.
			len.Add(16);
			felt.Add("fasadepunkt");
			typ.Add(OleDbType.Binary);
			len.Add(16);
			// situasjon stores the situation's id from the configuration, not the list index used
			// by Save.
			felt.Add("situasjon");
			typ.Add(OleDbType.Integer);
			len.Add(0);
			felt.Add("melding");
			typ.Add(OleDbType.VarChar);
			len.Add(255);
			felt.Add("utestoyKorreksjon");
			typ.Add(OleDbType.Double);
			len.Add(0);
			felt.Add("utestoyKorreksjonArsak");
			typ.Add(OleDbType.VarChar);
			len.Add(255);
		}

		public void GetAllIDs(Dictionary<String, Dictionary<String, Boolean>> IDlst)
		{
			string tname = "utesituasjon";
			
			if (!IDlst.ContainsKey(tname))
				IDlst.Add(tname, new Dictionary<string, bool>());
            // Dictionary.Add throws if this GUID hash is already listed, so each Utesituasjon must
            // be visited once.
            IDlst[tname].Add(CU.Bytes2Hash(this.Guid_), true);
            
			// Children then register their own IDs in the same dictionary.
			for (int i = 0; i < this.Beregningsgrunnlag.Count; i++)
				this.Beregningsgrunnlag[i].GetAllIDs(IDlst);

			this.Utestøy.GetAllIDs(IDlst);
		}

		public static bool GetTable(clsDataIO dbconn, enDatabredde bredde, string filter, bool BrukByggedit, string byggedit,
			Dictionary<String, DataTable> tables, Dictionary<String, dlgGetDBFields> tabflds,
			Dictionary<String, Dictionary<String, Dictionary<String, List<int>>>> tabidcs,
			DataSet ds, IDbDataAdapter adapt, System.Collections.Concurrent.ConcurrentQueue<typError> Errors)
		{
			// Returns true without loading anything when the width is below Send, matching
			// GetFields.
			if (bredde < enDatabredde.Send)
				return true;
			
			StringBuilder strSQL = new StringBuilder(1000);
			string tname = "utesituasjon";
			try
			{
				DataTable tab;
				List<string> felt;
				List<OleDbType> typ;
				List<int> len;
				GetFields(bredde, out felt, out typ, out len);

				strSQL.Append("SELECT " + tname + ".*");
				// Selects only rows whose fasadepunkt exists and passes the clause built by
				// clsDatabase.GetSqlEndClause on Fasadepunkt.bygning.
				strSQL.Append(" FROM Utesituasjon WHERE EXISTS (SELECT NULL FROM Fasadepunkt WHERE Utesituasjon.fasadepunkt = Fasadepunkt.id AND ");
				strSQL.Append(clsDatabase.GetSqlEndClause("Fasadepunkt.bygning", filter, byggedit, !BrukByggedit));
				strSQL.Append(")");
				
				if (dbconn.GetRecordset(strSQL.ToString(), tname, ds, adapt, out tab))
				{
					tables.Add(tname, tab);
					// GetFields is registered as this table's column descriptor. The index is
					// built on id and fasadepunkt so rows can be found by their own GUID or their
					// parent's.
					tabflds.Add(tname, GetFields);
					var idx = new Dictionary<String, Dictionary<String, List<int>>>();
					tabidcs.Add(tname, idx);
					clsDatabase.GetGuidIDX(tab, idx, new List<string>() {"id", "fasadepunkt"});
					return true;
				}
				else
				{
					// On failure the connection's errors are moved into Errors and false is
					// returned.
					dbconn.GetErrors(Errors);
					return false;
				}
			}
			catch (Exception e)
			{
				// The shared lock serialises writes to the error queue with other code using
				// clsInMod.SignalLock.
				lock (clsInMod.SignalLock)
				{
					CU.SetError(Errors, e, "Feil ved fylling av tabell '" + tname + "'", tname);
				}
				return false;
			}
		}
		public bool UpdateDBTable(int idx, Dictionary<String, DataTable> tables,
			Dictionary<String, Dictionary<String, Dictionary<String, List<int>>>> tabidcs, enDatabredde bredde,
			System.Collections.Concurrent.ConcurrentQueue<typError> Errors)
		{
			string tname = "utesituasjon";
			string GUID = "";
			try
			{
				// A table that was not loaded, for instance because of the data width, is treated
				// as nothing to do.
				if (!tables.ContainsKey(tname))
					return true;
				
				DataTable tab = tables[tname];
				var tabidx = tabidcs[tname]; //ref

				DataRow row;
				GUID = CU.Bytes2Hash(this.Guid_);
				// An existing row is found through the id index. Otherwise a row is appended, and
				// its position (the row count before adding) is recorded in the index so later
				// lookups find it.
				if (tabidx["id"].ContainsKey(GUID))
					row = tab.Rows[tabidx["id"][GUID][0]];
				else
				{
					tabidx["id"].Add(GUID, new List<int>() {tab.Rows.Count});
					row = tab.NewRow();
					tab.Rows.Add(row);
					clsDatabase.Obj2TabCol(row, "id", this.Guid_);
				}
				clsDatabase.Obj2TabCol(row, "fasadepunkt", this.Fasadepunkt_.guid);
				// The situation is matched by name in the configuration to get the id stored in
				// the row; a name not found there aborts this update.
				Situasjon sit = this.fasadepunkt.bygning.konfigurasjon.FinnSituasjon(this.Situasjon_.navn);
				if (sit == null)
					throw new Exception("Situasjon-navn ble ikke funnet i konfigurasjon");
				clsDatabase.Obj2TabCol(row, "situasjon", sit.id);
				clsDatabase.Obj2TabCol(row, "utestoyKorreksjon", this.Korreksjon);
				clsDatabase.Obj2TabCol(row, "utestoyKorreksjonArsak", this.ÅrsakTilKorreksjon);
				clsDatabase.Obj2TabCol(row, "melding", this.Melding);
				
				// Children are written after this row; the first failing child stops the loop and
				// returns false.
				for (int i = 0; i < this.Beregningsgrunnlag.Count; i++)
				{
					if (!this.Beregningsgrunnlag[i].UpdateDBTable(this, i, tables, tabidcs, bredde, Errors))
						return false;
				}
				if (!this.Utestøy.UpdateDBTable(this, this.fasadepunkt.bygning.konfigurasjon, 0, tables, tabidcs, bredde, Errors))
					return false;
				
				return true;
			}
			catch (Exception e)
			{
				lock (clsInMod.SignalLock)
				{
					CU.SetError(Errors, e, "Feil ved oppdatering av " + tname.ToLower() + " # " + idx.ToString() + " [" + GUID + "] i tabell", tname);
				}
				return false;
			}
		}
		
		public bool UpdateFromTable(int idx, Dictionary<String, DataTable> tables,
			Dictionary<String, Dictionary<String, Dictionary<String, List<int>>>> tabidcs, enDatabredde bredde,
			int DBverM, int DBverS, System.Collections.Concurrent.ConcurrentQueue<typError> Errors)
		{
			string tname = "utesituasjon";
			string subtname;
			string GUID = "";
			try
			{
				if (!tables.ContainsKey(tname))
					return true;
				
				DataTable tab;
				tab = tables[tname];
				// Set before any work so field writes and list additions raise nothing; the
				// finally block clears it on every exit, including early returns.
				this._IsUpdating = true;
				var idx1 = tabidcs[tname]; //ref
				GUID = CU.Bytes2Hash(this.Guid_);
				DataRow row;
				// Unlike UpdateDBTable, a missing row is an error here, because this object's data
				// must come from the table.
				if (idx1["id"].ContainsKey(GUID))
					row = tab.Rows[idx1["id"][GUID][0]];
				else
					throw new Exception("Finner ikke data for " + tname + " med id " + GUID);

				// Values go straight into the fields, so the ±20 limit of korreksjon is not
				// checked; text is trimmed after reading.
				clsDatabase.TabCol2Dbl(row, "utestoyKorreksjon", ref this.Korreksjon);
				clsDatabase.TabCol2Str(row, "utestoyKorreksjonArsak", ref this.ÅrsakTilKorreksjon);
				this.ÅrsakTilKorreksjon = ÅrsakTilKorreksjon.Trim();
				clsDatabase.TabCol2Str(row, "melding", ref this.Melding);
				this.Melding = this.Melding.Trim();

				subtname = "beregningsparameter";
				// tabidcs is keyed by child table, then parent table, then the parent's GUID hash,
				// giving the row indices of the children.
				if (tabidcs[subtname][tname].ContainsKey(GUID))
				{
					for (int i = 0; i < tabidcs[subtname][tname][GUID].Count; i++)
					{
						row = tables[subtname].Rows[tabidcs[subtname][tname][GUID][i]];
						Byte[] tbytes = (Byte[])row["id"];
						object val = null;
						// The value comes from the first non-null column in the order ivalue,
						// svalue, bvalue; if all are null it stays null.
						if (row["ivalue"] != DBNull.Value)
							val = (double)row["ivalue"];
						else if (row["svalue"] != DBNull.Value)
							val = (string)row["svalue"];
						else if (row["bvalue"] != DBNull.Value)
							val = (Byte[])row["bvalue"];
						int id = int.MinValue;
						clsDatabase.TabCol2Int(row, "typ", ref id);
						// typ is resolved through the parameter list of the point's kilde; an
						// unknown id aborts the load.
						Parametertype typ = fasadepunkt.kilde.kildeparametre.FinnParameter(id);
						if (typ == null)
							throw new Exception("Ukjent ID-nummer for parametertype");
						this.Beregningsgrunnlag.Add(new Beregningsparameter(tbytes, val, typ));
						// Beregningsgrunnlag[i] is the item just added only when the list was
						// empty on entry.
						if (!this.Beregningsgrunnlag[i].UpdateFromTable(this, i, tables, tabidcs, bredde, DBverM, DBverS, Errors))
							return false;
					}
				}

				subtname = "stoy";
				if (tabidcs[subtname][tname].ContainsKey(GUID))
				{
					// Only the first linked stoy row is used. It replaces the current Støy, which
					// is rehooked so its changes bubble up.
					if (tabidcs[subtname][tname][GUID].Count > 0)
					{
						row = tables[subtname].Rows[tabidcs[subtname][tname][GUID][0]];
						Byte[] tbytes = (Byte[])row["id"];
						this.Utestøy.PropertyChanged -= Utestøy_PropertyChanged;
						this.Utestøy = new Støy(tbytes);
						this.Utestøy.PropertyChanged += Utestøy_PropertyChanged;
						if (!this.Utestøy.UpdateFromTable(this.fasadepunkt.bygning.konfigurasjon, 0, tables, tabidcs, bredde, DBverM, DBverS, Errors))
							return false;
					}
				}

				return true;
			}
			catch (Exception e)
			{
				lock (clsInMod.SignalLock)
				{
					CU.SetError(Errors, e, "Feil ved oppdatering av " + tname.ToLower() + " med id " + GUID, tname);
				}
				return false;
			}
			finally
			{
				this._IsUpdating = false;
			}
		}
	}
}
