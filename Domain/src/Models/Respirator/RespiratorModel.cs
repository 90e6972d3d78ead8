using Domain.Entities;

namespace Domain.Models.Respirator
{
    public class RespiratorModel
    {
        public int Id { get; set; }
        public string? Model { get; set; }
        public string? Style { get; set; }
        public string? Description { get; set; }
        /// <summary>
        /// A test passes when OverallFitFactor &gt;= this value; with a level of 100, a factor of
        /// 100 passes and 99.9 fails.
        /// </summary>
        public double FitFactorPassLevel { get; set; }
        public bool N95 { get; set; }
        public int ManufacturerId { get; set; }
        public RespiratorManufacturerModel? Manufacturer { get; set; }
        public int? ImageFileId { get; set; }
        /// <summary>
        /// Nullable, so a respirator may exist without a tenant attached.
        /// </summary>
        public int? _tenantId { get; set; }
        public string? ApprovalNIOSH {get;set;}
        /// <summary>
        /// custom respirators can extend default, so that the base can be updated
        /// and propagated as needed
        /// </summary>
        public int? ParentId{get;set;}
        /// <summary>
        /// parent custom respirator object
        /// </summary>
        public RespiratorModel? ParentRespirator{get;set;}
    }
}
