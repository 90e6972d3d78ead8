namespace BlazorSharedUI.Pages.Settings;

public partial class CustomProtocols
{
}
