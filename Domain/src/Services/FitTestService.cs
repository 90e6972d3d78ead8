/*
 * Handles fit test records in the shared EF Core context: it creates, reads, updates and deletes
 * them, and uses AutoMapper to convert between FitTest entities and the model types. Most read
 * methods eagerly load the person, operator, respirator with manufacturer, device, protocol and
 * exercises, and call IgnoreQueryFilters so rows hidden by global filters still come back. Report
 * variants then fill in fields the mapping leaves unset, such as company name, location and
 * signature flags. Person summaries merge people with tests and people without tests into one list
 * sorted by id. The send methods turn reports into a PDF stream through PdfService and pass it to
 * the email service.
 */
using AutoMapper;
using Domain.Entities;
using Domain.Entities.Membership;
using Domain.Models.FitTest;
using Domain.Models.Organization;
using Domain.Models.Person;
using Domain.Services.EmailService;
using Microsoft.EntityFrameworkCore;
using System.Diagnostics.Metrics;
using System.Threading;

namespace Domain.Services
{
    public class FitTestService : BaseService
    {
        private readonly RespiratorService Respirators;
        private readonly ProtocolService Protocols;
        private readonly IEmailService Emails;
        /// <summary>
        /// Pdf and Emails are used together by the two send methods; orgService supplies the
        /// fallback company name in GetReportWithOrgInfo.
        /// </summary>
        private readonly PdfService Pdf;
        private readonly PersonService personService;
        private readonly OrganizationService orgService;
        /// <summary>
        /// The context and mapper are passed to BaseService, and the methods below reach them as
        /// DbContext and mapper.
        /// </summary>
        public FitTestService(MelnelixBaseDbContext context,
            Mapper mapper,
            RespiratorService respiratorService,
            ProtocolService protocolService,
            IEmailService emailService,
            PdfService pdfService,
            PersonService personService,
            OrganizationService organizationService) : base(context, mapper)
        {
            Respirators = respiratorService;
            Protocols = protocolService;
            Emails = emailService;
            Pdf = pdfService;
            this.personService = personService;
            this.orgService = organizationService;
        }

        /// <summary>
        /// Builds a FitTestModel from the separate arguments, maps it to a new entity and saves it.
        /// It then copies the generated key back, so the caller receives the same model instance
        /// with Id set and the exercises list exactly as passed.
        /// </summary>
        public async Task<FitTestModel> Create(int personId, int? testerId, string? testerName, int respiratorId, int? deviceId, int protocolId, double ambient, double fitfactor, ComfortScore? comfortScore, ComfortCompetency? comfortCompetency, ComfortValidation? comfortValidation, string? maskSize, DateTimeOffset examDate, List<FitTestExerciseModel> exercises, bool n95Enabled, string? notes, ResultStatus? resultStatus, string? externalId, CancellationToken ct)
        {
            var fitTest = new FitTestModel()
            {
                PersonId = personId,
                OperatorId = testerId,
                OperatorName = testerName,
                RespiratorId = respiratorId,
                DeviceId = deviceId,
                ProtocolId = protocolId,
                AverageAmbient = ambient,
                OverallFitFactor = fitfactor,
                MaskSize = maskSize,
                ComfortScore = comfortScore,
                ComfortValidation = comfortValidation,
                ComfortCompetency = comfortCompetency,
                ExamDate = examDate,
                N95Enabled = n95Enabled,
                Notes = notes,
                ResultStatus = resultStatus,
                ExternalId = externalId,
                Exercises = exercises
            };
            // The entity's Id is only assigned by the database during SaveChangesAsync, which is
            // why Id is read from ft after the save and not before.
            var ft = mapper.Map<FitTest>(fitTest);

            await DbContext.FitTests.AddAsync(ft, ct);
            await DbContext.SaveChangesAsync(ct);
            fitTest.Id = ft.Id;
            return fitTest;
        }

        /// <summary>
        /// Follows the same map-add-save path as Create but takes a ready model. It returns only
        /// the new key; the passed model's Id is left as it was.
        /// </summary>
        public async Task<int> Add(FitTestModel fitTest, CancellationToken ct)
        {
            FitTest entity = mapper.Map<FitTest>(fitTest);
            await DbContext.FitTests.AddAsync(entity, ct);
            await DbContext.SaveChangesAsync(ct);
            return entity.Id;
        }

