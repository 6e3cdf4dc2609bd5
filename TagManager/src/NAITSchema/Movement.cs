namespace NAITSchema {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="MovementUpdate", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    public class MovementUpdate : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private string ActionRequiredField;
        
        private string NaitTransactionIdentifierField;
        
        private string NAITRFIDField;
        
        private string NAITVisualTagIDField;
        
        private string SendingNAITNumberField;
        
        private string ReceivingNAITNumberField;
        
        private string PreviousDateSentField;
        
        private string UpdatedDateSentField;
        
        private string PreviousDateReceivedField;
        
        private string UpdatedDateReceivedField;
        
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
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=1)]
        public string ActionRequired {
            get {
                return this.ActionRequiredField;
            }
            set {
                this.ActionRequiredField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=2)]
        public string NaitTransactionIdentifier {
            get {
                return this.NaitTransactionIdentifierField;
            }
            set {
                this.NaitTransactionIdentifierField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string NAITRFID {
            get {
                return this.NAITRFIDField;
            }
            set {
                this.NAITRFIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public string NAITVisualTagID {
            get {
                return this.NAITVisualTagIDField;
            }
            set {
                this.NAITVisualTagIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=5)]
        public string SendingNAITNumber {
            get {
                return this.SendingNAITNumberField;
            }
            set {
                this.SendingNAITNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=6)]
        public string ReceivingNAITNumber {
            get {
                return this.ReceivingNAITNumberField;
            }
            set {
                this.ReceivingNAITNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string PreviousDateSent {
            get {
                return this.PreviousDateSentField;
            }
            set {
                this.PreviousDateSentField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string UpdatedDateSent {
            get {
                return this.UpdatedDateSentField;
            }
            set {
                this.UpdatedDateSentField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string PreviousDateReceived {
            get {
                return this.PreviousDateReceivedField;
            }
            set {
                this.PreviousDateReceivedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string UpdatedDateReceived {
            get {
                return this.UpdatedDateReceivedField;
            }
            set {
                this.UpdatedDateReceivedField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ErrorExemptMovementUpdate", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class ErrorExemptMovementUpdate : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private int SubmittedRecordSequenceNumberField;
        
        private int ErrorCodeField;
        
        private string ErrorDescField;
        
        private ExemptMovementUpdate ExemptMovementUpdateField;
        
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
        public ExemptMovementUpdate ExemptMovementUpdate {
            get {
                return this.ExemptMovementUpdateField;
            }
            set {
                this.ExemptMovementUpdateField = value;
            }
        }
    }
}
