/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace BlazorSharedUI;

internal class EnvironmentTypes
{
}
