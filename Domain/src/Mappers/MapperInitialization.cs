/*
 * Builds the AutoMapper configuration that converts between entities and the models for devices,
 * validation checks, fit tests, users and integrations. Six maps use ReverseMap so both directions
 * work; the three user and integration maps are one-way. Destination members the entity has no
 * data for are marked Ignore, so the mapper leaves them at their defaults for later code to fill.
 */
using AutoMapper;
using Domain.Entities;
using Domain.Models.Device;
using Domain.Models.FitTest;
using Domain.Models.Integrations;
using Domain.Models.User;
using Domain.Models.ValidationCheck;

namespace Domain.Mappers
{
    public static class MapperInitialization
    {
        /// <summary>
        /// Each call builds and returns a new configuration object.
        /// </summary>
        public static MapperConfiguration Initialize()
        {
            return new MapperConfiguration(cfg =>
            {
                //Device
                cfg.CreateMap<RenneRix, ManageDeviceModel>().ReverseMap();

                //ValidationCheck
                cfg.CreateMap<ValidationCheck, ValidationCheckModel>().ReverseMap();

                //FitTest
                cfg.CreateMap<FitTest, FitTestReportModel>()
                    // Set by FitTestService after mapping; the entity holds none of these.
                    .ForMember(d => d.PersonSignatureFileId, o => o.Ignore())
                    .ForMember(d => d.CompanyName, o => o.Ignore())
                    .ForMember(d => d.Location, o => o.Ignore())
                    .ForMember(d => d.ShowOperatorSignature, o => o.Ignore())
                    .ForMember(d => d.ShowEmployeeSignature, o => o.Ignore())
                    .ForMember(d => d.CanBeSynced, o => o.Ignore())
                    .ReverseMap();
                // Only CompanyName and CanBeSynced are ignored here, fewer than for the report
                // model, so the remaining members are matched by name.
                cfg.CreateMap<FitTest, FitTestModel>()
                    .ForMember(d => d.CompanyName, o => o.Ignore())
                    .ForMember(d => d.CanBeSynced, o => o.Ignore())
                    .ReverseMap();
                // Exercise rows map by member name in both directions, once for each of the two
                // exercise model types.
                cfg.CreateMap<FitTestExercise, FitTestReportExercise>().ReverseMap();
                cfg.CreateMap<FitTestExercise, FitTestExerciseModel>().ReverseMap();

                //User
                cfg.CreateMap<Entities.User, UserInfoModel>()
                    .ForMember(d => d.SignatureId, o => o.MapFrom(s => s.SignatureImageId))
                    // Set by UserService and its callers after building the model.
                    .ForMember(d => d.IsSuperuser, o => o.Ignore())
                    .ForMember(d => d.Tenants, o => o.Ignore())
                    .ForMember(d => d.Permissions, o => o.Ignore())
                    .ForMember(d => d.CurrentTenant, o => o.Ignore());
                // MemberList.None turns off the unmapped-member check for this map, so User
                // members with no matching source member are not reported.
                cfg.CreateMap<CreateUserModel, Entities.User>(MemberList.None);

                //Integrations
                cfg.CreateMap<Entities.ApiIntegration.ApiIntegration, IntegrationInfoModel>();
            });
        }

    }
}
