/*
 * Runs the EULA example under Mono in a child process, where Driver presses a button. The test
 * checks the printed output, the exit code, and the ACCEPTED_EULA value in the values.xml that
 * Mono keeps under the test's own home folder. Accept stores 1, and a second run shows no dialog.
 * Reject or Close shows the error box, ends with a non-zero code and stores nothing. A stored 0
 * brings the dialog back.
 */
using System.Diagnostics;
using System.Xml.Linq;
using Xunit;

namespace EULAFormLib.Tests;

/// <summary>
/// Each test runs the example program in a process of its own under Mono (a Reject ends the process), with a
/// home folder of its own, so that Mono's registry (~/.mono/registry) starts empty; Driver presses the buttons.
/// </summary>
public class EULAFormTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets a new folder and begins with no
    /// registry file.
    /// </summary>
    readonly string home = Path.Combine(Path.GetTempPath(), "eula-" + Guid.NewGuid().ToString("N"));
    const string Dialog = "dialog: End-User License Agreement text goes here. [Reject] [Accept]";
    const string GoesOn = "EULA accepted, the program goes on.";

    public EULAFormTests() => Directory.CreateDirectory(home);

    public void Dispose() => Directory.Delete(home, true);

    [Fact]
    public void AcceptStoresTheKeyAndTheNextRunShowsNoDialog()
    {
        var (exitCode, output) = RunExample("Accept");
        Assert.Equal(0, exitCode);
        Assert.Equal(Dialog + "\n" + GoesOn + "\n", output);
        Assert.Equal("1", StoredValue());

        (exitCode, output) = RunExample("Accept");
        Assert.Equal(0, exitCode);
        Assert.Equal(GoesOn + "\n", output);
    }

    [Theory]
    [InlineData("Reject")]
    [InlineData("Close")]
    public void RejectOrClosingShowsTheErrorAndEndsTheProcess(string press)
    {
        var (exitCode, output) = RunExample(press);
        Assert.NotEqual(0, exitCode);
        Assert.Equal(Dialog + "\nmessage box: AccuFIT PC Software Error\n", output);
        Assert.Null(StoredValue());
    }

    [Fact]
    public void AStoredValueOtherThanOneShowsTheDialogAgain()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ValuesFile));
        // The registry file is written by hand in the layout Mono reads, holding 0 for
        // ACCEPTED_EULA.
        File.WriteAllText(ValuesFile, "<values><value name=\"ACCEPTED_EULA\" type=\"int\">0</value></values>");

        var (exitCode, output) = RunExample("Accept");
        Assert.Equal(0, exitCode);
        Assert.Equal(Dialog + "\n" + GoesOn + "\n", output);
        Assert.Equal("1", StoredValue());
    }

    /// <summary>Where Mono keeps the values of HKCU\SOFTWARE\Melnelix in this test's home.</summary>
    string ValuesFile => Path.Combine(home, ".mono/registry/CurrentUser/software/melnelix/values.xml");

    /// <summary>The stored ACCEPTED_EULA, or null.</summary>
    string StoredValue()
    {
        return File.Exists(ValuesFile)
            ? XDocument.Load(ValuesFile).Root.Elements("value").FirstOrDefault(v => (string)v.Attribute("name") == "ACCEPTED_EULA")?.Value
            : null;
    }

    (int ExitCode, string Output) RunExample(string press)
    {
        // CodeBase is a file URI; LocalPath turns it into the path of the test assembly, which
        // Mono runs with the button name as its one argument.
        var start = new ProcessStartInfo("mono", $"\"{new Uri(typeof(Driver).Assembly.CodeBase).LocalPath}\" {press}")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        };
        start.EnvironmentVariables["HOME"] = home;
        using var process = Process.Start(start);
        // Reading starts before the wait so the child cannot block on a full output pipe; after
        // sixty seconds the process is killed and the output so far goes into the exception.
        var output = process.StandardOutput.ReadToEndAsync();
        if (!process.WaitForExit(60000))
        {
            process.Kill();
            throw new TimeoutException($"the example did not end: {output.Result}");
        }
        return (process.ExitCode, output.Result);
    }
}
