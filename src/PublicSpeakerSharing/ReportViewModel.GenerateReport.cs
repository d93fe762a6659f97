/*
 * Builds one report document from a chosen template. GenerateReport first checks that the selected
 * template file exists and prepares shared state on appContext. It then switches on
 * SelectedReportType and calls a dedicated exporter with the view model's current options, the
 * template path, the output path and the export format. Most exporters are called directly, but
 * the graph-bearing variants and the circuit overseer report run on the UI thread through the
 * nested ReportGenerator, which holds the run's path, format and single Succeeded flag. Exporters
 * that return a tuple also replace appContext.pendingIds with the ids they hand back.
 */
using System.Linq;

namespace PublicSpeakerSharing
{
	internal sealed partial class ReportViewModel : MicroMvvm.ObservableObject
	{
		/// <summary>
		/// Reset to false at the start of every GenerateReport call. It is set true only when one
		/// of the two publisher-card exports (S21PublisherCards or S21PublisherCardsForCO) reports
		/// failure, so after a run it describes that run's card export and nothing earlier.
		/// </summary>
		private bool cardsExportFailed;

		/// <summary>
		/// Carries one run's output path, format and result, so the report methods run on the UI
		/// thread through the Dispatcher can set the same result as GenerateReport reads.
		/// </summary>
		private sealed class ReportGenerator
		{
			/// <summary>
			/// The view model whose report methods and SelectedPublicSpeakerCongregationID the
			/// forwarding members use. Each forwarder dereferences it, so it must be assigned
			/// before any of them is invoked; GenerateReport does this right after construction.
			/// </summary>
			public ReportViewModel Owner;

			/// <summary>
			/// Copied from GenerateReport's outputPath before the switch. Exporter calls made
			/// directly and those forwarded through the Dispatcher both read the path from here, so
			/// the two routes write to the same destination.
			/// </summary>
			public string OutputPath;

			/// <summary>
			/// Export format for this run, set once next to OutputPath and passed unchanged to
			/// whichever exporter the switch selects.
			/// </summary>
			public NWS_Desktop.UI_Objects.Enums.ExportFormat Format;

			/// <summary>
			/// Outcome of the run. GenerateReport writes it directly for the exporters it calls
			/// itself, and the forwarders write it when they run through the Dispatcher.
			/// GenerateReport returns this value at the end, so it stays false whenever no branch
			/// assigns it.
			/// </summary>
			public bool Succeeded;

			/// <summary>
			/// Forwards to the owner's attendance report with this run's path and format and
			/// records the boolean result. It is wrapped in an Action and invoked on the UI thread
			/// only when IncludeGraphs is set for S88MeetingAttendanceRecord.
			/// </summary>
			internal void GenerateMeetingAttendanceReport() => Succeeded = Owner.GenerateMeetingAttendanceReport(OutputPath, Format);

			/// <summary>
			/// Same pattern for the congregation field service summary. It is used only by the
			/// IncludeGraphs branch of CongregationFieldServiceSummary and stores the owner's
			/// result in Succeeded.
			/// </summary>
			internal void GenerateMonthlyReport() => Succeeded = Owner.GenerateMonthlyReport(OutputPath, Format);

			/// <summary>
			/// Same pattern for territory coverage, used only by the IncludeGraphs branch of
			/// TerritoryCoverage.
			/// </summary>
			internal void GenerateTerritoryReport() => Succeeded = Owner.GenerateTerritoryReport(OutputPath, Format);

			/// <summary>
			/// Forwarder for the circuit overseer report. Unlike the three above, it is used
			/// without any IncludeGraphs check, because that case always goes through the
			/// Dispatcher.
			/// </summary>
			internal void GenerateCircuitOverseerReport() => Succeeded = Owner.GenerateCircuitOverseerReport(OutputPath, Format);

			/// <summary>
			/// Runs the owner's missing-template message through the Dispatcher. It does not touch
			/// Succeeded, so a run without a usable template returns the false set earlier.
			/// </summary>
			internal void ShowMissingTemplateError() => Owner.ShowMissingTemplateError();

			/// <summary>
			/// Predicate for Where over PublicSpeakerCongregationsWithSelf in the
			/// PublicSpeakersList case. It keeps congregations whose ID equals the owner's
			/// SelectedPublicSpeakerCongregationID, read at the moment each item is tested.
			/// </summary>
			internal bool IsSelectedCongregation(NWS_Desktop.Models.PublicSpeakerCongregation a) => a.ID == Owner.SelectedPublicSpeakerCongregationID;

			/// <summary>
			/// Same comparison, used with FirstOrDefault over PublicSpeakerCongregationsList in the
			/// PublicSpeakersExchangeSummary case, where only the first match is taken.
			/// </summary>
			internal bool IsSelectedCongregationAlternate(NWS_Desktop.Models.PublicSpeakerCongregation a) => a.ID == Owner.SelectedPublicSpeakerCongregationID;

