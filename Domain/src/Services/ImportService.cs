/*
 * Moves fit-test data between an organisation and several file formats. Import takes mfdb JSON
 * text, keeps a copy through IFileService and runs ValidateImport on it. When validation reports
 * Success, it writes people, protocols, respirators, validation checks and fit tests through the
 * injected services, matching stored rows by normalized string keys from the Unique*Key helpers.
 * ImportFile picks an importer by file extension, converts the file to an ImportedDataset and then
 * either writes or only counts people and fit tests, depending on addToDatabase. GenerateMfdb
 * works the other way: it turns stored people, reports, respirators, protocols and validation
 * checks into a serialized Mfdb stream.
 */
using Domain.Entities.LegacyImport;
using Domain.Entities;
using Domain.Models.Device;
using Domain.Models.FitTest;
using Domain.Models.Imports;
using Domain.Models.Person;
using Domain.Models.Protocol;
using Domain.Models.Respirator;
using Domain.Services.FileService;
using Serilog;
using SharedLib.Import;
using SharedLib.Import.Implementations;
using SharedLib.Import.Implementations.CSV;
using SharedLib.Import.Implementations.MFDB;
using SharedLib.Import.Implementations.MFDBLite;
using SharedLib.Import.Implementations.TELDEVIA;
using System.Text;
using System.Text.Json;
using Azure;
using Domain.Models.ValidationCheck;

namespace Domain.Services
{
    /// <summary>
    /// A Service Class to import data from .json format
    /// </summary>
    public class ImportService : BaseService
    {
        #region -- Fields --

        /// <summary>
        /// Static Serilog logger tied to ImportService. Each catch block in this class writes the
        /// exception here before turning it into an ImportResult or a null stream.
        /// </summary>
        static readonly ILogger logger = Log.ForContext<ImportService>();
		
		// Utilized services 
		private readonly RespiratorService Respirators;
        /// <summary>
        /// Services assigned once in the constructor. The import and export methods reach stored
        /// data through them, except for MfdbImport rows and new manufacturers, which are added
        /// straight to DbContext.
        /// </summary>
        private readonly ProtocolService Protocols;
        private readonly FitTestService FitTests;
        private readonly PersonService People;
        /// <summary>
        /// Device service, used to look up a device by serial number, to create one when the serial
        /// is unknown, and to list every device so validation-check keys can turn a DeviceId into a
        /// serial number.
        /// </summary>
        private readonly RenneRixService Devices;
        /// <summary>
        /// Receives a copy of each imported file; the id returned by UploadFile is stored on the
        /// MfdbImport row so that row points back to the uploaded content.
        /// </summary>
        private readonly IFileService FileStorage;
        /// <summary>
        /// Resolves an org to its tenant. Respirators, protocols and validation checks are looked
        /// up per tenant, while people and fit tests are looked up per org.
        /// </summary>
        private readonly OrganizationService Organization;
        private readonly ValidationCheckService Validations;
        #endregion

        #region -- Constructor --

        /// <summary>
        /// Constructor to Import Service
        /// </summary>
        public ImportService(MelnelixBaseDbContext context, AutoMapper.Mapper mapper, RespiratorService respirator, ProtocolService protocol, FitTestService fitTests, PersonService people, IFileService fileStorage, RenneRixService devices, OrganizationService organization, ValidationCheckService validation) : base(context, mapper)
        {
            // The context and mapper go to BaseService, which exposes DbContext; the remaining
            // services are kept for every later call on this instance.
            Respirators = respirator;
            Protocols = protocol;
            FitTests = fitTests;
            People = people;
            Devices = devices;
            FileStorage = fileStorage;
            Organization = organization;
            Validations = validation; 
        }
        #endregion

        #region -- Private Methods --
        /// <summary>
        /// Parses the FitTest Exercises data from a JSON FitTest
        /// </summary>
        /// <param name="protocol">Protocol to find the exercise names</param>
        /// <param name="input">JSON FitTest</param>
        /// <returns>A list of Exercise Models that can be used to create a FitTest</returns>
        private List<FitTestExerciseModel> ParseExercises(Protocol protocol, MfdbFitTest input)
        {
            // MfdbFitTest stores its results as twelve numbered field pairs instead of a list, so
            // all twelve slots are built first, in field order, and trimmed afterwards.
            List<FitTestExerciseModel> exercises = new()
            {
                new FitTestExerciseModel()
                {
                    // The cast to int drops any fractional part of the stored fit factor, so 187.9
                    // becomes 187.
                    FitFactor = (int)input.FitFactor1,
                    Pass = input.Pass1,
                },
                new FitTestExerciseModel()
                {
                    FitFactor = (int)input.FitFactor2,
                    Pass = input.Pass2,
                },
                new FitTestExerciseModel()
                {
                    FitFactor = (int)input.FitFactor3,
                    Pass = input.Pass3,
                },
                new FitTestExerciseModel()
                {
                    FitFactor = (int)input.FitFactor4,
                    Pass = input.Pass4,
                },
                new FitTestExerciseModel()
                {
                    FitFactor = (int)input.FitFactor5,
                    Pass = input.Pass5,
                },
                new FitTestExerciseModel()
                {
                    FitFactor = (int)input.FitFactor6,
                    Pass = input.Pass6,
                },
                new FitTestExerciseModel()
                {
                    FitFactor = (int)input.FitFactor7,
                    Pass = input.Pass7,
                },
                new FitTestExerciseModel()
                {
                    FitFactor = (int)input.FitFactor8,
                    Pass = input.Pass8,
                },
                new FitTestExerciseModel()
                {
                    FitFactor = (int)input.FitFactor9,
                    Pass = input.Pass9,
                },
                new FitTestExerciseModel()
                {
                    FitFactor = (int)input.FitFactor10,
                    Pass = input.Pass10,
                },
                new FitTestExerciseModel()
                {
                    FitFactor = (int)input.FitFactor11,
                    Pass = input.Pass11,
                },
                new FitTestExerciseModel()
                {
                    FitFactor = (int)input.FitFactor12,
                    Pass = input.Pass12,
                },
            };

            // Trims the list to the protocol's exercise count: with eight protocol exercises, four
            // entries are removed starting at index 8. The protocol must have at most twelve
            // exercises, otherwise the count passed to RemoveRange is negative and it throws
            // ArgumentOutOfRangeException.
            exercises.RemoveRange(protocol.Exercises.Count, exercises.Count - protocol.Exercises.Count);

            // Pairs slot i with protocol exercise i purely by position, so the protocol's exercise
            // order must match the numbered fields in the file.
            for (int i = 0; i < exercises.Count; ++i)
            {
                exercises[i].FitTestId = protocol.Id;
                // The duration comes from the protocol's MaskSample, not from the file; the file
                // row carries no separate per-exercise duration.
                exercises[i].DurationSeconds = protocol.Exercises[i].MaskSample;
                // Links each result to the protocol exercise it measured, which is how a stored
                // result knows which exercise it belongs to.
                exercises[i].ProtocolExerciseId = protocol.Exercises[i].Id;
            }

            return exercises;
        }

        /// <summary>
        /// Parses the FitTest Exercises data from a TELDEVIA FitTest
        /// </summary>
        /// <param name="protocol">Protocol to find the exercise names</param>
        /// <param name="input">TELDEVIA FitTest</param>
        /// <returns>A list of Exercise Models that can be used to create a FitTest</returns>
        private List<FitTestExerciseModel> ParseExercises(Protocol protocol, ExternalFitTest input)
        {
            // Keeps one entry per exercise in the file, in file order. Unlike the Mfdb overload,
            // nothing trims this list, so its length is whatever the importer produced.
            List<FitTestExerciseModel> exercises = input.Exercises.Select(ex => new FitTestExerciseModel()
            {
                DurationSeconds = ex.DurationSeconds,
                Pass = ex.Pass,
                FitFactor = ex.FitFactor
            }).ToList();

            // Copies protocol data onto each entry by index. The DurationSeconds value copied from
            // the file above is replaced by the protocol's MaskSample.
            for (int i = 0; i < exercises.Count; ++i)
            {
                exercises[i].FitTestId = protocol.Id;
                exercises[i].DurationSeconds = protocol.Exercises[i].MaskSample;
                exercises[i].ProtocolExerciseId = protocol.Exercises[i].Id;
            }

            return exercises;
        }

        /// <summary>
        /// Finds and returns the device matching the serial number, or creates a new one
        /// </summary>
        /// <param name="fitTestSerialNumber">Serial number to search for</param>
        /// <param name="ct">Cancellation Token</param>
        /// <returns>The device associated with the serial number in the given msdb file</returns>
        private async Task<RenneRix?> GetOrCreateDevice(string? fitTestSerialNumber, CancellationToken ct)
        {
            // Starts as null so that a call without a serial number returns null without touching
            // the database; callers treat null as "no device".
            RenneRix? device = null;
            if (fitTestSerialNumber is not null)
            {
                // An existing device with this exact serial number is reused as is; nothing on it
                // is updated.
                device = await Devices.GetBySerialNumber(fitTestSerialNumber, ct);
                if (device is null)
                {
                    // No device has this serial yet, so a minimal one is created that carries only
                    // the serial number.
                    var newDevice = new ManageDeviceModel()
                    {
                        SerialNumber = fitTestSerialNumber,
                    };
                    newDevice = await Devices.Create(newDevice, ct);
                    // Create returns a model rather than an entity, so a RenneRix holding just Id
                    // and SerialNumber is built. That is all callers read from it.
                    device = new RenneRix()
                    {
                        Id = newDevice.Id,
                        SerialNumber = newDevice.SerialNumber
                    };
                }
            }

            return device;
        }

