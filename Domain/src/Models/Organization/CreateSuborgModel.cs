/*
 * Input for creating a sub-organization: a name, empty by default, and an optional logo id.
 */
namespace Domain.Models.Organization{
    public class CreateSuborgModel{
        public string Name{get;set;} = string.Empty;
        public int? LogoId{get;set;}
    }
}
