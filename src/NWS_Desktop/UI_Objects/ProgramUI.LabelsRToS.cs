/*
 * Declares a set of public read-write string properties on ProgramUI. Each is an auto-property
 * with no initializer and no validation, so every value is null until a caller assigns one, and
 * afterwards it holds whatever was last set, including an empty string or null. No property reads
 * or depends on another, so they can be assigned in any order. The declarations are sorted
 * alphabetically under R and S headings, which makes them easier to find but changes nothing at
 * run time.
 */
namespace NWS_Desktop.UI_Objects
{
    public partial class ProgramUI
    {
        #region Properties
        //R
        public string Reset { get; set; }

        /// <summary>
        /// Reading a property before anything assigns it yields null, not an empty string, so code
        /// that formats these values cannot assume a non-null result.
        /// </summary>
        public string ResetAddresses { get; set; }

        public string ResetCongregationSharing { get; set; }

        public string ResetDevices { get; set; }

        public string ResetPassword { get; set; }

        public string ResetPIN { get; set; }

        /// <summary>
        /// The sort ignores case: ReShare falls between ResetPIN and Restore because its fourth
        /// letter 'h' comes after the 'e' of Reset and before the 't' of Restore. ReShare and
        /// ReShared have separate storage, so assigning one leaves the other unchanged.
        /// </summary>
        public string ReShare { get; set; }

        public string ReShared { get; set; }

        public string Restore { get; set; }

        public string RestoreCongregation { get; set; }

        public string RestoreData { get; set; }

        public string RestoredCongregationFromBackup { get; set; }

        public string RestoreSharedPersons { get; set; }

        public string Result { get; set; }

        public string ReturnVisit { get; set; }

        public string Review { get; set; }

        public string Role { get; set; }

        public string Roles { get; set; }

        public string Rural { get; set; }

        //S
        public string S13No { get; set; }

        /// <summary>
        /// S13No and S13Terr share a prefix but are unrelated in code; each is an independent
        /// value.
        /// </summary>
        public string S13Terr { get; set; }

        public string S140ReviewText { get; set; }

        public string S21CongregationsPublisherRecord { get; set; }

        public string S21IfPioneerOrFieldMissionary { get; set; }

        public string S89HeadingLine1 { get; set; }

        public string S89HeadingLine2 { get; set; }

        public string S89NoteToStudent { get; set; }

        /// <summary>
        /// Part1 and Part2 are separate values, and nothing here joins them, so any text built from
        /// both relies on the reader combining them.
        /// </summary>
        public string S89NoteToStudentMessagePart1 { get; set; }

        public string S89NoteToStudentMessagePart2 { get; set; }

        public string SampleCongregation { get; set; }

        public string SampleCongregationOnly { get; set; }

        public string Save { get; set; }

        /// <summary>
        /// The percent entries follow character order, not numeric order. Save10Percent,
        /// Save15Percent and Save5Percent first differ at the fifth character, where '1' sorts
        /// before '5', so 10 and 15 come ahead of 5.
        /// </summary>
        public string Save10Percent { get; set; }

        public string Save15Percent { get; set; }

        public string Save5Percent { get; set; }

        public string SaveAsCustomTemplate { get; set; }

        public string SaveAsDocument { get; set; }

        public string SaveAsNewTemplate { get; set; }

        public string SaveAsPDF { get; set; }

        public string Saved { get; set; }

        public string SaveImportLogAndClose { get; set; }

        public string SavePrintAndEmailReports { get; set; }

        public string SaveToFile { get; set; }

        public string SaveToTerritory { get; set; }

        public string Schedule { get; set; }

        public string Scheduled { get; set; }

        public string ScheduledLocalNeeds { get; set; }

        public string Schedules { get; set; }

        public string ScheduleVersion { get; set; }

        public string School { get; set; }

        public string SchoolPart { get; set; }

        public string SchoolParts { get; set; }

        public string SchoolSummary { get; set; }

        public string SchoolUsageHistory { get; set; }

        public string SchoolWorksheets { get; set; }

        public string Search { get; set; }

        public string Secondary { get; set; }

        public string Seconds { get; set; }

        public string Secretary { get; set; }

        public string SecretaryPrinting { get; set; }

        public string Security { get; set; }

