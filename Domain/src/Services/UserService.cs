/*
 * Reads and writes user records and their per-organization role contexts through the base
 * service's DbContext, and builds the tenant and organization picker model for a signed-in user.
 * Users are found either by numeric Id or by SubId, the external subject identifier, and lookups
 * take the first match. A UserContext row ties a user to an organization with a RoleType.
 * GetHighestPermissionOrg builds on GetUserContextForOrg to weigh an organization's own context
 * against its parent's. ResetPassword is the one method that calls out over HTTP, posting the
 * user's email to the identity provider named in the Auth0 settings.
 */
using AutoMapper;
using Domain.Entities;
using Domain.Entities.Membership;
using Domain.Entities.Permissions;
using Domain.Models;
using Domain.Models.Organization;
using Domain.Models.Tenant;
using Domain.Models.User;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using User = Domain.Entities.User;

namespace Domain.Services;

public class UserService : BaseService
{
    /// <summary>
    /// Supplies the Auth0 authority and client id that ResetPassword reads on each call.
    /// </summary>
    private readonly IConfiguration _configuration;

    public UserService(MelnelixBaseDbContext context, Mapper mapper, IConfiguration config) : base(context, mapper)
    {
        _configuration = config;
    }

    public async Task<int?> CreateUser(CreateUserModel userModel)
    {
        // AutoMapper builds the entity from the model, so the new row's Id is not known until
        // after saving.
        var newUser = mapper.Map<User>(userModel);
        DbContext.Users.Add(newUser);
        await DbContext.SaveChangesAsync();
        // The new Id is found again by SubId rather than read from the entity. It comes back null
        // if no user with that SubId is found.
        return await getUserId(userModel.SubId, CancellationToken.None);
    }

    public async Task AddSuperuser(int userId)
    {
        var user = await DbContext.Users.SingleOrDefaultAsync(u => u.Id == userId);
        if(user != null)
        {
            // A superuser context has no OrganizationId, so it grants the role without tying it to
            // any organization.
            var uc_new = new UserContext
            {
                UserId = user.Id,
                Role = RoleType.Superuser,
                ContextType = UserContextType.Permission,
            };
            user.Contexts.Add(uc_new);
        }
        // Runs even when no user matched. In that case nothing is pending, so the call writes
        // nothing.
        await DbContext.SaveChangesAsync();
    }

    public async Task JoinOrg(int orgId, int UserId, RoleType role)
    {
        // A new row is added on every call, with no check for an existing context for the same
        // user and organization.
        var newUserpermissions = new UserContext { UserId = UserId, OrganizationId = orgId, Role = role, ContextType = UserContextType.Permission };
        DbContext.UserContexts.Add(newUserpermissions);
        await DbContext.SaveChangesAsync();
    }

