/*
 * Static helpers that turn meeting, duty, territory and schedule data held in a
 * CongregationDataViewModel into lookup keys, display labels, sort orders, formatted text and
 * meeting time slots. The part-type tests IsAssistantPart, IsApplyOrBibleReadingPart and
 * GetApplyPartType decide which branch BuildRecentPartKeys, DescribeAssignment and GetMeetingTimes
 * take. The four duty predicates are checked in a fixed order by GetDutyTypeCategory.
 * GetMeetingTimes builds each slot start from the one before it, so its unlabeled result list is
 * only meaningful by position.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        /// <summary>
        /// Builds "Recent &lt;label&gt;" keys for a part, ordered from the most specific label to
        /// the most general, with AnyPart always last. For example, a Bible reading gives Recent
        /// BibleReading, then Recent AnySchoolPart, then Recent AnyPart. The date is used only in
        /// the final fallback branch, and applyPartType only in the apply branch.
        /// </summary>
        internal static List<string> BuildRecentPartKeys(CongregationDataViewModel Report, DateTime date, PartTypes partType, ApplyPartTypes applyPartType)
        {
            List<string> keys = new List<string>();

            // Opening and closing prayers share one Prayer key, so they are not told apart here.
            if (partType == PartTypes.OpeningPrayer || partType == PartTypes.ClosingPrayer)
            {
                keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.ProgramUI.Prayer);
                keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.ProgramUI.AnyPart);
            }
            else if (partType == PartTypes.Living1 || partType == PartTypes.Living2 || partType == PartTypes.Living3)
            {
                keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.ProgramUI.LivingParts);
                keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.ProgramUI.AnyPart);
            }
            else if (partType == PartTypes.BibleReading)
            {
                keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.ProgramUI.BibleReading);
                keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.ProgramUI.AnySchoolPart);
                keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.ProgramUI.AnyPart);
            }
            else if (IsAssistantPart(partType))
            {
                keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.ProgramUI.AssistantCLM);
                keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.ProgramUI.AnySchoolPart);
                keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.ProgramUI.AnyPart);
            }
            else if (IsApplyOrBibleReadingPart(partType))
            {
                // Both talk kinds map to the single Talk key, while every other apply type uses
                // its own label from UiLabelResolver.
                if (applyPartType == ApplyPartTypes.Talk || applyPartType == ApplyPartTypes.ExplainingYourBeliefsTalk)
                {
                    keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.ProgramUI.Talk);
                }
                else
                {
                    keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + UiLabelResolver.GetApplyPartLabel(Report.ProgramUI, applyPartType, string.Empty));
                }
                // Both school-part keys are added, with and without the assistant wording, so
                // either variant can be matched.
                keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.ProgramUI.SchoolPart + "(" + Report.ProgramUI.IncludingAssistant + ")");
                keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.ProgramUI.SchoolPart + "(" + Report.ProgramUI.NotIncludingAssistant + ")");
                keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.ProgramUI.AnyPart);
            }
            else
            {
                // Any other part type takes its label from the program title, looked up with
                // language group -2.
                keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.GetPartDisplayTitle(date, partType, -2));
                keys.Add(Report.ProgramUI.Recent + Report.ProgramUI.SPACECHAR + Report.ProgramUI.AnyPart);
            }

            return keys;
        }


        /// <summary>
        /// Returns a one-line label for a CLM assignment: the part name, then "With
        /// &lt;partner&gt;" when the counterpart part has someone assigned, then an optional school
        /// abbreviation in parentheses. Part types that fail IsApplyOrBibleReadingPart only get the
        /// PartTypes label.
        /// </summary>
        internal static string DescribeAssignment(CongregationDataViewModel Report, CLMAssignment Assignment, bool IncludeSchool)
        {
            string description = string.Empty;

            if (IsApplyOrBibleReadingPart(Assignment.PartType))
            {
                if (Assignment.PartType == PartTypes.BibleReading)
                {
                    description = Report.CongregationLanguageUI.BibleReading;
                }
                else if (IsAssistantPart(Assignment.PartType))
                {
                    description = Report.ProgramUI.AssistantCLM;
                }
                else if (IsApplyOrBibleReadingPart(Assignment.PartType))
                {
                    // The apply type is stored on the week's schedule, matched by calendar date
                    // and language group. If no schedule matches, the description stays empty but
                    // the partner and school text are still appended.
                    CLMSchedule schedule = Report.CLMSchedulesList.FirstOrDefault(s => s.Date.Date == Assignment.Date.Date && s.LanguageGroupID == Assignment.LanguageGroupID);
                    if (schedule != null)
                    {
                        ApplyPartTypes applyPartType = GetApplyPartType(Assignment.PartType, schedule);

                        if (applyPartType == ApplyPartTypes.Talk || applyPartType == ApplyPartTypes.ExplainingYourBeliefsTalk)
                        {
                            description = Report.ProgramUI.Talk;
                        }
                        else
                        {
                            description = UiLabelResolver.GetApplyPartLabel(Report.ProgramUI, applyPartType, string.Empty);
                        }
                    }
                }
                else
                {
                    description = Report.GetPartDisplayTitle(Assignment.Date, Assignment.PartType, Assignment.LanguageGroupID);
                }

                // The partner is whoever holds the counterpart part (from GetPartTypeCounterpart)
                // in the same week, school and language group, formatted as family head or
                // assistant.
                String partnerName = Report.GetAssignedPersonLabel(Assignment.Date, GetPartTypeCounterpart(Assignment.PartType), Assignment.School, Assignment.LanguageGroupID, NameFormat.FamilyHeadAssistant, false);

                if (!string.IsNullOrWhiteSpace(partnerName))
                {
                    description += Report.ProgramUI.SPACECHAR + Report.ProgramUI.With + Report.ProgramUI.SPACECHAR + partnerName;
                }

                if (IncludeSchool)
                {
                    // School numbers are 1-based, so school 1 reads index 0. An index out of range
                    // gives null from ElementAtOrDefault, which concatenates as empty parentheses.
                    description += "(" + Report.ProgramUI.SchoolHallTypesAbbreviated.ElementAtOrDefault(Assignment.School - 1) + ")";
                }
            }
            else
            {
                // The enum value is used directly as an index into the localized PartTypes labels,
                // so the label list must follow the enum order.
                description = Report.ProgramUI.PartTypes.ElementAtOrDefault((int)Assignment.PartType);
            }

            return description;
        }

        /// <summary>
        /// Computes the slot start times for a midweek meeting from the template part lengths, each
        /// slot chained from the previous one. Example: start 19:00, treasures talk 10 and gems 10
        /// give opening comments 19:05, treasures 19:06, gems 19:16 and Bible reading 19:26. Apply
        /// 1 then starts 5 minutes later at 19:31. The 17 values are returned in a fixed order that
        /// callers index by position.
        /// </summary>
        internal static List<DateTime> GetMeetingTimes(CongregationDataViewModel Report, CLMSchedule Template, OtherGroup ReportGroup, CongregationEvent Event)
        {
            DateTime start, apply2Start, apply3Start, apply4Start, applyEnd, cbsStart, cbsEnd, eventPartStart;
            ApplyPartTypes apply1Type, apply2Type, apply3Type, apply4Type;

            // cbsEnd and eventPartStart both begin at default(DateTime); exactly one of them is
            // overwritten further down.
            eventPartStart = default;
            cbsStart = cbsEnd = eventPartStart;

            start = Report.Congregation.MidweekMeetingTime;

            // A group ID of -2 means the congregation's own meeting time is used; any other group
            // supplies its own start time.
            if (ReportGroup.ID != -2)
            {
                start = ReportGroup.MidweekMeetingTime;
            }

            DateTime openingComments = start.AddMinutes(5);
            DateTime treasuresStart = start.AddMinutes(6);
            DateTime gemsStart = treasuresStart.AddMinutes(Template.TreasuresTalkLength);
            DateTime bibleReadingStart = gemsStart.AddMinutes(Template.SpiritualGemsLength);

            apply1Type = GetApplyPartType(PartTypes.Apply1, Template);
            apply2Type = GetApplyPartType(PartTypes.Apply2, Template);
            apply3Type = GetApplyPartType(PartTypes.Apply3, Template);
            apply4Type = GetApplyPartType(PartTypes.Apply4, Template);

            // Apply 1 starts a fixed 5 minutes after the Bible reading starts, whatever the
            // reading's length.
            DateTime apply1Start = bibleReadingStart.AddMinutes(5);
            apply2Start = apply1Start.AddMinutes(Template.Apply1Length);

            // Parts other than a chairman talk, a video or a discussion get one extra minute
            // before the next part. Example: apply 1 at 19:31, 3 minutes long, of a type outside
            // those three, puts apply 2 at 19:35.
            if (apply1Type != ApplyPartTypes.MakingDisciplesChairmanTalk && apply1Type != ApplyPartTypes.Video && apply1Type != ApplyPartTypes.Discussion)
            {
                apply2Start = apply2Start.AddMinutes(1);
            }

            apply3Start = apply2Start.AddMinutes(Template.Apply2Length);

            if (apply2Type != ApplyPartTypes.MakingDisciplesChairmanTalk && apply2Type != ApplyPartTypes.Video && apply2Type != ApplyPartTypes.Discussion)
            {
                apply3Start = apply3Start.AddMinutes(1);
            }

            // A missing third part (None) collapses apply4Start and applyEnd to one minute after
            // apply3Start.
            if (apply3Type != ApplyPartTypes.None)
            {
                apply4Start = apply3Start.AddMinutes(Template.Apply3Length);

                if (apply3Type != ApplyPartTypes.MakingDisciplesChairmanTalk && apply3Type != ApplyPartTypes.Video && apply3Type != ApplyPartTypes.Discussion)
                {
                    apply4Start = apply4Start.AddMinutes(1);
                }

                if (apply4Type != ApplyPartTypes.None)
                {
                    // A fourth part always adds its length plus one minute, and one more minute
                    // when it is not a chairman talk, video or discussion.
                    applyEnd = apply4Start.AddMinutes(Template.Apply4Length + 1);

                    if (apply4Type != ApplyPartTypes.MakingDisciplesChairmanTalk && apply4Type != ApplyPartTypes.Video && apply4Type != ApplyPartTypes.Discussion)
                    {
                        applyEnd = applyEnd.AddMinutes(1);
                    }
                }
                else
                {
                    // With three parts and no fourth, the apply section ends one minute after
                    // apply4Start.
                    applyEnd = apply4Start.AddMinutes(1);
                }
            }
            else
            {
                apply4Start = applyEnd = apply3Start.AddMinutes(1);
            }

            // Living parts start 4 minutes after the apply section ends, and each following living
            // part is offset by the previous part's length.
            DateTime living1Start = applyEnd.AddMinutes(4);
            DateTime living2Start = living1Start.AddMinutes(Template.Living1Length);
            DateTime living3Start = living2Start.AddMinutes(Template.Living2Length);

            // In a circuit overseer week, cbsEnd stays at default(DateTime). eventPartStart is then set,
            // and the CBS slot starts 3 minutes after it. In other weeks, eventPartStart stays at
            // default and cbsEnd is filled in instead. Callers must check for default before
            // showing either value.
            if (Event != null && Event.Type == CongregationEventTypes.CircuitOverseer)
            {
                eventPartStart = living1Start.AddMinutes(Template.Living1Length + Template.Living2Length + Template.Living3Length);
                cbsStart = eventPartStart.AddMinutes(3);
            }
            else
            {
                cbsStart = living1Start.AddMinutes(Template.Living1Length + Template.Living2Length + Template.Living3Length);
                cbsEnd = cbsStart.AddMinutes(Template.CBSLength);
            }

            // The meeting end is a fixed 100 minutes after the start and does not depend on the
            // template lengths.
            DateTime meetingEnd = start.AddMinutes(100);

            return new List<DateTime>
                      {
                          start,
                          openingComments,
                          treasuresStart,
                          gemsStart,
                          bibleReadingStart,
                          apply1Start,
                          apply2Start,
                          apply3Start,
                          apply4Start,
                          applyEnd,
                          living1Start,
                          living2Start,
                          living3Start,
                          cbsStart,
                          cbsEnd,
                          meetingEnd,
                          eventPartStart
                      };
        }

        /// <summary>
        /// Local and away public talks both count as public-talk assignments.
        /// </summary>
        internal static bool IsPublicTalkAssignment(AssignmentTypes assignmentType)
        {
            return assignmentType == AssignmentTypes.PublicTalk || assignmentType == AssignmentTypes.AwayPublicTalk;
        }

        internal static bool IsWeekendAssignment(AssignmentTypes assignmentType)
        {
            // Weekend assignments are the chairman, the Watchtower reader, the two custom weekend
            // types and hospitality. Public talks are excluded and handled by
            // IsPublicTalkAssignment.
            return assignmentType == AssignmentTypes.Chairman || assignmentType == AssignmentTypes.WatchtowerReader
                            || assignmentType == AssignmentTypes.CustomWeekend1 || assignmentType == AssignmentTypes.CustomWeekend2
                            || assignmentType == AssignmentTypes.Hospitality;
        }

        internal static bool IsPublicOrWeekendAssignment(AssignmentTypes assignmentType)
        {
            return IsPublicTalkAssignment(assignmentType) || IsWeekendAssignment(assignmentType);
        }

        internal static bool IsFieldServiceAssignment(AssignmentTypes assignmentType)
        {
            return assignmentType == AssignmentTypes.FieldServiceConductor || assignmentType == AssignmentTypes.CustomFieldService;
        }

        /// <summary>
        /// Returns a sort key for assignment lists: public talk 0, away talk 1, chairman 2, reader
        /// 3, hospitality 4, custom weekend 1 at 6, field service conductor 7, custom weekend 2 at
        /// 8 and custom field service 9.
        /// </summary>
        internal static int GetAssignmentSortOrder(AssignmentTypes assignmentType, bool IsTransfered)
        {
            // A transferred assignment sorts at 5 whatever its type, since this check runs first.
            if (IsTransfered)
            {
                return 5;
            }
            if (assignmentType == AssignmentTypes.PublicTalk)
            {
                return 0;
            }
            if (assignmentType == AssignmentTypes.AwayPublicTalk)
            {
                return 1;
            }
            if (assignmentType == AssignmentTypes.Chairman)
            {
                return 2;
            }
            if (assignmentType == AssignmentTypes.WatchtowerReader)
            {
                return 3;
            }
            if (assignmentType == AssignmentTypes.CustomWeekend1)
            {
                return 6;
            }
            if (assignmentType == AssignmentTypes.CustomWeekend2)
            {
                return 8;
            }
            if (assignmentType == AssignmentTypes.Hospitality)
            {
                return 4;
            }
            if (assignmentType == AssignmentTypes.FieldServiceConductor)
            {
                return 7;
            }
            if (assignmentType == AssignmentTypes.CustomFieldService)
            {
                return 9;
            }

            // Any type not listed sorts last at 11.
            return 11;
        }

        /// <summary>
        /// The checks run in order, and any duty not matched by the platform, cleaning, garden care
        /// or maintenance sets falls into FieldService.
        /// </summary>
        internal static DutyCategory GetDutyTypeCategory(DutyTypes dutyType)
        {
            if (IsPlatformDuty(dutyType))
            {
                return DutyCategory.Standard;
            }

            if (IsCleaningDuty(dutyType))
            {
                return DutyCategory.Cleaning;
            }

            if (IsGardenCareDuty(dutyType))
            {
                return DutyCategory.GardenCare;
            }

            if (IsMaintenanceDuty(dutyType))
            {
                return DutyCategory.Maintenance;
            }

            return DutyCategory.FieldService;
        }

        /// <summary>
        /// Platform duties are the P1 and P2 slots of duties 1 to 9, plus P3 and P4 of duty 4 only.
        /// </summary>
        internal static bool IsPlatformDuty(DutyTypes dutyType)
        {
            if (dutyType == DutyTypes.Duty1P1 || dutyType == DutyTypes.Duty1P2
                || dutyType == DutyTypes.Duty2P1 || dutyType == DutyTypes.Duty2P2
                || dutyType == DutyTypes.Duty3P1 || dutyType == DutyTypes.Duty3P2
                || dutyType == DutyTypes.Duty4P1 || dutyType == DutyTypes.Duty4P2
                || dutyType == DutyTypes.Duty4P3 || dutyType == DutyTypes.Duty4P4
                || dutyType == DutyTypes.Duty5P1 || dutyType == DutyTypes.Duty5P2
                || dutyType == DutyTypes.Duty6P1 || dutyType == DutyTypes.Duty6P2
                || dutyType == DutyTypes.Duty7P1 || dutyType == DutyTypes.Duty7P2
                || dutyType == DutyTypes.Duty8P1 || dutyType == DutyTypes.Duty8P2
                || dutyType == DutyTypes.Duty9P1 || dutyType == DutyTypes.Duty9P2)
            {
                return true;
            }

            return false;
        }

        internal static bool IsCleaningDuty(DutyTypes dutyType)
        {
            if (dutyType == DutyTypes.CleaningType1U1 || dutyType == DutyTypes.CleaningType1U2
                || dutyType == DutyTypes.CleaningType2U1 || dutyType == DutyTypes.CleaningType2U2
                || dutyType == DutyTypes.CleaningType3U1 || dutyType == DutyTypes.CleaningType3U2
                || dutyType == DutyTypes.CleaningType4U1 || dutyType == DutyTypes.CleaningType4U2)
            {
                return true;
            }

            return false;
        }

        internal static bool IsGardenCareDuty(DutyTypes dutyType)
        {
            if (dutyType == DutyTypes.GardenCareType1U1 || dutyType == DutyTypes.GardenCareType1U2
                || dutyType == DutyTypes.GardenCareType2U1 || dutyType == DutyTypes.GardenCareType2U2)
            {
                return true;
            }

            return false;
        }

        internal static bool IsMaintenanceDuty(DutyTypes dutyType)
        {
            if (dutyType == DutyTypes.MaintenanceTaskU1 || dutyType == DutyTypes.MaintenanceTaskU2
                || dutyType == DutyTypes.MaintenanceTaskU3 || dutyType == DutyTypes.MaintenanceTaskU4)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the other unit of the same cleaning or garden-care pair, so U1 gives U2 and U2
        /// gives U1 within each type number. Any duty outside these pairs returns CleaningType2U1.
        /// </summary>
        internal static DutyTypes GetMatchingCleaningGardenDuty(DutyTypes dutyType)
        {
            if (dutyType == DutyTypes.CleaningType1U1)
            {
                return DutyTypes.CleaningType1U2;
            }
            if (dutyType == DutyTypes.CleaningType1U2)
            {
                return DutyTypes.CleaningType1U1;
            }

            if (dutyType == DutyTypes.CleaningType2U1)
            {
                return DutyTypes.CleaningType2U2;
            }
            if (dutyType == DutyTypes.CleaningType2U2)
            {
                return DutyTypes.CleaningType2U1;
            }

            if (dutyType == DutyTypes.CleaningType3U1)
            {
                return DutyTypes.CleaningType3U2;
            }
            if (dutyType == DutyTypes.CleaningType3U2)
            {
                return DutyTypes.CleaningType3U1;
            }

            if (dutyType == DutyTypes.CleaningType4U1)
            {
                return DutyTypes.CleaningType4U2;
            }
            if (dutyType == DutyTypes.CleaningType4U2)
            {
                return DutyTypes.CleaningType4U1;
            }

            if (dutyType == DutyTypes.GardenCareType1U1)
            {
                return DutyTypes.GardenCareType1U2;
            }
            if (dutyType == DutyTypes.GardenCareType1U2)
            {
                return DutyTypes.GardenCareType1U1;
            }

            if (dutyType == DutyTypes.GardenCareType2U1)
            {
                return DutyTypes.GardenCareType2U2;
            }
            if (dutyType == DutyTypes.GardenCareType2U2)
            {
                return DutyTypes.GardenCareType2U1;
            }

            return DutyTypes.CleaningType2U1;
        }

        /// <summary>
        /// Builds multi-line text for field service slots ordered by time of day only, so slots on
        /// different dates are interleaved by clock time. Each slot prints its time, optional
        /// groups in parentheses, language, conductor, custom assignment and notes, followed by a
        /// blank line.
        /// </summary>
        internal static string BuildFieldServiceSummary(CongregationDataViewModel Report, List<AssignmentRecord> scheduleSlots)
        {
            string summary = string.Empty;

            foreach (AssignmentRecord groupScheduleSlot in scheduleSlots.OrderBy(x => x.Date.TimeOfDay))
            {
                summary += groupScheduleSlot.Date.ToString(Report.Settings.TimeFormat);
                // Groups, language and conductor are tested against the empty string, while the
                // custom assignment and notes use IsNullOrWhiteSpace, so whitespace-only values
                // are skipped only for the last two.
                if (groupScheduleSlot.FieldServiceGroups != string.Empty)
                {
                    summary = summary + "(" + groupScheduleSlot.FieldServiceGroups + ")" + Environment.NewLine;
                }
                else
                {
                    summary += Environment.NewLine;
                }

                if (groupScheduleSlot.Language != string.Empty)
                {
                    summary = summary + groupScheduleSlot.Language + Environment.NewLine;
                }

                if (groupScheduleSlot.ConductorName != string.Empty)
                {
                    summary = summary + Report.CongregationLanguageUI.Conductor + ": " + groupScheduleSlot.ConductorName + Environment.NewLine;
                }

                if (!string.IsNullOrWhiteSpace(groupScheduleSlot.CustomAssignmentName))
                {
                    summary = summary + Report.CongregationSchedule.CustomFSAssignmentName + ": " + groupScheduleSlot.CustomAssignmentName + Environment.NewLine;
                }

                if (!string.IsNullOrWhiteSpace(groupScheduleSlot.Notes))
                {
                    summary = summary + groupScheduleSlot.Notes + Environment.NewLine;
                }

                summary += Environment.NewLine;
            }

            // Strips the trailing blank line left by the last slot; an empty slot list gives an
            // empty string.
            return summary.TrimEnd(new char[] { '\r', '\n' });
        }

        /// <summary>
        /// Maps a value to one of three buckets by its first decimal digit: 1 to 3 for WeekDay 1, 4
        /// to 6 for WeekDay 2, and 7 to 9 for WeekDay 3. Example: 4521 has leading digit 4 and
        /// matches only WeekDay 2. A leading digit of 0 and any other WeekDay return false.
        /// </summary>
        internal static bool IsInSongGroup(int value, int WeekDay)
        {
            int leadingDigit = GetLeadingDigit(value);

            if (WeekDay == 1)
            {
                return leadingDigit >= 1 && leadingDigit <= 3;
            }

            if (WeekDay == 2)
            {
                return leadingDigit >= 4 && leadingDigit <= 6;
            }

            if (WeekDay == 3)
            {
                return leadingDigit >= 7 && leadingDigit <= 9;
            }

            return false;
        }

        /// <summary>
        /// Repeatedly divides by 10 until one digit is left, first dividing by 100000 for large
        /// values to cut down the passes. Example: 1234567 becomes 12, then 1. Zero and negative
        /// values are returned unchanged.
        /// </summary>
        internal static int GetLeadingDigit(int Value)
        {
            while (Value >= 10)
            {
                if (Value >= 100000)
                {
                    Value = Value / 100000;
                }

                if (Value >= 10)
                {
                    Value = Value / 10;
                }
            }

            return Value;
        }

        /// <summary>
        /// Formats an address by combining house number, street and apartment in the order chosen
        /// by the territory settings, then appending the optional parts that are requested and not
        /// blank.
        /// </summary>
        internal static string FormatAddress(CongregationDataViewModel Report, TerritoryAddress address, string apartment, bool includeSuburb, bool includePostalCode, bool includeState, bool includeName, bool includePhone, string extra)
        {
            string result;

            if (!string.IsNullOrWhiteSpace(apartment))
            {
                // Apartment format 0 reads "apt<sep>number street", 1 reads "number
                // street<sep>apt", 2 reads "street apt<sep>number" and 3 reads "street
                // number<sep>apt". Any other value reads "apt<sep>street number".
                if (Report.CongregationTerritory.ApartmentDisplayFormat == 0)
                {
                    result = apartment + Report.CongregationTerritory.ApartmentSeparator + address.Number + " " + address.Street;
                }
                else if (Report.CongregationTerritory.ApartmentDisplayFormat == 1)
                {
                    result = address.Number + " " + address.Street + Report.CongregationTerritory.ApartmentSeparator + apartment;
                }
                else if (Report.CongregationTerritory.ApartmentDisplayFormat == 2)
                {
                    result = address.Street + " " + apartment + Report.CongregationTerritory.ApartmentSeparator + address.Number;
                }
                else if (Report.CongregationTerritory.ApartmentDisplayFormat == 3)
                {
                    result = address.Street + " " + address.Number + Report.CongregationTerritory.ApartmentSeparator + apartment;
                }
                else
                {
                    result = apartment + Report.CongregationTerritory.ApartmentSeparator + address.Street + " " + address.Number;
                }
            }
            else if (Report.CongregationTerritory.AddressDisplayFormat == 0)
            {
                // Without an apartment, format 0 puts the number first and any other value puts
                // the street first.
                result = address.Number + " " + address.Street;
            }
            else
            {
                result = address.Street + " " + address.Number;
            }

            if (includeSuburb && !string.IsNullOrWhiteSpace(address.Suburb))
            {
                result = result + " " + address.Suburb;
            }
            if (includePostalCode && !string.IsNullOrWhiteSpace(address.PostalCode))
            {
                result = result + " " + address.PostalCode;
            }
            if (includeState && !string.IsNullOrWhiteSpace(address.State))
            {
                result = result + " " + address.State;
            }
            if (includeName && !string.IsNullOrWhiteSpace(address.Name))
            {
                // Suburb, postal code and state are joined with spaces, while name, phone and
                // extra are joined with commas.
                result = result + ", " + address.Name;
            }
            if (includePhone && !string.IsNullOrWhiteSpace(address.Phone))
            {
                result = result + ", " + address.Phone;
            }
            if (!string.IsNullOrWhiteSpace(extra))
            {
                result = result + ", " + extra;
            }

            // Only trailing spaces are removed, for example "12 " when the street is empty becomes
            // "12"; commas and leading spaces are kept.
            return result.TrimEnd(new char[] { ' ' });
        }

        /// <summary>
        /// Builds a schedule label from a date part chosen by dateFormat and a time part chosen by
        /// timeFormat. A null dateTime gives an empty string.
        /// </summary>
        internal static string FormatScheduleDateTime(CongregationDataViewModel Report, DateTime? dateTime, int dateFormat, int timeFormat)
        {
            string text = string.Empty;

            if (dateTime.HasValue)
            {
                // dateFormat 0 gives the abbreviated day name and 1 the full day name in the
                // congregation culture, 2 and 3 use the settings' day-month and short-date
                // patterns, and 4 or any other value adds no date.
                if (dateFormat == 0)
                {
                    text = Report.CongregationLanguageCultureInfo.DateTimeFormat.GetAbbreviatedDayName(dateTime.Value.DayOfWeek);
                }
                else if (dateFormat == 1)
                {
                    text = Report.CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(dateTime.Value.DayOfWeek);
                }
                else if (dateFormat == 2)
                {
                    text = dateTime.Value.ToString(Report.Settings.DayMonthFormat);
                }
                else if (dateFormat == 3)
                {
                    text = dateTime.Value.ToString(Report.Settings.ShortDateFormat);
                }
                else if (dateFormat == 4)
                {
                    text = string.Empty;
                }

                // The time is always preceded by a space, so the result starts with a space when
                // no date text was produced.
                if (timeFormat == 0)
                {
                    text = text + " " + Report.ProgramUI.AM;
                }
                else if (timeFormat == 1)
                {
                    // "hh" is the 12-hour clock. UserTimeFormat 1 shows the bare time; otherwise
                    // AM or PM is appended, chosen by whether the hour is before 12.
                    text = text + " " + (Report.Settings.UserTimeFormat == 1 ? dateTime.Value.ToString("hh:mm") : dateTime.Value.ToString("hh:mm") + (dateTime.Value.Hour < 12 ? Report.ProgramUI.AM : Report.ProgramUI.PM));
                }
                else if (timeFormat == 2)
                {
                    text = text + " " + dateTime.Value.ToString(Report.Settings.TimeFormat);
                }
            }

            return text;
        }

        /// <summary>
        /// Returns the percentage of required visit attempts that have been made across a
        /// territory's addresses and apartment units, or -1 when none of them has a counted status.
        /// Example: with 3 attempts, one Available unit (3 missing), one Home (0) and one NotHome
        /// at attempt 1 (2 missing) give round(4 / 9 * 100) = 44.
        /// </summary>
        internal static int GetTerritoryCoveragePercent(CongregationDataViewModel Report, int territoryId)
        {
            int attempts = Report.CongregationTerritory.TerritoriesNotAtHomeAttempts;
            int missingAttempts = 0;
            int counted = 0;
            int total = 0;

            foreach (TerritoryAddress address in Report.TerritoryAddressesList)
            {
                // Rows typed as Apartment are skipped here because their units are counted from
                // TerritoryAddressApartments in the second loop.
                if (address.TerritoryID == territoryId && address.AddressType != (int)TerritoryAddressTypes.Apartment)
                {
                    // Every matching row adds to total, but statuses other than Available, Home
                    // and NotHome are not counted and add no missing attempts.
                    total++;

                    if (address.Status == (int)AddressVisitStatuses.Available)
                    {
                        missingAttempts += attempts;
                        counted++;
                    }
                    else if (address.Status == (int)AddressVisitStatuses.Home)
                    {
                        counted++;
                    }
                    else if (address.Status == (int)AddressVisitStatuses.NotHome)
                    {
                        counted++;
                        if (address.NotHomeAttempt != attempts)
                        {
                            // Math.Min limits the attempt count to the configured number, so an
                            // address visited more often than required adds no missing attempts.
                            int minValue = Math.Min(address.NotHomeAttempt, attempts);
                            missingAttempts += attempts - minValue;
                        }
                    }
                }
            }

            foreach (TerritoryAddressApartment apartment in Report.TerritoryAddressApartments)
            {
                if (apartment.TerritoryID == territoryId)
                {
                    total++;

                    if (apartment.Status == (int)AddressVisitStatuses.Available)
                    {
                        missingAttempts += attempts;
                        counted++;
                    }
                    else if (apartment.Status == (int)AddressVisitStatuses.Home)
                    {
                        counted++;
                    }
                    else if (apartment.Status == (int)AddressVisitStatuses.NotHome)
                    {
                        counted++;
                        if (apartment.NotHomeAttempt != attempts)
                        {
                            int minValue = Math.Min(apartment.NotHomeAttempt, attempts);
                            missingAttempts += attempts - minValue;
                        }
                    }
                }
            }

            if (counted == 0)
            {
                return -1;
            }

            int totalAttempts = total * attempts;
            // Math.Round uses banker's rounding by default, so an exact half rounds to the even
            // integer, for example 12.5 gives 12.
            return (int)Math.Round((double)(totalAttempts - missingAttempts) / totalAttempts * 100);
        }
    }
}
