/*
 * Creates, reads, updates, soft-deletes and deletes Person records through the DbContext inherited
 * from BaseService. A person is tied to an organization by a PersonContext row of type Membership.
 * The org-scoped reads and Delete only match persons holding such a row for the given org id,
 * while GetByEntity, UpdateFromModel, SoftDelete and UnDelete look up by id alone. The model-based
 * methods copy the same eleven data fields plus Id between ManagePersonModel and Person by hand,
 * so a new field must be added in each of them. Updates go through Update, which marks the whole
 * entity Modified before saving.
 */
using AutoMapper;
using Domain.Entities;
using Domain.Entities.Membership;
using Domain.Models.Person;
using Microsoft.EntityFrameworkCore;

namespace Domain.Services
{
    public class PersonService : BaseService
    {
        public PersonService(MelnelixBaseDbContext context, Mapper mapper) : base(context, mapper) { }


        /// <summary>
        /// Saves twice: the first SaveChanges makes the database assign the person's Id, which is
        /// then written back into p.Id and used for the membership rows. If the second save fails,
        /// the person stays stored without memberships. An empty MembershipOrgs leaves a person
        /// that no org-scoped read can find. For MembershipOrgs [3, 7], two contexts are added, one
        /// per entry, and a repeated id yields a repeated context.
        /// </summary>
        public async Task<int> Create(ManagePersonModel p, List<int> MembershipOrgs, CancellationToken ct)
        {
            Person person = new Person();
            person.FirstName = p.FirstName;
            person.LastName = p.LastName;
            person.MiddleName = p.MiddleName;
            person.DateOfBirth = p.DateOfBirth;
            person.IdNumber = p.IdNumber;
            person.Company = p.Company;
            person.Location = p.Location;
            person.MaskSize = p.MaskSize;
            person.MedicalClearance = p.MedicalClearance;
            person.ExternalId = p.ExternalId;
            person.Notes = p.Notes;
            await DbContext.Persons.AddAsync(person, ct);
            await DbContext.SaveChangesAsync(ct);
            p.Id = person.Id;
            foreach(int o in MembershipOrgs)
            {
                PersonContext c = new PersonContext()
                {
                    ContextType = PersonContextType.Membership,
                    OrganizationId = o,
                    PersonId = p.Id,
                };
                DbContext.PersonContexts.Add(c);
            }
            await DbContext.SaveChangesAsync(ct);
            return p.Id;
        }

        /// <summary>
        /// The context is attached through the navigation collection, so a single SaveChanges
        /// inserts both rows and EF fills in the PersonId. p.Contexts must not be null, and p.Id is
        /// the generated key once the save completes.
        /// </summary>
        internal async Task<int> Create(int orgId, Person p, CancellationToken ct)
        {
            PersonContext pc = new PersonContext()
            {
                ContextType = PersonContextType.Membership,
                OrganizationId = orgId,
            };
            p.Contexts.Add(pc);
            await DbContext.Persons.AddAsync(p, ct);
            await DbContext.SaveChangesAsync(ct);
            return p.Id;
        }

        /// <summary>
        /// Does the same work as the internal overload but builds the Person from the model first.
        /// Unlike the first Create, it does not write the new Id back into p.Id.
        /// </summary>
        public async Task<int> CreateFromModel(int orgId, ManagePersonModel p, CancellationToken ct)
        {
            Person person = new Person();
            person.FirstName = p.FirstName;
            person.LastName = p.LastName;
            person.MiddleName = p.MiddleName;
            person.DateOfBirth = p.DateOfBirth;
            person.IdNumber = p.IdNumber;
            person.Company = p.Company;
            person.Location = p.Location;
            person.MaskSize = p.MaskSize;
            person.MedicalClearance = p.MedicalClearance;
            person.ExternalId = p.ExternalId;
            person.Notes = p.Notes;
            PersonContext pc = new PersonContext()
            {
                ContextType = PersonContextType.Membership,
                OrganizationId = orgId,
            };
            person.Contexts.Add(pc);
            await DbContext.Persons.AddAsync(person, ct);
            await DbContext.SaveChangesAsync(ct);
            return person.Id;
        }

        /// <summary>
        /// Setting the state to Modified makes EF write every scalar column, not only the changed
        /// ones. The method returns true after any save that does not throw, and exceptions
        /// propagate to the caller.
        /// </summary>
        internal async Task<bool> Update(Person person, CancellationToken ct)
        {
            DbContext.Entry(person).State = EntityState.Modified;
            await DbContext.SaveChangesAsync(ct);
            return true;
        }

        /// <summary>
        /// Set Update flag
        /// </summary>
        /// <param name="p"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task<bool> UpdateFromModel(ManagePersonModel p, CancellationToken ct)
        {
            // The lookup ignores organization membership. If no row matches, nothing is saved, yet
            // the method still returns true.
            Person person = await GetByEntity(p.Id, ct);
            if (person != null)
            {
                person.Id = p.Id;
                person.FirstName = p.FirstName;
                person.LastName = p.LastName;
                person.MiddleName = p.MiddleName;
                person.DateOfBirth = p.DateOfBirth;
                person.IdNumber = p.IdNumber;
                person.Company = p.Company;
                person.Location = p.Location;
                person.MaskSize = p.MaskSize;
                person.MedicalClearance = p.MedicalClearance;
                person.ExternalId = p.ExternalId;
                person.Notes = p.Notes;
                await Update(person, ct);
            }
            return true;
        }

        public void LinkUser() { }

        /// <summary>
        /// Get the Entity version
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        internal async Task<Person?> GetByEntity(int id, CancellationToken ct)
        {
            // FindAsync takes the key values as an object array and returns null when no entity
            // with that key exists.
            return await DbContext.Persons.FindAsync(new object?[] { id }, ct);
        }

