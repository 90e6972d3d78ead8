using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Api.Client
{
    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public interface IClient
    {
        System.Threading.Tasks.Task<string> QRCode_CreateQRAsync(int personId, System.Collections.Generic.IEnumerable<string> listofEmails);

        System.Threading.Tasks.Task<string> QRCode_CreateQRAsync(int personId, System.Collections.Generic.IEnumerable<string> listofEmails, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<ManageDeviceModel> RenneRix_GetByIdAsync(int id);

        System.Threading.Tasks.Task<ManageDeviceModel> RenneRix_GetByIdAsync(int id, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<ManageDeviceModel> RenneRix_GetBySerialAsync(string serial);

        System.Threading.Tasks.Task<ManageDeviceModel> RenneRix_GetBySerialAsync(string serial, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<System.Collections.Generic.IList<ManageDeviceModel>> RenneRix_ListAsync();

        System.Threading.Tasks.Task<System.Collections.Generic.IList<ManageDeviceModel>> RenneRix_ListAsync(System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<ManageDeviceModel> RenneRix_CreateAsync(ManageDeviceModel device);

        System.Threading.Tasks.Task<ManageDeviceModel> RenneRix_CreateAsync(ManageDeviceModel device, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<ManageDeviceModel> RenneRix_UpdateAsync(ManageDeviceModel device);

        System.Threading.Tasks.Task<ManageDeviceModel> RenneRix_UpdateAsync(ManageDeviceModel device, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> CustomField_CreateAsync(ManageFieldModel field);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> CustomField_CreateAsync(ManageFieldModel field, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<System.Collections.Generic.IList<ManageFieldModel>> CustomField_GetAsync();

        System.Threading.Tasks.Task<System.Collections.Generic.IList<ManageFieldModel>> CustomField_GetAsync(System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<ManageFieldModel> CustomField_GetCustomFieldAsync(int id);

        System.Threading.Tasks.Task<ManageFieldModel> CustomField_GetCustomFieldAsync(int id, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<FileResponse> CustomField_CreateOptionAsync(int? id, int? orgId, string shortName, string prompt, FieldType? fieldType, System.DateTimeOffset? createdDate, string minValue, string maxValue, float? increment, bool? userEditable, System.Collections.Generic.IEnumerable<ManageFieldOptionModel> options, int? manageFieldOptionId, int? order, string value);

        System.Threading.Tasks.Task<FileResponse> CustomField_CreateOptionAsync(int? id, int? orgId, string shortName, string prompt, FieldType? fieldType, System.DateTimeOffset? createdDate, string minValue, string maxValue, float? increment, bool? userEditable, System.Collections.Generic.IEnumerable<ManageFieldOptionModel> options, int? manageFieldOptionId, int? order, string value, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<FileResponse> CustomField_CreateAnswerAsync(ManageFieldAnswerModel model);

        System.Threading.Tasks.Task<FileResponse> CustomField_CreateAnswerAsync(ManageFieldAnswerModel model, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<ManageFieldAnswerModel> CustomField_GetAnswerAsync(int? personId, ManageFieldModel model);

        System.Threading.Tasks.Task<ManageFieldAnswerModel> CustomField_GetAnswerAsync(int? personId, ManageFieldModel model, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, ManageFieldAnswerModel>> CustomField_GetAttributeAnswerDictAsync(System.Collections.Generic.IEnumerable<ManageFieldModel> models, int? personId);

        System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, ManageFieldAnswerModel>> CustomField_GetAttributeAnswerDictAsync(System.Collections.Generic.IEnumerable<ManageFieldModel> models, int? personId, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> CustomField_UpdateFieldAsync(ManageFieldModel field);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> CustomField_UpdateFieldAsync(ManageFieldModel field, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<FileResponse> CustomField_UpdateOptionAsync(int? id, int? orgId, string shortName, string prompt, FieldType? fieldType, System.DateTimeOffset? createdDate, string minValue, string maxValue, float? increment, bool? userEditable, System.Collections.Generic.IEnumerable<ManageFieldOptionModel> options, int? manageFieldOptionId, int? order, string value);

        System.Threading.Tasks.Task<FileResponse> CustomField_UpdateOptionAsync(int? id, int? orgId, string shortName, string prompt, FieldType? fieldType, System.DateTimeOffset? createdDate, string minValue, string maxValue, float? increment, bool? userEditable, System.Collections.Generic.IEnumerable<ManageFieldOptionModel> options, int? manageFieldOptionId, int? order, string value, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> CustomField_DeleteFieldAsync(int fieldId);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> CustomField_DeleteFieldAsync(int fieldId, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> CustomField_DeleteOptionAsync(int fieldId, int optionId);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> CustomField_DeleteOptionAsync(int fieldId, int optionId, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ManageFieldAnswerModel>> CustomField_GetPersonAnswerAsync(int personId);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ManageFieldAnswerModel>> CustomField_GetPersonAnswerAsync(int personId, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task CustomField_CreatePersonAnswerAsync(System.Collections.Generic.IEnumerable<ManageFieldAnswerModel> model, int? personId);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task CustomField_CreatePersonAnswerAsync(System.Collections.Generic.IEnumerable<ManageFieldAnswerModel> model, int? personId, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<bool> CustomField_DeleteAnswerAsync(int? id);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> CustomField_DeleteAnswerAsync(int? id, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<FileResponse> CustomField_UpdateAnswerAsync(ManageFieldAnswerModel model);

        System.Threading.Tasks.Task<FileResponse> CustomField_UpdateAnswerAsync(ManageFieldAnswerModel model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> File_DownloadAsync(int id);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> File_DownloadAsync(int id, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> File_DeleteAsync(int id);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> File_DeleteAsync(int id, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> File_UploadFileAsync(FileParameter file, string name);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> File_UploadFileAsync(FileParameter file, string name, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> File_UploadSignatureFileAsync(FileParameter file, string name);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> File_UploadSignatureFileAsync(FileParameter file, string name, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> File_UploadLogoFileAsync(FileParameter file, string name);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> File_UploadLogoFileAsync(FileParameter file, string name, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> File_CreateEncryptedLinkAsync(int id, string firstName, string lastName, bool showEmployeeSignature, bool showOperatorSignature);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> File_CreateEncryptedLinkAsync(int id, string firstName, string lastName, bool showEmployeeSignature, bool showOperatorSignature, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FitTestReportModel> FitTest_GetAsync(int id);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FitTestReportModel> FitTest_GetAsync(int id, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FitTestReportModel> FitTest_GetReportWithOrgInfoAsync(int fittestid, bool showEmployeeSignature, bool showOperatorSignature);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FitTestReportModel> FitTest_GetReportWithOrgInfoAsync(int fittestid, bool showEmployeeSignature, bool showOperatorSignature, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<FitTestReportModel>> FitTest_ListAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<FitTestReportModel>> FitTest_ListAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<FitTestReportModel>> FitTest_ListForUserAsync(int id);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<FitTestReportModel>> FitTest_ListForUserAsync(int id, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<FitTestReportModel>> FitTest_ListFiveForUserAsync(int id);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<FitTestReportModel>> FitTest_ListFiveForUserAsync(int id, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FitTestModel> FitTest_CreateAsync(CreateFitTest model);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FitTestModel> FitTest_CreateAsync(CreateFitTest model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> FitTest_UpdateNotesAsync(FitTestNotesUpdateModel model);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> FitTest_UpdateNotesAsync(FitTestNotesUpdateModel model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FitTestModel> FitTest_UpdateAsync(FitTestModel test);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FitTestModel> FitTest_UpdateAsync(FitTestModel test, System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<string> FitTest_SendFitTestAsync(System.Collections.Generic.IEnumerable<string> recieverEmails, int fitID, bool showOperatorSignature, bool showEmployeeSignature);

        System.Threading.Tasks.Task<string> FitTest_SendFitTestAsync(System.Collections.Generic.IEnumerable<string> recieverEmails, int fitID, bool showOperatorSignature, bool showEmployeeSignature, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> FitTest_SendCombinedPdfsAsync(System.Collections.Generic.IEnumerable<string> recieverEmails, System.Collections.Generic.IEnumerable<CombinedPdfModel> models);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> FitTest_SendCombinedPdfsAsync(System.Collections.Generic.IEnumerable<string> recieverEmails, System.Collections.Generic.IEnumerable<CombinedPdfModel> models, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ImportResultModel> Import_RunImportMfdbAsync(string mfdb);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ImportResultModel> Import_RunImportMfdbAsync(string mfdb, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ImportResultModel> Import_TryImportMfdbAsync(string mfdb);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ImportResultModel> Import_TryImportMfdbAsync(string mfdb, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Import_ImportPersonFileAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Import_ImportPersonFileAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ImportResultModel> Import_ImportDBFileAsync(FileParameter file, string name);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ImportResultModel> Import_ImportDBFileAsync(FileParameter file, string name, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ImportResultModel> Import_TryImportDBFileAsync(FileParameter file, string name);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ImportResultModel> Import_TryImportDBFileAsync(FileParameter file, string name, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Import_ExportDataAsMfdbAsync(ExportDataModel model);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Import_ExportDataAsMfdbAsync(ExportDataModel model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<OrganizationIntegrationsModel> Integration_GetIntegrationsAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<OrganizationIntegrationsModel> Integration_GetIntegrationsAsync(System.Threading.CancellationToken cancellationToken);

        System.Threading.Tasks.Task<bool> Integration_VerifyCorityKeyAsync(string apiUrl, string apiKey);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Integration_VerifyCorityKeyAsync(string apiUrl, string apiKey, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Integration_AddCorityIntegrationAsync(AddIntegrationModel model);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Integration_AddCorityIntegrationAsync(AddIntegrationModel model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> Integration_RefreshCorityTokenAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> Integration_RefreshCorityTokenAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ExternalPerson>> Integration_GetCorityEmployeesAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ExternalPerson>> Integration_GetCorityEmployeesAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ExternalPerson> Integration_GetCorityEmployeeAsync(string id);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ExternalPerson> Integration_GetCorityEmployeeAsync(string id, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SynchronizationResultModel> Integration_SynchronizeCorityIntegrationAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SynchronizationResultModel> Integration_SynchronizeCorityIntegrationAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SynchronizationResultModel> Integration_UploadPreviousTestsToCorityAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SynchronizationResultModel> Integration_UploadPreviousTestsToCorityAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FitTestStructure> Integration_SyncFitTestAsync(int? fitTestId);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FitTestStructure> Integration_SyncFitTestAsync(int? fitTestId, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> InviteLink_CreateInviteAsync(InviteLinkCreateModel model);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> InviteLink_CreateInviteAsync(InviteLinkCreateModel model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> InviteLink_DeleteInvitationAsync(int inviteId);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> InviteLink_DeleteInvitationAsync(int inviteId, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<InviteLinkDetailModel> InviteLink_InviteLinkAsync(string fname, string lname, string guid);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<InviteLinkDetailModel> InviteLink_InviteLinkAsync(string fname, string lname, string guid, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Organization_CreateOrgAsync(OrganizationCreateModel model);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Organization_CreateOrgAsync(OrganizationCreateModel model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Organization_CreateSubOrgAsync(CreateSuborgModel model);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Organization_CreateSubOrgAsync(CreateSuborgModel model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<OrgInfoModel> Organization_GetCurrentOrgInfoAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<OrgInfoModel> Organization_GetCurrentOrgInfoAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Organization_UpdateIsFinishedAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Organization_UpdateIsFinishedAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Organization_isFinishedSetUpOrgAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Organization_isFinishedSetUpOrgAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Organization_UpdateAsync(ManageOrganization org);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Organization_UpdateAsync(ManageOrganization org, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Organization_isOrgExistAsync(int id);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Organization_isOrgExistAsync(int id, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Pdf_FitTestCardAsync(FitTestCardModel model);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Pdf_FitTestCardAsync(FitTestCardModel model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Pdf_FitTestReportAsync(FitTestReportModel fitTest);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Pdf_FitTestReportAsync(FitTestReportModel fitTest, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Pdf_MultipleFitTestReportsAsync(System.Collections.Generic.IEnumerable<FitTestReportModel> fitTests);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Pdf_MultipleFitTestReportsAsync(System.Collections.Generic.IEnumerable<FitTestReportModel> fitTests, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Pdf_MultipleFitTestCombinedPdfAsync(System.Collections.Generic.IEnumerable<CombinedPdfModel> models);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Pdf_MultipleFitTestCombinedPdfAsync(System.Collections.Generic.IEnumerable<CombinedPdfModel> models, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ManagePersonModel> Person_GetAsync(int personId);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ManagePersonModel> Person_GetAsync(int personId, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ManagePersonModel>> Person_ListAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ManagePersonModel>> Person_ListAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<PersonSummaryModel>> Person_GetSummaryAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<PersonSummaryModel>> Person_GetSummaryAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ManagePersonModel> Person_CreateAsync(ManagePersonModel p);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ManagePersonModel> Person_CreateAsync(ManagePersonModel p, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ManagePersonModel> Person_UpdateAsync(ManagePersonModel p);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ManagePersonModel> Person_UpdateAsync(ManagePersonModel p, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Person_DeleteAsync(int personId);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Person_DeleteAsync(int personId, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ProtocolModel> Protocol_GetAsync(int id);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ProtocolModel> Protocol_GetAsync(int id, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ProtocolExerciseModel> Protocol_GetExerciseAsync(int id);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ProtocolExerciseModel> Protocol_GetExerciseAsync(int id, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ProtocolModel>> Protocol_ListAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ProtocolModel>> Protocol_ListAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ProtocolModel>> Protocol_ListByOrgIdAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ProtocolModel>> Protocol_ListByOrgIdAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> Protocol_CreateAsync(ProtocolModel p);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> Protocol_CreateAsync(ProtocolModel p, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> Protocol_CreateExerciseAsync(ProtocolExerciseModel p);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> Protocol_CreateExerciseAsync(ProtocolExerciseModel p, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ProtocolModel> Protocol_CreateCopyAsync(ProtocolModel p);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ProtocolModel> Protocol_CreateCopyAsync(ProtocolModel p, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ProtocolModel> Protocol_UpdateAsync(ProtocolModel p);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ProtocolModel> Protocol_UpdateAsync(ProtocolModel p, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Protocol_UpdateExerciseAsync(ProtocolExerciseModel e);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Protocol_UpdateExerciseAsync(ProtocolExerciseModel e, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Protocol_SoftDeleteAsync(ProtocolModel p);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Protocol_SoftDeleteAsync(ProtocolModel p, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Protocol_SoftDeleteExerciseAsync(ProtocolExerciseModel e);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Protocol_SoftDeleteExerciseAsync(ProtocolExerciseModel e, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SelectRegionModel> Region_GetAsync(int id);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SelectRegionModel> Region_GetAsync(int id, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<SelectRegionModel>> Region_ListAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<SelectRegionModel>> Region_ListAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SelectRegionModel> Region_CreateAsync(SelectRegionModel model);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SelectRegionModel> Region_CreateAsync(SelectRegionModel model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SelectRegionModel> Region_UpdateAsync(SelectRegionModel model);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SelectRegionModel> Region_UpdateAsync(SelectRegionModel model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Reminders_UpdateReminderSettingsAsync(ReminderSettingsModel model);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Reminders_UpdateReminderSettingsAsync(ReminderSettingsModel model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ReminderSettingsModel> Reminders_GetReminderSettingsAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ReminderSettingsModel> Reminders_GetReminderSettingsAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<GetCommunicationMethodModel>> Reminders_GetCommunicationMethodsAsync(int? personId);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<GetCommunicationMethodModel>> Reminders_GetCommunicationMethodsAsync(int? personId, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Reminders_AddCommunicationMethodAsync(int? personId, CreateCommunicationMethodModel model);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Reminders_AddCommunicationMethodAsync(int? personId, CreateCommunicationMethodModel model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Reminders_RemoveCommunicationMethodAsync(int commId);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Reminders_RemoveCommunicationMethodAsync(int commId, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Reminders_UpdateCommunicationMethodAsync(UpdateCommunicationMethodModel model);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Reminders_UpdateCommunicationMethodAsync(UpdateCommunicationMethodModel model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<RespiratorModel> Respirator_GetAsync(int id);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<RespiratorModel> Respirator_GetAsync(int id, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<RespiratorModel>> Respirator_ListAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<RespiratorModel>> Respirator_ListAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ImportRespiratorsModel>> Respirator_ListImportRespiratorAsync(int? tenantId);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ImportRespiratorsModel>> Respirator_ListImportRespiratorAsync(int? tenantId, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> Respirator_CreateAsync(RespiratorModel r);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> Respirator_CreateAsync(RespiratorModel r, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<RespiratorModel> Respirator_UpdateAsync(RespiratorModel r);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<RespiratorModel> Respirator_UpdateAsync(RespiratorModel r, System.Threading.CancellationToken cancellationToken);


        System.Threading.Tasks.Task<int?> Respirator_UpdateWithHistoryAsync(RespiratorModel r);


        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int?> Respirator_UpdateWithHistoryAsync(RespiratorModel r, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<RespiratorManufacturerModel> Respirator_GetManufacturerAsync(int id);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<RespiratorManufacturerModel> Respirator_GetManufacturerAsync(int id, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<RespiratorManufacturerModel>> Respirator_ListManufacturersAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<RespiratorManufacturerModel>> Respirator_ListManufacturersAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> Respirator_CreateManufacturerAsync(RespiratorManufacturerModel r);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> Respirator_CreateManufacturerAsync(RespiratorManufacturerModel r, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<RespiratorManufacturerModel> Respirator_UpdateManufacturerAsync(RespiratorManufacturerModel r);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<RespiratorManufacturerModel> Respirator_UpdateManufacturerAsync(RespiratorManufacturerModel r, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Respirator_ImportRespiratorsListAsync(System.Collections.Generic.IEnumerable<ImportRespiratorsModel> respirators);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Respirator_ImportRespiratorsListAsync(System.Collections.Generic.IEnumerable<ImportRespiratorsModel> respirators, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Respirator_ArchiveRespiratorAsync(int id);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Respirator_ArchiveRespiratorAsync(int id, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> Respirator_UnArchiveRespiratorAsync(string model, int manufacturerId);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> Respirator_UnArchiveRespiratorAsync(string model, int manufacturerId, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Respirator_MakeCopyOfDefaultRespiratorsAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Respirator_MakeCopyOfDefaultRespiratorsAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<SelectRespiratorModel>> Respirator_ArchivedListAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<SelectRespiratorModel>> Respirator_ArchivedListAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<string>> Respirator_GetRespiratorSizesAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<string>> Respirator_GetRespiratorSizesAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Respirator_AddRespiratorSizeAsync(string size);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> Respirator_AddRespiratorSizeAsync(string size, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Respirator_DeleteRespiratorSizeAsync(string size);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Respirator_DeleteRespiratorSizeAsync(string size, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ManageOrganization> Settings_GetOrganizationSettingsAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ManageOrganization> Settings_GetOrganizationSettingsAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<TeamMemberModel>> Settings_GetTeamMembersAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<TeamMemberModel>> Settings_GetTeamMembersAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<PendingTeamMemberModel>> Settings_GetPendingTeamMembersAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<PendingTeamMemberModel>> Settings_GetPendingTeamMembersAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<PendingTeamMemberModel>> Settings_GetPendingSuperUsersAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<PendingTeamMemberModel>> Settings_GetPendingSuperUsersAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<TeamMemberModel>> Settings_GetSuperUsersAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<TeamMemberModel>> Settings_GetSuperUsersAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ManageOrganization> Settings_UpdateOrganizationSettingsAsync(ManageOrganization settingsModel);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ManageOrganization> Settings_UpdateOrganizationSettingsAsync(ManageOrganization settingsModel, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ManageOrganization> Settings_AddCustomFieldToOrganizationAsync(ManageFieldModel fieldModel);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ManageOrganization> Settings_AddCustomFieldToOrganizationAsync(ManageFieldModel fieldModel, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<TenantSummaryModel>> Tenant_ListAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<TenantSummaryModel>> Tenant_ListAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TenantDetailModel> Tenant_GetDetailAsync(int tenantId);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TenantDetailModel> Tenant_GetDetailAsync(int tenantId, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TenantCreateModel> Tenant_CreateTenantAsync(string name);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TenantCreateModel> Tenant_CreateTenantAsync(string name, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<UserInfoModel> User_UserInfoAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<UserInfoModel> User_UserInfoAsync(System.Threading.CancellationToken cancellationToken);


        System.Threading.Tasks.Task<int> User_CreateUserAsync(string firstname, string lastname, string email);


        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<int> User_CreateUserAsync(string firstname, string lastname, string email, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<UserInfoModel>> User_GetAllUsersAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<UserInfoModel>> User_GetAllUsersAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<UserInfoModel> User_GetUserAsync(int opId);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<UserInfoModel> User_GetUserAsync(int opId, System.Threading.CancellationToken cancellationToken);


        System.Threading.Tasks.Task<FileResponse> User_JoinOrgAsync(int orgId, int userId, RoleType role);


        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> User_JoinOrgAsync(int orgId, int userId, RoleType role, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> User_UpdateUserProfileAsync(UpdateUserInfoModel model);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> User_UpdateUserProfileAsync(UpdateUserInfoModel model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> User_DeleteUserContextAsync(int id);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> User_DeleteUserContextAsync(int id, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<UserContextInfoModel> User_GetUserContextIdAsync(int userid, int orgid);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<UserContextInfoModel> User_GetUserContextIdAsync(int userid, int orgid, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<RoleType?> User_GetUserRoleContextAsync(int? orgid);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<RoleType?> User_GetUserRoleContextAsync(int? orgid, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<RoleType?> User_GetUserRoleOrgAsync(int? orgid);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<RoleType?> User_GetUserRoleOrgAsync(int? orgid, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> User_ResetPasswordAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> User_ResetPasswordAsync(System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ValidationCheckModel> ValidationCheck_CreateAsync(ValidationCheckModel model);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ValidationCheckModel> ValidationCheck_CreateAsync(ValidationCheckModel model, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> ValidationCheck_DeviceIsValidatedAsync(string deviceSerialNum);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> ValidationCheck_DeviceIsValidatedAsync(string deviceSerialNum, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ValidationCheckModel>> ValidationCheck_ListAsync(int deviceId);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ValidationCheckModel>> ValidationCheck_ListAsync(int deviceId, System.Threading.CancellationToken cancellationToken);

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ValidationCheckModel>> ValidationCheck_ListByTenantAsync();

        /// <returns>Success</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IList<ValidationCheckModel>> ValidationCheck_ListByTenantAsync(System.Threading.CancellationToken cancellationToken);
        public static string OrgId { protected get; set; }

        public static int? orgIdAsInt
        {
            get {
                int id;
                bool success = int.TryParse(OrgId, out id);
                if (OrgId == null || !success) {
                    return null;
                }
                return id;
            }
        }
    }
}
