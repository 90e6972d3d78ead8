/*
 * Renders one labelled value in a rounded box whose text and background classes follow an optional
 * test outcome. True gives pass styling, false gives fail styling, and null gives neutral primary
 * styling. The title size comes from a parameter, and the inner box is either full width or
 * three-quarters wide. The value is shown through its ToString text, with a dash in place of null
 * or empty text.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

#nullable disable warnings
namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class LiveDataPoint : ComponentBase
    {
        [Parameter]
        public string Title { get; set; }
        [Parameter]
        public Object Value { get; set; }
        [Parameter]
        public int TitleFontSize { get; set; } = 12;
        [Parameter]
        public bool UseFullInnerWidth { get; set; }
        [Parameter]
        public bool? IsTestPassed { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-2 mb-2 bg-gray-light radius-16");
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "exo-600");
            // With the default of 12 this produces "font-size: 12px !important;".
            builder.AddAttribute(4, "style", "font-size: " + TitleFontSize.ToString() + "px !important;");
            builder.AddContent(5, Title);
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n    ");
            builder.OpenElement(7, "div");
            // UseFullInnerWidth picks w-100 over the default w-75.
            builder.AddAttribute(8, "class", GetDataBackgroundClass() + " radius-8 px-2 " + (UseFullInnerWidth ? "w-100" : "w-75"));
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", GetDataColorClass() + " exo-600 text-center py-1 font-size-18");
            builder.AddContent(11, DisplayValue(Value));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Null becomes "-" through the ?? fallback, and a ToString result that is empty also gives
        /// "-". For example, 0 shows "0" and an empty string shows "-".
        /// </summary>
        protected string DisplayValue(Object value)
        {
            string displayVal = "-";
            string disp = value?.ToString() ?? "-";
            if (!String.IsNullOrEmpty(disp)) { displayVal = disp; }

            return displayVal;
        }

        /// <summary>
        /// Compares with == true and == false so that a null IsTestPassed falls through to the
        /// neutral class; GetDataBackgroundClass makes the same three-way choice.
        /// </summary>
        protected string GetDataColorClass()
        {
            if (IsTestPassed == true)
            {
                return "text-melnelix-pass";
            }
            else if (IsTestPassed == false)
            {
                return "text-melnelix-fail";
            }
            else
            {
                return "text-melnelix-primary";
            }
        }

        protected string GetDataBackgroundClass()
        {
            if (IsTestPassed == true)
            {
                return "bg-melnelix-pass";
            }
            else if (IsTestPassed == false)
            {
                return "bg-melnelix-fail";
            }
            else
            {
                return "bg-melnelix-primary-10";
            }
        }
    }
}
