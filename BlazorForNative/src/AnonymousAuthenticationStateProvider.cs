using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;

namespace BlazorForNative;

/// <summary>
/// The native program has no sign-in: every page sees the same user without claims.
/// </summary>
public class AnonymousAuthenticationStateProvider : AuthenticationStateProvider
{
    public override Task<AuthenticationState> GetAuthenticationStateAsync() =>
        Task.FromResult(new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity())));
}
