// Stand-in for Blazored.Modal's IModalService and IModalReference: Show opens a modal that
// CascadingBlazoredModal renders; its Result completes when the modal closes or is cancelled.
using Microsoft.AspNetCore.Components;

namespace Blazored.Modal.Services;

/// <summary>
/// This stub has only two of Blazored.Modal's Show overloads; the library also offers ones without
/// a title, options or parameters.
/// </summary>
public interface IModalService
{
    IModalReference Show<TComponent>(string title, ModalParameters parameters, ModalOptions options) where TComponent : IComponent;
    IModalReference Show<TComponent>(string title, ModalOptions options) where TComponent : IComponent;
}

/// <summary>
/// Blazored.Modal's IModalReference also has Close methods; this stub's exposes only Result.
/// </summary>
public interface IModalReference
{
    Task<ModalResult> Result { get; }
}

public class ModalReference : IModalReference
{
    private readonly TaskCompletionSource<ModalResult> _result = new(TaskCreationOptions.RunContinuationsAsynchronously);

    internal ModalReference(Type componentType, string title, ModalParameters parameters, ModalOptions options)
    {
        ComponentType = componentType;
        Title = title;
        Parameters = parameters.ToDictionary(p => p.Key, p => (object?)p.Value);
        Options = options;
    }

    internal Type ComponentType { get; }
    internal string Title { get; }
    internal IDictionary<string, object?> Parameters { get; }
    internal ModalOptions Options { get; }

    public Task<ModalResult> Result => _result.Task;

    internal void Complete(ModalResult result) => _result.TrySetResult(result);
}

public class ModalService : IModalService
{
    private readonly List<ModalReference> _modals = new();

    /// <summary>Raised when a modal opens or closes, so the host re-renders.</summary>
    internal event Action? ModalsChanged;

    internal IReadOnlyList<ModalReference> Modals => _modals;

    public IModalReference Show<TComponent>(string title, ModalParameters parameters, ModalOptions options) where TComponent : IComponent
    {
        var reference = new ModalReference(typeof(TComponent), title, parameters, options);
        _modals.Add(reference);
        ModalsChanged?.Invoke();
        return reference;
    }

    public IModalReference Show<TComponent>(string title, ModalOptions options) where TComponent : IComponent
        => Show<TComponent>(title, new ModalParameters(), options);

    internal void Close(ModalReference reference, ModalResult result)
    {
        _modals.Remove(reference);
        ModalsChanged?.Invoke();
        reference.Complete(result);
    }
}
