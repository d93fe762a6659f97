/*
 * View model for the policy agreement step: it tracks whether the user agreed and lets the program
 * language be changed through the shared settings.
 */
using MicroMvvm;

using NWS_Desktop.Helpers;

using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
	public sealed class PolicyAgreementViewModel : ObservableObject
	{
		private readonly CongregationDataViewModel congregationData;
		private          bool   agreePolicies;

		public bool AgreePolicies

		{
			get => agreePolicies;
			set
			{
				if ( agreePolicies == value )
				{
					return;
				}

				agreePolicies = value;

				RaisePropertyChanged ( "AgreePolicies" );

				// Makes WPF re-query CanExecute so commands depending on the agreement update at
				// once.
				CommandManager.InvalidateRequerySuggested ( );
			}
		}

		public string ProgramLanguageCode
		{
			get => congregationData.Settings.ProgramLanguageCode;
			// Unknown or unchanged codes are ignored. A known new code is saved to Settings. When
			// the congregation already has a valid ID, the change stops there; otherwise the
			// language, its culture, the UI strings and the version information are reloaded at
			// once.
			set
			{
				string code = value;

				LanguageInfo language = congregationData.Languages.FirstOrDefault ( x => x.Code == code );

				if ( language == null || congregationData.Settings.ProgramLanguageCode == code )
				{
					return;
				}

				congregationData.Settings.ProgramLanguageCode = code;

				RaisePropertyChanged ( "ProgramLanguageCode" );

				if ( HelperMethods.IsValidCongregationId ( congregationData.Congregation?.ID ) )
				{
					return;
				}

				congregationData.ProgramLanguage            = language;
				congregationData.ProgramLanguageCultureInfo = new CultureInfo ( language.CultureInfoCode );

				congregationData.LoadProgramUI();
				congregationData.LoadVersionInformation();
			}
		}

		public PolicyAgreementViewModel ( CongregationDataViewModel data )
		{
			congregationData = data;
		}
	}
}
