/*
 * Declares an empty public class with no members or behaviour of its own.
 */
namespace BlazorSharedUI;

public class SharedResource
{
}
