namespace Innemodul.VisVegInfoSrv {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="VisVegInfoSrv.IRoadInfoService")]
    public interface IRoadInfoService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoadInfoService/GetRoadDataForLocation", ReplyAction="http://tempuri.org/IRoadInfoService/GetRoadDataForLocationResponse")]
        Innemodul.VisVegInfoSrv.RoadDataCollection GetRoadDataForLocation(double easting, double northing, Innemodul.VisVegInfoSrv.EnumeratorsCoordinateSystem coordinateSystem);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoadInfoService/GetRoadDataForLocationInBuffer", ReplyAction="http://tempuri.org/IRoadInfoService/GetRoadDataForLocationInBufferResponse")]
        Innemodul.VisVegInfoSrv.RoadDataCollection GetRoadDataForLocationInBuffer(double easting, double northing, double bufferMeters, Innemodul.VisVegInfoSrv.EnumeratorsCoordinateSystem coordinateSystem);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoadInfoService/GetRoadDataForLocationWithViewDate", ReplyAction="http://tempuri.org/IRoadInfoService/GetRoadDataForLocationWithViewDateResponse")]
        Innemodul.VisVegInfoSrv.RoadDataCollection GetRoadDataForLocationWithViewDate(double easting, double northing, System.DateTime ViewDate, Innemodul.VisVegInfoSrv.EnumeratorsCoordinateSystem coordinateSystem);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoadInfoService/GetRoadDataForLocationWithViewDateWithBuffer", ReplyAction="http://tempuri.org/IRoadInfoService/GetRoadDataForLocationWithViewDateWithBufferR" +
            "esponse")]
        Innemodul.VisVegInfoSrv.RoadDataCollection GetRoadDataForLocationWithViewDateWithBuffer(double easting, double northing, double bufferMeters, System.DateTime ViewDate, Innemodul.VisVegInfoSrv.EnumeratorsCoordinateSystem coordinateSystem);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoadInfoService/GetRoadDataForLocationWithViewDateWithBufferWithTopo" +
            "logyLevel", ReplyAction="http://tempuri.org/IRoadInfoService/GetRoadDataForLocationWithViewDateWithBufferWithTopologyL" +
            "evelResponse")]
        Innemodul.VisVegInfoSrv.RoadDataCollection GetRoadDataForLocationWithViewDateWithBufferWithTopologyLevel(double easting, double northing, double bufferMeters, System.DateTime ViewDate, Innemodul.VisVegInfoSrv.EnumeratorsCoordinateSystem coordinateSystem, Innemodul.VisVegInfoSrv.EnumeratorsTopologyLevel topologyLevel, string searchRoadCategories, string searchRoadStatus);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoadInfoService/GetRoadDataInArea", ReplyAction="http://tempuri.org/IRoadInfoService/GetRoadDataInAreaResponse")]
        Innemodul.VisVegInfoSrv.RoadDataCollection GetRoadDataInArea(Innemodul.VisVegInfoSrv.GetRoadDataInAreaRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoadInfoService/GetRoadDataAtReference", ReplyAction="http://tempuri.org/IRoadInfoService/GetRoadDataAtReferenceResponse")]
        Innemodul.VisVegInfoSrv.RoadDataCollection GetRoadDataAtReference(string roadReference);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoadInfoService/GetRoadDataAtReferenceWithViewDate", ReplyAction="http://tempuri.org/IRoadInfoService/GetRoadDataAtReferenceWithViewDateResponse")]
        Innemodul.VisVegInfoSrv.RoadDataCollection GetRoadDataAtReferenceWithViewDate(string roadReference, System.DateTime viewDate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoadInfoService/GetRoadDataAtReferenceWithViewDateWithTopologyLevel" +
            "", ReplyAction="http://tempuri.org/IRoadInfoService/GetRoadDataAtReferenceWithViewDateWithTopologyLevelResponse" +
            "")]
        Innemodul.VisVegInfoSrv.RoadDataCollection GetRoadDataAtReferenceWithViewDateWithTopologyLevel(string roadReference, System.DateTime viewDate, Innemodul.VisVegInfoSrv.EnumeratorsTopologyLevel topologyLevel);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoadInfoService/GetCatalogue", ReplyAction="http://tempuri.org/IRoadInfoService/GetCatalogueResponse")]
        Innemodul.VisVegInfoSrv.RoadAttributeCatalogue GetCatalogue();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoadInfoService/LookupRoadReferences", ReplyAction="http://tempuri.org/IRoadInfoService/LookupRoadReferencesResponse")]
        Innemodul.VisVegInfoSrv.RoadReference[] LookupRoadReferences(string[] inputReferences, System.DateTime viewDate, Innemodul.VisVegInfoSrv.EnumeratorsTopologyLevel topologyLevel);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRoadInfoService/LookupNVDBReferences", ReplyAction="http://tempuri.org/IRoadInfoService/LookupNVDBReferencesResponse")]
        Innemodul.VisVegInfoSrv.RoadReference[] LookupNVDBReferences(Innemodul.VisVegInfoSrv.NVDBReference[] inputReferences, System.DateTime viewDate);
    }
}
