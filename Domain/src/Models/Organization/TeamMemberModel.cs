namespace Domain.Models.Organization
{
    /// <summary>
    /// A user's membership of an organization as the team lists show it; Id is the user's id and
    /// Created the date the membership was made.
    /// </summary>
    public class TeamMemberModel
    {
        public int Id { get; set; }
        public DateTimeOffset Created { get; set; }
        public string Role { get; set; } = "";
        public string Email { get; set; } = "";
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public int? ProfileImageId { get; set; }
    }
}
