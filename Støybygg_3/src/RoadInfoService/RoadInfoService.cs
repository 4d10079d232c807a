using System.Runtime.Serialization;
using System;

namespace Støybygg_3.RoadInfoService
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class RoadInfoServiceClient : System.ServiceModel.ClientBase<IRoadInfoService>, IRoadInfoService
    {
        public RoadInfoServiceClient()
        {
        }

        public RoadInfoServiceClient(string endpointConfigurationName) :
            base(endpointConfigurationName)
        {
        }

        public RoadInfoServiceClient(string endpointConfigurationName, string remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public RoadInfoServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public RoadInfoServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
            base(binding, remoteAddress)
        {
        }

        public RoadReference GetRoadReferenceForLocationWithViewDateWithBufferWithTopologyLevel(double easting, double northing, double bufferMeters, System.DateTime ViewDate, EnumeratorsCoordinateSystem coordinateSystem, EnumeratorsTopologyLevel topologyLevel, string searchRoadCategories, string searchRoadStatus, System.Nullable<int> searchOnlyRoadNumber)
        {
            return base.Channel.GetRoadReferenceForLocationWithViewDateWithBufferWithTopologyLevel(easting, northing, bufferMeters, ViewDate, coordinateSystem, topologyLevel, searchRoadCategories, searchRoadStatus, searchOnlyRoadNumber);
        }

        public RoadReference GetRoadReferenceForLocation(double easting, double northing, EnumeratorsCoordinateSystem coordinateSystem)
        {
            return base.Channel.GetRoadReferenceForLocation(easting, northing, coordinateSystem);
        }

        public RoadReference GetRoadReferenceForLocationWithViewDate(double easting, double northing, EnumeratorsCoordinateSystem coordinateSystem, System.DateTime ViewDate)
        {
            return base.Channel.GetRoadReferenceForLocationWithViewDate(easting, northing, coordinateSystem, ViewDate);
        }

        public RoadReference GetRoadReferenceForLocationWithViewDateWithBuffer(double easting, double northing, double buffer, EnumeratorsCoordinateSystem coordinateSystem, System.DateTime ViewDate)
        {
            return base.Channel.GetRoadReferenceForLocationWithViewDateWithBuffer(easting, northing, buffer, coordinateSystem, ViewDate);
        }

        public RoadReference[] GetRoadReferencesForSearch(string search, EnumeratorsTopologyLevel topologyLevel, System.DateTime ViewDate)
        {
            return base.Channel.GetRoadReferencesForSearch(search, topologyLevel, ViewDate);
        }

        public RoadDataCollection GetRoadDataForLocation(double easting, double northing, EnumeratorsCoordinateSystem coordinateSystem)
        {
            return base.Channel.GetRoadDataForLocation(easting, northing, coordinateSystem);
        }

        public RoadDataCollection GetRoadDataForLocationInBuffer(double easting, double northing, double bufferMeters, EnumeratorsCoordinateSystem coordinateSystem)
        {
            return base.Channel.GetRoadDataForLocationInBuffer(easting, northing, bufferMeters, coordinateSystem);
        }

        public RoadDataCollection GetRoadDataForLocationWithViewDate(double easting, double northing, System.DateTime ViewDate, EnumeratorsCoordinateSystem coordinateSystem)
        {
            return base.Channel.GetRoadDataForLocationWithViewDate(easting, northing, ViewDate, coordinateSystem);
        }

        public RoadDataCollection GetRoadDataForLocationWithViewDateWithBuffer(double easting, double northing, double bufferMeters, System.DateTime ViewDate, EnumeratorsCoordinateSystem coordinateSystem)
        {
            return base.Channel.GetRoadDataForLocationWithViewDateWithBuffer(easting, northing, bufferMeters, ViewDate, coordinateSystem);
        }

        public RoadDataCollection GetRoadDataForLocationWithViewDateWithBufferWithTopologyLevel(double easting, double northing, double bufferMeters, System.DateTime ViewDate, EnumeratorsCoordinateSystem coordinateSystem, EnumeratorsTopologyLevel topologyLevel, string searchRoadCategories, string searchRoadStatus)
        {
            return base.Channel.GetRoadDataForLocationWithViewDateWithBufferWithTopologyLevel(easting, northing, bufferMeters, ViewDate, coordinateSystem, topologyLevel, searchRoadCategories, searchRoadStatus);
        }

        public RoadDataCollection GetRoadDataInArea(GetRoadDataInAreaRequest request)
        {
            return base.Channel.GetRoadDataInArea(request);
        }

        public RoadDataCollection GetRoadDataAtReference(string roadReference)
        {
            return base.Channel.GetRoadDataAtReference(roadReference);
        }

        public RoadDataCollection GetRoadDataAtNVDBReference(string nvdbLinkID, double linkRelLen)
        {
            return base.Channel.GetRoadDataAtNVDBReference(nvdbLinkID, linkRelLen);
        }

        public RoadDataCollection GetRoadDataAtNVDBReferenceWithViewDate(string nvdbLinkID, double linkRelLen, System.DateTime viewDate)
        {
            return base.Channel.GetRoadDataAtNVDBReferenceWithViewDate(nvdbLinkID, linkRelLen, viewDate);
        }

        public RoadDataCollection GetRoadDataAtReferenceWithViewDate(string roadReference, System.DateTime viewDate)
        {
            return base.Channel.GetRoadDataAtReferenceWithViewDate(roadReference, viewDate);
        }

        public RoadDataCollection GetRoadDataAtReferenceWithViewDateWithTopologyLevel(string roadReference, System.DateTime viewDate, EnumeratorsTopologyLevel topologyLevel)
        {
            return base.Channel.GetRoadDataAtReferenceWithViewDateWithTopologyLevel(roadReference, viewDate, topologyLevel);
        }

        public RoadAttributeCatalogue GetCatalogue()
        {
            return base.Channel.GetCatalogue();
        }

        public RoadReference[] LookupRoadReferences(string[] inputReferences, System.DateTime viewDate, EnumeratorsTopologyLevel topologyLevel)
        {
            return base.Channel.LookupRoadReferences(inputReferences, viewDate, topologyLevel);
        }

        public RoadReference[] LookupNVDBReferences(NVDBReference[] inputReferences, System.DateTime viewDate)
        {
            return base.Channel.LookupNVDBReferences(inputReferences, viewDate);
        }

        public RoadReference GetRoadReferenceForNVDBReference(string reflinkOID, double relLen)
        {
            return base.Channel.GetRoadReferenceForNVDBReference(reflinkOID, relLen);
        }

        public RoadReference GetRoadReferenceForNVDBReferenceForViewDate(string reflinkOID, double relLen, System.DateTime viewDate)
        {
            return base.Channel.GetRoadReferenceForNVDBReferenceForViewDate(reflinkOID, relLen, viewDate);
        }

        public RoadReference[] GetRoadReferenceForReference(string roadReference)
        {
            return base.Channel.GetRoadReferenceForReference(roadReference);
        }

        public RoadReference[] GetRoadReferenceForReferenceForViewDate(string roadReference, System.DateTime viewDate, EnumeratorsTopologyLevel topologyLevel)
        {
            return base.Channel.GetRoadReferenceForReferenceForViewDate(roadReference, viewDate, topologyLevel);
        }

        public RouteWithData GetRoadDataAlongRouteBetweenLocations(double startEasting, double startNorthing, double endEasting, double endNorthing, System.DateTime viewDate)
        {
            return base.Channel.GetRoadDataAlongRouteBetweenLocations(startEasting, startNorthing, endEasting, endNorthing, viewDate);
        }

        public RouteWithData GetRoadDataAlongRoute(GetRoadDataAlongRouteRequest request)
        {
            return base.Channel.GetRoadDataAlongRoute(request);
        }

        public RoadReference[] GetRouteBetweenNVDBReferences(GetRouteBetweenNVDBReferencesRequest request)
        {
            return base.Channel.GetRouteBetweenNVDBReferences(request);
        }

        public RoadReference[] GetRouteBetweenLocations(GetRouteBetweenLocationsRequest request)
        {
            return base.Channel.GetRouteBetweenLocations(request);
        }

        public RoadPointReferenceWithTimePeriod[] GetRoadReferenceHistoryForReference(string roadReference)
        {
            return base.Channel.GetRoadReferenceHistoryForReference(roadReference);
        }

        public RoadPointReferenceWithTimePeriod[] GetRoadReferenceHistoryForNVDBReference(string reflinkOID, double rellen)
        {
            return base.Channel.GetRoadReferenceHistoryForNVDBReference(reflinkOID, rellen);
        }

        public RoadPointReferenceWithTimePeriod[] GetRoadReferenceHistoryForLocation(double easting, double northing)
        {
            return base.Channel.GetRoadReferenceHistoryForLocation(easting, northing);
        }
    }
}

