namespace NAITSchema {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TagRecord", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    public class TagRecord : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private string IssueDateField;

        private string NAITRFIDField;
        
        private string NAITVisualTagIDField;
        
        private System.Nullable<int> AHBHerdIDField;
        
        private string LICOrParticipantCodeField;
        
        private System.Nullable<int> NAITNumberField;
        
        private bool DuplicateTagFlagField;
        
        private string TagCategoryField;
        
        private string ManufacturerReferenceNumberField;
        
        private string TypeATagProductCodeField;
        
        private string TypeBTagProductCodeField;
        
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
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string IssueDate {
            get {
                return this.IssueDateField;
            }
            set {
                this.IssueDateField = value;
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
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string NAITVisualTagID {
            get {
                return this.NAITVisualTagIDField;
            }
            set {
                this.NAITVisualTagIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public System.Nullable<int> AHBHerdID {
            get {
                return this.AHBHerdIDField;
            }
            set {
                this.AHBHerdIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string LICOrParticipantCode {
            get {
                return this.LICOrParticipantCodeField;
            }
            set {
                this.LICOrParticipantCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public System.Nullable<int> NAITNumber {
            get {
                return this.NAITNumberField;
            }
            set {
                this.NAITNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=7)]
        public bool DuplicateTagFlag {
            get {
                return this.DuplicateTagFlagField;
            }
            set {
                this.DuplicateTagFlagField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=8)]
        public string TagCategory {
            get {
                return this.TagCategoryField;
            }
            set {
                this.TagCategoryField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string ManufacturerReferenceNumber {
            get {
                return this.ManufacturerReferenceNumberField;
            }
            set {
                this.ManufacturerReferenceNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string TypeATagProductCode {
            get {
                return this.TypeATagProductCodeField;
            }
            set {
                this.TypeATagProductCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public string TypeBTagProductCode {
            get {
                return this.TypeBTagProductCodeField;
            }
            set {
                this.TypeBTagProductCodeField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ErrorManageTagRecord", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class ErrorManageTagRecord : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private int SubmittedRecordSequenceNumberField;
        
        private int ErrorCodeField;
        
        private string ErrorDescField;
        
        private ManageTagRecord ManageTagRecordField;
        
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
        public ManageTagRecord ManageTagRecord {
            get {
                return this.ManageTagRecordField;
            }
            set {
                this.ManageTagRecordField = value;
            }
        }
    }
}
