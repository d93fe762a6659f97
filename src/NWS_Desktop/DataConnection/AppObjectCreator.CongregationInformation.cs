/*
 * Turns one NWSDataObject into a compact settings payload for a congregation app, then compresses
 * and encrypts it. A dynamic ExpandoObject collects the values under short keys, grouped by topic:
 * meeting days and times, online meeting details, up to two language groups, attendance, public
 * witnessing, territory and map options, publisher-information visibility, and custom labels. Most
 * values are copied straight from the Congregation, CongregationApp, CongregationTerritory,
 * CongregationSchedule and CongregationLanguage parts of the data object. A few are changed first:
 * days are renumbered, times formatted, levels split into flags, and some options are gated by
 * program status. The object is serialized with the class's shared jsonSettings, and the JSON goes
 * to CompressEncryptAppData with the congregation's own data key.
 */
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Gmail.v1;
using Google.Cloud.Firestore;
using Ionic.Zip;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using System;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Firebase.Storage;
using System.Windows.Annotations;
using System.Net.NetworkInformation;
using Google.Apis.Util;
using WPF.EventCalendar.Models;
using Firebase.Auth;
using Newtonsoft.Json.Converters;
using Spire.Doc.Collections;
using Microsoft.Identity.Client;
using NWS_Desktop.UI_Objects;
using System.Windows.Forms;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        /// <summary>
        /// Returns the string that CompressEncryptAppData produces from the serialized settings,
        /// not the JSON itself. It reads members of seven parts of _nwsDataObject, including
        /// OtherGroupsList and RegistrationProcessor. A null in any of those parts throws
        /// NullReferenceException when its member is read.
        /// </summary>
        public static string CreateCongregationInformationObject(NWSDataObject _nwsDataObject)
        {
            // An ExpandoObject gets a property only when one is assigned, so each skipped
            // assignment leaves that key out of the JSON rather than sending it as null. This
            // affects f2text and the second-group keys.
            dynamic appCongregationObject = new ExpandoObject();

            // ------------- CONGREGATION OPTIONS --------------------------------------
            appCongregationObject.f1 = _nwsDataObject.CongregationApp.AppAllowSubmitReport;
            appCongregationObject.f2 = _nwsDataObject.CongregationApp.AppShowAllowDataProcessingMessage;
            // f2text is assigned only when the message is shown. When
            // AppShowAllowDataProcessingMessage is false, the key is absent from the payload
            // entirely.
            if (_nwsDataObject.CongregationApp.AppShowAllowDataProcessingMessage)
            {
                appCongregationObject.f2text = _nwsDataObject.CongregationApp.AppAllowDataProcessingMessage;
            }

            // DayOfWeek numbers Sunday as 0 and Saturday as 6, so Sunday is remapped to 7 to give
            // a Monday-first 1 to 7 range. For example, Wednesday stays 3 and Sunday becomes 7.
            // The same rule applies to this year's and next year's midweek and weekend days.
            appCongregationObject.mMDTY = _nwsDataObject.Congregation.MidweekMeetingDay == DayOfWeek.Sunday ? 7 : (int)_nwsDataObject.Congregation.MidweekMeetingDay;
            appCongregationObject.mMDNY = _nwsDataObject.Congregation.MidweekMeetingDayNextYear == DayOfWeek.Sunday ? 7 : (int)_nwsDataObject.Congregation.MidweekMeetingDayNextYear;
            appCongregationObject.wMDTY = _nwsDataObject.Congregation.WeekendMeetingDay == DayOfWeek.Sunday ? 7 : (int)_nwsDataObject.Congregation.WeekendMeetingDay;
            appCongregationObject.wMDNY = _nwsDataObject.Congregation.WeekendMeetingDayNextYear == DayOfWeek.Sunday ? 7 : (int)_nwsDataObject.Congregation.WeekendMeetingDayNextYear;

            // The quoted colons are literal, so the invariant culture's time separator is never
            // used, and HH gives a 24-hour clock. A 7:30 PM meeting becomes "19:30:00". The other
            // three times and the language-group times use the same format, so they match.
            appCongregationObject.mMTTY = _nwsDataObject.Congregation.MidweekMeetingTime.ToString("HH':'mm':'ss", CultureInfo.InvariantCulture);
            appCongregationObject.mMTNY = _nwsDataObject.Congregation.MidweekMeetingTimeNextYear.ToString("HH':'mm':'ss", CultureInfo.InvariantCulture);
            appCongregationObject.wMTTY = _nwsDataObject.Congregation.WeekendMeetingTime.ToString("HH':'mm':'ss", CultureInfo.InvariantCulture);
            appCongregationObject.wMTNY = _nwsDataObject.Congregation.WeekendMeetingTimeNextYear.ToString("HH':'mm':'ss", CultureInfo.InvariantCulture);

            // These online meeting values are copied unchanged. Only the link goes through
            // HelperMethods.CreateLink, and the language-group links below go through the same
            // helper.
            appCongregationObject.oMS = _nwsDataObject.Congregation.OnlineMeetingsSoftware;
            appCongregationObject.oMCID = _nwsDataObject.Congregation.OnlineMeetingID;
            appCongregationObject.oMCP = _nwsDataObject.Congregation.OnlineMeetingPassword;
            appCongregationObject.oMCN = _nwsDataObject.Congregation.DialInNumber;
            appCongregationObject.oMCL = HelperMethods.CreateLink(_nwsDataObject.Congregation.OnlineMeetingLink);

            // The flag is true only on the first pass, so the first matching group fills the lG1
            // keys and the second fills the lG2 keys. The filter keeps language groups that hold
            // at least one meeting, in list order, and Take(2) drops every later match. With no
            // match, no group keys exist; with one match, only the lG1 keys exist.
            var i = true;
            foreach (var otherGroup in _nwsDataObject.OtherGroupsList.Where(x => x.IsLanguageGroup && (x.HasMidweekMeeting || x.HasWeekendMeeting)).Take(2))
            {
                if (i)
                {
                    i = false;

                    // ID is sent as its string form, while the other values keep their own types.
                    appCongregationObject.lG1ID = otherGroup.ID.ToString();
                    appCongregationObject.lG1N = otherGroup.Name;
                    appCongregationObject.lG1MM = otherGroup.HasMidweekMeeting;
                    appCongregationObject.lG1WM = otherGroup.HasWeekendMeeting;
                    // A day value of 0 is sent as 7, matching the Sunday rule used for the
                    // congregation above, and any other value passes through unchanged. Groups
                    // send only this year's day and time; they have no next-year fields.
                    appCongregationObject.mMDTYLG1 = otherGroup.MidweekMeetingDay == 0 ? 7 : otherGroup.MidweekMeetingDay;
                    appCongregationObject.wMDTYLG1 = otherGroup.WeekendMeetingDay == 0 ? 7 : otherGroup.WeekendMeetingDay;
                    appCongregationObject.mMTTYLG1 = otherGroup.MidweekMeetingTime.ToString("HH':'mm':'ss", CultureInfo.InvariantCulture);
                    appCongregationObject.wMTTYLG1 = otherGroup.WeekendMeetingTime.ToString("HH':'mm':'ss", CultureInfo.InvariantCulture);
                    appCongregationObject.oMLG1ID = otherGroup.OnlineMeetingID;
                    appCongregationObject.oMLG1P = otherGroup.OnlineMeetingPassword;
                    appCongregationObject.oMLG1N = otherGroup.DialInNumber;
                    appCongregationObject.oMLG1L = HelperMethods.CreateLink(otherGroup.OnlineMeetingLink);
                }
                else
                {
                    // These keys mirror the lG1 block with a 2 suffix and are assigned only when a
                    // second matching group exists.
                    appCongregationObject.lG2ID = otherGroup.ID.ToString();
                    appCongregationObject.lG2N = otherGroup.Name;
                    appCongregationObject.lG2MM = otherGroup.HasMidweekMeeting;
                    appCongregationObject.lG2WM = otherGroup.HasWeekendMeeting;
                    appCongregationObject.mMDTYLG2 = otherGroup.MidweekMeetingDay == 0 ? 7 : otherGroup.MidweekMeetingDay;
                    appCongregationObject.wMDTYLG2 = otherGroup.WeekendMeetingDay == 0 ? 7 : otherGroup.WeekendMeetingDay;
                    appCongregationObject.mMTTYLG2 = otherGroup.MidweekMeetingTime.ToString("HH':'mm':'ss", CultureInfo.InvariantCulture);
                    appCongregationObject.wMTTYLG2 = otherGroup.WeekendMeetingTime.ToString("HH':'mm':'ss", CultureInfo.InvariantCulture);
                    appCongregationObject.oMLG2ID = otherGroup.OnlineMeetingID;
                    appCongregationObject.oMLG2P = otherGroup.OnlineMeetingPassword;
                    appCongregationObject.oMLG2N = otherGroup.DialInNumber;
                    appCongregationObject.oMLG2L = HelperMethods.CreateLink(otherGroup.OnlineMeetingLink);
                }
            }

            appCongregationObject.f23 = _nwsDataObject.CongregationApp.AppAllowSubmitMeetingAttendance;
            appCongregationObject.f24 = _nwsDataObject.CongregationApp.AppAllowSubmitMeetingAttendanceAppointedBrothers;
            appCongregationObject.f25 = _nwsDataObject.CongregationApp.AppAllowSubmitMeetingAttendanceDuty;
            // The stored index is shifted up by one, so an index of 0 is sent as 1.
            appCongregationObject.f26 = _nwsDataObject.CongregationApp.AppAllowSubmitMeetingAttendanceDutyIndex + 1;
            appCongregationObject.mAO = _nwsDataObject.Congregation.ShowMeetingAttendanceOnline;
            appCongregationObject.mAC = _nwsDataObject.Congregation.ShowMeetingAttendanceCustom;
            appCongregationObject.mACN = _nwsDataObject.Congregation.MeetingAttendanceCustomName;

            // ------------- PUBLIC WITNESSING OPTIONS --------------------------------------
            appCongregationObject.f9 = _nwsDataObject.CongregationApp.AppShowCLMTimingOnSchedule;
            // These public-witnessing and schedule toggles are copied unchanged.
            appCongregationObject.f13 = _nwsDataObject.CongregationApp.AppAllowHospitalityRequests;
            appCongregationObject.f3 = _nwsDataObject.CongregationApp.AppShowFieldServiceSchedule;
            appCongregationObject.f11 = _nwsDataObject.CongregationApp.AppShowPublicWitnessing;
            appCongregationObject.f12 = _nwsDataObject.CongregationApp.AppAllowReservations;

            // ------------- TERRITORIY ASSIGNMENT OPTIONS --------------------------------------
            appCongregationObject.f8 = _nwsDataObject.CongregationApp.AppShowTerritories;
            // Territory request and address-editing permissions come from CongregationTerritory,
            // not CongregationApp.
            appCongregationObject.f22 = _nwsDataObject.CongregationTerritory.AppAllowTerritoryRequests;
            appCongregationObject.f47 = _nwsDataObject.CongregationTerritory.AppAllowSubmitNewAddresses;
            appCongregationObject.f48 = _nwsDataObject.CongregationTerritory.AppAllowEditAddressNotes;

            // Self-assign and working-notes settings carry their stored values only under
            // FreeTrial or CongregationGold status. Under any other status they are forced to 0
            // and false, whatever is saved. Both keys are present in every case.
            if (_nwsDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.FreeTrial || _nwsDataObject.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.CongregationGold)
            {
                appCongregationObject.tASA = _nwsDataObject.CongregationTerritory.AllowSelfAssignTerritoriesOption;
                appCongregationObject.tSWN = _nwsDataObject.CongregationTerritory.ShowTerritoryWorkingNotes;
            }
            else
            {
                appCongregationObject.tASA = 0;
                appCongregationObject.tSWN = false;
            }
            // The remaining territory options are sent whatever the program status.
            appCongregationObject.tASC = _nwsDataObject.CongregationTerritory.AllowSelfCompleteTerritories;
            appCongregationObject.tNBC = _nwsDataObject.CongregationTerritory.AppNavigateByCoordinates;
            appCongregationObject.tMO = _nwsDataObject.CongregationTerritory.AppTerritoryMapOverlayID;
            appCongregationObject.tOM = _nwsDataObject.CongregationTerritory.TerritoriesOverduePeriod;

            // When address languages are not shown, cL and tLangs are both sent as empty strings.
            if (_nwsDataObject.CongregationTerritory.ShowAddressLanguageNWPublisher)
            {
                // The language code "E" selects EnglishName; any other code uses Name.
                appCongregationObject.cL = _nwsDataObject.CongregationLanguage.Code == "E" ? _nwsDataObject.CongregationLanguage.EnglishName : _nwsDataObject.CongregationLanguage.Name;
                // Each language becomes an anonymous object with only ID and Name, so the key
                // holds an array of those objects. In the else branch it holds a string instead,
                // so readers of tLangs meet two JSON types.
                appCongregationObject.tLangs = _nwsDataObject.CongregationTerritory.LanguagesList
                    .Select(x => new { x.ID, x.Name })
                    .ToList();
            }
            else
            {
                appCongregationObject.cL = "";
                appCongregationObject.tLangs = "";
            }

            // Each per-mode setting is sent as four keys. The suffixes IP, P, LW and B come from
            // the InPerson, Phone, LetterWriting and Business properties. The blocks that follow
            // use the same four suffixes.
            appCongregationObject.tLIP = _nwsDataObject.CongregationTerritory.ShowAddressLanguageNWPublisherInPerson;
            appCongregationObject.tLP = _nwsDataObject.CongregationTerritory.ShowAddressLanguageNWPublisherPhone;
            appCongregationObject.tLLW = _nwsDataObject.CongregationTerritory.ShowAddressLanguageNWPublisherLetterWriting;
            appCongregationObject.tLB = _nwsDataObject.CongregationTerritory.ShowAddressLanguageNWPublisherBusiness;

            // Visibility of the at-home, not-home and do-not-call map buttons, set separately for
            // each of the four modes.
            appCongregationObject.tAHIP = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapAtHomeButtonInPerson;
            appCongregationObject.tAHP = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapAtHomeButtonPhone;
            appCongregationObject.tAHLW = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapAtHomeButtonLetterWriting;
            appCongregationObject.tAHB = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapAtHomeButtonBusiness;

            appCongregationObject.tNHIP = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapNotHomeButtonInPerson;
            appCongregationObject.tNHP = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapNotHomeButtonPhone;
            appCongregationObject.tNHLW = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapNotHomeButtonLetterWriting;
            appCongregationObject.tNHB = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapNotHomeButtonBusiness;

            appCongregationObject.tDNCIP = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonInPerson;
            appCongregationObject.tDNCP = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonPhone;
            appCongregationObject.tDNCLW = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonLetterWriting;
            appCongregationObject.tDNCB = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonBusiness;

            // The three custom buttons use the same four-mode pattern, with their numbers kept in
            // the key names.
            appCongregationObject.tC1IP = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom1ButtonInPerson;
            appCongregationObject.tC1P = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom1ButtonPhone;
            appCongregationObject.tC1LW = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom1ButtonLetterWriting;
            appCongregationObject.tC1B = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom1ButtonBusiness;

            appCongregationObject.tC2IP = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom2ButtonInPerson;
            appCongregationObject.tC2P = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom2ButtonPhone;
            appCongregationObject.tC2LW = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom2ButtonLetterWriting;
            appCongregationObject.tC2B = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom2ButtonBusiness;

            appCongregationObject.tC3IP = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom3ButtonInPerson;
            appCongregationObject.tC3P = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom3ButtonPhone;
            appCongregationObject.tC3LW = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom3ButtonLetterWriting;
            appCongregationObject.tC3B = _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom3ButtonBusiness;

            // Text and color for each custom button are sent even when no mode shows that button.
            appCongregationObject.tC1T = _nwsDataObject.CongregationTerritory.AppTerritoryMapCustom1ButtonText;
            appCongregationObject.tC1C = _nwsDataObject.CongregationTerritory.AppTerritoryMapCustom1ButtonColor;

            appCongregationObject.tC2T = _nwsDataObject.CongregationTerritory.AppTerritoryMapCustom2ButtonText;
            appCongregationObject.tC2C = _nwsDataObject.CongregationTerritory.AppTerritoryMapCustom2ButtonColor;

            appCongregationObject.tC3T = _nwsDataObject.CongregationTerritory.AppTerritoryMapCustom3ButtonText;
            appCongregationObject.tC3C = _nwsDataObject.CongregationTerritory.AppTerritoryMapCustom3ButtonColor;

            // Whether the suburb and postal code appear in addresses, set for each mode.
            appCongregationObject.tASuIP = _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowSuburbInPerson;
            appCongregationObject.tASuP = _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowSuburbPhone;
            appCongregationObject.tASuLW = _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowSuburbLetterWriting;
            appCongregationObject.tASuB = _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowSuburbBusiness;

            appCongregationObject.tAPoIP = _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowPostalCodeInPerson;
            appCongregationObject.tAPoP = _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowPostalCodePhone;
            appCongregationObject.tAPoLW = _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowPostalCodeLetterWriting;
            appCongregationObject.tAPoB = _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowPostalCodeBusiness;

            // Address and apartment display formats and the separator are copied unchanged.
            appCongregationObject.tAdD = _nwsDataObject.CongregationTerritory.AddressDisplayFormat;
            appCongregationObject.tApD = _nwsDataObject.CongregationTerritory.ApartmentDisplayFormat;
            appCongregationObject.tAS = _nwsDataObject.CongregationTerritory.ApartmentSeparator;

            // The not-at-home attempt count and its date and time formats are copied as stored.
            appCongregationObject.t7 = _nwsDataObject.CongregationTerritory.TerritoriesNotAtHomeAttempts;
            appCongregationObject.t8 = _nwsDataObject.CongregationTerritory.TerritoriesNotHomeDateFormat;
            appCongregationObject.t9 = _nwsDataObject.CongregationTerritory.TerritoriesNotHomeTimeFormat;

            // ------------- REPORT OPTIONS --------------------------------------
            appCongregationObject.f30 = _nwsDataObject.CongregationApp.AppShowPublisherInformation;
            // Each publisher-information setting is a numeric level that becomes two booleans: one
            // true for level 2, the other true for level 1. For example, EldersContactInformation
            // set to 2 gives f31 true and f35 false, and set to 1 gives f31 false and f35 true.
            // Any other value, such as 0, makes both false. The away-periods setting is copied
            // without comparison.
            appCongregationObject.f31 = _nwsDataObject.CongregationApp.AppShowPublisherInformationEldersContactInformation == 2;
            appCongregationObject.f53 = _nwsDataObject.CongregationApp.AppShowPublisherInformationEldersAwayPeriods;
            appCongregationObject.f49 = _nwsDataObject.CongregationApp.AppShowPublisherInformationEldersSpiritualInformation == 2;
            appCongregationObject.f32 = _nwsDataObject.CongregationApp.AppShowPublisherInformationEldersEmergencyContactInformation == 2;
            appCongregationObject.f33 = _nwsDataObject.CongregationApp.AppShowPublisherInformationEldersSubmitReports == 2;
            appCongregationObject.f34 = _nwsDataObject.CongregationApp.AppShowPublisherInformationEldersViewReports == 2;
            appCongregationObject.f35 = _nwsDataObject.CongregationApp.AppShowPublisherInformationEldersContactInformation == 1;

            // These are the level-1 halves for elders. f50, f36, f37 and f38 pair with f49, f32,
            // f33 and f34 above.
            appCongregationObject.f50 = _nwsDataObject.CongregationApp.AppShowPublisherInformationEldersSpiritualInformation == 1;
            appCongregationObject.f36 = _nwsDataObject.CongregationApp.AppShowPublisherInformationEldersEmergencyContactInformation == 1;
            appCongregationObject.f37 = _nwsDataObject.CongregationApp.AppShowPublisherInformationEldersSubmitReports == 1;
            appCongregationObject.f38 = _nwsDataObject.CongregationApp.AppShowPublisherInformationEldersViewReports == 1;

            // Ministerial servants follow the same two-level split. f39, f51, f40, f41 and f42 are
            // true at level 2, and f43, f52, f44, f45 and f46 below are true at level 1.
            appCongregationObject.f39 = _nwsDataObject.CongregationApp.AppShowPublisherInformationMinisterialServantsContactInformation == 2;
            appCongregationObject.f54 = _nwsDataObject.CongregationApp.AppShowPublisherInformationMinisterialServantsAwayPeriods;
            appCongregationObject.f51 = _nwsDataObject.CongregationApp.AppShowPublisherInformationMinisterialServantsSpiritualInformation == 2;
            appCongregationObject.f40 = _nwsDataObject.CongregationApp.AppShowPublisherInformationMinisterialServantsEmergencyContactInformation == 2;
            appCongregationObject.f41 = _nwsDataObject.CongregationApp.AppShowPublisherInformationMinisterialServantsSubmitReports == 2;
            appCongregationObject.f42 = _nwsDataObject.CongregationApp.AppShowPublisherInformationMinisterialServantsViewReports == 2;

            appCongregationObject.f43 = _nwsDataObject.CongregationApp.AppShowPublisherInformationMinisterialServantsContactInformation == 1;
            appCongregationObject.f52 = _nwsDataObject.CongregationApp.AppShowPublisherInformationMinisterialServantsSpiritualInformation == 1;
            appCongregationObject.f44 = _nwsDataObject.CongregationApp.AppShowPublisherInformationMinisterialServantsEmergencyContactInformation == 1;
            appCongregationObject.f45 = _nwsDataObject.CongregationApp.AppShowPublisherInformationMinisterialServantsSubmitReports == 1;
            appCongregationObject.f46 = _nwsDataObject.CongregationApp.AppShowPublisherInformationMinisterialServantsViewReports == 1;
            // Personal feature toggles for history, contact details, emergency contacts, away
            // periods and literature requests are copied unchanged.
            appCongregationObject.f6 = _nwsDataObject.CongregationApp.AppShowMyFieldServiceHistory;
            appCongregationObject.f14 = _nwsDataObject.CongregationApp.AppShowMyContactInformation;
            appCongregationObject.sMEC = _nwsDataObject.CongregationApp.AppShowMyEmergencyContacts;
            appCongregationObject.f7 = _nwsDataObject.CongregationApp.AppAllowAwayPeriods;
            appCongregationObject.f10 = _nwsDataObject.CongregationApp.AppAllowLiteratureRequests;

            // ------------- CONGREGATION SAMPLE/OPTIONS --------------------------------------
            appCongregationObject.isSmpl = _nwsDataObject.Congregation.Sample;

            // ------------- CUSTOM FIELDS --------------------------------------
            appCongregationObject.w1T = _nwsDataObject.CongregationSchedule.CustomWatchtowerReader;
            // Custom labels for weekend and field-service assignments are copied as stored. Duty,
            // cleaning and garden-care names below follow the same rule.
            appCongregationObject.w2T = _nwsDataObject.CongregationSchedule.CustomWeekendAssignment1;
            appCongregationObject.w3T = _nwsDataObject.CongregationSchedule.CustomWeekendAssignment2;
            appCongregationObject.fs1T = _nwsDataObject.CongregationSchedule.CustomFSAssignmentName;

            // Territory note labels and link names come from CongregationTerritory, unlike the
            // schedule labels around them.
            appCongregationObject.t1T = _nwsDataObject.CongregationTerritory.CustomTerritoryNotes1;
            appCongregationObject.t2T = _nwsDataObject.CongregationTerritory.CustomTerritoryNotes2;
            appCongregationObject.tL1T = _nwsDataObject.CongregationTerritory.TerritoryLink1Name;
            appCongregationObject.tL2T = _nwsDataObject.CongregationTerritory.TerritoryLink2Name;

            // All nine duty names are sent, even when some are unused.
            appCongregationObject.d1T = _nwsDataObject.CongregationSchedule.Duty1Name;
            appCongregationObject.d2T = _nwsDataObject.CongregationSchedule.Duty2Name;
            appCongregationObject.d3T = _nwsDataObject.CongregationSchedule.Duty3Name;
            appCongregationObject.d4T = _nwsDataObject.CongregationSchedule.Duty4Name;
            appCongregationObject.d5T = _nwsDataObject.CongregationSchedule.Duty5Name;
            appCongregationObject.d6T = _nwsDataObject.CongregationSchedule.Duty6Name;
            appCongregationObject.d7T = _nwsDataObject.CongregationSchedule.Duty7Name;
            appCongregationObject.d8T = _nwsDataObject.CongregationSchedule.Duty8Name;
            appCongregationObject.d9T = _nwsDataObject.CongregationSchedule.Duty9Name;

            // Four cleaning-type names and two garden-care names complete the custom labels.
            appCongregationObject.c1T = _nwsDataObject.CongregationSchedule.CleaningType1;
            appCongregationObject.c2T = _nwsDataObject.CongregationSchedule.CleaningType2;
            appCongregationObject.c3T = _nwsDataObject.CongregationSchedule.CleaningType3;
            appCongregationObject.c4T = _nwsDataObject.CongregationSchedule.CleaningType4;

            appCongregationObject.g1T = _nwsDataObject.CongregationSchedule.GardenCareType1;
            appCongregationObject.g2T = _nwsDataObject.CongregationSchedule.GardenCareType2;

            // jsonSettings is a field shared across the partial class, so any change to it alters
            // every payload built with it. The ExpandoObject serializes as a JSON object keyed by
            // the assigned property names.
            var jsonData = JsonConvert.SerializeObject(appCongregationObject, jsonSettings);
            // Encryption uses the key stored on this data object, so the result depends on
            // AppCongregationDataKey as well as the settings.
            return CompressEncryptAppData(jsonData, _nwsDataObject.AppCongregationDataKey);
        }
    }
}