namespace Støybygg_3.RoadInfoService
{
    [System.Runtime.Serialization.DataContractAttribute(Name = "Direction", Namespace = "http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum Direction : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unspecified = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        With = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Against = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WithAndAgainst = 3,
    }

    [System.Runtime.Serialization.DataContractAttribute(Name = "Enumerators.CoordinateSystem", Namespace = "http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum EnumeratorsCoordinateSystem : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UTM33 = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WGS84 = 1,
    }

    [System.Runtime.Serialization.DataContractAttribute(Name = "Enumerators.RoadCategory", Namespace = "http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum EnumeratorsRoadCategory : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        E = 5492,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        R = 5493,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        F = 5494,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        K = 5495,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        P = 5496,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        S = 5497,
    }

    [System.Runtime.Serialization.DataContractAttribute(Name = "Enumerators.RoadStatus", Namespace = "http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum EnumeratorsRoadStatus : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        V = 5499,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        W = 5505,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        T = 5502,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        G = 12159,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        A = 7041,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        H = 12160,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        S = 5504,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        M = 5501,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        P = 7042,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        X = 5500,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        E = 7046,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        U = 12983,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Q = 12986,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        B = 13707,
    }

    [System.Runtime.Serialization.DataContractAttribute(Name = "Enumerators.TopologyLevel", Namespace = "http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum EnumeratorsTopologyLevel : int
    {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Overview = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Roadway = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Lane = 2,
    }

    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RoadInfoService.IRoadInfoService", Namespace="http://vegvesen.no")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IRoadInfoService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocationWithViewDateWithB" +
            "ufferWithTopologyLevel", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocationWithViewDateWithB" +
            "ufferWithTopologyLevelResponse")]
        RoadReference GetRoadReferenceForLocationWithViewDateWithBufferWithTopologyLevel(double easting, double northing, double bufferMeters, System.DateTime ViewDate, EnumeratorsCoordinateSystem coordinateSystem, EnumeratorsTopologyLevel topologyLevel, string searchRoadCategories, string searchRoadStatus, System.Nullable<int> searchOnlyRoadNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocation", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocationResponse")]
        RoadReference GetRoadReferenceForLocation(double easting, double northing, EnumeratorsCoordinateSystem coordinateSystem);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocationWithViewDate", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocationWithViewDateRespon" +
            "se")]
        RoadReference GetRoadReferenceForLocationWithViewDate(double easting, double northing, EnumeratorsCoordinateSystem coordinateSystem, System.DateTime ViewDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocationWithViewDateWithB" +
            "uffer", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocationWithViewDateWithBufferResponse" +
            "")]
        RoadReference GetRoadReferenceForLocationWithViewDateWithBuffer(double easting, double northing, double buffer, EnumeratorsCoordinateSystem coordinateSystem, System.DateTime ViewDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferencesForSearch", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferencesForSearchResponse")]
        RoadReference[] GetRoadReferencesForSearch(string search, EnumeratorsTopologyLevel topologyLevel, System.DateTime ViewDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocation", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationResponse")]
        RoadDataCollection GetRoadDataForLocation(double easting, double northing, EnumeratorsCoordinateSystem coordinateSystem);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationInBuffer", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationInBufferResponse")]
        RoadDataCollection GetRoadDataForLocationInBuffer(double easting, double northing, double bufferMeters, EnumeratorsCoordinateSystem coordinateSystem);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationWithViewDate", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationWithViewDateRespons" +
            "e")]
        RoadDataCollection GetRoadDataForLocationWithViewDate(double easting, double northing, System.DateTime ViewDate, EnumeratorsCoordinateSystem coordinateSystem);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationWithViewDateWithBuf" +
            "fer", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationWithViewDateWithBufferResponse")]
        RoadDataCollection GetRoadDataForLocationWithViewDateWithBuffer(double easting, double northing, double bufferMeters, System.DateTime ViewDate, EnumeratorsCoordinateSystem coordinateSystem);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationWithViewDateWithBuf" +
            "ferWithTopologyLevel", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationWithViewDateWithBuf" +
            "ferWithTopologyLevelResponse")]
        RoadDataCollection GetRoadDataForLocationWithViewDateWithBufferWithTopologyLevel(double easting, double northing, double bufferMeters, System.DateTime ViewDate, EnumeratorsCoordinateSystem coordinateSystem, EnumeratorsTopologyLevel topologyLevel, string searchRoadCategories, string searchRoadStatus);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataInArea", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataInAreaResponse")]
        RoadDataCollection GetRoadDataInArea(Støybygg_3.RoadInfoService.GetRoadDataInAreaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataAtReference", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataAtReferenceResponse")]
        RoadDataCollection GetRoadDataAtReference(string roadReference);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataAtNVDBReference", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataAtNVDBReferenceResponse")]
        RoadDataCollection GetRoadDataAtNVDBReference(string nvdbLinkID, double linkRelLen);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataAtNVDBReferenceWithViewDate", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataAtNVDBReferenceWithViewDateResp" +
            "onse")]
        RoadDataCollection GetRoadDataAtNVDBReferenceWithViewDate(string nvdbLinkID, double linkRelLen, System.DateTime viewDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataAtReferenceWithViewDate", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataAtReferenceWithViewDateResp" +
            "onse")]
        RoadDataCollection GetRoadDataAtReferenceWithViewDate(string roadReference, System.DateTime viewDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataAtReferenceWithViewDateWithTo" +
            "pologyLevel", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataAtReferenceWithViewDateWithTo" +
            "pologyLevelResponse")]
        RoadDataCollection GetRoadDataAtReferenceWithViewDateWithTopologyLevel(string roadReference, System.DateTime viewDate, EnumeratorsTopologyLevel topologyLevel);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetCatalogue", ReplyAction="http://vegvesen.no/IRoadInfoService/GetCatalogueResponse")]
        RoadAttributeCatalogue GetCatalogue();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/LookupRoadReferences", ReplyAction="http://vegvesen.no/IRoadInfoService/LookupRoadReferencesResponse")]
        RoadReference[] LookupRoadReferences(string[] inputReferences, System.DateTime viewDate, EnumeratorsTopologyLevel topologyLevel);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/LookupNVDBReferences", ReplyAction="http://vegvesen.no/IRoadInfoService/LookupNVDBReferencesResponse")]
        RoadReference[] LookupNVDBReferences(NVDBReference[] inputReferences, System.DateTime viewDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForNVDBReference", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForNVDBReferenceResponse")]
        RoadReference GetRoadReferenceForNVDBReference(string reflinkOID, double relLen);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForNVDBReferenceForViewDa" +
            "te", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForNVDBReferenceForViewDa" +
            "teResponse")]
        RoadReference GetRoadReferenceForNVDBReferenceForViewDate(string reflinkOID, double relLen, System.DateTime viewDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForReference", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForReferenceResponse")]
        RoadReference[] GetRoadReferenceForReference(string roadReference);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForReferenceForViewDate", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForReferenceForViewDat" +
            "eResponse")]
        RoadReference[] GetRoadReferenceForReferenceForViewDate(string roadReference, System.DateTime viewDate, EnumeratorsTopologyLevel topologyLevel);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataAlongRouteBetweenLocations", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataAlongRouteBetweenLocationsRes" +
            "ponse")]
        RouteWithData GetRoadDataAlongRouteBetweenLocations(double startEasting, double startNorthing, double endEasting, double endNorthing, System.DateTime viewDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataAlongRoute", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataAlongRouteResponse")]
        RouteWithData GetRoadDataAlongRoute(Støybygg_3.RoadInfoService.GetRoadDataAlongRouteRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRouteBetweenNVDBReferences", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRouteBetweenNVDBReferencesResponse")]
        RoadReference[] GetRouteBetweenNVDBReferences(Støybygg_3.RoadInfoService.GetRouteBetweenNVDBReferencesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRouteBetweenLocations", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRouteBetweenLocationsResponse")]
        RoadReference[] GetRouteBetweenLocations(Støybygg_3.RoadInfoService.GetRouteBetweenLocationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceHistoryForReference", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceHistoryForReferenceRespons" +
            "e")]
        RoadPointReferenceWithTimePeriod[] GetRoadReferenceHistoryForReference(string roadReference);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceHistoryForNVDBReference", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceHistoryForNVDBReferenc" +
            "eResponse")]
        RoadPointReferenceWithTimePeriod[] GetRoadReferenceHistoryForNVDBReference(string reflinkOID, double rellen);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceHistoryForLocation", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceHistoryForLocationRespo" +
            "nse")]
        RoadPointReferenceWithTimePeriod[] GetRoadReferenceHistoryForLocation(double easting, double northing);
    }
}