        /// <summary>
        /// Loads the tracked entity by primary key and overwrites its values with same-named
        /// properties of the model. SetValues copies scalar properties only, so navigations such as
        /// Exercises are not changed by this call. The result is true whenever the save completes.
        /// </summary>
        public async Task<bool> Update(FitTestModel test, CancellationToken ct)
        {
            var entity = await DbContext.FitTests.FindAsync(new object?[] { test.Id }, ct);
            DbContext.Entry(entity).CurrentValues.SetValues(test);
            await DbContext.SaveChangesAsync(ct);
            return true;
        }

        /// <summary>
        /// Finds the test by id, replaces Notes and saves. It returns false without writing
        /// anything when no test has that id.
        /// </summary>
        public async Task<bool> UpdateNotes(FitTestNotesUpdateModel model, CancellationToken ct)
        {
            bool successfulUpdate = false;
			int testid = model.TestId;
            var toUpdate = await DbContext.FitTests.Where(ft => ft.Id == testid).FirstOrDefaultAsync();

            if (toUpdate != null)
            {
                toUpdate.Notes = model.Notes;
                // Setting the state to Modified marks every property as modified, so the whole row
                // is written and not only the Notes column.
                DbContext.Entry(toUpdate).State = EntityState.Modified;
                await DbContext.SaveChangesAsync();
                successfulUpdate = true;
            }
            return successfulUpdate;
        }

        /// <summary>
        /// Uses the same pattern as UpdateNotes, replacing only ExternalId. It returns false when
        /// the id matches no test.
        /// </summary>
        public async Task<bool> UpdateExternalId(int fitTestId, string externalId, CancellationToken ct)
        {
            bool successfulUpdate = false;
            var toUpdate = await DbContext.FitTests.Where(ft => ft.Id == fitTestId).FirstOrDefaultAsync();

            if (toUpdate != null)
            {
                toUpdate.ExternalId = externalId;
                DbContext.Entry(toUpdate).State = EntityState.Modified;
                await DbContext.SaveChangesAsync();
                successfulUpdate = true;
            }
            return successfulUpdate;
        }

        /// <summary>
        /// Loads one test with its full navigation graph, ignoring global query filters. Under
        /// AutoMapper's default null handling, the result is null when no row matches.
        /// </summary>
        public async Task<FitTestModel?> Get(int id, CancellationToken ct)
        {
            var test = await DbContext.FitTests
                .Include(ft => ft.Person)
                .Include(ft => ft.Operator)
                .Include(ft => ft.Respirator).ThenInclude(rp => rp.Manufacturer)
                .Include(ft => ft.Device)
                .Include(ft => ft.Protocol).ThenInclude(ftp => ftp.Exercises)
                .Include(ft => ft.Exercises)
                .IgnoreQueryFilters()
                .FirstOrDefaultAsync(ft => ft.Id == id, ct);
            return mapper.Map<FitTestModel>(test);
        }

        /// <summary>
        /// Runs the same query as Get but maps to FitTestReportModel. SendFitTestReport uses this
        /// as the source for the PDF.
        /// </summary>
        public async Task<FitTestReportModel?> GetReport(int id, CancellationToken ct)
        {
            var test = await DbContext.FitTests
                .Include(ft => ft.Person)
                .Include(ft => ft.Operator)
                .Include(ft => ft.Respirator).ThenInclude(rp => rp.Manufacturer)
                .Include(ft => ft.Device)
                .Include(ft => ft.Protocol).ThenInclude(ftp => ftp.Exercises)
                .Include(ft => ft.Exercises)
                .IgnoreQueryFilters()
                .FirstOrDefaultAsync(ft => ft.Id == id, ct);
            return mapper.Map<FitTestReportModel?>(test);
        }

