/*
 * Reads and creates tenants through the DbContext inherited from BaseService, flattening entities
 * into view models. GetDetail loads one tenant with its top-level organization and that
 * organization's sub-organizations. It then queries the user contexts attached to the top-level
 * organization to build the user list. List returns a summary for each tenant that has a top-level
 * organization. CreateNewTenant adds a tenant that points at an existing organization, then points
 * that organization back at the new tenant, which takes two saves in sequence.
 */
using Domain.Entities;
using Domain.Models.Organization;
using Domain.Models.Tenant;
using Microsoft.EntityFrameworkCore;

namespace Domain.Services;

public class TenantService : BaseService
{
    public TenantService(MelnelixBaseDbContext context, AutoMapper.Mapper mapper)
        : base(context, mapper)
    {
    }

    public async Task<TenantDetailModel?> GetDetail(int tenantId, CancellationToken ct)
    {
        var tenant = await DbContext.Tenants
            .Include(t => t.TopLevelOrg).ThenInclude(org => org.SubOrganizations)
            .Where(t => t.Id == tenantId)
            .FirstOrDefaultAsync();

        TenantDetailModel? tenantmodel = null;

        // The result stays null when the tenant is missing or has no top-level organization, so
        // callers get null in both cases.
        if (tenant != null && tenant.TopLevelOrg != null)
        {
            tenantmodel = new TenantDetailModel();
            tenantmodel.TopOrg = new TenantDetailOrgModel()
            {
                Name = tenant.TopLevelOrg.Name,
                Created = tenant.TopLevelOrg.CreatedDate,
                Members = 0,
                Id = tenant.TopLevelOrg.Id
            };

            var suborgs = new List<SuborgSummaryModel>();

            foreach (var org in tenant.TopLevelOrg.SubOrganizations)
            {
                suborgs.Add(new SuborgSummaryModel()
                {
                    Name = org.Name,
                    Created = org.CreatedDate,
                    Id = org.Id,
                    LogoId = org.LogoFileId
                });
            }

            tenantmodel.SubOrgs = suborgs;

            // Get list of users
            List<TenantDetailUserModel> users = new List<TenantDetailUserModel>();
            // Only users whose context belongs to the top-level organization are listed; users
            // attached only to sub-organizations do not appear.
            foreach (var uc in await DbContext.UserContexts.Include(uc => uc.User).Where(uc => uc.OrganizationId == tenantmodel.TopOrg.Id).ToListAsync())
            {
                // Contexts whose User did not load are skipped rather than producing blank
                // entries.
                if (uc.User != null)
                {
                    var contextuser = uc.User;
                    TenantDetailUserModel us = new TenantDetailUserModel()
                    {
                        Email = contextuser.Email ?? "",
                        Id = contextuser.Id,
                        FirstName = contextuser.FirstName ?? "",
                        LastName = contextuser.LastName ?? "",
                        Role = uc.Role.ToString(),
                        DateAdded = uc.CreatedDate,
                        LastActive = null,
                    };
                    users.Add(us);
                }
            }
            tenantmodel.Users = users;
        }
        return tenantmodel;
    }

    public async Task<List<TenantSummaryModel>> List(CancellationToken ct)
    {
        // A summary's Id comes from the tenant, but its Name and Created come from the top-level
        // organization.
        var tenants = await DbContext.Tenants.Include(t => t.TopLevelOrg).ToListAsync(ct);

        var models = new List<TenantSummaryModel>();

        foreach (var tenant in tenants)
        {
            // Tenants without a top-level organization are left out, so the result can be shorter
            // than the tenant table.
            if (tenant.TopLevelOrg != null)
            {
                var tm = new TenantSummaryModel()
                {
                    Id = tenant.Id,
                    Name = tenant.TopLevelOrg.Name,
                    Created = tenant.TopLevelOrg.CreatedDate
                };

                models.Add(tm);
            }
        }

        return models;
    }

    public async Task<int> CreateNewTenant(TenantCreateModel model)
    {
        // New tenant
        var newTenant = new Tenant()
        {
            TopLevelOrgId = model.TopLevelOrgId,
            TenantId = model.Name
        };

        DbContext.Tenants.Add(newTenant);

        // Transfer ownership of top-level org
        var org = await DbContext.Organizations.Where(org => org.Id == model.TopLevelOrgId).FirstOrDefaultAsync();

        if (org != null)
        {
            // This first save lets the database assign newTenant.Id, which the next line copies
            // into the organization.
            await DbContext.SaveChangesAsync(); // Get ID for tenant next
            org._tenantId = newTenant.Id; // Assign parent tenant
            // This flags the organization row as modified so that the second save writes the new
            // tenant link.
            DbContext.Entry(org).State = Microsoft.EntityFrameworkCore.EntityState.Modified; // Manually flag to update
            await DbContext.SaveChangesAsync();
        }

        return newTenant.Id;
    }
}
