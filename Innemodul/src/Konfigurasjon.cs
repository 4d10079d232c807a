/*
 * Holds one complete configuration: the situations, the noise sources, the lists of permitted
 * noise units and measures, and the chosen database width. Save flattens everything into one
 * versioned byte array by asking each child object for its own bytes. Load reads the same layout
 * back and picks the layout variant from the stored version pair. Load also rebuilds the source
 * shortcut list after the sources are read. The Finn methods look up situations and sources by
 * name or by id.
 */
using System;
using System.Collections.Generic;

using CommonUtils;

namespace Innemodul
{
	/// <summary>
	/// Samlet konfigurasjon
	/// </summary>
	public class Konfigurasjon
	{
		// Versjon 1.1: Utvidet med LovligeTiltak
		// Versjon 1.0: Opprettet fra miljokonfig 1.0 => 1.2
		private const int VERSIONMAIN = 1;
		/// <summary>
		/// Save writes this pair as the first two integers, and Load reads it back to decide
		/// whether the stream holds one or two permitted-parameter lists.
		/// </summary>
		private const int VERSIONSUB = 1;
		public SBindingList<Situasjon> situasjoner { get { return this.Situasjoner; } }
		public SBindingList<Kilde> kilder { get { return this.Kilder; } }
		public Parametertypeliste lovligeEnheterStøy { get { return this.LovligeEnheterStøy; } }
		public Parametertypeliste lovligeTiltak { get { return this.LovligeTiltak; } }
		public enDatabredde databredde { get { return this.Databredde; } set { this.Databredde = value; } }
		/// <summary>
		/// Filled by LagKildeSnarveier with one entry per source, in source order. Entries are
		/// appended and never cleared here.
		/// </summary>
		public List<string> _kildesnarveier = new List<string>();
		
		private SBindingList<Situasjon> Situasjoner = new SBindingList<Situasjon>();
		private SBindingList<Kilde> Kilder = new SBindingList<Kilde>();
		/// <summary>
		/// The field initializers set the list ids and names. Load replaces LovligeEnheterStøy in
		/// every case, but replaces LovligeTiltak only for data stored as version 1.1 or later.
		/// </summary>
		private Parametertypeliste LovligeEnheterStøy = new Parametertypeliste(100) { navn = "Støyenheter", beskrivelse = "Lovlige støyenheter" };
		private Parametertypeliste LovligeTiltak = new Parametertypeliste(110) { navn = "Tiltak", beskrivelse = "Lovlige tiltak, utendørs og innendørs" };
		private enDatabredde Databredde = enDatabredde.Full;
		
		public byte[] Save()
		{
			List<byte[]> bSituasjoner = new List<byte[]>();
			List<byte[]> bKilder = new List<byte[]>();
			byte[] bLovligeEnheterStøy = this.LovligeEnheterStøy.Save();
			byte[] bLovligeTiltak = this.LovligeTiltak.Save();
			// The buffer size is worked out before anything is written and must match the sizes
			// the CU.PutBytes calls below consume. Any field added to or removed from the layout
			// needs the same change here.
			int len = 12 + (4 + bLovligeEnheterStøy.Length) + (4 + bLovligeTiltak.Length) + 4;
			int n = 0;

			// Kalkuler totallengde
			len += 4;
			for (int i = 0; i < this.Situasjoner.Count; i++)
			{
				byte[] bSit = Situasjoner[i].Save();
				bSituasjoner.Add(bSit);
				len += 4 + bSit.Length;
			}
			len += 4;
			for (int i = 0; i < this.Kilder.Count; i++)
			{
				byte[] bKld = this.Kilder[i].Save();
				bKilder.Add(bKld);
				len += 4 + bKld.Length;
			}
			byte[] b = new byte[len];
			
			// Lag byte[]
			CU.PutBytesInt(b, ref n, VERSIONMAIN);
			CU.PutBytesInt(b, ref n, VERSIONSUB);
			
			CU.PutBytesLstBytes(b, ref n, bSituasjoner);
			CU.PutBytesLstBytes(b, ref n, bKilder);

            // Both permitted-parameter lists go into one list block, units first and measures
            // second. Load reads them back by those positions.
            CU.PutBytesLstBytes(b, ref n, new List<byte[]> { bLovligeEnheterStøy, bLovligeTiltak });
			CU.PutBytesInt(b, ref n, (int)this.Databredde);
			return b;
		}
		
