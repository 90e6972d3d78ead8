/*
 * Builds one AutoMapper configuration that maps 54 pairs of same-named model types in both
 * directions, each unqualified type against its counterpart under Domain.Models. Initialize runs
 * the private InitImpl, which constructs a new MapperConfiguration and stores it in the static
 * config field, then returns that field. Because the field is static, every instance shares it,
 * and each call to Initialize replaces it with a freshly built configuration. Code that reads
 * config directly sees null until the first call.
 */
using AutoMapper;
using Api.Client;

namespace BlazorForNative.Client
{
    /// <summary>
    /// Holds no instance state; an instance exists only so Initialize can be called, and its result
    /// lands in the shared static field.
    /// </summary>
    public class MapperInitialization
    {
        /// <summary>
        /// Starts as null and is written only by InitImpl here; because it is public and static,
        /// other code can read it without calling Initialize, but then relies on that call having
        /// happened earlier.
        /// </summary>
        public static MapperConfiguration config;

        /// <summary>
        /// Builds the configuration from scratch on every call, since nothing checks whether config
        /// is already set; repeated calls yield a new object, while earlier references keep the old
        /// one.
        /// </summary>
        private void InitImpl()
        {
            // The lambda runs inside the MapperConfiguration constructor, so all maps are
            // registered and the configuration is finished before the assignment stores it.
            config = new MapperConfiguration(cfg =>
            {
                // Each CreateMap followed by ReverseMap registers two maps, source to destination
                // and back, that match members by name under AutoMapper's conventions; for
                // example, a property on the client ManageDeviceModel fills the same-named
                // property on the Domain version, and ReverseMap lets a Domain instance be mapped
                // back the other way.
                cfg.CreateMap<ManageDeviceModel, Domain.Models.Device.ManageDeviceModel>()
                .ReverseMap();
                
                cfg.CreateMap<ManageFieldModel, Domain.Models.CustomField.ManageFieldModel>()
                .ReverseMap();
                
                cfg.CreateMap<ManageFieldOptionModel, Domain.Models.CustomField.ManageFieldOptionModel>()
                .ReverseMap();
                
                cfg.CreateMap<ManageFieldAnswerModel, Domain.Models.CustomField.ManageFieldAnswerModel>()
                .ReverseMap();
                
                // Where one listed type has a member whose type is another listed type, AutoMapper
                // uses that pair's map for the member; it resolves this once all maps are
                // registered, so the position of a CreateMap call in this list does not matter.
                cfg.CreateMap<FitTestReportModel, Domain.Models.FitTest.FitTestReportModel>()
                .ReverseMap();
                
                cfg.CreateMap<FitTestReportExercise, Domain.Models.FitTest.FitTestReportExercise>()
                .ReverseMap();
                
                cfg.CreateMap<FitTestModel, Domain.Models.FitTest.FitTestModel>()
                .ReverseMap();
                
                cfg.CreateMap<FitTestExerciseModel, Domain.Models.FitTest.FitTestExerciseModel>()
                .ReverseMap();
                
                cfg.CreateMap<CreateFitTest, Domain.Models.FitTest.CreateFitTest>()
                .ReverseMap();
                
                cfg.CreateMap<FitTestNotesUpdateModel, Domain.Models.FitTest.FitTestNotesUpdateModel>()
                .ReverseMap();
                
                cfg.CreateMap<CombinedPdfModel, Domain.Models.FitTest.CombinedPdfModel>()
                .ReverseMap();
                
                cfg.CreateMap<ManagePersonModel, Domain.Models.Person.ManagePersonModel>()
                .ReverseMap();
                
                cfg.CreateMap<ImportResultModel, Domain.Models.Imports.ImportResultModel>()
                .ReverseMap();
                
                cfg.CreateMap<PersonSummaryModel, Domain.Models.Person.PersonSummaryModel>()
                .ReverseMap();
                
                cfg.CreateMap<SelectRespiratorModel, Domain.Models.Respirator.SelectRespiratorModel>()
                .ReverseMap();
                
                cfg.CreateMap<RespiratorManufacturerModel, Domain.Models.Respirator.RespiratorManufacturerModel>()
                .ReverseMap();

                cfg.CreateMap<ProtocolModel, Domain.Models.Protocol.ProtocolModel>()
                    .ReverseMap();

                cfg.CreateMap<ProtocolExerciseModel, Domain.Models.Protocol.ProtocolExerciseModel>()
                .ReverseMap();
                
                cfg.CreateMap<ValidationCheckModel, Domain.Models.ValidationCheck.ValidationCheckModel>()
                .ReverseMap();
                
                cfg.CreateMap<ExportDataModel, Domain.Models.Imports.ExportDataModel>()
                .ReverseMap();
                
                cfg.CreateMap<SelectProtocolModel, Domain.Models.Protocol.SelectProtocolModel>()
                .ReverseMap();
                
                cfg.CreateMap<OrganizationIntegrationsModel, Domain.Models.Integrations.OrganizationIntegrationsModel>()
                .ReverseMap();
                
                cfg.CreateMap<IntegrationStatusModel, Domain.Models.Integrations.IntegrationStatusModel>()
                .ReverseMap();
                
                cfg.CreateMap<AddIntegrationModel, Domain.Models.Integrations.AddIntegrationModel>()
                .ReverseMap();
                
                cfg.CreateMap<SynchronizationResultModel, Domain.Models.Integrations.SynchronizationResultModel>()
                .ReverseMap();
                
                cfg.CreateMap<InviteLinkCreateModel, Domain.Models.InviteLink.InviteLinkCreateModel>()
                .ReverseMap();
                
                cfg.CreateMap<InviteLinkDetailModel, Domain.Models.InviteLink.InviteLinkDetailModel>()
                .ReverseMap();
                
                cfg.CreateMap<OrganizationCreateModel, Domain.Models.Organization.OrganizationCreateModel>()
                .ReverseMap();
                
                cfg.CreateMap<CreateSuborgModel, Domain.Models.Organization.CreateSuborgModel>()
                .ReverseMap();
                
                cfg.CreateMap<OrgInfoModel, Domain.Models.Organization.OrgInfoModel>()
                .ReverseMap();
                
                cfg.CreateMap<ManageOrganization, Domain.Models.Organization.ManageOrganization>()
                .ReverseMap();
                
                cfg.CreateMap<SelectRegionModel, Domain.Models.Region.SelectRegionModel>()
                .ReverseMap();
                
                cfg.CreateMap<SuborgSummaryModel, Domain.Models.Organization.SuborgSummaryModel>()
                .ReverseMap();
                
                cfg.CreateMap<UploadedFileModel, Domain.Models.UploadedFile.UploadedFileModel>()
                .ReverseMap();
                
                cfg.CreateMap<FitTestCardModel, Domain.Models.FitTest.FitTestCardModel>()
                .ReverseMap();

                // A type pair missing from this list cannot be mapped through this configuration;
                // supporting a new model pair means adding another CreateMap call inside this
                // lambda, before the constructor finishes.
                cfg.CreateMap<ReminderSettingsModel, Domain.Models.Reminders.ReminderSettingsModel>()
                .ReverseMap();

                cfg.CreateMap<GetCommunicationMethodModel, Domain.Models.Reminders.GetCommunicationMethodModel>()
                .ReverseMap();

                cfg.CreateMap<CreateCommunicationMethodModel, Domain.Models.Reminders.CreateCommunicationMethodModel>()
                .ReverseMap();

                cfg.CreateMap<UpdateCommunicationMethodModel, Domain.Models.Reminders.UpdateCommunicationMethodModel>()
                .ReverseMap();
                
                cfg.CreateMap<RespiratorModel, Domain.Models.Respirator.RespiratorModel>()
                .ReverseMap();
                
                cfg.CreateMap<ImportRespiratorsModel, Domain.Models.Respirator.ImportRespiratorsModel>()
                .ReverseMap();
                
                cfg.CreateMap<TeamMemberModel, Domain.Models.Organization.TeamMemberModel>()
                .ReverseMap();
                
                cfg.CreateMap<PendingTeamMemberModel, Domain.Models.Organization.PendingTeamMemberModel>()
                .ReverseMap();
                
                cfg.CreateMap<TenantSummaryModel, Domain.Models.Tenant.TenantSummaryModel>()
                .ReverseMap();
                
                cfg.CreateMap<TenantDetailModel, Domain.Models.Tenant.TenantDetailModel>()
                .ReverseMap();
                
                cfg.CreateMap<TenantDetailOrgModel, Domain.Models.Tenant.TenantDetailOrgModel>()
                .ReverseMap();
                
                cfg.CreateMap<TenantDetailUserModel, Domain.Models.Tenant.TenantDetailUserModel>()
                .ReverseMap();
                
                cfg.CreateMap<TenantCreateModel, Domain.Models.Tenant.TenantCreateModel>()
                .ReverseMap();
                
                cfg.CreateMap<UserInfoModel, Domain.Models.User.UserInfoModel>()
                .ReverseMap();
                
                cfg.CreateMap<TenantSelectModel, Domain.Models.Tenant.TenantSelectModel>()
                .ReverseMap();
                
                cfg.CreateMap<OrganizationSelectModel, Domain.Models.Organization.OrganizationSelectModel>()
                .ReverseMap();
                
                cfg.CreateMap<UserPermissionModel, Domain.Models.Permission.UserPermissionModel>()
                .ReverseMap();
                
                cfg.CreateMap<UpdateUserInfoModel, Domain.Models.User.UpdateUserInfoModel>()
                .ReverseMap();

                // Last pair registered; after the lambda returns, the constructor completes the
                // configuration and InitImpl assigns it to config.
                cfg.CreateMap<UserContextInfoModel, Domain.Models.User.UserContextInfoModel>()
                .ReverseMap();
            });
        }

        /// <summary>
        /// Returns the same object that config now holds, so callers can use either the return
        /// value or the static field.
        /// </summary>
        public MapperConfiguration Initialize()
        {
            // Must run before the return; otherwise config would still hold null on the first
            // call, or an earlier configuration on later ones.
            InitImpl();
            return config;
        }
    }
}
