/*
 * Scans the congregation data held by the shared NWSDataObject for orphaned, duplicate or
 * incomplete records and, on request, repairs them. Two commands drive it, and both call
 * PerformDataMaintenance: detection passes false and only writes a text report, while fixing
 * passes true and also deletes, expires or updates records as it reports them. Each area check
 * runs only if the user can edit that shared data type, and returns its own lines, which are
 * joined under section headings into DataProblemsLog. That log is then split into two display
 * columns. HasProblemData and the log text also decide whether the fix command is enabled.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Linq;
using System.Windows.Input;
using NWS_Desktop.DataConnection;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    /// <summary>
    /// View model for the data maintenance screen; all of its data, UI text, settings and
    /// delete/update operations come from the NWSDataObject passed to the constructor.
    /// </summary>
    class DataMaintenanceViewModel : ObservableObject
    {
        /// <summary>
        /// Source of every list checked here and the target of every repair; it is read again on
        /// each run, so results reflect the data at that moment.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// Set after a detection run to whether any problem text was produced, and cleared after a
        /// fix run.
        /// </summary>
        private bool _hasProblemData;
        /// <summary>
        /// Full report of the last run; a non-blank value is one of the conditions that enables the
        /// fix command.
        /// </summary>
        private string _dataProblemsLog = "";
        /// <summary>
        /// Left and right halves of DataProblemsLog, rebuilt at the end of every run for a
        /// two-column display.
        /// </summary>
        private string _dataProblemsLog1 = "";
        private string _dataProblemsLog2 = "";

        /// <summary>
        /// Only stores the reference; nothing is checked or loaded until a command is queried or
        /// run.
        /// </summary>
        public DataMaintenanceViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// Raises a change notification only when the value actually changes, like the other
        /// properties here.
        /// </summary>
        public bool HasProblemData
        {
            get { return _hasProblemData; }
            set
            {
                if (_hasProblemData != value)
                {
                    _hasProblemData = value;
                    RaisePropertyChanged("HasProblemData");
                }
            }
        }

        /// <summary>
        /// Written piece by piece during PerformDataMaintenance, so bound views see each appended
        /// section as it is added.
        /// </summary>
        public string DataProblemsLog
        {
            get { return _dataProblemsLog; }
            set
            {
                if (_dataProblemsLog != value)
                {
                    _dataProblemsLog = value;
                    RaisePropertyChanged("DataProblemsLog");
                }
            }
        }

        public string DataProblemsLog1
        {
            get { return _dataProblemsLog1; }
            set
            {
                if (_dataProblemsLog1 != value)
                {
                    _dataProblemsLog1 = value;
                    RaisePropertyChanged("DataProblemsLog1");
                }
            }
        }

        public string DataProblemsLog2
        {
            get { return _dataProblemsLog2; }
            set
            {
                if (_dataProblemsLog2 != value)
                {
                    _dataProblemsLog2 = value;
                    RaisePropertyChanged("DataProblemsLog2");
                }
            }
        }

        /// <summary>
        /// Each read of this property builds a new RelayCommand around the same two methods; the
        /// command itself holds no state.
        /// </summary>
        public ICommand DetectDataProblems
        {
            get
            {
                return new RelayCommand(DetectDataProblemsExecuteAsync, CanDetectDataProblemsExecute);
            }
        }

        /// <summary>
        /// Detection is allowed in every program status except RegistrationFailure.
        /// </summary>
        private bool CanDetectDataProblemsExecute()
        {
            return (_nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusType.RegistrationFailure);
        }

        /// <summary>
        /// Runs synchronously: the detection pass, then the problem flag, then the placeholder text
        /// for an empty result.
        /// </summary>
        private void DetectDataProblemsExecuteAsync()
        {
            PerformDataMaintenance(false);
            // In detection mode no header or footer is written, so the log is non-blank only when
            // at least one check reported something.
            HasProblemData = !string.IsNullOrWhiteSpace(DataProblemsLog);
            // Overwrites the empty left column that RebuildDataProblemsLogColumns just produced
            // with the localized "none" text.
            if (!HasProblemData) DataProblemsLog1 = _nwsDataObject.ProgramUI.None;
        }

        public ICommand FixProblemData
        {
            get
            {
                return new RelayCommand(FixProblemDataExecuteAsync, CanFixProblemDataExecute);
            }
        }

        /// <summary>
        /// Needs a non-blank log as well as a valid registration. After a fix run the log still
        /// holds the header and completion text, so this condition stays true.
        /// </summary>
        private bool CanFixProblemDataExecute()
        {
            return (_nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusType.RegistrationFailure && !string.IsNullOrWhiteSpace(DataProblemsLog));
        }

        /// <summary>
        /// Clears the problem flag after the fix pass whatever the new log contains; run detection
        /// again to see what remains.
        /// </summary>
        private void FixProblemDataExecuteAsync()
        {
            PerformDataMaintenance(true);
            HasProblemData = false;
        }

        /// <summary>
        /// Splits the log into two roughly equal columns by line count, and the left column gets
        /// the extra line when the count is odd. CRLF is normalized to LF first so each line is
        /// counted once. Example: "a\nb\nc\n" splits into four elements (the trailing newline gives
        /// an empty last one), splitIndex = (4+1)/2 = 2, so the left column is "a","b" and the
        /// right is "c","". An empty log becomes one empty element, which gives splitIndex 1 and
        /// two empty columns.
        /// </summary>
        private void RebuildDataProblemsLogColumns()
        {
            var lines = (DataProblemsLog ?? "").Replace("\r\n", "\n").Split('\n');
            int splitIndex = (lines.Length + 1) / 2;
            DataProblemsLog1 = string.Join(Environment.NewLine, lines.Take(splitIndex));
            DataProblemsLog2 = string.Join(Environment.NewLine, lines.Skip(splitIndex));
        }

        /// <summary>
        /// Runs every area check the user may edit, in a fixed order, and appends each non-empty
        /// result under its own heading. Each check reads the lists as they are when it starts, so
        /// in a fix pass it sees any changes made by the checks before it.
        /// </summary>
        private void PerformDataMaintenance(bool fixProblemData)
        {
            string results;

            // Resets all three outputs before building a new report, so text from an earlier run
            // never carries over.
            DataProblemsLog1 = DataProblemsLog2 = DataProblemsLog = "";

            // Only a fix run is framed by a header and a footer; detection output has neither,
            // which lets the detect command test for blank text.
            if (fixProblemData)
            {
                DataProblemsLog += _nwsDataObject.ProgramUI.FixProblemData + Environment.NewLine;
                DataProblemsLog += " =================================================== " + Environment.NewLine;
            }

            // Every section is gated by edit access to its shared data type. A user without that
            // access neither sees problems in that area nor has them changed.
            if (CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.MeetingAttendanceRecord))
            {
                results = MeetingAttendanceMaintenance(fixProblemData);
                // A heading is added only when the check returned non-whitespace text, so clean
                // areas leave no trace in the report.
                if (!string.IsNullOrWhiteSpace(results)) DataProblemsLog += "Meeting Attendance Maintenance" + Environment.NewLine + results + Environment.NewLine;
            }

            if (CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.Family))
            {
                results = FamiliesMaintenance(fixProblemData);
                if (!string.IsNullOrWhiteSpace(results)) DataProblemsLog += "Families Maintenance" + Environment.NewLine + results + Environment.NewLine;
            }

            if (CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.PublisherReport))
            {
                results = PublisherReportsMaintenance(fixProblemData);
                if (!string.IsNullOrWhiteSpace(results)) DataProblemsLog += "Publisher Reports Maintenance" + Environment.NewLine + results + Environment.NewLine;
            }

            // One permission covers both the CLM schedule check and the CLM assignment check, and
            // schedules are checked first.
            if (CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.CLMAssignment))
            {
                results = CLMSchedulesMaintenance(fixProblemData);
                if (!string.IsNullOrWhiteSpace(results)) DataProblemsLog += "CLM Schedules Maintenance" + Environment.NewLine + results + Environment.NewLine;

                results = CLMAssignmentsMaintenance(fixProblemData);
                if (!string.IsNullOrWhiteSpace(results)) DataProblemsLog += "CLM Assignments Maintenance" + Environment.NewLine + results + Environment.NewLine;
            }

            // Weekend meeting schedules and weekend assignments are both gated by the
            // AssignmentWeekend permission.
            if (CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.AssignmentWeekend))
            {
                results = WeekendMeetingSchedulesMaintenance(fixProblemData);
                if (!string.IsNullOrWhiteSpace(results)) DataProblemsLog += "Weekend Meeting Schedules Maintenance" + Environment.NewLine + results + Environment.NewLine;

                results = AssignmentsWeekendMaintenance(fixProblemData);
                if (!string.IsNullOrWhiteSpace(results)) DataProblemsLog += "Assignments Maintenance" + Environment.NewLine + results + Environment.NewLine;
            }

            if (CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.Duty))
            {
                results = DutiesMaintenance(fixProblemData);
                if (!string.IsNullOrWhiteSpace(results)) DataProblemsLog += "Duties Maintenance" + Environment.NewLine + results + Environment.NewLine;
            }

            // Public witnessing reservations are gated by the FieldServiceMeeting permission.
            if (CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.FieldServiceMeeting))
            {
                results = PublicWitnessingReservationsMaintenance(fixProblemData);
                if (!string.IsNullOrWhiteSpace(results)) DataProblemsLog += "Public Witnessing Reservations Maintenance" + Environment.NewLine + results + Environment.NewLine;
            }

            if (CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.COVisitActivity))
            {
                results = COVisitActivitiesMaintenance(fixProblemData);
                if (!string.IsNullOrWhiteSpace(results)) DataProblemsLog += "Circuit Overseer Visit Activities Maintenance" + Environment.NewLine + results + Environment.NewLine;
            }

            // All four territory checks share the Territory1 permission. Addresses are checked
            // before apartments, so the apartment check reads the address list after any address
            // repairs.
            if (CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.Territory1))
            {
                results = TerritoryAddressesMaintenance(fixProblemData);
                if (!string.IsNullOrWhiteSpace(results)) DataProblemsLog += "Territory Addresses Maintenance" + Environment.NewLine + results + Environment.NewLine;

                results = TerritoryAddressApartmentsMaintenance(fixProblemData);
                if (!string.IsNullOrWhiteSpace(results)) DataProblemsLog += "Territory Address Apartments Maintenance" + Environment.NewLine + results + Environment.NewLine;

                results = TerritoryAssignmentsMaintenance(fixProblemData);
                if (!string.IsNullOrWhiteSpace(results)) DataProblemsLog += "Territory Assignments Maintenance" + Environment.NewLine + results + Environment.NewLine;

                results = TerritoryLabelsMaintenance(fixProblemData);
                if (!string.IsNullOrWhiteSpace(results)) DataProblemsLog += "Territory Labels Maintenance" + Environment.NewLine + results + Environment.NewLine;
            }

            // The closing separator and the localized completion text mark the end of a fix run.
            if (fixProblemData)
            {
                DataProblemsLog += " =================================================== " + Environment.NewLine;
                DataProblemsLog += _nwsDataObject.ProgramUI.Completed;
            }

            // Columns are rebuilt only after the whole log is complete; the detect command may
            // then replace the left column.
            RebuildDataProblemsLogColumns();
        }

        /// <summary>
        /// Reports attendance records whose LanguageGroupID matches no group in LanguageGroupsAll.
        /// The live collection is enumerated directly, because the fix only changes a property and
        /// removes nothing.
        /// </summary>
        private string MeetingAttendanceMaintenance(bool fixProblemData)
        {
            string results = "";

            foreach (MeetingAttendanceRecord item in _nwsDataObject.MeetingAttendanceRecords)
            {
                if (!_nwsDataObject.LanguageGroupsAll.Any(x => x.ID == item.LanguageGroupID))
                {
                    results += " - Meeting Attendance Record exists, but Language Group not found. Language Group ID: " + item.LanguageGroupID + Environment.NewLine;
                    if (fixProblemData)
                    {
                        // A repair expires the record by setting ExpiryDate to the current time;
                        // the record is not deleted.
                        item.ExpiryDate = DateTime.Now;
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Works in two passes. The first removes families with a positive ID that no person
        /// references. The second checks each person who has a family name against the remaining
        /// families by ID, then by name, and creates the family when neither matches. Family head
        /// IDs are filled in along the way.
        /// </summary>
        private string FamiliesMaintenance(bool fixProblemData)
        {
            string results = "";

            // The list is copied so that DeleteFamily can run during the loop without changing the
            // sequence being enumerated. Families with an ID of zero or below are never checked.
            foreach (Family family in _nwsDataObject.FamiliesList.Where(x => x.ID > 0).ToList())
            {
                if (!_nwsDataObject.PersonsList.Any(x => x.FamilyID == family.ID))
                {
                    results += " - Family exists, but no Persons in family. Family: " + family.Name + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeleteFamily(family.ID);
                    }
                }
            }

            // Both lookups are built after the first pass. ToDictionary throws if two families
            // share an ID.
            var familiesById = _nwsDataObject.FamiliesList.ToDictionary(x => x.ID);
            // When several families share a name, only the first in list order is used for name
            // matching.
            var familiesByName = _nwsDataObject.FamiliesList
                                               .GroupBy(x => x.Name)
                                               .ToDictionary(x => x.Key, x => x.First());

            // Only persons in PersonsListHere with a non-blank FamilyName are checked; the first
            // pass tests membership against PersonsList instead.
            foreach (Person person in _nwsDataObject.PersonsListHere.Where(x => !string.IsNullOrWhiteSpace(x.FamilyName)).ToList())
            {
                // Builds the "Last (First)" form used to recognise a family named after a person.
                // Example: LastName "Smith", FirstName "Anna" gives "Smith (Anna)".
                string personDisplayName = person.LastName + " (" + person.FirstName + ")";

                // Case 1: the person's positive FamilyID resolves. The only possible problem is a
                // family with no head while this person is marked as head or matches the family
                // name.
                if (person.FamilyID > 0 && familiesById.TryGetValue(person.FamilyID, out Family family))
                {
                    if ((person.FamilyHead || family.Name == personDisplayName) && family.FamilyHeadID <= 0)
                    {
                        results += " - Family with matching ID found, but Family Head ID missing. Need to set FamilyHeadID for " + family.Name + " to " + person.PersonID + Environment.NewLine;
                        if (fixProblemData)
                        {
                            // The person, the family and the saved family are all updated
                            // together, so both sides agree on who the head is.
                            person.FamilyHead = true;
                            family.FamilyHeadID = person.PersonID;
                            _nwsDataObject.AddUpdateFamily(family, false);
                        }
                    }
                }
                else if (familiesByName.TryGetValue(person.FamilyName, out family))
                {
                    // Case 2: the ID is missing or unknown, but a family with the same name
                    // exists. The repair moves the person to that family's ID.
                    results += " - Family with matching name found, but Family ID not correct. Need to set FamilyID for " + person.DisplayName + " to " + family.ID + Environment.NewLine;
                    if (fixProblemData)
                    {
                        person.FamilyID = family.ID;
                    }

                    // The same head rule as case 1, applied to the family found by name.
                    if ((person.FamilyHead || family.Name == personDisplayName) && family.FamilyHeadID <= 0)
                    {
                        results += " - Matching Family found by name, but Family Head ID missing. Need to set FamilyHeadID for " + family.Name + " to " + person.PersonID + Environment.NewLine;
                        if (fixProblemData)
                        {
                            person.FamilyHead = true;
                            family.FamilyHeadID = person.PersonID;
                            _nwsDataObject.AddUpdateFamily(family, false);
                        }
                    }
                }
                else
                {
                    // Case 3: neither the ID nor the name matches, so a repair creates the family
                    // from the person's FamilyName.
                    results += " - Family Name found, but Family missing. Need to create Family: " + person.FamilyName + Environment.NewLine;
                    if (fixProblemData)
                    {
                        Family newFamily = new Family
                        {
                            ID = (person.FamilyID > 0 ? person.FamilyID : _nwsDataObject.FamiliesNextID()),
                            Name = person.FamilyName
                        };

                        person.FamilyID = newFamily.ID;

                        if (person.FamilyHead || newFamily.Name == personDisplayName)
                        {
                            person.FamilyHead = true;
                            newFamily.FamilyHeadID = person.PersonID;
                        }

                        _nwsDataObject.AddUpdateFamily(newFamily, false);
                        // Registering the new family in both lookups makes later persons with the
                        // same ID or name fall into case 1 or 2 instead of creating another
                        // family. This happens only in a fix run, so detection reports each such
                        // person separately.
                        familiesById[newFamily.ID] = newFamily;

                        // The name is always new at this point, because case 3 is reached only
                        // when the name lookup failed.
                        if (!familiesByName.ContainsKey(newFamily.Name))
                        {
                            familiesByName[newFamily.Name] = newFamily;
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Reports publisher reports whose PersonID matches no one in PersonsList, with the date in
        /// the configured short format. A repair deletes the report, working from a copied list.
        /// </summary>
        private string PublisherReportsMaintenance(bool fixProblemData)
        {
            string results = "";

            foreach (var item in _nwsDataObject.PublisherReportsList.ToList())
            {
                if (!_nwsDataObject.PersonsList.Any(x => x.PersonID == item.PersonID))
                {
                    results += " - Publisher Report exists, but no matching person found. PersonID: " + item.PersonID.ToString() + " " + item.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeletePublisherReport(item.ID);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Reports CLM schedules whose language group no longer exists in LanguageGroupsAll, and
        /// deletes them in a fix run.
        /// </summary>
        private string CLMSchedulesMaintenance(bool fixProblemData)
        {
            string results = "";

            foreach (CLMSchedule item in _nwsDataObject.CLMSchedulesList.ToList())
            {
                if (!_nwsDataObject.LanguageGroupsAll.Any(x => x.ID == item.LanguageGroupID))
                {
                    results += " - CLM Schedule exists, but Language Group not found. LanguageGroupID: " + item.LanguageGroupID + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeleteCLMSchedule(item.ID);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Assignments with a negative PersonID are skipped. The rest must match a person in
        /// PersonsListHere, otherwise they are reported with date and part type and deleted in a
        /// fix run.
        /// </summary>
        private string CLMAssignmentsMaintenance(bool fixProblemData)
        {
            string results = "";

            foreach (CLMAssignment item in _nwsDataObject.CLMAssignmentsList.Where(x => x.PersonID >= 0).ToList())
            {
                if (!_nwsDataObject.PersonsListHere.Any(x => x.PersonID == item.PersonID))
                {
                    results += " - CLM Assignment exists, but no matching person found. PersonID: " + item.PersonID.ToString() + " " + item.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + item.PartType.ToString() + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeleteCLMAssignment(item.ID);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Here the schedule's LanguageGroupID is compared with the group ID's string form. A
        /// repair expires the schedule instead of deleting it.
        /// </summary>
        private string WeekendMeetingSchedulesMaintenance(bool fixProblemData)
        {
            string results = "";

            foreach (WeekendMeetingSchedule item in _nwsDataObject.WeekendMeetingSchedules.ToList())
            {
                if (!_nwsDataObject.LanguageGroupsAll.Any(x => x.ID.ToString() == item.LanguageGroupID))
                {
                    results += " - Weekend Meeting Schedule exists, but Language Group not found. LanguageGroupID: " + item.LanguageGroupID + Environment.NewLine;
                    if (fixProblemData)
                    {
                        item.ExpiryDate = DateTime.Now;
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Goes through a copy of AssignmentsList with three branches: local public talks with no
        /// speaker, away talks with UserID 0 or above, and everything else, which is checked for
        /// duplicates.
        /// </summary>
        private string AssignmentsWeekendMaintenance(bool fixProblemData)
        {
            string results = "";

            foreach (var assignment in _nwsDataObject.AssignmentsList.ToList())
            {
                // Skips any copied entry that is no longer in AssignmentsList, so an entry removed
                // earlier in this loop is neither checked nor used to find duplicates.
                if (!_nwsDataObject.AssignmentsList.Any(x => x.ID == assignment.ID)) continue;

                // A local talk counts as empty only when every speaker field is blank and UserID
                // is exactly 0; any one filled field sends it to the duplicate check instead.
                if (assignment.Type == AssignmentTypes.PublicTalk && string.IsNullOrWhiteSpace(assignment.PublicSpeakerCongregationID) && string.IsNullOrWhiteSpace(assignment.OtherCongregationName) && assignment.UserID == 0 && string.IsNullOrWhiteSpace(assignment.VisitingSpeakerName))
                {
                    results += " - Local Public Talk Assignment found with no Congregation and no Public Speaker. Date: " + assignment.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeleteAssignment(assignment.ID);
                    }
                }
                else if (assignment.Type == AssignmentTypes.AwayPublicTalk && assignment.UserID >= 0)
                {
                    // Only exact empty strings count as missing here; the whitespace helper used
                    // above is not applied to these two fields.
                    if (assignment.OutgoingTalkCongregationID == "" && assignment.OtherCongregationName == "")
                    {
                        results += " - Away Public Talk Assignment found, but no Outgoing Congregation." + Environment.NewLine;
                        if (fixProblemData)
                        {
                            _nwsDataObject.DeleteAssignment(assignment.ID);
                        }
                    }
                    else if (!_nwsDataObject.PersonsListHere.Any(x => x.PersonID == assignment.UserID && x.UseForPublicTalksAway))
                    {
                        // The person must exist in PersonsListHere and also be marked
                        // UseForPublicTalksAway; failing either test gets the assignment reported
                        // and deleted in a fix run.
                        results += " - Away Public Talk Assignment found, but Person not found. PersonID: " + assignment.UserID + Environment.NewLine;
                        if (fixProblemData)
                        {
                            _nwsDataObject.DeleteAssignment(assignment.ID);
                        }
                    }
                }
                else
                {
                    // Reached by every assignment not handled above, including public talks that
                    // have speaker details and away talks with a negative UserID.
                    if ((HelperMethods.IsAssignmentWeekend(assignment.Type)) || (assignment.Type == AssignmentTypes.PublicTalk))
                    {
                        if (assignment.Type != AssignmentTypes.AwayPublicTalk)
                        {
                            // A duplicate shares the calendar date, the type and the language
                            // group, but has a different ID. In detection mode each member of a
                            // pair finds the other, so one pair gives two lines.
                            foreach (var duplicateItem in _nwsDataObject.AssignmentsList.Where(x => x.Date.Date == assignment.Date.Date && x.Type == assignment.Type && x.LanguageGroupID == assignment.LanguageGroupID && x.ID != assignment.ID).ToList())
                            {
                                results += " - Duplicate Assignment found. " + duplicateItem.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + ", Type: " + duplicateItem.Type.ToString() + Environment.NewLine;
                                if (fixProblemData)
                                {
                                    _nwsDataObject.DeleteAssignment(duplicateItem.ID);
                                }
                            }
                        }
                    }

                    // Only away talks with a negative UserID reach this point. Matches need the
                    // same date and UserID, and UserID -5 never counts as a duplicate.
                    if (assignment.Type == AssignmentTypes.AwayPublicTalk)
                    {
                        foreach (var duplicateItem in _nwsDataObject.AssignmentsList.Where(x => x.Date.Date == assignment.Date.Date && x.Type == AssignmentTypes.AwayPublicTalk && x.UserID != -5 && x.UserID == assignment.UserID && x.ID != assignment.ID).ToList())
                        {
                            results += " - Duplicate Away Public Talk Assignment found. " + duplicateItem.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + ", Person ID: " + assignment.UserID + Environment.NewLine;
                            if (fixProblemData)
                            {
                                _nwsDataObject.DeleteAssignment(duplicateItem.ID);
                            }
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Validates each duty against the target kind named by AssignTo. Duties with any other
        /// AssignTo value are not checked.
        /// </summary>
        private string DutiesMaintenance(bool fixProblemData)
        {
            string results = "";

            foreach (var item in _nwsDataObject.DutiesList.ToList())
            {
                if (item.AssignTo == AssignToTypes.Person)
                {
                    // Because UserID > 0 is tested inside the lambda, a person duty with UserID 0
                    // or below is always reported, even if some person had that ID.
                    if (!_nwsDataObject.PersonsListHere.Any(x => item.UserID > 0 && x.PersonID == item.UserID))
                    {
                        results += " - Duty (Person) found, but Person not found. PersonID: " + item.UserID + Environment.NewLine;
                        if (fixProblemData)
                        {
                            _nwsDataObject.DeleteDuty(item.ID);
                        }
                    }
                }
                else if (item.AssignTo == AssignToTypes.FieldServiceGroup)
                {
                    // For group duties, UserID holds the field service group ID.
                    if (!_nwsDataObject.FieldServiceGroupsList.Any(x => x.ID == item.UserID))
                    {
                        results += " - Duty (FieldServiceGroup) found, but Field Service Group not found. FieldServiceGroupID: " + item.UserID + Environment.NewLine;
                        if (fixProblemData)
                        {
                            _nwsDataObject.DeleteDuty(item.ID);
                        }
                    }
                }
                else if (item.AssignTo == AssignToTypes.OtherGroup && !_nwsDataObject.OtherGroupsList.Any(x => x.ID == item.UserID))
                {
                    // Other-group duties use UserID as the group ID in the same way.
                    results += " - Duty (OtherGroup) found, but Other Group not found. OtherGroupID: " + item.UserID + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeleteDuty(item.ID);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Checks reservations in Position order for four problems in turn: duplicate slot, unknown
        /// person, missing location and out-of-range date. Each problem ends with continue, so a
        /// reservation is reported at most once.
        /// </summary>
        private string PublicWitnessingReservationsMaintenance(bool fixProblemData)
        {
            string results = "";

            // Person IDs are copied once, so the per-reservation lookup uses the people present
            // when the check starts.
            int[] personIdsHere = _nwsDataObject.PersonsListHere.Select(x => x.PersonID).ToArray();

            foreach (var item in _nwsDataObject.PublicWitnessingReservationsList.OrderBy(x => x.Position).ToList())
            {
                // A duplicate has the same calendar date, ShiftID and Position as another
                // reservation. In detection mode both members of the pair are reported.
                if (_nwsDataObject.PublicWitnessingReservationsList.Any(x => x.Date.Date == item.Date.Date && x.ShiftID == item.ShiftID && x.Position == item.Position && x.ID != item.ID))
                {
                    results += " - Duplicate Public Witnessing Reservation for same Shift and same Position" + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeletePublicWitnessingReservation(item.ID, false);
                    }
                    continue;
                }

                // Only positive PersonIDs are validated; reservations with zero or a negative ID
                // pass this test.
                if (item.PersonID > 0 && !personIdsHere.Contains(item.PersonID))
                {
                    results += " - Public Witnessing Reservation exists, but Person is not found. PersonID: " + item.PersonID + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeletePublicWitnessingReservation(item.ID, false);
                    }
                    continue;
                }

                // The location is found through its shifts, using the first location whose shift
                // list contains the reservation's ShiftID.
                var location = _nwsDataObject.PublicWitnessingLocationsList.FirstOrDefault(x => x.PublicWitnessingShifts.Any(y => y.ID == item.ShiftID));
                if (location == null)
                {
                    results += " - Public Witnessing Reservation exists, but Location is missing or deleted" + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeletePublicWitnessingReservation(item.ID, false);
                    }
                    continue;
                }


                // Only dates are compared, and both ends are inclusive. Example: AvailableTo on
                // the 10th keeps a reservation on the 10th and reports one on the 11th.
                if (location.AvailableFrom.Date > item.Date.Date || location.AvailableTo.Date < item.Date.Date)
                {
                    results += " - Public Witnessing Reservation exists, but falls outside of Location Available From or Available To dates" + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeletePublicWitnessingReservation(item.ID, false);
                    }
                    continue;
                }
            }

            return results;
        }

        /// <summary>
        /// An activity is valid only if an event with its EventID exists and has a StartDate;
        /// otherwise it is reported and, in a fix run, deleted.
        /// </summary>
        private string COVisitActivitiesMaintenance(bool fixProblemData)
        {
            string results = "";

            foreach (var item in _nwsDataObject.COVisitActivitiesList.ToList())
            {
                if (!_nwsDataObject.CongregationEventsList.Any(x => x.ID == item.EventID && x.StartDate != null))
                {
                    results += " - Circuit Overseer Visit Activity exists, but Circuit Overseer Visit Event missing or deleted" + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeleteCOVisitActivity(item.ID);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Territory IDs are copied once, then every address whose TerritoryID is not among them is
        /// reported with its LogAddress and deleted in a fix run.
        /// </summary>
        private string TerritoryAddressesMaintenance(bool fixProblemData)
        {
            string results = "";

            int[] territoryIds = _nwsDataObject.TerritoriesList.Select(x => x.ID).ToArray();

            foreach (var item in _nwsDataObject.TerritoryAddressesList.ToList())
            {
                if (!territoryIds.Contains(item.TerritoryID))
                {
                    results += " - Territory Address exists, but Territory not found. TerritoryID: " + item.TerritoryID + ", Address: " + item.LogAddress + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeleteTerritoryAddress(item.ID, false);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Both ID sets are read when this check starts, so they reflect any address changes made
        /// by the address check just before. The territory test comes first, so an apartment is
        /// reported once, for whichever link fails first.
        /// </summary>
        private string TerritoryAddressApartmentsMaintenance(bool fixProblemData)
        {
            string results = "";

            int[] territoryIds = _nwsDataObject.TerritoriesList.Select(x => x.ID).ToArray();
            int[] territoryAddressIds = _nwsDataObject.TerritoryAddressesList.Select(x => x.ID).ToArray();

            foreach (var item in _nwsDataObject.TerritoryAddressApartmentsList.ToList())
            {
                if (!territoryIds.Contains(item.TerritoryID))
                {
                    results += " - Territory Address Apartment exists, but Territory not found. TerritoryID: " + item.TerritoryID + ", Apartment: " + item.Number + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeleteTerritoryAddressApartment(item.ID, false);
                    }
                }
                else if (!territoryAddressIds.Contains(item.TerritoryAddressID))
                {
                    results += " - Territory Address Apartment exists, but Territory Address not found. TerritoryAddressID: " + item.TerritoryAddressID + ", Apartment: " + item.Number + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeleteTerritoryAddressApartment(item.ID, false);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Territory assignments pointing at a territory ID not in TerritoriesList are reported and
        /// deleted in a fix run.
        /// </summary>
        private string TerritoryAssignmentsMaintenance(bool fixProblemData)
        {
            string results = "";

            int[] territoryIds = _nwsDataObject.TerritoriesList.Select(x => x.ID).ToArray();

            foreach (var item in _nwsDataObject.TerritoryAssignmentsList.ToList())
            {
                if (!territoryIds.Contains(item.TerritoryID))
                {
                    results += " - Territory Assignment exists, but Territory not found. Territory ID: " + item.TerritoryID + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeleteTerritoryAssignment(item.ID);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Territory labels follow the same rule: an unknown TerritoryID means the label is
        /// reported and, in a fix run, deleted.
        /// </summary>
        private string TerritoryLabelsMaintenance(bool fixProblemData)
        {
            string results = "";

            int[] territoryIds = _nwsDataObject.TerritoriesList.Select(x => x.ID).ToArray();

            foreach (var item in _nwsDataObject.TerritoryLabelsList.ToList())
            {
                if (!territoryIds.Contains(item.TerritoryID))
                {
                    results += " - Territory Label exists, but Territory not found. Territory ID: " + item.TerritoryID + Environment.NewLine;
                    if (fixProblemData)
                    {
                        _nwsDataObject.DeleteTerritoryLabel(item.ID);
                    }
                }
            }

            return results;
        }
    }
}
