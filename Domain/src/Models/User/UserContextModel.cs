/*
 * A user's context: its context type, user id, role and optional organization id.
 */
using Domain.Entities.Membership;
using Domain.Entities.Permissions;

namespace Domain.Models.User
{
    public class UserContextModel{
      public UserContextType ContextType{get;set;}
      public int UserId{get;set;}
      public RoleType Role{get;set;}
      public int? OrganizationId{get;set;}  
    }
}
