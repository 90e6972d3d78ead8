/*
 * Provides create, read, update and delete operations on RenneRix device records. It converts
 * between the entity and ManageDeviceModel with AutoMapper. Each write calls SaveChangesAsync at
 * once, so with the SQLite context it can also set the change marker.
 */
using AutoMapper;
using Domain.Entities;
using Domain.Models.Device;
using Domain.Services;
using Microsoft.EntityFrameworkCore;
using ThirdPartyIntegrations;

namespace Domain.Services
{
    public class RenneRixService : BaseService
    {
        public RenneRixService(MelnelixBaseDbContext context, Mapper mapper)
            : base(context, mapper)
        {

        }

        public async Task<ManageDeviceModel> Create(ManageDeviceModel device, CancellationToken ct)
        {
            var entity = mapper.Map<Entities.RenneRix>(device);
            await this.DbContext.RenneRixs.AddAsync(entity, ct);
            await this.DbContext.SaveChangesAsync(ct);
            // The result is mapped after saving, so it carries any key the database generated.
            return mapper.Map<ManageDeviceModel>(entity);
        }

        public async Task<bool> Update(ManageDeviceModel model, CancellationToken ct)
        {
            // The mapped entity is attached as Modified, so every column is written. If no row has
            // that key, EF Core throws DbUpdateConcurrencyException during the save, and otherwise
            // the method returns true.
            var entity = mapper.Map<Entities.RenneRix>(model);
            DbContext.Entry(entity).State = EntityState.Modified;
            await this.DbContext.SaveChangesAsync(ct);
            return true;
        }

        public async Task<ManageDeviceModel> Get(int id, CancellationToken ct)
        {
            // FindAsync returns an already tracked instance when there is one, before querying the
            // database.
            return mapper.Map<ManageDeviceModel>(await DbContext.RenneRixs.FindAsync(new object[] { id }, ct));
        }

        public async Task<ManageDeviceModel> Get(string serial, CancellationToken ct)
        {
            // Returns the first match for the serial number, with no ordering, when several
            // devices share it.
            return mapper.Map<ManageDeviceModel>(
                await DbContext.RenneRixs
                .Where(x => x.SerialNumber == serial)
                .FirstOrDefaultAsync(ct));
        }

        public async Task<List<ManageDeviceModel>> List(CancellationToken ct)
        {
            var data = await DbContext.RenneRixs.ToListAsync(ct);
            return mapper.Map<List<ManageDeviceModel>>(data);
        }
        /// <summary>
        /// Returns the tracked entity itself rather than a model, for use by other code in this
        /// assembly.
        /// </summary>
        internal async Task<RenneRix?> GetBySerialNumber(string serialNumber, CancellationToken ct)
        {
            return await DbContext.RenneRixs.Where(d => d.SerialNumber == serialNumber)
                .FirstOrDefaultAsync(ct);
        }

        /// <summary>
        /// Returns false when no device has that id.
        /// </summary>
        public async Task<bool> Delete(int id, CancellationToken ct)
        {
            var device = await DbContext.RenneRixs.FindAsync(new object[] { id }, ct);
            if (device != null)
            {
                DbContext.RenneRixs.Remove(device);
                await this.DbContext.SaveChangesAsync(ct);
                return true;
            }
            return false;
        }

    }
}
