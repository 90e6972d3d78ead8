/*
 * Describes the state that UI components share: the signed-in user and role, the selected operator
 * and organization, connected devices, and the fit test and validation settings. Changes are
 * announced through parameterless Action events. Some events come paired with a Call method,
 * because an event can only be invoked inside its implementing class. Only IsWeb,
 * InitAccufitSettings and DownloadToTempFolder have default bodies; how settings and ids are
 * stored is left to the implementation.
 */
using Microsoft.JSInterop;
using System.IO;
using BlazorSharedUI.Models;
using RenneRix;
using Api.Client;

namespace BlazorSharedUI;

public interface IAppState
{
    UserInfoModel? CurrentUserInfoModel { get; set; }

    RoleType? AuthorizedRole { get; set; }
    bool HasComfortAssessment { get; set; }
    string ApiUrl { get; }
    int DummyDeviceCount { get; set; }

    ValidationSetting ValidationSetting { get; set; }
    FitTestSetting FitTestSetting { get; set; }

    List<Device> ConnectedDevices { get; set; }

    IJSRuntime jsRuntime { get; set; }

    /// <summary>
    /// Computed from EnvironmentType on every read, so it follows any later assignment to that
    /// property rather than being fixed once.
    /// </summary>
    public bool IsWeb => EnvironmentType == EnvironmentType.Web;

    public bool IsAdminPage();

    event Action? OperatorIdUpdated;
    void CallOperatorIdUpdated();

    string? operatorId { get; set; }
    Task ResetOperatorId();
    Task SetOperatorId(int operatorId);

    Task<int?> GetOperatorId();

    Task ClearOperatorInfo();
    event Action? OrgIdUpdated;
    void CallOrgIdUpdated();
    event Action? DevicesChanged;

    event Action? OrgSwitcherUpdated;
    void DisableSwitchOrg();
    void EnableSwitchOrg();
    bool orgSwitchIsDisabled { get; set; }
    int? OrgId { get; }

    Task DeinitDevices();

    Task<List<Device>> InitDevices();

    /// <summary>
    /// Get the current organization zero mask profiles
    /// </summary>
    /// <returns></returns>
    Task<ManageOrganization> GetOrganizationSettings();
    Task ResetOrgId();

    Task SetOrgId(int orgId);

    Task ClearUserInfo();



    Task GetUserInfoIfNull();

    /// <summary>
    /// The validation settings are requested only after the fit test settings have finished
    /// loading. The returned objects are discarded here, and this method does not assign the
    /// FitTestSetting or ValidationSetting properties.
    /// </summary>
    async Task InitAccufitSettings()
    {
        await getFitTestSettings();
        await getValidationSettings();
    }



    Task RefreshUserInfo();

    // For Restart
    Task CleanupBeforeReload();

    Task InitAfterLoad();

    public EnvironmentType EnvironmentType { get; set; }


    string GetImageUrl(int imageId);

    /// <summary>
    /// Write temp file (int %TEMP% folder)
    /// </summary>
    /// <param name="streamRef"></param>
    /// <param name="fileName"></param>
    /// <returns>File full path</returns>
    string DownloadToTempFolder(DotNetStreamReference streamRef, string fileName)
    {
        var folderPath = Path.GetTempPath();

        // The GUID prefix keeps names unique. Two downloads of report.pdf become separate files
        // such as <guid1>_report.pdf and <guid2>_report.pdf, so FileMode.Create never overwrites
        // the first.
        string generatedFileName = Guid.NewGuid() + "_" + fileName;

        var filePath = Path.Combine(folderPath, generatedFileName);
        using var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
        // Copies synchronously from the stream's current position. The using declaration closes
        // the file when the method returns, after the copy, and the returned full path is the only
        // way the caller finds the file.
        streamRef.Stream.CopyTo(fileStream);
        return filePath;
    }

    string BlazorSharedUIContentRoot { get; }

    /// <summary>
    /// Get the roletype for the current user over the given organization. Sets last visited Org and Site
    /// </summary>
    /// <param name="OrgId"></param>
    /// <returns></returns>
    Task<RoleType?> setRoleTypeUserContext(int OrgId);

    Task setHasComfortAssessment();

    RoleType stringToEnum(string role);

    bool checkRoleAuthorization(RoleType authorizedRole);


    Task<bool> getEmployeeSignatureSetting();

    Task<bool> getOperatorSignatureSetting();

    Task setEmployeeSignatureSetting(bool showEmployeeSignature);

    Task setOperatorSignatureSetting(bool showOperatorSignature);

    Task<FitTestSetting> getFitTestSettings();

    Task<FitTestSetting> setFitTestSettings(
        bool endOnFFFail,
        int ConcentrationWarningLevel,
        int GeneratorOnN95,
        int GeneratorOn,
        int GeneratorOffN95,
        int GeneratorOff,
        bool autoPrint,
        bool printOnFitTestFail,
        string printerName);


    Task<ValidationSetting> getValidationSettings();

    /// <summary>
    /// Each threshold is passed twice, as a plain value and an _n95 value, alongside the isN95Mode
    /// flag, and a ValidationSetting is returned.
    /// </summary>
    Task<ValidationSetting> setValidationSettings(
        bool isN95Mode,
        int minParticlePassLevel,
        int highAmbientLevel,
        int fitFactorPassLevel,
        int zeroCountPassLevel,
        int minParticlePassLevel_n95,
        int highAmbientLevel_n95,
        int fitFactorPassLevel_n95,
        int zeroCountPassLevel_n95);

    Task<string> OpenFileDirectory(Stream stream, string filename);


    Task<string> OpenFileDirectoryChangingName(Stream stream, string filename);

    string LocalFileStorageDirectory { get; set; }

    delegate void FitTestCompletedHandler(FitTestReportModel report);
    event FitTestCompletedHandler OnFitTestCompleted;
    Task CompleteFitTest(FitTestReportModel report);

    List<string> GetConnectedPrinters();
    Task PrintFitTestDirectly(IEnumerable<FitTestReportModel> fitTests);
}
