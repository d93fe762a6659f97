/*
 * Tidies the congregation's publisher reports and returns a readable text log of each change it
 * makes. BuildDateMaintenanceLog removes accessible reports with an unset date and fills in
 * invalid expiry dates. It then collapses reports that share a report key, points reports found
 * through another person key at that person's current ID, and adds missing months for people.
 * BuildDuplicateMaintenanceLog runs only the duplicate step, over all reports. Small scope objects
 * carry the state each delegate needs, removals run on the WPF dispatcher, and
 * DescribeReportChanges turns a removed report into per-field lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

internal static partial class ExpiryRecordUpdater
{
	/// <summary>
	/// Runs the full maintenance pass on data and returns the accumulated log text. The steps run
	/// in a fixed order: date fixes, person index, duplicate removal, person ID rewrite, saving,
	/// and missing months. Exceptions are logged with the partial text and rethrown.
	/// </summary>
	private static string BuildDateMaintenanceLog(CongregationDataViewModel data)
	{
		// The context is shared by every delegate below through the scope chain, so all of them
		// see the same view model.
		PublisherReportContext context = new PublisherReportContext();
		context.App = data;
		// The diagnostic operation stays open for the whole pass and is disposed in the outer
		// finally, whether the method returns or throws.
		IDisposable disposable = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280925459));
		try
		{
			// s collects the log lines. flag becomes true only when at least one report is
			// actually removed, and it gates the save step further down.
			string s = string.Empty;
			bool flag = false;
			try
			{
				PersonLookupScope lookup = new PersonLookupScope();
				lookup.Context = context;
				// The reports are copied with ToList before filtering, so removing items from
				// PublisherReports inside the loop does not disturb the enumeration. Only reports
				// passing the access rule in MatchesReport are visited.
				using (IEnumerator<PublisherReport> enumerator = Enumerable.Where(Enumerable.ToList(lookup.Context.App.PublisherReports), new Func<PublisherReport, bool>(lookup.Context.MatchesReport)).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						DateFixScope fix = new DateFixScope();
						fix.Context = lookup;
						fix.Report = enumerator.Current;
						// A report whose date is DateTime.MinValue has no usable date, so it is
						// removed outright instead of repaired.
						if (fix.Report.Date == DateTime.MinValue)
						{
							fix.Removed = false;
							// Dispatcher.Invoke is synchronous, so fix.Removed is already set when
							// the next line reads it.
							Application.Current.Dispatcher.Invoke(new Action(fix.RemoveReport));
							// The line records whether the removal succeeded. Remove reports false
							// when the report is no longer in the collection.
							s = s + StringResolver.GetString(-280916328) + (fix.Removed ? StringResolver.GetString(-280925683) : StringResolver.GetString(-280925489)) + fix.Context.Context.App.GetPersonLabel(fix.Report.PersonID, NameFormat.FullName, false) + StringResolver.GetString(-280927408) + fix.Report.PersonID.ToString() + StringResolver.GetString(-280921940) + Environment.NewLine;
							if (fix.Removed)
							{
								// With no counterpart report, DescribeReportChanges lists every
								// field whose value is not null.
								s += DescribeReportChanges(fix.Report, null);
							}
							// The log payload is produced by CreateResult, so it shows the final
							// Removed value.
							DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.MaintenanceDecision, StringResolver.GetString(-280925459), new Func<object>(fix.CreateResult), true);
							if (fix.Removed)
							{
								flag = true;
							}
						}
						else if (!HelperMethods.HasValidExpiryDate(fix.Report.ExpiryDate))
						{
							// The old value is kept only so the log line can show the before and
							// after expiry dates.
							DateTime? previousExpiry = fix.Report.ExpiryDate;
							// The expiry date is derived from the report's own date rather than
							// copied from anywhere else.
							fix.Report.ExpiryDate = HelperMethods.GetFieldServiceReportExpiryDate(fix.Report.Date);
							string dateFormat = fix.Context.Context.App.Settings.ShortDateFormat;
							// A missing previous expiry is printed as a fixed placeholder string
							// instead of a date.
							s = s + StringResolver.GetString(-280925629) + fix.Context.Context.App.GetPersonLabel(fix.Report.PersonID, NameFormat.FullName, false) + StringResolver.GetString(-280927408) + fix.Report.PersonID.ToString() + StringResolver.GetString(-280947272) + fix.Report.Date.ToString(StringResolver.GetString(-280908459)) + StringResolver.GetString(-280916254) + (previousExpiry?.ToString(dateFormat) ?? StringResolver.GetString(-280947326)) + StringResolver.GetString(-280921399) + fix.Report.ExpiryDate.Value.ToString(dateFormat) + StringResolver.GetString(-280892894) + Environment.NewLine;
						}
					}
				}
				// Each person is indexed under ID and under LegacyPersonID, skipping keys of zero
				// or below. The first person to claim a key keeps it. For example, a person with
				// ID 7 and legacy ID 3 answers to both keys, so a report filed under 3 pairs with
				// person 7.
				lookup.PersonsById = new Dictionary<int, Person>();
				foreach (Person personsList in lookup.Context.App.PersonsList)
				{
					if (personsList.ID > 0 && !lookup.PersonsById.ContainsKey(personsList.ID))
					{
						lookup.PersonsById.Add(personsList.ID, personsList);
					}
					if (personsList.LegacyPersonID > 0 && !lookup.PersonsById.ContainsKey(personsList.LegacyPersonID))
					{
						lookup.PersonsById.Add(personsList.LegacyPersonID, personsList);
					}
				}
				// A fresh snapshot is taken, so reports removed above are no longer present. A
				// pair is kept only when its person was found and the user may edit that person's
				// field service group.
				List<ReportPersonPair<PublisherReport, Person>> list = Enumerable.ToList(Enumerable.Where(Enumerable.Select(Enumerable.ToList(lookup.Context.App.PublisherReports), new Func<PublisherReport, ReportPersonPair<PublisherReport, Person>>(lookup.PairReportWithPerson)), new Func<ReportPersonPair<PublisherReport, Person>, bool>(lookup.Context.HasValidReportPerson)));
				// Grouping uses the resolved person's ID, so a report filed under a legacy ID and
				// one under the current ID with the same date fall into one group. Only groups
				// with more than one report are processed.
				using (List<IGrouping<long, ReportPersonPair<PublisherReport, Person>>>.Enumerator enumerator = Enumerable.ToList(Enumerable.Where(Enumerable.GroupBy(list, new Func<ReportPersonPair<PublisherReport, Person>, long>(DelegateCache.Instance.SelectReportId)), (IGrouping<long, ReportPersonPair<PublisherReport, Person>> day) => Enumerable.Count(day) > 1)).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						DuplicateDayScope dayScope = new DuplicateDayScope();
						dayScope.Scope = lookup;
						dayScope.Group = enumerator.Current;
						dayScope.Summary = new StringBuilder();
						// Aggregate folds the group left to right. Starting from the first report,
						// each next report replaces the current one only when
						// ShouldReplaceDuplicate says so. For reports A, B and C, it compares A
						// with B and then the winner with C. The winner is kept, and Summary
						// collects the decision text.
						dayScope.Excluded = Enumerable.Aggregate(Enumerable.Select(dayScope.Group, new Func<ReportPersonPair<PublisherReport, Person>, PublisherReport>(DelegateCache.Instance.SelectReport)), new Func<PublisherReport, PublisherReport, PublisherReport>(dayScope.ChooseReport));
						DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.MaintenanceDecision, StringResolver.GetString(-280947305), new Func<object>(dayScope.CreateResult), false);
						IEnumerable<PublisherReport> enumerable2 = Enumerable.Select(dayScope.Group, new Func<ReportPersonPair<PublisherReport, Person>, PublisherReport>(DelegateCache.Instance.SelectReport));
						// Every report in the group except the kept one is removed.
						using (List<PublisherReport>.Enumerator enumerator2 = Enumerable.ToList(Enumerable.Where(enumerable2, new Func<PublisherReport, bool>(dayScope.IsNotExcluded))).GetEnumerator())
						{
							while (enumerator2.MoveNext())
							{
								DuplicateReportScope duplicate = new DuplicateReportScope();
								duplicate.Context = dayScope;
								duplicate.Report = enumerator2.Current;
								duplicate.Removed = false;
								Application.Current.Dispatcher.Invoke(new Action(duplicate.RemoveReport));
								// The log line uses the first pair's person name, the kept
								// report's date, and the group size.
								s = s + StringResolver.GetString(-280916328) + (duplicate.Removed ? StringResolver.GetString(-280947417) : StringResolver.GetString(-280947212)) + StringResolver.GetString(-280916254) + Enumerable.First(duplicate.Context.Group).Person.DisplayName + StringResolver.GetString(-280914452) + duplicate.Context.Excluded.Date.ToString(StringResolver.GetString(-280908459)) + StringResolver.GetString(-280947442) + Enumerable.Count(duplicate.Context.Group).ToString() + StringResolver.GetString(-280947432) + Environment.NewLine;
								if (duplicate.Removed)
								{
									// Passing the kept report makes the description compare both
									// reports field by field.
									s += DescribeReportChanges(duplicate.Report, duplicate.Context.Excluded);
								}
								DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.MaintenanceDecision, StringResolver.GetString(-280947305), new Func<object>(duplicate.CreateResult), true);
								if (duplicate.Removed)
								{
									flag = true;
								}
							}
						}
					}
				}
				// The pair list predates duplicate removal, so the Contains check skips duplicates
				// that were just removed. A remaining report whose PersonID differs from its
				// resolved person's ID is rewritten to that ID.
				foreach (ReportPersonPair<PublisherReport, Person> pair in list)
				{
					if (lookup.Context.App.PublisherReports.Contains(pair.PublisherReport) && pair.PublisherReport.PersonID != pair.Person.ID)
					{
						s = s + StringResolver.GetString(-280947389) + pair.Person.DisplayName + StringResolver.GetString(-280914452) + pair.PublisherReport.Date.ToString(StringResolver.GetString(-280908459)) + StringResolver.GetString(-280947581) + pair.PublisherReport.PersonID.ToString() + StringResolver.GetString(-280921399) + pair.Person.ID.ToString() + StringResolver.GetString(-280892894) + Environment.NewLine;
						// The rewrite does not set flag, so a rewrite on its own does not reach
						// the timestamp and sharing step below.
						pair.PublisherReport.PersonID = pair.Person.ID;
					}
				}
				if (flag)
				{
					// The timestamp is set before MarkPublisherReportsDirtyAndShare is called.
					lookup.Context.App.DataTimestamps.PublisherReportsTimestamp = HelperMethods.GetTimestampUtcNow;
					lookup.Context.App.MarkPublisherReportsDirtyAndShare();
					s = s + StringResolver.GetString(-280947484) + Environment.NewLine;
				}
				// The person list is read on the UI thread through the dispatcher.
				List<Person> persons = Application.Current.Dispatcher.Invoke(new Func<List<Person>>(lookup.Context.GetPersonsHere));
				foreach (Person person in persons)
				{
					// Whatever AddMissingPublisherReportMonths returns for each person is appended
					// to the log.
					s += lookup.Context.App.AddMissingPublisherReportMonths(person);
				}
				return s;
			}
			catch (Exception ex)
			{
				// The exception type name is written together with the log built so far. The bare
				// throw then rethrows with the original stack.
				DiagnosticLogger.WriteMaintenanceLog(StringResolver.GetString(-280947489) + ex.GetType().Name + Environment.NewLine + s + Environment.NewLine);
				throw;
			}
		}
		finally
		{
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
	}

	/// <summary>
	/// Runs only the duplicate step, over every report without the access filter. It does no date
	/// fixes, ID rewrites or missing months, and on removal it marks the reports dirty without
	/// setting a timestamp or sharing.
	/// </summary>
	private static string BuildDuplicateMaintenanceLog(CongregationDataViewModel data)
	{
		PersonIndexScope scope = new PersonIndexScope();
		scope.App = data;
		IDisposable disposable = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280947703));
		try
		{
			string s = string.Empty;
			bool flag = false;
			try
			{
				// The index is built with the same rules as in BuildDateMaintenanceLog: keys above
				// zero only, and the first person to claim a key keeps it.
				scope.PersonsById = new Dictionary<int, Person>();
				foreach (Person personsList in scope.App.PersonsList)
				{
					if (personsList.ID > 0 && !scope.PersonsById.ContainsKey(personsList.ID))
					{
						scope.PersonsById.Add(personsList.ID, personsList);
					}
					if (personsList.LegacyPersonID > 0 && !scope.PersonsById.ContainsKey(personsList.LegacyPersonID))
					{
						scope.PersonsById.Add(personsList.LegacyPersonID, personsList);
					}
				}
				// Pairs are kept when a person was found and the date is set. There is no group
				// access check here.
				List<ReportPersonPair<PublisherReport, Person>> list = Enumerable.ToList(Enumerable.Where(Enumerable.Select(Enumerable.ToList(scope.App.PublisherReports), new Func<PublisherReport, ReportPersonPair<PublisherReport, Person>>(scope.PairReportWithPersonAlt)), (ReportPersonPair<PublisherReport, Person> id) => id.Person != null && id.PublisherReport.Date != DateTime.MinValue));
				using (List<IGrouping<long, ReportPersonPair<PublisherReport, Person>>>.Enumerator enumerator = Enumerable.ToList(Enumerable.Where(Enumerable.GroupBy(list, new Func<ReportPersonPair<PublisherReport, Person>, long>(DelegateCache.Instance.SelectReportId)), new Func<IGrouping<long, ReportPersonPair<PublisherReport, Person>>, bool>(DelegateCache.Instance.HasDuplicates))).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						DuplicateDayLogScope group = new DuplicateDayLogScope();
						group.Context = scope;
						group.Group = enumerator.Current;
						group.Names = new StringBuilder();
						// The same left-to-right fold picks the report to keep. Original is the
						// report that survives.
						group.Original = Enumerable.Aggregate(Enumerable.Select(group.Group, (ReportPersonPair<PublisherReport, Person> pub) => pub.PublisherReport), new Func<PublisherReport, PublisherReport, PublisherReport>(group.PickReport));
						DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.MaintenanceDecision, StringResolver.GetString(-280947305), new Func<object>(group.CreateGroupKey), false);
						IEnumerable<PublisherReport> enumerable2 = Enumerable.Select(group.Group, new Func<ReportPersonPair<PublisherReport, Person>, PublisherReport>(DelegateCache.Instance.SelectReport));
						// All reports in the group other than Original are removed.
						using (List<PublisherReport>.Enumerator enumerator2 = Enumerable.ToList(Enumerable.Where(enumerable2, new Func<PublisherReport, bool>(group.IsNotOriginal))).GetEnumerator())
						{
							while (enumerator2.MoveNext())
							{
								DuplicateReportLogScope entry = new DuplicateReportLogScope();
								entry.Scope = group;
								entry.Report = enumerator2.Current;
								entry.Removed = false;
								Application.Current.Dispatcher.Invoke(new Action(entry.RemoveReport));
								s = s + StringResolver.GetString(-280916328) + (entry.Removed ? StringResolver.GetString(-280947417) : StringResolver.GetString(-280947212)) + StringResolver.GetString(-280916254) + Enumerable.First(entry.Scope.Group).Person.DisplayName + StringResolver.GetString(-280914452) + entry.Scope.Original.Date.ToString(StringResolver.GetString(-280908459)) + StringResolver.GetString(-280947442) + Enumerable.Count(entry.Scope.Group).ToString() + StringResolver.GetString(-280947432) + Environment.NewLine;
								if (entry.Removed)
								{
									s += DescribeReportChanges(entry.Report, entry.Scope.Original);
								}
								DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.MaintenanceDecision, StringResolver.GetString(-280947305), new Func<object>(entry.BuildRecord), true);
								if (entry.Removed)
								{
									flag = true;
								}
							}
						}
					}
				}
				if (flag)
				{
					// Only the dirty mark is applied here. The timestamp and sharing used in the
					// full pass are not.
					scope.App.MarkPublisherReportsDirty();
					s = s + StringResolver.GetString(-280947590) + Environment.NewLine;
				}
				return s;
			}
			catch (Exception ex)
			{
				DiagnosticLogger.WriteMaintenanceLog(StringResolver.GetString(-280946719) + ex.GetType().Name + Environment.NewLine + s + Environment.NewLine);
				throw;
			}
		}
		finally
		{
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
	}

	/// <summary>
	/// Describes report as the removed one, compared against other, the kept report, or against
	/// nothing when other is null. Each named field maps to a pair of values, taken first from
	/// report and then from other.
	/// </summary>
	private static string DescribeReportChanges(PublisherReport report, PublisherReport other)
	{
		// Values are boxed as object, and comparisons below use object.Equals, so a value of 5 on
		// both sides counts as equal.
		Dictionary<string, (object, object)> values = new Dictionary<string, (object, object)>
		{
			[StringResolver.GetString(-280946907)] = (report.SharedInMinistry, other?.SharedInMinistry),
			[StringResolver.GetString(-280946884)] = (report.Hours, other?.Hours),
			[StringResolver.GetString(-280946944)] = (report.BibleStudies, other?.BibleStudies),
			[StringResolver.GetString(-280946916)] = (report.Credit, other?.Credit),
			[StringResolver.GetString(-280946845)] = (report.AP, other?.AP),
			[StringResolver.GetString(-280946821)] = (report.Late, other?.Late),
			[StringResolver.GetString(-280946868)] = (report.LateTickedDate, other?.LateTickedDate),
			[StringResolver.GetString(-280947035)] = (report.Remarks, other?.Remarks)
		};
		StringBuilder stringBuilder = new StringBuilder();
		if (other != null)
		{
			// Replays the duplicate decision with other as the kept report and passes the builder
			// as the last argument for its text. The boolean result is not used.
			PublisherReport.ShouldReplaceDuplicate(other, report, null, stringBuilder);
			stringBuilder.AppendLine(StringResolver.GetString(-280947029) + (other.Deleted ? StringResolver.GetString(-280918203) : StringResolver.GetString(-280947066)) + StringResolver.GetString(-280947051) + (report.Deleted ? StringResolver.GetString(-280918203) : StringResolver.GetString(-280947066)) + StringResolver.GetString(-280892894));
		}
		// Only fields whose two values differ are listed. When other is null, every field with a
		// non-null value differs.
		foreach (KeyValuePair<string, (object Item1, object Item2)> item in Enumerable.Where(values, new Func<KeyValuePair<string, (object, object)>, bool>(DelegateCache.Instance.HasDifferentValues)))
		{
			// A null value becomes a placeholder, a bool becomes one of two words, and a DateTime
			// uses a fixed format. Anything else uses ToString with carriage returns and line
			// feeds turned into spaces, so each entry stays on one line.
			string text = ((item.Value.Item1 != null) ? ((item.Value.Item1 is bool) ? (((bool)item.Value.Item1) ? StringResolver.GetString(-280946974) : StringResolver.GetString(-280911312)) : ((!(item.Value.Item1 is DateTime)) ? item.Value.Item1.ToString().Replace('\r', ' ').Replace('\n', ' ') : ((DateTime)item.Value.Item1).ToString(StringResolver.GetString(-280912567)))) : StringResolver.GetString(-280946956));
			string text2 = ((item.Value.Item2 != null) ? ((item.Value.Item2 is bool) ? (((bool)item.Value.Item2) ? StringResolver.GetString(-280946974) : StringResolver.GetString(-280911312)) : ((!(item.Value.Item2 is DateTime)) ? item.Value.Item2.ToString().Replace('\r', ' ').Replace('\n', ' ') : ((DateTime)item.Value.Item2).ToString(StringResolver.GetString(-280912567)))) : StringResolver.GetString(-280946956));
			// The kept-side value is added only when a counterpart exists.
			stringBuilder.AppendLine(StringResolver.GetString(-280910784) + item.Key + StringResolver.GetString(-280947002) + text + StringResolver.GetString(-280946992) + ((other != null) ? (StringResolver.GetString(-280946982) + text2 + StringResolver.GetString(-280947159)) : StringResolver.GetString(-280947151)) + StringResolver.GetString(-280892894));
		}
		// When every field matches the counterpart, an extra closing line is added. This never
		// happens when other is null.
		if (other != null && Enumerable.All(values, new Func<KeyValuePair<string, (object, object)>, bool>(DelegateCache.Instance.HasEqualValues)))
		{
			stringBuilder.AppendLine(StringResolver.GetString(-280947188));
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Holds the view model together with the access filters used by the full pass.
	/// </summary>
	private sealed class PublisherReportContext
	{
		public CongregationDataViewModel App;

		internal bool MatchesReport(PublisherReport report) => AccessRules.CanAccessPublisherReport(App, report);

		/// <summary>
		/// Pairs without a person are rejected before the group access check runs.
		/// </summary>
		internal bool HasValidReportPerson(ReportPersonPair<PublisherReport, Person> pair) => pair.Person != null && AccessRules.CanEditPublisherGroup(App.UserAccess, pair.Person.FieldServiceGroupID);

		internal List<Person> GetPersonsHere() => App.PersonsListHere;
	}

	/// <summary>
	/// PersonsById is assigned after construction, so PairReportWithPerson must not run before the
	/// index is built.
	/// </summary>
	private sealed class PersonLookupScope
	{
		public PublisherReportContext Context;
		public Dictionary<int, Person> PersonsById;

		/// <summary>
		/// A PersonID with no entry in the index yields a pair whose Person is null.
		/// </summary>
		internal ReportPersonPair<PublisherReport, Person> PairReportWithPerson(PublisherReport report) => new ReportPersonPair<PublisherReport, Person>(report, PersonsById.GetValueOrDefault(report.PersonID));
	}

	private sealed class DateFixScope
	{
		public PersonLookupScope Context;
		public PublisherReport Report;
		public bool Removed;

		/// <summary>
		/// Removed takes the result of Remove, which is false when the report is already gone.
		/// </summary>
		internal void RemoveReport() => Removed = Context.Context.App.PublisherReports.Remove(Report);

		internal object CreateResult() => new { Report.ID, Report.PersonID, Report.Date, Deleted = Removed };
	}

	private sealed class DuplicateDayScope
	{
		public PersonLookupScope Scope;
		public IGrouping<long, ReportPersonPair<PublisherReport, Person>> Group;
		public StringBuilder Summary;
		public PublisherReport Excluded;

		/// <summary>
		/// On a tie, the report already kept stays, so earlier reports win unless
		/// ShouldReplaceDuplicate returns true.
		/// </summary>
		internal PublisherReport ChooseReport(PublisherReport kept, PublisherReport next) => PublisherReport.ShouldReplaceDuplicate(kept, next, Summary, null) ? next : kept;

		internal object CreateResult() => new { DuplicateGroupProblem = Group.Key, Decision = Summary.ToString() };

		/// <summary>
		/// Used to select every report in the group other than Excluded, which is the one the fold
		/// chose to keep.
		/// </summary>
		internal bool IsNotExcluded(PublisherReport report) => report != Excluded;
	}

	private sealed class DuplicateReportScope
	{
		public DuplicateDayScope Context;
		public PublisherReport Report;
		public bool Removed;

		internal void RemoveReport() => Removed = Context.Scope.Context.App.PublisherReports.Remove(Report);

		/// <summary>
		/// The log record includes a capture of the kept report next to the removed one.
		/// </summary>
		internal object CreateResult() => new { Report.ID, Report.PersonID, Report.Date, Kept = DiagnosticLogHelper.Capture(Context.Excluded, 0), Deleted = Removed };
	}

	private sealed class PersonIndexScope
	{
		public CongregationDataViewModel App;
		public Dictionary<int, Person> PersonsById;

		/// <summary>
		/// Behaves the same way as PairReportWithPerson but reads the index from this scope.
		/// </summary>
		internal ReportPersonPair<PublisherReport, Person> PairReportWithPersonAlt(PublisherReport report) => new ReportPersonPair<PublisherReport, Person>(report, PersonsById.GetValueOrDefault(report.PersonID));
	}

	private sealed class DuplicateDayLogScope
	{
		public PersonIndexScope Context;
		public IGrouping<long, ReportPersonPair<PublisherReport, Person>> Group;
		public StringBuilder Names;
		public PublisherReport Original;

		/// <summary>
		/// Follows the same rule as ChooseReport: the next report wins only when
		/// ShouldReplaceDuplicate returns true.
		/// </summary>
		internal PublisherReport PickReport(PublisherReport kept, PublisherReport next) => PublisherReport.ShouldReplaceDuplicate(kept, next, Names, null) ? next : kept;

		internal object CreateGroupKey() => new { DuplicateGroupProblem = Group.Key, Decision = Names.ToString() };

		/// <summary>
		/// Selects the group's reports that are not the surviving Original.
		/// </summary>
		internal bool IsNotOriginal(PublisherReport report) => report != Original;
	}

	private sealed class DuplicateReportLogScope
	{
		public DuplicateDayLogScope Scope;
		public PublisherReport Report;
		public bool Removed;

		internal void RemoveReport() => Removed = Scope.Context.App.PublisherReports.Remove(Report);

		/// <summary>
		/// Records the removed report, the captured surviving report, and whether the removal
		/// succeeded.
		/// </summary>
		internal object BuildRecord() => new { Report.ID, Report.PersonID, Report.Date, Kept = DiagnosticLogHelper.Capture(Scope.Original, 0), Deleted = Removed };
	}

	/// <summary>
	/// The filters and selectors of this class that need nothing but their argument.
	/// </summary>
	private sealed class DelegateCache
	{
		/// <summary>
		/// The methods hold no state, so a single shared instance serves every caller.
		/// </summary>
		public static readonly DelegateCache Instance = new DelegateCache();

		/// <summary>
		/// The key comes from the report date and the resolved person's ID, not from the report's
		/// own PersonID.
		/// </summary>
		internal long SelectReportId(ReportPersonPair<PublisherReport, Person> pair) => PublisherReport.GetPublisherReportID(pair.PublisherReport.Date, pair.Person.ID);

		internal PublisherReport SelectReport(ReportPersonPair<PublisherReport, Person> pair) => pair.PublisherReport;

		/// <summary>
		/// A group needs at least two members to count as having duplicates.
		/// </summary>
		internal bool HasDuplicates(IGrouping<long, ReportPersonPair<PublisherReport, Person>> group) => Enumerable.Count(group) > 1;

		/// <summary>
		/// The static Equals treats two nulls as equal and a null paired with a value as different.
		/// </summary>
		internal bool HasDifferentValues(KeyValuePair<string, (object, object)> item) => !Equals(item.Value.Item1, item.Value.Item2);

		internal bool HasEqualValues(KeyValuePair<string, (object, object)> item) => Equals(item.Value.Item1, item.Value.Item2);

		internal IEnumerable<PublicSpeakerRequestApproval> SelectApprovals(PublicSpeakerRequest request) => request.PublicSpeakerRequestApprovals;

		internal bool IsApprovalConfirmed(PublicSpeakerRequestApproval approval) => approval.Status == PublicSpeakerRequestApprovalStatuses.Confirmed;

		/// <summary>
		/// Drops the time of day, so approvals on the same calendar day compare equal.
		/// </summary>
		internal DateTime SelectApprovalDate(PublicSpeakerRequestApproval approval) => approval.Date.Date;

		/// <summary>
		/// A duty date of DateTime.MinValue counts as unset.
		/// </summary>
		internal bool IsUnsetDate(Duty duty) => duty.Date == DateTime.MinValue;

		/// <summary>
		/// Returns true when the meeting's expiry date fails HasValidExpiryDate.
		/// </summary>
		internal bool IsExpiredMeeting(FieldServiceMeeting meeting) => !HelperMethods.HasValidExpiryDate(meeting.ExpiryDate);

		/// <summary>
		/// Returns true when the reservation's expiry date fails HasValidExpiryDate.
		/// </summary>
		internal bool IsExpiredReservation(PublicWitnessingReservation reservation) => !HelperMethods.HasValidExpiryDate(reservation.ExpiryDate);
	}
}
