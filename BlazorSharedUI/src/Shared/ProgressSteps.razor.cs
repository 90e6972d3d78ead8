/*
 * Draws a horizontal progress indicator with one bar per step, highlighting the bar whose
 * zero-based index equals CurrentStep. For StepCount 4 and CurrentStep 1 the bars render grey,
 * blue, grey, grey. A CurrentStep outside 0 to StepCount-1 leaves every bar grey, and a StepCount
 * of zero or less renders an empty row.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class ProgressSteps : ComponentBase
    {
        [Parameter]
        public int StepCount { get; set; }

        [Parameter]
        public int CurrentStep { get; set; }

        [Inject]
        private IStringLocalizer<Upsell> Loc { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row d-flex w-100 justify-content-center radius-16 ");

            // Each bar is emitted as raw markup in the loop, so a bar carries only its color
            // class.
            for (int step = 0; step < StepCount; step++)
            {
                if (step == CurrentStep)
                    builder.AddMarkupContent(2, "<div class=\"mx-1 progress-blue\"></div>");
                else
                    builder.AddMarkupContent(3, "<div class=\"mx-1 progress-grey\"></div>");
            }

            builder.CloseElement();
            builder.AddMarkupContent(4, "\r\n\r\n");
            // Defines both bar classes inline with the same size, differing only in background
            // color, and emits them on every render.
            builder.AddMarkupContent(5,
                "<style>\r\n" +
                "    .progress-blue {\r\n" +
                "        background-color: #29ABE2;\r\n" +
                "        width: 8rem;\r\n" +
                "        height: 0.5rem;\r\n" +
                "       \r\n" +
                "    }\r\n" +
                "\r\n" +
                "    .progress-grey {\r\n" +
                "        background-color: #D9D9D9;\r\n" +
                "        width: 8rem;\r\n" +
                "        height: 0.5rem;\r\n" +
                "      \r\n" +
                "    }\r\n" +
                "</style>");
        }
    }
}
