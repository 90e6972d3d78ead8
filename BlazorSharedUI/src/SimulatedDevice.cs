/*
 * Implements a RenneRix.Device whose device operations are forwarded to a device simulator web
 * service through a DeviceSimulator.Api.Client, with the constructor's serial passed on every
 * call. Outgoing library types, such as protocols, macro exercises, valve values and database
 * descriptors, are rebuilt field by field as the simulator's types, and replies are rebuilt as
 * library types. Connect has to run first for the two capability checks to return anything but
 * false, since they only read flags that Connect stores.
 */
using RenneRix;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace BlazorSharedUI
{
	public class SimulatedDevice : RenneRix.Device
	{
		DeviceSimulator.Api.Client client { get; set; }

        /// <summary>
        /// Set from the constructor argument and sent as the first argument of every simulator
        /// request.
        /// </summary>
        readonly string _dummySerial = "";

		readonly string _dummyFirmware = "";
		readonly string _dummyModelNo = "";
		readonly int _dummyBoardVersion;

		/// <summary>
		/// Both flags stay false until Connect fills them from the simulator.
		/// </summary>
		bool _supportWriteDb;
		bool _supportReadCompressionDb;

		/// <summary>
		/// Where the device simulator service listens; the program sets it from its settings.
		/// </summary>
		public static string SimulatorUrl { get; set; } = "https://localhost:7110";

		/// <summary>
		/// SimulatorUrl is read here, so changing it afterwards affects only devices constructed
		/// later; each instance also gets its own HttpClient.
		/// </summary>
		public SimulatedDevice(string serial)
		{
			// Every instance talks to the same simulator service whatever the serial.
			this.client = new DeviceSimulator.Api.Client(SimulatorUrl, new System.Net.Http.HttpClient());
			_dummySerial = serial;
			this.client = client;
		}

		public override void ClearReportBuffer()
		{
		}

		public override async Task Connect()
		{
			// The capability queries run before the connect call. An exception from any of the
			// three stops Connect at that point and leaves any flags already set in place.
			_supportReadCompressionDb = await client.Test_IsSupportedReadDBCompressionAsync(_dummySerial);
			_supportWriteDb = await client.Test_IsSupportedWriteDBAsync(_dummySerial);
			await client.Test_ConnectAsync(_dummySerial);
		}

		/// <summary>
		/// clearCommandError is not forwarded, because the simulator call takes only the serial;
		/// the same holds for EnableRemote, StartN95, StopAction and StopN95.
		/// </summary>
		public override async Task<bool> DisableRemote(bool clearCommandError)
		{
			return await client.Test_DisableRemoteAsync(_dummySerial);
		}

		public override async Task Disconnect()
		{
			await client.Test_DisconnectAsync(_dummySerial);
		}

		/// <summary>
		/// Always reports a live connection, whatever the simulator's state.
		/// </summary>
		public override bool LostConnection() => false;

		public override async Task<bool> EnableRemote(bool clearCommandError)
		{
			return await client.Test_EnableRemoteAsync(_dummySerial);
		}

		public override async Task<RenneRix.Report> ReadReport()
		{
			// The simulator replies with a string, which Report.FromString turns into a Report.
			return RenneRix.Report.FromString(await client.Test_ReadReportAsync(_dummySerial));
		}

		public override async Task<RenneRix.Report> RequestReport()
		{
			return RenneRix.Report.FromString(await client.Test_RequestReportAsync(_dummySerial));
		}

		public override async Task<bool> StartMacro(Api.Client.ProtocolModel protocol)
		{

			// Only Algorithm and the purge and sample fields are copied; any other protocol fields
			// keep the simulator type's defaults.
			DeviceSimulator.Api.ProtocolModel protocolModel = new DeviceSimulator.Api.ProtocolModel
			{
				Algorithm = protocol.Algorithm,
				AmbientPurge = protocol.AmbientPurge,
				AmbientSample = protocol.AmbientSample,
				MaskPurge = protocol.MaskPurge,
			};
			ICollection<DeviceSimulator.Api.ProtocolExerciseModel> exercises = new List<DeviceSimulator.Api.ProtocolExerciseModel>();
			// Exercises are copied in list order along with their Order values. A null Exercises
			// list throws here, before anything reaches the simulator.
			foreach (var item in protocol.Exercises)
			{
				
				exercises.Add(new DeviceSimulator.Api.ProtocolExerciseModel
				{
					Name =item.Name,
                    MaskSample = item.MaskSample,
					AnimationKey = item.AnimationKey,
					Description = item.Description,
					Order = item.Order,
                });
			}
			protocolModel.Exercises = exercises;
			return await client.Test_StartMacroProtocolAsync(_dummySerial, protocolModel);
		}

		public override async Task<bool> StartMacro(string statusMessage, int ambientPurge, int ambientSample, int maskPurge, int maskSample)
		{
			return await client.Test_StartMacroSingleAsync(
				_dummySerial,
				statusMessage,
				ambientPurge,
				ambientSample,
				maskPurge,
				maskSample);
		}

		public override async Task<bool> StartMacro(List<MacroExercise> exercises)
		{
			List<DeviceSimulator.Api.MacroExercise> tmp = new();

			foreach (var exercise in exercises)
			{
				tmp.Add(new DeviceSimulator.Api.MacroExercise
				{
					StatusMessage = exercise.statusMessage,
					AmbientPurge = exercise.ambientPurge,
					AmbientSample = exercise.ambientSample,
					MaskPurge = exercise.maskPurge,
					MaskSample = exercise.maskSample
				});
			}
			return await client.Test_StartMacroListAsync(
				_dummySerial,
				tmp);
		}

		public override async Task<bool> StartN95(bool clearCommandError)
		{
			return await client.Test_StartN95Async(_dummySerial);
		}

		public override async Task<bool> StartRealtime(int ambientPurgeSeconds, int ambientSampleSeconds, int maskPurgeSeconds, int realtimeIntervalMsec, bool? n95Mode)
		{
			return await client.Test_StartRealtimeAsync(
				_dummySerial,
				ambientPurgeSeconds,
				ambientSampleSeconds,
				maskPurgeSeconds,
				realtimeIntervalMsec,
				n95Mode);
		}

		public override async Task<bool> StopAction(bool clearCommandError)
		{
			return await client.Test_StopActionAsync(_dummySerial);
		}

		public override async Task<bool> StopN95(bool clearCommandError)
		{
			return await client.Test_StopN95Async(_dummySerial);
		}

		public override async Task<bool> SetValve(DeviceValve valve)
		{
			// The cast goes by underlying numeric value, so both DeviceValve enums must give each
			// valve the same number.
			return await client.Test_SetValveAsync(_dummySerial, (DeviceSimulator.Api.DeviceValve)valve);
		}

		public override async Task<FData?> GetFData()
		{
			// A new FData is always returned, never null, and a null reply would throw on the
			// first field read.
			var data = await client.Test_GetFDataAsync(_dummySerial);
			return new FData
			{
				Density = data.Density,
				SampleCount = data.SampleCount,
				ErrorFlag = data.ErrorFlag
			};
		}

		public override async Task<List<DBInfo>> GetDBList()
		{
			var list = await client.Test_GetDBListAsync(_dummySerial);
			var ret = new List<DBInfo>();
			foreach (var info in list)
			{
				ret.Add(new DBInfo
				{
					DeviceSerial = info.DeviceSerial,
					StoragePrefix = info.StoragePrefix,
					FileName = info.FileName,
					Size = info.Size
				});
			}
			return ret;
		}

		public override async Task<DBInfo> ReadDB(DBInfo db)
		{
			// Only the location fields are sent; Data and Size come from the reply.
			DeviceSimulator.Api.DBInfo info = new DeviceSimulator.Api.DBInfo
			{
				StoragePrefix = db.StoragePrefix,
				FileName = db.FileName,
				DeviceSerial = db.DeviceSerial
			};
			var res = await client.Test_ReadDBAsync(_dummySerial, info);
			// The passed-in db is updated in place and returned, so the caller's own object
			// changes; on a null reply it comes back untouched.
			if (res != null)
			{
				db.Data = res.Data;
				db.Size = res.Size;
			}
			return db;
		}

		public override async Task<bool> WriteDB(string filename, byte[] mfdbcontents)
		{
			return await client.Test_WriteDBAsync(
				_dummySerial,
				filename, mfdbcontents);
		}

		/// <summary>
		/// These return the flags that Connect cached.
		/// </summary>
		public override bool IsSupportedWriteDB() => _supportWriteDb;
		public override bool IsSupportedReadDBCompression() => _supportReadCompressionDb;

		protected override async Task<int?> GetBoardVersion()
		{
			return await client.Test_GetBoardVersionAsync(_dummySerial);
		}

		protected override async Task<ProductInfo?> GetProductInfo()
		{
			var info = await client.Test_GetProductInfoAsync(_dummySerial);
			return new ProductInfo
			{
				FirmwareVersion = info.FirmwareVersion,
				ModelNumber = info.ModelNumber,
				SerialNumber = info.SerialNumber,
			};
		}

		protected override DeviceConnectionType GetConnectionType() => DeviceConnectionType.Simulator;
	}
}
