using EULAFormLib;

namespace EULAFormExample;

public static class Program
{
    [STAThread]
    public static void Main()
    {
        // Shows the licence dialog unless it was accepted before; a Reject ends the process here.
        EULAForm.OpenIfNeeded();
        Console.WriteLine("EULA accepted, the program goes on.");
    }
}
