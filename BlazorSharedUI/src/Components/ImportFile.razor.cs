/*
 * Lets the user bring import files in from the browser or from connected devices, stages each one
 * as an UploadedFile row, and sends its content to the API for a trial import before any real
 * import. Both sources share one UploadedFiles list, and rows from both get a PageId from the same
 * UploadCount counter. Each of the two ImportDataCard children shows only its own source's rows
 * and reports clicks back by PageId to the shared handlers. isLoading drives the spinner, and
 * UploadingFiles drives the navigation guard. Each checked row is passed to the parent through
 * OnContinue.
 */
using RenneRix;
using Api.Client;
using Api.Client.Factories;
using BlazorSharedUI.Models;
using BlazorSharedUI.Shared;
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using Serilog;
using System.Net;
using Microsoft.Extensions.Localization;

namespace BlazorSharedUI.Components
{
    /// <summary>
    /// Only authorized users can reach this component, and its markup is built by hand in
    /// BuildRenderTree.
    /// </summary>
    [Authorize]
    public class ImportFile : ComponentBase
    {
        /// <summary>
        /// One static logger is shared by every instance and tagged with this component type as its
        /// Serilog source context.
        /// </summary>
        private static readonly ILogger logger = Log.ForContext<ImportFile>();

        /// <summary>
        /// Asks the factory for a client on every access, so whether two calls get the same client
        /// object depends on the factory.
        /// </summary>
        protected IClient ApiClient => ClientFactory.GetClient();

        /// <summary>
        /// The next PageId to hand out. It is only ever incremented, so ids stay unique for the
        /// component's lifetime even after DeleteFile removes rows. For example, three browser
        /// files get 0, 1 and 2, and two later device databases get 3 and 4.
        /// </summary>
        private int UploadCount = 0;

        /// <summary>
        /// Invoked with the updated row after each file is checked, and with null after a failure
        /// so the parent can recount errors. Handlers must therefore accept null.
        /// </summary>
        [Parameter] public EventCallback<UploadedFile> OnContinue { get; set; }
        /// <summary>
        /// Overwritten by OpenPartialImportModal with the model returned by the real import.
        /// </summary>
        [Parameter] public ImportResultModel ImportResults { get; set; } = null;
        /// <summary>
        /// Supplied by an ancestor; ProcessDeviceDBs finds a database's device here by matching
        /// serial numbers.
        /// </summary>
        [CascadingParameter(Name = "ConnectedDevices")] public List<Device> ConnectedDevices { get; set; } = null;

        /// <summary>
        /// Bootstrap modal
        /// </summary>
        [CascadingParameter] public IModalService Modal { get; set; }

        /// <summary>
        /// True when the list is null or empty. FinishImport shows its modal only when this is
        /// false.
        /// </summary>
        private bool MissingFiles => UploadedFiles == null || UploadedFiles.Count < 1;

        /// <summary>
        /// The future list of reports to import
        /// </summary>
        private List<UploadedFile> UploadedFiles { get; set; }

        /// <summary>
        /// Disable anything trying to navigate to other pages before import is completed
        /// </summary>
        protected bool UploadingFiles { get; set; }

        // Check if data is loading
        private bool isLoading { get; set; }

        /// <summary>
        /// The spinner markup is emitted only while loading. The container is hidden but stays in
        /// the tree, so both cards stay mounted and keep their state while an upload runs.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group mt-4");
            if (isLoading)
            {
                builder.AddMarkupContent(2, "<div class=\"container-spinner\"><div class=\"spinner-wrapper\"><div class=\"spinner-border\"></div></div></div>");
            }
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "container");
            // Blazor renders a boolean attribute only when it is true, so the container is visible
            // again as soon as isLoading goes false.
            builder.AddAttribute(5, "hidden", isLoading);

