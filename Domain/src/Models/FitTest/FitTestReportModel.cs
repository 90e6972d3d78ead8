using Domain.Entities;

namespace Domain.Models.FitTest
{
    /// <summary>
    /// Fit test data flattened for reports, with names copied from related records.
    /// </summary>
    [Serializable()]
    public class FitTestReportModel
    {
        /// <summary>
        /// Starts empty, never null.
        /// </summary>
        public List<FitTestReportExercise> Exercises { get; set; } = new List<FitTestReportExercise>();

        public FitTestReportModel()
        {

        }
        /// <summary>
        /// FitTest.Id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// PersonId
        /// </summary>
        public int PersonId { get; set; }

        /// <summary>
        /// OperatorId
        /// </summary>
        public int? OperatorId { get; set; }

        /// <summary>
        /// RespiratorId
        /// </summary>
        public int? RespiratorId { get; set; }

        /// <summary>
        /// ProtocolId
        /// </summary>
        public int? ProtocolId { get; set; }

        /// <summary>
        /// PersonSignatureFileId
        /// </summary>
        public int? PersonSignatureFileId { get; set; }

        /// <summary>
        /// Person.FirstName
        /// </summary>
        public string? PersonFirstName { get; set; }

        /// <summary>
        /// Person.LastName
        /// </summary>
        public string? PersonLastName { get; set; }

        public string? CompanyName { get; set; }

        public string? Location { get; set; }

        /// <summary>
        /// Person.IDNumber
        /// </summary>
        public string? PersonIdNumber { get; set; }

        /// <summary>
        /// Device.SerialNumber
        /// </summary>
        public string? DeviceSerialNumber { get; set; }

        /// <summary>
        /// Operator.FirstName + Operator.LastName
        /// </summary>
        public string? OperatorName { get; set; }

        /// <summary>
        /// RespiratorManufacturer.Name
        /// </summary>
        public string? RespiratorManufacturerName { get; set; }

        /// <summary>
        /// Protocol.Name
        /// </summary>
        public string? ProtocolName { get; set; }

        /// <summary>
        /// Person.AmbientAvgOfSample
        /// </summary>
        public double AverageAmbient { get; set; }

        /// <summary>
        /// Protocol.TestingPeriod
        /// </summary>
        public int ProtocolTestingPeriod { get; set; }

        /// <summary>
        /// Respirator.FitFactorPassLevel
        /// </summary>
        public double RespiratorFitFactorPassLevel { get; set; }

        /// <summary>
        /// Respirator.Model
        /// </summary>
        public string? RespiratorModel { get; set; }

        /// <summary>
        /// RespiratorStyle.Name
        /// </summary>
        public string? RespiratorStyle { get; set; }

        /// <summary>
        /// RespiratorApprovalNIOSH.Name
        /// </summary>
        public string? RespiratorApprovalNIOSH { get; set; }

        /// <summary>
        /// P.MaskSize
        /// </summary>
        public string? MaskSize { get; set; }

        /// <summary>
        /// P.Comfort
        /// </summary>
        public ComfortScore? ComfortScore { get; set; }

        /// <summary>
        /// P.Competency
        /// </summary>
        public ComfortCompetency? ComfortCompetency { get; set; }
        /// <summary>
        /// Paired with ComfortScore and ComfortCompetency.
        /// </summary>
        public ComfortValidation? ComfortValidation { get; set; }

        /// <summary>
        /// P.OverallFF
        /// </summary>
        public double OverallFitFactor { get; set; }

        /// <summary>
        /// P.ExamDate
        /// </summary>
        public DateTimeOffset ExamDate { get; set; }

        /// <summary>
        /// P.ExamDate + Protocol.TestingPeriod
        /// </summary>
        public DateTimeOffset DueDate => ExamDate.AddMonths(ProtocolTestingPeriod);

        /// <summary>
        /// Settings.N95Enabled
        /// </summary>
        public bool N95Enabled { get; set; }

        /// <summary>
        /// P.DisplOpSig
        /// </summary>
        public bool ShowOperatorSignature { get; set; }

        /// <summary>
        /// P.DisplEmpSig
        /// </summary>
        public bool ShowEmployeeSignature { get; set; }

        /// <summary>
        /// P.Note
        /// </summary>
        public string? Notes { get; set; }

        public ResultStatus? ResultStatus { get; set; }

        public string? ExternalId { get; set; }
        /// <summary>
        /// An empty ExternalId counts as not synced.
        /// </summary>
        public bool IsSynced => !string.IsNullOrEmpty(ExternalId);
        public bool CanBeSynced { get; set; }
    }

    /// <summary>
    /// One exercise line on a report.
    /// </summary>
    public class FitTestReportExercise
    {
        /// <summary>
        /// TestProtocolExercise.Displ_Order
        /// </summary>
        public int ProtocolExerciseOrder { get; set; }

        /// <summary>
        /// Respirator_Protocol_Exercise.Name
        /// </summary>
        public string? ProtocolExerciseName { get; set; }

        /// <summary>
        /// P.AmbDur1
        /// </summary>
        public int DurationSeconds { get; set; }

        /// <summary>
        /// P.MaskSamp1
        /// </summary>
        public int FitFactor { get; set; }

        /// <summary>
        /// P.Pass1
        /// </summary>
        public bool Pass { get; set; }
    }
}
