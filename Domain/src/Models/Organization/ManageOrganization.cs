/*
 * Describes an organization as a node in a tree: Parent and ParentId point up, SubOrganizations
 * holds children, and Organizations holds sub-organization summaries. It also carries identity
 * fields, selected regions, selectable and selected protocols and respirators, custom fields, logo
 * references, a TopOrgId and setup state.
 */
using System.Collections.Generic;
using Domain.Models.CustomField;
using Domain.Models.Protocol;
using Domain.Models.Region;
using Domain.Models.Respirator;
using Domain.Models.UploadedFile;

namespace Domain.Models.Organization
{
    public class ManageOrganization
    {

        public List<SuborgSummaryModel> Organizations { get; set; } = new List<SuborgSummaryModel>();
        /// <summary>
        /// Get-only and created empty, so callers add children to this list instead of assigning a
        /// new one.
        /// </summary>
        public List<ManageOrganization> SubOrganizations { get; } = new List<ManageOrganization>();

        public int Id { get; set; }
        public string? Name { get; set; }
        public string? OrgKey { get; set; }
        public string? ExternalId { get; set; }
        public List<SelectRegionModel>? SelectedRegions { get; set; }
        public List<SelectProtocolModel>? SelectableProtocols { get; set; }
        public List<SelectProtocolModel>? SelectedProtocols { get; set; }
        public List<SelectRespiratorModel>? SelectableRespirators { get; set; }
        public List<SelectRespiratorModel>? SelectedRespirators { get; set; }
        public int? logoId { get; set; }
        public List<ManageFieldModel>? CustomFields { get; set; }
        public Boolean IsSuborg { get; set; }
        public int? tenantId { get; set; }
        public Boolean isFinishedSetUp { get; set; }
        public string? Location { get; set; }
        public int? LogoFileId { get; set; }
        public UploadedFileModel? LogoFile { get; set; }
        public int? TopOrgId { get; set; }
        
        public int? ParentId {get;set;}
        /// <summary>
        /// Set independently of ParentId and of the parent's SubOrganizations; nothing here keeps
        /// the three consistent.
        /// </summary>
        public ManageOrganization? Parent {get;set;}
    }
}
