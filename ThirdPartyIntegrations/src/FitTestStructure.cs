/*
 * Holds one respirator fit test result: who was tested and by whom, the fit factor and pass
 * outcome, the respirator and protocol, and the test device.
 */
using System;

namespace ThirdPartyIntegrations
{
    public class FitTestStructure
    {
        public string? ExternalId { get; set; }

        /// <summary>
        /// As a non-nullable DateTime, this stays DateTime.MinValue if never set.
        /// </summary>
        public DateTime ExamDate { get; set; }

        public string? EmployeeId { get; set; }
        public string? OperatorId { get; set; } // Operator of the test

        public double OverallFitFactor { get; set; }
        public double? AverageAmbient { get; set; }

        public string? RespiratorId { get; set; }
        /// <summary>
        /// Nothing here keeps this object consistent with RespiratorId.
        /// </summary>
        public RespiratorStructure? Respirator { get; set; }

        public string? ProtocolId { get; set; }

        public string? MaskSize { get; set; }

        /// <summary>
        /// Stored independently; nothing here derives it from OverallFitFactor.
        /// </summary>
        public bool OverallPass { get; set; }

        // Device information
        public string? DeviceId { get; set; }
        public string? DeviceSerial { get; set; }
    }
}
