/*
 * Describes one parameter type by an id, a unit, a description and a name. Property setters
 * announce changes through PropertyChanged. Save and Load convert the type to and from bytes in a
 * fixed order. Clone makes a copy without subscribers, and Merge copies fields from another
 * instance when that instance has an id and a name.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data.Sql;
using System.Data.OleDb;
using System.Data.SqlClient;

using CommonUtils;
using GeoUtils;

namespace Innemodul
{
	public class Parametertype : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		#region "Konstanter"
		// Versjon 1.0: Opprettet fra parameterverdi 2.4
		private const int VERSIONMAIN = 1;
		private const int VERSIONSUB = 0;
		
		#endregion "Konstanter"
		
		#region "Private"
		/// <summary>
		/// -1 marks a type without an id. Merge never copies from a source whose id is -1.
		/// </summary>
		private int ID = -1;
		private string Måleenhet = "";
		private string Parameterbeskrivelse = "";
		private string Parameternavn = "";
		#endregion "Private"
		
		public Parametertype(int IDnr)
		{
			// Kopier verdier
			this.ID = IDnr;
		}

		#region "Public"
		public int id
		{
			get { return this.ID; }
			set
			{
				if (value != this.ID)
				{
					this.ID = value;
					this.NotifyPropertyChanged("id");
				}
			}
		}

		public string måleenhet
		{
			get { return this.Måleenhet; }
			set
			{
				if (this.Måleenhet != value)
				{
					// Null is stored as an empty string, so the getters never return null. Setting
					// null while the value is already empty still raises a notification, because
					// the check compares against null.
					if (value == null)
					{
						this.Måleenhet = "";
					}
					else
					{
						this.Måleenhet = value;
					}
					this.NotifyPropertyChanged("måleenhet");
				}
			}
		}

		public string parameterbeskrivelse
		{
			get { return this.Parameterbeskrivelse; }
			set
			{
				if (this.Parameterbeskrivelse != value)
				{
					if (value == null)
					{
						this.Parameterbeskrivelse = "";
					}
					else
					{
						this.Parameterbeskrivelse = value;
					}
					this.NotifyPropertyChanged("parameterbeskrivelse");
				}
			}
		}

		public string parameternavn
		{
			get { return this.Parameternavn; }
			set
			{
				if (this.Parameternavn != value)
				{
					if (value == null)
					{
						this.Parameternavn = "";
					}
					else
					{
						this.Parameternavn = value;
					}
					this.NotifyPropertyChanged("parameternavn");
				}
			}
		}
		
		public void ClearNotify()
		{
			this.PropertyChanged = null;
		}

		private void NotifyPropertyChanged(string name)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this,new PropertyChangedEventArgs(name));
			}
		}

		#region "Load og save"
		public byte[] Save()
		{
			// The size is worked out before writing and has to match what PutBytesInt and
			// PutBytesString consume for the three integers and three strings.
			int len = 12 + (4 + Måleenhet.Length) + (4 + Parameterbeskrivelse.Length) + (4 + Parameternavn.Length);
			int n = 0;
			byte[] b = new byte[len];
			
			CU.PutBytesInt(b, ref n, VERSIONMAIN);
			CU.PutBytesInt(b, ref n, VERSIONSUB);
			CU.PutBytesInt(b, ref n, this.ID);
			CU.PutBytesString(b, ref n, this.Måleenhet);
			CU.PutBytesString(b, ref n, this.Parameterbeskrivelse);
			CU.PutBytesString(b, ref n, this.Parameternavn);
			return b;
		}

		public static Parametertype Load(byte[] bytes)
		{
			int n = 0;
			CU.GetBytesInt(bytes, ref n); // MainVersion
			// Both version integers are only read to move the offset forward.
			CU.GetBytesInt(bytes, ref n); // SubVersion

			// Opprett parametertype
			Parametertype par = new Parametertype(CU.GetBytesInt(bytes, ref n))
			{
				Måleenhet = CU.GetBytesString(bytes, ref n),
				Parameterbeskrivelse = CU.GetBytesString(bytes, ref n),
				Parameternavn = CU.GetBytesString(bytes, ref n)
			};
			return par;
		}
		#endregion "Load og save"

		/// <summary>
		/// Kopierer alle egenskaper. Beholder ID
		/// </summary>
		/// <returns></returns>
		public Parametertype Clone()
		{
			// MemberwiseClone copies the id and the three strings. Clearing PropertyChanged keeps
			// the copy from notifying the original's subscribers.
			Parametertype pt = (Parametertype)this.MemberwiseClone();
			pt.PropertyChanged = null;
			return pt;
		}
		
		public void Merge(Parametertype other, enFletting fletting, enDatabredde bredde)
		{
			switch (fletting)
			{
				case enFletting.Oppdater:
					// Copying only happens when the other type has a real id and a name that is
					// not blank. For example, id -1 or the name "  " leaves this object as it is.
					// Fields are set directly, so no notifications are raised.
					if (other.ID != -1)
					{
						if (other.Parameternavn.Trim().Length > 0)
						{
							this.ID = other.ID;
							this.Måleenhet = other.Måleenhet;
							this.Parameterbeskrivelse = other.Parameterbeskrivelse;
							this.Parameternavn = other.Parameternavn;
						}
					}
					break;
				default:
					throw new Exception("Flettemetode '" + clsInMod.enFletting2Str(fletting) + "' er ikke implementert");
			}
		}
		#endregion "Public"
	}
}
