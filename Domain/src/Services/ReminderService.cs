/*
 * Manages reminder settings for each organization and communication methods for each person, and
 * selects the people whose fit test expiration is coming up. Settings and methods are read and
 * written directly through the inherited DbContext, and each write saves at once.
 * GetAllOrgsWithEnabledReminders finds the organizations whose settings are switched on.
 * GetAllPersonsToRemind then takes one organization and a number of days ahead and builds a
 * RemindPersonModel for each matching person in that organization's tenant. AddReminderToQueue
 * puts such models on a static in-memory list that every instance of the service shares.
 */
using Domain.Entities;
using Domain.Models.Reminders;
using Domain.Services;
using Microsoft.EntityFrameworkCore;
using SharedLib;

namespace Domain.Services
{
    public class ReminderService : BaseService
    {
        /// <summary>
        /// Because the field is static, the queue is shared by all service instances and exists
        /// only in process memory; writers lock on the list object itself.
        /// </summary>
        public static List<RemindPersonModel> reminderQueue = new List<RemindPersonModel>();
        
        public ReminderService(MelnelixBaseDbContext context, AutoMapper.Mapper mapper) : base(context, mapper)
        {
        }
        
        
        public async Task UpdateOrgReminderSettings(int orgId, ReminderSettingsModel model)
        {
            // Works as an upsert keyed by OrganizationId: the first call inserts a settings row
            // and later calls overwrite it.
            var existingSettings = await DbContext.ReminderSettings
                .FirstOrDefaultAsync(x => x.OrganizationId == orgId);

            if (existingSettings == null)
            {
                existingSettings = new ReminderSettings
                {
                    OrganizationId = orgId,
                    Enabled = model.Enabled,
                    CommunicationMethods = model.CommunicationMethods,
                    PreferredTimezone = model.PreferredTimezone ?? "America/New_York",
                    PreferredLanguage = model.PreferredLanguage ?? "en-US",
                    ReminderSchedule = model.ReminderSchedule
                };
                
                DbContext.ReminderSettings.Add(existingSettings);

            }
            else
            {
                existingSettings.Enabled = model.Enabled;
                existingSettings.CommunicationMethods = model.CommunicationMethods;
                // The same defaults as on insert apply here, so a null timezone or language resets
                // the stored value to the default instead of keeping it.
                existingSettings.PreferredTimezone = model.PreferredTimezone ?? "America/New_York";
                existingSettings.PreferredLanguage = model.PreferredLanguage ?? "en-US";
                existingSettings.ReminderSchedule = model.ReminderSchedule;

            }
            await DbContext.SaveChangesAsync();
        }

        public async Task<ReminderSettingsModel?> GetOrgReminderSettings(int orgId)
        {
            var existingSettings = await DbContext.ReminderSettings
                .FirstOrDefaultAsync(x => x.OrganizationId == orgId);
            
            // Returning null tells an organization with no settings row apart from one whose
            // reminders are disabled.
            if(existingSettings == null)
                return null;

            return new ReminderSettingsModel()
            {
                Enabled = existingSettings.Enabled,
                CommunicationMethods = existingSettings.CommunicationMethods,
                PreferredTimezone = existingSettings.PreferredTimezone,
                PreferredLanguage = existingSettings.PreferredLanguage,
                ReminderSchedule = existingSettings.ReminderSchedule
            };
        }

        public async Task<List<GetCommunicationMethodModel>> GetCommunicationMethods(int personId)
        {
            var commMethods = await DbContext.CommunicationMethods
                .Where(cm => cm.PersonId == personId)
                .ToListAsync();

            var result = new List<GetCommunicationMethodModel>();

            // A person with no methods gets an empty list, never null.
            if(commMethods == null || !commMethods.Any())
                return result;

            result = commMethods.Select(cm => new GetCommunicationMethodModel()
            {
                Id = cm.Id,
                Enabled = cm.Enabled,
                Type = cm.Type,
                Value = cm.Value,
                Status = cm.Status,
                MostRecentAttempt = cm.MostRecentAttempt,
                LastSuccessfulDelivery = cm.LastSuccessfulDelivery
            }).ToList();
                
            return result;
        }
        
        public async Task AddCommunicationMethod(int personId, CreateCommunicationMethodModel model)
        {
            // This check allows only one method of each Type per person; a duplicate type throws
            // InvalidOperationException before anything is added or saved.
            var typeExists = await DbContext.CommunicationMethods
                .AnyAsync(cm => cm.Type == model.Type && cm.PersonId == personId);

            var newMethod = new CommunicationMethod()
            {
                PersonId = personId,
                Enabled = model.Enabled,
                Value = model.Value,
                Type = model.Type
            };
            
            if(typeExists)
                throw new InvalidOperationException($"A communication method of type {model.Type} already exists for this person.");
            
            await DbContext.CommunicationMethods.AddAsync(newMethod);
            await DbContext.SaveChangesAsync();
        }

