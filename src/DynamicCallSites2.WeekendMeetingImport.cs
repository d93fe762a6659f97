/*
 * Reads weekend meeting rows from a CSV file into WeekendMeetingRecord objects. For each row,
 * every column is optional: it is read only if the row has it, and otherwise keeps a default.
 * Dates are parsed with the caller's format and moved to a Saturday. Any error stops the read, but
 * the records gathered so far are still returned with an error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop.Helpers;

internal static partial class DynamicCallSites2
{
    /// <summary>
    /// Returns an error message and the records read. On success the message is empty, so callers
    /// can test it to tell whether the read finished; dateFormat is passed straight to
    /// HelperMethods.GetDateFromString.
    /// </summary>
    public static ( string , List < WeekendMeetingRecord > ) ReadAssignments ( string filePath , string dateFormat )
    {
        string errorMessage = string . Empty ;
        DateTime meetingDate ;
        bool dispatchFirst ;
        int algorithmId ;
        var records = new List<WeekendMeetingRecord>();
        try
        {
            string congregation , speaker , talk , notes , vmGuid , speakerGroup , customAssignment1 , customAssignment2 , vmGroupId ;
            var rows = HelperMethods.GetCSVRecords(filePath);
            int talkNumber , serviceGroup ;
            WeekendMeetingRecord record ;
            string dateText , dispatchText , dispatchAltText ;
            // Each row is dynamic, so its members are looked up at run time. That is why every
            // access is guarded by HasProperty: reading an absent member of a dynamic object fails
            // at run time.
            foreach(dynamic row in rows)
            {
                // Every field is reset at the start of each row, so a column missing from one row
                // never carries the previous row's value over.
                meetingDate = default;
                if(HelperMethods.HasProperty(row, "MeetingDateandTime"))
                {
                    dateText = row.MeetingDateandTime;
                    // Only Item1 of the parse result, the date, is used. A date that fails to
                    // parse leaves meetingDate at its default.
                    meetingDate = HelperMethods.GetDateFromString(dateText, dateFormat ).Item1 ;
                }

                // A missing or unparsed date stays default(DateTime) and is not shifted.
                if(meetingDate != default)
                {
                    // The date is moved back five days and then passed to GetNextWeekday with
                    // Saturday. For example, if GetNextWeekday returns the next Saturday on or
                    // after its input, a Sunday meeting steps back to Tuesday and becomes the
                    // Saturday just before it.
                    meetingDate = HelperMethods.GetNextWeekday(meetingDate.AddDays(-5), DayOfWeek.Saturday);
                }

                congregation = string.Empty;
                if(HelperMethods.HasProperty(row, "Congregation"))
                {
                    congregation = row.Congregation;
                }

                speaker = string.Empty;
                if(HelperMethods.HasProperty(row, "Speaker"))
                {
                    speaker = row.Speaker;
                }

                talkNumber = 0;
                if(HelperMethods.HasProperty(row, "TalkNumber"))
                {
                    // The underscore spelling is read only when TalkNumber is absent. If TryParse
                    // fails it sets talkNumber to 0.
                    int.TryParse(row.TalkNumber, out talkNumber);
                }
                else if(HelperMethods.HasProperty(row, "Talk_Number"))
                {
                    int.TryParse(row.Talk_Number, out talkNumber);
                }

                talk = string.Empty;
                if(HelperMethods.HasProperty(row, "Talk"))
                {
                    talk = row.Talk;
                }

                serviceGroup = 0;
                if(HelperMethods.HasProperty(row, "ServiceGroup"))
                {
                    int.TryParse(row.ServiceGroup, out serviceGroup);
                }
                else if(HelperMethods.HasProperty(row, "Service_Group"))
                {
                    int.TryParse(row.Service_Group, out serviceGroup);
                }

                dispatchFirst = false;
                if(HelperMethods.HasProperty(row, "DispatchFirst"))
                {
                    dispatchText = row.DispatchFirst;
                    // Only the first character counts, in any case. "true" or "t" gives true,
                    // while "yes", "1" or an empty string gives false, since FirstOrDefault
                    // returns '\0' on an empty string.
                    dispatchFirst = dispatchText.ToUpper().FirstOrDefault() == 'T';
                }
                else if(HelperMethods.HasProperty(row, "Dispatch_First"))
                {
                    dispatchAltText = row.Dispatch_First;
                    dispatchFirst = dispatchAltText.ToUpper().FirstOrDefault() == 'T';
                }

                notes = string.Empty;
                if(HelperMethods.HasProperty(row, "Notes"))
                {
                    notes = row.Notes;
                }

                algorithmId = -2;
                if(HelperMethods.HasProperty(row, "WTAlgorithmID"))
                {
                    // A failed parse sets algorithmId to 0, which the next check turns into -2.
                    int.TryParse(row.WTAlgorithmID, out algorithmId);
                }

                // Anything that is not positive becomes -2. For example, "abc" parses to 0 and
                // becomes -2, "-3" becomes -2, and "7" stays 7.
                if(algorithmId <= 0)
                {
                    algorithmId = -2;
                }

                vmGuid = string.Empty;
                if(HelperMethods.HasProperty(row, "VMGUID"))
                {
                    vmGuid = row.VMGUID;
                }

                speakerGroup = string.Empty;
                if(HelperMethods.HasProperty(row, "SpeakerGroup"))
                {
                    speakerGroup = row.SpeakerGroup;
                }

                customAssignment1 = string.Empty;
                if(HelperMethods.HasProperty(row, "CustomWeekendAssignment1"))
                {
                    customAssignment1 = row.CustomWeekendAssignment1;
                }

                customAssignment2 = string.Empty;
                if(HelperMethods.HasProperty(row, "CustomWeekendAssignment2"))
                {
                    customAssignment2 = row.CustomWeekendAssignment2;
                }

                vmGroupId = string.Empty;
                if(HelperMethods.HasProperty(row, "VMGroupID"))
                {
                    vmGroupId = row.VMGroupID;
                }

                WeekendMeetingRecord newRecord = new WeekendMeetingRecord ( ) ;
                newRecord . Date = meetingDate ;
                newRecord . Congregation = congregation ;
                newRecord . SetSpeakerName ( speaker ) ;
                newRecord . SetSequenceNumber ( talkNumber ) ;
                newRecord . SetHostName ( talk ) ;
                newRecord . SetPartNumber ( serviceGroup ) ;
                newRecord . SetConfirmed ( dispatchFirst ) ;
                newRecord . Notes = notes ;
                newRecord . SetTalkNumber ( algorithmId ) ;
                newRecord . SetLocation ( vmGuid ) ;
                newRecord . SetEventTitle ( speakerGroup ) ;
                newRecord . CustomWeekendAssignment1 = customAssignment1 ;
                newRecord . CustomWeekendAssignment2 = customAssignment2 ;
                newRecord . SetStudyConductor ( vmGroupId ) ;
                record = newRecord ;
                records . Add ( record ) ;
            }

        }
        catch ( System . IO . IOException )
        {
            errorMessage = errorMessage + Environment.NewLine + "" + Environment.NewLine + "";
        }
        catch(Exception ex)
        {
            // The full exception text is added to the message. The records collected before the
            // failure are still returned with it.
            errorMessage = errorMessage + "Error processing file." + Environment.NewLine + ex.ToString();
        }
        return (errorMessage,records);
    }
}