    public async Task UpdateUserInfo(string sub, UpdateUserInfoModel model, CancellationToken ct)
    {
        var user = await DbContext.Users.Where(u => u.SubId == sub).FirstOrDefaultAsync();
        if (user != null)
        {
            user.FirstName = model.FirstName;
            user.LastName = model.LastName;
            // Marking the whole entry Modified makes EF write every column of the user, not only
            // the two names changed above. An unknown sub leaves the method as a no-op.
            DbContext.Entry(user).State = EntityState.Modified;
            await DbContext.SaveChangesAsync(ct);
        }
    }
    public async Task<UserInfoModel?> GetUserInfo(string sub, CancellationToken ct, int? orgId = null)
    {
        var user = await DbContext.Users
            .Include(u => u.SignatureImage)
            .Include(u => u.Contexts)
            .ThenInclude(uc => uc.Organization)
            .FirstOrDefaultAsync(u => u.SubId == sub);

        // Every tenant is loaded with its top-level org and that org's direct sub-organizations.
        // Each one is then matched against the user's contexts in memory.
        var tenantsList = await DbContext.Tenants
            .Include(t => t.TopLevelOrg)
            .ThenInclude(tlo => tlo!.SubOrganizations)
            .ToListAsync();

        // Loaded only to serve tenants the user has no context in. With a null orgId no
        // organization matches, so it stays null.
        var organization = await DbContext.Organizations
            .FirstOrDefaultAsync(o => o.Id == orgId);

        if (user != null)
        {
            var userInfo = new UserInfoModel
            {
                Id = user.Id,
                SubId = user.SubId,
                Tenants = new(),
                SignatureId = user.SignatureImageId,
                FirstName = user.FirstName,
                LastName = user.LastName
            };

            foreach (var tenant in tenantsList)
            {
                // Contexts with no organization, such as a superuser context, have a null tenant
                // id and never match a tenant.
                var currentOrgs = user.Contexts
                    .Where(uc => uc.Organization?._tenantId == tenant.Id)
                    .Select(x => new OrganizationSelectModel { Id = x.Organization?.Id ?? 0, Name = x.Organization?.Name ?? "" })
                    .ToList();

                // Holding a context on the tenant's top-level org opens up all of its direct
                // sub-organizations. For example, a context on org 1 with sub-orgs 2 and 3 gives
                // the list [1, 2, 3].
                if (tenant.TopLevelOrg?.SubOrganizations != null
                    && currentOrgs.Any(org => org.Id == (tenant.TopLevelOrg?.Id ?? -1)))
                {
                    foreach (var tlo in tenant.TopLevelOrg.SubOrganizations)
                    {
                        var organizationSelf = new OrganizationSelectModel() { Id = tlo.Id, Name = tlo.Name };
                        currentOrgs.Add(organizationSelf);
                    }
                }

                // A tenant is listed only if it has at least one organization. That keeps
                // Organizations non-empty for the First() call further down.
                if (currentOrgs.Any())
                {
                    userInfo.Tenants.Add(new TenantSelectModel
                    {
                        Id = tenant.Id,
                        TopLevelOrgId = tenant.TopLevelOrg?.Id,
                        Name = tenant.TopLevelOrg?.Name,
                        Organizations = currentOrgs
                    });
                }
                else if (orgId.HasValue && organization != null && organization._tenantId == tenant.Id && tenant.TopLevelOrg != null)
                {
                    currentOrgs = new List<OrganizationSelectModel>();
                    var organizationTopLevel = new OrganizationSelectModel()
                    {
                        Id = tenant.TopLevelOrg.Id,
                        Name = tenant.TopLevelOrg?.Name
                    };
                    currentOrgs.Add(organizationTopLevel);

                    if (tenant.TopLevelOrg?.SubOrganizations != null)
                    {
                        foreach (var tlo in tenant.TopLevelOrg.SubOrganizations)
                        {
                            var organizationSelf = new OrganizationSelectModel() { Id = tlo.Id, Name = tlo.Name };
                            currentOrgs.Add(organizationSelf);
                        }
                    }

                    userInfo.Tenants.Add(new TenantSelectModel
                    {
                        Id = tenant.Id,
                        Name = tenant.TopLevelOrg?.Name, 
                        TopLevelOrgId = tenant.TopLevelOrg?.Id,
                        Organizations = currentOrgs
                    });
                }
            }

            foreach (var t in userInfo.Tenants)
            {
                // The requested org wins if it is in the tenant's list; otherwise the first org is
                // used. With orgId null the match always fails, so the first org is picked.
                t.CurrentOrganization = t.Organizations.Where(org => org.Id == orgId).FirstOrDefault() ?? t.Organizations.First();
            }

            if (userInfo.Tenants.Any())
            {
                // The current tenant is the one whose current organization is the requested orgId,
                // falling back to the first listed tenant. It stays unset when the user belongs to
                // no tenant.
                userInfo.CurrentTenant = userInfo.Tenants.Where(t => t.CurrentOrganization.Id == orgId).FirstOrDefault() ?? userInfo.Tenants[0];
            }

            return userInfo;
        }
        // An unknown sub yields null even though the tenant and organization queries have already
        // run.
        return null;
    }


