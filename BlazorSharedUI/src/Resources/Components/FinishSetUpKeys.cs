/*
 * Two text constants: a finish-setup title and a start prompt.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class FinishSetUpKeys
    {
        public const string FinishSetUp = "Finish Setup";
        public const string ToStartUsing = "Start";
    }
}
