/*
 * Implements the IClient operations in-process: each one calls a domain service directly instead
 * of sending a web request, using AutoMapper to convert between the Api.Client models and the
 * Domain.Models types. Most operations come in pairs. Usually the overload without a
 * CancellationToken forwards to its twin with CancellationToken.None, and that twin does the work.
 * Calls scoped to an organization take the id from the static IClient.OrgId through getOrgId.
 * Respirator calls also look up that organization's TenantId before calling the respirator
 * service. Results that a web endpoint would return as a response are built here as FileResponse
 * values: status 200 or 404, with any returned stream rewound to position 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Api.Client;
using AutoMapper;
using Domain.Services;
using Domain.Services.FileService;
using Microsoft.Extensions.DependencyInjection;
using SharedLib.Import;
using FitTestModel = Api.Client.FitTestModel;
using FitTestReportModel = Api.Client.FitTestReportModel;
using ExternalPerson = Api.Client.ExternalPerson;

namespace BlazorForNative.Client;

/// <summary>
/// Every IClient member below is implemented explicitly, so it can be called only through an
/// IClient reference. That is why the token-less overloads cast this to IClient to reach their
/// token-taking twins. The constructor parameters come from dependency injection. The Mapper is the
/// one registered under the key "Autogen", resolved through FromKeyedServices.
/// </summary>
public class NativeAPIClient(
    PersonService personService,
    CustomFieldService customFieldService,
    ProtocolService protocolService,
    RenneRixService renneRixService,
    RespiratorService respiratorService,
    FitTestService fitTestService,
    OrganizationService organizationService,
    ValidationCheckService validationCheckService,
    ImportService importService,
    UserService userService,
    PdfService pdfService,
    TenantService tenantService,
    IntegrationService integrationService,
    InviteLinkService inviteLinkService,
    RegionService regionService,
    IFileService fileService,
    [FromKeyedServices("Autogen")] Mapper mapper,
    Serilog.ILogger logger
) : IClient
{
    /// <summary>
    /// Each injected service is copied into a readonly field, so it cannot be replaced after
    /// construction. Any method can use any of these fields without setup calls made in a
    /// particular order.
    /// </summary>
    private readonly PersonService personService = personService;
    private readonly CustomFieldService customFieldService = customFieldService;
    private readonly ProtocolService protocolService = protocolService;
    private readonly RenneRixService renneRixService = renneRixService;
    private readonly RespiratorService respiratorService = respiratorService;
    private readonly FitTestService fitTestService = fitTestService;
    private readonly OrganizationService organizationService = organizationService;
    private readonly ValidationCheckService validationCheckService = validationCheckService;
    private readonly ImportService importService = importService;
    private readonly UserService userService = userService;
    private readonly PdfService pdfService = pdfService;
    private readonly TenantService tenantService = tenantService;
    private readonly IntegrationService integrationService = integrationService;
    private readonly InviteLinkService inviteLinkService = inviteLinkService;
    private readonly RegionService regionService = regionService;
    /// <summary>
    /// File storage is reached through the IFileService interface, unlike the other dependencies,
    /// which are concrete service classes.
    /// </summary>
    private readonly IFileService fileService = fileService;
    /// <summary>
    /// The concrete Mapper works in both directions. Client models become Domain.Models types
    /// before a service call, and domain results become Api.Client types afterwards. A mapping
    /// missing in either direction fails at the call that needs it, not at construction.
    /// </summary>
    private readonly Mapper mapper = mapper;
    /// <summary>
    /// The Serilog logger is used only by logEntry.
    /// </summary>
    private readonly Serilog.ILogger logger = logger;

    /// <summary>
    /// Reads the static IClient.OrgId on every call, so a change to it applies to the next
    /// operation. A null value falls back to "1", giving organization 1, and "42" gives 42.
    /// int.Parse throws FormatException for text such as "abc" and OverflowException for values
    /// beyond Int32. The exception comes out of whichever operation asked for the id.
    /// </summary>
    private int getOrgId()
    {
        return int.Parse(IClient.OrgId ?? "1");
    }

    /// <summary>
    /// The compiler fills callerName with the calling member's name. A call with no argument
    /// therefore logs "NativeApi: " followed by that name at Information level.
    /// </summary>
    private void logEntry([CallerMemberName] string callerName = "")
    {
        logger.Information($"NativeApi: {callerName}");
    }

    #region QRCode

    Task<string> IClient.QRCode_CreateQRAsync(
        int personId,
        IEnumerable<string> listofEmails)
    {
        throw new NotImplementedException();
    }

    Task<string> IClient.QRCode_CreateQRAsync(
        int personId,
        IEnumerable<string> listofEmails,
        CancellationToken cancellationToken
    )
    {
        throw new NotImplementedException();
    }

    #endregion

    #region RenneRix

    /// <summary>
    /// Token-less overloads such as this one only forward to the overload that takes a
    /// CancellationToken, passing CancellationToken.None, so that operation cannot be cancelled.
    /// Changes to behaviour belong in the token-taking twin, which both entry points share.
    /// </summary>
    Task<ManageDeviceModel> IClient.RenneRix_GetByIdAsync(int id)
    {
        // The cast is required because the target member is an explicit interface implementation.
        // Calling it by name on this would not compile.
        return ((IClient)this).RenneRix_GetByIdAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Loads the device by numeric id and maps the domain model to the client ManageDeviceModel.
    /// Whatever the service returns for an unknown id goes through the mapper unchanged.
    /// </summary>
    async Task<ManageDeviceModel> IClient.RenneRix_GetByIdAsync(int id, CancellationToken cancellationToken)
    {
        var domainModel = await renneRixService.Get(id, cancellationToken);
        return mapper.Map<ManageDeviceModel>(domainModel);
    }

    Task<ManageDeviceModel> IClient.RenneRix_GetBySerialAsync(string serial)
    {
        return ((IClient)this).RenneRix_GetBySerialAsync(serial, CancellationToken.None);
    }

    /// <summary>
    /// Uses the string overload of renneRixService.Get to look the device up by serial.
    /// ValidationCheck_DeviceIsValidatedAsync uses the same overload before it checks validation
    /// dates.
    /// </summary>
    async Task<ManageDeviceModel> IClient.RenneRix_GetBySerialAsync(string serial, CancellationToken cancellationToken)
    {
        var domainModel = await renneRixService.Get(serial, cancellationToken);
        return mapper.Map<ManageDeviceModel>(domainModel);
    }

    Task<IList<ManageDeviceModel>> IClient.RenneRix_ListAsync()
    {
        return ((IClient)this).RenneRix_ListAsync(CancellationToken.None);
    }

    /// <summary>
    /// The domain list is mapped into a List of client models, which satisfies the IList return
    /// type. The list covers whatever renneRixService.List returns; no organization filter is
    /// applied here.
    /// </summary>
    async Task<IList<ManageDeviceModel>> IClient.RenneRix_ListAsync(CancellationToken cancellationToken)
    {
        var domainModel = await renneRixService.List(cancellationToken);
        return mapper.Map<List<ManageDeviceModel>>(domainModel);
    }

    Task<ManageDeviceModel> IClient.RenneRix_CreateAsync(ManageDeviceModel device)
    {
        return ((IClient)this).RenneRix_CreateAsync(device, CancellationToken.None);
    }

    /// <summary>
    /// The request runs in three steps: the client model is mapped to the domain type, the service
    /// creates the device, and the returned domain model is mapped back. The caller therefore gets
    /// what the service produced, not the object it sent.
    /// </summary>
    async Task<ManageDeviceModel> IClient.RenneRix_CreateAsync(ManageDeviceModel device, CancellationToken cancellationToken)
    {
        //the clientapi.ManageDeviceModel and domain model are same
        var domainModel_param = mapper.Map<Domain.Models.Device.ManageDeviceModel>(device);

        var domainModel = await renneRixService.Create(domainModel_param, cancellationToken);

        return mapper.Map<ManageDeviceModel>(domainModel);
    }

    Task<ManageDeviceModel> IClient.RenneRix_UpdateAsync(ManageDeviceModel device)
    {
        return ((IClient)this).RenneRix_UpdateAsync(device, CancellationToken.None);
    }

    /// <summary>
    /// Same round trip as creation, but through renneRixService.Update. The mapped return value
    /// reflects the service's result rather than the argument.
    /// </summary>
    async Task<ManageDeviceModel> IClient.RenneRix_UpdateAsync(ManageDeviceModel device, CancellationToken cancellationToken)
    {
        //the clientapi.ManageDeviceModel and domain model are same
        var domainModel_param = mapper.Map<Domain.Models.Device.ManageDeviceModel>(device);
        var domainModel = await renneRixService.Update(domainModel_param, cancellationToken);

        return mapper.Map<ManageDeviceModel>(domainModel);
    }

    #endregion

    #region CustomField

    Task<FileResponse> IClient.CustomField_CreateAsync(ManageFieldModel field)
    {
        return ((IClient)this).CustomField_CreateAsync(field, CancellationToken.None);
    }

    /// <summary>
    /// Creates the field for the organization given by getOrgId. The 200 response is built after
    /// Create completes, so a failure inside the service reaches the caller as an exception, never
    /// as a different status code.
    /// </summary>
    async Task<FileResponse> IClient.CustomField_CreateAsync(ManageFieldModel field, CancellationToken cancellationToken)
    {
        var orgId = getOrgId();

        var domainModel_param = mapper.Map<Domain.Models.CustomField.ManageFieldModel>(field);
        await customFieldService.Create(domainModel_param, orgId);

        // Status 200 with no headers and no stream: the caller learns success only from the
        // absence of an exception.
        return new FileResponse(200, null, null, null, null);
    }

    Task<IList<ManageFieldModel>> IClient.CustomField_GetAsync()
    {
        return ((IClient)this).CustomField_GetAsync(CancellationToken.None);
    }

    /// <summary>
    /// Lists the custom fields of the current organization only; changing IClient.OrgId changes
    /// which fields come back.
    /// </summary>
    async Task<IList<ManageFieldModel>> IClient.CustomField_GetAsync(CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        var domainModel = await customFieldService.Get(orgId, cancellationToken);

        return mapper.Map<List<ManageFieldModel>>(domainModel);
    }

    Task<ManageFieldModel> IClient.CustomField_GetCustomFieldAsync(int id)
    {
        return ((IClient)this).CustomField_GetCustomFieldAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Looks the field up by its id alone; no organization id is passed, so the lookup is not
    /// narrowed to the current organization here.
    /// </summary>
    async Task<ManageFieldModel> IClient.CustomField_GetCustomFieldAsync(int id, CancellationToken ct)
    {
        var domainModel = await customFieldService.GetCustomField(id, ct);
        return mapper.Map<ManageFieldModel>(domainModel);
    }

    //Create Option
    Task<FileResponse> IClient.CustomField_CreateOptionAsync(int? id, int? orgId, string shortName, string prompt, FieldType? fieldType,
        DateTimeOffset? createdDate, string? minValue, string? maxValue, float? increment, bool? userEditable,
        IEnumerable<ManageFieldOptionModel> options, int? manageFieldOptionId, int? order, string? value)
    {
        return ((IClient)this).CustomField_CreateOptionAsync(id, orgId, shortName, prompt, fieldType, createdDate, minValue, maxValue,
            increment, userEditable, options, manageFieldOptionId, order, value, CancellationToken.None);
    }

    Task<FileResponse> IClient.CustomField_CreateOptionAsync(int? id, int? orgId, string shortName, string prompt, FieldType? fieldType,
        DateTimeOffset? createdDate, string? minValue, string? maxValue, float? increment, bool? userEditable,
        IEnumerable<ManageFieldOptionModel> options, int? manageFieldOptionId, int? order, string? value,
        CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<FileResponse> IClient.CustomField_CreateAnswerAsync(ManageFieldAnswerModel model)
    {
        return ((IClient)this).CustomField_CreateAnswerAsync(model, CancellationToken.None);
    }

    /// <summary>
    /// Maps the answer to its domain form and stores it. The reply is the same fixed status-200
    /// response used by the other custom-field writes.
    /// </summary>
    async Task<FileResponse> IClient.CustomField_CreateAnswerAsync(ManageFieldAnswerModel model, CancellationToken ct)
    {
        var domainModel_param = mapper.Map<Domain.Models.CustomField.ManageFieldAnswerModel>(model);
        await customFieldService.CreateAnswer(domainModel_param, ct);

        return new FileResponse(200, null, null, null, null);
    }

    //Get Answer
    async Task<ManageFieldAnswerModel> IClient.CustomField_GetAnswerAsync(int? personID, ManageFieldModel model)
    {
        return await ((IClient)this).CustomField_GetAnswerAsync(personID, model, CancellationToken.None);
    }

    /// <summary>
    /// A null personID becomes 0 through GetValueOrDefault before it reaches GetAnswer. For
    /// example, GetAnswer(field, 0) is asked for when the caller passes null, and the service
    /// decides what person 0 means.
    /// </summary>
    async Task<ManageFieldAnswerModel> IClient.CustomField_GetAnswerAsync(int? personID, ManageFieldModel model,
        CancellationToken ct)
    {
        var domainModel_param = mapper.Map<Domain.Models.CustomField.ManageFieldModel>(model);
        var domainModel = await customFieldService.GetAnswer(domainModel_param, personID.GetValueOrDefault(), ct);

        return mapper.Map<ManageFieldAnswerModel>(domainModel);
    }

    //UpdateAnswer
    async Task<FileResponse> IClient.CustomField_UpdateAnswerAsync(ManageFieldAnswerModel model)
    {
        return await ((IClient)this).CustomField_UpdateAnswerAsync(model, CancellationToken.None);
    }

    /// <summary>
    /// Updates an existing answer from the mapped model and reports status 200 once the service
    /// call has finished.
    /// </summary>
    async Task<FileResponse> IClient.CustomField_UpdateAnswerAsync(ManageFieldAnswerModel model, CancellationToken ct)
    {
        var domainModel_param = mapper.Map<Domain.Models.CustomField.ManageFieldAnswerModel>(model);
        await customFieldService.UpdateAnswer(domainModel_param, ct);

        return new FileResponse(200, null, null, null, null);
    }

    //UpdateField
    Task<FileResponse> IClient.CustomField_UpdateFieldAsync(ManageFieldModel field)
    {
        return ((IClient)this).CustomField_UpdateFieldAsync(field, CancellationToken.None);
    }

    /// <summary>
    /// Maps the whole field model and hands it to UpdateField. The reply does not carry the updated
    /// field, so callers that need it must read it again.
    /// </summary>
    async Task<FileResponse> IClient.CustomField_UpdateFieldAsync(ManageFieldModel field, CancellationToken ct)
    {
        var domainModel_param = mapper.Map<Domain.Models.CustomField.ManageFieldModel>(field);
        await customFieldService.UpdateField(domainModel_param, ct);

        return new FileResponse(200, null, null, null, null);
    }

    //UpdateOption
    Task<FileResponse> IClient.CustomField_UpdateOptionAsync(int? id, int? orgId, string shortName, string prompt, FieldType? fieldType,
        DateTimeOffset? createdDate, string? minValue, string? maxValue, float? increment, bool? userEditable,
        IEnumerable<ManageFieldOptionModel> options, int? manageFieldOptionId, int? order, string? value)
    {
        return ((IClient)this).CustomField_UpdateOptionAsync(id, orgId, shortName, prompt, fieldType, createdDate, minValue, maxValue,
            increment, userEditable, options, manageFieldOptionId, order, value, CancellationToken.None);
    }

    Task<FileResponse> IClient.CustomField_UpdateOptionAsync(int? id, int? orgId, string shortName, string prompt, FieldType? fieldType,
        DateTimeOffset? createdDate, string? minValue, string? maxValue, float? increment, bool? userEditable,
        IEnumerable<ManageFieldOptionModel> options, int? manageFieldOptionId, int? order, string? value,
        CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    async Task<FileResponse> IClient.CustomField_DeleteFieldAsync(int fieldId)
    {
        return await ((IClient)this).CustomField_DeleteFieldAsync(fieldId, CancellationToken.None);
    }

    /// <summary>
    /// Awaits DeleteField for the given id, then answers status 200. An exception from the service
    /// propagates instead of producing another status.
    /// </summary>
    async Task<FileResponse> IClient.CustomField_DeleteFieldAsync(int fieldId, CancellationToken ct)
    {
        await customFieldService.DeleteField(fieldId);
        return new FileResponse(200, null, null, null, null);
    }

    Task<FileResponse> IClient.CustomField_DeleteOptionAsync(int fieldId, int optionId)
    {
        return ((IClient)this).CustomField_DeleteOptionAsync(fieldId, optionId, CancellationToken.None);
    }

    Task<FileResponse> IClient.CustomField_DeleteOptionAsync(int fieldId, int optionId, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<Dictionary<string, ManageFieldAnswerModel>> IClient.CustomField_GetAttributeAnswerDictAsync(
        IEnumerable<ManageFieldModel> models,
        int? personId)
    {
        throw new NotImplementedException();
    }

    Task<Dictionary<string, ManageFieldAnswerModel>> IClient.CustomField_GetAttributeAnswerDictAsync(
        IEnumerable<ManageFieldModel> models,
        int? personId,
        CancellationToken ct)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// This token-less overload calls the service itself with CancellationToken.None instead of
    /// forwarding. The effect is the same as the twin below.
    /// </summary>
    async Task<IList<ManageFieldAnswerModel>> IClient.CustomField_GetPersonAnswerAsync(int personId)
    {
        var domainModel = await customFieldService.GetPersonAnswer(personId, CancellationToken.None);
        return mapper.Map<List<ManageFieldAnswerModel>>(domainModel);
    }

    async Task<IList<ManageFieldAnswerModel>> IClient.CustomField_GetPersonAnswerAsync(int personId, CancellationToken ct)
    {
        var domainModel = await customFieldService.GetPersonAnswer(personId, ct);
        return mapper.Map<List<ManageFieldAnswerModel>>(domainModel);
    }

    /// <summary>
    /// The answers are mapped as one list and stored for the person in a single service call. A
    /// null personId is sent as 0.
    /// </summary>
    async Task IClient.CustomField_CreatePersonAnswerAsync(IEnumerable<ManageFieldAnswerModel> model, int? personId)
    {
        var domainList = mapper.Map<List<Domain.Models.CustomField.ManageFieldAnswerModel>>(model);
        await customFieldService.CreatePersonAnswer(domainList, personId.GetValueOrDefault(), CancellationToken.None);
    }

    async Task IClient.CustomField_CreatePersonAnswerAsync(IEnumerable<ManageFieldAnswerModel> model, int? personId, CancellationToken ct)
    {
        var domainList = mapper.Map<List<Domain.Models.CustomField.ManageFieldAnswerModel>>(model);
        await customFieldService.CreatePersonAnswer(domainList, personId.GetValueOrDefault(), ct);
    }

    /// <summary>
    /// A null id is sent to DeleteAnswer as 0. The boolean from the service is returned unchanged.
    /// </summary>
    async Task<bool> IClient.CustomField_DeleteAnswerAsync(int? id)
    {
        return await customFieldService.DeleteAnswer(id.GetValueOrDefault(), CancellationToken.None);
    }

    async Task<bool> IClient.CustomField_DeleteAnswerAsync(int? id, CancellationToken ct)
    {
        return await customFieldService.DeleteAnswer(id.GetValueOrDefault(), ct);
    }

    #endregion

    #region File

    Task<FileResponse> IClient.File_DownloadAsync(int id)
    {
        return ((IClient)this).File_DownloadAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Fetches the stored file by id and turns the outcome into a FileResponse. A null result gives
    /// status 404 with no stream; otherwise the file's stream is returned with status 200.
    /// </summary>
    async Task<FileResponse> IClient.File_DownloadAsync(int id, CancellationToken cancellationToken)
    {

        var domainFile = await fileService.DownloadFile(id);
        if (domainFile == null)
        {
            return new FileResponse(404, null, null, null, null);
        }

        // Rewinds the stream before handing it over. Without this, a stream left at its end after
        // being written would read as empty for the caller.
        domainFile.FileStream.Position = 0;
        return new FileResponse(200, null, domainFile.FileStream, null, null);
    }

    Task<FileResponse> IClient.File_DeleteAsync(int id)
    {
        return ((IClient)this).File_DeleteAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Calls DeleteFile and then returns an already completed Task holding a status-200 response.
    /// No await happens in this method.
    /// </summary>
    Task<FileResponse> IClient.File_DeleteAsync(int id, CancellationToken cancellationToken)
    {
        fileService.DeleteFile(id);
        return Task.FromResult(new FileResponse(200, null, null, null, null));
    }

    Task<int> IClient.File_UploadFileAsync(FileParameter file, string name)
    {
        return ((IClient)this).File_UploadFileAsync(file, name, CancellationToken.None);
    }

    /// <summary>
    /// Buffers the upload into a MemoryStream and builds the domain upload model with FileStoreId
    /// 1. The stored file name comes from file.FileName; the signature and logo uploads below use
    /// the name argument instead. The result is the integer the file service returns from
    /// UploadFile.
    /// </summary>
    async Task<int> IClient.File_UploadFileAsync(FileParameter file, string name, CancellationToken cancellationToken)
    {
        var mStream = new MemoryStream();

        //This data is a stream, which is problematic because the object will be disposed before it's read on the other end
        await file.Data.CopyToAsync(mStream);

        var fileUploadModel = new Domain.Services.FileService.FileUploadModel()
        {
            FileName = file.FileName,
            FileType = file.ContentType,
            FileStoreId = 1,
            FileStream = mStream
        };

        return await fileService.UploadFile(fileUploadModel);
    }

    Task<int> IClient.File_UploadSignatureFileAsync(FileParameter file, string name)
    {
        return ((IClient)this).File_UploadSignatureFileAsync(file, name, CancellationToken.None);
    }

    /// <summary>
    /// The operator AppState last set or read (its stored operator id). The native program has no
    /// signed-in user: the signature it uploads is the current operator's.
    /// </summary>
    public static int? OperatorId { get; set; }

    /// <summary>
    /// The signature is stored and attached to the current operator, whose signature the reports
    /// show. Like the logo, it is stored under the name argument.
    /// </summary>
    async Task<int> IClient.File_UploadSignatureFileAsync(FileParameter file, string name, CancellationToken cancellationToken)
    {
        // Buffers the upload in memory and stores it for the operator in the static OperatorId. A
        // null OperatorId is sent as 0, so the service receives operator 0 when none has been set.
        var stream = new MemoryStream();
        await file.Data.CopyToAsync(stream);
        return await fileService.UploadSignatureFile(OperatorId.GetValueOrDefault(),
            new Domain.Services.FileService.FileUploadModel { FileName = name, FileType = file.ContentType, FileStoreId = 1, FileStream = stream });
    }

    Task<int> IClient.File_UploadLogoFileAsync(FileParameter file, string name)
    {
        return ((IClient)this).File_UploadLogoFileAsync(file, name, CancellationToken.None);
    }

    /// <summary>
    /// The logo is stored against the current organization from getOrgId, under the name argument
    /// and with FileStoreId 1. The upload is buffered into a MemoryStream first, as in the other
    /// upload methods.
    /// </summary>
    async Task<int> IClient.File_UploadLogoFileAsync(FileParameter file, string name, CancellationToken cancellationToken)
    {
        var org = getOrgId();

        var mStream = new MemoryStream();

        await file.Data.CopyToAsync(mStream);
        var fileUploadModel = new Domain.Services.FileService.FileUploadModel()
        {
            FileName = name,
            FileType = file.ContentType,
            FileStoreId = 1,
            FileStream = mStream
        };
        return await fileService.UploadLogoFile(org, fileUploadModel);

    }

    #endregion

    #region FitTest

    Task<FitTestReportModel> IClient.FitTest_GetAsync(int id)
    {
        return ((IClient)this).FitTest_GetAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Returns the report model of a single fit test by id. The mapper converts the domain report
    /// into the client FitTestReportModel.
    /// </summary>
    async Task<FitTestReportModel> IClient.FitTest_GetAsync(int id, CancellationToken cancellationToken)
    {
        var domainModel = await fitTestService.GetReport(id, cancellationToken);
        return mapper.Map<FitTestReportModel>(domainModel);
    }

    Task<FitTestReportModel> IClient.FitTest_GetReportWithOrgInfoAsync(
        int fittestid,
        bool showEmployeeSignature,
        bool showOperatorSignature
    )
    {
        return ((IClient)this).FitTest_GetReportWithOrgInfoAsync(fittestid, showEmployeeSignature, showOperatorSignature, CancellationToken.None);
    }

    /// <summary>
    /// Builds a report for the current organization. The flags decide whether employee and operator
    /// signatures are included. The operator's display name is then filled in from the user record
    /// before the report is mapped to the client model.
    /// </summary>
    async Task<FitTestReportModel> IClient.FitTest_GetReportWithOrgInfoAsync(
        int fittestid,
        bool showEmployeeSignature,
        bool showOperatorSignature,
        CancellationToken ct)
    {
        // Get fit test
        var orgId = getOrgId();

        // The two string arguments are passed as empty strings. The signature flags are passed
        // through in the order the service declares them: employee first, then operator.
        var test = await fitTestService.GetReportWithOrgInfo(
            orgId,
            fittestid,
            "",
            "",
            showEmployeeSignature,
            showOperatorSignature,
            ct
        );

        // A missing report stops here with a plain Exception naming the id, for example "Fit test
        // not found with id: 12". The operator lookup below is never reached.
        if (test == null)
        {
            throw new Exception("Fit test not found with id: " + fittestid);
        }

        // Get users name
        var user = await userService.GetUser(test.OperatorId.GetValueOrDefault(), ct);
        // The operator is looked up by test.OperatorId, and a null OperatorId is looked up as user
        // 0. When a user is found, OperatorName becomes first and last name joined by one space,
        // e.g. "Ann" and "Lee" give "Ann Lee". When no user is found, the name set by the service
        // is kept.
        if (user != null)
        {
            test.OperatorName = user.FirstName + " " + user.LastName;
        }

        return mapper.Map<FitTestReportModel>(test);
    }

    Task<IList<FitTestReportModel>> IClient.FitTest_ListAsync()
    {
        return ((IClient)this).FitTest_ListAsync(CancellationToken.None);
    }

    /// <summary>
    /// The only operation here that writes a log entry, through logEntry. It lists the fit-test
    /// reports of the current organization.
    /// </summary>
    async Task<IList<FitTestReportModel>> IClient.FitTest_ListAsync(CancellationToken cancellationToken)
    {
        logEntry();
        var orgid = getOrgId();

        var fitTests = await fitTestService.ListReport(orgid, cancellationToken);

        return mapper.Map<List<FitTestReportModel>>(fitTests);
    }

    Task<IList<FitTestReportModel>> IClient.FitTest_ListForUserAsync(int id)
    {
        return ((IClient)this).FitTest_ListForUserAsync(id, CancellationToken.None);
    }

    async Task<IList<FitTestReportModel>> IClient.FitTest_ListForUserAsync(int id, CancellationToken cancellationToken)
    {
        // Passes id straight to ListReportsForUser without adding an organization id, then maps
        // the list.
        var fitTests = await fitTestService.ListReportsForUser(id, cancellationToken);

        return mapper.Map<List<FitTestReportModel>>(fitTests);
    }

    Task<IList<FitTestReportModel>> IClient.FitTest_ListFiveForUserAsync(int id)
    {
        return ((IClient)this).FitTest_ListFiveForUserAsync(id, CancellationToken.None);
    }

    async Task<IList<FitTestReportModel>> IClient.FitTest_ListFiveForUserAsync(int id, CancellationToken cancellationToken)
    {
        // The service result is turned into a List with ToList before mapping. The sequence is
        // therefore enumerated once, here, and the mapper receives a concrete list.
        var fitTests = (await fitTestService.ListFiveReportsForUser(id, cancellationToken)).ToList();

        return mapper.Map<List<FitTestReportModel>>(fitTests);
    }

    Task<FitTestModel> IClient.FitTest_CreateAsync(CreateFitTest model)
    {
        return ((IClient)this).FitTest_CreateAsync(model, CancellationToken.None);
    }

    /// <summary>
    /// Builds the domain exercise list by hand, then passes every field of the request to
    /// fitTestService.Create as positional arguments. The returned domain test is mapped to the
    /// client FitTestModel.
    /// </summary>
    async Task<FitTestModel> IClient.FitTest_CreateAsync(CreateFitTest model, CancellationToken cancellationToken)
    {
        // Only four fields are copied per exercise: duration, fit factor, pass flag and protocol
        // exercise id. A null Exercises collection makes Select throw ArgumentNullException before
        // anything is created.
        var exerciseModels = model.Exercises
            .Select(x => new Domain.Models.FitTest.FitTestExerciseModel
            {
                DurationSeconds = x.DurationSeconds,
                FitFactor = x.FitFactor,
                Pass = x.Pass,
                ProtocolExerciseId = x.ProtocolExerciseId
            })
            .ToList();

        // Each nullable client enum is cast to the matching domain enum by its numeric value, and
        // null stays null. For example, a client ComfortScore whose value is 2 becomes the domain
        // ComfortScore with value 2, so both enums must keep the same numbering. ExamDate.DateTime
        // keeps the clock time and drops the offset. The third argument is an empty string and the
        // argument before the token is null.
        var domainModel = await fitTestService.Create(
            model.PersonId,
            model.OperatorId,
            "",
            model.RespiratorId,
            model.DeviceId,
            model.ProtocolId,
            model.AverageAmbient,
            model.OverallFitFactor,
            model.ComfortScore != null ? (Domain.Entities.ComfortScore)model.ComfortScore : null,
            model.ComfortCompetency != null ? (Domain.Entities.ComfortCompetency)model.ComfortCompetency : null,
            model.ComfortValidation != null ? (Domain.Entities.ComfortValidation)model.ComfortValidation : null,
            model.MaskSize,
            model.ExamDate.DateTime,
            exerciseModels,
            model.N95Enabled,
            model.Notes,
            model.ResultStatus != null ? (Domain.Entities.ResultStatus)model.ResultStatus : null,
            null,
            cancellationToken
        );

        return mapper.Map<FitTestModel>(domainModel);
    }

    Task<FitTestModel> IClient.FitTest_UpdateAsync(FitTestModel test)
    {
        return ((IClient)this).FitTest_UpdateAsync(test, CancellationToken.None);
    }

    /// <summary>
    /// The client model is mapped to its domain form and updated in place. The return value is that
    /// same domain object mapped back, so it shows what was sent plus any changes Update made to
    /// that object, not a fresh reload.
    /// </summary>
    async Task<FitTestModel> IClient.FitTest_UpdateAsync(FitTestModel test, CancellationToken cancellationToken)
    {

        var dModel = mapper.Map<Domain.Models.FitTest.FitTestModel>(test);
        await fitTestService.Update(dModel, cancellationToken);

        return mapper.Map<FitTestModel>(dModel);
    }

    Task<bool> IClient.FitTest_UpdateNotesAsync(FitTestNotesUpdateModel model)
    {
        return ((IClient)this).FitTest_UpdateNotesAsync(model, CancellationToken.None);
    }

    /// <summary>
    /// Returns true once UpdateNotes completes. A failure arrives as an exception rather than as
    /// false.
    /// </summary>
    async Task<bool> IClient.FitTest_UpdateNotesAsync(FitTestNotesUpdateModel model, CancellationToken cancellationToken)
    {
        var updateNotesModel = mapper.Map<Domain.Models.FitTest.FitTestNotesUpdateModel>(model);
        await fitTestService.UpdateNotes(updateNotesModel, cancellationToken);

        return true;
    }

    #endregion

    #region Integration

    #region Corrity Integration

    Task<OrganizationIntegrationsModel> IClient.Integration_GetIntegrationsAsync()
    {
        return ((IClient)this).Integration_GetIntegrationsAsync(CancellationToken.None);
    }

    /// <summary>
    /// No service is called. The result names the current organization and has an empty
    /// Integrations dictionary. Because this method is not async, a bad IClient.OrgId makes
    /// getOrgId throw from the call itself instead of from the returned Task.
    /// </summary>
    Task<OrganizationIntegrationsModel> IClient.Integration_GetIntegrationsAsync(CancellationToken cancellationToken)
    {
        // Return dummy integration value to prevent crash
        return Task.FromResult(new OrganizationIntegrationsModel
        {
            OrgId = getOrgId(),
            Integrations = new Dictionary<string, IntegrationStatusModel>()
        });
    }

    Task<bool> IClient.Integration_VerifyCorityKeyAsync(string apiUrl, string apiKey)
    {
        throw new NotImplementedException();
    }

    Task<bool> IClient.Integration_VerifyCorityKeyAsync(string apiUrl, string apiKey, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<bool> IClient.Integration_AddCorityIntegrationAsync(AddIntegrationModel model)
    {
        throw new NotImplementedException();
    }

    Task<bool> IClient.Integration_AddCorityIntegrationAsync(AddIntegrationModel model, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<string> IClient.Integration_RefreshCorityTokenAsync()
    {
        throw new NotImplementedException();
    }

    Task<string> IClient.Integration_RefreshCorityTokenAsync(CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<IList<ExternalPerson>> IClient.Integration_GetCorityEmployeesAsync()
    {
        throw new NotImplementedException();
    }

    Task<IList<ExternalPerson>> IClient.Integration_GetCorityEmployeesAsync(CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<ExternalPerson> IClient.Integration_GetCorityEmployeeAsync(string id)
    {
        throw new NotImplementedException();
    }

    Task<ExternalPerson> IClient.Integration_GetCorityEmployeeAsync(string id, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<SynchronizationResultModel> IClient.Integration_SynchronizeCorityIntegrationAsync()
    {
        throw new NotImplementedException();
    }

    Task<SynchronizationResultModel> IClient.Integration_SynchronizeCorityIntegrationAsync(CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<FitTestStructure> IClient.Integration_SyncFitTestAsync(int? fitTestId)
    {
        throw new NotImplementedException();
    }

    Task<FitTestStructure> IClient.Integration_SyncFitTestAsync(int? fitTestId, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<SynchronizationResultModel> IClient.Integration_UploadPreviousTestsToCorityAsync()
    {
        throw new NotImplementedException();
    }

    Task<SynchronizationResultModel> IClient.Integration_UploadPreviousTestsToCorityAsync(CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    #endregion

    #endregion

    #region Invite

    Task<string> IClient.InviteLink_CreateInviteAsync(InviteLinkCreateModel model)
    {
        throw new NotImplementedException();
    }

    Task<string> IClient.InviteLink_CreateInviteAsync(InviteLinkCreateModel model, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<string> IClient.InviteLink_DeleteInvitationAsync(int inviteId)
    {
        throw new NotImplementedException();
    }

    Task<string> IClient.InviteLink_DeleteInvitationAsync(int inviteId, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<InviteLinkDetailModel> IClient.InviteLink_InviteLinkAsync(string fname, string lname, string guid)
    {
        throw new NotImplementedException();
    }

    Task<InviteLinkDetailModel> IClient.InviteLink_InviteLinkAsync(string fname, string lname, string guid, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    #endregion

    #region Organization

    Task<FileResponse> IClient.Organization_CreateOrgAsync(OrganizationCreateModel model)
    {
        return ((IClient)this).Organization_CreateOrgAsync(model, CancellationToken.None);
    }

    Task<FileResponse> IClient.Organization_CreateOrgAsync(OrganizationCreateModel model, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    async Task<bool> IClient.Organization_CreateSubOrgAsync(CreateSuborgModel model)
    {
        return await ((IClient)this).Organization_CreateSubOrgAsync(model, CancellationToken.None);
    }

    /// <summary>
    /// The suborganization request is mapped to its domain form and created with the current
    /// organization's id. The service's boolean result is returned as is.
    /// </summary>
    async Task<bool> IClient.Organization_CreateSubOrgAsync(CreateSuborgModel model, CancellationToken cancellationToken)
    {
        var orgId = getOrgId();

        var domainModel = mapper.Map<Domain.Models.Organization.CreateSuborgModel>(model);
        return await organizationService.CreateSubOrg(orgId, domainModel, cancellationToken);
    }

    Task<OrgInfoModel> IClient.Organization_GetCurrentOrgInfoAsync()
    {
        return ((IClient)this).Organization_GetCurrentOrgInfoAsync(CancellationToken.None);
    }

    /// <summary>
    /// Reads the current organization's information and maps it to OrgInfoModel. User_UserInfoAsync
    /// builds its tenant and organization details from this result.
    /// </summary>
    async Task<OrgInfoModel> IClient.Organization_GetCurrentOrgInfoAsync(CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        var domainModel = await organizationService.GetCurrentOrgInfo(orgId);
        return mapper.Map<OrgInfoModel>(domainModel);
    }

    Task IClient.Organization_UpdateIsFinishedAsync()
    {
        return ((IClient)this).Organization_UpdateIsFinishedAsync(CancellationToken.None);
    }

    /// <summary>
    /// Marks the current organization's setup as finished through the organization service. Nothing
    /// is returned beyond completion.
    /// </summary>
    async Task IClient.Organization_UpdateIsFinishedAsync(CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        await organizationService.UpdateisFinishedOrg(orgId, cancellationToken);
    }

    Task<bool> IClient.Organization_isFinishedSetUpOrgAsync()
    {
        return ((IClient)this).Organization_isFinishedSetUpOrgAsync(CancellationToken.None);
    }

    /// <summary>
    /// Reports whether the current organization has finished setup, as decided by the organization
    /// service.
    /// </summary>
    async Task<bool> IClient.Organization_isFinishedSetUpOrgAsync(CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        return await organizationService.isFinishedSetUpOrg(orgId);
    }

    async Task<bool> IClient.Organization_isOrgExistAsync(int id)
    {
        return await ((IClient)this).Organization_isOrgExistAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Checks the id given by the caller, not the current organization from getOrgId.
    /// </summary>
    async Task<bool> IClient.Organization_isOrgExistAsync(int id, CancellationToken cancellationToken)
    {
        return await organizationService.isOrgExist(id, cancellationToken);
    }

    #endregion

    #region

    Task<FileResponse> IClient.Pdf_FitTestCardAsync(FitTestCardModel model)
    {
        return ((IClient)this).Pdf_FitTestCardAsync(model, CancellationToken.None);
    }

    /// <summary>
    /// Maps the card request and passes only its FitTests and PersonID to the PDF service. A null
    /// stream becomes an Exception. Otherwise the stream is rewound so that reading starts at the
    /// first byte of the PDF, and it is returned with status 200.
    /// </summary>
    async Task<FileResponse> IClient.Pdf_FitTestCardAsync(FitTestCardModel model, CancellationToken cancellationToken)
    {
        var fitTestCardModel = mapper.Map<Domain.Models.FitTest.FitTestCardModel>(model);
        var response = await pdfService.CreateFitTestCard(fitTestCardModel.FitTests, fitTestCardModel.PersonID, cancellationToken);
        if (response == null)
        {
            throw new Exception("Failed to create PDF for FitTestCard. The PDF MemoryStream is null.");
        }

        response.Position = 0;

        return new FileResponse(200, null, response, null, null);
    }

    Task<FileResponse> IClient.Pdf_FitTestReportAsync(FitTestReportModel fitTest)
    {
        return ((IClient)this).Pdf_FitTestReportAsync(fitTest, CancellationToken.None);
    }

    async Task<FileResponse> IClient.Pdf_FitTestReportAsync(FitTestReportModel fitTest, CancellationToken cancellationToken)
    {
        // Get fit test
        var orgId = getOrgId();

        // The single report is mapped to its domain form and rendered for the current
        // organization. The resulting stream is rewound to position 0 before being wrapped in a
        // status-200 response.
        var fitTestModel = mapper.Map<Domain.Models.FitTest.FitTestReportModel>(fitTest);
        var response = await pdfService.CreateFitTestReport(fitTestModel, orgId, cancellationToken);
        response.Position = 0;

        return new FileResponse(200, null, response, null, null);
    }

    Task<FileResponse> IClient.Pdf_MultipleFitTestReportsAsync(IEnumerable<FitTestReportModel> fitTests)
    {
        return ((IClient)this).Pdf_MultipleFitTestReportsAsync(fitTests, CancellationToken.None);
    }

    /// <summary>
    /// All reports are mapped as one list and rendered together by CreateBulkFitTestReport for the
    /// current organization. The caller gets a single rewound stream.
    /// </summary>
    async Task<FileResponse> IClient.Pdf_MultipleFitTestReportsAsync(IEnumerable<FitTestReportModel> fitTests, CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        var domainModels = mapper.Map<List<Domain.Models.FitTest.FitTestReportModel>>(fitTests);

        var response = await pdfService.CreateBulkFitTestReport(domainModels, orgId, cancellationToken);
        response.Position = 0;

        return new FileResponse(200, null, response, null, null);
    }

    Task<FileResponse> IClient.Pdf_MultipleFitTestCombinedPdfAsync(IEnumerable<CombinedPdfModel> models)
    {
        return ((IClient)this).Pdf_MultipleFitTestCombinedPdfAsync(models, CancellationToken.None);
    }

    /// <summary>
    /// Same flow as the bulk report, but with CombinedPdfModel entries and
    /// CreateBulkCombinedFitTestReport. The result is one stream starting at position 0.
    /// </summary>
    async Task<FileResponse> IClient.Pdf_MultipleFitTestCombinedPdfAsync(IEnumerable<CombinedPdfModel> models, CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        var domainModels = mapper.Map<List<Domain.Models.FitTest.CombinedPdfModel>>(models);

        var response = await pdfService.CreateBulkCombinedFitTestReport(domainModels, orgId, cancellationToken);
        response.Position = 0;

        return new FileResponse(200, null, response, null, null);
    }

    #endregion

    #region

    Task<ManagePersonModel> IClient.Person_GetAsync(int personId)
    {
        return ((IClient)this).Person_GetAsync(personId, CancellationToken.None);
    }

    /// <summary>
    /// Looks the person up within the current organization, passing both the org id and the person
    /// id to the service.
    /// </summary>
    async Task<ManagePersonModel> IClient.Person_GetAsync(int personId, CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        var domainModel = await personService.GetManagePersonModel(orgId, personId, cancellationToken);
        return mapper.Map<ManagePersonModel>(domainModel);
    }

    Task<IList<ManagePersonModel>> IClient.Person_ListAsync()
    {
        return ((IClient)this).Person_ListAsync(CancellationToken.None);
    }

    /// <summary>
    /// Lists the people of the current organization and maps each one to ManagePersonModel.
    /// </summary>
    async Task<IList<ManagePersonModel>> IClient.Person_ListAsync(CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        var domainModels = await personService.ListManagePerson(orgId, cancellationToken);
        return mapper.Map<List<ManagePersonModel>>(domainModels);
    }

    Task<IList<PersonSummaryModel>> IClient.Person_GetSummaryAsync()
    {
        return ((IClient)this).Person_GetSummaryAsync(CancellationToken.None);
    }

    /// <summary>
    /// Summaries come from the fit test service rather than the person service, covering all people
    /// of the current organization.
    /// </summary>
    async Task<IList<PersonSummaryModel>> IClient.Person_GetSummaryAsync(CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        var domainModels = await fitTestService.ListSummariesForAllPeople(orgId, cancellationToken);
        return mapper.Map<List<PersonSummaryModel>>(domainModels);
    }

    Task<ManagePersonModel> IClient.Person_CreateAsync(ManagePersonModel p)
    {
        return ((IClient)this).Person_CreateAsync(p, CancellationToken.None);
    }

    /// <summary>
    /// Creates the person in the current organization and gets back only the new id. The reply is
    /// the mapped request with Id overwritten: a request with Id 0 and a returned id of 57 yields a
    /// model with Id 57 and otherwise the caller's data.
    /// </summary>
    async Task<ManagePersonModel> IClient.Person_CreateAsync(ManagePersonModel p, CancellationToken cancellationToken)
    {
        var orgId = getOrgId();

        var dModel = mapper.Map<Domain.Models.Person.ManagePersonModel>(p);
        var newPersonId = await personService.CreateFromModel(orgId, dModel, cancellationToken);

        var returnModel = mapper.Map<ManagePersonModel>(dModel);
        returnModel.Id = newPersonId;

        return returnModel;
    }

    Task<ManagePersonModel> IClient.Person_UpdateAsync(ManagePersonModel p)
    {
        return ((IClient)this).Person_UpdateAsync(p, CancellationToken.None);
    }

    async Task<ManagePersonModel> IClient.Person_UpdateAsync(ManagePersonModel p, CancellationToken cancellationToken)
    {
        getOrgId();

        var dModel = mapper.Map<Domain.Models.Person.ManagePersonModel>(p);
        await personService.UpdateFromModel(dModel, cancellationToken);

        // The return value is the mapped input after UpdateFromModel, not a reload from storage.
        return mapper.Map<ManagePersonModel>(dModel);
    }

    Task<bool> IClient.Person_DeleteAsync(int personId)
    {
        return ((IClient)this).Person_DeleteAsync(personId, CancellationToken.None);
    }

    async Task<bool> IClient.Person_DeleteAsync(int personId, CancellationToken cancellationToken)
    {
        // Soft deletion by person id; the boolean comes straight from the person service.
        return await personService.SoftDelete(personId, cancellationToken);
    }

    #endregion

    #region Protocol

    Task<ProtocolModel> IClient.Protocol_GetAsync(int id)
    {
        return ((IClient)this).Protocol_GetAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Loads one protocol by id through GetFromModel and maps it to the client ProtocolModel.
    /// </summary>
    async Task<ProtocolModel> IClient.Protocol_GetAsync(int id, CancellationToken cancellationToken)
    {
        var domainModel = await protocolService.GetFromModel(id, cancellationToken);
        return mapper.Map<ProtocolModel>(domainModel);

    }

    Task<ProtocolExerciseModel> IClient.Protocol_GetExerciseAsync(int id)
    {
        return ((IClient)this).Protocol_GetExerciseAsync(id, CancellationToken.None);
    }

    async Task<ProtocolExerciseModel> IClient.Protocol_GetExerciseAsync(int id, CancellationToken cancellationToken)
    {
        // Loads a single protocol exercise by its own id, independent of any protocol id.
        var domainModel = await protocolService.GetExerciseFromModel(id, cancellationToken);
        return mapper.Map<ProtocolExerciseModel>(domainModel);
    }

    Task<IList<ProtocolModel>> IClient.Protocol_ListByOrgIdAsync()
    {
        return ((IClient)this).Protocol_ListByOrgIdAsync(CancellationToken.None);
    }

    /// <summary>
    /// Lists the protocols of the current organization. Protocol_ListAsync below asks for the list
    /// without an organization id.
    /// </summary>
    async Task<IList<ProtocolModel>> IClient.Protocol_ListByOrgIdAsync(CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        var result = await protocolService.ListOfModelsForOrg(orgId, cancellationToken);
        return mapper.Map<List<ProtocolModel>>(result);
    }

    Task<IList<ProtocolModel>> IClient.Protocol_ListAsync()
    {
        return ((IClient)this).Protocol_ListAsync(CancellationToken.None);
    }

    /// <summary>
    /// ListOfModels receives no organization id, so the result is whatever the service returns for
    /// all organizations.
    /// </summary>
    async Task<IList<ProtocolModel>> IClient.Protocol_ListAsync(CancellationToken cancellationToken)
    {
        var result = await protocolService.ListOfModels(cancellationToken);
        return mapper.Map<List<ProtocolModel>>(result);
    }

    Task<int> IClient.Protocol_CreateAsync(ProtocolModel p)
    {
        return ((IClient)this).Protocol_CreateAsync(p, CancellationToken.None);
    }

    /// <summary>
    /// Maps the protocol, then creates it for the current organization. The integer returned is the
    /// service's result for the new protocol.
    /// </summary>
    async Task<int> IClient.Protocol_CreateAsync(ProtocolModel p, CancellationToken cancellationToken)
    {
        var dModel = mapper.Map<Domain.Models.Protocol.ProtocolModel>(p);

        var orgId = getOrgId();
        return await protocolService.CreateFromModel(orgId, dModel, cancellationToken);
    }

    Task<ProtocolModel> IClient.Protocol_UpdateAsync(ProtocolModel p)
    {
        return ((IClient)this).Protocol_UpdateAsync(p, CancellationToken.None);
    }

    /// <summary>
    /// The value returned is built from the argument p, not from dModel or a reload, so it does not
    /// reflect changes made by UpdateFromModel.
    /// </summary>
    async Task<ProtocolModel> IClient.Protocol_UpdateAsync(ProtocolModel p, CancellationToken cancellationToken)
    {
        var dModel = mapper.Map<Domain.Models.Protocol.ProtocolModel>(p);

        await protocolService.UpdateFromModel(dModel, cancellationToken);
        return mapper.Map<ProtocolModel>(p);

    }

    Task<ProtocolModel> IClient.Protocol_CreateCopyAsync(ProtocolModel p)
    {
        return ((IClient)this).Protocol_CreateCopyAsync(p, CancellationToken.None);
    }

    /// <summary>
    /// Copies the protocol into the current organization. The reply is dModel mapped back after
    /// CreateByCopyModel, so it carries any changes the service made to that object.
    /// </summary>
    async Task<ProtocolModel> IClient.Protocol_CreateCopyAsync(ProtocolModel p, CancellationToken cancellationToken)
    {
        var orgId = getOrgId();

        var dModel = mapper.Map<Domain.Models.Protocol.ProtocolModel>(p);
        await protocolService.CreateByCopyModel(orgId, dModel, cancellationToken);
        return mapper.Map<ProtocolModel>(dModel);
    }

    Task<int> IClient.Protocol_CreateExerciseAsync(ProtocolExerciseModel p)
    {
        return ((IClient)this).Protocol_CreateExerciseAsync(p, CancellationToken.None);
    }

    /// <summary>
    /// Creates the exercise under the current organization and returns the integer the service
    /// gives back.
    /// </summary>
    async Task<int> IClient.Protocol_CreateExerciseAsync(ProtocolExerciseModel p, CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        var dModel = mapper.Map<Domain.Models.Protocol.ProtocolExerciseModel>(p);
        return await protocolService.CreateExerciseFromModel(orgId, dModel, cancellationToken);
    }

    Task<bool> IClient.Protocol_UpdateExerciseAsync(ProtocolExerciseModel e)
    {
        return ((IClient)this).Protocol_UpdateExerciseAsync(e, CancellationToken.None);
    }

    /// <summary>
    /// Maps the exercise and returns the service's boolean for the update.
    /// </summary>
    async Task<bool> IClient.Protocol_UpdateExerciseAsync(ProtocolExerciseModel e, CancellationToken cancellationToken)
    {
        var dModel = mapper.Map<Domain.Models.Protocol.ProtocolExerciseModel>(e);
        return await protocolService.UpdateExerciseFromModel(dModel, cancellationToken);
    }

    Task<bool> IClient.Protocol_SoftDeleteAsync(ProtocolModel p)
    {
        return ((IClient)this).Protocol_SoftDeleteAsync(p, CancellationToken.None);
    }

    /// <summary>
    /// Only p.Id is used; every other field of the model is ignored.
    /// </summary>
    async Task<bool> IClient.Protocol_SoftDeleteAsync(ProtocolModel p, CancellationToken cancellationToken)
    {
        return await protocolService.SoftDelete(p.Id, cancellationToken);
    }

    Task<bool> IClient.Protocol_SoftDeleteExerciseAsync(ProtocolExerciseModel e)
    {
        return ((IClient)this).Protocol_SoftDeleteExerciseAsync(e, CancellationToken.None);
    }

    /// <summary>
    /// As with protocols, only the exercise's Id reaches the service.
    /// </summary>
    async Task<bool> IClient.Protocol_SoftDeleteExerciseAsync(ProtocolExerciseModel e, CancellationToken cancellationToken)
    {
        return await protocolService.SoftDeleteExercise(e.Id, cancellationToken);
    }

    #endregion

    #region Region

    Task<SelectRegionModel> IClient.Region_GetAsync(int id)
    {
        return ((IClient)this).Region_GetAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Loads one region by id and maps it to SelectRegionModel.
    /// </summary>
    async Task<SelectRegionModel> IClient.Region_GetAsync(int id, CancellationToken cancellationToken)
    {
        var domainModel = await regionService.GetModel(id, cancellationToken);
        return mapper.Map<SelectRegionModel>(domainModel);
    }

    Task<IList<SelectRegionModel>> IClient.Region_ListAsync()
    {
        return ((IClient)this).Region_ListAsync(CancellationToken.None);
    }

    /// <summary>
    /// Lists all regions; no organization or tenant id is involved.
    /// </summary>
    async Task<IList<SelectRegionModel>> IClient.Region_ListAsync(CancellationToken cancellationToken)
    {
        var regions = await regionService.ListOfModel(cancellationToken);
        return mapper.Map<List<SelectRegionModel>>(regions);
    }

    Task<SelectRegionModel> IClient.Region_CreateAsync(SelectRegionModel region)
    {
        return ((IClient)this).Region_CreateAsync(region, CancellationToken.None);
    }

    /// <summary>
    /// Creates the region from the mapped model. The reply is the service's result mapped back.
    /// </summary>
    async Task<SelectRegionModel> IClient.Region_CreateAsync(SelectRegionModel region, CancellationToken cancellationToken)
    {
        var domainModel = mapper.Map<Domain.Models.Region.SelectRegionModel>(region);
        var result = await regionService.CreateFromModel(domainModel, cancellationToken);
        return mapper.Map<SelectRegionModel>(result);
    }

    Task<SelectRegionModel> IClient.Region_UpdateAsync(SelectRegionModel region)
    {
        return ((IClient)this).Region_UpdateAsync(region, CancellationToken.None);
    }

    /// <summary>
    /// Updates from the mapped model and maps the service's result, not the argument, back to the
    /// client type.
    /// </summary>
    async Task<SelectRegionModel> IClient.Region_UpdateAsync(SelectRegionModel region, CancellationToken cancellationToken)
    {
        var domainModel = mapper.Map<Domain.Models.Region.SelectRegionModel>(region);
        var result = await regionService.UpdateFromModel(domainModel, cancellationToken);
        return mapper.Map<SelectRegionModel>(result);
    }

    #endregion

    #region Respirator

    Task<RespiratorModel> IClient.Respirator_GetAsync(int id)
    {
        return ((IClient)this).Respirator_GetAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Respirators are stored per tenant, so this works in two steps. The current organization is
    /// loaded to get its TenantId, and the respirator is then fetched within that tenant. For
    /// example, OrgId "5" loads organization 5; if its TenantId is 2, GetByModel(2, id) is called.
    /// </summary>
    async Task<RespiratorModel> IClient.Respirator_GetAsync(int id, CancellationToken ct)
    {
        var orgId = getOrgId();

        var currentOrg = await organizationService.GetCurrentOrgInfo(orgId);
        var domainModel = await respiratorService.GetByModel(currentOrg.TenantId, id, ct);
        return mapper.Map<RespiratorModel>(domainModel);
    }

    Task<IList<RespiratorModel>> IClient.Respirator_ListAsync()
    {
        return ((IClient)this).Respirator_ListAsync(CancellationToken.None);
    }

    /// <summary>
    /// Same two-step lookup as Respirator_GetAsync. The organization's TenantId scopes the list.
    /// </summary>
    async Task<IList<RespiratorModel>> IClient.Respirator_ListAsync(CancellationToken ct)
    {
        var orgId = getOrgId();
        var currentOrg = await organizationService.GetCurrentOrgInfo(orgId);

        var respirators = await respiratorService.ListOfModel(currentOrg.TenantId, ct);
        return mapper.Map<List<RespiratorModel>>(respirators);
    }

    Task<int> IClient.Respirator_CreateAsync(RespiratorModel r)
    {
        return ((IClient)this).Respirator_CreateAsync(r, CancellationToken.None);
    }

    /// <summary>
    /// A null id from CreateFromModel is turned into a SwaggerException with status 400 and the
    /// duplicate message. Otherwise the new id is returned.
    /// </summary>
    async Task<int> IClient.Respirator_CreateAsync(RespiratorModel r, CancellationToken ct)
    {
        var domainModel = mapper.Map<Domain.Models.Respirator.RespiratorModel>(r);
        var result = await respiratorService.CreateFromModel(domainModel, ct);
        if (result == null)
        {
            throw new SwaggerException("Respirator could not be created. It's likely a duplicate of an existing respirator", 400, null, null, null);
        }

        return result.GetValueOrDefault();
    }

    Task<IList<ImportRespiratorsModel>> IClient.Respirator_ListImportRespiratorAsync(int? tenantId)
    {
        return ((IClient)this).Respirator_ListImportRespiratorAsync(tenantId, CancellationToken.None);
    }

    /// <summary>
    /// Uses the tenantId argument as given, possibly null, instead of the current organization's
    /// tenant.
    /// </summary>
    async Task<IList<ImportRespiratorsModel>> IClient.Respirator_ListImportRespiratorAsync(int? tenantId, CancellationToken ct)
    {
        var respirators = await respiratorService.ListOfImportModel(tenantId, ct);
        return mapper.Map<List<ImportRespiratorsModel>>(respirators);

    }

    Task<RespiratorModel> IClient.Respirator_UpdateAsync(RespiratorModel r)
    {
        return ((IClient)this).Respirator_UpdateAsync(r, CancellationToken.None);
    }

    /// <summary>
    /// The tenant is found from the current organization, and the mapped respirator is updated
    /// within it. The caller gets back the same r it passed in.
    /// </summary>
    async Task<RespiratorModel> IClient.Respirator_UpdateAsync(RespiratorModel r, CancellationToken ct)
    {
        var respiratorDomain = mapper.Map<Domain.Models.Respirator.RespiratorModel>(r);

        var orgId = getOrgId();
        var tenantId = organizationService.GetCurrentOrgInfo(orgId).Result.TenantId;
        await respiratorService.UpdateFromModel(tenantId, respiratorDomain, ct);
        return r;
    }

    Task<RespiratorManufacturerModel> IClient.Respirator_GetManufacturerAsync(int id)
    {
        return ((IClient)this).Respirator_GetManufacturerAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// The manufacturer is read within the current organization's tenant, found the same way as for
    /// respirators.
    /// </summary>
    async Task<RespiratorManufacturerModel> IClient.Respirator_GetManufacturerAsync(int id, CancellationToken ct)
    {
        var orgId = getOrgId();

        var currentOrg = await organizationService.GetCurrentOrgInfo(orgId);
        var domainModel = await respiratorService.GetManufacturerModel(currentOrg.TenantId, id, ct);
        return mapper.Map<RespiratorManufacturerModel>(domainModel);
    }

    Task<IList<RespiratorManufacturerModel>> IClient.Respirator_ListManufacturersAsync()
    {
        return ((IClient)this).Respirator_ListManufacturersAsync(CancellationToken.None);
    }

    /// <summary>
    /// Lists the manufacturers of the tenant that owns the current organization.
    /// </summary>
    async Task<IList<RespiratorManufacturerModel>> IClient.Respirator_ListManufacturersAsync(CancellationToken ct)
    {

        var currentOrg = await organizationService.GetCurrentOrgInfo(getOrgId());
        var manufacturers = await respiratorService.ListManufacturersByModel(currentOrg.TenantId, ct);
        return mapper.Map<List<RespiratorManufacturerModel>>(manufacturers);
    }

    Task<int> IClient.Respirator_CreateManufacturerAsync(RespiratorManufacturerModel r)
    {
        return ((IClient)this).Respirator_CreateManufacturerAsync(r, CancellationToken.None);
    }

    /// <summary>
    /// Creates the manufacturer from the mapped model alone, with no tenant id, and returns the
    /// service's integer.
    /// </summary>
    async Task<int> IClient.Respirator_CreateManufacturerAsync(RespiratorManufacturerModel r, CancellationToken ct)
    {
        var domainModel = mapper.Map<Domain.Models.Respirator.RespiratorManufacturerModel>(r);
        return await respiratorService.CreateManufacturerModel(domainModel, ct);
    }

    Task<RespiratorManufacturerModel> IClient.Respirator_UpdateManufacturerAsync(RespiratorManufacturerModel r)
    {
        return ((IClient)this).Respirator_UpdateManufacturerAsync(r, CancellationToken.None);
    }

    /// <summary>
    /// Updates the manufacturer within the current tenant. The argument r is returned unchanged.
    /// </summary>
    async Task<RespiratorManufacturerModel> IClient.Respirator_UpdateManufacturerAsync(RespiratorManufacturerModel r, CancellationToken ct)
    {
        var respiratorDomain = mapper.Map<Domain.Models.Respirator.RespiratorManufacturerModel>(r);

        var orgId = getOrgId();
        var tenantId = organizationService.GetCurrentOrgInfo(orgId).Result.TenantId;
        await respiratorService.UpdateManufacturerModel(tenantId, respiratorDomain, ct);
        return r;
    }

    Task<bool> IClient.Respirator_ImportRespiratorsListAsync(IEnumerable<ImportRespiratorsModel> respirators)
    {
        return ((IClient)this).Respirator_ImportRespiratorsListAsync(respirators, CancellationToken.None);
    }

    /// <summary>
    /// All rows are mapped as one list and imported for the current organization's tenant. The
    /// service's boolean is returned.
    /// </summary>
    async Task<bool> IClient.Respirator_ImportRespiratorsListAsync(IEnumerable<ImportRespiratorsModel> respirators, CancellationToken cancellationToken)
    {
        var domainList = mapper.Map<List<Domain.Models.Respirator.ImportRespiratorsModel>>(respirators);

        var orgId = getOrgId();
        var tenantId = organizationService.GetCurrentOrgInfo(orgId).Result.TenantId;
        return await respiratorService.ImportRespiratorsList(tenantId, domainList);
    }

    async Task<FileResponse> IClient.Respirator_ArchiveRespiratorAsync(int id)
    {
        return await ((IClient)this).Respirator_ArchiveRespiratorAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Archives respirator id within the current tenant, then answers status 200 with no stream.
    /// </summary>
    async Task<FileResponse> IClient.Respirator_ArchiveRespiratorAsync(int id, CancellationToken cancellationToken)
    {
        var orgId = getOrgId();

        var tenantId = organizationService.GetCurrentOrgInfo(orgId).Result.TenantId;
        await respiratorService.Archive(tenantId, id, cancellationToken);
        return new FileResponse(200, null, null, null, null);
    }

    async Task<int> IClient.Respirator_UnArchiveRespiratorAsync(string model, int manufacturerId)
    {
        return await ((IClient)this).Respirator_UnArchiveRespiratorAsync(model, manufacturerId, CancellationToken.None);
    }

    /// <summary>
    /// Restores the respirator found by model name and manufacturer within the current tenant. A
    /// null id from the service is returned as 0.
    /// </summary>
    async Task<int> IClient.Respirator_UnArchiveRespiratorAsync(string model, int manufacturerId, CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        var tenantId = organizationService.GetCurrentOrgInfo(orgId).Result.TenantId;
        var id = await respiratorService.UnArchiveRespirator(model, manufacturerId, tenantId, cancellationToken);
        return id.GetValueOrDefault();
    }

    async Task<FileResponse> IClient.Respirator_MakeCopyOfDefaultRespiratorsAsync()
    {
        return await ((IClient)this).Respirator_MakeCopyOfDefaultRespiratorsAsync(CancellationToken.None);
    }

    /// <summary>
    /// Both the tenant id and the organization id are passed, so the copy is made for this
    /// organization within its tenant. The reply is a plain status 200.
    /// </summary>
    async Task<FileResponse> IClient.Respirator_MakeCopyOfDefaultRespiratorsAsync(CancellationToken cancellationToken)
    {
        var orgId = getOrgId();

        var tenantId = organizationService.GetCurrentOrgInfo(orgId).Result.TenantId;
        await respiratorService.makeCopyOfDefaultRespirators(tenantId, orgId, cancellationToken);
        return new FileResponse(200, null, null, null, null);
    }

    async Task<int?> IClient.Respirator_UpdateWithHistoryAsync(RespiratorModel r)
    {
        return await ((IClient)this).Respirator_UpdateWithHistoryAsync(r, CancellationToken.None);
    }

    /// <summary>
    /// The nullable id from UpdateWithHistory is returned without conversion, so null reaches the
    /// caller as null.
    /// </summary>
    async Task<int?> IClient.Respirator_UpdateWithHistoryAsync(RespiratorModel r, CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        var tenantId = organizationService.GetCurrentOrgInfo(orgId).Result.TenantId;
        var domainModel = mapper.Map<Domain.Models.Respirator.RespiratorModel>(r);
        return await respiratorService.UpdateWithHistory(tenantId, domainModel, cancellationToken);
    }

    Task<IList<SelectRespiratorModel>> IClient.Respirator_ArchivedListAsync()
    {
        return ((IClient)this).Respirator_ArchivedListAsync(CancellationToken.None);
    }

    /// <summary>
    /// Lists archived respirators of the current tenant as SelectRespiratorModel entries.
    /// </summary>
    async Task<IList<SelectRespiratorModel>> IClient.Respirator_ArchivedListAsync(CancellationToken ct)
    {
        var orgId = getOrgId();

        var currentOrg = await organizationService.GetCurrentOrgInfo(orgId);

        var respirators = await respiratorService.ArchivedListOfModel(currentOrg.TenantId, ct);
        return mapper.Map<List<SelectRespiratorModel>>(respirators);
    }

    Task<IList<string>> IClient.Respirator_GetRespiratorSizesAsync()
    {
        return ((IClient)this).Respirator_GetRespiratorSizesAsync(CancellationToken.None);
    }

    /// <summary>
    /// The sizes are plain strings, so they are returned straight from the service with no mapping.
    /// </summary>
    async Task<IList<string>> IClient.Respirator_GetRespiratorSizesAsync(CancellationToken ct)
    {
        var orgId = getOrgId();

        var currentOrg = await organizationService.GetCurrentOrgInfo(orgId);
        return await respiratorService.GetRespiratorSizes(currentOrg.TenantId, ct);
    }

    Task<FileResponse> IClient.Respirator_AddRespiratorSizeAsync(string size)
    {
        return ((IClient)this).Respirator_AddRespiratorSizeAsync(size, CancellationToken.None);
    }

    /// <summary>
    /// Adds the size to the current tenant's list. The reply is status 200 once the service call
    /// completes.
    /// </summary>
    async Task<FileResponse> IClient.Respirator_AddRespiratorSizeAsync(string size, CancellationToken ct)
    {
        var orgId = getOrgId();

        var currentOrg = await organizationService.GetCurrentOrgInfo(orgId);
        await respiratorService.AddRespiratorSize(size, currentOrg.TenantId, ct);
        return new FileResponse(200, null, null, null, null);
    }

    Task<bool> IClient.Respirator_DeleteRespiratorSizeAsync(string size)
    {
        return ((IClient)this).Respirator_DeleteRespiratorSizeAsync(size, CancellationToken.None);
    }

    /// <summary>
    /// Removes the size from the current tenant's list and returns the service's boolean.
    /// </summary>
    async Task<bool> IClient.Respirator_DeleteRespiratorSizeAsync(string size, CancellationToken ct)
    {
        var orgId = getOrgId();

        var currentOrg = await organizationService.GetCurrentOrgInfo(orgId);
        return await respiratorService.DeleteRespiratorSize(size, currentOrg.TenantId, ct);
    }

    #endregion

    #region Settings

    Task<ManageOrganization> IClient.Settings_GetOrganizationSettingsAsync()
    {
        return ((IClient)this).Settings_GetOrganizationSettingsAsync(CancellationToken.None);
    }

    /// <summary>
    /// Reads the settings of the current organization and maps them to ManageOrganization.
    /// </summary>
    async Task<ManageOrganization> IClient.Settings_GetOrganizationSettingsAsync(CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        var settings = await organizationService.GetSettings(orgId, cancellationToken);
        return mapper.Map<ManageOrganization>(settings);
    }

    Task<IList<TeamMemberModel>> IClient.Settings_GetTeamMembersAsync()
    {
        throw new NotImplementedException();
    }

    Task<IList<TeamMemberModel>> IClient.Settings_GetTeamMembersAsync(CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<IList<PendingTeamMemberModel>> IClient.Settings_GetPendingTeamMembersAsync()
    {
        throw new NotImplementedException();
    }

    Task<IList<PendingTeamMemberModel>> IClient.Settings_GetPendingTeamMembersAsync(CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<IList<PendingTeamMemberModel>> IClient.Settings_GetPendingSuperUsersAsync()
    {
        throw new NotImplementedException();
    }

    Task<IList<PendingTeamMemberModel>> IClient.Settings_GetPendingSuperUsersAsync(CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<IList<TeamMemberModel>> IClient.Settings_GetSuperUsersAsync()
    {
        throw new NotImplementedException();
    }

    Task<IList<TeamMemberModel>> IClient.Settings_GetSuperUsersAsync(CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<ManageOrganization> IClient.Settings_UpdateOrganizationSettingsAsync(ManageOrganization settingsModel)
    {
        return ((IClient)this).Settings_UpdateOrganizationSettingsAsync(settingsModel, CancellationToken.None);
    }

    /// <summary>
    /// No organization id from getOrgId is involved. The service updates from the mapped model, and
    /// its result is mapped back as the reply.
    /// </summary>
    async Task<ManageOrganization> IClient.Settings_UpdateOrganizationSettingsAsync(ManageOrganization settingsModel, CancellationToken ct)
    {
        var domainModel = mapper.Map<Domain.Models.Organization.ManageOrganization>(settingsModel);
        var result = await organizationService.UpdateSettings(domainModel, ct);
        return mapper.Map<ManageOrganization>(result);
    }

    Task<ManageOrganization> IClient.Settings_AddCustomFieldToOrganizationAsync(ManageFieldModel fieldModel)
    {
        return ((IClient)this).Settings_AddCustomFieldToOrganizationAsync(fieldModel, CancellationToken.None);
    }

    /// <summary>
    /// Adds the field through the organization service. The reply is the organization model the
    /// service returns.
    /// </summary>
    async Task<ManageOrganization> IClient.Settings_AddCustomFieldToOrganizationAsync(ManageFieldModel fieldModel, CancellationToken ct)
    {
        var domainFieldModel = mapper.Map<Domain.Models.CustomField.ManageFieldModel>(fieldModel);
        var result = await organizationService.AddCustomField(domainFieldModel, ct);
        return mapper.Map<ManageOrganization>(result);
    }

    #endregion

    #region Tenant

    Task<IList<TenantSummaryModel>> IClient.Tenant_ListAsync()
    {
        return ((IClient)this).Tenant_ListAsync(CancellationToken.None);
    }

    /// <summary>
    /// Lists all tenants known to the tenant service, mapped to summaries.
    /// </summary>
    async Task<IList<TenantSummaryModel>> IClient.Tenant_ListAsync(CancellationToken ct)
    {
        var tenants = await tenantService.List(ct);
        return mapper.Map<List<TenantSummaryModel>>(tenants);
    }

    Task<TenantDetailModel> IClient.Tenant_GetDetailAsync(int tenantId)
    {
        return ((IClient)this).Tenant_GetDetailAsync(tenantId, CancellationToken.None);
    }

    /// <summary>
    /// Maps the tenant detail for tenantId. User_UserInfoAsync relies on its TopOrg and SubOrgs.
    /// </summary>
    async Task<TenantDetailModel> IClient.Tenant_GetDetailAsync(int tenantId, CancellationToken ct)
    {
        var detail = await tenantService.GetDetail(tenantId, ct);
        return mapper.Map<TenantDetailModel>(detail);
    }

    Task<TenantCreateModel> IClient.Tenant_CreateTenantAsync(string name)
    {
        return ((IClient)this).Tenant_CreateTenantAsync(name, CancellationToken.None);
    }

    Task<TenantCreateModel> IClient.Tenant_CreateTenantAsync(string name, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    #endregion

    #region User

    async Task<UserInfoModel> IClient.User_UserInfoAsync()
    {
        return await ((IClient)this).User_UserInfoAsync(CancellationToken.None);
    }

    /// <summary>
    /// Assembles the user's view of tenants and organizations. The current organization comes from
    /// Organization_GetCurrentOrgInfoAsync, and the tenant detail is loaded by that organization's
    /// TenantId, with null sent as 0. The other organizations the user can switch to are collected
    /// from the tenant's suborganizations and top organization. IsSuperuser is set to true.
    /// </summary>
    async Task<UserInfoModel> IClient.User_UserInfoAsync(CancellationToken ct)
    {
        // Get org id
        var currentorg = await ((IClient)this).Organization_GetCurrentOrgInfoAsync(ct);

        // Get list of organizations
        var tenant_detail = await ((IClient)this).Tenant_GetDetailAsync(currentorg.TenantId.GetValueOrDefault(), ct);
        var otherorgs = new List<OrganizationSelectModel>();

        // When no detail was found for the tenant id, a second lookup uses the current
        // organization id from getOrgId as the tenant id.
        if (tenant_detail == null)
        {
            tenant_detail = await ((IClient)this).Tenant_GetDetailAsync(getOrgId(), ct);
        }

        // Both Id and TopLevelOrgId are set to the organization's TenantId, with null becoming 0.
        // The tenant name is read through tenant_detail?.TopOrg, so a null detail leaves Name
        // null.
        var user = new UserInfoModel
        {
            CurrentTenant = new TenantSelectModel
            {
                Name = tenant_detail?.TopOrg.Name,
                Id = currentorg.TenantId.GetValueOrDefault(),
                TopLevelOrgId = currentorg.TenantId.GetValueOrDefault(),
                CurrentOrganization = new OrganizationSelectModel
                {
                    Name = currentorg.Name,
                    Id = currentorg.Id
                }
            }
        };

        // Fill other org list
        if (tenant_detail != null)
        {
            foreach (var org in tenant_detail.SubOrgs)
            {
                // A suborganization is skipped only when its Id equals CurrentTenant.Id, the
                // tenant id set above. For example, with tenant 3 and suborganizations 7 and 9,
                // both 7 and 9 are added.
                if (org.Id != user.CurrentTenant.Id)
                {
                    otherorgs.Add(new OrganizationSelectModel()
                    {
                        Name = org.Name,
                        Id = org.Id
                    });
                }
            }

            // The top organization is added unless it is the current organization. With current
            // organization 3 and TopOrg 3, nothing is added here, so the list from the example
            // above stays [7, 9].
            if (user.CurrentTenant.CurrentOrganization.Id != tenant_detail.TopOrg.Id)
                otherorgs.Add(new OrganizationSelectModel()
                {
                    Name = tenant_detail.TopOrg.Name,
                    Id = tenant_detail.TopOrg.Id
                });
        }

        user.CurrentTenant.Organizations = otherorgs;
        // No role lookup takes place: every user built here is reported as a superuser.
        user.IsSuperuser = true;

        return user;
    }

    Task<int> IClient.User_CreateUserAsync(string firstname, string lastname, string email)
    {
        return ((IClient)this).User_CreateUserAsync(firstname, lastname, email, CancellationToken.None);
    }

    /// <summary>
    /// The new user gets a fresh GUID string as SubId, e.g. 36 characters with hyphens, plus the
    /// first and last names. A null result from CreateUser is returned as 0.
    /// </summary>
    async Task<int> IClient.User_CreateUserAsync(string firstname, string lastname, string email, CancellationToken ct)
    {
        var subId = Guid.NewGuid().ToString();

        int? res = null;

        if (subId != null)
        {
            var model = new Domain.Models.User.CreateUserModel()
            {
                SubId = subId,
                FirstName = firstname,
                LastName = lastname
            };

            res = await userService.CreateUser(model);
        }

        return res.GetValueOrDefault();
    }

    Task<FileResponse> IClient.User_JoinOrgAsync(int orgId, int userId, RoleType role)
    {
        return ((IClient)this).User_JoinOrgAsync(orgId, userId, role, CancellationToken.None);
    }

    /// <summary>
    /// The client role is mapped to the domain RoleType before the user joins the organization. The
    /// reply is status 200 with no stream.
    /// </summary>
    async Task<FileResponse> IClient.User_JoinOrgAsync(int orgId, int userId, RoleType role, CancellationToken ct)
    {
        var domainRole = mapper.Map<Domain.Entities.Permissions.RoleType>(role);

        await userService.JoinOrg(orgId, userId, domainRole);

        return new FileResponse(200, null, null, null, null);
    }

    Task<FileResponse> IClient.User_UpdateUserProfileAsync(UpdateUserInfoModel model)
    {
        throw new NotImplementedException();
    }

    Task<FileResponse> IClient.User_UpdateUserProfileAsync(UpdateUserInfoModel model, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<FileResponse> IClient.User_DeleteUserContextAsync(int id)
    {
        return ((IClient)this).User_DeleteUserContextAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Deletes the user context with the given id and answers status 200 once the service finishes.
    /// </summary>
    async Task<FileResponse> IClient.User_DeleteUserContextAsync(int id, CancellationToken ct)
    {
        await userService.DeleteUserContext(id, ct);

        return new FileResponse(200, null, null, null, null);
    }

    Task<UserContextInfoModel> IClient.User_GetUserContextIdAsync(int userid, int orgid)
    {
        return ((IClient)this).User_GetUserContextIdAsync(userid, orgid, CancellationToken.None);
    }

    /// <summary>
    /// Looks the context up by user id and organization id, then maps it to UserContextInfoModel.
    /// </summary>
    async Task<UserContextInfoModel> IClient.User_GetUserContextIdAsync(int userid, int orgid, CancellationToken cancellationToken)
    {
        var domainModel = await userService.GetUserContextId(userid, orgid);
        return mapper.Map<UserContextInfoModel>(domainModel);
    }

    Task<RoleType?> IClient.User_GetUserRoleContextAsync(int? orgid)
    {
        throw new NotImplementedException();
    }

    Task<RoleType?> IClient.User_GetUserRoleContextAsync(int? orgid, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<RoleType?> IClient.User_GetUserRoleOrgAsync(int? orgid)
    {
        throw new NotImplementedException();
    }

    Task<RoleType?> IClient.User_GetUserRoleOrgAsync(int? orgid, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }
    #endregion

    #region ValidationCheck

    async Task<ValidationCheckModel> IClient.ValidationCheck_CreateAsync(ValidationCheckModel model)
    {
        return await ((IClient)this).ValidationCheck_CreateAsync(model, CancellationToken.None);
    }

    /// <summary>
    /// The tenant of the current organization is resolved with GetCurrentOrgsTenantId, and the
    /// check is stored under it. The caller gets back its own model, not what the service stored.
    /// </summary>
    async Task<ValidationCheckModel> IClient.ValidationCheck_CreateAsync(ValidationCheckModel model, CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        var tenantId = await organizationService.GetCurrentOrgsTenantId(orgId);

        var domainModel = mapper.Map<Domain.Models.ValidationCheck.ValidationCheckModel>(model);
        await validationCheckService.Create(domainModel, tenantId, cancellationToken);

        return model;
    }

    Task<bool> IClient.ValidationCheck_DeviceIsValidatedAsync(string deviceSerialNum)
    {
        return ((IClient)this).ValidationCheck_DeviceIsValidatedAsync(deviceSerialNum, CancellationToken.None);
    }

    /// <summary>
    /// A device counts as validated only if it exists, has a latest check, and that check is less
    /// than 24 hours old. A serial with no device, or a device with no check, gives false.
    /// </summary>
    async Task<bool> IClient.ValidationCheck_DeviceIsValidatedAsync(string deviceSerialNum, CancellationToken cancellationToken)
    {
        var device = await renneRixService.Get(deviceSerialNum, cancellationToken);

        if (device != null)
        {
            var lastCheck = await validationCheckService.GetLatestCheck(device.Id, true);

            if (lastCheck != null)
            {
                // The age is measured against local DateTime.Now. A CheckDate later than now gives
                // a negative span, which is below 24 hours and so counts as validated.
                TimeSpan timeDifference = System.DateTime.Now - lastCheck.CheckDate;

                // Strictly less than 24: a check at 08:00 yesterday is valid at 07:59 today (23.98
                // hours) but not at 08:00 today (exactly 24).
                if (timeDifference.TotalHours < 24)
                {
                    return true;
                }
            }
        }

        return false;
    }

    async Task<IList<ValidationCheckModel>> IClient.ValidationCheck_ListAsync(int deviceId)
    {
        return await ((IClient)this).ValidationCheck_ListAsync(deviceId, CancellationToken.None);
    }

    async Task<IList<ValidationCheckModel>> IClient.ValidationCheck_ListAsync(int deviceId, CancellationToken cancellationToken)
    {
        // Each check is mapped one by one in Select. ToList runs the mapping immediately, so the
        // caller gets a materialized list.
        return (await validationCheckService.List(deviceId)).Select(c =>
        {
            return mapper.Map<ValidationCheckModel>(c);
        }).ToList();
    }

    async Task<IList<ValidationCheckModel>> IClient.ValidationCheck_ListByTenantAsync()
    {
        return await ((IClient)this).ValidationCheck_ListByTenantAsync(CancellationToken.None);
    }

    async Task<IList<ValidationCheckModel>> IClient.ValidationCheck_ListByTenantAsync(CancellationToken cancellationToken)
    {
        var orgId = getOrgId();
        var tenantId = await organizationService.GetCurrentOrgsTenantId(orgId);

        // Lists checks for the tenant that owns the current organization, mapped item by item into
        // a List.
        return (await validationCheckService.ListByTenant(tenantId)).Select(c =>
        {
            return mapper.Map<ValidationCheckModel>(c);
        }).ToList();
    }

    #endregion

    #region

    /// <summary>
    /// The token-less overload calls UpdateByModel itself with CancellationToken.None instead of
    /// forwarding. Both overloads answer status 200 after the update.
    /// </summary>
    async Task<FileResponse> IClient.Organization_UpdateAsync(ManageOrganization org)
    {
        var orgDomain = mapper.Map<Domain.Models.Organization.ManageOrganization>(org);
        await organizationService.UpdateByModel(orgDomain, CancellationToken.None);
        return new FileResponse(200, null, null, null, null);
    }

    async Task<FileResponse> IClient.Organization_UpdateAsync(ManageOrganization org, CancellationToken ct)
    {
        var orgDomain = mapper.Map<Domain.Models.Organization.ManageOrganization>(org);
        await organizationService.UpdateByModel(orgDomain, ct);
        return new FileResponse(200, null, null, null, null);
    }

    #endregion

    #region Import

    Task<FileResponse> IClient.Import_ImportPersonFileAsync()
    {
        throw new NotImplementedException();
    }

    Task<FileResponse> IClient.Import_ImportPersonFileAsync(CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<ImportResultModel> IClient.Import_ImportDBFileAsync(FileParameter file, string name)
    {
        return ((IClient)this).Import_ImportDBFileAsync(file, name, CancellationToken.None);
    }

    /// <summary>
    /// Runs the real import of the uploaded file for the current organization. Unlike the other
    /// import operations, every outcome except Success is thrown as a plain Exception with a
    /// readable message, instead of being returned as a result code.
    /// </summary>
    async Task<ImportResultModel> IClient.Import_ImportDBFileAsync(FileParameter fileParameter, string name,
        CancellationToken ct)
    {
        // ToImportFile copies the upload into memory before ImportFile sees it. The organization
        // id is read once for this call.
        var result = await importService.ImportFile(getOrgId(), await ToImportFile(fileParameter, name), ct);

        //Use the result to determine which exception to throw
        var importResult = result.Result;
        // The mapped result is built before the outcome is inspected, but it is returned only in
        // the Success case.
        var mapResult = mapper.Map<ImportResultModel>(result);

        // Each known failure code has its own message. Any value not listed, including codes added
        // to ImportService.ImportResult later, ends in "Invalid file".
        switch (importResult)
        {
            case ImportService.ImportResult.Success:
                return mapResult;
            case ImportService.ImportResult.DuplicatePerson:
                throw new Exception("One or more people in the file already exist in the database");
            case ImportService.ImportResult.ProtocolNotFound:
                throw new Exception("Found fit test with unknown protocol in the file");
            case ImportService.ImportResult.DeviceNotFound:
                throw new Exception("Found fit test with unknown device in the file");
            case ImportService.ImportResult.RespiratorNotFound:
                throw new Exception("Found fit test with unknown respirator model in the file");
            case ImportService.ImportResult.PersonNotFound:
                throw new Exception("Found fit test with unknown person in the file");
            case ImportService.ImportResult.DatabaseError:
                throw new Exception("A database error occured.");
            case ImportService.ImportResult.EmptyData:
                throw new Exception("No data was found in the file.");
            default:
                throw new Exception("Invalid file");
        }
    }

    Task<string> IClient.FitTest_SendFitTestAsync(IEnumerable<string> recieverEmails, int fitID,
        bool showOperatorSignature, bool showEmployeeSignature)
    {
        throw new NotImplementedException();
    }

    Task<string> IClient.FitTest_SendFitTestAsync(IEnumerable<string> recieverEmails, int fitID,
        bool showOperatorSignature, bool showEmployeeSignature, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<string> IClient.FitTest_SendCombinedPdfsAsync(IEnumerable<string> recieverEmails,
        IEnumerable<CombinedPdfModel> models)
    {
        throw new NotImplementedException();
    }

    Task<string> IClient.FitTest_SendCombinedPdfsAsync(IEnumerable<string> recieverEmails, IEnumerable<CombinedPdfModel> models,
        CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<ImportResultModel> IClient.Import_RunImportMfdbAsync(string mfdb)
    {
        return ((IClient)this).Import_RunImportMfdbAsync(mfdb, CancellationToken.None);
    }

    async Task<ImportResultModel> IClient.Import_RunImportMfdbAsync(string mfdb, CancellationToken ct)
    {
        //Immediately import the MFDB into the database, to avoid a user seeing partial results
        var orgId = getOrgId();

        // The import result is turned into the client shape by GetImportRequestResult, so failures
        // come back as result codes rather than exceptions.
        var result = await importService.Import(orgId, mfdb, ct);

        return GetImportRequestResult(result.Result, mapper.Map<ImportResultModel>(result));
    }

    /// <summary>
    /// These attributes only attach response metadata. Nothing in this class reads them, and the
    /// method itself returns an ImportResultModel rather than an HTTP status.
    /// </summary>
    [Microsoft.AspNetCore.Mvc.ProducesResponseType(typeof(ImportResultModel), 200)]
    [Microsoft.AspNetCore.Mvc.ProducesResponseType(typeof(string), 400)]
    [Microsoft.AspNetCore.Mvc.ProducesResponseType(typeof(string), 409)]
    Task<ImportResultModel> IClient.Import_TryImportMfdbAsync(string mfdb)
    {
        return ((IClient)this).Import_TryImportMfdbAsync(mfdb, CancellationToken.None);
    }

    /// <summary>
    /// Asks ValidateImport about the given mfdb for the current organization and returns the result
    /// in the same shape as a real import.
    /// </summary>
    async Task<ImportResultModel> IClient.Import_TryImportMfdbAsync(string mfdb, CancellationToken ct)
    {
        var orgId = getOrgId();
        var result = await importService.ValidateImport(orgId, mfdb, ct);

        return GetImportRequestResult(result.Result, mapper.Map<ImportResultModel>(result));
    }

    Task<ImportResultModel> IClient.Import_TryImportDBFileAsync(FileParameter file, string name)
    {
        return ((IClient)this).Import_TryImportDBFileAsync(file, name, CancellationToken.None);
    }

    /// <summary>
    /// Validates an uploaded file for the current organization without applying it, through
    /// ValidateFile. The result is shaped the same way as Import_TryImportMfdbAsync.
    /// </summary>
    async Task<ImportResultModel> IClient.Import_TryImportDBFileAsync(FileParameter file, string name, CancellationToken ct)
    {
        // The file is buffered through ToImportFile before ValidateFile runs, as in the real file
        // import.
        var result = await importService.ValidateFile(getOrgId(), await ToImportFile(file, name), ct);

        return GetImportRequestResult(result.Result, mapper.Map<ImportResultModel>(result));
    }

    /// <summary>
    /// The uploaded file as the importers read it, its type taken from the file name's extension.
    /// </summary>
    private static async Task<ImportFile> ToImportFile(FileParameter fileParameter, string name)
    {
        var mStream = new MemoryStream();

        //This data is a stream, which is problematic because the object will be disposed before it's read on the other end
        await fileParameter.Data.CopyToAsync(mStream);

        // Name comes from the name argument, while FileType comes from the uploaded FileName, so
        // the two can differ. Path.GetExtension keeps the dot: "people.mfdb" gives ".mfdb", a name
        // without an extension gives an empty string, and a null FileName gives null.
        return new ImportFile
        {
            Name = name,
            Content = mStream,
            ContentType = fileParameter.ContentType,
            FileType = Path.GetExtension(fileParameter.FileName)
        };
    }

    Task<FileResponse> IClient.Import_ExportDataAsMfdbAsync(ExportDataModel model)
    {
        return ((IClient)this).Import_ExportDataAsMfdbAsync(model, CancellationToken.None);
    }

    /// <summary>
    /// Maps the export request and passes its database name, selected people, protocols,
    /// respirators and cleanCopy flag to GenerateMfdb for the current organization. A null stream
    /// becomes an Exception; otherwise the stream is rewound and returned with status 200.
    /// </summary>
    async Task<FileResponse> IClient.Import_ExportDataAsMfdbAsync(ExportDataModel model,
        CancellationToken cancellationToken)
    {
        var orgId = getOrgId();

        var domainModel = mapper.Map<Domain.Models.Imports.ExportDataModel>(model);

        var stream = await importService.GenerateMfdb(orgId, domainModel.DatabaseName, domainModel.SelectedPeopleIds,
            domainModel.Protocols, domainModel.Respirators, domainModel.cleanCopy);
        if (stream == null)
        {
            throw new Exception("Failed to generate MFDB");
        }

        stream.Position = 0;
        return new FileResponse(200, null, stream, null, null);
    }

    /// <summary>
    /// Converts a service outcome to the client result. Success returns the fully mapped
    /// native_result. Every other outcome returns a new model with only Result set, so any counts
    /// or details in the service result are dropped. Some names change on the way: DuplicatePerson
    /// becomes PeopleAlreadyExist, DatabaseError becomes SqlError and EmptyData becomes NoData. Any
    /// unlisted value also becomes SqlError.
    /// </summary>
    private ImportResultModel GetImportRequestResult(ImportService.ImportResult result, ImportResultModel native_result)
    {
        return result switch
        {
            ImportService.ImportResult.Success => native_result,
            ImportService.ImportResult.DuplicatePerson => new ImportResultModel { Result = ImportResult.PeopleAlreadyExist},
            ImportService.ImportResult.ProtocolNotFound => new ImportResultModel { Result = ImportResult.ProtocolNotFound},
            ImportService.ImportResult.DeviceNotFound => new ImportResultModel { Result = ImportResult.DeviceNotFound},
            ImportService.ImportResult.RespiratorNotFound => new ImportResultModel { Result = ImportResult.RespiratorNotFound},
            ImportService.ImportResult.PersonNotFound => new ImportResultModel { Result = ImportResult.PersonNotFound},
            ImportService.ImportResult.DatabaseError => new ImportResultModel { Result = ImportResult.SqlError},
            ImportService.ImportResult.EmptyData => new ImportResultModel { Result = ImportResult.NoData},
            _ => new ImportResultModel { Result = ImportResult.SqlError },
        };
    }
    #endregion

    #region User

    Task<bool> IClient.User_ResetPasswordAsync()
    {
        throw new NotImplementedException();
    }

    Task<bool> IClient.User_ResetPasswordAsync(CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    async Task<IList<UserInfoModel>> IClient.User_GetAllUsersAsync()
    {
        return await ((IClient)this).User_GetAllUsersAsync(CancellationToken.None);
    }

    /// <summary>
    /// Lists every user from the user service and maps each one to UserInfoModel. No organization
    /// filter is applied here.
    /// </summary>
    async Task<IList<UserInfoModel>> IClient.User_GetAllUsersAsync(CancellationToken ct)
    {
        var result = await userService.GetAllUsers(ct);

        return mapper.Map<List<UserInfoModel>>(result);
    }

    Task<UserInfoModel> IClient.User_GetUserAsync(int opId)
    {
        return ((IClient)this).User_GetUserAsync(opId, CancellationToken.None);
    }

    /// <summary>
    /// Loads one user by opId and maps it to UserInfoModel. FitTest_GetReportWithOrgInfoAsync uses
    /// the same GetUser call to fill the operator's name.
    /// </summary>
    async Task<UserInfoModel> IClient.User_GetUserAsync(int opId, CancellationToken ct)
    {
        var model = await userService.GetUser(opId, ct);
        return mapper.Map<UserInfoModel>(model);
    }
    #endregion

    #region

    Task<string> IClient.File_CreateEncryptedLinkAsync(int id, string firstName, string lastName, bool EmployeeSignature, bool OperatorSignature)
    {
        throw new NotImplementedException();
    }

    Task<string> IClient.File_CreateEncryptedLinkAsync(
        int id,
        string firstName,
        string lastName,
        bool showEmployeeSignature,
        bool showOperatorSignature,
        CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    #endregion
    #region

    Task<FileResponse> IClient.Reminders_UpdateReminderSettingsAsync(ReminderSettingsModel model)
    {
        throw new NotImplementedException();
    }

    Task<FileResponse> IClient.Reminders_UpdateReminderSettingsAsync(ReminderSettingsModel model, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<ReminderSettingsModel> IClient.Reminders_GetReminderSettingsAsync()
    {
        throw new NotImplementedException();
    }

    Task<ReminderSettingsModel> IClient.Reminders_GetReminderSettingsAsync(CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<IList<GetCommunicationMethodModel>> IClient.Reminders_GetCommunicationMethodsAsync(int? personId)
    {
        throw new NotImplementedException();
    }

    Task<IList<GetCommunicationMethodModel>> IClient.Reminders_GetCommunicationMethodsAsync(int? personId, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<FileResponse> IClient.Reminders_AddCommunicationMethodAsync(int? personId, CreateCommunicationMethodModel model)
    {
        throw new NotImplementedException();
    }

    Task<FileResponse> IClient.Reminders_AddCommunicationMethodAsync(int? personId, CreateCommunicationMethodModel model, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<FileResponse> IClient.Reminders_RemoveCommunicationMethodAsync(int commId)
    {
        throw new NotImplementedException();
    }

    Task<FileResponse> IClient.Reminders_RemoveCommunicationMethodAsync(int commId, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    Task<FileResponse> IClient.Reminders_UpdateCommunicationMethodAsync(UpdateCommunicationMethodModel model)
    {
        throw new NotImplementedException();
    }

    Task<FileResponse> IClient.Reminders_UpdateCommunicationMethodAsync(UpdateCommunicationMethodModel model, CancellationToken cancellationToken)
    {
        throw new NotImplementedException();
    }

    #endregion
}
