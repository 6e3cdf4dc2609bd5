namespace NAITSchema {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ManageTagRecord", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    public class ManageTagRecord : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private string ManufacturerReferenceNumberField;
        
        private string NAITRFIDField;
        
        private string NAITVisualTagIDField;
        
        private string ActionRequiredField;
        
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
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ManufacturerReferenceNumber {
            get {
                return this.ManufacturerReferenceNumberField;
            }
            set {
                this.ManufacturerReferenceNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string NAITRFID {
            get {
                return this.NAITRFIDField;
            }
            set {
                this.NAITRFIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string NAITVisualTagID {
            get {
                return this.NAITVisualTagIDField;
            }
            set {
                this.NAITVisualTagIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=4)]
        public string ActionRequired {
            get {
                return this.ActionRequiredField;
            }
            set {
                this.ActionRequiredField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ErrorReplaceTagRecord", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class ErrorReplaceTagRecord : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private int SubmittedRecordSequenceNumberField;
        
        private int ErrorCodeField;
        
        private string ErrorDescField;
        
        private ReplaceTag ReplaceTagField;
        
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
        public ReplaceTag ReplaceTag {
            get {
                return this.ReplaceTagField;
            }
            set {
                this.ReplaceTagField = value;
            }
        }
    }
}
