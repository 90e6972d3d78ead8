/*
 * Manages organizations and their per-organization settings through the database context it gets
 * from BaseService, and uses the tenant, invite-link and respirator services for work outside the
 * organization tables. Creating a top organization saves it first to obtain its generated Id, then
 * creates a tenant, an invite and tenant copies of the default respirators. Region, protocol and
 * respirator choices are stored as OrganizationSettings rows that each carry one of those ids, and
 * are soft-deleted through DeletedDate rather than removed. GetSettings builds a
 * ManageOrganization view from those rows, and while doing so it asks the respirator service for
 * new copies and moves selections over to them. UpdateSettings writes the selections back and then
 * returns GetSettings.
 */
using AutoMapper;
using Domain.Entities;
using Domain.Entities.CustomFields;
using Domain.Entities.Membership;
using Domain.Models.Contexts;
using Domain.Models.CustomField;
using Domain.Models.InviteLink;
using Domain.Models.Organization;
using Domain.Models.Protocol;
using Domain.Models.Region;
using Domain.Models.Respirator;
using Domain.Models.Tenant;
using Microsoft.EntityFrameworkCore;
using SharedLib;

namespace Domain.Services
{
	public class OrganizationService : BaseService
	{
		/// <summary>
		/// Creates the tenant for a new top-level organization in Create.
		/// </summary>
		private readonly TenantService tenantService;
        /// <summary>
        /// Issues the "NewCustomer" invite when an organization is created.
        /// </summary>
        private readonly InviteLinkService inviteLinkService;
        /// <summary>
        /// Supplies the tenant's respirator list and produces tenant copies of the default
        /// respirators, which Create and GetSettings both request.
        /// </summary>
        private readonly RespiratorService respiratorService;

		public OrganizationService(MelnelixBaseDbContext context, Mapper mapper, 
                                   TenantService tenantservice, 
                                   InviteLinkService inviteLinkService,
                                   RespiratorService respiratorService) : base(context, mapper)
		{
			this.tenantService = tenantservice;
            this.inviteLinkService = inviteLinkService;
            this.respiratorService = respiratorService;
		}

		/// <summary>
		/// The organization is saved on its own first, because its database-generated Id does not
		/// exist until SaveChangesAsync returns, and the tenant and the invite both need that Id.
		/// The tenant, the invite and the respirator copies come afterwards, each through its own
		/// service, and a final SaveChangesAsync writes anything those services left pending in the
		/// shared context.
		/// </summary>
		public async Task Create(string adminEmail, OrganizationCreateModel org)
		{
			Organization neworg = new Organization()
			{
				Name = org.Name
            };

			DbContext.Organizations.Add(neworg);
			await DbContext.SaveChangesAsync();
			// topid is the key the database has just generated. It becomes the tenant's
			// TopLevelOrgId and the invite's OrgId, and it is passed when the default respirators
			// are copied.
			int topid = neworg.Id;		

			TenantCreateModel tenant = new TenantCreateModel
			{
				TopLevelOrgId = topid,
				Name = org.Name
			};

			// The returned tenant id is kept only so the default respirators can be copied into
			// this tenant.
			int tenantId = await tenantService.CreateNewTenant(tenant);

			InviteLinkCreateModel invite = new InviteLinkCreateModel()
			{
				OrgId = topid,
				Role = org.Role,
				Email = org.Email,
				InviteType = "NewCustomer"
			};

			await inviteLinkService.CreateInvite(adminEmail, invite);

            // CancellationToken.None is passed, so the copy step cannot be cancelled from this
            // method.
            await respiratorService.makeCopyOfDefaultRespirators(tenantId, topid, CancellationToken.None);
			await DbContext.SaveChangesAsync();

        }

		/// <summary>
		/// Copies the editable fields onto the stored organization and saves them through Update.
		/// If no organization has org.Id, nothing happens and no error is raised.
		/// </summary>
		public async Task UpdateByModel(ManageOrganization org, CancellationToken ct)
		{
            var entity = await DbContext.Organizations.Where(o => o.Id == org.Id)
                                                   .FirstOrDefaultAsync();
			if (entity != null)
			{
				entity.Name = org.Name;
				entity.OrgKey = org.OrgKey;
				entity.Location = org.Location;
				entity.ExternalId = org.ExternalId;
				entity.LogoFileId = org.LogoFileId;
				entity.isFinishedSetUp = org.isFinishedSetUp;
				await Update(entity, ct);
			}
		}

