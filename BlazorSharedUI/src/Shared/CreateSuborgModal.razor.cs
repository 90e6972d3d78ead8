/*
 * Renders a modal form that collects a sub-organization name and, in the web environment, an
 * optional logo image, then closes with a CreateSuborgModel as its result. The name input writes
 * to subOrgName when it changes, and the Create button runs Check, which shows an inline error
 * while the name is empty and otherwise calls Confirm to build the model and close the modal.
 * Choosing a logo file first hands it to page script through setImage, then uploads it through the
 * API client and keeps the returned id in SubOrgModelLogoID, which Confirm reads.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Serilog;
using System.IO;
using Api.Client;
using Api.Client.Factories;


namespace BlazorSharedUI.Shared;

[Authorize]
public class CreateSuborgModal : ComponentBase
{
    /// <summary>
    /// One logger shared by every instance, used only for debug messages when the logo preview or
    /// upload fails.
    /// </summary>
    private static readonly ILogger logger = Log.ForContext<CreateSuborgModal>();

    [CascadingParameter]
    private BlazoredModalInstance BlazoredModal { get; set; }
    [Inject]
    private IAppState AppState { get; set; }
    [Inject]
    private BaseClientFactory ClientFactory { get; set; }
    [Inject]
    private IStringLocalizer<SharedResource> SharedLoc { get; set; }
    [Inject]
    private IStringLocalizer<CreateSuborgModal> Loc { get; set; }
    [Inject]
    private IJSRuntime JS { get; set; }

    /// <summary>
    /// Asks the factory for a client on every access rather than holding one.
    /// </summary>
    protected IClient ApiClient => ClientFactory.GetClient();

    protected string subOrgName { get; set; } = "";

    /// <summary>
    /// Stays null until an upload returns an id, so a sub-organization created without a logo sends
    /// LogoId as null.
    /// </summary>
    public int? SubOrgModelLogoID { get; set; }

    /// <summary>
    /// Set as soon as a file is picked, even if the preview or upload then fails, and it decides
    /// which preview img is rendered.
    /// </summary>
    private IBrowserFile? LogoFileUploaded;
    private int LogoPreviewWidth = 80;
    private int LogoPreviewHeight = 80;
    /// <summary>
    /// Set only by Check, and it controls whether the empty-name error label is rendered.
    /// </summary>
    private bool subOrgNameIsEmpty = false;

    protected CreateSuborgModel orgModel { get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals that the renderer uses to match elements between
    /// renders, so each one must stay unique and in source order, including those inside the if
    /// branches.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container-fluid");

        builder.OpenElement(2, "h2");
        builder.AddAttribute(3, "class", "mt-2 mx-1 exo-600");
        builder.AddContent(4, Loc["Prompt"].Value);
        builder.CloseElement();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "row mb-5 mx-1");
        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "class", "text-melnelix-black exo-400");
        builder.AddContent(9, Loc["Description"].Value);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "ml-1 mr-2");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "form-group my-3");
        builder.OpenElement(14, "label");
        builder.AddAttribute(15, "for", "inputName");
        builder.AddContent(16, Loc["SubOrgName"].Value);
        builder.CloseElement();
        builder.OpenElement(17, "input");
        builder.AddAttribute(18, "type", "text");
        builder.AddAttribute(19, "id", "inputName");
        builder.AddAttribute(20, "class", "form-control radius-8");
        builder.AddAttribute(21, "value", BindConverter.FormatValue(subOrgName));
        // The binder converts the input's change event to a string and assigns subOrgName, so the
        // field updates when the input loses focus, not on every keystroke.
        builder.AddAttribute(22, "onchange", EventCallback.Factory.CreateBinder(this, value => subOrgName = value, subOrgName));
        // Tells the diff that the onchange handler already updates the DOM value, so a re-render
        // does not overwrite what the user typed.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        if (subOrgNameIsEmpty)
        {
            builder.OpenElement(23, "label");
            builder.AddAttribute(24, "class", "text-melnelix-fail exo-600");
            builder.AddAttribute(25, "style", "font-size: 13px");
            builder.AddContent(26, Loc["SubOrgEmptyErrorMessage"].Value);
            builder.CloseElement();
        }
        builder.CloseElement();

        // The logo picker and preview are rendered only when the app runs in the web environment,
        // so elsewhere SubOrgModelLogoID stays null.
        if (AppState.EnvironmentType == EnvironmentType.Web)
        {
            builder.OpenElement(27, "div");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "form-group");

            builder.OpenElement(30, "label");
            builder.AddAttribute(31, "class", "text-melnelix-black exo-600 font-size-12");
            builder.AddAttribute(32, "for", "logo-input");
            builder.AddContent(33, Loc["Logo"].Value);
            builder.CloseElement();

            // The file input is hidden and is opened by the Change button below, and it accepts
            // only image types.
            builder.OpenComponent<InputFile>(34);
            builder.AddAttribute(35, "hidden", true);
            builder.AddAttribute(36, "accept", "image/*");
            builder.AddAttribute(37, "id", "logo-input");
            builder.AddAttribute(38, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, LoadLogoPreview));
            builder.CloseComponent();

            builder.OpenElement(39, "div");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "style", "display: inline-block");
            builder.AddAttribute(42, "class", "radius-8");
            builder.AddAttribute(43, "id", "logo-preview");
            builder.AddAttribute(44, "width", LogoPreviewWidth);
            builder.AddAttribute(45, "height", LogoPreviewHeight);
            // When a file has been chosen, an img with id "image" and no src is rendered for
            // setImage to target, and otherwise the default logo is shown.
            if (LogoFileUploaded != null)
            {
                builder.OpenElement(46, "img");
                builder.AddAttribute(47, "id", "image");
                builder.AddAttribute(48, "class", "radius-8");
                // With LogoPreviewHeight at 80 this gives "width: 100%; height: 80px".
                builder.AddAttribute(49, "style", "width: 100%; height: " + LogoPreviewHeight + "px");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(50, "img");
                builder.AddAttribute(51, "src", "../dist/img/logo.jpg");
                builder.AddAttribute(52, "class", "rounded");
                builder.AddAttribute(53, "style", "width: 100%; height: " + LogoPreviewHeight + "px");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(54, "button");
            // This onclick is a plain script string run by the browser and not a component
            // callback, so it only forwards the click to the hidden input.
            builder.AddAttribute(55, "onclick", "document.querySelector('#logo-input').click()");
            builder.AddAttribute(56, "class", "exo-700 btn btn-melnelix-secondary ml-2");
            builder.AddAttribute(57, "style", "min-width: 5rem;");
            builder.AddContent(58, SharedLoc["Change"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "d-flex justify-content-end");
        builder.OpenElement(61, "button");
        builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(63, "class", "exo-700 btn btn-melnelix-default");
        builder.AddContent(64, SharedLoc["Cancel"].Value);
        builder.CloseElement();
        builder.OpenElement(65, "button");
        builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Check));
        builder.AddAttribute(67, "class", "exo-700 btn btn-melnelix-primary ml-3");
        builder.AddContent(68, SharedLoc["Create"].Value);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private async Task Cancel()
    {
        // Closes the modal as cancelled, and no model is built.
        await BlazoredModal.CancelAsync();
    }
    
    private bool isValidSubOrgName()
    {
        // Only null or empty fails this check, so a name made only of spaces is accepted.
        if(!String.IsNullOrEmpty(subOrgName))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    private async Task Check()
    {
        if (isValidSubOrgName())
        {
            // The error flag is cleared and a re-render requested before closing, so a name
            // corrected after an earlier failure no longer shows the message.
            subOrgNameIsEmpty = false;
            StateHasChanged();
            await Confirm();
        }
        else
        {
            subOrgNameIsEmpty = true;
            StateHasChanged();
        }
    }

    private async Task Confirm()
    {
        // SubOrgModelLogoID is whatever the last successful upload returned, or null.
        orgModel = new CreateSuborgModel
        {
            Name = subOrgName,
            LogoId = SubOrgModelLogoID
        };
        // The caller receives orgModel as the data of an Ok result.
        await BlazoredModal.CloseAsync(ModalResult.Ok<CreateSuborgModel>(orgModel));
    }

    private async Task LoadLogoPreview(InputFileChangeEventArgs e)
    {
        LogoFileUploaded = e.File;
        try
        {
            // Each read stream is limited to 512000 bytes, and a larger file throws inside this
            // try, is logged, and ends the method before any upload.
            var jsStreamRef = new DotNetStreamReference(LogoFileUploaded.OpenReadStream(512000));
            await JS.InvokeVoidAsync("setImage", "image", jsStreamRef);
        }
        catch (Exception ex)
        {
            // A failed preview returns early, so no upload is attempted and the earlier logo id,
            // if any, is kept.
            logger.Debug(ex.Message);
            return;
        }

        
        try
        {
            // A second stream is opened here because the first was handed to the preview call.
            var fileParam = new FileParameter(e.File.OpenReadStream(512000), e.File.Name, e.File.ContentType);
            var responseID = await ApiClient.File_UploadFileAsync(fileParam, e.File.Name);
            SubOrgModelLogoID = responseID;
        }
        catch (Exception ex)
        {
            // A failed upload leaves SubOrgModelLogoID unchanged, so the model uses the previous
            // id or null.
            logger.Debug(ex.Message);
        }
    }
}
