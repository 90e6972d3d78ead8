/*
 * Tracks the measuring devices the app talks to, keeps operator and organization ids in browser
 * local storage, caches settings, and saves or prints PDF reports. InitDevices adds simulator
 * devices and USB serial ports found through WMI, and TcpAcceptLoop adds network devices one
 * connection at a time. Each device added gets a backend id from PopulateDeviceId, and
 * DevicesChanged tells the UI when the network list changes. CleanupBeforeReload and InitAfterLoad
 * must be called as a pair so the device list survives a reload. Printing shares _imagesToPrint
 * and _currentPageIndex between PrintFitTestDirectly and PrintPageHandler.
 */
using System.Net.Sockets;
using System.Management;
using System.Windows.Forms;
using RenneRix;
using Api.Client;
using BlazorForNative;
using DeviceSimulator.Api;
using BlazorSharedUI.Models;
using Microsoft.AspNetCore.Components;
using System.IO.Ports;
using Blazored.LocalStorage;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.SymbolStore;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO.Compression;
using System.Security.Policy;
using FileResponse = Api.Client.FileResponse;
using File = System.IO.File;
using System.Linq;

using Microsoft.Extensions.Configuration;
using SkiaSharp;
using PDFtoImage;
using Path = System.IO.Path;


namespace BlazorSharedUI {
	public partial class AppState : IAppState
	{


		/// <summary>
		/// Resolved through ClientFactory on every access rather than held in a field.
		/// </summary>
		private IClient ApiClient => ClientFactory.GetClient();

		/// <summary>
		/// The device joins ConnectedDevices only after ReadInfo succeeds and a backend id is
		/// assigned; otherwise it is disconnected. DevicesChanged fires in both cases.
		/// </summary>
		private async Task AddNetworkDevice(TcpClient client) {
			var dev = new SerialDevice(new TcpSerialHandler(client));
			await dev.Connect();
			// Waits 20000 ms (20 seconds) after connecting; because TcpAcceptLoop awaits this
			// method, no further connection is accepted during the wait.
			await Task.Delay(20000);
			// A window closed meanwhile lets the device go to the next window's listener.
			if (!disposed && await dev.ReadInfo()) {
				// An exception from PopulateDeviceId leaves this method before the device is added
				// or DevicesChanged is raised.
				await PopulateDeviceId(dev);
				ConnectedDevices.Add(dev);

			}
			else {
				await dev.Disconnect();
			}
			DevicesChanged?.Invoke();
		}

		/// <summary>
		/// The same list object is parked in OldConnectedDevices, so devices stay connected across
		/// the reload; only the TCP listener is stopped.
		/// </summary>
		public Task CleanupBeforeReload() {
			OldConnectedDevices = ConnectedDevices;
			TcpListener.Stop();
			return Task.CompletedTask;
		}

		
		/// <summary>
		/// Restores the parked list once; OldConnectedDevices is nulled so a second call changes
		/// nothing.
		/// </summary>
		public Task InitAfterLoad() {
			if (OldConnectedDevices != null) {
				ConnectedDevices = OldConnectedDevices;
				OldConnectedDevices = null;
			}
			return Task.CompletedTask;
		}




		/// <summary>
		/// AcceptTcpClient blocks until a client connects, and the loop has no exit condition; only
		/// an exception, such as the one raised after the listener is stopped, ends it.
		/// </summary>
		private async Task TcpAcceptLoop() {
			while (true) {
				var client = TcpListener.AcceptTcpClient();
				await AddNetworkDevice(client);
			}
		}

		public event Action DevicesChanged;

        
        /// <summary>
        /// Plain substring test on the full URI, so "/admin/" anywhere, even in a query string,
        /// counts, while a URI ending in "/admin" does not.
        /// </summary>
        public bool IsAdminPage()
        {
            return Nav.Uri.Contains("/admin/");
        }

		public event Action OperatorIdUpdated;

		public void CallOperatorIdUpdated() {
			OperatorIdUpdated?.Invoke();
		}
    
        public event Action OrgIdUpdated;
        public void CallOrgIdUpdated() {
			OrgIdUpdated?.Invoke();
		}

		/// <summary>
		/// Also clears the in-memory operatorId; NativeAPIClient.OperatorId keeps its value until
		/// GetOperatorId or SetOperatorId runs.
		/// </summary>
		public async Task ResetOperatorId() {
			await LocalStorageService.RemoveItemAsync(operatorLocalStorageId);
			operatorId = null;
			CallOperatorIdUpdated();
		}

