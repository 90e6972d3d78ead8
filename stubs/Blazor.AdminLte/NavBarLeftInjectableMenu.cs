// Stand-in for Blazor.AdminLte's NavBarLeftInjectableMenu: the content a page places on the left of the nav bar.
using Microsoft.AspNetCore.Components;

namespace Blazor.AdminLte;

public class NavBarLeftInjectableMenu
{
    public RenderFragment? content { get; private set; }

    public void SetContent(RenderFragment? content) => this.content = content;
}
