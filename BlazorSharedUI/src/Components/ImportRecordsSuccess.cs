/*
 * Renders the panel shown once an import has finished: a heading, a line naming the imported file,
 * and two buttons. Both buttons report back through the single OnContinue callback, passing false
 * for the first button and true for the second, so the parent decides what happens next. The
 * component holds no state of its own; the framework calls BuildRenderTree on each render, and the
 * label text changes only with NameOfFileImported.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public class ImportRecordsSuccess : ComponentBase
    {
        /// <summary>
        /// Resolves keys against this component's own resources; by IStringLocalizer convention,
        /// Value returns the key itself when no entry is found.
        /// </summary>
        [Inject] private IStringLocalizer<ImportRecordsSuccess> Loc { get; set; }
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }

        #region Parameters

        /// <summary>
        /// Receives false from the first button and true from the second. If the parent binds
        /// nothing, InvokeAsync completes without doing anything.
        /// </summary>
        [Parameter] public EventCallback<bool> OnContinue { get; set; }

        /// <summary>
        /// Null or empty selects the generic label. Any other value is shown in place of that
        /// generic text.
        /// </summary>
        [Parameter] public string NameOfFileImported { get; set; }

        #endregion

        /// <summary>
        /// Sequence numbers are fixed per source position so the renderer can match elements across
        /// renders. The two label branches use separate ranges, 6–9 and 10–14, so switching
        /// branches replaces the label rather than patching it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col justify-content-between");

            builder.OpenElement(2, "h5");
            builder.AddAttribute(3, "class", "d-inilne-block exo-600");
            builder.AddAttribute(4, "style", "font-size: 30px; display:flex; align-items:flex-end;");
            builder.AddContent(5, Loc["ImportComplete"].Value);
            builder.CloseElement();

            // For example, "data.csv" renders "data.csv " followed by the SuccessUpload text,
            // while null or "" renders "file " followed by that same text, with a different class.
            if (string.IsNullOrEmpty(NameOfFileImported))
            {
                builder.OpenElement(6, "label");
                builder.AddAttribute(7, "class", "exo-500d mr-5");
                builder.AddContent(8, "file ");
                builder.AddContent(9, Loc["SuccessUpload"].Value);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(10, "label");
                builder.AddAttribute(11, "class", "exo-100 mr-5");
                builder.AddContent(12, NameOfFileImported);
                builder.AddContent(13, " ");
                builder.AddContent(14, Loc["SuccessUpload"].Value);
                builder.CloseElement();
            }

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "col-13 d-flex justify-content-end");

            builder.OpenElement(17, "button");
            // Creating the callback with this as receiver makes the component re-render after the
            // handler's task completes.
            builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelImport));
            builder.AddAttribute(19, "class", "exo-700 btn btn-melnelix-secondary");
            builder.AddAttribute(20, "style", "min-width:5rem; margin-right:15px");
            builder.AddContent(21, Loc["NoMoreInputst"].Value);
            builder.CloseElement();

            // Whitespace between the two buttons keeps inline buttons from touching.
            builder.AddMarkupContent(22, "\n        ");

            builder.OpenElement(23, "button");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CompleteAnotherImport));
            builder.AddAttribute(25, "class", "exo-700 btn btn-melnelix-primary");
            builder.AddContent(26, Loc["ContinueImport"].Value);
            builder.CloseElement();

            // Closes the button row and then the outer div opened at sequence 0; closes must
            // mirror the opens in reverse order.
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Awaits the parent's handler, so its exceptions surface through this component's event
        /// handling.
        /// </summary>
        private async Task CancelImport()
        {
            await OnContinue.InvokeAsync(false);
        }

        private async Task CompleteAnotherImport()
        {
            await OnContinue.InvokeAsync(true);
        }
    }
}
