namespace Domain.Entities.Permissions
{
    /// <summary>
    /// Stored by ordinal, so insert no role ahead of the existing ones.
    /// </summary>
    public enum RoleType
    {
        //An user
        User,
        //The organization is running tests (organization and user roles)
        Operator,
        //The admin
        Admin,
        //Only used internally
        Superuser,
        //Used for developer access
        Developer
    }

    /// <summary>
    /// Maps each RoleType to a display name.
    /// </summary>
    internal class Role
    {
        public int Id { get; set; }
        public RoleType RoleType { get; set; }
        public string RoleName { get; set; }
    }
}