        private async Task<Person?> GetByEntityInOrg(int orgId, int id, CancellationToken ct)
        {
            // The Any filter makes a person from another organization resolve to null, so passing
            // a valid id with the wrong orgId gives no result.
            return await DbContext.Persons
                .Where(p => p.Id == id && p.Contexts.Any(c => c.ContextType == PersonContextType.Membership && c.OrganizationId == orgId))
                .FirstOrDefaultAsync(ct);
        }

        /// <summary>
        /// Returns null when the person is not found in the organization.
        /// </summary>
        public async Task<ManagePersonModel?> GetByModel(int orgId, int id, CancellationToken ct)
        {
            Person? person = await GetByEntityInOrg(orgId, id, ct);
            if(person != null)
            {
                return new ManagePersonModel
                {
                    Id = person.Id,
                    FirstName = person.FirstName,
                    LastName = person.LastName,
                    MiddleName = person.MiddleName,
                    DateOfBirth = person.DateOfBirth,
                    IdNumber = person.IdNumber,
                    Company = person.Company,
                    Location = person.Location,
                    MaskSize = person.MaskSize,
                    MedicalClearance = person.MedicalClearance,
                    ExternalId = person.ExternalId,
                    Notes = person.Notes
                };
            }
            return null;
        }

        /// <summary>
        /// Unlike GetByModel, this never returns null despite its signature. A missing person
        /// yields an empty model with Id left at its default of 0, so callers must check Id rather
        /// than null.
        /// </summary>
        public async Task<ManagePersonModel?> GetManagePersonModel(int orgId, int id, CancellationToken ct)
        {
            Person? person = await GetByEntityInOrg(orgId, id, ct);
            ManagePersonModel p = new ManagePersonModel();
            if (person != null)
            {
                p.Id = person.Id;
                p.FirstName = person.FirstName;
                p.LastName = person.LastName;
                p.MiddleName = person.MiddleName;
                p.DateOfBirth = person.DateOfBirth;
                p.IdNumber = person.IdNumber;
                p.Company = person.Company;
                p.Location = person.Location;
                p.MaskSize = person.MaskSize;
                p.MedicalClearance = person.MedicalClearance;
                p.ExternalId = person.ExternalId;
                p.Notes = person.Notes;
            }
            return p;
        }

        /// <summary>
        /// Include loads every context of each matched person, not only the membership that
        /// matched. ToListAsync yields an empty list, not null, when nothing matches.
        /// </summary>
        internal async Task<List<Person>?> List(int OrgId, CancellationToken ct)
        {
            return await DbContext.Persons
                .Include(p => p.Contexts)
                .Where(p => p.Contexts.Any(c => c.ContextType == PersonContextType.Membership && c.OrganizationId == OrgId))
                .ToListAsync(ct);
        }

        /// <summary>
        /// IgnoreQueryFilters bypasses any global query filter configured for the query, so rows
        /// such a filter would hide are returned too.
        /// </summary>
        internal async Task<List<Person>?> ListIncludingDeleteds(int OrgId, CancellationToken ct)
        {
            return await DbContext.Persons.IgnoreQueryFilters()
                .Include(p => p.Contexts)
                .Where(p => p.Contexts.Any(c => c.ContextType == PersonContextType.Membership && c.OrganizationId == OrgId))
                .ToListAsync(ct);
        }

        public async Task<List<ManagePersonModel>> ListManagePerson(int OrgId, CancellationToken ct)
        {
            List<Person>? persons = await List(OrgId, ct);
            List<ManagePersonModel> personsM = new List<ManagePersonModel>();
            // Maps each entity into a new model in query order, and an empty list gives an empty
            // result.
            foreach(Person? x in persons)
            { 
                ManagePersonModel p = new ManagePersonModel();
                p.Id = x.Id;
                p.FirstName = x.FirstName;
                p.LastName = x.LastName;
                p.MiddleName = x.MiddleName;
                p.DateOfBirth = x.DateOfBirth;
                p.IdNumber = x.IdNumber;
                p.Company = x.Company;
                p.Location = x.Location;
                p.MaskSize = x.MaskSize;
                p.MedicalClearance = x.MedicalClearance;
                p.ExternalId = x.ExternalId;
                p.Notes = x.Notes;
                personsM.Add(p);
            }
            return personsM;
        }

        public async Task<bool> SoftDelete(int id, CancellationToken ct)
        {
            Person? person = await GetByEntity(id, ct);
            if (person != null)
            {
                // Only the DeletedDate stamp changes, set to the local time with its offset, and
                // the row itself remains.
                person.DeletedDate = DateTimeOffset.Now;
                await Update(person, ct);
                return true;
            }
            else return false;
        }

        public async Task<bool> UnDelete(int id, CancellationToken ct)
        {
            // Bypasses global query filters so a row hidden by them can still be found. The lookup
            // is by id only, with no organization check.
            Person? person = await DbContext.Persons.IgnoreQueryFilters().FirstOrDefaultAsync(p => p.Id == id, ct);
            if (person != null)
            {
                person.DeletedDate = null;
                await Update(person, ct);
                return true;
            }
            else return false;
        }

        public async Task<bool> Delete(int orgId, int id, CancellationToken ct)
        {
            Person? person = await GetByEntityInOrg(orgId, id, ct);
            if (person != null)
            {
                // Removes the row for good, unlike SoftDelete. Because of the org-scoped lookup,
                // only a person belonging to orgId can be removed.
                DbContext.Persons.Remove(person);
                await DbContext.SaveChangesAsync(ct);
                return true;
            }
            return false;
        }
    }
}
