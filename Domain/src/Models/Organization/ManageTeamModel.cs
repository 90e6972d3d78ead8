/*
 * Holds a team's members and a member cap.
 */
using System.Collections.Generic;

namespace Domain.Models.Organization
{
    public class ManageTeamModel
    {
        /// <summary>
        /// Starts with no members and a MaxMembers of 5; both stay settable afterward.
        /// </summary>
        public ManageTeamModel()
        {
            Members = new List<TeamMemberModel>();
            MaxMembers = 5;
        }

        public List<TeamMemberModel> Members { get; set; }
        public int MaxMembers { get; set; }
    }
}
