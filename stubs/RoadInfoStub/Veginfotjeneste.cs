// Stand-in for the road-information web service behind RoadInfoServiceClient (contract
// "http://vegvesen.no" IRoadInfoService), a server that cannot be had. It self-hosts a WCF service
// over basicHttpBinding and answers the two operations clsRefLink calls, with the same actions and
// data contracts (the proxy and RoadInfoContracts.cs are compiled in by link):
//   LookupNVDBReferences        - the road reference at each point (reference link, position 0-1)
//   GetRoadReferencesForSearch  - the stretches of reference links on a road ("EV6", "EV6 S2", "FV")
// Its answers come from a small data file of roads, reference links and metres (roads.txt, format at
// its top). The other operations of the contract are not offered.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.ServiceModel;
using System.Text.RegularExpressions;
using Støybygg_3.RoadInfoService;

namespace RoadInfoStub
{
	/// <summary>
	/// De to operasjonene av IRoadInfoService som tjenesten svarer på (samme navn, navnerom og actions)
	/// </summary>
	[ServiceContract(Name = "IRoadInfoService", Namespace = "http://vegvesen.no")]
	public interface IVegreferanser
	{
		[OperationContract(Action = "http://vegvesen.no/IRoadInfoService/GetRoadReferencesForSearch", ReplyAction = "http://vegvesen.no/IRoadInfoService/GetRoadReferencesForSearchResponse")]
		RoadReference[] GetRoadReferencesForSearch(string search, EnumeratorsTopologyLevel topologyLevel, DateTime ViewDate);

		[OperationContract(Action = "http://vegvesen.no/IRoadInfoService/LookupNVDBReferences", ReplyAction = "http://vegvesen.no/IRoadInfoService/LookupNVDBReferencesResponse")]
		RoadReference[] LookupNVDBReferences(NVDBReference[] inputReferences, DateTime viewDate);
	}

	/// <summary>
	/// Et stykke av en referanselenke på en veg (én linje i datafila)
	/// </summary>
	public class Lenkestykke
	{
		public string lenke;
		public double fra, til;
		public int kommune;
		public EnumeratorsRoadCategory kategori;
		public EnumeratorsRoadStatus status;
		public int vegnummer, strekning;
		public double meterFra, meterTil;
	}

	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
	public class Veginfotjeneste : IVegreferanser
	{
		private readonly List<Lenkestykke> Stykker;

		public Veginfotjeneste(List<Lenkestykke> stykker)
		{
			Stykker = stykker;
		}

		/// <summary>
		/// Leser datafila og åpner tjenesten på adressen (f.eks. http://127.0.0.1:8735/RoadInfoService)
		/// </summary>
		public static ServiceHost Start(Uri adresse, string datafil)
		{
			BasicHttpBinding binding = new BasicHttpBinding();
			binding.MaxReceivedMessageSize = 4194304;

			ServiceHost host = new ServiceHost(new Veginfotjeneste(LesData(datafil)), adresse);
			host.AddServiceEndpoint(typeof(IVegreferanser), binding, "");
			host.Open();
			return host;
		}

		/// <summary>
		/// Leser lenkestykkene: lenke fra til kommune veg strekning meter_fra meter_til ('#' innleder kommentar)
		/// </summary>
		public static List<Lenkestykke> LesData(string datafil)
		{
			List<Lenkestykke> res = new List<Lenkestykke>();
			int nr = 0;

			foreach (string linje in File.ReadAllLines(datafil))
			{
				nr++;
				string l = linje.Trim();
				if (l.Length == 0 || l.StartsWith("#"))
					continue;
				string[] d = l.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				Match veg = (d.Length == 8) ? Regex.Match(d[4].ToUpper(), @"^([A-Z])([A-Z])(\d+)$") : Match.Empty;
				if (!veg.Success)
					throw new FormatException(datafil + ", linje " + nr + ": venter 'lenke fra til kommune veg strekning meter_fra meter_til'");
				res.Add(new Lenkestykke
				{
					lenke = d[0],
					fra = Tall(d[1]),
					til = Tall(d[2]),
					kommune = int.Parse(d[3]),
					kategori = (EnumeratorsRoadCategory)Enum.Parse(typeof(EnumeratorsRoadCategory), veg.Groups[1].Value),
					status = (EnumeratorsRoadStatus)Enum.Parse(typeof(EnumeratorsRoadStatus), veg.Groups[2].Value),
					vegnummer = int.Parse(veg.Groups[3].Value),
					strekning = int.Parse(d[5]),
					meterFra = Tall(d[6]),
					meterTil = Tall(d[7])
				});
			}
			return res;
		}

		/// <summary>
		/// Vegreferansen i hvert punkt; null for et punkt som ikke ligger på noen kjent lenke
		/// </summary>
		public RoadReference[] LookupNVDBReferences(NVDBReference[] inputReferences, DateTime viewDate)
		{
			RoadReference[] res = new RoadReference[inputReferences == null ? 0 : inputReferences.Length];

			for (int i = 0; i < res.Length; i++)
			{
				NVDBReference p = inputReferences[i];
				if (p == null || p.ReflinkOID == null)
					continue;
				foreach (Lenkestykke s in Stykker)
				{
					if (string.Equals(s.lenke, p.ReflinkOID.Trim(), StringComparison.OrdinalIgnoreCase) && s.fra <= p.Measure && p.Measure <= s.til)
					{
						double andel = (s.til > s.fra) ? (p.Measure - s.fra) / (s.til - s.fra) : 0.0;
						res[i] = LagReferanse(s, p.Measure, p.Measure, s.meterFra + andel * (s.meterTil - s.meterFra));
						break;
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Lenkestykkene på vegen i søket: kategori og status, eventuelt vegnummer og " S" + strekning
		/// ("FV", "EV6", "EV6 S2")
		/// </summary>
		public RoadReference[] GetRoadReferencesForSearch(string search, EnumeratorsTopologyLevel topologyLevel, DateTime ViewDate)
		{
			List<RoadReference> res = new List<RoadReference>();
			Match m = Regex.Match((search ?? "").Trim().ToUpper(), @"^([A-Z])([A-Z])(\d*)(?:\s*S(\d+))?$");

			if (!m.Success)
				throw new FaultException("Ukjent vegsøk '" + search + "'");
			foreach (Lenkestykke s in Stykker)
			{
				if (s.kategori.ToString() != m.Groups[1].Value || s.status.ToString() != m.Groups[2].Value)
					continue;
				if (m.Groups[3].Value.Length > 0 && s.vegnummer != int.Parse(m.Groups[3].Value))
					continue;
				if (m.Groups[4].Success && s.strekning != int.Parse(m.Groups[4].Value))
					continue;
				res.Add(LagReferanse(s, s.fra, s.til, s.meterFra));
			}
			return res.ToArray();
		}

		private static RoadReference LagReferanse(Lenkestykke s, double fra, double til, double meter)
		{
			return new RoadReference
			{
				ReflinkOID = s.lenke,
				FromMeasure = fra,
				ToMeasure = til,
				RoadCategory = s.kategori,
				RoadStatus = s.status,
				RoadNumber = s.vegnummer,
				Section = s.strekning,
				Meter = (int)Math.Round(meter),
				Municipality = s.kommune
			};
		}

		private static double Tall(string t)
		{
			return double.Parse(t.Replace(',', '.'), CultureInfo.InvariantCulture);
		}
	}
}
