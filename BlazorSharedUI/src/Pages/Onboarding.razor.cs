/*
 * Tracks which of three onboarding steps the page shows, and ends the flow with a redirect.
 * CurrentStep holds the step as an int cast from OnboardingSteps and starts at Account. Each GoTo
 * handler overwrites it and calls StateHasChanged so the markup re-renders for the new step, while
 * OnboardingComplete leaves the page.
 */
using Api.Client;
using Blazored.Modal.Services;
using Blazored.Modal;
using BlazorSharedUI.Components;
using BlazorSharedUI.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Serilog;
using BlazorSharedUI.Models;
using Blazor.AdminLte.Models;
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Cryptography;

namespace BlazorSharedUI.Pages
{
    [Authorize]
    [Route("/onboarding")]
    public partial class Onboarding
    {
        #region Private Vars
        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private NavigationManager Nav   { get; set; }


        private static readonly Serilog.ILogger logger = Log.ForContext<Onboarding>();
        #endregion

        #region Protected Vars
        public enum OnboardingSteps
        {
            Account,
            Regional,
            Subscription
        }

        /// <summary>
        /// Stored as an int rather than the enum, so comparisons against OnboardingSteps need a
        /// cast; Account is 0.
        /// </summary>
        protected int CurrentStep = (int)OnboardingSteps.Account;
        #endregion

        #region Event Subscriptions
        protected void OnboardingComplete()
        {
            // Passing true forces a full page load of the dashboard from the server instead of
            // client-side routing.
            Nav.NavigateTo("dashboard", true);
        }

        protected void GoToAccount()
        {
            CurrentStep = (int)OnboardingSteps.Account;
            StateHasChanged();
        }

        protected void GoToRegional()
        {
            CurrentStep = (int)OnboardingSteps.Regional;
            StateHasChanged();
        }

        protected void GoToSubscription()
        {
            CurrentStep = (int)OnboardingSteps.Subscription;
            StateHasChanged();
        }
        #endregion
    }
}
