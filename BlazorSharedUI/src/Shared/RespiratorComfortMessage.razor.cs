/*
 * Shows a modal with a comfort-assessment or competency outcome message chosen by MessageType,
 * followed by a Done button that closes the modal with an Ok result. Each enum value selects its
 * own title and message from the component's localizer. The title's CSS class sets its color, and
 * the one custom class is defined inline.
 */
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
    public class RespiratorComfortMessage : ComponentBase
    {
        /// <summary>
        /// Each value has its own case in BuildRenderTree. A new value also needs a case there, or
        /// it renders with no title or message.
        /// </summary>
        public enum ComfortAssessmentMessageType
        {
            ComfortScore2,
            ComfortScore3,
            CompetencyFailed
        }

        [CascadingParameter]
        private BlazoredModalInstance BlazoredModal { get; set; }

        /// <summary>
        /// Nullable. When it is null, or holds a value with no case, no labels render and the modal
        /// shows only the Done button.
        /// </summary>
        [Parameter]
        public ComfortAssessmentMessageType? MessageType { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The two failure types share the "Rejected" title and fail class and differ only in
            // the message key. The warning type uses the warning class defined in the style block
            // below.
            switch (MessageType)
            {
                // Each case uses its own sequence numbers (0–6, 7–13, 14–20), so Blazor's diff
                // never confuses elements from different branches when MessageType changes.
                case ComfortAssessmentMessageType.ComfortScore2:
                    builder.OpenElement(0, "label");
                    builder.AddAttribute(1, "class", "text-melnelix-warning exo-600 font-size-24");
                    builder.AddContent(2, Loc["Warning"]);
                    builder.CloseElement();
                    builder.AddMarkupContent(3, "\r\n            ");
                    builder.OpenElement(4, "label");
                    builder.AddAttribute(5, "class", "text-melnelix-black exo-400 font-size-16 font-weight-light");
                    builder.AddContent(6, Loc["WarningMessage"]);
                    builder.CloseElement();
                    break;

                case ComfortAssessmentMessageType.ComfortScore3:
                    builder.OpenElement(7, "label");
                    builder.AddAttribute(8, "class", "text-melnelix-fail exo-600 font-size-24");
                    builder.AddContent(9, Loc["Rejected"]);
                    builder.CloseElement();
                    builder.AddMarkupContent(10, "\r\n            ");
                    builder.OpenElement(11, "label");
                    builder.AddAttribute(12, "class", "text-melnelix-black exo-400 font-size-16 font-weight-light");
                    builder.AddContent(13, Loc["RejectedMessage"]);
                    builder.CloseElement();
                    break;

                case ComfortAssessmentMessageType.CompetencyFailed:
                    builder.OpenElement(14, "label");
                    builder.AddAttribute(15, "class", "text-melnelix-fail exo-600 font-size-24");
                    builder.AddContent(16, Loc["Rejected"]);
                    builder.CloseElement();
                    builder.AddMarkupContent(17, "\r\n            ");
                    builder.OpenElement(18, "label");
                    builder.AddAttribute(19, "class", "text-melnelix-black exo-400 font-size-16 font-weight-light");
                    builder.AddContent(20, Loc["CompetencyFailedMessage"]);
                    builder.CloseElement();
                    break;
            }

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "d-flex justify-content-end");
            builder.OpenElement(23, "button");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Done));
            builder.AddAttribute(25, "style", "margin-top: 45px");
            builder.AddAttribute(26, "class", "exo-700 btn btn-melnelix-primary ml-3");
            builder.AddContent(27, SharedLoc["Done"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(28, "\r\n\r\n");
            // Defines the warning color class used only by the ComfortScore2 title. It is emitted
            // on every render whatever the message type.
            builder.AddMarkupContent(29,
                "<style>\r\n" +
                "    .text-melnelix-warning {\r\n" +
                "        color: #ffcc00 !important;\r\n" +
                "    }\r\n" +
                "</style>");
        }

        /// <summary>
        /// Closes with Ok for every message type, so the caller cannot tell the outcome from the
        /// modal result and must rely on the MessageType it passed in.
        /// </summary>
        private async Task Done()
        {
            await BlazoredModal.CloseAsync(ModalResult.Ok());
        }

        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; }

        [Inject]
        private IStringLocalizer<RespiratorComfortMessage> Loc { get; set; }
    }
}