		public static Konfigurasjon Load(byte[] bytes)
		{
			Konfigurasjon konf;
			int n = 0;
            int a;
            int fil = CU.GetBytesInt(bytes, ref n); // Filversjon
			int sub = CU.GetBytesInt(bytes, ref n); // Underversjon
            konf = new Konfigurasjon();

            CU.GetBytesLstBytes(bytes, ref n, out List<byte[]> lstSituasjoner);
            a = lstSituasjoner.Count;
            for (int i = 0; i < a; i++)
            {
                konf.Situasjoner.Add(Situasjon.Load(lstSituasjoner[i]));
            }

            CU.GetBytesLstBytes(bytes, ref n, out List<byte[]> lstKilder);
            a = lstKilder.Count;
            for (int i = 0; i < a; i++)
            {
                konf.Kilder.Add(Kilde.Load(lstKilder[i]));
            }
            konf.LagKildeSnarveier();

			// Worked example: data stored as 1.0 gives fil = 1 and sub = 0, so the else branch
			// runs and reads a one-element list. LovligeTiltak then keeps its default from the
			// field initializer. Data stored as 1.1 takes this branch and reads both lists.
			if (fil > 1 || sub > 0)
			{
				CU.GetBytesLstBytes(bytes, ref n, out List<byte[]> lstLovlige);
				a = lstLovlige.Count; // Skal være 2
				konf.LovligeEnheterStøy = Parametertypeliste.Load(lstLovlige[0]);
				konf.LovligeTiltak = Parametertypeliste.Load(lstLovlige[1]);
				konf.Databredde = (enDatabredde)Enum.ToObject(typeof(enDatabredde), CU.GetBytesInt(bytes, ref n));
			}
			else
			{
				CU.GetBytesLstBytes(bytes, ref n, out List<byte[]> lstLovligeEnheterStøy);
				a = lstLovligeEnheterStøy.Count; // Skal være 1
				konf.LovligeEnheterStøy = Parametertypeliste.Load(lstLovligeEnheterStøy[0]);
				konf.Databredde = (enDatabredde)Enum.ToObject(typeof(enDatabredde), CU.GetBytesInt(bytes, ref n));
			}

            return konf;
        }
		
		/// <summary>
		/// Henter kilde etter navn.
		/// Gir null hvis ikke finnes.
		/// </summary>
		/// <param name="navn"></param>
		/// <returns></returns>
		public Kilde FinnKilde(string navn)
		{
			// Matching ignores case and surrounding spaces on both sides, and the first match in
			// list order is returned. A null navn throws on Trim.
			navn = navn.Trim().ToUpper();
			foreach (Kilde kld in this.Kilder)
			{
				if (kld.navn.Trim().ToUpper() == navn){ return kld; }
			}
			return null;
		}
		
		/// <summary>
		/// Henter kilde etter Kildeid.
		/// Gir null hvis ikke i lista
		/// </summary>
		/// <param name="IDnr"></param>
		/// <returns></returns>
		public Kilde FinnKilde(int IDnr)
		{
			foreach(Kilde kld in Kilder)
			{
				if (kld.id==IDnr){ return kld; }
			}
			return null;
		}
		
		public void LagKildeSnarveier()
		{
			// A source only gets a shortcut letter when its snarvei is empty and its name matches
			// one of these exact, case-sensitive names. Any other source keeps its empty shortcut,
			// and that empty value is still added to _kildesnarveier.
			foreach(Kilde kld in this.kilder)
			{
				if (kld.snarvei.Length == 0)
				{
					switch (kld.navn)
					{
						case "Veg": kld.snarvei = "V"; break;
						case "Jernbane": kld.snarvei = "J"; break;
						case "Fly": kld.snarvei = "F"; break;
						case "Industri": kld.snarvei = "I"; break;
						case "Havn/Terminal": kld.snarvei = "H"; break;
						case "Skytebane": kld.snarvei = "S"; break;
                        case "Motorsport": kld.snarvei = "M"; break;
                        case "Vindturbin": kld.snarvei = "T"; break;
                        case "Anlegg": kld.snarvei = "A"; break;
						case "Annet": kld.snarvei = "X"; break;
						default: break;
					}
				}
				this._kildesnarveier.Add(kld.snarvei);
			}
		}

		/// <summary>
		/// Henter Situasjon etter navn.
		/// Gir null hvis ikke finnes.
		/// </summary>
		/// <param name="navn"></param>
		/// <returns></returns>
		public Situasjon FinnSituasjon(string navn)
		{
			navn = navn.Trim().ToUpper();
			foreach(Situasjon sit in this.Situasjoner)
			{
				if (sit.navn.Trim().ToUpper() == navn){ return sit; }
			}
			return null;
		}
		
		/// <summary>
		/// Henter situasjon etter SituasjonID.
		/// Gir null hvis ikke i lista
		/// </summary>
		/// <param name="IDnr"></param>
		/// <returns></returns>
		public Situasjon FinnSituasjon(int IDnr)
		{
			foreach(Situasjon sit in Situasjoner)
			{
				if (sit.id == IDnr){ return sit; }
			}
			return null;
		}

		/// <summary>
		/// Henter neste stigende SituasjonID
		/// </summary>
		/// <returns></returns>
		public int FinnNesteSituasjonID()
		{
			// Returns the highest existing id plus one. An empty list gives 0, and ids {0, 3, 1}
			// give 4. Ids below -1 never raise the result.
			int nesteID = -1;
			foreach(Situasjon sit in this.Situasjoner)
			{
				if (sit.id > nesteID)
				{
					nesteID = sit.id;
				}
			}
			return nesteID+1;
		}
}
}
