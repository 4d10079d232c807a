/*
 * Holds one sound spectrum of 27 band levels in dB, together with its GUID, spectrum type and
 * description, and raises PropertyChanged when these change through the public setters. Every path
 * that writes levels, whether from the property setter or from a table row, goes through
 * setSpekterverdier, which clamps the levels and uses -999 to mark an empty band. Save and Load
 * turn the spectrum into a versioned byte array and back, and the two must write and read the
 * fields in the same order. GetFields, GetTable, UpdateDBTable and UpdateFromTable share one table
 * named "spekter" and the id index that GetTable builds and UpdateDBTable extends.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text;
using System.Data;
using System.Data.OleDb;
using CommonUtils;
using System.ComponentModel;

namespace Innemodul
{

	/// <summary>
	/// Frekvensspekter [dB]
	/// </summary>
	public class Spekter : System.ComponentModel.INotifyPropertyChanged, IHarGUID
	{
		private const int VERSIONMAIN = 1;
		private const int VERSIONSUB = 1;

		/// <summary>
		/// Reference to the caller's array, not a copy; Save and GetAllIDs use it as the identity.
		/// </summary>
		private byte[] Guid_;

		private enSpektertype Spektertype;
		private string Beskrivelse = "";

		/// <summary>
		/// HentTomtSpekter builds a new array on each call, so every instance starts with its own
		/// 27 bands set to -999.
		/// </summary>
		private double[] Spekterverdier = HentTomtSpekter();

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public Spekter(byte[] GUID, enSpektertype typ)
		{
			if (GUID == null)
				throw new System.ArgumentNullException("GUID", "GUID kan ikke være tom");
			// The array is stored as passed, so the caller and this object share the same bytes.
			Guid_ = GUID;
			Spektertype = typ;
		}

		public byte[] guid { get { return Guid_; } }

		/// <summary>
		/// Puts a new random 16-byte Guid in place of the old identity; any table index still holds
		/// the old hash.
		/// </summary>
		public void ResetGuid() { Guid_ = System.Guid.NewGuid().ToByteArray(); }

		public enSpektertype spektertype
		{
			get { return Spektertype; }
			set
			{
				if (Spektertype != value)
				{
					Spektertype = value;
					NotifyPropertyChanged("spektertype");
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
					// A null description is stored as the empty string, so Save's Length and the
					// table write never see null.
					if (value == null)
						Beskrivelse = "";
					else
						Beskrivelse = value;
					NotifyPropertyChanged("beskrivelse");
				}
			}
		}

		/// <summary>
		/// With dB true it returns a copy of the levels, so the caller cannot change the stored
		/// bands. Otherwise each level x becomes the linear value 10^(0.1·x); for example 30 dB
		/// gives 1000, and -999 gives 10^-99.9.
		/// </summary>
		public double[] getSpekterverdier(bool dB)
		{
			if (dB)
				return (double[])Spekterverdier.Clone();
			double[] verdier = new double[27];
			for (int i = 0; i < 27; i++)
				verdier[i] = Math.Pow(10.0, 0.1 * Spekterverdier[i]);
			return verdier;
		}

		public void setSpekterverdier(double[] verdier, bool dB)
		{
			if (verdier == null)
				throw new System.ArgumentNullException("verdier", "Spekter kan ikke være tomt");
			// The count is fixed at 27 because the band order matches the 27 columns from f25 to
			// f10k in GetFields.
			if (verdier.Length != 27)
				throw new System.ArgumentException("verdier", "Feil antall verdier. Skal være 27");
			// dB input is cloned, while linear input is turned into dB and written into the
			// current array in place: 100 gives 20 dB, 0 gives -Infinity and a negative value
			// gives NaN.
			if (dB)
				Spekterverdier = (double[])verdier.Clone();
			else
				for (int i = 0; i < 27; i++)
					Spekterverdier[i] = 10.0 * Math.Log10(verdier[i]);
			// Normalisation makes -999 the only "empty" value, so SpekterErTomt can test for it
			// exactly. NaN, ±Infinity and anything below -200 become -999, and anything above 900
			// is capped at 999; for example, linear input 1e-25 gives -250 dB and is stored as
			// -999.
			for (int i = 0; i < 27; i++)
			{
				if (double.IsNaN(Spekterverdier[i]) || double.IsInfinity(Spekterverdier[i]))
					Spekterverdier[i] = -999.0;
				else if (Spekterverdier[i] < -200.0)
					Spekterverdier[i] = -999.0;
				else if (Spekterverdier[i] > 900.0)
					Spekterverdier[i] = 999.0;
			}
			NotifyPropertyChanged("spekterverdier");
		}

		/// <summary>
		/// Returns a new array each time, so callers may write into it; Load, Clone and
		/// UpdateFromTable rely on this.
		/// </summary>
		public static double[] HentTomtSpekter() 
		{ 
			double[] ser = new double[27] { 
				-999.0, -999.0, -999.0,
				-999.0, -999.0, -999.0,
				-999.0, -999.0, -999.0,
				-999.0, -999.0, -999.0,
				-999.0, -999.0, -999.0,
				-999.0, -999.0, -999.0,
				-999.0, -999.0, -999.0,
				-999.0, -999.0, -999.0,
				-999.0, -999.0, -999.0
			};
			return ser; 
		}
		/// <summary>
		/// True only when all 27 bands hold exactly -999; one band at -200 is enough to make it
		/// false.
		/// </summary>
		public bool SpekterErTomt()
		{
			for (int i = 0; i < 27; i++)
				if (Spekterverdier[i] != -999.0)
					return false;
			return true;
		}

		/// <summary>
		/// Removes every subscriber at once, for example before the object is dropped or replaced.
		/// </summary>
		public void ClearNotify() { PropertyChanged = null; }

		private void NotifyPropertyChanged(string name)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
		}

		public byte[] Save()
		{
			// The buffer is 28 bytes of header, 4 plus the description length, and 27 doubles of 8
			// bytes (216). An object with a 10-character description gets 258 bytes.
			int Size = 28 + (4 + Beskrivelse.Length) + 27 * 8;
			int StartP = 0; int i;

			byte[] bytes = new byte[Size];
			// Writes version 1.1 first; Load uses these two ints to decide whether a description
			// follows.
			CU.PutBytesInt(bytes, ref StartP, VERSIONMAIN);
			CU.PutBytesInt(bytes, ref StartP, VERSIONSUB);
			CU.PutBytesHash(bytes, ref StartP, Guid_);
			CU.PutBytesInt(bytes, ref StartP, (int)Spektertype);
			CU.PutBytesString(bytes, ref StartP, Beskrivelse);
			for (i = 0; i < 27; i++)
				CU.PutBytesDouble(bytes, ref StartP, Spekterverdier[i]);
			return bytes;
		}

		/// <summary>
		/// Reads the fields in the same order Save wrote them, moving StartP forward after each
		/// read.
		/// </summary>
		public static Spekter Load(byte[] bytes, bool NewGUID)
		{
			Spekter spekter;
			int StartP = 0;
			int Versjon = CU.GetBytesInt(bytes, ref StartP);
			int SubVersjon = CU.GetBytesInt(bytes, ref StartP);
			byte[] ID = CU.GetBytesHash(bytes, ref StartP);
			// The stored ID is still read so that StartP moves past it, and only then is it
			// swapped for a new Guid.
			if (NewGUID)
				ID = System.Guid.NewGuid().ToByteArray();
			enSpektertype typ = (enSpektertype)Enum.ToObject(typeof(enSpektertype), CU.GetBytesInt(bytes, ref StartP));
			spekter = new Spekter(ID, typ);

			// Data saved as version 1.0 has no description, so the field is skipped and stays "".
			// A version 1.1 record, as Save writes it, includes it.
			if (Versjon > 1 || SubVersjon > 0)
				spekter.Beskrivelse = CU.GetBytesString(bytes, ref StartP);

			// Levels are copied as stored, without the clamping that setSpekterverdier would
			// apply.
			for (int i = 0; i < 27; i++)
				spekter.Spekterverdier[i] = CU.GetBytesDouble(bytes, ref StartP);

			return spekter;
		}

		public Spekter Clone()
		{
			// The clone gets the same GUID array reference, so both objects have the same identity
			// and share the GUID bytes, while the bands are copied one by one into the clone's own
			// array.
			Spekter clone = new Spekter(Guid_, Spektertype);
			clone.Beskrivelse = Beskrivelse;
			for (int i = 0; i < 27; i++)
				clone.Spekterverdier[i] = Spekterverdier[i];
			return clone;
		}

		/// <summary>
		/// Only the Oppdater mode is handled: it takes over type, description and levels from a
		/// non-empty other spectrum and does nothing when the other is empty. Any other mode
		/// throws. The fields are set directly, so no PropertyChanged events are raised.
		/// </summary>
		public void Merge(Spekter other, enFletting fletting, enDatabredde bredde)
		{
			if (fletting == enFletting.Oppdater)
			{
				if (!other.SpekterErTomt())
				{
					this.Beskrivelse = other.Beskrivelse;
					this.Spektertype = other.Spektertype;
					// The bands are copied, so a later in-place write to one spectrum's bands does
					// not show in the other.
					this.Spekterverdier = (double[])other.Spekterverdier.Clone();
				}
			}
			else
				throw new System.Exception("Flettemetode '" + clsInMod.enFletting2Str(fletting) + "' er ikke implementert");
		}

		// tabellmetodene
		public static void GetFields(enDatabredde bredde, out List<string> felt, out List<System.Data.OleDb.OleDbType> typ, out List<int> len)
		{
			felt = new List<string>();
			typ = new List<System.Data.OleDb.OleDbType>();
			len = new List<int>();
			// Below LUK width the lists are returned empty, which means no spekter columns.
			if (bredde < enDatabredde.LUK)
				return;
			// Column order is id, spektertype, stoy, beskrivelse, then the 27 band columns in the
			// same order as the level array index 0 to 26. A length of 0 is given for the Double
			// columns.
			felt.Add("id"); typ.Add(System.Data.OleDb.OleDbType.Binary); len.Add(16);
			felt.Add("spektertype"); typ.Add(System.Data.OleDb.OleDbType.Decimal); len.Add(2);
			felt.Add("stoy"); typ.Add(System.Data.OleDb.OleDbType.Binary); len.Add(16);
			felt.Add("beskrivelse");	typ.Add(System.Data.OleDb.OleDbType.VarChar); len.Add(4000);
			felt.Add("f25"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f31_5"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f40"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f50"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f63"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f80"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f100"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f125"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f160"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f200"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f250"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f315"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f400"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f500"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f630"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f800"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f1k"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f1_25k"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f1_6k"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f2k"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f2_5k"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f3_15k"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f4k"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f5k"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f6_3k"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f8k"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
			felt.Add("f10k"); typ.Add(System.Data.OleDb.OleDbType.Double); len.Add(0);
		}

		/// <summary>
		/// Registers this GUID's hash under "spekter". Dictionary.Add throws if the same hash is
		/// already there.
		/// </summary>
		public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
		{
			string tn = "spekter";
			if (!IDlst.ContainsKey(tn))
				IDlst.Add(tn, new Dictionary<string, bool>());
			IDlst[tn].Add(CU.Bytes2Hash(this.Guid_), true);
		}

		public static bool GetTable(clsDataIO dbconn, enDatabredde bredde, string filter, bool BrukByggedit, string byggedit,
				Dictionary<string, DataTable> tables, 
				Dictionary<string, dlgGetDBFields> tabflds, 
				Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs,
				DataSet ds, 
				IDbDataAdapter adapt,
				ConcurrentQueue<typError> Errors)
		{
			// Returns true without loading anything below LUK width, which matches the empty field
			// list from GetFields.
			if (bredde < enDatabredde.LUK)
				return true;
			StringBuilder SB = new StringBuilder(1000);
			string tn = "spekter";
			try
			{
				List<string> colNames;
				List<OleDbType> colTypes;
				List<int> colLengths;
				string selectdel;
				GetFields(bredde, out colNames, out colTypes, out colLengths);
				SB.Append("SELECT " + tn + ".*");
				// The "SELECT spekter.*" prefix is kept so the second query can use the same
				// column list.
				selectdel = SB.ToString();
				SB.Append(" FROM Spekter WHERE ");
				// First query: spectra whose Stoy row belongs to a Bygningselement of a building
				// that passes the filter.
				SB.Append("EXISTS (SELECT NULL FROM Stoy WHERE Spekter.stoy = Stoy.id AND EXISTS (SELECT NULL FROM Bygningselement WHERE Stoy.bygningselement = Bygningselement.id AND ");
				SB.Append(clsDatabase.GetSqlEndClause("Bygningselement.bygning", filter, byggedit, !BrukByggedit));
				SB.Append("))");
				DataTable table;
				if (!dbconn.GetRecordset(SB.ToString(), tn, ds, adapt, out table))
				{
					dbconn.GetErrors(Errors);
					return false;
				}
				// Second query: spectra whose Stoy row belongs to an Utesituasjon of a Fasadepunkt
				// on a filtered building. It is added under the same table name, so both sets end
				// up in one table.
				SB = new StringBuilder(1000);
				SB.Append(selectdel);
				SB.Append(" FROM Spekter WHERE ");
				SB.Append("EXISTS (SELECT NULL FROM Stoy WHERE Spekter.stoy = Stoy.id AND EXISTS (SELECT NULL FROM Utesituasjon WHERE Stoy.utesituasjon = Utesituasjon.id AND EXISTS (SELECT NULL FROM Fasadepunkt WHERE Utesituasjon.fasadepunkt = Fasadepunkt.id AND ");
				SB.Append(clsDatabase.GetSqlEndClause("Fasadepunkt.bygning", filter, byggedit, !BrukByggedit));
				SB.Append(")))");
				if (!dbconn.AddRecordset(SB.ToString(), tn, ds, adapt))
				{
					dbconn.GetErrors(Errors);
					return false;
				}
				// Registers the table, its field function and an index by id and stoy;
				// UpdateDBTable and UpdateFromTable later look rows up in that index.
				tables.Add(tn, table);
				tabflds.Add(tn, GetFields);
				Dictionary<string, Dictionary<string, List<int>>> idl = new Dictionary<string, Dictionary<string, List<int>>>();
				tabidcs.Add(tn, idl);
				clsDatabase.GetGuidIDX(table, idl, new List<string>() { "id", "stoy" });		// id må være først
				return true;
			}
			catch (System.Exception e)
			{
				// The error queue is written under the shared lock, so that other threads can
				// report errors at the same time.
				lock (clsInMod.SignalLock)
				{
					CU.SetError(Errors, e, "Feil ved fylling av tabell '" + tn + "'", tn);
				}
				return false;
			}
		}

		public bool UpdateDBTable(Støy parent, int idx, Dictionary<string, DataTable> tables, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde, ConcurrentQueue<typError> Errors)
		{
			string tn = "spekter";
			string ID = "";
			try
			{
				if (!tables.ContainsKey(tn))
					return true;
				DataTable table = tables[tn];
				// The levels are written in dB, taken from a copy so the object's own array is not
				// exposed.
				double[] dat = getSpekterverdier(true);
				Dictionary<string, Dictionary<string, List<int>>> idl = tabidcs[tn];
				ID = CU.Bytes2Hash(this.Guid_);
				DataRow row;
				if (idl["id"].ContainsKey(ID) == true)
				{
					// An existing row is found through the first index stored for this hash.
					int ridx = idl["id"][ID][0];
					row = table.Rows[ridx];
				}
				else
				{
					// Rows.Count is read before the row is added, so it is the index the new row
					// will have; for example, with 5 rows the new row gets index 5.
					idl["id"].Add(ID, new List<int>() { table.Rows.Count });
					row = table.NewRow();
					table.Rows.Add(row);
					clsDatabase.Obj2TabCol(row, "id", Guid_);
				}
				clsDatabase.Obj2TabCol(row, "spektertype", (int)Spektertype);
				clsDatabase.Obj2TabCol(row, "beskrivelse", Beskrivelse);
				// The stoy column takes the owner passed in, so the link follows whichever parent
				// is writing.
				clsDatabase.Obj2TabCol(row, "stoy", parent.guid);
				clsDatabase.Obj2TabCol(row, "f25", dat[0]);
				clsDatabase.Obj2TabCol(row, "f31_5", dat[1]);
				clsDatabase.Obj2TabCol(row, "f40", dat[2]);
				clsDatabase.Obj2TabCol(row, "f50", dat[3]);
				clsDatabase.Obj2TabCol(row, "f63", dat[4]);
				clsDatabase.Obj2TabCol(row, "f80", dat[5]);
				clsDatabase.Obj2TabCol(row, "f100", dat[6]);
				clsDatabase.Obj2TabCol(row, "f125", dat[7]);
				clsDatabase.Obj2TabCol(row, "f160", dat[8]);
				clsDatabase.Obj2TabCol(row, "f200", dat[9]);
				clsDatabase.Obj2TabCol(row, "f250", dat[10]);
				clsDatabase.Obj2TabCol(row, "f315", dat[11]);
				clsDatabase.Obj2TabCol(row, "f400", dat[12]);
				clsDatabase.Obj2TabCol(row, "f500", dat[13]);
				clsDatabase.Obj2TabCol(row, "f630", dat[14]);
				clsDatabase.Obj2TabCol(row, "f800", dat[15]);
				clsDatabase.Obj2TabCol(row, "f1k", dat[16]);
				clsDatabase.Obj2TabCol(row, "f1_25k", dat[17]);
				clsDatabase.Obj2TabCol(row, "f1_6k", dat[18]);
				clsDatabase.Obj2TabCol(row, "f2k", dat[19]);
				clsDatabase.Obj2TabCol(row, "f2_5k", dat[20]);
				clsDatabase.Obj2TabCol(row, "f3_15k", dat[21]);
				clsDatabase.Obj2TabCol(row, "f4k", dat[22]);
				clsDatabase.Obj2TabCol(row, "f5k", dat[23]);
				clsDatabase.Obj2TabCol(row, "f6_3k", dat[24]);
				clsDatabase.Obj2TabCol(row, "f8k", dat[25]);
				clsDatabase.Obj2TabCol(row, "f10k", dat[26]);
				return true;
			}
			catch(System.Exception e)
			{
				lock (clsInMod.SignalLock)
				{
					CU.SetError(Errors, e, "Feil ved oppdatering av " + tn.ToLower() + " # " + idx.ToString() + " [" + ID + "] i tabell", tn);
				}
				return false;
			}
		}

		// ignorerer støyvolumkoblingen, siden den settes via støyvolumet igjen
		public bool UpdateFromTable(int idx, Dictionary<string, DataTable> tables, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde, int DBverM, int DBverS, ConcurrentQueue<typError> Errors)
		{
			string tn = "spekter";
			string ID = "";
			try
			{
				if (!tables.ContainsKey(tn))
					return true;
				DataTable table = tables[tn];
				// Starts from the empty spectrum, so any band the reads leave untouched stays at
				// -999.
				double[] dat = HentTomtSpekter();
				Dictionary<string, Dictionary<string, List<int>>> idl = tabidcs[tn];
				ID = CU.Bytes2Hash(this.Guid_);
				DataRow row;
				// A spectrum with no row in the index is an error. The throw is caught below and
				// reported, and the method returns false.
				if (idl["id"].ContainsKey(ID) == true)
				{
					int ridx = idl["id"][ID][0];
					row = table.Rows[ridx];
				}
				else
					throw new System.Exception("Finner ikke data for " + tn + " med id " + ID);
				// The description is read straight into the field and trimmed, without a change
				// notification; spektertype is not read from the row.
				clsDatabase.TabCol2Str(row, "beskrivelse", ref Beskrivelse); Beskrivelse = Beskrivelse.Trim();
				clsDatabase.TabCol2Dbl(row, "f25", ref dat[0]);
				clsDatabase.TabCol2Dbl(row, "f31_5", ref dat[1]);
				clsDatabase.TabCol2Dbl(row, "f40", ref dat[2]);
				clsDatabase.TabCol2Dbl(row, "f50", ref dat[3]);
				clsDatabase.TabCol2Dbl(row, "f63", ref dat[4]);
				clsDatabase.TabCol2Dbl(row, "f80", ref dat[5]);
				clsDatabase.TabCol2Dbl(row, "f100", ref dat[6]);
				clsDatabase.TabCol2Dbl(row, "f125", ref dat[7]);
				clsDatabase.TabCol2Dbl(row, "f160", ref dat[8]);
				clsDatabase.TabCol2Dbl(row, "f200", ref dat[9]);
				clsDatabase.TabCol2Dbl(row, "f250", ref dat[10]);
				clsDatabase.TabCol2Dbl(row, "f315", ref dat[11]);
				clsDatabase.TabCol2Dbl(row, "f400", ref dat[12]);
				clsDatabase.TabCol2Dbl(row, "f500", ref dat[13]);
				clsDatabase.TabCol2Dbl(row, "f630", ref dat[14]);
				clsDatabase.TabCol2Dbl(row, "f800", ref dat[15]);
				clsDatabase.TabCol2Dbl(row, "f1k", ref dat[16]);
				clsDatabase.TabCol2Dbl(row, "f1_25k", ref dat[17]);
				clsDatabase.TabCol2Dbl(row, "f1_6k", ref dat[18]);
				clsDatabase.TabCol2Dbl(row, "f2k", ref dat[19]);
				clsDatabase.TabCol2Dbl(row, "f2_5k", ref dat[20]);
				clsDatabase.TabCol2Dbl(row, "f3_15k", ref dat[21]);
				clsDatabase.TabCol2Dbl(row, "f4k", ref dat[22]);
				clsDatabase.TabCol2Dbl(row, "f5k", ref dat[23]);
				clsDatabase.TabCol2Dbl(row, "f6_3k", ref dat[24]);
				clsDatabase.TabCol2Dbl(row, "f8k", ref dat[25]);
				clsDatabase.TabCol2Dbl(row, "f10k", ref dat[26]);
				// Goes through setSpekterverdier, so values read from the database get the same
				// clamping and notification as any other write.
				setSpekterverdier(dat, true);
				return true;
			}
			catch (System.Exception e)
			{
				lock (clsInMod.SignalLock)
				{
					CU.SetError(Errors, e, "Feil ved oppdatering av " + tn.ToLower() + " med id " + ID, tn);
				}
				return false;
			}
		}

	}

}
