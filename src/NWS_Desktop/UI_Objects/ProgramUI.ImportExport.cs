namespace NWS_Desktop.UI_Objects;

public partial class ProgramUI
{
    // Texts of the import/export screen, read from the language file by name like the other plain
    // texts of this class.
    public string AllData { get; set; }
    public string AllFiles { get; set; }
    public string BackupFailedImportCancelled { get; set; }
    public string Busy { get; set; }
    public string CSVSpeakersTranslatorsReportDataWatchInExplorerLAFIFFolder { get; set; }
    public string CommaSeparatedValues { get; set; }
    public string CongregationPeople { get; set; }
    public string CouldNotOpenFileTryImportingTheFileToNWSDesktopOrCheckOwnershipOfTheFile { get; set; }
    public string Data_MaintenanceTasksAssignments_NoDataForExport { get; set; }
    public string Data_MaintenanceTasks_NoDataForExport { get; set; }
    public string Data_MeetingAssign_NoDataForExport { get; set; }
    public string DefaultMeetingWeekDate { get; set; }
    public string Done { get; set; }
    public string EmergencyContact_Email { get; set; }
    public string EmergencyContact_Name { get; set; }
    public string EmergencyContact_Other { get; set; }
    public string EmergencyContact_Phone1 { get; set; }
    public string EmergencyContact_Phone2 { get; set; }
    public string EmergencyContactsCSVFile { get; set; }
    public string ErrorWithFile { get; set; }
    public string ExportActivityLog { get; set; }
    public string ExportAllCongregationsPublicTalksToNWSchedulerFailed { get; set; }
    public string ExportCSV { get; set; }
    public string ExportCanceled { get; set; }
    public string ExportCompletedWithErrors { get; set; }
    public string ExportEmergencyContacts { get; set; }
    public string ExportFieldServiceReportsComplete { get; set; }
    public string ExportPersonsAddresses { get; set; }
    public string FromJPGZippedFile { get; set; }
    public string HasBeenSaved { get; set; }
    public string IfYouExportAgainYouMayChooseHardCopyOrMonthlyFormatWhichMakesAHARDCOPYThatAFamilyMemberCanPlaceUnderTheDoorOrAMONTHLYreportWhichHasAMonthlyFormatWhereFamilyMembersAreMeantToSaveTheirData { get; set; }
    public string ImportCSVExportToCSVSelectFileCSVFilter { get; set; }
    public string ImportCSVSelectFile { get; set; }
    public string ImportExcelFilterXLSX { get; set; }
    public string ImportNeighborCongregationsFromNWS { get; set; }
    public string ImportSelectFile { get; set; }
    public string ImportingPersonPhotos { get; set; }
    public string KHSCommittee { get; set; }
    public string Log { get; set; }
    public string MeetingAssignments { get; set; }
    public string Miscellaneous_Anointed { get; set; }
    public string Miscellaneous_BaptisedPublisher { get; set; }
    public string Miscellaneous_DivFooReportStartMonthDateYear { get; set; }
    public string Miscellaneous_Elder { get; set; }
    public string Miscellaneous_Email { get; set; }
    public string Miscellaneous_FamilyHead { get; set; }
    public string Miscellaneous_LowElderlyInfirm { get; set; }
    public string Miscellaneous_Male { get; set; }
    public string Miscellaneous_MinisterialServant { get; set; }
    public string Miscellaneous_Moved { get; set; }
    public string Miscellaneous_Name_First { get; set; }
    public string Miscellaneous_Name_Last { get; set; }
    public string Miscellaneous_Name_Middle { get; set; }
    public string Miscellaneous_Name_Nickname { get; set; }
    public string Miscellaneous_Other_Assignment_types { get; set; }
    public string Miscellaneous_Phone_Home { get; set; }
    public string Miscellaneous_Phone_Mobile { get; set; }
    public string Miscellaneous_PioneerField { get; set; }
    public string Miscellaneous_PioneerRegular { get; set; }
    public string Miscellaneous_PioneerSpecial { get; set; }
    public string Miscellaneous_Section { get; set; }
    public string Miscellaneous_Unavailable { get; set; }
    public string Miscellaneous_UnbaptisedPublisher { get; set; }
    public string NWSProgramDataFiles { get; set; }
    public string NWSProgramDataFilesSaveNdt { get; set; }
    public string NoAccessForPublisherRecords { get; set; }
    public string NoTerritoriesSelected { get; set; }
    public string OpenFileDialogCSVFilter { get; set; }
    public string OpeningTheProgramUsingAnExistingDataFile { get; set; }
    public string OverwritePreviousSave { get; set; }
    public string OverwritingOldFileSucceeded { get; set; }
    public string PersonAddressesExportedSuccess { get; set; }
    public string PersonsPublisherRecordsAccess { get; set; }
    public string PleaseFindTheBestPlaceToStoreYourFSRSExport { get; set; }
    public string PleaseLetPublisherKnow { get; set; }
    public string PublicContactsCSVFile { get; set; }
    public string PublisherReport_AuxiliaryPrivilegeRP { get; set; }
    public string PublisherReport_FieldMissionary { get; set; }
    public string PublisherReport_FieldServiceMinutesComplete { get; set; }
    public string PublisherReport_HoursCredited { get; set; }
    public string PublisherReport_RegularPrivilegePioneer { get; set; }
    public string PublisherReport_ReturnVisits { get; set; }
    public string PublisherReport_SpecialPrivilegePioneer { get; set; }
    public string PublisherReport_Studies { get; set; }
    public string PublisherReport_VideoStudy { get; set; }
    public string RequestAccess { get; set; }
    public string RoleNeedsAccessPermission { get; set; }
    public string SHasBeenSavedSuccess { get; set; }
    public string ShowLog { get; set; }
    public string SpeakersTerritoryMapTemplateNotProvided { get; set; }
    public string Success { get; set; }
    public string SuccessfulSave { get; set; }
    public string TalkAway { get; set; }
    public string ThereAreNoPersonsInThisCongregationTheyCanGiveTalkAwayBeforeExportingPleaseCheckSchedulingPublicTalksForPersons { get; set; }
    public string ThereIsAlreadyAnExportWithTheGivenNameDoYouWantToOverwriteIt { get; set; }
    public string UnableToOpenProgramDataFile { get; set; }
    public string UnlikeOtherApplicationsNWSSaveFilesAreSavedAsAFolder { get; set; }
    public string YouHaveUsedTCode1 { get; set; }
    public string Lbl_ImportingMaintenanceCategories { get; set; }
    public string Lbl_ImportingMaintenanceCategoriesAndTasks { get; set; }
    public string Lbl_ImportingMaintenances { get; set; }
    public string Lbl_ImportingTerritories { get; set; }
    public string Lbl_ImportingTerritoryAddresses { get; set; }
    public string Lbl_Loading { get; set; }
    public string Lbl_NoPermission { get; set; }
    public string Lbl_Warning { get; set; }
    public string Program_Error_Blank_File_Path { get; set; }
    public string Program_Error_Not_Postal_Code { get; set; }
    public string Program_Error_Territory_Type { get; set; }

    // The file extension the CSV pickers of the import/export screen require.
    public string EXT_CSV = ProgramConstants.CONST_DOT_CSV;

    // A report export's result text: the export text when no error came back, else the error.
    public string CreateReportSuccessMessage(string error) => string.IsNullOrWhiteSpace(error) ? ExportSuccessful : error;
}