		/// <summary>
		/// The id is stored as an int but held in the operatorId field as a string, and mirrored to
		/// NativeAPIClient.OperatorId so API calls carry it.
		/// </summary>
		public async Task SetOperatorId(int operatorId) {
			await LocalStorageService.SetItemAsync(operatorLocalStorageId, operatorId);
			this.operatorId = operatorId.ToString();
			BlazorForNative.Client.NativeAPIClient.OperatorId = operatorId;
			CallOperatorIdUpdated();
		}

		/// <summary>
		/// A missing or non-numeric stored value returns null and also clears
		/// NativeAPIClient.OperatorId; the operatorId field is not touched here.
		/// </summary>
		public async Task<int?> GetOperatorId() {
			var optId = await LocalStorageService.GetItemAsync<string>(operatorLocalStorageId);
			if (optId != null && int.TryParse(optId, out int id)) {
				return BlazorForNative.Client.NativeAPIClient.OperatorId = id;
			}
			return BlazorForNative.Client.NativeAPIClient.OperatorId = null;
		}

		public async Task ClearOperatorInfo() {
            operatorId = null;
			await LocalStorageService.RemoveItemAsync(operatorLocalStorageId);
			CallOperatorIdUpdated();
		}

		public event Action OrgSwitcherUpdated;

		/// <summary>
		/// Both switch methods only flip orgSwitchIsDisabled and notify OrgSwitcherUpdated
		/// listeners.
		/// </summary>
		public void DisableSwitchOrg()
        {
			orgSwitchIsDisabled = true;
			OrgSwitcherUpdated?.Invoke();
        }

        public void EnableSwitchOrg()
		{
			orgSwitchIsDisabled = false;
			OrgSwitcherUpdated?.Invoke();
		}

		public async Task DeinitDevices() {
	
			// Devices are collected first and removed afterwards, because removing from
			// ConnectedDevices while enumerating it would throw.
			HashSet<Device> devicesToRemove = new HashSet<Device>();
			foreach(var device in ConnectedDevices) {
				// InitDevices finds the simulator's devices and the USB ports again; network devices stay.
				if(device.GetInfo().ConnectionType is DeviceConnectionType.FEMA_MELNELIX_NETWORK or DeviceConnectionType.Simulator or DeviceConnectionType.Serial) {
					await device.Disconnect();
					devicesToRemove.Add(device);
				}

			}
			ConnectedDevices.RemoveAll(devicesToRemove.Contains);
		}

		/// <summary>
		/// Lists COM ports of PnP devices whose caption contains "(COM" and whose device id carries
		/// VID 10C4 and PID EA60. For the caption "USB Serial (COM3)", Substring from after "("
		/// gives "COM3)" and TrimEnd leaves "COM3".
		/// </summary>
		private List<string> GetAccufitPortNames() {
			List<string> ports = new List<string>();

			try {
				foreach (ManagementObject device in new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_PnPEntity").Get()) {
					if (device != null) {
						object captionValue = device["Caption"];
						if (captionValue != null) {
							string captionString = captionValue.ToString() ?? "";
							if (captionString.Contains("(COM")) {
								int index = captionString.IndexOf("(COM");
								String com_name = captionString.Substring(index + 1).TrimEnd(')');
								var device_id = (device["deviceid"].ToString()) ?? "";
								var VID_index = device_id.IndexOf("VID_");
								var PID_index = device_id.IndexOf("PID_");
								string VID_term = "";
								string PID_term = "";
								if (VID_index != -1 && PID_index != -1) {
									// Takes the four characters after each "VID_"/"PID_" marker;
									// for "USB\VID_10C4&PID_EA60\1" this yields "10C4" and "EA60".
									VID_term = device_id.Substring(VID_index + 4).Substring(0, 4);
									PID_term = device_id.Substring(PID_index + 4).Substring(0, 4);
								}
								if (VID_term == "10C4" && PID_term == "EA60") {
									ports.Add(com_name);
								}

							}
						}
					}
				}
			}
			catch (ManagementException) {
			}

			// On a ManagementException, the ports collected before the failure are returned.
			return ports;
		}