        public async Task RemoveCommunicationMethod(int commId)
        {
            // ExecuteDeleteAsync sends the delete straight to the database without loading or
            // tracking the row or calling SaveChanges; an unknown id deletes nothing and raises no
            // error.
            await DbContext.CommunicationMethods
                .Where(cm => cm.Id == commId)
                .ExecuteDeleteAsync();
        }

        public async Task UpdateCommunicationMethod(UpdateCommunicationMethodModel model)
        {
            var existingCommMethod = await DbContext.CommunicationMethods
                .Where(x => x.Id == model.Id)
                .FirstOrDefaultAsync();
            
            if(existingCommMethod == null)
                throw new InvalidOperationException($"Communication method with ID {model.Id} does not exist.");
            
            // Only Enabled and Value are updated; Type and PersonId keep their stored values.
            existingCommMethod.Enabled = model.Enabled;
            existingCommMethod.Value = model.Value;
            
            await DbContext.SaveChangesAsync();
        }

        public async Task AddReminderToQueue(RemindPersonModel model)
        {
            // List<T> does not support concurrent writers, so every Add is serialized by locking
            // on the shared list.
            lock (reminderQueue)
            {
                reminderQueue.Add(model);
            }
        }

        public async Task SendRemindersFromQueue()
        {
        }
        
        public async Task<List<RemindPersonModel>> GetAllPersonsToRemind(int orgId, int DaysLeft)
        {
            List<RemindPersonModel> remindUsers = new List<RemindPersonModel>();
            // An unknown orgId skips the query and yields an empty list rather than an error.
            var org = await DbContext.Organizations
                .Include(o => o.ReminderSettings)
                .FirstOrDefaultAsync(o => o.Id == orgId);

           
            if (org != null)
            {
                // Matching is by UTC calendar day: with DaysLeft 7, only persons whose expiration
                // date equals today's UTC date plus seven days are picked, whatever the time of
                // day on either side.
                var TargetExpirationDate = DateTime.UtcNow.AddDays(DaysLeft).Date;
                // Persons belong to the organization through its tenant id and need at least one
                // enabled communication method to be picked. The Include still loads all their
                // methods, including disabled ones, into the model.
                var usersToRemind = await DbContext.Persons
                    .Include(u => u.CommunicationMethods)
                    .Where(u => u._tenantId == org._tenantId)
                    .Where(u => u.CommunicationMethods.Any(cm => cm.Enabled))
                    .Where(u => u.NextFitTestExpiration.HasValue && u.NextFitTestExpiration.Value.Date == TargetExpirationDate)
                    .ToListAsync();
                
                
                foreach (var person in usersToRemind)
                {
                    // OrgLanguage falls back to en-US when the organization has no settings row or
                    // no language set.
                    var remindPerson = new RemindPersonModel()
                    {
                        Name = person.FirstName + " " + person.LastName,
                        OrganizationId = org.Id,
                        OrganizationName = org.Name,
                        OrgLanguage = org.ReminderSettings?.PreferredLanguage ?? "en-US",
                        DaysLeft = DaysLeft,
                        CommunicationMethods = person.CommunicationMethods.Select(cm => new GetCommunicationMethodModel()
                        {
                            Id = cm.Id,
                            Enabled = cm.Enabled,
                            Type = cm.Type,
                            Value = cm.Value,
                            Status = cm.Status,
                            MostRecentAttempt = cm.MostRecentAttempt,
                            LastSuccessfulDelivery = cm.LastSuccessfulDelivery
                        }).ToList()                        
                    };
                    remindUsers.Add(remindPerson);
                }
            }
            
            return remindUsers;
        }


        public async Task<List<OrgReminderSettingModel?>> GetAllOrgsWithEnabledReminders()
        {
            var orgs = await DbContext.Organizations
                .Include(org => org.ReminderSettings)
                .Where(x => x.ReminderSettings != null && x.ReminderSettings.Enabled)
                .ToListAsync();

            var response = new List<OrgReminderSettingModel?>();
            
            foreach (var org in orgs)
            {
                response.Add(new OrgReminderSettingModel()
                {
                    OrganizationId = org.Id,
                    OrganizationName = org.Name,
                    Enabled = org.ReminderSettings!.Enabled,
                    CommunicationMethods = org.ReminderSettings.CommunicationMethods,
                    PreferredTimezone = org.ReminderSettings.PreferredTimezone,
                    PreferredLanguage = org.ReminderSettings.PreferredLanguage,
                    ReminderSchedule = org.ReminderSettings.ReminderSchedule
                });
            }
            return response;
        }
    }
}
