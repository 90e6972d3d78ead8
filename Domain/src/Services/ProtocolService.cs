/*
 * Creates, reads, lists, updates and deletes protocols and their ordered exercises through the
 * shared DbContext, copying fields between entities and ProtocolModel/ProtocolExerciseModel by
 * hand. Tenant ids come from OrganizationService. A protocol with no tenant is a standard
 * protocol, which the update and soft-delete methods refuse to change, while list and lookup
 * queries mix the caller's tenant protocols with standard ones. Reads skip soft-deleted rows by
 * testing DeletedDate. Model-returning reads go back through GetFromModel, so each protocol is
 * reloaded with its exercises. Every create, update and delete saves at once, one SaveChangesAsync
 * per entity.
 */
using Domain.Entities;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Domain.Models.Protocol;

namespace Domain.Services
{
    /// <summary>
    /// Gets DbContext from BaseService; the constructor passes the context and mapper up to it.
    /// </summary>
    public class ProtocolService : BaseService
    {
        /// <summary>
        /// Supplies the organization's tenant id and info. These decide which tenant a new protocol
        /// or exercise belongs to and which protocols a copy name is checked against.
        /// </summary>
        private readonly OrganizationService OrganizationService;
        private readonly RegionService RegionService;
        /// <summary>
        /// Appended after a single space to the source name when copying, so "X" becomes "X -
        /// Copy".
        /// </summary>
        private const string copyProtocolExtension = "- Copy";

        public ProtocolService(MelnelixBaseDbContext context, Mapper mapper, OrganizationService organization, RegionService region) : base(context, mapper)
        {
            OrganizationService = organization;
            RegionService = region;
        }

        /// <summary>
        /// Saves at once so the database-generated Id is set when this returns; CreateFromModel
        /// needs that Id before any exercise can reference the protocol.
        /// </summary>
        internal async Task<int> CreateEntity(Protocol p, CancellationToken ct)
        {
            await DbContext.Protocols.AddAsync(p, ct);
            await DbContext.SaveChangesAsync(ct);
            return p.Id;
        }

        internal async Task<int> CreateExerciseEntity(ProtocolExercise e, CancellationToken ct)
        {
            await DbContext.ProtocolExercises.AddAsync(e, ct);
            await DbContext.SaveChangesAsync(ct);
            return e.Id;
        }

        /// <summary>
        /// Builds the protocol with an empty exercise list and saves it. It then writes the new Id
        /// back into the caller's model and creates each exercise with that ProtocolId, each saved
        /// on its own. The protocol's tenant comes from the org, not from model._tenantId. A null
        /// Exercises list gives a protocol with no exercises.
        /// </summary>
        public async Task<int> CreateFromModel(int orgId, ProtocolModel model, CancellationToken ct)
        {
            var p = new Protocol
            {
                Name = model.Name,
                AmbientPurge = model.AmbientPurge,
                AmbientSample = model.AmbientSample,
                MaskPurge = model.MaskPurge,
                Algorithm = model.Algorithm,
                TestingPeriod = model.TestingPeriod,
                EndOnExerciseFail = model.EndOnExerciseFail,
                _tenantId = await OrganizationService.GetCurrentOrgsTenantId(orgId),
                Exercises = new List<ProtocolExercise>()
            };
            model.Id = await CreateEntity(p, ct);
            if (model.Exercises != null)
            {
                foreach (var e in model.Exercises)
                {
                    // CreateExerciseFromModel sets the stored tenant from the org info, so the
                    // _tenantId copied here does not reach the saved exercise.
                    var em = new ProtocolExerciseModel
                    {
                        Name = e.Name,
                        MaskSample = e.MaskSample,
                        Exclude = e.Exclude,
                        AnimationKey = e.AnimationKey,
                        Description = e.Description,
                        ProtocolId = model.Id,
                        Order = e.Order,
                        _tenantId = model._tenantId,
                    };
                    await CreateExerciseFromModel(orgId, em, ct);
                }
            }
            return model.Id;
        }

