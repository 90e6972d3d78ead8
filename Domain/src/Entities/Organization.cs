/*
 * An organization node in a tree: ParentId and Parent point upward, SubOrganizations holds the
 * children, and TopOrgId is a separate nullable id alongside them. It also carries a name,
 * optional key, location and external id, a logo file, its custom fields, optional reminder
 * settings and a set-up flag.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Domain.Entities.Membership;
using Domain.Entities.UploadedFiles;

namespace Domain.Entities
{

    internal class Organization : _BaseEntity
    {
        public Organization()
        {

        }


        public string Name { get; set; } = default!;
        public string? OrgKey { get; set; }

        public string? Location { get; set; }
        public string? ExternalId { get; set; }

        public int? LogoFileId { get; set; }
        public UploadedFile LogoFile { get; set; }

        public int? TopOrgId { get; set; }
        public int? ParentId { get; set; }
        public Organization Parent { get; set; }
        public List<Organization> SubOrganizations { get; } = new List<Organization>();

        public List<CustomFields.CustomField> CustomFields { get; } = new List<CustomFields.CustomField>();

        public ReminderSettings? ReminderSettings { get; set; }

        /// <summary>
        /// Starts false for every new organization.
        /// </summary>
        public bool isFinishedSetUp { get; set; } = false;
    }
}
