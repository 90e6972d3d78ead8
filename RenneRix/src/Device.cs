using System.Collections.Generic;
using System.Threading.Tasks;
using Api.Client;

namespace RenneRix
{
    /// <summary>
    /// Base class for the Device
    /// </summary>
    public abstract class Device
    {
        private int m_BoardVersion;
        public int? deviceId;
        public string CommandError;

        public struct ProductInfo
        {
            public string ModelNumber { get; set;  }
            public string FirmwareVersion { get; set;  }
            public string SerialNumber { get; set; }
        }

        public struct MacroExercise
        {
            public string statusMessage { get; set; }
            public int ambientPurge { get; set; }
            public int ambientSample { get; set; }
            public int maskPurge { get; set; }
            public int maskSample { get; set; }

        }

        private readonly DeviceInfo m_Info = new DeviceInfo();

        protected Device()
        {
            m_Info.Status = "NOT READY";
        }

        public DeviceInfo GetInfo()
        {
            return m_Info;
        }

        /// <summary>
        /// Identifies the unit and fills the shared DeviceInfo. Returns false if product info or
        /// board version cannot be read; fields set before that failure stay updated.
        /// </summary>
        public async Task<bool> ReadInfo()
        {
            var maybeProductInfo = await GetProductInfo();
            if (!maybeProductInfo.HasValue)
                return false;
            var productInfo = maybeProductInfo!.Value;

            // Status becomes READY here, before the board version is known, so a later false
            // return still leaves READY in the info.
            m_Info.ConnectionType = GetConnectionType();
            m_Info.SerialNumber = productInfo.SerialNumber;
            m_Info.Name = $"SN: {m_Info.SerialNumber}";
            m_Info.Model = productInfo.ModelNumber;
            m_Info.FirmwareVersion = productInfo.FirmwareVersion;
            m_Info.Status = "READY";
            // This should always be a success
            await EnableRemote();
            // Get the board version related information
            var maybeBoardVer = await GetBoardVersion();
            // A missing or negative board version aborts; m_BoardVersion then keeps its previous
            // value, so IsPro is unchanged.
            if (!maybeBoardVer.HasValue || maybeBoardVer < 0)
            {
                return false;
            }
			m_BoardVersion = maybeBoardVer!.Value;
            // The " Pro" suffix is appended to the model string, so the suffix is added on every
            // successful call only because Model is first reset from product info.
            if (IsPro)
            {
                m_Info.Model = $"{m_Info.Model} Pro";
            }
            await DisableRemote();
            return true;
        }
        public void SetName(string name)
        {
            m_Info.Name = name;
        }

		/// <summary>
		/// Call [Connect] method before call [Connect] method of each devices.
		/// </summary>
		public abstract Task Connect();

		/// <summary>
		/// Call [DisConnect] method after call [Disconnect] method of each devices.
		/// </summary>
		public abstract Task Disconnect();

		/// <summary>
		/// Determine whether it is Disconnected.
		/// </summary>
		/// <returns>true : Disconnected, false : Not Disconnected</returns>
		public abstract bool LostConnection();


		/// <summary>
		/// Device Mode to REMOTE
		/// </summary>
		/// <returns>No meaning of return value</returns>
		public abstract Task<bool> EnableRemote(bool clearCommandError = true);

		/// <summary>
		/// Device Mode to GENERIC
		/// </summary>
		/// <returns>No meaning of return value</returns>
		public abstract Task<bool> DisableRemote(bool clearCommandError = true);

		/// <summary>
		/// Start sample test of current valve state.
		/// </summary>
		/// <param name="ambientPurgeSeconds">1 ~ 30</param>
		/// <param name="ambientSampleSeconds">1 ~ 10</param>
		/// <param name="maskPurgeSeconds">1 ~ 30</param>
		/// <param name="realtimeIntervalMsec">
		/// Real time interval. msec. Only for pro model device.
		/// Standard device automatically use 1000msec interval
		/// </param>
		/// <returns>true : success , false : failed</returns>
		public abstract Task<bool> StartRealtime(int ambientPurgeSeconds, int ambientSampleSeconds, int maskPurgeSeconds, int realtimeIntervalMsec, bool? n95Mode = null);

		/// <summary>
		/// Start macro based on macro exercise protocols. Only for pro model device.
		/// </summary>
		public abstract Task<bool> StartMacro(ProtocolModel protocol);

		/// <summary>
		/// Start macro with standard protocols without n95 mode. Only for pro model device.
		/// </summary>
		public abstract Task<bool> StartMacro(string statusMessage, int ambientPurge, int ambientSample, int maskPurge, int maskSample);
		public abstract Task<bool> StartMacro(List<MacroExercise> exercises);

