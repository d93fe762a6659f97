/*
 * Turns enum values, booleans, small integer codes and field-name strings into display text,
 * reading every label from the string properties of the ProgramUI instance passed in. Each method
 * is static and reads nothing but its arguments, so there is no shared state and no required call
 * order. What happens for a value a method does not list differs from method to method: some throw
 * ArgumentOutOfRangeException, and others return an empty string, null, ui.Unknown, the enum name,
 * a number or a default the caller passes in. GetPartLabel and GetFieldLabel end by looking up a
 * ProgramUI property by name, and GetPartLabel hands ApplyPartTypes values to GetApplyPartLabel.
 */
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;

public static class UiLabelResolver
{

    /// <summary>
    /// Maps the two coordinator roles to their labels; the first gives the abbreviated
    /// elders-coordinator text rather than a full title. Any other value, including an undefined
    /// number cast to CoordinatorRole, throws, so callers must pass only those two members.
    /// </summary>
    public static string GetCoordinatorTitle(ProgramUI ui, CoordinatorRole value)
    {
        switch (value)
        {
            case CoordinatorRole.CoordinatorOfBodyOfElders: return ui.CoordinatorOfBodyOfEldersAbbreviation;
            case CoordinatorRole.PublicTalkCoordinator: return ui.PublicTalkCoordinator;
            default: throw new ArgumentOutOfRangeException("Cannot find friendly for " + nameof(CoordinatorRole));
        }
    }

    /// <summary>
    /// Builds the message shown for a sharing event. Most members map to a single label, and the
    /// enabled/disabled pairs are built from a subject plus a shared Enabled or Disabled word.
    /// Unlisted values give ui.Unknown instead of throwing, so an event kind this switch does not
    /// cover still shows something.
    /// </summary>
    public static string GetSharingEventMessage(ProgramUI ui, SharedDataSet value)
    {
        switch (value)
        {
            // The subject and the state word are joined with a literal space, so
            // CongregationSharing "X" and Enabled "on" give "X on"; the Disabled, NWSMobile and
            // NWPublisherApp cases below follow the same pattern.
            case SharedDataSet.SharingEnabled: return ui.CongregationSharing + " " + ui.Enabled;
            case SharedDataSet.SharingRegionChanged: return ui.SharingRegionChangedNotification;
            case SharedDataSet.SharingDisabled: return ui.CongregationSharing + " " + ui.Disabled;
            case SharedDataSet.SharingPasswordChanged: return ui.CongregationSharingPasswordChanged;
            case SharedDataSet.ExpiredCongregationDeleted: return ui.ExpiredCongregationDeleted;
            case SharedDataSet.DeletedBySupport: return ui.SharingDeletedByNWSSupport;
            case SharedDataSet.DeviceFirstConnected: return ui.DeviceFirstConnected;
            case SharedDataSet.DeviceExpired: return ui.DeviceExpired;
            case SharedDataSet.FailedLoginAttempt: return ui.FailedLoginAttempt;
            case SharedDataSet.SharedPersonAdded: return ui.SharedPersonAdded;
            case SharedDataSet.SharedPersonRemoved: return ui.SharedPersonRemoved;
            case SharedDataSet.UserAccessChanged: return ui.UserAccessChanged;
            case SharedDataSet.MobileEnabled: return ui.NWSMobile + " " + ui.Enabled;
            case SharedDataSet.AppPinChanged: return ui.CongregationAppPINChanged;
            case SharedDataSet.MobileDisabled: return ui.NWSMobile + " " + ui.Disabled;
            case SharedDataSet.PublisherAppEnabled: return ui.NWPublisherApp + " " + ui.Enabled;
            case SharedDataSet.PublisherAppDisabled: return ui.NWPublisherApp + " " + ui.Disabled;
            default: return ui.Unknown;
        }
    }

    /// <summary>
    /// Maps each reason a security check can fail to its own message; any other value falls back to
    /// ui.Unknown, so this method never throws for a bad value.
    /// </summary>
    public static string GetSecurityReasonMessage(ProgramUI ui, SecurityReason value)
    {
        switch (value)
        {
            case SecurityReason.PasswordMissing: return ui.SecurityReasonPasswordMissing;
            case SecurityReason.PasswordIncorrect: return ui.SecurityReasonPasswordIncorrect;
            case SecurityReason.PersonNotFound: return ui.SecurityReasonPersonNotFound;
            case SecurityReason.VerificationCodeIncorrect: return ui.SecurityReasonVerificationCodeIncorrect;
            case SecurityReason.PersonExpired: return ui.SecurityReasonPersonExpired;
            case SecurityReason.ClientVersionTooOld: return ui.SecurityReasonClientVersionTooOld;
            case SecurityReason.MobileNotEnabled: return ui.SecurityReasonMobileNotEnabled;
            case SecurityReason.PersonAccessRemoved: return ui.SecurityReasonPersonAccessRemoved;
            case SecurityReason.SharingDisabled: return ui.SecurityReasonSharingDisabled;
            default: return ui.Unknown;
        }
    }

    /// <summary>
    /// Labels the four territory-management levels. Any value outside them, such as a combination
    /// of members or a cast number, throws ArgumentOutOfRangeException instead of giving a default.
    /// </summary>
    public static string GetTerritoryManagementLabel(ProgramUI ui,TerritoryManagement value)
    {
        switch (value)
        {
            case TerritoryManagement.All: return ui.All;
            case TerritoryManagement.SelfCompleteOnly: return ui.SelfCompleteOnly;
            case TerritoryManagement.ChangeShowToOnly: return ui.ChangeShowToOnly;
            case TerritoryManagement.None: return ui.None;
            default: throw new ArgumentOutOfRangeException("Cannot find friendly for " + nameof(TerritoryManagement));
        }
    }

    /// <summary>
    /// The Publisher member shows the plural ui.Persons label rather than a publisher label. Values
    /// other than the three listed throw.
    /// </summary>
    public static string GetTerritoryShowToLabel(ProgramUI ui, TerritoryNWPAppShowToOptions value)
    {
        switch (value)
        {
            case TerritoryNWPAppShowToOptions.Congregation: return ui.Congregation;
            case TerritoryNWPAppShowToOptions.FieldServiceGroup: return ui.FieldServiceGroup;
            case TerritoryNWPAppShowToOptions.Publisher: return ui.Persons;
            default: throw new ArgumentOutOfRangeException("Cannot find friendly for " + nameof(TerritoryNWPAppShowToOptions));
        }
    }

