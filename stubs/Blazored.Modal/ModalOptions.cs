// Stand-in for Blazored.Modal's ModalOptions, ModalPosition and ModalSize: the options and values the program sets.
namespace Blazored.Modal;

public enum ModalPosition
{
    Middle,
    MiddleCenter,
    MiddleRight,
    MiddleBottom,
    Center,
    Top,
    TopCenter,
    TopLeft,
    BottomCenter,
    BottomRight,
    Custom
}

public enum ModalSize
{
    Medium,
    Large,
    ExtraLarge
}

public class ModalOptions
{
    public ModalPosition? Position { get; set; }
    /// <summary>The class placing the modal when Position is Custom.</summary>
    public string? PositionCustomClass { get; set; }
    public ModalSize? Size { get; set; }
    public string? Class { get; set; }
    public bool? HideCloseButton { get; set; }
    public bool? DisableBackgroundCancel { get; set; }
}
