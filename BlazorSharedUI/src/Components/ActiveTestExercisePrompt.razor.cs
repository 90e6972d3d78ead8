/*
 * Shows the prompt for the current exercise of a fit test protocol: a header with the exercise
 * number, the title-cased name and the remaining time, and below it the exercise picture and
 * description. CurrentIndex is one-based, and each lookup checks it against the protocol's
 * exercise list. When no exercise matches, the component falls back to a dash, an empty image
 * source or an empty description. Past the last exercise the header switches to Finishing or
 * Completed, depending on TestInProgress.
 */
using Api.Client;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Globalization;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public class ActiveTestExercisePrompt : ComponentBase
    {
        [Parameter]
        public int CurrentIndex { get; set; }

        [Parameter]
        public ProtocolModel? Protocol { get; set; }

        [Parameter]
        public string? TimeRemaining { get; set; }

        [Parameter]
        public bool TestInProgress { get; set; }

        [Inject]
        private IAppState AppState { get; set; }

        /// <summary>
        /// Uses a fixed en-US culture with user overrides turned off, so title casing of exercise
        /// names does not depend on the device's culture settings.
        /// </summary>
        TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;

        /// <summary>
        /// Maps the one-based CurrentIndex onto the list. With five exercises, index 5 gives
        /// Exercises[4], while 0 or 6 gives null.
        /// </summary>
        private ProtocolExerciseModel? CurrentExercise()
        {
            if (Protocol != null)
            {
                if (CurrentIndex >= 1 && CurrentIndex <= Protocol.Exercises.Count)
                {
                    return Protocol.Exercises[CurrentIndex - 1];
                }
            }
            return null;
        }

        private string GetUrlPrefix()
        {
            if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
            {
                // Web Assembly needs the 'content' string at the start of the path.
                return "_content/BlazorSharedUI";
            }
            else
            {
                // Maui App and Device already know how to find local files
                return "..";
            }
        }

        /// <summary>
        /// A null exercise yields an empty src instead of a prefix with no file name after it.
        /// </summary>
        private string GetImageForExercise(ProtocolExerciseModel? exercise)
        {
            if (exercise == null)
            {
                return "";
            }
            return GetUrlPrefix() + exercise.GetImageFileForExerciseName();
        }

        /// <summary>
        /// Index 3 with the name "deep breathing" gives "3. Deep Breathing"; ToTitleCase leaves
        /// words written all in capitals unchanged. An index past the end means every exercise is
        /// done, and no protocol or an index below 1 gives "-".
        /// </summary>
        private string GetHeaderText()
        {
            if (Protocol != null && CurrentIndex >= 1)
            {
                if (CurrentIndex - 1 < Protocol.Exercises.Count)
                {
                    return CurrentIndex.ToString() + ". " + textInfo.ToTitleCase(Protocol.Exercises[CurrentIndex - 1].Name);
                }
                else if (TestInProgress)
                {
                    return "Finishing";
                }
                else
                {
                    return "Completed";
                }
            }
            return "-";
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            string header = GetHeaderText();

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "w-100 px-2");

            // Exercise title and remaining time
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row bg-melnelix-primary radius-8");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col align-self-start");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "exo-600 font-size-20 text-white p-2");
            builder.AddContent(8, header);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(9, "\r\n            ");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col align-self-end text-right");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "exo-600 font-size-20 text-white p-2");
            builder.AddContent(14, TimeRemaining);
            builder.CloseElement();
            builder.CloseElement();
            // Closes the time text, then its right-aligned column, then the header row.
            builder.CloseElement();
            builder.AddMarkupContent(15, "\r\n    ");

            // Exercise picture and description
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "row");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "col-4 p-3");
            builder.OpenElement(20, "img");
            builder.AddAttribute(21, "src", GetImageForExercise(CurrentExercise()));
            builder.AddAttribute(22, "class", "img-fluid h-100 w-100");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(23, "\r\n        ");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "col-8 p-2");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "row py-2");
            builder.OpenElement(28, "p");
            // Repeats the bounds check from CurrentExercise, so an index outside the list renders
            // an empty paragraph instead of indexing past the end.
            builder.AddContent(29, Protocol != null && CurrentIndex >= 1 && CurrentIndex - 1 < Protocol.Exercises.Count ? Protocol.Exercises[CurrentIndex - 1].Description : "");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Closes the outer w-100 wrapper opened at the start.
            builder.CloseElement();
        }
    }
}
