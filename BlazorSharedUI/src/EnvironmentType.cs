/*
 * Lists host environments; BlazorWasm and BlazorWASM are separate members that never compare
 * equal.
 */
namespace BlazorSharedUI
{
    public enum EnvironmentType
    {
        Web,
        BlazorNative,
        BlazorWasm,
        BlazorWASM,
        BlazorWeb,
        Cloud
    }
}