        /// <summary>
        /// Loads and maps a report, then fills fields the mapping does not set. FirstName and
        /// LastName become the operator name only when the report has an OperatorId. When
        /// OperatorId is absent, the free-text OperatorName stored on the test is used.
        /// </summary>
        public async Task<FitTestReportModel?> GetReportWithOrgInfo(int orgId, int id, string FirstName, string LastName, bool showEmployeeSignature, bool showOperatorSignature, CancellationToken ct)
        {
            var test = await DbContext.FitTests
                .Include(ft => ft.Person)
                .Include(ft => ft.Operator)
                .Include(ft => ft.Respirator).ThenInclude(rp => rp.Manufacturer)
                .Include(ft => ft.Device)
                .Include(ft => ft.Protocol).ThenInclude(ftp => ftp.Exercises)
                .Include(ft => ft.Exercises)
                .IgnoreQueryFilters()
                .FirstOrDefaultAsync(ft => ft.Id == id, ct);
            var fittestreport = mapper.Map<FitTestReportModel?>(test);
            // The org lookup happens only after the test is found, so a missing id costs one query
            // and returns null.
            if (fittestreport == null)
            {
                return null;
            }

            var orginfo = await orgService.GetCurrentOrgInfo(orgId);
            fittestreport.CompanyName = test?.Person?.Company;
            // The person's own company takes priority. For example, Company = "" or null falls
            // back to the organization name, while Company = "Acme" is kept.
            if (string.IsNullOrEmpty(fittestreport.CompanyName))
            {
                fittestreport.CompanyName = orginfo.Name;
            }
            fittestreport.Location = test?.Person?.Location;
            fittestreport.RespiratorApprovalNIOSH = test?.Respirator?.ApprovalNIOSH;
            // Here any non-null ExternalId counts as syncable, including an empty string, whereas
            // ListForUser requires a non-empty one.
            fittestreport.CanBeSynced = test?.Person?.ExternalId != null;
            if (fittestreport.OperatorId != null)
            {
                fittestreport.OperatorName = FirstName + " " + LastName;
            }
            else
            {
                fittestreport.OperatorName = test?.OperatorName;
            }
            fittestreport.ShowEmployeeSignature = showEmployeeSignature;
            fittestreport.ShowOperatorSignature = showOperatorSignature;
            return fittestreport;
        }

        /// <summary>
        /// Returns every fit test in the table, with no organization or person filter. Each
        /// exercise's ProtocolExercise is also loaded.
        /// </summary>
        public async Task<List<FitTestModel>> List(CancellationToken ct)
        {
            var ret = await DbContext.FitTests
                .Include(ft => ft.Person)
                .Include(ft => ft.Operator)
                .Include(ft => ft.Respirator).ThenInclude(rp => rp.Manufacturer)
                .Include(ft => ft.Device)
                .Include(ft => ft.Protocol).ThenInclude(ftp => ftp.Exercises)
                .Include(ft => ft.Exercises).ThenInclude(fte => fte.ProtocolExercise)
                .IgnoreQueryFilters()
                .ToListAsync(ct);
            return mapper.Map<List<FitTestModel>>(ret);
        }

        /// <summary>
        /// Keeps tests whose person has at least one context in orgId, of any context type.
        /// ListSummariesForAllPeople, by contrast, requires a Membership context.
        /// </summary>
        public async Task<List<FitTestReportModel>> ListReport(int orgId, CancellationToken ct)
        {
            var ret = await DbContext.FitTests
                .Include(ft => ft.Person).ThenInclude(p => p.Contexts)
                .Include(ft => ft.Operator)
                .Include(ft => ft.Respirator).ThenInclude(rp => rp.Manufacturer)
                .Include(ft => ft.Device)
                .Include(ft => ft.Protocol).ThenInclude(ftp => ftp.Exercises)
                .Include(ft => ft.Exercises).ThenInclude(fte => fte.ProtocolExercise)                                         
                .IgnoreQueryFilters()
                .Where(t => t.Person.Contexts.Any(pc => pc.OrganizationId == orgId))
                .ToListAsync(ct);
            return mapper.Map<List<FitTestReportModel>>(ret);
        }

        /// <summary>
        /// Loads one person's tests, maps each one, then sets CompanyName and CanBeSynced from the
        /// loaded person. The protocol's own exercise list is not included in this query.
        /// </summary>
        public async Task<List<FitTestModel>> ListForUser(int personId, CancellationToken ct)
        {
            var ret = await DbContext.FitTests
                .Include(ft => ft.Person)
				.Include(ft => ft.Operator)
				.Include(ft => ft.Respirator).ThenInclude(rp => rp.Manufacturer)
                .Include(ft => ft.Device)
                .Include(ft => ft.Protocol)
                .Include(ft => ft.Exercises).ThenInclude(fte => fte.ProtocolExercise)
                .IgnoreQueryFilters()
                .Where(ft => ft.Person.Id == personId)
                .ToListAsync(ct);
            return ret
                .Select(t => {
                    var m = mapper.Map<FitTestModel>(t);
                    // Tests without a loaded person get explicit null and false, so these fields
                    // never keep whatever the mapping produced.
                    if (t.Person != null)
                    {
                        m.CompanyName = t.Person.Company;
                        m.CanBeSynced = !string.IsNullOrEmpty(t.Person.ExternalId);
                    }                        
                    else
                    {
                        m.CompanyName = null;
                        m.CanBeSynced = false;
                    }
                    return m;
                })
                .ToList();
        }

