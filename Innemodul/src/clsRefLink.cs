using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CommonUtils;
using Støybygg_3.RoadInfoService;

namespace Innemodul
{
	/// <summary>
	/// Kobling mellom kildereferanser og kildeidenter. En kildereferanse for veg er en referanselenke,
	/// eventuelt med relativ posisjon på lenken ("41423 0,25"; uten posisjon gjelder midten, 0,5).
	/// Identen er vegreferansen der ("EV6 S2 m200"), som veginformasjonstjenesten (RoadInfoService,
	/// adressen står i programmets app.config) gir. Ukjente referanser slås opp i en egen tråd, og
	/// bygningstabellen får vite hvilke bygninger som har fått nye identer (frmByggTabell.EndretRefLink).
	/// Identene som er hentet, huskes i kildereferansekatalogen (oppsettets "Kilderef") til neste gang.
	/// </summary>
	public static class clsRefLink
	{
		/// <summary>
		/// Hvordan en ident hentes, og hva den viser
		/// </summary>
		public enum EnumRefPriority
		{
			///<summary>Bare det som alt er kjent, ellers referansen selv; tjenesten spørres ikke (rapporter)</summary>
			Intern = 0,
			///<summary>Vegreferansen i punktet (veg, strekning, meter). Er den ukjent, hentes den i bakgrunnen,
			///og bygningstabellen får beskjed om bygningen når den kommer</summary>
			medium_notice = 1,
			///<summary>Vegsegmentet med kommune (kommune, veg, strekning). Er det ukjent, hentes det i bakgrunnen uten beskjed</summary>
			Vegsegment_kommune = 2
		}

		/// <summary>
		/// Det tjenesten har gitt for en kildereferanse
		/// </summary>
		private struct typVegref { public string veg; public int strekning; public int meter; public int kommune; }

		#region Private variabler
		private static string ModName = "clsRefLink";
		///<summary>Fil i kildereferansekatalogen med kjente identer, én linje per referanse: nøkkel;veg;strekning;meter;kommune</summary>
		private const string Filnavn = "kildereferanser.txt";
		///<summary>Største antall referanser per oppslag i tjenesten</summary>
		private const int MaksPerOppslag = 1000;
		private static readonly object RefLock = new object();
		private static clsSignal RefSignal;
		private static frmByggTabell ByggTabell;
		///<summary>Kjente referanser (nøkkel fra LagNøkkel)</summary>
		private static Dictionary<string, typVegref> Kjente = new Dictionary<string, typVegref>();
		///<summary>Referanser tjenesten ikke kjenner</summary>
		private static HashSet<string> Ukjente = new HashSet<string>();
		///<summary>Referanser som venter på oppslag, med bygningene som skal ha beskjed</summary>
		private static Dictionary<string, HashSet<long>> Ventende = new Dictionary<string, HashSet<long>>();
		private static bool KjenteEndret, TjenesteNede;
		private static string Katalog = "";
		///<summary>Økes ved hver start og stopp; en arbeidstråd fra en tidligere start avslutter</summary>
		private static int Generasjon;
		private static AutoResetEvent NyJobb = new AutoResetEvent(false);
		#endregion

		#region Start og stopp
		/// <summary>
		/// Starter (eller starter på nytt) koblingen mot veginformasjonstjenesten: leser kjente identer fra
		/// kildereferansekatalogen og starter oppslagstråden. Null for signal eller tabell beholder den forrige.
		/// </summary>
		/// <param name="signal">Signalklassen (feilkøen og oppsettet)</param>
		/// <param name="tabell">Bygningstabellen som får beskjed om bygninger med nye identer</param>
		public static void Initiate(clsSignal signal, frmByggTabell tabell)
		{
			string katalog = "";
			int gen;

			Terminate();
			lock (RefLock)
			{
				if (signal != null) RefSignal = signal;
				if (tabell != null) ByggTabell = tabell;
				signal = RefSignal;
			}
			if (signal != null)
			{
				lock (clsInMod.SignalLock)
				{
					if (signal.InModKonfig.oppsett != null)
						katalog = signal.InModKonfig.oppsett.GetPath("Kilderef");
				}
			}
			LesKatalog(katalog);

			lock (RefLock)
			{
				TjenesteNede = false;
				gen = ++Generasjon;
			}
			Thread t = new Thread(() => Arbeid(gen));
			t.IsBackground = true;
			t.Name = ModName;
			t.Start();
			NyJobb.Set();
		}