        /// <summary>
        /// Renames the model in place before creating, so the caller's model carries the new name.
        /// A null name is treated as empty and yields " - Copy".
        /// </summary>
        public async Task<int> CreateByCopyModel(int orgId, ProtocolModel model, CancellationToken ct)
        {
            model.Name = await CreateCopiedName(model.Name ?? "", model._tenantId, orgId);
            return await CreateFromModel(orgId, model, ct);
        }

        /// <summary>
        /// Finds a free copy name. A name counts as taken if it belongs to a non-deleted protocol
        /// whose name contains "&lt;name&gt; - Copy" and that is standard, in the given tenant, or
        /// in the org's tenant. If none is taken, the plain copy name is returned.
        /// </summary>
        private async Task<string> CreateCopiedName(string nameOfProtocolModel, int? tenantId, int orgId)
        {
            var newProtocolName = nameOfProtocolModel + " " + copyProtocolExtension;
            var orgTenantId = await OrganizationService.GetCurrentOrgsTenantId(orgId);
            var protocolDbSetWhereName = await DbContext.Protocols
                 .Where(n => n.Name != null && n.Name.Contains(newProtocolName) && n.DeletedDate == null)
                 .Where(p => (p._tenantId == tenantId || p._tenantId == null) || (p._tenantId == orgTenantId))
                 .ToListAsync();
            if(protocolDbSetWhereName.Count == 0)
            {
                return newProtocolName;
            }

            // Sorts by each entity's ToString text in ordinal order. The loop below relies on this
            // order: it skips the first entry and expects numbered copies to follow in ascending
            // order.
            protocolDbSetWhereName.Sort((x, y) => String.Compare(x?.ToString(), y?.ToString(), StringComparison.Ordinal));
            // Numbering starts at 2. With only one match the loop does nothing and " (2)" is
            // appended.
            var number = 2;
            for (int i = 0; i < protocolDbSetWhereName.Count; i++)
           {
                if (i > 0)
                {
                    if (!String.IsNullOrEmpty(protocolDbSetWhereName[i].Name))
                    {
                        var tmpName = protocolDbSetWhereName[i].Name;
                        // Takes the text between the last '(' and the final character, so "X -
                        // Copy (3)" gives "3". With no '(' LastIndexOf returns -1, so the whole
                        // name minus its last character is parsed, which usually fails.
                        var indexStart = tmpName!.LastIndexOf('(') + 1;
                        var indexEnd = tmpName.Length - 1;
                        var stringNumber = tmpName.Substring(indexStart, indexEnd - indexStart);
                        int copyNumber;
                        if (Int32.TryParse(stringNumber, out copyNumber))
                        {
                            // Stops at the first gap. Trace with "X - Copy", "X - Copy (2)", "X -
                            // Copy (4)" in that order: index 1 parses 2, so number becomes 3.
                            // Index 2 parses 4, which differs, so the loop stops and the result is
                            // "X - Copy (3)".
                            if (copyNumber != number)
                            {
                                break;
                            }
                            number++;
                        }
                        else
                        {
                            // A name whose bracket text isn't a number still uses up one number.
                            number++;
                        }
                    }
                }

            }

            return newProtocolName + " (" + number + ")";
        }

        /// <summary>
        /// Looks up the org info for the tenant id, saves the exercise at once and returns its
        /// generated Id. ProtocolId is copied as given.
        /// </summary>
        public async Task<int> CreateExerciseFromModel(int orgId, ProtocolExerciseModel model, CancellationToken ct)
        {
            var orgInfo = await OrganizationService.GetCurrentOrgInfo(orgId);
            var protocolExercise = new ProtocolExercise
            {
                _tenantId = orgInfo.TenantId,
                Name = model.Name,
                MaskSample = model.MaskSample,
                Exclude = model.Exclude,
                AnimationKey = model.AnimationKey,
                Description = model.Description,
                ProtocolId = model.ProtocolId,
                Order = model.Order
            };
            return await CreateExerciseEntity(protocolExercise, ct);
        }

