/*
 * Holds the same two values as FinishSetUpKeys, kept separate so that either can change on its
 * own.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class FinishSetUpOperatorKeys
    {
        public const string FinishSetUp = "Finish Setup";
        public const string ToStartUsing = "Start";
    }
}
