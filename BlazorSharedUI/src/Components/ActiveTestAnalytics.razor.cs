/*
 * Renders the live panel of a running fit test. It shows a large live fit factor reading, coloured
 * red or green against the pass value, beside two columns of LiveDataPoint components for the
 * ambient count, pass value, respirator value and overall fit factor. All values arrive as
 * nullable parameters and the tree is rebuilt from them on each render, so the component keeps no
 * state of its own. The static IsPassing supplies the three-state pass flag for the overall fit
 * factor, and fit factor text is produced by Report.FitFactorToString together with N95Mode.
 */
using RenneRix;
using BlazorSharedUI.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public class ActiveTestAnalytics : ComponentBase
    {
        [Parameter]
        public double? LiveFF { get; set; }

        [Parameter]
        public double? AmbientCount { get; set; }

        [Parameter]
        public double? RespiratorValue { get; set; }

        /// <summary>
        /// The value that the fit factor needs to reach in order to pass the test
        /// </summary>
        [Parameter]
        public double? PassValue { get; set; }

        /// <summary>
        /// The fit factor for the whole test
        /// </summary>
        [Parameter]
        public double? OverallFF { get; set; }

        [Parameter]
        public bool? N95Mode { get; set; }

        [Inject]
        private IStringLocalizer<ActiveTestAnalytics> Loc { get; set; }

        /// <summary>
        /// Returns null when either value is missing, so a caller can tell a result that is not yet
        /// known apart from a fail. Otherwise the check is inclusive: 100 against 100 gives true,
        /// and 99.5 against 100 gives false.
        /// </summary>
        public static bool? IsPassing(double? fitFactor, double? passValue)
        {
            if (fitFactor != null && passValue != null)
            {
                if (fitFactor.Value >= passValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return null;
        }

        /// <summary>
        /// Each block and each branch below uses its own fixed sequence numbers so the renderer's
        /// diff can match elements across renders; any added element needs a number that is not
        /// already used here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container row");

            // Live fit factor gauge
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-6");
            builder.AddAttribute(4, "style", "height: 200px");
            builder.OpenElement(5, "div");
            builder.AddMarkupContent(6, "<img src=\"../LiveFFScale.svg\" class=\"img-fluid h-100 w-100 py-4\" hidden=\"hidden\">");
            // With no live reading yet, the localized N/A text is shown in the primary colour
            // instead of a number.
            if (LiveFF == null)
            {
                builder.OpenElement(7, "h1");
                builder.AddAttribute(8, "class", "textOverlay exo-600 font-size-56 w-100 text-center text-melnelix-primary");
                builder.AddContent(9, (string)Loc["N/A"]);
                builder.CloseElement();
            }
            else if (LiveFF < PassValue)
            {
                // Reached only when LiveFF is strictly below PassValue. The lifted comparison is
                // false when PassValue is null, so a live value with no pass value falls through
                // to the green branch, as does a value equal to the pass value, for example 100
                // against 100.
                builder.OpenElement(10, "h1");
                builder.AddAttribute(11, "class", "textOverlay exo-600 font-size-56 w-100 text-center text-red");
                builder.AddContent(12, Report.FitFactorToString(LiveFF, N95Mode));
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(13, "h1");
                builder.AddAttribute(14, "class", "textOverlay exo-600 font-size-56 w-100 text-center text-green");
                builder.AddContent(15, Report.FitFactorToString(LiveFF, N95Mode));
                builder.CloseElement();
            }
            builder.OpenElement(16, "h5");
            builder.AddAttribute(17, "class", "textOverlayBottom py-2 exo-600 text-center");
            builder.AddContent(18, (string)Loc["Live Fit Factor"]);
            builder.CloseElement();
            // Closes the inner wrapper first, then the col-6 column opened for the gauge.
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(19, "\r\n    ");

            // Ambient count and pass value
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "col-3 align-self-center");
            builder.OpenComponent<LiveDataPoint>(22);
            builder.AddAttribute(23, "Title", (string)Loc["Ambient Count"]);
            // The count is truncated to a whole number before display, so 1234.8 is passed on as
            // 1234; the object cast lets a null count go through as null.
            builder.AddAttribute(24, "Value", AmbientCount == null ? null : (object)(int)AmbientCount.Value);
            builder.AddAttribute(25, "TitleFontSize", 16);
            builder.CloseComponent();
            builder.AddMarkupContent(26, "\r\n        ");
            builder.OpenComponent<LiveDataPoint>(27);
            builder.AddAttribute(28, "Title", (string)Loc[" Pass Value"]);
            builder.AddAttribute(29, "Value", PassValue);
            builder.AddAttribute(30, "TitleFontSize", 16);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(31, "\r\n    ");

            // Respirator value and overall fit factor
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "col-3 align-self-center");
            builder.OpenComponent<LiveDataPoint>(34);
            builder.AddAttribute(35, "Title", (string)Loc["Respirator Value"]);
            // Truncated the same way as the ambient count, so 57.9 is passed on as 57.
            builder.AddAttribute(36, "Value", RespiratorValue == null ? null : (object)(int)RespiratorValue.Value);
            builder.AddAttribute(37, "TitleFontSize", 16);
            builder.CloseComponent();
            builder.AddMarkupContent(38, "\r\n        ");
            builder.OpenComponent<LiveDataPoint>(39);
            builder.AddAttribute(40, "Title", (string)Loc["Overall Fit Factor"]);
            // Unlike the other points, Value here is already formatted text. IsTestPassed receives
            // the three-state result, so a null overall fit factor or pass value reaches it as
            // null rather than false.
            builder.AddAttribute(41, "Value", (object?)Report.FitFactorToString(OverallFF, N95Mode));
            builder.AddAttribute(42, "IsTestPassed", IsPassing(OverallFF, PassValue));
            builder.AddAttribute(43, "TitleFontSize", 16);
            builder.CloseComponent();
            builder.CloseElement();

            // Closes the outer container row opened at the start.
            builder.CloseElement();
            builder.AddMarkupContent(44, "\r\n\r\n");
            // The overlay classes place the live reading and its label absolutely over the gauge
            // area. The -50% translate centres each one on its top and left point, with the
            // reading at 55% height and the label at 80%.
            builder.AddMarkupContent(45, "<style>\r\n    .textOverlay {\r\n      position: absolute;\r\n      top: 55%;\r\n      left: 52%;\r\n      transform: translate(-50%, -50%);\r\n    }\r\n\r\n    .textOverlayBottom {\r\n      position: absolute;\r\n      top: 80%;\r\n      left: 52%;\r\n      transform: translate(-50%, -50%);\r\n    }\r\n</style>");
        }
    }
}
