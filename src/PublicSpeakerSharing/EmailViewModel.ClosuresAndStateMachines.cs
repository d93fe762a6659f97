/*
 * Holds the asynchronous sign-in and send logic for EmailViewModel, plus small objects that each
 * capture a value and expose predicates or callbacks. The Microsoft path first tries to get a
 * token silently. If that yields null, it asks interactively, then sends a message under a
 * timeout. The outcome is stored in Settings.SendFromMicrosoftSignedIn, and failures are written
 * to the email log. Failures other than timeouts also open a dialog. The Google path marks
 * SendingStatus as Sending and awaits SignInWithGoogleAsync. The capture classes compare IDs,
 * dates and language groups, and CachedFilters holds predicates and selectors that capture
 * nothing.
 */
using Google.Apis.Auth.OAuth2;
using MicroMvvm;
using Microsoft.Identity.Client;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace PublicSpeakerSharing
{
	internal sealed partial class EmailViewModel : ObservableObject
	{
		/// <summary>
		/// Signs in to the Microsoft account (silently when a token is cached) and sends a test
		/// message to the sender's own address.
		/// </summary>
		private void AuthenticateMicrosoftAsync()
		{
			// State -1 marks a fresh run. Start executes MoveNext on the calling thread until the
			// first await that is not already complete, so the silent token lookup begins before
			// this method returns. Because the method returns void, callers cannot await it or
			// catch its exceptions.
			AuthenticateMicrosoftStateMachine stateMachine = new AuthenticateMicrosoftStateMachine { Builder = AsyncVoidMethodBuilder.Create(), Owner = this, State = -1 };
			stateMachine.Builder.Start(ref stateMachine);
		}

		private void SendTestEmailAsync()
		{
			SendTestEmailStateMachine stateMachine = new SendTestEmailStateMachine { Builder = AsyncVoidMethodBuilder.Create(), Owner = this, State = -1 };
			stateMachine.Builder.Start(ref stateMachine);
		}

		private partial struct AuthenticateMicrosoftStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// -1 means running or not started. 0 means waiting on the silent token call, 1 on the
			/// interactive token call, and 2 on the send. -2 means finished.
			/// </summary>
			public int State;

			public AsyncVoidMethodBuilder Builder;

			public EmailViewModel Owner;

			/// <summary>
			/// One field serves both token steps, because only one of them can be pending at a
			/// time.
			/// </summary>
			private TaskAwaiter<AuthenticationResult> authAwaiter;

			/// <summary>
			/// Kept in a field rather than a local so the timeout source survives suspension at
			/// state 2 and can be disposed when the send finishes.
			/// </summary>
			private CancellationTokenSource timeoutSource;

			private TaskAwaiter<EmailResult> sendAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				// The saved state picks the resume point. A value of -1 runs from the top, and 0,
				// 1 or 2 jump to the matching stored awaiter.
				int num = State;
				EmailViewModel viewModel = Owner;
				try
				{
					try
					{
						AuthenticationResult authenticationResult = null;
						// When resuming at 2, the token steps are skipped. The send call has
						// already received the token, so the null authenticationResult here is
						// never read.
						if (num != 2)
						{
							TaskAwaiter<AuthenticationResult> awaiter;
							// Resuming at 1 skips the silent step and leaves authenticationResult
							// null. That routes control into the interactive branch, where num ==
							// 1 picks up the stored awaiter.
							if (num != 1)
							{
								if (num != 0)
								{
									awaiter = AuthService.AcquireTokenSilentAsync(viewModel.appContext.Settings.SenderEmail, default(CancellationToken)).GetAwaiter();
									if (!awaiter.IsCompleted)
									{
										// The state and awaiter are saved before registering the
										// continuation, so the next MoveNext knows where to
										// resume.
										num = (State = 0);
										authAwaiter = awaiter;
										Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
										return;
									}
								}
								else
								{
									awaiter = authAwaiter;
									// Clearing the field on resume drops the reference to the
									// finished task.
									authAwaiter = default(TaskAwaiter<AuthenticationResult>);
									num = (State = -1);
								}
								authenticationResult = awaiter.GetResult();
							}
							// A null silent result triggers the interactive prompt. An exception
							// from either token call skips the send and lands in the general catch
							// below, which logs it and offers a retry.
							if (authenticationResult == null)
							{
								if (num != 1)
								{
									awaiter = AuthService.AcquireTokenInteractiveAsync(viewModel.appContext.Settings.SenderEmail, default(CancellationToken)).GetAwaiter();
									if (!awaiter.IsCompleted)
									{
										num = (State = 1);
										authAwaiter = awaiter;
										Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
										return;
									}
								}
								else
								{
									awaiter = authAwaiter;
									authAwaiter = default(TaskAwaiter<AuthenticationResult>);
									num = (State = -1);
								}
								authenticationResult = awaiter.GetResult();
							}
							// The timeout starts only after a token is in hand, so sign-in time,
							// including the interactive prompt, does not count against shortDelay.
							timeoutSource = new CancellationTokenSource(EmailViewModel.shortDelay);
						}
						try
						{
							TaskAwaiter<EmailResult> awaiter3;
							if (num != 2)
							{
								// The timeout token goes only to the send. The token calls above
								// pass default(CancellationToken) and never time out.
								awaiter3 = EmailSender.SendEmail(authenticationResult, viewModel.appContext.Settings.SenderEmail, viewModel.appContext.Settings.SenderName, timeoutSource.Token).GetAwaiter();
								if (!awaiter3.IsCompleted)
								{
									num = (State = 2);
									sendAwaiter = awaiter3;
									Builder.AwaitUnsafeOnCompleted(ref awaiter3, ref this);
									return;
								}
							}
							else
							{
								awaiter3 = sendAwaiter;
								sendAwaiter = default(TaskAwaiter<EmailResult>);
								num = (State = -1);
							}
							EmailResult emailResult = awaiter3.GetResult();
							// Only a non-null result whose ResultType is Sent counts as success. A
							// null result or any other type clears SendFromMicrosoftSignedIn.
							bool flag = emailResult != null && emailResult.ResultType == EmailResultTypes.Sent;
							viewModel.appContext.Settings.SendFromMicrosoftSignedIn = flag;
							viewModel.RaisePropertyChanged(StringResolver.GetString(-280700842));
							if (!flag)
							{
								CongregationDataViewModel appContext = viewModel.appContext;
								DateTime dateTime = DateTime.Now;
								// The log line has five parts: a timestamp formatted as
								// ShortDateFormat, a resolved separator and TimeFormat; a resolved
								// string; the Error label; another resolved separator; and the
								// result's ErrorMessage. A null part is concatenated as empty.
								appContext.AppendEmailLog(string.Concat(new string[5]
								{
									dateTime.ToString(viewModel.appContext.Settings.ShortDateFormat + StringResolver.GetString(-280913476) + viewModel.appContext.Settings.TimeFormat),
									StringResolver.GetString(-280700817),
									viewModel.appContext.ProgramUI.Error,
									StringResolver.GetString(-280916254),
									(emailResult != null) ? emailResult.ErrorMessage : null
								}), EmailResultTypes.Error, null, null, false, false);
								// Invoke marshals to the UI thread and blocks until ShowError
								// returns, because this continuation may be running on another
								// thread.
								Application.Current.Dispatcher.Invoke(new Action(viewModel.ShowError));
							}
						}
						finally
						{
							// num is 2 only while suspended at the send. The source is left
							// undisposed then so the timeout stays live, and it is disposed once
							// the send has completed or thrown.
							if (num < 0 && timeoutSource != null)
							{
								((IDisposable)timeoutSource).Dispose();
							}
						}
						timeoutSource = null;
					}
					catch (OperationCanceledException)
					{
						// Reached when the send's timeout token cancels after shortDelay, or when
						// any awaited call throws a cancellation. It logs the EmailTimedOut text
						// and shows no dialog. The AppendEmailLog call differs from the others
						// only in its last argument.
						CongregationDataViewModel appContext = viewModel.appContext;
						DateTime dateTime = DateTime.Now;
						appContext.AppendEmailLog(string.Concat(new string[5]
						{
							dateTime.ToString(viewModel.appContext.Settings.ShortDateFormat + StringResolver.GetString(-280913476) + viewModel.appContext.Settings.TimeFormat),
							StringResolver.GetString(-280700817),
							viewModel.appContext.ProgramUI.Error,
							StringResolver.GetString(-280916254),
							viewModel.appContext.ProgramUI.EmailTimedOut
						}), EmailResultTypes.Error, null, null, false, true);
					}
					catch (Exception ex)
					{
						// Copied to locals so the dialog delegate below can capture them.
						EmailViewModel dialogViewModel = viewModel;
						Exception error = ex;
						CongregationDataViewModel appContext = viewModel.appContext;
						DateTime dateTime = DateTime.Now;
						appContext.AppendEmailLog(string.Concat(new string[5]
						{
							dateTime.ToString(viewModel.appContext.Settings.ShortDateFormat + StringResolver.GetString(-280913476) + viewModel.appContext.Settings.TimeFormat),
							StringResolver.GetString(-280700817),
							viewModel.appContext.ProgramUI.Error,
							StringResolver.GetString(-280916254),
							error?.ToString()
						}), EmailResultTypes.Error, null, error, false, false);
						// Shows a modal retry window owned by the main window, with this view
						// model as its DataContext. Invoke blocks this continuation until the
						// dialog closes.
						Application.Current.Dispatcher.Invoke(delegate
						{
							new RetryMessageWindow(dialogViewModel.appContext.ProgramUI.PleaseTryAgain + Environment.NewLine + Environment.NewLine + error.ToString())
							{
								Owner = Application.Current.MainWindow,
								DataContext = dialogViewModel
							}.ShowDialog();
						});
					}
				}
				catch (Exception exception)
				{
					// Reached only when the handling code itself throws, for example while
					// logging. The async void builder has no task to carry the exception.
					State = -2;
					Builder.SetException(exception);
					return;
				}
				// Marks completion. This is also reached after a handled failure, since the inner
				// catches swallow the exception.
				State = -2;
				Builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Captures a person so a predicate can test other people against it.
		/// </summary>
		private sealed class PersonMatchFilter
		{
			public Person Person;

			public PersonMatchFilter()
			{
			}

			/// <summary>
			/// The captured person is the receiver, and the candidate's ID is the argument.
			/// PersonAssignment.IsSamePerson performs the same test.
			/// </summary>
			internal bool IsPersonMatch(Person a)
			{
				return Person.MatchesPersonIDOrID(a.ID);
			}
		}

		private sealed class FieldServiceGroupOverseerFilter
		{
			public FieldServiceGroup Group;

			public FieldServiceGroupOverseerFilter()
			{
			}

			/// <summary>
			/// Both conditions must hold: the candidate is in the captured group and has the
			/// Overseer responsibility. A member with any other role returns false.
			/// </summary>
			internal bool IsGroupOverseer(Person a)
			{
				if (a.FieldServiceGroupID == Group.ID)
				{
					return a.GroupResponsibility == GroupResponsibilities.Overseer;
				}
				return false;
			}
		}

		/// <summary>
		/// Captures the view model and a send result for use as a dialog callback.
		/// </summary>
		private sealed class ErrorDialogClosure
		{
			public EmailViewModel ViewModel;

			public EmailResult SendResult;

			public ErrorDialogClosure()
			{
			}

			internal void ShowErrorDialog()
			{
				// The message is the Error label, a resolved separator and
				// SendResult.ErrorMessage. SendResult must be non-null. ShowErrorDetailsDialog
				// builds the same window.
				new MessageWindow3(ViewModel.appContext.ProgramUI.Error + StringResolver.GetString(-280916254) + SendResult.ErrorMessage, string.Empty)
				{
					Owner = Application.Current.MainWindow,
					DataContext = ViewModel
				}.ShowDialog();
			}

			internal void ShowErrorDetailsDialog()
			{
				new MessageWindow3(ViewModel.appContext.ProgramUI.Error + StringResolver.GetString(-280916254) + SendResult.ErrorMessage, string.Empty)
				{
					Owner = Application.Current.MainWindow,
					DataContext = ViewModel
				}.ShowDialog();
			}
		}

		private sealed class AssignmentMeetingFilter
		{
			public Assignment Assignment;

			/// <summary>
			/// Holds a reference to a shared DateRangeState rather than a copy, so the person is
			/// read when the predicate runs.
			/// </summary>
			public DateRangeState Context;

			public AssignmentMeetingFilter()
			{
			}

			/// <summary>
			/// The meeting must match the assignment's meeting ID. The context person must then be
			/// either its conductor or its custom-assignment person.
			/// </summary>
			internal bool IsMeetingForAssignment(FieldServiceMeeting a)
			{
				if (a.ID == Assignment.FieldServiceMeetingID)
				{
					if (!Context.Person.MatchesPersonIDOrID(a.ConductorPersonID))
					{
						return Context.Person.MatchesPersonIDOrID(a.CustomAssignmentPersonID);
					}
					return true;
				}
				return false;
			}
		}

		private sealed class AssignmentScope
		{
			public CLMAssignment Assignment;

			public AssignmentScope()
			{
			}

			/// <summary>
			/// Matches the candidate against the captured assignment's PersonID.
			/// IsAssignedPersonCopy applies the same test.
			/// </summary>
			internal bool IsAssignedPerson(Person a)
			{
				return a.MatchesPersonIDOrID(Assignment.PersonID);
			}

			internal bool IsAssignedPersonCopy(Person a)
			{
				return a.MatchesPersonIDOrID(Assignment.PersonID);
			}
		}

		private sealed class PersonReportClosure
		{
			public Person Person;

			public PersonReportClosure()
			{
			}

			/// <summary>
			/// True for the captured person's report dated the first day of last month. Example: in
			/// any day of March, the target date is 1 February of that year. In January, it becomes
			/// 1 December of the previous year, because AddMonths(-1) shifts both the year and the
			/// month.
			/// </summary>
			internal bool IsReportInPriorMonth(PublisherReport a)
			{
				if (Person.MatchesPersonIDOrID(a.PersonID))
				{
					DateTime date = a.Date;
					DateTime dateTime = date.Date;
					date = DateTime.Now;
					date = date.AddMonths(-1);
					int year = date.Year;
					date = DateTime.Now;
					date = date.AddMonths(-1);
					date = new DateTime(year, date.Month, 1);
					if (dateTime == date.Date)
					{
						// A report in that month still counts only if it shows some activity:
						// SharedInMinistry, non-blank Remarks, or Hours with a value.
						if (!a.SharedInMinistry && string.IsNullOrWhiteSpace(a.Remarks))
						{
							return a.Hours.HasValue;
						}
						return true;
					}
				}
				return false;
			}
		}

		private sealed class AddAttachmentClosure
		{
			public EmailViewModel ViewModel;

			public ExportItem Attachment;

			public AddAttachmentClosure()
			{
			}

			/// <summary>
			/// Adds the captured item to EmailAttachments each time it is called, with no duplicate
			/// check.
			/// </summary>
			internal void AddAttachment()
			{
				ViewModel.EmailAttachments.Add(Attachment);
			}
		}

		private sealed class AssignmentEmailFilter
		{
			public Email Email;

			public DateTime Date;

			public Assignment Assignment;

			public AssignmentEmailFilter()
			{
			}

			/// <summary>
			/// Only a public talk on Date counts. Date is compared as-is against a.Date.Date, so it
			/// must carry no time of day to ever match. The speaker may match either the email's
			/// PersonID or its LegacyPersonID.
			/// </summary>
			internal bool IsSpeakerAssignmentOnDate(Assignment a)
			{
				if (a.Type == AssignmentTypes.PublicTalk && a.Date.Date == Date)
				{
					if (!a.MatchesSpeakerIDOrUserID(Email.PersonID))
					{
						return a.MatchesSpeakerIDOrUserID(Email.LegacyPersonID);
					}
					return true;
				}
				return false;
			}

			/// <summary>
			/// A schedule matches when it is on the assignment's day and in the same language
			/// group. ChairmanScope.IsSameWeekendDate applies the same rule.
			/// </summary>
			internal bool IsSameWeekendSchedule(WeekendMeetingSchedule a)
			{
				if (a.Date.Date == Assignment.Date.Date)
				{
					return a.LanguageGroupID == Assignment.LanguageGroupID;
				}
				return false;
			}
		}

		private sealed class FieldServiceLocationFilter
		{
			public FieldServiceMeeting Meeting;

			public FieldServiceLocationFilter()
			{
			}

			internal bool IsMeetingLocation(FieldServiceLocation a)
			{
				// Selects the location whose ID is the captured meeting's LocationID.
				return a.ID == Meeting.LocationID;
			}
		}

		private sealed class PersonClosure
		{
			public Person Person;

			public PersonClosure()
			{
			}

			/// <summary>
			/// Accepts a candidate matching either the captured person's current ID or their
			/// LegacyPersonID.
			/// </summary>
			internal bool IsPersonOrLegacyMatch(Person a)
			{
				if (!a.MatchesPersonIDOrID(Person.ID))
				{
					return a.MatchesPersonIDOrID(Person.LegacyPersonID);
				}
				return true;
			}
		}

		private sealed class AssignmentUserFilter
		{
			public Assignment Assignment;

			public AssignmentUserFilter()
			{
			}

			internal bool IsAssignmentUser(Person a)
			{
				return a.MatchesPersonIDOrID(Assignment.UserID);
			}

			/// <summary>
			/// Like IsAssignmentUser, but the candidate's CongregationID must also equal the
			/// assignment's PublicSpeakerCongregationID.
			/// </summary>
			internal bool IsAssignmentUserInCongregation(Person a)
			{
				if (a.MatchesPersonIDOrID(Assignment.UserID))
				{
					return a.CongregationID == Assignment.PublicSpeakerCongregationID;
				}
				return false;
			}
		}

		private sealed class ChairmanScope
		{
			public Assignment Assignment;

			public ChairmanScope()
			{
			}

			internal bool IsSameWeekendDate(WeekendMeetingSchedule a)
			{
				if (a.Date.Date == Assignment.Date.Date)
				{
					return a.LanguageGroupID == Assignment.LanguageGroupID;
				}
				return false;
			}
		}

		private sealed class DutyMatch
		{
			public Duty Duty;

			public DutyMatch()
			{
			}

			/// <summary>
			/// Matches the candidate against the duty's UserID. IsDutyUserCopy applies the same
			/// test.
			/// </summary>
			internal bool IsDutyUser(Person a)
			{
				return a.MatchesPersonIDOrID(Duty.UserID);
			}

			internal bool IsDutyUserCopy(Person a)
			{
				return a.MatchesPersonIDOrID(Duty.UserID);
			}
		}

		private sealed class AssignmentDateFilter2
		{
			public DateTime Date;

			public AssignmentDateFilter2()
			{
			}

			/// <summary>
			/// Both dates are reduced to their day part. The assignment must be a public talk with
			/// a speaker: either a UserID above zero or a visiting speaker name that is not blank.
			/// </summary>
			internal bool IsPublicSpeakerOnDate(Assignment a)
			{
				if (a.Date.Date == Date.Date && a.Type == AssignmentTypes.PublicTalk && (a.UserID > 0 || !string.IsNullOrWhiteSpace(a.VisitingSpeakerName)))
				{
					return true;
				}
				return false;
			}
		}

		private sealed class FieldGroupScope
		{
			public int PersonId;

			public Person Person;

			public FieldGroupScope()
			{
			}

			internal bool IsPersonIdMatch(Person a)
			{
				return a.MatchesPersonIDOrID(PersonId);
			}

			/// <summary>
			/// Selects the group whose ID is the captured person's FieldServiceGroupID.
			/// </summary>
			internal bool IsPersonGroup(FieldServiceGroup a)
			{
				return a.ID == Person.FieldServiceGroupID;
			}
		}

		private sealed class PersonAssignment
		{
			public Person Person;

			public PersonAssignment()
			{
			}

			internal bool IsSamePerson(Person a)
			{
				return Person.MatchesPersonIDOrID(a.ID);
			}
		}

		/// <summary>
		/// One shared Instance carries these predicates, which capture nothing. The static Func
		/// fields are typed to match the instance methods below.
		/// </summary>
		[Serializable]
		private sealed class CachedFilters
		{
			public static readonly CachedFilters Instance = new CachedFilters();

			public static Func<int, DateTime> WeekStartDateSelector;

			public static Func<Email, bool> PlainEmailPredicate1;

			public static Func<Email, bool> PlainEmailPredicate2;

			public static Func<Email, bool> PlainEmailPredicate3;

			public static Func<Email, bool> PlainEmailPredicate4;

			public static Func<Email, bool> PlainEmailPredicate5;

			public static Func<Email, bool> CcEmailPredicate1;

			public static Func<Email, bool> CcEmailPredicate2;

			public static Func<Email, bool> CcEmailPredicate3;

			public static Func<Email, bool> CcEmailPredicate4;

			public static Func<Email, bool> BccEmailPredicate1;

			public static Func<Email, bool> BccEmailPredicate2;

			public static Func<Email, bool> OtherEmailPredicate1;

			public static Func<Email, bool> OtherEmailPredicate2;

			public static Func<ExportItem, bool> MultiplePersonsPredicate1;

			public static Func<PublicSpeakerCongregation, string> CongregationKeySelector1;

			public static Func<PublicSpeakerCongregation, string> CongregationKeySelector2;

			public static Func<PublicSpeakerCongregation, string> CongregationNameSelector1;

			public static Func<PublicSpeakerCongregation, string> CongregationNameSelector2;

			public static Func<Email, bool> EmailPredicate1;

			public static Func<Email, bool> EmailPredicate2;

			public static Func<Email, bool> EmailPredicate3;

			public static Func<Email, string> EmailAddressSelector1;

			public static Func<Email, bool> EmailPredicate4;

			public static Func<Email, string> EmailAddressSelector2;

			public static Func<Email, string> EmailAddressSelector3;

			public static Func<Email, bool> SentEmailPredicate1;

			public static Func<Email, bool> SentEmailPredicate2;

			public static Func<ExportItem, bool> MultiplePersonsPredicate2;

			public static Func<Person, int> PersonIdSelector;

			public static Func<IGrouping<int, Person>, Person> GroupFirstSelector;

			public static Func<CLMAssignment, bool> CLMAssignmentPredicate1;

			public static Func<CLMAssignment, bool> CLMAssignmentPredicate2;

			public static Func<CLMAssignment, DateTime> CLMAssignmentDateSelector;

			public static Func<Assignment, DateTime> AssignmentDateSelector1;

			public static Func<Assignment, DateTime> AssignmentDateSelector2;

			public static Func<Assignment, DateTime> AssignmentDateSelector3;

			public static Func<Assignment, DateTime> AssignmentDateSelector4;

			public static Func<Duty, DateTime> DutyDateSelector;

			public static Func<TerritoryAssignment, DateTime?> TerritoryDateSelector1;

			public static Func<TerritoryAssignment, DateTime?> TerritoryDateSelector2;

			public static Func<Person, bool> PersonPredicate1;

			public static Func<Email, bool> EmailPredicate5;

			public static Func<Email, bool> EmailPredicate6;

			public static Func<Email, bool> EmailPredicate7;

			public static Func<Email, bool> EmailPredicate8;

			public static Func<Email, bool> EmailPredicate9;

			public static Func<Email, bool> EmailPredicate10;

			public static Func<Person, bool> PersonPredicate2;

			public static Func<Email, bool> EmailPredicate11;

			public static Func<Email, bool> EmailPredicate12;

			public static Func<Email, bool> EmailPredicate13;

			public static Func<Email, bool> EmailPredicate14;

			public static Func<Email, bool> EmailPredicate15;

			public CachedFilters()
			{
			}

			/// <summary>
			/// Moves a weeks from now, steps back six days, and passes the result to
			/// HelperMethods.GetNextWeekday with Monday. Example: a = 1 gives now + 7 − 6, which is
			/// tomorrow, as the starting point. A negative a looks into past weeks.
			/// </summary>
			internal DateTime GetWeekStartDate(int a)
			{
				DateTime dateTime = DateTime.Now;
				dateTime = dateTime.AddDays(a * 7);
				return HelperMethods.GetNextWeekday(dateTime.AddDays(-6.0), DayOfWeek.Monday);
			}

			/// <summary>
			/// A plain recipient has neither SendCc nor SendBcc set. IsPlainEmail2 through
			/// IsPlainEmail9 apply this same test.
			/// </summary>
			internal bool IsPlainEmail1(Email a)
			{
				if (!a.SendCc)
				{
					return !a.SendBcc;
				}
				return false;
			}

			internal bool IsPlainEmail2(Email a)
			{
				if (!a.SendCc)
				{
					return !a.SendBcc;
				}
				return false;
			}

			internal bool IsPlainEmail3(Email a)
			{
				if (!a.SendCc)
				{
					return !a.SendBcc;
				}
				return false;
			}

			internal bool IsPlainEmail4(Email a)
			{
				if (!a.SendCc)
				{
					return !a.SendBcc;
				}
				return false;
			}

			internal bool IsPlainEmail5(Email a)
			{
				if (!a.SendCc)
				{
					return !a.SendBcc;
				}
				return false;
			}

			internal bool IsCcEmail1(Email a)
			{
				return a.SendCc;
			}

			internal bool IsCcEmail2(Email a)
			{
				return a.SendCc;
			}

			internal bool IsCcEmail3(Email a)
			{
				return a.SendCc;
			}

			internal bool IsCcEmail4(Email a)
			{
				return a.SendCc;
			}

			internal bool IsBccEmail1(Email a)
			{
				return a.SendBcc;
			}

			internal bool IsBccEmail2(Email a)
			{
				return a.SendBcc;
			}

			internal bool HasMultiplePersons1(ExportItem a)
			{
				return a.MultiplePersons;
			}

			internal string GetCircuitId1(PublicSpeakerCongregation a)
			{
				return a.CircuitID;
			}

			internal string GetCongregationName1(PublicSpeakerCongregation a)
			{
				return a.Name;
			}

			/// <summary>
			/// A plain recipient whose Result is anything other than Sent, including Sending or
			/// Error.
			/// </summary>
			internal bool IsPlainUnsentEmail(Email a)
			{
				if (!a.SendCc && !a.SendBcc)
				{
					return a.Result != EmailResultTypes.Sent;
				}
				return false;
			}

			internal bool IsSendingEmail(Email a)
			{
				return a.Result == EmailResultTypes.Sending;
			}

			internal bool IsCcEmail5(Email a)
			{
				return a.SendCc;
			}

			internal string GetEmailAddress1(Email a)
			{
				return a.EmailAddress;
			}

			internal bool IsBccEmail3(Email a)
			{
				return a.SendBcc;
			}

			internal string GetEmailAddress2(Email a)
			{
				return a.EmailAddress;
			}

			internal string GetEmailAddress3(Email a)
			{
				return a.EmailAddress;
			}

			internal bool IsSentEmail1(Email a)
			{
				return a.Result == EmailResultTypes.Sent;
			}

			internal bool IsSentEmail2(Email a)
			{
				return a.Result == EmailResultTypes.Sent;
			}

			internal bool HasMultiplePersons2(ExportItem a)
			{
				return a.MultiplePersons;
			}

			internal DateTime GetDate1(CLMAssignment a)
			{
				return a.Date;
			}

			internal DateTime GetAssignmentDate(Assignment a)
			{
				return a.Date;
			}

			internal DateTime GetDutyDate(Duty a)
			{
				return a.Date;
			}

			internal bool IsPlainEmail6(Email a)
			{
				if (!a.SendCc)
				{
					return !a.SendBcc;
				}
				return false;
			}

			internal bool IsCcEmail6(Email a)
			{
				return a.SendCc;
			}

			internal bool IsCcEmail7(Email a)
			{
				return a.SendCc;
			}

			internal bool IsBccEmail4(Email a)
			{
				return a.SendBcc;
			}

			internal bool IsBccEmail5(Email a)
			{
				return a.SendBcc;
			}

			/// <summary>
			/// Both fields must be non-empty. Whitespace-only values pass, since IsNullOrEmpty is
			/// used here rather than IsNullOrWhiteSpace.
			/// </summary>
			internal bool HasNameAndEmail(Person a)
			{
				if (!string.IsNullOrEmpty(a.DisplayName))
				{
					return !string.IsNullOrEmpty(a.Email);
				}
				return false;
			}

			internal bool IsPlainEmail7(Email a)
			{
				if (!a.SendCc)
				{
					return !a.SendBcc;
				}
				return false;
			}

			internal bool IsPlainEmail8(Email a)
			{
				if (!a.SendCc)
				{
					return !a.SendBcc;
				}
				return false;
			}

			internal bool IsSentEmail3(Email a)
			{
				return a.Result == EmailResultTypes.Sent;
			}

			/// <summary>
			/// Plain recipients still marked Sending.
			/// </summary>
			internal bool IsPlainSendingEmail(Email a)
			{
				if (!a.SendCc && !a.SendBcc)
				{
					return a.Result == EmailResultTypes.Sending;
				}
				return false;
			}

			internal bool IsPlainEmail9(Email a)
			{
				if (!a.SendCc)
				{
					return !a.SendBcc;
				}
				return false;
			}
		}

		[StructLayout(LayoutKind.Auto)]
		private struct SendTestEmailStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// -1 means running or not started, 0 means waiting on the Google sign-in, and -2 means
			/// finished.
			/// </summary>
			public int State;

			public AsyncVoidMethodBuilder Builder;

			public EmailViewModel Owner;

			private TaskAwaiter signInAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				EmailViewModel viewModel = Owner;
				try
				{
					TaskAwaiter awaiter;
					if (num != 0)
					{
						// SendingStatus changes synchronously, before Start returns, so bound UI
						// reflects Sending at once.
						viewModel.SendingStatus = EmailResultTypes.Sending;
						awaiter = viewModel.SignInWithGoogleAsync(null).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							int num2 = 0;
							num = num2;
							State = num2;
							signInAwaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = signInAwaiter;
						signInAwaiter = default(TaskAwaiter);
						num = (State = -1);
					}
					// GetResult rethrows any sign-in failure, which reaches the catch and
					// SetException.
					awaiter.GetResult();
				}
				catch (Exception exception)
				{
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}

		/// <summary>
		/// Captures an email and the view model, and provides predicates for the recipient and for
		/// the configured server settings.
		/// </summary>
		private sealed class EmailRecipientFilter
		{
			public Email Email;

			public EmailViewModel ViewModel;

			public EmailRecipientFilter()
			{
			}

			internal bool IsEmailRecipient(Person a)
			{
				return a.MatchesPersonIDOrID(Email.PersonID);
			}

			internal bool IsAppServer(ServerEnvironment a)
			{
				// Picks the environment whose ID equals Settings.AppServerID, read at call time.
				return a.ID == ViewModel.appContext.Settings.AppServerID;
			}

			internal bool IsSharingRegion(ServerEndpoint a)
			{
				// Picks the endpoint whose ID equals Settings.SharingServerRegion, read at call
				// time.
				return a.ID == ViewModel.appContext.Settings.SharingServerRegion;
			}
		}

		private sealed class ReminderScope
		{
			public Assignment Assignment;

			public ReminderScope()
			{
			}

			/// <summary>
			/// Same date and language group as the assignment, but only while the schedule's
			/// SpeakerConfirmed is false.
			/// </summary>
			internal bool IsUnconfirmedSpeakerSchedule(WeekendMeetingSchedule a)
			{
				if (a.Date.Date == Assignment.Date.Date)
				{
					if (a.LanguageGroupID == Assignment.LanguageGroupID)
					{
						return !a.SpeakerConfirmed;
					}
					return false;
				}
				return false;
			}
		}

		/// <summary>
		/// A mutable holder shared by reference through AssignmentMeetingFilter.Context and
		/// AssignmentScope2.DateRange, so changes made after those objects are built are seen by
		/// their predicates.
		/// </summary>
		private sealed class DateRangeState
		{
			public Person Person;

			public DateTime StartDate;
		}

		private sealed class AssignmentScope2
		{
			public CLMAssignment Assignment;

			public DateRangeState DateRange;

			public AssignmentScope2()
			{
			}

			internal bool IsAssignmentLanguageGroup(OtherGroup a)
			{
				return a.ID == Assignment.LanguageGroupID;
			}

			internal bool IsMatchingPartAssignment(CLMAssignment a)
			{
				// The candidate must be a Chairman part on the shared StartDate's day, with a
				// PersonID above zero, in the captured assignment's language group.
				if (a.Date.Date == DateRange.StartDate.Date && a.PartType == PartTypes.Chairman && a.PersonID > 0)
				{
					return a.LanguageGroupID == Assignment.LanguageGroupID;
				}
				return false;
			}
		}

		private sealed class PersonIdFilter
		{
			public int PersonId;

			public PersonIdFilter()
			{
			}

			internal bool IsPersonIdMatch2(Person a)
			{
				return a.MatchesPersonIDOrID(PersonId);
			}
		}

		private sealed class PersonIdLookupFilter
		{
			public int PersonId;

			public PersonIdLookupFilter()
			{
			}

			internal bool IsPersonIdMatch3(Person a)
			{
				return a.MatchesPersonIDOrID(PersonId);
			}
		}

		private sealed class CaptainFilter
		{
			public OtherGroup Group;

			public CaptainFilter()
			{
			}

			/// <summary>
			/// Matches the candidate against the captured group's CaptainID.
			/// </summary>
			internal bool IsGroupCaptain(Person a)
			{
				return a.MatchesPersonIDOrID(Group.CaptainID);
			}
		}

		private sealed partial class AssignmentFilter2
		{
			public Assignment Assignment;

			public AssignmentFilter2()
			{
			}
		}
	}
}
