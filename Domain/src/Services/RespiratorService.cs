/*
 * Manages respirators, their manufacturers and per-tenant size lists through the EF Core DbContext
 * supplied by BaseService, converting between entity classes and the model classes handed to
 * callers. Respirators are soft-deleted by setting DeletedDate, and most reads and the duplicate
 * check skip such rows. Copy and history operations insert a new row instead of editing in place,
 * and copies point back to the source row through ParentId. Rows whose tenant id is null form a
 * shared default set: tenant-scoped reads compare _tenantId to the caller's tenant, some
 * manufacturer reads also accept null, and makeCopyOfDefaultRespirators clones the shared
 * respirators into a tenant. Creation runs model to entity through CreateFromModel and
 * CreateEntity, which refuses duplicates by returning null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using Domain.Entities;
using Domain.Models;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Domain.Models.Respirator;
using System.Text.Json;
using Azure;
using Domain.Models.User;
using System.Diagnostics.CodeAnalysis;
using Azure.Storage.Blobs.Models;

namespace Domain.Services
{
    /// <summary>
    /// All methods share the DbContext exposed by BaseService and await each query before starting
    /// the next, since an EF Core context does not support parallel operations.
    /// </summary>
    public class RespiratorService : BaseService
    {
        /// <summary>
        /// Marker value stored as a size row once a tenant's defaults have been seeded;
        /// GetRespiratorSizes looks for it to decide whether to seed, and strips it from what it
        /// returns.
        /// </summary>
        private static readonly string SpecialRespiratorSize = "_init";
        /// <summary>
        /// Sizes written for a tenant the first time GetRespiratorSizes finds no marker, and
        /// returned in this order on that call.
        /// </summary>
        private static readonly string[] DefaultRespiratorSizes = { "Small", "Medium", "Large", "X-Large", "One Size Fits All", "Other" };
        public RespiratorService(MelnelixBaseDbContext context, Mapper mapper) : base(context, mapper) { }

        // ----------------------------------------------------------------
        // Respirator Import
        // ----------------------------------------------------------------

        public async Task<bool> ImportRespiratorsList(int? tenantId, List<ImportRespiratorsModel> respirators)
        {
            // Starts true and turns false only when creating a respirator throws; rows skipped as
            // duplicates leave it true, and an empty list returns true.
            bool allSaved = true;
            foreach (var respirator in respirators)
            {
                // Check if manufacturer exists
                var manufacturerName = respirator.ManufacturerName;
                // The manufacturer lookup is by exact name across all tenants, so a manufacturer
                // owned by another tenant or by the shared set is reused. Only when none matches
                // is a new one created under the importing tenant. Errors here are not caught and
                // end the whole import.
                var existingManufacturer = await DbContext.RespiratorManufacturers
                    .Where(rm => rm.Name == manufacturerName)
                    .FirstOrDefaultAsync(new CancellationToken());
                // A default token that never signals cancellation, passed to the manufacturer and
                // respirator writes below.
                var ct = new CancellationToken();
                int manufacturerId;
                if (existingManufacturer == null)
                {
                    // Create new manufacturer if it doesn't exist
                    var newManufacturer = new RespiratorManufacturerModel
                    {
                        Name = manufacturerName,
                        _tenantId = tenantId
                    };

                    // Create new manufacturerid if it doesn't exist
                    manufacturerId = await CreateManufacturerModel(newManufacturer, ct);
                }
                else
                {
                    // Use existing manufacturer id
                    manufacturerId = existingManufacturer.Id;
                }

                // Check if respirator exists
                if (!await IsDuplicateRespirator(respirator.Model, manufacturerId, tenantId, respirator.N95, respirator.Style))
                {
                    // Create new Respirator
                    var r = new RespiratorModel
                    {
                        Model = respirator.Model,
                        Style = respirator.Style,
                        Description = respirator.Description,
                        FitFactorPassLevel = respirator.FitFactorPassLevel,
                        N95 = respirator.N95,
                        ManufacturerId = manufacturerId,
                        Manufacturer = new RespiratorManufacturerModel(),
                        _tenantId = tenantId
                    };
                    // API ... existing swagger for import needs manufacturer id to be set as well
                    r.Manufacturer.Id = respirator.ManufacturerId;
                    // The nested Manufacturer object is filled on the model, but CreateFromModel
                    // copies only ManufacturerId into the entity, so the id resolved above is the
                    // one stored.
                    r.Manufacturer.Name = respirator.ManufacturerName;
                    try
                    {
                        // CreateFromModel repeats the duplicate check and returns null rather than
                        // throwing on a duplicate, so only database exceptions reach the catch
                        // below.
                        await CreateFromModel(r, ct);
                    }
                    catch (Exception ex)
                    {
                        // The failure is written to the console and the loop continues. Each row
                        // is saved on its own, so earlier rows stay stored even when a later one
                        // fails.
                        Console.WriteLine(ex.ToString());
                        allSaved = false;
                    }

                }
            }

            return allSaved;
        }



        // ----------------------------------------------------------------
        // Respirator
        // ----------------------------------------------------------------

        // ==============================
        // Entity methods
        // ==============================

        internal async Task<int?> CreateEntity(Respirator respirator, CancellationToken ct)
        {
            // A duplicate has the same model, manufacturer, tenant and N95 flag and a
            // case-insensitive style match among non-archived rows. An archived twin therefore
            // does not block creation.
            if (await IsDuplicateRespirator(respirator.Model, respirator.ManufacturerId, respirator._tenantId, respirator.N95, respirator.Style))
            {
                // Return null if a duplicate is found
                return null;
            }

            // Add the new respirator to the database
            await DbContext.Respirators.AddAsync(respirator, ct);
            // SaveChangesAsync inserts the row, and EF fills respirator.Id with the
            // database-generated key, which is returned next.
            await DbContext.SaveChangesAsync(ct);

            // Return the id generated when added into the database
            return respirator.Id;
        }

        /// <summary>
        /// Copies the model's scalar fields into a new entity, ignoring model.Id and
        /// model.Manufacturer. On success the new key is written back into model.Id. A duplicate
        /// returns null and leaves model.Id untouched.
        /// </summary>
        public async Task<int?> CreateFromModel(RespiratorModel model, CancellationToken ct)
        {
            var entity = new Respirator()
            {
                Model = model.Model,
                Style = model.Style,
                Description = model.Description,
                FitFactorPassLevel = model.FitFactorPassLevel,
                N95 = model.N95,
                ManufacturerId = model.ManufacturerId,
                ImageFileId = model.ImageFileId,
                _tenantId = model._tenantId,
                ParentId = model.ParentId,
                ApprovalNIOSH = model.ApprovalNIOSH
            };
            var result = await CreateEntity(entity, ct);
            if (result != null)
            {
                model.Id = (int)result;
                return result;
            }
            return null;
        }

        /// <summary>
        /// Marking the whole entry Modified makes SaveChanges write every column, not only changed
        /// ones, and also attaches an entity this context did not load. Always returns true;
        /// database errors surface as exceptions.
        /// </summary>
        internal async Task<bool> UpdateEntity(Respirator respirator, CancellationToken ct)
        {
            DbContext.Entry(respirator).State = EntityState.Modified;
            await DbContext.SaveChangesAsync(ct);
            return true;
        }

        /// <summary>
        /// The tenant must equal the row's tenant exactly, so shared null-tenant rows are editable
        /// only when tenantId is null. ManufacturerId and ParentId keep their stored values. A
        /// missing or archived id returns false.
        /// </summary>
        public async Task<bool> UpdateFromModel(int? tenantId, RespiratorModel model, CancellationToken ct)
        {
            var respirator = await GetByEntity(model.Id, ct);
            if (respirator == null || respirator._tenantId != tenantId)
            {
                return false;
            }
            respirator.Model = model.Model;
            respirator.Style = model.Style;
            respirator.Description = model.Description;
            respirator.FitFactorPassLevel = model.FitFactorPassLevel;
            respirator.N95 = model.N95;
            respirator.ImageFileId = model.ImageFileId;
            respirator.ApprovalNIOSH = model.ApprovalNIOSH;
            return await UpdateEntity(respirator, ct);
        }


        /// <summary>
        /// Leaves the existing row untouched and inserts a new one from the model's values under
        /// the caller's tenant. The existing row is loaded only to confirm it is active and belongs
        /// to tenantId. Returns the new id, or null when the row is missing or owned by another
        /// tenant, or when the values duplicate an active respirator. For example, saving unchanged
        /// values returns null, because the original itself matches.
        /// </summary>
        public async Task<int?> UpdateWithHistory(int? tenantId, RespiratorModel model, CancellationToken ct)
        {
            var respirator = await GetByEntity(model.Id, ct);
            if (respirator == null || respirator._tenantId != tenantId)
            {
                return null;
            }
            var result = new RespiratorModel()
            {
                Model = model.Model,
                Style = model.Style,
                Description = model.Description,
                FitFactorPassLevel = model.FitFactorPassLevel,
                N95 = model.N95,
                ManufacturerId = model.ManufacturerId,
                ImageFileId = model.ImageFileId,
                ParentId = model.ParentId,
                ApprovalNIOSH = model.ApprovalNIOSH,
                _tenantId = tenantId
            };
            return await CreateFromModel(result, ct);
        }

        /// <summary>
        /// Looks the row up by id alone, with no tenant or DeletedDate filter, so archived
        /// respirators are updated too. Returns false only when no row has that id.
        /// </summary>
        public async Task<bool> UpdateExternalId(int respiratorId, string externalId, CancellationToken ct)
        {
            bool successfulUpdate = false;

            // Retrieve the existing respirator
            var respirator = await DbContext.Respirators
                .Where(r => r.Id == respiratorId)
                .FirstOrDefaultAsync(new CancellationToken());
            if (respirator != null) {

                // Update the ExternalId field
                respirator.ExternalId = externalId;

                // Update respirator in database
                DbContext.Entry(respirator).State = EntityState.Modified;
                await DbContext.SaveChangesAsync();

                successfulUpdate = true;
            }

            return successfulUpdate;
        }

        /// <summary>
        /// Returns the active respirator with its Parent loaded, or null when the id is absent or
        /// archived. Manufacturer is not included.
        /// </summary>
        internal async Task<Respirator>?GetByEntity(int id, CancellationToken ct)
        {
            return await DbContext.Respirators.Where(r => r.Id == id)
                .Where(r => r.DeletedDate == null)
                .Include(r => r.Parent)
                .FirstOrDefaultAsync(ct);
        }

        /// <summary>
        /// Same filter as GetByEntity, but also loads Manufacturer.
        /// </summary>
        internal async Task<Respirator>? GetByEntityWithManufacturer(int id, CancellationToken ct)
        {
            return await DbContext.Respirators.Where(r => r.Id == id)
                .Where(r => r.DeletedDate == null)
                .Include(r => r.Parent)
                .Include(r => r.Manufacturer)
                .FirstOrDefaultAsync(ct);
        }

        /// <summary>
        /// Always returns a RespiratorModel, never null. When the row is missing, archived, owned
        /// by another tenant or has a null tenant, the result is an empty model with Id 0. Shared
        /// null-tenant respirators therefore cannot be read here, even with tenantId null.
        /// </summary>
        public async Task<RespiratorModel>? GetByModel(int? tenantId, int id, CancellationToken ct)
        {
            var respirator = await GetByEntity(id, ct);
            
            var result = new RespiratorModel();
            if (respirator?._tenantId != null && respirator?._tenantId == tenantId)
            {
                result.Id = respirator.Id;
                result._tenantId = tenantId;
                result.Model = respirator.Model;
                result.Style = respirator.Style;
                result.Description = respirator.Description;
                result.FitFactorPassLevel = respirator.FitFactorPassLevel;
                result.N95 = respirator.N95;
                result.ManufacturerId = respirator.ManufacturerId;
                result.ImageFileId = respirator.ImageFileId;
                result.ParentId = respirator.ParentId;
                result.ApprovalNIOSH = respirator.ApprovalNIOSH;
                // GetByEntity does not include Manufacturer, so the name is copied only if that
                // navigation is already loaded in the context; otherwise Manufacturer stays an
                // empty object.
                result.Manufacturer = new();
                if (respirator.Manufacturer != null)
                {
                    result.Manufacturer.Id = respirator.ManufacturerId;
                    result.Manufacturer.Name = respirator.Manufacturer.Name;
                    result.Manufacturer._tenantId = tenantId;
                }
            }
            return result;
        }

        /// <summary>
        /// Matches manufacturer id, model and tenant exactly, archived rows included, and returns
        /// an empty model when nothing matches. Manufacturer is not included in the query, so rm
        /// holds data only when that navigation was already loaded.
        /// </summary>
        public async Task<RespiratorModel>? GetByModel(int? tenantId, RespiratorManufacturerModel manufacturer, string model, CancellationToken ct)
        {
            // Retrieve the respirator based on the model, manufacturer, and tenant ID
            var respirator = await DbContext.Respirators
                .Where(r => r.ManufacturerId == manufacturer.Id && r.Model == model && r._tenantId == tenantId)
                .FirstOrDefaultAsync(ct);
            // Map the retrieved respirator to a RespiratorModel object
            var respiratorModel = new RespiratorModel();
            if (respirator != null)
            {
                respiratorModel.Id = respirator.Id;
                respiratorModel.Model = respirator.Model;
                respiratorModel.Style = respirator.Style;
                respiratorModel.Description = respirator.Description;
                respiratorModel.FitFactorPassLevel = respirator.FitFactorPassLevel;
                respiratorModel.N95 = respirator.N95;
                respiratorModel.ManufacturerId = respirator.ManufacturerId;
                respiratorModel.ImageFileId = respirator.ImageFileId;
                respiratorModel.ParentId = respirator.ParentId;
                respiratorModel._tenantId = respirator._tenantId;
                
                var rm = new RespiratorManufacturerModel();
                if (respirator.Manufacturer != null)
                {
                    rm.Id = respirator.Manufacturer.Id;
                    rm._tenantId = respirator.Manufacturer._tenantId;
                    rm.Name = respirator.Manufacturer.Name;
                }
                respiratorModel.Manufacturer = rm;
            }

            return respiratorModel;
        }

        /// <summary>
        /// Unlike the model overload, the model text is compared after trimming and lowercasing
        /// both sides, so " N95-Mask " finds "n95-mask". Rows with a null Model never match, and
        /// archived rows are included.
        /// </summary>
        internal async Task<Respirator>? GetByEntity(int? tenantId, RespiratorManufacturer manufacturer, string model, CancellationToken ct)
        {
            return await DbContext.Respirators.Where(r => r.ManufacturerId == manufacturer.Id && r.Model != null && r.Model.Trim().ToLower() == model.Trim().ToLower() && r._tenantId == tenantId)
                .FirstOrDefaultAsync(ct);
        }

        /// <summary>
        /// Active respirators owned by exactly this tenant, with manufacturers loaded; a null
        /// tenantId yields only the shared rows.
        /// </summary>
        internal async Task<List<Respirator>>? ListOfEntity(int? tenantId, CancellationToken ct)
        {
            return await DbContext.Respirators
                .Where(r => r.DeletedDate == null && r._tenantId == tenantId)
                .Include(r => r.Manufacturer)
                .ToListAsync(ct);
        }

        /// <summary>
        /// Shared null-tenant rows plus the tenant's own, archived ones included. Called with null,
        /// both conditions reduce to the shared set.
        /// </summary>
        internal async Task<List<Respirator>>? ListOfDefaultEntity(int? tenantId, CancellationToken ct)
        {
            return await DbContext.Respirators
                .Where(r => r._tenantId == null || r._tenantId == tenantId)
                .Include(r => r.Manufacturer)
                .ToListAsync(ct);
        }

        // ==============================
        // Model methods
        // ==============================

        public async Task<List<ImportRespiratorsModel>>? ListOfImportModel(int? tenantId, CancellationToken ct)
        {
            // Flattens each active respirator of the tenant into the import shape. The nested
            // Manufacturer is always present and stays empty when the entity has none.
            var respirators = await ListOfEntity(tenantId, ct);
            var result = new List<ImportRespiratorsModel>();
            foreach (var respirator in respirators)
            {
                var resultRespirator = new ImportRespiratorsModel();
                resultRespirator.ManufacturerId = respirator.Id;
                resultRespirator.Model = respirator.Model;
                resultRespirator.Style = respirator.Style;
                resultRespirator.Description = respirator.Description;
                resultRespirator.FitFactorPassLevel = respirator.FitFactorPassLevel;
                resultRespirator.N95 = respirator.N95;
                resultRespirator.ManufacturerId = respirator.ManufacturerId;
                resultRespirator.ImageFileId = respirator.ImageFileId;
                resultRespirator.Manufacturer = new();
                if (respirator.Manufacturer != null)
                {
                    resultRespirator.Manufacturer.Id = respirator.Manufacturer.Id;
                    resultRespirator.Manufacturer.Name = respirator.Manufacturer.Name;
                    resultRespirator.Manufacturer._tenantId = respirator.Manufacturer._tenantId;
                }
                result.Add(resultRespirator);
            }
            return result;
        }

        /// <summary>
        /// Each active respirator of the tenant becomes a RespiratorModel that carries ParentId and
        /// ApprovalNIOSH. Manufacturer is always non-null and empty when the entity has none.
        /// </summary>
        public async Task<List<RespiratorModel>>? ListOfModel(int? tenantId, CancellationToken ct)
        {
            var respirators = await ListOfEntity(tenantId, ct);
            var result = new List<RespiratorModel>();
            foreach (var respirator in respirators)
            {
                var resultRespirator = new RespiratorModel();
                resultRespirator.Id = respirator.Id;
                resultRespirator.ManufacturerId = respirator.ManufacturerId;
                resultRespirator.Model = respirator.Model;
                resultRespirator.Style = respirator.Style;
                resultRespirator.Description = respirator.Description;
                resultRespirator.FitFactorPassLevel = respirator.FitFactorPassLevel;
                resultRespirator.N95 = respirator.N95;
                resultRespirator.ImageFileId = respirator.ImageFileId;
                resultRespirator.ApprovalNIOSH = respirator.ApprovalNIOSH;
                resultRespirator.ParentId = respirator.ParentId;
                resultRespirator.Manufacturer = new();
                if ( respirator.Manufacturer != null)
                {
                    resultRespirator.Manufacturer.Name = respirator.Manufacturer.Name; 
                    resultRespirator.Manufacturer.Id = respirator.Manufacturer.Id;
                    resultRespirator.Manufacturer._tenantId = respirator.Manufacturer._tenantId;
                }
                result.Add(resultRespirator);
            }
            return result;
        }

        /// <summary>
        /// Soft-deleted rows of this tenant: the inverse of ListOfEntity's DeletedDate filter.
        /// </summary>
        internal async Task<List<Respirator>>? ArchivedListOfEntity(int? tenantId, CancellationToken ct)
        {
            return await DbContext.Respirators
                .Where(r => r.DeletedDate != null && r._tenantId == tenantId)
                .Include(r => r.Manufacturer)
                .ToListAsync(ct);
        }

        /// <summary>
        /// Maps archived rows to SelectRespiratorModel; the manufacturer's id arrives only through
        /// the nested Manufacturer object.
        /// </summary>
        public async Task<List<SelectRespiratorModel>>? ArchivedListOfModel(int? tenantId, CancellationToken ct)
        {
            var respirators = await ArchivedListOfEntity(tenantId, ct);
            var result = new List<SelectRespiratorModel>();
            foreach (var respirator in respirators)
            {
                var resultRespirator = new SelectRespiratorModel();
                resultRespirator.Id = respirator.Id;
                resultRespirator.Model = respirator.Model;
                resultRespirator.Style = respirator.Style;
                resultRespirator.Description = respirator.Description;
                resultRespirator.FitFactorPassLevel = respirator.FitFactorPassLevel;
                resultRespirator.N95 = respirator.N95;
                resultRespirator.ApprovalNIOSH = respirator.ApprovalNIOSH;
                resultRespirator.Manufacturer = new();
                if (respirator.Manufacturer != null)
                {
                    resultRespirator.Manufacturer.Name = respirator.Manufacturer.Name;
                    resultRespirator.Manufacturer.Id = respirator.Manufacturer.Id;
                    resultRespirator.Manufacturer._tenantId = respirator.Manufacturer._tenantId;
                }
                result.Add(resultRespirator);
            }

            return result;
        }

        // ==============================
        // Other methods
        // ==============================

        public async Task<bool> Delete(int id, CancellationToken ct)
        {
            // Hard delete of an active row by id, with no tenant check. Archived rows are not
            // found by GetByEntity and give false.
            var respirator = await GetByEntity(id, ct);
            if (respirator != null)
            {
                DbContext.Respirators.Remove(respirator);
                await DbContext.SaveChangesAsync(ct);
                return true;
            }
            return false;
        }

        // ----------------------------------------------------------------
        // Respirator Manufacturer
        // ----------------------------------------------------------------

        // ==============================
        // Entity methods
        // ==============================
        internal async Task<int> CreateManufacturerEntity(RespiratorManufacturer manufacturer, CancellationToken ct)
        {
            // No name or tenant duplicate check is made, so repeated calls add separate
            // manufacturers with the same name.
            await DbContext.RespiratorManufacturers.AddAsync(manufacturer, ct);
            await DbContext.SaveChangesAsync(ct);

            // The key assigned by SaveChangesAsync.
            return manufacturer.Id;
        }

        /// <summary>
        /// Writes the new key back into model.Id as well as returning it; ImportRespiratorsList
        /// uses the returned value.
        /// </summary>
        public async Task<int> CreateManufacturerModel(RespiratorManufacturerModel model, CancellationToken ct)
        {
            var entity = new RespiratorManufacturer()
            {
                Name = model.Name,
                _tenantId = model._tenantId
            };
            model.Id = await CreateManufacturerEntity(entity, ct);
            return model.Id;
        }

        /// <summary>
        /// Same whole-row update as UpdateEntity, applied to a manufacturer.
        /// </summary>
        internal async Task<bool> UpdateManufacturerEntity(RespiratorManufacturer manufacturer, CancellationToken ct)
        {
            DbContext.Entry(manufacturer).State = EntityState.Modified;
            await DbContext.SaveChangesAsync(ct);
            return true;
        }

        /// <summary>
        /// The tenant must match exactly, so shared null-tenant manufacturers can be renamed only
        /// with a null tenantId. Only Name changes.
        /// </summary>
        public async Task<bool> UpdateManufacturerModel(int? tenantId, RespiratorManufacturerModel model, CancellationToken ct)
        {
            var manufacturer = await GetManufacturerEntity(model.Id, ct);
            if (manufacturer == null || manufacturer._tenantId != tenantId)
            {
                return false;
            }
            manufacturer.Name = model.Name;
            return await UpdateManufacturerEntity(manufacturer, ct);
        }

        /// <summary>
        /// FindAsync returns an already tracked instance without querying when one exists.
        /// DeletedDate is not checked, so soft-deleted manufacturers are returned too.
        /// </summary>
        internal async Task<RespiratorManufacturer?> GetManufacturerEntity(int id, CancellationToken ct)
        {
            return await DbContext.RespiratorManufacturers.FindAsync(new object[] { id }, ct);
        }

        /// <summary>
        /// Shared manufacturers with a null tenant are visible to any tenant. Another tenant's
        /// manufacturer or a missing id yields an empty model with Id 0 rather than null.
        /// </summary>
        public async Task<RespiratorManufacturerModel?> GetManufacturerModel(int? tenantId, int id, CancellationToken ct)
        {
            var result = new RespiratorManufacturerModel();
            var manufacturer = await GetManufacturerEntity(id, ct);
            if (manufacturer == null || (manufacturer._tenantId != null && manufacturer._tenantId != tenantId))
            {
                return result;
            }
            result.Id = manufacturer.Id;
            result.Name = manufacturer.Name;
            result._tenantId = manufacturer._tenantId;
            return result;
        }

        /// <summary>
        /// Matches the name ignoring case and surrounding spaces, across all tenants and deleted
        /// rows. With several matches, the first row the database returns is used.
        /// </summary>
        internal async Task<RespiratorManufacturer> GetManufacturerByNameEntity(string name, CancellationToken ct)
        {
            return await DbContext.RespiratorManufacturers
                .Where(rm => rm.Name != null && rm.Name.Trim().ToLower() == name.Trim().ToLower())
                .FirstOrDefaultAsync(ct);
        }

        /// <summary>
        /// Returns an empty model, not null, when no name matches.
        /// </summary>
        public async Task<RespiratorManufacturerModel?> GetManufacturerByNameModel(string name, CancellationToken ct)
        {
            var result = new RespiratorManufacturerModel();
            var manufacturer = await GetManufacturerByNameEntity(name, ct);
            if (manufacturer == null)
            {
                return result;
            }
            result.Name = manufacturer.Name;
            result.Id = manufacturer.Id;
            result._tenantId = manufacturer._tenantId;
            return result;
        }

        /// <summary>
        /// Filters on deletion and tenant only: returns non-deleted manufacturers that are shared
        /// or owned by the tenant.
        /// </summary>
        internal async Task<List<RespiratorManufacturer>> ListManufacturersByName(int? tenantId, CancellationToken ct)
        {
            return await DbContext.RespiratorManufacturers
                .Where(rm => rm.DeletedDate == null && (rm._tenantId == null || rm._tenantId == tenantId))
                .ToListAsync(ct);
        }

        /// <summary>
        /// Maps that list one to one, in whatever order the database returned.
        /// </summary>
        public async Task<List<RespiratorManufacturerModel>> ListManufacturersByModel(int? tenantId, CancellationToken ct)
        {
            var manufacturers = await ListManufacturersByName(tenantId, ct);
            var result = new List<RespiratorManufacturerModel>();
            foreach (var manufacturer in manufacturers)
            {
                var resultManufacturer = new RespiratorManufacturerModel();
                resultManufacturer.Name = manufacturer.Name;
                resultManufacturer.Id = manufacturer.Id;
                resultManufacturer._tenantId = manufacturer._tenantId;
                result.Add(resultManufacturer);
            }

            return result;
        }

        /// <summary>
        /// Loads every manufacturer and moves any with a non-null tenant other than 1 to tenant 1,
        /// saving each change with its own SaveChangesAsync. Null-tenant shared rows are left
        /// alone.
        /// </summary>
        public async Task UpdateManufacturersTenantId(CancellationToken ct = default)
        {
            var manufacturersToUpdate = await DbContext.RespiratorManufacturers.ToListAsync(ct);
            foreach (var manufacturer in manufacturersToUpdate)
            {
                if (manufacturer._tenantId != null && manufacturer._tenantId != 1)
                {
                    manufacturer._tenantId = 1;
                    await UpdateManufacturerEntity(manufacturer, ct);
                }
            }
        }

        /// <summary>
        /// Removes the manufacturer found by the trimmed, case-insensitive name lookup regardless
        /// of tenant, and returns false when none matches.
        /// </summary>
        public async Task<bool> DeleteManufacturer(string name, CancellationToken ct)
        {
            var manufacturer = await GetManufacturerByNameEntity(name, ct);
            if (manufacturer != null)
            {
                DbContext.RespiratorManufacturers.Remove(manufacturer);
                await DbContext.SaveChangesAsync(ct);
                return true;
            }
            return false;
        }

        // ----------------------------------------------------------------
        // Respirator Helper Methods
        // ----------------------------------------------------------------

        // Check Duplicate
        private async Task<bool> IsDuplicateRespirator(string model, int manufacturerId, int? tenantId, bool? N95, string? style)
        {
            // Check if a matching respirator exists
            var respirator = (await DbContext.Respirators
                .Where(r =>
                    r.Model == model &&
                    r.ManufacturerId == manufacturerId &&
                    r._tenantId == tenantId &&
                    r.N95 == N95 &&
                    r.DeletedDate == null)
                .ToListAsync())
                .FirstOrDefault(r => string.Equals(r.Style, style, StringComparison.OrdinalIgnoreCase));

            // Style is compared only after ToListAsync, in memory, because the string.Equals
            // overload with StringComparison is applied client-side. So "Cup" and "cup" count as
            // the same style, and a null style matches only a null style.
            if (respirator != null)
            {
                return true;
            }
            return false;
        }

        // Respirator Archive/Delete related methods

        public async Task Archive(int? tenantId, int id, CancellationToken ct)
        {
            // Soft delete: sets DeletedDate to the current local time with its offset. Returns
            // silently, with no signal to the caller, when the row is missing, already archived or
            // owned by another tenant.
            DateTimeOffset currentDate = DateTimeOffset.Now;
            Respirator respirator = await GetByEntity(id, ct);
            if (respirator == null || respirator._tenantId != tenantId)
            {
                return;
            }
            respirator.DeletedDate = currentDate;
            await UpdateEntity(respirator, ct);
        }

        /// <summary>
        /// Finds a row by exact model, manufacturer and tenant regardless of DeletedDate and clears
        /// its DeletedDate. An active row is simply saved again and its id returned. With several
        /// matches, only the first one returned is restored.
        /// </summary>
        public async Task<int?> UnArchiveRespirator(string model, int manufacturerId, int? tenantId, CancellationToken ct)
        {
            var respirator = await DbContext.Respirators
                .Where(r =>
                    r.Model == model &&
                    r.ManufacturerId == manufacturerId &&
                    r._tenantId == tenantId)
                .FirstOrDefaultAsync();
            if (respirator != null)
            {
                if (respirator._tenantId != tenantId)
                {
                    return null;
                }
                respirator.DeletedDate = null;
                await UpdateEntity(respirator, ct);
                return respirator.Id;
            }
            return null;
        }
        /// <summary>
        /// Restores by id alone, with no tenant check; returns null only when no row has the id.
        /// </summary>
        public async Task<int?> UnArchiveRespirator(int id, CancellationToken ct)
        {
            var respirator = await DbContext.Respirators
                .Where(r =>
                    r.Id == id)
                .FirstOrDefaultAsync();
            if (respirator != null)
            {
                respirator.DeletedDate = null;
                await UpdateEntity(respirator, ct);
                return respirator.Id;
            }
            return null;
        }

        /// <summary>
        /// Looks at the first row matching model, manufacturer and tenant and returns true only if
        /// that row has a DeletedDate. If an active and an archived copy both exist, the answer
        /// depends on which row the database returns first.
        /// </summary>
        public async Task<bool> isArchived(string model, int manufacturerId, int? tenantId, CancellationToken ct)
        {
            var respirator = await DbContext.Respirators
                .Where(r =>
                    r.Model == model &&
                    r.ManufacturerId == manufacturerId &&
                    r._tenantId == tenantId)
                .FirstOrDefaultAsync();
            if (respirator != null)
            {
                if (respirator.DeletedDate.HasValue) {
                    return true;
                }
                return false;
            }
            return false;

        }

        /// <summary>
        /// Archiving must come first: the duplicate check ignores archived rows, so with the
        /// original still active an unchanged copy would match it and CreateFromModel would return
        /// null. The new row takes model._tenantId, not tenantId, and ParentId links it to the
        /// original. If Archive does nothing, the copy is still attempted.
        /// </summary>
        public async Task<int?> copyRespirator(int? tenantId, RespiratorModel model, CancellationToken ct)
        {
            // Create a new RespiratorModel with the same properties as the original model
            await Archive(tenantId, model.Id, ct);
            model.ParentId = model.Id;
            return await CreateFromModel(model, ct);
        }

        /// <summary>
        /// Copies run one after another and each result is discarded, so a duplicate or null copy
        /// is not reported to the caller.
        /// </summary>
        public async Task copyRespiratorsList(int? tenantId, List<RespiratorModel> respirators, CancellationToken ct)
        {
            foreach (var respirator in respirators)
            {
                await copyRespirator(tenantId, respirator, ct);

            }
            return;
        }

        /// <summary>
        /// Same hard delete as Delete: active rows only, no tenant check.
        /// </summary>
        public async Task<bool> DeleteRespirator(int id, CancellationToken ct)
        {
            var respirator = await GetByEntity(id, ct);
            if (respirator != null)
            {
                DbContext.Respirators.Remove(respirator);
                await DbContext.SaveChangesAsync(ct);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs only for a tenant with no respirators at all, archived ones included; otherwise it
        /// returns an empty list. Copies each shared null-tenant respirator into the tenant and
        /// returns the models. A model's Id holds the new key when its copy was created.
        /// </summary>
        public async Task<List<RespiratorModel>> makeCopyOfDefaultRespirators(int? tenantId, int orgId, CancellationToken ct)
        {
            if (await DbContext.Respirators.Where(r => r._tenantId == tenantId).CountAsync() != 0)
            {
                return new List<RespiratorModel>();
            }
            // With null, ListOfDefaultEntity returns only shared rows, archived ones included.
            var defaultRespirators = await ListOfDefaultEntity(null, ct);
            var newRespirators = new List<RespiratorModel>();
            foreach (var respirator in defaultRespirators)
            {
                // Id starts as the shared row's id so copyRespirator can archive that source and
                // use it as ParentId; CreateFromModel then overwrites Id with the new key. The
                // ParentId set here is replaced by copyRespirator.
                var newRespirator = new RespiratorModel
                {
                    Id = respirator.Id,
                    Model = respirator.Model,
                    Style = respirator.Style,
                    Description = respirator.Description,
                    FitFactorPassLevel = respirator.FitFactorPassLevel,
                    N95 = respirator.N95,
                    ManufacturerId = respirator.ManufacturerId,
                    ImageFileId = respirator.ImageFileId,
                    _tenantId = tenantId,
                    ApprovalNIOSH = respirator.ApprovalNIOSH,
                    ParentId = respirator.ParentId
                };
                var manufacturer = new RespiratorManufacturerModel();
                if (respirator.Manufacturer != null)
                {
                    manufacturer.Id = respirator.Manufacturer.Id;
                    manufacturer._tenantId = tenantId;
                    manufacturer.Name = respirator.Manufacturer.Name;
                }
                newRespirator.Manufacturer = manufacturer;
                newRespirators.Add(newRespirator);
            }
            // Passing null as the tenant lets Archive match the null-tenant sources, so each
            // shared source gets a DeletedDate while its copy is created under the model's
            // tenantId. For a second tenant the sources are already archived: Archive skips them,
            // and the copies are still created.
            await copyRespiratorsList(null, newRespirators, ct);
            return newRespirators;
        }

        /// <summary>
        /// A tenant's first call finds no marker, writes the six default sizes plus the marker
        /// (seven rows) and returns the six defaults. Sizes the tenant already had stay stored but
        /// are missing from that result. Later calls return all stored values with the marker
        /// removed.
        /// </summary>
        public async Task<List<string>> GetRespiratorSizes(int? tenantId, CancellationToken ct)
        {
            var sizes = await DbContext.RespiratorSizes
                .Where(r => r._tenantId == tenantId)
                .Select(s => s.Value)
                .ToListAsync();
            if (!sizes.Contains(SpecialRespiratorSize))
            {
                await DbContext.RespiratorSizes.AddRangeAsync(
                    DefaultRespiratorSizes.Select(s => new RespiratorSize { _tenantId = tenantId, Value = s })
                );
                await DbContext.RespiratorSizes.AddAsync(
                    new RespiratorSize { _tenantId = tenantId, Value = SpecialRespiratorSize }
                );
                await DbContext.SaveChangesAsync(ct);
                sizes = DefaultRespiratorSizes.ToList();
            }
            else {
                // List.Remove drops only the first marker entry.
                sizes.Remove(SpecialRespiratorSize);
            }
            return sizes;
        }

        /// <summary>
        /// No duplicate check is made: adding an existing value stores a second row, and
        /// DeleteRespiratorSize removes such rows one per call.
        /// </summary>
        public async Task AddRespiratorSize(string size, int? tenantId, CancellationToken ct)
        {
            var respiratorSize = new RespiratorSize
            {
                Value = size,
                _tenantId = tenantId
            };
            await DbContext.RespiratorSizes.AddAsync(respiratorSize);
            await DbContext.SaveChangesAsync(ct);
        }

        public async Task<bool> DeleteRespiratorSize(string size, int? tenantId, CancellationToken ct)
        {
            // Take(1) limits ExecuteDeleteAsync, which runs directly in the database without
            // change tracking, to one matching row. The method returns true when a row was
            // deleted.
            var rowsAffected = await DbContext.RespiratorSizes
                .Where(r => r._tenantId == tenantId && r.Value == size)
                .Take(1)
                .ExecuteDeleteAsync(ct);
            await DbContext.SaveChangesAsync(ct);
            return rowsAffected != 0;
        }

    }


}
