/*
 * Manages invitation links: each invite gets a fresh GUID token, is stored as an InviteLink row,
 * and is emailed as a URL of the form base URL + "/InviteLink/" + token. Pending invites are
 * listed in two groups: organization members, and Superuser/Developer invites. Redeeming a token
 * checks that it is unused, not deleted, under seven days old and issued to the caller's email,
 * then creates the user, marks the link consumed and grants either superuser rights or
 * organization membership. All methods share the DbContext from BaseService and save their own
 * changes.
 */
using AutoMapper;
using Azure.Core;
using Domain.Entities;
using Domain.Entities.Permissions;
using Domain.Models.InviteLink;
using Domain.Models.Organization;
using Domain.Services.EmailService;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Domain.Models.Organization;
using System.Diagnostics;
using Serilog;

namespace Domain.Services
{
    public class InviteLinkService : BaseService
    {
        /// <summary>
        /// One static logger for every instance, tagged with this class; only redemption writes to
        /// it.
        /// </summary>
        private static readonly ILogger logger = Log.ForContext<InviteLinkService>();

        private readonly IEmailService _emailService;
        private readonly UserService _userService;
        /// <summary>
        /// Read from the "AppBaseUrl" configuration key, or empty when the key is absent, so invite
        /// URLs would then be just "/InviteLink/" plus the token.
        /// </summary>
        private readonly string _baseUrl;

        public InviteLinkService(MelnelixBaseDbContext context, Mapper mapper, IEmailService emailService, UserService userService, IConfiguration configuration) : base(context, mapper)
        {
            _emailService = emailService;
            _userService = userService;
            _baseUrl = configuration["AppBaseUrl"] ?? "";
        }