        /// <summary>
        /// Runs the same filter and includes as ListForUser but maps straight to report models
        /// without the extra fields. ListFiveReportsForUser builds on this list.
        /// </summary>
        public async Task<List<FitTestReportModel>> ListReportsForUser(int personId, CancellationToken ct)
        {
            var ret = await DbContext.FitTests
				.Include(ft => ft.Person)
				.Include(ft => ft.Operator)
				.Include(ft => ft.Respirator).ThenInclude(rp => rp.Manufacturer)
				.Include(ft => ft.Device)
				.Include(ft => ft.Protocol)
				.Include(ft => ft.Exercises).ThenInclude(fte => fte.ProtocolExercise)
				.IgnoreQueryFilters()
				.Where(ft => ft.Person.Id == personId)
                .ToListAsync(ct);
            return mapper.Map<List<FitTestReportModel>>(ret);
        }

        /// <summary>
        /// Copies person fields one by one into the summary's person model. Contexts and other
        /// navigations are not carried over.
        /// </summary>
        private ManagePersonModel PersonToManagePersonModel(Person p)
        {
            return new ManagePersonModel
            {
                Id = p.Id,
                FirstName = p.FirstName,
                MiddleName = p.MiddleName,
                LastName = p.LastName,
                DateOfBirth = p.DateOfBirth,
                IdNumber = p.IdNumber,
                Company = p.Company,
                Location = p.Location,
                MaskSize = p.MaskSize,
                MedicalClearance = p.MedicalClearance,
                ExternalId = p.ExternalId,
                Notes = p.Notes,
            };
        }

        /// <summary>
        /// Runs two queries. The first loads fit tests of non-deleted people who hold a Membership
        /// context in orgId, grouped by person. The second loads every person with a Membership
        /// context in orgId. Neither query calls IgnoreQueryFilters, so global filters apply here,
        /// unlike in the other list methods.
        /// </summary>
        public async Task<List<PersonSummaryModel>> ListSummariesForAllPeople(int orgId, CancellationToken ct)
        {
            var personGroups = await DbContext.FitTests
                .Include(ft => ft.Person).ThenInclude(p => p.Contexts)
                .Include(ft => ft.Operator)
                .Include(ft => ft.Respirator).ThenInclude(rp => rp.Manufacturer)
                .Include(ft => ft.Device)
                .Include(ft => ft.Protocol).ThenInclude(ftp => ftp.Exercises)
                .Include(ft => ft.Exercises).ThenInclude(fte => fte.ProtocolExercise)
				.Where(t => t.Person != null && t.Person.DeletedDate == null && t.Person.Contexts.Any(c => c.ContextType == PersonContextType.Membership && c.OrganizationId == orgId))
                .GroupBy(ft => ft.Person)
                .ToListAsync(ct);

            var personsOnlyList = await DbContext.Persons
                .Include(p => p.Contexts)
				.Where(p => p.Contexts.Any(c => c.ContextType == PersonContextType.Membership && c.OrganizationId == orgId))
                .ToListAsync(ct);


            // We initially create our summary list based on the persons that HAVE fit tests under them.
            var summaries = personGroups
                .Select(group => {
                    // Materializes the group so its tests can be mapped as a list into the
                    // summary.
                    var fitTests = group.ToList();
                    return new PersonSummaryModel(PersonToManagePersonModel(group.Key), mapper.Map<List<FitTestReportModel>>(fitTests));
                }).ToList();


            // We then make a HashSet to compare a Person ID to only add Persons and Empty Reports that have no fit tests so we don't get duplicates in the list.
            HashSet<int> idSet = new HashSet<int>();
            // Ids of people who already have a summary; checking this set keeps a person from
            // appearing twice.
            foreach (var s in summaries)
            {
                idSet.Add(s.Id);
            }
			foreach (var p in personsOnlyList)
            {
                // If a person from the personsOnlyList is not in the HashSet it means they don't have any fit tests and we can safely add them with an empty list.
				if (!idSet.Contains(p.Id))
                {
                    // Someone with a membership but no fit tests still gets a summary, with an
                    // empty report list.
                    summaries.Add(new PersonSummaryModel(PersonToManagePersonModel(p), new List<FitTestReportModel>()));
                }
			}

            // The summaries list is then sorted by the Person ID.
            summaries.Sort(delegate (PersonSummaryModel p1, PersonSummaryModel p2) { return p1.Id.CompareTo(p2.Id); });

            return summaries;
        }

