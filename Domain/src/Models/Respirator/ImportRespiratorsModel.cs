/*
 * Respirator import data: model, style, description, N95 flag, fit factor pass level, the
 * manufacturer given by name and by id or object, and an optional image file id.
 */
namespace Domain.Models.Respirator
{
    public class ImportRespiratorsModel
    {
        public int Id { get; set; }
        public string? Model { get; set; }
        public string? Style { get; set; }
        public string? Description { get; set; }
        public bool N95 { get; set; }
        public string? ManufacturerName { get; set; }
        public double FitFactorPassLevel {get;set;}
        public int ManufacturerId { get; set; }
        public RespiratorManufacturerModel? Manufacturer { get; set; }
        public int? ImageFileId { get; set; }

    }
}
