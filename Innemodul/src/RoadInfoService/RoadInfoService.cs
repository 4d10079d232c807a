/*
 * Client side of a remote road information SOAP service, built on WCF. The two enums are data
 * contracts whose members travel as their names, so renaming a member changes what is sent, while
 * its number stays local. IRoadInfoService declares each remote operation with the SOAP action and
 * reply action it is dispatched on. RoadInfoServiceClient implements that interface by handing
 * every call to the channel that ClientBase builds from a binding and endpoint. A caller
 * constructs the client, calls operations synchronously, and closes it when done, or aborts it
 * after a communication failure, because a faulted channel cannot be reused.
 */
namespace Innemodul.RoadInfoService {
    
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="Enumerators.RoadCategory", Namespace="http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
    public enum EnumeratorsRoadCategory {
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        E = 5492,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        R = 5493,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        F = 5494,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        K = 5495,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        P = 5496,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        S = 5497,
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="Enumerators.RoadStatus", Namespace="http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
    public enum EnumeratorsRoadStatus {
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        V = 5499,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        W = 5505,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        T = 5502,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        G = 12159,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        A = 7041,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        H = 12160,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        S = 5504,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        M = 5501,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        P = 7042,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        X = 5500,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        E = 7046,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        U = 12983,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        Q = 12986,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        B = 13707,
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://vegvesen.no", ConfigurationName="RoadInfoService.IRoadInfoService")]
    public interface IRoadInfoService {
        
        /// <summary>
        /// The server matches this operation on its Action string. The two literal halves are
        /// joined into one constant, so any edit must keep the joined text identical to the
        /// service's action. Besides the position it takes a buffer, a view date, a topology level
        /// and two filter strings, plus a nullable road number that may be passed as null.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocationWithViewDateWithBuffe" +
            "rWithTopologyLevel", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocationWithViewDateWithBuffe" +
            "rWithTopologyLevelResponse")]
        RoadReference GetRoadReferenceForLocationWithViewDateWithBufferWithTopologyLevel(double easting, double northing, double bufferMeters, System.DateTime ViewDate, EnumeratorsCoordinateSystem coordinateSystem, EnumeratorsTopologyLevel topologyLevel, string searchRoadCategories, string searchRoadStatus, System.Nullable<int> searchOnlyRoadNumber);
        
        /// <summary>
        /// This is the simplest point lookup: a position plus the coordinate system that easting
        /// and northing are given in. No buffer, date or topology level is sent.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocation", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocationResponse")]
        RoadReference GetRoadReferenceForLocation(double easting, double northing, EnumeratorsCoordinateSystem coordinateSystem);
        
