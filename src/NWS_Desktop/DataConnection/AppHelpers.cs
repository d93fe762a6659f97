/*
 * Turns the desktop data model into trimmed JSON-ready shapes and supplies the lookups used when
 * exchanging data with the app server. CreateFilteredJsonObject is the core: it serializes an
 * object with default values omitted, then either strips a few bookkeeping fields or keeps only
 * the properties named in one of the allow-list sets declared here. The list, dynamic-object and
 * dictionary helpers all route through it and differ only in how they wrap or convert its JObject
 * result. GetRefreshAppDataItems picks the collection behind each entry of AppDataTypes. The
 * remaining methods map enum values to wire codes and field names, and patch a territory
 * assignment's visibility lists before it is sent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Holds only static members, so it carries no per-instance state; the sets and settings below
    /// are shared by every caller.
    /// </summary>
    class AppHelpers
    {
		#region Property Lists for App
        /// <summary>
        /// DefaultValueHandling.Ignore omits every property equal to its type default (0, false,
        /// null) during serialization, so such values never reach the filtering below. A filtered
        /// object therefore cannot carry an explicit 0 or false.
        /// </summary>
        private static readonly JsonSerializerSettings _jsonSettings = new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore };

		/// <summary>
		/// Allow-list of congregation properties, matched case-sensitively against public C#
		/// property names through reflection in CreateFilteredJsonObject. A name with no matching
		/// readable property is skipped rather than reported.
		/// </summary>
		public static readonly HashSet<string> CongregationPropertyNames = new HashSet<string>
        {
            "Name",
            "KingdomHallAddress",
            "MidweekMeetingDay",
            "MidweekMeetingDayNextYear",
            "WeekendMeetingDay",
            "WeekendMeetingDayNextYear",
            "MidweekMeetingTime",
            "MidweekMeetingTimeNextYear",
            "WeekendMeetingTime",
            "WeekendMeetingTimeNextYear",
            "OnlineMeetingsSoftware",
            "OnlineMeetingID",
            "OnlineMeetingPassword",
            "DialInNumber",
            "OnlineMeetingLink",
            "ShowMeetingAttendanceOnline",
            "ShowMeetingAttendanceCustom",
            "MeetingAttendanceCustomName",
            "Sample",
            "ServiceOverseerPersonID"
        };

        /// <summary>
        /// Allow-list of the congregation's app settings. Being a HashSet, a name listed twice
        /// would still be emitted at most once.
        /// </summary>
        public static readonly HashSet<string> CongregationAppPropertyNames = new HashSet<string>
        {
            "AppAllowSubmitReport",
            "AppShowAllowDataProcessingMessage",
            "AppAllowDataProcessingMessage",
            "AppAllowSubmitMeetingAttendance",
            "AppAllowSubmitMeetingAttendanceAppointedBrothers",
            "AppAllowSubmitMeetingAttendanceDuty",
            "AppAllowSubmitMeetingAttendanceDutyIndex",
            "AppShowCLMTimingOnSchedule",
            "AppAllowHospitalityRequests",
            "AppHospitalityRequestsNotificationEmails",
            "AppShowFieldServiceSchedule",
            "AppShowPublicWitnessing",
            "AppAllowReservations",
            "AppShowTerritories",
            "AppShowPublisherInformation",
            "AppShowPublisherInformationEldersContactInformation",
            "AppShowPublisherInformationEldersAwayPeriods",
            "AppShowPublisherInformationEldersSpiritualInformation",
            "AppShowPublisherInformationEldersEmergencyContactInformation",
            "AppShowPublisherInformationEldersSubmitReports",
            "AppShowPublisherInformationEldersViewReports",
            "AppShowPublisherInformationMinisterialServantsContactInformation",
            "AppShowPublisherInformationMinisterialServantsAwayPeriods",
            "AppShowPublisherInformationMinisterialServantsSpiritualInformation",
            "AppShowPublisherInformationMinisterialServantsEmergencyContactInformation",
            "AppShowPublisherInformationMinisterialServantsSubmitReports",
            "AppShowPublisherInformationMinisterialServantsViewReports",
            "AppShowMyFieldServiceHistory",
            "AppShowMyContactInformation",
            "AppShowMyEmergencyContacts",
            "AppAllowAwayPeriods",
            "AppAllowLiteratureRequests",
            "AppLiteratureRequestsNotificationEmails",
            "AppRequestsNotificationEmailMessage"
        };

        /// <summary>
        /// Allow-list of schedule-related congregation settings, applied the same way as the sets
        /// above.
        /// </summary>
        public static readonly HashSet<string> CongregationSchedulePropertyNames = new HashSet<string>
        {
            "CustomWatchtowerReader",
            "CustomWeekendAssignment1",
            "CustomWeekendAssignment2",
            "CustomFSAssignmentName",
            "DutiesAssignByPeriod",
            "CleaningAssignByPeriod",
            "GardenCareAssignByPeriod",
            "Duty1Name",
            "Duty2Name",
            "Duty3Name",
            "Duty4Name",
            "Duty5Name",
            "Duty6Name",
            "Duty7Name",
            "Duty8Name",
            "Duty9Name",
            "CleaningType1",
            "CleaningType2",
            "CleaningType3",
            "CleaningType4",
            "GardenCareType1",
            "GardenCareType2"
        };

        /// <summary>
        /// Allow-list of territory settings. The output follows this set's enumeration order, not
        /// the declaration order of the source type's properties.
        /// </summary>
        public static readonly HashSet<string> CongregationTerritoryPropertyNames = new HashSet<string>
        {
            "AppAllowTerritoryRequests",
            "AppAllowSubmitNewAddresses",
            "AppAllowEditAddressNotes",
            "AllowSelfAssignTerritoriesOption",
            "ShowTerritoryWorkingNotes",
            "AllowSelfCompleteTerritories",
            "AppNavigateByCoordinates",
            "AppTerritoryMapOverlayID",
            "TerritoriesOverduePeriod",
            "ShowAddressLanguageNWPublisher",
            "Languages",
            "ShowAddressLanguageNWPublisherInPerson",
            "ShowAddressLanguageNWPublisherPhone",
            "ShowAddressLanguageNWPublisherLetterWriting",
            "ShowAddressLanguageNWPublisherBusiness",
            "AppTerritoryShowMapAtHomeButtonInPerson",
            "AppTerritoryShowMapAtHomeButtonPhone",
            "AppTerritoryShowMapAtHomeButtonLetterWriting",
            "AppTerritoryShowMapAtHomeButtonBusiness",
            "AppTerritoryShowMapNotHomeButtonInPerson",
            "AppTerritoryShowMapNotHomeButtonPhone",
            "AppTerritoryShowMapNotHomeButtonLetterWriting",
            "AppTerritoryShowMapNotHomeButtonBusiness",
            "AppTerritoryShowMapDoNotCallButtonInPerson",
            "AppTerritoryShowMapDoNotCallButtonPhone",
            "AppTerritoryShowMapDoNotCallButtonLetterWriting",
            "AppTerritoryShowMapDoNotCallButtonBusiness",
            "AppTerritoryShowMapCustom1ButtonInPerson",
            "AppTerritoryShowMapCustom1ButtonPhone",
            "AppTerritoryShowMapCustom1ButtonLetterWriting",
            "AppTerritoryShowMapCustom1ButtonBusiness",
            "AppTerritoryShowMapCustom2ButtonInPerson",
            "AppTerritoryShowMapCustom2ButtonPhone",
            "AppTerritoryShowMapCustom2ButtonLetterWriting",
            "AppTerritoryShowMapCustom2ButtonBusiness",
            "AppTerritoryShowMapCustom3ButtonInPerson",
            "AppTerritoryShowMapCustom3ButtonPhone",
            "AppTerritoryShowMapCustom3ButtonLetterWriting",
            "AppTerritoryShowMapCustom3ButtonBusiness",
            "AppTerritoryMapCustom1ButtonText",
            "AppTerritoryMapCustom1ButtonColorString",
            "AppTerritoryMapCustom2ButtonText",
            "AppTerritoryMapCustom2ButtonColorString",
            "AppTerritoryMapCustom3ButtonText",
            "AppTerritoryMapCustom3ButtonColorString",
            "AppTerritoryAddressShowSuburbInPerson",
            "AppTerritoryAddressShowSuburbPhone",
            "AppTerritoryAddressShowSuburbLetterWriting",
            "AppTerritoryAddressShowSuburbBusiness",
            "AppTerritoryAddressShowPostalCodeInPerson",
            "AppTerritoryAddressShowPostalCodePhone",
            "AppTerritoryAddressShowPostalCodeLetterWriting",
            "AppTerritoryAddressShowPostalCodeBusiness",
            "AddressDisplayFormat",
            "ApartmentDisplayFormat",
            "ApartmentSeparator",
            "TerritoriesNotAtHomeAttempts",
            "TerritoriesNotHomeDateFormat",
            "TerritoriesNotHomeTimeFormat",
            "CustomTerritoryNotes1",
            "CustomTerritoryNotes2",
            "TerritoryLink1Name",
            "TerritoryLink2Name",
            "AppTerritoryNotificationEmails",
            "AppTerritoryNotificationEmailMessage"
        };

        /// <summary>
        /// Allow-list of person fields; "Privilege" appears here and in the basic-information set,
        /// so both filters emit it.
        /// </summary>
        public static readonly HashSet<string> PersonAuthenticationPropertyNames = new HashSet<string>
        {
            "DisableNWPAppAccess",
            "Moved",
            "Removed",
            "FirstName",
            "AppPIN",
            "Privilege",
            "CLMStudent"
        };

        /// <summary>
        /// Person fields returned by GetAllowedPersonPropertyNames for the BasicInformation
        /// category.
        /// </summary>
        public static readonly HashSet<string> PersonBasicInformationPropertyNames = new HashSet<string>
        {
            "ID",
            "LegacyPersonID",
            "DisplayName",
            "DelegateID",
            "FieldServiceGroupID",
            "Active",
            "Privilege",
            "PioneerStatus",
            "InfirmRP",
            "DateOfRP",
            "FamilyID",
            "GroupResponsibility",
            "UseForPublicWitnessing",
            "UseForPublicWitnessingKeyPerson",
            "DoesNotReportHere",
            "UseForDuty1",
            "UseForDuty2",
            "UseForDuty3",
            "UseForDuty4",
            "UseForDuty5",
            "UseForDuty6",
            "UseForDuty7",
            "UseForDuty8",
            "UseForDuty9"
        };

        /// <summary>
        /// Person fields returned for the ContactInformation category. ID and LegacyPersonID are
        /// repeated from the basic set, so each category's output carries the identifiers on its
        /// own.
        /// </summary>
        public static readonly HashSet<string> PersonContactInformationPropertyNames = new HashSet<string>
        {
            "ID",
            "LegacyPersonID",
            "LastName",
            "MiddleName",
            "Suffix",
            "Address",
            "PhoneHome",
            "PhoneMobile",
            "PhoneWork",
            "LinkAddressToFamily",
            "Email",
            "DOB",
            "DateOfBaptism",
            "FamilyHead",
            "RemovePersonalInformationFromApp"
        };

        /// <summary>
        /// Allow-list for territory assignments; only names that exist as readable properties on
        /// the assignment type produce output.
        /// </summary>
        public static readonly HashSet<string> TerritoryAssignmentPropertyNames = new HashSet<string>
        {
            "ID",
            "Timestamp",
            "TerritoryID",
            "AssignedPublisherID",
            "AssignedFieldServiceGroupID",
            "ShowToPublisherIDs",
            "ShowToFieldServiceGroupIDs",
            "DateAssigned",
            "DateCompleted",
            "NWPAppShowTo",
            "CampaignID",
            "AllowSelfAssign"
        };

        /// <summary>
        /// Every entry is expected to have a case in GetRefreshAppDataItems. A type without one
        /// makes that method return null.
        /// </summary>
        public static readonly List<DataTypes> AppDataTypes = new List<DataTypes>
        {
            DataTypes.Congregation,
            DataTypes.CongregationApp,
            DataTypes.CongregationSchedule,
            DataTypes.CongregationTerritory,
            DataTypes.CongregationAnnouncement,
            DataTypes.CongregationDocument,
            DataTypes.CongregationEvent,
            DataTypes.FieldServiceGroup,
            DataTypes.OtherGroup,
            DataTypes.Family,
            DataTypes.Person,
            DataTypes.AwayPeriod,
            DataTypes.PublicSpeakerCongregation,
            DataTypes.PublicSpeaker,
            DataTypes.EmergencyContact,
            DataTypes.PublisherReport,
            DataTypes.CLMAssignment,
            DataTypes.CLMSchedule,
            DataTypes.LocalNeed,
            DataTypes.WeekendMeetingSchedule,
            DataTypes.AssignmentWeekend,
            DataTypes.AssignmentFieldService,
            DataTypes.FieldServiceMeeting,
            DataTypes.FieldServiceLocation,
            DataTypes.PublicWitnessingLocation,
            DataTypes.PublicWitnessingReservation,
            DataTypes.Duty,
            DataTypes.MaintenanceTask,
            DataTypes.COVisitActivity,
            DataTypes.Territory,
            DataTypes.TerritoryAssignment,
            DataTypes.TerritoryCategory,
            DataTypes.TerritoryArea,
            DataTypes.TerritoryLabel,
            DataTypes.TerritoryCampaign
        };
        #endregion

		#region DynamicObject Helper Methods
        /// <summary>
        /// Returns an empty list for null input, so callers can enumerate the result without a null
        /// check.
        /// </summary>
        public static List<object> CreateFilteredDynamicList<T>(IEnumerable<T> items, HashSet<string> allowedProperties = null)
        {
            if (items == null) { return new List<object>(); }

            // Null elements are dropped before filtering, so the result may be shorter than the
            // input.
            return items.Where(item => item != null).Select(item =>
            {
                // Each element gets its own filter pass; a null or empty allow-list sends every
                // element through the strip-bookkeeping branch instead.
                var filteredObject = CreateFilteredJsonObject(item, allowedProperties);
                // Unlike CreateFilteredObjectDictionary, nested values are not converted here;
                // they are left to ToObject. The ?? keeps a dictionary in place of any null
                // result.
                return filteredObject.ToObject<Dictionary<string, object>>() ?? new Dictionary<string, object>();
            }).ToList<object>();
        }

        /// <summary>
        /// Null-tolerant wrapper whose return is typed as object even though both paths produce a
        /// JObject.
        /// </summary>
        public static object CreateFilteredDynamicObject(object sourceObject, HashSet<string> allowedProperties = null)
        {
            // CreateFilteredJsonObject has no null check of its own, so a null source is answered
            // here with an empty JObject.
            if (sourceObject == null) { return new JObject(); }
            return CreateFilteredJsonObject(sourceObject, allowedProperties);
        }

        /// <summary>
        /// The caller must pass a non-null object. The serialized JObject is built once, and both
        /// branches only read from it into a fresh JObject.
        /// </summary>
        public static JObject CreateFilteredJsonObject(object sourceObject, HashSet<string> allowedProperties = null)
        {
            // A serializer built from the shared settings, so defaults are omitted in both
            // branches.
            var serializer = JsonSerializer.Create(_jsonSettings);
            // Keys in sourceObj are the serialized names, so they honour JsonProperty renames and
            // exclude JsonIgnore properties.
            var sourceObj = JObject.FromObject(sourceObject, serializer);

            // Null and an empty set are treated alike: neither restricts the output, so an empty
            // allow-list yields the whole object rather than an empty one.
            if (allowedProperties == null || allowedProperties.Count == 0)
            {
                // Removal is by exact serialized key. Remove simply returns false when a key is
                // absent, so types without these fields pass through unchanged.
                sourceObj.Remove("Deleted");
                sourceObj.Remove("ExpiryDate");
                sourceObj.Remove("log");

                var cleanObj = new JObject();
                foreach (var prop in sourceObj.Properties())
                {
                    // Keeps only tokens with a real value. For example, {"ID":7,"Email":null}
                    // becomes {"ID":7}.
                    if (prop.Value != null && prop.Value.Type != JTokenType.Null)
                    {
                        cleanObj[prop.Name] = prop.Value;
                    }
                }

                return cleanObj;
            }
            else
            {
                // Allow-list branch: only listed names that resolve to a readable public property
                // and have a serialized value are copied.
                var filteredObj = new JObject();
                var sourceType = sourceObject.GetType();

                foreach (var propName in allowedProperties)
                {
                    // GetProperty matches the C# name exactly and case-sensitively, so a set entry
                    // must be spelled as the property, not as its JSON name.
                    var propInfo = sourceType.GetProperty(propName);
                    if (propInfo == null || !propInfo.CanRead)
                        continue;

                    // Translates the C# name to the key actually used in sourceObj, so a property
                    // renamed with JsonProperty is still found.
                    var jsonPropertyName = GetJsonPropertyName(propInfo);
                    // A null name means the property carries JsonIgnore. The fallback key is then
                    // normally absent from sourceObj, because ignored properties are not
                    // serialized, so the property ends up skipped.
                    if (string.IsNullOrWhiteSpace(jsonPropertyName))
                        jsonPropertyName = propName;

                    // Absent keys cover both ignored properties and values dropped as defaults.
                    // For example, with the set {"ID","FirstName"}, a person with ID 0 and
                    // FirstName "Ann" yields only {"FirstName":"Ann"}.
                    if (sourceObj.TryGetValue(jsonPropertyName, out var value) &&
                        value != null && value.Type != JTokenType.Null)
                    {
                        filteredObj[jsonPropertyName] = value;
                    }
                }
                return filteredObj;
            }
        }

        /// <summary>
        /// Mirrors the naming the serializer uses for a property. This holds because _jsonSettings
        /// sets no contract resolver or naming strategy that would rename keys.
        /// </summary>
        public static string GetJsonPropertyName(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
                return null;

            // Returning null tells CreateFilteredJsonObject that the property has no serialized
            // key.
            var ignoreAttribute = propertyInfo.GetCustomAttribute<JsonIgnoreAttribute>();
            if (ignoreAttribute != null)
                return null;

            var propertyAttribute = propertyInfo.GetCustomAttribute<JsonPropertyAttribute>();
            // A JsonProperty attribute with a blank name falls through to the C# name, just as the
            // serializer does.
            if (propertyAttribute != null && !string.IsNullOrWhiteSpace(propertyAttribute.PropertyName))
                return propertyAttribute.PropertyName;

            return propertyInfo.Name;
        }

        /// <summary>
        /// Same filtering, but the result is a plain dictionary of CLR values with nested tokens
        /// converted recursively. There is no null guard, so sourceObject must be non-null.
        /// </summary>
        public static Dictionary<string, object> CreateFilteredObjectDictionary(object sourceObject, HashSet<string> allowedProperties = null)
        {
            var jsonObject = CreateFilteredJsonObject(sourceObject, allowedProperties);
            // Keys come straight from the JObject's property names, which are unique within a
            // JObject, so ToDictionary cannot hit a duplicate key.
            return jsonObject.Properties().ToDictionary(
                property => property.Name,
                property => ConvertJTokenToClrValue(property.Value));
        }

        /// <summary>
        /// Recursive conversion: JSON null becomes null, primitives are unwrapped from JValue,
        /// arrays become List&lt;object&gt; and objects become Dictionary&lt;string, object&gt;.
        /// </summary>
        private static object ConvertJTokenToClrValue(JToken jsonToken)
        {
            if (jsonToken == null || jsonToken.Type == JTokenType.Null)
                return null;

            // JValue holds the CLR value the serializer wrote, so the unwrapped type depends on
            // the source property's type.
            if (jsonToken is JValue jsonValue)
                return jsonValue.Value;

            // Each element is converted recursively, so an array of objects becomes a list of
            // dictionaries.
            if (jsonToken is JArray jsonArray)
                return jsonArray.Select(ConvertJTokenToClrValue).ToList();

            // Nested objects recurse the same way as the top level in
            // CreateFilteredObjectDictionary.
            if (jsonToken is JObject jsonObject)
                return jsonObject.Properties().ToDictionary(
                    property => property.Name,
                    property => ConvertJTokenToClrValue(property.Value));

            return ((JValue)jsonToken).Value;
        }
        #endregion

        #region Other Methods
        /// <summary>
        /// Returns the shared static sets themselves, so callers must not modify the result. Any
        /// category other than the two listed gets a new empty set, which CreateFilteredJsonObject
        /// treats as no filter at all.
        /// </summary>
        public static HashSet<string> GetAllowedPersonPropertyNames(PersonInfoCategory appPersonDataToSendType)
        {
            if (appPersonDataToSendType == PersonInfoCategory.BasicInformation)
                return PersonBasicInformationPropertyNames;
            else if (appPersonDataToSendType == PersonInfoCategory.ContactInformation)
                return PersonContactInformationPropertyNames;
            else
                return new HashSet<string>();
        }

        /// <summary>
        /// The enum is interpolated by its name, so BasicInformation gives
        /// "PersonBasicInformationTimestamp". An undefined numeric value would be inserted as
        /// digits.
        /// </summary>
        public static string GetAppServerPersonTimestampFieldName(PersonInfoCategory appPersonDataToSendType)
        {
            return $"Person{appPersonDataToSendType}Timestamp";
        }

        /// <summary>
        /// Maps each change type to the short code used in data exchanged with the app. Renaming a
        /// code changes the wire format.
        /// </summary>
        public static string GetNWPAppInterchangeDataTypeCode(DataChangeTypes type)
        {
            switch (type)
            {
                case DataChangeTypes.PublisherReport:
                    return "pR";
                case DataChangeTypes.PersonInformation:
                    return "pI";
                case DataChangeTypes.EmergencyContact:
                    return "eC";
                case DataChangeTypes.AwayPeriod:
                    return "aP";
                case DataChangeTypes.RequestTerritory:
                    return "rT";
                case DataChangeTypes.RequestLiterature:
                    return "rL";
                case DataChangeTypes.RequestHospitality:
                    return "rH";
                case DataChangeTypes.MidweekMeetingAttendance:
                    return "maMI";
                case DataChangeTypes.WeekendMeetingAttendance:
                    return "maWE";
                case DataChangeTypes.PublicWitnessingReservation:
                    return "pWR";
                case DataChangeTypes.TerritoryAssignment:
                    return "tAs";
                case DataChangeTypes.TerritoryWorkingNotes:
                    return "tWN";
                case DataChangeTypes.TerritoryNewAddress:
                    return "tNA";
                case DataChangeTypes.TerritoryAddressStatus:
                    return "tAdS";
                // Unmapped change types get an empty string, so callers must handle "" as having
                // no code.
                default:
                    return "";
            }
        }

        /// <summary>
        /// Mutates the assignment in place and is idempotent, because every Add is guarded by
        /// Contains. Both ShowTo lists must be non-null whenever the matching ID is non-zero.
        /// </summary>
        public static void EnsureTerritoryAssignmentAssignedToInShowTo(NWSDataObject nwsDataObject, TerritoryAssignment territoryAssignment)
        {
            if (territoryAssignment == null || nwsDataObject == null)
                return;

            // Only the Publisher and FieldServiceGroup visibility modes need the ShowTo lists
            // adjusted; every other mode leaves the assignment untouched.
            if (territoryAssignment.NWPAppShowTo != TerritoryNWPAppShowToOptions.Publisher && territoryAssignment.NWPAppShowTo != TerritoryNWPAppShowToOptions.FieldServiceGroup)
                return;

            // Make sure if there is an AssignedPublisherID (in Publisher or Ser App) it is in the ShowTo list (so the Ser App can view the territory)
            if (territoryAssignment.AssignedPublisherID != 0)
            {
                // An ID of 0 means no assigned publisher. In either mode the assignee is added to
                // the publisher list if missing.
                if (!territoryAssignment.ShowToPublisherIDs.Contains(territoryAssignment.AssignedPublisherID))
                    territoryAssignment.ShowToPublisherIDs.Add(territoryAssignment.AssignedPublisherID);

                // Make sure if it's the FieldServiceGroup app then we add the AssignedPublisher's FieldServiceGroup to the ShowTo field service group list
                if (territoryAssignment.NWPAppShowTo == TerritoryNWPAppShowToOptions.FieldServiceGroup)
                {
                    // A null PersonsList or an unknown ID leaves assignedPublisher null, so no
                    // group is added. For example, publisher 12 in group 3 in FieldServiceGroup
                    // mode ends with 12 in ShowToPublisherIDs and 3 in ShowToFieldServiceGroupIDs.
                    Person assignedPublisher = nwsDataObject.PersonsList?.FirstOrDefault(x => x.ID == territoryAssignment.AssignedPublisherID);
                    // A group ID of 0 counts as having no group and is never added.
                    if (assignedPublisher != null && assignedPublisher.FieldServiceGroupID != 0 && !territoryAssignment.ShowToFieldServiceGroupIDs.Contains(assignedPublisher.FieldServiceGroupID))
                        territoryAssignment.ShowToFieldServiceGroupIDs.Add(assignedPublisher.FieldServiceGroupID);
                }
            }

            // Make sure if there is an AssignedFieldServiceGroup (in FieldServiceGroup app) it is in the ShowTo list (so the Ser App can view the territory)
            if (territoryAssignment.AssignedFieldServiceGroupID != 0 && !territoryAssignment.ShowToFieldServiceGroupIDs.Contains(territoryAssignment.AssignedFieldServiceGroupID))
                territoryAssignment.ShowToFieldServiceGroupIDs.Add(territoryAssignment.AssignedFieldServiceGroupID);
        }

        /// <summary>
        /// _nwsDataObject must be non-null; it is dereferenced in every case without a check. The
        /// return type is object because the cases return arrays or lists of different element
        /// types.
        /// </summary>
        public static object GetRefreshAppDataItems(NWSDataObject _nwsDataObject, DataTypes dataType)
        {
            switch (dataType)
            {
                case DataTypes.Congregation:
                    // The four congregation settings objects are wrapped in one-element arrays so
                    // every case yields a sequence; the array has one element even when that
                    // property is null.
                    return new[] { _nwsDataObject.Congregation };
                case DataTypes.CongregationApp:
                    return new[] { _nwsDataObject.CongregationApp };
                case DataTypes.CongregationSchedule:
                    return new[] { _nwsDataObject.CongregationSchedule };
                case DataTypes.CongregationTerritory:
                    return new[] { _nwsDataObject.CongregationTerritory };
                case DataTypes.CongregationAnnouncement:
                    return _nwsDataObject.CongregationAnnouncementsList;
                case DataTypes.CongregationDocument:
                    return _nwsDataObject.CongregationDocumentsList;
                case DataTypes.CongregationEvent:
                    return _nwsDataObject.CongregationEventsList;
                case DataTypes.FieldServiceGroup:
                    return _nwsDataObject.FieldServiceGroupsList;
                case DataTypes.OtherGroup:
                    return _nwsDataObject.OtherGroupsList;
                case DataTypes.Family:
                    return _nwsDataObject.FamiliesList;
                case DataTypes.Person:
                    // Uses PersonsListHere rather than PersonsList, unlike
                    // EnsureTerritoryAssignmentAssignedToInShowTo, which looks people up in
                    // PersonsList.
                    return _nwsDataObject.PersonsListHere;
                case DataTypes.AwayPeriod:
                    return _nwsDataObject.AwayPeriodsList;
                case DataTypes.PublicSpeakerCongregation:
                    return _nwsDataObject.PublicSpeakerCongregationsList;
                case DataTypes.PublicSpeaker:
                    return _nwsDataObject.PublicSpeakersList;
                case DataTypes.EmergencyContact:
                    return _nwsDataObject.EmergencyContactsList;
                case DataTypes.PublisherReport:
                    return _nwsDataObject.PublisherReportsList;
                case DataTypes.CLMAssignment:
                    return _nwsDataObject.CLMAssignmentsList;
                case DataTypes.CLMSchedule:
                    return _nwsDataObject.CLMSchedulesList;
                case DataTypes.LocalNeed:
                    return _nwsDataObject.LocalNeedsList;
                case DataTypes.WeekendMeetingSchedule:
                    return _nwsDataObject.WeekendMeetingSchedules;
                case DataTypes.AssignmentWeekend:
                    // Both assignment cases filter the same AssignmentsList by type through
                    // HelperMethods and materialise a new list on each call. An assignment
                    // matching neither predicate is sent under neither type.
                    return _nwsDataObject.AssignmentsList.Where(x => HelperMethods.IsAssignmentPublicTalkOrWeekend(x.Type)).ToList();
                case DataTypes.AssignmentFieldService:
                    return _nwsDataObject.AssignmentsList.Where(x => HelperMethods.IsAssignmentFieldService(x.Type)).ToList();
                case DataTypes.FieldServiceMeeting:
                    return _nwsDataObject.FieldServiceMeetingsList;
                case DataTypes.FieldServiceLocation:
                    return _nwsDataObject.FieldServiceLocationsList;
                case DataTypes.PublicWitnessingLocation:
                    return _nwsDataObject.PublicWitnessingLocationsList;
                case DataTypes.PublicWitnessingReservation:
                    return _nwsDataObject.PublicWitnessingReservationsList;
                case DataTypes.Duty:
                    return _nwsDataObject.DutiesList;
                case DataTypes.MaintenanceTask:
                    return _nwsDataObject.MaintenanceTasksList;
                case DataTypes.COVisitActivity:
                    return _nwsDataObject.COVisitActivitiesList;
                case DataTypes.Territory:
                    // Only send territories that are assigned, or to the FieldServiceGroup for self assignment
                    // We don't have the person's ID here, so we can't say allow self-assignment if they're in their FSG but have an UnreportedFinishDate
                    // so just send self-assignable territories if the congregation is set up for it
                    return _nwsDataObject.TerritoriesList.Where(x => _nwsDataObject.IsTerritoryAssignedOrAvailableSelfAssign(x, 0)).ToList();
                case DataTypes.TerritoryAssignment:
                    return _nwsDataObject.TerritoryAssignmentsList;
                case DataTypes.TerritoryCategory:
                    return _nwsDataObject.TerritoryCategoriesList;
                case DataTypes.TerritoryArea:
                    return _nwsDataObject.TerritoryAreasList;
                case DataTypes.TerritoryLabel:
                    return _nwsDataObject.TerritoryLabelsList;
                case DataTypes.TerritoryCampaign:
                    return _nwsDataObject.TerritoryCampaignsList;
            }

            // Reached only for a type with no case above.
            return null;
        }
        #endregion
    }
}
