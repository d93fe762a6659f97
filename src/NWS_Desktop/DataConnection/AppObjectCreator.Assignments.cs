/*
 * Builds one person's assignment list for the app as an encrypted JSON string. Each assignment
 * whose type maps to a known app type becomes a dynamic object with short property names, filled
 * from lookups in the shared data object: language group, outgoing-talk congregation, talk
 * outline, and field service meeting and location. Assignments of unknown type are logged and left
 * out. The finished list is serialized with the class-level jsonSettings and passed to
 * CompressEncryptAppData with the key from AppPersonDataKey(personID).
 */
using Newtonsoft.Json;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using static NWS_Desktop.DataConnection.LogWriter;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        /// <summary>
        /// Returns "" when any exception is thrown, so callers must treat "" as failure. An empty
        /// assignments list still serializes to "[]" and is encrypted like any other list.
        /// </summary>
        public static string CreateAssignmentsObject(NWSDataObject _nwsDataObject, List<Assignment> assignments, string personID)
        {
            try
            {
                List<dynamic> classAssignments = [];

                foreach (Assignment assignment in assignments)
                {
                    // The app uses its own numbering of assignment types, and the result is what
                    // goes into tp; types that map to Unknown take the logging branch at the end
                    // of the loop instead.
                    int assignmentType = HelperMethods.ConvertAssignmentTypeToAssignmentTypeNWP(assignment.Type);

                    if (assignmentType != (int)AssignmentTypesNWP.Unknown)
                    {
                        // An ExpandoObject only gets the properties that are assigned, so optional
                        // fields such as lGN, pTN, ou or the territory IDs are missing from the
                        // JSON, rather than written as null, when they do not apply.
                        dynamic assignmentObject = new ExpandoObject();

                        // langGroup is null when no group matches the ID; it is still passed on to
                        // the title and weekend-date helpers below.
                        OtherGroup langGroup = _nwsDataObject.OtherGroupsList.FirstOrDefault(x => x.ID == assignment.LanguageGroupID);

                        assignmentObject.ID = assignment.ID.ToString();
                        assignmentObject.tp = assignmentType;
                        assignmentObject.pID = assignment.UserID.ToString();
                        assignmentObject.pN = _nwsDataObject.GetAssignmentName(assignment);

                        // Only a positive group ID gets a group name.
                        if (assignment.LanguageGroupID > 0)
                        {
                            assignmentObject.lGN = _nwsDataObject.GetOtherGroupName(assignment.LanguageGroupID);
                        }

                        assignmentObject.ti = _nwsDataObject.GetAssignmentNameLanguage(assignment.Type, langGroup);
                        // The numeric timestamp is read as a 14-digit yyyyMMddHHmmss text; the
                        // parse result is not checked, so text that does not match leaves
                        // parsedDateTime at DateTime.MinValue, and that is what t then carries.
                        DateTime.TryParseExact(assignment.Timestamp.ToString(), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDateTime);
                        // The quoted colons keep ':' as the separator whatever the culture's time
                        // separator is.
                        assignmentObject.t = parsedDateTime.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);

                        // Declared outside the away-talk branch so the weekend-date helper below
                        // also receives it; it stays null for every other type.
                        PublicSpeakerCongregation pscObj = null;

                        if (assignment.Type == AssignmentTypes.AwayPublicTalk)
                        {
                            string pNotes = "";

                            pscObj = _nwsDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x => x.ID == assignment.OutgoingTalkCongregationID);

                            if (pscObj != null)
                            {

                                assignmentObject.aCN = pscObj.Name;

                                // When the assignment falls in the year the congregation stores as
                                // NextYear, that year's weekend meeting time is used; otherwise
                                // the current time is used.
                                if (assignment.Date.Year == pscObj.NextYear)
                                {
                                    assignmentObject.aCMT = pscObj.WeekendMeetingTimeNextYear.ToString(_nwsDataObject.Settings.TimeFormat);
                                }
                                else
                                {
                                    assignmentObject.aCMT = pscObj.WeekendMeetingTime.ToString(_nwsDataObject.Settings.TimeFormat);
                                }

                                assignmentObject.aCMA = pscObj.KingdomHallAddress;
                                assignmentObject.aCCN = pscObj.PTCFirstName + " " + pscObj.PTCLastName;
                                assignmentObject.aCCP = pscObj.PTCPhone;
                                assignmentObject.aCCE = pscObj.PTCEmail;

                                pNotes += pscObj.Notes;
                            }
                            else
                            {
                                // With no matching congregation record, only the free-text
                                // congregation name is sent, without time, address or contact
                                // details.
                                assignmentObject.aCN = assignment.OtherCongregationName;
                            }

                            // Congregation notes come first and assignment notes follow on a new
                            // line; if the congregation has no notes, the assignment notes stand
                            // alone.
                            if (!string.IsNullOrWhiteSpace(assignment.Notes))
                            {
                                if (string.IsNullOrWhiteSpace(pNotes))
                                {
                                    pNotes += assignment.Notes;
                                }
                                else
                                {
                                    pNotes = pNotes + Environment.NewLine + assignment.Notes;
                                }
                            }

                            if (!string.IsNullOrWhiteSpace(pNotes))
                            {
                                assignmentObject.pTN = pNotes;
                            }
                        }

                        // Only a known outline number produces ou, written as the number, " - "
                        // and the outline title, e.g. "25 - " followed by the title. This check
                        // applies to every assignment type.
                        if (_nwsDataObject.CongregationLanguageOutlines.FirstOrDefault(x => x.Number == assignment.OutlineNumber) != null)
                        {
                            assignmentObject.ou = assignment.OutlineNumber.ToString() + " - "
                            + _nwsDataObject.CongregationLanguageOutlines.FirstOrDefault(x => x.Number == assignment.OutlineNumber).Title;
                        }

                        // These two types take their date from the field service meeting record,
                        // not from the weekend-date helper.
                        if (assignment.Type == AssignmentTypes.FieldServiceConductor || assignment.Type == AssignmentTypes.CustomFieldService)
                        {
                            FieldServiceMeeting fsObj = _nwsDataObject.FieldServiceMeetingsList.FirstOrDefault(x => x.ID == assignment.FieldServiceMeetingID);

                            // Each field service meeting is a dated record, so it is always sent.
                            // If the meeting is not found, the entry carries no date, notes or
                            // location.
                            if (fsObj != null)
                            {
                                assignmentObject.d = fsObj.DateAndTime.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                                assignmentObject.o = fsObj.Notes;

                                string loc = "";
                                FieldServiceLocation fsLoc = _nwsDataObject.FieldServiceLocationsList.FirstOrDefault(x => x.ID == fsObj.LocationID);

                                if (fsLoc != null)
                                {
                                    // The location text is the name alone when the address is
                                    // empty, otherwise the name and address on two lines; a
                                    // missing location leaves l empty.
                                    loc = fsLoc.Address != "" ? fsLoc.Name + Environment.NewLine + fsLoc.Address : fsLoc.Name;
                                }

                                assignmentObject.l = loc;

                                // Up to three territories are sent, each only when its ID is
                                // positive.
                                if (fsObj.TerritoryID1 > 0)
                                {
                                    assignmentObject.t1ID = fsObj.TerritoryID1.ToString();
                                }

                                if (fsObj.TerritoryID2 > 0)
                                {
                                    assignmentObject.t2ID = fsObj.TerritoryID2.ToString();
                                }

                                if (fsObj.TerritoryID3 > 0)
                                {
                                    assignmentObject.t3ID = fsObj.TerritoryID3.ToString();
                                }
                            }
                        }
                        else
                        {
                            // All other types pass the assignment date, language group and any
                            // outgoing-talk congregation to the helper, and its result is sent as
                            // d.
                            DateTime weekendDate = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, _nwsDataObject, langGroup, pscObj);

                            assignmentObject.d = weekendDate.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                        }

                        classAssignments.Add(assignmentObject);
                    }
                    else
                    {
                        // The log records date, type and expiry so the skipped entry can be found;
                        // the loop then continues with the next assignment.
                        LogWriter.WriteErrorLog("Send App Data - CreateAssignmentObject() - Unknown Assignment. Date: "
                                                + assignment.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + ", Type: " + assignment.Type.ToString()
                                                + ", ExpiryDate: " + assignment.ExpiryDate.ToString());
                    }
                }

                // Each person's payload is encrypted with that person's own key.
                return CompressEncryptAppData(JsonConvert.SerializeObject(classAssignments, jsonSettings), _nwsDataObject.AppPersonDataKey(personID));
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog("Error AppConnector() - CreateAssignmentObject: " + ex.ToString());
                return "";
            }
        }
    }
}
