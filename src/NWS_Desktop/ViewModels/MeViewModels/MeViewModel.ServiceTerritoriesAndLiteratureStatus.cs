/*
 * Builds the status text that MeViewModel shows for the field service schedule, territories and
 * literature requests. It reads lists and settings from _nwsDataObject and writes the results into
 * view-model properties. Each method first clears the properties it owns and then counts matching
 * items. The list sections fill up to six numbered slots, each pairing an ID or date with a
 * display string; a seventh match appends "..." to slot six, and later matches only raise the
 * count. A summary line is then built from the total, or a "none" message is used when nothing
 * matched. The three methods share no local state, so they can run in any order.
 */
using NWS_Desktop.Models;
using MicroMvvm;
using System;
using System.Linq;
using System.Windows;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.UI_Objects;

namespace NWS_Desktop.ViewModels.MeViewModels
{
    partial class MeViewModel : ObservableObject
    {
        /// <summary>
        /// Walks forward one week at a time for FieldServiceNotScheduledPeriod weeks. A week with
        /// no meeting in FieldServiceMeetingsList is counted in n. In a week that has meetings,
        /// each meeting whose conductor or custom assignment person is away at the meeting time
        /// adds to c, and one meeting can add two. Example: a period of 4 with meetings only in
        /// week two, whose conductor is away, gives n = 3 and c = 1.
        /// </summary>
        private void SetFieldServiceScheduleStatus()
        {
            // Both summary strings are cleared so text from an earlier run cannot remain when the
            // new counts no longer set it; FieldServiceScheduledDisplay is set again only when n
            // and c are both zero.
            FieldServiceScheduledDisplay = FieldServiceNotScheduledDisplay = "";
            // new DateTime() is DateTime.MinValue and marks a slot with no week in it; slots above
            // the final count keep this value and an empty display.
            FieldServiceNotScheduled6Date = FieldServiceNotScheduled5Date = FieldServiceNotScheduled4Date = FieldServiceNotScheduled3Date = FieldServiceNotScheduled2Date = FieldServiceNotScheduled1Date = new DateTime();
            FieldServiceNotScheduled5Display = FieldServiceNotScheduled6Display = FieldServiceNotScheduled4Display = FieldServiceNotScheduled3Display = FieldServiceNotScheduled2Display = FieldServiceNotScheduled1Display = "";
            // n counts unscheduled weeks across the whole period, not just the six that get slots.
            var n = 0;

            FieldServiceAwayConflictsDisplay = "";
            FieldServiceAwayConflicts6Date = FieldServiceAwayConflicts5Date = FieldServiceAwayConflicts4Date = FieldServiceAwayConflicts3Date = FieldServiceAwayConflicts2Date = FieldServiceAwayConflicts1Date = new DateTime();
            FieldServiceAwayConflicts5Display = FieldServiceAwayConflicts6Display = FieldServiceAwayConflicts4Display = FieldServiceAwayConflicts3Display = FieldServiceAwayConflicts2Display = FieldServiceAwayConflicts1Display = "";
            // c counts away conflicts, one for each away person in each meeting.
            var c = 0;

            var d1 = DateTime.Now;
            // The week grid starts from the date GetNextWeekday returns for Monday, given a date
            // six days before now; every later week start is that date plus a multiple of seven
            // days.
            var d = HelperMethods.GetNextWeekday(d1.AddDays(-6), DayOfWeek.Monday);
            // The bound is the start plus the period times seven days, tested with less-than, so
            // exactly FieldServiceNotScheduledPeriod weeks are visited: a period of 4 gives starts
            // at 0, 7, 14 and 21 days. A period of zero or less visits no weeks and leaves n and c
            // at zero.
            for (DateTime n1 = d; n1 < d.AddDays(_nwsDataObject.Settings.FieldServiceNotScheduledPeriod * 7); n1 = n1.AddDays(7))
            {
                // Comparing .Date values turns each week into a whole-day range, from the start
                // day up to but excluding the same weekday seven days later, whatever time of day
                // the meeting or n1 carries. The query is deferred, so Count() and the later
                // foreach each enumerate the list again.
                var FieldServiceMeetings = _nwsDataObject.FieldServiceMeetingsList.Where(x => x.DateAndTime.Date >= n1.Date && x.DateAndTime.Date < n1.AddDays(7).Date);
                // An empty week fills the next unscheduled slot with its start date and a date
                // range from the start day through six days later.
                if (FieldServiceMeetings.Count() == 0)
                {
                    n++;
                    // Slot one has no leading space, while slots two to six start with one, so the
                    // six displays can be shown side by side as a spaced list.
                    if (n == 1)
                    {
                        FieldServiceNotScheduled1Date = n1;
                        FieldServiceNotScheduled1Display = HelperMethods.GetDateRangeString(n1, n1.AddDays(6), _nwsDataObject.Settings.DateRangeFormat, _nwsDataObject.ProgramLanguageCultureInfo, true, false);
                    }
                    else if (n == 2)
                    {
                        FieldServiceNotScheduled2Date = n1;
                        FieldServiceNotScheduled2Display = " " + HelperMethods.GetDateRangeString(n1, n1.AddDays(6), _nwsDataObject.Settings.DateRangeFormat, _nwsDataObject.ProgramLanguageCultureInfo, true, false);
                    }
                    else if (n == 3)
                    {
                        FieldServiceNotScheduled3Date = n1;
                        FieldServiceNotScheduled3Display = " " + HelperMethods.GetDateRangeString(n1, n1.AddDays(6), _nwsDataObject.Settings.DateRangeFormat, _nwsDataObject.ProgramLanguageCultureInfo, true, false);
                    }
                    else if (n == 4)
                    {
                        FieldServiceNotScheduled4Date = n1;
                        FieldServiceNotScheduled4Display = " " + HelperMethods.GetDateRangeString(n1, n1.AddDays(6), _nwsDataObject.Settings.DateRangeFormat, _nwsDataObject.ProgramLanguageCultureInfo, true, false);
                    }
                    else if (n == 5)
                    {
                        FieldServiceNotScheduled5Date = n1;
                        FieldServiceNotScheduled5Display = " " + HelperMethods.GetDateRangeString(n1, n1.AddDays(6), _nwsDataObject.Settings.DateRangeFormat, _nwsDataObject.ProgramLanguageCultureInfo, true, false);
                    }
                    else if (n == 6)
                    {
                        FieldServiceNotScheduled6Date = n1;
                        FieldServiceNotScheduled6Display = " " + HelperMethods.GetDateRangeString(n1, n1.AddDays(6), _nwsDataObject.Settings.DateRangeFormat, _nwsDataObject.ProgramLanguageCultureInfo, true, false);
                    }
                    else if (n == 7)
                    {
                        // The seventh empty week only marks slot six as cut short; from the eighth
                        // week on nothing is written to the slots, though n keeps counting. With
                        // nine empty weeks, slots one to six are filled, slot six ends with "...",
                        // and the summary shows 9.
                        FieldServiceNotScheduled6Display += "...";
                    }
                }
                else
                {
                    // Check conductor and substitute away conflicts
                    foreach (FieldServiceMeeting fieldServiceMeeting in FieldServiceMeetings)
                    {
                        // The conductor and the custom assignment person are each checked against
                        // the meeting's date and time, and each uses the same slot filling.
                        if (_nwsDataObject.IsAway(fieldServiceMeeting.ConductorID, fieldServiceMeeting.DateAndTime))
                        {
                            c++;
                            if (c == 1)
                            {
                                // The conflict date slot stores the week start n1, not the meeting
                                // date; the meeting date appears only inside the display text.
                                FieldServiceAwayConflicts1Date = n1;
                                // The display joins the meeting date, formatted with the
                                // ShortDateFormat setting, and the person's display name with a
                                // space.
                                FieldServiceAwayConflicts1Display = fieldServiceMeeting.DateAndTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(fieldServiceMeeting.ConductorID, NameFormats.DisplayName, "", false);
                            }
                            else if (c == 2)
                            {
                                FieldServiceAwayConflicts2Date = n1;
                                FieldServiceAwayConflicts2Display = " " + fieldServiceMeeting.DateAndTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(fieldServiceMeeting.ConductorID, NameFormats.DisplayName, "", false);
                            }
                            else if (c == 3)
                            {
                                FieldServiceAwayConflicts3Date = n1;
                                FieldServiceAwayConflicts3Display = " " + fieldServiceMeeting.DateAndTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(fieldServiceMeeting.ConductorID, NameFormats.DisplayName, "", false);
                            }
                            else if (c == 4)
                            {
                                FieldServiceAwayConflicts4Date = n1;
                                FieldServiceAwayConflicts4Display = " " + fieldServiceMeeting.DateAndTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(fieldServiceMeeting.ConductorID, NameFormats.DisplayName, "", false);
                            }
                            else if (c == 5)
                            {
                                FieldServiceAwayConflicts5Date = n1;
                                FieldServiceAwayConflicts5Display = " " + fieldServiceMeeting.DateAndTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(fieldServiceMeeting.ConductorID, NameFormats.DisplayName, "", false);
                            }
                            else if (c == 6)
                            {
                                FieldServiceAwayConflicts6Date = n1;
                                FieldServiceAwayConflicts6Display = " " + fieldServiceMeeting.DateAndTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(fieldServiceMeeting.ConductorID, NameFormats.DisplayName, "", false);
                            }
                            else if (c == 7)
                            {
                                FieldServiceAwayConflicts6Display += "...";
                            }
                        }

                        // This second check runs even when the conductor was already found away,
                        // so one meeting can fill two consecutive slots; these entries use the
                        // custom assignment person's name.
                        if (_nwsDataObject.IsAway(fieldServiceMeeting.CustomAssignmentPersonID, fieldServiceMeeting.DateAndTime))
                        {
                            c++;
                            if (c == 1)
                            {
                                FieldServiceAwayConflicts1Date = n1;
                                FieldServiceAwayConflicts1Display = fieldServiceMeeting.DateAndTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(fieldServiceMeeting.CustomAssignmentPersonID, NameFormats.DisplayName, "", false);
                            }
                            else if (c == 2)
                            {
                                FieldServiceAwayConflicts2Date = n1;
                                FieldServiceAwayConflicts2Display = " " + fieldServiceMeeting.DateAndTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(fieldServiceMeeting.CustomAssignmentPersonID, NameFormats.DisplayName, "", false);
                            }
                            else if (c == 3)
                            {
                                FieldServiceAwayConflicts3Date = n1;
                                FieldServiceAwayConflicts3Display = " " + fieldServiceMeeting.DateAndTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(fieldServiceMeeting.CustomAssignmentPersonID, NameFormats.DisplayName, "", false);
                            }
                            else if (c == 4)
                            {
                                FieldServiceAwayConflicts4Date = n1;
                                FieldServiceAwayConflicts4Display = " " + fieldServiceMeeting.DateAndTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(fieldServiceMeeting.CustomAssignmentPersonID, NameFormats.DisplayName, "", false);
                            }
                            else if (c == 5)
                            {
                                FieldServiceAwayConflicts5Date = n1;
                                FieldServiceAwayConflicts5Display = " " + fieldServiceMeeting.DateAndTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(fieldServiceMeeting.CustomAssignmentPersonID, NameFormats.DisplayName, "", false);
                            }
                            else if (c == 6)
                            {
                                FieldServiceAwayConflicts6Date = n1;
                                FieldServiceAwayConflicts6Display = " " + fieldServiceMeeting.DateAndTime.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(fieldServiceMeeting.CustomAssignmentPersonID, NameFormats.DisplayName, "", false);
                            }
                            else if (c == 7)
                            {
                                FieldServiceAwayConflicts6Display += "...";
                            }
                        }
                    }
                }
            }

            // The summary puts the full count before the localized label, so it can report more
            // than the six slots shown.
            if (n > 0)
            {
                FieldServiceNotScheduledDisplay = n.ToString() + " " + _nwsDataObject.ProgramUI.FieldServiceNotScheduled;
            }

            if (c > 0)
            {
                // Conflicts get their own summary, set independently of n, so both summaries can
                // appear at once.
                FieldServiceAwayConflictsDisplay = c.ToString() + " " + _nwsDataObject.ProgramUI.AwayPeriodConflicts;
            }

            // The all-scheduled message appears only when there are neither empty weeks nor
            // conflicts, and it names the period checked: a period of 4 shows the label followed
            // by "(4 weeks)", using the localized word for weeks in lower case.
            if (n == 0 && c == 0)
            {
                FieldServiceScheduledDisplay = _nwsDataObject.ProgramUI.AllFieldServiceScheduled + " (" + _nwsDataObject.Settings.FieldServiceNotScheduledPeriod.ToString() + " " + _nwsDataObject.ProgramUI.Weeks.ToLower() + ")";
            }
        }

