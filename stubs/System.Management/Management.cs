// Stand-in for the System.Management (WMI) package: off Windows the package only throws
// PlatformNotSupportedException. This answers the WMI queries the program makes from Linux's /sys:
// Win32_PnPEntity lists the USB serial ports with their VID/PID; any other class throws
// ManagementException, as WMI does for a class it does not know.
using System.Collections;
using System.Text.RegularExpressions;

namespace System.Management;

public class ManagementException : Exception
{
    public ManagementException(string message) : base(message) { }
}

public class PropertyData
{
    public string Name { get; init; } = "";
    public object? Value { get; init; }
}

public class ManagementObject
{
    readonly Dictionary<string, object?> values;

    public ManagementObject(Dictionary<string, object?> values)
    {
        this.values = new Dictionary<string, object?>(values, StringComparer.OrdinalIgnoreCase);
    }

    public object? this[string name] => values.TryGetValue(name, out var value) ? value : null;

    public IEnumerable<PropertyData> Properties => values.Select(v => new PropertyData { Name = v.Key, Value = v.Value });
}

public class ManagementObjectCollection : IEnumerable
{
    readonly List<ManagementObject> objects;

    public ManagementObjectCollection(List<ManagementObject> objects) => this.objects = objects;

    public int Count => objects.Count;

    public IEnumerator GetEnumerator() => objects.GetEnumerator();
}

public class ManagementObjectSearcher
{
    readonly string query;

    public ManagementObjectSearcher(string query) => this.query = query;

    public ManagementObjectSearcher(string scope, string query) => this.query = query;

    public ManagementObjectCollection Get()
    {
        var wmiClass = Regex.Match(query, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
        if (!wmiClass.Equals("Win32_PnPEntity", StringComparison.OrdinalIgnoreCase))
            throw new ManagementException("Invalid class " + wmiClass);
        return new ManagementObjectCollection(SerialPorts().ToList());
    }

    // Each /sys/class/tty entry whose device sits on a USB interface is a USB serial port; the
    // vendor and product ids are read from the USB device folder above the interface.
    static IEnumerable<ManagementObject> SerialPorts()
    {
        if (!Directory.Exists("/sys/class/tty"))
            yield break;
        foreach (var tty in Directory.GetDirectories("/sys/class/tty"))
        {
            var device = Path.Combine(tty, "device");
            if (!Directory.Exists(device))
                continue;
            var usb = new DirectoryInfo(device).ResolveLinkTarget(true) as DirectoryInfo;
            while (usb != null && !File.Exists(Path.Combine(usb.FullName, "idVendor")))
                usb = usb.Parent;
            if (usb == null)
                continue;
            string Read(string name) => File.Exists(Path.Combine(usb.FullName, name)) ? File.ReadAllText(Path.Combine(usb.FullName, name)).Trim() : "";
            var port = "/dev/" + Path.GetFileName(tty);
            yield return new ManagementObject(new Dictionary<string, object?>
            {
                ["Caption"] = $"{Read("product")} ({port})",
                ["DeviceID"] = $"USB\\VID_{Read("idVendor").ToUpperInvariant()}&PID_{Read("idProduct").ToUpperInvariant()}\\{Read("serial")}",
            });
        }
    }
}
