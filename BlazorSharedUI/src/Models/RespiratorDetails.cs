using Api.Client;

namespace BlazorSharedUI.Models
{
    /// <summary>
    /// Respirator details for a size; the comfort fields are nullable and absent when unset.
    /// </summary>
    public class RespiratorDetails
    {

        /// <summary>
        /// Respirator ID (key/index value)
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Respirator size 
        /// </summary>
        public string? Size { get; set; }

        public ComfortScore? ComfortScore { get; set; }
        public ComfortCompetency? ComfortUserCompetency { get; set; }


    }
}
