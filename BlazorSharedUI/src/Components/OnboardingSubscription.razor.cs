/*
 * Renders an onboarding panel with a localized heading and subtitle, plus a button that lets the
 * user skip choosing a plan by raising the parent's OnContinue callback.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public class OnboardingSubscription : ComponentBase
    {
        [Inject]
        IStringLocalizer<OnboardingSubscription> Loc { get; set; }

        [Parameter]
        public EventCallback OnContinue { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diffing can match frames across renders;
        /// they must stay unique and in source order when elements are added.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");

            builder.OpenElement(1, "h1");
            // If the localizer has no entry for this key, it returns the key text itself.
            builder.AddContent(2, Loc["Choose a Cloud plan"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(3, "\r\n    ");

            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "mt-1");
            builder.AddContent(6, Loc["Three great options"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(7, "\r\n    <div class=\"mt-4\"></div>\r\n    ");

            builder.OpenElement(8, "button");
            // Passing this as receiver makes the component re-render after the click is handled.
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Skip)));
            builder.AddAttribute(10, "class", "exo-700 btn btn-melnelix-default mt-4");
            builder.AddContent(11, Loc["Skip for now"].Value);
            builder.CloseElement();

            builder.CloseElement();
        }

        protected async void Skip()
        {
            // If the parent bound no OnContinue delegate, this invoke completes without doing
            // anything.
            await OnContinue.InvokeAsync();
        }
    }
}
