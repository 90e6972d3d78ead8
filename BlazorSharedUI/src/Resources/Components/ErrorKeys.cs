/*
 * Two text constants: a generic failure message and a reload hint.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class ErrorKeys
    {
        public const string SomethingWentWrong = "SomethingWentWrong";
        public const string TryReloading = "TryReloading";
    }
}
