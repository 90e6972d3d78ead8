namespace Domain.Models.User
{
    /// <summary>
    /// A new user, mapped onto the User entity; SubId is the login identity it is found by.
    /// </summary>
    public class CreateUserModel
    {
        public string SubId { get; set; } = "";
        public string? Username { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? Email { get; set; }
    }
}
