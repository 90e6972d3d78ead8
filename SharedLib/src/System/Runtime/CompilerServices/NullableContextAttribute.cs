/*
 * Stores one byte flag for a class, method, struct, delegate or interface; only one is allowed per
 * target, and derived types do not inherit it.
 */
using Microsoft.CodeAnalysis;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Struct | AttributeTargets.Delegate |
        AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    [Embedded]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte s)
        {
            Flag = s;
        }
    }
}
