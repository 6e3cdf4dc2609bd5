namespace NAITSchema {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="NextVisualTagEnquiry", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class NextVisualTagEnquiry : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private string AHBHerdIDField;
        
        private string ParticipantCodeField;
        
        private System.Nullable<int> NAITNumberField;
        
        private System.Nullable<int> YearField;
        
        private System.Nullable<int> MinimumContiguousSequenceLengthField;
        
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
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string AHBHerdID {
            get {
                return this.AHBHerdIDField;
            }
            set {
                this.AHBHerdIDField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string ParticipantCode {
            get {
                return this.ParticipantCodeField;
            }
            set {
                this.ParticipantCodeField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public System.Nullable<int> NAITNumber {
            get {
                return this.NAITNumberField;
            }
            set {
                this.NAITNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public System.Nullable<int> Year {
            get {
                return this.YearField;
            }
            set {
                this.YearField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public System.Nullable<int> MinimumContiguousSequenceLength {
            get {
                return this.MinimumContiguousSequenceLengthField;
            }
            set {
                this.MinimumContiguousSequenceLengthField = value;
            }
        }
    }
}
