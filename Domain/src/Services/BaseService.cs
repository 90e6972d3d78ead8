/*
 * Holds the database context and AutoMapper instance that derived services use for queries and
 * mapping.
 */
using AutoMapper;

namespace Domain.Services
{
    public class BaseService
    {
        protected readonly MelnelixBaseDbContext DbContext;
        protected readonly Mapper mapper;
        public BaseService(MelnelixBaseDbContext context, Mapper mapper)
        {
            DbContext = context;
            this.mapper = mapper;
        }
    }
}
