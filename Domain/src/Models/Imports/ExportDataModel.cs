/*
 * Carries the choices for an export: selected people by integer id, selected respirators and
 * protocols, a database name, and a cleanCopy flag.
 */
using System.Collections.Generic;
using Domain.Models.Person;
using Domain.Models.Protocol;
using Domain.Models.Region;
using Domain.Models.Respirator;

namespace Domain.Models.Imports
{
    public class ExportDataModel
    {
        public List<int> SelectedPeopleIds { get; set; } = new List<int>();
        public List<SelectRespiratorModel> Respirators { get; set; } = new List<SelectRespiratorModel>();
        public List<SelectProtocolModel> Protocols { get; set; } = new List<SelectProtocolModel>();
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string DatabaseName { get; set; } = "";
        public bool cleanCopy {get;set;}
    }
}