		/// <summary>
		/// Stopper oppslagstråden og skriver kjente identer til kildereferansekatalogen.
		/// Referanser som venter, blir liggende til neste start.
		/// </summary>
		public static void Terminate()
		{
			lock (RefLock)
			{
				Generasjon++;
			}
			NyJobb.Set();
			SkrivKatalog();
		}
		#endregion

		#region Oppslag
		/// <summary>
		/// Gir kildeidenten for en kildereferanse, eller "" når den ikke er kjent (ennå). Bare vegkilder
		/// har referanser på referansenettet.
		/// </summary>
		/// <param name="navn">Kildens navn ("Veg", ...)</param>
		/// <param name="referanse">Referanselenke, eventuelt fulgt av mellomrom og posisjon på lenken</param>
		/// <param name="prioritet">Hvordan identen hentes, og hva den viser</param>
		/// <param name="byggNr">Bygningen som bruker referansen (får beskjed med medium_notice)</param>
		public static string HentKldident(string navn, string referanse, EnumRefPriority prioritet, string byggNr)
		{
			string nøkkel;
			typVegref vr;

			if (navn == null || navn.Trim().ToUpper() != "VEG" || !LagNøkkel(referanse, out nøkkel, out _, out _))
			{
				// Intern viser referansen selv når det ikke finnes noen vegreferanse
				return (prioritet == EnumRefPriority.Intern && referanse != null) ? referanse.Trim() : "";
			}
			lock (RefLock)
			{
				if (Kjente.TryGetValue(nøkkel, out vr))
					return LagIdent(vr, prioritet);
				if (prioritet == EnumRefPriority.Intern)
					return referanse.Trim();
				if (!Ukjente.Contains(nøkkel))
				{
					if (!Ventende.TryGetValue(nøkkel, out HashSet<long> bygg))
					{
						bygg = new HashSet<long>();
						Ventende.Add(nøkkel, bygg);
					}
					if (prioritet == EnumRefPriority.medium_notice && long.TryParse(byggNr, out long nr))
						bygg.Add(nr);
					NyJobb.Set();
				}
			}
			return "";
		}

		/// <summary>
		/// Henter referanselenkene på en veg eller vegstrekning i de gitte kommunene rett fra tjenesten
		/// </summary>
		/// <param name="roadIdent">Vegidenten fra spørredialogen: kategori og status, vegnummer og
		/// "S" + strekning ("EV6S2"; nummer og strekning kan mangle)</param>
		/// <param name="kommuner">Kommunenumrene; tom liste gir alle kommuner</param>
		/// <returns>Fra- og tilposisjon (0-1) på lenken for hver referanselenke på vegen; tom når
		/// tjenesten ikke svarer (feilen legges i feilkøen)</returns>
		public static async Task<Dictionary<string, double[]>> Direct_GetRefLinks_At_IdentSection(string roadIdent, List<int> kommuner)
		{
			Dictionary<string, double[]> res = new Dictionary<string, double[]>();
			RoadReference[] funn;
			string søk = LagSøketekst(roadIdent);

			if (søk.Length == 0)
				return res;
			try
			{
				funn = await Task.Run(() => Spør(k => k.GetRoadReferencesForSearch(søk, EnumeratorsTopologyLevel.Roadway, DateTime.Now))).ConfigureAwait(false);
			}
			catch (Exception e)
			{
				Feil(e, "Fikk ikke svar fra veginformasjonstjenesten: fant ikke referanselenkene på '" + roadIdent + "'");
				return res;
			}
			if (funn == null)
				return res;

			foreach (RoadReference rr in funn)
			{
				if (rr == null || string.IsNullOrEmpty(rr.ReflinkOID))
					continue;
				if (kommuner != null && kommuner.Count > 0 && !kommuner.Contains(rr.Municipality))
					continue;
				// En lenke med flere stykker på vegen får hele spennet fra første til siste stykke
				string id = rr.ReflinkOID.Trim();
				if (res.TryGetValue(id, out double[] fraTil))
				{
					fraTil[0] = Math.Min(fraTil[0], rr.FromMeasure);
					fraTil[1] = Math.Max(fraTil[1], rr.ToMeasure);
				}
				else
				{
					res.Add(id, new double[] { rr.FromMeasure, rr.ToMeasure });
				}
			}
			return res;
		}
		#endregion

