/*
 * Holds one parameter value for a source selection: a GUID, a value, and the Parametertype that
 * describes it. Numeric inputs are stored as double, so the value is kept as a double, a string, a
 * byte array, or an object of some other type. Changes to the value or to the attached type are
 * reported through PropertyChanged; changes on the type are forwarded under the name "type". Save
 * and Load handle the binary form, while GetFields, GetTable, UpdateDBTable and GetAllIDs read and
 * write the kildeutvalgparameter table. The table is only used when the database width is at least
 * Medium.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data;
using System.Data.Sql;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Text;

using CommonUtils;

namespace Innemodul
{
	public class Kildeutvalgparameter : INotifyPropertyChanged, IHarGUID
	{
		public event PropertyChangedEventHandler PropertyChanged;
		// Versjon 1.0: Opprettet fra parameterverdi 2.4
		private const int VERSIONMAIN = 1;
		private const int VERSIONSUB = 0;
		byte[] Guid_;
		/// <summary>
		/// The first constructor keeps this placeholder type with id -1. The second constructor
		/// replaces it with the type it is given.
		/// </summary>
		Parametertype Type_ = new Parametertype(-1);
		System.Type VerdiType;
		object Verdi;
		public Kildeutvalgparameter(byte[] GUID, object vrd)
		{
			if (GUID == null) { throw new ArgumentNullException("GUID","GUID kan ikke være tom"); }
			if (vrd == null) { throw new ArgumentNullException("vrd","Verdi kan ikke være tom"); }
			this.Guid_ = GUID;
			this.VerdiType = vrd.GetType();
			// Every supported numeric type is converted to double, so an Int32 of 5 is stored as
			// 5.0 and VerdiType becomes Double. The other code only checks for Double, String and
			// byte[] after this point.
			if (this.VerdiType == typeof(Double) || this.VerdiType == typeof(Single) || this.VerdiType == typeof(Decimal) || this.VerdiType == typeof(Int32) || this.VerdiType == typeof(Int16) || this.VerdiType == typeof(Int64))
			{
				this.Verdi = Convert.ToDouble(vrd);
			}
			else
			{
				this.Verdi = vrd;
			}
			this.VerdiType = this.Verdi.GetType();
			// Subscribing here forwards every property change on the type as a "type" change on
			// this object.
			this.Type_.PropertyChanged += this.Type__PropertyChanged;
		}
		public Kildeutvalgparameter(byte[] GUID, object vrd, Parametertype typ)
		{
			if (GUID == null) { throw new ArgumentNullException("GUID","GUID kan ikke være tom"); }
			if (vrd == null) { throw new ArgumentNullException("vrd","Verdi kan ikke være tom"); }
			if (typ == null) { throw new ArgumentNullException("typ", "Type kan ikke være tom"); }

			this.Guid_ = GUID;
			this.VerdiType = vrd.GetType();
			if (this.VerdiType == typeof(Double) || this.VerdiType == typeof(Single) || this.VerdiType == typeof(Decimal) || this.VerdiType == typeof(Int32) || this.VerdiType == typeof(Int16) || this.VerdiType == typeof(Int64))
			{
				this.Verdi = Convert.ToDouble(vrd);
			}
			else
			{
				this.Verdi = vrd;
			}
			this.VerdiType = this.Verdi.GetType();
			this.Type_ = typ;
			this.Type_.PropertyChanged += this.Type__PropertyChanged;
		}
		#region "Public"
		
		public byte[] guid
		{
			get { return this.Guid_; }
		}

		public void ResetGuid()
		{
			this.Guid_ = Guid.NewGuid().ToByteArray();
		}
		
		public System.Type verdiType
		{
			get { return this.VerdiType; }
		}

		public object verdi
		{
			set
			{
				if (value == null) { throw new ArgumentNullException("verdi", "Verdi kan ikke være tom"); }

				bool NotifyChange = false;
				System.Type verdiTypeNew = value.GetType();
				// A stored double accepts any supported numeric input. That input is converted to
				// double, and the change is only stored and announced when the number differs. A
				// value of a different kind, such as a string set onto a double, is ignored
				// without an error. Values of types other than double, string or byte[] never
				// change through this setter.
				if (this.VerdiType == typeof(Double))
				{
					if (verdiTypeNew == typeof(Double) || verdiTypeNew == typeof(Single) || verdiTypeNew == typeof(Decimal) || verdiTypeNew == typeof(Int32) || verdiTypeNew == typeof(Int16) || verdiTypeNew == typeof(Int64))
					{
						if ((double)this.Verdi != Convert.ToDouble(value))
						{
							this.Verdi = Convert.ToDouble(value);
							this.VerdiType = this.Verdi.GetType();
							this.NotifyPropertyChanged("verdi");
						}
					}
				}
				else if (this.VerdiType == typeof(String))
				{
					if (verdiTypeNew == typeof(String))
					{
						// A string can only be replaced by another string, and only a different
						// text causes a change and a notification.
						if ((string)this.Verdi != (string)value) { NotifyChange = true; }
					}
				}
				else if (this.VerdiType == typeof(Byte[]))
				{
					if (verdiTypeNew == typeof(Byte[]))
					{
						// Byte arrays are compared by content, so assigning an equal copy changes
						// nothing and raises no event.
						if (!CU.ByteArraysEqual((byte[])this.Verdi, (byte[])value)) { NotifyChange = true; }
					}
				}

				if (NotifyChange)
				{
					this.Verdi = value;
					this.VerdiType = this.Verdi.GetType();
					this.NotifyPropertyChanged("verdi");
				}
			}
			get { return this.Verdi; }
		}

		public Parametertype type
		{
			get { return this.Type_; }
			set
			{
				// The check compares references. The null check only runs when the new value
				// differs, so assigning null while a type is set throws.
				if (this.Type_!=value)
				{
					if (value == null) { throw new ArgumentNullException("type", "Type kan ikke være tom"); }
					// This removes every existing subscriber of the incoming type before this
					// object subscribes. Any other owner listening to that same instance stops
					// getting notices.
					value.ClearNotify();

					this.Type_.PropertyChanged -= this.Type__PropertyChanged;
					this.Type_ = value;
					this.Type_.PropertyChanged += this.Type__PropertyChanged;
					this.NotifyPropertyChanged("type");
				}
			}
		}

		private void Type__PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			this.NotifyPropertyChanged("type");
		}
		
		public void ClearNotify()
		{
			// Drops every subscriber of this object. Subscriptions this object holds on its type
			// stay in place.
			this.PropertyChanged = null;
		}

		private void NotifyPropertyChanged(string name)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}
		
		/// <summary>
		/// Lagre parameter til byte[]
		/// </summary>
		/// <returns></returns>
		public byte[] Save()
		{
			byte[] bValue = CU.ObjSave(this.Verdi);
			byte[] bType = this.Type_.Save();
			// The size is computed before writing and must match what the PutBytes calls below
			// consume. It allows room for the GUID and the two-item list of value bytes and type
			// bytes.
			int len = 24 + (4 + 4 + bValue.Length) + (4 + bType.Length);
			int n = 0;
			byte[] b = new byte[len];
			
			CU.PutBytesInt(b, ref n, VERSIONMAIN);
			CU.PutBytesInt(b, ref n, VERSIONSUB);
			CU.PutBytesHash(b, ref n, this.Guid_);
            // The value goes first and the type second. Load depends on this order through lst[0]
            // and lst[1].
            CU.PutBytesLstBytes(b, ref n, new List<byte[]> { bValue, bType });
			
			return b;
		}
		
		/// <summary>
		/// Hent parameter fra byte[]
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="NewGUID"></param>
		/// <returns></returns>
		public static Kildeutvalgparameter Load(byte[] bytes, bool NewGUID)
		{
			int n = 0;
			// The version integers are read only to move the offset forward. Their values are not
			// checked.
			CU.GetBytesInt(bytes, ref n); // MainVersion
			CU.GetBytesInt(bytes, ref n); // SubVersion
			byte[] GUID = CU.GetBytesHash(bytes, ref n);
			// With NewGUID the stored GUID is still read, so the offset stays correct, and is then
			// replaced by a fresh one.
			if (NewGUID) { GUID = Guid.NewGuid().ToByteArray(); }
            CU.GetBytesLstBytes(bytes, ref n, out List<byte[]> lst);
			Parametertype type = Parametertype.Load(lst[1]);
			return new Kildeutvalgparameter(GUID, CU.ObjLoad(lst[0]), type);
		}
		
		/// <summary>
		/// Kopierer alle egenskaper. Gir alle kopierte objekter ny ID
		/// </summary>
		/// <returns></returns>
		public Kildeutvalgparameter CopyNew()
		{
			object vrdNy;
			// Numbers and strings are passed on as they are, while a byte array is copied into a
			// new array so the copy never shares it. Any other value type throws. The type is
			// cloned, and the copy gets a new GUID.
			if (this.VerdiType == typeof(Double) || this.VerdiType == typeof(Single) || this.VerdiType == typeof(Decimal) || this.VerdiType == typeof(Int32) || this.VerdiType == typeof(Int16) || this.VerdiType == typeof(Int64) || this.VerdiType== typeof(String))
			{
				vrdNy = this.Verdi;
			}
			else if (this.VerdiType==typeof(byte[]))
			{
				vrdNy = new byte[((byte[])this.Verdi).Length];
				((byte[])this.Verdi).CopyTo((byte[])vrdNy,0);
			}
			else
			{
				throw new Exception("Parameterverdi har ikke-støttet type");
			}
			return new Kildeutvalgparameter(Guid.NewGuid().ToByteArray(), vrdNy, this.Type_.Clone());
		}

		/// <summary>
		/// Kopierer alle egenskaper. Beholder ID
		/// </summary>
		/// <returns></returns>
		public Kildeutvalgparameter Clone()
		{
			object vrdNy;
			if (this.VerdiType == typeof(Double) || this.VerdiType == typeof(Single) || this.VerdiType == typeof(Decimal) || this.VerdiType == typeof(Int32) || this.VerdiType == typeof(Int16) || this.VerdiType == typeof(Int64) || this.VerdiType == typeof(String))
			{
				vrdNy = this.Verdi;
			}
			else if (this.VerdiType == typeof(byte[]))
			{
				vrdNy = new byte[((byte[])this.Verdi).Length];
				((byte[])this.Verdi).CopyTo((byte[])vrdNy,0);
			}
			else
			{
				throw new Exception("Parameterverdi har ikke-støttet type");
			}
			// Same copying rules as CopyNew, but the GUID array reference is kept, so both objects
			// share the same id.
			return new Kildeutvalgparameter(this.Guid_, vrdNy, this.Type_.Clone());
		}
		
		/// <summary>
		/// Fletter alle egenskaper til databasen og dette objektet.
		/// ID utnyttes til oppslag
		/// </summary>
		/// <param name="other"></param>
		/// <param name="fletting"></param>
		/// <param name="bredde"></param>
		public void Merge(Kildeutvalgparameter other, enFletting fletting, enDatabredde bredde)
		{
			switch (fletting)
			{
				case enFletting.Oppdater:
					// Only Oppdater is supported. The other object's value is taken by reference,
					// so a byte array becomes shared. Its type is merged field by field. No
					// PropertyChanged event is raised for these changes.
					this.Verdi = other.Verdi;
					this.VerdiType = other.VerdiType;
					this.Type_.Merge(other.Type_, fletting, bredde);
					break;
				default:
					throw new Exception("Flettemetode '" + clsInMod.enFletting2Str(fletting) + "' er ikke implementert");
			}
		}

		/// <summary>
		/// Lag liste over DB-felt
		/// </summary>
		/// <param name="bredde">brukt DB-bredde</param>
		/// <param name="felt">liste over felt</param>
		/// <param name="typ">feltenes type</param>
		/// <param name="len">feltenes max lengde</param>
		public static void GetFields(enDatabredde bredde, out List<string> felt, out List<OleDbType> typ, out List<int> len)
		{
			felt = new List<string>();
			typ = new List<OleDbType>();
			len = new List<int>();
			// Below Medium width the table is not used, so all three lists are returned empty.
			if (bredde < enDatabredde.Medium)
			{
				return;
			}
			
			// GUID columns are 16-byte binaries, which matches the size of Guid.ToByteArray.
			felt.Add("id"); typ.Add(OleDbType.Binary); len.Add(16);
			felt.Add("justeringsparameter"); typ.Add(OleDbType.Binary); len.Add(16);
			felt.Add("beregningsparameter"); typ.Add(OleDbType.Binary); len.Add(16);
			felt.Add("parametertype"); typ.Add(OleDbType.Integer); len.Add(0);
			// Only one of ivalue, svalue and bvalue holds the value, picked by its type in
			// UpdateDBTable. A length of 0 marks columns where no maximum length is given.
			felt.Add("ivalue"); typ.Add(OleDbType.Double); len.Add(0);
			felt.Add("svalue"); typ.Add(OleDbType.VarChar); len.Add(255);
			felt.Add("bvalue"); typ.Add(OleDbType.LongVarBinary); len.Add(0);
		}

		/// <summary>
		/// Sjekk og evt. legg til GUID i liste over alle GUIDs
		/// </summary>
		/// <param name="IDlst"></param>
		public void GetAllIDs(Dictionary<string, Dictionary<string, bool>> IDlst)
		{
			string tab = "kildeutvalgparameter";
			if (!IDlst.ContainsKey(tab)) { IDlst.Add(tab, new Dictionary<string, bool>()); }
			// Dictionary.Add throws if the same GUID is already listed for this table, so a
			// duplicate id surfaces as an exception.
			IDlst[tab].Add(CU.Bytes2Hash(this.Guid_), true);
		}

		/// <summary>
		/// Les inn tabell og fyll derelatert data
		/// </summary>
		/// <param name="dbconn">aktiv databasetilkobling</param>
		/// <param name="bredde">brukt databasebredde</param>
		/// <param name="filter">evt. filter som skal benyttes eller tom hvis ikke</param>
		/// <param name="tables">data tabeller som allerede er lest</param>
		/// <param name="tabflds">DB-felt for data tabeller som allerede er lest</param>
		/// <param name="tabidcs">indeks for data tabeller som allerede er lest</param>
		/// <param name="ds">dataset som er utgangspunkt for alle tabellene</param>
		/// <param name="adapt">dataadapter som ble benyttet for å fylle aktuelt dataset</param>
		/// <param name="Errors">eventuelle feilmeldinger</param>
		/// <returns>False hvis ingen tilkobling til databasen/feil</returns>
		public static bool GetTable(clsDataIO dbconn, enDatabredde bredde, string filter, bool BrukByggedit, string byggedit, Dictionary<string, DataTable> tables, Dictionary<string, dlgGetDBFields> tabflds, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, DataSet ds, IDbDataAdapter adapt, ConcurrentQueue<typError> Errors)
		{
			// Below Medium width nothing is read, and true is returned so the caller goes on.
			if (bredde < enDatabredde.Medium)
			{
				return true;
			}
			StringBuilder SQLStr = new StringBuilder(1000);
			string tabnam = "kildeutvalgparameter";
			try
			{
				List<string> felt;
				List<OleDbType> typ;
				List<int> len;
				GetFields(bredde, out felt, out typ, out len);

				SQLStr.Append("SELECT " + tabnam + ".*");
				// The SELECT part is kept so the second query can reuse it.
				string sqlpart1 = SQLStr.ToString();
				SQLStr.Append(" FROM Kildeutvalgparameter WHERE ");
				// The first query takes rows linked through a Justeringsparameter to a
				// Kildejustering whose building passes the filter or building selection.
				SQLStr.Append("EXISTS (SELECT NULL FROM Justeringsparameter WHERE Kildeutvalgparameter.justeringsparameter = Justeringsparameter.id AND EXISTS (SELECT NULL FROM Kildejustering WHERE Justeringsparameter.kildejustering = Kildejustering.id AND ");
				SQLStr.Append(clsDatabase.GetSqlEndClause("Kildejustering.bygning", filter, byggedit, !BrukByggedit));
				SQLStr.Append("))");
				if (!dbconn.GetRecordset(SQLStr.ToString(), tabnam, ds, adapt, out DataTable tab))
				{
					dbconn.GetErrors(Errors);
					return false;
				}

				SQLStr = new StringBuilder(1000);
				SQLStr.Append(sqlpart1);
				// The second query takes rows linked through a Beregningsparameter, an
				// Utesituasjon and a Fasadepunkt to a building that passes the same filter.
				SQLStr.Append(" FROM Kildeutvalgparameter WHERE EXISTS (SELECT NULL FROM Beregningsparameter WHERE Kildeutvalgparameter.beregningsparameter = Beregningsparameter.id AND EXISTS (SELECT NULL FROM Utesituasjon WHERE Beregningsparameter.utesituasjon = Utesituasjon.id AND EXISTS (SELECT NULL FROM Fasadepunkt WHERE Utesituasjon.fasadepunkt = Fasadepunkt.id AND ");
				SQLStr.Append(clsDatabase.GetSqlEndClause("Fasadepunkt.bygning", filter, byggedit, !BrukByggedit));
				SQLStr.Append(")))");
				// The second result set is added under the same table name, so both query results
				// end up in the one table read above.
				if (!dbconn.AddRecordset(SQLStr.ToString(), tabnam, ds, adapt))
				{
					dbconn.GetErrors(Errors);
					return false;
				}

				tables.Add(tabnam, tab);
				// The GetFields method is stored as the field-list delegate for this table. Index
				// lookups are built for the id column and both parent-link columns.
				tabflds.Add(tabnam, GetFields);
				Dictionary<string, Dictionary<string, List<int>>> idcs = new Dictionary<string, Dictionary<string, List<int>>>();
				tabidcs.Add(tabnam, idcs);
				clsDatabase.GetGuidIDX(tab, idcs, new List<string> { "id", "beregningsparameter", "justeringsparameter" });
				
				return true;
			}
			catch (Exception es)
			{
				// Errors are written while holding the shared SignalLock. A table name that is
				// already registered also ends up here through Dictionary.Add.
				lock (clsInMod.SignalLock)
				{
					CU.SetError(Errors, es, "Feil ved fylling av tabell '" + tabnam + "'", tabnam);
				}
				return false;
			}
		}
		
		/// <summary>
		/// Oppdater aktuell tabell med dette objektets data
		/// </summary>
		/// <param name="par">tilhørende beregningsparameter</param>
		/// <param name="kld">relatert kilde</param>
		/// <param name="idx">aktuell rad i tabell '<paramref name="tabnam"/>'</param>
		/// <param name="tables">data tabeller som allerede er lest</param>
		/// <param name="tabidcs">indeks til data tabeller som allerede er lest</param>
		/// <param name="bredde">Databasebredde som benyttes</param>
		/// <param name="Errors">eventuelle feilmeldinger</param>
		/// <returns></returns>
		public bool UpdateDBTable(Beregningsparameter par, Kilde kld, int idx, Dictionary<string, DataTable> tables, Dictionary<string, Dictionary<string, Dictionary<string, List<int>>>> tabidcs, enDatabredde bredde, ConcurrentQueue<typError> Errors)
		{
			string tabnam = "kildeutvalgparameter";
			string ID = "";

			try
			{
				if (!tables.ContainsKey(tabnam))
				{
					// If the table was never loaded, for example because the width is below
					// Medium, there is nothing to update and the call still counts as a success.
					return true;
				}
				DataTable tab = tables[tabnam];
				Dictionary<string, Dictionary<string, List<int>>> tabidx = tabidcs[tabnam];
				ID = CU.Bytes2Hash(this.Guid_);
				DataRow row;
				// An existing row is found through the id index. A new row is given the index
				// position tab.Rows.Count, which is the position it gets when it is added next.
				if (tabidx["id"].ContainsKey(ID))
				{
					row = tab.Rows[tabidx["id"][ID][0]];
				}
				else
				{
					tabidx["id"].Add(ID, new List<int> { tab.Rows.Count });
					row = tab.NewRow(); tab.Rows.Add(row);
					clsDatabase.Obj2TabCol(row, "id", this.Guid_);
				}

				// Rows written here always belong to a Beregningsparameter, so the
				// Justeringsparameter link is always cleared.
				clsDatabase.Obj2TabCol(row, "justeringsparameter", System.DBNull.Value);
				if (par != null)
				{
					clsDatabase.Obj2TabCol(row, "beregningsparameter", par.guid);
				}
				else
				{
					clsDatabase.Obj2TabCol(row, "beregningsparameter", System.DBNull.Value);
				}

				// The stored parameter type id comes from the source's list, found by the
				// parameter name, and not from Type_.id. A name missing from that list throws, is
				// logged below, and makes the method return false.
				Parametertype type = kld.kildeutvalgsparametre.FinnParameter(this.Type_.parameternavn);
				if (type == null)
				{
					throw new Exception("Ukjent navn for parametertype");
				}
				clsDatabase.Obj2TabCol(row, "parametertype", type.id);
				// The value goes into the column that matches its type, and the other two columns
				// are set to null. Unsupported types throw and are logged in the same way.
				if (this.VerdiType == typeof(Double) || this.VerdiType == typeof(Single) || this.VerdiType == typeof(Decimal) || this.VerdiType == typeof(Int32) || this.VerdiType == typeof(Int16) || this.VerdiType == typeof(Int64))
				{
					clsDatabase.Obj2TabCol(row, "ivalue", this.Verdi);
					clsDatabase.Obj2TabCol(row, "svalue", System.DBNull.Value);
					clsDatabase.Obj2TabCol(row, "bvalue", System.DBNull.Value);
				}
				else if (this.VerdiType == typeof(String))
				{
					clsDatabase.Obj2TabCol(row, "ivalue", System.DBNull.Value);
					clsDatabase.Obj2TabCol(row, "svalue", this.Verdi);
					clsDatabase.Obj2TabCol(row, "bvalue", System.DBNull.Value);
				}
				else if (this.VerdiType == typeof(Byte[]))
				{
					clsDatabase.Obj2TabCol(row, "ivalue", System.DBNull.Value);
					clsDatabase.Obj2TabCol(row, "svalue", System.DBNull.Value);
					clsDatabase.Obj2TabCol(row, "bvalue", this.Verdi);
				}
				else
				{
					throw new Exception("Parameterverdi har ikke-støttet type");
				}

				return true;
			}
			catch (Exception es)
			{
				lock (clsInMod.SignalLock)
				{
					CU.SetError(Errors, es, "Feil ved oppdatering av " + tabnam.ToLower() + " # " + idx.ToString() + " [" + ID + "] i tabell", tabnam);
				}
				return false;
			}
		}
		#endregion "Public"
	}
}
