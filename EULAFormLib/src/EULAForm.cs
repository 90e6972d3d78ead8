using Microsoft.Win32;
using System.Diagnostics;

namespace EULAFormLib;

public partial class EULAForm : Form
{
    private const string KeyPath = @"SOFTWARE\Melnelix";
    private const string KeyName = "ACCEPTED_EULA";
    public EULAForm()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Write accepted EULA to registry
    /// </summary>
    /// <param name="isAcceptedEULA"></param>
    static void SetEULAKey(int isAcceptedEULA)
    {
        using RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath);
        // The value lives under the current user, so each Windows account must accept separately.
        key?.SetValue(KeyName, isAcceptedEULA, RegistryValueKind.DWord);
    }

    /// <summary>
    /// Reads accepted EULA value from registry
    /// </summary>
    /// <returns>true -> accepted, false -> rejected</returns>
    public static bool GetEULAKey()
    {
        using RegistryKey? key = Registry.CurrentUser.OpenSubKey(KeyPath);
        var ret = key?.GetValue(KeyName);
        // Only a DWORD equal to 1 counts as accepted; a missing key, a missing value, a value of
        // another type or any other number shows the dialog again.
        return ret is not null && ret is int i && i == 1 ? true : false;
    }

    /// <summary>
    /// Kill running process
    /// </summary>
    static private void KillApplication()
    {
        MessageBox.Show("You must accept the EULA license to use the AccuFIT software", "AccuFIT PC Software Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        // Kill ends the process at once without running normal shutdown, so nothing after this
        // call runs.
        Process.GetCurrentProcess().Kill();
    }
    public static void OpenIfNeeded()
    {
        // If Key is already accepted...skip
        if (GetEULAKey())
        {
            return;
        }

        // Closing the window without a button returns Cancel, so it is treated the same as Reject.
        if (new EULAForm().ShowDialog() == DialogResult.OK)
        {
            SetEULAKey(1);
            return; // success
        }

        KillApplication();
    }
}
