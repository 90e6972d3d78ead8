/*
 * Optional new first and last name for a user.
 */
namespace Domain.Models.User{
    public class UpdateUserInfoModel{
        public string? FirstName{get;set;}
        public string? LastName{get;set;}
    }
}
