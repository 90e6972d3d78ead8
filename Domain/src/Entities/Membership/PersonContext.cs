/*
 * Links a person to an optional organization under a context kind, and Membership is the only kind
 * declared.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities.Membership
{
    public enum PersonContextType
    {
        // A user ordered a membership
        Membership
    }

    internal class PersonContext : _BaseEntity
    {
        public PersonContext()
        {

        }

        public PersonContextType ContextType { get; set; }
        public int PersonId { get; set; }
        /// <summary>
        /// Nullable, so a person context can exist with no organization attached.
        /// </summary>
        public int? OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        public Organization? Organization { get; set; }
    }
}