		/// <summary>
		/// Marks the whole entity Modified, so every mapped column is written, not only the ones
		/// that changed. The method returns true whenever SaveChangesAsync completes without
		/// throwing.
		/// </summary>
		internal async Task<bool> Update(Organization org, CancellationToken ct)
		{
			DbContext.Entry(org).State = EntityState.Modified;
			await DbContext.SaveChangesAsync(ct);
			return true;
		}

		/// <summary>
		/// Returns false only when the model is null or its name is empty, and true in every other
		/// case, including when orgId matches no organization or matches an organization that is
		/// itself a suborganization, where nothing is created. Because only a parent with no
		/// ParentId gets children, the hierarchy stays one level deep.
		/// </summary>
		public async Task<bool> CreateSubOrg(int orgId, CreateSuborgModel suborg, CancellationToken ct)
		{
            if (suborg == null || (suborg != null && String.IsNullOrEmpty(suborg.Name)))
			{
                return false;
            }

            var entity = await DbContext.Organizations.Where(org => org.Id == orgId)
                                                .Include(org => org.SubOrganizations)
                                                .FirstOrDefaultAsync();
            if (entity != null)
            {
                if (!entity.ParentId.HasValue)
                {
                    // The suborganization takes the parent's _tenantId, so it shares the parent's
                    // respirator catalogue and tenant scope.
                    Organization subOrg = new Organization()
                    {
                        ParentId = orgId,
                        Name = suborg.Name,
                        LogoFileId = suborg.LogoId,
                        _tenantId = entity._tenantId,
                        CreatedDate = DateTimeOffset.Now
                    };
                    entity.SubOrganizations.Add(subOrg);
                    // The save has to happen before the respirators are copied, because
                    // SetSelectedRespiratorsForOrg needs the suborganization's generated Id.
                    await DbContext.SaveChangesAsync();

                    //make suborgs respirators same as top org
                    List<SelectRespiratorModel> selectedRespirators = await GetSelectedRespiratorsForOrg(orgId);
                    // Gives the new suborganization its own active settings rows for the same
                    // respirators the parent currently has selected.
                    await SetSelectedRespiratorsForOrg(subOrg.Id, selectedRespirators);
                }
            }

            return true;
		}

		/// <summary>
		/// Loads the organization with its custom fields and suborganizations, so that the mapped
		/// OrganizationContext can include them.
		/// </summary>
		public async Task<OrganizationContext> GetContext(int orgId)
		{
			var entity = await DbContext.Organizations.Where(x=>x.Id == orgId)
															.Include(org => org.CustomFields)
															.Include(x => x.SubOrganizations)
															.FirstOrDefaultAsync();
			return mapper.Map<OrganizationContext>(entity);
		}

		/// <summary>
		/// Gives null both when the organization has no tenant and when no organization with orgId
		/// exists, because GetCurrentOrgInfo still returns a model in the second case.
		/// </summary>
		public async Task<int?> GetCurrentOrgsTenantId(int orgId)
		{
            OrgInfoModel response = await GetCurrentOrgInfo(orgId);
            return response.TenantId;
        }

		/// <summary>
		/// When no organization matches, the result still carries the requested Id, while Name,
		/// Location and TenantId are null.
		/// </summary>
		public async Task<OrgInfoModel> GetCurrentOrgInfo(int orgId)
		{
            var org = await DbContext.Organizations.Where(o => o.Id == orgId)
                                                   .FirstOrDefaultAsync();
            return new OrgInfoModel()
			{
                Id = orgId,
                Name = org?.Name,
                Location = org?.Location,
                TenantId = org?._tenantId
            };
        }

