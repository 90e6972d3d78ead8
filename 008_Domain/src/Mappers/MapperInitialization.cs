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
        public static MapperConfiguration Initialize()
        {
            // Each ReverseMap lets the same pair map both ways, so a property renamed on either
            // side silently stops copying in both directions unless configuration validation is
            // run.
            return new MapperConfiguration(cfg =>
            {
                //Device
                cfg.CreateMap<RenneRix, ManageDeviceModel>().ReverseMap();

                //ValidationCheck
                cfg.CreateMap<ValidationCheck, ValidationCheckModel>().ReverseMap();

                //FitTest
                cfg.CreateMap<FitTest, FitTestReportModel>().ReverseMap();
                cfg.CreateMap<FitTest, FitTestModel>().ReverseMap();
                cfg.CreateMap<FitTestExercise, FitTestReportExercise>().ReverseMap();
                cfg.CreateMap<FitTestExercise, FitTestExerciseModel>().ReverseMap();

                //User
                cfg.CreateMap<Entities.User, UserInfoModel>();
                cfg.CreateMap<CreateUserModel, Entities.User>();

                //Integrations
                cfg.CreateMap<Entities.ApiIntegration.ApiIntegration, IntegrationInfoModel>();
            });
        }

    }
}
