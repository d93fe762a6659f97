namespace NWS_Desktop.Properties
{
    /// <summary>
    /// The placeholder tags of the congregation responsibilities template that
    /// AssignmentDocumentExporter fills; the same tags CongregationResponsibilitiesPrinter fills.
    /// Each title tag differs from its members tag by the closing bracket, so filling one never
    /// consumes the other.
    /// </summary>
    internal static class Resources
    {
        public const string Text_Congregation = "<CONGREGATION_NAME>";
        public const string Text_CongregationResponsibilities = "<REPORT_NAME>";
        public const string Text_CoordinatorOfTheBodyOfElders = "<COBE>";
        public const string Text_AttendantsServant = "<ATTENDANTS_SERVANT>";
        public const string Text_AudioVideoSupportCoordinator = "<SOUND_AND_VIDEO_SERVANT>";
        public const string Text_PublicTalkCoordinator = "<PUBLIC_TALK_COORDINATOR>";
        public const string Text_Secretary = "<SECRETARY>";
        public const string Text_ReportsServant = "<REPORTS_SERVANT>";
        public const string Text_AccountsServant = "<ACCOUNTS_SERVANT>";
        public const string Text_ServiceOverseer = "<SERVICE_OVERSEER>";
        public const string Text_LiteratureServant = "<LITERATURE_SERVANT>";
        public const string Text_TerritoryServant = "<TERRITORY_SERVANT>";
        public const string Text_LifeAndMinistryMeetingOverseer = "<LMMO>";
        public const string Text_AuxiliaryCounselor = "<AUXILIARY_COUNSELOR>";
        public const string Text_WatchtowerStudyConductor = "<WATCHTOWER_STUDY_CONDUCTOR>";
        public const string Text_MaintenanceCoordinator = "<MAINTENANCE_COORDINATOR>";
        public const string Text_CleaningCoordinator = "<CLEANING_COORDINATOR>";
        public const string Text_KingdomHallOperatingCommittee = "<KH_OPERATING_COMMITTEE>";
        public const string Text_CustomResponsibility1Title = "<CUSTOM1>";
        public const string Text_CustomResponsibility2Title = "<CUSTOM2>";
        public const string Text_CustomResponsibility3Title = "<CUSTOM3>";
        public const string Text_BackupDate = "<PRINTED_DATE>";
        public const string Text_COBECongregationName = "<COBE_MEMBERS>";
        public const string Text_AttendantsServantInCongregation = "<ATTENDANTS_MEMBERS>";
        public const string Text_AudioVideoSupportCoordinatorInCong = "<SOUND_AND_VIDEO_MEMBERS>";
        public const string Text_PublicTalkCoordinatorInCongregation = "<PUBLIC_TALK_COORDINATOR_MEMBERS>";
        public const string Text_SecretaryInCongregation = "<SECRETARY_MEMBERS>";
        public const string Text_ReportsServantInCongregation = "<REPORTS_MEMBERS>";
        public const string Text_AccountsServantInCongregation = "<ACCOUNTS_MEMBERS>";
        public const string Text_ServiceOverseerInCongregation = "<SERVICE_OVERSEER_MEMBERS>";
        public const string Text_LiteratureServantInCongregation = "<LITERATURE_MEMBERS>";
        public const string Text_TerritoryServantInCongregation = "<TERRITORY_MEMBERS>";
        public const string Text_LMMOInCongregation = "<LMMO_MEMBERS>";
        public const string Text_AuxiliaryCounselorInCongregation = "<AUXILIARY_COUNSELOR_MEMBERS>";
        public const string Text_WatchtowerStudyConductorInCongregation = "<WATCHTOWER_MEMBERS>";
        public const string Text_MaintenanceCoordinatorInCongregation = "<MAINTENANCE_MEMBERS>";
        public const string Text_CleaningCoordinatorInCongregation = "<CLEANING_MEMBERS>";
        public const string Text_KingdomHallOperatingCommitteeInCongregation = "<KH_OPERATING_COMMITTEE_MEMBERS>";
        public const string Text_CustomResponsibility1InCongregation = "<CUSTOM1_MEMBERS>";
        public const string Text_CustomResponsibility2InCongregation = "<CUSTOM2_MEMBERS>";
        public const string Text_CustomResponsibility3InCongregation = "<CUSTOM3_MEMBERS>";

        /// <summary>Any tag the document still holds once every tag above is filled; removed before saving.</summary>
        public const string Text_GraySelectableTextPattern = "<.*?>";
    }
}