			/// <summary>
			/// Same comparison, used with Where over PublicSpeakerCongregationsList in the
			/// PublicSpeakersExchangeHistory case.
			/// </summary>
			internal bool IsSelectedCongregationSecondary(NWS_Desktop.Models.PublicSpeakerCongregation a) => a.ID == Owner.SelectedPublicSpeakerCongregationID;
		}

		/// <summary>
		/// Writes the selected report to outputPath in the given format and returns the exporter's
		/// success flag. cancellationToken reaches only the PublicTalkOutlineAvailability exporter;
		/// no other case receives it. Side effects on the view model include saving the template
		/// name and resetting appContext.pendingIds and pendingNames. It may also switch off
		/// SeparateByGroup, IncludeSpiritual or IncludeAssign.
		/// </summary>
		private bool GenerateReport(string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat format, System.Threading.CancellationToken cancellationToken)
		{
			// A new holder is created for each call, so a result left by an earlier run cannot
			// carry into this one.
			ReportViewModel.ReportGenerator generator = new ReportViewModel.ReportGenerator();
			generator.Owner = this;
			generator.OutputPath = outputPath;
			generator.Format = format;
			// Cleared before anything else, including the template check, so a card failure from
			// an earlier call is never reported for this one.
			cardsExportFailed = false;
			// Receives the (success, ids) pair from exporters that return one. Each case that uses
			// it assigns it before reading Item1 and Item2.
			System.ValueTuple<bool, System.Collections.Generic.List<int>> result;
			// Read only by the GroupFieldServiceSummary case.
			NWS_Desktop.Models.FieldServiceGroup group;
			// The print list is refreshed from the current selection only when something is
			// selected. When SelectedPersonObjects is empty, SelectedPersonsToPrint keeps whatever
			// it held before, and the person-based exporters below receive that.
			if (SelectedPersonObjects.Count > 0)
            {
				// Cleared before the copy so the list mirrors the current selection exactly. For
				// example, a previous list of A, B and a current selection of B, C yields B, C,
				// not A, B, B, C.
				SelectedPersonsToPrint.Clear();

                foreach (NWS_Desktop.Models.Person person in SelectedPersonObjects)
                {
					SelectedPersonsToPrint.Add(person);
				}
			}
			// Same refresh rule for territories. An empty SelectedTerritoryObjects leaves
			// SelectedTerritorysToPrint unchanged, and the territory-card cases read that list.
			if (SelectedTerritoryObjects.Count > 0)
            {
				SelectedTerritorysToPrint.Clear();

                foreach (NWS_Desktop.Models.Territory territory in SelectedTerritoryObjects)
                {
					SelectedTerritorysToPrint.Add(territory);
				}
			}
			// Default outcome. It remains false when the template check fails or when
			// SelectedReportType matches none of the cases.
			generator.Succeeded = false;
			// A template is usable only when one is selected, its path is not blank and the file
			// exists on disk right now. If any of these fails, every exporter is skipped and the
			// missing-template error is shown instead.
			if (SelectedTemplate != null && !string.IsNullOrWhiteSpace(SelectedTemplate.FilePath) && System.IO.File.Exists(SelectedTemplate.FilePath))
			{
				// Stored before the export runs, so the template name is saved even if the export
				// then fails.
				SaveLastFileName(SelectedTemplate.Name);
				// Both lists are replaced with new empty ones on every run that passes the
				// template check. Cases returning a tuple replace pendingIds again with the
				// exporter's ids; other cases leave it empty. pendingNames is not filled anywhere
				// in this method.
				appContext.pendingIds = new System.Collections.Generic.List<int>();
				appContext.pendingNames = new System.Collections.Generic.List<string>();
				// When only a single group is selected or CanSeparateByGroup is false, the option
				// is forced off. This assigns the property itself, so the lowered value persists
				// after the run, and the person-based exporters below read it.
				if (appContext.IsSingleGroupSelected || !CanSeparateByGroup)
				{
					SeparateByGroup = false;
				}
				// Each case builds its exporter with appContext, passes the relevant options plus
				// template path, output path and format, and stores the success flag. Where a name
				// format is passed, it is the settings index cast to NameFormat. A report type
				// with no case leaves Succeeded false.
				switch (SelectedReportType)
				{
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.WeeklyOverview:
					{
						// Only the weeks marked IsSelected are exported, in their order within
						// Weeks. This case and LifeAndMinistrySchedule pass the whole
						// SelectedTemplate object rather than its FilePath.
						result = new ServiceSchedulePrinter(appContext).PrintWeeklyOverview(SelectedLanguageGroup, Weeks.Where((ServiceWeek week) => week.IsSelected).ToList(), IncludeFieldService, IncludeAddresses, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						// The printer's ids replace the empty list created above. Every
						// tuple-returning exporter in this switch is followed by the same two
						// assignments.
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.FieldServiceGroups:
					{
						// The view model's grouping and include flags are passed straight through;
						// unlike the person-based reports, no person selection is given to this
						// exporter.
						generator.Succeeded = new FieldServiceReportBuilder2(appContext).PrintFieldServiceReport(GroupByFamily, IncludeTotals, IncludeFieldServiceMeetings, IncludeAddresses, IncludePrivilegeTags, ShowUnassigned, ShowFamilyHeadsOnly, IncludeInactive, IncludeChildren, IncludeCLMStudents, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.OtherGroups:
					{
						generator.Succeeded = new OtherGroupsDocumentWriter(appContext).ExportOtherGroupsDocument((NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.CongregationAnnouncements:
					{
						generator.Succeeded = new AnnouncementDocumentExporter(appContext).ExportAnnouncements(SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						// The diagnostics flag is set once the export has been attempted, whatever
						// its result.
						appContext.DiagnosticsReport.CongregationAnnouncements = true;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.CongregationEvents:
					{
						generator.Succeeded = new EventDocumentExporter(appContext).TryExportEvents(SelectedStartMonth, SelectedEndMonth, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						// Like the announcements flag, this is set regardless of whether the
						// export succeeded.
						appContext.DiagnosticsReport.CongregationEvents = true;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.CongregationSummary:
					{
						generator.Succeeded = new CongregationSummaryReport(appContext).ExportReport(SelectedMonth, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.CongregationResponsibilities:
					{
						generator.Succeeded = new AssignmentDocumentExporter(appContext).ExportAssignmentsDocument((NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.S88MeetingAttendanceRecord:
					{
						// With graphs, the owner's attendance method runs on the UI thread.
						// Dispatcher.Invoke blocks until the delegate returns, so
						// generator.Succeeded is already set when this method reads it at the end.
						if (IncludeGraphs)
						{
							System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(generator.GenerateMeetingAttendanceReport));
						}
						else
						{
							// Without graphs, the writer is called here directly with two empty
							// byte arrays in its byte-array parameters. The year passed is the
							// first one in YearsList marked IsSelected, or null when none is
							// selected.
							generator.Succeeded = new AttendanceReportWriter(appContext).FillAttendanceDocument(SelectedMeetingAttendanceType, SelectedLanguageGroup, YearsList.FirstOrDefault((ServiceYear year) => year.IsSelected), new byte[0], new byte[0], CombinedMeetingAttendance, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						}
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.LiteratureRequests:
					{
						generator.Succeeded = new LiteratureExporter(appContext).ExportLiteratureRequests((NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.LiteratureRequestsRecurring:
					{
						generator.Succeeded = new LiteratureReportBuilder(appContext).GenerateLiteratureDocument((NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.AllAssignmentsAndDutiesByPerson:
					{
						// Receives SelectedPersonsToPrint itself rather than a ToList copy,
						// together with the start-to-end month range and SendIndividually.
						result = new PersonDocumentExporter2(appContext).ExportPersonDocuments(SelectedPersonsToPrint, SelectedStartMonth, SelectedEndMonth, SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.S10CongregationAnalysisReport:
					{
						// Receives SelectedYear as an object, whereas the maintenance cases
						// further down take only SelectedYear.Number.
						generator.Succeeded = new CongregationReportGenerator(appContext).GenerateReport(SelectedYear, IncludeCustomMeetingAttendance, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					// Only the years marked IsSelected are converted into new Models.Year objects
					// carrying Number and IsSelected. The exporter therefore receives these new
					// objects rather than the ServiceYear items themselves.
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.S21PublisherCards:
					{
						// Cards are ordered by reversed full name so multi-person output comes out in a stable
						// alphabetical order, whatever order the people were selected in.
						result = new FieldServiceReportExporter(appContext).GeneratePersonDocuments(SelectedPersonsToPrint.OrderBy((NWS_Desktop.Models.Person person) => person.FullNameReverse).ToList(), YearsList.Where((ServiceYear year) => year.IsSelected).Select((ServiceYear year) => new NWS_Desktop.Models.Year { Number = year.Number, IsSelected = year.IsSelected }).ToList(), (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, CombineInto1File, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						// In addition to copying the ids, the card cases record failure in
						// cardsExportFailed as the negation of the success flag. A successful run
						// leaves it at the false set at the top.
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						cardsExportFailed = !generator.Succeeded;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.S21PublisherCardsForCO:
					{
						// The CO variant takes no person or year selection, only the name format,
						// CombineInto1File and the template. It records failure in
						// cardsExportFailed in the same way.
						generator.Succeeded = new FieldServiceReportExporter(appContext).GenerateCongregationDocuments((NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, CombineInto1File, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						cardsExportFailed = !generator.Succeeded;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.CongregationFieldServiceSummary:
					{
						// The graph variant goes through GenerateMonthlyReport on the UI thread;
						// the branch without graphs passes an empty byte array to the exporter
						// instead.
						if (IncludeGraphs)
						{
							System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(generator.GenerateMonthlyReport));
						}
						else
						{
							generator.Succeeded = new FieldServiceReportExporter3(appContext).ExportReport(SelectedMonth, new byte[0], SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						}
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.GroupFieldServiceSummary:
					{
						// Fallback group with ID 0, for when the index does not point at an
						// existing group. ElementAtOrDefault returns null for an index outside the
						// list, including a negative one. So with three groups and
						// SelectedFieldServiceGroupIndex 5, the writer receives this ID-0 group.
						group = new NWS_Desktop.Models.FieldServiceGroup{ID = 0};
						if (appContext.FieldServiceGroupsList.ElementAtOrDefault(SelectedFieldServiceGroupIndex) != null)
						{
							group = group = appContext.FieldServiceGroupsList.ElementAtOrDefault(SelectedFieldServiceGroupIndex);
						}
						// SelectedMonth and the resolved group, which is either a real entry or
						// the ID-0 fallback, are the only selection inputs here.
						generator.Succeeded = new FieldServiceReportWriter(appContext).ExportReport(SelectedMonth, group, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PublishersFieldServiceSummary:
					{
						// Gets a ToList snapshot of SelectedPersonsToPrint, the result of
						// BuildFilterDescription(true), and SeparateByGroup as possibly lowered
						// before the switch.
						result = new FieldServiceReportBuilder(appContext).GenerateServiceReport(SelectedMonth, SelectedPersonsToPrint.ToList(), BuildFilterDescription(true), SeparateByGroup, SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.JWOrgSummary:
					{
						generator.Succeeded = new ReportExporter(appContext).ExportReport(SelectedMonth, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.GroupFieldServiceReportsCollection:
					{
						result = new FieldServiceReportGenerator(appContext).GenerateGroupReports(SelectedMonth, SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.MissingReports:
					{
						// This report is driven by flags only (OnePagePerGroup, IncludeInactive,
						// SendIndividually) and takes no person list, so the person selection has
						// no effect on it.
						result = new MissingReportsExporter(appContext).GenerateReports(OnePagePerGroup, IncludeInactive, SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.Pioneers:
					{
						generator.Succeeded = new PioneerReportBuilder(appContext).GenerateReport(SelectedMonth, ShowDetails, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.RegularPioneerHours:
					{
						generator.Succeeded = new ServiceReportExporter(appContext).ExportReport(SelectedYear, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.Baptized1Year:
					{
						generator.Succeeded = new BaptismListExporter(appContext).ExportBaptismList((NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonList:
					{
						generator.Succeeded = new PersonListExporter(appContext).ExportPersonDocument(SelectedPersonsToPrint.ToList(), BuildFilterDescription(true), IncludePrivilegeTags, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonContactInformation:
					{
						result = new FamilyFilters(appContext).ExportContactInformation(SelectedPersonsToPrint.ToList(), BuildFilterDescription(true), SeparateByGroup, GroupByFamily, SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonDetailedInformation:
					{
						// When the user's access to spiritual or assignment details is None, the
						// matching include flag is forced off before export. These assign the
						// view-model properties, so the options stay off after the run and not
						// just for this export.
						if (appContext.UserAccess.PersonSpiritualAccess == NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.None)
						{
							IncludeSpiritual = false;
						}
						if (appContext.UserAccess.PersonAssignAccess == NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.None)
						{
							IncludeAssign = false;
						}
						generator.Succeeded = new PersonDocumentExporter(appContext).ExportPersons(SelectedPersonsToPrint.ToList(), IncludeSpiritual, IncludeAssign, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonInformationCheck:
					{
						// Receives the snapshot of selected persons; with SendIndividually the
						// exporter hands back ids that become the new pendingIds.
						result = new ContactDetailsFormatter(appContext).ExportInformationCheck(SelectedPersonsToPrint.ToList(), SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonsMissingInformation:
					{
						generator.Succeeded = new MissingInformationReport(appContext).TryExportReport((NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.EmergencyContactList:
					{
						result = new ContactSheetBuilder(appContext).BuildContactSheet(SelectedPersonsToPrint.ToList(), IncludeCoordinates, BuildFilterDescription(true), (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SeparateByGroup, GroupByFamily, SendIndividually, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.EmergencyContactListCondensed:
					{
						// Unlike the full emergency contact list, this condensed exporter returns
						// only a boolean, so pendingIds stays at the empty list created before the
						// switch.
						generator.Succeeded = new EmergencyContactFormatter(appContext).ExportCondensedList(SelectedPersonsToPrint.ToList(), IncludeCoordinates, BuildFilterDescription(true), (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SeparateByGroup, GroupByFamily, IncludeAddresses, ShowEmergencyNotes, ShowFirstEmergencyContactOnly, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonsSpiritualSummary:
					{
						result = new PersonsDocumentBuilder(appContext).BuildPersonsDocument(SelectedPersonsToPrint.ToList(), BuildFilterDescription(true), SeparateByGroup, GroupByFamily, SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonAwayPeriods:
					{
						result = new AwayReportBuilder(appContext).GenerateAwayReport(SelectedPersonsToPrint.ToList(), ShowAwayPeriodConflicts, BuildFilterDescription(true), SeparateByGroup, GroupByFamily, SendIndividually, UseShortDateFormat, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.LastVisited:
					{
						result = new GroupDocumentExporter(appContext).GenerateGroupDocuments(SelectedPersonsToPrint.ToList(), BuildFilterDescription(true), SeparateByGroup, SendIndividually, UseShortDateFormat, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.NWPAppPersons:
					{
						result = new GroupDocumentExporter2(appContext).ExportGroupDocument(SelectedPersonsToPrint.ToList(), BuildFilterDescription(true), SeparateByGroup, SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonsWithPrintedPublications:
					{
						generator.Succeeded = new PublicationReportExporter(appContext).ExportReport(GroupByFieldServiceGroup, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PersonsWithKingdomHallKey:
					{
						generator.Succeeded = new KingdomHallKeyReportExporter(appContext).ExportKingdomHallKeys((NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.CongregationResponsibilitiesByPerson:
					{
						// This is the only case that calls BuildFilterDescription with false;
						// every other caller in this switch passes true.
						generator.Succeeded = new ScheduleDocumentExporter(appContext).ExportScheduleDocument(SelectedPersonsToPrint.ToList(), BuildFilterDescription(false), IncludeGroupResponsibilities, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.UserAccess:
					{
						generator.Succeeded = new ScheduleExporter(appContext).ExportDocument((NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.ApprovedAssignmentsAndDutiesByPerson:
					{
						generator.Succeeded = new FieldServiceDocumentWriter(appContext).ExportAssignmentsDocument(SelectedPersonsToPrint.ToList(), BuildFilterDescription(true), SeparateByGroup, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.LifeAndMinistrySchedule:
					{
						// Like WeeklyOverview, this passes the SelectedTemplate object, not its
						// path, together with the selected weeks in Weeks order.
						result = new DocumentTableValidator(appContext).ExportLifeAndMinistrySchedule(SelectedLanguageGroup, Weeks.Where((ServiceWeek week) => week.IsSelected).ToList(), (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.ChairmanOutline:
					{
						result = new PrintCheckDialogHelper(appContext).ExportChairmanOutline(SelectedLanguageGroup, Weeks.Where((ServiceWeek week) => week.IsSelected).ToList(), SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.AssignmentSlips:
					{
						// SelectedSlipOption is cast to AssignmentSlipOption in the same way the
						// settings index is cast to NameFormat.
						result = new ReportBuilder(appContext).ExportAssignmentSlips(SelectedLanguageGroup, Weeks.Where((ServiceWeek week) => week.IsSelected).ToList(), (NWS_Desktop.UI_Objects.Enums.AssignmentSlipOption)SelectedSlipOption, ShowContactDetails, SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.SchoolWorksheets:
					{
						result = new GroupSchoolResolver(appContext).ExportSchoolWorksheets(SelectedLanguageGroup, Weeks.Where((ServiceWeek week) => week.IsSelected).ToList(), SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.ApprovedCLMAssignmentsByPerson:
					{
						generator.Succeeded = new ServiceReportExporter2(appContext).ExportAssignmentsDocument(SelectedPersonsToPrint.ToList(), BuildFilterDescription(true), SeparateByGroup, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.SchoolUsageHistory:
					{
						generator.Succeeded = new ScheduleDocumentExporter2(appContext).ExportSchedule(SelectedStartMonth, SelectedEndMonth, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.NonSchoolUsageHistory:
					{
						generator.Succeeded = new ScheduleExporter4(appContext).ExportScheduleDocument(SelectedStartMonth, SelectedEndMonth, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.LocalNeeds:
					{
						generator.Succeeded = new ScheduleDocumentExporter5(appContext).ExportScheduleDocument((NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicTalkSchedule:
					{
						// The template path selects the layout. If it contains the resource string
						// looked up here, the list exporter runs; otherwise the table exporter
						// runs. Both receive the same arguments.
						if (SelectedTemplate.FilePath.Contains(ResourceStrings.GetString(-280855439)))
						{
							generator.Succeeded = new WeekendScheduleEditor(appContext).ExportPublicTalkScheduleList(SelectedLanguageGroup, SelectedStartMonth, SelectedEndMonth, ShowOutlineNumbers, IncludeHospitality, IncludeAwaySpeakers, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						}
						else
						{
							generator.Succeeded = new WeekendScheduleEditor(appContext).ExportPublicTalkScheduleTable(SelectedLanguageGroup, SelectedStartMonth, SelectedEndMonth, ShowOutlineNumbers, IncludeHospitality, IncludeAwaySpeakers, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						}
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicTalkAssignments:
					{
						// The month range and SendIndividually drive this export; its returned ids
						// replace pendingIds as in the other tuple cases.
						result = new PublicTalkDocumentExporter(appContext).BuildPublicTalkDocument(SelectedStartMonth, SelectedEndMonth, SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.AwayPublicTalksList:
					{
						result = new AwayTalkScheduleExporter(appContext).SaveAwayTalkSchedule(ShowContactDetails, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicSpeakersList:
					{
						// Starts as the congregations whose ID equals the selected ID, filtered by
						// the generator's predicate and materialised with ToList into the
						// speakerCongregations member.
						speakerCongregations = appContext.PublicSpeakerCongregationsWithSelf.Where(generator.IsSelectedCongregation).ToList();
						// When the selected ID equals the resource string checked here, the filter
						// result is discarded. The whole PublicSpeakerCongregationsWithSelf
						// collection is then assigned directly, without a ToList call.
						if (SelectedPublicSpeakerCongregationID == ResourceStrings.GetString(-280824177))
						{
							speakerCongregations = appContext.PublicSpeakerCongregationsWithSelf;
						}
						generator.Succeeded = new PublicSpeakerDocumentExporter(appContext).ExportSpeakerSchedule(speakerCongregations, IncludeLocalSpeakers, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicSpeakersAvailability:
					{
						// Only the date of SelectedMonth is passed, along with
						// IncludeLocalSpeakers.
						generator.Succeeded = new PublicTalkOutlineExporter(appContext).ExportPublicSpeakersOutline(SelectedMonth.Date, IncludeLocalSpeakers, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.UpcomingPublicSpeakers:
					{
						// VisitingSpeakersOnly narrows the export; the start and end months bound
						// it.
						result = new UpcomingPublicSpeakersReport(appContext).Export(SelectedStartMonth, SelectedEndMonth, VisitingSpeakersOnly, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.VisitingSpeakerInvitations:
					{
						// Both the online meeting details and the other speakers options are
						// passed through unchanged from the view model.
						result = new VisitingSpeakerInvitationBuilder(appContext).CreateInvitations(SelectedStartMonth, SelectedEndMonth, IncludeOnlineMeetingDetails, IncludeOtherSpeakers, SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicTalkHistory:
					{
						generator.Succeeded = new AssignmentFilter(appContext).ExportPublicTalkHistory(SelectedLanguageGroup, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicTalkHistoryByPerson:
					{
						// Receives the selected persons snapshot and returns ids like the other
						// per-person exports.
						result = new PublicTalkHistoryExporter(appContext).ExportHistory(SelectedPersonsToPrint.ToList(), SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicSpeakersExchangeSummary:
					{
						// FirstOrDefault yields null when no congregation in
						// PublicSpeakerCongregationsList has the selected ID, and that null is
						// passed on to the report generator.
						NWS_Desktop.Models.PublicSpeakerCongregation selectedCongregation = appContext.PublicSpeakerCongregationsList.FirstOrDefault(generator.IsSelectedCongregationAlternate);
						result = new PublicSpeakerReportGenerator(appContext).GeneratePublicSpeakerReport(selectedCongregation, ShowContactDetails, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicSpeakersExchangeHistory:
					{
						// This filters PublicSpeakerCongregationsList, not the WithSelf collection
						// used for PublicSpeakersList. With the same all-congregations value, the
						// filter is replaced by a ToList copy of the whole list.
						speakerCongregations = appContext.PublicSpeakerCongregationsList.Where(generator.IsSelectedCongregationSecondary).ToList();
						if (SelectedPublicSpeakerCongregationID == ResourceStrings.GetString(-280824177))
						{
							speakerCongregations = appContext.PublicSpeakerCongregationsList.ToList();
						}
						// FutureDatesOnly is the only option besides the congregation list; no
						// name format is passed.
						result = new PublicSpeakerExchangeReport(appContext).Generate(speakerCongregations, FutureDatesOnly, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicTalkOutlineAvailability:
					{
						// This is the only call in the method that receives cancellationToken;
						// every other case runs without it.
						generator.Succeeded = new PublicTalkOutlineExporter2(appContext).ExportOutline(SelectedCircuitID, SelectedTemplate.FilePath, generator.OutputPath, generator.Format, cancellationToken);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.WeekendAssignmentsPersonList:
					{
						generator.Succeeded = new WeekendAssignmentExporter(appContext).SaveAssignmentDocument((NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.FieldServiceSchedule:
					{
						// Three template layouts are chosen by substring of the template path. The
						// first gets the selected weeks sorted by Date, the second gets
						// SelectedMonth with null weeks, and any other template gets the sorted
						// weeks with a null month. The checks run in this order, so a path
						// containing both strings takes the first branch.
						if (SelectedTemplate.FilePath.Contains(ResourceStrings.GetString(-280862698)))
						{
							result = new MeetingScheduleWriter(appContext).ExportWeeklySchedule(Weeks.Where((ServiceWeek week) => week.IsSelected).OrderBy((ServiceWeek week) => week.Date).ToList(), IncludeTerritories, IncludeAddresses, SimplifyGroupArrangements, HideGroupArrangements, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
							generator.Succeeded = result.Item1;
							appContext.pendingIds = result.Item2;
						}
						else if (SelectedTemplate.FilePath.Contains(ResourceStrings.GetString(-280703870)))
						{
							result = new MeetingScheduleWriter(appContext).ExportSchedule(SelectedMonth, null, IncludeTerritories, IncludeAddresses, SimplifyGroupArrangements, HideGroupArrangements, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
							generator.Succeeded = result.Item1;
							appContext.pendingIds = result.Item2;
						}
						else
						{
							result = new MeetingScheduleWriter(appContext).ExportSchedule(null, Weeks.Where((ServiceWeek week) => week.IsSelected).OrderBy((ServiceWeek week) => week.Date).ToList(), IncludeTerritories, IncludeAddresses, SimplifyGroupArrangements, HideGroupArrangements, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
							generator.Succeeded = result.Item1;
							appContext.pendingIds = result.Item2;
						}
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicWitnessingSchedule:
					{
						// Same three-way choice by template path for public witnessing, with its
						// own second substring. As with the field service schedule, weeks are
						// sorted by Date before export.
						if (SelectedTemplate.FilePath.Contains(ResourceStrings.GetString(-280862698)))
						{
							result = new PublicWitnessingScheduleDocument(appContext).GenerateWeeklyScheduleDocument(Weeks.Where((ServiceWeek week) => week.IsSelected).OrderBy((ServiceWeek week) => week.Date).ToList(), ShowReservedShiftsOnly, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
							generator.Succeeded = result.Item1;
							appContext.pendingIds = result.Item2;
						}
						else if (SelectedTemplate.FilePath.Contains(ResourceStrings.GetString(-280703856)))
						{
							result = new PublicWitnessingScheduleDocument(appContext).GenerateScheduleDocument(SelectedMonth, ShowReservedShiftsOnly, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
							generator.Succeeded = result.Item1;
							appContext.pendingIds = result.Item2;
						}
						else
						{
							result = new PublicWitnessingScheduleDocument(appContext).GenerateWeekListScheduleDocument(Weeks.Where((ServiceWeek week) => week.IsSelected).OrderBy((ServiceWeek week) => week.Date).ToList(), ShowReservedShiftsOnly, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
							generator.Succeeded = result.Item1;
							appContext.pendingIds = result.Item2;
						}
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicWitnessingLocationsUtilization:
					{
						generator.Succeeded = new ReportExporter2(appContext).ExportReport(SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PublicWitnessingPublishersReservations:
					{
						generator.Succeeded = new PublicWitnessingReportExporter(appContext).ExportPublicWitnessingReport(SelectedPersonsToPrint.ToList(), BuildFilterDescription(true), (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.TerritoryAssignmentRecords:
					{
						// Selected years are sorted by Number before export, so the records follow
						// year order whatever the order of YearsList.
						generator.Succeeded = new TerritoryAssignmentView(appContext).ExportAssignmentRecords(YearsList.Where((ServiceYear year) => year.IsSelected).OrderBy((ServiceYear year) => year.Number).ToList(), SelectedTerritoryTypeIndex, SelectedTerritoryCategory, SelectedTerritoryAreaIndex, UseActualLastCompletedDate, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.TerritoriesAssigned:
					{
						// Takes no territory selection; SendIndividually decides how the returned
						// ids are produced.
						result = new TerritoryAssignmentExporter(appContext).ExportTerritoryCards(SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.AvailableTerritories:
					{
						generator.Succeeded = new TerritoryReportWriter(appContext).SaveTerritoryReport(SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.TerritoryCoverage:
					{
						// TerritoryCoverage follows the same pattern as attendance and the monthly
						// summary. The graph branch runs on the UI thread through the generator;
						// the other branch passes an empty byte array plus the territory type,
						// category and area filters.
						if (IncludeGraphs)
						{
							System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(generator.GenerateTerritoryReport));
						}
						else
						{
							generator.Succeeded = new TerritoryReportExporter(appContext).GenerateReport(new byte[0], SelectedTerritoryTypeIndex, SelectedTerritoryCategory, SelectedTerritoryAreaIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						}
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.TerritoryCards:
					{
						// The territory-card exporters receive SelectedTerritorysToPrint itself,
						// not a ToList copy as most person cases do.
						result = new TerritoryDocumentExporter(appContext).ExportTerritories(SelectedTerritorysToPrint, IncludeTerritoryCardsNotes1, IncludeTerritoryCardsNotes2, IncludeAddresses, TerritoryAddressStatusTypeIndex, ShowAddressStatus, ShowAddressNotes, ShowCitySuburb, ShowPostalCode, ShowStateProvince, ShowName, ShowPhone, IncludeTerritoryCardsQRCode, SendIndividually, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.TerritoryAddresses:
					{
						// Same territory list as the cards case, with IncludeNotHomeAndHomeColumns
						// as the extra option; TerritoryAddressStatusTypeIndex comes before the
						// notes flags in this call's argument order.
						result = new TerritoryCardBuilder(appContext).CreateTerritoryCards(SelectedTerritorysToPrint, TerritoryAddressStatusTypeIndex, IncludeTerritoryCardsNotes1, IncludeTerritoryCardsNotes2, ShowAddressStatus, ShowAddressNotes, ShowCitySuburb, ShowPostalCode, ShowStateProvince, ShowName, ShowPhone, IncludeNotHomeAndHomeColumns, SendIndividually, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.LetterWritingMaps:
					{
						result = new TerritoryLetterBuilder(appContext).GenerateTerritoryLetters(SelectedTerritorysToPrint, IncludeTerritoryCardsNotes1, IncludeTerritoryCardsNotes2, ShowAddressStatus, ShowAddressNotes, ShowCitySuburb, ShowPostalCode, ShowStateProvince, ShowName, ShowPhone, SendIndividually, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.PhoneWitnessingMaps:
					{
						result = new TerritoryCardExporter2(appContext).ExportTerritoryCards(SelectedTerritorysToPrint, IncludeTerritoryCardsNotes1, IncludeTerritoryCardsNotes2, SendIndividually, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.TerritoryNotes:
					{
						// SelectedTerritoryNotesType is reduced to a bool: 0 gives true and any
						// other value gives false.
						generator.Succeeded = new TerritoryDocumentExporter2(appContext).ExportTerritories(SelectedTerritorysToPrint, SelectedTerritoryNotesType == 0, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.AddressNotesFromPublishers:
					{
						generator.Succeeded = new TerritoryCardExporter(appContext).ExportAddressNotes(SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.Campaigns:
					{
						generator.Succeeded = new TerritoryCampaignReport(appContext).ExportCampaignReport(SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.FieldServiceAssignmentsPersonList:
					{
						generator.Succeeded = new DocumentExporter(appContext).ExportFieldServiceDocument((NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.DutiesSchedule:
					{
						// The duty, cleaning and garden schedules all take the start-to-end month
						// range and return ids for pendingIds.
						result = new DutyScheduleExporter(appContext).GenerateSchedule(SelectedStartMonth, SelectedEndMonth, ShowDayNames, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.CleaningSchedule:
					{
						result = new CleaningScheduleBuilder(appContext).GenerateScheduleDocument(SelectedStartMonth, SelectedEndMonth, IncludeCleaningDescription, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.GardenCareSchedule:
					{
						result = new GardenDutyReports(appContext).ExportGardenCareSchedule(SelectedStartMonth, SelectedEndMonth, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.MemorialSchedule:
					{
						result = new ScheduleExporter2(appContext).ExportSchedule(MemorialSchedule, MemorialEvent, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.CustomSchedules:
					{
						result = new ScheduleDocumentExporter4(appContext).ExportScheduleDocument(SelectedCustomSchedule, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.DutiesPersonList:
					{
						generator.Succeeded = new ScheduleExporter3(appContext).ExportSchedule((NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.DutiesUsageHistory:
					{
						generator.Succeeded = new DutyDocumentExporter(appContext).ExportDutySchedule(SelectedStartMonth, SelectedEndMonth, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.MaintenanceCalendar:
					{
						// The calendar and the yearly schedule take only SelectedYear.Number.
						generator.Succeeded = new MaintenanceCalendarExporter(appContext).GenerateCalendar(SelectedYear.Number, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.MaintenanceScheduleYearly:
					{
						generator.Succeeded = new MaintenanceScheduleExporter(appContext).ExportSchedule(SelectedYear.Number, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.MaintenanceScheduleMonthly:
					{
						// The monthly maintenance schedule passes SelectedMonth.Date, as
						// PublicSpeakersAvailability does, rather than the SelectedMonth object
						// the summary reports receive.
						generator.Succeeded = new ScheduleDocumentExporter3(appContext).ExportScheduleDocument(SelectedMonth.Date, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.MaintenanceDutiesByPerson:
					{
						// Per-person duty documents over the month range; with SendIndividually
						// the returned ids replace pendingIds.
						result = new DutyDocumentBuilder(appContext).BuildDutyDocuments(SelectedStartMonth, SelectedEndMonth, SendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						generator.Succeeded = result.Item1;
						appContext.pendingIds = result.Item2;
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.CircuitOverseerReport:
					{
						// Always sent to the UI thread, with no IncludeGraphs check. The forwarder
						// writes the result into Succeeded before Invoke returns.
						System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(generator.GenerateCircuitOverseerReport));
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.CircuitOverseerVisitSchedule:
					{
						// Same list-or-table choice as PublicTalkSchedule, using the same resource
						// string against the template path.
						if (SelectedTemplate.FilePath.Contains(ResourceStrings.GetString(-280855439)))
						{
							generator.Succeeded = new VisitScheduleExporter(appContext).FillVisitScheduleList(NextCOVisit, IncludeAddresses, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						}
						else
						{
							generator.Succeeded = new VisitScheduleExporter(appContext).FillVisitScheduleTable(NextCOVisit, IncludeAddresses, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						}
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.CODetailsHostShepherdingMeals:
					{
						// The CO visit documents here all work from NextCOVisit and return only a
						// boolean.
						generator.Succeeded = new CircuitVisitExporter(appContext).ExportVisitDocument(NextCOVisit, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
					case NWS_Desktop.UI_Objects.Enums.ReportTypes.COListScheduledFieldMinistry:
					{
						generator.Succeeded = new CircuitOverseerVisitWriter(appContext).GenerateVisitDocument(NextCOVisit, (NWS_Desktop.UI_Objects.Enums.NameFormat)appContext.Settings.SelectedNameFormatIndex, SelectedTemplate.FilePath, generator.OutputPath, generator.Format);
						break;
					}
				}
			}
			else
			{
				// Without a usable template, the error is shown through the Dispatcher. Succeeded
				// is still the false set earlier, and pendingIds and pendingNames are left as they
				// were.
				System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(generator.ShowMissingTemplateError));
			}
			// Whichever route ran, direct call or Dispatcher forwarder, the answer is read from
			// the generator's single flag.
			return generator.Succeeded;
		}
	}
}
