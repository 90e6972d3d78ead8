/*
 * Renders a printable fit test card for one person: name, ID and company, plus a table of
 * currently valid tests showing due date, respirator, mask size, protocol and fit factor. Whenever
 * parameters are set, OnParametersSet cuts the incoming tests down to those not yet due. When only
 * UnfilteredFitTests is given, FilterFitTests first keeps the newest passing test per respirator
 * model. The print and view buttons send that reduced list with the person's Id to the API, which
 * returns a PDF, and what happens next depends on whether the app runs natively or in the browser.
 * In the browser an extra button opens an email dialog for the person.
 */
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Modal;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public class FitTestCard : ComponentBase
    {
        [Inject]
        private IJSRuntime JSRuntime { get; set; } = default!;

        [Inject]
        private BaseClientFactory ClientFactory { get; set; } = default!;

        [Inject]
        private IAppState AppState { get; set; } = default!;

        [Inject]
        private IStringLocalizer<FitTestCard> Loc { get; set; }

        /// <summary>
        /// Asks the factory for a client on every access. Both PDF handlers go through it.
        /// </summary>
        protected IClient ApiClient
        {
            get
            {
                return ClientFactory.GetClient();
            }
        }

        /// <summary>
        /// Overwritten in OnParametersSet with the filtered list. During rendering and in the print
        /// and view requests it therefore holds only tests whose due date is still ahead.
        /// </summary>
        [Parameter]
        public List<FitTestReportModel>? FitTests { get; set; }

        [Parameter]
        public ManagePersonModel person { get; set; } = default!;

        /// <summary>
        /// Read only when FitTests is null or empty. It holds raw history that goes through
        /// FilterFitTests before display.
        /// </summary>
        [Parameter]
        public List<FitTestReportModel>? UnfilteredFitTests { get; set; }

        /// <summary>
        /// Provided by an enclosing Blazored modal host. Used to show the native download result
        /// and the email dialog.
        /// </summary>
        [CascadingParameter]
        public IModalService Modal { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "fit-test-card-background");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row");
            builder.OpenElement(6, "span");
            builder.AddAttribute(7, "class", "fit-test-card-title text-center");
            builder.AddContent(8, Loc["Respirator Fit Test Card"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(9, "\r\n        ");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "row name-row");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "col");
            builder.AddContent(14, "Name: ");
            builder.AddContent(15, person.FirstName);
            builder.AddContent(16, " ");
            builder.AddContent(17, person.LastName);
            builder.CloseElement();
            builder.AddMarkupContent(18, "\r\n            ");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "col");
            builder.AddContent(21, "ID: ");
            builder.AddContent(22, person.IdNumber);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(23, "\r\n        ");

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "row");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "col");
            builder.OpenElement(28, "table");
            builder.OpenElement(29, "tr");
            builder.OpenElement(30, "th");
            builder.AddAttribute(31, "class", "fit-test-card-table-head");
            builder.AddContent(32, Loc["EXPIRES"]);
            builder.CloseElement();
            builder.AddMarkupContent(33, "\r\n                        ");
            builder.OpenElement(34, "th");
            builder.AddAttribute(35, "class", "fit-test-card-table-head");
            builder.AddContent(36, Loc["MFG"]);
            builder.CloseElement();
            builder.AddMarkupContent(37, "\r\n                        ");
            builder.OpenElement(38, "th");
            builder.AddAttribute(39, "class", "fit-test-card-table-head");
            builder.AddContent(40, Loc["MODEL"]);
            builder.CloseElement();
            builder.AddMarkupContent(41, "\r\n                        ");
            builder.OpenElement(42, "th");
            builder.AddAttribute(43, "class", "fit-test-card-table-head");
            builder.AddContent(44, Loc["SIZE"]);
            builder.CloseElement();
            builder.AddMarkupContent(45, "\r\n                        ");
            builder.OpenElement(46, "th");
            builder.AddAttribute(47, "class", "fit-test-card-table-head");
            builder.AddContent(48, Loc["PROTOCOL"]);
            builder.CloseElement();
            builder.AddMarkupContent(49, "\r\n                        ");
            builder.OpenElement(50, "th");
            builder.AddAttribute(51, "class", "fit-test-card-table-head");
            builder.AddContent(52, Loc["FF"]);
            builder.CloseElement();
            builder.CloseElement();

            // FitTests is only assigned in OnParametersSet when one of the inputs is non-empty, so
            // with both inputs null this loop enumerates an empty list.
            foreach (var test in FitTests ?? new List<FitTestReportModel>())
            {
                builder.OpenElement(53, "tr");
                builder.OpenElement(54, "td");
                // The due date is formatted in its own offset, not converted to local time, under
                // the EXPIRES heading.
                builder.AddContent(55, test.DueDate.ToString("MM/dd/yyyy"));
                builder.CloseElement();
                builder.AddMarkupContent(56, "\r\n                            ");
                builder.OpenElement(57, "td");
                builder.AddContent(58, test.RespiratorManufacturerName);
                builder.CloseElement();
                builder.AddMarkupContent(59, "\r\n                            ");
                builder.OpenElement(60, "td");
                builder.AddContent(61, test.RespiratorModel);
                builder.CloseElement();
                builder.AddMarkupContent(62, "\r\n                            ");
                builder.OpenElement(63, "td");
                builder.AddContent(64, test.MaskSize);
                builder.CloseElement();
                builder.AddMarkupContent(65, "\r\n                            ");
                builder.OpenElement(66, "td");
                builder.AddContent(67, test.ProtocolName);
                builder.CloseElement();
                // The displayed value comes from the helper rather than the raw number, and it
                // depends on the test's N95 flag as well as its fit factor.
                var fitFactor = RenneRix.FitFactor.ToNormalizedString(test.OverallFitFactor, test.N95Enabled);
                builder.OpenElement(68, "td");
                builder.AddContent(69, fitFactor);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(70, "\r\n        ");

            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "row align-items-center final-row");
            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "col-auto mr-auto");
            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "row");
            builder.OpenElement(77, "span");
            builder.AddContent(78, Loc["QNFT"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(79, "\r\n                ");
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "row");
            builder.OpenElement(82, "span");
            builder.AddContent(83, "Company: ");
            builder.AddContent(84, person.Company);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(85, "\r\n\r\n");

            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "row mt-2 justify-content-center");
            builder.OpenElement(88, "button");
            builder.AddAttribute(89, "class", "btn btn-melnelix-default-black mr-1");
            builder.AddAttribute(90, "aria-label", "Print Card");
            builder.AddAttribute(91, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintCardClicked));
            builder.AddMarkupContent(92, "<i class=\"fas fa-save mr-1\"></i> ");
            builder.AddContent(93, Loc["Print Card"]);
            builder.CloseElement();
            builder.AddMarkupContent(94, "\r\n    ");
            builder.OpenElement(95, "button");
            builder.AddAttribute(96, "class", "btn btn-melnelix-default-black mr-1");
            builder.AddAttribute(97, "aria-label", "Print Card");
            builder.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewCardClicked));
            builder.AddMarkupContent(99, "<i class=\"fas fa-eye mr-1\"></i> ");
            builder.AddContent(100, Loc["View Card"]);
            builder.CloseElement();
            // The email button is rendered only in the browser environment. Native builds get the
            // print and view buttons only.
            if (AppState.EnvironmentType == EnvironmentType.BlazorWasm)
            {
                builder.OpenElement(101, "button");
                builder.AddAttribute(102, "class", "btn btn-melnelix-default-black ml-1");
                builder.AddAttribute(103, "aria-label", "Email Card");
                builder.AddAttribute(104, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EmailFitTestCardClicked));
                builder.AddMarkupContent(105, "<i class=\"fas fa-solid fa-envelope mr-1\"></i> ");
                builder.AddContent(106, Loc["Email Card"]);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(107, "\r\n\r\n");
            builder.AddMarkupContent(108, "<style>\r\n\r\n    .final-row\r\n    {\r\n        margin-top: 18px;\r\n        margin-left: 8px;\r\n        padding-bottom: 12px;\r\n    }\r\n\r\n    .overall-pass-box {\r\n        background: black;\r\n        border-radius: 8px;\r\n        display: block;\r\n        text-align: center;\r\n        margin-right:12px;\r\n        height: 78px;\r\n        width: 78px;\r\n    }\r\n\r\n    table {\r\n        width: 100%;\r\n        margin-left: 8px;\r\n        margin-right: 48px;\r\n    }\r\n\r\n    .name-row\r\n    {\r\n        margin-bottom: 32px;\r\n        margin-top:10px;\r\n        text-align: center;\r\n    }\r\n\r\n    .fit-test-card-background\r\n    {\r\n        background: #FDFDFD;\r\n        border-radius: 20px;\r\n        width: 540px;\r\n        height: 375px;\r\n        margin: auto;\r\n    }\r\n\r\n    .fit-test-card-title\r\n    {\r\n        font-weight: 600;\r\n        font-size: 18px;\r\n        line-height: 150%;\r\n        /* or 27px */\r\n\r\n        text-align: center;\r\n        letter-spacing: 0.1px;\r\n        text-decoration-line: underline;\r\n        /* Neutral/Black */\r\n        margin: auto;\r\n        margin-top: 16px;\r\n        color: #1E2430;\r\n    }\r\n\r\n    .fit-test-card-table-head\r\n    {\r\n    }\r\n\r\n</style>");
        }

        protected override void OnInitialized()
        {
        }

        protected override void OnParametersSet()
        {
            // A non-empty FitTests takes precedence over UnfilteredFitTests and is only cut to
            // tests due after now, with no pass or per-model filtering. For example, three tests
            // due last month, next month and next year leave two rows.
            if (FitTests is not null && FitTests.Count > 0)
            {
                FitTests = FitTests.Where(ft => ft.DueDate > DateTimeOffset.Now).ToList();
            }
            else if (UnfilteredFitTests is not null && UnfilteredFitTests.Count > 0)
            {
                // When only raw history is given, it is reduced to the newest passing test per
                // model and then cut again by due date. If both inputs are null or empty, FitTests
                // keeps whatever it already held.
                FitTests = FilterFitTests(UnfilteredFitTests);
                FitTests = FitTests.Where(ft => ft.DueDate > DateTimeOffset.Now).ToList();
            }
            this.StateHasChanged();
        }

        /// <summary>
        /// Keeps passing tests only, one per respirator model, choosing the latest due date in each
        /// group, and caps the result at five. Expired tests are dropped before the cap is applied,
        /// so valid models are not crowded out by expired ones. Tests that share
        /// a model name but come from different manufacturers collapse into one row.
        /// </summary>
        protected List<FitTestReportModel> FilterFitTests(List<FitTestReportModel> allTests)
        {
            // Failing tests are removed first, using fit factor at or above the pass level, and
            // the rest are grouped by model name alone. For example, model A passing with due
            // dates one and two months out, plus model B with only failing tests, yields one row:
            // model A due in two months.
            var grouped = allTests.Where(ft => ft.OverallFitFactor >= ft.RespiratorFitFactorPassLevel)
            .ToList().GroupBy(x => x.RespiratorModel);

            var filtered = new List<FitTestReportModel>();
            foreach (var g in grouped)
            {
                // MaxBy returns the first test with the greatest due date, so a tie keeps the one
                // that came earlier in the input.
                var test = g.MaxBy(t => t.DueDate);
                if (test is not null)
                    filtered.Add(test);
            }
            // Groups come out in the order each model first appears in the input. When more than
            // five models remain valid, the five kept are the first ones encountered, not the five
            // latest.
            return filtered.Where(ft => ft.DueDate > DateTimeOffset.Now).Take(5).ToList();
        }

        protected async Task PrintCardClicked()
        {
            // The request carries the already filtered list, so the PDF lists the same tests as
            // the rows on screen.
            var request = new FitTestCardModel
            {
                PersonID = this.person.Id,
                FitTests = this.FitTests
            };

            // The API call finishes before any further UI change. A null result goes straight to
            // the logging branch below.
            var file = await ApiClient.Pdf_FitTestCardAsync(request);
            if (file != null)
            {
                // The name is FitTestCard_ followed by the person's last name, an underscore, and
                // today's local date in year-month-day form.
                var fileName = $"FitTestCard_{this.person.LastName}_{DateTime.Now.ToString("yyyy-MM-dd")}.pdf";
                var fileStream = new DotNetStreamReference(file.Stream);

                if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
                {
                    string filePath = string.Empty;
                    try
                    {
                        // If saving throws, the error is logged and filePath stays as the empty
                        // string set above.
                        filePath = await AppState.OpenFileDirectoryChangingName(fileStream.Stream, fileName);
                    }
                    catch (Exception e)
                    {
                        logger.Error(e, e.ToString());
                    }

                    ModalOptions options = new()
                    {
                        HideCloseButton = true,
                        Position = ModalPosition.MiddleCenter
                    };

                    if (filePath != null)
                    {
                        var parameters = new ModalParameters();
                        // The flag needs a non-blank path, so the empty string left by a failed
                        // save makes it false.
                        parameters.Add("isSuccessfulDownload", !string.IsNullOrEmpty(filePath) && !string.IsNullOrWhiteSpace(filePath));

                        // Awaiting Result holds this handler until the user closes the modal, and
                        // only then is the saved file opened.
                        await Modal.Show<Shared.DownloadingNativeModal>("", parameters, options).Result;
                        // The folder returned by the save is joined with the file name to form the
                        // path handed to the operating system.
                        OpenWithDefaultProgram(Path.Combine(filePath, fileName));
                    }
                }
                else if (AppState.EnvironmentType == EnvironmentType.BlazorWasm)
                {
                    // In the browser, the stream reference lets JavaScript read the PDF bytes.
                    // openPdf receives both the stream and the file name.
                    var result = await JSRuntime.InvokeAsync<string>("openPdf", fileStream, fileName);
                }
            }
            else
            {
                logger.Error("File doesn't exist for some reason");
                Console.WriteLine("File doesn't exist for some reason");
            }
        }

        protected async Task ViewCardClicked()
        {
            var request = new FitTestCardModel
            {
                PersonID = this.person.Id,
                FitTests = this.FitTests
            };

            var file = await ApiClient.Pdf_FitTestCardAsync(request);
            if (file != null)
            {
                var fileName = $"FitTestCard_{this.person.LastName}_{DateTime.Now.ToString("yyyy-MM-dd")}.pdf";
                var fileStream = new DotNetStreamReference(file.Stream);

                // A null path means no temp copy was made, and nothing is opened.
                string? filePath = AppState.DownloadToTempFolder(fileStream, fileName);
                if (filePath is not null)
                {
                    if (AppState.EnvironmentType == EnvironmentType.BlazorNative)
                    {
                        // Path.Combine with one argument returns that path unchanged, so the path
                        // returned above is opened as is.
                        OpenWithDefaultProgram(Path.Combine(filePath));
                    }
                    else if (AppState.EnvironmentType == EnvironmentType.BlazorWasm)
                    {
                        // Unlike printing, this browser branch passes only the temp path to
                        // openPdf.
                        var result = await JSRuntime.InvokeAsync<String>("openPdf", filePath);
                    }
                }

            }
            else
            {
                logger.Error("File doesn't exist for some reason");
                Console.WriteLine("File doesn't exist for some reason");
            }
        }

        public static void OpenWithDefaultProgram(string path)
        {
            using Process fileopener = new Process();
            // Launches explorer with the path as its argument, which on Windows opens the file
            // with its associated program. The Process object is disposed when the method returns,
            // without waiting for that program to exit.
            fileopener.StartInfo.FileName = "explorer";
            fileopener.StartInfo.ArgumentList.Add(path);
            fileopener.Start();

        }

        protected async Task EmailFitTestCardClicked()
        {
            ModalOptions options = new()
            {
                Position = ModalPosition.MiddleCenter,
                Class = "custom-modal-ft-card"
            };
            var parameters = new ModalParameters();
            parameters.Add("personID", this.person.Id);
            // Only the person's Id is passed, so the dialog gets no test list from this card.
            // Awaiting Result keeps this handler running until the dialog closes.
            var modal = Modal.Show<ActualEmailFitTestCard>("", parameters, options);
            await modal.Result;
        }

        /// <summary>
        /// One logger shared by all instances. The print and view handlers use it when a save fails
        /// or the API returns no file.
        /// </summary>
        private static readonly Serilog.ILogger logger = Serilog.Log.ForContext<ActiveTestsCard>();
    }
}