		#region Oppslagstråden
		/// <summary>
		/// Slår opp ventende referanser i tjenesten, inntil en ny start eller stopp
		/// </summary>
		private static void Arbeid(int gen)
		{
			Dictionary<string, HashSet<long>> jobb;

			while (true)
			{
				NyJobb.WaitOne();
				lock (RefLock)
				{
					if (gen != Generasjon)
					{
						// Vekkingen kan ha vært ment for tråden etter denne
						NyJobb.Set();
						return;
					}
					if (TjenesteNede || Ventende.Count == 0)
						continue;
					jobb = new Dictionary<string, HashSet<long>>();
					foreach (KeyValuePair<string, HashSet<long>> kvp in Ventende)
					{
						if (jobb.Count == MaksPerOppslag) break;
						jobb.Add(kvp.Key, kvp.Value);
					}
					foreach (string nøkkel in jobb.Keys)
						Ventende.Remove(nøkkel);
					if (Ventende.Count > 0)
						NyJobb.Set();
				}
				SlåOpp(jobb);
			}
		}

		/// <summary>
		/// Slår opp referansene i tjenesten og melder bygningene som har fått nye identer
		/// </summary>
		private static void SlåOpp(Dictionary<string, HashSet<long>> jobb)
		{
			List<string> nøkler = new List<string>(jobb.Keys);
			NVDBReference[] refs = new NVDBReference[nøkler.Count];
			RoadReference[] svar;
			HashSet<long> endret = new HashSet<long>();

			for (int i = 0; i < nøkler.Count; i++)
			{
				LagNøkkel(nøkler[i], out _, out string lenke, out double pos);
				refs[i] = new NVDBReference { ReflinkOID = lenke, Measure = pos };
			}
			try
			{
				svar = Spør(k => k.LookupNVDBReferences(refs, DateTime.Now));
			}
			catch (Exception e)
			{
				// Referansene legges tilbake og venter til neste start (RestartRefLink)
				lock (RefLock)
				{
					TjenesteNede = true;
					foreach (KeyValuePair<string, HashSet<long>> kvp in jobb)
					{
						if (Ventende.TryGetValue(kvp.Key, out HashSet<long> bygg))
							bygg.UnionWith(kvp.Value);
						else
							Ventende.Add(kvp.Key, kvp.Value);
					}
				}
				Feil(e, "Fikk ikke svar fra veginformasjonstjenesten: " + nøkler.Count + " kildereferanse(r) er ikke slått opp");
				return;
			}

			lock (RefLock)
			{
				for (int i = 0; i < nøkler.Count; i++)
				{
					RoadReference rr = (svar != null && i < svar.Length) ? svar[i] : null;
					if (rr == null || string.IsNullOrEmpty(rr.ReflinkOID))
					{
						Ukjente.Add(nøkler[i]);
						continue;
					}
					Kjente[nøkler[i]] = new typVegref
					{
						veg = rr.RoadCategory.ToString() + rr.RoadStatus.ToString() + rr.RoadNumber.ToString(),
						strekning = rr.Section,
						meter = rr.Meter,
						kommune = rr.Municipality
					};
					KjenteEndret = true;
					endret.UnionWith(jobb[nøkler[i]]);
				}
			}
			MeldEndret(endret);
		}

		/// <summary>
		/// Gir bygningstabellen (i dens tråd) bygningene som har fått nye identer
		/// </summary>
		private static void MeldEndret(HashSet<long> endret)
		{
			frmByggTabell tab;

			if (endret.Count == 0)
				return;
			lock (RefLock)
			{
				tab = ByggTabell;
			}
			try
			{
				if (tab != null && !tab.IsDisposed && tab.IsHandleCreated && tab.EndretRefLink != null)
					tab.BeginInvoke(tab.EndretRefLink, new object[] { new List<long>(endret).ToArray() });
			}
			catch (Exception e)
			{
				Feil(e, "Kunne ikke melde bygninger med nye kildeidenter til bygningstabellen");
			}
		}

		/// <summary>
		/// Gjør ett kall mot tjenesten med en ny klient (endepunktet fra app.config)
		/// </summary>
		private static T Spør<T>(Func<RoadInfoServiceClient, T> kall)
		{
			RoadInfoServiceClient klient = new RoadInfoServiceClient();
			try
			{
				T svar = kall(klient);
				klient.Close();
				return svar;
			}
			catch
			{
				klient.Abort();
				throw;
			}
		}
		#endregion

