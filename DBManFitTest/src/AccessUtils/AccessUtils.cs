/*
 * Defines two database context types that differ only in the boolean each passes to the
 * AccessSQLiteContext base constructor: true for the 802x context, false for the 803x one. Each
 * also has an overload that forwards caller-supplied DbContextOptions.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Taldetra;

namespace AccessUtils
{
    public class Teldevia802xConversionContext : AccessSQLiteContext
    {
        public Teldevia802xConversionContext(string path) : base(path, true)
        {
        }

        public Teldevia802xConversionContext (string path, DbContextOptions<AccessSQLiteContext> options) : base (path, options, true)
        {
        }
    }

    public class Teldevia803xConversionContext : AccessSQLiteContext
    {
        public Teldevia803xConversionContext(string path) : base(path, false)
        {
        }

        public Teldevia803xConversionContext (string path, DbContextOptions<AccessSQLiteContext> options) : base (path, options, false)
        {
        }
    }
}