        /// <summary>
        /// This algorithm imports JSON data into the org. Inserting all new people, or fitTests on the org.
        /// </summary>
        /// <param name="orgId">Org to insert into</param>
        /// <param name="dataString">data String to create the file with.</param>
        /// <param name="ct">stops the action programically</param>
        /// <returns>Result Model with the success result and list of respirators inserted</returns>
        public async Task<ImportResultModel> Import(int orgId, string dataString, CancellationToken ct)
        {
            //getting the current instance of orgInfo
            var org = await Organization.GetCurrentOrgInfo(orgId);
            // Collects counts, per-record lists and error indices for the caller. Its ErrorRecords
            // are replaced by those from validation once the data parses.
            ImportResultModel importResult = new ImportResultModel();
            // Starts as ParsingError. If the text deserializes to null, or validation does not
            // report Success, the method returns with this value; only a full write pass sets
            // Success.
            ImportResult result = ImportResult.ParsingError;
            // One timestamp serves both the stored file name and MfdbImport.ImportTime, so the two
            // can be matched later. The name uses yyMMdd_HHmmss, giving "Org12_DataImport_"
            // followed by that stamp and ".mfdb" for org 12.
            DateTimeOffset importTime = DateTimeOffset.Now;

            //uploading the file to the database.
            var fileUpload = new FileUploadModel()
            {
                FileName = $"Org{orgId}_DataImport_{importTime.ToString("yyMMdd_HHmmss")}.mfdb",
                FileType = "application/json",
                FileStoreId = 1,
                FileStream = new MemoryStream(Encoding.UTF8.GetBytes(dataString))
            };
            // The upload happens before any parsing, so even text that fails to deserialize is
            // stored and referenced by the MfdbImport row written at the end.
            int fileId = await FileStorage.UploadFile(fileUpload);

            // The audit row starts with DidSucceed false and is added to the context after the try
            // block, whatever the outcome.
            MfdbImport importEntity = new MfdbImport()
            {
                OrgId = orgId,
                UploadedFileId = fileId,
                DidSucceed = false,
                ImportTime = importTime
            };

            // Any exception inside, including a JsonException from malformed text, is logged and
            // reported as DatabaseError. The MfdbImport row is still saved afterwards.
            try
            {
                //Attempt to parse data from mfdb to object
                Mfdb? data = JsonSerializer.Deserialize<Mfdb>(dataString);

                //If the parse was successfule, attempt to store it in our org baseDb
                if (data is not null)
                {
                    //validating before importing
                    var validationResult = await ValidateImport(orgId, data, ct);

                    //puting all of the on the importResult
                    importResult.ErrorRecords = validationResult.ErrorRecords;

                    // The write pass runs only when the read-only validation pass over the same
                    // Mfdb object reports Success. Otherwise the caller gets validation's
                    // ErrorRecords and a ParsingError result.
                    if(validationResult.Result == ImportResult.Success)
                    {
                        // Maps the person key of each person created in this run to its new id.
                        // allOrgPeople was loaded before any creation, so fit tests for new people
                        // are found here.
                        Dictionary<string, int> personKeyMapping = new Dictionary<string, int>();

                        // Loaded once and including soft-deleted people, so a deleted match is
                        // revived instead of created again. This list is not refreshed after
                        // creations.
                        var allOrgPeople = await People.ListIncludingDeleteds(orgId, ct);
                        foreach (MfdbPerson person in data.People_Data)
                        {

                            // People match on the combined key of first, middle and last name plus
                            // IdNumber, trimmed and lower-cased. " Ann ", no middle name, "Lee",
                            // "A1" gives "annleea1".
                            var existingPeople = allOrgPeople.Where(p => GetPersonKey(p) == GetPersonKey(person));
                            if (existingPeople.Any())
                            {
                                // Only the first match is used. A live (non-deleted) match is
                                // passed over here; validation has already listed it as
                                // DuplicatePerson.
                                Person matchingPerson = existingPeople.First();
                                if (matchingPerson.DeletedDate is not null)
                                {
                                    // The person is undeleted first and then read back. The
                                    // read-back model feeds the summary shown to the caller.
                                    await People.UnDelete(matchingPerson.Id, ct);
                                    ManagePersonModel? revivedPerson = await People.GetManagePersonModel(orgId, matchingPerson.Id, ct);
                                    if (revivedPerson is not null)
                                    {
                                        // The revived count only grows when the read-back
                                        // succeeds, so a person undeleted but not found again is
                                        // not counted.
                                        importResult.PeopleRevived++;
                                        PersonSummaryModel personDisplay = new PersonSummaryModel(revivedPerson, new List<FitTestReportModel>());
                                        importResult.ValidPeople[ImportResult.RecordUpdated].Add(personDisplay);
                                    }
                                }
                            }
                            else
                            {
                                // PeopleAdded is raised before Create. If Create throws, the whole
                                // import ends in the catch block as DatabaseError anyway.
                                importResult.PeopleAdded++;
                                // Only the listed fields are copied from the file row; the
                                // respirator link and date of birth are left null, and CreatedDate
                                // is the current time.
                                Person newPerson = new Person()
                                {
                                    FirstName = person.FirstName,
                                    LastName = person.LastName,
                                    MiddleName = person.MiddleName,
                                    IdNumber = person.IdNumber,
                                    Location = person.Location,
                                    Respirator = null,
                                    MaskSize = person.MaskSize,
                                    Company = person.Company,
                                    MedicalClearance = person.MedicalClearance,
                                    CreatedDate = DateTimeOffset.Now,
                                    DateOfBirth = null
                                };
                                // Create returns the new person's id; that id is both recorded in
                                // the key map and used to read the saved model back.
                                int newPersonId = await People.Create(orgId, newPerson, ct);
                                // The key is built from the new entity, whose four key fields
                                // equal the file row's. It therefore matches what GetPersonKey
                                // produces for a fit-test row naming the same person.
                                personKeyMapping[GetPersonKey(newPerson)] = newPersonId;
                                ManagePersonModel? newPersonSaved = await People.GetManagePersonModel(orgId, newPersonId, ct);
                                if (newPersonSaved is not null)
                                {
                                    PersonSummaryModel personDisplay = new PersonSummaryModel(newPersonSaved, new List<FitTestReportModel>());
                                    importResult.ValidPeople[ImportResult.RecordCreated].Add(personDisplay);
                                }
                            }
                        }

                    
                        //adding all protocols to the db
                        if(data.Protocol_Data is not null && data.Protocol_Data.Any())
                        {
                            // Each protocol in the file goes through HandleProtocolImport, which
                            // reuses a tenant protocol with the same key or creates a new one
                            // under this org.
                            for (int i = 0; i < data.Protocol_Data.Count; ++i)
                            {
                                var protocolModel = GetProtocolModelFromImportProtocol(data.Protocol_Data[i]);
                                // The returned protocol is ignored here; fit tests resolve their
                                // protocol again from their own fields, and those fields yield the
                                // same key.
                                await HandleProtocolImport(importResult, org.TenantId, orgId, protocolModel, ct);
                            }
                        }

                        //adding all respirators to the db.
                        if (data.Respirator_Data is not null && data.Respirator_Data.Any())
                        {
                            // Each respirator in the file is found, revived or created by
                            // HandleRespiratorImport, matched by manufacturer name and model.
                            for (int i = 0; i < data.Respirator_Data.Count; ++i)
                            {
                                var respirator = data.Respirator_Data[i];
                                var respModel = GetRespiratorModelFromImportRespirator(respirator);

                                var backendRespirator = await HandleRespiratorImport(importResult, org.TenantId, respModel, ct);

                                // Null means neither an existing nor a newly created respirator
                                // could be obtained. The recorded index is the position in
                                // Respirator_Data, not a fit-test index.
                                if (backendRespirator is null)
                                {
                                    importResult.AddError(ImportResult.RespiratorNotFound, i);
                                    importResult.InvalidRespirators[ImportResult.RespiratorNotFound].Add(respModel);
                                }
                            }
                        }

                        //getting the Validation checks
                        if (data.Daily_Data is not null && data.Daily_Data.Any())
                        {
                            // The tenant's stored checks and all devices are loaded once. The
                            // device list is needed because stored checks hold a DeviceId while
                            // file rows hold a serial number.
                            var allTenantValidations = await Validations.ListByTenant(org.TenantId);
                            var allDevices = await Devices.List(ct);
                            // Each daily row is compared against stored checks by key and, when
                            // new, stored against a device found or created from its serial
                            // number.
                            for (int i = 0; i < data.Daily_Data.Count; ++i)
                            {
                                var validation = data.Daily_Data[i];

                                //If this validation check already exists in the DB dont insert it
                                if (allTenantValidations
                                    .Where(vc => GetValidationKey(vc, allDevices) == GetValidationKey(validation))
                                    .Any())
                                {
                                    continue;
                                }

                                // Creates a device when the serial is unknown, so only a row
                                // without a serial number gets null here.
                                RenneRix? existingDevice = await GetOrCreateDevice(validation.SerialNumber, ct);
                                if (existingDevice is null)
                                {
                                    // With no device, the row is reported under DeviceNotFound
                                    // with DeviceId -1 and is not stored.
                                    var vcModel = GetValidationModelFromImportValidation(validation, -1);
                                    importResult.InvalidValidationChecks[ImportResult.DeviceNotFound].Add(vcModel);
                                }
                                else
                                {
                                    // The model is built with Id -1 by the mapper helper; the Id
                                    // is then reset before Create.
                                    var vcModel = GetValidationModelFromImportValidation(validation, existingDevice.Id);
                                    //set to 0 because it needs to have this value never collide with any other validation
                                    vcModel.Id = 0;

                                    // Stored under the org's tenant, not the org, matching how the
                                    // existing checks were listed.
                                    await Validations.Create(vcModel, org.TenantId, ct);
                                    importResult.ValidValidationChecks[ImportResult.RecordCreated].Add(vcModel);
                                }
                            }
                        }

                        // Gathers the fit-test indices that validation flagged for a missing
                        // protocol, person, device or respirator, or as a duplicate; those rows
                        // are skipped below. DuplicatePerson is left out because its indices point
                        // into People_Data. An empty set is used when there are no fit tests.
                        ISet<int> erroredRecords = data.FitTest_Data is not null && data.FitTest_Data.Any() ? validationResult.ErrorRecords.Where(e =>
                            e.Key == ImportResult.ProtocolNotFound ||
                            e.Key == ImportResult.PersonNotFound ||
                            e.Key == ImportResult.DeviceNotFound ||
                            e.Key == ImportResult.RespiratorNotFound ||
                            e.Key == ImportResult.DuplicateTest).SelectMany(e => e.Value).ToHashSet() : new HashSet<int>();

                        if (data.FitTest_Data is not null && data.FitTest_Data.Any())
                        {
                            // The index i is the same position validation used, which is why
                            // erroredRecords can be checked against it.
                            for (int i = 0; i < data.FitTest_Data.Count; i++)
                            {
                                var fitTest = data.FitTest_Data[i];

                                // Taken from the file as free text and passed as testerName; no
                                // stored user is looked up.
                                string operatorName = fitTest.Operator;

                                if (!erroredRecords.Contains(i))
                                {
                                    // Reports are listed again for every row. A test created
                                    // earlier in this loop is therefore seen by a later row with
                                    // the same key, which is then reported as DuplicateTest.
                                    var allFitTests = await FitTests.ListReport(orgId, ct);
                                    // The test key is first name, last name, protocol name,
                                    // respirator model and exam date, trimmed and lower-cased and
                                    // joined with no separator.
                                    if (allFitTests.Where(ft => GetFitTestKey(ft) == GetFitTestKey(fitTest)).Any())
                                    {
                                        importResult.AddError(ImportResult.DuplicateTest, i);
                                        var testDisplay = GetFitTestModelFromImportFitTest(fitTest);
                                        importResult.InvalidTests[ImportResult.DuplicateTest].Add(testDisplay);
                                    }
                                    else
                                    {
                                        // Looks first among people created in this run, then among
                                        // people loaded at the start, which includes revived ones.
                                        // 0 means no match.
                                        int existingPersonId = 0;
                                        if (!personKeyMapping.TryGetValue(GetPersonKey(fitTest), out existingPersonId))
                                        {
                                            existingPersonId = allOrgPeople.FirstOrDefault(p => GetPersonKey(p) == GetPersonKey(fitTest))?.Id ?? 0;
                                        }

                                        // A row whose person cannot be found is passed over
                                        // without an entry in any result list.
                                        if(existingPersonId > 0)
                                        {
                                            // The protocol is rebuilt from the protocol fields
                                            // carried on the test row itself. Its key matches a
                                            // protocol from Protocol_Data with the same name,
                                            // period and exercises, so that one is reused.
                                            var protocolModel = GetProtocolModelFromImportProtocol(fitTest);
                                            var protocol = await HandleProtocolImport(importResult, org.TenantId, orgId, protocolModel, ct);

                                            // Null means a protocol could neither be found nor
                                            // created. The test is listed under ProtocolNotFound,
                                            // but no error index is added here, unlike the
                                            // respirator branch below.
                                            if (protocol is null)
                                            {
                                                var invalidFitTestModel = GetFitTestModelFromImportFitTest(fitTest);
                                                importResult.InvalidTests[ImportResult.ProtocolNotFound].Add(invalidFitTestModel);
                                            }
                                            else
                                            {
                                                // The respirator comes from the test row's own
                                                // manufacturer and model fields, going through the
                                                // same find, revive or create path as the respirator
                                                // section.
                                                var respModel = GetRespiratorModelFromImportRespirator(fitTest);
                                                var backendRespirator = await HandleRespiratorImport(importResult, org.TenantId, respModel, ct);

                                                if (backendRespirator is null)
                                                {
                                                    importResult.AddError(ImportResult.RespiratorNotFound, i);
                                                    var testDisplay = GetFitTestModelFromImportFitTest(fitTest);
                                                    importResult.InvalidTests[ImportResult.RespiratorNotFound].Add(testDisplay);
                                                }
                                                else
                                                {
                                                    // A row without a serial number gives a null device,
                                                    // and the test is stored with no device.
                                                    RenneRix? device = await GetOrCreateDevice(fitTest.SerialNumber, ct);
                                                    // The exam date must be exactly "yyyy-MM-dd
                                                    // HH:mm:ss", read with the current culture. Any
                                                    // other layout throws FormatException, which ends
                                                    // the whole import as DatabaseError. Validation read
                                                    // the same field with the more lenient
                                                    // DateTimeOffset.Parse.
                                                    var newTest = await FitTests.Create(
                                                        personId: existingPersonId,
                                                        testerId: null,
                                                        testerName: operatorName,
                                                        respiratorId: backendRespirator.Id,
                                                        deviceId: device?.Id,
                                                        protocolId: protocol.Id,
                                                        ambient: fitTest.AverageAmbient,
                                                        fitfactor: fitTest.OverallFitFactor,
                                                        comfortScore: null,
                                                        comfortCompetency: null,
                                                        comfortValidation: null,
                                                        maskSize: fitTest.MaskSize,
                                                        examDate: DateTimeOffset.ParseExact(fitTest.TestDate, "yyyy-MM-dd HH:mm:ss", null),
                                                        exercises: ParseExercises(protocol, fitTest),
                                                        n95Enabled: false,
                                                        notes: null,
                                                        externalId: null,
                                                        resultStatus: null,
                                                        ct: ct
                                                    );

                                                    // Counted once Create returns, even if the report
                                                    // read-back below comes back null.
                                                    importResult.TestsAdded++;

                                                    // The stored report is read back so the caller sees
                                                    // the saved record with its real id rather than the
                                                    // import row.
                                                    var validTestModel = await FitTests.GetReport(newTest.Id, ct);
                                                    if (validTestModel is not null)
                                                    { 
                                                        importResult.ValidTests[ImportResult.RecordCreated].Add(validTestModel);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            //Mark this import as successful in the db
                            importEntity.DidSucceed = true;
                        }
                        // Reached only after validation passed and every section ran without
                        // throwing.
                        result = ImportResult.Success;
                    }
                }
            }
            catch(Exception e)
            {
                // The exception is logged with its message as the template, and the result becomes
                // DatabaseError whichever step failed.
                logger.Error(e, e.Message);
                result = ImportResult.DatabaseError;
            }

            // Whatever the outcome, the final status goes onto the result model the caller
            // receives.
            importResult.Result = result;

            //save what happened
            DbContext.MfdbImports.Add(importEntity);
            // Saves the MfdbImport row. This runs after failures too, so every call that got past
            // the upload leaves an import record.
            await DbContext.SaveChangesAsync(ct);

            return importResult;
        }

        /// <summary>
        /// Returns the tenant protocol whose key matches the model, creating one under the org when
        /// none matches. It records a created protocol in ValidProtocols, or a failed one in
        /// InvalidProtocols.
        /// </summary>
        private async Task<Protocol?> HandleProtocolImport(ImportResultModel importResult, int? tenantId, int orgId, ProtocolModel protocolModel, CancellationToken ct)
        {
            // All tenant protocols are listed on every call, so a protocol created by an earlier
            // call in the same import is seen and reused.
            var backendProtocols = await Protocols.ListOfModels(tenantId, ct);
            // The key is name, testing period, exercise count and joined exercise names,
            // lower-cased. Name "Quick", period 30, exercises "Bend", "Talk", "Head" gives
            // "quick303bendtalkhead".
            var existingProtocols = backendProtocols.Where(p => GetProtocolKey(p) == GetProtocolKey(protocolModel));
            if (existingProtocols.Any())
            {
                // The first match is reloaded as an entity because callers need its Id and
                // Exercises list; a reused protocol is not added to ValidProtocols.
                return await Protocols.GetEntity(existingProtocols.First().Id, ct);
            }

            // Created under the org, while matching above was done against the tenant's list.
            int? protocolId = await Protocols.CreateFromModel(orgId, protocolModel, ct);
            // A null or non-positive id is treated as a failed creation. The model is listed under
            // ProtocolNotFound and null is returned so the caller can mark its fit test invalid.
            if (protocolId is null or <= 0)
            {
                importResult.InvalidProtocols[ImportResult.ProtocolNotFound].Add(protocolModel);
                return null;
            }

            importResult.ValidProtocols[ImportResult.RecordCreated].Add(protocolModel);
            return await Protocols.GetEntity(protocolId.Value, ct);
        }

        /// <summary>
        /// The read-only counterpart of HandleProtocolImport. It returns true and lists the model
        /// as RecordCreated only when no protocol with the same key exists in the tenant or was
        /// already seen in this file.
        /// </summary>
        private async Task<bool> HandleProtocolValidation(ImportResultModel importResult, int? tenantId, int orgId, ProtocolModel protocolModel, HashSet<string> protocolsSeen, CancellationToken ct)
        {
            // protocolsSeen holds keys already handled in this validation run, so a protocol named
            // by several rows is listed once. The caller adds the key after each call.
            if (protocolsSeen.Contains(GetProtocolKey(protocolModel)))
            {
                return false;
            }

            // Same key comparison as HandleProtocolImport, so validation and import agree on which
            // protocols are new.
            var backendProtocols = await Protocols.ListOfModels(tenantId, ct);
            var existingProtocols = backendProtocols.Where(p => GetProtocolKey(p) == GetProtocolKey(protocolModel));
            if (existingProtocols.Any())
            {
                return false;
            }

            // Only the protocol list is touched; nothing here is stored. Callers do not use the
            // returned flag.
            importResult.ValidProtocols[ImportResult.RecordCreated].Add(protocolModel);
            return true;
        }

        /// <summary>
        /// Finds the respirator by manufacturer name and model for the tenant. An archived one is
        /// unarchived, and a missing manufacturer or respirator is created. Returns null only when
        /// the respirator could not be obtained after all of that.
        /// </summary>
        private async Task<Respirator?> HandleRespiratorImport(ImportResultModel importResult, int? tenantId, SelectRespiratorModel respModel, CancellationToken ct)
        {
            // A null manufacturer name becomes an empty string for the lookup, so such rows only
            // match a manufacturer stored with an empty name.
            RespiratorManufacturer? manu = await Respirators.GetManufacturerByNameEntity(respModel.Manufacturer.Name ?? "", ct);
            Respirator? backendRespirator;
            if (manu is not null)
            {
                // Looks the model up under the tenant and the manufacturer just found.
                backendRespirator = await Respirators.GetByEntity(tenantId, manu, respModel.Model, ct);
                if (backendRespirator is not null)
                {
                    // An archived respirator is unarchived, counted in RespiratorsRevived and
                    // listed as RecordUpdated rather than created again.
                    if (backendRespirator.DeletedDate is not null)
                    {
                        await Respirators.UnArchiveRespirator(backendRespirator.Model, backendRespirator.ManufacturerId, backendRespirator._tenantId, ct);
                        importResult.RespiratorsRevived += 1;

                        var respDisplay = OrganizationService.CreateSelectRespiratorModel(backendRespirator);
                        if (respDisplay is not null)
                        {
                            importResult.ValidRespirators[ImportResult.RecordUpdated].Add(respDisplay);
                        }
                    }
                    // An existing or revived respirator is returned as stored; its style,
                    // description and pass level are not updated from the file.
                    return backendRespirator;
                }
            }

            // With no manufacturer of that name, one is created under the tenant and reloaded as
            // an entity so its Id can be used below.
            if (manu is null)
            {
                RespiratorManufacturerModel manuModel = new RespiratorManufacturerModel()
                {
                    Name = respModel.Manufacturer.Name,
                    _tenantId = tenantId
                };

                int manuId = await Respirators.CreateManufacturerModel(manuModel, ct);
                manu = await Respirators.GetManufacturerEntity(manuId, ct);
            }

            // Reached when the manufacturer was just created or the model was not found under an
            // existing one. The lookup is repeated with the now-known manufacturer.
            backendRespirator = await Respirators.GetByEntity(tenantId, manu, respModel.Model, ct);
            if (backendRespirator is null)
            {
                // A missing pass level becomes 0. The nested manufacturer model repeats the
                // manufacturer's id and name so the new respirator is linked to it.
                RespiratorModel model = new RespiratorModel()
                {
                    Model = respModel.Model,
                    Style = respModel.Style,
                    Description = respModel.Description,
                    FitFactorPassLevel = respModel.FitFactorPassLevel ?? 0,
                    ManufacturerId = manu.Id,
                    _tenantId = tenantId,
                    N95 = respModel.N95,
                    Manufacturer = new RespiratorManufacturerModel()
                    {
                        Id = manu.Id,
                        Name = manu.Name,
                        _tenantId = tenantId
                    }
                };

                // A null id leaves backendRespirator null, which callers report as
                // RespiratorNotFound.
                int? backendRespiratorId = await Respirators.CreateFromModel(model, ct);
                if (backendRespiratorId is not null)
                {
                    backendRespirator = await Respirators.GetByEntity(backendRespiratorId.Value, ct);
                    // RespiratorsAdded counts the creation as soon as an id is returned, even if
                    // the reload below finds nothing.
                    importResult.RespiratorsAdded += 1;

                    if (backendRespirator is not null)
                    {
                        var respDisplay = OrganizationService.CreateSelectRespiratorModel(backendRespirator);
                        importResult.ValidRespirators[ImportResult.RecordCreated].Add(respDisplay);
                    }
                }
            }

            return backendRespirator;
        }

        /// <summary>
        /// The read-only counterpart of HandleRespiratorImport. It returns true when the respirator
        /// would be created, lists it as RecordCreated, and counts and lists an archived match as
        /// revived. Live matches and repeats within this run return false with no entry.
        /// </summary>
        private async Task<bool> HandleRespiratorValidation(ImportResultModel importResult, int? tenantId, SelectRespiratorModel respModel, HashSet<string> respiratorsSeen, CancellationToken ct)
        {
            // The seen key is model and manufacturer, trimmed and lower-cased, joined by a comma:
            // model "N95 Mask" from "Acme" gives "n95 mask,acme". Callers add the same form after
            // each call.
            if (respiratorsSeen.Contains(respModel.Model?.Trim().ToLowerInvariant() + "," + respModel.Manufacturer.Name?.Trim().ToLowerInvariant()))
            {
                return false;
            }
            // Stays false unless the lookup below finds nothing; the caller sums true results into
            // RespiratorsAdded.
            bool wouldCreateResp = false;

            Respirator? backendRespirator = null;
            // An unknown manufacturer leaves backendRespirator null, so a respirator from a new
            // manufacturer counts as one to create.
            RespiratorManufacturer? backendManufacturer = await Respirators.GetManufacturerByNameEntity(respModel.Manufacturer.Name ?? "", ct);
            if (backendManufacturer is not null)
            {
                // A null model is searched as an empty string.
                backendRespirator = await Respirators.GetByEntity(tenantId, backendManufacturer, respModel.Model ?? "", ct);
            }

            // Null covers both an unknown manufacturer and an unknown model under a known one.
            if (backendRespirator is null)
            {
                //if null, this record will cause a respirator to be created
                wouldCreateResp = true;
                // Lists the import model itself, with Id -1, since nothing stored exists yet.
                importResult.ValidRespirators[ImportResult.RecordCreated].Add(respModel);
            }
            else if (backendRespirator.DeletedDate is not null)
            {
                //if not null, there will be a respirator unarchived
                importResult.RespiratorsRevived += 1;

                var respDisplay = OrganizationService.CreateSelectRespiratorModel(backendRespirator);
                if (respDisplay is not null)
                {
                    importResult.ValidRespirators[ImportResult.RecordUpdated].Add(respDisplay);
                }
            }

            return wouldCreateResp;
        }

        /// <summary>
        /// This method will validate an import of JSON data as a string
        /// </summary>
        /// <param name="orgId">Org that the data will be checked against</param>
        /// <param name="dataString">data String to validate</param>
        /// <param name="ct">stops the action programically</param>
        /// <returns>Result Model with the success result and list of respirators inserted</returns>
        public async Task<ImportResultModel> ValidateImport(int orgId, string dataString, CancellationToken ct)
        {
            // Returned unchanged when the text deserializes to null, so Result then keeps whatever
            // value a new ImportResultModel starts with.
            ImportResultModel importResult = new ImportResultModel();

            try
            {
                // Deserializes the whole text into one Mfdb object, then hands it to the overload
                // that checks it against the org.
                Domain.Models.Imports.Mfdb? data = JsonSerializer.Deserialize<Mfdb>(dataString);
                if(data is not null)
                {
                    // The Mfdb overload builds a fresh result model, which replaces this one.
                    importResult = await ValidateImport(orgId, data, ct);
                }
            }
            catch (Exception e)
            {
                // Covers JSON errors and anything the Mfdb overload lets escape, such as a failure
                // resolving the tenant, which runs outside that overload's own try block.
                logger.Error(e, e.Message);
                importResult.Result = ImportResult.ParsingError;
            }

            return importResult;
        }

        /// <summary>
        /// This algorithm validates JSON data into the org, without inserting into the DB.
        /// </summary>
        /// <param name="orgId">Org to insert into</param>
        /// <param name="importData">Mfdb object containing data to insert</param>
        /// <param name="ct">stops the action programically</param>
        /// <returns>Result Model with the success result and list of respirators inserted</returns>
        public async Task<ImportResultModel> ValidateImport(int orgId, Mfdb importData, CancellationToken ct)
        {
            // Checks each section of an Mfdb object against the org's stored data and fills counts
            // and per-record lists with what Import would create, revive or reject. Error indices
            // are recorded per section, and Import uses the fit-test ones to skip rows.
            ImportResultModel importResult = new ImportResultModel();
            // Respirators that would be created, summed from both the respirator section and
            // fit-test rows; written to RespiratorsAdded at the end.
            int countNewRespiratorsToBeAdded = 0;
            // Keys of protocols and respirators already handled in this run. They stop a protocol
            // or respirator named by several rows from being counted more than once.
            HashSet<string> protocolsSeen = new HashSet<string>();
            HashSet<string> respiratorsSeen = new HashSet<string>();

            // Resolved before the try block, so a failure here propagates to the caller instead of
            // becoming DatabaseError.
            var tenantId = await Organization.GetCurrentOrgsTenantId(orgId);

            try
            {

                // Guards callers that pass the object directly. The string overload never gets
                // here with null.
                if (importData is null)
                {
                    importResult.Result = ImportResult.ParsingError;
                    return importResult;
                }

                //getting all the people who are currently in the database
                List<Person> allOrgPeople = await People.ListIncludingDeleteds(orgId, ct);
                // Keys of people in the file that would be created. Fit-test rows may name them
                // even though they are not stored yet.
                HashSet<string> personKeys = new HashSet<string>();


                // People_Data is read without a null check, so it must be present; the index i is
                // what AddError records for DuplicatePerson.
                for (int i = 0; i < importData.People_Data.Count; ++i)
                {
                    var person = importData.People_Data[i];
                    // The summary is built before matching because it goes into whichever list the
                    // person ends up in.
                    PersonSummaryModel personDisplay = GetPersonSummaryFromImportPerson(person);

                    //If this person already exists in the DB dont insert them
                    var matchingPeople = allOrgPeople.Where(p => GetPersonKey(p) == GetPersonKey(person));
                    // Uses the same person key as Import. Only the first match decides between
                    // revive and duplicate.
                    if (matchingPeople.Any())
                    {
                        if (matchingPeople.First().DeletedDate.HasValue)
                        {
                            importResult.PeopleRevived++;
                            importResult.ValidPeople[ImportResult.RecordUpdated].Add(personDisplay);
                        }
                        else
                        {
                            // A live match is reported as DuplicatePerson. Import skips such
                            // people but does not fail because of them.
                            importResult.AddError(ImportResult.DuplicatePerson, i);
                            importResult.InvalidPeople[ImportResult.DuplicatePerson].Add(personDisplay);
                        }
                    }
                    else
                    {
                        importResult.PeopleAdded++;
                        importResult.ValidPeople[ImportResult.RecordCreated].Add(personDisplay);
                        // Only new people are added; revived people are already in allOrgPeople,
                        // which the fit-test check also searches.
                        personKeys.Add(GetPersonKey(person));
                    }
                }

                //adding all protocols to the db
                if (importData.Protocol_Data is not null && importData.Protocol_Data.Any())
                {
                    // Every protocol in the file is checked for being new. Its key is recorded
                    // afterwards so later rows with the same protocol are ignored.
                    for (int i = 0; i < importData.Protocol_Data.Count; ++i)
                    {
                        var protocol = importData.Protocol_Data[i];
                        var protocolModel = GetProtocolModelFromImportProtocol(protocol);
                        await HandleProtocolValidation(importResult, tenantId, orgId, protocolModel, protocolsSeen, ct);
                        // The MfdbProtocol key is built from the same name, period, exercise count
                        // and trimmed names as the ProtocolModel key checked inside
                        // HandleProtocolValidation, so the two match.
                        protocolsSeen.Add(GetProtocolKey(protocol));
                    }
                }

                //adding all respirators to the db.
                if (importData.Respirator_Data is not null && importData.Respirator_Data.Any())
                {
                    // Each respirator in the file is checked and counted when it would be created.
                    // Later rows with the same model and manufacturer are then ignored.
                    for (int i = 0; i < importData.Respirator_Data.Count; ++i)
                    {
                        var respirator = importData.Respirator_Data[i];
                        var respModel = GetRespiratorModelFromImportRespirator(respirator);

                        var wouldCreateResp = await HandleRespiratorValidation(importResult, tenantId, respModel, respiratorsSeen, ct);
                        
                        if (wouldCreateResp)
                        {
                            countNewRespiratorsToBeAdded += 1;
                        }

                        // Model and Manufacturer are trimmed without a null check here, so both
                        // must be present in each respirator row; the form matches the key checked
                        // in HandleRespiratorValidation.
                        respiratorsSeen.Add(respirator.Model.Trim().ToLowerInvariant() + "," + respirator.Manufacturer.Trim().ToLowerInvariant());
                    }
                }

                //getting the Validation checks
                if (importData.Daily_Data is not null && importData.Daily_Data.Any())
                {
                    // Same one-time loading as in Import, so stored checks can be compared by
                    // serial number.
                    var allTenantValidations = await Validations.ListByTenant(tenantId);
                    var allDevices = await Devices.List(ct);
                    for (int i = 0; i < importData.Daily_Data.Count; ++i)
                    {
                        var validation = importData.Daily_Data[i];

                        //If this validation check already exists in the DB dont insert it
                        if (allTenantValidations
                            .Where(vc => GetValidationKey(vc, allDevices) == GetValidationKey(validation))
                            .Any())
                        {
                            continue;
                        }

                        // Rows without a serial number give null and are left out of the result
                        // entirely; Import lists those under DeviceNotFound.
                        RenneRix? existingDevice = await GetOrCreateDevice(validation.SerialNumber, ct);
                        if (existingDevice is not null)
                        {
                            var vcModel = GetValidationModelFromImportValidation(validation, existingDevice.Id);
                            importResult.ValidValidationChecks[ImportResult.RecordCreated].Add(vcModel);
                        }
                    }
                }

                // FitTest_Data is read without a null check. Result is set to Success only inside
                // this block, so a file without fit-test rows leaves Result at the model's
                // starting value.
                if (importData.FitTest_Data.Any())
                {
                    for (int i = 0; i < importData.FitTest_Data.Count; i++)
                    {
                        var fitTest = importData.FitTest_Data[i];

                        // Marks a row already reported as invalid so it is not also counted as
                        // valid.
                        bool recordError = false;

                        // Stored reports are listed per row, so only tests stored before this run
                        // count as duplicates here.
                        var allFitTests = await FitTests.ListReport(orgId, ct);

                        //If this fit test exists, this is a duplicate record
                        if (allFitTests.Where(ft => GetFitTestKey(ft) == GetFitTestKey(fitTest)).Any())
                        {
                            importResult.AddError(ImportResult.DuplicateTest, i);
                            var testDisplay = GetFitTestModelFromImportFitTest(fitTest);
                            importResult.InvalidTests[ImportResult.DuplicateTest].Add(testDisplay);
                            recordError = true;
                        }
                        else if (!personKeys.Contains(GetPersonKey(fitTest)) && !allOrgPeople.Any(p => GetPersonKey(p) == GetPersonKey(fitTest)))
                        {
                            importResult.AddError(ImportResult.PersonNotFound, i);
                            var testDisplay = GetFitTestModelFromImportFitTest(fitTest);
                            importResult.InvalidTests[ImportResult.PersonNotFound].Add(testDisplay);
                            recordError = true;
                        }
                        else
                        {


                            var protocolModel = GetProtocolModelFromImportProtocol(fitTest);
                            // Protocols that are only referenced from fit tests are counted as new
                            // too; HandleProtocolValidation lists them.
                            await HandleProtocolValidation(importResult, tenantId, orgId, protocolModel, protocolsSeen, ct);
                            // The key of the test's own protocol fields is recorded so later rows
                            // and sections treat it as seen.
                            protocolsSeen.Add(GetProtocolKey(fitTest));

                            // Fit-test rows can introduce respirators not listed in
                            // Respirator_Data; those are counted the same way.
                            var respModel = GetRespiratorModelFromImportRespirator(fitTest);

                            var wouldCreateResp = await HandleRespiratorValidation(importResult, tenantId, respModel, respiratorsSeen, ct);

                            if (wouldCreateResp)
                            {
                                countNewRespiratorsToBeAdded += 1;
                            }

                            // Same comma-joined key form as above, taken from the test row's Model
                            // and Manufacturer, which must both be present.
                            respiratorsSeen.Add(fitTest.Model.Trim().ToLowerInvariant() + "," + fitTest.Manufacturer.Trim().ToLowerInvariant());

                            if (!recordError)
                            {
                                // Counted as a test Import would create; the display model is
                                // built from the file row with Id -1.
                                importResult.TestsAdded++;
                                var testDisplay = GetFitTestModelFromImportFitTest(fitTest);
                                importResult.ValidTests[ImportResult.RecordCreated].Add(testDisplay);
                            }
                        }
                    }

                    // Overwrites rather than adds, since the local counter already holds every
                    // respirator that would be created.
                    importResult.RespiratorsAdded = countNewRespiratorsToBeAdded;
                    importResult.Result = ImportResult.Success;
                }
            }
            catch (Exception e)
            {
                // Failures after the tenant lookup, including an unreadable date in a key, end
                // here as DatabaseError.
                logger.Error(e, e.Message);
                importResult.Result = ImportResult.DatabaseError;
            }

            return importResult;
        }

        /// <summary>
        /// Imports a file into the org, storing the data in the DB
        /// </summary>
        /// <param name="orgId">Org to insert into</param>
        /// <param name="file">File to import</param>
        /// <param name="ct">stops the action programically</param>
        /// <returns>Result Model with the success result and the imported records</returns>
        public async Task<ImportResultModel> ImportFile(int orgId, SharedLib.Import.ImportFile file, CancellationToken ct)
        {
            // Import mode: the file is uploaded, an MfdbImport row is saved, and people and fit
            // tests are created.
            return await ImportFile(orgId, file, true, ct);
        }

        /// <summary>
        /// Validates a file against the org, without storing the people or fitTests in the DB
        /// </summary>
        /// <param name="orgId">Org that the data will be checked against</param>
        /// <param name="file">File to validate</param>
        /// <param name="ct">stops the action programically</param>
        /// <returns>Result Model with the success result and the records that would be imported</returns>
        public async Task<ImportResultModel> ValidateFile(int orgId, SharedLib.Import.ImportFile file, CancellationToken ct)
        {
            // Validation mode: no upload and no MfdbImport row, and people and fit tests are only
            // counted.
            return await ImportFile(orgId, file, false, ct);
        }

        /// <summary>
        /// Reads a file with the importer matching its type and imports or validates its data on the org.
        /// </summary>
        /// <param name="orgId">Org to insert into</param>
        /// <param name="file">File to import</param>
        /// <param name="addToDatabase">True to store the file, people and fitTests, false to only validate</param>
        /// <param name="ct">stops the action programically</param>
        /// <returns>Result Model with the success result and the imported records</returns>
        public async Task<ImportResultModel> ImportFile(int orgId, SharedLib.Import.ImportFile file, bool addToDatabase, CancellationToken ct)
        {
            // Collects counts and per-record lists for both modes; ErrorRecords here use indices
            // into the importer's Persons and FitTests lists.
            ImportResultModel importResult = new ImportResultModel();
            // Stays ParsingError when GetImporter returns null, since nothing else in the try
            // block then runs.
            ImportResult result = ImportResult.ParsingError;
            DateTimeOffset importTime = DateTimeOffset.Now;

            // The file type is used as the extension in the stored name, for example ".db", and
            // the content type comes from the file. FileStream is the same stream the importer
            // reads later.
            var fileUpload = new FileUploadModel()
            {
                FileName = $"Org{orgId}_DataImport_{importTime.ToString("yyMMdd_HHmmss")}{file.FileType}",
                FileType = file.ContentType,
                FileStoreId = 1,
                FileStream = file.Content
            };

            // Stays null in validation mode, so no import record is added at the end.
            MfdbImport? importEntity = null;
            if (addToDatabase)
            {
                // Uploading reads the content stream, which is why it is rewound before the
                // importer sees it.
                int fileId = await FileStorage.UploadFile(fileUpload);
                importEntity = new MfdbImport()
                {
                    OrgId = orgId,
                    UploadedFileId = fileId,
                    DidSucceed = false,
                    ImportTime = importTime
                };
            }

            //rewind the file so it can be read by the importer
            file.Content.Position = 0;

            try
            {
                // Chosen by exact, case-sensitive extension match; an unknown extension gives
                // null.
                SharedLib.Import.ImporterInterface importer = GetImporter(file.FileType);
                if (importer is not null)
                {
                    // IdNumbers of people in the file that would be created, so fit tests naming
                    // them pass the person check.
                    HashSet<string> personIds = new HashSet<string>();
                    // Includes soft-deleted people, so they are revived rather than duplicated.
                    List<Person> allOrgPeople = await GetOrgPersons(orgId, ct);
                    var tenantId = await Organization.GetCurrentOrgsTenantId(orgId);

                    // Converts the file into lists of people, respirators, validation checks and
                    // fit tests.
                    ImportedDataset converted = importer.Import(file);

                    if (converted.Respirators.Any())
                    {
                        await ImportRespirators(orgId, converted.Respirators, ct);
                    }

                    // The overall result here depends only on whether the file had any people:
                    // Success when it did, EmptyData when not. Later sections change it only by
                    // throwing.
                    if (converted.Persons.Any())
                    {
                        List<ExternalPerson> importPersons = converted.Persons;
                        List<ExternalPerson> newPersons = new List<ExternalPerson>();
                        List<int> revivePersonIds = new List<int>();

                        for (int i = 0; i < importPersons.Count; i++)
                        {
                            var person = importPersons[i];
                            PersonSummaryModel personDisplay = GetPersonSummaryFromImportPerson(person);

                            // Unlike the JSON path, people in these formats match on IdNumber
                            // alone, with no name comparison.
                            var matchingPeople = allOrgPeople.Where(p => p.IdNumber == person.IdNumber);
                            if (matchingPeople.Any())
                            {
                                // The first person with that IdNumber decides: a deleted one is
                                // queued for revival, a live one is reported as DuplicatePerson at
                                // index i of Persons.
                                Person matchingPerson = matchingPeople.First();
                                if (matchingPerson.DeletedDate.HasValue)
                                {
                                    revivePersonIds.Add(matchingPerson.Id);
                                    importResult.ValidPeople[ImportResult.RecordUpdated].Add(personDisplay);
                                }
                                else
                                {
                                    importResult.AddError(ImportResult.DuplicatePerson, i);
                                    importResult.InvalidPeople[ImportResult.DuplicatePerson].Add(personDisplay);
                                }
                            }
                            else
                            {
                                // New people are recorded by IdNumber for the fit-test check below
                                // and queued for creation.
                                personIds.Add(person.IdNumber);
                                newPersons.Add(person);
                                importResult.ValidPeople[ImportResult.RecordCreated].Add(personDisplay);
                            }
                        }

                        // Creation and revival happen only in import mode; the counts come from
                        // what was actually created or revived.
                        if (addToDatabase)
                        {
                            var personIdMapping = await ImportPersons(orgId, newPersons, ct);
                            importResult.PeopleAdded += personIdMapping.Count;
                            // Only ids for which UnDelete reports success are counted as revived.
                            var revivedPeople = await RevivePersons(revivePersonIds, ct);
                            importResult.PeopleRevived += revivedPeople.Count;
                        }
                        else
                        {
                            // In validation mode the counts are what would be created or revived.
                            importResult.PeopleAdded += newPersons.Count;
                            importResult.PeopleRevived += revivePersonIds.Count;
                        }

                        result = ImportResult.Success;
                    }
                    else
                    {
                        result = ImportResult.EmptyData;
                    }

                    if (converted.ValChecks.Any())
                    {
                        ImportValidationChecks(orgId, converted.ValChecks);
                    }

                    // Each fit test is checked for a duplicate ExternalId, a known person, a
                    // stored protocol and a stored respirator. Only rows passing all four are
                    // queued.
                    if (converted.FitTests.Any())
                    {
                        List<ExternalFitTest> newTests = new List<ExternalFitTest>();

                        for (int i = 0; i < converted.FitTests.Count; i++)
                        {
                            var fitTest = converted.FitTests[i];

                            // Listed again for each row, though nothing is stored during this
                            // loop.
                            var allFitTests = await FitTests.ListReport(orgId, ct);

                            //If this fit test exists, this is a duplicate record
                            if (fitTest.ExternalId != null && allFitTests.Where(ft => ft.ExternalId == fitTest.ExternalId).Any())
                            {
                                importResult.AddError(ImportResult.DuplicateTest, i);
                                var testDisplay = GetFitTestModelFromImportFitTest(fitTest);
                                importResult.InvalidTests[ImportResult.DuplicateTest].Add(testDisplay);
                            }
                            else
                            {
                                // The person must be new in this file or already stored, compared
                                // by IdNumber as the external person id.
                                string fitTestPersonId = fitTest.ExternalPersonId;
                                if (!personIds.Contains(fitTestPersonId) && !allOrgPeople.Any(p => p.IdNumber == fitTestPersonId))
                                {
                                    importResult.AddError(ImportResult.PersonNotFound, i);
                                    var testDisplay = GetFitTestModelFromImportFitTest(fitTest);
                                    importResult.InvalidTests[ImportResult.PersonNotFound].Add(testDisplay);
                                }
                                else if (await Protocols.GetByNameEntity(tenantId, fitTest.ExternalProtocolId, ct) is null)
                                {
                                    importResult.AddError(ImportResult.ProtocolNotFound, i);
                                    var testDisplay = GetFitTestModelFromImportFitTest(fitTest);
                                    importResult.InvalidTests[ImportResult.ProtocolNotFound].Add(testDisplay);
                                }
                                else
                                {
                                    //This is a combination of the manufacturerName and the ModelName seperated by the delim string.
                                    string[] respStrings = fitTest.ExternalRespiratorId.Split("|||");
                                    // An id without the separator splits into one element, so
                                    // reading the second element throws IndexOutOfRangeException
                                    // and the whole file ends as DatabaseError.
                                    var manufacturerName = respStrings[0];
                                    var fitTestRespirator = respStrings[1];

                                    // The respirator must already exist under a known
                                    // manufacturer; this path creates neither.
                                    var manu = await Respirators.GetManufacturerByNameEntity(manufacturerName, ct);
                                    if (manu is null)
                                    {
                                        importResult.AddError(ImportResult.RespiratorNotFound, i);
                                        var testDisplay = GetFitTestModelFromImportFitTest(fitTest);
                                        importResult.InvalidTests[ImportResult.RespiratorNotFound].Add(testDisplay);
                                    }
                                    else if (await Respirators.GetByEntity(tenantId, manu, fitTestRespirator, ct) is null)
                                    {
                                        importResult.AddError(ImportResult.RespiratorNotFound, i);
                                        var testDisplay = GetFitTestModelFromImportFitTest(fitTest);
                                        importResult.InvalidTests[ImportResult.RespiratorNotFound].Add(testDisplay);
                                    }
                                    else
                                    {
                                        // Queued for creation and listed with a display model
                                        // built from the file row.
                                        newTests.Add(fitTest);
                                        var testDisplay = GetFitTestModelFromImportFitTest(fitTest);
                                        importResult.ValidTests[ImportResult.RecordCreated].Add(testDisplay);
                                    }
                                }
                            }
                        }

                        if (addToDatabase)
                        {
                            // ImportFitTests resolves people, protocols and respirators again, now
                            // seeing people created above.
                            var newFitTests = await ImportFitTests(orgId, newTests, converted, ct);
                            importResult.TestsAdded += newFitTests.Count;
                        }
                        else
                        {
                            importResult.TestsAdded += newTests.Count;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, from the importer or any lookup or creation, is logged and reported
                // as DatabaseError.
                logger.Error(e, e.Message);
                result = ImportResult.DatabaseError;
            }

            // In both modes the final status goes onto the result model.
            importResult.Result = result;

            //save what happened
            if (importEntity is not null)
            {
                // Only import mode has an audit row; DidSucceed stays false on this path.
                DbContext.MfdbImports.Add(importEntity);
            }
            // Runs in both modes. Besides the audit row, it saves anything added straight to
            // DbContext, such as manufacturers added by ImportRespirators.
            await DbContext.SaveChangesAsync(ct);

            return importResult;
        }

        /// <summary>
        /// Method to generate JSON data from an org
        /// </summary>
        /// <param name="orgid">org to be read stored in the database</param>
        /// <param name="name">name of org</param>
        /// <param name="ids">Person to use, -1 for all</param>
        /// <param name="protocols">Protocol To use all or none </param>
        /// <param name="respirators">Respirators to use all or none </param>
        /// <param name="cleanCopy">True if people and fittests should be left out, false if they should be included.</param>
        /// <returns>MemoryStream of the JSON document</returns>
        public async Task<MemoryStream?> GenerateMfdb(int orgid, string name, List<int> ids, List<SelectProtocolModel>? protocols, List<SelectRespiratorModel>? respirators, bool cleanCopy)
        {
            // One list per Mfdb section. Each is filled below, and the custom section stays empty.
            List<MfdbPerson> PeopleData = new List<MfdbPerson>();
            List<MfdbFitTest> FitTestData = new List<MfdbFitTest>();
            List<MfdbRespirator> RespiratorData = new List<MfdbRespirator>();
            List<MfdbProtocol> ProtocolData = new List<MfdbProtocol>();
            List<MfdbDaily> DailyData = new List<MfdbDaily>();
            List<object> CustomData = new List<object>();

            // Protocols, respirators and validation checks are looked up by tenant; people and
            // their reports by id.
            var tenantId = await Organization.GetCurrentOrgsTenantId(orgid);

            // Each id is looked up as a person. A person not found, or one without an IdNumber, is
            // left out together with their tests.
            foreach (var id in ids)
            {
                // CancellationToken.None is used throughout, since this method takes no token.
                MfdbPerson? person = GenerateMfdbPerson(await People.GetByEntity(id, CancellationToken.None));
                if (person is not null)
                {
                    PeopleData.Add(person);

                    // A clean copy keeps the people but none of their tests or validation checks.
                    if (!cleanCopy)
                    {
                        var fitTests = await FitTests.ListReportsForUser(id, CancellationToken.None);
                        foreach (var fitTest in fitTests)
                        {
                            // The report only names its protocol, so the protocol is looked up
                            // again by name in the tenant; a renamed or removed protocol gives
                            // null.
                            var protocol = await Protocols.GetByNameEntity(tenantId, fitTest.ProtocolName, CancellationToken.None);
                            MfdbProtocol? protocolModel = GenerateMfdbProtocol(protocol);

                            var respManu = await Respirators.GetManufacturerByNameEntity(fitTest.RespiratorManufacturerName, CancellationToken.None);
                            // The respirator is found by manufacturer name and model.
                            var resp = await Respirators.GetByEntity(tenantId, respManu, fitTest.RespiratorModel, CancellationToken.None);
                            MfdbRespirator? respModel = GenerateMfdbRespirator(resp);

                            // Returns null when the protocol or respirator was not found, so such
                            // tests are dropped from the export.
                            MfdbFitTest? test = GenerateMfdbFitTest(person, protocolModel, respModel, fitTest);

                            if (test is not null)
                            {
                                FitTestData.Add(test);
                            }
                        }
                    }
                }
            }

            // Only respirators the caller selected are exported. Each is loaded by id together
            // with its manufacturer so the manufacturer name can be written.
            if (respirators is not null && respirators.Any())
            {
                foreach (var r in respirators)
                {
                    var entity = await Respirators.GetByEntityWithManufacturer(r.Id, CancellationToken.None);
                    var model = GenerateMfdbRespirator(entity);
                    if (model is not null)
                    {
                        RespiratorData.Add(model);
                    }
                }
            }

            // Selected protocols are loaded by name; entries without a name are skipped.
            if (protocols is not null && protocols.Any())
            {
                foreach (var p in protocols)
                {
                    if (p?.Name is not null)
                    {
                        var entity = await Protocols.GetByNameEntity(tenantId, p.Name, CancellationToken.None);
                        var model = GenerateMfdbProtocol(entity);
                        if (model is not null)
                        {
                            ProtocolData.Add(model);
                        }
                    }
                }
            }

            // Validation checks are exported for the whole tenant, not only for the selected
            // people.
            if (!cleanCopy)
            {
                var validationChecks = await Validations.ListByTenant(tenantId);
                var devices = await Devices.List(CancellationToken.None);
                foreach (var vc in validationChecks)
                {
                    // A check whose device is no longer listed has no serial number, and
                    // GenerateMfdbDaily then returns null, so the check is left out.
                    var device = devices.Where(d => d.Id == vc.DeviceId).FirstOrDefault();
                    MfdbDaily? daily = GenerateMfdbDaily(vc, device?.SerialNumber);
                    if (daily is not null)
                    {
                        DailyData.Add(daily);
                    }
                }
            }

            // ReadOnly is written as false for every export.
            Mfdb newData = new Mfdb()
            {
                DatabaseName = name,
                ReadOnly = false,
                People_Data = PeopleData,
                FitTest_Data = FitTestData,
                Respirator_Data = RespiratorData,
                Protocol_Data = ProtocolData,
                Daily_Data = DailyData,
                Custom_Data = CustomData
            };

            // The whole document is serialized into one UTF-8 byte array before the stream is
            // built.
            string serializedData = JsonSerializer.Serialize(newData);
            byte[] serializedDataBytes = Encoding.UTF8.GetBytes(serializedData);
            try
            {
                // The stream is sized to the data and rewound to the start, so the caller can read
                // it directly.
                MemoryStream memoryStream = new MemoryStream(serializedDataBytes.Length);
                memoryStream.Write(serializedDataBytes, 0, serializedDataBytes.Length);
                memoryStream.Seek(0, SeekOrigin.Begin);

                //Return the memory stream to use as the user wants
                return memoryStream;
            }
            catch (Exception e)
            {
                // A failure while filling the stream is logged and reported as null rather than
                // thrown.
                logger.Error(e, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Display model for a person from an importer; Id -1 marks a record not stored yet.
        /// </summary>
        private static PersonSummaryModel GetPersonSummaryFromImportPerson(ExternalPerson person)
        {
            return new PersonSummaryModel(new ManagePersonModel()
            {
                Id = -1,
                FirstName = person.FirstName,
                MiddleName = person.MiddleName,
                LastName = person.LastName,
                IdNumber = person.IdNumber,
                Company = person.Company,
                Location = person.Location,
                MaskSize = person.MaskSize,
                MedicalClearance = person.MedicalClearance
            }, new List<FitTestReportModel>());
        }

        /// <summary>
        /// Same as the overload above, but mfdb rows also carry a RespiratorId, which is copied
        /// into the display.
        /// </summary>
        private static PersonSummaryModel GetPersonSummaryFromImportPerson(MfdbPerson person)
        {
            return new PersonSummaryModel(new ManagePersonModel()
            {
                Id = -1,
                FirstName = person.FirstName,
                MiddleName = person.MiddleName,
                LastName = person.LastName,
                IdNumber = person.IdNumber,
                RespiratorId = person.RespiratorId,
                Company = person.Company,
                Location = person.Location,
                MaskSize = person.MaskSize,
                MedicalClearance = person.MedicalClearance
            }, new List<FitTestReportModel>());
        }

        /// <summary>
        /// Display model for an importer fit test. Fields the importer does not provide are left
        /// blank or zero, and the protocol name is taken from ExternalProtocolId.
        /// </summary>
        private static FitTestReportModel GetFitTestModelFromImportFitTest(ExternalFitTest fitTest)
        {
            return new FitTestReportModel()
            {
                Id = -1,
                PersonId = -1,
                PersonFirstName = "",
                PersonLastName = "",
                OperatorName = fitTest.OperatorName,
                RespiratorManufacturerName = "",
                ProtocolName = fitTest.ExternalProtocolId,
                AverageAmbient = fitTest.AverageAmbient,
                ProtocolTestingPeriod = 0,
                RespiratorFitFactorPassLevel = 0,
                RespiratorModel = "",
                RespiratorStyle = "",
                MaskSize = fitTest.MaskSize ?? "",
                OverallFitFactor = fitTest.OverallFitFactor,
                ExamDate = fitTest.ExamDate,
                N95Enabled = fitTest.N95Enabled,
                ShowOperatorSignature = false,
                ShowEmployeeSignature = false,
                Exercises = new List<FitTestReportExercise>(),
                CanBeSynced = false
            };
        }

        /// <summary>
        /// Display model for an mfdb fit-test row. TestDate is read with DateTimeOffset.Parse, so
        /// an unreadable date throws and ends the calling import or validation with DatabaseError.
        /// ResultStatus is Passed or Failed from OverallPass.
        /// </summary>
        private static FitTestReportModel GetFitTestModelFromImportFitTest(MfdbFitTest fitTest)
        {
            return new FitTestReportModel()
            {
                Id = -1,
                PersonId = -1,
                PersonFirstName = fitTest.FirstName ?? "",
                PersonLastName = fitTest.LastName ?? "",
                CompanyName = fitTest.Company,
                Location = fitTest.Location,
                PersonIdNumber = fitTest.IdNumber,
                DeviceSerialNumber = fitTest.SerialNumber,
                OperatorName = fitTest.Operator,
                RespiratorManufacturerName = fitTest.Manufacturer,
                ProtocolName = fitTest.ProtocolName,
                AverageAmbient = fitTest.AverageAmbient,
                ProtocolTestingPeriod = fitTest.Period ?? 0,
                RespiratorFitFactorPassLevel = fitTest.FitFactorPassLevel ?? 0,
                RespiratorModel = fitTest.Model,
                RespiratorStyle = fitTest.MaskStyle ?? "",
                RespiratorApprovalNIOSH = fitTest.Approval,
                MaskSize = fitTest.MaskSize ?? "",
                OverallFitFactor = fitTest.OverallFitFactor,
                ExamDate = DateTimeOffset.Parse(fitTest.TestDate),
                N95Enabled = fitTest.Class,
                ShowOperatorSignature = false,
                ShowEmployeeSignature = false,
                Notes = fitTest.PeopleNote,
                ResultStatus = fitTest.OverallPass ? Entities.ResultStatus.Passed : Entities.ResultStatus.Failed,
                Exercises = new List<FitTestReportExercise>(),
                CanBeSynced = false
            };
        }

        /// <summary>
        /// Builds a protocol model from an mfdb protocol row. Missing numbers become 0 and
        /// fractional ones are cut by the int casts. Exercises fill slots 1 up to the highest named
        /// slot.
        /// </summary>
        private static ProtocolModel GetProtocolModelFromImportProtocol(MfdbProtocol protocol)
        {
            var protocolModel = new ProtocolModel()
            {
                Id = -1,
                Name = protocol.ProtocolName,
                AmbientPurge = (int)(protocol.AmbientPurge ?? 0),
                AmbientSample = (int)(protocol.AmbientSample ?? 0),
                MaskPurge = (int)(protocol.MaskPurge ?? 0),
                Algorithm = (ProtocolAlgorithm)(protocol.Algorithm ?? 0),
                TestingPeriod = protocol.Period ?? 0,
                EndOnExerciseFail = protocol.EndOnExFitFactorFail ?? false
            };

            var exercises = new List<ProtocolExerciseModel>();
            // The count is the highest slot with a non-blank name, and slots below it are kept
            // even when blank. With names in slots 1, 2, 3 and 5, the count is 5 and the fourth
            // exercise keeps a blank name.
            var exCount = GetExerciseCountFromProtocol(protocol);

            // Each check adds one slot in order, so the list keeps the file's slot order.
            if (exCount >= 1)
            {
                exercises.Add(CreateProtocolExerciseModel(protocol.Exercise1, protocol.MaskSample1, protocol.Exclude1));
            }
            if (exCount >= 2)
            {
                exercises.Add(CreateProtocolExerciseModel(protocol.Exercise2, protocol.MaskSample2, protocol.Exclude2));
            }
            if (exCount >= 3)
            {
                exercises.Add(CreateProtocolExerciseModel(protocol.Exercise3, protocol.MaskSample3, protocol.Exclude3));
            }
            if (exCount >= 4)
            {
                exercises.Add(CreateProtocolExerciseModel(protocol.Exercise4, protocol.MaskSample4, protocol.Exclude4));
            }
            if (exCount >= 5)
            {
                exercises.Add(CreateProtocolExerciseModel(protocol.Exercise5, protocol.MaskSample5, protocol.Exclude5));
            }
            if (exCount >= 6)
            {
                exercises.Add(CreateProtocolExerciseModel(protocol.Exercise6, protocol.MaskSample6, protocol.Exclude6));
            }
            if (exCount >= 7)
            {
                exercises.Add(CreateProtocolExerciseModel(protocol.Exercise7, protocol.MaskSample7, protocol.Exclude7));
            }
            if (exCount >= 8)
            {
                exercises.Add(CreateProtocolExerciseModel(protocol.Exercise8, protocol.MaskSample8, protocol.Exclude8));
            }
            if (exCount >= 9)
            {
                exercises.Add(CreateProtocolExerciseModel(protocol.Exercise9, protocol.MaskSample9, protocol.Exclude9));
            }
            if (exCount >= 10)
            {
                exercises.Add(CreateProtocolExerciseModel(protocol.Exercise10, protocol.MaskSample10, protocol.Exclude10));
            }
            if (exCount >= 11)
            {
                exercises.Add(CreateProtocolExerciseModel(protocol.Exercise11, protocol.MaskSample11, protocol.Exclude11));
            }
            if (exCount >= 12)
            {
                exercises.Add(CreateProtocolExerciseModel(protocol.Exercise12, protocol.MaskSample12, protocol.Exclude12));
            }

            protocolModel.Exercises = exercises;

            return protocolModel;
        }

        /// <summary>
        /// Builds a protocol model from the protocol fields on an mfdb fit-test row.
        /// EndOnExerciseFail is fixed to false; it is not part of the protocol key, so the key
        /// still matches the same protocol from Protocol_Data.
        /// </summary>
        private static ProtocolModel GetProtocolModelFromImportProtocol(MfdbFitTest fitTest)
        {
            var protocolModel = new ProtocolModel()
            {
                Id = -1,
                Name = fitTest.ProtocolName,
                AmbientPurge = (int)(fitTest.AmbientPurge ?? 0),
                AmbientSample = (int)(fitTest.AmbientSample ?? 0),
                MaskPurge = (int)(fitTest.MaskPurge ?? 0),
                Algorithm = (ProtocolAlgorithm)(fitTest.Algorithm ?? 0),
                TestingPeriod = fitTest.Period ?? 0,
                EndOnExerciseFail = false
            };

            var exercises = new List<ProtocolExerciseModel>();
            // Same highest-non-blank rule as for protocol rows, so both sources give the same
            // exercise count for the same names.
            var exCount = GetExerciseCountFromProtocol(fitTest);

            if(exCount >= 1)
            {
                exercises.Add(CreateProtocolExerciseModel(fitTest.Exercise1, fitTest.MaskSample1, fitTest.Exclude1));
            }
            if(exCount >= 2)
            {
                exercises.Add(CreateProtocolExerciseModel(fitTest.Exercise2, fitTest.MaskSample2, fitTest.Exclude2));
            }
            if(exCount >= 3)
            {
                exercises.Add(CreateProtocolExerciseModel(fitTest.Exercise3, fitTest.MaskSample3, fitTest.Exclude3));
            }
            if(exCount >= 4)
            {
                exercises.Add(CreateProtocolExerciseModel(fitTest.Exercise4, fitTest.MaskSample4, fitTest.Exclude4));
            }
            if(exCount >= 5)
            {
                exercises.Add(CreateProtocolExerciseModel(fitTest.Exercise5, fitTest.MaskSample5, fitTest.Exclude5));
            }
            if(exCount >= 6)
            {
                exercises.Add(CreateProtocolExerciseModel(fitTest.Exercise6, fitTest.MaskSample6, fitTest.Exclude6));
            }
            if(exCount >= 7)
            {
                exercises.Add(CreateProtocolExerciseModel(fitTest.Exercise7, fitTest.MaskSample7, fitTest.Exclude7));
            }
            if(exCount >= 8)
            {
                exercises.Add(CreateProtocolExerciseModel(fitTest.Exercise8, fitTest.MaskSample8, fitTest.Exclude8));
            }
            if(exCount >= 9)
            {
                exercises.Add(CreateProtocolExerciseModel(fitTest.Exercise9, fitTest.MaskSample9, fitTest.Exclude9));
            }
            if(exCount >= 10)
            {
                exercises.Add(CreateProtocolExerciseModel(fitTest.Exercise10, fitTest.MaskSample10, fitTest.Exclude10));
            }
            if(exCount >= 11)
            {
                exercises.Add(CreateProtocolExerciseModel(fitTest.Exercise11, fitTest.MaskSample11, fitTest.Exclude11));
            }
            if(exCount >= 12)
            {
                exercises.Add(CreateProtocolExerciseModel(fitTest.Exercise12, fitTest.MaskSample12, fitTest.Exclude12));
            }

            protocolModel.Exercises = exercises;

            return protocolModel;
        }

        /// <summary>
        /// A missing sample becomes 0 and a fractional one is cut: 45.9 becomes 45. A missing
        /// exclude flag becomes false.
        /// </summary>
        private static ProtocolExerciseModel CreateProtocolExerciseModel(string? name, double? sample, bool? exclude)
        {
            return new ProtocolExerciseModel()
            {
                Id = -1,
                Name = name,
                MaskSample = (int)(sample ?? 0),
                Exclude = exclude ?? false
            };
        }

        /// <summary>
        /// Import-side respirator model with Id -1. A missing pass level becomes 0, and the file's
        /// Class value becomes N95.
        /// </summary>
        private static SelectRespiratorModel GetRespiratorModelFromImportRespirator(MfdbRespirator respirator)
        {
            var respManModel = new RespiratorManufacturerModel()
            {
                Id = -1,
                Name = respirator.Manufacturer
            };

            var respModel = new SelectRespiratorModel()
            {
                Id = -1,
                Model = respirator.Model,
                Style = respirator.MaskStyle,
                Description = respirator.Description,
                FitFactorPassLevel = respirator.FitFactorPassLevel ?? 0,
                N95 = respirator.Class,
                Manufacturer = respManModel,
                ApprovalNIOSH = respirator.Approval
            };

            return respModel;
        }

        /// <summary>
        /// Same mapping, taken from the respirator fields repeated on a fit-test row.
        /// </summary>
        private static SelectRespiratorModel GetRespiratorModelFromImportRespirator(MfdbFitTest test)
        {

            var respManModel = new RespiratorManufacturerModel()
            {
                Id = -1,
                Name = test.Manufacturer
            };

            var respModel = new SelectRespiratorModel()
            {
                Id = -1,
                Model = test.Model,
                Style = test.MaskStyle,
                Description = test.Description,
                FitFactorPassLevel = test.FitFactorPassLevel ?? 0,
                N95 = test.Class,
                Manufacturer = respManModel,
                ApprovalNIOSH = test.Approval
            };

            return respModel;
        }

        /// <summary>
        /// Date is read with DateTimeOffset.Parse, so an unreadable date throws; the readings are
        /// narrowed to float.
        /// </summary>
        private static ValidationCheckModel GetValidationModelFromImportValidation(MfdbDaily daily, int deviceId)
        {

            var validationCheck = new ValidationCheckModel()
            {
                Id = -1,
                CheckDate = DateTimeOffset.Parse(daily.Date),
                ParticleCount = (float)daily.Particle,
                ZeroCheck = (float)daily.Zero,
                MaximumFitFactor = (float)daily.MaximumFitFactor,
                Ambient = (float)daily.Ambient,
                Sample = (float)daily.Sample,
                N95Compliant = daily.N95Compliant,
                Pass = daily.Pass,
                DeviceId = deviceId
            };

            return validationCheck;
        }

        /// <summary>
        /// Returns null for a missing person or one without an IdNumber. The export leaves such
        /// people out, and with them their tests.
        /// </summary>
        private static MfdbPerson? GenerateMfdbPerson(Person? person)
        {
            if (person is null || person.IdNumber == null)
            {
                return null;
            }

            // Build mfdb person model
            MfdbPerson mfdbPerson = new MfdbPerson()
            {
                IdNumber = person.IdNumber,
                LastName = person.LastName,
                FirstName = person.FirstName,
                MiddleName = person.MiddleName,
                Company = person.Company,
                MaskSize = person.MaskSize,
                MedicalClearance = person.MedicalClearance,
                Location = "",
                PeopleNote = "",
                Custom1Label = "Custom1Label",
                Custom1Data = "Custom1DataA",
                Custom2Label = "Custom2Label",
                Custom2Data = "Custom2DataA",
                Custom3Label = "Custom3Label",
                Custom3Data = "Custom3DataA",
                Custom4Label = "Custom4Label",
                Custom4Data = "Custom4DataA",
                Inactive = false,
                TestDate = "",
                DueDate = ""
            };

            return mfdbPerson;
        }

        /// <summary>
        /// Returns null when any input is missing. Person fields come from the export person, names
        /// of respirator and protocol from the report, and the remaining respirator and protocol
        /// details from the regenerated models.
        /// </summary>
        private static MfdbFitTest? GenerateMfdbFitTest(MfdbPerson? mfdbPerson, MfdbProtocol? mfdbProtocol, MfdbRespirator? mfdbRespirator, FitTestReportModel? fitTest)
        {
            if (mfdbPerson is null || mfdbProtocol is null || mfdbRespirator is null || fitTest is null)
            {
                return null;
            }

            // Unused slots stay at 0 and false. Only as many slots are filled as the report has
            // exercises, up to twelve.
            double fitFactor1 = 0;
            double fitFactor2 = 0;
            double fitFactor3 = 0;
            double fitFactor4 = 0;
            double fitFactor5 = 0;
            double fitFactor6 = 0;
            double fitFactor7 = 0;
            double fitFactor8 = 0;
            double fitFactor9 = 0;
            double fitFactor10 = 0;
            double fitFactor11 = 0;
            double fitFactor12 = 0;

            bool pass1 = false;
            bool pass2 = false;
            bool pass3 = false;
            bool pass4 = false;
            bool pass5 = false;
            bool pass6 = false;
            bool pass7 = false;
            bool pass8 = false;
            bool pass9 = false;
            bool pass10 = false;
            bool pass11 = false;
            bool pass12 = false;

            //figure out how many exercises where run
            if (1 <= fitTest.Exercises.Count)
            {
                fitFactor1 = fitTest.Exercises[0].FitFactor;
                pass1 = fitTest.Exercises[0].Pass;
            }
            if (2 <= fitTest.Exercises.Count)
            {
                fitFactor2 = fitTest.Exercises[1].FitFactor;
                pass2 = fitTest.Exercises[1].Pass;
            }
            if (3 <= fitTest.Exercises.Count)
            {
                fitFactor3 = fitTest.Exercises[2].FitFactor;
                pass3 = fitTest.Exercises[2].Pass;
            }
            if (4 <= fitTest.Exercises.Count)
            {
                fitFactor4 = fitTest.Exercises[3].FitFactor;
                pass4 = fitTest.Exercises[3].Pass;
            }
            if (5 <= fitTest.Exercises.Count)
            {
                fitFactor5 = fitTest.Exercises[4].FitFactor;
                pass5 = fitTest.Exercises[4].Pass;
            }
            if (6 <= fitTest.Exercises.Count)
            {
                fitFactor6 = fitTest.Exercises[5].FitFactor;
                pass6 = fitTest.Exercises[5].Pass;
            }
            if (7 <= fitTest.Exercises.Count)
            {
                fitFactor7 = fitTest.Exercises[6].FitFactor;
                pass7 = fitTest.Exercises[6].Pass;
            }
            if (8 <= fitTest.Exercises.Count)
            {
                fitFactor8 = fitTest.Exercises[7].FitFactor;
                pass8 = fitTest.Exercises[7].Pass;
            }
            if (9 <= fitTest.Exercises.Count)
            {
                fitFactor9 = fitTest.Exercises[8].FitFactor;
                pass9 = fitTest.Exercises[8].Pass;
            }
            if (10 <= fitTest.Exercises.Count)
            {
                fitFactor10 = fitTest.Exercises[9].FitFactor;
                pass10 = fitTest.Exercises[9].Pass;
            }
            if (11 <= fitTest.Exercises.Count)
            {
                fitFactor11 = fitTest.Exercises[10].FitFactor;
                pass11 = fitTest.Exercises[10].Pass;
            }
            if (12 <= fitTest.Exercises.Count)
            {
                fitFactor12 = fitTest.Exercises[11].FitFactor;
                pass12 = fitTest.Exercises[11].Pass;
            }

            // TestDate uses "yyyy-MM-dd HH:mm:ss", the layout Import parses exactly, so exported
            // tests can be read back. OverallPass is true when the overall fit factor reaches the
            // pass level: 120 against 100 gives true.
            var mfdbFitTest = new MfdbFitTest()
            {
                // Person
                FirstName = mfdbPerson.FirstName,
                MiddleName = mfdbPerson.MiddleName,
                LastName = mfdbPerson.LastName,
                IdNumber = mfdbPerson.IdNumber,
                Company = mfdbPerson.Company,
                Location = mfdbPerson.Location,
                PeopleNote = mfdbPerson.PeopleNote,
                Custom1Label = mfdbPerson.Custom1Label,
                Custom1Data = mfdbPerson.Custom1Data,
                Custom2Label = mfdbPerson.Custom2Label,
                Custom2Data = mfdbPerson.Custom2Data,
                Custom3Label = mfdbPerson.Custom3Label,
                Custom3Data = mfdbPerson.Custom3Data,
                Custom4Label = mfdbPerson.Custom4Label,
                Custom4Data = mfdbPerson.Custom4Data,

                // Respirator
                Operator = fitTest.OperatorName,
                Manufacturer = fitTest.RespiratorManufacturerName,
                Model = fitTest.RespiratorModel,
                MaskSize = fitTest.MaskSize,
                MaskStyle = fitTest.RespiratorStyle,
                Approval = mfdbRespirator.Approval,
                FitFactorPassLevel = mfdbRespirator.FitFactorPassLevel,
                Description = mfdbRespirator.Description,
                Class = mfdbRespirator.Class,

                // Protocol
                ProtocolName = fitTest.ProtocolName,
                ProtocolModel = mfdbProtocol.Model,
                AmbientPurge = mfdbProtocol.AmbientPurge,
                AmbientSample = mfdbProtocol.AmbientSample,
                MaskPurge = mfdbProtocol.MaskPurge,
                Period = mfdbProtocol.Period,
                Algorithm = mfdbProtocol.Algorithm,

                Exercise1 = mfdbProtocol.Exercise1,
                Exercise2 = mfdbProtocol.Exercise2,
                Exercise3 = mfdbProtocol.Exercise3,
                Exercise4 = mfdbProtocol.Exercise4,
                Exercise5 = mfdbProtocol.Exercise5,
                Exercise6 = mfdbProtocol.Exercise6,
                Exercise7 = mfdbProtocol.Exercise7,
                Exercise8 = mfdbProtocol.Exercise8,
                Exercise9 = mfdbProtocol.Exercise9,
                Exercise10 = mfdbProtocol.Exercise10,
                Exercise11 = mfdbProtocol.Exercise11,
                Exercise12 = mfdbProtocol.Exercise12,

                MaskSample1 = mfdbProtocol.MaskSample1,
                MaskSample2 = mfdbProtocol.MaskSample2,
                MaskSample3 = mfdbProtocol.MaskSample3,
                MaskSample4 = mfdbProtocol.MaskSample4,
                MaskSample5 = mfdbProtocol.MaskSample5,
                MaskSample6 = mfdbProtocol.MaskSample6,
                MaskSample7 = mfdbProtocol.MaskSample7,
                MaskSample8 = mfdbProtocol.MaskSample8,
                MaskSample9 = mfdbProtocol.MaskSample9,
                MaskSample10 = mfdbProtocol.MaskSample10,
                MaskSample11 = mfdbProtocol.MaskSample11,
                MaskSample12 = mfdbProtocol.MaskSample12,

                Exclude1 = mfdbProtocol.Exclude1,
                Exclude2 = mfdbProtocol.Exclude2,
                Exclude3 = mfdbProtocol.Exclude3,
                Exclude4 = mfdbProtocol.Exclude4,
                Exclude5 = mfdbProtocol.Exclude5,
                Exclude6 = mfdbProtocol.Exclude6,
                Exclude7 = mfdbProtocol.Exclude7,
                Exclude8 = mfdbProtocol.Exclude8,
                Exclude9 = mfdbProtocol.Exclude9,
                Exclude10 = mfdbProtocol.Exclude10,
                Exclude11 = mfdbProtocol.Exclude11,
                Exclude12 = mfdbProtocol.Exclude12,

                // FitTest
                SerialNumber = fitTest.DeviceSerialNumber ?? string.Empty,
                TestDate = fitTest.ExamDate.ToString("yyyy-MM-dd HH:mm:ss"),
                TestTime = fitTest.ExamDate.ToString("HH:mm"),
                DueDate = fitTest.DueDate.ToString("yyyy-MM-dd"),

                FitFactor1 = fitFactor1,
                FitFactor2 = fitFactor2,
                FitFactor3 = fitFactor3,
                FitFactor4 = fitFactor4,
                FitFactor5 = fitFactor5,
                FitFactor6 = fitFactor6,
                FitFactor7 = fitFactor7,
                FitFactor8 = fitFactor8,
                FitFactor9 = fitFactor9,
                FitFactor10 = fitFactor10,
                FitFactor11 = fitFactor11,
                FitFactor12 = fitFactor12,

                Pass1 = pass1,
                Pass2 = pass2,
                Pass3 = pass3,
                Pass4 = pass4,
                Pass5 = pass5,
                Pass6 = pass6,
                Pass7 = pass7,
                Pass8 = pass8,
                Pass9 = pass9,
                Pass10 = pass10,
                Pass11 = pass11,
                Pass12 = pass12,

                OverallFitFactor = fitTest.OverallFitFactor,
                AverageAmbient = fitTest.AverageAmbient,
                OverallPass = fitTest.OverallFitFactor >= fitTest.RespiratorFitFactorPassLevel
            };

            return mfdbFitTest;
        }

        /// <summary>
        /// Returns null for a missing protocol. Otherwise it spreads up to twelve exercises into
        /// numbered fields, writing a missing exercise name as an empty string.
        /// </summary>
        private static MfdbProtocol? GenerateMfdbProtocol(Protocol? protocol)
        {
            if(protocol is null)
            {
                return null;
            }

            // Slots past the protocol's exercise count stay null, so on re-import the
            // highest-non-blank rule gives the same count.
            string? exercise1 = null;
            string? exercise2 = null;
            string? exercise3 = null;
            string? exercise4 = null;
            string? exercise5 = null;
            string? exercise6 = null;
            string? exercise7 = null;
            string? exercise8 = null;
            string? exercise9 = null;
            string? exercise10 = null;
            string? exercise11 = null;
            string? exercise12 = null;

            double maskSample1 = 0;
            double maskSample2 = 0;
            double maskSample3 = 0;
            double maskSample4 = 0;
            double maskSample5 = 0;
            double maskSample6 = 0;
            double maskSample7 = 0;
            double maskSample8 = 0;
            double maskSample9 = 0;
            double maskSample10 = 0;
            double maskSample11 = 0;
            double maskSample12 = 0;

            bool exclude1 = false;
            bool exclude2 = false;
            bool exclude3 = false;
            bool exclude4 = false;
            bool exclude5 = false;
            bool exclude6 = false;
            bool exclude7 = false;
            bool exclude8 = false;
            bool exclude9 = false;
            bool exclude10 = false;
            bool exclude11 = false;
            bool exclude12 = false;

            if (protocol is not null && protocol.Exercises is not null)
            {
                if (1 <= protocol.Exercises.Count)
                {
                    exercise1 = protocol.Exercises[0].Name ?? string.Empty;
                    maskSample1 = protocol.Exercises[0].MaskSample;
                }
                if (2 <= protocol.Exercises.Count)
                {
                    exercise2 = protocol.Exercises[1].Name ?? string.Empty;
                    maskSample2 = protocol.Exercises[1].MaskSample;
                }
                if (3 <= protocol.Exercises.Count)
                {
                    exercise3 = protocol.Exercises[2].Name ?? string.Empty;
                    maskSample3 = protocol.Exercises[2].MaskSample;
                }
                if (4 <= protocol.Exercises.Count)
                {
                    exercise4 = protocol.Exercises[3].Name ?? string.Empty;
                    maskSample4 = protocol.Exercises[3].MaskSample;
                }
                if (5 <= protocol.Exercises.Count)
                {
                    exercise5 = protocol.Exercises[4].Name ?? string.Empty;
                    maskSample5 = protocol.Exercises[4].MaskSample;
                }
                if (6 <= protocol.Exercises.Count)
                {
                    exercise6 = protocol.Exercises[5].Name ?? string.Empty;
                    maskSample6 = protocol.Exercises[5].MaskSample;
                }
                if (7 <= protocol.Exercises.Count)
                {
                    exercise7 = protocol.Exercises[6].Name ?? string.Empty;
                    maskSample7 = protocol.Exercises[6].MaskSample;
                }
                if (8 <= protocol.Exercises.Count)
                {
                    exercise8 = protocol.Exercises[7].Name ?? string.Empty;
                    maskSample8 = protocol.Exercises[7].MaskSample;
                }
                if (9 <= protocol.Exercises.Count)
                {
                    exercise9 = protocol.Exercises[8].Name ?? string.Empty;
                    maskSample9 = protocol.Exercises[8].MaskSample;
                }
                if (10 <= protocol.Exercises.Count)
                {
                    exercise10 = protocol.Exercises[9].Name ?? string.Empty;
                    maskSample10 = protocol.Exercises[9].MaskSample;
                }
                if (11 <= protocol.Exercises.Count)
                {
                    exercise11 = protocol.Exercises[10].Name ?? string.Empty;
                    maskSample11 = protocol.Exercises[10].MaskSample;
                }
                if (12 <= protocol.Exercises.Count)
                {
                    exercise12 = protocol.Exercises[11].Name ?? string.Empty;
                    maskSample12 = protocol.Exercises[11].MaskSample;
                }
            }

            var mfdbProtocol = new MfdbProtocol()
            {
                ProtocolName = protocol?.Name ?? string.Empty,
                AmbientPurge = protocol?.AmbientPurge,
                AmbientSample = protocol?.AmbientSample,
                MaskPurge = protocol?.MaskPurge,
                //Not currently used anywhere
                Model = "1234",
                Period = protocol?.TestingPeriod,
                EndOnExFitFactorFail = protocol?.EndOnExerciseFail,
                Algorithm = (int?)protocol?.Algorithm,
                Exercise1 = exercise1,
                Exercise2 = exercise2,
                Exercise3 = exercise3,
                Exercise4 = exercise4,
                Exercise5 = exercise5,
                Exercise6 = exercise6,
                Exercise7 = exercise7,
                Exercise8 = exercise8,
                Exercise9 = exercise9,
                Exercise10 = exercise10,
                Exercise11 = exercise11,
                Exercise12 = exercise12,
                MaskSample1 = maskSample1,
                MaskSample2 = maskSample2,
                MaskSample3 = maskSample3,
                MaskSample4 = maskSample4,
                MaskSample5 = maskSample5,
                MaskSample6 = maskSample6,
                MaskSample7 = maskSample7,
                MaskSample8 = maskSample8,
                MaskSample9 = maskSample9,
                MaskSample10 = maskSample10,
                MaskSample11 = maskSample11,
                MaskSample12 = maskSample12,
                Exclude1 = exclude1,
                Exclude2 = exclude2,
                Exclude3 = exclude3,
                Exclude4 = exclude4,
                Exclude5 = exclude5,
                Exclude6 = exclude6,
                Exclude7 = exclude7,
                Exclude8 = exclude8,
                Exclude9 = exclude9,
                Exclude10 = exclude10,
                Exclude11 = exclude11,
                Exclude12 = exclude12,
            };

            return mfdbProtocol;
        }

        /// <summary>
        /// Returns null for a missing respirator. A missing manufacturer becomes an empty name; the
        /// fit-test export takes the names from the report and reads only the other details from
        /// this model.
        /// </summary>
        private static MfdbRespirator? GenerateMfdbRespirator(Respirator? resp)
        {
            if (resp is null)
            {
                return null;
            }

            var mfdbRespirator = new MfdbRespirator()
            {
                Manufacturer = resp.Manufacturer?.Name ?? string.Empty,
                Model = resp.Model == null ? "" : resp.Model,
                MaskStyle = resp.Style,
                Class = resp.N95,
                Description = resp.Description,
                Approval = resp.ApprovalNIOSH,
                FitFactorPassLevel = resp.FitFactorPassLevel,
                DbInfo = "",
                AutoDescription = true,
                Future2 = ""
            };

            return mfdbRespirator;
        }

        /// <summary>
        /// Returns null when the check or its device serial is missing, which drops the check from
        /// the export.
        /// </summary>
        private static MfdbDaily? GenerateMfdbDaily(ValidationCheckModel? vc, string? deviceSerial)
        {
            if(vc is null || deviceSerial is null)
            {
                return null;
            }

            var mfdbDaily = new MfdbDaily()
            {
                SerialNumber = deviceSerial,
                Date = vc.CheckDate.ToString("yyyy-MM-dd HH:mm:ss"),
                Particle = vc.ParticleCount,
                Zero = vc.ZeroCheck,
                MaximumFitFactor = vc.MaximumFitFactor,
                Ambient = vc.Ambient,
                Sample = vc.Sample,
                N95Compliant = vc.N95Compliant,
                Pass = vc.Pass,
            };

            return mfdbDaily;
        }

        /// <summary>
        /// Person key from a stored person; null gives an empty string. It is compared against the
        /// keys of file rows to find existing people.
        /// </summary>
        private static string GetPersonKey(Person? p)
        {
            if (p is not null)
            {
                return UniquePersonKey(p.FirstName, p.MiddleName, p.LastName, p.IdNumber);
            }
            return "";
        }

        /// <summary>
        /// Key from an mfdb person row, built from the same four fields as the stored-person key.
        /// </summary>
        private static string GetPersonKey(MfdbPerson? p)
        {
            if (p is not null)
            {
                return UniquePersonKey(p.FirstName, p.MiddleName, p.LastName, p.IdNumber);
            }
            return "";
        }

        /// <summary>
        /// Key from the person fields of an mfdb fit-test row, which lets a test find the person it
        /// names.
        /// </summary>
        private static string GetPersonKey(MfdbFitTest? ft)
        {
            if (ft is not null)
            {
                return UniquePersonKey(ft.FirstName, ft.MiddleName, ft.LastName, ft.IdNumber);
            }
            return "";
        }

        private static string GetFitTestKey(FitTest? ft)
        {
            if (ft is not null)
            {
                return UniqueFitTestKey(ft.Person?.FirstName, ft.Person?.LastName, ft.Protocol?.Name, ft.Respirator?.Model, ft.ExamDate.ToString("MM/dd/yyy"));
            }
            return "";
        }

        /// <summary>
        /// Key of a stored report, compared against file rows to find tests that already exist.
        /// </summary>
        private static string GetFitTestKey(FitTestReportModel? ft)
        {
            if (ft is not null)
            {
                return UniqueFitTestKey(ft.PersonFirstName, ft.PersonLastName, ft.ProtocolName, ft.RespiratorModel, ft.ExamDate.ToString("MM/dd/yyy"));
            }
            return "";
        }

        /// <summary>
        /// Key of an mfdb fit-test row. The test date is parsed and reduced to its date part, so
        /// two tests on the same day with the same person, protocol and model share a key.
        /// </summary>
        private static string GetFitTestKey(MfdbFitTest ft)
        {
            var testDate = DateTimeOffset.Parse(ft.TestDate);

            if (ft is not null)
            {
                return UniqueFitTestKey(ft.FirstName, ft.LastName, ft.ProtocolName, ft.Model, testDate.ToString("MM/dd/yyy"));
            }
            return "";
        }

        /// <summary>
        /// Protocol key from a model. The exercise count is the length of its list and the names
        /// are trimmed and joined.
        /// </summary>
        private static string GetProtocolKey(ProtocolModel? p)
        {
            string exNames = GetExerciseNamesFromProtocol(p);
            if (p is not null)
            {
                return UniqueProtocolKey(p.Name, p.TestingPeriod, p.Exercises.Count, exNames);
            }
            return "";
        }

        /// <summary>
        /// Protocol key from an mfdb protocol row. A missing period counts as 0, and the count
        /// follows the highest-non-blank rule.
        /// </summary>
        private static string GetProtocolKey(MfdbProtocol? p)
        {
            int exerciseCount = GetExerciseCountFromProtocol(p);
            string exNames = GetExerciseNamesFromProtocol(p, exerciseCount);
            if (p is not null)
            {
                return UniqueProtocolKey(p.ProtocolName, p.Period ?? 0, exerciseCount, exNames);
            }
            return "";
        }

        /// <summary>
        /// Same key from the protocol fields of a fit-test row, so a test's protocol can match one
        /// from Protocol_Data.
        /// </summary>
        private static string GetProtocolKey(MfdbFitTest? ft)
        {
            int exerciseCount = GetExerciseCountFromProtocol(ft);
            string exNames = GetExerciseNamesFromProtocol(ft, exerciseCount);
            if (ft is not null)
            {
                return UniqueProtocolKey(ft.ProtocolName, ft.Period ?? 0, exerciseCount, exNames);
            }
            return "";
        }

        /// <summary>
        /// Scans from slot 12 down and returns the first slot with a non-blank name, so gaps below
        /// it do not lower the count.
        /// </summary>
        private static int GetExerciseCountFromProtocol(MfdbProtocol? protocol)
        {
            if (!string.IsNullOrWhiteSpace(protocol.Exercise12)) return 12;
            if (!string.IsNullOrWhiteSpace(protocol.Exercise11)) return 11;
            if (!string.IsNullOrWhiteSpace(protocol.Exercise10)) return 10;
            if (!string.IsNullOrWhiteSpace(protocol.Exercise9)) return 9;
            if (!string.IsNullOrWhiteSpace(protocol.Exercise8)) return 8;
            if (!string.IsNullOrWhiteSpace(protocol.Exercise7)) return 7;
            if (!string.IsNullOrWhiteSpace(protocol.Exercise6)) return 6;
            if (!string.IsNullOrWhiteSpace(protocol.Exercise5)) return 5;
            if (!string.IsNullOrWhiteSpace(protocol.Exercise4)) return 4;
            if (!string.IsNullOrWhiteSpace(protocol.Exercise3)) return 3;
            if (!string.IsNullOrWhiteSpace(protocol.Exercise2)) return 2;
            if (!string.IsNullOrWhiteSpace(protocol.Exercise1)) return 1;
            return 0;
        }

        /// <summary>
        /// Same downward scan over the numbered exercise fields of a fit-test row.
        /// </summary>
        private static int GetExerciseCountFromProtocol(MfdbFitTest fitTest)
        {
            if (!string.IsNullOrWhiteSpace(fitTest.Exercise12)) return 12;
            if (!string.IsNullOrWhiteSpace(fitTest.Exercise11)) return 11;
            if (!string.IsNullOrWhiteSpace(fitTest.Exercise10)) return 10;
            if (!string.IsNullOrWhiteSpace(fitTest.Exercise9)) return 9;
            if (!string.IsNullOrWhiteSpace(fitTest.Exercise8)) return 8;
            if (!string.IsNullOrWhiteSpace(fitTest.Exercise7)) return 7;
            if (!string.IsNullOrWhiteSpace(fitTest.Exercise6)) return 6;
            if (!string.IsNullOrWhiteSpace(fitTest.Exercise5)) return 5;
            if (!string.IsNullOrWhiteSpace(fitTest.Exercise4)) return 4;
            if (!string.IsNullOrWhiteSpace(fitTest.Exercise3)) return 3;
            if (!string.IsNullOrWhiteSpace(fitTest.Exercise2)) return 2;
            if (!string.IsNullOrWhiteSpace(fitTest.Exercise1)) return 1;
            return 0;
        }

        /// <summary>
        /// Joins trimmed names with no separator: "Bend " and "Talk" give "BendTalk". A null name
        /// adds nothing.
        /// </summary>
        private static string GetExerciseNamesFromProtocol(ProtocolModel? p)
        {
            string exNames = "";
            foreach(var e in p.Exercises)
            {
                exNames += e.Name?.Trim();
            }
            return exNames;
        }

        /// <summary>
        /// Joins only the first exerciseCount slots, so names above the counted range never enter
        /// the key.
        /// </summary>
        private static string GetExerciseNamesFromProtocol(MfdbProtocol? p, int exerciseCount)
        {
            string exNames = "";
            if (exerciseCount >= 1)
            {
                exNames += p.Exercise1?.Trim();
            }
            if (exerciseCount >= 2)
            {
                exNames += p.Exercise2?.Trim();
            }
            if (exerciseCount >= 3)
            {
                exNames += p.Exercise3?.Trim();
            }
            if (exerciseCount >= 4)
            {
                exNames += p.Exercise4?.Trim();
            }
            if (exerciseCount >= 5)
            {
                exNames += p.Exercise5?.Trim();
            }
            if (exerciseCount >= 6)
            {
                exNames += p.Exercise6?.Trim();
            }
            if (exerciseCount >= 7)
            {
                exNames += p.Exercise7?.Trim();
            }
            if (exerciseCount >= 8)
            {
                exNames += p.Exercise8?.Trim();
            }
            if (exerciseCount >= 9)
            {
                exNames += p.Exercise9?.Trim();
            }
            if (exerciseCount >= 10)
            {
                exNames += p.Exercise10?.Trim();
            }
            if (exerciseCount >= 11)
            {
                exNames += p.Exercise11?.Trim();
            }
            if (exerciseCount >= 12)
            {
                exNames += p.Exercise12?.Trim();
            }
            return exNames;
        }

        /// <summary>
        /// Same joining over the numbered exercise fields of a fit-test row.
        /// </summary>
        private static string GetExerciseNamesFromProtocol(MfdbFitTest? ft, int exerciseCount)
        {
            string exNames = "";
            if (exerciseCount >= 1)
            {
                exNames += ft.Exercise1?.Trim();
            }
            if (exerciseCount >= 2)
            {
                exNames += ft.Exercise2?.Trim();
            }
            if (exerciseCount >= 3)
            {
                exNames += ft.Exercise3?.Trim();
            }
            if (exerciseCount >= 4)
            {
                exNames += ft.Exercise4?.Trim();
            }
            if (exerciseCount >= 5)
            {
                exNames += ft.Exercise5?.Trim();
            }
            if (exerciseCount >= 6)
            {
                exNames += ft.Exercise6?.Trim();
            }
            if (exerciseCount >= 7)
            {
                exNames += ft.Exercise7?.Trim();
            }
            if (exerciseCount >= 8)
            {
                exNames += ft.Exercise8?.Trim();
            }
            if (exerciseCount >= 9)
            {
                exNames += ft.Exercise9?.Trim();
            }
            if (exerciseCount >= 10)
            {
                exNames += ft.Exercise10?.Trim();
            }
            if (exerciseCount >= 11)
            {
                exNames += ft.Exercise11?.Trim();
            }
            if (exerciseCount >= 12)
            {
                exNames += ft.Exercise12?.Trim();
            }
            return exNames;
        }

        /// <summary>
        /// Key of a stored check. Its DeviceId is turned into the device's serial number so it can
        /// be compared with file rows, which carry serials; an unknown device gives an empty key.
        /// </summary>
        private static string GetValidationKey(ValidationCheckModel vc, List<ManageDeviceModel> devices)
        {
            var device = devices.Where(d => d.Id == vc.DeviceId).FirstOrDefault();
            
            if(vc is null || device is null)
            {
                return "";
            }
            // The maximum fit factor is floored before joining, so 199.6 and 199.2 both give 199
            // and compare equal.
            return UniqueValidationKey(vc.CheckDate.ToString("MM/dd/yyyy"), device.SerialNumber, vc.Pass, vc.N95Compliant, MathF.Floor(vc.MaximumFitFactor));
        }

        /// <summary>
        /// Key of an mfdb daily row. The date is parsed and reduced to month, day and year,
        /// matching the stored-check form.
        /// </summary>
        private static string GetValidationKey(MfdbDaily daily)
        {
            var checkDate = DateTimeOffset.Parse(daily.Date);

            if (daily is not null)
            {
                return UniqueValidationKey(checkDate.ToString("MM/dd/yyyy"), daily.SerialNumber, daily.Pass, daily.N95Compliant, MathF.Floor((float)daily.MaximumFitFactor));
            }
            return "";
        }

        /// <summary>
        /// Trims and lower-cases each part, treats null as empty, and joins them with no separator:
        /// "Ann", null, "Lee", "A1" gives "annleea1".
        /// </summary>
        private static string UniquePersonKey(string? first, string? middle, string? last, string? id)
        {
            string firstClean = first?.Trim().ToLowerInvariant() ?? "";
            string middleClean = middle?.Trim().ToLowerInvariant() ?? "";
            string lastClean = last?.Trim().ToLowerInvariant() ?? "";
            string idClean = id?.Trim().ToLowerInvariant() ?? "";
            return firstClean + middleClean + lastClean + idClean;
        }

        /// <summary>
        /// Same cleaning for the five fit-test parts, joined in the fixed order first name, last
        /// name, protocol, model, date.
        /// </summary>
        private static string UniqueFitTestKey(string? personFirst, string? personLast, string? protocolName, string? respiratorModel, string examDate)
        {
            string personFirstClean = personFirst?.Trim().ToLowerInvariant() ?? "";
            string personLastClean = personLast?.Trim().ToLowerInvariant() ?? "";
            string protoClean = protocolName?.Trim().ToLowerInvariant() ?? "";
            string respClean = respiratorModel?.Trim().ToLowerInvariant() ?? "";
            string examDateClean = examDate?.Trim().ToLowerInvariant() ?? "";
            return personFirstClean + personLastClean + protoClean + respClean + examDateClean;
        }

        /// <summary>
        /// Name, then period, then exercise count, then names, joined with no separators.
        /// </summary>
        private static string UniqueProtocolKey(string? name, int period, int exerciseCount, string? exerciseNames)
        {
            string nameClean = name?.Trim().ToLowerInvariant() ?? "";
            string periodClean = period.ToString()?.ToLowerInvariant() ?? "";
            string exNumClean = exerciseCount.ToString()?.ToLowerInvariant() ?? "";
            string exNamesClean = exerciseNames?.Trim().ToLowerInvariant() ?? "";
            return nameClean + periodClean + exNumClean + exNamesClean;
        }

        /// <summary>
        /// The flags become "true" or "false", and a null flag or fit factor adds nothing to the
        /// key.
        /// </summary>
        private static string UniqueValidationKey(string checkDate, string? deviceSerial, bool? pass, bool? n95Compliant, float? maxFF)
        {
            string checkDateClean = checkDate?.Trim().ToLowerInvariant() ?? "";
            string deviceSerialClean = deviceSerial?.Trim().ToLowerInvariant() ?? "";

            string passClean = pass?.ToString()?.ToLowerInvariant() ?? "";
            string n95Clean = n95Compliant?.ToString()?.ToLowerInvariant() ?? "";
            string maxFFClean = maxFF?.ToString()?.Trim().ToLowerInvariant() ?? "";

            return checkDateClean + deviceSerialClean + passClean + n95Clean + maxFFClean;
        }

        #endregion

        #region -- MFDBLite Data Transition Methods --

        //Get the respirators on the org
        internal async Task<List<Respirator>> GetOrgRespirators(int orgId, CancellationToken ct)
        {
            return await Respirators.ListOfEntity(orgId, ct);
        }
        //Get the manufacturers on the org
        internal async Task<List<RespiratorManufacturer>> GetOrgManufacturers(int orgId, CancellationToken ct)
        {
            // Passes the org id to the manufacturer listing; ImportRespirators matches imported
            // manufacturer names against the result.
            return await Respirators.ListManufacturersByName(orgId, ct);
        }
        public void GetOrgProtocols()
        {

        }
        //See what people already exist on the org
        internal async Task<List<Person>> GetOrgPersons(int orgId, CancellationToken ct)
        {
            // Includes soft-deleted people, so callers can revive them instead of creating
            // duplicates.
            return await People.ListIncludingDeleteds(orgId, ct);
        }
        public void GetOrgFitTests()
        {

        }

        //Create new respirators from the data
        public async Task<Dictionary<string, int>> ImportRespirators(int orgId, List<ExternalRespirator> respirators, CancellationToken ct)
        {
            // Maps each respirator's ExternalId to the id of the respirator created for it.
            var entityIdMapping = new Dictionary<string, int>();

            // Lookup all org manufs and respirators
            var allOrgManufacturers = await GetOrgManufacturers(orgId, ct);

            // Create a new Respirator for every respirator in the import
            foreach (var respirator in respirators)
            {
                // Compares lower-cased names, trimming only the imported one: stored "Acme"
                // matches imported " ACME ".
                var manufacturer = allOrgManufacturers.FirstOrDefault(m => m.Name != null && m.Name.ToLower() == respirator.Manufacturer?.ToLower().Trim());

                // Create a new Manufacturer if none exists
                if (manufacturer is null)
                {
                    // The new manufacturer goes into the local list, so later rows naming it reuse
                    // it. It is also tracked by DbContext and stored when the context next saves.
                    manufacturer = new RespiratorManufacturer
                    {
                        Name = respirator.Manufacturer
                    };
                    allOrgManufacturers.Add(manufacturer);
                    await DbContext.RespiratorManufacturers.AddAsync(manufacturer, ct);
                }

                // A respirator is created for every entry; this method looks up no existing
                // respirator before calling CreateEntity.
                Respirator respModel = new Respirator()
                {
                    Model = respirator.Model,
                    Style = respirator.Style,
                    Description = respirator.Description,
                    FitFactorPassLevel = respirator.FitFactorPassLevel,
                    Manufacturer = manufacturer
                };

                int? respEntityId = await Respirators.CreateEntity(respModel, ct);
                // Entries without an ExternalId, or whose creation returned no id, are left out of
                // the mapping.
                if (respEntityId.HasValue && respirator.ExternalId is not null)
                {
                    entityIdMapping[respirator.ExternalId] = respEntityId.Value;
                }
            }

            return entityIdMapping;
        }

        public async Task<List<int>> RevivePersons(IEnumerable<int> deletedPersons, CancellationToken ct)
        {
            // Collects only the ids whose UnDelete call returned true, so the caller's count
            // reflects real revivals.
            var revivedPeople = new List<int>();
            foreach(int personId in deletedPersons)
            {
                bool revived = await People.UnDelete(personId, ct);
                if (revived)
                {
                    revivedPeople.Add(personId);
                }
            }
            return revivedPeople;
        }

        //Create new people from the data
        public async Task<Dictionary<string, int>> ImportPersons(int orgId, IEnumerable<ExternalPerson> persons, CancellationToken ct)
        {
            // Keyed by IdNumber, so a later person with the same IdNumber replaces the earlier
            // entry, although both are created.
            var personIdMapping = new Dictionary<string, int>();

            // Create a new Person for every person given
            foreach (var person in persons)
            {
                // Creates a person from the importer's fields; the respirator link and date of
                // birth stay null, and CreatedDate is the current time.
                var newPerson = new Person()
                {
                    FirstName = person.FirstName,
                    LastName = person.LastName,
                    MiddleName = person.MiddleName,
                    IdNumber = person.IdNumber,
                    Respirator = null,
                    MaskSize = person.MaskSize,
                    Company = person.Company,
                    Location = person.Location,
                    MedicalClearance = person.MedicalClearance,
                    CreatedDate = DateTimeOffset.Now,
                    DateOfBirth = null
                };
                int personId = await People.Create(orgId, newPerson, ct);
                personIdMapping[person.IdNumber] = personId;
            }

            return personIdMapping;
        }

        //Create new fitTests from the data
        public async Task<List<FitTestModel>> ImportFitTests(int orgId, List<ExternalFitTest> fitTests, ImportedDataset importedDataset, CancellationToken ct)
        {
            // Holds the created tests; ImportFile adds their count to TestsAdded.
            List<FitTestModel> newFitTests = new();

            // People are read again so those created by ImportPersons earlier in the same call are
            // found.
            List<Person> allOrgPeople = await GetOrgPersons(orgId, ct);
            var tenantId = await Organization.GetCurrentOrgsTenantId(orgId);

            foreach (var fitTest in fitTests)
            {
                //Get the EntityID for the personID
                int personEntityId = allOrgPeople.FirstOrDefault(p => p.IdNumber == fitTest.ExternalPersonId)?.Id ?? 0;

                if(personEntityId > 0)
                {
                    //get the Entity IDs

                    var protocol = await Protocols.GetByNameEntity(tenantId, fitTest.ExternalProtocolId, ct);

                    //This is a combination of the manufacturerName and the ModelName seperated by the delim string.
                    string[] respStrings = fitTest.ExternalRespiratorId.Split("|||");
                    // Same manufacturer-and-model split as in ImportFile, which has already
                    // checked that both parts resolve.
                    var manufacturerName = respStrings[0];
                    var testModel = respStrings[1];

                    var manu = await Respirators.GetManufacturerByNameEntity(manufacturerName, ct);
                    // Looked up again by tenant, manufacturer and model; ImportFile only queues
                    // tests whose respirator was found this way.
                    var resp = await Respirators.GetByEntity(tenantId, manu, testModel, ct);

                    // The TELDEVIA overload keeps every exercise from the file and needs the protocol
                    // to have at least that many.
                    var exercises = ParseExercises(protocol, fitTest);
                    // resp and protocol are dereferenced directly, relying on ImportFile having
                    // checked both exist. The test is stored with no device and no external id,
                    // and with the exam date from the file.
                    var newTest = await FitTests.Create(
                        personId: personEntityId,
                        testerId: null,
                        testerName: fitTest.OperatorName,
                        respiratorId: resp.Id,
                        deviceId: null,
                        protocolId: protocol.Id,
                        ambient: fitTest.AverageAmbient,
                        fitfactor: fitTest.OverallFitFactor,
                        comfortScore: null,
                        comfortCompetency: null,
                        comfortValidation: null,
                        maskSize: fitTest.MaskSize,
                        examDate: fitTest.ExamDate,
                        exercises: exercises,
                        n95Enabled: false,
                        notes: null,
                        externalId: null,
                        resultStatus: null,
                        ct: ct
                    );
                    newFitTests.Add(newTest);

                }
            }
            return newFitTests;
        }

        public void ImportValidationChecks(int orgId, List<ExternalValCheck> valChecks)
        {

        }

        #endregion

        #region -- Public Methods --

        /// <summary>
        /// Gets an instance of the importer corrisponding to the data.
        /// </summary>
        /// <param name="extension">file extension</param>
        /// <returns>Importer capable of reading the data corrisponding to the extension.</returns>
        public SharedLib.Import.ImporterInterface GetImporter(string extension)
        {
            // Both ".json" and ".mfdb" go to the mfdb importer, and each other supported extension
            // has its own importer. The match is exact and case-sensitive, so ".MDB" matches
            // nothing.
            switch (extension)
            {
                case ".json":
                case ".mfdb":
                    return new MFDB_Importer();
                case ".db":
                    return new TELDEVIA_804xImporter();
                case ".mdb":
                    return new TELDEVIA_802x3xImporter();
                case ".mfdbl":
                    return new MDFBLite_Importer();
                case ".csv":
                    return new CSV_PersonImporter();
            }
            // Null tells ImportFile the format is unsupported; it then does no work and returns
            // ParsingError.
            return null;
        }

        /// <summary>
        /// Placeholder for a CSV person import, always reports success
        /// </summary>
        /// <returns></returns>
        public ImportResult ImportPersonCSV()
        {
            return ImportResult.Success;
        }
        #endregion

        #region -- Enums --

        /// <summary>
        /// Outcome of an import, or of a single record in an import
        /// </summary>
        public enum ImportResult
        {
            /// <summary>
            /// Success is the first member and so the enum's default value. RecordCreated and
            /// RecordUpdated label the valid-record lists, while the not-found and duplicate
            /// members label invalid records and error indices.
            /// </summary>
            Success,
            DuplicatePerson,
            ProtocolNotFound,
            DeviceNotFound,
            RespiratorNotFound,
            ParsingError,
            DatabaseError,
            PersonNotFound,
            EmptyData,
            DuplicateTest,
            RecordCreated,
            RecordUpdated,
            ValidationError
        }
        #endregion
    }
}
