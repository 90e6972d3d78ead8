/*
 * Holds the instruction and create button keys for adding an operator.
 */
namespace BlazorSharedUI.Resources.Shared;
public class AddOperatorModalKeys
{
    public const string ToAddANewOperator = "To add a new operator";
    public const string CreateOperator = "CreateOperator";
}
