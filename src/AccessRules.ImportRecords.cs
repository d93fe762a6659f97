/*
 * Turns a batch of JSON tokens for one data type into records in the in-memory data store, either
 * by handing the whole batch to a replace-with-rollback helper or by saving the records. When a
 * replace is requested, each data type is mapped to the store property it writes to, together with
 * a value to restore that property from and a setter, and the helper's string is returned as is.
 * Otherwise territories, addresses and apartments are converted in full and passed to the store in
 * one bulk call each, while every other type is converted and saved one token at a time. Problems
 * are gathered as text lines in the returned string, so one bad token does not stop the rest of
 * the batch. Exceptions caught around the bulk calls and around each per-token save are also
 * written to the diagnostic log.
 */
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

internal static partial class AccessRules
{
    /// <summary>
    /// Imports incoming records for the specified data type.
    /// </summary>
    /// <param name="_DataType">The type of data to process.</param>
    /// <param name="_Application">The data store to write the records to.</param>
    /// <param name="_Data">The incoming data to process.</param>
    /// <param name="_ReplaceStore"><c>true</c> to replace the whole store of the data type; otherwise the records are saved one by one.</param>
    /// <param name="_SendPushMessage">Not used: a received record starts no push message.</param>
    public static string ImportRecords(DataTypes _DataType, CongregationDataViewModel _Application, IReadOnlyList<Newtonsoft.Json.Linq.JToken> _Data, bool _ReplaceStore, bool _SendPushMessage)
    {
        #region Process Object Stores

        // The replace path is chosen before the null or empty check further down. A replace
        // request therefore reaches the rollback helper even when _Data is null or holds no
        // tokens, and what happens then is up to that helper.
        if (_ReplaceStore)
        {
            // Each case passes, in this order, the data type, the data store, the incoming tokens,
            // the live value of the matching store property, a value to restore it from, and a
            // setter that assigns a new value to that property. The method returns the helper's
            // string without adding to it, so nothing after this switch runs on the replace path.
            switch (_DataType)
            {
                case DataTypes.Congregation:
                    // Congregation, CongregationApp, CongregationSchedule and
                    // CongregationTerritory each hold one object rather than a collection. The
                    // same reference is passed as both the live value and the restore value, so no
                    // copy is made, and any change made to that object in place is seen through
                    // both arguments.
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.Congregation, _Application.Congregation, _Value => _Application.Congregation = _Value);
                case DataTypes.CongregationApp:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.CongregationApp, _Application.CongregationApp, _Value => _Application.CongregationApp = _Value);
                case DataTypes.CongregationSchedule:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.CongregationSchedule, _Application.CongregationSchedule, _Value => _Application.CongregationSchedule = _Value);
                case DataTypes.CongregationTerritory:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.CongregationTerritory, _Application.CongregationTerritory, _Value => _Application.CongregationTerritory = _Value);
                case DataTypes.CongregationAnnouncement:
                    // For collection stores the restore value is a new ObservableCollection built
                    // from the live one before the helper runs. It holds the same item references
                    // in the same order but is a separate list. For example, if the live
                    // collection holds A and B and C is then added to it, the copy still holds
                    // only A and B. Edits made to an item itself, however, show in both lists.
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.CongregationAnnouncements, new ObservableCollection<CongregationAnnouncement>(_Application.CongregationAnnouncements), _Value => _Application.CongregationAnnouncements = _Value);
                case DataTypes.CongregationDocument:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.CongregationDocuments, new ObservableCollection<CongregationDocument>(_Application.CongregationDocuments), _Value => _Application.CongregationDocuments = _Value);
                case DataTypes.CongregationEvent:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.CongregationEvents, new ObservableCollection<CongregationEvent>(_Application.CongregationEvents), _Value => _Application.CongregationEvents = _Value);
                case DataTypes.CongregationFieldServiceReport:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.CongregationFieldServiceReports, new ObservableCollection<CongregationFieldServiceReport>(_Application.CongregationFieldServiceReports), _Value => _Application.CongregationFieldServiceReports = _Value);
                case DataTypes.FieldServiceGroup:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.FieldServiceGroups, new ObservableCollection<FieldServiceGroup>(_Application.FieldServiceGroups), _Value => _Application.FieldServiceGroups = _Value);
                case DataTypes.OtherGroup:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.OtherGroups, new ObservableCollection<OtherGroup>(_Application.OtherGroups), _Value => _Application.OtherGroups = _Value);
                case DataTypes.Family:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.Families, new ObservableCollection<Family>(_Application.Families), _Value => _Application.Families = _Value);
                case DataTypes.Circuit:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.Circuits, new ObservableCollection<Circuit>(_Application.Circuits), _Value => _Application.Circuits = _Value);
                case DataTypes.PublicSpeakerCongregation:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.PublicSpeakerCongregations, new ObservableCollection<PublicSpeakerCongregation>(_Application.PublicSpeakerCongregations), _Value => _Application.PublicSpeakerCongregations = _Value);
                case DataTypes.PublicSpeaker:
                    // Public speakers are Person objects, the same type as ordinary persons, but
                    // they are kept in their own PublicSpeakers collection, apart from Persons.
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.PublicSpeakers, new ObservableCollection<Person>(_Application.PublicSpeakers), _Value => _Application.PublicSpeakers = _Value);
                case DataTypes.PublicSpeakerRequest:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.PublicSpeakerRequests, new ObservableCollection<PublicSpeakerRequest>(_Application.PublicSpeakerRequests), _Value => _Application.PublicSpeakerRequests = _Value);
                case DataTypes.MeetingAttendanceRecord:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.MeetingAttendanceRecords, new ObservableCollection<MeetingAttendanceRecord>(_Application.MeetingAttendanceRecords), _Value => _Application.MeetingAttendanceRecords = _Value);
                case DataTypes.LiteratureRequest:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.LiteratureRequests, new ObservableCollection<LiteratureRequest>(_Application.LiteratureRequests), _Value => _Application.LiteratureRequests = _Value);
                case DataTypes.LiteratureItem:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.LiteratureItems, new ObservableCollection<LiteratureItem>(_Application.LiteratureItems), _Value => _Application.LiteratureItems = _Value);
                case DataTypes.Person:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.Persons, new ObservableCollection<Person>(_Application.Persons), _Value => _Application.Persons = _Value);
                case DataTypes.AwayPeriod:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.AwayPeriods, new ObservableCollection<AwayPeriod>(_Application.AwayPeriods), _Value => _Application.AwayPeriods = _Value);
                case DataTypes.EmergencyContact:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.EmergencyContacts, new ObservableCollection<EmergencyContact>(_Application.EmergencyContacts), _Value => _Application.EmergencyContacts = _Value);
                case DataTypes.PublisherReport:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.PublisherReports, new ObservableCollection<PublisherReport>(_Application.PublisherReports), _Value => _Application.PublisherReports = _Value);
                case DataTypes.CLMSchedule:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.CLMSchedules, new ObservableCollection<CLMSchedule>(_Application.CLMSchedules), _Value => _Application.CLMSchedules = _Value);
                case DataTypes.CLMAssignment:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.CLMAssignments, new ObservableCollection<CLMAssignment>(_Application.CLMAssignments), _Value => _Application.CLMAssignments = _Value);
                case DataTypes.LocalNeed:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.LocalNeeds, new ObservableCollection<LocalNeed>(_Application.LocalNeeds), _Value => _Application.LocalNeeds = _Value);
                case DataTypes.WeekendMeetingSchedule:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.WeekendMeetingSchedules, new ObservableCollection<WeekendMeetingSchedule>(_Application.WeekendMeetingSchedules), _Value => _Application.WeekendMeetingSchedules = _Value);
                case DataTypes.AssignmentPublicTalk:
                    // The three assignment types share one Assignments collection. A replace for
                    // any of them is given the same live collection, a fresh copy of it and the
                    // same setter.
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.Assignments, new ObservableCollection<Assignment>(_Application.Assignments), _Value => _Application.Assignments = _Value);
                case DataTypes.AssignmentWeekend:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.Assignments, new ObservableCollection<Assignment>(_Application.Assignments), _Value => _Application.Assignments = _Value);
                case DataTypes.AssignmentFieldService:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.Assignments, new ObservableCollection<Assignment>(_Application.Assignments), _Value => _Application.Assignments = _Value);
                case DataTypes.Duty:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.Duties, new ObservableCollection<Duty>(_Application.Duties), _Value => _Application.Duties = _Value);
                case DataTypes.FieldServiceLocation:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.FieldServiceLocations, new ObservableCollection<FieldServiceLocation>(_Application.FieldServiceLocations), _Value => _Application.FieldServiceLocations = _Value);
                case DataTypes.FieldServiceMeeting:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.FieldServiceMeetings, new ObservableCollection<FieldServiceMeeting>(_Application.FieldServiceMeetings), _Value => _Application.FieldServiceMeetings = _Value);
                case DataTypes.FieldServiceTemplate:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.FieldServiceTemplates, new ObservableCollection<FieldServiceTemplate>(_Application.FieldServiceTemplates), _Value => _Application.FieldServiceTemplates = _Value);
                case DataTypes.PublicWitnessingLocation:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.PublicWitnessingLocations, new ObservableCollection<PublicWitnessingLocation>(_Application.PublicWitnessingLocations), _Value => _Application.PublicWitnessingLocations = _Value);
                case DataTypes.PublicWitnessingReservation:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.PublicWitnessingReservations, new ObservableCollection<PublicWitnessingReservation>(_Application.PublicWitnessingReservations), _Value => _Application.PublicWitnessingReservations = _Value);
                case DataTypes.PublicWitnessingTemplate:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.PublicWitnessingTemplates, new ObservableCollection<PublicWitnessingTemplate>(_Application.PublicWitnessingTemplates), _Value => _Application.PublicWitnessingTemplates = _Value);
                case DataTypes.MaintenanceTaskCategory:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.MaintenanceTaskCategories, new ObservableCollection<MaintenanceTaskCategory>(_Application.MaintenanceTaskCategories), _Value => _Application.MaintenanceTaskCategories = _Value);
                case DataTypes.MaintenanceTask:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.MaintenanceTasks, new ObservableCollection<MaintenanceTask>(_Application.MaintenanceTasks), _Value => _Application.MaintenanceTasks = _Value);
                case DataTypes.COVisitActivity:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.COVisitActivities, new ObservableCollection<COVisitActivity>(_Application.COVisitActivities), _Value => _Application.COVisitActivities = _Value);
                case DataTypes.Schedule:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.Schedules, new ObservableCollection<Schedule>(_Application.Schedules), _Value => _Application.Schedules = _Value);
                case DataTypes.Role:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.Roles, new ObservableCollection<Role>(_Application.Roles), _Value => _Application.Roles = _Value);
                case DataTypes.Territory:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.Territories, new ObservableCollection<Territory>(_Application.Territories), _Value => _Application.Territories = _Value);
                case DataTypes.TerritoryAddress:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.TerritoryAddresses, new ObservableCollection<TerritoryAddress>(_Application.TerritoryAddresses), _Value => _Application.TerritoryAddresses = _Value);
                case DataTypes.TerritoryAddressApartment:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.TerritoryAddressApartments, new ObservableCollection<TerritoryAddressApartment>(_Application.TerritoryAddressApartments), _Value => _Application.TerritoryAddressApartments = _Value);
                case DataTypes.Territory1:
                    // The numbered territory, address and apartment types map to the same store as
                    // their unnumbered type, here and in the bulk path below.
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.Territories, new ObservableCollection<Territory>(_Application.Territories), _Value => _Application.Territories = _Value);
                case DataTypes.Territory2:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.Territories, new ObservableCollection<Territory>(_Application.Territories), _Value => _Application.Territories = _Value);
                case DataTypes.Territory3:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.Territories, new ObservableCollection<Territory>(_Application.Territories), _Value => _Application.Territories = _Value);
                case DataTypes.TerritoryAddress1:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.TerritoryAddresses, new ObservableCollection<TerritoryAddress>(_Application.TerritoryAddresses), _Value => _Application.TerritoryAddresses = _Value);
                case DataTypes.TerritoryAddress2:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.TerritoryAddresses, new ObservableCollection<TerritoryAddress>(_Application.TerritoryAddresses), _Value => _Application.TerritoryAddresses = _Value);
                case DataTypes.TerritoryAddress3:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.TerritoryAddresses, new ObservableCollection<TerritoryAddress>(_Application.TerritoryAddresses), _Value => _Application.TerritoryAddresses = _Value);
                case DataTypes.TerritoryAddressApartment1:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.TerritoryAddressApartments, new ObservableCollection<TerritoryAddressApartment>(_Application.TerritoryAddressApartments), _Value => _Application.TerritoryAddressApartments = _Value);
                case DataTypes.TerritoryAddressApartment2:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.TerritoryAddressApartments, new ObservableCollection<TerritoryAddressApartment>(_Application.TerritoryAddressApartments), _Value => _Application.TerritoryAddressApartments = _Value);
                case DataTypes.TerritoryAddressApartment3:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.TerritoryAddressApartments, new ObservableCollection<TerritoryAddressApartment>(_Application.TerritoryAddressApartments), _Value => _Application.TerritoryAddressApartments = _Value);
                case DataTypes.TerritoryAssignment:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.TerritoryAssignments, new ObservableCollection<TerritoryAssignment>(_Application.TerritoryAssignments), _Value => _Application.TerritoryAssignments = _Value);
                case DataTypes.TerritoryCampaign:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.TerritoryCampaigns, new ObservableCollection<TerritoryCampaign>(_Application.TerritoryCampaigns), _Value => _Application.TerritoryCampaigns = _Value);
                case DataTypes.TerritoryCategory:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.TerritoryCategories, new ObservableCollection<TerritoryCategory>(_Application.TerritoryCategories), _Value => _Application.TerritoryCategories = _Value);
                case DataTypes.TerritoryArea:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.TerritoryAreas, new ObservableCollection<TerritoryArea>(_Application.TerritoryAreas), _Value => _Application.TerritoryAreas = _Value);
                case DataTypes.TerritoryLabel:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.TerritoryLabels, new ObservableCollection<TerritoryLabel>(_Application.TerritoryLabels), _Value => _Application.TerritoryLabels = _Value);
                case DataTypes.UserTask:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.TasksUser, new ObservableCollection<UserTask>(_Application.TasksUser), _Value => _Application.TasksUser = _Value);
                case DataTypes.EmailTemplate:
                    return ReplaceWithRollback(_DataType, _Application, _Data, _Application.EmailTemplates, new ObservableCollection<EmailTemplate>(_Application.EmailTemplates), _Value => _Application.EmailTemplates = _Value);

                default:
                    // A data type without a case here is rejected with an exception instead of a
                    // result line. The per-record path below handles the same situation
                    // differently: it reports an unknown type as text.
                    throw new InvalidOperationException("Unexpected value for \"_DataType\": " + _DataType.ToString());
            }
        }

        #endregion

        #region Initialize Variables

        // Collects the problem reports of the bulk and per-record paths as text, each line ending
        // with Environment.NewLine. It stays empty when no token leads to a report.
        var TheResult = string.Empty;

        // With no tokens there is nothing to convert or save, so an empty result is returned and
        // the store is left untouched.
        if (_Data == null || _Data.Count == 0)
            return TheResult;

        #endregion

        #region Process Bulk Store

        // This try covers only the bulk path. Conversion errors of single tokens are caught inside
        // the loops, so these handlers see failures raised outside those inner handlers, such as
        // inside the bulk store calls. Such a failure belongs to no single token, which is why
        // "n/a" is logged as the position.
        try
        {
            // Only territory, address and apartment types take the bulk path. Each of their cases
            // returns, and every other type leaves through the default case to the per-record
            // loop.
            switch (_DataType)
            {
                // All four territory types convert to Territory and end in the same bulk call.
                case DataTypes.Territory:
                case DataTypes.Territory1:
                case DataTypes.Territory2:
                case DataTypes.Territory3:
                    {
                        // The list is sized to the token count, which is its upper bound, because
                        // tokens that fail to convert are left out.
                        var _Converted = new List<Territory>(_Data.Count);
                        for (var _Position = 0; _Position < _Data.Count; _Position++)
                        {
                            var _Imported = _Data[_Position];
                            // The catch sits inside the loop, so a failing token only drops itself
                            // and conversion carries on with the next token.
                            try
                            {
                                _Converted.Add(_Imported.ToObject<Territory>());
                            }
                            catch (Exception ex)
                            {
                                // This failure is reported only in the result string, as a fixed
                                // code followed by the exception text; it is not written to the
                                // diagnostic log. For example, with three tokens where the second
                                // fails, the list ends up with the first and third, and the result
                                // gains one such line.
                                TheResult += "y1SqB3Crg0GnaB3PdWoW3A" + (ex == null ? string.Empty : ex.ToString()) + Environment.NewLine;
                            }
                        }
                        // The store receives all converted territories in one call. This happens
                        // even when some tokens failed, and even when none converted, in which
                        // case the list passed is empty.
                        _Application.AddTerritoryFromList(_Converted);
                        // Returning here keeps the territory tokens from being processed again by
                        // the per-record loop.
                        return TheResult;
                    }

                // Address types follow the same steps as territories. Their converted list goes to
                // UpdateAddresses.
                case DataTypes.TerritoryAddress:
                case DataTypes.TerritoryAddress1:
                case DataTypes.TerritoryAddress2:
                case DataTypes.TerritoryAddress3:
                    {
                        var _Converted = new List<TerritoryAddress>(_Data.Count);
                        for (var _Position = 0; _Position < _Data.Count; _Position++)
                        {
                            var _Imported = _Data[_Position];
                            try
                            {
                                // ToObject is called without a serializer argument, so
                                // Newtonsoft's default serializer does the conversion.
                                _Converted.Add(_Imported.ToObject<TerritoryAddress>());
                            }
                            catch (Exception ex)
                            {
                                // This is the same per-token report as for territories, but with
                                // its own fixed code, so address failures can be told apart from
                                // the others in the result.
                                TheResult += "v3i7twWliUavJxH2qDdBLw" + (ex == null ? string.Empty : ex.ToString()) + Environment.NewLine;
                            }
                        }
                        // The addresses are passed after the loop in one call, so the store gets
                        // the whole converted batch at once rather than token by token.
                        _Application.UpdateAddresses(_Converted);
                        return TheResult;
                    }

                // Apartment types follow the same steps, ending in one call to UpdateApartments.
                case DataTypes.TerritoryAddressApartment:
                case DataTypes.TerritoryAddressApartment1:
                case DataTypes.TerritoryAddressApartment2:
                case DataTypes.TerritoryAddressApartment3:
                    {
                        var _Converted = new List<TerritoryAddressApartment>(_Data.Count);
                        for (var _Position = 0; _Position < _Data.Count; _Position++)
                        {
                            var _Imported = _Data[_Position];
                            try
                            {
                                _Converted.Add(_Imported.ToObject<TerritoryAddressApartment>());
                            }
                            catch (Exception ex)
                            {
                                TheResult += "svqW0QsCF06PdZHa2Yal8w" + (ex == null ? string.Empty : ex.ToString()) + Environment.NewLine;
                            }
                        }
                        _Application.UpdateApartments(_Converted);
                        return TheResult;
                    }

                // Every data type outside the three bulk groups falls out of this switch and goes
                // on to the per-record loop below.
                default:
                    break;
            }
        }
        catch (JsonReaderException ex)
        {
            // JsonReaderException and JsonSerializationException both derive from Newtonsoft's
            // JsonException. They are caught ahead of the general Exception handler so that each
            // gets its own wording. The log text is built by a lambda and records the data type
            // and the serialized exception.
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "aot3HUS1uUCxS3NsqeXysg", () => { return $"{{\"_Position\":\"n/a\",\"DataType\":\"{_DataType}\",\"Error\":" + Newtonsoft.Json.JsonConvert.SerializeObject(ex) + "}"; }, false);
            // The message is appended to what the bulk loop has already collected, so earlier
            // per-token lines stay in the returned string.
            TheResult += $"Could not process data type ('{_DataType}') because of a translation issue: " + ex + Environment.NewLine;
            return TheResult;
        }
        catch (JsonSerializationException ex)
        {
            // Same handling as the reader case above, but the result line speaks of a
            // serialization issue.
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "aot3HUS1uUCxS3NsqeXysg", () => { return $"{{\"_Position\":\"n/a\",\"DataType\":\"{_DataType}\",\"Error\":" + Newtonsoft.Json.JsonConvert.SerializeObject(ex) + "}"; }, false);
            TheResult += $"Could not process data type ('{_DataType}') because of a serialization issue: " + ex + Environment.NewLine;
            return TheResult;
        }
        catch (Exception ex)
        {
            // Any other failure on the bulk path also ends the import for this data type. The
            // return keeps control from falling through to the per-record loop.
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "aot3HUS1uUCxS3NsqeXysg", () => { return $"{{\"_Position\":\"n/a\",\"DataType\":\"{_DataType}\",\"Error\":" + Newtonsoft.Json.JsonConvert.SerializeObject(ex) + "}"; }, false);
            TheResult += $"Could not process data type ('{_DataType}') because of error: " + ex + Environment.NewLine;
            return TheResult;
        }
        #endregion

        #region Process Regular Store

        // Each token is converted and saved on its own, in list order, so tokens already saved
        // stay saved when a later one fails. For example, with three tokens where the middle one
        // cannot be converted, the first and third are saved. The result then holds an error line
        // and a raw-data line for the middle one.
        for (var _Position = 0; _Position < _Data.Count; _Position++)
        {
            // Declared outside the try and reset to null on every pass, so the handlers below can
            // print the token being processed, or nothing if the failure came before the token was
            // read.
            Newtonsoft.Json.Linq.JToken _Imported = null;
            try
            {
                // Reading the token is inside the try as well, so a failure here is reported like
                // any other and the loop moves on.
                _Imported = _Data[_Position];
                // Most cases convert with ToObject and call one store method with true as the
                // second argument. A few check the converted record before saving it.
                switch (_DataType)
                {
                    case DataTypes.Congregation:
                        {
                            // If a list element is a C# null, calling ToObject on it throws a
                            // NullReferenceException. That exception goes to the general handler,
                            // and the raw-data line for it stays empty.
                            var _Converted = _Imported.ToObject<Congregation>();
                            // The congregation is saved only if its ID passes
                            // HelperMethods.IsValidCongregationId. A token holding JSON null
                            // converts to null, so reading ID throws, and the general handler
                            // reports that token.
                            if (!HelperMethods.IsValidCongregationId(_Converted.ID))
                            {
                                // A rejected congregation is neither saved nor logged. The result
                                // gets a fixed code with the program's UI text for this case, and
                                // then the raw JSON of the token.
                                TheResult += "7f6780469ea24963aec8a9ad92523170" + _Application.ProgramUI.CongregationSharingFixSharedDataPushMessage + Environment.NewLine;
                                TheResult += "Raw JSON Data: " + _Imported.ToString() + Environment.NewLine;
                            }
                            else
                            {
                                _Application.SetCongregation(_Converted, true);
                            }
                            break;
                        }

                    // The four congregation-level types go through Set methods that take one
                    // object. This matches the single-value properties they use on the replace
                    // path.
                    case DataTypes.CongregationApp:
                        _Application.SetCongregationApp(_Imported.ToObject<CongregationApp>(), true);
                        break;

                    case DataTypes.CongregationSchedule:
                        _Application.SetCongregationSchedule(_Imported.ToObject<CongregationSchedule>(), true);
                        break;

                    case DataTypes.CongregationTerritory:
                        _Application.SetCongregationTerritory(_Imported.ToObject<CongregationTerritory>(), true);
                        break;

                    case DataTypes.CongregationAnnouncement:
                        _Application.SaveAnnouncement(_Imported.ToObject<CongregationAnnouncement>(), true);
                        break;

                    case DataTypes.CongregationDocument:
                        _Application.SaveDocument(_Imported.ToObject<CongregationDocument>(), true);
                        break;

                    case DataTypes.CongregationEvent:
                        _Application.SaveEvent(_Imported.ToObject<CongregationEvent>(), true);
                        break;

                    case DataTypes.CongregationFieldServiceReport:
                        _Application.SaveFieldServiceReport(_Imported.ToObject<CongregationFieldServiceReport>(), true);
                        break;

                    case DataTypes.FieldServiceGroup:
                        _Application.SaveFieldServiceGroup(_Imported.ToObject<FieldServiceGroup>(), true);
                        break;

                    case DataTypes.OtherGroup:
                        _Application.SaveOtherGroup(_Imported.ToObject<OtherGroup>(), true);
                        break;

                    case DataTypes.Family:
                        _Application.SaveFamily(_Imported.ToObject<Family>(), true);
                        break;

                    case DataTypes.Circuit:
                        _Application.SaveCircuit(_Imported.ToObject<Circuit>(), true);
                        break;

                    // Public speaker congregations are saved through SaveCongregation, a different
                    // method from SetCongregation used for the congregation itself in the first
                    // case.
                    case DataTypes.PublicSpeakerCongregation:
                        _Application.SaveCongregation(_Imported.ToObject<PublicSpeakerCongregation>(), true);
                        break;

                    case DataTypes.PublicSpeaker:
                        // The token converts to Person, like the Person case below, but goes
                        // through SavePublicSpeaker instead of AddUpdatePerson.
                        _Application.SavePublicSpeaker(_Imported.ToObject<Person>(), true);
                        break;

                    case DataTypes.PublicSpeakerRequest:
                        _Application.SavePublicSpeakerRequest(_Imported.ToObject<PublicSpeakerRequest>(), true);
                        break;

                    case DataTypes.MeetingAttendanceRecord:
                        // Attendance records and both literature types use add-or-update methods
                        // rather than Save methods; they too get true as the second argument.
                        _Application.AddUpdateMeetingAttendanceRecord(_Imported.ToObject<MeetingAttendanceRecord>(), true);
                        break;

                    case DataTypes.LiteratureRequest:
                        _Application.AddOrUpdateLiteratureRequest(_Imported.ToObject<LiteratureRequest>(), true);
                        break;

                    case DataTypes.LiteratureItem:
                        _Application.AddOrUpdateLiteratureItem(_Imported.ToObject<LiteratureItem>(), true);
                        break;

                    case DataTypes.Person:
                        // A received person replaces the one holding its ID (or is added), and
                        // keeps its own timestamp.
                        _Application.AddUpdatePerson(_Imported.ToObject<Person>(), true);
                        break;

                    case DataTypes.AwayPeriod:
                        _Application.SaveAwayPeriod(_Imported.ToObject<AwayPeriod>(), true);
                        break;

                    case DataTypes.EmergencyContact:
                        _Application.SaveEmergencyContact(_Imported.ToObject<EmergencyContact>(), true);
                        break;

                    case DataTypes.PublisherReport:
                        _Application.SavePublisherReport(_Imported.ToObject<PublisherReport>(), true);
                        break;

                    case DataTypes.CLMSchedule:
                        // A CLM schedule is upserted only when
                        // ExpiryRecordUpdater.IsMondayMidnight accepts its Date.
                        var _ConvertedCLMSchedule = _Imported.ToObject<CLMSchedule>();
                        // A rejected schedule is logged as skipped but adds nothing to the result
                        // string, so a caller that reads only the result does not see it. For
                        // example, if five schedules arrive and one Date is rejected, four are
                        // upserted and the result can stay empty.
                        if (ExpiryRecordUpdater.IsMondayMidnight(_ConvertedCLMSchedule.Date))
                            _Application.UpsertSchedule(_ConvertedCLMSchedule, true);
                        else
                            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, "aot3HUS1uUCxS3NsqeXysg", () => { return "Schedule not loaded because of an unexpected date: " + Newtonsoft.Json.JsonConvert.SerializeObject(_ConvertedCLMSchedule); }, false);
                        break;

                    case DataTypes.CLMAssignment:
                        _Application.UpsertAssignment(_Imported.ToObject<CLMAssignment>(), true);
                        break;

                    case DataTypes.LocalNeed:
                        _Application.SaveLocalNeed(_Imported.ToObject<LocalNeed>(), true);
                        break;

                    case DataTypes.WeekendMeetingSchedule:
                        // Weekend schedules follow the same rule, checked with
                        // ExpiryRecordUpdater.IsSaturdayMidnight. A rejected one is logged as
                        // skipped and does not appear in the result.
                        var _ConvertedWeekendMeetingSchedule = _Imported.ToObject<WeekendMeetingSchedule>();
                        if (ExpiryRecordUpdater.IsSaturdayMidnight(_ConvertedWeekendMeetingSchedule.Date))
                            _Application.SaveWeekendSchedule(_ConvertedWeekendMeetingSchedule, true);
                        else
                            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, "aot3HUS1uUCxS3NsqeXysg", () => { return "Schedule not loaded because of an unexpected date: " + Newtonsoft.Json.JsonConvert.SerializeObject(_ConvertedWeekendMeetingSchedule); }, false);
                        break;

                    // All three assignment types convert to Assignment and share one save method.
                    // This matches the shared Assignments collection on the replace path.
                    case DataTypes.AssignmentPublicTalk:
                    case DataTypes.AssignmentWeekend:
                    case DataTypes.AssignmentFieldService:
                        _Application.SaveAssignment(_Imported.ToObject<Assignment>(), true);
                        break;

                    case DataTypes.Duty:
                        _Application.SaveDuty(_Imported.ToObject<Duty>(), true);
                        break;

                    case DataTypes.FieldServiceLocation:
                        _Application.SaveFieldServiceLocation(_Imported.ToObject<FieldServiceLocation>(), true);
                        break;

                    case DataTypes.FieldServiceMeeting:
                        _Application.SaveFieldServiceMeeting(_Imported.ToObject<FieldServiceMeeting>(), true);
                        break;

                    case DataTypes.FieldServiceTemplate:
                        _Application.SaveFieldServiceTemplate(_Imported.ToObject<FieldServiceTemplate>(), true);
                        break;

                    case DataTypes.PublicWitnessingLocation:
                        _Application.SavePublicWitnessingLocation(_Imported.ToObject<PublicWitnessingLocation>(), true);
                        break;

                    case DataTypes.PublicWitnessingReservation:
                        // This save, like UpdateAssignment for territory assignments below, takes
                        // false as a third argument after true.
                        _Application.SavePublicWitnessingReservation(_Imported.ToObject<PublicWitnessingReservation>(), true, false);
                        break;

                    case DataTypes.PublicWitnessingTemplate:
                        _Application.SaveTemplate(_Imported.ToObject<PublicWitnessingTemplate>(), true);
                        break;

                    case DataTypes.MaintenanceTaskCategory:
                        // SaveCategory is called for territory categories as well. The compiler
                        // picks the overload by argument type: MaintenanceTaskCategory here,
                        // TerritoryCategory there.
                        _Application.SaveCategory(_Imported.ToObject<MaintenanceTaskCategory>(), true);
                        break;

                    case DataTypes.MaintenanceTask:
                        _Application.SaveTask(_Imported.ToObject<MaintenanceTask>(), true);
                        break;

                    case DataTypes.COVisitActivity:
                        _Application.SaveVisitActivity(_Imported.ToObject<COVisitActivity>(), true);
                        break;

                    case DataTypes.Schedule:
                        _Application.SaveSchedule(_Imported.ToObject<Schedule>(), true);
                        break;

                    case DataTypes.Role:
                        _Application.SaveRole(_Imported.ToObject<Role>(), true);
                        break;

                    case DataTypes.TerritoryAssignment:
                        // Territory assignments go through UpdateAssignment, a separate method
                        // from SaveAssignment, which is used for the meeting assignment types
                        // above.
                        _Application.UpdateAssignment(_Imported.ToObject<TerritoryAssignment>(), true, false);
                        break;

                    case DataTypes.TerritoryCampaign:
                        _Application.SaveCampaign(_Imported.ToObject<TerritoryCampaign>(), true);
                        break;

                    case DataTypes.TerritoryCategory:
                        // Same method name as for maintenance task categories above, resolved to
                        // the TerritoryCategory overload.
                        _Application.SaveCategory(_Imported.ToObject<TerritoryCategory>(), true);
                        break;

                    case DataTypes.TerritoryArea:
                        _Application.SaveArea(_Imported.ToObject<TerritoryArea>(), true);
                        break;

                    case DataTypes.TerritoryLabel:
                        _Application.SaveTerritoryLabel(_Imported.ToObject<TerritoryLabel>(), true);
                        break;

                    case DataTypes.UserTask:
                        _Application.SaveUserTask(_Imported.ToObject<UserTask>(), true);
                        break;

                    case DataTypes.EmailTemplate:
                        _Application.SaveEmailTemplate(_Imported.ToObject<EmailTemplate>(), true);
                        break;

                    default:
                        // Reached for a data type that has no case here and is not taken by the
                        // bulk path. The line is added once per token and names that token's
                        // position, so four tokens of such a type produce four lines with
                        // positions 0 to 3.
                        TheResult += $"esEwRpdScUydNOqjSxLhjw: Unexpected _DataType value ({_Position}): " + _DataType.ToString() + Environment.NewLine;
                        break;
                }
            }
            catch (JsonReaderException ex)
            {
                // Per-token handlers log the data type and the serialized exception without a
                // position. They then add both the message and the raw token text to the result.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "aot3HUS1uUCxS3NsqeXysg", () => { return $"{{\"DataType\":\"{_DataType}\",\"Error\":" + Newtonsoft.Json.JsonConvert.SerializeObject(ex) + "}"; }, false);
                TheResult += $"Could not process data type ('{_DataType}') because of a translation issue: " + ex + Environment.NewLine;
                // The raw JSON helps locate the failing token. It is empty when the failure came
                // before the token was read.
                TheResult += "Raw JSON Data: " + (_Imported == null ? string.Empty : _Imported.ToString()) + Environment.NewLine;
                // continue goes on to the next token, so the loop ends only after every token has
                // been tried.
                continue;
            }
            catch (JsonSerializationException ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "aot3HUS1uUCxS3NsqeXysg", () => { return $"{{\"DataType\":\"{_DataType}\",\"Error\":" + Newtonsoft.Json.JsonConvert.SerializeObject(ex) + "}"; }, false);
                TheResult += $"Could not process data type ('{_DataType}') because of a serialization issue: " + ex + Environment.NewLine;
                TheResult += "Raw JSON Data: " + (_Imported == null ? string.Empty : _Imported.ToString()) + Environment.NewLine;
                continue;
            }
            catch (Exception ex)
            {
                // Any other exception is reported the same way, including one thrown inside a
                // store method or by the null ID check above. A failing save therefore does not
                // stop the remaining tokens from being imported.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "aot3HUS1uUCxS3NsqeXysg", () => { return $"{{\"DataType\":\"{_DataType}\",\"Error\":" + Newtonsoft.Json.JsonConvert.SerializeObject(ex) + "}"; }, false);
                TheResult += $"Could not process data type ('{_DataType}') because of error: " + ex + Environment.NewLine;
                TheResult += "Raw JSON Data: " + (_Imported == null ? string.Empty : _Imported.ToString()) + Environment.NewLine;
                continue;
            }
        }

        #endregion

        // On the per-record path the result is empty only when no token produced a report.
        // Schedules skipped for their date are logged but add no lines here.
        return TheResult;
    }
}