        /// <summary>
        /// Fills four independent status lists in turn: overdue territories, addresses marked new
        /// from a publisher, territories with publisher notes, and addresses or apartments with
        /// publisher notes. Each section resets its own properties, counts with its own counter,
        /// and fills up to six ID and display slots in list order. Each then ends with either a
        /// summary or a "none" message.
        /// </summary>
        private void SetTerritoriesStatus()
        {
            // Territories Overdue
            TerritoriesOverdueDisplay = NoTerritoriesOverdueDisplay = "";
            // An ID of zero marks an unused slot.
            TerritoriesOverdue6ID = TerritoriesOverdue5ID = TerritoriesOverdue4ID = TerritoriesOverdue3ID = TerritoriesOverdue2ID = TerritoriesOverdue1ID = 0;
            TerritoriesOverdue6Display = TerritoriesOverdue5Display = TerritoriesOverdue4Display = TerritoriesOverdue3Display = TerritoriesOverdue2Display = TerritoriesOverdue1Display = "";
            var n = 0;
            foreach (Territory t in _nwsDataObject.TerritoriesList) 
            {
                // Territories for which GetTerritoryDateAssigned returns no date are skipped and
                // never counted as overdue.
                if (_nwsDataObject.GetTerritoryDateAssigned(t.ID, true) != null)
                {
                    // A territory is overdue when its assigned date is strictly earlier than now
                    // minus TerritoriesOverduePeriod months: with a period of 4, one assigned five
                    // months ago counts and one assigned three months ago does not.
                    if (_nwsDataObject.GetTerritoryDateAssigned(t.ID, true) < DateTime.Now.AddMonths(-_nwsDataObject.CongregationTerritory.TerritoriesOverduePeriod))
                    {
                        n++;
                        // Slots are filled in TerritoriesList order, so the first six overdue
                        // territories in that list are the ones shown.
                        if (n == 1)
                        {
                            TerritoriesOverdue1ID = t.ID;
                            // Overdue entries pass the territory object with a zero ID to
                            // GetTerritoryCodeAndName, while the address sections below pass a
                            // territory ID and null.
                            TerritoriesOverdue1Display = _nwsDataObject.GetTerritoryCodeAndName(0, t);
                        }
                        else if (n == 2)
                        {
                            TerritoriesOverdue2ID = t.ID;
                            TerritoriesOverdue2Display = " " + _nwsDataObject.GetTerritoryCodeAndName(0, t);
                        }
                        else if (n == 3)
                        {
                            TerritoriesOverdue3ID = t.ID;
                            TerritoriesOverdue3Display = " " + _nwsDataObject.GetTerritoryCodeAndName(0, t);
                        }
                        else if (n == 4)
                        {
                            TerritoriesOverdue4ID = t.ID;
                            TerritoriesOverdue4Display = " " + _nwsDataObject.GetTerritoryCodeAndName(0, t);
                        }
                        else if (n == 5)
                        {
                            TerritoriesOverdue5ID = t.ID;
                            TerritoriesOverdue5Display = " " + _nwsDataObject.GetTerritoryCodeAndName(0, t);
                        }
                        else if (n == 6)
                        {
                            TerritoriesOverdue6ID = t.ID;
                            TerritoriesOverdue6Display = " " + _nwsDataObject.GetTerritoryCodeAndName(0, t);
                        }
                        else if (n == 7)
                        {
                            // Only the seventh match appends the marker, so slot six never gets
                            // more than one "...".
                            TerritoriesOverdue6Display += "...";
                        }
                    }
                }
            }

            // Exactly one of the two overdue strings is assigned here; the "none" message includes
            // the period in months, for example "(4 months)" when the period is 4.
            if (n > 0)
            {
                TerritoriesOverdueDisplay = n.ToString() + " " + _nwsDataObject.ProgramUI.TerritoriesOverdue;
            }
            else
            {
                NoTerritoriesOverdueDisplay = _nwsDataObject.ProgramUI.NoTerritoriesOverdue + " (" + _nwsDataObject.CongregationTerritory.TerritoriesOverduePeriod.ToString() + " " + _nwsDataObject.ProgramUI.Months.ToLower() + ")";
            }

            // New Addresses
            NewAddressDisplay = NoNewAddressDisplay = "";
            NewAddress6ID = NewAddress5ID = NewAddress4ID = NewAddress3ID = NewAddress2ID = NewAddress1ID = 0;
            NewAddress6Display = NewAddress5Display = NewAddress4Display = NewAddress3Display = NewAddress2Display = NewAddress1Display = "";
            var e = 0;
            // This counts addresses, not territories. The slots hold each address's TerritoryID,
            // so a territory with three new addresses fills three slots with the same name and
            // adds three to e.
            foreach (TerritoryAddress dd in _nwsDataObject.TerritoryAddressesList.Where(x => x.Status == (int)AddressVisitStatuses.NewFromPublisher))
            {
                e++;
                if (e == 1)
                {
                    NewAddress1ID = dd.TerritoryID;
                    NewAddress1Display = _nwsDataObject.GetTerritoryCodeAndName(dd.TerritoryID, null);
                }
                else if (e == 2)
                {
                    NewAddress2ID = dd.TerritoryID;
                    NewAddress2Display = " " + _nwsDataObject.GetTerritoryCodeAndName(dd.TerritoryID, null);
                }
                else if (e == 3)
                {
                    NewAddress3ID = dd.TerritoryID;
                    NewAddress3Display = " " + _nwsDataObject.GetTerritoryCodeAndName(dd.TerritoryID, null);
                }
                else if (e == 4)
                {
                    NewAddress4ID = dd.TerritoryID;
                    NewAddress4Display = " " + _nwsDataObject.GetTerritoryCodeAndName(dd.TerritoryID, null);
                }
                else if (e == 5)
                {
                    NewAddress5ID = dd.TerritoryID;
                    NewAddress5Display = " " + _nwsDataObject.GetTerritoryCodeAndName(dd.TerritoryID, null);
                }
                else if (e == 6)
                {
                    NewAddress6ID = dd.TerritoryID;
                    NewAddress6Display = " " + _nwsDataObject.GetTerritoryCodeAndName(dd.TerritoryID, null);
                }
                else if (e == 7)
                {
                    NewAddress6Display += "...";
                }
            }

            // The new-address summary shows the address count before the localized label.
            if (e > 0)
            {
                NewAddressDisplay = e.ToString() + " " + _nwsDataObject.ProgramUI.NewAddresses;
            }
            else
            {
                NoNewAddressDisplay = _nwsDataObject.ProgramUI.NoNewAddresses;
            }

            // Notes From Publisher - Territories
            TerritoryHasPublisherNotesDisplay = NoTerritoryHasPublisherNotesDisplay = "";
            TerritoryHasPublisherNotes6ID = TerritoryHasPublisherNotes5ID = TerritoryHasPublisherNotes4ID = TerritoryHasPublisherNotes3ID = TerritoryHasPublisherNotes2ID = TerritoryHasPublisherNotes1ID = 0;
            TerritoryHasPublisherNotes6Display = TerritoryHasPublisherNotes5Display = TerritoryHasPublisherNotes4Display = TerritoryHasPublisherNotes3Display = TerritoryHasPublisherNotes2Display = TerritoryHasPublisherNotes1Display = "";
            var g = 0;
            // Territories whose NotesFromPublisher is null, empty or only whitespace are left out.
            foreach (Territory dt in _nwsDataObject.TerritoriesList.Where(x => !String.IsNullOrWhiteSpace(x.NotesFromPublisher)))
            {
                g++;
                if (g == 1)
                {
                    TerritoryHasPublisherNotes1ID = dt.ID;
                    TerritoryHasPublisherNotes1Display = " " + _nwsDataObject.GetTerritoryCodeAndName(0, dt);
                }
                else if (g == 2)
                {
                    TerritoryHasPublisherNotes2ID = dt.ID;
                    TerritoryHasPublisherNotes2Display = " " + _nwsDataObject.GetTerritoryCodeAndName(0, dt);
                }
                else if (g == 3)
                {
                    TerritoryHasPublisherNotes3ID = dt.ID;
                    TerritoryHasPublisherNotes3Display = " " + _nwsDataObject.GetTerritoryCodeAndName(0, dt);
                }
                else if (g == 4)
                {
                    TerritoryHasPublisherNotes4ID = dt.ID;
                    TerritoryHasPublisherNotes4Display = " " + _nwsDataObject.GetTerritoryCodeAndName(0, dt);
                }
                else if (g == 5)
                {
                    TerritoryHasPublisherNotes5ID = dt.ID;
                    TerritoryHasPublisherNotes5Display = " " + _nwsDataObject.GetTerritoryCodeAndName(0, dt);
                }
                else if (g == 6)
                {
                    TerritoryHasPublisherNotes6ID = dt.ID;
                    TerritoryHasPublisherNotes6Display = " " + _nwsDataObject.GetTerritoryCodeAndName(0, dt);
                }
                else if (g == 7)
                {
                    TerritoryHasPublisherNotes6Display += "...";
                }
            }
            if (g > 0)
            {
                // This summary puts the label first and the count after a colon, for example the
                // label followed by ": 3" for three territories with notes.
                TerritoryHasPublisherNotesDisplay = _nwsDataObject.ProgramUI.NotesFromPublisher + ": " + g.ToString();
            }
            else
            {
                NoTerritoryHasPublisherNotesDisplay = _nwsDataObject.ProgramUI.NoTerritoryNotesFromPublishers;
            }

            // Notes From Publisher - Addresses
            TerritoryHasAddressNotesDisplay = NoTerritoryHasAddressNotesDisplay = "";
            TerritoryHasAddressNotes6ID = TerritoryHasAddressNotes5ID = TerritoryHasAddressNotes4ID = TerritoryHasAddressNotes3ID = TerritoryHasAddressNotes2ID = TerritoryHasAddressNotes1ID = 0;
            TerritoryHasAddressNotes6Display = TerritoryHasAddressNotes5Display = TerritoryHasAddressNotes4Display = TerritoryHasAddressNotes3Display = TerritoryHasAddressNotes2Display = TerritoryHasAddressNotes1Display = "";
            var f = 0;
            // Address notes and apartment notes share the counter f, so both loops fill one set of
            // slots: addresses first, then apartments continuing from where the addresses stopped.
            foreach (TerritoryAddress ex in _nwsDataObject.TerritoryAddressesList.Where(x => !String.IsNullOrWhiteSpace(x.NotesFromPublisher)))
            {
                f++;
                if (f == 1)
                {
                    TerritoryHasAddressNotes1ID = ex.TerritoryID;
                    // Address entries carry no marker; only the apartment entries below add "*".
                    TerritoryHasAddressNotes1Display = _nwsDataObject.GetTerritoryCodeAndName(ex.TerritoryID, null);
                }
                else if (f == 2)
                {
                    TerritoryHasAddressNotes2ID = ex.TerritoryID;
                    TerritoryHasAddressNotes2Display = " " + _nwsDataObject.GetTerritoryCodeAndName(ex.TerritoryID, null);
                }
                else if (f == 3)
                {
                    TerritoryHasAddressNotes3ID = ex.TerritoryID;
                    TerritoryHasAddressNotes3Display = " " + _nwsDataObject.GetTerritoryCodeAndName(ex.TerritoryID, null);
                }
                else if (f == 4)
                {
                    TerritoryHasAddressNotes4ID = ex.TerritoryID;
                    TerritoryHasAddressNotes4Display = " " + _nwsDataObject.GetTerritoryCodeAndName(ex.TerritoryID, null);
                }
                else if (f == 5)
                {
                    TerritoryHasAddressNotes5ID = ex.TerritoryID;
                    TerritoryHasAddressNotes5Display = " " + _nwsDataObject.GetTerritoryCodeAndName(ex.TerritoryID, null);
                }
                else if (f == 6)
                {
                    TerritoryHasAddressNotes6ID = ex.TerritoryID;
                    TerritoryHasAddressNotes6Display = " " + _nwsDataObject.GetTerritoryCodeAndName(ex.TerritoryID, null);
                }
                else if (f == 7)
                {
                    TerritoryHasAddressNotes6Display += "...";
                }
            }
            // Apartment entries get a trailing "*" to tell them apart from address entries.
            // Example: four addresses and three apartments with notes fill slots one to four with
            // addresses and five and six with apartments. The third apartment then appends "..."
            // to slot six, and the summary shows 7.
            foreach (TerritoryAddressApartment address in _nwsDataObject.TerritoryAddressApartmentsList.Where(x => !String.IsNullOrWhiteSpace(x.NotesFromPublisher)))
            {
                f++;
                if (f == 1)
                {
                    TerritoryHasAddressNotes1ID = address.TerritoryID;
                    TerritoryHasAddressNotes1Display = _nwsDataObject.GetTerritoryCodeAndName(address.TerritoryID, null) + "*";
                }
                else if (f == 2)
                {
                    TerritoryHasAddressNotes2ID = address.TerritoryID;
                    TerritoryHasAddressNotes2Display = " " + _nwsDataObject.GetTerritoryCodeAndName(address.TerritoryID, null) + "*";
                }
                else if (f == 3)
                {
                    TerritoryHasAddressNotes3ID = address.TerritoryID;
                    TerritoryHasAddressNotes3Display = " " + _nwsDataObject.GetTerritoryCodeAndName(address.TerritoryID, null) + "*";
                }
                else if (f == 4)
                {
                    TerritoryHasAddressNotes4ID = address.TerritoryID;
                    TerritoryHasAddressNotes4Display = " " + _nwsDataObject.GetTerritoryCodeAndName(address.TerritoryID, null) + "*";
                }
                else if (f == 5)
                {
                    TerritoryHasAddressNotes5ID = address.TerritoryID;
                    TerritoryHasAddressNotes5Display = " " + _nwsDataObject.GetTerritoryCodeAndName(address.TerritoryID, null) + "*";
                }
                else if (f == 6)
                {
                    TerritoryHasAddressNotes6ID = address.TerritoryID;
                    TerritoryHasAddressNotes6Display = " " + _nwsDataObject.GetTerritoryCodeAndName(address.TerritoryID, null) + "*";
                }
                else if (f == 7)
                {
                    TerritoryHasAddressNotes6Display += "...";
                }
            }
            // The summary joins two localized labels, TerritoryAddresses and NotesFromPublisher,
            // and reports the combined count of addresses and apartments.
            if (f > 0)
            {
                TerritoryHasAddressNotesDisplay = _nwsDataObject.ProgramUI.TerritoryAddresses + " " + _nwsDataObject.ProgramUI.NotesFromPublisher + ": " + f.ToString();
            }
            else
            {
                NoTerritoryHasAddressNotesDisplay = _nwsDataObject.ProgramUI.NoTerritoryAddressNotesFromPublishers;
            }
        }

