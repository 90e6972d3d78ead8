/*
 * Describes a person who can be fit tested: name, birth date, id number, an assigned respirator
 * and mask size, medical clearance, organization contexts, contact methods, and two fields for
 * when the next fit test is due and when that was last recalculated.
 */
using Domain.Entities.Membership;
using System.ComponentModel.DataAnnotations.Schema;


namespace Domain.Entities
{

    [Serializable]
    internal class Person : _BaseEntity
    {
        public Person()
        {

        }


        public string FirstName { get; set; } = default!;
        public string MiddleName { get; set; } = default!;
        public string LastName { get; set; } = default!;
        public DateTimeOffset? DateOfBirth { get; set; }
        public string? IdNumber { get; set; }


        public int? RespiratorId { get; set; }
        [ForeignKey("RespiratorId")]
        public Respirator? Respirator { get; set; } = default!;
        public string? Company { get; set; }

        public string? MaskSize { get; set; }
        public string? Location { get; set; }
        public bool MedicalClearance { get; set; }

        public string? ExternalId { get; set; }
        public string? Notes { get; set; }

        /// <summary>
        /// Getter-only and created empty, so entries are added rather than the list being replaced.
        /// </summary>
        public List<PersonContext> Contexts { get; } = new List<PersonContext>();
        
        /// <summary>
        /// Unlike Contexts, this list has a setter, so the whole list can be swapped as well as
        /// added to.
        /// </summary>
        public List<CommunicationMethod> CommunicationMethods { get; set; } = new List<CommunicationMethod>();

        // the next time this person is expected to complete a fit test
        public DateTime? NextFitTestExpiration { get; set; }

        // the last time that NextFitTestExpiration was recalculated for this user
        public DateTime? LastFitTestExpirationCalculation { get; set; }
    }
}
