/*
 * Holds nullability flag bytes for a type, member, parameter or return value. The single-byte
 * constructor wraps its flag in a one-element array, and the array constructor stores the caller's
 * array itself, not a copy.
 */
using Microsoft.CodeAnalysis;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
        AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
        AllowMultiple = false, Inherited = false)]
    [Embedded]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte s)
        {
            NullableFlags = new[] { s };
        }

        public NullableAttribute(byte[] s)
        {
            NullableFlags = s;
        }
    }
}
