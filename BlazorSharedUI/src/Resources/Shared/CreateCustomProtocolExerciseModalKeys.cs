/*
 * Defines string constants for the modal that adds or views one exercise in a custom protocol:
 * field labels, validation messages for an empty name or a negative mask sample, and a general
 * error for the exercise.
 */
namespace BlazorSharedUI.Resources.Shared;
public class CreateCustomProtocolExerciseModalKeys
{
    public const string AddExercise = "AddExercise";
    public const string ViewExercise = "ViewExercise";
    public const string ExerciseDetails = "ExerciseDetails";
    public const string ExerciseName = "ExerciseName";
    public const string Animation = "Animation";
    public const string Description = "Description";
    public const string AnimationPreview = "AnimationPreview";
    public const string MaskSample = "MaskSample";
    public const string NameIsNullOrEmpty = "NameIsNullOrEmpty";
    public const string MaskSampleNegativeValue = "MaskSampleNegativeValue";
    public const string ErrorWithExercise = "ErrorWithExercise";

    /// <summary>
    /// The keys from here to the end name the exercise animations on offer, starting with the
    /// default, each value matching its member name.
    /// </summary>
    public const string Default = "Default";
    public const string BendingOver = "BendingOver";
    public const string Talking = "Talking";
    public const string SideToSide = "SideToSide";
    public const string Grimace = "Grimace";
    public const string Jog = "Jog";
    public const string UpDown = "UpDown";
    public const string Deep = "Deep";
    public const string Normal = "Normal";

}
