/*
 * Renders a person's fit test history as a table with one row per test: local exam date,
 * manufacturer and model, protocol, a pass or fail badge, and a download button. The parent
 * supplies the list and a callback. The button downloads nothing itself and only raises that
 * callback with the row's test Id. When the list is null or empty, the table keeps its header over
 * an empty body and a message appears below it. A debug flag can swap in built-in sample rows at
 * render time.
 */
using Api.Client;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using Blazored.Modal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public class FitTestActivityTable : ComponentBase
    {
        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; }

        [Inject]
        private IStringLocalizer<FitTestActivityTable> Loc { get; set; }

        [Parameter]
        public List<FitTestReportModel> FitTests { get; set; } = new List<FitTestReportModel>();

        [Parameter]
        public ManagePersonModel Person { get; set; } = default!;

        [Parameter]
        public EventCallback<int> OnFitTestDownloadClicked { get; set; }

        /// <summary>
        /// Two sample rows, one below and one above its pass level, so both badge colours show when
        /// the debug flag swaps them in.
        /// </summary>
        protected List<FitTestReportModel> debugFitTests { get; set; } = new List<FitTestReportModel>()
        {
            new()
            {
                Id = 123,
                ExamDate = DateTimeOffset.Now,
                RespiratorManufacturerName = "Honda",
                RespiratorModel = "Civic",
                ProtocolName = "New Protocol",
                OverallFitFactor = 50,
                RespiratorFitFactorPassLevel = 100
            },
            new()
            {
                Id = 124,
                ExamDate = DateTimeOffset.Now,
                RespiratorManufacturerName = "Honda",
                RespiratorModel = "Accord",
                ProtocolName = "New Protocol",
                OverallFitFactor = 200,
                RespiratorFitFactorPassLevel = 100
            }
        };

        protected bool isDebug;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "w-100 radius-8 border-default-1 shadow");
            builder.AddAttribute(2, "style", "min-height: 13rem");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-3 exo-700 font-size-20 text-melnelix-black");
            builder.AddContent(5, Loc["Fit Test Activity"]);
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n    ");

            builder.OpenElement(7, "table");
            builder.AddAttribute(8, "id", "datatable");
            builder.AddAttribute(9, "class", "table w-100");

            builder.OpenElement(10, "thead");
            builder.AddAttribute(11, "class", "bg-gray-light");
            builder.OpenElement(12, "tr");
            builder.OpenElement(13, "th");
            builder.AddAttribute(14, "class", "exo-600");
            builder.AddContent(15, Loc["Date"]);
            builder.CloseElement();
            builder.AddMarkupContent(16, "\r\n                ");
            builder.OpenElement(17, "th");
            builder.AddAttribute(18, "class", "exo-600");
            builder.AddContent(19, SharedLoc["Respirator"]);
            builder.CloseElement();
            builder.AddMarkupContent(20, "\r\n                ");
            builder.OpenElement(21, "th");
            builder.AddAttribute(22, "class", "exo-600");
            builder.AddContent(23, SharedLoc["Protocol"]);
            builder.CloseElement();
            builder.AddMarkupContent(24, "\r\n                ");
            builder.OpenElement(25, "th");
            builder.AddAttribute(26, "class", "exo-600");
            builder.AddContent(27, Loc["Result"]);
            builder.CloseElement();
            builder.AddMarkupContent(28, "\r\n                ");
            builder.OpenElement(29, "th");
            builder.AddAttribute(30, "class", "exo-600");
            builder.AddContent(31, SharedLoc["Download"]);
            builder.CloseElement();
            builder.AddMarkupContent(32, "\r\n                ");
            builder.AddMarkupContent(33, "<th>&nbsp;</th>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(34, "\r\n        ");

            builder.OpenElement(35, "tbody");
            // The swap happens before both emptiness checks, so the rows and the empty message
            // look at the same list. It also overwrites the parameter property itself.
            if (isDebug)
            {
                FitTests = debugFitTests;
            }
            // Null is treated like an empty list, so a parent passing null gets the same output as
            // one passing no tests.
            if (FitTests != null && FitTests.Count > 0)
            {
                foreach (var test in FitTests)
                {
                    // Rows reuse the same sequence numbers on every iteration and carry no key, so
                    // the diff matches rows by position.
                    builder.OpenElement(36, "tr");
                    builder.OpenElement(37, "td");
                    builder.AddContent(38, GetTestDate(test));
                    builder.CloseElement();
                    builder.AddMarkupContent(39, "\r\n                        ");
                    builder.OpenElement(40, "td");
                    builder.AddContent(41, GetRespirator(test));
                    builder.CloseElement();
                    builder.AddMarkupContent(42, "\r\n                        ");
                    builder.OpenElement(43, "td");
                    builder.AddContent(44, test.ProtocolName);
                    builder.CloseElement();

                    // Equal values pass. For example, fit factor 200 against level 100 shows PASS,
                    // 50 against 100 shows FAIL, and 100 against 100 shows PASS.
                    if (test.OverallFitFactor >= test.RespiratorFitFactorPassLevel)
                    {
                        // Each branch has its own sequence numbers, so when a row switches between
                        // pass and fail the cell is replaced rather than patched.
                        builder.OpenElement(45, "td");
                        builder.OpenElement(46, "div");
                        builder.AddAttribute(47, "class", "badge-green text-center exo-500");
                        builder.AddContent(48, SharedLoc["PASS"]);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(49, "td");
                        builder.OpenElement(50, "div");
                        builder.AddAttribute(51, "class", "badge-red text-center exo-500");
                        builder.AddContent(52, SharedLoc["FAIL"]);
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    builder.OpenElement(53, "td");
                    builder.OpenElement(54, "button");
                    // The foreach variable is fresh on each iteration, so every button's lambda
                    // raises the callback with its own row's Id. With no callback bound,
                    // InvokeAsync does nothing.
                    builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnFitTestDownloadClicked.InvokeAsync(test.Id)));
                    builder.AddAttribute(56, "class", "exo-700 pl-3 btn btn-download");
                    builder.AddMarkupContent(57, "<i class=\"fas fa-download\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            // Placed after the table is closed, so the message appears below the header row rather
            // than inside the table.
            if (FitTests == null || FitTests.Count == 0)
            {
                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "m-5");
                builder.OpenElement(60, "p");
                builder.AddAttribute(61, "class", "exo-500 text-melnelixt-black text-center");
                builder.AddContent(62, Loc["No Fit Test activity"]);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        protected string GetTestDate(FitTestReportModel test)
        {
            // The offset is converted to the machine's local zone before formatting, so an exam
            // late in the evening UTC can show as the next calendar day in a zone east of UTC. The
            // slash becomes the current culture's date separator.
            return test.ExamDate.ToLocalTime().ToString("MM/dd/yyyy");
        }

        protected string GetRespirator(FitTestReportModel test)
        {
            // Null parts concatenate as empty strings, so a missing model leaves only the
            // manufacturer followed by a trailing space.
            return test.RespiratorManufacturerName + " " + test.RespiratorModel;
        }
    }
}
