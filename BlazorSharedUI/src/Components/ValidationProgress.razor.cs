/*
 * Renders the progress panel for a four-step validation check: a step indicator, a title and
 * description for the current step, and a circular countdown. The parent drives everything through
 * parameters. CurrentStep is cast to the nested ProgressSteps enum to choose texts, and
 * IsStepInProgress chooses between the in-progress and not-started descriptions. The countdown
 * ring is drawn by an inline style block whose CSS custom properties are filled from StartingTime
 * and SecsRemaining on every render.
 */
using Api.Client;
using Api.Client.Factories;
using BlazorSharedUI.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using Serilog;


namespace BlazorSharedUI.Components
{

	[Authorize]
	public class ValidationProgress : ComponentBase
	{
		#region Properties

		/// <summary>
		/// Expected in 0 to 3, the ProgressSteps values; other values give an empty title and
		/// description.
		/// </summary>
		[Parameter]
		public int CurrentStep { get; set; }

		[Parameter]
		public bool IsStepInProgress { get; set; }

		/// <summary>
		/// Shown as the countdown number and used to compute how much of the ring is filled.
		/// </summary>
		[Parameter]
		public int SecsRemaining { get; set; }

		/// <summary>
		/// The full duration the ring measures against; it must be non-zero for the CSS ratio to be
		/// defined.
		/// </summary>
		[Parameter]
		public int StartingTime { get; set; }

		[Parameter]
		public string TimeRemaining { get; set; } = "";

		protected int timeForParticleCheck = 12;
		protected int timeForZeroCheck = 40;
		protected int timeForFitFactorCheck = 100;

		#endregion Properties

		#region Injected Services

		[Inject]
		private IStringLocalizer<SharedResource> SharedLoc { get; set; }

		[Inject]
		private IStringLocalizer<ValidationProgress> Loc { get; set; }

		#endregion Injected Services

		#region Rendering

		/// <summary>
		/// Renders the step indicator, the step texts and the countdown ring
		/// </summary>
		/// <param name="builder">render tree builder</param>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "bg-white radius-8 card-size-landscape shadow");
			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "my-3 mx-5 row pt-3");

			// The name is fully qualified because inside this class ProgressSteps refers to the
			// nested enum, not the shared component.
			builder.OpenComponent<BlazorSharedUI.Shared.ProgressSteps>(4);
			builder.AddAttribute(5, "StepCount", GetStepCount());
			// CurrentStep is passed through unchanged as an int.
			builder.AddAttribute(6, "CurrentStep", CurrentStep);
			builder.CloseComponent();
			builder.AddMarkupContent(7, "\r\n\t\t");

			builder.OpenElement(8, "div");
			builder.AddAttribute(9, "class", "row w-100 mt-4 mb-4");

			builder.OpenElement(10, "div");
			builder.AddAttribute(11, "class", "d-flex align-items-center col-10");
			builder.OpenElement(12, "div");
			builder.OpenElement(13, "span");
			builder.AddAttribute(14, "class", "exo-600 text-melnelix-black font-size-24");
			builder.AddContent(15, GetStepTitle());
			builder.CloseElement();
			builder.AddMarkupContent(16, "<br>\r\n\t\t\t\t\t");
			builder.OpenElement(17, "span");
			builder.AddAttribute(18, "class", "text-melnelix-black font-size-24");
			builder.AddContent(19, GetStepDescription());
			builder.CloseElement();
			builder.AddMarkupContent(20, "<br>");
			// On the Results step this line is shown whether or not a step is in progress; on
			// other steps the device reminder appears only while in progress.
			if (CurrentStep == (int)ProgressSteps.Results)
			{
				builder.OpenElement(21, "span");
				builder.AddAttribute(22, "class", "text-melnelix-black font-size-24");
				builder.AddContent(23, Loc["You may now adjust settings and start a new validation check"].Value);
				builder.CloseElement();
			}
			else if (IsStepInProgress)
			{
				builder.OpenElement(24, "span");
				builder.AddAttribute(25, "class", "text-melnelix-black font-size-24");
				builder.AddContent(26, Loc["Make sure your device remains on"].Value);
				builder.CloseElement();
			}
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(27, "\r\n\t\t\t");

			builder.OpenElement(28, "div");
			builder.AddAttribute(29, "class", "col-2 ");
			builder.OpenElement(30, "div");
			builder.AddAttribute(31, "class", "progress-bar mx-auto time-container");
			builder.OpenElement(32, "span");
			builder.AddAttribute(33, "class", "exo-600 text-melnelix-primary font-size-32 text-center");
			builder.AddContent(34, SecsRemaining);
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(35, "\r\n\t\t\t\t");
			builder.OpenElement(36, "div");
			builder.AddAttribute(37, "class", "row d-flex justify-content-center");
			builder.OpenElement(38, "p");
			builder.AddAttribute(39, "class", "exo-400 text-melnelix-black font-size-14 text-center time-remaining-text-padding");
			builder.AddContent(40, Loc["Time Remaining"].Value);
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(41, "\r\n\r\n");

