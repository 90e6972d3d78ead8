/*
 * A Blazor settings page, built as a hand-written render tree, that shows the selected operator's
 * name and signature, lets the user search and pick operators from a dropdown, add an operator
 * through a modal, and upload a PNG signature. On initialization it loads every user from the API
 * into a full list and a filtered view list. It selects the user whose Id matches the operator id
 * held in app state and subscribes to the app state's operator-change event, which Dispose
 * removes. Typing in the search box rebuilds the view list from the full list. Choosing an
 * operator writes its id to app state before the displayed operator changes.
 */
using Api.Client;
using Api.Client.Factories;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using BlazorSharedUI.Components;
using Serilog;
using Blazored.Modal;
using Blazored.Modal.Services;
using BlazorSharedUI.Shared;
using System.Web;
using System.Linq;

namespace BlazorSharedUI.Pages.Settings
{
	[Authorize]
	[Route("/settings/operator")]
	public class OperatorSettings : ComponentBase, IDisposable
	{
		/// <summary>
		/// The list the dropdown renders. RefreshOperatorList replaces it with a filtered copy, or
		/// with the very same instance as AlllistOfOperators when the search is empty.
		/// </summary>
		private List<UserInfoModel> listOfOperators = new List<UserInfoModel>();
		
		/// <summary>
		/// The unfiltered list that every search is run against. New operators are appended here as
		/// well as to the view list.
		/// </summary>
		private List<UserInfoModel> AlllistOfOperators = new List<UserInfoModel>();
		
		private string SignatureSrc = string.Empty;
		private bool ShowChangeEmail = false;
		private bool ShowChangePassword = false;
		private bool PageLoading = false;
		private const int SignatureSrcWidth = 246;
		private const int SignatureSrcHeight = 80;
		private const int SignatureSrcHeightHalf = 20;
		private bool ShowChangeOperator = false;
		/// <summary>
		/// Placeholder with empty names so the bound inputs render blank until initialization finds
		/// the stored operator.
		/// </summary>
		private UserInfoModel operatorChosen = new UserInfoModel() { FirstName = "", LastName = "" };
		private IBrowserFile? SignatureFileUploaded = null;

		private static readonly Serilog.ILogger logger = Log.ForContext<AccountSettings>();