        /// <summary>
        /// Counts literature requests by status and sets one display string for each of the two
        /// counts. Requests with status 0 count as requested and those with status 2 as waiting to
        /// be delivered; any other status, such as 1, adds to neither count.
        /// </summary>
        private void SetLiteratureStatus()
        {
            LiteratureRequestedDisplay = LiteratureWaitingToDeliverDisplay = "";
            LiteratureWaitingToDeliverCount = LiteratureRequestedCount = 0;

            // Count with a predicate walks the whole list once per call; an empty list gives zero
            // for both counts.
            LiteratureRequestedCount = _nwsDataObject.LiteratureRequestsList.Count(x => x.Status == 0);
            LiteratureWaitingToDeliverCount = _nwsDataObject.LiteratureRequestsList.Count(x => x.Status == 2);
            // Each display is always assigned either the count text or the matching "none"
            // message, so neither keeps the empty value set at the start.
            if (LiteratureRequestedCount > 0)
            {
                LiteratureRequestedDisplay = _nwsDataObject.ProgramUI.LiteratureRequestsWaitingToBeOrdered + ": " + LiteratureRequestedCount;
            }
            else
            {
                LiteratureRequestedDisplay = _nwsDataObject.ProgramUI.NoLiteratureRequestsWaitingToBeOrdered;
            }

            if (LiteratureWaitingToDeliverCount > 0)
            {
                LiteratureWaitingToDeliverDisplay = _nwsDataObject.ProgramUI.LiteratureRequestsWaitingToBeDelivered + ": " + LiteratureWaitingToDeliverCount;
            }
            else
            {
                LiteratureWaitingToDeliverDisplay = _nwsDataObject.ProgramUI.NoLiteratureRequestsWaitingToBeDelivered;
            }
        }
    }
}
