/*
 * Gives any value an IsNotNull test that is true unless the value is null, so it is always true
 * for non-nullable structs.
 */
namespace Domain
{
    public static class ObjectExtensions
    {
        public static bool IsNotNull<T>(this T obj)
        {
            return obj != null;
        }
    }
}
