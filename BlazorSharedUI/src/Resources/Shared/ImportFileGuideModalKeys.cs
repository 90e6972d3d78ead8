/*
 * Holds the guide's header plus a heading and a help key for each of three file kinds: CSV, MFDB
 * and Access.
 */
namespace BlazorSharedUI.Resources.Shared;

public class ImportFileGuideModalKeys
{
    public const string Header = "Import File Guide";
    public const string CSVFiles = "CSV Files";
    public const string CSVHelp = "CSV Help";
    public const string MFDBFiles = "MFDB Files";
    public const string MFDBHelp = "MFDB Help";
    public const string AccessFiles = "Access Files";
    public const string AccessHelp = "Access Help";
}
