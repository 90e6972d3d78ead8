namespace Api.Client
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class FitTestNotesUpdateModel
    {
        [Newtonsoft.Json.JsonProperty("testId", Required = Newtonsoft.Json.Required.Always, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int TestId { get; set; }
        
        [Newtonsoft.Json.JsonProperty("notes", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Notes { get; set; }
    
        public string ToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, new Newtonsoft.Json.JsonSerializerSettings());
        }
        
        public static FitTestNotesUpdateModel FromJson(string data)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<FitTestNotesUpdateModel>(data, new Newtonsoft.Json.JsonSerializerSettings());
        }
    }
}
