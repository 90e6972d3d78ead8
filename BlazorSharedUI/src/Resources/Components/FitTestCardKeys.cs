/*
 * Text constants for a printable fit-test card, including upper-case field labels such as EXPIRES,
 * MFG, MODEL, SIZE, PROTOCOL and FF, plus print, email and view actions.
 */
namespace BlazorSharedUI.Resources.Components
{
    public class FitTestCardKeys
    {
        public const string PrintCard = "Print Card";
        public const string RespiratorFitTestCard = "Respirator Fit Test Card";
        public const string EXPIRES = "EXPIRES";
        public const string MFG = "MFG";
        public const string MODEL = "MODEL";
        public const string SIZE = "SIZE";
        public const string PROTOCOL = "PROTOCOL";
        public const string FF = "FF";
        public const string QNFT = "QNFT";
        public const string EmailCard = "Email Card";
        public const string ViewCard = "View Card";
    }
}