		/// <summary>
		/// Returns the serial devices that could not be opened or did not answer ReadInfo, so the
		/// caller can report them; successful ones are in ConnectedDevices.
		/// </summary>
		public async Task<List<Device>> InitDevices() {
			List<Device> failedDevices = new List<Device>();
			try {
				// Any failure here, including partway through the loop, is swallowed; simulator
				// devices added before it stay, and serial ports are still probed.
				var info = await DebugDeviceClient.Test_GetAsync();
				if (info != null) {
					
						foreach (var devinfo in info) {
							var device = new SimulatedDevice(devinfo._dummySerial);
							await device.Connect();
							// A simulated device is added whatever ReadInfo returns.
							await device.ReadInfo();
						ConnectedDevices.Add(device);
						}
				}
			}
			catch {

			}

			var port_names = GetAccufitPortNames();
			foreach (string port_name in port_names) {
				var port = new SerialPort(port_name);
				var dev = new SerialDevice(new NativeSerialHandler(port));
				bool added = false;
				try {
					await dev.Connect();
					if (await dev.ReadInfo()) {
						ConnectedDevices.Add(dev);
						added = true;
						// Skips the failure bookkeeping below for a device that answered.
						continue;
					}

					// ReadInfo returned false: the port is closed and the device is reported as
					// failed. After an exception the device is reported without being
					// disconnected.
					await dev.Disconnect();
				}
				catch (IOException) {
				}
				catch (UnauthorizedAccessException) {
				}
				catch (Exception) {

				}
				if (!added) {
					failedDevices.Add(dev);
				}
			}
			// Every connected device gets its backend id looked up again, including network
			// devices that DeinitDevices kept.
			foreach (Device device in ConnectedDevices) {
				await PopulateDeviceId(device);
			}

			return failedDevices;
		}

		/// <summary>
		/// Finds the backend record by serial number and creates one when the API answers 204 or
		/// 404, or returns null; the model is Scifit2 when IsPro, else Limerick. Any other API
		/// error is rethrown and deviceId stays unset.
		/// </summary>
		private async Task PopulateDeviceId(Device dev) {
			var backend_dev = new ManageDeviceModel() {
				SerialNumber = dev.GetInfo().SerialNumber,
				Model = dev.IsPro ? RenneRixModel.Scifit2 : RenneRixModel.Limerick,
				ReportedFirmwareVersion = dev.GetInfo().FirmwareVersion
			};
			ManageDeviceModel? saved_device;
			try {
				saved_device = await ApiClient.RenneRix_GetBySerialAsync(dev.GetInfo().SerialNumber);
			}
			catch (SwaggerException ex) {
				if (ex.StatusCode == 204
					|| ex.StatusCode == 404) {
					saved_device = await ApiClient.RenneRix_CreateAsync(backend_dev);
				}
				else {
					throw;
				}
			}

			if (saved_device == null) {
				saved_device = await ApiClient.RenneRix_CreateAsync(backend_dev);
			}
			dev.deviceId = saved_device.Id;
		}

		public async Task<ManageOrganization> GetOrganizationSettings() {
			return await ApiClient.Settings_GetOrganizationSettingsAsync();
		}
		/// <summary>
		/// Clears the organization everywhere it is kept: local storage, the static IClient.OrgId
		/// used by API calls, and OrgId, then notifies listeners.
		/// </summary>
		public async Task ResetOrgId()
		{
			await LocalStorageService.RemoveItemAsync("orgId");
			IClient.OrgId = null;
			OrgId = null;
			CallOrgIdUpdated();
		}

		/// <summary>
		/// IClient.OrgId takes the id as a string, e.g. 7 becomes "7", while OrgId keeps the int.
		/// </summary>
		public async Task SetOrgId(int orgId)
		{
			await LocalStorageService.SetItemAsync("orgId", orgId);
			IClient.OrgId = orgId.ToString();
			OrgId = orgId;
			CallOrgIdUpdated();
		}

