/*
 * Memberless marker attribute for classes, delegates, enums, interfaces and structs; the attribute
 * classes below carry it.
 */
namespace Microsoft.CodeAnalysis
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Struct)]
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
