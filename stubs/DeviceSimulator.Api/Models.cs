// Stand-in for the models of the device simulator's HTTP API (DeviceSimulator.Api), as SimulatedDevice and
// AppState use them. They travel as JSON with camel-case names.
namespace DeviceSimulator.Api;

/// <summary>A device the simulator hosts, told apart by its serial.</summary>
public class SimulatedDeviceInfo
{
    public string _dummySerial { get; set; } = "";
}

public class ProtocolModel
{
    public global::Api.Client.ProtocolAlgorithm Algorithm { get; set; }
    public int AmbientPurge { get; set; }
    public int AmbientSample { get; set; }
    public int MaskPurge { get; set; }
    public ICollection<ProtocolExerciseModel> Exercises { get; set; } = new List<ProtocolExerciseModel>();
}

public class ProtocolExerciseModel
{
    public string? Name { get; set; }
    public int MaskSample { get; set; }
    public string? AnimationKey { get; set; }
    public string? Description { get; set; }
    public int Order { get; set; }
}

public class MacroExercise
{
    public string? StatusMessage { get; set; }
    public int AmbientPurge { get; set; }
    public int AmbientSample { get; set; }
    public int MaskPurge { get; set; }
    public int MaskSample { get; set; }
}

/// <summary>Same values as RenneRix.Device.DeviceValve, which SimulatedDevice casts from.</summary>
public enum DeviceValve
{
    Respirator = 0,
    Ambient = 1
}

public class FData
{
    public double Density { get; set; }
    public int SampleCount { get; set; }
    public string? ErrorFlag { get; set; }
}

public class DBInfo
{
    public string? DeviceSerial { get; set; }
    public string? StoragePrefix { get; set; }
    public string? FileName { get; set; }
    public int Size { get; set; }
    /// <summary>The database's contents, base64.</summary>
    public string? Data { get; set; }
}

public class ProductInfo
{
    public string? ModelNumber { get; set; }
    public string? FirmwareVersion { get; set; }
    public string? SerialNumber { get; set; }
}
