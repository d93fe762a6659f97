/*
 * Lets the user search for help volunteers. The search command fetches every person for the
 * congregation's country and the chosen help type into AllHelpPersons, then FilterHelpPersons
 * builds the list that is displayed. Changing the language re-runs only the filter, while changing
 * the help type clears both lists, so a new search is needed. Selecting a person hides their
 * details and rebuilds a text summary of the help they offer; the details are shown only after the
 * user accepts an agreement dialog.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing;

internal sealed class HelpRequestViewModel : ObservableObject
{
	private readonly CongregationDataViewModel programData;

	private bool processing;

	private bool noVolunteersFound;

	private string selectedLanguageCode = StringResolver.GetString(-280940379);

	private List<HelpPerson> allHelpPersons = new List<HelpPerson>();

	private List<HelpPerson> helpPersonsList = new List<HelpPerson>();

	private int selectedRequestHelpTypeIndex;

	private HelpPerson selectedHelpPerson;

	private string selectedHelpPersonHelpOffered;

	private bool showHelpPersonInformation;

	public bool Processing
	{
		get
		{
			return processing;
		}
		set
		{
			if (processing != value)
			{
				processing = value;
				RaisePropertyChanged(StringResolver.GetString(-280667672));
			}
		}
	}

	public bool NoVolunteersFound
	{
		get
		{
			return noVolunteersFound;
		}
		set
		{
			if (noVolunteersFound != value)
			{
				noVolunteersFound = value;
				RaisePropertyChanged(StringResolver.GetString(-280667653));
			}
		}
	}

	public string SelectedLanguageCode
	{
		get
		{
			return selectedLanguageCode;
		}
		set
		{
			if (selectedLanguageCode != value)
			{
				selectedLanguageCode = value;
				RaisePropertyChanged(StringResolver.GetString(-280667693));
				FilterHelpPersons();
			}
		}
	}

	public int SelectedRequestHelpTypeIndex
	{
		get
		{
			return selectedRequestHelpTypeIndex;
		}
		set
		{
			if (selectedRequestHelpTypeIndex != value)
			{
				selectedRequestHelpTypeIndex = value;
				RaisePropertyChanged(StringResolver.GetString(-280667852));
				RaisePropertyChanged(StringResolver.GetString(-280667887));
				// Both lists are replaced with empty ones so results for the previous help type
				// are not shown. Only the HelpPersonsList setter raises a notification.
				NoVolunteersFound = false;
				AllHelpPersons = new List<HelpPerson>();
				HelpPersonsList = new List<HelpPerson>();
			}
		}
	}

	/// <summary>
	/// The index is cast straight to the enum, so the order of the selector's items must match the
	/// order of the HelpTopics values.
	/// </summary>
	public HelpTopics SelectedRequestHelpType => (HelpTopics)SelectedRequestHelpTypeIndex;

	public List<HelpPerson> AllHelpPersons
	{
		get
		{
			return allHelpPersons;
		}
		set
		{
			// No change notification is raised here; the UI only sees data after FilterHelpPersons
			// assigns HelpPersonsList.
			allHelpPersons = value;
		}
	}

	public List<HelpPerson> HelpPersonsList
	{
		get
		{
			return helpPersonsList;
		}
		set
		{
			// This is a reference comparison, so reassigning the same list instance raises
			// nothing; FilterHelpPersons always builds a new list with ToList.
			if (helpPersonsList != value)
			{
				helpPersonsList = value;
				RaisePropertyChanged(StringResolver.GetString(-280667785));
			}
		}
	}

	public HelpPerson SelectedHelpPerson
	{
		get
		{
			return selectedHelpPerson;
		}
		set
		{
			if (selectedHelpPerson != value)
			{
				selectedHelpPerson = value;
				RaisePropertyChanged(StringResolver.GetString(-280667827));
				// Consent is reset on every selection change, so each person's details need fresh
				// agreement.
				ShowHelpPersonInformation = false;
				UpdateSelectedHelpPersonHelpOffered();
			}
		}
	}

	public string SelectedHelpPersonHelpOffered
	{
		get
		{
			return selectedHelpPersonHelpOffered;
		}
		set
		{
			if (selectedHelpPersonHelpOffered != value)
			{
				selectedHelpPersonHelpOffered = value;
				RaisePropertyChanged(StringResolver.GetString(-280667996));
			}
		}
	}

	public bool ShowHelpPersonInformation
	{
		get
		{
			return showHelpPersonInformation;
		}
		set
		{
			if (showHelpPersonInformation != value)
			{
				showHelpPersonInformation = value;
				RaisePropertyChanged(StringResolver.GetString(-280668032));
			}
		}
	}

	public HelpRequestViewModel(CongregationDataViewModel a)
	{
		programData = a;
	}

	private void FilterHelpPersons()
	{
		// The first group holds people who list the selected language and offer the selected help
		// type at any level other than None. They are ordered by city, and a random key breaks
		// ties. For example, two people in one city appear in random order relative to each other
		// on each call.
		var d = from a in AllHelpPersons
			where a.LanguageCodes.Any((string code) => code == SelectedLanguageCode) && a.HelpOffered.ContainsKey(SelectedRequestHelpType) && a.HelpOffered[SelectedRequestHelpType] != HelpOfferLevel.None
			orderby a.City, CongregationDataViewModel.RandomSource.Next()
			select a;
		var e = from a in AllHelpPersons
			where !a.LanguageCodes.Any((string code) => code == SelectedLanguageCode) && a.HelpOffered.ContainsKey(SelectedRequestHelpType) && a.HelpOffered[SelectedRequestHelpType] != HelpOfferLevel.None
			orderby a.City, CongregationDataViewModel.RandomSource.Next()
			select a;
		// The second group, people who offer the help but lack the language, always comes after
		// the first group.
		HelpPersonsList = d.Concat(e).ToList();
	}

	private void UpdateSelectedHelpPersonHelpOffered()
	{
		// The text is reset before the loop, so a null selection or a person with no Offered or
		// Expert entries leaves it empty.
		SelectedHelpPersonHelpOffered = string.Empty;
		if (SelectedHelpPerson != null)
		{
			foreach (var helpOffer in SelectedHelpPerson.HelpOffered)
			{
				if (helpOffer.Value == HelpOfferLevel.Offered)
				{
					// RequestHelpTypes is indexed by the enum's integer value. Each entry ends
					// with a newline, and Expert entries also wrap the Expert label in resolved
					// text.
					SelectedHelpPersonHelpOffered = SelectedHelpPersonHelpOffered + programData.ProgramUI.RequestHelpTypes[(int)helpOffer.Key] + Environment.NewLine;
				}
				else if (helpOffer.Value == HelpOfferLevel.Expert)
				{
					SelectedHelpPersonHelpOffered = SelectedHelpPersonHelpOffered + programData.ProgramUI.RequestHelpTypes[(int)helpOffer.Key] + StringResolver.GetString(-280916585) + programData.ProgramUI.Expert + StringResolver.GetString(-280914433) + Environment.NewLine;
				}
			}
		}
		// Trimming removes the final newline added by the loop.
		SelectedHelpPersonHelpOffered = SelectedHelpPersonHelpOffered.Trim();
	}

	/// <summary>
	/// A new command is created on each get. It can execute only when the congregation has a
	/// non-blank country code.
	/// </summary>
	public ICommand Search => new RelayCommand(SearchHelpPersons, () => !string.IsNullOrWhiteSpace(programData.Congregation.CountryCode));

	public ICommand ConfirmShowHelpPersonInformation => new RelayCommand(ConfirmShowInformation, () => SelectedHelpPerson != null);

	private async void SearchHelpPersons()
	{
		string region = string.Empty;
		// A region is sent only for one specific country code; for every other country it stays
		// empty.
		if (programData.Congregation.CountryCode == StringResolver.GetString(-281008441))
		{
			region = programData.Settings.LastRegionCode;
		}
		string errorMessage = string.Empty;
		Processing = true;
		(List<HelpPerson> Item1, string Item2) tuple = await programData.DiagnosticsSender.GetHelpPersons(programData.Congregation.CountryCode, region, ((int)SelectedRequestHelpType).ToString(), string.Empty);
		AllHelpPersons = tuple.Item1;
		errorMessage = tuple.Item2;
		Processing = false;
		// The flag reflects the unfiltered results, so the displayed list can be empty after
		// filtering while the flag is still false.
		NoVolunteersFound = AllHelpPersons.Count == 0;
		FilterHelpPersons();
		if (!string.IsNullOrWhiteSpace(errorMessage))
		{
			// The error is shown as a modal dialog owned by the main window, run through the
			// application dispatcher.
			Application.Current.Dispatcher.Invoke(delegate
			{
				new TwoLineMessageWindow(programData.ProgramUI.Error, errorMessage)
				{
					Owner = Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog();
			});
		}
	}

	private void ConfirmShowInformation()
	{
		// GetValueOrDefault treats a dialog closed without a result as a refusal.
		if (new MessageDialog4(programData.ProgramUI.HelpRequestPersonalHelpAgreeMessage1, programData.ProgramUI.DoYouAgree, string.Empty)
		{
			Owner = Application.Current.MainWindow,
			DataContext = this
		}.ShowDialog().GetValueOrDefault())
		{
			ShowHelpPersonInformation = true;
		}
	}
}
