using CsvHelper;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ThinkGeo.Core;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        #region Names the callers use for the methods above

        internal static bool IsCongregationIDValid(this string id) => IsValidCongregationId(id);
        internal static string GetCongregationIDHash(this string congregationId) => FormatEncryptedCode(congregationId);
        internal static bool IsIDInGroup(int id, int group) => IsInSongGroup(id, group);
        internal static bool IsAssignmentFieldService(AssignmentTypes assignmentType) => IsFieldServiceAssignment(assignmentType);
        internal static bool IsAssignmentWeekend(AssignmentTypes assignmentType) => IsWeekendAssignment(assignmentType);
        internal static bool IsAssignmentPublicTalk(AssignmentTypes assignmentType) => IsPublicTalkAssignment(assignmentType);
        internal static bool IsAssignmentPublicTalkOrWeekend(AssignmentTypes assignmentType) => IsPublicOrWeekendAssignment(assignmentType);
        internal static bool IsStandardDuty(DutyTypes dutyType) => IsPlatformDuty(dutyType);
        internal static bool IsWeekendDate(DateTime date) => IsWeekend(date);
        internal static bool NeedsSchoolAssistant(this ApplyPartTypes applyPartType) => IsDemonstrationPart(applyPartType);
        internal static bool IsSchoolPart(PartTypes partType) => IsApplyOrBibleReadingPart(partType);
        internal static bool IsSchoolAssistant(this PartTypes partType) => IsAssistantPart(partType);
        internal static PartTypes GetPartnerCLMPartType(this PartTypes partType) => GetPartTypeCounterpart(partType);
        internal static PointShape ReprojectPointShapeMetersToDecimalDegrees(PointShape pointShape) => ConvertPointToGeographic(pointShape);
        internal static PointShape ReprojectPointShapeDecimalDegreesToMeters(PointShape pointShape) => ConvertPointToWebMercator(pointShape);
        internal static Feature ReprojectFeatureDecimalDegreesToMeters(Feature feature) => ConvertFeatureToWebMercator(feature);
        internal static int GetLabelRotationalAngle(int angle) => AdjustAngleOver90(angle);
        internal static string GetFormattedGeoJson(string geoJson) => ReserializeJson(geoJson);
        internal static (string, string, int?, string) ParseCircuitName(string name) => SplitCodeIntoParts(name);
        internal static DayOfWeek StringToDayOfWeek(string value) => ParseDayOfWeek(value);
        internal static string AddBoundaryfromCoordinates(Territory territory, string coordinates) => ImportTerritoryFromGeoJson(territory, coordinates);
        internal static bool HasMalformedMarkers(string emailAddress) => EmailAddressLooksWrong(emailAddress);
        internal static int GetAddressNumberAsInt(string number, bool returnFirstNumberOnly) => GetNumbersFromString(number, returnFirstNumberOnly);
        internal static string ConstructExceptionString(Exception exception) => exception.ToDetailedString();

        #endregion

        internal static string GetPersonName(Person person, NameFormats nameFormat)
        {
            return GetPersonDisplayName(person, nameFormat switch
            {
                NameFormats.FirstLastName => NameFormat.FirstLast,
                NameFormats.FirstMiddleLastName => NameFormat.FirstMiddleLast,
                NameFormats.LastFirstName => NameFormat.LastFirst,
                NameFormats.LastSpaceFirstName => NameFormat.LastCommaFirst,
                NameFormats.LastSpaceFirstMiddleName => NameFormat.LastCommaFirstMiddle,
                NameFormats.DisplayName => NameFormat.DisplayName,
                _ => NameFormat.DisplayNameAndLastCommaFirst
            });
        }

        /// <summary>
        /// A speaker ID is the person's ID, or "congregation~person" for a speaker of another
        /// congregation; the number after the last "~" is the person ID, and 0 when it is none.
        /// </summary>
        internal static int SpeakerIDToPersonID(object speakerID)
        {
            string text = speakerID?.ToString() ?? string.Empty;
            int.TryParse(text.Substring(text.LastIndexOf('~') + 1), out int personID);
            return personID;
        }

        /// <summary>
        /// The digits of the text as a number, for sorting house and apartment numbers: the first
        /// run of digits only ("12-14B" gives 12), or all digits joined ("12-14B" gives 1214).
        /// Text without digits gives 0.
        /// </summary>
        internal static int GetNumbersFromString(string text, bool returnFirstNumberOnly)
        {
            IEnumerable<char> digits = (text ?? string.Empty).SkipWhile(c => !char.IsDigit(c));
            string number = new string((returnFirstNumberOnly ? digits.TakeWhile(char.IsDigit) : digits.Where(char.IsDigit)).Take(9).ToArray());
            return number.Length > 0 ? int.Parse(number) : 0;
        }

        /// <summary>
        /// A valid address still looks wrong when its domain has no dot or its last part is not
        /// two or more letters, such as "ann@mail" or "ann@mail.c0m".
        /// </summary>
        internal static bool EmailAddressLooksWrong(string emailAddress)
        {
            string domain = emailAddress.Substring(emailAddress.LastIndexOf('@') + 1);
            string topLevel = domain.Substring(domain.LastIndexOf('.') + 1);
            return !domain.Contains('.') || topLevel.Length < 2 || !topLevel.All(char.IsLetter);
        }

        /// <summary>
        /// Writes the records as a CSV file with a header row of their property names. Returns an
        /// empty log on success, or the error.
        /// </summary>
        internal static string ExportToCsv<T>(IEnumerable<T> records, string fileName)
        {
            try
            {
                using var writer = new StreamWriter(fileName);
                using var csv = new CsvWriter(writer, CultureInfo.InvariantCulture);
                csv.WriteRecords(records);
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
