/*
 * Renders a modal form in which the user picks a person, respirator, respirator size, protocol and
 * connected device for a new fit test, and returns those picks to whoever opened the modal. The
 * parent passes the option arrays in as parameters. BuildRenderTree draws one drop-down per array
 * through RenderSelect, and each drop-down writes the chosen position straight into the Params
 * struct field. Confirm hands a copy of Params back through the cascaded Blazored modal instance,
 * while Cancel closes it with a cancelled result. Each stored value is an index into the array
 * that was shown, so the caller must read it against the same arrays it passed in.
 */
using Microsoft.AspNetCore.Authorization;
using Api.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using RenneRix;

using Blazored.Modal;
using Blazored.Modal.Services;

using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class NewTestModal : ComponentBase
    {
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private IStringLocalizer<NewTestModal> Loc { get; set; }

        [Parameter]
        public ManagePersonModel[] People { get; set; } = Array.Empty<ManagePersonModel>();
        [Parameter]
        public Device[] ConnectedDevices { get; set; } = Array.Empty<Device>();
        [Parameter]
        public RespiratorModel[] Respirators { get; set; } = Array.Empty<RespiratorModel>();
        [Parameter]
        public ProtocolModel[] Protocols { get; set; } = Array.Empty<ProtocolModel>();
        [Parameter]
        public string[] RespiratorSizes { get; set; } = Array.Empty<string>();

        /// <summary>
        /// Supplied by the Blazored modal container that hosts this component; Cancel and Confirm
        /// both depend on it being present.
        /// </summary>
        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }

        private async Task Cancel()
            => await BlazoredModal.CancelAsync();
        /// <summary>
        /// Params is a struct, so the result carries a snapshot of the selections as they stand
        /// when Start is clicked.
        /// </summary>
        private async Task Confirm()
            => await BlazoredModal.CloseAsync(ModalResult.Ok(Params));

        /// <summary>
        /// Left at its default, so every index starts at 0. The setter lambdas in BuildRenderTree
        /// assign into this field itself rather than a copy, because it is a field and not a
        /// property.
        /// </summary>
        public TestParams Params;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");

            builder.OpenElement(2, "h2");
            builder.AddAttribute(3, "class");
            builder.AddContent(4, Loc["New Fit Test"]);
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "ml-1 mr-2");

            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class");
            builder.AddContent(9, Loc["Fill out the test details"]);
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "mt-2 mb-5");
            builder.OpenElement(12, "form");

            // Sequence numbers 13 to 17 each open a separate region, so RenderSelect's inner
            // numbering can repeat across the five drop-downs. Option texts are rebuilt from the
            // arrays on every render; for example, a first respirator with manufacturer A and
            // model B is listed as "A B" with option value 0.
            RenderSelect(builder, 13, "inputPerson", Loc["Person"],
                Params.SelectedPersonIndex, value => Params.SelectedPersonIndex = value,
                People.Select(p => p.Name).ToArray());
            RenderSelect(builder, 14, "inputResp", SharedLoc["Respirator"],
                Params.SelectedRespiratorIndex, value => Params.SelectedRespiratorIndex = value,
                Respirators.Select(r => $"{r.Manufacturer} {r.Model}").ToArray());
            RenderSelect(builder, 15, "inputRespSize", Loc["Respirator Size"],
                Params.SelectedRespiratorSizeIndex, value => Params.SelectedRespiratorSizeIndex = value,
                RespiratorSizes);
            RenderSelect(builder, 16, "inputProtocol", SharedLoc["Protocol"],
                Params.SelectedProtocolIndex, value => Params.SelectedProtocolIndex = value,
                Protocols.Select(p => p.Name).ToArray());
            RenderSelect(builder, 17, "inputDevice", SharedLoc["Device"],
                Params.SelectedDeviceIndex, value => Params.SelectedDeviceIndex = value,
                ConnectedDevices.Select(d => d.GetInfo().Name).ToArray());

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "d-flex justify-content-end");

            builder.OpenElement(20, "button");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(22, "class", "exo-700 btn btn-melnelix-default");
            builder.AddContent(23, SharedLoc["Cancel"]);
            builder.CloseElement();

            // Inserts whitespace between the Cancel and Start buttons.
            builder.AddMarkupContent(24, "\n");

            builder.OpenElement(25, "button");
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
            builder.AddAttribute(27, "class", "exo-700 btn btn-melnelix-primary ml-3");
            builder.AddContent(28, SharedLoc["Start"]);
            builder.AddMarkupContent(29, " <i class=\"fas fa-arrow-right\"></i>");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Draws a labelled select that is bound two-way to an int. The current value is formatted
        /// to text, and on change the binder parses the chosen option's value back to an int and
        /// passes it to setValue. The label's for attribute and the select's id share the given id.
        /// </summary>
        private void RenderSelect(RenderTreeBuilder builder, int sequence, string id, string label,
            int value, Action<int> setValue, IReadOnlyList<string> options)
        {
            // A region restarts sequence numbering inside it, which lets the fixed numbers 0 to 13
            // below be reused on each call.
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");

            builder.OpenElement(2, "label");
            builder.AddAttribute(3, "for", id);
            builder.AddContent(4, label);
            builder.CloseElement();

            builder.OpenElement(5, "select");
            builder.AddAttribute(6, "id", id);
            builder.AddAttribute(7, "class", "form-control radius-8");
            builder.AddAttribute(8, "value", BindConverter.FormatValue(value));
            builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
            // Tells the renderer that the onchange handler updates the value attribute, so the
            // browser's current value and the render tree stay in step.
            builder.SetUpdatesAttributeName("value");

            // Each option's value is its position in options, and that position is what setValue
            // receives. An empty list renders a select with no options.
            for (int i = 0; i < options.Count; i++)
            {
                builder.OpenElement(10, "option");
                builder.AddAttribute(11, "value", i);
                builder.AddAttribute(12, "selected", i == 0);
                builder.AddContent(13, options[i]);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();

            builder.CloseRegion();
        }

        public struct TestParams
        {
            public int SelectedPersonIndex;
            public int SelectedDeviceIndex;
            public int SelectedProtocolIndex;
            public int SelectedRespiratorIndex;
            public int SelectedRespiratorSizeIndex;
        }
    }
}