		/// <summary>
		/// Unlike ResetOrgId, this raises no OrgIdUpdated event.
		/// </summary>
		public async Task ClearUserInfo()
		{
			CurrentUserInfoModel = null;
			AuthorizedRole = null;
			IClient.OrgId = null;
			OrgId = null;
			await LocalStorageService.RemoveItemAsync("orgId");
		}
		/// <summary>
		/// "12" gives 12; "abc", "" or null give null.
		/// </summary>
		private int? convertStringToInt(string str)
		{
			int val = 0;
			if (Int32.TryParse(str, out val))
				return val;

			return null;
		}
		public async Task GetUserInfoIfNull()
        {
			if (CurrentUserInfoModel is null || OrgId is null)
				await RefreshUserInfo();
		}
		/// <summary>
		/// With no stored organization, user info is fetched and the tenant's current organization
		/// is stored; AuthorizedRole is not set on this path. With a stored id that is non-numeric
		/// or unknown to the API, organization id 1 is used instead. A 204 from the API clears
		/// CurrentUserInfoModel; other API errors are rethrown.
		/// </summary>
		public async Task RefreshUserInfo()
		{
			var client = ApiClient;
			try
			{
				var orgid = await LocalStorageService.GetItemAsync<string>("orgId");
				if (orgid is null)
				{
					CurrentUserInfoModel = await client.User_UserInfoAsync();
					
					if (CurrentUserInfoModel.CurrentTenant is not null) {
						await SetOrgId(CurrentUserInfoModel.CurrentTenant.CurrentOrganization.Id);
					}
				}
				else
				{
					if(Int32.TryParse(orgid, out int orgId))
					{
						var orgExist = await ApiClient.Organization_isOrgExistAsync(orgId);
						if (orgExist)
						{
							IClient.OrgId = orgid;
							OrgId = convertStringToInt(orgid);
						}
						else
						{
							await SetOrgId(1);
							orgid = OrgId.ToString();
						}
					} else
					{
						await SetOrgId(1);
						orgid = OrgId.ToString();
					}
					CurrentUserInfoModel = await client.User_UserInfoAsync();
					// Raised even when SetOrgId above has already raised it, so listeners can be
					// notified twice.
					CallOrgIdUpdated();
					if (CurrentUserInfoModel.CurrentTenant is not null) {
						AuthorizedRole = await setRoleTypeUserContext(CurrentUserInfoModel.CurrentTenant.CurrentOrganization.Id);
					}
				}
			}
			catch (Api.Client.SwaggerException ex)
			{
				if (ex.StatusCode == 204)
				{
					CurrentUserInfoModel = null;
					return;
				}
				throw;
			}
		}

		/// <summary>
		/// Blocks on .Result while downloading, then returns the bytes as a data URL with a fixed
		/// PNG prefix. A null stream or any exception gives "".
		/// </summary>
		public string GetImageUrl(int imageId)
		{
			try
			{
				FileResponse response = ApiClient.File_DownloadAsync(imageId).Result;

				if (response.Stream == null)
				{
					return "";
				}
				byte[] bytes;
				using (MemoryStream memoryStream = new MemoryStream()){
					response.Stream.CopyTo(memoryStream);
					bytes = memoryStream.ToArray();
				}
				return "data:image/png;base64," + Convert.ToBase64String(bytes);
			}
			catch (System.Exception e)
			{
				System.Console.WriteLine(e.ToString());
				return "";
			}
		
		}

		/// <summary>
		/// Base path for static assets served from this library.
		/// </summary>
		string IAppState.BlazorSharedUIContentRoot => "_content/BlazorSharedUI/";

		/// <summary>
		/// Returns Superuser whatever OrgId is passed.
		/// </summary>
		public Task<Api.Client.RoleType?> setRoleTypeUserContext(int OrgId) {
			return Task.FromResult<RoleType?>(Api.Client.RoleType.Superuser);
        }

		/// <summary>
		/// Matching is exact and case-sensitive; any other text, null included, maps to User.
		/// </summary>
		public Api.Client.RoleType stringToEnum(string role)
		{
			switch (role)
			{
				case "Developer":
					return Api.Client.RoleType.Developer;
				case "Superuser":
					return Api.Client.RoleType.Superuser;
				case "Admin":
					return Api.Client.RoleType.Admin;
				case "Operator":
					return Api.Client.RoleType.Operator;
				case "User":
					return Api.Client.RoleType.User;
				default:
					return Api.Client.RoleType.User; // Default 
			}
		}

		#nullable enable
		/// <summary>
		/// Grants every role.
		/// </summary>
		public bool checkRoleAuthorization(RoleType authorizedRole){
				return true;
		}


