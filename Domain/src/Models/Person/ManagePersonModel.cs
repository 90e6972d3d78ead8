/*
 * Holds the editable details of one person: names, birth date, id number, optional respirator id,
 * company, location, mask size, medical clearance, external id and notes. PersonSummaryModel
 * builds its summary from the names, IdNumber, Id, Company and MedicalClearance.
 */
using System;
using System.Security.AccessControl;
using Domain.Entities;

namespace Domain.Models.Person
{
    public class ManagePersonModel
    {
        public int Id {get;set;}
        public string? FirstName { get; set; }
        public string? MiddleName{get;set;}
        public string? LastName { get; set; }
        public DateTimeOffset? DateOfBirth { get; set; }
        public string? IdNumber { get; set; }
        public int? RespiratorId { get; set; }
        public string? Company{get;set;}
        public string? Location{get;set;}
        public string? MaskSize { get; set; }
        public Boolean MedicalClearance {get;set;}
        public string? ExternalId {get;set;}
        public string? Notes {get;set;}

    }
}
