/*
 * Renders the body of a Blazored modal that reports whether a test passed and closes the modal
 * with a string result naming the action the user picked. BuildRenderTree reads the DidPass and
 * EndedEarly parameters to decide which heading, explanations and buttons appear. Each button is
 * wired to a handler that acts on the cascaded BlazoredModalInstance: View Report, Print Card and
 * Save and Exit close it with Ok("ViewReport"), Ok("ViewCard") or Ok("Closed"), while Retry
 * cancels it. All visible text comes from the localizer.
 */
using System.Threading.Tasks;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class TestResultsModal : ComponentBase
    {
        /// <summary>
        /// Sequence numbers are fixed per source position so the diff can match frames across
        /// renders, and each branch uses its own range (4–6 for passed, 7–9 for failed) so the two
        /// headings are never treated as the same node.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "mb-3");
            if (DidPass)
            {
                builder.OpenElement(4, "h2");
                builder.AddAttribute(5, "class", "font-size-48 text-green text-center");
                builder.AddContent(6, Loc["Test Passed"].Value);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(7, "h2");
                builder.AddAttribute(8, "class", "font-size-48 text-red text-center");
                builder.AddContent(9, Loc["Test Failed"].Value);
                builder.CloseElement();
            }
            builder.CloseElement();

            // The explanation row is added only on failure. With DidPass false and EndedEarly
            // true, two spans are emitted: the early-exit explanation first, then the general
            // failure explanation.
            if (!DidPass)
            {
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "row mb-4 mx-2");
                if (EndedEarly)
                {
                    builder.OpenElement(12, "span");
                    builder.AddAttribute(13, "class", "text-melnelix-black text-center");
                    // Wrapping the text in MarkupString renders the localized string as raw HTML
                    // rather than encoded text, so tags in the resource value take effect.
                    builder.AddContent(14, new MarkupString(Loc["Exit on fail explanation"].Value));
                    builder.CloseElement();
                }
                builder.OpenElement(15, "span");
                builder.AddAttribute(16, "class", "text-melnelix-black text-center");
                builder.AddContent(17, new MarkupString(Loc["Fail explanation"].Value));
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "d-flex my-5 justify-content-center");
            builder.OpenElement(20, "button");
            // Passing this as the receiver makes the component re-render after ViewReport
            // finishes.
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewReport));
            builder.AddAttribute(22, "class", "exo-700 btn btn-melnelix-default-black mr-3");
            builder.AddMarkupContent(23, "<i class=\"fas fa-file\"></i> ");
            builder.AddContent(24, Loc["View Report"].Value);
            builder.CloseElement();
            // Print Card is offered only when the test passed.
            if (DidPass)
            {
                builder.OpenElement(25, "button");
                builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewCard));
                builder.AddAttribute(27, "class", "exo-700 btn btn-melnelix-default-black");
                builder.AddMarkupContent(28, "<i class=\"fas fa-print\"></i> ");
                builder.AddContent(29, Loc["Print Card"].Value);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(30, "<hr>");

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "d-flex justify-content-center");
            // Retry appears only on failure and cancels the modal instead of returning Ok, so the
            // caller gets a cancelled result rather than one of the result strings.
            if (!DidPass)
            {
                builder.OpenElement(33, "button");
                builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                builder.AddAttribute(35, "class", "exo-700 btn btn-melnelix-default mr-3");
                builder.AddContent(36, Loc["Retry"].Value);
                builder.CloseElement();
            }
            builder.OpenElement(37, "button");
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            builder.AddAttribute(39, "class", "exo-700 btn btn-melnelix-primary");
            builder.AddContent(40, Loc["Save and Exit"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // The style block is emitted with the markup on every render and defines the
            // font-size-48 class used by the result heading.
            builder.AddMarkupContent(42, "<style>\r\n    .font-size-48 {\r\n        font-size: 48px !important;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Supplied only when the component is shown through the modal service; every button
        /// handler depends on it.
        /// </summary>
        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }

        [Parameter] public bool DidPass { get; set; }
        [Parameter] public bool EndedEarly { get; set; }

        /// <summary>
        /// Cancel closes the modal with a cancelled result and no data.
        /// </summary>
        async Task Cancel() => await BlazoredModal.CancelAsync();

        /// <summary>
        /// The caller tells the buttons apart by the string inside the Ok result: "Closed",
        /// "ViewReport" or "ViewCard".
        /// </summary>
        async Task Confirm() => await BlazoredModal.CloseAsync(ModalResult.Ok("Closed"));

        protected async Task ViewReport() => await BlazoredModal.CloseAsync(ModalResult.Ok("ViewReport"));
        protected async Task ViewCard() => await BlazoredModal.CloseAsync(ModalResult.Ok("ViewCard"));
        
        /// <summary>
        /// Lookups use the resources tied to TestResultsModal.
        /// </summary>
        [Inject] IStringLocalizer<TestResultsModal> Loc { get; set; }
    }
}