    public async Task<bool> DeleteUserContext(int id, CancellationToken ct)
    {
        var userContext = await DbContext.UserContexts.Where(uc => uc.Id == id).FirstOrDefaultAsync();
        if (userContext == null)
            return false;
        DbContext.UserContexts.Remove(userContext);
        await DbContext.SaveChangesAsync(ct);
        return true;
    }

    /// <summary>
    /// Never returns null. A missing context is reported as UserContextId -1.
    /// </summary>
    public async Task<UserContextInfoModel?> GetUserContextId(int userid, int orgid)
    {
            var uc = await DbContext.UserContexts
                        .Where(uc => uc.UserId == userid)
                        .Where(uc => uc.OrganizationId == orgid)
                        .FirstOrDefaultAsync();
            int res;
            if(uc != null)
            {
                res = uc.Id;
            }
            else
            {
                res = -1;
            }
            UserContextInfoModel model = new UserContextInfoModel()
            {
                UserContextId = res
            };
            return model;
    }

    /// <summary>
    /// An unknown user throws, while a known user without a signature image yields null.
    /// </summary>
    public async Task<UserSignatureInfoModel?> GetUserSignature(int userid)
    {
        var user = await DbContext.Users.Where(u => u.Id == userid).FirstOrDefaultAsync();
        if (user != null)
        {
            if (user.SignatureImageId != null)
            {
                UserSignatureInfoModel model = new UserSignatureInfoModel
                {
                    SignatureImageId = (int)user.SignatureImageId
                };
                return model;
            }
        }
        else
        {
            throw new Exception("user not found in database");
        }
        return null;
    }

    /// <summary>
    /// Gives null for an empty sub, an unknown user, or no context on that organization. When
    /// several contexts share the organization, the first loaded is used.
    /// </summary>
    public async Task<UserContextModel?> GetUserContextForOrg(string sub, int org, CancellationToken ct)
    {
        if(!string.IsNullOrEmpty(sub))
        {
            var user = await DbContext.Users.Include(u => u.Contexts).Where(u => u.SubId == sub).FirstOrDefaultAsync();
            if(user != null)
            {
                if(user.Contexts != null)
                {
                    UserContext? uc = user.Contexts.Where(uc => uc.OrganizationId == org).FirstOrDefault();
                    if(uc != null)
                    {
                        UserContextModel m = new UserContextModel()
                        {
                            ContextType = uc.ContextType,
                            OrganizationId = uc.OrganizationId,
                            Role = uc.Role,
                            UserId = user.Id
                        };
                        return m;
                    }
                }
            }
        }
        return null;
    }

    public async Task<bool?> isUserExists(string userSubId, CancellationToken ct)
    {
        var user = await DbContext.Users.Where(u => u.SubId == userSubId).FirstOrDefaultAsync();
        if (user != null)
        {
            return true;
        }
        return false;
    }

    public async Task<int?> getUserId(string userSubId, CancellationToken ct)
    {
        var user = await DbContext.Users.Where(u => u.SubId == userSubId).FirstOrDefaultAsync();
        if (user != null)
        {
            return user.Id;
        }
        else
        {
            return null;
        }
    }