		#region Hjelpemetoder
		/// <summary>
		/// Deler en kildereferanse i referanselenke og posisjon (0,5 når den mangler); nøkkelen er
		/// "lenke posisjon" med punktum som desimaltegn. Usann når referansen ikke har noen lenke.
		/// </summary>
		private static bool LagNøkkel(string referanse, out string nøkkel, out string lenke, out double pos)
		{
			string rest = "";
			int skille;

			nøkkel = ""; lenke = ""; pos = 0.5;
			if (referanse == null)
				return false;
			skille = referanse.IndexOfAny(new char[] { ' ', ';' });
			lenke = (skille < 0 ? referanse : referanse.Substring(0, skille)).Trim().ToUpper();
			if (lenke.Length == 0)
				return false;
			if (skille >= 0)
				rest = referanse.Substring(skille + 1).Trim().Replace(',', '.');
			if (rest.Length > 0 && !double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out pos))
				pos = 0.5;
			nøkkel = lenke + " " + pos.ToString("0.######", CultureInfo.InvariantCulture);
			return true;
		}

		/// <summary>
		/// Lager identen slik prioriteten viser den
		/// </summary>
		private static string LagIdent(typVegref vr, EnumRefPriority prioritet)
		{
			if (prioritet == EnumRefPriority.Vegsegment_kommune)
				return vr.kommune.ToString("0000") + " " + vr.veg + " S" + vr.strekning.ToString();
			return vr.veg + " S" + vr.strekning.ToString() + " m" + vr.meter.ToString();
		}

		/// <summary>
		/// Gjør vegidenten fra spørredialogen ("EV6S2") om til tjenestens søketekst ("EV6 S2")
		/// </summary>
		private static string LagSøketekst(string roadIdent)
		{
			string ident = (roadIdent != null) ? roadIdent.Trim().ToUpper() : "";
			Match m = Regex.Match(ident, @"^([A-Z]{2})(\d*)(?:S(\d+))?$");

			if (!m.Success)
				return ident;
			return m.Groups[1].Value + m.Groups[2].Value + (m.Groups[3].Success ? " S" + m.Groups[3].Value : "");
		}

		/// <summary>
		/// Legger en feil i signalets feilkø
		/// </summary>
		private static void Feil(Exception e, string melding)
		{
			clsSignal signal;

			lock (RefLock)
			{
				signal = RefSignal;
			}
			if (signal == null)
				return;
			lock (clsInMod.SignalLock)
			{
				CU.SetError(signal.ErrorQueue, e, melding, ModName);
			}
		}

		/// <summary>
		/// Leser kjente identer fra kildereferansekatalogen (legges til dem som alt er kjent)
		/// </summary>
		private static void LesKatalog(string katalog)
		{
			string fil = "";

			lock (RefLock)
			{
				Katalog = (katalog != null) ? katalog : "";
			}
			if (string.IsNullOrEmpty(katalog))
				return;
			try
			{
				fil = Path.Combine(katalog, Filnavn);
				if (!File.Exists(fil))
					return;
				foreach (string linje in File.ReadAllLines(fil, Encoding.UTF8))
				{
					string[] d = linje.Split(';');
					if (d.Length != 5 || !int.TryParse(d[2], out int strekning) || !int.TryParse(d[3], out int meter)
						|| !int.TryParse(d[4], out int kommune))
						continue;
					lock (RefLock)
					{
						if (!Kjente.ContainsKey(d[0]))
							Kjente.Add(d[0], new typVegref { veg = d[1], strekning = strekning, meter = meter, kommune = kommune });
					}
				}
			}
			catch (Exception e)
			{
				Feil(e, "Kunne ikke lese kildereferansene fra '" + fil + "'");
			}
		}

		/// <summary>
		/// Skriver kjente identer til kildereferansekatalogen når det er kommet nye
		/// </summary>
		private static void SkrivKatalog()
		{
			List<string> linjer = new List<string>();
			string fil;

			lock (RefLock)
			{
				if (!KjenteEndret || Katalog.Length == 0)
					return;
				fil = Path.Combine(Katalog, Filnavn);
				foreach (KeyValuePair<string, typVegref> kvp in Kjente)
					linjer.Add(kvp.Key + ";" + kvp.Value.veg + ";" + kvp.Value.strekning.ToString() + ";"
						+ kvp.Value.meter.ToString() + ";" + kvp.Value.kommune.ToString());
				KjenteEndret = false;
			}
			try
			{
				File.WriteAllLines(fil, linjer, Encoding.UTF8);
			}
			catch (Exception e)
			{
				Feil(e, "Kunne ikke skrive kildereferansene til '" + fil + "'");
			}
		}
		#endregion
	}
}
