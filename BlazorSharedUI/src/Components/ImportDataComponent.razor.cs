/*
 * Runs a four-step import wizard whose current step moves between picking a file, showing record
 * issues, confirming a clean file, and completion. An uploaded file is checked for an accepted
 * extension, and its parsed result is checked for invalid data; the outcome routes the wizard to
 * the issues step or the no-issues step. Each step change ends in StateChanged, which tells the
 * parent through isCurrentlyImporting whether an import is under way and then re-renders.
 */
using System.Security.Cryptography;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Microsoft.AspNetCore.Authorization;
using static BlazorSharedUI.Components.ImportDataComponent;
using Api.Client;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorSharedUI.Components;

public partial class ImportDataComponent : ComponentBase
{
	[Inject]
	IStringLocalizer<ImportDataComponent> Loc { get; set; } = default!;

	[Inject] IAppState AppState { get; set; } = default!;


	/// <summary>
	/// Holds a DataImportSteps value as an int and starts at 0, the file-picking step.
	/// </summary>
	protected int CurrentStep;

	public enum DataImportSteps
	{
		ImportFromFile = 0,
		IssuesWithRecords = 1,
		NoIssuesWithRecords = 2,
		ImportCompletedSuccessfully = 3
	}

	public ImportResultModel ResultOfImport { get; set; }
	public BlazorSharedUI.Models.UploadedFile UploadedFile; 

	public string UploadedFileName { get; set; }

	[Parameter]
	public EventCallback<bool> isContinueWithImport { get; set; }


	[Parameter]
	public EventCallback<bool> isCurrentlyImporting { get; set; }

	protected override void OnInitialized()
	{
		Console.WriteLine("here");
	}


	private void StateChanged()
	{
		isImportingCurrently();
		StateHasChanged();
	}

	protected void StartImport()
	{
		GoToImport(true);
	}

	/// <summary>
	/// Passing false leaves the step unchanged and tells the parent not to continue the import.
	/// </summary>
	protected void GoToImport(bool isMoreImport)
	{
		if (isMoreImport)
		{
			CurrentStep = (int)DataImportSteps.ImportFromFile;
		}
		else
		{
			isContinueWithImport.InvokeAsync(false);
		}

		StateChanged();

	}

	protected bool isAcceptedFileExt = true;
	/// <summary>
	/// .json, .mfdb and .csv are accepted everywhere, while .db and .mdb break to the final true
	/// except under BlazorNative. Any other extension, or no file, is rejected.
	/// </summary>
	bool isAcceptedFileType()
	{
		if (UploadedFile is null) { return false; }
		
		switch (UploadedFile.Extension)
		{
			case ".json":
			case ".mfdb":
			case ".csv":
				{
					return true;
				}
			case ".db":
			case ".mdb":
				{
					if (AppState.EnvironmentType == EnvironmentType.BlazorNative) return false;
					break;
				}
			default:
				{
					return false;
				}
		}
		return true;
	}


	protected void GoToSuccessOrError(BlazorSharedUI.Models.UploadedFile file)
	{
		UploadedFile = file;
		isAcceptedFileExt = isAcceptedFileType();
		// A missing file, a missing parse result or a rejected extension goes to the issues step,
		// and ResultOfImport keeps its previous value.
		if (file is null || file.Result is null || !isAcceptedFileExt)
		{
			GoToError();
		}
		else
		{
			ResultOfImport = file.Result;
			UploadedFileName = file.Name;
			// Either invalid data or a file-level issue is enough to show the issues step.
			if (ResultOfImport.isExistInvalidData || ResultOfImport.FileHasIssue())
			{
				GoToError();
			}
			else
			{
				GoToSuccess(isContinueImport:true);
			}

		}
		StateChanged();

	}

	protected void GoToError()
	{
		CurrentStep = (int)DataImportSteps.IssuesWithRecords;
		StateChanged();
	}

	protected void GoToSuccess(bool isContinueImport)
	{
		if (isContinueImport)
		{
			CurrentStep = (int)DataImportSteps.NoIssuesWithRecords;
		}
		else
		{

			CurrentStep = (int)DataImportSteps.ImportFromFile;
		}
		StateChanged();
	}


	protected void GoToImportComplete(bool isContinueImport)
	{
		if (isContinueImport)
		{
			CurrentStep = (int)DataImportSteps.ImportCompletedSuccessfully;
		}
		else
		{
			CurrentStep = (int)DataImportSteps.ImportFromFile;
		}

		StateChanged();

	}


	private void isImportingCurrently()
	{
		// Only steps 1 and 2, strictly between picking and completion, count as importing, so step
		// 3 reports false.
		if (CurrentStep < (int)DataImportSteps.ImportCompletedSuccessfully && CurrentStep > (int)DataImportSteps.ImportFromFile)
		{
			isCurrentlyImporting.InvokeAsync(true);
		}
		else
		{
			isCurrentlyImporting.InvokeAsync(false);
		}
	}
}
