/*
 * Defines string constants for connecting an external integration: entering and verifying an API
 * key, the API address, a missing-model message, help text and the options to connect tests and
 * people.
 */
namespace BlazorSharedUI.Resources.Shared;

public class IntegrationConnectCorityModalKeys
{
    public const string APIKey = "API Key";
    public const string VerifyKey = "Verify Key";
    public const string ValidKey = "Valid Key";
    public const string InvalidKey = "Invalid Key";
    public const string APIUrl = "API Url";
    public const string ModelNull = "Model Null";
    public const string ConnectDescription = "Connect Description";
    public const string ConnectHelp = "Connect Help";
    public const string ConnectTests = "Connect Tests";
    public const string ConnectPeople = "Connect People";

}
