/*
 * Holds the export modal's heading, record info, full and clean copy options and export button
 * keys.
 */
namespace BlazorSharedUI.Resources.Shared;
public class ExportDataModalKeys
{
    public const string ExportData = "Export Data";
    public const string RecordsInfo = "Records Info";
    public const string FullCopyFitTests = "Full Copy FitTests";
    public const string CleanCopyFitTests = "Clean Copy FitTests";
    public const string Export = "Export";
}