    /// <summary>
    /// Gives the label for the field addresses are sorted by; the Suburb member uses the combined
    /// CitySuburb text. Unlisted values throw.
    /// </summary>
    public static string GetAddressSortLabel(ProgramUI ui, TerritoryAddressSortFields value)
    {
        switch (value)
        {
            case TerritoryAddressSortFields.PostalCode: return ui.PostalCode;
            case TerritoryAddressSortFields.Suburb: return ui.CitySuburb;
            case TerritoryAddressSortFields.Street: return ui.Street;
            default: throw new ArgumentOutOfRangeException("Cannot find friendly for " + nameof(TerritoryAddressSortFields));
        }
    }

    /// <summary>
    /// Unlike the earlier throwing methods, this one passes the parameter name and the bad value to
    /// the exception, so the offending value shows up in the exception's message.
    /// </summary>
    public static string GetHelpLogLabel(ProgramUI ui, HelpLogTypes value)
    {
        switch (value)
        {
            case HelpLogTypes.AutomaticMaintenance: return ui.AutoMaintenanceLogs;
            case HelpLogTypes.Error: return ui.ErrorLogs;
            case HelpLogTypes.Diagnostic: return ui.DiagnosticLogs;
            default: throw new ArgumentOutOfRangeException(nameof(value), value, null);
        }
    }

    /// <summary>
    /// Labels the data groups used in app logs. An unlisted value returns its enum name, or its
    /// number if it is an undefined cast, so a new group still shows in the log view untranslated.
    /// </summary>
    public static string GetAppLogDataGroupLabel(ProgramUI ui, AppLogDataGroups value)
    {
        switch (value)
        {
            // Joins two labels with ui.SPACECHAR instead of a literal space, giving for example
            // "Congregation" + separator + "Settings".
            case AppLogDataGroups.CongregationSettings: return ui.Congregation + ui.SPACECHAR + ui.Settings;
            case AppLogDataGroups.InformationBoard: return ui.InformationBoard;
            case AppLogDataGroups.CongregationEvents: return ui.CongregationEvents;
            case AppLogDataGroups.Groups: return ui.Groups;
            case AppLogDataGroups.Persons: return ui.Persons;
            case AppLogDataGroups.PublisherReports: return ui.PublisherReports;
            case AppLogDataGroups.MeetingAttendanceRecord: return ui.MeetingAttendance;
            case AppLogDataGroups.MidweekMeeting: return ui.MidweekMeeting;
            case AppLogDataGroups.WeekendMeeting: return ui.WeekendMeeting;
            case AppLogDataGroups.FieldService: return ui.FieldService;
            case AppLogDataGroups.Duties: return ui.Duties;
            case AppLogDataGroups.Territories: return ui.Territories;
            default: return value.ToString();
        }
    }

    /// <summary>
    /// Only false gives ui.No; true gives ui.Yes.
    /// </summary>
    public static string GetYesNoLabel(ProgramUI ui, bool value)
    {
        if (!value)
            return ui.No;
        else
            return ui.Yes;
    }
    /// <summary>
    /// Takes any enum and picks a branch by its runtime type: PartTypes, ApplyPartTypes and
    /// PartCategory always return from their own branches, while AssignToTypes returns only for its
    /// seven listed members and otherwise drops through to the property lookup at the end, as does
    /// any other enum type. A null value matches no type test and reaches value.ToString() below.
    /// </summary>
    public static string GetPartLabel(ProgramUI ui, Enum value)
    {
        string result;

        // For PartTypes the switch only sets result, and the return after it uses the enum's
        // number whenever result is still null, whether from the default case or a ProgramUI label
        // that is null.
        if (value is PartTypes)
        {
            switch ((PartTypes)value)
            {
                case PartTypes.Chairman:
                    result = ui.Chairman;
                    break;
                case PartTypes.OpeningPrayer:
                    result = ui.OpeningPrayer;
                    break;
                case PartTypes.ClosingPrayer:
                    result = ui.ClosingPrayer;
                    break;
                case PartTypes.TreasuresTalk:
                    result = ui.TreasuresFromGodsWordShort;
                    break;
                case PartTypes.SpiritualGems:
                    result = ui.SpiritualGems;
                    break;
                case PartTypes.AuxiliaryClassroomCounselor:
                    result = ui.AuxiliaryCounselor;
                    break;
                case PartTypes.BibleReading:
                    result = ui.BibleReading;
                    break;
                // The four Apply parts and their assistants share one base label each and are told
                // apart by a space and a digit, so a base label "Apply" with Apply3 gives "Apply
                // 3".
                case PartTypes.Apply1:
                    result = ui.ApplyYourselfToTheFieldMinistryShort + " 1";
                    break;
                case PartTypes.Apply2:
                    result = ui.ApplyYourselfToTheFieldMinistryShort + " 2";
                    break;
                case PartTypes.Apply3:
                    result = ui.ApplyYourselfToTheFieldMinistryShort + " 3";
                    break;
                case PartTypes.Apply4:
                    result = ui.ApplyYourselfToTheFieldMinistryShort + " 4";
                    break;
                case PartTypes.Apply1Assistant:
                    result = ui.AssistantCLM + " 1";
                    break;
                case PartTypes.Apply2Assistant:
                    result = ui.AssistantCLM + " 2";
                    break;
                case PartTypes.Apply3Assistant:
                    result = ui.AssistantCLM + " 3";
                    break;
                case PartTypes.Apply4Assistant:
                    result = ui.AssistantCLM + " 4";
                    break;
                case PartTypes.Living1:
                    result = ui.LivingAsChristiansShort + " 1";
                    break;
                case PartTypes.Living2:
                    result = ui.LivingAsChristiansShort + " 2";
                    break;
                case PartTypes.CBS:
                    result = ui.CongregationBibleStudyAbbreviation;
                    break;
                case PartTypes.CBSReader:
                    result = ui.Reader;
                    break;
                // PartTypes.Unknown sits between the other members here but maps to the general
                // ui.Unknown label like any other case.
                case PartTypes.Unknown:
                    result = ui.Unknown;
                    break;
                case PartTypes.Living3:
                    result = ui.LivingAsChristiansShort + " 3";
                    break;
                default:
                    result = null;
                    break;
            }
            // Falls back to the enum's number, not its name: an unlisted PartTypes member with
            // value 25 shows as "25".
            return result ?? ((int)(PartTypes)value).ToString();
        }
        else if (value is ApplyPartTypes)
            return GetApplyPartLabel(ui, (ApplyPartTypes)value, ((int)(ApplyPartTypes)value).ToString());
        else if (value is PartCategory)
        {
            // PartCategory uses the same null-then-number fallback as PartTypes, covering its
            // three listed members.
            switch ((PartCategory)value)
            {
                case PartCategory.LivingPart:
                    result = ui.LivingPart;
                    break;
                case PartCategory.LocalNeeds:
                    result = ui.LocalNeeds;
                    break;
                case PartCategory.None:
                    result = ui.None;
                    break;
                default:
                    result = null;
                    break;
            }
            return result ?? ((int)(PartCategory)value).ToString();
        }
        else if (value is AssignToTypes)
        {
            // Only these seven AssignToTypes members return here; any other member breaks out and
            // reaches the property lookup below instead of the number fallback used above.
            switch ((AssignToTypes)value)
            {
                case AssignToTypes.Person:
                    return ui.Person;
                case AssignToTypes.FieldServiceGroup:
                    return ui.FieldServiceGroup;
                case AssignToTypes.OtherGroup:
                    return ui.OtherGroup;
                case AssignToTypes.NeighborCongregation:
                    return ui.NeighborCongregation;
                case AssignToTypes.MyCongregation:
                    return ui.MyCongregation;
                case AssignToTypes.Family:
                    return ui.Family;
                case AssignToTypes.FreeText:
                    return ui.FreeText;
                default:
                    break;
            }
        }

        // Looks up a public instance property on the runtime type of ui whose name equals the
        // enum's name, so a new enum member can get a label just by adding a same-named string
        // property. For an undefined value ToString yields digits such as "42", which names no
        // property, so the name is returned unchanged.
        var prop = ui.GetType().GetProperty(value.ToString());
        // The null-conditional makes a missing property compare unequal and skip this branch; a
        // string property whose value is null still returns null.
        if (prop?.PropertyType == typeof(string))
            return (string)prop.GetValue(ui);

        return value.ToString();
    }

