/*
 * Pairs an optional user id with a signature image id.
 */
namespace Domain.Models.User{
    public class UserSignatureInfoModel{
        public int? UserId{get;set;}
        public int SignatureImageId{get;set;}
    }
}