            // Files uploaded by the user
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "component");
            builder.OpenComponent<ImportDataCard>(8);
            builder.AddAttribute(9, "UploadMode", UploadSource.UserFile);
            // Each render passes this card a new filtered list containing only browser-file rows,
            // or null if UploadedFiles is null.
            builder.AddAttribute(10, "UploadedFiles", UploadedFiles?.Where(x => x.UploadSource == UploadSource.UserFile).ToList());
            // Only this card gets the file-picker callback. The device card gets
            // OnDeviceUploadClicked instead.
            builder.AddAttribute(11, "OnFileUploadClicked", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, UploadFiles));
            // Both cards share the same row handlers, which works because a PageId is never reused
            // across either source.
            builder.AddAttribute(12, "OnErrorClicked", EventCallback.Factory.Create<int>(this, OpenErrorModal));
            builder.AddAttribute(13, "OnDeleteClicked", EventCallback.Factory.Create<int>(this, DeleteFile));
            builder.AddAttribute(14, "OnProcessedClicked", EventCallback.Factory.Create<int>(this, OpenPartialImportModal));
            builder.AddAttribute(15, "OnCompleteClicked", EventCallback.Factory.Create<int>(this, OpenCompleteModal));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(16, "\r\n            ");

            // Databases read from connected devices
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "component");
            builder.OpenComponent<ImportDataCard>(19);
            builder.AddAttribute(20, "UploadMode", UploadSource.AccufitDB);
            // Rows read from devices; these are the ones ProcessDeviceDBs adds.
            builder.AddAttribute(21, "UploadedFiles", UploadedFiles?.Where(x => x.UploadSource == UploadSource.AccufitDB).ToList());
            builder.AddAttribute(22, "OnDeviceUploadClicked", EventCallback.Factory.Create(this, OpenDeviceImportModal));
            builder.AddAttribute(23, "OnErrorClicked", EventCallback.Factory.Create<int>(this, OpenErrorModal));
            builder.AddAttribute(24, "OnDeleteClicked", EventCallback.Factory.Create<int>(this, DeleteFile));
            builder.AddAttribute(25, "OnProcessedClicked", EventCallback.Factory.Create<int>(this, OpenPartialImportModal));
            builder.AddAttribute(26, "OnCompleteClicked", EventCallback.Factory.Create<int>(this, OpenCompleteModal));
            builder.CloseComponent();
            builder.CloseElement();

            // Closes the hidden container and then the outer form-group div.
            builder.CloseElement();
            builder.CloseElement();
            // NavigationLock sends in-app navigation through OnBeforeInternalNavigation so the
            // user is warned while files are still being processed.
            builder.OpenComponent<NavigationLock>(29);
            builder.AddAttribute(30, "OnBeforeInternalNavigation", EventCallback.Factory.Create<LocationChangingContext>(this, OnBeforeInternalNavigation));
            builder.CloseComponent();
            builder.AddMarkupContent(27, "\r\n");
            // The style block is emitted on every render and sets the side-by-side card layout and
            // the spinner size and colour.
            builder.AddMarkupContent(28, "<style>\r\n    .container {\r\n        display: flex;\r\n        justify-content: space-between; /* Optional: Adds space between the components */\r\n        gap: 10px; /* Optional: Space between components */\r\n    }\r\n\r\n    .container-spinner {\r\n        display: flex;\r\n        justify-content: center; /* Centers horizontally */\r\n        align-items: center; /* Centers vertically */\r\n    }\r\n    .component {\r\n        flex: 1; /* Optional: Make both components take equal space */\r\n        padding: 10px;\r\n        border: 1px solid #ccc;\r\n    }\r\n\r\n    .spinner-wrapper {\r\n        margin-top: 5rem;\r\n        margin-bottom: 5rem;\r\n    }\r\n\r\n    .spinner-border {\r\n        width: 5rem; /* Increase the size */\r\n        height: 5rem; /* Increase the size */\r\n        border-width: 0.5rem; /* Make the spinner border thicker */\r\n        border-style: solid;\r\n        border-color: #29ABE2 transparent transparent transparent; /* Customize color */\r\n        border-radius: 50%;\r\n    }\r\n   \r\n\r\n\r\n</style>");
        }

        /// <summary>
        /// If no JS runtime is available, navigation is allowed. While files are uploading, a
        /// browser confirm dialog shows the localized warning, and cancelling blocks the
        /// navigation. Accepting starts FinishImport without awaiting it, so navigation goes ahead
        /// while its modal opens.
        /// </summary>
        private async Task OnBeforeInternalNavigation(LocationChangingContext locationChangingContext)
        {
            if (JSRuntime is null)
            {
                return;
            }
            if (UploadingFiles)
            {
                var isConfirmed = await JSRuntime.InvokeAsync<bool>("confirm", Loc["Uploading Files Warning"].Value);
                if (!isConfirmed)
                {
                    locationChangingContext.PreventNavigation();
                }
                else
                {
                    FinishImport();
                }
            }
        }

        /// <summary>
        /// Starts with an empty list and no spinner.
        /// </summary>
        protected override void OnInitialized()
        {
            UploadedFiles = new();
            isLoading = false;
        }

        /// <summary>
        /// Only sets the flag. Callers must call StateHasChanged before the spinner appears.
        /// </summary>
        private void startLoading()
        {
            isLoading = true;
        }

        // Function to end the loading state
        private void endLoading()
        {
            isLoading = false;
        }

        [Inject] private IJSRuntime JSRuntime { get; set; }
        [Inject] private IStringLocalizer<SharedResource> SharedLoc { get; set; }
        [Inject] private BaseClientFactory ClientFactory { get; set; }
        [Inject] private IAppState AppState { get; set; }
        [Inject] private IStringLocalizer<ImportFile> Loc { get; set; }

        /// <summary>
        /// GetMultipleFiles throws InvalidOperationException when the user picks more files than
        /// this.
        /// </summary>
        private int MaxFileCount = 10;
        /// <summary>
        /// 262144000 is 250 × 1024 × 1024. Larger files are rejected before reading, and the same
        /// value caps OpenReadStream.
        /// </summary>
        private int MaxFileSize = 262144000; // 250 MB
        private bool ConfirmExternalNavigation { get; set; } = true;

        /// <summary>
        /// Works in two passes. The first adds a row for every chosen file so the rows appear at
        /// once. The second reads each file, runs a trial import and writes the outcome back.
        /// Because the method is async void, its EventCallback cannot await it, so every render it
        /// needs comes from its own StateHasChanged calls.
        /// </summary>
        private async void UploadFiles(InputFileChangeEventArgs e)
        {
            startLoading();
            UploadingFiles = true;
            if (UploadedFiles == null)
            {
                UploadedFiles = new();
            }
            // Used below to decide whether this call added rows.
            var previousFileCount = UploadedFiles.Count;
            IReadOnlyList<IBrowserFile> browserFiles;
            try
            {
                // Picking too many files ends the call with no rows added and the flags reset.
                browserFiles = e.GetMultipleFiles(MaxFileCount);
            }
            catch (InvalidOperationException ex)
            {
                logger.Warning(ex, "Too many files selected for upload");
                UploadingFiles = false;
                endLoading();
                StateHasChanged();
                return;
            }
            // Metadata about actual upload is stored in UploadedFile
            foreach (var file in browserFiles)
            {
                // Browser-file rows keep the IBrowserFile. The second pass uses it to find its
                // row, and RunImport uses its name and content type for byte uploads.
                var uploadedFile = new UploadedFile
                {
                    PageId = UploadCount++, // Unique Id for page
                    Name = file.Name,
                    Size = file.Size,
                    File = file,// used for DB, multipart file upload
                    UploadSource = UploadSource.UserFile
                };
                UploadedFiles.Add(uploadedFile);
            }
            // Renders the new rows before any file is read.
            StateHasChanged();

            foreach (var file in browserFiles)
            {
                // The result is matched back to its row by the browser file it came from, so the
                // row created for that file receives the metadata, extension, data and outcome.
                var index = UploadedFiles.FindIndex(f => f.File == file);
                // -1 when the user deleted the row with DeleteFile while earlier files were still
                // processing; that file is then skipped.
                if (index > -1)
                {
                    var metadata = UploadedFiles[index];
                    // Path.GetExtension keeps the dot and the original case, and the comparisons
                    // below are case-sensitive. For example, "a.JSON" gives ".JSON" and goes down
                    // the byte branch.
                    metadata.Extension = Path.GetExtension(metadata.Name);

                    // A file exactly at the limit is still read. Larger files get an error message
                    // and are never opened.
                    if (file.Size <= MaxFileSize)
                    {
                        try
                        {
                            using var stream = file.OpenReadStream(maxAllowedSize: MaxFileSize);
                            // Text formats are stored in RawData and all others in RawDataBytes.
                            // TryImportFile and RunImport split on the same extensions to choose
                            // which field to send.
                            if (metadata.Extension == ".mfdb" || metadata.Extension == ".json")
                            {
                                // stream mfdb to string
                                var reader = new StreamReader(stream);
                                metadata.RawData = await reader.ReadToEndAsync();

                            }
                            else //mdb ddb
                            {
                                // The buffer is sized from the stream's length, and
                                // ReadExactlyAsync throws if the stream ends early, which sends
                                // the failure to the catch below.
                                metadata.RawDataBytes = new byte[stream.Length];
                                await stream.ReadExactlyAsync(metadata.RawDataBytes, 0, metadata.RawDataBytes.Length);
                            }
                            Console.WriteLine(metadata.RawData);
                            // TryImportFile fills in Result, IsImported and ErrorMessage on the
                            // same object and returns it.
                            metadata = await TryImportFile(metadata);
                        }
                        catch (Exception ex)
                        {
                            // The exception text is replaced for .mdb files in the native
                            // environment, and replaced with a generic message when empty. The
                            // parent is then notified with null before it also receives the row
                            // below.
                            metadata.ErrorMessage = ex.Message;
                            if (metadata.Extension == ".mdb" && AppState.EnvironmentType == EnvironmentType.BlazorNative)
                            {
                                metadata.ErrorMessage = $" {Loc["Mdb Not Supported for Native"]} ";
                            }
                            if (string.IsNullOrEmpty(metadata.ErrorMessage))
                            {
                                metadata.ErrorMessage = $"< {Loc["Unknown Error"]} >";
                            }
                            await OnContinue.InvokeAsync(null); //update parent for error counting
                        }
                    }
                    else
                    {
                        metadata.ErrorMessage = "File is too large to import.";
                    }

                    // Puts the checked row back at its position; each file's row is then passed to
                    // the parent.
                    UploadedFiles[index] = metadata;
                    await OnContinue.InvokeAsync(metadata);
                }
                // Renders after each file so results appear one by one.
                StateHasChanged();
            }
            // The flag is cleared only if this call added at least one row. For example, 2 rows
            // before and 3 chosen gives 5, so the flag is cleared.
            if (previousFileCount != UploadedFiles.Count)
            {
                UploadingFiles = false;
                StateHasChanged();
            }
            endLoading();
            StateHasChanged();
        }

        /// <summary>
        /// Opens the device modal and waits for it to close. A non-cancelled result carrying a
        /// non-empty list of DBInfo is passed to ProcessDeviceDBs.
        /// </summary>
        private async void OpenDeviceImportModal()
        {
            var parameters = new ModalParameters();

            var options = new ModalOptions()
            {
                Position = ModalPosition.Middle
            };
            var ResultModal = Modal.Show<ImportDataFromDeviceModal>(string.Empty, parameters, options);
            var result = await ResultModal.Result;

            if (!result.Cancelled)
            {
                List<Device.DBInfo> dbs = new();
                try
                {
                    // The as cast gives null for any other data type, and the null check below
                    // then drops it.
                    dbs = result.Data as List<Device.DBInfo>;
                }
                catch (Exception e)
                {
                    Console.WriteLine($"Error receiving list from device import modal: {e}");
                }
                if (dbs != null && dbs.Any())
                {
                    await ProcessDeviceDBs(dbs);
                }
            }
        }

        /// <summary>
        /// Follows the same two-pass pattern as UploadFiles. addedFiles lines up with dbs by
        /// position, so index i links each database to the row created for it. Rows are matched by
        /// reference, so deleting other rows does not break the link.
        /// </summary>
        private async Task ProcessDeviceDBs(List<Device.DBInfo> dbs)
        {
            startLoading();
            UploadingFiles = true;
            if (UploadedFiles == null)
            {
                UploadedFiles = new();
            }
            var addedFiles = new List<UploadedFile>();
            foreach (var db in dbs)
            {
                var uploadedFile = new UploadedFile
                {
                    PageId = UploadCount++, // Unique Id for page
                    Name = db.FileName,
                    Size = db.Size,
                    UploadSource = UploadSource.AccufitDB
                };
                UploadedFiles.Add(uploadedFile);
                addedFiles.Add(uploadedFile);
            }
            StateHasChanged();

            for (int i = 0; i < dbs.Count; ++i)
            {
                var db = dbs[i];
                // A database whose device is no longer in ConnectedDevices is skipped, and its row
                // stays without a result or error.
                var dev = ConnectedDevices.FirstOrDefault(d => d.GetInfo().SerialNumber == db.DeviceSerial);
                if (dev != null)
                {
                    // A database that comes back with null Data counts as a read failure.
                    db = await dev.ReadDB(db);
                    if (db.Data == null)
                    {
                        // The row is looked up by reference; if the user has already deleted it,
                        // the failure is not recorded.
                        var f = UploadedFiles?.FirstOrDefault(f => f == addedFiles[i]);
                        if (f != null)
                        {
                            f.ErrorMessage = "Error reading database.";
                            await OnContinue.InvokeAsync(null); //update parent for error counting
                        }
                    }
                    else
                    {
                        Console.WriteLine($"String length from reading db {db.FileName}:{db.Data.Length}");
                        var index = UploadedFiles.FindIndex(f => f == addedFiles[i]);
                        if (index > -1)
                        {
                            var metadata = UploadedFiles[index];
                            // Device data always arrives as text, so it goes into RawData.
                            // TryImportFile still chooses its branch from the extension in the
                            // row's Name.
                            metadata.RawData = db.Data;
                            metadata = await TryImportFile(metadata);
                            UploadedFiles[index] = metadata;
                            await OnContinue.InvokeAsync(metadata);
                        }
                    }
                }
                StateHasChanged();
            }
            // Unlike UploadFiles, this path clears the uploading flag unconditionally when it
            // finishes.
            UploadingFiles = false;
            endLoading();
            StateHasChanged();
        }

        /// <summary>
        /// On import file click
        /// Call cascaded modal to handle importing the file
        /// </summary>
        /// <param name="filePageId"></param>
        private async void OpenCompleteModal(int filePageId)
        {
            // Opens only for rows whose trial import succeeded and passes that result to the
            // modal. The modal's result is not used.
            var file = UploadedFiles?.FirstOrDefault(f => f.PageId == filePageId);
            if (file != null && file.Result != null && file.Result.Result == ImportResult.Success)
            {
                var parameters = new ModalParameters();
                parameters.Add("Result", file.Result);
                var options = new ModalOptions()
                {
                    Position = ModalPosition.Middle
                };
                var ResultModal = Modal.Show<ImportDataCompleteModal>(string.Empty, parameters, options);
                var result = await ResultModal.Result;
            }
        }
        /// <summary>
        /// Also opens only after a successful trial. If the user confirms rather than cancels,
        /// RunImport performs the real import, and its model, or null, is stored in ImportResults.
        /// </summary>
        private async void OpenPartialImportModal(int filePageId)
        {
            var file = UploadedFiles?.FirstOrDefault(f => f.PageId == filePageId);
            if (file != null && file.Result != null && file.Result.Result == ImportResult.Success)
            {
                var parameters = new ModalParameters();
                parameters.Add("Result", file.Result);
                var options = new ModalOptions()
                {
                    Position = ModalPosition.Middle
                };
                var ResultModal = Modal.Show<ImportDataPartialModal>(string.Empty, parameters, options);
                var result = await ResultModal.Result;
                if (!result.Cancelled)
                {
                    var importResult = await RunImport(filePageId);
                    ImportResults = importResult;
                }
            }
        }

        /// <summary>
        /// Performs the real import for a row that holds content, sending text through the Mfdb
        /// endpoint and bytes through the DB-file endpoint. Byte rows without an IBrowserFile, such
        /// as device rows, return null without calling the API. Success sets IsImported. An API
        /// failure stores a message on the row and returns null.
        /// </summary>
        private async Task<ImportResultModel> RunImport(int filePageId)
        {
            var file = UploadedFiles?.FirstOrDefault(f => f.PageId == filePageId);
            if (file != null && (!string.IsNullOrEmpty(file.RawData) || file.RawDataBytes != null))
            {
                string errorMessage = "";
                try
                {
                    ImportResultModel result;
                    if (file.Extension == ".mfdb" || file.Extension == ".json")
                    {
                        result = await ApiClient.Import_RunImportMfdbAsync(file.RawData);
                    }
                    else
                    {
                        if (file.File == null)
                        {
                            return null;
                        }
                        var browserFile = file.File;
                        // Wraps the stored bytes in a new MemoryStream on each call, so the same
                        // row can be sent more than once.
                        FileParameter fileParameter = new(new MemoryStream(file.RawDataBytes), browserFile.Name, browserFile.ContentType);
                        result = await ApiClient.Import_ImportDBFileAsync(fileParameter, browserFile.Name);
                    }
                    file.Result = result;
                    if (result.Result == ImportResult.Success)
                    {
                        file.IsImported = true;
                    }
                    StateHasChanged();
                    return result;
                }
                catch (SwaggerException<string> apiException) // from deserializer
                {
                    // The typed exception's Result text is shown directly when the API returned
                    // one.
                    errorMessage = apiException.Result;
                    if (string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = $"< {Loc["Unknown Error"]} >";
                    }
                }
                catch (SwaggerException swaggerException) // all other API errors
                {
                    // A non-OK status gets the generic localized message. An OK status leaves the
                    // message empty.
                    if (swaggerException.StatusCode != (int)HttpStatusCode.OK && string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = $"< {Loc["Unknown Error"]} >";
                    }
                }
                file.ErrorMessage = errorMessage;
                StateHasChanged();
            }
            return null;
        }

        /// <summary>
        /// Runs when the user leaves during an upload. It shows the completion modal with no
        /// parameters, and only if any rows exist.
        /// </summary>
        private async void FinishImport()
        {
            if (!MissingFiles)
            {
                var parameters = new ModalParameters();
                var options = new ModalOptions()
                {
                    Position = ModalPosition.Middle
                };
                var ResultModal = Modal.Show<ImportDataCompleteModal>(string.Empty, parameters, options);
                var result = await ResultModal.Result;
            }
        }

        /// <summary>
        /// Delete file from Uploaded list.
        /// </summary>
        /// <param name="filePageId"></param>
        private void DeleteFile(int filePageId)
        {
            // An unknown id does nothing. Because PageIds are never reused, a removed id can never
            // match a later row.
            var file = UploadedFiles?.FirstOrDefault(f => f.PageId == filePageId);
            if (file != null)
            {
                UploadedFiles?.Remove(file);
                StateHasChanged();
            }
        }


        /// <summary>
        /// Shows the row's stored error in an ErrorModal with localized title and button text, only
        /// when the row is Errored. The modal is not awaited.
        /// </summary>
        private void OpenErrorModal(int filePageId)
        {
            var file = UploadedFiles?.FirstOrDefault(f => f.PageId == filePageId);
            if (file != null && file.Errored)
            {
                var parameters = new ModalParameters();
                parameters.Add("Title", (string)Loc["Invalid File"]);
                parameters.Add("Body", file.ErrorMessage);
                parameters.Add("CloseButtonText", (string)SharedLoc["Done"]);
                var options = new ModalOptions()
                {
                    Position = ModalPosition.Middle
                };
                Modal.Show<ErrorModal>(string.Empty, parameters, options);
            }
        }

        private async void OpenImportFileGuide() { }


        /// <summary>
        /// Runs a trial import and records its outcome on the row. IsImported is set only for
        /// success with zero ErrorRecords. Success with error records leaves IsImported false and
        /// ErrorMessage empty, which is the case OpenPartialImportModal acts on. A non-success
        /// result gets a readable message.
        /// </summary>
        private async Task<UploadedFile> TryImportFile(UploadedFile uploadedFile)
        {
            string errorMessage = "";

            try
            {
                ImportResultModel result;
                var ext = Path.GetExtension(uploadedFile.Name);
                // The extension is set again here because device rows never went through the
                // extension step in UploadFiles.
                uploadedFile.Extension = ext;
                if (ext == ".json" || ext == ".mfdb")
                {
                    result = await ApiClient.Import_TryImportMfdbAsync(uploadedFile.RawData);
                    uploadedFile.Result = result;
                }
                else
                {
                    var browserFile = uploadedFile.File;
                    // Device rows have no IBrowserFile, so the name and content type passed here
                    // are null.
                    FileParameter fileParameter = new(new MemoryStream(uploadedFile.RawDataBytes), browserFile?.Name, browserFile?.ContentType);
                    result = await ApiClient.Import_TryImportDBFileAsync(fileParameter, uploadedFile.Name);
                    uploadedFile.Result = result;
                }
                if (result.Result == ImportResult.Success && result.ErrorRecords.Count == 0)
                {
                    uploadedFile.IsImported = true;
                }
                else if (result.Result != ImportResult.Success)
                {
                    errorMessage = GetMessageForImportError(result.Result);
                }
            }
            catch (SwaggerException<string> apiException) // from deserializer
            {
                errorMessage = apiException.Result;
                if (string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = $"< {Loc["Unknown Error"]} >";
                }
            }
            catch (SwaggerException swaggerException) // all other API errors
            {
                if (swaggerException.StatusCode != (int)HttpStatusCode.OK && string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = $"< {Loc["Unknown Error"]} >";
                }
            }
            // Always assigned, so a successful retry clears an earlier message by setting it to an
            // empty string.
            uploadedFile.ErrorMessage = errorMessage;
            return uploadedFile;
        }

        /// <summary>
        /// Modify what we display so it is more human readable
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private string GetMessageForImportError(ImportResult result)
        {
            // Maps the two known failure kinds to their localized texts. Every other ImportResult
            // value gets the generic unknown-error text.
            switch (result)
            {
                case ImportResult.InvalidFile:
                    return Loc["Invalid File"].Value;
                case ImportResult.MissingFitTests:
                    return Loc["No Fit Tests"].Value;
                default:
                    return Loc["Unknown Error"].Value;
            }
        }
    }
}