        /// <summary>
        /// Marks the whole entity Modified so every scalar column is written on save. The result is
        /// always true once the save returns.
        /// </summary>
        internal async Task<bool> UpdateEntity(Protocol Protocol, CancellationToken ct)
        {
            DbContext.Entry(Protocol).State = EntityState.Modified;
            await DbContext.SaveChangesAsync(ct);
            return true;
        }

        /// <summary>
        /// Only protocol fields are copied; exercises are changed separately through
        /// UpdateExerciseFromModel. Returns false when the protocol is missing, soft-deleted or
        /// standard.
        /// </summary>
        public async Task<bool> UpdateFromModel(ProtocolModel model, CancellationToken ct)
        {
            var protocol = await GetEntity(model.Id, ct);
            if (protocol != null)
            {
                if(!protocol._tenantId.HasValue) //Protocols without tenant are standard protocols
                {
                    return false;//don't change standard protocols
                }
                protocol.Name = model.Name;
                protocol.TestingPeriod = model.TestingPeriod;
                protocol.Algorithm = model.Algorithm;
                protocol.AmbientPurge = model.AmbientPurge;
                protocol.MaskPurge = model.MaskPurge;
                protocol.AmbientSample = model.AmbientSample;
                protocol.EndOnExerciseFail = model.EndOnExerciseFail;
                return await UpdateEntity(protocol, ct);
            }
            return false;
        }

        internal async Task<bool> UpdateExerciseEntity(ProtocolExercise exercise, CancellationToken ct)
        {
            DbContext.Entry(exercise).State = EntityState.Modified;
            await DbContext.SaveChangesAsync(ct);
            return true;
        }

        /// <summary>
        /// Returns false for a missing, soft-deleted or standard exercise. ProtocolId is not
        /// copied, so an exercise keeps its protocol here.
        /// </summary>
        public async Task<bool> UpdateExerciseFromModel(ProtocolExerciseModel model, CancellationToken ct)
        {
            var exercise = await GetExerciseEntity(model.Id, ct);
            if(exercise != null)
            {
                if (!exercise._tenantId.HasValue) //Protocols without tenant are standard protocols
                {
                    return false;//don't change standard protocols
                }
                if (exercise.DeletedDate != null)
                {
                    return false;
                }
                exercise.Order = model.Order;
                exercise.Name = model.Name;
                exercise.AnimationKey = model.AnimationKey;
                exercise.MaskSample = model.MaskSample;
                exercise.Exclude = model.Exclude;
                exercise.Description = model.Description;
                return await UpdateExerciseEntity(exercise, ct);
            }
            return false;
        }

        /// <summary>
        /// The DeletedDate filter applies to the protocol only. Included exercises still contain
        /// soft-deleted ones, which GetFromModel drops.
        /// </summary>
        internal async Task<Protocol?> GetEntity(int id, CancellationToken ct)
        {
            return await DbContext.Protocols
                .Include(p=>p.Exercises)
                .Where(p => p.DeletedDate == null)
                .FirstOrDefaultAsync(p => p.Id == id, ct);
        }

        internal async Task<ProtocolExercise?> GetExerciseEntity(int id, CancellationToken ct)
        {
            return await DbContext.ProtocolExercises
                .Where(e => e.DeletedDate == null)
                .FirstOrDefaultAsync(e => e.Id == id, ct);
        }

        /// <summary>
        /// A missing or soft-deleted exercise yields a new model with default values rather than
        /// null, so callers must check Id.
        /// </summary>
        public async Task<ProtocolExerciseModel> GetExerciseFromModel(int id, CancellationToken ct)
        {
            var exercise = await GetExerciseEntity(id, ct);
            var model = new ProtocolExerciseModel();
            if (exercise == null)
            {
                return model;
            }
            model.Id = exercise.Id;
            model.Name = exercise.Name;
            model.MaskSample = exercise.MaskSample;
            model.Exclude = exercise.Exclude;
            model.AnimationKey = exercise.AnimationKey;
            model.Description = exercise.Description;
            model.ProtocolId = exercise.ProtocolId;
            model.Order = exercise.Order;
            return model;
        }

