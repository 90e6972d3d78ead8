/*
 * Edits a fit-test note in a modal. ExistingNote is copied into EditedNote, which the user
 * changes. Save closes the modal and returns the edited text only when it is null or at most
 * MaxCharCount characters long. Cancel dismisses the modal without returning a result.
 */
using Api.Client;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Localization;
using Serilog;
using Microsoft.AspNetCore.Components;
using BlazorSharedUI.Shared;
using Blazored.Modal;
using System.Threading.Tasks;

namespace BlazorSharedUI.Shared
{
    [Authorize]
    public partial class FitTestNoteModal
    {
        private static readonly ILogger logger = Log.ForContext<FitTestNoteModal>();
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private IStringLocalizer<FitTestNoteModal> Loc { get; set; }
        [CascadingParameter] private BlazoredModalInstance BlazoredModal { get; set; }
        private int MaxCharCount { get; set; } = 1024;
        [Parameter] public string ExistingNote {get; set;}
        private string EditedNote {get; set;}

        protected override void OnInitialized()
        {
            EditedNote = ExistingNote;
            StateHasChanged();
        }

        private async Task Cancel()
        {
            await BlazoredModal.CancelAsync();
        }

        private async Task Save()
        {
            if(CanSave()) {
                await BlazoredModal.CloseAsync(ModalResult.Ok<string>(EditedNote));
                StateHasChanged();
            }
        }

        private bool CanSave()
        {
            // A null note can be saved, and null becomes the returned result.
            if(EditedNote == null) return true;
            
            // For example, a note of 1024 characters closes the modal, while one of 1025
            // characters makes Save return and leaves the modal open.
            return EditedNote.Length <= MaxCharCount;
        }
    }
}