		/// <summary>
		/// Builds one entry per membership in orgId. Memberships whose User was not loaded are
		/// skipped. Id is the user's id, and Created is the date the membership was created, not
		/// the date the user was created.
		/// </summary>
		public async Task<List<TeamMemberModel>> GetTeamMembers(int orgId)
		{
            var userContexts = await DbContext.UserContexts.Include(uc => uc.User)
															.Where(uc=>uc.OrganizationId == orgId)
															.ToListAsync();
            List<TeamMemberModel> members = new List<TeamMemberModel>();
            foreach (var uc in userContexts)
			{
                var u = uc.User;
                if (u != null)
				{
                    var m = new TeamMemberModel()
                    {
                        Id = uc.UserId,
                        Created = uc.CreatedDate,
                        Role = uc.Role.ToString(),
                        Email = u.Email,
                        FirstName = u.FirstName,
                        LastName = u.LastName,
                        ProfileImageId = u.ProfileImageId
                    };
                    members.Add(m);
                }            
            }

			return members;
        }

        /// <summary>
        /// Superusers are the memberships with no OrganizationId. The model is built the same way
        /// as in GetTeamMembers.
        /// </summary>
        public async Task<List<TeamMemberModel>> GetSuperusers()
        {
            var userContexts = await DbContext.UserContexts.Include(uc => uc.User)
                                                            .Where(uc => uc.OrganizationId == null)
                                                            .ToListAsync();
            List<TeamMemberModel> members = new List<TeamMemberModel>();
            foreach (var uc in userContexts)
            {
                var u = uc.User;
                if (u != null)
                {
                    var m = new TeamMemberModel()
                    {
                        Id = uc.UserId,
                        Created = uc.CreatedDate,
                        Role = uc.Role.ToString(),
                        Email = u.Email,
                        FirstName = u.FirstName,
                        LastName = u.LastName,
                        ProfileImageId = u.ProfileImageId
                    };
                    members.Add(m);
                }
            }

            return members;
        }