        /// <summary>
        /// The order here is coordinateSystem then ViewDate, the reverse of
        /// GetRoadDataForLocationWithViewDate, so positional callers must not swap them between the
        /// two overloads.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocationWithViewDate", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocationWithViewDateResponse" +
            "")]
        RoadReference GetRoadReferenceForLocationWithViewDate(double easting, double northing, EnumeratorsCoordinateSystem coordinateSystem, System.DateTime ViewDate);
        
        /// <summary>
        /// The distance parameter is named buffer here, not bufferMeters. Operation parameter names
        /// become element names in the wrapped request message, so this name must stay as the
        /// service expects.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocationWithViewDateWithBuffe" +
            "r", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForLocationWithViewDateWithBuffe" +
            "rResponse")]
        RoadReference GetRoadReferenceForLocationWithViewDateWithBuffer(double easting, double northing, double buffer, EnumeratorsCoordinateSystem coordinateSystem, System.DateTime ViewDate);
        
        /// <summary>
        /// A free-text search that returns an array of references rather than a single one,
        /// resolved at the given topology level and view date.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferencesForSearch", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferencesForSearchResponse")]
        RoadReference[] GetRoadReferencesForSearch(string search, EnumeratorsTopologyLevel topologyLevel, System.DateTime ViewDate);
        
        /// <summary>
        /// Returns a RoadDataCollection rather than a RoadReference for one position. It is the
        /// base of several road data overloads that differ only in which of buffer, view date and
        /// topology level they add.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocation", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationResponse")]
        RoadDataCollection GetRoadDataForLocation(double easting, double northing, EnumeratorsCoordinateSystem coordinateSystem);
        
        /// <summary>
        /// Adds only a buffer distance to the point query, with no view date.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationInBuffer", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationInBufferResponse" +
            "")]
        RoadDataCollection GetRoadDataForLocationInBuffer(double easting, double northing, double bufferMeters, EnumeratorsCoordinateSystem coordinateSystem);
        
        /// <summary>
        /// A point query at a given view date; the parameters are ViewDate then coordinateSystem.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationWithViewDate", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationWithViewDateResponse" +
            "")]
        RoadDataCollection GetRoadDataForLocationWithViewDate(double easting, double northing, System.DateTime ViewDate, EnumeratorsCoordinateSystem coordinateSystem);
        
        /// <summary>
        /// Combines buffer and view date. The argument order is position, buffer, date, coordinate
        /// system.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationWithViewDateWithBuff" +
            "er", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationWithViewDateWithBuff" +
            "erResponse")]
        RoadDataCollection GetRoadDataForLocationWithViewDateWithBuffer(double easting, double northing, double bufferMeters, System.DateTime ViewDate, EnumeratorsCoordinateSystem coordinateSystem);
        
        /// <summary>
        /// The fullest point query for road data: buffer, date, coordinate system, topology level
        /// and the two filter strings, which go out as plain text with no check on the client.
        /// Unlike the matching reference lookup, it has no road number filter.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationWithViewDateWithBuff" +
            "erWithTopologyLevel", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataForLocationWithViewDateWithBuff" +
            "erWithTopologyLevelResponse")]
        RoadDataCollection GetRoadDataForLocationWithViewDateWithBufferWithTopologyLevel(double easting, double northing, double bufferMeters, System.DateTime ViewDate, EnumeratorsCoordinateSystem coordinateSystem, EnumeratorsTopologyLevel topologyLevel, string searchRoadCategories, string searchRoadStatus);
        
        /// <summary>
        /// The area query takes one request object instead of separate parameters, so all its
        /// inputs travel as a single message part.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataInArea", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataInAreaResponse")]
        RoadDataCollection GetRoadDataInArea(GetRoadDataInAreaRequest request);
        
        /// <summary>
        /// Looks up road data from a textual road reference; the string's format is not checked on
        /// the client side.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataAtReference", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataAtReferenceResponse")]
        RoadDataCollection GetRoadDataAtReference(string roadReference);
        
        /// <summary>
        /// The position is given as a link identifier plus a relative length along that link,
        /// instead of coordinates.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataAtNVDBReference", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataAtNVDBReferenceResponse")]
        RoadDataCollection GetRoadDataAtNVDBReference(string nvdbLinkID, double linkRelLen);
        
        /// <summary>
        /// The link lookup, pinned to a view date. The date parameter is named viewDate in lower
        /// case, unlike ViewDate in the location overloads, and that name is what appears in the
        /// message.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataAtNVDBReferenceWithViewDate", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataAtNVDBReferenceWithViewDateResponse" +
            "")]
        RoadDataCollection GetRoadDataAtNVDBReferenceWithViewDate(string nvdbLinkID, double linkRelLen, System.DateTime viewDate);
        
        /// <summary>
        /// Text reference lookup at a view date, with no topology level.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataAtReferenceWithViewDate", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataAtReferenceWithViewDateResponse" +
            "")]
        RoadDataCollection GetRoadDataAtReferenceWithViewDate(string roadReference, System.DateTime viewDate);
        
        /// <summary>
        /// Text reference lookup at a view date, with a topology level chosen by the caller.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataAtReferenceWithViewDateWithTopolog" +
            "yLevel", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataAtReferenceWithViewDateWithTopolog" +
            "yLevelResponse")]
        RoadDataCollection GetRoadDataAtReferenceWithViewDateWithTopologyLevel(string roadReference, System.DateTime viewDate, EnumeratorsTopologyLevel topologyLevel);
        
        /// <summary>
        /// Takes no arguments and returns a RoadAttributeCatalogue. Nothing here caches it, so
        /// every call is a full network round trip.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetCatalogue", ReplyAction="http://vegvesen.no/IRoadInfoService/GetCatalogueResponse")]
        RoadAttributeCatalogue GetCatalogue();
        
        /// <summary>
        /// Batch lookup: an array of reference strings goes in and an array of RoadReference comes
        /// out, all resolved against one view date and topology level.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/LookupRoadReferences", ReplyAction="http://vegvesen.no/IRoadInfoService/LookupRoadReferencesResponse")]
        RoadReference[] LookupRoadReferences(string[] inputReferences, System.DateTime viewDate, EnumeratorsTopologyLevel topologyLevel);
        
        /// <summary>
        /// Batch lookup that takes NVDBReference objects rather than strings, at one view date.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/LookupNVDBReferences", ReplyAction="http://vegvesen.no/IRoadInfoService/LookupNVDBReferencesResponse")]
        RoadReference[] LookupNVDBReferences(NVDBReference[] inputReferences, System.DateTime viewDate);
        
        /// <summary>
        /// Converts a link identifier and relative length into a single RoadReference, with no
        /// date.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForNVDBReference", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForNVDBReferenceResponse" +
            "")]
        RoadReference GetRoadReferenceForNVDBReference(string reflinkOID, double relLen);
        
        /// <summary>
        /// The same conversion at a chosen view date. The reply action text is split mid-word,
        /// which is only string concatenation and does not change the value.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForNVDBReferenceForViewDate", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForNVDBReferenceForViewDateResp" +
            "onse")]
        RoadReference GetRoadReferenceForNVDBReferenceForViewDate(string reflinkOID, double relLen, System.DateTime viewDate);
        
        /// <summary>
        /// Resolves a reference string to an array of RoadReference, with no date or topology
        /// level.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForReference", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForReferenceResponse")]
        RoadReference[] GetRoadReferenceForReference(string roadReference);
        
        /// <summary>
        /// Resolves a reference string at a view date and topology level.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForReferenceForViewDate", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceForReferenceForViewDateResp" +
            "onse")]
        RoadReference[] GetRoadReferenceForReferenceForViewDate(string roadReference, System.DateTime viewDate, EnumeratorsTopologyLevel topologyLevel);
        
        /// <summary>
        /// A route between two coordinate pairs at a view date, returning RouteWithData. Unlike the
        /// point queries it has no coordinate system argument, so callers cannot state which system
        /// the coordinates are in.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataAlongRouteBetweenLocations", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataAlongRouteBetweenLocationsRespons" +
            "e")]
        RouteWithData GetRoadDataAlongRouteBetweenLocations(double startEasting, double startNorthing, double endEasting, double endNorthing, System.DateTime viewDate);
        
        /// <summary>
        /// The route variant whose inputs are wrapped in a request object.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadDataAlongRoute", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadDataAlongRouteResponse")]
        RouteWithData GetRoadDataAlongRoute(GetRoadDataAlongRouteRequest request);
        
        /// <summary>
        /// A route between references that returns a RoadReference array rather than RouteWithData.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRouteBetweenNVDBReferences", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRouteBetweenNVDBReferencesResponse" +
            "")]
        RoadReference[] GetRouteBetweenNVDBReferences(GetRouteBetweenNVDBReferencesRequest request);
        
        /// <summary>
        /// A route between locations packaged in a request object; it returns references only,
        /// without attached road data.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRouteBetweenLocations", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRouteBetweenLocationsResponse")]
        RoadReference[] GetRouteBetweenLocations(GetRouteBetweenLocationsRequest request);
        
        /// <summary>
        /// History lookups return RoadPointReferenceWithTimePeriod arrays and take no view date;
        /// each element carries its own time period instead.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceHistoryForReference", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceHistoryForReferenceResponse" +
            "")]
        RoadPointReferenceWithTimePeriod[] GetRoadReferenceHistoryForReference(string roadReference);
        
        /// <summary>
        /// History for a link identifier and relative length; the length parameter is spelled
        /// rellen here.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceHistoryForNVDBReference", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceHistoryForNVDBReferenceRe" +
            "sponse")]
        RoadPointReferenceWithTimePeriod[] GetRoadReferenceHistoryForNVDBReference(string reflinkOID, double rellen);
        
        /// <summary>
        /// History for a position given as easting and northing only, with no coordinate system
        /// argument.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://vegvesen.no/IRoadInfoService/GetRoadReferenceHistoryForLocation", ReplyAction="http://vegvesen.no/IRoadInfoService/GetRoadReferenceHistoryForLocationRespon" +
            "se")]
        RoadPointReferenceWithTimePeriod[] GetRoadReferenceHistoryForLocation(double easting, double northing);
    }
    
    /// <remarks/>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class RoadInfoServiceClient : global::System.ServiceModel.ClientBase<global::Innemodul.RoadInfoService.IRoadInfoService>, global::Innemodul.RoadInfoService.IRoadInfoService {
        
        /// <remarks/>
        public RoadInfoServiceClient() {
        }

        /// <remarks/>
        public RoadInfoServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public RoadInfoServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public RoadInfoServiceClient(string endpointConfigurationName, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public RoadInfoServiceClient(global::System.ServiceModel.Channels.Binding binding, global::System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadReference GetRoadReferenceForLocationWithViewDateWithBufferWithTopologyLevel(double easting, double northing, double bufferMeters, System.DateTime ViewDate, global::Innemodul.RoadInfoService.EnumeratorsCoordinateSystem coordinateSystem, global::Innemodul.RoadInfoService.EnumeratorsTopologyLevel topologyLevel, string searchRoadCategories, string searchRoadStatus, System.Nullable<int> searchOnlyRoadNumber) {
            // base.Channel is the proxy that ClientBase creates for IRoadInfoService. The first
            // call opens the client if it was not opened already, and each call blocks until the
            // reply arrives or the binding's timeout expires. Arguments pass through unchanged,
            // including a null searchOnlyRoadNumber.
            return base.Channel.GetRoadReferenceForLocationWithViewDateWithBufferWithTopologyLevel(easting, northing, bufferMeters, ViewDate, coordinateSystem, topologyLevel, searchRoadCategories, searchRoadStatus, searchOnlyRoadNumber);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadReference GetRoadReferenceForLocation(double easting, double northing, global::Innemodul.RoadInfoService.EnumeratorsCoordinateSystem coordinateSystem) {
            // Communication errors and service faults are not caught here; they reach the caller
            // as exceptions such as CommunicationException or TimeoutException.
            return base.Channel.GetRoadReferenceForLocation(easting, northing, coordinateSystem);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadReference GetRoadReferenceForLocationWithViewDate(double easting, double northing, global::Innemodul.RoadInfoService.EnumeratorsCoordinateSystem coordinateSystem, System.DateTime ViewDate) {
            // Arguments are forwarded in the interface's order, coordinateSystem before ViewDate;
            // nothing is reordered to match the road data overloads.
            return base.Channel.GetRoadReferenceForLocationWithViewDate(easting, northing, coordinateSystem, ViewDate);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadReference GetRoadReferenceForLocationWithViewDateWithBuffer(double easting, double northing, double buffer, global::Innemodul.RoadInfoService.EnumeratorsCoordinateSystem coordinateSystem, System.DateTime ViewDate) {
            // The buffer value is forwarded unchanged, with no unit conversion or range check on
            // the client.
            return base.Channel.GetRoadReferenceForLocationWithViewDateWithBuffer(easting, northing, buffer, coordinateSystem, ViewDate);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadReference[] GetRoadReferencesForSearch(string search, global::Innemodul.RoadInfoService.EnumeratorsTopologyLevel topologyLevel, System.DateTime ViewDate) {
            // The returned array is the deserialized reply as it stands; nothing here filters or
            // sorts it.
            return base.Channel.GetRoadReferencesForSearch(search, topologyLevel, ViewDate);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadDataCollection GetRoadDataForLocation(double easting, double northing, global::Innemodul.RoadInfoService.EnumeratorsCoordinateSystem coordinateSystem) {
            // If a communication error leaves the channel faulted, later calls on this instance
            // fail as well. To recover, call Abort and construct a new client.
            return base.Channel.GetRoadDataForLocation(easting, northing, coordinateSystem);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadDataCollection GetRoadDataForLocationInBuffer(double easting, double northing, double bufferMeters, global::Innemodul.RoadInfoService.EnumeratorsCoordinateSystem coordinateSystem) {
            // A pure pass-through, so any default buffer or coordinate system must come from the
            // caller.
            return base.Channel.GetRoadDataForLocationInBuffer(easting, northing, bufferMeters, coordinateSystem);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadDataCollection GetRoadDataForLocationWithViewDate(double easting, double northing, System.DateTime ViewDate, global::Innemodul.RoadInfoService.EnumeratorsCoordinateSystem coordinateSystem) {
            // The DateTime is serialized together with its Kind. A local value and a UTC value
            // showing the same clock time therefore reach the service as different instants.
            return base.Channel.GetRoadDataForLocationWithViewDate(easting, northing, ViewDate, coordinateSystem);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadDataCollection GetRoadDataForLocationWithViewDateWithBuffer(double easting, double northing, double bufferMeters, System.DateTime ViewDate, global::Innemodul.RoadInfoService.EnumeratorsCoordinateSystem coordinateSystem) {
            // The five arguments pass through in declaration order: easting, northing, buffer,
            // date, coordinate system.
            return base.Channel.GetRoadDataForLocationWithViewDateWithBuffer(easting, northing, bufferMeters, ViewDate, coordinateSystem);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadDataCollection GetRoadDataForLocationWithViewDateWithBufferWithTopologyLevel(double easting, double northing, double bufferMeters, System.DateTime ViewDate, global::Innemodul.RoadInfoService.EnumeratorsCoordinateSystem coordinateSystem, global::Innemodul.RoadInfoService.EnumeratorsTopologyLevel topologyLevel, string searchRoadCategories, string searchRoadStatus) {
            // The two filter strings are forwarded verbatim, and a null string is passed on as
            // null rather than replaced.
            return base.Channel.GetRoadDataForLocationWithViewDateWithBufferWithTopologyLevel(easting, northing, bufferMeters, ViewDate, coordinateSystem, topologyLevel, searchRoadCategories, searchRoadStatus);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadDataCollection GetRoadDataInArea(global::Innemodul.RoadInfoService.GetRoadDataInAreaRequest request) {
            // The request object built by the caller is handed to the channel without any check.
            return base.Channel.GetRoadDataInArea(request);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadDataCollection GetRoadDataAtReference(string roadReference) {
            // One string in, one collection out; the reference text is not trimmed or normalised
            // here.
            return base.Channel.GetRoadDataAtReference(roadReference);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadDataCollection GetRoadDataAtNVDBReference(string nvdbLinkID, double linkRelLen) {
            // The link identifier and relative length are forwarded directly.
            return base.Channel.GetRoadDataAtNVDBReference(nvdbLinkID, linkRelLen);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadDataCollection GetRoadDataAtNVDBReferenceWithViewDate(string nvdbLinkID, double linkRelLen, System.DateTime viewDate) {
            // Works like the dateless link lookup, with the view date appended as the last
            // argument.
            return base.Channel.GetRoadDataAtNVDBReferenceWithViewDate(nvdbLinkID, linkRelLen, viewDate);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadDataCollection GetRoadDataAtReferenceWithViewDate(string roadReference, System.DateTime viewDate) {
            // A text reference plus a view date, forwarded unchanged.
            return base.Channel.GetRoadDataAtReferenceWithViewDate(roadReference, viewDate);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadDataCollection GetRoadDataAtReferenceWithViewDateWithTopologyLevel(string roadReference, System.DateTime viewDate, global::Innemodul.RoadInfoService.EnumeratorsTopologyLevel topologyLevel) {
            // Forwards the topology level the caller chose; no default is applied on this side.
            return base.Channel.GetRoadDataAtReferenceWithViewDateWithTopologyLevel(roadReference, viewDate, topologyLevel);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadAttributeCatalogue GetCatalogue() {
            // Each call is a separate round trip, and the catalogue result is not kept on the
            // client.
            return base.Channel.GetCatalogue();
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadReference[] LookupRoadReferences(string[] inputReferences, System.DateTime viewDate, global::Innemodul.RoadInfoService.EnumeratorsTopologyLevel topologyLevel) {
            // The whole input array is sent in one request, so a large batch becomes one large
            // message, bounded by the binding's message size limits.
            return base.Channel.LookupRoadReferences(inputReferences, viewDate, topologyLevel);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadReference[] LookupNVDBReferences(global::Innemodul.RoadInfoService.NVDBReference[] inputReferences, System.DateTime viewDate) {
            // The batch of NVDBReference objects is forwarded in a single message.
            return base.Channel.LookupNVDBReferences(inputReferences, viewDate);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadReference GetRoadReferenceForNVDBReference(string reflinkOID, double relLen) {
            // Returns a single RoadReference for the link position, as the service delivers it.
            return base.Channel.GetRoadReferenceForNVDBReference(reflinkOID, relLen);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadReference GetRoadReferenceForNVDBReferenceForViewDate(string reflinkOID, double relLen, System.DateTime viewDate) {
            // The view-dated form of the link-to-reference conversion, forwarded unchanged.
            return base.Channel.GetRoadReferenceForNVDBReferenceForViewDate(reflinkOID, relLen, viewDate);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadReference[] GetRoadReferenceForReference(string roadReference) {
            // Returns the array from the service unchanged.
            return base.Channel.GetRoadReferenceForReference(roadReference);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadReference[] GetRoadReferenceForReferenceForViewDate(string roadReference, System.DateTime viewDate, global::Innemodul.RoadInfoService.EnumeratorsTopologyLevel topologyLevel) {
            // Reference, date and topology level are forwarded in that order.
            return base.Channel.GetRoadReferenceForReferenceForViewDate(roadReference, viewDate, topologyLevel);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RouteWithData GetRoadDataAlongRouteBetweenLocations(double startEasting, double startNorthing, double endEasting, double endNorthing, System.DateTime viewDate) {
            // The four coordinates go out as start easting, start northing, end easting, end
            // northing. Swapping a pair changes the route's endpoints or its direction.
            return base.Channel.GetRoadDataAlongRouteBetweenLocations(startEasting, startNorthing, endEasting, endNorthing, viewDate);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RouteWithData GetRoadDataAlongRoute(global::Innemodul.RoadInfoService.GetRoadDataAlongRouteRequest request) {
            // The route request object is forwarded unchanged.
            return base.Channel.GetRoadDataAlongRoute(request);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadReference[] GetRouteBetweenNVDBReferences(global::Innemodul.RoadInfoService.GetRouteBetweenNVDBReferencesRequest request) {
            // The route between references is forwarded as one request object.
            return base.Channel.GetRouteBetweenNVDBReferences(request);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadReference[] GetRouteBetweenLocations(global::Innemodul.RoadInfoService.GetRouteBetweenLocationsRequest request) {
            // The route between locations is forwarded as one request object.
            return base.Channel.GetRouteBetweenLocations(request);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadPointReferenceWithTimePeriod[] GetRoadReferenceHistoryForReference(string roadReference) {
            // History for a reference string; the result covers time periods rather than one view
            // date.
            return base.Channel.GetRoadReferenceHistoryForReference(roadReference);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadPointReferenceWithTimePeriod[] GetRoadReferenceHistoryForNVDBReference(string reflinkOID, double rellen) {
            // The relative length is forwarded under the parameter name rellen.
            return base.Channel.GetRoadReferenceHistoryForNVDBReference(reflinkOID, rellen);
        }
        
        /// <remarks/>
        public global::Innemodul.RoadInfoService.RoadPointReferenceWithTimePeriod[] GetRoadReferenceHistoryForLocation(double easting, double northing) {
            // Like every method in this client, it adds no logic beyond the channel call. Any
            // change in behaviour therefore has to come from the service or from the binding
            // configuration.
            return base.Channel.GetRoadReferenceHistoryForLocation(easting, northing);
        }
    }
}
