/*
 * A size label stored as one string value beyond the base fields.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    internal class RespiratorSize : _BaseEntity
    {
        public RespiratorSize()
        {

        }

        public string Value { get; set; } = default!;

    }
}
