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
	public partial class AppState : IDisposable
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
			// Network devices connect to this listener; while another AppState (an earlier window
			// not yet closed) holds the port, this one waits for it to let go.
			TcpListener = new TcpListener(IPAddress.Any, int.Parse(configuration["Devices:NetworkListenerPort"] ?? "5050"));
			_ = Task.Run(async () => {
				while (true) {
					try {
						TcpListener.Start();
						break;
					}
					catch (SocketException) when (!disposed) {
						await Task.Delay(1000);
					}
				}
				await TcpAcceptLoop();
			});
		}

		private bool disposed;

		/// <summary>
		/// The window is closed (in a browser, also reloaded): the port is let go and the network
		/// devices with it, so they join the next window's listener. After CleanupBeforeReload the
		/// listener is stopped already and the devices belong to the next window.
		/// </summary>
		public void Dispose() {
			disposed = true;
			if (TcpListener.Server.IsBound) {
				TcpListener.Stop();
				foreach (var device in ConnectedDevices.Where(d => d.GetInfo().ConnectionType == DeviceConnectionType.Network)) {
					_ = device.Disconnect();
				}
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
