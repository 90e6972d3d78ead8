// Stand-in for the Windows Forms save dialog, which exists only on Windows: on the host (stubs/host) no dialog is
// shown; ShowDialog answers OK with the proposed file name in the user's Downloads folder, as a browser saves a
// download. Only the members the program calls, on the classes that declare them.
namespace System.Windows.Forms;

public enum DialogResult { None, OK, Cancel }

public abstract class CommonDialog : IDisposable
{
    public DialogResult ShowDialog() => RunDialog() ? DialogResult.OK : DialogResult.Cancel;

    protected abstract bool RunDialog();

    public void Dispose() { }
}

public abstract class FileDialog : CommonDialog
{
    public string Title { get; set; } = "";
    public string Filter { get; set; } = "";
    public string DefaultExt { get; set; } = "";
    public string FileName { get; set; } = "";
}

public sealed class SaveFileDialog : FileDialog
{
    protected override bool RunDialog()
    {
        var downloads = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        FileName = Path.Combine(Directory.CreateDirectory(downloads).FullName, Path.GetFileName(FileName));
        return true;
    }
}
