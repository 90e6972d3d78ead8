/*
 * A named region with an optional external code, referenced by protocol links and organization
 * settings.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{


    internal class Region : _BaseEntity
    {
        public Region()
        {

        }

        public string Name { get; set; } = default!;
        public string? ExternalCode { get; set; }

    }
}
