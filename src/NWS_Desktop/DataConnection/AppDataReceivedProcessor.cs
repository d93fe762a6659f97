/*
 * Turns items sent in from a mobile app into desktop records: meeting attendance counts, new
 * territory addresses, publisher reports, away periods, and territory, literature and hospitality
 * requests. Each public method takes the congregation view model and one received item and reads
 * its DataID and Data strings, which hold a pipe-separated key, an ampersand-separated count list
 * or a JSON object. It then checks the fields it needs and either queues a new record on the view
 * model or builds an error reply. Attendance, addresses and reports are queued through
 * AddReceivedRecord; the other kinds go straight into the view model's Received lists. Each method
 * returns a string and does not let exceptions escape: a confirmation label, the localized Error
 * word plus an ErrorsEnum number, or a dump of DataID, Data and the exception text.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;
using System;
using System.Dynamic;
using System.Linq;
using System.Security.Cryptography;
using System.Globalization;
using NWS_Desktop.Properties;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Holds no state; each method works only on the view model and the item passed in, so the
    /// methods can be called in any order.
    /// </summary>
    public static class AppDataReceivedProcessor
    {
        /// <summary>True when the received record has the field with a value that is not blank.</summary>
        private static bool HasValue(object record, string name) => HelperMethods.HasProperty(record, name) && !string.IsNullOrWhiteSpace(Convert.ToString(((System.Collections.Generic.IDictionary<string, object>)record)[name], CultureInfo.InvariantCulture));

        /// <summary>
        /// Handles a midweek attendance report: DataID carries the report week's Monday and the
        /// language group, and Data carries one to three counts. The Monday becomes the
        /// congregation's actual meeting date. The counts go into the week-of-month slots of a
        /// record dated to the first of that month and keyed by language group.
        /// </summary>
        public static string CreateReceivedMidweekMeetingAttendance(CongregationDataViewModel _nwsDataObject, AppDataToReceive appDataToReceive)
        {
            string retMsg;
            MeetingAttendanceRecord newMA;
            int appWeek;

            try
            {
                // Stays MinValue when DataID has no pipe or the date fails to parse, because
                // TryParseExact writes MinValue on failure; the MinValue check further down then
                // rejects the item.
                DateTime mondayDateofReportWeek = DateTime.MinValue;
                // -2 survives only when DataID has no second part; if a second part is there but
                // is not a number, int.TryParse writes 0 here instead.
                int languageGroupID = -2;
                string[] arr1 = appDataToReceive.DataID.Split('|');
                if (arr1.Length > 1)
                {
                    //get week and lang grp
                    string mondayDate = arr1[0];
                    // Both layouts are passed to TryParseExact together, so the date part may be
                    // in either one.
                    string[] formatsShort = new[] { "yyMd", Constants.ServerUniversalShortString };
                    DateTime.TryParseExact(mondayDate, formatsShort, CultureInfo.InvariantCulture, DateTimeStyles.None, out mondayDateofReportWeek);
                    int.TryParse(arr1[1], out languageGroupID);
                }

                int numInPersonAttendees = 0;
                int numOnlineAttendees = 0;
                int numCustomAttendees = 0;
                // Data is "inPerson&online&custom", "inPerson&second" or a single number. With one
                // part, or with four or more parts where the whole string then fails to parse,
                // only the in-person count is read. Any part that fails to parse stays 0.
                string[] arr = appDataToReceive.Data.Split('&');
                if (arr.Length == 3)
                {
                    int.TryParse(arr[0], out numInPersonAttendees);
                    int.TryParse(arr[1], out numOnlineAttendees);
                    int.TryParse(arr[2], out numCustomAttendees);
                }
                else if (arr.Length == 2)
                {
                    // With two parts, the second is the online count when the congregation shows
                    // online attendance and the custom count otherwise. For example, "45&12" gives
                    // in-person 45 and either online 12 or custom 12.
                    int.TryParse(arr[0], out numInPersonAttendees);
                    if (_nwsDataObject.Congregation.ShowMeetingAttendanceOnline)
                        int.TryParse(arr[1], out numOnlineAttendees);
                    else
                        int.TryParse(arr[1], out numCustomAttendees);
                }
                else
                    int.TryParse(appDataToReceive.Data, out numInPersonAttendees);
                
                // A parsed date and at least one positive count are both required, and each
                // failure returns the same ErrorsEnum code. Counts that are all zero or negative
                // fail here.
                if (mondayDateofReportWeek != DateTime.MinValue)
                    if (numInPersonAttendees > 0 || numOnlineAttendees > 0 || numCustomAttendees > 0)
                    {
                        // The language group ID is passed along. The week slot and the reply both
                        // use the resulting meeting date and time, not the Monday.
                        DateTime actualDateofReportWeek = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(mondayDateofReportWeek, _nwsDataObject, null, languageGroupID);
                        appWeek = HelperMethods.GetWeekOfMonth(actualDateofReportWeek);

                        // Date is set to the first day of the meeting's month, so a meeting on the
                        // 14th produces a record dated the 1st of that month; the week number then
                        // chooses the slot.
                        newMA = new MeetingAttendanceRecord() { Date = new DateTime(actualDateofReportWeek.Year, actualDateofReportWeek.Month, 1), LanguageGroupID = languageGroupID };

                        // Only week numbers 1 to 5 fill a slot; any other value leaves every
                        // in-person slot unset, yet the reply still reports the count.
                        if (appWeek == 1) newMA.Week1Midweek = numInPersonAttendees;
                        if (appWeek == 2) newMA.Week2Midweek = numInPersonAttendees;
                        if (appWeek == 3) newMA.Week3Midweek = numInPersonAttendees;
                        if (appWeek == 4) newMA.Week4Midweek = numInPersonAttendees;
                        if (appWeek == 5) newMA.Week5Midweek = numInPersonAttendees;
                        
                        // The reply begins with the meeting date and time in the user's formats
                        // and the in-person count, e.g. "<date> <time>, 45"; the online and custom
                        // parts are appended below.
                        retMsg = actualDateofReportWeek.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + actualDateofReportWeek.ToString(_nwsDataObject.Settings.TimeFormatShort) + ", " + numInPersonAttendees.ToString(); //send back as this confirms the save.

                        // Online and custom slots, and their parts of the reply, are filled only
                        // for positive counts, so the reply lists only the kinds that were sent.
                        if (numOnlineAttendees > 0)
                        {
                            if (appWeek == 1) newMA.Week1MidweekOnline = numOnlineAttendees;
                            if (appWeek == 2) newMA.Week2MidweekOnline = numOnlineAttendees;
                            if (appWeek == 3) newMA.Week3MidweekOnline = numOnlineAttendees;
                            if (appWeek == 4) newMA.Week4MidweekOnline = numOnlineAttendees;
                            if (appWeek == 5) newMA.Week5MidweekOnline = numOnlineAttendees;
                            retMsg += ", " + numOnlineAttendees.ToString() + "  (" + _nwsDataObject.ProgramUI.Online + ")";
                        }
                        if (numCustomAttendees > 0)
                        {
                            if (appWeek == 1) newMA.Week1MidweekCustom = numCustomAttendees;
                            if (appWeek == 2) newMA.Week2MidweekCustom = numCustomAttendees;
                            if (appWeek == 3) newMA.Week3MidweekCustom = numCustomAttendees;
                            if (appWeek == 4) newMA.Week4MidweekCustom = numCustomAttendees;
                            if (appWeek == 5) newMA.Week5MidweekCustom = numCustomAttendees;
                            retMsg += ", " + numCustomAttendees.ToString() + "  (" + _nwsDataObject.Congregation.MeetingAttendanceCustomName + ")";
                        }

                        // The confirmation built above is returned only if this call succeeds; a
                        // throw here replaces retMsg with the exception text.
                        _nwsDataObject.AddReceivedRecord(DataChangeTypes.MidweekMeetingAttendance, newMA);
                    }
                    else
                        retMsg = _nwsDataObject.ProgramUI.Error + ": " + ((int)ErrorsEnum.ReceivedMeetingAttendanceDidNotExistOrLess6).ToString();
                else
                    retMsg = _nwsDataObject.ProgramUI.Error + ": " + ((int)ErrorsEnum.ReceivedMeetingAttendanceDidNotExistOrLess6).ToString();
            }
            catch (Exception e)
            {
                // Any exception ends here, including one from Split on a null DataID or Data. The
                // caller gets DataID, Data and the full exception text as the reply instead of an
                // exception.
                retMsg = "DataID: " + appDataToReceive.DataID + " Data: " + appDataToReceive.Data + Environment.NewLine + e.ToString();
            }
            return retMsg;
        }

        /// <summary>
        /// Follows the same steps as the midweek method, but the date in DataID is the weekend
        /// report week's Saturday. It is turned into the congregation's weekend meeting date, and
        /// the counts go into the Weekend slots under the weekend change type.
        /// </summary>
        public static string CreateReceivedWeekendMeetingAttendance(CongregationDataViewModel _nwsDataObject, AppDataToReceive appDataToReceive)
        {
            string retMsg;
            MeetingAttendanceRecord newMA;
            int appWeek;

            try
            {
                DateTime saturdayDateofReportWeek = DateTime.MinValue;
                int languageGroupID = -2;
                string[] arr1 = appDataToReceive.DataID.Split('|');
                if (arr1.Length > 1)
                {
                    //get week and lang grp
                    string mondayDate = arr1[0];
                    string[] formatsShort = new[] { "yyMd", Constants.ServerUniversalShortString };
                    // The parsed value goes into the Saturday variable despite the local name; the
                    // two formats and the MinValue-on-failure rule match the midweek method.
                    DateTime.TryParseExact(mondayDate, formatsShort, CultureInfo.InvariantCulture, DateTimeStyles.None, out saturdayDateofReportWeek);
                    int.TryParse(arr1[1], out languageGroupID);
                }

                int numInPersonAttendees = 0;
                int numOnlineAttendees = 0;
                int numCustomAttendees = 0;
                string[] arr = appDataToReceive.Data.Split('&');
                if (arr.Length == 3)
                {
                    int.TryParse(arr[0], out numInPersonAttendees);
                    int.TryParse(arr[1], out numOnlineAttendees);
                    int.TryParse(arr[2], out numCustomAttendees);
                }
                else if (arr.Length == 2)
                {
                    int.TryParse(arr[0], out numInPersonAttendees);
                    if (_nwsDataObject.Congregation.ShowMeetingAttendanceOnline)
                        int.TryParse(arr[1], out numOnlineAttendees);
                    else
                        int.TryParse(arr[1], out numCustomAttendees);
                }
                else
                    int.TryParse(appDataToReceive.Data, out numInPersonAttendees);

                // Needs a parsed date plus a positive in-person or online count. A report whose
                // only positive count is custom gets the error reply, although a custom count that
                // arrives with the others is stored below.
                if (saturdayDateofReportWeek != DateTime.MinValue)
                    if (numInPersonAttendees > 0 || numOnlineAttendees > 0)
                    {
                        // Both the week slot and the reply use the converted meeting date, not the
                        // raw Saturday.
                        DateTime actualDateofReportWeek = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(saturdayDateofReportWeek, _nwsDataObject, null, null, languageGroupID, true);
                        appWeek = HelperMethods.GetWeekOfMonth(actualDateofReportWeek);


                        // Uses the same first-of-month Date and language group keying as the
                        // midweek record.
                        newMA = new MeetingAttendanceRecord() { Date = new DateTime(actualDateofReportWeek.Year, actualDateofReportWeek.Month, 1), LanguageGroupID = languageGroupID };

                        // Only week numbers 1 to 5 fill a slot; any other value leaves all
                        // in-person weekend slots unset.
                        if (appWeek == 1) newMA.Week1Weekend = numInPersonAttendees;
                        if (appWeek == 2) newMA.Week2Weekend = numInPersonAttendees;
                        if (appWeek == 3) newMA.Week3Weekend = numInPersonAttendees;
                        if (appWeek == 4) newMA.Week4Weekend = numInPersonAttendees;
                        if (appWeek == 5) newMA.Week5Weekend = numInPersonAttendees;

                        // The reply starts with the meeting date, time and in-person count; the
                        // online and custom parts are appended only when positive.
                        retMsg = actualDateofReportWeek.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + actualDateofReportWeek.ToString(_nwsDataObject.Settings.TimeFormatShort) + ", " + numInPersonAttendees.ToString(); //send back as this confirms the save.

                        if (numOnlineAttendees > 0)
                        {
                            if (appWeek == 1) newMA.Week1WeekendOnline = numOnlineAttendees;
                            if (appWeek == 2) newMA.Week2WeekendOnline = numOnlineAttendees;
                            if (appWeek == 3) newMA.Week3WeekendOnline = numOnlineAttendees;
                            if (appWeek == 4) newMA.Week4WeekendOnline = numOnlineAttendees;
                            if (appWeek == 5) newMA.Week5WeekendOnline = numOnlineAttendees;
                            retMsg += ", " + numOnlineAttendees.ToString() + "  (" + _nwsDataObject.ProgramUI.Online + ")";
                        }
                        if (numCustomAttendees > 0)
                        {
                            if (appWeek == 1) newMA.Week1WeekendCustom = numCustomAttendees;
                            if (appWeek == 2) newMA.Week2WeekendCustom = numCustomAttendees;
                            if (appWeek == 3) newMA.Week3WeekendCustom = numCustomAttendees;
                            if (appWeek == 4) newMA.Week4WeekendCustom = numCustomAttendees;
                            if (appWeek == 5) newMA.Week5WeekendCustom = numCustomAttendees;
                            retMsg += ", " + numCustomAttendees.ToString() + "  (" + _nwsDataObject.Congregation.MeetingAttendanceCustomName + ")";
                        }

                        // The record is queued under the weekend change type; a throw here sends
                        // the item to the catch reply below.
                        _nwsDataObject.AddReceivedRecord(DataChangeTypes.WeekendMeetingAttendance, newMA);
                    }
                    else
                        retMsg = _nwsDataObject.ProgramUI.Error + ": " + ((int)ErrorsEnum.ReceivedMeetingAttendanceDidNotExistOrLess6).ToString();
                else
                    retMsg = _nwsDataObject.ProgramUI.Error + ": " + ((int)ErrorsEnum.ReceivedMeetingAttendanceDidNotExistOrLess6).ToString();
            }
            catch (Exception e)
            {
                // The caller receives DataID, Data and the exception text in place of a
                // confirmation.
                retMsg = "DataID: " + appDataToReceive.DataID + " Data: " + appDataToReceive.Data + Environment.NewLine + e.ToString();
            }
            return retMsg;
        }
        
        /// <summary>
        /// Reads a new address entered in the app and sent as a JSON object, and queues it for the
        /// territory it names. The territory ID must be positive and found in TerritoriesList;
        /// otherwise the reply is the DataID-incorrect error.
        /// </summary>
        public static string CreateReceivedNewAddress(CongregationDataViewModel _nwsDataObject, AppDataToReceive appDataToReceive)
        {
            string retMsg;
            try
            {
                int territoryID = 0;
                int addressType = 0;

                // Reading a member of an ExpandoObject that the JSON lacks throws a runtime binder
                // exception. So territoryID, addressType, number, message, street, suburb and
                // notes must all be present, or the catch reply is returned.
                dynamic rawAddress = JsonConvert.DeserializeObject<ExpandoObject>(appDataToReceive.Data);

                // Going through ToString lets the ID arrive as a JSON number or a string. A null
                // value throws on ToString, and non-numeric text leaves 0, which the territory
                // check then rejects.
                int.TryParse(rawAddress.territoryID.ToString(), out territoryID);
                int.TryParse(rawAddress.addressType.ToString(), out addressType);
                string number = rawAddress.number;
                string message = rawAddress.message;
                string street = rawAddress.street;
                string suburb = rawAddress.suburb;
                string notes = rawAddress.notes;
                double lat = 0;
                double lng = 0;

                // Coordinates are optional; an absent or blank field, or text that double.TryParse
                // rejects, leaves 0.
                if (HasValue(rawAddress, "latitude"))
                    double.TryParse(rawAddress.latitude.ToString(), out lat);
                if (HasValue(rawAddress, "longitude"))
                    double.TryParse(rawAddress.longitude.ToString(), out lng);

                // A positive ID that matches no territory in the list is rejected just like 0.
                if (territoryID > 0 && _nwsDataObject.TerritoriesList.Any(n => n.ID == territoryID))
                {


                    // Status starts at 0, and NotesFromPublisher gets the localized
                    // new-from-publisher label while the publisher's own text goes to Notes. Trim
                    // throws on a null number, street, suburb or notes, which leads to the catch
                    // reply.
                    TerritoryAddress newAd = new TerritoryAddress()
                    {
                        ID = _nwsDataObject.GenerateUniqueAddressId(),
                        TerritoryID = territoryID,
                        AddressType = addressType,
                        Status = 0,
                        NotesFromPublisher = _nwsDataObject.ProgramUI.NewFromPublisher,
                        PersonID = appDataToReceive.PersonID,
                        Number = number.Trim(),
                        Street = street.Trim(),
                        
                        Suburb = suburb.Trim(),

                        
                        Latitude = lat,
                        Longitude = lng,
                        Notes = notes.Trim(),
                    };

                    // The new address is queued under the new-address change type before the reply
                    // is built.
                    _nwsDataObject.AddReceivedRecord(DataChangeTypes.TerritoryNewAddress, newAd);

                    // The reply names the territory (code and number), not a plain confirmation.
                    retMsg = _nwsDataObject.GetTerritoryCodeAndName(newAd.TerritoryID, null);
                }
                else
                    retMsg = _nwsDataObject.ProgramUI.Error + ": " + ((int)ErrorsEnum.ReceivedmessageDataIDIncorrect).ToString();
            }
            catch (Exception e)
            {
                // Any failure in parsing or in building the address is reported back with the raw
                // DataID and Data.
                retMsg = "DataID: " + appDataToReceive.DataID + " Data: " + appDataToReceive.Data + Environment.NewLine + e.ToString();
            }
            return retMsg;
        }

        /// <summary>
        /// Reads a monthly publisher report from JSON and queues it for import after an access
        /// check. The id field must parse to a positive person ID. The date field is tried in the
        /// short and then the long server format, and the other fields are optional.
        /// </summary>
        public static string CreateReceivedPublisherReport(CongregationDataViewModel _nwsDataObject, AppDataToReceive appDataToReceive)
        {
            string retMsg;
            try
            {
                //Past to object
                dynamic report = JsonConvert.DeserializeObject<ExpandoObject>(appDataToReceive.Data);

                    // Each optional field starts as not given: null numbers, false for sharing,
                    // and empty remarks.
                    int personID = 0;
                    DateTime reportDate = DateTime.MinValue;
                    bool sharedInMinistry = false;
                    float? hours = null;
                    int? bibleStudies = null;
                    int? credit = null;
                    string remarks = string.Empty;

                    // The id field is read only when present and not blank; a value that fails to
                    // parse leaves 0, and the report is rejected below.
                    if (HasValue(report, "id"))
                        int.TryParse(report.id, out personID);
                    if (HasValue(report, "date"))
                    {
                        Console.WriteLine("Report date: " + report.date);
                        // The long format is tried only after the short one fails, because failure
                        // resets reportDate to MinValue. If both fail, the report still goes ahead
                        // dated MinValue.
                        DateTime.TryParseExact(report.date, Constants.ServerUniversalShortString, CultureInfo.InvariantCulture, DateTimeStyles.None, out reportDate);
                        if (reportDate == DateTime.MinValue)
                            DateTime.TryParseExact(report.date, Constants.ServerUniversalLongString, CultureInfo.InvariantCulture, DateTimeStyles.None, out reportDate);
                    }

                    // The cast to bool is evaluated only after the HelperMethods check passes;
                    // otherwise the flag stays false.
                    if (HelperMethods.HasTrueProperty(report, "sharedInMinistry") && (bool)report.sharedInMinistry)
                        sharedInMinistry = true;
                    // Each numeric field is cast from the dynamic value only when present and not
                    // blank; an absent field stays null.
                    if (HasValue(report, "hours"))
                        hours = (float)report.hours;
                    if (HasValue(report, "bs"))
                        bibleStudies = (int)report.bs;
                    if (HasValue(report, "credit"))
                        credit = (int)report.credit;
                    if (HasValue(report, "remarks"))
                        remarks = report.remarks;

                    // A missing or non-positive person ID ends with the invalid-ID error, and
                    // nothing is queued.
                    if (personID > 0)
                    {
                        // Positive hours or Bible studies count as sharing, whatever the flag
                        // said. A null compares as false here, so absent fields do not trigger
                        // this.
                        if (hours > 0 || bibleStudies > 0)
                        {
                            if (!sharedInMinistry)
                                sharedInMinistry = true;
                        }

                        // Reports that remain marked as not sharing get the localized
                        // did-not-share text appended to their remarks.
                        if (!sharedInMinistry)
                            remarks = remarks + " " + _nwsDataObject.CongregationLanguageUI.DidNotShareInMinistry;

                        // Trimming spaces drops the leading space added above when remarks were
                        // empty: "" becomes " text" and then "text".
                        remarks = remarks.Trim(new char[] { ' ' });
                        // Zero or negative numbers are stored as null, so 0 hours and no hours end
                        // up the same. AppImportID records the item's DataID.
                        PublisherReport newPR = new PublisherReport() { 
                            PersonID = personID, 
                            Date = reportDate, 
                            SharedInMinistry = sharedInMinistry,
 
                            Hours = hours > 0 ? (float?)hours : null,
                            BibleStudies = bibleStudies > 0 ? (int?)bibleStudies : null,
                            Credit = credit > 0 ? (int?)credit : null,
                            Remarks = remarks,
                            AppImportID = appDataToReceive.DataID,
                        };

                        // Only reports the current user may access are queued; any other report
                        // gets the no-access reply and is dropped.
                        if (AccessRules.CanAccessPublisherReport(_nwsDataObject, newPR))
                        { 
                            _nwsDataObject.AddReceivedRecord(DataChangeTypes.PublisherReport, newPR);
                            // The reply is the person label, the month and year formatted with the
                            // invariant culture (English month names), and the upper-cased
                            // waiting-to-import label.
                            retMsg = _nwsDataObject.GetPersonLabel(personID, NameFormat.LastNameSpaceFirst, false) + " - " + reportDate.ToString("MMMM-yyyy", CultureInfo.InvariantCulture) + " - " + _nwsDataObject.ProgramUI.WaitingToImport.ToUpper();
                        }
                        else
                            retMsg = _nwsDataObject.ProgramUI.UserAccessSorryNoAccess;
                    }
                    else
                        retMsg = _nwsDataObject.ProgramUI.Error + ": " + ((int)ErrorsEnum.ReceivedPublisherReportInvalidIDObject).ToString();
            }
            catch (Exception e)
            {
                // Any failure returns the raw DataID and Data together with the exception text.
                retMsg = "DataID: " + appDataToReceive.DataID + " Data: " + appDataToReceive.Data.ToString() + Environment.NewLine + e.ToString();
            }
            return retMsg;
        }
        
        /// <summary>
        /// Reads an away period from JSON and adds it directly to ReceivedAwayPeriods. The from,
        /// to, date and applyToAll fields must be present, and the ID field is optional. Both dates
        /// must parse in the short server format.
        /// </summary>
        public static string CreateReceivedAwayPeriod(CongregationDataViewModel _nwsDataObject, AppDataToReceive appDataToReceive)
        {
            string retMsg;
            try
            {
                //Past data to object
                dynamic rawData = JsonConvert.DeserializeObject<ExpandoObject>(appDataToReceive.Data);

                int personID = 0;
                // An absent or blank ID leaves 0. This value goes into the record's ID, while
                // PersonID comes from the sender of the item.
                if (HasValue(rawData, "ID"))
                    personID = (int)rawData.ID;

                DateTime from = DateTime.MinValue;
                // TryParseExact writes MinValue on failure, which the check below relies on to
                // catch an unparsed from or to date.
                DateTime.TryParseExact(rawData.from, Constants.ServerUniversalShortString, CultureInfo.InvariantCulture, DateTimeStyles.None, out from);
                DateTime to = DateTime.MinValue;
                DateTime.TryParseExact(rawData.to, Constants.ServerUniversalShortString, CultureInfo.InvariantCulture, DateTimeStyles.None, out to);
                bool deleted = (bool)rawData.date;
                // These casts throw if a field is absent or not a boolean, which sends the item to
                // the catch reply.
                bool applyToAll = (bool)rawData.applyToAll;

                if ((from != DateTime.MinValue) && (to != DateTime.MinValue))
                {
                    AwayPeriod newAway = new AwayPeriod()
                    {
                        ID = personID,
                        PersonID = appDataToReceive.PersonID,
                        FromDate = from,
                        ToDate = to,
                        ApplyToAllFamilyMembers = applyToAll,
                        Deleted = deleted,
                        AppImportID = appDataToReceive.DataID
                    };

                    // The record is added to the view model's list directly, not through
                    // AddReceivedRecord.
                    _nwsDataObject.ReceivedAwayPeriods.Add(newAway);

                    // The reply names the sender, not the ID taken from the payload.
                    retMsg = _nwsDataObject.GetPersonLabel(appDataToReceive.PersonID, NameFormat.LastNameSpaceFirst, false);
                }
                else
                    retMsg = _nwsDataObject.ProgramUI.Error + ": " + ((int)ErrorsEnum.AwayPeriodInvalid).ToString();
            }
            catch (Exception e)
            {
                // Parsing or cast failures come back as the raw item plus the exception text.
                retMsg = "DataID: " + appDataToReceive.DataID + " Data: " + appDataToReceive.Data + Environment.NewLine + e.ToString();
            }
            return retMsg;
        }

        /// <summary>
        /// Reads a territory request from JSON. Only a message field is needed, and any item that
        /// parses and has that field is accepted.
        /// </summary>
        public static string CreateReceivedTerritoryRequest(CongregationDataViewModel _nwsDataObject, AppDataToReceive appDataToReceive)
        {
            TerritoryRequest newRequest;
            string retMsg;

            try
            {
                dynamic rawRequest = JsonConvert.DeserializeObject<ExpandoObject>(appDataToReceive.Data);

                string message = rawRequest.message;

                newRequest = new TerritoryRequest();
                newRequest.PersonID = appDataToReceive.PersonID; ;
                // The date is the desktop's local time when the item is processed; no date is read
                // from the payload.
                newRequest.Date = DateTime.Now;
                newRequest.Notes = message;
                newRequest.AppImportID = appDataToReceive.DataID;

                // The request goes straight into the view model's list, and the reply is the
                // sender's label.
                _nwsDataObject.ReceivedTerritoryRequests.Add(newRequest);

                retMsg = _nwsDataObject.GetPersonLabel(appDataToReceive.PersonID, NameFormat.LastNameSpaceFirst, false);
            }
            catch (Exception e)
            {
                // An unparsable payload or an absent message field is reported back with the raw
                // item and the exception text.
                retMsg = "DataID: " + appDataToReceive.DataID + " Data: " + appDataToReceive.Data + Environment.NewLine + e.ToString();
            }

            return retMsg;
        }

        /// <summary>
        /// Reads a literature request from JSON. The message field is the free-text item name; the
        /// date, quantity, language and notes fields must also be present, or reading them throws.
        /// </summary>
        public static string CreateReceivedLiteratureRequest(CongregationDataViewModel _nwsDataObject, AppDataToReceive appDataToReceive)
        {
            LiteratureRequest newRequest;
            string retMsg;

            try
            {
                dynamic rawRequest = JsonConvert.DeserializeObject<ExpandoObject>(appDataToReceive.Data);
                int quantity = 0;
                DateTime reportDate = DateTime.MinValue;
                // A date that fails to parse leaves MinValue, and the request is still accepted;
                // only the quantity and the item name are checked below.
                DateTime.TryParseExact(rawRequest.date, Constants.ServerUniversalShortString, CultureInfo.InvariantCulture, DateTimeStyles.None, out reportDate);
                dynamic literatureItem = rawRequest.message;
                int.TryParse(rawRequest.quantity, out quantity);
                dynamic language = rawRequest.language;
                dynamic notes = rawRequest.notes;

                // The quantity must be above zero and the item name must not be empty; otherwise
                // the reply is the message-format error.
                if (quantity > 0 && !string.IsNullOrEmpty(literatureItem))
                {
                    newRequest = new LiteratureRequest();
                    newRequest.PersonID = appDataToReceive.PersonID; ;
                    newRequest.Date = reportDate;
                    newRequest.LiteratureItemFreeText = literatureItem;
                    newRequest.Quantity = quantity;
                    // Language and notes are copied as they arrived and may be null.
                    newRequest.Language = language;
                    newRequest.Notes = notes;
                    newRequest.AppImportID = appDataToReceive.DataID;

                    // The request is added directly to the view model's list, and the sender's
                    // label confirms it.
                    _nwsDataObject.ReceivedLiteratureRequests.Add(newRequest);

                    retMsg = _nwsDataObject.GetPersonLabel(appDataToReceive.PersonID, NameFormat.LastNameSpaceFirst, false);
                }
                else
                    retMsg = _nwsDataObject.ProgramUI.Error + ": " + ((int)ErrorsEnum.MessageFormatInvalid).ToString();
            }
            catch (Exception e)
            {
                // Any failure returns the raw item together with the exception text.
                retMsg = "DataID: " + appDataToReceive.DataID + " Data: " + appDataToReceive.Data + Environment.NewLine + e.ToString();
            }

            return retMsg;
        }
        
        /// <summary>
        /// Reads a hospitality request. The second pipe-separated part of DataID is the requested
        /// date and Data is the date the request was made, both in the short server format.
        /// </summary>
        public static string CreateReceivedHospitalityRequest(CongregationDataViewModel _nwsDataObject, AppDataToReceive appDataToReceive)
        {
            string retMsg;
            try
            {
                string[] arr1 = appDataToReceive.DataID.Split('|');
                DateTime requestedDate = DateTime.MinValue;
                // Unlike the attendance methods, the date here is at index 1; the first part of
                // DataID is not read.
                if (arr1.Length > 1)
                    DateTime.TryParseExact(arr1[1], Constants.ServerUniversalShortString, CultureInfo.InvariantCulture, DateTimeStyles.None, out requestedDate);

                DateTime requestMadeDate;
                // If Data fails to parse, requestMadeDate is MinValue and the request is still
                // accepted; only the requested date is checked.
                DateTime.TryParseExact(appDataToReceive.Data, Constants.ServerUniversalShortString, CultureInfo.InvariantCulture, DateTimeStyles.None, out requestMadeDate);

                // A missing or unparsable requested date gets the invalid-date error, which also
                // includes the DataID.
                if (requestedDate != DateTime.MinValue)
                {
                    HospitalityRequest newRequest = new HospitalityRequest()
                    {
                        PersonID = appDataToReceive.PersonID,
                        DateReqested = requestedDate,
                        DateOfRequest = requestMadeDate,
                    };

                    // The request is added straight to the view model's list, and the reply is the
                    // sender's label.
                    _nwsDataObject.ReceivedHospitalityRequests.Add(newRequest);

                    retMsg = _nwsDataObject.GetPersonLabel(appDataToReceive.PersonID, NameFormat.LastNameSpaceFirst, false);
                }
                else
                    retMsg = _nwsDataObject.ProgramUI.Error + ": " + ((int)ErrorsEnum.HospitalityRequestInvalidDate).ToString() + " DataID - " + appDataToReceive.DataID;
            }
            catch (Exception e)
            {
                // Failures are reported with the raw DataID, Data and the exception text.
                retMsg = "DataID: " + appDataToReceive.DataID + " Data: " + appDataToReceive.Data + Environment.NewLine + e.ToString();
            }
            return retMsg;
        }
    }
}
