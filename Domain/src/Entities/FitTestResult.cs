/*
 * Enumerations for the comfort assessment answers and the final outcome of a fit test; with no
 * explicit values, members number from 0 in order, so NoIssue is 0 and NotRecorded is 4.
 */
namespace Domain.Entities
{
    public enum ComfortScore
    {
        NoIssue,
        SlightDiscomfort,
        Discomfort,
        UnacceptableDiscomfort,
        NotRecorded,
    }

    public enum ComfortCompetency
    {
        Yes,
        No,
        NotRecorded
    }

    public enum ComfortValidation
    {
        Yes,
        No,
        NotRecorded
    }

    public enum ResultStatus
    {
        Passed,
        Failed,
        UserCancelled,
        DeviceError,
        ComfortAssessmentFail,
    }
}
