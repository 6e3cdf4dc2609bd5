namespace NAITSchema {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PICA", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    public class PICA : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private string AccountTypeField;
        
        private string TitleField;
        
        private string FirstNameField;
        
        private string LastNameField;
        
        private string PhysicalAddressLine1Field;
        
        private string PhysicalAddressLine2Field;
        
        private string PhysicalAddressLine3Field;
        
        private string PhysicalAddressLine4Field;
        
        private string PhysicalAddressLine5Field;
        
        private string PostalAddressLine1Field;
        
        private string PostalAddressLine2Field;
        
        private string PostalAddressLine3Field;
        
        private string PostalAddressLine4Field;
        
        private string PostalAddressLine5Field;
        
        private string EmailField;
        
        private NAITSchema.PICA.PhoneNumbersType PhoneNumbersField;
        
        private string DateOfBirthField;
        
        private bool ConfirmationInformationIsCorrectField;
        
        private string TradingNameField;
        
        private string EmailNotificationTypeField;
        
        private NAITSchema.PICA.PICALocationsType PICALocationsField;
        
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
                if ((object.ReferenceEquals(this.ExternalRecordReferenceField, value) != true)) {
                    this.ExternalRecordReferenceField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=1)]
        public string AccountType {
            get {
                return this.AccountTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.AccountTypeField, value) != true)) {
                    this.AccountTypeField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=2)]
        public string Title {
            get {
                return this.TitleField;
            }
            set {
                if ((object.ReferenceEquals(this.TitleField, value) != true)) {
                    this.TitleField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=3)]
        public string FirstName {
            get {
                return this.FirstNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FirstNameField, value) != true)) {
                    this.FirstNameField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=4)]
        public string LastName {
            get {
                return this.LastNameField;
            }
            set {
                if ((object.ReferenceEquals(this.LastNameField, value) != true)) {
                    this.LastNameField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string PhysicalAddressLine1 {
            get {
                return this.PhysicalAddressLine1Field;
            }
            set {
                if ((object.ReferenceEquals(this.PhysicalAddressLine1Field, value) != true)) {
                    this.PhysicalAddressLine1Field = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=6)]
        public string PhysicalAddressLine2 {
            get {
                return this.PhysicalAddressLine2Field;
            }
            set {
                if ((object.ReferenceEquals(this.PhysicalAddressLine2Field, value) != true)) {
                    this.PhysicalAddressLine2Field = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=7)]
        public string PhysicalAddressLine3 {
            get {
                return this.PhysicalAddressLine3Field;
            }
            set {
                if ((object.ReferenceEquals(this.PhysicalAddressLine3Field, value) != true)) {
                    this.PhysicalAddressLine3Field = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=8)]
        public string PhysicalAddressLine4 {
            get {
                return this.PhysicalAddressLine4Field;
            }
            set {
                if ((object.ReferenceEquals(this.PhysicalAddressLine4Field, value) != true)) {
                    this.PhysicalAddressLine4Field = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=9)]
        public string PhysicalAddressLine5 {
            get {
                return this.PhysicalAddressLine5Field;
            }
            set {
                if ((object.ReferenceEquals(this.PhysicalAddressLine5Field, value) != true)) {
                    this.PhysicalAddressLine5Field = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string PostalAddressLine1 {
            get {
                return this.PostalAddressLine1Field;
            }
            set {
                if ((object.ReferenceEquals(this.PostalAddressLine1Field, value) != true)) {
                    this.PostalAddressLine1Field = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=11)]
        public string PostalAddressLine2 {
            get {
                return this.PostalAddressLine2Field;
            }
            set {
                if ((object.ReferenceEquals(this.PostalAddressLine2Field, value) != true)) {
                    this.PostalAddressLine2Field = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=12)]
        public string PostalAddressLine3 {
            get {
                return this.PostalAddressLine3Field;
            }
            set {
                if ((object.ReferenceEquals(this.PostalAddressLine3Field, value) != true)) {
                    this.PostalAddressLine3Field = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=13)]
        public string PostalAddressLine4 {
            get {
                return this.PostalAddressLine4Field;
            }
            set {
                if ((object.ReferenceEquals(this.PostalAddressLine4Field, value) != true)) {
                    this.PostalAddressLine4Field = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=14)]
        public string PostalAddressLine5 {
            get {
                return this.PostalAddressLine5Field;
            }
            set {
                if ((object.ReferenceEquals(this.PostalAddressLine5Field, value) != true)) {
                    this.PostalAddressLine5Field = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public string Email {
            get {
                return this.EmailField;
            }
            set {
                if ((object.ReferenceEquals(this.EmailField, value) != true)) {
                    this.EmailField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=16)]
        public NAITSchema.PICA.PhoneNumbersType PhoneNumbers {
            get {
                return this.PhoneNumbersField;
            }
            set {
                if ((object.ReferenceEquals(this.PhoneNumbersField, value) != true)) {
                    this.PhoneNumbersField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=17)]
        public string DateOfBirth {
            get {
                return this.DateOfBirthField;
            }
            set {
                if ((object.ReferenceEquals(this.DateOfBirthField, value) != true)) {
                    this.DateOfBirthField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=18)]
        public bool ConfirmationInformationIsCorrect {
            get {
                return this.ConfirmationInformationIsCorrectField;
            }
            set {
                if ((this.ConfirmationInformationIsCorrectField.Equals(value) != true)) {
                    this.ConfirmationInformationIsCorrectField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=19)]
        public string TradingName {
            get {
                return this.TradingNameField;
            }
            set {
                if ((object.ReferenceEquals(this.TradingNameField, value) != true)) {
                    this.TradingNameField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=20)]
        public string EmailNotificationType {
            get {
                return this.EmailNotificationTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.EmailNotificationTypeField, value) != true)) {
                    this.EmailNotificationTypeField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=21)]
        public NAITSchema.PICA.PICALocationsType PICALocations {
            get {
                return this.PICALocationsField;
            }
            set {
                if ((object.ReferenceEquals(this.PICALocationsField, value) != true)) {
                    this.PICALocationsField = value;
                }
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="PICA.PhoneNumbersType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ItemName="PhoneNumber")]
        public class PhoneNumbersType : System.Collections.Generic.List<NAITSchema.PhoneNumber> {
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="PICA.PICALocationsType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ItemName="PICALocation")]
        public class PICALocationsType : System.Collections.Generic.List<NAITSchema.PICALocation> {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PhoneNumber", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    public class PhoneNumber : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string PhoneTypeField;
        
        private string PrefixField;
        
        private string NumberField;
        
        private bool PreferredContactNumberField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string PhoneType {
            get {
                return this.PhoneTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.PhoneTypeField, value) != true)) {
                    this.PhoneTypeField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string Prefix {
            get {
                return this.PrefixField;
            }
            set {
                if ((object.ReferenceEquals(this.PrefixField, value) != true)) {
                    this.PrefixField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=2)]
        public string Number {
            get {
                return this.NumberField;
            }
            set {
                if ((object.ReferenceEquals(this.NumberField, value) != true)) {
                    this.NumberField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=3)]
        public bool PreferredContactNumber {
            get {
                return this.PreferredContactNumberField;
            }
            set {
                if ((this.PreferredContactNumberField.Equals(value) != true)) {
                    this.PreferredContactNumberField = value;
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PICALocation", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    public class PICALocation : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private NAITSchema.PICALocation.FOLFarmIdsType FOLFarmIdsField;
        
        private NAITSchema.PICALocation.MeatProcessorLicencesType MeatProcessorLicencesField;
        
        private NAITSchema.ListOfIndustryCode IndustryCodesField;
        
        private string PropertyNameField;
        
        private string LocationTypeField;
        
        private bool ConfirmationToActOnBehalfofPICAField;
        
        private NAITSchema.PICALocation.ProductionTypesType ProductionTypesField;
        
        private NAITSchema.PICALocation.CapitalStockType CapitalStockField;
        
        private bool PigsAtLocationField;
        
        private bool SheepAtLocationField;
        
        private bool OtherAnimalsAtLocationField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public NAITSchema.PICALocation.FOLFarmIdsType FOLFarmIds {
            get {
                return this.FOLFarmIdsField;
            }
            set {
                if ((object.ReferenceEquals(this.FOLFarmIdsField, value) != true)) {
                    this.FOLFarmIdsField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public NAITSchema.PICALocation.MeatProcessorLicencesType MeatProcessorLicences {
            get {
                return this.MeatProcessorLicencesField;
            }
            set {
                if ((object.ReferenceEquals(this.MeatProcessorLicencesField, value) != true)) {
                    this.MeatProcessorLicencesField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public NAITSchema.ListOfIndustryCode IndustryCodes {
            get {
                return this.IndustryCodesField;
            }
            set {
                if ((object.ReferenceEquals(this.IndustryCodesField, value) != true)) {
                    this.IndustryCodesField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=3)]
        public string PropertyName {
            get {
                return this.PropertyNameField;
            }
            set {
                if ((object.ReferenceEquals(this.PropertyNameField, value) != true)) {
                    this.PropertyNameField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=4)]
        public string LocationType {
            get {
                return this.LocationTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.LocationTypeField, value) != true)) {
                    this.LocationTypeField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=5)]
        public bool ConfirmationToActOnBehalfofPICA {
            get {
                return this.ConfirmationToActOnBehalfofPICAField;
            }
            set {
                if ((this.ConfirmationToActOnBehalfofPICAField.Equals(value) != true)) {
                    this.ConfirmationToActOnBehalfofPICAField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public NAITSchema.PICALocation.ProductionTypesType ProductionTypes {
            get {
                return this.ProductionTypesField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductionTypesField, value) != true)) {
                    this.ProductionTypesField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public NAITSchema.PICALocation.CapitalStockType CapitalStock {
            get {
                return this.CapitalStockField;
            }
            set {
                if ((object.ReferenceEquals(this.CapitalStockField, value) != true)) {
                    this.CapitalStockField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=8)]
        public bool PigsAtLocation {
            get {
                return this.PigsAtLocationField;
            }
            set {
                if ((this.PigsAtLocationField.Equals(value) != true)) {
                    this.PigsAtLocationField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=9)]
        public bool SheepAtLocation {
            get {
                return this.SheepAtLocationField;
            }
            set {
                if ((this.SheepAtLocationField.Equals(value) != true)) {
                    this.SheepAtLocationField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=10)]
        public bool OtherAnimalsAtLocation {
            get {
                return this.OtherAnimalsAtLocationField;
            }
            set {
                if ((this.OtherAnimalsAtLocationField.Equals(value) != true)) {
                    this.OtherAnimalsAtLocationField = value;
                }
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="PICALocation.FOLFarmIdsType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ItemName="FOLFarmId")]
        public class FOLFarmIdsType : System.Collections.Generic.List<string> {
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="PICALocation.MeatProcessorLicencesType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ItemName="MeatProcessorLicence")]
        public class MeatProcessorLicencesType : System.Collections.Generic.List<string> {
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="PICALocation.ProductionTypesType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ItemName="ProductionType")]
        public class ProductionTypesType : System.Collections.Generic.List<string> {
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="PICALocation.CapitalStockType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ItemName="CapitalStock")]
        public class CapitalStockType : System.Collections.Generic.List<NAITSchema.CapitalStock> {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfIndustryCode", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common", ItemName="IndustryCode")]
    public class ListOfIndustryCode : System.Collections.Generic.List<NAITSchema.IndustryCode> {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="IndustryCode", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    public class IndustryCode : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string IndustryCodeTypeField;
        
        private string IndustryCodeValueField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string IndustryCodeType {
            get {
                return this.IndustryCodeTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.IndustryCodeTypeField, value) != true)) {
                    this.IndustryCodeTypeField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string IndustryCodeValue {
            get {
                return this.IndustryCodeValueField;
            }
            set {
                if ((object.ReferenceEquals(this.IndustryCodeValueField, value) != true)) {
                    this.IndustryCodeValueField = value;
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SuccessMovementUpload", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class SuccessMovementUpload : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private int SubmittedRecordSequenceNumberField;
        
        private bool SuccessField;
        
        private NAITSchema.SuccessMovementUpload.WarningsType WarningsField;
        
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
                if ((object.ReferenceEquals(this.ExternalRecordReferenceField, value) != true)) {
                    this.ExternalRecordReferenceField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int SubmittedRecordSequenceNumber {
            get {
                return this.SubmittedRecordSequenceNumberField;
            }
            set {
                if ((this.SubmittedRecordSequenceNumberField.Equals(value) != true)) {
                    this.SubmittedRecordSequenceNumberField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public bool Success {
            get {
                return this.SuccessField;
            }
            set {
                if ((this.SuccessField.Equals(value) != true)) {
                    this.SuccessField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public NAITSchema.SuccessMovementUpload.WarningsType Warnings {
            get {
                return this.WarningsField;
            }
            set {
                if ((object.ReferenceEquals(this.WarningsField, value) != true)) {
                    this.WarningsField = value;
                }
            }
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.CollectionDataContractAttribute(Name="SuccessMovementUpload.WarningsType", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/", ItemName="Warning")]
        public class WarningsType : System.Collections.Generic.List<string> {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ErrorMovementUpload", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class ErrorMovementUpload : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private int SubmittedRecordSequenceNumberField;
        
        private int ErrorCodeField;
        
        private string ErrorDescField;
        
        private NAITSchema.Movement MovementField;
        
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
                if ((object.ReferenceEquals(this.ExternalRecordReferenceField, value) != true)) {
                    this.ExternalRecordReferenceField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int SubmittedRecordSequenceNumber {
            get {
                return this.SubmittedRecordSequenceNumberField;
            }
            set {
                if ((this.SubmittedRecordSequenceNumberField.Equals(value) != true)) {
                    this.SubmittedRecordSequenceNumberField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public int ErrorCode {
            get {
                return this.ErrorCodeField;
            }
            set {
                if ((this.ErrorCodeField.Equals(value) != true)) {
                    this.ErrorCodeField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=3)]
        public string ErrorDesc {
            get {
                return this.ErrorDescField;
            }
            set {
                if ((object.ReferenceEquals(this.ErrorDescField, value) != true)) {
                    this.ErrorDescField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=4)]
        public NAITSchema.Movement Movement {
            get {
                return this.MovementField;
            }
            set {
                if ((object.ReferenceEquals(this.MovementField, value) != true)) {
                    this.MovementField = value;
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Movement", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    public class Movement : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private string NAITRFIDField;
        
        private string NAITVisualTagIDField;
        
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
                if ((object.ReferenceEquals(this.ExternalRecordReferenceField, value) != true)) {
                    this.ExternalRecordReferenceField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string NAITRFID {
            get {
                return this.NAITRFIDField;
            }
            set {
                if ((object.ReferenceEquals(this.NAITRFIDField, value) != true)) {
                    this.NAITRFIDField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string NAITVisualTagID {
            get {
                return this.NAITVisualTagIDField;
            }
            set {
                if ((object.ReferenceEquals(this.NAITVisualTagIDField, value) != true)) {
                    this.NAITVisualTagIDField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false)]
        public string SendingNAITNumber {
            get {
                return this.SendingNAITNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.SendingNAITNumberField, value) != true)) {
                    this.SendingNAITNumberField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=4)]
        public string ReceivingNAITNumber {
            get {
                return this.ReceivingNAITNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.ReceivingNAITNumberField, value) != true)) {
                    this.ReceivingNAITNumberField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string DateSent {
            get {
                return this.DateSentField;
            }
            set {
                if ((object.ReferenceEquals(this.DateSentField, value) != true)) {
                    this.DateSentField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string DateReceived {
            get {
                return this.DateReceivedField;
            }
            set {
                if ((object.ReferenceEquals(this.DateReceivedField, value) != true)) {
                    this.DateReceivedField = value;
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ErrorExemptMovementUpload", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/")]
    public class ErrorExemptMovementUpload : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private int SubmittedRecordSequenceNumberField;
        
        private int ErrorCodeField;
        
        private string ErrorDescField;
        
        private NAITSchema.ExemptMovement ExemptMovementField;
        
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
                if ((object.ReferenceEquals(this.ExternalRecordReferenceField, value) != true)) {
                    this.ExternalRecordReferenceField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int SubmittedRecordSequenceNumber {
            get {
                return this.SubmittedRecordSequenceNumberField;
            }
            set {
                if ((this.SubmittedRecordSequenceNumberField.Equals(value) != true)) {
                    this.SubmittedRecordSequenceNumberField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public int ErrorCode {
            get {
                return this.ErrorCodeField;
            }
            set {
                if ((this.ErrorCodeField.Equals(value) != true)) {
                    this.ErrorCodeField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=3)]
        public string ErrorDesc {
            get {
                return this.ErrorDescField;
            }
            set {
                if ((object.ReferenceEquals(this.ErrorDescField, value) != true)) {
                    this.ErrorDescField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=4)]
        public NAITSchema.ExemptMovement ExemptMovement {
            get {
                return this.ExemptMovementField;
            }
            set {
                if ((object.ReferenceEquals(this.ExemptMovementField, value) != true)) {
                    this.ExemptMovementField = value;
                }
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ExemptMovement", Namespace="http://AnimalTraceCSI.nait.co.nz/Schema/2011/11/Common")]
    public class ExemptMovement : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private string ExternalRecordReferenceField;
        
        private string ExemptCategoryField;
        
        private int ExemptAnimalCountField;
        
        private string ExemptAnimalDetailsField;
        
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
                if ((object.ReferenceEquals(this.ExternalRecordReferenceField, value) != true)) {
                    this.ExternalRecordReferenceField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=1)]
        public string ExemptCategory {
            get {
                return this.ExemptCategoryField;
            }
            set {
                if ((object.ReferenceEquals(this.ExemptCategoryField, value) != true)) {
                    this.ExemptCategoryField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=2)]
        public int ExemptAnimalCount {
            get {
                return this.ExemptAnimalCountField;
            }
            set {
                if ((this.ExemptAnimalCountField.Equals(value) != true)) {
                    this.ExemptAnimalCountField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=3)]
        public string ExemptAnimalDetails {
            get {
                return this.ExemptAnimalDetailsField;
            }
            set {
                if ((object.ReferenceEquals(this.ExemptAnimalDetailsField, value) != true)) {
                    this.ExemptAnimalDetailsField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=4)]
        public string SendingNAITNumber {
            get {
                return this.SendingNAITNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.SendingNAITNumberField, value) != true)) {
                    this.SendingNAITNumberField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, EmitDefaultValue=false, Order=5)]
        public string ReceivingNAITNumber {
            get {
                return this.ReceivingNAITNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.ReceivingNAITNumberField, value) != true)) {
                    this.ReceivingNAITNumberField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string DateSent {
            get {
                return this.DateSentField;
            }
            set {
                if ((object.ReferenceEquals(this.DateSentField, value) != true)) {
                    this.DateSentField = value;
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string DateReceived {
            get {
                return this.DateReceivedField;
            }
            set {
                if ((object.ReferenceEquals(this.DateReceivedField, value) != true)) {
                    this.DateReceivedField = value;
                }
            }
        }
    }
}
