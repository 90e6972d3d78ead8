/*
 * Supports a Blazor component, open only to authorized users, that takes protocol rows and
 * selections from its parent and reports add, edit, view, archive and selection actions back
 * through event callbacks. Each time parameters are set, it loads the organization settings
 * through the shared app state and copies their selected protocol ids. Row checkbox state is then
 * answered from that id list.
 */
using Api.Client;
using Api.Client.Factories;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace BlazorSharedUI.Components
{
    [Authorize]
    public partial class CustomProtocolsTable : ComponentBase
    {
        [Inject]
        private BaseClientFactory ClientFactory { get; set; }

        [Inject]
        private IAppState AppState { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private IStringLocalizer<SharedResource> SharedLoc { get; set; }

        [Inject]
        private IStringLocalizer<CustomProtocolsTable> Loc { get; set; }
        /// <summary>
        /// Asks the factory for a client on every read; the component stores no client of its own.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        [Parameter]
        public EventCallback OnAddCustomProtocolClicked { get; set; }

        [Parameter]
        public EventCallback<int> OnEditCustomProtocolClicked { get; set; }

        [Parameter]
        public EventCallback<int> OnViewCustomProtocolClicked { get; set; }

        [Parameter]
        public EventCallback<ProtocolModel> OnArchiveCustomProtocolClicked { get; set; }

        [Parameter]
        public EventCallback<int> OnProtocolSelectionChanged { get; set; }

        [Parameter]
        public List<ProtocolModel> AllTableData { get; set; }

        [Parameter]
        public List<SelectProtocolModel> SelectedProtocols { get; set; }

        [Parameter]
        public bool isImporting { get; set; }

        /// <summary>
        /// Organization settings from the last parameter update; null until the first load
        /// completes.
        /// </summary>
        private ManageOrganization Model { get; set; }

        private List<int> SelectedProtocolIds { get; set; } = new List<int>();

        protected override async Task OnParametersSetAsync()
        {
            // Loaded before the id list is cleared, so the list is rebuilt from fresh settings.
            Model = await GetModel();

            // The id list is rebuilt from the organization settings on every update; lookups only
            // test for presence.
            SelectedProtocolIds.Clear();
            foreach (var p in Model.SelectedProtocols)
            {
                SelectedProtocolIds.Add(p.Id);
            }
        }

        private bool isProtocolChecked(int id)
        {
            var isSelected = false;
            if(SelectedProtocolIds != null)
            {
                // FirstOrDefault yields 0 when the id is absent, so presence is judged by a value
                // above zero; an id of 0 or below therefore always reports unchecked.
                var matchingId = SelectedProtocolIds.Where(p => p == id).FirstOrDefault();
                if(matchingId > 0)
                    isSelected = true;
            }
            return isSelected;
        }

        private async Task<ManageOrganization> GetModel()
        {
            // Awaited before the settings request, so the two app-state calls run one after the
            // other.
            await AppState.GetUserInfoIfNull();
            return await AppState.GetOrganizationSettings();
        }
    }
}