        /// <summary>
        /// Keeps passing tests, where OverallFitFactor &gt;= RespiratorFitFactorPassLevel, so equal
        /// values pass. With a pass level of 100, tests at 150 and 100 are kept and one at 80 is
        /// dropped. It then groups by RespiratorModel, keeps the report with the latest DueDate per
        /// model, and returns at most five. Groups follow the order of each model's first
        /// appearance, not date order.
        /// </summary>
        public async Task<List<FitTestReportModel>> ListFiveReportsForUser(int personId, CancellationToken ct)
        {
            var allTests = await ListReportsForUser(personId, ct);

            var passingList = allTests.Where(ft => ft.OverallFitFactor >= ft.RespiratorFitFactorPassLevel).ToList();

            var query = from ft in passingList
                        group ft by ft.RespiratorModel into g
                        select g;
            List<FitTestReportModel> lastFiveFitTests = new List<FitTestReportModel>();
            foreach (var group in query)
            {
                // A group from GroupBy always holds at least one report, so MaxBy returns one of
                // them. Two tests of model A and one of model B yield two entries.
                var ft = group.MaxBy(t => t.DueDate);
                if (ft != null)
                {
                    lastFiveFitTests.Add(ft);
                }
            }
            return lastFiveFitTests.Take(5).ToList();
        }

        /// <summary>
        /// Returns false for an unknown id; otherwise it removes the test and saves.
        /// </summary>
        public async Task<bool> Delete(int id, CancellationToken ct)
        {
            var obj = await DbContext.FitTests.Where(ft => ft.Id == id).FirstOrDefaultAsync();
            if (obj == null)
            {
                return false;
            }
            DbContext.FitTests.Remove(obj);
            await DbContext.SaveChangesAsync(ct);
            return true;
        }

        /// <summary>
        /// Loads the report, applies the signature flags, renders the PDF and hands it to the email
        /// service, whose string result is returned. A missing test returns "Fit Test Null"
        /// instead. The flag parameters come in the order operator then employee, the reverse of
        /// GetReportWithOrgInfo.
        /// </summary>
        public async Task<string> SendFitTestReport(int orgId, string creatorEmail, List<string> recieverEmail, int fitID, bool showOperatorSignature, bool showEmployeeSignature, CancellationToken ct = default(CancellationToken))
        {
            FitTestReportModel fitTestReport = await GetReport(fitID, ct);
            if (fitTestReport!=null)
            {
                fitTestReport.ShowEmployeeSignature = showEmployeeSignature;
                fitTestReport.ShowOperatorSignature = showOperatorSignature;
                MemoryStream ms = await Pdf.CreateFitTestReport(fitTestReport, orgId, ct);
                // The sender address is fixed and creatorEmail is passed second; the remaining
                // fields are left empty or null.
                EmailData data = new EmailData("mail@melnelix.app", creatorEmail, "", "", "", "", null, null, null);
                return await Emails.FitTestReport(data, recieverEmail, fitTestReport, ms, ct);
            }
            return "Fit Test Null";
        }

        /// <summary>
        /// Renders all given models into one combined PDF for orgId and emails that single stream
        /// to every receiver, returning the email service's result.
        /// </summary>
        public async Task<string> SendCombinedPdfs(int orgId, string creatorEmail, List<string> recieverEmail, List<CombinedPdfModel> models, CancellationToken ct = default(CancellationToken))
        {
            MemoryStream ms = await Pdf.CreateBulkCombinedFitTestReport(models, orgId, ct);
            EmailData data = new EmailData("mail@melnelix.app", creatorEmail, "", "", "", "", null, null, null);
            return await Emails.CombinedPdfs(data, recieverEmail, ms, ct);
        }
    }
}