        /// <summary>
        /// An unknown or soft-deleted id returns an empty model with Id 0 and Exercises left unset;
        /// SelectModelsToProtocolModels relies on that Id.
        /// </summary>
        public async Task<ProtocolModel> GetFromModel(int id, CancellationToken ct)
        {
            var protocol = await GetEntity(id, ct);
            var model = new ProtocolModel();
            if (protocol != null)
            {
                model.Id = protocol.Id;
                model.Name = protocol.Name;
                model.AmbientPurge = protocol.AmbientPurge;
                model.AmbientSample = protocol.AmbientSample;
                model.MaskPurge = protocol.MaskPurge;
                model.Algorithm = protocol.Algorithm;
                model.TestingPeriod = protocol.TestingPeriod;
                model.EndOnExerciseFail = protocol.EndOnExerciseFail;
                model._tenantId = protocol._tenantId;
                var exercises = new List<ProtocolExerciseModel>();
                if (protocol.Exercises != null)
                {
                    foreach (var exercise in protocol.Exercises)
                    {
                        // Soft-deleted exercises stay in the Include result and are skipped here.
                        if (exercise.DeletedDate != null)
                        {
                            continue;
                        }
                        var e = new ProtocolExerciseModel
                        {
                            Id = exercise.Id,
                            Name = exercise.Name,
                            MaskSample = exercise.MaskSample,
                            Exclude = exercise.Exclude,
                            AnimationKey = exercise.AnimationKey,
                            Description = exercise.Description,
                            ProtocolId = exercise.ProtocolId,
                            Order = exercise.Order
                        };
                        exercises.Add(e);
                    }
                }
                model.Exercises = exercises;
            }
            return model;
        }

        internal async Task<List<Protocol>> ListOfEntities(CancellationToken ct)
        {
            return await DbContext.Protocols
                .Include(p=>p.Exercises)
                .Where(p => p.DeletedDate == null)
                .ToListAsync(ct);
        }

        /// <summary>
        /// Returns the tenant's protocols plus standard ones. With a null tenantId both conditions
        /// match only untenanted rows, so only standard protocols come back.
        /// </summary>
        internal async Task<List<Protocol>> ListOfEntities(int? tenantId, CancellationToken ct)
        {
            return await DbContext.Protocols
                .Include(p => p.Exercises)
                .Where(p => p.DeletedDate == null)
                .Where(p => p._tenantId == tenantId || p._tenantId == null)
                .ToListAsync(ct);
        }

        public async Task<List<ProtocolModel>> ListOfModels(CancellationToken ct)
        {
            var protocols = await ListOfEntities(ct);
            return await EntitiesToModels(protocols, ct);
        }

        public async Task<List<ProtocolModel>> ListOfModels(int? tenantId, CancellationToken ct)
        {
            var protocols = await ListOfEntities(tenantId, ct);
            return await EntitiesToModels(protocols, ct);
        }

        /// <summary>
        /// Unlike the overload above, standard protocols are left out, giving only the tenant's own
        /// protocols.
        /// </summary>
        internal async Task<List<Protocol>> ListOfEntitiesForTenant(int? tenantId, CancellationToken ct)
        {
            return await DbContext.Protocols
                .Include(p => p.Exercises)
                .Where(p => p.DeletedDate == null)
                .Where(p => p._tenantId == tenantId)
                .ToListAsync(ct);
        }
        /// <summary>
        /// Combines the standard protocols chosen in the org settings with the org tenant's own
        /// protocols. Selected ids that no longer resolve are dropped. DistinctBy keeps the first
        /// occurrence, so a selected protocol wins over the same id in the custom list.
        /// </summary>
        public async Task<List<ProtocolModel>> ListOfModelsForOrg(int orgId, CancellationToken ct)
        {
            var orgSettings = await OrganizationService.GetSettings(orgId, ct);
            var standardAndSelectedProtocols = new List<ProtocolModel>();
            if (orgSettings.SelectableProtocols != null)
            {
                standardAndSelectedProtocols = await SelectModelsToProtocolModels(orgSettings.SelectableProtocols, ct);//Standard Protocols
            }
            var tenantId = await OrganizationService.GetCurrentOrgsTenantId(orgId);
            var protocols = await ListOfEntitiesForTenant(tenantId, ct);
            var customProtocols = await EntitiesToModels(protocols, ct);
            standardAndSelectedProtocols.AddRange(customProtocols);
            return standardAndSelectedProtocols.DistinctBy(p => p.Id).ToList();
        }