			builder.OpenElement(42, "style");
			// The style element is rebuilt on every render, so the ring follows SecsRemaining as
			// the parent updates it.
			builder.AddMarkupContent(43, "\r\n\t.progress-bar {\r\n\t\t--start-time: ");
			builder.AddContent(44, StartingTime);
			// The fill percent is SecsRemaining times 100 / StartingTime. With StartingTime 40 and
			// SecsRemaining 10, the factor is 2.5 and progressval is 25, so the conic gradient
			// colors 25% of the ring and the rest stays grey.
			builder.AddMarkupContent(45, ";\r\n\t\t--multiplying-factor: calc(100/ var(--start-time));\r\n\t\t--progressval: calc(");
			builder.AddContent(46, SecsRemaining);
			builder.AddMarkupContent(47, "*var(--multiplying-factor));\r\n\t\t/*--bs-aspect-ratio: 100%;*/\r\n\r\n\t\tdisplay: flex;\r\n\t\tjustify-content: center;\r\n\t\talign-items: center;\r\n\t\talign-self: center;\r\n\t\tmax-width:100%;\r\n\t\twidth: 125px;\r\n\t\theight: 125px;\r\n\t\t\r\n\t\tborder-radius: 50%;\r\n\t\tbackground: radial-gradient(closest-side, #e8f5fb 79%, transparent 80% 100%), conic-gradient(#29abe2 calc(var(--progressval) * 1%), #d9d9d9 0);\r\n\t\r\n\t}\r\n\r\n\t.time-remaining-text-padding {\r\n\t\tpadding-top: 16px;\r\n\t}\r\n\r\n\t.time-container {\r\n\t\tdisplay: flex;\r\n\t\tjustify-content: center;\r\n\t\talign-items: center;\r\n\t}\r\n\r\n");
			builder.CloseElement();
		}

		#endregion Rendering

		#region Methods

		/// <summary>
		/// Method to get the step title
		/// </summary>
		protected string GetStepTitle()
		{
			// The int is cast without a range check; any value outside the enum falls through to
			// the empty string below.
			switch ((ProgressSteps) this.CurrentStep)
			{
				case ProgressSteps.ParticleCheck:
					return this.Loc["Minimum Particle Check"];
				case ProgressSteps.ZeroCheck:
					return this.Loc["Zero Check"];
				case ProgressSteps.FitFactorCheck:
					return this.Loc["Maximum Fit Factor Check"];
				case ProgressSteps.Results:
					return this.Loc["Validation Check Result"];
			}

			// The LocalizedString results above convert implicitly to string; this fallback is the
			// only path that returns without the localizer.
			return "";
		}

		/// <summary>
		/// Method to get the step description
		/// </summary>
		protected string GetStepDescription()
		{
			// Results is listed in both helpers, but only the in-progress one has text for it.
			return this.IsStepInProgress ? GetStepDescriptionInProgress() : GetStepDescriptionNotStarted();
		}

		/// <summary>
		/// Method to get the step description while it is in progress
		/// </summary>
		protected string GetStepDescriptionInProgress()
		{
			switch ((ProgressSteps) this.CurrentStep)
			{
				case ProgressSteps.ParticleCheck:
					return this.Loc["Particle Check in progress"];
				case ProgressSteps.ZeroCheck:
					return this.Loc["Zero Check in progress"];
				case ProgressSteps.FitFactorCheck:
					return this.Loc["Checking maximum fit factor"];
				case ProgressSteps.Results:
					return this.Loc["Validation check results have been calculated"];
			}

			return "";
		}

		/// <summary>
		/// Method to get the step descript before it starts
		/// </summary>
		protected string GetStepDescriptionNotStarted()
		{
			// Only the first two steps have before-start instructions; FitFactorCheck and Results
			// return an empty description until IsStepInProgress is set.
			switch ((ProgressSteps) this.CurrentStep)
			{
				case ProgressSteps.ParticleCheck:
					return this.Loc["Remove HEPA Filter"];
				case ProgressSteps.ZeroCheck:
					return this.Loc["Please connect a Zero Filter"];
			}

			return "";
		}

		/// <summary>
		/// Method to get the total step count
		/// </summary>
		protected int GetStepCount()
		{
			// Fixed at 4, matching the four ProgressSteps members; adding a step requires changing
			// both.
			return 4;
		}

		#endregion Methods

		#region Enums


		/// <summary>
		/// Values are explicit because CurrentStep arrives as an int and is cast straight to this
		/// enum.
		/// </summary>
		public enum ProgressSteps
		{
			ParticleCheck = 0,
			ZeroCheck = 1,
			FitFactorCheck = 2,
			Results = 3
		}

		#endregion Enums
	}
}