		/// <summary>
		/// Sequence numbers identify source positions for Blazor's diffing. Those inside the
		/// foreach repeat for every operator, which the framework allows because they mark the same
		/// code location.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "p-5");
			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "pl-5 w-75");
			builder.AddAttribute(4, "id", "settings-container");
			builder.OpenElement(5, "h1");
			builder.AddContent(6, SharedLoc["Operator"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(7, "\r\n\t\t");
			builder.OpenElement(8, "div");
			builder.AddAttribute(9, "class", "personal-settings");

			builder.OpenElement(10, "div");
			builder.AddAttribute(11, "class", "form-row mb-3");

			builder.OpenElement(12, "div");
			builder.AddAttribute(13, "class", "col");
			builder.OpenElement(14, "label");
			builder.AddAttribute(15, "class", "text-melnelix-black exo-600 font-size-12");
			builder.AddAttribute(16, "for", "firstname-input");
			builder.AddContent(17, SharedLoc["First Name"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(18, "\r\n\t\t\t\t\t");
			builder.OpenElement(19, "input");
			builder.AddAttribute(20, "id", "firstname-input");
			builder.AddAttribute(21, "type", "text");
			builder.AddAttribute(22, "class", "form-control radius-8 exo-600 font-size-14");
			// The name inputs are disabled, so they only display operatorChosen's names; the
			// binders keep the value attribute in step on re-render.
			builder.AddAttribute(23, "disabled", "true");
			builder.AddAttribute(24, "value", BindConverter.FormatValue(operatorChosen.FirstName));
			builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => operatorChosen.FirstName = value, operatorChosen.FirstName));
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(26, "\r\n\t\t\t\t");

			builder.OpenElement(27, "div");
			builder.AddAttribute(28, "class", "col");
			builder.OpenElement(29, "label");
			builder.AddAttribute(30, "class", "text-melnelix-black exo-600 font-size-12");
			builder.AddAttribute(31, "for", "lastname-input");
			builder.AddContent(32, SharedLoc["Last Name"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(33, "\r\n\t\t\t\t\t");
			builder.OpenElement(34, "input");
			builder.AddAttribute(35, "id", "lastname-input");
			builder.AddAttribute(36, "type", "text");
			builder.AddAttribute(37, "class", "form-control radius-8 exo-600 font-size-14");
			builder.AddAttribute(38, "disabled", "true");
			builder.AddAttribute(39, "value", BindConverter.FormatValue(operatorChosen.LastName));
			builder.AddAttribute(40, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => operatorChosen.LastName = value, operatorChosen.LastName));
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(41, "\r\n\t\t\t\t<div class=\"col\"></div>");
			builder.CloseElement();
			builder.AddMarkupContent(42, "\r\n\r\n\t\t\t");

			builder.OpenElement(43, "div");
			builder.AddAttribute(44, "style", "width: 15vw;");
			// Leaving the 15vw container with the mouse closes the dropdown, so no separate
			// outside-click handling is needed.
			builder.AddAttribute(45, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, HideOperatorDropdown));
			builder.OpenElement(46, "button");
			builder.AddAttribute(47, "class", "dropdown-toggle form-control radius-8 ");
			builder.AddAttribute(48, "aria-expanded", "false");
			builder.AddAttribute(49, "style", "width:contain");
			builder.AddAttribute(50, "type", "button");
			builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleChangeOperator));
			builder.AddContent(52, Loc["ChangeOp"].Value);
			builder.CloseElement();
			builder.AddMarkupContent(53, "\r\n\t\t\t\t\t");

			builder.OpenElement(54, "div");
			builder.AddAttribute(55, "class", "dropdown-menu-operator mt-n1 multiselect-container");
			// The menu is hidden by an inline display style rather than removed, so its search
			// input and buttons stay in the DOM between toggles.
			builder.AddAttribute(56, "style", "display: " + (ShowChangeOperator ? "block" : "none") + ";");
			builder.AddAttribute(57, "autoComplete", "on");
			builder.AddAttribute(58, "id", "myDropdown");