        /// <summary>
        /// Soft delete: the row stays but gets a DeletedDate, which both pending lists and
        /// redemption treat as gone. An unknown id changes nothing.
        /// </summary>
        public async Task DeleteInvitation(int inviteId)
        {
            var invite = await DbContext.InviteLinks.Where(il => il.Id == inviteId).FirstOrDefaultAsync();
            if (invite != null)
            {
                invite.DeletedDate = DateTimeOffset.Now;
                DbContext.Entry(invite).State = EntityState.Modified;
                await DbContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Superuser invites are routed off before the organization lookup. For any other type,
        /// when no organization matches OrgId, nothing is stored or emailed.
        /// </summary>
        public async Task<string> CreateInvite(string creatorEmail, InviteLinkCreateModel model, CancellationToken ct = default)
        {
            //Skip organization issues for Superuser invites - OrgID is 1
            if (model.InviteType == "Superuser")
            {
                return await CreateSuperuserInvite(creatorEmail, model, ct);
            }

            var guid_string = Guid.NewGuid().ToString();
            var org = DbContext.Organizations.FirstOrDefault(o => o.Id == model.OrgId);
            if (org != null)
            {
                // With an empty base URL this yields "/InviteLink/" followed by the 36-character
                // GUID text.
                var URLLink = _baseUrl + "/InviteLink/" + guid_string;
                var m = new InviteLink { Link = guid_string, Role = model.Role, Email = model.Email, OrgID = model.OrgId, InviteType = model.InviteType };
                await DbContext.InviteLinks.AddAsync(m);
                // The row is saved before the email call, so if sending throws, the stored invite
                // remains.
                await DbContext.SaveChangesAsync();
                var emailData = new EmailData("mail@app.example", creatorEmail, "", model.Name, model.Email, URLLink);
                // Only the exact value "NewCustomer" picks the customer email; null or any other
                // type gets the team member email.
                if (model.InviteType is not null && model.InviteType == "NewCustomer")
                {
                    await _emailService.NewCustomerInvite(emailData, org.Name);
                }
                else
                {
                    await _emailService.TeamMemberOrgInvite(emailData, org.Name);
                }
            }
            return guid_string;
        }

        /// <summary>
        /// Public, so it can be called directly, not just through CreateInvite. The stored Role
        /// comes from the model, while OrgID is fixed and no organization lookup is done.
        /// </summary>
        public async Task<string> CreateSuperuserInvite(string creatorEmail, InviteLinkCreateModel model, CancellationToken ct = default)
        {
            var guid_string = Guid.NewGuid().ToString();
            var URLLink = _baseUrl + "/InviteLink/" + guid_string;

            var i = new InviteLink
            {
                Link = guid_string,
                Role = model.Role,
                Email = model.Email,
                InviteType = model.InviteType,
                OrgID = 1
            };

            await DbContext.InviteLinks.AddAsync(i);
            await DbContext.SaveChangesAsync();
            var emailData = new EmailData("mail@app.example", creatorEmail, "", model.Name, model.Email, URLLink);
            await _emailService.AdminMemberInvite(emailData);

            return guid_string;

        }

        public async Task<List<PendingTeamMemberModel>> GetPendingTeamMembers(int orgId)
        {
            // Superuser and Developer roles are excluded here because GetPendingSuperusers lists
            // them. Expired invites are still returned, only flagged.
            var invitelinks = await DbContext.InviteLinks.Where(il => il.DeletedDate == null).
                Where(il => il.OrgID == orgId)
                .Where(il => il.IsConsumed == false)
                .Where(il => il.Role != RoleType.Superuser && il.Role != RoleType.Developer)
                .ToListAsync();
            List<PendingTeamMemberModel> pendingTeamMemberModels = new List<PendingTeamMemberModel>();

            foreach (var invite in invitelinks)
            {
                var pendingMember = new PendingTeamMemberModel
                {
                    InviteLinkId = invite.Id,
                    CreatedDate = invite.CreatedDate,
                    Role = invite.Role,
                    Email = invite.Email,
                    Expired = (DateTimeOffset.Now - invite.CreatedDate).TotalDays >= 7
                };

                pendingTeamMemberModels.Add(pendingMember);
            }

            return pendingTeamMemberModels;
        }

        public async Task<List<PendingTeamMemberModel>> GetPendingSuperusers()
        {
            // No organization filter, so Superuser and Developer invites from every organization
            // are returned.
            var invitelinks = await DbContext.InviteLinks.Where(il => il.DeletedDate == null)
                .Where(il => il.Role == RoleType.Superuser || il.Role == RoleType.Developer)
                .Where(il => il.IsConsumed == false)
                .ToListAsync();
            List<PendingTeamMemberModel> pendingSuperusers = new List<PendingTeamMemberModel>();

            foreach (var invite in invitelinks)
            {
                var pendingMember = new PendingTeamMemberModel
                {
                    InviteLinkId = invite.Id,
                    CreatedDate = invite.CreatedDate,
                    Role = invite.Role,
                    Email = invite.Email,
                    Expired = (DateTimeOffset.Now - invite.CreatedDate).TotalDays >= 7
                };

                pendingSuperusers.Add(pendingMember);
            }

            return pendingSuperusers;
        }


        /// <summary>
        /// Redeems the token in guid for the signed-in identity. Every rejection returns an empty
        /// InviteLinkDetailModel, so callers can only tell reasons apart through the debug logs. A
        /// filled model means the link was consumed and access granted.
        /// </summary>
        public async Task<InviteLinkDetailModel> InviteLink(string fname, string lname, string email, string subid, string guid, CancellationToken ct)
        {
            int? createdUserId = null;
            var invitelink = await DbContext.InviteLinks.Where(x => x.Link == guid).Include(l => l.Org).FirstOrDefaultAsync();
            if (invitelink is not null)
            {
                if (invitelink.IsConsumed)
                {
                    logger.Debug("Link has been consumed by this subid {subid}", subid);
                    return new InviteLinkDetailModel();
                }

                // Uses the same seven-day cutoff as the pending lists, so a link shown as Expired
                // there is rejected here.
                if (invitelink.DeletedDate != null || (DateTimeOffset.Now - invitelink.CreatedDate).TotalDays >= 7)
                {
                    logger.Debug("Link is deleted or expired for this subid {subid}", subid);
                    return new InviteLinkDetailModel();
                }

                if (!string.Equals(invitelink.Email?.Trim(), email?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    logger.Debug("Link was issued to a different email than the one of this subid {subid}", subid);
                    return new InviteLinkDetailModel();
                }

                // createdUserId starts as null, so this branch runs on every accepted link and
                // CreateUser is called even for a subid that may already have a user.
                if (createdUserId is null)
                {
                    var user = new Domain.Models.User.CreateUserModel
                    {
                        SubId = subid,
                        Username = "",
                        FirstName = fname,
                        LastName = lname,
                        Email = email
                    };

                    await _userService.CreateUser(user);

                    // The id is looked up again by subid after creation. If no user is found,
                    // control falls through to the final empty return and the link stays
                    // unconsumed.
                    createdUserId = await _userService.getUserId(subid, ct);
                }

                if (createdUserId is not null)
                {
                    var userId = createdUserId.Value;
                    // The link is marked consumed and saved before the membership checks below.
                    // Any later early return therefore still leaves it used.
                    invitelink.IsConsumed = true;
                    try
                    {
                        DbContext.Entry(invitelink).State = EntityState.Modified;
                        await DbContext.SaveChangesAsync(ct);
                    }
                    catch (Exception e)
                    {
                        // A failed save is only written to the console. The caller gets the empty
                        // model and the link stays unconsumed in the database.
                        Console.Write(e.Message);
                        return new InviteLinkDetailModel();
                    }

                    InviteLinkDetailModel model = new()
                    {
                        Link = invitelink.Link,
                        Role = invitelink.Role,
                        Email = invitelink.Email,
                        OrgID = invitelink.OrgID,
                        IsConsumed = invitelink.IsConsumed,
                        UserID = userId
                    };

                    // Looks for an existing context with the same organization, user and role. If
                    // one exists, an empty model is returned although the link was already
                    // consumed above.
                    var orgHistory = DbContext.UserContexts.Include(uc => uc.User)
                        .Where(uc => uc.OrganizationId == invitelink.OrgID).Where(uc => uc.UserId == userId).Where(uc => uc.Role == invitelink.Role).FirstOrDefault();

                    if (orgHistory is not null)
                    {
                        return new InviteLinkDetailModel();
                    }

                    // Superuser and Developer invites grant superuser status and ignore OrgID.
                    // Every other role joins the invite's organization with that role.
                    if (invitelink.Role == RoleType.Superuser || invitelink.Role == RoleType.Developer)
                    {
                        await _userService.AddSuperuser(userId);
                    }
                    else
                    {
                        await _userService.JoinOrg(invitelink.OrgID, userId, invitelink.Role);
                    }

                    return model;
                }

                return new InviteLinkDetailModel();
            }
            return new InviteLinkDetailModel();
        }
    }
}