    /// <summary>
    /// Labels where a change to shared data came from; unlisted values return their enum name
    /// instead of throwing.
    /// </summary>
    public static string GetSharingDataChangeLabel(ProgramUI ui, SharingDataChangeSource value)
    {
        switch (value)
        {
            case SharingDataChangeSource.ManualUserEdit: return ui.SharingDataChangeSourceManualUserEdit;
            case SharingDataChangeSource.NWPAppManualImport: return ui.ImportedAppDataManual;
            case SharingDataChangeSource.NWPAppAutomaticImport: return ui.ImportedAppDataAutomatic;
            case SharingDataChangeSource.ExternalDataImport: return ui.SharingDataChangeSourceExternalDataImport;
            case SharingDataChangeSource.RestoreFromBackup: return ui.SharingDataChangeSourceRestoreFromBackup;
            case SharingDataChangeSource.AutomaticDataMaintenance: return ui.AutomaticDataMaintenance;
            case SharingDataChangeSource.ManualDataMaintenance: return ui.DataMaintenanceManual;
            case SharingDataChangeSource.PublicSpeakerSharingSync: return ui.PublicSpeakerSharing;
            case SharingDataChangeSource.ManualPush: return ui.PushData;                
            default: return value.ToString();
        }
    }


    /// <summary>
    /// Maps a field or column name to a label: the eleven special cases use a ProgramUI property
    /// whose name differs from the field name, such as "Maintenance" to MaintenanceTask, and
    /// everything else goes through a property lookup by the same name.
    /// </summary>
    public static string GetFieldLabel(ProgramUI ui, string value)
    {

        switch (value)
        {
            case "PioneerAuxiliary":
                return ui.AuxiliaryPioneer;
            case "Person":
                return ui.Person;
            case "LanguageGroup":
                return ui.LanguageGroup;
            case "Part":
                return ui.Part;
            case "AssignedTo":
                return ui.AssignedTo;
            case "Type":
                return ui.Type;
            case "NeighborCongregation":
                return ui.NeighborCongregation;
            case "FreeText":
                return ui.FreeText;
            case "Maintenance":
                return ui.MaintenanceTask;
            case "Role":
                return ui.Role;
            case "Positions":
                return ui.Positions;
            default:
                break;
        }

        // Uses typeof(ProgramUI) rather than ui.GetType(), so properties declared only on a
        // derived type of ui are not found here, unlike in GetPartLabel. A null value passes the
        // switch but makes GetProperty throw ArgumentNullException.
        var prop = typeof(ProgramUI).GetProperty(value);
        if (prop?.PropertyType == typeof(string))
            return (string)prop.GetValue(ui);

        // When no string property matches, the raw field name is shown as is, so "Foo" comes back
        // as "Foo".
        return value;
    }

    /// <summary>
    /// Gives the label for an event type; unlisted values, which include ServiceOverseerVisit, show
    /// the generic EventName label wrapped in parentheses, for example "(Event)". GetEventTypeTitle
    /// below differs in its CircuitOverseer text and its fallback.
    /// </summary>
    public static string GetEventTypeLabel(ProgramUI ui, EventTypes value)
    {

        switch (value)
        {
            case EventTypes.CircuitOverseer:
                return ui.CircuitOverseerVisit;
            case EventTypes.Assembly:
                return ui.CircuitAssembly;
            case EventTypes.Convention:
                return ui.Convention;
            case EventTypes.Memorial:
                return ui.Memorial;
            case EventTypes.MeetingDayChange:
                return ui.MeetingDayChange;
            case EventTypes.NoMeeting:
                return ui.NoMeeting;
            default:
                return "(" + ui.EventName + ")";
        }
    }