			builder.OpenElement(59, "div");
			builder.AddAttribute(60, "style", "display: flex; align-items: center; margin: 10px;");
			builder.AddMarkupContent(61, "<i class=\"fas fa-sm fa-search text-muted\" style=\"margin-right: 5px\"></i>\r\n\t\t\t\t\t\t\t");
			builder.OpenElement(62, "input");
			builder.AddAttribute(63, "class", "exo-700 font-size-14 text-melnelix-black fill-width multiselect-filter");
			builder.AddAttribute(64, "style", "border: none; outline: none;");
			builder.AddAttribute(65, "type", "text");
			builder.AddAttribute(66, "placeholder", SharedLoc["Search"].Value);
			// Fires on every keystroke, so the list is refiltered as the user types; the event
			// value is cast directly to string.
			builder.AddAttribute(67, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) => UpdateSearchString((string)e.Value)));
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(68, "\t\t\t\t\r\n\t\t\t\t\t\t");

			builder.OpenElement(69, "label");
			builder.AddAttribute(70, "class", "dropdown-item");
			builder.AddMarkupContent(71, "<i class=\"exo-700 font-size-14 text-melnelix-black fa fa-plus\"></i>\r\n\t\t\t\t\t\t");
			builder.OpenElement(72, "input");
			builder.AddAttribute(73, "type", "button");
			builder.AddAttribute(74, "class", "exo-700 btn-melnelix-text-black fill-width");
			builder.AddAttribute(75, "id", "downloadPdf");
			builder.AddAttribute(76, "value", Loc["AddOp"].Value);
			builder.AddAttribute(77, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddOperator));
			builder.CloseElement();
			builder.CloseElement();

			if (listOfOperators != null)
			{
				foreach (var operatorItem in listOfOperators)
				{
					builder.OpenElement(78, "label");
					builder.AddAttribute(79, "class", "dropdown-item");
					builder.AddMarkupContent(80, "<i class=\"exo-400 font-size-14 text-melnelix-grey fa fa-user\"></i>\r\n\t\t\t\t\t\t\t\t");
					builder.OpenElement(81, "input");
					builder.AddAttribute(82, "type", "button");
					builder.AddAttribute(83, "class", "btn-melnelix-text-black ");
					builder.AddAttribute(84, "style", "text-align:left");
					builder.AddAttribute(85, "id", operatorItem.SubId);
					builder.AddAttribute(86, "value", operatorItem.FirstName + " " + operatorItem.LastName);
					// In C# each foreach iteration gets its own operatorItem, so every button's
					// lambda selects the operator it was rendered for.
					builder.AddAttribute(87, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChooseOperator(operatorItem)));
					builder.CloseElement();
					builder.CloseElement();
				}
			}

			builder.CloseElement();
			builder.CloseElement();

			// The chosen operator's signature, which the reports show when the organization includes it.
			builder.OpenElement(90, "div");
			builder.AddAttribute(91, "class", "form-group mt-3");
			builder.OpenElement(92, "label");
			builder.AddAttribute(93, "class", "text-melnelix-black exo-600 font-size-12");
			builder.AddAttribute(94, "for", "signature-input");
			builder.AddContent(95, Loc["Signature"].Value);
			builder.CloseElement();
			builder.OpenComponent<InputFile>(96);
			builder.AddAttribute(97, "hidden", (object)true);
			builder.AddAttribute(98, "accept", (object)"image/*");
			builder.AddAttribute(99, "id", (object)"signature-input");
			builder.AddAttribute(100, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, LoadSignaturePreview));
			builder.CloseComponent();
			builder.OpenElement(101, "div");
			// The preview image only appears once the chosen operator has a signature id; its URL
			// comes from AppState.GetImageUrl.
			if (operatorChosen.SignatureId.HasValue)
			{
				builder.OpenElement(102, "img");
				builder.AddAttribute(103, "id", "signature-preview");
				builder.AddAttribute(104, "src", AppState.GetImageUrl(operatorChosen.SignatureId.Value));
				builder.AddAttribute(105, "class", "radius-8");
				builder.AddAttribute(106, "style", $"width: {SignatureSrcWidth}px; height: {SignatureSrcHeight}px");
				builder.CloseElement();
			}
			builder.OpenElement(107, "button");
			// A plain-string onclick is emitted as inline JavaScript that clicks the hidden
			// InputFile, so this styled button opens the file picker.
			builder.AddAttribute(108, "onclick", "document.querySelector('#signature-input').click()");
			builder.AddAttribute(109, "class", "exo-700 btn btn-melnelix-secondary ml-2");
			builder.AddContent(110, SharedLoc["Change"].Value);
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(88, "\r\n");
			builder.AddMarkupContent(89, "<style>\r\n\t.input-half-width {\r\n\t\twidth: 50%; /* Set the desired width */\r\n\t}\r\n\r\n\t.dropdown-menu-operator {\r\n\t\tmax-height: 350px;\r\n\t\toverflow: scroll;\r\n\t\toverflow-x: hidden; /* Hide horizontal scrollbar */\r\n\t\tposition: sticky;\r\n\t\ttop: 100%;\r\n \t\tleft: 0;\r\n\t\tz-index: 1000;\r\n\t\tfloat: left;\r\n\t\tmin-width: 10rem;\r\n\t\tfont-size: 1rem;\r\n\t\tcolor: #212529;\r\n\t\ttext-align: left;\r\n\t\tlist-style: none;\r\n\t\tbackground-color: #fff;\r\n\t\tbackground-clip: padding-box;\r\n\t\tborder: 1px solid rgba(0, 0, 0, 0.15);\r\n\t\tborder-radius: 0.25rem;\r\n\t\tbox-shadow: 0 0.5rem 1rem rgba(0, 0, 0, 0.175);\r\n\t\tdisplay: flex; \r\n\t\talign-items: flex-start; \r\n\t}\r\n</style>");
		}

		/// <summary>
		/// A client is fetched from the factory on every access rather than being stored.
		/// </summary>
		protected IClient ApiClient => ClientFactory.GetClient();
		[Inject]
		IConfiguration Configuration { get; set; }
		[Inject]
		private IStringLocalizer<SharedResource> SharedLoc { get; set; }
		[CascadingParameter]
		public IModalService Modal { get; set; }
		[Inject]
		private BaseClientFactory ClientFactory { get; set; }
		[Inject]
		IStringLocalizer<OperatorSettings> Loc { get; set; }
		private int? operatorId {  get; set; }

		private string SearchString { get; set; }

		[Inject]
		private IAppState AppState { get; set; }

		/// <summary>
		/// Steps run in order: fetch users, read the stored operator id, copy each user into both
		/// lists while looking for a match, subscribe to changes, then check whether setup is
		/// unfinished.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			var allUsers = await ApiClient.User_GetAllUsersAsync();
			operatorId = await AppState.GetOperatorId();
			foreach (var operatorr in allUsers)
			{
				listOfOperators.Add(operatorr);
				AlllistOfOperators.Add(operatorr);

				// With no stored operator id, operatorChosen keeps its blank placeholder.
				if (operatorId.HasValue)
                {
					if (operatorr.Id == operatorId.GetValueOrDefault())
					{
						operatorChosen = operatorr;
					}
				}
				
			}
			// Lets operator changes made elsewhere re-render this page. The subscription must be
			// undone in Dispose, or app state keeps a reference to the disposed component.
			AppState.OperatorIdUpdated += RefreshComponent;

			// OpenFinishSetUp is async void and is not awaited, so initialization finishes and the
			// page renders while its second user request is still pending.
			OpenFinishSetUp(); 
		}


		private void HideOperatorDropdown()
		{
			ShowChangeOperator = false;
		}

		private void ToggleChangeOperator()
		{
			ShowChangeOperator = !ShowChangeOperator;
			
		}
		/// <summary>
		/// Opens the add-operator modal. Only a confirmed result carrying a UserInfoModel is
		/// created on the server, added to the lists and then selected.
		/// </summary>
		private async Task AddOperator()
		{
			var modalOptions = new Blazored.Modal.ModalOptions
			{
				Position = Blazored.Modal.ModalPosition.Custom,
				PositionCustomClass = "custom-modal-position"
			};
			var result = await Modal.Show<Shared.AddOperatorModal>("", modalOptions).Result;
			if (!result.Cancelled && result.Data != null)
			{
				if(result.Data is UserInfoModel operatorCreated)
                {
					var operatorId = await CreateOperator(operatorCreated.FirstName, operatorCreated.LastName);
					
					// A null id means the create call threw. The entered data is dropped and
					// nothing changes.
					if (!operatorId.HasValue) return;
					operatorCreated.Id = operatorId.Value;
					listOfOperators.Add(operatorCreated);
					// After an empty search, both fields point at one list, so adding to it twice
					// would show the new operator twice. The reference check prevents that. Before
					// any search they are separate lists and both need the add.
					if (!ReferenceEquals(listOfOperators, AlllistOfOperators)) AlllistOfOperators.Add(operatorCreated);
					
					await ChooseOperator(operatorCreated);

				}



			}

		}

		/// <summary>
		/// Returns the new user's id from the API, or null when the call throws; the error is
		/// logged and also written to the console.
		/// </summary>
		private async Task<int?> CreateOperator(string firstName, string lastName)
		{
			var userId = 0;
			try
			{
				// If the call throws, null is returned.
				userId = await ApiClient.User_CreateUserAsync(firstName, lastName, ""); ;
			}
			catch (Exception ex)
			{
				logger.Error(ex, ex.Message);
				Console.WriteLine(ex.Message);
				return null;
			}

			return userId;
		}

		/// <summary>
		/// App state is updated first. If SetOperatorId throws, the local selection and the
		/// dropdown stay as they were.
		/// </summary>
		private async Task ChooseOperator(UserInfoModel chosenOperator)
		{
			await AppState.SetOperatorId(chosenOperator.Id);
			operatorChosen = chosenOperator;
			HideOperatorDropdown();
			StateHasChanged();

		}
		/// <summary>
		/// Handler for AppState.OperatorIdUpdated; it only requests a re-render.
		/// </summary>
		private void RefreshComponent()
		{
			StateHasChanged();
		}

		public void Dispose()
		{
			AppState.OperatorIdUpdated -= RefreshComponent;
		}

		/// <summary>
		/// Stores the search text and refilters immediately.
		/// </summary>
		private void UpdateSearchString(string newValue)
		{
			SearchString = newValue;
			RefreshOperatorList();
		}


		/// <summary>
		/// Case-insensitive substring match on first or last name, with null names skipped. For
		/// example, the search "AN" lowercases to "an" and matches FirstName "Dana" or LastName
		/// "Mann". An empty or null search restores the full list by sharing its instance.
		/// </summary>
		private void RefreshOperatorList()
		{
			if (!string.IsNullOrEmpty(SearchString))
			{
				listOfOperators = AlllistOfOperators.Where(td => (td.FirstName != null && td.FirstName.ToLower().Contains(SearchString.ToLower()))
				|| (td.LastName != null && td.LastName.ToLower().Contains(SearchString.ToLower())))
				.ToList();
			}
			else
			{
				listOfOperators = AlllistOfOperators;
			}

			StateHasChanged();
		}


		
		


		/// <summary>
		/// Keeps the picked file and opens its stream capped at 512000 bytes. A larger file makes
		/// the read fail, and that failure is caught and only logged at Debug level. Only a PNG
		/// content type with a known current user triggers an upload; other files are silently
		/// ignored.
		/// </summary>
		private async Task LoadSignaturePreview(InputFileChangeEventArgs e)
		{
			var file = SignatureFileUploaded = e.File;
			try
			{

				var fileParameter = new FileParameter(file.OpenReadStream(512000), file.Name, file.ContentType);
				if (ImageFileTypes.GetImageFileType(file.ContentType) == ImageFileType.Png && AppState.CurrentUserInfoModel != null)
				{
					UserInfoModel oldUserInfoModel = AppState.CurrentUserInfoModel;

					var result = await ApiClient.File_UploadSignatureFileAsync(fileParameter, file.Name);
					// The returned id is stored on the current user model and on the chosen
					// operator; the latter makes the preview image render.
					oldUserInfoModel.SignatureId = result;
					operatorChosen.SignatureId = result;
				}


			}
			catch (Exception e1)
			{
				logger.Debug(e1.Message);
			}

		}
		/// <summary>
		/// Queries users again and, when there are none, opens the finish-setup modal without a
		/// close button. Its result is awaited but not used.
		/// </summary>
		private async void OpenFinishSetUp()
		{
			var result1 = await ApiClient.User_GetAllUsersAsync();
			// A null result is checked before Count(), so both an empty and a missing response
			// open the modal.
			if (result1 == null || result1.Count() == 0)
			{
				var modalOptions = new Blazored.Modal.ModalOptions
				{
					HideCloseButton = true,
					Position = Blazored.Modal.ModalPosition.Middle,
					Class = "custom-modal-ft-card"
				};
				await Modal.Show<Components.FinishSetUpOperator>("", modalOptions).Result;
			}
		}
	}
}
