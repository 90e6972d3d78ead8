namespace Api.Client
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class CreateFitTest
    {
        [Newtonsoft.Json.JsonProperty("personId", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PersonId { get; set; }
        
        [Newtonsoft.Json.JsonProperty("operatorId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? OperatorId { get; set; }
        
        [Newtonsoft.Json.JsonProperty("protocolId", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int ProtocolId { get; set; }
        
        [Newtonsoft.Json.JsonProperty("respiratorId", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int RespiratorId { get; set; }
        
        [Newtonsoft.Json.JsonProperty("deviceId", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DeviceId { get; set; }
        
        [Newtonsoft.Json.JsonProperty("comfortScore", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public ComfortScore? ComfortScore { get; set; }
        
        [Newtonsoft.Json.JsonProperty("comfortCompetency", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public ComfortCompetency? ComfortCompetency { get; set; }
        
        [Newtonsoft.Json.JsonProperty("comfortValidation", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public ComfortValidation? ComfortValidation { get; set; }
        
        [Newtonsoft.Json.JsonProperty("maskSize", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string MaskSize { get; set; }
        
        [Newtonsoft.Json.JsonProperty("examDate", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset ExamDate { get; set; }
        
        [Newtonsoft.Json.JsonProperty("averageAmbient", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double AverageAmbient { get; set; }
        
        [Newtonsoft.Json.JsonProperty("overallFitFactor", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double OverallFitFactor { get; set; }
        
        [Newtonsoft.Json.JsonProperty("n95Enabled", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool N95Enabled { get; set; }
        
        [Newtonsoft.Json.JsonProperty("notes", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Notes { get; set; }
        
        [Newtonsoft.Json.JsonProperty("resultStatus", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public ResultStatus? ResultStatus { get; set; }
        
        [Newtonsoft.Json.JsonProperty("exercises", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.IList<FitTestExerciseModel> Exercises { get; set; }
    
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, new Newtonsoft.Json.JsonSerializerSettings());
        }
        
        public static CreateFitTest FromJson(string data)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<CreateFitTest>(data, new Newtonsoft.Json.JsonSerializerSettings());
        }
    }
}
