/*
 * Builds the plain-text blocks used in weekend public talk emails and exposes the commands and
 * dialogs for sender settings, sign-in and recipient selection. Every text builder reads the
 * shared appContext lists and settings, appends lines ending in Environment.NewLine, and trims
 * trailing CR/LF so callers never get a trailing line break. Recipients live in the Emails
 * collection. PersonsToEmail holds the people picked in the To dialog, and OpenToDialog turns that
 * selection back into To entries. Methods that reset these collections run on the WPF dispatcher
 * thread, because the collections are bound to the UI.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    internal sealed partial class EmailViewModel : ObservableObject
    {
		/// <summary>
		/// Returns at most one person: the speaker of the public talk held six days after the given
		/// date's midnight. For example, a date of Monday the 3rd looks for a talk dated Sunday the
		/// 9th. For a local talk, the list holds one entry taken from PersonsListHere by UserID,
		/// and that entry is null when no person has that ID.
		/// </summary>
		private List<Person> GetWeekendSpeakers(DateTime date)
		{
			var endDate = date.Date.AddDays(6).Date;
			var talk = appContext.AssignmentsList.FirstOrDefault(x => x.Type == AssignmentTypes.PublicTalk
				&& x.Date.Date == endDate);
			if (talk != null)
			{
				if (talk.PublicSpeakerCongregationID == appContext.Congregation.ID)
				{
					return new List<Person>()
					{
						appContext.PersonsListHere.FirstOrDefault(p => p.ID == talk.UserID)
					};
				}
				else
				{
					var congregation = appContext.PublicSpeakerCongregationsList.FirstOrDefault(c => c.ID == talk.PublicSpeakerCongregationID);
					if (congregation != null)
					{
						// For a visiting talk, this builds a new Person from the congregation's
						// PTC name and email fields, so the speaker's contact is that person. The
						// Person is not added to any list.
						return new List<Person> { new Person()
						{
							FirstName = congregation.PTCFirstName,
							LastName = congregation.PTCLastName,
							Email = congregation.PTCEmail
						}  };
					}
				}
			}
			// An empty list means there is no talk on that day, or its speaker congregation is not
			// in PublicSpeakerCongregationsList.
			return new List<Person>();
		}
		private string BuildAssignmentText(Assignment assignment)
		{
			var text = string.Empty;
			// Local public talks use a congregation built from this congregation's own
			// settings. Other types look one up by ID, and if none is found the text falls to the
			// else branch.
			var congregation = assignment.Type == AssignmentTypes.LocalPublicTalk ?
				HelperMethods.CreatePublicSpeakerCongregation(appContext) : appContext.PublicSpeakerCongregationsList.FirstOrDefault(c => c.ID == assignment.PublicSpeakerCongregationID);
			if (congregation != null)
			{
				// A LanguageGroupID of zero or less means no language group, so the name stays
				// empty and its line is skipped.
				var languageGroup = assignment.LanguageGroupID > 0 ? appContext.OtherGroupsList.FirstOrDefault(g => g.ID == assignment.LanguageGroupID) : null;
				var languageGroupName = languageGroup?.Name ?? string.Empty;
				var meetingDate = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, appContext, languageGroup, congregation, 0, true);
				if (!string.IsNullOrWhiteSpace(languageGroupName))
				{
					text += languageGroupName + Environment.NewLine;
				}
				// The first line is the date alone and the second is the date followed by the
				// time. Both use the congregation's language culture for day and month names, and
				// the time uses the TimeFormat setting.
				text += meetingDate.ToString("dddd, dd MMMM yyyy", appContext.CongregationLanguageCultureInfo) + Environment.NewLine;
				text += meetingDate.ToString("dddd, dd MMMM yyyy", appContext.CongregationLanguageCultureInfo) + " " + meetingDate.ToString(appContext.Settings.TimeFormat) + Environment.NewLine;
				// Only away talks show the host congregation's name, hall address and congregation
				// notes.
				if (assignment.Type == AssignmentTypes.AwayPublicTalk)
				{
					text += congregation.Name + Environment.NewLine;
				}
				text += appContext.GetOutlineDisplayText(DateTime.MinValue, assignment, true, true) + Environment.NewLine;
				if (assignment.Type == AssignmentTypes.AwayPublicTalk)
				{
					text += GetSpeakerAddress(congregation) + Environment.NewLine;
					if (!string.IsNullOrWhiteSpace(congregation.Notes))
					{
						text += congregation.Notes + Environment.NewLine;
					}
				}
				// A local talk takes its notes from the weekend schedule with the same date. Every
				// other type uses the assignment's own Notes.
				if (assignment.Type == AssignmentTypes.LocalPublicTalk)
				{
					var schedule = appContext.WeekendMeetingSchedules.FirstOrDefault(s => s.Date.Date == assignment.Date.Date);
					if (!string.IsNullOrWhiteSpace(schedule?.PublicNotes))
					{
						text += schedule.PublicNotes + Environment.NewLine;
					}
				}
				else if (!string.IsNullOrWhiteSpace(assignment.Notes))
				{
					text += assignment.Notes + Environment.NewLine;
				}
			}
			else
			{
				// This branch runs when no congregation was found. It shows the assignment type
				// name, the free-text OtherCongregationName and the outline instead.
				text += appContext.GetGroupAssignmentTypeName(assignment.Type, null, 0) + Environment.NewLine;
				text += assignment.OtherCongregationName + Environment.NewLine;
				text += appContext.GetOutlineDisplayText(DateTime.MinValue, assignment, true, true) + Environment.NewLine;
				if (!string.IsNullOrWhiteSpace(assignment.Notes))
				{
					text += assignment.Notes + Environment.NewLine;
				}
			}
			return text.TrimEnd(new char[] { '\r', '\n' });
		}
		/// <summary>
		/// If a congregation is given, its KingdomHallAddress is returned unchanged. If null, it
		/// falls back to this congregation's hall address, or an empty string when that is blank.
		/// BuildAssignmentText only calls this with a non-null congregation.
		/// </summary>
		private string GetSpeakerAddress(PublicSpeakerCongregation congregation)
		{
			if (congregation != null)
			{
				return congregation.KingdomHallAddress;
			}
			else
			{
				var address = string.Empty;
				if (!string.IsNullOrWhiteSpace(appContext.Congregation.KingdomHallAddress))
				{
					address += appContext.Congregation.KingdomHallAddress + Environment.NewLine;
				}
				return address.TrimEnd(new char[] { '\r', '\n' });
			}
		}
		/// <summary>
		/// Each online meeting field is added only if it is not blank. The ID, password and link
		/// are prefixed with localized labels, so the result is empty when none are set.
		/// </summary>
		private string BuildOnlineMeetingInfo()
		{
			var info = string.Empty;
			if (!string.IsNullOrWhiteSpace(appContext.Congregation.OnlineMeetingsSoftware))
			{
				info += appContext.Congregation.OnlineMeetingsSoftware + Environment.NewLine;
			}
			if (!string.IsNullOrWhiteSpace(appContext.Congregation.OnlineMeetingID))
			{
				info += appContext.CongregationLanguageUI.MeetingID + " " + appContext.Congregation.OnlineMeetingID + Environment.NewLine;
			}
			if (!string.IsNullOrWhiteSpace(appContext.Congregation.OnlineMeetingPassword))
			{
				info += appContext.CongregationLanguageUI.Password + " " + appContext.Congregation.OnlineMeetingPassword + Environment.NewLine;
			}
			if (!string.IsNullOrWhiteSpace(appContext.Congregation.OnlineMeetingLink))
			{
				info += appContext.CongregationLanguageUI.LinkURL + " " + appContext.Congregation.OnlineMeetingLink + Environment.NewLine;
			}
			return info.TrimEnd(new char[] { '\r', '\n' });
		}
		/// <summary>
		/// Steps one Saturday at a time from HelperMethods.GetNextWeekday until 18 months from now,
		/// which is roughly 78 Saturdays. A weekend counts as open when no PublicTalk assignment
		/// exists for it and FindWeekendCongregationEvent returns null.
		/// </summary>
		private string BuildOpenWeekendsList()
		{
			var list = string.Empty;
			for (var saturday = HelperMethods.GetNextWeekday(DateTime.Now, DayOfWeek.Saturday); saturday < DateTime.Now.AddMonths(18); saturday = saturday.AddDays(7))
			{
				// Compares x.Date with saturday.Date as whole DateTime values. An assignment only
				// matches when its time part is midnight.
				if (!appContext.AssignmentsList.Any(x => x.Type == AssignmentTypes.PublicTalk && x.Date == saturday.Date)
					&& HelperMethods.FindWeekendCongregationEvent(appContext, saturday.Date, -2, null) == null)
				{
					// The listed value is the congregation's weekend meeting date from the helper,
					// formatted with the DateFormat setting, and not the raw Saturday.
					list += HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(saturday.Date, appContext, null, null, 0, true).ToString(appContext.Settings.DateFormat) + Environment.NewLine;
				}
			}
			return list.TrimEnd(new char[] { '\r', '\n' });
		}
		/// <summary>
		/// Writes two lines for each person marked UseForPublicTalksAway. The first is the name
		/// with the outlines they can give, tagged AWAY, and the second is their availability text.
		/// Trailing commas are cut from PublicTalksCanGive, so "12,45," becomes "12,45".
		/// </summary>
		private string BuildPublicTalkOutlinesText()
		{
			var text = string.Empty;
			foreach (var person in appContext.PersonsListHere.Where(p => p.UseForPublicTalksAway))
			{
				var name = string.Empty;
				if (!string.IsNullOrWhiteSpace(person.DisplayName))
				{
					name = person.DisplayName;
				}
				var outlines = string.Empty;
				if (!string.IsNullOrWhiteSpace(person.PublicTalksCanGive))
				{
					outlines = person.PublicTalksCanGive.TrimEnd(new char[] { ',' });
				}
				text += name + " :(" + appContext.CongregationLanguageUI.Outlines + " " + outlines + ") - (AWAY)" + Environment.NewLine;
				text += appContext.BuildAvailabilityText(person) + Environment.NewLine;
			}
			return text.TrimEnd(new char[] { '\r', '\n' });
		}
		/// <summary>
		/// congregationId is matched as a string against PublicSpeakerCongregationID. Each entry is
		/// a date line, a speaker line and an outline line followed by a blank line. The final trim
		/// removes the last blank line.
		/// </summary>
		private string BuildSpeakerReminderText(string congregationId)
		{
			var targetId = congregationId;
			var text = string.Empty;
			// Includes only assignments from today onward, of local public talk type, for the given
			// congregation, that have a speaker ID or a visiting speaker name, and whose weekend
			// schedule has public notes.
			foreach (var assignment in appContext.AssignmentsList.Where(y => y.Date.Date >= DateTime.Now.Date && y.Type == AssignmentTypes.LocalPublicTalk && y.PublicSpeakerCongregationID == targetId
				&& (y.UserID > 0 || !string.IsNullOrWhiteSpace(y.VisitingSpeakerName))
				&& appContext.WeekendMeetingSchedules.Any(z => z.Date.Date == y.Date.Date && !string.IsNullOrWhiteSpace(z.PublicNotes))))
			{
				// The date is converted to the congregation's weekend meeting date before
				// formatting, the same as in BuildOpenWeekendsList.
				text += HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, appContext, null, null, 0, true).ToString(appContext.Settings.DateFormat) + Environment.NewLine;
				text += appContext.GetSpeakerDisplayName(assignment.UserID, assignment.PublicSpeakerCongregationID, NameFormat.FullName, assignment) + Environment.NewLine;
				text += appContext.GetOutlineDisplayText(DateTime.MinValue, assignment, true, true) + Environment.NewLine + Environment.NewLine;
			}
			return text.TrimEnd(new char[] { '\r', '\n' });
		}
		/// <summary>
		/// Builds a host block from the Hospitality assignment and a speaker block from the
		/// PublicTalk assignment on the Saturday GetNextWeekday returns, separated by two line
		/// breaks. If no host is found, the text starts with those two line breaks, because only
		/// trailing ones are trimmed.
		/// </summary>
		private string BuildWeekendContactText(DateTime date)
		{
			var saturday = HelperMethods.GetNextWeekday(date, DayOfWeek.Saturday);
			var text = string.Empty;
			var assignment = appContext.AssignmentsList.FirstOrDefault(g => g.Date.Date == saturday && g.Type == AssignmentTypes.Hospitality);
			if (assignment != null)
			{
				// AssignTo decides what UserID refers to: a person ID for Person, or a field
				// service group ID for FieldServiceGroup. Any other AssignTo value adds no host
				// block.
				if (assignment.AssignTo == AssignToTypes.Person)
				{
					var host = appContext.PersonsListHere.FirstOrDefault(p => p.ID == assignment.UserID);
					if (host != null)
					{
						text += appContext.CongregationLanguageUI.Host + Environment.NewLine + host.DisplayName + Environment.NewLine + host.PhoneMobile + Environment.NewLine + host.Address;
					}
				}
				else if (assignment.AssignTo == AssignToTypes.FieldServiceGroup)
				{
					var group = appContext.FieldServiceGroupsList.FirstOrDefault(f => f.ID == assignment.UserID);
					if (group != null)
					{
						// For a field service group assignment, the host shown is the group's
						// overseer.
						var host = appContext.PersonsListHere.FirstOrDefault(new FieldServiceGroupOverseerFilter { Group = group }.IsGroupOverseer);
						if (host != null)
						{
							text += appContext.CongregationLanguageUI.Host + Environment.NewLine + host.DisplayName + Environment.NewLine + host.PhoneMobile + Environment.NewLine + host.Address;
						}
					}
				}
			}
			text += Environment.NewLine + Environment.NewLine;
			assignment = appContext.AssignmentsList.FirstOrDefault(x => x.Date.Date == saturday && x.Type == AssignmentTypes.PublicTalk);
			if (assignment != null)
			{
				// A local speaker is looked up by UserID in PersonsList, not PersonsListHere. A
				// visiting speaker is looked up by UserID in PublicSpeakersList. If neither lookup
				// finds anyone, the speaker block is left out.
				if (assignment.PublicSpeakerCongregationID == appContext.Congregation.ID)
				{
					var localSpeaker = appContext.PersonsList.FirstOrDefault(p => p.ID == assignment.UserID);
					if (localSpeaker != null)
					{
						text += appContext.CongregationLanguageUI.PublicSpeaker + Environment.NewLine + localSpeaker.DisplayName + Environment.NewLine + localSpeaker.PhoneMobile;
					}
				}
				else
				{
					var visitingSpeaker = appContext.PublicSpeakersList.FirstOrDefault(p => p.ID == assignment.UserID);
					if (visitingSpeaker != null)
					{
						text += appContext.CongregationLanguageUI.PublicSpeaker + Environment.NewLine + visitingSpeaker.DisplayName + Environment.NewLine + visitingSpeaker.PhoneMobile;
					}
				}
			}
			return text.TrimEnd(new char[] { '\r', '\n' });
		}
		/// <summary>
		/// Returns an empty string when either the person or their field service group is not
		/// found.
		/// </summary>
		private string GetFieldServiceGroupName(int personId)
		{
			var person = appContext.PersonsList.FirstOrDefault(p => p.ID == personId);
			if (person != null)
			{
				var group = appContext.FieldServiceGroupsList.FirstOrDefault(g => g.ID == person.FieldServiceGroupID);
				if (group != null)
				{
					return group.Name;
				}
			}
			return string.Empty;
		}
		/// <summary>
		/// Maps a person from PersonsList to the first PersonsListHere entry with the same first
		/// and last name. It returns null when the ID is unknown or no name matches, and two people
		/// sharing a name resolve to the first one.
		/// </summary>
		private Person FindLocalPerson(int personId)
		{
			var person = appContext.PersonsList.FirstOrDefault(p => p.ID == personId);
			if (person != null)
			{
				return appContext.PersonsListHere.FirstOrDefault(p => p.FirstName == person.FirstName
				&& p.LastName == person.LastName);
			}
			return null;
		}
		/// <summary>
		/// Dispatcher.Invoke runs synchronously on the UI thread. All three collections are cleared
		/// first, then the filter and person selection are rebuilt. A ToList snapshot of
		/// PersonsToEmail is then passed on as To recipients.
		/// </summary>
		public void RefreshEmails()
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				Emails.Clear();
				PersonsToEmail.Clear();
				EmailAttachments.Clear();
				UpdateFilteredPersons();
				AddAllPersons();
				AddRecipientEmails(PersonsToEmail.ToList(), EmailSendMode.To);
			});
		}
		public void ClearEmailLists()
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				Emails.Clear();
				PersonsToEmail.Clear();
				EmailAttachments.Clear();
			});
		}
		/// <summary>
		/// Loads the stored details of the log entry selected in SelectedEmailLogDisplay from the
		/// data service.
		/// </summary>
		private void UpdateSelectedEmailDetails()
		{
			SelectedEmailLogDetails = appContext.DataService.ReadEmailLog(SelectedEmailLogDisplay);
		}
		/// <summary>
		/// Each read of a command property returns a new RelayCommand.
		/// </summary>
		public ICommand OpenFrom
		{
			get
			{
				return new RelayCommand(ShowSenderSettings);
			}
		}
		/// <summary>
		/// The sender the settings dialog edits (SenderSettingsDialog); kept in the settings that
		/// sending reads.
		/// </summary>
		public string SenderName { get => appContext.Settings.SenderName; set { appContext.Settings.SenderName = value; RaisePropertyChanged(nameof(SenderName)); RaisePropertyChanged(nameof(FromText)); } }
		/// <summary>
		/// Like SenderName, this writes straight to the settings and also notifies FromText, so the
		/// combined display updates.
		/// </summary>
		public string SenderEmail { get => appContext.Settings.SenderEmail; set { appContext.Settings.SenderEmail = value; RaisePropertyChanged(nameof(SenderEmail)); RaisePropertyChanged(nameof(FromText)); } }
		/// <summary>
		/// Property changes are raised before the modal dialog opens, so its bound fields show the
		/// current settings. After it closes, a blank sender name or email turns off the Gmail
		/// signed-in flag, and EmailFromDisplay is refreshed.
		/// </summary>
		private void ShowSenderSettings()
		{
			RaisePropertyChanged("SenderName");
			RaisePropertyChanged("SenderEmail");
			RaisePropertyChanged("SendFromGmailSignedIn");
			new SenderSettingsDialog()
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog();
			if (string.IsNullOrWhiteSpace(appContext.Settings.SenderName) || string.IsNullOrWhiteSpace(appContext.Settings.SenderEmail))
			{
				appContext.Settings.SendFromGmailSignedIn = false;
			}
			RaisePropertyChanged("EmailFromDisplay");
		}
		public ICommand ClearGmail
		{
			get
			{
				return new RelayCommand(ClearGmailAccount);
			}
		}
		/// <summary>
		/// Runs only after the user confirms; a null dialog result counts as no. It blanks the
		/// sender, clears both sign-in flags, then deletes every file in NW_SCHEDULER_FOLDER.
		/// </summary>
		private void ClearGmailAccount()
		{
			var confirmed = new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty)
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog();	
			if (confirmed.GetValueOrDefault())
			{
				appContext.Settings.SenderName = appContext.Settings.SenderEmail = string.Empty;
				appContext.Settings.SendFromGmailSignedIn = false;
				appContext.Settings.SendFromMicrosoftSignedIn = false;
				RaisePropertyChanged("SenderEmail");
				RaisePropertyChanged("SendFromGmailSignedIn");
				try
				{
					// IO and access errors are reported, and deletion stops at the first file that
					// fails. Other exception types are not caught here.
					var files = Directory.GetFiles(ProgramConstants.NW_SCHEDULER_FOLDER, "*");
					foreach (var file in files)
					{
						File.Delete(file);
					}
				}
				catch (Exception ex) when (ex is IOException
					|| ex is UnauthorizedAccessException)
				{
					HelperMethods.ReportException(ex, appContext.ProgramUI);
				}
			}
		}
		/// <summary>
		/// Google sign-in is enabled only when a sender name and email are set and Gmail is not
		/// already signed in.
		/// </summary>
		public ICommand AuthenticateGoogle
		{
			get
			{
				return new RelayCommand(
					AuthenticateGoogleAsync,
					() => !string.IsNullOrEmpty(appContext.Settings.SenderName) && !string.IsNullOrEmpty(appContext.Settings.SenderEmail) && !appContext.Settings.SendFromGmailSignedIn);
			}
		}
		public ICommand AuthenticateMicrosoft
		{
			get
			{
				return new RelayCommand(
					AuthenticateMicrosoftAsync,
					CanAuthenticateMicrosoft);
			}
		}
		/// <summary>
		/// Always returns true, so the Microsoft sign-in command is always enabled.
		/// </summary>
		private bool CanAuthenticateMicrosoft()
		{
			return true;
		}
		/// <summary>
		/// Test sending is disabled while a send is in progress, and until the sender and SMTP
		/// server, username and password are all set and the port is non-zero.
		/// </summary>
		public ICommand SendTestEmail
		{
			get
			{
				return new RelayCommand(SendTestEmailAsync,
					() => SendingStatus != EmailResultTypes.Sending && !string.IsNullOrEmpty(appContext.Settings.SenderName) && !string.IsNullOrEmpty(appContext.Settings.SenderEmail)
					&& !string.IsNullOrEmpty(appContext.Settings.SMTPServer) && !string.IsNullOrEmpty(appContext.Settings.SMTPUsername) && !string.IsNullOrEmpty(appContext.Settings.SMTPPassword)
					&& appContext.Settings.SMTPPort != 0);
			}
		}
		public ICommand EmailToFiltersChanged
		{
			get
			{
				return new RelayCommand(OnEmailToFiltersChanged);
			}
		}
		private void OnEmailToFiltersChanged()
		{
			UpdateFilteredPersons();
		}
		public ICommand OpenTo
		{
			get
			{
				return new RelayCommand(OpenToDialog);
			}
		}
		/// <summary>
		/// Builds PersonsToEmail from the current To entries (those neither Cc nor Bcc), skipping
		/// duplicates, and shows the selection dialog. Afterwards it removes all To entries and
		/// re-adds them from the edited selection. Cc and Bcc entries are left unchanged.
		/// </summary>
		private void OpenToDialog()
		{
			EmailToViewHeading = appContext.ProgramUI.SendTo;
			EmailToViewSubheading = appContext.ProgramUI.PersonsToEmail;
			PersonsToEmail.Clear();
			foreach (var email in Emails.Where(x => !x.SendCc && !x.SendBcc).ToList())
			{
				// Special filter 13 matches filtered entries by the congregation of the email.
				// All other filters match persons by PersonID.
				if (SelectedSpecialEmailFilter == 13)
				{
					// Under special filter 13, only the first filtered entry for each congregation
					// can be selected.
					var filteredPerson = EmailToPersonsFilteredList.FirstOrDefault(p => p.CongregationID == email.CongregationID);
					if (filteredPerson != null
					&& !PersonsToEmail.Contains(filteredPerson))
					{
						PersonsToEmail.Add(filteredPerson);
					}
				}
				else
				{
					var person = appContext.PersonsList.FirstOrDefault(p => p.ID == email.PersonID);
					if (person != null
						&& !PersonsToEmail.Contains(person))
					{
						PersonsToEmail.Add(person);
					}
				}
			}
			UpdateFilteredPersons();
			new InfoDialog2()
			{
				Owner = Application.Current.MainWindow,
				DataContext = this
			}.ShowDialog();
			// The ToList snapshot lets entries be removed from Emails while looping over them.
			foreach (var email in Emails.Where(x => !x.SendCc && !x.SendBcc).ToList())
			{
				Emails.Remove(email);
			}
			AddRecipientEmails(PersonsToEmail.ToList(), EmailSendMode.To);
		}
		/// <summary>
		/// Opens the Cc recipient selection through SelectCc.
		/// </summary>
		public ICommand OpenCc
		{
			get
			{
				return new RelayCommand(SelectCc);
			}
		}
	}
}
