// Stand-in for Blazored.Modal's ModalResult: what a closed modal hands back to the code awaiting it.
namespace Blazored.Modal.Services;

public class ModalResult
{
    private ModalResult(object? data, bool cancelled)
    {
        Data = data;
        Cancelled = cancelled;
    }

    public object? Data { get; }
    public bool Cancelled { get; }

    public static ModalResult Ok() => new(null, false);
    public static ModalResult Ok<T>(T result) => new(result, false);
    public static ModalResult Cancel() => new(null, true);
}
