// Stand-in for the device simulator's HTTP client (DeviceSimulator.Api.Client), the Test_* calls that
// SimulatedDevice and AppState make. Each call is JSON over HTTP to the simulator at the base URL its
// caller gives, for the simulated device with the serial it names:
//   GET  api/Test                                      -> [SimulatedDeviceInfo]
//   GET  api/Test/{serial}/IsSupportedReadDBCompression, IsSupportedWriteDB -> bool
//   GET  api/Test/{serial}/FData -> FData, DBList -> [DBInfo], BoardVersion -> int?, ProductInfo -> ProductInfo
//   POST api/Test/{serial}/Connect, Disconnect         (no body, no answer)
//   POST api/Test/{serial}/EnableRemote, DisableRemote, StartN95, StopN95, StopAction -> bool
//   POST api/Test/{serial}/ReadReport, RequestReport   -> string, a report line as the device sends it ("AREPORT ...")
//   POST api/Test/{serial}/StartMacroProtocol (ProtocolModel), StartMacroSingle (MacroExercise),
//        StartMacroList ([MacroExercise]), StartRealtime ({ambientPurge, ambientSample, maskPurge, intervalMs, n95Mode}),
//        SetValve (DeviceValve as a number), WriteDB ({fileName, contents base64}) -> bool
//   POST api/Test/{serial}/ReadDB (DBInfo)             -> DBInfo with Data and Size, or 204 when there is none
// A status other than success throws HttpRequestException.
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;

namespace DeviceSimulator.Api;

public class Client
{
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    private readonly string _baseUrl;
    private readonly HttpClient _httpClient;

    public Client(string baseUrl, HttpClient httpClient)
    {
        _baseUrl = baseUrl.TrimEnd('/');
        _httpClient = httpClient;
    }

    public Task<List<SimulatedDeviceInfo>?> Test_GetAsync() => GetAsync<List<SimulatedDeviceInfo>>($"{_baseUrl}/api/Test");

    public Task<bool> Test_IsSupportedReadDBCompressionAsync(string serial) => GetAsync<bool>(Url(serial, "IsSupportedReadDBCompression"));
    public Task<bool> Test_IsSupportedWriteDBAsync(string serial) => GetAsync<bool>(Url(serial, "IsSupportedWriteDB"));

    public Task Test_ConnectAsync(string serial) => SendAsync(serial, "Connect", null);
    public Task Test_DisconnectAsync(string serial) => SendAsync(serial, "Disconnect", null);

    public Task<bool> Test_EnableRemoteAsync(string serial) => PostAsync<bool>(serial, "EnableRemote", null);
    public Task<bool> Test_DisableRemoteAsync(string serial) => PostAsync<bool>(serial, "DisableRemote", null);
    public Task<bool> Test_StartN95Async(string serial) => PostAsync<bool>(serial, "StartN95", null);
    public Task<bool> Test_StopN95Async(string serial) => PostAsync<bool>(serial, "StopN95", null);
    public Task<bool> Test_StopActionAsync(string serial) => PostAsync<bool>(serial, "StopAction", null);

    public Task<string?> Test_ReadReportAsync(string serial) => PostAsync<string>(serial, "ReadReport", null);
    public Task<string?> Test_RequestReportAsync(string serial) => PostAsync<string>(serial, "RequestReport", null);

    public Task<bool> Test_StartMacroProtocolAsync(string serial, ProtocolModel protocol)
        => PostAsync<bool>(serial, "StartMacroProtocol", protocol);

    public Task<bool> Test_StartMacroSingleAsync(string serial, string statusMessage, int ambientPurge, int ambientSample, int maskPurge, int maskSample)
        => PostAsync<bool>(serial, "StartMacroSingle", new MacroExercise
        {
            StatusMessage = statusMessage,
            AmbientPurge = ambientPurge,
            AmbientSample = ambientSample,
            MaskPurge = maskPurge,
            MaskSample = maskSample
        });

    public Task<bool> Test_StartMacroListAsync(string serial, List<MacroExercise> exercises)
        => PostAsync<bool>(serial, "StartMacroList", exercises);

    public Task<bool> Test_StartRealtimeAsync(string serial, int ambientPurge, int ambientSample, int maskPurge, int intervalMs, bool? n95Mode)
        => PostAsync<bool>(serial, "StartRealtime", new { ambientPurge, ambientSample, maskPurge, intervalMs, n95Mode });

    public Task<bool> Test_SetValveAsync(string serial, DeviceValve valve) => PostAsync<bool>(serial, "SetValve", valve);

    public async Task<FData> Test_GetFDataAsync(string serial) => (await GetAsync<FData>(Url(serial, "FData")))!;

    public async Task<List<DBInfo>> Test_GetDBListAsync(string serial) => await GetAsync<List<DBInfo>>(Url(serial, "DBList")) ?? new();

    public Task<DBInfo?> Test_ReadDBAsync(string serial, DBInfo db) => PostAsync<DBInfo>(serial, "ReadDB", db);

    public Task<bool> Test_WriteDBAsync(string serial, string fileName, byte[] contents)
        => PostAsync<bool>(serial, "WriteDB", new { fileName, contents });

    public Task<int?> Test_GetBoardVersionAsync(string serial) => GetAsync<int?>(Url(serial, "BoardVersion"));

    public async Task<ProductInfo> Test_GetProductInfoAsync(string serial) => (await GetAsync<ProductInfo>(Url(serial, "ProductInfo")))!;

    private string Url(string serial, string operation) => $"{_baseUrl}/api/Test/{Uri.EscapeDataString(serial)}/{operation}";

    private async Task<T?> GetAsync<T>(string url)
    {
        using var response = await _httpClient.GetAsync(url);
        return await ReadAsync<T>(response);
    }

    private async Task<T?> PostAsync<T>(string serial, string operation, object? body)
    {
        using var response = await PostAsync(serial, operation, body);
        return await ReadAsync<T>(response);
    }

    private async Task SendAsync(string serial, string operation, object? body)
    {
        using var response = await PostAsync(serial, operation, body);
        response.EnsureSuccessStatusCode();
    }

    private Task<HttpResponseMessage> PostAsync(string serial, string operation, object? body)
        => _httpClient.PostAsync(Url(serial, operation),
            body == null ? null : new StringContent(JsonSerializer.Serialize(body, body.GetType(), JsonOptions), Encoding.UTF8, "application/json"));

    private static async Task<T?> ReadAsync<T>(HttpResponseMessage response)
    {
        response.EnsureSuccessStatusCode();
        if (response.StatusCode == HttpStatusCode.NoContent)
            return default;
        return await response.Content.ReadFromJsonAsync<T>(JsonOptions);
    }
}
