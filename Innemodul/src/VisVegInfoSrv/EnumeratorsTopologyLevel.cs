namespace Innemodul.VisVegInfoSrv {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Enumerators.TopologyLevel", Namespace="http://schemas.datacontract.org/2004/07/RoadInfoServiceContracts")]
    public enum EnumeratorsTopologyLevel : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Overview = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Roadway = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Lane = 2,
    }
}
