/*
 * A respirator with its manufacturer, a fit factor pass level, an N95 flag, an approval code, an
 * optional image file id and an optional parent respirator, so respirators can form a tree through
 * ParentId.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{


    internal class Respirator : _BaseEntity
    {
        public Respirator()
        {

        }


        public string? Model { get; set; }
        public string Style { get; set; } = default!;
        public string? Description { get; set; }

        public double FitFactorPassLevel { get; set; }
        public bool N95 { get; set; }

        /// <summary>
        /// Non-nullable, unlike ParentId, so each respirator carries a manufacturer id.
        /// </summary>
        public int ManufacturerId { get; set; }
        [ForeignKey("ManufacturerId")]
        public RespiratorManufacturer Manufacturer { get; set; }

        public int? ImageFileId { get; set; }
        public string ApprovalNIOSH { get; set; } = default!;

        public int? ParentId { get; set; }
        [ForeignKey("ParentId")]
        public Respirator? Parent { get; set; }

        public string? ExternalId { get; set; }


    }
}