        /// <summary>
        /// Removes in one save the organization itself, every organization whose ParentId is orgId,
        /// and every organization whose TopOrgId is orgId. The query is only built here; it runs
        /// when RemoveRange enumerates it.
        /// </summary>
        public async Task Delete(int orgId)
		{
			var target = DbContext.Organizations.Where(org => org.Id == orgId ||
															  org.ParentId == orgId || 
															  org.TopOrgId == orgId);

            DbContext.Organizations.RemoveRange(target); 
			await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Replaces each selected respirator that has a new copy with that copy. A copy matches
        /// when its ParentId equals a selected respirator's Id. Example: selected ids [5, 7] and
        /// copies {Id 12, ParentId 5} give [7, 12], and SetSelectedRespiratorsForOrg then
        /// soft-deletes the row for 5 and adds a row for 12. Copies whose parent is not selected
        /// are ignored.
        /// </summary>
        private async Task ChangeSelectedRespirator(int orgId, List<RespiratorModel> newCopiesofRespirators)
		{
			List<SelectRespiratorModel> selectedRespirators = await GetSelectedRespiratorsForOrg(orgId);
			List<SelectRespiratorModel> addRespirators = new List<SelectRespiratorModel>();

            foreach (RespiratorModel newRespirator in newCopiesofRespirators)
            {
				SelectRespiratorModel? changedRespirator = selectedRespirators.Where(r => r.Id == newRespirator.ParentId).FirstOrDefault();
                if(changedRespirator != null)
				{
                    selectedRespirators.Remove(changedRespirator);
                    SelectRespiratorModel selectNewRespirator = new SelectRespiratorModel()
                    {
                        Id = newRespirator.Id,
                        Model = newRespirator.Model,
                        Style = newRespirator.Style,
                        Description = newRespirator.Description,
                        N95 = newRespirator.N95,
                        Manufacturer = newRespirator.Manufacturer,
                        ManufacturerName = newRespirator.Manufacturer.Name
                    };
                    // Replacements are collected here and appended only after the loop, so a copy
                    // added in this pass can never be matched as the parent of a later copy.
                    addRespirators.Add(selectNewRespirator);
                }
            }

			foreach (var addRespirator in addRespirators)
			{
				selectedRespirators.Add(addRespirator);
			}

			await SetSelectedRespiratorsForOrg(orgId, selectedRespirators);
        }

        /// <summary>
        /// Always returns a model with empty lists, even when orgId does not exist, in which case
        /// Id stays at its default. The order of steps matters. The respirator copies are made
        /// before anything is read. SelectableProtocols depends on SelectedRegions and
        /// SelectedProtocols having been filled already. SelectableRespirators depends on tenantId.
        /// SelectedRespirators is read only after the selections have been switched to the copies.
        /// </summary>
        public async Task<ManageOrganization> GetSettings(int orgId, CancellationToken ct)
        {
            var entity = await DbContext.Organizations.Where(x => x.Id == orgId)
                                                        .Include(org => org.CustomFields)
                                                        .Include(x => x.SubOrganizations)
                                                        .Include(x => x.Parent)
                                                        .FirstOrDefaultAsync();

            var settings = new ManageOrganization();
            settings.SelectedRegions = new List<SelectRegionModel>();
            settings.SelectedProtocols = new List<SelectProtocolModel>();
            settings.SelectableProtocols = new List<SelectProtocolModel>();
            settings.SelectableRespirators = new List<SelectRespiratorModel>();
            settings.SelectedRespirators = new List<SelectRespiratorModel>();
            settings.Organizations = new List<SuborgSummaryModel>();
            settings.CustomFields = new List<ManageFieldModel>();

			if (entity != null)
            {
                // Every call can create new respirator copies for the tenant. When it does, the
                // loop below moves this organization and its suborganizations onto them.
                List<RespiratorModel> newCopiesofRespirators = await respiratorService.makeCopyOfDefaultRespirators(entity._tenantId, entity.Id, ct);
                settings.Id = entity.Id;
                settings.Name = entity.Name;
                settings.OrgKey = entity.OrgKey;
                settings.ExternalId = entity.ExternalId;
                settings.logoId = entity.LogoFileId;
                settings.tenantId = entity._tenantId;
                settings.Location = entity.Location;
                settings.SelectedRegions = await GetSelectedRegionsForOrg(entity.Id);
                settings.SelectedProtocols = await GetSelectedProtocolsForOrg(entity.Id);
                settings.SelectableProtocols = await GetSelectableProtocolsForOrg(settings);
                settings.SelectableRespirators = await GetSelectableRespiratorsForOrg(settings, ct);
                //change parent respirators to the new copy
                if (newCopiesofRespirators.Any())
                {
                    await ChangeSelectedRespirator(entity.Id, newCopiesofRespirators);

                    // Suborganizations inherit the parent's respirator selection when they are
                    // created, so they are switched to the same copies here.
                    foreach (var sorg in entity.SubOrganizations)
                    {
                        await ChangeSelectedRespirator(sorg.Id, newCopiesofRespirators);
                    }
                }
                settings.SelectedRespirators = await GetSelectedRespiratorsForOrg(entity.Id);
                settings.CustomFields = new List<ManageFieldModel>();
                // MemberCount is always 0 in this summary, and no membership count is looked up.
                settings.Organizations = entity.SubOrganizations.Select(so =>
                {
                    return new SuborgSummaryModel()
                    {
                        Id = so.Id,
                        Name = so.Name,
                        Created = so.CreatedDate,
                        LogoId = so.LogoFileId,
                        MemberCount = 0
                    };
                }).ToList<SuborgSummaryModel>();


                // Both conditions must hold: ParentId must be set, and Parent must be loaded
                // through the Include. The parent then gets its own view with regions, protocols
                // and respirators computed the same way as for the child, except that no copy step
                // runs for it.
                if (entity.ParentId.HasValue && entity.Parent != null)
                {
                    settings.IsSuborg = true;
                    if(settings.Parent == null)
                    {
                        settings.Parent = new ManageOrganization();
                    }
                    settings.ParentId = entity.ParentId;
                    settings.Parent.Id = entity.Parent.Id;
                    settings.Parent.tenantId = entity.Parent._tenantId;
                    settings.Parent.Name = entity.Parent!=null?entity.Parent.Name : "";
                    settings.Parent.OrgKey = entity.Parent.OrgKey;
                    settings.Parent.Location = entity.Parent.Location;
                    settings.Parent.ExternalId = entity.Parent.ExternalId;
                    settings.Parent.LogoFileId = entity.Parent.LogoFileId;
                    settings.Parent.isFinishedSetUp = entity.Parent.isFinishedSetUp;
                    settings.Parent.SelectedRegions = await GetSelectedRegionsForOrg(entity.Parent.Id);
                    settings.Parent.SelectedProtocols = await GetSelectedProtocolsForOrg(entity.Parent.Id);
                    settings.Parent.SelectableProtocols = await GetSelectableProtocolsForOrg(settings.Parent);
                    settings.Parent.SelectableRespirators = await GetSelectableRespiratorsForOrg(settings.Parent, ct);
                    settings.Parent.SelectedRespirators = await GetSelectedRespiratorsForOrg(entity.Parent.Id);
                }
                else
                {
                    settings.IsSuborg = false;
                }
            }
            return settings;
        }

        /// <summary>
        /// A null list leaves that category unchanged. An empty list soft-deletes every row of that
        /// category. The result is re-read through GetSettings, so it reflects the stored state and
        /// any respirator copies made during that call, not the model that was passed in.
        /// </summary>
        public async Task<ManageOrganization> UpdateSettings(ManageOrganization settingsModel, CancellationToken ct)
        {
            if (settingsModel.SelectedRegions != null)
            {
                await SetSelectedRegionsForOrg(settingsModel.Id, settingsModel.SelectedRegions);
            }

            if (settingsModel.SelectedProtocols != null)
            {
                await SetSelectedProtocolsForOrg(settingsModel.Id, settingsModel.SelectedProtocols);
            }

            if (settingsModel.SelectedRespirators != null)
            {
                await SetSelectedRespiratorsForOrg(settingsModel.Id, settingsModel.SelectedRespirators);
            }

            return await GetSettings(settingsModel.Id, ct);
        }

		public async Task<ManageOrganization> AddCustomField(ManageFieldModel fieldModel, CancellationToken ct)
		{
            // Returns the settings of fieldModel.OrgId, including the respirator copy step that
            // GetSettings runs.
            return await GetSettings(fieldModel.OrgId, ct);
        }

        /// <summary>
        /// Returns every organization without a tenant or parent filter.
        /// </summary>
        internal async Task<List<Organization>> List(CancellationToken ct)
		{
			return await DbContext.Organizations.ToListAsync(ct);
        }

        /// <summary>
        /// Only active rows are counted, meaning rows with DeletedDate null that carry a RegionId.
        /// Rows whose Region was not loaded are skipped.
        /// </summary>
        private async Task<List<SelectRegionModel>> GetSelectedRegionsForOrg(int orgId)
        {
            List<SelectRegionModel> regions = new List<SelectRegionModel>();

            var settings = await DbContext.OrganizationSettings.Where(x => x.OrganizationId == orgId &&
                                                                           x.RegionId != null &&
                                                                           x.DeletedDate == null)
                                                                .Include(x => x.Region).ToListAsync();
            foreach (var s in settings)
            {
                if (s.Region != null)
                {
                    SelectRegionModel r = new SelectRegionModel();
                    r.Id = s.Region.Id;
                    r.Name = s.Region.Name;
                    r.ExternalCode = s.Region.ExternalCode;
                    regions.Add(r);
                }
            }

            return regions;
        }

        /// <summary>
        /// The result is the protocols linked to each selected region, followed by every selected
        /// protocol that is not already in the list. A protocol linked to two selected regions
        /// appears twice, once with each region's name. Example: regions A and B both link to
        /// protocol 3, and protocol 9 is selected, which gives [3 (A), 3 (B), 9].
        /// </summary>
        private async Task<List<SelectProtocolModel>> GetSelectableProtocolsForOrg(ManageOrganization settingsModel)
        {
            List<SelectProtocolModel> protocols = new List<SelectProtocolModel>();

            if (settingsModel.SelectedRegions != null)
            {
                foreach (var region in settingsModel.SelectedRegions)
                {
                    var protocolRegions = await DbContext.ProtocolRegions.Where(x => x.RegionId == region.Id &&
                                                                                     x.DeletedDate == null)
                                                                          .Include(x => x.Protocol)
                                                                          .Include(x => x.Region)
                                                                          .ToListAsync();
                    foreach (var pr in protocolRegions)
                    {
                        if (pr.Protocol != null)
                        {
                            protocols.Add(CreateSelectProtocolModel(pr.Protocol, pr.Region));
                        }
                    }
                }
            }

            if(settingsModel.SelectedProtocols != null)
            {
                foreach (var selectedProtocol in settingsModel.SelectedProtocols)
                {
                    // Only protocols from the region pass are checked, so a duplicate that came
                    // through two regions stays in the list.
                    var existingProtocol = protocols.Where(p => p.Id == selectedProtocol.Id).FirstOrDefault();
                    if(existingProtocol == null)
                    {
                        protocols.Add(selectedProtocol);
                    }
                }
            }

            return protocols;
        }

        /// <summary>
        /// Selected protocols come from active settings rows that carry a ProtocolId. These entries
        /// have an empty RegionName because no region is passed.
        /// </summary>
        private async Task<List<SelectProtocolModel>> GetSelectedProtocolsForOrg(int orgId)
        {
            List<SelectProtocolModel> protocols = new List<SelectProtocolModel>();

            var settings = await DbContext.OrganizationSettings.Where(x => x.OrganizationId == orgId &&
                                                                           x.ProtocolId != null &&
                                                                           x.DeletedDate == null)
                                                                .Include(x => x.Protocol).ToListAsync();
            foreach(var s in settings)
            {
                if(s.Protocol != null)
                {
                    protocols.Add(CreateSelectProtocolModel(s.Protocol));
                }
            }

            return protocols;
        }

        /// <summary>
        /// Every respirator in the organization's tenant can be selected. The tenantId on the model
        /// must already be set when this runs.
        /// </summary>
        private async Task<List<SelectRespiratorModel>> GetSelectableRespiratorsForOrg(ManageOrganization settingsModel, CancellationToken ct)
        {
            List<SelectRespiratorModel> selectableRespirators = new List<SelectRespiratorModel>();

            var respirators = await respiratorService.ListOfEntity(settingsModel.tenantId, ct);
            foreach (var respirator in respirators)
            {
                SelectRespiratorModel selectRespirator = CreateSelectRespiratorModel(respirator);
                selectableRespirators.Add(selectRespirator);
            }

            return selectableRespirators;
        }

        /// <summary>
        /// Only active rows with a RespiratorId count. GetSettings and CreateSubOrg treat this list
        /// as the current selection that gets copied or replaced.
        /// </summary>
        private async Task<List<SelectRespiratorModel>> GetSelectedRespiratorsForOrg(int orgId)
        {
            List<SelectRespiratorModel> respirators = new List<SelectRespiratorModel>();

            var settings = await DbContext.OrganizationSettings.Where(x => x.OrganizationId == orgId &&
                                                                           x.RespiratorId != null &&
                                                                           x.DeletedDate == null)
                                                                .Include(x => x.Respirator).ToListAsync();
            foreach (var rs in settings)
            {
                if (rs.Respirator != null)
                {
                    respirators.Add(CreateSelectRespiratorModel(rs.Respirator));
                }
            }

            return respirators;
        }

        /// <summary>
        /// Makes the stored region rows match selectedRegions. Rows are loaded including
        /// soft-deleted ones, so a region that was chosen before is restored instead of getting a
        /// duplicate row. Example: stored rows for region 1 (active) and region 2 (deleted), with
        /// [2, 3] selected, restore 2, add a row for 3 and mark 1 deleted. Everything is written in
        /// the single SaveChangesAsync at the end.
        /// </summary>
        private async Task SetSelectedRegionsForOrg(int orgId, List<SelectRegionModel> selectedRegions)
        {
            var regionSettings = await DbContext.OrganizationSettings.Where(x => x.OrganizationId == orgId &&
                                                                            x.RegionId != null)
                                                                     .Include(x => x.Region).ToListAsync();

            foreach (var r in selectedRegions)
            {
                // A new row is added only when the match for this region fails the IsNotNull test,
                // that is, when no stored row exists for it.
                if (!regionSettings.Where(rs => rs.RegionId == r.Id).FirstOrDefault()!.IsNotNull())
                {
                    OrganizationSettings settings = new OrganizationSettings()
                    {
                        OrganizationId = orgId,
                        RegionId = r.Id
                    };
                    DbContext.Add(settings);
                }
                else
                {
                    // The row is queried again by org and region, and a soft-deleted one is
                    // brought back by clearing DeletedDate.
                    var setting = await DbContext.OrganizationSettings.Where(x => x.OrganizationId == orgId &&
                                                                                  x.RegionId == r.Id).FirstOrDefaultAsync();
                    if (setting != null && setting.DeletedDate != null)
                    {
                        setting.DeletedDate = null;
                        DbContext.Entry(setting).State = EntityState.Modified;
                    }
                }
            }

            // Every stored row whose region is not in the selection is stamped with the current
            // time. This includes rows that were already soft-deleted, whose DeletedDate is set
            // again.
            foreach (var rs in regionSettings)
            {            
                if(!selectedRegions.Where(r => r.Id == rs.RegionId).FirstOrDefault().IsNotNull())
                {
                    rs.DeletedDate = DateTimeOffset.Now;
                    DbContext.Entry(rs).State = EntityState.Modified;
                }
            }

            await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Works the same way as SetSelectedRegionsForOrg, on rows that carry a ProtocolId.
        /// Selected protocols are restored or added, unselected ones are soft-deleted, and all of
        /// it is saved once.
        /// </summary>
        private async Task SetSelectedProtocolsForOrg(int orgId, List<SelectProtocolModel> selectedProtocols)
        {
            var protocolSettings = await DbContext.OrganizationSettings.Where(x => x.OrganizationId == orgId &&
                                                                              x.ProtocolId != null)
                                                                       .Include(x => x.Protocol).ToListAsync();

            foreach (var p in selectedProtocols)
            {
                if (!protocolSettings.Where(ps => ps.ProtocolId == p.Id).FirstOrDefault().IsNotNull())
                {
                    OrganizationSettings settings = new OrganizationSettings()
                    {
                        OrganizationId = orgId,
                        ProtocolId = p.Id
                    };
                    DbContext.Add(settings);
                }
                else
                {
                    var setting = await DbContext.OrganizationSettings.Where(x => x.OrganizationId == orgId &&
                                                                                  x.ProtocolId == p.Id).FirstOrDefaultAsync();
                    if (setting != null && setting.DeletedDate != null)
                    {
                        setting.DeletedDate = null;
                        DbContext.Entry(setting).State = EntityState.Modified;
                    }
                }
            }

            foreach (var ps in protocolSettings)
            {
                if(!selectedProtocols.Where(p => p.Id == ps.ProtocolId).FirstOrDefault().IsNotNull())
                {
                    ps.DeletedDate = DateTimeOffset.Now;
                    DbContext.Entry(ps).State = EntityState.Modified;
                }
            }

            await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Works the same way as the region and protocol versions, on rows that carry a
        /// RespiratorId. CreateSubOrg and ChangeSelectedRespirator also use it to copy or swap
        /// respirator selections.
        /// </summary>
        private async Task SetSelectedRespiratorsForOrg(int orgId, List<SelectRespiratorModel> selectedRespirators)
        {
            var respiratorSettings = await DbContext.OrganizationSettings.Where(x => x.OrganizationId == orgId &&
                                                                               x.RespiratorId != null)
                                                                        .Include(x => x.Respirator).ToListAsync();

            foreach (var r in selectedRespirators)
            {
                if (!respiratorSettings.Where(rs => rs.RespiratorId == r.Id).FirstOrDefault().IsNotNull())
                {
                    OrganizationSettings settings = new OrganizationSettings()
                    {
                        OrganizationId = orgId,
                        RespiratorId = r.Id
                    };
                    DbContext.Add(settings);
                }
                else
                {
                    var setting = await DbContext.OrganizationSettings.Where(x => x.OrganizationId == orgId &&
                                                                                  x.RespiratorId == r.Id).FirstOrDefaultAsync();
                    if(setting != null && setting.DeletedDate != null)
                    {
                        setting.DeletedDate = null;
                        DbContext.Entry(setting).State = EntityState.Modified;
                    }
                }
            }

            foreach (var rs in respiratorSettings)
            {            
                if(!selectedRespirators.Where(r => r.Id == rs.RespiratorId).FirstOrDefault().IsNotNull())
                {
                    rs.DeletedDate = DateTimeOffset.Now;
                    DbContext.Entry(rs).State = EntityState.Modified;
                }
            }

            await DbContext.SaveChangesAsync();
        }

        /// <summary>
        /// RegionName is an empty string when no region is given, which is the case for protocols
        /// read from the organization's own settings.
        /// </summary>
        internal static SelectProtocolModel CreateSelectProtocolModel(Domain.Entities.Protocol protocol, Region? region = null)
        {
            string RegionName = "";
            if(region != null)
            {
                RegionName = region.Name;
            }
            return new SelectProtocolModel()
            {
                Id = protocol.Id,
                Name = protocol.Name,
                RegionName = RegionName
            };
        }

        /// <summary>
        /// When the respirator has no manufacturer, Manufacturer is a default-constructed model and
        /// ManufacturerName is an empty string, so callers never receive a null manufacturer
        /// object.
        /// </summary>
        internal static SelectRespiratorModel CreateSelectRespiratorModel(Domain.Entities.Respirator respirator)
        {
            RespiratorManufacturerModel manufacturerModel = new RespiratorManufacturerModel();
            if(respirator.Manufacturer != null)
            {
                manufacturerModel.Id = respirator.Manufacturer.Id;
                manufacturerModel.Name = respirator.Manufacturer.Name;
            }
            return new SelectRespiratorModel()
            {
                Id = respirator.Id,
                Model = respirator.Model,
                Style = respirator.Style,
                Description = respirator.Description,
                Manufacturer = manufacturerModel,
                ManufacturerName = respirator.Manufacturer == null ? "" : respirator.Manufacturer.Name,
                N95 = respirator.N95,
                FitFactorPassLevel = respirator.FitFactorPassLevel,
            };
        }

		/// <summary>
		/// Gives -1 both when the organization does not exist and when it has no logo, so the
		/// caller cannot tell these two cases apart.
		/// </summary>
		public async Task<int> GetLogoFileIdFromOrg(int orgId)
		{
			var org = await DbContext.Organizations.Where(o => o.Id == orgId).FirstOrDefaultAsync();
			if(org != null)
			{
				if(org.LogoFileId != null)
				{
					return org.LogoFileId.Value;
				}
				else
				{
					return -1;
				}
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// An organization counts as set up when it has a non-null name, at least one selected
		/// protocol and at least one selected region. The entity is marked Modified only when the
		/// flag changes, but SaveChangesAsync runs in every case. Example: a name, 2 protocols and
		/// 0 regions give false.
		/// </summary>
		public async Task UpdateisFinishedOrg(int orgId, CancellationToken ct)
		{
			var org = await DbContext.Organizations.Where(x => x.Id == orgId).FirstOrDefaultAsync();
			// The call waits synchronously for GetSettings. That call also runs the respirator
			// copy and swap steps before the flag is evaluated.
			var org_settings = GetSettings(orgId, ct).Result;
			if(org != null && org_settings!=null)
			{
				bool initial = org.isFinishedSetUp;
				if(org.Name!=null &&
					org_settings.SelectedProtocols!=null && org_settings.SelectedProtocols.Count > 0 &&
					org_settings.SelectedRegions != null && org_settings.SelectedRegions.Count>0)
				{
					org.isFinishedSetUp = true;
				}
				else
				{
					org.isFinishedSetUp = false;
				}

				if(initial != org.isFinishedSetUp)
				{
					DbContext.Entry(org).State = EntityState.Modified;
				}
			}
			await DbContext.SaveChangesAsync();
		}

		/// <summary>
		/// Returns the stored flag without recomputing it. An organization that does not exist
		/// reads as not set up.
		/// </summary>
		public async Task<bool> isFinishedSetUpOrg(int orgId)
		{
			var org = await DbContext.Organizations.Where(x => x.Id == orgId).FirstOrDefaultAsync();
			if(org != null)
			{
				return org.isFinishedSetUp;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns true exactly when an organization with this id exists, whether or not it is
		/// soft-deleted or part of a hierarchy.
		/// </summary>
		public async Task<bool> isOrgExist(int id, CancellationToken ct)
		{
			var org = await DbContext.Organizations.Where(x => x.Id == id).FirstOrDefaultAsync();
			if(org == null)
			{
				return false;
			}
			return true;

		}

	}
}
