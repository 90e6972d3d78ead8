/*
 * Summarizes a sub-organization: id, name (empty by default), optional logo id, creation time and
 * member count.
 */
namespace Domain.Models.Organization{
    public class SuborgSummaryModel{
        public int Id{get;set;}
        public string Name{get;set;}=string.Empty;
        public int? LogoId{get;set;}
        public DateTimeOffset Created{get;set;}
        public int MemberCount{get;set;}
    }
}
