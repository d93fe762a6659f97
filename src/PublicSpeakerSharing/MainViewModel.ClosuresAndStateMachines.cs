/*
 * Implements the view model's quick-step actions and filter predicates as small closure classes
 * and async routines. Filter classes hold an ID, date or assignment and expose predicates that
 * LINQ calls over the view model's person, group, territory and report lists. Each async struct is
 * moved forward by its builder through MoveNext: the first call runs up to an await and stores the
 * awaiter, and a later call resumes from the saved State. Several flows share one order. They
 * reset email state, build a month list, show a dialog and stop unless it returns true, set up
 * SaveAndPrintViewModel, and then run the email or recipient step on the thread pool.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;

namespace PublicSpeakerSharing
{
	internal sealed partial class MainViewModel : ObservableObject
	{
		/// <summary>
		/// Pairs a publisher report with the PersonSelectionState that created it, so
		/// IsReportForDate can pass MatchesPublisherOrPerson to Any over the persons list.
		/// </summary>
		private sealed class PublisherPersonFilter
		{
			public PublisherReport Report;

			public PersonSelectionState Context;

			internal bool MatchesPublisherOrPerson(Person a)
			{
				// A person passes only when both calls return true: one against the number
				// currently selected in Context.Source, one against the report's PersonID widened
				// to int?.
				return a.MatchesPersonIDOrID(Context.Source.GetSelectedNumber()) && a.MatchesPersonIDOrID((int?)Report.PersonID);
			}
		}
		private sealed class GroupFilter
		{
			public int? GroupId;

			internal bool MatchesGroup(FieldServiceGroup a)
			{
				int iD = a.ID;
				int? num = GroupId;
				// A null GroupId never matches. GetValueOrDefault gives 0, but HasValue is false,
				// so even a group with ID 0 fails; with GroupId 5 only the group whose ID is 5
				// passes.
				return iD == num.GetValueOrDefault() && num.HasValue;
			}
		}
		/// <summary>
		/// Async void routine that awaits RunOpenCongregationFromSharing once. State is -1 while
		/// running, 0 while suspended on the awaiter, and -2 once finished; the other routines here
		/// follow the same scheme.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct BackgroundStateMachine : IAsyncStateMachine
		{
			public int State;

			public AsyncVoidMethodBuilder Builder;

			public MainViewModel Owner;

			/// <summary>
			/// Holds the awaiter across a suspension so that the resumed MoveNext can read its
			/// result.
			/// </summary>
			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				MainViewModel mainViewModel = Owner;
				try
				{
					TaskAwaiter awaiter;
					// Any state other than 0 is the first entry; 0 means the routine is resuming
					// after the awaited task finished.
					if (num != 0)
					{
						awaiter = mainViewModel.RunOpenCongregationFromSharing().GetAwaiter();
						// When the task has already completed, execution falls through to
						// GetResult in the same call without suspending.
						if (!awaiter.IsCompleted)
						{
							num = (State = 0);
							pendingAwaiter = awaiter;
							// State and pendingAwaiter are stored before AwaitUnsafeOnCompleted
							// because the builder calls MoveNext again on completion, and that
							// call reads both.
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = pendingAwaiter;
						// Clearing the field lets the finished task be released before its result
						// is read.
						pendingAwaiter = default(TaskAwaiter);
						num = (State = -1);
					}
					// GetResult rethrows any exception from the awaited task, and the catch hands
					// it to the builder.
					awaiter.GetResult();
				}
				catch (Exception exception)
				{
					State = -2;
					// With AsyncVoidMethodBuilder there is no returned task, so the exception is
					// raised on the captured synchronization context instead of reaching a caller.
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
		/// Quick step that offers the previous six months and lets the user pick one in the
		/// dje_z9HGZ4ASBAKQKC9K2Q8REYB26REY9MF7L7BUV359R_ejd dialog. It then configures
		/// SaveAndPrintViewModel for a congregation field service summary with graphs and runs
		/// SelectRecipientsEveryoneThird on the thread pool.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct MonthlySummaryFlow : IAsyncStateMachine
		{
			public int State;

			public AsyncVoidMethodBuilder Builder;

			public MainViewModel Owner;

			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				MainViewModel mainViewModel = Owner;
				try
				{
					TaskAwaiter awaiter;
					if (num != 0)
					{
						mainViewModel.ResetEmailState();
						mainViewModel.QuickStepOption = NWS_Desktop.UI_Objects.Enums.PrintoutTypes.Month;
						mainViewModel.QuickStepMonthsList.Clear();
						// The list starts at the first of the previous month and steps backwards
						// while it stays on or after the first of the month six months back.
						DateTime dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
						dateTime = dateTime.AddMonths(-1);
						// Example: run during July, the loop adds June, May, April, March,
						// February and January, newest first, and December fails the bound. The
						// start always lies within range, so the list is never empty and First()
						// below picks the previous month.
						while (dateTime >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-6))
						{
							// Each entry keeps the date, the month number and a name formatted
							// with a resolved pattern in the congregation's culture.
							mainViewModel.QuickStepMonthsList.Add(new SelectableItem2
							{
								Date = dateTime,
								Number = dateTime.Month,
								Name = dateTime.Date.ToString(StringResolver.GetString(-280908459), mainViewModel.NWSDataObject.CongregationLanguageCultureInfo)
							});
							dateTime = dateTime.AddMonths(-1);
						}
						mainViewModel.QuickStepSelectedMonth = mainViewModel.QuickStepMonthsList.First();
						// Any dialog result other than true, whether false or null, ends the flow
						// as completed without configuring or sending anything.
						if (new dje_z9HGZ4ASBAKQKC9K2Q8REYB26REY9MF7L7BUV359R_ejd
						{
							Owner = Application.Current.MainWindow,
							DataContext = mainViewModel
						}.ShowDialog() != true)
						{
							State = -2;
							Builder.SetResult();
							return;
						}
						// The report selections are written on the calling thread before Task.Run
						// starts, so they are already in place when the background work begins.
						mainViewModel.IsProcessingQuickStep = true;
						mainViewModel.SaveAndPrintViewModel.SelectedReportCategoryIndex = 1;
						mainViewModel.SaveAndPrintViewModel.SelectedReportType = NWS_Desktop.UI_Objects.Enums.ReportTypes.CongregationFieldServiceSummary;
						mainViewModel.SaveAndPrintViewModel.SelectedMonth = mainViewModel.QuickStepSelectedMonth;
						mainViewModel.SaveAndPrintViewModel.IncludeGraphs = true;
						mainViewModel.PrepareEmailTemplate(4, 6);
						mainViewModel.NWSDataObject.SelectedEmailToPersonsFilter = 8;
						// Task.Run moves recipient selection off the calling thread; the flow
						// suspends here until it finishes.
						awaiter = Task.Run(new Action(mainViewModel.SelectRecipientsEveryoneThird)).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							num = 0;
							State = num;
							pendingAwaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						num = -1;
						State = num;
					}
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
		/// Predicate for a single person ID.
		/// </summary>
		private sealed class PersonFilter
		{
			public int? PersonId;

			internal bool MatchesPerson(Person a)
			{
				// PersonId must have a value, because Nullable.Value throws
				// InvalidOperationException when it is null. GroupFilter, by contrast, treats null
				// as no match.
				return a.MatchesPersonIDOrID(PersonId.Value);
			}
		}
		private sealed class TerritoryIdFilter
		{
			public int? TerritoryId;

			internal bool MatchesTerritory(Territory a)
			{
				int iD = a.ID;
				int? num = TerritoryId;
				return iD == num.GetValueOrDefault() && num.HasValue;
			}
		}
		/// <summary>
		/// Passes Schedule to aokn with fifteen true flags followed by one false. It returns that
		/// task without awaiting it, so the caller decides when to await.
		/// </summary>
		private sealed class ClmSchedulePrinter
		{
			public CLMSchedule Schedule;

			public SampleDataContext Owner;

			internal Task PrintSchedule()
			{
				return Owner.anbk.CLMViewModel.aokn(Schedule, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, false);
			}
		}
		/// <summary>
		/// Same shape as MonthlySummaryFlow but for the cleaning schedule. It uses a forward month
		/// range and a start/end pair instead of a single month.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct CleaningScheduleFlow : IAsyncStateMachine
		{
			public int State;

			public AsyncVoidMethodBuilder Builder;

			public MainViewModel Owner;

			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				MainViewModel mainViewModel = Owner;
				try
				{
					TaskAwaiter awaiter;
					if (num != 0)
					{
						mainViewModel.ResetEmailState();
						mainViewModel.QuickStepOption = NWS_Desktop.UI_Objects.Enums.PrintoutTypes.CleaningGardenCareSchedule;
						mainViewModel.QuickStepMonthsList.Clear();
						DateTime dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
						// The loop runs from the current month to three months ahead inclusive,
						// giving four entries; run in July, it yields July to October.
						while (dateTime <= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(3))
						{
							mainViewModel.QuickStepMonthsList.Add(new SelectableItem2
							{
								Date = dateTime,
								Number = dateTime.Month,
								Name = dateTime.Date.ToString(StringResolver.GetString(-280908459), mainViewModel.NWSDataObject.CongregationLanguageCultureInfo)
							});
							dateTime = dateTime.AddMonths(1);
						}
						// FirstOrDefault and LastOrDefault make the default range the whole list,
						// from the current month to three months ahead.
						mainViewModel.QuickStepSelectedStartMonth = mainViewModel.QuickStepMonthsList.FirstOrDefault();
						mainViewModel.QuickStepSelectedEndMonth = mainViewModel.QuickStepMonthsList.LastOrDefault();
						if (new dje_z9HGZ4ASBAKQKC9K2Q8REYB26REY9MF7L7BUV359R_ejd
						{
							Owner = Application.Current.MainWindow,
							DataContext = mainViewModel
						}.ShowDialog() != true)
						{
							State = -2;
							Builder.SetResult();
							return;
						}
						mainViewModel.IsProcessingQuickStep = true;
						mainViewModel.SaveAndPrintViewModel.SelectedReportCategoryIndex = 6;
						mainViewModel.SaveAndPrintViewModel.SelectedReportType = NWS_Desktop.UI_Objects.Enums.ReportTypes.CleaningSchedule;
						mainViewModel.SaveAndPrintViewModel.SelectedStartMonth = mainViewModel.QuickStepSelectedStartMonth;
						mainViewModel.SaveAndPrintViewModel.SelectedEndMonth = mainViewModel.QuickStepSelectedEndMonth;
						mainViewModel.PrepareEmailTemplate(0, 2);
						// SelectRecipientsInReport2 runs on the thread pool, and the flow resumes
						// when it finishes.
						awaiter = Task.Run(new Action(mainViewModel.SelectRecipientsInReport2)).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							num = 0;
							State = num;
							pendingAwaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						num = -1;
						State = num;
					}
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
		/// Shared state for several predicates and dialogs over one date and up to two assignments.
		/// Each member reads only the fields it uses, so callers must set those fields first.
		/// </summary>
		private sealed class AssignmentFilters
		{
			public DateTime Date;

			public Assignment Assignment;

			public Assignment SecondAssignment;

			public MainViewModel Owner;

			internal bool IsDayAssignment(Assignment a)
			{
				// default(AssignmentTypes) is the enum value 0. The date test compares days only,
				// so an assignment at any time on Date passes.
				if (a.Type == default(NWS_Desktop.UI_Objects.Enums.AssignmentTypes))
				{
					return a.Date.Date == Date.Date;
				}
				return false;
			}

			internal bool IsAssignedUser(Person a)
			{
				return a.MatchesPersonIDOrID(Assignment.UserID);
			}

			internal bool IsSameUser(Person a)
			{
				return a.MatchesPersonIDOrID(Assignment.UserID);
			}

			internal bool IsHospitalityOnDate(Assignment a)
			{
				if (a.Type == NWS_Desktop.UI_Objects.Enums.AssignmentTypes.Hospitality)
				{
					return a.Date.Date == Date.Date;
				}
				return false;
			}

			internal bool IsSecondUser(Person a)
			{
				return a.MatchesPersonIDOrID(SecondAssignment.UserID);
			}

			/// <summary>
			/// Compares a group's ID directly with the second assignment's UserID, with no person
			/// lookup.
			/// </summary>
			internal bool IsGroupOfUser(FieldServiceGroup a)
			{
				return a.ID == SecondAssignment.UserID;
			}

			internal void ShowDateDialog()
			{
				// The message is a resolved prefix followed by Date in the user's configured date
				// format. The dialog is owned by the main window and bound to the view model.
				new dje_zZUTPNS38LA3XML8LBL2YU8TCX632CME2ZVZUSB9M_ejd(StringResolver.GetString(-280668111) + Date.Date.ToString(Owner.NWSDataObject.Settings.DateFormat))
				{
					Owner = Application.Current.MainWindow,
					DataContext = Owner
				}.ShowDialog();
			}

			internal void ShowNoSpeakerEmailDialog()
			{
				// Shows the NoPublicSpeakerEmail text from ProgramUI in the same dialog type.
				new dje_zZUTPNS38LA3XML8LBL2YU8TCX632CME2ZVZUSB9M_ejd(Owner.NWSDataObject.ProgramUI.NoPublicSpeakerEmail)
				{
					Owner = Application.Current.MainWindow,
					DataContext = Owner
				}.ShowDialog();
			}
		}
		/// <summary>
		/// Hands one congregation field service report to afgt on
		/// Owner.anbk.CongregationFieldServiceReportViewModel.
		/// </summary>
		private sealed class FieldServiceReportPrinter
		{
			public CongregationFieldServiceReport Report;

			public SampleDataContext Owner;

			internal void PrintReport()
			{
				Owner.anbk.CongregationFieldServiceReportViewModel.afgt(Report);
			}
		}
		/// <summary>
		/// Its predicates read Source each time they run, so a change to the selection between
		/// calls changes their results.
		/// </summary>
		private sealed class PersonSelectionState
		{
			public ScheduleSelection Source;

			public MainViewModel Owner;

			internal bool MatchesCurrentUser(Person a)
			{
				return a.MatchesPersonIDOrID(Source.GetSelectedNumber());
			}

			internal bool IsReportForDate(PublisherReport a)
			{
				PublisherPersonFilter filter = new PublisherPersonFilter
				{
					Context = this,
					Report = a
				};
				// Dates compare by day. Because && short-circuits, the persons list is scanned
				// only when the day matches, and a report passes if at least one person matches
				// both the selected number and the report's person ID.
				return filter.Report.Date.Date == Source.GetSelectedDate().Date && Owner.NWSDataObject.PersonsList.Any(filter.MatchesPublisherOrPerson);
			}
		}
		/// <summary>
		/// Same null rule as GroupFilter: a null TerritoryId matches no territory.
		/// </summary>
		private sealed class SelectedTerritoryFilter
		{
			public int? TerritoryId;

			internal bool MatchesTerritory(Territory a)
			{
				int iD = a.ID;
				int? num = TerritoryId;
				return iD == num.GetValueOrDefault() && num.HasValue;
			}
		}
		/// <summary>
		/// Task-returning routine that runs an automatic import, then refreshes app data and
		/// receives NWP app data, each only while AppStatus reads Connected. States 0, 1 and 2 mark
		/// suspension at the import, the refresh and the receive.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct ImportAppDataFlow : IAsyncStateMachine
		{
			public int State;

			public AsyncTaskMethodBuilder Builder;

			public MainViewModel Owner;

			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				MainViewModel mainViewModel = Owner;
				try
				{
					TaskAwaiter awaiter;
					// States 1 and 2 skip the import block; any other value starts the import, or
					// resumes it when the state is 0.
					if (num != 1 && num != 2)
					{
						if (num != 0)
						{
							awaiter = mainViewModel.NWSDataObject.AppConnector.AutomaticallyImportAppData(false, true).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (State = 0);
								pendingAwaiter = awaiter;
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
						}
						else
						{
							awaiter = pendingAwaiter;
							pendingAwaiter = default(TaskAwaiter);
							num = (State = -1);
						}
						awaiter.GetResult();

						// AppStatus is read after the import completes, so an import that leaves
						// the connector disconnected skips both later steps.
						if (mainViewModel.NWSDataObject.AppConnector.AppStatus == NWS_Desktop.UI_Objects.Enums.AppStatus.Connected)
						{
							awaiter = mainViewModel.AppViewModel.RefreshAppDataAsync().GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (State = 1);
								pendingAwaiter = awaiter;
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
							awaiter.GetResult();
						}
					}
					else if (num == 1)
					{
						// Resuming from the refresh completes it and then falls through to the
						// receive check below, with num now -1.
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						num = (State = -1);
						awaiter.GetResult();
					}

					if (num != 2)
					{
						// Status is read again here, so a refresh that changes AppStatus decides
						// whether the receive runs.
						if (mainViewModel.NWSDataObject.AppConnector.AppStatus == NWS_Desktop.UI_Objects.Enums.AppStatus.Connected)
						{
							awaiter = mainViewModel.NWSDataObject.AppConnector.ReceiveNWPAppData().GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (State = 2);
								pendingAwaiter = awaiter;
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
							awaiter.GetResult();
						}
					}
					else
					{
						// Resuming from state 2 only completes the receive; nothing follows it.
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						num = (State = -1);
						awaiter.GetResult();
					}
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
		private sealed class AssignmentReminderState
		{
			public Assignment Assignment;

			/// <summary>
			/// True when a falls on a day strictly before Assignment.Date and no more than six days
			/// before it. Example with an assignment on day 8 at midnight: a on day 2 gives 2+6=8,
			/// true; day 1 gives 7, false; day 8 is not earlier, false.
			/// </summary>
			internal bool IsWithinWeek(DateTime a)
			{
				if (a.Date.Date < Assignment.Date)
				{
					return a.Date.AddDays(6.0) >= Assignment.Date;
				}
				return false;
			}

			internal bool MatchesAssignedUser(Person a)
			{
				return a.MatchesPersonIDOrID(Assignment.UserID);
			}
		}
		/// <summary>
		/// Same as CleaningScheduleFlow, except that the report type is DutiesSchedule and the
		/// email step calls EmailReport for everyone in the report directly.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct DutiesScheduleFlow : IAsyncStateMachine
		{
			public int State;

			public AsyncVoidMethodBuilder Builder;

			public MainViewModel Owner;

			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				MainViewModel mainViewModel = Owner;
				try
				{
					TaskAwaiter awaiter;
					if (num != 0)
					{
						mainViewModel.ResetEmailState();
						mainViewModel.QuickStepOption = NWS_Desktop.UI_Objects.Enums.PrintoutTypes.DutiesSchedule;
						mainViewModel.QuickStepMonthsList.Clear();
						DateTime dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
						while (dateTime <= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(3))
						{
							mainViewModel.QuickStepMonthsList.Add(new SelectableItem2
							{
								Date = dateTime,
								Number = dateTime.Month,
								Name = dateTime.Date.ToString(StringResolver.GetString(-280908459), mainViewModel.NWSDataObject.CongregationLanguageCultureInfo)
							});
							dateTime = dateTime.AddMonths(1);
						}
						mainViewModel.QuickStepSelectedStartMonth = mainViewModel.QuickStepMonthsList.FirstOrDefault();
						mainViewModel.QuickStepSelectedEndMonth = mainViewModel.QuickStepMonthsList.LastOrDefault();
						if (new dje_z9HGZ4ASBAKQKC9K2Q8REYB26REY9MF7L7BUV359R_ejd
						{
							Owner = Application.Current.MainWindow,
							DataContext = mainViewModel
						}.ShowDialog() != true)
						{
							State = -2;
							Builder.SetResult();
							return;
						}
						mainViewModel.IsProcessingQuickStep = true;
						mainViewModel.SaveAndPrintViewModel.SelectedReportCategoryIndex = 6;
						mainViewModel.SaveAndPrintViewModel.SelectedReportType = NWS_Desktop.UI_Objects.Enums.ReportTypes.DutiesSchedule;
						mainViewModel.SaveAndPrintViewModel.SelectedStartMonth = mainViewModel.QuickStepSelectedStartMonth;
						mainViewModel.SaveAndPrintViewModel.SelectedEndMonth = mainViewModel.QuickStepSelectedEndMonth;
						mainViewModel.PrepareEmailTemplate(0, 2);
						// The lambda captures mainViewModel, so the background thread works on the
						// same SaveAndPrintViewModel configured above.
						awaiter = Task.Run(delegate
						{
							mainViewModel.SaveAndPrintViewModel.EmailReport(NWS_Desktop.UI_Objects.Enums.RecipientGroups.EveryoneInReport);
						}).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							num = 0;
							State = num;
							pendingAwaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						num = -1;
						State = num;
					}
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
		/// Switches the territory view to its addresses section, pauses, then selects the territory
		/// whose ID equals TerritoryId, or null when none matches.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct TerritoryAddressesStateMachine : IAsyncStateMachine
		{
			public int State;

			public AsyncVoidMethodBuilder Builder;

			public int? TerritoryId;

			public MainViewModel Owner;

			private SelectedTerritoryFilter filter;

			private TaskAwaiter pendingAwaiter;

			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				MainViewModel mainViewModel = Owner;
				try
				{
					TaskAwaiter awaiter;
					if (num != 0)
					{
						// The filter is created on first entry and kept in a field so that the
						// call resuming after the delay can still use it.
						filter = new SelectedTerritoryFilter();
						filter.TerritoryId = TerritoryId;
						mainViewModel.SelectedTerritorySubView = NWS_Desktop.UI_Objects.Enums.TerritorySections.TerritoryAddresses;
						mainViewModel.ExecuteTerritoriesListSelection();
						// SelectedTerritory is assigned only after this 500 ms pause, which
						// follows the view switch and list selection.
						awaiter = Task.Delay(500).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							num = (State = 0);
							pendingAwaiter = awaiter;
							Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
							return;
						}
					}
					else
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						num = (State = -1);
					}
					awaiter.GetResult();
					mainViewModel.TerritoriesViewModel.SelectedTerritory = mainViewModel.NWSDataObject.TerritoriesList.FirstOrDefault(filter.MatchesTerritory);
				}
				catch (Exception exception)
				{
					State = -2;
					// filter is cleared on both the failure path and the success path, so the
					// finished routine keeps no reference to it.
					filter = null;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				filter = null;
				Builder.SetResult();
			}

			[DebuggerHidden]
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}
		/// <summary>
		/// Wraps either CaptureFailure's result for Failure or, when Failure is null, a
		/// FailureResult&lt;string&gt; with a resolved message in a FailureResult2&lt;object&gt;.
		/// The casts to object let both branches share one type in the conditional.
		/// </summary>
		private sealed class FailureResultFactory
		{
			public Exception Failure;

			internal object CreateResult()
			{
				return new FailureResult2<object>((Failure != null) ? ((object)DiagnosticLogHelper.CaptureFailure(Failure)) : ((object)new FailureResult<string>(StringResolver.GetString(-280668052))));
			}
		}
		private sealed class AutoBackupContext
		{
			public MainViewModel Owner;

			public bool IsAutomatic;

			internal void WriteBackup()
			{
				// IsAutomatic is passed for both arguments of WriteAutomaticBackup.
				Owner.fileWriter.WriteAutomaticBackup(IsAutomatic, IsAutomatic);
			}
		}
		private sealed class PasswordResetState
		{
			public EmailResult Document;

			public MainViewModel Owner;

			internal void ShowPdfDialog()
			{
				// Document.pdf is the dialog's first argument, with an empty second argument.
				new MessageDialog(Document.pdf, string.Empty)
				{
					Owner = Application.Current.MainWindow,
					DataContext = Owner
				}.ShowDialog();
			}
		}
		private sealed class DateMatcher
		{
			public DateTime? SelectedDate;

			internal bool MatchesDate(DailyReportModel a)
			{
				// SelectedDate must have a value, since Value throws InvalidOperationException on
				// null; both sides compare by day.
				return a.Date.Date == SelectedDate.Value.Date;
			}
		}
		[StructLayout(LayoutKind.Auto)]
		private partial struct AsyncStubRunner : IAsyncStateMachine
		{
			public int State;

			public AsyncVoidMethodBuilder Builder;

			public MainViewModel Owner;

			private TaskAwaiter pendingAwaiter;

			/// <summary>
			/// Async void quick step that emails the assigned-territories report individually when
			/// any territory gets a non-null result from tlh(ID, true), and otherwise shows a
			/// message dialog.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				MainViewModel mainViewModel = Owner;
				try
				{
					TaskAwaiter awaiter;
					if (num != 0)
					{
						mainViewModel.ResetEmailState();
						// Count walks the whole territories list and calls tlh for each item; the
						// email path runs only when at least one call is non-null.
						bool flag = mainViewModel.NWSDataObject.TerritoriesList.Count((Territory territory) => mainViewModel.NWSDataObject.tlh(territory.ID, true) != null) > 0;
						if (flag)
						{
							mainViewModel.IsProcessingQuickStep = true;
							mainViewModel.SaveAndPrintViewModel.SelectedReportCategoryIndex = 7;
							mainViewModel.SaveAndPrintViewModel.SelectedReportType = NWS_Desktop.UI_Objects.Enums.ReportTypes.TerritoriesAssigned;
							mainViewModel.SaveAndPrintViewModel.SendIndividually = true;
							mainViewModel.PrepareEmailTemplate(5, 1);
							awaiter = Task.Run(delegate
							{
								mainViewModel.SaveAndPrintViewModel.EmailReport(NWS_Desktop.UI_Objects.Enums.RecipientGroups.EveryoneInReport);
							}).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								num = (State = 0);
								pendingAwaiter = awaiter;
								Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
								return;
							}
							awaiter.GetResult();
						}
						else
						{
							// Dispatcher.Invoke runs the dialog on the UI thread and blocks until
							// it closes; the flow then completes without suspending.
							Application.Current.Dispatcher.Invoke(delegate
							{
								new MessageDialog(StringResolver.GetString(-280873362), string.Empty)
								{
									Owner = Application.Current.MainWindow,
									DataContext = mainViewModel
								}.ShowDialog();
							});
						}
					}
					else
					{
						// On resume after the email task, GetResult rethrows any email failure
						// into the catch.
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						num = (State = -1);
						awaiter.GetResult();
					}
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

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
				Builder.SetStateMachine(stateMachine);
			}
		}
	}
}
