namespace EULAFormLib.Tests;

/// <summary>
/// The child process of each test: runs the example program, and when a dialog opens, prints what it
/// shows and presses the button named on the command line (Accept, Reject or Close) through its controls.
/// </summary>
public static class Driver
{
    [STAThread]
    public static void Main(string[] args)
    {
        var handled = new HashSet<Form>();
        var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && handled.Add(f)).ToList())
            {
                if (form is EULAForm)
                {
                    Console.WriteLine($"dialog: {form.Controls["richTextBox1"].Text} [{form.Controls["RejectButton"].Text}] [{form.Controls["AcceptButton"].Text}]");
                    if (args[0] == "Close")
                        form.Close();
                    else
                        ((Button)form.Controls[args[0] + "Button"]).PerformClick();
                }
                else
                {
                    Console.WriteLine($"message box: {form.Text}");
                    form.Close();
                }
            }
        };
        timer.Start();
        EULAFormExample.Program.Main();
    }
}
