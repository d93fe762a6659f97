/*
 * Builds a short, human-readable label for one record of congregation data. The label is a
 * localized type caption taken from viewModel.ProgramUI, followed by a few identifying fields such
 * as a name, a truncated title, a date formatted with viewModel.Settings.ShortDateFormat, or
 * numeric IDs. GetDataLogTypeName tests the item against a fixed chain of type checks, and the
 * first match decides the format. Anything unmatched falls through to an Unknown caption plus the
 * item's own ToString text. The method only reads the view model's captions, settings and current
 * congregation ID, and changes no state.
 */
#nullable enable

using NWS_Desktop.Models;
using System;
using System.Linq;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        /// <summary>
        /// Callers may pass any record object, but item must not be null, because a null item
        /// matches no branch and reaches item.ToString() in the final else. viewModel must provide
        /// ProgramUI and Settings, and also Congregation once a Person is tested.
        /// </summary>
        internal static string GetDataLogTypeName(CongregationDataViewModel viewModel, object item)
        {
            // Starts empty, and every branch appends exactly one label, so the result is that
            // label alone; the += form and the str = str + form used in the branches behave the
            // same.
            string str = string.Empty;

            // An is check also matches derived types, so the order of this chain matters: the
            // first branch whose type fits wins, and a type listed after one of its base types
            // would never be reached.
            if (item is Congregation)
            {
                Congregation congregation = (Congregation)item;
                // Congregation names are shown in full, for example caption 'Congregation' and
                // name 'North' give 'Congregation: North'.
                str += viewModel.ProgramUI.Congregation + ": " + congregation.Name;
            }
            else if (item is CongregationApp)
            {
                // The three settings records carry no identifying field here, so their label is
                // the caption alone, with no ': ' separator.
                str += viewModel.ProgramUI.NWPAppSettings;
            }
            else if (item is CongregationSchedule)
            {
                str += viewModel.ProgramUI.ScheduleSettings;
            }
            else if (item is CongregationTerritory)
            {
                str += viewModel.ProgramUI.TerritorySettings;
            }
            else if (item is CongregationAnnouncement)
            {
                CongregationAnnouncement congregationAnnouncement = (CongregationAnnouncement)item;
                // The title is cut to its first 20 characters, and a null title becomes empty: a
                // 25-character title keeps characters 1 to 20, while a null title leaves just the
                // caption followed by ': '.
                str += viewModel.ProgramUI.CongregationAnnouncement + ": " + new string((congregationAnnouncement.Title ?? string.Empty).Take(20).ToArray());
            }
            else if (item is CongregationDocument)
            {
                CongregationDocument congregationDocument = (CongregationDocument)item;
                // Same null handling and 20-character cut as for announcements, applied to the
                // document title.
                str += viewModel.ProgramUI.CongregationDocument + ": " + new string((congregationDocument.Title ?? string.Empty).Take(20).ToArray());
            }
            else if (item is CongregationEvent)
            {
                CongregationEvent congregationEvent = (CongregationEvent)item;
                // Events use their Name, with the same null handling and 20-character cut.
                str += viewModel.ProgramUI.CongregationEvent + ": " + new string((congregationEvent.Name ?? string.Empty).Take(20).ToArray());
            }
            else if (item is CongregationFieldServiceReport)
            {
                CongregationFieldServiceReport fieldServiceReport = (CongregationFieldServiceReport)item;
                // The report is identified only by its date, rendered with the user's short date
                // pattern.
                str = str + viewModel.ProgramUI.CongregationFieldServiceReportS1 + ": " + fieldServiceReport.Date.ToString(viewModel.Settings.ShortDateFormat);
            }
            else if (item is FieldServiceGroup)
            {
                FieldServiceGroup fieldServiceGroup = (FieldServiceGroup)item;
                // Group names are not truncated, unlike announcement and document titles.
                str += viewModel.ProgramUI.FieldServiceGroup + ": " + fieldServiceGroup.Name;
            }
            else if (item is OtherGroup)
            {
                OtherGroup otherGroup = (OtherGroup)item;
                str += viewModel.ProgramUI.OtherGroup + ": " + otherGroup.Name;
            }
            else if (item is Family)
            {
                Family family = (Family)item;
                str += viewModel.ProgramUI.Family + ": " + family.Name;
            }
            else if (item is Circuit)
            {
                Circuit circuit = (Circuit)item;
                str += viewModel.ProgramUI.Circuit + ": " + circuit.Name;
            }
            else if (item is PublicSpeakerCongregation)
            {
                PublicSpeakerCongregation publicSpeakerCongregation = (PublicSpeakerCongregation)item;
                // Uses the same Congregation caption as the Congregation branch above, so the two
                // kinds of record give labels of the same shape and differ only by name.
                str += viewModel.ProgramUI.Congregation + ": " + publicSpeakerCongregation.Name;
            }
            else if (item is Person && (item as Person).CongregationID != viewModel.Congregation.ID)
            {
                // Reached only for a Person whose CongregationID differs from the current
                // congregation's ID. The && short-circuits, so the as-cast in the condition runs
                // only when item is a Person. These people are labeled as public speakers, and
                // this branch must stay before the general Person branch further down, which would
                // otherwise catch them.
                Person person = (Person)item;
                // Only the first three characters of each name part appear, for example first name
                // 'Abcdef' and last name 'Ghijk' give 'Abc: Ghi'.
                str = str + viewModel.ProgramUI.PublicSpeaker + ": " + new string(person.FirstName.Take(3).ToArray()) + ": " + new string(person.LastName.Take(3).ToArray());
            }
            else if (item is PublicSpeakerRequest)
            {
                PublicSpeakerRequest publicSpeakerRequest = (PublicSpeakerRequest)item;
                str = str + viewModel.ProgramUI.PublicSpeakerRequest + ": " + publicSpeakerRequest.Date.ToString(viewModel.Settings.ShortDateFormat);
            }
            else if (item is MeetingAttendanceRecord)
            {
                MeetingAttendanceRecord attendanceRecord = (MeetingAttendanceRecord)item;
                // Attendance records are identified by date alone.
                str = str + viewModel.ProgramUI.MeetingAttendanceRecord + ": " + attendanceRecord.Date.ToString(viewModel.Settings.ShortDateFormat);
            }
            else if (item is LiteratureItem)
            {
                LiteratureItem literatureItem = (LiteratureItem)item;
                // Literature titles are shown in full, with no 20-character cut.
                str += viewModel.ProgramUI.LiteratureItem + ": " + literatureItem.Title;
            }
            else if (item is LiteratureRequest)
            {
                LiteratureRequest literatureRequest = (LiteratureRequest)item;
                str = str + viewModel.ProgramUI.LiteratureRequest + ": " + literatureRequest.Date.ToString(viewModel.Settings.ShortDateFormat);
            }
            else if (item is Person)
            {
                // Any Person reaching this branch belongs to the current congregation, since the
                // earlier Person branch took all the others.
                Person person1 = (Person)item;
                str = str + viewModel.ProgramUI.Person + ": " + new string(person1.FirstName.Take(3).ToArray()) + ": " + new string(person1.LastName.Take(3).ToArray());
            }
            else if (item is AwayPeriod)
            {
                AwayPeriod awayPeriod = (AwayPeriod)item;
                // Shows the start date and the owning person's ID rather than a name.
                str = str + viewModel.ProgramUI.AwayPeriods + ": " + awayPeriod.FromDate.ToString(viewModel.Settings.ShortDateFormat) + "; " + awayPeriod.PersonID.ToString();
            }
            else if (item is EmergencyContact)
            {
                EmergencyContact emergencyContact = (EmergencyContact)item;
                // The contact name is cut to six characters, for example 'Abcdefgh' becomes
                // 'Abcdef', followed by '; ' and the person ID.
                str = str + viewModel.ProgramUI.EmergencyContact + ": " + new string(emergencyContact.Name.Take(6).ToArray()) + "; " + emergencyContact.PersonID.ToString();
            }
            else if (item is PublisherReport)
            {
                PublisherReport publisherReport = (PublisherReport)item;
                // Combines the report date with the person ID, separated by '; '.
                str = str + viewModel.ProgramUI.PublisherReport + ": " + publisherReport.Date.ToString(viewModel.Settings.ShortDateFormat) + "; " + publisherReport.PersonID.ToString();
            }
            else if (item is CLMSchedule)
            {
                CLMSchedule clmSchedule = (CLMSchedule)item;
                // Identified by date plus language group ID.
                str = str + viewModel.ProgramUI.CLMSchedule + ": " + clmSchedule.Date.ToString(viewModel.Settings.ShortDateFormat) + "; " + clmSchedule.LanguageGroupID.ToString();
            }
            else if (item is CLMAssignment)
            {
                CLMAssignment clmAssignment = (CLMAssignment)item;
                // Same date-then-person-ID shape as publisher reports.
                str = str + viewModel.ProgramUI.CLMAssignment + ": " + clmAssignment.Date.ToString(viewModel.Settings.ShortDateFormat) + "; " + clmAssignment.PersonID.ToString();
            }
            else if (item is LocalNeed)
            {
                LocalNeed localNeed = (LocalNeed)item;
                // Same null handling and 20-character title cut as for announcements.
                str = str + viewModel.ProgramUI.LocalNeed + ": " + new string((localNeed.Title ?? string.Empty).Take(20).ToArray());
            }
            else if (item is WeekendMeetingSchedule)
            {
                WeekendMeetingSchedule meetingSchedule = (WeekendMeetingSchedule)item;
                // Same date-plus-language-group shape as the CLM schedule branch.
                str = str + viewModel.ProgramUI.WeekendMeetingSchedule + ": " + meetingSchedule.Date.ToString(viewModel.Settings.ShortDateFormat) + "; " + meetingSchedule.LanguageGroupID.ToString();
            }
            else if (item is Assignment)
            {
                Assignment assignment = (Assignment)item;
                // Date, type and user ID are joined with '; '; the type appears as its ToString
                // text.
                str = str + viewModel.ProgramUI.Assignment + ": " + assignment.Date.ToString(viewModel.Settings.ShortDateFormat) + "; " + assignment.Type.ToString() + "; " + assignment.UserID.ToString();
            }
            else if (item is Duty)
            {
                Duty duty = (Duty)item;
                str = str + viewModel.ProgramUI.Duty + ": " + duty.Date.ToString(viewModel.Settings.ShortDateFormat) + "; " + duty.Type.ToString() + "; " + duty.UserID.ToString();
            }
            else if (item is FieldServiceLocation)
            {
                FieldServiceLocation fieldServiceLocation = (FieldServiceLocation)item;
                str = str + viewModel.ProgramUI.FieldServiceLocation + ": " + fieldServiceLocation.Name;
            }
            else if (item is FieldServiceMeeting)
            {
                FieldServiceMeeting fieldServiceMeeting = (FieldServiceMeeting)item;
                // DateAndTime is formatted with the short date pattern, so only what that pattern
                // contains appears, and the time of day may be dropped.
                str = str + viewModel.ProgramUI.FieldServiceMeeting + ": " + fieldServiceMeeting.DateAndTime.ToString(viewModel.Settings.ShortDateFormat);
            }
            else if (item is FieldServiceTemplate)
            {
                FieldServiceTemplate fieldServiceTemplate = (FieldServiceTemplate)item;
                str = str + viewModel.ProgramUI.FieldServiceTemplate + ": " + fieldServiceTemplate.Name;
            }
            else if (item is PublicWitnessingLocation)
            {
                PublicWitnessingLocation witnessingLocation = (PublicWitnessingLocation)item;
                // Only the numeric location ID is shown, after the literal text 'locationID='.
                str = str + viewModel.ProgramUI.PublicWitnessingLocation + ": locationID=" + witnessingLocation.LocationID.ToString();
            }
            else if (item is PublicWitnessingReservation)
            {
                PublicWitnessingReservation witnessingReservation = (PublicWitnessingReservation)item;
                // Reservations are identified by date and person ID.
                str = str + viewModel.ProgramUI.PublicWitnessingReservation + ": " + witnessingReservation.Date.ToString(viewModel.Settings.ShortDateFormat) + "; " + witnessingReservation.PersonID.ToString();
            }
            else if (item is PublicWitnessingTemplate)
            {
                PublicWitnessingTemplate witnessingTemplate = (PublicWitnessingTemplate)item;
                str = str + viewModel.ProgramUI.PublicWitnessingTemplate + ": " + witnessingTemplate.Name;
            }
            else if (item is MaintenanceTaskCategory)
            {
                MaintenanceTaskCategory maintenanceTaskCategory = (MaintenanceTaskCategory)item;
                str = str + viewModel.ProgramUI.MaintenanceTaskCategory + ": " + maintenanceTaskCategory.Name;
            }
            else if (item is MaintenanceTask)
            {
                MaintenanceTask maintenanceTask = (MaintenanceTask)item;
                str = str + viewModel.ProgramUI.MaintenanceTask + ": " + maintenanceTask.Name;
            }
            else if (item is COVisitActivity)
            {
                COVisitActivity visitActivity = (COVisitActivity)item;
                // Date from DateAndTime and the activity type, with the same short date pattern as
                // above.
                str = str + viewModel.ProgramUI.COVisitActivity + ": " + visitActivity.DateAndTime.ToString(viewModel.Settings.ShortDateFormat) + "; " + visitActivity.Type.ToString();
            }
            else if (item is Territory)
            {
                Territory territory = (Territory)item;
                // Territory number and suffix are joined with ': ', for example number 12 and
                // suffix 'A' give '12: A'.
                str = str + viewModel.ProgramUI.Territory + ": " + territory.Number.ToString() + ": " + territory.Suffix;
            }
            else if (item is TerritoryAddress)
            {
                TerritoryAddress territoryAddress = (TerritoryAddress)item;
                // House number and street, then the owning territory ID after '; '.
                str = str + viewModel.ProgramUI.TerritoryAddress + ": " + territoryAddress.Number + ": " + territoryAddress.Street + "; " + territoryAddress.TerritoryID.ToString();
            }
            else if (item is TerritoryAddressApartment)
            {
                TerritoryAddressApartment apartment = (TerritoryAddressApartment)item;
                // Apartment number, then territory ID, then address ID, in that order.
                str = str + viewModel.ProgramUI.Apartment + ": " + apartment.Number + "; " + apartment.TerritoryID.ToString() + "; " + apartment.TerritoryAddressID.ToString();
            }
            else if (item is TerritoryAssignment)
            {
                TerritoryAssignment territoryAssignment = (TerritoryAssignment)item;
                // Either date may be null. The ?. operator then yields null, which concatenates as
                // empty text, so an assignment with no completion date and territory ID 7 gives
                // the caption, ': ', the assigned date, ': ', nothing, and then '; 7'.
                str = str + viewModel.ProgramUI.TerritoryAssignment + ": " + territoryAssignment.DateAssigned?.ToString(viewModel.Settings.ShortDateFormat) + ": " + territoryAssignment.DateCompleted?.ToString(viewModel.Settings.ShortDateFormat) + "; " + territoryAssignment.TerritoryID.ToString();
            }
            else if (item is TerritoryCampaign)
            {
                TerritoryCampaign territoryCampaign = (TerritoryCampaign)item;
                str = str + viewModel.ProgramUI.Campaign + ": " + territoryCampaign.Name;
            }
            else if (item is TerritoryCategory)
            {
                TerritoryCategory territoryCategory = (TerritoryCategory)item;
                str = str + viewModel.ProgramUI.TerritoryCategory + ": " + territoryCategory.Name;
            }
            else if (item is TerritoryArea)
            {
                TerritoryArea territoryArea = (TerritoryArea)item;
                str = str + viewModel.ProgramUI.TerritoryArea + ": " + territoryArea.Name;
            }
            else if (item is TerritoryLabel)
            {
                TerritoryLabel territoryLabel = (TerritoryLabel)item;
                // Labels are identified by their Text rather than a Name.
                str = str + viewModel.ProgramUI.TerritoryLabel + ": " + territoryLabel.Text;
            }
            else if (item is UserTask)
            {
                UserTask userTask = (UserTask)item;
                // UserTask records use the Task caption.
                str = str + viewModel.ProgramUI.Task + ": " + userTask.Name;
            }
            else if (item is EmailTemplate)
            {
                EmailTemplate emailTemplate = (EmailTemplate)item;
                str = str + viewModel.ProgramUI.EmailTemplate + ": " + emailTemplate.Name;
            }
            else if (item is Device device)
            {
                // A declaration pattern tests the type and binds device in one step, so no
                // separate cast is needed.
                str = str + viewModel.ProgramUI.Device + ": " + device.Name;
            }
            else
            {
                // Fallback for any type not listed above. The text comes from the item's ToString,
                // which for a type without an override is its type name.
                str += viewModel.ProgramUI.Unknown + ": " + item.ToString();
            }
            // Concatenation turns null parts into empty text, so the result is never null, though
            // a caption-only branch with an empty or null caption returns an empty string.
            return str;
        }
    }
}
