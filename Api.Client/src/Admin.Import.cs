using System.Linq;

namespace Api.Client
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ImportResultModel
    {
        [Newtonsoft.Json.JsonProperty("validPeople", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<PersonSummaryModel>> ValidPeople { get; set; }
        
        [Newtonsoft.Json.JsonProperty("validTests", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<FitTestReportModel>> ValidTests { get; set; }
        
        [Newtonsoft.Json.JsonProperty("validRespirators", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<SelectRespiratorModel>> ValidRespirators { get; set; }
        
        [Newtonsoft.Json.JsonProperty("validProtocols", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<ProtocolModel>> ValidProtocols { get; set; }
        
        [Newtonsoft.Json.JsonProperty("validValidationChecks", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<ValidationCheckModel>> ValidValidationChecks { get; set; }
        
        [Newtonsoft.Json.JsonProperty("invalidPeople", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<PersonSummaryModel>> InvalidPeople { get; set; }
        
        [Newtonsoft.Json.JsonProperty("invalidTests", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<FitTestReportModel>> InvalidTests { get; set; }
        
        [Newtonsoft.Json.JsonProperty("invalidRespirators", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<SelectRespiratorModel>> InvalidRespirators { get; set; }
        
        [Newtonsoft.Json.JsonProperty("invalidProtocols", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<ProtocolModel>> InvalidProtocols { get; set; }
        
        [Newtonsoft.Json.JsonProperty("invalidValidationChecks", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<ValidationCheckModel>> InvalidValidationChecks { get; set; }
        
        [Newtonsoft.Json.JsonProperty("result", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public ImportResult Result { get; set; }
        
        [Newtonsoft.Json.JsonProperty("peopleAdded", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PeopleAdded { get; set; }
        
        [Newtonsoft.Json.JsonProperty("peopleRevived", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PeopleRevived { get; set; }
        
        [Newtonsoft.Json.JsonProperty("testsAdded", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TestsAdded { get; set; }
        
        [Newtonsoft.Json.JsonProperty("respiratorsAdded", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int RespiratorsAdded { get; set; }
        
        [Newtonsoft.Json.JsonProperty("respiratorsRevived", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int RespiratorsRevived { get; set; }
        
        [Newtonsoft.Json.JsonProperty("errorRecords", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<int>> ErrorRecords { get; set; }
    
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, new Newtonsoft.Json.JsonSerializerSettings());
        }
        
        public static ImportResultModel FromJson(string data)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ImportResultModel>(data, new Newtonsoft.Json.JsonSerializerSettings());
        }

        public bool isExistInvalidData { 
            get {
                return Check();
            } 
        }

        public bool Check()
        {
            if(InvalidPeople==null)
                InvalidPeople = new System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<PersonSummaryModel>>();
            foreach (var v in InvalidPeople.Keys)
            {
                if(InvalidPeople[v].Count()>0)
                    return true;
            }
            if (InvalidRespirators == null)
                InvalidRespirators = new System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<SelectRespiratorModel>>();
            foreach (var v in InvalidRespirators.Keys)
            {
                if (InvalidRespirators[v].Count() > 0)
                    return true;
            }
            if (InvalidTests == null)
                InvalidTests = new System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<FitTestReportModel>>();
            foreach (var v in InvalidTests.Keys)
            {
                if (InvalidTests[v].Count() > 0)
                    return true;
            }
            if (InvalidProtocols == null)
                InvalidProtocols = new System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<ProtocolModel>>();
            foreach (var v in InvalidProtocols.Keys)
            {
                if (InvalidProtocols[v].Count() > 0)
                    return true;
            }
            if (InvalidValidationChecks == null)
                InvalidValidationChecks = new System.Collections.Generic.Dictionary<ImportResult, System.Collections.Generic.IList<ValidationCheckModel>>();
            foreach (var v in InvalidValidationChecks.Keys)
            {
                if (InvalidValidationChecks[v].Count() > 0)
                    return true;
            }

            return false;    
        }

        public bool FileHasIssue()
        {
            switch (this.Result)
            {
                case ImportResult.ParsingError:
                case ImportResult.DatabaseError:
                case ImportResult.EmptyData:
                    return true;
                default: 
                    return false;
            }
        }
    }


    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class PersonSummaryModel
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id { get; set; }
        
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Name { get; set; }
        
        [Newtonsoft.Json.JsonProperty("employeeId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string EmployeeId { get; set; }
        
        [Newtonsoft.Json.JsonProperty("company", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Company { get; set; }
        
        [Newtonsoft.Json.JsonProperty("medicalClearance", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool MedicalClearance { get; set; }
        
        [Newtonsoft.Json.JsonProperty("lastTest", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset? LastTest { get; set; }
        
        [Newtonsoft.Json.JsonProperty("nextDue", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset? NextDue { get; set; }
        
        [Newtonsoft.Json.JsonProperty("status", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public PersonStatus Status { get; set; }
    
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, new Newtonsoft.Json.JsonSerializerSettings());
        }
        
        public static PersonSummaryModel FromJson(string data)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<PersonSummaryModel>(data, new Newtonsoft.Json.JsonSerializerSettings());
        }
    }


    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class SelectRespiratorModel
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id { get; set; }
        
        [Newtonsoft.Json.JsonProperty("model", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Model { get; set; }
        
        [Newtonsoft.Json.JsonProperty("style", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Style { get; set; }
        
        [Newtonsoft.Json.JsonProperty("description", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Description { get; set; }
        
        [Newtonsoft.Json.JsonProperty("n95", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool N95 { get; set; }
        
        [Newtonsoft.Json.JsonProperty("manufacturer", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public RespiratorManufacturerModel Manufacturer { get; set; }
        
        [Newtonsoft.Json.JsonProperty("manufacturerName", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ManufacturerName { get; set; }
        
        [Newtonsoft.Json.JsonProperty("fitFactorPassLevel", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? FitFactorPassLevel { get; set; }
        
        [Newtonsoft.Json.JsonProperty("approvalNIOSH", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ApprovalNIOSH { get; set; }
    
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, new Newtonsoft.Json.JsonSerializerSettings());
        }
        
        public static SelectRespiratorModel FromJson(string data)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SelectRespiratorModel>(data, new Newtonsoft.Json.JsonSerializerSettings());
        }
    }


    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class RespiratorManufacturerModel
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id { get; set; }
        
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Name { get; set; }
        
        [Newtonsoft.Json.JsonProperty("_tenantId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? _tenantId { get; set; }
    
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, new Newtonsoft.Json.JsonSerializerSettings());
        }
        
        public static RespiratorManufacturerModel FromJson(string data)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<RespiratorManufacturerModel>(data, new Newtonsoft.Json.JsonSerializerSettings());
        }
    }


    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ProtocolModel
    {
        private const string algoNormal = "Traditional";
        private const string algoTwoAmbient = "Two-Ambient (Fast)";

        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Id { get; set; }
        
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Name { get; set; }
        
        [Newtonsoft.Json.JsonProperty("ambientPurge", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int AmbientPurge { get; set; }
        
        [Newtonsoft.Json.JsonProperty("ambientSample", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int AmbientSample { get; set; }
        
        [Newtonsoft.Json.JsonProperty("maskPurge", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int MaskPurge { get; set; }
        
        [Newtonsoft.Json.JsonProperty("algorithm", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public ProtocolAlgorithm Algorithm { get; set; }
        
        [Newtonsoft.Json.JsonProperty("testingPeriod", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TestingPeriod { get; set; }
        
        [Newtonsoft.Json.JsonProperty("endOnExerciseFail", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool EndOnExerciseFail { get; set; }
        
        [Newtonsoft.Json.JsonProperty("_tenantId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? _tenantId { get; set; }
        
        [Newtonsoft.Json.JsonProperty("custom", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool Custom { get; set; }
        
        [Newtonsoft.Json.JsonProperty("exercises", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.IList<ProtocolExerciseModel> Exercises { get; set; }
    
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, new Newtonsoft.Json.JsonSerializerSettings());
        }
        
        public static ProtocolModel FromJson(string data)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ProtocolModel>(data, new Newtonsoft.Json.JsonSerializerSettings());
        }


        public string AlgorithmString
        {
            get
            {
                return ConvertAlgorithmEnumToString(Algorithm);
            }
            set
            {
                SetAlgorithmEnumFromString(value);
            }
        }

        public string ConvertAlgorithmEnumToString(ProtocolAlgorithm algorithm)
        {
            switch (algorithm)
            {
                case ProtocolAlgorithm.Normal:
                    return algoNormal;
                case ProtocolAlgorithm.TwoAmbientSamples:
                    return algoTwoAmbient;
                default:
                    return "";
            }
        }

        public bool SetAlgorithmEnumFromString(string algorithmString)
        {
            switch (algorithmString)
            {
                case algoNormal:
                    Algorithm = ProtocolAlgorithm.Normal;
                    return true;
                case algoTwoAmbient:
                    Algorithm = ProtocolAlgorithm.TwoAmbientSamples;
                    return true;
                default:
                    return false;
            }
        }
    }

}
