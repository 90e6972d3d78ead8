/*
 * An account record that keeps its own Id and audit dates instead of deriving from the base
 * entity, linked to optional profile and signature images and to its role contexts.
 */
using Domain.Entities.Membership;
using Domain.Entities.UploadedFiles;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    //Object that maps to Auth0
    internal class User
    {
        public User()
        {

        }

        public int Id { get; set; }
        public string SubId { get; set; }
        public string Email { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }

        public int? ProfileImageId { get; set; }
        [ForeignKey("ProfileImageId")]
        public UploadedFile? ProfileImage { get; set; }

        /// <summary>
        /// The attribute names SignatureImageId, declared just below, as this navigation's key, so
        /// the order of the two properties does not matter.
        /// </summary>
        [ForeignKey("SignatureImageId")]
        public UploadedFile? SignatureImage { get; set; }
        public int? SignatureImageId { get; set; }

        /// <summary>
        /// Nullable here, whereas the base entity's CreatedDate is required.
        /// </summary>
        public DateTimeOffset? CreatedDate { get; set; }
        public DateTimeOffset? LastModifiedDate { get; set; }
        public DateTimeOffset? DeletedDate { get; set; }

        public List<UserContext> Contexts { get; set; } = new List<UserContext>();
    }
}