		/// <summary>
		/// The first read seeds true into storage, so later reads find the key.
		/// getOperatorSignatureSetting follows the same pattern with "opSignature".
		/// </summary>
		public async Task<bool> getEmployeeSignatureSetting()
		{
			bool showEmployeeSignature;
			if (await LocalStorageService.ContainKeyAsync("empSignature"))
			{
				showEmployeeSignature = await LocalStorageService.GetItemAsync<bool>("empSignature");
			}
			else
			{
				showEmployeeSignature = true;
				await LocalStorageService.SetItemAsync("empSignature", showEmployeeSignature);
			}

			return showEmployeeSignature;
		}

		public async Task<bool> getOperatorSignatureSetting()
		{
			bool showOperatorSignature;
			if (await LocalStorageService.ContainKeyAsync("opSignature"))
			{
				showOperatorSignature = await LocalStorageService.GetItemAsync<bool>("opSignature");
			}
			else
			{
				showOperatorSignature = true;
				await LocalStorageService.SetItemAsync("opSignature", showOperatorSignature);
			}

			return showOperatorSignature;
		}

		public async Task setEmployeeSignatureSetting(bool showEmployeeSignature)
		{
			await LocalStorageService.SetItemAsync("empSignature", showEmployeeSignature);
		}

		public async Task setOperatorSignatureSetting(bool showOperatorSignature)
		{
			await LocalStorageService.SetItemAsync("opSignature", showOperatorSignature);
		}

		/// <summary>
		/// Also caches the result in FitTestSetting, which CompleteFitTest and PrintFitTestDirectly
		/// read, so this or setFitTestSettings must run before them.
		/// </summary>
		public async Task<FitTestSetting> getFitTestSettings()
		{
			var settings = new FitTestSetting();
			if (await LocalStorageService.ContainKeyAsync(fitTestSettings))
			{
				settings = await LocalStorageService.GetItemAsync<FitTestSetting>(fitTestSettings);

			}
			else
			{
				await LocalStorageService.SetItemAsync(fitTestSettings, new FitTestSetting());
			}

			FitTestSetting = settings;
			return FitTestSetting;
		}

		public async Task<FitTestSetting> setFitTestSettings(bool endOnFFFail, int ConcentrationWarningLevel, int GeneratorOnN95, int GeneratorOn, int GeneratorOffN95, int GeneratorOff, bool autoPrint, bool printOnFitTestFail, string printerName)
		{
			var newSettings = new FitTestSetting
			{
				endOnFitFactorFail = endOnFFFail,
				concentrationWarningLevel = ConcentrationWarningLevel,
				generatorOffN95 = GeneratorOffN95,
				generatorOn = GeneratorOn,
				generatorOff = GeneratorOff,
				generatorOnN95 = GeneratorOnN95,
				autoPrint = autoPrint,
				printFailedFitTest = printOnFitTestFail,
				currentPrinter = printerName
			};
			// The cache is updated before the storage write; if the write throws, the cache
			// already holds the new values.
			FitTestSetting = newSettings;
			await LocalStorageService.SetItemAsync(fitTestSettings, newSettings);
			
			return FitTestSetting;
		}

		public async Task<ValidationSetting> getValidationSettings()
		{
			var settings = new ValidationSetting();
			if (await LocalStorageService.ContainKeyAsync(validationSettings))
			{
				settings = await LocalStorageService.GetItemAsync<ValidationSetting>(validationSettings);

			}
			else
			{
				await LocalStorageService.SetItemAsync(validationSettings, new ValidationSetting());
			}

			ValidationSetting = settings;
			return settings;
		}

		public async Task<ValidationSetting> setValidationSettings(bool isN95Mode, int minParticlePassLevel, int highAmbientLevel, int fitFactorPassLevel, int zeroCountPassLevel, int minParticlePassLevel_n95, int highAmbientLevel_n95, int fitFactorPassLevel_n95, int zeroCountPassLevel_n95)
		{
			var newSettings = new ValidationSetting
			{
				isN95Mode = isN95Mode,
				minParticlePassLevel = minParticlePassLevel,
				highAmbientLevel = highAmbientLevel,
				fitFactorPassLevel = fitFactorPassLevel,
				zeroCountPassLevel = zeroCountPassLevel,
				minParticlePassLevel_n95 = minParticlePassLevel_n95,
				highAmbientLevel_n95 = highAmbientLevel_n95,
				fitFactorPassLevel_n95 = fitFactorPassLevel_n95,
				zeroCountPassLevel_n95 = zeroCountPassLevel_n95

			};
			// Here storage is written first, so a failed write leaves ValidationSetting unchanged.
			await LocalStorageService.SetItemAsync(validationSettings, newSettings);

			ValidationSetting = newSettings;
			return ValidationSetting;
		}

