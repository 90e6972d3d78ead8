/*
 * Presents a modal form where the user picks a respirator, a size and, when the app state enables
 * comfort assessment, a comfort score and a user competency, then returns these to the opener as a
 * RespiratorDetails result. On initialization the size names are fetched from the API into
 * sizeList, which fills the size dropdown. The user can switch the size control to a text box; on
 * Done, a typed size is first created through the API and becomes SelectedSize before the modal
 * closes. The Done button can only be clicked when CanConfirm passes, and a failed size creation
 * keeps the modal open with an error line.
 */
using Api.Client;
using Api.Client.Factories;
using Blazored.Modal;
using Blazored.Modal.Services;
using BlazorSharedUI.Models;
using BlazorSharedUI.Resources.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public class RespiratorDetailsModal : ComponentBase
    {
        [CascadingParameter]
        public IModalService Modal { get; set; }

        [CascadingParameter]
        BlazoredModalInstance BlazoredModal { get; set; }

        [Parameter]
        public List<RespiratorModel> ValidRespirators { get; set; }

        /// <summary>
        /// Starts at 0 unless the opener passes an id; 0 matches the "-" placeholder option, and
        /// CanConfirm treats it as no respirator chosen.
        /// </summary>
        [Parameter]
        public int SelectedRespiratorId { get; set; }
        
        /// <summary>
        /// Defaults to "N/A" and is only overwritten by the size dropdown's binder or by a
        /// successful size creation in HandleSizeCreation.
        /// </summary>
        [Parameter]
        public string SelectedSize { get; set; } = "N/A";

        [Parameter]
        public bool ShowComfortAssessment { get; set; } = true;

        /// <summary>
        /// Null means no score chosen yet: the comfort select then offers a "-" placeholder, and
        /// CanConfirm blocks Done while comfort assessment is enabled.
        /// </summary>
        [Parameter]
        public ComfortScore? SelectedComfortScore { get; set; }

        [Parameter]
        public ComfortCompetency? SelectedComfortUserCompetency { get; set; }

        /// <summary>
        /// Asks the factory for a client on every access rather than holding one in a field.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        [Inject]
        private IAppState AppState { get; set; }

        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; }

        [Inject]
        private IStringLocalizer<RespiratorDetailsModal> Loc { get; set; }

        [Inject]
        private BaseClientFactory ClientFactory { get; set; }

        /// <summary>
        /// True while the size field is a free-text box instead of the dropdown; it decides which
        /// control is rendered, the caption and link texts, and whether Confirm creates a size
        /// before closing.
        /// </summary>
        protected bool isEnteringNewSize { get; set; }
        /// <summary>
        /// Filled by InitSizes; it stays empty if the fetch fails, leaving the size dropdown
        /// without options.
        /// </summary>
        protected List<string> sizeList { get; set; } = new List<string>();
        /// <summary>
        /// Bound to the new-size text box; it survives toggling back to the dropdown, so switching
        /// again shows the earlier text.
        /// </summary>
        protected string newSizeName { get; set; } = "";
        /// <summary>
        /// Set by Confirm when size creation fails and rendered as a red paragraph; Confirm clears
        /// it at the start of every attempt.
        /// </summary>
        private string errorMessage = "";

        private string formLabelClasses = "text-melnelix-black exo-600 font-size-12";
        private string inputSelectClasses = "form-control radius-8 exo-600 font-size-14";
        private string inputTextClasses = "form-control radius-8";
        private static readonly Serilog.ILogger logger = Serilog.Log.ForContext<RespiratorDetailsModal>();

        /// <summary>
        /// Builds the markup by hand. Each sequence number belongs to one source position, and
        /// loops reuse the same numbers for every item so the renderer's diff can match elements
        /// across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container-fluid");

            builder.OpenElement(2, "h2");
            builder.AddAttribute(3, "class");
            builder.AddContent(4, Loc["Modal Title"].Value);
            builder.CloseElement();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "my-3 ml-1 mr-2");

            // Respirator selection
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "form-group");
            builder.OpenElement(10, "label");
            builder.AddAttribute(11, "class", formLabelClasses);
            builder.AddAttribute(12, "for", "respirator");
            builder.AddContent(13, Loc["Respirator Description"].Value);
            builder.CloseElement();
            builder.OpenElement(15, "select");
            builder.AddAttribute(16, "id", "respirator");
            builder.AddAttribute(17, "class", inputSelectClasses);
            // FormatValue turns the int into the attribute string, and CreateBinder parses the
            // chosen option back into SelectedRespiratorId. SetUpdatesAttributeName tells the
            // renderer that this handler updates "value", which keeps the two-way binding in step.
            builder.AddAttribute(18, "value", BindConverter.FormatValue(SelectedRespiratorId));
            builder.AddAttribute(19, "onchange", EventCallback.Factory.CreateBinder(this, value => SelectedRespiratorId = value, SelectedRespiratorId));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(20, "option");
            // Placeholder with value 0, which CanConfirm treats as no respirator chosen.
            builder.AddAttribute(21, "value", "0");
            builder.AddContent(22, "-");
            builder.CloseElement();
            // A null or empty list leaves only the placeholder, so Done stays disabled.
            if (ValidRespirators != null && ValidRespirators.Any())
            {
                foreach (var respirator in ValidRespirators)
                {
                    builder.OpenElement(23, "option");
                    builder.AddAttribute(24, "value", respirator.Id);
                    builder.AddContent(25, respirator.Description);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            // Respirator size
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "form-group");
            builder.OpenElement(29, "label");
            builder.AddAttribute(30, "class", formLabelClasses);
            builder.AddAttribute(31, "for", "respirator-size");
            builder.AddContent(32, Loc["Respirator Size"].Value);
            builder.CloseElement();
            // Renders either a text box bound to newSizeName or a dropdown bound to SelectedSize;
            // only one of them exists in the DOM at a time.
            if (isEnteringNewSize)
            {
                builder.OpenElement(33, "input");
                builder.AddAttribute(34, "id", "newSize");
                builder.AddAttribute(35, "type", "text");
                builder.AddAttribute(36, "class", inputTextClasses);
                builder.AddAttribute(37, "value", BindConverter.FormatValue(newSizeName));
                builder.AddAttribute(38, "onchange", EventCallback.Factory.CreateBinder(this, value => newSizeName = value, newSizeName));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(39, "select");
                builder.AddAttribute(40, "id", "respirator-size");
                builder.AddAttribute(41, "class", inputSelectClasses);
                builder.AddAttribute(42, "value", BindConverter.FormatValue(SelectedSize));
                builder.AddAttribute(43, "onchange", EventCallback.Factory.CreateBinder(this, value => SelectedSize = value, SelectedSize));
                builder.SetUpdatesAttributeName("value");
                if (sizeList != null)
                {
                    foreach (var size in sizeList)
                    {
                        builder.OpenElement(44, "option");
                        builder.AddAttribute(45, "value", size);
                        builder.AddContent(46, size);
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
            }
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "mt-2");
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "exo-400 font-size-14 text-melnelix-grey");
            // Caption and link text come from helper methods that flip with isEnteringNewSize, and
            // clicking the link calls ToggleEnteringNewSize.
            builder.AddContent(51, newSizeSwapCaptionText());
            builder.CloseElement();
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "hover-pointer exo-600 font-size-14 text-melnelix-primary");
            builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleEnteringNewSize));
            builder.AddContent(56, newSizeSwapButtonText());
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Comfort assessment
            if (AppState.HasComfortAssessment)
            {
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "form-group");
                builder.OpenElement(59, "label");
                builder.AddAttribute(60, "class", formLabelClasses);
                builder.AddAttribute(61, "for", "comfort-assessment");
                builder.AddContent(62, Loc["Comfort Assessment"].Value);
                builder.CloseElement();
                builder.OpenElement(64, "select");
                builder.AddAttribute(65, "id", "comfort-assessment");
                builder.AddAttribute(66, "class", inputSelectClasses);
                builder.AddAttribute(67, "value", BindConverter.FormatValue<ComfortScore?>(SelectedComfortScore));
                builder.AddAttribute(68, "onchange", EventCallback.Factory.CreateBinder<ComfortScore?>(this, value => SelectedComfortScore = value, SelectedComfortScore));
                builder.SetUpdatesAttributeName("value");
                // The "-1" placeholder appears only while no score is set. Once a score is chosen
                // the placeholder is no longer rendered, so this control cannot clear the choice
                // back to null.
                if (!SelectedComfortScore.HasValue)
                {
                    builder.OpenElement(69, "option");
                    builder.AddAttribute(70, "value", "-1");
                    builder.AddContent(71, "-");
                    builder.CloseElement();
                }
                // Every enum member becomes an option. Its label is looked up in SharedLoc under
                // the enum type name joined to the member name, so a member X of ComfortScore uses
                // the key "ComfortScoreX".
                foreach (ComfortScore score in Enum.GetValues(typeof(ComfortScore)))
                {
                    builder.OpenElement(72, "option");
                    builder.AddAttribute(73, "value", score);
                    builder.AddContent(74, SharedLoc[score.GetType().Name + score.ToString()].Value);
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(76, "label");
                builder.AddAttribute(77, "class", formLabelClasses);
                builder.AddAttribute(78, "for", "comfort-assessment");
                builder.AddContent(79, Loc["Comfort Assessment User Competency"].Value);
                builder.CloseElement();
                builder.OpenElement(81, "select");
                builder.AddAttribute(82, "id", "comfort-assessment");
                builder.AddAttribute(83, "class", inputSelectClasses);
                builder.AddAttribute(84, "value", BindConverter.FormatValue<ComfortCompetency?>(SelectedComfortUserCompetency));
                builder.AddAttribute(85, "onchange", EventCallback.Factory.CreateBinder<ComfortCompetency?>(this, value => SelectedComfortUserCompetency = value, SelectedComfortUserCompetency));
                builder.SetUpdatesAttributeName("value");
                // Same placeholder rule as the score: "-" is offered only while the competency is
                // still null.
                if (!SelectedComfortUserCompetency.HasValue)
                {
                    builder.OpenElement(86, "option");
                    builder.AddAttribute(87, "value", "-1");
                    builder.AddContent(88, "-");
                    builder.CloseElement();
                }
                foreach (ComfortCompetency competency in Enum.GetValues(typeof(ComfortCompetency)))
                {
                    builder.OpenElement(89, "option");
                    builder.AddAttribute(90, "value", competency);
                    builder.AddContent(91, SharedLoc[competency.GetType().Name + competency.ToString()].Value);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // Shown only after a failed Confirm; whitespace-only text counts as no message.
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                builder.OpenElement(92, "p");
                builder.AddAttribute(93, "class", "my-2 text-red");
                builder.AddContent(94, errorMessage);
                builder.CloseElement();
            }

            // Buttons
            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "d-flex justify-content-end");
            builder.OpenElement(97, "button");
            builder.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(99, "class", "exo-700 btn btn-melnelix-default");
            builder.AddContent(100, SharedLoc["Cancel"].Value);
            builder.CloseElement();
            // When CanConfirm fails, a disabled Done button with no onclick handler is rendered
            // instead, so Confirm cannot run with incomplete selections.
            if (CanConfirm())
            {
                builder.OpenElement(101, "button");
                builder.AddAttribute(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Confirm));
                builder.AddAttribute(103, "class", "exo-700 btn btn-melnelix-primary ml-3");
                builder.AddContent(104, SharedLoc["Done"].Value);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(105, "button");
                builder.AddAttribute(106, "disabled", "disabled");
                builder.AddAttribute(107, "class", "exo-700 btn btn-melnelix-primary ml-3");
                builder.AddContent(108, SharedLoc["Done"].Value);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The component first renders with the empty initial sizeList and renders again once
        /// InitSizes has loaded the names.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await InitSizes();
        }

        private async Task Cancel()
        {
            // Closes as cancelled, so the opener receives a cancelled result and no
            // RespiratorDetails.
            await BlazoredModal.CancelAsync();
        }

        /// <summary>
        /// Both paths close with the same result shape. With the text box shown, the size must
        /// first be created through HandleSizeCreation, which also copies the trimmed name into
        /// SelectedSize so the returned object carries it. With the dropdown shown, SelectedSize is
        /// returned as picked.
        /// </summary>
        private async Task Confirm()
        {
            errorMessage = "";
            if (isEnteringNewSize)
            {
               bool success = await HandleSizeCreation(newSizeName);
                if (success)
                {
                    await BlazoredModal.CloseAsync(ModalResult.Ok(new RespiratorDetails
                    {
                        Id = SelectedRespiratorId,
                        Size = SelectedSize,
                        ComfortScore = SelectedComfortScore,
                        ComfortUserCompetency = SelectedComfortUserCompetency,
                    }));
                }
                else
                {
                    // The modal stays open. This covers both an API error and a blank name, since
                    // HandleSizeCreation returns false for each.
                    errorMessage = SharedLoc["Error"];
                }
            }
            else
            {
                await BlazoredModal.CloseAsync(ModalResult.Ok(new RespiratorDetails
                {
                    Id = SelectedRespiratorId,
                    Size = SelectedSize,
                    ComfortScore = SelectedComfortScore,
                    ComfortUserCompetency = SelectedComfortUserCompetency,
                }));
            }
        }

        /// <summary>
        /// Only flips the mode and neither SelectedSize nor newSizeName is reset, so switching back
        /// to the dropdown still returns the earlier dropdown choice.
        /// </summary>
        protected void ToggleEnteringNewSize()
        {
            isEnteringNewSize = !isEnteringNewSize;
            StateHasChanged();
        }

        /// <summary>
        /// Decides whether Done is active. A respirator other than the 0 placeholder and a non-null
        /// size are required, and when comfort assessment is enabled both comfort values must be
        /// set. The new-size text is not checked here; Confirm rejects a blank one.
        /// </summary>
        private bool CanConfirm()
        {
            if (SelectedRespiratorId == 0 || SelectedSize == null)
            {
                return false;
            }

            if (AppState.HasComfortAssessment)
            {
                if (!SelectedComfortScore.HasValue || !SelectedComfortUserCompetency.HasValue)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces sizeList with the names from the API. On failure the exception is logged and
        /// written to the console and the old list is kept. StateHasChanged runs in both cases, so
        /// the view re-renders either way.
        /// </summary>
        private async Task InitSizes()
        {
            try
            {
                var apiResult = await ApiClient.Respirator_GetRespiratorSizesAsync();
                sizeList = apiResult.ToList();
            }
            catch (Exception e)
            {
                logger.Error(e,e.Message);
                Console.WriteLine(e.Message);
            }
            StateHasChanged();
        }

        /// <summary>
        /// Returns true only when the trimmed name is non-blank and the add call completes without
        /// throwing. For example, "  XL " is sent as "XL" and becomes SelectedSize, while "   "
        /// makes no call and returns false.
        /// </summary>
        private async Task<bool> HandleSizeCreation(string newSize)
        {
            var result = false;
            try
            {
                var cleanInput = newSizeName.Trim();
                if (!string.IsNullOrWhiteSpace(cleanInput))
                {
                    await ApiClient.Respirator_AddRespiratorSizeAsync(cleanInput);
                    SelectedSize = cleanInput;
                    result = true;
                }
            }
            catch(Exception e)
            {
                logger.Error(e, e.Message);
                Console.WriteLine(e.Message);
            }
            return result;
        }

        /// <summary>
        /// Caption above the swap link; it reads the current mode, so it changes on each toggle, as
        /// does the link text below.
        /// </summary>
        private string newSizeSwapCaptionText()
        {
            if (isEnteringNewSize)
            {
                return Loc["Want to choose"];
            }
            return Loc["Dont see"];
        }

        private string newSizeSwapButtonText()
        {
            if (isEnteringNewSize)
            {
                return Loc["Select from list"];
            }
            return Loc["Enter new size"];
        }
    }
}
