using Microsoft.AspNetCore.Components;

namespace BlazorSharedUI.Shared
{
    public partial class ClickableLogo
    {
    }
}