		/// <summary>
		/// Writes the stream, from its current position, to filename inside a folder picked in a
		/// dialog that starts in the user's Downloads folder, overwriting any existing file.
		/// Returns the chosen folder, or "" when the dialog is cancelled.
		/// </summary>
		public Task<string> OpenFileDirectory(Stream stream, string filename)
		{
			using (var fbd = new FolderBrowserDialog())
			{
				fbd.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\Downloads\\";
				DialogResult result = fbd.ShowDialog();
				if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(fbd.SelectedPath))
				{
					string filePath = Path.Combine(fbd.SelectedPath, filename);
					using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
					{
						stream.CopyTo(fileStream);
					}
					return Task.FromResult(fbd.SelectedPath);

				} else
                {
					return Task.FromResult("");

				}

			}
		}
		/// <summary>
		/// Lets the user choose both folder and name, proposing only the file-name part of filename
		/// with "mfdb" as default extension; an existing file is overwritten.
		/// </summary>
		public Task<string> OpenFileDirectoryChangingName(Stream stream, string filename)
		{
			using (SaveFileDialog saveFileDialog = new SaveFileDialog())
			{
				saveFileDialog.Title = "Save File As";
				saveFileDialog.Filter = "All Files (*.*)|*.*";
				saveFileDialog.DefaultExt = "mfdb";
				saveFileDialog.FileName = Path.GetFileName(filename);
				DialogResult result = saveFileDialog.ShowDialog();

				if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(saveFileDialog.FileName))
				{
					string filePath = saveFileDialog.FileName;
					using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
					{
						stream.CopyTo(fileStream);
					}
					// Return the directory path, not the full file path
					return Task.FromResult(Path.GetDirectoryName(saveFileDialog.FileName)
						?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\Downloads\\");
				}
				
                {
                    // Cancelled dialog or empty name.
                    return Task.FromResult("");

                }
            }
		}

		#nullable disable
		/// <summary>
		/// Sets HasComfortAssessment when a selected region is named exactly "Canada"; when
		/// SelectedRegions is null the flag keeps its previous value.
		/// </summary>
		public async Task setHasComfortAssessment() {
				var organisationSettings = await ApiClient.Settings_GetOrganizationSettingsAsync();
				if (organisationSettings.SelectedRegions != null) {
					if (organisationSettings.SelectedRegions.Where(c => c.Name == "Canada").FirstOrDefault() != null) {
						HasComfortAssessment = true;
					}
					else {
						HasComfortAssessment = false;
					}
				}
		}

		public List<string> GetConnectedPrinters() {
			// Printers are looked up through Windows; elsewhere there are none to choose from.
			if (!System.OperatingSystem.IsWindows()) {
				return new List<string>();
			}
			// InstalledPrinters yields printer names, which are what FitTestSetting.currentPrinter
			// is matched against.
			return PrinterSettings.InstalledPrinters.Cast<string>().ToList();

		}

		/// <summary>
		/// Reads the whole stream into memory and passes it base64-encoded to PDFtoImage, then
		/// converts each page bitmap. Null pages are skipped; any error returns an empty list,
		/// never a partial one.
		/// </summary>
		public async Task<List<System.Drawing.Image>> ConvertPdfToImagesAsync(Stream pdfStream)
		{
			List<System.Drawing.Image> images = new List<System.Drawing.Image>();
			try
			{
				string base64Pdf;
				using (MemoryStream memoryStream = new MemoryStream())
				{
					await pdfStream.CopyToAsync(memoryStream);
					base64Pdf = Convert.ToBase64String(memoryStream.ToArray());
				}

                IEnumerable<SKBitmap> skBitmaps = PDFtoImage.Conversion.ToImages(base64Pdf); // Convert PDF to SKBitmap
                foreach (SKBitmap skBitmap in skBitmaps)
                {
                    if (skBitmap != null)
                    {

                        images.Add(SKBitmapToImage(skBitmap)); // Convert SKBitmap to System.Drawing.Image
                    }
                
                }
            }
			catch (Exception ex)
			{
				Console.Error.WriteLine($"Error converting PDF to images: {ex.Message}");
				images.Clear(); // Clear the list if there is an error
			}

			return images;
		}

