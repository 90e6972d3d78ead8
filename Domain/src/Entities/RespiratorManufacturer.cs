/*
 * A respirator maker, holding only its name beyond the base-entity fields.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    internal class RespiratorManufacturer : _BaseEntity
    {
        public RespiratorManufacturer()
        {

        }

        public string Name { get; set; } = default!;



    }
}
