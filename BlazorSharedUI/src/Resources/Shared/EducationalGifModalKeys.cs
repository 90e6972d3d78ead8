/*
 * Defines string constants for a guide to connecting a device by USB: a heading, three numbered
 * steps, what follows after connection, a two-line note and a close label.
 */
namespace BlazorSharedUI.Resources.Shared;
public class EducationalGifModalKeys
{
    public const string ConnectUSB = "ConnectUSB";
    public const string FollowTheseSteps = "FollowTheseSteps";
    public const string Step1 = "Step1";
    public const string Step2 = "Step2";
    public const string Step3 = "Step3";
    public const string AfterDeviceIsConnected = "AfterDeviceIsConnected";
    public const string Note = "Note";

    public const string NoteLine1 = "NoteLine1";
    public const string NoteLine2 = "NoteLine2";

    public const string Close = "Close";
}