    /// <summary>
    /// The say flag only affects FreeText: with say true it returns ui.FreeText, with say false it
    /// breaks out and ends up as the enum name "FreeText" below.
    /// </summary>
    public static string GetAssignToLabel(ProgramUI ui, AssignToTypes value, bool say)
    {
        // Starts as null so that members without a case, such as Family, and FreeText when say is
        // false reach the fallback below.
        string result = null;
        // There is no default case, so any unlisted or undefined value leaves result null.
        switch (value)
        {
            case AssignToTypes.Person:
                result = ui.Person;
                break;
            case AssignToTypes.FieldServiceGroup:
                result = ui.FieldServiceGroup;
                break;
            case AssignToTypes.OtherGroup:
                result = ui.OtherGroup;
                break;
            case AssignToTypes.NeighborCongregation:
                result = ui.NeighborCongregation;
                break;
            case AssignToTypes.MyCongregation:
                result = ui.MyCongregation;
                break;
            case AssignToTypes.FreeText:
                if (say)
                    return ui.FreeText;
                else
                    break;
        }

        // Also catches a ProgramUI label that is empty or only whitespace, replacing it with the
        // enum name; an undefined value 99 comes back as "99".
        if (string.IsNullOrWhiteSpace(result))
            result = value.ToString();

        return result;
    }

