/*
 * Respirator summary with the manufacturer given both as an object and as a plain name. Unlike
 * ImportRespiratorsModel, FitFactorPassLevel here is nullable, so a missing pass level stays null
 * rather than 0.
 */
namespace Domain.Models.Respirator
{
    public class SelectRespiratorModel
    {
        public int Id { get; set; }
        public string? Model { get; set; }
        public string? Style { get; set; }
        public string? Description { get; set; }
        public Boolean N95 { get; set; }
        public RespiratorManufacturerModel? Manufacturer { get; set; }
        public string? ManufacturerName { get; set; }
        public double? FitFactorPassLevel { get; set; }
        public string? ApprovalNIOSH {get;set;}


    }
}
