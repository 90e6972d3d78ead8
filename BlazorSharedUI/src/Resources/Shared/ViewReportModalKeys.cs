/*
 * Holds the title and wait message for viewing a report; the class is internal to this assembly.
 */
namespace BlazorSharedUI.Resources.Shared;
internal class ViewReportModalKeys
{
    public const string ModalTitle = "ViewReport";
    public const string ModalBody = "The report will be avaliable to view momentarily";
}
