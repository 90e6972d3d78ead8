/*
 * Permission type with no members; UserInfoModel keeps a list of these.
 */
namespace Domain.Models.Permission
{
    public class UserPermissionModel
    {
    }
}
