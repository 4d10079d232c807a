/*
 * Holds the indoor noise for one noise source within one room situation: the source, a manual
 * correction with its reason, the list of sound paths (Lydveg) and the computed indoor noise
 * (Støy). Changes to the source, the paths or the correction go through NotifyPropertyChanged.
 * That runs DoInCalc twice, once for the main frequency range and once for the alternate one, and
 * then the room-level sum, unless the _IsUpdating flag on this object or on the building is set.
 * Load, Clone, CopyNew, Merge and the database readers set that flag while they fill fields, so
 * each addition does not trigger a recalculation. Data is stored in two forms: a binary blob
 * through Save and Load, and DataTable rows keyed by GUID hashes through GetTable, UpdateDBTable
 * and UpdateFromTable.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Innemodul;

using CommonUtils;

using System.ComponentModel;
using System.Collections.Concurrent;

namespace Innemodul
{
	/// <summary>
	/// Raises PropertyChanged for its own edits and for changes bubbling up from the inner Støy and
	/// from the path list.
	/// </summary>
	public class StøyInne : INotifyPropertyChanged, IHarGUID
	{
		private const int VERSIONMAIN = 1;
		private const int VERSIONSUB = 1;

		/// <summary>
		/// Position of Kilde_ in the configuration's source list; Validate sets it, and it stays -1
		/// when the source is not in that list. Save writes this cached value, so it is only
		/// current after Validate has run.
		/// </summary>
		private int kldidx = -1;

		private Hashtable Rappar;

		private Romsituasjon Romsituasjon_;
		private byte[] Guid_;
		private Kilde Kilde_;

		/// <summary>
		/// Created with its own new GUID; the constructor subscribes to it, and every replacement
		/// must move that subscription to the new object.
		/// </summary>
		private Støy Innestøy = new Støy(Guid.NewGuid().ToByteArray());

		/// <summary>
		/// The korreksjon setter keeps this within ±20; Load, Clone, Merge and the database reader
		/// write the field directly and skip that check. DoInCalc adds it to every path's level.
		/// </summary>
		private double Korreksjon = 0;

		private string ÅrsakTilKorreksjon = "";
		private SBindingList<Lydveg> Lydveger = new SBindingList<Lydveg>();

		private string Melding = "";

		/// <summary>
		/// The _Alt fields receive the results of the alternate-frequency pass of DoInCalc; -999 is
		/// what they hold when nothing has been computed.
		/// </summary>
		public double _AltLeq = -999;
		public double _AltLnight = -999;
		public double _AltNA45 = -999;
		public double _AltLmaxnight = -999;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// All three arguments are required; the handlers wired here are what later turn edits of
		/// the inner noise or of the path list into notifications.
		/// </summary>
		public StøyInne(Romsituasjon rs, byte[] GUID, Kilde kld)
		{
			if(rs == null)
			{
				throw new ArgumentNullException("r", "Romsituasjon kan ikke være tom");
			}

			if(GUID == null)
			{
				throw new ArgumentNullException("GUID", "GUID kan ikke være tom");
			}

			if (kld == null)
			{
				throw new ArgumentNullException("kld", "Kilde kan ikke være tom");
			}

			this.Romsituasjon_ = rs;
			this.Guid_ = GUID;
			this.Kilde_ = kld;

			this.Innestøy.PropertyChanged += new PropertyChangedEventHandler(Innestøy_PropertyChanged);
			this.Lydveger.ListChanged += new ListChangedEventHandler(Lydveger_ListChanged);
		}

		public Hashtable rappar
		{
			get
			{
				return this.Rappar;
			}
			set
			{
				this.Rappar = value;
			}
		}

		public Romsituasjon romsituasjon
		{
			get
			{
				return this.Romsituasjon_;
			}
			set
			{
				// Assigning the same instance does nothing; null is rejected only when it differs
				// from the current value. A change raises a notification but does not trigger a
				// recalculation, because only kilde, lydveger and korreksjon do.
				if(this.Romsituasjon_ != value)
				{
					if(value == null)
					{
						throw new ArgumentNullException("romsituasjon", "Romsituasjon kan ikke være tom");
					}

					this.Romsituasjon_ = value;

					this.NotifyPropertyChanged("romsituasjon");
				}
			}
		}

		/// <summary>
		/// Returns the stored array itself, so a caller that writes into it changes this object's
		/// identity.
		/// </summary>
		public byte[] guid
		{
			get
			{
				return this.Guid_;
			}
		}

		public Kilde kilde
		{
			get
			{
				return this.Kilde_;
			}
			set
			{
				// Changing the source triggers both DoInCalc passes through NotifyPropertyChanged.
				if (this.Kilde_ != value)
				{
					if(value == null)
					{
						throw new ArgumentNullException("kilde", "Kilde kan ikke være tom");
					}

					this.Kilde_ = value;

					this.NotifyPropertyChanged("kilde");
				}
			}
		}

		public Støy innestøy
		{
			get
			{
				return this.Innestøy;
			}
			set
			{
				if (this.Innestøy != value)
				{
					if(value == null)
					{
						throw new ArgumentNullException("innestøy", "Innestøy kan ikke være tom");
					}

					// Drops any listeners the incoming Støy already has before this object
					// subscribes to it, so it reports only to this owner.
					value.ClearNotify();

					// Removing a freshly made delegate works because delegates compare equal by
					// target and method.
					this.Innestøy.PropertyChanged -= new PropertyChangedEventHandler(Innestøy_PropertyChanged);

					this.Innestøy = value;

					this.Innestøy.PropertyChanged += new PropertyChangedEventHandler(Innestøy_PropertyChanged);

					this.NotifyPropertyChanged("innestøy");
				}
			}
		}

		/// <summary>
		/// Forwards any change inside the inner noise as an "innestøy" change; that name is not in
		/// the recalculation list, so this only notifies listeners.
		/// </summary>
		private void Innestøy_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.NotifyPropertyChanged("innestøy");
		}

		public double korreksjon
		{
			get
			{
				return this.Korreksjon;
			}
			set
			{
				if(this.Korreksjon != value)
				{
					// Example: 20 and -20 are accepted, and 20.5 throws; the check applies only
					// when the value actually changes.
					if(Math.Abs(value) > 20)
					{
						throw new ArgumentOutOfRangeException("korreksjon", value, "Korreksjon større enn tillatt verdi");
					}

					this.Korreksjon = value;

					this.NotifyPropertyChanged("korreksjon");
				}
			}
		}

		public string årsakTilKorreksjon
		{
			get
			{
				return this.ÅrsakTilKorreksjon;
			}
			set
			{
				if(this.ÅrsakTilKorreksjon != value)
				{
					// A null value is stored as an empty string; since null differs from "",
					// assigning null still raises a notification when the current value is already
					// empty.
					if(value == null)
					{
						this.ÅrsakTilKorreksjon = "";
					}
					else
					{
						this.ÅrsakTilKorreksjon = value;
					}

					this.NotifyPropertyChanged("årsakTilKorreksjon");
				}
			}
		}

		/// <summary>
		/// Read-only reference; callers edit the list in place, and each edit arrives as
		/// ListChanged.
		/// </summary>
		public SBindingList<Lydveg> lydveger
		{
			get
			{
				return this.Lydveger;
			}
		}

		/// <summary>
		/// Any add, remove or item change in the path list is reported as "lydveger", which reruns
		/// both calculation passes.
		/// </summary>
		private void Lydveger_ListChanged(object sender, ListChangedEventArgs e)
		{
			this.NotifyPropertyChanged("lydveger");
		}

		public string melding
		{
			get
			{
				return this.Melding;
			}
			set
			{
				if(this.Melding != value)
				{
					if(value == null)
					{
						this.Melding = "";
					}
					else
					{
						this.Melding = value;
					}

					this.NotifyPropertyChanged("melding");
				}
			}
		}

		/// <summary>
		/// Removes every subscriber at once.
		/// </summary>
		public void ClearNotify()
		{
			this.PropertyChanged = null;
		}

		/// <summary>
		/// While true, NotifyPropertyChanged does nothing; set around bulk changes and inside
		/// DoInCalc, which itself writes Melding.
		/// </summary>
		private bool _IsUpdating = false;

		/// <summary>
		/// Central change hook for all setters. It returns early when this object or its building
		/// is updating; otherwise, for the three input properties, it clears a marked correction,
		/// recalculates both frequency passes and then raises the event. DoInCalc sets _IsUpdating,
		/// so its own writes to Melding do not re-enter here.
		/// </summary>
		private void NotifyPropertyChanged(string name)
		{
			// Kind of a brutal hack in order to avoid (some) unnecessary re-calculation
			if((this._IsUpdating == true) || (this.romsituasjon.rom.bruksenhet.bygning._isUpdating == true))
			{
				return;
			}

			if ((name == "kilde") || (name == "lydveger") || (name == "korreksjon"))
			{
				this.SjekkNullKorreksjon(name);

				// The first call fills the Innestøy levels; the second fills the _Alt fields. Both
				// use the module-wide reduced-spectrum setting.
				this.DoInCalc(false, false, clsInMod.UseReducedSpectrum);
				this.DoInCalc(false, true, clsInMod.UseReducedSpectrum);
			}

			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// If the reason text contains the "VSTØY tilpasning" marker, the reason is cleared. The
		/// correction value is reset to 0 as well, unless the change being handled is the
		/// correction itself, in which case the new value is kept. Writes go to the fields
		/// directly, so no further notification is raised.
		/// </summary>
		public void SjekkNullKorreksjon(string name)
		{
			if(this.årsakTilKorreksjon.Contains("VSTØY tilpasning"))
			{
				this.ÅrsakTilKorreksjon = "";

				if(name != "korreksjon")
				{
					this.Korreksjon = 0;
				}
			}
		}

		/// <summary>
		/// Returns a list of messages, each prefixed by the caller's path sti plus this object's
		/// source name and GUID; an empty list means valid. It also sets kldidx as a side effect,
		/// which Save depends on.
		/// </summary>
		public List<string> Validate(string sti, bool ignoreMissingFP)
		{
			List<string> ret = new List<string>();

			Romsituasjon rs;
			SBindingList<Kilde> kld;
			SBindingList<StøyInne> inn;

			int i;

			try
			{
				sti += "; Innestøy '" + this.Kilde_.navn + "' [" + CU.Bytes2Hash(this.Guid_) + "]";

				rs = this.romsituasjon;

				kld = this.romsituasjon.rom.bruksenhet.bygning.konfigurasjon.kilder;
				inn = this.romsituasjon.innestøy;

				// Both searches compare by reference, so an equal-looking copy of the source or of
				// this object does not count as found.
				this.kldidx = -1;
				for (i = 0; i < kld.Count; i++)
				{
					if (kld[i] == this.Kilde_)
					{
						this.kldidx = i;
						break;
					}
				}

				int rsidx = -1;
				for (i = 0; i < inn.Count; i++)
				{
					if (inn[i] == this)
					{
						rsidx = i;
						break;
					}
				}

				if (this.kldidx == -1)
				{
					ret.Add(sti + ": Kilde finnes ikke i liste over kilder");
				}

				if (rsidx == -1)
				{
					ret.Add(sti + ": Finnes ikke i tilhørende romsituasjon");
				}

				// Adds the messages from each path, using the same extended prefix.
				foreach (Lydveg l in this.Lydveger)
				{
					ret.AddRange(l.Validate(sti, ignoreMissingFP));
				}
			}
			catch
			{
				// Any exception, for example a null link in the room, unit, building or
				// configuration chain, collapses into this single generic message.
				ret.Add(sti + ": Ukjent feil ved validering");
			}

			return ret;
		}

		/// <summary>
		/// Validation with an empty prefix; only the message count matters here.
		/// </summary>
		private bool IsValid(bool ignoreMissingFP)
		{
			List<string> errs = this.Validate("", ignoreMissingFP);

			return (errs.Count == 0);
		}

		/// <summary>
		/// Throws when validation fails. Because IsValid runs Validate first, kldidx is fresh when
		/// it is written below.
		/// </summary>
		public byte[] Save(bool ignoreMissingFP)
		{
			if(!this.IsValid(ignoreMissingFP))
			{
				throw new InvalidOperationException("Innestøy kan ikke lagres i den nåværende tilstanden");
			}

			byte[] ret;

			List<byte[]> lstb = new List<byte[]>();

			int pos;
			int len;
			int i;

			// Bytelengde
			len = 28 + (4 + this.Melding.Length) + (8 + (4 + this.ÅrsakTilKorreksjon.Length));

			// Antall
			len += 4;

			// Each path is serialized first so its byte length is known before the destination
			// buffer is sized. Each path costs 4 bytes for its length plus its data.
			for (i = 0; i < this.Lydveger.Count; i++)
			{
				ret = this.Lydveger[i].Save(ignoreMissingFP);
				lstb.Add(ret);
				len += 4 + ret.Length;
			}

			// The buffer is sized exactly. The fixed head of 28 bytes covers two ints, the GUID
			// and the source index; each string costs 4 plus its Length; the correction costs 8;
			// and the list count costs 4.
			byte[] dest = new byte[len];
			pos = 0;

			// The two leading ints are the file and data version numbers that Load reads back.
			CU.PutBytesInt(dest, ref pos, 1);
			CU.PutBytesInt(dest, ref pos, 1);
			CU.PutBytesHash(dest, ref pos, this.Guid_);

			CU.PutBytesInt(dest, ref pos, this.kldidx);

			CU.PutBytesString(dest, ref pos, this.Melding);
			CU.PutBytesDouble(dest, ref pos, this.Korreksjon);
			CU.PutBytesString(dest, ref pos, this.ÅrsakTilKorreksjon);
			// The paths go last, as a counted list of byte arrays, which Load reads back in the
			// same order.
			CU.PutBytesLstBytes(dest, ref pos, lstb);

			return dest;
		}

		/// <summary>
		/// Reads fields in exactly the order Save writes them. When NewGUID is true, the stored
		/// GUID is replaced with a fresh one, and the flag is passed on to each path's Load.
		/// </summary>
		public static StøyInne Load(Romsituasjon parent, byte[] bytes, bool NewGUID)
		{
			StøyInne ret;

			int pos = 0;

			int ii;

			int filever;
			int dataver;

			filever = CU.GetBytesInt(bytes, ref pos);
			dataver = CU.GetBytesInt(bytes, ref pos);

			byte[] GUID = CU.GetBytesHash(bytes, ref pos);

			if (NewGUID)
			{
				GUID = Guid.NewGuid().ToByteArray();
			}

			// The stored index is looked up directly in the parent building's source list. It must
			// be in range there, or the indexer throws.
			int kld = CU.GetBytesInt(bytes, ref pos);

			Kilde konfkld = parent.rom.bruksenhet.bygning.konfigurasjon.kilder[kld];

			ret = new StøyInne(parent, GUID, konfkld);
			// Set before any field or path is added, so the ListChanged events from Lydveger.Add
			// cause no recalculation during the load.
			ret._IsUpdating = true;

			ret.Melding = CU.GetBytesString(bytes, ref pos);
			ret.Korreksjon = CU.GetBytesDouble(bytes, ref pos);
			ret.ÅrsakTilKorreksjon = CU.GetBytesString(bytes, ref pos);

			List<byte[]> lstb;

			CU.GetBytesLstBytes(bytes, ref pos, out lstb);

			for (ii = 0; ii < lstb.Count; ii++)
			{
				ret.Lydveger.Add(Lydveg.Load(ret, lstb[ii], NewGUID));
			}

			// Data whose file version is 1 and data version is below 1 carries one more list after
			// the paths; it is read only to move pos and is then discarded.
			if(filever == 1 && dataver < 1)
			{
				CU.GetBytesLstBytes(bytes, ref pos, out lstb);
			}

			ret._IsUpdating = false;
			return ret;
		}

		/// <summary>
		/// Makes a copy with a new GUID for the given source. Inner noise and paths are copied by
		/// saving and reloading them with new identities. NyeRefID numbers the copies' refIDs
		/// consecutively, and RefListe links a copy back to its source path through koblingID.
		/// </summary>
		public StøyInne CopyNew(Kilde kld, bool NyeRefID, List<int> RefListe)
		{
			StøyInne ret;

			ret = new StøyInne(this.Romsituasjon_, Guid.NewGuid().ToByteArray(), kld);

			// Innestøy is set through the field, not the setter, so the subscription is moved by
			// hand to the new object.
			ret.Innestøy.PropertyChanged -= new PropertyChangedEventHandler(ret.Innestøy_PropertyChanged);
			ret.Innestøy = Støy.Load(this.Innestøy.Save(), true);
			ret.Innestøy.PropertyChanged += new PropertyChangedEventHandler(ret.Innestøy_PropertyChanged);

			ret.Korreksjon = this.Korreksjon;
			ret.ÅrsakTilKorreksjon = this.ÅrsakTilKorreksjon;

			ret.Melding = this.Melding;

			ret._IsUpdating = true;

			int i;

			// First reference ID handed out. Example: if this returns 12 and there are three paths
			// with NyeRefID, the copies get 12, 13 and 14.
			int id = ret.romsituasjon.rom.HentNyLydvegRefID();

			for (i = 0; i < this.Lydveger.Count; i++)
			{
				// These calls act on the source path before it is serialized, using the building's
				// facade points and building elements.
				this.Lydveger[i].FinnFasadePBElement(this.romsituasjon.rom.bruksenhet.bygning.fasadepunkt, this.romsituasjon.rom.bruksenhet.bygning.bygningselement);

				this.Lydveger[i].ReApplyNotifications();

				ret.Lydveger.Add(Lydveg.Load(ret, this.Lydveger[i].Save(false), true));

				// Indexing ret.Lydveger with i works because the copy's list started empty and
				// gains exactly one path per iteration.
				if (NyeRefID) { ret.Lydveger[i].refID = id; id++; }

				// A copy gets koblingID equal to the original's refID only when that refID is in
				// RefListe.
				if (RefListe != null)
				{
					if (RefListe.Contains(this.Lydveger[i].refID))
					{
						ret.Lydveger[i].koblingID = this.Lydveger[i].refID;
					}
				}
			}

			ret._IsUpdating = false;

			return ret;
		}

		/// <summary>
		/// Produces a copy under a new parent that keeps the same GUID and the same source
		/// instance; the inner noise and each path are cloned.
		/// </summary>
		public StøyInne Clone(Romsituasjon parent)
		{
			StøyInne ret;

			ret = new StøyInne(parent, this.Guid_, this.Kilde_);

			ret.Innestøy.PropertyChanged -= new PropertyChangedEventHandler(ret.Innestøy_PropertyChanged);
			ret.Innestøy = this.Innestøy.Clone();
			ret.Innestøy.PropertyChanged += new PropertyChangedEventHandler(ret.Innestøy_PropertyChanged);

			ret.Korreksjon = this.Korreksjon;
			ret.ÅrsakTilKorreksjon = this.ÅrsakTilKorreksjon;

			ret.Melding = this.Melding;

			ret._IsUpdating = true;

			for (int i = 0; i < this.Lydveger.Count; i++)
			{
				ret.Lydveger.Add(this.Lydveger[i].Clone(ret));
			}

			ret._IsUpdating = false;

			return ret;
		}

		/// <summary>
		/// Numbers the paths consecutively from idx and clears their links; idx is passed by
		/// reference so the caller can continue numbering across several objects. Example: idx 5
		/// with three paths gives 5, 6 and 7 and leaves idx at 8.
		/// </summary>
		public void ResetLVRefIDs(ref int idx)
		{
			this._IsUpdating = true;

			foreach(Lydveg lv in this.Lydveger)
			{
				lv.refID = idx;
				lv.koblingID = 0;

				idx++;
			}

			this._IsUpdating = false;
		}

		/// <summary>
		/// Only enFletting.Oppdater is handled; it overwrites this object's values with other's and
		/// rebuilds the paths. Any other mode throws.
		/// </summary>
		public void Merge(StøyInne other, enFletting fletting, enDatabredde bredde)
		{
			if (fletting == enFletting.Oppdater)
			{
				int i;

				this._IsUpdating = true;

				// The source is taken as the same instance as other's; it is not looked up in this
				// building's configuration.
				this.Kilde_ = other.Kilde_;
				this.Korreksjon = other.Korreksjon;
				this.ÅrsakTilKorreksjon = other.ÅrsakTilKorreksjon;

				this.Melding = other.Melding;

				this.Innestøy.Merge(other.Innestøy, fletting, true, bredde);

				// Old paths are detached from their notifications before the list is cleared, so
				// they no longer report to anything.
				foreach (Lydveg l in this.Lydveger)
				{
					l.DisconnectNotifications();
					l.ClearNotify();
				}

				this.Lydveger.Clear();

				Fasadepunkt fp;
				Bygningselement be;

				for (i = 0; i < other.Lydveger.Count; i++)
				{
					if (other.lydveger[i].fasadepunkt != null)
					{
						// Facade points are matched by GUID and building elements by
						// konstruksjonsId, both within this object's own building, so the new
						// paths refer to local objects.
						fp = Fasadepunkt.FinnFasadepunkt(this.romsituasjon.rom.bruksenhet.bygning.fasadepunkt, other.lydveger[i].fasadepunkt.guid);
					}
					else
					{
						fp = null;
					}

					be = Bygningselement.FinnElement(this.romsituasjon.rom.bruksenhet.bygning.bygningselement, other.lydveger[i].bygningselement.konstruksjonsId);

					Lydveg lv = other.Lydveger[i].CopyNew(this, fp, be);

					this.Lydveger.Add(lv);
				}

				this._IsUpdating = false;
			}
			else
			{
				throw new Exception("Flettemetode '" + clsInMod.enFletting2Str(fletting) + "' er ikke implementert");
			}
		}

		/// <summary>
		/// Returns three parallel lists describing the columns: name, OLE DB type and length, where
		/// 0 means no length is given. For a data width below 20, all three lists come back empty.
		/// </summary>
		public static void GetFields(enDatabredde bredde, out List<string> felt, out List<OleDbType> typ, out List<int> len)
		{
			felt = new List<string>();
			typ = new List<OleDbType>();
			len = new List<int>();

			if((int)bredde < 20)
			{
				return;
			}

			felt.Add("id");
			typ.Add(OleDbType.Binary);
			len.Add(16);

			felt.Add("kilde");
			typ.Add(OleDbType.Integer);
			len.Add(0);

			felt.Add("romsituasjon");
			typ.Add(OleDbType.Binary);
			len.Add(16);

			felt.Add("innestoyKorreksjon");
			typ.Add(OleDbType.Double);
			len.Add(0);

			felt.Add("innestoyKorreksjonArsak");
			typ.Add(OleDbType.VarChar);
			len.Add(255);

			felt.Add("melding");
			typ.Add(OleDbType.VarChar);
			len.Add(255);
		}

		public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
		{
			string tabnavn = "stoyInne";

			try
			{
				if(!IDlst.ContainsKey(tabnavn))
				{
					IDlst.Add(tabnavn, new Dictionary<string, bool>());
				}

				// Dictionary.Add throws on a duplicate key, so a GUID that is already listed under
				// "stoyInne" raises an exception, which the catch rethrows.
				IDlst[tabnavn].Add(CU.Bytes2Hash(this.Guid_), true);

				// Then collects the IDs of the inner noise and of every path into the same map.
				this.Innestøy.GetAllIDs(IDlst);

				for (int i = 0; i < this.Lydveger.Count; i++)
				{
					this.Lydveger[i].GetAllIDs(IDlst);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Loads the stoyInne rows that belong to buildings matching the filter, by walking from
		/// room situation to room to unit through nested EXISTS clauses. It registers the table,
		/// its field delegate and GUID indexes on the id and romsituasjon columns. Returns false on
		/// failure, after pushing errors into Errors.
		/// </summary>
		public static bool GetTable(clsDataIO dbconn, enDatabredde bredde, string filter, bool BrukByggedit, string byggedit, Dictionary<string, DataTable> tables, Dictionary<string, dlgGetDBFields> tabflds, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, DataSet ds, IDbDataAdapter adapt, ConcurrentQueue<typError> Errors)
		{
			// Below width 20 the table is not used at all, and this counts as success.
			if ((int)bredde < 20)
			{
				return true;
			}

			StringBuilder sb = new StringBuilder(1000);
			string tabnavn = "stoyInne";

			try
			{
				List<string> felt;
				List<OleDbType> typ;
				List<int> len;

				GetFields(bredde, out felt, out typ, out len);

				sb.Append("SELECT " + tabnavn + ".*");

				// Trenger ikke hente fra tilhørende batch, da innstøy og tilhørende bygning er i samme batch (og bygningsbatchen ikke får lov å splittes)

				sb.Append(" FROM StoyInne WHERE EXISTS (SELECT NULL FROM Romsituasjon WHERE StoyInne.romsituasjon = Romsituasjon.id AND EXISTS (SELECT NULL FROM Rom WHERE Romsituasjon.rom = Rom.id AND EXISTS (SELECT NULL FROM Bruksenhet WHERE Rom.bruksenhet = Bruksenhet.id AND " + clsDatabase.GetSqlEndClause("Bruksenhet.bygning", filter, byggedit, !BrukByggedit) + ")))");

				DataTable tab;

				if (dbconn.GetRecordset(sb.ToString(), tabnavn, ds, adapt, out tab))
				{
					tables.Add(tabnavn, tab);

					tabflds.Add(tabnavn, new dlgGetDBFields(StøyInne.GetFields));

					Dictionary<string, Dictionary<string, List<int>>> coltabs = new Dictionary<string, Dictionary<string, List<int>>>();
					tabidcs.Add(tabnavn, coltabs);

					// Builds row-index lookups keyed by the GUID hash of each listed column;
					// UpdateDBTable and UpdateFromTable find rows through these.
					clsDatabase.GetGuidIDX(tab, coltabs, new List<string>() { "id", "romsituasjon" });

					return true;
				}
				else
				{
					dbconn.GetErrors(Errors);
					return false;
				}
			}
			catch (Exception ex)
			{
				// Errors is shared; the lock serializes error reporting.
				lock (clsInMod.SignalLock)
				{
					CU.SetError(Errors, ex, "Feil ved fylling av tabell '" + tabnavn + "'", tabnavn);
				}

				return false;
			}
		}

		/// <summary>
		/// Writes this object into its row, adding a new row when its GUID is not indexed yet, and
		/// then writes every path. It stops and returns false at the first path that fails.
		/// </summary>
		public bool UpdateDBTable(int idx, Dictionary<string, DataTable> tables, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde, ConcurrentQueue<typError> Errors)
		{
			string tabnavn = "stoyInne";
			string ID = "";

			try
			{
				if (!tables.ContainsKey(tabnavn))
				{
					return true;
				}

				DataTable tab;
				DataRow row;
				Kilde kld;

				int i;

				Dictionary<string, Dictionary<string, List<int>>> idcs;

				tab = tables[tabnavn];
				idcs = tabidcs[tabnavn];

				ID = CU.Bytes2Hash(this.Guid_);

				if (idcs["id"].ContainsKey(ID))
				{
					row = tab.Rows[idcs["id"][ID][0]];
				}
				else
				{
					// The new row's index is the row count before the add. Example: with 4 rows,
					// the new row is index 4.
					idcs["id"].Add(ID, new List<int> { tab.Rows.Count });

					row = tab.NewRow();
					tab.Rows.Add(row);

					clsDatabase.Obj2TabCol(row, "id", this.Guid_);
				}

				clsDatabase.Obj2TabCol(row, "romsituasjon", this.Romsituasjon_.guid);

				// The kilde column receives the configuration's own id for a source found by name,
				// not the list position used by Save. A name that is not found aborts with an
				// error.
				kld = this.romsituasjon.rom.bruksenhet.bygning.konfigurasjon.FinnKilde(this.Kilde_.navn);

				if (kld == null) { throw new Exception("Kilde-navn ble ikke funnet i konfigurasjon"); }

				clsDatabase.Obj2TabCol(row, "kilde", kld.id);

				clsDatabase.Obj2TabCol(row, "innestoyKorreksjon", this.Korreksjon);


				clsDatabase.Obj2TabCol(row, "innestoyKorreksjonArsak", this.ÅrsakTilKorreksjon);

				clsDatabase.Obj2TabCol(row, "melding", this.Melding);

				for (i = 0; i < this.Lydveger.Count; i++)
				{
					if (!this.Lydveger[i].UpdateDBTable(i, tables, tabidcs, bredde, Errors))
					{
						return false;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				lock (clsInMod.SignalLock)
				{
					CU.SetError(Errors, ex, "Feil ved oppdatering av " + tabnavn.ToLower() + " # " + idx.ToString() + " [" + ID + "] i tabell", tabnavn);
				}

				return false;
			}
		}

		/// <summary>
		/// Reads the correction, the reason and the message from this object's row, then creates
		/// one path per indexed lydveg row and lets each path read its own data. Precondition:
		/// Lydveger is empty on entry, because the new path is fetched back as Lydveger[i].
		/// </summary>
		public bool UpdateFromTable(int idx, Dictionary<string, DataTable> tables, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde, int DBverM, int DBverS, ConcurrentQueue<typError> Errors)
		{
			string tabnavn = "stoyInne";
			string ID = "";

			try
			{
				if (!tables.ContainsKey(tabnavn))
				{
					return true;
				}

				DataTable tab;
				DataRow row;

				Fasadepunkt fp = null;
				Bygningselement be = null;

				int i;

				Dictionary<string, Dictionary<string, List<int>>> idcs;

				byte[] TabID;

				tab = tables[tabnavn];
				// Suppresses recalculation while the paths are added; finally clears the flag on
				// every exit.
				this._IsUpdating = true;

				idcs = tabidcs[tabnavn];

				ID = CU.Bytes2Hash(this.Guid_);

				if (idcs["id"].ContainsKey(ID))
				{
					row = tab.Rows[idcs["id"][ID][0]];
				}
				else
				{
					throw new Exception("Finner ikke data for " + tabnavn + " med id " + ID);
				}

				// Written straight into the fields by reference, so the setters' checks and
				// notifications do not run.
				clsDatabase.TabCol2Dbl(row, "innestoyKorreksjon", ref this.Korreksjon);

				clsDatabase.TabCol2Str(row, "innestoyKorreksjonArsak", ref this.ÅrsakTilKorreksjon);
				this.ÅrsakTilKorreksjon = this.ÅrsakTilKorreksjon.Trim();

				clsDatabase.TabCol2Str(row, "melding", ref this.Melding);
				this.Melding = this.Melding.Trim();


				// Lydveger

				string ltabnavn = "lydveg";

				// tabidcs["lydveg"]["stoyInne"] maps this object's GUID hash to the rows of its
				// paths; with no entry, no path is loaded.
				if (tabidcs[ltabnavn][tabnavn].ContainsKey(ID))
				{
					for (i = 0; i < tabidcs[ltabnavn][tabnavn][ID].Count; i++)
					{
						row = tables[ltabnavn].Rows[tabidcs[ltabnavn][tabnavn][ID][i]];

						TabID = (byte[])row["id"];

						byte[] FPGUID = (byte[])row["fasadepunkt"];
						byte[] BEGUID = (byte[])row["bygningselement"];


						// Linear scans; when several facade points or building elements match, the
						// last match is the one kept.
						foreach (Fasadepunkt test in this.romsituasjon.rom.bruksenhet.bygning.fasadepunkt)
						{
							if (CU.ByteHashesEqual(test.guid, FPGUID))
							{
								fp = test;
							}
						}

						foreach (Bygningselement test in this.romsituasjon.rom.bruksenhet.bygning.bygningselement)
						{
							if (CU.ByteHashesEqual(test.guid, BEGUID))
							{
								be = test;
							}
						}

						this.Lydveger.Add(new Lydveg(this, TabID, fp, be));

						if (!this.Lydveger[i].UpdateFromTable(i, tables, tabidcs, bredde, DBverM, DBverS, Errors))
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
					CU.SetError(Errors, ex, "Feil ved oppdatering av " + tabnavn.ToLower() + " med id " + ID, tabnavn);
				}

				return false;
			}
			finally
			{
				this._IsUpdating = false;
			}
		}

		/// <summary>
		/// Computes the indoor levels from all paths. Each path's outdoor basis and the building
		/// element's R spectrum feed an InModCalc routine that adds into shared accumulators, which
		/// are then combined into Leq, Lnight and, where possible, NA45 and Lmax,night. AltFrekOmr
		/// sends the results to the _Alt fields instead of Innestøy. Errors end up in Melding
		/// rather than being thrown, and when Alle is false, the room-level sum is recalculated
		/// afterwards.
		/// </summary>
		public void DoInCalc(bool Alle, bool AltFrekOmr, bool UseRedSpec)
		{
			int c, num;

			// Three linear spectra that are summed band by band into the total, plus one night
			// spectrum; the InModCalc routines fill them.
			double[][] SumSpekt = new double[3][] { new double[27], new double[27], new double[27] };
			double[] SumSpektNite = new double[27];

			Dictionary<string, double[]> SpekRes = new Dictionary<string, double[]>();
			Dictionary<string, double[,]> SpekRes2 = new Dictionary<string, double[,]>();
			Dictionary<string, int[]> SpekRes2_Pos = new Dictionary<string, int[]>();

			int ls, ld, ii;

			// Linear histogram with 2000 bins, filled from SpekRes2. The code reads index ii as
			// the level ii/10.
			double[] sp = new double[2000];

			double[] tot, totnite;

			double frekSum;
			double aw, mxn;

			double lmax;

			// Filled through ref by InCalcSpekt; only a positive result is turned into a level.
			double lmaxnih = -999;

			// Stays true only while every pair of consecutive paths has facade points of the same
			// origin, compared after trimming and ignoring case.
			bool ma = true;

			// These two flags record whether any path used an extended basis and whether any used
			// the plain level-and-spectrum basis; mixing them is reported as a warning.
			bool HarUtvidetGrunnlag = false;
			bool HarIkkeUtvidetGrunnlag = false;

			int antfrek = 0;

			int fra_til, counter, fra, tiltot;

			int[] posutenorte;

			Parametertype enheter;

			string msgerr = "";

			try
			{
				Lydveg lv = null;
				this._IsUpdating = true;

				string msg1 = "";

				string msg = "Advarsel i DoInCalc ";

				if (AltFrekOmr)
				{
					msg1 = "(alt.)";
				}

				this.Melding = "";

				msg = "Advarsel i DoInCalc " + msg1 + "(" + this.romsituasjon.situasjon.navn + ", " + this.kilde.navn + "): ";

				msgerr = "Feil i DoInCalc " + msg1 + "(" + this.romsituasjon.situasjon.navn + ", " + this.kilde.navn + "): ";

				// Situations marked as having no indoor noise clear all results; the finally block
				// still runs the room sum and resets the flag.
				if (this.romsituasjon.situasjon.ikkeInnestoy)
				{
					this.Innestøy.nivå.Clear();
					this.Innestøy.spekter.Clear();

					this._AltLeq = -999;
					this._AltLnight = -999;
					this._AltNA45 = -999;
					this._AltLmaxnight = -999;

					return;
				}

				foreach (Lydveg li in this.Lydveger)
				{
					if ((lv != null) && (lv.fasadepunkt != null) && (li.fasadepunkt != null))
					{
						ma = ma && (li.fasadepunkt.opprinnelse.Trim().ToUpper() == lv.fasadepunkt.opprinnelse.Trim().ToUpper());
					}

					lv = li;

					if (li.fasadepunkt == null)
					{
						throw new Exception("Fasadepunkt er ikke angitt");
					}

					Utesituasjon xut = li.fasadepunkt.GetUtSit(this.romsituasjon.situasjon);

					if (xut == null)
					{
						throw new Exception("Fasadepunkt inneholder ingen Utesituasjon som tilsvarer Romsituasjon");
					}

					// The kind of extended basis sets the flags. UtvGrNorCalcBlob or
					// UtvGrunnlagBlob set norm_1 and norm_2; NVDBGrunnlagBlob sets only norm_2 and
					// 27 frequencies. Any other non-null object throws. antfrek ends up holding
					// the value from the last path.
					object xug = UtvGrNorCalcBlob.Load(li.fasadepunkt.getUtvidetBeregningsgrunnlag());

					UtvGrNorCalcBlob xugb = null;

					UtvGrunnlagBlob xugz = null;

					NVDBGrunnlagBlob xugn = null;

					Støynivå xugs1 = null;
					Støynivå xugs2 = null;
					Støynivå xugs3 = null;

					bool norm_1 = false;
					bool norm_2 = false;
					bool norm_3 = false;
					bool norm_4 = false;
					bool norm_5 = false;

					if (xug != null)
					{
						HarUtvidetGrunnlag = true;

						xugb = xug as UtvGrNorCalcBlob;

						if (xugb != null)
						{
							norm_1 = true;
							norm_2 = true;

							antfrek = xugb.NumFrequencies;
						}
						else
						{
							xugz = xug as UtvGrunnlagBlob;

							if (xugz != null)
							{
								norm_1 = true;
								norm_2 = true;

								antfrek = xugz.AntallFrekvensbånd;
							}
							else
							{
								xugn = xug as NVDBGrunnlagBlob;

								if (xugn == null)
								{
									throw new Exception("Kunne ikke lese utvidet beregningsgrunnlag");
								}

								norm_2 = true;

								antfrek = 27;
							}
						}
					}

					// Without an extended basis, the outdoor Leq, Lnight and Lmax,night levels and
					// the normalized Leq spectrum are used; norm_3 needs Leq and norm_4 needs the
					// spectrum.
					if (norm_2 == false)
					{
						try
						{
							xugs1 = xut.utestøy.FinnNivå("Leq");
							xugs2 = xut.utestøy.FinnNivå("Lnight");
							xugs3 = xut.utestøy.FinnNivå("Lmax,night");

							norm_3 = (xugs1 != null);

							if (xut._LeqSpekNorm != null)
							{
								norm_4 = true;
								antfrek = xut._LeqSpekNorm.Length;
							}

							if (norm_3 && norm_4)
							{
								HarIkkeUtvidetGrunnlag = true;
							}
						}
						catch (Exception ex2)
						{
							throw new Exception("Feil ved uthenting av representativt støynivå/spekter: '" + ex2.Message + "'");
						}
					}

					double[] spekN = null;

					try
					{
						if (li.bygningselement == null)
						{
							throw new Exception("Bygningselement er ikke angitt");
						}

						// The first R-type spectrum wins; with none, norm_5 stays false and the
						// path later fails as lacking a basis.
						foreach (Spekter s in li.bygningselement.lydisolering.spekter)
						{
							if (s.spektertype == enSpektertype.R)
							{
								spekN = s.getSpekterverdier(false);
								norm_5 = true;

								// The exclusive-or flips which pass uses the masked spectrum. With
								// UseRedSpec false, the main pass keeps every entry and the
								// alternate pass masks indices 0–5 and 22–26; with it true, the
								// roles swap.
								if (UseRedSpec ^ AltFrekOmr)
								{
									spekN[0] = 1e100;
									spekN[1] = 1e100;
									spekN[2] = 1e100;
									spekN[3] = 1e100;
									spekN[4] = 1e100;
									spekN[5] = 1e100;
									spekN[22] = 1e100;
									spekN[23] = 1e100;
									spekN[24] = 1e100;
									spekN[25] = 1e100;
									spekN[26] = 1e100;
								}

								break;
							}
						}
					}
					catch (Exception ex)
					{
						throw new Exception("Feil ved uthenting av reduksjonstall for bygningselement: '" + ex.Message + "'");
					}

					// Level adjustment for the path, in the same logarithmic units as the
					// corrections. Example: Foran2m gives -3; corrections of 0; a category outside
					// 02, 06 and U3 with area 10, reverberation time 0.5 and volume 31 gives
					// log10(1) = 0; then +3 and no extra damping gives 0, which is 1 in linear
					// terms.
					double gross = 0;

					if (xut.fasadepunkt.fasaderefleksjon == enFasaderefleksjontype.Foran2m)
					{
						gross -= 3;
					}
					else if (xut.fasadepunkt.fasaderefleksjon == enFasaderefleksjontype.PåVeggen)
					{
						gross -= 6;
					}

					gross += xut.korreksjon;
					gross += this.Korreksjon;

					// Categories 02, 06 and U3 skip the area check. For them an area of 0 gives
					// log10(0), which is negative infinity, so the path's linear factor becomes 0.
					if ((li.bygningselement.kategori.StartsWith("02")) || (li.bygningselement.kategori.StartsWith("06") || (li.bygningselement.kategori.StartsWith("U3"))) || li.areal > 0)
					{
						// OK
					}
					else
					{
						throw new Exception("Alle lydveger må ha et positivt areal");
					}

					if (this.romsituasjon.rom.etterklangstid <= 0)
					{
						throw new Exception("Rommets etterklangtid må være et positivt tall");
					}

					if (this.romsituasjon.rom.volum <= 0)
					{
						throw new Exception("Rommets volum må være et positivt tall");
					}

					if ((li.bygningselement.kategori.StartsWith("02")) ||
						(li.bygningselement.kategori.StartsWith("06") ||
						(li.bygningselement.kategori.StartsWith("U3"))))
					{
						gross += 10 * Math.Log10(li.areal * this.romsituasjon.rom.etterklangstid / 0.5 * 31 / this.romsituasjon.rom.volum); // Faktor (volumterm) 1 @ 500 Hz
					}
					else
					{
						gross += 10 * Math.Log10((li.areal / 10) * this.romsituasjon.rom.etterklangstid / 0.5 * 31 / this.romsituasjon.rom.volum); // Faktor (volumterm) 1 @ 500 Hz
					}

					gross += 3;
					gross -= li.tilleggsdemping;

					// Regn om til Linear summasjon
					gross = Math.Pow(10, 0.1 * gross);

					// Dispatch on the source name. Road (VEG) with an extended basis uses
					// InCalcRoad for norm_1 blobs and InCalcRoadNVDB for NVDB blobs. Aircraft
					// (FLY) and railway (JERNBANE) reject an extended basis. Every source accepts
					// the plain level-plus-spectrum basis through InCalcSpekt.
					if (this.kilde.navn.Trim().ToUpper() == "VEG")
					{
						if (norm_5 && norm_2)
						{
							if (norm_1)
							{
								InModCalc.InCalcRoad(li, this, xut, xug, spekN, gross, SumSpekt, SumSpektNite, SpekRes, SpekRes2, SpekRes2_Pos);
							}
							else
							{
								InModCalc.InCalcRoadNVDB(li, this, xut, xugn, spekN, gross, SumSpekt, SumSpektNite);
							}
						}
						else if(norm_5 && norm_3 && norm_4)
						{
							InModCalc.InCalcSpekt(li, this, xut, xugs1, xugs2, xugs3, spekN, gross, SumSpekt, SumSpektNite, ref lmaxnih);
						}
						else
						{
							if (norm_5 && norm_3)
							{
								throw new Exception("Beregning basert på veid nivå (uten spekter) er ikke støttet");
							}
							else if(norm_5 && norm_4)
							{
								throw new Exception("Beregning basert på spekter (uten veid nivå) er ikke støttet");
							}
							else
							{
								throw new Exception("Minst én Lydveg har mangelfullt grunnlag");
							}
						}
					}
					else if (this.kilde.navn.Trim().ToUpper() == "FLY")
					{
						if (norm_5 && norm_2)
						{
							throw new Exception("Beregning basert på utvidet grunnlag fra NORTIM er ikke implementert");
						}
						else if (norm_5 && norm_3 && norm_4)
						{
							InModCalc.InCalcSpekt(li, this, xut, xugs1, xugs2, xugs3, spekN, gross, SumSpekt, SumSpektNite, ref lmaxnih);
						}
						else
						{
							if (norm_5 && norm_3)
							{
								throw new Exception("Beregning basert på veid nivå (uten spekter) er ikke støttet");
							}
							else if (norm_5 && norm_4)
							{
								throw new Exception("Beregning basert på spekter (uten veid nivå) er ikke støttet");
							}
							else
							{
								throw new Exception("Minst én Lydveg har mangelfullt grunnlag");
							}
						}
					}
					else if (this.kilde.navn.Trim().ToUpper() == "JERNBANE")
					{
						if (norm_5 && norm_2)
						{
							throw new Exception("Beregning basert på utvidet grunnlag fra CADNA er ikke implementert");
						}
						else if(norm_5 && norm_3 && norm_4)
						{
							InModCalc.InCalcSpekt(li, this, xut, xugs1, xugs2, xugs3, spekN, gross, SumSpekt, SumSpektNite, ref lmaxnih);
						}
						else
						{
							if (norm_5 && norm_3)
							{
								throw new Exception("Beregning basert på veid nivå (uten spekter) er ikke støttet");
							}
							else if (norm_5 && norm_4)
							{
								throw new Exception("Beregning basert på spekter (uten veid nivå) er ikke støttet");
							}
							else
							{
								throw new Exception("Minst én Lydveg har mangelfullt grunnlag");
							}
						}
					}
					else
					{
						if (norm_5 && norm_3 && norm_4)
						{
							InModCalc.InCalcSpekt(li, this, xut, xugs1, xugs2, xugs3, spekN, gross, SumSpekt, SumSpektNite, ref lmaxnih);
						}
						else
						{
							if (norm_5 && norm_3)
							{
								throw new Exception("Beregning basert på veid nivå (uten spekter) er ikke støttet");
							}
							else if (norm_5 && norm_4)
							{
								throw new Exception("Beregning basert på spekter (uten veid nivå) er ikke støttet");
							}
							else
							{
								throw new Exception("Minst én Lydveg har mangelfullt grunnlag");
							}
						}
					}
				}

				// Each warning overwrites the one before it, so only the last applicable warning
				// remains in Melding.
				if (this.Lydveger.Count == 0)
				{
					Melding = msg + "Ingen lydveger er gitt";
				}

				if (!ma)
				{
					Melding = msg + "Lydveger refererer til Fasadepunkt med ulik opprinnelse";
				}

				if (HarUtvidetGrunnlag && HarIkkeUtvidetGrunnlag)
				{
					Melding = msg + "Lydveger refererer til Fasadepunkt med og uten utvidet beregningsgrunnlag";
				}


				// Adds each row of every SpekRes2 matrix into sp, shifted by its offset in
				// SpekRes2_Pos. Example: offset -3 with 10 columns copies columns 3–9 to sp[0..6];
				// offset 5 copies columns 0–9 to sp[5..14]. The end is clipped at index 1999.
				if (HarUtvidetGrunnlag && !HarIkkeUtvidetGrunnlag)
				{
					foreach (KeyValuePair<string, double[,]> kvp in SpekRes2)
					{
						posutenorte = SpekRes2_Pos[kvp.Key];

						num = kvp.Value.GetLength(1);

						for (c = 0; c < kvp.Value.GetLength(0); c++)
						{
							counter = posutenorte[c];
							fra_til = counter;

							if (fra_til < 0)
							{
								fra = -fra_til;
								fra_til = 0;
							}
							else
							{
								fra = 0;
							}

							ld = fra;

							tiltot = fra_til + (num - fra) - 1;

							if (tiltot >= sp.Length)
							{
								tiltot = sp.Length - 1;
							}

							for (ls = fra_til; ls <= tiltot; ls++)
							{
								sp[ls] += kvp.Value[c, ld]; // NB: Linear!!
								ld++;
							}
						}
					}
				}

				// Only the main pass removes the stored levels before adding new ones; the
				// alternate pass writes only the _Alt fields.
				if (!AltFrekOmr)
				{
					this.Innestøy.FjernGamleStøynivå(new List<string>() { "Leq", "Lnight", "NA45", "Lmax,night"});
				}

				if (this.Lydveger.Count > 0)
				{
					// The band count must be exactly 27, or the sums below would not line up with
					// the accumulators.
					if (antfrek != 27)
					{
						throw new Exception("ANTALL FREKVENSER ER FEIL (" + antfrek + ")");
					}

					#region Sum spektre og aweighted

					tot = new double[antfrek];

					for (ld = 0; ld < antfrek; ld++)
					{
						tot[ld] = SumSpekt[0][ld] + SumSpekt[1][ld] + SumSpekt[2][ld];
					}

					// Aweight returns a linear value; 10·log10 turns it back into a level.
					frekSum = 10 * Math.Log10(InModCalc.Aweight(tot));

					if (AltFrekOmr)
					{
						this._AltLeq = frekSum;
					}
					else
					{
						enheter = romsituasjon.rom.bruksenhet.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Leq");
						if(enheter == null)
						{
							throw new Exception("Ukjent navn for støyenhet");
						}

						Innestøy.FinnLeggtilStøynivå(enheter, false, frekSum);
					}
					if (!AltFrekOmr)
					{
						this.Innestøy.FinnLeggtilSpekter(enSpektertype.Leq, tot, false);
					}

					totnite = new double[antfrek];

					for (ld = 0; ld < antfrek; ld++)
					{
						totnite[ld] = SumSpektNite[ld];
					}

					frekSum = 10 * Math.Log10(InModCalc.Aweight(totnite));

					if (AltFrekOmr)
					{
						this._AltLnight = frekSum;
					}
					else
					{
						enheter = romsituasjon.rom.bruksenhet.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Lnight");
						if(enheter == null)
						{
							throw new Exception("Ukjent navn for støyenhet");
						}

						Innestøy.FinnLeggtilStøynivå(enheter, false, frekSum);
					}

					#endregion


					// NA45 and Lmax,night from the histogram exist only when every path used an
					// extended basis; with a mixed basis, neither branch stores them.
					if (HarUtvidetGrunnlag && !HarIkkeUtvidetGrunnlag)
					{
						aw = 0;

						// Adds every bin from index 450 upward, that is from level 45.0 up, and
						// scales the total by 0.1.
						for (ii = 450; ii < 2000; ii++)
						{
							aw += sp[ii];
						}

						aw *= 0.1;

						if (AltFrekOmr)
						{
							this._AltNA45 = aw;
						}
						else
						{
							enheter = romsituasjon.rom.bruksenhet.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("NA45");
							if(enheter == null)
							{
								throw new Exception("Ukjent navn for støyenhet");
							}

							Innestøy.FinnLeggtilStøynivå(enheter, false, aw);
						}

						aw = 0;
						mxn = -999;

						// Scans downward from the top bin, accumulating 0.1 per unit of the bins,
						// and stops at the first level where the total reaches 1. Example: sp[700]
						// = 10 with all higher bins empty gives 70.0; if the total never reaches
						// 1, -999 is used.
						for (ii = 1999; ii >= 0; ii--)
						{
							aw += sp[ii] * 0.1;

							if (aw >= 1.0)
							{
								mxn = ii / 10d;
								break;
							}
						}

						if(AltFrekOmr)
						{
							this._AltLmaxnight = mxn;
						}
						else
						{
							enheter = romsituasjon.rom.bruksenhet.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Lmax,night");
							if(enheter == null)
							{
								throw new Exception("Ukjent navn for støyenhet");
							}

							Innestøy.FinnLeggtilStøynivå(enheter, false, mxn);
						}
					}
					else if (HarIkkeUtvidetGrunnlag && !HarUtvidetGrunnlag)
					{
						// Example: lmaxnih 1e5 gives 50; when nothing positive was accumulated,
						// -999 is used.
						if (lmaxnih > 0)
						{
							lmax = 10 * Math.Log10(lmaxnih);
						}
						else
						{
							lmax = -999;
						}

						if (AltFrekOmr)
						{
							this._AltLmaxnight = lmax;
						}
						else
						{
							enheter = romsituasjon.rom.bruksenhet.bygning.konfigurasjon.lovligeEnheterStøy.FinnParameter("Lmax,night");
							if(enheter == null)
							{
								throw new Exception("Ukjent navn for støyenhet");
							}

							Innestøy.FinnLeggtilStøynivå(enheter, false, lmax);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure leaves its reason in Melding. Levels written before the failure stay
				// in place.
				Melding = msgerr + ex.Message;
			}
			finally
			{
				// The room sum is run here so that it also runs after an early return or an error;
				// callers passing Alle true are expected to run it themselves.
				if (!Alle)
				{
					this.romsituasjon.DoInSumCalc();
				}

				this._IsUpdating = false;
			}
		}
	}
}
