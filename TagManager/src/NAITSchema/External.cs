namespace NAITSchema {
    using System.ServiceModel;
    using System.Runtime.Serialization;
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FateType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    public enum FateType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Slaughter = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Died = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Gender", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    public enum Gender : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        M = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        F = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        N = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Null = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://AnimalTraceCSI.nait.co.nz/", ConfigurationName="IExternal")]
    public interface IExternal {
        
        [System.ServiceModel.OperationContractAttribute(Action="*", ReplyAction="*")]
        System.ServiceModel.Channels.Message Operation(System.ServiceModel.Channels.Message request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="TagType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    public enum TagType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RFID = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VisualID = 1,
    }
}
