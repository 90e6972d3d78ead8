using System.Net;
using System.Net.Sockets;
using Api.Client;
using Api.Client.Factories;
using Blazored.LocalStorage;
using BlazorSharedUI.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using RenneRix;

namespace BlazorSharedUI {
	/// <summary>
	/// The state half of AppState: the services it uses, the user, organization and operator, the
	/// connected devices with the listener that network devices connect to, and the settings.
	/// </summary>
	public partial class AppState
	{
		private const string operatorLocalStorageId = "operatorId";
		private const string fitTestSettings = "fitTestSettings";
		private const string validationSettings = "validationSettings";

		/// <summary>
		/// Devices kept over a reload: CleanupBeforeReload puts them here and the next AppState takes
		/// them back in InitAfterLoad.
		/// </summary>
		private static List<Device>? OldConnectedDevices;

		private readonly BaseClientFactory ClientFactory;
		private readonly ILocalStorageService LocalStorageService;
		private readonly NavigationManager Nav;
		private readonly DeviceSimulator.Api.Client DebugDeviceClient;
		private readonly TcpListener TcpListener;
		private List<System.Drawing.Image> _imagesToPrint = new();
		private int _currentPageIndex;

		public AppState(BaseClientFactory clientFactory, ILocalStorageService localStorageService, NavigationManager nav, IConfiguration configuration) {
			ClientFactory = clientFactory;
			LocalStorageService = localStorageService;
			Nav = nav;
			LocalFileStorageDirectory = Environment.ExpandEnvironmentVariables(configuration["UploadedFileStorage:Path"] ?? "");
			SimulatedDevice.SimulatorUrl = configuration["Devices:SimulatorUrl"] ?? SimulatedDevice.SimulatorUrl;
			DebugDeviceClient = new DeviceSimulator.Api.Client(SimulatedDevice.SimulatorUrl, new HttpClient());
			// Network devices connect to this listener; while another AppState holds the port,
			// this one accepts none.
			TcpListener = new TcpListener(IPAddress.Any, int.Parse(configuration["Devices:NetworkListenerPort"] ?? "5050"));
			try {
				TcpListener.Start();
				_ = Task.Run(TcpAcceptLoop);
			}
			catch (SocketException) {
			}
		}

		public UserInfoModel? CurrentUserInfoModel { get; set; }
		public RoleType? AuthorizedRole { get; set; }
		public bool HasComfortAssessment { get; set; }
		public string ApiUrl => "";
		public int DummyDeviceCount { get; set; }
		public ValidationSetting ValidationSetting { get; set; } = new ValidationSetting();
		public FitTestSetting FitTestSetting { get; set; } = new FitTestSetting();
		public List<Device> ConnectedDevices { get; set; } = new List<Device>();
		public IJSRuntime jsRuntime { get; set; }
		public string? operatorId { get; set; }
		public bool orgSwitchIsDisabled { get; set; }
		public int? OrgId { get; private set; }
		public EnvironmentType EnvironmentType { get; set; } = EnvironmentType.BlazorNative;
		public string LocalFileStorageDirectory { get; set; }
	}
}
