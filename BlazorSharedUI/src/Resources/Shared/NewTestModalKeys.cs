/*
 * Holds the title, instructions, person and respirator size keys for starting a new fit test.
 */
namespace BlazorSharedUI.Resources.Shared;
public class NewTestModalKeys
{
    public const string NewFitTest = "New Fit Test";
    public const string FillOutDetails = "Fill out the test details";
    public const string Person = "Person";
    public const string RespiratorSize = "Respirator Size";
}