		/// <summary>
		/// Round-trips through PNG in memory; copying into a new Bitmap lets the result outlive the
		/// disposed stream. Any failure is rethrown wrapped, with the cause as inner exception.
		/// </summary>
		public System.Drawing.Image SKBitmapToImage(SKBitmap skBitmap)
		{
			if (skBitmap == null)
			{
				throw new ArgumentNullException("skBitmap", "SKBitmap cannot be null.");
			}
			try
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					// Encode the SKBitmap to PNG
					if (!skBitmap.Encode(memoryStream, SKEncodedImageFormat.Png, 100))
					{
						Console.Error.WriteLine("Failed to encode SKBitmap to PNG.");
						throw new Exception("Failed to encode SKBitmap to PNG.");
					}

					// Reset the stream position to the beginning
					memoryStream.Position = 0;

					// Convert the stream to a System.Drawing.Image that does not depend on the stream
					using (System.Drawing.Image streamImage = System.Drawing.Image.FromStream(memoryStream))
					{
						return new Bitmap(streamImage);
					}
				}
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine($"Error converting SKBitmap to System.Drawing.Image: {ex.Message}");
				throw new Exception("Error converting SKBitmap to System.Drawing.Image.", ex);
			}
		}
        
        /// <summary>
        /// Called by PrintDocument once per page: draws the current image stretched over the whole
        /// page bounds and advances the index. With a null Graphics nothing is drawn and
        /// HasMorePages keeps its default of false, ending the job.
        /// </summary>
        private void PrintPageHandler(object sender, PrintPageEventArgs e)
		{
            
            if (_currentPageIndex < _imagesToPrint.Count)
			{
				if (e.Graphics != null)
				{
					e.Graphics.DrawImage(_imagesToPrint[_currentPageIndex], e.PageBounds);
					_currentPageIndex++;
					e.HasMorePages = (_currentPageIndex < _imagesToPrint.Count); // Check if there are more pages
				}				
			}
			else
			{
				e.HasMorePages = false; // No images to print
			}
		}
		
		/// <summary>
		/// Fetches one PDF covering all given reports, turns its pages into images and prints them
		/// on the printer named in FitTestSetting. Overlapping calls would share _imagesToPrint and
		/// _currentPageIndex.
		/// </summary>
		public async Task PrintFitTestDirectly(IEnumerable<FitTestReportModel> fitTests)
        {
            FileResponse reports = await ApiClient.Pdf_MultipleFitTestReportsAsync(fitTests);
            var streamToPrint = new StreamReader(reports.Stream);
            try
            {
                _imagesToPrint = await ConvertPdfToImagesAsync(reports.Stream);
				if (_imagesToPrint.Count == 0) {
					Console.Error.WriteLine("No images to print.");
					return;
				}
                // The index must be reset before Print so PrintPageHandler starts from the first
                // page.
                _currentPageIndex = 0;
                PrintDocument printDoc = new PrintDocument();
                printDoc.PrintPage += new PrintPageEventHandler(PrintPageHandler);
                printDoc.DocumentName = "PDF Document";
                printDoc.PrinterSettings.PrinterName = FitTestSetting.currentPrinter;
                printDoc.Print();         
                
              
              

            }
            finally
            {
                // Closing the reader also closes the response stream it wraps.
                streamToPrint.Close();
            }

            
        }
        public event IAppState.FitTestCompletedHandler OnFitTestCompleted;

        /// <summary>
        /// Auto-printing requires autoPrint; a report with OverallFitFactor 150 and pass level 100
        /// prints, while 80 against 100 prints only when printFailedFitTest is set.
        /// OnFitTestCompleted fires after any printing ends, and not at all if printing throws.
        /// </summary>
        async Task IAppState.CompleteFitTest(FitTestReportModel report)
        {
            if (this.FitTestSetting.autoPrint)
            {
                if (report.OverallFitFactor >= report.RespiratorFitFactorPassLevel || this.FitTestSetting.printFailedFitTest)
                {
                    await PrintFitTestDirectly(new FitTestReportModel[] { report });
                }
            }
            OnFitTestCompleted?.Invoke(report);
        }
    }
}
