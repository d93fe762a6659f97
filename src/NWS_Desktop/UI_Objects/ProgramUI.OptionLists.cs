/*
 * Supplies the fixed choice lists that the desktop UI offers in drop-downs and filters, each as a
 * read-only property on the partial ProgramUI class. Every getter builds a new list on each read
 * from ProgramUI's own string members, literal names or enum values, so a caller that sorts or
 * edits the list it got leaves later reads untouched. A choice is identified by its position or by
 * a paired key, so the order inside each list matters to any code that stores an index. Two lists
 * pair enum values with labels from UiLabelResolver, passing this instance so the labels come from
 * the same object's strings.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using NWS_Desktop.UI_Objects;

namespace NWS_Desktop.UI_Objects
{
   public partial class ProgramUI
   {
        /// <summary>
        /// Five self-assignment levels, starting with No at index 0 and ending with Publishers at
        /// index 4. A combined level is the group names joined with SPACECHAR; for example, the
        /// third entry is Elders, SPACECHAR, MinisterialServants. Inserting a level in the middle
        /// shifts the index of every later one.
        /// </summary>
        public List<string> AllowSelfAssignTerritoriesOptions
        {
            get
            {
                List<string> list = new List<string>();

                list.Add(No);
                list.Add(Elders);
                list.Add(Elders + SPACECHAR + MinisterialServants);
                list.Add(Elders + SPACECHAR + MinisterialServants + SPACECHAR + Pioneers);
                list.Add(Publishers);

                return list;
            }
        }

        /// <summary>
        /// Lists every TerritoryManagement value in the order Enum.GetValues returns them, which is
        /// sorted by underlying value, each paired with its label from UiLabelResolver. A new enum
        /// member therefore appears here with no edit to this property.
        /// </summary>
        public List<KeyValuePair<Enums.TerritoryManagement, string>> TerritoryManagementOptions
        {
            get
            {
                return Enum.GetValues(typeof(Enums.TerritoryManagement)).Cast<Enums.TerritoryManagement>().Select(x => new KeyValuePair<Enums.TerritoryManagement, string>(x, UiLabelResolver.GetTerritoryManagementLabel(this, x))).ToList();
            }
        }
        /// <summary>
        /// Unlike TerritoryManagementOptions, only three ShowTo values are offered, in the fixed
        /// order Congregation, FieldServiceGroup, Publisher. Any other member of the enum stays out
        /// of this list even if the enum grows.
        /// </summary>
        public List<KeyValuePair<Enums.TerritoryNWPAppShowToOptions, string>> TerritoryDefaultShowToOptions
        {
            get
            {
                return new Enums.TerritoryNWPAppShowToOptions[]
                {
                    Enums.TerritoryNWPAppShowToOptions.Congregation,
                    Enums.TerritoryNWPAppShowToOptions.FieldServiceGroup,
                    Enums.TerritoryNWPAppShowToOptions.Publisher
                }.Select(x => new KeyValuePair<Enums.TerritoryNWPAppShowToOptions, string>(x, UiLabelResolver.GetTerritoryShowToLabel(this, x))).ToList();
            }
        }
        /// <summary>
        /// Five address kinds. TerritoryAddressTypesWithAll repeats them in the same order after a
        /// leading All, so each index here is one less than the matching index there; for example,
        /// House is 0 here and 1 there.
        /// </summary>
        public List<string> TerritoryAddressTypes
        {
            get
            {
                return new List<string>() { House, Apartment, Business, Other, Street };
            }
        }
        /// <summary>
        /// Meant for filters: All comes first, then the same five types as TerritoryAddressTypes,
        /// so both lists need the same edit when a type is added.
        /// </summary>
        public List<string> TerritoryAddressTypesWithAll
        {
            get
            {
                return new List<string>() { All, House, Apartment, Business, Other, Street };
            }
        }
        /// <summary>
        /// Map providers, each with a numeric ID. The IDs do not follow list order: GoogleHybrid
        /// sits at position 4 with ID 7, and Bing sits at position 6 with ID 4. A selection must
        /// therefore be stored and matched by ID rather than by index.
        /// </summary>
        public List<IdNameItem> MapOverlaysProgram
        {
            get
            {
                return new List<IdNameItem>() { 
                                                    new IdNameItem { ID = 0, Name = "CloudMadeStandard" }, 
                                                    new IdNameItem { ID = 1, Name = "CloudMadeTouristGoogle" }, 
                                                    new IdNameItem { ID = 2, Name = "OpenStreetMap" }, 
                                                    new IdNameItem { ID = 3, Name = "Google" }, 
                                                    new IdNameItem { ID = 7, Name = "GoogleHybrid" }, 
                                                    new IdNameItem { ID = 6, Name = "GoogleTransit" }, 
                                                    new IdNameItem { ID = 4, Name = "Bing" }, 
                                                    new IdNameItem { ID = 5, Name = "BingHybrid" } 
                                                    };
            }
        }
        /// <summary>
        /// A shorter provider list held as plain name strings with no IDs, so a choice from it is
        /// known only by its text or position.
        /// </summary>
        public List<string> MapOverlaysApp
        {
            get
            {
                return new List<string>() { "Google", "MapBox", "Bing"};
            }
        }
        /// <summary>
        /// Unlike most lists here, the provider names are string literals rather than ProgramUI
        /// members, so they read the same whatever the other labels hold.
        /// </summary>
        public List<string> GeocodingProviders
        {
            get
            {
                return new List<string>() { "Bing", "Nominatim", "Google" };
            }
        }
        /// <summary>
        /// None comes last here, at index 4. In TerritoryNotHomeTimeFormats it also comes last, at
        /// index 3.
        /// </summary>
        public List<string> TerritoryNotHomeDateFormats
        {
            get
            {
                return new List<string> { DayShort, Day, DateShort, Date, None };
            }
        }
        public List<string> TerritoryNotHomeTimeFormats
        {
            get
            {
                return new List<string> { AM + PM, Hour, Time, None };
            }
        }
        /// <summary>
        /// Three request scopes, from the whole congregation down to a single personal territory.
        /// </summary>
        public List<string> TerritoryRequestTypes
        {
            get
            {
                return new List<string> { Congregation, FieldServiceGroup, PersonalTerritory };
            }
        }

        /// <summary>
        /// Two address layouts, shown as bracketed upper-case placeholders. With Number "Number"
        /// and Street "Street" they read "[NUMBER STREET]" and "[STREET NUMBER]". ToUpper here
        /// follows the current culture.
        /// </summary>
        public List<string> AddressDisplayFormats
        {
            get
            {
                List<string> list = new List<string>();

                list.Add("[" + Number.ToUpper() + " " + Street.ToUpper() + "]");
                list.Add("[" + Street.ToUpper() + " " + Number.ToUpper() + "]");

                return list;
            }
        }

        /// <summary>
        /// Five apartment layouts built from the same placeholders plus Apartment and Separator,
        /// each upper-cased and wrapped in brackets. The first reads apartment, separator, number,
        /// street. Positions 0 to 4 pick the layout, so reordering changes what a stored index
        /// means.
        /// </summary>
        public List<string> ApartmentDisplayFormats
        {
            get
            {
                List<string> list = new List<string>();

                list.Add("[" + Apartment.ToUpper() + " " + Separator.ToUpper() + " " + Number.ToUpper() + " " + Street.ToUpper() + "]");
                list.Add("[" + Number.ToUpper() + " " + Street.ToUpper() + " " + Separator.ToUpper() + " " + Apartment.ToUpper() + "]");
                list.Add("[" + Street.ToUpper() + " " + Apartment.ToUpper() + " " + Separator.ToUpper() + " " + Number.ToUpper() + "]");
                list.Add("[" + Street.ToUpper() + " " + Number.ToUpper() + " " + Separator.ToUpper() + " " + Apartment.ToUpper() + "]");
                list.Add("[" + Apartment.ToUpper() + " " + Separator.ToUpper() + " " + Street.ToUpper() + " " + Number.ToUpper() + "]");

                return list;
            }
        }
        
        /// <summary>
        /// Master-map paper sizes as fixed literal names, not ProgramUI strings: ISO A2 to A6
        /// followed by Executive, Legal, Letter and Tabloid.
        /// </summary>
        public List<string> TerritoryMasterMapPaperSizes
        {
            get
            {
                return new List<string> { "A2", "A3", "A4", "A5", "A6", "Executive", "Legal", "Letter", "Tabloid" };
            }
        }
        public List<string> PaperOrientations
        {
            get
            {
                return new List<string> { Portrait, Landscape };
            }
        }
        /// <summary>
        /// Each quality label has a literal size hint appended: " (1MB)" after StandardQuality and
        /// " (4MB)" after HighQuality.
        /// </summary>
        public List<string> TerritoryMasterMapQualityTypes
        {
            get
            {
                return new List<string> { StandardQuality + " (1MB)", HighQuality + " (4MB)" };
            }
        }
        /// <summary>
        /// Four statistics shown as graphs, starting with meeting attendance and then counts of
        /// publishers and pioneers.
        /// </summary>
        public List<string> GraphCategories
        {
            get
            {
                return new List<string> { MeetingAttendance, Publishers, AuxiliaryPioneers, RegularPioneers };
            }
        }
        /// <summary>
        /// Ten report groups. Congregation is at index 0 and CircuitOverseer is last, at index 9.
        /// </summary>
        public List<string> ReportCategories
        {
            get
            {
                return new List<string> { Congregation, Secretary, Persons, LifeAndMinistryMeeting, PublicTalks, FieldService, Duties, Territory, Maintenance, CircuitOverseer };
            }
        }
        /// <summary>
        /// Seven name layouts. The entries at positions 2 and 3 both put LastName before FirstName:
        /// one joins them with a literal space and the other with SPACECHAR, so they stay separate
        /// choices. The last two start from DisplayName.
        /// </summary>
        public List<string> NameFormats
        {
            get
            {
                List<string> list = new List<string>();

                list.Add(FirstName + " " + LastName);
                list.Add(FirstName + " " + MiddleName + " " + LastName);
                list.Add(LastName + " " + FirstName);
                list.Add(LastName + SPACECHAR + FirstName);
                list.Add(LastName + SPACECHAR + FirstName + " " + MiddleName);
                list.Add(DisplayName);
                list.Add(DisplayName + " (" + LastName + SPACECHAR + FirstName);

                return list;
            }
        }
        /// <summary>
        /// Sort keys for person lists, in the order first name, last name, display name.
        /// </summary>
        public List<string> OrderByList
        {
            get
            {
                return new List<string> { FirstName, LastName, DisplayName };
            }
        }
        /// <summary>
        /// Slip choices, running from student-only through combined and non-student to AllSlips at
        /// index 4.
        /// </summary>
        public List<string> SlipOptions
        {
            get
            {
                return new List<string> { StudentSlips, AssistantSlips, StudentAndAssistantSlips, NonStudentSlips, AllSlips };
            }
        }
        /// <summary>
        /// The formats the report exporters write, in the order of ExportFormat (Word, PDF), which
        /// the chosen index names.
        /// </summary>
        public List<string> ReportFileFormats
        {
            get
            {
                return new List<string> { Document, PDF };
            }
        }
        /// <summary>
        /// Select sits at index 0, ahead of the two real senders, Congregation and
        /// TerritoryServant.
        /// </summary>
        public List<string> EmailSendFromOptions
        {
            get
            {
                return new List<string> { Select, Congregation, TerritoryServant };
            }
        }
        /// <summary>
        /// Twenty-three recipient filters for bulk e-mail. They run from Everyone through
        /// assignment and duty groups, talk roles, report and app connection states, and end with
        /// Elders, CircuitOverseer and OtherGroupCaptains.
        /// </summary>
        public List<string> EmailSpecialFilterTypes
        {
            get
            {
                return new List<string>
                {
                    Everyone,
                    EveryoneInReport,
                    EveryoneWithCLMAssignmentsAll,
                    EveryoneWithCLMAssignmentsSchool,
                    EveryoneWithCLMAssignmentsNonSchool,
                    EveryoneWithWeekendAssignments,
                    EveryoneWithFieldServiceAssignments,
                    EveryoneWithDuties,
                    EveryoneWithAnyAssignmentsDuties,
                    EveryoneWithTerritoriesOverdue,
                    PublicSpeaker,
                    PublicSpeakerCOBE,
                    PublicTalkCoordinator,
                    AllPublicTalkCoordinators,
                    PublicTalkCoordinatorsInReport,
                    FieldServiceReportNotReceived,
                    SharedPersonsNotConnected,
                    AllAppPersons,
                    NWPAppPersonsNotConnected,
                    NWPAppPersonsWithOldVersion,
                    Elders,
                    CircuitOverseer,
                    OtherGroupCaptains
                };
            }
        }
        /// <summary>
        /// Thirty-five placeholder tags for e-mail text, each written as "&lt;Person.Member&gt;".
        /// They are literal strings, not ProgramUI members, so the token text stays fixed whatever
        /// the other labels say.
        /// </summary>
        public List<string> EmailTagsList
        {
            get
            {
                return new List<string> {
                "<Person.DisplayName>",
                "<Person.FirstName>",
                "<Person.MiddleName>",
                "<Person.LastName>",
                "<Person.CongregationName>",
                "<Person.DatesAwayCondensed>",
                "<Person.Email>",
                "<Person.EmailFooter>",
                "<Person.EmailHeader>",
                "<Person.AssignmentsMidweekSchedule>",
                "<Person.AssignmentsWeekendSchedule>",
                "<Person.AssignmentsCLM>",
                "<Person.PartMaterialsCLM>",
                "<Person.Duties>",
                "<Person.DutiesAssignmentsCondensed>",
                "<Person.FieldServiceSchedule>",
                "<Person.FieldServiceScheduleDates>",
                "<Person.FieldServiceScheduleDayTime>",
                "<Person.PrintAddressServerURL>",
                "<Person.TerritoryMasterMapServerURL>",
                "<Person.DigitalTerritoryMapsServerURL>",
                "<Person.TerritoriesAssigned>",
                "<Person.TerritoriesAssignedAll>",
                "<Person.TerritoriesCompleted>",
                "<Person.TerritoriesCompletedAll>",
                "<Person.ConclusionTalkCondensed>",
                "<Person.DiscussionTalkCondensed>",
                "<Person.OpeningRemarksCondensed>",
                "<Person.TalkCondensed>",
                "<Person.TalkConclusion>",
                "<Person.TalkNumber>",
                "<Person.TalkNumberAndTheme>",
                "<Person.TalkSource>",
                "<Person.TalkSourceAndTheme>",
                "<Person.TalkTheme>" };
            }
        }
        /// <summary>
        /// Eight template groups, with Other last so the named categories come first.
        /// </summary>
        public List<string> EmailTemplateCategories
        {
            get
            {
                return new List<string> { Schedule, AssignmentsAndDuties, LifeAndMinistryMeeting, PublicTalks, FieldServiceReports, Territory, Persons, Other };
            }
        }
        /// <summary>
        /// Five regions, in the order North America, South America, Europe, Asia Pacific, Africa.
        /// </summary>
        public List<string> AppRegions
        {
            get
            {
                return new List<string> { NorthAmerica, SouthAmerica, Europe, AsiaPacific, Africa };
            }
        }
        /// <summary>
        /// Data kinds that can be sent, with All first. Four entries join a schedule label, a
        /// space, Assignments or Duties, and a literal "/". Congregation joined with Duties by
        /// SPACECHAR is a separate entry from Duties alone.
        /// </summary>
        public List<string> AppDataToSendTypes
        {
            get
            {
                return new List<string> { 
                    All,
                    Congregation,
                    InformationBoard,
                    CongregationEvents,
                    Persons,
                    PersonAuthentication,
                    Publishers,
                    CLMAssignments,
                    Assignments,
                    LifeAndMinistryMeetingSchedule + " " + Assignments + "/",
                    LifeAndMinistryMeetingSchedule + " " + Duties + "/",
                    WeekendMeetingSchedule + " " + Assignments + "/",
                    WeekendMeetingSchedule + " " + Duties + "/",
                    FieldServiceSchedule,
                    PublicWitnessingSchedule,
                    PublicWitnessingReservation,
                    Duties,
                    Congregation + SPACECHAR + Duties,
                    Territories,
                    TerritoryAddresses
                };
            }
        }
        /// <summary>
        /// Data kinds that can be received. The first five are built by joining two labels with
        /// SPACECHAR, such as Midweek, SPACECHAR, MeetingAttendance; the remaining eight are single
        /// labels.
        /// </summary>
        public List<string> AppDataToReceiveTypes
        {
            get
            {
                return new List<string>() {
                Midweek + SPACECHAR + MeetingAttendance,
                Weekend + SPACECHAR + MeetingAttendance,
                Completed + SPACECHAR + Territory,
                NewText + SPACECHAR + Address,
                Address + SPACECHAR + Notes,
                PublisherReport,
                PersonInformation,
                EmergencyContacts,
                AwayPeriods,
                TerritoryRequest,
                LiteratureRequest,
                HospitalityRequest,
                PublicWitnessingReservations
                };
            }
        }
        /// <summary>
        /// A separate list of exchanged data kinds. It uses single labels such as
        /// MidweekMeetingAttendance and NewAddress where AppDataToReceiveTypes builds joined ones,
        /// and its order differs, so the same index does not select the same kind in both lists.
        /// </summary>
        public List<string> NWPAppInterchangeDataTypes
        {
            get
            {
                return new List<string>() {
                PublisherReports,
                PersonInformation,
                EmergencyContacts,
                AwayPeriods,
                LiteratureRequests,
                HospitalityRequest,
                TerritoryRequest,
                MidweekMeetingAttendance,
                WeekendMeetingAttendance,
                PublicWitnessingReservation,
                TerritoryAssignment,
                Notes,
                TerritoryAddress,
                NewAddress
                };
            }
        }
        /// <summary>
        /// Ten data groups. The first joins Congregation and Settings with SPACECHAR; the rest are
        /// single labels.
        /// </summary>
        public List<string> AppDataTypeGroups
        {
            get
            {
                return new List<string> { Congregation + SPACECHAR + Settings, InformationBoard, CongregationEvents, Groups, Persons, MidweekMeeting, WeekendMeeting, FieldService, Duties, Territories };
            }
        }
        /// <summary>
        /// Person filters, running from approved, through connection, version and delegation
        /// states, to not approved.
        /// </summary>
        public List<string> AppPersonsFilter
        {
            get
            {
                return new List<string> { ApprovedAppPersons, NotConnected, OldAppVersion, Delegated, NotApprovedAppPersons };
            }
        }
        /// <summary>
        /// Device filters: All, then old app version, then old device.
        /// </summary>
        public List<string> AppDevicesFilter
        {
            get
            {
                return new List<string> { All, OldAppVersion, OldDevice };
            }
        }
        /// <summary>
        /// Three visibility levels, from None through the field service group to all persons.
        /// </summary>
        public List<string> ShowPublisherInformationList
        {
            get
            {
                return new List<string> { None, FieldServiceGroup, AllPersons };
            }
        }
        /// <summary>
        /// Three log categories: Sent, Received, Imported.
        /// </summary>
        public List<string> AppLogCategories
        {
            get
            {
                return new List<string> { Sent, Received, Imported };
            }
        }
        /// <summary>
        /// Role choices with a blank string at index 0, so every real role sits one position later.
        /// The coordinator appears by its abbreviation, and the generic Elder and
        /// MinisterialServant entries come last.
        /// </summary>
        public List<string> RolesList
        {
            get
            {
                return new List<string> { 
                string.Empty,
                CoordinatorOfBodyOfEldersAbbreviation,
                Secretary,
                ServiceOverseer,
                LifeAndMinistryMeetingOverseer,
                PublicTalkCoordinator,
                GroupOverseer,
                AttendantsServant,
                TerritoryServant,
                LiteratureServant,
                KingdomHallServant,
                AudioVideoSupportCoordinator,                    
                Elder,
                MinisterialServant
                };
            }
        }
        /// <summary>
        /// Reminder scopes: all parts, then school parts, then non-school parts.
        /// </summary>
        public List<string> QuickStepCLMReminderTypes
        {
            get
            {
                return new List<string> { All, SchoolParts, NonSchoolParts };
            }
        }
        /// <summary>
        /// Three e-mail kinds; QuickStepPublicTalkEmailReminderConfirmation below is this list
        /// without Invitation.
        /// </summary>
        public List<string> QuickStepPublicTalkEmailReminderConfirmationInvitation
        {
            get
            {
                return new List<string> { Reminder, Confirmation, Invitation };
            }
        }
        /// <summary>
        /// Reminder and Confirmation keep indices 0 and 1 here, as in the three-choice list above.
        /// </summary>
        public List<string> QuickStepPublicTalkEmailReminderConfirmation
        {
            get
            {
                return new List<string> { Reminder, Confirmation };
            }
        }
        /// <summary>
        /// Twenty-nine currency labels, returned as the ProgramUI members named after each
        /// currency. After the first five, the entries run alphabetically by currency name.
        /// </summary>
        public List<string> CurrencyList
        {
            get
            {
                return new List<string>() { 
                    CADCanadianDollar, //CAD Canadian Dollar
                    EUREuro, //EUR Euro
                    GBPGreatBritainPound, //GBP Great Britain Pound
                    BRLBrazilianReal, //BRL Brazilian Real
                    NZDNewZealandDollar, //NZD New Zealand Dollar
                    ARSArgentinePeso, //ARS Argentine Peso
                    BBDBajanDollar, //BBD Bajan Dollar
                    CLPChileanPeso, //CLP Chilean Peso
                    COPColombianPeso, //COP Colombian Peso
                    CRCCostaRicanColon, //CRC Costa Rican Colon
                    GTQGuatemalanQuetzal, //GTQ Guatemalan Quetzal
                    GYDGuyaneseDollar, //GYD Guyanese Dollar
                    HKDHongKongDollar, //HKD Hong Kong Dollar
                    INRIndianRupee, //INR Indian Rupee
                    IDRIndonesianRupiah, //IDR Indonesian Rupiah
                    JMDJamaicanDollar, //JMD Jamaican Dollar
                    JPYJapaneseYen, //JPY Japanese Yen
                    MYRMalaysianRinggit, //MYR Malaysian Ringgit
                    MXNMexicanPeso, //MXN Mexican Peso
                    NOKNorwegianKrone, //NOK Norwegian Krone
                    PHPPhilippinePeso, //PHP Philippine Peso
                    QARQatariRiyal, //QAR Qatari Riyal
                    SGDSingaporeDollar, //SGD Singapore Dollar
                    ZARSouthAfricanRand, //ZAR South African Rand
                    CHFSwissFranc, //CHF Swiss Franc
                    TZSTanzanianShilling, //TZS Tanzanian Shilling
                    TTDTrinidadTobagoDollar, //TTD Trinidad Tobago Dollar
                    AEDUnitedArabEmiratesDirham, //AED United Arab Emirates Dirham
                    UYUUruguayanPeso //UYU Uruguayan Peso
                };
            }
        }
        /// <summary>
        /// Three starting views: Me, Schedule, Congregation.
        /// </summary>
        public List<string> InitialViewTypes
        {
            get
            {
                return new List<string> { Me, Schedule, Congregation };
            }
        }
        /// <summary>
        /// Twelve theme names, with ThemeOriginal at index 0.
        /// </summary>
        public List<string> ThemeColors
        {
            get
            {
                return new List<string> { ThemeOriginal, ThemeRoyal, ThemeNature, ThemeMarine, ThemeSteel, ThemeRadiant, ThemeBlue, ThemePurple, ThemeGreen, ThemeTurquoise, ThemeCharcoal, ThemeOrange };
            }
        }
        /// <summary>
        /// Two display orders, each joined with a literal space: last name first, then first name
        /// first.
        /// </summary>
        public List<string> PersonListDisplay
        {
            get
            {
                return new List<string> { LastName + " " + FirstName, FirstName + " " + LastName };
            }
        }
        /// <summary>
        /// Twelve-hour time at index 0 and twenty-four-hour time at index 1.
        /// </summary>
        public List<string> TimeFormats
        {
            get
            {
                return new List<string> { TwelveHourTime, TwentyFourHourTime };
            }
        }
        /// <summary>
        /// The two sizes come from name constants on Models.Person rather than ProgramUI strings,
        /// so a chosen entry's text matches those constants when compared.
        /// </summary>
        public List<string> PaperSizes
        {
            get
            {
                return new List<string> { Models.Person.A4_PaperSizeName, Models.Person.Letter_PaperSizeName};
            }
        }
        /// <summary>
        /// Sixteen help topics. The six schedule sub-topics are Schedule joined by SPACECHAR with a
        /// meeting or activity label, and Other comes last.
        /// </summary>
        public List<string> RequestHelpTypes
        {
            get
            {
                return new List<string> {
                    GettingStarted,
                    InstallOnAppleMac,
                    ImportOrExport,
                    CongregationSharing,
                    PublicSpeakerSharing,
                    NWPublisherApp,
                    Secretary,
                    Schedule + SPACECHAR + LifeAndMinistryMeeting,
                    Schedule + SPACECHAR + PublicTalks,
                    Schedule + SPACECHAR + FieldService,
                    Schedule + SPACECHAR + PublicWitnessing,
                    Schedule + SPACECHAR + DutiesAndCleaning,
                    Schedule + SPACECHAR + Maintenance,
                    Territories,
                    PrintingAndEmailing,
                    Other
                    };
            }
        }
   }
}
