using System;

namespace ThirdPartyIntegrations
{
    /// <summary>
    /// A person as an outside system holds it; EmployeeId becomes the local IdNumber.
    /// </summary>
    public class ExternalPerson
    {
        public string? ExternalId { get; set; }

        public string? EmployeeId { get; set; }

        public string? FirstName { get; set; }

        public string? MiddleName { get; set; }

        public string? LastName { get; set; }

        public DateTimeOffset? DateOfBirth { get; set; }
    }
}
