/*
 * Maps between Region entities and SelectRegionModel objects and stores them through the inherited
 * DbContext. Each public method copies Id, Name and ExternalCode by hand between model and entity.
 * It then hands the storage work to an internal counterpart that works on DbContext.Regions. Every
 * write saves at once, so each call is its own unit of work.
 */
using Domain.Entities;
using Domain.Models.Region;
using Microsoft.EntityFrameworkCore;
using SharedLib;
using System.Security.Claims;

namespace Domain.Services
{
    public class RegionService: BaseService 
    {
        public RegionService(MelnelixBaseDbContext context, AutoMapper.Mapper mapper) : base(context, mapper)
        {
        }

       
        /// <summary>
        /// The key is read after SaveChangesAsync because EF Core fills a store-generated Id on the
        /// tracked entity only once the insert has run.
        /// </summary>
        internal async Task<int> CreateEntity(Region region, CancellationToken ct)
        {
            await DbContext.Regions.AddAsync(region, ct);
            await DbContext.SaveChangesAsync(ct);
            return region.Id;
        }


        /// <summary>
        /// Any Id already on the incoming model is ignored for the insert and then overwritten with
        /// the new key, and the same model object is returned.
        /// </summary>
        public async Task<SelectRegionModel> CreateFromModel(SelectRegionModel regionModel, CancellationToken ct)
        {
            Region region = new Region();
            region.Name = regionModel.Name;
            region.ExternalCode = regionModel.ExternalCode;
            regionModel.Id = await CreateEntity(region, ct);

            return regionModel;
        }

        internal async Task<bool> UpdateEntity(Region region, CancellationToken ct)
        {
            // Marking the entity Modified makes EF Core write every mapped column, not only the
            // ones that changed.
            DbContext.Entry(region).State = EntityState.Modified;
            await DbContext.SaveChangesAsync(ct);

            return true;
        }

        public async Task<bool> UpdateFromModel(SelectRegionModel regionModel, CancellationToken ct)
        {

            // The method returns true whether or not a region with that Id exists; a missing
            // region is skipped without any write.
            var Entity = await GetEntity(regionModel.Id!, ct);
            if (Entity != null)
            {

                Entity.Name = regionModel.Name;
                Entity.ExternalCode = regionModel.ExternalCode;
               await UpdateEntity(Entity, ct);
            }

            return true;
        }


        internal async Task<Region?> GetEntity(int id, CancellationToken ct)
        {
            return await DbContext.Regions.FirstOrDefaultAsync(r => r.Id == id, ct);


        }


        
        public async Task<SelectRegionModel> GetModel(int id, CancellationToken ct)
        {

            // When no region matches, a blank model with a default Id and unset fields is returned
            // instead of null.
            var Result = await GetEntity(id, ct);
            SelectRegionModel regionModel = new SelectRegionModel();

            if (Result != null)
            {
                regionModel.Id = Result.Id;
                regionModel.Name = Result.Name;
                regionModel.ExternalCode = Result.ExternalCode;
            }
            return regionModel;
        }


        internal async Task<List<Region>?> ListEntity(CancellationToken ct)
        {
            return await DbContext.Regions.ToListAsync(ct);
        }

        public async Task<List<SelectRegionModel>?> ListOfModel(CancellationToken ct)
        {
            var Result = await ListEntity(ct);
            List<SelectRegionModel> returnlist = new List<SelectRegionModel>();

            foreach (Region region in Result)
            {
                SelectRegionModel model = new SelectRegionModel();
                model.Name = region.Name;
                model.Id = region.Id;
                model.ExternalCode = region.ExternalCode;

                returnlist.Add(model);
            }
            return returnlist;
        }
    }
}