    /// <summary>
    /// Gives longer part names than GetPartLabel, for example the full LivingAsChristians label
    /// plus " 1" and the Bible study abbreviation plus the reader word. BibleReading, the Apply
    /// parts and all other unlisted parts return an empty string.
    /// </summary>
    public static string GetPartTypeName(ProgramUI ui, PartTypes value)
    {

        switch (value)
        {
            case PartTypes.Chairman:
                return ui.Chairman;
            case PartTypes.OpeningPrayer:
                return ui.OpeningPrayer;
            case PartTypes.ClosingPrayer:
                return ui.ClosingPrayer;
            case PartTypes.TreasuresTalk:
                return ui.TreasuresFromGodsWordShort;
            case PartTypes.SpiritualGems:
                return ui.SpiritualGems;
            case PartTypes.AuxiliaryClassroomCounselor:
                return ui.AuxiliaryClassroomCounselor;
            case PartTypes.Living1:
                return ui.LivingAsChristians + " " + "1";
            case PartTypes.Living2:
                return ui.LivingAsChristians + " " + "2";
            case PartTypes.CBS:
                return ui.CongregationBibleStudyAbbreviation;
            case PartTypes.CBSReader:
                return ui.CongregationBibleStudyAbbreviation + " " + ui.Reader;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Maps the numeric codes 1 to 7 of the congregation data groups to labels; 0, negatives and
    /// anything above 7 return an empty string.
    /// </summary>
    public static string GetCongregationGroupLabel(ProgramUI ui, int value)
    {
        if (value == 1)
        {
            return ui.CongregationAdministration;
        }
        else if (value == 2)
        {
            return ui.InformationBoard;
        }
        else if (value == 3)
        {
            return ui.CongregationEvents;
        }
        else if (value == 4)
        {
            return ui.CongregationFieldServiceReportS1;
        }
        else if (value == 5)
        {
            return ui.OtherGroups;
        }
        else if (value == 6)
        {
            return ui.MeetingAttendance;
        }
        else if (value == 7)
        {
            return ui.Literature;
        }

        return string.Empty;
    }

    /// <summary>
    /// Person groups are numbered from 0, unlike the congregation groups above, and run 0 to 3; any
    /// other code returns an empty string.
    /// </summary>
    public static string GetPersonGroupLabel(ProgramUI ui, int value)
    {
        if (value == 0)
        {
            return ui.PersonInformation;
        }
        else if (value == 1)
        {
            return ui.PersonSpiritual;
        }
        else if (value == 2)
        {
            return ui.PersonAssign;
        }
        else if (value == 3)
        {
            return ui.PublisherRecords;
        }

        return string.Empty;
    }

    /// <summary>
    /// Meeting activity codes run 0 to 6 in the order checked below; code 2 gives the PublicTalks
    /// label, and any other number returns an empty string.
    /// </summary>
    public static string GetMeetingActivityLabel(ProgramUI ui, int value)
    {
        if (value == 0)
        {
            return ui.LifeAndMinistryMeeting;
        }
        else if (value == 1)
        {
            return ui.LocalNeeds;
        }
        else if (value == 2)
        {
            return ui.PublicTalks;
        }
        else if (value == 3)
        {
            return ui.FieldService;
        }
        else if (value == 4)
        {
            return ui.Duties;
        }
        else if (value == 5)
        {
            return ui.Maintenance;
        }
        else if (value == 6)
        {
            return ui.CleaningAndGardenCare;
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns defaultText for any value without a case. For the single-label cases defaultText
    /// also replaces a ProgramUI label that is null.
    /// </summary>
    public static string GetApplyPartLabel(ProgramUI ui, ApplyPartTypes value, string defaultText)
    {

        switch (value)
        {
            case ApplyPartTypes.None:
                return ui.None ?? defaultText;
            case ApplyPartTypes.Video:
                return ui.Video ?? defaultText;
            case ApplyPartTypes.Talk:
                return ui.Talk ?? defaultText;
            case ApplyPartTypes.Discussion:
                return ui.Discussion ?? defaultText;
            case ApplyPartTypes.StartingAConversation:
                return ui.StartingAConversation ?? defaultText;
            case ApplyPartTypes.FollowingUp:
                return ui.FollowingUp ?? defaultText;
            case ApplyPartTypes.MakingDisciples:
                return ui.MakingDisciples ?? defaultText;
            // The two-part labels are joined with " " and have no ?? fallback; because C#
            // concatenation treats null as empty, a null MakingDisciples with ChairmanTalk "Talk"
            // gives " Talk", never defaultText.
            case ApplyPartTypes.MakingDisciplesChairmanTalk:
                return ui.MakingDisciples + " " + ui.ChairmanTalk;
            case ApplyPartTypes.ExplainingYourBeliefsTalk:
                return ui.ExplainingYourBeliefs + " " + ui.Talk;
            case ApplyPartTypes.ExplainingYourBeliefsDemo:
                return ui.ExplainingYourBeliefs + " " + ui.Demo;
        }
        return defaultText;
    }

    /// <summary>
    /// Labels each kind of data that can be restored, mostly one to one; TerritoryCampaigns uses
    /// the shorter ui.Campaigns and CongregationApp the app-settings label. Unlisted values return
    /// an empty string.
    /// </summary>
    public static string GetRestorableDataTypeLabel(ProgramUI ui, DataTypesCanRestore value)
    {
        switch (value)
        {
            case DataTypesCanRestore.CongregationInformation:
                return ui.CongregationInformation;
            case DataTypesCanRestore.CongregationApp:
                return ui.NWPAppSettings;
            case DataTypesCanRestore.CongregationSchedule:
                return ui.ScheduleSettings;
            case DataTypesCanRestore.CongregationTerritory:
                return ui.TerritorySettings;
            case DataTypesCanRestore.InformationBoard:
                return ui.InformationBoard;
            case DataTypesCanRestore.CongregationEvents:
                return ui.CongregationEvents;
            case DataTypesCanRestore.CongregationFieldServiceReportS1:
                return ui.CongregationFieldServiceReportS1;
            case DataTypesCanRestore.Families:
                return ui.Families;
            case DataTypesCanRestore.FieldServiceGroups:
                return ui.FieldServiceGroups;
            case DataTypesCanRestore.OtherGroups:
                return ui.OtherGroups;
            case DataTypesCanRestore.Circuits:
                return ui.Circuits;
            case DataTypesCanRestore.CongregationsAndSpeakers:
                return ui.CongregationsAndSpeakers;
            case DataTypesCanRestore.PublicSpeakerRequests:
                return ui.PublicSpeakerRequests;
            case DataTypesCanRestore.MeetingAttendanceRecords:
                return ui.MeetingAttendanceRecords;
            case DataTypesCanRestore.Literature:
                return ui.Literature;
            case DataTypesCanRestore.Persons:
                return ui.Persons;
            case DataTypesCanRestore.EmergencyContacts:
                return ui.EmergencyContacts;
            case DataTypesCanRestore.PublisherReports:
                return ui.PublisherReports;
            case DataTypesCanRestore.CLMAssignments:
                return ui.CLMAssignments;
            case DataTypesCanRestore.AssignmentsPublicTalks:
                return ui.AssignmentsPublicTalks;
            case DataTypesCanRestore.AssignmentsWeekend:
                return ui.AssignmentsWeekend;
            case DataTypesCanRestore.AssignmentsFieldService:
                return ui.AssignmentsFieldService;
            case DataTypesCanRestore.FieldServiceSchedules:
                return ui.FieldServiceSchedules;
            case DataTypesCanRestore.PublicWitnessing:
                return ui.PublicWitnessing;
            case DataTypesCanRestore.Duties:
                return ui.Duties;
            case DataTypesCanRestore.CleaningAndGardenCare:
                return ui.CleaningAndGardenCare;
            case DataTypesCanRestore.Maintenance:
                return ui.Maintenance;
            case DataTypesCanRestore.CircuitOverseerVisitSchedule:
                return ui.CircuitOverseerVisitSchedule;
            case DataTypesCanRestore.Schedules:
                return ui.Schedules;
            case DataTypesCanRestore.Roles:
                return ui.Roles;
            case DataTypesCanRestore.Territories:
                return ui.Territories;
            case DataTypesCanRestore.TerritoryAddresses:
                return ui.TerritoryAddresses;
            case DataTypesCanRestore.TerritoryAssignmentRecords:
                return ui.TerritoryAssignmentRecords;
            case DataTypesCanRestore.TerritoryCampaigns:
                return ui.Campaigns;
            case DataTypesCanRestore.TerritoryCategories:
                return ui.TerritoryCategories;
            case DataTypesCanRestore.TerritoryAreas:
                return ui.TerritoryAreas;
            case DataTypesCanRestore.TerritoryLabels:
                return ui.TerritoryLabels;
            case DataTypesCanRestore.EmailTemplates:
                return ui.EmailTemplates;
            case DataTypesCanRestore.Tasks:
                return ui.Tasks;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// The abbreviation flag picks between the full and abbreviated label for each of the four
    /// privileges; any other value, including one with no privilege, returns the caller's
    /// defaultValue unchanged, which may be null.
    /// </summary>
    public static string GetPrivilegeLabel(ProgramUI ui, Privilege value, bool abbreviation, string defaultValue)
    {
        switch (value)
        {
            case Privilege.E:
                return !abbreviation ? ui.Elder : ui.ElderAbbreviation;
            case Privilege.MS:
                return !abbreviation ? ui.MinisterialServant : ui.MinisterialServantAbbreviation;
            case Privilege.PUB:
                return !abbreviation ? ui.Publisher : ui.PublisherAbbreviation;
            case Privilege.UBP:
                return !abbreviation ? ui.UnbaptizedPublisher : ui.UnbaptizedPublisherAbbreviation;
            default:
                return defaultValue;
        }
    }

    /// <summary>
    /// Works like GetPrivilegeLabel for the four pioneer statuses: abbreviation true picks the
    /// short form, and any other status returns defaultValue.
    /// </summary>
    public static string GetPioneerStatusLabel(ProgramUI ui, PioneerStatusTypes value, bool abbreviation, string defaultValue)
    {
        switch (value)
        {
            case PioneerStatusTypes.FieldMissionary:
                return !abbreviation ? ui.FieldMissionary : ui.FieldMissionaryAbbreviation;
            case PioneerStatusTypes.SpecialPioneer:
                return !abbreviation ? ui.SpecialPioneer : ui.SpecialPioneerAbbreviation;
            case PioneerStatusTypes.RegularPioneer:
                return !abbreviation ? ui.RegularPioneer : ui.RegularPioneerAbbreviation;
            case PioneerStatusTypes.AuxiliaryPioneer:
                return !abbreviation ? ui.AuxiliaryPioneer : ui.AuxiliaryPioneerAbbreviation;
            default:
                return defaultValue;
        }
    }

    /// <summary>
    /// isActive is checked first, so an inactive person is always labeled Inactive whatever
    /// isRegularPerson says; only active persons reach the regular check, giving (true, false)
    /// Irregular and (true, true) Active.
    /// </summary>
    public static string GetActivityStatusLabel(ProgramUI ui, bool isActive, bool isRegularPerson)
    {
        if (!isActive)
        {
            return ui.Inactive;
        }
        else if (!isRegularPerson)
        {
            return ui.Irregular;
        }

        return ui.Active;
    }

    /// <summary>
    /// HallTypes.All shows the AllSchools label and AuxiliaryOnly the abbreviated form; unlisted
    /// values return an empty string.
    /// </summary>
    public static string GetHallTypeLabel(ProgramUI ui, HallTypes value)
    {
        switch (value)
        {
            case HallTypes.All:
                return ui.AllSchools;
            case HallTypes.MainOnly:
                return ui.MainOnly;
            case HallTypes.AuxiliaryOnly:
                return ui.AuxiliaryAbbreviationOnly;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Labels each data type with its plural label. Unlike most methods here the default returns
    /// null, so callers must handle null for an unlisted value.
    /// </summary>
    public static string GetDataTypeLabel(ProgramUI ui, DataTypes value)
    {
        switch (value)
        {
            case DataTypes.Congregation: return ui.Congregation;
            case DataTypes.CongregationApp: return ui.NWPAppSettings;
            case DataTypes.CongregationSchedule: return ui.ScheduleSettings;
            case DataTypes.CongregationTerritory: return ui.TerritorySettings;
            case DataTypes.CongregationAnnouncement: return ui.CongregationAnnouncements;
            case DataTypes.CongregationDocument: return ui.CongregationDocuments;
            case DataTypes.CongregationEvent: return ui.CongregationEvents;
            case DataTypes.CongregationFieldServiceReport: return ui.CongregationFieldServiceReports;
            case DataTypes.FieldServiceGroup: return ui.FieldServiceGroups;
            case DataTypes.OtherGroup: return ui.OtherGroups;
            case DataTypes.Family: return ui.Families;
            case DataTypes.Circuit: return ui.Circuits;
            case DataTypes.PublicSpeakerCongregation: return ui.PublicSpeakerCongregations;
            case DataTypes.PublicSpeaker: return ui.PublicSpeakers;
            case DataTypes.PublicSpeakerRequest: return ui.PublicSpeakerRequests;
            case DataTypes.MeetingAttendanceRecord: return ui.MeetingAttendance;
            case DataTypes.LiteratureRequest: return ui.LiteratureRequests;
            case DataTypes.LiteratureItem: return ui.LiteratureItems;
            case DataTypes.Person: return ui.Persons;
            case DataTypes.AwayPeriod: return ui.AwayPeriods;
            case DataTypes.EmergencyContact: return ui.EmergencyContacts;
            case DataTypes.PublisherReport: return ui.PublisherReports;
            case DataTypes.CLMSchedule: return ui.CLMSchedules;
            case DataTypes.CLMAssignment: return ui.CLMAssignments;
            case DataTypes.LocalNeed: return ui.LocalNeeds;
            case DataTypes.WeekendMeetingSchedule: return ui.WeekendMeetingSchedules;
            case DataTypes.AssignmentPublicTalk: return ui.AssignmentsPublicTalks;
            case DataTypes.AssignmentWeekend: return ui.AssignmentsWeekend;
            case DataTypes.AssignmentFieldService: return ui.AssignmentsFieldService;
            case DataTypes.Duty: return ui.Duties;
            case DataTypes.FieldServiceLocation: return ui.FieldServiceLocations;
            case DataTypes.FieldServiceMeeting: return ui.FieldServiceMeetings;
            case DataTypes.FieldServiceTemplate: return ui.FieldServiceTemplates;
            case DataTypes.PublicWitnessingLocation: return ui.PublicWitnessingLocations;
            case DataTypes.PublicWitnessingReservation: return ui.PublicWitnessingReservations;
            case DataTypes.PublicWitnessingTemplate: return ui.PublicWitnessingTemplates;
            case DataTypes.MaintenanceTaskCategory: return ui.MaintenanceTaskCategories;
            case DataTypes.MaintenanceTask: return ui.MaintenanceTasks;
            case DataTypes.COVisitActivity: return ui.COVisitActivities;
            case DataTypes.Schedule: return ui.Schedules;
            case DataTypes.Role: return ui.Roles;
            case DataTypes.Territory: return ui.Territories;
            case DataTypes.TerritoryAddress: return ui.TerritoryAddresses;
            case DataTypes.TerritoryAddressApartment: return ui.TerritoryApartments;
            // The numbered territory, address and apartment variants all share the plain label of
            // their base type, so Territory2 and Territory show the same text.
            case DataTypes.Territory1: return ui.Territories;
            case DataTypes.Territory2: return ui.Territories;
            case DataTypes.Territory3: return ui.Territories;
            case DataTypes.TerritoryAddress1: return ui.TerritoryAddresses;
            case DataTypes.TerritoryAddress2: return ui.TerritoryAddresses;
            case DataTypes.TerritoryAddress3: return ui.TerritoryAddresses;
            case DataTypes.TerritoryAddressApartment1: return ui.TerritoryApartments;
            case DataTypes.TerritoryAddressApartment2: return ui.TerritoryApartments;
            case DataTypes.TerritoryAddressApartment3: return ui.TerritoryApartments;
            case DataTypes.TerritoryAssignment: return ui.TerritoryAssignments;
            case DataTypes.TerritoryCampaign: return ui.Campaigns;
            case DataTypes.TerritoryCategory: return ui.TerritoryCategories;
            case DataTypes.TerritoryArea: return ui.TerritoryAreas;
            case DataTypes.TerritoryLabel: return ui.TerritoryLabels;
            case DataTypes.UserTask: return ui.Tasks;
            case DataTypes.EmailTemplate: return ui.EmailTemplates;
            default:
                return null;
        }
    }
    /// <summary>
    /// Every path returns a non-null string: each label is coalesced with string.Empty, and
    /// unlisted values give an empty string too.
    /// </summary>
    public static string GetCOVisitActivityLabel(ProgramUI ui, COVisitActivityTypes value)
    {
        switch (value)
        {
            case COVisitActivityTypes.FieldService:
                return ui.FieldService ?? string.Empty;
            case COVisitActivityTypes.Shepherding:
                return ui.Shepherding ?? string.Empty;
            case COVisitActivityTypes.Meeting:
                return ui.Meeting ?? string.Empty;
            case COVisitActivityTypes.Meal:
                return ui.Meal ?? string.Empty;
            case COVisitActivityTypes.Other:
                return ui.Other ?? string.Empty;               
            // NoArrangements reuses the general ui.None label.
            case COVisitActivityTypes.NoArrangements:
                return ui.None ?? string.Empty;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Title form of an event type: it covers ServiceOverseerVisit and uses ui.CircuitOverseer
    /// rather than the visit label, and unlisted values give ui.Other instead of the parenthesised
    /// name from GetEventTypeLabel.
    /// </summary>
    public static string GetEventTypeTitle(ProgramUI ui, EventTypes value)
    {
        switch (value)
        {
            case EventTypes.CircuitOverseer:
                return ui.CircuitOverseer;
            case EventTypes.Assembly:
                return ui.CircuitAssembly;
            case EventTypes.Convention:
                return ui.Convention;
            case EventTypes.Memorial:
                return ui.Memorial;
            case EventTypes.MeetingDayChange:
                return ui.MeetingDayChange;
            case EventTypes.NoMeeting:
                return ui.NoMeeting;
            case EventTypes.ServiceOverseerVisit:
                return ui.ServiceOverseerVisit;
            default:
                return ui.Other;
        }
    }

    /// <summary>
    /// Maps family display modes to labels; unlisted values return null rather than an empty
    /// string.
    /// </summary>
    public static string GetFamilyTypeLabel(ProgramUI ui, DisplayMode value)
    {
        switch (value)
        {
            case DisplayMode.Single: return ui.Single;
            case DisplayMode.Couple: return ui.Couple;
            case DisplayMode.Family: return ui.Family;
            case DisplayMode.SingleParentFamily: return ui.SingleParentFamily;
            case DisplayMode.UnbelievingSpouse: return ui.UnbelievingSpouse;
            case DisplayMode.Widow: return ui.Widow;
            default: return null;
        }
    }

    /// <summary>
    /// Chooses a short status for a speaker request from the viewer's side: myCongregation picks
    /// which of the paired wordings applies, and ackNeeded can replace the status with
    /// AwaitingYourAcknowledgement. Any value without a case gives NotRequested.
    /// </summary>
    public static string GetSpeakerRequestStatusLabel(ProgramUI ui, PublicSpeakerRequestStatuses value, bool myCongregation, bool ackNeeded)
    {
        switch (value)
        {
            // A new and an edited request read the same; when myCongregation is false the label
            // says the viewer must respond, and when true that a reply is awaited.
            case PublicSpeakerRequestStatuses.NewRequest:
            case PublicSpeakerRequestStatuses.Edited:
                return !myCongregation ? ui.AwaitingYourResponse : ui.AwaitingReply;

            case PublicSpeakerRequestStatuses.RepliedApprovals:
                return !myCongregation ? ui.AwaitingConfirmation : ui.AwaitingYourConfirmation;

            case PublicSpeakerRequestStatuses.RepliedNoApprovals:
                // With bools, & gives the same result as && but evaluates both sides. Only
                // myCongregation and ackNeeded both true give AwaitingYourAcknowledgement; for
                // example (true, false) and (false, true) both give NoApprovedSpeakers.
                return !(myCongregation & ackNeeded) ? ui.NoApprovedSpeakers : ui.AwaitingYourAcknowledgement;
            
            case PublicSpeakerRequestStatuses.ConfirmedUpdated:
                // An updated confirmation asks for acknowledgement whenever ackNeeded is true,
                // whichever side is viewing.
                if(ackNeeded)
                    return ui.AwaitingYourAcknowledgement;
                return ui.Confirmed;

            case PublicSpeakerRequestStatuses.Confirmed:
                return ui.Confirmed;

            case PublicSpeakerRequestStatuses.Cancelled:
                // A cancellation needs acknowledgement only when myCongregation is false and
                // ackNeeded is true; all other combinations show Cancelled.
                if(!myCongregation & ackNeeded)
                    return ui.AwaitingYourAcknowledgement;
                return ui.Cancelled;

            default:
                return ui.NotRequested;
        }
    }

    /// <summary>
    /// Gives a one-line summary of a request. Only four statuses have their own case; Edited,
    /// RepliedApprovals, ConfirmedUpdated and any other value fall to the default, which shows
    /// RequestEdited when myCongregation is false and ReplyReceived when it is true.
    /// </summary>
    public static string GetSpeakerRequestSummary(ProgramUI ui, PublicSpeakerRequestStatuses value, bool myCongregation)
    {
        switch (value)
        {
            case PublicSpeakerRequestStatuses.RepliedNoApprovals:
                // myCongregation true gives NoApprovedSpeakers, false gives RequestEdited.
                return myCongregation ? ui.NoApprovedSpeakers : ui.RequestEdited;

            case PublicSpeakerRequestStatuses.Cancelled:
                return ui.RequestCancelled;

            case PublicSpeakerRequestStatuses.NewRequest:
                return ui.RequestSent;

            case PublicSpeakerRequestStatuses.Confirmed:
                return ui.Confirmed;

            default:
                return !myCongregation ? ui.RequestEdited : ui.ReplyReceived;
        }
    }

    /// <summary>
    /// Labels the approval state of a speaker in a request; the Waiting member returns ui.Approved,
    /// and any value outside the three listed returns an empty string.
    /// </summary>
    public static string GetSpeakerApprovalLabel(ProgramUI ui, PublicSpeakerRequestApprovalStatuses value)
    {
        switch (value)
        {
            case PublicSpeakerRequestApprovalStatuses.Waiting : return ui.Approved;
            case PublicSpeakerRequestApprovalStatuses.Confirmed: return ui.Confirmed;
            case PublicSpeakerRequestApprovalStatuses.Cancelled: return ui.Cancelled;
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Builds a two-part status detail, placing the caller's separator between the labels; with
    /// separator " - " a new request for my congregation reads RequestSent + " - " + AwaitingReply.
    /// myCongregation picks one of two whole switches, and ackNeeded adds an acknowledgement part
    /// where shown.
    /// </summary>
    public static string GetSpeakerRequestDetail(ProgramUI ui,PublicSpeakerRequestStatuses value, bool myCongregation, bool ackNeeded, string separator)
    {
        if (myCongregation)
        {
            switch (value)
            {
                case PublicSpeakerRequestStatuses.NewRequest:
                    return ui.RequestSent + separator + ui.AwaitingReply;
                case PublicSpeakerRequestStatuses.Edited:
                    return ui.RequestSent + separator + ui.AwaitingReply;
                case PublicSpeakerRequestStatuses.RepliedApprovals:
                    return ui.ReplyReceived + separator + ui.AwaitingYourConfirmation;
                case PublicSpeakerRequestStatuses.RepliedNoApprovals:
                     // With ackNeeded the second part is AwaitingYourAcknowledgement, otherwise
                     // NoApprovedSpeakers; both start with ReplyReceived.
                     return ackNeeded ? ui.ReplyReceived + separator + ui.AwaitingYourAcknowledgement : ui.ReplyReceived + separator + ui.NoApprovedSpeakers;
                 case PublicSpeakerRequestStatuses.Confirmed:
                     return ui.Confirmed;
                case PublicSpeakerRequestStatuses.ConfirmedUpdated:
                    // Here the acknowledgement text follows Updated after a literal space, not the
                    // separator, so the result is Confirmed, separator, Updated, " ",
                    // AwaitingYourAcknowledgement.
                    return ackNeeded ? ui.Confirmed + separator + ui.Updated + " " + ui.AwaitingYourAcknowledgement : ui.Confirmed + separator + ui.Updated;
                case PublicSpeakerRequestStatuses.Cancelled:
                    return ui.Cancelled;
                default:
                    return ui.NotRequested;
            }
        }
        else
        {
            // Wording for the other side of a request; compared with the branch above,
            // RepliedNoApprovals ignores ackNeeded and Cancelled uses it.
            switch (value)
            {
                case PublicSpeakerRequestStatuses.NewRequest:
                    return ui.NewRequest + separator + ui.AwaitingYourResponse;
                case PublicSpeakerRequestStatuses.Edited:
                    return ui.NewRequest + separator + ui.AwaitingYourResponse;
                case PublicSpeakerRequestStatuses.RepliedApprovals:
                    return ui.Replied + separator + ui.AwaitingConfirmation;
                case PublicSpeakerRequestStatuses.RepliedNoApprovals:
                    return ui.Replied + separator + ui.NoApprovedSpeakers;
                case PublicSpeakerRequestStatuses.Confirmed:
                    return ui.Confirmed;
                case PublicSpeakerRequestStatuses.ConfirmedUpdated:
                    return ackNeeded ? ui.Confirmed + separator + ui.Updated + " " + ui.AwaitingYourAcknowledgement : ui.Confirmed + separator + ui.Updated;
                case PublicSpeakerRequestStatuses.Cancelled:
                    // A cancelled request adds the acknowledgement part after the separator only
                    // when ackNeeded is true; otherwise it reads just Cancelled.
                    return ackNeeded ? ui.Cancelled + separator + ui.AwaitingYourAcknowledgement : ui.Cancelled;
                default:
                    return ui.NotRequested;
            }
        }
    }

    /// <summary>
    /// Labels the outcome of a visit to an address; unlisted values return an empty string.
    /// </summary>
    public static string GetDoorStatusLabel(ProgramUI ui, AddressVisitStatuses value)
    {
        switch (value)
        {
            case AddressVisitStatuses.Home:
              return ui.AtHome;
            case AddressVisitStatuses.NotHome:
              return ui.NotHome;
            case AddressVisitStatuses.DoNotCall:
              return ui.DoNotCall;
            default:
              return string.Empty;
        }
    }

    /// <summary>
    /// The local flag picks between two wordings for talks and chairman, for example
    /// LocalPublicTalk when true and LocalPublicSpeaker when false. FieldServiceConductor ignores
    /// the flag, and Hospitality gives an empty string when local is false.
    /// </summary>
    public static string GetAssignmentTypeLabel(ProgramUI ui, AssignmentTypes value, bool local)
    {
        switch (value)
        {
            case AssignmentTypes.LocalPublicTalk:
                return local ? ui.LocalPublicTalk : ui.LocalPublicSpeaker;
            case AssignmentTypes.AwayPublicTalk:
                return local ? ui.AwayPublicTalk : ui.AwayPublicSpeaker;
            case AssignmentTypes.Chairman:
                return local ? ui.Chairman : ui.WeekendChairman;
            case AssignmentTypes.FieldServiceConductor:
                return ui.FieldServiceConductor;
            case AssignmentTypes.Hospitality:
                return local ? ui.Hospitality : string.Empty;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Gives part names for a schedule: CBS uses the full Bible study label, and CBSReader joins
    /// the abbreviation and reader word with ui.SPACECHAR. Talks, Apply and Living parts return an
    /// empty string.
    /// </summary>
    public static string GetScheduledPartLabel(ProgramUI ui, PartTypes value)
    {
        switch (value)
        {
            case PartTypes.Chairman:
                return ui.Chairman;
            case PartTypes.OpeningPrayer:
                return ui.OpeningPrayer;
            case PartTypes.ClosingPrayer:
                return ui.ClosingPrayer;
            case PartTypes.SpiritualGems:
                return ui.SpiritualGems;
            case PartTypes.AuxiliaryClassroomCounselor:
                return ui.AuxiliaryClassroomCounselor;
            case PartTypes.BibleReading:
                return ui.BibleReading;
            case PartTypes.CBS:
                return ui.CongregationBibleStudy;
            case PartTypes.CBSReader:
                return ui.CongregationBibleStudyAbbreviation + ui.SPACECHAR + ui.Reader;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Only Gender.Male gives ui.Brother; every other value, including an undefined one, gives
    /// ui.Sister.
    /// </summary>
    public static string GetGenderLabel(ProgramUI ui, Gender value)
    {
        if (value == Gender.Male)
        {
            return ui.Brother;
        }

        return ui.Sister;
    }

    /// <summary>
    /// Labels the state of the sharing connection; CongregationNotExist shows ui.Waiting, and any
    /// unlisted state shows NotConnected, so this method never returns an empty string for a bad
    /// value.
    /// </summary>
    public static string GetSharingStatusLabel(ProgramUI ui, SharingStatusTypes value)
    {
        switch (value)
        {
            case SharingStatusTypes.Connected:
                return ui.ConnectedTo;
            case SharingStatusTypes.Connecting:
                return ui.Connecting;
            case SharingStatusTypes.CongregationNotExist:
                return ui.Waiting;
            case SharingStatusTypes.ConnectionError:
                return ui.Error;
            default:
                return ui.NotConnected;
        }
    }

    /// <summary>
    /// Names each program kind; ProgramKind.NWS shows the general ProgramName label, and unlisted
    /// values return an empty string.
    /// </summary>
    public static string GetProgramKindLabel(ProgramUI ui, ProgramKind value)
    {
        switch (value)
        {
            case ProgramKind.NWS:
                return ui.ProgramName;
            case ProgramKind.NWSMobile:
                return ui.NWSMobile;
            case ProgramKind.NWSMobileHistory:
                return ui.NWSMobileHistoryApp;
            default:
                return string.Empty;
        }
    }
}
