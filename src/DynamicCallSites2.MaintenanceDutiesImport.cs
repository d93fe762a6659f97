/*
 * Reads a CSV file of maintenance duty rows and turns each row into a Duty by matching the names
 * it gives against the view model's lists of tasks, congregations, people and groups. ImportDuties
 * shares one ImportContext holding the view model across all rows and makes a fresh DutyRow per
 * record, whose match methods serve as FirstOrDefault predicates. A row that cannot be resolved
 * adds a line to a message string instead of a Duty; the exception is a missing neighbor
 * congregation, which is created and saved. The method returns the accumulated messages together
 * with the duties collected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

internal static partial class DynamicCallSites2
{
    /// <summary>
    /// Returns (messages, duties). If an exception stops the loop, the duties built before it are
    /// still returned, along with the messages.
    /// </summary>
    public static System.ValueTuple<string, List<NWS_Desktop.Models.Duty>> ImportDuties(string path, CongregationDataViewModel viewModel)
    {
        DutyRow row;
        ImportContext context = new ImportContext();
        context.Service = viewModel;

        string messages;
        List<NWS_Desktop.Models.Duty> duties;
        AssignToTypes assignTo;
        DutyTypes dutyType;
        char assignToLetter;
        NWS_Desktop.Models.MaintenanceTask task;

        messages = string.Empty;
        duties = new List<NWS_Desktop.Models.Duty>();
        try
        {
            // Each record is dynamic. Every column is read only after ContainsKeyCaseInsensitive
            // confirms it exists, so an absent column leaves that field at its default.
            List<Object> records = NWS_Desktop.Helpers.HelperMethods.GetCSVRecords(path, false, false);
            foreach (dynamic record in records)
            {
                row = new DutyRow();
                row.Context = context;
                // The date stays default(DateTime) when the Date column is missing or
                // TryParseExact fails. The check before building a Duty treats that value as "no
                // date".
                DateTime date = default(DateTime);
                if (NWS_Desktop.Helpers.HelperMethods.ContainsKeyCaseInsensitive(record, "Date"))
                {
                    // The exact format comes from StringResolver and is parsed with the invariant
                    // culture. Because DateTimeStyles.None is used, surrounding whitespace makes
                    // the parse fail.
                    DateTime.TryParseExact(record.Date, StringResolver.GetString(-280910309), CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                }
                row.CongregationName = string.Empty;
                if (NWS_Desktop.Helpers.HelperMethods.ContainsKeyCaseInsensitive(record, "NeighborCongregation"))
                {
                    row.CongregationName = record.NeighborCongregation;
                }
                row.PersonName = string.Empty;
                if (NWS_Desktop.Helpers.HelperMethods.ContainsKeyCaseInsensitive(record, "Person"))
                {
                    row.PersonName = record.Person;
                }
                // Only the first letter is read, case-insensitively. For example, "field" gives
                // FieldServiceGroup, "Other" gives OtherGroup, and "Neighbor" or "congregation"
                // give NeighborCongregation. An empty value ('\0') or any other letter keeps the
                // Person default.
                assignTo = AssignToTypes.Person;
                if (NWS_Desktop.Helpers.HelperMethods.ContainsKeyCaseInsensitive(record, "AssignTo"))
                {
                    string assignToText = record.AssignTo?.ToString() ?? string.Empty;
                    assignToLetter = assignToText.Length == 0 ? '\0' : char.ToUpperInvariant(assignToText[0]);
                    if (assignToLetter == 'F')
                    {
                        assignTo = AssignToTypes.FieldServiceGroup;
                    }
                    else if (assignToLetter == 'O')
                    {
                        assignTo = AssignToTypes.OtherGroup;
                    }
                    else if (assignToLetter == 'N' || assignToLetter == 'C')
                    {
                        assignTo = AssignToTypes.NeighborCongregation;
                    }
                }
                // The Material values are compared exactly and case-sensitively. Any other text,
                // or a missing column, leaves MaintenanceTaskU1.
                dutyType = DutyTypes.MaintenanceTaskU1;
                if (NWS_Desktop.Helpers.HelperMethods.ContainsKeyCaseInsensitive(record, "Material"))
                {
                    dynamic material = record.Material;
                    if (material.ToString() == "Material&Vehicle")
                    {
                        dutyType = DutyTypes.MaintenanceTaskU2;
                    }
                    else if (material.ToString() == "Material&Bussiness mtg")
                    {
                        dutyType = DutyTypes.MaintenanceTaskU3;
                    }
                    else if (material.ToString() == "Material&Audio video")
                    {
                        dutyType = DutyTypes.MaintenanceTaskU4;
                    }
                }
                // The Qty2Cartons column supplies the task name and the Note column supplies its
                // category name. MatchesTask needs both to identify a task.
                row.TaskName = string.Empty;
                if (NWS_Desktop.Helpers.HelperMethods.ContainsKeyCaseInsensitive(record, "Qty2Cartons"))
                {
                    row.TaskName = record.Qty2Cartons;
                }
                row.TaskCategoryName = string.Empty;
                if (NWS_Desktop.Helpers.HelperMethods.ContainsKeyCaseInsensitive(record, "Note"))
                {
                    row.TaskCategoryName = record.Note;
                }
                // This is true only when the value starts with 'T' or 't', such as "True" or "t".
                // A value of "False", an empty value or a missing column leaves it false.
                bool addDateToTask = false;
                if (NWS_Desktop.Helpers.HelperMethods.ContainsKeyCaseInsensitive(record, "HandleOnEachAllCongregationDuty"))
                {
                    string handleOnEachText = record.HandleOnEachAllCongregationDuty?.ToString() ?? string.Empty;
                    addDateToTask = handleOnEachText.Length > 0 && char.ToUpperInvariant(handleOnEachText[0]) == 'T';
                }
                // Picks the first task matching both name and category. When none matches, the row
                // is reported and the loop moves to the next record, so no Duty is built.
                task = row.Context.Service.MaintenanceTasksList.FirstOrDefault<NWS_Desktop.Models.MaintenanceTask>(new Func<NWS_Desktop.Models.MaintenanceTask, bool>(row.MatchesTask));
                if (task == null)
                {
                    messages = string.Concat(messages, "USING DEFAULT(Chairman): Can\'t find Duty type:", row.TaskCategoryName, " (in ", row.TaskName, Environment.NewLine); continue;
                }
                else if (date != default(DateTime) && !string.IsNullOrWhiteSpace(row.CongregationName))
                {
                    // A Duty is built only when a date was parsed and the congregation column is
                    // non-blank. This holds for every assignee type, not just
                    // NeighborCongregation.
                    Duty duty = new Duty();
                    NWS_Desktop.Models.PublicSpeakerCongregation congregation;
                    NWS_Desktop.Models.Person person;
                    NWS_Desktop.Models.FieldServiceGroup fieldServiceGroup;
                    NWS_Desktop.Models.OtherGroup otherGroup;
                    duty.ID = row.Context.Service.GenerateUniqueDutyId();
                    duty.Date = date;
                    duty.Type = dutyType;
                    duty.AssignTo = assignTo;
                    duty.MaintenanceTaskID = task.ID;
                    switch (assignTo)
                    {
                        case AssignToTypes.NeighborCongregation:
                        {
                            // The congregation is matched by exact, case-sensitive Name equality
                            // with the row's congregation name.
                            congregation = row.Context.Service.PublicSpeakerCongregationsWithSelf.FirstOrDefault<NWS_Desktop.Models.PublicSpeakerCongregation>(new Func<NWS_Desktop.Models.PublicSpeakerCongregation, bool>(row.MatchesCongregation));
                            if (congregation == null)
                            {
                                messages = string.Concat(messages, "USING DEFAULT(CongSelf): Can't find my congregation name:", row.CongregationName, Environment.NewLine);
                                // When no congregation matches, a new one is made with a fresh ID
                                // and the row's name and saved through the view model. The duty
                                // then points to its ID, so the row still yields a Duty.
                                PublicSpeakerCongregation newCongregation = new PublicSpeakerCongregation();
                                newCongregation.ID = row.Context.Service.CreateUniqueCongregationId();
                                newCongregation.Name = row.CongregationName;
                                row.Context.Service.SaveCongregation(newCongregation, false);
                                duty.NeighborCongregationID = newCongregation.ID;
                            }
                            else
                            {
                                duty.NeighborCongregationID = congregation.ID;
                            }
                            break;
                        }
                        case AssignToTypes.Person:
                        {
                            // The person is matched by FullName against the Person column. With no
                            // match the row is reported and skipped, and the ID already generated
                            // goes unused.
                            person = row.Context.Service.PersonsListHere.FirstOrDefault<NWS_Desktop.Models.Person>(new Func<NWS_Desktop.Models.Person, bool>(row.MatchesPerson));
                            if (person == null)
                            {
                                messages = string.Concat(messages, "USING DEFAULT(First PropTeam): Can't find person:", row.PersonName, Environment.NewLine);
                                continue;
                            }
                            else
                            {
                                duty.UserID = person.ID;
                            }
                            break;
                        }
                        case AssignToTypes.FieldServiceGroup:
                        {
                            // Groups are matched by Name against the Person column, which names
                            // the assignee whatever its type. The group's ID is stored in UserID,
                            // as a person's would be.
                            fieldServiceGroup = row.Context.Service.FieldServiceGroupsList.FirstOrDefault<NWS_Desktop.Models.FieldServiceGroup>(new Func<NWS_Desktop.Models.FieldServiceGroup, bool>(row.MatchesGroup));
                            if (fieldServiceGroup == null)
                            {
                                messages = string.Concat(messages, "USING DEFAULT(First FieldSerGrp): Can't find Field service group:", row.PersonName, Environment.NewLine);
                                continue;
                            }
                            else
                            {
                                duty.UserID = fieldServiceGroup.ID;
                            }
                            break;
                        }
                        case AssignToTypes.OtherGroup:
                        {
                            otherGroup = row.Context.Service.OtherGroupsList.FirstOrDefault<NWS_Desktop.Models.OtherGroup>(new Func<NWS_Desktop.Models.OtherGroup, bool>(row.MatchesOtherGroup));
                            if (otherGroup == null)
                            {
                                messages = string.Concat(messages, "USING DEFAULT(PubWitOverHed): Can't find Field service group:", row.PersonName, Environment.NewLine);
                                continue;
                            }
                            else
                            {
                                duty.UserID = otherGroup.ID;
                            }
                            break;
                        }
                    }
                    // This runs only after the assignee was resolved, so a skipped row never adds
                    // its date to the task.
                    if (addDateToTask == true)
                    {
                        task.AddDate(duty.Date);
                    }
                    duties.Add(duty);
                }
                else
                {
                    // Reached when the date failed to parse or the congregation name is blank. In
                    // that case the default DateTime's text is what gets reported as the date.
                    messages = string.Concat(messages, "USING DEFAULT(apr.): Can't get date from:", date.ToString(), " and my congrgation:", row.CongregationName, Environment.NewLine);
                }
            }
        }
        catch (IOException)
        {
            // An IOException stops the whole import. Earlier messages are kept and the format
            // guidance is appended after them.
            messages = messages + "Into CSV file must be upload by text format!" + Environment.NewLine + "Solutions:\r\nSave into txt doc and change format from txt to CSV!" + Environment.NewLine;
        }
        catch (Exception ex)
        {
            // Any other exception also ends the loop, and its full text, including the stack
            // trace, is appended.
            messages = messages + "ERROR!!" + Environment.NewLine + ex.ToString();
        }
        return new ValueTuple<string, List<NWS_Desktop.Models.Duty>>(messages, duties);
    }

    /// <summary>
    /// There is one instance per import, shared by every DutyRow, so the match methods can reach
    /// the view model's lists.
    /// </summary>
    private sealed class ImportContext
    {
        public CongregationDataViewModel Service;
    }

    /// <summary>
    /// The names one CSV row gives, and the matches of each against the program's lists.
    /// </summary>
    private sealed class DutyRow
    {
        /// <summary>
        /// Set before any match method runs; MatchesTask reads the category list through it.
        /// </summary>
        public ImportContext Context;
        public string CongregationName;
        public string PersonName;
        public string TaskName;
        public string TaskCategoryName;

        internal bool MatchesTask(NWS_Desktop.Models.MaintenanceTask task)
        {
            // The task name must equal TaskName, and some category with the task's CategoryID must
            // be named TaskCategoryName. Both comparisons are ordinal and case-sensitive. For
            // example, a row with "Vacuum" and "Cleaning" matches a task named Vacuum only if its
            // category is named "Cleaning", not "cleaning".
            return task.Name == TaskName && Context.Service.MaintenanceTaskCategoriesList.Any(category => category.ID == task.CategoryID && category.Name == TaskCategoryName);
        }

        internal bool MatchesCongregation(NWS_Desktop.Models.PublicSpeakerCongregation congregation) => congregation.Name == CongregationName;

        internal bool MatchesPerson(NWS_Desktop.Models.Person person) => person.FullName == PersonName;

        /// <summary>
        /// Field service groups and other groups are both compared with PersonName, because the
        /// Person column carries the group name.
        /// </summary>
        internal bool MatchesGroup(NWS_Desktop.Models.FieldServiceGroup group) => group.Name == PersonName;

        internal bool MatchesOtherGroup(NWS_Desktop.Models.OtherGroup group) => group.Name == PersonName;
    }
}
