/*
 * Holds a process-wide static list of entries, each with a display text, an integer value, a
 * decimal count and a tag, and looks them up by value, tag or description. AddCSystem appends to
 * the list and records in a dictionary the list index of the first entry added for each value.
 * GetDescription and GetCSystemTag use that index, while the other lookups scan the list. Clear
 * empties both structures together so they stay in step.
 */
#region ================== using =======================
using System;
using System.Collections.Generic;
#endregion

namespace CommonUtils
{
	public class clsCSys {
		#region ================ Dynamic Variables ================
		public string disp { get; private set; }
		public int val { get; private set; }
		public int dec { get; private set; }
		public string tag { get; private set; }
		#endregion
		#region ================= Constructor/Destructor ================
		public clsCSys(string DISP,int VAL,int DEC,string TAG){
			this.disp = DISP;
			this.val = VAL;
			this.dec = DEC;
			this.tag = TAG;
		}
		#endregion
		#region ================== Private variables ==================
		static readonly List<clsCSys> liste = new List<clsCSys>();
		static readonly Dictionary<int,int> listidx = new Dictionary<int,int>();
		#endregion
		#region ================ Static functions ================
		public static void Clear(){
			clsCSys.liste.Clear();
			clsCSys.listidx.Clear();
		}
		/// <summary>
		/// Returns the live list, so adding to it directly bypasses listidx.
		/// </summary>
		public static List<clsCSys> GetCSystems(){ return clsCSys.liste; }
		public static void AddCSystem(clsCSys csys) {
			// A duplicate value is still appended, but index lookups keep pointing at the first
			// entry with that value.
			if (!clsCSys.listidx.ContainsKey(csys.val)) clsCSys.listidx.Add(csys.val,clsCSys.liste.Count);
			clsCSys.liste.Add(csys); return;
		}
		public static int GetCSystemDecimals(int VAL) {
			foreach (clsCSys csys in clsCSys.liste) {
				if (csys.val == VAL) return csys.dec;
			}
			// A value that is not registered gets 15 decimals.
			return 15;		// default return
		}
		public static string GetDescription(int VAL) {
			if (!clsCSys.listidx.ContainsKey(VAL)) return null;
			return clsCSys.liste[clsCSys.listidx[VAL]].disp;
		}
		public static string GetCSystemTag(int VAL) {
			if (!clsCSys.listidx.ContainsKey(VAL)) return null;
			return clsCSys.liste[clsCSys.listidx[VAL]].tag;
		}
		public static int GetCSystemFromTag(string Tag) {
			// The search tag is trimmed and upper-cased, but entry tags are only upper-cased, so
			// an entry tag with surrounding spaces never matches; a null Tag throws.
			Tag = Tag.Trim().ToUpper();
			foreach (clsCSys csys in clsCSys.liste) {
				if (csys.tag.ToUpper()==Tag) return csys.val;
			}
			return 0;
		}
		public static int GetCSystemFromDescription(string Desc) {
			// Returns 0 when no description matches, as GetCSystemFromTag does.
			if (Desc == null) return 0;
			foreach (clsCSys csys in clsCSys.liste) {
				// Exact, case-sensitive match on the display text; the first match wins.
				if (csys.disp == Desc) return csys.val;
			}
			return 0;
		}
		#endregion
	}
}
