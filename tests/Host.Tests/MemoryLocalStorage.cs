using Blazored.LocalStorage;
using System.Text.Json;

namespace Host.Tests;

/// <summary>
/// The browser's local storage (as Blazored.LocalStorage keeps it) for component tests: values kept as
/// JSON text by key, so a second render (a reload) reads what the first one stored.
/// </summary>
public class MemoryLocalStorage : ILocalStorageService
{
    readonly Dictionary<string, string> items = new();

    public event EventHandler<ChangingEventArgs>? Changing;
    public event EventHandler<ChangedEventArgs>? Changed;

    public ValueTask ClearAsync(CancellationToken cancellationToken = default) { items.Clear(); return ValueTask.CompletedTask; }
    // As in the browser's storage, a stored value that is not JSON text reads as its raw text when text is asked for.
    public ValueTask<T?> GetItemAsync<T>(string key, CancellationToken cancellationToken = default) =>
        ValueTask.FromResult(!items.TryGetValue(key, out var json) ? default
            : typeof(T) == typeof(string) && !json.StartsWith('"') ? (T)(object)json : JsonSerializer.Deserialize<T>(json));
    public ValueTask<string?> GetItemAsStringAsync(string key, CancellationToken cancellationToken = default) =>
        ValueTask.FromResult(items.TryGetValue(key, out var json) ? json : null);
    public ValueTask<string?> KeyAsync(int index, CancellationToken cancellationToken = default) => ValueTask.FromResult<string?>(items.Keys.ElementAtOrDefault(index));
    public ValueTask<IEnumerable<string>> KeysAsync(CancellationToken cancellationToken = default) => ValueTask.FromResult<IEnumerable<string>>(items.Keys.ToList());
    public ValueTask<bool> ContainKeyAsync(string key, CancellationToken cancellationToken = default) => ValueTask.FromResult(items.ContainsKey(key));
    public ValueTask<int> LengthAsync(CancellationToken cancellationToken = default) => ValueTask.FromResult(items.Count);
    public ValueTask RemoveItemAsync(string key, CancellationToken cancellationToken = default) { items.Remove(key); return ValueTask.CompletedTask; }
    public ValueTask RemoveItemsAsync(IEnumerable<string> keys, CancellationToken cancellationToken = default) { foreach (var key in keys) items.Remove(key); return ValueTask.CompletedTask; }
    public ValueTask SetItemAsync<T>(string key, T data, CancellationToken cancellationToken = default) { items[key] = JsonSerializer.Serialize(data); return ValueTask.CompletedTask; }
    public ValueTask SetItemAsStringAsync(string key, string data, CancellationToken cancellationToken = default) { items[key] = data; return ValueTask.CompletedTask; }
}
