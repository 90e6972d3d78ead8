/*
 * Creates, deletes and reads validation check records, converting between ValidationCheckModel and
 * the ValidationCheck entity with AutoMapper. Create stamps each record with a tenant. Records can
 * be listed by device or by tenant, and GetLatestCheck picks the newest check for a device.
 */
using AutoMapper;
using Domain.Entities;
using Domain.Models.ValidationCheck;
using Microsoft.EntityFrameworkCore;
using static Domain.Models.ValidationCheck.ValidationCheckModel;

namespace Domain.Services
{
    public class ValidationCheckService : BaseService
    {
        public ValidationCheckService(MelnelixBaseDbContext context, AutoMapper.Mapper mapper) : base(context, mapper)
        {
        }

        public async Task Create(ValidationCheckModel check, int? tenantId, CancellationToken ct)
        {
            var result = this.mapper.Map<Entities.ValidationCheck>(check);
            // The tenant is set after mapping, so whatever the mapping produced for _tenantId is
            // overwritten, and a null tenantId leaves the record without a tenant.
            result._tenantId = tenantId;
            await this.DbContext.ValidationChecks.AddAsync(result, ct);
            await this.DbContext.SaveChangesAsync(ct);
        }

        public async Task<bool> Delete(int id, CancellationToken ct)
        {
            var entity = await DbContext.ValidationChecks.FindAsync(new object[] { id }, ct);
            if (entity != null)
            {
                DbContext.ValidationChecks.Remove(entity);
                await DbContext.SaveChangesAsync(ct);
                return true; // Return true if entity was found and deleted
            }
            return false; // Return false if entity was not found
        }

        public async Task<ValidationCheckModel> GetLatestCheck(int deviceId, bool? PassFilter = null)
        {
            // Every matching row is loaded and then sorted by CheckDate in memory. A null
            // PassFilter skips the pass test, while true or false keeps only passed or only failed
            // checks. Checks with the same CheckDate have no set order.
            var entity = (await this.DbContext.ValidationChecks.Where(vc => vc.DeviceId == deviceId && (PassFilter == null || vc.Pass == PassFilter)).ToListAsync()).OrderByDescending(vc => vc.CheckDate).FirstOrDefault();

            if (entity != null)
            {
                return this.mapper.Map<ValidationCheckModel>(entity);
            }
            return null;
        }

        public async Task<List<ValidationCheckModel>> List(int deviceId)
        {

            var entities = await this.DbContext.ValidationChecks.Where(vc => vc.DeviceId == deviceId).ToListAsync();

            return this.mapper.Map<List<ValidationCheckModel>>(entities);
        }

        public async Task<List<ValidationCheckModel>> ListByTenant(int? tenantId)
        {
            // A null tenantId matches the rows whose _tenantId is null.
            var entities = await this.DbContext.ValidationChecks.Where(vc => vc._tenantId == tenantId).ToListAsync();
            return this.mapper.Map<List<ValidationCheckModel>>(entities);
        }
    }
}
