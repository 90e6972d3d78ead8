/*
 * Module-level attribute whose constructor sets one integer Version; only one is allowed per
 * module, and it is not inherited.
 */
using Microsoft.CodeAnalysis;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    [Embedded]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int s)
        {
            Version = s;
        }
    }
}
