/*
 * View model for the screen where the user offers personal help, holding one HelpPerson offer, the
 * languages picked for it and a Processing flag. The offer is shared with
 * congregationData.Settings so changes made here persist there. The constructor restores any saved
 * offer. AgreeOfferHelp checks requirements and creates an empty offer, and the three topic
 * commands record a HelpOfferLevel per topic. OfferHelp then fills the remaining fields, saves
 * them and sends them in the background, while CancelOfferHelp removes the offer remotely before
 * clearing it locally. Status text and colour are derived from the offer's expiry date.
 */
using MicroMvvm;

using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
	internal sealed class HelpOfferViewModel : ObservableObject
	{
		/// <summary>
		/// Source of settings, congregation, languages, UI strings and the sender; the offer is
		/// written back to its Settings as well as held here.
		/// </summary>
		private readonly CongregationDataViewModel congregationData;
		private          HelpPerson         myHelpPerson;
		/// <summary>
		/// Languages chosen for the offer; they are copied into MyHelpPerson.LanguageCodes only
		/// when the offer is submitted.
		/// </summary>
		private          ObservableCollection<LanguageInfo> selectedLanguages = new System.Collections.ObjectModel.ObservableCollection <LanguageInfo> ( );
		/// <summary>
		/// True while a send or remove call runs in the background.
		/// </summary>
		private          bool               processing;

		public HelpOfferViewModel (CongregationDataViewModel data)
		{
			congregationData = data;

			if ( congregationData.Settings.MyHelpPerson != null )
			{
				MyHelpPerson = congregationData.Settings.MyHelpPerson;

				// Saved codes that match no entry in Languages are dropped silently, so a code the
				// program no longer lists disappears from the selection.
				foreach ( var code in MyHelpPerson.LanguageCodes )
				{
					LanguageInfo languageModel = congregationData.Languages.FirstOrDefault ( x => x.Code == code );

					if ( languageModel != null )
					{
						SelectedLanguages.Add ( languageModel );
					}
				}
			}
		}

		/// <summary>
		/// The checkbox state follows whether an offer object exists, which is why the MyHelpPerson
		/// setter also raises this name.
		/// </summary>
		public bool AgreeOfferPersonalHelpChecked => MyHelpPerson != null;

		/// <summary>
		/// Region choice applies only to US congregations; OfferHelp and SubmitHelpOffer use
		/// LastRegionCode under the same country test.
		/// </summary>
		public bool ShowRegions => congregationData.Congregation.CountryCode == "US";

		public HelpPerson MyHelpPerson

		{
			get => myHelpPerson;
			set
			{
				if ( myHelpPerson != value )
				{
					myHelpPerson = value;
					RaisePropertyChanged ( "MyHelpPerson" );
					RaisePropertyChanged ( "AgreeOfferPersonalHelpChecked" );
				}
			}
		}

		public ObservableCollection<LanguageInfo> SelectedLanguages

		{
			get => selectedLanguages;
			set
			{
				if ( selectedLanguages != value )
				{
					selectedLanguages = value;
					RaisePropertyChanged ( "SelectedLanguages" );
				}
			}
		}

		public bool Processing

		{
			get => processing;
			set
			{
				if ( processing != value )
				{
					processing = value;
					RaisePropertyChanged ( "Processing" );
				}
			}
		}

		public string OfferingHelpStatusMessage

		{
			get
			{
				if ( MyHelpPerson == null )
				{
					return string.Empty;
				}

				// Three bands by expiry: an expiry 45 days ahead is more than a month away and
				// reads as currently offering, 10 days ahead reads as expiring soon, and yesterday
				// reads as expired.
				if ( MyHelpPerson.ExpiryDate.Date > DateTime.Now.AddMonths ( 1 ).Date )
				{
					return congregationData.ProgramUI.HelpOfferPersonalHelpStatus1CurrentlyOffering;
				}

				// Compares the expiry's midnight with the current time of day, so an expiry on
				// today's date already falls through to expired.
				if ( MyHelpPerson.ExpiryDate.Date > DateTime.Now )
				{
					return congregationData.ProgramUI.HelpOfferPersonalHelpStatus2ExpireSoon;
				}

				return congregationData.ProgramUI.HelpOfferPersonalHelpStatus3Expired;
			}
		}

		/// <summary>
		/// Uses the same bands as OfferingHelpStatusMessage: dark green, dark orange, red, and
		/// black when there is no offer.
		/// </summary>
		public System.Windows.Media.Brush OfferingHelpStatusColor

		{
			get
			{
				if ( MyHelpPerson == null )
				{
					return System.Windows.Media.Brushes.Black;
				}

				if ( MyHelpPerson.ExpiryDate.Date > DateTime.Now.AddMonths ( 1 ).Date )
				{
					return System.Windows.Media.Brushes.DarkGreen;
				}

				if ( MyHelpPerson.ExpiryDate.Date > DateTime.Now )
				{
					return System.Windows.Media.Brushes.DarkOrange;
				}

				return System.Windows.Media.Brushes.Red;
			}
		}

		/// <summary>
		/// Starts an empty offer tied to this congregation, shared person and e-mail, and stores
		/// the same instance in Settings so both refer to one object.
		/// </summary>
		private void CreateHelpPerson ()
		{
			MyHelpPerson = new HelpPerson
			{
				CongregationID = congregationData.Congregation.ID,
				PersonID       = congregationData.Settings.SharedPersonID,
				MeEmail        = congregationData.Settings.Email
			};

			congregationData.Settings.MyHelpPerson = MyHelpPerson;
		}

		/// <summary>
		/// Each read of this property builds a new command object; the same holds for the other
		/// command properties.
		/// </summary>
		public ICommand NoSelected => new RelayCommand<HelpTopics> (SelectNo);

		/// <summary>
		/// Requires an existing offer; sets the topic to No whether or not it was already in the
		/// dictionary.
		/// </summary>
		private void SelectNo (HelpTopics topic)
		{
			if ( MyHelpPerson.HelpOffered.ContainsKey ( topic ) )
			{
				MyHelpPerson.HelpOffered[topic] = HelpOfferLevel.No;
			}
			else
			{
				MyHelpPerson.HelpOffered.Add ( topic, HelpOfferLevel.No );
			}

			// Called after every change to HelpOffered in each of the three select methods.
			MyHelpPerson.UpdateHelpOffered ( );
		}

		public ICommand ConfidentSelected => new RelayCommand<HelpTopics> (SelectConfident);

		/// <summary>
		/// Confidence needs confirmation: confirming sets SameGender, while dismissing the dialog
		/// records No for the topic, overwriting any earlier level.
		/// </summary>
		private void SelectConfident (HelpTopics topic)
		{
			if ( new MessageDialog4 (congregationData.ProgramUI.HelpOfferPersonalHelpConfidentExplanation, congregationData.ProgramUI.AreYouSure, string.Empty)
			{
				Owner       = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog() == true)
			{
				if ( MyHelpPerson.HelpOffered.ContainsKey ( topic ) )
				{
					MyHelpPerson.HelpOffered[topic] = HelpOfferLevel.SameGender;
				}
				else
				{
					MyHelpPerson.HelpOffered.Add ( topic, HelpOfferLevel.SameGender );
				}
			}
			else
			{
				if ( MyHelpPerson.HelpOffered.ContainsKey ( topic ) )
				{
					MyHelpPerson.HelpOffered[topic] = HelpOfferLevel.No;
				}
				else
				{
					MyHelpPerson.HelpOffered.Add ( topic, HelpOfferLevel.No );
				}
			}

			MyHelpPerson.UpdateHelpOffered ( );
		}

		public ICommand ExpertSelected => new RelayCommand<HelpTopics> (SelectExpert);

		/// <summary>
		/// Works like SelectConfident but with the expert explanation, setting SpecialEducation
		/// when confirmed and No otherwise.
		/// </summary>
		private void SelectExpert (HelpTopics topic)
		{
			if ( new MessageDialog4 (congregationData.ProgramUI.HelpOfferPersonalHelpExpertExplanation, congregationData.ProgramUI.AreYouSure, string.Empty)
			{
				Owner       = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog() == true)
			{
				if ( MyHelpPerson.HelpOffered.ContainsKey ( topic ) )

				{
					MyHelpPerson.HelpOffered[topic] = HelpOfferLevel.SpecialEducation;
				}
				else
				{
					MyHelpPerson.HelpOffered.Add ( topic, HelpOfferLevel.SpecialEducation );
				}
			}
			else
			{
				if ( MyHelpPerson.HelpOffered.ContainsKey ( topic ) )
				{
					MyHelpPerson.HelpOffered[topic] = HelpOfferLevel.No;
				}
				else
				{
					MyHelpPerson.HelpOffered.Add ( topic, HelpOfferLevel.No );
				}
			}

			MyHelpPerson.UpdateHelpOffered ( );
		}

		public ICommand AgreeOfferHelp => new RelayCommand ( AgreeToOfferHelp );

		/// <summary>
		/// Checks run in order and the first failure wins: a valid congregation ID, then a shared
		/// person ID above zero with a non-blank e-mail, then a program status other than expired,
		/// free trial or CO version. Each failure shows its message and clears the offer both here
		/// and in Settings. When all pass, an offer is created only if none exists, so an existing
		/// one is kept.
		/// </summary>
		private void AgreeToOfferHelp ()
		{
			if ( congregationData.Congregation == null || !HelperMethods.IsValidCongregationId ( congregationData.Congregation.ID ) )
			{
				// Dispatcher.Invoke runs the modal dialog on the UI thread.
				Application.Current.Dispatcher.Invoke ( ( ) => new NWS_Desktop.Views.OtherViews.CustomMessageInformationMedium(congregationData.ProgramUI.HelpOfferPersonalHelpRequirementMessage1, string.Empty, string.Empty)
				{
					Owner       = Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog ( ) );

				congregationData.Settings.MyHelpPerson = MyHelpPerson = null;
			}

			else if ( congregationData.Settings.SharedPersonID <= 0 || string.IsNullOrWhiteSpace ( congregationData.Settings.Email ) )
			{
				Application.Current.Dispatcher.Invoke ( ShowRequirementMessage2 );

				congregationData.Settings.MyHelpPerson = MyHelpPerson = null;
			}

			else if ( congregationData.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Expired || congregationData.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.FreeTrial || congregationData.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.COVersion )
			{
				Application.Current.Dispatcher.Invoke ( ShowRequirementMessage3 );

				congregationData.Settings.MyHelpPerson = MyHelpPerson = null;
			}

			else if ( MyHelpPerson == null )
			{
				CreateHelpPerson ( );
			}

			RaisePropertyChanged ( "AgreeOfferPersonalHelp" );
		}

		/// <summary>
		/// Submit stays disabled until there is a valid congregation ID and country, a region for
		/// US, and an offer with city and name plus a phone or e-mail. At least one topic must also
		/// be at SameGender or SpecialEducation, together with the offer's AgreeOfferPersonalHelp
		/// flag. For example, an offer with every topic at No returns false.
		/// </summary>
		public ICommand OfferHelp => new RelayCommand ( SubmitHelpOffer, ( ) =>
		{
			if ( !HelperMethods.IsValidCongregationId ( congregationData.Congregation.ID ) || string.IsNullOrWhiteSpace ( congregationData.Congregation.CountryCode ) )
			{
				return false;
			}

			if ( congregationData.Congregation.CountryCode == "US" && string.IsNullOrWhiteSpace ( congregationData.Settings.LastRegionCode ) )
			{
				return false;
			}

			if ( MyHelpPerson == null || string.IsNullOrWhiteSpace ( MyHelpPerson.City ) || string.IsNullOrWhiteSpace ( MyHelpPerson.Name ) )
			{
				return false;
			}

			if ( string.IsNullOrWhiteSpace ( MyHelpPerson.Phone ) && string.IsNullOrWhiteSpace ( MyHelpPerson.Email ) )
			{
				return false;
			}

			return MyHelpPerson.HelpOffered.Any ( x => x.Value == HelpOfferLevel.SameGender || x.Value == HelpOfferLevel.SpecialEducation ) ? MyHelpPerson.AgreeOfferPersonalHelp : false;
		} );

		/// <summary>
		/// Language selection is checked here rather than in the CanExecute, so an empty selection
		/// only shows requirement message 4 and leaves the offer untouched.
		/// </summary>
		private async void SubmitHelpOffer ()
		{
			if ( SelectedLanguages.Count <= 0 )
			{
				Application.Current.Dispatcher.Invoke ( ShowRequirementMessage4 );
			}

			else if ( new NoticeDialog(congregationData.ProgramUI.AreYouSure, string.Empty, string.Empty)
				{
					Owner       = Application.Current.MainWindow,
					DataContext = this
				}.ShowDialog() == true)

			{
				// Server-facing fields are filled from current settings just before sending, so
				// settings changed since the offer was created are picked up.
				MyHelpPerson.CountryCode = congregationData.Congregation.CountryCode;

				if ( congregationData.Congregation.CountryCode == "US" )
				{
					MyHelpPerson.RegionCode = congregationData.Settings.LastRegionCode;
				}

				MyHelpPerson.PersonID   = congregationData.Settings.SharedPersonID;
				MyHelpPerson.MeEmail    = congregationData.Settings.Email;
				// Each submit renews the offer for one year from now, which places it in the
				// currently-offering band.
				MyHelpPerson.ExpiryDate = DateTime.Now.AddYears ( 1 );

				// Codes are rebuilt from SelectedLanguages, so deselected languages are removed.
				MyHelpPerson.LanguageCodes.Clear();

				foreach ( var language in SelectedLanguages )
				{
					MyHelpPerson.LanguageCodes.Add ( language.Code );
				}

				// Settings are updated before the network call, so the local copy keeps the new
				// values even if sending fails.
				congregationData.Settings.UpdateMyHelpPerson();

				Processing = true;

				// Processing is true only while the background send runs; the await releases the
				// UI thread meanwhile.
				var error = await Task.Run ( SendHelpPersonData );

				Processing = false;

				RaisePropertyChanged ( "AgreeOfferPersonalHelp" );
				RaisePropertyChanged ( "OfferingHelpStatusColor" );
				RaisePropertyChanged ( "OfferingHelpStatusMessage" );

				// A non-blank string from the sender means failure; blank means success.
				if ( !string.IsNullOrWhiteSpace ( error ) )
				{
					Application.Current.Dispatcher.Invoke ( ( ) => new TwoLineMessageWindow (congregationData.ProgramUI.Error, error)
					{
						Owner       = Application.Current.MainWindow,
						DataContext = this
					}.ShowDialog ( ) );
				}
				else
				{
					new MessageDialog2 (congregationData.ProgramUI.SavedSuccessfully)
					{
						Owner       = Application.Current.MainWindow,
						DataContext = this
					}.ShowDialog ( );
				}
			}
		}

		public ICommand CancelOfferHelp => new RelayCommand ( async ( ) =>
		{
			if ( new MessageDialog4 (congregationData.ProgramUI.HelpOfferPersonalHelpCancelExplanation, congregationData.ProgramUI.AreYouSure, string.Empty)
			{
				Owner       = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog() == true)

			{
				Processing = true;

				// The offer is cleared locally only after the removal call succeeds. A non-empty
				// returned string is shown as an error and the offer is kept; with no offer there is
				// nothing to remove.
				var error = await Task.Run ( RemoveHelpPersonData );

				Processing = false;

				if ( MyHelpPerson != null && !string.IsNullOrWhiteSpace ( error ) )
				{
					Application.Current.Dispatcher.Invoke ( ( ) => new TwoLineMessageWindow (congregationData.ProgramUI.Error, error)
					{
						Owner       = Application.Current.MainWindow,
						DataContext = this
					}.ShowDialog ( ) );

					return;
				}

				MyHelpPerson = null;

				congregationData.Settings.MyHelpPerson = null;

				SelectedLanguages.Clear();

				RaisePropertyChanged ( "AgreeOfferPersonalHelp" );
				RaisePropertyChanged ( "OfferingHelpStatusColor" );
				RaisePropertyChanged ( "OfferingHelpStatusMessage" );
			}
		}, CanCancelOfferHelp );

		/// <summary>
		/// Cancelling needs only a country code, not an existing offer.
		/// </summary>
		private bool CanCancelOfferHelp ()
		{
			return !string.IsNullOrWhiteSpace ( congregationData.Congregation.CountryCode );
		}

		private void ShowRequirementMessage2 ()
		{
			new NWS_Desktop.Views.OtherViews.CustomMessageInformationMedium(congregationData.ProgramUI.HelpOfferPersonalHelpRequirementMessage2, string.Empty, string.Empty)
			{
				Owner       = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog ( );
		}

		private void ShowRequirementMessage3 ()
		{
			new NWS_Desktop.Views.OtherViews.CustomMessageInformationMedium(congregationData.ProgramUI.HelpOfferPersonalHelpRequirementMessage3, string.Empty, string.Empty)
			{
				Owner       = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog ( );
		}

		private void ShowRequirementMessage4 ()
		{
			new NWS_Desktop.Views.OtherViews.CustomMessageInformationMedium(congregationData.ProgramUI.HelpOfferPersonalHelpRequirementMessage4, string.Empty, string.Empty)
			{
				Owner       = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog ( );
		}

		/// <summary>
		/// Both calls pass MyHelpPerson as it is when the background task starts.
		/// </summary>
		private Task<string> SendHelpPersonData () => congregationData.DiagnosticsSender.SendMyHelpPersonData ( MyHelpPerson );

		private Task<string> RemoveHelpPersonData () => congregationData.DiagnosticsSender.RemoveMyHelpPersonData ( MyHelpPerson );
	}
}