        /// <summary>
        /// Matches the exact name among the tenant's and standard protocols. With several matches
        /// the query has no ordering, so which one is returned isn't fixed. The hit is reloaded
        /// through GetEntity to include exercises.
        /// </summary>
        internal async Task<Protocol?> GetByNameEntity(int? tenantId, string name, CancellationToken ct)
        {
            var p = await DbContext.Protocols.Where(p => p.Name == name).Where(p => p.DeletedDate == null).Where(p => p._tenantId == tenantId || p._tenantId == null).FirstOrDefaultAsync(ct);
            return p != null ? await GetEntity(p.Id, ct) : null;
        }

        public async Task<ProtocolModel?> GetByNameModel(int? tenantId, string name, CancellationToken ct)
        {
            var p = await GetByNameEntity(tenantId, name, ct);
            return p != null ? await GetFromModel(p.Id, ct) : null;
        }

        /// <summary>
        /// Standard exercises are refused. Others are hidden by stamping DeletedDate in UTC, which
        /// every read here filters on.
        /// </summary>
        public async Task<bool> SoftDeleteExercise(int id, CancellationToken ct)
        {
            var e = await GetExerciseEntity(id, ct);
            if (e == null || e._tenantId == null)
            {
                return false;
            }
            e.DeletedDate = DateTime.UtcNow;
            return await UpdateExerciseEntity(e, ct);
        }

        /// <summary>
        /// Only the protocol is stamped and its exercises get no DeletedDate, but the protocol
        /// itself drops out of every query here.
        /// </summary>
        public async Task<bool> SoftDelete(int id, CancellationToken ct)
        {
            var p = await GetEntity(id, ct);
            if (p == null || p._tenantId == null)
            {
                return false;
            }
            p.DeletedDate = DateTime.UtcNow;
            return await UpdateEntity(p, ct);
        }

        /// <summary>
        /// Removes the row for good. Unlike SoftDelete there is no tenant check, so standard
        /// protocols can be removed too. An already soft-deleted protocol is not found and returns
        /// false.
        /// </summary>
        public async Task<bool> Delete(int id, CancellationToken ct)
        {
            var p = await GetEntity(id, ct);
            if (p == null)
            {
                return false;
            }
            DbContext.Protocols.Remove(p);
            await DbContext.SaveChangesAsync(ct);
            return true;
        }

        /// <summary>
        /// Each entity is reloaded by Id through GetFromModel, one query per protocol, to build
        /// models that hold only non-deleted exercises.
        /// </summary>
        private async Task<List<ProtocolModel>> EntitiesToModels(List<Protocol> entities, CancellationToken ct)
        {
            var models = new List<ProtocolModel>();
            foreach (var e in entities)
            {
                var m = await GetFromModel(e.Id, ct);
                if(m != null)
                {
                    models.Add(m);
                }
                
            }
            return models;
        }
        /// <summary>
        /// Only the Id of each selection is used. An Id that resolves to no live protocol gives an
        /// empty model with Id 0, which is left out.
        /// </summary>
        private async Task<List<ProtocolModel>> SelectModelsToProtocolModels(List<SelectProtocolModel> selectModels, CancellationToken ct)
        {
            var models = new List<ProtocolModel>();
            foreach (var e in selectModels)
            {
                var m = await GetFromModel(e.Id, ct);
                if(m != null && m.Id != 0)
                {
                    models.Add(m);
                }
            }
            return models;
        }
    }
}
