// Stand-in for Blazor.AdminLte's style enums: each value names its AdminLTE CSS class in a StyleAttribute,
// read with GetDescription. Only the values the program uses.
using System.ComponentModel;
using System.Reflection;

namespace Blazor.AdminLte;

[AttributeUsage(AttributeTargets.Field)]
public class StyleAttribute(string style) : DescriptionAttribute(style);

public enum Elevation
{
    [Style("")] None
}

public enum ImageEffect
{
    [Style("")] None
}

public static class EnumExtensions
{
    public static string GetDescription<T>(this Enum value) where T : DescriptionAttribute
        => value.GetType().GetField(value.ToString())?.GetCustomAttribute<T>()?.Description ?? "";
}