    /// <summary>
    /// Only the organization itself and its direct parent are looked at, not ancestors further up.
    /// </summary>
    public async Task<RoleType?> GetHighestPermissionOrg(string userSubId, int orgId, CancellationToken ct)
    {
        var org = await DbContext.Organizations.Include(o => o.Parent).Where(c => c.Id == orgId).FirstOrDefaultAsync();
        if (org != null)
        {
            if (org.Parent == null)
            {
                // A top-level organization is judged by the user's own context on it alone.
                return (await GetUserContextForOrg(userSubId, org.Id, ct))?.Role;
            }
            else
            {
                var parentPermission = (await GetUserContextForOrg(userSubId, org.Parent.Id, ct))!;
                var orgSelfPermission = (await GetUserContextForOrg(userSubId, org.Id, ct))!;
                if (parentPermission != null && orgSelfPermission != null)
                {
                    // This relies on RoleType's numeric order, with a larger value meaning more
                    // permission. Equal roles return the organization's own role.
                    if (parentPermission.Role > orgSelfPermission.Role)
                    {
                        return parentPermission.Role;
                    }
                    else
                    {
                        return orgSelfPermission.Role;
                    }
                }
                else if (parentPermission != null)
                {
                    return parentPermission.Role;
                }
                else if (orgSelfPermission != null)
                {
                    return orgSelfPermission.Role;
                }
                else
                {
                    return null;
                }
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Uses the same lookup as GetUserContextForOrg but returns just the role, with null in each
    /// case where that method returns null.
    /// </summary>
    public async Task<RoleType?> GetUserRoleContext(string sub, int org, CancellationToken ct)
    { 
        if (!string.IsNullOrEmpty(sub))
        {
            var user = await DbContext.Users.Include(u => u.Contexts).Where(u => u.SubId == sub).FirstOrDefaultAsync();
            if (user != null)
            {
                if (user.Contexts != null)
                {
                    UserContext? uc = user.Contexts.Where(uc => uc.OrganizationId == org).FirstOrDefault();
                    if (uc != null)
                    {
                        return uc.Role;
                    }
                }
            }
            return null;
        }
        return null;
    }

    /// <summary>
    /// Returns false without any request when the user or their email is missing. Otherwise the
    /// result is whether the provider's change-password endpoint answered with a success status.
    /// </summary>
    public async Task<bool> ResetPassword(string subid)
    {
        string authority = _configuration["Auth0:Authority"];
        string ClientId = _configuration["Auth0:ClientId"];
        var user = await DbContext.Users.Where(u => u.SubId == subid).FirstOrDefaultAsync();
        var email = user?.Email;
        if(email != null)
        {
            var client = new RestClient(authority+"/dbconnections/change_password");
            var request = new RestRequest(authority + "/dbconnections/change_password", Method.Post);
            request.AddHeader("content-type", "application/json");
            // The JSON body carries the configured client id, the user's email and a fixed
            // connection name, matching the provider's change-password request shape.
            request.AddParameter("application/json", JsonSerializer.Serialize(new { client_id = ClientId, email = email, connection = "Username-Password-Authentication" }), ParameterType.RequestBody);
            var response = await client.ExecuteAsync(request);
            return response.IsSuccessful;
        }
        return false;
    }

    /// <summary>
    /// Loads every user with no paging. The Tenants and current selections in each model are left
    /// unset.
    /// </summary>
    public async Task<List<UserInfoModel>> GetAllUsers(CancellationToken ct)
    {
        List<User> users = await DbContext.Users.ToListAsync();
        var usersModel = new List<UserInfoModel>();
        foreach (var user in users)
        {
            if (user != null)
            {
                var model = new UserInfoModel
                {
                    FirstName = user.FirstName,
                    LastName = user.LastName,
                    Id = user.Id,
                    SubId = user.SubId,
                    SignatureId = user.SignatureImageId,
                };
                usersModel.Add(model);
            }
        }
        return usersModel;
    }
    /// <summary>
    /// Looks up by numeric Id rather than SubId and fills the same basic fields as GetAllUsers.
    /// </summary>
    public async Task<UserInfoModel?> GetUser(int opId, CancellationToken ct)
    {
        var user = await DbContext.Users.Where(u => u.Id == opId).FirstOrDefaultAsync();
        if (user != null)
        {
            var model = new UserInfoModel
            {
                FirstName = user.FirstName,
                LastName = user.LastName,
                Id = user.Id,
                SubId = user.SubId,
                SignatureId = user.SignatureImageId,
            };
            return model;
        }
        return null;
    }
}
