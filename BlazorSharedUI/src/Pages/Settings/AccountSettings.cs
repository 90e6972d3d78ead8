/*
 * Renders the signed-in user's account settings page, with first and last name fields bound to a
 * local edit model, an optional email-change area, a signature upload with preview, and an
 * optional password-reset button. OnInitializedAsync decides from the user's "sub" claim whether
 * the password section appears. OnParametersSetAsync makes sure AppState has loaded the user info
 * and copies the names into updateModel. Rendering reads AppState.CurrentUserInfoModel directly,
 * so only the outer containers and the style block render while it is null. A PNG signature upload
 * stores the returned id on that shared model, and the preview then builds its image URL from it.
 */
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal;
using Blazored.Modal.Services;
using BlazorSharedUI.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using System.Security.Claims;
using Serilog;

namespace BlazorSharedUI.Pages.Settings;

[Authorize]
[Route("/admin/account")]
[Route("/settings/account")]
[Route("/settings/myaccount")]
public partial class AccountSettings : ComponentBase
{
    /// <summary>
    /// Shared by every instance; LoadSignaturePreview uses it to record caught upload failures at
    /// Debug level.
    /// </summary>
    static readonly private ILogger logger = Log.ForContext<AccountSettings>();

    [Inject]
    IConfiguration Configuration { get; set; } = default!;
    [Inject]
    AuthenticationStateProvider AuthenticationStateProvider { get; set; } = default!;
    [Inject]
    IStringLocalizer<SharedResource> SharedLoc { get; set; } = default!;
    [Inject]
    BaseClientFactory ClientFactory { get; set; } = default!;
    [Inject]
    IStringLocalizer<AccountSettings> Loc { get; set; } = default!;
    [Inject]
    IAppState AppState { get; set; } = default!;
    /// <summary>
    /// Resolved from the factory on every access rather than held in a field.
    /// </summary>
    protected IClient ApiClient => ClientFactory.GetClient();
    [CascadingParameter]
    public IModalService Modal { get; set; } = default!;
    /// <summary>
    /// Edit buffer for the name inputs, whose binders write into it. OnParametersSetAsync replaces
    /// it each time it runs, so unsaved edits are lost whenever parameters are set again.
    /// </summary>
    private UpdateUserInfoModel updateModel = new();
    private string SignatureSrc = string.Empty;
    private bool ShowChangeEmail = false;
    private bool ShowChangePassword = false;
    /// <summary>
    /// When true, the whole form is replaced by the localized loading text, even if user info is
    /// already present.
    /// </summary>
    private bool PageLoading = false;
    /// <summary>
    /// Shows the verification message below the signature section when true.
    /// </summary>
    private bool EmailPending = false;
    /// <summary>
    /// Holds the most recent file chosen in the hidden signature input; LoadSignaturePreview
    /// assigns it.
    /// </summary>
    IBrowserFile? SignatureFileUploaded;

