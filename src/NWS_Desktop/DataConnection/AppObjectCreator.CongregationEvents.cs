/*
 * Builds the encrypted congregation events payload for the app. For each language group, it picks
 * that group's events that have a start date and either started within the last six days or have
 * not yet ended, and turns each one into a dynamic object with short keys. The list is serialized
 * with jsonSettings and passed to CompressEncryptAppData with the congregation data key. The
 * method returns a (data, error) tuple: on success error is empty, and on any exception data is
 * empty and error carries the exception text.
 */
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;

namespace NWS_Desktop.DataConnection
{
    public static partial class AppObjectCreator
    {
        #region Congregation Events
        public static (string data, string error) CreateCongregationEventsObject(NWSDataObject _nwsDataObject)
        {
            try
            {
                List<dynamic> congregationEventAppData = new List<dynamic>();

                foreach (var languageGroup in _nwsDataObject.LanguageGroupsAnyMeeting.ToList())
                {
                    // An event is included once for each language group whose ID equals its
                    // LanguageGroupID. The cutoff uses DateTime.Now including the time of day. For
                    // example, an event that started seven days ago passes only if it has an
                    // EndDate later than now.
                    foreach (var congregationEvent in _nwsDataObject.CongregationEventsList.Where(x => languageGroup.ID == x.LanguageGroupID && x.StartDate != null &&
                       (x.StartDate >= DateTime.Now.AddDays(-6) || (x.EndDate != null && x.EndDate > DateTime.Now))).ToList())
                    {
                        dynamic item = new System.Dynamic.ExpandoObject();

                        item.ID = congregationEvent.ID.ToString();
                        item.tp = (int)congregationEvent.Type;

                        if (!string.IsNullOrWhiteSpace(congregationEvent.Description))
                        {
                            item.des = congregationEvent.Description;
                        }

                        string tempTitle = congregationEvent.Name;

                        // Only one grouping is used, in this order: language group, then other
                        // group, then field service group. Both other and field service groups
                        // write gID. When the group is found, the title gets the group's name as a
                        // prefix, for example "GroupName: EventName".
                        if (congregationEvent.LanguageGroupID > 0)
                        {
                            item.lGID = congregationEvent.LanguageGroupID.ToString();

                            // The language group name is looked up in OtherGroupsList, not in a
                            // separate language group list.
                            OtherGroup lGroup = _nwsDataObject.OtherGroupsList.FirstOrDefault(x => x.ID == congregationEvent.LanguageGroupID);
                            if (lGroup != null)
                            {
                                tempTitle = lGroup.Name + ": " + tempTitle;
                            }
                        }
                        else if (congregationEvent.OtherGroupID > 0)
                        {
                            item.gID = congregationEvent.OtherGroupID.ToString();

                            OtherGroup oGroup = _nwsDataObject.OtherGroupsList.FirstOrDefault(x => x.ID == congregationEvent.OtherGroupID);
                            if (oGroup != null)
                            {
                                tempTitle = oGroup.Name + ": " + tempTitle;
                            }
                        }
                        else if (congregationEvent.FieldServiceGroupID > 0)
                        {
                            item.gID = congregationEvent.FieldServiceGroupID.ToString();

                            FieldServiceGroup fGroup = _nwsDataObject.FieldServiceGroupsList.FirstOrDefault(x => x.ID == congregationEvent.FieldServiceGroupID);
                            if (fGroup != null)
                            {
                                tempTitle = fGroup.Name + ": " + tempTitle;
                            }
                        }

                        // If the name is blank and no group prefix was added, ti is left off the
                        // object.
                        if (!string.IsNullOrWhiteSpace(tempTitle))
                        {
                            item.ti = tempTitle;
                        }

                        DateTime parsedTimestamp;
                        // The timestamp's digits are read as yyyyMMddHHmmss and rewritten with
                        // dashes and colons. The return value is ignored, so if parsing fails,
                        // parsedTimestamp is DateTime.MinValue and that value is sent.
                        DateTime.TryParseExact(congregationEvent.Timestamp.ToString(), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedTimestamp);
                        item.t = parsedTimestamp.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);

                        item.sD = congregationEvent.StartDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                        item.eD = congregationEvent.StartDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

                        if (congregationEvent.EndDate != null)
                        {
                            item.eD = congregationEvent.EndDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                        }

                        // Times are written with their full date part, not just hours and minutes.
                        if (congregationEvent.StartTime != null)
                        {
                            item.sTi = congregationEvent.StartTime.Value.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                        }

                        if (congregationEvent.EndTime != null)
                        {
                            item.eTi = congregationEvent.EndTime.Value.ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
                        }

                        item.l = HelperMethods.CreateLink(congregationEvent.Link);

                        // Only type 0 events carry the CO visit data. The Any check keeps CO off
                        // the object when no activities reference this event.
                        if (congregationEvent.Type == 0)
                        {
                            if (_nwsDataObject.COVisitActivitiesList.Any(x => x.EventID == congregationEvent.ID))
                            {
                                item.CO = CreateCOVisitActivitiesObject(_nwsDataObject, congregationEvent.ID);
                            }

                            if (!string.IsNullOrWhiteSpace(congregationEvent.COName))
                            {
                                item.CON = congregationEvent.COName;
                            }
                        }

                        congregationEventAppData.Add(item);
                    }
                }

                string jsonString = JsonConvert.SerializeObject(congregationEventAppData, jsonSettings);

                // The JSON text is handed to the compress-and-encrypt step with
                // AppCongregationDataKey, and that result is what gets returned as data.
                string compressedValue = CompressEncryptAppData(jsonString, _nwsDataObject.AppCongregationDataKey);

                return (
                    compressedValue,
                    ""
                    );
            }
            catch (Exception ex)
            {
                // ex.ToString() includes the exception type and stack trace, not only the message.
                return ("", "Error CreateCongregationEventObject: " + ex.ToString());
            }
        }
        #endregion
    }
}
