/*
 * Builds the encrypted payload of midweek meeting (CLM) assignments sent to the app for one
 * person. Each assignment becomes a dynamic record with short keys for names, dates, part title,
 * type, time limit and description. Names, titles and schedule data are looked up through the data
 * object. The list is serialized to JSON once, then passed with the key from
 * AppPersonDataKey(personID) to CompressEncryptAppData. Any exception is logged and yields an
 * empty string rather than partial output.
 */
using ImageResizer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Runtime;
using System.Security.Cryptography;
using System.Windows;
using WPFCalendar;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        public static string CreateCLMAssignmentsObject(NWSDataObject _nwsDataObject, List<CLMAssignment> cLMAssignments, string personID)
        {
            try
            {
                // ExpandoObject records serialize only the keys actually assigned, so every
                // optional field skipped below is absent from the JSON rather than null.
                List<dynamic> outgoingRecords = new();
                foreach (var item in cLMAssignments)
                {
                    dynamic outgoingRecord = new System.Dynamic.ExpandoObject();

                    // FirstOrDefault leaves otherGroup null when no group has this ID; that null
                    // is still passed on to the meeting-date conversion.
                    OtherGroup otherGroup = _nwsDataObject.OtherGroupsList.FirstOrDefault(x => x.ID == item.LanguageGroupID);

                    outgoingRecord.ID = item.ID.ToString();
                    outgoingRecord.pID = item.PersonID.ToString();
                    // For an assistant part, pN holds the person on the partner part type and aN
                    // holds the person on this part, both resolved by date, part type, school and
                    // language group.
                    if (HelperMethods.IsSchoolAssistant(item.PartType))
                    {
                        outgoingRecord.pN = _nwsDataObject.GetCLMAssignmentPersonName(item.Date, HelperMethods.GetPartnerCLMPartType(item.PartType), item.School, item.LanguageGroupID, NameFormats.DisplayName, _nwsDataObject.CongregationApp.AppShowContactDetailsOnCLM);
                        outgoingRecord.aN = _nwsDataObject.GetCLMAssignmentPersonName(item.Date, item.PartType, item.School, item.LanguageGroupID, NameFormats.DisplayName, _nwsDataObject.CongregationApp.AppShowContactDetailsOnCLM);
                    }
                    else
                    {
                        // For other parts, pN comes straight from the assignment's PersonID, and
                        // aN is added only when a partner part has a non-blank name.
                        outgoingRecord.pN = _nwsDataObject.GetPersonName(item.PersonID, NameFormats.DisplayName, "", false);
                        string partnerName = _nwsDataObject.GetCLMAssignmentPersonName(item.Date, HelperMethods.GetPartnerCLMPartType(item.PartType), item.School, item.LanguageGroupID, NameFormats.DisplayName, _nwsDataObject.CongregationApp.AppShowContactDetailsOnCLM);
                        if (!string.IsNullOrWhiteSpace(partnerName))
                        {
                            outgoingRecord.aN = partnerName;
                        }
                    }
                    // The TryParseExact result is ignored: if Timestamp's digits are not in
                    // yyyyMMddHHmmss form, tvDate stays DateTime.MinValue and t becomes 0001-01-01
                    // 00:00:00.
                    DateTime.TryParseExact(item.Timestamp.ToString(), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime tvDate);
                    outgoingRecord.t = tvDate.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                    // item.Date is a week's Monday; it is turned into that group's midweek meeting
                    // date and time before formatting.
                    outgoingRecord.d = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(item.Date, _nwsDataObject, otherGroup, 0).ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                    // The group name is sent only for a positive LanguageGroupID.
                    if (item.LanguageGroupID > 0)
                    {
                        outgoingRecord.lGN = _nwsDataObject.GetOtherGroupName(item.LanguageGroupID);
                    }
                    outgoingRecord.ti = _nwsDataObject.GetCLMPartTitle(item.Date, item.PartType, item.LanguageGroupID);
                    outgoingRecord.tp = HelperMethods.ConvertAssignmentTypeToAssignmentTypeNWP(AssignmentTypes.LocalPublicTalk, true);
                    outgoingRecord.aTP = (int)item.PartType;
                    // School 0 leaves the s key out of the record.
                    if (item.School != 0)
                    {
                        outgoingRecord.s = item.School;
                    }

                    //Get Master Description
                    string masterDescription = _nwsDataObject.GetCLMPartDescription(item.Date, item.PartType, item.LanguageGroupID);

                    // The schedule must match on calendar date only, ignoring time of day, and on
                    // the same language group; with no match, neither chairman notes nor a time
                    // limit are added.
                    var currentSchedule = _nwsDataObject.CLMSchedulesList.FirstOrDefault(x => x.Date.Date == item.Date.Date && x.LanguageGroupID == item.LanguageGroupID);
                    if (currentSchedule != null)
                    {
                        //Append Chairman Notes
                        if (item.PartType == PartTypes.Chairman && !string.IsNullOrWhiteSpace(currentSchedule.ChairmanNotes))
                        {
                            // The newline is added only when the description already has text, so
                            // notes on an empty description carry no leading blank line.
                            if (string.IsNullOrWhiteSpace(masterDescription))
                            {
                                masterDescription += currentSchedule.ChairmanNotes;
                            }
                            else
                            {
                                masterDescription += Environment.NewLine + currentSchedule.ChairmanNotes;
                            }
                        }

                        //Append part time limit when available
                        if (item.PartType == PartTypes.TreasuresTalk && currentSchedule.TreasuresTalkLength != 0)
                        {
                            outgoingRecord.pTi = currentSchedule.TreasuresTalkLength;
                        }
                        else if (item.PartType == PartTypes.SpiritualGems && currentSchedule.SpiritualGemsLength != 0)
                        {
                            outgoingRecord.pTi = currentSchedule.SpiritualGemsLength;
                        }
                        else if (item.PartType == PartTypes.Living1 && currentSchedule.Living1Length != 0)
                        {
                            outgoingRecord.pTi = currentSchedule.Living1Length;
                        }
                        else if (item.PartType == PartTypes.Living2 && currentSchedule.Living2Length != 0)
                        {
                            outgoingRecord.pTi = currentSchedule.Living2Length;
                        }
                        else if (item.PartType == PartTypes.Living3 && currentSchedule.Living3Length != 0)
                        {
                            outgoingRecord.pTi = currentSchedule.Living3Length;
                        }
                        else if (item.PartType == PartTypes.CBS && currentSchedule.CBSLength != 0)
                        {
                            outgoingRecord.pTi = currentSchedule.CBSLength;
                        }
                    }

                    //Description
                    outgoingRecord.des = masterDescription;

                    outgoingRecords.Add(outgoingRecord);
                }

                // The whole list is serialized in one call with the shared jsonSettings before
                // compression and encryption.
                return CompressEncryptAppData(JsonConvert.SerializeObject(outgoingRecords, jsonSettings), _nwsDataObject.AppPersonDataKey(personID));
            }
            catch (Exception ex)
            {
                // Any failure, including one in a lookup or in encryption, is logged with the full
                // exception text.
                LogWriter.WriteErrorLog("Error AppConnector() - CreateCLMAssignmentObject: " + ex.ToString());
                // Callers get an empty string instead of an exception, so they must check for it.
                return "";
            }
        }
    }
}