		/// <summary>
		/// Clear the sample buffer. It will always read 0.0 from readings until getting new sample result.
		/// </summary>
		public abstract void ClearReportBuffer();

		/// <summary>
		/// Request a report to device
		/// </summary>
		/// <returns>Report structure. If error returned, return (false, null)</returns>
		public abstract Task<Report> RequestReport();

		/// <summary>
		/// Read a report directly from device
		/// </summary>
		/// <returns>Report structure. If error returned, return (false, null)</returns>
		public abstract Task<Report> ReadReport();
        /// <summary>
        /// Pro status is derived solely from the board version read in ReadInfo; before a
        /// successful ReadInfo it is false (field default 0).
        /// </summary>
        public bool IsPro => m_BoardVersion == 11;


		/// <summary>
		/// This command stops any macro or real-time that is being performed.
		/// </summary>
		public abstract Task<bool> StopAction(bool clearCommandError = true);

		public abstract Task<bool> StartN95(bool clearCommandError = true);

		public abstract Task<bool> StopN95(bool clearCommandError = true);

        /// <summary>
        /// Every device is asked to stop even after one fails; the result is false if any device
        /// reported failure. Devices are handled one after another, not in parallel.
        /// </summary>
        public static async Task<bool> StopAll(IEnumerable<Device> devices, bool clearCommandError = true)
        {
            bool allSuccess = true;
            foreach (var device in devices)
            {
                if(!await device.StopAction(clearCommandError))
                {
                    allSuccess = false;
                }
            }
            return allSuccess;
        }

        /// <summary>
        /// Same sequential, continue-on-failure rule as StopAll.
        /// </summary>
        public static async Task<bool> EnableRemoteAll(IEnumerable<Device> devices, bool clearCommandError = true)
        {
            bool allSuccess = true;
            foreach (var device in devices)
            {
                if (!await device.EnableRemote(clearCommandError))
                {
                    allSuccess = false;
                }
            }
			return allSuccess;
		}

		/// <summary>
		/// Same sequential, continue-on-failure rule as StopAll.
		/// </summary>
		public static async Task<bool> DisableRemoteAll(IEnumerable<Device> devices, bool clearCommandError = true)
		{
			bool allSuccess = true;
			foreach (var device in devices)
			{
				if (!await device.DisableRemote(clearCommandError))
				{
					allSuccess = false;
				}
			}
			return allSuccess;
		}

		/// <summary>
		/// Same sequential, continue-on-failure rule as StopAll.
		/// </summary>
		public static async Task<bool> StopN95All(IEnumerable<Device> devices, bool clearCommandError = true)
        {
            bool allSuccess = true;
            foreach (var device in devices)
            {
                if (!await device.StopN95(clearCommandError))
                {
                    allSuccess = false;
                }
            }
            return allSuccess;
        }


		public enum DeviceValve
		{
			Respirator = 0,
			Ambient = 1,
			Mask = Respirator, // the line from the mask, as the respirator valve
		}
        public abstract Task<bool> SetValve(DeviceValve valve);


		public struct FData
		{
			public double Density { get; set; }
			public int SampleCount { get; set; }
			public string ErrorFlag { get; set; }
		}
		/// <summary>
		/// Get fData
		/// </summary>
		public abstract Task<FData?> GetFData();

		public struct DBInfo
		{
			public string DeviceSerial { get; set; }
			public string StoragePrefix { get; set; }
			public string FileName { get; set; }
			public int Size { get; set; }
			public string Data { get; set; }
		}

		/// <summary>
		/// DB No, FileName in db.sys
		/// </summary>
		public abstract Task<List<DBInfo>> GetDBList();

		/// <summary>
		/// export
		/// </summary>
		public abstract Task<DBInfo> ReadDB(DBInfo db);

        /// <summary>
		/// import，encoding，then write
		/// </summary>
		public abstract Task<bool> WriteDB(string filename, byte[] mfdbContent);

		public abstract bool IsSupportedWriteDB();

		public abstract bool IsSupportedReadDBCompression();

        /// <summary>
        /// Returning null makes ReadInfo fail before any info field is touched.
        /// </summary>
        protected abstract Task<ProductInfo?> GetProductInfo();
        /// <summary>
        /// Null or a negative value makes ReadInfo fail; the value 11 marks a Pro unit.
        /// </summary>
        protected abstract Task<int?> GetBoardVersion();
        protected abstract DeviceConnectionType GetConnectionType();
    }

    public class DeviceInfo
    {
        public string Name = "";
        public string Model = "";
        public string SerialNumber = "";
        public string FirmwareVersion = "";
        public string Status;
        public DeviceConnectionType ConnectionType;
        public DeviceInfo()
        {
        }
    }
}
