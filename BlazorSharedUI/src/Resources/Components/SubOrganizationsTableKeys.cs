/*
 * A Members label plus two empty-list sentences, the second one adding a prompt to create a
 * sub-organization.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class SubOrganizationsTableKeys
    {
        public const string Members = "Members";
        public const string NoSuborgs = "There are no sub organizations yet.";
        public const string NoSuborgsCreate = "There are no sub organizations yet. Create one to get started.";
    }
}
