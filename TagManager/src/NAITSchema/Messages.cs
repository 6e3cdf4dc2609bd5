namespace NAITSchema {


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="KillUploadRequest", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class KillUploadRequest : object, System.Runtime.Serialization.IExtensibleDataObject {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private ListOfKillRecord KillRecordsField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public ListOfKillRecord KillRecords {
            get {
                return this.KillRecordsField;
            }
            set {
                this.KillRecordsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfKillRecord", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ItemName="KillRecord")]
    public class ListOfKillRecord : System.Collections.Generic.List<NAITSchema.KillRecord> {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="KillUploadResponse", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class KillUploadResponse : object, System.Runtime.Serialization.IExtensibleDataObject {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private ErrorKillRecordsType ErrorKillRecordsField;

        private SuccessKillRecordsType SuccessKillRecordsField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public ErrorKillRecordsType ErrorKillRecords {
            get {
                return this.ErrorKillRecordsField ?? (this.ErrorKillRecordsField = new ErrorKillRecordsType());
            }
            set {
                this.ErrorKillRecordsField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public SuccessKillRecordsType SuccessKillRecords {
            get {
                return this.SuccessKillRecordsField ?? (this.SuccessKillRecordsField = new SuccessKillRecordsType());
            }
            set {
                this.SuccessKillRecordsField = value;
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="KillUploadResponse.ErrorKillRecordsType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/", ItemName="ErrorKillRecord")]
        public class ErrorKillRecordsType : System.Collections.Generic.List<NAITSchema.ErrorKillRecord> {
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="KillUploadResponse.SuccessKillRecordsType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/", ItemName="SuccessKillRecord")]
        public class SuccessKillRecordsType : System.Collections.Generic.List<NAITSchema.SuccessKillRecord> {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="MovementUploadRequest", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class MovementUploadRequest : object, System.Runtime.Serialization.IExtensibleDataObject {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private ListOfMovements MovementsField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public ListOfMovements Movements {
            get {
                return this.MovementsField;
            }
            set {
                this.MovementsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfMovements", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ItemName="Movement")]
    public class ListOfMovements : System.Collections.Generic.List<NAITSchema.Movement> {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="MovementUploadResponse", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class MovementUploadResponse : object, System.Runtime.Serialization.IExtensibleDataObject {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private ErrorMovementUploadType ErrorMovementUploadField;

        private SuccessMovementUploadType SuccessMovementUploadField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public ErrorMovementUploadType ErrorMovementUpload {
            get {
                return this.ErrorMovementUploadField ?? (this.ErrorMovementUploadField = new ErrorMovementUploadType());
            }
            set {
                this.ErrorMovementUploadField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public SuccessMovementUploadType SuccessMovementUpload {
            get {
                return this.SuccessMovementUploadField ?? (this.SuccessMovementUploadField = new SuccessMovementUploadType());
            }
            set {
                this.SuccessMovementUploadField = value;
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="MovementUploadResponse.ErrorMovementUploadType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/", ItemName="ErrorMovementUpload")]
        public class ErrorMovementUploadType : System.Collections.Generic.List<NAITSchema.ErrorMovementUpload> {
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="MovementUploadResponse.SuccessMovementUploadType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/", ItemName="SuccessMovementUpload")]
        public class SuccessMovementUploadType : System.Collections.Generic.List<NAITSchema.SuccessMovementUpload> {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ReplaceTagsRequest", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class ReplaceTagsRequest : object, System.Runtime.Serialization.IExtensibleDataObject {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private ListOfReplaceTag ReplaceTagsField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public ListOfReplaceTag ReplaceTags {
            get {
                return this.ReplaceTagsField;
            }
            set {
                this.ReplaceTagsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfReplaceTag", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ItemName="ReplaceTag")]
    public class ListOfReplaceTag : System.Collections.Generic.List<NAITSchema.ReplaceTag> {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ReplaceTagsResponse", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class ReplaceTagsResponse : object, System.Runtime.Serialization.IExtensibleDataObject {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private ErrorTagRecordsType ErrorTagRecordsField;

        private SuccessTagRecordsType SuccessTagRecordsField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public ErrorTagRecordsType ErrorTagRecords {
            get {
                return this.ErrorTagRecordsField;
            }
            set {
                this.ErrorTagRecordsField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public SuccessTagRecordsType SuccessTagRecords {
            get {
                return this.SuccessTagRecordsField;
            }
            set {
                this.SuccessTagRecordsField = value;
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ReplaceTagsResponse.ErrorTagRecordsType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/", ItemName="ErrorReplaceTagRecord")]
        public class ErrorTagRecordsType : System.Collections.Generic.List<NAITSchema.ErrorReplaceTagRecord> {
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ReplaceTagsResponse.SuccessTagRecordsType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/", ItemName="SuccessTagRecord")]
        public class SuccessTagRecordsType : System.Collections.Generic.List<NAITSchema.SuccessTagRecord> {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateAnimalsRequest", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class UpdateAnimalsRequest : object, System.Runtime.Serialization.IExtensibleDataObject {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private ListOfAnimalUpdate AnimalsUpdateField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public ListOfAnimalUpdate AnimalsUpdate {
            get {
                return this.AnimalsUpdateField;
            }
            set {
                this.AnimalsUpdateField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfAnimalUpdate", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ItemName="AnimalUpdate")]
    public class ListOfAnimalUpdate : System.Collections.Generic.List<NAITSchema.AnimalUpdate> {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AnimalUpdate", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    public class AnimalUpdate : object, System.Runtime.Serialization.IExtensibleDataObject {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private string NAITRFIDField;

        private int NAITNumberCurrentLocationField;

        private MissingDetailsType MissingDetailsField;

        private string DateOfDeathField;

        private System.Nullable<bool> SlaughterField;

        private string DisposalMethodField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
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

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=1)]
        public int NAITNumberCurrentLocation {
            get {
                return this.NAITNumberCurrentLocationField;
            }
            set {
                this.NAITNumberCurrentLocationField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public MissingDetailsType MissingDetails {
            get {
                return this.MissingDetailsField;
            }
            set {
                this.MissingDetailsField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string DateOfDeath {
            get {
                return this.DateOfDeathField;
            }
            set {
                this.DateOfDeathField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public System.Nullable<bool> Slaughter {
            get {
                return this.SlaughterField;
            }
            set {
                this.SlaughterField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string DisposalMethod {
            get {
                return this.DisposalMethodField;
            }
            set {
                this.DisposalMethodField = value;
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="AnimalUpdate.MissingDetailsType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
        public class MissingDetailsType : object, System.Runtime.Serialization.IExtensibleDataObject {

            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

            private string MissingDateField;

            private string FoundDateField;

            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }

            [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
            public string MissingDate {
                get {
                    return this.MissingDateField;
                }
                set {
                    this.MissingDateField = value;
                }
            }

            [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
            public string FoundDate {
                get {
                    return this.FoundDateField;
                }
                set {
                    this.FoundDateField = value;
                }
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateAnimalsResponse", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class UpdateAnimalsResponse : object, System.Runtime.Serialization.IExtensibleDataObject {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private ErrorUpdateAnimalsType ErrorUpdateAnimalsField;

        private UpdatedAnimalsType UpdatedAnimalsField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public ErrorUpdateAnimalsType ErrorUpdateAnimals {
            get {
                return this.ErrorUpdateAnimalsField ?? (this.ErrorUpdateAnimalsField = new ErrorUpdateAnimalsType());
            }
            set {
                this.ErrorUpdateAnimalsField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public UpdatedAnimalsType UpdatedAnimals {
            get {
                return this.UpdatedAnimalsField ?? (this.UpdatedAnimalsField = new UpdatedAnimalsType());
            }
            set {
                this.UpdatedAnimalsField = value;
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="UpdateAnimalsResponse.ErrorUpdateAnimalsType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/", ItemName="ErrorUpdateAnimalRecord")]
        public class ErrorUpdateAnimalsType : System.Collections.Generic.List<NAITSchema.ErrorUpdateAnimalRecord> {
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="UpdateAnimalsResponse.UpdatedAnimalsType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/", ItemName="SuccessUpdateAnimalRecord")]
        public class UpdatedAnimalsType : System.Collections.Generic.List<NAITSchema.SuccessUpdateAnimalRecord> {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ErrorUpdateAnimalRecord", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class ErrorUpdateAnimalRecord : object, System.Runtime.Serialization.IExtensibleDataObject {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private int SubmittedRecordSequenceNumberField;

        private string ErrorDescField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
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

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=1)]
        public string ErrorDesc {
            get {
                return this.ErrorDescField;
            }
            set {
                this.ErrorDescField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SuccessUpdateAnimalRecord", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class SuccessUpdateAnimalRecord : object, System.Runtime.Serialization.IExtensibleDataObject {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private int SubmittedRecordSequenceNumberField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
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
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RegisterAnimalsRequest", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class RegisterAnimalsRequest : object, System.Runtime.Serialization.IExtensibleDataObject {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private ListOfTagRecord TagRecordsField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public ListOfTagRecord TagRecords {
            get {
                return this.TagRecordsField;
            }
            set {
                this.TagRecordsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfTagRecord", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ItemName="TagRecord")]
    public class ListOfTagRecord : System.Collections.Generic.List<NAITSchema.TagRecord> {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RegisterAnimalsResponse", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class RegisterAnimalsResponse : object, System.Runtime.Serialization.IExtensibleDataObject {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        private ErrorTagRecordsType ErrorTagRecordsField;

        private SuccessTagRecordsType SuccessTagRecordsField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public ErrorTagRecordsType ErrorTagRecords {
            get {
                return this.ErrorTagRecordsField;
            }
            set {
                this.ErrorTagRecordsField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public SuccessTagRecordsType SuccessTagRecords {
            get {
                return this.SuccessTagRecordsField;
            }
            set {
                this.SuccessTagRecordsField = value;
            }
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="RegisterAnimalsResponse.ErrorTagRecordsType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/", ItemName="ErrorTagRecord")]
        public class ErrorTagRecordsType : System.Collections.Generic.List<NAITSchema.ErrorTagRecord> {
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="RegisterAnimalsResponse.SuccessTagRecordsType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/", ItemName="SuccessTagRecord")]
        public class SuccessTagRecordsType : System.Collections.Generic.List<NAITSchema.SuccessTagRecord> {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="CarcaseDiseaseStatusList", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ItemName="CarcaseDiseaseStatus")]
    public class CarcaseDiseaseStatusList : System.Collections.Generic.List<string> {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="AnimalEnquiryRecord", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class AnimalEnquiryRecord : object, System.Runtime.Serialization.IExtensibleDataObject {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="CapitalStock", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    public class CapitalStock : object, System.Runtime.Serialization.IExtensibleDataObject {

        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
}
