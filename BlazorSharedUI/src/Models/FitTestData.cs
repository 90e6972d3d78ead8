/*
 * A fit-test record held in public fields; TestDate is nullable, and sync state is tracked by
 * IsSynced and CanBeSynced.
 */
using System;

namespace BlazorSharedUI.Models
{
    public class FitTestData
    {
        public int id;
        public string Name;
        public string EmployeeID;
        public string Company;
        public DateTimeOffset? TestDate;
        public bool Result;
        public int PersonId;
        public string ExternalId;
        public bool IsSynced;
        public bool CanBeSynced;
    }
}