        /// <summary>
        /// The SecurityReason entries are nine independent strings, one property each, with no
        /// shared field or lookup connecting them.
        /// </summary>
        public string SecurityReasonClientVersionTooOld { get; set; }

        public string SecurityReasonMobileNotEnabled { get; set; }

        public string SecurityReasonPasswordIncorrect { get; set; }

        public string SecurityReasonPasswordMissing { get; set; }

        public string SecurityReasonPersonAccessRemoved { get; set; }

        public string SecurityReasonPersonExpired { get; set; }

        public string SecurityReasonPersonNotFound { get; set; }

        public string SecurityReasonSharingDisabled { get; set; }

        public string SecurityReasonVerificationCodeIncorrect { get; set; }

        public string Select { get; set; }

        public string SelectAddresses { get; set; }

        public string SelectAll { get; set; }

        public string SelectAwayCongregationAndTalk { get; set; }

        public string SelectBackup { get; set; }

        public string SelectCongregation { get; set; }

        public string SelectData { get; set; }

        public string SelectDataFile { get; set; }

        public string SelectDate { get; set; }

        public string SelectDays { get; set; }

        /// <summary>
        /// SelectDays comes before Selected because 'd' precedes 'e'. SelectedType comes before
        /// SelectFile because 'e' precedes 'f', although a case-sensitive ordinal comparison would
        /// put uppercase 'F' before lowercase 'e'.
        /// </summary>
        public string Selected { get; set; }

        public string SelectedArea { get; set; }

        public string SelectedDate { get; set; }

        public string SelectedDates { get; set; }

        public string SelectedPerson { get; set; }

        public string SelectedSpeakerCanGive { get; set; }

        public string SelectedTerritoryToKML { get; set; }

        public string SelectedType { get; set; }

        public string SelectFile { get; set; }

        public string SelectGroups { get; set; }

        public string SelectInformation { get; set; }

        public string SelectPerson { get; set; }

        public string SelectPersons { get; set; }

        public string SelectPublicSpeakerAndTalk { get; set; }

        public string SelectPublicSpeakers { get; set; }

        public string SelectPublisher { get; set; }

        public string SelectRegion { get; set; }

        public string SelectReportType { get; set; }

        public string SelectRole { get; set; }

        public string SelectSchool { get; set; }

        public string SelectTime { get; set; }

        public string SelectYears { get; set; }

        public string Self { get; set; }

        public string SelfAssigned { get; set; }

        public string SelfAssignTerritories { get; set; }

        public string Send { get; set; }

        public string SendAll { get; set; }

        public string SendAndReceiveNWPAppData { get; set; }

        public string SendAttachmentAndMaps { get; set; }

        public string SendBcc { get; set; }

        public string SendCc { get; set; }

        public string SendConfirmation { get; set; }

        public string SendEmail { get; set; }

        public string SendFail { get; set; }

        public string SendFrom { get; set; }

        public string SendIndividually { get; set; }

        public string Sending { get; set; }

        public string SendingAppData { get; set; }

        public string SendingAppNotifications { get; set; }

        public string SendLater { get; set; }

        public string SendLog { get; set; }

        public string SendNow { get; set; }

        public string SendNWPAppData { get; set; }

        public string SendReply { get; set; }

        public string SendRequest { get; set; }

        public string SendTo { get; set; }

        /// <summary>
        /// SendToAsBCC follows SendTo because a name that extends another sorts after it. The same
        /// letter-by-letter rule puts SendTo after SendReply and SendRequest, since 'r' precedes
        /// 't'.
        /// </summary>
        public string SendToAsBCC { get; set; }

        public string SendUpdated { get; set; }

        public string SendWithNotifications { get; set; }

        public string SendWithoutNotifications { get; set; }

        /// <summary>
        /// Every Sent name follows every Send name because the fourth character 't' comes after
        /// 'd'.
        /// </summary>
        public string Sent { get; set; }

        public string SentBy { get; set; }

        public string SentIndividually { get; set; }

        public string SentSuccessfully { get; set; }

        public string SentTo { get; set; }

        /// <summary>
        /// SeparateByGroup ends the S section because its third letter 'p' follows the 'n' of the
        /// Send and Sent names.
        /// </summary>
        public string SeparateByGroup { get; set; }

        #endregion Properties
    }
}
