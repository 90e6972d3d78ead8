/*
 * Holds a static table of English labels for a fit test report, keyed by the label text itself.
 * Every key maps to an identical value, so a lookup returns its key unchanged and the class adds
 * no behavior beyond the table.
 */
using AutoMapper;
using Domain.Entities;
using Domain.Models.Organization;
using Domain.Models.Person;
using Domain.Models.Protocol;
using Microsoft.EntityFrameworkCore;
using SharedLib;

namespace Domain.Services
{
    public class PdfServiceLoc
    {
        public PdfServiceLoc() { }

        /// <summary>
        /// The table is static and mutable, so one instance is shared by every caller and entries
        /// added at runtime show up everywhere. An indexer lookup of a label not listed throws
        /// KeyNotFoundException, so a new report label needs an entry here.
        /// </summary>
        public static Dictionary<string, string> EnglishLoc = new Dictionary<string, string>(){
            { "FIT TEST REPORT", "FIT TEST REPORT" },
            { "EMP ID", "EMP ID" },
            { "LAST NAME", "LAST NAME" },
            { "FIRST NAME", "FIRST NAME" },
            { "COMPANY", "COMPANY" },
            { "TEST DATE", "TEST DATE" },
            { "DEVICE S/N", "DEVICE S/N" },
            { "DUE DATE", "DUE DATE" },
            { "RESPIRATOR", "RESPIRATOR" },
            { "PROTOCOL", "PROTOCOL" },
            { "MANUFACTURER", "MANUFACTURER" },
            { "PASS LEVEL", "PASS LEVEL" },
            { "MODEL", "MODEL" },
            { "MASK STYLE", "MASK STYLE" },
            { "APPROVAL", "APPROVAL" },
            { "MASK SIZE", "MASK SIZE" },
            { "COMFORT SCORE", "COMFORT SCORE" },
            { "USER COMPETENCY", "USER COMPETENCY" },
            { "COMFORT VALIDATION", "COMFORT VALIDATION" },
            { "NOTES", "NOTES" },
            { "EXERCISE", "EXERCISE" },
            { "DURATION", "DURATION" },
            { "FIT FACTOR", "FIT FACTOR" },
            { "PASS", "PASS" },
            { "OVERALL FF", "OVERALL FF" },
            { "FIT TEST OPERATOR", "FIT TEST OPERATOR" },
            { "DATE", "DATE" },
            { "NAME", "NAME" },
        };

    }

}