    /// <summary>
    /// The render tree is built by hand. Each sequence number must stay a fixed literal for its
    /// call site so the diff can match frames between renders, and any new frame needs a number not
    /// used elsewhere in this method.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "p-5");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "pl-5 w-75");
        builder.AddAttribute(4, "id", "settings-container");
        if (PageLoading)
        {
            builder.AddContent(5, SharedLoc["Loading"].Value);
        }
        else if (AppState.CurrentUserInfoModel != null)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "personal-settings");
            builder.OpenElement(8, "h1");
            builder.AddContent(9, Loc["My Account"].Value);
            builder.CloseElement();

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "form-row mb-3");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "col");
            builder.OpenElement(15, "label");
            builder.AddAttribute(16, "class", "text-melnelix-black exo-600 font-size-12");
            builder.AddAttribute(17, "for", "firstname-input");
            builder.AddContent(18, SharedLoc["First Name"].Value);
            builder.CloseElement();
            builder.OpenElement(20, "input");
            builder.AddAttribute(21, "id", "firstname-input");
            builder.AddAttribute(22, "type", "text");
            builder.AddAttribute(23, "class", "form-control radius-8 exo-600 font-size-14");
            builder.AddAttribute(24, "value", BindConverter.FormatValue(updateModel.FirstName));
            // The binder writes the value back only when the browser raises change, which happens
            // on commit or blur rather than on each keystroke.
            builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => updateModel.FirstName = value, updateModel.FirstName));
            // Tells the renderer that this onchange handler updates the value attribute, so the
            // input's DOM value and the render tree stay in sync.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "col");
            builder.OpenElement(29, "label");
            builder.AddAttribute(30, "class", "text-melnelix-black exo-600 font-size-12");
            builder.AddAttribute(31, "for", "lastname-input");
            builder.AddContent(32, SharedLoc["Last Name"].Value);
            builder.CloseElement();
            builder.OpenElement(34, "input");
            builder.AddAttribute(35, "id", "lastname-input");
            builder.AddAttribute(36, "type", "text");
            builder.AddAttribute(37, "class", "form-control radius-8 exo-600 font-size-14");
            builder.AddAttribute(38, "value", BindConverter.FormatValue(updateModel.LastName));
            builder.AddAttribute(39, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => updateModel.LastName = value, updateModel.LastName));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            // Closes the form-row opened for the two name columns.
            builder.CloseElement();

            if (ShowChangeEmail)
            {
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "form-group");
                builder.OpenElement(42, "label");
                builder.AddAttribute(43, "class", "text-melnelix-black exo-600 font-size-12");
                builder.AddAttribute(44, "for", "email-input");
                builder.AddContent(45, SharedLoc["Email"].Value);
                builder.CloseElement();
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "row");
                // The email input is plain markup with no binding, so the component never reads
                // what is typed there; the button beside it opens ChangeEmailModal instead.
                builder.AddMarkupContent(49, "<div class=\"col\"><input id=\"email-input\" type=\"text\" class=\"form-control radius-8 exo-600 font-size-14\"></div>");
                builder.OpenElement(50, "div");
                builder.AddAttribute(51, "class", "col");
                builder.OpenElement(52, "button");
                builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenChangeEmailModal));
                builder.AddAttribute(54, "class", "exo-700 btn btn-melnelix-secondary ml-2");
                builder.AddContent(55, Loc["Change Email"].Value);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "form-group");
            builder.OpenElement(58, "label");
            builder.AddAttribute(59, "class", "text-melnelix-black exo-600 font-size-12");
            builder.AddAttribute(60, "for", "signature-input");
            builder.AddContent(61, Loc["Signature"].Value);
            builder.CloseElement();
            // The file input is hidden and has no label click target of its own. The Change button
            // below finds it through the id "signature-input", so that id, the label's for
            // attribute and the button's selector must match.
            builder.OpenComponent<InputFile>(63);
            builder.AddAttribute(64, "hidden", (object)true);
            builder.AddAttribute(65, "accept", (object)"image/*");
            builder.AddAttribute(66, "id", (object)"signature-input");
            // Choosing a file runs LoadSignaturePreview, which uploads it straight away if it is a
            // PNG.
            builder.AddAttribute(67, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, LoadSignaturePreview));
            builder.CloseComponent();
            builder.OpenElement(69, "div");
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "style", "display: inline-block");
            builder.AddAttribute(72, "class", "radius-8");
            builder.AddAttribute(73, "id", "signature-preview");
            builder.AddAttribute(74, "width", SignatureSrcWidth);
            builder.AddAttribute(75, "height", SignatureSrcHeight);
            // Once LoadSignaturePreview sets SignatureId on the shared model, the next render
            // takes this branch and shows the stored image instead of the placeholder.
            if (AppState.CurrentUserInfoModel.SignatureId.HasValue)
            {
                var signatureUrl = AppState.GetImageUrl(AppState.CurrentUserInfoModel.SignatureId.Value);
                builder.OpenElement(76, "img");
                builder.AddAttribute(77, "src", signatureUrl);
                builder.AddAttribute(78, "class", "radius-8");
                // Inline size of 246 by 80 px, the same as the container's width and height
                // attributes.
                builder.AddAttribute(79, "style", $"width: {SignatureSrcWidth}px; height: {SignatureSrcHeight}px");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(80, "div");
                // Top padding is SignatureSrcHeightQuarter, a quarter of the height (80 / 4 = 20px),
                // not half.
                builder.AddAttribute(81, "style", $" padding-top: {SignatureSrcHeightQuarter}px; border-radius: 8px; border: 1px #DBDDE0 solid; width: {SignatureSrcWidth}px; height: {SignatureSrcHeight}px");
                builder.AddMarkupContent(82, "<div style=\"text-align: center; color: #1E2430; font-size: 14px; font-weight: 600; letter-spacing: 0.20px; word-wrap: break-word\">Upload Signature </div>");
                builder.AddMarkupContent(83, "<div style=\"text-align: center; color: #52575C; font-size: 14px; font-weight: 500; letter-spacing: 0.20px; word-wrap: break-word\">.PNG files only</div>");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.OpenElement(85, "button");
            // This onclick is a plain string attribute, so the browser runs it as script and no
            // .NET callback is involved.
            builder.AddAttribute(86, "onclick", "document.querySelector('#signature-input').click()");
            builder.AddAttribute(87, "class", "exo-700 btn btn-melnelix-secondary ml-2");
            builder.AddAttribute(88, "style", "min-width: 5rem;");
            builder.AddContent(89, SharedLoc["Change"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (EmailPending)
            {
                builder.AddMarkupContent(90, "<i class=\"fas fa-check\" style=\"color: #59db29;\"></i>");
                builder.OpenElement(91, "span");
                builder.AddContent(92, Loc["Verification Message 1"].Value);
                // The literal text " { EMAIL }" sits between the two localized halves of the
                // message.
                builder.AddContent(93, " { EMAIL }");
                builder.AddContent(94, Loc["Verification Message 2"].Value);
                builder.CloseElement();
            }
            // Closes the personal-settings block opened at the top of the user-info branch.
            builder.CloseElement();

            builder.AddMarkupContent(95, "<hr>");
            // OnInitializedAsync sets this from the sub claim.
            if (ShowChangePassword)
            {
                builder.OpenElement(96, "div");
                builder.AddAttribute(97, "class", "password-settings");
                builder.AddMarkupContent(98, "<h1>Password</h1>");
                builder.OpenElement(99, "button");
                builder.AddAttribute(100, "class", "exo-700 btn btn-melnelix-primary btn-block mb-3 width:50%");
                builder.AddAttribute(101, "style", "width:auto");
                builder.AddAttribute(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetPassword));
                builder.AddContent(103, "Reset Password");
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        // Both closes run in every branch and match the padding wrapper and settings-container
        // opened first.
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(105, "<style>\r\n\t.input-half-width {\r\n\t\twidth: 50%;\r\n\t}\r\n</style>");
    }

    /// <summary>
    /// Asks the API to start a password reset; only a true result shows the email-sent modal, and a
    /// false result shows nothing.
    /// </summary>
    public async void ResetPassword()
    {
        var state = await AuthenticationStateProvider.GetAuthenticationStateAsync();
        var user = state.User;
        

        if (await ApiClient.User_ResetPasswordAsync())
        {
            var options = new ModalOptions()
            {
                HideCloseButton = true,
                Position = ModalPosition.MiddleCenter
            };

            // Shown with an empty title and not awaited, so the method ends while the modal stays
            // open.
            Modal.Show<ResetPasswordEmailSentModal>(string.Empty, options);
        }

    }

    /// <summary>
    /// Runs once per component instance. ShowChangePassword becomes true only when a sub claim
    /// exists and starts with the checked prefix; a null state, a null user or a missing claim
    /// leaves it false.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        ShowChangePassword = false;

        var state = await AuthenticationStateProvider.GetAuthenticationStateAsync();
        var user = state?.User;
        // If the principal carries several sub claims, only the first is considered.
        var sub = user?.Claims.Where(c => c.Type == "sub")
                   .Select(c => c.Value)
                   .FirstOrDefault();
        if(sub != null)
        {
            if (sub.StartsWith("auth0"))
            {
                ShowChangePassword = true;
            }
        }
    }
    /// <summary>
    /// Runs after initialization and again whenever parameters change. If user info is still null
    /// after loading, updateModel stays new and the name fields render empty.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await AppState.GetUserInfoIfNull();
        updateModel = new UpdateUserInfoModel();
        if (AppState.CurrentUserInfoModel != null)
        {
            updateModel.FirstName = AppState.CurrentUserInfoModel.FirstName;
            updateModel.LastName = AppState.CurrentUserInfoModel.LastName;
        }
    }

    /// <summary>
    /// Restores the edit buffer from the shared model and does nothing while that model is null.
    /// </summary>
    private void CancelChanges()
    {
        if (AppState.CurrentUserInfoModel != null)
        {
            updateModel.FirstName = AppState.CurrentUserInfoModel.FirstName;
            updateModel.LastName = AppState.CurrentUserInfoModel.LastName;
        }
    }

    /// <summary>
    /// Saves first, then refreshes AppState so the shared model shows the saved names, then raises
    /// the organization-updated notification. An exception from the save stops the later steps.
    /// </summary>
    private async Task SaveChanges()
    {
        await ApiClient.User_UpdateUserProfileAsync(updateModel);
        await AppState.RefreshUserInfo();
        AppState.CallOrgIdUpdated();
    }

    /// <summary>
    /// Waits for ChangeEmailModal to close and returns early on cancel or null data. Data that is
    /// not a string throws InvalidCastException at the cast.
    /// </summary>
    private async void OpenChangeEmailModal()
    {
        var parameters = new ModalParameters();
        var options = new ModalOptions()
        {
            HideCloseButton = true,
            Position = ModalPosition.MiddleCenter
        };
        var result = await Modal.Show<ChangeEmailModal>(string.Empty, parameters, options).Result;
        if (result.Cancelled) return;

        if (result.Data == null) return;

        var email = (string)result.Data;

    }

    /// <summary>
    /// The stream is opened before the type check and is limited to 512,000 bytes. Per the
    /// browser-file API, a larger file makes OpenReadStream throw; the catch below logs that, and
    /// nothing is uploaded.
    /// </summary>
    private async Task LoadSignaturePreview(InputFileChangeEventArgs e)
    {
        var signature = SignatureFileUploaded = e.File;

        try
        {
            var file = new FileParameter(signature.OpenReadStream(512_000), signature.Name, signature.ContentType);

            // Only content types that ImageFileTypes maps to Png are uploaded; every other type
            // shows the ImageAcceptError modal.
            if (ImageFileTypes.GetImageFileType(signature.ContentType) == ImageFileType.Png)
            {
                if (AppState.CurrentUserInfoModel != null)
                {
                    // This is the same object as AppState.CurrentUserInfoModel, since that value
                    // is a nullable reference, so setting SignatureId below changes the shared
                    // state that the preview reads.
                    var updatedUserInfoModel = AppState.CurrentUserInfoModel;
                    var imageId = await ApiClient.File_UploadSignatureFileAsync(file, signature.Name);

                    updatedUserInfoModel.SignatureId = imageId;
                }
            }
            else
            {
                var options = new ModalOptions()
                {
                    HideCloseButton = true,
                    Position = ModalPosition.MiddleCenter
                };

                var result = await Modal.Show<ImageAcceptError>(string.Empty, options).Result;
            }
        }
        catch(Exception ex)
        {
            // Only the exception message is logged, and the user gets no on-screen error.
            logger.Debug(ex.Message);
        }
    }
    private const int SignatureSrcWidth = 246;
    private const int SignatureSrcHeight = 80;
    /// <summary>
    /// With a height of 80 this is 80 / 4 = 20.
    /// </summary>
    private const int SignatureSrcHeightQuarter = SignatureSrcHeight / 4;
}
