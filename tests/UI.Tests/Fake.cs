using System.Reflection;

namespace UI.Tests;

/// <summary>
/// An implementation of interface T whose members named in Create run the given bodies; every other
/// member returns its default (a completed task for async ones).
/// </summary>
public class Fake<T> : DispatchProxy where T : class
{
    private Dictionary<string, Delegate> members = new();

    public static T Create(params (string Name, Delegate Body)[] members)
    {
        var proxy = Create<T, Fake<T>>();
        ((Fake<T>)(object)proxy).members = members.ToDictionary(m => m.Name, m => m.Body);
        return proxy;
    }

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        if (members.TryGetValue(method!.Name, out var body))
            return body.DynamicInvoke(args);
        var type = method.ReturnType;
        if (type == typeof(Task))
            return Task.CompletedTask;
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
        {
            var result = type.GenericTypeArguments[0];
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(result)
                .Invoke(null, new[] { result.IsValueType ? Activator.CreateInstance(result) : null });
        }
        return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }
}
