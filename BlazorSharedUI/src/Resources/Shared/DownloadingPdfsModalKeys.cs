/*
 * Holds the title and body keys for the document generation modal.
 */
namespace BlazorSharedUI.Resources.Shared;
public class DownloadingPdfsModalKeys
{
    public const string ModalTitle = "Generating Documents";
    public const string ModalBody = "Document Generation may take a moment";
}
