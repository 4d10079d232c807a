// Datakontraktene som veginformasjonstjenestens proxy (Støybygg_3/src/RoadInfoService/RoadInfoService.cs,
// bygd inn i Innemodul) bruker, men som ingen kopi av proxyen har med. RoadReference og NVDBReference har
// feltene operasjonene clsRefLink kaller trenger (LookupNVDBReferences og GetRoadReferencesForSearch);
// de andre typene står bare i signaturene til operasjoner ingen kaller, og er derfor tomme.
using System.Runtime.Serialization;

namespace Støybygg_3.RoadInfoService
{
	/// <summary>
	/// En vegreferanse: et stykke av en referanselenke (fra/til som relativ posisjon 0-1 på lenken;
	/// like for et punkt) og vegen, strekningen, meterverdien og kommunen den ligger i.
	/// </summary>
	[DataContract(Name = "RoadReference", Namespace = "http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
	public class RoadReference
	{
		///<summary>Referanselenkens id</summary>
		[DataMember] public string ReflinkOID { get; set; }
		///<summary>Relativ posisjon på lenken der stykket begynner (punktets posisjon for et punkt)</summary>
		[DataMember] public double FromMeasure { get; set; }
		///<summary>Relativ posisjon på lenken der stykket slutter (punktets posisjon for et punkt)</summary>
		[DataMember] public double ToMeasure { get; set; }
		///<summary>Vegkategori (E, R, F, K, P, S)</summary>
		[DataMember] public EnumeratorsRoadCategory RoadCategory { get; set; }
		///<summary>Vegstatus (V = eksisterende veg, ...)</summary>
		[DataMember] public EnumeratorsRoadStatus RoadStatus { get; set; }
		///<summary>Vegnummer</summary>
		[DataMember] public int RoadNumber { get; set; }
		///<summary>Strekning</summary>
		[DataMember] public int Section { get; set; }
		///<summary>Meterverdi på strekningen ved FromMeasure</summary>
		[DataMember] public int Meter { get; set; }
		///<summary>Kommunenummer</summary>
		[DataMember] public int Municipality { get; set; }
	}

	/// <summary>
	/// Et punkt på referansenettet: referanselenkens id og relativ posisjon (0-1) på lenken
	/// </summary>
	[DataContract(Name = "NVDBReference", Namespace = "http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
	public class NVDBReference
	{
		///<summary>Referanselenkens id</summary>
		[DataMember] public string ReflinkOID { get; set; }
		///<summary>Relativ posisjon på lenken (0-1)</summary>
		[DataMember] public double Measure { get; set; }
	}

	[DataContract(Name = "RoadDataCollection", Namespace = "http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
	public class RoadDataCollection { }

	[DataContract(Name = "RoadAttributeCatalogue", Namespace = "http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
	public class RoadAttributeCatalogue { }

	[DataContract(Name = "RouteWithData", Namespace = "http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
	public class RouteWithData { }

	[DataContract(Name = "RoadPointReferenceWithTimePeriod", Namespace = "http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
	public class RoadPointReferenceWithTimePeriod { }

	[DataContract(Name = "GetRoadDataInAreaRequest", Namespace = "http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
	public class GetRoadDataInAreaRequest { }

	[DataContract(Name = "GetRoadDataAlongRouteRequest", Namespace = "http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
	public class GetRoadDataAlongRouteRequest { }

	[DataContract(Name = "GetRouteBetweenNVDBReferencesRequest", Namespace = "http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
	public class GetRouteBetweenNVDBReferencesRequest { }

	[DataContract(Name = "GetRouteBetweenLocationsRequest", Namespace = "http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
	public class GetRouteBetweenLocationsRequest { }
}
