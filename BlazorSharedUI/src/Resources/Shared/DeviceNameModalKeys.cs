/*
 * Holds string constants for the modal in which a newly added device is given a nickname.
 */
namespace BlazorSharedUI.Resources.Shared;
public class DeviceNameModalKeys
{
    public const string AddDevice = "Add Device";
    public const string GiveANicknameTo = "Give this device a nickname";
    public const string Nickname = "Nickname";
    public const string Finish = "Finish";
}
