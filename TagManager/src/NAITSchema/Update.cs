namespace NAITSchema {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SuccessMovementUpdate", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class SuccessMovementUpdate : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private int SubmittedRecordSequenceNumberField;
        
        private bool SuccessField;
        
        private WarningsType WarningsField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ExternalRecordReference {
            get {
                return this.ExternalRecordReferenceField;
            }
            set {
                this.ExternalRecordReferenceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int SubmittedRecordSequenceNumber {
            get {
                return this.SubmittedRecordSequenceNumberField;
            }
            set {
                this.SubmittedRecordSequenceNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool Success {
            get {
                return this.SuccessField;
            }
            set {
                this.SuccessField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public WarningsType Warnings {
            get {
                return this.WarningsField;
            }
            set {
                this.WarningsField = value;
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="SuccessMovementUpdate.WarningsType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/", ItemName="Warning")]
        public class WarningsType : System.Collections.Generic.List<string> {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ErrorMovementUpdate", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class ErrorMovementUpdate : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private int SubmittedRecordSequenceNumberField;
        
        private int ErrorCodeField;
        
        private string ErrorDescField;
        
        private MovementUpdate MovementUpdateField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ExternalRecordReference {
            get {
                return this.ExternalRecordReferenceField;
            }
            set {
                this.ExternalRecordReferenceField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int SubmittedRecordSequenceNumber {
            get {
                return this.SubmittedRecordSequenceNumberField;
            }
            set {
                this.SubmittedRecordSequenceNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public int ErrorCode {
            get {
                return this.ErrorCodeField;
            }
            set {
                this.ErrorCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=3)]
        public string ErrorDesc {
            get {
                return this.ErrorDescField;
            }
            set {
                this.ErrorDescField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=4)]
        public MovementUpdate MovementUpdate {
            get {
                return this.MovementUpdateField;
            }
            set {
                this.MovementUpdateField = value;
            }
        }
    }
}
