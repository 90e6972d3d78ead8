/*
 * Defines string constants for the custom protocol modal: editing and creating, protocol and
 * exercise fields, timing fields for purge, sample and total duration, the delete confirmation and
 * the messages for empty or duplicate input.
 */
namespace BlazorSharedUI.Resources.Shared;
public class CreateCustomProtocolModalKeys
{
    /// <summary>
    /// The title key's value is ProtocolDetails, not the member name.
    /// </summary>
    public const string ModalTitle = "ProtocolDetails";
    public const string EditProtocol = "EditProtocol";
    /// <summary>
    /// The value is CustomProtocol, which differs from the member name.
    /// </summary>
    public const string CreateProtocol = "CustomProtocol";
    public const string ProtocolName = "ProtocolName";
    public const string TestingPeriod = "TestingPeriod";
    public const string Exercises = "Exercises";
    public const string Name = "Name";
    public const string Animation = "Animation";
    public const string Description = "Description";
    public const string AddExercise = "AddExercise";
    public const string MakeACopy = "MakeACopy";
    public const string EndOnExerciseFail = "EndOnExerciseFail";
    public const string Algorithm = "Algorithm";
    public const string SampleTime = "SampleTime";
    public const string TotalDuration = "TotalDuration";
    public const string MaskSample = "MaskSample";
    public const string ConfirmDeleteTitle = "ConfirmDeleteTitle";
    public const string ConfirmDeleteBody = "ConfirmDeleteBody";
    public const string MaskPurge = "MaskPurge";
    public const string AmbientPurge = "AmbientPurge";
    public const string AmbientSample = "AmbientSample";
    /// <summary>
    /// Together with the three Empty keys below, these are the modal's validation messages.
    /// </summary>
    public const string NameAlreadyExists = "NameAlreadyExists";
    public const string EmptyName = "EmptyName";
    public const string EmptyAlgorithm = "EmptyAlgorithm";
    public const string EmptyTestingPeriod = "EmptyTestingPeriod";


}
