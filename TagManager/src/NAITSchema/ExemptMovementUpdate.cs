namespace NAITSchema {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ExemptMovementUpdate", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    public class ExemptMovementUpdate : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private string ActionRequiredField;
        
        private string NaitTransactionIdentifierField;
        
        private string ExemptCategoryField;
        
        private int ExemptAnimalCountField;
        
        private string SendingNAITNumberField;
        
        private string ReceivingNAITNumberField;
        
        private string DateSentField;
        
        private string DateReceivedField;
        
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
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=3)]
        public string ExemptCategory {
            get {
                return this.ExemptCategoryField;
            }
            set {
                this.ExemptCategoryField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=4)]
        public int ExemptAnimalCount {
            get {
                return this.ExemptAnimalCountField;
            }
            set {
                this.ExemptAnimalCountField = value;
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
        public string DateSent {
            get {
                return this.DateSentField;
            }
            set {
                this.DateSentField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string DateReceived {
            get {
                return this.DateReceivedField;
            }
            set {
                this.DateReceivedField = value;
            }
        }
    }
}
