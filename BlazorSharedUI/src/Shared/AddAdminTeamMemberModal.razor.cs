/*
 * Renders an invite form whose inputs write straight into the Model parameter through change
 * binders. On submit it closes the surrounding Blazored modal with that same Model as the result.
 * The form fields appear only while Model is non-null; the title, the instructions and both
 * buttons render either way. Cancel ends the modal as cancelled, while Confirm ends it as Ok every
 * time, carrying the model only when an e-mail was entered. Both handlers dereference the
 * BlazoredModal cascade without a check, so the component must be shown through the Blazored modal
 * service.
 */
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;


namespace BlazorSharedUI.Shared;

/// <summary>
/// Invite dialog. Closes with the edited InviteLinkCreateModel as data, or with no data when the
/// model is null or has no e-mail.
/// </summary>
[Authorize]
public class AddAdminTeamMemberModal : ComponentBase
{
    /// <summary>
    /// Each sequence number is a literal tied to one source position, so the renderer's diff can
    /// match frames between renders. Gaps such as 5, 11 or 19 are harmless. Computing the numbers,
    /// or giving one to a different element, would make later updates match the wrong frames.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container-fluid");

        builder.OpenElement(2, "h2");
        builder.AddAttribute(3, "class", "text-center");
        builder.AddContent(4, Loc["AddTeamMember"]);
        builder.CloseElement();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row mb-5 ml-2 mr-2");
        builder.OpenElement(8, "span");
        builder.AddAttribute(9, "class", "text-melnelix-black text-center exo-500");
        builder.AddContent(10, Loc["EnterDetailsInvite"]);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(12, "div");
        // When Model is null this wrapper div stays empty, so the dialog shows only headings and
        // buttons, and Confirm then closes with no data.
        if (Model != null)
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "form-group");
            builder.OpenElement(15, "label");
            builder.AddAttribute(16, "class", "text-melnelix-black exo-600 font-size-12");
            builder.AddAttribute(17, "for", "firstname-input-modal");
            builder.AddContent(18, SharedLoc["Name"]);
            builder.CloseElement();
            builder.OpenElement(20, "input");
            builder.AddAttribute(21, "id", "firstname-input-modal");
            builder.AddAttribute(22, "type", "text");
            builder.AddAttribute(23, "class", "form-control radius-8 exo-600 font-size-14");
            builder.AddAttribute(24, "value", BindConverter.FormatValue(Model.Name));
            // The binder assigns on the change event, so Model.Name changes when the field is
            // committed or loses focus, not on each keystroke. SetUpdatesAttributeName below tells
            // the renderer that this handler keeps the value attribute current.
            builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, value => Model.Name = value, Model.Name));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "form-group");
            builder.OpenElement(29, "label");
            builder.AddAttribute(30, "class", "text-melnelix-black exo-600 font-size-12");
            builder.AddAttribute(31, "for", "email-input-modal");
            builder.AddContent(32, SharedLoc["Email"]);
            builder.CloseElement();
            builder.OpenElement(34, "div");
            builder.OpenElement(35, "input");
            builder.AddAttribute(36, "id", "email-input-modal");
            builder.AddAttribute(37, "type", "text");
            builder.AddAttribute(38, "class", "form-control radius-8 exo-600 font-size-14");
            builder.AddAttribute(39, "value", BindConverter.FormatValue(Model.Email));
            builder.AddAttribute(40, "onchange", EventCallback.Factory.CreateBinder(this, value => Model.Email = value, Model.Email));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "form-group");
            builder.OpenElement(44, "label");
            builder.AddAttribute(45, "class", "text-melnelix-black exo-600 font-size-12");
            builder.AddAttribute(46, "for", "role-select-modal");
            builder.AddContent(47, SharedLoc["Role"]);
            builder.CloseElement();
            builder.OpenElement(49, "select");
            builder.AddAttribute(50, "class", "form-control radius-8 exo-600 font-size-14");
            builder.AddAttribute(51, "id", "role-select-modal");
            // Model.Role is formatted and parsed as a RoleType, so each option's value, which is
            // the role itself, is converted back to the enum by the binder when the selection
            // changes.
            builder.AddAttribute(52, "value", BindConverter.FormatValue<RoleType>(Model.Role));
            builder.AddAttribute(53, "onchange", EventCallback.Factory.CreateBinder<RoleType>(this, value => Model.Role = value, Model.Role));
            builder.SetUpdatesAttributeName("value");
            // Only Administrator and Superuser are offered, however many members RoleType has.
            // Sequence numbers 54 to 56 are reused on every pass, as is expected for frames
            // emitted inside a loop.
            foreach (var role in Enum.GetValues<RoleType>())
            {
                if (role == RoleType.Administrator || role == RoleType.Superuser)
                {
                    builder.OpenElement(54, "option");
                    builder.AddAttribute(55, "value", role);
                    builder.AddContent(56, Enum.GetName(role));
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "d-flex justify-content-center");
        builder.OpenElement(60, "button");
        builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(62, "class", "exo-700 btn btn-melnelix-default pl-4 pr-4 mr-3");
        builder.AddContent(63, SharedLoc["Cancel"]);
        builder.CloseElement();
        builder.OpenElement(65, "button");
        builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
        builder.AddAttribute(67, "class", "exo-700 btn btn-melnelix-primary pl-4 pr-4 ml-3");
        builder.AddContent(68, SharedLoc["Submit"]);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    protected IClient ApiClient => ClientFactory.GetClient();
    [CascadingParameter]
    BlazoredModalInstance? BlazoredModal { get; set; }

    /// <summary>
    /// A cancelled result lets callers tell a dismissal apart from Confirm's Ok result that carries
    /// no data.
    /// </summary>
    private async Task Cancel()
    {
        await BlazoredModal!.CancelAsync();
    }
    private async Task Confirm()
    {

        // A missing or empty e-mail closes as Ok with no data, so the caller shows its email error
        // and gets no model to act on.
        if(Model == null || String.IsNullOrEmpty( Model.Email))
        {
            await BlazoredModal!.CloseAsync(ModalResult.Ok());
            return ;
        }

        Model.Email = Model.Email.Trim();
        // InviteType is set to "Superuser" for every returned model, independent of the Role
        // picked in the select.
        Model.InviteType = "Superuser";

        // The binders have already written the entered name, e-mail and role into Model, so the
        // caller receives them together with the trimmed e-mail.
        await BlazoredModal!.CloseAsync(ModalResult.Ok(Model));
    }

    [Inject]
    private IStringLocalizer<SharedResource> SharedLoc { get; set; } = default!;
    [Inject]
    private BaseClientFactory ClientFactory { get; set; } = default!;
    [Inject]
    private IAppState AppState { get; set; } = default!;
    [Inject]
    private IStringLocalizer<AddAdminTeamMemberModal> Loc { get; set; } = default!;
    /// <summary>
    /// The default is a fresh model, so the form renders even when the caller passes nothing.
    /// Passing null explicitly hides the fields instead.
    /// </summary>
    [Parameter] 
    public InviteLinkCreateModel Model { get; set; } = new InviteLinkCreateModel();
}
