/*
 * Links an organization's data to an external API integration: it stores credentials after a
 * successful authentication, refreshes access tokens, reports which integration types are
 * connected, imports external users as persons and uploads fit tests. The stored ApiIntegration
 * row is the shared state. AddIntegration creates it, and RefreshAuthentication,
 * SynchronizeExternalUsers and UploadAllTests look it up by row id to get its org, URL or refresh
 * token. UploadAllTests calls UploadFitTest once per pending test. UploadFitTest needs the tested
 * person to already carry an ExternalId, which SynchronizeExternalUsers sets when it imports or
 * links people.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Domain.Entities.ApiIntegration;
using Domain.Models.Integrations;
using ThirdPartyIntegrations;
using System.Threading;
using RestSharp;
using Domain.Entities;
using Domain.Entities.Membership;
using System.Net.Http.Json;
using Domain.Models.User;
using Domain.Models.FitTest;

namespace Domain.Services
{
    public class IntegrationService : BaseService
    {
        /// <summary>
        /// Static logger shared by every instance, tagged with this class as its source context.
        /// </summary>
        private static readonly ILogger logger = Log.ForContext<IntegrationService>();
        private readonly UserService userService;
        private readonly PersonService personService;
        private readonly FitTestService fitTestService;
        private readonly RespiratorService respiratorService;

        public IntegrationService(MelnelixBaseDbContext context, Mapper mapper,
            UserService userService, PersonService personService, FitTestService fitTestService, RespiratorService respiratorService) : base(context, mapper)
        {
            this.userService = userService;
            this.personService = personService;
            this.fitTestService = fitTestService;
            this.respiratorService = respiratorService;
        }

        /// <summary>
        /// Matches on the enum's name as stored text and returns the first matching row mapped to a
        /// model, or null when the org has no row of that type.
        /// </summary>
        public async Task<IntegrationInfoModel> GetIntegrationInfo(int orgId, IntegrationType integrationType, CancellationToken ct)
        {
            var entity = await DbContext.ApiIntegrations.Where(i => i.OrgId == orgId && i.IntegrationType == integrationType.ToString()).FirstOrDefaultAsync(ct);
            if (entity != null)
            {
                return mapper.Map<IntegrationInfoModel>(entity);
            }
            return null;
        }

        /// <summary>
        /// Reports status for the top of the organization chain, so a child org sees its root's
        /// integrations. For example, org 7 with parent 3, where 3 has no parent, yields OrgId 3
        /// and the rows stored under org 3.
        /// </summary>
        public async Task<OrganizationIntegrationsModel> GetIntegrationsStatus(int orgId, CancellationToken ct)
        {
            var org = await DbContext.Organizations.FirstOrDefaultAsync(o => o.Id == orgId, ct);
            // If a ParentId points to an org that does not exist, org becomes null and the loop
            // stops. The model then keeps the requested orgId and gets an empty dictionary.
            while (org?.ParentId != null)
                org = await DbContext.Organizations.FirstOrDefaultAsync(o => o.Id == org.ParentId, ct);

            var outModel = new OrganizationIntegrationsModel
            {
                OrgId = org?.Id ?? orgId
            };

            var integrations = new Dictionary<string, IntegrationStatusModel>();
            if (org != null)
            {
                // This is only a query definition. Each FirstOrDefaultAsync below runs its own
                // database query, one per enum member, and each member gets an entry keyed by its
                // name, connected or not.
                var dbIntegrations = DbContext.ApiIntegrations.Where(i => i.OrgId == org.Id);
                foreach (var name in Enum.GetNames(typeof(IntegrationType)))
                {
                    var integrationType = Enum.Parse<IntegrationType>(name);
                    var integration = await dbIntegrations.FirstOrDefaultAsync(i => i.IntegrationType == name, ct);
                    integrations[name] = new IntegrationStatusModel
                    {
                        Connected = integration != null,
                        LastSynced = integration?.LastDataSync,
                        IntegrationType = integrationType
                    };
                }
            }
            outModel.Integrations = integrations;

            return outModel;
        }

        /// <summary>
        /// Resolves the creator's subject to a local user id and returns false, without contacting
        /// the API, when no user is found.
        /// </summary>
        public async Task<bool> AddIntegration(int orgId, IApiIntegration apiIntegration, string creatorSub, string apiKey, string apiUrl, CancellationToken ct)
        {
            var user = await userService.GetUserInfo(creatorSub, ct);
            if (user != null)
            {
                return await AddIntegration(orgId, apiIntegration, user.Id, apiKey, apiUrl, ct);
            }
            return false;
        }

        /// <summary>
        /// The API key is stored as RefreshToken because RefreshAuthentication later
        /// re-authenticates with it. The type is recorded as CorityApiIntegration whatever
        /// implementation is passed in. Save errors are logged and turned into false, but an
        /// exception from Authenticate is outside the try and propagates.
        /// </summary>
        public async Task<bool> AddIntegration(int orgId, IApiIntegration apiIntegration, int creatorId, string apiKey, string apiUrl, CancellationToken ct)
        {
            var auth_res = await apiIntegration.Authenticate(apiUrl, apiKey, ct);
            if (auth_res != null)
            {
                try
                {
                    var integrationEntity = new ApiIntegration
                    {
                        OrgId = orgId,
                        CreatorId = creatorId,
                        ApiUrl = apiUrl,
                        RefreshToken = apiKey,
                        AccessToken = auth_res.AccessToken,
                        LastTokenRefresh = DateTimeOffset.Now,
                        TokenExpiration = auth_res.ExpirationDate,
                        IntegrationType = IntegrationType.CorityApiIntegration.ToString()
                    };
                    await DbContext.ApiIntegrations.AddAsync(integrationEntity, ct);
                    await DbContext.SaveChangesAsync(ct);
                    return true;
                }
                catch (Exception e)
                {
                    logger.Error(e, e.Message);
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up by the integration row id, not the org id. Returns null when the row is
        /// missing, has no refresh token, or authentication yields null. Otherwise it saves and
        /// returns the new access token.
        /// </summary>
        public async Task<string> RefreshAuthentication(int entityId, IApiIntegration apiIntegration, CancellationToken ct)
        {
            var integrationEntity = await DbContext.ApiIntegrations.Where(i => i.Id == entityId).FirstOrDefaultAsync(ct);
            if (integrationEntity != null && integrationEntity.RefreshToken != null)
            {
                var auth_res = await apiIntegration.Authenticate(integrationEntity.ApiUrl, integrationEntity.RefreshToken, ct);
                if (auth_res != null)
                {
                    integrationEntity.AccessToken = auth_res.AccessToken;
                    integrationEntity.TokenExpiration = auth_res.ExpirationDate;
                    integrationEntity.LastTokenRefresh = DateTimeOffset.Now;
                    await DbContext.SaveChangesAsync(ct);
                    return auth_res.AccessToken;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when the fit test does not exist. Throws ThirdPartyException when the
        /// person, the person's external link or the respirator is missing; UploadAllTests catches
        /// that type per test.
        /// </summary>
        public async Task<FitTestStructure> UploadFitTest(int fitTestId, IApiIntegration apiIntegration, CancellationToken ct)
        {
            var fitTest = await fitTestService.Get(fitTestId, ct);
            if (fitTest != null)
            {
                var testee = await personService.GetByEntity(fitTest.PersonId, ct);
                var respirator = await respiratorService.GetByEntity(fitTest.RespiratorId, ct);
                if (testee == null)
                {
                    throw new ThirdPartyException($"Could not find user ID {fitTest.PersonId} for test ID {fitTestId}");
                }
                if (testee.ExternalId == null)
                {
                    throw new ThirdPartyException($"Could not find external account linked for {testee.LastName}, {testee.FirstName} {testee.MiddleName}");
                }
                if (respirator == null)
                {
                    throw new ThirdPartyException($"Could not find respirator ID {fitTest.RespiratorId} for test ID {fitTestId}");
                }

                // Pass is decided locally against the respirator's pass level. For example, fit
                // factor 150 with pass level 100 gives true, and exactly 100 also passes.
                var coritySyncedTest = new FitTestStructure
                {
                    EmployeeId = testee.ExternalId,
                    ExamDate = fitTest.ExamDate.DateTime,
                    AverageAmbient = fitTest.AverageAmbient,
                    OverallFitFactor = fitTest.OverallFitFactor,
                    OverallPass = fitTest.OverallFitFactor >= respirator.FitFactorPassLevel,
                    Respirator = new RespiratorStructure
                    {
                        Id = respirator.ExternalId,
                        Description = respirator.Description
                    }
                };
                // Only a non-null reply is recorded. The fit test gets the remote id, and the
                // respirator takes the remote respirator id only if it had none, so an existing
                // link is never overwritten.
                var syncedTest = await apiIntegration.CreateFitTest(fitTestId, coritySyncedTest, ct);
                if (syncedTest != null)
                {
                    await fitTestService.UpdateExternalId(fitTestId, syncedTest.ExternalId, ct);
                    if (respirator.ExternalId == null)
                    {
                        await respiratorService.UpdateExternalId(fitTest.RespiratorId, syncedTest.RespiratorId, ct);
                    }
                }
                return syncedTest;
            }
            return null;
        }

        /// <summary>
        /// Imports the integration's external users into its org. Users with no match become new
        /// persons, a single match without an ExternalId is linked, and users with several matches
        /// are skipped.
        /// </summary>
        public async Task<SynchronizationResultModel> SynchronizeExternalUsers(int entityId, IApiIntegration apiIntegration, CancellationToken ct)
        {
            SynchronizationResultModel result = new SynchronizationResultModel();
            var integrationEntity = await DbContext.ApiIntegrations.Where(i => i.Id == entityId).FirstOrDefaultAsync(ct);
            if (integrationEntity != null)
            {
                var orgId = integrationEntity.OrgId;
                // No cancellation token is passed here, so cancellation is not observed during the
                // user fetch.
                var externalUsers = await apiIntegration.GetUsers();

                if (externalUsers.Any())
                {
                    // Loaded once, before the loop. Persons created in this run are not added to
                    // this list, so two external users with the same name both create new persons.
                    var people = await DbContext.Persons.Include(p => p.Contexts)
                        .Where(p => p.Contexts.Any(pc => pc.OrganizationId == integrationEntity.OrgId))
                        .ToListAsync();
                    var importedPeople = new List<Person>();
                    var modifiedPeople = new List<Person>();
                    var linkedPeople = new List<Person>();
                    foreach (var user in externalUsers)
                    {
                        // Case-insensitive name key. For example, "Ann" and "Lee" become
                        // "ann:lee"; a null first name gives ":lee".
                        var personKey = user.FirstName?.ToLower() + ":" + user.LastName?.ToLower();
                        // A person matches on external id when the user has a non-empty one, or on
                        // the name key. The query is lazy and is re-evaluated by each Any, Count
                        // and First call.
                        var matchingPeople = people.Where(p => (!string.IsNullOrEmpty(user.ExternalId) && p.ExternalId == user.ExternalId) || personKey == p.FirstName?.ToLower() + ":" + p.LastName?.ToLower());
                        if (!matchingPeople.Any())
                        {
                            var person = new Person
                            {
                                FirstName = user.FirstName,
                                MiddleName = user.MiddleName,
                                LastName = user.LastName,
                                DateOfBirth = user.DateOfBirth,
                                IdNumber = user.EmployeeId,
                                ExternalId = user.ExternalId
                            };
                            // The membership context ties the new person to the integration's org,
                            // which the people query above and UploadAllTests both filter on.
                            person.Contexts.Add(
                                new PersonContext
                                {
                                    ContextType = PersonContextType.Membership,
                                    OrganizationId = orgId
                                }
                            );
                            importedPeople.Add(person);
                        }
                        else if (matchingPeople.Count() == 1)
                        {
                            // A person who already has an ExternalId is left untouched. The link
                            // is saved by the SaveChangesAsync below because this person is a
                            // tracked entity loaded from the context.
                            var person = matchingPeople.First();
                            if (person.ExternalId == null)
                            {
                                person.ExternalId = user.ExternalId;
                                linkedPeople.Add(person);
                            }
                        }
                    }
                    await DbContext.Persons.AddRangeAsync(importedPeople, ct);
                    result.Succeeded = true;
                    result.CreatedCount = importedPeople.Count;
                    result.ModifiedCount = modifiedPeople.Count + linkedPeople.Count;

                    // LastDataSync is set only on a non-empty fetch, and GetIntegrationsStatus
                    // reports it as LastSynced.
                    integrationEntity.LastDataSync = DateTimeOffset.Now;
                    result.LastSynced = integrationEntity.LastDataSync;

                    await DbContext.SaveChangesAsync(ct);
                }
                else
                {
                    // An empty fetch saves nothing and leaves Succeeded at its default.
                    result.ErrorMessage = "Retrieved Empty Data From Third Party";
                }
            }
            else
            {
                result.ErrorMessage = "Could Not Find Organization's Integration Info";
            }

            return result;
        }
        
        /// <summary>
        /// Uploads every pending fit test for the integration's org and collects per-test failures
        /// into one result.
        /// </summary>
        public async Task<SynchronizationResultModel> UploadAllTests(int entityId, IApiIntegration apiIntegration, CancellationToken ct)
        {
            SynchronizationResultModel result = new SynchronizationResultModel();
            var integrationEntity = await DbContext.ApiIntegrations.Where(i => i.Id == entityId).FirstOrDefaultAsync(ct);
            if (integrationEntity != null)
            {
                var orgId = integrationEntity.OrgId;
                // IgnoreQueryFilters includes tests the context would normally filter out.
                // Requiring a person ExternalId here avoids the missing-link exception in
                // UploadFitTest for these tests.
                var unsyncedTests = await DbContext.FitTests
                        .IgnoreQueryFilters()
                        .Include(ft => ft.Person).ThenInclude(p => p.Contexts)
                        .Where(ft => ft.ExternalId == null && ft.PersonId != 0 && ft.Person.ExternalId != null && ft.Person.Contexts.Any(pc => pc.OrganizationId == orgId)).ToListAsync(ct);

                var failedTests = new List<Entities.FitTest>();
                foreach (var test in unsyncedTests)
                {
                    // Only ThirdPartyException is caught, so any other exception ends the loop and
                    // propagates. Succeeded becomes true after the first upload that does not
                    // throw, and with no pending tests it stays at its default.
                    try
                    {
                        await UploadFitTest(test.Id, apiIntegration, ct);
                        result.CreatedCount++;
                        result.Succeeded = true;
                    }
                    catch (ThirdPartyException e)
                    {
                        failedTests.Add(test);
                        logger.Warning(e, $"Failed to sync test ID {test.Id}");
                    }
                }
                // For example, 5 tests with ids 12 and 15 throwing give CreatedCount 3, FailCount
                // 2 and the message ending "12, 15".
                result.FailCount = failedTests.Count;
                if (result.FailCount > 0)
                {
                    result.ErrorMessage = "Following tests could not be synced: " + string.Join(", ", failedTests.Select(ft=>ft.Id));
                }
            }
            else
            {
                result.ErrorMessage = "Could Not Find Organization's Integration Info";
            }

            return result;
        }
    }

}
