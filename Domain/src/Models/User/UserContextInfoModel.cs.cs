namespace Domain.Models.User{
    /// <summary>
    /// API key contexts may fill in UserId and OrgId; otherwise they stay null, so check them
    /// before use.
    /// </summary>
    public class UserContextInfoModel{
        /// <summary>
        /// this is largly used with authentication claims. Base identity will always have context id of 0
        /// </summary>
        public int UserContextId{get;set;}
        /// <summary>
        /// a user id is attached when using the API key method
        /// </summary>
        public int? UserId{get;set;}
        /// <summary>
        /// an org id is attached when using the API key method
        /// </summary>
        public int? OrgId{get;set;}
    }
}
