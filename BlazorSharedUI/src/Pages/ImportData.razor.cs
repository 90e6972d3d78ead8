/*
 * Renders the data management page: a heading and summary, an import section and, while no import
 * is under way, an export section with two copy buttons and the local storage folder. Two flags
 * drive the layout: didClickImport swaps the Begin Import button for an embedded
 * ImportDataComponent and swaps the export section for a return button, while CurrentlyImporting
 * disables that return button. The child component reports back through two callbacks that set
 * these flags, and each handler re-renders the page afterwards. The export buttons open
 * ExportDataModal with a fullCopy flag.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using BlazorSharedUI.Components;
using BlazorSharedUI.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System.Threading.Tasks;

namespace BlazorSharedUI.Pages
{
    [Authorize]
    [Route("/importdata")]
    public class ImportData : ComponentBase
    {
        /// <summary>
        /// Comes from an enclosing cascading value rather than injection; ShowExportDataModal opens
        /// the export dialog through it.
        /// </summary>
        [CascadingParameter] public IModalService Modal { get; set; }

        [Inject] private IAppState AppState { get; set; }
        [Inject] private IStringLocalizer<ImportData> Loc { get; set; }

        /// <summary>
        /// True while the import view is shown; BeginImport sets it, and CancelImport or the child
        /// reporting false clears it.
        /// </summary>
        private bool didClickImport { get; set; } = false;
        /// <summary>
        /// Mirrors the importing state reported by the child and only decides whether the return
        /// button is disabled.
        /// </summary>
        private bool CurrentlyImporting { get; set; } = false;

        /// <summary>
        /// Sequence numbers are fixed per source position so the renderer can match frames between
        /// renders; each branch has its own range (18–22 for the import view, 23–28 for the
        /// button), so a new element needs a fresh unused number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-5");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "personal-settings");

            builder.OpenElement(4, "h1");
            builder.AddContent(5, Loc["DataManagement"]);
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n        ");

            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "text-melnelix-black");
            builder.AddContent(9, Loc["PageSummary"]);
            builder.CloseElement();
            // Inserts a literal hr divider between the summary and the sections.
            builder.AddMarkupContent(10, "\r\n        <hr>\r\n\r\n\r\n            ");

            // Import section
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "mb-5");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "mb-2");
            builder.OpenElement(15, "h5");
            builder.AddAttribute(16, "class", "d-inilne-block exo-600");
            builder.AddContent(17, Loc["File Prompt"]);
            builder.CloseElement();
            builder.CloseElement();

            // The import heading always shows; only the body below it switches with
            // didClickImport.
            if (didClickImport)
            {
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "d-flex justify-content-start");
                builder.OpenComponent<ImportDataComponent>(20);
                // Both callbacks are bound to this page, so when the child invokes them the
                // handlers below run on this component.
                builder.AddAttribute(21, "isContinueWithImport", EventCallback.Factory.Create<bool>(this, isContinueWithImport));
                builder.AddAttribute(22, "isCurrentlyImporting", EventCallback.Factory.Create<bool>(this, isCurrentlyImporting));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "col justify-content-between");
                builder.OpenElement(25, "button");
                builder.AddAttribute(26, "class", "exo-700 btn btn-melnelix-secondary  mr-5");
                builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BeginImport()));
                builder.AddContent(28, Loc["Begin Import"]);
                builder.CloseElement();
                builder.CloseElement();
            }
            // Closes the import section div opened with sequence 11.
            builder.CloseElement();

            if (!didClickImport)
            {
                // Export section
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "mb-5");
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "mb-2");
                builder.OpenElement(33, "h5");
                builder.AddAttribute(34, "class", "d-inilne-block exo-600");
                builder.AddContent(35, Loc["Export Data"]);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(36, "\r\n                    ");

                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "row");
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "col justify-content-between");

                builder.OpenElement(41, "button");
                builder.AddAttribute(42, "class", "exo-700 btn btn-melnelix-secondary  mr-5");
                // Clean Copy passes false and Full Copy passes true as the modal's fullCopy
                // parameter.
                builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowExportDataModal(false)));
                builder.AddContent(44, Loc["Clean Copy"]);
                builder.CloseElement();
                builder.AddMarkupContent(45, "\r\n                            ");

                builder.OpenElement(46, "button");
                builder.AddAttribute(47, "class", "exo-700 btn btn-melnelix-secondary  mr-5");
                builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowExportDataModal(true)));
                builder.AddContent(49, Loc["Full Copy"]);
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // The folder label appears only when AppState holds a non-empty directory; null or
                // empty leaves it out.
                if (!string.IsNullOrEmpty(AppState.LocalFileStorageDirectory))
                {
                    builder.OpenElement(50, "label");
                    builder.AddAttribute(51, "class", "text-melnelix-black exo-600 font-size-12");
                    builder.AddAttribute(52, "for", "name-input");
                    builder.AddContent(53, Loc["Internal File Location"]);
                    builder.AddContent(54, ": ");
                    builder.AddContent(55, AppState.LocalFileStorageDirectory);
                    builder.CloseElement();
                }
            }
            else
            {
                builder.OpenElement(56, "button");
                builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelImport));
                builder.AddAttribute(58, "class", "exo-700 btn btn-melnelix-danger");
                // A false boolean omits the disabled attribute entirely, so the button stays
                // clickable unless the child reported an import in progress.
                builder.AddAttribute(59, "disabled", CurrentlyImporting);
                builder.AddContent(60, Loc["ReturnDataManagement"]);
                builder.CloseElement();
            }

            // Closes personal-settings, then the outer p-5 container.
            builder.CloseElement();
            builder.CloseElement();
        }

        private async Task ShowExportDataModal(bool fullCopy)
        {
            ModalParameters parameters = new();
            // The key comes from nameof, so it stays tied to the modal's member name.
            parameters.Add(nameof(ExportDataModal.fullCopy), fullCopy);

            ModalOptions options = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.Middle
            };
            // Empty title, no close button, centred; the await finishes only once the modal
            // closes, and its result is ignored.
            var modalRef = Modal.Show<ExportDataModal>(string.Empty, parameters, options);
            await modalRef.Result;
        }

        private void BeginImport()
        {
            didClickImport = true;
            // Clears any importing state left from an earlier run, so the return button starts
            // enabled.
            CurrentlyImporting = false;
            StateHasChanged();
        }
        private void isContinueWithImport(bool isContinuingWithImport)
        {
            // False from the child returns to the starting view; CurrentlyImporting is left
            // unchanged.
            didClickImport = isContinuingWithImport;
            StateHasChanged();
        }

        private void isCurrentlyImporting(bool isImportingCurrently)
        {
            CurrentlyImporting = isImportingCurrently;
            StateHasChanged();
        }

        /// <summary>
        /// Bound to the return button; resets both flags, which restores the starting view.
        /// </summary>
        protected void CancelImport()
        {
            didClickImport = false;
            CurrentlyImporting = false;
            StateHasChanged();
        }
    }
}
