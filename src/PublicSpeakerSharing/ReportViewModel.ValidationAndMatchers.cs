/*
 * Collects the report view model's helpers for choosing an output path, checking that required
 * monthly congregation reports exist, describing the active person filters, refreshing bindings,
 * and filtering templates, territories and monthly reports. ChooseOutputFile and
 * ValidateReportRequest show modal dialogs. ChooseOutputFile returns an empty string when the user
 * cancels or an error occurs, and ValidateReportRequest returns true when a check fails or the
 * user declines. GetReportMonths supplies ValidateReportRequest with the months that have no
 * report. The one-argument predicates read the current selections and appContext settings on every
 * call, so their results follow the user's latest choices.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing {
    internal sealed partial class ReportViewModel : MicroMvvm.ObservableObject {

        /// <summary>
        /// Returns the chosen folder or file path, or an empty string when the dialog is cancelled
        /// or anything in the try block throws. Callers can therefore treat an empty result as
        /// "nothing chosen".
        /// </summary>
        private string ChooseOutputFile() {
            string result;
            try {
                string outputPath = GetReportFileName();
                // The two publisher-card report types get a folder picker, so for them the result
                // is a directory path rather than a file name.
                if (SelectedReportType == ReportType.S21PublisherCardsForCO || SelectedReportType == ReportType.S21PublisherCards) {
                    CommonOpenFileDialog commonOpenFileDialog = new CommonOpenFileDialog {
                        IsFolderPicker = true
                    };
                    // Any dialog result other than Ok, including closing the window, gives an
                    // empty string.
                    result = (commonOpenFileDialog.ShowDialog() == CommonFileDialogResult.Ok) ? commonOpenFileDialog.FileName : string.Empty;
                }
                else {
                    // The save dialog opens with the name from GetReportFileName already filled
                    // in.
                    SaveFileDialog saveFileDialog = new SaveFileDialog {
                        FileName = outputPath
                    };
                    // FileOutputFormatIndex picks the format as the export reads it (ExportFormat,
                    // ProgramUI.ReportFileFormats): 0 is Word and 1 is PDF, the two the format box
                    // offers; no choice gives 2 or 3. Any other value leaves DefaultExt and Filter
                    // unset, and the dialog then offers no type filter.
                    if (appContext.Settings.FileOutputFormatIndex == 0) {
                        saveFileDialog.DefaultExt = ".docx";
                        saveFileDialog.Filter = "Word files|*.docx";
                    }
                    else if (appContext.Settings.FileOutputFormatIndex == 1) {
                        saveFileDialog.DefaultExt = ".pdf";
                        saveFileDialog.Filter = "PDF files|*.pdf";
                    }
                    else if (appContext.Settings.FileOutputFormatIndex == 2) {
                        saveFileDialog.DefaultExt = ".xlsx";
                        saveFileDialog.Filter = "Excel files|*.xlsx";
                    }
                    else if (appContext.Settings.FileOutputFormatIndex == 3) {
                        saveFileDialog.DefaultExt = ".html";
                        saveFileDialog.Filter = "HTML files|*.html";
                    }
                    // ShowDialog returns a nullable bool, and only an explicit true counts as a
                    // choice. False and null both give an empty string.
                    result = ((saveFileDialog.ShowDialog() == true) ? saveFileDialog.FileName : string.Empty);
                }
            }
            catch (Exception ex) {
                // The error window is raised through the dispatcher so it is created on the UI
                // thread. The message is the resolved prefix followed by ex.ToString(), so it
                // includes the exception type and stack trace.
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    new ErrorDetailsReport(StringResolver.GetString(-280706756) + ex.ToString()) {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                }));
                // Clears the processing flag on failure, so the view no longer shows work in
                // progress once the empty path is returned.
                IsProcessing = false;
                result = string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Returns true when the request fails a check or the user does not confirm it, and false
        /// when every check passes. The checks run in a fixed order and the first one that applies
        /// decides the result, so only one dialog is shown per call.
        /// </summary>
        private bool ValidateReportRequest() {
            // For report types that GetReportMonths does not handle, or when no month or year is
            // selected, this list is empty and the first check passes.
            List<DateTime> list = GetReportMonths();
            if (list.Any()) {
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    // Lists every missing month as a full month name plus year in the program's
                    // culture, separated by commas. For example, two gaps give "<prefix>" followed
                    // by "March <year>, April <year>".
                    new ErrorReport(appContext.ProgramUI.CongregationFieldServiceReportsNotYetSubmitted + string.Join(", ", from a in list select a.ToString("MMMM yyyy", appContext.ProgramLanguageCultureInfo))) {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                }));
                return true;
            }
            // For the circuit overseer report, at least one submitted congregation report must
            // fall inside the selected start-to-end month range. Otherwise the request stops with
            // an error.
            if (SelectedReportType == ReportType.CircuitOverseerReport && !appContext.CongregationFieldServiceReports.Any(IsSubmittedInSelectedRange)) {
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    new ErrorReport(appContext.ProgramUI.NoCongregationFieldServiceReportsSubmitted) {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                }));
                return true;
            }
            // When some reports in the range are still unsubmitted, the user is asked to confirm
            // instead of being stopped outright.
            if (SelectedReportType == ReportType.CircuitOverseerReport && appContext.CongregationFieldServiceReports.Any(IsUnsubmittedInSelectedRange)) {
                bool flag = false;
                Application.Current.Dispatcher.Invoke(new Action(() => {
                    // GetValueOrDefault turns a null result (the dialog closed without an answer)
                    // into false. The negation then makes that case return true, the same as
                    // declining.
                    flag = !new MessageDialog5(appContext.ProgramUI.SomeCongregationFieldServiceReportsNotSubmitted, appContext.ProgramUI.AreYouSure) {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog().GetValueOrDefault();
                }));
                return flag;
            }
            return false;
        }

        /// <summary>
        /// Builds a comma-separated text of the current filters. When a is true, the field service
        /// group comes first, then the person filter label, then the assignment filter label if one
        /// is set.
        /// </summary>
        private string BuildFilterDescription(bool a) {
            string text = string.Empty;
            if (a) {
                // Index 0 of FieldServiceGroupsListWithAll is treated as the "all groups" entry
                // and shown with the localized AllGroups text instead of a group name.
                if (appContext.SelectedGroupIndex == 0) {
                    text = text + appContext.CongregationLanguageUI.AllGroups + ", ";
                }
                else {
                    text = text + appContext.FieldServiceGroupsListWithAll[appContext.SelectedGroupIndex].Name + ", ";
                }
            }
            // The person filter label is always added. With a false it starts the text, so no
            // leading comma appears.
            text += appContext.PersonsViewFiltersCongregationUI[appContext.SelectedPersonFilter];
            // Assignment filter 0 is left out entirely. For example, a true, group index 2, person
            // filter 1 and assign filter 0 give "<group 2 name>, <person filter 1 label>".
            if (appContext.SelectedAssignFilter != 0) {
                text = text + ", " + appContext.PersonsAssignFiltersCongregationUI[appContext.SelectedAssignFilter];
            }
            return text;
        }

        /// <summary>
        /// Returns the months in a twelve-month window ending at a reference date that have no
        /// congregation field service report, oldest first. The reference date depends on the
        /// report type, and unsupported types give an empty list.
        /// </summary>
        private List<DateTime> GetReportMonths() {
            DateTime? dateTime = default;
            if (SelectedReportType == ReportType.S21PublisherCardsForCO) {
                // Uses the date of the most recent submitted report. If nothing has been
                // submitted, FirstOrDefault yields null and the window is skipped.
                dateTime = appContext.CongregationFieldServiceReports.OrderByDescending((CongregationFieldServiceReport a) => a.Date).FirstOrDefault((CongregationFieldServiceReport a) => a.Submitted)?.Date;
            }
            if (SelectedReportType == ReportType.CongregationSummary && SelectedMonth != null) {
                dateTime = SelectedMonth.Date;
            }
            if (SelectedReportType == ReportType.CongregationFieldServiceSummary && SelectedMonth != null) {
                dateTime = SelectedMonth.Date;
            }
            if (SelectedReportType == ReportType.S10CongregationAnalysisReport && SelectedYear != null) {
                // The S10 window ends on August 1 of the selected year. For year N the loop covers
                // September 1 of N-1 through August 1 of N, which is twelve months.
                dateTime = new DateTime(SelectedYear.Number, 8, 1);
            }
            // A null reference date, or DateTime.MinValue, means there is nothing to check, so an
            // empty list is returned.
            if (dateTime == default || dateTime == DateTime.MinValue) {
                return new List<DateTime>();
            }
            List<DateTime> list = new List<DateTime>();
            // Starts eleven months before the reference date with the time stripped and steps one
            // month at a time up to the reference date, inclusive. That gives twelve iterations.
            for (DateTime dateTime2 = dateTime.Value.AddMonths(-11).Date; dateTime2 <= dateTime.Value.Date; dateTime2 = dateTime2.AddMonths(1)) {
                // The match is exact DateTime equality. A report counts for a month only if its
                // Date equals the iterated value, same day and midnight time.
                if (!appContext.CongregationFieldServiceReports.Any(a => a.Date == dateTime2)) {
                    list.Add(dateTime2);
                }
            }
            return list;
        }

        /// <summary>
        /// Raises change notifications for the view's bound properties so that every binding
        /// re-reads its value. It also brings two dependent selections back in line with the
        /// current state.
        /// </summary>
        private void RaiseAllPropertiesChanged() {
            RaisePropertyChanged(StringResolver.GetString(-280703876));
            RaisePropertyChanged(StringResolver.GetString(-280703915));
            RaisePropertyChanged(StringResolver.GetString(-280703050));
            RaisePropertyChanged(StringResolver.GetString(-280703094));
            RaisePropertyChanged(StringResolver.GetString(-280706995));
            RaisePropertyChanged(StringResolver.GetString(-280702997));
            RaisePropertyChanged(StringResolver.GetString(-280703013));
            RaisePropertyChanged(StringResolver.GetString(-280703220));
            RaisePropertyChanged(StringResolver.GetString(-280703119));
            RaisePropertyChanged(StringResolver.GetString(-280703149));
            RaisePropertyChanged(StringResolver.GetString(-280703312));
            RaisePropertyChanged(StringResolver.GetString(-280703331));
            RaisePropertyChanged(StringResolver.GetString(-280703233));
            RaisePropertyChanged(StringResolver.GetString(-280703269));
            RaisePropertyChanged(StringResolver.GetString(-280703432));
            RaisePropertyChanged(StringResolver.GetString(-280703462));
            RaisePropertyChanged(StringResolver.GetString(-280703365));
            RaisePropertyChanged(StringResolver.GetString(-280703406));
            RaisePropertyChanged(StringResolver.GetString(-280704640));
            RaisePropertyChanged(StringResolver.GetString(-280704541));
            RaisePropertyChanged(StringResolver.GetString(-280704573));
            RaisePropertyChanged(StringResolver.GetString(-280704715));
            RaisePropertyChanged(StringResolver.GetString(-280704748));
            RaisePropertyChanged(StringResolver.GetString(-280704658));
            RaisePropertyChanged(StringResolver.GetString(-280704859));
            RaisePropertyChanged(StringResolver.GetString(-280704886));
            RaisePropertyChanged(StringResolver.GetString(-280704790));
            RaisePropertyChanged(StringResolver.GetString(-280704809));
            RaisePropertyChanged(StringResolver.GetString(-280704976));
            RaisePropertyChanged(StringResolver.GetString(-280704923));
            RaisePropertyChanged(StringResolver.GetString(-280704959));
            RaisePropertyChanged(StringResolver.GetString(-280704082));
            RaisePropertyChanged(StringResolver.GetString(-280704109));
            RaisePropertyChanged(StringResolver.GetString(-280704063));
            RaisePropertyChanged(StringResolver.GetString(-280704201));
            RaisePropertyChanged(StringResolver.GetString(-280704238));
            RaisePropertyChanged(StringResolver.GetString(-280706146));
            RaisePropertyChanged(StringResolver.GetString(-280704187));
            RaisePropertyChanged(StringResolver.GetString(-280704166));
            RaisePropertyChanged(StringResolver.GetString(-280704379));
            RaisePropertyChanged(StringResolver.GetString(-280704283));
            RaisePropertyChanged(StringResolver.GetString(-280704262));
            RaisePropertyChanged(StringResolver.GetString(-280703830));
            RaisePropertyChanged(StringResolver.GetString(-280706292));
            // Clears SendIndividually whenever it is not currently allowed, so the option cannot
            // stay on while unavailable. Because the setter runs here, its own notification fires
            // between the two batches.
            if (!CanSendIndividually) {
                SendIndividually = false;
            }
            RaisePropertyChanged(StringResolver.GetString(-280704471));
            RaisePropertyChanged(StringResolver.GetString(-280704492));
            RaisePropertyChanged(StringResolver.GetString(-280704407));
            RaisePropertyChanged(StringResolver.GetString(-280704442));
            RaisePropertyChanged(StringResolver.GetString(-280704417));
            RaisePropertyChanged(StringResolver.GetString(-280693313));
            RaisePropertyChanged(StringResolver.GetString(-280706344));
            RaisePropertyChanged(StringResolver.GetString(-280706517));
            RaisePropertyChanged(StringResolver.GetString(-280693356));
            RaisePropertyChanged(StringResolver.GetString(-280693270));
            RaisePropertyChanged(StringResolver.GetString(-280693290));
            RaisePropertyChanged(StringResolver.GetString(-280693447));
            RaisePropertyChanged(StringResolver.GetString(-280693476));
            RaisePropertyChanged(StringResolver.GetString(-280693389));
            RaisePropertyChanged(StringResolver.GetString(-280693422));
            RaisePropertyChanged(StringResolver.GetString(-280693589));
            RaisePropertyChanged(StringResolver.GetString(-280693626));
            RaisePropertyChanged(StringResolver.GetString(-280693607));
            RaisePropertyChanged(StringResolver.GetString(-280693520));
            // When the group may not be changed, the selection is forced to the group whose ID
            // matches the user's publisher-records group. FindIndex returns -1 if no group in the
            // list matches.
            if (PreventChangeFieldServiceGroup) {
                appContext.SelectedGroupIndex = appContext.FieldServiceGroupsListWithAll.FindIndex(IsPublisherRecordsGroup);
            }
        }

        /// <summary>
        /// Does nothing beyond the requery when no cancellation source exists. The null-conditional
        /// call makes that case harmless.
        /// </summary>
        private void CancelProcessing2() {
            cancellationSource?.Cancel();
            // Makes WPF re-evaluate the CanExecute state of commands at once, so buttons reflect
            // the cancellation without waiting for the next input event.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Enum ToString gives the member name, so a template matches only when its Type string is
        /// spelled exactly like the selected ReportType member.
        /// </summary>
        private bool MatchesReportType(ReportTemplate a) {
            return a.Type == SelectedReportType.ToString();
        }

        /// <summary>
        /// This and the following Matches methods each pick the template whose Name equals the
        /// template name saved in one settings property. The string == comparison is ordinal and
        /// case-sensitive, and a null setting matches only a template with a null Name.
        /// </summary>
        private bool MatchesLastFieldServiceGroups(ReportTemplate a) {
            return a.Name == appContext.Settings.LastFieldServiceGroups;
        }

        private bool MatchesLastCongregationEvents(ReportTemplate a) {
            return a.Name == appContext.Settings.LastCongregationEvents;
        }

        private bool MatchesLastCongregationSummary(ReportTemplate a) {
            return a.Name == appContext.Settings.LastCongregationSummary;
        }

        private bool MatchesLastLiteratureRequests(ReportTemplate a) {
            return a.Name == appContext.Settings.LastLiteratureRequests;
        }

        private bool MatchesLastLiteratureRequestsRecurring(ReportTemplate a) {
            return a.Name == appContext.Settings.LastLiteratureRequestsRecurring;
        }

        private bool MatchesLastAllAssignmentsAndDutiesByPerson(ReportTemplate a) {
            return a.Name == appContext.Settings.LastAllAssignmentsAndDutiesByPerson;
        }

        private bool MatchesLastS10CongregationAnalysisReport(ReportTemplate a) {
            return a.Name == appContext.Settings.LastS10CongregationAnalysisReport;
        }

        private bool MatchesLastS21PublisherCards(ReportTemplate a) {
            return a.Name == appContext.Settings.LastS21PublisherCards;
        }

        private bool MatchesLastS21PublisherCardsForCO(ReportTemplate a) {
            return a.Name == appContext.Settings.LastS21PublisherCardsForCO;
        }

        private bool MatchesLastGroupFieldServiceReportsCollection(ReportTemplate a) {
            return a.Name == appContext.Settings.LastGroupFieldServiceReportsCollection;
        }

        private bool MatchesLastCongregationFieldServiceSummary(ReportTemplate a) {
            return a.Name == appContext.Settings.LastCongregationFieldServiceSummary;
        }

        private bool MatchesLastGroupFieldServiceSummary(ReportTemplate a) {
            return a.Name == appContext.Settings.LastGroupFieldServiceSummary;
        }

        private bool MatchesLastPublisherJWOrgSummary(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPublisherJWOrgSummary;
        }

        private bool MatchesLastMissingReports(ReportTemplate a) {
            return a.Name == appContext.Settings.LastMissingReports;
        }

        private bool MatchesLastPioneers(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPioneers;
        }

        private bool MatchesLastRegularPioneerHours(ReportTemplate a) {
            return a.Name == appContext.Settings.LastRegularPioneerHours;
        }

        private bool MatchesLastPersonContactInformation(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPersonContactInformation;
        }

        private bool MatchesLastPersonDetailedInformation(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPersonDetailedInformation;
        }

        private bool MatchesLastPersonInformationCheck(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPersonInformationCheck;
        }

        private bool MatchesLastPersonsMissingInformation(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPersonsMissingInformation;
        }

        private bool MatchesLastEmergencyContactList(ReportTemplate a) {
            return a.Name == appContext.Settings.LastEmergencyContactList;
        }

        private bool MatchesLastEmergencyContactListCondensed(ReportTemplate a) {
            return a.Name == appContext.Settings.LastEmergencyContactListCondensed;
        }

        private bool MatchesLastUserAccess(ReportTemplate a) {
            return a.Name == appContext.Settings.LastUserAccess;
        }

        private bool MatchesLastPersonAwayPeriods(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPersonAwayPeriods;
        }

        private bool MatchesLastPersonsWithKingdomHallKey(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPersonsWithKingdomHallKey;
        }

        private bool MatchesLastApprovedAssignmentsAndDutiesByPerson(ReportTemplate a) {
            return a.Name == appContext.Settings.LastApprovedAssignmentsAndDutiesByPerson;
        }

        private bool MatchesLastDutiesPersonList(ReportTemplate a) {
            return a.Name == appContext.Settings.LastDutiesPersonList;
        }

        private bool MatchesLastWeekendAssignmentsPersonList(ReportTemplate a) {
            return a.Name == appContext.Settings.LastWeekendAssignmentsPersonList;
        }

        private bool MatchesLastFieldServiceAssignmentsPersonList(ReportTemplate a) {
            return a.Name == appContext.Settings.LastFieldServiceAssignmentsPersonList;
        }

        private bool MatchesLastAppPersons(ReportTemplate a) {
            return a.Name == appContext.Settings.LastAppPersons;
        }

        private bool MatchesLastLifeAndMinistrySchedule(ReportTemplate a) {
            return a.Name == appContext.Settings.LastLifeAndMinistrySchedule;
        }

        private bool MatchesLastChairmanOutline(ReportTemplate a) {
            return a.Name == appContext.Settings.LastChairmanOutline;
        }

        private bool MatchesLastAssignmentSlips(ReportTemplate a) {
            return a.Name == appContext.Settings.LastAssignmentSlips;
        }

        private bool MatchesLastLocalNeeds(ReportTemplate a) {
            return a.Name == appContext.Settings.LastLocalNeeds;
        }

        private bool MatchesLastPublicTalkSchedule(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPublicTalkSchedule;
        }

        private bool MatchesLastPublicTalkAssignments(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPublicTalkAssignments;
        }

        private bool MatchesLastVisitingSpeakerInvitations(ReportTemplate a) {
            return a.Name == appContext.Settings.LastVisitingSpeakerInvitations;
        }

        private bool MatchesLastPublicSpeakersList(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPublicSpeakersList;
        }

        private bool MatchesLastPublicSpeakersAvailability(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPublicSpeakersAvailability;
        }

        private bool MatchesLastPublicSpeakersExchangeHistory(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPublicSpeakersExchangeHistory;
        }

        private bool MatchesLastPublicTalkOutlineAvailability(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPublicTalkOutlineAvailability;
        }

        private bool MatchesLastDutiesSchedule(ReportTemplate a) {
            return a.Name == appContext.Settings.LastDutiesSchedule;
        }

        private bool MatchesLastDutiesUsageHistory(ReportTemplate a) {
            return a.Name == appContext.Settings.LastDutiesUsageHistory;
        }

        private bool MatchesLastCleaningSchedule(ReportTemplate a) {
            return a.Name == appContext.Settings.LastCleaningSchedule;
        }

        private bool MatchesLastGardenCareSchedule(ReportTemplate a) {
            return a.Name == appContext.Settings.LastGardenCareSchedule;
        }

        private bool MatchesLastTerritoryAssignmentRecords(ReportTemplate a) {
            return a.Name == appContext.Settings.LastTerritoryAssignmentRecords;
        }

        private bool MatchesLastTerritoriesAssigned(ReportTemplate a) {
            return a.Name == appContext.Settings.LastTerritoriesAssigned;
        }

        private bool MatchesLastTerritoryCoverage(ReportTemplate a) {
            return a.Name == appContext.Settings.LastTerritoryCoverage;
        }

        private bool MatchesLastTerritoryCards(ReportTemplate a) {
            return a.Name == appContext.Settings.LastTerritoryCards;
        }

        private bool MatchesLastLetterWritingMaps(ReportTemplate a) {
            return a.Name == appContext.Settings.LastLetterWritingMaps;
        }

        private bool MatchesLastTerritoryNotes(ReportTemplate a) {
            return a.Name == appContext.Settings.LastTerritoryNotes;
        }

        private bool MatchesLastAddressNotesFromPublishers(ReportTemplate a) {
            return a.Name == appContext.Settings.LastAddressNotesFromPublishers;
        }

        private bool MatchesLastCampaigns(ReportTemplate a) {
            return a.Name == appContext.Settings.LastCampaigns;
        }

        private bool MatchesLastMaintenanceCalendar(ReportTemplate a) {
            return a.Name == appContext.Settings.LastMaintenanceCalendar;
        }

        private bool MatchesLastMaintenanceScheduleMonthly(ReportTemplate a) {
            return a.Name == appContext.Settings.LastMaintenanceScheduleMonthly;
        }

        private bool MatchesLastMaintenanceDutiesByPerson(ReportTemplate a) {
            return a.Name == appContext.Settings.LastMaintenanceDutiesByPerson;
        }

        private bool MatchesLastFieldServiceSchedule(ReportTemplate a) {
            return a.Name == appContext.Settings.LastFieldServiceSchedule;
        }

        private bool MatchesLastPublicWitnessingSchedule(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPublicWitnessingSchedule;
        }

        private bool MatchesLastPublicWitnessingLocationsUtilization(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPublicWitnessingLocationsUtilization;
        }

        private bool MatchesLastPublicWitnessingPublishersReservations(ReportTemplate a) {
            return a.Name == appContext.Settings.LastPublicWitnessingPublishersReservations;
        }

        private bool MatchesLastCOVisitSchedule(ReportTemplate a) {
            return a.Name == appContext.Settings.LastCOVisitSchedule;
        }

        private bool MatchesLastCODetailsHostShepherdingMeals(ReportTemplate a) {
            return a.Name == appContext.Settings.LastCODetailsHostShepherdingMeals;
        }

        private bool MatchesLastCOListScheduledFieldMinistry(ReportTemplate a) {
            return a.Name == appContext.Settings.LastCOListScheduledFieldMinistry;
        }

        /// <summary>
        /// A value of -1 for the selected category ID or data ID acts as a wildcard. Otherwise the
        /// territory's category must match and its Type, cast to int, must equal
        /// SelectedTerritoryDataID.
        /// </summary>
        private bool MatchesTerritoryDataType(Territory a) {
            return (a.CategoryID == SelectedTerritoryCategory.ID || SelectedTerritoryCategory.ID == -1) && ((int)a.Type == SelectedTerritoryDataID || SelectedTerritoryDataID == -1);
        }

        /// <summary>
        /// Same category rule as above. Here SelectedTerritoryDataID is compared with the ID of the
        /// person the territory is assigned to, so -1 keeps territories regardless of assignee.
        /// </summary>
        private bool MatchesTerritoryDataId(Territory a) {
            return (a.CategoryID == SelectedTerritoryCategory.ID || SelectedTerritoryCategory.ID == -1) && (appContext.GetTerritoryAssignedPersonID(a.ID) == SelectedTerritoryDataID || SelectedTerritoryDataID == -1);
        }

        /// <summary>
        /// Keeps territories in the selected category, or any category with -1, that have an
        /// assigned date from GetTerritoryDateAssigned with its second argument true.
        /// </summary>
        private bool HasLastVisitRecord(Territory a) {
            if (a.CategoryID == SelectedTerritoryCategory.ID || SelectedTerritoryCategory.ID == -1) {
                return appContext.GetTerritoryDateAssigned(a.ID, true).HasValue;
            }
            return false;
        }

        /// <summary>
        /// Keeps territories in the selected category, or any category with -1, for which
        /// TerritoryIsOutForService returns true with a second argument of 0.
        /// </summary>
        private bool HasTerritoryCoverage(Territory a) {
            return (a.CategoryID == SelectedTerritoryCategory.ID || SelectedTerritoryCategory.ID == -1) && appContext.TerritoryIsOutForService(a, 0);
        }

        /// <summary>
        /// True only when the territory is in the selected category and neither the assigned date
        /// nor the last completed date is within the past twelve months. A missing date counts as
        /// not recent.
        /// </summary>
        private bool IsTerritoryVisitOverdue(Territory a) {
            if (a.CategoryID == SelectedTerritoryCategory.ID || SelectedTerritoryCategory.ID == -1) {
                // Example: assigned fourteen months ago and completed three months ago passes this
                // test but returns false below. Assigned two months ago returns false here without
                // checking completion.
                if (!appContext.GetTerritoryDateAssigned(a.ID, true).HasValue || appContext.GetTerritoryDateAssigned(a.ID, true).Value.AddMonths(12) < DateTime.Now) {
                    if (appContext.GetTerritoryDateLastCompleted(a.ID).HasValue) {
                        return appContext.GetTerritoryDateLastCompleted(a.ID).Value.AddMonths(12) < DateTime.Now;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// In the selected category, a territory is due when it was never completed or when its
        /// last completion plus six months is already in the past.
        /// </summary>
        private bool IsTerritoryRecordDueSixMonths(Territory a) {
            if (a.CategoryID == SelectedTerritoryCategory.ID || SelectedTerritoryCategory.ID == -1) {
                if (appContext.GetTerritoryDateLastCompleted(a.ID).HasValue) {
                    return appContext.GetTerritoryDateLastCompleted(a.ID).Value.AddMonths(6) < DateTime.Now;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same rule as the six-month check but with a twelve-month limit. For example, a
        /// completion ten months ago gives false and one thirteen months ago gives true.
        /// </summary>
        private bool IsTerritoryRecordOverdue(Territory a) {
            if (a.CategoryID == SelectedTerritoryCategory.ID || SelectedTerritoryCategory.ID == -1) {
                if (appContext.GetTerritoryDateLastCompleted(a.ID).HasValue) {
                    return appContext.GetTerritoryDateLastCompleted(a.ID).Value.AddMonths(12) < DateTime.Now;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// These dialog helpers create modal windows owned by the main window directly, without the
        /// dispatcher. They therefore have to be called on the UI thread, because MainWindow and
        /// window creation both require it.
        /// </summary>
        private void ShowPdfViewerMissingMessage() {
            new ErrorReport(appContext.ProgramUI.PDFViewerMustBeInstalledToPreview) {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        private void ShowErrorReportFailedMessage() {
            new MessageDialog(appContext.ProgramUI.ErrorReportCouldNotBeCreated, string.Empty) {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        private void ShowGraphsExcludedMessage() {
            new ErrorReport(appContext.ProgramUI.GraphsCannotBeIncluded) {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        private void ShowFileOpenErrorMessage() {
            new MessageDialog(appContext.ProgramUI.ComputerCannotOpenFile, string.Empty) {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        /// <summary>
        /// The message is the selected report type's enum member name, a space, then the localized
        /// NotSaved text. The notice below builds the same message.
        /// </summary>
        private void ShowUnsavedReportWarning() {
            new MessageDialog(SelectedReportType.ToString() + " " + appContext.ProgramUI.NotSaved, string.Empty) {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        private void ShowUnsavedReportNotice() {
            new MessageDialog(SelectedReportType.ToString() + " " + appContext.ProgramUI.NotSaved, string.Empty) {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        /// <summary>
        /// Uses the same "MMMM yyyy" culture-aware format as the missing-month list in
        /// ValidateReportRequest, so both spell months alike.
        /// </summary>
        private string FormatReportMonth(DateTime a) {
            return a.ToString("MMMM yyyy", appContext.ProgramLanguageCultureInfo);
        }

        /// <summary>
        /// The range check compares date parts only and includes both ends. Reports outside it
        /// return false whether or not they are submitted.
        /// </summary>
        private bool IsSubmittedInSelectedRange(CongregationFieldServiceReport a) {
            if (a.Date.Date >= SelectedStartMonth.Date && a.Date.Date <= SelectedEndMonth.Date) {
                return a.Submitted;
            }
            return false;
        }

        /// <summary>
        /// The mirror of the previous check: inside the inclusive range it returns true for
        /// unsubmitted reports, and outside it always returns false.
        /// </summary>
        private bool IsUnsubmittedInSelectedRange(CongregationFieldServiceReport a) {
            if (a.Date.Date >= SelectedStartMonth.Date && a.Date.Date <= SelectedEndMonth.Date) {
                return !a.Submitted;
            }
            return false;
        }

        /// <summary>
        /// Matches the group whose ID equals the publisher-records group ID from the user's access
        /// settings. RaiseAllPropertiesChanged uses it to locate that group's index.
        /// </summary>
        private bool IsPublisherRecordsGroup(FieldServiceGroup a) {
            return a.ID == appContext.UserAccess.PublisherRecordsGroupID;
        }
    }
}
