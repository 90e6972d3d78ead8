/*
 * Renders a person form with first- and last-name inputs bound to component fields. On Save it
 * closes the enclosing Blazored modal with a new UserInfoModel built from those two values. The
 * heading and the introductory text show only when no @operator parameter is supplied. Save clears
 * formHasErrors, runs ValidateDetails and closes on success, then re-renders so the error line
 * reflects the current flag. Cancel closes the modal as cancelled. Both handlers require the
 * BlazoredModal cascade to be present.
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
using Serilog;

namespace BlazorSharedUI.Shared;

[Authorize]
public class AddOperatorModal : ComponentBase
{
    private static readonly ILogger logger = Log.ForContext<ManagePersonModal>();

    protected IClient ApiClient => ClientFactory.GetClient();
    [CascadingParameter]
    BlazoredModalInstance? BlazoredModal { get; set; }
    [Parameter]
    public ManagePersonModel? @operator { get; set; }
    private List<UserInfoModel> operators = new List<UserInfoModel>();
    /// <summary>
    /// The name fields start as empty strings, so an untouched form yields empty, not null,
    /// FirstName and LastName.
    /// </summary>
    protected String firstName{ get; set; } = "";
    protected String middleName { get; set; } = "";
    protected String lastName { get; set; } = "";  
    protected Boolean isEditing = false;
    /// <summary>
    /// When true, the reserved error area below the form shows a fixed message. Save resets it at
    /// the start of every attempt.
    /// </summary>
    protected Boolean formHasErrors = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "container-fluid");
        // A non-null @operator suppresses the title and the introductory span. The name fields
        // still start empty, because nothing here copies values from it.
        if (@operator == null)
        {
            builder.OpenElement(2, "h2");
            builder.AddAttribute(3, "class");
            builder.AddContent(4, Loc["CreateOperator"]);
            builder.CloseElement();
        }

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "my-3 ml-2 mr-4");
        if (@operator == null)
        {
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class");
            builder.AddContent(9, Loc["To add a new operator"]);
            builder.CloseElement();
        }

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "mt-2");
        builder.OpenElement(12, "form");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "form-row mb-3");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "col");
        builder.OpenElement(17, "label");
        builder.AddAttribute(18, "class", "text-melnelix-black exo-600 font-size-16");
        builder.AddAttribute(19, "for", "firstName");
        builder.AddContent(20, SharedLoc["First Name"]);
        builder.CloseElement();
        builder.OpenElement(22, "input");
        builder.AddAttribute(23, "type", "text");
        builder.AddAttribute(24, "class", "form-control radius-8");
        builder.AddAttribute(25, "id", "firstName");
        builder.AddAttribute(26, "value", BindConverter.FormatValue(firstName));
        // Binding fires on the change event, so firstName updates when the input is committed or
        // loses focus rather than per keystroke. SetUpdatesAttributeName keeps the rendered value
        // attribute in step with the field.
        builder.AddAttribute(27, "onchange", EventCallback.Factory.CreateBinder(this, value => firstName = value, firstName));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "col");
        builder.OpenElement(31, "label");
        builder.AddAttribute(32, "class", "text-melnelix-black exo-600 font-size-16");
        builder.AddAttribute(33, "for", "lastName");
        builder.AddContent(34, SharedLoc["Last Name"]);
        builder.CloseElement();
        builder.OpenElement(36, "input");
        builder.AddAttribute(37, "type", "text");
        builder.AddAttribute(38, "class", "form-control radius-8");
        builder.AddAttribute(39, "id", "lastName");
        builder.AddAttribute(40, "value", BindConverter.FormatValue(lastName));
        builder.AddAttribute(41, "onchange", EventCallback.Factory.CreateBinder(this, value => lastName = value, lastName));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "my-2");
        // The min-height keeps space reserved for the error line, so the buttons below do not
        // shift when the message appears or disappears.
        builder.AddAttribute(45, "style", "min-height:2rem");
        if (formHasErrors)
        {
            builder.AddMarkupContent(46, "<p class=\"text-red\"> Error submitting person. Please review fields.</p>");
        }
        builder.CloseElement();

        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "d-flex justify-content-end");
        builder.OpenElement(50, "button");
        builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(52, "class", "exo-700 btn btn-melnelix-default");
        builder.AddContent(53, SharedLoc["Cancel"]);
        builder.CloseElement();
        builder.OpenElement(55, "button");
        builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
        builder.AddAttribute(57, "class", "exo-700 btn btn-melnelix-primary ml-3");
        builder.AddContent(58, SharedLoc["Save"]);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
   
    private async Task Cancel()
    {
        await BlazoredModal!.CancelAsync();
    }
    private async Task Save()
    {
        formHasErrors = false;
        if(ValidateDetails())
        {
           // The result is a new UserInfoModel holding only the two names. For example, firstName
           // "first" and lastName "last" produce FirstName "first" and LastName "last", with every
           // other property left at its default.
           await BlazoredModal!.CloseAsync(ModalResult.Ok(new UserInfoModel
           {
               FirstName = firstName,
               LastName = lastName,
           }));
        }
        // Re-renders after the attempt so the error area matches the current value of
        // formHasErrors.
        StateHasChanged();
    }
    private Boolean ValidateDetails() {
  
        return true;
    }
    [Inject]
    private IStringLocalizer<SharedResource> SharedLoc { get; set; } = default!;
    [Inject]
    private BaseClientFactory ClientFactory { get; set; } = default!;
    [Inject]
    private IAppState AppState { get; set; } = default!;
    [Inject]
    private IStringLocalizer<AddOperatorModal> Loc { get; set; } = default!;
}
