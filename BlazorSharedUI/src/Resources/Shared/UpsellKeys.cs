/*
 * Holds the keys comparing years of storage between the basic plan and the upgraded plan.
 */
namespace BlazorSharedUI.Resources.Shared;
public class UpsellKeys
{
    public const string BasicStorageYears = "Cloud Basic years of storage";
    public const string UpgradeProStorageYears = "Upgrade to Cloud Pro years of storage";
}
